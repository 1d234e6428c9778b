using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Fortius.brarelio;
using Fortius.core;
using Fortius.core.common;
using Fortius.core.user;
using Fortius.core.vr;
using Fortius.screen;
using Fortius.screen.vr;
using ralsavik.gui;
using Xunit;

namespace Fortius.Tests
{
	/// <summary>
	/// Writes a route file (.imf) in the block order that VrRoute.read_route_data reads.
	/// </summary>
	class VrRouteFileWriter : BrarelioFile
	{
		public static void write(string path, string name, string map, double distance, int laps, int log_items, int run_flags)
		{
			using (BinaryWriter w = new BinaryWriter(new FileStream(path, FileMode.Create), new System.Text.UnicodeEncoding()))
			{
				write_uhstart(4000, 100, 7, w);

				Fortius.brarelio.VrRoute.FsImPilotRouteHeader pilot = new Fortius.brarelio.VrRoute.FsImPilotRouteHeader();
				pilot.routename = name;
				pilot.mapname = map;
				pilot.runDistance = distance;
				pilot.runFlags = run_flags;
				write_uhobject(4010, 100, 1, typeof(Fortius.brarelio.VrRoute.FsImPilotRouteHeader), w);
				write_object(pilot, w);

				write_uhobject(4020, 100, log_items, typeof(Fortius.brarelio.VrRoute.FsImLogItem), w);
				for (int i = 0; i < log_items; i++)
				{
					Fortius.brarelio.VrRoute.FsImLogItem item = new Fortius.brarelio.VrRoute.FsImLogItem();
					item.position.x = i;
					write_object(item, w);
				}

				Fortius.brarelio.VrRoute.FsImRunHeader run = new Fortius.brarelio.VrRoute.FsImRunHeader();
				run.szRunName = name;
				run.szMapName = map;
				run.szFeeling = "";
				run.szTemperature = "";
				run.runDistance = distance;
				run.runFlags = run_flags;
				run.windStrength = 10;
				write_uhobject(4030, 100, 1, typeof(Fortius.brarelio.VrRoute.FsImRunHeader), w);
				write_object(run, w);

				Cyclist.FsCyclist cyclist = new Cyclist.FsCyclist();
				cyclist.szName = "rider";
				cyclist.szTeam = "team";
				write_uhobject(210, 100, 1, typeof(Cyclist.FsCyclist), w);
				write_object(cyclist, w);

				write_uhobject(120, 100, 1, 64, w);
				write_string(w, "", 32);

				// the laps are the item count of the last block
				write_uhobject(110, 100, laps, typeof(int), w);
			}
		}
	}

	/// <summary>
	/// VirtualReality reads the current folder when it is made; this makes it afresh in a test's
	/// folder, and writes the start's registry values as start_it does before it runs the program.
	/// </summary>
	class VrStart : VirtualReality
	{
		public static VrStart fresh() { VrStart vr = new VrStart(); our_singleton = vr; vr.init(); return vr; }
		public void write_start() { write_to_registry(""); }
	}

	[Collection("current folder")]
	public class VrTests
	{
		const string HILLS = "<Terrain><my_name>Hills</my_name><my_day_map>hills</my_day_map><my_night_map></my_night_map>" +
			"<my_startpoints><StartPoint><name>Village</name><position><X>0</X><Y>0</Y><Z>0</Z></position></StartPoint></my_startpoints></Terrain>";

