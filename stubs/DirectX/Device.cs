// Stand-in for Managed DirectX (Microsoft.DirectX.Direct3D.Device and its state), for building and
// running under Mono. It draws nothing, except that Clear, Present and the text calls of Font paint onto
// the render window through System.Drawing, so that a screenshot shows each screen's texts. All render,
// sampler, texture, transform and light state is only kept.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
	[Flags]
	public enum CreateFlags
	{
		SoftwareVertexProcessing = 32,
		HardwareVertexProcessing = 64,
	}

	[Flags]
	public enum ClearFlags
	{
		Target = 1,
		ZBuffer = 2,
		Stencil = 4,
	}

	public enum SwapEffect { Discard = 1 }

	public enum PresentInterval { Immediate = -2147483648 }

	[Flags]
	public enum PresentFlag { None = 0 }

	public enum Cull { None = 1, Clockwise = 2, CounterClockwise = 3 }

	public enum FillMode { Solid = 3 }

	public enum Blend { SourceAlpha = 5, InvSourceAlpha = 6 }

	public enum Compare { GreaterEqual = 7 }

	public enum ColorSource { Material = 0, Color1 = 1, Color2 = 2 }

	public enum VertexBlend { Disable = 0 }

	[Flags]
	public enum ColorWriteEnable { RedGreenBlueAlpha = 15 }

	public enum TextureOperation { Disable = 1, Modulate = 4 }

	public enum TextureArgument { Diffuse = 0, TextureColor = 2 }

	public enum TextureFilter { None = 0, Point = 1 }

	public enum TextureTransform { Disable = 0 }

	public enum LightType { Directional = 3 }

	public enum PrimitiveType { TriangleList = 4 }

	public enum StateBlockType { All = 1, VertexState = 3 }

	public class PresentParameters
	{
		public bool Windowed;
		public int BackBufferWidth;
		public int BackBufferHeight;
		public Format BackBufferFormat;
		public int BackBufferCount;
		public int FullScreenRefreshRateInHz;
		public bool EnableAutoDepthStencil;
		public DepthFormat AutoDepthStencilFormat;
		public MultiSampleType MultiSample;
		public int MultiSampleQuality;
		public bool ForceNoMultiThreadedFlag;
		public Control DeviceWindow;
		public PresentFlag PresentFlag;
		public PresentInterval PresentationInterval;
		public SwapEffect SwapEffect;

		public override string ToString()
		{
			return "Windowed: " + Windowed + "\r\n" +
				"BackBuffer: " + BackBufferWidth + "x" + BackBufferHeight + " " + BackBufferFormat + " x" + BackBufferCount + "\r\n" +
				"RefreshRate: " + FullScreenRefreshRateInHz + "\r\n" +
				"DepthStencil: " + EnableAutoDepthStencil + " " + AutoDepthStencilFormat + "\r\n" +
				"MultiSample: " + MultiSample + " quality " + MultiSampleQuality + "\r\n" +
				"SwapEffect: " + SwapEffect + ", PresentationInterval: " + PresentationInterval + ", PresentFlag: " + PresentFlag + "\r\n";
		}
	}

	public class RenderStateManager
	{
		public bool ZBufferEnable;
		public bool Lighting;
		public bool AlphaBlendEnable;
		public bool AlphaTestEnable;
		public int ReferenceAlpha;
		public Compare AlphaFunction;
		public Blend SourceBlend;
		public Blend DestinationBlend;
		public Color Ambient;
		public Cull CullMode;
		public FillMode FillMode;
		public bool ColorVertex;
		public ColorSource DiffuseMaterialSource;
		public ColorSource SpecularMaterialSource;
		public ColorSource AmbientMaterialSource;
		public ColorSource EmissiveMaterialSource;
		public bool StencilEnable;
		public bool Clipping;
		public VertexBlend VertexBlend;
		public bool IndexedVertexBlendEnable;
		public bool FogEnable;
		public bool MultiSampleAntiAlias;
		public ColorWriteEnable ColorWriteEnable;
	}

	public class Sampler
	{
		public TextureFilter MinFilter;
		public TextureFilter MagFilter;
		public TextureFilter MipFilter;
	}

	public class SamplerStateManagerCollection
	{
		private readonly Sampler[] samplers = new Sampler[16];

		public Sampler this[int index]
		{
			get { return samplers[index] ?? (samplers[index] = new Sampler()); }
		}
	}

	public class TextureState
	{
		public TextureOperation ColorOperation;
		public TextureArgument ColorArgument1;
		public TextureArgument ColorArgument2;
		public TextureOperation AlphaOperation;
		public TextureArgument AlphaArgument1;
		public TextureArgument AlphaArgument2;
		public int TextureCoordinateIndex;
		public TextureTransform TextureTransform;
	}

	public class TextureStateManagerCollection
	{
		private readonly TextureState[] states = new TextureState[8];

		public TextureState this[int index]
		{
			get { return states[index] ?? (states[index] = new TextureState()); }
		}
	}

	public class Transforms
	{
		public Matrix World = Matrix.Identity;
		public Matrix View = Matrix.Identity;
		public Matrix Projection = Matrix.Identity;
	}

	public class Light
	{
		public LightType Type;
		public Color Diffuse;
		public Vector3 Direction;
		public bool Enabled;
	}

	public class LightsCollection
	{
		private readonly Light[] lights = new Light[8];

		public Light this[int index]
		{
			get { return lights[index] ?? (lights[index] = new Light()); }
		}
	}

	public struct Material
	{
		public Color Diffuse;
		public Color Ambient;
	}

	public class ClipPlanes
	{
		public void DisableAll()
		{
		}
	}

	public class PixelShader
	{
	}

	/// <summary>Records nothing: there is no device state to capture or apply.</summary>
	public class StateBlock
	{
		public StateBlock(Device device, StateBlockType type)
		{
		}

		public void Capture()
		{
		}

		public void Apply()
		{
		}
	}

	public class Device : IDisposable
	{
		private readonly Control renderWindow;
		private readonly RenderStateManager renderState = new RenderStateManager();
		private readonly SamplerStateManagerCollection samplerState = new SamplerStateManagerCollection();
		private readonly TextureStateManagerCollection textureState = new TextureStateManagerCollection();
		private readonly Transforms transform = new Transforms();
		private readonly LightsCollection lights = new LightsCollection();
		private readonly ClipPlanes clipPlanes = new ClipPlanes();
		private Bitmap backBuffer;
		private Size backBufferSize;
		private bool disposed;

		/// <summary>
		/// The adapter, device type and behavior flags are ignored and never checked in this stub;
		/// the real constructor creates a hardware or reference device for that adapter.
		/// </summary>
		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
		{
			if (presentationParameters != null && presentationParameters.Length > 0 && presentationParameters[0].DeviceWindow != null)
				renderWindow = presentationParameters[0].DeviceWindow;
			this.renderWindow = renderWindow;
			SetBackBufferSize(presentationParameters);
		}

		public RenderStateManager RenderState { get { return renderState; } }
		public SamplerStateManagerCollection SamplerState { get { return samplerState; } }
		public TextureStateManagerCollection TextureState { get { return textureState; } }
		public Transforms Transform { get { return transform; } }
		public LightsCollection Lights { get { return lights; } }
		public ClipPlanes ClipPlanes { get { return clipPlanes; } }
		public Material Material { get; set; }
		public VertexFormats VertexFormat { get; set; }
		public PixelShader PixelShader { get; set; }

		/// <summary>
		/// The texture is ignored in this stub; the real device binds it to the stage for later
		/// draws.
		/// </summary>
		public void SetTexture(int stage, BaseTexture texture)
		{
		}

		public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes)
		{
		}

		/// <summary>
		/// Draws nothing and ignores its arguments, unlike the real device, which draws the
		/// primitives from the bound stream source; only Clear and Font's text calls ever reach the
		/// back buffer.
		/// </summary>
		public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
		{
		}

		public void BeginStateBlock()
		{
		}

		/// <summary>
		/// Returns an empty block, unlike the real device, which records the state set since
		/// BeginStateBlock.
		/// </summary>
		public StateBlock EndStateBlock()
		{
			return new StateBlock(this, StateBlockType.All);
		}

		public void BeginScene()
		{
		}

		public void EndScene()
		{
		}

		/// <summary>Fills the back buffer with the colour when the target is cleared.</summary>
		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
		{
			// Only the Target flag matters here: zdepth, stencil and the ZBuffer and Stencil flags
			// are ignored, whereas the real device also clears the depth and stencil buffers.
			if ((flags & ClearFlags.Target) == 0)
				return;
			lock (this)
			{
				Bitmap buffer = GetBackBuffer();
				if (buffer == null)
					return;
				using (Graphics g = Graphics.FromImage(buffer))
				{
					g.Clear(Color.FromArgb(255, color));
				}
			}
		}

		/// <summary>Shows the back buffer on the render window, stretched to its client area.</summary>
		public void Present()
		{
			if (renderWindow == null || renderWindow.IsDisposed || !renderWindow.IsHandleCreated)
				return;
			lock (this)
			{
				if (backBuffer == null)
					return;
				using (Graphics g = renderWindow.CreateGraphics())
				{
					g.DrawImage(backBuffer, renderWindow.ClientRectangle);
				}
			}
		}

		/// <summary>Takes the back buffer size of the new parameters; there is nothing to lose.</summary>
		public void Reset(params PresentParameters[] presentationParameters)
		{
			lock (this)
			{
				SetBackBufferSize(presentationParameters);
			}
		}

		/// <summary>
		/// A back buffer width or height of 0 takes the render window's client area, as the real
		/// device does for a window.
		/// </summary>
		private void SetBackBufferSize(PresentParameters[] presentationParameters)
		{
			backBufferSize = Size.Empty;
			if (presentationParameters != null && presentationParameters.Length > 0)
				backBufferSize = new Size(presentationParameters[0].BackBufferWidth, presentationParameters[0].BackBufferHeight);
		}

		/// <summary>
		/// The back buffer (made again when its size changes); null once the device or the window
		/// is gone.
		/// </summary>
		internal Bitmap GetBackBuffer()
		{
			if (disposed || renderWindow == null || renderWindow.IsDisposed)
				return null;
			Size size = renderWindow.ClientSize;
			int width = Math.Max(1, backBufferSize.Width > 0 ? backBufferSize.Width : size.Width);
			int height = Math.Max(1, backBufferSize.Height > 0 ? backBufferSize.Height : size.Height);
			if (backBuffer == null || backBuffer.Width != width || backBuffer.Height != height)
			{
				if (backBuffer != null)
					backBuffer.Dispose();
				backBuffer = new Bitmap(width, height);
				using (Graphics g = Graphics.FromImage(backBuffer))
				{
					g.Clear(Color.Black);
				}
			}
			return backBuffer;
		}

		public void Dispose()
		{
			if (disposed)
				return;
			lock (this)
			{
				disposed = true;
				if (backBuffer != null)
					backBuffer.Dispose();
				backBuffer = null;
			}
		}
	}
}
