using System;
using System.Xml.Serialization;
using System.IO;
using System.Collections;
using System.Diagnostics;
using Fortius.core.catalyst;
using Fortius.core.rlv;
using Fortius.core.vr;

namespace Fortius.core.user
{
	/// <summary>
	/// Summary description for UserManager.
	/// </summary>
	public class UserManager
	{
		/// <summary>
		/// Lazily created on first call and never reset, so every caller shares the same user and
		/// team lists.
		/// </summary>
		protected static UserManager the_singleton = null;

		/// <summary>
		/// Only 1 instance exists
		/// </summary>
		public static UserManager instance()
		{
			if (the_singleton == null)
			{
				the_singleton = new UserManager();
			}
			return the_singleton;
		}

		/// <summary>
		/// Default ctor
		/// </summary>
		protected UserManager()
		{
			// The team file and the read-only name list must both be readable here, or
			// construction throws and instance() leaves the singleton null.
			my_current_user_index = 0;
			my_users = new ArrayList();
			my_teams = new ArrayList();
			load_teams();

			System.Type type=typeof(ArrayList);

			XmlSerializer serializer_readonly = new XmlSerializer(type, new System.Type[] { Type.GetType("System.String") } );
			TextReader reader_readonly = new StreamReader("fortius\\users\\read_only.xml");
			my_read_only_usernames = (ArrayList)serializer_readonly.Deserialize(reader_readonly);
			reader_readonly.Close();


			// load users
			DirectoryInfo dir_info = new DirectoryInfo("fortius\\users");
			// Users from files are appended in directory order and then sorted as add_user sorts
			// them, since the saved current user index counts in that order.
			System.IO.FileInfo[] usrf_files = dir_info.GetFiles("*.usrf");
			foreach (FileInfo file_info in usrf_files)
			{
				// One unreadable user file is only traced and skipped, so the other users still
				// load.
				try
				{
					User user = User.from_usrf_file("fortius\\users\\" + file_info.Name);
					if (user != null)
					{
						if (my_read_only_usernames.Contains(user.get_name()))
						{
							user.my_is_readonly = true;
						}
						my_users.Add(user);

						// A user whose team is not listed gets a default team created and written
						// out at once, so teams.xml stays a superset of the users' team names.
						Team t = get_team(user.get_team_name());
						if (t == null)
						{
							t = new Team();
							t.set_name(user.get_team_name());
							t.set_shirt("Brarelio");
							my_teams.Add(t);
							save_teams();
						}
					}
				}
				catch(Exception e)
				{
					Trace.WriteLine(e);
					Trace.Flush();
				}

			}
			sort_users();
			// The saved registry value is an index into my_users, sorted by name, so it picks the
			// same rider again while the same user files are there.
			my_current_user_index = 0;
			{
				RegSettings reg_settings = new RegSettings("GlobalSettings");
				reg_settings.Load("current_user", ref my_current_user_index);
				// Out of range falls back to 0; with no users at all get_current_user will still
				// fail.
				validate_current_user();
			}
		}

		/// <summary>
		/// Adds an user. When it exists, it's overwritten
		/// </summary>
		public void add_user(User new_user)
		{
			// An empty name would produce a file called ".usrf", so it is ignored.
			if (new_user.get_name() == "")
			{
				return;
			}

			if (get_user(new_user.get_name()) == null)
			{
				object l_current = my_current_user_index < my_users.Count ? my_users[my_current_user_index] : new_user;
				my_users.Add(new_user);
				if (get_team(new_user.get_team_name()) == null)
				{
					Team new_team = new Team();
					new_team.set_name(new_user.get_team_name());
					new_team.set_shirt("Brarelio");
					my_teams.Add(new_team);
					save_teams();
				}
				// Sorting changes positions, so the current user is chosen again by name.
				sort_users();
				set_current_user((User)l_current);
			}
			else
			{
				// For an existing name, the stored object takes over the new values, so references
				// already held to it stay valid.
				get_user(new_user.get_name()).assign(new_user);
			}
			save_user(new_user);
		}

		/// <summary>
		/// Sort the users in alphabetical order
		/// </summary>
		protected void sort_users()
		{
			// Selection sort on the lower-cased name, O(n²); among equal names the earlier one is
			// kept first.
			ArrayList new_users = new ArrayList();
			while(my_users.Count > 0)
			{
				User min = (User)my_users[0];
				foreach(User user in my_users)
				{
					if (user.get_name().ToLower().CompareTo(min.get_name().ToLower()) < 0)
					{
						min = user;
					}
				}
				new_users.Add(min);
				my_users.Remove(min);
			}
			my_users = new_users;
		}

