using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using Fortius.core.common;
using Fortius.core.catalyst;
using Fortius.brarelio;

namespace Fortius.core.rlv
{
	/// <summary>
	/// Summary description for VideoParcours.
	/// </summary>
	public class VideoParcours
	{
		/// <summary>
		/// Set only by load and load_mp; save, harakiri and get_video_path need it and fail on an
		/// instance built straight from the constructor.
		/// </summary>
		protected SingleRoute my_catalyst_programma;


		/// <summary>
		/// Creates it from a loaded video program
		/// </summary>
		public VideoParcours(RlvProgram prog)
		{
			my_video_filename = prog.header.fileName;
			my_frame_rate = prog.header.fFrameRate;
			my_frame_offset = prog.header.nFrameOffset;
			// The lists are shared with the RlvProgram, not copied, so changes show in both.
			my_frame_dists = prog.frame_dists;
			my_frame_cmds = prog.frame_cmds;

		}

		/// <summary>
		/// Load a video programma from its exact pgmf name. Returns null when it can't be done
		/// </summary>
		public static VideoParcours load(string filename)
		{
			// The .rlv and .pgmf names come from the given name without its extension; a name with
			// no dot makes Substring throw.
			string path_rlv = "catalyst\\video\\" + filename.Substring(0, filename.LastIndexOf(".")) + ".rlv";
			string path_cat_pgmf = "catalyst\\programs\\" + filename.Substring(0, filename.LastIndexOf(".")) + ".pgmf";
			
			if (File.Exists(path_rlv) && File.Exists(path_cat_pgmf))
			{
				try
				{
					RlvProgram pgm_rlv = RlvProgram.load(path_rlv);
					VideoParcours new_programma = new VideoParcours(pgm_rlv);
					new_programma.my_filename = filename;
					new_programma.my_catalyst_programma = new SingleRoute(CatalystProgram.load(path_cat_pgmf));

					foreach (RlvProgram.RlvItemRouteSect item in pgm_rlv.route_sects)
					{
						// Each section from the file becomes a PartRoute with scaling 0, added in
						// file order.
						new_programma.add_partroute(item.szName, item.fDistTimeBeg, item.fDistTimeEnd);
					}
					
					return new_programma;
				}
				catch(Exception e)
				{
					Trace.WriteLine(e);
					Trace.Flush();
				}
			}
			else
			{
				Trace.Assert(false, ".rlv file exists but .pgmf doesn't");
				Trace.WriteLine(filename + " does not exist");
				return null;
			}
			return null;
		}



		/// <summary>
		/// Loads it from file, used by the server!
		/// </summary>
		public static VideoParcours load_mp(string pgmf_name, string md5_name)
		{
			// The multiplayer video is found by the given md5 name as it is, while the program is
			// still looked up by pgmf name.
			string path_rlv = "catalyst\\multiplay\\" + md5_name;
			string path_cat_pgmf = "catalyst\\programs\\" + pgmf_name + ".pgmf";
			
			if (File.Exists(path_rlv) && File.Exists(path_cat_pgmf))
			{
				try
				{
					RlvProgram pgm_rlv = RlvProgram.load(path_rlv);
					VideoParcours new_programma = new VideoParcours(pgm_rlv);
					new_programma.my_filename = pgmf_name;
					new_programma.my_catalyst_programma = new SingleRoute(CatalystProgram.load(path_cat_pgmf));

					foreach (RlvProgram.RlvItemRouteSect item in pgm_rlv.route_sects)
					{
						new_programma.add_partroute(item.szName, item.fDistTimeBeg, item.fDistTimeEnd);
					}
					
					return new_programma;
				}
				catch(Exception e)
				{
					Trace.WriteLine(e);
					Trace.Flush();
				}
			}
			else
			{
				return null;
			}
			return null;
		}

