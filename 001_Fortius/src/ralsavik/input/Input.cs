/*
 * Static fields hold the last reported mouse position and a four-state edge detector for the left
 * button. Each update_mouse call is one sampling step, and left_button_went_down answers from the
 * state of the most recent step.
 */
using System;
using System.Drawing;
using Microsoft.DirectX.DirectInput;

using ralsavik;

namespace ralsavik.input
{
    public class Input
    {
        protected static int my_mouse_x = 0;
        protected static int my_mouse_y = 0;
        protected static ButtonState my_left_mouse_button = ButtonState.NOT_PRESSED;

        public Input()
        {
        }

        protected enum ButtonState { NOT_PRESSED, JUST_PRESSED, PRESSING, JUST_RELEASED };

        public static void update_mouse(Point pos, Boolean left_down)
        {
            my_mouse_x = pos.X;
            my_mouse_y = pos.Y;

            // Each call advances one step. A held button goes NOT_PRESSED, JUST_PRESSED, PRESSING.
            // A release passes through JUST_RELEASED for one call, and a press there jumps
            // straight back to JUST_PRESSED.
            switch (my_left_mouse_button)
            {
                case ButtonState.NOT_PRESSED:
                    if (left_down) { my_left_mouse_button = ButtonState.JUST_PRESSED; }
                    break;

                case ButtonState.JUST_PRESSED:
                    if (left_down) { my_left_mouse_button = ButtonState.PRESSING; }
                    else { my_left_mouse_button = ButtonState.JUST_RELEASED; }
                    break;

                case ButtonState.PRESSING:
                    if (!left_down) { my_left_mouse_button = ButtonState.JUST_RELEASED; }
                    break;

                case ButtonState.JUST_RELEASED:
                    if (left_down) { my_left_mouse_button = ButtonState.JUST_PRESSED; }
                    else { my_left_mouse_button = ButtonState.NOT_PRESSED; }
                    break;

                default:
                    break;
            }

        }

        public static Point get_mouse_location()
        {
            return new Point(my_mouse_x, my_mouse_y);
        }

        public static Boolean left_button_went_down()
        {
            // True only for the single update after the button goes down; two down samples in a
            // row give true, then false.
            return my_left_mouse_button == ButtonState.JUST_PRESSED;
        }
    }
} // of namespace ralsavik.input
