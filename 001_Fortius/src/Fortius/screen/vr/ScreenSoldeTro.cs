/*
 * A menu screen that builds its buttons, a map info box and an opponents table once in Init, then
 * refills them from the VirtualReality, CoreSettings and UserManager singletons each time restart
 * runs. draw runs every frame: it enables the start button from the current hardware and route
 * state, paints two shared textures, prints the current setting values, and, while a dialog is
 * open, shows a raw steering reading. Two chained dialogs record the left and straight raw
 * steering values and then persist them. Typed keys go into a five-character buffer that can
 * trigger the same start action as the start button. Init must run before restart or draw, since
 * both use the controls it creates.
 */
using System.Collections;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

using ralsavik.gui;

using Fortius.core;
using Fortius.core.common;
using Fortius.core.vr;
using static Fortius.core.vr.Terrain;
using Fortius.core.user;

namespace Fortius.screen.vr
{
  public class ScreenSoldeTro : UIScreen
  {
    /// <summary>
    /// These controls are created in Init; restart, draw and the handlers dereference them, so they
    /// stay null until Init has run.
    /// </summary>
    protected AimFont                 my_font;
    protected Table                   my_opponents;
    protected ContentBox              my_map;
    protected PushButton              my_opponents_button;
    protected PushButton              my_start_button;

    /// <summary>
    /// Its init is called in Init; draw then draws icons 0 to 5 in a column, 44 pixels apart.
    /// </summary>
    protected Icons                   my_icons= new Icons();
    /// <summary>
    /// Tracks the open calibration step: 1 after on_steer_calibrate, 2 after
    /// on_steer_calibrate_left. draw picks the dialog text from it, and any other value leaves the
    /// text unchanged.
    /// </summary>
    protected int                     my_dialog_nr= 0;

    /// <summary>
    /// App time of the next steering sample in draw. It advances by a fixed 0.2 rather than being
    /// reset from appTime, so when it is far behind, draw samples on every frame until it catches
    /// up.
    /// </summary>
    protected float                   my_steer_update_at;
    protected float                   my_steer;

    /// <summary>
    /// Starts null; concatenating a char onto null gives a one-character string, so the first key
    /// needs no special case.
    /// </summary>
    private string                    my_start_string;

    public ScreenSoldeTro()
    {
    }

    /// <summary>
    /// Returns false without building any controls if the base Init fails. The start button is the
    /// first control added; on_steer_calibrate_straight calls select(0) only when it is selectable.
    /// </summary>
    public override bool Init()
    {
      if (!Init(Language.get_text("soldetro.naam"))) return false;

      MenuApp.GetDevice();

      my_tabs_texture= Resources.instance().my_image_bundle3;
     
      my_start_button= add_push_button(Language.get_text("soldetro.knop.0"));
      my_start_button.on_activate+= new Component.ButtonActivate(on_soldetro);

      add_push_button(Language.get_text("soldetro.knop.1")).on_activate+= new Component.ButtonActivate(on_parcours);
      my_opponents_button= add_push_button(Language.get_text("soldetro.knop.2"));
      my_opponents_button.on_activate+= new Component.ButtonActivate(on_opponenten);
      add_push_button(Language.get_text("soldetro.knop.3")).on_activate+= new Component.ButtonActivate(on_settings);
      add_push_button(Language.get_text("soldetro.knop.4")).on_activate+= new Component.ButtonActivate(on_useroptions);
      add_push_button(Language.get_text("soldetro.knop.5")).on_activate+= new Component.ButtonActivate(on_close);

      my_map= new ContentBox(200, 630);
      add_control(my_map);

      // Five columns; the first two have width 0. Every row built here and in update_opponents
      // fills all five, with the rank number in the second.
      my_opponents= new Table(70, 800, 865, 400);
      my_opponents.add_column_width(0);
      my_opponents.add_column_width(0);
      my_opponents.add_column_width(310);
      my_opponents.add_column_width(220);
      my_opponents.add_column_width(200);

      ArrayList cells;
      cells= new ArrayList();
      cells.Add("");
      cells.Add("");
      cells.Add(Language.get_text("soldetro.info.3"));
      cells.Add(Language.get_text("soldetro.info.4"));
      cells.Add(Language.get_text("soldetro.info.5"));

      // Header row built once here with text only in the three visible columns.
      my_opponents.add_row(cells);
      my_opponents.set_selectable(false);

      add_control(my_opponents);


      my_font= new AimFont(MenuApp.instance().ConsoleFont);
      my_font.set_size(0.7);

      my_icons.init();


      my_is_init= true;

      return true;
    }

