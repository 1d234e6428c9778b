using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

using Fortius.core;
using Fortius.brarelio;
using Fortius.screen;
using ralsavik.gui;

namespace Fortius
{
	/// <summary>
	/// The program's main form. It holds the Direct3D device (made by AdapterCtrl on this form),
	/// the screens (through FortiusScreenManager) and the loop that moves and draws the active
	/// screen and passes keys and mouse to it.
	/// </summary>
	public class MenuApp : System.Windows.Forms.Form
	{
		/// <summary>
		/// The user's own culture; MainClass keeps it here before it switches the thread to US
		/// English, so dates can still be shown and read the user's way.
		/// </summary>
		public static CultureInfo system_culture = CultureInfo.CurrentCulture;

		/// <summary>
		/// Height of a line of text at AimFont size 1.0, in the 1600x1200 virtual space.
		/// </summary>
		public const int CONSOLE_FONT_HEIGHT = 40;

		public FortiusScreenManager my_screenmanager = null;
		/// <summary>
		/// The font every AimFont is made from.
		/// </summary>
		public Microsoft.DirectX.Direct3D.Font ConsoleFont = null;
		/// <summary>
		/// Seconds since Init, as of the current frame.
		/// </summary>
		public float appTime = 0.0f;

		protected static MenuApp the_singleton = null;

		protected AdapterCtrl my_adapter = null;
		protected Device my_device = null;
		protected LoadingScreen my_loading_screen = null;
		/// <summary>
		/// True while an outside training program has the device: nothing is drawn and no input
		/// is taken.
		/// </summary>
		protected bool my_device_released = false;
		protected bool my_running = false;
		protected bool my_shut_down = false;
		/// <summary>
		/// Application time before which keys and mouse are thrown away.
		/// </summary>
		protected float my_ignore_input_until = 0.0f;
		protected string my_last_error = null;

		protected MenuApp()
		{
			Text = "Fortius";
			BackColor = Color.Black;
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
		}

		public static MenuApp instance()
		{
			if (the_singleton == null)
				the_singleton = new MenuApp();
			return the_singleton;
		}

		/// <summary>
		/// The Direct3D device; null before Init.
		/// </summary>
		public static Device GetDevice()
		{
			return instance().my_device;
		}

		/// <summary>
		/// The trainer, held by FortiusDevice.
		/// </summary>
		public BrarelioUsbDllWrapper get_fortius_device()
		{
			return FortiusDevice.instance().get_fortius_device();
		}

		/// <summary>
		/// Opens the window, makes the device on it and initialises the screens, showing the
		/// loading screen meanwhile.
		/// </summary>
		public void Init()
		{
			FortiusDevice.instance().on_menu_app_event += new FortiusDevice.MenuAppEventHandler(on_menu_app_event);
			FortiusDevice.instance().on_ignore_input += new FortiusDevice.IgnoreInputHandler(ignore_input);

			VideoSettings video = Settings.GetInstance().Video;
			set_window_size(video);
			Show();
			Application.DoEvents();

			my_adapter = new AdapterCtrl();
			my_adapter.RenderForm = this;
			my_adapter.Windowed = video.Windowed;
			my_device = my_adapter.GetDevice();
			Trace.WriteLine(my_adapter.ToString());

			App.SEngine.Init(my_device);
			UIScreen.SetNewRes(my_adapter.Params.BackBufferWidth, my_adapter.Params.BackBufferHeight);

			FontDescription description = new FontDescription();
			description.FaceName = "Arial";
			description.Height = CONSOLE_FONT_HEIGHT;
			ConsoleFont = new Microsoft.DirectX.Direct3D.Font(my_device, description);

			Fortius.core.Timer.TimerCommand(DirectXTimer.Reset);

			my_loading_screen = new LoadingScreen();
			my_loading_screen.Init();

			init_screens();
		}

