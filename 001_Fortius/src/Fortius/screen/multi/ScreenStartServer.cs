/*
 * Builds and runs the screen where a host sets up and starts a multiplayer server for one of three
 * game modes: VR, RLV or CL. Init creates the controls once. restart reloads their values from
 * MultiPlayCore and fills the terrain, video or program tables for the current mode. draw runs
 * every frame; in VR mode it renders the selected terrain, a start flag and the route as spheres.
 * The selection handlers push each choice into the VirtualReality, RealLifeVideo or Catalyst
 * singletons and rebuild the cached route points they depend on. on_start_server checks the
 * settings with on_check_settings, stores them with save_setup, then starts the selected mode as
 * server.
 */
#region Using Directives

using System;
using System.IO;
using System.Drawing;
using System.Collections;

using System.Windows.Forms;

using core = Fortius.core;
using brarelio = Fortius.brarelio;
using app = Fortius.core.common;
using gui = ralsavik.gui;
using gfx = ralsavik.taltenex;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

#endregion

namespace Fortius.screen.multi {
  using rlv = Fortius.core.rlv;
  using vr = Fortius.core.vr;
  using catalyst = Fortius.core.catalyst;
  public class ScreenStartServer : gui.UIScreen {
    /// <summary>
    /// Static, so every instance shares it; Init assigns a fresh panel texture, and draw paints it
    /// through my_multi_place and my_multi_place2.
    /// </summary>
    protected static gui.TextureMultiscale our_multi_texture = null;

    /// <summary>
    /// Shown only in VR mode; it opens the weather or day/night dialog built by on_weather_setting.
    /// </summary>
    protected gui.PushButton weather_set_button;
    protected gui.PushButton start_server_button;

    /// <summary>
    /// my_heightsmap shows the profile of the selected video in RLV mode and reports slider picks;
    /// cl_heightsmap shows a HeightSequence program in CL mode. restart makes at most one of them
    /// visible, and in VR mode neither.
    /// </summary>
    protected gui.HeightsMap my_heightsmap;
    protected gui.HeightsMap cl_heightsmap;

    /// <summary>
    /// Plays the selected video from a given time offset; it is drawn through the on_video_draw
    /// callback of my_heightsmap.
    /// </summary>
    protected screen.rlv.RlvPanel my_rlv_panel;

    /// <summary>
    /// Drawn as a 2D overlay stretched over the whole virtual screen at the end of drawVR.
    /// </summary>
    protected Microsoft.DirectX.Direct3D.Texture my_cirkel_texture;
    /// <summary>
    /// Loaded lazily by init_3d_parcours. A null mesh, as set by reload_terrain, makes drawVR load
    /// it again on its next frame. update_route_points also casts rays against it to lift route
    /// points onto the ground.
    /// </summary>
    protected gfx.MeshObject my_terrain_mesh;
    protected gfx.MeshObject my_flag_mesh;

    /// <summary>
    /// Red sphere of radius SPHERE_RADIUS, drawn once for each sufficiently spaced route point.
    /// </summary>
    protected Mesh my_sphere;
    protected Material my_sphere_material;

    protected gui.AimFont my_font;


    /// <summary>
    /// my_parcours lists routes in VR mode and video parts in RLV mode, in two columns (name,
    /// length). my_program_table lists programs in CL mode. Both occupy the same rectangle, so
    /// restart adds only one of them.
    /// </summary>
    protected gui.Table my_parcours;
    protected gui.Table my_terraintable;
    protected gui.Table my_program_table;
    /// <summary>
    /// drawVR uses icons 1, 7, 3 and 9 for wind direction, wind speed, weather and day/night.
    /// </summary>
    protected gui.Icons my_icons;

    protected gui.SelectButton my_collision_setting;
    protected gui.SelectButton my_game_type;
    protected gui.SelectButton my_server_type;
    protected gui.SelectButton my_quit_type;
    protected gui.SelectButton my_brake_type;
    /// <summary>
    /// Counts the host as a rider unless the server-only type is chosen; restart adds one to the
    /// stored opponent count and save_setup subtracts it again.
    /// </summary>
    protected gui.ValueButton my_max_riders;
    /// <summary>
    /// Holds "HH:mm:ss" once time_format has normalised it; an empty value marks input that could
    /// not be parsed.
    /// </summary>
    protected gui.EditButton my_start_time;
    protected gui.EditButton my_password;
    protected gui.EditButton my_server_name;
    protected gui.EditButton my_extra_info;
    /// <summary>
    /// At most 4 digits and numbers only; on_check_settings additionally requires a value from 0 to
    /// 9999.
    /// </summary>
    protected gui.EditButton my_port;
    /// <summary>
    /// Recreated each time on_weather_setting opens the dialog, and read back by on_setting_ok.
    /// </summary>
    protected gui.SelectButton my_weather;

    /// <summary>
    /// Two panel frames cut from the shared texture: the settings box at the top left and the wide
    /// table box at the bottom.
    /// </summary>
    protected gui.PlaceMultiscale my_multi_place;
    protected gui.PlaceMultiscale my_multi_place2;

    /// <summary>
    /// Cached route points in the coordinates used for drawing. A null value means stale; drawVR
    /// then calls update_route_points. restart nulls it for VR mode, and my_parcours_on_select
    /// rebuilds it after each route choice.
    /// </summary>
    protected ArrayList my_route_points;

    /// <summary>
    /// While this equals (0,0), drawVR spins the terrain slowly and eases the zoom toward a resting
    /// value.
    /// </summary>
    protected System.Drawing.Point my_prev_mouse_pos;

    /// <summary>
    /// Also sets the minimum spacing between drawn spheres: drawVR skips points closer than half
    /// this radius to the last drawn one.
    /// </summary>
    protected float SPHERE_RADIUS = 100f;

    /// <summary>
    /// Yaw in radians shared by terrain, flag and spheres. drawVR keeps the zoom within [1 +
    /// offset, 2 + offset]. The offset is 0.2 for the "Velodrome" terrain and 0 otherwise (see
    /// on_terrain_change).
    /// </summary>
    protected float my_texture_rotate;
    protected float my_texture_zoom;
    protected float my_zoom_offset;

    /// <summary>
    /// Selected terrain as last loaded by init_3d_parcours; it supplies the scale, offsets, view
    /// scale and view height used to place points, and start points for free rides.
    /// </summary>
    protected vr.Terrain my_terrain;
    /// <summary>
    /// When true, my_parcours starts with one free-ride row per terrain start point, which shifts
    /// the row-to-route mapping in my_parcours_on_select, update_parcours and on_remove_ok.
    /// </summary>
    protected bool my_show_free_ride = false;

    protected enum Action { NONE, REMOVE, RENAME };
    /// <summary>
    /// Reset to NONE by set_no_action; on_terrain_change clears any pending action before switching
    /// terrain.
    /// </summary>
    protected Action my_action = Action.NONE;

    /// <summary>
    /// Maps each row of my_terraintable in RLV mode to the index of that video in RealLifeVideo's
    /// list, because only distance-based videos are listed. Example: videos [distance, time,
    /// distance] give rows mapping to 0 and 2.
    /// </summary>
    protected ArrayList rlv_real_index = new ArrayList();
    #region Fortius.screen.multi.ScreenStartServer Functions

    /// <summary>
    /// initialiseer het 3d parcours
    /// </summary>
    protected void init_3d_parcours() {
      // Without VR installed nothing is loaded, so the mesh stays null and drawVR calls this again
      // on each frame.
      if (!vr.VirtualReality.instance().is_installed()) {
        return;
      }
      // The wait cursor covers the synchronous mesh load and is put back right after it.
      MenuApp.instance().Cursor = Cursors.WaitCursor;
      Microsoft.DirectX.Direct3D.Device device = MenuApp.GetDevice();
      my_terrain_mesh.load("fortius\\terrains\\" + vr.VirtualReality.instance().selected_terrain.minimap_filename, device);
      MenuApp.instance().Cursor = Cursors.Default;
      // my_terrain is taken only after a successful load, so the scale and offsets match the mesh
      // just loaded.
      my_terrain = vr.VirtualReality.instance().selected_terrain;
    }

