/*
 * Shows the details of the currently selected multiplayer server in read-only fields, and lets the
 * rider join it in one of three game modes: VR, RLV or CL. Init builds the controls and device
 * resources once, and restart must follow it: restart copies MultiPlayCore.cur_server into the
 * fields and prepares a preview for the mode. In VR the preview is a rotating 3D terrain with the
 * route and a start flag, in RLV a video profile and clip, and in CL a program profile. Each
 * frame, draw runs a discovery round at most once a second, which may replace cur_server with the
 * first remote server, and redraws the timer and opponent list. on_join checks the connected
 * brake, free seats and password, then hands the server's settings to MultiPlayCore and starts the
 * chosen mode.
 */
using System;
using System.Collections;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Threading;
using ralsavik;
using ralsavik.taltenex;
using ralsavik.gui;
using Fortius.core;
using Fortius.core.common;
using Fortius.core.vr;
using Fortius.core.rlv;
using Fortius.core.catalyst;
using Fortius.screen.rlv;

namespace Fortius.screen.multi
{
    /// <summary>
    /// ScreenServer shows the server information.
    /// </summary>
    public class ScreenServer : UIScreen
    {
		/// <summary>
		/// Multiscale image.
		/// </summary>
		protected static TextureMultiscale our_multi_texture = null;

		// textures
		protected Texture my_cirkel_texture;

		// 3d stuff
		protected MeshObject my_terrain_mesh;
		/// <summary>
		/// Flag model loaded in restart for VR; set_flag_pos sets its my_pos and drawVR draws it
		/// there, turning it with the terrain.
		/// </summary>
		protected MeshObject my_flag_mesh;

        /// <summary>
        /// Created once in Init with radius SPHERE_RADIUS and 8 slices and 8 stacks; drawVR draws
        /// subset 0 of it at each spaced route point.
        /// </summary>
        protected Mesh my_sphere;       // description of the routepoint
        /// <summary>
        /// Red diffuse and ambient; drawVR puts it on the device with no texture before drawing the
        /// spheres.
        /// </summary>
        protected Material my_sphere_material;  // material of the routepoint
		

        // various
		protected Icons my_icons;
		/// <summary>
		/// Holds the server's more_info text, set again on each restart.
		/// </summary>
		protected InfoBox my_info;
		protected PlaceMultiscale my_multi_place;
		/// <summary>
		/// Its right-hand list holds the opponents' nicks, cleared and refilled in restart and on
		/// every draw.
		/// </summary>
		protected ChatBoard my_chat_board;
        /// <summary>
        /// Profile for RLV mode, visible only in RLV; it raises on_draw_video, which draws the
        /// preview clip.
        /// </summary>
        protected HeightsMap    my_heightsmap;
        /// <summary>
        /// Profile for CL mode, visible only when init_cl loaded a single route.
        /// </summary>
        protected HeightsMap cl_heightsmap;
        protected RlvPanel my_rlv_panel;

		// buttons
		protected EditButton my_world, my_ride, my_length, my_collision;
		protected EditButton my_max_riders, my_brake;
		protected EditButton my_time, my_countdown, my_password;


        // timer
        protected string time_string;

		/// <summary>
		/// Console font wrapper whose size is shared state: draw sets 0.9 before the timer text and
		/// on_video_draw ends at 1.0.
		/// </summary>
		protected AimFont my_font;
		/// <summary>
		/// Route points already in view space, built lazily by update_route_points on the first VR
		/// frame after restart resets it to null.
		/// </summary>
		protected ArrayList my_route_points;

		// variables used in draw
        protected Point my_prev_mouse_pos;

        // the size of the sphere on the map
        protected float SPHERE_RADIUS;

		/// <summary>
		/// Y rotation of the preview in radians; grows by 0.001 on each idle frame and is used for
		/// the terrain, flag and spheres alike.
		/// </summary>
		protected float my_texture_rotate;
		/// <summary>
		/// Camera distance factor, kept between 1 and 2 plus my_zoom_offset by drawVR.
		/// </summary>
		protected float my_texture_zoom;
		/// <summary>
		/// Shifts the whole zoom range and the idle target band in drawVR.
		/// </summary>
		protected float my_zoom_offset;

		// 3d world parameters
		protected Terrain my_terrain;

		protected bool my_show_free_ride;
		/// <summary>
		/// Holds the terrain level name in VR, the ride name without extension in RLV and the
		/// program type text in CL; init_3d_parcours selects the terrain by it.
		/// </summary>
		protected string the_terrain_name;

		/// <summary>
		/// Read by load_route from the file named by route_md5; null when reading fails, and then
		/// no wind is read and no spheres are drawn.
		/// </summary>
		protected VrRoute multiplayer_route;		    // vr route

        /// <summary>
        /// Loaded by init_rlv and written to the registry by on_join before the video ride starts.
        /// </summary>
        protected VideoParcours multiplayer_video;      // rlv video parcours

        /// <summary>
        /// Set by init_cl only for single routes and null for multi-route programs, which keeps
        /// cl_heightsmap hidden.
        /// </summary>
        protected SingleRoute multiplayer_s_cl;         // cl single route
        protected Fortius.core.catalyst.MultiRoute multiplayer_m_cl;          // cl multi course

        /// <summary>
        /// Created in Init and cleared by init_rlv.
        /// </summary>
        protected ArrayList rlv_courses;                // the rlv courses information

        /// <summary>
        /// Environment.TickCount values in milliseconds, kept as floats: time_begin and time_update
        /// bracket a discovery round, time_discover limits draw to one round a second.
        /// </summary>
        protected float time_begin;
        protected float time_update;
        protected float time_discover;
        /// <summary>
        /// 0 while no thread is inside update_servers and 1 while one is; it is changed only
        /// through Interlocked.Exchange.
        /// </summary>
        protected int update_lock;
        /// <summary>
        /// Set in restart to 10000 for a web server and 1000 otherwise.
        /// </summary>
        protected int interval;

