// Stand-in for a game server on the LAN: another rider's game that hosts a race, which
// CFortiusClient and CFortiusReceive (003_part) talk to. It plays no race: started with its
// settings, it answers discovery with them and sends its route file when asked.
//
//   GameServer.exe key=value ... | GameServer.exe @settings.txt (one key=value a line)
//
// Settings (default): name (Fortius server), description, version (1.0), mode (0 = VR, 1 = video,
// 2 = catalyst), map (map file, e.g. atlantis.xyz), route (path of the route file), routefile
// (its name shown; default the route's file name), course, catalyst (catalyst type), laps (1),
// distance (metres, 0), maxplayers (8), player (a rider; once a rider), curplayers (the riders
// named, at least 1), password (none; sent as its MD5 and marks the game as needing one),
// port (7328; routes on port + 1), bind (127.0.0.1), countdown (900 s to the start),
// collision (1), weather (0), winddirection (0), windstrength (0), finishquit (0),
// eddybrake (1), motorbrake (1), master (a master URL to register with every 10 s; none).
//
// Protocol (UTF-8 "key=value" lines; \\, \n and \r escaped in values):
//   UDP on the game port: "FORTIUS DISCOVER" -> "FORTIUS SERVER" line + the server's lines
//   TCP on the game port + 1, one request a line:
//     GETINFO  -> the server's lines, an empty line
//     GETROUTE -> file=, md5=, size=N, an empty line, N bytes (or error=... and an empty line)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public class GameServer
{
	private readonly Dictionary<string, string> m_Settings = new Dictionary<string, string>();
	private readonly List<string> m_Players = new List<string>();
	private readonly DateTime m_Started = DateTime.UtcNow;
	private UdpClient m_Udp;
	private TcpListener m_Tcp;
	private volatile bool m_Stopped;

	public GameServer(IEnumerable<string> settings)
	{
		foreach (string setting in settings)
		{
			int eq = setting.IndexOf('=');
			if (eq <= 0)
				continue;
			string key = setting.Substring(0, eq).Trim();
			string value = setting.Substring(eq + 1).Trim();
			if (key == "player")
				m_Players.Add(value);
			else
				m_Settings[key] = value;
		}
	}

	public static int Main(string[] args)
	{
		List<string> settings = new List<string>();
		foreach (string arg in args)
		{
			if (arg.StartsWith("@"))
				settings.AddRange(File.ReadAllLines(arg.Substring(1)));
			else
				settings.Add(arg);
		}
		GameServer server = new GameServer(settings);
		server.Start();
		Console.WriteLine("game server stand-in \"" + server.Get("name", "") + "\" on " + server.Get("bind", "127.0.0.1") + ":" + server.Port + " (routes on " + (server.Port + 1) + ")");
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}

	public string Get(string key, string fallback)
	{
		string value;
		return m_Settings.TryGetValue(key, out value) && value.Length > 0 ? value : fallback;
	}

	public int Port
	{
		get { return int.Parse(Get("port", "7328"), CultureInfo.InvariantCulture); }
	}

	private string RoutePath
	{
		get { return Get("route", ""); }
	}

	public string RouteMD5
	{
		get
		{
			if (RoutePath.Length == 0 || !File.Exists(RoutePath))
				return "";
			using (MD5 md5 = MD5.Create())
				return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(RoutePath))).Replace("-", "").ToLowerInvariant();
		}
	}

	/// <summary>
	/// The server's lines: its settings as the client reads them.
	/// </summary>
	public string Describe()
	{
		string password = Get("password", "");
		string passwordMD5 = "";
		if (password.Length > 0)
		{
			using (MD5 md5 = MD5.Create())
				passwordMD5 = BitConverter.ToString(md5.ComputeHash(Encoding.Default.GetBytes(password))).Replace("-", "").ToLowerInvariant();
		}
		double left = double.Parse(Get("countdown", "900"), CultureInfo.InvariantCulture) - (DateTime.UtcNow - m_Started).TotalSeconds;
		StringBuilder text = new StringBuilder();
		Line(text, "name", Get("name", "Fortius server"));
		Line(text, "description", Get("description", ""));
		Line(text, "version", Get("version", "1.0"));
		Line(text, "mode", Get("mode", "0"));
		Line(text, "maxplayers", Get("maxplayers", "8"));
		Line(text, "curplayers", Get("curplayers", Math.Max(1, m_Players.Count).ToString(CultureInfo.InvariantCulture)));
		Line(text, "port", Port.ToString(CultureInfo.InvariantCulture));
		Line(text, "mapfile", Get("map", ""));
		Line(text, "routefile", Get("routefile", RoutePath.Length > 0 ? Path.GetFileName(RoutePath) : ""));
		Line(text, "gametype", password.Length > 0 ? "1" : "0");
		Line(text, "collision", Get("collision", "1"));
		Line(text, "countdown", Math.Max(0.0, left).ToString("0.0", CultureInfo.InvariantCulture));
		Line(text, "winddirection", Get("winddirection", "0"));
		Line(text, "windstrength", Get("windstrength", "0"));
		Line(text, "weather", Get("weather", "0"));
		Line(text, "finishquit", Get("finishquit", "0"));
		Line(text, "eddybrake", Get("eddybrake", "1"));
		Line(text, "motorbrake", Get("motorbrake", "1"));
		Line(text, "laps", Get("laps", "1"));
		Line(text, "distance", Get("distance", "0"));
		Line(text, "password", passwordMD5);
		Line(text, "routemd5", RouteMD5);
		Line(text, "coursename", Get("course", ""));
		Line(text, "catalysttype", Get("catalyst", "0"));
		foreach (string player in m_Players)
			Line(text, "player", player);
		return text.ToString();
	}

	private static void Line(StringBuilder text, string key, string value)
	{
		text.Append(key).Append('=').Append(value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r")).Append('\n');
	}

	public void Start()
	{
		IPAddress bind = IPAddress.Parse(Get("bind", "127.0.0.1"));
		m_Udp = new UdpClient(new IPEndPoint(bind, Port));
		m_Tcp = new TcpListener(bind, Port + 1);
		m_Tcp.Start();
		Run(AnswerDiscovery);
		Run(AcceptRoutes);
		if (Get("master", "").Length > 0)
			Run(RegisterWithMaster);
	}

	public void Stop()
	{
		m_Stopped = true;
		m_Udp.Close();
		m_Tcp.Stop();
	}

	private static void Run(ThreadStart work)
	{
		Thread thread = new Thread(work);
		thread.IsBackground = true;
		thread.Start();
	}

	private void AnswerDiscovery()
	{
		while (!m_Stopped)
		{
			try
			{
				IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
				string request = Encoding.UTF8.GetString(m_Udp.Receive(ref from));
				if (!request.StartsWith("FORTIUS DISCOVER"))
					continue;
				byte[] answer = Encoding.UTF8.GetBytes("FORTIUS SERVER\n" + Describe());
				m_Udp.Send(answer, answer.Length, from);
				Console.WriteLine("game server: discovery from " + from);
			}
			catch (Exception)
			{
				if (m_Stopped)
					return;
			}
		}
	}

	private void AcceptRoutes()
	{
		while (!m_Stopped)
		{
			TcpClient client;
			try
			{
				client = m_Tcp.AcceptTcpClient();
			}
			catch (Exception)
			{
				return;
			}
			Run(delegate { ServeRoutes(client); });
		}
	}

	private void ServeRoutes(TcpClient client)
	{
		using (client)
		{
			try
			{
				client.ReceiveTimeout = 60000;
				NetworkStream stream = client.GetStream();
				StreamReaderLines lines = new StreamReaderLines(stream);
				string request;
				while ((request = lines.ReadLine()) != null)
				{
					Console.WriteLine("game server: " + request + " from " + client.Client.RemoteEndPoint);
					byte[] answer;
					if (request == "GETINFO")
						answer = Encoding.UTF8.GetBytes(Describe() + "\n");
					else if (request == "GETROUTE")
					{
						if (RoutePath.Length == 0 || !File.Exists(RoutePath))
							answer = Encoding.UTF8.GetBytes("error=no route\n\n");
						else
						{
							byte[] data = File.ReadAllBytes(RoutePath);
							byte[] head = Encoding.UTF8.GetBytes("file=" + Path.GetFileName(RoutePath) + "\nmd5=" + RouteMD5 + "\nsize=" + data.Length + "\n\n");
							answer = new byte[head.Length + data.Length];
							Buffer.BlockCopy(head, 0, answer, 0, head.Length);
							Buffer.BlockCopy(data, 0, answer, head.Length, data.Length);
						}
					}
					else
						answer = Encoding.UTF8.GetBytes("error=unknown request\n\n");
					stream.Write(answer, 0, answer.Length);
				}
			}
			catch (Exception)
			{
			}
		}
	}

	// A real game server announces itself to the master for web racing; so does this one when a
	// master URL is given.
	private void RegisterWithMaster()
	{
		string url = Get("master", "");
		if (!url.EndsWith("/"))
			url += "/";
		while (!m_Stopped)
		{
			try
			{
				StringBuilder form = new StringBuilder();
				foreach (string line in Describe().Split('\n'))
				{
					int eq = line.IndexOf('=');
					if (eq <= 0)
						continue;
					if (form.Length > 0)
						form.Append('&');
					form.Append(Uri.EscapeDataString(line.Substring(0, eq))).Append('=').Append(Uri.EscapeDataString(line.Substring(eq + 1)));
				}
				if (Get("bind", "127.0.0.1") != "0.0.0.0")
					form.Append("&address=").Append(Uri.EscapeDataString(Get("bind", "127.0.0.1")));
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + "server");
				request.Method = "POST";
				request.Timeout = 5000;
				if (request.RequestUri.IsLoopback)
					request.Proxy = null;
				request.ContentType = "application/x-www-form-urlencoded";
				byte[] body = Encoding.UTF8.GetBytes(form.ToString());
				using (Stream stream = request.GetRequestStream())
					stream.Write(body, 0, body.Length);
				request.GetResponse().Close();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("game server: master registration failed: " + e.Message);
			}
			Thread.Sleep(10000);
		}
	}

	// Lines of a byte stream, read byte by byte so nothing past a line is taken from the stream.
	private class StreamReaderLines
	{
		private readonly Stream m_Stream;

		public StreamReaderLines(Stream stream)
		{
			m_Stream = stream;
		}

		public string ReadLine()
		{
			MemoryStream line = new MemoryStream();
			int b;
			while ((b = m_Stream.ReadByte()) >= 0)
			{
				if (b == '\n')
					return Encoding.UTF8.GetString(line.ToArray());
				if (b != '\r')
					line.WriteByte((byte)b);
			}
			return line.Length > 0 ? Encoding.UTF8.GetString(line.ToArray()) : null;
		}
	}
}
