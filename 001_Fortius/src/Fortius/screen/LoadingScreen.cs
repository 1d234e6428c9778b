/*
 * Starts with the title "Loading..." through the base Init overload, fails if that fails, and each
 * frame draws only the background.
 */
using System;

using Fortius;
using Log = ralsavik.Log;
using Microsoft.DirectX.Direct3D;

using ralsavik;
using ralsavik.gui;


namespace Fortius.screen
{
    public class LoadingScreen : UIScreen
    {
        public LoadingScreen()
        {
        }

        override public Boolean Init()
        {
            if (!Init("Loading..."))
                return false;
            
            return true;
        }

        override public void draw(Device device)
        {
            draw_background();
        }
    }
} // of namespace Fortius.screen
