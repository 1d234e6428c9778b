/*
 * Lets the rider choose riders stored on Cosmos, team by team, and import them to the PC, and also
 * delete riders or whole teams from Cosmos. restart reads the users from Cosmos and fills the team
 * table, and the selected team's name drives the rider list, which hides riders already picked.
 * The arrows or activating a rider move riders into and out of Cosmos's pick list, which Import
 * hands over. Pressing Remove arms REMOVE in my_action: picking a team then asks to delete the
 * team, and picking a rider asks to delete the rider. Every dialog outcome returns to NONE.
 */
using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using ralsavik.gui;
using Fortius.core;
using Fortius.core.cosmos;
using Fortius.core.user;
using ButtonActivate = ralsavik.gui.Component.ButtonActivate;

namespace Fortius.screen.cosmos
{
    public class ScreenUserSelectImport: UIScreen
    {
        protected enum Action
        {
            NONE,
            REMOVE
        };

        protected AimFont my_font;
        protected Table my_team_table;
        protected Table my_user_table;
        protected Table my_selection_table;
        protected PushButton my_remove_button;

        /// <summary>
        /// Read by on_team_change, on_user_select and the highlight and right-arrow handlers to
        /// choose between ordinary picking and a delete request.
        /// </summary>
        protected Action my_action = Action.NONE;

        public ScreenUserSelectImport()
        {
        }

        public override bool Init()
        {
            if (!Init(Language.get_text("selectiegebruikerimport.naam")))
            {
                return false;
            }

            this.add_push_button(Language.get_text("selectiegebruikerimport.knop.0")).on_activate += new
                ButtonActivate(on_import);
            // Kept in a field so REMOVE mode can make it unselectable and set_no_action can
            // restore it.
            my_remove_button = this.add_push_button(Language.get_text("selectiegebruikerimport.knop.1"));
            my_remove_button.on_activate += new ButtonActivate(on_remove);
            this.add_push_button(Language.get_text("selectiegebruikerimport.knop.2")).on_activate += new 
                ButtonActivate(on_close);

            my_team_table = new Table(70, 120, 400, 700);
            my_team_table.add_column_width(200);
            ArrayList l = new ArrayList();
            l.Add(Language.get_text("selectiegebruikerimport.info.0"));
            my_team_table.add_row(l);
            this.add_control(my_team_table);
            // A committed team pick goes straight to on_team_change, so in REMOVE mode it opens
            // the team delete dialog.
            my_team_table.on_select_change += new Table.SelectChange(on_team_change);
            // A highlight acts only when no action is armed, so moving the cursor over a team
            // while REMOVE is active opens no team dialog.
            my_team_table.on_select_highlight += new Table.SelectChange(on_highlight_team);

            my_user_table = new Table(470, 120, 450, 700);
            my_user_table.add_column_width(200);
            l = new ArrayList();
            l.Add(Language.get_text("selectiegebruikerimport.info.1"));
            my_user_table.add_row(l);
            this.add_control(my_user_table);
            // Activating a rider adds it the same way as the right arrow.
            my_user_table.on_activate += new ButtonActivate(on_right_button);
            // Only committed rider picks are handled; moving the cursor over riders does nothing.
            my_user_table.on_select_change += new Table.SelectChange(on_user_select);
            
            DirectionButton e = new DirectionButton(950, 200, DirectionButton.Type.RIGHT);
            this.add_control(e);
            e.on_activate += new ButtonActivate(on_right_button);
            e = new DirectionButton(950, 300, DirectionButton.Type.LEFT);
            this.add_control(e);
            e.on_activate += new ButtonActivate(on_left_button);

            my_selection_table = new Table(1090, 120, 450, 700);
            my_selection_table.add_column_width(200);
            l = new ArrayList();
            l.Add(Language.get_text("selectiegebruikerimport.info.2"));
            my_selection_table.add_row(l);
            this.add_control(my_selection_table);

            my_font = new AimFont(MenuApp.instance().ConsoleFont);
            my_font.set_size(1.5);

            my_is_init = true;
            return true;
        }

