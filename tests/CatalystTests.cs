using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Xunit;

using Fortius.brarelio;
using Fortius.core.catalyst;
using Fortius.core.common;
using Fortius.core.user;
using Fortius.screen.catalyst;
using ralsavik.gui;
using W = Fortius.brarelio.BrarelioUsbDllWrapper;

namespace Fortius.Tests
{
	[Collection("current folder")]
	public class CatalystTests
	{
		/// <summary>
		/// A ride of a slope program over distance as the head unit records it: steps in units of
		/// 2 m, slope in tenths of a percent, one point every 5 s.
		/// </summary>
		private static void save_ride(string filename, string rider, string program, params short[] width_slope)
		{
			W.tBrarelioUSB_TripMax trip = new W.tBrarelioUSB_TripMax();
			W.tBrarelioUSB_Prog prog = new W.tBrarelioUSB_Prog();
			prog.sHdr.szProgName = program;
			prog.sHdr.ucProgType = W.TACXUSB_PROGTYPE.SLOPE;
			prog.sHdr.ucProgStep = W.TACXUSB_PROGSTEP.DIST;
			prog.sHdr.ucNumSteps = (byte) (width_slope.Length / 2);
			for (int i = 0; i < width_slope.Length / 2; i++)
			{
				W.tBrarelioUSB_ProgStep step = new W.tBrarelioUSB_ProgStep();
				step.uiStepWidth = (ushort) width_slope[2 * i];
				step.iTargetValue = width_slope[2 * i + 1];
				prog.sStep.set_step_at(i, step);
			}
			trip.sTripHdr.sProg = prog;
			trip.sTripHdr.ucSampleRate = 5;
			trip.sTripHdr.ulTripDuration = 400;
			trip.sTripHdr.uiNumTripPoints = trip.sTripHdr.uiNumTotalPoints = 80;
			trip.sTripHdr.sStartDate.uiYear = 2024;
			trip.sTripHdr.sStartDate.ucMonth = 5;
			trip.sTripHdr.sStartDate.ucDay = 17;
			trip.sTripHdr.sUser.szUserName = rider;
			trip.sTripHdr.sTeam.szTeamName = "Club";
			for (int i = 0; i < 80; i++)
			{
				W.tBrarelioUSB_TripPoint point = new W.tBrarelioUSB_TripPoint();
				point.uiDistIncr = 2500;	// 25 m
				point.uiPower = 200;
				trip.aTripPoints.set_point_at(i, point);
			}
			CatalystOpponent.save(filename, trip);
		}

