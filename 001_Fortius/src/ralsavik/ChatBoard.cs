/*
 * Shows a chat panel drawn over a frame texture. The left column holds word-wrapped messages and
 * can scroll, the right column lists names with optional colour icons, and an edit box sits below.
 * The frame texture is built once from the image bundle and shared by every ChatBoard through a
 * static field until reinit clears it. add_left_text and add_right_text break incoming strings
 * into rows that fit their columns; draw then lays out the place's cells and paints the visible
 * rows each frame. set_screen_location creates the two scroll buttons, so it has to run before
 * draw or mouse events, and the constructor calls it. Pressing Enter while highlighted posts the
 * edit box text as the owner's own message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics;

namespace ralsavik
{
	namespace gui
	{
		/// <summary>
		/// Summary description for ChatBoard.
		/// </summary>
		public class ChatBoard : Component
		{
			/// <summary>
			/// Selects which group of text set_font changes.
			/// </summary>
			public enum Column_text
			{
				LEFT_TOPIC,
				RIGHT_TOPIC,
				LEFT_TEXT,
				RIGHT_TEXT,
				INPUT_TEXT
			};
			/// <summary>
			/// Stored as ints in my_right_icons; draw passes values below 6 to Icons.draw, so NONE
			/// (6) marks a row without an icon.
			/// </summary>
			public enum Icon_colors
			{
				GRAY,
				YELLOW,
				RED,
				BLUE,
				GREEN,
				PURPLE,
				NONE
			};
			/// <summary>
			/// A board with the talk on the left, the riders on the right and the input line below,
			/// framed by the bundle image; set_screen_location places it.
			/// </summary>
			public ChatBoard()
			{
				// The divides are added only when no shared texture exists yet, so later boards
				// reuse the same cut texture.
				if (our_multi_texture == null)
				{
					our_multi_texture = new TextureMultiscale(ref Resources.instance().my_image_bundle1);
					foreach (int x in new int[] { 0, 38, 185, 194, 743, 752, 819 })
						our_multi_texture.add_x_divide(x);
					foreach (int y in new int[] { 0, 38, 100, 110, 200, 210, 316 })
						our_multi_texture.add_y_divide(y);
				}
				// Each board keeps its own place over the shared texture, so sizes set on it do
				// not affect other boards.
				my_multi_place = new PlaceMultiscale(our_multi_texture, 0, 0);
				my_icons = new Icons();
				my_icons.init();
				my_font = new AimFont(Fortius.MenuApp.instance().ConsoleFont);
				my_editbox = new EditBox();
				// Sized for ScreenServer (board at 700, 560): the riders' column takes x 847 to
				// 1147, right of the field values and left of the InfoBox at 1150.
				my_left_column_width = 100;
				my_right_column_width = 300;
				my_up_column_height = 40;
				my_mid_column_height = 300;
				my_down_column_height = 40;
				my_left_max_rows = 10;
				my_right_max_rows = 10;
				my_left_topic = "";
				my_right_topic = "";
				my_input_text = "";
				my_left_text = new System.Collections.ArrayList();
				my_right_text = new System.Collections.ArrayList();
				my_right_icons = new System.Collections.ArrayList();
				left_topic_font_size = right_topic_font_size = 0.7;
				left_text_font_size = input_text_font_size = 0.5;
				// the riders' names as large as the InfoBox's text
				right_text_font_size = 1.0;
				// Topics white and text purple, as on the InfoBox beside it.
				left_topic_font_color = right_topic_font_color = Color.FromArgb(255, 255, 255);
				left_text_font_color = right_text_font_color = input_text_font_color = Color.FromArgb(79, 31, 145);
				// Called last because the button positions it computes read my_left_column_width
				// and the up and mid heights set above.
				set_screen_location(new Point(0, 0));
			}

			/// <summary>
			/// Drops the shared texture; the next ChatBoard constructed rebuilds it from the image
			/// bundle.
			/// </summary>
			public static new void  reinit()
			{
				ChatBoard.our_multi_texture = null;
			}
			public override void  draw(Microsoft.DirectX.Direct3D.Device device)
			{
				if (my_state == State.INVISIBLE)
					return ;

				// The sizes are reapplied on every draw, and my_screen_location is refreshed from
				// the place, so is_over in handle_mouse_event tests the rectangle actually drawn.
				my_multi_place.set_width_at(my_left_column_width, 1);
				my_multi_place.set_width_at(my_right_column_width, 3);
				my_multi_place.set_height_at(my_up_column_height, 1);
				my_multi_place.set_height_at(my_mid_column_height, 3);
				my_multi_place.set_height_at(my_down_column_height, 5);
				my_screen_location = my_multi_place.get_rect();

				// rects for content elements.
				Rectangle left_topic_rect = my_multi_place.get_rect_at(1, 1);
				// Topics sit 20 pixels above their cells; the right topic also moves 20 right, and
				// that X is where the row icons are drawn.
				left_topic_rect.Y -= 20;
				Rectangle right_topic_rect = my_multi_place.get_rect_at(3, 1);
				right_topic_rect.Y -= 20;
				right_topic_rect.X += 20;
				Rectangle left_text_rect = my_multi_place.get_rect_at(1, 3);
				left_text_rect.Y += 10;
				left_text_rect.Height -= 10;
				Rectangle right_text_rect = my_multi_place.get_rect_at(3, 3);
				// The 52-pixel shift leaves room for the icon left of each name; add_right_text
				// wraps to the column width minus the same 52.
				right_text_rect.X += 52;
				right_text_rect.Y += 10;
				right_text_rect.Height -= 10;
				Rectangle input_text_rect = my_multi_place.get_rect_at(1, 5);

				// draw backgrounds.
				our_multi_texture.draw(device, my_multi_place);

				// handle editbox events
				if (my_state == State.HIGHLIGHT)
				{
					my_editbox.set_has_focus(true);
				}
				else
				{
					my_editbox.set_has_focus(false);
				}

				// draw content.
				my_font.set_size(left_topic_font_size);
				my_font.draw(my_left_topic, left_topic_rect.X, left_topic_rect.Y, left_topic_font_color);

				my_font.set_size(right_topic_font_size);
				my_font.draw(my_right_topic, right_topic_rect.X, right_topic_rect.Y, right_topic_font_color);
				
				my_font.set_size(left_text_font_size);
				if (my_left_text.Count > 0)
				{

					// Draws at most my_left_max_rows rows starting at my_top_element. Each row's
					// pitch is the height of the fixed sample "ABChgj" plus 2, so all rows are
					// evenly spaced. E.g. 14 rows with top 4 and max 10 draws rows 4 to 13.
					for (int index = my_top_element;
							index < System.Math.Min(my_left_text.Count, my_top_element + my_left_max_rows);
							index++)
					{
						my_font.draw((string)my_left_text[index],
							left_text_rect.X,
							left_text_rect.Y + (index - my_top_element) * ((int)my_font.get_text_extend("ABChgj").Height + 2),
							left_text_font_color);
					}


				}
				// Scroll buttons appear only when rows overflow; with 14 rows and max 10, up is
				// disabled at top 0 and down at top 4.
				if (my_left_text.Count > my_left_max_rows)
				{
					if (my_top_element == 0)
					{
						my_button_up.enable(false);
					}
					else
					{
						my_button_up.enable(true);
					}
					if (my_top_element == my_left_text.Count - my_left_max_rows)
					{
						my_button_down.enable(false);
					}
					else
					{
						my_button_down.enable(true);
					}
					my_button_up.draw(device);
					my_button_down.draw(device);
				}

                // The right column does not scroll: only its first my_right_max_rows rows are
                // drawn.
                if (my_right_text.Count > 0)
                {
                    my_font.set_size(right_text_font_size);
                    for (int index = 0;
                            index < System.Math.Min(my_right_text.Count, my_right_max_rows);
                            index++)
                    {
                        // my_right_icons holds one entry per my_right_text row, so the same index
                        // is valid in both lists.
                        int left_padding = (int)my_right_icons[index];

                        my_font.draw((string)my_right_text[index],
                            right_text_rect.X,
                            right_text_rect.Y + index * ((int)my_font.get_text_extend("ABChgj").Height + 2),
                            right_text_font_color);

                        // Continuation rows carry NONE (6), so only the first row of each entry
                        // gets an icon.
                        if (left_padding < 6)
                        {
                            my_icons.draw(left_padding,
                                right_topic_rect.X,
                                right_text_rect.Y + index * ((int)my_font.get_text_extend("ABChgj").Height + 2));
                        }
                    }


                }


				// The edit box takes the input font size every frame, so set_font on INPUT_TEXT
				// applies at the next draw.
				my_font.set_size(input_text_font_size);
				my_editbox.set_font_size(input_text_font_size);
				my_editbox.draw(input_text_rect.X, input_text_rect.Y, input_text_font_color, input_text_font_color);

			}
			/// <summary>
			/// Topics are drawn as given and are not wrapped.
			/// </summary>
			public  void set_topics(string left_topic, string right_topic)
			{
				my_left_topic = left_topic;
				my_right_topic = right_topic;
			}
			/// <summary>
			/// Prefixes messages added with is_self true; if no owner was set, the null
			/// concatenates as empty and the row starts with ": ".
			/// </summary>
			public void set_owner(string owner)
			{
				the_owner = owner;
			}
			/// <summary>
			/// Only stores size and colour for the next draw; the left and right text sizes also
			/// govern how later text is wrapped, while rows already added keep their breaks.
			/// </summary>
			public void set_font(Column_text c_text, double f_size, Color f_color)
			{
				switch (c_text)
				{
					case ChatBoard.Column_text.LEFT_TOPIC:
						left_topic_font_size = f_size;
						left_topic_font_color = f_color;
						break;
					case ChatBoard.Column_text.RIGHT_TOPIC:
						right_topic_font_size = f_size;
						right_topic_font_color = f_color;
						break;
					case ChatBoard.Column_text.LEFT_TEXT:
						left_text_font_size = f_size;
						left_text_font_color = f_color;
						break;
					case ChatBoard.Column_text.RIGHT_TEXT:
						right_text_font_size = f_size;
						right_text_font_color = f_color;
						break;
					case ChatBoard.Column_text.INPUT_TEXT:
						input_text_font_size = f_size;
						input_text_font_color = f_color;
						break;
				}
			}

			/// <summary>
			/// Breaks a message into rows no wider than the left column minus 70 pixels (30 with
			/// the width of 100) and appends them to my_left_text. The appended "\n" makes the loop
			/// emit the last row. For each character, the text from last_return up to but not
			/// including it is measured; when too wide, the row is cut at the last space and the
			/// next starts after it. E.g. with "ab cd" where "ab c" is too wide, at the "d" the row
			/// "ab" is added and the next begins at "c".
			/// </summary>
			public void add_left_text(string text, bool is_self)
			{
				my_font.set_size(left_text_font_size);
				if (text == null) text = "";

				string new_text="";

				if (is_self)
				{
                    new_text = the_owner + ": " + text + "\n";
				}
				else
				{
					new_text = text + "\n";
				}
				
				int max_width = my_left_column_width - 70;

				int last_space = -1;
				int last_return = 0;
				for (int char_index = 0; char_index < new_text.Length; char_index++)
				{
					if (new_text[char_index] == ' ')
					{
						last_space = char_index;
					}
					if (new_text[char_index] == '\n')
					{
						last_space = char_index;

						my_left_text.Add(new_text.Substring(last_return, last_space - last_return));
						// Each row past my_left_max_rows moves the view down one so the newest
						// rows stay visible; the 11th row with max 10 sets the top to 1.
						if (my_left_text.Count > my_left_max_rows)
						{
							my_top_element++;
						}
					}
					else if ((my_font.get_text_extend(new_text.Substring(last_return, char_index - last_return)).Width > max_width)
							&& (last_space != -1))
					{
						my_left_text.Add(new_text.Substring(last_return, last_space - last_return));
						if (my_left_text.Count > my_left_max_rows)
						{
							my_top_element++;
						}
						
						last_return = last_space + 1;
						last_space = -1;
					}
					else
					{
						// A single word wider than the column is split mid-word, one character
						// before the current one; that character starts the next line.
						if (my_font.get_text_extend(new_text.Substring(last_return, char_index - last_return)).Width > max_width)
						{
							my_left_text.Add(new_text.Substring(last_return, char_index - 1 - last_return));
							if (my_left_text.Count > my_left_max_rows)
							{
								my_top_element++;
							}
							
							last_return = char_index - 1;
						}
					}
				}

			}
			/// <summary>
			/// Wraps one entry into rows no wider than the right column minus 52 pixels (248 with
			/// the width of 300), with the same cut rules as add_left_text. The first row gets the
			/// given colour and each continuation row gets NONE, one icon entry per row. Unlike the
			/// left column, no view offset moves here.
			/// </summary>
			public void add_right_text(string text, Icon_colors color)
			{
				my_font.set_size(right_text_font_size);
				if (text == null) text = "";

				string new_text = text + "\n";
				int max_width = my_right_column_width - 52;

				int last_space = -1;
				int last_return = 0;
				for (int index = 0; index < new_text.Length; index++)
				{
					if (new_text[index] == ' ')
					{
						last_space = index;
					}
					if (new_text[index] == '\n')
					{
						last_space = index;
						my_right_text.Add(new_text.Substring(last_return, last_space - last_return));
						// last_return is 0 only while the first row of the entry is being cut.
						if (last_return == 0)
							my_right_icons.Add((int)color);
						else
							my_right_icons.Add((int)Icon_colors.NONE);
					}
					else if ((my_font.get_text_extend(new_text.Substring(last_return, index - last_return)).Width > max_width)
							&& (last_space != -1))
					{
						my_right_text.Add(new_text.Substring(last_return, last_space - last_return));
						if (last_return == 0)
							my_right_icons.Add((int)color);
						else
							my_right_icons.Add((int)Icon_colors.NONE);
						
						last_return = last_space + 1;
						last_space = -1;
					}
					else if ((my_font.get_text_extend(new_text.Substring(last_return, index - last_return)).Width > max_width)
							&& (last_space == -1))
					{
						my_right_text.Add(new_text.Substring(last_return, index - 1 - last_return));
						if (last_return == 0)
							my_right_icons.Add((int)color);
						else
							my_right_icons.Add((int)Icon_colors.NONE);
						
						// the letter that made the line too wide starts the next one
						last_return = index - 1;
					}
				}
			}

			/// <summary>
			/// Replaces the whole right column; r_icons is read at the same index as r_text, so it
			/// needs at least as many entries, each unboxable to Icon_colors.
			/// </summary>
			public void set_right_text(ArrayList r_text, ArrayList r_icons)
			{
				remove_right_text();
				int index = 0;
				foreach (string text in r_text)
				{
					add_right_text(text, (Icon_colors)r_icons[index]);
					index++;
				}
			}

			/// <summary>
			/// Typed characters reach the edit box only while the board is highlighted.
			/// </summary>
			public override void handle_key_event(char c)
			{
				if (my_state == State.HIGHLIGHT)
				{
					my_editbox.handle_key_event(c);
				}
			}
			/// <summary>
			/// Navigation keys are handled here and do not reach the edit box. Enter posts a
			/// non-empty input as the owner's message, clears the box and returns NONE in both
			/// cases. Other keys go to the edit box, whose result is returned.
			/// </summary>
			public override Component.KeyEvent handle_key_event(KeyEventArgs key, bool key_is_down)
			{
				Keys key_code = key.KeyCode;

				switch (key_code)
				{
					case Keys.Tab:
					case Keys.Down:
						return KeyEvent.TO_NEXT;
					case Keys.Enter:
						if ((my_state == State.HIGHLIGHT)
								&& (my_editbox.get_value().Length > 0))
						{
							this.add_left_text(my_editbox.get_value(), true);
							my_editbox.clear_text();
						}
						return KeyEvent.NONE;
					case Keys.Up:
						return KeyEvent.TO_PREV;
					case Keys.Escape:
						return KeyEvent.TO_PREV;
					default:
						break;
				}
				return my_editbox.handle_key_event(key, key_is_down);


			}
			/// <summary>
			/// Both scroll buttons get each event first; then hovering over the board selects it
			/// and focuses the edit box, and moving off clears both.
			/// </summary>
			public override void handle_mouse_event(int x, int y, Component.MouseState state_p)
			{
				my_button_up.handle_mouse_event(x, y, state_p);
				my_button_down.handle_mouse_event(x, y, state_p);
				if (is_over(x, y))
				{
					select(true);
					my_editbox.set_has_focus(true);
				}
				else
				{
					select(false);
					my_editbox.set_has_focus(false);
				}

			}
			protected void on_button_up_activate()
			{
                Trace.Assert(my_top_element >= 0);
				// Clamped at 0, so pressing up at the top leaves the view where it is.
				my_top_element--;
				if (my_top_element < 0)
				{
					my_top_element = 0;
				}
                Trace.Assert(my_top_element >= 0);
			}
			protected void on_button_down_activate()
			{
                Trace.Assert(my_top_element >= 0);

				// Clamped to the row count minus max rows, then to 0 when there are fewer rows
				// than max; e.g. 14 rows with top 4 stays at 4.
				my_top_element++;
				if (my_top_element > my_left_text.Count - my_left_max_rows)
				{
					my_top_element = my_left_text.Count - my_left_max_rows;
				}
				if (my_top_element < 0)
					my_top_element = 0;
                Trace.Assert(my_top_element >= 0);
			}
			/// <summary>
			/// The view goes back to the top, so the next messages are shown from their first line.
			/// </summary>
			public void remove_left_text()
			{
				my_left_text.Clear();
				my_top_element = 0;
			}
			public void remove_right_text()
			{
				// Both lists are cleared together so their indices stay paired.
				my_right_text.Clear();
				my_right_icons.Clear();
			}
			public override void set_screen_location(Point p)
			{
				base.set_screen_location(p);
				my_multi_place.set_x(p.X);
				my_multi_place.set_y(p.Y);
				// Each call builds new buttons and attaches the handlers to them. With the
				// constructor's sizes the up button is at p.X + 74, p.Y + 85 and the down button
				// at p.X + 74, p.Y + 321 (85 + 300 - 64).
				my_button_up = new DirectionButton(p.X + 38 + my_left_column_width - 64,
					p.Y + 38 + my_up_column_height + 7,
					DirectionButton.Type.UP_TABLE);
				my_button_up.on_activate += new ralsavik.gui.Component.ButtonActivate(this.on_button_up_activate);
				my_button_down = new DirectionButton(p.X + 38 + my_left_column_width - 64,
					p.Y + 38 + my_up_column_height + 7 + my_mid_column_height - 64,
					DirectionButton.Type.DOWN_TABLE);
				my_button_down.on_activate += new ralsavik.gui.Component.ButtonActivate(this.on_button_down_activate);
			}

			protected PlaceMultiscale my_multi_place;
			protected Icons my_icons;
			/// <summary>
			/// Shared by all ChatBoards; set on first construction and cleared by reinit.
			/// </summary>
			protected static TextureMultiscale our_multi_texture = null;
			protected AimFont my_font;
			protected EditBox my_editbox;
			protected DirectionButton my_button_up;
			protected DirectionButton my_button_down;
			protected int my_left_column_width;
			protected int my_right_column_width;
			protected int my_up_column_height;
			protected int my_mid_column_height;
			protected int my_down_column_height;
			/// <summary>
			/// Index of the first visible left row; the scroll handlers clamp it to 0 through the
			/// row count minus my_left_max_rows.
			/// </summary>
			protected int my_top_element;
			protected int my_left_max_rows;
			protected int my_right_max_rows;

			protected string my_left_topic;
			protected string my_right_topic;
			protected System.Collections.ArrayList my_left_text;   // elements are strings.
			protected System.Collections.ArrayList my_right_text;   // elements are strings.
			/// <summary>
			/// Icon_colors values boxed as ints, one per my_right_text row.
			/// </summary>
			protected System.Collections.ArrayList my_right_icons;
			protected string my_input_text;

			protected double left_topic_font_size;
			protected double left_text_font_size;
			protected double right_topic_font_size;
			protected double right_text_font_size;
			protected double input_text_font_size;
			protected Color left_topic_font_color;
			protected Color right_topic_font_color;
			protected Color left_text_font_color;
			protected Color right_text_font_color;
			protected Color input_text_font_color;
			protected string the_owner;

			


		}
	}
}
