/*
 * Keeps one shared list of installed real life videos and starts the external player for them.
 * init scans catalyst\video for .rlv files, attaches each saved .mrlv multisession to the videos
 * whose programme name matches it, restores the selected video from CoreSettings and loads
 * opponents from saved runs. The start methods release the device, write all state to the registry
 * and launch the player. On a slow machine they hand over and shut down; otherwise they wait for
 * the player and reload settings and opponents afterwards. Below that, VideoRoute is the route
 * base, PartRoute is a slice of a height sequence and MultiRoute chains several slices, with
 * extension properties over the get_/set_ methods.
 */
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using ralsavik.gui;
using Fortius.core.common;
using Fortius.core.catalyst;
using Fortius.core.user;
using Fortius.brarelio;

namespace Fortius.core.rlv
{
	/// <summary>
	/// Keeps the list of installed real life videos and starts the video player.
	/// </summary>
	public class RealLifeVideo : Application
	{
		/// <summary>
		/// Holds VideoParcours objects in directory listing order; my_selected_video is an index
		/// into this list.
		/// </summary>
		protected ArrayList my_videos = new ArrayList();
		protected int my_selected_video = 0;

		protected static RealLifeVideo our_singleton = null;

		protected RealLifeVideo() : base(false)
		{
		}

		/// <summary>
		/// Lazily creates the single instance and loads the videos; there is no locking, so the
		/// first call is expected to come from one thread.
		/// </summary>
		public static RealLifeVideo instance()
		{
			if (our_singleton == null)
			{
				// The field is set before init runs, so any call to instance() made while init is
				// running gets this object instead of creating a second one.
				our_singleton = new RealLifeVideo();
				our_singleton.init();
			}
			return our_singleton;
		}

		public void init()
		{
			// Without Catalyst or its video folder the list stays empty and my_is_installed is
			// false.
			if (!Catalyst.instance().is_installed() || !Directory.Exists("catalyst\\video\\"))
			{
				my_is_installed = false;
				return;
			}

			DirectoryInfo video_dir = new DirectoryInfo("catalyst\\video\\");
			foreach (FileInfo file in video_dir.GetFiles("*.rlv"))
			{
				// A pattern with a three-letter extension also matches longer extensions that
				// start the same way (for example ".rlvx"), so the suffix is checked again.
				if (!file.Name.EndsWith(".rlv"))
					continue;

				// Only the file name is passed. Files that fail to load (null) are skipped.
				VideoParcours video = VideoParcours.load(file.Name);
				if (video != null)
					my_videos.Add(video);
			}

			// attach the saved multi routes to the video they belong to
			DirectoryInfo multi_dir = new DirectoryInfo("catalyst\\multisession\\");
			foreach (FileInfo file in multi_dir.GetFiles("*.mrlv"))
			{
				if (!file.Name.EndsWith(".mrlv"))
					continue;

				RlvMultisession multi = RlvMultisession.load("catalyst\\multisession\\" + file.Name);
				if (multi == null)
					continue;

				foreach (VideoParcours video in my_videos)
				{
					// Matching uses only the programme name of the first item. Each video with
					// that name gets its own MultiRoute built on that video's programme.
					CatalystMultisession.ItemMultiSect first_item = (CatalystMultisession.ItemMultiSect)multi.route_items[0];
					if (first_item.szProgName == video.get_catalyst_programma().get_name())
					{
						MultiRoute route = new MultiRoute(multi, (HeightSequence)video.get_catalyst_programma());
						video.add_route(route);
					}
				}
			}

			if (my_videos.Count == 0)
			{
				my_is_installed = false;
				return;
			}

			// Example: a saved index of 5 with 3 videos starts the search at 2 and walks down
			// while the movie file is missing. The walk stops at 0 even if that file is missing
			// too.
			my_selected_video = CoreSettings.instance().my_current_rlv_program;
			if (my_selected_video >= my_videos.Count ||
				!File.Exists(((VideoParcours)my_videos[my_selected_video]).get_video_path()))
			{
				// fall back to the last video whose movie file is present
				my_selected_video = my_videos.Count - 1;
				while (my_selected_video > 0 &&
					!File.Exists(((VideoParcours)my_videos[my_selected_video]).get_video_path()))
				{
					my_selected_video--;
				}
			}

			get_selected_video().select_route(CoreSettings.instance().my_current_rlv_parcours);
			load_opponents();
			my_is_installed = true;
		}

