/*
 * Multiplayer registration form with thirteen edit fields laid out in one column over a scalable
 * panel. restart fills the fields from MultiPlayCore's local_user_working list by fixed index.
 * set_local_user writes them back to the same indexes before register_user is called. on_next runs
 * validate_check, which returns 1 or a negative code. Each negative code opens its own error
 * dialog; on success registration is attempted, and if it succeeds the screen moves to the web/LAN
 * screen. The gender field toggles between two labels, and the birthday is normalised by
 * date_format when focus leaves it.
 */
using System;
using System.ComponentModel;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using ralsavik.gui;
using Component = ralsavik.gui.Component;

using Fortius.core;
using System.Diagnostics;		

namespace Fortius.screen.multi
{
	/// <summary>
	/// Summary description for ScreenRegistration.
	/// </summary>
	public class ScreenRegistration : UIScreen
	{
		/// <summary>
		/// Static, so it is shared by every instance of the screen; each Init replaces it.
		/// </summary>
		protected static TextureMultiscale our_multi_texture = null;

		protected InfoBox my_info = null;

		protected PlaceMultiscale my_multi_place = null;

		protected EditButton my_sn = null;
		protected EditButton my_firstname = null;
		protected EditButton my_insertion = null;
		protected EditButton my_name = null;
		protected EditButton my_gender;
		protected EditButton my_birthday = null;
		protected EditButton my_telnr = null;
		protected EditButton my_email = null;
		protected EditButton my_address = null;
		protected EditButton my_post = null;
		protected EditButton my_city = null;
		protected EditButton my_region = null;
		protected EditButton my_country = null;

		/// <summary>
		/// 1 pairs with label registration.info.1 and the stored value "Male"; 0 pairs with
		/// registration.info.2 and "Female".
		/// </summary>
		protected int gender_value = 1;

		public ScreenRegistration() : base()
		{
		}

