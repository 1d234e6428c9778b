/*
 * Plays a video inside a panel over a black backdrop. init creates a 1x1 opaque black texture.
 * start_video stores the file and position, clears the current video texture and runs
 * starting_video_thread on a new thread. draw does nothing while the video texture is null; once
 * it is set, draw stretches the black texture over des_width by des_height, vertically centred on
 * my_position, and then draws the video into my_video_destination.
 */
using System.Windows.Forms;
using System.Drawing;
using ralsavik;
using ralsavik.gui;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.AudioVideoPlayback;
namespace Fortius.screen.rlv
{
    public partial class RlvPanel
    {
        Texture my_video_texture;
        Texture my_black_texture;

        Point my_position;
        Rectangle my_video_destination;

        string my_video_filename;
        double my_video_location;

        int des_width;
        int des_height;

        public void init ()
        {
            // A single pixel in A8R8G8B8, managed pool; draw stretches it to any size.
            my_black_texture = new Texture(MenuApp.GetDevice(), 1 , 1, 1, Usage.None, Format.A8R8G8B8, Pool.Managed);
            byte[] imageColorArray = (byte[])my_black_texture.LockRectangle(typeof(byte), 0, LockFlags.None, new int[] { 4 });
            // Both loops run once, so the index is 0 and only bytes 0 to 3 are written: three
            // colour bytes of zero, then alpha 255 in the last byte, giving opaque black.
            for (int x = 0; x < 1; x++)
                for (int y = 0; y < 1; y++)
                {
                    for(int i = 0; i < 3; i ++)
                        imageColorArray[(x * 512 + y) * 4 + i] = (byte)0;
                    imageColorArray[(x * 512 + y) * 4 + 3] = (byte)255;
                }
            my_black_texture.UnlockRectangle(0);
        }

        // start the animation
        public void start_video(string filename, double at)
        {
            my_video_filename = filename;
            my_video_location = at;
            // Clearing the texture makes draw skip the panel until the thread has a new one.
            my_video_texture = null;
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(starting_video_thread));
            thread.Start();
        }

        public void draw()
        {
            if (my_video_texture != null)
            {
                App.SEngine.SetTexture(my_black_texture);
                // The backdrop top is my_position.Y minus half the height; with des_height 200 it
                // starts 100 pixels above Y.
                App.SEngine.AddToBuffer(new Rectangle(0, 0, 1, 1), new Rectangle(my_position.X, my_position.Y - des_height / 2, des_width, des_height));
                App.SEngine.Render();

                App.SEngine.SetTexture(my_video_texture);
                // The source rectangle covers all of level 0, so the whole video frame is scaled
                // into the destination.
                App.SEngine.AddToBuffer(new Rectangle(0, 0, my_video_texture.GetLevelDescription(0).Width, my_video_texture.GetLevelDescription(0).Height), my_video_destination);
                App.SEngine.Render();
            }
        }
    }
}
