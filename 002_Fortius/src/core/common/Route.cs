using Fortius.core.user;
using System.Collections;

namespace Fortius.core.common
{
	/// <summary>
	/// Base class of the Routes catalyst uses. Containing virtual methodes
	/// for adding and getting opponents and some base data.
	/// </summary>
	public abstract class Route
	{
		/// <summary>
		/// Name of the route
		/// </summary>
		protected string my_name = "";
		
		/// <summary>
		/// checksum used to check for identical programs, which will be the same
		/// Not guaranteed but shouldn't be a problem...
		/// </summary>
		protected uint my_crc_check = 0;

		/// <summary>
		/// Store the opponents
		/// </summary>
		protected ArrayList my_opponents = new ArrayList();

		/// <summary>
		/// constructor of route class
		/// </summary>
		public Route()
		{
		}
		
		// Methodes
		/// <summary>
		/// Get the name of the route
		/// </summary>
		/// <returns>the name of the route</returns>
		public virtual string get_name()
		{
			return my_name;
		}

		/// <summary>
		/// set the name of the route
		/// </summary>
		/// <param name="name">the new name</param>
		public virtual void set_name(string name)
		{
			my_name = name;
		}

		/// <summary>
		/// Clear opponent
		/// </summary>
		public void clear_opponents()
		{
			my_opponents = new ArrayList();
		}

		/// <summary>
		/// Add an opponent to this route, sorted from fastest to slowest,
		/// when the opponent rode this route.
		/// </summary>
		/// <param name="opp">the opponent to add</param>
		/// <returns>true when the opponent was inserted before a slower one</returns>
		public virtual bool add_opponent(Opponent opp)
		{
			if (opp == null)
			{
				return false;
			}
			bool added = false;
			// Only opponents whose route has the same checksum are kept. Others are ignored and
			// false is returned.
			if (this.equals(opp.get_route()))
			{
				// Fastest, slowest
				for (int i = 0; i < my_opponents.Count; i++)
				{
					Opponent my_op = (Opponent) my_opponents[i];
					// Keeps ascending duration at speed 0. An opponent tied with an existing one
					// is placed after it, and added stays false when it goes last.
					if (!added && (opp.get_duration(0) < my_op.get_duration(0)))
					{
						my_opponents.Insert(i, opp);
						added = true;
					}
				}
				if (!added)
				{
					my_opponents.Add(opp);
				}
			}
			return added;
		}

		/// <summary>
		/// returns the opponents.
		/// </summary>
		/// <returns></returns>
		public ArrayList get_opponents()
		{
			return my_opponents;
		}

		/// <summary>
		/// Remove all opponents of this user.
		/// </summary>
		/// <param name="user">the user whom opponents should be deleted</param>
		public void remove_opponents_of_user(User user)
		{
			// A new list is built instead of removing inside the foreach, because modifying an
			// ArrayList while enumerating it throws.
			ArrayList temp_opp = new ArrayList();
			foreach(Opponent opp in my_opponents)
			{
				if (opp.get_user().equals(user))
				{
					// Removed opponents clean up after themselves before they are dropped.
					opp.harakiri();
				}
				else
				{
					temp_opp.Add(opp);
				}
			}
			my_opponents = temp_opp;
		}

		/// <summary>
		/// Set the checksum for this route
		/// </summary>
		/// <param name="checksum">the checksum</param>
		public void set_crc_check(uint checksum)
		{
			my_crc_check = checksum;
		}

		/// <summary>
		/// get the crc checksum
		/// </summary>
		/// <returns>the checksum value</returns>
		public uint get_crc_check()
		{
			return my_crc_check;
		}

		/// <summary>
		/// Does the checksum match this route?
		/// </summary>
		/// <param name="checksum">the value to check against</param>
		/// <returns>true or false</returns>
		public bool crc_matches(uint checksum)
		{
			return my_crc_check == checksum;
		}

		/// <summary>
		/// Check if this route is equal to the other route provided.
		/// We look simply at the crc value.
		/// </summary>
		/// <param name="route">the route to check</param>
		/// <returns>is this route equal to route</returns>
		public virtual bool equals(Route route)
		{
			// Equality uses the checksum only. Two routes that both still have the default 0
			// compare equal.
			return (route != null && my_crc_check == route.my_crc_check);
		}
	}
}

namespace Fortius
{
	using System.Collections;
	using Fortius.core.common;

	/// <summary>
	/// The members the screens use as properties, over the get_/set_ methods of Route.
	/// In namespace Fortius, so that every screen finds them, also where it names the class in full.
	/// </summary>
	public static class RouteProperties
	{
		extension(Route route)
		{
			public string name { get {return route.get_name();} set {route.set_name(value);} }
			public ArrayList opponents { get {return route.get_opponents();} }
		}
	}
}
