using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Fortius.brarelio;
using Fortius.core.catalyst;
using Fortius.core.rlv;
using Fortius.screen.rlv;
using ralsavik.gui;
using Xunit;

using MultiRoute = Fortius.core.rlv.MultiRoute;

namespace Fortius.Tests
{
	/// <summary>
	/// An installed video as the catalyst program installs it, written with the program's own writers:
	/// catalyst\programs\name.pgmf (a slope program over distance), catalyst\video\name.rlv (25 frames a
	/// second at 0.4 m a frame, its part routes) and the movie in catalyst\video\name\.
	/// </summary>
	static class RlvInstall
	{
		public static RlvProgram rlv(params object[] sections)
		{
			RlvProgram rlv = new RlvProgram();
			rlv.header = new RlvProgram.RlvHeader();
			rlv.header.fileName = "movie.avi";
			rlv.header.fFrameRate = 25f;
			rlv.frame_dists = new ArrayList();
			foreach (int frame in new int[] { 0, 20000 })
			{
				RlvProgram.RlvItemFrameDist fd = new RlvProgram.RlvItemFrameDist();
				fd.nFrame = frame;
				fd.fDist = 0.4f;
				rlv.frame_dists.Add(fd);
			}
			rlv.frame_cmds = new ArrayList();
			rlv.route_sects = new ArrayList();
			for (int i = 0; i < sections.Length; i += 3)
			{
				RlvProgram.RlvItemRouteSect sect = new RlvProgram.RlvItemRouteSect();
				sect.szName = (string)sections[i];
				sect.fDistTimeBeg = (float)sections[i + 1];
				sect.fDistTimeEnd = (float)sections[i + 2];
				sect.szTextFile = "";
				rlv.route_sects.Add(sect);
			}
			return rlv;
		}

		public static void install(string name, int bars, params object[] sections)
		{
			Directory.CreateDirectory("catalyst\\programs");
			Directory.CreateDirectory("catalyst\\video\\" + name);
			Directory.CreateDirectory("catalyst\\multisession");
			CatalystProgram pgm = new CatalystProgram();
			pgm.header = new CatalystProgram.FsPrgRouteHeader();
			pgm.header.programName = name;
			pgm.header.nTypeProgram = 1;
			pgm.header.nTypeDistTime = 1;
			pgm.route_items = new ArrayList();
			for (int i = 0; i < bars; i++)
			{
				CatalystProgram.FsPrgRouteItem item = new CatalystProgram.FsPrgRouteItem();
				item.fValueDistTime = 500;
				item.fLevel = i;
				pgm.route_items.Add(item);
			}
			pgm.save("catalyst\\programs\\" + name + ".pgmf");
			rlv(sections).save("catalyst\\video\\" + name + ".rlv");
			File.WriteAllBytes("catalyst\\video\\" + name + "\\movie.avi", new byte[16]);
		}

		public static string[] section_names(string name)
		{
			ArrayList names = new ArrayList();
			foreach (RlvProgram.RlvItemRouteSect sect in RlvProgram.load("catalyst\\video\\" + name + ".rlv").route_sects)
				names.Add(sect.szName + " " + sect.fDistTimeBeg + ".." + sect.fDistTimeEnd);
			return (string[])names.ToArray(typeof(string));
		}
	}

	[Collection("current folder")]
	public class RlvTests
	{
		static string load(string name)
		{
			string value = "";
			new RegSettings("Catalyst").Load(name, ref value);
			return value;
		}