        public override void restart()
        {
            base.restart();
            // cosmos
            Cosmos direct = Cosmos.instance();
            direct.clear_selected();
            // Disarms any leftover REMOVE before on_team_change below, which would otherwise open
            // the team dialog instead of filling the rider list.
            set_no_action();
            // Reloads riders and teams from Cosmos before the team rows are rebuilt from
            // get_team_names.
            direct.read_users();
            my_team_table.clear();

            foreach (string s in direct.get_team_names())
            {
                ArrayList l = new ArrayList();
                l.Add(s);
                my_team_table.add_row(l);
            }
            // Fills the rider list for whichever team row the table now selects.
            on_team_change(my_team_table.get_selection());
            update_selection_table();
        }

        /// <summary>
        /// In NONE this refreshes the rider list for the selected team; in REMOVE it asks whether
        /// to delete that team.
        /// </summary>
        protected void on_team_change(int i)
        {
            switch(my_action)
            {
                case Action.NONE:
                    update_users_table();
                    break;
                case Action.REMOVE:
                    open_team_remove_dialog();
                    break;
            }
        }

        private void on_highlight_team(int i)
        {
            if (my_action == Action.NONE)
            {
                on_team_change(i);
            }
        }

        protected void on_right_button()
        {
            // Skipped on an empty rider table, since get_selected(0) would have no row to read, and
            // while Remove is armed, where the Enter that picks a rider only asks about its removal.
            if (my_user_table.get_size() > 0 && my_action == Action.NONE)
            {
                // Cosmos picks the rider by team name and rider name, each from column 0 of the
                // highlighted rows; the tables are rebuilt whether or not the pick changed
                // anything.
                Cosmos.instance().select_user(my_team_table.get_selected(0), my_user_table.get_selected(0));
                update_selection_table();
            }
        }

        protected void on_left_button()
        {
            // Does nothing when the selection table is empty.
            if (my_selection_table.get_size() > 0)
            {
                // Drops the selection entry at that index.
                Cosmos.instance().remove_selected_user_at(my_selection_table.get_selection());
                update_selection_table();
            }
        }

        /// <summary>
        /// Lists the selected team's riders that Cosmos has not picked, looked up by the team name
        /// in column 0.
        /// </summary>
        protected void update_users_table()
        {
            Cosmos direct = Cosmos.instance();
            my_user_table.clear();

            foreach (string s in direct.get_usernames_of_team(my_team_table.get_selected(0)))
            {
                if (!direct.user_is_selected(my_team_table.get_selected(0), s))
                {
                    ArrayList l = new ArrayList();
                    l.Add(s);
                    my_user_table.add_row(l);
                }
            }
            my_user_table.validate_selection();
        }

        /// <summary>
        /// Rebuilds the pick list from Cosmos's User objects, then the rider list, so a rider
        /// leaves or returns to the middle table.
        /// </summary>
        protected void update_selection_table()
        {
            my_selection_table.clear();

            foreach(User u in Cosmos.instance().get_selected_users())
            {
                ArrayList l = new ArrayList();
                l.Add(u.name);
                my_selection_table.add_row(l);
            }
            my_selection_table.validate_selection();
            update_users_table();
        }

        public void on_import()
        {
            // Imports Cosmos's picked riders, then rebuilds both tables from the picks Cosmos
            // holds afterwards.
            Cosmos.instance().import_selected_users();
            this.update_selection_table();
        }

        protected void on_remove()
        {
            // Arms REMOVE and makes the Remove button unselectable until set_no_action restores
            // it.
            my_action = Action.REMOVE;
            my_remove_button.set_selectable(false);
        }

        public override void draw( Device device)
        {
            base.draw( device);
            // "Cosmos" sits above the rider list and "PC" above the selection table, marking the
            // direction of the import.
            my_font.draw("Cosmos", 650, 60, Color.FromArgb(47, 0, 113));
            my_font.draw("PC", 1400, 60, Color.FromArgb(47, 0, 113));
        }

