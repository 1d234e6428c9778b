/*
 * Holds a texture with x and y divide lists; the constructor only seeds each list with the given
 * width and height as its first entry.
 */
namespace ralsavik.gui
{
	using System.Collections;
	using Microsoft.DirectX.Direct3D;

	public class SurfaceMultiscale
	{
		protected Microsoft.DirectX.Direct3D.Texture my_texture=null;

		protected System.Collections.ArrayList my_x_divides = new System.Collections.ArrayList();
		protected System.Collections.ArrayList my_y_divides = new System.Collections.ArrayList();

		public SurfaceMultiscale(string filename, int width, int height)
		{
			my_x_divides.Add( width );
			my_y_divides.Add( height );
		}
	}
}
