/*
 * Holds a text value together with an equal-length string of asterisks, a cursor index and a
 * scroll offset, and draws them with an AimFont. Text is shown either on one line, optionally
 * scrolled to keep the cursor visible, or wrapped by to_newlines. Key handlers edit the text at
 * the cursor, and set_cursor_at_mouse maps a click back to a character index. The cursor blinks
 * through a counter that changes on each draw call while focused, so draw must be called every
 * frame.
 */
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System;

namespace ralsavik.gui
{
	public class EditBox
	{
		public delegate void EditChange();

		/// <summary>
		/// When a handler is attached, Delete, Backspace and typed characters only call it and
		/// leave the text unchanged.
		/// </summary>
		public event EditChange on_edit_change;
		protected string my_value = "";	// the actual, possibly multi-line value
		protected int my_width;			// can, if needed, be extended to height
		/// <summary>
		/// Decremented on each focused draw; the cursor shows while it is below 0 and is reset to 5
		/// after passing -5, so it is hidden for 5 frames (4 down to 0) and shown for 6 (-1 down to
		/// -6).
		/// </summary>
		protected int my_cursor_delay = 0;
		protected int my_cursorpos = 0;

		protected int my_max_charcount = 1024;
		protected int my_max_lines = 64;
		protected bool my_was_modified = false;
		protected bool my_is_multiline = false;
		protected bool my_has_focus = false;
		protected bool my_is_scrollable = false;
		/// <summary>
		/// Index of the first character shown when scrolling; the cursor x position in draw is
		/// measured from this index in every mode.
		/// </summary>
		protected int my_window_begin = 0;
		protected AimFont my_font;

