/*
 * Draws a scrollable list of text rows inside a stretched frame and tracks one selected row for
 * keyboard and mouse. Slot 0 of my_rows is the header and data rows follow, while my_selected and
 * my_top_element count data rows from zero, so data index k lives in my_rows[k+1]. The key and
 * mouse handlers move these two values and raise the highlight, change and sort events. draw
 * renders the page from my_top_element onward with the same row step the mouse hit test uses.
 */
namespace ralsavik.gui
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Diagnostics;
	using System.Windows.Forms;
	using Microsoft.DirectX.Direct3D;

	public class Table : Component
	{

		/// <summary>
		/// Scale passed to my_font.set_size; it also decides how many rows fit a page.
		/// </summary>
		protected double FONT_TEXT_SIZE = 0.9;

		protected double FONT_HEAD_SIZE = 1.1;

		/// <summary>
		/// Called for each shown data row with the screen position of its first column and its data
		/// index, before its text is drawn.
		/// </summary>
		public delegate void OnDrawItem(int x, int y, int item_nr);
		public delegate void OnSort(int index);

		protected int my_width=0;
		protected int my_height=0;
		protected PlaceMultiscale my_multi_place;

		// a row is number 1..n+1, with the selection being defined as 0..n
		protected ArrayList my_rows = new System.Collections.ArrayList();
		protected AimFont my_font;
		
		/// <summary>
		/// Pixel width per column, matched to cells by position; draw reads an entry for every cell
		/// of a row.
		/// </summary>
		protected ArrayList my_widths = new System.Collections.ArrayList();
		/// <summary>
		/// Header hit areas, filled once by enableSort from the widths and location known at that
		/// moment.
		/// </summary>
		protected ArrayList my_title_rectangles = new System.Collections.ArrayList();
		/// <summary>
		/// Rows per page, recomputed whenever the text font size changes.
		/// </summary>
		protected int my_max_rows;

		/// <summary>
		/// -32 marks no selection; the handlers treat any negative value that way.
		/// </summary>
		protected int my_selected = -32;
		protected int my_top_element = 0;

		/// <summary>
		/// Optional per-cell color codes, indexed in step with my_rows including the header slot.
		/// </summary>
		protected ArrayList my_color_rows = new ArrayList();

		protected DirectionButton my_button_up;
		protected DirectionButton my_button_down;

		protected bool enable_sort;

		private Table()
		{
		}

		/// <summary>
		/// The frame covers x, y, width and height; the page holds as many rows as fit the height
		/// (see set_text_font_size), and the scroll buttons sit in the lower right corner.
		/// </summary>
		public Table(int x, int y, int width, int height)
		{
			// The frame cut and the selection bar are shared by all tables until reinit.
			if(our_multi_texture == null)
			{
				our_multi_texture = TextureMultiscale.frame();
			}
			our_selections = Resources.instance().my_image_bundle2;
			my_width = width;
			my_height = height;
			my_multi_place = new PlaceMultiscale(our_multi_texture, x, y);
			// The middle cell takes what the borders leave of the width and height.
			my_multi_place.set_width_at(width - our_multi_texture.get_width() + our_multi_texture.get_rect_at(1, 0).Width, 1);
			// With the frame's cuts (820 wide with a 712 middle, 414 high with a 307 middle), a
			// 600 by 400 table gets a 492 by 293 middle cell, so 38+492+70 = 600 and 38+293+69 =
			// 400.
			my_multi_place.set_height_at(height - our_multi_texture.get_height() + our_multi_texture.get_rect_at(0, 1).Height, 1);
			// Read after the sizes are set so it holds the full frame size; set_screen_location
			// later changes only its corner.
			my_screen_location = my_multi_place.get_rect();
			my_font = new AimFont(Fortius.MenuApp.instance().ConsoleFont);
			// Needs my_font and my_height set first, as it derives my_max_rows from them.
			set_text_font_size(FONT_TEXT_SIZE);

			my_button_up = new DirectionButton(0, 0, DirectionButton.Type.UP_TABLE);
			my_button_up.on_activate += new ButtonActivate(this.on_button_up_activate);
			my_button_down = new DirectionButton(0, 0, DirectionButton.Type.DOWN_TABLE);
			my_button_down.on_activate += new ButtonActivate(this.on_button_down_activate);
			// Runs last because it also places the scroll buttons, which must already exist.
			set_screen_location(new Point(x, y));
		}

		public delegate void SelectChange(int i);

		public event SelectChange on_select_change;
		public event SelectChange on_select_highlight;
		public event OnDrawItem on_draw_item;
		public event OnSort on_sort;

		
		public void add_column_width(int width)
		{
			Trace.Assert(my_top_element >= 0);
			this.my_widths.Add(width);
			Trace.Assert(my_top_element >= 0);
		}

		/// <summary>
		/// Builds the header rectangles from the widths added so far, so it belongs after every
		/// add_column_width. With widths 100 and 200 the headers start at X+40 and X+170, where
		/// draw puts the header text.
		/// </summary>
		public void enableSort(bool sort)
		{
			enable_sort = true;
			int accumulatedX = my_screen_location.X + 40;  //not sure why, but there's 40 pixels offset in how the headers are laid out.
			int headerY = my_screen_location.Y + 2;
			foreach(int width in my_widths)
			{
				Rectangle r = new Rectangle(accumulatedX, headerY, width, 38);
				my_title_rectangles.Add(r);
				accumulatedX += width + 30;
			}
		}

		private bool enable_ellipsis;

		public void enableEllipsis(bool ellipsis)
		{
			enable_ellipsis = true;
		}

		/// <summary>
		/// The first list ever added lands in slot 0 and is drawn as the header; adding a row also
		/// moves a missing selection to the first data row.
		/// </summary>
		public void add_row(ArrayList row)
		{
			Trace.Assert(my_top_element >= 0);
			if(my_selected < 0)
				my_selected = 0;
			my_rows.Add(row);
			Trace.Assert(my_top_element >= 0);
		}

		/// <summary>
		/// The color list needs one char code per column and goes to the same index as its row.
		/// </summary>
		public void add_row(ArrayList row, ArrayList c_row)
		{
			Trace.Assert(my_top_element >= 0);
			if(my_selected < 0)
				my_selected = 0;
			my_rows.Add(row);
			my_color_rows.Add(c_row);
			Trace.Assert(my_top_element >= 0);
		}

		public void set_title(ArrayList row)
		{
			Trace.Assert(my_top_element >= 0);
			if(my_selected < 0)
				my_selected = 0;
			if(my_rows.Count < 1)
				my_rows.Add(row);
			else
				my_rows[0] = row;
			Trace.Assert(my_top_element >= 0);
		}


		/// <summary>
		/// Brings the selection and page back in range. Example: 16 lists (15 data rows), 10 rows a
		/// page and my_selected 20 give a selection of 14, and any top above 16 - 10 - 1 = 5 drops
		/// to 5.
		/// </summary>
		public void validate_selection()
		{
			while(my_selected >= get_size())
			{
				my_selected --;
			}
			if(my_selected < 0)
			{
				my_selected = -32;
				return;
			}

			if(my_top_element > my_rows.Count - my_max_rows - 1)
			{
				my_top_element = my_rows.Count - my_max_rows - 1;
			}
			// When the rows fit on one page the cap is negative, so the top is raised to zero.
			if(my_top_element < 0)
			{
				my_top_element = 0;
			}
		}

		/// <summary>
		/// Removes every data row but keeps the header and its color list; selection and top are
		/// left as they are until validate_selection runs.
		/// </summary>
		public void clear()
		{
			Trace.Assert(my_top_element >= 0);
			if(my_color_rows.Count > 0)
			{
				while(my_rows.Count > 1)
				{
					my_rows.RemoveAt(1);
					my_color_rows.RemoveAt(1);
				}
			}
			else
			{
				while(my_rows.Count > 1)
				{
					my_rows.RemoveAt(1);
				}
			}
			Trace.Assert(my_top_element >= 0);
		}

		public void reset_table()
		{
			my_top_element = 0;
			my_selected = -32;
		}

		/// <summary>
		/// Up and Down move one row and scroll to keep it visible; past either end, or with no data
		/// rows, focus moves on through TO_NEXT or TO_PREV instead.
		/// </summary>
		public override KeyEvent handle_key_event(KeyEventArgs key, bool key_is_down)
		{
			Trace.Assert(my_top_element >= 0);
			switch(key.KeyCode)
			{
				case Keys.Down:
					if(my_rows.Count <= 1)
					{
						my_selected = -32;
						return KeyEvent.TO_NEXT;
					}
					Sounds.play_change();
					if(my_selected < 0)
						my_selected = -1;
					my_selected ++;
					// Count-1 is the number of data rows, so this is one past the last; the
					// selection stays on the last row.
					if(my_selected == (my_rows.Count-1))
					{
						my_selected --;
						return KeyEvent.TO_NEXT;
					}

					if(my_selected < my_top_element)
					{
						my_top_element = my_selected;
					}

					// Example: 10 rows a page and top 0; Down to 10 gives top 1.
					if(my_selected >= (my_top_element+my_max_rows))
					{
						my_top_element = my_selected - my_max_rows + 1;
					}
					// Moving raises only the highlight event; the change event waits for Enter or
					// a click.
					if(on_select_highlight != null)
					{
						on_select_highlight(my_selected);
					}
					break;

				case Keys.Up:
					if(my_rows.Count <= 1)
					{
						my_selected = -32;
						return KeyEvent.TO_PREV;
					}
					Sounds.play_change();
					my_selected --;
					if(my_selected < 0)
					{
						// Stays on the first data row; from -32 it returns to -32.
						my_selected ++;
						return KeyEvent.TO_PREV;
					}

					if(my_selected < my_top_element)
					{
						my_top_element = my_selected;
					}

					if(my_selected >= (my_top_element+my_max_rows))
					{
						my_top_element = my_selected - my_max_rows + 1;
					}
					if(on_select_highlight != null)
					{
						on_select_highlight(my_selected);
					}
					break;

				// Reports the current selection, which can be -32, then activates the table.
				case Keys.Enter:

					if(on_select_change!=null)
					{
						on_select_change(my_selected);
					}

					activate(true);
					Trace.Assert(my_top_element >= 0);
					Sounds.play_click();
					return KeyEvent.TO_NEXT;

				case Keys.Escape:
					Trace.Assert(my_top_element >= 0);
					return KeyEvent.TO_PREV;
			}
			Trace.Assert(my_top_element >= 0);
			return KeyEvent.NONE;
		}


		/// <summary>
		/// Both scroll buttons see every mouse event before the bounds check; rows and headers are
		/// then hit-tested in screen space.
		/// </summary>
		public override void handle_mouse_event(int x, int y, MouseState state_p)
		{
			Trace.Assert(my_top_element >= 0);

			my_button_up.handle_mouse_event(x, y, state_p);
			my_button_down.handle_mouse_event(x, y, state_p);

			if(!is_over(x, y))
			{
				Trace.Assert(my_top_element >= 0);
				return;
			}

			// Same start offset and row step as draw, so hit areas sit on the drawn rows.
			int accu_height = 20; // this one is used for table internal calcs
			for(int i = 0; i < my_rows.Count; i++)
			{
				ArrayList row = (ArrayList)my_rows[i];
				Rectangle rect = my_screen_location;
				rect.X += 6; // magic number
				rect.Width -= 38;
				rect.Y += accu_height;  
				string text = "";
				for(int j = 0; j < row.Count; j++)
				{
					text += (string)row[j];
				}
				// A hit area is as tall as this list's joined text, while rows are spaced by the
				// fixed sample height added below.
				rect.Height = (int)my_font.get_text_extend(text).Height;

				// Slot 0 is the header; screen slot i shows data index i-1+my_top_element. With
				// top 3, a click on slot 2 selects 4.
				if(i > 0)
				{
					// x and y are screen coordinates, so the virtual rectangle is transformed
					// first.
					if(Fortius.App.SEngine.Transform(rect).Contains(x,y))
					{
						if(state_p == MouseState.DOWN)
						{
							// The first test holds for every i above 0; the second limits hits to
							// the first my_max_rows slots, since all lists are walked.
							if( (i-1  + my_top_element >= my_top_element) &&
								(i-1  + my_top_element < my_top_element + my_max_rows))
							{
								my_selected = i - 1 + my_top_element;
								Sounds.play_change();

								if(on_select_change != null)
								{
									on_select_change(my_selected);
								}
							}
						}

						// A double click selects and activates without raising the change event.
						if(state_p == MouseState.DOUBLECLICK)
						{
							if( (i-1  + my_top_element >= my_top_element) &&
								(i-1  + my_top_element < my_top_element + my_max_rows))
							{
								my_selected = i - 1 + my_top_element;
								Sounds.play_click();
								activate(true);
							}
						}
					}
				}
				// This step must match draw and set_text_font_size, or hit areas and page size
				// drift from the drawn rows.
				accu_height += (int)my_font.get_text_extend("wpqtlAPOWE").Height + 5; // another magic number
			}
			
			Trace.Assert(my_top_element >= 0);

			int index = 0;
			// Exists only after enableSort; a press passes the column index to on_sort and ends
			// handling.
			foreach(Rectangle titleRect in my_title_rectangles)
			{
				if( Fortius.App.SEngine.Transform(titleRect).Contains(x,y))
				{
					if( state_p == MouseState.DOWN)
					{
						if (on_sort != null)
						{
							on_sort(index);
						}
						index = 0;
						return;
					}
				}
				index++;
			}
		}


		protected void on_button_up_activate()
		{
			Trace.Assert(my_top_element >= 0);
			my_top_element --;
			if(my_top_element < 0)
				my_top_element = 0;
			Trace.Assert(my_top_element >= 0);
		}

		/// <summary>
		/// Scrolls one row without moving the selection.
		/// </summary>
		protected void on_button_down_activate()
		{
			Trace.Assert(my_top_element >= 0);
			my_top_element ++;
			// The largest top element is Count - max_rows - 1, the scroll that fills the last
			// page; with fewer rows than a page the top stays at zero.
			if(my_top_element > my_rows.Count - my_max_rows - 1)
				my_top_element = my_rows.Count - my_max_rows - 1;
			if(my_top_element < 0)
				my_top_element = 0;
			Trace.Assert(my_top_element >= 0);
		}


		//////////////////////////////////////////////
		//
		//  DRAW TABLE
		//
		//
		//////////////////////////////////////////////

		protected static TextureMultiscale our_multi_texture=null;
		/// <summary>
		/// Drops the shared frame so the next Table constructor cuts a new one; draw reads this
		/// static field, so a table must be built before tables draw again.
		/// </summary>
		public static void reinit()
		{
			our_multi_texture = null;
		}
		
		/// <summary>
		/// Selection bar texture, refreshed from image bundle 2 by each constructor.
		/// </summary>
		protected static Microsoft.DirectX.Direct3D.Texture our_selections=null;

		/// <summary>
		/// Draws frame, header, the page of data rows with a bar behind the selected one, then the
		/// scroll buttons; slot 0 must exist, as the header is read unconditionally.
		/// </summary>
		public override void draw(Microsoft.DirectX.Direct3D.Device device)
		{
			Trace.Assert(my_top_element >= 0);

			our_multi_texture.draw(device,my_multi_place);
			int accu_height = 20; // this one is used for table internal calcs
			
			// title, needs special attention
			ArrayList row = (ArrayList)my_rows[0];

			ArrayList color_row = new ArrayList();
			if(my_color_rows.Count > 0)
			{
				color_row = (ArrayList)my_color_rows[0];
			}
			int accu_offset = 40;

			for(int j = 0; j < row.Count; j++)
			{
				string text = (string)row[j];
				// The header size is set per cell and the text size restored at once, so the row
				// step below is measured at text size.
				my_font.set_size(FONT_HEAD_SIZE);
				my_font.draw(text, my_screen_location.X + accu_offset, my_screen_location.Y + accu_height, Color.FromArgb(184,250,255));
				my_font.set_size(FONT_TEXT_SIZE);
				accu_offset += (int)my_widths[j] + 30;
			}
			// The loop below starts at list my_top_element+1 and shows at most my_max_rows lists.
			// Example: top 5, 10 a page, 12 lists: lists 6 to 11.
			accu_height += (int)my_font.get_text_extend("wpqtlAPOWE").Height + 5; // yet another magic number?


			// rest of rows
			for(int i = (int)my_top_element + 1; i < Math.Min(my_rows.Count, 1 + my_top_element + my_max_rows); i++)
			{
				row = (ArrayList)my_rows[i];
				if(my_color_rows.Count > 0)
				{
					color_row = (ArrayList)my_color_rows[i];
				}
				accu_offset = 40;

				// my_selected counts data rows, so the selected list is one index higher.
				if(i == my_selected + 1)
				{
					Rectangle rect = my_screen_location;
					rect.X += 6; // magic number
					rect.Width -= 38;
					rect.Y += accu_height;  
					string text = "";
					for(int j = 0; j < row.Count; j++)
					{
						text += (string)row[j];
					}
					rect.Height = (int)my_font.get_text_extend(text).Height;

					// The two bar cuts lie one above the other in the texture (762+35 = 797); the
					// lower, taller one marks a highlighted table. Each is set, queued and
					// rendered on its own.
					if(my_state != State.HIGHLIGHT)
					{
						Fortius.App.SEngine.SetTexture(our_selections);
						Fortius.App.SEngine.AddToBuffer(new Rectangle(490,762,401,35),rect);
						Fortius.App.SEngine.Render();
					}
					else
					{
						Fortius.App.SEngine.SetTexture(our_selections);
						Fortius.App.SEngine.AddToBuffer(new Rectangle(490,797,401,38),rect);
						Fortius.App.SEngine.Render();
					}
				}

				//column by column
				if(on_draw_item!=null)
					on_draw_item(my_screen_location.X + accu_offset, my_screen_location.Y + accu_height, i-1);
				for(int j = 0; j < row.Count; j++)
				{
					string text = (string)row[j];
					// Texts over 18 characters become 15 plus three dots, 18 in all.
					if (this.enable_ellipsis && text.Length > 18)
					{
						text = text.Substring(0,15) + "...";
					}
					if(my_color_rows.Count > 0)
					{
						// Color lists hold boxed chars: 'g' hides the cell, 'r' is red, 'w' white
						// or purple on the highlighted selected row; any other code draws nothing.
						char cc = (char)color_row[j];
						if(i == my_selected + 1 && my_state == State.HIGHLIGHT)
						{
							switch(cc)
							{
								case 'g':	break;
								case 'r':	my_font.draw(text, my_screen_location.X + accu_offset, my_screen_location.Y + accu_height, Color.FromArgb(255,0,0));	break;
								case 'w':	my_font.draw(text, my_screen_location.X + accu_offset, my_screen_location.Y + accu_height, Color.FromArgb(89,44,151));	break;
							}
						}
						else
						{
							switch(cc)
							{
								case 'g':  break;
								case 'r':	my_font.draw(text, my_screen_location.X + accu_offset, my_screen_location.Y + accu_height, Color.FromArgb(255,0,0));	break;
								case 'w':	my_font.draw(text, my_screen_location.X + accu_offset, my_screen_location.Y + accu_height, Color.FromArgb(255, 255,255));	break;
							}
						}
					}
					else
					{
						if(i == my_selected + 1 && my_state == State.HIGHLIGHT)
						{
							my_font.draw(text, my_screen_location.X + accu_offset, my_screen_location.Y + accu_height, Color.FromArgb(89,44,151));
						}
						else
						{
							my_font.draw(text, my_screen_location.X + accu_offset, my_screen_location.Y + accu_height, Color.FromArgb(255, 255, 255));
						}
					}
				
					// Same column step as the header and enableSort.
					accu_offset += (int)my_widths[j] + 30;
				}
				accu_height += (int)my_font.get_text_extend("wpqtlAPOWE").Height + 5;
			}
			
			// Buttons appear only when data rows overflow a page; each is disabled at its end of
			// the scroll range.
			if(my_rows.Count - 1 > my_max_rows)
			{
				if(my_top_element == 0)
					my_button_up.enable(false);
				else
					my_button_up.enable(true);

				if(my_top_element == (my_rows.Count - my_max_rows - 1))
					my_button_down.enable(false);
				else
					my_button_down.enable(true);

				my_button_up.draw(device);
				my_button_down.draw(device);
			}
			Trace.Assert(my_top_element >= 0);
		}

		// column goes from 0 -> n
		public string get_selected(int column)
		{
			Trace.Assert(my_top_element >= 0);
			// Falls back to the first row when the selection is past the end or negative.
			if(my_selected >= my_rows.Count - 1 || my_selected < 0)
				my_selected = 0;
			Trace.Assert(my_top_element >= 0);
			// Data index k is read from list k+1, column by position.
			return (string)(((ArrayList)my_rows[my_selected + 1])[column]);
		}

		/// <summary>
		/// Validates first, so it returns -32 when there are no data rows.
		/// </summary>
		public int get_selection()
		{
			Trace.Assert(my_top_element >= 0);
			validate_selection();
			return my_selected;
		}

		/// <summary>
		/// Clamps to the last data row and scrolls to show it: 10 a page, top 0, selecting 14 of 20
		/// gives top 5.
		/// </summary>
		public void set_selection(int i)
		{
			Trace.Assert(my_top_element >= 0);
			my_selected = i;
			if(my_selected >= get_size())
				my_selected = get_size() - 1;
			if(my_selected < my_top_element)
			{
				my_top_element = my_selected;
			}
			
			if(my_selected >= (my_top_element + my_max_rows))
			{
				my_top_element = my_selected - my_max_rows + 1;
			}

			// On an empty table the selection becomes -1 and pulls the top to -1, raised back
			// here.
			if(my_top_element < 0)
				my_top_element = 0;
			Trace.Assert(my_top_element >= 0);
		}

		/// <summary>
		/// Leaves the page where it is, so the selection can lie off the page.
		/// </summary>
		public void set_selection_mp(int i)
		{
			Trace.Assert(my_top_element >= 0);
			my_selected = i;
			if(my_selected >= get_size())
				my_selected = get_size() - 1;
			if(my_top_element < 0)
				my_top_element = 0;
			Trace.Assert(my_top_element >= 0);
		}

		/// <summary>
		/// Counts data rows only; without even a header it gives -1.
		/// </summary>
		public int get_size()
		{
			Trace.Assert(my_top_element >= 0);
			return my_rows.Count - 1;
		}

		/// <summary>
		/// Moves frame and scroll buttons (200 and 130 left of the right edge, 62 above the
		/// bottom); header hit areas stay put.
		/// </summary>
		public override void set_screen_location(Point p)
		{
			Trace.Assert(my_top_element >= 0);
			my_screen_location.X = p.X;
			my_screen_location.Y = p.Y;
			my_multi_place.set_x(p.X);
			my_multi_place.set_y(p.Y);

			my_button_up.set_screen_location(new Point(my_screen_location.Right - 200, my_screen_location.Bottom - 62));
			my_button_down.set_screen_location(new Point(my_screen_location.Right - 130, my_screen_location.Bottom - 62));
			Trace.Assert(my_top_element >= 0);
		}

		public void set_head_font_size(double size)
		{
			this.FONT_HEAD_SIZE = size;
		}

		/// <summary>
		/// Also recomputes the page: a 400 high table with text 25 high fits (400 - 100) / 30 = 10
		/// rows.
		/// </summary>
		public void set_text_font_size(double size)
		{
			this.FONT_TEXT_SIZE = size;
			my_font.set_size(FONT_TEXT_SIZE);
			
			// adjust max row too
			my_max_rows = (int)((my_height - 100) / (my_font.get_text_extend("wpqtlAPOWE").Height + 5));
		}

		/// <summary>
		/// Returns the live list with the header in slot 0; changes show in the table.
		/// </summary>
		public ArrayList get_rows()
		{
			return my_rows;
		}

		public int get_top_element()
		{
			return my_top_element;
		}

		public int get_max_rows()
		{
			return my_max_rows;
		}
	}
}
