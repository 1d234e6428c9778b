/*
 * Lets the user set catalyst and video options. Each restart copies the values from CoreSettings
 * into selector buttons, and on close they go back into CoreSettings and then the registry. Init
 * builds the buttons once and hooks each one's highlight event to a handler that fills the shared
 * InfoBox with help text and an icon. The static my_is_catalyst flag, read in restart, decides
 * which of my_video, my_video_sound and my_traininginfo_per are shown; the last two share one
 * screen position. Activating the heartbeat button opens a dialog whose min and max values keep
 * each other apart and whose OK writes the limits to CoreSettings at once.
 */
using ralsavik.gui;
using Microsoft.DirectX.Direct3D;

namespace Fortius.screen.catalyst
{
	/// Catalyst and video settings screen for training programs
	public class ScreenCatnVidSettings : UIScreen
	{
		// UI components

		protected InfoBox my_info;
		/// <summary>
		/// Shown only when my_is_catalyst is false; its selected index is stored in
		/// my_catalyst_video.
		/// </summary>
		protected SelectButton my_video;
		/// <summary>
		/// Shown only when my_is_catalyst is true, in the same position as my_video_sound.
		/// </summary>
		protected SelectButton my_traininginfo_per;
		protected SelectButton my_traininginfo;
		protected SelectButton my_screen;
		protected SelectButton my_sound;
		/// <summary>
		/// Moved onto my_traininginfo_per's position in Init and shown only outside catalyst mode,
		/// so the two never appear together.
		/// </summary>
		protected SelectButton my_video_sound;
		/// <summary>
		/// Index 0..3 stands for 5, 10, 15 or 20 seconds; restart and on_close convert between
		/// index and seconds.
		/// </summary>
		protected SelectButton my_countdown;
		/// <summary>
		/// Its value is copied into my_dialog_heartbeat when the heartbeat dialog opens and copied
		/// back by the dialog's OK handler.
		/// </summary>
		protected SelectButton my_heartbeat;
		/// <summary>
		/// The dialog controls are rebuilt every time on_heartbeat_dialog runs and are read by
		/// on_heartbeat_dialog_ok.
		/// </summary>
		protected SelectButton my_dialog_heartbeat;
		/// <summary>
		/// Bounded to 30..230 and held below my_dialog_max by on_heartbeat_dialog_min.
		/// </summary>
		protected ValueButton my_dialog_min;
		protected ValueButton my_dialog_max;

		// Whether the user in using a Catalyst or not
		public static bool my_is_catalyst = false;

		/// Constructor
		public ScreenCatnVidSettings ()
			:base()
		{
		}

