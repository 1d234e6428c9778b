/*
 * Runs a calibration of the trainer device returned by `MenuApp.instance().get_fortius_device()`
 * and shows its progress in a dialog. The calibrate button starts calibration and opens the
 * dialog. While `my_calibration_dialog_open` is set, every `draw` reads the device's calibration
 * status and rewrites the dialog text. A success or error status stops calibration and changes the
 * dialog button caption to OK. `on_ok` then closes the dialog and, after a success, asks whether
 * to keep the new value: yes calls `SaveCalValue`, no calls `RestoreCalValue`.
 */
using System;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using ralsavik.gui;
using Fortius.core;
using Fortius.brarelio;

namespace Fortius.screen {

	/// <summary>
	/// Calibratie scherm
	/// </summary>
	public class ScreenCalibration : UIScreen {

		/// <summary>
		/// Shows the device's current calibration value, which `draw` writes into it on every
		/// frame.
		/// </summary>
		protected ValueButton my_calibrate_button;
		protected PushButton my_dialog_ok_button;
		/// <summary>
		/// Gates the status polling in `draw`; `on_activate_calibration` sets it, and `on_ok` and
		/// `on_reset` clear it.
		/// </summary>
		protected bool my_calibration_dialog_open = false;
		/// <summary>
		/// Set only by the success case in `draw`; `on_ok` reads it to choose between the save
		/// prompt and returning to the calibrate button.
		/// </summary>
		protected bool my_calibration_was_success;
		/// <summary>
		/// App time at which `draw` next reads the speed. It grows by 0.5 from its own previous
		/// value, not from the current time, so when it lags far behind (it starts at 0) it
		/// re-reads on every frame until it catches up.
		/// </summary>
		protected float my_speed_update_at;
		/// <summary>
		/// Speed shown during the accelerate step, converted with the km-to-mile factor in miles
		/// mode.
		/// </summary>
		protected float my_speed;


		/// <summary>
		/// Initialize
		/// </summary>
		public override bool Init() {
			// Base setup with the screen title; if it fails, no buttons are added.
			if (!Init(Language.get_text("kalibratie.naam"))) {
				return false;
			}
			
			my_calibrate_button = new ValueButton( 0, 0, Language.get_text("kalibratie.knop.0") );
			add_button( my_calibrate_button );
			// The highlight handler is empty, so only activation starts calibration.
			my_calibrate_button.on_highlight +=new ralsavik.gui.Component.ButtonHighlight(on_select_calibration);
			my_calibrate_button.on_activate +=new ralsavik.gui.Component.ButtonActivate(on_activate_calibration);
			my_calibrate_button.set_value_step( 1, 1 );

			add_push_button(Language.get_text("kalibratie.knop.1")).on_activate +=new ralsavik.gui.Component.ButtonActivate(on_reset);
			add_push_button(Language.get_text("kalibratie.knop.2")).on_activate +=new ralsavik.gui.Component.ButtonActivate(on_close);


			my_is_init = true;
			return true;
		}