		protected bool masked;
		/// <summary>
		/// Kept the same length as my_value so the same cursor indices work on both strings.
		/// </summary>
		protected string masked_value = "";
		public EditBox() 
		{
			my_font = new AimFont(Fortius.MenuApp.instance().ConsoleFont);
		}
		/// <param name="size"> font grootte </param>
		public void set_font_size( double size )
		{
			my_font.set_size( size );
		}
		/// <param name="width"> de breedte van de edit box </param>
		public void set_width( int width )
		{
			my_width = width;
		}
		/// <summary>
		/// wanneer editbox niet in focus is roept draw methode slechts
		/// een deel van de value hierboven op
		/// </summary>
		public void set_scrollable( bool scroll )
		{
			my_is_scrollable = scroll;
			if( !my_is_scrollable ) my_window_begin = 0;
		}
		public string get_value()
		{
			return my_value;
		}
		public void set_value( string val )
		{
			my_value = val;
			StringBuilder sb = new StringBuilder(my_value.Length);
			for(int i = 0; i < my_value.Length; i++)
				sb.Append('*');
			masked_value = sb.ToString();
			my_window_begin = 0;
		}
		/// <summary>
		/// set the text to be masked - is wachtwoord
		/// </summary>
		public void set_masked( bool m )
		{
			masked = m;
		}
		/// <summary>
		/// clear the text
		/// </summary>
		public void clear_text()
		{
			my_cursorpos = 0;
			my_value = "";
			masked_value = "";
		}
		public void draw( int x, int y )
		{
			draw( x, y, Color.FromArgb(79,31,145), Color.FromArgb(51,91,249));
		}
		public void draw( int x, int y, Color normal_color, Color highlight_color )
		{
			// The value can shrink through set_value, so the cursor is clamped before any
			// Substring uses it.
			if( my_cursorpos > my_value.Length )
			{
				my_cursorpos = my_value.Length;
			}

			if( my_is_multiline )
			{
				string multi_value = to_newlines( my_value, my_width );
				my_font.draw( multi_value, x, y, normal_color );

				if( my_has_focus )
				{
					my_cursor_delay--;
					if( my_cursor_delay < 0 )
					{
						Point pos = new Point( 0, 0 );
						int line_begin = 0;
						int num_extra = 0;
						// num_extra counts the newlines to_newlines inserted before the cursor, so
						// my_cursorpos + num_extra indexes the same character in multi_value.
						for( int i = 0; i < my_cursorpos + num_extra; i++ )
						{
							if( i+1 < multi_value.Length  && multi_value[i+1] == '\n' )
							{
								pos.Y += (int)my_font.get_text_extend( multi_value.Substring(line_begin, i-line_begin) ).Height;
								line_begin = i + 2;
								num_extra++;
							}
						}
						if( line_begin < my_cursorpos + num_extra )
						{
							pos.X = (int)my_font.get_text_extend(
								multi_value.Substring( line_begin, my_cursorpos + num_extra - line_begin )).Width;
						}
						x = x + pos.X - 10;
						y = y + pos.Y;
						my_font.draw("|", x , y , highlight_color );
						if( my_cursor_delay < -5 )
						{
							my_cursor_delay = 5;
						}
					}
				}
				return;
			}
			string val;
			// The window first moves back if the cursor is left of it, then the visible text is
			// trimmed to my_width. While the cursor lies past the visible end, the window moves
			// right one character at a time; if 10 characters fit, a 30-character value with the
			// cursor at 25 ends with the window at 15.
			if( my_is_scrollable )
			{
				string src = masked ? masked_value : my_value;
				if( my_cursorpos < my_window_begin )
				{
					my_window_begin = my_cursorpos;
				}
				val = src.Substring( my_window_begin );
				
				while( my_font.get_text_extend( val ).Width > my_width )
				{
					val = val.Substring( 0, val.Length - 1 );
				}
				
				while( my_cursorpos > my_window_begin + val.Length )
				{
					my_window_begin++;

					val = src.Substring( my_window_begin );
					
					while( my_font.get_text_extend( val ).Width > my_width )
					{
						val = val.Substring( 0, val.Length - 1 );
					}
				}
				my_font.draw( val, x, y, normal_color );

				// Two dots mark hidden text before the window (drawn left of x) and after the
				// visible part.
				if( my_window_begin > 0 )
				{
					my_font.draw( "..", x - (int)my_font.get_text_extend("..").Width, y, highlight_color );
				}
				if( my_window_begin + val.Length < my_value.Length ) 
				{
					my_font.draw( "..", x + (int)my_font.get_text_extend(val).Width, y, highlight_color );
				}
			}
			else
			{
				if(masked)
					my_font.draw( masked_value, x, y, normal_color );
				else
					my_font.draw( my_value, x, y, normal_color );
			}
			if( my_has_focus )
			{
				my_cursor_delay--;
				if( my_cursor_delay < 0 )
				{
					if(masked)
						x = x + (int)my_font.get_text_extend(
							masked_value.Substring(my_window_begin, my_cursorpos - my_window_begin )).Width - 10;
					else
						x = x + (int)my_font.get_text_extend(
							my_value.Substring(my_window_begin, my_cursorpos - my_window_begin )).Width - 10;
					my_font.draw("|", x , y , highlight_color );
					if( my_cursor_delay < -5 )
					{
						my_cursor_delay = 5;
					}
				}
			}
		}
		/// <summary>
		/// puts newlines into the text
		/// </summary>
		public string to_newlines( string val, int text_width)
		{
			// Measures the text from line_begin up to but not including i. Once that exceeds
			// text_width, it inserts a newline after the last space, or else before character i-1
			// when the line has no space. i++ steps over the inserted newline.
			string ret_string = val;
			int last_space = -1;
			int line_begin = 0;
			
			for( int i = 0; i < ret_string.Length; i++)
			{
				if( ret_string[i] == ' ' )
				{
					last_space = i;
				}
				if( my_font.get_text_extend( ret_string.Substring( line_begin, i-line_begin ) ).Width > text_width && last_space != -1 )
				{
					ret_string = ret_string.Insert( last_space+1, "\n" );

					// The newline now sits at last_space+1, so the next line starts one past it.
					line_begin = last_space + 2;
					i++;	
					last_space = -1;
				}
				else if (my_font.get_text_extend( ret_string.Substring( line_begin, i-line_begin ) ).Width > text_width )
				{
					ret_string = ret_string.Insert( i-1, "\n" );
					
					line_begin = i; 
					i++;	
				}
			}
			return ret_string;
		}
		public void set_has_focus( bool focus )
		{
			my_has_focus = focus;
		}
		public Component.KeyEvent handle_key_event( KeyEventArgs key, bool key_is_down )
		{
			switch( key.KeyCode )
			{
				case System.Windows.Forms.Keys.Left:
				{
					// Cursor moves stay within 0..my_value.Length, and Up and Down are ignored;
					// the result is always NONE.
					if( my_cursorpos > 0 ) my_cursorpos--;
					break;
				}
				case System.Windows.Forms.Keys.Right:
				{
					if( my_cursorpos < my_value.Length ) my_cursorpos++;
					break;
				}
				case System.Windows.Forms.Keys.Delete:
				{
					my_was_modified = true;
					if( on_edit_change != null ) on_edit_change();
					else if( my_cursorpos < my_value.Length )
					{
						my_value = my_value.Remove( my_cursorpos, 1 );
						masked_value = masked_value.Remove( my_cursorpos, 1 );
					}
					break;
				}
				case  System.Windows.Forms.Keys.Back:
				{
					my_was_modified = true;
					if( on_edit_change != null ) on_edit_change();
					else
					{
						if( my_cursorpos > 0 ) 
						{
							// The pre-decrement moves the cursor left first, so the character
							// before the original cursor is removed from both strings.
							my_value = my_value.Remove( --my_cursorpos, 1 );
							masked_value = masked_value.Remove( my_cursorpos, 1 );
						}
					}
					break;
				}
				case System.Windows.Forms.Keys.Up:
				case System.Windows.Forms.Keys.Down:
				{
					break;
				}				
			}
			return Component.KeyEvent.NONE;
		}
		public void handle_key_event( char c )
		{
			my_was_modified = true;
			if( on_edit_change != null )
			{
				on_edit_change();
				return;
			}
			string strC = "";
			strC+=c;

			string newvalue = my_value.Insert( my_cursorpos, strC );
			string newmaskedvalue = masked_value.Insert(my_cursorpos, "*");

			// Checks the current length, so the value never grows past my_max_charcount.
			if( my_value.Length >= my_max_charcount ) 
			{
				return;
			}
			// Wraps the candidate text and rejects it when it would have my_max_lines or more
			// newlines, i.e. more than my_max_lines lines. This applies even when the box is not
			// multiline.
			string multi = to_newlines( newvalue, my_width );

			int num_nl = 0;
			int temp = multi.IndexOf("\n");
			while( temp >= 0 )
			{
				temp = multi.IndexOf("\n", temp + 1 );
				num_nl++;
			}
			if( num_nl >= my_max_lines )
			{
				return;
			}

			my_value = newvalue;
			masked_value = newmaskedvalue;
			my_cursorpos++;
		}
		/// <param name="x"> x positie veld waar muispointer is </param>
		/// <param name="y"> y positie veld waar muispointer is </param>
		public void set_cursor_at_mouse( int x, int y )
		{
			if(!my_has_focus) return;
			if( x < -5 || y < -5 ) return;	//buiten box
			
			string value = my_value;
			// Single-line hit testing starts at the window, so the window offset is added back to
			// the found index.
			int offset = my_is_multiline ? 0 : my_window_begin;
			if( my_is_multiline )
			{
				value = to_newlines( my_value, my_width );
			}
			else
			{
				value = value.Substring( my_window_begin );
			}
	
			int linespace = (int)my_font.get_text_extend("adfqwerADFQEWR").Height - 3;
			int line_begin = 0;
			int num_nl = 0;
			for( int i = 0; i < value.Length; i++ )
			{			
				int x1 = (int) my_font.get_text_extend( value.Substring( line_begin, i - line_begin )).Width;
				int x2 = (int) my_font.get_text_extend( value.Substring( line_begin, i+1 - line_begin )).Width;
				if( x < x2 && y < linespace )
				{
					// x1 and x2 are the left and right edges of character i, and the cursor goes
					// to the nearer edge: with x1=20, x2=30 and x=27, it lands after the
					// character. num_nl removes the newlines that my_value does not contain.
					if( x - x1 < x2 - x ) { my_cursorpos = i - num_nl + offset; }
					else { my_cursorpos = i+1 - num_nl + offset; }
					return;
				}
				if( my_is_multiline && value[i] == '\n' )
				{
					// Each wrapped newline adds that line's height minus 3 to the bottom bound and
					// starts a new line.
					linespace += (int)my_font.get_text_extend( value.Substring( line_begin, i - line_begin )).Height - 3;
					line_begin = i+1;
					num_nl++;
				}
			}
			if( !my_is_multiline )
			{
				// A click up to 10 pixels past the end of the text puts the cursor at the end.
				if( x < my_font.get_text_extend(value).Width + 10 )
				{
					my_cursorpos = value.Length + offset;
				}
			}
		}
		public void set_multiline( bool multiline )
		{
			my_is_multiline = multiline;
		}
		public void set_max_charcount( int charcount )
		{
			my_max_charcount = charcount;
		}
		public void set_max_lines( int lines )
		{
			my_max_lines = lines;
		}
		public bool was_modified()
		{
			// Read-and-clear: a second call returns false until the next edit sets the flag again.
			bool was_modified = my_was_modified;
			my_was_modified = false;
			return( was_modified );
		}
	}
}
