/*
 * Draws a HeightSequence as a profile inside my_screen_location, either as one bar per value or as
 * a connected altitude line built from slopes, over a background chosen by video mode. set_program
 * has to run before drawing. It picks the mode and sums the bar lengths into my_total_durations.
 * It also finds the vertical range that draw_blocks and draw_slopes scale against. Each frame,
 * draw paints the background, the profile in two passes (quads, then values), then labels or the
 * two selector handles, then the numbered section separators. Bars outside the highlight range use
 * a dimmed copy of the bar image.
 */
using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;

using ralsavik;

using Fortius;
using Fortius.core.catalyst;

namespace ralsavik.gui
{
    public partial class HeightsMap : Component
    {
        /// <summary>
        /// Static, so every HeightsMap shares these textures, and they hide the same-named members
        /// of Component; reinit clears only the bar texture.
        /// </summary>
        protected new static Texture our_bar_texture = null;
        protected new static Texture our_background_texture = null;
        protected new static Texture our_background2_texture = null;
        protected new static Rectangle our_bar_texture_rect;
        protected new static Rectangle our_background_texture_rect;
        protected new static Rectangle our_background2_texture_rect;

        /// <summary>
        /// Null or a program with no bars makes draw return right after the background.
        /// </summary>
        protected HeightSequence my_program = null;
        /// <summary>
        /// Sum of all bar lengths, which is the divisor for every horizontal position; highlight
        /// and separator values use these same time units.
        /// </summary>
        protected int my_total_durations = 0;
        protected int my_selected = 0;
        /// <summary>
        /// Running altitude in slope mode, the sum of each bar's duration times slope, truncated to
        /// int per bar.
        /// </summary>
        protected double my_last_slope = 0;
        /// <summary>
        /// Vertical range that the profile is stretched over; set_program seeds it and add_bar only
        /// widens it.
        /// </summary>
        protected double my_slope_min = 0;
        protected double my_slope_max = 0;
        /// <summary>
        /// True draws value bars (draw_blocks), false draws the altitude line (draw_slopes);
        /// set_program decides this from has_slopes.
        /// </summary>
        protected Boolean my_is_block_drawn = false;
        protected AimFont my_font;
        protected Boolean my_is_videomode = false;
        protected Boolean my_draw_block_borders = true;
        protected Boolean my_values_are_visible = false;

        protected Point my_slider_left;
        protected Point my_slider_right;
        protected Point my_slider_up;
        /// <summary>
        /// 0 marks the left selector as active, 1 the right; any other value draws both handles
        /// with the default image.
        /// </summary>
        protected int my_slider_selected = 0;
        protected Point my_slider_cursor_begin;
        /// <summary>
        /// Highlighting is on only while my_highlight_end is above zero; bars overlapping start to
        /// end are drawn bright, the rest dimmed.
        /// </summary>
        protected int my_highlight_start = 0;
        protected int my_highlight_end = 0;
        protected int my_update_mouse_pos = 0;

        /// <summary>
        /// Multiplies background sizes and label offsets, so 0 collapses the backgrounds to
        /// nothing.
        /// </summary>
        protected float s_scale = 0;

        public delegate void DrawVideo();
        public delegate void SelectChange(double i);
        public delegate void DistanceChange(int i);
        public delegate void SlopeChange(int i);
        public delegate void DeelparcoursDone();

        /// <summary>
        /// Raised in video mode before the background is drawn, so the video sits behind the frame
        /// texture.
        /// </summary>
        public event DrawVideo on_draw_video = null;
        public event SelectChange on_select_change = null;
        public event DistanceChange on_distance_change = null;
        public event SlopeChange on_slope_change = null;
        public event DeelparcoursDone on_deelparcours_done = null;

        /// <summary>
        /// Only the bar texture is cleared here; the two background textures keep their old values.
        /// </summary>
        public static void reinit()
        {
            our_bar_texture = null;
        }

