/*
 * Menu screen where the user chooses between joining and starting a multiplayer session. `Init`
 * builds the join, start and back buttons and an info box, and loads a default picture. `restart`
 * sets the title according to whether `MultiPlayCore` is in web mode, and reloads the picture for
 * the current game mode. `draw` paints the picture at its own size between the background and the
 * controls. Join and start switch to other screens through the screen manager.
 */
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using ralsavik.gui;
using Fortius.core.common;
using Fortius.core;
namespace Fortius.screen.multi {
	/// <summary>
	/// Multiplayer aanbod
	/// </summary>
	public class ScreenJoinStart : UIScreen {

		protected PushButton my_back_button;
		protected PushButton my_join_button;
		protected PushButton my_start_button;
		protected InfoBox my_info;
		protected Dialog proceeding_dialog;

		/// <summary>
		/// Replaced on each `restart` according to the game mode; `draw` reads its size from mip
		/// level 0.
		/// </summary>
		protected Texture my_texture;
		/// <summary>
		/// Recomputed on every `draw` from the texture size, so it always fits the current picture.
		/// </summary>
		protected Rectangle my_rect;


		/// <summary>
		/// Initialize
		/// </summary>
		/// <returns>succes</returns>
		public override bool Init() {
			if (!Init(Language.get_text("joinstart.naam"))) {
				return false;
			}
			my_join_button = add_push_button(Language.get_text("joinstart.knop.0"));
			my_join_button.on_activate += new ralsavik.gui.Component.ButtonActivate(on_join);

			my_start_button = add_push_button(Language.get_text("joinstart.knop.1"));
			my_start_button.on_activate += new ralsavik.gui.Component.ButtonActivate(on_start);

			my_back_button = add_push_button(Language.get_text("joinstart.knop.2"));
			my_back_button.on_activate += new ralsavik.gui.Component.ButtonActivate(on_close);

			// Starts with both the join and the start explanation in one text.
			my_info = new InfoBox(50, 500, 160, 515, 350, false);
			my_info.set_text("\n" + Language.get_text("joinstart.info.2") + "\n\n"
				+ Language.get_text("joinstart.info.3"));
			add_control(my_info);

			Device device = MenuApp.GetDevice();

			// Loaded here so `draw` has a texture even if `restart` meets a game mode it does not
			// handle; this is the same file as the VR case.
			my_texture = TextureLoader.FromFile(device
				, "fortius\\gfx\\screens_VR.png"
				, 0, 0, 0, 0
				, Format.Unknown
				, Pool.Managed
				, Filter.None
				, Filter.Box
				, 0);

			my_is_init = true;


			return true;
		}

		/// <summary>
		/// Restart
		/// </summary>
		public override void restart() {
			base.restart();
			// Unindent then Indent puts this header back at the outer trace level and indents the
			// lines that follow it.
			System.Diagnostics.Trace.Unindent();
			System.Diagnostics.Trace.WriteLine("ScreenJoinStart:");
			System.Diagnostics.Trace.Indent();

			if (MultiPlayCore.instance().is_web()) {
				set_screen_name(Language.get_text("joinstart.info.0"));
			} else {
				set_screen_name(Language.get_text("joinstart.info.1"));
			}

			Device device = MenuApp.GetDevice();
			// For any mode other than VR, RLV and CL, the previous texture is kept.
			switch (MultiPlayCore.instance().get_game_mode())
			{
				case MultiPlayCore.GAME_MODE.VR:
					my_texture = TextureLoader.FromFile(device
						, "fortius\\gfx\\screens_VR.png"
						, 0, 0, 0, 0
						, Format.Unknown
						, Pool.Managed
						, Filter.None
						, Filter.Box
						, 0);
					break;
				case MultiPlayCore.GAME_MODE.RLV:
					my_texture = TextureLoader.FromFile(device
						, "fortius\\gfx\\screens_RLV.png"
						, 0, 0, 0, 0
						, Format.Unknown
						, Pool.Managed
						, Filter.None
						, Filter.Box
						, 0);
					break;
				case MultiPlayCore.GAME_MODE.CL:
					my_texture = TextureLoader.FromFile(device
						, "fortius\\gfx\\screens_CL.png"
						, 0, 0, 0, 0
						, Format.Unknown
						, Pool.Managed
						, Filter.None
						, Filter.Box
						, 0);
					break;
			}
		}


		/// <summary>
		///  Draw
		/// </summary>
		/// <param name="device"></param>
		public override void draw(Device device) {
			draw_background();
			draw_name();
			App.SEngine.SetTexture(my_texture);
			// The source is the whole texture, and the destination is the same size moved to
			// (50,100): a 400×300 image covers x 50–450 and y 100–400.
			my_rect = new Rectangle(0, 0, my_texture.GetLevelDescription(0).Width, my_texture.GetLevelDescription(0).Height);
			Rectangle rectangle2 = my_rect;
			rectangle2.X = 50;
			rectangle2.Y = 100;
			App.SEngine.AddToBuffer(my_rect, rectangle2);
			// Rendered before `draw_controls`, so the buttons and info box appear over the
			// picture.
			App.SEngine.Render();
			draw_controls(device);
		}


		/// <summary>
		/// Join
		/// </summary>
		protected void on_join() {
			// Start new multi-player
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_joinserver_screen);
		}

		/// <summary>
		/// Join info
		/// </summary>
		protected void on_join_info() {
			// Replaces the combined text from `Init` with only the join paragraph.
			my_info.set_text(Language.get_text("joinstart.info.2"));
		}
		

		/// <summary>
		/// Start
		/// </summary>
		protected void on_start() {
			// Start server
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_startserver_screen);
		}

		/// <summary>
		/// Start info
		/// </summary>
		protected void on_start_info() {
			// Replaces the text with only the start paragraph.
			my_info.set_text(Language.get_text("joinstart.info.3"));
		}
		

		/// <summary>
		/// Close info
		/// </summary>
		protected void on_close_info() {
			my_info.set_text("");
		}


		/// <summary>
		/// Close
		/// </summary>
		protected override void on_close() {
			base.on_close();
			// Logged after the base close has run.
			System.Diagnostics.Trace.WriteLine( "------------------try to be back"  );
		}

	}
}
