/*
 * Shows teams and their riders in two tables and lets the user pick the current rider, and create,
 * view, edit or remove teams and riders. The ID card, change and remove buttons set my_action; the
 * next pick in a table is then handled by on_change_team or on_change_user according to that mode,
 * and update_screen returns the mode to NONE. The static my_selected holds the rider that
 * update_screen selects again. ScreenTeam and ScreenIdCard get their target and mode through their
 * own static fields before MenuApp switches to them. Selected row indices are used directly as
 * indices into UserManager lists, so rows must be added in UserManager order.
 */
using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using ralsavik.gui;
using Fortius.core.user;
using Fortius.core;

namespace Fortius.screen.user
{
	/// <summary>
	/// Scherm voor gebruikersopties.
	/// </summary>
	public partial class ScreenUserOptions : ralsavik.gui.UIScreen
	{
		public ScreenUserOptions() : base()
		{
		}

		public override bool Init()
		{
			if (!Init(Language.get_text("gebruikersopties.naam")))
			{
				return false;
			}
			
			// Starts with a header row; update_screen clears both tables and refills them on every
			// restart.
			my_teams = new Table(70, 200, 450, 900);
			my_teams.add_column_width(200);
			ArrayList data = new ArrayList();
			data.Add(Language.get_text("gebruikersopties.info.0"));
			my_teams.add_row(data);
			this.add_control(my_teams);
			// Plain selection changes go to on_change_team; highlight moves do so only in NONE
			// mode, so the rider list follows the cursor through the teams.
			my_teams.on_select_change += new Table.SelectChange(this.on_change_team);
			my_teams.on_select_highlight += new Table.SelectChange(this.on_highlight_team);

			my_users = new Table(520, 200, 450, 900);
			my_users.add_column_width(200);
			data = new ArrayList();
			data.Add(Language.get_text("gebruikersopties.info.1"));
			my_users.add_row(data);
			this.add_control(my_users);
			// A pick in the rider list is handled by mode; activating a rider makes it the current
			// user, but only in NONE mode.
			my_users.on_select_change += new Table.SelectChange(this.on_change_user);
			my_users.on_activate += new Component.ButtonActivate(this.on_activate_user);

			my_id_button = this.add_push_button(Language.get_text("gebruikersopties.knop.0"));
			my_id_button.on_activate += new Component.ButtonActivate(this.on_idcard);
			
			my_change_button = this.add_push_button(Language.get_text("gebruikersopties.knop.1"));
			my_change_button.on_activate += new Component.ButtonActivate(this.on_change);

			my_remove_button = this.add_push_button(Language.get_text("gebruikersopties.knop.2"));			
			my_remove_button.on_activate += new Component.ButtonActivate(this.on_remove);

			PushButton new_team_button = this.add_push_button(Language.get_text("gebruikersopties.knop.3"));
			new_team_button.on_activate += new Component.ButtonActivate(this.on_new_team);

			PushButton new_user_button = this.add_push_button(Language.get_text("gebruikersopties.knop.4"));
			new_user_button.on_activate += new Component.ButtonActivate(this.on_new_user);

			PushButton close_button = this.add_push_button(Language.get_text("gebruikersopties.knop.5"));
			close_button.on_activate += new Component.ButtonActivate(this.on_close);
			
			my_is_init = true;
			return true;
		}

		/// <summary>
		/// Static, so it survives between visits to this screen; while it is null, restart falls
		/// back to the current user.
		/// </summary>
		public static User my_selected = null;

		/// <summary>
		/// Says how the next pick in either table is handled.
		/// </summary>
		protected enum Action
		{
			NONE,
			REMOVE,
			CHANGE,
			IDCARD,
		}

		protected Action my_action = Action.NONE;

		private PushButton my_id_button;
		private PushButton my_remove_button;
		private PushButton my_change_button;

		private  Table my_teams;
		private  Table my_users;

		/// <summary>
		/// Makes all three mode buttons selectable again and ends any pending mode.
		/// </summary>
		protected void set_no_action()
		{
			my_remove_button.set_selectable(true);
			my_remove_button.set_state(Component.State.NORMAL);

			my_change_button.set_selectable(true);
			my_change_button.set_state(Component.State.NORMAL);

			my_id_button.set_selectable(true);
			my_id_button.set_state(Component.State.NORMAL);

			my_action = Action.NONE;
		}

		public override void restart() 
		{
			base.restart();
			if (my_selected == null)
			{
				my_selected = UserManager.instance().current_user;
			}
			this.update_screen();
		}


