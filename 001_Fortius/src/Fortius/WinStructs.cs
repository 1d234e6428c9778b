using System.Runtime.InteropServices;

namespace Fortius
{
	/// <summary>
	/// Win32 / DirectShow structures read out of native memory (Marshal.PtrToStructure), laid out
	/// as the Windows headers declare them.
	/// </summary>
	public class WinStructs
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct BITMAPINFOHEADER
		{
			public uint biSize;
			public int biWidth;
			/// <summary>
			/// Negative for a top-down bitmap.
			/// </summary>
			public int biHeight;
			public ushort biPlanes;
			public ushort biBitCount;
			public uint biCompression;
			public uint biSizeImage;
			public int biXPelsPerMeter;
			public int biYPelsPerMeter;
			public uint biClrUsed;
			public uint biClrImportant;
		}

		/// <summary>
		/// The format block (pbFormat) of a media type whose format type is FORMAT_VideoInfo.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct VIDEOINFOHEADER
		{
			public RECT rcSource;
			public RECT rcTarget;
			public uint dwBitRate;
			public uint dwBitErrorRate;
			public long AvgTimePerFrame;
			public BITMAPINFOHEADER bmiHeader;
		}
	}
}
