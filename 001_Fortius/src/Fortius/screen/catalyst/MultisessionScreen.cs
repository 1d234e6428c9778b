/*
 * Lets the user build a multi-route program out of single routes of one Catalyst type. A
 * right-hand table lists the candidate routes, a left-hand table lists the routes already in
 * my_multiroute, and two heights maps show the chosen candidate and the whole combination. The
 * Insert and Remove buttons arm an action in my_action, and the next row choice then inserts or
 * removes at that row; activating a candidate row appends it directly. After the first route is
 * added, the candidate list narrows to routes with the same length type. Closing with a non-empty
 * multiroute asks to save, then asks for a unique name before saving and registering the program
 * with Catalyst.
 */
using System;
using System.Collections;
using System.Drawing;
using Microsoft.DirectX.Direct3D;

using ralsavik.gui;
using Fortius.core;
using Fortius.core.common;
using Fortius.core.catalyst;

namespace Fortius.screen.catalyst
{
    public class MultisessionScreen : UIScreen
    {
        /// <summary>
        /// The left map shows the whole multiroute with the selected part highlighted; the right
        /// map shows the candidate route chosen in the route table.
        /// </summary>
        protected HeightsMap my_left_heightsmap;
        protected HeightsMap my_right_heightsmap;
        /// <summary>
        /// When NONE, table choices only preview. INSERT or REMOVE applies to the next row that is
        /// chosen.
        /// </summary>
        protected Action my_action = Action.NONE;
        protected PushButton my_ok_button;
        /// <summary>
        /// One row per route in my_multiroute, numbered from 1 by update_multisession.
        /// </summary>
        private Table my_multi_table;
        /// <summary>
        /// Candidate single routes, each with a name and a length or time column.
        /// </summary>
        private Table my_parcours_table;
        protected PushButton my_insert_button;
        protected PushButton my_remove_button;
        protected EditButton my_dialog_name;
        /// <summary>
        /// Set by the caller before restart. restart, draw and on_close all read it, so a null
        /// value throws there.
        /// </summary>
        public MultiRoute my_multiroute = null;
        /// <summary>
        /// True when the last route choice inserted the route, so the activation of the same Enter
        /// does not append it again.
        /// </summary>
        protected bool my_inserted = false;
        protected Icons my_icons = new Icons();
        /// <summary>
        /// Used only in draw, for the total length line.
        /// </summary>
        protected AimFont my_font;

        protected enum Action
        {
            NONE,
            REMOVE,
            INSERT
        }

        /// <summary>
        /// Base Init(name) replaces the control list, so it must run before any control is added.
        /// Controls go in the order that SelectNextControl walks, which puts the multi table at
        /// index 0, where restart puts focus.
        /// </summary>
        public override bool Init()
        {
            if (!Init(Language.get_text("catalystmultisession.naam"))) return false;

            my_multi_table = new Table(40,725,400,400);
            my_multi_table.add_column_width(100);
            ArrayList headers = new ArrayList();
            headers.Add(Language.get_text("rlvmultisession.info.0"));
            my_multi_table.add_row(headers);
            add_control(my_multi_table);
            my_multi_table.on_select_change += on_multi_change;
            my_multi_table.on_select_highlight += on_multi_highlight;

            my_parcours_table = new Table(430,725,700,400);
            my_parcours_table.add_column_width(430);
            my_parcours_table.add_column_width(180);
            headers = new ArrayList();
            headers.Add(Language.get_text("catalystmultisession.info.1"));
            headers.Add(Language.get_text("catalystmultisession.info.2"));
            my_parcours_table.add_row(headers);
            add_control(my_parcours_table);
            my_parcours_table.on_select_change += on_parcours_change;
            my_parcours_table.on_select_highlight += on_parcours_highlight;
            // Activating a candidate row appends it unless the same choice has already inserted it
            // (see my_inserted).
            my_parcours_table.on_activate += on_append;

            // add_push_button stacks these buttons at the right edge; the third one, like the OK
            // button, leads to on_close.
            my_insert_button = add_push_button(Language.get_text("rlvmultisession.knop.0"));
            my_insert_button.on_activate += on_insert;
            my_remove_button = add_push_button(Language.get_text("rlvmultisession.knop.1"));
            my_remove_button.on_activate += on_remove;
            add_push_button(Language.get_text("rlvmultisession.knop.2")).on_activate += on_close;

            my_ok_button = new PushButton(35,635);
            my_ok_button.set_caption("OK");
            my_ok_button.on_activate += on_close;
            add_control(my_ok_button);


            my_left_heightsmap = new HeightsMap(6,50, false, true);
            add_control(my_left_heightsmap);
            my_right_heightsmap = new HeightsMap(754,50, false, true);
            add_control(my_right_heightsmap);
            my_font = new AimFont(MenuApp.instance().ConsoleFont);

            // Reported through is_init() so callers can tell that this screen is built.
            my_is_init = true;
            return true;
        }

