using System;
using System.Diagnostics;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Fortius
{
	/// <summary>
	/// Sprite engine:
	/// - Transforms input screen coordinates to output screen coordinates and watches for overflow (crash avoidance).
	/// - really less efficient than ID3DXSprite Yet should be sufficient for this....
	/// </summary>
	public class SpriteEngine
	{
		

		/// <summary>
		/// Fixed buffer size; Render draws whatever sits in the first m_currentindex slots, so
		/// callers must flush with Render before this many vertices are queued.
		/// </summary>
		private const int MaxVertices = 300;	// This ensures that we never have to set a vertex region....

		private Microsoft.DirectX.Direct3D.Device		m_device = null;
		private Microsoft.DirectX.Direct3D.VertexBuffer m_buffer = null;
	

		private Microsoft.DirectX.Direct3D.StateBlock	m_spritestate = null;
		private Microsoft.DirectX.Direct3D.StateBlock	m_savedstate = null;

	
		private int m_currentindex=0;
		private int m_ntriangles = 0;

		private Microsoft.DirectX.Direct3D.Texture		m_texture =		null;		// If null, do not render anything; we don't track this



		private Microsoft.DirectX.Direct3D.CustomVertex.TransformedColoredTextured[] m_vertexes = 
			new Microsoft.DirectX.Direct3D.CustomVertex.TransformedColoredTextured[MaxVertices];


		public SpriteEngine()
		{
		}

		public void SetTexture(Texture texture)
		{
			m_texture = texture;
		}

		/// <summary>
		/// Records the sprite render state once into m_spritestate and makes m_savedstate a
		/// full state block, so Render can snapshot the caller's state, switch to sprite state
		/// and put the caller's state back.
		/// </summary>
		private void InitState()
		{
			m_savedstate = new Microsoft.DirectX.Direct3D.StateBlock(m_device,Microsoft.DirectX.Direct3D.StateBlockType.All);
			// Everything set between BeginStateBlock and EndStateBlock is recorded into the block,
			// not kept as device state.
			m_device.BeginStateBlock();

			m_device.VertexFormat = Microsoft.DirectX.Direct3D.CustomVertex.TransformedColoredTextured.Format;

			m_device.PixelShader = null;

			// Overridden by the CounterClockwise cull set further down; the later value is the one
			// the block records.
			m_device.RenderState.CullMode = Microsoft.DirectX.Direct3D.Cull.Clockwise; 
			
			// The stream source points at the current m_buffer, so the state block must be rebuilt
			// whenever the buffer is recreated, as RestoreDeviceObjs does.
			m_device.SetStreamSource(0,m_buffer,0);

			// Sprites are screen-space overlays, so depth testing is off and draw order alone
			// decides what covers what.
			m_device.RenderState.ZBufferEnable = false;
			m_device.RenderState.AlphaBlendEnable = true;
			m_device.RenderState.SourceBlend = Microsoft.DirectX.Direct3D.Blend.SourceAlpha;
			m_device.RenderState.DestinationBlend = Microsoft.DirectX.Direct3D.Blend.InvSourceAlpha;
			
			m_device.RenderState.AlphaTestEnable = false;
			// Reference and compare take effect only if alpha testing is turned on again; with
			// AlphaTestEnable false they do nothing.
			m_device.RenderState.ReferenceAlpha = 0x08;
			m_device.RenderState.AlphaFunction = Microsoft.DirectX.Direct3D.Compare.GreaterEqual;
				
			m_device.RenderState.FillMode = Microsoft.DirectX.Direct3D.FillMode.Solid;
			m_device.RenderState.CullMode = Microsoft.DirectX.Direct3D.Cull.CounterClockwise;

			m_device.RenderState.StencilEnable = false;
			m_device.RenderState.Clipping = true;

			m_device.ClipPlanes.DisableAll();
			m_device.RenderState.VertexBlend = Microsoft.DirectX.Direct3D.VertexBlend.Disable;	// Not using any of this, shut everything off!
			m_device.RenderState.IndexedVertexBlendEnable = false;						
			
			m_device.RenderState.FogEnable = false;
			m_device.RenderState.MultiSampleAntiAlias = true;
			m_device.RenderState.ColorWriteEnable = Microsoft.DirectX.Direct3D.ColorWriteEnable.RedGreenBlueAlpha;
			
			// Modulate multiplies the texel by the vertex diffuse colour, so vertex colour tints
			// each sprite and vertex alpha fades it.
			m_device.TextureState[0].ColorOperation = Microsoft.DirectX.Direct3D.TextureOperation.Modulate;
			m_device.TextureState[0].ColorArgument1 = Microsoft.DirectX.Direct3D.TextureArgument.TextureColor;
			m_device.TextureState[0].ColorArgument2 = Microsoft.DirectX.Direct3D.TextureArgument.Diffuse;

			m_device.TextureState[0].AlphaOperation = Microsoft.DirectX.Direct3D.TextureOperation.Modulate;
			m_device.TextureState[0].AlphaArgument1 = Microsoft.DirectX.Direct3D.TextureArgument.TextureColor;
			m_device.TextureState[0].AlphaArgument2 = Microsoft.DirectX.Direct3D.TextureArgument.Diffuse;

			m_device.TextureState[0].TextureCoordinateIndex = 0;
			m_device.TextureState[0].TextureTransform = 0;		// No texture transformations are performed

			m_device.TextureState[1].ColorOperation = Microsoft.DirectX.Direct3D.TextureOperation.Disable;
			m_device.TextureState[1].AlphaOperation = Microsoft.DirectX.Direct3D.TextureOperation.Disable;
			
			// Texture 1 is not enabled, we don't care about the textures
			m_device.SamplerState[0].MinFilter = Microsoft.DirectX.Direct3D.TextureFilter.Point;
			m_device.SamplerState[0].MagFilter= Microsoft.DirectX.Direct3D.TextureFilter.Point;
			m_device.SamplerState[0].MipFilter= Microsoft.DirectX.Direct3D.TextureFilter.Point;
						
			m_spritestate = m_device.EndStateBlock();

		}

		/// <summary>
		/// Draws every queued triangle with the current texture in one call, then empties the queue
		/// and clears the texture, so each batch needs its own SetTexture.
		/// </summary>
		public void Render()
		{
			Trace.Assert(m_texture!=null);			// Texture must be specified before we render (otherwise set alpha to zero).
			Trace.Assert(m_currentindex>0);			// Don't make calls that don't have triangles...

			// Capture must come before Apply, or the caller's state would be overwritten before it
			// is saved.
			m_savedstate.Capture();
			m_spritestate.Apply();

			m_device.SetTexture(0,m_texture);

			// Discard hands back a fresh buffer region each lock, so the GPU can still read the
			// previous batch while this one is written.
			m_buffer.SetData(m_vertexes,0,LockFlags.Discard);
			m_device.DrawPrimitives(Microsoft.DirectX.Direct3D.PrimitiveType.TriangleList,0,m_ntriangles);
			
			m_ntriangles = 0;
			m_currentindex = 0;

			m_savedstate.Apply();

			m_texture = null;		// Treat every set of triangles as a discrete request
		}


		/// <summary>
		/// Queues the part src of the current texture (in texels) stretched over dest (in the
		/// 1600x1200 virtual space) as two triangles.
		/// </summary>
		public void AddToBuffer(Rectangle src, Rectangle dest)
		{
			AddToBuffer(src,
				new Point(dest.Left, dest.Top), new Point(dest.Right, dest.Top),
				new Point(dest.Left, dest.Bottom), new Point(dest.Right, dest.Bottom));
		}

		/// <summary>
		/// Queues the part src of the current texture (in texels) mapped onto the four corners
		/// upper left, upper right, lower left and lower right (virtual space). A full buffer is
		/// rendered first with the same texture, so a caller can never overflow it.
		/// </summary>
		public void AddToBuffer(Rectangle src, Point upper_left, Point upper_right, Point lower_left, Point lower_right)
		{
			if (m_currentindex + 6 > MaxVertices)
			{
				Texture texture = m_texture;
				Render();
				m_texture = texture;
			}

			float tex_width = 1.0f;
			float tex_height = 1.0f;
			if (m_texture != null)
			{
				SurfaceDescription desc = m_texture.GetLevelDescription(0);
				tex_width = desc.Width;
				tex_height = desc.Height;
			}
			float u1 = src.Left / tex_width;
			float u2 = src.Right / tex_width;
			float v1 = src.Top / tex_height;
			float v2 = src.Bottom / tex_height;

			// Clockwise in screen space, as the sprite state culls counter clockwise triangles.
			AddVertex(upper_left, u1, v1);
			AddVertex(upper_right, u2, v1);
			AddVertex(lower_left, u1, v2);
			AddVertex(upper_right, u2, v1);
			AddVertex(lower_right, u2, v2);
			AddVertex(lower_left, u1, v2);
			m_ntriangles += 2;
		}

		/// <summary>
		/// The half pixel shift lines texel centres up with pixel centres.
		/// </summary>
		private void AddVertex(Point virt, float u, float v)
		{
			m_vertexes[m_currentindex] = new Microsoft.DirectX.Direct3D.CustomVertex.TransformedColoredTextured(
				virt.X * m_xscale + m_xbias - 0.5f,
				virt.Y * m_yscale + m_ybias - 0.5f,
				0.0f, 1.0f, Color.White.ToArgb(), u, v);
			m_currentindex++;
		}

		/// <summary>
		///  screen_space = scale*(virt_space)+bias
		/// </summary>
		public void SetLinearX(float xscale, float xbias)
		{
			m_xscale = xscale;
			m_xbias = xbias;
		}



		/// <summary>
		///  screen_space = scale*(virt_space)+bias
		/// </summary>
		public void SetLinearY(float yscale, float ybias)
		{
			m_yscale = yscale;
			m_ybias = ybias;

		}


		/// <summary>
		/// Must run once with a live device before any Render; it builds the vertex buffer and both
		/// state blocks.
		/// </summary>
		public void Init(Device device)
		{
			m_device = device;
			// Default pool resources are lost on device reset, which is why RestoreDeviceObjs
			// creates the buffer again.
			m_buffer = new Microsoft.DirectX.Direct3D.VertexBuffer(typeof(Microsoft.DirectX.Direct3D.CustomVertex.TransformedColoredTextured),
				MaxVertices, m_device,
				Microsoft.DirectX.Direct3D.Usage.Dynamic | Microsoft.DirectX.Direct3D.Usage.WriteOnly,
				Microsoft.DirectX.Direct3D.VertexFormats.None,
				Microsoft.DirectX.Direct3D.Pool.Default);
			// Dynamic means we can issue the lock hint...(boy, its a pain in the rear to get this right


			// Load in the state and precompile it
			InitState();


		}

		/// <summary>
		/// Rebuilds the buffer and the state blocks, so the sprite state streams from the new buffer.
		/// </summary>
		public void ReInit()
		{
			m_buffer = new Microsoft.DirectX.Direct3D.VertexBuffer(typeof(Microsoft.DirectX.Direct3D.CustomVertex.TransformedColoredTextured),
				MaxVertices, m_device,
				Microsoft.DirectX.Direct3D.Usage.Dynamic | Microsoft.DirectX.Direct3D.Usage.WriteOnly,
				Microsoft.DirectX.Direct3D.VertexFormats.None,
				Microsoft.DirectX.Direct3D.Pool.Default);
			InitState();
		}

		/// <summary>
		/// Should be called to release the object very, very indirectly..
		/// </summary>
		public void Release()
		{
			// Release everything that is part of the peer
			m_buffer.Dispose();
			m_buffer = null;

			// Forces collection so that the disposed buffer's managed wrappers are finalized now
			// rather than later.
			GC.Collect();		// Force a collect!

		}


		public void RestoreDeviceObjs(object sender, EventArgs e)
		{
			m_buffer = new Microsoft.DirectX.Direct3D.VertexBuffer(typeof(Microsoft.DirectX.Direct3D.CustomVertex.TransformedColoredTextured),
				MaxVertices, m_device,
				Microsoft.DirectX.Direct3D.Usage.Dynamic | Microsoft.DirectX.Direct3D.Usage.WriteOnly,
				Microsoft.DirectX.Direct3D.VertexFormats.None,
				Microsoft.DirectX.Direct3D.Pool.Default);
			// Dynamic means we can issue the lock hint...(boy, its a pain in the rear to get this right


			// Load in the state and precompile it
			InitState();

	
		}


		/// <summary>
		/// Width and height get only the scale and no bias, because a size is a difference of two
		/// positions and the bias cancels out.
		/// </summary>
		public System.Drawing.Rectangle Transform(System.Drawing.Rectangle input)
		{
			Rectangle temp = new Rectangle();

			temp.Y = (int)((float)input.Y*m_yscale + m_ybias);
			temp.X = (int)((float)input.X*m_xscale + m_xbias);
			temp.Height = (int)((float)input.Height*m_yscale);
			temp.Width = (int)((float)input.Width*m_xscale);
			return temp;
		}

		public Point Transform(Point virt)
		{
			Point temp = new Point();

			temp.X = (int)((float)virt.X*m_xscale + m_xbias);
			temp.Y = (int)((float)virt.Y*m_yscale + m_ybias);
			return temp;
		}

		/// <summary>
		/// Inverse of Transform; a zero scale would divide by zero, and casting to int truncates
		/// toward zero, so a round trip can be off by one.
		/// </summary>
		public Point ReverseTrainsform(Point screen)
		{
			// Given screen coordinates, get FortiusApp coords
			Point temp = new Point();

			temp.X = (int)(((float)screen.X - m_xbias)/m_xscale);
			temp.Y = (int)(((float)screen.Y - m_ybias)/m_yscale);
			return temp;
		}

		public override string ToString()
		{
			return ("X: scale "+m_xscale.ToString()+" bias " + m_xbias.ToString() + "\n" +
				"Y: scale "+m_yscale.ToString()+" bias " + m_ybias.ToString() + "\n");
		}

		public float m_xscale=1;
		private float m_xbias=0;
		public float m_yscale=1;
		private float m_ybias=0;

		public float get_x_scale()
		{
			return m_xscale;
		}

		public float get_y_scale()
		{
			return m_yscale;
		}
	}
}
