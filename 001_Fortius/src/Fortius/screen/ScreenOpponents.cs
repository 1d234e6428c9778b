using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using ralsavik.gui;
using Fortius.core.common;
using Fortius.core.user;
using Fortius.screen.user;

namespace Fortius.screen {

	/// <summary>
	/// Vorige resultaten ter vergelijken
	/// </summary>
	public class ScreenOpponents : UIScreen {

		/// <summary>
		/// Static, set from outside before restart, which shows it in the info box.
		/// </summary>
		public static string my_program_name = "";
		
		protected enum Action {
			NONE,
			ID,
		}
		
		// Managers
		protected AimFont my_font;
		protected ContentBox my_infobox;

		// Applicatie
		public static Application my_application;
		/// <summary>
		/// All recorded opponents, static and filled from outside. update_opponents_all walks
		/// through it, so it must not be null.
		/// </summary>
		public static System.Collections.ArrayList my_opponents_all;

		// Object om te renderen
		protected Table my_opponents_table;
		protected Table my_selected_opponents_table;
		protected ShirtBox my_shirtbox;
		protected DirectionButton my_button_up;
		protected DirectionButton my_button_down;
		protected ValueButton my_percentage_button;
		protected PushButton my_id_button;

		protected Icons my_icons = new Icons();
		protected Action my_action = Action.NONE;


		/// <summary>
		/// Constructor
		/// </summary>
		public ScreenOpponents() {
		}


		/// <summary>
		/// Initialize
		/// </summary>
		/// <returns>succes</returns>
		public override bool Init() {
			if (!Init(Language.get_text("opponenten.naam"))) {
				return false;
			}

			my_id_button = add_push_button( Language.get_text("opponenten.knop.0") );
			my_id_button.on_activate += new ralsavik.gui.Component.ButtonActivate(on_idcard);

			PushButton button = add_push_button( Language.get_text("opponenten.knop.1") );
			button.on_activate += new ralsavik.gui.Component.ButtonActivate(on_close);

			// Header in de goede taal
			my_infobox = new ContentBox( 40, 70 );
			my_infobox.set_width(819);
			add_control( my_infobox );

			my_opponents_table = new Table( 40, 300, 919, 400 );
			my_opponents_table.add_column_width( 300 );
			my_opponents_table.add_column_width( 300 );
			my_opponents_table.add_column_width( 140 );
			System.Collections.ArrayList arraylist = new System.Collections.ArrayList();
			arraylist.Add( Language.get_text("opponenten.info.2") );
			arraylist.Add( Language.get_text("opponenten.info.3") );
			arraylist.Add( Language.get_text("opponenten.info.4") );
			my_opponents_table.add_row( arraylist );
			add_control( my_opponents_table );
			my_opponents_table.on_select_change += new Table.SelectChange( on_opponents_change );
			my_opponents_table.on_activate += new Component.ButtonActivate(on_opponents_activate);

			my_button_up = new DirectionButton( 350, 680, DirectionButton.Type.UP );
			add_control( my_button_up );
			my_button_up.on_activate += new Component.ButtonActivate(on_button_up);

			my_button_down = new DirectionButton( 550, 680, DirectionButton.Type.DOWN );
			add_control( my_button_down );
			my_button_down.on_activate += new Component.ButtonActivate(on_button_down);

			my_selected_opponents_table = new Table( 40, 800, 919, 330 );
			my_selected_opponents_table.add_column_width( 10 );
			my_selected_opponents_table.add_column_width( 20 );
			my_selected_opponents_table.add_column_width( 400 );
			my_selected_opponents_table.add_column_width( 150 );
			my_selected_opponents_table.add_column_width( 200 );
			arraylist = new System.Collections.ArrayList();
			arraylist.Add("");
			arraylist.Add("");
			arraylist.Add( Language.get_text("opponenten.info.2") );
			arraylist.Add( Language.get_text("opponenten.info.4") );
			arraylist.Add("");
			my_selected_opponents_table.add_row( arraylist );
			add_control( my_selected_opponents_table );
			my_selected_opponents_table.on_select_change += new Table.SelectChange( on_selected_opponents_change );

			my_percentage_button = new ValueButton( 40, 1120, Language.get_text("opponenten.knop.2") );
			// The handicap percentage is kept between -20 and 20.
			my_percentage_button.set_border_values(-20,20);
			add_control( my_percentage_button );
			my_percentage_button.on_value_change += new ValueButton.ValueChange(on_percentage_change);

			my_shirtbox = new ShirtBox(980,50,600,870);
			add_control( my_shirtbox );

			my_font = new AimFont( MenuApp.instance().ConsoleFont );

			// Iconen
			my_icons.init();

			my_is_init = true;
			return true;
		}