        /// <summary>
        /// Leaves REMOVE mode and returns the Remove button to a selectable, normal state.
        /// </summary>
        protected void set_no_action()
        {
            my_remove_button.set_selectable(true);
            my_remove_button.set_state(Component.State.NORMAL);
            my_action = Action.NONE;
        }

        /// <summary>
        /// A plain pick of a rider does nothing; only in REMOVE mode does it open the delete
        /// dialog.
        /// </summary>
        private void on_user_select(int i)
        {
            switch (my_action)
            {
                case Action.REMOVE:
                    open_user_remove_dialog();
                    break;
            }
        }

        /// <summary>
        /// The first button confirms through on_team_remove_ok; the second cancels through
        /// on_remove_cancel, which the rider dialog shares.
        /// </summary>
        protected void open_team_remove_dialog()
        {
            GetSelectedControl().set_state(Component.State.NORMAL);
            m_selectedcontrol = 0;
            my_dialog = new Dialog(700, 300);
            my_dialog.set_text(Language.get_text("janeedialoog.dialoog.2"));

            PushButton button = new PushButton(50, 270);
            button.set_caption(Language.get_text("janeedialoog.knop.0"));
            button.set_state(Component.State.NORMAL);
            button.on_activate += new ButtonActivate(on_team_remove_ok);
            my_dialog.add_button(button);

            button = new PushButton(400, 270);
            button.set_caption(Language.get_text("janeedialoog.knop.1"));
            button.set_state(Component.State.NORMAL);
            button.on_activate += new ButtonActivate(on_remove_cancel);
            my_dialog.add_button(button);

            this.select(0);
        }

        protected void on_team_remove_ok()
        {
            // Disarms before anything else so the on_team_change at the end refreshes the rider
            // list rather than reopening this dialog.
            set_no_action();
            // Deletes the team by the name in the selected row.
            Cosmos.instance().remove_team(my_team_table.get_selected(0));
            // The team rows are rebuilt from Cosmos after the delete, so the removed team
            // disappears; on_team_change then fills the riders for whatever row is selected.
            my_team_table.clear();

            foreach (string s in Cosmos.instance().get_team_names())
            {
                ArrayList l = new ArrayList();
                l.Add(s);
                my_team_table.add_row(l);
            }
            on_team_change(my_team_table.get_selection());

            my_dialog = null;
        }

        /// <summary>
        /// The first button confirms through on_user_remove_ok; the second cancels through the
        /// shared on_remove_cancel.
        /// </summary>
        protected void open_user_remove_dialog()
        {
            GetSelectedControl().set_state(Component.State.NORMAL);
            m_selectedcontrol = 0;
            my_dialog = new Dialog(700, 300);
            my_dialog.set_text(Language.get_text("janeedialoog.dialoog.1"));

            PushButton button = new PushButton(50, 270);
            button.set_caption(Language.get_text("janeedialoog.knop.0"));
            button.set_state(Component.State.NORMAL);
            button.on_activate += new ButtonActivate(on_user_remove_ok);
            my_dialog.add_button(button);

            button = new PushButton(400, 270);
            button.set_caption(Language.get_text("janeedialoog.knop.1"));
            button.set_state(Component.State.NORMAL);
            button.on_activate += new ButtonActivate(on_remove_cancel);
            my_dialog.add_button(button);

            this.select(0);
        }

        protected void on_user_remove_ok()
        {
            // Disarms first so the on_team_change below refreshes the rider list instead of
            // opening the team dialog.
            set_no_action();
            // Deletes the rider named in the highlighted rider row of the highlighted team;
            // on_team_change then rebuilds the rider list without that rider.
            Cosmos.instance().remove_user(my_team_table.get_selected(0), my_user_table.get_selected(0));

            on_team_change(my_team_table.get_selection());
            my_dialog = null;
        }

        /// <summary>
        /// Shared by both dialogs: disarms and closes the dialog without deleting anything.
        /// </summary>
        protected void on_remove_cancel()
        {
            set_no_action();
            my_dialog = null;
        }
    }
}