        // time parts used in draw
        private int h;
        private int m;
        private int s;
        /// <summary>
        /// Zero-padded strings of h, m and s that draw joins into time_string each frame.
        /// </summary>
        private string sh;
        private string sm;
        private string ss;
       
        /// <summary>
        /// The server's settings as disabled fields (the password field is the one to fill in),
        /// the riders in the chat board, the minimap for VR and the profiles for video and
        /// catalyst; join and close.
        /// </summary>
        public override bool Init()
        {
            // If the base Init fails, nothing below runs and my_is_init stays unset.
            if (!Init(Language.get_text("server.naam")))
                return false;

            // Join runs the checks in on_join before connecting; close goes through the on_close
            // override.
            add_push_button(Language.get_text("joinserver.knop.3")).on_activate += new Component.ButtonActivate(on_join);
            add_push_button(Language.get_text("joinserver.knop.6")).on_activate += new Component.ButtonActivate(on_close);

            // The panel texture is static, so each Init replaces the one shared by all instances
            // of this screen.
            our_multi_texture = TextureMultiscale.panel();
            my_multi_place = new PlaceMultiscale(our_multi_texture, 70, 600);
            my_multi_place.set_width_at(600, 1);
            my_multi_place.set_width_at(400, 3);
            my_multi_place.set_height_at(420, 1);

            // Fields are laid out from the panel corner 45 px apart: the six read-only rows sit
            // from y to y+225, and the password row leaves a wider gap at y+290.
            int x = my_multi_place.get_x() + 38;
            int y = my_multi_place.get_y() + 70;
            my_world = new EditButton(x, y, Language.get_text("server.knop.2"), "", 450, 550);
            my_ride = new EditButton(x, y + 45, Language.get_text("server.knop.3"), "", 450, 550);
            my_length = new EditButton(x, y + 90, Language.get_text("server.knop.4"), "", 450, 550);
            my_collision = new EditButton(x, y + 135, Language.get_text("server.knop.5"), "", 450, 550);
            my_brake = new EditButton(x, y + 180, Language.get_text("server.knop.6"), "", 450, 550);
            my_max_riders = new EditButton(x, y + 225, Language.get_text("server.knop.7"), "", 450, 550);
            // Disabled so the server's settings can be read but not changed; restart fills in
            // their values.
            foreach (EditButton field in new EditButton[] { my_world, my_ride, my_length, my_collision, my_brake, my_max_riders })
            {
                add_control(field);
                field.enable(false);
            }
            my_password = new EditButton(x, y + 290, Language.get_text("server.knop.8"), "", 450, 550);
            // Masked and capped at 20 characters; on_join reads it only when restart has made it
            // visible.
            my_password.set_masked(true);
            my_password.set_max_charcount(20);
            add_control(my_password);

            my_info = new InfoBox(1150, 600, 20, 380, 200, false);
            add_control(my_info);

            my_chat_board = new ChatBoard();
            my_chat_board.set_screen_location(new Point(700, 560));
            add_control(my_chat_board);

            // RLV profile with the video callback; cl_heightsmap below is the CL profile, and
            // restart shows at most one of them.
            my_heightsmap = new HeightsMap(83, 20, true, false);
            my_heightsmap.on_draw_video += new HeightsMap.DrawVideo(on_video_draw);
            add_control(my_heightsmap);
            cl_heightsmap = new HeightsMap(70, 70, false, true);
            add_control(cl_heightsmap);
            my_rlv_panel = new RlvPanel(new Point(875, 304));
            my_rlv_panel.init();
            rlv_courses = new ArrayList();

            // Device-bound resources: the sphere mesh (radius 4, 8 slices and 8 stacks), its red
            // material and the circle overlay texture read from disk.
            Device device = MenuApp.GetDevice();
            SPHERE_RADIUS = 4;
            my_terrain_mesh = new MeshObject();
            my_flag_mesh = new MeshObject();
            my_sphere = Mesh.Sphere(device, SPHERE_RADIUS, 8, 8);
            my_sphere_material = new Material();
            my_sphere_material.Diffuse = Color.Red;
            my_sphere_material.Ambient = Color.Red;
            my_cirkel_texture = TextureLoader.FromFile(device, "fortius\\gfx\\cirkel.dds");

            my_icons = new Icons();
            my_icons.init();
            my_font = new AimFont(MenuApp.instance().ConsoleFont);

            // restart uses every control made above, so it must not run before this returns true.
            my_is_init = true;
            return true;
        }

