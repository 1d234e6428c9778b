/*
 * One training program, kept as two parallel lists: bar lengths, in meters by distance or seconds
 * by time, and bar values, in percent slope, watts or bpm. It converts between three forms. One is
 * the CatalystProgram file record, which the constructor reads and get_brarelio_program builds;
 * save and load use it in the programs folder. Another is the USB program struct, where distance
 * widths are halved and slopes are sent in tenths. The third is the editing calls that insert, set
 * and remove bars. The CRC is taken from a freshly built CatalystProgram, and cosmos opponents are
 * gathered from run files whose route equals this one.
 */
namespace Fortius.core.catalyst
{
	using System;
	using System.Collections;
	using System.IO;

	using BrarelioUsbDllWrapper = Fortius.brarelio.BrarelioUsbDllWrapper;
	using CatalystProgram = Fortius.brarelio.CatalystProgram;

	using StringFormatter = ralsavik.gui.StringFormatter;

	using Opponent = Fortius.core.common.Opponent;
	using CoreSettings = Fortius.core.CoreSettings;

	public class SingleRoute : TrainRoute, HeightSequence
	{
		protected bool my_is_block_drawn=true;
		/// <summary>
		/// Parallel lists: index i of my_bars_durations and my_bars_slopes describe the same bar,
		/// and every member that changes one changes the other. The value list holds watts or bpm
		/// too, not only slopes.
		/// </summary>
		public ArrayList my_bars_durations = new ArrayList();
		public ArrayList my_bars_slopes = new ArrayList();
		/// <summary>
		/// Stays null until get_cosmos_opponents, which rebuilds it on every call.
		/// </summary>
		public ArrayList my_cosmos_opponents = null;

		public SingleRoute( Type type, LengthType lenght_type )
		{
			my_type = type;
			my_length_type = lenght_type;
		}

		public SingleRoute( CatalystProgram prog )
		{
			// nTypeProgram 0 is watt, 1 is slope, and any other value is heartbeat; nTypeDistTime
			// 1 is distance, and anything else is time.
			switch ( prog.header.nTypeProgram )
			{
				case 0:
					my_type = Type.WATT;
					break;
				case 1:
					my_type = Type.SLOPE;
					break;
				default:
					my_type = Type.HEARTBEAT;
					break;
			}

			if ( prog.header.nTypeDistTime == 1 )
				my_length_type = LengthType.DISTANCE;
			else
				my_length_type = LengthType.TIME;

			set_crc_check( prog.header.nCheckSum );
			set_name( prog.header.programName );

			foreach ( CatalystProgram.FsPrgRouteItem item in prog.route_items )
			{
				// The float length is cast to int, so any fraction is dropped.
				add_bar( (int)item.fValueDistTime, item.fLevel );
			}

		}

		public SingleRoute( BrarelioUsbDllWrapper.tBrarelioUSB_Prog prog )
		{
			my_name = prog.sHdr.szProgName;

			// A type or step code not listed leaves the field unchanged.
			switch ( prog.sHdr.ucProgType )
			{
				case BrarelioUsbDllWrapper.TACXUSB_PROGTYPE.SLOPE:
					my_type = Type.SLOPE;
					break;
				case BrarelioUsbDllWrapper.TACXUSB_PROGTYPE.POWER:
					my_type = Type.WATT;
					break;
				case BrarelioUsbDllWrapper.TACXUSB_PROGTYPE.HEART:
					my_type = Type.HEARTBEAT;
					break;
			}

			switch ( prog.sHdr.ucProgStep )
			{
				case BrarelioUsbDllWrapper.TACXUSB_PROGSTEP.DIST:
					my_length_type = LengthType.DISTANCE;
					break;
				case BrarelioUsbDllWrapper.TACXUSB_PROGSTEP.TIME:
					my_length_type = LengthType.TIME;
					break;
			}

			// Reads ucNumSteps entries of sStep; the switch below is on the raw type code, so an
			// unknown type adds no bars.
			for ( int i=0 ; i < prog.sHdr.ucNumSteps ; i ++ )
			{
				BrarelioUsbDllWrapper.tBrarelioUSB_ProgStep step = prog.sStep[i];

				switch ( prog.sHdr.ucProgType )
				{
					case BrarelioUsbDllWrapper.TACXUSB_PROGTYPE.SLOPE:
						// Distance widths are stored halved in the struct and doubled here: width
						// 500 becomes 1000. Slope target 25 becomes 2.5.
						if ( my_length_type == LengthType.DISTANCE )
							add_bar( step.uiStepWidth * 2, step.iTargetValue / (double)10 );
						else
							add_bar( step.uiStepWidth, step.iTargetValue / (double)10 );
						break;
					case BrarelioUsbDllWrapper.TACXUSB_PROGTYPE.POWER:
						if ( my_length_type == LengthType.DISTANCE )
							add_bar( step.uiStepWidth * 2, step.iTargetValue );
						else
							add_bar( step.uiStepWidth, step.iTargetValue );
						break;
					case BrarelioUsbDllWrapper.TACXUSB_PROGTYPE.HEART:
						if ( my_length_type == LengthType.DISTANCE )
							add_bar( step.uiStepWidth * 2, step.iTargetValue );
						else
							add_bar( step.uiStepWidth, step.iTargetValue );
						break;

				}

			}
		}

