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
