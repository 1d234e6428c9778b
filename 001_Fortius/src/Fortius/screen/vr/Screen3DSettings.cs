/*
 * Edits the 3D rendering settings of the VR application, stored in Settings3d. Init builds one
 * select or value button per setting, a close button and an info box. restart fills the resolution
 * and multisampling lists from Settings3d and then loads the stored values into the buttons.
 * Highlighting a button shows its help text in the info box. Closing converts the button positions
 * back into Settings3d fields and saves them. read_settings and write_settings must use the same
 * index meaning for each button.
 */
using System;

using ralsavik.gui;

using Fortius.core.vr;
using Fortius.core.common;

namespace Fortius.screen.vr
{
    public class Screen3DSettings : UIScreen
    {
        /// <summary>
        /// Shows help text for the highlighted button and is hidden when close is highlighted.
        /// </summary>
        protected InfoBox my_info = null;

        /// <summary>
        /// Each select button's position index is what read_settings and write_settings translate
        /// to and from Settings3d.
        /// </summary>
        protected SelectButton my_resolution = null;
        protected SelectButton my_color_depth = null;
        protected SelectButton my_shadow = null;
        protected SelectButton my_texture_quality = null;
        protected SelectButton my_texture_filter = null;
        protected SelectButton my_multisampling = null;
        protected SelectButton my_slipstream = null;
        /// <summary>
        /// Slider from 0 to 10, mapped to ReplicationLevel when reading and writing.
        /// </summary>
        protected ValueButton my_density = null;

        private PushButton my_close = null;

        public Screen3DSettings()
        {
        }

        public override bool Init()
        {
            if (!base.Init(Language.get_text("3dinstellingen.naam")))
                return false;

            // Without VR installed, Init reports success but builds no controls and leaves
            // my_is_init unset.
            if (!VirtualReality.instance().is_installed()) // not installed = bye bye.
            {
                return true;
            }

            // The two placeholder entries are replaced in restart by Settings3d.resolutions.
            my_resolution = new SelectButton(0, 0, Language.get_text("3dinstellingen.knop.0"));
            my_resolution.add_value("1");
            my_resolution.add_value("2");
            base.add_button(my_resolution);
            my_resolution.on_highlight += new Component.ButtonHighlight(on_select_resolution);

            // Index 0 means 16-bit and index 1 means 32-bit, per read_settings and write_settings.
            my_color_depth = new SelectButton(0, 0, Language.get_text("3dinstellingen.knop.1"));
            my_color_depth.add_value(Language.get_text("3dinstellingen.knop.1.select.0"));
            my_color_depth.add_value(Language.get_text("3dinstellingen.knop.1.select.1"));
            base.add_button(my_color_depth);
            my_color_depth.on_highlight += new Component.ButtonHighlight(on_select_color_depth);

            // Index 0 means shadows on and index 1 means off; slipstream below uses the same
            // order.
            my_shadow = new SelectButton(0, 0, Language.get_text("3dinstellingen.knop.2"));
            my_shadow.add_value(Language.get_text("3dinstellingen.knop.2.select.0"));
            my_shadow.add_value(Language.get_text("3dinstellingen.knop.2.select.1"));
            base.add_button(my_shadow);
            my_shadow.on_highlight += new Component.ButtonHighlight(on_select_shadow);

            // The index is stored unchanged as TextureQuality; the same goes for the texture
            // filter below.
            my_texture_quality = new SelectButton(0, 0, Language.get_text("3dinstellingen.knop.3"));
            my_texture_quality.add_value(Language.get_text("3dinstellingen.knop.3.select.0"));
            my_texture_quality.add_value(Language.get_text("3dinstellingen.knop.3.select.1"));
            my_texture_quality.add_value(Language.get_text("3dinstellingen.knop.3.select.2"));
            base.add_button(my_texture_quality);
            my_texture_quality.on_highlight += new Component.ButtonHighlight(on_select_texture_quality);

            my_texture_filter = new SelectButton(0, 0, Language.get_text("3dinstellingen.knop.4"));
            my_texture_filter.add_value(Language.get_text("3dinstellingen.knop.4.select.0"));
            my_texture_filter.add_value(Language.get_text("3dinstellingen.knop.4.select.1"));
            my_texture_filter.add_value(Language.get_text("3dinstellingen.knop.4.select.2"));
            base.add_button(my_texture_filter);
            my_texture_filter.on_highlight += new Component.ButtonHighlight(on_select_texture_filter);

            // Placeholder entries are replaced in restart by Settings3d.multisamples; the chosen
            // index is saved as Multisampling.
            my_multisampling = new SelectButton(0, 0, Language.get_text("3dinstellingen.knop.5"));
            my_multisampling.add_value(Language.get_text("3dinstellingen.knop.5.select.0"));
            my_multisampling.add_value(Language.get_text("3dinstellingen.knop.5.select.1"));
            my_multisampling.add_value(Language.get_text("3dinstellingen.knop.5.select.2"));
            base.add_button(my_multisampling);
            my_multisampling.on_highlight += new Component.ButtonHighlight(on_select_multisampling);

            my_slipstream = new SelectButton(0, 0, Language.get_text("3dinstellingen.knop.6"));
            my_slipstream.add_value(Language.get_text("3dinstellingen.knop.6.select.0"));
            my_slipstream.add_value(Language.get_text("3dinstellingen.knop.6.select.1"));
            base.add_button(my_slipstream);
            my_slipstream.on_highlight += new Component.ButtonHighlight(on_select_slipstream);

            my_density = new ValueButton(0, 0, Language.get_text("3dinstellingen.knop.7"));
            // Bounds of 0 and 10 match the divisor 10 in the density mapping of read_settings and
            // write_settings.
            my_density.set_border_values(0, 10);
            base.add_button(my_density);
            my_density.on_highlight += new Component.ButtonHighlight(on_select_density);

            // On close the settings are saved; highlighting it hides the help text.
            my_close = base.add_push_button(Language.get_text("3dinstellingen.knop.8"));
            my_close.on_activate += new Component.ButtonActivate(on_close);
            my_close.on_highlight += new Component.ButtonHighlight(on_select_close);

            // Starts empty; the highlight handlers fill it.
            my_info = new InfoBox(70, 30, 160, 550, 300, false);
            my_info.set_text("");
            add_control(my_info);

            my_is_init = true;

            return true;
        }

