/*
 * A training session made of an ordered list of SingleRoute programs, which answers the bar
 * queries of HeightSequence by walking the programs and mapping a session-wide bar index onto one
 * program's local index. The first program added or inserted fixes the session's type and length
 * type. Programs added later are checked against them with Trace.Assert. save turns the list into
 * a CatalystMultisession with one item per program plus a list of the distinct programs, and
 * writes it to the multisession folder. The constructor reads such a session back, following each
 * item's program index into that list.
 */
namespace Fortius.core.catalyst
{
	using System;
	using System.Collections;
	using System.IO;

	using BrarelioUsbDllWrapper = Fortius.brarelio.BrarelioUsbDllWrapper;
	using CatalystProgram = Fortius.brarelio.CatalystProgram;
	using CatalystMultisession = Fortius.brarelio.CatalystMultisession;

	using StringFormatter = ralsavik.gui.StringFormatter;

	using Opponent = Fortius.core.common.Opponent;
	using CoreSettings = Fortius.core.CoreSettings;

	public class MultiRoute : TrainRoute, HeightSequence
	{
		/// <summary>
		/// Holds SingleRoute clones in session order; get_programs hands out this live list, not a
		/// copy.
		/// </summary>
		private ArrayList my_programs = new ArrayList();

		public MultiRoute() { }

		public MultiRoute( CatalystMultisession ms )
		{
			// Only the name and CRC come from the header; type and length type are set by the
			// first program added in the loop below.
			my_name = ms.header.szName;
			my_crc_check = ms.header.nCRC32;

			CatalystProgram prog;

			foreach ( CatalystMultisession.ItemMultiSect item in ms.route_items )
			{
				// nPrgIdx selects the stored program, so one stored program can appear several
				// times, each time as its own clone.
				prog = (CatalystProgram)ms.catalyst_programs[item.nPrgIdx];
				add_program( new SingleRoute( prog ) );
			}
		}

		public void set_type(Type type, LengthType length_type)
		{
			// Only allowed while the session is empty, so programs already held can never disagree
			// with the session type.
			System.Diagnostics.Trace.Assert( my_programs.Count == 0, "Cannot change type when contains routes" );

			my_type = type;
			my_length_type = length_type;
		}

		public ArrayList get_programs()
		{
			return my_programs;
		}

		public void add_program( SingleRoute route )
		{
			// The first program decides the session type; every later one must match it or the
			// assertion fails.
			if ( my_programs.Count > 0 )
			{
				System.Diagnostics.Trace.Assert( route.get_type() == get_type() &&
					route.get_length_type() == get_length_type() );
			}
			else
			{
				set_type( route.get_type(), route.get_length_type() );
			}

			// A clone is stored, so later edits to the caller's route do not change the session.
			my_programs.Add( route.clone() );
		}

		/// <summary>
		/// Same type rule as add_program; index may run from 0 to the current count.
		/// </summary>
		public void insert_program( SingleRoute route, int index )
		{
			if ( my_programs.Count > 0 )
			{
				System.Diagnostics.Trace.Assert( route.get_type() == get_type() &&
					route.get_length_type() == get_length_type() );
			}
			else
			{
				set_type( route.get_type(), route.get_length_type() );
			}

			my_programs.Insert( index, route.clone() );
		}

		public SingleRoute get_program( int index )
		{
			return (SingleRoute)my_programs[index];
		}


		public void remove_program( int i )
		{
			my_programs.RemoveAt( i );
		}

		public void add_bar( int length, double val )
		{
			// Always fails the assertion and adds nothing; bars only come in through the programs.
			System.Diagnostics.Trace.Assert( false );
		}

		/// <summary>
		/// Maps the session index to a program: with programs of 3 and 2 bars, i=4 skips the first
		/// (nr becomes 3) and returns bar 1 of the second. An index past the end gives 0.
		/// </summary>
		public int get_bar_length( int i )
		{
			int nr = 0;
			foreach ( SingleRoute route in my_programs )
			{
				if ( i < nr + route.get_bar_count() )
					return route.get_bar_length( i - nr );
				nr += route.get_bar_count();
			}

			return 0;
		}

