using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Fortius
{
	public class Logger
	{
		public enum Severity {None, Info, Warning, Error};

		/// <summary>
		/// Fixed beside the executable; the static initialiser opens it, truncating it, when the
		/// class is first used.
		/// </summary>
		private static string LogFileName = System.IO.Path.Combine(
			System.Windows.Forms.Application.StartupPath, "menu_log.txt");

		private static TextWriterTraceListener LogFileListener =
			new TextWriterTraceListener(
			File.Open(LogFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));

		private static DefaultTraceListener DebugConsoleListener = null;

		public Logger()
		{

		}

		public static void LogLine(string line, Severity type, bool DebugOnly)
		{
			switch(type)
			{
				case Severity.Info:
					line = "Info: " + line;
					break;
				case Severity.Warning:
					line = "Warning: " + line;
					break;
				case Severity.Error:
					line = "Error: " + line;
					break;
			}
      
			// Both branches write the same way, so DebugOnly does not change the output.
			if (DebugOnly)
			{
				Trace.WriteLine(line);
			}
			else
			{
				Trace.WriteLine(line);
			}
		}

        public static void LogFileClose()
        {
            LogFileListener.Flush();
            LogFileListener.Close();
            Trace.Listeners.Remove(LogFileListener);
        }

		/// <summary>
		/// Enables the console listener before closing the file, so the dump below reaches the
		/// console.
		/// </summary>
		public static void CloseLogFile()
		{
			//make sure we log to console, also in release
			LogToDebugConsole(true);

			LogFileListener.Flush();
			LogFileListener.Close();
			Trace.Listeners.Remove(LogFileListener);

			//dump logfile
			//whith this mechanism we don't need a transparent console
			//which may hide a splashscreen (we could fix this, too, of course)
			if(DebugConsoleListener!=null&&
				!Trace.Listeners.Contains(DebugConsoleListener))
			{
				Trace.WriteLine("### dump logfile content (start) ###");
				using(StreamReader sr=File.OpenText(LogFileName))
				{
					Trace.WriteLine(sr.ReadToEnd());
				}
				Trace.WriteLine("### dump logfile content (end) ###");
			}
		}

		public static void LogToDebugConsole(bool logToConsole)
		{
			//init, once
			if(DebugConsoleListener == null)
			{
				// Captures the framework's default listener once, so it can be removed and added
				// again later.
				for(int ctr = 0; ctr < Trace.Listeners.Count; ctr ++)
				{
					if(Trace.Listeners[ctr] is System.Diagnostics.DefaultTraceListener)
					{
						DebugConsoleListener = Trace.Listeners[ctr] as DefaultTraceListener;
						break;
					}
				}
			}
			//we always log to our logfile
			//with this mechanism we can dump it anytime
			if(!Trace.Listeners.Contains(LogFileListener))
			{
				Trace.WriteLine("### LOGFILE OUTPUT ENABLED ###");
				Trace.Listeners.Add(LogFileListener);
			}
			//no, we add/remove the debug window listener as we need
			if(logToConsole)
			{
				if(DebugConsoleListener!=null&&
					!Trace.Listeners.Contains(DebugConsoleListener))
				{
					Trace.Listeners.Add(DebugConsoleListener);
				}
			}
			else
			{
				Trace.Listeners.Remove(DebugConsoleListener);
			}
		}

		public static void WriteToFile(int eSeverity, string Message)
		{
			// Value must be a Severity value (0 to 3); any other passes through with no prefix.
			LogLine(Message, (Severity) eSeverity, false);
		}
	}
}
