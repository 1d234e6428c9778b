/*
 * Main returns early when SingleInstance.SingleApplication.Run reports false. Otherwise it saves
 * the user's culture in MenuApp.system_culture, switches the thread to culture 1033, and sets the
 * working directory to the executable's folder. It then adjusts registry settings and files,
 * starts a fresh trace log, and opens MenuApp on the main screen or on one chosen by the first
 * argument. Finally it runs MenuApp until exit and closes the log.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Globalization;
using System.Threading;
using Microsoft.DirectX.Direct3D;
using Fortius;

public class MainClass
{
	public static TextWriterTraceListener logfile;
	
	public static void Main(string[] a)
		{
			if(!SingleInstance.SingleApplication.Run())
				return;
			
			MenuApp.system_culture=Thread.CurrentThread.CurrentCulture;
			// Passing false ignores user overrides, so number and date formatting stays fixed
			// whatever the machine's regional settings are.
			Thread.CurrentThread.CurrentCulture= new CultureInfo(1033,false);
			
			string ch = System.Reflection.Assembly.GetEntryAssembly().Location;
			// This must come before the patch calls and log setup, because they all use relative
			// paths such as "soldetro" and "log.txt".
			Directory.SetCurrentDirectory( Path.GetDirectoryName(ch) );
			
			fix_registry();
			patch_for_winme();
			patch_velodrome();

			try 
			{
				File.Delete("log.txt");
			} 
			catch (Exception e) 
			{
				// The log listener is not yet attached here, so a failed delete reaches only the
				// listeners already registered.
				Trace.WriteLine(e);
				Trace.Flush();
			}
			logfile = new TextWriterTraceListener("log.txt");
			Trace.Listeners.Add(logfile);
			Trace.AutoFlush=true;
			
			
			MenuApp m = MenuApp.instance();
			m.TopMost=false;
			m.Init();
			m.set_screen(MenuApp.instance().my_screenmanager.my_main_screen);
			
			// With no argument, or an unknown one, the main screen stays; the three "_mp" values
			// all open the same multiplayer screen.
			if(a.Length>0)
			{
				switch(a[0])
				{
					case "catalyst": m.to_screen(MenuApp.instance().my_screenmanager.my_catalyst_screen); break;
					case "rlv": m.to_screen(MenuApp.instance().my_screenmanager.my_video_screen); break;
					case "soldetro": m.to_screen(MenuApp.instance().my_screenmanager.my_soldetro_screen); break;
					case "catalyst_mp":
					case "rlv_mp":
					case "soldetro_mp": m.to_screen(MenuApp.instance().my_screenmanager.multi_weblan_screen); break;
				}
			}
						
			m.Focus();
			m.Select();
			m.Activate();
			m.BringToFront();
			m.TopMost=false;
			m.to_front();

			m.Run();
		
			logfile.Flush();
			logfile.Close();
		}
	
	
	protected static void fix_registry()
	{
		RegSettings reg = new RegSettings("GlobalSettings");
		DirectoryInfo dir;
		// An soldetro folder forces ShowCatalyst on and fills SoldetroPath when it is empty or cannot
		// be loaded.
		if(Directory.Exists("soldetro"))
		{
			reg.Save("ShowCatalyst",true);
			string path="";
			try
			{
				reg.Load("SoldetroPath",ref path);
				if(path=="")
				{
					dir = new DirectoryInfo("soldetro");
					reg.Save("SoldetroPath",dir.FullName);	
					reg.Save("ShowCatalyst",true);
				}
			}
			catch
			{
				dir = new DirectoryInfo("soldetro");
				reg.Save("SoldetroPath",dir.FullName);	
				reg.Save("ShowCatalyst",true);
			}
		}
		
		try
		{
			bool sc=false;
			reg.Load("ShowCatalyst",ref sc);
			// With ShowCatalyst off, two or more .rlv files turn it on, while one file leaves it
			// off; a missing folder or failed load lands in the catch, which turns it on.
			if(!sc)
			{
				dir = new DirectoryInfo("catalyst\\video\\");
				if(dir.GetFiles("*.rlv").Length>1)
					reg.Save("ShowCatalyst",true);
			}
		}
		catch
		{
			reg.Save("ShowCatalyst",true);
		}
	}
	
	
	protected static void patch_for_winme()
	{
		try
		{
			// Any exception is ignored, so a missing file or failed delete does not stop startup.
			File.Delete("fortius\\shirts\\Crédit Agricole.dds");	
		}
		catch
		{
			
		}
	}
	
	
	protected static void patch_velodrome()
	{
		RegSettings reg = new RegSettings("GlobalSettings");
		bool patched=false;
		try
		{
			reg.Load("VelodromePatched",ref patched);
		}
		catch
		{
			patched=false;
		}
		
		// VelodromePatched is saved only when a collision file was actually deleted, so with
		// neither file present this check repeats on every start.
		if(!patched)
		{
			
			if(File.Exists("soldetro\\data\\track\\track_collision.cmc"))
			{
				File.Delete("soldetro\\data\\track\\track_collision.cmc");
				reg.Save("VelodromePatched",true);
			}
			if(File.Exists("soldetro\\data\\trackduister\\track_collision.cmc"))
			{
				File.Delete("soldetro\\data\\trackduister\\track_collision.cmc");
				reg.Save("VelodromePatched",true);
			}
		}
	}
	
}
