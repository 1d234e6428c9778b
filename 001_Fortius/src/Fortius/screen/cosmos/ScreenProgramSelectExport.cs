/*
 * Lets the rider pick single-route training programs from the PC catalogue and export them to
 * Cosmos. The left type table chooses a program type. The middle table lists that type's
 * SingleRoute programs not yet picked, and the right table shows the picks Cosmos holds.
 * Highlighting a row makes it Catalyst's selected program and shows its height profile; the right
 * arrow or activating the row adds that program to Cosmos's picks, and the left arrow removes the
 * highlighted pick. Every change to the picks rebuilds the selection table, which in turn rebuilds
 * the program list and re-highlights, so picked programs drop out of the middle list.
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
    public class ScreenProgramSelectExport: UIScreen
    {
        private Table my_type_table;
        private Table my_program_table;
        private Table my_selection_table;
        protected HeightsMap my_heightsmap;
        protected AimFont my_font;

        /// <summary>
        /// True while the program table has a highlighted row; on_button_right adds nothing while
        /// it is false.
        /// </summary>
        private bool my_program_is_selected = false;

        protected Icons my_icons = new Icons();

        public ScreenProgramSelectExport()
        {
        }

        public override bool Init()
        {
            if (!Init(Language.get_text("selectieprogrammaexport.naam")))
            {
                return false;
            }

            // The first push button exports the picks and the second closes the screen.
            this.add_push_button(Language.get_text("selectieprogrammaexport.knop.0")).on_activate += new ButtonActivate(on_export);
            this.add_push_button(Language.get_text("selectieprogrammaexport.knop.1")).on_activate += new ButtonActivate(on_close);

            // Four type rows; the row index is cast to and from TrainRoute.Type in
            // update_programs_table and restart, so the row order must match the enum's order.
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
            // Both a committed pick and a mere cursor move over a type rebuild the program list.
            my_type_table.on_select_change += new Table.SelectChange(on_type_change);
            my_type_table.on_select_highlight += new Table.SelectChange(on_type_change);

            // Three columns: name, distance text for distance routes, and time text for the rest;
            // update_programs_table fills one of the last two and leaves the other empty.
            my_program_table = new Table(340, 710, 800, 460);
            my_program_table.add_column_width(300);
            my_program_table.add_column_width(200);
            my_program_table.add_column_width(200);
            l = new ArrayList();
            l.Add(Language.get_text("trainingsprogramma.info.4"));
            l.Add(Language.get_text("trainingsprogramma.info.5"));
            l.Add(Language.get_text("trainingsprogramma.info.6"));
            my_program_table.add_row(l);
            this.add_control(my_program_table);
            my_program_table.on_select_change += new Table.SelectChange(on_program_change);
            my_program_table.on_select_highlight += new Table.SelectChange(on_program_highlight);
            // Activating a program row adds it the same way as the right arrow.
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

            my_icons.init();

            my_font = new AimFont(MenuApp.instance().ConsoleFont);
            my_font.set_size(1.5);

            my_is_init = true;
            return true;
        }

        public override void restart()
        {
            // catalyst
            Catalyst direct = Catalyst.instance();

            // cosmos
            Cosmos direct2 = Cosmos.instance();
            direct2.clear_selected();

            // p is dereferenced without a null check, so Catalyst must already hold a selected
            // program when the screen restarts.
            TrainRoute p = direct.selected_program;
            // The table lists only the SingleRoute programs of the type: the free rides and multi
            // routes before the chosen program take no row.
            int index_in_type = 0;
            // For example, if the program sits at position 3 of its type list and positions 0 to 2
            // hold one SingleRoute and two other programs, index_in_type is 1, so program-table
            // row 1 is selected.
            foreach (TrainRoute r in direct.get_programs_of_type(p.type).GetRange(0, direct.selected_program_index_in_type))
                if (r is SingleRoute) index_in_type++;
            // Type row first, then on_type_change to rebuild the list for that type, and only then
            // the program row; setting the row before the rebuild would point into the old list.
            my_type_table.set_selection((int)p.type);
            on_type_change((int)p.type);
            my_program_table.set_selection(index_in_type);
            // Re-highlights so the restored row becomes Catalyst's selected program and its
            // profile is shown.
            on_program_highlight(my_program_table.get_selection());
            
            // The picks start empty each time the screen opens; update_selection_table then
            // rebuilds both tables, so the program list again shows every SingleRoute of the type.
            direct2.clear_selected_programs();
            update_selection_table();
            base.restart();
        }

        protected void on_type_change(int i)
        {
            this.update_programs_table();
        }

        /// <summary>
        /// A negative index means no row is highlighted: the flag is cleared and Catalyst's
        /// selection and the height map are left as they are.
        /// </summary>
        protected void on_program_highlight(int i)
        {
            if (i < 0)
            {
                my_program_is_selected = false;
                return;
            }
            my_program_is_selected = true;
            Catalyst direct = Catalyst.instance();
            // Passes column 0 of the highlighted row, the program name, to Catalyst.
            direct.select_program(my_program_table.get_selected(0));
            // Only HeightSequence programs update the height map; for other programs it keeps the
            // previous profile.
            if (direct.selected_program is HeightSequence)
            {
                my_heightsmap.set_program((HeightSequence)direct.selected_program);
            }
            if (i < 0)
            {
                my_heightsmap.set_visible(false);
            }
            else
            {
                my_heightsmap.set_visible(true);
            }
        }

        /// <summary>
        /// Handles a committed pick the same way as a highlight, except that my_program_is_selected
        /// is not touched.
        /// </summary>
        protected void on_program_change(int i)
        {
            Catalyst direct = Catalyst.instance();
            direct.select_program(my_program_table.get_selected(0));

            if (direct.selected_program is HeightSequence)
            {
                my_heightsmap.set_program((HeightSequence)direct.selected_program);
            }
            if (i < 0)
            {
                my_heightsmap.set_visible(false);
            }
            else
            {
                my_heightsmap.set_visible(true);
            }
        }

        /// <summary>
        /// Removes the pick at the selection table's highlighted row from Cosmos; with a negative
        /// selection nothing happens.
        /// </summary>
        protected void on_button_left()
        {
            if (my_selection_table.get_selection() >= 0)
            {
                Cosmos.instance().remove_selected_program_at(my_selection_table.get_selection());
                update_selection_table();
            }
        }

        protected void on_button_right()
        {
            // Adds nothing while Catalyst's selected_program_index is below 2 or no program row is
            // highlighted.
            if (Catalyst.instance().selected_program_index < 2 || !my_program_is_selected)
            {
                return;
            }
            // The cast holds because the program table lists only SingleRoute programs. The tables
            // are rebuilt only when Cosmos reports that the route was added.
            if (Cosmos.instance().add_selected_program((SingleRoute)Catalyst.instance().selected_program))
            {
                update_selection_table();
            }
        }

        /// <summary>
        /// Lists the chosen type's SingleRoute programs that Cosmos has not yet picked; other kinds
        /// of program are skipped.
        /// </summary>
        protected void update_programs_table()
        {
            Catalyst direct = Catalyst.instance();
            my_program_table.clear();

            foreach (TrainRoute r in direct.get_programs_of_type((TrainRoute.Type) my_type_table.get_selection()))
            {
                if (r is SingleRoute)
                {
                    SingleRoute r2 = (SingleRoute)r;
                    if (!Cosmos.instance().programma_is_selected(r2))
                    {
                        ArrayList l = new ArrayList();
                        l.Add(r.name);
                        // Distance routes show their length in miles or kilometres, following the
                        // system option, and leave the time column blank; other routes show
                        // total_length formatted as a time in the third column.
                        if (r.length_type == TrainRoute.LengthType.DISTANCE)
                        {
                            if (CoreSettings.instance().my_system_options.my_is_in_miles)
                            {
                                l.Add(StringFormatter.format_mi_from_meters(r2.total_length) + " mi");
                            }
                            else
                            {
                                l.Add(StringFormatter.format_km_from_meters(r2.total_length) + " km");
                            }
                            l.Add("");
                        }
                        else
                        {
                            l.Add("");
                            l.Add(StringFormatter.format_time(r2.total_length, true));
                        }
                        my_program_table.add_row(l);
                    }
                }
            }

            // Re-highlights after the rebuild so Catalyst's selected program and
            // my_program_is_selected follow the new list.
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

        protected void on_export()
        {
            // Hands Cosmos's picks to its export, then refreshes both tables from whatever picks
            // Cosmos holds afterwards.
            Cosmos.instance().export_selected_programs();
            this.update_selection_table();
        }

        public override void draw( Device device)
        {
            base.draw( device);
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
            // "PC" sits above the program list and "Cosmos" above the selection table, marking the
            // direction of the export.
            my_font.draw("PC", 790, 60, Color.FromArgb(47, 0, 113));
            my_font.draw("Cosmos", 1280, 60, Color.FromArgb(47, 0, 113));
        }
    }
}
