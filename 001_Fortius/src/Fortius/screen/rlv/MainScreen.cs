/*
 * Main real-life-video screen. It shows the selected video's program, route and length, a height
 * map with the chosen route highlighted, an opponents table, and the current video settings as
 * icon-and-text rows. restart copies the selection from the RealLifeVideo singleton into
 * my_parcours, fills the info box, starts a preview in the RlvPanel and sets up the height map.
 * The start button is re-evaluated on every frame in draw. Other buttons hand over to the
 * selection, opponents, settings and user-options screens, while start begins the run through
 * RealLifeVideo.
 */
using System;
using System.Collections;
using System.Drawing;
using Microsoft.DirectX.Direct3D;
using System.IO;

using ralsavik.gui;

using Fortius.core;
using Fortius.core.common;
using Fortius.core.catalyst;
using Fortius.core.rlv;
using Fortius.core.user;

namespace Fortius.screen.rlv
{
	/// <summary>
	/// Summary description for RLV screen.
	/// </summary>
	public class MainScreen : UIScreen
	{
		protected AimFont my_font = null;
		protected Icons my_icons = new Icons();

		/// <summary>
		/// Static, so it is shared by every MainScreen instance; restart overwrites it on each
		/// visit.
		/// </summary>
		public static VideoParcours my_parcours = null;

		protected HeightsMap my_heightsmap = null;
		protected ContentBox my_parcours_info = null;
		protected PushButton my_opponents_button = null;
		protected PushButton my_start_button = null;
		protected PushButton my_selection_button = null;

		protected Table my_opponents = null;
	
		/// <summary>
		/// The preview panel is built at a fixed position and must have init called, which Init
		/// does, before it can play.
		/// </summary>
		protected RlvPanel my_rlv_panel = new RlvPanel(new Point(862, 294));
	    
		
		/// <summary>
		/// Constructor of mainscreen.
		/// </summary>
		public MainScreen() : base()
		{
		}

		
		
		public override bool Init()
		{
			if (!Init(Language.get_text("reallifevideo.naam"))) return false;

			my_icons.init();
			my_font = new AimFont(MenuApp.instance().ConsoleFont);
			my_font.set_size(0.7);

			my_heightsmap = new HeightsMap(70, 10, true, false);
			add_control(my_heightsmap);
			my_heightsmap.on_draw_video += new HeightsMap.DrawVideo(on_video_draw);

			my_start_button = add_push_button(Language.get_text("reallifevideo.knop.0"));
			my_start_button.on_activate += new Component.ButtonActivate(on_start);
			my_selection_button = add_push_button(Language.get_text("reallifevideo.knop.1"));
			my_selection_button.on_activate += new Component.ButtonActivate(on_selectie);
			my_opponents_button = add_push_button(Language.get_text("reallifevideo.knop.2"));
			my_opponents_button.on_activate += new Component.ButtonActivate(on_opponenten);
			add_push_button(Language.get_text("reallifevideo.knop.3")).on_activate += new Component.ButtonActivate(on_settings);
			add_push_button(Language.get_text("reallifevideo.knop.4")).on_activate += new Component.ButtonActivate(on_useroptions);
			add_push_button(Language.get_text("reallifevideo.knop.5")).on_activate += new Component.ButtonActivate(on_close);

			my_parcours_info = new ContentBox(200, 600);
			add_control(my_parcours_info);

			my_opponents = new Table(70, 800, 780, 400);
			// The first two columns have zero width; the second holds the opponent rank. The
			// visible columns are name, team and duration.
			my_opponents.add_column_width(0);
			my_opponents.add_column_width(0);
			my_opponents.add_column_width(240);
			my_opponents.add_column_width(200);
			my_opponents.add_column_width(200);

			ArrayList al = new ArrayList();
			al.Add("");
			al.Add("");
			al.Add(Language.get_text("reallifevideo.info.3"));
			al.Add(Language.get_text("reallifevideo.info.4"));
			al.Add(Language.get_text("reallifevideo.info.5"));
			my_opponents.add_row(al);
			my_opponents.set_selectable(false);
			add_control(my_opponents);

			my_rlv_panel.init();

			my_is_init = true;
			return true;
		}


		
		public override void restart()
		{
			base.restart();

			// Reads the current selection from the shared player each time the screen is shown, so
			// picks made on the selection screen appear here; none when no video is installed.
			my_parcours = RealLifeVideo.instance().videos.Count > 0 ? RealLifeVideo.instance().selected_video : null;

			if (my_parcours != null)
			{
				my_parcours_info.clear_text();
				my_parcours_info.add_text(Language.get_text("reallifevideo.info.0"), my_parcours.catalyst_programma.name);
				// A scaling of 0 shows the route name alone; otherwise the percentage is appended,
				// as in "Route 80%".
				if (my_parcours.selected_route.scaling == 0)
				{
					my_parcours_info.add_text(Language.get_text("reallifevideo.info.1"), my_parcours.selected_route.name);
				}
				else
				{
					my_parcours_info.add_text(Language.get_text("reallifevideo.info.1"), my_parcours.selected_route.name + " " + my_parcours.selected_route.scaling + "%");
				}
			
				// total_length is treated as meters when the program length type is DISTANCE, and
				// as a time otherwise. selected_video here is the same object as my_parcours.
				int total = my_parcours.selected_route.total_length;
				if (RealLifeVideo.instance().selected_video.catalyst_programma.length_type == TrainRoute.LengthType.DISTANCE)
				{
					if (CoreSettings.instance().my_system_options.my_is_in_miles)
					{
						my_parcours_info.add_text(Language.get_text("reallifevideo.info.2"), StringFormatter.format_mi_from_meters(total) + "mi");
					}
					else
					{
						my_parcours_info.add_text(Language.get_text("reallifevideo.info.2"), StringFormatter.format_km_from_meters(total) + "km");
					}
				}
				else
				{
					my_parcours_info.add_text(Language.get_text("reallifevideo.info.5"), StringFormatter.format_time(total, true));
				}
				my_parcours_info.center_on_x(470);
				
				start_video();

				// For a PartRoute the whole program is drawn with begin..end highlighted. A
				// MultiRoute is drawn by itself with no highlight. Other route types keep whatever
				// program the height map already had.
				if (my_parcours.selected_route is PartRoute)
				{
					my_heightsmap.set_program(my_parcours.catalyst_programma);

					PartRoute route = (PartRoute)my_parcours.selected_route;
					my_heightsmap.set_highlight((int)(route).begin, (int)route.end);
				}
				else if (my_parcours.selected_route is Fortius.core.rlv.MultiRoute)
				{
					my_heightsmap.set_program(my_parcours.selected_route);
					my_heightsmap.set_highlight(0, 0);
				}
			
				check_opponents_button();
				update_opponents();
			}
			else
			{
				// With no video selected, an empty single route keeps the height map drawable and
				// the info lines stay blank; there are no opponents to choose.
				my_opponents_button.enable(false);
				my_heightsmap.set_program(new SingleRoute(TrainRoute.Type.NORMAL, TrainRoute.LengthType.DISTANCE));

				my_parcours_info.clear_text();
				my_parcours_info.add_text(Language.get_text("reallifevideo.info.0"), "");
				my_parcours_info.add_text(Language.get_text("reallifevideo.info.1"), "");
				my_parcours_info.add_text(Language.get_text("reallifevideo.info.2"), "");
				my_parcours_info.center_on_x(470);
			}

			// Focus goes to start when it can be used, otherwise to the selection button.
			if (my_start_button.is_selectable())
			{
				select(my_start_button);
			}
			else
			{
				select(my_selection_button); 
			}
		}

