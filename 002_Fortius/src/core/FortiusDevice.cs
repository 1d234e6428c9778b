using System;
using System.Diagnostics;
using System.IO;
using System.Management;

using Fortius.brarelio;

namespace Fortius.core
{
	/// <summary>
	/// Singleton that owns the one BrarelioUsbDllWrapper of the program and passes requests of the
	/// core to the menu application (release the device before an external program starts, take
	/// it back afterwards, come to the front, shut down, ignore input for a while). The menu
	/// application subscribes to on_menu_app_event and on_ignore_input and does the work.
	/// </summary>
	public class FortiusDevice
	{
		/// <summary>
		/// What the core asks the menu application to do.
		/// </summary>
		public enum MenuAppEvent
		{
			INIT_DEVICE,
			RELEASE_DEVICE,
			TO_FRONT,
			SHUT_DOWN
		}

		public delegate void MenuAppEventHandler(MenuAppEvent menu_app_event);
		public delegate void IgnoreInputHandler(int milliseconds);

		/// <summary>
		/// Raised by letMenuAppDo; the menu application registers what each event does.
		/// </summary>
		public event MenuAppEventHandler on_menu_app_event;
		/// <summary>
		/// Raised by igoreInput with the time in milliseconds during which input is ignored.
		/// </summary>
		public event IgnoreInputHandler on_ignore_input;

		/// <summary>
		/// Clock speed of the processor in MHz, 0 when it cannot be found out.
		/// </summary>
		public uint my_cpu_speed;

		protected static FortiusDevice the_singleton = null;

		protected BrarelioUsbDllWrapper my_fortius_device = null;

		protected FortiusDevice()
		{
			my_cpu_speed = read_cpu_speed();
			Trace.WriteLine("FortiusDevice: cpu speed " + my_cpu_speed);
		}

		public static FortiusDevice instance()
		{
			if (the_singleton == null)
				the_singleton = new FortiusDevice();
			return the_singleton;
		}

		/// <summary>
		/// The wrapper is made on first use; its own timer opens the device and keeps retrying.
		/// </summary>
		public BrarelioUsbDllWrapper get_fortius_device()
		{
			if (my_fortius_device == null)
				my_fortius_device = new BrarelioUsbDllWrapper();
			return my_fortius_device;
		}

		public void letMenuAppDo(MenuAppEvent menu_app_event)
		{
			Trace.WriteLine("FortiusDevice.letMenuAppDo " + menu_app_event);
			if (on_menu_app_event != null)
				on_menu_app_event(menu_app_event);
		}

		public void igoreInput(int milliseconds)
		{
			if (on_ignore_input != null)
				on_ignore_input(milliseconds);
		}

		/// <summary>
		/// Asks WMI for the clock speed; where WMI is missing the "cpu MHz" line of /proc/cpuinfo
		/// is used.
		/// </summary>
		protected static uint read_cpu_speed()
		{
			try
			{
				ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT CurrentClockSpeed FROM Win32_Processor");
				foreach (ManagementObject item in searcher.Get())
				{
					return System.Convert.ToUInt32(item["CurrentClockSpeed"]);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("FortiusDevice: no WMI cpu speed: " + e.Message);
			}

			try
			{
				if (File.Exists("/proc/cpuinfo"))
				{
					foreach (string line in File.ReadAllLines("/proc/cpuinfo"))
					{
						if (line.StartsWith("cpu MHz"))
						{
							string mhz = line.Substring(line.IndexOf(':') + 1).Trim();
							return (uint) double.Parse(mhz, System.Globalization.CultureInfo.InvariantCulture);
						}
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("FortiusDevice: no cpu speed: " + e.Message);
			}
			return 0;
		}
	}
}
