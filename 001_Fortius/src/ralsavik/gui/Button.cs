/*
 * Menu button on top of Component holding a caption, a font built from the console font, and a
 * multi-scale placement that decides its on-screen rectangle.
 */
using System.Drawing;
namespace ralsavik.gui
{
	/// <summary>
	/// Summary description for Button.
	/// </summary>
	public class Button:Component
	{
		
		public int my_caption_width = 0;
		public int my_caption_height = 0;
		protected PlaceMultiscale my_multi_place;
		protected AimFont my_font;
		protected double font_size = 1;
		protected string my_caption = "";
		public Button():base()
		{
			my_font=new AimFont(Fortius.MenuApp.instance().ConsoleFont);
			my_font.set_size(font_size);
		}

		public override void set_screen_location(System.Drawing.Point p)
		{
			my_multi_place.set_x (p.X);
			my_multi_place.set_y(p.Y);
			// Reading the rectangle after both coordinates are set makes the hit-test area in
			// is_over match the placement, width and height included.
			my_screen_location = my_multi_place.get_rect();
		}
		public virtual void set_font_size(double size)
		{
			font_size = size;
			my_font.set_size (size);
		}
		public int get_width( )
		{
			return my_multi_place.get_rect().Width;
		}

		public virtual void set_fields_to_max(Button button)//should be overridden 
		{
		}

		public virtual void set_caption(string caption)
		{
			my_caption = caption;
		}

	
	}
}
