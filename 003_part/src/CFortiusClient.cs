using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

public partial class CFortiusClient
{
	// Words 0 and 1 hold the game and route connections (0 while there is none), byte 8 the
	// disconnected flag, floats 3 and 4 start at zero (see Module.yk).
	[StructLayout(LayoutKind.Sequential, Size = 20)]
	public struct Unmanaged
	{
	}

	private Array m_Array;

	private static CFortiusClient m_Instance;

	public unsafe CFortiusClient.Unmanaged* m_Unmanaged;
	public int Discover_returnPort;

	public CFortiusRemoteServer AddRemoteServer()
	{
		CFortiusRemoteServer cFortiusRemoteServer = new CFortiusRemoteServer();
		Array obj = this.m_Array;
		// The array is rebuilt one slot larger on every add, so each add copies all existing
		// entries; the new server always lands at the last index.
		this.m_Array = Array.CreateInstance(typeof(CFortiusRemoteServer), obj.Length + 1);
		for (int i = 0; i < obj.Length; i++)
		{
			this.m_Array.SetValue(obj.GetValue(i), i);
		}
		this.m_Array.SetValue(cFortiusRemoteServer, obj.Length);
		return cFortiusRemoteServer;
	}

	public void ClearRemoteServers()
	{
		// Replaces the list with an empty array rather than null, so the count and index checks
		// keep working after a clear.
		this.m_Array = Array.CreateInstance(typeof(CFortiusRemoteServer), 0);
	}

	public void RemoveRemoteServer(int IndexNumber)
	{
		// An index out of range is silently ignored and leaves the list unchanged.
		if (IndexNumber >= 0 && IndexNumber < this.m_Array.Length)
		{
			Array obj = this.m_Array;
			this.m_Array = Array.CreateInstance(typeof(CFortiusRemoteServer), obj.Length - 1);
			int num = 0;
			// Later entries shift down by one, so any index held across a removal may then point
			// at a different server.
			for (int i = 0; i < obj.Length; i++)
			{
				if (IndexNumber != i)
				{
					this.m_Array.SetValue(obj.GetValue(i), num);
					num++;
				}
			}
		}
	}

	public CFortiusRemoteServer GetRemoteServer(int IndexNumber)
	{
		// Returns null instead of throwing for an out-of-range index.
		if (IndexNumber >= 0 && IndexNumber < this.m_Array.Length)
		{
			return (CFortiusRemoteServer)this.m_Array.GetValue(IndexNumber);
		}
		return null;
	}