        /// <summary>
        /// on_insert and on_remove make their own button unselectable while armed, so disarming
        /// makes both selectable again.
        /// </summary>
        protected void set_no_action()
        {
            my_action = Action.NONE;
            my_remove_button.set_selectable(true);
            my_remove_button.set_state(Component.State.NORMAL);
            my_insert_button.set_selectable(true);
            my_insert_button.set_state(Component.State.NORMAL);
        }

        public override void restart()
        {
            // Base restart resets every control and focuses index 0 before the tables are
            // refilled.
            base.restart();
            update_route_table();
            set_no_action();
        }

        /// <summary>
        /// Rebuilds the candidate list. While the multiroute is empty, every SingleRoute of its
        /// type is shown. Once it has routes, only those with its length_type are shown, so after a
        /// distance route is added, time-based routes drop out.
        /// </summary>
        protected void update_route_table()
        {
            my_parcours_table.clear();
            ArrayList row;
            ArrayList new_list = new ArrayList();
            if (my_multiroute.programs.Count > 0)
            {
                foreach (TrainRoute route in Catalyst.instance().get_programs_of_type(my_multiroute.type))
                {
                    if (route.length_type == my_multiroute.length_type
                    && route is SingleRoute)
                    {
                        new_list.Add(route);
                    }
                }
            }
            else
            {
                foreach (TrainRoute route in Catalyst.instance().get_programs_of_type(my_multiroute.type))
                {
                    if (route is SingleRoute)
                    {
                        new_list.Add(route);
                    }
                }
            }

            // new_list holds only SingleRoute objects, so the cast in this loop holds.
            foreach (SingleRoute route in new_list)
            {
                row = new ArrayList();
                row.Add(route.name);
                // Distance routes are shown in miles or kilometres according to the system option;
                // any other length type is formatted as a time.
                if (route.length_type == TrainRoute.LengthType.DISTANCE)
                {
                    if (CoreSettings.instance().my_system_options.my_is_in_miles)
                    {
                        row.Add(StringFormatter.format_mi_from_meters(route.total_length) + " mi");
                    }
                    else
                    {
                        row.Add(StringFormatter.format_km_from_meters(route.total_length) + " km");
                    }
                }
                else
                {
                    row.Add(StringFormatter.format_time(route.total_length, true));
                }
                my_parcours_table.add_row(row);
            }           
            my_left_heightsmap.set_program(my_multiroute);
            update_multisession();
            // Selecting the first candidate and calling on_parcours_change makes the right map and
            // Catalyst's selected program match that row.
            if (my_parcours_table.get_size() > 0)
            {
                my_parcours_table.set_selection(0);
                on_parcours_change(0);
            }
        }

        /// <summary>
        /// Refills the numbered multi table, for example "1. name", and redraws the left map. It
        /// then calls on_multi_change itself so the highlight is recomputed for the new selection.
        /// </summary>
        protected void update_multisession()
        {
            my_multi_table.clear();
            ArrayList row;
            int counter = 1;
            foreach (SingleRoute route in my_multiroute.programs)
            {
                row = new ArrayList();
                row.Add(counter + ". " + route.name);
                my_multi_table.add_row(row);
                counter ++;
            }
            my_left_heightsmap.set_program(my_multiroute);
            my_multi_table.set_selection(my_multi_table.get_size());
            on_multi_change(my_multi_table.get_size());
        }

        /// <summary>
        /// Highlight moves act only when no action is armed; an armed action waits for a row to
        /// be chosen.
        /// </summary>
        protected void on_multi_highlight(int selected_nr)
        {
            if (my_action == Action.NONE)
            {
                on_multi_change(selected_nr);
            }
        }

        /// <summary>
        /// Same rule as on_multi_highlight: while an action is armed, highlighting a row does
        /// nothing.
        /// </summary>
        protected void on_parcours_highlight(int i)
        {
            if (my_action == Action.NONE)
            {
                on_parcours_change(i);
            }
        }