        /// <summary>
        /// Refills the screen from MultiPlayCore.cur_server each time it is shown: the first switch
        /// sets the field values per game mode, the second prepares that mode's preview. The order
        /// matters, because init_rlv reads my_world and load_route compares my_world with
        /// "Velodrome", both set by the first switch.
        /// </summary>
        public override void restart()
        {
            
            base.restart();
            Trace.Unindent();
            Trace.WriteLine("ScreenServer:");
            Trace.Indent();
            if (MultiPlayCore.instance().is_web())
            {
                this.interval = 10000;
            }
            else
                this.interval = 1000;
           
            
            set_screen_name(MultiPlayCore.instance().cur_server.server_name);

            
            // clear the oppo's
            my_chat_board.remove_right_text();
            // Opponent nicks go to the chat board's right column; draw repeats this on every
            // frame.
            foreach (string nick in MultiPlayCore.instance().cur_server.opponents)
                my_chat_board.add_right_text(nick, ChatBoard.Icon_colors.NONE);

            // convert to hh:mm:ss
            int s;
            // Unpadded form: 3725 s gives 1 h, 2 min and 5 s, so "1:2:5"; draw replaces it with
            // the padded "01:02:05" on the first frame.
            s = (int)MultiPlayCore.instance().cur_server.ride_time;
            int h = s / 3600;
            int m = (s % 3600) / 60;
            int sec = (s % 3600) % 60;
            time_string = "" + h + ":" + m + ":" + sec;

            
            // get the info for the world:;
            switch (MultiPlayCore.instance().get_game_mode())
            {
                case MultiPlayCore.GAME_MODE.VR:
                    try
                    {
                        // Removes the last dot and the three characters after it, so "name.abc"
                        // becomes "name"; with no dot LastIndexOf gives -1, Remove throws and the
                        // catch keeps the whole name.
                        the_terrain_name = MultiPlayCore.instance().cur_server.world_name.Remove(MultiPlayCore.instance().cur_server.world_name.LastIndexOf('.'), 4);
                    }
                    catch
                    {
                        the_terrain_name = MultiPlayCore.instance().cur_server.world_name;
                    }
                    
                    string world_string = "";
                    // Maps the terrain level name to its display name, and an unlisted name leaves
                    // the field empty. Both track names show "Velodrome", which load_route checks
                    // to read the route as a track.
                    if (the_terrain_name.Equals("atlantis"))
                        world_string = "Atlantis";
                    else if (the_terrain_name.Equals("callisto"))
                        world_string = "Callisto";
                    else if (the_terrain_name.Equals("olympus"))
                        world_string = "Olympus";
                    else if (the_terrain_name.Equals("mountainbike"))
                        world_string = "Extreme MTB";
                    else if (the_terrain_name.Equals("minimtb"))
                        world_string = "Mini MTB";
                    else if (the_terrain_name.Equals("demomtb"))
                        world_string = "Demo MTB";
                    else if (the_terrain_name.Equals("track"))
                        world_string = "Velodrome";
                    else if (the_terrain_name.Equals("trackduister"))
                        world_string = "Velodrome";

                    my_world.set_value(world_string);
                    my_ride.set_value(MultiPlayCore.instance().cur_server.ride_name.Remove(MultiPlayCore.instance().cur_server.ride_name.LastIndexOf('.'), 4));
                    my_length.set_value(MultiPlayCore.instance().cur_server.ride_length);

                    // The first option text shows when collisions are on; on_join maps the same
                    // flag to my_soldetro_collisions 0 for on and 1 for off.
                    if (MultiPlayCore.instance().cur_server.collistion_bool)
                        my_collision.set_value(Language.get_text("imagicinstellingen.knop.1.select.0"));
                    else
                        my_collision.set_value(Language.get_text("imagicinstellingen.knop.1.select.1"));

                    break;

                case MultiPlayCore.GAME_MODE.RLV:
                    try
                    {
                        // The RLV ride name without its extension names the video; init_rlv later
                        // loads the video by this value through my_world.
                        the_terrain_name = MultiPlayCore.instance().cur_server.ride_name.Remove(MultiPlayCore.instance().cur_server.ride_name.LastIndexOf('.'), 4);
                    }
                    catch
                    {
                        the_terrain_name = MultiPlayCore.instance().cur_server.ride_name;
                    }
                    my_world.set_value(the_terrain_name);

                    my_ride.set_value(MultiPlayCore.instance().cur_server.course_name);
                    my_length.set_value(MultiPlayCore.instance().cur_server.ride_length);
                    break;

                case MultiPlayCore.GAME_MODE.CL:
                    // Catalyst types 0 to 2 pick info texts 1 to 3; any higher type shows a blank.
                    if (MultiPlayCore.instance().cur_server.catalyst_type > 2)
                        the_terrain_name = " ";
                    else
                        the_terrain_name = Language.get_text("trainingsprogramma.info." + (MultiPlayCore.instance().cur_server.catalyst_type + 1));
                    
                    my_world.set_value(the_terrain_name);
                    try
                    {
                        // Substring up to the last dot drops an extension of any length; with no
                        // dot the length is -1, Substring throws and the full name is kept.
                        my_ride.set_value(MultiPlayCore.instance().cur_server.ride_name.Substring(0, MultiPlayCore.instance().cur_server.ride_name.LastIndexOf('.')));
                    }
                    catch
                    {
                        my_ride.set_value(MultiPlayCore.instance().cur_server.ride_name);
                    }
                    
                    my_length.set_value(MultiPlayCore.instance().cur_server.ride_length);
                    break;
            }
            my_max_riders.set_value("" + MultiPlayCore.instance().cur_server.max_riders);
			
            // Both brakes allowed gives option 2, eddy only gives option 0, and any other case
            // gives option 1.
            if (MultiPlayCore.instance().cur_server.eddy_brake && MultiPlayCore.instance().cur_server.motor_brake)
				my_brake.set_value(Language.get_text("server.knop.6.select.2"));
			else if (MultiPlayCore.instance().cur_server.eddy_brake)
				my_brake.set_value(Language.get_text("server.knop.6.select.0"));
			else
				my_brake.set_value(Language.get_text("server.knop.6.select.1"));

            my_info.set_text(MultiPlayCore.instance().cur_server.more_info);

            // password
            my_password.clear_text();
            // The field is shown only when server_type is true; on_join uses this visibility to
            // decide whether a password is required.
            my_password.set_visible(MultiPlayCore.instance().cur_server.server_type);
            

            // load the values in the parcours object
            switch (MultiPlayCore.instance().get_game_mode())
            {
                // VR loads the route first, because init_3d_parcours reads the wind from
                // multiplayer_route.
                case MultiPlayCore.GAME_MODE.VR:
                    my_world.set_caption(Language.get_text("server.knop.2"));
                    my_ride.set_caption(Language.get_text("server.knop.3"));
                    my_collision.set_visible(true);

                    // no heighsmap
                    cl_heightsmap.set_visible(false);
                    my_heightsmap.set_visible(false);

                    // read the weather parameters from the server
                    CoreSettings.instance().my_soldetro_weather = MultiPlayCore.instance().cur_server.game_weather;

                    // load the route
                    load_route();

                    init_3d_parcours();
                    // Reset so that drawVR rebuilds the spheres against the newly loaded terrain.
                    my_route_points = null;

                    // flag
                    my_flag_mesh.load(@"fortius\terrains\vlag01.X", MenuApp.GetDevice());

                    break;

                case MultiPlayCore.GAME_MODE.RLV:
                    my_world.set_caption(Language.get_text("server.knop.10"));
                    my_ride.set_caption(Language.get_text("server.knop.3"));
                    my_collision.set_visible(false);

                    // init_rlv reads my_world and my_ride, so it relies on the first switch having
                    // filled them.
                    init_rlv();

                    // heighsmap
                    // no cl heightsmap
                    cl_heightsmap.set_visible(false);
                    my_heightsmap.set_visible(true);

                    break;

                case MultiPlayCore.GAME_MODE.CL:
                    my_world.set_caption(Language.get_text("server.knop.11"));
                    my_ride.set_caption(Language.get_text("server.knop.12"));
                    my_collision.set_visible(false);

                    // init_cl decides whether a single route exists; the CL profile below is shown
                    // only in that case.
                    init_cl();

                    // heighsmap
                    // no cl heightsmap
                    cl_heightsmap.set_visible(multiplayer_s_cl != null);
                    my_heightsmap.set_visible(false);

                    break;
            }

            // close all dialogs that where created after udp discover
            MultiPlayCore.show_server_detail = true;
        }

