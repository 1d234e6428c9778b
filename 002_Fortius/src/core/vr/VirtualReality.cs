using System;
using System.IO;
using System.Collections;
using System.Diagnostics;

using Fortius.core.common;
using Fortius.core.user;

namespace Fortius.core.vr
{
	/// <summary>
	/// VirtualReality is singleton and holds the terrains and routes of the VR program installed
	/// in soldetro\, the chosen terrain, route and start point, and starts the VR program.
	/// Route 0 is the free ride; route i (from 1) is routes[i - 1] of the selected terrain.
	/// </summary>
	public class VirtualReality : Application
	{
		/// <summary>
		/// The VR program and its route files; recorded rides (the opponents) are kept beside the
		/// routes and told apart by their run flags.
		/// </summary>
		public const string SOLDETRO_DIR = "soldetro\\";
		public const string ROUTE_DIR = "soldetro\\data\\pilotroute\\";
		public const string VR_PROGRAM = "soldetro\\soldetro.exe";

		protected ArrayList my_terrains = new ArrayList();
		protected int my_selected_terrain = 0;

		/// <summary>
		/// The routes (core.vr.VrRoute) of the selected terrain
		/// </summary>
		protected ArrayList my_routes = new ArrayList();
		protected int my_selected_route = 0;
		protected int my_startpoint = 0;

		protected VrSettings my_settings = new VrSettings();
		protected Settings3d my_settings_3d = null;

		protected static VirtualReality our_singleton = null;

		protected VirtualReality() : base(true)
		{
		}

		/// <summary>
		/// instance, implements the Singleton pattern; the first call loads terrains and routes
		/// </summary>
		public static VirtualReality instance()
		{
			if (our_singleton == null)
			{
				our_singleton = new VirtualReality();
				our_singleton.init();
			}
			return our_singleton;
		}

		/// <summary>
		/// Loads the terrains and the routes of the terrain of the last training. The VR program
		/// counts as installed only when its folder is there and at least one terrain loads.
		/// </summary>
		public void init()
		{
			my_is_installed = false;
			my_terrains = new ArrayList();
			my_routes = new ArrayList();
			my_selected_terrain = 0;
			my_selected_route = 0;
			my_startpoint = 0;

			if (!Directory.Exists(SOLDETRO_DIR) || !Directory.Exists("fortius\\terrains"))
				return;
			my_terrains = Terrain.load_all();
			if (my_terrains.Count == 0)
				return;
			my_is_installed = true;

			// the terrain, route and start point written by the last start
			RegSettings reg_set = new RegSettings("soldeTro");
			string level = "";
			string route = "";
			int startpoint = 0;
			try
			{
				reg_set.Load("startpoint", ref startpoint);
				reg_set.Load("level", ref level);
				reg_set.Load("route", ref route);
			}
			catch
			{
			}
			select_terrain_from_level(level);
			if (startpoint >= 0 && startpoint < selected_terrain.get_startpoints().Count)
				my_startpoint = startpoint;
			select_route(route);
		}

		/// <summary>
		/// Reads the routes of the selected terrain with their opponents. A route belongs to the
		/// terrain whose day or night map it was ridden on; a file with even run flags is a
		/// recorded ride, not a route. The selected route stays selected when it is still there.
		/// </summary>
		protected void load_routes()
		{
			string selected = (selected_route != null) ? selected_route.get_filename() : "";
			my_routes = new ArrayList();
			my_selected_route = 0;
			if (!Directory.Exists(ROUTE_DIR))
				return;

			Terrain terrain = selected_terrain;
			foreach (FileInfo file in new DirectoryInfo(ROUTE_DIR).GetFiles("*.imf"))
			{
				try
				{
					VrRoute route = brarelio.VrRoute.read_route_data(ROUTE_DIR + file.Name, false);
					if (route == null || route.get_header().runFlags % 2 != 1)
						continue;
					if (route.get_header().szMapName != terrain.get_day_map() && route.get_header().szMapName != terrain.get_night_map())
						continue;
					route.set_terrain(terrain);
					route.read_opponents();
					my_routes.Add(route);
				}
				catch (Exception ex)
				{
					// A route that does not read is skipped, so one bad file does not stop the rest.
					Trace.WriteLine(ex);
					Trace.Flush();
				}
			}
			select_route(selected);
		}

