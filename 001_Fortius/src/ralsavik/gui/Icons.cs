using System.Drawing;
using Microsoft.DirectX.Direct3D;

using ralsavik;

using Fortius;
using Fortius.screen;

namespace ralsavik.gui
{
    /// <summary>
    /// Draws icons, bullets and locks from shared sheets that are loaded once.
    /// </summary>
    public class Icons 
    {
        protected static Texture our_icons_texture = null;
        protected static Texture our_bullet_texture = null;
        protected static Texture our_tab_texture = null;

        public Icons()
        {
        }

        /// <summary>
        /// Only the icons texture is cleared, yet init reloads all three because it checks only
        /// that one.
        /// </summary>
        public static void reinit() {
            our_icons_texture = null;
        }

        public void init()
        {
            // Bullet and tab sheets are borrowed from Resources, not loaded here.
            if (our_icons_texture == null)
            {
                Device device = MenuApp.GetDevice();

                our_icons_texture = TextureLoader.FromFile(device, "fortius\\gfx\\bigicons_repel.dds",
                    0, 0, 0, Usage.None, Format.Unknown, Pool.Managed, Filter.None, Filter.Box, 0);

                our_bullet_texture = Resources.instance().my_image_bundle3;
                our_tab_texture = Resources.instance().my_image_bundle2;
            }
        }

        // draw an icon, which is made according to the size of 220x259
        // Note:  this function is used almost in all screens, so can be used to draw any icons
        // if needed. To see which icons there are, please look at or load the dds-file.
        public void draw(int icon, int x, int y, double scale)
        {

            // Icons drawn below half scale also get a dimmed tab behind them, offset 20 left and 7
            // down.
            if (scale < 0.5)
            {
                //dimmed
                App.SEngine.SetTexture(our_tab_texture);
                App.SEngine.AddToBuffer(new Rectangle(490, 837, 435, 72),
                    new Rectangle(x - 20, y + 7, 435, 74));
                App.SEngine.Render();
            }


            // set texture object to icons for drawing
            App.SEngine.SetTexture(our_icons_texture);

            // draw the icon with its given size
            App.SEngine.AddToBuffer(
                new Rectangle((icon / 4) * 220, (icon % 4) * 259, 220, 259),
                new Rectangle(x, y, (int)(220.0 * scale), (int)(259.0 * scale)));

            // make shure mesh gets drawed
            App.SEngine.Render();
        }

        // draw the bullets used in the different screens
        // note: most popularly used in the select screens where bulltes refer to which
        // number of program is selected
        public void draw(int bullet, int x, int y)
        {
            // set texture object to bullet for drawing
            App.SEngine.SetTexture(our_bullet_texture);

            // draw the bullet. note: all bullets are 28x28 pixels
            App.SEngine.AddToBuffer(
                new Rectangle(500, 514 + (bullet * 28), 28, 28),
                new Rectangle(x, y, 28, 28));

            // make shure mesh gets drawed
            App.SEngine.Render();
        }

        // draw the lock icon, which is not 220x259, but 28x22
        // basicly the same as the one above.

        public void draw_lock(int bullet, int x, int y)
        {
            // set texture object to bullet for drawing
            App.SEngine.SetTexture(our_bullet_texture);

            // draw the lock. note: all locks are 28x22 pixels
            App.SEngine.AddToBuffer(
                new Rectangle(530, 540 + (bullet * 22), 28, 22),
                new Rectangle(x, y, 28, 22));

            // make shure mesh gets drawed
            App.SEngine.Render();
        }

    }
} // of namespace ralsavik.gui
