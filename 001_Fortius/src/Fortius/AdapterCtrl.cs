/*
 * Builds Direct3D presentation parameters from the shared video settings and creates a rendering
 * device on the chosen adapter. GetDevice runs the whole sequence. It checks the adapter ordinal
 * and fills presentParams, picking a full-screen mode by score when a usable format exists and
 * otherwise going windowed at the desktop format. It then checks depth and multisample support
 * before creating the device. Callers set RenderForm, Windowed and ReferenceRaster before
 * GetDevice, because they feed both the parameters and device creation. Setup may change Windowed
 * and presentParams to what the adapter supports, so read them back after the call.
 */
using System;
using Microsoft.DirectX.Direct3D;
using Diag = System.Diagnostics;

using System.Windows.Forms;

namespace Fortius
{
	public class AdapterCtrl
	{
		//device type
		const DeviceType devType = DeviceType.Hardware;
		//parameters
		public PresentParameters Params { get { return presentParams; } }
		/// <summary>
		/// Refilled by SetupFrameBuffer on each GetDevice call, exposed through Params, and the
		/// same instance is passed to the Device constructor.
		/// </summary>
		private PresentParameters presentParams = new PresentParameters();
		
		//adapter this adapter ctrl represents
		int AdapterOrdinal = 0;
		public Boolean ReferenceRaster = false;
		/// <summary>
		/// The requested mode. SetupFrameBuffer sets it to true when no full-screen backbuffer
		/// format passes the depth check, so afterwards it reflects the mode actually used.
		/// </summary>
		public Boolean Windowed = true;
		//Form that we will use to render onto
		public Form RenderForm = null;
		public AdapterCtrl()
		{
		}

		//find a suitable adapter and create framebuffer
		public Device GetDevice()
		{
			FindAdapter();
			SetupFrameBuffer();
			Diag.Trace.WriteLine(presentParams.ToString());
			Diag.Trace.Flush();

			// Create the device.
			Device d = null;
			// Hardware vertex processing is tried first. Any exception leads to a second attempt
			// with software vertex processing and the same parameters. Only if that also fails is
			// the user shown a message and the exception rethrown.
			try
			{
				d = new Device(
					AdapterOrdinal,
					ReferenceRaster ? DeviceType.Reference : DeviceType.Hardware,
					RenderForm,
					CreateFlags.HardwareVertexProcessing,
					presentParams);
			}
			catch (Exception e)
			{
				//try software vertex processing
				Diag.Trace.WriteLine(e);
				Diag.Trace.Flush();
				try
				{
					d = new Device(
						AdapterOrdinal,
						ReferenceRaster ? DeviceType.Reference : DeviceType.Hardware,
						RenderForm,
						CreateFlags.SoftwareVertexProcessing,
						presentParams);
				}
				catch (Exception x)
				{
					//fall out
					Diag.Trace.WriteLine(x);
					Diag.Trace.Flush();
					System.Windows.Forms.MessageBox.Show("Could not create display device");
					throw(x);
				}
			}
			return d;
		}

		public override string ToString()
		{
			return "GFX Adapter ordinal: " + AdapterOrdinal + "\r\n" +
				(ReferenceRaster ? "Using refenence rasterizer\r\n" : "Using hardware device\r\n") +
				presentParams.ToString();
		}

		//find the format we want
		Boolean FindFormat(Int32 BPP, out Format foundformat)
		{
			// Tries the formats for the requested bit depth first, then 32, 24 and 16 in that
			// order, so a failed request for 16 is retried at 32 before 16 again. If all fail it
			// returns false with R5G6B5 as a placeholder.
			Format[] BackbufferFormats = DXUtils.GetFormats(BPP);
			if(CheckFormat(BackbufferFormats, out foundformat))
			{
				return true;
			}
			foreach(Int32 NewBPP in new Int32[] { 32, 24, 16 })
			{
				BackbufferFormats = DXUtils.GetFormats(NewBPP);
				if(CheckFormat(BackbufferFormats, out foundformat))
				{
					return true;
				}
			}
			foundformat = Format.R5G6B5;
			return false;
		}

