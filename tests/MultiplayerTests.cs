using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using Xunit;

using Fortius.core.catalyst;
using Fortius.screen.multi;
using ralsavik.gui;

namespace Fortius.Tests
{
	// The multiplayer classes keep their instances in statics and the join changes the current
	// folder: these run one after another with the other tests that do.
	[Collection("current folder")]
	public class MultiplayerTests
	{
		[Fact]
		public void Client_server_list_adds_removes_and_ignores_indexes_out_of_range()
		{
			CFortiusClient client = new CFortiusClient();
			Assert.Equal(0, client.GetRemoteServersCount());
			Assert.True(client.IsDisconnected());

			CFortiusRemoteServer first = client.AddRemoteServer();
			CFortiusRemoteServer second = client.AddRemoteServer();
			Assert.Equal(2, client.GetRemoteServersCount());
			Assert.Same(second, client.GetRemoteServer(1));

			// Out of range: no server, and a removal changes nothing.
			Assert.Null(client.GetRemoteServer(2));
			Assert.Null(client.GetRemoteServer(-1));
			client.RemoveRemoteServer(2);
			client.RemoveRemoteServer(-1);
			Assert.Equal(2, client.GetRemoteServersCount());

			// Later servers move down one place.
			client.RemoveRemoteServer(0);
			Assert.Equal(1, client.GetRemoteServersCount());
			Assert.Same(second, client.GetRemoteServer(0));

			client.ClearRemoteServers();
			Assert.Equal(0, client.GetRemoteServersCount());
			Assert.Null(client.GetRemoteServer(0));
		}

		// The master stand-in, on the port that MultiPlayCore's master was pointed at (MasterPort).
		internal static MasterServer start_master(string folder)
		{
			MasterServer master = new MasterServer(new Uri(Environment.GetEnvironmentVariable("FORTIUS_MASTER_URL")).Port, folder, null);
			master.Start();
			return master;
		}

		[Fact]
		public void Registration_is_sent_to_the_master_and_kept_encrypted_on_this_pc()
		{
			string folder = Path.Combine(Path.GetTempPath(), "fortius_mp_" + Guid.NewGuid().ToString("N"));
			MasterServer master = start_master(folder);
			uint serial = (uint)new Random().Next(100000, 999999);
			string local_file = System.Windows.Forms.Application.UserAppDataPath + "\\fmp" + serial + ".rgd";
			try
			{
				MultiPlayCore mp = MultiPlayCore.instance();
				mp.set_dev_sn(serial);
				mp.init_user();
				Assert.Equal(MultiPlayCore.USER_TYPE.FIRST_WITH_LOCAL_N, mp.cur_user);

				mp.local_user_working[0] = "Jan";
				mp.local_user_working[2] = "Smit";
				mp.local_user_working[3] = "12/05/1980";
				mp.local_user_working[4] = "jan@example.org";
				mp.local_user_working[7] = "Delft";
				mp.local_user_working[12] = "Male";
				Assert.True(mp.register_user());

				// Read back from the master and the local file, as at the next start.
				mp.init_user();
				Assert.Equal(MultiPlayCore.USER_TYPE.REG_WITH_LOCAL_1, mp.cur_user);
				Assert.Equal("Smit", mp.local_user_working[2]);
				Assert.Equal("Male", mp.local_user_working[12]);

				// A changed field goes as an update, to the master and into the local file.
				mp.local_user_working[7] = "Leiden";
				Assert.True(mp.register_user());
				string local = File.ReadAllText(local_file.Replace('\\', Path.DirectorySeparatorChar));
				Assert.DoesNotContain("Leiden", local);
				using (BinaryReader reader = new BinaryReader(File.OpenRead(local_file.Replace('\\', Path.DirectorySeparatorChar))))
					Assert.Contains("^Leiden^", Encrypter.Decrypto(reader.ReadString()));

				mp.init_user();
				Assert.Equal("Leiden", mp.local_user_working[7]);

				// The master never grants a web licence.
				Assert.False(mp.IsLicenseValid());
			}
			finally
			{
				master.Stop();
				Directory.Delete(folder, true);
				File.Delete(local_file.Replace('\\', Path.DirectorySeparatorChar));
			}
		}

