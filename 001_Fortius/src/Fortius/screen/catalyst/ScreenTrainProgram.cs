/*
 * Shows the training programs of one category in a table next to a list of categories, and keeps
 * the highlighted row in step with the program selected in the Catalyst singleton. Choosing a
 * category rebuilds the program rows. Highlighting or choosing a row calls Catalyst.select_program
 * with an index that counts the two free-ride entries even when their rows are hidden. A heights
 * map previews programs past those entries. The modify and remove buttons only arm a pending
 * action, which the next row choice carries out by opening an edit screen or a confirmation
 * dialog.
 */
using System;
using System.Collections;
using ralsavik.gui;
using Microsoft.DirectX.Direct3D;
using Fortius.core.catalyst;
using ButtonActivate = ralsavik.gui.Component.ButtonActivate;

namespace Fortius.screen.catalyst
{
	public class ScreenTrainProgram : UIScreen
	{
		/// <summary>
		/// Public and static, so it outlives screen instances. When false, the two free-ride rows
		/// are left out of the program table, and every handler adds 2 to a row number to get the
		/// index within the category.
		/// </summary>
		public static bool my_show_freeride = true;
		/// <summary>
		/// Read only in restart, where it decides whether the multisession button is visible.
		/// </summary>
		public static bool my_is_in_catalyst = true;
		/// <summary>
		/// Pending action armed by the modify or remove button and consumed by the next
		/// on_program_change.
		/// </summary>
		protected enum Action { NONE, REMOVE, MODIFY };

		/// <summary>
		/// One row per category; its selected row number is cast straight to TrainRoute.Type and
		/// back, so the row order must match the enum.
		/// </summary>
		private Table my_type_table = null;
		private Table my_program_table = null;
		/// <summary>
		/// Hidden while a free-ride row is selected; otherwise shows the selected HeightSequence.
		/// </summary>
		protected HeightsMap my_heightsmap = null;
		protected PushButton my_multi_button = null;
		protected PushButton my_modify_button = null;
		protected PushButton my_remove_button = null;

		protected Icons my_icons = new Icons();
		protected Action my_action = Action.NONE;

		public ScreenTrainProgram()
		{
		}

		public override bool Init()
		{
			if(!Init(Language.get_text("trainingsprogramma.naam"))) return false;

			my_type_table = new Table(70, 700, 300, 450);
			my_type_table.add_column_width(200);
			ArrayList cols = new ArrayList();
			cols.Add(Language.get_text("trainingsprogramma.info.0"));
			my_type_table.add_row(cols);
			cols = new ArrayList();
			cols.Add(Language.get_text("trainingsprogramma.info.1"));
			my_type_table.add_row(cols);
			cols = new ArrayList();
			cols.Add(Language.get_text("trainingsprogramma.info.2"));
			my_type_table.add_row(cols);
			cols = new ArrayList();
			cols.Add(Language.get_text("trainingsprogramma.info.3"));
			my_type_table.add_row(cols);
			add_control(my_type_table);
			// Both choosing and merely highlighting a category rebuild the program rows, so the
			// program list follows the cursor.
			my_type_table.on_select_change += new Table.SelectChange(on_type_change);
			my_type_table.on_select_highlight += new Table.SelectChange(on_type_change);

			my_program_table = new Table(370, 700, 865, 450);
			my_program_table.add_column_width(300);
			my_program_table.add_column_width(200);
			my_program_table.add_column_width(200);
			cols = new ArrayList();
			cols.Add(Language.get_text("trainingsprogramma.info.4"));
			cols.Add(Language.get_text("trainingsprogramma.info.5"));
			cols.Add(Language.get_text("trainingsprogramma.info.6"));
			my_program_table.add_row(cols);
			add_control(my_program_table);
			// Highlighting only previews and selects; choosing a row is where a pending modify or
			// remove is carried out.
			my_program_table.on_select_change += new Table.SelectChange(on_program_change);
			my_program_table.on_select_highlight += new Table.SelectChange(on_program_highlight);
			my_program_table.on_activate += new ButtonActivate(on_programma_activate);
			my_program_table.on_draw_item += new Table.OnDrawItem(on_draw_item);

			my_multi_button = add_push_button(Language.get_text("trainingsprogramma.knop.0"));
			my_multi_button.on_activate += new ButtonActivate(on_multisession);
			PushButton but = add_push_button(Language.get_text("trainingsprogramma.knop.1"));
			but.on_activate += new ButtonActivate(on_new);
			my_modify_button = add_push_button(Language.get_text("trainingsprogramma.knop.2"));
			my_modify_button.on_activate += new ButtonActivate(on_change);
			my_remove_button = add_push_button(Language.get_text("trainingsprogramma.knop.3"));
			my_remove_button.on_activate += new ButtonActivate(on_remove);
			PushButton backbut = add_push_button(Language.get_text("trainingsprogramma.knop.4"));
			backbut.on_activate += new ButtonActivate(on_close);

			my_heightsmap = new HeightsMap(370, 70, false, true);
			add_control(my_heightsmap);

			my_icons.init();
			my_is_init = true;
			return true;
		}