		protected void start_video()
		{
			// The preview starts at the video time that matches the route's starting distance.
			my_rlv_panel.start_video(my_parcours.video_path, my_parcours.get_time_at_distance((int)my_parcours.selected_route.begin));
		}

		
		
		protected void check_opponents_button()
		{
			// Opponents cannot be chosen when the video has none or when the program is
			// time-based.
			if ((my_parcours.opponents.Count == 0) || (my_parcours.catalyst_programma.length_type == TrainRoute.LengthType.TIME))
			{
				my_opponents_button.enable(false);
			}
			else
			{
				my_opponents_button.enable(true);
			}
		}

		protected void update_opponents()
		{
			// The first row is the current user, with no rank and no duration. Opponent rows are
			// numbered from 1, and each duration comes from the percentage at the same list index.
			my_opponents.clear();

			ArrayList al = new ArrayList();

			al.Add("");
			al.Add("");
			al.Add(UserManager.instance().current_user.name);
			al.Add(UserManager.instance().current_user.team_name);
			al.Add("");
			my_opponents.add_row(al);

			int i = 0;
			foreach (Opponent opponent in RealLifeVideo.instance().selected_opponents)
			{
				al = new ArrayList();
				al.Add("");
				al.Add((i + 1).ToString());
				al.Add(opponent.user.name);
				al.Add(opponent.user.team_name);
				al.Add(opponent.get_duration_string(RealLifeVideo.instance().get_opponent_percentage(i)));
				my_opponents.add_row(al);

				i++;
			}
		}

		/// <summary>
		/// Walks the string and measures the text since the last break. When the width exceeds
		/// text_width, a newline is inserted one character back. The next segment then starts at
		/// the character moved just after the break, and the loop skips past it.
		/// </summary>
		public string split_string(string to_split, int text_width)
		{
		
			string res = to_split;
			int strt = 0;
			for (int i = 0; i < res.Length; i++)
			{
				if (my_font.get_text_extend(res.Substring(strt, i - strt)).Width > text_width)
				{
					res = res.Insert((i-1), "\n");
					strt = i;
					i++;
				}
			}
		
			return res;
		}
	
