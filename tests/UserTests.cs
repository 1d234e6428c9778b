using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;

using Fortius.core;
using Fortius.core.user;
using Fortius.screen.user;
using ralsavik.gui;

namespace Fortius.Tests
{
	[Collection("current folder")]
	public class UserTests
	{
		private static User make_user(string name)
		{
			User user = new User();
			user.name = name;
			user.team_name = "Club";
			user.email = name.ToLower() + "@example.org";
			user.country = "Netherlands";
			user.notes = "Likes hills";
			user.male = false;
			user.birthday = new DateTime(1980, 5, 17);
			user.weight_in_kg = 62.5;
			user.length = 171;
			user.heart_max = 185;
			user.heart_rest = 48;
			user.heart_omslag = 168;
			return user;
		}

		private static UserManager next_start()
		{
			UserManagerReset.reset();
			return UserManager.instance();
		}

		[Fact]
		public void Rider_is_saved_chosen_read_back_and_removed()
		{
			string dir = TestFolders.make_run_folder();
			try
			{
				// the files UserManager reads at its start, under the names the program gives them;
				// Anna is on the read-only list
				using (TextWriter w = new StreamWriter("fortius\\users\\teams.xml"))
					new XmlSerializer(typeof(ArrayList), new Type[] { typeof(Team) }).Serialize(w, new ArrayList());
				using (TextWriter w = new StreamWriter("fortius\\users\\read_only.xml"))
					new XmlSerializer(typeof(ArrayList), new Type[] { typeof(string) }).Serialize(w, new ArrayList(new string[] { "Anna" }));

				// as the team screen and the ID card store them
				UserManager manager = next_start();
				Team team = new Team();
				team.name = "Club";
				team.shirt = "Red";
				manager.add_team(team);
				manager.add_user(make_user("Zoe"));
				manager.set_current_user(manager.get_user("Zoe"));
				// Anna sorts before Zoe: the chosen rider stays chosen
				manager.add_user(make_user("Anna"));
				Assert.Equal("Zoe", manager.current_user.name);
				manager.add_user(make_user(""));
				Assert.True(File.Exists("fortius\\users\\Zoe.usrf"));
				Assert.False(File.Exists("fortius\\users\\.usrf"));

				// the next start
				manager = next_start();
				Assert.Equal("Zoe", manager.current_user.name);
				Assert.Equal("Red", manager.current_user.team.shirt);
				User loaded = manager.get_user("Anna");
				Assert.True(loaded.my_is_readonly);
				Assert.Equal("Club", loaded.team_name);
				Assert.Equal("anna@example.org", loaded.email);
				Assert.Equal("Netherlands", loaded.country);
				Assert.Equal("Likes hills", loaded.notes);
				Assert.False(loaded.male);
				Assert.Equal(new DateTime(1980, 5, 17), loaded.birthday);
				Assert.Equal(62.5, loaded.weight_in_kg);
				Assert.Equal(171, loaded.length);
				Assert.Equal(185, loaded.heart_max);
				Assert.Equal(48, loaded.heart_rest);
				Assert.Equal(168, loaded.heart_omslag);

				// removing another rider or another team keeps the current rider, also at the next start
				manager.add_user(make_user("Bob"));
				User abe = make_user("Abe");
				abe.team_name = "Velo";
				manager.add_user(abe);
				manager.remove_user("Bob");
				Assert.Equal("Zoe", manager.current_user.name);
				manager.remove_team_at(manager.teams.IndexOf(manager.get_team("Velo")));
				Assert.Equal("Zoe", manager.current_user.name);
				manager = next_start();
				Assert.Equal("Zoe", manager.current_user.name);

				// a read-only rider stays; the other goes with his files
				manager.remove_user("Anna");
				manager.remove_user("Zoe");
				Assert.True(File.Exists("fortius\\users\\Anna.usrf"));
				Assert.False(File.Exists("fortius\\users\\Zoe.usrf"));
				Assert.False(File.Exists("fortius\\users\\Zoe.usrf.xtr"));
				manager = next_start();
				Assert.Null(manager.get_user("Zoe"));
				Assert.Equal("Anna", manager.current_user.name);
			}
			finally
			{
				TestFolders.leave_run_folder(dir);
			}
		}

		// The ID card refuses a new rider under the name of another rider with the dialog
		// of a taken team name, and that rider's file stays as it was.
		[Fact]
		public void Taken_rider_name_is_refused()
		{
			MenuApp m = TestFolders.start_program();
			string dir = TestFolders.make_run_folder();
			byte[] rider = File.ReadAllBytes("fortius\\users\\Rider.usrf");
			ScreenIdCard card = m.my_screenmanager.my_id_card;
			ScreenIdCard.my_user = new User();
			ScreenIdCard.my_user.team_name = "Team";
			ScreenIdCard.my_user.heart_max = 190;
			ScreenIdCard.my_user.heart_omslag = 175;
			ScreenIdCard.my_user.set_heart_zone(2, 140);
			ScreenIdCard.my_action = ScreenIdCard.Action.NEW;
			try
			{
				m.to_screen(card);
				// leaving the heart fields unedited keeps the turning point and zones set by hand
				((EditButton)TestFolders.field(typeof(ScreenIdCard), card, "my_max_hf")).handle_key_event(new KeyEventArgs(Keys.Down), true);
				((EditButton)TestFolders.field(typeof(ScreenIdCard), card, "my_turningpoint")).handle_key_event(new KeyEventArgs(Keys.Down), true);
				Assert.Equal(175, ScreenIdCard.my_user.heart_omslag);
				Assert.Equal(140, ScreenIdCard.my_user.get_heart_zone(2));
				((EditButton)TestFolders.field(typeof(ScreenIdCard), card, "my_name")).set_value("Rider");
				TestFolders.call(card, "on_save_ok");
				Assert.Equal("\"Rider\" " + Language.get_text("trainingsprogrammanieuw.dialoog.1"), TestFolders.dialog_text(card));
				Assert.Equal(rider, File.ReadAllBytes("fortius\\users\\Rider.usrf"));
			}
			finally
			{
				ScreenIdCard.my_action = ScreenIdCard.Action.VIEW;
				m.set_screen(m.my_screenmanager.my_main_screen);
				TestFolders.leave_run_folder(dir);
			}
		}