		/// <summary>
		/// Clears the pending action and returns both action buttons to selectable and normal;
		/// on_change and on_remove each disable only their own button.
		/// </summary>
		protected void set_no_action()
		{
			my_action = Action.NONE;
			my_remove_button.set_selectable(true);
			my_remove_button.set_state(Component.State.NORMAL);
			my_modify_button.set_selectable(true);
			my_modify_button.set_state(Component.State.NORMAL);
		}

		override public void restart()
		{
			// The program and its index are read before on_type_change, because that call
			// highlights row 0 and so replaces Catalyst's selected program.
			TrainRoute program = Catalyst.instance().selected_program;
			int nr_in_type = Catalyst.instance().selected_program_index_in_type;

			TrainRoute.Type type = program.type;
			my_type_table.set_selection((int)type);
			on_type_change((int)type);

			// on_type_change above has just rebuilt the rows for this category. With the free-ride
			// rows hidden, row 0 is index 2 of the type, and a selected free ride shows row 0.
			my_program_table.set_selection(my_show_freeride ? nr_in_type : System.Math.Max(nr_in_type - 2, 0));
			on_program_highlight(my_program_table.get_selection());

			my_multi_button.set_visible(my_is_in_catalyst);
			set_no_action();

			base.restart();
		}

		/// <summary>
		/// After the base screen, draws an icon at a fixed position that depends on the chosen
		/// category and on whether a free-ride row (selection 0 or 1 with free rides shown) or a
		/// program row is selected. The fourth category draws no icon.
		/// </summary>
		override public void draw(Device device)
		{
			base.draw(device);

			switch(my_type_table.get_selection()) {
				case 0:
					if(my_program_table.get_selection() > 1 || !my_show_freeride) my_icons.draw(15, 90, 400);
					else my_icons.draw(16, 90, 400);
					break;

				case 1:
					if(my_program_table.get_selection() > 1 || !my_show_freeride) my_icons.draw(13, 90, 400);
					else my_icons.draw(14, 90, 400);
					break;

				case 2:
					if(my_program_table.get_selection() > 1 || !my_show_freeride) my_icons.draw(2, 90, 400);
					else my_icons.draw(17, 90, 400);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Rebuilds the rows for category i. With free rides shown, it adds two free-ride rows, one
		/// filled in the distance column and one in the time column. It then adds a row for each
		/// HeightSequence in the category and skips other entries.
		/// </summary>
		protected void on_type_change(int i)
		{
			my_program_table.clear();
			ArrayList cols;
			if(my_show_freeride) {
				cols = new ArrayList();
				cols.Add(Language.get_text("parcours.info.3"));
				cols.Add(Language.get_text("trainingsprogramma.info.5"));
				cols.Add("");
				my_program_table.add_row(cols);
				cols = new ArrayList();
				cols.Add(Language.get_text("parcours.info.3"));
				cols.Add("");
				cols.Add(Language.get_text("trainingsprogramma.info.6"));
				my_program_table.add_row(cols);
			}

			// Rows follow the category's list order; the row-to-index mapping elsewhere assumes
			// that only the first two list entries lack a row.
			foreach(TrainRoute program in Catalyst.instance().get_programs_of_type((TrainRoute.Type)i)) {
				if (program is HeightSequence) {
					HeightSequence seq = (HeightSequence)program;
					cols = new ArrayList();
					cols.Add(program.name);
					// total_length is shown as a distance for distance programs and as a time
					// otherwise, so the same field is read in two units.
					if(program.length_type == TrainRoute.LengthType.DISTANCE) {
						if(core.CoreSettings.instance().my_system_options.my_is_in_miles) {
							cols.Add(StringFormatter.format_mi_from_meters(seq.total_length) + " mi");
						} else {
							cols.Add(StringFormatter.format_km_from_meters(seq.total_length) + " km");
						}
						cols.Add("");
					} else {
						cols.Add("");
						cols.Add(StringFormatter.format_time(seq.total_length, true));
					}
					my_program_table.add_row(cols);
				}
			}

			// Makes the first row the Catalyst selection; with free rides hidden this is list
			// index 2.
			on_program_highlight(0);
		}

		/// <summary>
		/// Called for each drawn row. Looks up the list entry behind the row and draws a small
		/// marker just left of the row when that entry is a MultiRoute. Example: with free rides
		/// hidden, row 1 maps to entry 3.
		/// </summary>
		protected void on_draw_item(int x, int y, int item_nr)
		{
			if(!my_show_freeride) item_nr += 2;
			ArrayList programs = Catalyst.instance().get_programs_of_type((TrainRoute.Type)my_type_table.get_selection());
			if (programs[item_nr] is MultiRoute) {
				App.SEngine.SetTexture(Resources.instance().my_image_bundle3);
				App.SEngine.AddToBuffer(new System.Drawing.Rectangle(0 * 25, 20 * 25, 23, 21), new System.Drawing.Rectangle(x - 27, y + 7 + 0 * 25, 23, 21));
				App.SEngine.Render();
			}
		}

		/// <summary>
		/// Converts the row to a category index and selects that program in Catalyst. The heights
		/// map is shown only for index 2 and above, and is loaded when the selection is a
		/// HeightSequence.
		/// </summary>
		protected void on_program_highlight(int i)
		{
			if(!my_show_freeride) i += 2;

			//selectie wijzigen terwijl we bezig zijn met een wijzigactie wordt afgekeurd
			switch (my_action) {
				case Action.REMOVE:
				case Action.MODIFY:
					return;
				default:
					break;
			}

			Catalyst.instance().select_program((TrainRoute.Type)my_type_table.get_selection(), i);
			if (i < 2) {
				my_heightsmap.set_visible(false);
			} else {
				my_heightsmap.set_visible(true);
				if(Catalyst.instance().selected_program is HeightSequence) my_heightsmap.set_program((HeightSequence)Catalyst.instance().selected_program);
			}
		}

		/// <summary>
		/// Does the same selection and preview as on_program_highlight, but a pending action does
		/// not block it. It then carries out that action and clears it, even when a free-ride index
		/// means nothing was done.
		/// </summary>
		protected void on_program_change(int i)
		{
			if(!my_show_freeride) i += 2;
			Catalyst.instance().select_program((TrainRoute.Type)my_type_table.get_selection(), i);
			if (i < 2) {
				my_heightsmap.set_visible(false);
			} else {
				my_heightsmap.set_visible(true);
				if(Catalyst.instance().selected_program is HeightSequence) my_heightsmap.set_program((HeightSequence)Catalyst.instance().selected_program);
			}

			switch (my_action) {
				case Action.MODIFY:
					if(i >= 2 && Catalyst.instance().selected_program is SingleRoute) {
						// The edit screen reads these static fields, so they are set before
						// switching to it.
						ScreenTrainProgramNew.my_action = ScreenTrainProgramNew.Action.EDIT;
						ScreenTrainProgramNew.my_program = (SingleRoute)Catalyst.instance().selected_program;
						MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_new_train_program);
					} else if(i >= 2 && Catalyst.instance().selected_program is MultiRoute) {
                        MultiRoute multiroute = (MultiRoute)Catalyst.instance().selected_program;
						MenuApp.instance().my_screenmanager.my_cat_multi_screen.my_multiroute = multiroute;
						MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_cat_multi_screen);
					}
					set_no_action();
					break;

				case Action.REMOVE:
					// The dialog only asks for confirmation; removal happens in on_remove_ok,
					// which acts on the program selected just above. Free rides are kept, as in
					// MODIFY.
					if(i >= 2) open_remove_dialog();
					set_no_action();
					break;

				case Action.NONE:
				default:
					break;
			}
		}

