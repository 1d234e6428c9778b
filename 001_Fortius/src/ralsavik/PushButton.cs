/*
 * A clickable button sized to its caption, over a texture cut once from the second image bundle
 * and shared by all PushButtons until reinit. Because the texture is shared, draw sets it to this
 * button's state right before drawing. Pressing over the button plays a click and sets DOWN;
 * releasing over it activates it. set_fields_to_max lets buttons in a group take the widest
 * caption width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

namespace ralsavik
{
	namespace gui
	{
		/// <summary>
		/// Summary description for PushButton.
		/// </summary>
		public class PushButton : ralsavik.gui.Button
		{
			public static new void  reinit()
			{
				PushButton.our_multi_texture = null;
			}
			private Rectangle my_captionrect = Rectangle.Empty;
			protected static TextureMultiscale our_multi_texture = null;

			public PushButton(int x, int y)
			{
				if (our_multi_texture == null)
				{
					our_multi_texture = new TextureMultiscale(ref Resources.instance().my_image_bundle2);
					our_multi_texture.add_x_divide(490);
					our_multi_texture.add_x_divide(535);
					our_multi_texture.add_x_divide(834);
					our_multi_texture.add_x_divide(887);
					our_multi_texture.add_y_divide(414);
					our_multi_texture.add_y_divide(501);
				}
				my_multi_place = new PlaceMultiscale(our_multi_texture, x, y);
				my_screen_location = my_multi_place.get_rect();
				set_caption("");
			}
			/// <summary>
			/// Builds no place, so a subclass must create my_multi_place before set_caption or
			/// draw.
			/// </summary>
			protected PushButton()
			{
			}

			public override void set_caption(string caption)
			{
				my_caption = caption;
				// The caption cell is at least 199 wide; a caption 120 wide still gets 199.
				my_caption_width = System.Math.Max((int) my_font.get_text_extend(my_caption).Width, 199);
				my_multi_place.set_width_at(my_caption_width, 1);
				my_caption_height = (int) my_font.get_text_extend(my_caption).Height;
			}

			public override void draw(Microsoft.DirectX.Direct3D.Device device)
			{
				if (my_state == State.INVISIBLE)
					return ;

				Rectangle rect = my_multi_place.get_rect_at(1, 0);
				rect.X = rect.X;
				my_caption_height = (int) my_font.get_text_extend(my_caption).Height;
				// Centres the caption in the cell height less 21 pixels; e.g. a cell of 80 and a
				// caption of 20 move it down 19.
				rect.Y += (rect.Height - 21 - my_caption_height) / 2;            
				
				our_multi_texture.set_state((int) my_state);
				our_multi_texture.draw(device, my_multi_place);

				Color font_color = Color.FromArgb(79, 31, 145);
				if (my_state == State.HIGHLIGHT)
				{
					font_color = Color.FromArgb(255, 255, 255);
				}
				else if (my_state == State.DISABLED)
				{
					font_color = Color.FromArgb(150, 120, 190);
				}
				my_font.draw(my_caption, rect.X, rect.Y, font_color);
			}
			public override void handle_mouse_event(int x, int y, Component.MouseState state_p)
			{
				if (! is_over(x, y))
					return;

				// Events away from the button return early above, so a release elsewhere does not
				// activate it.
				if (state_p == MouseState.DOWN)
				{
					Sounds.play_click();
					my_state = State.DOWN;
				}
				if (state_p == MouseState.UP)
				{
					this.activate(true);
				}

			}

			public override void set_fields_to_max(Button b)
			{
				if (b is PushButton)
				{
					PushButton pb = (PushButton)b;
					// Calling this on each button with every other one gives them all the widest
					// width.
					my_caption_width = System.Math.Max(my_caption_width, pb.my_caption_width);
					my_multi_place.set_width_at(my_caption_width, 1);
				}
			}
		}
	}
}
