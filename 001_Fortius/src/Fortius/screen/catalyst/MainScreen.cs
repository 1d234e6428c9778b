/*
 * Runs the Catalyst start screen, where a training session is started and prepared. Init builds
 * the controls once: six push buttons, a height profile, an info box and an opponents table.
 * restart fills them from Catalyst's active program and selected opponents. draw re-evaluates the
 * start button on every frame and paints the current CoreSettings values next to their icons. The
 * other handlers leave through MenuApp.to_screen, and some of them first set static fields on the
 * target screen. State is shared through the Catalyst, CoreSettings, UserManager and MenuApp
 * singletons, so restart must run again whenever the active program or the opponent selection
 * changes.
 */
using System;
using System.Collections;
using System.Diagnostics;

using Fortius.core.catalyst;
using Fortius.core.common;
using Fortius.core.user;
using Fortius.core;
using ralsavik.gui;

namespace Fortius.screen.catalyst
{
    public class MainScreen : UIScreen // Katalyst
    {
        /// <summary>
        /// Height profile of the active program. It is hidden for free programs and is given the
        /// program by restart only when the program is a HeightSequence.
        /// </summary>
        protected HeightsMap my_heights_map;
        protected AimFont my_font;
        /// <summary>
        /// Created together with the field but initialised only at the end of Init. draw uses it
        /// for the settings icons, the six legend icons and the large free program icon.
        /// </summary>
        protected Icons my_icons = new Icons();
        protected ContentBox my_info;
        /// <summary>
        /// Kept so that restart and on_catalyst can enable or disable it.
        /// </summary>
        protected PushButton my_opponents_button;
        /// <summary>
        /// Kept so that draw can enable or disable it on every frame, from the brake and heart-rate
        /// state.
        /// </summary>
        protected PushButton my_start_button;

        /// <summary>
        /// Has five columns, the first two of width 0, then name, team and duration. The header row
        /// and every row built in update_opponents carry five cells to match.
        /// </summary>
        protected Table my_opponents;

        public MainScreen() // Katalyst
        {
        }

        public override bool Init() // Katalyst
        {
            // Base Init sets up the screen with its localized title. A failure there stops setup
            // before any control is built.
            if (!base.Init(Language.get_text("catalyst.naam")))
            {
                return false;
            }

            // Without the application installed, Init still reports success but builds no controls
            // and leaves my_is_init unset.
            if (!Catalyst.instance().is_installed()) // not installed = bye bye.
            {
                return true;
            }
            // Wraps MenuApp's console font at size 0.70 for the setting values that draw writes
            // beside the icons.
            my_font = new AimFont(MenuApp.instance().ConsoleFont);
            my_font.set_size(0.70f);
            my_start_button = add_push_button(Language.get_text("catalyst.knop.0"));
            my_start_button.on_activate += new Component.ButtonActivate(on_catalyst);

            add_push_button(Language.get_text("catalyst.knop.1")).on_activate +=
                new Component.ButtonActivate(on_training);

            my_opponents_button = add_push_button(Language.get_text("catalyst.knop.2"));
            my_opponents_button.on_activate +=
                new Component.ButtonActivate(on_opponenten);

            add_push_button(Language.get_text("catalyst.knop.3")).on_activate
                        += new Component.ButtonActivate(on_settings);

            add_push_button(Language.get_text("catalyst.knop.4")).on_activate
                        += new Component.ButtonActivate(on_opties);

            add_push_button(Language.get_text("catalyst.knop.5")).on_activate
                        += new Component.ButtonActivate(on_close);

            my_heights_map = new HeightsMap(70, 40, false, true);
            add_control(my_heights_map);

            my_info = new ContentBox(150, 585);
            add_control(my_info);

            // The header row leaves the two zero-width columns empty and labels the three visible
            // ones. The table is set not selectable because it only lists riders.
            my_opponents = new Table(70, 800, 865, 400);
            my_opponents.add_column_width(0);
            my_opponents.add_column_width(0);
            my_opponents.add_column_width(310);
            my_opponents.add_column_width(220);
            my_opponents.add_column_width(200);
            ArrayList info = new ArrayList();
            info.Add("");
            info.Add("");
            info.Add(Language.get_text("catalyst.info.3"));
            info.Add(Language.get_text("catalyst.info.4"));
            info.Add(Language.get_text("catalyst.info.5"));
            my_opponents.add_row(info);
            my_opponents.set_selectable(false);
            add_control(my_opponents);
            my_icons.init();
            // Reached only on the installed path, after every control exists.
            my_is_init = true;

            return true;
        }

