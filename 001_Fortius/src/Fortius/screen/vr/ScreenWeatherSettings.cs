/*
 * Edits the weather for the current terrain (wind direction, wind speed, weather type, day or
 * night) and saves it in CoreSettings. Init builds four select buttons and a close button, and
 * highlighting a button shows its help text. Each restart loads the saved values and shows only
 * the controls that fit the selected terrain. On close the values are written back and saved to
 * the registry, and the terrain is reloaded only when day/night changed.
 */
using System.Windows.Forms;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.AudioVideoPlayback;

using ralsavik.gui;

using Fortius.core;
using Fortius.core.vr;
using Fortius.screen;

namespace Fortius.screen.vr {
/// <summary>
/// Weather settings
/// </summary>
public class ScreenWeatherSettings : UIScreen {
	protected InfoBox my_info;
	protected SelectButton my_winddirection;
	protected SelectButton my_windspeed;
	protected SelectButton my_weather;
	protected SelectButton my_day_night;
	protected PushButton my_close;
	/// <summary>
	/// Constructor
	/// </summary>
	public ScreenWeatherSettings() {
	}
	#region Screen overrides
	/// <summary>
	/// Initialize
	/// </summary>
	public override bool Init() {
		if (!Init(Language.get_text("weersinstellingen.naam"))) {
			return false;
		}
		
		// The 0,0 position is not final; restart calls reset_button_locations after the visibility
		// changes.
		my_day_night = new SelectButton(0, 0, Language.get_text("weersinstellingen.knop.3"));
		// restart feeds the stored setting to set_value and on_close stores get_value, so changing
		// the order or number of add_value calls changes what a saved setting means. This holds
		// for all four select buttons.
		my_day_night.add_value(Language.get_text("weersinstellingen.knop.3.select.0"));
		my_day_night.add_value(Language.get_text("weersinstellingen.knop.3.select.1"));
		add_button(my_day_night);
		my_day_night.on_highlight += new Component.ButtonHighlight(on_select_day_night);
		
		my_winddirection = new SelectButton(0, 0, Language.get_text("weersinstellingen.knop.0"));
		my_winddirection.add_value(Language.get_text("weersinstellingen.knop.0.select.0"));
		my_winddirection.add_value(Language.get_text("weersinstellingen.knop.0.select.1"));
		my_winddirection.add_value(Language.get_text("weersinstellingen.knop.0.select.2"));
		my_winddirection.add_value(Language.get_text("weersinstellingen.knop.0.select.3"));
		my_winddirection.add_value(Language.get_text("weersinstellingen.knop.0.select.4"));
		my_winddirection.add_value(Language.get_text("weersinstellingen.knop.0.select.5"));
		my_winddirection.add_value(Language.get_text("weersinstellingen.knop.0.select.6"));
		my_winddirection.add_value(Language.get_text("weersinstellingen.knop.0.select.7"));
		add_button(my_winddirection);
		my_winddirection.on_highlight += new Component.ButtonHighlight(on_select_winddirection);
		
		my_windspeed = new SelectButton(0, 0, Language.get_text("weersinstellingen.knop.1"));
		my_windspeed.add_value(Language.get_text("weersinstellingen.knop.1.select.0"));
		my_windspeed.add_value(Language.get_text("weersinstellingen.knop.1.select.1"));
		my_windspeed.add_value(Language.get_text("weersinstellingen.knop.1.select.2"));
		my_windspeed.add_value(Language.get_text("weersinstellingen.knop.1.select.3"));
		add_button(my_windspeed);
		my_windspeed.on_highlight += new Component.ButtonHighlight(on_select_windspeed);

		
		my_weather = new SelectButton(0, 0, Language.get_text("weersinstellingen.knop.2"));
		my_weather.add_value(Language.get_text("weersinstellingen.knop.2.select.0"));
		my_weather.add_value(Language.get_text("weersinstellingen.knop.2.select.1"));
		my_weather.add_value(Language.get_text("weersinstellingen.knop.2.select.2"));
		my_weather.add_value(Language.get_text("weersinstellingen.knop.2.select.3"));
		my_weather.add_value(Language.get_text("weersinstellingen.knop.2.select.4"));
		add_button(my_weather);
		my_weather.on_highlight += new Component.ButtonHighlight(on_select_weather);
		
		my_close = add_push_button(Language.get_text("weersinstellingen.knop.4"));
		my_close.on_activate += new Component.ButtonActivate(on_close);
		// Highlighting close runs on_select_close, which hides and clears the info box.
		my_close.on_highlight += new Component.ButtonHighlight(on_select_close);
		
		my_info = new InfoBox(70, 100, 160, 500, 300, true);
		// The box starts empty; a highlight handler gives it text and an icon.
		my_info.set_text("");
		add_control(my_info);
		my_is_init = true;
		return true;
	}
	/// <summary>
	/// Restart
	/// </summary>
	public override void restart() {
		// The controls are reloaded from CoreSettings on every restart, so they always start from
		// the last saved values.
		my_winddirection.set_value(CoreSettings.instance().my_soldetro_winddirection);
		my_windspeed.set_value(CoreSettings.instance().my_soldetro_windspeed);
		my_weather.set_value(CoreSettings.instance().my_soldetro_weather);
		my_day_night.set_value(CoreSettings.instance().my_soldetro_day_night);
		Terrain terrain = VirtualReality.instance().selected_terrain;
		// Day/night is offered only when the terrain has a night map.
		if (terrain.has_night_map()) {
			my_day_night.set_visible(true);
		}
		else {
			my_day_night.set_visible(false);
		}

		// If a terrain is indoor, all three outdoor controls are hidden, whatever their saved
		// values.
		if (terrain.is_indoor()) {
			// for indoor terrain, there is no need to set wind direction.
			my_winddirection.set_visible(false);
			my_windspeed.set_visible(false);
			my_weather.set_visible(false);
		}
		else {
			my_winddirection.set_visible(true);
			my_windspeed.set_visible(true);
			my_weather.set_visible(true);
			// While a route is selected, wind direction and speed stay visible but cannot be
			// changed.
			if (VirtualReality.instance().selected_route == null) {
				my_winddirection.enable (true);
				my_windspeed.enable (true);
			}
			else {
				my_winddirection.enable (false);
				my_windspeed.enable (false);
			}
		}
			
		// Runs after every visibility change and before base.restart.
		reset_button_locations();
		base.restart();
		// Puts the starting highlight on close.
		select(my_close);
	}
	#endregion //Screen overrides