    /// <summary>
    /// The settings on the left (the start time is control 9, which lose_focus formats), the
    /// terrain, video or program type table below them; restart adds the route or program table
    /// of the game mode. Weather, start and close at the right.
    /// </summary>
    public override bool Init() {
      // The base Init sets the screen title; on failure no controls are created and my_is_init
      // stays unset.
      if (!Init(Language.get_text("startserver.naam"))) {
        return false;
      }
      // Push buttons are added in this order: weather, start server, close.
      weather_set_button = add_push_button(Language.get_text("startserver.knop.10"));
      weather_set_button.on_activate += new gui.Component.ButtonActivate(on_weather_setting);
      start_server_button = add_push_button(Language.get_text("startserver.knop.11"));
      start_server_button.on_activate += new gui.Component.ButtonActivate(on_start_server);
      add_push_button(Language.get_text("joinserver.knop.6")).on_activate += new gui.Component.ButtonActivate(on_close);

      // A single-column table with a placeholder title row; restart replaces its title and rows
      // for each game mode, and a selection change runs on_terrain_change with the row index.
      my_terraintable = new gui.Table(40, 725, 400, 400);
      my_terraintable.add_column_width(300);
      ArrayList row = new ArrayList();
      row.Add(Language.get_text("parcours.info.0"));
      my_terraintable.add_row(row);
      my_terraintable.on_select_change += new gui.Table.SelectChange(on_terrain_change);
      add_control(my_terraintable);

      our_multi_texture = gui.TextureMultiscale.panel();
      my_multi_place = new gui.PlaceMultiscale(our_multi_texture, 20, 60);
      my_multi_place.set_width_at(330, 1);
      my_multi_place.set_width_at(200, 3);
      my_multi_place.set_height_at(540, 1);
      my_multi_place2 = new gui.PlaceMultiscale(our_multi_texture, 20, 700);
      my_multi_place2.set_width_at(1060, 1);
      my_multi_place2.set_width_at(200, 3);
      my_multi_place2.set_height_at(330, 1);

      // Layout of the settings column: row k sits at y + k * dy, so the eleven controls run from y
      // 90 to 590; cw and vw are the caption and value widths of the edit buttons.
      int x = 58, y = 90, dy = 50, cw = 300, vw = 420;
      my_server_name = new gui.EditButton(x, y, Language.get_text("startserver.knop.0"), "", cw, vw);
      my_server_name.set_max_charcount(20);
      add_control(my_server_name);
      // Value 0 hides and clears the password (see draw and restart); value 1 makes a non-empty
      // password mandatory in on_check_settings.
      my_game_type = new gui.SelectButton(x, y + dy, Language.get_text("startserver.knop.1"));
      my_game_type.add_value(Language.get_text("startserver.knop.1.select.0"));
      my_game_type.add_value(Language.get_text("startserver.knop.1.select.1"));
      add_control(my_game_type);
      my_password = new gui.EditButton(x, y + 2 * dy, Language.get_text("startserver.knop.2"), "", cw, vw);
      my_password.set_masked(true);
      my_password.set_max_charcount(20);
      add_control(my_password);
      // Value 1 means server only; save_setup stores it that way and it changes how my_max_riders
      // is read.
      my_server_type = new gui.SelectButton(x, y + 3 * dy, Language.get_text("startserver.knop.13"));
      my_server_type.add_value(Language.get_text("startserver.knop.13.select.0"));
      my_server_type.add_value(Language.get_text("startserver.knop.13.select.1"));
      add_control(my_server_type);
      my_port = new gui.EditButton(x, y + 4 * dy, Language.get_text("startserver.knop.4"), "", cw, vw);
      my_port.set_max_charcount(4);
      my_port.set_filter(gui.EditButton.Filter.NUMBERS_ONLY);
      add_control(my_port);
      my_start_time = new gui.EditButton(x, y + 5 * dy, Language.get_text("startserver.knop.3"), "", cw, vw);
      my_start_time.set_filter(gui.EditButton.Filter.DATETIME_ONLY);
      add_control(my_start_time);
      my_max_riders = new gui.ValueButton(x, y + 6 * dy, Language.get_text("startserver.knop.5"));
      my_max_riders.set_border_values(1, 8);
      add_control(my_max_riders);
      // Three brake values: 0 electric only, 1 motor only, 2 both, as mapped in save_setup and
      // restart.
      my_brake_type = new gui.SelectButton(x, y + 7 * dy, Language.get_text("startserver.knop.6"));
      for (int i = 0; i < 3; i++) {
        my_brake_type.add_value(Language.get_text("server.knop.6.select." + i));
      }
      add_control(my_brake_type);
      // Value 0 means collisions on; restart derives it from the VR settings and on_start_server
      // stores it in CoreSettings.
      my_collision_setting = new gui.SelectButton(x, y + 8 * dy, Language.get_text("startserver.knop.9"));
      my_collision_setting.add_value(Language.get_text("imagicinstellingen.knop.1.select.0"));
      my_collision_setting.add_value(Language.get_text("imagicinstellingen.knop.1.select.1"));
      add_control(my_collision_setting);
      my_quit_type = new gui.SelectButton(x, y + 9 * dy, Language.get_text("startserver.knop.14"));
      my_quit_type.add_value(Language.get_text("startserver.knop.14.select.0"));
      my_quit_type.add_value(Language.get_text("startserver.knop.14.select.1"));
      add_control(my_quit_type);
      my_extra_info = new gui.EditButton(x, y + 10 * dy, Language.get_text("startserver.knop.15"), "", cw, vw);
      my_extra_info.set_scrollable(true);
      add_control(my_extra_info);
      // On focus loss the start time field is normalised by time_format.
      on_losefocus += new ControlLoseFocus(lose_focus);

      // the routes of the terrain or the parts of the video, and the catalyst programs
      my_parcours = new gui.Table(430, 725, 700, 400);
      // Columns: route or part name, then length or lap text.
      my_parcours.add_column_width(430);
      my_parcours.add_column_width(180);
      my_parcours.on_select_change += new gui.Table.SelectChange(my_parcours_on_select);
      // Same rectangle as my_parcours; only one of the two tables is added in any mode. It shares
      // my_parcours_on_select, whose CL branch reads this table's selection.
      my_program_table = new gui.Table(430, 725, 700, 400);
      my_program_table.add_column_width(430);
      my_program_table.add_column_width(180);
      row = new ArrayList();
      row.Add(Language.get_text("trainingsprogramma.info.0"));
      row.Add(Language.get_text("parcours.info.2"));
      my_program_table.add_row(row);
      my_program_table.on_select_change += new gui.Table.SelectChange(my_parcours_on_select);

      // Reports slider positions as fractions to on_video_select_change and draws the video panel
      // through on_video_draw.
      my_heightsmap = new gui.HeightsMap(700, 20, true, false);
      my_heightsmap.on_draw_video += new gui.HeightsMap.DrawVideo(on_video_draw);
      my_heightsmap.on_select_change += new gui.HeightsMap.SelectChange(on_video_select_change);
      add_control(my_heightsmap);
      cl_heightsmap = new gui.HeightsMap(700, 70, false, true);
      add_control(cl_heightsmap);
      my_rlv_panel = new screen.rlv.RlvPanel(new System.Drawing.Point(875, 304));
      my_rlv_panel.init();

      Microsoft.DirectX.Direct3D.Device device = MenuApp.GetDevice();
      my_terrain_mesh = new gfx.MeshObject();
      my_flag_mesh = new gfx.MeshObject();
      // Low-poly sphere with 8 slices and 8 stacks, because many copies are drawn each frame.
      my_sphere = Mesh.Sphere(device, SPHERE_RADIUS, 8, 8);
      my_sphere_material = new Material();
      my_sphere_material.Diffuse = Color.Red;
      my_sphere_material.Ambient = Color.Red;
      my_cirkel_texture = TextureLoader.FromFile(device, "fortius\\gfx\\cirkel.dds");
      my_icons = new gui.Icons();
      my_icons.init();
      my_font = new gui.AimFont(MenuApp.instance().ConsoleFont);

      // Set only after every control and resource exists, so a screen with a failed Init is not
      // marked ready.
      my_is_init = true;
      return true;
    }

