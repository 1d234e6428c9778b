/*
 * Settings screen for the virtual-reality ride, built on UIScreen. Init creates a column of select
 * buttons, a close button and a shared info box. restart loads the buttons from CoreSettings and
 * VirtualReality settings, and also loads the bike mesh that draw spins each frame. Highlight
 * handlers fill the info box with help text and an icon. Change handlers push steering,
 * collisions, guide and 3D quality at once; everything else reaches the settings stores only in
 * save_settings, which runs on close and when focus leaves the quality button. A modal dialog,
 * opened from the heartbeat button, edits heart-rate on/off and keeps the min/max limits at least
 * one apart.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Fortius.core.vr;
using Fortius.core;
using ralsavik.gui;
using System.Management;

namespace Fortius.screen.vr
{
    public class ScreenVrSettings : ralsavik.gui.UIScreen
    {
        /// <summary>
        /// Single help panel shared by all highlight handlers; each one overwrites its text and
        /// icon, and the close button hides it.
        /// </summary>
        protected InfoBox my_info;

        /// <summary>
        /// Bike model shown in the preview, replaced as a whole by load_bike; draw needs it and
        /// both arrays below already loaded.
        /// </summary>
        protected Microsoft.DirectX.Direct3D.Mesh my_3d_bike;
        /// <summary>
        /// One entry per mesh subset, null where that subset has no texture file; draw checks each
        /// entry before binding it.
        /// </summary>
        protected Microsoft.DirectX.Direct3D.Texture[] meshTextures = null;
        protected Microsoft.DirectX.Direct3D.Material[] meshMaterials;
        /// <summary>
        /// Accumulated Y rotation angle in radians for the preview's world matrix, lowered by 0.01
        /// each frame so the bike turns continuously.
        /// </summary>
        protected float my_texture_rotate = 0f;

        protected SelectButton my_collisions;
        protected SelectButton my_bike;
        protected SelectButton my_sound;
        protected SelectButton my_heartbeat;
        protected SelectButton my_position;
        protected SelectButton my_traininginfo;
        protected SelectButton my_guide;
        protected SelectButton my_countdown;
        protected SelectButton my_steer;
        protected SelectButton my_dialog_heartbeat;
        protected SelectButton my_quality;

        protected ValueButton my_dialog_min;
        protected ValueButton my_dialog_max;

        /// <summary>
        /// Steering-attachment state seen on the previous frame; draw compares it with the live
        /// state to react only when the state changes.
        /// </summary>
        protected bool my_steer_was_attached;

        /// <summary>
        /// Static flag cleared on every restart.
        /// </summary>
        public static bool my_should_select_3d = false;

        public ScreenVrSettings()
        {
        }

        public override bool Init()
        {
            // The base Init sets the screen title; on failure none of the buttons are created, so
            // restart must not run afterwards.
            if (!Init(Language.get_text("imagicinstellingen.naam")))
            {
                return false;
            }
            
            // On/off buttons use index 0 for the first option and 1 for the second; every handler
            // maps index 0 to true.
            my_collisions = new SelectButton(0, 0, Language.get_text("imagicinstellingen.knop.1"));
            my_collisions.add_value(Language.get_text("imagicinstellingen.knop.1.select.0"));
            my_collisions.add_value(Language.get_text("imagicinstellingen.knop.1.select.1"));
            add_button(my_collisions);
            
            my_collisions.on_highlight += on_select_collisions;
            my_collisions.on_value_change += on_change_collisions;


            // Six bike options; the index is stored in CoreSettings and mapped to a mesh file in
            // on_change_bike, so the order must match that switch.
            my_bike = new SelectButton(0, 0, Language.get_text("imagicinstellingen.knop.2"));
            my_bike.add_value(Language.get_text("imagicinstellingen.knop.2.select.0"));
            my_bike.add_value(Language.get_text("imagicinstellingen.knop.2.select.1"));
            my_bike.add_value(Language.get_text("imagicinstellingen.knop.2.select.2"));
            my_bike.add_value(Language.get_text("imagicinstellingen.knop.2.select.3"));
            my_bike.add_value(Language.get_text("imagicinstellingen.knop.2.select.4"));
            my_bike.add_value(Language.get_text("imagicinstellingen.knop.2.select.5"));
            add_button(my_bike);
            my_bike.on_highlight += on_select_bike;
            my_bike.on_value_change += on_change_bike;

            // Sound, position, training info and countdown have no change handler, so their values
            // are stored only by save_settings.
            my_sound = new SelectButton(0, 0, Language.get_text("imagicinstellingen.knop.3"));
            my_sound.add_value(Language.get_text("imagicinstellingen.knop.1.select.0"));
            my_sound.add_value(Language.get_text("imagicinstellingen.knop.1.select.1"));
            add_button(my_sound);
            my_sound.on_highlight += on_select_sound;

            my_position = new SelectButton(0, 0, Language.get_text("imagicinstellingen.knop.5"));
            my_position.add_value(Language.get_text("imagicinstellingen.knop.1.select.0"));
            my_position.add_value(Language.get_text("imagicinstellingen.knop.1.select.1"));
            add_button(my_position);
            my_position.on_highlight += on_select_position;

            my_traininginfo = new SelectButton(0, 0, Language.get_text("imagicinstellingen.knop.6"));
            my_traininginfo.add_value(Language.get_text("imagicinstellingen.knop.1.select.0"));
            my_traininginfo.add_value(Language.get_text("imagicinstellingen.knop.1.select.1"));
            add_button(my_traininginfo);
            my_traininginfo.on_highlight += on_select_training;

            my_guide = new SelectButton(0, 0, Language.get_text("imagicinstellingen.knop.7"));
            my_guide.add_value(Language.get_text("imagicinstellingen.knop.1.select.0"));
            my_guide.add_value(Language.get_text("imagicinstellingen.knop.1.select.1"));
            add_button(my_guide);
            my_guide.on_highlight += on_select_guide;
            my_guide.on_value_change += on_change_guide;

            // Index i stands for (i + 1) * 5 seconds; restart and save_settings convert using that
            // rule, so adding an option here also needs those two formulas checked.
            my_countdown = new SelectButton(0, 0, Language.get_text("imagicinstellingen.knop.8"));
            my_countdown.add_value("5 sec");
            my_countdown.add_value("10 sec");
            my_countdown.add_value("15 sec");
            my_countdown.add_value("20 sec");
            add_button(my_countdown);
            my_countdown.on_highlight += on_select_countdown;


            my_steer = new SelectButton(0, 0, Language.get_text("imagicinstellingen.knop.9"));
            my_steer.add_value(Language.get_text("imagicinstellingen.knop.1.select.0"));
            my_steer.add_value(Language.get_text("imagicinstellingen.knop.1.select.1"));
            add_button(my_steer);
            my_steer.on_highlight += on_select_steer;
            my_steer.on_value_change += on_change_steer;

            my_heartbeat = new SelectButton(0, 0, Language.get_text("imagicinstellingen.knop.4"));
            my_heartbeat.add_value(Language.get_text("imagicinstellingen.knop.1.select.0"));
            my_heartbeat.add_value(Language.get_text("imagicinstellingen.knop.1.select.1"));
            add_button(my_heartbeat);
            my_heartbeat.on_highlight += on_select_heartbeat;

            // Activating the heartbeat button opens the dialog instead of cycling the value
            // directly.
            my_heartbeat.on_activate += on_activate_heartbeat;


            my_quality = new SelectButton(0, 0, Language.get_text("imagicinstellingen.knop.10"));
            my_quality.add_value(Language.get_text("imagicinstellingen.knop.10.select.0"));
            my_quality.add_value(Language.get_text("imagicinstellingen.knop.10.select.1"));
            my_quality.add_value(Language.get_text("imagicinstellingen.knop.10.select.2"));
            my_quality.add_value(Language.get_text("imagicinstellingen.knop.10.select.3"));
            add_button(my_quality);
            // Quality changes are saved to Settings3d at once; leaving the button (on_deactivate)
            // saves everything and may open the detailed 3D screen.
            my_quality.on_value_change += on_quality_change;
            my_quality.on_deactivate += on_3d;
            my_quality.on_highlight += on_select_3d;

            //CONTROL BUTTONS
            PushButton button_close = add_push_button(Language.get_text("imagicinstellingen.knop.11"));
            button_close.on_activate += on_close;
            button_close.on_highlight += on_select_close;
            
            // Created after the buttons and starting empty; it stays blank until the first
            // highlight handler runs.
            my_info = new InfoBox(70, 100, 160, 550, 300, true);
            my_info.set_text("");
            add_control(my_info);
           
            // Marks the screen as initialised for the base class once every control exists.
            my_is_init = true;
            return true;
        }

        public override void restart()
        {
            base.restart();

            my_should_select_3d = false;

            // Stored inverted on purpose: the first draw then always sees a mismatch and runs one
            // branch, which enables or disables the steer button to match the hardware.
            my_steer_was_attached = !MenuApp.instance().get_fortius_device().steer_is_attached();
            my_steer.set_value(VirtualReality.instance().settings.has_steering() ? 0 : 1);
            // Called by hand so collisions and guide are refreshed and enabled from the steering
            // value just loaded.
            on_change_steer(my_steer.get_value());
            
            my_collisions.set_value(VirtualReality.instance().settings.has_collisions() ? 0 : 1);


            // Sets the button and loads the matching mesh; the mesh must be loaded before the
            // first draw.
            my_bike.set_value(CoreSettings.instance().my_soldetro_bike);
            on_change_bike(CoreSettings.instance().my_soldetro_bike);
            // A terrain with its own bike forces that model, so the choice is locked while it is
            // selected.
            if (VirtualReality.instance().selected_terrain.has_unique_bike())
            {
                my_bike.enable(false);
            }
            else
            {
                my_bike.enable(true);
            }
            
            my_sound.set_value(CoreSettings.instance().my_catalyst_sound);
            
            my_heartbeat.set_value(CoreSettings.instance().my_catalyst_heartbeat);
            
            my_position.set_value(CoreSettings.instance().my_soldetro_cyclist_pos);
            my_traininginfo.set_value(CoreSettings.instance().my_soldetro_traininginfo);
            my_guide.set_value(VirtualReality.instance().settings.show_guide() ? 0 : 1);

            // Seconds to index: a stored 15 gives 15 / 5 - 1 = 2, the "15 sec" option.
            my_countdown.set_value(CoreSettings.instance().my_catalyst_countdown / 5 - 1);

            Settings3d s3d = VirtualReality.instance().settings_3d;
            s3d.Load();
            // A stored quality of -1 falls back to option 1, which is also written back at once
            // through on_quality_change.
            if (s3d.Quality == -1)
            {
                my_quality.set_value(1);
                on_quality_change(1);
            }
            else
            {
                my_quality.set_value(s3d.Quality);
            }
            
        }

        public override void draw(Microsoft.DirectX.Direct3D.Device device)
        {
            // Hot-plug handling: when steering appears or disappears during the screen, the button
            // is enabled to match and the steering setting is reapplied, which also refreshes
            // collisions and guide.
            if (MenuApp.instance().get_fortius_device().steer_is_attached() && !my_steer_was_attached)
            {
                my_steer.enable(true);
                my_steer.set_value(VirtualReality.instance().settings.has_steering() ? 0 : 1);
                on_change_steer(my_steer.get_value());
                my_steer_was_attached = true;
            }
            else if (!MenuApp.instance().get_fortius_device().steer_is_attached() && my_steer_was_attached)
            {
                my_steer.enable(false);
                my_steer.set_value(VirtualReality.instance().settings.has_steering() ? 0 : 1);
                on_change_steer(my_steer.get_value());
                my_steer_was_attached = false;
            }
            
            draw_background();
            // A single directional light plus grey ambient light the preview; materials copy
            // diffuse into ambient in load_bike, so the ambient term tints each part in its own
            // colour.
            device.Lights[0].Type = Microsoft.DirectX.Direct3D.LightType.Directional;
            device.Lights[0].Direction = new Microsoft.DirectX.Vector3(1.0f, -1.0f, 1.0f);
            device.Lights[0].Enabled = true;
            device.RenderState.Ambient = System.Drawing.Color.FromArgb(0x909090);

            my_texture_rotate -= 0.01f;
            // The whole world is rotated, so the mesh turns about the Y axis through the origin
            // while the camera stays fixed.
            device.Transform.World = Matrix.RotationY(my_texture_rotate);

            // The camera sits 2.5 units in front of the point (0.4, 0.4, 0) and looks straight at
            // it along +Z, with Y up.
            device.Transform.View = Matrix.LookAtLH(new Microsoft.DirectX.Vector3(0.4f, 0.4f, -2.5f), new Microsoft.DirectX.Vector3(0.4f, 0.4f, 0.0f), new Microsoft.DirectX.Vector3(0, 1, 0));
            // 45 degree field of view, square aspect, near plane 1 and far plane 3, so only
            // geometry 1 to 3 units from the camera along its view direction is drawn.
            device.Transform.Projection = Matrix.PerspectiveFovLH(((float)Math.PI / 4), 1.0f, 1.0f, 3.0f);

            device.RenderState.ZBufferEnable = true;
            // One pass per material subset; the render states are set again on each pass, so
            // nothing a subset sets carries over to the next.
            for (int i = 0; i < meshMaterials.Length; i++)
            {
                device.RenderState.AlphaBlendEnable = true;
                device.RenderState.AlphaTestEnable = true;
                device.RenderState.ReferenceAlpha = 4;
                device.RenderState.Lighting = true;
                device.RenderState.ZBufferEnable = true;
                device.RenderState.CullMode = Cull.CounterClockwise;
                // The texture is cleared first so that an untextured subset does not reuse the
                // previous subset's texture.
                device.SetTexture(0, null);
                device.Material = meshMaterials[i];
                if (meshTextures[i] != null)
                {
                    device.SetTexture(0, meshTextures[i]);
                }
                my_3d_bike.DrawSubset(i);
            }

            // Controls are drawn after the mesh so they appear over the preview.
            draw_controls(device);

        }

        #region event implementations for collisions

        private void on_select_collisions()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("imagicinstellingen.knop.1.info"));
            my_info.set_icon(7);

        }
         

        private void on_change_collisions(int i)
        {
            // Writes the setting at once; the parameter is ignored and the button's current value
            // is read instead.
            VirtualReality.instance().settings.collisions = (my_collisions.get_value() == 0);
        }

        #endregion

        #region event implementations for bikes

        void on_select_bike()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("imagicinstellingen.knop.2.info"));
            my_info.set_icon(5);

        }

        /// <summary>
        /// Values outside 0 to 5 match no case and load nothing, so the previous mesh stays shown.
        /// </summary>
        void on_change_bike(int val)
        {
            if (!VirtualReality.instance().selected_terrain.has_unique_bike())
            {
                switch (val)
                {
                    case 0: load_bike("RACEFIETS deROSA.x"); break;
                    case 1: load_bike("RACEFIETS GIANT.x"); break;
                    case 2: load_bike("RACEFIETS PINARELLO.x"); break;
                    case 3: load_bike("MOUNTAINBIKE_GIANT.x"); break;
                    case 4: load_bike("MOUNTAINBIKE_JAN.x"); break;
                    case 5: load_bike("MOUNTAINBIKE_BRARELIO.x"); break;
                }
            }
            else
            {
                // A terrain-specific bike overrides the selected index entirely.
                load_bike(VirtualReality.instance().selected_terrain.unique_bike);
            }

        }


        /// <summary>
        /// Loads a .x mesh and its materials and textures from the bikes folder, replacing the
        /// three preview fields.
        /// </summary>
        protected void load_bike(String filename)
        {
            // The fields are cleared before loading, so a failing load leaves them null rather
            // than half old and half new.
            meshTextures = null;
            meshMaterials = null;
            my_3d_bike = null;

            ExtendedMaterial[] meshMaterialsExtended = null;
            
            Microsoft.DirectX.Direct3D.Device device = MenuApp.GetDevice();

            device.RenderState.ZBufferEnable = true;
            device.RenderState.Ambient = System.Drawing.Color.White;
            // Managed mesh on the shared menu device; the extended materials come back as an out
            // parameter, one per subset.
            my_3d_bike = Mesh.FromFile("fortius\\bikes\\" + filename, MeshFlags.Managed, device, out meshMaterialsExtended);
            
            if (meshTextures == null)
            {
                // Both arrays are sized to the material count, which matches the subset indices
                // draw walks through.
                meshTextures = new Texture[meshMaterialsExtended.Length];
                meshMaterials = new Microsoft.DirectX.Direct3D.Material[meshMaterialsExtended.Length];
                
                for (int i = 0; i < meshMaterialsExtended.Length; i++)
                {
                    meshMaterials[i] = meshMaterialsExtended[i].Material3D;
                    // Ambient is copied from diffuse so the ambient light set in draw tints each
                    // part in its own colour rather than grey.
                    meshMaterials[i].Ambient = meshMaterials[i].Diffuse;
                    if (meshMaterialsExtended[i].TextureFilename != null)
                    {
                        // Texture names in the model are resolved relative to the same bikes
                        // folder as the mesh.
                        meshTextures[i] = Microsoft.DirectX.Direct3D.TextureLoader.FromFile(device, "fortius\\bikes\\" + meshMaterialsExtended[i].TextureFilename);
                    }
                    else
                    {
                        meshTextures[i] = null;
                    }
                }
            }
        }

        #endregion

        #region event implementations for sound

        void on_select_sound()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("imagicinstellingen.knop.3.info"));
            my_info.set_icon(1);
        }

        #endregion

        #region event implementations for heartbeat

        void on_select_heartbeat()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("imagicinstellingen.knop.4.info"));
            my_info.set_icon(2);
        }

        /// <summary>
        /// Activation opens the heart-rate dialog; the on/off value is changed there rather than on
        /// this button.
        /// </summary>
        void on_activate_heartbeat()
        {
            on_heartbeat_dialog();
        }

        #endregion

        #region event implementations for position

        void on_select_position()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("imagicinstellingen.knop.5.info"));
            my_info.set_icon(10);
        }

        #endregion

        #region event implementations for training info

        void on_select_training()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("imagicinstellingen.knop.6.info"));
            my_info.set_icon(11);
        }

        #endregion

        #region event implementations for guide

        void on_select_guide()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("imagicinstellingen.knop.7.info"));
            my_info.set_icon(6);
        }

        void on_change_guide(int i)
        {
            // The parameter is ignored; the button's own value decides, with index 0 meaning the
            // guide is shown.
            VirtualReality.instance().settings.guide = (my_guide.get_value() == 0);
        }

        #endregion

        #region event implementations for countdown

        void on_select_countdown()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("imagicinstellingen.knop.8.info"));
            my_info.set_icon(8);
        }

        #endregion

        #region event implementations for steering
        void on_select_steer()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("imagicinstellingen.knop.9.info"));
            my_info.set_icon(12);
        }

        /// <summary>
        /// Applies steering first, then reloads collisions and guide from the settings object and
        /// enables them only while steering is on.
        /// </summary>
        void on_change_steer(int i)
        {
            VirtualReality.instance().settings.steering = my_steer.get_value() == 0;
            my_collisions.set_value(VirtualReality.instance().settings.has_collisions() ? 0 : 1);
            my_guide.set_value(VirtualReality.instance().settings.show_guide() ? 0 : 1);
            my_collisions.enable(VirtualReality.instance().settings.has_steering());
            // Moves the focus off collisions so it does not stay on a button that may just have
            // been disabled.
            if (GetSelectedControl() == my_collisions)
            {
                SelectNextControl();
            }
            my_guide.enable(VirtualReality.instance().settings.has_steering());
        }
        #endregion

        #region event implementations for 3d quality

        /// <summary>
        /// Loads first so the other stored 3D fields are kept, then saves the whole set with the
        /// new quality index.
        /// </summary>
        protected void on_quality_change(int i)
        {
            Settings3d s3d = VirtualReality.instance().settings_3d;
            s3d.Load();
            s3d.quality = i;
            s3d.Save();
        }

        protected void on_select_3d()
        {
            my_info.set_visible(true);
            my_info.set_text(Language.get_text("imagicinstellingen.knop.10.info"));
            my_info.set_icon(11);
        }


        /// <summary>
        /// Runs when focus leaves the quality button: everything is saved first, and the last
        /// option (index 3) leads to the detailed 3D settings screen.
        /// </summary>
        protected void on_3d()
        {
            save_settings();
            if (my_quality.get_value() == 3)
            {
                MenuApp.instance().to_screen(MenuApp.instance().my_screenmanager.my_3d_settings);
            }
        }
        
        #endregion

        #region event implementations for info (close-button)

        /// <summary>
        /// The close button has no help text, so the panel is hidden and its icon cleared with -1.
        /// </summary>
        protected void on_select_close()
        {
            my_info.set_visible(false);
            my_info.set_icon(-1);
        }

        #endregion

        #region event implementations for heartbeat-dialog
        /// <summary>
        /// Builds a modal dialog that edits a copy of the heartbeat on/off value plus the high and
        /// low limits, which are written back only on OK.
        /// </summary>
        protected void on_heartbeat_dialog()
        {
            // The screen's highlighted control is reset and the index set to 0 so no screen button
            // looks selected while the dialog is open.
            GetSelectedControl().set_state(Component.State.NORMAL);
            m_selectedcontrol = 0;            
            
            my_dialog = new Dialog(700, 450);
            my_dialog.set_text(Language.get_text("hartslag.info.0"));

            PushButton button_ok = new PushButton(440, 425);
            button_ok.set_caption("OK");
            button_ok.set_state(Component.State.NORMAL);
            button_ok.on_activate += on_heartbeat_dialog_ok;
            my_dialog.add_button(button_ok);
                        
            my_dialog_heartbeat = new SelectButton(40, 130, Language.get_text("imagicinstellingen.knop.4"));
            my_dialog_heartbeat.add_value(Language.get_text("imagicinstellingen.knop.1.select.0"));
            my_dialog_heartbeat.add_value(Language.get_text("imagicinstellingen.knop.1.select.1"));
            my_dialog_heartbeat.set_value(my_heartbeat.get_value());            
            my_dialog.add_control(my_dialog_heartbeat);
            my_dialog_heartbeat.on_value_change += on_heartbeat_dialog_onoff;
            
            // Limits run from 30 to 230; the defaults 180 and 90 are overwritten at once with the
            // stored values.
            my_dialog_max = new ValueButton(40, 215, Language.get_text("hartslag.knop.0"));            
            my_dialog_max.set_border_values(30, 230);
            my_dialog_max.set_value(180);
            my_dialog.add_control(my_dialog_max);
            my_dialog_max.set_value(CoreSettings.instance().my_catalyst_heartbeat_high);
            my_dialog_max.on_value_change += on_heartbeat_dialog_max;
            
            my_dialog_min = new ValueButton(40, 300, Language.get_text("hartslag.knop.1"));            
            my_dialog_min.set_border_values(30, 230);
            my_dialog_min.set_value(90);
            my_dialog.add_control(my_dialog_min);
            my_dialog_min.set_value(CoreSettings.instance().my_catalyst_heartbeat_low);
            my_dialog_min.on_value_change += on_heartbeat_dialog_min;

            // Called once by hand so the limit buttons start enabled or disabled to match the
            // initial on/off value.
            on_heartbeat_dialog_onoff(my_dialog_heartbeat.get_value());
    
            select(0);
        }

        /// <summary>
        /// Index 1 (the second option, off) disables both limit buttons; any other value enables
        /// them.
        /// </summary>
        protected void on_heartbeat_dialog_onoff(int i)
        {
            if (i == 1)
            {
                my_dialog_min.enable(false);
                my_dialog_max.enable(false);
            }
            else
            {
                my_dialog_min.enable(true);
                my_dialog_max.enable(true);
            }
        }

        /// <summary>
        /// Keeps max above min: with min at 90, moving max down to 90 pushes it back to 91.
        /// </summary>
        protected void on_heartbeat_dialog_max(int i)
        {
            if (i <= my_dialog_min.get_value())
            {
                my_dialog_max.set_value(my_dialog_min.get_value() + 1);
            }
        }

        /// <summary>
        /// Keeps min below max: with max at 180, moving min up to 180 pulls it back to 179.
        /// </summary>
        protected void on_heartbeat_dialog_min(int i)
        {
            if (i >= my_dialog_max.get_value())
            {
                my_dialog_min.set_value(my_dialog_max.get_value() - 1);
            }
        }
        
        /// <summary>
        /// The on/off value goes only to the screen button and is stored later by save_settings;
        /// the limits are written to CoreSettings immediately.
        /// </summary>
        protected void on_heartbeat_dialog_ok()
        {
            my_heartbeat.set_value(my_dialog_heartbeat.get_value());
            CoreSettings.instance().my_catalyst_heartbeat_high = my_dialog_max.get_value();
            CoreSettings.instance().my_catalyst_heartbeat_low = my_dialog_min.get_value();
            // Drops the dialog reference and returns the focus to the heartbeat button.
            my_dialog = null;
            select(my_heartbeat);
        }

        #endregion

        #region event implementations for close button

        /// <summary>
        /// Copies every button into the settings objects, with index 0 meaning true for the on/off
        /// flags, and then persists the VR settings.
        /// </summary>
        protected void save_settings()
        {
            VirtualReality.instance().settings.collisions = (my_collisions.get_value() == 0);
            CoreSettings.instance().my_soldetro_bike = my_bike.get_value();
            CoreSettings.instance().my_catalyst_sound = my_sound.get_value();
            CoreSettings.instance().my_catalyst_heartbeat = my_heartbeat.get_value();
            CoreSettings.instance().my_soldetro_cyclist_pos = my_position.get_value();
            CoreSettings.instance().my_soldetro_traininginfo = my_traininginfo.get_value();
            VirtualReality.instance().settings.guide = (my_guide.get_value() == 0);

            // Index back to seconds: index 2 gives (2 + 1) * 5 = 15.
            CoreSettings.instance().my_catalyst_countdown = (my_countdown.get_value() + 1) * 5;
            CoreSettings.instance().my_catalyst_heartbeat = my_heartbeat.get_value();
            VirtualReality.instance().settings.steering = my_steer.get_value() == 0;

            VirtualReality.instance().save_settings();
        }

        /// <summary>
        /// Settings are saved before the base close runs, so every path that leaves through the
        /// close button stores the current values.
        /// </summary>
        protected override void on_close()
        {
            save_settings();

            base.on_close();

        }

        #endregion

    }
}
