using System;
using System.IO;

using System.Management;

using System.Diagnostics;           // For Trace

using Fortius.core.common;
using Fortius.core.user;

namespace Fortius.core.catalyst
{
	/// <summary>
	/// Catalyst class is singleton and contains all programs of current version
	/// And some error checking of the users inputs while creating programs.
	/// </summary>
	public class Catalyst : Application
	{
		/// <summary>
		/// arraylist containing the programs available
		/// </summary>
		private System.Collections.ArrayList my_routes;

		/// <summary>
		/// The selected program on which all actions are taken. After pressing start.
		/// </summary>
		private int my_selected_program;
		
		/// <summary>
		/// The program used by the Fortius in Catalyst Program
		/// </summary>
		private int my_active_program;

		/// <summary>
		/// The Singleton instance
		/// </summary>
		protected static Catalyst our_singleton = null;
        
		/// <summary>
		/// Constructor of Catalyst Class.
		/// </summary>
		protected Catalyst() : base(false)
		{
			my_routes            = new System.Collections.ArrayList();
			my_selected_program = 0;
			my_active_program   = 0;
		}

		/// <summary>
		/// instance, implements the Singleton pattern; the first call loads the programs
		/// </summary>
		/// <returns>the singleton instance of the class</returns>
		public static Catalyst instance()
		{
			if (our_singleton == null)
			{
				our_singleton = new Catalyst();
				// Without a catalyst folder there is nothing to load: not installed, no programs.
				if (Directory.Exists("catalyst\\programs\\"))
					our_singleton.init();
			}
			return our_singleton;
		}

		/// <summary>
		/// build install path and load other data
		/// instance() calls it when the singleton is created
		/// </summary>
		public void init()
		{
			my_is_installed = false;
			// Catalyst counts as installed only when the programs folder exists and the
			// ShowCatalyst setting is true. A failure reading the setting also counts as
			// installed.
			if (Directory.Exists("catalyst\\programs\\"))
			{
				RegSettings reg_set = new RegSettings("GlobalSettings");
				{
					bool show_catalyst = false;
					try 
					{ 
						reg_set.Load("ShowCatalyst", ref show_catalyst );
						if (show_catalyst)
						{
							my_is_installed = true;
						}
					} // exception: allow catalyst in debug mode
					catch
					{
						my_is_installed = true;
					}
				}				
			}
			// Routes are reloaded even when not installed, and this also resets the opponents.
			load_all();
		}

		public string[] cl_from_manager = {""};
		public void set_catalyst_from_manager ( string original_data )
		{
			// Entries are expected to be decimal numbers separated by '^'. A non-numeric entry
			// makes Convert.ToInt32 throw during load_all_for_fitness.
			cl_from_manager = original_data.Split ( '^' );
		}

        /// <summary>
        /// Load all routes
        /// </summary>
		public void load_all_for_fitness()
		{
			my_routes = new System.Collections.ArrayList();
			
			// Add all free programs in dev version!
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					foreach(string fc_data in cl_from_manager)
					{
						// Codes below 6 select a free program as type * 2 + length type. For
						// example, code 3 is WATT by TIME.
						if ((!fc_data.Equals("")) && (Convert.ToInt32 ( fc_data ) < 6) && (Convert.ToInt32 ( fc_data ) == (i*2)+j ))
						{
							FreeProgram route = new FreeProgram((TrainRoute.Type)i, (TrainRoute.LengthType)j);
							my_routes.Add(route);
						}
					}
				}
			}

			// Now all yours
			DirectoryInfo dir_inf = new DirectoryInfo("catalyst\\programs\\");
			FileInfo[] files = dir_inf.GetFiles("*.pgmf");

			int program_index = 0;
			foreach(FileInfo file in files)
			{	// Don't know how to make this faster...
				// A program file with a matching video in catalyst\video is not listed here.
				string searchfor = "catalyst\\video\\" + file.Name.Substring(0, file.Name.LastIndexOf(".")) + ".rlv";
				if (!File.Exists(searchfor))
				{
					// Code 6 or higher selects the single program at index code - 6, counted only
					// among the listed programs. The last manager entry is not checked in this
					// loop.
					for(int i = 0; i < cl_from_manager.Length-1; i++)
					{
						if ((Convert.ToInt32 ( cl_from_manager[i] ) - 6) == program_index ) 
						{
							SingleRoute route = SingleRoute.load(file.Name);
							if (route != null)
							{	// Only add if loaded OK
							 	my_routes.Add(route);
							}
						}	
					}
					program_index++;				
				}
			}