    public override void restart() {
      // Unindent before the header and indent after it, so later trace lines of this screen appear
      // nested under "ScreenStartServer:".
      base.restart();
      System.Diagnostics.Trace.Unindent();
      System.Diagnostics.Trace.WriteLine("ScreenStartServer:");
      System.Diagnostics.Trace.Indent();
      // Turning free ride off makes row i of my_parcours map straight to route i + 1.
      my_show_free_ride = false;
      // The weather dialog offers only indices 0 to 3, and draw builds a text key from this value,
      // so anything higher is reset to 0.
      if (core.CoreSettings.instance().my_soldetro_weather > 3) {
        core.CoreSettings.instance().my_soldetro_weather = 0;
      }
      my_terraintable.set_selection(0);
      my_collision_setting.set_value(1);
      // Both tables are removed first; the mode switch below adds back only the one it uses, since
      // they overlap.
      remove_control(my_program_table);
      remove_control(my_parcours);

      //			fill the screen setings with actual data
      my_game_type.set_value(MultiPlayCore.instance().get_server_type());
      my_server_name.set_value(MultiPlayCore.instance().get_server_name());
      // Stored booleans become select indices: true is 1, false is 0.
      int som = (MultiPlayCore.instance().get_finishquit() ? 1 : 0);
      my_quit_type.set_value(som);
      int som2 = (MultiPlayCore.instance().get_server_only() ? 1 : 0);
      my_server_type.set_value(som2);
      int temp = -1;

      // Inverse of the brake mapping in save_setup: both brakes give 2, electric only 0, motor
      // only 1; neither leaves temp at -1, which then falls back to value 0.
      if (MultiPlayCore.instance().get_e_brake()) {
        if (MultiPlayCore.instance().get_m_brake()) {
          temp = 2;
        }
        else {
          temp = 0;
        }
      }
      else if (MultiPlayCore.instance().get_m_brake()) {
        temp = 1;
      }
      else {
        temp = -1;
      }
      if (temp >= 0 ) {
        my_brake_type.set_value(temp);
      }
      else {
        my_brake_type.set_value(0);
      }

      // Shows the opponent count plus the host unless server only. Example: 3 opponents with the
      // host riding shows 4.
      if (MultiPlayCore.instance().get_server_only()) {
        my_max_riders.set_value(MultiPlayCore.instance().get_oppo_count());
      }
      else {
        my_max_riders.set_value(MultiPlayCore.instance().get_oppo_count() + 1);
      }
      my_extra_info.set_value(MultiPlayCore.instance().get_info());
      // Seconds are split into zero-padded fields. Example: 3725 gives 1 h, 2 min, 5 s, shown as
      // "01:02:05".
      int sec_t = MultiPlayCore.instance().get_start_time();
      int hours = sec_t / 3600;
      int min = (sec_t % 3600) / 60;
      int sec = (sec_t % 3600) % 60;
      string h = (hours > 9) ? "" + hours : "0" + hours;
      string m = (min > 9) ? "" + min : "0" + min;
      string s = (sec > 9) ? "" + sec : "0" + sec;
      my_start_time.set_value(h + ":" + m + ":" + s);
      if (my_game_type.get_value() == 0) {
        my_password.set_value("");
        my_password.set_visible(false);
      }
      else {
        my_password.set_visible(true);
        my_password.set_value(MultiPlayCore.instance().get_password());
      }

      // The port shown depends on the "IsInternet" registry flag and on is_web. Internet with web
      // uses the stored port, internet without web uses 7328, no internet with web uses 5001, and
      // no internet without web uses the stored port.
      bool internet0 = true;
      RegSettings regi = new RegSettings("MultiPlayer");
      
      regi.Load("IsInternet",ref internet0);
      if (internet0) {
        if (MultiPlayCore.instance().is_web()) {
          my_port.set_value("" + MultiPlayCore.instance().get_port());
        }
        else {
          my_port.set_value("7328");
        }
      }
      else {

        if (MultiPlayCore.instance().is_web()) {
          my_port.set_value("5001");
        }
        else {
          my_port.set_value("" + MultiPlayCore.instance().get_port());
        }
      }


      //			init the server type
      switch (MultiPlayCore.instance().get_game_mode()) {
        // VR mode: collisions and weather are configurable, both height maps are hidden, and the
        // terrain table lists every terrain by name.
        case MultiPlayCore.GAME_MODE.VR:
          my_server_type.enable(true);
          cl_heightsmap.set_visible(false);
          my_heightsmap.set_visible(false);
          my_collision_setting.set_visible(true);
          int value;
          if (vr.VirtualReality.instance().settings.has_collisions()) {
            value = 0;
          }
          else {
            value = 1;
          }
          my_collision_setting.set_value(value);
          weather_set_button.set_visible(true);
          add_control(my_parcours);
          my_parcours.set_visible(true);
          my_terraintable.clear();
          ArrayList list = new ArrayList();
          list.Add(Language.get_text("parcours.info.0"));
          my_terraintable.set_title(list);
          foreach (vr.Terrain terrain in vr.VirtualReality.instance().terrains) {
            list = new ArrayList();
            list.Add(terrain.name);
            my_terraintable.add_row(list);
          }
          list = new ArrayList();
          // Dropping the cached points makes drawVR rebuild them for whatever route is selected
          // next.
          my_route_points = null;
          my_terraintable.set_selection(vr.VirtualReality.instance().selected_terrain_index);
          // Choosing the first route sets wind direction and speed from its header and rebuilds
          // the route points.
          if (vr.VirtualReality.instance().routes.Count > 0) {
            my_parcours_on_select(0);
          }
          my_flag_mesh.load("fortius\\terrains\\vlag01.X", MenuApp.GetDevice());
          list.Add(Language.get_text("parcours.info.1"));
          list.Add(Language.get_text("parcours.info.2"));
          my_parcours.set_title(list);
          break;
        // RLV mode forces server type 0, so the host rides; the terrain table lists only
        // distance-based videos.
        case MultiPlayCore.GAME_MODE.RLV:
          my_server_type.set_value(0);
          my_server_type.enable(true);
          cl_heightsmap.set_visible(false);
          my_heightsmap.set_visible(true);
          my_collision_setting.set_visible(false);
          weather_set_button.set_visible(false);
          add_control(my_parcours);
          my_terraintable.clear();
          list = new ArrayList();
          list.Add(Language.get_text("videoselectie.info.0"));          
          my_terraintable.set_title(list);
          // rlv_real_index is rebuilt alongside the rows so on_terrain_change can turn a row back
          // into a video index.
          rlv_real_index.Clear();
          int i = 0;
          foreach (rlv.VideoParcours selectie in rlv.RealLifeVideo.instance().videos) {
            if (selectie.catalyst_programma.length_type == catalyst.TrainRoute.LengthType.DISTANCE) {
              list = new ArrayList();
              list.Add(selectie.catalyst_programma.name);
              my_terraintable.add_row(list);
              rlv_real_index.Add(i);
            }
            i++;
          }
          list = new ArrayList();
          list.Add(Language.get_text("videoselectie.info.1"));
          list.Add(Language.get_text("videoselectie.info.2"));
          my_parcours.set_title(list);
          // Row 0 selects the first listed video, starts its preview and fills my_parcours.
          on_terrain_change(0);
          break;
        // CL mode shows a single row in the terrain table; on_terrain_change(0) casts 0 to a
        // program type and fills my_program_table.
        case MultiPlayCore.GAME_MODE.CL:
          my_server_type.set_value(0);
          my_server_type.enable(true);
          cl_heightsmap.set_visible(true);
          my_heightsmap.set_visible(false);
          my_collision_setting.set_visible(false);
          weather_set_button.set_visible(false);
          add_control(my_program_table);
          my_terraintable.clear();
          list = new ArrayList();
          list.Add(Language.get_text("trainingsprogramma.info.0"));          
          my_terraintable.set_title(list);
          list = new ArrayList();
          list.Add(Language.get_text("trainingsprogramma.info.1"));
          my_terraintable.add_row(list);
          on_terrain_change(0);
          break;
      }
      //			update the program list and setings to the programs that are loaded
      update_parcours();
    }