		// With Remove armed on the riders' options, moving through the teams asks nothing; the
		// team chosen is the one asked about.
		[Fact]
		public void Remove_asks_about_the_team_chosen_not_passed()
		{
			MenuApp m = TestFolders.start_program();
			string dir = TestFolders.make_run_folder();
			ScreenUserOptions options = m.my_screenmanager.my_user_options;
			try
			{
				Team club = new Team();
				club.name = "Club";
				UserManager.instance().add_team(club);
				User ada = new User();
				ada.name = "Ada";
				ada.team_name = "Velo";
				UserManager.instance().add_user(ada);
				User bea = new User();
				bea.name = "Bea";
				bea.team_name = "Velo";
				UserManager.instance().add_user(bea);
				ScreenUserOptions.my_selected = null;
				m.to_screen(options);
				Table teams = (Table)TestFolders.field(typeof(ScreenUserOptions), options, "my_teams");
				Table users = (Table)TestFolders.field(typeof(ScreenUserOptions), options, "my_users");
				// Velo's second rider, then Team with one rider: Down leaves the riders list
				teams.handle_key_event(new KeyEventArgs(Keys.Down), true);
				users.handle_key_event(new KeyEventArgs(Keys.Down), true);
				teams.handle_key_event(new KeyEventArgs(Keys.Up), true);
				Assert.Equal(Component.KeyEvent.TO_NEXT, users.handle_key_event(new KeyEventArgs(Keys.Down), true));
				// Club has no riders: Change and Remove on the empty riders list do nothing
				teams.handle_key_event(new KeyEventArgs(Keys.Up), true);
				TestFolders.call(options, "on_change");
				users.handle_key_event(new KeyEventArgs(Keys.Enter), true);
				TestFolders.call(options, "on_remove");
				users.handle_key_event(new KeyEventArgs(Keys.Enter), true);
				Assert.Null(TestFolders.dialog_text(options));
				TestFolders.call(options, "on_remove");
				teams.handle_key_event(new KeyEventArgs(Keys.Down), true);
				teams.handle_key_event(new KeyEventArgs(Keys.Up), true);
				Assert.Null(TestFolders.dialog_text(options));
				teams.handle_key_event(new KeyEventArgs(Keys.Enter), true);
				Assert.Equal(Language.get_text("janeedialoog.dialoog.2"), TestFolders.dialog_text(options));
			}
			finally
			{
				m.set_screen(m.my_screenmanager.my_main_screen);
				TestFolders.leave_run_folder(dir);
			}
		}

		[Fact]
		public void Heart_rates_follow_age_and_turnover()
		{
			User user = new User();
			user.birthday = DateTime.Today.AddYears(-40).AddDays(-1);
			user.calc_heart_max();
			user.calc_heart_turn();
			user.calc_heart_zones();
			Assert.Equal(180, user.heart_max);
			Assert.Equal(163, user.heart_omslag);
			Assert.Equal(163 * 65 / 100, user.get_heart_zone(1));
			Assert.Equal(163 * 95 / 100, user.get_heart_zone(5));

			user.male = false;
			user.calc_heart_max();
			Assert.Equal(190, user.heart_max);

			// values set by hand take the other percentages; zone 1 stays on the default turnover
			user.heart_max = 180;
			user.heart_omslag = 170;
			user.calc_heart_zones();
			Assert.Equal(163 * 73 / 100, user.get_heart_zone(1));
			Assert.Equal(170 * 86 / 100, user.get_heart_zone(2));

			user.heart_max = 300;
			Assert.Equal(230, user.heart_max);
			user.heart_rest = 10;
			Assert.Equal(30, user.heart_rust);
		}

		[Fact]
		public void Length_and_weight_are_converted()
		{
			User user = new User();
			user.set_length(5, 10);
			Assert.Equal(178, user.length);
			user.length = 180;
			Assert.Equal(5, user.length_in_feet);
			Assert.Equal(10, user.length_in_inches);
			user.length = 250;
			Assert.Equal(230, user.length);

			SysteemOpties options = CoreSettings.instance().my_system_options;
			bool was_in_lbs = options.my_is_in_lbs;
			try
			{
				options.my_is_in_lbs = true;
				user.weight_in_kg = 75;
				Assert.Equal(165.3, user.weight, 1);
				user.weight = 300;
				Assert.Equal(120, user.weight_in_kg);
				options.my_is_in_lbs = false;
				user.weight = 20;
				Assert.Equal(40, user.weight);
			}
			finally
			{
				options.my_is_in_lbs = was_in_lbs;
			}
		}
	}
}