	public int GetRemoteServersCount()
	{
		return this.m_Array.Length;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool IsDisconnected()
	{
		// Any nonzero byte at offset 8 of the native block counts as disconnected.
		return *(byte*)((IntPtr)this.m_Unmanaged + 8) != 0;
	}

	public static CFortiusClient GetInstance()
	{
		return CFortiusClient.m_Instance;
	}

	public unsafe CFortiusClient()
	{
		// The most recently constructed client becomes the one GetInstance returns; it starts
		// with no servers and disconnected.
		CFortiusClient.m_Instance = this;
		this.m_Array = Array.CreateInstance(typeof(CFortiusRemoteServer), 0);
		Unmanaged* ptr = (Unmanaged*)Module.@new(20);
		// The connections are managed objects, not native interfaces, so words 0 and 1 stay 0.
		*(int*)ptr = 0;
		*(int*)((IntPtr)ptr + 4) = 0;
		*(byte*)((IntPtr)ptr + 8) = 1;
		*(float*)((IntPtr)ptr + 12) = 0f;
		*(float*)((IntPtr)ptr + 16) = 0f;
		this.m_Unmanaged = ptr;
	}

	// The discovery socket (UDP) and the route connection (TCP) are managed objects; the native
	// words stay 0.
	private UdpClient m_Discovery;

	private TcpClient m_Route;

	private IPAddress m_RouteAddress;

	// When the last discovery went out; Update waits a little for its answers.
	private DateTime m_DiscoverSent = DateTime.MinValue;

	private const int DiscoverWait = 250;

	/// <summary>
	/// Connects to the route service of a server (its game port + 1). Returns 0 when connected,
	/// a negative number when not (no answer on that address and port).
	/// </summary>
	public unsafe int ConnectRoute(string Address, int ClientPort, uint ServerPort, string Password)
	{
		this.CloseRoute();
		*(byte*)((IntPtr)this.m_Unmanaged + 8) = 1;
		try
		{
			IPAddress address = FortiusNet.Resolve(Address);
			TcpClient route = new TcpClient(address.AddressFamily);
			IAsyncResult connecting = route.BeginConnect(address, (int)ServerPort, null, null);
			if (!connecting.AsyncWaitHandle.WaitOne(FortiusNet.HttpTimeout) || !route.Connected)
			{
				route.Close();
				return -1;
			}
			route.EndConnect(connecting);
			route.ReceiveTimeout = FortiusNet.RouteTimeout;
			route.SendTimeout = FortiusNet.RouteTimeout;
			this.m_Route = route;
			this.m_RouteAddress = address;
		}
		catch (Exception)
		{
			return -1;
		}
		*(byte*)((IntPtr)this.m_Unmanaged + 8) = 0;
		return 0;
	}

	private unsafe void CloseRoute()
	{
		if (this.m_Route != null)
		{
			this.m_Route.Close();
			this.m_Route = null;
		}
		*(byte*)((IntPtr)this.m_Unmanaged + 8) = 1;
	}

	/// <summary>
	/// Sends one request line on the route connection; false when there is none.
	/// </summary>
	internal bool SendRoute(string Request)
	{
		if (this.m_Route == null)
		{
			return false;
		}
		try
		{
			byte[] line = Encoding.UTF8.GetBytes(Request + "\n");
			this.m_Route.GetStream().Write(line, 0, line.Length);
			return true;
		}
		catch (Exception)
		{
			this.CloseRoute();
			return false;
		}
	}

	/// <summary>
	/// Takes in one answer of the route connection, waiting at most Wait milliseconds for it to
	/// begin: a server's data is added to the server list, a route file is kept in FortiusHash's
	/// MPRouteDir. Returns the kind taken in ("server", "route"), or null.
	/// </summary>
	internal string ReceiveRoute(int Wait)
	{
		if (this.m_Route == null)
		{
			return null;
		}
		try
		{
			if (!this.m_Route.Client.Poll(Wait * 1000, SelectMode.SelectRead))
			{
				return null;
			}
			NetworkStream stream = this.m_Route.GetStream();
			string block = FortiusNet.ReadBlock(stream);
			if (block == null)
			{
				this.CloseRoute();
				return null;
			}
			Dictionary<string, string> fields = FortiusNet.ParseFields(block);
			if (fields.ContainsKey("size"))
			{
				byte[] data = new byte[FortiusNet.ToInt(FortiusNet.Field(fields, "size"))];
				int done = 0;
				while (done < data.Length)
				{
					int length = stream.Read(data, done, data.Length - done);
					if (length <= 0)
					{
						this.CloseRoute();
						return null;
					}
					done += length;
				}
				FortiusHash.GetInstance().SaveRoute(FortiusNet.Field(fields, "md5"), data);
				return "route";
			}
			if (fields.ContainsKey("name"))
			{
				CFortiusRemoteServer server = this.AddRemoteServer();
				server.SetFromAnswer(block);
				server.SetText(20, this.m_RouteAddress.ToString());
				return "server";
			}
			return null;
		}
		catch (Exception)
		{
			this.CloseRoute();
			return null;
		}
	}

	// LAN discovery goes to the broadcast address, or to the address that the setting
	// FORTIUS_LAN_ADDRESS names ("host" or "host:port"; every run and test points it at 127.0.0.1),
	// on the default game port.
	private IPEndPoint LanEndPoint()
	{
		string setting = Environment.GetEnvironmentVariable("FORTIUS_LAN_ADDRESS");
		if (string.IsNullOrEmpty(setting))
		{
			return new IPEndPoint(IPAddress.Broadcast, FortiusNet.DefaultGamePort);
		}
		int colon = setting.LastIndexOf(':');
		if (colon > 0)
		{
			return new IPEndPoint(FortiusNet.Resolve(setting.Substring(0, colon)), FortiusNet.ToInt(setting.Substring(colon + 1)));
		}
		return new IPEndPoint(FortiusNet.Resolve(setting), FortiusNet.DefaultGamePort);
	}

	private void SendDiscover(IPEndPoint To)
	{
		try
		{
			if (this.m_Discovery == null)
			{
				this.m_Discovery = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
				this.m_Discovery.EnableBroadcast = true;
				this.Discover_returnPort = ((IPEndPoint)this.m_Discovery.Client.LocalEndPoint).Port;
			}
			byte[] request = Encoding.UTF8.GetBytes(FortiusNet.DiscoverRequest);
			this.m_Discovery.Send(request, request.Length, To);
			this.m_DiscoverSent = DateTime.Now;
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Asks the one server at Address and Port; the list then holds only its answer (see Update).
	/// </summary>
	public void Discover_Server(string Address, uint Port)
	{
		this.ClearRemoteServers();
		try
		{
			this.SendDiscover(new IPEndPoint(FortiusNet.Resolve(Address), (int)Port));
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Asks every server on the LAN; their answers come in with Update.
	/// </summary>
	public void Discover_Servers()
	{
		try
		{
			this.SendDiscover(this.LanEndPoint());
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Time seconds have passed: each server's countdown runs down by them, then the answers to
	/// the discovery come in (waiting up to a quarter second after it was sent). A server that
	/// answers again is updated in place (same address and port), a new one is added.
	/// </summary>
	public void Update(float Time)
	{
		for (int i = 0; i < this.m_Array.Length; i++)
		{
			CFortiusRemoteServer server = (CFortiusRemoteServer)this.m_Array.GetValue(i);
			server.CountDown = (server.CountDown > Time) ? (server.CountDown - Time) : 0f;
		}
		if (this.m_Discovery == null)
		{
			return;
		}
		while (true)
		{
			double waited = (DateTime.Now - this.m_DiscoverSent).TotalMilliseconds;
			int wait = (waited < DiscoverWait) ? (DiscoverWait - (int)waited) : 0;
			try
			{
				if (!this.m_Discovery.Client.Poll((wait > 0) ? (wait * 1000) : 0, SelectMode.SelectRead))
				{
					return;
				}
				IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
				string answer = Encoding.UTF8.GetString(this.m_Discovery.Receive(ref from));
				if (answer.StartsWith(FortiusNet.DiscoverAnswer))
				{
					this.TakeAnswer(answer.Substring(FortiusNet.DiscoverAnswer.Length), from.Address.ToString());
				}
			}
			catch (SocketException)
			{
				// An unreachable port reported back for an earlier datagram; go on with the rest.
			}
		}
	}

	private void TakeAnswer(string Answer, string Address)
	{
		Dictionary<string, string> fields = FortiusNet.ParseFields(Answer);
		ushort port = (ushort)FortiusNet.ToInt(FortiusNet.Field(fields, "port"));
		CFortiusRemoteServer server = null;
		for (int i = 0; i < this.m_Array.Length && server == null; i++)
		{
			CFortiusRemoteServer known = (CFortiusRemoteServer)this.m_Array.GetValue(i);
			if (known.Port == port && known.Address == Address)
			{
				server = known;
			}
		}
		if (server == null)
		{
			server = this.AddRemoteServer();
		}
		server.SetFromAnswer(Answer);
		server.SetText(20, Address);
	}

	/// <summary>
	/// Takes in what the route connection brought (a server's data asked for with
	/// CFortiusReceive.Send_GetOfflineData), waiting at most Time seconds for it.
	/// </summary>
	public void UpdateRoute(float Time)
	{
		this.ReceiveRoute((int)(Time * 1000f));
	}

	static CFortiusClient()
	{
		CFortiusClient.m_Instance = null;
	}
}