        // draw function is called each frame
        public override void draw(Device device)
        {
            // An invisible map draws nothing, not even its background or separators.
            if (my_state == State.INVISIBLE) { return; }

            if (my_is_videomode) {

                //--drawvideo
                if (on_draw_video != null) { on_draw_video(); }



                //draw this wideo background
                App.SEngine.SetTexture(our_background_texture);
                // The background starts 9 px left and 35 px above the map area, so its frame can
                // surround the profile.
                Rectangle a = new Rectangle(my_screen_location.X - 9, my_screen_location.Y - 35,
                    (int)(our_background_texture_rect.Width * s_scale), (int)(our_background_texture_rect.Height * s_scale));
                App.SEngine.AddToBuffer(our_background_texture_rect, a);
                App.SEngine.Render();


            }
            else
            {

                //-----------------------------------------
                //draw workout background
                App.SEngine.SetTexture(our_background2_texture);
                // Same placement as the video background, with the workout background texture.
                Rectangle b = new Rectangle(my_screen_location.X - 9, my_screen_location.Y - 35,
                    (int)(our_background2_texture_rect.Width * s_scale), (int)(our_background2_texture_rect.Height * s_scale));
                App.SEngine.AddToBuffer(our_background2_texture_rect, b);
                App.SEngine.Render();
                //-----------------------------------------

            }

            // draw bar or lines
            if (my_program == null || my_program.bar_count == 0 || my_total_durations == 0) { return; }
            // Thanks to the early return above, draw_blocks, draw_slopes and draw_seperators never
            // divide by a zero my_total_durations.
            if (my_is_block_drawn) { draw_blocks(device); }
            else { draw_slopes(device); }

            // Length and value labels show only outside video mode, at x = 745 * s_scale and at y
            // offsets of 20 and 430 scaled.
            if (!my_is_videomode)
            {
                my_font.draw(my_program.length_label, my_screen_location.X + (int)(745f * s_scale), my_screen_location.Y + (int)(430f * s_scale), Color.FromArgb(255, 255, 255));
                my_font.draw(my_program.value_label, my_screen_location.X + (int)(745f * s_scale), my_screen_location.Y + (int)(20f * s_scale), Color.FromArgb(255, 255, 255));
            }
            else if (this.is_selectable())
            {

                //draw this selector
                App.SEngine.SetTexture(our_bar_texture);
                // Each handle is 50 px wide, starting 21 px left of its slider x, and reaches 30
                // px above the map and 70 px below its bottom.
                Rectangle c = new Rectangle(my_screen_location.X + my_slider_left.X - 21, my_screen_location.Y - 30, 50, my_screen_location.Height + 100);

                // Both handle images are 51x568 cells of the bar texture: the cell at x 629 marks
                // the active one, the cell at x 680 the other.
                if (my_slider_selected == 0)
                {
                    App.SEngine.AddToBuffer(new Rectangle(629, 0, 51, 568), c); // selected
                }
                else
                {
                    App.SEngine.AddToBuffer(new Rectangle(680, 0, 51, 568), c); // default
                }

                //draw that selector ----------------------

                c = new Rectangle(my_screen_location.X + my_slider_right.X - 21, my_screen_location.Y - 30, 50, my_screen_location.Height + 100);

                if (my_slider_selected == 1)
                {
                    App.SEngine.AddToBuffer(new Rectangle(629, 0, 51, 568), c); // selected
                }
                else
                {
                    App.SEngine.AddToBuffer(new Rectangle(680, 0, 51, 568), c); // default
                }

                // One Render flushes both handles batched above.
                App.SEngine.Render();
            }

            // draw sperators
            draw_seperators(device);
        }

        /// <summary>
        /// Reports a finished part only in video mode when the map is selectable and a handler is
        /// attached.
        /// </summary>
        protected void on_this_activated()
        {
            if (my_is_videomode && this.is_selectable() && on_deelparcours_done != null) { on_deelparcours_done(); }
        }

