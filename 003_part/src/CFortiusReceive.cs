using System;
using System.Runtime.InteropServices;

public partial class CFortiusReceive
{
	// Byte 0 is set while a server of this program runs (see Module.abd).
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	public struct Unmanaged
	{
	}

	private static CFortiusReceive m_Instance;

	public unsafe CFortiusReceive.Unmanaged* m_Unmanaged;

	public static CFortiusReceive GetInstance()
	{
		return CFortiusReceive.m_Instance;
	}

	public unsafe CFortiusReceive()
	{
		// The most recently constructed instance becomes the one GetInstance returns.
		CFortiusReceive.m_Instance = this;
		Unmanaged* ptr = (Unmanaged*)Module.@new(4);
		*(int*)ptr = 0;
		this.m_Unmanaged = ptr;
	}

	// Both requests go over the client's route connection (CFortiusClient.ConnectRoute).

	/// <summary>
	/// Asks the server on the route connection for its route file and receives it (waiting a
	/// bounded time) into FortiusHash's MPRouteDir, named by its MD5 checksum.
	/// </summary>
	public void Send_AskRoute()
	{
		CFortiusClient client = CFortiusClient.GetInstance();
		if (client == null || !client.SendRoute("GETROUTE"))
		{
			return;
		}
		// A server's data still on its way is taken in first.
		for (int i = 0; i < 2; i++)
		{
			string kind = client.ReceiveRoute(FortiusNet.RouteTimeout);
			if (kind != "server")
			{
				return;
			}
		}
	}

	/// <summary>
	/// Asks the server on the client's route connection for its settings, which the client adds
	/// to its server list when its UpdateRoute takes in the answer.
	/// </summary>
	public void Send_GetOfflineData()
	{
		CFortiusClient client = CFortiusClient.GetInstance();
		if (client != null)
		{
			client.SendRoute("GETINFO");
		}
	}

	static CFortiusReceive()
	{
		CFortiusReceive.m_Instance = null;
	}
}