		/// Initialise screen
		public override bool Init ()
		{
			// The base Init sets up the screen with its title text; if it fails, none of the
			// buttons below are built and false is returned.
			if (!Init(Language.get_text("catalystenvideoinstellingen.naam")))
				return false;

			// Added first, so it comes first in add order; the buttons below follow in the order
			// add_button is called.
			my_video_sound = new SelectButton (0, 0, Language.get_text("catalystenvideoinstellingen.knop.7"));
			my_video_sound.add_value(Language.get_text("catalystenvideoinstellingen.knop.4.select.0")); // yes
			my_video_sound.add_value (Language.get_text ("catalystenvideoinstellingen.knop.4.select.1")); // no
			add_button (my_video_sound);
			// Highlighting a button only changes the InfoBox; the chosen values are read from the
			// buttons in on_close.
			my_video_sound.on_highlight += new Component.ButtonHighlight(on_select_video_geluid);

			my_video = new SelectButton (0, 0, Language.get_text("catalystenvideoinstellingen.knop.0"));
			my_video.add_value(Language.get_text("catalystenvideoinstellingen.knop.0.select.0"));
			my_video.add_value(Language.get_text("catalystenvideoinstellingen.knop.0.select.1"));
			my_video.add_value(Language.get_text("catalystenvideoinstellingen.knop.0.select.2"));
			my_video.add_value(Language.get_text("catalystenvideoinstellingen.knop.0.select.3"));
			add_button(my_video);
			my_video.on_highlight += new Component.ButtonHighlight(on_select_display);

			my_traininginfo_per = new SelectButton (0, 0, Language.get_text("catalystenvideoinstellingen.knop.1"));
			my_traininginfo_per.add_value(Language.get_text("catalystenvideoinstellingen.knop.1.select.0")); // yes
			my_traininginfo_per.add_value(Language.get_text("catalystenvideoinstellingen.knop.1.select.1")); // no
			add_button(my_traininginfo_per);
			my_traininginfo_per.on_highlight += new Component.ButtonHighlight(on_select_info_per);

			my_traininginfo = new SelectButton (0, 0, Language.get_text("catalystenvideoinstellingen.knop.2"));
			my_traininginfo.add_value(Language.get_text("catalystenvideoinstellingen.knop.2.select.0")); // yes
			my_traininginfo.add_value(Language.get_text("catalystenvideoinstellingen.knop.2.select.1")); // no
			add_button(my_traininginfo);
			my_traininginfo.on_highlight += new Component.ButtonHighlight(on_select_info);

			my_screen = new SelectButton (0, 0, Language.get_text("catalystenvideoinstellingen.knop.3"));
			my_screen.add_value(Language.get_text("catalystenvideoinstellingen.knop.3.select.0")); // yes
			my_screen.add_value(Language.get_text("catalystenvideoinstellingen.knop.3.select.1")); // no
			add_button(my_screen);
			my_screen.on_highlight += new Component.ButtonHighlight(on_select_scherm);

			my_sound = new SelectButton (0, 0, Language.get_text("catalystenvideoinstellingen.knop.4"));
			my_sound.add_value(Language.get_text("catalystenvideoinstellingen.knop.4.select.0")); // yes
			my_sound.add_value(Language.get_text("catalystenvideoinstellingen.knop.4.select.1")); // no
			add_button(my_sound);
			my_sound.on_highlight += new Component.ButtonHighlight(on_select_sound);

			my_countdown = new SelectButton (0, 0, Language.get_text("catalystenvideoinstellingen.knop.5"));
			// Entry i stands for (i + 1) * 5 seconds, matching the conversion in restart and
			// on_close.
			my_countdown.add_value("5 sec");
			my_countdown.add_value("10 sec");
			my_countdown.add_value("15 sec");
			my_countdown.add_value("20 sec");
			add_button(my_countdown);
			my_countdown.on_highlight += new Component.ButtonHighlight(on_select_countdown);

			my_heartbeat = new SelectButton (0, 0, Language.get_text("catalystenvideoinstellingen.knop.6"));
			my_heartbeat.add_value (Language.get_text ("catalystenvideoinstellingen.knop.6.select.0")); // yes
			my_heartbeat.add_value (Language.get_text ("catalystenvideoinstellingen.knop.6.select.1")); // no
			add_button (my_heartbeat);
			my_heartbeat.on_highlight += new Component.ButtonHighlight (on_select_heartbeat);
			// This is the only button with an activate handler, which opens the heartbeat dialog;
			// highlighting it still shows help text.
			my_heartbeat.on_activate += new Component.ButtonActivate (on_activate_heartbeat);

			// Push button - close screen to continue.
			PushButton l_close_button = add_push_button(Language.get_text("catalystenvideoinstellingen.knop.8"));
			// on_close saves every value and writes the registry before the screen closes.
			l_close_button.on_activate += new Component.ButtonActivate(on_close);
			l_close_button.on_highlight += new Component.ButtonHighlight(on_select_close);

			// Show the video sound button at the position of the training info button.
			my_video_sound.set_screen_location (my_traininginfo_per.get_screen_location ());
			
			// Set info panel dimensions
			my_info = new InfoBox(70,100, 160,550,300, true);
			// Starts empty; the highlight handlers fill it and on_select_close empties it again.
			my_info.set_text("");
			add_control (my_info);
			
			my_is_init = true;
			return true;
		}

		/// Update screen state before rendering
		public override void restart()
		{
			// The base restart runs first, then visibility and focus are set for the current mode.
			base.restart();
			// Catalyst mode hides both video options and shows my_traininginfo_per in the slot
			// my_video_sound uses otherwise.
			if (my_is_catalyst)
			{
				my_video.set_visible(false); // does not apply on catalyst
				my_video_sound.set_visible(false); // does not apply on catalyst
				my_traininginfo_per.set_visible(true); // option activated for catalyst only
				// In add order, index 2 is my_traininginfo_per, the first visible option in
				// catalyst mode.
				select(2);
			}
			else
			{
				my_video.set_visible(true); // applies on PC
				my_video_sound.set_visible(true); // applies on PC
				my_traininginfo_per.set_visible(false); // option only for catalyst
				// In add order, index 0 is my_video_sound, which sits in the first slot outside
				// catalyst mode.
				select(0);
			}
			// Values are reloaded from CoreSettings on every restart, so edits that on_close did
			// not save are discarded.
			my_video.set_value(core.CoreSettings.instance().my_catalyst_video); 
			my_traininginfo_per.set_value(core.CoreSettings.instance().my_catalyst_traininginfo_per); 
			my_traininginfo.set_value(core.CoreSettings.instance().my_catalyst_traininginfo); 
			my_screen.set_value(core.CoreSettings.instance().my_catalyst_screen); 
			my_sound.set_value(core.CoreSettings.instance().my_catalyst_sound); 
			// Stored seconds become an index by integer division: 15 gives 15 / 5 - 1 = 2, the "15
			// sec" entry, and 7 gives 0.
			my_countdown.set_value(core.CoreSettings.instance().my_catalyst_countdown / 5 - 1 ); 
			my_heartbeat.set_value (core.CoreSettings.instance ().my_catalyst_heartbeat);
			my_info.set_visible(true);
		}