        // for more performance on ADSL lines
        protected void update_servers()
        {
            // Spin until this thread swaps the lock from 0 to 1, so only one caller at a time runs
            // discovery and replaces cur_server; the lock is released when this method leaves,
            // also when an exception is thrown in between.
            while (Interlocked.Exchange(ref this.update_lock, 1) != 0)
                Thread.Sleep(10);

            try
            {
                // The discovery round runs first. time_begin marks when it ends, so update_client
                // gets the seconds since the last completed round: 2500 ms apart gives 2.5.
                MultiPlayCore.instance().Discover();
                time_begin = Environment.TickCount;
                MultiPlayCore.instance().update_client((time_begin - time_update) / 1000);
                // When any remote server answered, the first one becomes cur_server, so the timer
                // and opponents drawn next follow it; otherwise the current one stays.
                MultiPlayCore.instance().update_remote_servers();

                // reset the cur data
                if (MultiPlayCore.instance().remote_servers.Count > 0)
                    MultiPlayCore.instance().cur_server = (MultiPlayCore.ServerStruct)MultiPlayCore.instance().remote_servers[0];


                // Marks the end of this round for the next elapsed-time computation.
                time_update = Environment.TickCount;
            }
            finally
            {
                Interlocked.Exchange(ref this.update_lock, 0);
            }
        }


		/// <summary>
		/// Runs each frame: a discovery round at most once a second, then the mode preview, the
		/// settings panel, the ride timer and finally the controls on top.
		/// </summary>
		public override void draw(Device device)
		{
            draw_background();

            // discover the server
            if ((Environment.TickCount - time_discover) > 1000)
            {
                // update_servers runs on this drawing thread, so the frame waits for the discovery
                // round to finish.
                update_servers();
                time_discover = Environment.TickCount; ;
            }

            MultiPlayCore.GAME_MODE mode = MultiPlayCore.instance().get_game_mode();
            switch (mode)
            {
                case MultiPlayCore.GAME_MODE.VR:
                    drawVR(device);
                    
                    // Counts the weather rows already drawn. Outdoor terrains show three rows at y
                    // 80, 160 and 240, so the day/night row lands at 80 + 3 × 80 = 320; indoors it
                    // takes the first slot at 80.
                    int position_y = 0;
                    if (!VirtualReality.instance().selected_terrain.is_indoor())
                    {
                        my_icons.draw(1, 1250, 80, 0.35);
                        my_font.draw(Language.get_text("weersinstellingen.knop.0.select." + CoreSettings.instance().my_soldetro_winddirection), 1340, 110, Color.FromArgb(255, 255, 255));
                        my_icons.draw(7, 1250, 160, 0.35);
                        my_font.draw(Language.get_text("weersinstellingen.knop.1.select." + CoreSettings.instance().my_soldetro_windspeed), 1340, 190, Color.FromArgb(255, 255, 255));
                        my_icons.draw(3, 1250, 240, 0.35);
                        my_font.draw(Language.get_text("weersinstellingen.knop.2.select." + CoreSettings.instance().my_soldetro_weather), 1340, 270, Color.FromArgb(255, 255, 255));
                        position_y = 3;
                    }

                    if (VirtualReality.instance().selected_terrain.has_night_map())
                    {
                        my_icons.draw(9, 1250, 80 + position_y * 80 , 0.35);
                        my_font.draw(Language.get_text("weersinstellingen.knop.3.select." + CoreSettings.instance().my_soldetro_day_night), 1340, 110 + position_y * 80, Color.FromArgb(255, 255, 255));
                    }
                    break;

                case MultiPlayCore.GAME_MODE.RLV:

                    break;

                case MultiPlayCore.GAME_MODE.CL:

                    break;
            }

            our_multi_texture.draw(device, my_multi_place);

            // show the time
            int total;
            // ride_time is split each frame and padded to two digits: 3725 s gives "01:02:05", and
            // hours above 99 print in full.
            total = (int)MultiPlayCore.instance().cur_server.ride_time;
            h = total / 3600;
            m = (total % 3600) / 60;
            s = (total % 3600) % 60;
            if (h < 10)
                sh = "0" + h;
            else
                sh = "" + h;
            if (m < 10)
                sm = "0" + m;
            else
                sm = "" + m;
            if (s < 10)
                ss = "0" + s;
            else
                ss = "" + s;
            time_string = sh + ":" + sm + ":" + ss;// convert to hh:mm:ss

            // clear the oppo's
            my_chat_board.remove_right_text();
            foreach (string nick in MultiPlayCore.instance().cur_server.opponents)
                my_chat_board.add_right_text(nick, ChatBoard.Icon_colors.NONE);
            
            // draw the time
            my_font.set_size(0.9);
            // The label sits 35 px from the panel's left edge and the time 25 px after the label's
            // measured width.
            my_font.draw(Language.get_text("server.info.2"), my_multi_place.get_rect().X + 35, my_multi_place.get_rect().Y + 20, Color.Black);
            my_font.draw(time_string, my_multi_place.get_rect().X + 60 + Convert.ToInt32(my_font.get_text_extend(Language.get_text("server.info.2")).Width), my_multi_place.get_rect().Y + 20, Color.Black);

			// Controls are drawn after the 3D preview and the panel so they appear on top.
			draw_controls(device);
			draw_name();
		}

