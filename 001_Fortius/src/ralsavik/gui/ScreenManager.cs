using System.Collections;
using System.Threading;

namespace ralsavik.gui
{
	/// <summary>
	/// the ScreenManager manages all screens in the GUI system and which one is displayed
	/// </summary>
	public class ScreenManager
	{
		private ArrayList my_screens = new ArrayList();
		private UIScreen my_activescreen = null;
		/// <summary>
		/// normal constructor
		/// </summary>
		public ScreenManager()
		{
		}
		/// <summary>
		/// add a screen to the manager
		/// </summary>
		public void add_screen( UIScreen screen )
		{
			my_screens.Add( screen );
		}
		/// <summary>
		/// get the currently viewed screen
		/// </summary>
		public UIScreen get_active_screen()
		{
			return my_activescreen;
		}
		/// <summary>
		/// set the current screen to a particular screen in the managerese
		/// </summary>
		public bool set_screen( UIScreen screen )
		{
			// A screen that is not initialised is refused: false is returned and the active screen
			// stays unchanged.
			if( !screen.is_init() ) { return false; }
			my_activescreen = screen;
			my_activescreen.restart();	// this restart will cause that the user will always start at the 
											// toppest part of the screen.
			return true;
		}
		/// <summary>
		/// same as set_screen, but sets the proper transportation id's
		/// </summary>
		public bool to_screen( UIScreen screen )
		{
			// The previous screen is recorded even when set_screen refuses the switch. It is null
			// when no screen was active yet.
			screen.set_from_screen( my_activescreen );
			return set_screen( screen );
		}
		/// <summary>
		/// init all the screens
		/// </summary>
		public void init_all()
		{
			for( int i = 0; i < my_screens.Count; i++ )
			{
				((UIScreen)my_screens[i]).Init();
				// Sleep(0) gives up the rest of the time slice between screen inits.
				Thread.Sleep(0);

			}
		}
	}
}
