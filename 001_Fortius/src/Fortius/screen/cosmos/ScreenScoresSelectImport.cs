/*
 * Reads the stored trip headers from Cosmos, lists the unselected ones in an upper table and the
 * selected ones in a lower table, and lets the user import the selected ones. The down and up
 * buttons move entries between the two lists, and each move rebuilds both tables. Removing a score
 * takes three steps. The remove button enters a REMOVE mode, the next selection change in the
 * upper table opens a yes/no dialog, and either answer leaves the mode again. The upper table
 * hides selected entries, so my_real_index must be rebuilt with it to turn rows back into list
 * positions.
 */
using System.Collections;
using System.Drawing;
using ralsavik.gui;
using Fortius.core.cosmos;
using Microsoft.DirectX.Direct3D;
using static Fortius.brarelio.BrarelioUsbDllWrapper;
using Fortius.core;


namespace Fortius.screen.cosmos
{
	/// <summary>
	/// Summary description for ScreenScoresSelectImport.
	/// </summary>
	public class ScreenScoresSelectImport : UIScreen
	{
		#region Data members

		/**
		* The scores that are saved by the Cosmos screen$
		*/
		private Table my_scores_table;

		/// <summary>
		/// Filled from get_selected_opponents in list order, so its selection index is passed
		/// unchanged to deselect_opponent.
		/// </summary>
		private Table my_selection_table;

		/// <summary>
		/// Maps each row of the scores table to the entry's position in get_opponents(). For
		/// example, with entries 0, 1 and 2 where 1 is selected, the rows show 0 and 2 and this
		/// holds [0, 2], so row 1 means entry 2.
		/// </summary>
		protected ArrayList my_real_index;

		/// <summary>
		/// Set to REMOVE by on_remove and back to NONE by set_no_action; on_scores_select checks
		/// it.
		/// </summary>
		protected ScreenScoresSelectImport.Action my_action = Action.NONE;
	
		/// <summary>
		/// Kept as a field so remove mode can disable and later re-enable it.
		/// </summary>
		protected PushButton my_remove_button;

		/**
		* list of possible actions
		*/
		protected enum Action : int { NONE, REMOVE };

		protected AimFont my_font;

		#endregion

		#region Constructor

		/**
		* Constructor for the select import screen
		*/
		public ScreenScoresSelectImport()
		{
		}

		#endregion

		#region Initialization

		/**
		* Called when the menu system is started
		*/
		public override bool Init()
		{
			// If the base Init fails, no controls are built and my_is_init stays unset.
			if(!Init(Language.get_text("selectiescoresimport.naam"))) {return false;}

			add_push_button(Language.get_text("selectiescoresimport.knop.0")).on_activate += on_import;
			my_remove_button = add_push_button(Language.get_text("selectiescoresimport.knop.1"));
			my_remove_button.on_activate += on_remove;
			add_push_button(Language.get_text("selectiescoresimport.knop.2")).on_activate += on_close;

			// table with the scores that can be saved
			my_scores_table = new Table(70, 120, 1480, 500);
			// Six widths, one per header cell below.
			my_scores_table.add_column_width(240);
			my_scores_table.add_column_width(250);
			my_scores_table.add_column_width(140);
			my_scores_table.add_column_width(150);
			my_scores_table.add_column_width(120);
			my_scores_table.add_column_width(150);
			ArrayList ar = new ArrayList();
			ar.Add(Language.get_text("selectiescoresimport.info.0"));
			ar.Add(Language.get_text("selectiescoresimport.info.1"));
			ar.Add(Language.get_text("selectiescoresimport.info.2"));
			ar.Add(Language.get_text("selectiescoresimport.info.3"));
			ar.Add(Language.get_text("selectiescoresimport.info.4"));
			ar.Add(Language.get_text("selectiescoresimport.info.5"));
			my_scores_table.add_row(ar);
			add_control(my_scores_table);

			// the selection table
			my_scores_table.on_select_change += on_scores_select;

			// add the buttons
			DirectionButton butt = new DirectionButton(500, 620, DirectionButton.Type.DOWN);
			add_control(butt);
			butt.on_activate += on_button_down;
			butt = new DirectionButton(650, 620, DirectionButton.Type.UP);
			add_control(butt);
			butt.on_activate += on_button_up;

			// table with the programs
			my_selection_table = new Table(70, 705, 1100, 400);
			// Four columns: the shared name, program, duration and start headers, without the type
			// and distance columns.
			my_selection_table.add_column_width(200);
			my_selection_table.add_column_width(240);
			my_selection_table.add_column_width(120);
			my_selection_table.add_column_width(150);
			ar = new ArrayList();
			ar.Add(Language.get_text("selectiescoresimport.info.0"));
			ar.Add(Language.get_text("selectiescoresimport.info.1"));
			ar.Add(Language.get_text("selectiescoresimport.info.4"));
			ar.Add(Language.get_text("selectiescoresimport.info.5"));
			my_selection_table.add_row(ar);
			add_control(my_selection_table);

			my_font = new AimFont(MenuApp.instance().ConsoleFont);
			my_font.set_size(1.5);
			my_is_init = true;
			return true;
		}