		/// <summary>
		/// Event when the join button is pressed.
		/// </summary>
		protected void on_join()
		{
			// check the hardware
			int my_brake = -1;
			// 1 stands for the electro (eddy-current) brake and 2 for the motor brake; when both
			// are connected, the electro brake is chosen.
			if (MenuApp.instance().get_fortius_device().electrobrake_is_connected())
				my_brake = 1;
			else if (MenuApp.instance().get_fortius_device().motorbrake_is_connected())
				my_brake = 2;

			// With no connected trainer brake the join is refused.
			if (my_brake < 0)
			{
				open_error_dialog(Language.get_text("server.info.6"));
				return;
			}

			// only when two break systems, compare the server with the client brake system
			if (!(MultiPlayCore.instance().cur_server.eddy_brake && MultiPlayCore.instance().cur_server.motor_brake))
			{
				// A server that allows only one brake type refuses the other: eddy-only rejects 2
				// and motor-only rejects 1. A server allowing both, or neither, passes this check.
				if (MultiPlayCore.instance().cur_server.eddy_brake)
				{
					if (my_brake == 2)
					{
						open_error_dialog(Language.get_text("server.info.3"));
						return;
					}
				}
				else if (MultiPlayCore.instance().cur_server.motor_brake)
				{
					if (my_brake == 1)
					{
						open_error_dialog(Language.get_text("server.info.4"));
						return;
					}
				}
			}

			// Counted as full only when current_riders equals max_riders.
			if (MultiPlayCore.instance().cur_server.current_riders == MultiPlayCore.instance().cur_server.max_riders)
			{
				open_error_dialog(Language.get_text("server.info.5"));
				return;
			}

			// A visible password field means the server needs one: an empty value gives error 0, a
			// failed validation gives error 1, and otherwise the password is stored. A server
			// without a password gets an empty one.
			if (my_password.is_visible())
			{
				if (my_password.get_value().Length > 0)
				{
					if (MultiPlayCore.instance().password_validate(my_password.get_value()))
						MultiPlayCore.instance().set_password(my_password.get_value());
					else
					{
						open_error_dialog(Language.get_text("server.info.1"));
						return;
					}
				}
				else
				{
					open_error_dialog(Language.get_text("server.info.0"));
					return;
				}
			}
			else
				MultiPlayCore.instance().set_password("");

			// all checks have passed, login now
			string my_ip = MultiPlayCore.instance().cur_server.server_ip;
			int my_port = MultiPlayCore.instance().cur_server.server_port;

			// The connection target and the server rules go to MultiPlayCore and are saved before
			// the mode starts; the opponent count is the rider limit minus this rider.
			MultiPlayCore.instance().set_IP(my_ip);
			MultiPlayCore.instance().set_port(my_port);
            MultiPlayCore.instance().set_finishquit(MultiPlayCore.instance().cur_server.finish_quite);
            MultiPlayCore.instance().set_m_brake(MultiPlayCore.instance().cur_server.motor_brake);
            MultiPlayCore.instance().set_e_brake(MultiPlayCore.instance().cur_server.eddy_brake);
            MultiPlayCore.instance().set_oppo_count(MultiPlayCore.instance().cur_server.max_riders - 1);
			MultiPlayCore.instance().save_settings();

			switch (MultiPlayCore.instance().get_game_mode())
			{

				// VR starts the ride by route_md5 without switching screens here.
				case MultiPlayCore.GAME_MODE.VR:

					// set the right values
					CoreSettings.instance().my_soldetro_collisions = MultiPlayCore.instance().cur_server.collistion_bool ? 0 : 1;

					VirtualReality.instance().start_it(MultiPlayCore.instance().cur_server.route_md5);
					break;

                // RLV stores route_md5 as multiplayprog in the Catalyst settings, writes the video
                // that init_rlv loaded and switches to the multiplayer screen.
                case MultiPlayCore.GAME_MODE.RLV:
                    RegSettings catalyst_settings = null;

                    // set the right values
                    catalyst_settings = new RegSettings("Catalyst");
                    catalyst_settings.Save("multiplayprog", MultiPlayCore.instance().cur_server.route_md5);

                    multiplayer_video.write_to_registry();
                    RealLifeVideo.instance().start_it_mp();

                    MenuApp.instance().set_screen(MenuApp.instance().my_screenmanager.multi_weblan_screen);
                    break;
                case MultiPlayCore.GAME_MODE.CL:
                    RegSettings catalyst_settings1 = null;

                    catalyst_settings1 = new RegSettings("Catalyst");
                    catalyst_settings1.Save("multiplayprog", MultiPlayCore.instance().cur_server.route_md5);
                    // A program is written only when init_cl loaded a single route; for a
                    // multi-route program only multiplayprog is stored.
                    if (multiplayer_s_cl != null)
                    {
                        multiplayer_s_cl.write_to_registry();
                    }
                    Catalyst.instance().start_it_mp();

                    MenuApp.instance().set_screen(MenuApp.instance().my_screenmanager.multi_weblan_screen);
                    break;
            }
		}

