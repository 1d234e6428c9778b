using System;
using System.Drawing;
using System.Windows.Forms;

using ralsavik;

using Fortius;
using Fortius.core.catalyst;

namespace ralsavik.gui
{
    /// <summary>
    /// Second half of HeightsMap: construction, the highlight, the bar values and the input. In
    /// video mode two sliders mark a section of the route; in the program editor a click picks a
    /// bar and a drag makes it longer or shorter (sideways) and higher or lower (up and down).
    /// </summary>
    public partial class HeightsMap
    {
        /// <summary>
        /// The map covers 720x440 layout pixels at x, y. Video mode draws the video background
        /// and the sliders, values_visible draws each bar's value and length in the bar. The map
        /// takes the focus only after set_selectable(true).
        /// </summary>
        public HeightsMap(int x, int y, bool videomode, bool values_visible)
        {
            // All maps share the sheets: the bar art with its dimmed copy right below it, and the
            // selector and separator art at columns 629 and 680 of the bar sheet.
            if (our_bar_texture == null)
            {
                our_bar_texture = Resources.instance().my_image_bundle3;
                our_bar_texture_rect = new Rectangle(740, 0, 100, 250);
                our_background_texture = Resources.instance().my_image_bundle1;
                our_background_texture_rect = new Rectangle(0, 320, 760, 560);
                our_background2_texture = Resources.instance().my_image_bundle1;
                our_background2_texture_rect = new Rectangle(0, 320, 760, 500);
            }
            my_screen_location = new Rectangle(x, y, 720, 440);
            s_scale = 1.0f;
            my_font = new AimFont(MenuApp.instance().ConsoleFont);
            my_font.set_size(0.8);
            my_is_videomode = videomode;
            my_values_are_visible = values_visible;
            my_slider_left = new Point(0, 0);
            my_slider_right = new Point(my_screen_location.Width, 0);
            on_activate += new ButtonActivate(on_this_activated);
            set_selectable(false);
        }

        /// <summary>
        /// Start and end are in bar-length units; an end of zero means no highlight. The sliders
        /// move to the highlight, or to both ends of the map when there is none, so call this
        /// after set_program.
        /// </summary>
        public void set_highlight(int start, int end)
        {
            my_highlight_start = start;
            my_highlight_end = end;
            my_slider_left.X = 0;
            my_slider_right.X = my_screen_location.Width;
            if (end > 0 && my_total_durations > 0)
            {
                my_slider_left.X = (int)((long)start * my_screen_location.Width / my_total_durations);
                my_slider_right.X = (int)((long)end * my_screen_location.Width / my_total_durations);
            }
        }

        /// <summary>
        /// Draws the value and the length of bar nr (counted from 1) at the top of its area, the
        /// selected bar in the highlight colour; nothing when the map hides values or the text is
        /// wider than the bar.
        /// </summary>
        protected void draw_values(int nr, int duration, double val, Rectangle area)
        {
            if (!my_values_are_visible) { return; }
            string value = my_program.get_value_string(val);
            string length = my_program.get_length_string(duration);
            if (Math.Max(my_font.get_text_extend(value).Width, my_font.get_text_extend(length).Width) > area.Width) { return; }

            Color color = Color.FromArgb(255, 255, 255);
            if (nr - 1 == my_selected) { color = Color.FromArgb(184, 250, 255); }
            my_font.draw(value, area.X + 2, area.Y + 2, color);
            my_font.draw(length, area.X + 2, area.Y + 2 + (int)my_font.get_text_extend(value).Height, color);
        }