		// Programs made step by step and a multisession of two of them are saved and listed again
		// with their lengths; a ride of a program is offered as its opponent and chosen.
		[Fact]
		public void Programs_multisession_and_opponent_are_saved_and_listed_again()
		{
			// a new installation: no runs folder before the first ride
			string dir = TestFolders.make_run_folder("catalyst\\programs");
			try
			{
				Catalyst catalyst = Catalyst.instance();

				// as ScreenTrainProgramNew builds and saves them
				SingleRoute intervals = new SingleRoute(TrainRoute.Type.WATT, TrainRoute.LengthType.TIME);
				intervals.insert_new_at(0);
				intervals.insert_new_at(1);
				intervals.insert_new_at(2);
				intervals.set_slope_at(0, 200.0);
				intervals.set_duration_at(2, 180);
				intervals.name = "Intervals";
				intervals.save();
				catalyst.programs.Add(intervals);
				SingleRoute warmup = new SingleRoute(TrainRoute.Type.WATT, TrainRoute.LengthType.TIME);
				warmup.insert_new_at(0);
				warmup.name = "Warmup";
				warmup.save();
				catalyst.programs.Add(warmup);
				SingleRoute climb = new SingleRoute(TrainRoute.Type.SLOPE, TrainRoute.LengthType.DISTANCE);
				climb.add_bar(1000, 0.0);
				climb.add_bar(1000, 2.0);
				climb.name = "Climb";
				climb.save();

				// as MultisessionScreen builds and saves it
				MultiRoute session = new MultiRoute();
				session.program += intervals;
				session.program += warmup;
				session.program += warmup;
				session.program -= 2;
				session.name = "Session";
				session.save();
				// the add sorts the list; the chosen and active program stay the same programs
				catalyst.select_program("Warmup");
				catalyst.activate_selected();
				((TrainRoute) catalyst.programs[0]).name = "Free ride";	// as the catalyst main screen names it
				catalyst.program_no_crc += session;
				Assert.Equal("Free ride", ((TrainRoute) catalyst.programs[0]).name);
				Assert.NotNull(catalyst.get_program("Session"));
				Assert.Equal("Warmup", catalyst.selected_program.name);
				Assert.Equal("Warmup", catalyst.active_program.name);

				Directory.CreateDirectory("catalyst\\runs");
				save_ride("catalyst\\runs\\Eddy_Climb.caf", "Eddy", "Climb", 500, 0, 500, 20);

				// the next start reads it all back
				CatalystReset.reset();
				catalyst = Catalyst.instance();
				ArrayList watt = catalyst.get_programs_of_type(TrainRoute.Type.WATT);
				Assert.Equal(5, watt.Count);	// two free rides first
				Assert.Equal(300, ((SingleRoute) catalyst.get_program("Intervals")).total_length);
				MultiRoute loaded = (MultiRoute) catalyst.get_program("Session");
				Assert.Equal(2, loaded.programs.Count);
				Assert.Equal(360, loaded.total_length);
				Assert.Equal(2000, ((SingleRoute) catalyst.get_program("Climb")).total_length);

				catalyst.select_program("Climb");
				catalyst.activate_selected();
				ArrayList opponents = catalyst.active_program.opponents;
				Opponent eddy = Assert.Single(opponents.ToArray()) as Opponent;
				Assert.Equal("Eddy", eddy.user.name);
				Assert.Equal(400, eddy.get_duration(0));
				Assert.Empty(catalyst.get_program("Intervals").opponents);

				// as ScreenOpponents chooses it
				catalyst.selected_opponent = catalyst.selected_opponent + eddy;
				Assert.Same(eddy, Assert.Single(catalyst.selected_opponents.ToArray()));
				Assert.Equal("Eddy_Climb.caf", eddy.get_filename());

				// a program listed before the active one is removed: the active program stays
				catalyst.select_program(catalyst.programs.Count - 1);
				catalyst.activate_selected();
				TrainRoute last = catalyst.active_program;
				catalyst.select_program(6);
				catalyst.remove_selected_program();
				Assert.Same(last, catalyst.active_program);
				// a free program stays, also past the first two
				int count = catalyst.programs.Count;
				catalyst.select_program(TrainRoute.Type.WATT, 0);
				catalyst.remove_selected_program();
				Assert.Equal(count, catalyst.programs.Count);
			}
			finally
			{
				TestFolders.leave_run_folder(dir);
			}
		}

		// The start: the active program, the chosen opponent and the rider are written where the
		// catalyst program reads them, and the program is started through the executor, with the
		// way back into the menu.
		[Fact]
		public void Start_writes_program_opponent_and_rider_and_starts_the_program()
		{
			string dir = TestFolders.make_training_folder("Climb");
			try
			{
				save_ride("catalyst\\runs\\Eddy_Climb.caf", "Eddy", "Climb", 500, 20);
				Catalyst catalyst = Catalyst.instance();
				catalyst.select_program("Climb");
				catalyst.activate_selected();
				catalyst.selected_opponent = catalyst.selected_opponent + (Opponent) catalyst.active_program.opponents[0];
				catalyst.start_it();
				// Mono splits the arguments shell-style: the backslash is lost
				Assert.Equal(new string[] { "executor.exe catalystCatalyst_Fortius.exe,Fortius.exe catalyst" }, TestFolders.recorded(1));
				Assert.Equal("Climb", TestFolders.setting("Catalyst", "currentprog"));
				Assert.Equal(1, TestFolders.setting("Catalyst", "oppocount"));
				Assert.Equal("Eddy_Climb.caf", TestFolders.setting("Catalyst", "oppo0"));
				Assert.Equal("Rider", TestFolders.setting("PlayerSettings", "PlayerName"));
			}
			finally
			{
				TestFolders.leave_training_folder(dir);
			}
		}

