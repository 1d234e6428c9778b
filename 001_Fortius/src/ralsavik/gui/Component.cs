/*
 * Base menu widget holding a screen rectangle, one State value that covers visibility, enablement,
 * highlight and press at once, and activate and highlight callbacks. Input arrives through
 * handle_key_event and handle_mouse_event and is routed to select and activate, which change the
 * state and fire callbacks only while the component is selectable. Enter activates; Up and Down
 * are handed back to the caller as focus moves.
 */
namespace ralsavik.gui
{
	using System;
	using System.Drawing;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using System.Windows.Forms;
	/// <summary>
	/// Summary description for Component.
	/// </summary>
	public class Component
	{
		public enum MouseState {UP,DOWN,MOVING,DOUBLECLICK};

		public enum KeyEvent{NONE,TO_NEXT,TO_PREV}

		/// <summary>
		/// DirectionButton uses the numeric value as its sprite row, so the order of the first four
		/// values matches the texture layout.
		/// </summary>
		public enum State {NORMAL,HIGHLIGHT,DOWN,DISABLED,INVISIBLE} ;
		protected System.Drawing.Rectangle my_screen_location;
		protected State my_state;
		private ButtonHighlight my_highlight_handler = null;
		private ButtonActivate my_activate_handler = null;

		
		public delegate void ButtonActivate();
		public event ButtonActivate on_activate
		{
			// Handlers are combined into one private delegate, so every subscriber runs on each
			// call; removing the last one sets it back to null.
			add { my_activate_handler = (ButtonActivate) System.Delegate.Combine(my_activate_handler, value); }
			remove { my_activate_handler = (ButtonActivate) System.Delegate.Remove(my_activate_handler, value); }
		}

		public delegate void ButtonHighlight();
		public event ButtonHighlight on_highlight
		{
			add { my_highlight_handler = (ButtonHighlight) System.Delegate.Combine(my_highlight_handler, value); }
			remove { my_highlight_handler = (ButtonHighlight) System.Delegate.Remove(my_highlight_handler, value); }
		}
		private  bool my_is_selectable = true;
		public  Component()
		{	
		}
	
		public  bool is_enabled()
		{
			return my_state != State.DISABLED && my_state != State.INVISIBLE;
		}
		public  bool is_selectable()
		{
			return my_is_selectable && my_state != State.DISABLED && my_state != State.INVISIBLE;
		}

		public virtual  void set_selectable(bool sel)
		{
			my_is_selectable = sel;
		}

		public bool is_down()
		{
			return my_state == State.DOWN;
		}

		public virtual  void draw(Microsoft.DirectX.Direct3D.Device device)
		{
		}
		public  void activate(bool act)
		{
			if(is_selectable())
			{
				if(act)
				{
					my_state=State.DOWN;
					// State becomes DOWN before the callback runs, so a handler already sees the
					// component as pressed.
					if(my_activate_handler!=null)
						my_activate_handler();//invoke activate;
				}else
				{
					my_state=State.NORMAL;//normal
				}
			}
		}
		public virtual  void select(bool act)
		{
			if(is_selectable())
			{
				if(act)
				{
					set_state(State.HIGHLIGHT);
					if(my_highlight_handler!=null)
						my_highlight_handler();//invoke highlight;
				}else
				{
					set_state(State.NORMAL);
				}
			}
		}
		public virtual  void handle_mouse_event(int x,int y, MouseState state_p)
		{
		}
			
		public virtual  KeyEvent handle_key_event( KeyEventArgs key, bool key_is_down ) 
		{
			// Enter plays a click and activates, then returns NONE; Up and Down only report
			// navigation; other keys return NONE.
			switch ( key.KeyCode )
			{
					case Keys.Enter:
				    {
				    	Sounds.play_click();
					    activate(true);
				    }
					break;
					case Keys.Down:
					{
					  return KeyEvent.TO_NEXT;
				    }
				
					case Keys.Up:
					{
						  return KeyEvent.TO_PREV;
				    }
				
					case Keys.Escape:
						break;
					case Keys.Right:
						break;
			}
		   return KeyEvent.NONE;
		}
		public virtual  void handle_key_event(char c)
		{
		}
		public virtual   void restart()
		{
			// Clears HIGHLIGHT or DOWN but keeps DISABLED and INVISIBLE.
			if(my_state != State.DISABLED && my_state != State.INVISIBLE)
				my_state=State.NORMAL;
		}
		public virtual bool is_over(int x, int y)
		{
			// The rectangle goes through the engine's Transform before the mouse point is tested.
			System.Drawing.Rectangle my_rect = Fortius.App.SEngine.Transform(
				my_screen_location);
			return my_rect.Contains(x,y);
		}
		public void enable(bool enable_p)
		{
			// Enabling only lifts DISABLED, so an invisible component stays invisible; disabling
			// replaces any state, INVISIBLE included.
			if(enable_p && my_state == State.DISABLED) 
				my_state=State.NORMAL;
			else if(!enable_p) 
			{
				my_state=State.DISABLED;
			}		
		}
		public void set_visible(bool visible) 
		{
			
			if(visible && my_state == State.INVISIBLE) 
				my_state=State.NORMAL;
			else if(!visible) 
			{
				my_state=State.INVISIBLE;
			}
		}
		public bool is_visible() 
		{
			return my_state != State.INVISIBLE;
		}

		public virtual  void set_screen_location(System.Drawing.Point p)
		{
			my_screen_location.X=p.X;
			my_screen_location.Y=p.Y;
		}
		public System.Drawing.Point  get_screen_location()
		{
			
			return new System.Drawing.Point(my_screen_location.X,my_screen_location.Y);
		}
		public virtual void set_state(State state)
		{
			my_state = state;
		}
		public virtual State get_state()
		{
			return my_state;
		}
	}
}
