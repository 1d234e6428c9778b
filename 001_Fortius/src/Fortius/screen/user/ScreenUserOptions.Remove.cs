using System;
using ralsavik.gui;
using Fortius.core.user;

namespace Fortius.screen.user
{
	/// <summary>
	/// Verwijderen van teams en gebruikers.
	/// </summary>
	public partial class ScreenUserOptions
	{
		/// <summary>
		/// Removes the team chosen in REMOVE mode together with its riders. When the selected rider
		/// was one of them, the selection falls back on the current user.
		/// </summary>
		protected void on_team_remove_ok()
		{
			Team team = UserManager.instance().get_team_at(my_teams.get_selection());
			UserManager.instance().remove_team_at(my_teams.get_selection());
			if (my_selected.team_name == team.name)
			{
				my_selected = UserManager.instance().current_user;
			}
			this.update_screen();
			my_dialog = null;
		}

		/// <summary>
		/// Removes the rider chosen in REMOVE mode with his opponents. When he was the selected
		/// rider, the selection falls back on the current user.
		/// </summary>
		protected void on_user_remove_ok()
		{
			User user = UserManager.instance().get_user_at(my_teams.get_selected(0), my_users.get_selection());
			UserManager.instance().remove_user(user.name);
			if (user == my_selected)
			{
				my_selected = UserManager.instance().current_user;
			}
			this.update_screen();
			my_dialog = null;
		}
	}
}