		/// Handle display selection
		protected void on_select_display()
		{
			// Each highlight handler shows the InfoBox again, because on_select_close hides it,
			// and then sets its text and icon.
			my_info.set_visible(true);
			my_info.set_text(Language.get_text("catalystenvideoinstellingen.knop.0.info"));
			my_info.set_icon(4);
		}

		/// Handle information persistence settings
		protected void on_select_info_per()
		{
			my_info.set_visible(true);
			my_info.set_text(Language.get_text("catalystenvideoinstellingen.knop.1.info"));
			my_info.set_icon(0);
		}

		/// Handle update information settings
		protected void on_select_info()
		{
			my_info.set_visible(true);
			my_info.set_text(Language.get_text("catalystenvideoinstellingen.knop.2.info"));
			my_info.set_icon(11);
		}

		/// Handle whether global information is displayed or not
		protected void on_select_scherm()
		{
			my_info.set_visible(true);
			my_info.set_text(Language.get_text("catalystenvideoinstellingen.knop.3.info"));
			my_info.set_icon(10);
		}

		/// Handle sound settings
		protected void on_select_sound()
		{
			my_info.set_visible(true);
			my_info.set_text(Language.get_text("catalystenvideoinstellingen.knop.4.info"));
			my_info.set_icon(1);
		}

		/// Handle video sound
		protected void on_select_video_geluid()
		{
			my_info.set_visible(true);
			my_info.set_text(Language.get_text("catalystenvideoinstellingen.knop.7.info"));
			my_info.set_icon(1);
		}

		/// Handle countdown settings
		protected void on_select_countdown()
		{
			my_info.set_visible(true);
			my_info.set_text(Language.get_text("catalystenvideoinstellingen.knop.5.info"));
			my_info.set_icon(8);
		}

		/// Handle heart beat settings
		protected void on_select_heartbeat()
		{
			my_info.set_visible(true);
			my_info.set_text (Language.get_text ("catalystenvideoinstellingen.knop.6.info"));
			my_info.set_icon (2);
		}

		/// Handle heart beat activation
		protected void on_activate_heartbeat()
		{
			on_heartbeat_dialog ();
		}