    public override void draw(Microsoft.DirectX.Direct3D.Device device) {
      // Drawing order: background, the mode's scene, panel frames, controls and screen name; each
      // later layer covers the earlier ones.
      draw_background();
      // Password visibility follows the game type on every frame, and a hidden password is cleared
      // so a stale value is never saved.
      if (my_game_type.get_value() > 0) {
        my_password.set_visible(true);
      }
      else {
        if (!my_password.get_value().Equals("")) {
          my_password.set_value("");
        }
        my_password.set_visible(false);
      }

      //			draw the 3d parcours
      switch (MultiPlayCore.instance().get_game_mode()) {
        // After the 3D scene, weather info is listed at x 1250 in rows 80 pixels apart. j counts
        // the rows used: 3 outdoors, 0 indoors. So the day/night row lands at y 320 outdoors and
        // at y 80 indoors.
        case MultiPlayCore.GAME_MODE.VR:
          drawVR(device);
          int j = 0;
          if (!vr.VirtualReality.instance().selected_terrain.is_indoor()) {
            // Wind direction
            my_icons.draw(1, 1250, 80, 0.35);
            // Each label comes from a text key ending in the setting's index.
            my_font.draw(Language.get_text("weersinstellingen.knop.0.select." + core.CoreSettings.instance().my_soldetro_winddirection.ToString()), 1340, 110,
                         Color.FromArgb(255, 255, 255));

            // Wind speed
            my_icons.draw(7, 1250, 160, 0.35);
            my_font.draw(Language.get_text("weersinstellingen.knop.1.select." + core.CoreSettings.instance().my_soldetro_windspeed.ToString()), 1340, 190,
                         Color.FromArgb(255, 255, 255));

            my_icons.draw(3, 1250, 240, 0.35);
            my_font.draw(Language.get_text("weersinstellingen.knop.2.select." + core.CoreSettings.instance().my_soldetro_weather.ToString()), 1340, 270,
                                    Color.FromArgb(255, 255, 255));
            j = 3;
          }
          if (vr.VirtualReality.instance().selected_terrain.has_night_map()) {
            my_icons.draw(9, 1250, 80 + j * 80, 0.35);
            my_font.draw(Language.get_text("weersinstellingen.knop.3.select." + core.CoreSettings.instance().my_soldetro_day_night), 1340,
                         110 + j * 80, Color.FromArgb(255, 255, 255));
          }
          break;
        case MultiPlayCore.GAME_MODE.RLV:
          break;
        case MultiPlayCore.GAME_MODE.CL:
          break;
      }

      // The panel frames are drawn after the 3D scene so they sit above it, and before the
      // controls so these stay visible.
      our_multi_texture.draw(device, my_multi_place);
      our_multi_texture.draw(device, my_multi_place2);

      draw_controls(device);
      draw_name();
    }

    protected void drawVR(Microsoft.DirectX.Direct3D.Device device) {
      // Lazy terrain load; it repeats on each frame while the mesh is still null.
      if (my_terrain_mesh.get_mesh() == null) {
        init_3d_parcours();
      }
      set_flag_pos();

      // Zoom clamp. Example with offset 0.2: zoom is held within [1.2, 2.2].
      if (my_texture_zoom < 1 + my_zoom_offset) {
        my_texture_zoom = 1 + my_zoom_offset;
      }
      else if (my_texture_zoom > 2 + my_zoom_offset) {
        my_texture_zoom = 2 + my_zoom_offset;
      }

      // rotate it
      if (my_prev_mouse_pos == new System.Drawing.Point(0, 0)) {
        // Idle animation: turns 0.001 rad per frame and moves zoom in 0.005 steps toward the band
        // 1.8 to 1.81 (plus offset).
        my_texture_rotate += 0.001f;
        if (my_texture_zoom < 1.8 + my_zoom_offset) {
          my_texture_zoom += 0.005f;
        }
        else if (my_texture_zoom > 1.81 + my_zoom_offset) {
          my_texture_zoom -= 0.005f;
        }
      }

      // set light
      device.Lights[0].Type = LightType.Directional;
      // Three white directional lights from different sides, so no face of the relief stays black.
      device.Lights[0].Diffuse = Color.White;
      device.Lights[0].Direction = new Vector3(1, -1, 1);
      device.Lights[0].Enabled = true;

      // set second source light
      device.Lights[1].Type = LightType.Directional;
      device.Lights[1].Diffuse = Color.White;
      device.Lights[1].Direction = new Vector3(-1, -1, 1);
      device.Lights[1].Enabled = true;

      // set third source light
      device.Lights[2].Type = LightType.Directional;
      device.Lights[2].Diffuse = Color.White;
      device.Lights[2].Direction = new Vector3(0f, 1, -1);
      device.Lights[2].Enabled = true;

      // set ambient
      device.RenderState.Ambient = Color.White;

      // settings of the terrain      
      device.Transform.World = Matrix.RotationY(my_texture_rotate)
        * Matrix.Scaling(my_terrain.my_view_scale, my_terrain.my_view_scale, my_terrain.my_view_scale)
        * Matrix.Translation(0, my_terrain.my_view_height, 0);

      // Eye height -0.3 * (1 - (zoom + offset)) + 0.5 * zoom and distance -zoom toward a fixed
      // target. Example zoom 1.8, offset 0: eye at y 1.14, z -1.8, looking at (0, -0.6, -0.2).
      device.Transform.View = Matrix.LookAtLH(new Vector3(0, -0.3f * (1 - (my_texture_zoom + my_zoom_offset)) + 0.5f * (my_texture_zoom), -1 * (my_texture_zoom)),
                                              new Vector3(0, -0.6f, -0.2f), new Vector3(0, 1, 0));
      // 45 degree field of view with aspect 1; the 0.05 to 3.0 depth range is sized for the scaled
      // terrain near the origin.
      device.Transform.Projection = Matrix.PerspectiveFovLH((float)Math.PI / 4, //Field-of-view in radians
                                                            1.0f,
                                                            0.05f,
                                                            3.00f);

      // clear the device background
      device.Clear(ClearFlags.ZBuffer, System.Drawing.Color.FromArgb(0, 0, 0), 1.0f, 0);
      // The clear above affects only the depth buffer, so the background drawn by draw_background
      // stays visible behind the terrain.
      device.RenderState.AlphaBlendEnable = true;
      device.RenderState.Lighting = true;
      device.RenderState.ZBufferEnable = true;
      device.RenderState.FillMode = FillMode.Solid;
      device.RenderState.CullMode = Cull.None;

      // Enable use of vertex colours, and set material properties to
      // use colours from the vertices
      device.RenderState.ColorVertex = true;
      // Diffuse and specular come from vertex colours and ambient and emissive from the material;
      // the terrain mesh carries its colour per vertex.
      device.RenderState.DiffuseMaterialSource = ColorSource.Color1;
      device.RenderState.SpecularMaterialSource = ColorSource.Color2;
      device.RenderState.AmbientMaterialSource = ColorSource.Material;
      device.RenderState.EmissiveMaterialSource = ColorSource.Material;

      // The terrain is drawn untextured, coloured only by its vertices and lights.
      device.SetTexture(0, null);
      // render the map     
      my_terrain_mesh.draw(device);

      // set settings of the flag
      device.SamplerState[0].MinFilter = TextureFilter.Point;
      // Point filtering is used just for the flag and is reset to None afterwards, so later
      // drawing is unaffected.
      device.SamplerState[0].MagFilter = TextureFilter.Point;
      device.SamplerState[0].MipFilter = TextureFilter.Point;
      // The flag turns -90 degrees about its own axis, moves to its position, then rotates with
      // the terrain so it stays on the spinning map. No scaling is applied here.
      device.Transform.World = Matrix.RotationY((float)(-Math.PI / 2))
       * Matrix.Translation(my_flag_mesh.my_pos.X, my_flag_mesh.my_pos.Y, my_flag_mesh.my_pos.Z)
       * Matrix.RotationY(my_texture_rotate);
      // draw the flag
      my_flag_mesh.draw(device);
      device.SamplerState[0].MinFilter = TextureFilter.None;
      device.SamplerState[0].MagFilter = TextureFilter.None;
      device.SamplerState[0].MipFilter = TextureFilter.None;


      if (vr.VirtualReality.instance().selected_route != null) {
        // render the textures and such
        device.RenderState.AlphaBlendEnable = true;
        // Renders one sphere per spaced route point with the red material, and only while a route
        // is selected.
        device.RenderState.Lighting = true;
        device.RenderState.ZBufferEnable = true;
        device.SetTexture(0, null);
        device.Material = my_sphere_material;

        vr.VrRoute route = vr.VirtualReality.instance().selected_route;
        // A far-away start point ensures the first route point is always drawn.
        Vector3 point = new Vector3(9999999f, 99999999, 9999999);
        if (my_route_points == null) {
          update_route_points();
        }
        foreach (Vector3 punt in my_route_points) {
          // Thinning: a point is drawn only if it is at least SPHERE_RADIUS / 2 (50 with the
          // default radius) from the previously drawn point.
          if (Vector3.Subtract(punt, point).Length() >= SPHERE_RADIUS / 2) {
            // Route points already include view scale and height, so only translation and the
            // shared yaw are applied.
            device.Transform.World = Matrix.Translation(punt.X, punt.Y, punt.Z) * Matrix.RotationY(my_texture_rotate);
            my_sphere.DrawSubset(0);
            point = punt;
          }
        }
      }

      // draw the 2d textures      
      App.SEngine.SetTexture(my_cirkel_texture);
      // Stretches a 1024 x 1024 area of the circle texture over the full virtual screen.
      App.SEngine.AddToBuffer(new System.Drawing.Rectangle(0, 0, 1024, 1024), new System.Drawing.Rectangle(0, 0, VIRT_WIDTH, VIRT_HEIGHT));
      App.SEngine.Render();
    }

