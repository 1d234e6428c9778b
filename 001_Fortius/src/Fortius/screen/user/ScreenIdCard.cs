/*
 * Shows one user's profile and, unless the screen is in VIEW mode, lets it be edited: team, name,
 * weight, gender, birthday, heart rate values and zones, length, email, country and notes. Init
 * builds three framed panels and the edit fields once, and restart must run after it each time the
 * screen is shown. restart snapshots the static my_user into my_old_user and fills the fields.
 * Each field handler parses its text straight back into my_user and then calls update_fields,
 * which rewrites every derived display from my_user. Callers choose the user and the mode through
 * the static my_user and my_action, and closing either shows the save dialog, goes straight to
 * saving, or leaves.
 */
using System;
using System.Collections;
using System.Diagnostics;


namespace Fortius.screen.user
{
  /// <summary>
  /// Scherm om gebruikersgegevens te bekijken
  /// </summary>
  public partial class ScreenIdCard : ralsavik.gui.UIScreen
  {
    /// <summary>
    /// Copy taken in restart before anything is edited; on_save_cancel assigns it back into my_user
    /// to undo all edits made on this screen.
    /// </summary>
    static public Fortius.core.user.User my_old_user = null;

    /// <summary>
    /// Team list shown in the dialog built by on_activate_team. Row 0 is a fixed localized entry
    /// and each later row is one team name; on_change_dialog_team reads column 0 of the selected
    /// row.
    /// </summary>
    private ralsavik.gui.Table my_teams;
    protected ralsavik.gui.PlaceMultiscale my_multi_place1;
    protected ralsavik.gui.PlaceMultiscale my_multi_place2;
    protected ralsavik.gui.PlaceMultiscale my_multi_place3;
    protected ralsavik.gui.ShirtBox my_shirtbox;
    protected ralsavik.gui.EditButton my_team;
    protected ralsavik.gui.EditButton my_name;
    protected ralsavik.gui.EditButton my_weight;
    protected ralsavik.gui.EditButton my_gender;
    protected ralsavik.gui.EditButton my_birthday;
    protected ralsavik.gui.EditButton my_max_hf;
    protected ralsavik.gui.EditButton my_rest_hf;
    protected ralsavik.gui.EditButton my_turningpoint;
    protected ralsavik.gui.EditButton my_heartzone1;
    protected ralsavik.gui.EditButton my_heartzone2;
    protected ralsavik.gui.EditButton my_heartzone3;
    protected ralsavik.gui.EditButton my_heartzone4;
    protected ralsavik.gui.EditButton my_heartzone5;
    protected ralsavik.gui.EditButton my_heartzone6;
    protected ralsavik.gui.EditButton my_length;
    protected ralsavik.gui.EditButton my_email;
    protected ralsavik.gui.EditButton my_country;
    protected ralsavik.gui.EditButton my_notes;
    protected bool my_is_modified;

    /// <summary>
    /// Static texture, rebuilt on every Init and shared by the three panel placements, which draw
    /// draws in turn.
    /// </summary>
    protected static ralsavik.gui.TextureMultiscale our_multi_texture = null;
    /// <summary>
    /// restart uses the mode to decide whether the fields can be selected, and on_close uses it to
    /// choose how closing proceeds.
    /// </summary>
    public enum Action
    {
      NEW = 0, VIEW = 1, EDIT = 2
    }

    /// <summary>
    /// Static user being shown or edited. Every handler writes into this instance directly, so
    /// edits are live before any save, and only on_save_cancel reverts them.
    /// </summary>
    public static Fortius.core.user.User my_user = new Fortius.core.user.User();
    /// <summary>
    /// Set by the caller before restart; on_save_cancel sets it back to VIEW.
    /// </summary>
    public static Action my_action = Action.VIEW;

