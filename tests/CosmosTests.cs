using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

using Fortius.brarelio;
using Fortius.core;
using Fortius.core.catalyst;
using Fortius.core.common;
using Fortius.core.cosmos;
using Fortius.core.user;
using Fortius.screen.cosmos;
using ralsavik.gui;
using W = Fortius.brarelio.BrarelioUsbDllWrapper;

namespace Fortius.Tests
{
	[Collection("current folder")]
	public class CosmosTests
	{
		private static SingleRoute make_hills()
		{
			SingleRoute hills = new SingleRoute(TrainRoute.Type.SLOPE, TrainRoute.LengthType.DISTANCE);
			hills.set_name("Hills");
			hills.add_bar(1000, 3.5);
			hills.add_bar(600, -2.0);
			return hills;
		}

		/// <summary>
		/// A ride as the Cosmos records it: header with rider, team and program, one point a second.
		/// </summary>
		private static W.tBrarelioUSB_TripMax make_trip(W.tBrarelioUSB_Prog prog, W.tBrarelioUSB_User user)
		{
			W.tBrarelioUSB_TripMax trip = new W.tBrarelioUSB_TripMax();
			trip.sTripHdr.szTripName = "Morning";
			trip.sTripHdr.ucSampleRate = 1;
			trip.sTripHdr.ulTripDistance = 1600;
			trip.sTripHdr.ulTripDuration = 200;
			trip.sTripHdr.uiNumTripPoints = 200;
			trip.sTripHdr.uiNumTotalPoints = 200;
			trip.sTripHdr.sStartDate.uiYear = 2024;
			trip.sTripHdr.sStartDate.ucMonth = 5;
			trip.sTripHdr.sStartDate.ucDay = 17;
			trip.sTripHdr.sStartTime.ucHour = 7;
			trip.sTripHdr.sUser = user;
			trip.sTripHdr.sTeam.szTeamName = "Club";
			trip.sTripHdr.sTeam.ucTeamId = user.ucTeamId;
			trip.sTripHdr.sProg = prog;
			for (int i = 0; i < 200; i++)
			{
				W.tBrarelioUSB_TripPoint point = new W.tBrarelioUSB_TripPoint();
				point.uiDistIncr = 800;		// 8 m a second
				point.uiPower = 210;
				point.ucCadence = 90;
				point.ucHeart = 140;
				trip.aTripPoints.set_point_at(i, point);
			}
			return trip;
		}