    protected void update_route_points() {
      // Null when route or terrain is missing, which keeps drawVR retrying. With a zero scale the
      // list stays empty but non-null, so it is not rebuilt every frame and no division by zero
      // happens.
      vr.VrRoute route = vr.VirtualReality.instance().selected_route;
      if (route == null || my_terrain_mesh == null || my_terrain == null) {
        my_route_points = null;
        return;
      }
      my_route_points = new ArrayList();
      if (my_terrain.my_scale == 0) {
        return;
      }
      MenuApp.instance().Cursor = Cursors.WaitCursor;

      for (int i = 0; i < route.log_items_count; i++) {

        brarelio.VrRoute.FsImLogItem item = route.get_log_item(i);

        // Route positions are converted to terrain model space by dividing by my_scale and adding
        // the terrain offsets.
        Vector3 point = new Vector3(item.position.x / my_terrain.my_scale + my_terrain.my_x_offset, item.position.y / my_terrain.my_scale + my_terrain.my_y_offset,
                                    item.position.z / my_terrain.my_scale + my_terrain.my_z_offset);

        IntersectInformation information = new IntersectInformation();
        // A ray is cast upward from 0.1 below the point; on a hit the point moves to the surface,
        // otherwise it returns to its original height. Example: Y 0.5 starts at 0.4, and a hit at
        // distance 0.15 gives 0.55.
        point.Y = point.Y - 0.1f;
        if (my_terrain_mesh.get_mesh().Intersect(point, new Vector3(0, 1, 0), out information)) {
          point.Y = point.Y + information.Dist;
        }
        else {
          point.Y = point.Y + 0.1f;
        }
        // Applies the same view scale and height as the terrain world matrix; the yaw is added per
        // frame in drawVR.
        point *= my_terrain.my_view_scale;
        point += new Vector3(0, my_terrain.my_view_height, 0);
        my_route_points.Add(point);
      }

      MenuApp.instance().Cursor = Cursors.Default;
    }

    /// <summary>
    /// Puts the flag where the ride begins: at the first logged point of the selected route, or at
    /// the chosen start point for a free ride, lifted onto the terrain and scaled like the route
    /// points.
    /// </summary>
    protected void set_flag_pos() {
      // No terrain yet: drawVR calls this again on the next frame.
      if (my_terrain_mesh.get_mesh() == null || my_terrain == null || my_terrain.my_scale == 0) {
        return;
      }
      Vector3 point;
      // When no position is found the flag keeps its previous position.
      if (my_terrain.get_flag_position(my_terrain_mesh.get_mesh(), vr.VirtualReality.instance().selected_route, vr.VirtualReality.instance().startpoint, out point)) {
        my_flag_mesh.my_pos = point;
      }
    }

    /// <summary>
    /// Row i is interpreted by mode: a route in VR, a video part in RLV, a program in CL.
    /// </summary>
    protected void my_parcours_on_select(int i) {
      switch (MultiPlayCore.instance().get_game_mode()) {
        case MultiPlayCore.GAME_MODE.VR:
          if (!my_show_free_ride) {
            // Without free ride, rows map to 1-based routes: row 0 is route 1. Route 0 together
            // with a start point is used for free-ride rows.
            vr.VirtualReality.instance().select_route(i + 1);
          }
          else {
            // Free-ride rows come first: rows below the start point count select route 0 with that
            // start point. Later rows give route i - (count - 1). Example with 2 start points: row
            // 2 selects route 1.
            if (i < my_terrain.startpoints.Count) {
              vr.VirtualReality.instance().select_route(0);
              vr.VirtualReality.instance().startpoint = i;
            }
            else {
              int selectname = i - (my_terrain.startpoints.Count - 1);
              vr.VirtualReality.instance().select_route(selectname);
            }
          }

          vr.VrRoute block = vr.VirtualReality.instance().selected_route;
          if (block != null) {

            int k;
            // Adds 360 until the direction is non-negative, then splits it into eight 45 degree
            // sectors. Example: -90 becomes 270, which gives sector 6.
            for (k = (int)block.header.windDirection; k < 0; k += 360) {
            }
            core.CoreSettings.instance().my_soldetro_winddirection = k / 45 % 8;

            // Wind strength bands: up to 0 is speed 0, up to 12 is 1, up to 24 is 2, anything
            // above is 3.
            if (block.header.windStrength <= 0.0f) {
              core.CoreSettings.instance().my_soldetro_windspeed = 0;
            }
            else if (block.header.windStrength <= 12.0f) {
              core.CoreSettings.instance().my_soldetro_windspeed = 1;
            }
            else if (block.header.windStrength <= 24.0f) {
              core.CoreSettings.instance().my_soldetro_windspeed = 2;
            }
            else {
              core.CoreSettings.instance().my_soldetro_windspeed = 3;
            }
          }
          update_route_points();
          break;
        case MultiPlayCore.GAME_MODE.RLV:
          // A negative selection is treated as the first row.
          if (i < 0) {
            i = 0;
          }
          rlv.RealLifeVideo.instance().selected_video.select_route(i);
          // Row 0 is the whole video: full profile, no highlight, playback from 0.
          if (i == 0) {
            my_heightsmap.set_program(rlv.RealLifeVideo.instance().selected_video.catalyst_programma);
            my_parcours.set_selection(i);
            my_heightsmap.set_highlight(0, 0);
            my_rlv_panel.start_video(rlv.RealLifeVideo.instance().selected_video.video_path, 0);
          }
          else {
            my_parcours.set_selection(i);
            rlv.VideoParcours parc = rlv.RealLifeVideo.instance().selected_video;
            rlv.VideoRoute route = (rlv.VideoRoute)parc.routes[my_parcours.get_selection()];
            // A PartRoute highlights its begin-to-end span on the full profile and starts the
            // video at the time of its begin distance. A MultiRoute shows its own profile
            // unhighlighted.
            if (route is rlv.PartRoute) {
              my_heightsmap.set_program(rlv.RealLifeVideo.instance().selected_video.catalyst_programma);
              rlv.PartRoute part = (rlv.PartRoute)route;
              my_heightsmap.set_highlight((int)part.begin, (int)part.end);
              my_rlv_panel.start_video(rlv.RealLifeVideo.instance().selected_video.video_path, parc.get_time_at_distance((int)part.begin));
            }
            else if (route is rlv.MultiRoute) {
              my_heightsmap.set_program(route);
              my_heightsmap.set_highlight(0, 0);
              my_rlv_panel.start_video(rlv.RealLifeVideo.instance().selected_video.video_path, parc.get_time_at_distance((int)route.begin));
            }
          }
          break;
        case MultiPlayCore.GAME_MODE.CL:
          // The program is found by the text of the selected row's first column; only
          // HeightSequence programs update cl_heightsmap.
          catalyst.Catalyst.instance().select_program(my_program_table.get_selected(0));
          catalyst.Catalyst.instance().activate_selected();
          if (catalyst.Catalyst.instance().selected_program is catalyst.HeightSequence) {
            cl_heightsmap.set_visible(true);
            cl_heightsmap.set_program((catalyst.HeightSequence)catalyst.Catalyst.instance().selected_program);
          }
          break;
      }
    }

