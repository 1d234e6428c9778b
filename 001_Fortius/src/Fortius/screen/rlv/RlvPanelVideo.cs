using System;
using System.Drawing;
using System.Diagnostics;
using Microsoft.DirectX.Direct3D;
namespace Fortius.screen.rlv
{
    /// <summary>
    /// Second half of RlvPanel: the panel shows one still of a video in a black box of 600x450
    /// layout pixels whose left edge is at the position and whose middle is at its height.
    /// </summary>
    public partial class RlvPanel
    {
        public RlvPanel(Point position)
        {
            my_position = position;
            des_width = 600;
            des_height = 450;
        }

        /// <summary>
        /// Grabs the frame at my_video_location of my_video_filename, fitted in the box with its
        /// aspect kept and centred (stretched to the box when the size can't be read). A newer
        /// start_video while this one grabs wins: an older frame is dropped. A grab that fails
        /// leaves the panel empty.
        /// </summary>
        void starting_video_thread()
        {
            string filename = my_video_filename;
            double at = my_video_location;
            try
            {
                Texture texture = VideoGrabber.GetFrame(MenuApp.GetDevice(), filename, at);
                int width = 0, height = 0;
                try
                {
                    VideoGrabber.GetVideoSize(filename, out width, out height);
                    height = Math.Abs(height);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                }
                Rectangle destination = new Rectangle(my_position.X, my_position.Y - des_height / 2, des_width, des_height);
                if (width > 0 && height > 0)
                {
                    // Wider than the box: full width, less height; else full height, less width.
                    if (width * des_height > height * des_width)
                        destination.Height = des_width * height / width;
                    else
                        destination.Width = des_height * width / height;
                    destination.X += (des_width - destination.Width) / 2;
                    destination.Y += (des_height - destination.Height) / 2;
                }
                if (filename == my_video_filename && at == my_video_location)
                {
                    my_video_destination = destination;
                    my_video_texture = texture;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                Trace.Flush();
            }
        }
    }
}
