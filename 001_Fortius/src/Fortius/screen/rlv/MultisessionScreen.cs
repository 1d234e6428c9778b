/*
 * Builds a multi-session route by chaining part routes of the selected real-life video. The left
 * table and heights map show the MultiRoute handed in through set_multiroute. The right table and
 * heights map list and preview the parts of RealLifeVideo.instance().selected_video. The insert
 * and remove buttons only arm an action in my_action; the next choice in a table carries it out,
 * then set_no_action and update_multisession rebuild the view. Activating a part row appends it.
 * Closing with a non-empty session asks whether to save and then asks for a name. draw shows the
 * session total as a distance or a time.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.DirectX.Direct3D;
using ralsavik.gui;
using Fortius.core;
using Fortius.core.catalyst;
using Fortius.core.rlv;

namespace Fortius.screen.rlv
{
	/// <summary>
	/// Summary description for MultisessionScreen.
	/// </summary>
	public partial class MultisessionScreen : UIScreen
	{
        //--- variables -----------------------------------------------------------
        protected HeightsMap my_left_heightsmap;
        /// <summary>
        /// Shows the chosen part's profile with that part's own span highlighted; the left map
        /// shows the whole session.
        /// </summary>
        protected HeightsMap my_right_heightsmap;
        /// <summary>
        /// Must be set through set_multiroute before restart or draw, since both dereference it
        /// without a null check.
        /// </summary>
        protected Fortius.core.rlv.MultiRoute my_multiroute = null;

        protected static Texture my_video_texture = null;

        //--- multisession-actions -----------------------------------------------
        protected enum Action 
        {
            /// <summary>
            /// With NONE, table moves only update the highlights; INSERT and REMOVE are armed by
            /// the buttons and carried out by the next selection.
            /// </summary>
            NONE,
            REMOVE,
            INSERT
        }

        //--- variables ----------------------------------------------------------
        protected Action my_action;
        /// <summary>
        /// True when the last section choice inserted the section, so the activation of the same
        /// Enter does not append it again.
        /// </summary>
        protected bool my_inserted = false;

        //--- components ---------------------------------------------------------
        protected PushButton my_ok_button;
        /// <summary>
        /// on_multi_change treats this table's selection as an index into my_multiroute.partroutes.
        /// </summary>
        Table my_multi_table;
        Table my_parcours_table;
        protected PushButton my_insert_button;
        protected PushButton my_remove_button;
        protected AimFont my_font;

        /// <summary>
        /// Name field of the name dialog, capped at 16 characters.
        /// </summary>
        protected EditButton my_dialog_name;

		//--- constructors -------------------------------------------------------

		//--- initer -------------------------------------------------------------
        /// <summary>
		/// initialises catalyst-multisessionscreen
		/// <returns>true if successful othewise false<returns>
		/// </summary>
        public MultisessionScreen()
        {
        }
		/// <summary>
		/// Returns false without building any control when the base Init fails; otherwise creates
		/// every control at fixed pixel positions and marks the screen initialised.
		/// </summary>
		public override bool Init ()  
		{
			if (!Init (Language.get_text ("rlvmultisession.naam")))
				return false;

            my_multi_table = new Table (40, 725, 400, 400);
            my_multi_table.add_column_width(100);
            System.Collections.ArrayList tijd_title = new System.Collections.ArrayList();
            tijd_title.Add(Language.get_text("rlvmultisession.info.0"));
            my_multi_table.add_row(tijd_title);
            add_control(my_multi_table);
            // Both change and highlight are wired, but the highlight handler only acts while no
            // action is armed.
            my_multi_table.on_select_change += new Table.SelectChange(on_multi_change);
            my_multi_table.on_select_highlight += new Table.SelectChange(on_multi_highlight);

            my_parcours_table = new Table(430, 725, 700, 400);
            my_parcours_table.add_column_width(430);
            my_parcours_table.add_column_width(180);
            System.Collections.ArrayList parcours_title = new System.Collections.ArrayList();
            parcours_title.Add(Language.get_text("rlvmultisession.info.1"));
            parcours_title.Add(Language.get_text("rlvmultisession.info.2"));
            my_parcours_table.add_row(parcours_title);
            add_control(my_parcours_table);
            my_parcours_table.on_select_change += new Table.SelectChange(on_parcours_change);
            my_parcours_table.on_select_highlight += new Table.SelectChange(on_parcours_highlight);
            // Activating a section appends it straight to the end of the session, bypassing the
            // insert/remove modes, unless the Enter that activates it has just inserted it.
            my_parcours_table.on_activate += new Component.ButtonActivate(on_append);

            // create buttons
            my_insert_button = add_push_button (Language.get_text ("rlvmultisession.knop.0"));
            // The button only arms INSERT; the insertion itself happens on the next table choice.
            my_insert_button.on_activate += new Component.ButtonActivate (on_insert);

            my_remove_button = add_push_button (Language.get_text ("rlvmultisession.knop.1"));
            my_remove_button.on_activate += new Component.ButtonActivate (on_remove);

            // This button and the OK button both lead to on_close, so each passes through the save
            // prompt.
            PushButton dummy;
			dummy = add_push_button (Language.get_text ("rlvmultisession.knop.2"));
            dummy.on_activate += new Component.ButtonActivate (on_close);

            my_ok_button = new PushButton (35, 635);
            my_ok_button.set_caption ("OK");
            my_ok_button.on_activate += new Component.ButtonActivate (on_close);
            add_control (my_ok_button);

            my_left_heightsmap = new HeightsMap(6, 50, false, false);
            my_left_heightsmap.set_draw_block_borders(false);
            add_control(my_left_heightsmap);

            my_right_heightsmap = new HeightsMap (754, 50, false, false);
			my_right_heightsmap.set_draw_block_borders (false);
            add_control(my_right_heightsmap);

            // Used only by draw for the total-length line.
            my_font = new AimFont(MenuApp.instance().ConsoleFont);

            // Set last, so it is reached only when every control has been built.
            my_is_init = true;
            return true;
		}

        /// <summary>
        /// Disarms the pending action and makes both buttons selectable again. It runs after every
        /// completed insert or remove and on close, so no armed action survives them.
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
            base.restart();
            
            // This first call fills the left table from the current session. The call at the end
            // runs again after the part table is rebuilt and leaves the session selection on its
            // end position.
            update_multisession();

            VideoParcours parcours = RealLifeVideo.instance().selected_video;
            // Routes are reloaded before partroutes is read below, so the part table matches the
            // video's current routes.
            parcours.reload_routes();
            my_left_heightsmap.set_program(my_multiroute);
            my_parcours_table.clear();

            // The second column header follows the video's length type: a distance header for
            // DISTANCE, a time header otherwise.
            if (parcours.catalyst_programma.length_type == TrainRoute.LengthType.DISTANCE)
            {
                System.Collections.ArrayList parcours_title = new System.Collections.ArrayList();
                parcours_title.Add(Language.get_text("videoselectie.info.1"));
                parcours_title.Add(Language.get_text("videoselectie.info.2"));
                my_parcours_table.set_title(parcours_title);
            }
            else
            {
                System.Collections.ArrayList parcours_title = new System.Collections.ArrayList();
                parcours_title.Add(Language.get_text("videoselectie.info.1"));
                parcours_title.Add(Language.get_text("reallifevideo.info.5"));
                my_parcours_table.set_title(parcours_title);
            }
            
            foreach (PartRoute each in RealLifeVideo.instance().selected_video.partroutes)
            {
                System.Collections.ArrayList item = new System.Collections.ArrayList();
                item.Add(each.name);

                if (RealLifeVideo.instance().selected_video.catalyst_programma.length_type == TrainRoute.LengthType.DISTANCE)
                {
                    // The unit suffix follows the system miles option. Lengths in time mode are
                    // formatted as a time instead.
                    if (CoreSettings.instance().my_system_options.my_is_in_miles)
                        item.Add(each.get_length_string(each.total_length) + " mi");
                    else
                        item.Add(each.get_length_string(each.total_length) + " km");
                }
                else
                {
                    item.Add (StringFormatter.format_time (each.total_length, true));
                }

                my_parcours_table.add_row(item);
            }

            // Disarming first means the opening selection of part 0 below only previews it and
            // inserts nothing.
            set_no_action();

            on_parcours_change(0);
            update_multisession();
        }

        // set partroute
        protected void on_parcours_change(int i)
        {
            // A negative index, for example when nothing is selected, falls back to the first
            // part.
            if(i < 0)
                i = 0;
            RealLifeVideo.instance().selected_video.select_deelroute(i);
            my_parcours_table.set_selection(i);

            VideoParcours selected = RealLifeVideo.instance().selected_video;
            // The part is read back from the table's accepted selection rather than from i, so the
            // preview matches what the table shows.
            PartRoute selected_part = (PartRoute)selected.partroutes[my_parcours_table.get_selection()];
            my_right_heightsmap.set_program(selected_part.height_sequence);

            // Highlights where the part lies within the profile; begin and end are truncated to
            // int.
            my_right_heightsmap.set_highlight((int)selected_part.begin, (int)selected_part.end);

            // Recorded before the insert branch below resets my_action to NONE, so on_append,
            // fired by the same Enter, sees that this choice already added the part.
            my_inserted = my_action == Action.INSERT;
            if (my_action == Action.INSERT)
            {
                PartRoute my_video_pr = (PartRoute)selected.partroutes[my_parcours_table.get_selection()];
                // An armed INSERT finished from the part table appends through partroute +=, the
                // same path on_append uses. An insert at a chosen position happens only when the
                // choice is made in the session table.
                my_multiroute.partroute += my_video_pr;
                set_no_action();
                update_multisession();
            }
        }
        /// <summary>
        /// Moving through a table acts only when no insert or remove is armed; the row chosen is
        /// then the target of the action.
        /// </summary>
        protected void on_parcours_highlight(int i)
        {
            if (my_action == Action.NONE)
                on_parcours_change(i);
        }

        /// <summary>
        /// Mirrors on_parcours_highlight: an armed action waits for an explicit selection instead
        /// of firing on every move.
        /// </summary>
        protected void on_multi_highlight(int i)
        {
            if (my_action == Action.NONE)
                on_multi_change(i);
        }

        /// <summary>
        /// Rebuilds the session rows numbered from 1, for example "1. name" and "2. name", and
        /// redraws the left map. It then selects position get_size() and calls on_multi_change
        /// directly with it, so the highlight is refreshed even if the table raises no event.
        /// </summary>
        protected void update_multisession()
        {
            my_multi_table.clear();
            System.Collections.ArrayList item;
            int nr = 1;
            foreach (PartRoute part in my_multiroute.partroutes)
            {
                item = new System.Collections.ArrayList();
                item.Add(nr + ". " + part.name);
                my_multi_table.add_row(item);
                nr++;
            }
            my_left_heightsmap.set_program(my_multiroute);
            my_multi_table.set_selection (my_multi_table.get_size ());
            on_multi_change (my_multi_table.get_size ());
        }

        // selectie in multi-sessie gewijzigt
        public void on_multi_change(int selected_nr)
        {
            switch (my_action)
            {
                case Action.NONE:
                    {
                        // highligt the selected in the multi

                        int total_length_before_ride = 0;
                        // Walks the parts and adds up their lengths until it reaches the selected
                        // index. With lengths 100, 250 and 80 and selection 1, the highlight spans
                        // 100 to 351. A selection past the last part highlights nothing.
                        int index = 0;

                        foreach(PartRoute part in my_multiroute.partroutes)
                        {
                            if(index == my_multi_table.get_selection ())
                            {
                                my_left_heightsmap.set_highlight(total_length_before_ride, total_length_before_ride + part.total_length + 1);
                                break;
                            }

                            index++;
                            total_length_before_ride +=  part.total_length;
                        }
                    }
                    break;
                case Action.INSERT:
                    {
                        VideoParcours selected = RealLifeVideo.instance().selected_video;
                        PartRoute selected_part = (PartRoute)selected.partroutes[my_parcours_table.get_selection()];
                        // The part comes from the part table's selection, and the position comes
                        // from the session row just chosen.
                        my_multiroute.insert_partroute(selected_part, selected_nr);
                        set_no_action();
                        update_multisession();
                        break;
                    }
                case Action.REMOVE:
                        // partroute_at -= with the selected row index takes that entry out of the
                        // session.
                        my_multiroute.partroute_at -= my_multi_table.get_selection ();
                        set_no_action();
                        update_multisession();
                    break;
            }
        }

        // insert deelroute
        public void on_insert()
        {
            // Remove is re-enabled so the user can switch from an armed REMOVE to INSERT. Insert
            // is made unselectable while it stays armed.
            my_remove_button.set_selectable(true);
            my_remove_button.set_state(Component.State.NORMAL);

            my_action = Action.INSERT;
            my_insert_button.set_selectable(false);
        }

        /// <summary>
        /// Appends the selected part to the end of the session and refreshes. The early return
        /// skips an Enter whose selection has just inserted the part.
        /// </summary>
        public void on_append()
        {
            if (my_inserted)
                return;
            VideoParcours selected = RealLifeVideo.instance().selected_video;
            PartRoute selected_part = (PartRoute)selected.partroutes[my_parcours_table.get_selection()];
            my_multiroute.partroute += selected_part;
            update_multisession();
        }

        // remove deelroute
        public void on_remove()
        {
            // On an empty session nothing is armed and the buttons stay as they are.
            if (my_multiroute.partroutes.Count == 0)
                return;

            my_insert_button.set_selectable(true);
            my_insert_button.set_state(Component.State.NORMAL);

            my_action = Action.REMOVE;
            my_remove_button.set_selectable(false);
        }

        protected override void on_close()
        {
            // Disarms first, so an action left pending does not fire while the dialogs are open.
            set_no_action();

            if (my_multiroute.partroutes.Count > 0) // heeft multisessie
                open_save_dialog();
            else
                base.on_close();
        }

        protected void open_save_dialog()
        {
            // Yes/no prompt that replaces my_dialog: the left button goes on to the name dialog,
            // and the right button leaves without saving.
            my_dialog = new Dialog(700, 300);
            my_dialog.set_text(Language.get_text("janeedialoog.dialoog.6"));
            PushButton button_left = new PushButton(50, 270);
            button_left.set_caption(Language.get_text("janeedialoog.knop.0"));
            button_left.set_state(Component.State.NORMAL);
            button_left.on_activate += new PushButton.ButtonActivate(on_save_ok);
            my_dialog.add_button(button_left);

            PushButton button_right = new PushButton(400, 270);
            button_right.set_caption(Language.get_text("janeedialoog.knop.1"));
            button_right.set_state(Component.State.NORMAL);
            button_right.on_activate += new PushButton.ButtonActivate(on_save_cancel);
            my_dialog.add_button(button_right);
            select(0);
        }

        // dialog
        protected void on_save_ok()
        {
            // The save prompt is dropped before the name dialog is assigned to my_dialog.
            my_dialog = null;
            open_name_dialog(Language.get_text("trainingsprogrammanieuw.dialoog.0"));
        }

        protected void on_save_cancel()
        {
            // Leaving without saving keeps the edited session in the MultiRoute object but does
            // not store it under a name.
            my_dialog = null;
            // exit
            base.on_close();
        }

        protected void open_name_dialog(String text)
        {
            my_dialog = new Dialog(700, 300);
            my_dialog.set_text(text);
            PushButton button_left = new PushButton(100, 270);
            button_left.set_caption("OK");
            button_left.set_state(Component.State.NORMAL);
            button_left.on_activate += new PushButton.ButtonActivate(on_name_ok);
            my_dialog.add_button(button_left);

            PushButton button_right = new PushButton(450, 270);
            button_right.set_caption("Cancel");
            button_right.set_state(Component.State.NORMAL);
            button_right.on_activate += new PushButton.ButtonActivate(on_name_cancel);
            my_dialog.add_button(button_right);
            
            // The name field is added to the dialog after both buttons; its 16-character limit
            // caps the name on_name_ok receives.
            my_dialog_name = new EditButton(60, 170, Language.get_text("trainingsprogrammanieuw.knop.3"), "");
            my_dialog_name.set_max_charcount(16);
            my_dialog_name.set_value_width(340);
            my_dialog.add_control(my_dialog_name);
            select(0);
        }

        protected void on_name_cancel()
        {
            // Only the name dialog closes; base.on_close is not called, so the screen stays open
            // for further editing.
            my_dialog = null;
        }

        public void set_multiroute(Fortius.core.rlv.MultiRoute mr)
        {
            // The field starts as null, so MultiRoute is a reference type and the screen edits the
            // caller's object itself.
            this.my_multiroute = mr;
        }

		//--- draw ---------------------------------------------------------------
		/// <summary>
		/// draws the input screen
		/// </summary>
		/// <param name="device">device to draw on</param>
		/// <returns>nothing</returns>
		public override void draw (Device device)
		{
			draw_background ();
            VideoParcours parcours = RealLifeVideo.instance().selected_video;
            // Label and format follow the video's length type, the same test restart uses for the
            // part table header.
            if (parcours.catalyst_programma.length_type == TrainRoute.LengthType.DISTANCE)
            {
                string multiroute_length = StringFormatter.format_distance(my_multiroute.total_length);
                my_font.draw(Language.get_text("catalystmultisession.info.2") + ": " + multiroute_length, 400, 650, Color.FromArgb(255, 255, 255));
            }
            else
            {
                string multiroute_length = StringFormatter.format_time(my_multiroute.total_length, true);
                my_font.draw(Language.get_text ("catalystmultisession.info.3") + ": " + multiroute_length, 400, 650, Color.FromArgb (255, 255, 255));
            }

			draw_controls (device);
		} // draw
	} // MultisessionScreen
} // Fortius.screen.rlv
