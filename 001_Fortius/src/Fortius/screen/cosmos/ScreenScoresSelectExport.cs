using System.Collections;
using System.Drawing;
using ralsavik.gui;
using Fortius.core;
using Fortius.core.catalyst;
using Fortius.core.common;
using Fortius.core.cosmos;
using Microsoft.DirectX.Direct3D;

namespace Fortius.screen.cosmos
{
	/// <summary>
	/// Summary description for ScreenScoresSelectExport.
	/// </summary>
	public class ScreenScoresSelectExport : UIScreen
	{
		#region Data members

		/**
		* The names of the programs$
		*/
		private Table my_program_table;

		/**
		* Names of the opponents$
		*/
		private Table my_opponents_table;

		private Table my_selection_table;

		protected AimFont my_font;

		protected ArrayList my_programs;

		private HeightsMap my_heightsmap;

		/// <summary>
		/// Maps each visible row of the opponents table to its position in the selected route's
		/// cosmos_opponents; rows for opponents already selected for export are skipped, so the two
		/// indices differ. Example: with opponents 0,1,2 and opponent 1 already selected, rows 0
		/// and 1 map to 0 and 2.
		/// </summary>
		protected ArrayList my_real_index;

		#endregion

		#region Constructor

		/**
		* Constructor for the scores selections screens
		*/
		public ScreenScoresSelectExport()
		{
		}

		#endregion

		#region Initialization