		// An installed video is listed with its part routes; a part route is made, renamed and
		// another removed (the .rlv follows), a multisession of two parts is saved and listed on the
		// next start, and the chosen route and its percentage are written where the video player
		// reads them.
		[Fact]
		public void Video_routes_are_made_renamed_removed_joined_and_written_for_the_start()
		{
			string dir = TestFolders.make_run_folder();
			try
			{
				RlvInstall.install("FR_Alpe", 10, "Whole", 0f, 5000f, "Climb", 1000f, 3000f, "Descent", 3000f, 4500f);
				// catalyst counts as installed only with this setting on; the program's start turns it
				// on only with the VR program or two or more videos installed, so here it is set by hand
				new RegSettings("GlobalSettings").Save("ShowCatalyst", true);

				RealLifeVideo rlv = RealLifeVideo.instance();
				Assert.True(rlv.is_installed());
				VideoParcours video = rlv.get_selected_video();
				Assert.Equal("FR_Alpe", video.get_catalyst_programma().get_name());
				Assert.Equal(3, video.get_routes().Count);
				Assert.True(File.Exists(video.get_video_path().Replace('\\', Path.DirectorySeparatorChar)));
				// the preview of a part starts at its begin: 1000 m at 0.4 m a frame is frame 2500, 100 s
				Assert.Equal(100.0, video.get_time_at_distance(1000), 3);

				// SelectScreen: a new part route, then renamed
				video.add_partroute("Middle", 2000f, 4000f);
				video.save();
				video.select_route(3);
				foreach (PartRoute route in video.get_routes_like(video.get_selected_route()))
					route.set_name("Summit");
				video.save();
				// and another removed
				video.select_route(2);
				rlv.remove_selected_route();
				Assert.Equal(new string[] { "Whole 0..5000", "Climb 1000..3000", "Summit 2000..4000" }, RlvInstall.section_names("FR_Alpe"));

				// MultisessionScreen: two parts appended, named and saved
				MultiRoute duo = new MultiRoute();
				duo.partroute += (PartRoute)video.get_route("Climb");
				duo.partroute += (PartRoute)video.get_route("Summit");
				duo.set_name("Duo");
				duo.save(video);

				// the next start lists it all again
				RlvReset.reset();
				rlv = RealLifeVideo.instance();
				video = rlv.get_selected_video();
				Assert.Equal(4, video.get_routes().Count);
				MultiRoute saved = (MultiRoute)video.get_route("Duo");
				Assert.Equal(4000, saved.get_total_length());
				Assert.Equal(new ArrayList { 2000 }, saved.get_seperators());

				// a part route with its percentage, as the start writes it
				video.select_route(2);
				video.copy_selected_route();
				video.get_selected_route().set_scaling(10);
				video.write_to_registry();
				Assert.Equal("FR_Alpe", load("currentprog"));
				Assert.Equal("2000", load("RouteSectionBegin"));
				Assert.Equal("4000", load("RouteSectionEnd"));
				int lazy = 0, idx = -1;
				new RegSettings("Catalyst").Load("LazyMode", ref lazy);
				new RegSettings("Catalyst").Load("RouteSectionIdx", ref idx);
				Assert.Equal(110, lazy);
				Assert.Equal(2, idx);

				// the multisession as the start writes it
				video.select_route(video.get_routes().IndexOf(saved));
				video.write_to_registry();
				Assert.Equal("Duo.mrlv", load("currentprog"));
			}
			finally
			{
				TestFolders.leave_run_folder(dir);
			}
		}