		public override bool Init()
		{
			if (!Init(Language.get_text("registration.naam"))) return false;
			
			add_push_button(Language.get_text("registration.knop.13")).on_activate += new Component.ButtonActivate(on_next);
			add_push_button(Language.get_text("registration.knop.14")).on_activate += new Component.ButtonActivate(on_close);
			
			// The x and y divide positions cut the image into a grid. set_width_at and
			// set_height_at then size particular columns and rows of that grid by index.
			our_multi_texture = new TextureMultiscale(ref Resources.instance().my_image_bundle1);
			our_multi_texture.add_x_divide( 0);
			our_multi_texture.add_x_divide( 38);
			our_multi_texture.add_x_divide( 185);
			our_multi_texture.add_x_divide( 194);
			our_multi_texture.add_x_divide( 743);
			our_multi_texture.add_x_divide( 819);
			our_multi_texture.add_y_divide( 0);
			our_multi_texture.add_y_divide( 38);
			our_multi_texture.add_y_divide( 250);
			our_multi_texture.add_y_divide( 316);

			my_multi_place = new PlaceMultiscale(our_multi_texture, 70, 70);
			int breedte = 660;
			my_multi_place.set_width_at (breedte - 30, 1);
			my_multi_place.set_width_at (750, 3);
			my_multi_place.set_height_at (550, 1);

			// Each field row sits at place y + 45 * cnt + 25. For example, the gender field (cnt
			// 4) is 205 below the top of the place.
			int hoogte = 45;
			int margin = 25;
			int cnt = 0;

			my_sn = new EditButton(my_multi_place.get_x() + 38, my_multi_place.get_y() + hoogte * cnt + margin, Language.get_text("registration.knop.0"), "", breedte, 800);
			add_control(my_sn);
			// The serial number is displayed but cannot be edited here. Its value comes from index
			// 10 of the working list.
			my_sn.enable(false);
			cnt++;

			my_firstname = new EditButton(my_multi_place.get_x() + 38, my_multi_place.get_y() + hoogte * cnt + margin, Language.get_text("registration.knop.1"), "", breedte, 800);
			my_firstname.set_scrollable(true);
			add_control(my_firstname);
			cnt++;

			my_insertion = new EditButton(my_multi_place.get_x() + 38, my_multi_place.get_y() + hoogte * cnt + margin, Language.get_text("registration.knop.2"), "", breedte, 800);
			my_insertion.set_scrollable(true);
			add_control(my_insertion);
			cnt++;

			my_name = new EditButton(my_multi_place.get_x() + 38, my_multi_place.get_y() + hoogte * cnt + margin, Language.get_text("registration.knop.3"), "", breedte, 800);
			my_name.set_scrollable(true);
			add_control(my_name);
			cnt++;

			my_gender = new EditButton(my_multi_place.get_x() + 38, my_multi_place.get_y() + hoogte * cnt + margin, Language.get_text("registration.knop.4"), "", breedte, 800);
			add_control(my_gender);
			my_gender.on_activate += new Component.ButtonActivate(on_activate_gender);
			// Both activating the button and any edit change flip gender_value, so typing in this
			// field does not produce free text.
			my_gender.my_editbox.on_edit_change += new EditBox.EditChange(on_activate_gender);
			cnt++;


			// Typing is limited to digits and the separators . , - /; the day/month order is handled
			// by date_format when focus leaves the field.
			my_birthday = new EditButton(my_multi_place.get_x() + 38, my_multi_place.get_y() + hoogte * cnt + margin, Language.get_text("registration.knop.5") + "(dd/mm/yyyy)", "", breedte, 800);
			add_control(my_birthday);
			my_birthday.set_filter(EditButton.Filter.NUMBERS_ONLY);
			cnt++;

			my_telnr = new EditButton(my_multi_place.get_x() + 38, my_multi_place.get_y() + hoogte * cnt + margin, Language.get_text("registration.knop.6"), "", breedte, 800);
			add_control(my_telnr);
			cnt++;

			my_email = new EditButton(my_multi_place.get_x() + 38, my_multi_place.get_y() + hoogte * cnt + margin, Language.get_text("registration.knop.7"), "", breedte, 800);
			my_email.set_scrollable(true);
			add_control(my_email);
			cnt++;

			my_address = new EditButton(my_multi_place.get_x() + 38, my_multi_place.get_y() + hoogte * cnt + margin, Language.get_text("registration.knop.8"), "", breedte, 800);
			my_address.set_scrollable(true);
			add_control(my_address);
			cnt++;

			my_post = new EditButton(my_multi_place.get_x() + 38, my_multi_place.get_y() + hoogte * cnt + margin, Language.get_text("registration.knop.9"), "", breedte, 800);
			// Postcodes are capped at 16 characters.
			my_post.set_max_charcount(16);
			add_control(my_post);
			cnt++;

			my_city = new EditButton(my_multi_place.get_x() + 38, my_multi_place.get_y() + hoogte * cnt + margin, Language.get_text("registration.knop.10"), "", breedte, 800);
			my_city.set_scrollable(true);
			add_control(my_city);
			cnt++;

			my_region = new EditButton(my_multi_place.get_x() + 38, my_multi_place.get_y() + hoogte * cnt + margin, Language.get_text("registration.knop.11"), "", breedte, 800);
			my_region.set_scrollable(true);
			add_control(my_region);
			cnt++;

			my_country = new EditButton(my_multi_place.get_x() + 38, my_multi_place.get_y() + hoogte * cnt + margin, Language.get_text("registration.knop.12"), "", breedte, 800);
			my_country.set_scrollable(true);
			add_control(my_country);
			cnt++;

			my_info = new InfoBox(70, 800,  160, 500, 70, false);
			my_info.set_text(Language.get_text("registration.info.0"));
			add_control(my_info);
			
			
			// This hook is what triggers the birthday reformatting in lose_focus.
			on_losefocus += new ControlLoseFocus(lose_focus);
			
			my_is_init = true;
			return true;
		}

