using System;
using System.IO;
using Fortius.brarelio;
using Fortius.core.vr;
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

	public class VrTests
	{
		[Fact]
		public void RouteLengthIsLapsTimesLapDistanceOnALapTerrain()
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
		public void ARouteFileIsReadBackAndRenamedByCopy()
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
		public void AMissingTerrainDescriptionGivesNoTerrain()
		{
			Assert.Null(Terrain.load("no_such_terrain_" + Guid.NewGuid().ToString("N") + ".xml"));

			string name = "vrtest_" + Guid.NewGuid().ToString("N") + ".xml";
			Directory.CreateDirectory("fortius\\terrains");
			File.WriteAllText("fortius\\terrains\\" + name,
				"<Terrain><my_name>Velodrome</my_name><my_day_map>track</my_day_map><my_night_map>trackduister</my_night_map>" +
				"<my_is_indoor>true</my_is_indoor><my_lap_distance>250</my_lap_distance>" +
				"<my_startpoints><StartPoint><name>finish</name><position><X>1</X><Y>2</Y><Z>3</Z></position></StartPoint></my_startpoints></Terrain>");
			try
			{
				Terrain terrain = Terrain.load(name);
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
				File.Delete("fortius\\terrains\\" + name);
			}
		}
	}
}