        public override void restart() // Katalyst
        {
            Trace.WriteLine("MainScreen.restart()");

            // Every value shown below comes from this program, so the screen is only as current as
            // the last restart.
            TrainRoute l_program = Catalyst.instance().active_program;
            Trace.WriteLine("MainScreen.restart() selected program " + l_program.name);
            Trace.Flush();

            // Vrije rit
            if (l_program is FreeProgram)
            {
                // always freerit name
                l_program.name = Language.get_text("parcours.info.3");
                // A free program has its name replaced in the program object itself and shows no
                // height profile.
                my_heights_map.set_visible(false);
            }
            else
            {
                my_heights_map.set_visible(true);
            }

            // Stays null for programs that are not a HeightSequence, which suppresses both the
            // length line and the duration line below.
            HeightSequence l_heights = null;
            if (l_program is HeightSequence)
            {
                l_heights = (HeightSequence)l_program;
                my_heights_map.set_program(l_heights);
            }

            // The info box is rebuilt from scratch on each restart, in this order: mode / length
            // type, name, then length or duration.
            my_info.clear_text();

            string trainingsmodus = "";
            // A type outside these three cases leaves the mode text empty. The same holds for an
            // unmatched length type below.
            switch (l_program.type)
            {
                case TrainRoute.Type.friendly:
                    trainingsmodus = Language.get_text("trainingsprogramma.info.1");
                    break;

                case TrainRoute.Type.race:
                    trainingsmodus = Language.get_text("trainingsprogramma.info.2");
                    break;

                case TrainRoute.Type.bhm:
                    trainingsmodus = Language.get_text("trainingsprogramma.info.3");
                    break;
            }


            string trainingslengte = "";
            switch (l_program.length_type)
            {
                case TrainRoute.LengthType.distance:
                    trainingslengte = Language.get_text("trainingsprogrammanieuw.info.0");
                    break;

                case TrainRoute.LengthType.time:
                    trainingslengte = Language.get_text("trainingsprogrammanieuw.info.1");
                    break;
            }

            // For example, a friendly distance program yields the friendly text, then " / ", then
            // the distance text.
            my_info.add_text(Language.get_text("catalyst.info.0"), trainingsmodus + " / " + trainingslengte);

            my_info.add_text(Language.get_text("catalyst.info.1"), l_program.name);

            // A distance program shows total_length in km or in miles, following the system
            // option. Any other length type passes total_length to format_time and shows it as a
            // duration.
            if ((l_heights != null)
                && (l_program.length_type == TrainRoute.LengthType.distance))
            {
                if (CoreSettings.instance().my_system_options.my_is_in_miles)
                {
                    my_info.add_text(Language.get_text("catalyst.info.2"),
                        StringFormatter.format_mi_from_meters(l_heights.total_length) + " mi");
                }
                else
                {
                    my_info.add_text(Language.get_text("catalyst.info.2"),
                        StringFormatter.format_km_from_meters(l_heights.total_length) + " km");
                }
            }
            else
            if (l_heights != null)
            {
                my_info.add_text(Language.get_text("trainingsprogramma.info.6"),
                    StringFormatter.format_time(l_heights.total_length, true));
            }

            // Centring happens after all lines are added, so that the final contents are centred.
            my_info.center_on_x(502);

            // The opponents button is enabled only for a friendly distance program with at least
            // one opponent. For example, a race program with three opponents leaves it disabled.
            if ((l_program.type != TrainRoute.Type.friendly)
                || (l_program.length_type != TrainRoute.LengthType.distance)
                || l_program.opponents.Count < 1)
            {
                my_opponents_button.enable(false);
            }
            else
            {
                my_opponents_button.enable(true);
            }


            // The table refresh and base.restart run last, once the program-dependent state is in
            // place.
            update_opponents();

            base.restart();
        }

        protected void update_opponents() // Katalyst
        {
            // The table is cleared and refilled on every call, so rows from an earlier selection
            // do not remain.
            my_opponents.clear();
            // The first row is the current user, with no rank and no duration.
            ArrayList row = new ArrayList();
            row.Add("");
            row.Add("");
            row.Add(UserManager.instance().current_user.name);
            row.Add(UserManager.instance().current_user.team_name);
            row.Add("");
            my_opponents.add_row(row);
            // i is the zero-based position in selected_opponents. The rank shows i+1 and the
            // percentage is requested for index i, so the third opponent shows rank 3 and uses
            // percentage index 2.
            int i = 0;
            foreach (Opponent opponent in Catalyst.instance().selected_opponents)
            {
                row = new ArrayList();
                row.Add("");
                row.Add((i+1).ToString());
                row.Add(opponent.user.name);
                row.Add(opponent.user.team_name);
                row.Add(opponent.get_duration_string(Catalyst.instance().get_opponent_percentage(i)));
                my_opponents.add_row(row);
                i++;
            }
        }

        protected void on_catalyst() // Katalyst
        {
            Trace.WriteLine("MainScreen.on_catalyst() 0 " + Timer.TimerCommand(DirectXTimer.total));
            // Starts the session. After it returns, the button state is set, the selection is
            // cleared and the screen is refreshed.
            Catalyst.instance().start_it();
            // restart below re-evaluates this button with the stricter friendly/distance test, so
            // its final state is decided there.
            if (Catalyst.instance().active_program.opponents.Count == 0)
            {
                my_opponents_button.enable(false);
            }
            else
            {
                my_opponents_button.enable(true);
            }

            // Clearing before restart means update_opponents lists only the current user.
            Catalyst.instance().clear_selected_opponents();
            restart();
            // Asks MenuApp to ignore input, with an argument of 1000, once the start call has
            // returned.
            MenuApp.instance().ignore_input(1000);
        }

