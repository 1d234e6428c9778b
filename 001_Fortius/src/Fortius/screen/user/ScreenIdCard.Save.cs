using System;


namespace Fortius.screen.user
{
  /// <summary>
  /// Saven van het ID-kaart scherm
  /// </summary>
  public partial class ScreenIdCard
  {
    /// <summary>
    /// Activeert saven
    /// </summary>
    protected void on_save_ok()
    {
      // A name that another rider already has is refused, as ScreenTeam refuses a team name, and
      // nothing is saved.
      Fortius.core.user.User other = Fortius.core.user.UserManager.instance().get_user(my_name.get_value());
      if (other != null && other != my_user)
      {
        open_error_dialog("\"" + my_name.get_value() + "\" " + Language.get_text("trainingsprogrammanieuw.dialoog.1"));
        return;
      }
      // Name, e-mail, country and notes have no validate handler, so they are taken from their
      // fields here; the other fields were already taken over when they were validated.
      on_validate_name();
      my_user.email = my_email.get_value();
      my_user.country = my_country.get_value();
      my_user.notes = my_notes.get_value();

      // A renamed rider loses the file under the old name; add_user then saves the rider under
      // the new name (a new rider is added to the list and to its team).
      if (my_action == Action.EDIT && my_old_user.name != my_user.name)
        Fortius.core.user.UserManager.instance().rename_user(my_old_user.name, my_user.name);
      Fortius.core.user.UserManager.instance().add_user(my_user);

      my_dialog = null;
      my_action = Action.VIEW;
      base.on_close();
    }
  }
}