		/// <summary>
		/// Activates the program currently selected in Catalyst and leaves the screen.
		/// </summary>
		protected void on_programma_activate()
		{
			Catalyst.instance().activate_selected();
			on_close();
		}

		protected void on_multisession()
		{
			// Only single programs can be combined; free rides and multisessions are not counted.
			int singles = 0;
			foreach(TrainRoute program in Catalyst.instance().get_programs_of_type((TrainRoute.Type)my_type_table.get_selection()))
				if(program is SingleRoute) singles++;
			// A new MultiRoute takes the current category and a distance length type before the
			// multisession screen opens; without a SingleRoute nothing happens.
			if(singles > 0) {
				MenuApp.instance().my_screenmanager.my_cat_multi_screen.my_multiroute = new MultiRoute();
				MenuApp.instance().my_screenmanager.my_cat_multi_screen.my_multiroute.set_type((TrainRoute.Type)my_type_table.get_selection(), TrainRoute.LengthType.DISTANCE);
				MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_cat_multi_screen);
			}
		}

		protected void on_new()
		{
			// The shared edit screen reads this static field to create a program rather than edit
			// one.
			ScreenTrainProgramNew.my_action = ScreenTrainProgramNew.Action.NEW;
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_new_train_program);
		}

		/// <summary>
		/// Arms MODIFY and disables the modify button while armed; remove is re-enabled in case
		/// REMOVE was armed, so at most one action is pending.
		/// </summary>
		protected void on_change()
		{
			my_remove_button.set_selectable(true);
			my_remove_button.set_state(Component.State.NORMAL);
			my_action = Action.MODIFY;
			my_modify_button.set_selectable(false);
		}

		/// <summary>
		/// Arms REMOVE, mirroring on_change with the two buttons swapped.
		/// </summary>
		protected void on_remove()
		{
			my_modify_button.set_selectable(true);
			my_modify_button.set_state(Component.State.NORMAL);
			my_action = Action.REMOVE;
			my_remove_button.set_selectable(false);
		}

		/// <summary>
		/// Puts the focused control back to normal and resets the focus index before building the
		/// yes/no dialog. Yes leads to on_remove_ok and no to on_remove_cancel.
		/// </summary>
		protected void open_remove_dialog()
		{
			GetSelectedControl().set_state(Component.State.NORMAL);
			m_selectedcontrol = 0;

			my_dialog = new Dialog(700, 200);
			my_dialog.set_text(Language.get_text("janeedialoog.dialoog.3"));
			PushButton yes= new PushButton(50, 170);
			yes.set_caption(Language.get_text("janeedialoog.knop.0"));
			yes.set_state(Component.State.NORMAL);
			yes.on_activate += new ButtonActivate(on_remove_ok);
			my_dialog.add_button(yes);
			PushButton no = new PushButton(400, 170);
			no.set_caption(Language.get_text("janeedialoog.knop.1"));
			no.set_state(Component.State.NORMAL);
			no.on_activate += new ButtonActivate(on_remove_cancel);
			my_dialog.add_button(no);

			select(0);
		}

		/// <summary>
		/// Deletes Catalyst's selected program and rebuilds the current category's rows, which
		/// highlights row 0 again, then drops the dialog.
		/// </summary>
		protected void on_remove_ok()
		{
			Catalyst.instance().remove_selected_program();
			on_type_change(my_type_table.get_selection());
			my_dialog = null;
		}

		protected void on_remove_cancel()
		{
			my_dialog = null;
		}

		/// <summary>
		/// Resets the static free-ride flag so the next opening shows free-ride rows unless it is
		/// cleared again beforehand.
		/// </summary>
		override protected void on_close()
		{
			my_show_freeride = true;
			base.on_close ();
		}
	}
}
