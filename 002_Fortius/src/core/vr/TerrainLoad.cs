using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Fortius.core.vr
{
	/// <summary>
	/// reads one terrain description
	/// </summary>
	public partial class Terrain
	{
		/// <summary>
		/// Reads fortius\terrains\xml_name: the public fields of Terrain as elements of the same
		/// name, the start points as StartPoint elements (name, position X Y Z) in my_startpoints.
		/// A description that is missing or does not read gives null, so load_all leaves it out.
		/// </summary>
		public static Terrain load(string xml_name)
		{
			try
			{
				XmlAttributes startpoints = new XmlAttributes();
				startpoints.XmlArrayItems.Add(new XmlArrayItemAttribute(typeof(StartPoint)));
				XmlAttributeOverrides overrides = new XmlAttributeOverrides();
				overrides.Add(typeof(Terrain), "my_startpoints", startpoints);

				XmlSerializer serializer = new XmlSerializer(typeof(Terrain), overrides);
				using (StreamReader reader = new StreamReader("fortius\\terrains\\" + xml_name))
				{
					return (Terrain)serializer.Deserialize(reader);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
				Trace.Flush();
				return null;
			}
		}
	}
}

namespace Fortius
{
	/// <summary>
	/// The members the screens read as properties; each is the get_ method of Terrain. (A property
	/// in the class itself would clash with the get_ method of the same name.)
	/// In namespace Fortius, so that the screens find them without a using of Fortius.core.vr.
	/// </summary>
	public static class TerrainProperties
	{
		extension(Fortius.core.vr.Terrain terrain)
		{
			public string name { get { return terrain.get_name(); } }
			public string filename { get { return terrain.get_filename(); } }
			public ArrayList startpoints { get { return terrain.get_startpoints(); } }
			public string minimap_filename { get { return terrain.get_minimap_filename(); } }
			public string picture_filename { get { return terrain.get_picture_filename(); } }
			public string unique_bike { get { return terrain.get_unique_bike(); } }
		}
	}
}
