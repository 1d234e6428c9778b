/*
 * Shows a column of topics beside a column of texts on a shared panel texture, growing to fit each
 * pair added. Every add_text widens the columns to the widest topic and text seen so far, adds the
 * pair's line height and resizes the place, so the frame matches the content. draw writes the
 * pairs in white, one line per pair. center_on_x and set_width work from the current size, so they
 * reflect only pairs added before them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

namespace ralsavik
{
	namespace gui
	{
		/// <summary>
		/// Summary description for ContentBox.
		/// </summary>
		public class ContentBox : ralsavik.gui.Component
		{
			/// <summary>
			/// Drops the shared panel texture; the next ContentBox constructed fetches a new one.
			/// </summary>
			public static new void  reinit()
			{
				ContentBox.our_multi_texture = null;
			}
			/// <summary>
			/// An empty panel at x, y that grows with add_text; it only shows text, so it never
			/// takes the focus.
			/// </summary>
			public ContentBox(int x, int y)
			{
				if (our_multi_texture == null)
				{
					our_multi_texture = TextureMultiscale.panel();
				}
				my_font = new AimFont(Fortius.MenuApp.instance().ConsoleFont);
				my_multi_place = new PlaceMultiscale(our_multi_texture, x, y);
				// Also zeroes the sizes, but the place keeps its old cell sizes until the next
				// add_text.
				clear_text();
				my_screen_location = my_multi_place.get_rect();
				set_selectable(false);
			}
			public void set_text_size(double s)
			{
				my_font.set_size(s);
			}
			public void clear_text()
			{
				my_topics = new ArrayList();
				my_texts = new ArrayList();
				my_left_column_width = 0;
				my_right_column_width = 0;
				my_column_height = 0;
			}
			public void add_text(string topic, string text)
			{
				my_topics.Add(topic);
				my_texts.Add(text);
				// The 20 pixels are added to the topic width before the Max, so the left column
				// only grows when a wider topic is added.
				my_left_column_width = (int) System.Math.Max(my_left_column_width, my_font.get_text_extend(topic).Width + 20);
				my_right_column_width = (int) System.Math.Max(my_right_column_width, my_font.get_text_extend(text).Width);
				// Each pair adds the taller of its text and topic heights.
				my_column_height += (int) System.Math.Max(my_font.get_text_extend(text).Height, my_font.get_text_extend(topic).Height);
				my_multi_place.set_width_at(my_left_column_width, 1);
				my_multi_place.set_width_at(my_right_column_width, 3);
				// Row 1 is set 40 pixels shorter than the summed line heights.
				my_multi_place.set_height_at(my_column_height - 40, 1);
				my_screen_location = my_multi_place.get_rect();
			}

			public override void draw(Microsoft.DirectX.Direct3D.Device device)
			{
				Rectangle left_rect = my_multi_place.get_rect_at(1, 1);
				Rectangle right_rect = my_multi_place.get_rect_at(3, 1);
				left_rect.Y -= 15;
				right_rect.Y -= 15;
				right_rect.X += 10;
				our_multi_texture.draw(device, my_multi_place);

				int count = 0;

				foreach (string entry in my_topics)
				{
					string text = (string) my_texts[count];

					my_font.draw(entry, left_rect.X, left_rect.Y, Color.FromArgb(255, 255, 255));
					my_font.draw(text, right_rect.X, right_rect.Y, Color.FromArgb(255, 255, 255));
					count++;

					// Lines advance by the text's height only, while add_text summed the taller of
					// topic and text.
					left_rect.Y += (int) my_font.get_text_extend(text).Height;
					right_rect.Y += (int) my_font.get_text_extend(text).Height;
				}
				
			}
			public void center_on_x(int x)
			{
				// E.g. a 300-wide box centred on 800 gets X = 800 - 150 + 8 = 658.
				my_screen_location.X = x - my_screen_location.Width / 2 + 8;
				my_multi_place.set_x(my_screen_location.X);
			}
			public void set_width(int width)
			{
				// Adds the gap between the requested and current total width to the right column;
				// e.g. a total of 400 with a right column of 250 and a request of 500 gives 350.
				my_right_column_width = width - my_multi_place.get_rect().Width + my_right_column_width;
				my_multi_place.set_width_at(my_right_column_width, 3);
				my_screen_location = my_multi_place.get_rect();
			}
			/// <summary>
			/// Returns the top-left where row line of the text column starts, using draw's offsets.
			/// Each line is counted at the height of a fixed sample string, so it matches draw only
			/// where the texts have that height.
			/// </summary>
			public Point get_line_pos(int line)
			{
				Rectangle right_rect = my_multi_place.get_rect_at(3, 1);
				right_rect.Y -= 15;
				right_rect.X += 10;

				for (int index = 0; index < line; index++)
				{
					right_rect.Y += (int) my_font.get_text_extend("sadfpqeofpPOWIUEQEVXCNV").Height;
				}

				return new Point(right_rect.X, right_rect.Y);
			}

			protected PlaceMultiscale my_multi_place;
			protected static TextureMultiscale our_multi_texture = null;
			private ArrayList my_topics;
			private ArrayList my_texts;
			private int my_left_column_width;
			private int my_right_column_width;
			private int my_column_height;
			protected AimFont my_font;

			
		}
	}
}
