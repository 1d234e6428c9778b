using System.Xml;
using System.Xml.Serialization;
using ralsavik.gui;


namespace Fortius.core
{
	/// <summary>
	/// SysteemOpties is used to store system wide options, such as the "calibration" value,
	/// the wheel circumference, the language and the units used.
	/// The language and units are stored in the registry.
	/// </summary>
	[XmlRootAttribute("systeemopties")] //dit is niet nodig maar dan wordt de XML tag wel fatsoenlijk
	public class SysteemOpties
	{
		[XmlElement("kalibratie")]
		public int my_calibration;

		[XmlElement("wielomtrek")]
		public int my_wheellength;

		[XmlElement("taal")]
		public string my_language;
		[XmlElement("is_in_miles")]
		public bool my_is_in_miles;
		[XmlElement("is_in_lbs")]
		public bool my_is_in_lbs;



		/// <summary>
		/// The constructor initializes a SysteemOpties object with default values.
		/// </summary>
		public SysteemOpties()
		{
			my_calibration = 6;				//default calibration.
			my_wheellength = 2014;          // wiellengte in mm
			my_language = "nl";
			my_is_in_miles = false;
			my_is_in_lbs = false;
		}

		/// <summary>
		/// Only the language is read back, and an unknown code keeps the current language. The
		/// units are not read here, yet is_using_km is set from the value already held in memory.
		/// </summary>
		public void read_from_registry()
		{
			RegSettings settings = new RegSettings("GlobalSettings");

			int lang = 1;
			if(settings.Load("Language",ref lang))
			{
				switch(lang)
				{
					case 0:my_language = "nl";break;
					case 1:my_language = "en";break;
					case 2:my_language = "de";break;
					case 3:my_language = "fr";break;
					case 4:my_language = "es";break;
					case 5:my_language = "it";break;
				}
			}

			StringFormatter.is_using_km = !my_is_in_miles;
		}

		public void write_to_registry()
		{
			RegSettings settings = new RegSettings("GlobalSettings");

			// An unknown language code is saved as 1, which is English.
			int lang = 1;
			switch(my_language)
			{
				case "nl" :lang = 0;break;
				case "en" :lang = 1;break;
				case "de" :lang = 2;break;
				case "fr" :lang = 3;break;
				case "es" :lang = 4;break;
				case "it" :lang = 5;break;
			}
			settings.Save("Language",lang);
			settings.Save("WeightType",(my_is_in_lbs)?1:0);
			settings.Save("DistanceType",(my_is_in_miles)?1:0);
		}


	}
}