		// A rider and a program go to the Cosmos and come back after they were removed on the PC;
		// a ride recorded on the Cosmos comes in as a run file of its program.
		[Fact]
		public void Rider_program_and_score_go_to_the_device_and_come_back()
		{
			// the device stand-in keeps its memory in "trainer" there
			string dir = TestFolders.make_run_folder("catalyst\\programs", "catalyst\\runs", "cosmos\\runs");
			try
			{
				Cosmos cosmos = Cosmos.instance();
				Assert.True(cosmos.is_installed());
				W device = FortiusDevice.instance().get_fortius_device();
				for (int i = 0; i < 50 && !device.IsReady; i++)
					Thread.Sleep(100);

				User anna = new User();
				anna.name = "Anna";
				anna.team_name = "Club";
				anna.weight_in_kg = 62;
				anna.heart_max = 185;
				UserManager.instance().add_user(anna);
				SingleRoute hills = make_hills();
				Catalyst.instance().add_program_no_crc(hills);
				hills.save();

				int free_before = cosmos.get_free_memory();
				cosmos.add_selected_user(UserManager.instance().get_user("Anna"));
				cosmos.export_selected_users();
				cosmos.add_selected_program(hills);
				cosmos.export_selected_programs();
				Assert.True(cosmos.get_free_memory() < free_before);

				UserManager.instance().remove_user("Anna");
				Catalyst.instance().select_program("Hills");
				Catalyst.instance().remove_selected_program();
				Assert.Null(UserManager.instance().get_user("Anna"));
				Assert.Null(Catalyst.instance().get_program("Hills"));

				cosmos.read_users();
				Assert.Equal(new string[] { "Club" }, cosmos.get_team_names());
				cosmos.select_user("Club", "Anna");
				cosmos.import_selected_users();
				User back = UserManager.instance().get_user("Anna");
				Assert.Equal("Club", back.team_name);
				Assert.Equal(62, back.weight_in_kg);
				Assert.Equal(185, back.heart_max);

				cosmos.read_programs();
				cosmos.select_program("Hills");
				cosmos.add_selected_program(cosmos.get_selected_program());
				cosmos.import_selected_programs();
				SingleRoute hills_back = (SingleRoute)Catalyst.instance().get_program("Hills");
				Assert.True(File.Exists("catalyst\\programs\\Hills.pgmf"));
				Assert.Equal(2, hills_back.get_bar_count());
				Assert.Equal(600, hills_back.get_bar_length(1));
				Assert.Equal(-2.0, hills_back.get_bar_value(1), 5);

				// the Cosmos records a ride of Anna on Hills
				W.tBrarelioUSB_User anna_on_device = (W.tBrarelioUSB_User)device.get_users()[0];
				device.upload_trip(make_trip(hills_back.to_prog_struct(), anna_on_device));
				cosmos.read_opponents();
				Assert.Equal(1, cosmos.get_opponents().Count);
				cosmos.select_opponent(0);
				cosmos.import_selected_opponents();
				Assert.True(File.Exists("cosmos\\runs\\Morning.cof"));
				// on the program's next start the run belongs to the program it was ridden on
				CatalystReset.reset();
				Opponent morning = (Opponent)Assert.Single(((SingleRoute)Catalyst.instance().get_program("Hills")).get_cosmos_opponents().ToArray());
				// exported again as the export screen hands it on, with the device's whole watts
				Assert.Equal(210, morning.to_tacxusb_struct().aTripPoints[0].uiPower);
				// and sent: the trip's rider and its team record both carry the id of the rider's team
				cosmos.add_selected_opponent(morning.to_tacxusb_struct(), morning.get_user(), hills_back);
				cosmos.export_selected_opponents();
				W.tBrarelioUSB_TripHdr sent = (W.tBrarelioUSB_TripHdr)Assert.Single(device.get_trips().ToArray());
				byte club = ((W.tBrarelioUSB_Team)Assert.Single(device.get_teams().ToArray())).ucTeamId;
				Assert.Equal(club, sent.sUser.ucTeamId);
				Assert.Equal(club, sent.sTeam.ucTeamId);

				cosmos.remove_opponent(0);
				Assert.Equal(0, device.get_trips().Count);

				// a ride on a program no longer on the device brings no other program of the device along
				File.Delete("catalyst\\programs\\Hills.pgmf");
				W.tBrarelioUSB_Prog gone = hills_back.to_prog_struct();
				gone.sHdr.szProgName = "Gone";
				device.upload_trip(make_trip(gone, anna_on_device));
				cosmos.read_opponents();
				cosmos.select_opponent(0);
				cosmos.import_selected_opponents();
				Assert.False(File.Exists("catalyst\\programs\\Hills.pgmf"));
			}
			finally
			{
				TestFolders.leave_run_folder(dir);
			}
		}

		// Export -> Programs opens on the program chosen on the PC: the free rides take no row.
		[Fact]
		public void Program_export_opens_on_the_chosen_program()
		{
			MenuApp m = TestFolders.start_program();
			string dir = TestFolders.make_run_folder("catalyst\\programs", "catalyst\\runs", "cosmos\\runs");
			try
			{
				foreach (string name in new string[] { "Alpha", "Bravo", "Charlie", "Delta", "Echo" })
				{
					SingleRoute program = make_hills();
					program.set_name(name);
					Catalyst.instance().add_program_no_crc(program);
				}
				Catalyst.instance().select_program("Delta");
				m.to_screen(m.my_screenmanager.my_program_export_screen);
				Assert.Equal("Delta", Catalyst.instance().selected_program.name);
			}
			finally
			{
				m.set_screen(m.my_screenmanager.my_main_screen);
				TestFolders.leave_run_folder(dir);
			}
		}

