/*
 * Checks the multiplayer network code on this machine. The tests cover the route checksum against
 * the platform's MD5, finding and saving routes by digest, a master URL with nothing started on
 * it, and LAN discovery of a GameServer started by the test. The tests that use the disk work in a
 * run folder from TestFolders and leave it in finally. Discovery is steered by the
 * FORTIUS_LAN_ADDRESS variable, which the test sets and then restores.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Xunit;

namespace Fortius.Tests
{
	// The multiplayer classes keep their instances in statics (GetInstance), so these tests run one
	// after another in one collection. All traffic goes to 127.0.0.1, every wait is bounded.
	[Collection("current folder")]
	public class NetworkTests
	{
		private static string system_md5(byte[] data)
		{
			using (MD5 md5 = MD5.Create())
				return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
		}

		[Fact]
		public void Route_checksum_is_md5_and_finds_the_route()
		{
			string folder = TestFolders.make_run_folder();
			try
			{
				Random random = new Random(7);
				// Lengths sit around MD5's 64-byte blocks: 55 bytes leave room for the padding in
				// one block, 56 need a second, 0 is the empty input and 100001 spans many blocks.
				foreach (int length in new int[] { 0, 1, 55, 56, 63, 64, 65, 119, 120, 4096, 100001 })
				{
					byte[] data = new byte[length];
					random.NextBytes(data);
					string file = Path.Combine(folder, "r" + length);
					File.WriteAllBytes(file, data);
					Assert.Equal(system_md5(data), CMD5Checksum.GetMD5(file));
				}
				File.WriteAllText(Path.Combine(folder, "abc"), "abc");
				// The well-known MD5 digest of the three bytes "abc".
				Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CMD5Checksum.GetMD5(Path.Combine(folder, "abc")));

				FortiusHash hash = FortiusHash.GetInstance();
				// RouteDir names a folder that is never created, so a route can only be found in
				// MPRouteDir.
				hash.RouteDir = Path.Combine(folder, "none") + "\\";
				hash.MPRouteDir = Path.Combine(folder, "mp") + "\\";
				// 1 means not found, since nothing is saved yet.
				Assert.Equal(1L, hash.HaveRoute("900150983cd24fb0d6963f7d28e17f72"));
				string saved = hash.SaveRoute("900150983cd24fb0d6963f7d28e17f72", System.Text.Encoding.ASCII.GetBytes("abc"));
				Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Path.GetFileName(saved));
				// After SaveRoute wrote a file named by the digest, 0 reports it found, even with
				// the digest given in upper case.
				Assert.Equal(0L, hash.HaveRoute("900150983CD24FB0D6963F7D28E17F72"));
			}
			finally
			{
				TestFolders.leave_run_folder(folder);
			}
		}

		// Web racing with the master gone: not up, and no licence.
		[Fact]
		public void A_master_that_is_down_is_not_up()
		{
			CFortiusCurl down = new CFortiusCurl();
			// No master is started on this port, so both calls below must fail.
			down.SetMasterURL("http://127.0.0.1:" + TestFolders.free_port() + "/");
			Assert.False(down.IsServerUp());
			Assert.False(down.IsLicenseValid("1234"));
		}

		[Fact]
		public void Lan_server_is_discovered_with_its_settings()
		{
			string folder = TestFolders.make_run_folder();
			int port = TestFolders.free_port();
			byte[] route = new byte[30000];
			new Random(3).NextBytes(route);
			string route_file = Path.Combine(folder, "hills.xyz");
			File.WriteAllBytes(route_file, route);
			string md5 = system_md5(route);
			GameServer game = new GameServer(new string[] { "name=Test server", "route=" + route_file, "map=atlantis.xyz",
				"port=" + port, "laps=2", "distance=12000", "maxplayers=6", "player=Ann", "player=Bob", "password=secret" });
			game.Start();
			string setting = Environment.GetEnvironmentVariable("FORTIUS_LAN_ADDRESS");
			// Points discovery at the game server on loopback; the old value goes back in finally.
			Environment.SetEnvironmentVariable("FORTIUS_LAN_ADDRESS", "127.0.0.1:" + port);
			try
			{
				CFortiusClient client = new CFortiusClient();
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
				// The server reports the MD5 of the route file's bytes, the same digest system_md5
				// gives.
				Assert.Equal(md5, server.RouteMD5);

				// Answering again updates the same entry.
				client.Discover_Servers();
				client.Update(0f);
				// A second answer from the same server updates its entry rather than adding a
				// second one.
				Assert.Equal(1, client.GetRemoteServersCount());
			}
			finally
			{
				Environment.SetEnvironmentVariable("FORTIUS_LAN_ADDRESS", setting);
				game.Stop();
				TestFolders.leave_run_folder(folder);
			}
		}
	}
}
