/*
 * Lets the user choose web or LAN multiplayer, or go on to edit user info. Each restart switches
 * MultiPlayCore to multiplay with the server off, enables LAN only when it is available, and shows
 * an error dialog for the return code left by the last session. Confirming that dialog resets the
 * code to 0 both in MultiPlayCore and in the saved settings, so it is not shown again. The web
 * path first checks that the database is valid.
 */
using System;
using Microsoft.DirectX.Direct3D;
using ralsavik.gui;

namespace Fortius.screen.multi {
	/// <summary>
	/// Keuzescherm web of LAN
	/// </summary>
	public class ScreenWebLan : UIScreen {
		protected InfoBox my_info;
		protected PushButton my_web_button;
		protected PushButton my_lan_button;
		/// <summary>
		/// Constructor
		/// </summary>
		public ScreenWebLan() {
		}
		#region Screen overrides
		/// <summary>
		/// Initialize
		/// </summary>
		public override bool Init() {
			// If the base Init fails, no buttons are created, and restart would then dereference a
			// null my_lan_button.
			if (!Init(Language.get_text("weblan.naam"))) {
				return false;
			}
			
			if (true) {
				my_web_button = add_push_button(Language.get_text("weblan.knop.0"));
				my_web_button.on_activate += new Component.ButtonActivate(on_webracing);
			}
			
			if (true) {
				my_lan_button = add_push_button(Language.get_text("weblan.knop.1"));
				my_lan_button.on_activate += new Component.ButtonActivate(on_lan);
			}
						
			if (true) {
				PushButton button = add_push_button(Language.get_text("weblan.knop.2"));
				button.on_activate += new Component.ButtonActivate(on_change_info);
			}
			
			if (true) {
				PushButton button = add_push_button(Language.get_text("weblan.knop.3"));
				button.on_activate += new Component.ButtonActivate(on_close);
			}
	
			my_info = new InfoBox(70, 100, 160, 800, 350, false);
				my_info.set_text("\n"
				+ Language.get_text("weblan.info.0") + "\n\n"
				+ Language.get_text("weblan.info.1"));
			add_control(my_info);
			my_is_init = true;
			return true;
		}
		/// <summary>
		/// Restart
		/// </summary>
		public override void restart() {
			base.restart();
			System.Diagnostics.Trace.Unindent();
			System.Diagnostics.Trace.WriteLine("ScreenWebLan:");
			System.Diagnostics.Trace.Indent();
			// These are set on every restart, so returning here from any multiplayer screen puts
			// the mode back to multiplay with no server.
			MultiPlayCore.instance().set_multiplay(true);
			MultiPlayCore.instance().set_server_on(false);
			if (MultiPlayCore.instance().is_lan_available()) {
				my_lan_button.enable(true);
			}
			else {
				my_lan_button.enable(false);
			}
			// Codes not listed below, like 0, show no dialog.
			int ret = MultiPlayCore.instance().get_return_code();
			System.Diagnostics.Trace.WriteLine("Return code = " + ret);
			string[] split;
			string text;
			switch (ret) {
				case 0:	// Ignore, this is singleplay has been finished
					break;
				case 1:
					System.Diagnostics.Trace.WriteLine(Language.get_text("weblan.info.2"));
					open_error_dialog(Language.get_text("weblan.info.2"));
					break;
				case 2:
					System.Diagnostics.Trace.WriteLine(Language.get_text("weblan.info.3"));
					open_error_dialog(Language.get_text("weblan.info.3"));
					break;
				case 101:
					System.Diagnostics.Trace.WriteLine(Language.get_text("weblan.info.6"));
					open_error_dialog(Language.get_text("weblan.info.6"));
					break;
				case 102:
					System.Diagnostics.Trace.WriteLine(Language.get_text("weblan.info.7"));
					open_error_dialog(Language.get_text("weblan.info.7"));
					break;
				case 103:	// Could not connect to server (overload) or timeout
					// The text must contain at least two ':' characters; with fewer, split[1] or
					// split[2] is out of range.
					split = Language.get_text("weblan.info.8").Split(':');
					System.Diagnostics.Trace.WriteLine("insert at " + split[0].IndexOf('.'));
					// Puts a line break after the first '.' of the first part; for "A. B" this
					// gives "A.\n B". With no '.', IndexOf gives -1, so the break goes at the very
					// start.
					split[0] = split[0].Insert(split[0].IndexOf('.')+1, "\n");
					// The IP goes in after the first colon and the port after the second.
					text = split[0] + ": " + MultiPlayCore.instance().get_IP()   + split[1]
							+ ": " + MultiPlayCore.instance().get_port() + split[2];
					System.Diagnostics.Trace.WriteLine(text);
					open_error_dialog(text);
					break;
			}
		}
		#endregion //Screen overrides

		#region Events
		/// <summary>
		/// Web button is pressed
		/// </summary>
		protected void on_webracing() {
			// Web racing stays unavailable while the database check fails; the user only sees the
			// two-part error.
			if (!MultiPlayCore.instance().IsDatabaseValid()) {
				open_error_dialog(Language.get_text("weblan.info.4")+"\n" +
					Language.get_text("weblan.info.5"));
			}
			else {
				// The web flag is set before switching screens, so the next screen already sees
				// web mode.
				MultiPlayCore.instance().set_web(true);
				MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_once_screen);
			}
		}
		/// <summary>
		/// Go to LAN screen
		/// </summary>
		protected void on_lan() {
			// LAN skips the first-connection screen and goes straight to the apps screen.
			MultiPlayCore.instance().set_web(false);
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_apps_screen);
		}
		/// <summary>
		/// Go to change user info screen
		/// </summary>
		protected void on_change_info() {
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_register_screen);
		}


		/// <summary>
		/// Screen sluiten, back to main screen
		/// </summary>
		protected override void on_close() {
			if (my_dialog != null) {
				my_dialog = null;
			}
			// Always goes to the main screen and does not call base.on_close.
			MenuApp.instance().set_screen(MenuApp.instance().my_screenmanager.my_main_screen);
		}
		/// <summary>
		/// Error dialog was right and finished
		/// </summary>
		protected override void on_error_dialog_ok() {
			base.on_error_dialog_ok();
			// Both the in-memory code and the saved "ReturnCode" are reset; otherwise the next
			// restart or next run would show the same error again.
			MultiPlayCore.instance().set_return_code(0);
			MultiPlaySettings.instance().Save ("ReturnCode", 0);
		}
		#endregion //Events
	}
}
