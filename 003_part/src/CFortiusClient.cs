using System;
using System.Runtime.InteropServices;

public partial class CFortiusClient
{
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

	static CFortiusClient()
	{
		CFortiusClient.m_Instance = null;
	}
}
