using System;
using System.Diagnostics;
using System.Collections; // ArrayList..

namespace Fortius.core.cosmos
{
	/// <summary>
	/// The singleton interface to the cosmos-package.
	/// </summary>
	public class Cosmos
	{
		/// <summary>
		/// Created on first call to instance(), with no locking.
		/// </summary>
		protected  static Cosmos the_singleton = null;

		/// <summary>
		/// Instance()
		/// </summary>
		public static Cosmos instance ()
		{
			if ( the_singleton == null )
			{
				the_singleton = new Cosmos();
			}
			return the_singleton;
		}

		protected System.Collections.ArrayList	my_teams = null;
		protected System.Collections.ArrayList	my_users = null;

		/// <summary>
		/// De lijst met beschikbare programma's.
		/// </summary>
		protected System.Collections.ArrayList	my_programmas = null;

		/// <summary>
		/// De lijst met beschikbare opponents (most recent first).
		/// </summary>
		protected System.Collections.ArrayList	my_opponents = null;

		/// <summary>
		/// De lijst met users die geselecteerd zijn bij een import naar of export van de trainer.
		/// </summary>
		protected System.Collections.ArrayList	my_selected_users = new ArrayList();

		/// <summary>
		/// De lijst met programma's die geselecteerd zijn bij een import naar of export van de trainer.
		/// </summary>
		protected System.Collections.ArrayList	my_selected_programms = new ArrayList();

		/// <summary>
		/// De lijst met opponents die geselecteerd zijn bij een import naar of export van de trainer.
		/// </summary>
		protected System.Collections.ArrayList	my_selected_opponents = new ArrayList();

		/// <summary>
		/// De index van het geselecteerde program in my_programmas.
		/// </summary>
		public int	my_selected_program = 0;

		/// <summary>
		/// Set from the presence of a "cosmos" folder relative to the current working directory,
		/// checked once at construction.
		/// </summary>
		protected bool my_is_installed = true;

		protected Cosmos ()
		{
			// Imports save opponents under cosmos\runs, which is inside this folder.
			my_is_installed = System.IO.Directory.Exists ("cosmos");
		}

