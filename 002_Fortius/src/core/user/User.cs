/*
 * Holds one rider's profile: name, team, sex, birthday, weight, height, heart-rate limits and five
 * heart zones, plus email, country and notes in an ExtraInfo object. The profile is filled from,
 * and turned back into, the Cyclist.FsCyclist record of a user file and the trainer's USB user
 * record. It is also written to the registry, and the extra info goes to an XML file beside the
 * user file, named with ".xtr" appended. Setters clamp values into fixed ranges. The calc_ methods
 * derive default heart values from age and sex, and two flags record whether max and threshold
 * were set by hand, which selects the zone percentages.
 */
using System;
using System.Management;
using System.Diagnostics;
using System.Xml.Serialization;
using System.IO;
using Fortius.brarelio;

namespace Fortius.core.user
{
	/// <summary>
	/// Description of User.
	/// </summary>
	public partial class User : IComparable
	{
		#region member variables

		/// <summary>
		/// When set, save writes nothing.
		/// </summary>
		public bool my_is_readonly = false;

		protected string my_name = "";
		protected string my_team = "";

		protected bool my_is_male = true;
		protected System.DateTime my_birthday;
		/// <summary>
		/// Always kept in kilograms. get_weight and set_weight convert when the settings choose
		/// pounds.
		/// </summary>
		protected double my_weight = 75;  // kilos
		protected double my_length = 0;    // centimeters
		/// <summary>
		/// Set true by set_heart_max and set_heart_omslag and false by calc_heart_max and
		/// calc_heart_turn. calc_heart_zones uses the higher percentages only when both are true.
		/// </summary>
		protected bool my_heart_max_is_custom;
		protected bool my_heart_omslag_is_custom;
		protected int my_heart_max = 0;
		protected int my_heart_rust = 0;
		protected int my_heart_omslag = 0;
		/// <summary>
		/// Zones 1 to 5 are stored at indexes 0 to 4.
		/// </summary>
		protected int[] my_heart_zones = new int[5];

		/// <summary>
		/// Serialized on its own, as XML, to the ".xtr" file next to the user file.
		/// </summary>
		[XmlRoot("extrainfo")]
		public class ExtraInfo
		{		
			[XmlElement("email")]    public string my_email = "";
			[XmlElement("country")]  public string my_country = "";
			[XmlElement("notes")]    public string my_notes = "";
		}

		protected ExtraInfo my_extra_info = new ExtraInfo();

		#endregion
		#region constructors

		public User()
		{
		}

		public User(BrarelioUsbDllWrapper.tBrarelioUSB_User user_struct, string teamname)
		{
			assign(user_struct, teamname);
		}

		/// <summary>
		/// Sex 0 means male. An invalid stored date is swallowed, so the birthday keeps its
		/// previous value, DateTime's default for a new user. Weight is taken unclamped, while
		/// height and heart values are clamped. Setting max and threshold marks both as custom.
		/// </summary>
		public User(Cyclist.FsCyclist cyclist)
		{
			set_team_name(cyclist.szTeam);
			set_name(cyclist.szName);
			set_weight_in_kg(cyclist.fWeight);
			set_male(cyclist.Sex == 0);
			set_length((double) cyclist.fLength);
			try {set_birthday(new System.DateTime((int) cyclist.Year, cyclist.Month, cyclist.Day));}
			catch(Exception){}
			set_heart_max(cyclist.nHFmax);
			set_heart_rest(cyclist.nHFmin);
			set_heart_omslag(cyclist.nHFturnover);
			set_heart_zone(1, cyclist.nHF1);
			set_heart_zone(2, cyclist.nHF2);
			set_heart_zone(3, cyclist.nHF3);
			set_heart_zone(4, cyclist.nHF4);
			set_heart_zone(5, cyclist.nHF5);
			set_email(cyclist.szMail);
			set_country(cyclist.szCountry);
			set_notes(cyclist.szNotes);
		}

        #endregion
		#region file i/o

		/// <summary>
		/// Returns null when Cyclist.load yields null. Otherwise the extra info is read from the
		/// same name with ".xtr" appended.
		/// </summary>
		public static User from_usrf_file(string filename)
		{
			Cyclist.FsCyclist fs_cyclist = Cyclist.load(filename);
			if (fs_cyclist != null)
			{
				User result = new User(fs_cyclist);
				result.load_extra_info(filename+".xtr");
				return result;
			}
			return null;
		}

