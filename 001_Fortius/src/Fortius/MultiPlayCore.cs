/*
 * Keeps the multiplayer state of the application in one shared object. It registers the device's
 * rider with a master server and keeps a twenty-entry rider record both in memory and in an
 * encrypted per-device file. It lists and sorts game servers found over the internet or the local
 * network, and fetches the route the chosen server uses. Most settings are read and written
 * through the MultiPlaySettings singleton rather than kept here. Calls that use the master or
 * client objects take a static spin lock on usingResource, so they run one at a time across
 * threads. init_user must run before register_user or save_user_info, because it creates and fills
 * the record lists.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;
using ralsavik.gui;
using Fortius.core;
using Fortius.core.rlv;
using Fortius.core.cosmos;
using Fortius.core.vr;
using Fortius.core.catalyst;

namespace Fortius
{
	/// <summary>
	/// Normally reached through instance(). The network objects and the lock further down are
	/// static, so every instance shares them.
	/// </summary>
	public class MultiPlayCore
	{
		/// <summary>
		/// Stored as an int in MultiPlaySettings.GameMode. get_directory picks the install folder
		/// from it: VR uses its own folder, while RLV and CL share one.
		/// </summary>
		public enum GAME_MODE : int
		{
			VR				= 0,
			RLV				= 1,
			CL				= 2
		}
        /// <summary>
        /// Chosen once by setup_app_combine, from which of the four installed-checks succeed.
        /// COSMOS_ONLY wins over every other combination.
        /// </summary>
        public enum APP_COMBINE : int
        {
            VRC = 0,
            VR = 1,
            RC = 2,
            VC = 3,
            V = 4,
            R = 5,
            C = 6,
            COSMOS_ONLY = 7
        }
        /// <summary>
        /// Set by init_user and register_user. The prefix comes from the master server: REG means
        /// it knows this device, FIRST means it answered but does not know it, NONE means it did
        /// not answer. The suffix is the result of load_user_info: N for -1 (no file), 0 for the
        /// legacy file, 1 for the per-device file.
        /// </summary>
        public enum USER_TYPE : int
        {
            FIRST_WITH_LOCAL_N          = 0,
            FIRST_WITH_LOCAL_0          = 1,
            FIRST_WITH_LOCAL_1          = 2,
            REG_WITH_LOCAL_N            = 3,
            REG_WITH_LOCAL_0            = 4,
            REG_WITH_LOCAL_1            = 5,
            NONE_WITH_LOCAL_N           = 6,
            NONE_WITH_LOCAL_0           = 7,
            NONE_WITH_LOCAL_1           = 8
        }
        /// <summary>
        /// Positions in local_user_working. The code below also uses unnamed positions: 14 holds
        /// the first registration date, 15 to 17 hold "s"/"b" flags and 18 holds extra info.
        /// copy_remote_user_local puts licensevaliduntil at 19.
        /// </summary>
        public enum USER_INDEX : int
        {
            VOORN                       = 0,
            TUSSENV                     = 1,
            ACHTERN                     = 2,
            BIRTHDAY                    = 3,
            EMAIL                       = 4,
            ADDRESS                     = 5,
            ZIP                         = 6,
            CITY                        = 7,
            PROVINCE                    = 8,
            COUNTRY                     = 9,
            SERIES_NUMBER               = 10,
            GENDER                      = 12,
            PHONE                       = 13,
            RECOMEMDATIONS              = 19
        }
        /// <summary>
        /// Filled field by field from a CFortiusRemoteServer, in update_remote_servers and
        /// get_server_directly. password must be a lowercase hex MD5 string for password_validate
        /// to match it, and route_md5 is the key download_route asks for.
        /// </summary>
        public struct ServerStruct
        {
            public String server_ip;
            public bool collistion_bool;
            public bool finish_quite;
            public byte game_mode;
            public ushort server_port;
            public String game_version;
            public byte game_weather;
            public byte wind_direction;
            public byte wind_strengths;
            public String server_name;
            public String world_name;
            public String ride_name;
            public String ride_length;
            public float ride_time;
            public byte max_riders;
            public byte current_riders;
            public bool eddy_brake;
            public bool motor_brake;
            public bool server_type;
            public String more_info;
            public String password;
            public String route_md5;
            public System.Collections.ArrayList opponents;
            public String course_name;
            public byte catalyst_type;
        }

		/// <summary>
		/// Every new object runs init, so it also resets the flags and re-creates the debug and
		/// receive objects.
		/// </summary>
		public MultiPlayCore()
		{
            init();
		}

        /// <summary>
        /// Builds the object on the first call and returns that same object on every later call.
        /// </summary>
        public static MultiPlayCore instance()
        {
            if (our_instance == null)
            {
                our_instance = new MultiPlayCore();
            }
  
            return our_instance;
        }
        /// <summary>
        /// Handles the debug object's WriteToLog event. It ignores xLogger and sends the text to
        /// Trace with an "MP.DLL---" prefix.
        /// </summary>
        public void NetworkLogger(int xLogger, string Text)
        {
            Trace.WriteLine("MP.DLL---" + Text);
        }

		/// <summary>
		/// Resets the per-session state, then creates any missing network objects. m_Debug and
		/// m_Receive are replaced on every call, while m_Master and m_Client are built only when
		/// null, for example after ShutDown.
		/// </summary>
		public void init()
		{
            setup_app_combine();
            set_Bot(false);
			prop_register = false;
			prop_first = false;
			cur_server = new ServerStruct();
			
			//Use debug console
			m_Debug = new CFortiusDebug();
			m_Debug.WriteToLog += new _IFortiusDebugEvents_WriteToLogEventHandler(NetworkLogger);

			m_Receive = new CFortiusReceive();

			// m_Master is static, so the environment variable is read only when the master object
			// is first created. Later instances keep the address chosen then.
			if(m_Master == null)
			{
				m_Master = new CFortiusCurl();
				// The setting FORTIUS_MASTER_URL points the master elsewhere (the stand-in on 127.0.0.1).
				string master_url = Environment.GetEnvironmentVariable("FORTIUS_MASTER_URL");
				// An unset or empty variable falls back to the built-in master address.
				m_Master.SetMasterURL(string.IsNullOrEmpty(master_url) ? "http://www.master-server.example/" : master_url);
			}

			if ( m_Client == null )
				m_Client = new CFortiusClient();
		}

		/// <summary>
		/// Copies the server's record into the working list. Booleans become "s" (true) or "b"
		/// (false), and gender becomes "Male" or "Female". Entry 11 is left untouched.
		/// </summary>
		protected void copy_remote_user_local()
		{
			local_user_working[0]	= remote_user_info.firstname;
			local_user_working[1]	= remote_user_info.insertion;
			local_user_working[2]	= remote_user_info.lastname;
			local_user_working[3]	= remote_user_info.dataofbirth;
			local_user_working[4]	= remote_user_info.email;
			local_user_working[5]	= remote_user_info.postaladdress;
			// Concatenating with "" yields an empty string when the postal code is null.
			local_user_working[6]	= ""+remote_user_info.postalcode;
			local_user_working[7]	= remote_user_info.city;
			local_user_working[8]	= remote_user_info.stateregion;
			local_user_working[9]	= remote_user_info.country;
			local_user_working[10]	= remote_user_info.serialnumber;
			local_user_working[12]	= remote_user_info.gender ? "Male" : "Female";  
			local_user_working[13]	= remote_user_info.phone;
			local_user_working[14]	= remote_user_info.firstregdate;
			local_user_working[15]	= remote_user_info.lanallowed ? "s" : "b";
			local_user_working[16]  = remote_user_info.leftrightallowed ? "s" : "b";
			local_user_working[17]  = remote_user_info.googleapp ? "s" : "b";
			local_user_working[18]	= remote_user_info.extrainfo;
			local_user_working[19]	= remote_user_info.licensevaliduntil;
		}
		/// <summary>
		/// Copies the edited working list into remote_user_info before a register or update call.
		/// Empty entries get defaults, and those defaults are also written back into the list, so
		/// the list and the outgoing record agree.
		/// </summary>
		protected void copy_local_user_remote(bool has_remote)
		{
            
			// The serial always comes from the device, not from entry 10 of the list.
			remote_user_info.serialnumber = this.get_dev_sn();

			remote_user_info.firstname = (string)local_user_working[0];
			remote_user_info.insertion = (string)local_user_working[1];
			remote_user_info.lastname = (string)local_user_working[2];
			// "Male" gives true and any other non-empty text gives false. An empty entry defaults
			// to true and is stored back as "Male".
			if( !((string)local_user_working[12]).Equals("") )
			{
				if( ((string)local_user_working[12]).Equals("Male") )
				{
					remote_user_info.gender	= true;
				}
				else
				{
					remote_user_info.gender = false;
				}
			}
			else
			{
				remote_user_info.gender	= true;
				// RemoveAt followed by Insert at the same index replaces the entry and keeps the
				// list at twenty entries.
				local_user_working.RemoveAt(12);
				local_user_working.Insert(12,"Male");
			}
            // Dashes in the birth date become slashes, so "a-b-c" is sent as "a/b/c".
            remote_user_info.dataofbirth = ((string)local_user_working[3]).Replace('-','/');
			remote_user_info.phone = (string)local_user_working[13];
			remote_user_info.email = (string)local_user_working[4];
			remote_user_info.postaladdress = (string)local_user_working[5];
			remote_user_info.postalcode = (string)local_user_working[6];
			remote_user_info.city = (string)local_user_working[7];
			remote_user_info.stateregion = (string)local_user_working[8];
			remote_user_info.country = (string)local_user_working[9];
			// These fields are copied only for a device the master does not yet know. For a
			// registered device, the values GetMyself put into remote_user_info are kept.
			if( !has_remote )
			{
				if( !((string)local_user_working[14]).Equals("") )
					remote_user_info.firstregdate = (string)local_user_working[14];
				else
				{
					// An empty registration date becomes today in date_to_string form, and that
					// date is also stored in the list.
					string reg_date = date_to_string(DateTime.Today);
					remote_user_info.firstregdate = reg_date;
					local_user_working.RemoveAt(14);
					local_user_working.Insert(14,reg_date);
				}
				// Same rule for entries 15 to 17: "s" means true, any other non-empty text means
				// false, and an empty entry becomes false and is stored as "b".
				if( !((string)local_user_working[15]).Equals("") )
				{
					if( ((string)local_user_working[15]).Equals("s") )
					{
						remote_user_info.lanallowed = true;
					}
					else
						remote_user_info.lanallowed = false;
				}
				else
				{
					remote_user_info.lanallowed = false;
					local_user_working.RemoveAt(15);
					local_user_working.Insert(15,"b");
				}
				if( !((string)local_user_working[16]).Equals("") )
				{
					if( ((string)local_user_working[16]).Equals("s") )
					{
						remote_user_info.leftrightallowed = true;
					}
					else
						remote_user_info.leftrightallowed = false;
				}
				else
				{
					remote_user_info.leftrightallowed = false;
					local_user_working.RemoveAt(16);
					local_user_working.Insert(16,"b");
				}
				if( !((string)local_user_working[17]).Equals("") )
				{
					if( ((string)local_user_working[17]).Equals("s") )
					{
						remote_user_info.googleapp = true;
					}
					else
						remote_user_info.googleapp = false;
				}
				else
				{
					remote_user_info.googleapp = false;
					local_user_working.RemoveAt(17);
					local_user_working.Insert(17,"b");
				}
				// Extra info and license date are passed on unchanged, even when empty.
				remote_user_info.extrainfo = (string)local_user_working[18];
				remote_user_info.licensevaliduntil = (string)local_user_working[19];
			}
		}

		/// <summary>
		/// Blanks the working record for a new rider. The list must already hold at least twenty
		/// entries, since the indexer does not grow an ArrayList. Entry 11 keeps its old value.
		/// </summary>
		protected void reset_local_user()
		{
			local_user_working[0]	= "";
			local_user_working[1]	= "";
			local_user_working[2]	= "";
			local_user_working[3]	= "";
			local_user_working[4]	= "";
			local_user_working[5]	= "";
			local_user_working[6]	= "";
			local_user_working[7]	= "";
			local_user_working[8]	= "";
			local_user_working[9]	= "";
			local_user_working[10]	= get_dev_sn();
			local_user_working[12]	= "";
			local_user_working[13]	= "";
			local_user_working[14]	= "";
			local_user_working[15]	= "b";
			local_user_working[16]	= "b";
			local_user_working[17]	= "b";
			local_user_working[18]	= "";
			local_user_working[19]	= "";
			// Matches the "b" just stored in entry 15.
			set_lan_available(false);
		}

		/// <summary>
		/// Builds fresh record lists, asks the master whether this device is registered, loads any
		/// local file and sets cur_user from both answers. For a registered device, the server's
		/// data overwrites the loaded data and is saved locally.
		/// </summary>
		public void init_user()
		{
			// New objects replace any earlier record, so records from earlier calls are dropped.
			remote_user_info = new FortiusCurl_RegisterData();
			local_user_info = new System.Collections.ArrayList();
			local_user_working = new System.Collections.ArrayList();

			// Spin lock shared by every guarded method. Exchange sets the flag to 1 and returns
			// its old value, so the loop leaves only when it was the one that changed 0 to 1.
			// Every exit path must set it back to 0.
			while (System.Threading.Interlocked.Exchange(ref usingResource, 1) != 0)
			{
				// Do nothing.
				System.Threading.Thread.Sleep(10);
			}
			has_connection = m_Master.IsServerUp();
			
			if( has_connection )
			{
				// Fills remote_user_info from the server. It returns true when the master knows
				// this serial.
				Boolean bb = m_Master.GetMyself(remote_user_info, this.get_dev_sn());
				// Released before the local file work, which does not touch the network objects.
				System.Threading.Interlocked.Exchange(ref usingResource, 0);
				if(bb)
				{
					// Any other return value would leave cur_user as it was. load_user_info
					// returns only -1, 0 or 1.
					switch(load_user_info())
					{
						case -1:
							cur_user = USER_TYPE.REG_WITH_LOCAL_N;
							break;
						case 0:
							cur_user = USER_TYPE.REG_WITH_LOCAL_0;
							break;
						case 1:
							cur_user = USER_TYPE.REG_WITH_LOCAL_1;
							break;
					}
					// The server's record replaces the loaded one, and save_user_info writes the
					// file only if that changed something.
					this.copy_remote_user_local();
					save_user_info();
				}
				else
				{
					switch(load_user_info())
					{
						case -1:
							cur_user = USER_TYPE.FIRST_WITH_LOCAL_N;
							break;
						case 0:
							cur_user = USER_TYPE.FIRST_WITH_LOCAL_0;
							break;
						case 1:
							cur_user = USER_TYPE.FIRST_WITH_LOCAL_1;
							break;
					}
					// Unregistered device: keep whatever was loaded, but stamp the current serial
					// into entry 10.
					local_user_working[10] = get_dev_sn();
				}
			}
			else
			{
				// Offline path: release at once, because nothing here needs the master.
				System.Threading.Interlocked.Exchange(ref usingResource, 0);
				switch(load_user_info())
				{
					case -1:
						cur_user = USER_TYPE.NONE_WITH_LOCAL_N;
						break;
					case 0:
						cur_user = USER_TYPE.NONE_WITH_LOCAL_0;
						break;
					case 1:
						cur_user = USER_TYPE.NONE_WITH_LOCAL_1;
						break;
				}
				local_user_working[10] =  get_dev_sn();
			}
			// LAN play follows flag 15 of whatever record ended up in the working list.
			if( ((string)local_user_working[15]).Equals("s"))
				set_lan_available(true);
			else
				set_lan_available(false);
		}
		/// <summary>
		/// Sends the working record to the master. It updates a known device, registers a new one,
		/// or skips the call when the first fourteen entries are unchanged. On success it re-reads
		/// the server's copy and saves it locally. It returns false when the master is down or the
		/// call fails.
		/// </summary>
		public bool register_user()
		{
			while (System.Threading.Interlocked.Exchange(ref usingResource, 1) != 0)
			{
				// Do nothing.
				System.Threading.Thread.Sleep(10);
			}
			has_connection = m_Master.IsServerUp();
			
			if( has_connection )
			{
				// Looks the device up by the serial held in entry 10, not by get_dev_sn.
				Boolean is_registered = m_Master.GetMyself(remote_user_info,(string)local_user_working[10]);
				int same_count = 0;
				// Runs before the comparison, so defaults it writes into the working list, such as
				// "Male", count as changes.
				copy_local_user_remote(is_registered);
				bool success = false;
				// Counts how many leading entries match the last loaded or saved copy, stopping at
				// the first difference. local_user_info must hold at least as many entries as the
				// working list.
				foreach (string s in local_user_working)
				{
					if(!s.Equals((string)this.local_user_info[same_count]))
						break;
					same_count++;
				}
				if( is_registered == true)
				{
					// Greater than 13 means entries 0 to 13 all match. If only entry 14 differs,
					// same_count is 14 and no update is sent. If entry 4 differs, same_count is 4
					// and UpdateMyself runs.
					if(same_count > 13)
					{
						// This early return also has to release the lock.
						System.Threading.Interlocked.Exchange(ref usingResource, 0);
						success = true;
						return success;
					}
					success = m_Master.UpdateMyself(remote_user_info);
				}
				else
				{
					// set_first(true) runs whether or not registration succeeded.
					success = m_Master.RegisterMyself(remote_user_info);
					set_first(true);
				}
				if( success )
				{
					// Reloads the server's view so the local file stores exactly what the master
					// holds.
					m_Master.GetMyself(remote_user_info,get_dev_sn());
					copy_remote_user_local();
					save_user_info();
					cur_user = MultiPlayCore.USER_TYPE.REG_WITH_LOCAL_1;
				}
				else
					Trace.WriteLine("!!!ERROR: RegisterMyself failed");

				System.Threading.Interlocked.Exchange(ref usingResource, 0);
				return success;
			}
			else
			{
				System.Threading.Interlocked.Exchange(ref usingResource, 0);
				return false;
			}
		}
		/// <summary>
		/// Asks the master about this device's serial while holding the lock.
		/// </summary>
		public bool IsLicenseValid()
		{
			while (System.Threading.Interlocked.Exchange(ref usingResource, 1) != 0)
			{
				// Do nothing.
				System.Threading.Thread.Sleep(10);
			}
			Boolean lic = m_Master.IsLicenseValid(this.get_dev_sn());	
			System.Threading.Interlocked.Exchange(ref usingResource, 0);
			return lic;
		}

		/// <summary>
		/// Returns the master's IsServerUp answer and makes no other check.
		/// </summary>
		public bool IsDatabaseValid()
		{
			while (System.Threading.Interlocked.Exchange(ref usingResource, 1) != 0)
			{
				// Do nothing.
				System.Threading.Thread.Sleep(10);
			}

			Boolean lic = m_Master.IsServerUp();
			System.Threading.Interlocked.Exchange(ref usingResource, 0);
			return lic;
		}
		/// <summary>
		/// Starts a discovery without waiting for results. It goes through the master when internet
		/// play is set, otherwise through the LAN client. show_server_detail narrows it to the
		/// server in cur_server. The return value is always true.
		/// </summary>
		public bool Discover()
		{
			if( MultiPlaySettings.instance().IsInternet )
			{
				while (System.Threading.Interlocked.Exchange(ref usingResource, 1) != 0)
				{
					// Do nothing.
					System.Threading.Thread.Sleep(10);
				}
				if( show_server_detail )
					m_Master.DiscoverServer(this.cur_server.server_ip,(UInt32)this.cur_server.server_port);
				else
					m_Master.DiscoverServers();
				System.Threading.Interlocked.Exchange(ref usingResource, 0);
			}
			else// local lan
			{
				// The LAN path does not take the lock.
				if( show_server_detail )
					m_Client.Discover_Server(this.cur_server.server_ip,(UInt32)this.cur_server.server_port);
				else
					m_Client.Discover_Servers();
			}
			return true;
		}

		/// <summary>
		/// Empties the client's list; update_remote_servers rebuilds remote_servers from that list.
		/// </summary>
		public void clear_remote_servers()
		{
			m_Client.ClearRemoteServers();
		}

		/// <summary>
		/// Advances the client by t under the lock, so it never overlaps discovery, route or
		/// server-list work.
		/// </summary>
		public void update_client(float t)
		{
			while (System.Threading.Interlocked.Exchange(ref usingResource, 1) != 0)
			{
				// Do nothing.
				System.Threading.Thread.Sleep(10);
			}
			m_Client.Update(t);
			System.Threading.Interlocked.Exchange(ref usingResource, 0);
		}
		/// <summary>
		/// Rebuilds remote_servers from the client's current list, keeping only servers in this
		/// game mode whose countdown is above zero, then sorts them by the chosen column.
		/// </summary>
		public void update_remote_servers()
		{
			while (System.Threading.Interlocked.Exchange(ref usingResource, 1) != 0)
			{
				// Do nothing.
				System.Threading.Thread.Sleep(10);
			}
			// Cleared first, so the list never mixes old and new entries.
			remote_servers.Clear();
			int servercount = m_Client.GetRemoteServersCount();
			for( int i = 0 ; i < servercount ; i++ )
			{
				remote_server = m_Client.GetRemoteServer(i);
				if( remote_server.GameMode == MultiPlaySettings.instance().GameMode &&
					remote_server.CountDown > 0.0f)
				{
					
					// the_server is a reused field. Because it is a struct, Add boxes a copy, so
					// reusing it for the next server leaves earlier entries intact.
					the_server = new ServerStruct();
					the_server.server_ip = remote_server.Address;
					the_server.collistion_bool = remote_server.Collision;
					the_server.finish_quite = remote_server.FinishQuit;
					the_server.game_mode = remote_server.GameMode;
					the_server.server_port = remote_server.Port;
					the_server.game_version = remote_server.Version;
					the_server.game_weather = remote_server.Weather;
					the_server.wind_direction = remote_server.WindDirection;
					the_server.wind_strengths = remote_server.WindStrength;
					the_server.server_name = remote_server.ServerName;
					the_server.world_name = remote_server.MapFile;
					the_server.ride_name = remote_server.RouteFile;
                    // Whether or not Laps is positive, the length is Distance in meters formatted
                    // in miles or kilometres by the user's unit setting, with "Mi" or "Km"
                    // appended.
                    if (remote_server.Laps > 0)
                    {
                        if (CoreSettings.instance().my_system_options.my_is_in_miles)
                        {
                            the_server.ride_length = StringFormatter.format_mi_from_meters(Convert.ToInt32(remote_server.Distance)) + "Mi";
                        } else
                        {
                            the_server.ride_length = StringFormatter.format_km_from_meters(Convert.ToInt32(remote_server.Distance)) + "Km";
                        }
                    }
                    else
                    {
                        if (CoreSettings.instance().my_system_options.my_is_in_miles)
                        {
                            the_server.ride_length = StringFormatter.format_mi_from_meters(Convert.ToInt32(remote_server.Distance)) + "Mi";
                        }
                        else
                        {
                            the_server.ride_length = StringFormatter.format_km_from_meters(Convert.ToInt32(remote_server.Distance)) + "Km";
                        }
                    }
					the_server.ride_time = remote_server.CountDown;
					the_server.max_riders = remote_server.MaxPlayers;
					the_server.current_riders = remote_server.CurPlayers;
					the_server.eddy_brake = remote_server.EddyBrakeAllowed;
					the_server.motor_brake = remote_server.MotorBrakeAllowed;
					the_server.more_info = remote_server.Description;
					the_server.server_type = remote_server.GameType;
					the_server.password = remote_server.Password;
					the_server.route_md5 = remote_server.RouteMD5;
					the_server.opponents = remote_server.m_PlayerArray;
                    the_server.course_name = remote_server.CourseName;
                    the_server.catalyst_type = remote_server.CatalystType;
					this.remote_servers.Add(the_server);
				}
			}
			// Sorts by the column last chosen through set_sort_title.
			sort_servers(want_title);
			System.Threading.Interlocked.Exchange(ref usingResource, 0);
		}
		/// <summary>
		/// Builds day/month/year with the day padded to two digits and the month unpadded: day 5 of
		/// month 3 gives "05/3/" followed by the year.
		/// </summary>
		public string date_to_string(DateTime d_date)
		{
			String str_day;
			if( d_date.Day < 10 )
			{
				str_day = "0" + d_date.Day;
			}
			else
			{
				str_day = ""+d_date.Day;
			}
			String str_month = ""+d_date.Month;
			String str_year = ""+d_date.Year;
			String regdate = str_day+"/"+str_month+"/"+str_year;
			return regdate;
		}
		/// <summary>
		/// Zero means no device, which gives an empty serial.
		/// </summary>
		public void set_dev_sn(uint sn)
		{
			if(  sn > 0 )
				device_sn = Convert.ToString(sn);
			else
				device_sn = "";
		}
		/// <summary>
		/// While the serial is empty, the per-device record file name becomes "fmp.rgd".
		/// </summary>
		public string get_dev_sn()
		{
			return device_sn;
		}
		/// <summary>
		/// These accessors read and write MultiPlaySettings directly; save_settings persists them.
		/// </summary>
		public void set_multiplay(bool m)
		{
			MultiPlaySettings.instance().IsMultiplayer = m;
		}
		public bool is_multiplay()
		{
			return MultiPlaySettings.instance().IsMultiplayer;
		}
		public void set_web(bool w)
		{
			MultiPlaySettings.instance().IsInternet = w;
		}
		public bool is_web()
		{
			return MultiPlaySettings.instance().IsInternet;
		}
		public void set_first(bool f)
		{
			this.prop_first = f;
		}
		public bool is_first()
		{
			return this.prop_first;
		}
		public bool is_server_on()
		{
			return MultiPlaySettings.instance().IsServer;
		}
		public void set_server_on(bool is_on)
		{
			MultiPlaySettings.instance().IsServer = is_on;
		}
		public void set_game_mode(GAME_MODE mode)
		{
			MultiPlaySettings.instance().GameMode = (int)mode;
		}
		public GAME_MODE get_game_mode()
		{
			return (GAME_MODE)MultiPlaySettings.instance().GameMode;
		}
		public void set_password(string pwd)
		{
			MultiPlaySettings.instance().Password = pwd;
		}
		public string get_password()
		{
			return MultiPlaySettings.instance().Password;
		}
		public void set_IP(string ip)
		{
			MultiPlaySettings.instance().ServerIP = ip;
		}
		public string get_IP()
		{
			return MultiPlaySettings.instance().ServerIP;
		}
		public void set_port(int port)
		{
			MultiPlaySettings.instance().Port = port;
		}
		public int get_port()
		{
			return MultiPlaySettings.instance().Port;
		}
		public void set_finishquit(bool fq)
		{
			MultiPlaySettings.instance().FinishQuit = fq;
		}
		public bool get_finishquit()
		{
			return MultiPlaySettings.instance().FinishQuit;
		}
		public void set_m_brake(bool mb)
		{
			MultiPlaySettings.instance().MotorBrakeAllowed = mb;
		}
		public bool get_m_brake()
		{
			return MultiPlaySettings.instance().MotorBrakeAllowed;
		}
		public void set_e_brake(bool eb)
		{
			MultiPlaySettings.instance().EddyBrakeAllowed = eb;
		}
		public bool get_e_brake()
		{
			return MultiPlaySettings.instance().EddyBrakeAllowed;
		}
		public void set_oppo_count(int oc)
		{
			MultiPlaySettings.instance().OppoCount = oc;
		}
		public int get_oppo_count()
		{
			return MultiPlaySettings.instance().OppoCount;
		}
		public void set_server_name(string sname)
		{
			MultiPlaySettings.instance().ServerName = sname;
		}
		public string get_server_name()
		{
			return MultiPlaySettings.instance().ServerName;
		}
		public void set_server_only(bool sonly)
		{
			MultiPlaySettings.instance().ServerOnly = sonly;
		}
		public bool get_server_only()
		{
			return MultiPlaySettings.instance().ServerOnly;
		}
		/// <summary>
		/// set_game_type and get_server_type share MultiPlaySettings.GameType.
		/// </summary>
		public void set_game_type(int type)
		{
			MultiPlaySettings.instance().GameType = type;
		}
		public int get_server_type()
		{
			return MultiPlaySettings.instance().GameType;
		}
		public void set_start_time(int s)
		{
			MultiPlaySettings.instance().StartTime = s;
		}
		public int get_start_time()
		{
			return MultiPlaySettings.instance().StartTime;
		}
		public void set_info(string info)
		{
			MultiPlaySettings.instance().Info = info;
		}
		public string get_info()
		{
			return MultiPlaySettings.instance().Info;
		}
		/// <summary>
		/// Unlike the other setters, this one writes the value to storage at once.
		/// </summary>
		public void set_return_code(int code)
		{
			MultiPlaySettings.instance().ReturnCode = code;
			MultiPlaySettings.instance().Save("ReturnCode",code);
		}
		/// <summary>
		/// Reloads from storage on every call, replacing the in-memory value before returning it.
		/// </summary>
		public int get_return_code()
		{
			MultiPlaySettings.instance().Load("ReturnCode",ref MultiPlaySettings.instance().ReturnCode);
			return MultiPlaySettings.instance().ReturnCode;
		}
		/// <summary>
		/// Kept only on this object. init_user sets it from flag 15, and reset_local_user clears
		/// it.
		/// </summary>
		public void set_lan_available(bool lan_avl)
		{
			this.prop_lan = lan_avl;
		}
		public void set_Bot(bool is_bot)
		{
			MultiPlaySettings.instance().IsBot = is_bot;
		}
		public bool is_Bot()
		{
			return MultiPlaySettings.instance().IsBot;
		}
		/// <summary>
		/// download_route uses direct_server when this is set and cur_server otherwise.
		/// </summary>
		public void set_direct(bool is_d)
		{
			this.join_direct = is_d;
		}
		public bool is_direct()
		{
			return this.join_direct;
		}
		public void set_Direct_IP(string d_ip)
		{
			MultiPlaySettings.instance().LastIP = d_ip;
		}
		public string get_Direct_IP()
		{
			return MultiPlaySettings.instance().LastIP;
		}
		/// <summary>
		/// Convert.ToInt32 throws on non-numeric text and returns 0 for null.
		/// </summary>
		public void set_Direct_Port(string d_port)
		{
			MultiPlaySettings.instance().LastPort = Convert.ToInt32(d_port);
		}
		public string get_Direct_Port()
		{
			return ""+MultiPlaySettings.instance().LastPort;
		}
		public bool is_lan_available()
		{
			return this.prop_lan;
		}
		public void set_fitness(bool is_f)
		{
			MultiPlaySettings.instance().IsFitness = is_f;
		}
		public bool is_fitness()
		{
			return MultiPlaySettings.instance().IsFitness;
		}
		public void save_settings()
		{
			MultiPlaySettings.instance().Save();
		}
		/// <summary>
		/// Choosing the same column again flips the direction; a new column starts descending.
		/// Choosing column 2 twice leaves descend false. The list is re-sorted on the next
		/// update_remote_servers.
		/// </summary>
		public void set_sort_title(int t_num)
		{
			if( t_num == want_title )
			{
				descend = !descend;
			}
			else
			{
				descend = true;
			}
			want_title = t_num;
		}
		/// <summary>
		/// Records the column and sorts with ServerListComparer only when there are at least two
		/// servers.
		/// </summary>
		public void sort_servers(int t_num)
		{
			title_id = t_num;
			if( this.remote_servers != null)
			{
				if( this.remote_servers.Count > 1 )
				{
					ServerListComparer rc = new ServerListComparer();
					rc.set_index(t_num);
					this.remote_servers.Sort(rc);
				}
			}
		}
        /// <summary>
        /// Hashes the typed password with MD5 over Encoding.Default bytes, turns it into lowercase
        /// hex without dashes, and compares it case-sensitively with cur_server.password.
        /// </summary>
        public bool password_validate(string s_pword)
        {
            MD5 md5 = MD5.Create();

            Byte[] encode = md5.ComputeHash(Encoding.Default.GetBytes(s_pword));

            string s_encode = BitConverter.ToString(encode).Replace("-", "").ToLower();
            if (s_encode.Equals(cur_server.password))
                return true;
            else
                return false;
        }
        /// <summary>
        /// Same hash as password_validate, but the hex is left uppercase.
        /// </summary>
        public string get_md5(string s)
        {
            MD5 md5 = MD5.Create();

            Byte[] encode = md5.ComputeHash(Encoding.Default.GetBytes(s));

            string s_encode = BitConverter.ToString(encode).Replace("-", "");
            return s_encode;
        }
		/// <summary>
		/// Returns the install folder for the current game mode, with a trailing backslash. A
		/// subfolder of the working directory is tried first, then a path stored in the
		/// GlobalSettings registry values. It returns null when the stored path is empty, when
		/// loading throws, or when the mode is unknown.
		/// </summary>
		protected string get_directory()
		{
			switch((GAME_MODE)MultiPlaySettings.instance().GameMode)
			{
				case GAME_MODE.VR:
					// Directory.Exists resolves this relative name against the current directory,
					// the same base GetCurrentDirectory returns.
					if(Directory.Exists("soldetro") )
					{
						return Directory.GetCurrentDirectory()+"\\soldetro\\";
					}
					else
					{
						try
						{
							string soldetro_path = "";
							RegSettings rs = new RegSettings("GlobalSettings");
							rs.Load("SoldetroPath",ref soldetro_path);
							if (soldetro_path!= "")
							{
								return soldetro_path+"\\";
							}
							else
							{
								return null;
							}
						}
						catch (Exception)
						{
							return null;
						}
					}
				case GAME_MODE.RLV:
				case GAME_MODE.CL:
					if(Directory.Exists("catalyst") )
					{
						return Directory.GetCurrentDirectory()+"\\catalyst\\";
					}
					else
					{
						try
						{
							string cat_path = "";
							RegSettings rs = new RegSettings("GlobalSettings");
							rs.Load("CatalystPath",ref cat_path);
							if (cat_path!= "")
							{
								return cat_path+"\\";
							}
							else
							{
								return null;
							}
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
		/// Points FortiusHash at the single-player and multiplayer route folders for the current
		/// mode, then requests the chosen server's route. Over the internet the master fetches it
		/// by MD5; on a LAN a route connection is opened to the server. It returns false only when
		/// the internet path throws.
		/// </summary>
		public bool download_route()
		{

			while (System.Threading.Interlocked.Exchange(ref usingResource, 1) != 0)
			{
				// Do nothing.
				System.Threading.Thread.Sleep(10);
			}
			if( MultiPlaySettings.instance().IsInternet )
			{
				// Download route from internet;
				try 
				{
					if(MultiPlaySettings.instance().GameMode == ((int)GAME_MODE.VR))
					{
						// A null folder from get_directory concatenates as an empty string, so
						// these become paths relative to the working directory.
						FortiusHash.GetInstance().RouteDir = this.get_directory()+"data\\pilotroute\\";
						FortiusHash.GetInstance().MPRouteDir = this.get_directory()+"data\\pilotrouteMP\\";
					}
					else
					{
						FortiusHash.GetInstance().RouteDir = this.get_directory()+"programs\\";
						FortiusHash.GetInstance().MPRouteDir = this.get_directory()+"multiplay\\";
					}

					if(this.join_direct)
					{
						m_Master.GetRouteFile(this.direct_server.route_md5);	
					}
					else
					{
						m_Master.GetRouteFile(this.cur_server.route_md5);
					}

					System.Threading.Interlocked.Exchange(ref usingResource, 0);
					return true;
				}
				catch
				{
					System.Threading.Interlocked.Exchange(ref usingResource, 0);
					return false;
				}
			}
			else
			{
				// The LAN path repeats the folder setup without a try block.
				if(MultiPlaySettings.instance().GameMode == ((int)GAME_MODE.VR))
				{
					FortiusHash.GetInstance().RouteDir = this.get_directory()+"data\\pilotroute\\";
					FortiusHash.GetInstance().MPRouteDir = this.get_directory()+"data\\pilotrouteMP\\";
				}
				else
				{
					FortiusHash.GetInstance().RouteDir = this.get_directory()+"programs\\";
					FortiusHash.GetInstance().MPRouteDir = this.get_directory()+"multiplay\\";
				}
				// Route from local server, on the port above the game port
				if(this.join_direct)
				{
					// A request is sent only when HaveRoute returns 1.
					long have_route = FortiusHash.GetInstance().HaveRoute(this.direct_server.route_md5);
					if( have_route == 1)
					{
						CFortiusClient.GetInstance().ConnectRoute(this.direct_server.server_ip,0,(UInt32)this.direct_server.server_port+1,"");
						CFortiusReceive.GetInstance().Send_AskRoute();
					}					
				}
				else
				{
					long have_route = FortiusHash.GetInstance().HaveRoute(this.cur_server.route_md5);
					if( have_route == 1)
					{
						CFortiusClient.GetInstance().ConnectRoute(this.cur_server.server_ip,0,(UInt32)this.cur_server.server_port+1,"");
						CFortiusReceive.GetInstance().Send_AskRoute();
					}
				}
				System.Threading.Interlocked.Exchange(ref usingResource, 0);
				// Returns as soon as the request is sent, without waiting for the route to arrive.
				return true;
			}
		}

		/// <summary>
		/// Joins a server by typed address. It opens a route connection, asks for the server's
		/// details, waits for one reply, and copies it into direct_server and the saved settings.
		/// It returns the negative connect result, -1 when no reply comes, or 0.
		/// </summary>
		public int get_server_directly(string ip, string port)
		{
			// Parsed before taking the lock, so bad port text throws without holding it.
			int port_num = Convert.ToInt32(port);
			while (System.Threading.Interlocked.Exchange(ref usingResource, 1) != 0)
			{
				// Do nothing.
				System.Threading.Thread.Sleep(10);
			}
			int result = CFortiusClient.GetInstance().ConnectRoute(ip,0,(UInt32)(port_num + 1),"");
			if( result < 0 )
			{
				System.Threading.Interlocked.Exchange(ref usingResource, 0);
				return result;
			}
			// Cleared so the count below reflects only this server's reply.
			m_Client.ClearRemoteServers();
			CFortiusReceive.GetInstance().Send_GetOfflineData();
			// About ten seconds for the server's data; a host that never sends it is not reached.
			int tries = 0;
			// The post-increment allows tries 0 to 32 through, so there are at most 33
			// update-and-sleep rounds.
			while( m_Client.GetRemoteServersCount() == 0 && tries++ < 33 )
			{
				m_Client.UpdateRoute(0.3f);
				System.Threading.Thread.Sleep(10);
			}
			if( m_Client.GetRemoteServersCount() == 0 )
			{
				System.Threading.Interlocked.Exchange(ref usingResource, 0);
				return -1;
			}


			// Only the first reply is used.
			CFortiusRemoteServer server = m_Client.GetRemoteServer(0);
			direct_server = new ServerStruct();
			direct_server.collistion_bool = server.Collision;
			direct_server.current_riders = server.CurPlayers;
			direct_server.eddy_brake = server.EddyBrakeAllowed;
			direct_server.finish_quite = server.FinishQuit;
			direct_server.game_mode = server.GameMode;
			direct_server.game_version = server.Version;
			direct_server.game_weather = server.Weather;
			direct_server.max_riders = server.MaxPlayers;
			direct_server.more_info = server.Description;
			direct_server.motor_brake = server.MotorBrakeAllowed;
			direct_server.password = server.Password;
			direct_server.ride_name = server.RouteFile;
			direct_server.ride_time = server.CountDown;
			direct_server.route_md5 = server.RouteMD5;
			direct_server.server_name = server.ServerName;
			direct_server.server_type = server.GameType;
			direct_server.wind_direction = server.WindDirection;
			direct_server.wind_strengths = server.WindStrength;
			direct_server.world_name = server.MapFile;
            direct_server.catalyst_type = server.CatalystType;
            direct_server.course_name = server.CourseName;

			// The address and port come from the reply rather than from the typed values.
			direct_server.server_ip = server.Address;
			direct_server.server_port = server.Port;

			MultiPlaySettings.instance().ServerIP = direct_server.server_ip;
			MultiPlaySettings.instance().Port = direct_server.server_port;
			MultiPlaySettings.instance().FinishQuit = direct_server.finish_quite;
			// The boolean game type is stored as 1 or 0.
			MultiPlaySettings.instance().GameType = direct_server.server_type ? 1 : 0;
			MultiPlaySettings.instance().EddyBrakeAllowed = direct_server.eddy_brake;
			MultiPlaySettings.instance().MotorBrakeAllowed = direct_server.motor_brake;
			// Every rider other than the local one is an opponent: a maximum of 8 gives 7. The
			// byte is promoted to int, so 0 gives -1.
			MultiPlaySettings.instance().OppoCount = direct_server.max_riders - 1;
			System.Threading.Interlocked.Exchange(ref usingResource, 0);
			return 0;
		}

		/// <summary>
		/// Fills both record lists with twenty entries. It returns 1 from the encrypted per-device
		/// file, 0 from the legacy file and -1 when neither exists.
		/// </summary>
		public int load_user_info()
		{
			int reval = -1;
			FileStream datafile = null;
			BinaryReader reader = null;
			// One file per device serial, in the user's application data folder.
			string user_file = Application.UserAppDataPath+"\\fmp"+this.get_dev_sn()+".rgd";
			if(File.Exists(user_file))
			{
				reval = 1;
				datafile = new FileStream(user_file,FileMode.Open);
				reader = new BinaryReader(datafile, System.Text.Encoding.UTF8);
				local_user_info.Clear();
				local_user_working.Clear();
				// The file holds one encrypted string. After decrypting, it is split on '^'.
				string r_data = Encrypter.Decrypto(reader.ReadString());
				reader.Close();
				datafile.Close();
				string divider = "^";
				char[] delimiter = divider.ToCharArray();
				string[] split_str = r_data.Split(delimiter);
				// save_user_info puts '^' before every field, so element 0 is the empty text
				// before the first one; elements 1 to 20 are the fields. Fields "a" and "b" are
				// stored as "^a^b" and split to "", "a", "b".
				for( int i=1;i < 21; i ++)
				{
					local_user_info.Add(split_str[i]);
					local_user_working.Add(split_str[i]);
				}
				return reval;
			}
			else if( File.Exists(Application.UserAppDataPath+"\\soldeTro.rgd") )
			{
				reval = 0;
				datafile = new FileStream(Application.UserAppDataPath+"\\soldeTro.rgd",FileMode.Open);
				reader = new BinaryReader(datafile, System.Text.Encoding.UTF8);
				local_user_info.Clear();
				local_user_working.Clear();
				long flength = datafile.Length;
				int len = 0;
				long curlen = 0;
				while( curlen < flength )
				{
					// One length byte, then that many bytes. A file holding 2 followed by "ab"
					// reads len 2, moves curlen to 3 and yields "ab".
					len = reader.ReadByte();
					curlen = curlen + len +1;
					byte[] each_data =reader.ReadBytes(len);
					System.Text.ASCIIEncoding asc_encoding = new System.Text.ASCIIEncoding();
					string stemp;
					stemp = asc_encoding.GetString(each_data);
					local_user_info.Add(stemp);
					local_user_working.Add(stemp);
				}
				reader.Close();
				datafile.Close();
				// Pads short legacy records to twenty entries so that fixed indices up to 19
				// exist.
				int len2 = 20-local_user_info.Count;
				if( len2 > 0 )
				{
					for( int i = 0 ; i < len2 ; i++ )
					{
						local_user_info.Add("");
						local_user_working.Add("");
					}
				}
				return reval;
			}
			else
			{
				// No file: twenty empty entries are added. This branch does not clear the lists
				// first; init_user passes fresh ones.
				reval = -1;
				for(int i = 19 ; i >= 0 ; i-- )
				{
					local_user_info.Add("");
					local_user_working.Add("");
				}
				return reval;
			}
		}
		/// <summary>
		/// Writes the working record to the per-device file only when it differs from the last
		/// loaded or saved copy, then mirrors it into remote_user_info with the same defaults as
		/// copy_local_user_remote.
		/// </summary>
		public void save_user_info()
		{
			// A different length counts as a change.
			if( local_user_working.Count == local_user_info.Count )
			{
				for( int index = 0 ; index < local_user_info.Count ; index++ )
				{
					if(!this.local_user_info[index].Equals(local_user_working[index]))
					{
						this.local_user_changed = true;
						break;
					}
				}
			}
			else
				this.local_user_changed = true;
			if(this.local_user_changed)
			{
				this.local_user_info.Clear();
				string user_file = Application.UserAppDataPath+"\\fmp"+this.get_dev_sn()+".rgd";
				FileStream datafile = new FileStream(user_file,FileMode.Create);
				BinaryWriter writer = new BinaryWriter(datafile, new System.Text.UTF8Encoding());
				
				local_user_info.Clear();
				string w_data = "";
				foreach (string s in local_user_working)
				{
					local_user_info.Add(s);
					// Each field is preceded by '^', matching the split in load_user_info.
					w_data = w_data +"^"+ s;
				}
				writer.Write(Encrypter.Encrypto(w_data));
				writer.Close();
				datafile.Close();

				// Here the serial comes from entry 10, where copy_local_user_remote uses
				// get_dev_sn.
				this.remote_user_info.serialnumber = (string)local_user_working[10];

				this.remote_user_info.firstname = (string)local_user_working[0];
				this.remote_user_info.insertion = (string)local_user_working[1];
				this.remote_user_info.lastname = (string)local_user_working[2];
				if( !((string)local_user_working[12]).Equals("") )
				{
					if( ((string)local_user_working[12]).Equals("Male") )
					{
						this.remote_user_info.gender	= true;
					}
					else
					{
						this.remote_user_info.gender = false;
					}
				}
				else
				{
					remote_user_info.gender	= true;
					local_user_working.RemoveAt(12);
					local_user_working.Insert(12,"Male");
				}
                remote_user_info.dataofbirth = ((string)local_user_working[3]).Replace('-', '/');
				remote_user_info.phone = (string)local_user_working[13];
				remote_user_info.email = (string)local_user_working[4];
				remote_user_info.postaladdress = (string)local_user_working[5];
				remote_user_info.postalcode = (string)local_user_working[6];
				remote_user_info.city = (string)local_user_working[7];
				remote_user_info.stateregion = (string)local_user_working[8];
				remote_user_info.country = (string)local_user_working[9];

				if( !((string)local_user_working[14]).Equals("") )
					this.remote_user_info.firstregdate = (string)local_user_working[14];
				else
				{
                    // The default date uses the culture's short date pattern, while
                    // copy_local_user_remote uses date_to_string.
                    string reg_date = DateTime.Today.ToString(MenuApp.system_culture.DateTimeFormat.ShortDatePattern);
					this.remote_user_info.firstregdate = reg_date;
					local_user_working.RemoveAt(14);
					local_user_working.Insert(14,reg_date);
				}

				if( !((string)local_user_working[15]).Equals("") )
				{
					if( ((string)local_user_working[15]).Equals("s") )
					{
						this.remote_user_info.lanallowed = true;
					}
					else
						this.remote_user_info.lanallowed = false;
				}
				else
				{
					remote_user_info.lanallowed = false;
					local_user_working.RemoveAt(15);
					local_user_working.Insert(15,"b");
				}
				if( !((string)local_user_working[16]).Equals("") )
				{
					if( ((string)local_user_working[16]).Equals("s") )
					{
						this.remote_user_info.leftrightallowed = true;
					}
					else
						this.remote_user_info.leftrightallowed = false;
				}
				else
				{
					remote_user_info.leftrightallowed = false;
					local_user_working.RemoveAt(16);
					local_user_working.Insert(16,"b");
				}
				if( !((string)local_user_working[17]).Equals("") )
				{
					if( ((string)local_user_working[17]).Equals("s") )
					{
						this.remote_user_info.googleapp = true;
					}
					else
						this.remote_user_info.googleapp = false;
				}
				else
				{
					remote_user_info.googleapp = false;
					local_user_working.RemoveAt(17);
					local_user_working.Insert(17,"b");
				}
				this.remote_user_info.extrainfo = (string)local_user_working[18];
				// An empty license entry leaves the previous licensevaliduntil in place.
				if( !((string)local_user_working[19]).Equals("") )
					this.remote_user_info.licensevaliduntil = (string)local_user_working[19];
				// Cleared so the next call decides afresh from the comparison.
				this.local_user_changed = false;
			}
		}
		/// <summary>
		/// Drops the shared static network objects. A later init re-creates them.
		/// </summary>
		public void ShutDown()
		{
			m_Master = null;
			m_Client = null;
			m_Receive = null;
			m_Debug = null;
		}

		/// <summary>
		/// Determines if the multiplayer plug-in is installed. Always returns false.
		/// </summary>
		/// <returns>true if the multiplayer plug-in is installed, false otherwise.</returns>
		public bool is_multiplayer_installed()
		{
			return false;
		}

		/// <summary>
		/// Picks the combination from the installed checks, most complete first. If none reports
		/// installed, the field keeps its default value, which is VRC (0).
		/// </summary>
		protected void setup_app_combine()
		{
			if (Cosmos.instance().is_installed())
			{
				current_app_combine = APP_COMBINE.COSMOS_ONLY;
			}
			else if (VirtualReality.instance().is_installed() && RealLifeVideo.instance().is_installed() && Catalyst.instance().is_installed())
			{
				current_app_combine = APP_COMBINE.VRC;
			}
			else if (VirtualReality.instance().is_installed() && RealLifeVideo.instance().is_installed())
			{
				current_app_combine = APP_COMBINE.VR;
			}
			else if (RealLifeVideo.instance().is_installed() && Catalyst.instance().is_installed())
			{
				current_app_combine = APP_COMBINE.RC;
			}
			else if (VirtualReality.instance().is_installed() && Catalyst.instance().is_installed())
			{
				current_app_combine = APP_COMBINE.VC;
			}
			else if (VirtualReality.instance().is_installed())
			{
				current_app_combine = APP_COMBINE.V;
			}
			else if (RealLifeVideo.instance().is_installed())
			{
				current_app_combine = APP_COMBINE.R;
			}
			else if (Catalyst.instance().is_installed())
			{
				current_app_combine = APP_COMBINE.C;
			}
		}

        protected static MultiPlayCore our_instance = null;

        protected CFortiusRemoteServer remote_server = null;

        protected ServerStruct the_server;
        public ServerStruct cur_server;
        /// <summary>
        /// Static, so the choice between single-server and full discovery applies to every
        /// instance.
        /// </summary>
        public static bool show_server_detail = false;

        /// <summary>
        /// Holds boxed ServerStruct values, rebuilt by update_remote_servers.
        /// </summary>
        public ArrayList remote_servers = new System.Collections.ArrayList();
        /// <summary>
        /// 1 while a guarded method holds the master or client objects.
        /// </summary>
        protected static int usingResource = 0;   // 0=false
        public bool has_connection;
        public USER_TYPE cur_user;

        /// <summary>
        /// Last loaded or saved copy of the record, used to detect edits. local_user_working holds
        /// the copy being edited.
        /// </summary>
        protected System.Collections.ArrayList local_user_info;
        public System.Collections.ArrayList local_user_working;
        public bool local_user_changed;
        public FortiusCurl_RegisterData remote_user_info;


        protected bool prop_register;
        protected bool prop_first;
        protected bool prop_lan;
        public bool join_direct;

        public ServerStruct direct_server;
        protected string device_sn = "";
        protected static int title_id = 0;
        /// <summary>
        /// The column chosen by set_sort_title. update_remote_servers sorts by it, and descend says
        /// its direction.
        /// </summary>
        protected static int want_title = 0;
        public static bool descend = true;

        /// <summary>
        /// Static, so every instance and every init call shares these objects.
        /// </summary>
        protected static CFortiusDebug m_Debug;
        protected static CFortiusCurl m_Master;
        protected static CFortiusClient m_Client;
        protected static CFortiusReceive m_Receive;
        public APP_COMBINE current_app_combine;

        private const long S_OK = 0;
        private const long S_FALSE = 1;
    }

}