    /// <summary>
    /// Initialiseert het scherm
    /// </summary>
    public override bool Init()
    {
      // Base initialisation with the localized title; if it fails, nothing else is built and false
      // is returned.
      if (!Init(Language.get_text("idkaart.naam")))
        return false;

      System.Diagnostics.Trace.WriteLine("ScreenIdCard Init()");
      System.Diagnostics.Trace.Flush();

      // The texture is cut at these x and y positions, and the panels below then resize single
      // bands by index.
      our_multi_texture = new ralsavik.gui.TextureMultiscale(ref ralsavik.gui.Resources.instance().my_image_bundle1);
      our_multi_texture.add_x_divide(0);
      our_multi_texture.add_x_divide(38);
      our_multi_texture.add_x_divide(185);
      our_multi_texture.add_x_divide(194);
      our_multi_texture.add_x_divide(743);
      our_multi_texture.add_x_divide(819);

      our_multi_texture.add_y_divide(0);
      our_multi_texture.add_y_divide(38);
      our_multi_texture.add_y_divide(250);
      our_multi_texture.add_y_divide(316);

      // Three panels stacked at x 70 and y 50, 365 and 860. They hold 5, 9 and 4 field rows
      // respectively.
      my_multi_place1 = new ralsavik.gui.PlaceMultiscale(our_multi_texture, 70, 50);
      my_multi_place2 = new ralsavik.gui.PlaceMultiscale(our_multi_texture, 70, 365);
      my_multi_place3 = new ralsavik.gui.PlaceMultiscale(our_multi_texture, 70, 860);

      // dx is the width given to every EditButton. The panel band at index 1 is set to dx - 30 =
      // 370.
      int dx = 400;
      System.Diagnostics.Trace.WriteLine("ScreenIdCard Init() 1");
      System.Diagnostics.Trace.Flush();
      my_multi_place1.set_width_at(dx - 30, 1);
      my_multi_place1.set_width_at(400, 3);
      // Only the band-1 height differs per panel (200, 380, 250), which sizes each frame for its
      // own number of rows.
      my_multi_place1.set_height_at(200, 1);

      my_multi_place2.set_width_at(dx - 30, 1);
      my_multi_place2.set_width_at(400, 3);
      my_multi_place2.set_height_at(380, 1);

      my_multi_place3.set_width_at(dx - 30, 1);
      my_multi_place3.set_width_at(400, 3);
      my_multi_place3.set_height_at(250, 1);

      // The close button runs on_close, which decides between leaving, asking to save or saving at
      // once.
      add_push_button(Language.get_text("info.knop.4")).on_activate += new ralsavik.gui.Component.ButtonActivate(on_close);

      System.Diagnostics.Trace.WriteLine("ScreenIdCard Init() 2");
      System.Diagnostics.Trace.Flush();

      // Shirt preview to the right of the panels; restart and on_change_dialog_team select the
      // shirt of the user's team in it.
      my_shirtbox = new ralsavik.gui.ShirtBox(980, 50, 600, 600);
      System.Diagnostics.Trace.WriteLine("ScreenIdCard Init() 22");
      System.Diagnostics.Trace.Flush();
      add_control(my_shirtbox);

      // Row n of a panel sits at panel y + 25 + 45 * n. For example, birthday (row 4 of panel 1)
      // is at 50 + 25 + 180 = 255.
      int dy = 45;
      int dy_eerste = 25;

      System.Diagnostics.Trace.WriteLine("ScreenIdCard Init() 23");
      System.Diagnostics.Trace.Flush();

      // Both activating the team field and any edit change in it open the team dialog, so the team
      // is chosen from the list rather than typed.
      my_team = new ralsavik.gui.EditButton(my_multi_place1.get_x() + 38, my_multi_place1.get_y() + dy_eerste, Language.get_text("idkaart.info.0"), "", dx);
      add_control(my_team);
      my_team.on_activate += new ralsavik.gui.Component.ButtonActivate(on_activate_team);
      my_team.my_editbox.on_edit_change += new ralsavik.gui.EditBox.EditChange(on_activate_team);

      my_name = new ralsavik.gui.EditButton(my_multi_place1.get_x() + 38, my_multi_place1.get_y() + dy + dy_eerste, Language.get_text("idkaart.info.1"), "", dx);
      // Name is limited to 16 characters, and the filter is set to FILENAME_ONLY.
      my_name.set_max_charcount(16);
      my_name.set_filter(ralsavik.gui.EditButton.Filter.FILENAME_ONLY);
      add_control(my_name);

      // Weight accepts numbers only, and its validate handler parses the text back into my_user.
      my_weight = new ralsavik.gui.EditButton(my_multi_place1.get_x() + 38, my_multi_place1.get_y() + dy * 2 + dy_eerste, Language.get_text("idkaart.info.2"), "", dx);
      add_control(my_weight);
      my_weight.set_filter(ralsavik.gui.EditButton.Filter.NUMBERS_ONLY);
      my_weight.on_validate += new ralsavik.gui.EditButton.Validate(on_validate_weight);

      // Like the team field, gender reacts to both activation and edit change, and each call flips
      // the stored gender.
      my_gender = new ralsavik.gui.EditButton(my_multi_place1.get_x() + 38, my_multi_place1.get_y() + dy * 3 + dy_eerste, Language.get_text("idkaart.info.3"), "", dx);
      add_control(my_gender);
      my_gender.on_activate += new ralsavik.gui.Component.ButtonActivate(on_activate_gender);
      my_gender.my_editbox.on_edit_change += new ralsavik.gui.EditBox.EditChange(on_activate_gender);

      // Birthday is typed as numbers and parsed in on_validate_date, which draw also calls
      // whenever this field is not selected.
      my_birthday = new ralsavik.gui.EditButton(my_multi_place1.get_x() + 38, my_multi_place1.get_y() + dy * 4 + dy_eerste, Language.get_text("idkaart.info.4"), "", dx);
      add_control(my_birthday);
      my_birthday.set_filter(ralsavik.gui.EditButton.Filter.NUMBERS_ONLY);
      my_birthday.on_validate += new ralsavik.gui.EditButton.Validate(on_validate_date);

      // Panel 2 holds the heart values: max, rest, turning point and the six zone rows, each with
      // its own validate handler.
      my_max_hf = new ralsavik.gui.EditButton(my_multi_place2.get_x() + 38, my_multi_place2.get_y() + dy_eerste, Language.get_text("idkaart.info.5"), "", dx);
      add_control(my_max_hf);
      my_max_hf.set_filter(ralsavik.gui.EditButton.Filter.NUMBERS_ONLY);
      my_max_hf.on_validate += new ralsavik.gui.EditButton.Validate(on_validate_max_hf);

      my_rest_hf = new ralsavik.gui.EditButton(my_multi_place2.get_x() + 38, my_multi_place2.get_y() + dy + dy_eerste, Language.get_text("idkaart.info.6"), "", dx);
      add_control(my_rest_hf);
      my_rest_hf.set_filter(ralsavik.gui.EditButton.Filter.NUMBERS_ONLY);
      my_rest_hf.on_validate += new ralsavik.gui.EditButton.Validate(on_validate_rest_hf);

      my_turningpoint = new ralsavik.gui.EditButton(my_multi_place2.get_x() + 38, my_multi_place2.get_y() + dy * 2 + dy_eerste, Language.get_text("idkaart.info.7"), "", dx);
      add_control(my_turningpoint);
      my_turningpoint.set_filter(ralsavik.gui.EditButton.Filter.NUMBERS_ONLY);
      my_turningpoint.on_validate += new ralsavik.gui.EditButton.Validate(on_validate_turningpoint);

      // Each zone field k shows the boundaries k-1 and k, so the six fields share five stored
      // boundaries.
      my_heartzone1 = new ralsavik.gui.EditButton(my_multi_place2.get_x() + 38, my_multi_place2.get_y() + dy * 3 + dy_eerste, Language.get_text("idkaart.info.8"), "", dx);
      add_control(my_heartzone1);
      my_heartzone1.set_filter(ralsavik.gui.EditButton.Filter.NUMBERS_ONLY);
      my_heartzone1.on_validate += new ralsavik.gui.EditButton.Validate(on_validate_heartzone1);

      my_heartzone2 = new ralsavik.gui.EditButton(my_multi_place2.get_x() + 38, my_multi_place2.get_y() + dy * 4 + dy_eerste, Language.get_text("idkaart.info.9"), "", dx);
      add_control(my_heartzone2);
      my_heartzone2.set_filter(ralsavik.gui.EditButton.Filter.NUMBERS_ONLY);
      my_heartzone2.on_validate += new ralsavik.gui.EditButton.Validate(on_validate_heartzone2);

      my_heartzone3 = new ralsavik.gui.EditButton(my_multi_place2.get_x() + 38, my_multi_place2.get_y() + dy * 5 + dy_eerste, Language.get_text("idkaart.info.10"), "", dx);
      add_control(my_heartzone3);
      my_heartzone3.set_filter(ralsavik.gui.EditButton.Filter.NUMBERS_ONLY);
      my_heartzone3.on_validate += new ralsavik.gui.EditButton.Validate(on_validate_heartzone3);

      my_heartzone4 = new ralsavik.gui.EditButton(my_multi_place2.get_x() + 38, my_multi_place2.get_y() + dy * 6 + dy_eerste, Language.get_text("idkaart.info.11"), "", dx);
      add_control(my_heartzone4);
      my_heartzone4.set_filter(ralsavik.gui.EditButton.Filter.NUMBERS_ONLY);
      my_heartzone4.on_validate += new ralsavik.gui.EditButton.Validate(on_validate_heartzone4);

      my_heartzone5 = new ralsavik.gui.EditButton(my_multi_place2.get_x() + 38, my_multi_place2.get_y() + dy * 7 + dy_eerste, Language.get_text("idkaart.info.12"), "", dx);
      add_control(my_heartzone5);
      my_heartzone5.set_filter(ralsavik.gui.EditButton.Filter.NUMBERS_ONLY);
      my_heartzone5.on_validate += new ralsavik.gui.EditButton.Validate(on_validate_heartzone5);

      my_heartzone6 = new ralsavik.gui.EditButton(my_multi_place2.get_x() + 38, my_multi_place2.get_y() + dy * 8 + dy_eerste, Language.get_text("idkaart.info.13"), "", dx);
      add_control(my_heartzone6);
      my_heartzone6.set_filter(ralsavik.gui.EditButton.Filter.NUMBERS_ONLY);
      my_heartzone6.on_validate += new ralsavik.gui.EditButton.Validate(on_validate_heartzone6);

      System.Diagnostics.Trace.WriteLine("ScreenIdCard Init() 3");
      System.Diagnostics.Trace.Flush();
      // Panel 3 holds length, email, country and notes. Only length has a validate handler.
      my_length = new ralsavik.gui.EditButton(my_multi_place3.get_x() + 38, my_multi_place3.get_y() + dy_eerste, Language.get_text("idkaart.info.14"), "", dx);
      add_control(my_length);
      my_length.set_filter(ralsavik.gui.EditButton.Filter.NUMBERS_ONLY);
      my_length.on_validate += new ralsavik.gui.EditButton.Validate(on_validate_length);

      my_email = new ralsavik.gui.EditButton(my_multi_place3.get_x() + 38, my_multi_place3.get_y() + dy + dy_eerste, Language.get_text("idkaart.info.15"), "", dx);
      // Email allows up to 64 characters and scrolls instead of being cut at the field width.
      my_email.set_max_charcount(64);
      my_email.set_scrollable(true);
      add_control(my_email);

      my_country = new ralsavik.gui.EditButton(my_multi_place3.get_x() + 38, my_multi_place3.get_y() + dy * 2 + dy_eerste, Language.get_text("idkaart.info.16"), "", dx);
      my_country.set_max_charcount(16);
      add_control(my_country);

      my_notes = new ralsavik.gui.EditButton(my_multi_place3.get_x() + 38, my_multi_place3.get_y() + dy * 3 + dy_eerste, Language.get_text("idkaart.info.17"), "", dx);
      // Notes is the only multiline field, limited to 3 lines.
      my_notes.set_multiline();
      my_notes.set_max_lines(3);
      add_control(my_notes);

      System.Diagnostics.Trace.WriteLine("ScreenIdCard Init() 4");
      System.Diagnostics.Trace.Flush();

      // Marks the screen as built; restart relies on every field above existing.
      my_is_init = true;
      return true;
    }

