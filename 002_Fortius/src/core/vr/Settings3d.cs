/*
 * Holds the 3D display settings as public fields that RegSettings persists under ScreenSettings.
 * The constructor loads the stored values. If any of them fails to load, it picks a quality preset
 * from the installed physical memory reported by WMI and saves the whole set back. set_quality
 * fills the fields from a preset using the display modes of the first adapter. get_multisamples
 * builds the localized list of multisample choices that the best preset indexes into.
 */
using System;
using System.Collections;
using Microsoft.DirectX.Direct3D;

using System.Management;

namespace Fortius.core.vr
{
	public class Settings3d : RegSettings
	{
		
		/// <summary>
		/// Stays -1 until set_quality runs or a stored value is loaded.
		/// </summary>
		public int    Quality = -1;
		public int    ResolutionWidth = 800;
		public int    ResolutionHeight = 600;
		public int    ColorDepth = 32;
		public bool   Shadow;
		public int    TextureQuality = 1;
		public int    TextureFilter = 1;
		public int    Multisampling = 0;
		public int    ReplicationLevel = 2048;
		public bool   Slipstream;

		public Settings3d() : base("ScreenSettings")
		{
			// Load reports false when any field has no stored value of its type, as on a first
			// run; the defaults are then recomputed.
			if (!Load())
			{
				ulong Memory = 0;
				try
				{
					ObjectQuery SearchQuery = new ObjectQuery("SELECT * FROM Win32_PhysicalMemory");
					ManagementObjectSearcher Searcher = new ManagementObjectSearcher(SearchQuery);
										

					//Iterate over all instances in the System.Management.ManagementObjectSearcher using
					//the foreach statement.  This can also be achieved by using the
					//System.Management.ManagementObjectCollection.ManagementObjectEnumerator.
					foreach (ManagementObject Item in Searcher.Get())
					{
						// The Capacity of each memory module is added up in bytes.
						Memory += System.Convert.ToUInt64(Item["Capacity"]);
					}
				}
				catch
				{
					// If the query fails, this fallback falls in the middle band and leads to
					// quality 1.
					Memory = 392*1000*1000; //384RAM, 8VRAM
				}

				// Two 256 MiB modules add up to 536,870,912 bytes, which is above 512,000,000, so
				// quality 3 applies; anything below 392,000,000 gives quality 0.
				if (Memory < 392*1000*1000) set_quality(0);//384RAM, 8VRAM
				else if (Memory < 512U*1000U*1000U) set_quality(1);//480RAM, 32VRAM
				else
				{
					// Shadow and texture quality are raised after set_quality, because set_quality
					// resets them to the medium values.
					set_quality(3);
					Shadow = true;
					TextureQuality = 2;
				}
				// Saving the chosen preset means the next start loads it instead of probing memory
				// again.
				Save();
			}
		}

		public ArrayList get_resolutions()
		{
			ArrayList my_resolutions = new ArrayList(); 
			// Uses the modes of adapter 0 in 16-bit R5G6B5 format, as WxH strings in the adapter's
			// own order.
			AdapterInformation m_Adapter = Manager.Adapters[0];

			foreach (DisplayMode strHD in m_Adapter.SupportedDisplayModes[Format.R5G6B5])
			{
				my_resolutions.Add(strHD.Width+"x"+strHD.Height);
			}

			return my_resolutions;
		}

		public ArrayList get_multisamples()
		{
			ArrayList my_multisamples = new ArrayList();
			int levels, quality;

			for (int i=0; i<DXUtils.msTypeArray.Length; ++i)
			{
				levels=0;
				quality=0;

				// Only supported types are listed, so a list position need not equal i when some
				// type is unsupported.
				if (Manager.CheckDeviceMultiSampleType(0, DeviceType.Hardware, Format.R5G6B5, false, DXUtils.msTypeArray[i], out levels, out quality))
				{
					switch (i)
					{
						case 0:
							my_multisamples.Add(Language.get_text("3dinstellingen.knop.5.select.0"));
							break;
						case 1:
							my_multisamples.Add(Language.get_text("3dinstellingen.knop.5.select.1"));
							break;
						default:
							// Higher types get a numeric prefix, so i = 4 gives 4 followed by the
							// localized text. Language must be loaded before this runs.
							my_multisamples.Add(i+" "+Language.get_text("3dinstellingen.knop.5.select.2"));
							break;
					}
				}
			}

			return my_multisamples;
		}

