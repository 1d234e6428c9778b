using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Windows.Forms;

namespace ralsavik.gui
{
	/// <summary>
	/// Summary description for DirectionButton.
	/// </summary>
	public class DirectionButton : Component
	{
		public enum Type {UP,DOWN,LEFT,RIGHT,UP_TABLE,DOWN_TABLE};
		protected static Microsoft.DirectX.Direct3D.Texture our_buttons_texture=null;
		
		protected System.Drawing.Rectangle my_texture_rect;
		protected Type my_type;

		public static void  reinit()
		{
		}

		/// <summary>
		/// A 64x64 button at x, y. Each type has its own 64-wide column in the sheet, holding the
		/// four state rows stacked (see draw).
		/// </summary>
		public DirectionButton(int x, int y, Type type)
		{
			our_buttons_texture = Resources.instance().my_image_bundle3;
			my_type = type;
			my_texture_rect = new Rectangle((int)type * 64, 0, 64, 4 * 64);
			my_screen_location = new Rectangle(x, y, 64, 64);
		}

		/// <summary>
		/// The texture strip is split into four equal rows chosen by state. A height of 100 gives
		/// 25-pixel rows, so HIGHLIGHT (1) starts 25 pixels below the top. DISABLED (3) is the last
		/// row.
		/// </summary>
		public  override void  draw(Microsoft.DirectX.Direct3D.Device device)
		{
			Fortius.App.SEngine.SetTexture (our_buttons_texture);

			Rectangle r = my_texture_rect;
			r.Height = my_texture_rect.Height/4;
			r.Y = (int)my_state*r.Height + my_texture_rect.Top;
			Fortius.App.SEngine.AddToBuffer (r, my_screen_location);
			Fortius.App.SEngine.Render ();
		}


		/// <summary>
		/// Leaving the button removes the highlight. A press sets DOWN directly, without the
		/// activate handlers, and those handlers run on release.
		/// </summary>
		public override void handle_mouse_event(int x, int y,MouseState state_p)
		{
			
			if(!is_over(x,y)) 
			{
				select(false);
				return;
			}
			if(state_p == MouseState.DOWN && is_selectable())
			{
				Sounds.play_click();
				my_state = State.DOWN;
				
			}else if( state_p == MouseState.UP)
			{
				activate(true);
			}else
			{
				select(true);
			}
			return;
		}
	}
}