    /// <summary>
    /// Herstart het scherm
    /// </summary>
    public override void restart()
    {
      // Base restart runs first, then selection and values are set up for the current mode.
      base.restart();

      // b is true only in VIEW. NEW and EDIT both make every field selectable.
      bool b = my_action == Action.VIEW;

      my_team.set_selectable(!b);
      my_name.set_selectable(!b);
      my_weight.set_selectable(!b);
      my_gender.set_selectable(!b);
      my_birthday.set_selectable(!b);
      my_max_hf.set_selectable(!b);
      my_rest_hf.set_selectable(!b);
      my_turningpoint.set_selectable(!b);
      my_heartzone1.set_selectable(!b);
      my_heartzone2.set_selectable(!b);
      my_heartzone3.set_selectable(!b);
      my_heartzone4.set_selectable(!b);
      my_heartzone5.set_selectable(!b);
      my_heartzone6.set_selectable(!b);
      my_length.set_selectable(!b);
      my_email.set_selectable(!b);
      my_country.set_selectable(!b);
      my_notes.set_selectable(!b);

      // Focus goes to the name field only when the fields are editable.
      if (!b)
        select(my_name); // Selecteer field

      // Snapshot taken before any handler can run, so cancelling restores the user as it was when
      // the screen opened.
      my_old_user = new Fortius.core.user.User();
      my_old_user.assign(my_user);

      // These text fields are filled only here. Numeric and derived fields are filled by
      // update_fields at the end.
      my_name.set_value(my_user.name);
      my_email.set_value(my_user.email);
      my_country.set_value(my_user.country);
      my_notes.set_value(my_user.notes);

      // Looks the team up by the stored team name and converts its shirt to a shirt box index.
      my_shirtbox.select_shirt(ralsavik.gui.ShirtBox.get_index_of_shirt(Fortius.core.user.UserManager.instance().get_team(my_user.team_name).shirt));

      update_fields();
    }

