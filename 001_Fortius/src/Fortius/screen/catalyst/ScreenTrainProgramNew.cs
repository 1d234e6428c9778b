/*
 * Hosts an editor screen for a training program made of bars, each with a length and a value. The
 * two tables pick the program's value type and length type, and the heights map and the three
 * value buttons show and edit the selected bar. Every edit goes into the static my_program and is
 * redrawn by handing the program back to the heights map. Callers set my_action, and for EDIT also
 * my_program, before restart() runs. Closing with bars present opens a save dialog, which checks
 * the name, then saves, selects and activates the program by name.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

using Fortius.core.catalyst;
using Fortius.core;
using Fortius.core.common;
using ralsavik.gui;

namespace Fortius.screen.catalyst
{	
	public class ScreenTrainProgramNew : UIScreen
	{	
	    /// <summary>
	    /// Chosen by the caller before restart(); EDIT works on a clone of my_program, NEW on a
	    /// fresh program.
	    /// </summary>
	    public enum Action
	    {
	        NEW,
	        EDIT
	    }
	    
		/// <summary>
		/// Limited to 16 characters and filename-safe input; holds the name used for saving and for
		/// duplicate checks.
		/// </summary>
		protected EditButton my_name           = null;
		/// <summary>
		/// Edit field inside the name dialog; only valid while that dialog is open.
		/// </summary>
		protected EditButton my_dialog_name    = null;
		protected Table      my_type           = null;
		protected Table      my_setting        = null;
		/// <summary>
		/// Holds the one-based index of the selected bar, with 0 meaning no bar.
		/// </summary>
		protected ValueButton my_route         = null;
		protected ValueButton my_distance      = null;
		protected ValueButton my_slope         = null;
		/// <summary>
		/// Static, so in EDIT mode restart() picks up whatever program was placed here before the
		/// screen opened.
		/// </summary>
		public static SingleRoute my_program          = null;
		/// <summary>
		/// Set only in EDIT mode; the rename path writes the new name to it and saves it.
		/// </summary>
		public static SingleRoute my_original_program = null;
		protected HeightsMap my_heightsmap     = null;
		/// <summary>
		/// Set by every edit and reset in restart(); an EDIT with this still false and a different
		/// name is handled as a pure rename.
		/// </summary>
		protected bool my_prog_has_changed     = false;
		protected AimFont my_font              = null;

		public static Action my_action         = Action.NEW;
		
		public ScreenTrainProgramNew()
		{

		}
		
		/** Initialize the Components in this Screen. */
		public override bool Init()
		{	
			// init the basic screen
			if(!Init(Language.get_text("trainingsprogrammanieuw.naam"))) return false;
		
			// Each table row index is later cast straight to a TrainRoute enum, so row order must
			// match the enum order.
			my_type = new Table(70, 700, 300, 450);
			my_type.add_column_width(200);
			
			ArrayList list = new ArrayList();
			list.Add(Language.get_text("trainingsprogramma.info.0"));
			my_type.add_row(list);
			
			list = new ArrayList();
			list.Add(Language.get_text("trainingsprogramma.info.1"));
			my_type.add_row(list);
			
			list = new ArrayList();
			list.Add(Language.get_text("trainingsprogramma.info.2"));
			my_type.add_row(list);
			
			list = new ArrayList();
			list.Add(Language.get_text("trainingsprogramma.info.3"));
			my_type.add_row(list);
			
			add_control(my_type);
			my_type.on_select_change += new Table.SelectChange(on_type_change);
			
			my_setting = new Table(370, 700, 400, 450);
			my_setting.add_column_width(200);
			
			list = new ArrayList();
			list.Add(Language.get_text("trainingsprogramma.info.4"));
			my_setting.add_row(list);
			
			list = new ArrayList();
			list.Add(Language.get_text("trainingsprogrammanieuw.info.0"));
			my_setting.add_row(list);
			
			list = new ArrayList();
			list.Add(Language.get_text("trainingsprogrammanieuw.info.1"));
			my_setting.add_row(list);
			
			add_control(my_setting);
			my_setting.on_select_change += new Table.SelectChange(on_settings_change);
			
			// name
			my_name = new EditButton(900, 200, Language.get_text("trainingsprogrammanieuw.knop.3"), "");
			my_name.set_max_charcount(16);
			my_name.set_filter(EditButton.Filter.FILENAME_ONLY);
			add_button(my_name);
			
			my_route = new ValueButton(1055, 285, Language.get_text("trainingsprogrammanieuw.knop.4"));
			my_route.set_border_values(1, 1024);
			add_button(my_route);
			my_route.on_value_change += new ValueButton.ValueChange(on_route_change);
			
			// The caption is the text of the selected setting row, so the button is labelled after
			// the chosen length type.
			my_distance = new ValueButton(1055, 370, my_setting.get_selected(0));
			my_distance.set_border_values(0, 1024);
			add_button(my_distance);
			my_distance.on_value_change += new ValueButton.ValueChange(on_distance_change);
			
			my_slope = new ValueButton(1055, 455, my_type.get_selected(0));
			my_slope.set_border_values(-1024, 1024);
			add_button(my_slope);
			my_slope.on_value_change += new ValueButton.ValueChange(on_slope_change);
			
			// generate the buttons
			add_push_button(Language.get_text("trainingsprogrammanieuw.knop.0")).on_activate += new Component.ButtonActivate(on_insert);
			add_push_button(Language.get_text("trainingsprogrammanieuw.knop.1")).on_activate += new Component.ButtonActivate(on_remove);
			add_push_button(Language.get_text("trainingsprogrammanieuw.knop.2")).on_activate += new Component.ButtonActivate(on_close);
			
			// SingleRoute
			my_program = new SingleRoute((TrainRoute.Type) my_type.get_selection(), (TrainRoute.LengthType) my_setting.get_selection());
			
			// heights graphics
			my_heightsmap = new HeightsMap(70, 70, false, true);
			my_heightsmap.set_program(my_program);
			my_heightsmap.set_selectable(true);
			my_heightsmap.on_select_change += new HeightsMap.SelectChange(on_bars_select_change);
			my_heightsmap.on_distance_change += new HeightsMap.DistanceChange(on_bars_distance_change);
			my_heightsmap.on_slope_change += new HeightsMap.SlopeChange(on_bars_slope_change);
			add_control(my_heightsmap);

			update_new_settings();
			
			my_font = new AimFont(MenuApp.instance().ConsoleFont);

			my_is_init = true;
			
			return true;
		}
		
		public override void restart()
		{
			System.Diagnostics.Trace.WriteLine("ScreenTrainProgramNew.restart()");
			System.Diagnostics.Trace.Flush();
			
            base.restart();
			
			my_prog_has_changed = false;

		    // NEW starts from a one-bar program and unlocks both tables; EDIT edits a clone, so
		    // cancelling leaves the stored program untouched, and locks the type and length
		    // choices.
		    if (my_action == Action.NEW)
		    {
		        my_type.enable(true);
		        my_setting.enable(true);
		        
		        my_type.set_selectable(true);
		        select(my_type);
		        my_program = new SingleRoute(TrainRoute.Type.SLOPE, TrainRoute.LengthType.DISTANCE);
		        my_program.insert_new_at(0);
				my_type.set_selection(0);
				
				my_setting.set_selectable(true);
				my_setting.set_selection(0);
		    }
		    else
		    {
                select(my_name);

                my_original_program = my_program;
		        my_program = (SingleRoute) my_program.clone();
		        
		        my_type.set_selectable(false);
		        my_setting.set_selectable(false);
		    }
		    
		    // Syncs the tables to the program, which matters in EDIT mode where the program's
		    // types come from the stored file.
		    my_setting.set_selection((int) my_program.length_type);
		    my_type.set_selection((int) my_program.type);
		  
			update_new_settings();
		}
		
		protected void on_bars_select_change(double d)
		{
			// The heights map reports a zero-based bar index, while on_route_change takes a
			// one-based number; e.g. d = 2.0 selects route 3, which is bar index 2.
			on_route_change((int) d + 1);
		}

		protected void on_bars_distance_change(int d)
		{
		    my_prog_has_changed = true;

			// Steps the distance button once per unit of d, down when d is negative; e.g. d = -3
			// calls value_down three times, and d = 0 steps nothing but still marks the program
			// changed.
			int abs = d;
			if(d < 0) abs = -abs;
			
			for(int i = 0; i < abs; i++)
			{
				if(d < 0)
					my_distance.value_down();
				else
					my_distance.value_up();
			}
		}

		protected void on_bars_slope_change(int d)
		{
		    my_prog_has_changed = true;

			// Same stepping as for distance, applied to the value button.
			int abs = d;
			if(d < 0) abs = -abs;

			for(int i = 0; i < abs; i++)
			{
				if(d < 0)
					my_slope.value_down();
				else
					my_slope.value_up();
			}
		}

		protected void update_new_settings()
		{
			// Reconfigures both value buttons for the current length and value types, then selects
			// bar 1 and rebinds the heights map, which is needed because my_program may be a new
			// object.
			my_name.set_value(my_program.name);
			
			my_distance.set_caption(my_setting.get_selected(0));
			switch(my_program.length_type)
			{
				case TrainRoute.LengthType.DISTANCE:
					// Distance is shown in hundreds of the program's length unit; e.g.
					// duration_max 50000 gives an upper limit of 500. In miles the maximum is
					// converted and truncated to an int before the integer division, while the
					// minimum is not converted.
					if(CoreSettings.instance().my_system_options.my_is_in_miles)
					{
						int m = (int) StringFormatter.km_to_mi(((double) my_program.duration_max)) / 100;
						my_distance.set_border_values(my_program.duration_min / 100, m);
						my_distance.set_value_step(1, 1);	
					}
					else
					{
						my_distance.set_border_values(my_program.duration_min / 100, my_program.duration_max / 100);
						my_distance.set_value_step(1, 1);	
					}
					my_distance.set_has_time(false);
					break;
					
				case TrainRoute.LengthType.TIME:
					// Time lengths are used unscaled, stepping by 10 and shown as a time.
					my_distance.set_border_values(my_program.duration_min, my_program.duration_max);
					my_distance.set_value_step(10, 0);
					my_distance.set_has_time(true);
					break;
			}
			
			my_slope.set_caption(my_type.get_selected(0));
			switch(my_program.type)
			{
				case TrainRoute.Type.SLOPE:
					// Slope values are held in tenths on the button; e.g. a range of -5 to 20
					// becomes -50 to 200.
					my_slope.set_border_values(my_program.value_min * 10, my_program.value_max * 10);
					my_slope.set_value_step(2, 1);	
					break;
				
				case TrainRoute.Type.WATT:
					my_slope.set_border_values(my_program.value_min, my_program.value_max);
					my_slope.set_value_step(10, 0);
					break;
					
				case TrainRoute.Type.RPM:
					my_slope.set_border_values(my_program.value_min, my_program.value_max);
					my_slope.set_value_step(1, 0);
					break;				
			}
			
			on_route_change(1);

			my_heightsmap.set_program(my_program);
		}
		
		protected void on_type_change(int i)
		{
		    my_prog_has_changed = true;
		    
			// Replaces the whole program with one new bar, so any existing bars are dropped;
			// on_insert locks the tables once bars exist.
			my_program = new SingleRoute((TrainRoute.Type) my_type.get_selection(),(TrainRoute.LengthType) my_setting.get_selection());
	        my_program.insert_new_at(0);
	        
	        update_new_settings();
		}
		
		protected void on_settings_change(int i)
		{
		    my_prog_has_changed = true;
            
			my_program = new SingleRoute((TrainRoute.Type) my_type.get_selection(),(TrainRoute.LengthType) my_setting.get_selection());
	        my_program.insert_new_at(0);
	        
	        update_new_settings();			
		}
		
		// When the current route has changed
		protected void on_route_change(int i)
		{
			// Converts the one-based route number to a bar index and clamps it to the last bar;
			// e.g. with 3 bars, i = 5 becomes index 2 and the route shows 3. With no bars the
			// index is -1 and all buttons are zeroed.
			i--;
			if(i >= my_program.bar_count) i = my_program.bar_count - 1;
			if(i >= 0)
			{
				my_route.set_value(i + 1);
				if(my_program.length_type == TrainRoute.LengthType.DISTANCE)
				{
					if(CoreSettings.instance().my_system_options.my_is_in_miles)
					{
						double miles = StringFormatter.km_to_mi(my_program.get_bar_length(i));
						
						// Rounds to the nearest hundred miles; e.g. 1260 gives 12.6 + 0.5, stored
						// as 13.
						my_distance.set_value((int)(((int) miles) / 100d + 0.5d));
					}
					else
					{
						// Truncates rather than rounds; e.g. a bar length of 1250 shows as 12.
						my_distance.set_value((int)(my_program.get_bar_length(i) / 100d));
					}
				}
				else
					my_distance.set_value((int)my_program.get_bar_length(i));
				if(my_program.type == TrainRoute.Type.SLOPE)
					my_slope.set_value((int)(my_program.get_bar_value(i) * 10));
				else
					my_slope.set_value((int)my_program.get_bar_value(i));
					
				my_heightsmap.select_bar(i);
			}
			else
			{
				my_route.set_value(0);
				my_distance.set_value(0);
				my_slope.set_value(0);			
			}
		}
		
		protected void on_distance_change(int i)
		{
			// Without bars the route is 0 and the target index would be -1, so nothing is written.
			if(my_program.bar_count == 0) return;
			
		    my_prog_has_changed = true;
			if(my_program.length_type == TrainRoute.LengthType.DISTANCE)
			{
				if(CoreSettings.instance().my_system_options.my_is_in_miles)
				{
					// Reverses the display scaling: i hundreds of miles are converted back to
					// kilometre-based units and truncated to an int.
					my_program.set_duration_at(my_route.get_value() - 1, (int) StringFormatter.mi_to_km(i * 100));
				}
				else
				{
					my_program.set_duration_at(my_route.get_value() - 1, i * 100);
				}
			}
			else
				my_program.set_duration_at(my_route.get_value() - 1, i);
			my_heightsmap.set_program(my_program);
		}
		
		protected void on_slope_change(int i)
		{
			if(my_program.bar_count == 0) return;

            my_prog_has_changed = true;
			// Takes the button's double value rather than the raw integer i.
			my_program.set_slope_at(my_route.get_value() - 1, my_slope.get_double_value());
			my_heightsmap.set_program(my_program);
		}

		protected void on_insert()
		{
		    my_prog_has_changed = true;

            // The one-based route value used as a zero-based index inserts just after the selected
            // bar; e.g. route 2 inserts at index 2, then route becomes 3 and the new bar is shown.
            // With no bars, route 0 inserts at 0.
            my_program.insert_new_at(my_route.get_value());
            my_heightsmap.set_program(my_program);
            my_route.set_value(my_route.get_value() + 1);
            on_route_change(my_route.get_value());
            
            my_type.enable(false);
            my_setting.enable(false);
		}
		
		protected void on_remove()
		{
		    my_prog_has_changed = true;

			// After removal the same route number is reselected and clamped, so removing the last
			// bar moves the selection to the new last bar, or to 0 when none remain.
			if(my_route.get_value() > 0)
			{
				my_program.remove_at(my_route.get_value() - 1);
				my_heightsmap.set_program(my_program);
				on_route_change(my_route.get_value());
			}
			
			// The tables are unlocked again only when no bars remain, because a type change
			// rebuilds the program.
			if(my_program.bar_count == 0)
			{
				my_type.enable(true);
				my_setting.enable(true);
			}
		}
		
        protected void open_save_dialog()
        {
            // Clears the highlight and selection on the screen's controls before the modal dialog
            // takes input focus.
            GetSelectedControl().set_state(Component.State.NORMAL);
			m_selectedcontrol = 0;
			
			my_dialog = new Dialog(700, 300);
			
			if(my_action == Action.EDIT)
			{
			    // Picks the prompt text: a rename-only prompt for an unchanged EDIT with a new
			    // name, another for other edits, and a third for new programs.
			    if(!my_prog_has_changed && my_original_program.name != my_name.get_value())
			    {
			        my_dialog.set_text(Language.get_text("janeedialoog.dialoog.8"));
			    }
			    else
			    {
    			    my_dialog.set_text(Language.get_text("janeedialoog.dialoog.4"));
			    }
			}
			else
			    my_dialog.set_text(Language.get_text("janeedialoog.dialoog.6"));
			
			PushButton buttonok    = new PushButton(50, 270);
			PushButton buttoncancel = new PushButton(400, 270);
			
			buttonok.set_caption(Language.get_text("janeedialoog.knop.0"));
			buttonok.set_state(Component.State.NORMAL);
			buttonok.on_activate += new Component.ButtonActivate(on_save_ok);
			my_dialog.add_button(buttonok);
			
			buttoncancel.set_caption(Language.get_text("janeedialoog.knop.1"));
			buttoncancel.set_state(Component.State.NORMAL);
			// Cancel closes the screen without saving anything.
			buttoncancel.on_activate += new Component.ButtonActivate(on_save_cancel);
			my_dialog.add_button(buttoncancel);
			
			select(0);
        }
        
        protected void on_save_ok()
        {
            my_dialog = null;
            
            // The trimmed name is written back so the saved name and the duplicate checks use the
            // same string.
            my_name.set_value(my_name.get_value().Trim());
            if(my_name.get_value().Trim() == "")
            {
                open_name_dialog(Language.get_text("trainingsprogrammanieuw.dialoog.0"));
                return;
            }
            
            // Rename only: checks the new name is free, removes the original's file, saves the
            // original under the new name and copies that name to the clone.
            if(my_action == Action.EDIT && !my_prog_has_changed && my_original_program.name != my_name.get_value())
            {
                if(Catalyst.instance().get_program(my_name.get_value()) != null)
                {
                    open_name_dialog("\"" + my_name.get_value() + "\" " + Language.get_text("trainingsprogrammanieuw.dialoog.1") + "\n" + Language.get_text("trainingsprogrammanieuw.dialoog.0"));
                    return;
                }
                
                System.Diagnostics.Trace.WriteLine("ScreenTrainingsProgrammaNieuw.on_save_ok() renaming " + my_original_program.name + " to " + my_name.get_value());
                System.Diagnostics.Trace.Flush();
                
                // The old file is removed before the name changes, since afterwards the original
                // no longer carries its old name.
                my_original_program.remove_file();
                
                my_original_program.name = my_name.get_value();
                my_original_program.save();
                
                my_program.name = my_name.get_value();
                
            }
            else if(my_action == Action.NEW || my_action == Action.EDIT)
            {
                // Any name already known to Catalyst sends the user to the name dialog instead of
                // saving.
                if(Catalyst.instance().get_program(my_name.get_value()) != null)
                {
                    open_name_dialog("\"" + my_name.get_value() + "\" " + Language.get_text("trainingsprogrammanieuw.dialoog.1") + "\n" + Language.get_text("trainingsprogrammanieuw.dialoog.0"));
                    return;
                }
                
    			my_program.name = my_name.get_value();
    			my_program.save();
    			
    			// The saved program is added to the in-memory list so the lookup by name below
    			// finds it.
    			Catalyst.instance().programs.Add(my_program);
            }
			
			System.Diagnostics.Trace.WriteLine("ScreenTrainingsProgrammaNieuw.on_save_ok() select & activate " + my_program.name);
			System.Diagnostics.Trace.Flush();
			
			// Selects and activates the saved program by name, so the name must be final at this
			// point.
			Catalyst.instance().select_program(my_program.name);
			Catalyst.instance().activate_selected();
			
			if(ScreenTrainProgram.my_show_freeride)
			{
				System.Diagnostics.Trace.WriteLine("ScreenTrainingsProgrammaNieuw.on_save_ok() to catalyst");
				System.Diagnostics.Trace.Flush();
				
			    // Goes on to the catalyst screen and sets the main screen as the place to return
			    // to afterwards.
			    MenuApp.instance().set_screen(MenuApp.instance().my_screenmanager.my_catalyst_screen);
		        my_prev_screen = MenuApp.instance().my_screenmanager.my_main_screen;
			}
			else
				base.on_close();
        }
        
        protected void on_save_cancel()
        {
            my_dialog = null;
            
            // Closes without saving, again bypassing this class's on_close.
            base.on_close();
        }
        
        /// <summary>
        /// Opens a modal dialog that asks for a new name, showing text that explains why the
        /// current one was rejected.
        /// </summary>
        protected void open_name_dialog(string text)
        {
            GetSelectedControl().set_state(Component.State.NORMAL);
			m_selectedcontrol = 0;

			my_dialog = new Dialog(700, 300);
			my_dialog.set_text(text);
			
			PushButton buttonok     = new PushButton(100, 270);
			PushButton buttoncancel = new PushButton(450, 270);
			
			buttonok.set_caption("OK");
			buttonok.set_state(Component.State.NORMAL);
			buttonok.on_activate += new Component.ButtonActivate(on_name_ok);
			my_dialog.add_button(buttonok);
			
			buttoncancel.set_caption("Cancel");
			buttoncancel.set_state(Component.State.NORMAL);
			buttoncancel.on_activate += new Component.ButtonActivate(on_name_cancel);
			my_dialog.add_button(buttoncancel);
			
			// Same 16-character limit as the main name field.
			my_dialog_name = new EditButton(60, 170, Language.get_text("trainingsprogrammanieuw.knop.3"), "");
            my_dialog_name.set_max_charcount(16);
            my_dialog_name.set_value_width(340);
            my_dialog.add_control(my_dialog_name);
			
			select(0);
        }
        
        protected void on_name_ok()
        {
            // Copies the entered name into the main field and retries the whole save, so the
            // dialog keeps reappearing until the name is accepted or the user cancels.
            my_name.set_value(my_dialog_name.get_value().Trim());
            on_save_ok();
        }
        
        protected void on_name_cancel()
        {
            // Only closes the dialog; the screen stays open with the program still being edited.
            my_dialog = null;
        }
		
		public override void draw(Device device)
		{
			base.draw(device);
			
			string s;
			
			// Draws the total program length below the graph: as a time for TIME programs,
			// otherwise as a distance from the meter total in miles or kilometres.
			if(my_program.length_type == TrainRoute.LengthType.TIME)
			{
			    s = StringFormatter.format_time(my_program.total_length, true);
			    my_font.draw(Language.get_text("catalyst.info.5") + ": " + s, 70, 650, Color.FromArgb(255, 255, 255));
			}
			else
			{
				if(CoreSettings.instance().my_system_options.my_is_in_miles)
				{
					s = StringFormatter.format_mi_from_meters(my_program.total_length) + " mi";
				}
				else
				{
					s = StringFormatter.format_km_from_meters(my_program.total_length) + " km";
				}
			    my_font.draw(Language.get_text("reallifevideo.info.2") + ": " + s, 70, 650, Color.FromArgb(255, 255, 255));
			}
		}
		
		protected override void on_close()
		{
			// finds out if we should close, or open a window first
			if(my_program.bar_count > 0)
			{
				open_save_dialog();
				return;
			}
			// no: close
			base.on_close();
		}
	}
}
