using System.Drawing;
using Microsoft.DirectX.Direct3D;

using ralsavik;

namespace ralsavik.gui
{
    /// <summary>
    /// Solid line built from a one-pixel cell of a colour-strip texture and stretched to the given
    /// size.
    /// </summary>
    public class HVLine : Component
    {
        // Multiscale method ------------

        protected TextureMultiscale our_multi_texture = null;
        protected PlaceMultiscale our_multi_place = null;

        protected Point start_point;
        protected int line_length;
        protected int line_size;
        protected Line_color line_color;
        protected H_V line_hv;

        /// <summary>
        /// Enum values are column indexes in line_color.png, so their order must match the image.
        /// </summary>
        public enum Line_color { Red = 0, Green = 1, Blue = 2, Yellow = 3, Cyan = 4, Magenta = 5, White = 6, Grey = 7, Black = 8 };
        public enum H_V { H = 0, V = 1 };

        //use this class to draw lines, start_point is the point where the lines starts,
        //length is the lentgh of the line, size is the width or height of the line,
        //color is the main color of the line, and hv decides whether or not it is horizontal
        public HVLine(Point s_point, int length, int size, Line_color color, H_V hv)
        {
            // A new texture object is loaded per line instance.
            our_multi_texture = new TextureMultiscale("fortius\\gfx\\line_color.png");
            start_point = s_point;
            line_length = length;
            line_size = size;
            line_color = color;
            line_hv = hv;

            set_prop();
        }

        // this prepares every prop before the actual line can be put down
        protected void set_prop()
        {
            // A setter cuts a fresh texture, so the one cell is the colour's column alone.
            if (our_multi_texture.get_x_divide_count() > 0)
                our_multi_texture = new TextureMultiscale("fortius\\gfx\\line_color.png");
            our_multi_texture.add_x_divide((int)line_color);
            our_multi_texture.add_x_divide((int)line_color + 1);
            our_multi_texture.add_y_divide(0);
            our_multi_texture.add_y_divide(1);

            // A new placement is built each time, so any earlier size settings are discarded.
            our_multi_place = new PlaceMultiscale(our_multi_texture, start_point.X, start_point.Y);

            // H stretches length along x and size along y; V swaps them.
            if ((int)line_hv == 0)
            {
                our_multi_place.set_height_at(line_size, 0);
                our_multi_place.set_width_at(line_length, 0);
            }
            else
            {
                our_multi_place.set_width_at(line_size, 0);
                our_multi_place.set_height_at(line_length, 0);
            }
        }

        // set start point of the line
        public void set_start_point(Point s_point)
        {
            start_point = s_point;
            set_prop();
        }

        // set length of the line in pixels
        public void set_length(int length)
        {
            line_length = length;
            set_prop();
        }

        // set line color with static values from Line_color
        public void set_color(Line_color color)
        {
            line_color = color;
            set_prop();
        }

        // decides whether or not the line is horizontal or vertical
        // static values from H_V
        public void set_HV(H_V hv)
        {
            line_hv = hv;
            set_prop();
        }

        // draw function is called each frame
        public override void draw(Device device)
        {
            our_multi_texture.draw(device, our_multi_place);
        }
    } // of class HVLine

} // of namespace ralsavik.gui
