/*
 * Runs the route selection screen of the virtual reality mode. The left table lists terrains and
 * the right table lists the routes of the chosen terrain; in free ride the route list is headed by
 * the terrain's start points. Choosing a terrain loads its minimap mesh, and choosing a row
 * updates the selected route and the wind settings and rebuilds the cached route points. Each
 * frame draws the slowly turning minimap with the start flag, red route spheres and the weather
 * summary. The remove and rename buttons only arm a mode (my_action), and the next row selection
 * opens the matching dialog.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Diagnostics;
using Globalization = System.Globalization;

using ralsavik.gui;
using ralsavik.taltenex;
using Fortius.core;
using Fortius.core.vr;
using Fortius.core.common;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Fortius.screen.vr
{
    public partial class ScreenParcours : global::ralsavik.gui.UIScreen
    {
        /// <summary>
        /// What the next row selection in the route table does: select the route (NONE), or open
        /// the remove or rename dialog for that row.
        /// </summary>
        protected enum Action
        {
            NONE,
            REMOVE,
            RENAME
        }

        /// <summary>
        /// Route log positions already mapped to minimap view space. Null means they must be
        /// rebuilt; draw rebuilds them lazily.
        /// </summary>
        protected ArrayList my_route_points = null;

        /// <summary>
        /// The remove and rename buttons are made unselectable while their mode is armed, and
        /// set_no_action releases them again.
        /// </summary>
        protected PushButton my_weather_button, my_remove_button, my_rename_button;

        protected EditButton my_dialog_name;

        protected Texture my_cirkel_texture = null;

        protected MeshObject my_terrain_mesh;
        protected MeshObject my_flag_mesh;

        /// <summary>
        /// Only compared with (0,0) here: at (0,0) draw runs the idle spin and zoom drift.
        /// </summary>
        protected Point my_prev_mouse_pos = new Point();

        protected Icons my_icons = null;
        protected AimFont my_font = null;

        /// <summary>
        /// The route list. In free ride its first rows are start points and the route rows follow
        /// them, so every row-to-route mapping below subtracts the start point count.
        /// </summary>
        protected Table my_parcours = null;
        protected Table my_terraintable = null;

        protected Terrain my_terrain = null;

        /// <summary>
        /// True while the route list includes start points. draw keeps it in step with whether
        /// steering is present.
        /// </summary>
        protected bool my_show_free_ride = false;
        protected Action my_action = Action.NONE;

        protected Mesh my_sphere = null;
        /// <summary>
        /// Used both as the sphere mesh radius and as the spacing rule in draw, where a point is
        /// drawn only if it lies at least half this far from the last drawn one.
        /// </summary>
        protected float SPHERE_RADIUS = 4;
        protected Material my_sphere_material;

        /// <summary>
        /// Spin angle about Y shared by terrain, flag and spheres, so all three turn together.
        /// </summary>
        protected float my_texture_rotate = 0.0f;
        /// <summary>
        /// Camera zoom factor, clamped in draw to 0.5..1.5.
        /// </summary>
        protected float my_texture_zoom = 1.0f;

        /// <summary>
        /// Builds both tables with their header rows and hooks their events, adds the four buttons,
        /// then creates the minimap resources. Returns false if the base Init fails, and nothing
        /// else is built in that case.
        /// </summary>
        public override bool Init()
        {
            if (!Init(Language.get_text("parcours.naam")))
                return false;

            // the terrains, chosen in the left table
            my_terraintable = new Table(40, 725, 400, 400);
            my_terraintable.add_column_width(300);
            ArrayList row = new ArrayList();
            row.Add(Language.get_text("parcours.info.0"));
            my_terraintable.add_row(row);
            foreach (Terrain terrain in VirtualReality.instance().terrains)
            {
                row = new ArrayList();
                row.Add(terrain.name);
                my_terraintable.add_row(row);
            }
            // Both selecting and highlighting a terrain row switch the terrain, so the minimap
            // follows the row under the cursor.
            my_terraintable.on_select_change += new Table.SelectChange(on_terrain_change);
            my_terraintable.on_select_highlight += new Table.SelectChange(on_terrain_change);
            add_control(my_terraintable);

            // the routes (and in free ride the start points) of the selected terrain
            my_parcours = new Table(430, 725, 700, 400);
            my_parcours.add_column_width(430);
            my_parcours.add_column_width(180);
            row = new ArrayList();
            row.Add(Language.get_text("parcours.info.1"));
            row.Add(Language.get_text("parcours.info.2"));
            my_parcours.add_row(row);
            my_parcours.on_select_change += new Table.SelectChange(my_parcours_on_select);
            my_parcours.on_select_highlight += new Table.SelectChange(my_parcours_on_highlight);
            my_parcours.on_activate += new Component.ButtonActivate(my_parcours_on_activate);
            add_control(my_parcours);

            my_weather_button = add_push_button(Language.get_text("parcours.knop.0"));
            my_weather_button.on_activate += new Component.ButtonActivate(on_weer);
            my_rename_button = add_push_button(Language.get_text("parcours.knop.1"));
            my_rename_button.on_activate += new Component.ButtonActivate(on_naam);
            my_remove_button = add_push_button(Language.get_text("parcours.knop.2"));
            my_remove_button.on_activate += new Component.ButtonActivate(on_remove);
            add_push_button(Language.get_text("parcours.knop.3")).on_activate += new Component.ButtonActivate(on_close);

            // the minimap: terrain, start flag and route points, under a circular frame
            Device device = MenuApp.GetDevice();
            my_terrain_mesh = new MeshObject();
            my_flag_mesh = new MeshObject();
            // Low-poly 8 by 8 sphere that draw reuses for every route point.
            my_sphere = Mesh.Sphere(device, SPHERE_RADIUS, 8, 8);
            my_sphere_material = new Material();
            my_sphere_material.Diffuse = Color.Red;
            my_sphere_material.Ambient = Color.Red;
            my_cirkel_texture = TextureLoader.FromFile(device, "fortius\\gfx\\cirkel.dds");

            my_icons = new Icons();
            my_icons.init();
            my_font = new AimFont(MenuApp.instance().ConsoleFont);
            my_font.set_size(0.7);

            my_is_init = true;
            return true;
        }

        /// <summary>
        /// Loads the selected terrain's minimap mesh and remembers that terrain. It does nothing
        /// when the virtual reality content is not installed. It is called from draw while the mesh
        /// is empty and from on_terrain_change.
        /// </summary>
        protected void init_3d_parcours()
        {
            if (!VirtualReality.instance().is_installed())
                return;

            Trace.WriteLine("ScreenParcours init_3d_parcours: begin");
            Trace.Flush();

            Trace.WriteLine("ScreenParcours init_3d_parcours: texture loading done");
            Trace.Flush();

            MenuApp.instance().Cursor = Cursors.WaitCursor;
            Device device = MenuApp.GetDevice();
            my_terrain_mesh.load("fortius\\terrains\\" + VirtualReality.instance().selected_terrain.minimap_filename, device);
            MenuApp.instance().Cursor = Cursors.Default;

            // my_terrain supplies the scale, offsets and view transform used in draw and
            // update_route_points, so it must match the loaded mesh.
            my_terrain = VirtualReality.instance().selected_terrain;
        }

        /// <summary>
        /// Resets the screen each time it is entered: the cached route points, any armed mode, the
        /// remove button state, the selected terrain row, the first route, the flag mesh and the
        /// list.
        /// </summary>
        public override void restart()
        {
            base.restart();
            my_route_points = null;
            set_no_action();

            // Removing is allowed in free ride or when there is no steering.
            my_remove_button.enable((my_show_free_ride || !VirtualReality.instance().settings.has_steering()));

            my_terraintable.set_selection(VirtualReality.instance().selected_terrain_index);
            // Row 0 maps to route 1 outside free ride. The call is skipped when the terrain has no
            // routes.
            if (VirtualReality.instance().routes.Count > 0)
                my_parcours_on_select(0);

            // flag mesh laden
            my_flag_mesh.load("fortius\\terrains\\vlag01.X", MenuApp.GetDevice());

            // Rebuilds the list last, so it reflects the route selection made above.
            update_parcours();
        }

        /// <summary>
        /// Per-frame render: sync free ride with steering, update the camera animation, draw the
        /// terrain, flag and route spheres, overlay the circular frame, then the weather info,
        /// controls and name.
        /// </summary>
        public override void draw(Device device)
        {
            // reload_terrain clears the mesh, so the next frame lands here and reloads it.
            if (my_terrain_mesh.get_mesh() == null)
                init_3d_parcours();

            // Positions the flag before the flag's world matrix below reads my_flag_mesh.my_pos.
            set_flag_pos();

            if (VirtualReality.instance().settings.has_steering())
            {
                // ProCom gebruiken: altijd  free ride
                if (!my_show_free_ride)
                {
                    my_show_free_ride = true;
                    // Re-running the terrain change rebuilds the list with the start point rows
                    // now included.
                    on_terrain_change(my_terraintable.get_selection());
                    my_remove_button.enable(true);
                }
            }
            else
            if (my_show_free_ride)
            {
                my_show_free_ride = false;
                on_terrain_change(my_terraintable.get_selection());
                // no steering any more, so removing is enabled again (the rule of restart)
                my_remove_button.enable(true);
            }

            draw_background();

            // Clamps zoom so the eye stays between y 0.1 (zoom 0.5) and y 0.9 (zoom 1.5); see the
            // view matrix below.
            if (my_texture_zoom < 0.5) my_texture_zoom = 0.5f;
            else
            if (my_texture_zoom > 1.5) my_texture_zoom = 1.5f;

            // Idle animation: the spin grows by 0.001 radian per frame, and zoom drifts toward 1
            // in 0.005 steps with a dead band of 1..1.01. For example, from zoom 0.9 it takes 20
            // frames to reach 1.0.
            if (my_prev_mouse_pos == new Point(0, 0))
            {
                my_texture_rotate += 0.001f;
                if (my_texture_zoom < 1) my_texture_zoom += 0.005f;
                else
                if (my_texture_zoom > 1.01) my_texture_zoom -= 0.005f;
            }

            // Three white directional lights, two from above and one from below, so the minimap is
            // lit from every side as it turns.
            device.Lights[0].Type = LightType.Directional;
            device.Lights[0].Diffuse = Color.White;
            device.Lights[0].Direction = new Vector3(1f, -1f, 1f);
            device.Lights[0].Enabled = true;

            device.Lights[1].Type = LightType.Directional;
            device.Lights[1].Diffuse = Color.White;
            device.Lights[1].Direction = new Vector3(-1f, -1f, 1f);
            device.Lights[1].Enabled = true;

            device.Lights[2].Type = LightType.Directional;
            device.Lights[2].Diffuse = Color.White;
            device.Lights[2].Direction = new Vector3(0f, 1f, -1f);
            device.Lights[2].Enabled = true;

            device.RenderState.Ambient = Color.White;

            // Rotate, then uniform scale, then lift by the view height. Because rotation about Y
            // commutes with uniform scaling and with a Y shift, the route points can be pre-scaled
            // and lifted in update_route_points and only rotated here.
            device.Transform.World = Matrix.RotationY(my_texture_rotate) *
                                    Matrix.Scaling(my_terrain.my_view_scale, my_terrain.my_view_scale, my_terrain.my_view_scale) *
                                    Matrix.Translation(0.0f, my_terrain.my_view_height, 0.0f);
            // The eye moves along a line as zoom changes, while the target stays at (0,-0.3,0). At
            // zoom 1 the eye is at (0,0.5,-1); at zoom 0.5 it is at (0,0.1,-0.5), nearer and
            // lower.
            device.Transform.View = Matrix.LookAtLH(new Vector3(0.0f, -0.3f * (1-my_texture_zoom) + 0.5f*my_texture_zoom, -1.0f*my_texture_zoom), new Vector3(0.0f, -0.3f, 0.0f), new Vector3(0.0f, 1.0f, 0.0f));
            // 45 degree field of view, square aspect, and depth 0.05..3 around a minimap scaled to
            // about unit size.
            device.Transform.Projection = Matrix.PerspectiveFovLH((float)Math.PI / 4, 1.0f, 0.05f, 3f);

            // Only depth is cleared; the background drawn earlier stays visible behind the 3D
            // scene.
            device.Clear(ClearFlags.ZBuffer, Color.FromArgb(0x00, 0x00, 0x00), 1f, 0);
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.Lighting = true;
            device.RenderState.ZBufferEnable = true;
            device.RenderState.FillMode = FillMode.Solid;
            device.RenderState.CullMode = Cull.None;
            device.RenderState.ColorVertex = true;
            device.RenderState.DiffuseMaterialSource = ColorSource.Color1;
            device.RenderState.SpecularMaterialSource = ColorSource.Color2;
            device.RenderState.AmbientMaterialSource = ColorSource.Material;
            device.RenderState.EmissiveMaterialSource = ColorSource.Material;

            device.SetTexture(0, null);

            my_terrain_mesh.draw(device);

            // Point filtering applies to the flag only; it is switched off again after the flag is
            // drawn.
            device.SamplerState[0].MinFilter = TextureFilter.Point;
            device.SamplerState[0].MagFilter = TextureFilter.Point;
            device.SamplerState[0].MipFilter = TextureFilter.Point;

            // Flag vanuit een andere hoek renderen
            device.Transform.World = Matrix.RotationY(-(float)Math.PI / 2) *
                                        Matrix.Translation(my_flag_mesh.my_pos.X, my_flag_mesh.my_pos.Y, my_flag_mesh.my_pos.Z) *
                                        Matrix.RotationY(my_texture_rotate);

            my_flag_mesh.draw(device);

            device.SamplerState[0].MinFilter = TextureFilter.None;
            device.SamplerState[0].MagFilter = TextureFilter.None;
            device.SamplerState[0].MipFilter = TextureFilter.None;

            if (VirtualReality.instance().selected_route != null)
            {
                device.RenderState.AlphaBlendEnable = true;
                device.RenderState.Lighting = true;
                device.RenderState.ZBufferEnable = true;
                device.SetTexture(0, null);
                device.Material = my_sphere_material;
                VrRoute route = VirtualReality.instance().selected_route;

                // The start value is far from any minimap point, so the first route point always
                // passes the distance check.
                Vector3 prev_pos = new Vector3(9.999999e6f, 1e8f, 9.999999e6f);

                // A null cache is rebuilt here; an empty list (terrain scale 0) is kept and simply
                // draws nothing.
                if (my_route_points == null)
                    update_route_points();

                foreach (Vector3 pos in my_route_points)
                {
                    // Thins the spheres: a point within half a radius (2 units) of the last drawn
                    // point is skipped, and prev_pos only moves when a sphere is drawn.
                    if (Vector3.Subtract(pos, prev_pos).Length() >= SPHERE_RADIUS * 0.5)
                    {
                        // Points are already in view space, so only translation and the shared
                        // spin are applied.
                        device.Transform.World = Matrix.Translation(pos.X, pos.Y, pos.Z)*
                                                Matrix.RotationY(my_texture_rotate);
                        my_sphere.DrawSubset(0);
                        prev_pos = pos;
                    }
                }
            }

            // Stretches the 1024 by 1024 circle texture over the whole virtual screen as a frame
            // around the minimap.
            App.SEngine.SetTexture(my_cirkel_texture);
            App.SEngine.AddToBuffer(new Rectangle(0,0,1024,1024), new Rectangle(0,0,VIRT_WIDTH,VIRT_HEIGHT));
            App.SEngine.Render();
            int i;

            // Outdoor terrains show wind direction, wind speed and weather rows at y 80, 160 and
            // 240. i counts these rows so the day/night row goes below them: y 320 outdoors, or y
            // 80 indoors.
            if (VirtualReality.instance().selected_terrain.is_indoor() == false)
            {
                my_icons.draw(1, 1250, 80, 0.35);
                // The text key ends with the stored setting value, so each value picks its own
                // text.
                my_font.draw(Language.get_text("weersinstellingen.knop.0.select." + CoreSettings.instance().my_soldetro_winddirection), 1340, 110, System.Drawing.Color.FromArgb(255, 255, 255));

                my_icons.draw(7, 1250, 160, 0.35);
                my_font.draw(Language.get_text("weersinstellingen.knop.1.select." + CoreSettings.instance().my_soldetro_windspeed), 1340, 190, System.Drawing.Color.FromArgb(255, 255, 255));

                my_icons.draw(3, 1250, 240, 0.35);
                my_font.draw(Language.get_text("weersinstellingen.knop.2.select." + CoreSettings.instance().my_soldetro_weather), 1340, 270, System.Drawing.Color.FromArgb(255, 255, 255));

                i = 3;
            }
            else i = 0;

            if (VirtualReality.instance().selected_terrain.has_night_map())
            {
                my_icons.draw(9, 1250, 80+i*80, 0.35);
                my_font.draw(Language.get_text("weersinstellingen.knop.3.select." + CoreSettings.instance().my_soldetro_day_night), 1340, 110 + i * 80, System.Drawing.Color.FromArgb(255, 255, 255));
            }

            draw_controls(device);
            draw_name();
        }

        /// <summary>
        /// Opens the weather settings screen.
        /// </summary>
        protected void on_weer()
        {
            MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_weather_settings);
        }

        /// <summary>
        /// Arms rename mode; the next selected route row opens the name dialog.
        /// </summary>
        protected void on_naam()
        {
            my_action = Action.RENAME;
            my_rename_button.set_selectable(false);
        }

        /// <summary>
        /// Converts each route log position to minimap view space and stores it in my_route_points.
        /// With no route, mesh or terrain the cache becomes null. With a terrain scale of 0 it
        /// becomes an empty list, which avoids dividing by zero.
        /// </summary>
        protected void update_route_points()
        {
            VrRoute route = VirtualReality.instance().selected_route;

            if (route == null || my_terrain_mesh == null || my_terrain == null)
            {
                my_route_points = null;
                return;
            }

            my_route_points = new ArrayList();

            if (my_terrain.my_scale == 0)
                return;

            MenuApp.instance().Cursor = Cursors.WaitCursor;

            for (int i = 0; i < route.log_items_count; i++)
            {
                Fortius.brarelio.VrRoute.FsImLogItem item = route.get_log_item(i);
                // Log coordinates are divided by the terrain scale and shifted by its offsets. For
                // example, with x 500, scale 1000 and offset -0.2, the minimap x is 0.3.
                Vector3 pos = new Vector3(item.position.x / my_terrain.my_scale + my_terrain.my_x_offset,
                                          item.position.y / my_terrain.my_scale + my_terrain.my_y_offset,
                                          item.position.z / my_terrain.my_scale + my_terrain.my_z_offset);

                IntersectInformation inter = new IntersectInformation();
                // Lowers the point by 0.1 and casts a ray straight up. A hit moves the point onto
                // the mesh surface at the hit distance; a miss restores the original height.
                pos.Y -= 0.1f;
                if (my_terrain_mesh.get_mesh().Intersect(pos, new Vector3(0.0f, 1.0f, 0.0f), out inter))
                    pos.Y += inter.Dist;
                else
                    pos.Y += 0.1f;

                // Applies the same view scale and lift that draw applies to the terrain, so the
                // points sit on the drawn minimap.
                pos *= my_terrain.my_view_scale;
                pos += new Vector3(0, my_terrain.my_view_height, 0);

                my_route_points.Add(pos);
            }

            MenuApp.instance().Cursor = Cursors.Default;
        }

        /// <summary>
        /// Handles a row selection according to the armed mode. In NONE mode the row is mapped to a
        /// route: outside free ride route = row + 1, and index 0 is used for free ride.
        /// </summary>
        protected void my_parcours_on_select(int i)
        {
            switch (my_action)
            {
                case Action.NONE:
                    if (!my_show_free_ride)
                        VirtualReality.instance().select_route(i + 1);
                    else
                    {
                        // Start point row: free ride (route 0) starting from that start point.
                        if (i < my_terrain.startpoints.Count)
                        {
                            // is free_ride
                            VirtualReality.instance().select_route(0);
                            VirtualReality.instance().startpoint = i;
                        }
                        else
                        {
                            // Route rows follow the start points. With 3 start points, row 3 gives
                            // k = 3 - 2 = 1, the first route, which matches the 1-based index in
                            // update_parcours.
                            int k = i - (my_terrain.startpoints.Count - 1);
                            VirtualReality.instance().select_route(k);
                        }
                    }

                    VrRoute route = VirtualReality.instance().selected_route;
                    if (route != null)
                    {
                        // win richting
                        int windDir = (int)route.header.windDirection;
                        // Raises a negative angle into 0..359 before bucketing. For example, -90
                        // becomes 270, and 270/45 = 6.
                        for (; windDir < 0; windDir += 360) ;
                        // Eight 45 degree sectors. The % 8 folds angles of 360 or more back, so
                        // 400 gives 8 % 8 = 0.
                        CoreSettings.instance().my_soldetro_winddirection = (windDir/45) % 8;

                        // win karakter
                        if (route.header.windStrength <= 0) CoreSettings.instance().my_soldetro_windspeed = 0;
                        else if (route.header.windStrength <= 12) CoreSettings.instance().my_soldetro_windspeed = 1;
                        else if (route.header.windStrength <= 24) CoreSettings.instance().my_soldetro_windspeed = 2;
                        else CoreSettings.instance().my_soldetro_windspeed = 3;
                    }

                    // Runs after every selection, including free ride (route 0);
                    // update_route_points sets the cache to null when there is no selected route.
                    update_route_points();
                    break;
                case Action.REMOVE:
                    // In REMOVE or RENAME mode the clicked row is not selected as a route; the
                    // dialog works on the table's current selection.
                    open_remove_dialog();
                    break;
                case Action.RENAME:
                    open_name_dialog(Language.get_text("trainingsprogrammanieuw.dialoog.0"));
                    break;
            }
        }

        /// <summary>
        /// Hovering selects only in NONE mode, so moving the cursor while remove or rename is armed
        /// does not open a dialog.
        /// </summary>
        protected void my_parcours_on_highlight(int i)
        {
            if (my_action == Action.NONE)
                my_parcours_on_select(i);
        }

        protected void my_parcours_on_activate()
        {

        }

        /// <summary>
        /// Arms remove mode; the next selected route row opens the confirm dialog.
        /// </summary>
        protected void on_remove()
        {
            my_action = Action.REMOVE;
            my_remove_button.set_selectable(false);
        }

        protected override void on_close()
        {
            base.on_close();
        }

        /// <summary>
        /// Switches terrain: drops any armed mode, selects the terrain, reloads its minimap, then
        /// resets the column titles, the first route and the list. The remove and rename handlers
        /// call it as well, to rebuild the list.
        /// </summary>
        private void on_terrain_change(int i)
        {
            if (my_action != Action.NONE)
                set_no_action();

            VirtualReality.instance().select_terrain(i);
            init_3d_parcours();
            ArrayList textlines = new ArrayList();
            textlines.Add(Language.get_text("parcours.info.1"));
            // The second column shows distance, or on lap terrains the laps text with its first
            // letter upper-cased.
            if (!VirtualReality.instance().selected_terrain.has_laps())
            {
                textlines.Add(Language.get_text("parcours.info.2"));
            }
            else
            {
                string s = Language.get_text("VRText.info.46");
                textlines.Add(s.Substring(0, 1).ToUpper() + s.Substring(1));
            }
            my_parcours.set_title(textlines);

            if (VirtualReality.instance().routes.Count > 0)
                my_parcours_on_select(0);

            update_parcours();
        }

        /// <summary>
        /// Refills the route table: start point rows first in free ride, then one row per route
        /// with its length in miles or km, prefixed by the lap count on lap terrains, and finally
        /// reselects row 0.
        /// </summary>
        protected void update_parcours()
        {
            my_parcours.clear();
            ArrayList usertxt = new ArrayList();

            if (my_show_free_ride)
            {
                foreach (Terrain.StartPoint sp in my_terrain.startpoints)
                {
                    usertxt = new ArrayList();
                    usertxt.Add(Language.get_text("parcours.info.3") + " " + sp.name);
                    usertxt.Add("");
                    my_parcours.add_row(usertxt);
                }
            }

            ArrayList routes = VirtualReality.instance().routes;
            // Routes are numbered from 1 here, matching select_route(i + 1) and the row mappings.
            int index = 1;
            foreach (string s in routes)
            {
                usertxt = new ArrayList();
                usertxt.Add(s);
                if (!VirtualReality.instance().selected_terrain.has_laps())
                {
                    if (CoreSettings.instance().my_system_options.my_is_in_miles)
                        usertxt.Add(StringFormatter.format_mi_from_meters(VirtualReality.instance().get_lenght_of_route(index)) + " mi");
                    else
                        usertxt.Add(StringFormatter.format_km_from_meters(VirtualReality.instance().get_lenght_of_route(index)) + " km");
                }
                else
                    if (CoreSettings.instance().my_system_options.my_is_in_miles)
                        usertxt.Add(VirtualReality.instance().get_laps_of_route(index) + " (" + StringFormatter.format_mi_from_meters(VirtualReality.instance().get_lenght_of_route(index)) + " mi)");
                    else
                        usertxt.Add(VirtualReality.instance().get_laps_of_route(index) + " (" + StringFormatter.format_km_from_meters(VirtualReality.instance().get_lenght_of_route(index)) + " km)");
                my_parcours.add_row(usertxt);
                index++;
            }
            my_parcours.set_selection(0);
        }

        /// <summary>
        /// Leaves remove or rename mode and makes both buttons usable and normal again.
        /// </summary>
        protected void set_no_action()
        {
            my_remove_button.set_selectable(true);
            my_remove_button.set_state(Component.State.NORMAL);

            my_rename_button.set_selectable(true);
            my_rename_button.set_state(Component.State.NORMAL);

            my_action = Action.NONE;
        }

        /// <summary>
        /// Opens a yes/no confirm. The focused control is reset and focus index 0 is chosen, so the
        /// dialog's first button takes focus on select(0).
        /// </summary>
        protected void open_remove_dialog()
        {
            GetSelectedControl().set_state(Component.State.NORMAL);
            m_selectedcontrol = 0;

            my_dialog = new Dialog(700, 200);

            my_dialog.set_text(Language.get_text("janeedialoog.dialoog.9"));

            PushButton ok_button = new PushButton(50, 170);
            ok_button.set_caption(Language.get_text("janeedialoog.knop.0"));
            ok_button.set_state(Component.State.NORMAL);
            ok_button.on_activate += new Component.ButtonActivate(on_remove_ok);
            my_dialog.add_button(ok_button);

            PushButton cancel_button = new PushButton(400, 170);
            cancel_button.set_caption(Language.get_text("janeedialoog.knop.1"));
            cancel_button.set_state(Component.State.NORMAL);
            cancel_button.on_activate += new Component.ButtonActivate(on_remove_cancel);
            my_dialog.add_button(cancel_button);

            select(0);
        }

        /// <summary>
        /// Maps the selected row to a route index the same way as my_parcours_on_select and applies
        /// -= with it on the route member, then rebuilds the screen. In free ride a start point row
        /// does nothing.
        /// </summary>
        protected void on_remove_ok()
        {
            set_no_action();
            int selected = my_parcours.get_selection();

            if (!my_show_free_ride)
            {
                VirtualReality.instance().route -= (selected + 1);
            }
            else 
            {
                if (selected >= my_terrain.startpoints.Count)
                {
                    int k = selected - (my_terrain.startpoints.Count - 1);
                    VirtualReality.instance().route -= k;
                }
            }

            on_terrain_change(my_terraintable.get_selection());
            // Clearing my_dialog closes the dialog.
            my_dialog = null;
        }

        protected void on_remove_cancel()
        {
            set_no_action();
            my_dialog = null;
        }

        /// <summary>
        /// Opens the rename dialog with a 16 character edit box prefilled with the first column of
        /// the selected row. The text argument is the prompt, so a refused name can reopen it with
        /// a message.
        /// </summary>
        protected void open_name_dialog(string text)
        {
            GetSelectedControl().set_state(Component.State.NORMAL);
            m_selectedcontrol = 0;

            my_dialog = new Dialog(700, 300);

            my_dialog.set_text(text);

            PushButton ok_button = new PushButton(100, 270);
            ok_button.set_caption("OK");
            ok_button.set_state(Component.State.NORMAL);
            ok_button.on_activate += new Component.ButtonActivate(on_name_ok);
            my_dialog.add_button(ok_button);

            PushButton cancel_button = new PushButton(450, 270);
            cancel_button.set_caption("Cancel");
            cancel_button.set_state(Component.State.NORMAL);
            cancel_button.on_activate += new Component.ButtonActivate(on_name_cancel);
            my_dialog.add_button(cancel_button);

            my_dialog_name = new EditButton(60, 170, Language.get_text("trainingsprogrammanieuw.knop.3"), "");
            my_dialog_name.set_max_charcount(16);
            my_dialog_name.set_value_width(340);
            my_dialog_name.set_value(my_parcours.get_selected(0));
            my_dialog.add_control(my_dialog_name);

            select(0);
        }

        protected void on_name_ok()
        {
            // A blank name is refused as the catalyst and video screens refuse it.
            if (my_dialog_name.get_value().Trim() == "")
            {
                // Reopening the dialog while the mode stays RENAME lets the user try again.
                open_name_dialog(Language.get_text("trainingsprogrammanieuw.dialoog.0"));
                return;
            }
            set_no_action();

            int selected = my_parcours.get_selection();

            if (!my_show_free_ride)
            {
                VirtualReality.instance().rename_route(selected+1, my_dialog_name.get_value());
            }
            else
            {
                if (selected >= my_terrain.startpoints.Count)
                {
                    // Same row-to-route mapping as the selection handler; start point rows cannot
                    // be renamed.
                    int k = selected - (my_terrain.startpoints.Count - 1);
                    VirtualReality.instance().rename_route(k, my_dialog_name.get_value());
                }
            }
            // The list is rebuilt in both modes, so it shows the new name at once.
            on_terrain_change(my_terraintable.get_selection());

            my_dialog = null;
        }

        protected void on_name_cancel()
        {
            set_no_action();
            my_dialog = null;
        }

        /// <summary>
        /// Clears the minimap mesh so the next draw reloads it through init_3d_parcours.
        /// </summary>
        public void reload_terrain()
        {
            my_terrain_mesh.set_mesh(null);
        }
    }
}