		// The scores screens: rides of a program the export lists no row for are not offered, and
		// a row stays selected when a list shrinks under its last row.
		[Fact]
		public void Scores_screens_offer_listed_rides_and_keep_a_row_selected()
		{
			MenuApp m = TestFolders.start_program();
			string dir = TestFolders.make_run_folder("catalyst\\programs", "catalyst\\runs", "cosmos\\runs");
			try
			{
				W device = FortiusDevice.instance().get_fortius_device();
				SingleRoute intervals = new SingleRoute(TrainRoute.Type.WATT, TrainRoute.LengthType.DISTANCE);
				intervals.set_name("Intervals");
				intervals.add_bar(1000, 200);
				SingleRoute hills = make_hills();
				W.tBrarelioUSB_User anna = new W.tBrarelioUSB_User();
				anna.szUserName = "Anna";
				foreach (string name in new string[] { "Morning", "Noon", "Evening" })
				{
					W.tBrarelioUSB_TripMax trip = make_trip(hills.to_prog_struct(), anna);
					trip.sTripHdr.szTripName = name;
					device.upload_trip(trip);
					CatalystOpponent.save("cosmos\\runs\\" + name + ".cof", trip);
					trip.sTripHdr.sProg = intervals.to_prog_struct();
					CatalystOpponent.save("cosmos\\runs\\" + name + "_watt.cof", trip);
				}
				// Import -> Scores: the last of three rows goes down to the PC
				ScreenScoresSelectImport import = m.my_screenmanager.my_score_import_screen;
				m.to_screen(import);
				Table scores = (Table)TestFolders.field(typeof(ScreenScoresSelectImport), import, "my_scores_table");
				scores.set_selection(2);
				TestFolders.call(import, "on_button_down");
				Assert.Equal(1, TestFolders.field(typeof(Table), scores, "my_selected"));

				// Export -> Scores with rides only on the watt program chosen in training
				intervals.save();
				CatalystReset.reset();
				Catalyst.instance().select_program("Intervals");
				ScreenScoresSelectExport export = m.my_screenmanager.my_scores_export_screen;
				m.to_screen(export);
				Table rides = (Table)TestFolders.field(typeof(ScreenScoresSelectExport), export, "my_opponents_table");
				Assert.Equal(0, rides.get_size());
				TestFolders.call(export, "on_button_right");
				// the last of Hills' three rides goes to the Cosmos
				hills.save();
				CatalystReset.reset();
				m.to_screen(export);
				rides.set_selection(2);
				TestFolders.call(export, "on_button_right");
				Assert.Equal(1, TestFolders.field(typeof(Table), rides, "my_selected"));
			}
			finally
			{
				m.set_screen(m.my_screenmanager.my_main_screen);
				TestFolders.leave_run_folder(dir);
			}
		}

		// A program on the device: step widths of distance programs in 2 m, slope in tenths of a
		// percent; the steps are read back from the record's raw step block.
		[Fact]
		public void Program_record_holds_half_distances_and_tenths_of_slope()
		{
			W.tBrarelioUSB_Prog prog = make_hills().to_prog_struct();
			Assert.Equal("Hills", prog.sHdr.szProgName);
			Assert.Equal(W.TACXUSB_PROGTYPE.SLOPE, prog.sHdr.ucProgType);
			Assert.Equal(W.TACXUSB_PROGSTEP.DIST, prog.sHdr.ucProgStep);
			Assert.Equal(2, prog.sHdr.ucNumSteps);
			Assert.Equal(500, prog.sStep[0].uiStepWidth);
			Assert.Equal(35, prog.sStep[0].iTargetValue);
			Assert.Equal(300, prog.sStep[1].uiStepWidth);
			Assert.Equal(-20, prog.sStep[1].iTargetValue);

			SingleRoute back = new SingleRoute(prog);
			Assert.Equal(TrainRoute.Type.SLOPE, back.get_type());
			Assert.Equal(1000, back.get_bar_length(0));
			Assert.Equal(3.5, back.get_bar_value(0), 5);
			Assert.Equal(-2.0, back.get_bar_value(1), 5);

			// a slope read back from a .pgmf is a float: it goes out as the nearest tenth
			back.set_slope_at(0, (double)1.8f);
			back.set_slope_at(1, (double)-1.4f);
			prog = back.to_prog_struct();
			Assert.Equal(18, prog.sStep[0].iTargetValue);
			Assert.Equal(-14, prog.sStep[1].iTargetValue);
		}