		public override void restart()
		{
			base.restart();

			// Writes a screen heading to the trace output one level out, then indents the trace
			// lines that follow under it.
			Trace.Unindent();
			Trace.WriteLine("ScreenRegistration:");
			Trace.Indent();

			// Index map of the working list: 0 first name, 1 insertion, 2 surname, 3 birthday, 4
			// email, 5 address, 6 postcode, 7 city, 8 region, 9 country, 10 serial, 12 gender, 13
			// phone.
			my_sn.set_value( (string)MultiPlayCore.instance().local_user_working[10]);
			my_firstname.set_value((string)MultiPlayCore.instance().local_user_working[0]);
			my_insertion.set_value((string)MultiPlayCore.instance().local_user_working[1]);
			my_name.set_value((string)MultiPlayCore.instance().local_user_working[2]);
			// Indexes 12 and 13 are read inside try blocks because set_local_user only appends
			// them when the list is short. A missing or null entry falls back to male and to an
			// empty phone number.
			try
			{
				// Any stored value other than exactly "Male" selects female.
				if (((string)MultiPlayCore.instance().local_user_working[12]).Equals("Male"))
				{
					gender_value = 1;
					my_gender.set_value(Language.get_text("registration.info.1"));
				}
				else
				{
					gender_value = 0;
					my_gender.set_value(Language.get_text("registration.info.2"));
				}
			}
			catch
			{
				gender_value = 1;
				my_gender.set_value(Language.get_text("registration.info.1"));
			}
			my_birthday.set_value((string)MultiPlayCore.instance().local_user_working[3]);
			try
			{
				my_telnr.set_value((string)MultiPlayCore.instance().local_user_working[13]);
			}
			catch
			{
				my_telnr.set_value("");
			}

			my_email.set_value((string)MultiPlayCore.instance().local_user_working[4]);
			my_address.set_value((string)MultiPlayCore.instance().local_user_working[5]);
			my_post.set_value((string)MultiPlayCore.instance().local_user_working[6]);
			my_city.set_value((string)MultiPlayCore.instance().local_user_working[7]);
			my_region.set_value((string)MultiPlayCore.instance().local_user_working[8]);
			my_country.set_value((string)MultiPlayCore.instance().local_user_working[9]);
		}		
		
		public override void draw(Device device)
		{
			draw_background();
		
			our_multi_texture.draw(device, my_multi_place);

			draw_controls(device);			

			draw_name();
		}

		/// <summary>
		/// validate the input and register the user.
		/// </summary>
		protected void on_next()
		{						
			int temp_check = validate_check();

			string uit = "";

			switch (temp_check)
			{
				case 1:
					set_local_user();
					// If registration is refused, the user stays on this screen and a two-line
					// error dialog opens.
					if (MultiPlayCore.instance().register_user())
					{
						MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_weblan_screen);
					}
					else
					{
						uit = Language.get_text("registration.dialoog.6") + "\n" + Language.get_text("registration.dialoog.7");
						open_error_dialog(uit);
					}
					break;
				case -1:
					open_error_dialog(Language.get_text("registration.dialoog.0"));
					break;
				case -2:
					open_error_dialog(Language.get_text("registration.dialoog.1"));
					break;
				case -3:
					open_error_dialog(Language.get_text("registration.dialoog.2"));
					break;
				case -4:
					open_error_dialog(Language.get_text("registration.dialoog.3"));
					break;
				case -5:
					open_error_dialog(Language.get_text("registration.dialoog.4"));
					break;
				case -6:
					open_error_dialog(Language.get_text("registration.dialoog.5"));
					break;
			}
		}

		/// <summary>
		/// Checks run in a fixed order and return the first failing code: -1 serial, -2 first name,
		/// -3 surname, -4/-5 birthday, -6 email. The insertion, gender, phone, address, postcode,
		/// city, region and country fields are not checked.
		/// </summary>
		protected int validate_check()
		{
			string email = "";
					
			/* check for serial number.*/
			if ( my_sn.get_value().Length < 1)
			{
				return -1;
			}

			

					
			/* check for first name.*/
			if ( my_firstname.get_value().Length < 1)
			{
				return -2;
			}

			/* check for surname.*/
			if ( my_name.get_value().Length < 1)
			{
				return -3;
			}


			/*check for date of birth*/
			if ( my_birthday.get_value().Length < 1)	
			{
				return -4;
			}
							
			if ( my_birthday.get_value().Equals(""))
			{
				return -5;
			}

			
			/*check email address*/
			email = my_email.get_value();
			// The '@' must be present and not first, and the address must contain a '.' somewhere.
			if ((email.IndexOf('@') < 1) || (email.IndexOf('.') < 0))
			{
				return -6;
			}

			if ((email.Length - email.LastIndexOf('.')) < 3)
			{
				return -6;
			}

			return 1;
		}