		/// <summary>
		/// Clearing first makes repeated calls, such as after each ride, rebuild the opponent lists
		/// instead of adding duplicates.
		/// </summary>
		public void load_opponents()
		{
			foreach (VideoParcours video in my_videos)
				video.get_catalyst_programma().clear_opponents();

			DirectoryInfo runs_dir = new DirectoryInfo("catalyst\\runs\\");
			// Before the first ride is saved there is no runs folder, and so no opponents.
			foreach (FileInfo file in runs_dir.Exists ? runs_dir.GetFiles("*.caf") : new FileInfo[0])
			{
				// A run file that throws is logged and skipped, so the remaining files still load.
				try
				{
					Opponent opp = Opponent.load("catalyst\\runs\\" + file.Name, true);
					foreach (VideoParcours video in my_videos)
						video.add_opponent(opp);
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex);
					Trace.Flush();
				}
			}
		}

		public void remove_opponents_of_user(User user)
		{
			foreach (VideoParcours video in my_videos)
				video.get_catalyst_programma().remove_opponents_of_user(user);
		}

		public ArrayList get_videos()
		{
			return my_videos;
		}

		/// <summary>
		/// The first video whose programme matches both the name and the checksum wins; null when
		/// none match.
		/// </summary>
		public SingleRoute get_catalyst_programma(string name, uint checksum)
		{
			foreach (VideoParcours video in my_videos)
			{
				if (video.get_catalyst_programma().get_name() == name &&
					video.get_catalyst_programma().crc_matches(checksum))
				{
					return video.get_catalyst_programma();
				}
			}
			return null;
		}

		/// <summary>
		/// Compares only the route name, not the checksum, and returns the first MultiRoute in
		/// video order.
		/// </summary>
		public MultiRoute find_multiprogram(string name, uint checksum)
		{
			foreach (VideoParcours video in my_videos)
			{
				foreach (VideoRoute route in video.get_routes())
				{
					if (route is MultiRoute && route.get_name() == name)
						return (MultiRoute)route;
				}
			}
			return null;
		}

		public VideoParcours get_selected_video()
		{
			return (VideoParcours)my_videos[my_selected_video];
		}

		public int get_selected_video_index()
		{
			return my_selected_video;
		}

		/// <summary>
		/// Only this overload stores the selection in CoreSettings; the other two change the index
		/// alone.
		/// </summary>
		public void set_selected_video(int i)
		{
			Trace.Assert(i >= 0 && i < my_videos.Count);
			my_selected_video = i;
			CoreSettings.instance().my_current_rlv_program = my_selected_video;
		}

		/// <summary>
		/// Matches on programme name; with no match the selection falls back to index 0.
		/// </summary>
		public void set_selected_video(VideoParcours video)
		{
			int index = 0;
			foreach (VideoParcours candidate in my_videos)
			{
				if (candidate.get_catalyst_programma().get_name() == video.get_catalyst_programma().get_name())
				{
					my_selected_video = index;
					return;
				}
				index++;
			}
			my_selected_video = 0;
		}

		public void set_selected_video(string video_name)
		{
			int index = 0;
			foreach (VideoParcours candidate in my_videos)
			{
				if (candidate.get_catalyst_programma().get_name() == video_name)
				{
					my_selected_video = index;
					return;
				}
				index++;
			}
			my_selected_video = 0;
		}