		/// <summary>
		/// Changes only the fields; persisting them still needs Save. Values other than 0 to 3
		/// change only Quality.
		/// </summary>
		public void set_quality(int i)
		{
			// An empty resolution list makes the indexing below throw ArgumentOutOfRangeException.
			ArrayList my_resolutions = get_resolutions();
			Quality = i;
			switch (i)
			{
				case 0://very low
				{
					String ResolutionString = (String)my_resolutions[0];
					// The WxH string is split at the x: 1024x768 gives a width of 1024 and a
					// height of 768.
					ResolutionWidth = Int32.Parse(ResolutionString.Substring(0, ResolutionString.IndexOf("x")));
					ResolutionHeight = Int32.Parse(ResolutionString.Substring(ResolutionString.IndexOf("x")+1));
					// The first listed mode is kept unless 640x480 is offered.
					foreach (string r in my_resolutions)
					{
						if (r == "640x480")
						{
							ResolutionWidth = Int32.Parse(r.Substring(0, r.IndexOf("x")));
							ResolutionHeight = Int32.Parse(r.Substring(r.IndexOf("x")+1));
						}
					}
					ColorDepth = 16;
					Shadow = false;
					TextureQuality = 0;
					TextureFilter = 0;
					Multisampling = 0;
					ReplicationLevel = 0;//no lod
				}
					break;
				case 1://medium
				// High shares the medium values; the constructor raises shadow and texture quality
				// for it afterwards.
				case 3://high
				{
					String ResolutionString = (String)my_resolutions[0];
					ResolutionWidth = Int32.Parse(ResolutionString.Substring(0, ResolutionString.IndexOf("x")));
					ResolutionHeight = Int32.Parse(ResolutionString.Substring(ResolutionString.IndexOf("x")+1));
					foreach(String r in my_resolutions)
					{
						if (r == "800x600")
						{
							ResolutionWidth = Int32.Parse(r.Substring(0, r.IndexOf("x")));
							ResolutionHeight = Int32.Parse(r.Substring(r.IndexOf("x")+1));
						}
					}
					ColorDepth = 32;
					Shadow = false;
					TextureQuality = 1;
					TextureFilter = 1;
					Multisampling = 0;
					ReplicationLevel = 1024;
				}
					break;
				case 2://Best
				{
					// Best takes the last listed mode and the last multisample entry.
					String ResolutionString = (String)my_resolutions[my_resolutions.Count-1];
					ResolutionWidth = Int32.Parse(ResolutionString.Substring(0, ResolutionString.IndexOf("x")));
					ResolutionHeight = Int32.Parse(ResolutionString.Substring(ResolutionString.IndexOf("x")+1));
					ColorDepth = 32;
					Shadow = true;
					TextureQuality = 2;
					TextureFilter = 1;
					Multisampling = get_multisamples().Count-1;
					ReplicationLevel = 2048;//high lod
				}
					break;
			}
		}
	}
}

namespace Fortius
{
	/// <summary>
	/// The members the screens use as properties, over the methods and fields of Settings3d.
	/// In namespace Fortius, so that the screens find them without a using of Fortius.core.vr.
	/// </summary>
	public static class Settings3dProperties
	{
		extension(Fortius.core.vr.Settings3d settings)
		{
			public ArrayList resolutions { get { return settings.get_resolutions(); } }
			public ArrayList multisamples { get { return settings.get_multisamples(); } }
			// Setting quality applies the preset but does not save it.
			public int quality { get { return settings.Quality; } set { settings.set_quality(value); } }
		}
	}
}
