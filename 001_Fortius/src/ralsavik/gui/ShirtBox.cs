using System;
using System.Collections;
using System.Drawing;
using Microsoft.DirectX.Direct3D;
using static Fortius.App;


namespace ralsavik.gui {
	/// <summary>
	/// Shows the selected shirt and the shirts of the opponents
	/// </summary>
	public class ShirtBox : Component {
		protected PlaceMultiscale my_multi_place;
		/// <summary>
		/// Static, so reinit and the loaded shirts are shared by every ShirtBox.
		/// </summary>
		protected static ArrayList my_shirts;
		protected static Texture[] my_opponent_shirts;
		public static ArrayList my_shirt_names;
		protected int my_selected_shirt;
		protected int my_opponents_number;
		/// <summary>
		/// Reinit all textures en shirts
		/// </summary>
		public static void reinit() {
			our_multi_texture = null;
			my_shirts = null;
		}
		/// <summary>
		/// A frame at x, y of the given size. The shirts are the files in fortius\shirts, named
		/// after the file without extension and sorted by name; up to 64 opponents wear them in
		/// turn. It only shows shirts, so it never takes the focus.
		/// </summary>
		public ShirtBox(int x, int y, int width, int height) {
			if (our_multi_texture == null) {
				our_multi_texture = TextureMultiscale.frame();
			}
			if (my_shirts == null) {
				string[] files = System.IO.Directory.GetFiles("fortius\\shirts", "*.dds");
				Array.Sort(files);
				my_shirts = new ArrayList();
				my_shirt_names = new ArrayList();
				foreach (string file in files) {
					my_shirts.Add(TextureLoader.FromFile(Fortius.MenuApp.GetDevice(), file, 0, 0, 0, Usage.None, Format.Unknown, Pool.Managed, Filter.None, Filter.Box, 0));
					my_shirt_names.Add(System.IO.Path.GetFileNameWithoutExtension(file));
				}
				my_opponent_shirts = new Texture[64];
				for (int i = 0; i < my_opponent_shirts.Length; i++) {
					my_opponent_shirts[i] = (Texture)my_shirts[i % my_shirts.Count];
				}
			}
			my_multi_place = new PlaceMultiscale(our_multi_texture, x, y);
			my_multi_place.set_width_at(width - our_multi_texture.get_width() + our_multi_texture.get_rect_at(1, 0).Width, 1);
			my_multi_place.set_height_at(height - our_multi_texture.get_height() + our_multi_texture.get_rect_at(0, 1).Height, 1);
			my_screen_location = my_multi_place.get_rect();
			set_selectable(false);
		}

		#region Overrides

		/// <summary>
		/// Tekent deze knop.
		/// </summary>
		/// <param name="device">De device waarmee getekend moet worden.</param>
		public override void draw(Microsoft.DirectX.Direct3D.Device device) {
			our_multi_texture.draw(device, my_multi_place);
			Rectangle my_shirt_place = my_multi_place.get_rect_at(1, 1);
			// 1.0416666666666667 is 500/480, the shirt source size. A narrower cell keeps the
			// aspect by lowering the height. Example: 250x300 becomes 250x240.
			if ((double)my_shirt_place.Width / (double)my_shirt_place.Height < 1.0416666666666667) {
				my_shirt_place.Height = (int)(my_shirt_place.Width * 480.0 / 500.0);
			}
			int shift = 0;
			// With no opponents the shirt is centred. Otherwise spare height is split into steps.
			// Example: cell 300, shirt 240, 3 opponents gives shift 20.
			if (my_opponents_number == 0) {
				my_shirt_place.Y += (my_multi_place.get_rect_at(1, 1).Height - my_shirt_place.Height) / 2;
			}
			else {
				shift = (my_multi_place.get_rect_at(1, 1).Height - my_shirt_place.Height) / my_opponents_number;
			}
			// Opponents are drawn from last to first and i = -1 last, so the selected shirt is on
			// top at the lowest offset.
			for (int i = my_opponents_number - 1; i >= -1; i--) {
				if (i < 0) {
					// my_selected_shirt must be a valid index into my_shirts.
					Fortius.App.SEngine.SetTexture((Texture)my_shirts[my_selected_shirt]);
				}
				else {
					// my_opponent_shirts needs at least my_opponents_number entries.
					Fortius.App.SEngine.SetTexture(my_opponent_shirts[i]);
				}
				Fortius.App.SEngine.AddToBuffer(new Rectangle(0, 0, 500, 480), my_shirt_place);
				Fortius.App.SEngine.Render();
				my_shirt_place.Y += shift;
			}
		}
		
		/// <summary>
		/// Select shirt
		/// </summary>
		/// <param name="shirt"></param>
		public void select_shirt(string shirt) {
			select_shirt(get_index_of_shirt(shirt));
		}
		/// <summary>
		/// Select shirt
		/// </summary>
		/// <param name="i"></param>
		public void select_shirt(int i) {
			my_selected_shirt = i;
		}
		/// <summary>
		/// Index of shirt
		/// </summary>
		/// <param name="shirt"></param>
		/// <returns></returns>
		public static int get_index_of_shirt(string shirt) {
			int ret = 0;
			// An unknown name returns 0, selecting the first shirt. With duplicate names the first
			// match wins. my_shirt_names must be loaded.
			foreach (string shname in my_shirt_names) {
				if (shname == shirt) {
					return ret;
				}
				ret++;
			}
			return 0;
		}
		public void set_opponents(int i) {
			my_opponents_number = i;
		}
		#endregion //Overrides

		protected static TextureMultiscale our_multi_texture = null;
	}
}