		public void remove_selected_video()
		{
			// the last video can not be removed
			if (my_videos.Count == 1)
				return;

			VideoParcours video = instance().get_selected_video();
			// harakiri runs on the video before it leaves the list. The selection then moves to
			// the previous index, clamped at 0, so removing index 0 of 3 leaves index 0 selected.
			video.harakiri();
			my_videos.Remove(video);

			my_selected_video--;
			if (my_selected_video < 0)
				my_selected_video = 0;
		}

		public void remove_selected_route()
		{
			// the last route can not be removed
			if (get_selected_video().get_routes().Count == 1)
				return;

			get_selected_video().remove_selected_route();
		}

		public void add_opponent(Opponent opp)
		{
			foreach (VideoParcours video in my_videos)
				video.get_catalyst_programma().add_opponent(opp);
		}

		/// <summary>
		/// The device is released before the player starts, and all state is written to the
		/// registry for the player to read.
		/// </summary>
		public void start_it()
		{
			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.RELEASE_DEVICE);

			CoreSettings.instance().write_catalyst_to_registry();
			RegSettings settings = new RegSettings("Catalyst");
			settings.Save("trainingsinfop", 0);
			get_selected_video().write_to_registry();
			UserManager.instance().get_current_user().write_to_registry();
			CoreSettings.instance().save();
			write_opponents_to_registry("Catalyst");