		public ArrayList terrains
		{
			get { return my_terrains; }
		}

		public Terrain selected_terrain
		{
			get { return (Terrain)my_terrains[my_selected_terrain]; }
		}

		public int selected_terrain_index
		{
			get { return my_selected_terrain; }
		}

		/// <summary>
		/// Selects terrain i with its routes; the free ride from the first start point is selected.
		/// </summary>
		public void select_terrain(int i)
		{
			Trace.Assert(i >= 0 && i < my_terrains.Count);
			my_selected_terrain = i;
			my_selected_route = 0;
			my_startpoint = 0;
			load_routes();
		}

		/// <summary>
		/// Selects the terrain whose day or night map is level (the name of the VR program's
		/// level, without extension). If none matches, the selection falls back to the first
		/// terrain.
		/// </summary>
		public void select_terrain_from_level(string level)
		{
			int index = 0;
			foreach (Terrain terrain in my_terrains)
			{
				if (terrain.get_day_map() == level || terrain.get_night_map() == level)
				{
					select_terrain(index);
					return;
				}
				index++;
			}
			select_terrain(0);
		}

		/// <summary>
		/// The terrain whose day or night map is filename, or null
		/// </summary>
		public Terrain get_terrain(string filename)
		{
			foreach (Terrain terrain in my_terrains)
			{
				if (terrain.get_day_map() == filename || terrain.get_night_map() == filename)
					return terrain;
			}
			return null;
		}

		/// <summary>
		/// The names of the routes of the selected terrain; route i is at i - 1
		/// </summary>
		public ArrayList routes
		{
			get
			{
				ArrayList names = new ArrayList();
				foreach (VrRoute route in my_routes)
					names.Add(route.get_name());
				return names;
			}
		}

		/// <summary>
		/// ScreenStartServer and ScreenParcours remove a route by writing route = route - i (or
		/// route -= i): the setter removes route (route - value), so that removes route i.
		/// Reading gives the selected route number.
		/// </summary>
		public int route
		{
			get { return my_selected_route; }
			set { remove_route(my_selected_route - value); }
		}

		/// <summary>
		/// The selected route, null for the free ride
		/// </summary>
		public VrRoute selected_route
		{
			get
			{
				if (my_selected_route == 0)
					return null;
				return (VrRoute)my_routes[my_selected_route - 1];
			}
		}

		/// <summary>
		/// Selects route i; 0 is the free ride
		/// </summary>
		public void select_route(int i)
		{
			Trace.Assert(i >= 0 && i <= my_routes.Count);
			my_selected_route = i;
		}

		/// <summary>
		/// Selects the route read from filename; the free ride when there is none.
		/// </summary>
		protected void select_route(string filename)
		{
			my_selected_route = 0;
			for (int i = 0; i < my_routes.Count; i++)
			{
				if (((VrRoute)my_routes[i]).get_filename() == filename)
					my_selected_route = i + 1;
			}
		}

		/// <summary>
		/// Renames route i: its file is copied under the new name (with the name in its headers)
		/// and the old file removed. A name that another route file already has is refused.
		/// </summary>
		public void rename_route(int i, string name)
		{
			VrRoute route = (VrRoute)my_routes[i - 1];
			if (File.Exists(ROUTE_DIR + name + ".imf"))
				return;

			bool was_selected = (i == my_selected_route);
			brarelio.VrRoute.copy_route(ROUTE_DIR, Path.GetFileNameWithoutExtension(route.get_filename()), name);
			File.Delete(ROUTE_DIR + route.get_filename());
			load_routes();
			if (was_selected)
				select_route(name + ".imf");
		}