	#region Events
	protected void on_select_winddirection() {
		my_info.set_visible(true);
		my_info.set_text(Language.get_text("weersinstellingen.knop.0.info"));
		my_info.set_icon(1);
	}
	protected void on_select_windspeed() {
		my_info.set_visible(true);
		my_info.set_text(Language.get_text("weersinstellingen.knop.1.info"));
		my_info.set_icon(7);
	}
	protected void on_select_weather() {
		my_info.set_visible(true);
		my_info.set_text(Language.get_text("weersinstellingen.knop.2.info"));
		my_info.set_icon(3);
	}
	protected void on_select_day_night() {
		my_info.set_visible(true);
		my_info.set_text(Language.get_text("weersinstellingen.knop.3.info"));
		my_info.set_icon(9);
	}
	protected void on_select_close() {
		my_info.set_visible(false);
		my_info.set_text("");
		my_info.set_icon(-1);
	}

	protected override void on_close() {
		CoreSettings.instance().my_soldetro_winddirection = my_winddirection.get_value();
		CoreSettings.instance().my_soldetro_windspeed = my_windspeed.get_value();
		CoreSettings.instance().my_soldetro_weather = my_weather.get_value();
		// The old value is compared before it is overwritten; saving the same value skips the
		// terrain reload.
		if (CoreSettings.instance().my_soldetro_day_night != my_day_night.get_value()) {
			// Day-Night status has changed, need to reload terrain
			CoreSettings.instance().my_soldetro_day_night = my_day_night.get_value();
			// Reloading the terrain lets a day/night change take effect.
			MenuApp.instance().my_screenmanager.my_parcours.reload_terrain();
		}
		// The values are written to the registry on every close, changed or not.
		CoreSettings.instance().write_soldetro_to_registry();
		MenuApp.instance().set_screen(MenuApp.instance().my_screenmanager.my_soldetro_screen);
		// my_prev_screen is set only after switching to the soldetro screen.
		my_prev_screen = MenuApp.instance().my_screenmanager.my_main_screen;
	}
	#endregion //Events
}
}
