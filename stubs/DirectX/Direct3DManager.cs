// Stand-in for Managed DirectX (Microsoft.DirectX.Direct3D: Manager, adapters, display modes, formats),
// for building and running under Mono. It draws nothing; it reports one adapter with a few display modes.
using System;
using System.Collections;

namespace Microsoft.DirectX.Direct3D
{
	public enum Format
	{
		Unknown = 0,
		R8G8B8 = 20,
		A8R8G8B8 = 21,
		X8R8G8B8 = 22,
		R5G6B5 = 23,
		X1R5G5B5 = 24,
		A1R5G5B5 = 25,
		D16 = 80,
	}

	public enum DepthFormat
	{
		D16 = 80,
	}

	public enum DeviceType
	{
		Hardware = 1,
		Reference = 2,
	}

	public enum MultiSampleType
	{
		None = 0,
		NonMaskable = 1,
		TwoSamples = 2,
		ThreeSamples = 3,
		FourSamples = 4,
		FiveSamples = 5,
		SixSamples = 6,
		SevenSamples = 7,
		EightSamples = 8,
		NineSamples = 9,
		TenSamples = 10,
		ElevenSamples = 11,
		TwelveSamples = 12,
		ThirteenSamples = 13,
		FourteenSamples = 14,
		FifteenSamples = 15,
		SixteenSamples = 16,
	}

	public enum ResourceType
	{
		Surface = 1,
	}

	[Flags]
	public enum Usage
	{
		None = 0,
		DepthStencil = 2,
		WriteOnly = 8,
		Dynamic = 512,
	}

	public struct DisplayMode
	{
		public int Width;
		public int Height;
		public int RefreshRate;
		public Format Format;

		internal DisplayMode(int width, int height, int refreshRate, Format format)
		{
			Width = width;
			Height = height;
			RefreshRate = refreshRate;
			Format = format;
		}
	}

	public class DisplayModeCollection : IEnumerable
	{
		private readonly ArrayList modes = new ArrayList();

		internal DisplayModeCollection(Format format)
		{
			foreach (int[] size in Manager.ModeSizes)
			{
				modes.Add(new DisplayMode(size[0], size[1], 60, format));
			}
		}

		public IEnumerator GetEnumerator()
		{
			return modes.GetEnumerator();
		}
	}

	public class DisplayModeEnumerator
	{
		public DisplayModeCollection this[Format format]
		{
			get { return new DisplayModeCollection(format); }
		}
	}

	public class AdapterInformation
	{
		private readonly int adapter;

		internal AdapterInformation(int adapter)
		{
			this.adapter = adapter;
		}

		public int Adapter { get { return adapter; } }

		public DisplayMode CurrentDisplayMode
		{
			// A fixed 1024x768 mode at 60 Hz, unlike the real adapter, which reports the desktop's
			// actual mode.
			get { return new DisplayMode(1024, 768, 60, Format.X8R8G8B8); }
		}

		public DisplayModeEnumerator SupportedDisplayModes
		{
			get { return new DisplayModeEnumerator(); }
		}
	}

	public class AdapterListCollection : IEnumerable
	{
		private readonly AdapterInformation[] adapters = { new AdapterInformation(0) };

		public AdapterInformation this[int index]
		{
			get { return adapters[index]; }
		}

		public IEnumerator GetEnumerator()
		{
			return adapters.GetEnumerator();
		}
	}

	public sealed class Manager
	{
		internal static readonly int[][] ModeSizes =
		{
			new int[] { 640, 480 },
			new int[] { 800, 600 },
			new int[] { 1024, 768 },
			new int[] { 1280, 1024 },
			new int[] { 1600, 1200 },
		};

		private static readonly AdapterListCollection adapters = new AdapterListCollection();

		private Manager()
		{
		}

		public static AdapterListCollection Adapters { get { return adapters; } }

		public static bool CheckDeviceMultiSampleType(int adapter, DeviceType deviceType, Format surfaceFormat, bool windowed, MultiSampleType multiSampleType)
		{
			int result, qualityLevels;
			return CheckDeviceMultiSampleType(adapter, deviceType, surfaceFormat, windowed, multiSampleType, out result, out qualityLevels);
		}

		public static bool CheckDeviceMultiSampleType(int adapter, DeviceType deviceType, Format surfaceFormat, bool windowed, MultiSampleType multiSampleType, out int result, out int qualityLevels)
		{
			result = 0;
			bool supported = multiSampleType == MultiSampleType.None || multiSampleType == MultiSampleType.NonMaskable
				|| multiSampleType == MultiSampleType.TwoSamples || multiSampleType == MultiSampleType.FourSamples;
			qualityLevels = supported ? 1 : 0;
			return supported;
		}

		public static bool CheckDeviceFormat(int adapter, DeviceType deviceType, Format adapterFormat, Usage usage, ResourceType resourceType, Format checkFormat)
		{
			// Accepts any known adapter format whatever the usage and check format, where the real
			// manager asks the driver.
			return adapterFormat != Format.Unknown;
		}

		public static bool CheckDepthStencilMatch(int adapter, DeviceType deviceType, Format adapterFormat, Format renderTargetFormat, DepthFormat depthStencilFormat)
		{
			// Always true in this stub; the real check can reject a pairing.
			return true;
		}
	}
}
