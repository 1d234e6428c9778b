/*
 * Draws a horizontal slider: the back rectangle fills the control, and the front rectangle is
 * moved along it by a position between 0 and 1. A mouse-down sets that position from where the
 * click falls across the control's window rectangle.
 */
using System;
using System.Drawing;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.AudioVideoPlayback;
using static Fortius.App;

namespace ralsavik.gui
{
	public class Slider : Component
	{
		private Rectangle m_textureback;
		private Rectangle m_texturefront;

		private float m_startpos=0;
		private float m_endpos=1;
		private float m_position=0;
		private int m_sliderbias = 0;

		public Slider ()
		{
		}

		public void SetTextureInfo(Rectangle TextureBack, Rectangle TextureFront)
		{
			m_textureback = TextureBack;
			m_texturefront = TextureFront;
		}

		public void SetSliderInfo(float min, float max, int sliderbias)
		{
			m_startpos = min;
			m_endpos = max;
			m_sliderbias = sliderbias;
		}

		public override void draw(Device device)
		{
			Fortius.App.SEngine.AddToBuffer(m_textureback, my_screen_location);

			Rectangle slider = m_texturefront;

			float sfx, sfy;
			GetScaleFact(out sfx, out sfy);
			// The shift is in back-texture pixels, then scaled to the screen. With a back width of
			// 200, a screen width of 400 (sfx 2), position 0.5 and bias 10, the shift is 90, so
			// the knob's X is location X plus 180.
			float shift = (m_textureback.Width * m_position) - m_sliderbias;
			slider.X = my_screen_location.X + (int)(shift * sfx);
			slider.Y = my_screen_location.Y;
			slider.Width = (int)(slider.Width * sfx);
			slider.Height = (int)(slider.Height * sfy);
			Fortius.App.SEngine.AddToBuffer(m_texturefront, slider);
		}

		private void GetScaleFact(out float scalex, out float scaley)
		{
			scalex = (float)my_screen_location.Width / (float)m_textureback.Width;
			scaley = (float)my_screen_location.Height / (float)m_textureback.Height;
		}

		public override void handle_mouse_event(int x, int y, MouseState state_p)
		{
			switch(state_p)
			{
				case MouseState.DOWN:
					UpdateSlider(x, y);
					break;
			}
		}

		private void UpdateSlider(int x, int y)
		{
			Rectangle windowloc= Fortius.App.SEngine.Transform(my_screen_location);
			float sfx, sfy;

			GetScaleFact(out sfx, out sfy);
			// The window rectangle is used, so a click at its left edge gives 0 and one at its
			// right edge gives 1.
			m_position = ((float)(x - windowloc.X)) / (float)windowloc.Width;
		}

		public override string ToString()
		{
			return String.Format("{0}", m_position);
		}
	}
}