		// On the import screens Remove asks nothing while the cursor passes a team, rider or program;
		// the program removed is that of the row chosen, with the programs of the selection not listed.
		[Fact]
		public void Import_screens_remove_the_row_chosen()
		{
			MenuApp m = TestFolders.start_program();
			string dir = TestFolders.make_run_folder("catalyst\\programs");
			try
			{
				Cosmos cosmos = Cosmos.instance();
				string[] names = { "Alpha", "Bravo", "Charlie" };
				for (int i = 0; i < 3; i++)
				{
					User rider = new User();
					rider.name = names[i];
					rider.team_name = i < 2 ? "Club" : "Other";
					cosmos.add_selected_user(rider);
					SingleRoute program = make_hills();
					program.set_name(names[i]);
					cosmos.add_selected_program(program);
				}
				cosmos.export_selected_users();
				cosmos.export_selected_programs();

				ScreenUserSelectImport users = m.my_screenmanager.my_user_import_screen;
				m.to_screen(users);
				string[] tables = { "my_user_table", "my_team_table" };	// their dialogs 1 and 2
				for (int i = 0; i < 2; i++)
				{
					TestFolders.call(users, "on_remove");
					Table table = (Table)TestFolders.field(typeof(ScreenUserSelectImport), users, tables[i]);
					table.handle_key_event(new KeyEventArgs(Keys.Down), true);
					Assert.Null(TestFolders.dialog_text(users));
					table.handle_key_event(new KeyEventArgs(Keys.Enter), true);
					Assert.Equal(Language.get_text("janeedialoog.dialoog." + (1 + i)), TestFolders.dialog_text(users));
					TestFolders.call(users, "on_remove_cancel");
				}
				// the Enter that picked the rider to remove moved nobody to the PC's side
				Assert.Empty(cosmos.get_selected_users());

				ScreenProgramSelectImport programs = m.my_screenmanager.my_program_import_screen;
				m.to_screen(programs);
				TestFolders.call(programs, "on_button_right");		// Alpha, highlighted at the start
				TestFolders.call(programs, "on_remove");
				Table list = (Table)TestFolders.field(typeof(ScreenProgramSelectImport), programs, "my_program_table");
				list.handle_key_event(new KeyEventArgs(Keys.Down), true);
				Assert.Null(TestFolders.dialog_text(programs));
				list.handle_key_event(new KeyEventArgs(Keys.Enter), true);		// Charlie, not moved across
				Assert.Single(cosmos.get_selected_programs());
				TestFolders.call(programs, "on_remove_ok");
				cosmos.read_programs();
				Assert.Equal(new string[] { "Alpha", "Bravo" }, Array.ConvertAll(cosmos.get_programs_of_type(TrainRoute.Type.SLOPE).ToArray(), p => ((SingleRoute)p).get_name()));
			}
			finally
			{
				m.set_screen(m.my_screenmanager.my_main_screen);
				TestFolders.leave_run_folder(dir);
			}
		}

		// A rider record: the fields the device keeps, heart zone bounds shared by neighbouring zones.
		[Fact]
		public void User_record_carries_the_riders_data()
		{
			User anna = new User();
			anna.name = "Anna";
			anna.birthday = new DateTime(1980, 5, 17);
			anna.weight_in_kg = 62;
			anna.length = 171;
			anna.heart_max = 185;
			anna.heart_rest = 48;
			anna.set_male(false);
			anna.set_heart_zone(2, 120);

			W.tBrarelioUSB_User record = anna.to_user_struct(3);
			Assert.Equal(3, record.ucTeamId);
			Assert.Equal(W.TACXUSB_GENDER.FEMALE, record.ucGender);
			Assert.Equal(120, record.ucHR2Hi);
			Assert.Equal(120, record.ucHR3Lo);

			User back = new User();
			back.assign(record, "Club");
			Assert.Equal("Anna", back.name);
			Assert.Equal("Club", back.team_name);
			Assert.False(back.is_male());
			Assert.Equal(new DateTime(1980, 5, 17), back.birthday);
			Assert.Equal(62, back.weight_in_kg);
			Assert.Equal(171, back.length);
			Assert.Equal(185, back.heart_max);
			Assert.Equal(48, back.heart_rest);
			Assert.Equal(120, back.get_heart_zone(2));
		}
	}
}