		// On the video selection, with Remove armed, moving through the videos or routes asks
		// nothing; the video chosen is the one asked about. Remove left with Escape is not armed on
		// the return, and can be pressed again. With Remove or Change armed, the Enter on a route
		// only asks about its removal or opens its multisession; it does not leave the screen.
		[Fact]
		public void Video_remove_asks_about_the_row_chosen_not_passed()
		{
			MenuApp m = TestFolders.start_program();
			string dir = TestFolders.make_run_folder();
			SelectScreen select = m.my_screenmanager.my_video_select_screen;
			try
			{
				RlvInstall.install("FR_Alpe", 10, "Whole", 0f, 5000f, "Climb", 1000f, 3000f);
				RlvInstall.install("FR_Berg", 10, "Whole", 0f, 5000f);
				new RegSettings("GlobalSettings").Save("ShowCatalyst", true);
				RealLifeVideo rlv = RealLifeVideo.instance();
				rlv.set_selected_video("FR_Alpe");
				rlv.get_selected_video().select_route(0);
				select.Init();
				m.to_screen(select);
				TestFolders.call(select, "on_remove");
				Table videos = (Table)TestFolders.field(typeof(SelectScreen), select, "my_video_table");
				Table routes = (Table)TestFolders.field(typeof(SelectScreen), select, "my_parcours_table");
				// FR_Berg is the row after FR_Alpe or the one before it
				Keys to_berg = rlv.get_selected_video_index() == 0 ? Keys.Down : Keys.Up;
				videos.handle_key_event(new KeyEventArgs(to_berg), true);
				routes.handle_key_event(new KeyEventArgs(Keys.Down), true);
				Assert.Null(TestFolders.dialog_text(select));
				videos.handle_key_event(new KeyEventArgs(Keys.Enter), true);
				Assert.Equal(Language.get_text("janeedialoog.dialoog.0"), TestFolders.dialog_text(select));
				Assert.Equal("FR_Berg", rlv.get_selected_video().get_catalyst_programma().get_name());

				TestFolders.call(select, "on_video_remove_cancel");
				TestFolders.call(select, "on_remove");
				select.HandleKey(new KeyEventArgs(Keys.Escape), true);
				m.to_screen(select);
				Assert.Null(TestFolders.dialog_text(select));
				Assert.True(((PushButton)TestFolders.field(typeof(SelectScreen), select, "my_remove_button")).is_selectable());

				rlv.set_selected_video("FR_Alpe");
				MultiRoute duo = new MultiRoute();
				duo.partroute += (PartRoute)rlv.get_selected_video().get_route("Climb");
				duo.set_name("Duo");
				rlv.get_selected_video().add_route(duo);
				m.set_screen(m.my_screenmanager.my_video_screen);
				TestFolders.call(m.my_screenmanager.my_video_screen, "on_selectie");
				TestFolders.call(select, "on_remove");
				routes.handle_key_event(new KeyEventArgs(Keys.Down), true);
				routes.handle_key_event(new KeyEventArgs(Keys.Enter), true);
				Assert.Equal(Language.get_text("janeedialoog.dialoog.5"), TestFolders.dialog_text(select));
				Assert.Same(select, m.my_screenmanager.get_active_screen());
				TestFolders.call(select, "on_remove_route_cancel");
				TestFolders.call(select, "on_change");
				routes.handle_key_event(new KeyEventArgs(Keys.Down), true);
				routes.handle_key_event(new KeyEventArgs(Keys.Enter), true);
				Assert.Same(m.my_screenmanager.my_rlv_multi_screen, m.my_screenmanager.get_active_screen());
			}
			finally
			{
				m.set_screen(m.my_screenmanager.my_main_screen);
				TestFolders.leave_run_folder(dir);
			}
		}

		// The video program's screen opened with no video installed, as the start with "rlv" opens
		// it: it shows and draws, and Start, Opponents and Select video open nothing.
		[Fact]
		public void The_video_screen_opens_with_no_video_installed()
		{
			MenuApp m = TestFolders.start_program();
			string dir = TestFolders.make_run_folder();
			MainScreen screen = m.my_screenmanager.my_video_screen;
			try
			{
				Assert.Empty(RealLifeVideo.instance().get_videos());
				screen.Init();
				m.to_screen(screen);
				screen.draw(MenuApp.GetDevice());
				foreach (string button in new string[] { "my_start_button", "my_opponents_button", "my_selection_button" })
					((PushButton)TestFolders.field(typeof(MainScreen), screen, button)).activate(true);
				Assert.Same(screen, m.my_screenmanager.get_active_screen());
			}
			finally
			{
				m.set_screen(m.my_screenmanager.my_main_screen);
				TestFolders.leave_run_folder(dir);
			}
		}

		// On the video multisession, with Insert or Remove armed, moving through a table changes
		// nothing; the Enter that inserts a section adds it once, and Remove takes the row chosen.
		[Fact]
		public void Multisession_sections_are_inserted_once_and_removed_by_the_row_chosen()
		{
			MenuApp m = TestFolders.start_program();
			string dir = TestFolders.make_run_folder();
			MultisessionScreen screen = m.my_screenmanager.my_rlv_multi_screen;
			try
			{
				RlvInstall.install("FR_Alpe", 10, "Whole", 0f, 5000f, "Climb", 1000f, 3000f, "Descent", 3000f, 4500f);
				new RegSettings("GlobalSettings").Save("ShowCatalyst", true);
				MultiRoute session = new MultiRoute();
				screen.set_multiroute(session);
				m.to_screen(screen);
				Table sections = (Table)TestFolders.field(typeof(MultisessionScreen), screen, "my_parcours_table");
				Table parts = (Table)TestFolders.field(typeof(MultisessionScreen), screen, "my_multi_table");
				sections.handle_key_event(new KeyEventArgs(Keys.Enter), true);
				TestFolders.call(screen, "on_insert");
				sections.handle_key_event(new KeyEventArgs(Keys.Down), true);
				sections.handle_key_event(new KeyEventArgs(Keys.Down), true);
				sections.handle_key_event(new KeyEventArgs(Keys.Enter), true);
				Func<string> names = () => string.Join(" ", Array.ConvertAll(session.get_partroutes().ToArray(), p => ((PartRoute)p).get_name()));
				Assert.Equal("Whole Descent", names());

				TestFolders.call(screen, "on_remove");
				parts.handle_key_event(new KeyEventArgs(Keys.Up), true);
				Assert.Equal("Whole Descent", names());
				parts.handle_key_event(new KeyEventArgs(Keys.Enter), true);
				Assert.Equal("Descent", names());
			}
			finally
			{
				m.set_screen(m.my_screenmanager.my_main_screen);
				TestFolders.leave_run_folder(dir);
			}
		}

