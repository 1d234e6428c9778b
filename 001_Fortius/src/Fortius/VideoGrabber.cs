/*
 * Reads video files through the DirectShow media detector. GetFrame decodes the picture at a given
 * time into a 512 by 512 byte buffer and copies it into a Direct3D texture. GetVideoSize opens
 * stream 0 and reads the frame size from that stream's format block. openVideoStream and
 * getVideoSize are private helpers that only GetVideoSize calls.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using DexterLib;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Fortius
{
	/// <summary>
	/// Used to grab out single frames from videos.
	/// </summary>
	public class VideoGrabber
	{
        public static Texture GetFrame(Device device, string filename, double time) 
        {
            //create the class
            MediaDet dec = new MediaDetClass();
            dec.Filename = filename;
            // The 1 MB buffer holds the 512*512*3 = 786,432 bytes that the copy below reads at 3
            // bytes per pixel, plus its 64-byte start offset.
            int length = 1024 * 1024;
            sbyte[] data = new sbyte[length];
            try 
            {
                // A decode failure is only traced. The texture is still built from the buffer,
                // which stays zero wherever nothing was written.
                dec.GetBitmapBits(time, ref length, ref data[0], 512, 512);
            } 
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
			Texture tex = new Texture(device, 512 /* width */, 512 /* height */, 1 /* mip levels */, 0 , Format.A8R8G8B8, Pool.Managed);
			Texture t = tex;
            
            // The locked size is 512*512*4 bytes, one A8R8G8B8 texel each.
            byte[] tex_data = (byte[]) t.LockRectangle(typeof(byte), 0, 0 /* flags */
				, new int[]{1024*1024}); //x*y*4
            // Destination row x takes source row 512-x, so rows come out in reverse order. Source
            // reads start 64 bytes into the buffer, and every alpha byte is set to 255.
            for (int x = 0; x < 512; x++) 
            {
                for (int y = 0; y < 512; y++) 
                {
                    for (int i = 0; i < 3; i++) 
                    {
                        tex_data[(x * 512 + y) * 4 + i] = (byte)data[((512-x) * 512 + y) * 3 + i+64];
                    }
                    tex_data[(x * 512 + y) * 4+3] = ((byte)255);
                }
            }
            tex.UnlockRectangle(0);
            return tex;
        } 

        /// <summary>
        /// This always returns true. Stream 0 is selected before StreamMediaType is read, so the
        /// media type describes that stream.
        /// </summary>
        private static bool openVideoStream(string videoFile,out MediaDetClass mediaDetClass, out _AMMediaType aMMediaType)
        {
            MediaDetClass mediaDet      = new MediaDetClass();
            mediaDet.Filename           = videoFile;

            mediaDet.CurrentStream      = 0; // Video Stream
            _AMMediaType mediaType      = mediaDet.StreamMediaType;

            mediaDetClass   = mediaDet;
            aMMediaType     = mediaType;
            return true;
        }

        public static void GetVideoSize(string videoFile, out int width, out int height)
        {
            // The out parameters are zeroed first so they hold 0 even when the stream helper
            // reports failure.
            width = 0;
            height = 0;
            DexterLib.MediaDetClass mediaDet;
            DexterLib._AMMediaType aMMediaType;
            //Open the stream to the Video file for decoding
            if ( openVideoStream(videoFile, out mediaDet, out aMMediaType) )
            {
                getVideoSize(aMMediaType, out width, out height);
            }
        }



        private static void getVideoSize(_AMMediaType mediaType, out int width, out int height)
        {
            // pbFormat is read as a VIDEOINFOHEADER. biWidth and biHeight are passed out exactly
            // as stored, sign included.
            WinStructs.VIDEOINFOHEADER videoInfoHeader = (WinStructs.VIDEOINFOHEADER)Marshal.PtrToStructure(mediaType.pbFormat, typeof(WinStructs.VIDEOINFOHEADER));
            width  = videoInfoHeader.bmiHeader.biWidth;
            height = videoInfoHeader.bmiHeader.biHeight;
        }
    }


    /// <summary>
    /// The values are single bits, so flags can be combined with | and tested with &amp;.
    /// </summary>
    public enum DbgFlags
    {
        None = 0,
        Reference = 0x01,
        DispStats = 0x02,
        DispUser = 0x04,
    }
}