		/// <summary>
		/// Restart
		/// </summary>
		public override void restart() {
			base.restart();

			// Index 3 is the selected-opponents table, counting the two push buttons, the info box
			// and the opponents table, in that order.
			select(3); //select "SELECTED OPPONENTS", not the selectable "ADD OPPONENTS" -- want je kan niet met ADD OPPONENTS spelen ;-)
			my_action = Action.NONE;

			// Dingen die veranderen
			my_shirtbox.select_shirt( UserManager.instance().current_user.team.shirt ); 

			// Een nieuw deel van de infobox opvullen
			my_infobox.clear_text();
			my_infobox.add_text( Language.get_text("opponenten.info.0"), UserManager.instance().current_user.name );
			my_infobox.add_text( Language.get_text("opponenten.info.1"), my_program_name );

			// Update tabellen
			update_selected_opponents(); // update both

			//Long list?
			if (my_selected_opponents_table.get_size() == 5) { //is the table full? = 5x down
				my_button_down.enable(false);
			} else {
				my_button_down.enable(true);
			}

			//Up bar - long list?
			if (my_selected_opponents_table.get_size() == 0) {  // is the up-down list empty
				my_button_up.enable(false);
			} else {
				my_button_up.enable(true);
			}

			my_id_button.set_selectable(true);

		}


		/// <summary>
		/// Button up - een uit de list
		/// </summary>
		protected void on_button_up() {
			//get the selection
			int at = my_selected_opponents_table.get_selection();
			
			//In the range?
			if (at >=0 && at < 5 ) {
				//Put back
				my_application.selected_opponent_at -= at;
				//Update tables
				update_selected_opponents();
				my_button_down.enable(true);
				//Long list
				if (my_selected_opponents_table.get_size()==0) {
					my_button_up.enable(false);
				}
			}
		}

		/// <summary>
		/// Down naar de trein
		/// </summary>
		protected void on_button_down() {
			// Pressing down on a full list, or with nothing selected in the opponents table,
			// closes the screen instead of adding.
			if (my_selected_opponents_table.get_size() == 5 || my_opponents_table.get_selection() < 0 ) {
				on_close();
				return;
			} //If the table is full and ready to go, don't accept more; quit.

			// The selected recording is passed to Application's + operator, with the adding rule
			// left to it. get_selected_opponent may return null.
			my_application.selected_opponent = my_application.selected_opponent + get_selected_opponent();
			
			//Update the selected opponents
			update_selected_opponents();
			
			//Long list
			if (my_selected_opponents_table.get_size() == 5) {
				my_button_down.enable(false);
			}
			my_button_up.enable(true);
		}


		/// <summary>
		/// Update naar alle tegenstanders
		/// </summary>
		protected void update_opponents_all() {
			my_opponents_table.clear();
			foreach(Opponent opponent in my_opponents_all) {
				
				// A recording is hidden from the list of choices unless it was selected and then
				// removed, which is marked by a percentage of 0. In that case it is offered again.
				bool on_list = true; // eerst checken of de opponent er al in zit... (maar niet gedelete is!)
				int i = 0;
				foreach(Opponent selected in my_application.selected_opponents) { // is this opponent already part of the list?
					if (selected == opponent && my_application.get_opponent_percentage(i) == 0 ) { // but if they are deleted; i.e. percentage == 0, it's fine!
						on_list = false;
					}
					i++;
				}
				if (on_list) {
					System.Collections.ArrayList arraylist = new System.Collections.ArrayList();
					arraylist.Add( opponent.user.name);
					arraylist.Add( opponent.date_string );
					arraylist.Add( opponent.get_duration_string(0) );
					my_opponents_table.add_row( arraylist );
				}				
			}

			// One extra row for virtual opponents is added after the recordings, with no matching
			// entry in my_opponents_all.
			if (my_application.has_virtual_opponents() ) {
				System.Collections.ArrayList arraylist = new System.Collections.ArrayList();
				arraylist.Add( Language.get_text("opponenten.info.7") );
				arraylist.Add( "" );
				arraylist.Add( "" );
				my_opponents_table.add_row( arraylist );
			}
		}


		/// <summary>
		///  Update selected opponents table
		/// </summary>
		protected void update_selected_opponents() {
			// Both tables are rebuilt together, so the filter and the selected list stay in step.
			update_opponents_all(); // update this one too please

			// The selection is saved before clear and restored after the rebuild, so the cursor
			// stays on the same row.
			int at = my_selected_opponents_table.get_selection();
			my_selected_opponents_table.clear();
			int i = 0;
			foreach(Opponent opponent in my_application.selected_opponents) {
				System.Collections.ArrayList arraylist = new System.Collections.ArrayList();
				arraylist.Add( "" );
				arraylist.Add( (i + 1).ToString() );
				arraylist.Add( opponent.user.name );
				arraylist.Add( opponent.get_duration_string(my_application.get_opponent_percentage(i)) );
				arraylist.Add( my_application.get_opponent_percentage(i).ToString() + "%" );
				my_selected_opponents_table.add_row( arraylist );
				i++;
			}
			
			// Virtual opponents come after the recorded ones, and their numbers continue from i.
			for (int j = 0; j < my_application.my_virtual_opponents_count; j++)
			{  //display the virtual opponents after the opponent did
				System.Collections.ArrayList arraylist = new System.Collections.ArrayList();
				arraylist.Add( "" );
				arraylist.Add( (i + 1).ToString() );
				arraylist.Add( Language.get_text("opponenten.info.7") );
				arraylist.Add( "" );
				arraylist.Add( "" );
				my_selected_opponents_table.add_row( arraylist );
				i++;
			}
			
			if (at >= 0) {
				my_selected_opponents_table.set_selection( at );
			}
			
			if (my_action == Action.NONE) {
				on_selected_opponents_change( my_selected_opponents_table.get_selection() );
			}
			// The shirt box gets the total count, recorded plus virtual.
			my_shirtbox.set_opponents( my_application.selected_opponents.Count + my_application.my_virtual_opponents_count ); //Actually, shirtbox only needs to know the opponent count.
		}
		
