using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Fortius;

namespace ralsavik.taltenex
{
	/// <summary>
	/// Objects from 3d modelers
    /// </summary>
	public class MeshObject
	{
		protected Mesh               my_dx_mesh;			// Mesh object	
		protected Texture[]          my_mesh_textures; 		// Textures of the mesh
		protected Material[]         my_mesh_materials;		// Materials of the mesh
		public    Vector3       	 my_pos;				// Position of the mesh
		
		public void load(string filename, Device device)
		{		
			my_mesh_materials=null;
			my_mesh_textures=null;
			GraphicsStream adjacency;
			ExtendedMaterial[] mtrl = null; // Materials

			// The extended materials are useful if you want to manipulate
			//  the materials in any way after loading. It is not necessary for just
			//  a simple model.
			my_dx_mesh = Mesh.FromFile(filename, MeshFlags.Managed, device,out adjacency,out mtrl);
			
			// Textures and materials are indexed by subset, so both arrays must match the mesh's
			// material count.
			my_mesh_textures = new Texture[mtrl.Length];
			my_mesh_materials= new Material[mtrl.Length];
			
			for(int i=0; i<mtrl.Length; i++)
			{
				my_mesh_materials[i] = mtrl[i].Material3D;
				// Texture names are resolved under fortius\terrains, whatever folder the mesh came
				// from; a material without a texture leaves a null slot.
				if(mtrl[i].TextureFilename != null)
					my_mesh_textures[i]  = TextureLoader.FromFile(device, "fortius\\terrains\\" + mtrl[i].TextureFilename);
			}
		}
		
		/// <summary>
		/// Draw the mesh object.
		/// </summary>
		/// <param name="device">The direct 3d device to draw the object on.</param>
		public void draw(Device device)
		{
			// A null texture slot unbinds stage 0 so the subset draws untextured. Calling this
			// before load throws, since the arrays are null.
			for(int i=0; i<my_mesh_materials.Length; i++)
			{
				device.Material = my_mesh_materials[i];
				device.SetTexture(0, my_mesh_textures[i]);
				my_dx_mesh.DrawSubset(i);

			}
		}
	
		public Mesh get_mesh()
		{
			return my_dx_mesh;
		}
		
		/// <summary>
		/// Only the mesh is replaced; the material and texture arrays from the last load stay and
		/// must fit its subsets.
		/// </summary>
		public void set_mesh(Mesh mesh)
		{
			my_dx_mesh=mesh;
		}
	}
}
