/*
 * Shows the first-web-connection screen: a text box with the user's name and a value from the
 * local user record filled in, plus next, purchase and close buttons. Init builds the controls
 * once. Each restart calls set_time_text, which picks the text and enables or disables next from
 * the first-connection flag and the license state kept by MultiPlayCore. Next and close both clear
 * that flag before leaving. Purchase opens a web page whose query string carries the stored user
 * fields, each escaped first.
 */
using System;
using Microsoft.DirectX.Direct3D;
using ralsavik.gui;

namespace Fortius.screen.multi {
	/// <summary>
	/// Scherm voor de eerste webverbinding
	/// </summary>
	public class ScreenWebConnectOnce : UIScreen {
		protected InfoBox my_info;
		protected PushButton my_next_button;
		protected PushButton my_purchase_button;
		protected ChatBoard my_chat_board;
		/// <summary>
		/// Constructor
		/// </summary>
		public ScreenWebConnectOnce() {
		}
		#region Screen overrides
		/// <summary>
		/// Initialize
		/// </summary>
		public override bool Init() {
			// The base Init sets the screen title; if it fails, nothing here is built and false is
			// returned.
			if (!Init(Language.get_text("webonce.naam"))) {
				return false;
			}
			
			if (true) {
				// set_time_text uses this field to enable or disable the button, so it must exist
				// before the first restart.
				my_next_button = add_push_button(Language.get_text("webonce.knop.0"));
				my_next_button.on_activate += new Component.ButtonActivate(on_next);
			}
			
			if (true) {
				my_purchase_button = add_push_button(Language.get_text("webonce.knop.2"));
				my_purchase_button.on_activate += new Component.ButtonActivate(on_purchase);
			}
			
			if (true) {
				PushButton button = add_push_button(Language.get_text("webonce.knop.1"));
				button.on_activate += new Component.ButtonActivate(on_close);
			}
						
			my_info = new InfoBox(70, 100, 160, 700, 300, false);
			// This text has no user data filled in yet; set_time_text replaces it on every
			// restart.
			my_info.set_text(Language.get_text("webonce.info.0") + "\n\n"
					+ Language.get_text("webonce.info.1"));
			add_control(my_info);
			my_is_init = true;
			return true;
		}
		/// <summary>
		/// Restart
		/// </summary>
		public override void restart() {
			base.restart();
			// Unindenting the previous screen's level and then indenting again puts this screen's
			// trace lines under its own name.
			System.Diagnostics.Trace.Unindent();
			System.Diagnostics.Trace.WriteLine("ScreenConnectOnce:");
			System.Diagnostics.Trace.Indent();
			// Depends on my_next_button and my_info, which only Init creates, so Init has to run
			// before restart.
			set_time_text();
		}
		#endregion //Screen overrides

