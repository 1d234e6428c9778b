using System.Drawing;
using Microsoft.DirectX.Direct3D;
using TextureLoader = Microsoft.DirectX.Direct3D.TextureLoader;

using ralsavik;

using Fortius;
using Fortius.screen;


namespace ralsavik.gui
{
    /// <summary>
    /// Button with a fixed image and a second image shown only while hovered.
    /// </summary>
    public class ImageButton : Button
    {
        protected TextureMultiscale our_multi_texture;

        protected Texture default_texture;
        protected Texture highlight_texture;

        protected Rectangle s_rect;
        protected Rectangle d_rect;

        /// <summary>
        /// Instance method, unlike the static reinit of other classes; it clears only this button's
        /// textures.
        /// </summary>
        public void reinit()
        {
            default_texture = null;
            highlight_texture = null;
        }

        // draw function is called each frame
        public override void draw(Device device)
        {
            base.draw(device);

            switch (my_state)
            {

                // NORMAL sets the default texture but adds no quad, so base.draw supplies the
                // visible image.
                case State.NORMAL:
                    App.SEngine.SetTexture(default_texture);
                    break;

                // draw the highlighting texture over the default texture
                // while the mouse is hovering the component
                case State.HIGHLIGHT:

                    App.SEngine.SetTexture(highlight_texture);
                    App.SEngine.AddToBuffer(s_rect, d_rect);
                    App.SEngine.Render();

                    break;

                default:
                    break;
            }
        }

        // field works as small statemachine:  
        // level 1:  if x,y is not over the field, out returns
        // level 2:  if the mouse is over the field, it goes into highlight state
        //            and the button goes 'down' as the mouse goes down
        // level 3:  if the mouse goes up on the field, the action is called
        public override void handle_mouse_event(int x, int y, MouseState state_p)
        {
            // Check if the x,y was inside of the component on the screen.
            if (!is_over(x, y))
            {
                // Leaving the area does not reset the state here; that is left to other code.
                return;
            }

            // set the component state to highlighted when inside
            my_state = State.HIGHLIGHT;

            // when button is pressed, do something
            if (state_p == MouseState.DOWN)
            {
                Sounds.play_click();
                // DOWN replaces HIGHLIGHT, so draw draws no hover image while pressed.
                my_state = State.DOWN;
            }

            // react on the action to the specified action_id
            if (state_p == MouseState.UP)
            {
                // Action runs on release over the button, whether or not the press began on it.
                activate(true);
            }

        }

    } // of class ImageButton
} // of namespace ralsavik.gui
