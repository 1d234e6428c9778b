// Stand-in for the master server of web racing, which CFortiusCurl (003_part) talks to over HTTP:
// rider registrations, the list of game servers, route files and the licence check. The real
// master can't be had; this one listens only on 127.0.0.1.
//
//   MasterServer.exe <port> <data folder> [<route folder>]
//
// Registrations are kept for real as files <data folder>/users/<serial>.txt, registered game
// servers as <data folder>/servers/<address>_<port>.txt; route files are served from the route
// folder (default <data folder>/routes), found by their MD5 checksum. The licence answer is
// always "not valid": no key, setting or argument changes that.
//
// The protocol (answers are UTF-8 "key=value" lines; \\, \n and \r escaped in values):
//   GET  /ping                      -> ok=1
//   GET  /user?serial=S             -> ok=1 + the registration's fields, or ok=0 + error=...
//   POST /register, POST /update    (form fields of a registration) -> ok=1, or ok=0 + error=...
//   GET  /license?serial=S          -> valid=0
//   POST /server                    (form fields of a game server) -> ok=1
//   GET  /servers[?address=A&port=P] -> one block of lines a server, blocks parted by an empty line
//   GET  /route?md5=M               -> the route file (404 when there is none)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public class MasterServer
{
	private readonly HttpListener m_Listener = new HttpListener();
	private readonly string m_Users;
	private readonly string m_Servers;
	private readonly string m_Routes;
	private Thread m_Thread;

	// The fields a registration keeps, in the order they are written.
	private static readonly string[] RegisterFields = {
		"firstname", "insertion", "lastname", "dataofbirth", "phone", "email", "postaladdress",
		"postalcode", "city", "stateregion", "country", "serialnumber", "extrainfo", "firstregdate",
		"licensevaliduntil", "lanallowed", "leftrightallowed", "googleapp", "gender" };

	public MasterServer(int port, string dataFolder, string routeFolder)
	{
		m_Users = Path.Combine(dataFolder, "users");
		m_Servers = Path.Combine(dataFolder, "servers");
		m_Routes = routeFolder ?? Path.Combine(dataFolder, "routes");
		Directory.CreateDirectory(m_Users);
		Directory.CreateDirectory(m_Servers);
		Directory.CreateDirectory(m_Routes);
		m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
	}

	public static int Main(string[] args)
	{
		if (args.Length < 2)
		{
			Console.Error.WriteLine("usage: MasterServer <port> <data folder> [<route folder>]");
			return 2;
		}
		MasterServer server = new MasterServer(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : null);
		server.Start();
		Console.WriteLine("master server stand-in on http://127.0.0.1:" + args[0] + "/");
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}

	public void Start()
	{
		m_Listener.Start();
		m_Thread = new Thread(Serve);
		m_Thread.IsBackground = true;
		m_Thread.Start();
	}

	public void Stop()
	{
		m_Listener.Close();
	}

	private void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = m_Listener.GetContext();
			}
			catch (Exception)
			{
				return; // stopped
			}
			try
			{
				Handle(context);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("master: " + e.Message);
				try { context.Response.StatusCode = 500; context.Response.Close(); } catch (Exception) { }
			}
		}
	}

	private void Handle(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		Dictionary<string, string> query = ParseForm(request.Url.Query.TrimStart('?'));
		string body = "";
		if (request.HttpMethod == "POST")
		{
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
		}
		Dictionary<string, string> form = ParseForm(body);
		string path = request.Url.AbsolutePath.Trim('/');
		Console.WriteLine("master: " + request.HttpMethod + " " + request.Url.PathAndQuery);
		switch (path)
		{
			case "ping":
				Answer(context, "ok=1\n");
				break;
			case "user":
			{
				string file = UserFile(Get(query, "serial"));
				if (file == null || !File.Exists(file))
					Answer(context, "ok=0\nerror=not registered\n");
				else
					Answer(context, "ok=1\n" + File.ReadAllText(file, Encoding.UTF8));
				break;
			}
			case "register":
			case "update":
			{
				string file = UserFile(Get(form, "serialnumber"));
				if (file == null)
					Answer(context, "ok=0\nerror=no serial number\n");
				else if (path == "register" && File.Exists(file))
					Answer(context, "ok=0\nerror=already registered\n");
				else if (path == "update" && !File.Exists(file))
					Answer(context, "ok=0\nerror=not registered\n");
				else
				{
					StringBuilder data = new StringBuilder();
					foreach (string key in RegisterFields)
						data.Append(key).Append('=').Append(Escape(Get(form, key))).Append('\n');
					File.WriteAllText(file, data.ToString(), new UTF8Encoding(false));
					Answer(context, "ok=1\n");
				}
				break;
			}
			case "license":
				// The licence check stays in force: the stand-in never grants one.
				Answer(context, "valid=0\n");
				break;
			case "server":
			{
				string address = Get(form, "address");
				if (address.Length == 0)
					address = request.RemoteEndPoint.Address.ToString();
				// The fields in their order (a player field a rider), the address and the time.
				StringBuilder data = new StringBuilder();
				foreach (KeyValuePair<string, string> field in ParseFormLines(body))
					if (field.Key != "address")
						data.Append(field.Key).Append('=').Append(Escape(field.Value)).Append('\n');
				data.Append("address=").Append(Escape(address)).Append('\n');
				data.Append("registered=").Append(DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture)).Append('\n');
				File.WriteAllText(ServerFile(address, Get(form, "port")), data.ToString(), new UTF8Encoding(false));
				Answer(context, "ok=1\n");
				break;
			}
			case "servers":
				Answer(context, ListServers(Get(query, "address"), Get(query, "port")));
				break;
			case "route":
			{
				string file = FindRoute(Get(query, "md5"));
				if (file == null)
				{
					context.Response.StatusCode = 404;
					Answer(context, "error=no route\n");
				}
				else
				{
					byte[] data = File.ReadAllBytes(file);
					context.Response.ContentType = "application/octet-stream";
					context.Response.ContentLength64 = data.Length;
					context.Response.OutputStream.Write(data, 0, data.Length);
					context.Response.Close();
				}
				break;
			}
			default:
				context.Response.StatusCode = 404;
				Answer(context, "error=unknown request\n");
				break;
		}
	}

	// Each server's countdown runs from the moment it registered; a server whose countdown has run
	// out (its race under way) or that stopped registering is not listed.
	private string ListServers(string address, string port)
	{
		StringBuilder list = new StringBuilder();
		foreach (string file in Directory.GetFiles(m_Servers, "*.txt"))
		{
			List<KeyValuePair<string, string>> lines = ParseLines(File.ReadAllText(file, Encoding.UTF8));
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (KeyValuePair<string, string> line in lines)
				fields[line.Key] = line.Value;
			if (address.Length > 0 && (Get(fields, "address") != address || Get(fields, "port") != port))
				continue;
			double passed = (DateTime.UtcNow - new DateTime(long.Parse(Get(fields, "registered"), CultureInfo.InvariantCulture), DateTimeKind.Utc)).TotalSeconds;
			float countdown;
			float.TryParse(Get(fields, "countdown"), NumberStyles.Float, CultureInfo.InvariantCulture, out countdown);
			double left = countdown - passed;
			if (left <= 0)
				continue;
			foreach (KeyValuePair<string, string> line in lines)
			{
				if (line.Key == "registered")
					continue;
				string value = line.Key == "countdown" ? left.ToString("0.0", CultureInfo.InvariantCulture) : line.Value;
				list.Append(line.Key).Append('=').Append(Escape(value)).Append('\n');
			}
			list.Append('\n');
		}
		return list.ToString();
	}

	private string FindRoute(string md5)
	{
		if (md5.Length == 0)
			return null;
		foreach (string file in Directory.GetFiles(m_Routes))
		{
			using (MD5 hash = MD5.Create())
			using (FileStream stream = File.OpenRead(file))
			{
				string sum = BitConverter.ToString(hash.ComputeHash(stream)).Replace("-", "");
				if (string.Equals(sum, md5, StringComparison.OrdinalIgnoreCase))
					return file;
			}
		}
		return null;
	}

	private string UserFile(string serial)
	{
		string name = SafeName(serial);
		return name.Length == 0 ? null : Path.Combine(m_Users, name + ".txt");
	}

	private string ServerFile(string address, string port)
	{
		return Path.Combine(m_Servers, SafeName(address) + "_" + SafeName(port) + ".txt");
	}

	private static string SafeName(string text)
	{
		StringBuilder name = new StringBuilder();
		foreach (char c in text)
			if (char.IsLetterOrDigit(c) || c == '.' || c == '-')
				name.Append(c);
		return name.ToString();
	}

	private static void Answer(HttpListenerContext context, string text)
	{
		byte[] data = Encoding.UTF8.GetBytes(text);
		context.Response.ContentType = "text/plain; charset=utf-8";
		context.Response.ContentLength64 = data.Length;
		context.Response.OutputStream.Write(data, 0, data.Length);
		context.Response.Close();
	}

	private static string Get(Dictionary<string, string> fields, string key)
	{
		string value;
		return fields.TryGetValue(key, out value) ? value : "";
	}

	private static List<KeyValuePair<string, string>> ParseFormLines(string text)
	{
		List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		foreach (string pair in text.Split('&'))
		{
			int eq = pair.IndexOf('=');
			if (eq <= 0)
				continue;
			fields.Add(new KeyValuePair<string, string>(Uri.UnescapeDataString(pair.Substring(0, eq).Replace('+', ' ')), Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '))));
		}
		return fields;
	}

	private static Dictionary<string, string> ParseForm(string text)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		foreach (KeyValuePair<string, string> field in ParseFormLines(text))
			fields[field.Key] = field.Value;
		return fields;
	}

	private static string Escape(string value)
	{
		return value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	private static string Unescape(string value)
	{
		StringBuilder text = new StringBuilder();
		for (int i = 0; i < value.Length; i++)
		{
			if (value[i] == '\\' && i + 1 < value.Length)
			{
				i++;
				text.Append(value[i] == 'n' ? '\n' : value[i] == 'r' ? '\r' : value[i]);
			}
			else
				text.Append(value[i]);
		}
		return text.ToString();
	}

	private static List<KeyValuePair<string, string>> ParseLines(string text)
	{
		List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
		foreach (string raw in text.Replace("\r\n", "\n").Split('\n'))
		{
			int eq = raw.IndexOf('=');
			if (eq > 0)
				lines.Add(new KeyValuePair<string, string>(raw.Substring(0, eq), Unescape(raw.Substring(eq + 1))));
		}
		return lines;
	}
}