    /// <summary>
    /// Activeert team
    /// </summary>
    protected void on_activate_team()
    {
      // Clears the highlight of the focused control and resets the selection index before the
      // dialog takes over.
      GetSelectedControl().set_state(ralsavik.gui.Component.State.NORMAL);
      m_selectedcontrol = 0;

      // Dialog stored in my_dialog; on_change_dialog_team sets it back to null after a choice.
      my_dialog = new ralsavik.gui.Dialog(500, 500);
      my_dialog.set_text("");

      my_teams = new ralsavik.gui.Table(50, 150, 500, 400);
      my_teams.set_selectable(true);
      my_teams.add_column_width(200);
      ArrayList table_ArrayList = new ArrayList();

      // The first row is a fixed localized entry, not a team, so team rows start at row 1 in the
      // order of UserManager.teams.
      table_ArrayList.Add(Language.get_text("gebruikersopties.info.0"));
      my_teams.add_row(table_ArrayList);

      foreach (Fortius.core.user.Team team in Fortius.core.user.UserManager.instance().teams)
      {
        table_ArrayList = new ArrayList();
        table_ArrayList.Add(team.name);
        my_teams.add_row(table_ArrayList);
      }

      my_dialog.add_control(my_teams);
      // The handler is attached after all rows exist, so filling the table does not trigger it.
      my_teams.on_select_change += new ralsavik.gui.Table.SelectChange(on_change_dialog_team);
    }

