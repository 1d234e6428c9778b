/*
 * Cuts a texture into a grid of cells along x and y divide lists and draws the grid stretched to
 * the cell sizes a PlaceMultiscale gives, so borders keep their size while the middle grows. draw
 * queues one quad per cell, column by column, and renders them as one SEngine batch with this
 * texture. The factory methods fix the cuts for two shared image bundles.
 */
namespace ralsavik.gui
{
	using System.Drawing;
	using System.Collections;
	using Microsoft.DirectX.Direct3D;
	using Microsoft.DirectX;

	public class TextureMultiscale
	{
		protected Microsoft.DirectX.Direct3D.Texture my_texture=null;

		protected System.Collections.ArrayList my_x_divides = new System.Collections.ArrayList();
		protected System.Collections.ArrayList my_y_divides = new System.Collections.ArrayList();

		protected int my_state = 0;		// state>0 is added to the rect topleft's y position during a blit

		public TextureMultiscale(string filename)
		{
			Microsoft.DirectX.Direct3D.Device device=Fortius.MenuApp.GetDevice();
			// Width, height and mip count 0 take the file's size and a full mip chain; color key 0
			// turns keying off.
			my_texture  = TextureLoader.FromFile(device,
				filename,
				0,0,0, 0, Microsoft.DirectX.Direct3D.Format.Unknown, Microsoft.DirectX.Direct3D.Pool.Managed,
				Filter.None,
				Filter.None,
				0);
		}

		public TextureMultiscale(ref Microsoft.DirectX.Direct3D.Texture texture)
		{	
			// Keeps the texture object passed in; reassigning the caller's field later does not
			// reach this reference.
			my_texture = texture;
		}

		/// <summary>
		/// The framed panel of image bundle 1, cut as the ID card cuts it into the cells that
		/// PlaceMultiscale stretches.
		/// </summary>
		public static TextureMultiscale panel()
		{
			TextureMultiscale panel = new TextureMultiscale(ref Resources.instance().my_image_bundle1);
			foreach (int x in new int[] { 0, 38, 185, 194, 743, 819 })
				panel.add_x_divide(x);
			foreach (int y in new int[] { 0, 38, 250, 316 })
				panel.add_y_divide(y);
			return panel;
		}

		/// <summary>
		/// The frame of image bundle 2, cut as Dialog cuts it.
		/// </summary>
		public static TextureMultiscale frame()
		{
			TextureMultiscale frame = new TextureMultiscale(ref Resources.instance().my_image_bundle2);
			// Gives a 3 by 3 grid: borders 38 and 70 wide, 38 and 69 high, around a 712 by 307
			// middle.
			foreach (int x in new int[] { 0, 38, 750, 820 })
				frame.add_x_divide(x);
			foreach (int y in new int[] { 0, 38, 345, 414 })
				frame.add_y_divide(y);
			return frame;
		}

		public void add_x_divide(int x)
		{
			my_x_divides.Add(x);
		}

		public void add_y_divide(int y)
		{
			my_y_divides.Add(y);
		}

		public void draw(Device device, PlaceMultiscale place)
		{
			Fortius.App.SEngine.SetTexture(my_texture);

			Rectangle rect_to, rect_from;

			rect_from = new Rectangle();
			rect_to = new Rectangle();

			int x;
			int y;

			rect_to.X = place.get_x();

			// Needs at least two divides per axis; n divides make n-1 cells.
			for(x = 0; x+1 < my_x_divides.Count; x++)
			{
				rect_to.Y = place.get_y();

				for(y = 0; y+1 < my_y_divides.Count; y++)
				{

					rect_from.X = (int)(my_x_divides[x]);
					// my_state picks a vertical copy below the first: with frame cuts from 0 to
					// 414, state 1 reads the top cells from y 414.
					rect_from.Y = (int)(my_y_divides[y]) + this.my_state*get_height();
					rect_from.Width  = (int)(my_x_divides[x+1]) - (int)(my_x_divides[x]);
					rect_from.Height = (int)(my_y_divides[y+1]) - (int)(my_y_divides[y]);

					rect_to.Width  = place.get_width_at(x);
					rect_to.Height = place.get_height_at(y);

					Fortius.App.SEngine.AddToBuffer(rect_from,rect_to);

					rect_to.Y += rect_to.Height;
				}
				rect_to.X += rect_to.Width;
			}
			Fortius.App.SEngine.Render();

		}

		/// <summary>
		/// Source cell (x, y) in texels without the state offset; x runs up to the divide count
		/// minus two.
		/// </summary>
		public System.Drawing.Rectangle get_rect_at(int x, int y)
		{
			System.Drawing.Rectangle r = new Rectangle();

			r.X = (int)my_x_divides[x];
			r.Y = (int)my_y_divides[y];
			r.Width = (int)my_x_divides[x + 1] - (int)my_x_divides[x];
			r.Height = (int)my_y_divides[y + 1] - (int)my_y_divides[y];

			return r;
		}

		public int get_x_divide_count()
		{
			return my_x_divides.Count;
		}

		public int get_y_divide_count()
		{
			return my_y_divides.Count;
		}

		/// <summary>
		/// Span from first to last divide, 820 by 414 for frame().
		/// </summary>
		public int get_width()
		{
			return (int)my_x_divides[my_x_divides.Count - 1] - (int)my_x_divides[0];
		}

		public int get_height()
		{
			return (int)my_y_divides[my_y_divides.Count - 1] - (int)my_y_divides[0];
		}

		public void set_state(int i)
		{
			my_state = i;
		}


	}
}