        /// <summary>
        /// A row choice in the multi table; what it does depends on the armed action.
        /// </summary>
        public void on_multi_change(int selected_nr)
        {
            switch(my_action)
            {
                case Action.NONE:
                    // Sums the lengths of the routes before the selected one to get its start. For
                    // lengths 5000, 3000 and 2000 with selection 2, the highlight runs from 8000
                    // to 10000. The loop uses the table's current selection, not selected_nr.
                    int position = 0; int counter = 0;
                    foreach (SingleRoute route in my_multiroute.programs)
                    {
                        if (counter == my_multi_table.get_selection())
                        {
                        my_left_heightsmap.set_highlight(position, position + route.total_length);
                        break;
                        }
                        counter ++;
                        position += route.total_length;
                    }
                    break;
                // Inserts Catalyst's currently selected route at the chosen row.
                case Action.INSERT:
                    if (Catalyst.instance().selected_program is SingleRoute)
                    {
                        my_multiroute.insert_program((SingleRoute)Catalyst.instance().selected_program,
                                                     selected_nr);
                        // Disarming before update_route_table matters: that method calls
                        // on_parcours_change, which would append the route again if INSERT were
                        // still armed.
                        set_no_action();
                        //check for first program:
                        if (my_multiroute.programs.Count == 1)
                        {
                            update_route_table();
                            update_parcours_header();
                        }
                    }
                    set_no_action();
                    update_multisession();
                    break;
                case Action.REMOVE:
                    // The chosen row number is applied to the program list with -=. If the list
                    // ends up empty, the candidate table is rebuilt without the length-type
                    // filter.
                    my_multiroute.program -= selected_nr;
                    set_no_action();
                    if (my_multiroute.programs.Count == 0)
                    {
                        update_route_table();
                    }
                    update_multisession();
                    break;
            }
        }

        /// <summary>
        /// Makes the chosen candidate Catalyst's selected program and shows it in the right map.
        /// The table lists only SingleRoutes, so the cast holds.
        /// </summary>
        protected void on_parcours_change(int i)
        {
            i += 2;
            Catalyst.instance().select_program(my_parcours_table.get_selected(0));
            SingleRoute single_route = (SingleRoute)Catalyst.instance().selected_program;
            my_right_heightsmap.set_program(single_route);
            
            // True only when this choice appended the route under an armed INSERT; on_append
            // checks it so the same activation does not append a second time.
            my_inserted = my_action == Action.INSERT;
            if (my_action == Action.INSERT)
            {
                if (Catalyst.instance().selected_program is SingleRoute)
                {
                    my_multiroute.program += (SingleRoute)Catalyst.instance().selected_program;
                    // Disarmed before update_route_table for the same reason as in
                    // on_multi_change.
                    set_no_action();
                    //check for first program:
                    if (my_multiroute.programs.Count == 1)
                    {
                        update_route_table();
                        update_parcours_header();
                    }
                }
                set_no_action();
                update_multisession();
            }
        }

        /// <summary>
        /// The second column title follows the multiroute's length type: info.2 for distance,
        /// info.3 otherwise.
        /// </summary>
        public void update_parcours_header()
        {
            ArrayList title = new ArrayList();
            title.Add(Language.get_text("catalystmultisession.info.1"));
            if (my_multiroute.length_type == TrainRoute.LengthType.DISTANCE)
            {
                title.Add(Language.get_text("catalystmultisession.info.2"));
            }
            else
            {
                title.Add(Language.get_text("catalystmultisession.info.3"));
            }
            my_parcours_table.set_title(title);
        }

        /// <summary>
        /// Arms INSERT. The remove button is made selectable again, so arming one action replaces
        /// the other.
        /// </summary>
        public void on_insert()
        {
            my_remove_button.set_selectable(true);
            my_remove_button.set_state(Component.State.NORMAL);
            my_action = Action.INSERT;
            my_insert_button.set_selectable(false);
        }

        /// <summary>
        /// Appends the selected candidate to the end of the multiroute. my_inserted stays set until
        /// the next on_parcours_change, so until then this method does nothing.
        /// </summary>
        public void on_append()
        {
            if (my_inserted)
                return;
            if (Catalyst.instance().selected_program is SingleRoute)
            {
                my_multiroute.program +=
                        (SingleRoute)Catalyst.instance().selected_program;
                //check for first program:
                if (my_multiroute.programs.Count == 1)
                {
                    update_route_table();
                    update_parcours_header();
                }
            }
            update_multisession();
        }

        /// <summary>
        /// Remove cannot be armed on an empty multiroute.
        /// </summary>
        public void on_remove()
        {
            if (my_multiroute.programs.Count == 0)
                return;
            my_insert_button.set_selectable(true);
            my_insert_button.set_state(Component.State.NORMAL);
            my_action = Action.REMOVE;
            my_remove_button.set_selectable(false);
        }

        /// <summary>
        /// Escape also reaches this through the base HandleKey. An empty multiroute leaves the
        /// screen without asking.
        /// </summary>
        protected override void on_close()
        {
            set_no_action();
            if (my_multiroute.programs.Count > 0)
            {
                open_save_dialog();
            }
            else
            {
                base.on_close();
            }
        }