		public BrarelioUsbDllWrapper.tBrarelioUSB_Prog to_prog_struct()
		{
			BrarelioUsbDllWrapper.tBrarelioUSB_Prog ret = new BrarelioUsbDllWrapper.tBrarelioUSB_Prog();

			ret.sHdr.szProgName = my_name;

			switch ( my_type )
			{
				case Type.SLOPE:
					ret.sHdr.ucProgType = BrarelioUsbDllWrapper.TACXUSB_PROGTYPE.SLOPE;
					break;
				case Type.WATT:
					ret.sHdr.ucProgType = BrarelioUsbDllWrapper.TACXUSB_PROGTYPE.POWER;
					break;
				case Type.HEARTBEAT:
					ret.sHdr.ucProgType = BrarelioUsbDllWrapper.TACXUSB_PROGTYPE.HEART;
					break;
			}

			switch ( my_length_type )
			{
				case TrainRoute.LengthType.DISTANCE:
					ret.sHdr.ucProgStep = BrarelioUsbDllWrapper.TACXUSB_PROGSTEP.DIST;
					break;
				case TrainRoute.LengthType.TIME:
					ret.sHdr.ucProgStep = BrarelioUsbDllWrapper.TACXUSB_PROGSTEP.TIME;
					break;
			}

			// At most 99 steps go out, which also keeps the count within a byte; bars past the
			// 99th are left out.
			ret.sHdr.ucNumSteps = (byte)Math.Min( my_bars_durations.Count, 99 );
			ret.sHdr.ulLength = 0;
			for ( int i=0 ; i<ret.sHdr.ucNumSteps ; i++ )
			{
				BrarelioUsbDllWrapper.tBrarelioUSB_ProgStep step = ret.sStep[i];

				switch ( my_type )
				{
					case Type.SLOPE:
						// Halving uses integer division, so 1001 goes out as 500 and comes back as
						// 1000.
						if ( my_length_type == LengthType.DISTANCE )
							step.uiStepWidth = (ushort)( ( (int)my_bars_durations[i] ) / 2 );
						else
							step.uiStepWidth = (ushort)( (int)my_bars_durations[i] );

						// Slope goes out in tenths: 2.5% becomes 25, rounded to the nearest tenth.
						step.iTargetValue = (short)Math.Round( ( (double)my_bars_slopes[i] ) * 10 );
						break;
					case Type.WATT:
						if ( my_length_type == LengthType.DISTANCE )
							step.uiStepWidth = (ushort)( ( (int)my_bars_durations[i] ) / 2 );
						else
							step.uiStepWidth = (ushort)( (int)my_bars_durations[i] );

						// The cast to short truncates: 140.7 watts goes out as 140.
						step.iTargetValue = (short)( ( (double)my_bars_slopes[i] ) );
						break;
					case Type.HEARTBEAT:
						if ( my_length_type == LengthType.DISTANCE )
							step.uiStepWidth = (ushort)( ( (int)my_bars_durations[i] ) / 2 );
						else
							step.uiStepWidth = (ushort)( (int)my_bars_durations[i] );

						step.iTargetValue = (short)( ( (double)my_bars_slopes[i] ) );
						break;
				}

				// ulLength adds the unhalved lengths of the steps sent.
				ret.sHdr.ulLength += (uint)( ( (int)my_bars_durations[i] ) );
				
				// The edited step is written back into the struct array through set_step_at.
				ret.sStep.set_step_at( i, step );
			}


			return ret;
		}

		/// <summary>
		/// Replaces the length in place by removing and reinserting; i must be an existing index.
		/// </summary>
		public void set_duration_at( int i, int val )
		{
			my_bars_durations.RemoveAt(i);
			my_bars_durations.Insert( i, val );
		}

		public void set_slope_at( int i, double val )
		{
			my_bars_slopes.RemoveAt(i);
			my_bars_slopes.Insert( i, val );
		}