		/// <summary>
		/// Writes the video script with its part routes to the .rlv file
		/// </summary>
		public void save()
		{
			// this is necessary because it CAN be set to readonly
			FileInfo rlv_info = new FileInfo("catalyst\\video\\" + my_catalyst_programma.get_name() + ".rlv");
			rlv_info.Attributes = rlv_info.Attributes & ~FileAttributes.ReadOnly;
			
			RlvProgram pgm_rlv = new RlvProgram();
			pgm_rlv.header = new RlvProgram.RlvHeader();
			pgm_rlv.header.fileName = my_video_filename;
			pgm_rlv.header.fFrameRate = my_frame_rate;
			pgm_rlv.header.nFrameOffset = my_frame_offset;
			pgm_rlv.header.fOrgRunWeight = 0.0f;
			pgm_rlv.frame_dists = my_frame_dists;
			pgm_rlv.frame_cmds = my_frame_cmds;
			pgm_rlv.route_sects = new ArrayList();

			// save only the normal routes of this parcours: don't save the work-in-progress because it could be a copy of 
			// the selected route and would pollute the saved file with double tracks.
			// don't save the lazy routes because they will be constructed
			foreach(VideoRoute r in my_routes)
			{
				// Only part routes with scaling 0 are written; scaled copies are built again from
				// opponents in add_opponent.
				if (r is PartRoute && r.get_scaling() == 0)
				{
					PartRoute part = (PartRoute)r;
					RlvProgram.RlvItemRouteSect item = new RlvProgram.RlvItemRouteSect();
					item.fDistTimeBeg = part.get_begin();
					item.fDistTimeEnd = part.get_end();
					item.szName = part.get_name();
					item.szTextFile = "";
							
					pgm_rlv.route_sects.Add(item);
				}
			}
			pgm_rlv.save("catalyst\\video\\" + my_catalyst_programma.get_name() + ".rlv");
		}


		/// <summary>
		/// Reload routes, used by server to update its knowledge when some client has saved a .choice file
		/// </summary>
		public void reload_routes()
		{
			// If the reload fails, temp is null and this throws; the selected index is not checked
			// against the new list.
			VideoParcours temp = VideoParcours.load(my_filename);
			my_routes = temp.my_routes;

			// also read in any saved multisessions
			DirectoryInfo info = new DirectoryInfo("catalyst\\multisession\\");
			FileInfo[] route_files = info.GetFiles("*.mrlv");
			foreach(FileInfo file in route_files)
			{
				// Extension patterns in GetFiles can also match longer extensions, so the exact
				// suffix is checked again.
				if (!file.Name.EndsWith(".mrlv"))
				{
					continue;
				}
				RlvMultisession mrlv = RlvMultisession.load("catalyst\\multisession\\" + file.Name);
				if (mrlv != null)
				{
					// The program name is read from the first item only, so a multisession with no
					// items throws here.
					CatalystMultisession.ItemMultiSect multi = (CatalystMultisession.ItemMultiSect)mrlv.route_items[0];
					if (multi.szProgName == my_catalyst_programma.get_name())
					{
						MultiRoute route = new MultiRoute(mrlv, (HeightSequence)get_catalyst_programma());
						add_route(route);
					}
				}
			}
		}

		/// <summary>
		/// Deletes the program and its video script
		/// </summary>
		public void harakiri()
		{			
			try
			{
				File.Delete("catalyst\\programs\\" + my_catalyst_programma.get_name() + ".pgmf");
				File.Delete("catalyst\\video\\" + my_catalyst_programma.get_name() + ".rlv");
				// The recursive delete goes on to the course's video folder. If an earlier step
				// throws, a non-recursive delete is still tried, and that only works on an empty
				// folder.
				Directory.Delete("catalyst\\video\\" + my_catalyst_programma.get_name(), true);
			}
			catch(Exception e)
			{
				Trace.WriteLine(e.ToString());
				Trace.Flush();
				try
				{
					Directory.Delete("catalyst\\video\\" + my_catalyst_programma.get_name());
				}
				catch(Exception)
				{
				}
			}
		}

		/// <summary>
		/// Returns the pgmf filename of the catalyst route
		/// </summary>
		public string get_filename()
		{
			return my_filename;
		}

		/// <summary>
		/// Register a new route
		/// </summary>
		public void add_route(VideoRoute route)
		{
			my_routes.Add(route);
		}