        public override void restart()
        {
            base.restart();
            Settings3d l_settings = VirtualReality.instance().settings_3d;

            // The lists are rebuilt before read_settings because it selects entries by index into
            // them.
            my_resolution.clear();
            foreach (string l_value in l_settings.resolutions)
            {
                my_resolution.add_value(l_value);
            }

            my_multisampling.clear();
            foreach (string l_value in l_settings.multisamples)
            {
                my_multisampling.add_value(l_value);
            }

            read_settings();
        }

        /// <summary>
        /// Every highlight handler shows the info box with its own button's help text;
        /// on_select_close hides it again.
        /// </summary>
        protected void on_select_resolution()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("3dinstellingen.knop.0.info"));
        }

        protected void on_select_color_depth()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("3dinstellingen.knop.1.info"));
        }

        protected void on_select_shadow()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("3dinstellingen.knop.2.info"));
        }

        protected void on_select_texture_quality()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("3dinstellingen.knop.3.info"));
        }

        protected void on_select_texture_filter()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("3dinstellingen.knop.4.info"));
        }

        protected void on_select_multisampling()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("3dinstellingen.knop.5.info"));
        }

        protected void on_select_slipstream()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("3dinstellingen.knop.6.info"));
        }

        protected void on_select_density()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("3dinstellingen.knop.7.info"));
        }

        protected void on_select_close()
        {
            my_info.set_visible(false);
        }

        protected override void on_close()
        {
            // Raises a static flag on ScreenVrSettings before leaving, so that screen checks the
            // 3D settings again.
            ScreenVrSettings.my_should_select_3d = true; // check 3d once more!

            // write setting to ini file
            write_settings();

            // Leaves only after write_settings has saved.
            base.on_close();
        }

        protected void read_settings()
        {
            Settings3d l_settings = VirtualReality.instance().settings_3d;
            // Load rereads the stored values, so each restart discards any edits that were not
            // saved through close.
            l_settings.Load();

            // For example, 1024 and 768 give "1024x768", which is matched against the list
            // entries. If none matches, the current selection stays; if several match, the last
            // one wins.
            String l_resolutie = "" + l_settings.ResolutionWidth + "x" + l_settings.ResolutionHeight;
            int i = 0;
            foreach (String l_res in my_resolution.get_all_values())
            {
                if (l_res == l_resolutie)
                {
                    my_resolution.set_value(i);
                }
                i++;
            }

            // Any depth other than 16 selects index 1, which write_settings then saves as 32.
            my_color_depth.set_value(
                l_settings.ColorDepth == 16 ? 0 : 1);

            my_shadow.set_value(
               l_settings.Shadow ? 0 : 1);

            // The stored indexes go straight to the buttons, so they must fall within each
            // button's list.
            my_texture_quality.set_value(
                l_settings.TextureQuality);

            my_texture_filter.set_value(
                l_settings.TextureFilter);

            my_multisampling.set_value(
                l_settings.Multisampling);

            my_slipstream.set_value(
                l_settings.Slipstream ? 0 : 1 );

            // Density maps the 0..2048 replication level onto the 0..10 slider rounding to the
            // nearest step, so 1024 reads as 5, 614 reads as 3 and 1000 reads as 5.
            my_density.set_value(
                (l_settings.ReplicationLevel * 10 + 1024) / 2048);
        }

        protected void write_settings()
        {
            Settings3d l_settings = VirtualReality.instance().settings_3d;

            // get from gui
            // set screen resolution
            String[] l_resolutie = my_resolution.get_all_values()[my_resolution.get_value()].Split('x');
            // The selected entry must be "WxH" with two integers. For example, "1280x1024" splits
            // into 1280 and 1024, and Int32.Parse throws on any other form.
            l_settings.ResolutionWidth = Int32.Parse(l_resolutie[0]);
            l_settings.ResolutionHeight = Int32.Parse(l_resolutie[1]);
            // The inverse of read_settings: index 0 gives 16 and index 1 gives 32, and for shadow
            // and slipstream index 0 means true.
            l_settings.ColorDepth = my_color_depth.get_value() == 0 ? 16 : 32;
            l_settings.Shadow = my_shadow.get_value() == 0 ? true : false;
            // The indexes go back unchanged, matching how read_settings applied them.
            l_settings.TextureQuality = my_texture_quality.get_value();
            l_settings.TextureFilter = my_texture_filter.get_value();
            l_settings.Multisampling = my_multisampling.get_value();
            l_settings.Slipstream = my_slipstream.get_value() == 0 ? true : false;
            // Inverse of the read mapping, truncating: slider 5 gives 10240/10 = 1024, slider
            // 3 gives 614. Levels that were not written by this screen are snapped to the nearest
            // step on a load and save round trip.
            l_settings.ReplicationLevel = my_density.get_value() * 2048 / 10;

            // save into ini file
            l_settings.Save();
        }
    }
}