    /// <summary>
    /// Valideert naam
    /// </summary>
    protected void on_validate_name()
    {
      my_user.name = my_name.get_value();
    }

    /// <summary>
    /// Wijzigt team
    /// </summary>
    protected void on_change_dialog_team(int i)
    {
      // Stores the text of the selected row as the team name, including the fixed first row if
      // that one is chosen.
      my_user.team_name = my_teams.get_selected(0);
      my_team.set_value(my_user.team_name);
      // Drops the dialog, then updates the shirt preview for the new team and resets the selection
      // to control 0.
      my_dialog = null;

      my_shirtbox.select_shirt(ralsavik.gui.ShirtBox.get_index_of_shirt(Fortius.core.user.UserManager.instance().get_team(my_user.team_name).shirt));

      select(0);
    }

    /// <summary>
    /// Valideert gewicht
    /// </summary>
    protected void on_validate_weight()
    {
      // Trims the text and turns a comma into a dot, so "72,5" becomes "72.5" before extraction.
      string w = my_weight.get_value().Trim();

      w = w.Replace(",", ".");

      string double_str = "";
      // Keeps only the leading run of digits and dots and stops at the first other character.
      // "72.5 kg" gives "72.5", which strips the unit suffix that update_fields adds. Text that
      // starts with a letter gives an empty string.
      for (int c = 0; c < w.Length && ((w[c] >= '0' && w[c] <= '9') || w[c] == '.'); c++)
        double_str += w[c];

      try
      {
        // Parsed in the program's US culture, where the dot is the decimal point: "72.5" is 72.5.
        // An empty or unparsable string throws FormatException, and the weight then falls back to
        // 75 kg.
        double weight = double.Parse(double_str);
        my_user.weight = weight;
      }
      catch (FormatException)
      {
        my_user.weight_in_kg = 75;
      }

      // Redisplays the weight with one decimal and its unit suffix, whichever branch ran.
      update_fields();
    }

    /// <summary>
    /// Activeert geslacht
    /// </summary>
    protected void on_activate_gender()
    {
      // Each call flips the value, so one activation switches male to female and back.
      my_user.male = !my_user.is_male();

      update_fields();
      SelectPrevControl();
    }

