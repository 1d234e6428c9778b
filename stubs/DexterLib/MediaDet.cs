// Stand-in for DexterLib (the DirectShow media detector COM interop, Interop.DexterLib), for building and
// running under Mono. It decodes nothing: every frame is blank (a 24-bit bitmap header with black pixels)
// and the video stream's format block is all zeros.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace DexterLib
{
	public struct _AMMediaType
	{
		public IntPtr pbFormat;
	}

	public interface MediaDet
	{
		string Filename { get; set; }
		void GetBitmapBits(double StreamTime, ref int pBufferSize, ref sbyte pBuffer, int Width, int Height);
	}

	public class MediaDetClass : MediaDet
	{
		// Size of a VIDEOINFOHEADER: two RECTs, two DWORDs, a REFERENCE_TIME and a BITMAPINFOHEADER.
		private const int VideoInfoHeaderSize = 88;
		private const int BitmapInfoHeaderSize = 40;

		private string filename;
		private static IntPtr blankFormat;

		/// <summary>Fails like the real detector when the file does not exist.</summary>
		public string Filename
		{
			get { return filename; }
			set
			{
				if (!File.Exists(value))
					throw new FileNotFoundException("Media file not found: " + value, value);
				filename = value;
			}
		}

		public int CurrentStream { get; set; }

		public _AMMediaType StreamMediaType
		{
			get
			{
				_AMMediaType mediaType = new _AMMediaType();
				mediaType.pbFormat = BlankFormat();
				return mediaType;
			}
		}

		/// <summary>
		/// Writes a blank frame into the buffer: a BITMAPINFOHEADER for a 24-bit Width x Height
		/// bitmap and black pixels, cut off at pBufferSize bytes (the real one ignores the size when a
		/// buffer is given).
		/// </summary>
		public unsafe void GetBitmapBits(double StreamTime, ref int pBufferSize, ref sbyte pBuffer, int Width, int Height)
		{
			int stride = (Width * 3 + 3) & ~3;
			int imageSize = stride * Height;
			int needed = BitmapInfoHeaderSize + imageSize;
			int count = Math.Min(pBufferSize, needed);
			byte[] header = new byte[BitmapInfoHeaderSize];
			BitConverter.GetBytes(BitmapInfoHeaderSize).CopyTo(header, 0);
			BitConverter.GetBytes(Width).CopyTo(header, 4);
			BitConverter.GetBytes(Height).CopyTo(header, 8);
			BitConverter.GetBytes((short)1).CopyTo(header, 12);
			BitConverter.GetBytes((short)24).CopyTo(header, 14);
			BitConverter.GetBytes(imageSize).CopyTo(header, 20);
			fixed (sbyte* buffer = &pBuffer)
			{
				for (int i = 0; i < count; i++)
					buffer[i] = i < header.Length ? (sbyte)header[i] : (sbyte)0;
			}
		}

		private static IntPtr BlankFormat()
		{
			lock (typeof(MediaDetClass))
			{
				if (blankFormat == IntPtr.Zero)
				{
					blankFormat = Marshal.AllocCoTaskMem(VideoInfoHeaderSize);
					Marshal.Copy(new byte[VideoInfoHeaderSize], 0, blankFormat, VideoInfoHeaderSize);
				}
				return blankFormat;
			}
		}
	}
}
