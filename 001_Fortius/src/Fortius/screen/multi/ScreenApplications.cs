/*
 * Lets the user pick the multiplayer training application. Each of three buttons sets
 * MultiPlayCore's game mode and moves to the join/start screen, and is enabled only when its
 * application reports that it is installed. Init saves two copies of the background shared by all
 * UIScreens. restart writes one copy back, and leaving through a mode button or close writes the
 * other.
 */
using System.Drawing;
using System.Diagnostics;
using ralsavik.gui;
using Microsoft.DirectX.Direct3D;

namespace Fortius.screen.multi
{
    public class ScreenApplications : UIScreen
    {
        /// <summary>
        /// Both textures and both rectangles are taken from UIScreen's static background in Init.
        /// switch_background writes one pair back.
        /// </summary>
        protected Texture old_back_texture = null;
        protected Texture new_back_texture = null;
        protected Rectangle new_back_rect;
        protected Rectangle old_back_rect;

        protected PushButton vr_button = null;
        protected PushButton rlv_button = null;
        protected PushButton cl_button = null;

        protected int index_click = 0;
        protected int index_over = 0;
        protected int pre_index_over = 0;

        public ScreenApplications()
        {
        }

        /// <summary>
        /// One button a training application (enabled when it is installed), then close. The
        /// screen's own background is the menu's background: no other art ships.
        /// </summary>
        public override bool Init()
        {
            // Calls the title overload of Init; a failure stops setup before any button exists.
            if (!Init(Language.get_text("applications.naam")))
                return false;

            vr_button = add_push_button(Language.get_text("joinserver.knop.4.select.0"));
            vr_button.on_activate += new Component.ButtonActivate(on_vr);
            // The enabled state is read once here, not on every restart.
            vr_button.enable(Fortius.core.vr.VirtualReality.instance().is_installed());

            rlv_button = add_push_button(Language.get_text("joinserver.knop.4.select.1"));
            rlv_button.on_activate += new Component.ButtonActivate(on_rlv);
            rlv_button.enable(Fortius.core.rlv.RealLifeVideo.instance().is_installed());

            cl_button = add_push_button(Language.get_text("joinserver.knop.4.select.2"));
            cl_button.on_activate += new Component.ButtonActivate(on_cl);
            cl_button.enable(Fortius.core.catalyst.Catalyst.instance().is_installed());

            PushButton close_button = add_push_button(Language.get_text("weblan.knop.3"));
            close_button.on_activate += new Component.ButtonActivate(on_close);

            // Captured after the buttons are added, from whatever background all UIScreens share
            // at that moment.
            old_back_texture = UIScreen.our_background_texture;
            old_back_rect = UIScreen.our_background_rect;
            new_back_texture = old_back_texture;
            new_back_rect = old_back_rect;

            my_is_init = true;
            return true;
        }

        public override void restart()
        {
            // base.restart runs before the screen applies its own background and title.
            base.restart();
            Trace.Unindent();
            Trace.WriteLine("ScreenJoinServer:");
            Trace.Indent();

            // Installs the saved new_back pair while this screen is shown.
            switch_background(false);

            // The title differs between web play and other play.
            if (MultiPlayCore.instance().is_web() == true)
            {
                set_screen_name(Language.get_text("applications.info.0")); // web
            }
            else
            {
                set_screen_name(Language.get_text("applications.info.1"));
            }
        }

        protected void on_vr()
        {
            // The game mode is set and the old background restored before the switch, so both are
            // in place when the join/start screen starts.
            MultiPlayCore.instance().set_game_mode(MultiPlayCore.GAME_MODE.VR);

            switch_background(true);
            MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_joinstart_screen);
            Trace.WriteLine("------------------from vr");
        }

        protected void on_rlv()
        {
            MultiPlayCore.instance().set_game_mode(MultiPlayCore.GAME_MODE.RLV);

            switch_background(true);
            MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_joinstart_screen);
            Trace.WriteLine("------------------from rlv");
        }

        protected void on_cl()
        {
            // Same flow as the other two mode handlers, with the CL mode.
            MultiPlayCore.instance().set_game_mode(MultiPlayCore.GAME_MODE.CL);

            switch_background(true);
            MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.multi_joinstart_screen);
            Trace.WriteLine("------------------from cl");
        }

        protected override void on_close()
        {
            // Restores the old background pair before base.on_close leaves the screen.
            switch_background(true);
            base.on_close();
        }

        /// <summary>
        /// Writes the static background shared by all UIScreens: true installs the pair saved as
        /// old, false the pair saved as new.
        /// </summary>
        protected void switch_background(bool old_back)
        {
            Device l_device = MenuApp.GetDevice();

            if (old_back)
            {
                UIScreen.our_background_texture = old_back_texture;
                UIScreen.our_background_rect = old_back_rect;
            }
            else
            {
                UIScreen.our_background_texture = new_back_texture;
                UIScreen.our_background_rect = new_back_rect;
            }
        }
    }
}
