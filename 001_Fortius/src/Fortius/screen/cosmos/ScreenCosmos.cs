using ralsavik.gui;
using Fortius.core;
using Fortius.core.user;
using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace Fortius.screen.cosmos
{
	/// <summary>
	///	Main screen for Cosmos menu
	/// </summary>
	public class ScreenCosmos : UIScreen
	{
		/// <summary>
		/// Kept as fields so that draw can enable or disable them on every frame.
		/// </summary>
		protected PushButton my_import_button;
		protected PushButton my_export_button;
		protected ContentBox my_info;
		
		/// <summary>
		/// Icon set used by draw for the connection status; it is loaded in Init.
		/// </summary>
		protected Icons my_icons = new Icons();

		public ScreenCosmos () : base()
		{
		}

		public override bool Init ()
		{
			if (!Init(Language.get_text("cosmos.naam")))
				return false;

			my_import_button = add_push_button(Language.get_text("cosmos.knop.0"));
			my_import_button.on_activate += new Component.ButtonActivate(on_import);

			my_export_button = add_push_button(Language.get_text("cosmos.knop.1"));
			my_export_button.on_activate += new Component.ButtonActivate(on_export);

			PushButton l_training_button = add_push_button(Language.get_text("cosmos.knop.2"));
			l_training_button.on_activate += new Component.ButtonActivate(on_training);

			// Push button - open screen for settings.
			PushButton l_open_button = add_push_button(Language.get_text("cosmos.knop.3"));
			l_open_button.on_activate += new Component.ButtonActivate(on_opties);

			// Push button - close screen.
			PushButton l_close_button = add_push_button(Language.get_text("cosmos.knop.4"));
			l_close_button.on_activate += new Component.ButtonActivate(on_close);

			my_info = new ContentBox(70, 600);
			add_control(my_info);

			my_icons.init();

			my_is_init = true;
			return true;
		}

		public override void restart()
		{
			// The text is rebuilt before base.restart runs.
			update_info();
			base.restart();
		}

		protected void update_info()
		{
			// Cleared first, because draw calls this on every frame and would otherwise append the
			// same lines again.
			my_info.clear_text();
			my_info.add_text(Language.get_text("hoofdveld.info.0"), UserManager.instance().current_user.name);
			my_info.add_text(Language.get_text("hoofdveld.info.1"), UserManager.instance().current_user.team_name);
			// The device checks run in a fixed order, and the first connected device names the
			// hardware line; if none is connected, the value is a single space.
			if (MenuApp.instance().get_fortius_device().fortius_is_connected()) // fortius is connected
				my_info.add_text(Language.get_text("hoofdveld.info.2"), " Fortius");
			else if (MenuApp.instance().get_fortius_device().soldetro_is_connected()) // i-magic is connected
				my_info.add_text(Language.get_text("hoofdveld.info.2"), " i-Magic");
			else if (Fortius.core.cosmos.Cosmos.instance().is_connected()) // cosmos is found and connected
				my_info.add_text(Language.get_text("hoofdveld.info.2"), " Cosmos");
			else // no hardware recognised
				my_info.add_text(Language.get_text("hoofdveld.info.2"), " ");
		}

		public override void draw(Device device)
		{
			// Refreshed on every frame, not only on restart.
			update_info();

			if (Fortius.core.cosmos.Cosmos.instance().is_connected())
			{
				my_import_button.enable(true);
				my_export_button.enable(true);
			}
			else
			{
				my_import_button.enable(false);
				my_export_button.enable(false);
			}

			// The base screen is drawn before the icon, so the icon ends up on top.
			base.draw(device);

			// Display status of connection.
			Point l_pos = my_info.get_line_pos(2);
			if (MenuApp.instance().get_fortius_device().soldetro_is_connected() 
				|| MenuApp.instance().get_fortius_device().fortius_is_connected()
				|| Fortius.core.cosmos.Cosmos.instance().is_connected())
				my_icons.draw(3, l_pos.X - 30, l_pos.Y + 6);
			else
				my_icons.draw(0, l_pos.X - 30, l_pos.Y + 6);
		}

		protected void on_import()
		{
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_cosmos_import_screen);
		}

		protected void on_export()
		{
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_cosmos_export_screen);
		}

		protected void on_training()
		{
			// Sets both static flags on catalyst.ScreenTrainProgram to false before switching, so
			// values left there by another path don't carry over.
			catalyst.ScreenTrainProgram.my_show_freeride = false;
			catalyst.ScreenTrainProgram.my_is_in_catalyst = false;
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_train_program);
		}

		protected void on_opties()
		{
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_user_options);
		}
	}
}
