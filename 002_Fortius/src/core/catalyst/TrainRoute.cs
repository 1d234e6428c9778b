using System;
using Fortius.core.common;
using Fortius.core.user;

namespace Fortius.core.catalyst
{
	/// <summary>
	/// Base class of routes and programs.
	/// </summary>
	public abstract class TrainRoute : Route, IComparable
	{
		/// <summary>
		/// Enumeration implementing the different types
		/// </summary>
		public enum Type
		{
			/// <summary>
			/// The numeric values matter: load_all casts the loop counters 0 to 2 and 0 to 1 to
			/// these enums.
			/// </summary>
			SLOPE,				// 0
			WATT,				// 1
			HEARTBEAT,			// 2
			// names the screens use for the same values
			friendly = SLOPE, race = WATT, bhm = HEARTBEAT, RPM = HEARTBEAT,
			NORMAL = SLOPE, REALROUTE = SLOPE, TEST = SLOPE
		} // Type

		/// <summary>
		/// type of program, slope, watt or heartbeat
		/// </summary>
		public Type my_type;

		/// <summary>
		/// type of program or route, time or distance
		/// </summary>
		public enum LengthType
		{
			DISTANCE,			// 0 Zero based...
			TIME,				// 1
			distance = DISTANCE, time = TIME, AFSTAND = DISTANCE
		} // LengthType

		/// <summary>
		/// Enumerated value set type, distance or time
		/// </summary>
		public LengthType my_length_type;

		/// <summary>
		/// Constructor of TrainRoute
		/// </summary>
		public TrainRoute()
		{
		}

		/// <summary>
		/// get the type of this prgoram/route
		/// </summary>
		/// <returns></returns>
		public Type get_type()
		{
			return my_type;
		}

		/// <summary>
		/// get the length type of this prgoram/route
		/// </summary>
		/// <returns></returns>
		public LengthType get_length_type()
		{
			return my_length_type;
		}

		public abstract void write_to_registry();

		/// <summary>
		/// suicide method, called as the program or route is removed
		/// </summary>
		public abstract void harakiri();

		/// <summary>
		/// Compare this program to another program, this is done based on name only
		/// </summary>
		/// <param name="obj">the object to compare to</param>
		/// <returns>-1 , 0 or 1 when lower 'equal' or greater</returns>
		public int CompareTo(Object obj)
		{
			TrainRoute comp = (TrainRoute) obj;
			// Ordering by name is what my_routes.Sort uses. A non-TrainRoute argument throws on
			// the cast.
			return get_name().CompareTo(comp.get_name());
		}
	}

	/// <summary>
	/// Class that represents a free program. There is basically no
	/// data involved, just that a certain type / length type
	/// route is chosen.
	/// </summary>
	public class FreeProgram : TrainRoute
	{
		/// <summary>
		/// constructor is very simple
		/// </summary>
		/// <param name="type">the type of the program (Slope, Watt, Heartbeat)</param>
		/// <param name="lenght_type">the type of the program (distance, time)</param>
		public FreeProgram(TrainRoute.Type type, TrainRoute.LengthType lenght_type)
		{
			my_type        = type;
			my_length_type = lenght_type;
		}

		/// <summary>
		/// override because a free program can't have opponents
		/// </summary>
		/// <param name="opp">the opponent not to use</param>
		/// <returns></returns>
		public override bool add_opponent(Fortius.core.common.Opponent opp)
		{
			// Free programs never get opponents, so load_opponents leaves them empty.
			return false;
		}

		/// <summary>
		/// Write the type of the free program (slope, watt or hb) and
		/// the time / distance setting
		/// </summary>
		public override void write_to_registry()
		{	
			RegSettings my_reg_set = new RegSettings("Catalyst");
			{
				// An empty currentprog marks that a free program was started.
				my_reg_set.Save("currentprog", "");
			}
			// The type and length written come from the active program, not from this instance.
			switch (Catalyst.instance().get_active_program().get_type())
			{
				case TrainRoute.Type.WATT:
					// The registry codes are 3 for WATT, 4 for SLOPE and 5 for HEARTBEAT.
					my_reg_set.Save("TrainingsType", 3);		// WATT				
					break;

				case TrainRoute.Type.SLOPE:
					my_reg_set.Save("TrainingsType", 4);		// SLOPE
					break;

				case TrainRoute.Type.HEARTBEAT:
					my_reg_set.Save("TrainingsType", 5);		// HEARTBEAT
					break;
			}
			// TypeDistTime is 1 for DISTANCE and 0 for TIME, which is the reverse of the
			// LengthType values.
			my_reg_set.Save("TypeDistTime", (Catalyst.instance().get_active_program().get_length_type() == TrainRoute.LengthType.DISTANCE) ? 1 : 0);
		}


		/// <summary>
		/// suicide method, who does nothing here.
		/// </summary>
		public override void harakiri()
		{

		}


	}
}

namespace Fortius
{
	using Fortius.core.catalyst;

	/// <summary>
	/// The members the screens use as properties, over the get_ methods of TrainRoute.
	/// In namespace Fortius, so that every screen finds them, also where it names the class in full.
	/// </summary>
	public static class TrainRouteProperties
	{
		extension(TrainRoute route)
		{
			public TrainRoute.Type type { get {return route.get_type();} }
			public TrainRoute.LengthType length_type { get {return route.get_length_type();} }
		}
	}
}
