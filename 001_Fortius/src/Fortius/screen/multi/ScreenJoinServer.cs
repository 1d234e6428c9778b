/*
 * Lists multiplayer servers for the active game mode and lets the rider open one or join by typed
 * IP address. restart picks the application row that matches MultiPlayCore's game mode, rebuilds
 * the list of locally known terrains and calls update_servers. update_servers runs discovery under
 * a spin lock and rebuilds the table through refresh_servers_table. draw repeats that every
 * interval and paints lock and brake icons over the visible rows. Selection handlers copy the
 * chosen ServerStruct into MultiPlayCore.cur_server, which on_moreinfo uses to open the server
 * screen, while the IP dialog works from MultiPlayCore.direct_server, checks brakes and free
 * places, and starts the VR, RLV or CL session itself.
 */
namespace Fortius.screen.multi
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Threading;
	using ralsavik.gui;

	/// <summary>
	/// Most multiplayer state lives in the MultiPlayCore singleton (cur_server, remote_servers,
	/// game mode, direct settings); this screen keeps table rows, marks and timing around it.
	/// </summary>
	public class ScreenJoinServer : UIScreen
	{
		/// <summary>
		/// Row i is built from remote_servers[i] in refresh_servers_table, and draw and
		/// on_server_change rely on that one-to-one order.
		/// </summary>
		protected Table my_servers_table;
		/// <summary>
		/// Its rows are the game modes allowed by current_app_combine, in the order setup_app_table
		/// adds them.
		/// </summary>
		protected Table my_apps_table;
		protected PushButton my_moreinfo_button;
		protected PushButton my_refresh_button;
		protected PushButton my_joinip_button;
		protected EditButton my_ip_input;
		protected EditButton my_port_input;
		protected EditButton my_pwd_input;
		/// <summary>
		/// draw picks icons from it by index, with a separate index for the highlighted selected
		/// row.
		/// </summary>
		protected Icons lock_icon = new Icons();
		/// <summary>
		/// One int per server row, filled in step with the table: bit 1 means the world or route is
		/// not known locally, bit 2 means the server is full, so 3 is both.
		/// </summary>
		protected ArrayList marked_rows = new ArrayList();
		/// <summary>
		/// Row of the current server, kept in step with MultiPlayCore.cur_server by
		/// on_server_change and refresh_servers_table and reset to 0 on application change and
		/// close.
		/// </summary>
		public int selected_row = 0;
		/// <summary>
		/// Set by init_rlv for a join by IP and written to the registry before the RLV session
		/// starts.
		/// </summary>
		protected Fortius.core.rlv.VideoParcours multiplayer_video = null;
		/// <summary>
		/// Loaded by init_cl for a single-route program; stays null for a multi-route one, and
		/// on_ip_dialog_ok then skips the registry write.
		/// </summary>
		protected Fortius.core.catalyst.SingleRoute multiplayer_s_cl = null;
		protected Fortius.core.catalyst.MultiRoute multiplayer_m_cl = null;
		protected ArrayList rlv_courses = new ArrayList();
		/// <summary>
		/// Names the local install knows for the current mode: terrain file names for VR, route
		/// names for RLV, three program texts for CL; refresh_servers_table marks rows whose world
		/// or route is absent.
		/// </summary>
		protected ArrayList my_terrains;
		/// <summary>
		/// Tick counts in milliseconds kept as float; time_begin minus time_update goes to
		/// update_client as seconds, and time_discover is when draw last triggered an update.
		/// </summary>
		protected float time_begin = 0;
		protected float time_update = 0;
		protected float time_discover = 0;
		/// <summary>
		/// 0 when free, 1 while update_servers runs; only changed with Interlocked.Exchange.
		/// </summary>
		protected int update_lock = 0;
		/// <summary>
		/// Milliseconds between automatic updates from draw; restart sets it to 1000.
		/// </summary>
		protected int interval = 10 * 1000;
		/// <summary>
		/// Set once the empty-list error has been dismissed, so refresh_servers_table does not
		/// reopen it each update; cleared on application change and close.
		/// </summary>
		public bool has_known = false;
		/// <summary>
		/// True when the CL program on offer is a single route, false for a multi-route one.
		/// </summary>
		public static bool cl_is_single = false;
		/// <summary>
		/// Scratch values for formatting ride time as hh:mm:ss; inside refresh_servers_table the
		/// loop variable ss hides the string field ss, so there the field is reached only as
		/// this.ss.
		/// </summary>
		protected int h;
		protected int m;
		protected int s;
		protected string sh;
		protected string sm;
		protected string ss;

		public ScreenJoinServer()
		{
		}

		/// <summary>
		/// Builds the controls once; if the titled base Init fails nothing is created, and
		/// my_is_init marks success.
		/// </summary>
		public override bool Init()
		{
			if (!Init(Language.get_text("joinserver.naam")))
			{
				return false;
			}

			// Create the server list table and add it
			my_servers_table = new Table(20, 100, 1580, 600);
			// The eight widths add up to 1290 of the 1580 table width.
			my_servers_table.set_head_font_size(0.7);
			my_servers_table.set_text_font_size(0.5);
			my_servers_table.add_column_width(240);
			my_servers_table.add_column_width(190);
			my_servers_table.add_column_width(190);
			my_servers_table.add_column_width(90);
			my_servers_table.add_column_width(100);
			my_servers_table.add_column_width(140);
			my_servers_table.add_column_width(160);
			my_servers_table.add_column_width(180);
            // The first row holds the column titles in white; on_app_change later swaps them per
            // game mode with set_title.
            ArrayList titles = new ArrayList();
			titles.Add(Language.get_text("joinserver.knop.5.select.0"));
			titles.Add(Language.get_text("joinserver.knop.5.select.1"));
			titles.Add(Language.get_text("joinserver.knop.5.select.2"));
			titles.Add(Language.get_text("joinserver.knop.5.select.3"));
			titles.Add(Language.get_text("joinserver.knop.5.select.4"));
			titles.Add(Language.get_text("joinserver.knop.5.select.5"));
			titles.Add(Language.get_text("joinserver.knop.5.select.6"));
			titles.Add(Language.get_text("joinserver.knop.5.select.7"));
			ArrayList highlights = new ArrayList();
			int i;
			for (i = 0; i < titles.Count; i++)
			{
				highlights.Add('w');
			}
			my_servers_table.add_row(titles, highlights);
			my_servers_table.enableSort(true);
			my_servers_table.enableEllipsis(true);
			// Sorting only reports the column to MultiPlayCore; both select and highlight events
			// go to on_server_change, and activating a row acts like the more-info button.
			my_servers_table.on_sort += new Table.OnSort(this.on_server_sort);
			my_servers_table.on_select_change += new Table.SelectChange(this.on_server_change);
			my_servers_table.on_select_highlight += new Table.SelectChange(this.on_server_change);
			my_servers_table.on_activate += new Component.ButtonActivate(this.on_moreinfo);
			add_control(my_servers_table);

			// Create the app list table and add it
			my_apps_table = new Table(20, 740, 400, 250);
			my_apps_table.add_column_width(300);
            // The first row is the heading; setup_app_table then appends one row per allowed mode.
            ArrayList singleRow = new ArrayList();
			singleRow.Add(Language.get_text("joinserver.knop.4"));
			my_apps_table.add_row(singleRow);
			this.setup_app_table();
			my_apps_table.on_select_change += new Table.SelectChange(this.on_app_change);
			add_control(my_apps_table);

			// Create the more info button
			my_moreinfo_button = add_push_button(Language.get_text("joinserver.knop.0"));
			my_moreinfo_button.on_activate += new Component.ButtonActivate(this.on_moreinfo);

			// Create the refresh button
			my_refresh_button = add_push_button(Language.get_text("joinserver.knop.1"));
			my_refresh_button.on_activate += new Component.ButtonActivate(this.on_refresh);

			// Create the joinip button
			my_joinip_button = add_push_button(Language.get_text("joinserver.knop.2"));
			my_joinip_button.on_activate += new Component.ButtonActivate(this.on_join_byip);

			// Create the close button
			PushButton closeButton = add_push_button(Language.get_text("joinserver.knop.6"));
			closeButton.on_activate += new Component.ButtonActivate(this.on_close);

			my_is_init = true;
			return true;
		}

		/// <summary>
		/// Runs each time the screen is shown: resets direct mode and the detail flag, clears the
		/// table, reselects the application row for the current game mode, rebuilds my_terrains and
		/// reloads the server list.
		/// </summary>
		public override void restart()
		{
			base.restart ();

			// Unindent then Indent frames this screen's trace output at one level.
			System.Diagnostics.Trace.Unindent();

			System.Diagnostics.Trace.WriteLine("ScreenJoinServer:");

			System.Diagnostics.Trace.Indent();

			// Do some initialization
            if (MultiPlayCore.instance().is_web() == true)
				interval = 1000;
            else
                interval = 1000;
            MultiPlayCore.instance().set_direct(false);
			my_servers_table.clear();

			MultiPlayCore.show_server_detail = false;

			// Set the selected game type in the list
			switch (MultiPlayCore.instance().current_app_combine)
			{
				case MultiPlayCore.APP_COMBINE.VRC:
					my_apps_table.set_selection((int)MultiPlayCore.instance().get_game_mode());
					this.on_app_change((int)MultiPlayCore.instance().get_game_mode());
					break;
				case MultiPlayCore.APP_COMBINE.VR:
					my_apps_table.set_selection((int)MultiPlayCore.instance().get_game_mode());
					this.on_app_change((int)MultiPlayCore.instance().get_game_mode());
					break;
				case MultiPlayCore.APP_COMBINE.RC:
					my_apps_table.set_selection((int)MultiPlayCore.instance().get_game_mode()-1);
					this.on_app_change((int)MultiPlayCore.instance().get_game_mode()-1);
					break;
				case MultiPlayCore.APP_COMBINE.VC:
					if (MultiPlayCore.instance().get_game_mode() == MultiPlayCore.GAME_MODE.CL)
					{
						my_apps_table.set_selection((int)MultiPlayCore.instance().get_game_mode()-1);
						this.on_app_change((int)MultiPlayCore.instance().get_game_mode()-1);
					}
					else
					{
						my_apps_table.set_selection((int)MultiPlayCore.instance().get_game_mode());
						this.on_app_change((int)MultiPlayCore.instance().get_game_mode());
					}
					break;
				case MultiPlayCore.APP_COMBINE.V:
					my_apps_table.set_selection((int)MultiPlayCore.instance().get_game_mode());
					this.on_app_change((int)MultiPlayCore.instance().get_game_mode());
					break;
				case MultiPlayCore.APP_COMBINE.R:
					my_apps_table.set_selection((int)MultiPlayCore.instance().get_game_mode()-1);
					this.on_app_change((int)MultiPlayCore.instance().get_game_mode()-1);
					break;
				case MultiPlayCore.APP_COMBINE.C:
					my_apps_table.set_selection((int)MultiPlayCore.instance().get_game_mode()-2);
					this.on_app_change((int)MultiPlayCore.instance().get_game_mode()-2);
					break;
			}

			// Get the current list of known terrains
			my_terrains = new ArrayList();
			switch (MultiPlayCore.instance().get_game_mode())
			{
				case MultiPlayCore.GAME_MODE.VR:
					foreach (Fortius.core.vr.Terrain terrain in Fortius.core.vr.VirtualReality.instance().terrains)
					{
						my_terrains.Add(terrain.filename);
					}
					break;
				case MultiPlayCore.GAME_MODE.RLV:
					foreach (Fortius.core.rlv.VideoParcours video in Fortius.core.rlv.RealLifeVideo.instance().videos)
					{
						my_terrains.Add(((Fortius.core.common.Route)video.catalyst_programma).name);
					}
					break;
				case MultiPlayCore.GAME_MODE.CL:
					int j;
					for (j = 0; j < 3; j++)
					{
						my_terrains.Add(Language.get_text("trainingsprogramma.info."+(j+1)));
					}
					break;
			}

			// Load the known servers
			my_servers_table.set_selection_mp(selected_row);
			this.update_servers();
		}

		/// <summary>
		/// Appends one row per allowed mode using text key joinserver.knop.4.select.N; RC adds keys
		/// 1 and 2, matching the +1 in on_app_change, and VC adds 0 and 2. A new ArrayList follows
		/// each add_row so rows never share one list.
		/// </summary>
		protected void setup_app_table()
		{
            ArrayList empty = new ArrayList();
			switch (MultiPlayCore.instance().current_app_combine)
			{
				case MultiPlayCore.APP_COMBINE.VRC:
					for (int i = 0; i < 3; i++)
					{
						empty.Add(Language.get_text("joinserver.knop.4.select."+i));
						this.my_apps_table.add_row(empty);
						empty = new ArrayList();
					}
					break;
				case MultiPlayCore.APP_COMBINE.VR:
					for (int i = 0; i < 2; i++)
					{
						empty.Add(Language.get_text("joinserver.knop.4.select."+i));
						this.my_apps_table.add_row(empty);
						empty = new ArrayList();
					}
					break;
				case MultiPlayCore.APP_COMBINE.RC:
					for (int i = 1; i < 3; i++)
					{
						empty.Add(Language.get_text("joinserver.knop.4.select."+i));
						this.my_apps_table.add_row(empty);
						empty = new ArrayList();
					}
					break;
				case MultiPlayCore.APP_COMBINE.VC:
					empty.Add(Language.get_text("joinserver.knop.4.select."+0));
					this.my_apps_table.add_row(empty);
					empty = new ArrayList();
					empty.Add(Language.get_text("joinserver.knop.4.select."+2));
					this.my_apps_table.add_row(empty);
					empty = new ArrayList();
					break;
				case MultiPlayCore.APP_COMBINE.V:
					empty.Add(Language.get_text("joinserver.knop.4.select."+0));
					this.my_apps_table.add_row(empty);
					empty = new ArrayList();
					break;
				case MultiPlayCore.APP_COMBINE.R:
					empty.Add(Language.get_text("joinserver.knop.4.select."+1));
					this.my_apps_table.add_row(empty);
					empty = new ArrayList();
					break;
				case MultiPlayCore.APP_COMBINE.C:
					empty.Add(Language.get_text("joinserver.knop.4.select."+2));
					this.my_apps_table.add_row(empty);
					empty = new ArrayList();
					break;
			}
		}

		/// <summary>
		/// Spins in 10 ms sleeps until it can swap update_lock from 0 to 1, so only one caller runs
		/// discovery and rebuilds the table at a time; the finally block frees the lock even when
		/// an update throws.
		/// </summary>
		protected void update_servers()
		{
			while (Interlocked.Exchange(ref this.update_lock, 1) != 0)
			{
				Thread.Sleep(10);
			}
			try
			{
				// Update the server list
				// Set the timer so two updates won't be executed at the same time
				MultiPlayCore.instance().Discover();
				// The delta is in seconds: with the last update at 5000 ms and now 6200 ms,
				// update_client gets 1.2.
				time_begin = (float)System.Environment.TickCount;
				MultiPlayCore.instance().update_client((time_begin-time_update) / 1000);
				MultiPlayCore.instance().update_remote_servers();

				// Stamped after update_remote_servers, so the next delta measures from the end of
				// this update.
				time_update = (float)System.Environment.TickCount;
				this.refresh_servers_table();
			}
			finally
			{
				Interlocked.Exchange(ref this.update_lock, 0);
			}
		}

		/// <summary>
		/// Each frame triggers an update once interval has passed, paints row icons over the
		/// visible part of the table and drops a small dialog once servers exist.
		/// </summary>
		public override void draw(Microsoft.DirectX.Direct3D.Device device)
		{
			base.draw(device);

			// time_discover is set after the update, so the next one waits a full interval from
			// its end.
			if (System.Environment.TickCount-time_discover > interval)
			{
				this.update_servers();
				time_discover = (float)System.Environment.TickCount;
			}

			//Color the table
			if (my_servers_table.get_size() > 0)
			{
				// j is the visible row slot starting at 1 below the header; icons sit at y = 120 +
				// 26·j, so slot 3 draws at 198, and i runs from the top visible element over at
				// most get_max_rows rows.
				int j = 1;
				for (int i = my_servers_table.get_top_element(); i < Math.Min(my_servers_table.get_size(), my_servers_table.get_top_element()+my_servers_table.get_max_rows()); i++)
				{
					int x = 1385;
					if (!MultiPlayCore.instance().remote_servers[i].Equals(null))
					{
						// server_type picks between two lock icon pairs; in each pair the second
						// index is used when the table is highlighted on this row.
						if (((MultiPlayCore.ServerStruct)MultiPlayCore.instance().remote_servers[i]).server_type)
						{
							if (my_servers_table.get_state() == Component.State.HIGHLIGHT && my_servers_table.get_selection() == i)
								this.lock_icon.draw_lock((int)3, x, 120+(j*26));
							else
								this.lock_icon.draw_lock((int)1, x, 120+(j*26));
						}
						else
						{
							if (my_servers_table.get_state() == Component.State.HIGHLIGHT && my_servers_table.get_selection() == i)
								this.lock_icon.draw_lock((int)2, x, 120+(j*26));
							else
								this.lock_icon.draw_lock((int)0, x, 120+(j*26));
						}

						// Brake column: a server with both brakes gets one pair; eddy-only and
						// motor-only servers get their pair only when the matching brake is
						// connected here, otherwise one fixed icon with no highlight variant.
						x = 1190;
						if (((MultiPlayCore.ServerStruct)MultiPlayCore.instance().remote_servers[i]).eddy_brake && ((MultiPlayCore.ServerStruct)MultiPlayCore.instance().remote_servers[i]).motor_brake)
						{
							if (my_servers_table.get_state() == Component.State.HIGHLIGHT && my_servers_table.get_selection() == i)
								this.lock_icon.draw_lock((int)9, x, 120+(j*26));
							else
								this.lock_icon.draw_lock((int)6, x, 120+(j*26));
						}
						else if (((MultiPlayCore.ServerStruct)MultiPlayCore.instance().remote_servers[i]).eddy_brake)
						{
							if (MenuApp.instance().get_fortius_device().electrobrake_is_connected() == true)
							{
								if (my_servers_table.get_state() == Component.State.HIGHLIGHT && my_servers_table.get_selection() == i)
									this.lock_icon.draw_lock((int)7, x, 120+(j*26));
								else
									this.lock_icon.draw_lock((int)4, x, 120+(j*26));
							}
							else
							{
								this.lock_icon.draw_lock((int)10, x, 120+(j*26));
							}
						}
						else
						{
							if (MenuApp.instance().get_fortius_device().motorbrake_is_connected() == true)
							{
								if (my_servers_table.get_state() == Component.State.HIGHLIGHT && my_servers_table.get_selection() == i)
									this.lock_icon.draw_lock((int)8, x, 120+(j*26));
								else
									this.lock_icon.draw_lock((int)5, x, 120+(j*26));
							}
							else
							{
								this.lock_icon.draw_lock((int)11, x, 120+(j*26));
							}
						}

						j++;

						// Wraps the slot back to 1 after the last visible row.
						if (j > my_servers_table.get_max_rows())
							j = 1;
					}
					else
					{
						System.Diagnostics.Trace.WriteLine("Error is at my_servers["+i+"].");
					}
				}
			}

			// Drops a dialog with fewer than three controls and under 310 high once the list has
			// servers and re-enables the list and buttons; the warning dialog (320 high) and IP
			// dialog (450 high) fail the height test and stay.
			if (my_servers_table.get_size() > 0 && this.my_dialog != null && this.my_dialog.my_controllist.Count < 3 && (float)this.my_dialog.get_height() < 310)
			{
				my_dialog = null;
				my_moreinfo_button.enable(true);
				my_apps_table.enable(true);
				my_servers_table.enable(true);
			}
		}

		protected void on_refresh()
		{
			this.update_servers();
		}

		/// <summary>
		/// Rebuilds every row and marked_rows from MultiPlayCore.remote_servers in the same order,
		/// eight cells per server with a colour code each, 'r' flagging a problem. It also restores
		/// the selection to cur_server, or adopts the first server when none is set.
		/// </summary>
		protected void refresh_servers_table()
		{
			my_servers_table.clear();

			this.marked_rows.Clear();
			if (MultiPlayCore.instance().remote_servers.Count > 0)
			{
				ArrayList tmp;
				ArrayList colors;
				int i = 0;
				foreach (MultiPlayCore.ServerStruct ss in MultiPlayCore.instance().remote_servers)
				{
					int mark = 0;
					tmp = new ArrayList();
					colors = new ArrayList();
					tmp.Add(ss.server_name);
					colors.Add('w');
					string tmpgn = "";
					switch (MultiPlayCore.instance().get_game_mode())
					{
						case MultiPlayCore.GAME_MODE.VR:
							try
							{
								// Remove(dot, 4) cuts the dot and the three characters after it,
								// so name.ext becomes name; without a dot LastIndexOf gives -1,
								// Remove throws and the raw name is kept.
								tmpgn = ss.world_name.Remove(ss.world_name.LastIndexOf('.'), 4);
							}
							catch
							{
								tmpgn = ss.world_name;
							}

							// Known base names map to display names; any other world leaves the
							// cell empty, while the raw base name still drives the known-terrain
							// check.
							string gn = "";
							if (tmpgn.Equals("atlantis"))
								gn = "Atlantis";
							else if (tmpgn.Equals("callisto"))
								gn = "Callisto";
							else if (tmpgn.Equals("olympus"))
								gn = "Olympus";
							else if (tmpgn.Equals("mountainbike"))
								gn = "Extreme MTB";
							else if (tmpgn.Equals("track"))
								gn = "Velodrome";
							else if (tmpgn.Equals("trackduister"))
								gn = "Velodrome";
							else if (tmpgn.Equals("minimtb"))
								gn = "Mini MTB";
                            else if (tmpgn.Equals("demomtb"))
                                gn = "Demo MTB";

							tmp.Add(gn);

							// A world not in my_terrains turns the cell red and sets bit 1 of
							// mark, except that track and trackduister accept each other when the
							// other is found past index 0.
							if (this.my_terrains.IndexOf(tmpgn) < 0)
							{
								if (tmpgn.Equals("track") && this.my_terrains.IndexOf("trackduister") > 0)
								{
									colors.Add('w');
								}
								else if (tmpgn.Equals("trackduister") && this.my_terrains.IndexOf("track") > 0)
								{
									colors.Add('w');
								}
								else
								{
									colors.Add('r');
									mark = 1;
								}
							}
							else
								colors.Add('w');

							try
							{
								tmp.Add(ss.ride_name.Remove(ss.ride_name.LastIndexOf('.'), 4));
							}
                            catch (Exception exc)
							{
								tmp.Add(ss.ride_name);
                                System.Diagnostics.Trace.WriteLine("To remove the extension of the route file name ERROR: " + exc);
                                System.Diagnostics.Trace.Flush();
							}
							colors.Add('w');
							break;
						case MultiPlayCore.GAME_MODE.RLV:
							try
							{
								// RLV compares the stripped ride name with the route names of
								// local videos; the course name fills the third cell.
								tmpgn = ss.ride_name.Remove(ss.ride_name.LastIndexOf('.'), 4);
							}
							catch
							{
								tmpgn = ss.ride_name;
							}
							tmp.Add(tmpgn);

							if (this.my_terrains.IndexOf(tmpgn) < 0)
							{
								if (tmpgn.Equals("track") && this.my_terrains.IndexOf("trackduister") > 0)
								{
									colors.Add('w');
								}
								else if (tmpgn.Equals("trackduister") && this.my_terrains.IndexOf("track") > 0)
								{
									colors.Add('w');
								}
								else
								{
									colors.Add('r');
									mark = 1;
								}
							}
							else
								colors.Add('w');

							tmp.Add(ss.course_name);
							colors.Add('w');
							break;
						case MultiPlayCore.GAME_MODE.CL:
							// catalyst_type 0 to 2 indexes the three program texts in my_terrains;
							// larger values show a blank.
							if (ss.catalyst_type > 2)
								tmpgn = " ";
							else
								tmpgn = (string)this.my_terrains[(int)ss.catalyst_type];
							tmp.Add(tmpgn);
							colors.Add('w');

							try
							{
								// Substring to the last dot drops an extension of any length; with
								// no dot it throws, and the catch keeps the full name and treats
								// the program as single.
								tmp.Add(ss.ride_name.Substring(0, ss.ride_name.LastIndexOf('.')));
								// A ride name containing "mpgmf" past index 0 marks a multi-route
								// program. The last row listed wins; init_cl here and on the server
								// screen set this static flag again from the server joined.
								if (ss.ride_name.LastIndexOf("mpgmf") > 0)
									cl_is_single = false;
								else
									cl_is_single = true;
							}
							catch
							{
								tmp.Add(ss.ride_name);
								cl_is_single = true;
							}
							colors.Add('w');
							break;
					}

					tmp.Add(ss.ride_length);
					colors.Add('w');

					// ride_time is in seconds: 3725 gives h 1, m 2, s 5 and the cell 01:02:05;
					// hours past 99 print all their digits.
					this.h = (System.Convert.ToInt32((float)(ss.ride_time)) / 3600);
					this.m = (System.Convert.ToInt32((float)(ss.ride_time)) % 3600) / 60;
					this.s = (System.Convert.ToInt32((float)(ss.ride_time)) % 3600) % 60;

					if (h < 10)
						this.sh = ("0" + h);
					else
						this.sh = ("" + h);

					if (m < 10)
						this.sm = ("0" + m);
					else
						this.sm = ("" + m);

					if (s < 10)
						this.ss = ("0" + s);
					else
						this.ss = ("" + s);

					tmp.Add("" + this.sh + ":" + this.sm + ":" + this.ss);
					colors.Add('w');

					tmp.Add(ss.current_riders + "/" + ss.max_riders);
					// A full server turns the riders cell red and adds bit 2, so a full server
					// with an unknown route ends with mark 3.
					if (ss.current_riders == ss.max_riders)
					{
						colors.Add('r');
						if (mark == 1)
							mark = 3;
						else
							mark = 2;
					}
					else
						colors.Add('w');

					tmp.Add(" ");
					colors.Add('w');
					tmp.Add(" ");
					colors.Add('w');
					this.marked_rows.Add(mark);

					my_servers_table.add_row(tmp, colors);
					// With no current server the first row becomes current; otherwise the row
					// whose IP and port match cur_server is reselected and its fresh ServerStruct
					// replaces the stored one.
					if (MultiPlayCore.instance().cur_server.server_ip == null)
					{
						MultiPlayCore.instance().cur_server = ss;
						this.on_server_change(i);
						my_servers_table.set_selection_mp(i);
						this.selected_row = i;
					}
					else if (ss.server_ip.Equals(MultiPlayCore.instance().cur_server.server_ip) && ss.server_port == MultiPlayCore.instance().cur_server.server_port)
					{
						MultiPlayCore.instance().cur_server = ss;
						this.on_server_change(i);
						my_servers_table.set_selection_mp(i);
						this.selected_row = i;
					}
					else
					{
						i++;
					}
				}
				my_moreinfo_button.enable(true);
				my_servers_table.enable(true);
			}
			else
			{
				my_moreinfo_button.enable(false);
				my_servers_table.enable(false);

				// With no servers the list and more-info button go inactive, and the error dialog
				// appears until its OK sets has_known.
				if (!this.has_known)
					open_error_dialog(Language.get_text("joinserver.info.1"));
			}
		}

		/// <summary>
		/// Opens the server screen for cur_server after a fresh update and a route download, unless
		/// the selected row's route is unknown locally; with an empty list marked_rows is empty and
		/// the screen opens without a check.
		/// </summary>
		protected void on_moreinfo()
		{
			if (marked_rows.Count > 0)
			{
				// The route bit decides: marks 1 and 3 (route missing, full or not) block opening
				// details; mark 2 (full only) goes through to the detail screen.
				if (((int)this.marked_rows[this.selected_row] & 1) == 1)
					this.on_warning_dialog(Language.get_text("joinserver.info.2"));
				else
				{
					MultiPlayCore.show_server_detail = true;
					this.update_servers();
					MultiPlayCore.instance().download_route();
					MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_server_screen);
				}
			}
			else
			{
				MultiPlayCore.show_server_detail = true;
				this.update_servers();
				MultiPlayCore.instance().download_route();
				MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_server_screen);
			}
		}

		/// <summary>
		/// Shows a 700×320 message with a single OK, after returning the focused control to NORMAL
		/// and resetting the selection index to 0.
		/// </summary>
		protected void on_warning_dialog(string text)
		{
			GetSelectedControl().set_state(Component.State.NORMAL);
			m_selectedcontrol = 0;

			this.my_dialog = new Dialog(700, 320);
			this.my_dialog.set_text(text);

			PushButton ok_button = new PushButton(250, 270);
			ok_button.set_caption("OK");
			ok_button.set_state(Component.State.NORMAL);
			ok_button.on_activate += new Component.ButtonActivate(this.on_warning_dialog_ok);

			my_dialog.add_button(ok_button);
			this.select(0);
		}

		/// <summary>
		/// Only drops the dialog; screen state is left as it was.
		/// </summary>
		protected void on_warning_dialog_ok()
		{
			this.my_dialog = null;
		}

		protected void on_join_byip()
		{
			on_ip_dialog();
		}

		/// <summary>
		/// i is the app table row; it clears the selection and cur_server, turns the row into a
		/// game mode, swaps column titles and my_terrains for that mode, clears has_known so an
		/// empty list is reported again, and reloads the servers.
		/// </summary>
		protected void on_app_change(int i)
		{
			selected_row = 0;

			this.my_servers_table.reset_table();

			// The server chosen in the other application is dropped, as on_close does.
			MultiPlayCore.instance().cur_server = new MultiPlayCore.ServerStruct();

			// RC and R add 1 to the row, C adds 2, and VC maps row 1 to mode 2 because
			// setup_app_table gives VC rows the texts 0 and 2; with RC, row 1 sets mode value 2.
			switch (MultiPlayCore.instance().current_app_combine)
			{
				case MultiPlayCore.APP_COMBINE.VRC:
					MultiPlayCore.instance().set_game_mode((MultiPlayCore.GAME_MODE)i);
					break;
				case MultiPlayCore.APP_COMBINE.VR:
					MultiPlayCore.instance().set_game_mode((MultiPlayCore.GAME_MODE)i);
					break;
				case MultiPlayCore.APP_COMBINE.RC:
					MultiPlayCore.instance().set_game_mode((MultiPlayCore.GAME_MODE)(i+1));
					break;
				case MultiPlayCore.APP_COMBINE.VC:
					if (i == 1)
						i = 2;
					MultiPlayCore.instance().set_game_mode((MultiPlayCore.GAME_MODE)i);
					break;
				case MultiPlayCore.APP_COMBINE.V:
					MultiPlayCore.instance().set_game_mode((MultiPlayCore.GAME_MODE)i);
					break;
				case MultiPlayCore.APP_COMBINE.R:
					MultiPlayCore.instance().set_game_mode((MultiPlayCore.GAME_MODE)(i+1));
					break;
				case MultiPlayCore.APP_COMBINE.C:
					MultiPlayCore.instance().set_game_mode((MultiPlayCore.GAME_MODE)(i+2));
					break;
			}

            ArrayList individual = null;

			my_terrains = new ArrayList();
			switch (MultiPlayCore.instance().get_game_mode())
			{
				// Only the second column title differs between VR (select.1) and RLV (select.8);
				// CL uses select.9 and select.10 for the second and third columns, and the rest
				// are shared.
				case MultiPlayCore.GAME_MODE.VR:
					individual = new ArrayList();
					individual.Add(Language.get_text("joinserver.knop.5.select.0"));
					individual.Add(Language.get_text("joinserver.knop.5.select.1"));
					individual.Add(Language.get_text("joinserver.knop.5.select.2"));
					individual.Add(Language.get_text("joinserver.knop.5.select.3"));
					individual.Add(Language.get_text("joinserver.knop.5.select.4"));
					individual.Add(Language.get_text("joinserver.knop.5.select.5"));
					individual.Add(Language.get_text("joinserver.knop.5.select.6"));
					individual.Add(Language.get_text("joinserver.knop.5.select.7"));

					this.my_servers_table.set_title(individual);

					foreach (Fortius.core.vr.Terrain terrain in Fortius.core.vr.VirtualReality.instance().terrains)
					{
						my_terrains.Add(terrain.filename);
					}
					break;
				case MultiPlayCore.GAME_MODE.RLV:
					individual = new ArrayList();
					individual.Add(Language.get_text("joinserver.knop.5.select.0"));
					individual.Add(Language.get_text("joinserver.knop.5.select.8"));
					individual.Add(Language.get_text("joinserver.knop.5.select.2"));
					individual.Add(Language.get_text("joinserver.knop.5.select.3"));
					individual.Add(Language.get_text("joinserver.knop.5.select.4"));
					individual.Add(Language.get_text("joinserver.knop.5.select.5"));
					individual.Add(Language.get_text("joinserver.knop.5.select.6"));
					individual.Add(Language.get_text("joinserver.knop.5.select.7"));

					this.my_servers_table.set_title(individual);

					foreach (Fortius.core.rlv.VideoParcours video in Fortius.core.rlv.RealLifeVideo.instance().videos)
					{
						my_terrains.Add(((Fortius.core.common.Route)video.catalyst_programma).name);
					}
					break;
				case MultiPlayCore.GAME_MODE.CL:
					individual = new ArrayList();
					individual.Add(Language.get_text("joinserver.knop.5.select.0"));
					individual.Add(Language.get_text("joinserver.knop.5.select.9"));
					individual.Add(Language.get_text("joinserver.knop.5.select.10"));
					individual.Add(Language.get_text("joinserver.knop.5.select.3"));
					individual.Add(Language.get_text("joinserver.knop.5.select.4"));
					individual.Add(Language.get_text("joinserver.knop.5.select.5"));
					individual.Add(Language.get_text("joinserver.knop.5.select.6"));
					individual.Add(Language.get_text("joinserver.knop.5.select.7"));
					this.my_servers_table.set_title(individual);

					int j;
					for (j = 0; j < 3; j++)
					{
						my_terrains.Add(Language.get_text("trainingsprogramma.info."+(j+1)));
					}
					break;
			}

			this.has_known = false;
			this.update_servers();
		}

		/// <summary>
		/// Drops any dialog and resets selection, has_known and cur_server so the next visit starts
		/// fresh; the discovered list is cleared only in web mode, before the base close runs.
		/// </summary>
		protected override void on_close()
		{
			if (this.my_dialog != null)
				this.my_dialog = null;

            this.has_known = false;
			this.selected_row = 0;

			this.my_servers_table.reset_table();

			MultiPlayCore.instance().cur_server = new MultiPlayCore.ServerStruct();

			if (MultiPlayCore.instance().is_web() == true)
				MultiPlayCore.instance().clear_remote_servers();

			base.on_close();
		}

		/// <summary>
		/// Only passes the column to MultiPlayCore.set_sort_title; the screen keeps no sort state
		/// of its own.
		/// </summary>
		protected void on_server_sort(int i)
		{
			System.Diagnostics.Trace.WriteLine(">>>>>>>>Sort server list by column-"+i);
			MultiPlayCore.instance().set_sort_title(i);
		}

		/// <summary>
		/// Treats the table row as an index into remote_servers, which matches because
		/// refresh_servers_table adds rows in that order; an index past the end only writes an
		/// empty trace line.
		/// </summary>
		protected void on_server_change(int i)
		{
			if (MultiPlayCore.instance().remote_servers.Count > i)
			{
				MultiPlayCore.instance().cur_server = (MultiPlayCore.ServerStruct)MultiPlayCore.instance().remote_servers[i];
				this.selected_row = i;
			}
			else
			{
				System.Diagnostics.Trace.WriteLine("");
			}
		}

		/// <summary>
		/// Marks the empty-list notice as seen so later updates do not reopen it.
		/// </summary>
		protected override void on_error_dialog_ok()
		{
			this.has_known = true;
			this.my_dialog = null;
		}

		protected void on_ip_dialog()
		{
			GetSelectedControl().set_state(Component.State.NORMAL);
			m_selectedcontrol = 0;

			this.my_dialog = new Dialog(700,450);
			this.my_dialog.set_text(Language.get_text("joinserver.info.0"));

			PushButton ok_button = new PushButton(140, 425);
			ok_button.set_caption(Language.get_text("joinserver.knop.3"));
			ok_button.set_state(Component.State.NORMAL);
			ok_button.on_activate += new Component.ButtonActivate(this.on_ip_dialog_ok);
			my_dialog.add_button(ok_button);

			PushButton cancel_button = new PushButton(540,425);
			cancel_button.set_caption(Language.get_text("joinserver.knop.9"));
			cancel_button.set_state(Component.State.NORMAL);
			cancel_button.on_activate += new Component.ButtonActivate(this.on_ip_dialog_cancel);
			my_dialog.add_button(cancel_button);

			int xw = 80;

			my_ip_input = new EditButton(xw, 150, Language.get_text("joinserver.knop.7"), MultiPlayCore.instance().get_Direct_IP());
			my_dialog.add_control(my_ip_input);
			my_ip_input.set_max_charcount(15);
			my_ip_input.set_filter(EditButton.Filter.IP_ONLY);

            my_port_input = new EditButton(xw, 220, Language.get_text("joinserver.knop.8"), MultiPlayCore.instance().get_Direct_Port());
			my_dialog.add_control(this.my_port_input);
			this.my_port_input.set_max_charcount(4);
			this.my_port_input.set_filter(ralsavik.gui.EditButton.Filter.NUMBERS_ONLY);

            my_pwd_input = new ralsavik.gui.EditButton(xw, 290, Language.get_text("server.knop.8"), "");
			my_dialog.add_control(this.my_pwd_input);
			this.my_pwd_input.set_masked(true);
			this.my_pwd_input.set_max_charcount(20);

			this.my_ip_input.set_fields_to_max(my_pwd_input);

			this.my_port_input.set_fields_to_max(my_ip_input);

			this.my_pwd_input.set_fields_to_max(my_ip_input);

			this.select(1);
		}

		/// <summary>
		/// Closes the dialog and moves selection back to the join button.
		/// </summary>
		protected void on_ip_dialog_cancel()
		{
			my_dialog = null;
			this.select(this.my_joinip_button);
		}

		/// <summary>
		/// Stores IP and port, closes the dialog and queries the server, where a negative result
		/// shows the not-found warning. On success it downloads the route, records IP, port and
		/// password, then checks brakes and free places before starting the session for the current
		/// game mode.
		/// </summary>
		protected void on_ip_dialog_ok()
		{
			MultiPlayCore.instance().set_Direct_IP(my_ip_input.get_value());
			MultiPlayCore.instance().set_Direct_Port(my_port_input.get_value());
			my_dialog = null;
			int test = MultiPlayCore.instance().get_server_directly(my_ip_input.get_value(), my_port_input.get_value());
			if (test < 0)
			{
				this.on_warning_dialog(Language.get_text("joinserver.info.1"));
				return;
			}

			if (test >= 0)
			{
				// set_direct(true) brackets only the download; restart also resets it to false.
				MultiPlayCore.instance().set_direct(true);
				MultiPlayCore.instance().download_route();
				MultiPlayCore.instance().set_direct(false);

				this.select(this.my_joinip_button);
				
				MultiPlayCore.instance().set_IP(my_ip_input.get_value());
				MultiPlayCore.instance().set_port(System.Convert.ToInt32(my_port_input.get_value()));
				MultiPlayCore.instance().set_password(my_pwd_input.get_value());

				// joinBrake is 1 when electrobrake_is_connected, 2 when only
				// motorbrake_is_connected; neither aborts with a warning.
				int joinBrake = -1;
				if (MenuApp.instance().get_fortius_device().electrobrake_is_connected() == true)
					joinBrake = 1;
				else if (MenuApp.instance().get_fortius_device().motorbrake_is_connected() == true)
					joinBrake = 2;

				if (joinBrake < 0)
				{
					this.on_warning_dialog(Language.get_text("server.info.6"));
					return;
				}

				// A server allowing both brakes accepts either; an eddy-only server rejects
				// joinBrake 2, a motor-only one rejects 1, and a server with neither flag passes
				// this check.
				if (MultiPlayCore.instance().direct_server.eddy_brake == true && MultiPlayCore.instance().direct_server.motor_brake == true)
				{

				}
				else if (MultiPlayCore.instance().direct_server.eddy_brake == true)
				{
					if (joinBrake == 2)
					{
						this.on_warning_dialog(Language.get_text("server.info.3"));
						return;
					}
				}
				else if (MultiPlayCore.instance().direct_server.motor_brake == true)
				{
					if (joinBrake == 1)
					{
						this.on_warning_dialog(Language.get_text("server.info.4"));
						return;
					}
				}

				// A full server is refused only after the route download and the IP, port and
				// password have been stored.
				if (MultiPlayCore.instance().direct_server.current_riders == MultiPlayCore.instance().direct_server.max_riders)
				{
					this.on_warning_dialog(Language.get_text("server.info.5"));
					return;
				}

				MultiPlayCore.instance().save_settings();

				// Each mode prepares its route first, then hands route_md5 on: VR passes it to
				// start_it, while RLV and CL save it as multiplayprog in the Catalyst settings
				// before start_it_mp.
				switch (MultiPlayCore.instance().get_game_mode())
				{
					case MultiPlayCore.GAME_MODE.VR:
						this.init_vr();
						// A true collistion_bool stores 0 and false stores 1.
						Fortius.core.CoreSettings.instance().my_soldetro_collisions = (MultiPlayCore.instance().direct_server.collistion_bool == true ? 0 : 1);
						Fortius.core.vr.VirtualReality.instance().start_it(MultiPlayCore.instance().direct_server.route_md5);
						break;
					case MultiPlayCore.GAME_MODE.RLV:
						this.init_rlv();
						RegSettings regsett2 = new RegSettings("Catalyst");
						regsett2.Save("multiplayprog", MultiPlayCore.instance().direct_server.route_md5);
						this.multiplayer_video.write_to_registry();
						Fortius.core.rlv.RealLifeVideo.instance().start_it_mp();
						break;
					case MultiPlayCore.GAME_MODE.CL:
						this.init_cl();
						RegSettings regsett = new RegSettings("Catalyst");
						regsett.Save("multiplayprog", MultiPlayCore.instance().direct_server.route_md5);
						if (this.multiplayer_s_cl != null)
							((Fortius.core.catalyst.TrainRoute)this.multiplayer_s_cl).write_to_registry();
						Fortius.core.catalyst.Catalyst.instance().start_it_mp();
						break;
				}
			}
		}
		/// <summary>
		/// Cuts world_name at its last dot and selects the terrain for that level name.
		/// </summary>
		protected void init_vr()
		{
			string filename = MultiPlayCore.instance().direct_server.world_name;
			filename = filename.Substring(0, filename.LastIndexOf('.'));
			Fortius.core.vr.VirtualReality.instance().select_terrain_from_level(filename);
		}
		/// <summary>
		/// Loads the server's video by ride name without extension and route_md5, makes it the
		/// selected video, then selects the route whose name equals course_name by its position in
		/// routes.
		/// </summary>
		protected void init_rlv()
		{
			multiplayer_video = Fortius.core.rlv.VideoParcours.load_mp(MultiPlayCore.instance().direct_server.ride_name.Substring(0, MultiPlayCore.instance().direct_server.ride_name.LastIndexOf('.')), MultiPlayCore.instance().direct_server.route_md5);
			Fortius.core.rlv.RealLifeVideo.instance().selected_video = multiplayer_video;

			this.rlv_courses.Clear();
			multiplayer_video.get_route(MultiPlayCore.instance().direct_server.course_name);

			int i = 0;
			foreach (Fortius.core.rlv.VideoRoute route in multiplayer_video.routes)
			{
				if (((Fortius.core.common.Route)route).name.Equals(MultiPlayCore.instance().direct_server.course_name))
				{
					break;
				}
				i++;
			}

			multiplayer_video.select_route(i);
		}
		/// <summary>
		/// Decides single or multi-route from the joined ride name, a null name counting as single;
		/// only a single route is loaded, by route_md5, and the multi case leaves multiplayer_s_cl
		/// null so on_ip_dialog_ok skips its registry write.
		/// </summary>
		protected void init_cl()
		{
			string joined_ride = MultiPlayCore.instance().direct_server.ride_name;
			cl_is_single = joined_ride == null || joined_ride.LastIndexOf("mpgmf") <= 0;
			if (cl_is_single == true)
			{
				multiplayer_m_cl = null;
				multiplayer_s_cl = Fortius.core.catalyst.SingleRoute.load_mp(MultiPlayCore.instance().direct_server.route_md5);
			}
			else
			{
				multiplayer_s_cl = null;
			}
		}
	}
}