		/// <summary>
		/// Haal the tegenstander op die nog geselecteerd is
		/// </summary>
		/// <returns></returns>
		protected Opponent get_selected_opponent() {
			// loop trough to find recorded performance at table position (array may have gaps because of deletions/DNFs)
			int at = my_opponents_table.get_selection();
			int i = 0;
			int j = 0;
			
			foreach(Opponent opponent in my_opponents_all) {
				
				bool on_list = true; // eerst checken of de opponent er al in zit... (maar niet gedelete is!)
				int k = 0;
				foreach(Opponent selected in my_application.selected_opponents) { // is this opponent already part of the list?
					if (selected == opponent && my_application.get_opponent_percentage(k) == 0 ) { // but if they are deleted; i.e. percentage == 0, it's fine!
						on_list = false;
					}
					k++;
				}
				if (on_list) {
					if (at == i) {
						return (Opponent) my_opponents_all[j];
					}
					i++;
				}
				j++;
			}
			// Null is returned for the virtual row, the header row, or no selection.
			return null;
		}
		
		protected void on_opponents_activate() {
			// In ID mode, activating a row opens the ID card through on_opponents_change instead
			// of adding the opponent.
			if (my_action != Action.ID) {
				on_button_down();
				SelectPrevControl();
			}
		}
		
		/// <summary>
		/// Schakeling van geselecteerd object doorgegeven
		/// </summary>
		/// <param name="i"></param>
		protected void on_opponents_change( int i ) {
			if (my_action == Action.ID && get_selected_opponent() != null ) {
				ScreenIdCard.my_user = get_selected_opponent().user;
				ScreenIdCard.my_action= ScreenIdCard.Action.VIEW;
				my_id_button.set_selectable(true);
				MenuApp.instance().to_screen( MenuApp.instance().my_screenmanager.my_id_card );
			}
		}

		/// <summary>
		/// Schakeling van de geselecteerde tegenstanders
		/// </summary>
		/// <param name="i"></param>
		protected void on_selected_opponents_change( int i ) {
			// Virtual rows come after the recorded opponents, so their indexes fail this check and
			// open no ID card.
			if (my_action == Action.ID && i >= 0 && i < my_application.selected_opponents.Count ) {
				ScreenIdCard.my_user = ( (Opponent) my_application.selected_opponents[i] ).user;
				ScreenIdCard.my_action= ScreenIdCard.Action.VIEW;
				my_id_button.set_selectable(true);
				MenuApp.instance().to_screen( MenuApp.instance().my_screenmanager.my_id_card );
			}
			// The percentage button is synced only for rows 0 to 4.
			if ( i >= 0 && i < 5 ) {
				my_percentage_button.set_value( my_application.get_opponent_percentage( i ) );
			}
		}

		/// <summary>
		/// Schakeling van de percentage en update tegenstanders
		/// </summary>
		/// <param name="i"></param>
		protected void on_percentage_change( int i ) {
			
			// With no row highlighted, there is no opponent the percentage could apply to.
			if (my_selected_opponents_table.get_selection() < 0) { //if nothing has been highlighted, return
				return;
			}
			
			//set and get the new set-percentage
			int new_percentage = my_application.set_opponent_percentage(my_selected_opponents_table.get_selection(), i ); 
			//Move the list to have it follow properly
			my_selected_opponents_table.set_selection( new_percentage );
			update_selected_opponents();
		}

		/// <summary>
		/// ID pressed
		/// </summary>
		protected void on_idcard() {
			// ID mode stays on, and the next table selection opens that opponent's card instead of
			// adding it.
			my_action = Action.ID;
			my_id_button.set_selectable(false);
		}

		/// <summary>
		/// Draw
		/// </summary>
		/// <param name="device"></param>
		public override void draw(Device device) {
			draw_background();
			draw_controls( device );
			my_font.draw(Language.get_text("opponenten.info.5"), 120, 260, Color.FromArgb(255, 255, 255));
			my_font.draw(Language.get_text("opponenten.info.6"), 120, 760, Color.FromArgb(255, 255, 255));
			
			// Five number icons, one per possible slot, 44 pixels apart, starting at y 868.
			for (int i = 1; i < 6; i++) {
				my_icons.draw( i, 70, 824 + (i * 44));
			}

			draw_name();
		}
	}
}
