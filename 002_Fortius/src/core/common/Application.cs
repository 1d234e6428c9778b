using System;
using System.Collections;

using System.Diagnostics;


namespace Fortius.core.common
{
	/// <summary>
	/// The Application class is the base class for the Catalyst
	/// Application and Virtual Reality application. Both use
	/// common routines. 
	/// </summary>
	public class Application
	{
		/// <summary>
		/// Is this program installed?
		/// </summary>
		protected bool   my_is_installed;

		/// <summary>
		/// The selected opponents
		/// </summary>
		private ArrayList my_selected_opponents;

		/// <summary>
		/// The speed percentages of the selected opponents
		/// </summary>
		private int[] my_percentages;

		/// <summary>
		/// Has the program virtual Opponenets?
		/// </summary>
		private bool my_has_virtual_opponents;

		/// <summary>
		/// The amount of virtual opponents that are selected
		/// </summary>
		public int my_virtual_opponents_count;

		/// <summary>
		/// Constructor of the base class of FortiusVR and Catalyst
		/// </summary>
		public Application(bool has_virtual_opponents)
		{
			// at the start nothing
			my_is_installed = false;

			my_selected_opponents = new ArrayList();
			// Speed percentages are kept in a fixed five-slot array that runs parallel to
			// my_selected_opponents by index. A sixth real opponent has no slot.
			my_percentages = new int[5];

			my_has_virtual_opponents = has_virtual_opponents;
			my_virtual_opponents_count = 0;
		}

		/// <summary>
		/// Get the selected opponents
		/// </summary>
		/// <returns>the array of selected opponents</returns>
		public ArrayList get_selected_opponents()
		{
			return my_selected_opponents;
		}

		/// <summary>
		/// Add an opponent to the selected opponents array
		/// </summary>
		/// <param name="opp">the opponent you want to add, when null a virtual opponent is added if
		/// this application has virtual opponents</param>
		public void add_selected_opponent(Opponent opp)
		{
			if (opp != null)
			{
				my_selected_opponents.Add(opp);
				// Keeps the list ordered by duration each time an opponent is added. The tracked
				// position is not needed here.
				sort_selected_opponents(0);
			}
			else
			{
				// A null opponent only counts as a virtual one. It is never stored in the list.
				if (has_virtual_opponents())
				{
					my_virtual_opponents_count++;
				}
			}
		}

		/// <summary>
		/// Remove an specific opponent at position pos
		/// </summary>
		/// <param name="pos">the position of the opponent in the selected opponents array</param>
		public void remove_selected_opponent_at(int pos)
		{
			// Positions at or past the count of real opponents are taken to mean virtual
			// opponents.
			if (pos < my_selected_opponents.Count)
			{
				my_selected_opponents.RemoveAt(pos);
				// Shifts the later percentages down one slot so they stay aligned with the
				// shortened list. Stopping at 4 keeps i + 1 inside the five slots.
				for (int i = pos; i < 4; i++)
				{
					my_percentages[i] = my_percentages[i + 1];
				}
			}
			else
			{
				if (has_virtual_opponents() && my_virtual_opponents_count > 0)
				{
					my_virtual_opponents_count--;
				}
				else
				{
					// Reached when there is neither a real opponent at pos nor a virtual one left
					// to remove.
					Trace.Assert(false);
				}
			}
		}

		/// <summary>
		/// Get the percentage of opponent number i
		/// </summary>
		/// <param name="i">the position of the opponent in the selected opponents array</param>
		/// <returns>the speed percentage of the speicifed opponent</returns>
		public int get_opponent_percentage(int i)
		{
			return my_percentages[i];
		}

		/// <summary>
		/// Set the percentage of opponent number pos
		/// </summary>
		/// <param name="pos">the position of the opponent in the selected opponents array</param>
		/// <param name="val">the speed percentage of this opponent</param>
		/// <returns>the new position of this opponent after sorting</returns>
		public int set_opponent_percentage(int pos, int val)
		{
			my_percentages[pos] = val;
			// Changing a speed changes the durations, so the list is re-sorted and the caller gets
			// the new index of this opponent.
			return sort_selected_opponents(pos);
		}

