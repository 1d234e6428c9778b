// Stand-in for Managed DirectX (Microsoft.DirectX.Direct3D.Font and Sprite), for building and running
// under Mono. Sprites draw nothing; the text calls of Font draw the string into the Device's back buffer
// through System.Drawing (Device.Present shows it on the render window), so a screenshot shows the texts.
using System;
using System.Drawing;
using System.Drawing.Text;

namespace Microsoft.DirectX.Direct3D
{
	[Flags]
	public enum DrawTextFormat { None = 0 }

	public struct FontDescription
	{
		/// <summary>Negative: the character (em) height in pixels; positive: the cell height.</summary>
		public int Height;
		public string FaceName;
	}

	/// <summary>Draws nothing (the code passes no sprite to the text calls).</summary>
	public class Sprite
	{
	}

	public class Font : IDisposable
	{
		private readonly Device device;
		private readonly FontDescription description;
		private System.Drawing.Font font;

		public Font(Device device, FontDescription description)
		{
			this.device = device;
			this.description = description;
			FontStyle style = FontStyle.Regular;
			string face = string.IsNullOrEmpty(description.FaceName) ? FontFamily.GenericSansSerif.Name : description.FaceName;
			font = new System.Drawing.Font(face, Math.Max(1, Math.Abs(description.Height)), style, GraphicsUnit.Pixel);
			if (description.Height > 0)
			{
				// A positive height is the cell (line) height: shrink the em size to fit it.
				float lineHeight = font.GetHeight(96f);
				if (lineHeight > description.Height)
				{
					System.Drawing.Font cell = new System.Drawing.Font(face, Math.Max(1f, font.Size * description.Height / lineHeight), style, GraphicsUnit.Pixel);
					font.Dispose();
					font = cell;
				}
			}
		}

		public Device Device { get { return device; } }

		public FontDescription Description { get { return description; } }

		/// <summary>Draws the text into the back buffer with its upper left corner at (x, y); returns its height.</summary>
		public int DrawText(Sprite sprite, string text, int x, int y, Color color)
		{
			if (string.IsNullOrEmpty(text) || font == null)
				return 0;
			lock (device)
			{
				Bitmap buffer = device.GetBackBuffer();
				if (buffer == null)
					return 0;
				using (Graphics g = Graphics.FromImage(buffer))
				using (StringFormat format = MakeFormat())
				using (SolidBrush brush = new SolidBrush(color))
				{
					g.TextRenderingHint = TextRenderingHint.AntiAlias;
					g.DrawString(text, font, brush, x, y, format);
					return (int)Math.Ceiling(g.MeasureString(text, font, int.MaxValue, format).Height);
				}
			}
		}

		/// <summary>The size the text takes, at 0,0.</summary>
		public Rectangle MeasureString(Sprite sprite, string text, DrawTextFormat format, Color color)
		{
			if (string.IsNullOrEmpty(text) || font == null)
				return Rectangle.Empty;
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (StringFormat stringFormat = MakeFormat())
			{
				g.TextRenderingHint = TextRenderingHint.AntiAlias;
				SizeF size = g.MeasureString(text, font, int.MaxValue, stringFormat);
				return new Rectangle(0, 0, (int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
			}
		}

		public void Dispose()
		{
			if (font != null)
				font.Dispose();
			font = null;
		}

		private static StringFormat MakeFormat()
		{
			StringFormat format = new StringFormat(StringFormat.GenericTypographic);
			format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
			return format;
		}
	}
}