        /// <summary>
        /// While my_dialog is set, the base class sends focus and input to the dialog's controls,
        /// so select(0) focuses the first selectable dialog button.
        /// </summary>
        protected void open_save_dialog()
        {
            my_dialog = new Dialog(700,300);
            my_dialog.set_text(Language.get_text("janeedialoog.dialoog.6"));
            PushButton yes = new PushButton(50, 270);
            yes.set_caption(Language.get_text("janeedialoog.knop.0"));
            yes.set_state(Component.State.NORMAL);
            yes.on_activate += on_save_ok;
            my_dialog.add_button(yes);
            PushButton cancel = new PushButton(400, 270);
            cancel.set_caption(Language.get_text("janeedialoog.knop.1"));
            cancel.set_state(Component.State.NORMAL);
            cancel.on_activate += on_save_cancel;
            my_dialog.add_button(cancel);
            select(0);
        }

        /// <summary>
        /// The save dialog is cleared before the name dialog replaces it.
        /// </summary>
        protected void on_save_ok()
        {
            my_dialog = null;
            open_name_dialog(Language.get_text("trainingsprogrammanieuw.dialoog.0"));
        }

        protected void on_save_cancel()
        {
            my_dialog = null;
            base.on_close();
        }

        /// <summary>
        /// The name field is limited to 16 characters. The dialog stays open until a valid name or
        /// Cancel.
        /// </summary>
        protected void open_name_dialog(string text)
        {
            my_dialog = new Dialog(700,300);
            my_dialog.set_text(text);
            PushButton ok_button = new PushButton(100, 270);
            ok_button.set_caption("OK");
            ok_button.set_state(Component.State.NORMAL);
            ok_button.on_activate += on_name_ok;
            my_dialog.add_button(ok_button);
            PushButton cancel_button = new PushButton(450, 270);
            cancel_button.set_caption("Cancel");
            cancel_button.set_state(Component.State.NORMAL);
            cancel_button.on_activate += on_name_cancel;
            my_dialog.add_button(cancel_button);
            my_dialog_name = new EditButton(60, 170, Language.get_text("trainingsprogrammanieuw.knop.3"), "");
            my_dialog_name.set_max_charcount(16);
            my_dialog_name.set_value_width(340);            
            my_dialog.add_control(my_dialog_name);
            select(0);
        }

        /// <summary>
        /// A blank or all-whitespace name keeps the dialog open. A name Catalyst already knows
        /// reopens the dialog with the quoted name and a notice in front of the prompt. Otherwise
        /// the multiroute is named, saved, added to Catalyst with += and selected, and the screen
        /// closes.
        /// </summary>
        protected void on_name_ok()
        {
            if (my_dialog_name.get_value().Trim() == "")
            {
                return;
            }
            my_dialog = null;
            if (Catalyst.instance().get_program(my_dialog_name.get_value()) != null)
            {
                open_name_dialog("\"" + my_dialog_name.get_value() + "\" " + Language.get_text("trainingsprogrammanieuw.dialoog.1") + "\n" + Language.get_text("trainingsprogrammanieuw.dialoog.0")); 
                return;
            }
            my_multiroute.name = my_dialog_name.get_value();
            my_multiroute.save();
            Catalyst.instance().program_no_crc += my_multiroute;
            Catalyst.instance().select_program(my_multiroute.name);

            base.on_close();
        }

        /// <summary>
        /// Closes only the name dialog; the screen and the multiroute stay as they are.
        /// </summary>
        protected void on_name_cancel()
        {
          my_dialog = null;
        }

        /// <summary>
        /// The total length or time of the combination is drawn only when it has routes. Controls
        /// come last so that an open dialog lands on top.
        /// </summary>
        public override void draw(Device device)
        {
            draw_background();
            if (my_multiroute.programs.Count > 0)
            {
                string dist_time = "";
                if (my_multiroute.length_type == TrainRoute.LengthType.DISTANCE)
                {
                    dist_time = StringFormatter.format_distance(my_multiroute.total_length);
                    my_font.draw(Language.get_text("catalystmultisession.info.2") + ": " + dist_time, 400, 650,
                       Color.FromArgb(255,255,255));
                }
                else
                {
                    dist_time = StringFormatter.format_time(my_multiroute.total_length, true);
                    my_font.draw(Language.get_text("catalystmultisession.info.3") + ": " + dist_time, 400, 650,
                       Color.FromArgb(255,255,255));
                }
            }
            draw_controls(device);
        }
    }
}