		/// <summary>
		/// Removes route i and its file; the free ride is selected when it was the selected one.
		/// </summary>
		public void remove_route(int i)
		{
			VrRoute route = (VrRoute)my_routes[i - 1];
			File.Delete(ROUTE_DIR + route.get_filename());
			load_routes();
		}

		/// <summary>
		/// Length of route i in meters
		/// </summary>
		public int get_lenght_of_route(int i)
		{
			return (int)((VrRoute)my_routes[i - 1]).get_length();
		}

		public int get_laps_of_route(int i)
		{
			return ((VrRoute)my_routes[i - 1]).get_laps();
		}

		/// <summary>
		/// The start point of the free ride on the selected terrain
		/// </summary>
		public int startpoint
		{
			get { return my_startpoint; }
			set { my_startpoint = value; }
		}

		public VrSettings settings
		{
			get { return my_settings; }
		}

		/// <summary>
		/// The display settings of the VR program, read when first asked for
		/// </summary>
		public Settings3d settings_3d
		{
			get
			{
				if (my_settings_3d == null)
					my_settings_3d = new Settings3d();
				return my_settings_3d;
			}
		}

		/// <summary>
		/// Stores the VR settings where the VR program reads them and in the settings file
		/// </summary>
		public void save_settings()
		{
			CoreSettings.instance().write_soldetro_to_registry();
			CoreSettings.instance().save();
		}

		/// <summary>
		/// The folder of the recorded rides, ending in a backslash
		/// </summary>
		public string get_dir_of_opponents()
		{
			return ROUTE_DIR;
		}

		/// <summary>
		/// Signal that an user is deleted, so his/her opponents are removed.
		/// </summary>
		public void remove_opponents_of_user(User user)
		{
			foreach (VrRoute route in my_routes)
				route.remove_opponents_of_user(user);
		}

		/// <summary>
		/// Start the VR program with the selected terrain, route and start point.
		/// </summary>
		public void start_it()
		{
			write_to_registry("");
			run("soldetro");
		}

		/// <summary>
		/// Start the VR program as client of a multiplayer game riding the route with route_md5
		/// (a file of data\pilotrouteMP\).
		/// </summary>
		public void start_it(string route_md5)
		{
			write_to_registry(route_md5);
			run("soldetro_mp");
		}

		/// <summary>
		/// Same sequence as start_it; the menu comes back in its multiplayer screen.
		/// </summary>
		public void start_it_as_server()
		{
			write_to_registry("");
			run("soldetro_mp");
		}

		/// <summary>
		/// The device is released and the settings, the choice, the user and the opponents are
		/// written to the registry before the VR program starts.
		/// </summary>
		protected void write_to_registry(string route_md5)
		{
			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.RELEASE_DEVICE);

			CoreSettings.instance().write_soldetro_to_registry();

			RegSettings reg_set = new RegSettings("soldeTro");
			reg_set.Save("level", selected_terrain.get_filename());
			reg_set.Save("route", (selected_route != null) ? selected_route.get_filename() : "");
			reg_set.Save("startpoint", my_startpoint);
			reg_set.Save("multiplayprog", route_md5);

			UserManager.instance().get_current_user().write_to_registry();

			CoreSettings.instance().save();
			write_opponents_to_registry("soldeTro");
		}

		/// <summary>
		/// On CPUs of 1300 or below, executor.exe runs the VR program and this application shuts
		/// down; it comes back with menu_argument. Else this process waits for the VR program and
		/// then reads back the settings and the routes with the new rides.
		/// </summary>
		protected void run(string menu_argument)
		{
			if (FortiusDevice.instance().my_cpu_speed <= 1300)
			{
				Process.Start("executor.exe", VR_PROGRAM + ",Fortius.exe " + menu_argument);
				FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.SHUT_DOWN);
				return;
			}

			Process child = Process.Start(VR_PROGRAM, "");
			child.WaitForExit();

			CoreSettings.instance().read_soldetro_from_registry();
			clear_selected_opponents();
			load_routes();

			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.INIT_DEVICE);
			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.TO_FRONT);
			FortiusDevice.instance().igoreInput(1000);
		}
	}
}