    public override void restart()
    {
      base.restart();

      // Only when no route is chosen, steering is off and at least one route exists, this calls
      // select_route(1) so a route is preselected.
      if (VirtualReality.instance().selected_route== null &&
          VirtualReality.instance().settings.has_steering()== false &&
          VirtualReality.instance().routes.Count> 0)
      {
        VirtualReality.instance().select_route(1);
      }

      // on_opponenten reads selected_route, and this is what enables that button. It needs a
      // selected route plus either stored opponents on that route or virtual opponents.
      bool opponents_are_selectable= VirtualReality.instance().selected_route!= null &&
                                     (VirtualReality.instance().selected_route.opponents.Count> 0 || VirtualReality.instance().has_virtual_opponents());
      my_opponents_button.enable(opponents_are_selectable);

      update_opponents();

      // The stored start point index is looked up in the selected terrain. Its name is the
      // fallback label, which a selected route's name replaces.
      int startpoint= VirtualReality.instance().startpoint;
      StartPoint sp= (StartPoint) VirtualReality.instance().selected_terrain.startpoints[startpoint];

      string splitname= Language.get_text("parcours.info.3")+ " "+ sp.name;
      if (VirtualReality.instance().selected_route!= null) splitname= VirtualReality.instance().selected_route.name;

      // Reloaded on every restart into the static field that draw binds, so the picture follows
      // the currently selected terrain.
      my_picture_texture= TextureLoader.FromFile(MenuApp.GetDevice(), "fortius\\terrains\\"+ VirtualReality.instance().selected_terrain.picture_filename,
                                                 0, 0, 0, 0, Format.Unknown, Pool.Managed, Filter.None, Filter.Box, 0);

      my_map.clear_text();
      my_map.add_text(Language.get_text("soldetro.info.0"), VirtualReality.instance().selected_terrain.name);
      my_map.add_text(Language.get_text("soldetro.info.1"), splitname);

      // The route length in meters is truncated to int before formatting in miles or km. Without a
      // route the row is still added with an empty value, so the box always has three rows.
      if (VirtualReality.instance().selected_route!= null)
      {
        if (CoreSettings.instance().my_system_options.my_is_in_miles== true) my_map.add_text(Language.get_text("soldetro.info.2"),
                                                                                             StringFormatter.format_mi_from_meters((int) VirtualReality.instance().selected_route.length)+ " mi");
        else my_map.add_text(Language.get_text("soldetro.info.2"), StringFormatter.format_km_from_meters((int) VirtualReality.instance().selected_route.length)+ " km");
      }
      else my_map.add_text(Language.get_text("soldetro.info.2"), "");

      my_map.center_on_x(470);

      // Opens the calibration dialog at once when steering hardware is attached but CoreSettings
      // reports steering as not yet set up.
      if (MenuApp.instance().get_fortius_device().steer_is_attached()== true && CoreSettings.instance().steer_is_init()== false)
      {
        on_steer_calibrate();
      }
    }

    /// <summary>
    /// Rebuilds the table: first the current user with empty rank and time, then each selected
    /// opponent with a time from get_opponent_percentage(i), then placeholder rows for virtual
    /// opponents. Ranks run on across both groups: 2 selected plus 3 virtual gives ranks 1 to 5
    /// under the user row.
    /// </summary>
    protected void update_opponents()
    {
      my_opponents.clear();
      ArrayList cells= new ArrayList();
      cells.Add("");
      cells.Add("");
      cells.Add(UserManager.instance().current_user.name);
      cells.Add(UserManager.instance().current_user.team_name);
      cells.Add("");
      my_opponents.add_row(cells);

      int i= 0;
      foreach (Opponent opponent in VirtualReality.instance().selected_opponents)
      {
        cells= new ArrayList();
        cells.Add("");
        cells.Add((i+ 1).ToString());
        cells.Add(opponent.user.name);
        cells.Add(opponent.user.team_name);
        cells.Add(opponent.get_duration_string(VirtualReality.instance().get_opponent_percentage(i)));
        my_opponents.add_row(cells);
        i++;
      }
      for (int loop= 0; loop< VirtualReality.instance().my_virtual_opponents_count; loop++)
      {
        cells= new ArrayList();
        cells.Add("");
        cells.Add((i+ 1).ToString());
        cells.Add(Language.get_text("opponenten.info.7"));
        cells.Add("");
        cells.Add("");
        my_opponents.add_row(cells);
        i++;
      }
    }