		/// <summary>
		/// Fixeer clients van de trainer. Lees ze in de computer.
		/// </summary>
		public void read_users ()
		{
			// Replaces both cached lists with the trainer's current content, discarding any local
			// edits that have not been written.
			my_users = FortiusDevice.instance().get_fortius_device().get_users();
			my_teams = FortiusDevice.instance().get_fortius_device().get_teams();
		}
		/// <summary>
		/// Schrijf deze naar de trainer.
		/// </summary>
		public void write_users ()
		{
			FortiusDevice.instance().get_fortius_device().set_users( my_users );
			FortiusDevice.instance().get_fortius_device().set_teams( my_teams );
		}
		/// <summary>
		/// De team_namen uit de trainer.
		/// </summary>
		/// <returns>array van strings met de "szTeamName":en van de tBrarelioUSB_Teams.</returns>
		public string[] get_team_names ()
		{
			// Loads the trainer data on first use. Most other methods assume my_teams and my_users
			// were filled by an earlier call.
			if ( my_teams == null )
			{
				read_users();
			}
			ArrayList the_result = new ArrayList ();
			foreach ( Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_Team the_team in my_teams )
			{
				the_result.Add( the_team.szTeamName );
			}
			return ( string[] ) the_result.ToArray ( typeof ( string ) );
		}
		protected int get_id_of_team ( string teamname )
		{
			foreach ( Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_Team the_team in my_teams )
			{
				if ( teamname == the_team.szTeamName )
				{
					// The first team with a matching name wins, so duplicate team names resolve to
					// the earliest one.
					return the_team.ucTeamId;
				}
			}
			// -1 never matches a byte team id, so a caller looking up users of an unknown team
			// gets an empty result.
			return -1;
		}
		protected string get_team_of_id ( int id )
		{
			foreach ( Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_Team the_team in my_teams )
			{
				if ( id == the_team.ucTeamId )
				{
					return the_team.szTeamName;
				}
			}
			// Unlike get_id_of_team, this throws on a miss. remove_user relies on that to drop
			// users whose team no longer exists.
			throw( new Exception( "team id " + id + " not found.") );
		}
		/// <summary>
		/// De usernamen van een team uit de trainer.
		/// </summary>
		/// <returns>array van strings met de "szUserName":en van de tBrarelioUSB_Users</returns>
		public string[] get_usernames_of_team ( string teamname )
		{
			if ( my_teams == null || my_users == null )
			{
				read_users();
			}
			// An unknown team name yields -1, which matches no user, so the result is an empty
			// array.
			int the_team_id = get_id_of_team ( teamname );
			ArrayList the_result = new ArrayList ();
			foreach ( Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_User the_user in my_users )
			{
				if ( the_user.ucTeamId == the_team_id )
				{
					the_result.Add( the_user.szUserName );
				}
			}
			return ( string[] ) the_result.ToArray ( typeof ( string ) );
		}
		/// <summary>
		/// Geef aan of een bepaalde user geselecteerd is
		/// </summary>
		public bool user_is_selected ( string teamname, string username )
		{
			foreach ( Fortius.core.user.User the_user in my_selected_users )
			{
				if ( the_user.get_team_name() == teamname && the_user.get_name() == username )
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Selecteer een user uit de users in de trainer: kopieer hem naar een
		/// Fortius.core.user.User en zoek er gegevens voor op in de UserManager.
		/// </summary>
		public void select_user ( string username )
		{
			// Uses the first user with this name, whatever team it is in, and delegates to the
			// two-argument overload with that team's name.
			foreach ( Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_User the_user in my_users )
			{
				if ( the_user.szUserName == username )
				{
					select_user ( get_team_of_id ( the_user.ucTeamId ), username );
					return;
				}
			}
		}
		/// <summary>
		/// Selecteer een user uit de users in de trainer: kopieer hem naar een
		/// Fortius.core.user.User en zoek er gegevens voor op in de UserManager.
		/// </summary>
		public void select_user ( string teamname, string username )
		{
			// Adding the same team and user pair twice is a no-op.
			if ( user_is_selected(teamname, username ) )
			{
				return;
			}
			foreach ( Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_User the_user in my_users )
			{
				if ( the_user.ucTeamId == get_id_of_team ( teamname ) && the_user.szUserName == username )
				{
					Fortius.core.user.User the_userentry = Fortius.core.user.UserManager.instance().get_user( the_user.szUserName );
					Fortius.core.user.User the_newuser = new Fortius.core.user.User();
					if ( the_userentry != null )
					{
						// The stored UserManager data is applied first, then the trainer fields
						// from the next assign override it, so trainer values win where both
						// sources set a field.
						the_newuser.assign ( the_userentry );
					}
					the_newuser.assign ( the_user, teamname );
					my_selected_users.Add( the_newuser );
				}
			}
			// Sort requires User to be comparable, and keeps the selection list in a stable
			// display order.
			my_selected_users.Sort();
		}
		/// <summary>
		/// Directe toevoeging van een user aan de geselecteerde users.
		/// </summary>
		public void add_selected_user( Fortius.core.user.User user)
		{
		 // Contains uses User.Equals, so duplicates are detected by that comparison.
		 if ( !my_selected_users.Contains(user) )
		 {
		  my_selected_users.Add( user );
		 }
		 my_selected_users.Sort();
		}
		/// <summary>
		/// Wis de lijst met geselecteerde users.
		/// </summary>
		public void clear_selected_user ()
		{
			my_selected_users = new ArrayList();
		}
		public void remove_selected_user_at  ( int i )
		{
			System.Diagnostics.Trace.Assert ( i >= 0 && i < my_selected_users.Count );
			my_selected_users.RemoveAt ( i );
		}
		/// <summary>
		/// De te exporteren users in "format-indepent"-formaat.
		/// </summary>
		public System.Collections.ArrayList get_selected_users ()
		{
			return my_selected_users;
		}

		/// <summary>
		/// Importeer een de geselecteerde users.
		/// </summary>
		public void import_selected_users ()
		{
			// Hands each user to UserManager, then clears the selection so the same users are not
			// imported twice.
			foreach( Fortius.core.user.User the_user in my_selected_users)
			{
				Fortius.core.user.UserManager.instance().add_user ( the_user );
			}
			my_selected_users = new ArrayList();
		}
		/// <summary>
		/// Exporteer een de geselecteerde users.
		/// </summary>
		public void export_selected_users ()
		{
		 // Re-reads the trainer first, so the export merges into the trainer's current lists
		 // instead of overwriting them with stale data.
		 read_users();
		 foreach ( Fortius.core.user.User the_user in my_selected_users )
		 {
		  bool found_on_trainer = false;
			for (int i = 0; i < my_users.Count; i++)
			{
			 Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_User the_userdll = (Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_User ) my_users[i];
			 // A user is matched by both name and team. get_team_of_id throws here if a trainer
			 // user refers to a team id that is not listed.
			 if ( the_user.get_name() == the_userdll.szUserName && the_user.get_team_name() == get_team_of_id ( the_userdll.ucTeamId ) )
			 {
			  // Keeps the existing team id when overwriting a user entry already on the trainer.
			  my_users[i] = the_user.to_user_struct( the_userdll.ucTeamId );
			  found_on_trainer = true;
			 }
			}
			if ( !found_on_trainer )
			{
			 byte the_team_id;
			 // A team missing on the trainer is created with the lowest free id before the user is
			 // added, so the user's team id always refers to a listed team.
			 if ( get_id_of_team( the_user.get_team_name() ) == -1 )
			 {
				Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_Team	the_team = new Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_Team();
				the_team.szTeamName = the_user.get_team_name();
				the_team_id = (byte) get_unused_team_id( my_teams );
				the_team.ucTeamId = the_team_id;
				the_team.ucFlags = 0;
				the_team.ucRes = 0;
				my_teams.Add( the_team );
			 }
			 else
			 {
				the_team_id = (byte) get_id_of_team( the_user.get_team_name());
			 }
			 my_users.Add( the_user.to_user_struct( the_team_id ) );
			}
		 }
		 // The selection is cleared before writing, so it is cleared even if write_users throws.
		 my_selected_users = new ArrayList();
		 write_users();
		}
		/// <summary>
		/// Get the first non_used team_id in tBrarelioUSB_TeamS
		/// </summary>
		protected int get_unused_team_id (System.Collections.ArrayList teams)
		{
		 // Returns the lowest id of 1 or higher that no team uses. For ids {1, 2, 4} it returns 3;
		 // for an empty list it returns 1.
		 int result = 1;
		 bool used = true;
		 while ( used )
		 {
			used = false;
			foreach (Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_Team the_team in teams)
			{
			 if ( the_team.ucTeamId == result)
			 {
				used = true;
			 }
			}
			result ++;
		 }
		 // The loop increments once after finding a free id, so this steps back to that id.
		 result --;
		 return result;
		}

		/// <summary>
		/// Verwijder de user of, als de username null is, het team.
		/// </summary>
		public void remove_user(string team, string username)
		{
		 for (int i = 0; i < my_users.Count; i++)
		 {
			Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_User the_user= (Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_User) my_users[i];
			try
			{
				if ( this.get_team_of_id ( the_user.ucTeamId ) == team )
				{
				 // A null username removes every user of the team.
				 if ( username == null || the_user.szUserName == username )
				 {
					 my_users.RemoveAt(i);
					 // Steps back after RemoveAt so the element that slid into slot i is still
					 // checked.
					 i--;
				 }
				}
			}
			catch
			{
				// Users whose team id has no team entry are removed as well.
				my_users.RemoveAt(i);
				i--;
			}
		 }
		 write_users();
		}
		/// <summary>
		/// Verwijder een heel team en alle gebruikers in dat team.
		/// </summary>
		public void remove_team(string teamname)
		{
		  for (int i = 0; i < my_teams.Count; i++)
		  {
				// The id is looked up on each pass. Only the first matching team is removed, and
				// its users are removed before it.
				if (  ( (Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_Team) my_teams[i]).ucTeamId == get_id_of_team( teamname ) )
				{
					remove_user(teamname, null);
					my_teams.RemoveAt(i);
					write_users();
					return;
				}
		  }
		}
		public bool is_connected ()
		{
			// The trainer must be ready and report this exact product id to count as connected.
			return FortiusDevice.instance().get_fortius_device().IsReady &&
		  		 FortiusDevice.instance().get_fortius_device().ProductId == 0x1972;
		}
		public bool is_installed()
		{
			return my_is_installed;
		}

		/// <summary>
		/// Rest de lijst met programma's.
		/// </summary>
		public void clear_selected_programs ()
		{
			my_selected_programms = new ArrayList();
		}
		/// <summary>
		/// Voeg een selecteerde programma toe aan de lijst in "te sturen"-formaat.
		/// Je kunt ook door een programma toe te voegen aangeven dat je het wilt sturen.
		/// </summary>
		public bool add_selected_program( Fortius.core.catalyst.SingleRoute prog)
		{
		 if ( prog == null )
		 {
			return false;
		 }
		 if ( my_selected_programms.Contains(prog) )
		 {
		  return false;
		 }
		 my_selected_programms.Add( prog );
		 return true;
		}
		public void remove_selected_program_at  ( int i )
		{
			System.Diagnostics.Trace.Assert ( i >= 0 && i < my_selected_programms.Count );
			my_selected_programms.RemoveAt ( i );
		}
		/// <summary>
		/// De te exporteren programmas in "format-indepent"-formaat.
		/// </summary>
		public System.Collections.ArrayList get_selected_programs ()
		{
			return my_selected_programms;
		}

		/// <summary>
		/// Vraag de lijst met programma's op van de trainer.
		/// </summary>
		public void read_programs ()
		{
			System.Collections.ArrayList programs = FortiusDevice.instance().get_fortius_device().get_programs();
			// Builds a new list, so SingleRoute objects handed out earlier are no longer part of
			// my_programmas.
			my_programmas = new ArrayList();
			foreach(Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_Prog thedllprog in programs)
			{
				my_programmas.Add( new Fortius.core.catalyst.SingleRoute ( thedllprog ));
			}
		}
		/// <summary>
		/// Een programma uit de lijst met programma's.
		/// </summary>
		protected Fortius.core.catalyst.SingleRoute get_program( int pos )
		{
			check_invariant();
			// A position past the end returns null instead of throwing. This method checks no
			// lower bound.
			if ( pos >= my_programmas.Count )
			{
				return null;
			}
			else
			{
				return ((Fortius.core.catalyst.SingleRoute) my_programmas[pos]);
			}

		}
		/// <summary>
		/// Zoek het op naam geselecteerde programma op.
		/// </summary>
		public void select_program( string name )
		{
		 check_invariant();
		 int index = 0;
		 foreach ( Fortius.core.catalyst.SingleRoute the_programma in my_programmas )
		 {
			if ( the_programma.get_name() == name )
			{
				my_selected_program = index;
				return;
			}
			index ++;
		 }
		 Trace.WriteLine("Cosmos: select_program " + name + " not found");
		 Trace.Flush();
		 // A name that is not found falls back to index 0, so a caller cannot tell a miss from the
		 // first program without this trace.
		 my_selected_program = 0;
		}
		/// <summary>
		/// Zoek het op type en positie binnen het type geselecteerde programma op.
		/// </summary>
		public void select_program( Fortius.core.catalyst.TrainRoute.Type type, int pos )
		{
		 check_invariant();
		 int count_of_type	= 0;
		 int index = 0;
		 foreach ( Fortius.core.catalyst.SingleRoute the_programma in my_programmas )
		 {
			if ( the_programma.get_type() == type )
			{
				if ( count_of_type == pos )
				{
					my_selected_program = index;
					return;
				}
				count_of_type ++;
			}
			index ++;
		 }
		 my_selected_program = 0;
		}
		/// <summary>
		/// Vraag het geselecteerde programma op.
		/// </summary>
		public Fortius.core.catalyst.SingleRoute get_selected_program()
		{
		 check_invariant();
		 return get_program ( this.my_selected_program );
		}
		/// <summary>
		/// Get the position of the selected program in the type
		/// </summary>
		public int get_selected_program_index_in_type()
		{
		 check_invariant();
		 int result = 0;
		 int index = 0;
		 foreach ( Fortius.core.catalyst.SingleRoute the_programma in my_programmas)
		 {
			if ( the_programma.get_type() == get_selected_program().get_type() )
			{
			 if ( index == my_selected_program )
			 {
				return result;
			 }
			 result ++;
			}
			index++;
		 }
		 // Unreachable while check_invariant holds, because the selected program always matches
		 // its own type.
		 Trace.Assert(false);
		 return -1;
		}
		/// <summary>
		/// Vraag een ArrayList op met alle programma´s in een type.
		/// </summary>
		public System.Collections.ArrayList get_programs_of_type ( Fortius.core.catalyst.TrainRoute.Type type )
		{
		 check_invariant();
		 ArrayList result = new ArrayList();
		 int count_of_type = 0;
		 foreach ( Fortius.core.catalyst.SingleRoute the_programma in my_programmas )
		 {
			if ( the_programma.get_type() == type )
			{
				result.Add ( the_programma );
				count_of_type ++;
			}
		 }
		 return result;
		}
		/// <summary>
		/// Clamps the selection into range after the program list shrinks. It requires
		/// read_programs to have run, because my_programmas starts as null.
		/// </summary>
		private void check_invariant()
		{
		 if ( my_selected_program >= my_programmas.Count )
		 {
			my_selected_program = 0;
		 }
		}

		/// <summary>
		/// Importeer een de geselecteerde programa's.
		/// </summary>
		public void import_selected_programs ()
		{
			foreach( Fortius.core.catalyst.SingleRoute the_programma in my_selected_programms)
			{
				Fortius.core.catalyst.Catalyst.instance().add_program_no_crc( the_programma );
				// The program is registered with Catalyst before it is saved.
				the_programma.save();
			}
			my_selected_programms = new ArrayList();
		}

		/// <summary>
		/// Exporteer een de geselecteerde programma's.
		/// </summary>
		public void export_selected_programs ()
		{
		 foreach ( Fortius.core.catalyst.SingleRoute the_programma in my_selected_programms )
		 {
			FortiusDevice.instance().get_fortius_device().upload_program ( the_programma.to_prog_struct() );
		 }
		 my_selected_programms = new ArrayList();
		}
		/// <summary>
		/// Geef aan of een bepaald programma geselecteerd is
		/// </summary>
		public bool programma_is_selected ( Fortius.core.catalyst.SingleRoute programma )
		{
			foreach ( Fortius.core.catalyst.SingleRoute the_programma in my_selected_programms )
			{
				if ( the_programma == programma )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Verwijder een programmas.
		/// </summary>
		public void remove_programma(Fortius.core.catalyst.TrainRoute.Type type, int  pos)
		{
			int count_of_type = 0;
			foreach ( Fortius.core.catalyst.SingleRoute the_programma in my_programmas )
			{
				if ( the_programma.get_type() == type && !programma_is_selected ( the_programma ) )
				{
					if ( count_of_type == pos )
					{
						// Removes by name on the trainer, then reloads the list, so the positions
						// of the remaining programs may shift.
						FortiusDevice.instance().get_fortius_device().remove_program ( the_programma.get_name() );
						read_programs();
						return;
					}
					count_of_type ++;
				}
			}
		}

		/// <summary>
		/// Vraag de lijst met opponents op van de trainer.
		/// </summary>
		public void read_opponents ()
		{
		 // Users and programs are refreshed too, because imports and exports of opponents refer to
		 // them.
		 read_users();
		 read_programs();
			my_opponents = new ArrayList();
		 System.Collections.ArrayList all_opponents = FortiusDevice.instance().get_fortius_device().get_trips();
		 // groepeer alle opponents naar tijd
			foreach(Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripHdr the_trip_header in all_opponents)
			{
				bool found = false;
				for ( int i = 0; i < my_opponents.Count && !found; i ++ )
				{
					Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripHdr one_of_the_opponents = (Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripHdr) my_opponents[i];
					if ( is_more_recent ( the_trip_header, one_of_the_opponents ) )
					{
						my_opponents.Insert ( i, the_trip_header );
						found = true;
					}
				}
				if ( !found )
				{
					my_opponents.Add( the_trip_header );
				}
			}
		}
		/// <summary>
		/// Bepaal of trip1 meer recent is dan trip 2
		/// </summary>
		protected bool is_more_recent ( Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripHdr trip1,
 									   					Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripHdr trip2 )
		{
		 // Compares year, month, day, hour, minute and second in turn. The first difference
		 // decides, and identical times return false.
		 if ( trip1.sStartDate.uiYear  > trip2.sStartDate.uiYear )
		 {
			return true;
		 }
		 if ( trip1.sStartDate.uiYear < trip2.sStartDate.uiYear )
		 {
			return false;
		 }
		 if ( trip1.sStartDate.ucMonth  > trip2.sStartDate.ucMonth )
		 {
			return true;
		 }
		 if ( trip1.sStartDate.ucMonth < trip2.sStartDate.ucMonth )
		 {
			return false;
		 }
		 if ( trip1.sStartDate.ucDay  > trip2.sStartDate.ucDay )
		 {
			return true;
		 }
		 if ( trip1.sStartDate.ucDay < trip2.sStartDate.ucDay )
		 {
			return false;
		 }
		 if ( trip1.sStartTime.ucHour  > trip2.sStartTime.ucHour )
		 {
			return true;
		 }
		 if ( trip1.sStartTime.ucHour < trip2.sStartTime.ucHour )
		 {
			return false;
		 }
		 if ( trip1.sStartTime.ucMin  > trip2.sStartTime.ucMin )
		 {
			return true;
		 }
		 if ( trip1.sStartTime.ucMin < trip2.sStartTime.ucMin )
		 {
			return false;
		 }
		 if ( trip1.sStartTime.ucSec  > trip2.sStartTime.ucSec )
		 {
			return true;
		 }
		 if ( trip1.sStartTime.ucSec < trip2.sStartTime.ucSec )
		 {
			return false;
		 }
		 return false;
		}
		/// <summary>
		/// Vraag de te exporteren opponenten in "te sturen"-formaat.
		/// </summary>
		public System.Collections.ArrayList get_opponents ()
		{
			return my_opponents;
		}
		/// <summary>
		/// Vraag de geselecteerde opponenten.
		/// </summary>
		public System.Collections.ArrayList get_selected_opponents()
		{
			return my_selected_opponents;
		}
		/// <summary>
		/// Reinig de lijst met opponenten.
		/// </summary>
		public void clear_selected_opponents()
		{
			my_selected_opponents = new ArrayList();
		}
		/// <summary>
		/// Selecteer opponents door het volledige trip-object te geven.
		/// </summary>
		public void add_selected_opponent ( Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripMax trip, Fortius.core.user.User usr, Fortius.core.catalyst.SingleRoute prog )
		{
			add_selected_user ( usr );
			add_selected_program ( prog );
			// trip is a struct passed by value, so these assignments change only the copy that is
			// stored in the list below.
			trip.sTripHdr.sProg = prog.to_prog_struct();
			// The user struct is built with team id 0; export_selected_opponents sets the team id
			// of this team again before upload.
			trip.sTripHdr.sUser = usr.to_user_struct(0);
			trip.sTripHdr.sTeam.szTeamName = usr.get_team_name();
			// Contains on a boxed struct compares field values, so a trip with identical content
			// is not added twice.
			if ( !my_selected_opponents.Contains( trip ) )
			{
				my_selected_opponents.Add(trip);
			}
		}
		public void select_opponent ( int i )
		{
			Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripHdr the_trip_header = (Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripHdr) my_opponents[i];
			// Only the header is filled. The full trip data is fetched from the trainer by name at
			// import time.
			Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripMax the_trip = new Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripMax ();
			the_trip.sTripHdr = the_trip_header;
			if ( !my_selected_opponents.Contains( the_trip ) )
			{
				my_selected_opponents.Add(the_trip);
			}
		}
		/// <summary>
		/// Geef aan dat een bepaalde opponent is geselecteerd.
		/// </summary>
		public bool opponent_is_selected ( Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripHdr hdr )
		{
			foreach ( Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripMax trip in my_selected_opponents )
			{
				// A selection is identified by trip name plus start date and time, not by object
				// identity.
				if ( hdr.szTripName == trip.sTripHdr.szTripName &&
					  hdr.sStartDate.Equals (trip.sTripHdr.sStartDate) &&
					  hdr.sStartTime.Equals (trip.sTripHdr.sStartTime) )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Deselecteer een bepaalde opponent.
		/// </summary>
		public void deselect_opponent(int i)
		{
			my_selected_opponents.RemoveAt(i);
		}
		public void remove_opponent_for_export_at ( int i )
		{
			System.Diagnostics.Trace.Assert ( i >= 0 && i < my_selected_opponents.Count );
			my_selected_opponents.RemoveAt ( i );
		}
		/// <summary>
		/// De te exporteren opponenten in "te sturen"-formaat.
		/// </summary>
		public System.Collections.ArrayList get_opponents_for_export ()
		{
			return my_selected_opponents;
		}

		/// <summary>
		/// Importeer de geselecteerde opponents.
		/// Hij haalt hem uit de fortius en maakt ze tot een BrarelioUsbDllWrapper.tBrarelioUSB_TripMax zodat ze in een *.cof-file
		/// opgeslagen kunnen worden.
		/// </summary>
		public void import_selected_opponents ()
		{
			foreach ( Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripMax trip in my_selected_opponents )
			{
				// Fetches the full trip from the trainer; the selected entry may hold only a
				// header.
				Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripMax trip2 = FortiusDevice.instance().get_fortius_device().get_trip ( trip.sTripHdr.szTripName );
				// Appends ".cof" only when the name lacks it, so the file never ends in
				// ".cof.cof".
				if ( trip.sTripHdr.szTripName.EndsWith( ".cof" ) )
				{
		   	Fortius.brarelio.CatalystOpponent.save ( "cosmos\\runs\\" + trip.sTripHdr.szTripName, trip2 );
				}
				else
				{
		   	Fortius.brarelio.CatalystOpponent.save ( "cosmos\\runs\\" + trip.sTripHdr.szTripName + ".cof", trip2 );
				}
				// Only riders unknown to UserManager are queued for import, so existing users are
				// not overwritten.
				if ( Fortius.core.user.UserManager.instance().get_user( trip2.sTripHdr.sUser.szUserName ) == null )
				{
					select_user ( trip2.sTripHdr.sUser.szUserName );
				}
				// select_program falls back to index 0 when the name is not found, so the program is
				// queued only when its name matches.
				select_program ( trip2.sTripHdr.sProg.sHdr.szProgName );
				if ( get_selected_program () != null && get_selected_program ().get_name() == trip2.sTripHdr.sProg.sHdr.szProgName )
				{
					add_selected_program( this.get_selected_program () );
				}
			}
			// Users and programs are imported after all trips are processed, so every rider and
			// program a trip refers to is present.
			my_selected_opponents.Clear();
			import_selected_users ();
			import_selected_programs ();
		}

		/// <summary>
		/// Export de geselecteerde opponents.
		/// </summary>
		public void export_selected_opponents ()
		{
			// Users and programs go to the trainer before the trips that refer to them.
			export_selected_users ();
			export_selected_programs();
		 foreach ( Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripMax trip in my_selected_opponents )
		 {
			// foreach variables are read-only, so the struct is copied before its team ids are
			// changed.
			Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripMax the_trip = trip;
			the_trip.sTripHdr.sUser.ucTeamId = (byte) this.get_id_of_team ( the_trip.sTripHdr.sTeam.szTeamName );
			the_trip.sTripHdr.sTeam.ucTeamId = the_trip.sTripHdr.sUser.ucTeamId;
			 FortiusDevice.instance ().get_fortius_device ().upload_trip ( the_trip );
		 }
			my_selected_opponents.Clear();
		}

		/// <summary>
		/// Wis de lijsten met te exporteren users, programmas en opponents.
		/// </summary>
		public void clear_selected()
		{
			my_selected_users = new ArrayList();
			my_selected_programms = new ArrayList();
			my_selected_opponents = new ArrayList();
		}

		/// <summary>
		/// Verwijder een opponent.
		/// </summary>
		public void remove_opponent(int i)
		{
		 Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripHdr hdr = (Fortius.brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_TripHdr) my_opponents[i];
		 // Removes the trip from the trainer before dropping it from the local list, so the local
		 // list is unchanged if that call throws.
		 FortiusDevice.instance().get_fortius_device().remove_trip ( hdr.szTripName );
		 my_opponents.RemoveAt(i);
		}
		/// <summary>
		/// Geeft het percentage vrij geheugen aan.
		/// </summary>
		public int get_free_memory()
		{
			// Converts free bytes to a whole percentage of 1044104 bytes. The multiplication comes
			// first so integer division does not truncate to 0; for example, 522052 free bytes
			// gives 50.
			return FortiusDevice.instance().get_fortius_device().get_free_memory() * 100 / 1044104;
		}

	} // Cosmos
} // end namespace