		Boolean CheckFormat(Format[] BackbufFormats, out Format FoundFormat)
		{
			foreach(Format f in BackbufFormats)
			{
				// A format passes if a D16 depth-stencil surface works with it on the hardware
				// device type, even when the reference rasterizer is selected. The first passing
				// entry wins, so array order sets preference.
				if(Manager.CheckDeviceFormat(AdapterOrdinal, DeviceType.Hardware, f, Usage.DepthStencil, ResourceType.Surface, Format.D16 ))
				{
					FoundFormat = f;
					return true;
				}
			}
			FoundFormat = Format.R5G6B5;
			return false;
		}

		//find the adapter we want
		void FindAdapter()
		{
			// Keeps AdapterOrdinal if some enumerated adapter has that ordinal, and otherwise
			// falls back to adapter 0.
			foreach(AdapterInformation ai in Manager.Adapters)
			{
				if(ai.Adapter == AdapterOrdinal)
					return;
			}
			//use default one
			AdapterOrdinal = 0;
		}

		void SetupFrameBuffer() 
		{
			VideoSettings v = Settings.GetInstance().Video;

			// Common fields are set first so the windowed and full-screen paths both start from
			// them.
			SetupAppParams();
			//Find backbuffer
			if (!Windowed) 
			{
				Format fbFormat;
				if (FindFormat(v.BPP, out fbFormat)) 
				{
					presentParams.Windowed = false;
					SetupFullScreenFB(fbFormat, v);
				}
				else 
				{
					// No format passed the depth-stencil check, so this drops to windowed, and the
					// block below then runs for this case too.
					Windowed = true;
				}
			}

			if (Windowed) 
			{
				presentParams.Windowed = true;
				presentParams.BackBufferWidth = v.WinResWidth;
				presentParams.BackBufferHeight = v.WinResHeight;
				// Windowed rendering shares the desktop, so the backbuffer takes the adapter's
				// current display format and the refresh rate stays 0.
				presentParams.BackBufferFormat = Manager.Adapters[AdapterOrdinal].CurrentDisplayMode.Format;
				presentParams.BackBufferCount = 1;
				presentParams.FullScreenRefreshRateInHz = 0;
			}

			presentParams.EnableAutoDepthStencil = true;
			presentParams.AutoDepthStencilFormat = DepthFormat.D16;
			if (!Manager.CheckDepthStencilMatch(AdapterOrdinal, DeviceType.Hardware, 
				presentParams.BackBufferFormat, presentParams.BackBufferFormat, presentParams.AutoDepthStencilFormat)) 
			{
				//this is odd, all hardware supports D16
				Diag.Trace.Assert(false, "Depth buffer type");
			}
	
			//Multisampling
			
			presentParams.MultiSample = DXUtils.IntToMultiSample(v.MultiSampleType);
			presentParams.MultiSampleQuality = v.MultiSampleQuality;
			// Support is checked for the exact type from settings. If it is refused,
			// SearchMultiSampleType lowers it, so the device may get less multisampling than
			// requested.
			if (!Manager.CheckDeviceMultiSampleType(AdapterOrdinal, DeviceType.Hardware, 
				presentParams.BackBufferFormat, Windowed, presentParams.MultiSample)) 
			{
				SearchMultiSampleType();
			}

		}

