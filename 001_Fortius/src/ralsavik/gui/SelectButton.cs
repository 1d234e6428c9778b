/*
 * A menu button that cycles through a list of string values, drawn from one texture atlas shared
 * by every instance and cut into columns and rows. The constructor builds that shared atlas on
 * first use, and the current index into the value list is moved by keyboard (while the button is
 * down) or by clicks on two small arrow areas. Every index change raises on_value_change with the
 * new index, and leaving the button by Enter, Escape or a click elsewhere on it raises
 * on_deactivate. set_fields_to_max lets a group of these and ValueButtons share the same column
 * widths.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using Microsoft.DirectX.Direct3D;
using System.Collections;
using System.Windows.Forms;


namespace ralsavik.gui
{
        public class SelectButton : Button
        {
                public delegate void ValueChange(int i);
                public delegate void ButtonDeactivate();

                /// <summary>
                /// Synchronized accessors lock on the instance, so adding and removing handlers
                /// from different threads cannot lose a subscription.
                /// </summary>
                public event ValueChange on_value_change
                {
                        [MethodImpl(MethodImplOptions.Synchronized)]
                        add
                        {
                                my_value_change += value; 
                        }
                        [MethodImpl(MethodImplOptions.Synchronized)]
                        remove
                        {
                                my_value_change -= value;
                        }
                }

				public event ButtonDeactivate on_deactivate
				{
					[MethodImpl(MethodImplOptions.Synchronized)]
					add
					{
						my_deactivate += value;
					}
					[MethodImpl(MethodImplOptions.Synchronized)]
					remove
					{
						my_deactivate -= value;
					}
				}
				
                /// <summary>
                /// Drops the shared atlas so the next constructed SelectButton builds it again from
                /// the current resource bundle; buttons created earlier still hold their own
                /// PlaceMultiscale built against the old atlas.
                /// </summary>
                public static void reinit()
                {
                	our_multi_texture = null;
                }
                
                public SelectButton(int x, int y, string caption)
                {
                        // The atlas is static and built once, by whichever instance is constructed
                        // first after startup or after reinit.
                        if (our_multi_texture == null)
                        {
                                our_multi_texture = new TextureMultiscale(ref Resources.instance().my_image_bundle2);

                                // These x splits and the two y splits divide the image into the
                                // columns that get_rect_at indexes; draw uses column 3 for the
                                // caption and column 1 for the value.
                                our_multi_texture.add_x_divide(0);
                                our_multi_texture.add_x_divide(37);
                                our_multi_texture.add_x_divide(114);
                                our_multi_texture.add_x_divide(160);
                                our_multi_texture.add_x_divide(415);
                                our_multi_texture.add_x_divide(490);

                                our_multi_texture.add_y_divide(414);
                                our_multi_texture.add_y_divide(497);
                                
                                
                        }
                        my_multi_place = new PlaceMultiscale(our_multi_texture, x, y);

                        my_screen_location = my_multi_place.get_rect();

                        my_caption = caption;
                        // The caption column is never narrower than 255 pixels, however short the
                        // caption text is.
                        my_caption_width = Math.Max((int)my_font.get_text_extend(my_caption).Width, 255);
                        my_caption_height = (int)my_font.get_text_extend(my_caption).Height;
                }
                public override void draw(Device device)
                {
                        // An invisible button draws nothing at all, neither frame nor text.
                        if (my_state == State.INVISIBLE)
                        {
                                return;
                        }

                        Rectangle caption_rec = my_multi_place.get_rect_at(3, 0);
                        Rectangle value_rec = my_multi_place.get_rect_at(1, 0);

                        // Height is measured again on every draw, and the text is centred in what
                        // is left of the cell after 17 pixels are reserved; for a 60-pixel cell
                        // and 13-pixel text the offset is (60 - 17 - 13) / 2 = 15.
                        my_caption_height = (int)my_font.get_text_extend(my_caption).Height;
                        caption_rec.Y += (caption_rec.Height - 17 - my_caption_height) / 2;
                        value_rec.Y += (value_rec.Height - 17 - my_caption_height) / 2;

                        // The atlas is shared, so its state must be set right before each draw;
                        // otherwise this button would show whatever state the last-drawn button
                        // left.
                        switch (my_state)
                        {
                                case State.HIGHLIGHT: 
                                        our_multi_texture.set_state(1);
                                        break;
                                case State.NORMAL:
                                        our_multi_texture.set_state(0);
                                        break;
                                case State.DOWN: 
                                        our_multi_texture.set_state(2);
                                        break;
                                case State.DISABLED:
                                        our_multi_texture.set_state(3);
                                        break;
                        }

                        our_multi_texture.draw(device, my_multi_place);

                        Color colour = Color.FromArgb(79, 31, 145);
                        if (my_state == State.HIGHLIGHT)
                        {
                                colour = Color.FromArgb(255, 255, 255);
                        }
                        else if (my_state == State.DISABLED)
                        {
                                colour = Color.FromArgb(150, 120, 190);
                        }
                        my_font.draw(my_caption, caption_rec.X, caption_rec.Y, colour);

                        // Reads the value at the current index, so at least one value must have
                        // been added before the first visible draw.
                        string v = (string)my_values[my_current_value];
                        my_font.draw(v, value_rec.X, value_rec.Y, colour);
                }
                public void add_value(string val)
                {
                        Trace.Assert(val != null);
                        // Duplicate strings are ignored, and the value column width only grows, to
                        // the widest value added.
                        if (!my_values.Contains(val))
                        {
                                my_values.Add(val);
                                my_value_width = (int)Math.Max(my_font.get_text_extend(val).Width, my_value_width);
                        }
                }
                public void remove_value_at(int i)
                {
                        Trace.Assert(i < my_values.Count);
                        my_values.RemoveAt(i);
                        // Pulls the current index back inside the shortened list; with four values
                        // and index 3, removing index 3 leaves Count 3, so the index becomes 2.
                        while (my_current_value >= my_values.Count)
                        {
                                my_current_value -= 1;
                        }
                }
                public void clear()
                {
                        // Only the list and index are reset; my_value_width keeps the width
                        // measured from earlier values.
                        my_values = new ArrayList();
                        my_current_value = 0;
                }
                public void value_down()
                {
                        // Wraps from the first value to the last: with three values, index 0
                        // becomes -1 and then 2.
                        my_current_value -= 1;
                        if (my_current_value < 0)
                        {
                                my_current_value = my_values.Count - 1;
                        }
                        if (my_value_change != null)
                        {
                                my_value_change(my_current_value);
                        }
                }
                public void value_up()
                {
                        // Wraps from the last value to the first: with three values, index 2
                        // becomes 3, which equals Count, so it becomes 0.
                        my_current_value += 1;
                        if (my_current_value == (my_values.Count))
                        {
                                my_current_value = 0;
                        }
                        if (my_value_change != null)
                        {
                                my_value_change(my_current_value);
                        }
                }
                /// <summary>
                /// Sets the index directly, without wrapping or raising on_value_change, unlike
                /// value_up and value_down.
                /// </summary>
                public void set_value(int i)
                {
                        my_current_value = i;
                }
                public int get_value()
                {
                        return my_current_value;
                }
                /// <summary>
                /// Returns a new array, so changing it does not change this button's list.
                /// </summary>
                public string[] get_all_values()
                {
                        return (string[])my_values.ToArray(typeof(string));
                }
                /// <summary>
                /// Each side takes the larger of its own and the other button's widths and writes
                /// them into columns 3 and 1; calling this across all buttons in a group, in both
                /// directions, lines up their columns. Buttons of any other type are ignored.
                /// </summary>
                public override void set_fields_to_max(Button btn)
                {
                        if (btn is SelectButton)
                        {
                                SelectButton v = (SelectButton)btn;
                                my_caption_width = Math.Max(my_caption_width, v.my_caption_width);
                                my_value_width = Math.Max(my_value_width, v.my_value_width);

                        my_multi_place.set_width_at(my_caption_width, 3);
                        my_multi_place.set_width_at(my_value_width, 1);
                }
                else if (btn is ValueButton)
                {
                        ValueButton v = (ValueButton)btn;
                        my_caption_width = Math.Max(my_caption_width, v.my_caption_width);
                        my_value_width = Math.Max(my_value_width, v.my_value_width);

                        my_multi_place.set_width_at(my_caption_width, 3);
                        my_multi_place.set_width_at(my_value_width, 1);
                }
                }
                public override KeyEvent handle_key_event(KeyEventArgs key, bool key_is_down)
                {
                        if (my_state == State.DISABLED)
                        {
                                return KeyEvent.NONE;
                        }
                        // While the button is down it consumes every key and returns NONE;
                        // otherwise the key goes to the base Button handling.
                        if (is_down())
                        {
                                switch (key.KeyCode)
                                {
                                        case Keys.Right:
                                                break;
                                        // Down moves forward through the list and Up moves
                                        // backward, matching the on-screen order of the values.
                                        case Keys.Down:
                                                value_up();
                                                Sounds.play_change();
                                                break;
                                        case Keys.Up:
                                                value_down();
                                                Sounds.play_change();
                                                break;
                                        // Enter and Escape both raise on_deactivate before calling
                                        // select(true); only Enter plays the click sound.
                                        case Keys.Enter:
                                                if (my_deactivate != null)
                                                {
                                                        my_deactivate();
                                                }
                                                select(true);
                                                Sounds.play_click();
                                                break;
                                        case Keys.Escape:
                                                if (my_deactivate != null)
                                                {
                                                        my_deactivate();
                                                }
                                                select(true);
                                                break;
                                }
                        }
                        else
                        {
                                return base.handle_key_event(key, key_is_down);
                        }
                        return KeyEvent.NONE;
                }
                public override void handle_mouse_event(int x, int y, MouseState state_p)
                {
                        if (my_state == State.DISABLED)
                        {
                                return;
                        }
                        // Events outside the button, and every mouse state other than DOWN, are
                        // ignored.
                        if (!is_over(x, y))
                        {
                                return;
                        }
                        switch (state_p)
                        {

                    case MouseState.DOWN :
                        {
                            // A press first activates the button, then checks whether it landed on
                            // one of the arrow areas.
                            activate(true);

                            Rectangle up_button_area, down_button_area;

                            Fortius.App.SEngine.Transform(my_screen_location);

                            up_button_area = new Rectangle();
                            down_button_area = new Rectangle();

                            // The up area is a 22 by 22 square 4 pixels right of the value column,
                            // starting 6 pixels below the top; the down area is the same square
                            // moved to 28 pixels below the top, directly beneath it since 6 + 22 =
                            // 28.
                            up_button_area.X = my_multi_place.get_rect_at(1, 0).Right + 4;
                            up_button_area.Width = 22;
                            up_button_area.Y = my_screen_location.Y + 6;
                            up_button_area.Height = 22;

                            down_button_area = up_button_area;
                            down_button_area.Y = my_screen_location.Y + 28;

                            // Both areas go through SEngine.Transform before being compared with x
                            // and y; the comparisons are strict, so a click exactly on an edge
                            // misses.
                            up_button_area = Fortius.App.SEngine.Transform(up_button_area);
                            down_button_area = Fortius.App.SEngine.Transform(down_button_area);


                            if (x > up_button_area.Left && x < up_button_area.Right
                                && y > up_button_area.Top && y < up_button_area.Bottom)
                            {
                                // The upper arrow steps back through the list with value_down,
                                // matching the Up key.
                                value_down();
                                Sounds.play_change();
                                return;
                            }
                            if (x > down_button_area.Left && x < down_button_area.Right
                                && y > down_button_area.Top && y < down_button_area.Bottom)
                            {
                                value_up();
                                Sounds.play_change();
                                return;
                            }
                            // A press on the button but outside both arrows raises on_deactivate,
                            // without calling select as the keyboard path does.
                            if (my_deactivate != null)
                            {
                                my_deactivate();
                            }

                            break;
                                                		
                            }
                        }

                }

                private ValueChange my_value_change;
                private ButtonDeactivate my_deactivate;
                /// <summary>
                /// Shared by every SelectButton; null until the first constructor runs and again
                /// after reinit.
                /// </summary>
                protected static TextureMultiscale our_multi_texture = null;

                protected ArrayList my_values = new ArrayList();
                /// <summary>
                /// Index into my_values; the draw method and all value changes depend on it staying
                /// within the list.
                /// </summary>
                protected int my_current_value = 0;
                /// <summary>
                /// Public so that set_fields_to_max on another SelectButton can read it when
                /// matching widths.
                /// </summary>
                public int my_value_width = 0;
        }
}
