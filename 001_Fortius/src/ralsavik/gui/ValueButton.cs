/*
 * A button that shows a caption next to an integer value, which the user edits through an embedded
 * EditBox. While the button is down, Up and Down keys and two clickable areas step the value,
 * typed characters go to the edit box, and Enter parses the edit box text back into the value,
 * clamps it, aligns it to the step and notifies subscribers. The value is stored either as a
 * scaled integer with a fixed number of decimal places or as seconds in time mode. All instances
 * share one lazily built sliced texture, whose visual state is reset before each draw.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace ralsavik.gui
{
    /// <summary>
    /// Displays a button with what can be considered a formatted Label.
    /// </summary>
    public class ValueButton : Button
    {
        //delegate for value changes
        public delegate void ValueChange(int i);
        /// <summary>
        /// The event is backed by this private delegate so the class can test it for null and
        /// invoke it directly.
        /// </summary>
        private ValueChange value_change_handlers;
        public event ValueChange on_value_change
        {
            add   { value_change_handlers += value; }
            remove{ value_change_handlers -= value; }
        }
        //end


        protected static TextureMultiscale our_multi_texture = null;

        /// <summary>
        /// With my_decimal_point d, this value is the shown number times 10^d. In time mode it
        /// counts seconds instead.
        /// </summary>
        protected int my_current_value = 0;
        protected int my_min_value = 0;
        /// <summary>
        /// Both bounds default to 0, so value_up clamps to 0 and Enter clamps to 0 until
        /// set_border_values is called.
        /// </summary>
        protected int my_max_value = 0;
        protected int my_value_step = 1;
        protected int my_decimal_point = 0;
        public int my_value_width = 150;
        protected bool my_has_timevalue = false;

        public EditBox my_editbox = new EditBox();
        /// <summary>
        /// Creates the button.
        /// </summary>
        /// <param name="x">x-Coordinate of the upper left corner</param>
        /// <param name="y">y-Coordinate of the upper left corner</param>
        /// <param name="caption">Caption displayed on the ValueButton</param>
        public ValueButton(int x, int y, string caption)
        {
            // The texture is created and divided only once, by the first instance. The x and y
            // divides cut the image into the segments addressed by index below.
            if (our_multi_texture == null)
            {
                our_multi_texture = new TextureMultiscale(ref Resources.instance().my_image_bundle2);
                our_multi_texture.add_x_divide(0);
                our_multi_texture.add_x_divide(37);
                our_multi_texture.add_x_divide(114);
                our_multi_texture.add_x_divide(160);
                our_multi_texture.add_x_divide(415);
                our_multi_texture.add_x_divide(490);
                our_multi_texture.add_y_divide(414);
                our_multi_texture.add_y_divide(497);
            }
            this.my_multi_place = new PlaceMultiscale(our_multi_texture, x, y);
            my_screen_location = this.my_multi_place.get_rect();
            my_caption = caption;
            // The caption segment (index 3) is at least 255 wide, even for short captions.
            my_caption_width = System.Math.Max((int)my_font.get_text_extend(my_caption).Width, 255);
            my_caption_height = (int)my_font.get_text_extend(my_caption).Height;
            my_multi_place.set_width_at(my_caption_width, 3);
        }



        //Interface Component
        public override void draw(Device device)
        {
            if (my_state == State.INVISIBLE)
                return;

            Rectangle rect = my_multi_place.get_rect_at(3, 0); //caption
            Rectangle rect2 = my_multi_place.get_rect_at(1, 0); //value
            my_caption_height = (int)my_font.get_text_extend(my_caption).Height;
            // Each text is centred vertically in its segment, with the segment height reduced by
            // 17 before centring.
            rect.Y += (rect.Height - 17 - my_caption_height) / 2;
            rect2.Y += (rect2.Height - 17 - my_caption_height) / 2;

            switch (my_state)
            {
                // The texture is shared by all buttons, so its state is set from this button's
                // state right before every draw.
                case State.HIGHLIGHT: our_multi_texture.set_state(1); break;
                case State.NORMAL:    our_multi_texture.set_state(0); break;
                case State.DOWN:      our_multi_texture.set_state(2); break;
                case State.DISABLED:  our_multi_texture.set_state(3); break;
            }
            our_multi_texture.draw(device, my_multi_place);
            if (my_state == State.DOWN)
            {
                // The edit box shows focus only while the button is down, which is also when it
                // receives keys.
                my_editbox.set_has_focus(true);
            }
            else
            {
                my_editbox.set_has_focus(false);
            }

            Color color = Color.FromArgb(79, 31, 145);
            if (my_state == State.HIGHLIGHT)
            {
                color = Color.FromArgb(0xff, 0xff, 0xff);
            }else if (my_state == State.DISABLED)
            {
                color = Color.FromArgb(150, 120, 190);
            }
            my_font.draw(my_caption, rect.X, rect.Y, color);
            if (my_state != State.DISABLED)
            {
                my_editbox.draw(rect2.X, rect2.Y);
            }else
            {
                my_editbox.draw(rect2.X, rect2.Y, color, color);
            }


        }

        public override void set_font_size(double size)
        {
            my_font.set_size(size);
            my_editbox.set_font_size(size);
        }


        public void set_border_values(int min, int max)
        {
            my_min_value = min;
            my_max_value = max;
        }

        public void set_has_time(bool time)
        {
            my_has_timevalue = time;
        }

        /// <summary>
        /// Updates the string to be shown based off the internal stored value of the ValueButton.
        /// </summary>
        protected void update_editbox() 
        {
            if (!my_has_timevalue) 
            {
                // The minus sign is removed before padding and added back afterwards, so the zero
                // padding lands between the sign and the digits.
                bool neg = (my_current_value < 0);
                string str;
                if (neg) 
                {
                    str = (-my_current_value).ToString();
                } 
                else 
                {
                    str = my_current_value.ToString();
                }
                //handle decimal point
                if (my_decimal_point > 0) 
                {
                    // Example with d = 2 and value -5: "5" is padded to "005", a comma is inserted
                    // to give "0,05", and the result is "-0,05".
                    while (str.Length < my_decimal_point + 1) 
                    {
                        str = "0" + str;
                    }
                    str = str.Insert(str.Length-my_decimal_point, ",");
                }
                
                if (neg) 
                {
                    str = "-" + str;
                }
                my_editbox.set_value(str);
            } 
            else 
            {
                // In time mode the value counts seconds, shown as total minutes and seconds, as
                // parsed from "m:ss" on Enter: 4500 s shows "75:00".
                my_editbox.set_value((my_current_value / 60).ToString("00") + ":" + (my_current_value % 60).ToString("00"));
            }
        }

        /// <summary>
        /// Decrements value by step.
        /// </summary>
        public void value_down()
        {
            // The value is clamped to the minimum and then rounded by set_value to the nearest
            // multiple of the step. Subscribers receive the final value.
            my_current_value -= my_value_step;
            if (my_current_value < my_min_value)
            {
                my_current_value = my_min_value;
            }
            set_value(my_current_value);
            update_editbox();
            if (value_change_handlers != null) 
            {
                value_change_handlers(my_current_value);
            }
        }

        /// <summary>
        /// Increments value by step.
        /// </summary>
        public void value_up()
        {
            // Same as value_down but upward, clamped to my_max_value. With the default maximum of
            // 0, this never goes above 0.
            my_current_value += my_value_step;
            if (my_current_value > my_max_value)
            {
                my_current_value = my_max_value;
            }
            set_value(my_current_value);
            update_editbox();

            if (value_change_handlers != null) 
            {
                value_change_handlers(my_current_value);
            }
        }

        /// <summary>
        /// Sets the value step and decimal point.
        /// </summary>
        /// <param name="step">The value will be a multiple of this.</param>
        /// <param name="decimal_point_at">The value is stored * 10^(decimal_point).</param>
        public void set_value_step(int step, int decimal_point_at)
        {
            my_value_step = step;
            my_decimal_point = decimal_point_at;
        }

        /// <summary>
        /// Sets the value to the multiple of step nearest to i.
        /// </summary>
        /// <param name="i">Value to set.</param>
        public void set_value(int i)
        {
            // Half a step is added away from zero, and then the remainder is removed. With step 5:
            // 7 becomes 9 and then 5, 8 becomes 10, -7 becomes -9 and then -5, and 0 stays 0. This
            // does not clamp to the bounds.
            if (i > 0)
            {
                i += my_value_step / 2;
            }
            else
            {
                i -= my_value_step / 2;
            }
            // my_value_step must be non-zero, because % by zero throws.
            i -= (i % my_value_step);
            my_current_value = i;
            update_editbox();
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <returns>The value.</returns>
        public int get_value()
        {
            return my_current_value;
        }

        /// <summary>
        /// Gets the value as a double.
        /// </summary>
        /// <returns>The value.</returns>
        public double get_double_value()
        {
            // Example: a stored 1234 with 2 decimal places returns 12.34.
            return ((double)my_current_value / Math.Pow(10, my_decimal_point));
        }

        public override void set_fields_to_max(Button btn)
        {
            if (btn is ValueButton) 
            {
                // Caption and value widths grow to the larger of the two buttons, so segments 3
                // and 1 line up across buttons that are passed in turn.
                my_caption_width    = System.Math.Max(my_caption_width, ((ValueButton)btn).my_caption_width);
                my_value_width      = System.Math.Max(my_value_width, ((ValueButton)btn).my_value_width);
                my_multi_place.set_width_at(my_caption_width, 3);
                my_multi_place.set_width_at(my_value_width, 1);
            }else{
                if (btn is SelectButton) 
				{
					my_caption_width	= System.Math.Max(my_caption_width, ((SelectButton)btn).my_caption_width);
					my_value_width		= System.Math.Max(my_value_width, ((SelectButton)btn).my_value_width);
                    my_multi_place.set_width_at(my_caption_width, 3);
                    my_multi_place.set_width_at(my_value_width, 1);
                 }
            
            }
        }


        public override KeyEvent handle_key_event(KeyEventArgs key, bool key_is_down)
        {
            if (my_state == State.DISABLED)
            {
                return KeyEvent.NONE;
            }
            // While down, the button owns the keyboard. Every key is consumed here and never
            // reaches the base class.
            if (is_down())
            {
                switch (key.KeyCode)
                {
                    case System.Windows.Forms.Keys.Down:
                        value_down();
                        break;

                    case System.Windows.Forms.Keys.Up:
                        value_up();
                        break;

                    case System.Windows.Forms.Keys.Enter:
                        // select(true) releases the button on Enter. The text is parsed only if
                        // the user changed it, so an untouched value keeps its exact stored
                        // number.
                        select(true);
                        if (my_editbox.was_modified())
                        {
                            try
                            {
                                if (!my_has_timevalue)
                                {
                                    //get value and correct decimal point if needed
                                    string str = my_editbox.get_value();
                                    // Both separators are accepted. With d = 2, "12,3" becomes
                                    // "12.3", is padded to "12.30" and then yields 1230.
                                    str = str.Replace(",", ".");
                                    int dp = 0;
                                    if (str.IndexOf(".") >= 0)
                                    {
                                        dp = str.Length - 1 - str.IndexOf(".");
                                    }
                                    while (dp < my_decimal_point)
                                    {
                                        str = str + "0";
                                        dp++;
                                    }
                                    // Extra decimals are cut off, not rounded. With d = 2, "1.239"
                                    // becomes "1.23" and then 123.
                                    if (dp > my_decimal_point)
                                    {
                                        str = str.Substring(0, str.Length - (dp - my_decimal_point));
                                    }
                                    str = str.Replace(".", "");
                                    my_current_value = int.Parse(str);
                                }
                                else
                                {
                                    //parse the timestamp
                                    string str = my_editbox.get_value();
                                    // "2:05" gives 125 seconds. Text without a colon leaves the
                                    // previous value, which is still clamped and stepped below.
                                    if (str.IndexOf(":") != -1)
                                    {
                                        int min = int.Parse(str.Substring(0, str.IndexOf(":")));
                                        int sec = int.Parse(str.Substring(str.IndexOf(":") + 1));
                                        my_current_value = min * 60 + sec;
                                    }
                                }
                                //check against min/max 
                                if (my_current_value < my_min_value)
                                {
                                    my_current_value = my_min_value;
                                }
                                else if (my_current_value > my_max_value)
                                {
                                    my_current_value = my_max_value;
                                }
                                //do step calculation
                                my_current_value -= my_current_value % my_value_step;

                                // Clamping comes before the step truncation, which drops the
                                // remainder toward zero (step 5 turns 1237 into 1235). A minimum
                                // that is not a multiple of the step can therefore end up
                                // undercut, as with min 3 and step 5, which gives 0.
                                update_editbox();

                                if (value_change_handlers != null) 
                                {
                                    value_change_handlers(my_current_value);
                                }
                            }
                            catch (Exception e)
                            {
                                // A parse error throws before any assignment to my_current_value,
                                // so the previous value stands and the edit box text is rebuilt
                                // from it.
                                Trace.WriteLine(e);
                                Trace.Flush();
                                update_editbox();
                                //just release control
                            }
                        }
                        break;
                    case System.Windows.Forms.Keys.Escape:
                        // Escape releases the button without parsing, so the stored value stays
                        // unchanged.
                        select(true);
                        break;

                    default:
                        // Other keys, such as cursor and delete keys, go to the edit box.
                        my_editbox.handle_key_event(key, key_is_down);
                        break;
                }
                return KeyEvent.NONE;
            }
            // When the button is not down, the base Button handles the key.
            return base.handle_key_event(key, key_is_down);
        }


        public override void handle_key_event(char c)
        {
            if (is_down())
            {
                // Only digits, separators, minus and the ':' of a time reach the edit box.
                if (c == '.' || c == ',' || c == '-' || c == ':' || (c >= '0' && c <= '9'))
                {
                    // The filter lets through only digits, ',', '.', '-' and ':'.
                    my_editbox.handle_key_event(c);
                }
            }
        }



        public override void handle_mouse_event(int x, int y, MouseState state_p)
        {
            if (my_state == State.DISABLED) 
            {
                return;
            }
            if (!(is_over(x, y)))
                return;
            // Releases and moves are ignored, and so are events when the button is disabled or the
            // pointer is outside it. A press activates the button and then checks the step areas.
            if (state_p == MouseState.DOWN)
            {
                activate(true);
                Fortius.App.SEngine.Transform(my_screen_location);
                Rectangle ir_up, ir_down;
                ir_up = new Rectangle();
                ir_down = new Rectangle();
                // The up and down areas are 32 by 22 each, right of the value segment, at offsets
                // 6 and 28 from the button top. They are built in layout coordinates and then
                // transformed to screen space for comparison with the mouse position.
                ir_up.X = my_multi_place.get_rect_at(1, 0).Right;
                ir_up.Width = 32;
                ir_up.Y = my_screen_location.Y + 6;
                ir_up.Height = 22;
                ir_down = ir_up;
                ir_down.Y = my_screen_location.Y + 28;

                ir_up = Fortius.App.SEngine.Transform(ir_up);
                ir_down = Fortius.App.SEngine.Transform(ir_down);

                // The comparisons are strict, so a click exactly on an area's edge does not step
                // the value.
                if (x > ir_up.Left && x < ir_up.Right && y > ir_up.Top && y < ir_up.Bottom)
                    this.value_up();
                if (x > ir_down.Left && x < ir_down.Right && y > ir_down.Top && y < ir_down.Bottom)
                    this.value_down();
            }
        }


    }
	
	

}