		[Fact]
		public void Frames_follow_the_distance_per_frame_of_the_video()
		{
			ArrayList dists = new ArrayList();
			foreach (float[] fd in new float[][] { new float[] { 0, 0.4f }, new float[] { 2500, 0.4f }, new float[] { 2501, 0.8f }, new float[] { 9000, 0.8f } })
			{
				RlvProgram.RlvItemFrameDist item = new RlvProgram.RlvItemFrameDist();
				item.nFrame = (int)fd[0];
				item.fDist = fd[1];
				dists.Add(item);
			}
			VideoSync sync = new VideoSync(dists);
			Assert.Equal(0, sync.CalcFrame(0));
			Assert.Equal(250, sync.CalcFrame(100));
			Assert.Equal(2500, sync.CalcFrame(1000));
			// past frame 2501 the video runs at 0.8 m a frame: 1000 m more is 1250 frames more
			Assert.InRange(sync.CalcFrame(2000), 3750, 3752);
			// a record without distance, where the video stands still, is passed over
			RlvProgram.RlvItemFrameDist still = new RlvProgram.RlvItemFrameDist();
			still.nFrame = 1000;
			dists.Insert(1, still);
			Assert.Equal(250, new VideoSync(dists).CalcFrame(100));
		}

		[Fact]
		public void A_part_route_is_clipped_to_its_begin_and_end()
		{
			SingleRoute profile = new SingleRoute(TrainRoute.Type.SLOPE, TrainRoute.LengthType.DISTANCE);
			for (int i = 0; i < 4; i++)
				profile.add_bar(100, i);

			PartRoute part = new PartRoute(profile, "part", 150f, 320f, 1);
			Assert.Equal(3, part.get_bar_count());
			Assert.Equal(new int[] { 50, 100, 20 }, new int[] { part.get_bar_length(0), part.get_bar_length(1), part.get_bar_length(2) });
			Assert.Equal(1.0, part.get_bar_value(0));
			Assert.Equal(170, part.get_total_length());

			// a begin on a bar's end starts in the next bar
			part.set_begin(100f);
			part.set_end(200f);
			Assert.Equal(1, part.get_bar_count());
			Assert.Equal(100, part.get_bar_length(0));
			Assert.Equal(1.0, part.get_bar_value(0));

			// an end past the profile ends with its last bar
			part.set_end(1000f);
			Assert.Equal(3, part.get_bar_count());
			Assert.Equal(3.0, part.get_bar_value(2));

			// a part inside one bar is end minus begin long
			part.set_begin(120f);
			part.set_end(170f);
			Assert.Equal(50, part.get_bar_length(0));
		}

		[Fact]
		public void A_malformed_rlv_is_refused()
		{
			string dir = TestFolders.make_run_folder();
			try
			{
				RlvInstall.install("Bad", 4, "Whole", 0f, 2000f);
				string path = "catalyst\\video\\Bad.rlv";
				Assert.NotNull(RlvProgram.load(path));

				// the route block's item length no longer matches its record
				byte[] bytes = File.ReadAllBytes(path);
				int at = bytes.Length - 596 - 4;
				bytes[at] = 0x55;
				File.WriteAllBytes(path, bytes);
				Assert.Null(RlvProgram.load(path));
				Assert.Null(VideoParcours.load("Bad.rlv"));

				// another kind of file (a refused file stays open, so it is another one)
				RlvInstall.install("Junk", 4, "Whole", 0f, 2000f);
				File.WriteAllBytes("catalyst\\video\\Junk.rlv", new byte[64]);
				Assert.Null(RlvProgram.load("catalyst\\video\\Junk.rlv"));
				Assert.Null(VideoParcours.load("Junk.rlv"));
			}
			finally
			{
				TestFolders.leave_run_folder(dir);
			}
		}
	}
}
