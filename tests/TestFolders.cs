using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Xunit;

using Fortius.core;
using Fortius.core.catalyst;
using Fortius.core.cosmos;
using Fortius.core.rlv;
using Fortius.core.user;
using Fortius.core.vr;
using ralsavik;
using ralsavik.gui;

namespace Fortius.Tests
{
	/// <summary>
	/// Tests that change the current folder, the program's singletons or the shared settings run one
	/// at a time; before the first of them the master server gets a free port (MasterPort).
	/// </summary>
	[CollectionDefinition("current folder", DisableParallelization = true)]
	public class CurrentFolderCollection : ICollectionFixture<MasterPort> {}

	/// <summary>
	/// MultiPlayCore makes its master once, from FORTIUS_MASTER_URL: without that setting the tests
	/// point it at a free port of 127.0.0.1, where they start the master stand-in.
	/// </summary>
	public class MasterPort
	{
		public MasterPort()
		{
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FORTIUS_MASTER_URL")))
				Environment.SetEnvironmentVariable("FORTIUS_MASTER_URL", "http://127.0.0.1:" + TestFolders.free_port() + "/");
		}
	}

	// The singletons read the current folder when they are made; these drop them so that the next
	// use makes them afresh, as a new start does.
	class CatalystReset : Catalyst { public static void reset() { our_singleton = null; } }
	class UserManagerReset : UserManager { public static void reset() { the_singleton = null; } }
	class CosmosReset : Cosmos { public static void reset() { the_singleton = null; } }
	class RlvReset : RealLifeVideo { public static void reset() { our_singleton = null; } }
	class VrReset : VirtualReality { public static void reset() { our_singleton = null; } }
	class CoreSettingsReset : CoreSettings { public static void reset() { the_singleton = null; } }

	static class TestFolders
	{
		public const BindingFlags ANY = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

		/// <summary>
		/// A handler of a screen, called as its button calls it.
		/// </summary>
		public static object call(object screen, string method, params object[] args)
		{
			return screen.GetType().GetMethod(method, ANY).Invoke(screen, args);
		}

		/// <summary>
		/// What a screen or control keeps in a field of its own.
		/// </summary>
		public static object field(Type type, object obj, string name)
		{
			return type.GetField(name, ANY).GetValue(obj);
		}

		/// <summary>
		/// The text of the dialog a screen shows, or null when it shows none.
		/// </summary>
		public static string dialog_text(UIScreen screen)
		{
			Dialog dialog = (Dialog)field(typeof(UIScreen), screen, "my_dialog");
			return dialog == null ? null : string.Join(" ", (string[])((System.Collections.ArrayList)field(typeof(Dialog), dialog, "my_text")).ToArray(typeof(string)));
		}

		public static void reset()
		{
			CatalystReset.reset();
			UserManagerReset.reset();
			CosmosReset.reset();
			RlvReset.reset();
			VrReset.reset();
		}

		/// <summary>
		/// A run folder of its own as the current folder, with the users folder of a new installation
		/// (one rider and team) and the given folders; the singletons are made afresh there.
		/// </summary>
		public static string make_run_folder(params string[] folders)
		{
			string dir = Path.Combine(Path.GetTempPath(), "fortius_test_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "fortius", "users"));
			foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fortius", "users")))
				File.Copy(file, Path.Combine(dir, "fortius", "users", Path.GetFileName(file)));
			Environment.CurrentDirectory = dir;
			foreach (string folder in folders)
				Directory.CreateDirectory(folder);
			reset();
			return dir;
		}

		/// <summary>
		/// Back to the build's run folder; the singletons are made afresh there on their next use.
		/// </summary>
		public static void leave_run_folder(string dir)
		{
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			reset();
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// A run folder where a training can start: catalyst installed with one slope program of 2 %
		/// over 1 km, and the recorder as the executor and the catalyst program. The machine's speed
		/// is not known (as under Mono here), so a start goes through the executor.
		/// </summary>
		public static string make_training_folder(string program)
		{
			string dir = make_run_folder("catalyst\\programs", "catalyst\\runs");
			install_recorder("executor.exe", "catalyst\\Catalyst_Fortius.exe");
			SingleRoute climb = new SingleRoute(TrainRoute.Type.SLOPE, TrainRoute.LengthType.DISTANCE);
			climb.add_bar(1000, 2.0);
			climb.name = program;
			climb.save();
			our_cpu_speed = FortiusDevice.instance().my_cpu_speed;
			FortiusDevice.instance().my_cpu_speed = 0;
			return dir;
		}

		private static uint our_cpu_speed;

		/// <summary>
		/// Back from the training folder; the menu of the other tests takes its device back, as after
		/// a training.
		/// </summary>
		public static void leave_training_folder(string dir)
		{
			FortiusDevice.instance().my_cpu_speed = our_cpu_speed;
			FortiusDevice.instance().letMenuAppDo(FortiusDevice.MenuAppEvent.INIT_DEVICE);
			leave_run_folder(dir);
		}

		/// <summary>
		/// The recorder stand-in installed in the current folder under the names of the programs the
		/// menu starts; it appends "name arguments" to standins.log here.
		/// </summary>
		public static void install_recorder(params string[] names)
		{
			foreach (string name in names)
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Recorder.exe"), name);
		}

		/// <summary>
		/// What the recorder stand-ins recorded, once count lines are there (or after 10 s).
		/// </summary>
		public static string[] recorded(int count)
		{
			for (int i = 0; i < 100 && (!File.Exists("standins.log") || File.ReadAllLines("standins.log").Length < count); i++)
				Thread.Sleep(100);
			return File.Exists("standins.log") ? File.ReadAllLines("standins.log") : new string[0];
		}

		/// <summary>
		/// A value of the program's settings in the registry, where the training programs read them.
		/// </summary>
		public static object setting(string group, string name)
		{
			return Registry.LocalMachine.OpenSubKey(@"Software\Brarelio\Fortius\" + group).GetValue(name);
		}

		/// <summary>
		/// A port p free for TCP and UDP, with p + 1 free for TCP too.
		/// </summary>
		public static int free_port()
		{
			for (int tries = 0; tries < 50; tries++)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				if (port >= 65534)
					continue;
				try
				{
					new UdpClient(new IPEndPoint(IPAddress.Loopback, port)).Close();
					TcpListener next = new TcpListener(IPAddress.Loopback, port + 1);
					next.Start();
					next.Stop();
					return port;
				}
				catch (SocketException)
				{
				}
			}
			throw new InvalidOperationException("no free port");
		}

		/// <summary>
		/// The program as MainClass.Main starts it, in the build's run folder with the device stand-in
		/// connected; made once for all tests.
		/// </summary>
		public static MenuApp start_program()
		{
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			MenuApp m = MenuApp.instance();
			if (m.my_screenmanager == null)
				m.Init();
			for (int i = 0; i < 50 && !m.get_fortius_device().interface_is_connected(); i++)
				Thread.Sleep(100);
			return m;
		}
	}
}