		/// <summary>
		/// (Re)initialises every screen with the texts of the language set, for instance after the
		/// language changed; the loading screen shows while it runs.
		/// </summary>
		public void init_screens()
		{
			if (my_loading_screen != null)
			{
				render(my_loading_screen);
			}
			new Language().load();
			// Made after the language, as the screens may read their texts when they are made.
			if (my_screenmanager == null)
				my_screenmanager = new FortiusScreenManager();
			UIScreen.StaticInit();
			my_screenmanager.init_all();
		}

		/// <summary>
		/// The window shows the 1600x1200 layout in 4:3, as large as the desktop allows but no
		/// larger than the resolution set; full screen it covers the screen. The window's client
		/// size becomes the windowed back buffer size.
		/// </summary>
		protected void set_window_size(VideoSettings video)
		{
			if (!video.Windowed)
			{
				FormBorderStyle = FormBorderStyle.None;
				StartPosition = FormStartPosition.Manual;
				Bounds = Screen.PrimaryScreen.Bounds;
				return;
			}
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			Size frame = SizeFromClientSize(new Size(0, 0));
			int width = Math.Min(video.ResWidth, area.Width - frame.Width);
			int height = Math.Min(video.ResHeight, area.Height - frame.Height);
			if (width * 3 > height * 4)
				width = height * 4 / 3;
			else
				height = width * 3 / 4;
			ClientSize = new Size(Math.Max(width, 320), Math.Max(height, 240));
			video.WinResWidth = ClientSize.Width;
			video.WinResHeight = ClientSize.Height;
		}

		public void set_screen(UIScreen screen)
		{
			// A screen that was never reached through to_screen has no screen to go back to.
			if (screen == null)
				return;
			my_screenmanager.set_screen(screen);
		}

		public void to_screen(UIScreen screen)
		{
			my_screenmanager.to_screen(screen);
		}

		public void to_front()
		{
			Show();
			if (WindowState == FormWindowState.Minimized)
				WindowState = FormWindowState.Normal;
			TopMost = true;
			TopMost = false;
			Activate();
			BringToFront();
			Focus();
		}

		/// <summary>
		/// Keys and mouse are thrown away for the given time, so that input made while an outside
		/// program started or ran does not reach the menu.
		/// </summary>
		public void ignore_input(int milliseconds)
		{
			my_ignore_input_until = Fortius.core.Timer.TimerCommand(DirectXTimer.GetApplicationTime) + milliseconds / 1000.0f;
		}

		/// <summary>
		/// Ends the program: the settings are saved and Run stops after the current frame.
		/// </summary>
		public void Shutdown()
		{
			save_and_stop();
		}

		/// <summary>
		/// Moves and draws the active screen until the program is shut down or the window closed.
		/// </summary>
		public void Run()
		{
			my_running = true;
			while (my_running && Created)
			{
				Application.DoEvents();
				if (!my_running || !Created)
					break;
				frame();
				System.Threading.Thread.Sleep(10);
			}

			if (ConsoleFont != null)
				ConsoleFont.Dispose();
			if (my_device != null)
				my_device.Dispose();
			FortiusDevice.instance().get_fortius_device().Dispose();
			if (!IsDisposed)
				Close();
		}

		protected void frame()
		{
			float elapsed = Fortius.core.Timer.TimerCommand(DirectXTimer.GetElapsedTime);
			appTime = Fortius.core.Timer.TimerCommand(DirectXTimer.GetApplicationTime);
			if (my_device == null || my_device_released)
				return;
			UIScreen screen = my_screenmanager.get_active_screen();
			if (screen == null)
				return;
			try
			{
				screen.FrameMove(elapsed, appTime);
				render(screen);
			}
			catch (Exception e)
			{
				trace_error(e);
			}
		}

		protected void render(UIScreen screen)
		{
			my_device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Color.Black, 1.0f, 0);
			my_device.BeginScene();
			try
			{
				screen.draw(my_device);
			}
			finally
			{
				// A screen that fails halfway still ends its scene, and what it drew is shown.
				my_device.EndScene();
				my_device.Present();
			}
		}

