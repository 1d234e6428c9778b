using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Xunit;

using Fortius;
using Fortius.brarelio;
using Fortius.core;
using Fortius.screen;
using ralsavik;
using ralsavik.gui;

namespace Fortius.Tests
{
	/// <summary>
	/// Lets a test drop the settings singleton, so the next use reads them as a new start does.
	/// </summary>
	class FreshCoreSettings : CoreSettings
	{
		public static void forget() { the_singleton = null; }
	}

	/// <summary>
	/// System options, brake calibration and info, driven through the program's screens in the
	/// test's output folder (the run folder of the build, with the device stand-in).
	/// </summary>
	[Collection("current folder")]
	public class SystemTests
	{
		const BindingFlags ANY = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
		const string GLOBAL_KEY = @"Software\Brarelio\Fortius\GlobalSettings";

		internal static MenuApp start()
		{
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			MenuApp m = MenuApp.instance();
			if (m.my_screenmanager == null)
				m.Init();
			for (int i = 0; i < 50 && !m.get_fortius_device().interface_is_connected(); i++)
				Thread.Sleep(100);
			return m;
		}

		internal static object call(object screen, string method, params object[] args)
		{
			return screen.GetType().GetMethod(method, ANY).Invoke(screen, args);
		}

		internal static object field(Type type, object obj, string name)
		{
			return type.GetField(name, ANY).GetValue(obj);
		}

		internal static string dialog_text(UIScreen screen)
		{
			Dialog dialog = (Dialog)field(typeof(UIScreen), screen, "my_dialog");
			return dialog == null ? null : string.Join(" ", (string[])((ArrayList)field(typeof(Dialog), dialog, "my_text")).ToArray(typeof(string)));
		}

		private static string text(string id)
		{
			return Language.get_text(id);
		}

		// Options changed on the screen are written when it closes and at the program's end, and
		// the next start reads them back; the new language's texts are loaded at once.
		[Fact]
		public void Options_are_saved_and_read_back_at_the_next_start()
		{
			MenuApp m = start();
			string settings = File.ReadAllText("fortius\\settings.xml");
			RegistryKey key = Registry.LocalMachine.CreateSubKey(GLOBAL_KEY);
			object[] old = { key.GetValue("Language"), key.GetValue("WeightType"), key.GetValue("DistanceType") };
			try
			{
				ScreenSystemOptions options = m.my_screenmanager.my_sysops_screen;
				m.to_screen(options);
				call(options, "on_change_language", 1);
				call(options, "on_change_speed", 1);
				call(options, "on_change_weight", 1);
				call(options, "on_close");
				Assert.Equal("Systeemopties", text("systeemopties.naam"));
				CoreSettings.instance().save();

				FreshCoreSettings.forget();
				SysteemOpties read = CoreSettings.instance().my_system_options;
				Assert.Equal("nl", read.my_language);
				Assert.True(read.my_is_in_miles);
				Assert.True(read.my_is_in_lbs);
			}
			finally
			{
				File.WriteAllText("fortius\\settings.xml", settings);
				string[] names = { "Language", "WeightType", "DistanceType" };
				for (int i = 0; i < names.Length; i++)
				{
					if (old[i] == null) key.DeleteValue(names[i], false);
					else key.SetValue(names[i], old[i]);
				}
				FreshCoreSettings.forget();
				m.init_screens();
			}
		}

		private static string recorder(string dir, string name)
		{
			string log = Path.Combine(dir, "record.txt");
			File.WriteAllText(Path.Combine(dir, name), "#!/bin/sh\nprintf '%s\\n' \"$0 $*\" >> '" + log + "'\n");
			System.Diagnostics.Process.Start("chmod", "+x '" + Path.Combine(dir, name) + "'").WaitForExit();
			return log;
		}

		private static string wait_for(string file)
		{
			for (int i = 0; i < 50 && !File.Exists(file); i++)
				Thread.Sleep(100);
			Thread.Sleep(200);
			return File.Exists(file) ? File.ReadAllText(file) : "";
		}

