using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

public partial class CFortiusCurl
{
	// Word 0 holds the transfer (0 while there is none), the double at 8 the progress of a
	// download in percent, written by Module.my_progress.
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct Unmanaged
	{
	}

	private string m_MasterURL = "";

	private static CFortiusCurl m_Instance;

	public unsafe CFortiusCurl.Unmanaged* m_Unmanaged;

	public static CFortiusCurl GetInstance()
	{
		// The most recently constructed instance (null before the first).
		return CFortiusCurl.m_Instance;
	}

	public unsafe CFortiusCurl()
	{
		CFortiusCurl.m_Instance = this;
		Unmanaged* ptr = (Unmanaged*)Module.@new(16);
		*(int*)ptr = 0;
		*(int*)((IntPtr)ptr + 4) = 0;
		*(double*)((IntPtr)ptr + 8) = 0.0;
		this.m_Unmanaged = ptr;
	}

	public void SetMasterURL(string URL)
	{
		this.m_MasterURL = URL;
	}

	// The talks with the master server go over HTTP to the master URL (the protocol is written
	// down in stubs/Net/FortiusNet.cs). A master that does not answer counts as a failure of the call.

	private string Url(string path)
	{
		string master = this.m_MasterURL;
		if (!master.EndsWith("/"))
		{
			master = master + "/";
		}
		return master + path;
	}

	private string Get(string path)
	{
		return FortiusNet.HttpText(this.Url(path), null);
	}

