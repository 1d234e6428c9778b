using System.Drawing;
using Microsoft.DirectX.Direct3D;
using System.Collections;

namespace ralsavik.gui
{
	/// <summary>
	/// Summary description for PlaceMultiscale.
	/// </summary>
	public class PlaceMultiscale
	{
		/// <summary>
		/// where to place multiscale
		/// </summary>
		protected int my_x;
		protected int my_y;

		/// <summary>
		/// algorithms
		/// </summary>
		protected ArrayList my_widths = new ArrayList ();
		protected ArrayList my_heights = new ArrayList ();

		/// <summary>
		/// inits with multiscale definition
		/// </summary>
		public PlaceMultiscale (TextureMultiscale multiscale, int x, int y)
		{
			my_x = x;
			my_y = y;
			// Divide counts are boundaries, so n divides give n - 1 blocks; the sizes come from
			// the first row and first column of the multiscale.
			for (int i = 0; i < multiscale.get_x_divide_count () - 1; i++)
				my_widths.Add (multiscale.get_rect_at (i, 0).Width);

			for (int i = 0; i < multiscale.get_y_divide_count () - 1; i++)
				my_heights.Add (multiscale.get_rect_at (0, i).Height);
		}

		/// <summary>
		/// sets the width at a block
		/// </summary>
		public void set_width_at (int width, int x)
		{
			// Replaces the size in place; x must already be a valid block index or ArrayList
			// throws.
			my_widths.RemoveAt (x);
			my_widths.Insert (x, width);
		}

		/// <summary>
		/// sets the height at a block
		/// </summary>
		public void set_height_at (int height, int y)
		{
			my_heights.RemoveAt (y);
			my_heights.Insert (y, height);
		}


		/// <summary>
		/// obtains the width at a block
		/// </summary>
		public int get_width_at (int x)
		{
			return (int) my_widths [x];
		}


		/// <summary>
		/// obtains the height at a block
		/// </summary>
		public int get_height_at (int y)
		{
			return (int) my_heights [y];
		}

		/// <summary>
		/// calcualtes a rect at a block
		/// </summary>
		public Rectangle get_rect_at (int x, int y)
		{
			Rectangle rect = new Rectangle ();
			
			rect.X = my_x;
			// Block position is the origin plus the sizes of all preceding blocks; e.g. widths 10,
			// 20, 30 place block 2 at my_x + 30, width 30.
			for (int i = 0; i < x; i++)
				rect.X += (int) my_widths [i];
	
			rect.Y = my_y;
			for (int i = 0; i < y; i++)
				rect.Y += (int) my_heights [i];


			rect.Width = (int) my_widths [x];
			rect.Height = (int) my_heights [y];

			return rect;
		}

		public Rectangle get_rect ()
		{
			Rectangle rect = new Rectangle ();
			
			rect.X = my_x;
			rect.Y = my_y;

			rect.Width = 0;
			// Full size is the sum of all block sizes, e.g. widths 10, 20, 30 give 60.
			for (int i = 0; i < my_widths.Count; i++)
				rect.Width += (int) my_widths [i];

			rect.Height = 0;
			for (int i = 0; i < my_heights.Count; i++)
				rect.Height += (int) my_heights [i];

			return rect;
		}

		/// <summary>
		/// obtains left most placement
		/// </summary>
		/// <returns>x</returns>
		public int get_x () 
		{
			return my_x;
		}

		/// <summary>
		/// obtains lowest placement (windows)
		/// </summary>
		/// <returns>y</returns>
		public int get_y () 
		{
			return my_y;
		}

		public void set_x (int x)
		{
			my_x = x;
		}

		/// <summary>
		/// sets lowest placement (windows)
		/// </summary>
		public void set_y (int y) 
		{
			my_y = y;
		}
	} // PlaceMultiscale
} // namespace ralsavik.gui