        // draw differences of block programs
        protected void draw_blocks(Device device)
        {

            // One texture serves every bar, so the quads can be batched until a Render call.
            App.SEngine.SetTexture(our_bar_texture);
            Rectangle dest_rect = my_screen_location;
            // The lowest value gets a 50 px bar and the highest gets Height - 20 px. Example:
            // Height 270 and a range of 0 to 10 give scale_y 20, so a value of 5 is 50 + 5*20 =
            // 150 px tall.
            double scale_y = (my_screen_location.Height - 70.0) / (my_slope_max - my_slope_min);
            // Pixels per time unit; width 800 over a total of 400 gives 2 px per unit.
            double scale_x = (double)my_screen_location.Width / (double)my_total_durations;
            double vertical_offset = my_slope_min;

            // Values are drawn in a second pass, so no later bar quad covers an earlier bar's
            // numbers.
            for (int pass = 0; pass < 2; ++pass) //two passes, doing bars on first, numbers on second...
            {
                int time = 0;
                int i = 0;
                for (i = 0; i < my_program.bar_count; ++i)
                {
                    int duration = my_program.get_bar_length(i);
                    double slope = my_program.get_bar_value(i);
                    dest_rect.X = (int)(my_screen_location.X + time * scale_x);
                    // Bars are at least 1 px wide, so very short bars stay visible.
                    dest_rect.Width = Math.Max((int)(duration * scale_x), 1);


                    dest_rect.Height = (int)(50 + (slope - vertical_offset) * scale_y);
                    // Bars grow upward from the bottom edge of the map area.
                    dest_rect.Y = my_screen_location.Bottom - dest_rect.Height;

                    if (pass == 0)
                    {

                        //draw w highlight
                        Rectangle src_rect = our_bar_texture_rect;
                        Rectangle src_rect_dim = our_bar_texture_rect;
                        // The dimmed image is the same-sized region directly below the normal one
                        // in the texture.
                        src_rect_dim.Y = src_rect_dim.Bottom;


                        if (my_highlight_end > 0)
                        {

                            // Half-open overlap test of the bar [time, time+duration) with [start,
                            // end). Example: a bar at 100 of length 50 against a highlight of 120
                            // to 200 is bright, because 120 < 150 and 100 < 200.
                            if (my_highlight_start < time + duration && time < my_highlight_end)
                            {
                                App.SEngine.AddToBuffer(src_rect, dest_rect);
                            }
                            else
                            {
                                App.SEngine.AddToBuffer(src_rect_dim, dest_rect);
                            }
                        }
                        else
                        {
                            // With no highlight active, every bar uses the normal image.
                            App.SEngine.AddToBuffer(our_bar_texture_rect, dest_rect);
                        }


                    }
                    else
                    {

                        //draw numbres after highlight

                        draw_values(i + 1, duration, slope, dest_rect);

                    }

                    // time is the bar's start, accumulated before the next iteration, in both
                    // passes.
                    time += duration;
                    // Flushes the batch after every 32 bar quads and sets the texture again before
                    // the next ones; value drawing in pass 1 is not batched here.
                    if (pass == 0 && (i + 1) % 32 == 0)
                    {
                        App.SEngine.Render();
                        App.SEngine.SetTexture(our_bar_texture);
                    }
                }

                // After the loop i equals bar_count, so this renders the leftover quads. Example:
                // 70 bars flush at 32 and 64 here, then the last 6; with exactly 64 bars the loop
                // has already flushed everything.
                if(pass == 0 && i % 32 != 0)
                {
                    App.SEngine.Render();
                }
            }
        }

