using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

namespace ralsavik.gui
{
	/// <summary>
	/// Dit component kan tekst bewerken per toets invoer
	/// </summary>
	public class EditButton : Button
	{
		/// <summary>
		/// One texture is shared by all instances and built by the first constructor. After reinit,
		/// the next constructed button builds it again.
		/// </summary>
		protected static TextureMultiscale our_multi_texture = null;

		public delegate void Validate();

		public event Validate on_validate;
		protected bool my_is_stand_alone;

		public static void reinit()
		{
			our_multi_texture = null;
		}


		/// <summary>
		/// Filters bepalen welke characters wel en niet kunnen worden ingevuld
		/// </summary>
		public enum Filter
		{
			NO_FILTER,
			NUMBERS_ONLY,
			FILENAME_ONLY,
			DATETIME_ONLY,
			IP_ONLY
		}
		protected Filter my_filter = Filter.NO_FILTER;
		/// <summary>
		/// de eigenlijk editbox
		/// </summary>
		public EditBox my_editbox = new EditBox();

		/// <summary>
		/// positie en grootte van de waarde
		/// </summary>
		public int my_value_width = 150;
		
		/// <summary>
		/// constructor van editbutton
		/// </summary>
		/// <param name="x"> x positie van linkerbovenhoek </param>
		/// <param name="y"> y positie van linkerbovenhoek </param>
		/// <param name="caption"> 
		/// label van edit button </param>
		/// <param name="val"> 
		/// waarde die initieel in edit box staat </param>
		public EditButton( int x, int y, string caption, string val )
		{
			my_caption = caption;
			my_editbox.set_value(val);
			my_is_stand_alone = false;

			if( our_multi_texture == null )
			{
				our_multi_texture = new TextureMultiscale(ref Resources.instance().my_image_bundle2);

				// Six x divides give five columns. Column 1 holds the caption and column 3 the
				// value, matching set_width_at and get_rect_at.
				our_multi_texture.add_x_divide( 0 );
				our_multi_texture.add_x_divide( 37 );
				our_multi_texture.add_x_divide( 114 );
				our_multi_texture.add_x_divide( 160 );
				our_multi_texture.add_x_divide( 415 );
				our_multi_texture.add_x_divide( 488 );
				our_multi_texture.add_y_divide( 746 );
				our_multi_texture.add_y_divide( 829 );
			}

			my_multi_place = new PlaceMultiscale( our_multi_texture, x, y );
			my_screen_location = my_multi_place.get_rect();
			my_font = new AimFont(Fortius.MenuApp.instance().ConsoleFont); 
			my_caption_width = (int)my_font.get_text_extend(caption).Width;
			my_multi_place.set_width_at(my_caption_width, 1);
			// The value column is at least 255 px wide, or wider if the initial text needs it.
			my_value_width = System.Math.Max(255, (int)my_font.get_text_extend(val).Width);
			my_multi_place.set_width_at(my_value_width, 3);

			my_screen_location = my_multi_place.get_rect();
			my_caption_height = (int)my_font.get_text_extend(my_caption).Height;
		}
		/// <summary>
		/// stand alone edit button zonder eigen achtergrond, voor in een paneel: de waarde staat
		/// caption_width rechts van x
		/// </summary>
		public EditButton( int x, int y, string caption, string val, int caption_width )
			: this( x, y, caption, val, caption_width, 255 )
		{
		}
		/// <param name="value_width"> breedte van de editbox </param>
		public EditButton( int x, int y, string caption, string val, int caption_width, int value_width )
		{
			// Stand-alone buttons never get a my_multi_place, so methods that resize it return
			// early for them.
			my_caption = caption;
			my_editbox.set_value(val);
			my_is_stand_alone = true;
			my_caption_width = caption_width;
			my_value_width = value_width;
			my_editbox.set_width(value_width);
			my_caption_height = (int)my_font.get_text_extend(my_caption).Height;
			// The bounds are caption_width plus value_width wide and one caption height tall.
			my_screen_location = new Rectangle( x, y, caption_width + value_width, my_caption_height );
		}
		/// <param name="width"> 
		/// breed van editbox de waarde staat in </param>
		public void set_value_width( int width )
		{
			if( my_multi_place == null ) return;
			my_multi_place.set_width_at( width, 3 );
			my_screen_location = my_multi_place.get_rect();
		}
		public void set_scrollable( bool scroll )
		{
			my_editbox.set_scrollable( scroll );
		}
		/// <summary>
		/// set the editbox to be multi-line
		/// </summary>
		public void set_multiline()
		{
			my_editbox.set_multiline(true);
		}
		public void set_value( string val )
		{
			my_editbox.set_value(val);
		}
		public string get_value()
		{
			return my_editbox.get_value();
		}
		public void set_max_charcount( int charcount )
		{
			my_editbox.set_max_charcount( charcount );
		}
		public void set_max_lines( int lines )
		{
			my_editbox.set_max_lines( lines );
		}
		public void set_filter( Filter filter )
		{
			my_filter = filter;
		}
		/// <summary>
		/// set the value to be masked
		/// </summary>
		public void set_masked( bool m )
		{
			my_editbox.set_masked( m );
		}
		/// <summary>
		/// clear the current text in the box
		/// </summary>
		public void clear_text()
		{
			my_editbox.clear_text();
		}
		/// <summary>
		/// reage op muisklik
		/// </summary>
		/// <param name="x"> x positie waar muis was </param>
		/// <param name="y"> y positie waar muis was </param>
		public override void handle_mouse_event( int x, int y, MouseState state_p )
		{
			if( state_p == MouseState.DOWN )
			{
				System.Drawing.Rectangle screenrect_outer;
				if( !my_is_stand_alone )
				{
					screenrect_outer = my_multi_place.get_rect_at( 3, 0 );
					// Centres the text vertically. With a 60 px row and a 16 px caption, Y moves
					// down by (60-17-16)/2 = 13.
					screenrect_outer.Y += ((screenrect_outer.Height - 17) - my_caption_height)/2;
				}
				else
				{
					screenrect_outer = 
						new Rectangle( my_screen_location.X + my_caption_width, my_screen_location.Y, 0, 0 );
				}
				
				// Mouse coordinates are mapped back through the engine transform before being made
				// relative to the edit box origin.
				Point p = Fortius.App.SEngine.ReverseTrainsform(new Point(x,y));
				
				// This runs on every press, before the is_over test. EditBox ignores it unless the
				// box has focus.
				my_editbox.set_cursor_at_mouse( p.X-screenrect_outer.X, p.Y-screenrect_outer.Y );
			}
			
			if( !is_over( x, y ))
			{
				return;
			}
			
			// The button activates only on release, and only when the mouse is over it.
			if( state_p == MouseState.UP )
			{
				activate(true);
			}

		}
		/// <summary>
		/// draw de edit button
		/// </summary>
		/// <param name="device"> screen </param>
		public override void draw( Device device )
		{
			if( my_state == State.INVISIBLE )
			{
				return;
			}

			System.Drawing.Rectangle screenrect_button, screenrect_editbox;
			if( !my_is_stand_alone )
			{
				screenrect_button = my_multi_place.get_rect_at( 1, 0 );
				screenrect_editbox = my_multi_place.get_rect_at( 3, 0 );
				
				screenrect_button.Y += ((screenrect_button.Height - 17) - my_caption_height)/2;
				screenrect_editbox.Y += ((screenrect_editbox.Height - 17) - my_caption_height)/2;

				// Texture states are 0 normal, 1 hover and 2 disabled.
				switch( my_state )
				{
					case State.HIGHLIGHT:
					case State.DOWN:
						// DOWN is turned into HIGHLIGHT here, so the pressed state lasts only
						// until the next draw.
						my_state = State.HIGHLIGHT;
						our_multi_texture.set_state( 1 );	//hover
						break;
					case State.NORMAL:
						our_multi_texture.set_state( 0 ); // normal
						break;
					case State.DISABLED:
						our_multi_texture.set_state( 2 );
						break;
					default:
						break;
				}
				our_multi_texture.draw( device, my_multi_place );
			}
			else
			{
				screenrect_button = new Rectangle( my_screen_location.X, my_screen_location.Y, 0, 0);
				screenrect_editbox = new Rectangle( my_screen_location.X + my_caption_width, my_screen_location.Y, 0, 0 );
			}
			if( color_set )
			{
				// Stand-alone captions are always drawn in the highlight colour.
				if( my_state == State.HIGHLIGHT || my_is_stand_alone )
					my_font.draw( my_caption, screenrect_button.X, screenrect_button.Y, caption_highlight_color);
				else
					my_font.draw( my_caption, screenrect_button.X, screenrect_button.Y, caption_normal_color );
			}
			else
			{
				if( my_state == State.HIGHLIGHT || my_is_stand_alone )
					my_font.draw( my_caption, screenrect_button.X, screenrect_button.Y, Color.FromArgb(255,255,255));
				else
					my_font.draw( my_caption, screenrect_button.X, screenrect_button.Y, Color.FromArgb(79,31,145));
			}

			// Edit box focus follows the highlight state and is refreshed on every draw.
			if( my_state == State.HIGHLIGHT )
			{
				my_editbox.set_has_focus( true );
			}
			else
			{
				my_editbox.set_has_focus( false );
			}
			if( !my_is_stand_alone )
			{
				my_editbox.draw(screenrect_editbox.X, screenrect_editbox.Y);
			}
			else
			{
				my_editbox.draw(screenrect_editbox.X, screenrect_editbox.Y, Color.FromArgb(79,31,145), Color.FromArgb(255,255,255));
			}
		}
		/// <summary>
		/// handle toetsaanslagen afhankelijk van filter
		/// </summary>
		/// <param name="c"> ingedrukte toets </param>
		public override void handle_key_event( char c )
		{
			// Characters outside the filter never reach the edit box, so they do not set the
			// modified flag.
			switch( my_filter )
			{
				case Filter.NO_FILTER:
					my_editbox.handle_key_event( c );
					break;
				case Filter.NUMBERS_ONLY:
					if( c == '.' || c == ',' || c == '-' || c == '/' ||
						( c >= '0' && c <= '9' ))
					{
						my_editbox.handle_key_event( c );
					}
					break;
				case Filter.FILENAME_ONLY:
					// Rejects characters that are not allowed in Windows file names.
					if( c != '\\' && c != '/' && c != ':' && c != '*' && c != '?'
						&& c != '"' && c != '<' && c != '>' && c != '|' )
					{
						my_editbox.handle_key_event( c );
					}
					break;
				case Filter.DATETIME_ONLY:
					if( c == '.' || c == ',' || c == '-' || c == '/' ||  c == ':' ||
						( c >= '0' && c <= '9' ))
					{
						my_editbox.handle_key_event( c );
					}
					break;
				case Filter.IP_ONLY:
					if( c == '.' || ( c >= '0' && c <= '9' ))
					{
						my_editbox.handle_key_event( c );
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// keyevent
		/// </summary>
		/// <param name="key"> ingedrukte toets </param>
		public override KeyEvent handle_key_event( KeyEventArgs key, bool key_is_down ) // virtual function
		{
			
			switch( key.KeyCode )
			{
				// Validation runs before leaving in either direction. Enter also activates the
				// button.
				case System.Windows.Forms.Keys.Tab:
				case System.Windows.Forms.Keys.Down:
				case System.Windows.Forms.Keys.Enter:
					if(key.KeyCode == System.Windows.Forms.Keys.Enter)
						activate(true);
					if(on_validate != null) on_validate();
					return KeyEvent.TO_NEXT;
				case System.Windows.Forms.Keys.Up:
				case System.Windows.Forms.Keys.Escape:
					if(on_validate != null) on_validate();
					return KeyEvent.TO_PREV;
				default:
					// Other keys go to the edit box, which always returns NONE.
					return my_editbox.handle_key_event(key, key_is_down);
			}
		}

		private char GetAlphaNum(System.Windows.Forms.KeyEventArgs e)
		{
			// Filter the non text chars.
			if(e.KeyCode >= System.Windows.Forms.Keys.A && 
				e.KeyCode <= System.Windows.Forms.Keys.Z)
			{
				// Keys.A..Z equal the uppercase ASCII codes. OR-ing 0x20 lowercases them when
				// Shift is up, so Keys.A (0x41) gives 'a' (0x61).
				char ch = (char)(e.KeyCode | (e.Shift ? 0x0 : (System.Windows.Forms.Keys)0x20));
				return ch;
			}
			// Keys.D0..D9 equal the character codes '0'..'9'.
			if(e.KeyCode >= System.Windows.Forms.Keys.D0 &&
				e.KeyCode <= System.Windows.Forms.Keys.D9)
			{
				// Shift doesn't validate num keys.
				char ch = (char)e.KeyCode;
				return ch;
			}
			if(e.KeyCode == System.Windows.Forms.Keys.Space)
				return ' ';

			// '\0' means the key has no text character here.
			return '\0';
		}
		/// <summary>
		/// return de text die uit de EditButton komt
		/// </summary>
		public string GetText()
		{
			return( my_editbox.get_value() );
		}
		/// <summary>
		/// vraag de hoogte op
		/// </summary>
		public int get_height()
		{
			return (int)my_font.get_text_extend( my_caption ).Height;
		}
		/// <summary>
		/// geef breedte van caption terug
		/// </summary>
		public int get_caption_width()
		{
			return my_caption_width;
		}
		/// <summary>
		/// te gebruiken voor elkaar gelijk maken, toekomst zal dit nog on TextButton
		/// gezet worden
		/// </summary>
		public void set_caption_width( int width )
		{
			my_caption_width = width;
		}
		public bool was_modified()
		{
			// Reading clears the edit box flag.
			return my_editbox.was_modified();
		}
		/// <summary>
		/// indien opgeroepen als de button hetzelfde klasse type als deze button is,
		/// dan wordt deze op de max van de twee gezet. 
		/// </summary>
		public override void set_fields_to_max( Button b )
		{
			// Only this button grows. Call it on both buttons of a pair to make them equal.
			if( b is EditButton )
			{
				EditButton editbutton = (EditButton)b;
				// Stand-alone buttons have no multi-scale place and keep their widths.
				if( my_multi_place == null )
				{
					return;
				}
				my_caption_width = System.Math.Max( my_caption_width, editbutton.my_caption_width );
				my_value_width = System.Math.Max( my_value_width, editbutton.my_value_width );
				my_multi_place.set_width_at( my_caption_width, 1 );
				my_multi_place.set_width_at( my_value_width, 3 );
			}
		}
		protected Color caption_normal_color;
		protected Color caption_highlight_color;
		/// <summary>
		/// color_set switches the caption from the built-in colours to these.
		/// </summary>
		protected bool color_set;
		public void set_caption_font_color( Color n_c, Color h_c )
		{
			caption_normal_color = n_c;
			caption_highlight_color = h_c;
			color_set = true;
		}

		public override void set_font_size( double size )
		{
			base.set_font_size( size );
			// Keeps the edit box text the same size as the caption.
			my_editbox.set_font_size( size );
		}
	}
}
