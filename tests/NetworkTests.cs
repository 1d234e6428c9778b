using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Xunit;

namespace Fortius.Tests
{
	// The multiplayer classes keep their instances in statics (GetInstance), so these tests run one
	// after another in one collection. All traffic goes to 127.0.0.1, every wait is bounded.
	[Collection("current folder")]
	public class NetworkTests
	{
		private static string temp_folder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "fortius_net_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		// A port p free for TCP and UDP, with p + 1 free for TCP too.
		private static int free_port()
		{
			for (int tries = 0; tries < 50; tries++)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				if (port >= 65534)
					continue;
				try
				{
					new UdpClient(new IPEndPoint(IPAddress.Loopback, port)).Close();
					TcpListener next = new TcpListener(IPAddress.Loopback, port + 1);
					next.Start();
					next.Stop();
					return port;
				}
				catch (SocketException)
				{
				}
			}
			throw new InvalidOperationException("no free port");
		}

		private static string system_md5(byte[] data)
		{
			using (MD5 md5 = MD5.Create())
				return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
		}

		[Fact]
		public void ServerAnswerIsParsedIntoRemoteServer()
		{
			CFortiusRemoteServer server = new CFortiusRemoteServer();
			server.SetFromAnswer("name=Sunday ride\ndescription=two\\nlines\nversion=1.0\nmode=1\nmaxplayers=6\n"
				+ "curplayers=2\nport=7328\naddress=127.0.0.1\nmapfile=atlantis.xyz\nroutefile=alps.rlv\ngametype=1\n"
				+ "collision=1\ncountdown=612.5\nwinddirection=3\nwindstrength=4\nweather=2\nfinishquit=1\n"
				+ "eddybrake=1\nmotorbrake=0\nlaps=3\ndistance=12345.5\npassword=5ebe2294ecd0e0f08eab7690d2a6ee69\n"
				+ "routemd5=f550e6403a83f1aab01b56aaad7ba9a8\ncoursename=Col\ncatalysttype=2\nplayer=Ann\nplayer=Bob\n");
			Assert.Equal("Sunday ride", server.ServerName);
			Assert.Equal("two\nlines", server.Description);
			Assert.Equal("1.0", server.Version);
			Assert.Equal(1, server.GameMode);
			Assert.Equal(6, server.MaxPlayers);
			Assert.Equal(2, server.CurPlayers);
			Assert.Equal(7328, server.Port);
			Assert.Equal("127.0.0.1", server.Address);
			Assert.Equal("atlantis.xyz", server.MapFile);
			Assert.Equal("alps.rlv", server.RouteFile);
			Assert.True(server.GameType);
			Assert.True(server.Collision);
			Assert.Equal(612.5f, server.CountDown);
			Assert.Equal(3, server.WindDirection);
			Assert.Equal(4, server.WindStrength);
			Assert.Equal(2, server.Weather);
			Assert.True(server.FinishQuit);
			Assert.True(server.EddyBrakeAllowed);
			Assert.False(server.MotorBrakeAllowed);
			Assert.Equal(3, server.Laps);
			Assert.Equal(12345.5f, server.Distance);
			Assert.Equal("5ebe2294ecd0e0f08eab7690d2a6ee69", server.Password);
			Assert.Equal("f550e6403a83f1aab01b56aaad7ba9a8", server.RouteMD5);
			Assert.Equal("Col", server.CourseName);
			Assert.Equal(2, server.CatalystType);
			Assert.Equal(new object[] { "Ann", "Bob" }, server.m_PlayerArray.ToArray());

			// A later answer replaces what it names and keeps the rest.
			server.SetFromAnswer("name=Monday\ncurplayers=3\nplayer=Cas\n");
			Assert.Equal("Monday", server.ServerName);
			Assert.Equal(3, server.CurPlayers);
			Assert.Equal("alps.rlv", server.RouteFile);
			Assert.Equal(new object[] { "Cas" }, server.m_PlayerArray.ToArray());
		}