		// With the VR program's data installed, a terrain and its routes are listed, a route is
		// chosen, renamed and another removed, and the start writes the choice where the VR program
		// (and the next start) reads it.
		[Fact]
		public void Terrain_and_route_are_chosen_renamed_removed_and_written_for_the_start()
		{
			MenuApp m = TestFolders.start_program();
			int steer = CoreSettings.instance().my_soldetro_steer;
			string dir = TestFolders.make_run_folder("fortius\\terrains");
			try
			{
				File.WriteAllText("fortius\\terrains\\hills.xml", HILLS);
				// a description whose map the VR program does not have is left out
				File.WriteAllText("fortius\\terrains\\moon.xml", HILLS.Replace(">hills<", ">moon<"));
				Directory.CreateDirectory("soldetro\\data\\terrains");
				File.WriteAllText("soldetro\\data\\terrains\\hills.xml", "<map/>");
				string routes = VirtualReality.ROUTE_DIR;
				Directory.CreateDirectory(routes);
				VrRouteFileWriter.write(routes + "climb.imf", "climb", "hills", 12500, 1, 3, 1);
				VrRouteFileWriter.write(routes + "valley.imf", "valley", "hills", 8300, 1, 3, 1);
				VrRouteFileWriter.write(routes + "coast.imf", "coast", "otherland", 5000, 1, 3, 1);

				VrStart vr = VrStart.fresh();
				Assert.True(vr.is_installed());
				Assert.Single(vr.terrains);
				Assert.Equal("Hills", vr.selected_terrain.get_name());
				Assert.Equal(2, vr.routes.Count);

				vr.select_route(vr.routes.IndexOf("valley") + 1);
				Assert.Equal(8300, vr.get_lenght_of_route(vr.route));
				vr.rename_route(vr.route, "lowland");
				Assert.True(File.Exists(routes + "lowland.imf"));
				Assert.False(File.Exists(routes + "valley.imf"));
				Assert.Equal("lowland", vr.selected_route.get_name());

				vr.remove_route(vr.routes.IndexOf("climb") + 1);
				Assert.False(File.Exists(routes + "climb.imf"));
				Assert.Equal(new ArrayList { "lowland" }, vr.routes);
				Assert.Equal("lowland", vr.selected_route.get_name());

				vr.write_start();
				string level = "", route = "";
				RegSettings reg = new RegSettings("soldeTro");
				reg.Load("level", ref level);
				reg.Load("route", ref route);
				Assert.Equal("hills", level);
				Assert.Equal("lowland.imf", route);

				// the next start comes back with the same choice, and the 3D settings' density
				Screen3DSettings settings = new Screen3DSettings();
				settings.Init();
				settings.restart();
				ValueButton density = (ValueButton)TestFolders.field(typeof(Screen3DSettings), settings, "my_density");
				density.set_value(3);
				TestFolders.call(settings, "write_settings");
				vr = VrStart.fresh();
				Assert.Equal("lowland", vr.selected_route.get_name());
				settings.restart();
				Assert.Equal(3, density.get_value());

				// with steering off and no route chosen, the VR screen picks one before it sets the
				// Opponents button; on the routes screen with Remove armed, passing a row asks nothing,
				// the row chosen is asked about, and after Close the screen opens with nothing armed
				VrRouteFileWriter.write(routes + "ridge.imf", "ridge", "hills", 4000, 1, 3, 1);
				File.WriteAllText("fortius\\terrains\\hills_pp.dds", "");
				File.WriteAllText("fortius\\terrains\\vlag01.X", "");
				vr = VrStart.fresh();
				vr.select_route(0);
				CoreSettings.instance().my_soldetro_steer = 1;
				ScreenSoldeTro solo = m.my_screenmanager.my_soldetro_screen;
				m.to_screen(solo);
				Assert.True(((PushButton)TestFolders.field(typeof(ScreenSoldeTro), solo, "my_opponents_button")).is_selectable());
				TestFolders.call(solo, "on_parcours");
				ScreenParcours parcours = m.my_screenmanager.my_parcours;
				Table list = (Table)TestFolders.field(typeof(ScreenParcours), parcours, "my_parcours");
				TestFolders.call(parcours, "on_remove");
				list.handle_key_event(new KeyEventArgs(Keys.Down), true);
				Assert.Null(TestFolders.dialog_text(parcours));
				list.handle_key_event(new KeyEventArgs(Keys.Enter), true);
				Assert.Equal(Language.get_text("janeedialoog.dialoog.9"), TestFolders.dialog_text(parcours));
				TestFolders.call(parcours, "on_remove_cancel");
				TestFolders.call(parcours, "on_remove");
				TestFolders.call(parcours, "on_close");
				TestFolders.call(solo, "on_parcours");
				Assert.Null(TestFolders.dialog_text(parcours));

				// on the opponents screen with ID armed, removing a chosen opponent opens no ID card
				string rider = UserManager.instance().current_user.name;
				vr.selected_opponent = vr.selected_opponent + new Opponent(rider, vr.selected_route, DateTime.Now, 500) + new Opponent(rider, vr.selected_route, DateTime.Now, 900);
				TestFolders.call(solo, "on_opponenten");
				ScreenOpponents rivals = m.my_screenmanager.my_opponents_screen;
				TestFolders.call(rivals, "on_idcard");
				((Table)TestFolders.field(typeof(ScreenOpponents), rivals, "my_selected_opponents_table")).handle_key_event(new KeyEventArgs(Keys.Down), true);
				TestFolders.call(rivals, "on_button_up");
				Assert.Single(vr.selected_opponents);
				Assert.Same(rivals, m.my_screenmanager.get_active_screen());
			}
			finally
			{
				CoreSettings.instance().my_soldetro_steer = steer;
				m.set_screen(m.my_screenmanager.my_main_screen);
				// the menu takes its device back, as after the VR program
				FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.INIT_DEVICE);
				TestFolders.leave_run_folder(dir);
			}
		}