		/// <summary>
		/// Draw the 3d window on Screen_serververify
		/// </summary>
		protected void drawVR(Device device)
		{
            // set the Y position of the flag on the terrain
            set_flag_pos();

            // zoom check
            if (my_texture_zoom < 1 + my_zoom_offset)
                my_texture_zoom = 1 + my_zoom_offset;
            else if (my_texture_zoom > 2 + my_zoom_offset)
                my_texture_zoom = 2 + my_zoom_offset;

            // The zoom is first held within 1 to 2 plus my_zoom_offset. While the stored mouse
            // position is (0,0) the preview idles: it turns 0.001 rad per frame and moves the zoom
            // by 0.005 toward the band 1.8 to 1.81 plus the offset.
            if (my_prev_mouse_pos == new Point(0, 0))
            {
                my_texture_rotate += 0.001f;
                if (my_texture_zoom < 1.8 + my_zoom_offset)
                    my_texture_zoom += 0.005f;
                else if (my_texture_zoom > 1.81 + my_zoom_offset)
                    my_texture_zoom -= 0.005f;
            }

            // set the 3 lights
            device.Lights[0].Type = LightType.Directional;
            // Three white directional lights, two shining down from either side and one shining up
            // from below, so some face stays lit while the terrain turns.
            device.Lights[0].Diffuse = Color.White;
            device.Lights[0].Direction = new Vector3(1, -1, 1);        // so the object will be highlighted even if the user rotates
            device.Lights[0].Enabled = true;

            device.Lights[1].Type = LightType.Directional;
            device.Lights[1].Diffuse = Color.White;
            device.Lights[1].Direction = new Vector3(-1, -1, 1);        // so the object will be highlighted even if the user rotates
            device.Lights[1].Enabled = true;

            device.Lights[2].Type = LightType.Directional;
            device.Lights[2].Diffuse = Color.White;
            device.Lights[2].Direction = new Vector3(0, 1, -1);        // so the object will be highlighted even if the user rotates
            device.Lights[2].Enabled = true;

            // With Direct3D's row-vector order, the world transform below turns the terrain first,
            // then scales it by my_view_scale and raises it by my_view_height. The eye height is
            // -0.3(1 - (zoom + offset)) + 0.5 zoom at depth -zoom; with zoom 1.8 and offset 0 the
            // eye sits at (0, 1.14, -1.8), looking down toward (0, -0.6, -0.2).
            device.RenderState.Ambient = Color.White;
            // set the view and world transformation
            // rotate and scale the terrain
            device.Transform.World = Matrix.RotationY(my_texture_rotate) * Matrix.Scaling(my_terrain.my_view_scale, my_terrain.my_view_scale, my_terrain.my_view_scale) * Matrix.Translation(0f, my_terrain.my_view_height, 0f);
            // position on screen
            device.Transform.View = Matrix.LookAtLH(new Vector3(0.0f, -0.3f * ((1.0f - (my_texture_zoom + my_zoom_offset))) + 0.5f * my_texture_zoom, -1 * my_texture_zoom),  // view from
            new Vector3(0.0f, -0.6f, -0.2f),           // hoog links
            new Vector3(0.0f, 1.0f, 0.0f));
            // perspective is determined by width/height
            device.Transform.Projection = Matrix.PerspectiveFovLH((float)Math.PI / 4, 1.0f, 0.05f, 3.0f);

            // Clear the z-buffer
            device.Clear(ClearFlags.ZBuffer, Color.FromArgb(0, 0, 0), 1.0f, 0);

            // 3d render
            // render settings
            device.RenderState.AlphaBlendEnable = true;
            // Depth-tested, lit, solid and double-sided. Only the z-buffer was cleared, so the
            // background drawn earlier in draw stays behind the 3D scene.
            device.RenderState.Lighting = true;
            device.RenderState.ZBufferEnable = true;
            device.RenderState.FillMode = FillMode.Solid;
            device.RenderState.CullMode = Cull.None;

            // for the action man figure texture
            device.RenderState.ColorVertex = true;
            // Diffuse and specular colours come from the vertices, ambient and emissive from the
            // material.
            device.RenderState.DiffuseMaterialSource = ColorSource.Color1;
            device.RenderState.SpecularMaterialSource = ColorSource.Color2;
            device.RenderState.AmbientMaterialSource = ColorSource.Material;
            device.RenderState.EmissiveMaterialSource = ColorSource.Material;

            // The terrain mesh is drawn without a texture.
            device.SetTexture(0, null);
            my_terrain_mesh.draw(device);

            // for the flag
            device.SamplerState[0].MinFilter = TextureFilter.Point;
            // Point sampling is set for the flag only and switched off again once it is drawn.
            device.SamplerState[0].MagFilter = TextureFilter.Point;
            device.SamplerState[0].MipFilter = TextureFilter.Point;
            
            // The flag is turned a quarter turn, moved to my_pos, then turned with the terrain, so
            // it stays on the same spot while the preview rotates.
            device.Transform.World = Matrix.RotationY((float)-Math.PI / 2) * Matrix.Translation(my_flag_mesh.my_pos.X, my_flag_mesh.my_pos.Y, my_flag_mesh.my_pos.Z) * Matrix.RotationY(my_texture_rotate);
            my_flag_mesh.draw(device);

            device.SamplerState[0].MinFilter = TextureFilter.None;
            device.SamplerState[0].MagFilter = TextureFilter.None;
            device.SamplerState[0].MipFilter = TextureFilter.None;
            
            // sphere field, create only one time the points
            // route points
            if (multiplayer_route != null)
            {
                device.RenderState.AlphaBlendEnable = true;
                device.RenderState.Lighting = true;
                device.RenderState.ZBufferEnable = true;

                // color of the 3d object, set before the transformations
                device.SetTexture(0, null);
                device.Material = my_sphere_material;

                // A far-away starting position makes the first route point pass the spacing test.
                Vector3 previous_pos = new Vector3(9999999f, 100000000f, 9999999f);
                // compute the route points if not done yet
                if (my_route_points == null)
                    update_route_points();

                foreach (Vector3 r in my_route_points)
                {
                    // Spheres closer than half a radius (2 units) to the last drawn sphere are
                    // skipped, which thins dense log points. The positions already carry the view
                    // scale and height, so only translation and rotation are applied.
                    if (((Vector3.Subtract(r, previous_pos)).Length() >= (SPHERE_RADIUS * 0.5)))
                    {
                        device.Transform.World = Matrix.Translation(r.X, r.Y, r.Z) * Matrix.RotationY(my_texture_rotate);
                        my_sphere.DrawSubset(0);
                        previous_pos = r;
                    }
                }
            }
        
            // The circle overlay stretches the texture's 1024×1024 area over the whole virtual
            // screen, drawn after the 3D scene.
            App.SEngine.SetTexture(my_cirkel_texture);
            App.SEngine.AddToBuffer(new System.Drawing.Rectangle(0, 0, 1024, 1024), new Rectangle(0, 0, VIRT_WIDTH, VIRT_HEIGHT));
            App.SEngine.Render();
		}

