using System;
using System.IO;
using System.Runtime.InteropServices;

public partial class FortiusHash
{
	// Words 0 and 1 were the route folders as native strings (Module.acb frees them); the folders
	// are kept as managed strings, so they stay 0.
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	public struct Unmanaged
	{
	}

	private static FortiusHash m_Instance;

	public unsafe FortiusHash.Unmanaged* m_Unmanaged;

	private string m_RouteDir = "";

	private string m_MPRouteDir = "";

	public static FortiusHash GetInstance()
	{
		// The one instance is made on first use.
		if (FortiusHash.m_Instance == null)
		{
			FortiusHash.m_Instance = new FortiusHash();
		}
		return FortiusHash.m_Instance;
	}

	public unsafe FortiusHash()
	{
		this.m_Unmanaged = Module.aca((Unmanaged*)Module.@new(24));
	}

	/// <summary>
	/// The folder of the installed routes.
	/// </summary>
	public string RouteDir
	{
		get
		{
			return this.m_RouteDir;
		}
		set
		{
			this.m_RouteDir = value;
		}
	}

	/// <summary>
	/// The folder of the routes received for multiplayer rides.
	/// </summary>
	public string MPRouteDir
	{
		get
		{
			return this.m_MPRouteDir;
		}
		set
		{
			this.m_MPRouteDir = value;
		}
	}

	/// <summary>
	/// Looks for a route file whose MD5 checksum (hexadecimal, any case) is md5 in RouteDir and
	/// MPRouteDir. Returns 0 when one is there (one from RouteDir is kept in MPRouteDir, where the
	/// multiplayer ride reads it), 1 when the route has to be fetched.
	/// </summary>
	public long HaveRoute(string md5)
	{
		foreach (string dir in new string[] { this.m_RouteDir, this.m_MPRouteDir })
		{
			string path = dir.Replace('\\', Path.DirectorySeparatorChar);
			if (dir.Length == 0 || !Directory.Exists(path))
			{
				continue;
			}
			foreach (string file in Directory.GetFiles(path))
			{
				if (string.Equals(CMD5Checksum.GetMD5(file), md5, StringComparison.OrdinalIgnoreCase))
				{
					if (dir == this.m_RouteDir)
					{
						this.SaveRoute(md5, File.ReadAllBytes(file));
					}
					return 0;
				}
			}
		}
		return 1;
	}

	/// <summary>
	/// Keeps a route received for a multiplayer ride in MPRouteDir under its MD5 checksum (the
	/// name the training programs look it up by). Returns the file's path.
	/// </summary>
	public string SaveRoute(string md5, byte[] data)
	{
		string path = this.m_MPRouteDir.Replace('\\', Path.DirectorySeparatorChar);
		if (path.Length > 0)
		{
			Directory.CreateDirectory(path);
		}
		string file = Path.Combine(path, md5);
		File.WriteAllBytes(file, data);
		return file;
	}

	static FortiusHash()
	{
		FortiusHash.m_Instance = null;
	}
}