		// On the programs screen a free ride is not offered for removal, the chosen program stays
		// chosen without the free rides, and a step time is typed as "m:ss".
		[Fact]
		public void Free_rides_stay_and_step_times_are_typed_with_a_colon()
		{
			MenuApp m = TestFolders.start_program();
			string dir = TestFolders.make_run_folder("catalyst\\programs", "catalyst\\runs");
			try
			{
				ScreenTrainProgram programs = m.my_screenmanager.my_train_program;
				m.to_screen(programs);
				TestFolders.call(programs, "on_type_change", (int)TrainRoute.Type.WATT);
				TestFolders.call(programs, "on_remove");
				TestFolders.call(programs, "on_program_change", 0);
				Assert.Null(TestFolders.dialog_text(programs));
				// opened from the Cosmos, without the free rides, the chosen program stays chosen
				foreach (string name in new string[] { "Aaa", "Bbb", "Ccc" })
				{
					SingleRoute program = new SingleRoute(TrainRoute.Type.SLOPE, TrainRoute.LengthType.DISTANCE);
					program.insert_new_at(0);
					program.name = name;
					Catalyst.instance().add_program_no_crc(program);
				}
				Catalyst.instance().select_program("Bbb");
				ScreenTrainProgram.my_show_freeride = false;
				m.to_screen(programs);
				Assert.Equal("Bbb", Catalyst.instance().selected_program.name);

				ValueButton time = new ValueButton(0, 0, "Time");
				time.set_has_time(true);
				time.set_border_values(0, 3600);
				time.set_value(60);
				time.activate(true);
				for (int i = 0; i < 5; i++)
					time.handle_key_event(new KeyEventArgs(Keys.Delete), true);
				foreach (char c in "5:00")
					time.handle_key_event(c);
				time.handle_key_event(new KeyEventArgs(Keys.Enter), true);
				Assert.Equal(300, time.get_value());
				// whole hours stay in the minutes
				time = new ValueButton(0, 0, "Time");
				time.set_has_time(true);
				time.set_border_values(0, 7200);
				time.activate(true);
				foreach (char c in "75:00")
					time.handle_key_event(c);
				time.handle_key_event(new KeyEventArgs(Keys.Enter), true);
				Assert.Equal(4500, time.get_value());
				Assert.Equal("75:00", time.my_editbox.get_value());
			}
			finally
			{
				ScreenTrainProgram.my_show_freeride = true;
				m.set_screen(m.my_screenmanager.my_main_screen);
				TestFolders.leave_run_folder(dir);
			}
		}

		// On the multisession screen an armed Insert or Remove waits for a row to be chosen, and the
		// Enter that inserts a route adds it once; with
		// no single program left to combine, Multisession opens nothing and Modify opens the
		// session with an empty route list.
		[Fact]
		public void Multisession_acts_on_the_row_chosen_and_opens_without_routes()
		{
			MenuApp m = TestFolders.start_program();
			string dir = TestFolders.make_run_folder("catalyst\\programs", "catalyst\\runs");
			try
			{
				foreach (string name in new string[] { "p1", "p2" })
				{
					SingleRoute program = new SingleRoute(TrainRoute.Type.SLOPE, TrainRoute.LengthType.DISTANCE);
					program.insert_new_at(0);
					program.name = name;
					Catalyst.instance().add_program_no_crc(program);
				}
				ScreenTrainProgram programs = m.my_screenmanager.my_train_program;
				MultisessionScreen multi = m.my_screenmanager.my_cat_multi_screen;
				Table session = (Table)TestFolders.field(typeof(MultisessionScreen), multi, "my_multi_table");
				Table routes = (Table)TestFolders.field(typeof(MultisessionScreen), multi, "my_parcours_table");
				m.to_screen(programs);
				TestFolders.call(programs, "on_type_change", (int)TrainRoute.Type.SLOPE);
				TestFolders.call(programs, "on_multisession");
				TestFolders.call(multi, "on_append");
				TestFolders.call(multi, "on_append");
				TestFolders.call(multi, "on_insert");
				routes.handle_key_event(new KeyEventArgs(Keys.Down), true);
				Assert.Equal(2, multi.my_multiroute.programs.Count);
				routes.handle_key_event(new KeyEventArgs(Keys.Enter), true);
				Assert.Equal(3, multi.my_multiroute.programs.Count);
				TestFolders.call(multi, "on_remove");
				session.handle_key_event(new KeyEventArgs(Keys.Up), true);
				Assert.Equal(3, multi.my_multiroute.programs.Count);
				session.handle_key_event(new KeyEventArgs(Keys.Enter), true);
				Assert.Equal(2, multi.my_multiroute.programs.Count);

				MultiRoute both = new MultiRoute();
				both.program += (SingleRoute)Catalyst.instance().get_program("p1");
				both.program += (SingleRoute)Catalyst.instance().get_program("p2");
				both.name = "Both";
				Catalyst.instance().program_no_crc += both;
				foreach (string name in new string[] { "p1", "p2" })
				{
					Catalyst.instance().select_program(name);
					Catalyst.instance().remove_selected_program();
				}
				m.to_screen(programs);
				TestFolders.call(programs, "on_type_change", (int)TrainRoute.Type.SLOPE);
				TestFolders.call(programs, "on_multisession");
				Assert.Same(programs, m.my_screenmanager.get_active_screen());
				TestFolders.call(programs, "on_change");
				TestFolders.call(programs, "on_program_change", 2);
				Assert.Same(multi, m.my_screenmanager.get_active_screen());
				Assert.Equal(0, routes.get_size());
			}
			finally
			{
				m.set_screen(m.my_screenmanager.my_main_screen);
				TestFolders.leave_run_folder(dir);
			}
		}

