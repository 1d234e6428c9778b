/*
 * Lets the rider pick single-route programs stored on Cosmos and import them to the PC, and also
 * delete programs from Cosmos. restart reloads Cosmos's programs and restores its selected
 * program. The type table chooses which programs are listed, and the arrows or row activation move
 * them into and out of Cosmos's pick list, which Import hands over. The Remove button arms a
 * REMOVE mode held in my_action: the next pick in the program list opens a yes/no dialog, and
 * confirming deletes that program from Cosmos. Changing type, confirming or cancelling each return
 * to NONE through set_no_action, which re-enables the Remove button.
 */
using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using ralsavik.gui;
using Fortius.core;
using Fortius.core.cosmos;
using Fortius.core.catalyst;
using ButtonActivate = ralsavik.gui.Component.ButtonActivate;

namespace Fortius.screen.cosmos
{
    public class ScreenProgramSelectImport: UIScreen
    {
        /// <summary>
        /// NONE is ordinary picking; REMOVE turns the next program pick into a delete request.
        /// </summary>
        protected enum Action
        {
            NONE,
            REMOVE
        };

        private Table my_type_table;
        private Table my_program_table;
        private Table my_selection_table;
        protected HeightsMap my_heightsmap;
        protected AimFont my_font;
        protected PushButton my_remove_button;

        /// <summary>
        /// True only when on_program_highlight last ran in NONE mode on a non-empty list;
        /// on_button_right adds nothing while it is false.
        /// </summary>
        private bool my_program_is_selected = false;

        protected Action my_action = Action.NONE;

        protected Icons my_icons = new Icons();

        public ScreenProgramSelectImport()
        {
        }

        public override bool Init()
        {
            if (!Init(Language.get_text("selectieprogrammaimport.naam")))
            {
                return false;
            }

            this.add_push_button(Language.get_text("selectieprogrammaimport.knop.0")).on_activate += new ButtonActivate(on_import);
            // Kept in a field so REMOVE mode can make it unselectable and set_no_action can
            // restore it.
            my_remove_button = this.add_push_button(Language.get_text("selectieprogrammaimport.knop.1"));
            my_remove_button.on_activate += new ButtonActivate(on_remove);   
            this.add_push_button(Language.get_text("selectieprogrammaimport.knop.2")).on_activate += new ButtonActivate(on_close);

            // Four type rows whose index is cast to and from TrainRoute.Type, so their order must
            // match the enum's order.
            my_type_table = new Table(70, 710, 270, 280);
            my_type_table.add_column_width(200);
            ArrayList l = new ArrayList();
            l.Add(Language.get_text("trainingsprogramma.info.0"));
            my_type_table.add_row(l);
            l = new ArrayList();
            l.Add(Language.get_text("trainingsprogramma.info.1"));
            my_type_table.add_row(l);
            l = new ArrayList();
            l.Add(Language.get_text("trainingsprogramma.info.2"));
            my_type_table.add_row(l);
            l = new ArrayList();
            l.Add(Language.get_text("trainingsprogramma.info.3"));
            my_type_table.add_row(l);
            this.add_control(my_type_table);
            my_type_table.on_select_change += new Table.SelectChange(on_type_change);
            my_type_table.on_select_highlight += new Table.SelectChange(on_type_change);

            // Name column, then a distance column and a time column, one of which
            // update_programs_table leaves blank for each route.
            my_program_table = new Table(340, 710, 800, 460);
            my_program_table.add_column_width(300);
            my_program_table.add_column_width(185);
            my_program_table.add_column_width(185);
            l = new ArrayList();
            l.Add(Language.get_text("trainingsprogramma.info.4"));
            l.Add(Language.get_text("trainingsprogramma.info.5"));
            l.Add(Language.get_text("trainingsprogramma.info.6"));
            my_program_table.add_row(l);
            this.add_control(my_program_table);
            // A highlight acts only when no action is armed, so in REMOVE mode moving the cursor
            // over a route opens no delete dialog; a pick does.
            my_program_table.on_select_change += new Table.SelectChange(on_program_highlight);
            my_program_table.on_select_highlight += new Table.SelectChange(on_highlight_program);
            my_program_table.on_activate += new ButtonActivate(on_button_right);
        
            DirectionButton e = new DirectionButton(960, 300, DirectionButton.Type.RIGHT);
            this.add_control(e);
            e.on_activate += new ButtonActivate(on_button_right);
            e = new DirectionButton(960, 400, DirectionButton.Type.LEFT);
            this.add_control(e);
            e.on_activate += new ButtonActivate(on_button_left);

            my_selection_table = new Table(1100, 120, 450, 600);
            my_selection_table.add_column_width(200);
            l = new ArrayList();
            l.Add(Language.get_text("selectieprogrammaimport.info.4"));
            my_selection_table.add_row(l);
            this.add_control(my_selection_table);

            my_heightsmap = new HeightsMap(70, 120, false, true);
            this.add_control(my_heightsmap);

            my_font = new AimFont(MenuApp.instance().ConsoleFont);
            my_font.set_size(1.5);
            my_icons.init();

            my_is_init = true;
            return true;
        }