	private string Post(string path, List<KeyValuePair<string, string>> fields)
	{
		return FortiusNet.HttpText(this.Url(path), FortiusNet.FormEncode(fields));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsServerUp()
	{
		try
		{
			return FortiusNet.Field(FortiusNet.ParseFields(this.Get("ping")), "ok") == "1";
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Reads the registration of the device with this serial number into Data. False when it is
	/// not registered or the master does not answer.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool GetMyself(FortiusCurl_RegisterData Data, string SerialNumber)
	{
		Dictionary<string, string> fields;
		try
		{
			fields = FortiusNet.ParseFields(this.Get("user?serial=" + Uri.EscapeDataString((SerialNumber != null) ? SerialNumber : "")));
		}
		catch (Exception)
		{
			return false;
		}
		if (FortiusNet.Field(fields, "ok") != "1")
		{
			return false;
		}
		Data.firstname = FortiusNet.Field(fields, "firstname");
		Data.insertion = FortiusNet.Field(fields, "insertion");
		Data.lastname = FortiusNet.Field(fields, "lastname");
		Data.dataofbirth = FortiusNet.Field(fields, "dataofbirth");
		Data.phone = FortiusNet.Field(fields, "phone");
		Data.email = FortiusNet.Field(fields, "email");
		Data.postaladdress = FortiusNet.Field(fields, "postaladdress");
		Data.postalcode = FortiusNet.Field(fields, "postalcode");
		Data.city = FortiusNet.Field(fields, "city");
		Data.stateregion = FortiusNet.Field(fields, "stateregion");
		Data.country = FortiusNet.Field(fields, "country");
		Data.serialnumber = FortiusNet.Field(fields, "serialnumber");
		Data.extrainfo = FortiusNet.Field(fields, "extrainfo");
		Data.firstregdate = FortiusNet.Field(fields, "firstregdate");
		Data.licensevaliduntil = FortiusNet.Field(fields, "licensevaliduntil");
		Data.lanallowed = FortiusNet.Field(fields, "lanallowed") == "1";
		Data.leftrightallowed = FortiusNet.Field(fields, "leftrightallowed") == "1";
		Data.googleapp = FortiusNet.Field(fields, "googleapp") == "1";
		Data.gender = FortiusNet.Field(fields, "gender") == "1";
		return true;
	}

	private static List<KeyValuePair<string, string>> RegisterFields(FortiusCurl_RegisterData Data)
	{
		List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		fields.Add(new KeyValuePair<string, string>("firstname", Data.firstname));
		fields.Add(new KeyValuePair<string, string>("insertion", Data.insertion));
		fields.Add(new KeyValuePair<string, string>("lastname", Data.lastname));
		fields.Add(new KeyValuePair<string, string>("dataofbirth", Data.dataofbirth));
		fields.Add(new KeyValuePair<string, string>("phone", Data.phone));
		fields.Add(new KeyValuePair<string, string>("email", Data.email));
		fields.Add(new KeyValuePair<string, string>("postaladdress", Data.postaladdress));
		fields.Add(new KeyValuePair<string, string>("postalcode", Data.postalcode));
		fields.Add(new KeyValuePair<string, string>("city", Data.city));
		fields.Add(new KeyValuePair<string, string>("stateregion", Data.stateregion));
		fields.Add(new KeyValuePair<string, string>("country", Data.country));
		fields.Add(new KeyValuePair<string, string>("serialnumber", Data.serialnumber));
		fields.Add(new KeyValuePair<string, string>("extrainfo", Data.extrainfo));
		fields.Add(new KeyValuePair<string, string>("firstregdate", Data.firstregdate));
		fields.Add(new KeyValuePair<string, string>("licensevaliduntil", Data.licensevaliduntil));
		fields.Add(new KeyValuePair<string, string>("lanallowed", Data.lanallowed ? "1" : "0"));
		fields.Add(new KeyValuePair<string, string>("leftrightallowed", Data.leftrightallowed ? "1" : "0"));
		fields.Add(new KeyValuePair<string, string>("googleapp", Data.googleapp ? "1" : "0"));
		fields.Add(new KeyValuePair<string, string>("gender", Data.gender ? "1" : "0"));
		return fields;
	}

	private bool SendRegistration(string path, FortiusCurl_RegisterData Data)
	{
		try
		{
			return FortiusNet.Field(FortiusNet.ParseFields(this.Post(path, CFortiusCurl.RegisterFields(Data))), "ok") == "1";
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Registers a new rider (Data.serialnumber names the device); false when the master refuses
	/// it (already registered) or does not answer.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool RegisterMyself(FortiusCurl_RegisterData Data)
	{
		return this.SendRegistration("register", Data);
	}

	/// <summary>
	/// Sends the changed data of a registered rider; false when the serial number is not registered.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool UpdateMyself(FortiusCurl_RegisterData Data)
	{
		return this.SendRegistration("update", Data);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsLicenseValid(string SerialNumber)
	{
		try
		{
			return FortiusNet.Field(FortiusNet.ParseFields(this.Get("license?serial=" + Uri.EscapeDataString((SerialNumber != null) ? SerialNumber : ""))), "valid") == "1";
		}
		catch (Exception)
		{
			return false;
		}
	}

	// The master's list replaces the servers of the client (CFortiusClient), which MultiPlayCore
	// lists; a master that does not answer leaves the list as it is.
	private void TakeServers(string path)
	{
		CFortiusClient client = CFortiusClient.GetInstance();
		if (client == null)
		{
			return;
		}
		string answer;
		try
		{
			answer = this.Get(path);
		}
		catch (Exception)
		{
			return;
		}
		client.ClearRemoteServers();
		foreach (string block in answer.Replace("\r\n", "\n").Split(new string[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
		{
			if (block.Trim().Length > 0)
			{
				client.AddRemoteServer().SetFromAnswer(block);
			}
		}
	}

	public void DiscoverServers()
	{
		this.TakeServers("servers");
	}

	public void DiscoverServer(string Address, uint Port)
	{
		this.TakeServers("servers?address=" + Uri.EscapeDataString((Address != null) ? Address : "") + "&port=" + Port);
	}

	/// <summary>
	/// Downloads the route with this MD5 checksum from the master into FortiusHash's MPRouteDir;
	/// false when the master has none or what came has another checksum.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool GetRouteFile(string MD5)
	{
		byte[] data;
		try
		{
			data = FortiusNet.Http(this.Url("route?md5=" + Uri.EscapeDataString(MD5)), null, FortiusNet.RouteTimeout, Module.my_progress);
		}
		catch (Exception)
		{
			return false;
		}
		string file = FortiusHash.GetInstance().SaveRoute(MD5, data);
		if (!string.Equals(CMD5Checksum.GetMD5(file), MD5, StringComparison.OrdinalIgnoreCase))
		{
			File.Delete(file);
			return false;
		}
		return true;
	}

	static CFortiusCurl()
	{
		CFortiusCurl.m_Instance = null;
	}
}
