using System.Collections;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using ralsavik.gui;

namespace Fortius.screen.user {
	/// <summary>
	/// Bundel schermen om de gebruiker kan op bewerken
	/// </summary>
	public class ScreenClothing : UIScreen {

		protected ShirtBox my_shirtbox;
		protected Table my_shirts;

		/// <summary>
		/// Initialize
		/// </summary>
		/// <returns>succes</returns>
		public override bool Init() {
			if (!Init(Language.get_text("kledingset.naam"))) {
				return false;
			}
			PushButton button = add_push_button( Language.get_text("kledingset.knop.2") );
			button.on_activate += new ralsavik.gui.Component.ButtonActivate(on_close);

			my_shirtbox = new ShirtBox( 70, 70, 700, 700 );
			add_control( my_shirtbox );

			ArrayList arraylist;
			
			// The first row is the table's title; the table's selection counts from the row after it,
			// so selection 0 is the first shirt.
			my_shirts = new Table( 830, 70, 500, 700 );
			my_shirts.add_column_width( 200 );
			arraylist = new ArrayList();
			arraylist.Add( Language.get_text("kledingset.info.0") );
			my_shirts.add_row( arraylist );
			
			foreach(string name in ShirtBox.my_shirt_names) {
				arraylist = new ArrayList();
				arraylist.Add( name );
				my_shirts.add_row( arraylist );
			}
			// Shirts change both when selected and when just highlighted, so the preview follows
			// the cursor. The table index is the shirt's index.
			my_shirts.on_select_change += new Table.SelectChange( on_shirt_change );
			// Selecting a shirt also gives it to the team of the team screen.
			my_shirts.on_select_change += new Table.SelectChange( on_shirt_select );
			my_shirts.on_select_highlight += new Table.SelectChange( on_shirt_change );
			add_control( my_shirts );

			my_is_init = true;
			return true;
		}


		/// <summary>
		/// Callback als een shirt geselecteerd wordt
		/// </summary>
		/// <param name="i"></param>
		protected void on_shirt_change( int i ) {
			my_shirtbox.select_shirt(i);
		}

		/// <summary>
		/// Callback als een shirt gekozen wordt
		/// </summary>
		/// <param name="i"></param>
		protected void on_shirt_select( int i ) {
			if (ScreenTeam.my_team != null && ScreenTeam.my_action != ScreenTeam.Action.VIEW) {
				ScreenTeam.my_team.shirt = (string)ShirtBox.my_shirt_names[i];
			}
		}
		
	}

	
	/// <summary>
	/// Bundel schermen om de gebruiker kan op bewerken
	/// </summary>
	public class ScreenClothingNew : UIScreen {

		/// <summary>
		/// Initialize
		/// </summary>
		/// <returns>succes</returns>
		public override bool Init() {
			if (!Init(Language.get_text("kledingsetnieuw.naam"))) {
				return false;
			}

			// Buttons
			PushButton button = add_push_button( Language.get_text("kledingsetnieuw.knop.0") );
			button.on_activate += new ralsavik.gui.Component.ButtonActivate(on_close);

			my_is_init = true;
			return true;
		}
	}

}
