namespace Fortius
{
	/// <summary>
	/// The program's display settings, read from the registry once at first use. AdapterCtrl sets
	/// up the Direct3D frame buffer from Video.
	/// </summary>
	public class Settings
	{
		public VideoSettings Video;

		protected static Settings the_singleton = null;

		protected Settings()
		{
			// Values absent from the registry, or a registry that cannot be read, keep the
			// defaults VideoSettings sets.
			Video = new VideoSettings();
			try
			{
				Video.Load();
			}
			catch (System.Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e);
			}
		}

		public static Settings GetInstance()
		{
			if (the_singleton == null)
				the_singleton = new Settings();
			return the_singleton;
		}
	}
}