		[Fact]
		public void Server_list_sorts_by_the_chosen_column_both_ways()
		{
			MultiPlayCore mp = MultiPlayCore.instance();
			mp.remote_servers.Clear();
			foreach (string name in new string[] { "beta", "Alpha", "gamma" })
			{
				MultiPlayCore.ServerStruct server = new MultiPlayCore.ServerStruct();
				server.server_name = name;
				server.ride_name = name == "beta" ? "a.imf" : "z.imf";
				mp.remote_servers.Add(server);
			}
			MultiPlayCore.descend = false;
			mp.sort_servers(0);
			Assert.Equal(new string[] { "Alpha", "beta", "gamma" }, names(mp.remote_servers));
			MultiPlayCore.descend = true;
			mp.sort_servers(0);
			Assert.Equal(new string[] { "gamma", "beta", "Alpha" }, names(mp.remote_servers));
			MultiPlayCore.descend = false;
			mp.sort_servers(2);
			Assert.Equal("beta", ((MultiPlayCore.ServerStruct)mp.remote_servers[0]).server_name);
			mp.remote_servers.Clear();
		}

		[Fact]
		public void Join_by_ip_reads_the_server_and_downloads_its_route()
		{
			// the server info screen lists its riders: a long name wraps with every letter kept
			TestFolders.start_program();
			ChatBoard riders = new ChatBoard();
			riders.add_right_text("Bob Wolfeschlegelsteinhausenbergerdorffwelche Ann", ChatBoard.Icon_colors.RED);
			ArrayList lines = (ArrayList) TestFolders.field(typeof(ChatBoard), riders, "my_right_text");
			Assert.Equal("BobWolfeschlegelsteinhausenbergerdorffwelcheAnn", string.Concat(lines.ToArray()).Replace(" ", ""));
			Assert.Equal(lines.Count, ((ArrayList) TestFolders.field(typeof(ChatBoard), riders, "my_right_icons")).Count);
			// a cut word in the talk column keeps every letter too, the down arrow of a short talk keeps
			// the top line at zero, and the pointer over the drawn board selects it
			riders.add_left_text("hello everybody", false);
			Assert.Equal("helloeverybody", string.Concat(((ArrayList) TestFolders.field(typeof(ChatBoard), riders, "my_left_text")).ToArray()).Replace(" ", ""));
			TestFolders.call(riders, "on_button_down_activate");
			Assert.Equal(0, TestFolders.field(typeof(ChatBoard), riders, "my_top_element"));
			riders.set_screen_location(new System.Drawing.Point(700, 560));
			riders.draw(MenuApp.GetDevice());
			System.Drawing.Point talk = App.SEngine.Transform(new System.Drawing.Point(800, 700));
			riders.handle_mouse_event(talk.X, talk.Y, Component.MouseState.MOVING);
			Assert.Equal(Component.State.HIGHLIGHT, riders.get_state());
			// a talk cleared after it scrolled shows the next message from its first line
			for (int i = 0; i < 12; i++)
				riders.add_left_text("hi", false);
			riders.remove_left_text();
			riders.add_left_text("again", false);
			Assert.Equal(0, TestFolders.field(typeof(ChatBoard), riders, "my_top_element"));

			string folder = TestFolders.make_run_folder("catalyst\\programs", "catalyst\\runs");
			byte[] route = new byte[20000];
			new Random(5).NextBytes(route);
			string route_file = Path.Combine(folder, "hills.xyz");
			File.WriteAllBytes(route_file, route);
			string md5;
			using (MD5 hash = MD5.Create())
				md5 = BitConverter.ToString(hash.ComputeHash(route)).Replace("-", "").ToLowerInvariant();
			int port = TestFolders.free_port();
			GameServer game = new GameServer(new string[] { "name=Club ride", "route=" + route_file, "port=" + port, "mode=2", "laps=2", "distance=8000", "player=Ann" });
			game.Start();
			try
			{
				// A fresh client and master, as at the program's start (other tests made their own).
				MultiPlayCore mp = MultiPlayCore.instance();
				mp.ShutDown();
				mp.init();
				mp.set_web(false);
				mp.set_game_mode(MultiPlayCore.GAME_MODE.CL);
				// A port where no game server listens fails as the screen checks it.
				Assert.True(mp.get_server_directly("127.0.0.1", "" + (port + 7)) < 0);
				Assert.Equal(0, mp.get_server_directly("127.0.0.1", "" + port));
				Assert.Equal("Club ride", mp.direct_server.server_name);
				Assert.Equal(md5, mp.direct_server.route_md5);
				Assert.Equal(port, mp.get_port());

				mp.set_direct(true);
				Assert.True(mp.download_route());
				mp.set_direct(false);
				string saved = Path.Combine(folder, "catalyst", "multiplay", md5);
				Assert.Equal(md5, CMD5Checksum.GetMD5(saved));

				// a route already among the rider's programs is kept in the multiplayer folder too
				File.Move(saved, Path.Combine(folder, "catalyst", "programs", "hills.pgmf"));
				mp.set_direct(true);
				Assert.True(mp.download_route());
				mp.set_direct(false);
				Assert.Equal(md5, CMD5Checksum.GetMD5(saved));
			}
			finally
			{
				game.Stop();
				TestFolders.leave_run_folder(folder);
			}
		}