		public int get_total_length()
		{
			int ret = 0;
			foreach ( SingleRoute route in my_programs )
				ret += route.get_total_length();
			return ret;
		}

		/// <summary>
		/// Same index mapping as get_bar_length; gives 0 when i is past the last bar.
		/// </summary>
		public double get_bar_value( int i )
		{
			int nr = 0;
			foreach ( SingleRoute route in my_programs )
			{
				if ( i < nr + route.get_bar_count() )
					return route.get_bar_value( i - nr );

				nr += route.get_bar_count();
			}

			return 0;
		}

		public int get_bar_count()
		{
			int ret = 0;
			foreach ( SingleRoute route in my_programs )
				ret += route.get_bar_count();
			return ret;
		}

		public int get_value_min()
		{
			// Value range per type: slope -5..20, watt 10..990, and heartbeat falls through to
			// 30..230.
			if ( my_type == Type.SLOPE )
				return -5;
			if ( my_type == Type.WATT )
				return 10;

			return 30;
		}

		public int get_value_max()
		{
			if ( my_type == Type.SLOPE )
				return 20;
			if ( my_type == Type.WATT )
				return 990;

			return 230;
		}

		public string get_length_string( int length )
		{
			if ( get_length_type() == LengthType.DISTANCE )
			{
				if ( CoreSettings.instance().my_system_options.my_is_in_miles )
					return StringFormatter.format_mi_from_meters( length );
				else
					return StringFormatter.format_km_from_meters( length );
			}
			else
				return StringFormatter.format_time( length, false /*not as hours*/ );
		}

		/// <summary>
		/// Adds 0.05 away from zero, then cuts the text after one decimal. For example 2.46 becomes
		/// "2.51", giving "2.5", and -2.46 gives "-2.5". For heartbeat 139.96 becomes "140.01",
		/// giving "140". The comma is replaced first so that cultures with a decimal comma cut at
		/// the same place.
		/// </summary>
		public string get_value_string( double val )
		{
			string valStr;
			if ( val >= 0 )
				valStr = ( val + 0.05 ).ToString();
			else
				valStr = ( val - 0.05 ).ToString();

			valStr = valStr.Replace( ",", "." );

			if ( valStr.IndexOf( "." ) > -1 )
			{
				if (get_type() == Type.HEARTBEAT)
				{
					valStr = valStr.Substring( 0, valStr.IndexOf( "." ) );
				}
				else
				{
					valStr = valStr.Substring( 0, valStr.IndexOf( "." ) + 2 );
				}
			}

			return valStr;
		}

		public string get_length_label()
		{
			LengthType lt = get_length_type();
			if ( lt == LengthType.DISTANCE )
			{
				if ( CoreSettings.instance().my_system_options.my_is_in_miles )
					return "Miles";
				else
					return "Km";
			}
			else
				return "Time";
		}

		public string get_value_label()
		{
			switch ( get_type() )
			{
				case Type.SLOPE:
					return "%";
				case Type.WATT:
					return "Watt";

				default:
					return "Bpm";

			}
		}


		/// <summary>
		/// True only for a slope program measured by distance.
		/// </summary>
		public bool has_slopes()
		{
			return ( get_type() == Type.SLOPE &&
				get_length_type() == LengthType.DISTANCE );
		}