		void SetupFullScreenFB(Format FBFormat, VideoSettings vs) 
		{
			AdapterInformation a = Manager.Adapters[AdapterOrdinal];
			DisplayMode displaymode = new DisplayMode();
			float bestscore = 0.0f;

			// Each mode at the chosen format is scored. An exact width or height match adds 5 and
			// an exact refresh rate adds 1, while mismatches go through ScoreCounter.AddLinear.
			// Because the test uses >=, a later mode with an equal score replaces an earlier one,
			// and the loop stops at the first mode matching all three. If the format lists no
			// modes, the default-constructed DisplayMode is copied into presentParams.
			foreach(DisplayMode dm in a.SupportedDisplayModes[FBFormat])
			{
				ScoreCounter sc = new ScoreCounter();
				Boolean perfect = true;
				if(dm.Width != vs.ResWidth)
				{
					sc.AddLinear(vs.ResWidth,dm.Width,1000,5.0f);
					perfect = false;
				}
				else
				{
					sc.AddConstant(5.0f);
				}
				if(dm.Height != vs.ResHeight)
				{
					sc.AddLinear(vs.ResHeight,dm.Height,1000,5.0f);
					perfect = false;
				}
				else
				{
					sc.AddConstant(5.0f);
				}
				if(dm.RefreshRate != vs.RefreshRate)
				{
					sc.AddLinear(vs.RefreshRate,dm.RefreshRate,60,1.0f);
					perfect = false;
				}
				else
				{
					sc.AddConstant(1.0f);
				}
				if(sc.GetScore() >= bestscore)
				{
					bestscore = sc.GetScore();
					displaymode = dm;
				}

				if(perfect)
				{
					break;
				}
			}
			presentParams.BackBufferFormat = displaymode.Format;
			presentParams.BackBufferHeight = displaymode.Height;
			presentParams.BackBufferWidth = displaymode.Width;
			presentParams.FullScreenRefreshRateInHz = displaymode.RefreshRate;
			presentParams.BackBufferCount = 1;
		}


		void SetupAppParams()
		{
			presentParams.ForceNoMultiThreadedFlag = false;
			presentParams.DeviceWindow = RenderForm;
			presentParams.PresentFlag = PresentFlag.None;
			// Immediate presentation does not wait for vertical retrace, and Discard lets the
			// driver drop backbuffer contents after each present.
			presentParams.PresentationInterval = PresentInterval.Immediate;
			presentParams.SwapEffect = SwapEffect.Discard;
		}

		//shave off a multisample type
		void SearchMultiSampleType()
		{
			// Walks msTypeArray downward from the requested type's index and takes the first type
			// the hardware accepts. The requested quality is kept if it is below the supported
			// level count and otherwise clamped to the highest level, so quality 4 with 2 levels
			// becomes 1. If no type is accepted, presentParams is left unchanged.
			for(Int32 i = DXUtils.MultiSampleToInt(presentParams.MultiSample); i >= 0; i--)
			{
				int qlevels;
				int MaxQualityLevels = 0;
				if(Manager.CheckDeviceMultiSampleType(
					AdapterOrdinal, DeviceType.Hardware, 
					presentParams.BackBufferFormat, Windowed,
					DXUtils.msTypeArray[i], out qlevels, out MaxQualityLevels))
				{
					presentParams.MultiSample = DXUtils.msTypeArray[i];
					if(presentParams.MultiSampleQuality < MaxQualityLevels)
					{
						break;
					}
					presentParams.MultiSampleQuality = MaxQualityLevels - 1;
					return;
				}
			}
			/* giving up */
		}

		//save the settings, if something is changed by this class inside presentparams
		void SaveSettings()
		{
			VideoSettings vs = Settings.GetInstance().Video;
			// Writes the possibly adjusted parameters back into the shared settings. Resolution
			// and refresh rate are stored only for full-screen, so the windowed sizes in settings
			// stay untouched.
			vs.MultiSampleQuality = presentParams.MultiSampleQuality;
			vs.MultiSampleType = DXUtils.MultiSampleToInt(presentParams.MultiSample);
			vs.BPP = DXUtils.GetBPP(presentParams.BackBufferFormat);
			vs.Windowed = Windowed;
			if(!Windowed)
			{
				vs.RefreshRate = presentParams.FullScreenRefreshRateInHz;
				vs.ResHeight = presentParams.BackBufferHeight;
				vs.ResWidth = presentParams.BackBufferWidth;
			}
		}
	}
}
