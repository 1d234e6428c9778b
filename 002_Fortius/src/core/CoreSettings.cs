using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Fortius.core
{
	/// <summary>
	/// Singleton class met alle instellingen van het core package.
	/// </summary>
	[XmlRoot ("coresettings")]
	public class CoreSettings
	{
	  /// <summary>
	  /// Holds the one shared instance; load() replaces it with the object read from the XML file,
	  /// so references taken before load() may point to a discarded object.
	  /// </summary>
	  protected static CoreSettings the_singleton = null;

		/// <summary>
		/// De gegevens van het systeem m.b.t. projectie, personen en code.
		/// </summary>
		[XmlElement ("systeem_opties")]
		 public SysteemOpties my_system_options;

		/// <summary>
		/// Het catalystprogramma dat de fortius in zijn geheugen heeft geladen.
		/// </summary>
		[XmlElement ("current_catalyst_programma")]
		 public int my_current_catalyst_program;
		/// <summary>
		/// Het rlvprogramma dat de fortius in zijn geheugen heeft geladen.
		/// </summary>
		[XmlElement ("current_rlv_programma")]
		 public int my_current_rlv_program;
		/// <summary>
		/// Het rlvparcours dat de fortius in zijn geheugen heeft geladen.
		/// </summary>
		[XmlElement ("current_rlv_parcours")]
		 public int my_current_rlv_parcours;

		/// <summary>
		/// De windrichting in I-magic
		/// </summary>
		[XmlElement ("soldetro_windrichting")]
		 public int my_soldetro_winddirection;
		/// <summary>
		/// De windkracht in I-magic
		/// </summary>
		[XmlElement ("soldetro_windkracht")]
		 public int my_soldetro_windspeed;
		/// <summary>
		/// Het weer in I-magic
		/// </summary>
		[XmlElement ("soldetro_weer")]
		 public int my_soldetro_weather;
		/// <summary>
		/// 0 = day, 1 = night
		/// </summary>
		[XmlElement ("soldetro_dag_nacht")]
		 public int my_soldetro_day_night = 0;
		/// <summary>
		/// De camerastand in I-magic
		/// </summary>
		[XmlElement ("soldetro_camerastand")]
		 public int my_soldetro_camerastand = 0;
		/// <summary>
		/// De botsingen in I-magic
		/// </summary>
		[XmlElement ("soldetro_bostingen")]
		 public int my_soldetro_collisions = 0;
		/// <summary>
		/// 0=road, 1=mountain bike
		/// </summary>
		[XmlElement ("soldetro_fiets")]
		 public int my_soldetro_bike = 0;
		/// <summary>
		/// 0=signalled, 1=following
		/// </summary>
		[XmlElement ("soldetro_positierenners")]
		 public int my_soldetro_cyclist_pos = 0;
		/// <summary>
		/// the guide, I-magic only
		/// </summary>
		[XmlElement ("soldetro_gids")]
		 public int my_soldetro_guide = 0;
		/// <summary>
		/// Het stuur in I-magic
		/// </summary>
		[XmlElement ("soldetro_stuur")]
		 public int my_soldetro_steer = 0;
		/// <summary>
		/// 0=no, 1=yes
		/// </summary>
		[XmlElement ("soldetro_trainingsinfo")]
		 public int my_soldetro_traininginfo = 0;
		/// <summary>
		/// 0 = from file, 1 = from user.
		/// </summary>
		[XmlElement ("catalyst_video")]
		 public int my_catalyst_video = 0;
		/// <summary>
		/// 0 = from file, 1 = from user.
		/// </summary>
		[XmlElement ("catalyst_trainingsinfo_per")]
		 public int my_catalyst_traininginfo_per = 0;
		/// <summary>
		/// 0 = from file, 1..19 = user
		/// </summary>
		[XmlElement ("catalyst_trainingsinfo")]
		 public int my_catalyst_traininginfo = 0;
		/// <summary>
		/// De diagramweergave. 0 = video.
		/// </summary>
		[XmlElement ("catalyst_scherm")]
		 public int my_catalyst_screen = 0;
		/// <summary>
		/// Het geluid0=uit, 1 = aan
		/// </summary>
		[XmlElement ("catalyst_geluid")]
		 public int my_catalyst_sound = 0;
		/// <summary>
		/// De lengte van de countdown in catalyst.
		/// </summary>
		[XmlElement ("catalyst_countdown")]
		 public int my_catalyst_countdown = 10;
		/// <summary>
		/// Of de hartslagaanduiding aanstaat.
		/// </summary>
		[XmlElement ("catalyst_hartslag")]
		 public int my_catalyst_heartbeat = 0;
		/// <summary>
		/// De onderbegrenzing voor de hartslag.
		/// </summary>
		[XmlElement ("catalyst_hartslag_onder")]
		 public int my_catalyst_heartbeat_low = 90;
		/// <summary>
		/// De bovenbegrenzing voor de hartslag.
		/// </summary>
		[XmlElement ("catalyst_hartslag_boven")]
		 public int my_catalyst_heartbeat_high = 180;
		/// <summary>
		/// De afstelling voor links voor de steering.
		/// </summary>
		[XmlElement ("stuur_links")]
		 public int my_steering_left = 0;
		/// <summary>
		/// De afstelling voor recht voor de steering.
		/// </summary>
		[XmlElement ("stuur_recht")]
		 public int my_steering_straight = 0;

		/// <summary>
		/// Singleton accessor; laadt de instellingen bij het eerste gebruik.
		/// </summary>
		public static CoreSettings instance ()
		{
			// Lazy creation on first use. There is no locking, so two threads arriving together
			// could each build and load an instance.
			if ( the_singleton == null )
			{
				the_singleton = new CoreSettings();
				// load() assigns a freshly deserialized object to the_singleton, so the object
				// created just above is kept only when the settings file is missing. The recursive
				// instance() calls inside load() return at once because the_singleton is already
				// non-null here.
				the_singleton.load();
			}
			return the_singleton;
		}

    /// <summary>
    /// The parameterless constructor is also what XmlSerializer uses, so my_system_options is never
    /// null, even when the XML has no systeem_opties element.
    /// </summary>
    public CoreSettings ()
		{
			my_system_options = new SysteemOpties();
		}

		/// <summary>
		/// Store the settings in a XML file.
		/// </summary>
		public void save()
		{
			// Takes the program index from Catalyst before writing, so the file records the
			// program that is actually selected rather than a stale field value.
			my_current_catalyst_program = Fortius.core.catalyst.Catalyst.instance().get_selected_program_index();
			XmlSerializer the_serializer = new XmlSerializer (typeof ( Fortius.core.CoreSettings ) );
			// The path is relative, so the file lands under the current working directory. The
			// writer is not in a using block, so an exception in Serialize leaves it open.
			System.IO.TextWriter the_writer = new	System.IO.StreamWriter("fortius\\settings.xml");

			// Serializes the singleton rather than this; calling save() on any other instance
			// still writes the shared settings.
			the_serializer.Serialize(the_writer , CoreSettings.the_singleton ) ;
			the_writer.Close();
		}
		/// <summary>
		/// Load the settings from the XML file
		/// </summary>
		public void load()
		{
			// Only a missing file is caught, and it leaves the defaults in place. Malformed XML or
			// a missing folder propagates to the caller.
			try
			{
				Trace.WriteLine("loading CoreSettings");
				Trace.Flush();
				XmlSerializer the_serializer = new XmlSerializer ( typeof ( Fortius.core.CoreSettings ) ) ;
				System.IO.TextReader the_reader = new	System.IO.StreamReader("fortius\\settings.xml");

				// The deserialized object replaces the singleton outright. Every field the XML
				// lacks gets its field-initializer default.
				CoreSettings.the_singleton = ( Fortius.core.CoreSettings ) the_serializer.Deserialize(the_reader);
				the_reader.Close();
				// The registry is read after the XML, so registry values override what the file
				// holds for the same settings.
				CoreSettings.instance().my_system_options.read_from_registry();
				CoreSettings.instance().read_catalyst_from_registry();
				// Runs after the Catalyst read, so the shared fields my_catalyst_sound,
				// my_catalyst_countdown and the heartbeat values end up with the soldeTro registry
				// values.
				CoreSettings.instance().read_soldetro_from_registry();
				// Selection and activation happen last, so they use the program index that was
				// just read from the file.
				Fortius.core.catalyst.Catalyst.instance().select_program(CoreSettings.instance().my_current_catalyst_program);
				Fortius.core.catalyst.Catalyst.instance().activate_selected();
				Trace.WriteLine("loading CoreSettings done");
				Trace.Flush();
			}
			catch (System.IO.FileNotFoundException e)
			{
				Trace.WriteLine(e.ToString());
				Trace.Flush();
			}
		}

		/// <summary>
		/// Store the settings in the system registry
		/// </summary>
		public void write_to_registry()
		{
			my_system_options.write_to_registry();
		}
		/// <summary>
		/// Read the catalyst settings from the system registry.
		/// </summary>
		public void read_catalyst_from_registry()
		{
			try
			{
				RegSettings regsettings = new RegSettings ("Catalyst");
				int value = 0;
				// The registry keeps several flags inverted relative to these fields. For example,
				// a stored 0 for trainingsinfop becomes 1 in my_catalyst_traininginfo_per.
				regsettings.Load("VideoMode", ref my_catalyst_video);

				// Trainingsinfo
				regsettings.Load("trainingsinfop", ref value);
				// The inverse of the mapping used in write_catalyst_to_registry; the two must
				// change together.
				my_catalyst_traininginfo_per = (value == 0) ? 1 : 0;
				regsettings.Load("trainingsinfo", ref my_catalyst_traininginfo);
				// Display Mode (video/diagram)
				regsettings.Load("DiagramMode", ref value);
				// The same variable value is reused for each key; it is reassigned by each Load
				// before it is read.
				my_catalyst_screen = (value == 0) ? 1 : 0;
				regsettings.Load("SoundOn", ref value);
				my_catalyst_sound = (value == 0) ? 1 : 0;
				// Countdown
				regsettings.Load("countdown", ref my_catalyst_countdown);
				read_heartbeat_from_reg();
			}
			catch (System.Exception e)
			{
				Trace.WriteLine(e.ToString());
				Trace.Flush();
			}
		}

		/// <summary>
		/// Store the catalyst settings in the system registry
		/// </summary>
		public void write_catalyst_to_registry()
		{
			// System options are written first, so they are saved even if a later Catalyst write
			// throws. This method has no try/catch.
			this.my_system_options.write_to_registry();
			RegSettings regsettings = new RegSettings ("Catalyst");

			regsettings.Save("VideoMode", this.my_catalyst_video);
			// Each of these flags is stored inverted: a field value of 1 is written as 0 and a
			// value of 0 as 1, mirroring read_catalyst_from_registry.
			regsettings.Save("trainingsinfop", (this.my_catalyst_traininginfo_per != 0) ? 0 : 1);
			regsettings.Save("trainingsinfo", this.my_catalyst_traininginfo);
			regsettings.Save("DiagramMode", (this.my_catalyst_screen != 0) ? 0 : 1);
			regsettings.Save("SoundOn", (this.my_catalyst_sound != 0) ? 0 : 1);
			regsettings.Save("countdown", this.my_catalyst_countdown);
			// Heartbeat settings are written to both the Catalyst and soldeTro keys; see
			// write_heartbeat_to_reg.
			write_heartbeat_to_reg();
		}

		/// <summary>
		/// Read settings from registry
		/// </summary>
		public void read_soldetro_from_registry()
		{
		 try
		 {
			RegSettings regsettings = new RegSettings ("soldeTro");
			// -1 is the "not calibrated" marker that steer_is_init tests. It is set before the
			// Load calls so that it is the starting value for steering.
			my_steering_left = -1;
			my_steering_straight = -1;

			// Steering
			regsettings.Load("steerleft", ref my_steering_left);
			regsettings.Load("steermiddle", ref my_steering_straight);
			regsettings.Load("cameraposition", ref my_soldetro_camerastand);
			// The soldeTro key stores these flags inverted. 1 - x maps 0 to 1 and 1 to 0, matching
			// the 1 - x used when writing; only a value that the key holds is inverted.
			if (regsettings.Load("collisions", ref my_soldetro_collisions))
				my_soldetro_collisions = 1 - my_soldetro_collisions;
			regsettings.Load("bike", ref my_soldetro_bike );
			// The same field as the Catalyst sound setting, so reading soldeTro overwrites the value
			// read from the Catalyst key.
			if (regsettings.Load("sound", ref my_catalyst_sound))
				my_catalyst_sound = 1 - my_catalyst_sound;
			if (regsettings.Load("cyclistspos", ref my_soldetro_cyclist_pos ))
				my_soldetro_cyclist_pos = 1 - my_soldetro_cyclist_pos;
			if (regsettings.Load("traininginfo", ref my_soldetro_traininginfo ))
				my_soldetro_traininginfo = 1 - my_soldetro_traininginfo;
			if (regsettings.Load("guide", ref my_soldetro_guide ))
				my_soldetro_guide = 1 - my_soldetro_guide;
			// The countdown is shared with Catalyst; the soldeTro value wins when both are read.
			regsettings.Load("countdown", ref my_catalyst_countdown );
			if (regsettings.Load("steer", ref my_soldetro_steer ))
				my_soldetro_steer = 1 - my_soldetro_steer;
			regsettings.Load("winddirection", ref my_soldetro_winddirection);
			regsettings.Load("windstrength", ref my_soldetro_windspeed);
			regsettings.Load("weather", ref my_soldetro_weather);
			regsettings.Load("daynight", ref my_soldetro_day_night);
			// Heartbeat is always read from the Catalyst key, even during the soldeTro read.
			read_heartbeat_from_reg();
		 }
		 catch (System.Exception e)
		 {
			Trace.WriteLine(e.ToString());
			Trace.Flush();
		 }
		}
		protected void read_heartbeat_from_reg ()
		{
				RegSettings regsettings = new RegSettings ("Catalyst");
				// Seeds value with the current flag in its stored, inverted form, so the flag
				// round-trips unchanged as 1 - (1 - x).
				int value = 1 - my_catalyst_heartbeat;
				regsettings.Load ("PulseOn", ref value);
				// The stored value is inverted: 0 in the registry means the heartbeat display is
				// on.
				my_catalyst_heartbeat = (value == 0) ? 1 : 0;
				regsettings.Load ("heartbeatlow", ref my_catalyst_heartbeat_low);
				regsettings.Load ("heartbeathigh", ref my_catalyst_heartbeat_high);
		}
		protected void write_heartbeat_to_reg ()
		{
				RegSettings regsettings = new RegSettings ("Catalyst");
				// The Catalyst and soldeTro keys both get inverted heartbeat flags: (x != 0) ? 0 : 1
				// and 1 - x give the same result for 0 and 1.
				regsettings.Save ("PulseOn", (this.my_catalyst_heartbeat != 0) ? 0 : 1);
				regsettings.Save ("heartbeatlow", this.my_catalyst_heartbeat_low);
				regsettings.Save ("heartbeathigh", this.my_catalyst_heartbeat_high);
				regsettings = new RegSettings("soldeTro");
				regsettings.Save ("heartbeat", 1 - this.my_catalyst_heartbeat);
				regsettings.Save ("heartbeatlow", this.my_catalyst_heartbeat_low);
				regsettings.Save ("heartbeathigh", this.my_catalyst_heartbeat_high);
		}
		/// <summary>
		/// Returneert true als de steering afgesteld is.
		/// </summary>
		public bool steer_is_init()
		{
			// The steering counts as calibrated when either stored position differs from the -1
			// marker set in read_soldetro_from_registry.
			return ( my_steering_left != -1 || my_steering_straight != -1) ;
		}
		/// <summary>
		/// Schrijf de steering-instellingen naar de registry.
		/// </summary>
		public void write_steer_to_registry()
		{
		 RegSettings regsettings = new RegSettings("soldeTro");
		 regsettings.Save("steerleft", my_steering_left);
		 regsettings.Save("steermiddle", my_steering_straight);
		}
		/// <summary>
		/// Store the I-magic settings in the system registry
		/// </summary>
		public void write_soldetro_to_registry()
		{
		 RegSettings regsettings = new RegSettings("soldeTro");
			regsettings.Save( "cameraposition" , my_soldetro_camerastand);
			regsettings.Save( "bike" , my_soldetro_bike );
			regsettings.Save( "sound" , 1-my_catalyst_sound );
			regsettings.Save( "cyclistspos" , 1-my_soldetro_cyclist_pos );
			regsettings.Save( "traininginfo" , 1-my_soldetro_traininginfo );
			regsettings.Save( "countdown" , my_catalyst_countdown );
			// Without an attached steering unit, steer, guide and collisions are forced to a
			// stored 0. After the 1 - x inversion on the next read, that becomes 1 in the fields.
			if ( FortiusDevice.instance().get_fortius_device().steer_is_attached() )
			{
				regsettings.Save( "steer" , 1-my_soldetro_steer );
				regsettings.Save( "guide" , 1-my_soldetro_guide );
				regsettings.Save( "collisions" , 1-my_soldetro_collisions );
			}
			else
			{
				regsettings.Save( "steer" , 0 );
				regsettings.Save( "guide" , 0 );
				regsettings.Save( "collisions" , 0 );
			}
			regsettings.Save( "winddirection" , my_soldetro_winddirection);
			regsettings.Save( "windstrength" , my_soldetro_windspeed);
			regsettings.Save( "weather" , my_soldetro_weather);
			regsettings.Save( "daynight" , my_soldetro_day_night);
			// Steering calibration is saved again here, so write_steer_to_registry is not needed
			// after this call.
			regsettings.Save("steerleft", my_steering_left);
			regsettings.Save("steermiddle", my_steering_straight);
			write_heartbeat_to_reg();
		}
	}
}
