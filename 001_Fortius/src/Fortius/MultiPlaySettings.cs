/*
 * Holds the multiplayer options as public fields and persists them through the RegSettings base
 * under the "MultiPlayer" name. The constructor tries Load first and, if that throws, assigns a
 * full set of defaults and saves them. instance() lazily creates one shared object, so every
 * caller reads and writes the same field values.
 */
using Microsoft.Win32;
using System.Windows.Forms;

namespace Fortius
{
	public class MultiPlaySettings : RegSettings
	{
		//--- singleton -----------------------------------------
		private static MultiPlaySettings our_instance = null;
       
        public bool EddyBrakeAllowed;
        public bool FinishQuit;
        public int GameMode;
        public int GameType;
        public string Info;
        public bool IsInternet;
        public bool IsMultiplayer;
        public bool IsServer;
        public bool MotorBrakeAllowed;
        public string Password;
        public int Port;
        public string ServerIP;
        public string ServerName;
        public bool ServerOnly;
        public int SessionID;
        public int StartTime;
        public int OppoCount;
        public int ReturnCode;
        public string LastIP;
        public int LastPort;
        public bool IsBot;
        public bool IsFitness;

		//--- constructor -----------------------------------------
        public MultiPlaySettings()
            : base("MultiPlayer")
        {
            try
            {
                // Any exception from Load is caught below, so construction itself does not fail
                // because of stored values.
                Load();
            }
            catch
            {
                // strings are "" on load-error -> initalize with default valies
                EddyBrakeAllowed = false;
                FinishQuit = false;
                GameMode = 0;
                GameType = 0;
                Info = "";
                IsInternet = false;
                IsMultiplayer = false;
                IsServer = false;
                MotorBrakeAllowed = false;
                Password = "";
                Port = 7328;
                ServerIP = "";
                ServerName = "";
                ServerOnly = false;
                SessionID = 0;
                StartTime = 900;
                OppoCount = 4;
                ReturnCode = 0;
                LastIP = "0.0.0.0";
                LastPort = 7328;
                IsBot = false;
                IsFitness = false;
                // The defaults are written back, so the next construction can load a complete set
                // instead of failing again.
                Save();
            }
        }

		//--- singleton returner --------------------------------------------
		public static MultiPlaySettings instance ()
		{
			// The first call constructs the object, which loads or writes defaults; later calls
			// return that same object, so a change made by one caller is seen by all.
			if (our_instance == null)
				our_instance = new MultiPlaySettings ();

			return our_instance;
		}
	}
}
