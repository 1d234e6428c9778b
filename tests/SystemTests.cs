using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Microsoft.Win32;
using Xunit;
using static Fortius.Tests.TestFolders;

using Fortius;
using Fortius.brarelio;
using Fortius.core;
using Fortius.screen;
using ralsavik;
using ralsavik.gui;

namespace Fortius.Tests
{
	/// <summary>
	/// System options, brake calibration and info, driven through the program's screens in the
	/// test's output folder (the run folder of the build, with the device stand-in).
	/// </summary>
	[Collection("current folder")]
	public class SystemTests
	{
		const string GLOBAL_KEY = @"Software\Brarelio\Fortius\GlobalSettings";

		private static string text(string id)
		{
			return Language.get_text(id);
		}

		// Options changed on the screen are written when it closes and at the program's end, and
		// the next start reads them back; the new language's texts are loaded at once.
		[Fact]
		public void Options_are_saved_and_read_back_at_the_next_start()
		{
			MenuApp m = TestFolders.start_program();
			// the program's files, as a new language makes every screen again from them
			string dir = TestFolders.make_run_folder("catalyst\\programs", "catalyst\\runs");
			string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fortius");
			foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
			{
				string copy = "fortius" + file.Substring(data.Length);
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				if (!File.Exists(copy))
					File.Copy(file, copy);
			}
			RegistryKey key = Registry.LocalMachine.CreateSubKey(GLOBAL_KEY);
			object[] old = { key.GetValue("Language"), key.GetValue("WeightType"), key.GetValue("DistanceType"), key.GetValue("ShowCatalyst") };
			// catalyst installed: the screens have the wheel circumference button
			key.SetValue("ShowCatalyst", 1);
			m.init_screens();
			FieldInfo wrapper = typeof(FortiusDevice).GetField("my_fortius_device", ANY);
			object device = wrapper.GetValue(FortiusDevice.instance());
			try
			{
				ScreenSystemOptions options = m.my_screenmanager.my_sysops_screen;
				m.to_screen(options);
				call(options, "on_change_language", 1);
				call(options, "on_change_speed", 1);
				call(options, "on_change_weight", 1);
				call(options, "on_close");
				Assert.Equal("Systeemopties", text("systeemopties.naam"));
				// without a brake (a wrapper that never opens the device) the wheel circumference goes
				// km/h -> mph -> km/h back to the same mm
				wrapper.SetValue(FortiusDevice.instance(), FormatterServices.GetUninitializedObject(typeof(BrarelioUsbDllWrapper)));
				options = m.my_screenmanager.my_sysops_screen;
				m.to_screen(options);
				options.draw(MenuApp.GetDevice());
				call(options, "on_change_speed", 0);
				call(options, "on_change_speed", 1);
				call(options, "on_change_speed", 0);
				ValueButton wheel = (ValueButton)field(typeof(ScreenSystemOptions), options, "my_scalingfactor");
				Assert.Equal(CoreSettings.instance().my_system_options.my_wheellength, wheel.get_value());
				call(options, "on_change_speed", 1);
				// the VR switches while the VR program has not written its registry key
				Registry.LocalMachine.DeleteSubKeyTree(@"Software\Brarelio\Fortius\soldeTro", false);
				Func<int[]> vr = () => { CoreSettings c = CoreSettings.instance(); return new int[] { c.my_soldetro_collisions, c.my_soldetro_cyclist_pos, c.my_soldetro_traininginfo, c.my_soldetro_guide, c.my_soldetro_steer }; };
				int[] switches = vr();
				CoreSettings.instance().save();

				CoreSettingsReset.reset();
				SysteemOpties read = CoreSettings.instance().my_system_options;
				Assert.Equal("nl", read.my_language);
				Assert.True(read.my_is_in_miles);
				Assert.True(read.my_is_in_lbs);
				Assert.Equal(switches, vr());
			}
			finally
			{
				wrapper.SetValue(FortiusDevice.instance(), device);
				TestFolders.leave_run_folder(dir);
				string[] names = { "Language", "WeightType", "DistanceType", "ShowCatalyst" };
				for (int i = 0; i < names.Length; i++)
				{
					if (old[i] == null) key.DeleteValue(names[i], false);
					else key.SetValue(names[i], old[i]);
				}
				CoreSettingsReset.reset();
				m.init_screens();
			}
		}

