using System.Xml.Serialization;

namespace Fortius.core.user
{
	/// <summary>
	/// Description of a user team.
	/// </summary>

	[XmlRoot("team")]
	public class Team
	{
		[XmlElement("readonly")]
		public bool my_is_readonly = false;

		[XmlElement("name")]
		public string my_name = "";
		
		[XmlElement("shirt")]
		public string my_shirt = "";

		public Team()
		{}

		public void set_name(string name)
		{
			my_name = name;
		}

		/// <summary>
		/// Unlike set_name, this also updates the team name on every user, so users keep pointing
		/// to this team after the change.
		/// </summary>
		public void rename(string name)
		{
			// if name has changed, it is necessary to update team references on all users
			// from "myteam" to "newteam"
			if (my_name != name)
			{
				UserManager.instance().rename_team(my_name, name);
				my_name = name;
			}
        }

		public string get_name() {return my_name;}

		public void set_shirt(string shirt)
		{
			my_shirt = shirt;
		}

		public string get_shirt() { return my_shirt; }
	}
}

namespace Fortius
{
	using Fortius.core.user;

	/// <summary>
	/// The members the screens use as properties, over the get_/set_ methods of Team.
	/// In namespace Fortius, so that every screen finds them, also where it names the class in full.
	/// </summary>
	public static class TeamProperties
	{
		extension(Team team)
		{
			public string name { get {return team.get_name();} set {team.set_name(value);} }
			public string shirt { get {return team.get_shirt();} set {team.set_shirt(value);} }
		}
	}
}
