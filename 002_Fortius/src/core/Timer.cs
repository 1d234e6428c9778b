using System;
using System.Diagnostics;

namespace Fortius.core
{
	/// <summary>
	/// The application's timer, driven by the commands of DirectXTimer. Times are in seconds.
	/// Reset starts the application time at 0, Stop freezes it, Start lets it run on, Advance
	/// moves a stopped timer on by 0.1 s, GetElapsedTime gives the time since its previous call.
	/// Reset, Start, Stop and Advance return 0.
	/// </summary>
	public class Timer
	{
		protected static Stopwatch my_clock = Stopwatch.StartNew();
		protected static bool   my_stopped = false;
		protected static double my_base_time = 0.0;
		protected static double my_stop_time = 0.0;
		protected static double my_last_elapsed_time = 0.0;

		public static float TimerCommand(DirectXTimer command)
		{
			lock (my_clock)
			{
				double time;
				// A stopped timer keeps reporting the moment it was stopped (plus any advances).
				if (my_stopped)
					time = my_stop_time;
				else
					time = my_clock.Elapsed.TotalSeconds;

				switch (command)
				{
					case DirectXTimer.Reset:
						my_base_time = time;
						my_last_elapsed_time = time;
						my_stop_time = 0.0;
						my_stopped = false;
						return 0.0f;

					case DirectXTimer.Start:
						if (my_stopped)
							my_base_time += my_clock.Elapsed.TotalSeconds - my_stop_time;
						my_stop_time = 0.0;
						my_last_elapsed_time = my_clock.Elapsed.TotalSeconds;
						my_stopped = false;
						return 0.0f;

					case DirectXTimer.Stop:
						if (!my_stopped)
						{
							my_stop_time = time;
							my_last_elapsed_time = time;
							my_stopped = true;
						}
						return 0.0f;

					case DirectXTimer.Advance:
						my_stop_time += 0.1;
						return 0.0f;

					case DirectXTimer.GetAbsoluteTime:
						return (float) my_clock.Elapsed.TotalSeconds;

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