        /// <summary>
        /// Load the route file belonging to the selected parcours
        /// </summary>
        protected void load_route()
        {
            // read the route
            DirectoryInfo di = null;
            // Only VR reads a route here; RLV and CL load their data in init_rlv and init_cl.
            switch (MultiPlayCore.instance().get_game_mode())
            {
                case MultiPlayCore.GAME_MODE.VR:
                    // The route file is named by route_md5 under data\pilotrouteMP in the VR
                    // install folder; if get_directory returns null the concatenation leaves a
                    // path relative to the working directory.
                    di = new DirectoryInfo(get_directory() + "data\\pilotrouteMP\\");

                    try
                    {
                        // The flag passed is true for either velodrome terrain, since both display
                        // as "Velodrome".
                        if (my_world.get_value().Equals("Velodrome"))
                            multiplayer_route = Fortius.brarelio.VrRoute.read_route_data(di + MultiPlayCore.instance().cur_server.route_md5, true);
                        else
                            multiplayer_route = Fortius.brarelio.VrRoute.read_route_data(di + MultiPlayCore.instance().cur_server.route_md5, false);
                    }
                    catch (Exception e)
                    {
                        // A failed read leaves no route, so the wind settings and the spheres are
                        // skipped afterwards.
                        multiplayer_route = null;
                        Trace.WriteLine("!!!!----can't load the multiplayer_route: " + e);
                        Trace.Flush();
                    }

                    break;
                case MultiPlayCore.GAME_MODE.RLV:

                    break;
                case MultiPlayCore.GAME_MODE.CL:

                    break;
            }
        }

