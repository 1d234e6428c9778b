using System;
using System.Diagnostics;

namespace Fortius.core
{
	/// <summary>
	/// The application's timer, driven by the commands of DirectXTimer. Times are in seconds.
	/// Reset starts the application time at 0 and returns 0, GetElapsedTime gives the time since
	/// its previous call (or the Reset).
	/// </summary>
	public class Timer
	{
		protected static Stopwatch my_clock = Stopwatch.StartNew();
		protected static double my_base_time = 0.0;
		protected static double my_last_elapsed_time = 0.0;

		public static float TimerCommand(DirectXTimer command)
		{
			lock (my_clock)
			{
				double time = my_clock.Elapsed.TotalSeconds;
				switch (command)
				{
					case DirectXTimer.Reset:
						my_base_time = time;
						my_last_elapsed_time = time;
						return 0.0f;

					case DirectXTimer.GetApplicationTime:
						return (float) (time - my_base_time);

					case DirectXTimer.GetElapsedTime:
						double elapsed = time - my_last_elapsed_time;
						my_last_elapsed_time = time;
						return (float) elapsed;
				}
				return -1.0f;
			}
		}
	}
}