		#endregion

		#region Methods

		/**
		* Called when this screen is restarted
		*/
		public override void restart()
		{
			base.restart ();
			// Selection is cleared before the list is reread, so every read entry can appear in
			// the upper table.
			Cosmos.instance().clear_selected();
			Cosmos.instance().read_opponents();
			update_opponent_table();
		}


		/**
		* Update the scores table
		*/
		protected void update_opponent_table()
		{
			my_scores_table.clear();
			my_real_index = new ArrayList();
			int real_i = 0;
			foreach(tBrarelioUSB_TripHdr score in Cosmos.instance().get_opponents()) {
				// Selected entries get no row, but real_i still counts them so my_real_index stays
				// aligned with the full list.
				if(!Cosmos.instance().opponent_is_selected(score)) {
					// fill the row
					ArrayList ar = new ArrayList();
					tBrarelioUSB_User user = score.sUser;
					ar.Add(user.szUserName);
					ar.Add(score.sProg.sHdr.szProgName);
					// No cell is added for any other program type, so the remaining values land
					// one column earlier.
					switch(score.sProg.sHdr.ucProgType) {
						case TACXUSB_PROGTYPE.SLOPE:		ar.Add(Language.get_text("trainingsprogramma.info.1")); break;
						case TACXUSB_PROGTYPE.POWER:		ar.Add(Language.get_text("trainingsprogramma.info.2")); break;
						case TACXUSB_PROGTYPE.HEART:	ar.Add(Language.get_text("trainingsprogramma.info.3")); break;
					}
					// When the lowest flag bit is set, the distance column shows this literal text
					// instead of a distance.
					if((score.ulFlags & 0x00000001) == 0x00000001) {
						ar.Add("NoFin");
					} else {
						if(CoreSettings.instance().my_system_options.my_is_in_miles) {
							ar.Add(StringFormatter.format_mi_from_meters((int)score.ulTripDistance) + " mi");
						} else {
							ar.Add(StringFormatter.format_km_from_meters((int)score.ulTripDistance) + " km");
						}
					}
					ar.Add(StringFormatter.format_time((int)score.ulTripDuration, true));
					try {
						// DateTime throws when a field is out of range, such as month 0 or 31
						// April; the catch shows "/" so one bad record doesn't stop the table
						// build.
						System.DateTime dateTime = new System.DateTime(score.sStartDate.uiYear, score.sStartDate.ucMonth, score.sStartDate.ucDay, score.sStartTime.ucHour, score.sStartTime.ucMin, score.sStartTime.ucSec);
						ar.Add(dateTime.ToString("G"));
					} catch {
						ar.Add("/");
					}
					my_scores_table.add_row(ar);
					my_real_index.Add(real_i);
				}
				++real_i;
			}
			my_scores_table.validate_selection();
		}

		/**
		* Draw the screen
		*/
		public override void draw(Device device)
		{
			// Labels are drawn after the background but before the controls, so the controls draw
			// over them.
			draw_background();
			my_font.draw("Cosmos", 1270, 60, Color.FromArgb(47,0,113));
			my_font.draw("PC", 1010, 640, Color.FromArgb(47,0,113));
			draw_controls(device);
			draw_name();
		}

