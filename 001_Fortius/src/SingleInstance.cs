using System.Threading;

namespace SingleInstance
{
	/// <summary>
	/// Lets only one copy of the program run: the first copy owns a named mutex for as long as it
	/// lives.
	/// </summary>
	public class SingleApplication
	{
		/// <summary>
		/// Kept in a static field so the mutex is not collected (and so released) while the program
		/// runs.
		/// </summary>
		protected static Mutex our_mutex = null;

		/// <summary>
		/// False when another copy of the program already owns the mutex.
		/// </summary>
		public static bool Run()
		{
			bool created_new = false;
			our_mutex = new Mutex(true, "Brarelio.Fortius.Menu", out created_new);
			if (!created_new)
			{
				our_mutex.Close();
				our_mutex = null;
			}
			return created_new;
		}
	}
}