		public override bool Init()
		{
			if(!Init(Language.get_text("selectietraining.naam"))) {return false;}

			add_push_button(Language.get_text("selectietraining.knop.0")).on_activate += on_export;
			add_push_button(Language.get_text("selectietraining.knop.1")).on_activate += on_close;

			// add the heightsmap
			my_heightsmap = new HeightsMap(70, 120, false, true);
			add_control(my_heightsmap);

			// the table with the names of the programs
			my_program_table = new Table(70, 710, 500, 450);
			my_program_table.add_column_width(220);
			my_program_table.add_column_width(200);

			ArrayList ar = new ArrayList();
			ar.Add(Language.get_text("selectietraining.info.0"));
			ar.Add(Language.get_text("selectietraining.info.1"));
			my_program_table.add_row(ar);
			add_control(my_program_table);

			my_program_table.on_select_change	+= on_program_highlight;
			my_program_table.on_select_highlight += on_program_highlight;

			// table with the scores for the given program
			my_opponents_table = new Table(570, 710, 550, 450);
			my_opponents_table.add_column_width(300);
			my_opponents_table.add_column_width(200);

			ar = new ArrayList();
			ar.Add(Language.get_text("selectietraining.info.2"));
			ar.Add(Language.get_text("selectietraining.info.3"));
			my_opponents_table.add_row(ar);
			add_control(my_opponents_table);
			my_opponents_table.on_activate += on_button_right;

			// add the direction buttons
			DirectionButton butt = new DirectionButton(950, 300, DirectionButton.Type.RIGHT);
			add_control(butt);
			butt.on_activate += on_button_right;
			butt = new DirectionButton(950, 400, DirectionButton.Type.LEFT);
			add_control(butt);
			butt.on_activate += on_button_left;

			// table with the selected scores
			my_selection_table = new Table(1040, 120, 510, 600);
			my_selection_table.add_column_width(250);
			my_selection_table.add_column_width(200);
			ar = new ArrayList();
			ar.Add(Language.get_text("selectietraining.info.2"));
			ar.Add(Language.get_text("selectietraining.info.3"));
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
		* Handle the update and selection of programs
		*/
		public override void restart()
		{
			base.restart ();

			// clear some data
			Cosmos.instance().clear_selected();
			// The selection is cleared on every restart, so opponents chosen on an earlier visit
			// are not carried over.
			my_program_table.clear();

			my_programs = new ArrayList();
			// only real TrainRoute programs
			ArrayList programs = Catalyst.instance().get_programs_of_type(TrainRoute.Type.REALROUTE);
			foreach(TrainRoute route in programs) {
				if(route is SingleRoute) { // only onepersons
					// Only distance-based single-rider routes that have at least one opponent are
					// listed, so selecting any listed route always offers opponents to export.
					if(route.length_type == TrainRoute.LengthType.DISTANCE && ((SingleRoute)route).cosmos_opponents.Count > 0) {
						my_programs.Add(route);
						ArrayList ar = new ArrayList();
						ar.Add(route.name);
						if(CoreSettings.instance().my_system_options.my_is_in_miles) {
							ar.Add(StringFormatter.format_mi_from_meters(((SingleRoute)route).total_length) + " mi");
						} else {
							ar.Add(StringFormatter.format_km_from_meters(((SingleRoute)route).total_length) + " km");
						}
						my_program_table.add_row(ar);
					}
				}
			}
			// this fills the rest
			on_program_highlight(0);
		}

		/**
		* Handle the update of the heightsmap and the opponent table
		*/
		protected void on_program_highlight(int i)
		{
			// add the heightsmap
			if(my_program_table.get_size() > 0) {
				// Guarded because selecting from an empty route table has no row to pass on.
				Catalyst.instance().select_program(my_program_table.get_selected(0));
			}
			TrainRoute route = Catalyst.instance().selected_program;
			if(route is HeightSequence) {
				my_heightsmap.set_program((HeightSequence)route);
			}
			update_opponents();
		}

		/**
		* Update the opponents table
		*/
		protected void update_opponents()
		{
			// find the opponents for the selected program$
			my_opponents_table.clear();
			my_real_index = new ArrayList();
			int real_i = 0;
			TrainRoute route = Catalyst.instance().selected_program;
			if(route is SingleRoute && my_program_table.get_size() > 0) {
				SingleRoute route0 = (SingleRoute)route;
				foreach(Opponent opp in route0.cosmos_opponents) {
					// Opponents already selected for export are hidden here; real_i still advances
					// for them so my_real_index keeps pointing at their positions in
					// cosmos_opponents.
					if(!Cosmos.instance().opponent_is_selected(opp.to_tacxusb_struct().sTripHdr)) {
						// fill the row
						ArrayList ar = new ArrayList();
						ar.Add(opp.user.name);
						ar.Add(opp.get_duration_string(0));
						my_opponents_table.add_row(ar);
						my_real_index.Add(real_i);
					}
					++real_i;
				}
			}
			my_opponents_table.validate_selection();
		}

		/**
		* Called when the right button is pressed: add the selected opponent
		*/
		protected void on_button_right()
		{
			if(my_opponents_table.get_size() > 0) {
				TrainRoute route = Catalyst.instance().selected_program;
				if(route is SingleRoute) {
					SingleRoute route0 = (SingleRoute)route;

					// The table row is translated through my_real_index because rows skip
					// opponents already selected for export; indexing cosmos_opponents directly
					// with the row would pick the wrong opponent.
					Opponent opp = (Opponent)route0.cosmos_opponents[((int)my_real_index[my_opponents_table.get_selection()])];
					Cosmos.instance().add_selected_opponent(
						opp.to_tacxusb_struct(),
						opp.user,
						(SingleRoute)my_programs[my_program_table.get_selection()]);
					update_selection_table();
				}
			}
		}

		/**
		* Called when the left button is pressed: remove the selected opponent
		*/
		protected void on_button_left()
		{
			if(my_selection_table.get_size() > 0) {
				// The selection table lists opponents_for_export in order, so its row index is the
				// position removed.
				Cosmos.instance().remove_opponent_for_export_at(my_selection_table.get_selection());
				update_selection_table();
			}
		}

		/**
		* Update the selection table and update the opponents table
		*/
		protected void update_selection_table()
		{
			my_selection_table.clear();
			foreach(Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripMax sc in Cosmos.instance().get_opponents_for_export()) {
				ArrayList ar = new ArrayList();
				ar.Add(sc.sTripHdr.sUser.szUserName);
				ar.Add(StringFormatter.format_time((int)sc.sTripHdr.ulTripDuration, true));
				my_selection_table.add_row(ar);
			}
			// Refreshing the opponents table afterwards puts removed opponents back into the list
			// and hides newly added ones.
			update_opponents();
		}

		/**
		* Export all selected opponents
		*/
		protected void on_export()
		{
			Cosmos.instance().export_selected_opponents();
			// Rebuilds the tables after export so they match whatever the selection holds
			// afterwards.
			update_selection_table();
		}

		#endregion

		#region Drawing

		/**
		* override the draw method
		*/
		public override void draw(Device device)
		{
			base.draw(device);
			my_font.draw("PC", 790, 60, Color.FromArgb(47,0,113));
			my_font.draw("Cosmos", 1280, 60, Color.FromArgb(47,0,113));
		}

		#endregion
	}
}