		/// <summary>
		/// Returns the user with given name
		/// </summary>
		public User get_user(string name)
		{
			foreach (User user in my_users)
			{
				if (user.get_name() == name)
				{
					return user;
				}
			}
			return null;
		}


		/// <summary>
		/// Returns the user at a particular position in a particular team
		/// </summary>
		public User get_user_at(string team, int at)
		{
			// at counts only users of the given team, in list order; for example at 1 is the
			// second member of that team.
			int now_at = 0;
			for (int user=0; user < my_users.Count; user++)
			{
				User u = (User)my_users[user];
				if (u.get_team_name() == team)
				{
					if (now_at == at)
					{
						return (User)my_users[user];
					}
					now_at++;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the users of a particular team
		/// </summary>
		public ArrayList get_users_of_team(string team)
		{
			ArrayList users = new ArrayList();
			foreach (User user in my_users)
			{
				if (user.get_team_name() == team)
				{
					users.Add(user);
				}
			}
			return users;
		}

		/// <summary>
		/// Rename a user
		/// </summary>
		public void rename_user(string old_name, string new_name)
		{
			// Only the old files (.usrf and .usrf.xtr) are deleted; nothing is written under the
			// new name here, so the caller has to save the user afterwards.
			User user = get_user(old_name);
			if (user != null)
			{
				user.set_name(new_name);
			}
			
			if (File.Exists("fortius\\users\\" + old_name + ".usrf"))
			{
				File.Delete("fortius\\users\\" + old_name + ".usrf");
			}
			File.Delete("fortius\\users\\" + old_name + ".usrf.xtr");
		}

		/// <summary>
		/// Non-recursive removal of a user. Assumes that he has no opponents
		/// </summary>
		protected void remove_user_only(string username)
		{
			// Returning right after Remove matters, because going on with foreach over a changed
			// ArrayList would throw.
			foreach (User user in my_users)
			{
				if (user.get_name() == username)
				{
					File.Delete("fortius\\users\\" + user.get_name() + ".usrf");
					File.Delete("fortius\\users\\" + user.get_name() + ".usrf.xtr");
					User current = get_current_user();
					my_users.Remove(user);
					// The current user stays current; when he is the one removed, the first user is.
					my_current_user_index = my_users.IndexOf(current);
					save_current_user();
					return;
				}
			}
		}

		/// <summary>
		/// recursive removal of a user, including his opponents
		/// </summary>
		public void remove_user(string username)
		{
			foreach (User user in my_users)
			{
				if (user.get_name() == username)
				{
					// Read-only users are kept, and so are their opponents.
					if (!user.my_is_readonly)
					{
						// Opponents are removed from all three course kinds before the user, since
						// they refer to that user.
						Catalyst.instance().remove_opponents_of_user(user);
						RealLifeVideo.instance().remove_opponents_of_user(user);
						VirtualReality.instance().remove_opponents_of_user(user);
						remove_user_only(user.get_name());
					}
					return;
				}
			}
		}

		/// <summary>
		/// Returns the user indicated by the last call to set_current_user
		/// </summary>
		public User get_current_user()
		{
			return (User)my_users[my_current_user_index];
		}

		/// <summary>
		/// Update the current user (to load the last with get_current_user)
		/// </summary>
		public void set_current_user(User user)
		{
			int user_i = 0;
			foreach (User u in my_users)
			{
				// Both name and team have to match; with no match the current index stays
				// unchanged and nothing is saved.
				if (user.get_name() == u.get_name() && user.get_team() == u.get_team())
				{
					my_current_user_index = user_i;
					save_current_user();
					return;
				}
				user_i++;
			}
		}

		/// <summary>
		/// Makes the user at a particular position in a particular team the current user, used by the systray icon
		/// </summary>
		public void set_current_user(string team, int at)
		{
			int now_at = 0;
			for (int user=0; user < my_users.Count; user++)
			{
				User u = (User)my_users[user];
				if (u.get_team_name() == team)
				{
					if (now_at == at)
					{
						my_current_user_index = user;
						save_current_user();
						return;
					}
					now_at++;
				}
			}
		}

		/// <summary>
		/// Make sure my_current_user_index points to an existing user
		/// </summary>
		protected void validate_current_user()
		{
			if (my_current_user_index  < 0|| my_current_user_index >= my_users.Count)
			{
				my_current_user_index = 0;
			}
		}

		/// <summary>
		/// Saves the current user to the registry, so that we can start it up again
		/// </summary>
		protected void save_current_user()
		{
			// Clamped before saving, so the registry never keeps an index that is out of range for
			// the list at this moment.
			validate_current_user();

			RegSettings reg_settings = new RegSettings("GlobalSettings");
			reg_settings.Save("current_user", my_current_user_index);
		}

		/// <summary>
		/// Returns the teams
		/// </summary>
		public ArrayList get_teams()
		{
			return my_teams;
		}

		/// <summary>
		/// Returns the team indicated by the name
		/// </summary>
		public Team get_team(string name)
		{
			foreach (Team team in my_teams)
			{
				if (team.get_name() == name)
				{
					return team;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the team at a particular index
		/// </summary>
		public Team get_team_at(int i)
		{
			return (Team)my_teams[i];
		}

		/// <summary>
		/// Adds a team
		/// </summary>
		public void add_team(Team team)
		{
			if (team.get_name() == "")
			{
				return;
			}

			// A team that already exists is only saved again; the passed object does not replace
			// the stored one.
			if (get_team(team.get_name()) == null)
			{
				my_teams.Add(team);
				sort_teams();
				save_teams();
			}
			else
			{
				save_teams();
			}
		}

		/// <summary>
		/// Sort the teams alphabetically
		/// </summary>
		protected void sort_teams()
		{
			ArrayList new_teams = new ArrayList();
			while(my_teams.Count > 0)
			{
				Team min = (Team)my_teams[0];
				foreach (Team team in my_teams)
				{
					if (team.get_name().ToLower().CompareTo(min.get_name().ToLower()) < 0)
					{
						min = team;
					}
				}
				new_teams.Add(min);
				my_teams.Remove(min);
			}
			my_teams = new_teams;
		}

		/// <summary>
		/// Updates the name of a team
		/// </summary>
		public void rename_team(string old_name, string new_name)
		{
			// Only the users are moved to the new name; the Team object itself is not renamed
			// here.
			foreach (User user in my_users)
			{
				if (user.get_team_name() == old_name)
				{
					user.set_team_name(new_name);
					save_user(user);
				}
			}
			sort_teams();
			save_teams();
		}

		/// <summary>
		/// Removes the team indicated
		/// </summary>
		public void remove_team_at(int at)
		{
			Team team = (Team)my_teams[at];
			if (team.my_is_readonly)
			{
				return;
			}
			my_teams.RemoveAt(at);

			// remove all users of this team, making sure that they won't have an opponents file saved
			// make sure that we update the current user, or set it back to 0 if the user is removed

			int i=0;
			// remove_user_only keeps the current user index on its user. For example, with users
			// A,B,C, current 2 and B removed, current becomes 1.
			while(i < my_users.Count)
			{
				User u = (User)my_users[i];
				if (u.get_team_name() == team.get_name())
				{
					// remove_user takes the user out of my_users, so i is not advanced; a
					// read-only user is not removed, and then the same i is checked again without
					// end.
					remove_user(u.get_name());
				}
				else
				{
					i++;
				}
			}
			validate_current_user();
			save_teams();
		}

		/// <summary>
		/// Saves a user to file
		/// </summary>
		public void save_user(User user)
		{
			user.save("fortius\\users\\" + user.get_name() + ".usrf");
		}

		/// <summary>
		/// Save the teams to xml file
		/// </summary>
		public void save_teams()
		{
			// Team is given as an extra type so the ArrayList elements serialize as Team and not
			// as object.
			XmlSerializer serializer_teams = new XmlSerializer(typeof(ArrayList), new System.Type[] { typeof(Team) } );
			TextWriter writer_teams = new StreamWriter("fortius\\users\\teams.xml");
			serializer_teams.Serialize(writer_teams, my_teams);
			writer_teams.Close();
		}

		/// <summary>
		/// Load the teams from xml file
		/// </summary>
		public void load_teams()
		{
			XmlSerializer serializer_teams = new XmlSerializer(typeof(ArrayList), new System.Type[] { typeof(Team) } );
			TextReader reader_teams = new StreamReader("fortius\\users\\teams.xml");
			my_teams = (ArrayList)serializer_teams.Deserialize(reader_teams);
			reader_teams.Close();
		}
		protected ArrayList my_users;
		protected ArrayList my_teams;
		protected ArrayList my_read_only_usernames;
		protected int my_current_user_index;
	}
}

namespace Fortius
{
	using System.Collections;
	using Fortius.core.user;

	/// <summary>
	/// The members the screens use as properties, over the get_ methods of UserManager.
	/// In namespace Fortius, so that every screen finds them, also where it names the class in full.
	/// </summary>
	public static class UserManagerProperties
	{
		extension(UserManager manager)
		{
			public User current_user { get {return manager.get_current_user();} }
			public ArrayList teams { get {return manager.get_teams();} }
		}
	}
}