		/// Dialogue for heart beat handling
		protected void on_heartbeat_dialog()
		{
			// Removes the highlight from the current control and resets the selected index before
			// the dialog is built.
			GetSelectedControl().set_state (Component.State.NORMAL);
			m_selectedcontrol = 0;

			// my_dialog is inherited; a new dialog is built on each activation, so nothing from an
			// earlier dialog carries over.
			my_dialog = new Dialog (700, 450);
			my_dialog.set_text (Language.get_text ("hartslag.info.0"));

			// Push button - close screen to continue.
			PushButton l_close_button = new PushButton (440, 425);
			l_close_button.set_caption ("OK");
			l_close_button.set_state (Component.State.NORMAL);
			// OK copies the dialog values back and clears my_dialog.
			l_close_button.on_activate += new Component.ButtonActivate (on_heartbeat_dialog_ok);
			my_dialog.add_button (l_close_button);

			my_dialog_heartbeat = new SelectButton (40, 130, Language.get_text ("imagicinstellingen.knop.4"));
			my_dialog_heartbeat.add_value (Language.get_text ("imagicinstellingen.knop.1.select.0"));
			my_dialog_heartbeat.add_value (Language.get_text ("imagicinstellingen.knop.1.select.1"));
			// Starts from the main heartbeat button's current value rather than CoreSettings, so
			// an unsaved change made on this screen carries into the dialog.
			my_dialog_heartbeat.set_value (my_heartbeat.get_value ());
			my_dialog.add_control (my_dialog_heartbeat);
			my_dialog_heartbeat.on_value_change += new SelectButton.ValueChange(on_heartbeat_dialog_onoff);

			my_dialog_max = new ValueButton (40, 215, Language.get_text ("hartslag.knop.0"));
			// Both limits accept values from 30 to 230.
			my_dialog_max.set_border_values (30,230);
			my_dialog_max.set_value(180);
			my_dialog.add_control (my_dialog_max);
			// The stored high limit replaces the 180 set above.
			my_dialog_max.set_value(core.CoreSettings.instance().my_catalyst_heartbeat_high); 
			my_dialog_max.on_value_change += new ValueButton.ValueChange (on_heartbeat_dialog_max);

			my_dialog_min = new ValueButton (40, 300, Language.get_text ("hartslag.knop.1"));
			my_dialog_min.set_border_values (30, 230);
			my_dialog_min.set_value (90);

			my_dialog.add_control (my_dialog_min);
			// The stored low limit replaces the 90 set above.
			my_dialog_min.set_value(core.CoreSettings.instance().my_catalyst_heartbeat_low); 
			my_dialog_min.on_value_change += new ValueButton.ValueChange (on_heartbeat_dialog_min);

			// Called once directly so that min and max start enabled or disabled to match the
			// loaded on/off value.
			on_heartbeat_dialog_onoff(my_dialog_heartbeat.get_value());
			select (0);
		}

		/// On/Off
		protected void on_heartbeat_dialog_onoff(int i)
		{
			// Value index 1, the second entry, disables both limit buttons; any other index
			// enables them.
			if (i==1)
			{
				my_dialog_min.enable (false);
				my_dialog_max.enable (false);
				return;
			}
			my_dialog_min.enable (true);
			my_dialog_max.enable (true);
		}

		/// Heartbeat max value
		protected void on_heartbeat_dialog_max(int i)
		{
			// Keeps max above min: with min at 90, lowering max to 90 sets it to 91.
			if (i <= my_dialog_min.get_value ())
				my_dialog_max.set_value (my_dialog_min.get_value () + 1);
		}

		/// Heartbeat min value
		protected void on_heartbeat_dialog_min(int i)
		{
			// Keeps min below max: with max at 180, raising min to 180 sets it to 179.
			if (i >= my_dialog_max.get_value ())
				my_dialog_min.set_value (my_dialog_max.get_value () - 1);
		}

		/// OK button
		protected void on_heartbeat_dialog_ok()
		{
			// The on/off choice goes only to my_heartbeat and reaches CoreSettings in on_close,
			// while the two limits are written to CoreSettings right away.
			my_heartbeat.set_value (my_dialog_heartbeat.get_value ());
			core.CoreSettings.instance().my_catalyst_heartbeat_high = my_dialog_max.get_value (); 
			core.CoreSettings.instance().my_catalyst_heartbeat_low = my_dialog_min.get_value (); 
			// Drops the dialog reference, then selects the heartbeat button again.
			my_dialog = null;
			select (my_heartbeat);
		}

		/// Handle close screen selection
		protected void on_select_close()
		{
			// While the close button is highlighted, the InfoBox is hidden and its text and icon
			// are cleared.
			my_info.set_visible(false);
			my_info.set_text("");
			my_info.set_icon(-1);
		}

		/// Handle screen activate
		protected override void on_close()
		{
			// Every button value is written back to CoreSettings before write_catalyst_to_registry
			// runs, so the registry receives this screen's choices.
			core.CoreSettings.instance().my_catalyst_video = my_video.get_value(); 
			core.CoreSettings.instance().my_catalyst_traininginfo_per = my_traininginfo_per.get_value(); 
			core.CoreSettings.instance().my_catalyst_traininginfo = my_traininginfo.get_value(); 
			core.CoreSettings.instance().my_catalyst_screen = my_screen.get_value();
			core.CoreSettings.instance().my_catalyst_sound = my_sound.get_value(); 
			// Index back to seconds: index 2 gives (2 + 1) * 5 = 15.
			core.CoreSettings.instance().my_catalyst_countdown = (my_countdown.get_value() + 1) * 5; 
			core.CoreSettings.instance().my_catalyst_heartbeat = my_heartbeat.get_value (); 
			core.CoreSettings.instance().write_catalyst_to_registry();
			// The base close runs last, after the settings are saved.
			base.on_close();
		}
	}
}
