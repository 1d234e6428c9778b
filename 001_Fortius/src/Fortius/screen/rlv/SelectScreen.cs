/*
 * Lets the user pick a real-life video and one of its routes, previews the choice in a video panel
 * and a heights map, and edits the routes: new part routes marked on the heights map, new bounds,
 * names or slope/watt percentages, and removal of routes or videos. A choice in the video table
 * goes to on_video_change, which loads the video and rebuilds the route table through
 * update_parcours_table. That rebuild calls on_parcours_change, which positions the heights map
 * and the preview. The change and remove buttons only arm my_action; the next choice in either
 * table carries it out and sets it back to NONE. Edit modes disable the other controls and add a
 * temporary OK button, which restore_buttons removes, and closing stores the chosen route in
 * MainScreen and the core settings.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using ralsavik.gui;

using Fortius.core;
using Fortius.core.catalyst;
using Fortius.core.common;
using Fortius.core.rlv;
using MultiRoute = Fortius.core.rlv.MultiRoute;
using ButtonActivate = ralsavik.gui.Component.ButtonActivate;

namespace Fortius.screen.rlv
{
    public class SelectScreen : UIScreen
    {
        // externals
        protected HeightsMap my_heightsmap;
        /// <summary>
        /// Left table: one row per video, in the same order as RealLifeVideo.instance().videos, so
        /// a row index can be passed to set_selected_video.
        /// </summary>
        private Table my_video_table = null;
        /// <summary>
        /// Right table: one row per route of the selected video, in the order of its routes list,
        /// so a row index can index that list directly (on_draw_item and on_parcours_change do
        /// this).
        /// </summary>
        private Table my_parcours_table = null;
        
        // buttons
        protected ValueButton my_percentage_button = null;
        /// <summary>
        /// Temporary OK button that exists only during an edit mode; it is created by on_parcours,
        /// change_percentage or the CHANGE branch of on_parcours_change, and removed by
        /// restore_buttons.
        /// </summary>
        protected PushButton my_ok_button = null;
        /// <summary>
        /// Kept so its armed state can be shown by making it non-selectable and then undone once
        /// the armed change has been handled.
        /// </summary>
        protected PushButton my_change_button = null; 
        /// <summary>
        /// Handled like the change button, but for an armed remove.
        /// </summary>
        protected PushButton my_remove_button = null;
        
        // dialog
        protected EditButton my_dialog_name = null;

        // panel
        protected RlvPanel my_rlv_panel = new RlvPanel(new Point(875, 304));
        
        // font
        protected AimFont my_font = null;

        /// <summary>
        /// What the next choice in a table does: NONE only selects, CHANGE edits the chosen route,
        /// REMOVE asks to delete the chosen video or route.
        /// </summary>
        protected Action my_action = Action.NONE;
        /// <summary>
        /// True when the last route choice ran an armed change or remove, so the activation of the
        /// same Enter does not close the screen.
        /// </summary>
        protected bool my_acted = false;
        protected double my_thread_param;
        /// <summary>
        /// True while no percentage edit is open. The first value change then disables the other
        /// controls and adds the OK button, and later changes only update the scaling.
        /// on_save_precent sets it back to true.
        /// </summary>
        private bool my_new_percentage = true;

        public SelectScreen()
        {
        }

        /// <summary>
        /// Builds the tables, buttons, heights map and percentage input and wires their events to
        /// the handlers below; my_is_init is set only after every control exists.
        /// </summary>
        override public bool Init()
        {
            //
            // scherm titelen
            //
            if (!base.Init(Language.get_text("videoselectie.naam")))
                return false;

            
            //
            // tabellen
            //
            
            
            my_video_table = new Table(40, 725, 400, 400);
            // A single 100-wide column holding the video names.
            my_video_table.add_column_width(100);

            ArrayList table_row = new ArrayList();
            table_row.Add(Language.get_text("videoselectie.info.0"));
            my_video_table.add_row(table_row);

            // Each video is listed by the name of its own catalyst program.
            foreach (VideoParcours video in RealLifeVideo.instance().videos)
            {
                table_row = new ArrayList();
                table_row.Add(((Route)video.catalyst_programma).name);
                my_video_table.add_row(table_row);
            }

            add_control(my_video_table);
            
            // Both a highlight (moving the cursor) and a change (choosing) end up in
            // on_video_change, but the highlight path is ignored while an action is armed.
            my_video_table.on_select_highlight += new Table.SelectChange(on_video_highlight);
            my_video_table.on_select_change += new Table.SelectChange(on_video_change);

            
            
            // Two columns: route name (430 wide) and length (180 wide), shown as distance or as
            // time depending on the video.
            my_parcours_table = new Table(430, 725, 700, 400);
            my_parcours_table.add_column_width(430);
            my_parcours_table.add_column_width(180);

            table_row = new ArrayList();
            table_row.Add(Language.get_text("videoselectie.info.1"));
            table_row.Add(Language.get_text("videoselectie.info.2"));
            my_parcours_table.add_row(table_row);

            add_control(my_parcours_table);
            
            my_parcours_table.on_select_change += new Table.SelectChange(on_parcours_change);
            my_parcours_table.on_select_highlight += new Table.SelectChange(on_parcours_highlight);
            // Activation (Enter) may close the screen; on_parcours_activate decides with my_acted.
            my_parcours_table.on_activate += new Table.ButtonActivate(on_parcours_activate);
            my_parcours_table.on_draw_item += new Table.OnDrawItem(on_draw_item);



            //
            // verschillende keuzes
            //
            add_push_button(Language.get_text("videoselectie.knop.0")).on_activate += new ButtonActivate(on_multisession);
            // Starts a new part route on the whole video; see on_parcours.
            add_push_button(Language.get_text("videoselectie.knop.1")).on_activate += new ButtonActivate(on_parcours);
            // Change and remove are kept in fields so their armed state can be shown and cleared.
            my_change_button = add_push_button(Language.get_text("videoselectie.knop.2"));
            my_change_button.on_activate += new ButtonActivate(on_change);
            my_remove_button = add_push_button(Language.get_text("videoselectie.knop.3"));
            my_remove_button.on_activate += new ButtonActivate(on_remove);
            add_push_button(Language.get_text("videoselectie.knop.4")).on_activate += new ButtonActivate(on_close);


            //
            // heightsmap
            //
            my_heightsmap = new HeightsMap(83, 20, true, false);

            // The heights map raises three events: drawing the preview area, moving its cursor (a
            // fraction of the route) and finishing a marked section, which opens the name dialog
            // just as the OK button does.
            add_control(my_heightsmap);
            my_heightsmap.on_draw_video += new HeightsMap.DrawVideo(on_video_draw);
            my_heightsmap.on_select_change += new HeightsMap.SelectChange(on_video_select_change);
            my_heightsmap.on_deelparcours_done += new HeightsMap.DeelparcoursDone(open_name_dialog);
            
            //
            // input voor het percentage dat te maken heeft na het wijzigen van een stuk
            //
            my_percentage_button = new ValueButton(430, 1120, "% slope/watt");
            // The percentage may range from -80 to 80 and moves in steps of 5.
            my_percentage_button.set_border_values(-80, 80);
            my_percentage_button.set_value_step(5, 0);
            add_control(my_percentage_button);
            
            // Every step of this value fires on_percentage_change, which copies or scales the
            // selected route and rebuilds the route table.
            my_percentage_button.on_value_change += new ValueButton.ValueChange(on_percentage_change);
            
            my_font = new AimFont(MenuApp.instance().ConsoleFont);

            my_rlv_panel.init();
            my_is_init = true;
            return true;
        }

        /// <summary>
        /// Disarms any pending action, re-enables change and remove, and reloads the currently
        /// selected video, which also rebuilds the route table. The remove-OK handlers call this
        /// after a deletion.
        /// </summary>
        override public void restart()
        {
            base.restart();

            my_action = Action.NONE;
            my_change_button.set_selectable(true);
            my_remove_button.set_selectable(true);
            on_video_change(RealLifeVideo.instance().selected_video_index);
        }

        /// <summary>
        /// Moving through a table acts only when no change or remove is armed; the row chosen is
        /// then the target of the action.
        /// </summary>
        protected void on_video_highlight(int i)
        {
            // With an action armed, moving the cursor must not trigger it; only an explicit choice
            // does.
            if (my_action == Action.NONE)
                on_video_change(i);
        }

        /// <summary>
        /// Same rule as on_video_highlight, for the route table.
        /// </summary>
        protected void on_parcours_highlight(int i)
        {
            if (my_action == Action.NONE)
                on_parcours_change(i);
        }

        /// <summary>
        /// Chooses the video at row i, or carries out an armed action against it.
        /// </summary>
        protected void on_video_change(int i)
        {
            // With NONE the video is loaded; with CHANGE a video choice only disarms (changes
            // apply to routes); with REMOVE it asks to delete the video.
            switch(my_action)
            {
                case Action.NONE:
                    RealLifeVideo.instance().set_selected_video(i);
                    my_video_table.set_selection(i);
                    
                    VideoParcours parcours = RealLifeVideo.instance().selected_video;
                    // The second column header follows the video's length type: distance-based
                    // videos show the distance title, others the time title, matching what
                    // update_parcours_table puts in that column.
                    if(((TrainRoute)parcours.catalyst_programma).length_type == TrainRoute.LengthType.AFSTAND)
                    {
                        ArrayList title_arr = new ArrayList();
                        title_arr.Add(Language.get_text("videoselectie.info.1"));
                        title_arr.Add(Language.get_text("videoselectie.info.2"));
                        my_parcours_table.set_title(title_arr);
                    }
                    else
                    {
                        ArrayList title_arr = new ArrayList();
                        title_arr.Add(Language.get_text("videoselectie.info.1"));
                        title_arr.Add(Language.get_text("reallifevideo.info.5"));
                        my_parcours_table.set_title(title_arr);
                    }

                    // The preview starts at time 0 before the route table is rebuilt;
                    // update_parcours_table then calls on_parcours_change, which may restart it at
                    // the selected route's start.
                    my_rlv_panel.start_video(RealLifeVideo.instance().selected_video.video_path, 0);
                    my_heightsmap.set_program(parcours.catalyst_programma);
                    update_parcours_table();
                    break;

                // Choosing a video while a change is armed only cancels the change.
                case Action.CHANGE:
                    my_change_button.set_selectable(true);
                    my_change_button.set_state(Component.State.NORMAL);
                    my_action = Action.NONE;
                    break;

                case Action.REMOVE:
                    RealLifeVideo.instance().set_selected_video(i);
                    // A video whose program is named "FR_Aube-Demo" is never offered for removal;
                    // an error dialog is shown instead.
                    if (((Route)RealLifeVideo.instance().selected_video.catalyst_programma).name != "FR_Aube-Demo")
                    {
                        open_video_remove_dialoog();
                    }
                    else
                    {
                        open_error_dialog(Language.get_text("reallifevideo.dialoog.0"));
                    }
                    my_remove_button.set_selectable(true);
                    my_remove_button.set_state(Component.State.NORMAL);
                    // Remove mode ends here whatever the dialog's outcome, and the routes of the
                    // video now selected are shown.
                    my_action = Action.NONE;
                    // With my_action already NONE, this recursive call takes the NONE branch and
                    // shows the chosen video's routes while the dialog stays open.
                    on_video_change(i);
                    break;
            }
        }
        
        /// <summary>
        /// Rebuilds the route rows from the selected video, then reselects its stored route index
        /// so the heights map, preview and percentage match the table.
        /// </summary>
        protected void update_parcours_table()
        {
            my_parcours_table.clear();

            ArrayList table_row = new ArrayList();
            foreach (VideoRoute routepart in RealLifeVideo.instance().selected_video.routes)
            {
                table_row = new ArrayList();
                // The label carries the percentage only when the route is scaled; for example,
                // scaling 10 shows "name 10%", and scaling 0 shows just the name.
                if(routepart.scaling == 0)
                    table_row.Add(((Route)routepart).name);
                else
                    table_row.Add(((Route)routepart).name + " " + routepart.scaling + "%");

                if(((TrainRoute)RealLifeVideo.instance().selected_video.catalyst_programma).length_type == TrainRoute.LengthType.AFSTAND)
                {
                    // Distance-based videos show the length in miles or kilometres per the system
                    // option; the unit is only a suffix on get_length_string's result.
                    if (CoreSettings.instance().my_system_options.my_is_in_miles)
                        table_row.Add(routepart.get_length_string(routepart.total_length) + " mi");
                    else
                        table_row.Add(routepart.get_length_string(routepart.total_length) + " km");
                }
                else
                {
                    // For time-based videos total_length is formatted as a time instead.
                    table_row.Add(StringFormatter.format_time(routepart.total_length, true));
                }
                    
                my_parcours_table.add_row(table_row);
            }
            
            VideoParcours parcour = RealLifeVideo.instance().selected_video;
            on_parcours_change(parcour.selected_route_index);
        }
        
        /// <summary>
        /// Chooses route i of the selected video, or carries out an armed action against it, and
        /// always ends by syncing the percentage input.
        /// </summary>
        protected void on_parcours_change(int i)
        {
            // Recorded before the switch clears my_action, so on_parcours_activate can tell that
            // this Enter was spent on an action.
            my_acted = my_action != Action.NONE;
            switch (my_action)
            {
                case Action.NONE:

                    // A negative index (such as a table with nothing selected) is treated as row
                    // 0.
                    if (i < 0) i = 0;
                    RealLifeVideo.instance().selected_video.select_route(i);
                    // Row 0 stands for the whole video: its own program with no highlight,
                    // playback from time 0.
                    if (i == 0)
                    {
                        my_heightsmap.set_program(RealLifeVideo.instance().selected_video.catalyst_programma);
                        my_parcours_table.set_selection(i);
                        my_heightsmap.set_highlight(0, 0);
                        my_rlv_panel.start_video(RealLifeVideo.instance().selected_video.video_path, 0);
                    }
                    else
                    {
                        my_parcours_table.set_selection(i);

                        VideoParcours parc = RealLifeVideo.instance().selected_video;
                        // The route is read back through the table's selection rather than i, so
                        // both must agree.
                        VideoRoute rou = ((VideoRoute)parc.routes[my_parcours_table.get_selection()]);
                        // A part route is shown as a highlighted stretch on the whole video's
                        // profile, and playback starts at the time of its begin distance.
                        if (rou is PartRoute)
                        {
                            my_heightsmap.set_program(RealLifeVideo.instance().selected_video.catalyst_programma);
                            PartRoute rou2 = (PartRoute)rou;
                            my_heightsmap.set_highlight((int)rou2.begin, (int)rou2.end);
                            my_rlv_panel.start_video(RealLifeVideo.instance().selected_video.video_path, parc.get_time_at_distance((int)rou2.begin));
                        }
                        else if (rou is MultiRoute)
                        {
                            // A multi route is shown as its own program, unhighlighted, with
                            // playback from the time at its begin distance.
                            my_heightsmap.set_program(rou);
                            my_heightsmap.set_highlight(0, 0);
                            my_rlv_panel.start_video(RealLifeVideo.instance().selected_video.video_path, parc.get_time_at_distance((int)rou.begin));
                        }
                    }
                    
                    break;

                case Action.CHANGE:
                    // Row 0, the whole video, cannot be changed; choosing it only disarms.
                    if (i > 0)
                    {
                        my_change_button.set_selectable(true);
                        my_change_button.set_state(Component.State.NORMAL);
                        VideoParcours video = RealLifeVideo.instance().selected_video;
                        video.select_route(i);
                        VideoRoute route = ((VideoRoute)video.routes[my_parcours_table.get_selection()]);

                        // A scaled route is changed by opening a percentage edit on it without
                        // copying it first (create_new false); scaling is checked before type, so
                        // a scaled part route takes this path.
                        if (route.scaling != 0)
                        {
                            change_percentage(false, route.scaling);
                            my_action = Action.NONE;
                        }
                        else if (route is PartRoute)
                        {
                            // An unscaled part route enters bound editing: everything but the
                            // heights map is disabled and its current stretch is highlighted.
                            // my_action stays CHANGE, so the OK button's open_name_dialog writes
                            // new bounds instead of creating a route.
                            PartRoute right_route = (PartRoute)route;

                            foreach (Component com in m_controllist)
                                com.enable(false);
                            my_heightsmap.enable(true);
                            my_heightsmap.set_selectable(true);
                            my_heightsmap.set_highlight((int)right_route.begin, (int)right_route.end);

                            my_ok_button = new PushButton(80, 600);
                            my_ok_button.set_caption("OK");
                            my_ok_button.on_activate += new ButtonActivate(open_name_dialog);
                            add_control(my_ok_button);
                        }
                        else if (route is MultiRoute)
                        {
                            // Multi routes are edited on their own screen, which receives the
                            // chosen route.
                            MenuApp.instance().my_screenmanager.my_rlv_multi_screen.set_multiroute((MultiRoute)route);
                            MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_rlv_multi_screen);
                            my_action = Action.NONE;
                        }
                    }
                    else
                    {
                        my_change_button.set_selectable(true);
                        my_change_button.set_state(Component.State.NORMAL);
                        my_action = Action.NONE;
                    }
                    break;

                // A remove always disarms after the dialog is opened, whatever the answer; the
                // answer arrives later through on_remove_route_ok or on_remove_route_cancel.
                case Action.REMOVE:
                    RealLifeVideo.instance().selected_video.select_route(i);
                    
                    open_remove_route_dialog();

                    my_remove_button.set_selectable(true);
                    my_remove_button.set_state(Component.State.NORMAL);
                    my_action = Action.NONE;
                    break;
            }

            // Runs for every branch, so the percentage input always shows the scaling of the route
            // now selected.
            update_percentage();
        }

        /// <summary>
        /// Draws a marker icon left of each row that holds a multi route; item_nr indexes the
        /// routes list directly, which relies on rows and routes sharing one order.
        /// </summary>
        protected void on_draw_item(int x, int y, int item_nr)
        {
            ArrayList arr = RealLifeVideo.instance().selected_video.routes;
            if (arr[item_nr] is MultiRoute)
            {
                App.SEngine.SetTexture(Resources.instance().my_image_bundle3);
                // Copies a 23x21 region of the image bundle to 27 pixels left of the row and 7
                // pixels down.
                App.SEngine.AddToBuffer(new Rectangle(547, 515, 23, 21), new Rectangle(x - 27, y + 7, 23, 21));
                App.SEngine.Render();    
            }
        }

        /// <summary>
        /// Activating a route picks it and leaves the screen, unless the same Enter ran an armed
        /// change or remove.
        /// </summary>
        protected void on_parcours_activate()
        {
            // my_acted is set by on_parcours_change on this same Enter; when it ran an action, the
            // screen must stay open.
            if (!my_acted)
                on_close();
        }

        /// <summary>
        /// Each step of the value applies the new scaling and rebuilds the rows so the label shows
        /// the new percentage; the rebuild also reselects the route and resets the input to that
        /// route's scaling.
        /// </summary>
        protected void on_percentage_change(int i)
        {
            change_percentage(true, i);
            update_parcours_table();
        }

        /// <summary>
        /// On the first call of an edit it disables every control but the percentage input, adds an
        /// OK button bound to on_save_precent and, if create_new, copies the selected route. Every
        /// call then sets the selected route's scaling to i.
        /// </summary>
        protected void change_percentage(bool create_new, int i)
        {
            VideoParcours video = RealLifeVideo.instance().selected_video;

            if (my_new_percentage)
            {
                foreach (Component com in m_controllist)
                {
                    if (com != my_percentage_button)
                        com.enable(false);
                }

                my_ok_button = new PushButton(80, 600);
                my_ok_button.set_caption("OK");
                my_ok_button.on_activate += new ButtonActivate(on_save_precent);
                add_control(my_ok_button);

                // The copy is made only once per edit, so later steps change the same copy.
                if (create_new)
                    video.copy_selected_route();
                my_new_percentage = false;
            }
            video.selected_route.scaling = i;
        }

        /// <summary>
        /// Ends a percentage edit: when count_routes reports more than one route for the selected
        /// one, uncopy_selected_route runs and the table is rebuilt; then the normal controls
        /// return and the next value change starts a fresh edit.
        /// </summary>
        protected void on_save_precent()
        {
            VideoParcours video = RealLifeVideo.instance().selected_video;

            if (video.count_routes(video.selected_route) > 1)
            {
                video.uncopy_selected_route();
                update_parcours_table();
            }

            restore_buttons();
            my_new_percentage = true;
        }

        protected void update_percentage()
        {
            VideoParcours video = RealLifeVideo.instance().selected_video;
            my_percentage_button.set_value(video.selected_route.scaling);
        }

        /// <summary>
        /// Inserts line breaks so that no line of to_split measures wider than text_width in
        /// my_font. The loop walks the characters and measures the text from the current line start
        /// up to pos; when it is too wide, a "\n" goes in before the last measured character, which
        /// then begins the new line. pos is advanced once more because the string has grown by one
        /// character, and the loop bound follows the longer string.
        /// </summary>
        public String split_string(String to_split, int text_width)
        {
            String split_string = to_split;
            int start_pos = 0;
            for (int pos = 0; pos < split_string.Length; pos++)
            {
                if (my_font.get_text_extend(split_string.Substring(start_pos, pos - start_pos)).Width > text_width)
                {
                    split_string = split_string.Insert(pos - 1, "\n");
                    start_pos = pos;
                    pos++;
                }
            }

            return split_string;
        }
        
        /// <summary>
        /// Draws the preview area for the heights map: "Loading..." when the video file exists,
        /// otherwise a localized message, then the panel itself on top.
        /// </summary>
        protected void on_video_draw()
        {
            if (File.Exists(RealLifeVideo.instance().selected_video.video_path))
                my_font.draw_center("Loading...", 1176, 304, Color.FromArgb(255, 255, 255));
            else
            {
                my_font.draw_center(Language.get_text("reallifevideo.info.6"), 1176, 304, Color.FromArgb(255, 255, 255));
                my_font.set_size(0.7);
                my_font.set_size(1);
            }

            my_rlv_panel.draw();
        }

        /// <summary>
        /// i is the heights map cursor as a fraction of the route; for example, 0.25 on a
        /// total_length of 40000 gives distance 10000, whose time starts the preview. Values
        /// outside [0, 1) are ignored.
        /// </summary>
        protected void on_video_select_change(double i)
        {
            if(i >= 0 && i < 1)
                my_rlv_panel.start_video(RealLifeVideo.instance().selected_video.video_path, 
                    RealLifeVideo.instance().selected_video.get_time_at_distance((int)(i * RealLifeVideo.instance().selected_video.catalyst_programma.total_length)));
        }

        /// <summary>
        /// Opens the multi-route screen with a new, empty multi route.
        /// </summary>
        protected void on_multisession()
        {
            MenuApp.instance().my_screenmanager.my_rlv_multi_screen.set_multiroute(new MultiRoute());
            MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_rlv_multi_screen);
        }

        /// <summary>
        /// Starts a new part route: the whole video is selected first, then every control but the
        /// heights map is disabled so a stretch can be marked. The OK button (or the heights map's
        /// own done event) opens the name dialog with my_action NONE, so a new route is created.
        /// </summary>
        protected void on_parcours()
        {
            on_parcours_change(0);

            foreach (Component com in m_controllist)
                com.enable(false);
            my_heightsmap.enable(true);
            my_heightsmap.set_selectable(true);

            my_ok_button = new PushButton(80, 600);
            my_ok_button.set_caption("OK");
            my_ok_button.on_activate += new ButtonActivate(open_name_dialog);
            add_control(my_ok_button);
        }

        /// <summary>
        /// Only arms the change; the next choice in a table carries it out.
        /// </summary>
        protected void on_change()
        {
            my_action = Action.CHANGE;
            my_change_button.set_selectable(false);
        }

        /// <summary>
        /// Only arms the remove; the next choice in a table carries it out.
        /// </summary>
        protected void on_remove()
        {
            my_action = Action.REMOVE;
            my_remove_button.set_selectable(false);
        }

        /// <summary>
        /// While the heights map is in marking mode, the marked length is drawn under it, as a
        /// distance or a time according to the video's length type; the controls are drawn last,
        /// over it.
        /// </summary>
        override public void draw(Microsoft.DirectX.Direct3D.Device device)
        {
            draw_background();

            if (my_heightsmap.is_selectable())
            {
                TrainRoute route = (TrainRoute)RealLifeVideo.instance().selected_video.catalyst_programma;
                if (route.length_type == TrainRoute.LengthType.AFSTAND)
                {
                    String highlight = StringFormatter.format_distance(my_heightsmap.get_highlight_end() - my_heightsmap.get_highlight_start());
                    my_font.draw(Language.get_text("reallifevideo.info.2") + ": " + highlight, 450, 610,
                        Color.FromArgb(255, 255, 255));
                }
                else
                {
                    String highlight = StringFormatter.format_time((int)(my_heightsmap.get_highlight_end() - my_heightsmap.get_highlight_start()), true);
                    my_font.draw(Language.get_text("reallifevideo.info.5") + ": " + highlight, 450, 610,
                        Color.FromArgb(255, 255, 255));
                }
            }

            draw_controls(device);
        }

        /// <summary>
        /// Finishes a marked stretch. With CHANGE it stores the new bounds and then asks whether to
        /// rename; otherwise it asks for a name for a new part route.
        /// </summary>
        protected void open_name_dialog()
        {
            switch (my_action)
            {
                case Action.CHANGE:
                    VideoParcours video = RealLifeVideo.instance().selected_video;
                    PartRoute old_route = (PartRoute)video.selected_route;

                    // Every route that get_routes_like returns for the edited one receives the
                    // same bounds, and the video is saved before the rename question.
                    ArrayList routes = video.get_routes_like(old_route);
                    foreach (PartRoute route in routes)
                    {
                        route.begin = (float)my_heightsmap.get_highlight_start();
                        route.end = (float)my_heightsmap.get_highlight_end();
                    }

                    video.save();

                    restore_buttons();

                    my_action = Action.NONE;
                    // Focus moves to the first control before the dialog opens; select(0) is
                    // called once its buttons are in place.
                    m_selectedcontrol = 0;
                    my_dialog = new Dialog(700, 300);
                    my_dialog.set_text(Language.get_text("janeedialoog.dialoog.8"));
                    
                    PushButton yes_button = new PushButton(50, 270);
                    yes_button.set_caption(Language.get_text("janeedialoog.knop.0"));
                    yes_button.set_state(Component.State.NORMAL);
                    yes_button.on_activate += new ButtonActivate(on_rename_yes);
                    my_dialog.add_control(yes_button);

                    PushButton no_button = new PushButton(400, 270);
                    no_button.set_caption(Language.get_text("janeedialoog.knop.1"));
                    no_button.set_state(Component.State.NORMAL);
                    no_button.on_activate += new ButtonActivate(on_rename_no);
                    my_dialog.add_control(no_button);
                    select(0);
                    break;

                default:
                    
                    // The control that triggered this (OK or the heights map) is reset to NORMAL
                    // before focus moves to the dialog.
                    GetSelectedControl().set_state(Component.State.NORMAL);
                    m_selectedcontrol = 0;
                    my_dialog = new Dialog(700, 300);
                    my_dialog.set_text(Language.get_text("trainingsprogrammanieuw.dialoog.0"));

                    my_dialog_name = new EditButton(55, 170, Language.get_text("trainingsprogrammanieuw.knop.3"), "");
                    // Names are limited to 16 characters.
                    my_dialog_name.set_max_charcount(16);
                    my_dialog.add_control(my_dialog_name);

                    PushButton naam_ok_button = new PushButton(50, 270);
                    naam_ok_button.set_caption("OK");
                    naam_ok_button.set_state(Component.State.NORMAL);
                    naam_ok_button.on_activate += new ButtonActivate(on_name_ok);
                    my_dialog.add_control(naam_ok_button);

                    PushButton naam_back_button = new PushButton(400, 270);
                    naam_back_button.set_caption("Cancel");
                    naam_back_button.set_state(Component.State.NORMAL);
                    naam_back_button.on_activate += new ButtonActivate(on_name_cancel);
                    my_dialog.add_control(naam_back_button);
                    select(0);
                    break;
            }
        }
        
        /// <summary>
        /// Replaces the yes/no dialog with a name entry whose OK renames the changed route.
        /// </summary>
        protected void on_rename_yes()
        {
            my_dialog = new Dialog(700, 300);
            my_dialog.set_text(Language.get_text("trainingsprogrammanieuw.dialoog.0"));

            my_dialog_name = new EditButton(55, 170, Language.get_text("trainingsprogrammanieuw.knop.3"), "");
            my_dialog_name.set_max_charcount(16);
            my_dialog.add_control(my_dialog_name);

            PushButton okbutton = new PushButton(50, 270);
            okbutton.set_caption("OK");
            okbutton.set_state(Component.State.NORMAL);
            okbutton.on_activate += new ButtonActivate(on_rename_ok);
            my_dialog.add_control(okbutton);

            PushButton cancelbutton = new PushButton(400, 270);
            cancelbutton.set_caption("Cancel");
            cancelbutton.set_state(Component.State.NORMAL);
            cancelbutton.on_activate += new ButtonActivate(on_rename_cancel);
            my_dialog.add_control(cancelbutton);
            select(0);
        }
        
        /// <summary>
        /// Keeps the new bounds under the old name and reloads both tables so they show the saved
        /// state.
        /// </summary>
        protected void on_rename_no()
        {
            on_video_change(my_video_table.get_selection());
            on_parcours_change(my_parcours_table.get_selection());
            my_dialog = null;

            restore_buttons();
        }

        protected void on_rename_ok()
        {
            // An empty name keeps the dialog open with focus on its first control.
            if (my_dialog_name.get_value() != "")
            {
                VideoParcours video = RealLifeVideo.instance().selected_video;

                // The new name goes to every route get_routes_like returns for the selected one,
                // then the video is saved and both tables are reloaded.
                ArrayList routes = video.get_routes_like(video.selected_route);
                foreach (PartRoute route in routes)
                {
                    route.name = my_dialog_name.get_value();
                }


                video.save();
                my_dialog = null;

                restore_buttons();
                
                on_video_change(my_video_table.get_selection());
                on_parcours_change(my_parcours_table.get_selection());
            }
            else
            {
                select(0);
                restore_buttons();
            }
        }
        
        /// <summary>
        /// The bounds are already saved; cancelling only skips the rename and reloads the video.
        /// </summary>
        protected void on_rename_cancel()
        {
            on_video_change(my_video_table.get_selection());
            my_dialog = null;

            restore_buttons();
        }


        /// <summary>
        /// Adds a part route over the marked stretch with the typed name, saves the video and
        /// reloads its routes.
        /// </summary>
        protected void on_name_ok()
        {
            if (my_dialog_name.get_value() != "")
            {
                VideoParcours video = RealLifeVideo.instance().selected_video;

                video.add_partroute(my_dialog_name.get_value(), (float)my_heightsmap.get_highlight_start(), (float)my_heightsmap.get_highlight_end());

                video.save();
                on_video_change(my_video_table.get_selection());
                my_dialog = null;

                restore_buttons();
                // After the reload the last row is selected and shown on the heights map and in
                // the preview.
                my_parcours_table.set_selection(my_parcours_table.get_size() - 1);
                on_parcours_change(my_parcours_table.get_selection());
            }
            else
            {
                select(0);
                restore_buttons();
            }
        }
        
        /// <summary>
        /// Drops the marked stretch; nothing has been saved.
        /// </summary>
        protected void on_name_cancel()
        {
            on_video_change(my_video_table.get_selection());
            my_dialog = null;

            restore_buttons();
        }

        /// <summary>
        /// Leaves an edit mode: removes the temporary OK button, sets every listed control to
        /// selectable and NORMAL, and turns off marking on the heights map.
        /// </summary>
        protected void restore_buttons()
        {
            remove_control(my_ok_button);
            my_ok_button = null;



            foreach (Component com in m_controllist)
            {
                com.set_selectable(true);
                com.set_state(Component.State.NORMAL);            
            }

            my_heightsmap.set_selectable(false);
        }

        /// <summary>
        /// Asks to confirm removing the selected route. Nothing is asked when row 0, the whole
        /// video, is selected while other routes exist.
        /// </summary>
        protected void open_remove_route_dialog()
        {
            if (RealLifeVideo.instance().selected_video.selected_route_index == 0 && RealLifeVideo.instance().selected_video.routes.Count > 1)
                return;

            my_heightsmap.set_selectable(false);

            GetSelectedControl().set_state(Component.State.NORMAL);
            m_selectedcontrol = 0;
            my_dialog = new Dialog(700, 200);
            my_dialog.set_text(Language.get_text("janeedialoog.dialoog.5"));

            PushButton okbutton = new PushButton(50, 170);
            okbutton.set_caption(Language.get_text("janeedialoog.knop.0"));
            okbutton.set_state(Component.State.NORMAL);
            okbutton.on_activate += new ButtonActivate(on_remove_route_ok);
            my_dialog.add_button(okbutton);

            PushButton cancelbutton = new PushButton(400, 170);
            cancelbutton.set_caption(Language.get_text("janeedialoog.knop.1"));
            cancelbutton.set_state(Component.State.NORMAL);
            cancelbutton.on_activate += new ButtonActivate(on_remove_route_cancel);
            my_dialog.add_button(cancelbutton);
            select(0);
        }

        /// <summary>
        /// After the removal the video table is rebuilt, because restart reloads the selected video
        /// by index.
        /// </summary>
        protected void on_remove_route_ok()
        {
            RealLifeVideo.instance().remove_selected_route();
            my_action = Action.NONE;
            my_video_table.clear();
            foreach (VideoParcours video in RealLifeVideo.instance().videos)
            {
                ArrayList table_row = new ArrayList();
                table_row.Add(((Route)video.catalyst_programma).name);
                my_video_table.add_row(table_row);
            }
            restart();
            my_dialog = null;
        }

        /// <summary>
        /// Only closes the dialog; the remove was already disarmed when it opened.
        /// </summary>
        protected void on_remove_route_cancel()
        {
            my_dialog = null;
        }

        //Dialoog die tevoorschijne komt wanneer men een video verwijdert
        protected void open_video_remove_dialoog()
        {
            // Nothing is asked when get_selected_partroute_index is 0 while partroutes holds more
            // than one entry.
            if (RealLifeVideo.instance().selected_video.get_selected_partroute_index() == 0 && RealLifeVideo.instance().selected_video.partroutes.Count > 1)
                return;

            my_heightsmap.set_selectable(false);

            GetSelectedControl().set_state(Component.State.NORMAL);
            m_selectedcontrol = 0;
            my_dialog = new Dialog(700, 200);
            my_dialog.set_text(Language.get_text("janeedialoog.dialoog.0"));

            PushButton yesbutton = new PushButton(50, 170);
            yesbutton.set_caption(Language.get_text("janeedialoog.knop.0"));
            yesbutton.set_state(Component.State.NORMAL);
            yesbutton.on_activate += new ButtonActivate(on_video_remove_ok);
            my_dialog.add_button(yesbutton);

            PushButton nobutton = new PushButton(400, 170);
            nobutton.set_caption(Language.get_text("janeedialoog.knop.1"));
            nobutton.set_state(Component.State.NORMAL);
            nobutton.on_activate += new ButtonActivate(on_video_remove_cancel);
            my_dialog.add_button(nobutton);
            select(0);
        }

        //Gaat door als de gebruiker op 'Ja' clicked in het dialoog
        protected void on_video_remove_ok()
        {
            // The video list changes, so its table is rebuilt from scratch before restart reloads
            // the selected video.
            RealLifeVideo.instance().remove_selected_video();
            my_action = Action.NONE;
            my_video_table.clear();
            foreach (VideoParcours video in RealLifeVideo.instance().videos)
            {
                ArrayList table_row = new ArrayList();
                table_row.Add(((Route)video.catalyst_programma).name);
                my_video_table.add_row(table_row);
            }
            restart();
            my_dialog = null;
        }


        protected void on_video_remove_cancel()
        {
            my_dialog = null;
        }

        /// <summary>
        /// Stores the table's route choice in the selected video, hands that video to MainScreen
        /// and saves the route index in the core settings before the base close.
        /// </summary>
        protected override void on_close()
        {
            VideoParcours selected_video = RealLifeVideo.instance().selected_video;
            selected_video.select_route(my_parcours_table.get_selection());
            MainScreen.my_parcours = selected_video;
            CoreSettings.instance().my_current_rlv_parcours = selected_video.selected_route_index;

            base.on_close();
        }

        /// <summary>
        /// States for my_action; CHANGE and REMOVE are cleared by the next choice in a table or by
        /// the dialog that choice opens.
        /// </summary>
        protected enum Action
        {
            NONE,
            CHANGE,
            REMOVE
        }
    }
}