    protected override void on_close() {
      // The open dialog is dropped before the base close handling.
      if (my_dialog != null) {
        my_dialog = null;
      }
      base.on_close();
    }

    private void on_terrain_change(int i) {
      switch (MultiPlayCore.instance().get_game_mode()) {
        case MultiPlayCore.GAME_MODE.VR:
          // Any pending action is cancelled before the terrain changes.
          if (my_action != Action.NONE) {
            set_no_action();
          }
          vr.VirtualReality.instance().select_terrain(i);
          // The "Velodrome" terrain uses a 0.2 zoom offset, which shifts both the zoom clamp and
          // the camera height in drawVR.
          if (vr.VirtualReality.instance().selected_terrain.my_name.Equals("Velodrome")) {
            my_zoom_offset = 0.2f;
          }
          else {
            my_zoom_offset = 0f;
          }
          // Loads the new mesh at once, so my_terrain matches it before route points are rebuilt.
          init_3d_parcours();
          ArrayList list = new ArrayList();
          list.Add(Language.get_text("parcours.info.1"));
          // Lap terrains title the second column with the laps text, its first letter upper-cased.
          if (!vr.VirtualReality.instance().selected_terrain.has_laps()) {
            list.Add(Language.get_text("parcours.info.2"));
          }
          else {
            string text = Language.get_text("VRText.info.46");
            list.Add(text.Substring(0, 1).ToUpper() + text.Substring(1));
          }
          my_parcours.set_title(list);
          if (vr.VirtualReality.instance().routes.Count > 0) {
            my_parcours_on_select(0);
          }
          update_parcours();
          break;
        case MultiPlayCore.GAME_MODE.RLV:
          // The table row is turned into a video index through rlv_real_index.
          rlv.RealLifeVideo.instance().set_selected_video((int)rlv_real_index[i]);
          my_terraintable.set_selection(i);
          rlv.VideoParcours selectie = rlv.RealLifeVideo.instance().selected_video;
          if (selectie.catalyst_programma.length_type == catalyst.TrainRoute.LengthType.DISTANCE) {
            list = new ArrayList();
            list.Add(Language.get_text("videoselectie.info.1"));
            list.Add(Language.get_text("videoselectie.info.2"));
            my_parcours.set_title(list);
          }
          // Preview restarts at 0 and the height map shows the whole program of the chosen video.
          my_rlv_panel.start_video(rlv.RealLifeVideo.instance().selected_video.video_path, 0);
          my_heightsmap.set_program(selectie.catalyst_programma);
          update_parcours();
          break;
        case MultiPlayCore.GAME_MODE.CL:
          my_program_table.clear();
          // The row index is cast to a program type; only distance-based HeightSequence programs
          // are listed, with length in mi or km per the system option.
          foreach (catalyst.TrainRoute programma in catalyst.Catalyst.instance().get_programs_of_type((catalyst.TrainRoute.Type)i)) {
            if (programma is catalyst.HeightSequence) {
              catalyst.HeightSequence t = (catalyst.HeightSequence)programma;
              if (programma.length_type == catalyst.TrainRoute.LengthType.DISTANCE) {
                list = new ArrayList();
                list.Add(programma.name);
                if (core.CoreSettings.instance().my_system_options.my_is_in_miles) {
                  list.Add(ralsavik.gui.StringFormatter.format_mi_from_meters(t.total_length) + " mi");
                }
                else {
                  list.Add(ralsavik.gui.StringFormatter.format_km_from_meters(t.total_length) + " km");
                }
                my_program_table.add_row(list);
              }
            }
          }
          // The first program is selected and applied at once, so Catalyst's selection matches the
          // table.
          my_program_table.set_selection(0);
          my_parcours_on_select(0);
          break;
      }
    }

    /// <summary>
    /// Method handles update of the teramin list
    /// </summary>
    protected void update_parcours() {
      // Clears and refills my_parcours; in CL mode it ends up empty with selection 0.
      my_parcours.clear();
      ArrayList list = new ArrayList();
      switch (MultiPlayCore.instance().get_game_mode()) {
        case MultiPlayCore.GAME_MODE.VR:
          //add start free ride
          if (my_show_free_ride) {
            // Free-ride rows come first, one per start point, with an empty length column.
            foreach (vr.Terrain.StartPoint point in my_terrain.startpoints) {
              list = new ArrayList();
              list.Add(Language.get_text("parcours.info.3") + " " + point.name);
              list.Add("");
              my_parcours.add_row(list);
            }
          }
          //routes
          ArrayList routelist = vr.VirtualReality.instance().routes;
          // Route numbers start at 1 to match select_route(i + 1) in my_parcours_on_select.
          int i = 1;
          foreach (string route in routelist) {
            list = new ArrayList();
            list.Add(route);
            // Without laps the second column is the length; with laps it is the lap count followed
            // by the length in parentheses.
            if (!vr.VirtualReality.instance().selected_terrain.has_laps()) {
              if (core.CoreSettings.instance().my_system_options.my_is_in_miles) {
                list.Add(ralsavik.gui.StringFormatter.format_mi_from_meters(vr.VirtualReality.instance().get_lenght_of_route(i)) + " mi");
              }
              else {
                list.Add(ralsavik.gui.StringFormatter.format_km_from_meters(vr.VirtualReality.instance().get_lenght_of_route(i)) + " km");
              }
            }
            else {
              if (core.CoreSettings.instance().my_system_options.my_is_in_miles) {
                list.Add(vr.VirtualReality.instance().get_laps_of_route(i) + " ("
                         + ralsavik.gui.StringFormatter.format_mi_from_meters(vr.VirtualReality.instance().get_lenght_of_route(i)) + " mi)");
              }
              else {
                list.Add(vr.VirtualReality.instance().get_laps_of_route(i) + " (" + ralsavik.gui.StringFormatter.format_km_from_meters(vr.VirtualReality.instance().get_lenght_of_route(i)) + " km)");
              }
            }
            my_parcours.add_row(list);
            i++;
          }
          break;
        case MultiPlayCore.GAME_MODE.RLV:
          // One row per route of the selected video; a non-zero scaling is appended as a
          // percentage.
          list = new ArrayList();
          foreach (rlv.VideoRoute block in rlv.RealLifeVideo.instance().selected_video.routes) {
            list = new ArrayList();

            if (block.scaling == 0) {
              list.Add(block.name);
            }
            else {
              list.Add(block.name + " " + block.scaling + "%");
            }

            // The length is shown as distance (mi or km) or as time, depending on the length type
            // of the video's program.
            catalyst.TrainRoute programma = rlv.RealLifeVideo.instance().selected_video.catalyst_programma;
            if (programma.length_type == catalyst.TrainRoute.LengthType.DISTANCE) {
              if (core.CoreSettings.instance().my_system_options.my_is_in_miles) {
                list.Add(block.get_length_string(block.total_length) + " mi");
              }
              else {
                list.Add(block.get_length_string(block.total_length) + " km");
              }
            }
            else {
              list.Add(ralsavik.gui.StringFormatter.format_time(block.total_length, true));
            }
            my_parcours.add_row(list);
          }
          break;
      }
      // The first row is selected after each refill.
      my_parcours.set_selection(0);
    }