		protected void update_screen()
		{
			// Selects the team row whose name matches the selected rider's team; if several teams
			// share that name, the last match is selected.
			my_teams.clear();
			ArrayList data;

			// teams
			foreach (Team t in UserManager.instance().teams)
			{
				data = new ArrayList();
				data.Add(t.name);
				my_teams.add_row(data);

				if (my_selected.team_name == t.name)
				{
					my_teams.set_selection(my_teams.get_size()-1);
				}
			}

			// users of team
			my_users.clear();
			// Riders are looked up by the selected team row's column-0 text, and only if at least
			// one team exists.
			if (UserManager.instance().teams.Count > 0)
			{
				foreach (User u in UserManager.instance().get_users_of_team(my_teams.get_selected(0)))
				{
					data = new ArrayList();
					data.Add(u.name);
					my_users.add_row(data);
					if (u == my_selected)
					{
						my_users.set_selection(my_users.get_size()-1);
					}
				}
			}
			this.set_no_action();
		}

		/// <summary>
		/// Disables its own button to mark the active mode and re-enables the other two; the next
		/// rider pick opens that rider's ID card read-only.
		/// </summary>
		protected void on_idcard()
		{
			my_remove_button.set_selectable(true);
			my_remove_button.set_state(Component.State.NORMAL);

			my_change_button.set_selectable(true);
			my_change_button.set_state(Component.State.NORMAL);

			my_action = Action.IDCARD;
			my_id_button.set_selectable(false);
		}

		protected void on_change_team(int i)
		{
			switch (my_action)
			{
				// Refills the rider list for the team just picked and moves my_selected to that
				// team's first rider; if the team has no riders, my_selected is left unchanged.
				case Action.NONE:
					my_users.clear();
					ArrayList data = new ArrayList();
					if (UserManager.instance().get_users_of_team(my_teams.get_selected(0)).Count > 0)
					{
						my_selected = (User)UserManager.instance().get_users_of_team(my_teams.get_selected(0))[0];
					}
					foreach (User u in UserManager.instance().get_users_of_team(my_teams.get_selected(0)))
					{
						data = new ArrayList();
						data.Add(u.name);
						my_users.add_row(data);
					}
					my_users.validate_selection();
					break;

				// Read-only teams are refused with an error, after update_screen restores the
				// selection and leaves REMOVE mode.
				case Action.REMOVE:
					if (!UserManager.instance().get_team_at(my_teams.get_selection()).my_is_readonly)
					{
						this.open_team_remove_dialog();	
					}
					else
					{
						this.update_screen();
						this.open_error_dialog(Language.get_text("gebruikersopties.dialoog.1"));
					}
					break;

				// Opens the team editor, in VIEW mode for read-only teams; update_screen
				// afterwards leaves CHANGE mode.
				case Action.CHANGE:
					ScreenTeam.my_action = ScreenTeam.Action.EDIT;
					ArrayList teams = UserManager.instance().teams;
					ScreenTeam.my_team = (Team)teams[my_teams.get_selection()];
					if (ScreenTeam.my_team.my_is_readonly) ScreenTeam.my_action = ScreenTeam.Action.VIEW;
					MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_team_screen);
					this.update_screen();
					break;

				// In IDCARD mode, picking a team only rebuilds the screen and clears the mode.
				default:
					this.update_screen();
					break;
			}
		}
		
		private void on_highlight_team(int i)
		{
			if (my_action == Action.NONE)
			{
				this.on_change_team(i);
			}
		}

		protected void on_change_user(int i)
		{
			switch (my_action)
			{
				case Action.NONE:
					// A negative selection means no rider is selected; my_selected is then left as
					// it was.
					if (my_users.get_selection() >= 0)
					{
						my_selected = (User)UserManager.instance().get_users_of_team(my_teams.get_selected(0))[my_users.get_selection()];
					}
					break;

				// Removing a rider follows the same pattern as removing a team: a confirmation
				// dialog, or an error for read-only riders.
				case Action.REMOVE:
					if (my_users.get_selection() < 0)
						break;
					if (!UserManager.instance().get_user_at(my_teams.get_selected(0), my_users.get_selection()).my_is_readonly)
					{
						this.open_user_remove_dialog();
					}
					else
					{
						this.update_screen();
						this.open_error_dialog(Language.get_text("gebruikersopties.dialoog.0"));
					}
					break;

				// Opens the ID card editor for the picked rider, in VIEW mode when the rider is
				// read-only.
				case Action.CHANGE:
					if (my_users.get_selection() < 0)
						break;
					my_selected = (User)UserManager.instance().get_users_of_team(my_teams.get_selected(0))[my_users.get_selection()];
					ScreenIdCard.my_action = ScreenIdCard.Action.EDIT;
					ArrayList users = UserManager.instance().get_users_of_team(my_teams.get_selected(0));
					ScreenIdCard.my_user = (User)users[my_users.get_selection()];
					if (ScreenIdCard.my_user.my_is_readonly) ScreenIdCard.my_action = ScreenIdCard.Action.VIEW;
					MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_id_card);
					this.update_screen();
					break;


				case Action.IDCARD:
					// Opens the picked rider's card read-only; the ID button is made selectable
					// again even if no rider was picked.
					if (my_users.get_selection() >= 0)
					{
						ScreenIdCard.my_action = ScreenIdCard.Action.VIEW;
						ArrayList users2 = UserManager.instance().get_users_of_team(my_teams.get_selected(0));
						ScreenIdCard.my_user = (User)users2[my_users.get_selection()];
						MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_id_card);
					}
					my_id_button.set_selectable(true);
					my_id_button.set_state(Component.State.NORMAL);
					break;

