/*
 * Builds and runs the system options menu: trainer calibration and scale factor or wheel length
 * (both only when the VirtualReality or Catalyst component is installed), language, speed unit,
 * weight unit, a two-step steering calibration and a close button. Init creates the controls once.
 * restart loads the current settings into them and picks the selected control. draw runs every
 * frame: it switches the shared value button between scale-factor and wheel-length mode as the
 * brake connects or disconnects, and refreshes any open steering dialog. Change handlers write
 * straight into CoreSettings.instance().my_system_options, and on_close writes the settings to the
 * registry, rebuilding every screen when the language changed.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using ralsavik.gui;
using Fortius.core;
using Fortius.core.vr;
using Fortius.core.catalyst;
using Fortius.core.common;


namespace Fortius.screen
{
	public class ScreenSystemOptions: UIScreen
	{
        protected InfoBox my_info = null;
        protected ValueButton my_calibration_button = null;
        protected ValueButton my_scalingfactor = null;
        protected PushButton my_steer_button = null;
        protected PushButton my_close_button = null;
        /// <summary>
        /// Which mode my_scalingfactor is in: true for a scale factor between 80 and 120 with the
        /// brake connected, false for wheel length in millimetres (1528 to 2141) or its inch
        /// equivalent. draw compares it with the brake state to decide when to reconfigure the
        /// button, and on_change_scalefactor and on_select_scalefactor branch on it.
        /// </summary>
        protected bool my_is_scalefactor;
        protected SelectButton my_language = null;
        /// <summary>
        /// Language code captured by restart and compared in on_close to decide whether the screens
        /// must be rebuilt with new texts.
        /// </summary>
        protected string my_prev_language;

        /// <summary>
        /// appTime at which the raw steering reading shown in the calibration dialog is next
        /// refreshed; draw moves it forward by 0.2 at each refresh.
        /// </summary>
        protected float my_steer_update_at = 0.0f;
        protected float my_steer = 0.0f;
        /// <summary>
        /// Which steering dialog is open: 1 for the left step, 2 for the straight step; draw picks
        /// the dialog text from it.
        /// </summary>
        protected int my_dialog_nr = 0;

        /// <summary>
        /// One-shot flag read by restart: when true, the close button gets the selection instead of
        /// the calibration button, and restart clears the flag again.
        /// </summary>
        public static bool our_select_sluiten = false;

        //***************************************************************************
	    public ScreenSystemOptions()
        {
        }

        //***************************************************************************
        public override bool Init()
        {
            if (!base.Init(Language.get_text("systeemopties.naam"))) return false;

            // caibratie knop
            if (VirtualReality.instance().is_installed() || Catalyst.instance().is_installed())
            {
                my_calibration_button=new ValueButton(0, 0, Language.get_text("systeemopties.knop.0"));
                add_button(my_calibration_button);
                my_calibration_button.on_highlight += new Component.ButtonHighlight(on_select_calibration);
                my_calibration_button.on_activate += new Component.ButtonActivate(on_activate_calibration);
                my_calibration_button.on_value_change += new ValueButton.ValueChange(on_change_calibration);
                my_calibration_button.set_value_step(1,1);

                my_scalingfactor = new ValueButton(0, 0, Language.get_text("systeemopties.knop.1"));
                my_scalingfactor.set_border_values(80, 120);
                add_button(my_scalingfactor);
                my_scalingfactor.on_highlight += new Component.ButtonHighlight(on_select_scalefactor);
                my_scalingfactor.on_value_change += new ValueButton.ValueChange(on_change_scalefactor);
                // restart overwrites this before the screen is shown, so the value set here does
                // not decide the first mode.
                my_is_scalefactor=true;
            }

            // language button
            my_language = new SelectButton(0, 0, Language.get_text("systeemopties.knop.3"));
            // Six entries, indexes 0 to 5, matching the language codes in restart and
            // on_change_language; all three must keep the same order.
            for (int i=0; i<6; i++) my_language.add_value(Language.get_text("systeemopties.knop.3.select." + i));
            
            add_button(my_language);
            my_language.on_highlight += new Component.ButtonHighlight(on_select_language);
            my_language.on_value_change += new SelectButton.ValueChange(on_change_language);
            
            // speed in km/hour or miles/hour button
            SelectButton speed=new SelectButton(0, 0, Language.get_text("systeemopties.knop.4"));
            speed.add_value(Language.get_text("systeemopties.knop.4.select.0"));
            speed.add_value(Language.get_text("systeemopties.knop.4.select.1"));
            // Index 1 means miles and index 0 kilometres, the same mapping on_change_speed writes
            // back.
            if (CoreSettings.instance().my_system_options.my_is_in_miles) speed.set_value(1);
            else speed.set_value(0);
            add_button(speed);
            speed.on_highlight += new Component.ButtonHighlight(on_select_speed);
            speed.on_value_change += new SelectButton.ValueChange(on_change_speed);

            // weight in kg or lbs button
            SelectButton weight = new SelectButton(0, 0, Language.get_text("systeemopties.knop.5"));
            weight.add_value(Language.get_text("systeemopties.knop.5.select.0"));
            weight.add_value(Language.get_text("systeemopties.knop.5.select.1"));
            if (CoreSettings.instance().my_system_options.my_is_in_lbs) weight.set_value(1);
            else weight.set_value(0);
            add_button(weight);
            weight.on_highlight += new Component.ButtonHighlight(on_select_weight);
            weight.on_value_change += new SelectButton.ValueChange(on_change_weight);

            // steering calibration button, open a dialog
            if (VirtualReality.instance().is_installed() || Catalyst.instance().is_installed())
            {
                // Created under the same condition as the calibration button; draw enables it only
                // while steer_is_attached reports true.
                my_steer_button = add_push_button(Language.get_text("systeemopties.knop.6"));
                my_steer_button.on_activate += new Component.ButtonActivate(on_steer_calibrate);
                my_steer_button.on_highlight += new Component.ButtonHighlight(on_select_steer_calibration);
            }

            // close the dialogw box
            my_close_button = add_push_button(Language.get_text("systeemopties.knop.7"));
            my_close_button.on_activate += new Component.ButtonActivate(on_close);
            my_close_button.on_highlight += new Component.ButtonHighlight(on_select_close);
            
            // info box
			my_info=new InfoBox(70, 100, 160, 500, 300, false);
            my_info.set_text("");
			add_control(my_info);

			my_is_init=true;
			return true;
        }

        //***************************************************************************
        public override void restart()
        {
            // Set to the opposite of the brake state, so the first draw after restart sees a
            // mismatch and configures my_scalingfactor for the actual mode. With the brake
            // connected this becomes false and draw switches to scale-factor mode; without the
            // brake it becomes true and draw switches to wheel length.
            my_is_scalefactor = !MenuApp.instance().get_fortius_device().brake_is_connected();

            my_prev_language = CoreSettings.instance().my_system_options.my_language;

            // A code outside the six known ones leaves the button at whatever index it already
            // held.
            switch (CoreSettings.instance().my_system_options.my_language)
            {
                case "en": my_language.set_value(0); break;
                case "nl": my_language.set_value(1); break;
                case "de": my_language.set_value(2); break;
                case "fr": my_language.set_value(3); break;
                case "es": my_language.set_value(4); break;
                case "it": my_language.set_value(5); break;
                default: break;
            }
            base.restart();

            if (VirtualReality.instance().is_installed() || Catalyst.instance().is_installed())
            {
                // The calibration value is read from the device each time the screen is shown, so
                // the button reflects the device rather than an earlier edit.
                int value = MenuApp.instance().get_fortius_device().GetCalValue();
                my_calibration_button.set_value(value);
            }

            // The close button is chosen when the flag is set, when no calibration button was
            // created, or when it cannot be selected.
            if (our_select_sluiten || my_calibration_button == null || !my_calibration_button.is_selectable())
            {
                select(my_close_button);
                our_select_sluiten = false;
            }
            else select(my_calibration_button);
        }

        //***************************************************************************
        public override void draw(Device device)
        {
            if (VirtualReality.instance().is_installed() || Catalyst.instance().is_installed())
            {
                if (MenuApp.instance().get_fortius_device().brake_is_connected())
                {
                    my_calibration_button.enable(true);

                    // Reconfiguration happens only on a mode change, so the value is not reset
                    // from the device on every frame.
                    if (!my_is_scalefactor)
                    {
                        my_is_scalefactor = true;
                        my_scalingfactor.set_caption(Language.get_text("systeemopties.knop.1"));
                        my_scalingfactor.set_border_values(80, 120);
                        // The device's scale factor is truncated to int for the button.
                        my_scalingfactor.set_value((int)MenuApp.instance().get_fortius_device().GetFactorValue());
                    }
                }
                else
                {
                    my_calibration_button.enable(false);
                    if (my_is_scalefactor)
                    {
                        my_is_scalefactor = false;
                        // Without a brake, the same button edits wheel length, with its own
                        // caption and info text.
                        my_scalingfactor.set_caption(Language.get_text("systeemopties.knop.2"));

                        double correction = 1.0;
                        // correction is mm_to_inch(1.0), the inch length of one millimetre, so the
                        // 1528 to 2141 mm range and the stored my_wheellength are scaled by it and
                        // truncated when miles are chosen; with kilometres it stays 1.0 and values
                        // are shown in millimetres.
                        if (CoreSettings.instance().my_system_options.my_is_in_miles) correction = StringFormatter.mm_to_inch(1.0);

                        my_scalingfactor.set_border_values((int)(1528.0 * correction), (int)(2141.0 * correction));
                        my_scalingfactor.set_value((int)(CoreSettings.instance().my_system_options.my_wheellength * correction));
                    }
                }
                if (MenuApp.instance().get_fortius_device().steer_is_attached()) my_steer_button.enable(true);
                else my_steer_button.enable(false);
            }
            if (my_dialog != null)
            {
                // The reading is refreshed only once appTime passes my_steer_update_at, which then
                // advances by 0.2, so the number shown does not change on every frame.
                if (my_steer_update_at < MenuApp.instance().appTime)
                {
                    my_steer = MenuApp.instance().get_fortius_device().SteeringRaw;
                    my_steer_update_at += 0.2f;
                }
                // Each step shows its instruction with the latest raw reading appended; any other
                // my_dialog_nr leaves the dialog text as it was set.
                switch (my_dialog_nr)
                {
                    case 1:
                        my_dialog.set_text(Language.get_text("systeemopties.dialoog.0") + "\n\n" + my_steer + " " + Language.get_text("systeemopties.dialoog.2"));
                        break;
                    case 2:
                        my_dialog.set_text(Language.get_text("systeemopties.dialoog.1") + "\n\n" + my_steer + " " + Language.get_text("systeemopties.dialoog.2"));
                        break;
                }
            }
            base.draw(device);
        }

        //***************************************************
        private void on_select_calibration()
        {
            my_info.set_text(Language.get_text("systeemopties.knop.0.info"));
            my_info.set_visible(true);
        }

        //***************************************************
        private void on_activate_calibration()
        {
            MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_calibration_screen);
        }

        //***************************************************
        private void on_change_calibration(int i)
        {
            // Kept only in settings here; it reaches the registry when on_close writes them.
            CoreSettings.instance().my_system_options.my_calibration = i;
        }

        //***************************************************
        private void on_select_scalefactor()
        {
            if (my_is_scalefactor) my_info.set_text(Language.get_text("systeemopties.knop.1.info"));
            else my_info.set_text(Language.get_text("systeemopties.knop.2.info"));
            my_info.set_visible(true);
        }

        //***************************************************
        private void on_change_scalefactor(int i)
        {
            if (my_is_scalefactor)
            {
                // In scale-factor mode the value goes to the device through SaveCalValue rather
                // than into the settings.
                MenuApp.instance().get_fortius_device().SaveCalValue(i);
            }
            else
            {
                // Wheel length is stored in millimetres: an inch value from the button is
                // converted back and truncated.
                if (CoreSettings.instance().my_system_options.my_is_in_miles) CoreSettings.instance().my_system_options.my_wheellength = (int)StringFormatter.inch_to_mm(i);
                else CoreSettings.instance().my_system_options.my_wheellength = i;
            }
        }

        //***************************************************
        private void on_select_language()
        {
            my_info.set_text(Language.get_text("systeemopties.knop.3.info"));
            my_info.set_visible(true);
        }

        //***************************************************
        private void on_change_language(int i)
        {
            switch (i)
            {
                case 0: CoreSettings.instance().my_system_options.my_language = "en"; break;
                case 1: CoreSettings.instance().my_system_options.my_language = "nl"; break;
                case 2: CoreSettings.instance().my_system_options.my_language = "de"; break;
                case 3: CoreSettings.instance().my_system_options.my_language = "fr"; break;
                case 4: CoreSettings.instance().my_system_options.my_language = "es"; break;
                case 5: CoreSettings.instance().my_system_options.my_language = "it"; break;
            }
        }

        //***************************************************
        private void on_select_speed()
        {
            my_info.set_text(Language.get_text("systeemopties.knop.4.info"));
            my_info.set_visible(true);
        }

        //***************************************************
        private void on_change_speed(int i)
        {
            CoreSettings.instance().my_system_options.my_is_in_miles = (i == 1);

            // Only in wheel-length mode does the button need new bounds and a converted value; in
            // scale-factor mode the unit does not affect it.
            if (!MenuApp.instance().get_fortius_device().brake_is_connected() && !my_is_scalefactor)
            {
                if (CoreSettings.instance().my_system_options.my_is_in_miles)
                {
                    // The button's current value is in millimetres at this point, so it is
                    // converted to inches and truncated along with the bounds.
                    my_scalingfactor.set_border_values((int)StringFormatter.mm_to_inch(1528.0), (int)StringFormatter.mm_to_inch(2141.0));
                    // The inch value is truncated for display; the setting keeps the millimetres.
                    my_scalingfactor.set_value((int)StringFormatter.mm_to_inch(my_scalingfactor.get_value()));
                }
                else
                {
                    my_scalingfactor.set_border_values(1528, 2141);
                    // Back in kilometres, the millimetre setting is shown directly, so the
                    // truncated inch display leaves no rounding behind.
                    my_scalingfactor.set_value(CoreSettings.instance().my_system_options.my_wheellength);
                }
            }
        }

        //***************************************************
        private void on_select_weight()
        {
            my_info.set_text(Language.get_text("systeemopties.knop.5.info"));
            my_info.set_visible(true);
        }

        //***************************************************
        private void on_change_weight(int i)
        {
            // Index 1 selects pounds, index 0 kilograms.
            CoreSettings.instance().my_system_options.my_is_in_lbs = (i == 1);
        }

        //***************************************************
        private void on_select_steer_calibration()
        {
            my_info.set_text(Language.get_text("systeemopties.knop.6.info"));
            my_info.set_visible(true);
        }

        //***************************************************
        private void on_select_close()
        {
            my_info.set_visible(false);
        }

        //**************************************************
        // step 1: calibrate steering to the left
        protected void on_steer_calibrate()
        {
            my_info.set_visible(false);

            // The highlighted control goes back to its normal look and the selection index is
            // reset before the dialog takes input; each dialog step repeats this sequence.
            GetSelectedControl().set_state(Component.State.NORMAL);
            m_selectedcontrol = 0;

            // Once my_dialog is assigned, draw starts writing the live steering reading into its
            // text.
            my_dialog = new Dialog(700, 300);
            my_dialog.set_text(Language.get_text("systeemopties.dialoog.0"));
            my_dialog_nr = 1;

            PushButton button = new PushButton(200, 270);
            button.set_caption("OK");
            button.set_state(Component.State.NORMAL);
            button.on_activate += new Component.ButtonActivate(on_steer_calibrate_left);
            my_dialog.add_button(button);

            select(0);
        }

        //**************************************************
        // step 2: calibrate straight ahead
        protected void on_steer_calibrate_left()
        {
            // The raw reading at the moment OK is pressed becomes the left-steering reference.
            CoreSettings.instance().my_steering_left = MenuApp.instance().get_fortius_device().SteeringRaw;
                
            GetSelectedControl().set_state(Component.State.NORMAL);
            m_selectedcontrol= 0;

            my_dialog = new Dialog(700, 300);
            my_dialog.set_text(Language.get_text("systeemopties.dialoog.1"));
            my_dialog_nr = 2;

            PushButton button = new PushButton(200, 270);
            button.set_caption("OK");
            button.set_state(Component.State.NORMAL);
            button.on_activate += new Component.ButtonActivate(on_steer_calibrate_straight);
            my_dialog.add_button(button);

            select(0);
        }

        //**************************************************
        protected void on_steer_calibrate_straight()
        {
            // The reading at this OK becomes the straight-ahead reference. Clearing my_dialog
            // stops draw's live updates. Only the steering values are written to the registry
            // here; the other settings wait for on_close.
            CoreSettings.instance().my_steering_straight = MenuApp.instance().get_fortius_device().SteeringRaw;
            my_dialog = null;
            my_info.set_visible(true);

            CoreSettings.instance().write_steer_to_registry();

            select(my_close_button);
        }

        //***************************************************
        protected override void on_close()
        {
            // Every setting changed on this screen, including units, calibration and wheel length,
            // is persisted here before the screen is left.
            CoreSettings.instance().write_to_registry();

            // need redraw?
            if (my_prev_language != CoreSettings.instance().my_system_options.my_language)
            {
                // A changed language needs every screen rebuilt so its texts are reloaded; the
                // main screen is then shown instead of the normal close.
                MenuApp.instance().init_screens();
                MenuApp.instance().set_screen(MenuApp.instance().my_screenmanager.my_main_screen);
            }
            else base.on_close();
        }
	}
}