		#region Events
		/// <summary>
		/// Op scherm wisselen
		/// </summary>
		protected void on_next() {
			// Clearing the flag makes later restarts take the license branch of set_time_text
			// instead of the first-connection text.
			MultiPlayCore.instance().set_first(false);
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_apps_screen);
		}
		/// <summary>
		/// Close against assumption that remains first connection
		/// </summary>
		protected override void on_close() {
			// The flag is cleared even when the user leaves without pressing next.
			MultiPlayCore.instance().set_first(false);
			base.on_close();
		}
		#endregion //Events
		/// <summary>
		/// Set time text
		/// </summary>
		protected void set_time_text() {
			// Both fields are cast with (string); a null entry gives null, and String.Replace with
			// a null new value removes the placeholder instead of throwing.
			string recom = (string)MultiPlayCore.instance().local_user_working[(int)MultiPlayCore.USER_INDEX.RECOMEMDATIONS];
			string voornn = (string)MultiPlayCore.instance().local_user_working[(int)MultiPlayCore.USER_INDEX.VOORN];

			// There are three outcomes: first connection (next on, info.1), later with a valid
			// license (next on, info.3), or later without one (next off, info.4). Each fills in
			// the same two placeholders.
			if (MultiPlayCore.instance().is_first()) {
				my_next_button.enable(true);
				string text = Language.get_text("webonce.info.0") + "\n\n"
						+ Language.get_text("webonce.info.1");
				text = text.Replace("Daan", voornn);
				text = text.Replace("xx/xx/xxxx", recom);
				my_info.set_text(text);
			}
			else {
				if (MultiPlayCore.instance().IsLicenseValid()) {
					my_next_button.enable(true);
					string text = Language.get_text("webonce.info.0") + "\n\n"
						+ Language.get_text("webonce.info.3");
					text = text.Replace("Daan", voornn);
					text = text.Replace("xx/xx/xxxx", recom);
					my_info.set_text(text);
				}
				else {
					// With no valid license, the user can only purchase or close.
					my_next_button.enable(false);
					string text = Language.get_text("webonce.info.0") + "\n\n"
						+ Language.get_text("webonce.info.4");
					text = text.Replace("Daan", voornn);
					text = text.Replace("xx/xx/xxxx", recom);
					my_info.set_text(text);
				}
			}
		}
		/// <summary>
		/// Online purchase button
		/// </summary>
		protected void on_purchase() {
			// The URL goes to the desktop's opener (the default browser). Every user field is
			// escaped before being joined into the query.
			ScreenInfo.open("http://www.vendor.example/multiplayer/index.php?"
				+ "firstname=" + url_value(MultiPlayCore.instance().local_user_working[(int)MultiPlayCore.USER_INDEX.VOORN]) + "&"
				+ "insertion=" + url_value(MultiPlayCore.instance().local_user_working[(int)MultiPlayCore.USER_INDEX.TUSSENV]) + "&"
				+ "lastname=" + url_value(MultiPlayCore.instance().local_user_working[(int)MultiPlayCore.USER_INDEX.ACHTERN]) + "&"
				+ "dataofbirth=" + url_value(MultiPlayCore.instance().local_user_working[(int)MultiPlayCore.USER_INDEX.BIRTHDAY]) + "&"
				+ "email=" + url_value(MultiPlayCore.instance().local_user_working[(int)MultiPlayCore.USER_INDEX.EMAIL]) + "&"
				+ "postalcode=" + url_value(MultiPlayCore.instance().local_user_working[(int)MultiPlayCore.USER_INDEX.ZIP]) + "&"
				+ "postaladdress=" + url_value(MultiPlayCore.instance().local_user_working[(int)MultiPlayCore.USER_INDEX.ADDRESS]) + "&"
				+ "city=" + url_value(MultiPlayCore.instance().local_user_working[(int)MultiPlayCore.USER_INDEX.CITY]) + "&"
				+ "stateregion=" + url_value(MultiPlayCore.instance().local_user_working[(int)MultiPlayCore.USER_INDEX.PROVINCE]) + "&"
				+ "country=" + url_value(MultiPlayCore.instance().local_user_working[(int)MultiPlayCore.USER_INDEX.COUNTRY]) + "&"
				+ "serialnumber=" + url_value(MultiPlayCore.instance().local_user_working[(int)MultiPlayCore.USER_INDEX.SERIES_NUMBER]) + "&"
				+ "gender=" + url_value(MultiPlayCore.instance().local_user_working[(int)MultiPlayCore.USER_INDEX.GENDER]) + "&"
				+ "phone=" + url_value(MultiPlayCore.instance().local_user_working[(int)MultiPlayCore.USER_INDEX.PHONE]));
		}
		/// <summary>
		/// Escape a value for use in a URL query
		/// </summary>
		protected static string url_value(object value) {
			// Convert.ToString turns a null field into an empty string. EscapeDataString
			// percent-encodes reserved characters, so "van der" becomes "van%20der" and an '&'
			// becomes "%26", which keeps a value from splitting the query.
			return Uri.EscapeDataString(Convert.ToString(value));
		}
	}
}