        // draw slope and altitude as lines
        protected void draw_slopes(Device device)
        {
            // As in draw_blocks, one bar texture covers every segment quad.
            App.SEngine.SetTexture(our_bar_texture);

            //points
            Point p_point, c_point, p2_point, c2_point;

            //---------------------

            double scale_y = (my_screen_location.Height - 70.0) / (my_slope_max - my_slope_min);
            // Pass 0 adds the segment quads and pass 1 draws their values; the points are reset
            // each pass so both passes trace the same path.
            for (int pass = 0; pass < 2; ++pass)
            {
                c_point = new Point(my_screen_location.Left, my_screen_location.Bottom);
                c2_point = new Point(my_screen_location.Right, my_screen_location.Bottom);
                p2_point = new Point();
                // Screen y of altitude 0. Altitude a lands at Y + 20 + (max - a) * scale_y, so the
                // maximum sits 20 px below the top and the minimum 50 px above the bottom.
                double vertical_offset = my_screen_location.Y + 20 + my_slope_max * scale_y;

                int time = 0;
                int i = 0;
                for (i = 0; i < my_program.bar_count; ++i)
                {

                    int duration = my_program.get_bar_length(i);
                    double slope = my_program.get_bar_value(i);

                    p_point = new Point(my_screen_location.Left, (int)vertical_offset);

                    // Segment x positions use integer arithmetic, multiplying before dividing so
                    // the result is not truncated to zero early.
                    p_point.X = my_screen_location.Left + my_screen_location.Width * time / my_total_durations;
                    p2_point.X = my_screen_location.Left + my_screen_location.Width * (time + duration) / my_total_durations;
                    // The altitude rises by duration * slope, which moves the line up the screen;
                    // a negative slope moves it down.
                    vertical_offset -= duration * slope * scale_y;

                    p2_point.Y = (int)vertical_offset;
                    c_point.X = p_point.X;
                    // c_point and c2_point are the bottom corners under the segment, so each quad
                    // runs from the sloped top edge down to the map's bottom.
                    c2_point.X = p2_point.X;

                    if (pass == 0)
                    {

                        Rectangle src_rect = our_bar_texture_rect;
                        Rectangle src_rect_dim = our_bar_texture_rect;
                        src_rect_dim.Y = src_rect_dim.Bottom;

                        // With borders off, both source rectangles shrink to one column 40 px in
                        // and 40 px shorter, and that single column is stretched across the quad.
                        if (!my_draw_block_borders)
                        {
                            src_rect.Width = 1;
                            src_rect.X += 40;
                            src_rect.Height -= 40;
                            src_rect_dim.Width = 1;
                            src_rect_dim.X += 40;
                            src_rect_dim.Height -= 40;
                        }

                        if (my_highlight_end > 0)
                        {


                            // Same half-open overlap test as draw_blocks; the branches below split
                            // a partly covered segment at the highlight edges.
                            if (time + duration > my_highlight_start && time < my_highlight_end)
                            {
                                // The highlight lies strictly inside this segment, so the segment
                                // becomes three quads: dim, bright, dim.
                                if (time < my_highlight_start && time + duration > my_highlight_end)
                                {
                                    Point highlight_start_point = p_point;
                                    Point highlight_start_point_end = c_point;

                                    Point highlight_end_point = p_point;
                                    Point highlight_end_point_end = c_point;

                                    double highlight_start_factor = ((double)my_highlight_start - (double)(time)) / duration;
                                    // Fractions of the segment where the highlight starts and
                                    // ends. Example: a segment at 100 of length 50 with a
                                    // highlight from 110 to 130 gives 0.2 and 0.6.
                                    double highlight_end_factor = ((double)my_highlight_end - (double)(time)) / duration;

                                    highlight_start_point.X += (int)(highlight_start_factor * (p2_point.X - p_point.X));
                                    // Split points are interpolated along the sloped top edge in
                                    // both x and y, and their bottom partners share the same x.
                                    highlight_start_point.Y += (int)(highlight_start_factor * (p2_point.Y - p_point.Y));
                                    highlight_start_point_end.X = highlight_start_point.X;

                                    highlight_end_point.X += (int)(highlight_end_factor * (p2_point.X - p_point.X));
                                    highlight_end_point.Y += (int)(highlight_end_factor * (p2_point.Y - p_point.Y));
                                    highlight_end_point_end.X = highlight_end_point.X;

                                    Rectangle lower_right = src_rect_dim;
                                    lower_right.Width = (int)((1.0 - highlight_end_factor) * lower_right.Width);
                                    lower_right.X = src_rect.Right - lower_right.Width;
                                    src_rect.Width = (int)((highlight_end_factor - highlight_start_factor) * src_rect.Width);
                                    // The three source slices are placed side by side so they add
                                    // up to one continuous strip: the right dim slice keeps (1 -
                                    // end) of the width at the right edge, and the bright slice
                                    // sits just left of it.
                                    src_rect.X = lower_right.Left - src_rect.Width;

                                    src_rect_dim.Width = (int)(highlight_start_factor * src_rect_dim.Width);

                                    App.SEngine.AddToBuffer(src_rect_dim, p_point, highlight_start_point, c_point, highlight_start_point_end);
                                    App.SEngine.AddToBuffer(src_rect, highlight_start_point, highlight_end_point, highlight_start_point_end, highlight_end_point_end);
                                    App.SEngine.AddToBuffer(lower_right, highlight_end_point, p2_point, highlight_end_point_end, c2_point);


                                }
                                else if (time < my_highlight_start)
                                {
                                    Point highlight_start_point = p_point;
                                    Point highlight_start_point_end = c_point;
                                    double highlight_start_factor = ((double)my_highlight_start - (double)(time)) / duration;
                                    highlight_start_point.X += (int)(highlight_start_factor * (p2_point.X - p_point.X));
                                    highlight_start_point.Y += (int)(highlight_start_factor * (p2_point.Y - p_point.Y));
                                    highlight_start_point_end.X = highlight_start_point.X;

                                    src_rect.Width = (int)((1.0 - highlight_start_factor) * src_rect.Width);
                                    src_rect.X = src_rect_dim.Right - src_rect.Width;

                                    src_rect_dim.Width = (int)(highlight_start_factor * src_rect_dim.Width);

                                    App.SEngine.AddToBuffer(src_rect_dim, p_point, highlight_start_point, c_point, highlight_start_point_end);
                                    App.SEngine.AddToBuffer(src_rect, highlight_start_point, p2_point, highlight_start_point_end, c2_point);


                                }
                                else if (time + duration > my_highlight_end)
                                {
                                    Point highlight_end_point = p_point;
                                    Point highlight_end_point_end = c_point;
                                    double highlight_end_factor = ((double)my_highlight_end - (double)(time)) / duration;
                                    highlight_end_point.X += (int)(highlight_end_factor * (p2_point.X - p_point.X));
                                    highlight_end_point.Y += (int)(highlight_end_factor * (p2_point.Y - p_point.Y));
                                    highlight_end_point_end.X = highlight_end_point.X;

                                    src_rect_dim.Width = (int)((1.0 - highlight_end_factor) * src_rect_dim.Width);
                                    src_rect_dim.X = src_rect.Right - src_rect_dim.Width;

                                    src_rect.Width = (int)(highlight_end_factor * src_rect.Width);

                                    App.SEngine.AddToBuffer(src_rect, p_point, highlight_end_point, c_point, highlight_end_point_end);
                                    App.SEngine.AddToBuffer(src_rect_dim, highlight_end_point, p2_point, highlight_end_point_end, c2_point);

                                }
                                else
                                {
                                    // The segment lies fully inside the highlight.
                                    App.SEngine.AddToBuffer(src_rect, p_point, p2_point, c_point, c2_point);
                                }
                            }
                            else
                            {
                                // The segment lies fully outside the highlight.
                                App.SEngine.AddToBuffer(src_rect_dim, p_point, p2_point, c_point, c2_point);
                            }
                        }
                        else
                        {
                            App.SEngine.AddToBuffer(src_rect, p_point, p2_point, c_point, c2_point);
                        }
                    }
                    else
                    {
                        // The value area spans from the middle height of the sloped top edge down
                        // to the bottom of the segment.
                        draw_values(i + 1, duration, slope, new Rectangle(c_point.X, (p_point.Y + p2_point.Y) / 2, c2_point.X - c_point.X, c_point.Y - (p_point.Y + p2_point.Y) / 2));
                    }

                    time += duration;

                    // Same 32-quad flushing as draw_blocks.
                    if (pass == 0 && (i + 1) % 32 == 0)
                    {
                        App.SEngine.Render();
                        App.SEngine.SetTexture(our_bar_texture);
                    }
                }

                // Renders what is left from the last partial batch of 32.
                if (pass == 0 && i % 32 != 0)
                {
                    App.SEngine.Render();
                }
            }
        }