		/// <summary>
		/// Only a missing file is ignored, keeping the current extra info. Other failures, such as
		/// a missing directory or malformed XML, propagate.
		/// </summary>
		public void load_extra_info(string filename)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(ExtraInfo));
				TextReader reader = new StreamReader(filename);
				my_extra_info = (ExtraInfo) serializer.Deserialize(reader);
				reader.Close();
			}
			catch (FileNotFoundException)
			{
				// ignore missing extra info
			}
		}

		public void save_extra_info(string filename)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(ExtraInfo));
				TextWriter writer = new StreamWriter(filename);
				serializer.Serialize(writer, my_extra_info);
				writer.Close();
			}
			catch (FileNotFoundException e)
			{
				Trace.WriteLine(e);
				Trace.Flush();
			}
		}

		/// <summary>
		/// The cyclist record and the ".xtr" file are written as two separate files.
		/// </summary>
		public void save(string filename)
		{
			if (my_is_readonly) return; // ignore readonly users
			Cyclist.save(filename, to_cyclist_struct());
			save_extra_info(filename + ".xtr");
		}

		#endregion

		/// <summary>
		/// Values are copied into this user's own ExtraInfo object and zone array, so the two users
		/// share no mutable state afterwards.
		/// </summary>
		public void assign(User new_user)
		{
			this.my_is_readonly = new_user.my_is_readonly;
			this.my_name        = new_user.my_name;
			this.my_team        = new_user.my_team;
			this.my_is_male     = new_user.my_is_male;
			this.my_birthday    = new_user.my_birthday;
			this.my_weight      = new_user.my_weight;
			this.my_length      = new_user.my_length;
			this.my_heart_max   = new_user.my_heart_max;
			this.my_heart_rust  = new_user.my_heart_rust;
			this.my_heart_omslag = new_user.my_heart_omslag;
			this.my_heart_max_is_custom = new_user.my_heart_max_is_custom;
			this.my_heart_omslag_is_custom = new_user.my_heart_omslag_is_custom;
			this.my_extra_info.my_email = new_user.my_extra_info.my_email;
			this.my_extra_info.my_country = new_user.my_extra_info.my_country;
			this.my_extra_info.my_notes = new_user.my_extra_info.my_notes;
			for (int i = 0; i < 5; ++i)
				this.my_heart_zones[i] = new_user.my_heart_zones[i];
		}

		/// <summary>
		/// Takes over the fields a user record of the trainer holds; the extra info is kept.
		/// </summary>
		public void assign(BrarelioUsbDllWrapper.tBrarelioUSB_User user_struct, string teamname)
		{
			set_name(user_struct.szUserName);
			set_team_name(teamname);
			// Any gender other than FEMALE counts as male.
			set_male(user_struct.ucGender != BrarelioUsbDllWrapper.TACXUSB_GENDER.FEMALE);
			set_weight_in_kg(user_struct.ucWeight);
			set_length((double) user_struct.ucHeight);
			try {set_birthday(new System.DateTime((int) user_struct.sBirthDate.uiYear, user_struct.sBirthDate.ucMonth, user_struct.sBirthDate.ucDay));}
			catch(Exception){}
			set_heart_max(user_struct.ucHRMax);
			set_heart_rest(user_struct.ucHRRest);
			set_heart_omslag(user_struct.ucHRThresh);
			// Zone 1 comes from ucHR1, and zones 2 to 5 from the upper bounds, the reverse of
			// to_user_struct.
			set_heart_zone(1, user_struct.ucHR1);
			set_heart_zone(2, user_struct.ucHR2Hi);
			set_heart_zone(3, user_struct.ucHR3Hi);
			set_heart_zone(4, user_struct.ucHR4Hi);
			set_heart_zone(5, user_struct.ucHR5Hi);
		}

		public void set_name(string name)
		{
			my_name = name;
		}

		public string get_name()
		{
			return my_name;
		}

		public void set_team_name(string team)
		{
			my_team = team;
		}

		public string get_team_name()
		{
			return my_team;
		}

		public Team get_team()
		{
			return (UserManager.instance().get_team(my_team));
		}

		public string get_email()
		{
			return my_extra_info.my_email;
		}

        public void set_email(string email)
		{
			my_extra_info.my_email = email;
        }

		public string get_country()
		{
			return my_extra_info.my_country;
		}

		public void set_country(string country)
		{
			my_extra_info.my_country = country;
		}

		public void set_male(bool male)
		{
			my_is_male = male;
		}

		public bool is_male()
		{
			return my_is_male;
		}

		/// <summary>
		/// Example: 75 kg is returned as 75 × 2.20462262 ≈ 165.35 when pounds are chosen.
		/// </summary>
		public double get_weight()
		{
			if (CoreSettings.instance().my_system_options.my_is_in_lbs)
				return my_weight * 2.20462262;
			else
				return my_weight;
		}

		/// <summary>
		/// The input is in pounds when that setting is on, and the stored kilograms are clamped to
		/// 40–120. Example: 300 lbs becomes 136.08 kg, then 120.
		/// </summary>
		public void set_weight(double gewicht)
		{
			if (CoreSettings.instance().my_system_options.my_is_in_lbs)
				my_weight = gewicht * 0.45359237;
			else
				my_weight = gewicht;
			if (my_weight < 40)
				my_weight = 40;
			else
				if (my_weight > 120)
				my_weight = 120;
		}

		public void set_birthday(DateTime birthday)
		{
			my_birthday = birthday;
		}

		public DateTime get_birthday()
		{
			return my_birthday;
		}

		public void set_weight_in_kg(double weight)
		{
			my_weight = weight;
		}

		public double get_weight_in_kg()
		{
			return my_weight;
		}

		/// <summary>
		/// Rounds to the nearest centimetre: 180.6 gives 181.
		/// </summary>
		public int get_length()
		{
			return (int) (my_length + 0.5);
		}

		public double get_length_double()
		{
			return my_length;
		}

		/// <summary>
		/// Example: 180 cm × 0.032808399 ≈ 5.905 feet gives 5.
		/// </summary>
		public int get_length_in_feet()
		{
			return (int) (my_length * 0.032808399);
		}

		public int get_length_in_inches()
		{
			// The fractional foot turns into inches, truncated: 0.905 × 12 ≈ 10.86 gives 10.
			double rest = my_length * 0.032808399 - (int) (my_length * 0.032808399);
			return (int) (rest * 12);
		}

		public void set_length(double lengte) 
		{
			my_length = lengte;
			if (my_length < 100)
				my_length = 100;
			else
				if (my_length > 230)
				my_length = 230;
		}
		
		public void set_length(int feet, int inch)
		{
			// Example: 5 ft 11 in gives 152.4 + 27.94 ≈ 180.34 cm, then passes the 100–230 clamp.
			set_length((feet / 0.032808399) + (inch / 0.393700787));
		}

		public void set_notes(string notes)
		{
			my_extra_info.my_notes = notes;
		}

		public string get_notes()
		{
			return my_extra_info.my_notes;
		}

		/// <summary>
		/// Clamped to 30–230. Even a clamped value marks the maximum as custom.
		/// </summary>
		public void set_heart_max(int i) 
		{
			my_heart_max = i;
			if (my_heart_max < 30)
				my_heart_max = 30;
			else
				if (my_heart_max > 230)
				my_heart_max = 230;
			my_heart_max_is_custom = true;
		}

		public int get_heart_max() {return my_heart_max;}

		public void set_heart_rest(int i) 
		{
			my_heart_rust = i;
			if (my_heart_rust < 30)
				my_heart_rust = 30;
			else
				if (my_heart_rust > 229)
				my_heart_rust = 229;
		}

		public int get_heart_rust() {return my_heart_rust;}

		public void set_heart_omslag(int i) 
		{
			my_heart_omslag = i;	
			if (my_heart_omslag < 30)
				my_heart_omslag = 30;
			else
				if (my_heart_omslag > 229)
				my_heart_omslag = 229;
			my_heart_omslag_is_custom = true;
		}

		public int get_heart_omslag() {return my_heart_omslag;}

		/// <summary>
		/// zone is 1-based, 1 to 5, and the value is clamped to 30–229.
		/// </summary>
		public void set_heart_zone(int zone, int i) 
		{
			Trace.Assert(zone > 0 && zone < 6);
			zone = zone - 1;
			my_heart_zones[zone] = i;
			if (my_heart_zones[zone] < 30)
				my_heart_zones[zone] = 30;
			else
				if (my_heart_zones[zone] > 229)
				my_heart_zones[zone] = 229;
		}

		public int get_heart_zone(int zone) 
		{
			Trace.Assert(zone > 0 && zone < 6);
			return my_heart_zones[zone-1];
		}

		/// <summary>
		/// Example: a man aged 40 gets 180 and a woman of the same age 190. The result is not
		/// clamped.
		/// </summary>
		public void calc_heart_max()
		{
			my_heart_max = 220 - get_age();
			if (!my_is_male)
				my_heart_max = my_heart_max + 10;
			my_heart_max_is_custom = false;
		}

		public void calc_heart_rest()
		{
			my_heart_rust = 50;
		}

		public void calc_heart_turn()
		{
			// Integer arithmetic: a maximum of 180 gives 16380 / 100 = 163.
			my_heart_omslag = (my_heart_max*91)/100;
			my_heart_omslag_is_custom = false;
		}

		/// <summary>
		/// Zone 1 always uses 91% of the maximum, even when the threshold was set by hand. The
		/// other zones scale the stored threshold, and nothing is clamped. Example without custom
		/// values, max 180 and threshold 163: 105, 122, 138, 146, 154.
		/// </summary>
		public void calc_heart_zones()
		{
			if (my_heart_max_is_custom && my_heart_omslag_is_custom)
			{
				my_heart_zones[0] = (get_default_omslag()*73/100);
				my_heart_zones[1] = (my_heart_omslag*86/100);
				my_heart_zones[2] = (my_heart_omslag*92/100);
				my_heart_zones[3] = (my_heart_omslag*99/100);
				my_heart_zones[4] = (my_heart_omslag*102/100);
			}			
			else
			{
				my_heart_zones[0] = (get_default_omslag()*65/100);
				my_heart_zones[1] = (my_heart_omslag*75/100);
				my_heart_zones[2] = (my_heart_omslag*85/100);
				my_heart_zones[3] = (my_heart_omslag*90/100);
				my_heart_zones[4] = (my_heart_omslag*95/100);
			}				
		}

		/// <summary>
		/// Counts whole years, one less when this year's birthday is still ahead. Example: born in
		/// June and checked in March 34 years later gives 33.
		/// </summary>
		protected int get_age()
		{
			System.DateTime now = System.DateTime.Now;
			int result = now.Year - my_birthday.Year;
			System.DateTime help = my_birthday;
			help = help.AddYears(result);
			if (help.CompareTo(now) > 0) result--;
			return result;
		}

		protected int get_default_omslag()
		{
			return (my_heart_max*91)/100;
		}

		public void write_to_registry() 
		{				
			// Weight and length are stored truncated to whole numbers. The shirt is taken from the
			// user's team through UserManager.
			RegSettings reg = new RegSettings("PlayerSettings");
			reg.Save("PlayerName", this.my_name);
			reg.Save("TeamName", this.my_team);
			reg.Save("Shirt", this.get_team().get_shirt());
			reg.Save("Email", this.my_extra_info.my_email);
			reg.Save("Land", this.my_extra_info.my_country);
			reg.Save("IsMan", this.my_is_male);
			reg.Save("Weight",(int) this.my_weight);
			reg.Save("Length",(int) this.my_length);
			reg.Save("HeartMax", this.my_heart_max);
			reg.Save("HeartRest", this.my_heart_rust);
			reg.Save("HeartBreak", this.my_heart_omslag);
			reg.Save("Heart1", this.my_heart_zones[0]);
			reg.Save("Heart2", this.my_heart_zones[1]);
			reg.Save("Heart3", this.my_heart_zones[2]);
			reg.Save("Heart4", this.my_heart_zones[3]);
			reg.Save("Heart5", this.my_heart_zones[4]);
			reg.Save("BirthDay", this.my_birthday.Day);
			reg.Save("BirthMonth", this.my_birthday.Month);
			reg.Save("BirthYear", this.my_birthday.Year);
			reg.Save("Notes", this.my_extra_info.my_notes);
		}

		/// <summary>
		/// Convert user data to tBrarelioUSB_User struct 
		/// that can be send to the wheel.
		/// </summary>
		public BrarelioUsbDllWrapper.tBrarelioUSB_User to_user_struct(byte team_id)
		{
			BrarelioUsbDllWrapper.tBrarelioUSB_User user;

			user = new BrarelioUsbDllWrapper.tBrarelioUSB_User();

			user.szUserName = this.my_name;
			user.ucTeamId   = team_id;
			user.ucFlags    = 0;
			user.ucGender   = (BrarelioUsbDllWrapper.TACXUSB_GENDER)(byte) (this.my_is_male ? 1 : 2);
			user.ucWeight   = (byte) my_weight;
			user.ucHeight   = (byte) my_length;
			user.ucHRRest   = (byte) this.my_heart_rust;
			user.ucHRMax    = (byte) this.my_heart_max;
			user.ucHRThresh = (byte) this.my_heart_omslag;
			user.ucHR1      = (byte) this.my_heart_zones[0];
			user.ucHR2Lo    = (byte) this.my_heart_zones[0];
			user.ucHR2Hi    = (byte) this.my_heart_zones[1];
			user.ucHR3Lo    = (byte) this.my_heart_zones[1];
			user.ucHR3Hi    = (byte) this.my_heart_zones[2];
			user.ucHR4Lo    = (byte) this.my_heart_zones[2];
			user.ucHR4Hi    = (byte) this.my_heart_zones[3];
			user.ucHR5Lo    = (byte) this.my_heart_zones[3];
			user.ucHR5Hi    = (byte) this.my_heart_zones[4];
			user.ucHR6      = (byte) this.my_heart_zones[4];
			user.sBirthDate.uiYear = (ushort) my_birthday.Year;	
			user.sBirthDate.ucMonth = (byte) my_birthday.Month;
			user.sBirthDate.ucDay = (byte) my_birthday.Day;

			return user;
		}
		
		/// <summary>
		/// Compares names ignoring case, unlike CompareTo, which is case-sensitive.
		/// </summary>
		public bool equals(User user)
		{
			return (my_name.ToLower() == user.my_name.ToLower());
		}

		/// <summary>
		/// Sex is written as 0 for male and 1 for female, matching the constructor. Email, country
		/// and notes are not put into this struct; save writes them to the ".xtr" file.
		/// </summary>
		public Cyclist.FsCyclist to_cyclist_struct()
		{
			Cyclist.FsCyclist cyclist = new Cyclist.FsCyclist();
			cyclist.szTeam = this.get_team_name();
			cyclist.szName = this.get_name();
			cyclist.fWeight = (float) this.get_weight_in_kg();
			cyclist.Sex = (byte) (this.is_male() ? 0 : 1);
			cyclist.fLength = (float) this.get_length_double();
			cyclist.Year = (uint) this.get_birthday().Year;
			cyclist.Month = (byte) this.get_birthday().Month;
			cyclist.Day = (byte) this.get_birthday().Day;
			cyclist.nHFmax = (byte) this.get_heart_max();
			cyclist.nHFmin = (byte) this.get_heart_rust();
			cyclist.nHFturnover = (byte) this.get_heart_omslag();
			cyclist.nHF1 = (byte) this.get_heart_zone(1);
			cyclist.nHF2 = (byte) this.get_heart_zone(2);
			cyclist.nHF3 = (byte) this.get_heart_zone(3);
			cyclist.nHF4 = (byte) this.get_heart_zone(4);
			cyclist.nHF5 = (byte) this.get_heart_zone(5);
			return cyclist;
		}

		// IComparable interface
		public int CompareTo(object obj)
		{
			// Sorts users by name. A non-User argument throws InvalidCastException.
			User user = (User)obj;
			return my_name.CompareTo(user.my_name);
		}
	}
}

