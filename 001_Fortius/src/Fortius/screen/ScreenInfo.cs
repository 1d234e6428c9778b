/*
 * Builds an information screen that lists software versions read from text files and details about
 * the connected brake and interface. Init creates four buttons and a text box, caches two
 * connection flags and fills the box. draw compares those cached flags with live state each frame
 * and rebuilds the text only when one changes. update_info produces the text: it clears the box,
 * then appends label/value pairs in a fixed order. The help, readme and web buttons pass a path or
 * URL to the static open helper; a failed help open shows a dialog instead.
 */
using System;
using System.Text;
using ralsavik.gui;
using Fortius.core.catalyst;
using Fortius.core.vr;
using Fortius.core.common;
using Fortius.core.cosmos;
using System.IO;
using Fortius.core;
using Fortius.brarelio;
using Microsoft.DirectX.Direct3D;

namespace Fortius.screen
{
  public class ScreenInfo : UIScreen
  {
    //Args
    protected ContentBox my_info;
    /// <summary>
    /// Cached connection state from the last text rebuild; draw compares it with the live value to
    /// detect changes.
    /// </summary>
    protected bool my_fortius_connected;
    protected bool my_cosmos_is_connected;

    public ScreenInfo() 
    {

    }

    override public bool Init()
    {
      // The base Init receives the localized title; if it fails, nothing on this screen is built.
      if (!(Init( Language.get_text("info.naam"))))
      {
        return false;
      }

      add_push_button(Language.get_text("info.knop.1")).on_activate += new Component.ButtonActivate(this.on_help); 
      add_push_button(Language.get_text("info.knop.2")).on_activate += new Component.ButtonActivate(this.on_readme); 
      add_push_button(Language.get_text("info.knop.3")).on_activate += new Component.ButtonActivate(this.on_brarelio); 
      add_push_button(Language.get_text("info.knop.4")).on_activate += new Component.ButtonActivate(this.on_close); 

      // The text box must exist before update_info runs, because update_info writes into it.
      my_info = new ContentBox(70, 70);
      my_info.set_text_size(0.7);
      add_control(my_info);

      // Both flags are set before update_info, which reads them to decide whether to show the
      // brake and interface sections.
      my_fortius_connected = MenuApp.instance().get_fortius_device().interface_is_connected();
      my_cosmos_is_connected = Cosmos.instance().is_connected();

      update_info();

      // Marked initialised only after every control and the first text fill have succeeded.
      my_is_init = true;
      return true; 
    }

    public override void restart()
    {
      // Text is rebuilt before the base restart so the screen reopens with current versions and
      // device data.
      update_info();
      base.restart();
    }

    public override void draw(Device device)
    {
      // Polled every frame, but update_info reads files, so it runs only on a change; if both
      // flags change in one frame it runs twice.
      if (my_fortius_connected != MenuApp.instance().get_fortius_device().interface_is_connected())
      {
        my_fortius_connected = MenuApp.instance().get_fortius_device().interface_is_connected();
        update_info();
      }

      if (my_cosmos_is_connected != Cosmos.instance().is_connected())
      {
        my_cosmos_is_connected  = Cosmos.instance().is_connected();
        update_info();
      }
      
      base.draw(device);
    }

      //==============================================================================
      //= Hex2Ascii
      //= Helper function to convert a Hex value to a single (hex) digit
      //==============================================================================
    protected static char iHex2Ascii( uint uHex )
      {
        // Standard ASCII offsets apply: 0–9 add 0x30 ('0'), and 10–15 add 0x37, so 10 gives 0x41
        // ('A') and 15 gives 'F'. Callers mask the input to four bits.
        if (uHex >= 0x0A)
          return (char) (0x37 +  uHex);
        else
          return (char) (0x30 + ((char) uHex));
      }

      //==============================================================================
      //= pBCD2Str
      //= Convert a single BCD value to a (2-char) value
      //==============================================================================
      protected static string pBCD2Str( string pStr, uint uBcd )
      {
        // The high nibble is written only when it is nonzero, so 0x05 gives "5" and 0x12 gives
        // "12". The low nibble is always written.
        uint uDigit;

        //----------------------------------------
        // First digit
        //----------------------------------------
        if (((uDigit = ((uBcd >> 4) & 0x0F))) != 0)
          pStr += iHex2Ascii( uDigit );

        //----------------------------------------
        // 2nd digit
        //----------------------------------------
        pStr += iHex2Ascii( (uDigit = (uBcd & 0x0F)) );

        return pStr;
      }

