using System.Drawing;
using System.Diagnostics;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace ralsavik.gui
{
	public class ToggleButton : PushButton
	{
		/// <summary>
		/// Each rect is one look of the button; the current option indexes this array and wraps
		/// back to 0.
		/// </summary>
		private System.Drawing.Rectangle[] m_texturerects=null;		// If null, then no rectangle exists
		private int			m_currentoption = 0;

		public ToggleButton()
		{
			// One texture is supported. After loading one, others can be loaded.
		}
		
		// Provide an array of texture img descriptions. Rects correspond to states 1..max.
		public void SetImages(System.Drawing.Rectangle[] ImageList, int maxstates,bool vertical)
		{
			// We should have more args so that vertical makes sense when button is flipped....
			Trace.Assert(ImageList != null && ImageList.Length > 0);
			m_texturerects = ImageList;
		}
	
		public override void handle_mouse_event(int x, int y, Component.MouseState state_p)
		{
			switch(state_p)
			{
				case Component.MouseState.DOWN:
					// Wraps back to the first option after the last; SetImages must run first or
					// the array is null.
					if(++m_currentoption >= m_texturerects.Length)
						m_currentoption = 0;
					break;
				case Component.MouseState.MOVING:
				{
					this.select(true);			// hilight on mouseover
					break;
				}
			}
		}
	
		public int GetSelected()
		{
			return m_currentoption;
		}
	}
}
