using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

// Stand-in for the native network libraries of the multiplayer module: the HTTP library behind
// CFortiusCurl (curl) and the game-network library behind CFortiusClient and CFortiusReceive
// (RakNet). Compiled into FortiusMultiplayer.dll (see 003_part/FortiusMultiplayer.csproj); it
// speaks a protocol of its own over plain System.Net, with no native call.
//
// Answers are text in UTF-8, one "key=value" a line; in a value a backslash, a line feed and a
// carriage return are written as \\, \n and \r. A server is described by the keys of
// CFortiusRemoteServer.SetFromAnswer (name, description, version, mode, maxplayers, curplayers,
// port, address, mapfile, routefile, gametype, collision, countdown, winddirection, windstrength,
// weather, finishquit, eddybrake, motorbrake, laps, distance, password, routemd5, coursename,
// catalysttype and one player line a rider).
//
// Master server (HTTP, the master URL + path):
//   GET  ping                   -> ok=1
//   GET  user?serial=S          -> ok=1 and the registration's fields, or ok=0 and error=...
//   POST register, POST update  (form fields named as FortiusCurl_RegisterData's members; flags
//                                0/1) -> ok=1, or ok=0 and error=...
//   GET  license?serial=S       -> valid=1 or valid=0
//   POST server                 (form fields of a server) -> ok=1; a game server registering
//   GET  servers[?address=A&port=P] -> the servers, each one block, blocks parted by an empty line
//   GET  route?md5=M            -> the route file whose MD5 is M (404 when there is none)
// Game server on the LAN:
//   UDP to its game port: "FORTIUS DISCOVER" -> "FORTIUS SERVER" line, then the server's lines
//   TCP to its game port + 1, a request a line:
//     GETINFO  -> the server's lines, then an empty line
//     GETROUTE -> file=..., md5=..., size=N, an empty line, then N bytes of the route file
//                 (or error=... and an empty line)
internal static class FortiusNet
{
	public const string DiscoverRequest = "FORTIUS DISCOVER";

	public const string DiscoverAnswer = "FORTIUS SERVER";

	// The default game port of the program (MultiPlaySettings.Port); routes are on the port above.
	public const int DefaultGamePort = 7328;

	public const int HttpTimeout = 5000;

	public const int RouteTimeout = 10000;

	public static string Unescape(string value)
	{
		StringBuilder text = new StringBuilder();
		for (int i = 0; i < value.Length; i++)
		{
			char c = value[i];
			if (c == '\\' && i + 1 < value.Length)
			{
				i++;
				char e = value[i];
				text.Append((e == 'n') ? '\n' : ((e == 'r') ? '\r' : e));
			}
			else
			{
				text.Append(c);
			}
		}
		return text.ToString();
	}

	/// <summary>
	/// The key=value lines of an answer in their order (a key may come more than once).
	/// </summary>
	public static List<KeyValuePair<string, string>> ParseLines(string answer)
	{
		List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
		foreach (string raw in answer.Replace("\r\n", "\n").Split('\n'))
		{
			int eq = raw.IndexOf('=');
			if (eq > 0)
			{
				lines.Add(new KeyValuePair<string, string>(raw.Substring(0, eq).Trim(), FortiusNet.Unescape(raw.Substring(eq + 1))));
			}
		}
		return lines;
	}

	public static Dictionary<string, string> ParseFields(string answer)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		foreach (KeyValuePair<string, string> line in FortiusNet.ParseLines(answer))
		{
			fields[line.Key] = line.Value;
		}
		return fields;
	}

	public static string Field(Dictionary<string, string> fields, string key)
	{
		string value;
		return fields.TryGetValue(key, out value) ? value : "";
	}

	public static int ToInt(string value)
	{
		int result;
		return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
	}

	public static float ToFloat(string value)
	{
		float result;
		return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0f;
	}

	public static string FormEncode(List<KeyValuePair<string, string>> fields)
	{
		StringBuilder form = new StringBuilder();
		foreach (KeyValuePair<string, string> field in fields)
		{
			if (form.Length > 0)
			{
				form.Append('&');
			}
			form.Append(Uri.EscapeDataString(field.Key)).Append('=').Append(Uri.EscapeDataString((field.Value != null) ? field.Value : ""));
		}
		return form.ToString();
	}

	// The progress callback of a download, as curl calls it (CURLOPT_PROGRESSFUNCTION).
	public unsafe delegate int Progress(void* clientp, double dltotal, double dlnow, double ultotal, double ulnow);

	/// <summary>
	/// One HTTP request; form null makes it a GET, else a POST of the form. Returns the body of a
	/// 200 answer; throws a WebException on any failure (no answer, timeout, other status).
	/// progress, when given, is called as the body comes in and its length is known.
	/// </summary>
	public static unsafe byte[] Http(string url, string form, int timeout, Progress progress)
	{
		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
		request.Timeout = timeout;
		request.ReadWriteTimeout = timeout;
		if (request.RequestUri.IsLoopback)
		{
			request.Proxy = null;
		}
		if (form != null)
		{
			byte[] body = Encoding.UTF8.GetBytes(form);
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			request.ContentLength = body.Length;
			using (Stream stream = request.GetRequestStream())
			{
				stream.Write(body, 0, body.Length);
			}
		}
		using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
		using (Stream stream = response.GetResponseStream())
		using (MemoryStream memory = new MemoryStream())
		{
			long total = response.ContentLength;
			byte[] buffer = new byte[8192];
			int length;
			while ((length = stream.Read(buffer, 0, buffer.Length)) > 0)
			{
				memory.Write(buffer, 0, length);
				if (progress != null && total > 0)
				{
					progress(null, (double)total, (double)memory.Length, 0.0, 0.0);
				}
			}
			return memory.ToArray();
		}
	}

	public static string HttpText(string url, string form)
	{
		return Encoding.UTF8.GetString(FortiusNet.Http(url, form, FortiusNet.HttpTimeout, null));
	}

	/// <summary>
	/// Reads one line of a TCP answer (up to the line feed, without it); null when the connection
	/// ended first.
	/// </summary>
	public static string ReadLine(Stream stream)
	{
		MemoryStream line = new MemoryStream();
		while (true)
		{
			int b = stream.ReadByte();
			if (b < 0)
			{
				return null;
			}
			if (b == '\n')
			{
				break;
			}
			if (b != '\r')
			{
				line.WriteByte((byte)b);
			}
		}
		return Encoding.UTF8.GetString(line.ToArray());
	}

	/// <summary>
	/// Reads lines up to an empty line; null when the connection ended first.
	/// </summary>
	public static string ReadBlock(Stream stream)
	{
		StringBuilder block = new StringBuilder();
		while (true)
		{
			string line = FortiusNet.ReadLine(stream);
			if (line == null)
			{
				return null;
			}
			if (line.Length == 0)
			{
				return block.ToString();
			}
			block.Append(line).Append('\n');
		}
	}

	/// <summary>
	/// The address of a host name or IP text, IPv4 first.
	/// </summary>
	public static IPAddress Resolve(string host)
	{
		IPAddress address;
		if (IPAddress.TryParse(host, out address))
		{
			return address;
		}
		IPAddress[] addresses = Dns.GetHostAddresses(host);
		foreach (IPAddress a in addresses)
		{
			if (a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
			{
				return a;
			}
		}
		return addresses[0];
	}
}
