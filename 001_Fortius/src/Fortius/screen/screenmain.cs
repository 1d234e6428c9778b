/*
 * Builds the main menu screen: a multiplayer button, one button for each installed training
 * module, and fixed analyser, options, info and close buttons, plus a content box showing the
 * current user, team, connected device and LAN status. Init must run first, because restart and
 * draw use my_info, multiplay_button and my_icons, which Init creates. Each restart and each draw
 * rebuild the content box through update_info. update_info also keeps the device serial number in
 * MultiPlayCore up to date and enables, disables or hides the multiplayer button. Most button
 * handlers switch screens through MenuApp; on_multiplay chooses its target from the MultiPlayCore
 * user type or opens a warning dialog.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using ralsavik.gui;
using System.Drawing;
using Fortius.core;
using Fortius.core.common;
using Fortius.core.cosmos;
using Fortius.core.catalyst;
using Fortius.core.rlv;
using Fortius.core.vr;
using Fortius.core.user;
using System.Diagnostics;
using System.Threading;

namespace Fortius.screen
{
	/// <summary>
	/// Hoofdveld
	/// </summary>
	public class ScreenMain : UIScreen
	{
		/// <summary>
		/// Rebuilt by update_info on every restart and draw; draw places the connection icon next
		/// to its line position 2.
		/// </summary>
		protected ContentBox my_info;  // hier wordt hoofdveld.info.0 etc
		/// <summary>
		/// Kept as a field because update_info enables, disables or hides it, depending on whether
		/// a device is present and on the app combination.
		/// </summary>
		protected PushButton multiplay_button;
        protected bool my_fortius_connected = false;

        /// <summary>
        /// Init calls my_icons.init() before draw uses icon indices 0 and 3.
        /// </summary>
        protected Icons my_icons = new Icons();

        public ScreenMain():base()
		{
		}
		public override bool Init()
		{
			// The base Init sets the screen title; if it fails, no controls are created and the
			// screen is not marked as initialised.
			if (!Init(Language.get_text("hoofdveld.naam")))
			{
				return false;
			}

			Trace.WriteLine("init VirtualReality...");
			Trace.Flush();

			// Always added first; update_info later hides it when the app combination is
			// COSMOS_ONLY.
			multiplay_button = this.add_push_button(Language.get_text("hoofdveld.knop.9"));
			multiplay_button.on_activate += new Component.ButtonActivate(this.on_multiplay);

			// Module buttons are added only for installed modules, so the number and order of
			// buttons differ between installations.
			if (VirtualReality.instance().is_installed())
			{
				PushButton soldetro_button = this.add_push_button(Language.get_text("hoofdveld.knop.0"));
				soldetro_button.on_activate += new Component.ButtonActivate(this.on_soldetro);
			}

			Trace.WriteLine("init Catalyst...");
			Trace.Flush();

			if (Catalyst.instance().is_installed())
			{
				PushButton catalyst_button = this.add_push_button(Language.get_text("hoofdveld.knop.1"));
				catalyst_button.on_activate += new Component.ButtonActivate(this.on_catalyst);
			}

			Trace.WriteLine("init RLV...");
			Trace.Flush();

			if (RealLifeVideo.instance().is_installed())
			{
				PushButton video_button = this.add_push_button(Language.get_text("hoofdveld.knop.2"));
				video_button.on_activate += new Component.ButtonActivate(this.on_video);
			}

			Trace.WriteLine("init Cosmos...");
			Trace.Flush();
			if (Cosmos.instance().is_installed())
			{
				PushButton my_cosmos_button = this.add_push_button(Language.get_text("hoofdveld.knop.3"));
				my_cosmos_button.on_activate += new Component.ButtonActivate(this.on_cosmos);
			}

			// These four buttons are added on every installation, after any module buttons.
			PushButton my_analyser_button = this.add_push_button(Language.get_text("hoofdveld.knop.5"));
			my_analyser_button.on_activate += new Component.ButtonActivate(this.on_analyser);
			
			PushButton my_opties_button = this.add_push_button(Language.get_text("hoofdveld.knop.6"));
			my_opties_button.on_activate += new Component.ButtonActivate(this.on_opties);

			PushButton my_info_button = this.add_push_button(Language.get_text("hoofdveld.knop.7"));
			my_info_button.on_activate += new Component.ButtonActivate(this.on_info);

			PushButton my_close_button = this.add_push_button(Language.get_text("hoofdveld.knop.8"));
			my_close_button.on_activate += new Component.ButtonActivate(this.on_close);
			
			// These first entries are temporary; the restart call below clears them and writes
			// them again through update_info.
			my_info = new ContentBox(70, 600);
			my_info.add_text(Language.get_text("hoofdveld.info.0"), UserManager.instance().current_user.name);
			my_info.add_text(Language.get_text("hoofdveld.info.1"), UserManager.instance().current_user.team_name);
			my_info.add_text(Language.get_text("hoofdveld.info.2"), " Fortius\n Cosmos");
			add_control(my_info);

            // Queried once here, not on each frame like the other connection checks.
            my_fortius_connected = MenuApp.instance().get_fortius_device().interface_is_connected();

            
            // Icons must be ready, and multiplay_button must exist, before restart runs
            // update_info.
            my_icons.init();
			restart();

			my_is_init = true;

			Trace.WriteLine("hoofdveld.my_is_init = true");
			Trace.Flush();

			return true;
		}

		public override void restart()
		{
			// Refreshes the info box and then clears the multiplay and fitness flags and saves the
			// settings, so each return to the main menu turns both modes off in the stored
			// settings as well.
			update_info();
			base.restart();

			MultiPlayCore.instance().set_multiplay(false);
			MultiPlayCore.instance().set_fitness(false);
			MultiPlaySettings.instance().Save();
		}

		public override void draw(Device device)
		{
			// Rebuilding on each frame lets a device being plugged in or removed show up without
			// leaving the screen.
			update_info();
			base.draw(device);

            // The icon goes 30 px left of and 6 px below line position 2: icon 3 if any of the
            // listed devices or Cosmos is connected, otherwise icon 0.
            Point currPos = my_info.get_line_pos(2);
            if ((MenuApp.instance().get_fortius_device().soldetro_is_connected() == true) || (MenuApp.instance().get_fortius_device().fortius_is_connected() == true) ||
                (MenuApp.instance().get_fortius_device().fortagic_is_connected() == true) || (MenuApp.instance().get_fortius_device().fitnessbike_is_connected() == true) ||
                (Cosmos.instance().is_connected() == true))
                my_icons.draw(3, currPos.X - 30, currPos.Y + 6);
            else
                my_icons.draw(0, currPos.X - 30, currPos.Y + 6);
		}

		protected void update_info()
		{
			// Entries are always re-added in the same order: name, team, device, then the optional
			// LAN line.
			my_info.clear_text();
			my_info.add_text(Language.get_text("hoofdveld.info.0"), UserManager.instance().current_user.name);
            my_info.add_text(Language.get_text("hoofdveld.info.1"), UserManager.instance().current_user.team_name);

            // The first connected device in this chain supplies the label; if none is connected,
            // the label is a single space, which later serves as the no-device marker.
            string str_app = "";
            if (MenuApp.instance().get_fortius_device().fortius_is_connected() == true)
            {
                str_app = " Fortius";
            }
            else if (MenuApp.instance().get_fortius_device().soldetro_is_connected() == true)
            {
                str_app = " i-Magic";
            }
            else if (MenuApp.instance().get_fortius_device().fortagic_is_connected() == true)
            {
                str_app = " VR interface";
            }
            else if (MenuApp.instance().get_fortius_device().imagicvr_is_connected() == true)
            {
                str_app = " soldeTro-VR";
            }
            else if (MenuApp.instance().get_fortius_device().fortagic_is_connected() == true)
            {
                my_info.add_text(Language.get_text("hoofdveld.info.2"), " VR interface");
            }
            else if (Cosmos.instance().is_connected() == true)
            {
                str_app = " Cosmos";
            }
            else if (MenuApp.instance().get_fortius_device().fitnessbike_is_connected() == true)
            {
                str_app = " Fitness bike";
            }
            else
            {
                str_app = " ";
            }

            // The device line is always added, even if its text is just the space marker.
            my_info.add_text(Language.get_text("hoofdveld.info.2"), str_app);

            // Any device label other than the space marker means a device is present.
            if (!(str_app.Equals(" ")))
			{
				// The serial number comes from the interface version info, with a fallback to the
				// brake version info if that is 0; any exception is swallowed, leaving 0 or the
				// value read before the failure.
				uint new_dev_sn = 0;
				try
				{
					new_dev_sn = MenuApp.instance().get_fortius_device().InterfaceVersionInfo.ulSerNum;
					if (new_dev_sn == 0)
						new_dev_sn = MenuApp.instance().get_fortius_device().BrakeVersionInfo.ulSerNum;

				}
				catch
				{
				}
				// Compares as decimal text: if "1234" is stored and 1234 is read again, nothing
				// happens; a new value is stored, the user is re-initialised and the button is
				// enabled, or hidden for COSMOS_ONLY.
				if (MultiPlayCore.instance().get_dev_sn().Equals("") || !MultiPlayCore.instance().get_dev_sn().Equals("" + new_dev_sn))
				{
					MultiPlayCore.instance().set_dev_sn(new_dev_sn);

                    MultiPlayCore.instance().init_user();

                    if (MultiPlayCore.instance().current_app_combine != MultiPlayCore.APP_COMBINE.COSMOS_ONLY)
                        multiplay_button.enable(true);
                    else
                        multiplay_button.set_visible(false);
				}

				// str_app is reused here for the LAN availability text.
				if (MultiPlayCore.instance().is_lan_available())
				{
					str_app = Language.get_text("hoofdveld.knop.10.select.0");
				}
				else
				{
					str_app = Language.get_text("hoofdveld.knop.10.select.1");
				}

                if (MultiPlayCore.instance().current_app_combine != MultiPlayCore.APP_COMBINE.COSMOS_ONLY)
    				my_info.add_text(Language.get_text("hoofdveld.knop.10"), str_app);
			}
			else
			{
                // With no device, the button is disabled and the LAN line left blank, or the
                // button is hidden for COSMOS_ONLY; resetting the serial to 0 makes a later
                // nonzero serial count as changed.
                if (MultiPlayCore.instance().current_app_combine != MultiPlayCore.APP_COMBINE.COSMOS_ONLY)
                {
    				my_info.add_text(Language.get_text("hoofdveld.knop.10"), " ");
    				multiplay_button.enable(false);
                }
                else
                    multiplay_button.set_visible(false);

				MultiPlayCore.instance().set_dev_sn(0);
			}
		}

		/// <summary>
		/// Moves input from the menu buttons to a modal dialog with a single OK button.
		/// </summary>
		protected void open_warning_dialog(string text)
		{
			// De selectie van de knop uit
			GetSelectedControl().set_state(Component.State.NORMAL);
			// Resets the menu's selection index before the dialog takes over.
			m_selectedcontrol  = 0;

			my_dialog = new Dialog( 600, 280);
			my_dialog.set_text(text);

			PushButton ok_button = new PushButton(  250, 100);
			ok_button.set_caption("OK");
			ok_button.set_state(Component.State.NORMAL);
			ok_button.on_activate += new Component.ButtonActivate(this.on_warning_dialog_ok);
			my_dialog.add_button(ok_button);

			select(0);
		}

		protected void on_warning_dialog_ok()
		{
			// Clearing my_dialog closes the dialog; OK then leads to the registration screen.
			my_dialog = null;
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_register_screen);
		}
        
        protected void on_multiplay()
        {
			// FIRST_* types go to registration and REG_* types go to the web/LAN screen.
			// NONE_WITH_LOCAL_N and NONE_WITH_LOCAL_0 get the warning, whose OK leads to
			// registration. NONE_WITH_LOCAL_1 goes to web/LAN. Any other value does nothing.
			switch (MultiPlayCore.instance().cur_user)
			{
				case MultiPlayCore.USER_TYPE.FIRST_WITH_LOCAL_N:
				case MultiPlayCore.USER_TYPE.FIRST_WITH_LOCAL_0:
				case MultiPlayCore.USER_TYPE.FIRST_WITH_LOCAL_1:
					MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_register_screen);
					break;
				case MultiPlayCore.USER_TYPE.REG_WITH_LOCAL_N:
				case MultiPlayCore.USER_TYPE.REG_WITH_LOCAL_0:
				case MultiPlayCore.USER_TYPE.REG_WITH_LOCAL_1:
					MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_weblan_screen);
					break;
				case MultiPlayCore.USER_TYPE.NONE_WITH_LOCAL_N:
				case MultiPlayCore.USER_TYPE.NONE_WITH_LOCAL_0:
					open_warning_dialog("No registration information about your interface is found on this PC, please go online and start registration.");
					break;
				case MultiPlayCore.USER_TYPE.NONE_WITH_LOCAL_1:
					MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_weblan_screen);
					break;
			}
        }

		protected void on_soldetro()
		{
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_soldetro_screen);
		}

		protected void on_catalyst()
		{
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_catalyst_screen);
		}

		protected void on_video()
		{
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_video_screen);
		}


		protected void on_cosmos()
		{
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_cosmos_screen);
		}

		protected void on_ultreya()
		{
		}

		protected void on_analyser()
		{
            // write my own config settings to registry (nearest to "write on exit")
            CoreSettings.instance().write_to_registry();

			// A relative path, resolved against the process's current directory.
			Process.Start("analyser\\analyser.exe", "");
			// Blocks this thread for 2000 ms while the analyser starts, then asks MenuApp to
			// ignore input with the same 2000 argument.
			Thread.Sleep(2000);
			MenuApp.instance().ignore_input(2000);
		}
        
        protected void on_opties()
        {
            MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_sysops_screen);
        }

		protected void on_info()
		{
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_info_screen);
		}

		protected override void on_close()
		{
			// Close on the main menu shuts down the whole application, not only this screen.
			MenuApp.instance().Shutdown();
		}

	}
}
