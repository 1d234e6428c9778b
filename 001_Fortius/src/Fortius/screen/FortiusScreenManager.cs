/*
 * Creates one instance of every application screen and registers each with the base ScreenManager
 * when the manager is constructed. The screens sit in public fields so other code can reach a
 * specific screen directly through this manager. Field initializers run before the constructor
 * body, so every screen object already exists by the time it is passed to add_screen. Adding a
 * screen therefore takes two edits: a field here and a matching registration call in the
 * constructor.
 */
using Microsoft.DirectX.Direct3D;
using system = System;
using Fortius.screen.vr;
using Fortius.screen.catalyst;
using Fortius.screen.cosmos;
using Fortius.screen.rlv;
using Fortius.screen.user;
using Fortius.screen.multi;

using ralsavik.gui;

namespace Fortius.screen
{
	/// <summary>
	/// Each of the 40 screen fields below is constructed once per manager and matched by exactly
	/// one add_screen call in the constructor. A field without a call would exist but never be
	/// handed to the base class.
	/// </summary>
	public class FortiusScreenManager : ScreenManager
	{
		public ScreenMain my_main_screen = new ScreenMain();
		public ScreenInfo my_info_screen = new ScreenInfo();
		public ScreenSystemOptions my_sysops_screen = new ScreenSystemOptions();
		public ScreenCalibration my_calibration_screen = new ScreenCalibration();
		public ScreenSoldeTro my_soldetro_screen = new ScreenSoldeTro();
		/// <summary>
		/// Both catalyst and rlv define a MainScreen class, and below a MultisessionScreen class.
		/// These types are written with their namespace prefix so the two imported namespaces do
		/// not make the name ambiguous.
		/// </summary>
		public catalyst.MainScreen my_catalyst_screen = new catalyst.MainScreen();
		public rlv.MainScreen my_video_screen = new rlv.MainScreen();
		public ScreenCosmos my_cosmos_screen = new ScreenCosmos();
		public ScreenVrSettings my_soldetro_settings = new ScreenVrSettings();
		public Screen3DSettings my_3d_settings = new Screen3DSettings();
		public ScreenParcours my_parcours = new ScreenParcours();
		public ScreenWeatherSettings my_weather_settings = new ScreenWeatherSettings();
		public SelectScreen my_video_select_screen = new SelectScreen();
		public ScreenCosmosImport my_cosmos_import_screen = new ScreenCosmosImport();
		public ScreenCosmosExport my_cosmos_export_screen = new ScreenCosmosExport();
		public ScreenUserSelectImport my_user_import_screen = new ScreenUserSelectImport();
		public ScreenUserSelectExport my_user_export_screen = new ScreenUserSelectExport();
		public ScreenProgramSelectImport my_program_import_screen = new ScreenProgramSelectImport();
		public ScreenProgramSelectExport my_program_export_screen = new ScreenProgramSelectExport();
		public ScreenScoresSelectImport my_score_import_screen = new ScreenScoresSelectImport();
		public ScreenScoresSelectExport my_scores_export_screen = new ScreenScoresSelectExport();
		public ScreenCatnVidSettings my_catnvid_settings = new ScreenCatnVidSettings();
		public ScreenUserOptions my_user_options = new ScreenUserOptions();
		public ScreenIdCard my_id_card = new ScreenIdCard();
		public ScreenClothing my_outfit_screen = new ScreenClothing();
		public ScreenClothingNew my_new_outfit_screen = new ScreenClothingNew();
		public ScreenOpponents my_opponents_screen = new ScreenOpponents();
		public ScreenTeam my_team_screen = new ScreenTeam();
		public ScreenTrainProgram my_train_program = new ScreenTrainProgram();
		public ScreenTrainProgramNew my_new_train_program = new ScreenTrainProgramNew();
		public rlv.MultisessionScreen my_rlv_multi_screen = new rlv.MultisessionScreen();
		public catalyst.MultisessionScreen my_cat_multi_screen = new catalyst.MultisessionScreen();
		/// <summary>
		/// The multi_ prefix is only part of these field names and changes nothing about how they
		/// are created or registered.
		/// </summary>
		public ScreenRegistration multi_register_screen = new ScreenRegistration();
		public ScreenWebLan multi_weblan_screen = new ScreenWebLan();
		public ScreenApplications multi_apps_screen = new ScreenApplications();
		public ScreenWebConnectOnce multi_once_screen = new ScreenWebConnectOnce();
		public ScreenJoinStart multi_joinstart_screen = new ScreenJoinStart();
		public ScreenJoinServer multi_joinserver_screen = new ScreenJoinServer();
		public ScreenServer multi_server_screen = new ScreenServer();
		public ScreenStartServer multi_startserver_screen = new ScreenStartServer();

		public FortiusScreenManager()
		{
			// Registration follows field declaration order. A new screen appended to the fields
			// should be appended here too, so the two lists can be compared line by line.
			add_screen(my_main_screen);
			add_screen(my_info_screen);
			add_screen(my_sysops_screen);
			add_screen(my_calibration_screen);
			add_screen(my_soldetro_screen);
			add_screen(my_catalyst_screen);
			add_screen(my_video_screen);
			add_screen(my_cosmos_screen);
			add_screen(my_soldetro_settings);
			add_screen(my_3d_settings);
			add_screen(my_parcours);
			add_screen(my_weather_settings);
			add_screen(my_video_select_screen);
			add_screen(my_cosmos_import_screen);
			add_screen(my_cosmos_export_screen);
			add_screen(my_user_import_screen);
			add_screen(my_user_export_screen);
			add_screen(my_program_import_screen);
			add_screen(my_program_export_screen);
			add_screen(my_score_import_screen);
			add_screen(my_scores_export_screen);
			add_screen(my_catnvid_settings);
			add_screen(my_user_options);
			add_screen(my_id_card);
			add_screen(my_outfit_screen);
			add_screen(my_new_outfit_screen);
			add_screen(my_opponents_screen);
			add_screen(my_team_screen);
			add_screen(my_train_program);
			add_screen(my_new_train_program);
			add_screen(my_rlv_multi_screen);
			add_screen(my_cat_multi_screen);
			add_screen(multi_register_screen);
			add_screen(multi_weblan_screen);
			add_screen(multi_apps_screen);
			add_screen(multi_once_screen);
			add_screen(multi_joinstart_screen);
			add_screen(multi_joinserver_screen);
			add_screen(multi_server_screen);
			add_screen(multi_startserver_screen);
		}
	}
}
