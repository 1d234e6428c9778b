using System.IO;
using System.Threading;

namespace SingleInstance
{
	/// <summary>
	/// Lets only one copy of the program run: the first copy owns a named mutex, and a lock on a
	/// file in the temp folder, for as long as it lives. Mono's named mutexes hold only within one
	/// process; the file lock holds across processes there too.
	/// </summary>
	public class SingleApplication
	{
		/// <summary>
		/// Kept in static fields so the mutex and the lock are not collected (and so released) while
		/// the program runs.
		/// </summary>
		protected static Mutex our_mutex = null;
		protected static FileStream our_lock = null;

		/// <summary>
		/// False when another copy of the program already owns the mutex or the lock.
		/// </summary>
		public static bool Run()
		{
			bool created_new = false;
			our_mutex = new Mutex(true, "Brarelio.Fortius.Menu", out created_new);
			try
			{
				our_lock = new FileStream(Path.Combine(Path.GetTempPath(), "Brarelio.Fortius.Menu.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
				our_lock.Lock(0, 1);
			}
			catch (IOException)
			{
				created_new = false;
			}
			if (!created_new)
			{
				our_mutex.Close();
				our_mutex = null;
			}
			return created_new;
		}
	}
}