		// Info shows the versions of versions.txt, and hands help, readme and web site to the
		// desktop's opener.
		[Fact]
		public void Info_shows_versions_and_opens_help_readme_and_site()
		{
			MenuApp m = start();
			string dir = Path.Combine(Path.GetTempPath(), "systest_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string log = recorder(dir, "xdg-open");
			string path = Environment.GetEnvironmentVariable("PATH");
			Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
			try
			{
				ScreenInfo info = m.my_screenmanager.my_info_screen;
				m.to_screen(info);
				object box = field(typeof(ScreenInfo), info, "my_info");
				ArrayList topics = (ArrayList)field(typeof(ContentBox), box, "my_topics");
				ArrayList texts = (ArrayList)field(typeof(ContentBox), box, "my_texts");
				Assert.Equal(text("info.info.1"), topics[1]);
				Assert.Equal("Fortius", texts[0]);
				Assert.Equal("1.0.0", texts[1]);

				call(info, "on_help");
				call(info, "on_readme");
				call(info, "on_brarelio");
				for (int i = 0; i < 50 && wait_for(log).Split('\n').Length < 4; i++)
					Thread.Sleep(100);
				string opened = wait_for(log);
				string language = CoreSettings.instance().my_system_options.my_language;
				Assert.Contains("fortius\\help\\Fortius help - " + language + ".pdf", opened);
				Assert.Contains("fortius\\readme\\Readme Fortius - " + language + ".rtf", opened);
				Assert.Contains("http://www.brarelio.example", opened);
				Assert.Null(field(typeof(UIScreen), info, "my_dialog"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
				Directory.Delete(dir, true);
			}
		}

		// The analyser gets the settings in the registry, then is started.
		[Fact]
		public void Analyser_gets_the_settings_and_is_started()
		{
			MenuApp m = start();
			bool made = !Directory.Exists("analyser");
			Directory.CreateDirectory("analyser");
			string log = recorder(Path.GetFullPath("analyser"), "analyser.exe");
			RegistryKey key = Registry.LocalMachine.CreateSubKey(GLOBAL_KEY);
			key.DeleteValue("DistanceType", false);
			try
			{
				call(m.my_screenmanager.my_main_screen, "on_analyser");
				Assert.Contains("analyser.exe", wait_for(log));
				Assert.Equal(CoreSettings.instance().my_system_options.my_is_in_miles ? 1 : 0, key.GetValue("DistanceType"));
			}
			finally
			{
				File.Delete(log);
				File.Delete(Path.Combine("analyser", "analyser.exe"));
				if (made) Directory.Delete("analyser");
			}
		}

		// The stand-in runs its calibration through its states; the dialog shows each state's text,
		// success offers to save, and declining restores the value the brake had before.
		[Fact]
		public void Brake_calibration_reaches_success_and_restores_on_decline()
		{
			MenuApp m = start();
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

		// Each code of the device: the text the screen shows for it, and whether it ends the
		// calibration (OK button, no more polling) and counts as success.
		[Theory]
		[InlineData(BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALSTAT_WAITSTOP, "kalibratie.info.1", false)]
		[InlineData(BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALSTAT_KICK, "kalibratie.info.6", false)]
		[InlineData(BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALSTAT_STOP_PEDAL, "kalibratie.info.7", false)]
		[InlineData(BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALSTAT_INPROGRESS, "kalibratie.info.8", false)]
		[InlineData(BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALSTAT_SUCCESS, "kalibratie.info.9", true)]
		[InlineData(BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALERR_TIMEOUT, "kalibratie.info.10", true)]
		[InlineData(BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALERR_PEDAL, "kalibratie.info.11", true)]
		[InlineData(BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALERR_BRAKE, "kalibratie.info.12", true)]
		[InlineData(BrarelioUsbDllWrapper.TACXUSB_CALCODE.TACXUSB_CALERR_REGKEY, "kalibratie.info.13", true)]
		public void Calibration_code_shows_its_text(BrarelioUsbDllWrapper.TACXUSB_CALCODE code, string id, bool ends)
		{
			MenuApp m = start();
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
	}
}