    public override void draw(Device device)
    {
      draw_background();

      bool brake_is_connected= MenuApp.instance().get_fortius_device().brake_is_connected() ||
                               MenuApp.instance().get_fortius_device().sensorset_is_connected();

      // A connected brake or sensor set is always required. Starting is allowed with steering on
      // and no route, or with a chosen route.
      bool can_start= brake_is_connected && (VirtualReality.instance().settings.has_steering()== true || VirtualReality.instance().selected_route!= null);

      my_start_button.enable(can_start);

      App.SEngine.SetTexture(my_tabs_texture);
      // Each texture is buffered and rendered before the next SetTexture, so each quad draws with
      // its own texture bound.
      App.SEngine.AddToBuffer(new System.Drawing.Rectangle(0, 0, 498, 824), new System.Drawing.Rectangle(899, 160, 498, 824));
      App.SEngine.Render();

      App.SEngine.SetTexture(my_picture_texture);
      App.SEngine.AddToBuffer(new System.Drawing.Rectangle(0, 0, 819, 619), new System.Drawing.Rectangle(70, 70, 819, 619));
      App.SEngine.Render();

      // Values are drawn in one column at x 1033, 79 pixels apart. Boolean settings map true to
      // key suffix 0 and false to 1.
      my_font.draw(Language.get_text("imagicinstellingen.knop.0.select."+ CoreSettings.instance().my_soldetro_camerastand), 1033, 190, System.Drawing.Color.FromArgb(255, 255, 255));
      my_font.draw(Language.get_text("imagicinstellingen.knop.1.select."+ (VirtualReality.instance().settings.has_collisions()== true?0:1)), 1033, 269, System.Drawing.Color.FromArgb(255, 255, 255));
      my_font.draw(Language.get_text("imagicinstellingen.knop.2.select."+ CoreSettings.instance().my_soldetro_bike), 1033, 348, System.Drawing.Color.FromArgb(255, 255, 255));
      my_font.draw(Language.get_text("imagicinstellingen.knop.1.select."+ CoreSettings.instance().my_catalyst_sound), 1033, 427, System.Drawing.Color.FromArgb(255, 255, 255));
      my_font.draw(Language.get_text("imagicinstellingen.knop.1.select."+ CoreSettings.instance().my_soldetro_cyclist_pos), 1033, 506, System.Drawing.Color.FromArgb(255, 255, 255));
      my_font.draw(Language.get_text("imagicinstellingen.knop.1.select."+ CoreSettings.instance().my_soldetro_traininginfo), 1033, 585, System.Drawing.Color.FromArgb(255, 255, 255));
      my_font.draw(Language.get_text("imagicinstellingen.knop.1.select."+ (VirtualReality.instance().settings.show_guide()== true?0:1)), 1033, 664, System.Drawing.Color.FromArgb(255, 255, 255));
      my_font.draw(CoreSettings.instance().my_catalyst_countdown.ToString()+ " sec", 1033, 743, System.Drawing.Color.FromArgb(255, 255, 255));
      my_font.draw(Language.get_text("imagicinstellingen.knop.1.select."+ (VirtualReality.instance().settings.has_steering()== true?0:1)), 1033, 822, System.Drawing.Color.FromArgb(255, 255, 255));
      my_font.draw(Language.get_text("imagicinstellingen.knop.1.select."+ CoreSettings.instance().my_catalyst_heartbeat), 1033, 901, System.Drawing.Color.FromArgb(255, 255, 255));

      draw_controls(device);

      for (int i= 0; i< 6; i++) my_icons.draw(i, 100, 868+ i* 44);

      // Only while a calibration dialog is open: the raw reading is resampled and the text is
      // rebuilt each frame, so the user sees the live value beneath the instruction.
      if (my_dialog!= null)
      {
        if (my_steer_update_at< MenuApp.instance().appTime)
        {
          my_steer= MenuApp.instance().get_fortius_device().SteeringRaw;
          my_steer_update_at+= 0.2f;
        }

        switch (my_dialog_nr)
        {
          case 1: my_dialog.set_text(Language.get_text("systeemopties.dialoog.0")+ "\n\n"+ my_steer+ " "+ Language.get_text("systeemopties.dialoog.2")); break;
          case 2: my_dialog.set_text(Language.get_text("systeemopties.dialoog.1")+ "\n\n"+ my_steer+ " "+ Language.get_text("systeemopties.dialoog.2")); break;
        }
      }
      draw_name();
    }