				default:
					this.update_screen();
					break;
			}
		}

		protected void on_activate_user()
		{
			// Ignored when no rider is selected or while a mode button is pending.
			if (my_users.get_selection() < 0)
			{
				return;
			}

			if (my_action != Action.NONE)
			{
				return;
			}

			my_selected = (User)UserManager.instance().get_users_of_team(my_teams.get_selected(0))[my_users.get_selection()];
			// Sets the current user by team name and row index, then leaves the screen.
			UserManager.instance().set_current_user(my_teams.get_selected(0), my_users.get_selection());
			this.on_close();
		}

		/// <summary>
		/// Same pattern as on_idcard: it disables its own button and re-enables the other two.
		/// </summary>
		protected void on_change()
		{
			my_id_button.set_selectable(true);
			my_id_button.set_state(Component.State.NORMAL);
			my_remove_button.set_selectable(true);
			my_remove_button.set_state(Component.State.NORMAL);
			my_action = Action.CHANGE;
			my_change_button.set_selectable(false);
		}

		protected void on_remove()
		{
			my_id_button.set_selectable(true);
			my_id_button.set_state(Component.State.NORMAL);
			my_change_button.set_selectable(true);
			my_change_button.set_state(Component.State.NORMAL);
			my_action = Action.REMOVE;
			my_remove_button.set_selectable(false);
		}

		/// <summary>
		/// Confirm calls on_team_remove_ok and cancel calls on_remove_cancel; as with the other
		/// dialogs, the selection is cleared before the dialog takes input.
		/// </summary>
		protected void open_team_remove_dialog()
		{
			// De selectie van de knop uit
			GetSelectedControl().set_state(Component.State.NORMAL);
			m_selectedcontrol  = 0;

			my_dialog = new Dialog( 700, 300);
			my_dialog.set_text(Language.get_text("janeedialoog.dialoog.2"));

			PushButton ok_button = new PushButton(  50, 270);
			ok_button.set_caption(Language.get_text("janeedialoog.knop.0"));
			ok_button.set_state(Component.State.NORMAL);
			ok_button.on_activate += new Component.ButtonActivate(this.on_team_remove_ok);
			my_dialog.add_button(ok_button);

			PushButton cancel_button  = new PushButton( 400, 270);
			cancel_button.set_caption(Language.get_text("janeedialoog.knop.1"));
			cancel_button.set_state(Component.State.NORMAL);
			cancel_button.on_activate += new Component.ButtonActivate(this.on_remove_cancel);
			my_dialog.add_button(cancel_button);

			select(0);
		}

		/// <summary>
		/// Same layout as the team dialog; confirm calls on_user_remove_ok.
		/// </summary>
		protected void open_user_remove_dialog()
		{
			// De selectie van de knop uit
			GetSelectedControl().set_state(Component.State.NORMAL);
			m_selectedcontrol  = 0;

			my_dialog = new Dialog( 700, 300);
			my_dialog.set_text(Language.get_text("janeedialoog.dialoog.1"));

			PushButton ok_button = new PushButton(  50, 270);
			ok_button.set_caption(Language.get_text("janeedialoog.knop.0"));
			ok_button.set_state(Component.State.NORMAL);
			ok_button.on_activate += new Component.ButtonActivate(this.on_user_remove_ok);
			my_dialog.add_button(ok_button);

			PushButton cancel_button  = new PushButton( 400, 270);
			cancel_button.set_caption(Language.get_text("janeedialoog.knop.1"));
			cancel_button.set_state(Component.State.NORMAL);
			cancel_button.on_activate += new Component.ButtonActivate(this.on_remove_cancel);
			my_dialog.add_button(cancel_button);

			select(0);
		}

		protected void on_remove_cancel()
		{
			// Rebuilds the tables and leaves REMOVE mode before closing the dialog.
			this.update_screen();
			my_dialog = null;
		}

		protected void on_new_team()
		{
			// Opens the team editor in NEW mode.
			ScreenTeam.my_action = ScreenTeam.Action.NEW;
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_team_screen);
		}

		protected void on_new_user()
		{
			ScreenIdCard.my_action = ScreenIdCard.Action.NEW;
			// The new blank rider is assigned to the team currently selected in the team table.
			ScreenIdCard.my_user = new User();
			ScreenIdCard.my_user.team_name = my_teams.get_selected(0);
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_id_card);
		}
	}
}