        /// <summary>
        /// Finds the install folder for the game mode, ending in a backslash. A folder of that name
        /// in the working directory is tried first, then the path stored in the GlobalSettings
        /// registry. An empty value, an exception or CL mode give null.
        /// </summary>
        protected string get_directory()
        { 
            // read out the setup information
            switch (MultiPlayCore.instance().get_game_mode())
            {
                case MultiPlayCore.GAME_MODE.VR:
                    if (Directory.Exists(@"soldetro"))
                        return @"soldetro\";
                    else
                    {
                        try
                        {
                            String path = "";
                            RegSettings RegSet = new RegSettings("GlobalSettings");
                            RegSet.Load("SoldetroPath", ref path);
                            if (path != "")
                                return path + @"\";

                            return null;
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }

                case MultiPlayCore.GAME_MODE.RLV:
                    if (Directory.Exists(@"catalyst"))
                        return @"catalyst\";
                    else
                    {
                        try
                        {
                            String path = "";
                            RegSettings RegSet = new RegSettings("GlobalSettings");
                            RegSet.Load("CatalystPath", ref path);
                            if (path != "")
                                return path + @"\";

                            return null;
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }

                default:
                    return null;
            }
        }

		/// <summary>
		/// Initializes the 3D screen.
		/// </summary>
		protected void init_3d_parcours()
		{
            // load the 3d worlds
            if (!VirtualReality.instance().is_installed())
                return;

            // select the terrain
            VirtualReality.instance().select_terrain_from_level(the_terrain_name);

            // The track terrain gets day_night 0 and every other terrain gets 1.
            if (the_terrain_name.Equals("track"))
                CoreSettings.instance().my_soldetro_day_night = 0;
            else
                CoreSettings.instance().my_soldetro_day_night = 1;

            // get the wind information
            if (multiplayer_route != null)
            {

                // The wind direction in degrees is cast to int, raised above zero in 360 steps and
                // put into one of eight 45° sectors: -90 becomes 270, and 270 / 45 = 6; 359 gives
                // 7, and 360 gives 8 % 8 = 0.
                int my_direction = (int)multiplayer_route.header.windDirection;
                while (my_direction < 0)
                    my_direction += 360;
                CoreSettings.instance().my_soldetro_winddirection = (my_direction / 45) % 8;

                // Wind strength is binned as 0 or less → 0, up to 12 → 1, up to 24 → 2 and above
                // 24 → 3; draw shows these settings as text.
                if (multiplayer_route.header.windStrength <= 0)
                    CoreSettings.instance().my_soldetro_windspeed = 0;
                else if (multiplayer_route.header.windStrength <= 12)
                    CoreSettings.instance().my_soldetro_windspeed = 1;
                else if (multiplayer_route.header.windStrength <= 24)
                    CoreSettings.instance().my_soldetro_windspeed = 2;
                else
                    CoreSettings.instance().my_soldetro_windspeed = 3;
            }
			
		    // load the terrain
		    MenuApp.instance().Cursor = System.Windows.Forms.Cursors.WaitCursor;
		    Device device = MenuApp.GetDevice();
            // The minimap mesh of the selected terrain is loaded under a wait cursor.
            my_terrain_mesh.load(@"fortius\terrains\" + VirtualReality.instance().selected_terrain.minimap_filename, device);
		    MenuApp.instance().Cursor = Cursors.Default;

            // Assigned last; set_flag_pos and update_route_points do nothing until it is set.
            my_terrain = VirtualReality.instance().selected_terrain;
		}

        /// <summary>
        /// Updates the route points.
        /// </summary>
        protected void update_route_points()
        {
            // no terrain selected yet...
            if (multiplayer_route == null || my_terrain_mesh == null || my_terrain == null)
            {
                my_route_points = null;
                return;
            }

			my_route_points = new ArrayList();
			// A scale of 0 leaves an empty list instead of dividing by zero, so no spheres are
			// drawn.
			if (my_terrain.my_scale == 0)
				return;

			MenuApp.instance().Cursor = Cursors.WaitCursor;
            for (int i = 0; i < multiplayer_route.log_items_count; i++)
            {
                // Log positions are in route units: divided by my_scale and shifted by the terrain
                // offsets, they land in mesh coordinates. For example, x 500 at scale 1000 with
                // offset -0.2 gives 0.3.
                Fortius.brarelio.VrRoute.FsImLogItem my_logitem = multiplayer_route.get_log_item(i);
                // translate
                Vector3 new_point = new Vector3(my_logitem.position.x / my_terrain.my_scale + my_terrain.my_x_offset,
				   my_logitem.position.y / my_terrain.my_scale + my_terrain.my_y_offset,
				   my_logitem.position.z / my_terrain.my_scale + my_terrain.my_z_offset);

                // find the height
                IntersectInformation info = new IntersectInformation();
                // The point is lowered by 0.1, then a ray cast straight up looks for the surface
                // above it. On a hit the point moves up by the hit distance onto the mesh; on a
                // miss it returns to its logged height.
                new_point.Y -= 0.1f;
                if (my_terrain_mesh.get_mesh().Intersect(new_point,	new Vector3(0.0f, 1.0f, 0.0f), out info))
                    new_point.Y = new_point.Y + info.Dist;
                else
                    new_point.Y += 0.1f;

                // Applies the same scale and height as the terrain's world transform, so drawVR
                // places each sphere with only translation and rotation.
                new_point *= my_terrain.my_view_scale;
                new_point = new_point + new Vector3(0.0f, my_terrain.my_view_height, 0.0f);
                my_route_points.Add(new_point);
            }
			MenuApp.instance().Cursor = Cursors.Default;
        }

        /// <summary>
        /// Puts the flag where the ride begins: at the first logged point of the server's route,
        /// or at the chosen start point for a free ride, lifted onto the terrain and scaled like
        /// the route points.
        /// </summary>
        protected void set_flag_pos()
        {
            // no terrain yet: drawVR calls this again on the next frame
            if (my_terrain_mesh == null || my_terrain_mesh.get_mesh() == null || my_terrain == null || my_terrain.my_scale == 0)
                return;

            Vector3 flag_point;
            // When get_flag_position finds no spot, the flag keeps its previous position.
            if (my_terrain.get_flag_position(my_terrain_mesh.get_mesh(), multiplayer_route, VirtualReality.instance().startpoint, out flag_point))
                my_flag_mesh.my_pos = flag_point;
        }

        /// <summary>
        /// Loads the server's video by ride name and route_md5 and makes it the selected video. It
        /// then selects the course named in my_ride and starts the preview clip at that course's
        /// start.
        /// </summary>
        protected void init_rlv()
        {
            multiplayer_video = VideoParcours.load_mp(my_world.get_value(), MultiPlayCore.instance().cur_server.route_md5);

            RealLifeVideo.instance().selected_video = multiplayer_video;

            rlv_courses.Clear();

            VideoRoute selected_course = multiplayer_video.get_route(my_ride.get_value());
            int course_index = 0;
            // course_index counts the routes that come before the first one whose name matches
            // my_ride.
            foreach (VideoRoute tmp_route in multiplayer_video.routes)
            {
                if (tmp_route.name.Equals(my_ride.get_value()))
                    break;

                course_index += 1;
            }
            multiplayer_video.select_route(course_index);


            // Course 0 is the whole video: full profile, no highlight, and the clip starts at time
            // 0.
            if (course_index == 0)
            {
                my_heightsmap.set_program(multiplayer_video.catalyst_programma);
                my_heightsmap.set_highlight(0, 0);
                my_rlv_panel.start_video(multiplayer_video.video_path, 0);
            }
            else
            {
                // highlight the selected
                // heightsmap
                if (selected_course is PartRoute)
                {
                    // A part route highlights its begin-to-end distance on the full profile, and
                    // the clip starts at the time for its begin distance.
                    my_heightsmap.set_program(multiplayer_video.catalyst_programma);
                    PartRoute t_p = (PartRoute)selected_course;
                    my_heightsmap.set_highlight((int)t_p.begin, (int)t_p.end);

                    // the time
                    my_rlv_panel.start_video(multiplayer_video.video_path, multiplayer_video.get_time_at_distance((int)t_p.begin));
                }
                else if (selected_course is Fortius.core.rlv.MultiRoute)
                {
                    // A multi route shows its own profile with no highlight, and the clip starts
                    // at the time for its begin distance.
                    my_heightsmap.set_program(selected_course);
                    my_heightsmap.set_highlight(0, 0);

                    // the time
                    my_rlv_panel.start_video(multiplayer_video.video_path, multiplayer_video.get_time_at_distance((int)selected_course.begin));
                }
            }
        }

        protected void init_cl()
        {
            string ride = MultiPlayCore.instance().cur_server.ride_name;
            // "mpgmf" found after the first character marks a multi-route program; null, no match
            // or a match at index 0 count as single. For example, "x.mpgmf" finds it at index 2
            // and is multi. The result is kept in ScreenJoinServer's static flag.
            ScreenJoinServer.cl_is_single = ride == null || ride.LastIndexOf("mpgmf") <= 0;
            if (ScreenJoinServer.cl_is_single)
            {
                multiplayer_m_cl = null;
                multiplayer_s_cl = SingleRoute.load_mp(MultiPlayCore.instance().cur_server.route_md5);
                cl_heightsmap.set_program(multiplayer_s_cl);
            }
            else
            {
                multiplayer_s_cl = null;
                // A multi-route program is not loaded here, so it has no profile to show.
            }
        }

        /// <summary>
        /// Called by my_heightsmap while it draws. It shows "Loading..." when the video file exists
        /// and the not-found text otherwise, then the panel draws the clip over the message.
        /// </summary>
        protected void on_video_draw()
        {
            if (File.Exists(multiplayer_video.video_path))
            {
                my_font.draw_center("Loading...", 800, 220, Color.FromArgb(255, 255, 255));
            }
            else
            {
                my_font.draw_center(Language.get_text("reallifevideo.info.6"), 800, 220, Color.FromArgb(255, 255, 255));
                // The font ends at size 1.0.
                my_font.set_size(0.7);
                my_font.set_size(1.0);
            }

            my_rlv_panel.draw();
        }
		protected override void on_close()
		{
            // Drops the dialog reference before the base class closes the screen.
            if (my_dialog != null)
			{
				my_dialog = null;
			}

			base.on_close();
		}
    }
}