		public void save()
		{
			CatalystMultisession cmp = new CatalystMultisession();
			cmp.header = new CatalystMultisession.HeaderMultiSect();
			cmp.header.szName = get_name();
			cmp.header.szInfoFile = "";
			cmp.header.fTotalDistTime = get_total_length();
			// nPrgCnt counts items, including repeats, not the distinct stored programs.
			cmp.header.nPrgCnt = my_programs.Count;

			ArrayList brarelio_progs = new ArrayList();
			foreach ( SingleRoute route in my_programs )
			{
				// Contains decides what counts as a repeat; each kept route gets its CRC refreshed
				// before its items are built below.
				if ( brarelio_progs.Contains( route ) == false )
				{
					route.update_crc();
					brarelio_progs.Add( route );
				}
			}

			cmp.route_items = new ArrayList();
			CatalystMultisession.ItemMultiSect mprog;
			foreach( SingleRoute route in my_programs )
			{
				mprog = new CatalystMultisession.ItemMultiSect();

				mprog.nCRC32 = route.get_crc_check();
				mprog.szProgName = route.get_name();
				// The index into brarelio_progs matches the order in which catalyst_programs is
				// filled further down.
				mprog.nPrgIdx = brarelio_progs.IndexOf( route );
				// Each item covers its whole program once, from 0 to its total length, with one
				// lap.
				mprog.fDistTimeBeg = 0;
				mprog.fDistTimeEnd = route.get_total_length();
				mprog.szName = route.get_name();
				mprog.szInfoFile = "";
				mprog.nLapCount = 1;

				cmp.route_items.Add( mprog );
			}

			cmp.catalyst_programs = new ArrayList();
			foreach ( SingleRoute route in brarelio_progs )
				cmp.catalyst_programs.Add( route.get_brarelio_program() );

			cmp.save( "catalyst\\multisession\\" + my_name + ".mpgm" );
		}

		public override void write_to_registry()
		{
			RegSettings reg=new RegSettings("Catalyst");

			// An empty session clears the current program, otherwise the session file name with
			// its .mpgm extension is stored.
			if ( get_bar_count() == 0 )
				reg.Save("currentprog", "");
			else
				reg.Save("currentprog", get_name() + ".mpgm" );

			// Type and length type are read from the active program of Catalyst, not from this
			// session; the codes 0, 1, 2 match nTypeProgram in SingleRoute.get_brarelio_program.
			switch (Catalyst.instance().get_active_program().get_type())
			{
				case TrainRoute.Type.WATT:
					reg.Save("TrainingsType", 0);
					break;
				case TrainRoute.Type.SLOPE:
					reg.Save("TrainingsType", 1);
					break;
				case TrainRoute.Type.HEARTBEAT:
					reg.Save("TrainingsType", 2);
					break;
			}
			reg.Save("TypeDistTime", (Catalyst.instance().get_active_program().get_length_type() == TrainRoute.LengthType.TIME ) ? 0 : 1 );
		}

		public void remove_file()
		{
			File.Delete( "catalyst\\multisession\\" + my_name + ".mpgm" );
		}

		public override void harakiri()
		{
			// Deletes only the session file; the program files it was built from stay.
			remove_file();
			foreach ( Opponent opp in my_opponents )
				opp.harakiri();
		}

		/// <summary>
		/// Start positions of every program after the first, for drawing dividers: lengths 1000,
		/// 2000 and 500 give [1000, 3000]. Fewer than two programs give an empty list.
		/// </summary>
		public ArrayList get_seperators()
		{
			ArrayList retList = new ArrayList();

			int drawPos = 0;
			int progNr = 0;
			foreach ( SingleRoute route in my_programs )
			{
				if ( progNr > 0 )
					retList.Add( drawPos );
				progNr++;

				drawPos += route.get_total_length();
			}

			return retList;
		}

		/// <summary>
		/// program += route appends a program, program -= i removes the one at i: the operators
		/// below make the change, so setting the session back is a no-op.
		/// </summary>
		public MultiRoute program { get {return this;} set {} }
		/// <summary>
		/// Both operators change the left operand and return that same instance.
		/// </summary>
		public static MultiRoute operator +(MultiRoute multi, SingleRoute route) { multi.add_program(route); return multi; }
		public static MultiRoute operator -(MultiRoute multi, int i) { multi.remove_program(i); return multi; }
	}
}

namespace Fortius
{
	using System.Collections;
	using Fortius.core.catalyst;

	/// <summary>
	/// The members the screens use as properties, over the get_ methods of the catalyst MultiRoute.
	/// In namespace Fortius, so that every screen finds them, also where it names the class in full.
	/// </summary>
	public static class MultiRouteProperties
	{
		extension(MultiRoute multi)
		{
			// Returns the live list, so changes through it change the session.
			public ArrayList programs { get {return multi.get_programs();} }
		}
	}
}