		/// <summary>
		/// Makes a copy of the selected video route
		/// </summary>
		public void copy_selected_route()
		{
			// The copy sits right after the original and becomes selected; uncopy_selected_route
			// relies on that to remove the copy and step back.
			my_routes.Insert(my_selected_videoroute + 1, get_selected_route().clone());
			my_selected_videoroute++;
		}

		/// <summary>
		/// Marks the copy of the selected video route as unused
		/// </summary>
		public void uncopy_selected_route()
		{
			my_routes.RemoveAt(my_selected_videoroute);
			my_selected_videoroute--;
		}

		/// <summary>
		/// Counts the routes that are like the given route and have the same scaling
		/// </summary>
		public int count_routes(VideoRoute route)
		{
			int n_routes = 0;
			foreach (VideoRoute r in my_routes)
			{
				if (route.CompareTo(r) == 0 && route.get_scaling() == r.get_scaling())
				{
					n_routes++;
				}
			}
			return n_routes;
		}

		/// <summary>
		/// Add a part route
		/// </summary>
		public void add_partroute(string name, float begin, float end)
		{
			// The current route count goes in as the new route's index, so that index is only
			// right while routes are appended in order.
			my_routes.Add(new PartRoute(my_catalyst_programma, name, begin, end, my_routes.Count));
		}

		/// <summary>
		/// Returns the catalyst program
		/// </summary>
		public SingleRoute get_catalyst_programma()
		{
			return my_catalyst_programma;
		}