		/**
		* Update the selection table
		*/
		protected void update_selection_table()
		{
			my_selection_table.clear();
			foreach(tBrarelioUSB_TripMax sc in Cosmos.instance().get_selected_opponents()) {
				ArrayList ar = new ArrayList();
				ar.Add(sc.sTripHdr.sUser.szUserName);
				ar.Add(sc.sTripHdr.sProg.sHdr.szProgName);
				ar.Add(StringFormatter.format_time((int)sc.sTripHdr.ulTripDuration, true));
				try {
					System.DateTime dateTime = new System.DateTime(
						sc.sTripHdr.sStartDate.uiYear,
						sc.sTripHdr.sStartDate.ucMonth,
						sc.sTripHdr.sStartDate.ucDay,
						sc.sTripHdr.sStartTime.ucHour,
						sc.sTripHdr.sStartTime.ucMin,
						sc.sTripHdr.sStartTime.ucSec);
					ar.Add(dateTime.ToString("G"));
				} catch {
					ar.Add("/");
				}
				my_selection_table.add_row(ar);
			}
			// Rebuilt afterwards because a change in the selection changes which entries the upper
			// table hides.
			update_opponent_table();
		}

		/**
		* Select an opponent
		*/
		protected void on_button_down()
		{
			if(my_scores_table.get_size() > 0) {
				// The highlighted row is translated through my_real_index into its position in the
				// full Cosmos list.
				Cosmos.instance().select_opponent((int)my_real_index[my_scores_table.get_selection()]);
				update_selection_table();
			}
		}

		/**
		* Deselect the opponent
		*/
		protected void on_button_up()
		{
			if(my_selection_table.get_size() > 0) {
				Cosmos.instance().deselect_opponent(my_selection_table.get_selection());
				update_selection_table();
			}
		}

		/**
		* Import all selected opponents
		*/
		protected void on_import()
		{
			// update_selection_table then refreshes both tables.
			Cosmos.instance().import_selected_opponents();
			update_selection_table();
		}

		/**
		* Remove a score
		*/
		protected void on_remove()
		{
			// Nothing is removed yet; the next selection change in the scores table opens the
			// confirmation dialog.
			my_action = Action.REMOVE;
			my_remove_button.set_selectable(false);
		}

		/**
		* Set no actions active
		*/
		protected void set_no_action()
		{
			// Re-enables the button and resets its drawn state, leaving REMOVE mode.
			my_remove_button.set_selectable(true);
			my_remove_button.set_state(Component.State.NORMAL);
			my_action = Action.NONE;
		}

		/**
		* Called when a score in the scores table is selected
		*/
		private void on_scores_select(int i)
		{
			// In NONE mode a selection change does nothing.
			switch(my_action) {
				case Action.REMOVE:
					open_remove_dialog();
					break;
			}
		}

		/**
		* Open the remove dialog
		*/
		protected void open_remove_dialog()
		{
			// remove selection
			GetSelectedControl().set_state(Component.State.NORMAL);
			// The highlighted control is reset to normal and the index set to 0; select at the end
			// applies it once the dialog exists.
			m_selectedcontrol = 0;

			// make dialog
			my_dialog = new Dialog(700, 300);
			my_dialog.set_text(Language.get_text("janeedialoog.dialoog.10"));
			PushButton yes_butt = new PushButton(50, 270);
			yes_butt.set_caption(Language.get_text("janeedialoog.knop.0"));
			yes_butt.set_state(Component.State.NORMAL);
			// Yes goes to on_remove_ok and no goes to on_remove_cancel; both leave remove mode and
			// drop the dialog.
			yes_butt.on_activate += on_remove_ok;
			my_dialog.add_button(yes_butt);
			PushButton no_butt = new PushButton(400, 270);
			no_butt.set_caption(Language.get_text("janeedialoog.knop.1"));
			no_butt.set_state(Component.State.NORMAL);
			no_butt.on_activate += on_remove_cancel;
			my_dialog.add_button(no_butt);

			#region Input from keyboard
			select(m_selectedcontrol);
			#endregion
		}

		/**
		* Remove a score
		*/
		protected void on_remove_ok()
		{
			set_no_action();
			// The row still highlighted in the scores table is mapped to its list position; the
			// table is rebuilt because later positions shift after a removal.
			Cosmos.instance().remove_opponent((int)my_real_index[my_scores_table.get_selection()]);
			update_opponent_table();
			// Clearing the field drops the dialog once the removal is done.
			my_dialog = null;
		}

		/**
		* Close the remove dialog
		*/
		protected void on_remove_cancel()
		{
			set_no_action();
			my_dialog = null;
		}

		#endregion
	}
}