		/// <summary>
		/// Inserts a default bar at the same index in both lists. Its length is 1000 by distance,
		/// or km_to_mi(1000) cast to int in miles mode, and 60 by time. Its value is 0 for slope,
		/// 100 for watt and 140 for heartbeat.
		/// </summary>
		public void insert_new_at( int at )
		{
			switch ( my_length_type )
			{
				case LengthType.DISTANCE:
					if ( CoreSettings.instance().my_system_options.my_is_in_miles )
						my_bars_durations.Insert(at, (int)StringFormatter.km_to_mi( 1000 ));
					else
						my_bars_durations.Insert(at, 1000 );
					break;
				case LengthType.TIME:
					my_bars_durations.Insert(at, 60 );
					break;
			}					
			switch ( my_type )
			{
				case Type.SLOPE:
					my_bars_slopes.Insert(at, 0.0 );
					break;
				case Type.WATT:
					my_bars_slopes.Insert(at, 100.0 );
					break;
				case Type.HEARTBEAT:
					my_bars_slopes.Insert(at, 140.0 );
					break;
			}
		}

		/// <summary>
		/// Removes from both lists so they stay aligned.
		/// </summary>
		public void remove_at( int at )
		{
			my_bars_durations.RemoveAt(at);
			my_bars_slopes.RemoveAt(at);

		}

		/// <summary>
		/// Editing bounds for one bar length: 100 to 99900 by distance, 10 to 356400 by time.
		/// </summary>
		public int get_duration_min()
		{
			if ( my_length_type == TrainRoute.LengthType.DISTANCE )
				return 100;

			// time:
			return 10;
		}
		public int get_duration_max()
		{
			if ( my_length_type == TrainRoute.LengthType.DISTANCE )
				return 99900;

			// 99 x 3600 sec:
			return 356400;
		}

		public CatalystProgram get_brarelio_program()
		{
			CatalystProgram prog = new CatalystProgram();
			prog.header = new CatalystProgram.FsPrgRouteHeader();
			prog.header.programName = this.get_name();

			Type type = get_type();
			switch ( type )
			{
				case Type.WATT:
					prog.header.nTypeProgram = 0;
					break;
				case Type.SLOPE:
					prog.header.nTypeProgram = 1;
					break;
				case Type.HEARTBEAT:
					prog.header.nTypeProgram = 2;
					break;
			}

			// The type codes above and this 1 for distance match what the CatalystProgram
			// constructor reads back.
			prog.header.nTypeDistTime = (get_length_type() == LengthType.DISTANCE) ? 1 : 0;
			prog.header.fTotalDistTime = 0;
			foreach ( int len in my_bars_durations )
				prog.header.fTotalDistTime += len;

			prog.header.fEnergyCons = 0;
			prog.header.fAltitudeStart = 0;
			prog.header.nBrakeCategory = 0;

			prog.route_items = new ArrayList();

			for ( int i=0 ; i < get_bar_count() ; i++ )
			{
				CatalystProgram.FsPrgRouteItem item = new CatalystProgram.FsPrgRouteItem();
				item.fValueDistTime = get_bar_length( i );
				item.fLevel = (float)get_bar_value( i );
				// Every item gets a rolling friction of 4; the header energy, altitude and brake
				// fields are zeroed.
				item.fRollingFriction = 4;

				prog.route_items.Add( item );
			}
			// The CRC is computed last, once the header and every item are filled.
			prog.update_crc();

			return prog;
		}

		/// <summary>
		/// Builds the whole file record just to take its checksum; MultiRoute.save calls this
		/// before writing item CRCs.
		/// </summary>
		public void update_crc()
		{
			my_crc_check = get_brarelio_program().header.nCheckSum;
		}

		public void save()
		{
			get_brarelio_program().save( "catalyst\\programs\\" + my_name + ".pgmf" );

		}


		/// <summary>
		/// Null when the file is not a program the reader accepts.
		/// </summary>
		public static SingleRoute load( string filename )
		{
			// filename is relative to the programs folder and must include its extension.
			CatalystProgram prog = CatalystProgram.load( "catalyst\\programs\\" + filename );
			if ( prog == null )
				return null;
			return new SingleRoute( prog );
		}

		public static SingleRoute load_mp( string filename )
		{
			// Reads from the multiplay folder instead of the programs folder.
			return new SingleRoute( CatalystProgram.load( "catalyst\\multiplay\\" + filename ) );
		}

		public int get_total_length()
		{
			int ret=0;
			foreach ( int duration in my_bars_durations )
				ret += duration;
			return ret;
		}

