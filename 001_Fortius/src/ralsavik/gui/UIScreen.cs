/*
 * Base for full-screen menus drawn on a fixed 1600x1200 virtual canvas. Each screen keeps an
 * ordered list of Components, and the index m_selectedcontrol marks the one with focus. The key,
 * mouse and selection helpers switch to the open Dialog's control list whenever my_dialog is set,
 * so the dialog takes the input while the screen behind it still draws. Subclasses call
 * Init(name), add controls, and rely on restart to reset them and focus control 0; on_close goes
 * back to the screen given to set_from_screen. The background texture and the name font are
 * static, loaded by the first Init and dropped by reinit.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using Fortius;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Windows.Forms;

namespace ralsavik.gui
{
  //Base class for all screens.
  public class UIScreen 
  {
    /// <summary>
    /// SetNewRes scales this virtual size onto the real resolution.
    /// </summary>
    public const int VIRT_WIDTH = 1600; // De res. van de texture
    public const int VIRT_HEIGHT = 1200; // nooit veranderen

    /// <summary>
    /// Target of on_close. It is set through set_from_screen.
    /// </summary>
    protected UIScreen my_prev_screen;

    /// <summary>
    /// Shared by every screen, so it is loaded only once.
    /// </summary>
    protected static Texture our_background_texture = null;
    protected static Rectangle our_background_rect = new Rectangle(0, 0, VIRT_WIDTH, VIRT_HEIGHT);
    protected ArrayList m_controllist; //Contains Controls
    /// <summary>
    /// Indexes m_controllist, or the dialog's list while my_dialog is set; -1 means no focus.
    /// </summary>
    protected int m_selectedcontrol = - 1; //Control that has focus. There can only be one at any time
    static private AimFont our_name_font;
    private string my_name;
    /// <summary>
    /// While non-null, selection, keys and mouse go to this dialog's controls.
    /// </summary>
    protected Dialog my_dialog = null;
    /// <summary>
    /// Counts add_button calls and sets how far up the button stack starts.
    /// </summary>
    protected int my_buttons_count = 0;

    public delegate void ControlLoseFocus();
    /// <summary>
    /// Raised when mouse hover moves focus; lose_focus_control_id then holds the index that lost
    /// it.
    /// </summary>
    public event ControlLoseFocus on_losefocus;

    protected bool my_is_init = false;
    public int lose_focus_control_id = 0;

    /// <summary>
    /// Static, so a repeated mouse position and state is ignored even across screens.
    /// </summary>
    protected static int our_prev_mouse_x;
    protected static int our_prev_mouse_y;
    protected static Component.MouseState our_prev_mousestate;
    
    public UIScreen()
    {
      m_controllist = new ArrayList();
      m_controllist.Clear();
    }

    /// <summary>
    /// Returns false unless a subclass overrides it.
    /// </summary>
    public virtual bool Init()
    {
        return false;
    }

    /// <summary>
    /// Replaces the control list and resets the button count, so calling it again discards earlier
    /// controls. Textures and fonts load only while the statics are null.
    /// </summary>
    protected bool Init(string name)
    {
        my_name = name;
        m_controllist = new ArrayList();
        m_controllist.Clear();
        my_buttons_count = 0;

        if (our_background_texture == null)
        {       
            Device device = MenuApp.GetDevice();
            our_background_texture = TextureLoader.FromFile(device, "fortius\\gfx\\background.dds" ,
                    0,
                    0,
                    0, 
                    Usage.None,
                    Format.Unknown,
                    Pool.Managed,
				    Filter.None,
                    Filter.Box,
				    0);                        
        }
		if (our_name_font == null) 
		{
			our_name_font = new AimFont(MenuApp.instance().ConsoleFont);
			our_name_font.set_size(1.0);
		}
        return true;
    }

    //Free memory
    public virtual void Free()
    {
            m_controllist = null;
    }

    //Reinit
    public void reinit()
    {
      our_background_texture = null;
	  our_name_font = null;
    }
    
    /// <summary>
    /// Scans forward from ctrlnumber to the first selectable control. For a list of [label,
    /// button], select(0) focuses index 1; with none, nothing is focused and the index becomes -1.
    /// </summary>
    protected void select(int ctrlnumber)
    {
        ArrayList list = m_controllist;
        if (my_dialog != null)
        {
            list = my_dialog.my_controllist;
        }
        Trace.Assert(ctrlnumber < list.Count);
        this.DeSelectAll();

        Component component = (Component)list[ctrlnumber];
        while (!component.is_selectable())
        {
            if (++ctrlnumber >= list.Count)
                break;
          
            component = (Component)list[ctrlnumber];
        }

        if (ctrlnumber < list.Count)
        {
            //We found a control that may receive focus
            component.select(true);
            m_selectedcontrol = ctrlnumber;
        }
        else
        {
            DeSelectAll();
            m_selectedcontrol = - 1;
        }
    }

    /// <summary>
    /// Searches only the screen's own list, never a dialog's; a control that is not in the list is
    /// ignored.
    /// </summary>
    protected void select(Component comp)
    {
        for (int i = 0; i < m_controllist.Count; ++i)
        {
            if (comp == (Component)m_controllist[i])
            {
                DeSelectAll();
                Trace.Assert(comp.is_selectable());
                comp.select(true);
                m_selectedcontrol = i;
                break;
            }
        }
    }

    protected void DeSelectAll()
    {
        ArrayList list = m_controllist;
        if (my_dialog != null)
        {
            list = my_dialog.my_controllist;
        }
        for (int i = 0; i < list.Count; ++i)
        {
            Component component = (Component)list[i];
            component.select(false);
        }
        m_selectedcontrol = - 1;
    }

    public void set_from_screen(UIScreen screen)
    {
        my_prev_screen = screen;
    }

    //Restart screen
    public virtual void restart()
    {
        int i;
        for (i = 0; i < m_controllist.Count; ++i)
        {
            ((Component)m_controllist[i]).restart();
        }
        m_selectedcontrol = 0;
        GetSelectedControl().select(true);
    }

    protected void draw_background()
    {
        Fortius.App.SEngine.SetTexture(our_background_texture);
        Fortius.App.SEngine.AddToBuffer(our_background_rect, new Rectangle(0, 0, VIRT_WIDTH, VIRT_HEIGHT));
        Fortius.App.SEngine.Render();
    }

	/// <summary>
	/// The dialog and its controls are drawn after the screen's controls, so they appear on top.
	/// </summary>
	protected void draw_controls(Device device)
	{
		foreach (Component comp in m_controllist)
		{
			comp.draw(device);
		}
        if (my_dialog != null)
        {
            my_dialog.draw(device);
            foreach (Component comp in my_dialog.my_controllist)
            {
                comp.draw(device);
            }
        }
	}

    protected void draw_name()
    {
        our_name_font.draw_right(my_name, 1580, 5, System.Drawing.Color.FromArgb(255, 255, 255));
    }

    //Draw the screen
    public virtual void draw(Device device)
    {
        draw_background();
        draw_controls(device);
        draw_name();
    }

    public virtual void FrameMove(float Elapsed, float AppTime)
    {
    }

    public virtual bool HandleKey(char c)
    {
        GetSelectedControl().handle_key_event(c);
        return true;
    }

    //Handle key event
    public virtual bool HandleKey(KeyEventArgs key, bool key_is_down)
    {
        if ((key_is_down) && (key.KeyCode == Keys.Escape))
        {
            on_close();
            return true;
        }
        
        switch (GetSelectedControl().handle_key_event(key, key_is_down))
        {
            case Component.KeyEvent.TO_NEXT:
                Sounds.play_change();
                SelectNextControl();
                break;
            case Component.KeyEvent.TO_PREV:
                Sounds.play_change();
                SelectPrevControl();
                break;
            case Component.KeyEvent.NONE:
            break;
        }
        return true;
    }
    
    
    /// <summary>
    /// Steps backwards with wrap-around; the loop stops only on a selectable control, so the list
    /// needs at least one.
    /// </summary>
    protected void SelectPrevControl()
    {
        ArrayList list = m_controllist;
        if (my_dialog != null)
        {
            list = my_dialog.my_controllist;
        }
        GetSelectedControl().select(false);
        do
        {
            m_selectedcontrol--;
            if (m_selectedcontrol < 0)
            {
                m_selectedcontrol = list.Count - 1;
            } 
        }
        while (!GetSelectedControl().is_selectable());
        GetSelectedControl().select(true);
    }

    /// <summary>
    /// Same as SelectPrevControl, but forwards, wrapping from the end to 0.
    /// </summary>
    protected void SelectNextControl()
    {
        ArrayList list = m_controllist;
        if (my_dialog != null)
        {
            list = my_dialog.my_controllist;
        }
        GetSelectedControl().select(false);
        do
        {
            m_selectedcontrol++;
            if (m_selectedcontrol == list.Count)
            {
                m_selectedcontrol = 0;
            }
        }
        while (!GetSelectedControl().is_selectable());
        GetSelectedControl().select(true);
    }

    //Handle mouse event
    public virtual void HandleMouse(int x, int y, 
        Component.MouseState state)
    {
        // Drops an event with the same position and the same state, and drops a MOVING event that
        // reports no new position.
        if ((our_prev_mouse_x == x) && (our_prev_mouse_y == y))
        {
            if (our_prev_mousestate == state)
            {
                return;
            }
            if (state == Component.MouseState.MOVING)
            {
                return;
            }
        }
        our_prev_mouse_x = x;
        our_prev_mouse_y = y;
        our_prev_mousestate = state;

        ArrayList list = m_controllist;
        if (my_dialog != null)
        {
            list = my_dialog.my_controllist;
        }

        bool over_component = false;

        // Every selectable control receives the event. Moving over one focuses it, plays a sound
        // and raises on_losefocus when focus changed.
        for (int i = 0 ; i < list.Count ; i++)
        {
            Component component = (Component)list[i];
            if (component.is_selectable())
            {
                // Find component the mouse is hovering over

                component.handle_mouse_event(x, y, state);

                if (component.is_over(x, y))
                {
                    over_component = true;
                    // change selection if the mouse is moving over it
                    if (state != Component.MouseState.UP)
                    {
                        if (state == Component.MouseState.MOVING)
                        {
                            int last_selected = m_selectedcontrol;
                            select(i);
                            if (last_selected != m_selectedcontrol)
                            {
                                Sounds.play_change();
                                if (on_losefocus != null)
                                {
                                    lose_focus_control_id = last_selected;
                                    on_losefocus();
                                }
                            }
                        }
                    }
                }
            }
        }
        // A release over no control while the focused control is down calls activate(false) on it.
        if ((!over_component)
            &&(state == Component.MouseState.UP)
            &&(m_selectedcontrol != -1)
            &&(GetSelectedControl().is_down()))
        {
            GetSelectedControl().activate(false);
        }
    }

    public bool add_control(Component control_p)
    {
      m_controllist.Add(control_p);
      return true;
    }

    public bool remove_control(Component control)
    {
        m_controllist.Remove(control);
        return true;
    }

    public void print_control()
    {
        int i = 0;
        foreach (Component comp in m_controllist)
        {
            Trace.WriteLine("comp_" + i + ": " + comp.ToString());
            i ++;
        }
    } 

    public static bool StaticInit()
    {
		Device device = MenuApp.GetDevice();
        return true;
    }

    protected virtual void HandleCommand(int Idcode)
    {
    }

    /// <summary>
    /// Scales the virtual canvas onto the window: 800x600 gives 0.5 on both axes. The letterbox
    /// values computed above are not passed on.
    /// </summary>
    public static void SetNewRes(int Width, int Height)
    {
        float A = 4.0f / 3.0f; //AspectRatio
        float A1 = (float)((float)Width / (float)Height);
        int ScreenWidth, ScreenHeight;
        int left, top;

        if (A1 > A) //Wide screen
        {
            ScreenWidth = (int)(A * Height);
            ScreenHeight = Height;
            left = (Width - ScreenWidth) / 2;
            top = 0;
        } else if (A1 < A) //Narrow screen
        {
            ScreenWidth = Width;
            ScreenHeight = (int)(Width / A);
            left = 0;
            top = (Height - ScreenHeight) / 2;
        } else
        {
            ScreenWidth = Width;
            ScreenHeight = Height;
            left = 0;
            top = 0;
        }

        App.SEngine.SetLinearX(Width / 1600.0f, 0.0f);
        App.SEngine.SetLinearY(Height / 1200.0f, 0.0f);
    }

    /// <summary>
    /// The 0,0 position is replaced when add_button lays out the stack.
    /// </summary>
    protected PushButton add_push_button(string caption)
    {
        PushButton but = new PushButton(0, 0);
        but.set_caption(caption);
        this.add_button(but);
        return but;
    }

    /// <summary>
    /// Stacks every button right-aligned at x 1550, 85 apart, starting at 1100 minus 85 per button.
    /// With three buttons the tops are 845, 930 and 1015, so the lowest stays at 1015. Each button
    /// gets set_fields_to_max with widest, which starts as the new button and then becomes the last
    /// button seen of the same kind.
    /// </summary>
    protected void add_button(Button button)
    {
        this.add_control(button);

        my_buttons_count ++;
        Button widest = button;
        int foffset = 1100 - (my_buttons_count * 85);
        int i = 0;
        foreach (Component comp in m_controllist)
        {
            if (comp is Button)
            {
                ((Button)comp).set_fields_to_max(widest);
                ((Button)comp).set_screen_location(new Point(1550 - ((Button)comp).get_width(), foffset + i * 85)); 
                if (((button is PushButton) && (comp is PushButton))
                || ((button is SelectButton) && (comp is SelectButton))
                || ((button is ValueButton) && (comp is ValueButton))
                || ((button is EditButton) && (comp is EditButton)))
                {
                    widest = (Button)comp;
                }
                ++ i;
            }
        }
    }

    /// <summary>
    /// Same stack layout as add_button, counting only visible buttons, so hidden ones leave no gap.
    /// </summary>
    protected void reset_button_locations()
    {
        int foffset = 1100;
        int i = 0;
        foreach (Component comp in m_controllist)
        {
            if (comp is Button && comp.is_visible())
            {
                foffset -= 85;
            }
        }
        foreach (Component comp in m_controllist)
        {
            if (comp is Button && comp.is_visible())
            {
                ((Button)comp).set_screen_location(new Point(1550 - ((Button)comp).get_width(), foffset + i * 85)); 
                ++ i;
            }
        }
    }


    /// <summary>
    /// m_selectedcontrol must be in range for the active list; at -1 the ArrayList indexer throws.
    /// </summary>
    protected Component GetSelectedControl()
    {
        if (my_dialog == null)
        {
            return (Component)m_controllist[m_selectedcontrol];
        }
        return (Component)my_dialog.my_controllist[m_selectedcontrol];
    }

    protected virtual void on_close()
    {
      MenuApp.instance().set_screen(my_prev_screen);
    }

    /// <summary>
    /// The focused screen control is reset to NORMAL before the dialog takes over, then focus goes
    /// to the dialog's first selectable button.
    /// </summary>
    protected void open_error_dialog(string text)
    {
        GetSelectedControl().set_state(Component.State.NORMAL);
        m_selectedcontrol = 0;
        my_dialog = new Dialog(700,300);
        my_dialog.set_text(text);
        PushButton ok_button = new PushButton(250, 270);
        ok_button.set_caption("OK");
        ok_button.set_state(Component.State.NORMAL);
        ok_button.on_activate += on_error_dialog_ok;
        my_dialog.add_button(ok_button);
        select(0);
    }

    /// <summary>
    /// Closes the dialog and focuses the first selectable control of the screen.
    /// </summary>
    protected virtual void on_error_dialog_ok()
    {
      my_dialog = null;
      select(0);
    }

    public bool is_init()
    {
        return my_is_init;
    }

    public void set_screen_name(string name)
    {
      my_name = name;
    }
  }
}
