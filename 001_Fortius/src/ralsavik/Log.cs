using System;
using System.IO;

namespace ralsavik
{
	/// <summary>
	/// Simple singleton Log class.
	/// </summary>
	public class Log
	{
		protected StreamWriter my_logfile;
		protected static Log the_singleton = null;

		/// <summary>
		/// FileMode.Create empties any earlier log.txt at first use.
		/// </summary>
		protected Log()
		{
			FileStream log = new FileStream( "log.txt", FileMode.Create );
			my_logfile = new System.IO.StreamWriter( log );
			DateTime cur_time = DateTime.Now;
			my_logfile.WriteLine( cur_time.ToString( "F" ) );
		}

		private static void init()
		{
			// Not locked, so two threads logging first at once could each create a writer.
			if ( the_singleton == null )
				the_singleton = new Log();
		}

		/// <summary>
		/// Log a simple string to the logfile.
		/// </summary>
		/// <param name="text">The string to be written to the file.</param>
		public static void log( string text )
		{
			init();
			the_singleton.my_logfile.WriteLine( text );
			// Flushed every line so the file stays complete if the process ends.
			the_singleton.my_logfile.Flush();
		}
	}
}
