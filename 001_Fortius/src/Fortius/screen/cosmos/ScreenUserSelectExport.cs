/*
 * Lets the user pick users from the local teams into a selection held by Cosmos and then export
 * that selection. Three tables work together: the teams, the users of the highlighted team that
 * are not yet selected, and the current selection. The right and left buttons move the highlighted
 * user into or out of the Cosmos selection. Every such change rebuilds the selection table, which
 * in turn rebuilds the user table, so a selected user is left out of the user list. restart resets
 * the Cosmos selection and reloads the team list each time the screen is shown.
 */
using System;
using System.Collections;
using System.Drawing;

using ralsavik.gui;

using Fortius.core;
using Fortius.core.cosmos;
using Fortius.core.user;

namespace Fortius.screen.cosmos
{
	/// <summary>
	/// Summary description for ScreenUserSelectExport.
	/// </summary>
	public class ScreenUserSelectExport : UIScreen
	{
		protected AimFont my_font = null;

		protected Table my_team_table = null;
		protected Table my_user_table = null;
		protected Table my_selected_table = null;
		
		public ScreenUserSelectExport()
		{
		}

		public override bool Init()
		{
			if (!Init(Language.get_text("selectiegebruikerexport.naam"))) return false;
			
			/*controls*/
			add_push_button(Language.get_text("selectiegebruikerexport.knop.0")).on_activate += new Component.ButtonActivate(on_export);
			add_push_button(Language.get_text("selectiegebruikerexport.knop.1")).on_activate += new Component.ButtonActivate(on_close);

			/* tabellen met de echte data */
			my_team_table = new Table(70, 120, 400, 700);
			my_team_table.add_column_width(200);
			ArrayList al = new ArrayList();
			al.Add(Language.get_text("selectiegebruikerimport.info.0"));
			my_team_table.add_row(al);
			add_control(my_team_table);

			// Both a selection change and a highlight rebuild the user table, so the user list
			// follows the team cursor.
			my_team_table.on_select_change += new Table.SelectChange(on_team_change);
			my_team_table.on_select_highlight += new Table.SelectChange(on_team_change);

			my_user_table = new Table(470, 120, 450, 700);
			my_user_table.add_column_width(200);
			al = new ArrayList();
			al.Add(Language.get_text("selectiegebruikerimport.info.1"));
			my_user_table.add_row(al);
			add_control(my_user_table);

			// Activating a user row moves that user to the selection, the same as pressing the
			// right button.
			my_user_table.on_activate += new Component.ButtonActivate(on_user_table_activate);		

			DirectionButton dr_button = new DirectionButton(950, 200, DirectionButton.Type.RIGHT);
			add_control(dr_button);
			dr_button.on_activate += new Component.ButtonActivate(on_button_right);

			DirectionButton dl_button = new DirectionButton(950, 300, DirectionButton.Type.LEFT);
			add_control(dl_button);
			dl_button.on_activate += new Component.ButtonActivate(on_button_left);

			my_selected_table = new Table(1090, 120, 450, 700);
			my_selected_table.add_column_width(200);
			al = new ArrayList();
			al.Add(Language.get_text("selectiegebruikerimport.info.2"));
			my_selected_table.add_row(al);
			add_control(my_selected_table);
			
			my_font = new AimFont(MenuApp.instance().ConsoleFont);
			my_font.set_size(1.5);
			my_is_init = true;
			return true;
		}

		public override void restart()
		{
			base.restart();

			// Both kinds of Cosmos selection are reset on every visit, so picks from an earlier
			// visit do not carry over.
			Cosmos.instance().clear_selected();

			my_team_table.clear();
			foreach (Team t in UserManager.instance().teams)
			{
				ArrayList al = new ArrayList();
				al.Add(t.name);
				my_team_table.add_row(al);
			}
			// Fills the user table for whichever team row is selected after the team list has been
			// refilled.
			on_team_change(my_team_table.get_selection());
			
			
			Cosmos.instance().clear_selected_user();
			update_selected_table();
		}

		protected void on_team_change(int i)
		{
			update_users_table();
		}

		protected void on_user_table_activate()
		{
			on_button_right();
			// on_button_right has already rebuilt both tables by the time focus steps back one
			// control.
			SelectPrevControl();
		}

		protected void on_button_left()
		{
			// With an empty selection table there is no row index to remove, so nothing happens.
			if (my_selected_table.get_size() > 0)
			{
				Cosmos.instance().remove_selected_user_at(my_selected_table.get_selection());
				update_selected_table();
			}
		}

		protected void on_button_right()
		{
			if (my_user_table.get_size() == 0) return;

			// The user is looked up by the text in column 0, the name. A null result leaves the
			// selection unchanged.
			User u = UserManager.instance().get_user(my_user_table.get_selected(0));

			if (u != null)
			{
				Cosmos.instance().add_selected_user(u);
				update_selected_table();
			}
		}


		protected void update_users_table()
		{
			my_user_table.clear();
			// Lists the users of the team named in column 0 of the team row. Users already
			// selected in Cosmos are skipped, matched by team name and user name.
			foreach (User u in UserManager.instance().get_users_of_team(my_team_table.get_selected(0)))
			{
				if (!Cosmos.instance().user_is_selected(u.team_name, u.name))
				{
					ArrayList al = new ArrayList();
					al.Add(u.name);
					my_user_table.add_row(al);
				}
			}
			// Called after every rebuild, because the row count may have changed under the current
			// cursor.
			my_user_table.validate_selection();
		}

		protected void update_selected_table()
		{
			my_selected_table.clear();
			foreach (User u in Cosmos.instance().get_selected_users())
			{
				ArrayList al = new ArrayList();
				al.Add(u.name);
				my_selected_table.add_row(al);
			}
			my_selected_table.validate_selection();
			// The user table is rebuilt last so it reflects the new selection.
			update_users_table();
		}

		protected void on_export()
		{
			Cosmos.instance().export_selected_users();
			
			// The selection table is redrawn from Cosmos after the export, showing whatever the
			// export left in the list.
			update_selected_table();			
		}


		public override void draw(Microsoft.DirectX.Direct3D.Device device)
		{
			base.draw(device);
			
			my_font.draw("PC", 770, 60, Color.FromArgb(47, 0, 113));
			my_font.draw("Cosmos", 1270, 60, Color.FromArgb(47, 0, 113));
		}

	}
}
