/*
 * Shows a framed panel of wrapped, centred text with child controls. The panel is placed at 800
 * minus half its width and 600 minus half its height, each less 38. Its frame texture is cut once
 * from the image bundle and shared by all dialogs until reinit. A dialog starts DISABLED; set_text
 * wraps a string into lines for the text cell, and draw paints the frame and those lines. Controls
 * from add_control or add_button go into my_controllist, positioned relative to the dialog.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

namespace ralsavik
{
	namespace gui
	{
		/// <summary>
		/// Summary description for Dialog.
		/// </summary>
		public class Dialog : Component
		{
			public static new void  reinit()
			{
				Dialog.our_multi_texture = null;
			}
			/// <summary>
			/// Number of add_button calls so far; it sets the button slot width.
			/// </summary>
			protected int my_button_count = 0;
			public ArrayList my_controllist = new ArrayList();
			public bool my_is_active = false;

			public Dialog(int width, int height)
			{
				my_font = new AimFont(Fortius.MenuApp.instance().ConsoleFont);
				my_state = State.DISABLED;

				if (our_multi_texture == null)
				{
					our_multi_texture = new TextureMultiscale(ref Resources.instance().my_image_bundle2);
					our_multi_texture.add_x_divide(0);
					our_multi_texture.add_x_divide(38);
					our_multi_texture.add_x_divide(750);
					our_multi_texture.add_x_divide(820);
					our_multi_texture.add_y_divide(0);
					our_multi_texture.add_y_divide(38);
					our_multi_texture.add_y_divide(345);
					our_multi_texture.add_y_divide(414);
				}
				my_width = width;
				my_height = height;
				my_multi_place = new PlaceMultiscale(our_multi_texture, 800 - (int)my_width / 2 - 38, 600 - (int)my_height / 2 - 38);
				my_multi_place.set_width_at(my_width, 1);
				my_multi_place.set_height_at(my_height, 1);
				this.my_screen_location = my_multi_place.get_rect();
			}
			/// <summary>
			/// Splits at each "\n" and, within a line, breaks at the last space once the text
			/// before the current character is wider than cell (1,1); a run with no space is not
			/// broken. The remainder after the last break becomes the final line, so text ending in
			/// "\n" gives an empty last line. It uses the cell width at call time, so call it again
			/// after set_width.
			/// </summary>
			public void set_text(string text)
			{
				my_text = new ArrayList();

				int last_space = -1;
				int last_return = 0;
				for (int char_index = 0; char_index < text.Length; char_index++)
				{
					if (text[char_index] == '\n')
					{
						my_text.Add(text.Substring(last_return, char_index - last_return));
						last_return = char_index + 1;
						last_space = -1;
					}
					else
					{
						if (text[char_index] == ' ')
						{
							last_space = char_index;
						}

						if ((my_font.get_text_extend(text.Substring(last_return, char_index - last_return)).Width > my_multi_place.get_rect_at(1,1).Width)
							&& (last_space != -1))
						{
							my_text.Add(text.Substring(last_return, last_space - last_return));
							last_return = last_space + 1;
							last_space = -1;
						}
					}
				}
				my_text.Add(text.Substring(last_return));
			}
			public void set_width(int width)
			{
				my_width = width;
				// Builds a new place at the recentred position; lines from set_text keep their old
				// breaks.
				my_multi_place = new PlaceMultiscale(our_multi_texture, 800 - (int)my_width / 2 - 38, 600 - (int)my_height / 2 - 38);
				my_multi_place.set_width_at(my_width, 1);
				my_multi_place.set_height_at(my_height, 1);
				this.my_screen_location = my_multi_place.get_rect();
			}
			public int get_width()
			{
				return my_width;
			}
			public void set_height(int height)
			{
				my_height = height;
				// Rebuilds the place the same way as set_width, recentring vertically.
				my_multi_place = new PlaceMultiscale(our_multi_texture, 800 - (int)my_width / 2 - 38, 600 - (int)my_height / 2 - 38);
				my_multi_place.set_width_at(my_width, 1);
				my_multi_place.set_height_at(my_height, 1);
				this.my_screen_location = my_multi_place.get_rect();
			}
			public int get_height()
			{
				return my_height;
			}

			public override void draw(Microsoft.DirectX.Direct3D.Device device)
			{
				our_multi_texture.draw(device, this.my_multi_place);

				Rectangle text_rect = this.my_multi_place.get_rect_at(1, 1);
				// draw_center receives the cell's middle X for every line.
				text_rect.X += text_rect.Width / 2;

				int text_offset = 0;
				foreach (string text in my_text)
				{
					my_font.draw_center(text,
										text_rect.X,
										text_rect.Y + text_offset,
										Color.FromArgb(79,31, 145));
					// Each line goes below the previous one by its own measured height.
					text_offset += (int)my_font.get_text_extend(text).Height;
				}
			}

			public bool add_control(Component control_p)
			{
				// The control's current location is taken as an offset from the dialog's top-left;
				// e.g. (20, 30) in a dialog at (400, 300) becomes (420, 330), and a second call
				// would shift it again.
				control_p.set_screen_location(new Point(control_p.get_screen_location().X + my_screen_location.X, 
														control_p.get_screen_location().Y + my_screen_location.Y));
				my_controllist.Add(control_p);
				return true;
			}
			public void add_button(Button but)
			{
				my_button_count++;
				my_controllist.Add(but);
				// Lays every button out again in equal slots; e.g. width 600 with 3 buttons gives
				// 200-pixel slots centred at X + 100, X + 300 and X + 500, all 130 above the
				// bottom. Every entry of my_controllist is cast to Button, so a non-Button from
				// add_control makes the loop throw InvalidCastException.
				int width = my_screen_location.Width / my_button_count;
				int x = my_screen_location.X + width/2;
				foreach (Button b in my_controllist)
				{
					b.set_screen_location(new Point(x - b.get_width() / 2, my_screen_location.Bottom - 130));
					x += width;
				}
			}

			
			protected PlaceMultiscale my_multi_place;
			protected static TextureMultiscale our_multi_texture = null;
			private ArrayList my_text;
			protected AimFont my_font;
			protected int my_width;
			protected int my_height;
		}
	}
}