		// Info shows the versions of versions.txt, and hands help, readme and web site to the
		// desktop's opener; a help file that is missing shows the screen's message instead.
		[Fact]
		public void Info_shows_versions_and_opens_help_readme_and_site()
		{
			MenuApp m = TestFolders.start_program();
			ScreenInfo info = m.my_screenmanager.my_info_screen;
			m.to_screen(info);
			object box = field(typeof(ScreenInfo), info, "my_info");
			ArrayList topics = (ArrayList)field(typeof(ContentBox), box, "my_topics");
			ArrayList texts = (ArrayList)field(typeof(ContentBox), box, "my_texts");
			Assert.Equal(text("info.info.1"), topics[1]);
			Assert.Equal("Fortius", texts[0]);
			Assert.Equal("1.0.0", texts[1]);

			// the opener as the start script installs it: the recorder run by a script on the PATH
			string language = CoreSettings.instance().my_system_options.my_language;
			string help = "fortius\\help\\Fortius help - " + language + ".pdf";
			string readme = "fortius\\readme\\Readme Fortius - " + language + ".rtf";
			string dir = TestFolders.make_run_folder("fortius\\help", "fortius\\readme");
			File.WriteAllText(help, "");
			File.WriteAllText(readme, "");
			string path = Environment.GetEnvironmentVariable("PATH");
			Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
			try
			{
				TestFolders.install_recorder("xdg-open.exe");
				File.WriteAllText("xdg-open", "#!/bin/sh\nexec mono \"$(dirname \"$0\")/xdg-open.exe\" \"$@\"\n");
				System.Diagnostics.Process.Start("chmod", "+x xdg-open").WaitForExit();
				// one at a time: the recorders would write over each other
				call(info, "on_help");
				TestFolders.recorded(1);
				call(info, "on_readme");
				TestFolders.recorded(2);
				call(info, "on_brarelio");
				string opened = string.Join("\n", TestFolders.recorded(3));
				Assert.Contains(help, opened);
				Assert.Contains(readme, opened);
				Assert.Contains("http://www.brarelio.example", opened);
				Assert.Null(field(typeof(UIScreen), info, "my_dialog"));

				File.Delete(help);
				call(info, "on_help");
				Assert.Equal(text("info.info.12"), dialog_text(info));
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
				TestFolders.leave_run_folder(dir);
			}
		}

		// The analyser gets the settings in the registry, then is started.
		[Fact]
		public void Analyser_gets_the_settings_and_is_started()
		{
			MenuApp m = TestFolders.start_program();
			string dir = TestFolders.make_run_folder("analyser");
			RegistryKey key = Registry.LocalMachine.CreateSubKey(GLOBAL_KEY);
			key.DeleteValue("DistanceType", false);
			try
			{
				TestFolders.install_recorder("analyser\\analyser.exe");
				call(m.my_screenmanager.my_main_screen, "on_analyser");
				Assert.Equal("analyser.exe", Assert.Single(TestFolders.recorded(1)).Trim());
				Assert.Equal(CoreSettings.instance().my_system_options.my_is_in_miles ? 1 : 0, key.GetValue("DistanceType"));
			}
			finally
			{
				TestFolders.leave_run_folder(dir);
			}
		}

		// The stand-in runs its calibration through its states; the dialog shows each state's text,
		// success offers to save, and declining restores the value the brake had before.
		[Fact]
		public void Brake_calibration_reaches_success_and_restores_on_decline()
		{
			MenuApp m = TestFolders.start_program();
			BrarelioUsbDllWrapper device = m.get_fortius_device();
			device.SetCalValue(7);
			ScreenCalibration calibration = m.my_screenmanager.my_calibration_screen;
			m.to_screen(calibration);
			call(calibration, "on_activate_calibration");
			ArrayList shown = new ArrayList();
			for (int i = 0; i < 100 && !(bool)field(typeof(ScreenCalibration), calibration, "my_calibration_was_success"); i++)
			{
				calibration.draw(MenuApp.GetDevice());
				string shown_now = dialog_text(calibration);
				if (!shown.Contains(shown_now)) shown.Add(shown_now);
				Thread.Sleep(100);
			}
			Assert.Contains(shown.ToArray(), s => ((string)s).StartsWith(text("kalibratie.info.2") + " 30 "));
			Assert.Contains(text("kalibratie.info.6"), shown.ToArray());
			Assert.Contains(text("kalibratie.info.7"), shown.ToArray());
			Assert.Contains(text("kalibratie.info.8"), shown.ToArray());
			Assert.Equal(text("kalibratie.info.9") + " 104,0", shown[shown.Count - 1]);

			call(calibration, "on_ok");
			Assert.Equal(text("janeedialoog.dialoog.7"), dialog_text(calibration));
			call(calibration, "on_save_cancel");
			Assert.Equal(7, device.GetCalValue());
		}