		protected void init_cosmos_opponents()
		{
			// Starts from a copy of my_opponents, then adds each run file whose route equals this
			// route; a file that throws is written to the trace and skipped.
			my_cosmos_opponents = new ArrayList( my_opponents );

			DirectoryInfo directory=new DirectoryInfo( "cosmos\\runs\\" );
			FileInfo[] files = directory.GetFiles( "*.cof" );

			foreach ( FileInfo info in files )
			{
				try
				{
					Opponent opp = Opponent.load( "cosmos\\runs\\" + info.Name, false );
					if ( this.equals( opp.get_route() ) )
						my_cosmos_opponents.Add( opp );
				}
				catch ( Exception e )
				{
					System.Diagnostics.Trace.WriteLine(e);
					System.Diagnostics.Trace.Flush();
				}
			}
		}

		public ArrayList get_cosmos_opponents()
		{
			init_cosmos_opponents();
			return my_cosmos_opponents;
		}

		/// <summary>
		/// The lists are copied shallowly with ArrayList.Clone, and the CRC is not copied;
		/// MultiRoute.save refreshes it with update_crc.
		/// </summary>
		public SingleRoute clone()
		{
			SingleRoute rval = new SingleRoute( my_type, my_length_type );
			rval.my_name = (string)my_name.Clone();
			rval.my_bars_durations = (ArrayList)my_bars_durations.Clone();
			rval.my_bars_slopes = (ArrayList)my_bars_slopes.Clone();
			rval.my_is_block_drawn = my_is_block_drawn;
			rval.my_opponents = (System.Collections.ArrayList)my_opponents.Clone();

			return rval;
		}

		public override void write_to_registry()
		{
			RegSettings reg=new RegSettings("Catalyst");

			// Stores the bare name without the .pgmf extension, unlike MultiRoute, which adds
			// .mpgm.
			if ( get_bar_count() == 0 )
				reg.Save("currentprog", "");
			else
				reg.Save("currentprog", get_name() );

			switch (get_type())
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
			// The type comes from this route, but the distance or time flag comes from the active
			// program of Catalyst.
			reg.Save("TypeDistTime", (Catalyst.instance().get_active_program().get_length_type() == TrainRoute.LengthType.TIME ) ? 0 : 1 );
		}

		public void remove_file()
		{
			File.Delete( "catalyst\\programs\\" + get_name() + ".pgmf" );
		}

		public override void harakiri()
		{
			// Deletes the program file named after the current name, then lets each opponent
			// remove itself.
			remove_file();
			foreach ( Opponent opp in my_opponents )
				opp.harakiri();
		}

		/// <summary>
		/// The only way bars are appended; it keeps both lists the same length.
		/// </summary>
		public void add_bar( int length, double val )
		{
			my_bars_durations.Add( length );
			my_bars_slopes.Add( val );
		}

		public int get_bar_length( int i )
		{
			return (int)my_bars_durations[i];
		}

		public double get_bar_value( int i )
		{
			return (double)my_bars_slopes[i];
		}

		public int get_bar_count()
		{
			// Fails if any code changed one list without the other.
			System.Diagnostics.Trace.Assert( my_bars_slopes.Count == my_bars_durations.Count );

			return my_bars_slopes.Count;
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
		/// Same rounding as MultiRoute: 2.46 gives "2.5", and heartbeat 139.96 gives "140".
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
				if (get_type()==Type.HEARTBEAT)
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
		/// Slope -5..20, watt 10..990, heartbeat 30..230.
		/// </summary>
		public int get_value_min()
		{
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

		public bool has_slopes()
		{
			return ( get_type() == Type.SLOPE &&
				get_length_type() == LengthType.DISTANCE );
		}

		public ArrayList get_seperators()
		{
			// A single program has no internal boundaries to draw.
			return new ArrayList();
		}
	}
}

namespace Fortius
{
	using System.Collections;
	using Fortius.core.catalyst;

	/// <summary>
	/// The members the screens use as properties, over the get_ methods of SingleRoute.
	/// In namespace Fortius, so that every screen finds them, also where it names the class in full.
	/// </summary>
	public static class SingleRouteProperties
	{
		extension(SingleRoute route)
		{
			// duration_min and duration_max give the length bounds by length type;
			// cosmos_opponents reloads the run files on every read.
			public int duration_min { get {return route.get_duration_min();} }
			public int duration_max { get {return route.get_duration_max();} }
			public ArrayList cosmos_opponents { get {return route.get_cosmos_opponents();} }
		}
	}
}
