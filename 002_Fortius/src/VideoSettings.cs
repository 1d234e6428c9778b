/*
 * Holds the display settings (resolution, colour depth, window or fullscreen mode, adapter,
 * refresh rate and multisampling) under the RegSettings key passed to the base constructor. The
 * constructor fills in defaults, and ToString gives a short summary.
 */
using System.Text;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using ralsavik.gui;
using Fortius.core;

namespace Fortius
{
	public class VideoSettings : RegSettings
	{
		// User selectable/saved Settings
		public int ResHeight;
		public int ResWidth;
		public int BPP;
		public bool Windowed;  // Window or Fullscreen
		public int AdapterOrdinal; // Monitor nr, 0 : all or primary monitor, 1-(n-1) other monitors
		public int RefreshRate;
		public int MultiSampleType;
		public int MultiSampleQuality;


		public int WinResHeight;
		public int WinResWidth;

		/// <summary>
		/// Constructor for VideoSettings, sets defaults
		/// </summary>
		public VideoSettings() : base("Cirkel\\VideoSettings")
		{
			SetDefault();
		}

		protected void SetDefault()
		{
			ResWidth = 1600;
			ResHeight = 1200;
			BPP = 32;
			Windowed = true;
			AdapterOrdinal = 0;
			RefreshRate = 80;
			MultiSampleType = 0;
			MultiSampleQuality = 0;

			// The window size is kept apart from ResWidth/ResHeight, so the fullscreen resolution
			// and the windowed size keep separate values.
			WinResHeight = 300;
			WinResWidth = 300;


		}

		public override string ToString()
		{
			StringBuilder str = new StringBuilder();

			str.AppendFormat("Resolution: {0}x{1}\r\n",ResWidth,ResHeight);	
			str.AppendFormat("BPP: {0}\r\n", BPP);
			// This last line has no trailing CRLF, unlike the two before it.
			str.AppendFormat("Adapter Ordinal: {0}",AdapterOrdinal);
            return str.ToString();
        }

	}
}
