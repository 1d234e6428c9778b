/*
 * Draws through the shared App.SEngine: each draw transforms it to this component's screen
 * rectangle and then renders.
 */
using System.ComponentModel;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace ralsavik
{
	namespace gui
	{
		using Fortius;

		/// <summary>
		/// Summary description for Image.
		/// </summary>
		public class Image : ralsavik.gui.Component
		{
			public Image(){}
			
			public void set_image_params(string imagename, Rectangle texture)
			{
			}

			public override void draw(Device device)
			{
				App.SEngine.Transform(my_screen_location);
				App.SEngine.Render();
			}
		}
	}
}