		/// <summary>
		/// Draw
		/// </summary>
		/// <param name="device"></param>
		public override void draw(Microsoft.DirectX.Direct3D.Device device) {
			
			//get the speed
			if (my_speed_update_at < MenuApp.instance().appTime)
			{
				// Refreshed at most twice per second once the timer has caught up, so the
				// accelerate text does not change on every frame.
				my_speed = MenuApp.instance().get_fortius_device().ActualSpeed;
				my_speed_update_at = my_speed_update_at + 0.5f;
			}

			//Renew timer
			Timer.TimerCommand(DirectXTimer.GetElapsedTime);

			//Display the value
			my_calibrate_button.set_value(  MenuApp.instance().get_fortius_device().GetCalValue() );

			//Update calibration dialog
			if(my_calibration_dialog_open)
			{
				// The error and success cases call `StopCalibration` and set the OK caption again
				// on every frame in which the device still reports that code, because the dialog
				// flag stays set until `on_ok`.
				switch(MenuApp.instance().get_fortius_device().get_calibration_code())
				{					
					// No status yet: the opening `kalibratie.info.0` text is left as it is.
					case BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALSTAT_NOCAL: 
						break;
					
					case BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALSTAT_WAITSTOP:
						my_dialog.set_text( Language.get_text("kalibratie.info.1") );
						break;
					
					case BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALSTAT_ACCELERATE:
						// In metric mode the target is 30 and the raw float speed is shown. In
						// miles mode the target is 19, and a speed of 32.5 becomes 32.5 ×
						// 0.621371192 ≈ 20.19, cast to 20.
						if(!CoreSettings.instance().my_system_options.my_is_in_miles ) {
							my_dialog.set_text( Language.get_text("kalibratie.info.2") + " 30 " + Language.get_text("kalibratie.info.3") + "\n\n" + Language.get_text("kalibratie.info.5") + " " + my_speed + " " + Language.get_text("kalibratie.info.3") );
						} else {
							my_dialog.set_text( Language.get_text("kalibratie.info.2") + " 19 " + Language.get_text("kalibratie.info.4") + "\n\n" + Language.get_text("kalibratie.info.5") + " " + (int)(my_speed * 0.621371192) + " " + Language.get_text("kalibratie.info.4") );
						}
						break;

					case BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALSTAT_KICK:
						my_dialog.set_text( Language.get_text("kalibratie.info.6") );
						break;
					
					case BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALSTAT_STOP_PEDAL:
						my_dialog.set_text( Language.get_text("kalibratie.info.7") );
						break;
					
					case BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALSTAT_INPROGRESS:
						my_dialog.set_text( Language.get_text("kalibratie.info.8") );
						break;
					
					case BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALSTAT_SUCCESS:
						// The calibration value is shown with one decimal digit. It is left-padded
						// to at least two characters, then a comma goes before the last character:
						// 7 → "07" → "0,7", 123 → "12,3".
						String tmp = MenuApp.instance().get_fortius_device().GetCalValue().ToString();
						while(tmp.Length < 2)
						{
							tmp = "0" + tmp;
						}
						tmp = tmp.Insert(tmp.Length - 1, ",");
						my_dialog.set_text( Language.get_text("kalibratie.info.9") + " " + tmp);
						MenuApp.instance().get_fortius_device().StopCalibration();
						my_dialog_ok_button.set_caption("OK");
						my_calibration_was_success = true;
						break;
					
					case BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALERR_TIMEOUT:
						my_dialog.set_text( Language.get_text("kalibratie.info.10") );
						MenuApp.instance().get_fortius_device().StopCalibration();
						my_dialog_ok_button.set_caption("OK");
						break;
					
					case BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALERR_PEDAL:
						my_dialog.set_text( Language.get_text("kalibratie.info.11") );
						MenuApp.instance().get_fortius_device().StopCalibration();
						my_dialog_ok_button.set_caption("OK");
						break;
					
					case BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALERR_BRAKE:
						my_dialog.set_text( Language.get_text("kalibratie.info.12") );
						MenuApp.instance().get_fortius_device().StopCalibration();
						my_dialog_ok_button.set_caption("OK");
						break;
					
					case BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALERR_REGKEY:
						my_dialog.set_text( Language.get_text("kalibratie.info.13") );
						MenuApp.instance().get_fortius_device().StopCalibration();
						my_dialog_ok_button.set_caption("OK");
						break;

					// Any code without its own case is shown as its raw value so it can be
					// reported.
					default:
						//unknown value - we should contact Brarelio Support
						my_dialog.set_text( "Unknown value " + MenuApp.instance().get_fortius_device().get_calibration_code() + ". Please contact Brarelio.");
						break;					
				}
			}
			
			
			// The base draw runs after this frame's value and dialog text have been updated.
			base.draw( device );
		}

		/// <summary>
		/// Klib select
		/// </summary>
		protected void on_select_calibration() {
		}

