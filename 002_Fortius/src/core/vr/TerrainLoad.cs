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

		/// <summary>
		/// Where a ride begins on the minimap: at the first logged point of the route, or at the
		/// start point for a free ride (no route). The point is lifted onto the terrain mesh and
		/// scaled like the route points (the ray starts a little below and casts straight up;
		/// where it misses the mesh the height stays). False when there is no such point.
		/// </summary>
		public bool get_flag_position(Microsoft.DirectX.Direct3D.Mesh mesh, VrRoute route, int startpoint, out Microsoft.DirectX.Vector3 pos)
		{
			if (route != null && route.get_log_items_count() > 0)
			{
				Fortius.brarelio.VrRoute.FsImLogItem item = route.get_log_item(0);
				pos = new Microsoft.DirectX.Vector3(item.position.x, item.position.y, item.position.z);
			}
			else if (startpoint < my_startpoints.Count)
				pos = ((StartPoint)my_startpoints[startpoint]).position;
			else
			{
				pos = new Microsoft.DirectX.Vector3();
				return false;
			}

			pos = new Microsoft.DirectX.Vector3(pos.X / my_scale + my_x_offset,
				pos.Y / my_scale + my_y_offset,
				pos.Z / my_scale + my_z_offset);
			Microsoft.DirectX.Direct3D.IntersectInformation inter;
			pos.Y -= 0.1f;
			if (mesh.Intersect(pos, new Microsoft.DirectX.Vector3(0.0f, 1.0f, 0.0f), out inter))
				pos.Y += inter.Dist;
			else
				pos.Y += 0.1f;

			pos *= my_view_scale;
			pos += new Microsoft.DirectX.Vector3(0, my_view_height, 0);
			return true;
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