        // draw the seperators above the map
        protected void draw_seperators(Device device)
        {
            // With no separators even the section label "1" is skipped.
            if (my_program.seperators.Count == 0) { return; }
            App.SEngine.SetTexture(our_bar_texture);
            int time;
            Rectangle r;
            foreach (int i in my_program.seperators)
            {


                // Converts a separator time to a pixel offset. Example: 200 with width 800 and a
                // total of 400 gives 400.
                time = i * my_screen_location.Width / my_total_durations;
                r = new Rectangle(my_screen_location.X + time - 21, my_screen_location.Y - 30, 50, my_screen_location.Height + 30);
                // The marker is the 50x466 cell at (630, 42) of the bar texture, stretched from 30
                // px above the map to its bottom.
                App.SEngine.AddToBuffer(new Rectangle(630, 42, 50, 466), r);
            }
            // All separator quads are flushed before the text is drawn, so the numbers end up on
            // top.
            App.SEngine.Render();

            // Sections are numbered from 1 at the left edge, then 2, 3 and so on just right of
            // each separator, so n separators give n + 1 labels.
            int hit = 1;
            my_font.draw(hit.ToString(), my_screen_location.X + 10, my_screen_location.Y - 30, Color.FromArgb(255, 255, 255));
            foreach (int i in my_program.seperators)
            {
                time = i * my_screen_location.Width / my_total_durations;

                hit++;
                my_font.draw(hit.ToString(), my_screen_location.X + time + 5, my_screen_location.Y - 30, Color.FromArgb(255, 255, 255));
            }
        }