    protected void set_no_action() {
      my_action = Action.NONE;
    }

    protected void save_setup() {
      // Writes the form back into MultiPlayCore and saves it. This relies on on_check_settings
      // having run first, since the port and start time are parsed without checks here.
      MultiPlayCore.instance().set_server_on(true);
      MultiPlayCore.instance().set_server_name(my_server_name.get_value());
      MultiPlayCore.instance().set_port(Convert.ToInt32(my_port.get_value()));
      bool serveronly = (my_server_type.get_value() == 1);
      MultiPlayCore.instance().set_server_only(serveronly);
      MultiPlayCore.instance().set_game_type(my_game_type.get_value());
      bool quit = (my_quit_type.get_value() == 1);
      MultiPlayCore.instance().set_finishquit(quit);
      // Inverse of restart: when the host also rides, one rider is the host, so the opponent count
      // is one less.
      if (serveronly) {
        MultiPlayCore.instance().set_oppo_count(my_max_riders.get_value());
      }
      else {
        MultiPlayCore.instance().set_oppo_count(my_max_riders.get_value() - 1);
      }
      // Brake values 0, 1 and 2 map to electric only, motor only and both; any other value leaves
      // both flags as they were.
      switch (my_brake_type.get_value()) {
        case 0:
          MultiPlayCore.instance().set_e_brake(true);
          MultiPlayCore.instance().set_m_brake(false);
          break;
        case 1:
          MultiPlayCore.instance().set_e_brake(false);
          MultiPlayCore.instance().set_m_brake(true);
          break;
        case 2:
          MultiPlayCore.instance().set_e_brake(true);
          MultiPlayCore.instance().set_m_brake(true);
          break;
      }
      MultiPlayCore.instance().set_password(my_password.get_value());

      char[] delimiterChar = { ':' };
      string timer = my_start_time.get_value();
      // Reads "HH:mm:ss", the format time_format writes when on_check_settings runs it.
      string[] times = timer.Split(delimiterChar);
      int hour = Convert.ToInt32(times[0]);
      int min = Convert.ToInt32(times[1]);
      int sec = Convert.ToInt32(times[2]);
      // Example: "01:02:05" gives 3600 + 120 + 5 = 3725 seconds.
      int finish = (hour * 3600) + (min * 60) + sec;
      MultiPlayCore.instance().set_start_time(finish);
      MultiPlayCore.instance().set_info(my_extra_info.get_value());
      MultiPlayCore.instance().save_settings();
    }

    protected void on_remove_ok() {
      set_no_action();
      // Rows map to 1-based route numbers as in my_parcours_on_select; outside free ride the lists
      // are rebuilt through on_terrain_change.
      int i = my_parcours.get_selection();
      if (!my_show_free_ride) {
        vr.VirtualReality.instance().route = vr.VirtualReality.instance().route - (i + 1);
        on_terrain_change(my_terraintable.get_selection());
      }
      else {
        // In free-ride mode only route rows act; start-point rows change nothing.
        if (i >= my_terrain.startpoints.Count) {
          int temp = i - (my_terrain.startpoints.Count - 1);
          vr.VirtualReality.instance().route = vr.VirtualReality.instance().route - temp;
        }
      }
      my_dialog = null;
    }

    protected void on_remove_cancel() {
      set_no_action();
      my_dialog = null;
    }

    public void reload_terrain() {
      // Nulling the mesh makes the next drawVR reload it through init_3d_parcours.
      my_terrain_mesh.set_mesh(null);
    }

    /// <summary>
    /// Test for correct time format
    /// </summary>
    protected void time_format() {
      // Normalises the typed start time to "HH:mm:ss", or to empty when it cannot be read;
      // on_check_settings treats empty as an error.
      string text = my_start_time.get_value();
      string result = "";
      // Any of these separators splits the text into at most three parts; extra separators stay in
      // the last part, make its parse fail, and give an empty result.
      char[] delimiterChars = { ':', ',', '/', '.', '-' };
      string[] words;
      int hour = 0, min = 0, sec = 0;
      try {
        words = text.Split(delimiterChars, 3);
      }
      catch {
        words = null;
        result = "";
      }
      switch (words.Length) {
        // A single number counts seconds, carried into minutes and hours, with hours capped at 23.
        // Example: "3725" gives 01:02:05, and "90000" gives 25 hours, capped to 23:00:00.
        case 1: // is time in seconds
          try {
            sec = Convert.ToInt32(words[0]);
            if (sec > 59) {
              min = sec / 60;
              sec = sec % 60;
              if (min > 59) {
                hour = min / 60;
                min = min % 60;
                if (hour > 23) {
                  hour = 23;
                }
              }
            }
            DateTime mydate = new DateTime(1990, 1, 1, hour, min, sec);
            result = mydate.ToString("HH:mm:ss");
          }
          catch {
            result = "";
          }
          break;
        // Two parts read as minutes and seconds, with overflow carried upward and hours capped at
        // 23. Example: "75:90" gives 01:16:30.
        case 2:
          try {
            sec = Convert.ToInt32(words[1]);
            if (sec > 59) {
              min = sec / 60;
              sec = sec % 60;
            }
            try {
              min += Convert.ToInt32(words[0]);
              if (min > 59) {
                hour = min / 60;
                min = min % 60;
                if (hour > 23) {
                  hour = 23;
                }
              }
              DateTime mydate = new DateTime(1990, 1, 1, hour, min, sec);
              result = mydate.ToString("HH:mm:ss");
            }
            catch {
              result = "";
            }
          }
          catch {
            result = "";
          }
          break;
        // Three parts read as hours, minutes and seconds; overflow carries up, but more than 23
        // hours is rejected instead of capped. Example: "10:70:00" gives 11:10:00, and "23:60:00"
        // gives empty.
        case 3:
          try {
            sec = Convert.ToInt32(words[2]);
            if (sec > 59) {
              min = sec / 60;
              sec = sec % 60;
            }
            try {
              min += Convert.ToInt32(words[1]);
              if (min > 59) {
                hour = min / 60;
                min = min % 60;
              }
              try {
                hour += Convert.ToInt32(words[0]);
                if (hour > 23) {
                  result = "";
                }
                else {
                  DateTime mydate = new DateTime(1990, 1, 1, hour, min, sec);
                  result = mydate.ToString("HH:mm:ss");
                }
              }
              catch {
                result = "";
              }
            }
            catch {
              result = "";
            }
          }
          catch {
            result = "";
          }
          break;
      }
      // Negative or non-numeric parts make a conversion or the DateTime constructor throw, which
      // is caught and leaves the result empty.
      my_start_time.set_value(result);

    }