		/// <summary>
		/// Returns the route with that name
		/// </summary>
		public VideoRoute get_route(string name)
		{
			foreach (VideoRoute route in my_routes)
			{
				if (route.get_name() == name)
				{
					return route;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the routes
		/// </summary>
		public ArrayList get_routes()
		{
			return my_routes;
		}

		/// <summary>
		/// Returns the routes that have the same begin and end as the given route. Mainly used for lazy copies
		/// </summary>
		public ArrayList get_routes_like(VideoRoute route)
		{
			ArrayList rts = new ArrayList();
			foreach (VideoRoute r in my_routes)
			{
				if (route.CompareTo(r) == 0)
				{
					rts.Add(r);
				}
			}
			return rts;
		}

		/// <summary>
		/// Returns the part routes, only those of the catalyst parcours
		/// </summary>
		public ArrayList get_partroutes()
		{
			ArrayList rts = new ArrayList();
			foreach (VideoRoute r in my_routes)
			{
				if (r is PartRoute)
				{
					rts.Add(r);
				}
			}
			return rts;
		}

		/// <summary>
		/// Returns the number of frames to advance each m
		/// </summary>
		public ArrayList get_framedists() 
		{
			return my_frame_dists;
		}

		/// <summary>
		/// Returns the video script frame and command list
		/// </summary>
		public ArrayList get_framecmds()
		{
			return my_frame_cmds;
		}

		/// <summary>
		/// Returns the filename of the .avi (probably without a path)
		/// </summary>
		public string get_video_filename()
		{
			return my_video_filename;
		}

		/// <summary>
		/// Returns the path to the video file
		/// </summary>
		public string get_video_path()
		{
			// this can be the original path of the video - typically from a multi player game 
			if (my_video_filename.IndexOf(":") >= 0)
			{
				return my_video_filename;
			}

			// Otherwise the video lives in a folder named after the program, under the working
			// directory.
			return Directory.GetCurrentDirectory()+"\\catalyst\\video\\"+my_catalyst_programma.get_name()+"\\"+my_video_filename;
		}

		public float get_framerate() 
		{
			return my_frame_rate;
		}

		public int get_frameoffset()
		{
			return my_frame_offset;
		}

		/// <summary>
		/// Activates the route with given number: when only parts, this works on the parts only!
		/// </summary>
		public void select_route(int i)
		{
			my_selected_videoroute = i;
			// Indexes past the end fall back to 0; negative ones are not checked.
			if (my_selected_videoroute >= my_routes.Count)
			{
                // in case of an empty parcours, selected is == count == 0, and i is 0 as well.
				my_selected_videoroute = 0;
			}
		}

		/// <summary>
		/// Select a part route by its index
		/// </summary>
		public void select_deelroute(int deelroute_no)
		{
			if (deelroute_no >= get_partroutes().Count)
			{
				Trace.Assert(false);
				my_selected_videoroute = 0;
				return;
			}

			int i = 0;
			int r = 0;
			foreach (VideoRoute route in my_routes)
			{
				// deelroute_no counts only PartRoutes, so it is turned into a position in the full
				// list. Scaled copies count too, unlike in get_selected_partroute_index.
				if (route is PartRoute)
				{
					if (i == deelroute_no)
					{
						my_selected_videoroute = r;
					}
					i++;
				}
				r++;
			}
		}


		/// <summary>
		/// Return the selected route
		/// </summary>
		public VideoRoute get_selected_route()
		{
			Trace.Assert(my_selected_videoroute < my_routes.Count);
			return (VideoRoute)my_routes[my_selected_videoroute];
		}

		/// <summary>
		/// Returns the index of the selected route
		/// </summary>
		public int get_selected_route_index()
		{
			return my_selected_videoroute;
		}

		/// <summary>
		/// Returns the index of the selected part route
		/// </summary>
		public int get_selected_partroute_index()
		{
			int idx = 0;
			int counter = 0;
			foreach (VideoRoute route in my_routes)
			{
				if (route is PartRoute)
				{
					// Only scale-0 parts are counted, so a scaled copy reports the index of the
					// base part just before it.
					if (route.get_scaling() == 0)
					{
						idx++;
					}
					if (counter == my_selected_videoroute)
					{
						return idx - 1;
					}
				}
				counter++;
			}
			Trace.Assert(false);
			return 0;
		}
		
		/// <summary>
		/// Deletes the selected, or makes previous one selected. Does nothing for the first one
		/// </summary>
		public void remove_selected_route()
		{
			// Index 0 is the first part route and must stay.
			Trace.Assert(my_selected_videoroute != 0);

			// before actually removing, make sure that the opponents that belong to this route are updated.
			ArrayList opps = get_opponents();
			// The opponents of the selected route are deleted before the route itself, while
			// get_opponents can still find them by that route.
			foreach (Opponent o in opps)
			{
				o.harakiri();
			}


			if (get_selected_route() is PartRoute)
			{
				PartRoute pr = (PartRoute)get_selected_route();
				if (pr.get_scaling() == 0)
				{
					// get the lazies to one shot
					foreach (PartRoute part in get_routes_like(pr))
					{
						my_routes.Remove(part);
					}
					save();
					// just move the selection and that's it
					while(my_selected_videoroute >= my_routes.Count)
					{
						my_selected_videoroute--;
					}
				}
				else
				{
					my_routes.RemoveAt(my_selected_videoroute);
					while(my_selected_videoroute >= my_routes.Count)
					{
						my_selected_videoroute--;
					}
				}

			}
			else if (get_selected_route() is MultiRoute)
			{
				((MultiRoute)get_selected_route()).self_destruct();
				my_routes.RemoveAt(my_selected_videoroute);
				if (my_selected_videoroute >= my_routes.Count)
				{
					my_selected_videoroute--;
				}
			}
		}


		/// <summary>
		/// Write the required settings for the currently selected route to the registry
		/// </summary>
		public void write_to_registry()
		{
			my_catalyst_programma.write_to_registry();

			RegSettings settings = new RegSettings("Catalyst");
			// Stored with an offset of 100, so scaling 0 is saved as 100; this matches the lazy
			// value of 100 in add_opponent.
			settings.Save("LazyMode", 100 + get_selected_route().get_scaling());
			if (get_selected_route() is PartRoute)
			{
				PartRoute my_route = (PartRoute)get_selected_route();
				settings.Save("RouteSectionIdx", get_selected_partroute_index());
				settings.Save("RouteSectionBegin", my_route.get_begin());
				settings.Save("RouteSectionEnd", my_route.get_end());
			}
			else if (get_selected_route() is MultiRoute)
			{
				settings.Save("currentprog", get_selected_route().get_name() + ".mrlv");
			}
		}

		/// <summary>
		/// Adds the opponent to this parcours. Any lazy routes will be created in the process
		/// </summary>
		public void add_opponent(Opponent opp)
		{
			// When the program rejects the opponent, it is handed to every multiroute instead.
			if (!get_catalyst_programma().add_opponent(opp))
			{
				// it's a fake single route
				foreach (VideoRoute r in my_routes)
				{
					if (r is MultiRoute)
					{
						r.add_opponent(opp);
					}
				}
			}
			else
			{
				// A lazy value of 100 means no scaling, so no copy is needed.
				if (opp.get_lazy_value() != 100)
				{
					// find the part route
					int src_index = -1;
					bool exists = false;
					int index = 0;
					foreach (VideoRoute route in my_routes)
					{
						// The false check finds the part that holds the opponent's section; the
						// true check says a route for it already exists. If no part matches,
						// src_index stays -1 and this throws.
						if (route is PartRoute && opp.is_of_deelparcours((PartRoute)route, false))
						{
							src_index = index;
							if (opp.is_of_deelparcours((PartRoute)route, true))
							{
								exists = true;
							}
						}
						index++;
					}
					if (!exists)
					{
						// The copy is placed right after its source and gets the scaling of lazy
						// value minus 100; for example 110 gives scaling 10.
						my_routes.Insert(src_index+1, ((PartRoute)my_routes[src_index]).clone());
						((PartRoute)my_routes[src_index+1]).set_scaling(opp.get_lazy_value() - 100);
					}
				}
			}
		}

		/// <summary>
		/// Returns the scaled time of the movie at given distance
		/// </summary>
		public double get_time_at_distance(int dist)
		{
			// Length type 0 means distance, so it is turned into a frame and then seconds. For
			// example frame 250 at 25 fps gives 10 s.
			if (my_catalyst_programma.get_length_type() == 0)
			{
				// convert to movie time
				VideoSync sync = new VideoSync(my_frame_dists);
                int frame = sync.CalcFrame(dist);
				return frame / my_frame_rate;
			}
			else
			{
				// already in movie time
				return dist;
			}
		}

		/// <summary>
		/// Returns the opponents within the selected part route
		/// </summary>
		public ArrayList get_opponents()
		{
			if (get_selected_route() is PartRoute)
			{
                // Only opponents inside the selected part, checked exactly, are returned; any
                // other route kind gives an empty list.
                ArrayList src = my_catalyst_programma.get_opponents();
                ArrayList dst = new ArrayList();
				foreach (Opponent opp in src)
				{
					PartRoute pr = (PartRoute)get_selected_route();
                    if (opp.is_of_deelparcours(pr, true))
					{
                        dst.Add(opp);
                    }
				}
				return dst;
			}
			else if (get_selected_route() is MultiRoute)
			{
				return get_selected_route().get_opponents();
			}
			return new ArrayList();
		}


		protected string my_filename;
		protected string my_video_filename;
		protected float my_frame_rate;
		protected ArrayList my_routes = new ArrayList();
		protected int my_selected_videoroute = 0;
		protected int my_frame_offset = 0;
		protected ArrayList my_frame_dists = new ArrayList();
		protected ArrayList my_frame_cmds = new ArrayList();
	}
}

namespace Fortius
{
	using System.Collections;
	using Fortius.core.catalyst;
	using Fortius.core.rlv;

	/// <summary>
	/// The members the screens use as properties, over the get_ methods of VideoParcours.
	/// In namespace Fortius, so that every screen finds them, also where it names the class in full.
	/// </summary>
	public static class VideoParcoursProperties
	{
		extension(VideoParcours video)
		{
			public VideoRoute selected_route { get {return video.get_selected_route();} }
			public int selected_route_index { get {return video.get_selected_route_index();} }
			public ArrayList routes { get {return video.get_routes();} }
			public ArrayList partroutes { get {return video.get_partroutes();} }
			public SingleRoute catalyst_programma { get {return video.get_catalyst_programma();} }
			public string video_path { get {return video.get_video_path();} }
			public ArrayList opponents { get {return video.get_opponents();} }
		}
	}
}