		protected void on_video_draw()
		{
			// Runs from the height map's draw callback. It shows "Loading..." when the video file
			// exists and a message otherwise, then draws the panel on top.
			if (my_parcours != null && File.Exists(RealLifeVideo.instance().selected_video.video_path))
			{
				my_font.set_size(1);
				my_font.draw_center("Loading...", 1163, 304, Color.FromArgb(255, 255, 255));
				// The font size is restored to 0.7, which the settings text in draw relies on.
				my_font.set_size(0.7);
			}
			else
			{
				my_font.set_size(1);
				my_font.draw_center(Language.get_text("reallifevideo.info.6"), 1176, 294, Color.FromArgb(255, 255, 255));
				my_font.set_size(0.7);
			}
		
			my_rlv_panel.draw();
		}

		protected void on_start()
		{
			// After the run is started, the selected opponents are cleared, so the table falls
			// back to the current user alone, and the preview restarts.
			RealLifeVideo.instance().start_it();
			check_opponents_button();
			RealLifeVideo.instance().clear_selected_opponents();
			update_opponents();
			start_video();
		}
		
		/// <summary>
		/// Returning the current parcours as the selected video lets the selection screen start
		/// from it. With no video installed there is nothing to select.
		/// </summary>
		protected void on_selectie()
		{
			if (RealLifeVideo.instance().videos.Count == 0)
				return;
			if (my_parcours != null)
				RealLifeVideo.instance().selected_video = my_parcours;
			else RealLifeVideo.instance().set_selected_video(0);
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_video_select_screen);
		}
		
		protected void on_opponenten()
		{
			// ScreenOpponents is configured through static fields, which must be set before
			// switching to it.
			ScreenOpponents.my_program_name = RealLifeVideo.instance().selected_video.catalyst_programma.name;
			ScreenOpponents.my_opponents_all = RealLifeVideo.instance().selected_video.opponents;
			ScreenOpponents.my_application = RealLifeVideo.instance();
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_opponents_screen);
		}
		
		protected void on_settings()
		{
			// Cleared so the shared settings screen opens for video rather than catalyst.
			catalyst.ScreenCatnVidSettings.my_is_catalyst = false;
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_catnvid_settings);
		}
		
		protected void on_useroptions()
		{
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_user_options);
		}

		/// <summary>
		/// drawing method.
		/// </summary>
		/// <param name="device">The direct3d device to draw to.</param>
		public override void draw(Device device)		
		{
			// Start is enabled only when a brake or sensor set is connected, a video is selected
			// and its file exists.
			if (MenuApp.instance().get_fortius_device().brake_is_connected() ||  MenuApp.instance().get_fortius_device().sensorset_is_connected())
			{
				if (my_parcours != null && File.Exists(RealLifeVideo.instance().selected_video.video_path))
				{
					my_start_button.enable(true);
				}
				else
				{
					my_start_button.enable(false);
				}
			}
			else
			{
				my_start_button.enable(false);
			}

			draw_background();

			// Six settings rows, 80 apart: icons from y 580 and text from y 610. Each text key is
			// the settings value appended to a fixed prefix, and the countdown is shown as a
			// number with " sec".
			int yd = 80;
			my_icons.draw(4, 850, 580 + 00, 0.35);
			my_icons.draw(11, 850, 580 + yd, 0.35);
			my_icons.draw(10, 850, 580 + 2*yd, 0.35);
			my_icons.draw(1, 850, 580 + 3*yd, 0.35);
			my_icons.draw(8, 850, 580 + 4*yd, 0.35);
			my_icons.draw(2, 850, 580 + 5*yd, 0.35);
			my_font.draw(Language.get_text("catalystenvideoinstellingen.knop.0.select." + CoreSettings.instance().my_catalyst_video), 930, 610 + 0*yd, Color.FromArgb(255, 255, 255));
			my_font.draw(Language.get_text("catalystenvideoinstellingen.knop.2.select." + CoreSettings.instance().my_catalyst_traininginfo), 930, 610 + yd, Color.FromArgb(255, 255, 255));
			my_font.draw(Language.get_text("catalystenvideoinstellingen.knop.3.select." + CoreSettings.instance().my_catalyst_screen), 930, 610 + 2*yd, Color.FromArgb(255, 255, 255));
			my_font.draw(Language.get_text("catalystenvideoinstellingen.knop.4.select." + CoreSettings.instance().my_catalyst_sound), 930, 610 + 3*yd, Color.FromArgb(255, 255, 255));
			my_font.draw(CoreSettings.instance().my_catalyst_countdown.ToString()+" sec", 930, 610 + 4*yd, Color.FromArgb(255, 255, 255));
			my_font.draw(Language.get_text("catalystenvideoinstellingen.knop.6.select." + CoreSettings.instance().my_catalyst_heartbeat), 930, 610 + 5*yd, Color.FromArgb(255, 255, 255));

			draw_controls(device);
			// Icons 0 to 5 are drawn after the controls, 44 apart, so they are not covered by
			// them.
			for (int i = 0; i < 6; i++)
			{
				my_icons.draw(i, 100, 868 + i * 44);
			}
		}

		protected override void on_close()
		{
			// Picked opponents are dropped when the screen closes.
			RealLifeVideo.instance().clear_selected_opponents();
			base.on_close();
		}

	}
}
