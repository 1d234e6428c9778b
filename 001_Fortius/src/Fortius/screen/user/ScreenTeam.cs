/*
 * Shows a team's name and shirt for viewing, creating or editing, driven by the static my_action
 * and my_team that are set before the screen is shown. restart fills the name box and shirt
 * selection according to the action, and the my_do_reset flag keeps a typed name across a visit to
 * the outfit screen. on_close checks the name against existing teams before storing it, and opens
 * an OK dialog when the name is taken.
 */
#region using

using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using ralsavik.gui;
using Fortius.core;
using Fortius.core.user;

#endregion

namespace Fortius.screen.user
{
	public class ScreenTeam: UIScreen
	{
        /// <summary>
        /// Mode read from my_action: VIEW and EDIT load an existing team's name and shirt, NEW
        /// starts a fresh Team; only NEW and EDIT store anything on close.
        /// </summary>
        public enum Action
        {
            VIEW=0,
            NEW,
            EDIT
        };

        /// <summary>
        /// One-shot flag: when set, restart gives the name box the selection and clears the flag.
        /// </summary>
        public static bool select_our_box = false;
        /// <summary>
        /// When false, restart leaves the name box text as typed; restart sets it back to true, so
        /// only the next show keeps the text.
        /// </summary>
        public static bool my_do_reset = true;

        protected EditButton my_box;
        /// <summary>
        /// Static, so the same team stays in place across visits to this screen.
        /// </summary>
        public static Team my_team;
        protected ShirtBox my_shirtbox = null;
        protected PushButton my_close;
        public static Action my_action = Action.VIEW;

        //***************************************************************************
        public ScreenTeam()
        {
        }

        //***************************************************************************
        public override bool Init ()
		{
            if (!Init(Language.get_text("teamnaam.naam"))) return false;

            PushButton clothing_button = add_push_button(Language.get_text("teamnaam.knop.0"));
            clothing_button.on_activate += new Component.ButtonActivate(on_clothing);

            my_close = add_push_button(Language.get_text("teamnaam.knop.1"));
            my_close.on_activate += new Component.ButtonActivate(on_close);

            my_box = new EditButton(70, 800, Language.get_text("hoofdveld.info.1"), "");
            // Team names are limited to 16 characters.
            my_box.set_max_charcount(16);
            my_box.set_value_width(330);
            add_control(my_box);
            my_box.on_activate += new Component.ButtonActivate(on_name_activate);

            my_shirtbox = new ShirtBox(70, 70, 700, 700);
            add_control(my_shirtbox);

            my_is_init=true;
			return true;
		}

        //***************************************************************************
        public override void restart()
        {
            base.restart();

            switch (my_action)
            {
                case Action.NEW:
                    {
                        if (my_do_reset) my_box.set_value("");
                        string myshirt = null;

                        // A team left from an earlier visit passes its shirt on: the shirt box
                        // shows it and the new Team gets the same shirt.
                        if (my_team != null)
                        {
                            my_shirtbox.select_shirt(ShirtBox.get_index_of_shirt(my_team.shirt));
                            myshirt = my_team.shirt;
                        }

                        // Each NEW restart replaces my_team, so coming back from the outfit screen
                        // in NEW mode creates another Team that keeps only the shirt.
                        my_team = new Team();
                        if (myshirt != null) my_team.shirt = myshirt;
                    }
                    break;

                case Action.EDIT:
                    {
                        // EDIT and VIEW read my_team directly, so it must already be set when
                        // either action is chosen.
                        if (my_do_reset) my_box.set_value(my_team.name);
                        my_shirtbox.select_shirt(ShirtBox.get_index_of_shirt(my_team.shirt));
                        break;
                    }
                case Action.VIEW:
                    {
                        if (my_do_reset) my_box.set_value(my_team.name);
                        my_shirtbox.select_shirt(ShirtBox.get_index_of_shirt(my_team.shirt));
                        break;
                    }
            }
            my_do_reset = true;

            if (select_our_box) 
            {
                select(my_box);
                select_our_box = false;
            }
        }

        //***************************************************************************
        protected void on_clothing()
        {
            // The name typed so far stays in the box on the way back from the clothing screen.
            my_do_reset = false;
            MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_outfit_screen);
        }

        //***************************************************************************
        /// <summary>
        /// NEW and EDIT store the typed name and the shirt; a name that another team already has
        /// is refused with the dialog. An empty name is not stored: add_team ignores it, and an
        /// edited team keeps its old name.
        /// </summary>
        protected override void on_close()
        {
            if (my_action != Action.VIEW)
            {
                string name = my_box.get_value();
                Team other = UserManager.instance().get_team(name);
                // A match that is my_team itself is allowed, so an edited team can be saved under
                // its own name.
                if (other != null && other != my_team)
                {
                    open_dialog();
                    return;
                }
                if (name != "")
                {
                    if (my_action == Action.NEW)
                        my_team.name = name;
                    else
                        my_team.rename(name);
                    // Both modes pass the team to add_team, after setting the name directly for a
                    // new team or through rename for an existing one.
                    UserManager.instance().add_team(my_team);
                }
            }
            base.on_close();
        }

        //***************************************************************************
        protected void open_dialog()
        {
            GetSelectedControl().set_state(Component.State.NORMAL);
            m_selectedcontrol= 0;

            my_dialog = new Dialog(700, 200);
            // The rejected name is quoted at the start of the message.
            my_dialog.set_text("\"" + my_box.get_value() + "\" " + Language.get_text("trainingsprogrammanieuw.dialoog.1"));

            PushButton button=new PushButton(250, 180);
            button.set_caption("OK");
            button.set_state(Component.State.NORMAL);
            button.on_activate += new Component.ButtonActivate(on_dialog_ok);
            my_dialog.add_button(button);

            select(0);
        }

        //***************************************************
        protected void on_dialog_ok()
        {
            // Dropping the dialog returns to the screen without storing anything, so the name can
            // be changed and the screen closed again.
            my_dialog = null;
        }

        //***************************************************
        void on_name_activate()
        {
            select(0);
        }
    }
}