			// Also read multisession programs
			if (!Directory.Exists("catalyst\\multisession\\"))
			{	// Make sure there is a directory to get files from
				Directory.CreateDirectory("catalyst\\multisession\\");
			}
			dir_inf = new DirectoryInfo("catalyst\\multisession\\");
			files = dir_inf.GetFiles("*.mpgm");

			foreach(FileInfo file in files)
			{
				Fortius.brarelio.CatalystMultisession route = Fortius.brarelio.CatalystMultisession.load("catalyst\\multisession\\" + file.Name);
				if (route != null)
				{	// Only add if loaded OK
					MultiRoute mroute = new MultiRoute(route);
					my_routes.Add(mroute);
				}
				else
				{
					Trace.WriteLine("ERROR reading in " + file.Name);
					Trace.Flush();
				}
			}
			// Opponents!
			load_opponents();
			check_invariant();
		}		
		/// <summary>
		/// Load all routes from file
		/// </summary>
		public void load_all()
		{
			// Presteps; delete current
			my_routes = new System.Collections.ArrayList();
			
			// Add all free programs in dev version!
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					// The six free programs always come first, in the order SLOPE/WATT/HEARTBEAT
					// by DISTANCE/TIME. The casts depend on the enum values being 0 to 2 and 0 to
					// 1.
					FreeProgram route = new FreeProgram((TrainRoute.Type)i, (TrainRoute.LengthType)j);
					my_routes.Add(route);
				}
			}

			// Now all yours
			DirectoryInfo dir_inf = new DirectoryInfo("catalyst\\programs\\");
			FileInfo[] files = dir_inf.GetFiles("*.pgmf");

			foreach(FileInfo file in files)
			{	// Don't know how to make this faster...
				string searchfor = "catalyst\\video\\" + file.Name.Substring(0, file.Name.LastIndexOf(".")) + ".rlv";
				if (!File.Exists(searchfor))
				{
					SingleRoute route = SingleRoute.load(file.Name);
					if (route != null)
					{	// Only add if loaded OK
						my_routes.Add(route);
					}				
				}
			}

			// Also read multisession programs
			if (!Directory.Exists("catalyst\\multisession\\"))
			{	// Make sure there is a directory to get files from
				Directory.CreateDirectory("catalyst\\multisession\\");
			}
			dir_inf = new DirectoryInfo("catalyst\\multisession\\");
			// The folder was created above if missing, so GetFiles cannot fail for lack of it.
			files = dir_inf.GetFiles("*.mpgm");

			foreach(FileInfo file in files)
			{
				Fortius.brarelio.CatalystMultisession route = Fortius.brarelio.CatalystMultisession.load("catalyst\\multisession\\" + file.Name);
				if (route != null)
				{	// Only add if loaded OK
					MultiRoute mroute = new MultiRoute(route);
					my_routes.Add(mroute);
				}
				else
				{
					Trace.WriteLine("ERROR reading in " + file.Name);
					Trace.Flush();
				}
			}
			// Opponents!
			load_opponents();
			check_invariant();
		}		

		/// <summary>
		/// Load all opponents from file
		/// </summary>
		protected void load_opponents()
		{
			check_invariant();
			// First clear
			foreach (TrainRoute route in my_routes)
			{
				// Every route is cleared first, so reloading does not duplicate opponents.
				route.clear_opponents();
			}
			// And then load
			DirectoryInfo dir_inf = new DirectoryInfo("catalyst\\runs\\");
			// Before the first ride is saved there is no runs folder, and so no opponents.
			FileInfo[] files = dir_inf.Exists ? dir_inf.GetFiles("*.caf") : new FileInfo[0];

			foreach (FileInfo file in files)
			{
				try
				{
					
					// Every opponent is offered to every route. Each route keeps only opponents
					// whose route checksum matches its own.
					Fortius.core.common.Opponent opp = Fortius.core.common.Opponent.load("catalyst\\runs\\" + file.Name, false);
					if (opp != null)
					{
						foreach (TrainRoute route in my_routes)
						{
							route.add_opponent(opp);
						}
					}
				}
				catch (Exception ex)
				{
					// A failing file is logged and skipped, so one bad ride does not stop the
					// others from loading.
					Trace.WriteLine(ex);
					Trace.Flush();
				}
			}
		}

		/// <summary>
		/// Signal the Catalyst that an user is deleted and we should remove
		/// his/her opponents as they are not shared anymore.
		/// </summary>
		/// <param name="user"></param>
		public void remove_opponents_of_user(User user)
		{
			foreach (TrainRoute route in my_routes)
			{
				route.remove_opponents_of_user(user);
			}
		}
    
		/// <summary>
		/// adds another program to the catalyst list
		/// </summary>
		/// <param name="prog">the program to add</param>
		public void add_program_no_crc(TrainRoute prog)
		{
			Trace.Assert(prog.get_name().Trim() != "");

			bool exists = false;
			foreach (TrainRoute route in my_routes)
			{
				// Names are unique keys. A program with an existing name is silently ignored.
				if (route.get_name() == prog.get_name())
				{
					exists = true;
				}
			}
			if (!exists)
			{
				TrainRoute selected = get_program(my_selected_program), active = get_program(my_active_program);
				my_routes.Add(prog);
				// The free programs stay first, as init lays them out; the rest is sorted by name,
				// so the selected and active indexes are looked up again: they stay on the same programs.
				int free_count = 0;
				while (my_routes[free_count] is FreeProgram)
					free_count++;
				my_routes.Sort(free_count, my_routes.Count - free_count, null);
				my_selected_program = Math.Max(0, my_routes.IndexOf(selected));
				my_active_program = Math.Max(0, my_routes.IndexOf(active));
			}
		}

		/// <summary>
		/// Get all programs. Does check validity before returning.
		/// </summary>
		/// <returns>all programs</returns>
		public System.Collections.ArrayList get_programs()
		{
			check_invariant();
			return my_routes;
		}

		/// <summary>
		/// get all programs of a specific type. Does check validity before returning.
		/// </summary>
		/// <returns>the programs of the specified type</returns>
		public System.Collections.ArrayList get_programs_of_type(TrainRoute.Type type)
		{
			check_invariant();
			System.Collections.ArrayList sel_prog = new System.Collections.ArrayList();

			foreach (TrainRoute route in my_routes)
			{
				if (route.get_type() == type)
				{
					sel_prog.Add(route);
				}
			}

			return sel_prog;
		}

		/// <summary>
		/// Sets the selected program to the program with the specified name
		/// </summary>
		/// <param name="name">the name of the new selected program</param>
		public void select_program(string name)
		{
			check_invariant();
			int i = 0;
			foreach(TrainRoute route in my_routes)
			{
				if (route.get_name() == name)
				{
					my_selected_program = i;
					return;
				}
				i++;
			}

			Trace.WriteLine("Catalyst: select_program " + name + " not found");
			Trace.Flush();
			// An unknown name falls back to index 0.
			my_selected_program = 0;
		}

		/// <summary>
		/// Sets the selected program to the program of the specified type and at the specified position
		/// in the list of that type. For example the first SLOPE program or the 1st WATT program. 
		/// </summary>
		/// <param name="type">the type of the new selected program</param>
		/// <param name="pos">the position in the list of programs of that type</param>
		public void select_program(TrainRoute.Type type, int pos)
		{
			check_invariant();
			int count = 0;
			int i = 0;
			foreach(TrainRoute route in my_routes)
			{
				if (route.get_type() == type)
				{
					if (count == pos)
					{
						my_selected_program = i;
						return;
					}
					count++;
				}
				i++;
			}
			// Falls back to index 0 when pos is beyond the programs of that type.
			my_selected_program = 0;
		}

		/// <summary>
		/// set selected program on the specified position
		/// </summary>
		/// <param name="i">the program array index to select</param>
		public void select_program(int i)
		{	// Based on the listview
			check_invariant();
			// This is not range checked here. The next check_invariant resets an index past the
			// end to 0, but a negative index is kept.
			my_selected_program = i;
		}

		/// <summary>
		/// get the selected program
		/// </summary>
		/// <returns>the selected program</returns>
		public TrainRoute get_selected_program()
		{
			check_invariant();
			return get_program(my_selected_program);
		}

		/// <summary>
		/// get the seleced program index
		/// </summary>
		/// <returns>return the index of the selected program</returns>
		public int get_selected_program_index()
		{
			check_invariant();
			return my_selected_program;
		}
        
		/// <summary>
		/// get the index of the selected program, but with that index
		/// related to the programs list of its own type, 
		/// so when programs are slope1, watt1, watt2 and slope2
		/// and the selected program is watt1, the return value of this
		/// function is 0 instead of 1, because in the programs_of_type
		/// list it is the first watt program, which has index 0.
		/// </summary>
		/// <returns>the index of the selected program related to all programs withe the same type</returns>
		public int get_selected_program_index_in_type()
		{
			check_invariant();
			int count = 0;
			int i = 0;
			foreach(TrainRoute route in my_routes)
			{
				if (route.get_type() == get_selected_program().get_type())
				{
					if (i == my_selected_program)
					{
						return count;
					}
					count++;
				}
				i++;
			}
			// Reached only if the selected index is not found among the programs of its own type.
			Trace.Assert(false);
			return -1;
		}

		/// <summary>
		/// selected program is now active program, that selected 
		/// </summary>
		public void activate_selected()
		{
			check_invariant();
			my_active_program = my_selected_program;
			// Opponents chosen for the previous program are discarded on activation.
			clear_selected_opponents();
		}

		/// <summary>
		/// Select the active program as the selected program. 
		/// used when the user escapes from the selectionform
		/// </summary>
		public void select_active()
		{
			check_invariant();
			my_selected_program = my_active_program;
		}

		/// <summary>
		/// return the active program
		/// </summary>
		/// <returns>the active program</returns>
		public TrainRoute get_active_program()
		{
			check_invariant();
			return get_program(my_active_program);
		}

		/// <summary>
		/// program_no_crc += prog adds a program: the operator makes the change, so setting the
		/// catalyst back is a no-op.
		/// </summary>
		public Catalyst program_no_crc { get {return this;} set {} }
		public static Catalyst operator +(Catalyst catalyst, TrainRoute prog) { catalyst.add_program_no_crc(prog); return catalyst; }

		/// <summary>
		/// remove selected program
		/// </summary>
		public void remove_selected_program()
		{
			check_invariant();
			// The free programs are never removed, nor indexes 0 and 1.
			if (my_selected_program < 2 || get_selected_program() is FreeProgram)
			{
				return;
			}
			TrainRoute route = get_selected_program();

			// The route tidies up its own data before it leaves the list.
			route.harakiri();

			TrainRoute active = get_active_program();
			my_routes.RemoveAt(my_selected_program);
			my_active_program = Math.Max(0, my_routes.IndexOf(active));
		}

		/// <summary>
		/// get a specific program on index
		/// </summary>
		/// <param name="pos">the index of the program to return</param>
		/// <returns>the program on the location specified by pos</returns>
		protected TrainRoute get_program(int pos)
		{
			check_invariant();
			// Returns null for an index past the end. A negative index throws from ArrayList.
			if (pos >= my_routes.Count)
			{
				return null;
			}
			return (TrainRoute) my_routes[pos];
		}
        
		/// <summary>
		/// returns a route with the specified name
		/// </summary>
		/// <param name="name">the name to find</param>
		/// <returns>the route with this name. can be an extended one</returns>
		public TrainRoute get_program(string name)
		{
			check_invariant();
			foreach(TrainRoute route in my_routes)
			{
				if (route.get_name() == name)
				{
					return route;
				}
			}
			return null;
		}

		/// <summary>
		/// returns a route with the specified name and checksum
		/// </summary>
		/// <param name="name">the name to find</param>
		/// <param name="checksum">the checksum the route should match</param>
		/// <returns>the route with this name. can be an extended one</returns>
		public TrainRoute get_program(string name, uint checksum)
		{
			check_invariant();
			foreach(TrainRoute route in my_routes)
			{
				// Both the name and the checksum must match. A same-named program with a different
				// checksum gives null.
				if (route.get_name() == name && route.crc_matches(checksum))
				{
					return route;
				}
			}
			return null;
		}

		/// <summary>
		/// Start up catalyst application.
		/// </summary>
		public void start_it()
		{
			Trace.WriteLine("Catalyst.start_it() 1 " + Timer.TimerCommand(DirectXTimer.GetApplicationTime));
			check_invariant();
            
			// The device is released before the external program starts.
			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.RELEASE_DEVICE);
            
			// All settings, the active program, the user and the opponents are written to the
			// registry before the external program is started.
			CoreSettings.instance().write_catalyst_to_registry();

			RegSettings my_reg_set = new RegSettings("Catalyst");
			my_reg_set.Save("LazyMode", 100);
			get_active_program().write_to_registry();

			UserManager.instance().get_current_user().write_to_registry();

			CoreSettings.instance().save();
			write_opponents_to_registry("Catalyst");

			Trace.WriteLine("Catalyst.start_it() 2 " + Timer.TimerCommand(DirectXTimer.GetApplicationTime));
			Trace.WriteLine("Catalyst.start_it() 3 " + Timer.TimerCommand(DirectXTimer.GetApplicationTime));

			// On CPUs of 1300 or below, executor.exe runs the external program and this
			// application shuts down instead of waiting for it.
			if (FortiusDevice.instance().my_cpu_speed <= 1300)
			{
				System.Diagnostics.Process self = System.Diagnostics.Process.Start("executor.exe", "catalyst\\Catalyst_Fortius.exe,Fortius.exe catalyst");
				FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.SHUT_DOWN);
				return;
			}
			else
			{
				System.Diagnostics.Process child = System.Diagnostics.Process.Start("catalyst\\Catalyst_Fortius.exe", "");
				// Blocks until the external program exits.
				child.WaitForExit();
			}
			// When done

			// Now update catalyst
			CoreSettings.instance().read_catalyst_from_registry();
			// Programs and opponents are reloaded after the run, because the external program ran
			// in between.
			init();
			clear_selected_opponents();

			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.INIT_DEVICE);

			// Select current program
			if (get_active_program() is FreeProgram)
			{
				RegSettings my_reg_set2 = new RegSettings("Catalyst");
				string cur_prog = "";
				my_reg_set2.Load("currentprog", ref cur_prog);
				// After a free program, the program named in currentprog becomes the active one
				// when that value is not blank.
				if (cur_prog.Trim() != "")
				{
					select_program(cur_prog);
					activate_selected();
				}
			}

			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.TO_FRONT);
		}

		/// <summary>
		/// Same sequence as start_it. Only the argument passed to executor.exe differs, which is
		/// catalyst_mp.
		/// </summary>
		public void start_it_as_server()
		{
			Trace.WriteLine("Catalyst.start_it() 1 " + Timer.TimerCommand(DirectXTimer.GetApplicationTime));
			check_invariant();
            
			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.RELEASE_DEVICE);

			CoreSettings.instance().write_catalyst_to_registry();

			RegSettings my_reg_set = new RegSettings("Catalyst");
			my_reg_set.Save("LazyMode", 100);
			get_active_program().write_to_registry();

			UserManager.instance().get_current_user().write_to_registry();

			CoreSettings.instance().save();
			write_opponents_to_registry("Catalyst");

			Trace.WriteLine("Catalyst.start_it() 2 " + Timer.TimerCommand(DirectXTimer.GetApplicationTime));
			Trace.WriteLine("Catalyst.start_it() 3 " + Timer.TimerCommand(DirectXTimer.GetApplicationTime));

			if (FortiusDevice.instance().my_cpu_speed <= 1300)
			{
				System.Diagnostics.Process self = System.Diagnostics.Process.Start("executor.exe", "catalyst\\Catalyst_Fortius.exe,Fortius.exe catalyst_mp");
				FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.SHUT_DOWN);
				return;
			}
			else
			{
				System.Diagnostics.Process child = System.Diagnostics.Process.Start("catalyst\\Catalyst_Fortius.exe", "");
				child.WaitForExit();
			}
			// When done

			// Now update catalyst
			CoreSettings.instance().read_catalyst_from_registry();
			init();
			clear_selected_opponents();

			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.INIT_DEVICE);

			// Select current program
			if (get_active_program() is FreeProgram)
			{
				RegSettings my_reg_set2 = new RegSettings("Catalyst");
				string cur_prog = "";
				my_reg_set2.Load("currentprog", ref cur_prog);
				if (cur_prog.Trim() != "")
				{
					select_program(cur_prog);
					activate_selected();
				}
			}

			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.TO_FRONT);
		}

		/// <summary>
		/// Writes the same settings but neither releases the device nor waits. It always launches
		/// through executor.exe.
		/// </summary>
		public void start_it_for_picker()
		{
			Trace.WriteLine("Catalyst.start_it() 1 " + Timer.TimerCommand(DirectXTimer.GetApplicationTime));
			check_invariant();
            
			CoreSettings.instance().write_catalyst_to_registry();

			RegSettings my_reg_set = new RegSettings("Catalyst");
			my_reg_set.Save("LazyMode", 100);
			get_active_program().write_to_registry();

			UserManager.instance().get_current_user().write_to_registry();

			CoreSettings.instance().save();
			write_opponents_to_registry("Catalyst");

			Trace.WriteLine("Catalyst.start_it() 2 " + Timer.TimerCommand(DirectXTimer.GetApplicationTime));
			Trace.WriteLine("Catalyst.start_it() 3 " + Timer.TimerCommand(DirectXTimer.GetApplicationTime));

			System.Diagnostics.Process self = System.Diagnostics.Process.Start("executor.exe", "catalyst\\Catalyst_Fortius.exe,FortiusBotServer.exe");
		}

		/// <summary>
		/// Unlike start_it, this neither writes an active program nor checks the invariant before
		/// launching.
		/// </summary>
		public void start_it_mp()
		{
			Trace.WriteLine("Catalyst.start_it() 1 " + Timer.TimerCommand(DirectXTimer.GetApplicationTime));

			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.RELEASE_DEVICE);

			CoreSettings.instance().write_catalyst_to_registry();

			RegSettings my_reg_set = new RegSettings("Catalyst");
			my_reg_set.Save("LazyMode", 100);

			UserManager.instance().get_current_user().write_to_registry();

			CoreSettings.instance().save();
			write_opponents_to_registry("Catalyst");

			Trace.WriteLine("Catalyst.start_it() 2 " + Timer.TimerCommand(DirectXTimer.GetApplicationTime));
			Trace.WriteLine("Catalyst.start_it() 3 " + Timer.TimerCommand(DirectXTimer.GetApplicationTime));

			if (FortiusDevice.instance().my_cpu_speed <= 1300)
			{
				System.Diagnostics.Process self = System.Diagnostics.Process.Start("executor.exe", "catalyst\\Catalyst_Fortius.exe,Fortius.exe catalyst_mp");
				FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.SHUT_DOWN);
				return;
			}
			else
			{
				System.Diagnostics.Process child = System.Diagnostics.Process.Start("catalyst\\Catalyst_Fortius.exe", "");
				child.WaitForExit();
			}
			// When done

			// Now update catalyst
			CoreSettings.instance().read_catalyst_from_registry();
			init();
			clear_selected_opponents();

			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.INIT_DEVICE);

			// Select current program
			if (get_active_program() is FreeProgram)
			{
				RegSettings my_reg_set2 = new RegSettings("Catalyst");
				string cur_prog = "";
				my_reg_set2.Load("currentprog", ref cur_prog);
				if (cur_prog.Trim() != "")
				{
					select_program(cur_prog);
					activate_selected();
				}
			}

			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.TO_FRONT);
		}

		/// <summary>
		/// A set of invariants that should always hold true. This
		/// method is called after any command of catalyst and
		/// resets invalid program indexes.
		/// </summary>
        private void check_invariant()
		{
			// the selected_program and active program pointers should always be valid
			if (my_selected_program >= my_routes.Count)
				my_selected_program = 0;
			// Only the upper bound is enforced. Indexes past the end reset to 0.
			if (my_active_program >= my_routes.Count)
				my_active_program = 0;            
		}
	}	
}

namespace Fortius
{
	using System.Collections;
	using Fortius.core.catalyst;

	/// <summary>
	/// The members the screens use as properties, over the get_ methods of Catalyst.
	/// In namespace Fortius, so that every screen finds them, also where it names the class in full.
	/// </summary>
	public static class CatalystProperties
	{
		extension(Catalyst catalyst)
		{
			public TrainRoute selected_program { get {return catalyst.get_selected_program();} }
			public int selected_program_index { get {return catalyst.get_selected_program_index();} }
			public int selected_program_index_in_type { get {return catalyst.get_selected_program_index_in_type();} }
			public TrainRoute active_program { get {return catalyst.get_active_program();} }
			public ArrayList programs { get {return catalyst.get_programs();} }
		}
	}
}
