using System;
using Fortius.core.vr;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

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
            VrRoute route = VirtualReality.instance().selected_route;
            if (route != null && route.log_items_count > 0)
            {
                Fortius.brarelio.VrRoute.FsImLogItem item = route.get_log_item(0);
                pos = new Vector3(item.position.x, item.position.y, item.position.z);
            }
            else if (VirtualReality.instance().startpoint < my_terrain.startpoints.Count)
                pos = ((Terrain.StartPoint)my_terrain.startpoints[VirtualReality.instance().startpoint]).position;
            else
                return;

            pos = new Vector3(pos.X / my_terrain.my_scale + my_terrain.my_x_offset,
                              pos.Y / my_terrain.my_scale + my_terrain.my_y_offset,
                              pos.Z / my_terrain.my_scale + my_terrain.my_z_offset);

            // Like the route points: the ray starts a little below and casts straight up; where it
            // misses the mesh, the height stays as it was.
            IntersectInformation inter = new IntersectInformation();
            pos.Y -= 0.1f;
            if (my_terrain_mesh.get_mesh().Intersect(pos, new Vector3(0.0f, 1.0f, 0.0f), out inter))
                pos.Y += inter.Dist;
            else
                pos.Y += 0.1f;

            pos *= my_terrain.my_view_scale;
            pos += new Vector3(0, my_terrain.my_view_height, 0);

            my_flag_mesh.my_pos = pos;
        }
    }
}
