/*
 * Shows a non-selectable panel with a topic on the left and wrapped text on the right, optionally
 * with an icon, over a panel texture shared by every InfoBox until reinit. set_text wraps the text
 * by turning spaces into line breaks, keeping room for the icon when the box has one. draw
 * reapplies the column sizes, then paints the frame, the icon, the topic in white and the text in
 * purple.
 */
using System.ComponentModel;
using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace ralsavik
{
	namespace gui
	{
		/// <summary>
		/// Summary description for InfoBox.
		/// </summary>
		public class InfoBox : ralsavik.gui.Component
		{
			public static new void  reinit()
			{
				// Drops the shared texture; the next InfoBox constructed fetches a new panel.
				InfoBox.our_multi_texture = null;
			}
			protected PlaceMultiscale my_multi_place;
			protected Icons my_icons;
			protected int my_icon;
			protected bool my_has_icon;
			protected static TextureMultiscale our_multi_texture = null;

			private string my_topic;
			private string my_text;
			private int my_left_column_width;
			private int my_right_column_width;
			private int my_column_height;
			protected AimFont my_font;
			protected double font_size;

			/// <summary>
			/// A panel at x, y with a topic column and a text column of the given widths and
			/// height; only a box made with has_icon shows an icon. It only shows text, so it never
			/// takes the focus.
			/// </summary>
			public InfoBox(int x, int y, int left_column_width, int right_column_width, int column_height, bool has_icon)
			{
				if (our_multi_texture == null)
				{
					our_multi_texture = TextureMultiscale.panel();
				}
				my_font = new AimFont(Fortius.MenuApp.instance().ConsoleFont);
				font_size = 1.0;
				my_left_column_width = left_column_width;
				my_right_column_width = right_column_width;
				my_column_height = column_height;
				my_has_icon = has_icon;
				// -1 means no icon; draw skips negative values.
				my_icon = -1;
				my_icons = new Icons();
				// Icons load only for boxes with an icon, and set_icon ignores other boxes, so
				// my_icon stays -1 there.
				if (my_has_icon)
					my_icons.init();
				my_topic = "";
				my_text = "";
				my_multi_place = new PlaceMultiscale(our_multi_texture, x, y);
				my_multi_place.set_width_at(my_left_column_width, 1);
				my_multi_place.set_width_at(my_right_column_width, 3);
				my_multi_place.set_height_at(my_column_height, 1);
				my_screen_location = my_multi_place.get_rect();
				set_selectable(false);
			}

			public void set_font_size(double f_size)
			{
				font_size = f_size;
				my_font.set_size(font_size);
            }
            public void set_text(string text)
            {
                // Wrapping is measured at font_size, the size draw uses for this text.
                my_font.set_size(font_size);

                if (text == null)
                {
                    text = "";
                }
                my_text = text;
                int true_width = my_right_column_width;
                if (my_has_icon)
                {
                    // 260 pixels are kept free for the icon; e.g. a right column of 600 wraps at
                    // 340.
                    true_width = my_right_column_width - 260;
                }

                int last_space = -1;
                int last_return = 0;

                for (int index = 0; index < my_text.Length; index++)
                {
                    if (my_text[index] == ' ')
                    {
                        last_space = index;
                    }
                    // A space past which the text is too wide is replaced by "\n" in place, so the
                    // length and indices stay the same; words wider than the width are not broken.
                    if ((my_font.get_text_extend(my_text.Substring(last_return, index - last_return)).Width > true_width)
                            && (last_space != -1))
                    {
                        my_text = my_text.Remove(last_space, 1);
                        my_text = my_text.Insert(last_space, "\n");
                        last_return = last_space + 1;
                    }
                }

            }

			public void set_icon(int i)
			{
				if (! my_has_icon)
					return ;

				my_icon = i;
			}

			public override void  draw(Microsoft.DirectX.Direct3D.Device device)
			{
				if (my_state == State.INVISIBLE)
					return ;

				my_multi_place.set_width_at(my_left_column_width, 1);
				my_multi_place.set_width_at(my_right_column_width, 3);
				my_multi_place.set_height_at(my_column_height, 1);
				Rectangle left_rect = my_multi_place.get_rect_at(1, 1);
				Rectangle right_rect = my_multi_place.get_rect_at(3, 1);
				right_rect.X += 10;
				our_multi_texture.draw(device, my_multi_place);

				if (my_icon >= 0)
				{
					// The icon sits 270 pixels left of the panel's right edge, at its top.
					my_icons.draw(my_icon,
								 my_multi_place.get_rect().Right - 270,
								 my_screen_location.Y,
								 1.0);
				}

				// Topics use a fixed 1.2 size; font_size is restored right after for the text.
				my_font.set_size(1.2);
				my_font.draw(my_topic, left_rect.X, left_rect.Y, Color.FromArgb(255, 255, 255));
				my_font.set_size(font_size);

                // The text uses left_rect.Y so both columns start on the same line.
                my_font.draw(my_text, right_rect.X, left_rect.Y, Color.FromArgb(79, 31, 145));
		   }
		}
	}
}
