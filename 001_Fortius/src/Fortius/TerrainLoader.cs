using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Fortius
{
	/// <summary>
	/// Simple loading of elevation data in DirectX.
	/// </summary>
	public class TerrainLoader
	{
		private Microsoft.DirectX.Direct3D.Mesh m_mesh = null;

		public TerrainLoader()
		{

		}

		// Terrain format is blockname (string), top_left vertex (typical 2D/3d coordinate), 
		// quad dimensions (texture file), quad heights (n rows at m elements each), creation date (?);
		// this will (could be) quite long; OH WELL, if it eats too much memory, we will swap it out
		// after calculating grade/heights for the bike...
		//
		// Return mesh data in preallocated chunks for edit in place calculation. 
		// NOTE THAT MESHES ARE ALWAYS AT X,Z=0,0 WITH A MINIMUM HEIGHT OF ZERO
		public bool LoadMesh(string Filename, Microsoft.DirectX.Direct3D.Device device)
		{
			Microsoft.DirectX.GraphicsStream adjacency;
			Microsoft.DirectX.Direct3D.ExtendedMaterial[] materialbuffer = null;
			m_mesh = Microsoft.DirectX.Direct3D.Mesh.FromFile(Filename,
				Microsoft.DirectX.Direct3D.MeshFlags.Managed ,device,out adjacency, out materialbuffer);
			return true;
		}


	}
}