		[Fact]
		public void Route_length_is_laps_times_lap_distance_on_a_lap_terrain()
		{
			Fortius.core.vr.VrRoute route = new Fortius.core.vr.VrRoute();
			route.set_length(1234);
			route.set_laps(3);

			route.set_terrain(new Terrain());
			Assert.Equal(1234, route.get_length());

			Terrain circuit = new Terrain();
			circuit.my_lap_distance = 2500;
			route.set_terrain(circuit);
			Assert.True(circuit.has_laps());
			Assert.Equal(7500, route.get_length());
			Assert.Equal(3, route.get_laps());
		}

		[Fact]
		public void A_route_file_is_read_back_and_renamed_by_copy()
		{
			string dir = Path.Combine(Path.GetTempPath(), "vrtest_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(dir);
			try
			{
				VrRouteFileWriter.write(dir + "hills.imf", "hills", "alps", 12000, 2, 5, 1);

				Fortius.core.vr.VrRoute route = Fortius.brarelio.VrRoute.read_route_data(dir + "hills.imf", false);
				Assert.NotNull(route);
				Assert.Equal("hills", route.get_name());
				Assert.Equal("hills.imf", route.get_filename());
				Assert.Equal("alps", route.header.szMapName);
				Assert.Equal(10f, route.header.windStrength);
				Assert.Equal(5, route.log_items_count);
				Assert.Equal(4f, route.get_log_item(4).position.x);
				Assert.Equal(2, route.get_laps());
				route.set_terrain(new Terrain());
				Assert.Equal(12000, route.length);

				// header only: the length, but no log items
				Fortius.core.vr.VrRoute head = Fortius.brarelio.VrRoute.read_route_data(dir + "hills.imf", true);
				Assert.Equal(0, head.get_log_items_count());

				// a renamed route is a copy with the new name in its headers
				Fortius.brarelio.VrRoute.copy_route(dir, "hills", "valley");
				Fortius.core.vr.VrRoute renamed = Fortius.brarelio.VrRoute.read_route_data(dir + "valley.imf", false);
				Assert.Equal("valley", renamed.get_name());
				Assert.Equal(5, renamed.get_log_items_count());
				Assert.Equal(2, renamed.get_laps());

				// a file of another kind is not a route
				File.WriteAllBytes(dir + "bad.imf", new byte[64]);
				Assert.Null(Fortius.brarelio.VrRoute.read_route_data(dir + "bad.imf", false));
			}
			finally
			{
				try { Directory.Delete(dir, true); } catch { }
			}
		}

		[Fact]
		public void A_missing_terrain_description_gives_no_terrain()
		{
			string dir = TestFolders.make_run_folder("fortius\\terrains");
			try
			{
				Assert.Null(Terrain.load("no_such_terrain.xml"));
				File.WriteAllText("fortius\\terrains\\velodrome.xml",
					"<Terrain><my_name>Velodrome</my_name><my_day_map>track</my_day_map><my_night_map>trackduister</my_night_map>" +
					"<my_is_indoor>true</my_is_indoor><my_lap_distance>250</my_lap_distance>" +
					"<my_startpoints><StartPoint><name>finish</name><position><X>1</X><Y>2</Y><Z>3</Z></position></StartPoint></my_startpoints></Terrain>");
				Terrain terrain = Terrain.load("velodrome.xml");
				Assert.NotNull(terrain);
				Assert.Equal("Velodrome", terrain.name);
				Assert.True(terrain.is_indoor());
				Assert.True(terrain.has_laps());
				Assert.True(terrain.has_night_map());
				Assert.False(terrain.has_unique_bike());
				Assert.Single(terrain.startpoints);
				Terrain.StartPoint start = (Terrain.StartPoint)terrain.startpoints[0];
				Assert.Equal("finish", start.name);
				Assert.Equal(3f, start.position.Z);
			}
			finally
			{
				TestFolders.leave_run_folder(dir);
			}
		}
	}
}