    protected void on_soldetro()
    {
      // Also reached from HandleKey when the buffer spells the start word.
      VirtualReality.instance().start_it();
    }

    protected void on_parcours()
    {
      MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_parcours);
    }

    /// <summary>
    /// Passes the route name, its stored opponents and the VirtualReality instance through static
    /// fields of ScreenOpponents before switching, so that screen reads them on arrival.
    /// </summary>
    protected void on_opponenten()
    {
      ScreenOpponents.my_program_name= VirtualReality.instance().selected_route.name;
      ScreenOpponents.my_opponents_all= VirtualReality.instance().selected_route.opponents;
      ScreenOpponents.my_application= VirtualReality.instance()  ;

      MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_opponents_screen);
    }

    protected void on_settings()
    {
      MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_soldetro_settings);
    }

    protected void on_useroptions()
    {
      MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_user_options);
    }

    /// <summary>
    /// Resets the highlighted control and selection index before replacing the dialog. Its OK
    /// button chains to the left step, which chains to the straight step.
    /// </summary>
    protected void on_steer_calibrate()
    {
      GetSelectedControl().set_state(Component.State.NORMAL);

      m_selectedcontrol= 0;

      my_dialog= new Dialog(700, 300);
      my_dialog.set_text(Language.get_text("systeemopties.dialoog.0"));
      my_dialog_nr= 1;

      PushButton but= new PushButton(200, 270);
      but.set_caption("OK");
      but.set_state(Component.State.NORMAL);
      but.on_activate+= new Component.ButtonActivate(on_steer_calibrate_left);
      my_dialog.add_button(but);

      select(0);
    }

    protected void on_steer_calibrate_left()
    {
      // The raw value is read when OK is pressed, so the wheel must already be held in position.
      CoreSettings.instance().my_steering_left= MenuApp.instance().get_fortius_device().SteeringRaw;

      GetSelectedControl().set_state(Component.State.NORMAL);

      m_selectedcontrol= 0;

      my_dialog= new Dialog(700, 300);
      my_dialog.set_text(Language.get_text("systeemopties.dialoog.1"));
      my_dialog_nr= 2;

      PushButton but= new PushButton(200, 270);
      but.set_caption("OK");
      but.set_state(Component.State.NORMAL);
      but.on_activate+= new Component.ButtonActivate(on_steer_calibrate_straight);
      my_dialog.add_button(but);

      select(0);
    }

    protected void on_steer_calibrate_straight()
    {
      // Clearing my_dialog ends the sampling and text updates in draw. The values are written only
      // after both steps have finished.
      CoreSettings.instance().my_steering_straight= MenuApp.instance().get_fortius_device().SteeringRaw;

      my_dialog= null;

      CoreSettings.instance().write_steer_to_registry();
      // Returns focus to the start button when it can be selected, otherwise to the next control.
      if (my_start_button.is_selectable()== true) select(0);
      else select(1);
    }

    /// <summary>
    /// Keeps only the last five characters typed. Typing x, S, t, A, R, T leaves "StArT", which
    /// matches. The buffer is not cleared after a match, and every key is still passed to the base
    /// handler.
    /// </summary>
    override public bool HandleKey(char c)
    {
      my_start_string+= c;

      while (my_start_string.Length> 5) my_start_string= my_start_string.Substring(1);

      // The match ignores case and calls on_soldetro directly, without checking the enabled state of
      // the start button.
      if (my_start_string.ToLower()== "start") on_soldetro();

      return base.HandleKey(c);
    }

    /// <summary>
    /// Static, so shared by all instances: the tab texture is set in Init and the picture in
    /// restart, and draw uses both.
    /// </summary>
    protected static Texture my_tabs_texture= null;
    protected static Texture my_picture_texture= null;
  }
}