			// At or below this my_cpu_speed value, this application does not wait: executor.exe
			// gets the player and "Fortius.exe rlv" and this application shuts down.
			if (FortiusDevice.instance().my_cpu_speed <= 1300u)
			{
				Process.Start("executor.exe", "catalyst\\Catalyst_Fortius.exe,Fortius.exe rlv");
				FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.SHUT_DOWN);
			}
			else
			{
				Process player = Process.Start("catalyst\\catalyst_fortius.exe", "");
				// Blocks until the player exits. Afterwards, settings are read back, the device is
				// set up again and opponents are reloaded so runs saved by the player show up.
				player.WaitForExit();

				clear_selected_opponents();
				CoreSettings.instance().read_catalyst_from_registry();
				FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.INIT_DEVICE);
				load_opponents();
				FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.TO_FRONT);
			}

			FortiusDevice.instance().igoreInput(1000);
		}

		/// <summary>
		/// Same sequence as start_it; only the argument passed on to executor.exe differs,
		/// "rlv_mp".
		/// </summary>
		public void start_it_as_server()
		{
			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.RELEASE_DEVICE);

			CoreSettings.instance().write_catalyst_to_registry();
			RegSettings settings = new RegSettings("Catalyst");
			settings.Save("trainingsinfop", 0);
			get_selected_video().write_to_registry();
			UserManager.instance().get_current_user().write_to_registry();
			CoreSettings.instance().save();
			write_opponents_to_registry("Catalyst");

			if (FortiusDevice.instance().my_cpu_speed <= 1300u)
			{
				Process.Start("executor.exe", "catalyst\\Catalyst_Fortius.exe,Fortius.exe rlv_mp");
				FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.SHUT_DOWN);
			}
			else
			{
				Process player = Process.Start("catalyst\\catalyst_fortius.exe", "");
				player.WaitForExit();

				clear_selected_opponents();
				CoreSettings.instance().read_catalyst_from_registry();
				FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.INIT_DEVICE);
				load_opponents();
				FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.TO_FRONT);
			}

			FortiusDevice.instance().igoreInput(1000);
		}

		/// <summary>
		/// Neither releases the device nor waits: it writes the same state and hands the player and
		/// FortiusBotServer.exe to executor.exe.
		/// </summary>
		public void start_it_for_picker()
		{
			CoreSettings.instance().write_catalyst_to_registry();
			RegSettings settings = new RegSettings("Catalyst");
			settings.Save("trainingsinfop", 0);
			get_selected_video().write_to_registry();
			UserManager.instance().get_current_user().write_to_registry();
			CoreSettings.instance().save();
			write_opponents_to_registry("Catalyst");

			Process.Start("executor.exe", "catalyst\\Catalyst_Fortius.exe,FortiusBotServer.exe");
		}

		/// <summary>
		/// Like start_it_as_server, except that the selected video is not written to the registry.
		/// </summary>
		public void start_it_mp()
		{
			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.RELEASE_DEVICE);

			CoreSettings.instance().write_catalyst_to_registry();
			RegSettings settings = new RegSettings("Catalyst");
			settings.Save("trainingsinfop", 0);
			UserManager.instance().get_current_user().write_to_registry();
			CoreSettings.instance().save();
			write_opponents_to_registry("Catalyst");

			if (FortiusDevice.instance().my_cpu_speed <= 1300u)
			{
				Process.Start("executor.exe", "catalyst\\Catalyst_Fortius.exe,Fortius.exe rlv_mp");
				FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.SHUT_DOWN);
			}
			else
			{
				Process player = Process.Start("catalyst\\catalyst_fortius.exe", "");
				player.WaitForExit();

				clear_selected_opponents();
				CoreSettings.instance().read_catalyst_from_registry();
				FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.INIT_DEVICE);
				load_opponents();
				FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.TO_FRONT);
			}

			FortiusDevice.instance().igoreInput(1000);
		}
	}

	/// <summary>
	/// Base class for the routes that can be ridden on a real life video.
	/// </summary>
	public abstract class VideoRoute : Route, HeightSequence, IComparable
	{
		/// <summary>
		/// Allowed range is -80 to 80, read by the assert message as 20% to 180%, so -80 means 20%
		/// and 0 means 100%.
		/// </summary>
		protected int my_scaling = 0;

		public VideoRoute()
		{
		}

		public abstract float get_begin();
		public abstract VideoRoute clone();

		/// <summary>
		/// The base only asserts; routes that accept added bars must override it.
		/// </summary>
		public virtual void add_bar(int length, double val)
		{
			Trace.Assert(false);
		}

		public virtual int get_bar_length(int i)
		{
			return 0;
		}

		public virtual int get_total_length()
		{
			return 0;
		}

		public virtual double get_bar_value(int i)
		{
			return 0.0;
		}

		public virtual int get_bar_count()
		{
			return 0;
		}

		public virtual int get_value_min()
		{
			return 0;
		}

		public virtual int get_value_max()
		{
			return 0;
		}

		/// <summary>
		/// Converts a length in metres to miles or kilometres, following the system option.
		/// </summary>
		public virtual string get_length_string(int length)
		{
			if (CoreSettings.instance().my_system_options.my_is_in_miles)
				return StringFormatter.format_mi_from_meters(length);
			return StringFormatter.format_km_from_meters(length);
		}

		public virtual string get_value_string(double val)
		{
			return null;
		}

		public virtual string get_length_label()
		{
			return null;
		}

		public virtual string get_value_label()
		{
			return null;
		}

		/// <summary>
		/// Subclasses are expected to override; the base asserts and then answers true.
		/// </summary>
		public virtual bool has_slopes()
		{
			Trace.Assert(false);
			return true;
		}

		public int get_scaling()
		{
			return my_scaling;
		}

		public void set_scaling(int scaling)
		{
			// The value is stored even when the assert reports it out of range.
			Trace.Assert(scaling >= -80 && scaling <= 80, "scaling should be between 20 and 180%");
			my_scaling = scaling;
		}

		public virtual ArrayList get_seperators()
		{
			return new ArrayList();
		}

		public int CompareTo(object obj)
		{
			VideoRoute other = (VideoRoute)obj;
			// Orders routes by name. The cast throws if obj is not a VideoRoute.
			return get_name().CompareTo(other.get_name());
		}
	}

	/// <summary>
	/// A route that covers the part between begin and end of a height sequence.
	/// </summary>
	public class PartRoute : VideoRoute
	{
		private HeightSequence my_heightsequence;
		protected float my_begin;
		protected float my_end;
		protected int my_first_bar;
		protected int my_last_bar;
		protected int my_first_bar_length;
		protected int my_last_bar_length;
		protected int my_route_nr;

		public PartRoute(HeightSequence hs, string name, float begin, float end, int route_nr)
		{
			Trace.Assert(hs != null);
			my_name = name;
			my_begin = begin;
			my_end = end;
			my_heightsequence = hs;
			my_route_nr = route_nr;
			update_bar_pos();
		}

		public override float get_begin()
		{
			return my_begin;
		}

		public float get_end()
		{
			return my_end;
		}

		public void set_begin(float begin)
		{
			my_begin = begin;
			update_bar_pos();
		}

		public void set_end(float end)
		{
			my_end = end;
			update_bar_pos();
		}

		/// <summary>
		/// Walks the bars while adding up their lengths. The first bar is the first one whose end
		/// passes begin, and the last is the first one whose end reaches end. Example: bars
		/// 100,100,100 with begin 150 and end 250 give first bar 1 with 50 left, last bar 2 with
		/// 100-(300-250)=50 used, two bars in all.
		/// </summary>
		public void update_bar_pos()
		{
			int distance = 0;
			my_first_bar = -1;

			for (int bar = 0; bar < my_heightsequence.get_bar_count(); bar++)
			{
				distance += my_heightsequence.get_bar_length(bar);

				if (my_first_bar == -1 && distance > my_begin)
				{
					my_first_bar = bar;
					// begin and end are cut to whole metres here, so any fraction is dropped.
					my_first_bar_length = distance - (int)my_begin;
				}

				if (distance >= my_end)
				{
					my_last_bar = bar;
					my_last_bar_length = my_heightsequence.get_bar_length(bar) - (distance - (int)my_end);
					return;
				}
			}

			// Reached only when end lies past the last bar, and then the final bar of the sequence
			// is used.
			my_last_bar = my_heightsequence.get_bar_count() - 1;
		}

		public override int get_total_length()
		{
			return (int)(my_end - my_begin);
		}

		public override VideoRoute clone()
		{
			return new PartRoute(my_heightsequence, my_name, my_begin, my_end, my_route_nr);
		}

		/// <summary>
		/// Index 0 gives the clipped first-bar length. If the first and last bar are the same,
		/// index 0 gives end minus begin.
		/// </summary>
		public override int get_bar_length(int i)
		{
			// Example: bars 100,100 with begin 120 and end 180 put both limits in bar 1. The first
			// and last clipped lengths are then each 80, but the slice covers 60, so the
			// difference is returned.
			if (i == 0 && my_first_bar == my_last_bar)
				return (int)(my_end - my_begin);
			if (i == 0)
				return my_first_bar_length;
			if (my_first_bar + i == my_last_bar)
				return my_last_bar_length;
			return my_heightsequence.get_bar_length(my_first_bar + i);
		}

		public override double get_bar_value(int i)
		{
			// Values come from the underlying bar unchanged; only lengths are clipped.
			return my_heightsequence.get_bar_value(my_first_bar + i);
		}

		public override int get_bar_count()
		{
			return my_last_bar + 1 - my_first_bar;
		}

		public HeightSequence get_height_sequence()
		{
			return my_heightsequence;
		}

		public int get_index()
		{
			return my_route_nr;
		}

		public override bool has_slopes()
		{
			return my_heightsequence.has_slopes();
		}
	}

	/// <summary>
	/// A route made up of several part routes, saved as a multisession file.
	/// </summary>
	public class MultiRoute : VideoRoute
	{
		private ArrayList my_partroutes = new ArrayList();

		public MultiRoute()
		{
		}

		public MultiRoute(RlvMultisession multi, HeightSequence hs)
		{
			set_name(multi.header.szName);
			my_partroutes = new ArrayList();

			foreach (CatalystMultisession.ItemMultiSect item in multi.route_items)
			{
				// Every part shares the same height sequence. Its begin and end come from the
				// stored distances, narrowed to float, and its index from nPrgIdx.
				PartRoute part = new PartRoute(hs, item.szName, (float)item.fDistTimeBeg, (float)item.fDistTimeEnd, item.nPrgIdx);
				my_partroutes.Add(part);
			}
		}

		/// <summary>
		/// The part is cloned, so later changes to the caller's PartRoute do not reach this route.
		/// </summary>
		public void insert_partroute(PartRoute p, int index)
		{
			my_partroutes.Insert(index, p.clone());
		}

		public void add_partroute(PartRoute p)
		{
			my_partroutes.Add(p.clone());
		}

		public void remove_partroute_at(int i)
		{
			my_partroutes.RemoveAt(i);
		}

		public ArrayList get_partroutes()
		{
			return my_partroutes;
		}

		/// <summary>
		/// partroute += part appends a part, partroute_at -= i removes the one at i: the operators
		/// below make the change, so setting the route back is a no-op.
		/// </summary>
		public MultiRoute partroute { get {return this;} set {} }
		public MultiRoute partroute_at { get {return this;} set {} }
		public static MultiRoute operator +(MultiRoute multi, PartRoute part) { multi.add_partroute(part); return multi; }
		public static MultiRoute operator -(MultiRoute multi, int i) { multi.remove_partroute_at(i); return multi; }

		/// <summary>
		/// Maps a bar index across all parts by subtracting the bar counts of earlier parts. With
		/// parts of 2 and 3 bars, i=3 is bar 1 of the second part. Indexes past the end give 0.
		/// </summary>
		public override int get_bar_length(int i)
		{
			int offset = 0;
			foreach (PartRoute part in my_partroutes)
			{
				if (i < offset + part.get_bar_count())
					return part.get_bar_length(i - offset);
				offset += part.get_bar_count();
			}
			return 0;
		}

		public override int get_total_length()
		{
			int total = 0;
			foreach (PartRoute part in my_partroutes)
				total += part.get_total_length();
			return total;
		}

		public override float get_begin()
		{
			return ((PartRoute)my_partroutes[0]).get_begin();
		}

		public override double get_bar_value(int i)
		{
			int offset = 0;
			foreach (PartRoute part in my_partroutes)
			{
				if (i < offset + part.get_bar_count())
					return part.get_bar_value(i - offset);
				offset += part.get_bar_count();
			}
			return 0.0;
		}

		public override int get_bar_count()
		{
			int count = 0;
			foreach (PartRoute part in my_partroutes)
				count += part.get_bar_count();
			return count;
		}

		/// <summary>
		/// The header always says 1 programme, and its total is the sum of the part lengths. Each
		/// item records the base video's file name without extension and the programme checksum.
		/// init later attaches the file by comparing szProgName with a programme name.
		/// </summary>
		public void save(VideoParcours base_video)
		{
			RlvMultisession multi = new RlvMultisession();
			multi.header = new CatalystMultisession.HeaderMultiSect();
			multi.header.szName = get_name();
			multi.header.szInfoFile = "";
			multi.header.nPrgCnt = 1;
			multi.header.fTotalDistTime = 0.0;
			foreach (PartRoute part in my_partroutes)
				multi.header.fTotalDistTime += part.get_total_length();

			multi.route_items = new ArrayList();
			foreach (PartRoute part in my_partroutes)
			{
				CatalystMultisession.ItemMultiSect item = new CatalystMultisession.ItemMultiSect();
				item.fDistTimeBeg = part.get_begin();
				item.fDistTimeEnd = part.get_end();
				item.nLapCount = 1;
				item.szInfoFile = "";
				item.szName = part.get_name();
				item.szProgName = Path.GetFileNameWithoutExtension(base_video.get_filename());
				item.nCRC32 = base_video.get_catalyst_programma().get_crc_check();
				item.nPrgIdx = part.get_index();
				multi.route_items.Add(item);
			}

			// The file name comes from the route name, so a renamed route saves to a new file.
			multi.save("catalyst\\multisession\\" + get_name() + ".mrlv");
		}

		public void self_destruct()
		{
			// Deletes the file for the current name only.
			File.Delete("catalyst\\multisession\\" + get_name() + ".mrlv");
		}

		public override VideoRoute clone()
		{
			MultiRoute copy = new MultiRoute();
			copy.my_name = my_name;
			// The copy gets the same list object, so parts added or removed through either route
			// show up in both.
			copy.my_partroutes = my_partroutes;
			copy.my_scaling = my_scaling;
			return copy;
		}

		public override bool has_slopes()
		{
			// An empty route answers true; otherwise the first part decides.
			if (my_partroutes.Count <= 0)
				return true;
			return ((PartRoute)my_partroutes[0]).has_slopes();
		}

		/// <summary>
		/// Gives the distance where each part after the first begins. Part lengths 1000, 500 and
		/// 700 give [1000, 1500].
		/// </summary>
		public override ArrayList get_seperators()
		{
			ArrayList seperators = new ArrayList();
			int distance = 0;
			int count = 0;
			foreach (PartRoute part in my_partroutes)
			{
				if (count > 0)
					seperators.Add(distance);
				count++;
				distance += part.get_total_length();
			}
			return seperators;
		}

		public override bool add_opponent(Opponent opp)
		{
			if (opp == null)
				return false;

			bool inserted = false;
			// Only opponents whose route has this route's name are kept.
			if (get_name() == opp.get_route().get_name())
			{
				// keep the opponents sorted on duration
				for (int i = 0; i < my_opponents.Count; i++)
				{
					Opponent other = (Opponent)my_opponents[i];
					// Strict less-than, so an opponent with an equal duration goes after existing
					// ones. The flag stops further inserts while the loop finishes.
					if (!inserted && opp.get_duration(0) < other.get_duration(0))
					{
						my_opponents.Insert(i, opp);
						inserted = true;
					}
				}
				if (!inserted)
					my_opponents.Add(opp);
			}
			// True only when the opponent went before an existing one. Appending at the end, or a
			// name mismatch, gives false.
			return inserted;
		}
	}
}