    // (based on) Displays the version
    protected string Version_vGetVersionStr(uint ulVersionNum)
    {
      // Bytes 2, 1 and 0 become dot-separated fields, and the top byte is ignored. For example,
      // 0x00011005 gives "1.10.5", and a nibble above 9 shows as a letter (0x1A gives "1A").
      String pStr = "";
      pStr = pBCD2Str( pStr, (ulVersionNum >> 16) & 0xFF );
      pStr += '.';
      pStr = pBCD2Str( pStr, (ulVersionNum >> 8)  & 0xFF );
      pStr += '.';
      pStr = pBCD2Str( pStr, (ulVersionNum >> 0)  & 0xFF );
      return pStr;
    }

    protected void update_info()
    {
      FileStream f = new FileStream("fortius\\versions.txt",FileMode.Open,FileAccess.Read);
      TextReader r = new StreamReader(f, new ASCIIEncoding());

      r.ReadLine();
      string txtOSL = r.ReadLine();
      string txtOSV = r.ReadLine();
      r.ReadLine();
      r.ReadLine();
      string txtVRL = r.ReadLine();
      string txtVRV = r.ReadLine();
      r.ReadLine();
      r.ReadLine();
      string txtBFL = r.ReadLine();
      string txtBFV = r.ReadLine();
      r.Close();
      f.Close();

      // Cleared first so that repeated calls from draw and restart replace the text instead of
      // appending to it.
      my_info.clear_text();
      my_info.add_text( Language.get_text("info.info.0"), txtOSL ); 
      my_info.add_text( Language.get_text("info.info.1"), txtOSV ); 
      my_info.add_text( "", "" ); 

      if (VirtualReality.instance().is_installed())
      {
        // When this separate file exists, its first two lines take precedence over the second pair
        // from versions.txt.
        if (File.Exists("soldetro\\version.txt"))
        {
          f = new FileStream("soldetro\\version.txt",FileMode.Open,FileAccess.Read);
          r = new StreamReader(f, new ASCIIEncoding());
          my_info.add_text( Language.get_text("info.info.2"), r.ReadLine() ); 
          my_info.add_text( Language.get_text("info.info.3"), r.ReadLine() ); 
          my_info.add_text( "", "" ); 
          r.Close();
          f.Close();
        }
        else
        {
          my_info.add_text( Language.get_text("info.info.2"), txtVRL ); 
          my_info.add_text( Language.get_text("info.info.3"), txtVRV ); 
          my_info.add_text( "", "" ); 
        }
      }

      if (Catalyst.instance().is_installed())
      {
        my_info.add_text( Language.get_text("info.info.4"), txtBFL ); 
        my_info.add_text( Language.get_text("info.info.5"), txtBFV ); 
        my_info.add_text( "", "" ); 
      }

      string serial_brake = "";
      string version_brake = "";
      string date_brake = "";

      // An electrobrake is checked first and excludes the motor-brake details. Those details are
      // read only when either connection flag is set.
      if (MenuApp.instance().get_fortius_device().electrobrake_is_connected())
      {
        my_info.add_text( Language.get_text("info.info.6"), "i-Magic brake" ); 
        my_info.add_text( "", "" ); 
      }
      else if ((my_fortius_connected)||(my_cosmos_is_connected))
      {
        if (MenuApp.instance().get_fortius_device().motorbrake_is_connected())
        {
          string ser = MenuApp.instance().get_fortius_device().BrakeVersionInfo.ulSerNum.ToString();

          // Left-padded with zeros to nine digits, so serial 12345 shows as "000012345".
          while (ser.Length < 9)
            ser = "0"+ser;

          // Serial nummer
          serial_brake = ser;

          // Version nummer display
          version_brake = Version_vGetVersionStr( MenuApp.instance().get_fortius_device().BrakeVersionInfo.ulVersion );

          int  iYear       = MenuApp.instance().get_fortius_device().BrakeVersionInfo.sProdDate.uiYear;
          int  iMnth       = MenuApp.instance().get_fortius_device().BrakeVersionInfo.sProdDate.ucMonth;
          int  iDay        = MenuApp.instance().get_fortius_device().BrakeVersionInfo.sProdDate.ucDay;

          // Check if date is correct and set safe if needed (to prevent exceptions)!
          if(iYear == 0) 
          {
            // Only zero fields are replaced, giving 2000-01-01 for an all-zero date, so the
            // DateTime constructor gets valid values in that case. ToString("d") formats the date
            // as a short date in the current culture.
            iYear = 2000;
          }
          if(iMnth == 0) 
          {
            iMnth = 1;
          }
          if(iDay == 0) 
          {
            iDay = 1;
          }

          DateTime dtDate = new DateTime(iYear, iMnth, iDay);
          date_brake = dtDate.ToString("d");

          // Serial nummer display
          my_info.add_text( Language.get_text("info.info.6"), serial_brake );

          // Version nummer display
          my_info.add_text( Language.get_text("info.info.7"), version_brake );

          // present the date
          my_info.add_text( Language.get_text("info.info.8"), date_brake );
          
          my_info.add_text( "", "" ); 
        }
      }

      // These strings are reset so the interface section below can reuse them.
      serial_brake = "";
      version_brake = "";
      date_brake = "";

      if (my_fortius_connected || my_cosmos_is_connected )
      {
        // A zero serial means no interface data, and the whole section is skipped. Unlike the
        // brake section, this one adds no trailing blank line.
        if (MenuApp.instance().get_fortius_device().InterfaceVersionInfo.ulSerNum != 0)
        {
          string ser     = MenuApp.instance().get_fortius_device().InterfaceVersionInfo.ulSerNum.ToString();

          // The six-digit pass is absorbed by the nine-digit pass, so the net result is always
          // nine characters for shorter serials.
          while (ser.Length < 6)
            ser = "0" + ser;

          while (ser.Length < 9)
            ser = "0"+ser;

          // Serial nummer
          serial_brake = ser;

          // Version number
          version_brake = Version_vGetVersionStr( MenuApp.instance().get_fortius_device().InterfaceVersionInfo.ulVersion );

          int  iYear       = MenuApp.instance().get_fortius_device().InterfaceVersionInfo.sProdDate.uiYear;
          int  iMnth       = MenuApp.instance().get_fortius_device().InterfaceVersionInfo.sProdDate.ucMonth;
          int  iDay        = MenuApp.instance().get_fortius_device().InterfaceVersionInfo.sProdDate.ucDay;

          if(iYear == 0) 
          {
            iYear = 2000;
          }
          if(iMnth == 0) 
          {
            iMnth = 1;
          }
          if(iDay == 0) 
          {
            iDay = 1;
          }
          
          // Keep date save to display
          DateTime dtDate = new DateTime(iYear, iMnth, iDay);
          date_brake = dtDate.ToString("d");

          // Serial
          my_info.add_text( Language.get_text("info.info.9"), serial_brake );
          
          // Date
          my_info.add_text( Language.get_text("info.info.11"), date_brake );
          
          // and the version 
          my_info.add_text( Language.get_text("info.info.10"), version_brake );
        }
      }
    } // update_info