		// More info on the join screen: a race whose route is not here is refused, full or not; the
		// race chosen goes with a change of application; a race of a multi-route catalyst program
		// opens without a profile. Join by IP gives up on a host that never answers.
		[Fact]
		public void More_info_opens_only_a_race_of_the_chosen_application_with_its_route_here()
		{
			MenuApp m = TestFolders.start_program();
			MultiPlayCore mp = MultiPlayCore.instance();
			ScreenJoinServer join = m.my_screenmanager.multi_joinserver_screen;
			MultiPlayCore.APP_COMBINE apps = mp.current_app_combine;
			mp.current_app_combine = MultiPlayCore.APP_COMBINE.VRC;
			MultiPlayCore.ServerStruct race(string name, string world, string ride, byte riders)
			{
				MultiPlayCore.ServerStruct server = new MultiPlayCore.ServerStruct();
				server.server_ip = "127.0.0.1"; server.server_name = name; server.world_name = world; server.ride_name = ride;
				server.current_riders = riders; server.max_riders = 8; server.opponents = new ArrayList(); server.more_info = server.ride_length = "";
				return server;
			}
			System.Net.Sockets.TcpListener silent = null;
			try
			{
				mp.set_game_mode(MultiPlayCore.GAME_MODE.VR);
				m.to_screen(join);
				mp.remote_servers.Add(race("Moon club", "moon.xyz", "Crater.imf", 8));
				TestFolders.call(join, "refresh_servers_table");
				TestFolders.call(join, "on_moreinfo");
				Assert.Equal(Language.get_text("joinserver.info.2"), TestFolders.dialog_text(join));

				TestFolders.call(join, "on_app_change", 2);
				Assert.NotEqual("Moon club", mp.cur_server.server_name);
				mp.cur_server = race("Tour club", "", "Tour.mpgmf", 1);
				m.to_screen(m.my_screenmanager.multi_server_screen);
				foreach (string map in new string[] { "my_heightsmap", "cl_heightsmap" })
					Assert.False(((HeightsMap)TestFolders.field(typeof(ScreenServer), m.my_screenmanager.multi_server_screen, map)).is_visible());

				// Join by IP to a host that takes the connection but never sends its data: after a
				// while the warning that no server is found, and the shared lock is free again.
				mp.ShutDown();
				mp.init();
				m.to_screen(join);
				int port = TestFolders.free_port();
				silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, port + 1);
				silent.Start();
				TestFolders.call(join, "on_join_byip");
				((EditButton)TestFolders.field(typeof(ScreenJoinServer), join, "my_ip_input")).set_value("127.0.0.1");
				((EditButton)TestFolders.field(typeof(ScreenJoinServer), join, "my_port_input")).set_value("" + port);
				System.Threading.Thread ok = new System.Threading.Thread(() => TestFolders.call(join, "on_ip_dialog_ok"));
				ok.IsBackground = true;
				ok.Start();
				Assert.True(ok.Join(30000));
				Assert.Equal(Language.get_text("joinserver.info.1"), TestFolders.dialog_text(join));
				Assert.Equal(0, typeof(MultiPlayCore).GetField("usingResource", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
			}
			finally
			{
				if (silent != null)
					silent.Stop();
				mp.current_app_combine = apps;
				mp.remote_servers.Clear();
			}
		}

		// A server started from its screen: the settings entered are kept where the training program
		// reads them, and the program chosen there is started as the server through the executor,
		// with the way back into the menu; the routes of a terrain with laps are listed by laps.
		[Fact]
		public void Start_server_keeps_its_settings_and_starts_the_program_as_server()
		{
			MenuApp m = TestFolders.start_program();
			string dir = TestFolders.make_training_folder("Hills");
			bool miles = Fortius.core.CoreSettings.instance().my_system_options.my_is_in_miles;
			try
			{
				MultiPlayCore.instance().set_game_mode(MultiPlayCore.GAME_MODE.CL);
				ScreenStartServer screen = m.my_screenmanager.multi_startserver_screen;
				m.to_screen(screen);
				((EditButton)TestFolders.field(typeof(ScreenStartServer), screen, "my_server_name")).set_value("Club ride");
				((EditButton)TestFolders.field(typeof(ScreenStartServer), screen, "my_port")).set_value("5002");
				((SelectButton)TestFolders.field(typeof(ScreenStartServer), screen, "my_game_type")).set_value(1);
				((EditButton)TestFolders.field(typeof(ScreenStartServer), screen, "my_password")).set_value("secret");
				((SelectButton)TestFolders.field(typeof(ScreenStartServer), screen, "my_brake_type")).set_value(2);
				// a start time typed with the keys, focus never left by the mouse
				((EditButton)TestFolders.field(typeof(ScreenStartServer), screen, "my_start_time")).set_value("10:00");
				TestFolders.call(screen, "on_start_server");
				Assert.Equal(new string[] { "executor.exe catalystCatalyst_Fortius.exe,Fortius.exe catalyst_mp" }, TestFolders.recorded(1));
				Assert.Equal("Club ride", TestFolders.setting("MultiPlayer", "ServerName"));
				Assert.Equal(5002, TestFolders.setting("MultiPlayer", "Port"));
				Assert.Equal("secret", TestFolders.setting("MultiPlayer", "Password"));
				Assert.Equal(600, TestFolders.setting("MultiPlayer", "StartTime"));
				Assert.Equal("Hills", TestFolders.setting("Catalyst", "currentprog"));

				// a VR route on a terrain with laps lists its laps, also with distances in miles
				Directory.CreateDirectory("fortius\\terrains");
				File.WriteAllText("fortius\\terrains\\ring.xml", "<Terrain><my_name>Ring</my_name><my_day_map>ring</my_day_map><my_night_map></my_night_map>" +
					"<my_lap_distance>2500</my_lap_distance><my_startpoints></my_startpoints></Terrain>");
				Directory.CreateDirectory("soldetro\\data\\terrains");
				File.WriteAllText("soldetro\\data\\terrains\\ring.xml", "<map/>");
				Directory.CreateDirectory(Fortius.core.vr.VirtualReality.ROUTE_DIR);
				VrRouteFileWriter.write(Fortius.core.vr.VirtualReality.ROUTE_DIR + "circuit.imf", "circuit", "ring", 7500, 3, 3, 1);
				VrStart.fresh();
				MultiPlayCore.instance().set_game_mode(MultiPlayCore.GAME_MODE.VR);
				Fortius.core.CoreSettings.instance().my_system_options.my_is_in_miles = true;
				TestFolders.call(screen, "update_parcours");
				ArrayList row = (ArrayList)((Table)TestFolders.field(typeof(ScreenStartServer), screen, "my_parcours")).get_rows()[0];
				Assert.Equal("3 (" + StringFormatter.format_mi_from_meters(7500) + " mi)", row[1]);
			}
			finally
			{
				Fortius.core.CoreSettings.instance().my_system_options.my_is_in_miles = miles;
				TestFolders.leave_training_folder(dir);
			}
		}

		private static string[] names(ArrayList servers)
		{
			string[] result = new string[servers.Count];
			for (int i = 0; i < servers.Count; i++)
				result[i] = ((MultiPlayCore.ServerStruct)servers[i]).server_name;
			return result;
		}
	}
}