namespace Fortius
{
	using System.Collections;
	using Fortius.core.catalyst;
	using Fortius.core.rlv;

	/// <summary>
	/// The members the screens use as properties, over the get_/set_ methods of RealLifeVideo and
	/// its routes.
	/// In namespace Fortius, so that every screen finds them, also where it names the class in full.
	/// </summary>
	public static class RealLifeVideoProperties
	{
		/// <summary>
		/// Each extension block gives the named type property-style members, so screens can write
		/// rlv.videos or route.scaling.
		/// </summary>
		extension(RealLifeVideo rlv)
		{
			public ArrayList videos { get {return rlv.get_videos();} }
			public int selected_video_index { get {return rlv.get_selected_video_index();} }

			// The setter uses the VideoParcours overload, which matches by programme name, falls
			// back to 0 and does not write CoreSettings.
			public VideoParcours selected_video { get {return rlv.get_selected_video();} set {rlv.set_selected_video(value);} }
		}

		extension(VideoRoute route)
		{
			public float begin { get {return route.get_begin();} }
			public int scaling { get {return route.get_scaling();} set {route.set_scaling(value);} }
		}

		extension(PartRoute route)
		{
			// Setting begin or end goes through set_begin/set_end, which rerun update_bar_pos so
			// the bar slice follows.
			public float begin { get {return route.get_begin();} set {route.set_begin(value);} }
			public float end { get {return route.get_end();} set {route.set_end(value);} }
			public HeightSequence height_sequence { get {return route.get_height_sequence();} }
		}

		extension(Fortius.core.rlv.MultiRoute multi)
		{
			// Returns the route's own list, so changes made through it change the route directly.
			public ArrayList partroutes { get {return multi.get_partroutes();} }
		}
	}
}
