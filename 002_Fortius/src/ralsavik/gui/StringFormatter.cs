using System;

namespace ralsavik.gui
{
	/// <summary>
	/// All kinds of converts to create formatted strings
	/// </summary>
	public class StringFormatter
	{
		/// <summary>
		/// constructor, can't be build as we make this a static
		/// </summary>
		private StringFormatter()
		{	
		}

		/// <summary>
		/// Value to get miles when being multiplied by km
		/// </summary>
		protected static readonly double KM_TO_MI = 0.621371192;

		/// <summary>
		/// When true, use KM, when false use MI
		/// </summary>
		public static bool is_using_km = false;

		/// <summary>
		/// Convert Km to Miles
		/// </summary>
		/// <param name="km">the km value</param>
		/// <returns>the value expressed in miles</returns>
		public static double km_to_mi(double km)
		{
			// Multiplying by this factor gives miles, so 10 km becomes about 6.21 mi.
			return km * KM_TO_MI;
		}

		/// <summary>
		/// Convert Miles to Km
		/// </summary>
		/// <param name="mi">the Mi value</param>
		/// <returns>the value expressed in Km</returns>
		public static double mi_to_km(double mi)
		{
			// This is the inverse of km_to_mi, so a round trip returns the input apart from
			// floating point error.
			return mi / KM_TO_MI;
		}

		/// <summary>
		/// Convert inches to mm
		/// </summary>
		/// <param name="inch">the inch value</param>
		/// <returns>the value expressed in mm</returns>
		public static double inch_to_mm(double inch)
		{
			// Dividing by inches per mm gives mm, so 1 inch becomes about 25.4 mm.
			return inch / 0.0393700787;
		}

		/// <summary>
		/// Convert from mm to inch
		/// </summary>
		/// <param name="mm">the mm value</param>
		/// <returns>the value expressed in inches</returns>
		public static double mm_to_inch(double mm)
		{
			return mm * 0.0393700787;
		}

		/// <summary>
		/// Format an amount of seconds so that it is visually representive
		/// to a timer (e.g. hh:mm:ss)
		/// </summary>
		/// <param name="seconds">the amount of seconds</param>
		/// <returns>a string formatted</returns>
		public static string format_time(int seconds, bool display_hour)
		{
			int sec = seconds % 60;
			int min = ((seconds-sec)/60) % 60;
			// Subtracting min (a minute count, not seconds) still gives whole hours, because it is
			// at most 59 and the division truncates. For example, 3725 s gives sec 5, min 2 and
			// hou 1.
			int hou = (seconds - min - sec) / 3600;

			string sec_s = sec.ToString();
			string min_s = min.ToString();

			// Pads to two digits, so 5 becomes "05". Hours are never padded.
			if (sec_s.Length < 2)
			{
				sec_s = sec_s.Insert(0, "0");
			}
			if (min_s.Length < 2)
			{
				min_s = min_s.Insert(0, "0");
			}

			// Without the hour part, whole hours are dropped, so 3725 s shows as "02:05" and not
			// "62:05".
			if (display_hour)
			{
				return hou + ":" + min_s + ":" + sec_s;
			}
			else
			{
				return min_s + ":" + sec_s;
			}
		}

		/// <summary>
		/// Format an amount of meters into a string representation
		/// of the km
		/// </summary>
		/// <param name="meters">the amount of meters to convert</param>
		/// <returns>a string of kilometers (eg 12.0)</returns>
		public static string format_km_from_meters(int meters)
		{
			string my_var = meters.ToString();

			// Pads to at least four digits, so the two dropped digits and the one digit before the
			// point always exist. 50 m becomes "0050" and then "0.0".
			while (my_var.Length < 4)
			{
				my_var = "0" + my_var;
			}
			// Dropping the last two digits truncates to hundreds of metres, and the point then
			// goes before the last digit. 12345 m becomes "123" and then "12.3".
			my_var = my_var.Substring(0, my_var.Length - 2);
			my_var = my_var.Insert(my_var.Length-1, ".");

			return my_var;
		}

		/// <summary>
		/// Format an amount of meters into a string representation
		/// of the mi
		/// </summary>
		/// <param name="meters">the amount of meters to convert</param>
		/// <returns>a string of miles (e.g. 1.0)</returns>
		public static string format_mi_from_meters(int meters)
		{
			// Prepare string, prevent rounding problems by adding 0.005 miles
			string my_var = ((int)(meters*KM_TO_MI) + 5).ToString();
			// meters * KM_TO_MI counts thousandths of a mile. The +5 rounds before two digits are
			// cut, so 1609 m gives 999 + 5 = 1004, then "10", then "1.0".
			while (my_var.Length < 4)
			{
				my_var = "0" + my_var;
			}
			my_var = my_var.Substring(0, my_var.Length - 2);
			my_var = my_var.Insert(my_var.Length-1, ".");
            
			return my_var;
		}
		
		/// <summary>
		/// Format an amount of meters so that it is visually representive
		/// to a distance (e.g. km or mi)
		/// </summary>
		/// <param name="meters">the amount of meters</param>
		/// <returns>a string formatted</returns>
		public static string format_distance(int meters)
		{
			// Reads the static unit flag on every call, so changing is_using_km affects all later
			// output.
			if (is_using_km)
			{
				return format_km_from_meters(meters) + " km";
			}
			else
			{
				return format_mi_from_meters(meters) + " mi";
			}
		}
	}
}