        public override void restart()
        {
            // cosmos
            Cosmos direct = Cosmos.instance();
            direct.clear_selected();

            // Reloads the program lists from Cosmos before any table is rebuilt from them.
            direct.read_programs();

            SingleRoute p = direct.get_selected_program();
            // With no selected program, the type and row are not restored; update_selection_table
            // below still rebuilds the list for the current type row.
            if (p != null)
            {
                // Unlike on the export screen, Cosmos's index is used as the row directly, with no
                // counting of route kinds.
                int index_in_type = direct.get_selected_program_index_in_type();
                my_type_table.set_selection((int)p.type);
                // The type is set and the list rebuilt before the row is selected, so the row
                // index points into the new list.
                on_type_change((int)p.type);
                my_program_table.set_selection(index_in_type);
                on_program_highlight(my_program_table.get_selection());
            }

            // The picks start empty each time the screen opens; update_selection_table then
            // rebuilds both tables to match.
            direct.clear_selected_programs();
            update_selection_table();
            base.restart();
        }

        /// <summary>
        /// Switching type while REMOVE is armed disarms it first, so the rebuild, which ends in
        /// on_program_highlight, updates the highlight instead of opening the delete dialog.
        /// </summary>
        protected void on_type_change(int i)
        {
            if (my_action == Action.REMOVE)
            {
                set_no_action();
            }
            this.update_programs_table();
        }

        /// <summary>
        /// Follows my_action: in NONE it syncs Cosmos's selected program and the height map with
        /// the highlighted row; in REMOVE it opens the delete dialog for that row.
        /// </summary>
        protected void on_program_highlight(int i)
        {
            switch (my_action)
            {
                case Action.NONE:
                    // An empty list shows a freshly built blank SingleRoute in the height map and
                    // clears the flag, so no stale profile remains and the right arrow does
                    // nothing.
                    if (my_program_table.get_size() == 0)
                    {
                        my_heightsmap.set_program(new SingleRoute(TrainRoute.Type.TEST, TrainRoute.LengthType.DISTANCE));
                        my_program_is_selected = false;
                    }
                    else
                    {
                        my_program_is_selected = true;
                        Cosmos direct = Cosmos.instance();
                        // Column 0 holds the program name, which Cosmos looks up; the height map
                        // then shows Cosmos's selected program.
                        direct.select_program(my_program_table.get_selected(0));
                        my_heightsmap.set_program(direct.get_selected_program());

                        if (i < 0)
                        {
                            my_heightsmap.set_visible(false);
                        }
                        else
                        {
                            my_heightsmap.set_visible(true);
                        }
                    }
                    break;
                case Action.REMOVE:
                    open_remove_dialog();
                    break;
            }
        }

        protected void on_highlight_program(int i)
        {
            if (my_action == Action.NONE)
            {
                on_program_highlight(i);
            }
        }

        /// <summary>
        /// A negative selection means no pick is highlighted, so nothing is removed.
        /// </summary>
        protected void on_button_left()
        {
            if (my_selection_table.get_selection() < 0)
            {
                return;
            }
            Cosmos.instance().remove_selected_program_at(my_selection_table.get_selection());
            update_selection_table();
        }

        protected void on_button_right()
        {
            // While Remove is armed, the Enter that picks a program only asks about its removal.
            if (!my_program_is_selected || my_action != Action.NONE)
            {
                return;
            }
            // Adds Cosmos's currently selected program to its pick list; the tables are rebuilt
            // only when the add succeeds.
            if (Cosmos.instance().add_selected_program(Cosmos.instance().get_selected_program()))
            {
                update_selection_table();
            }
        }

