/*
 * Represents a recorded ride to race against: who rode it, on which route, when, for how long, and
 * its samples converted into the device wrapper's trip structure. Opponent.load reads the run file
 * through CatalystOpponent and resolves its route from either the Catalyst or the real-life-video
 * catalogue. It registers the rider with UserManager when no user of that name exists. It then
 * fills the object through set_deelparcours_at, set_filename and set_brarelio_struct, in that
 * order. Callers use the section bounds and the lazy value to match a run to a part route, and
 * harakiri deletes the file at the stored path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections;

using Fortius.brarelio;
using Fortius.core.user;

namespace Fortius.core.common
{
	public class Opponent
	{
		//From the orgininal RLV-file
		protected User my_user;
		protected Route my_route;
		protected DateTime my_date;	
		/// <summary>
		/// Run time in seconds, taken from the run header; get_duration scales it.
		/// </summary>
		protected int my_total_duration;
		/// <summary>
		/// Copied from the run's lazy mode, with 0 replaced by 100. is_of_deelparcours compares
		/// this value minus 100 with a part route's scaling.
		/// </summary>
		protected int my_lazy_value=0;


		//Added for use to the Fortius program
		protected float my_deel_begin = -1f;
		protected float my_deel_end = -1f;
		protected string my_filename;
		protected string my_directory;
		protected float my_sample_fequency;

		protected BrarelioUsbDllWrapper.tBrarelioUSB_TripMax my_trip_struct;

		/// <summary>
		/// The user is looked up by name only, so my_user is null when UserManager knows no such
		/// user; this is why load registers the user first.
		/// </summary>
		public Opponent(string name, Route route, DateTime date, int duration)
		{
			my_user = UserManager.instance().get_user(name);
			my_route = route;
			my_date = date;
			my_total_duration = duration;
		}

		/// <summary>
		/// static function that creates an Opponent object
		/// </summary>
		/// <param name="is_rlv">this is a flag to make it compatible with the rlv-interface.  this way a file will be found 
		/// in the correct directory; you can also find a .rlv or .irlv this way</param>
		public static Opponent load (string filename, bool is_rlv)
		{
			// A run that CatalystOpponent cannot load gives null instead of an Opponent.
			CatalystOpponent catalyst_opponent = CatalystOpponent.load(filename);
			if (catalyst_opponent == null)
				return null;

			//geef eerst route in handen
			Route route;
			// A run without multisession data belongs to a single program, otherwise to a
			// multi-program. Both kinds are looked up by name and checksum in the catalogue that
			// is_rlv selects.
			if (catalyst_opponent.multisession == null)
			{
				if (!is_rlv)
				{
					route = (core.catalyst.SingleRoute) core.catalyst.Catalyst.instance().get_program(catalyst_opponent.route_header.programName, catalyst_opponent.route_header.nCheckSum);
				}
				else
				{
					route = core.rlv.RealLifeVideo.instance().get_catalyst_programma(catalyst_opponent.route_header.programName, catalyst_opponent.route_header.nCheckSum);
				}
			}
			else
			{
				if (!is_rlv)
				{
					route = (core.catalyst.MultiRoute) core.catalyst.Catalyst.instance().get_program(catalyst_opponent.multisession.header.szName, catalyst_opponent.multisession.header.nCRC32);
				}
				else
				{
					route = (Route) core.rlv.RealLifeVideo.instance().find_multiprogram(catalyst_opponent.multisession.header.szName, catalyst_opponent.multisession.header.nCRC32);
				}
			}

			// The run date is built from the header's date parts; out-of-range parts make the
			// DateTime constructor throw.
			DateTime run_date = new DateTime(catalyst_opponent.run_header.runDate.year, catalyst_opponent.run_header.runDate.month, catalyst_opponent.run_header.runDate.day,
											 catalyst_opponent.run_header.runDate.hour, catalyst_opponent.run_header.runDate.minute, catalyst_opponent.run_header.runDate.second,
											 catalyst_opponent.run_header.runDate.millisecond);
			User user = new User(catalyst_opponent.cyclist);
			
			//kijk of user al bekend is
			if (UserManager.instance().get_user(user.get_name())==null)
			{
				UserManager.instance().add_user(user);
			}

			

			Opponent opponent = new Opponent(user.get_name(), route, run_date, (int)catalyst_opponent.run_header.runTimeSeconds);
			opponent.set_deelparcours_at(catalyst_opponent.route_sect.fDistTimeBeg,catalyst_opponent.route_sect.fDistTimeEnd);
			// Only the bare file name is kept and placed under catalyst\runs\. C:\data\run1.cof
			// becomes catalyst\runs\run1.cof, which set_filename then splits into directory and
			// name.
			if (filename.LastIndexOf("\\") >=0)
				opponent.set_filename("catalyst\\runs\\" + filename.Substring(filename.LastIndexOf("\\") + 1));
			else
				opponent.set_filename("catalyst\\runs\\" + filename);

			// Must come after set_filename, because the trip name is read from my_filename.
			opponent.set_brarelio_struct(catalyst_opponent.run_header, user, catalyst_opponent.run_items);

			opponent.my_lazy_value = catalyst_opponent.run_header.nLazyMode;
            if(opponent.my_lazy_value == 0)
				opponent.my_lazy_value = 100;

			return opponent;
		}

		public User get_user()
		{
			return my_user;
		}

		public Route get_route()
		{
			return my_route;
		}

		public string get_date_string()
		{
			return my_date.ToString("g");
		}

		public int get_duration(int percent_change)
		{
			// Scales by a signed percentage and truncates: 600 seconds with +10 gives 660, and
			// with -25 gives 450.
			return (int)(my_total_duration * (1.0 + percent_change/100.0));
		}

		public string get_duration_string(int percent_change)
		{
			return ralsavik.gui.StringFormatter.format_time(get_duration(percent_change), true);	
		}

		/// <summary>
		/// reads the full path
		/// </summary>
		/// <param name="full_filepath"></param>
		public void set_filename(string full_filepath)
		{
			// Splits at the last backslash: catalyst\runs\run1.cof gives the directory
			// catalyst\runs\ and the name run1.cof. A path without a backslash gives an empty
			// directory and the whole string as the name.
			my_directory = full_filepath.Substring(0, full_filepath.LastIndexOf("\\") + 1);
			my_filename = full_filepath.Substring(full_filepath.LastIndexOf("\\") + 1);
		}

		public string get_filename()
		{
			return my_filename;
		}

		public string get_full_path()
		{
			return my_directory + my_filename;
		}

		/// <summary>
		/// plan de hara-kiri
		/// </summary>
		public void harakiri()
		{
			Trace.Assert(my_directory != null && my_filename != null);
			// Deletes the file at the stored relative path; the object keeps its data afterwards.
			File.Delete(my_directory + my_filename);
		}

		public void set_deelparcours_at(float begin, float end)
		{
			my_deel_begin = begin;
			my_deel_end = end;
		}

		public bool is_of_deelparcours(core.rlv.PartRoute deelparcours, bool check_lazymode)
		{
			// Bounds are compared as exact float values. With lazy checking on, a stored lazy
			// value of 110 matches a scaling of 10, and the default of 100 matches 0.
			return	deelparcours.get_begin() == my_deel_begin &&
					deelparcours.get_end() == my_deel_end &&
				    (!check_lazymode || my_lazy_value-100 == deelparcours.get_scaling());
		}

		public void set_brarelio_struct(CatalystOpponent.FsCaRunHeader header, User user, ArrayList logitems)
		{
			my_trip_struct = new Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripMax();
			my_trip_struct.sTripHdr = new Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripHdr();

			// The trip name is the file name without a .cof extension.
			if (my_filename.EndsWith(".cof"))
				my_trip_struct.sTripHdr.szTripName = my_filename.Substring(0, my_filename.Length-4); // excl .cof
			else
				my_trip_struct.sTripHdr.szTripName = my_filename;

			// Header values are narrowed by casts, so a point count above 65535 does not fit the
			// ushort fields and wraps.
			my_trip_struct.sTripHdr.ucSampleRate = (byte)header.timeFrequency;
			my_trip_struct.sTripHdr.uiCoolDownTime = (ushort)header.endSampleCount;// niet helemaal correct
			my_trip_struct.sTripHdr.ulTripDistance = (uint)header.runDistance;
			my_trip_struct.sTripHdr.ulTripDuration = (uint)header.runTimeSeconds;
			my_trip_struct.sTripHdr.uiNumTripPoints = (ushort)logitems.Count;
			my_trip_struct.sTripHdr.uiNumTotalPoints = (ushort)logitems.Count;
			my_trip_struct.sTripHdr.sStartDate.uiYear = header.runDate.year;
			my_trip_struct.sTripHdr.sStartDate.ucMonth = (byte)header.runDate.month;
			my_trip_struct.sTripHdr.sStartDate.ucDay = (byte)header.runDate.day;
			my_trip_struct.sTripHdr.sStartTime.ucHour = (byte)header.runDate.hour;
			my_trip_struct.sTripHdr.sStartTime.ucMin = (byte)header.runDate.minute;
			my_trip_struct.sTripHdr.sStartTime.ucSec = (byte)header.runDate.second;

			float runDepartureDistance = 0;
			int i = 0;
			foreach (CatalystOpponent.FsCaLogItem log_item in logitems)
			{
				BrarelioUsbDllWrapper.tBrarelioUSB_TripPoint item = new Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripPoint();
				// Each point stores the distance since the previous sample, multiplied by 100:
				// positions 10.0 then 10.25 give 1000 and then 25.
				item.uiDistIncr = (ushort)((log_item.position - runDepartureDistance)*100.0f);
				runDepartureDistance = log_item.position;

				// The run holds tenths of a watt, the device whole watts (the import multiplies by 10).
				item.uiPower = (ushort)(log_item.wattage / 10);
				item.ucCadence = log_item.cadence;
				item.ucHeart = log_item.heartRate;
				// Points are written in list order, starting at index 0.
				my_trip_struct.aTripPoints.set_point_at(i, item);
				i++;
			}
		}

		public BrarelioUsbDllWrapper.tBrarelioUSB_TripMax to_tacxusb_struct()
		{
			return my_trip_struct;
		}

		public int get_lazy_value()
		{
			return my_lazy_value;
		}
	}
}

namespace Fortius
{
	using Fortius.core.common;
	using Fortius.core.user;

	/// <summary>
	/// The members the screens use as properties, over the get_ methods of Opponent.
	/// In namespace Fortius, so that every screen finds them, also where it names the class in full.
	/// </summary>
	public static class OpponentProperties
	{
		/// <summary>
		/// Each property calls the getter on every read, so no value is cached.
		/// </summary>
		extension(Opponent opponent)
		{
			public User user { get {return opponent.get_user();} }
			public string date_string { get {return opponent.get_date_string();} }
		}
	}
}