		/// <summary>
		/// Splits the birthday on any of : , / . - into at most three parts. Three non-empty
		/// numeric parts are read as day, month, year; any other shape is replaced with the fixed
		/// fallback string.
		/// </summary>
		protected void date_format()
		{
			string date_1 = my_birthday.get_value();
			string date_done = "24/12/1976";
			string splits = ":,/.-";
			char[] splitchars = splits.ToCharArray();
			string[] dates = null;
			
			int day = 0;
			int month = 0;
			int year = 0;
		
			try	
			{	
				dates = date_1.Split(splitchars, 3);
			
			}
			catch
			{
				dates = null;
				date_done = "24/12/1976";
			}
					
			if (dates.Length == 1)
				date_done = "24/12/1976";
			else if (dates.Length == 2)
				date_done = "24/12/1976";
			else if (dates.Length == 3)
			{
				if ((!dates[0].Equals("")) && (!dates[1].Equals("")) && (!dates[2].Equals("")) )
				{	
					day = Convert.ToInt32(dates[0]);
					month =Convert.ToInt32(dates[1]);
					year = Convert.ToInt32(dates[2]);
				
					// A month above 12 with a day below 13 is taken as month-first input and
					// swapped. For example, "12/25/1990" gives day 25, month 12.
					if (month > 12)
					{
						if (day < 13)
						{
							int temp_day = day;
							day = month;
							month = temp_day;
						}
					}

					// Two-digit years are placed in the 1900s, so "5/3/84" becomes 05/03/1984.
					if (year < 100)
					{
						year += 1900;
					}
					try
					{
						// DateTime rejects impossible dates such as 31/02, which then fall back to
						// the fixed string. The '/' in the pattern is replaced by the current
						// culture's date separator.
						DateTime datetime  = new DateTime(year, month, day);
						date_done = datetime.ToString("dd/MM/yyyy");
					}
					catch
					{
						date_done = "24/12/1976";
					}
				
				}
				else
					date_done = "24/12/1976";
			
			}
			my_birthday.set_value(date_done);
		}

		protected void lose_focus()
		{
			if (m_controllist[lose_focus_control_id] is EditButton)
			{
				// Only control index 7 is reformatted. That index depends on the order controls
				// were added to the list, so adding or reordering controls in Init shifts it.
				if (lose_focus_control_id == 7)
				{
					date_format();
				}
			}
		}

		protected void on_activate_gender()
		{
			// Each call flips between the two labels and keeps gender_value in step with the label
			// shown.
			if (gender_value == 0)
			{
				gender_value = 1;
				my_gender.set_value(Language.get_text("registration.info.1"));
			}
			else
			{
				gender_value = 0;
				my_gender.set_value(Language.get_text("registration.info.2"));
			}
		}


		/// <summary>
		/// Uses the same index map as restart.
		/// </summary>
		public void set_local_user()
		{
			MultiPlayCore.instance().local_user_working[0] = my_firstname.get_value();
			MultiPlayCore.instance().local_user_working[1] = my_insertion.get_value();
			MultiPlayCore.instance().local_user_working[2] = my_name.get_value();
			MultiPlayCore.instance().local_user_working[3] = my_birthday.get_value();
			MultiPlayCore.instance().local_user_working[4] = my_email.get_value();
			MultiPlayCore.instance().local_user_working[5] = my_address.get_value();
			MultiPlayCore.instance().local_user_working[6] = my_post.get_value();
			MultiPlayCore.instance().local_user_working[7] = my_city.get_value();
			MultiPlayCore.instance().local_user_working[8] = my_region.get_value();
			MultiPlayCore.instance().local_user_working[9] = my_country.get_value();
			MultiPlayCore.instance().local_user_working[10] = my_sn.get_value();
			// Overwriting index 13 requires at least 14 entries. Appending puts gender and phone
			// at 12 and 13 only when the list holds exactly 12 entries beforehand.
			if (MultiPlayCore.instance().local_user_working.Count > 12)
			{
				if (gender_value == 1)
					MultiPlayCore.instance().local_user_working[12] = "Male";
				else
					MultiPlayCore.instance().local_user_working[12] = "Female";
				MultiPlayCore.instance().local_user_working[13] = my_telnr.get_value();
			}
			else
			{
				if (gender_value == 1)
					MultiPlayCore.instance().local_user_working.Add("Male");
				else
					MultiPlayCore.instance().local_user_working.Add("Female");
				MultiPlayCore.instance().local_user_working.Add(my_telnr.get_value());
			}
		}

		protected override void on_close()
		{
			// The open dialog reference is dropped before the base close runs.
			if (my_dialog != null)
             	my_dialog = null;
            
			base.on_close();
		}
	}

}