namespace Fortius
{
	using System;
	using Fortius.core.user;

	/// <summary>
	/// The members the screens use as properties, over the get_/set_ methods of User.
	/// In namespace Fortius, so that every screen finds them, also where it names the class in full.
	/// </summary>
	public static class UserProperties
	{
		/// <summary>
		/// weight uses the unit chosen in settings, while weight_in_kg does not. length reads the
		/// rounded centimetres and writes through the clamping setter. heart_rest and heart_rust
		/// both address the same value.
		/// </summary>
		extension(User user)
		{
			public string name { get {return user.get_name();} set {user.set_name(value);} }
			public string team_name { get {return user.get_team_name();} set {user.set_team_name(value);} }
			public Team team { get {return user.get_team();} }
			public string email { get {return user.get_email();} set {user.set_email(value);} }
			public string country { get {return user.get_country();} set {user.set_country(value);} }
			public string notes { get {return user.get_notes();} set {user.set_notes(value);} }
			public bool male { get {return user.is_male();} set {user.set_male(value);} }
			public DateTime birthday { get {return user.get_birthday();} set {user.set_birthday(value);} }
			public double weight { get {return user.get_weight();} set {user.set_weight(value);} }
			public double weight_in_kg { get {return user.get_weight_in_kg();} set {user.set_weight_in_kg(value);} }
			public double length { get {return user.get_length();} set {user.set_length(value);} }
			public int length_in_feet { get {return user.get_length_in_feet();} }
			public int length_in_inches { get {return user.get_length_in_inches();} }
			public int heart_max { get {return user.get_heart_max();} set {user.set_heart_max(value);} }
			public int heart_rest { get {return user.get_heart_rust();} set {user.set_heart_rest(value);} }
			public int heart_rust { get {return user.get_heart_rust();} set {user.set_heart_rest(value);} }
			public int heart_omslag { get {return user.get_heart_omslag();} set {user.set_heart_omslag(value);} }
		}
	}
}