		/// <summary>
		/// start calibration
		/// </summary>
		protected void on_activate_calibration() {
			//Start the calibration
			my_calibration_was_success = false;
			// Setting the flag makes the next `draw` start polling the calibration status.
			my_calibration_dialog_open = true;
			// Returns the highlighted control to its normal state and resets the index before the
			// dialog is built; the later `select(0)` picks the first control.
			GetSelectedControl().set_state(Component.State.NORMAL);
			m_selectedcontrol = 0;
			
			my_dialog = new Dialog( 700, 300 );
			my_dialog.set_text( Language.get_text("kalibratie.info.0") );
			my_dialog_ok_button = new PushButton( 240, 250);
			my_dialog_ok_button.set_caption( Language.get_text("kalibratie.knop.4") );
			my_dialog_ok_button.set_state(Component.State.NORMAL);
			my_dialog_ok_button.on_activate +=new ralsavik.gui.Component.ButtonActivate(on_ok);
			my_dialog.add_button(my_dialog_ok_button);
				
			select(0);
			// Calibration starts only after `my_dialog` exists, so the polling in `draw` always
			// has a dialog to write into.
			MenuApp.instance().get_fortius_device().StartCalibration();
		}
		
		/// <summary>
		/// Sluit dialoog
		/// </summary>
		protected void on_ok() {
			//Everything is calibrated, we are back on the main screen

			my_calibration_dialog_open = false;
			// Stopping here also covers a dialog closed before the device reported an end status.
			MenuApp.instance().get_fortius_device().StopCalibration();
			my_dialog = null;

			// After a success the value is not saved yet; the yes/no dialog decides between saving
			// and restoring it.
			if (my_calibration_was_success) {
				// Calibratie naar file schrijven...
				open_save_dialog();
			} else {
				select( my_calibrate_button );
			}
		}

		/// <summary>
		/// sluit dialoog
		/// </summary>
		protected void on_reset() {
			// Clears the dialog flag, then zeroes the value on both the button and the device.
			my_calibration_dialog_open = false;
			my_calibrate_button.set_value( 0 );
			MenuApp.instance().get_fortius_device().SetCalValue(0);
		}

		/// <summary>
		/// Open save dialog
		/// </summary>
		protected void open_save_dialog()
		{
			// Same selection reset as in `on_activate_calibration`, so `select(0)` targets the new
			// dialog's first button.
			GetSelectedControl().set_state( Component.State.NORMAL );
			m_selectedcontrol = 0;

			my_dialog = new Dialog( 700, 300 );
			my_dialog.set_text( Language.get_text("janeedialoog.dialoog.7") );
			PushButton yesbutton = new PushButton( 50, 270 );
			yesbutton.set_caption( Language.get_text("janeedialoog.knop.0") );
			yesbutton.set_state( Component.State.NORMAL );
			yesbutton.on_activate += new ralsavik.gui.Component.ButtonActivate(on_save_ok);
			my_dialog.add_button( yesbutton );
			PushButton nobutton = new PushButton( 400, 270 );
			nobutton.set_caption( Language.get_text("janeedialoog.knop.1") );
			nobutton.set_state( Component.State.NORMAL );
			nobutton.on_activate += new ralsavik.gui.Component.ButtonActivate(on_save_cancel);
			my_dialog.add_button( nobutton );
			select(0);

		}

		/// <summary>
		/// Save ok
		/// </summary>
		protected void on_save_ok()
		{
			//Save it!
			MenuApp.instance().get_fortius_device().SaveCalValue(-1);
			// Dropping the dialog ends the prompt; `select(2)` then moves the selection to index
			// 2, as `on_save_cancel` does.
			my_dialog = null;
			select(2);
		}

		/// <summary>
		/// Cancel save
		/// </summary>
		protected void on_save_cancel()
		{
			// Declining puts back the device's earlier calibration value.
			MenuApp.instance().get_fortius_device().RestoreCalValue();
			my_dialog = null;
			select(2);
		}

		/// <summary>
		/// Close
		/// </summary>
		protected override void on_close() {
			// Sets a static flag on `ScreenSystemOptions` before the base close runs.
			ScreenSystemOptions.our_select_sluiten = true;

			base.on_close();
		}
	}
}