		/// <summary>
		/// An error that repeats every frame is written to the log once.
		/// </summary>
		protected void trace_error(Exception e)
		{
			string error = e.ToString();
			if (error == my_last_error)
				return;
			my_last_error = error;
			Trace.WriteLine(error);
		}

		protected void save_and_stop()
		{
			if (my_shut_down)
				return;
			my_shut_down = true;
			my_running = false;
			try
			{
				CoreSettings.instance().write_to_registry();
				CoreSettings.instance().save();
			}
			catch (Exception e)
			{
				Trace.WriteLine(e);
			}
		}

		/// <summary>
		/// What the core asks for around an outside training program: give up the device (the
		/// window hides), take it back, come to the front, or end the program.
		/// </summary>
		protected void on_menu_app_event(FortiusDevice.MenuAppEvent menu_app_event)
		{
			switch (menu_app_event)
			{
				case FortiusDevice.MenuAppEvent.RELEASE_DEVICE:
					if (my_device_released || my_device == null)
						break;
					my_device_released = true;
					App.SEngine.Release();
					Hide();
					break;
				case FortiusDevice.MenuAppEvent.INIT_DEVICE:
					if (!my_device_released)
						break;
					Show();
					my_device.Reset(my_adapter.Params);
					App.SEngine.RestoreDeviceObjs(my_device, EventArgs.Empty);
					my_device_released = false;
					break;
				case FortiusDevice.MenuAppEvent.TO_FRONT:
					to_front();
					break;
				case FortiusDevice.MenuAppEvent.SHUT_DOWN:
					Shutdown();
					break;
			}
		}

		/// <summary>
		/// The screen that gets keys and mouse now, or null while input is ignored.
		/// </summary>
		protected UIScreen input_screen()
		{
			if (my_screenmanager == null || my_device_released || !my_running)
				return null;
			if (Fortius.core.Timer.TimerCommand(DirectXTimer.GetApplicationTime) < my_ignore_input_until)
				return null;
			return my_screenmanager.get_active_screen();
		}

		/// <summary>
		/// Every key goes to the screen, arrows, Tab, Enter and Escape included.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			return true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			UIScreen screen = input_screen();
			if (screen == null)
				return;
			try
			{
				screen.HandleKey(e, true);
			}
			catch (Exception x)
			{
				trace_error(x);
			}
		}

		/// <summary>
		/// Only printable characters are typed into the screen; Enter, Backspace, Escape and the
		/// like arrive through the key events.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (Char.IsControl(e.KeyChar))
				return;
			UIScreen screen = input_screen();
			if (screen == null)
				return;
			try
			{
				screen.HandleKey(e.KeyChar);
			}
			catch (Exception x)
			{
				trace_error(x);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			handle_mouse(e, Component.MouseState.MOVING);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left)
				handle_mouse(e, Component.MouseState.DOWN);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Left)
				handle_mouse(e, Component.MouseState.UP);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (e.Button == MouseButtons.Left)
				handle_mouse(e, Component.MouseState.DOUBLECLICK);
		}

		/// <summary>
		/// The controls compare the mouse with their places after App.SEngine mapped the
		/// 1600x1200 layout onto the back buffer, so the window position is passed in back buffer
		/// pixels.
		/// </summary>
		protected void handle_mouse(MouseEventArgs e, Component.MouseState state)
		{
			UIScreen screen = input_screen();
			if (screen == null || ClientSize.Width == 0 || ClientSize.Height == 0)
				return;
			int x = e.X * my_adapter.Params.BackBufferWidth / ClientSize.Width;
			int y = e.Y * my_adapter.Params.BackBufferHeight / ClientSize.Height;
			try
			{
				screen.HandleMouse(x, y, state);
			}
			catch (Exception x_error)
			{
				trace_error(x_error);
			}
		}

		/// <summary>
		/// Closing the window ends the program the way Shutdown does.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			save_and_stop();
		}
	}
}