    protected void on_help()
    {
      try
      {
        // The file name ends with the configured language string. open throws when the file is
        // missing, and the catch shows a notice dialog instead.
        open("fortius\\help\\Fortius help - " + CoreSettings.instance().my_system_options.my_language + ".pdf");
      }
      catch (Exception)
      {
        on_acrobat_calibration();
      }
    }

    protected void on_acrobat_calibration()
    {
      // The current button is returned to its normal look and the selection index is reset before
      // the dialog is created.
      GetSelectedControl().set_state(Component.State.NORMAL);
      m_selectedcontrol = 0;

      // The dialog is 700 by 300, and its single OK button sits at (240, 250).
      my_dialog = new Dialog(700, 300);
      my_dialog.set_text(Language.get_text("info.info.12"));

      MarginButton button = new MarginButton(240, 250);
      button.set_caption("OK");
      button.set_state(Component.State.NORMAL);
      button.on_activate += new Component.ButtonActivate(this.on_ok);
      my_dialog.add_button(button);

      select(0);
    }

    protected void on_ok()
    {
      // Drops the dialog reference set in on_acrobat_calibration.
      my_dialog = null;
    }

    protected void on_readme()
    {
      try
      {
        // Any failure, including a missing readme for the current language, is swallowed, so the
        // button then does nothing.
        open("fortius\\readme\\Readme Fortius - " + CoreSettings.instance().my_system_options.my_language + ".rtf");
      }
      catch (Exception)
      {
        // ignore
      }
    }

    protected void on_brarelio()
    {
      // There is no catch here, so an exception from starting the opener propagates to the button
      // handler's caller.
      open("http://www.brarelio.example");
    }

    /// <summary>
    /// Hands a document or URL to the desktop's opener. Mono's shell execute does not reach
    /// xdg-open, so on Unix the opener is started by name (quoted, so the name stays whole). A
    /// missing local file fails as Process.Start fails on it.
    /// </summary>
    public static void open(string name)
    {
      // A name containing "://" is treated as a URL and skips the existence check. Anything else
      // must be an existing local file.
      if (!name.Contains("://") && !File.Exists(name))
        throw new System.ComponentModel.Win32Exception(2);
      if (Environment.OSVersion.Platform == PlatformID.Unix)
        System.Diagnostics.Process.Start("xdg-open", "\"" + name + "\"");
      else
        System.Diagnostics.Process.Start(name);
    }
  }
}