		/// <summary>
		/// Sort selected oppenents, so that fastest succeeding the slowest and
		/// the speed percentages are adjusted accordingly.
		/// When track_pos is not -1, calculate what the new position is and
		/// return that.
		/// </summary>
		/// <returns>new position of track_pos or 0</returns>
		protected int sort_selected_opponents(int track_pos)
		{
			int result = 0;
			ArrayList sorted_opponents = new ArrayList();
			int[] new_percentages      = new int[5];
			int j = 0;

			// This is a selection sort. Each pass moves the opponent with the shortest duration at
			// its own speed into sorted_opponents, so the fastest ends up first.
			while (my_selected_opponents.Count > 0)
			{
				int highest = 9999999;
				int highestp = 0;

				int n = 0;
				foreach (Opponent opp in my_selected_opponents)
				{
					if (opp.get_duration(my_percentages[n]) < highest) 
					{
						highest = opp.get_duration(my_percentages[n]);
						highestp = n;
					}
					n++;
				}
				new_percentages[j] = my_percentages[highestp];

				// Check if track_pos is highestp
				if (track_pos == highestp)
				{
					result = sorted_opponents.Count;
					track_pos = -1;
				}
				// Each removal before the tracked opponent moves it up one place, so track_pos
				// keeps pointing at it in the remaining list.
				if (highestp < track_pos)
				{
					track_pos--;
				}

				sorted_opponents.Add(my_selected_opponents[highestp]);
				// Removing through remove_selected_opponent_at also shifts my_percentages, so
				// index n keeps matching the shrinking list on the next pass.
				remove_selected_opponent_at(highestp);

				j++;
			}

			my_selected_opponents = sorted_opponents;
			my_percentages = new_percentages;

			return result;
		}

		/// <summary>
		/// clears the selected opponents array and the speed settings
		/// </summary>
		public void clear_selected_opponents()
		{
			my_selected_opponents = new ArrayList();
			my_percentages = new int[5];
		}

		/// <summary>
		/// Write all stored opponents into the registry with
		/// their speed. 
		/// </summary>
		/// <param name="reg_name">the name of the registry group to work with</param>
		public void write_opponents_to_registry(string reg_name)
		{
			RegSettings my_reg_set = new RegSettings(reg_name);
			// The count includes virtual opponents, which follow the real ones as empty entries.
			my_reg_set.Save("oppocount", get_selected_opponents().Count + my_virtual_opponents_count);
			int j = 0;
			foreach (Opponent opp in get_selected_opponents())
			{
				my_reg_set.Save("oppo" + j.ToString(), opp.get_filename());
				my_reg_set.Save("oppo" + j.ToString() + "speed", get_opponent_percentage(j));
				j++;
			}

			for (int i = 0; i < Fortius.core.vr.VirtualReality.instance().my_virtual_opponents_count; i++)
			{
				// A virtual opponent is stored as an empty file name with speed 0.
				my_reg_set.Save("oppo" + j.ToString(), "");
				my_reg_set.Save("oppo" + j.ToString() + "speed", 0);
				j++;
			}	
		}

		/// <summary>
		/// Is the application installed?
		/// </summary>
		/// <returns>application is installed</returns>
		public bool is_installed()
		{
			return my_is_installed;
		}

		/// <summary>
		/// Does the program have virtual opponents?
		/// </summary>
		/// <returns>true if the program has</returns>
		public bool has_virtual_opponents()
		{
			return my_has_virtual_opponents;
		}

		/// <summary>
		/// selected_opponent + opp adds an opponent, selected_opponent_at -= pos removes the one
		/// at pos: the operators below make the change, so setting the application back is a no-op.
		/// </summary>
		public Application selected_opponent { get {return this;} set {} }
		public Application selected_opponent_at { get {return this;} set {} }
		public static Application operator +(Application app, Opponent opp) { app.add_selected_opponent(opp); return app; }
		public static Application operator -(Application app, int pos) { app.remove_selected_opponent_at(pos); return app; }
	}
}

namespace Fortius
{
	using System.Collections;
	using Fortius.core.common;

	/// <summary>
	/// The members the screens use as properties, over the get_ methods of Application.
	/// In namespace Fortius, so that every screen finds them, also where it names the class in full.
	/// </summary>
	public static class ApplicationProperties
	{
		extension(Application application)
		{
			public ArrayList selected_opponents { get {return application.get_selected_opponents();} }
		}
	}
}
