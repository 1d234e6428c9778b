using System;
using Fortius.core.vr;

using Microsoft.DirectX;

namespace Fortius.screen.vr
{
    public partial class ScreenParcours
    {
        /// <summary>
        /// Puts the flag where the ride begins: at the first logged point of the selected route,
        /// or at the chosen start point for the free ride. The position is lifted onto the terrain
        /// mesh and scaled like the route points, so draw only has to add the rotation.
        /// </summary>
        protected void set_flag_pos()
        {
            // Nothing to place the flag on yet: draw calls this again on the next frame.
            if (my_terrain_mesh.get_mesh() == null || my_terrain == null || my_terrain.my_scale == 0)
                return;

            Vector3 pos;
            if (my_terrain.get_flag_position(my_terrain_mesh.get_mesh(), VirtualReality.instance().selected_route, VirtualReality.instance().startpoint, out pos))
                my_flag_mesh.my_pos = pos;
        }
    }
}