        // sum durations, calculate min and max slopes
        protected void add_bar(int duration, double slope)
        {
            // Block mode widens the range with each raw value.
            my_total_durations += duration;
            if (my_is_block_drawn)
            {
                my_slope_max = Math.Max(my_slope_max, slope);
                my_slope_min = Math.Min(my_slope_min, slope);
                return;
            }

            // Slope mode tracks the extremes of the running altitude. Example: bars (100, 2) and
            // (50, -3) reach 200 and then 50, so max becomes 200 while min stays at its seeded
            // -50.
            my_last_slope += (int)(duration * slope);
            my_slope_max = Math.Max(my_slope_max, my_last_slope);
            my_slope_min = Math.Min(my_slope_min, my_last_slope);
        }

        // callback for when panel is changed
        public void set_program(HeightSequence program)
        {
            // Every accumulator is reset, so calling this again replaces the old program fully.
            my_program = program;
            my_total_durations = 0;
            my_last_slope = 0;
            my_slope_min = 0;
            my_slope_max = 0;

            // Slope mode seeds the range with -50 to 50 so a flat course still has a non-zero
            // range; block mode starts from the program's own value_min and value_max.
            if (program.has_slopes()) { my_is_block_drawn = false; my_slope_min = -50; my_slope_max = 50; }
            else { my_is_block_drawn = true; my_slope_min = program.value_min; my_slope_max = program.value_max; }
            // The mode must be set before this loop, because add_bar branches on
            // my_is_block_drawn.
            for (int i = 0; i < program.bar_count; ++i)
            {
                add_bar(my_program.get_bar_length(i), my_program.get_bar_value(i));
            }
        }

        public void select_bar(int i) { my_selected = i; }

        /// <summary>
        /// Highlight bounds are in the same time units as the bar lengths.
        /// </summary>
        public int get_highlight_start() { return my_highlight_start; }
        public int get_highlight_end() { return my_highlight_end; }

        /// <summary>
        /// The hit area reaches 30 px above the map and 50 px below it, like the handles and
        /// separators, and passes through App.SEngine.Transform before it is tested against x, y.
        /// </summary>
        public override Boolean is_over(int x, int y)
        {
            Rectangle db_location = my_screen_location;
            db_location.Y -= 30;
            db_location.Height += 80;
            Rectangle temp_rect = App.SEngine.Transform(db_location);
            return temp_rect.Contains(x, y);
        }

        /// <summary>
        /// In this class the flag is read only by draw_slopes.
        /// </summary>
        public void set_draw_block_borders(Boolean draw_borders)
        {
            my_draw_block_borders = draw_borders;
        }
    } // of class HeightsMap

} // of namespace ralsavik.gui