    protected bool on_check_settings() {
      //name
      if (my_server_name.get_value().Equals("")) {
        // Checks run in order, and the first failure opens its error dialog and returns false.
        open_error_dialog(Language.get_text("startserver.dialoog.0"));
        return false;
      }
      //password
      if (my_game_type.get_value() == 1) {
        if (my_password.get_value().Equals("")) {
          open_error_dialog(Language.get_text("startserver.dialoog.1"));
          return false;
        }
      }
      //start time
      time_format();
      // time_format has just rewritten the field, so empty here means the input could not be read.
      if (my_start_time.get_value().Equals("")) {
        open_error_dialog(Language.get_text("startserver.dialoog.2"));
        return false;
      }
      //port
      try {
        // The port must parse and lie between 0 and 9999.
        int forgetaboutit = Convert.ToInt32(my_port.get_value());
        if (forgetaboutit < 0 || forgetaboutit > 9999) {
          open_error_dialog(Language.get_text("startserver.dialoog.3"));
          return false;
        }
      }
      catch {
        open_error_dialog(Language.get_text("startserver.dialoog.3"));
        return false;
      }
      // brake
      int b = -1;
      // b is 1 for a connected electric brake or 2 for a motor brake; the electric check comes
      // first, so with both connected b is 1.
      if (MenuApp.instance().get_fortius_device().electrobrake_is_connected()) {
        b = 1;
      }
      else if (MenuApp.instance().get_fortius_device().motorbrake_is_connected()) {
        b = 2;
      }
      if (b < 0) {
        open_error_dialog(Language.get_text("server.info.6"));
        return false;
      }
      else {
        // The chosen brake must be 2 (both) or b - 1, the value of the connected brake. Example:
        // with only a motor brake (b 2), choosing 0 shows the motor-brake message.
        if (my_brake_type.get_value() != 2 && my_brake_type.get_value() != (b - 1)) {
          if (b == 2) {
            open_error_dialog(Language.get_text("server.info.3"));
            return false;
          }
          else if (b == 1) {
            open_error_dialog(Language.get_text("server.info.4"));
            return false;
          }
        }
      }
      return true;
    }

    protected void on_start_server() {
      // Nothing is saved or started unless every check passes.
      if (!on_check_settings()) {
        return;
      }
      save_setup();
      // VR stores the collision choice before starting and does not switch screens here; RLV and
      // CL switch to the multi weblan screen after starting.
      switch (MultiPlayCore.instance().get_game_mode()) {
        case MultiPlayCore.GAME_MODE.VR:
          core.CoreSettings.instance().my_soldetro_collisions = my_collision_setting.get_value();
          vr.VirtualReality.instance().start_it_as_server();
          break;
        case MultiPlayCore.GAME_MODE.RLV:
          rlv.RealLifeVideo.instance().start_it_as_server();
          MenuApp.instance().set_screen(MenuApp.instance().my_screenmanager.multi_weblan_screen);
          break;
        case MultiPlayCore.GAME_MODE.CL:
          catalyst.Catalyst.instance().start_it_as_server();
          MenuApp.instance().set_screen(MenuApp.instance().my_screenmanager.multi_weblan_screen);
          break;
      }
    }

    /// <summary>
    /// wrapper for draw video
    /// </summary>
    protected void on_video_draw() {
      // Shows "Loading..." while the video file exists, or the missing-video text otherwise; the
      // panel is drawn last, on top of the text.
      if (File.Exists(rlv.RealLifeVideo.instance().selected_video.video_path)) {
        my_font.draw_center("Loading...", 910, 260, Color.FromArgb(255, 255, 255));
      }
      else {
        my_font.draw_center(Language.get_text("reallifevideo.info.6"), 910, 260, Color.FromArgb(255, 255, 255));
        my_font.set_size(0.7);
        my_font.set_size(1);
      }

      my_rlv_panel.draw();
    }

    /// <summary>
    /// wrapper for changing the video
    /// you can use this to update the view when he user select the parcours
    /// </summary>
    /// <param name="i">select point on the slider</param>
    protected void on_video_select_change(double i) {
      // i is a slider fraction in [0, 1); anything else is ignored. Example: with a 20000 m
      // program, 0.25 seeks to the time at 5000 m.
      if (i >= 0 && i < 1) {
        my_rlv_panel.start_video(rlv.RealLifeVideo.instance().selected_video.video_path, rlv.RealLifeVideo.instance().selected_video.get_time_at_distance((int)(i * rlv.RealLifeVideo.instance().selected_video.catalyst_programma.total_length)));
      }
    }

    /// <summary>
    /// weather settings
    /// </summary>
    protected void on_weather_setting() {
      // The current control is reset and the focus index set to 0 before the dialog takes over
      // input.
      GetSelectedControl().set_state(gui.Component.State.NORMAL);
      m_selectedcontrol = 0;
      my_dialog = new gui.Dialog(700, 450);
      my_dialog.set_text(" ");

      gui.PushButton ok = new gui.PushButton(440, 455);
      ok.set_caption(Language.get_text("startserver.knop.12"));
      ok.set_state(gui.Component.State.NORMAL);
      ok.on_activate += new gui.Component.ButtonActivate(on_setting_ok);
      my_dialog.add_button(ok);

      string t = vr.VirtualReality.instance().selected_terrain.name;
      int i;
      // The "Velodrome" terrain gets a two-value day/night choice, every other terrain a
      // four-value weather choice (indices 0 to 3).
      if (t.Equals("Velodrome")) {
        //add day/night selection                

        my_dialog.set_text(Language.get_text("weersinstellingen.knop.3.info"));
        my_weather = new gui.SelectButton(120, 300, Language.get_text("weersinstellingen.knop.3"));
        for (i = 0; i < 2; i++) {
          my_weather.add_value(Language.get_text("weersinstellingen.knop.3.select." + i));
        }
        my_weather.set_value(core.CoreSettings.instance().my_soldetro_day_night);
      }
      else {
        //add weather selection
        my_dialog.set_text(Language.get_text("weersinstellingen.knop.2.info"));

        my_weather = new gui.SelectButton(120, 300, Language.get_text("weersinstellingen.knop.2"));
        for (i = 0; i < 4; i++) {
          my_weather.add_value(Language.get_text("weersinstellingen.knop.2.select." + (i)));
        }
        my_weather.set_value(core.CoreSettings.instance().my_soldetro_weather);
      }

      // Needed width is the value and caption widths plus fixed margins, and the dialog grows if
      // that exceeds its width. Example: widths 200 and 150 give 508, so with a 700 dialog the
      // button x is (700 - 508) / 2 + 54 = 150.
      int width = 37 + my_weather.my_value_width + 46 + my_weather.my_caption_width + 75;
      if (width > my_dialog.get_width()) {
        my_dialog.set_width(width);
      }
      my_weather.set_screen_location(new System.Drawing.Point((my_dialog.get_width() - width) / 2 + 54, my_weather.get_screen_location().Y));
      my_weather.set_fields_to_max(my_weather);
      my_dialog.add_control(my_weather);
      select(0);
    }

    protected void on_setting_ok() {
      string t = vr.VirtualReality.instance().selected_terrain.name;
      if (t.Equals("Velodrome")) {
        core.CoreSettings.instance().my_soldetro_day_night = my_weather.get_value();
        // Day/night changes reload the terrain mesh on the next frame.
        reload_terrain();
      }
      else {
        core.CoreSettings.instance().my_soldetro_weather = my_weather.get_value();
      }
      my_dialog = null;
      // After the dialog closes, focus returns to the weather button.
      select(weather_set_button);
    }

    protected void lose_focus() {
      // Start time formatting runs only when the control losing focus is an EditButton.
      if (m_controllist[lose_focus_control_id] is gui.EditButton) {
        if (lose_focus_control_id == 9) {
          time_format();
        }
      }
    }


    #endregion
  }
}