		[Fact]
		public void RouteChecksumIsMD5AndFindsTheRoute()
		{
			string folder = temp_folder();
			try
			{
				Random random = new Random(7);
				foreach (int length in new int[] { 0, 1, 55, 56, 63, 64, 65, 119, 120, 4096, 100001 })
				{
					byte[] data = new byte[length];
					random.NextBytes(data);
					string file = Path.Combine(folder, "r" + length);
					File.WriteAllBytes(file, data);
					Assert.Equal(system_md5(data), CMD5Checksum.GetMD5(file));
				}
				File.WriteAllText(Path.Combine(folder, "abc"), "abc");
				Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CMD5Checksum.GetMD5(Path.Combine(folder, "abc")));

				FortiusHash hash = FortiusHash.GetInstance();
				hash.RouteDir = Path.Combine(folder, "none") + "\\";
				hash.MPRouteDir = Path.Combine(folder, "mp") + "\\";
				Assert.Equal(1L, hash.HaveRoute("900150983cd24fb0d6963f7d28e17f72"));
				string saved = hash.SaveRoute("900150983cd24fb0d6963f7d28e17f72", System.Text.Encoding.ASCII.GetBytes("abc"));
				Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Path.GetFileName(saved));
				Assert.Equal(0L, hash.HaveRoute("900150983CD24FB0D6963F7D28E17F72"));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		// Web racing with the master gone: not up, and no licence.
		[Fact]
		public void AMasterThatIsDownIsNotUp()
		{
			CFortiusCurl down = new CFortiusCurl();
			down.SetMasterURL("http://127.0.0.1:" + free_port() + "/");
			Assert.False(down.IsServerUp());
			Assert.False(down.IsLicenseValid("1234"));
		}

		[Fact]
		public void LanServerIsDiscoveredJoinedByIPAndSendsItsRoute()
		{
			string folder = temp_folder();
			int port = free_port();
			byte[] route = new byte[30000];
			new Random(3).NextBytes(route);
			string route_file = Path.Combine(folder, "hills.xyz");
			File.WriteAllBytes(route_file, route);
			string md5 = system_md5(route);
			GameServer game = new GameServer(new string[] { "name=Test server", "route=" + route_file, "map=atlantis.xyz",
				"port=" + port, "laps=2", "distance=12000", "maxplayers=6", "player=Ann", "player=Bob", "password=secret" });
			game.Start();
			string setting = Environment.GetEnvironmentVariable("FORTIUS_LAN_ADDRESS");
			Environment.SetEnvironmentVariable("FORTIUS_LAN_ADDRESS", "127.0.0.1:" + port);
			try
			{
				CFortiusClient client = new CFortiusClient();
				CFortiusReceive receive = new CFortiusReceive();
				client.Discover_Servers();
				client.Update(0f);
				Assert.Equal(1, client.GetRemoteServersCount());
				CFortiusRemoteServer server = client.GetRemoteServer(0);
				Assert.Equal("Test server", server.ServerName);
				Assert.Equal("127.0.0.1", server.Address);
				Assert.Equal(port, server.Port);
				Assert.Equal("hills.xyz", server.RouteFile);
				Assert.Equal(12000f, server.Distance);
				Assert.Equal(2, server.CurPlayers);
				Assert.Equal(6, server.MaxPlayers);
				Assert.True(server.GameType);
				Assert.True(server.CountDown > 0f);
				Assert.Equal(md5, server.RouteMD5);

				// Answering again updates the same entry.
				client.Discover_Servers();
				client.Update(0f);
				Assert.Equal(1, client.GetRemoteServersCount());

				// Join by IP: a wrong port fails, the route port gives the server's data.
				Assert.True(client.ConnectRoute("127.0.0.1", 0, (uint)free_port(), "") < 0);
				Assert.True(client.IsDisconnected());
				Assert.Equal(0, client.ConnectRoute("127.0.0.1", 0, (uint)port + 1, ""));
				client.ClearRemoteServers();
				receive.Send_GetOfflineData();
				for (int i = 0; i < 20 && client.GetRemoteServersCount() == 0; i++)
					client.UpdateRoute(0.3f);
				Assert.Equal(1, client.GetRemoteServersCount());
				Assert.Equal("Test server", client.GetRemoteServer(0).ServerName);
				Assert.Equal(port, client.GetRemoteServer(0).Port);

				// The route comes into the multiplayer route folder under its checksum.
				FortiusHash hash = FortiusHash.GetInstance();
				hash.RouteDir = Path.Combine(folder, "routes") + "\\";
				hash.MPRouteDir = Path.Combine(folder, "routesMP") + "\\";
				Assert.Equal(1L, hash.HaveRoute(md5));
				Assert.Equal(0, client.ConnectRoute("127.0.0.1", 0, (uint)port + 1, ""));
				receive.Send_AskRoute();
				Assert.Equal(0L, hash.HaveRoute(md5));
				Assert.Equal(md5, CMD5Checksum.GetMD5(Path.Combine(folder, "routesMP", md5)));
			}
			finally
			{
				Environment.SetEnvironmentVariable("FORTIUS_LAN_ADDRESS", setting);
				game.Stop();
				Directory.Delete(folder, true);
			}
		}
	}
}
