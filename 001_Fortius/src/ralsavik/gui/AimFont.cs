using System;
using System.Collections;
using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace ralsavik.gui
{
	/// <summary>
	/// Text for the screens and controls, placed and measured in the 1600x1200 virtual space they
	/// lay out in. It is made from MenuApp's ConsoleFont: at size 1.0 a line is as high as that
	/// font (in virtual units); set_size scales this. Drawing goes through a Direct3D font of the
	/// matching pixel height, placed through App.SEngine, so the text scales with the window.
	/// </summary>
	public class AimFont
	{
		protected Microsoft.DirectX.Direct3D.Font my_console_font;
		protected double my_size = 1.0;

		/// <summary>
		/// Direct3D fonts by pixel height, shared by all AimFonts; they belong to the console font
		/// they were made from and are made again when another one (a new device) comes.
		/// </summary>
		protected static Hashtable our_fonts = new Hashtable();
		protected static Microsoft.DirectX.Direct3D.Font our_fonts_source = null;

		public AimFont(Microsoft.DirectX.Direct3D.Font console_font)
		{
			my_console_font = console_font;
		}

		/// <summary>
		/// 1.0 is the height of the console font; 0.7 draws at 70 percent of it.
		/// </summary>
		public void set_size(double size)
		{
			my_size = size;
		}

		/// <summary>
		/// Draws text with its upper left corner at (x, y).
		/// </summary>
		public void draw(string text, int x, int y, Color color)
		{
			Point p = Fortius.App.SEngine.Transform(new Point(x, y));
			get_font().DrawText(null, text, p.X, p.Y, color);
		}

		/// <summary>
		/// Draws text centred on x, with its top at y.
		/// </summary>
		public void draw_center(string text, int x, int y, Color color)
		{
			draw(text, x - (int)(get_text_extend(text).Width / 2), y, color);
		}

		/// <summary>
		/// Draws text so that it ends at x, with its top at y.
		/// </summary>
		public void draw_right(string text, int x, int y, Color color)
		{
			draw(text, x - (int)get_text_extend(text).Width, y, color);
		}

		/// <summary>
		/// Width and height of text at the current size, in virtual units.
		/// </summary>
		public SizeF get_text_extend(string text)
		{
			Rectangle r = get_font().MeasureString(null, text, DrawTextFormat.None, Color.White);
			return new SizeF(r.Width / Fortius.App.SEngine.get_x_scale(),
				r.Height / Fortius.App.SEngine.get_y_scale());
		}

		/// <summary>
		/// The Direct3D font whose pixel height matches the current size in the current window.
		/// </summary>
		protected Microsoft.DirectX.Direct3D.Font get_font()
		{
			if (our_fonts_source != my_console_font)
			{
				foreach (Microsoft.DirectX.Direct3D.Font old_font in our_fonts.Values)
				{
					old_font.Dispose();
				}
				our_fonts.Clear();
				our_fonts_source = my_console_font;
			}
			FontDescription description = my_console_font.Description;
			int height = Math.Max(1, (int)Math.Round(Math.Abs(description.Height) * my_size * Fortius.App.SEngine.get_y_scale()));
			Microsoft.DirectX.Direct3D.Font font = (Microsoft.DirectX.Direct3D.Font)our_fonts[height];
			if (font == null)
			{
				description.Height = height;
				font = new Microsoft.DirectX.Direct3D.Font(my_console_font.Device, description);
				our_fonts[height] = font;
			}
			return font;
		}
	}
}
