/*
 * A virtual-reality route defined by a run header, an ordered list of log items and a terrain. Its
 * length is the stored total length, or laps times the terrain's lap distance when the terrain has
 * laps. A terrain must therefore be set before get_length is called. The name comes from the
 * header: set_header copies it into the name that equals compares, and set_name is not allowed.
 * read_opponents refills the opponent list from the .imf files in the opponents directory.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.DirectX;
using Fortius.brarelio;

namespace Fortius.core.vr
{
	public class VrRoute : common.Route
	{
		protected Terrain my_terrain;  
	
		protected Fortius.brarelio.VrRoute.FsImRunHeader my_header;
		protected double my_total_length;
		protected int my_laps;
		protected string my_filename;

		protected ArrayList my_log_items = new ArrayList();

		public VrRoute() : base()
		{
			my_header.runFlags = 1;
		}

		public void set_terrain(Terrain terrain)
		{
			my_terrain = terrain;
		}

		public void set_terrain(string filename)
		{
			my_terrain = VirtualReality.instance().get_terrain(filename);
		}

		public Fortius.brarelio.VrRoute.FsImRunHeader get_header()
		{
			return my_header;
		}

		public void set_header(Fortius.brarelio.VrRoute.FsImRunHeader header)
		{
			my_header = header;
			// Also copies the run name into my_name, which equals compares; get_name reads the
			// header directly.
			my_name = header.szRunName;
		}

		public void add_log_item(Fortius.brarelio.VrRoute.FsImLogItem item)
		{
			my_log_items.Add(item);
		}

		public Fortius.brarelio.VrRoute.FsImLogItem get_log_item(int at)
		{
			return (Fortius.brarelio.VrRoute.FsImLogItem)my_log_items[at];
		}

		public int get_log_items_count()
		{
			return my_log_items.Count;
		}

		public void read_opponents()
		{
			// The list is cleared first, so each call replaces the opponents rather than adding to
			// them.
			clear_opponents();

			try
			{
				DirectoryInfo directory = new DirectoryInfo(VirtualReality.instance().get_dir_of_opponents());
				FileInfo[] filez = directory.GetFiles("*.imf");
				foreach (FileInfo imf_file in filez)
				{
					try
					{
						// The path is the directory string plus the file name, so the directory
						// must end with a separator. A file that fails to read is skipped
						// silently.
						common.Opponent opponent  = Fortius.brarelio.VrRoute.read_soldetro_opponent(VirtualReality.instance().get_dir_of_opponents()+ imf_file.Name);
						add_opponent(opponent);
					}
					catch
					{
					}
				}
			}
			catch (System.Exception ex)
			{
				// A missing or unreadable directory leaves the list empty and is only traced.
				System.Diagnostics.Trace.WriteLine(ex);
				System.Diagnostics.Trace.Flush();
			}
		}

		public double get_length()
		{
			if (!my_terrain.has_laps())
			{
				return my_total_length;
			}
			else
			{
				// For example, 3 laps with a lap distance of 2000 give 6000; without laps the
				// stored total is returned.
				return my_laps * my_terrain.get_lap_distance();
			}
		}

		public void set_length(double length)
		{
			my_total_length = length;
		}

		public void set_laps(int laps)
		{
			my_laps = laps;
		}

		public override string get_name()
		{
			return my_header.szRunName;
		}

		public override void set_name(string name)
		{
			// The name can change only through set_header; calling this fails the assertion and
			// leaves the name unchanged.
			System.Diagnostics.Trace.Assert(false);
		}

		public int get_laps() { return my_laps; }

		public void set_filename(string filename)
		{
			my_filename = filename;
		}

		public string get_filename()
		{
			return my_filename;
		}

		public override bool equals(common.Route route)
		{
			// Routes match by name only, and a null route never matches.
			return  route != null && 
					my_name == route.get_name();
		}
	}
}

namespace Fortius
{
	/// <summary>
	/// The members the screens read as properties; each is the get_ method of VrRoute.
	/// In namespace Fortius, so that the screens find them without a using of Fortius.core.vr.
	/// </summary>
	public static class VrRouteProperties
	{
		extension(Fortius.core.vr.VrRoute route)
		{
			public Fortius.brarelio.VrRoute.FsImRunHeader header { get { return route.get_header(); } }
			public int log_items_count { get { return route.get_log_items_count(); } }
			public double length { get { return route.get_length(); } }
		}
	}
}