		// A code the calibration run above does not reach, one that waits and one that ends it: the
		// text the screen shows for it, and whether it ends the calibration (OK button, no more
		// polling).
		[Theory]
		[InlineData(BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALSTAT_WAITSTOP, "kalibratie.info.1", false)]
		[InlineData(BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALERR_TIMEOUT, "kalibratie.info.10", true)]
		public void Calibration_code_shows_its_text(BrarelioUsbDllWrapper.TACXUSB_CALCODE code, string id, bool ends)
		{
			MenuApp m = TestFolders.start_program();
			BrarelioUsbDllWrapper device = m.get_fortius_device();
			ScreenCalibration calibration = m.my_screenmanager.my_calibration_screen;
			m.to_screen(calibration);
			call(calibration, "on_activate_calibration");
			// the device stops reporting; the screen sees the code as if the device had sent it
			device.StopCalibration();
			typeof(BrarelioUsbDllWrapper).GetField("my_calcode", ANY).SetValue(device, code);
			calibration.draw(MenuApp.GetDevice());

			Assert.StartsWith(text(id), dialog_text(calibration));
			PushButton ok = (PushButton)field(typeof(ScreenCalibration), calibration, "my_dialog_ok_button");
			Assert.Equal(ends ? "OK" : text("kalibratie.knop.4"), field(typeof(Button), ok, "my_caption"));
			Assert.Equal(ends ? BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALSTAT_NOCAL : code, device.get_calibration_code());
			Assert.Equal(code == BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALSTAT_SUCCESS, field(typeof(ScreenCalibration), calibration, "my_calibration_was_success"));
			call(calibration, "on_ok");
		}

		// Started from another folder, as a shortcut starts it, the program fixes the registry and
		// patches the velodrome from the VR program's folder beside it.
		[Fact]
		public void Start_from_another_folder_uses_the_program_folder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "fortius_test_" + Guid.NewGuid().ToString("N"));
			string track = Path.Combine(dir, "soldetro", "data", "track", "track_collision.cmc");
			string values = Path.Combine(dir, "registry", "LocalMachine", "software", "brarelio", "fortius", "globalsettings", "values.xml");
			Directory.CreateDirectory(Path.GetDirectoryName(track));
			Directory.CreateDirectory(Path.Combine(dir, "elsewhere"));
			File.WriteAllText(track, "");
			string built = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
			foreach (string file in Directory.GetFiles(built, "*", SearchOption.AllDirectories))
			{
				string copy = dir + file.Substring(built.Length);
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(dir, "Fortius.exe") + "\"");
			start.UseShellExecute = false;
			start.WorkingDirectory = Path.Combine(dir, "elsewhere");
			start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "registry");
			start.EnvironmentVariables["TMPDIR"] = dir;
			System.Diagnostics.Process program = System.Diagnostics.Process.Start(start);
			try
			{
				for (int i = 0; i < 200 && (File.Exists(track) || !File.Exists(values) || !File.ReadAllText(values).Contains("SoldetroPath")); i++)
					Thread.Sleep(100);
				Assert.False(File.Exists(track));
				Assert.Contains(Path.Combine(dir, "soldetro"), File.Exists(values) ? File.ReadAllText(values) : "");
			}
			finally
			{
				if (!program.HasExited)
					program.Kill();
				program.WaitForExit();
				Directory.Delete(dir, true);
			}
		}
	}
}
