// Invariant; terrain blocks are culled on the basis of correctness because of symmetry
// We view the heights as a height map, and calculate approximate roll, pitch and offset

namespace Fortius
{
	/// <summary>
	/// Terrain informations is "triangle based". We shuffle through the course, returning 
	/// surface normals and heights. Based on these, we calculate pitch, roll and offset.
	/// </summary>
	public class TerrainBlock
	{
		public TerrainBlock()
		{
		}
	}
}