    /// <summary>
    /// Valideert datum
    /// </summary>
    protected void on_validate_date()
    {
      // Starts from the current birthday, so text that cannot be parsed leaves it unchanged.
      DateTime birth = my_user.birthday;
      try
      {
        // Tries the system culture first (the same culture update_fields formats with), then the
        // default culture; if both fail, birth keeps the old value.
        birth = DateTime.Parse(my_birthday.get_value(), MenuApp.system_culture);
      }
      catch
      {
        try
        {
          birth = DateTime.Parse(my_birthday.get_value());
        }
        catch { }
      }

      try
      {
        // Recomputes only on an actual change. Because draw calls this on every frame, the check
        // keeps hand-set heart values from being overwritten each frame. Max is computed before
        // turning point and zones.
        if (my_user.birthday != birth)
        {
          my_user.birthday = birth;
          my_user.calc_heart_max();
          my_user.calc_heart_rest();
          my_user.calc_heart_turn();
          my_user.calc_heart_zones();
          update_fields();
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Valideert max hartslag
    /// </summary>
    protected void on_validate_max_hf()
    {
      string hf = my_max_hf.get_value();
      // Read before parsing so the same flag controls both the stored value and the recomputation
      // below.
      bool modified = my_max_hf.was_modified();
      try
      {
        // An unmodified field leaves heart_max as it is. A modified but non-numeric entry falls
        // back to calc_heart_max.
        if (modified)
          my_user.heart_max = int.Parse(hf);
      }
      catch (FormatException)
      {
        my_user.calc_heart_max();
      }
      // Turning point and zones depend on max heart rate, so they are recomputed only when max was
      // edited; a turning point set by hand stays otherwise.
      if (modified)
      {
        my_user.calc_heart_turn();
        my_user.calc_heart_zones();
      }

      update_fields();
    }

    /// <summary>
    /// Valideert ruststandhartslag
    /// </summary>
    protected void on_validate_rest_hf()
    {
      string hf = my_rest_hf.get_value();

      try
      {
        // Stores the rest rate only when the field was edited; non-numeric text recomputes it
        // instead. No other value is recomputed afterwards.
        if (my_rest_hf.was_modified())
          my_user.heart_rest = int.Parse(hf);
      }
      catch (FormatException)
      {
        my_user.calc_heart_rest();
      }

      update_fields();
    }

    /// <summary>
    /// Valideert omslagpunt hartslag
    /// </summary>
    protected void on_validate_turningpoint()
    {
      string hf = my_turningpoint.get_value();
      // Captured once and used both for the parse and for the zone recomputation below.
      bool modified = my_turningpoint.was_modified();

      try
      {
        // A non-numeric turning point is recomputed. Zones are recomputed afterwards only when the
        // turning point was edited.
        if (modified)
          my_user.heart_omslag = int.Parse(hf);
      }
      catch (FormatException)
      {
        my_user.calc_heart_turn();
      }
      if (modified)
        my_user.calc_heart_zones();
      update_fields();
    }

    /// <summary>
    /// Valideert hartslag zone 1
    /// </summary>
    protected void on_validate_heartzone1()
    {
      // Zone 1 is displayed as "< N" without a dash, so an edit must contain a dash. Only the
      // number after it is stored as boundary 1, for example "0 - 120" sets 120.
      string hf = my_heartzone1.get_value();

      if (hf.IndexOf("-") != -1)
      {
        string hf_f = hf.Substring(0, hf.IndexOf("-")).Trim();
        string hf_s = hf.Substring(hf.IndexOf("-"));
        // With nothing after the dash, hf_s stays "-". int.Parse then throws FormatException,
        // which is swallowed, and nothing is stored.
        if (hf_s != "-")
          hf_s = hf_s.Substring(1).Trim();

        try
        {
          my_user.set_heart_zone(1, int.Parse(hf_s));
        }
        catch (FormatException) { }
      }

      update_fields();
    }

    /// <summary>
    /// Valideert hartslag zone 2
    /// </summary>
    protected void on_validate_heartzone2()
    {
      // "120 - 140" sets boundary 1 to 120 and boundary 2 to 140. Boundary 1 is also zone 1's
      // upper value, so neighbouring rows move together. If only the second number fails to parse,
      // the first is already stored.
      string hf = my_heartzone2.get_value();

      if (hf.IndexOf("-") != -1)
      {
        string hf_f = hf.Substring(0, hf.IndexOf("-")).Trim();
        string hf_s = hf.Substring(hf.IndexOf("-"));
        if (hf_s != "-")
          hf_s = hf_s.Substring(1).Trim();

        try
        {
          my_user.set_heart_zone(1, int.Parse(hf_f));
          my_user.set_heart_zone(2, int.Parse(hf_s));
        }
        catch (FormatException) { }
      }

      update_fields();
    }

    /// <summary>
    /// Valideert hartslag zone 3
    /// </summary>
    protected void on_validate_heartzone3()
    {
      // Same split as zone 2, shifted: the lower number sets boundary 2 and the upper sets
      // boundary 3.
      string hf = my_heartzone3.get_value();

      if (hf.IndexOf("-") != -1)
      {
        string hf_f = hf.Substring(0, hf.IndexOf("-")).Trim();
        string hf_s = hf.Substring(hf.IndexOf("-"));
        if (hf_s != "-")
          hf_s = hf_s.Substring(1).Trim();

        try
        {
          my_user.set_heart_zone(2, int.Parse(hf_f));
          my_user.set_heart_zone(3, int.Parse(hf_s));
        }
        catch (FormatException) { }
      }

      update_fields();
    }

    /// <summary>
    /// Valideert hartslag zone 4
    /// </summary>
    protected void on_validate_heartzone4()
    {
      // The lower number sets boundary 3 and the upper sets boundary 4.
      string hf = my_heartzone4.get_value();

      if (hf.IndexOf("-") != -1)
      {
        string hf_f = hf.Substring(0, hf.IndexOf("-")).Trim();
        string hf_s = hf.Substring(hf.IndexOf("-"));
        if (hf_s != "-")
          hf_s = hf_s.Substring(1).Trim();

        try
        {
          my_user.set_heart_zone(3, int.Parse(hf_f));
          my_user.set_heart_zone(4, int.Parse(hf_s));
        }
        catch (FormatException) { }
      }

      update_fields();
    }

    /// <summary>
    /// Valideert hartslag zone 5
    /// </summary>
    protected void on_validate_heartzone5()
    {
      // The lower number sets boundary 4 and the upper sets boundary 5.
      string hf = my_heartzone5.get_value();

      if (hf.IndexOf("-") != -1)
      {
        string hf_f = hf.Substring(0, hf.IndexOf("-")).Trim();
        string hf_s = hf.Substring(hf.IndexOf("-"));
        if (hf_s != "-")
          hf_s = hf_s.Substring(1).Trim();

        try
        {
          my_user.set_heart_zone(4, int.Parse(hf_f));
          my_user.set_heart_zone(5, int.Parse(hf_s));
        }
        catch (FormatException) { }
      }

      update_fields();
    }

    /// <summary>
    /// Valideert hartslag zone 6
    /// </summary>
    protected void on_validate_heartzone6()
    {
      // Zone 6 is displayed as "N >" without a dash, so an edit must contain one. Only the number
      // before it sets boundary 5, for example "160 -" stores 160.
      string hf = my_heartzone6.get_value();

      if (hf.IndexOf("-") != -1)
      {
        string hf_f = hf.Substring(0, hf.IndexOf("-")).Trim();
        string hf_s = hf.Substring(hf.IndexOf("-"));
        if (hf_s != "-")
          hf_s = hf_s.Substring(1).Trim();

        try
        {
          my_user.set_heart_zone(5, int.Parse(hf_f));
        }
        catch (FormatException) { }
      }

      update_fields();
    }

    /// <summary>
    /// Update velden
    /// </summary>
    protected void update_fields()
    {
      // Rewrites every derived field from my_user, so each handler's stored result shows up in its
      // normalised form.
      my_team.set_value(my_user.team_name);

      // Weight is converted to text, commas become dots, and everything beyond one decimal is cut
      // without rounding: "72.56" shows as "72.5". "72" and "72." stay as they are.
      string w = my_user.weight.ToString();

      w = w.Replace(",", ".");

      if (w.IndexOf(".") >= 0 && w.IndexOf(".") < w.Length - 1)
        w = w.Substring(0, w.IndexOf(".") + 2);

      // Only the suffix follows the lbs setting; the stored weight is shown as it is.
      // on_validate_weight drops the suffix again when parsing.
      if (core.CoreSettings.instance().my_system_options.my_is_in_lbs)
        my_weight.set_value(w + " lbs");
      else
        my_weight.set_value(w + " kg");

      if (my_user.is_male())
        my_gender.set_value(Language.get_text("idkaart.info.18"));
      else
        my_gender.set_value(Language.get_text("idkaart.info.19"));

      // Short date in the system culture, the culture on_validate_date tries first, so the shown
      // text parses back to the same date.
      my_birthday.set_value(my_user.birthday.ToString("d", MenuApp.system_culture));

      my_max_hf.set_value(my_user.heart_max.ToString());
      my_rest_hf.set_value(my_user.heart_rust.ToString());
      my_turningpoint.set_value(my_user.heart_omslag.ToString());

      // Zone 1 is open below boundary 1 and zone 6 is open above boundary 5; each middle zone k
      // spans boundaries k-1 to k.
      my_heartzone1.set_value("< " + my_user.get_heart_zone(1).ToString());
      my_heartzone2.set_value(my_user.get_heart_zone(1).ToString() + " - " + my_user.get_heart_zone(2).ToString());
      my_heartzone3.set_value(my_user.get_heart_zone(2).ToString() + " - " + my_user.get_heart_zone(3).ToString());
      my_heartzone4.set_value(my_user.get_heart_zone(3).ToString() + " - " + my_user.get_heart_zone(4).ToString());
      my_heartzone5.set_value(my_user.get_heart_zone(4).ToString() + " - " + my_user.get_heart_zone(5).ToString());
      my_heartzone6.set_value(my_user.get_heart_zone(5).ToString() + " >");

      // With the miles setting, length is shown as feet and inches, such as 5' 11"; otherwise it
      // is shown as centimetres.
      if (core.CoreSettings.instance().my_system_options.my_is_in_miles)
        my_length.set_value(my_user.length_in_feet.ToString() + "' " + my_user.length_in_inches.ToString() + "\"");
      else
        my_length.set_value(my_user.length.ToString() + " cm");
    }

    /// <summary>
    /// Valideert lengte
    /// </summary>
    protected void on_validate_length()
    {
      // Metric input uses the same digit-and-dot extraction as weight, so "180 cm" gives 180. A
      // failed parse leaves length unchanged, with no fallback value.
      if (!core.CoreSettings.instance().my_system_options.my_is_in_miles)
      {
        string lh = my_length.get_value().Trim();
        lh = lh.Replace(",", ".");

        string double_str = "";
        for (int c = 0; c < lh.Length && ((lh[c] >= '0' && lh[c] <= '9') || lh[c] == '.'); c++)
          double_str += lh[c];

        try
        {
          double dd = double.Parse(double_str);
          my_user.length = dd;
        }
        catch (FormatException)
        {
        }
      }
      else
      {
        // Imperial input takes the first digit run as feet and the next digit run as inches,
        // skipping anything between them: 5' 11" gives 5 and 11.
        string lh = my_length.get_value().Trim();

        string w1 = "";
        string w2 = "";

        int c = 0;

        while (c < lh.Length && lh[c] >= '0' && lh[c] <= '9')
          w1 += lh[c++];

        while (c < lh.Length && (lh[c] < '0' || lh[c] > '9'))
          c++;

        while (c < lh.Length && lh[c] >= '0' && lh[c] <= '9')
          w2 += lh[c++];

        try
        {
          // If either run is empty, for example "6'" with no inches, int.Parse throws and neither
          // part is stored.
          my_user.set_length(int.Parse(w1), int.Parse(w2));
        }
        catch (FormatException)
        {
        }
      }

      update_fields();
    }

    /// <summary>
    /// Tekent scherm
    /// </summary>
    public override void draw(Microsoft.DirectX.Direct3D.Device device)
    {
      // Drawing order is background, then the three panel frames, then the controls on top, then
      // the screen name.
      draw_background();
      our_multi_texture.draw(device, my_multi_place1);
      our_multi_texture.draw(device, my_multi_place2);
      our_multi_texture.draw(device, my_multi_place3);

      draw_controls(device);
      draw_name();

      // Applies a typed birthday as soon as the birthday field loses focus. Doing so on every
      // frame relies on the change check in on_validate_date.
      if (GetSelectedControl() != my_birthday)
        on_validate_date();

    }

    /// <summary>
    /// Activeert sluiten
    /// </summary>
    protected override void on_close()
    {
      // VIEW leaves at once. EDIT asks before saving, and any other mode (NEW) calls on_save_ok
      // directly without a dialog.
      if (my_action == Action.VIEW)
      {
        base.on_close();
        return;
      }

      if (my_action == Action.EDIT)
        open_save_dialog();
      else
        on_save_ok();

      return;
    }

    /// <summary>
    /// Opent saven dialoog
    /// </summary>
    protected void open_save_dialog()
    {
      // Removes the focus highlight and resets the selection index, as in on_activate_team, before
      // the dialog appears.
      GetSelectedControl().set_state(ralsavik.gui.Component.State.NORMAL);
      m_selectedcontrol = 0;

      my_dialog = new ralsavik.gui.Dialog(700, 300);
      my_dialog.set_text(Language.get_text("janeedialoog.dialoog.4"));

      // The save button runs on_save_ok and the cancel button runs on_save_cancel.
      ralsavik.gui.PushButton save_b = new ralsavik.gui.PushButton(50, 270);
      save_b.set_caption(Language.get_text("janeedialoog.knop.0"));
      save_b.set_state(ralsavik.gui.Component.State.NORMAL);
      save_b.on_activate += new ralsavik.gui.Component.ButtonActivate(on_save_ok);
      my_dialog.add_button(save_b);

      ralsavik.gui.PushButton cancel_b = new ralsavik.gui.PushButton(400, 270);
      cancel_b.set_caption(Language.get_text("janeedialoog.knop.1"));
      cancel_b.set_state(ralsavik.gui.Component.State.NORMAL);
      cancel_b.on_activate += new ralsavik.gui.Component.ButtonActivate(on_save_cancel);
      my_dialog.add_button(cancel_b);

      select(0);
    }

    /// <summary>
    /// Activeert saven annuleren
    /// </summary>
    protected void on_save_cancel()
    {
      // Copies the snapshot back into the same my_user instance, so every live edit made on this
      // screen is undone before leaving in VIEW mode.
      my_user.assign(my_old_user);
      my_dialog = null;
      my_action = Action.VIEW;
      base.on_close();
    }

  }
}