		// A program length is the sum of its steps, in the file and in a multisession.
		[Fact]
		public void Lengths_add_up_over_steps_and_programs()
		{
			SingleRoute climb = new SingleRoute(TrainRoute.Type.SLOPE, TrainRoute.LengthType.DISTANCE);
			climb.name = "Climb";
			climb.add_bar(1000, 0.0);
			climb.add_bar(600, 2.5);
			Assert.Equal(1600.0, climb.get_brarelio_program().header.fTotalDistTime);

			MultiRoute session = new MultiRoute();
			session.add_program(climb);
			session.add_program(climb);
			Assert.Equal(3200, session.total_length);
			Assert.Equal(new ArrayList { 1600 }, session.seperators);
			Assert.Equal(2.5, session.get_bar_value(3));
		}

		// A ride belongs to a program by checksum: one step changed and the ride no longer fits.
		[Fact]
		public void A_ride_fits_only_the_program_with_its_checksum()
		{
			string ride = Path.GetTempFileName();
			try
			{
				save_ride(ride, "Eddy", "Climb", 500, 0, 500, 20);
				CatalystOpponent run = CatalystOpponent.load(ride);
				Assert.NotNull(run);
				Assert.Equal("Eddy", run.cyclist.szName);
				Assert.Equal(80, run.run_items.Count);
				Assert.Equal(2000f, ((CatalystOpponent.FsCaLogItem) run.run_items[79]).position);

				SingleRoute climb = new SingleRoute(TrainRoute.Type.SLOPE, TrainRoute.LengthType.DISTANCE);
				climb.name = "Climb";
				climb.add_bar(1000, 0.0);
				climb.add_bar(1000, 2.0);
				climb.update_crc();
				Assert.True(climb.crc_matches(run.route_header.nCheckSum));
				climb.set_slope_at(1, 2.5);
				climb.update_crc();
				Assert.False(climb.crc_matches(run.route_header.nCheckSum));
			}
			finally
			{
				File.Delete(ride);
			}
		}

		// Files the readers do not accept are refused, and the programs beside them still list.
		[Fact]
		public void Wrong_or_short_files_are_refused()
		{
			string dir = TestFolders.make_run_folder("catalyst\\programs", "catalyst\\runs");
			try
			{
				SingleRoute warmup = new SingleRoute(TrainRoute.Type.WATT, TrainRoute.LengthType.TIME);
				warmup.insert_new_at(0);
				warmup.name = "Warmup";
				warmup.save();
				byte[] good = File.ReadAllBytes("catalyst\\programs\\Warmup.pgmf");
				File.WriteAllBytes("catalyst\\programs\\Empty.pgmf", new byte[0]);
				// cut off in the last step: the step count no longer fits in the file
				byte[] start = new byte[good.Length - 6];
				Array.Copy(good, start, start.Length);
				File.WriteAllBytes("catalyst\\programs\\Short.pgmf", start);
				// a run file's marker (5000) instead of a program's (1000)
				byte[] marker = (byte[]) good.Clone();
				BitConverter.GetBytes((short) 5000).CopyTo(marker, 0);
				File.WriteAllBytes("catalyst\\programs\\Marker.pgmf", marker);
				Directory.CreateDirectory("catalyst\\multisession");
				File.WriteAllBytes("catalyst\\multisession\\Short.mpgm", new byte[10]);
				Directory.CreateDirectory("catalyst\\runs");
				save_ride("catalyst\\runs\\full.caf", "Eddy", "Warmup", 30, 100);
				byte[] run = File.ReadAllBytes("catalyst\\runs\\full.caf");
				byte[] cut = new byte[run.Length - 100];
				Array.Copy(run, cut, cut.Length);
				File.WriteAllBytes("catalyst\\runs\\cut.caf", cut);

				Assert.Null(CatalystProgram.load("catalyst\\programs\\Short.pgmf"));
				Assert.Null(CatalystProgram.load("catalyst\\programs\\Marker.pgmf"));
				Assert.Null(CatalystMultisession.load("catalyst\\multisession\\Short.mpgm"));
				Assert.Null(CatalystOpponent.load("catalyst\\runs\\cut.caf"));
				// a program file is no run file
				Assert.Null(CatalystOpponent.load("catalyst\\programs\\Warmup.pgmf"));

				Catalyst catalyst = Catalyst.instance();
				Assert.Equal(7, catalyst.programs.Count);	// six free rides and Warmup
				Assert.NotNull(catalyst.get_program("Warmup"));
			}
			finally
			{
				TestFolders.leave_run_folder(dir);
			}
		}
	}
}
