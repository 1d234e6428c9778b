using System;
using Microsoft.DirectX.Direct3D;

namespace Fortius
{
	/// <summary>
	/// Helpers between the stored video settings (plain numbers) and the Direct3D types. A stored
	/// multisample number is an index into msTypeArray: 0 none, 1 non-maskable, n (2..16) n samples.
	/// </summary>
	public class DXUtils
	{
		public static readonly MultiSampleType[] msTypeArray = new MultiSampleType[]
		{
			MultiSampleType.None,
			MultiSampleType.NonMaskable,
			MultiSampleType.TwoSamples,
			MultiSampleType.ThreeSamples,
			MultiSampleType.FourSamples,
			MultiSampleType.FiveSamples,
			MultiSampleType.SixSamples,
			MultiSampleType.SevenSamples,
			MultiSampleType.EightSamples,
			MultiSampleType.NineSamples,
			MultiSampleType.TenSamples,
			MultiSampleType.ElevenSamples,
			MultiSampleType.TwelveSamples,
			MultiSampleType.ThirteenSamples,
			MultiSampleType.FourteenSamples,
			MultiSampleType.FifteenSamples,
			MultiSampleType.SixteenSamples
		};

		/// <summary>
		/// The back buffer formats of a colour depth, best first; an unknown depth gives none.
		/// </summary>
		public static Format[] GetFormats(int BPP)
		{
			switch (BPP)
			{
				case 32: return new Format[] { Format.X8R8G8B8, Format.A8R8G8B8 };
				case 24: return new Format[] { Format.R8G8B8 };
				case 16: return new Format[] { Format.R5G6B5, Format.X1R5G5B5, Format.A1R5G5B5 };
			}
			return new Format[0];
		}

		/// <summary>
		/// The colour depth of a back buffer format, 0 for a format that is not one.
		/// </summary>
		public static int GetBPP(Format format)
		{
			foreach (int bpp in new int[] { 32, 24, 16 })
			{
				if (Array.IndexOf(GetFormats(bpp), format) >= 0)
					return bpp;
			}
			return 0;
		}

		/// <summary>
		/// A number outside the array gives no multisampling.
		/// </summary>
		public static MultiSampleType IntToMultiSample(int multisample)
		{
			if ((multisample < 0) || (multisample >= msTypeArray.Length))
				return MultiSampleType.None;
			return msTypeArray[multisample];
		}

		public static int MultiSampleToInt(MultiSampleType multisample)
		{
			int index = Array.IndexOf(msTypeArray, multisample);
			if (index < 0)
				return 0;
			return index;
		}
	}
}
