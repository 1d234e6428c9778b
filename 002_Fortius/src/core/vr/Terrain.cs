using System;
using System.IO;
using System.Collections;
using Microsoft.DirectX;

namespace Fortius.core.vr
{
	/// <summary>
	/// loads all *.xml files in the terrains directory and constructs Terrain classes from them
	/// </summary>
	public partial class Terrain
	{
		/// <summary>
		/// scans the terrains directory for terrains
		/// </summary>
		public static ArrayList load_all()
		{
			// A terrain is listed only if its description loads and its map description exists
			// under soldetro\data\terrains.
			ArrayList result = new ArrayList();
			DirectoryInfo directory = new DirectoryInfo("fortius\\terrains");
			FileInfo [] filez = directory.GetFiles("*.xml");
			foreach (FileInfo xml_file in filez)
			{
                Terrain terrain = load(xml_file.Name);
				if (terrain != null && File.Exists("soldetro\\data\\terrains\\" + terrain.get_filename() + ".xml"))
				result.Add(terrain);
			}
			return result;
		}

		public string my_name;
		public string my_day_map;
		public string my_night_map;
		public bool my_is_indoor;
		/// <summary>
		/// A positive lap distance marks a lap circuit; 0 means point-to-point.
		/// </summary>
		public int my_lap_distance;

		public float my_x_offset;
		public float my_y_offset;
		public float my_z_offset;

		public float my_scale;
		public float my_view_scale;
		public float my_view_height;

		public String my_bike;

		/// <summary>
		/// name and position of the startpoint
		/// </summary>
		public class StartPoint
		{
			public string name;
			public Vector3 position;
		}

		public ArrayList my_startpoints = new ArrayList();

		public Terrain()
		{
			my_name           = "";
			my_day_map           = "";
			my_night_map           = "";
			my_is_indoor      = false;
			my_lap_distance   = 0;
			my_x_offset       = 0;
			my_y_offset       = 0;
			my_z_offset       = 0;
			my_scale          = 1;
			my_view_scale     = 1;
			my_view_height    = 0;
			my_bike = "";
		}

		/// <summary>
		/// return the terrain name
		/// </summary>
		public string get_name()
		{
			return my_name;
		}

		/// <summary>
		/// return the filename of the terrain
		/// </summary>
		public string get_filename()
		{
			// The night map is used when day/night is nonzero and a night map is defined;
			// otherwise the day map.
			if (CoreSettings.instance().my_soldetro_day_night!=0 && my_night_map != "")
				return my_night_map;
			return my_day_map;
		}

		public string get_day_map()
		{ return my_day_map; }

		public string get_night_map()
		{ return my_night_map; }

		/// <summary>
		/// the name displayed in the routestore
		/// </summary>
		public string get_routestore_filename()
		{
			return my_name;
		}

		/// <summary>
		/// returns the implicit picture file name
		/// </summary>
		public string get_picture_filename()
		{
			// Picture and minimap file names follow the active map, so they change with the
			// day/night setting.
			return get_filename() + "_pp.dds";
		}

		/// <summary>
		/// returns the filename of the minimap-model
		/// </summary>
		public string get_minimap_filename()
		{
			return get_filename() + ".x";
		}

		public bool has_night_map()
		{
			return my_night_map != "";
		}

		public bool is_indoor()
		{
			return my_is_indoor;
		}

		/// <summary>
		/// returns whether this terrain has laps
		/// </summary>
		public bool has_laps()
		{
			return my_lap_distance > 0;
		}

		public int  get_lap_distance()
		{
			return my_lap_distance;
		}

		public bool has_unique_bike()
		{
			return my_bike != "";
		}

		public String get_unique_bike()
		{
			return my_bike;
		}

		public ArrayList get_startpoints()
		{
			return my_startpoints;
		}
	}
}