        /// <summary>
        /// DOWN on the map starts a drag: in video mode it takes the nearer slider, in the editor
        /// it picks the bar under the mouse. Every 10 layout pixels of drag is one step of
        /// on_distance_change (right is longer) or on_slope_change (up is higher); UP ends it.
        /// </summary>
        public override void handle_mouse_event(int x, int y, MouseState state_p)
        {
            Point p = App.SEngine.ReverseTrainsform(new Point(x, y));
            int pos = p.X - my_screen_location.X;

            if (state_p == MouseState.UP)
            {
                my_update_mouse_pos = 0;
                return;
            }
            if (my_program == null || my_total_durations == 0) { return; }
            if (state_p == MouseState.DOWN && is_over(x, y))
            {
                my_update_mouse_pos = 1;
                my_slider_cursor_begin = p;
                if (my_is_videomode)
                {
                    my_slider_selected = (Math.Abs(pos - my_slider_left.X) <= Math.Abs(pos - my_slider_right.X)) ? 0 : 1;
                }
                else
                {
                    select_bar_at(pos);
                }
            }
            if (my_update_mouse_pos == 0) { return; }

            if (my_is_videomode)
            {
                move_slider(pos);
                return;
            }
            int steps_x = (p.X - my_slider_cursor_begin.X) / 10;
            int steps_y = (my_slider_cursor_begin.Y - p.Y) / 10;
            my_slider_cursor_begin.X += steps_x * 10;
            my_slider_cursor_begin.Y -= steps_y * 10;
            if (steps_x != 0 && on_distance_change != null) { on_distance_change(steps_x); }
            if (steps_y != 0 && on_slope_change != null) { on_slope_change(steps_y); }
        }

        /// <summary>
        /// Left and Right move the selected slider by a hundredth of the map (video mode) or pick
        /// the bar before or after (editor); Space switches between the two sliders. Other keys
        /// work as on any control, so Enter activates (video mode: the section is done).
        /// </summary>
        public override KeyEvent handle_key_event(KeyEventArgs key, bool key_is_down)
        {
            if (my_program == null || my_total_durations == 0) { return base.handle_key_event(key, key_is_down); }
            switch (key.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                    int direction = (key.KeyCode == Keys.Left) ? -1 : 1;
                    if (my_is_videomode)
                    {
                        int slider_x = (my_slider_selected == 0) ? my_slider_left.X : my_slider_right.X;
                        move_slider(slider_x + direction * Math.Max(my_screen_location.Width / 100, 1));
                    }
                    else
                    {
                        my_selected = Math.Max(0, Math.Min(my_program.bar_count - 1, my_selected + direction));
                        if (on_select_change != null) { on_select_change(my_selected); }
                    }
                    return KeyEvent.NONE;
                case Keys.Space:
                    if (my_is_videomode)
                    {
                        my_slider_selected = 1 - my_slider_selected;
                        return KeyEvent.NONE;
                    }
                    break;
            }
            return base.handle_key_event(key, key_is_down);
        }

        /// <summary>
        /// Puts the selected slider at pos (layout pixels from the left of the map), never past
        /// the map's ends or the other slider, makes the section between the sliders the
        /// highlight, and reports the slider's place as a fraction of the route.
        /// </summary>
        protected void move_slider(int pos)
        {
            pos = Math.Max(0, Math.Min(my_screen_location.Width, pos));
            if (my_slider_selected == 0)
            {
                pos = my_slider_left.X = Math.Min(pos, my_slider_right.X);
            }
            else
            {
                pos = my_slider_right.X = Math.Max(pos, my_slider_left.X);
            }
            my_highlight_start = (int)((long)my_slider_left.X * my_total_durations / my_screen_location.Width);
            my_highlight_end = (int)((long)my_slider_right.X * my_total_durations / my_screen_location.Width);
            if (on_select_change != null) { on_select_change((double)pos / my_screen_location.Width); }
        }

        /// <summary>
        /// Selects the bar under pos (layout pixels from the left of the map) and reports its
        /// index, counted from 0.
        /// </summary>
        protected void select_bar_at(int pos)
        {
            long at = (long)pos * my_total_durations / my_screen_location.Width;
            int time = 0;
            for (int i = 0; i < my_program.bar_count; ++i)
            {
                time += my_program.get_bar_length(i);
                if (at < time || i == my_program.bar_count - 1)
                {
                    my_selected = i;
                    if (on_select_change != null) { on_select_change(i); }
                    return;
                }
            }
        }
    } // of class HeightsMap

} // of namespace ralsavik.gui