        protected void on_training() // Katalyst
        {
            // Makes the active program the selection, then sets the static flag that tells the
            // training program screen it was opened from this application.
            Catalyst.instance().select_active();
            ScreenTrainProgram.my_is_in_catalyst = true;
            MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_train_program);
        }

        protected void on_opponenten() // Katalyst
        {
            // ScreenOpponents takes its input from static fields, so all three must be set before
            // to_screen switches to it.
            ScreenOpponents.my_program_name = Catalyst.instance().active_program.name;
            ScreenOpponents.my_opponents_all = Catalyst.instance().active_program.opponents;
            ScreenOpponents.my_application = Catalyst.instance();
            MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_opponents_screen);
        }

        protected void on_settings() // Katalyst
        {
            // Static flag read by the settings screen, set before the switch.
            ScreenCatnVidSettings.my_is_catalyst = true;
            MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_catnvid_settings);
        }

        protected void on_opties() // Katalyst
        {
            MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_user_options);
        }

        public override void draw(Microsoft.DirectX.Direct3D.Device device) // Katalyst
        {
            // For example, a bhm program with HeartBPM 0, or with the heartbeat setting at 1,
            // keeps start disabled while the brake is connected.
            if (MenuApp.instance().get_fortius_device().brake_is_connected())
            {
                // Heartbeat needed to start bhm
                if ((Catalyst.instance().active_program.type != TrainRoute.Type.bhm)
                    || ((MenuApp.instance().get_fortius_device().HeartBPM != 0) &&
                    (CoreSettings.instance().my_catalyst_heartbeat != 1)))
                {
                    my_start_button.enable(true);
                }
                else
                {
                    my_start_button.enable(false);
                }
            }
            else
            {
                my_start_button.enable(false);
            }

            // Drawing runs in this order: background, settings icons and texts, controls, legend
            // icons, free program icon, and the name last.
            draw_background();

            // Each settings row has its icon at x 970, with rows 80 apart starting at y 100, and
            // its value text at x 1060 on a matching row.
            my_icons.draw(0, 970, 100, 0.35); // info
            my_icons.draw(11, 970, 180, 0.35); // persoonlijke gegevens tonen
            my_icons.draw(10, 970, 260, 0.35); // info scherm
            my_icons.draw(1, 970, 340, 0.35); // geluid
            my_icons.draw(8, 970, 420, 0.35); // countdown
            my_icons.draw(2, 970, 500, 0.35); // Heartbeat

            // Each value text is looked up by the key prefix plus the current setting number, so a
            // setting of 2 looks up the key ending in "select.2".
            my_font.draw(
            Language.get_text("catalystenvideoinstellingen.knop.1.select." +
               CoreSettings.instance().my_catalyst_traininginfo_per),
               1060, 130, System.Drawing.Color.FromArgb(255, 255, 255));

            my_font.draw(
            Language.get_text("catalystenvideoinstellingen.knop.2.select." +
               CoreSettings.instance().my_catalyst_traininginfo),
               1060, 210, System.Drawing.Color.FromArgb(255, 255, 255));

            my_font.draw(
             Language.get_text("catalystenvideoinstellingen.knop.3.select." + CoreSettings.instance().my_catalyst_screen),
             1060, 290, System.Drawing.Color.FromArgb(255, 255, 255));


            my_font.draw(
            Language.get_text("catalystenvideoinstellingen.knop.4.select." + CoreSettings.instance().my_catalyst_sound),
            1060, 370, System.Drawing.Color.FromArgb(255, 255, 255));


            // The countdown is the raw number followed by " sec", not a localized lookup.
            my_font.draw(
            CoreSettings.instance().my_catalyst_countdown.ToString() + " sec",
            1060, 450, System.Drawing.Color.FromArgb(255, 255, 255));


            my_font.draw(
            Language.get_text("catalystenvideoinstellingen.knop.6.select." + CoreSettings.instance().my_catalyst_heartbeat),
            1060, 530, System.Drawing.Color.FromArgb(255, 255, 255));

            draw_controls(device);

            // Six legend icons with indexes 0 to 5, stacked 44 apart from y 868: 868, 912, 956,
            // 1000, 1044, 1088.
            for (int i = 0; i < 6; i++)
            {
                my_icons.draw(i, 100, 868 + i * 44);
            }

            // Vrije rit
            if (Catalyst.instance().active_program is FreeProgram)
            {
                // Only a free program gets the large mode icon, chosen by type. A type outside the
                // three cases draws none.
                switch (Catalyst.instance().active_program.type)
                {

                    case TrainRoute.Type.friendly:
                        my_icons.draw(16, 300, 150, 1.7);
                        break;

                    case TrainRoute.Type.race:
                        my_icons.draw(14, 300, 150, 1.7);
                        break;

                    case TrainRoute.Type.bhm:
                        my_icons.draw(17, 300, 150, 1.7);
                        break;
                }
            }

            draw_name();
        }

        protected override void on_close() // Katalyst
        {
            // Drops the opponent selection so that the next visit starts with none.
            Catalyst.instance().clear_selected_opponents();
            base.on_close();
        }
    }
}