        /// <summary>
        /// Lists every program of the chosen type that Cosmos has not yet picked, with name,
        /// distance and time columns filled as on the export screen.
        /// </summary>
        protected void update_programs_table()
        {
            my_program_table.clear();

            foreach (SingleRoute r in Cosmos.instance().get_programs_of_type((TrainRoute.Type)my_type_table.get_selection()))
            {
                if (!Cosmos.instance().programma_is_selected(r))
                {
                    ArrayList l = new ArrayList();
                    l.Add(r.name);
                    // Distance routes show miles or kilometres, following the system option, with
                    // a blank time column; other routes show total_length as a time in the third
                    // column.
                    if (r.length_type == TrainRoute.LengthType.DISTANCE)
                    {
                        if (CoreSettings.instance().my_system_options.my_is_in_miles)
                        {
                            l.Add(StringFormatter.format_mi_from_meters(r.total_length) + " mi");
                        }
                        else
                        {
                            l.Add(StringFormatter.format_km_from_meters(r.total_length) + " km");
                        }
                        l.Add("");
                    }
                    else
                    {
                        l.Add("");
                        l.Add(StringFormatter.format_time(r.total_length, true));
                    }
                    my_program_table.add_row(l);
                }
            }

            // Re-syncs the selected program with the rebuilt list; because this goes through
            // on_program_highlight it follows my_action, so callers disarm REMOVE first when they
            // mean only to refresh.
            this.on_program_highlight(my_program_table.get_selection());
        }

        /// <summary>
        /// Rebuilds the picks from Cosmos, then the program list, so a program leaves or returns to
        /// the middle table.
        /// </summary>
        protected void update_selection_table()
        {
            my_selection_table.clear();

            foreach (SingleRoute r in Cosmos.instance().get_selected_programs())
            {
                ArrayList l = new ArrayList();
                l.Add(r.name);
                my_selection_table.add_row(l);
            }
            my_selection_table.validate_selection();
            this.update_programs_table();
        }

        protected void on_import()
        {
            // Imports Cosmos's picks, then rebuilds both tables from the picks Cosmos holds
            // afterwards.
            Cosmos.instance().import_selected_programs();
            this.update_selection_table();
        }

        protected void on_remove()
        {
            // Arms REMOVE and makes the Remove button unselectable until set_no_action restores
            // it.
            my_action = Action.REMOVE;
            my_remove_button.set_selectable(false);
        }

        public override void draw(Device device)
        {
            base.draw(device);

            // Draws an icon only for type rows 0 to 2; row 3, or no selection, draws none.
            switch (my_type_table.get_selection())
            {
                case 0:
                    my_icons.draw(15, 90, 950, 1.0);
                    break;
                case 1:
                    my_icons.draw(13, 90, 950, 1.0);
                    break;
                case 2:
                    my_icons.draw(2, 90, 950, 1.0);
                    break;
            }

            // Reversed from the export screen: "Cosmos" sits above the program list and "PC" above
            // the selection table.
            my_font.draw("Cosmos", 660, 60, Color.FromArgb(47, 0, 113));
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
        /// The focused control is reset to normal and the focus index set to 0 before the dialog is
        /// built. Its first button confirms through on_remove_ok and its second cancels, and
        /// select(0) is called once both are in place.
        /// </summary>
        protected void open_remove_dialog()
        {
            GetSelectedControl().set_state(Component.State.NORMAL);
            m_selectedcontrol = 0;
            my_dialog = new Dialog(700, 200);
            my_dialog.set_text(Language.get_text("janeedialoog.dialoog.3"));

            PushButton button = new PushButton(50, 170);
            button.set_caption(Language.get_text("janeedialoog.knop.0"));
            button.set_state(Component.State.NORMAL);
            button.on_activate += new ButtonActivate(on_remove_ok);
            my_dialog.add_button(button);

            button = new PushButton(400, 170);
            button.set_caption(Language.get_text("janeedialoog.knop.1"));
            button.set_state(Component.State.NORMAL);
            button.on_activate += new ButtonActivate(on_remove_cancel);
            my_dialog.add_button(button);

            this.select(0);
        }

        protected void on_remove_ok()
        {
            Cosmos direct = Cosmos.instance();
            // Deletes by type and program-table row before on_type_change, so the rebuilt list no
            // longer holds the program; on_type_change also disarms REMOVE before rebuilding, so
            // the rebuild does not reopen this dialog.
            direct.remove_programma((TrainRoute.Type)my_type_table.get_selection(), my_program_table.get_selection());
            on_type_change(my_type_table.get_selection());
            set_no_action();
            // Clearing my_dialog closes it; the cancel handler does the same after disarming.
            my_dialog = null;
        }

        protected void on_remove_cancel()
        {
            set_no_action();
            my_dialog = null;
        }
    }
}
