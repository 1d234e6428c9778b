/*
 * Lists the Cosmos export choices and switches to the matching export screen for user options,
 * programs or scores, or closes. Each restart refreshes a text box with the Cosmos free-memory
 * percentage.
 */
using ralsavik.gui;
using Fortius.core.cosmos;

namespace Fortius.screen.cosmos
{
	/// <summary>
	///	Export screen for Cosmos protocol
	/// </summary>
	public class ScreenCosmosExport : UIScreen
	{
		/// <summary>
		/// Rebuilt on every restart with the current free-memory figure.
		/// </summary>
		protected ContentBox my_info;

		public ScreenCosmosExport() : base()
		{
		}

		public override bool Init ()
		{
			if (!Init(Language.get_text("cosmosexport.naam")))
				return false;

			PushButton l_opties_button = add_push_button(Language.get_text("cosmosexport.knop.0"));
			l_opties_button.on_activate += new Component.ButtonActivate(on_opties);

			PushButton l_programmas_button = add_push_button(Language.get_text("cosmosexport.knop.1"));
			l_programmas_button.on_activate += new Component.ButtonActivate(on_programmas);

			PushButton l_scores_button = add_push_button(Language.get_text("cosmosexport.knop.2"));
			// The handler named on_training opens the scores export screen.
			l_scores_button.on_activate += new Component.ButtonActivate(on_training);

			PushButton l_open_button = add_push_button(Language.get_text("cosmosexport.knop.3"));
			l_open_button.on_activate += new Component.ButtonActivate(on_close);

			my_info = new ContentBox(70, 600);
			add_control(my_info);

			my_is_init = true;
			return true;
		}

		public override void restart()
		{
			// The base restart runs first, then the text is rebuilt from scratch.
			base.restart();

			my_info.clear_text();
			// get_free_memory's result is shown as a percentage after leading spaces; the second
			// line has an empty label and a value made only of spaces.
			my_info.add_text(Language.get_text("cosmos.info.0"), "       " + Cosmos.instance().get_free_memory().ToString() + "%");
			my_info.add_text("", "                    ");
		}

		protected void on_opties()
		{
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_user_export_screen);
		}

		protected void on_programmas()
		{
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_program_export_screen);
		}

		protected void on_training()
		{
			MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_scores_export_screen);
		}
	}
}
