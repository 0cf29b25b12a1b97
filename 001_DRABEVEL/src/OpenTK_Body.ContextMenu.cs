/*
 * Draws the 3D body view's delta-angle arrows, clears the OpenGL scene, and answers camera,
 * height, distance, angle and floor-plane queries for the rest of the program. It also handles
 * mouse input on the GL control. A right click ray-picks marker spheres first and body joint
 * spheres second, then opens a WPF context menu for a bone, a sphere or the empty scene. The click
 * handlers act on the sphere list chosen by universalCamera, using the shared fields
 * selected_sphere and menu_selected_bone that were set when the menu opened. Each GL access locks
 * MainWindow.thisLock, makes the glc context current on the calling thread, and releases it with
 * MakeCurrent(null) afterwards so other code can take it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using Microsoft.Kinect;
using OpenTK.Graphics.OpenGL;

namespace DRABEVEL
{
    partial class OpenTK_Body
    {
        /// <summary>
        /// renderizado de datos del objeto DeltaAngle
        /// </summary>
        /// <param name="covarianceMatrix"></param>
        /// <param name="joints"></param>
        private void RenderDeltaAngles(Vector2[,] covarianceMatrix, IReadOnlyDictionary<JointType, Joint> joints)
        {
            // A null matrix means there are no delta-angle values yet, so nothing is drawn for
            // this frame.
            if (covarianceMatrix == null) return;

            List<Vector3> shpere_renderCoordinates = sphereList.Get_ListCoordinete(FilterType.All);
            // The DeltaAngle-filtered lists are read by the same index q, so they must be
            // parallel: the same length and order, one entry per delta-angle sphere. The loop
            // bound comes from the render-coordinate list only.
            List<Vector3> deltaAngle_renderCoordinates = sphereList.Get_ListCoordinete(FilterType.DeltaAngle);
            List<Vector3> deltaAngle_kinectCoordinates = sphereList.Get_ListKinectCoordinete(FilterType.DeltaAngle);
            List<int> deltaAngle_indexCoordinates = sphereList.Get_ListIndexCoordinete(FilterType.DeltaAngle);
            List<SpheresList.JointType> list_jointType = sphereList.Get_ListJointType(FilterType.DeltaAngle);

            for (int q = 0; q < deltaAngle_renderCoordinates.Count; q++)
            {
                // The joint type number of the current sphere is the row index into
                // covarianceMatrix and is compared with the keys of jointSphere_Access. It must
                // lie within the matrix's first dimension.
                int parent_id = (int)list_jointType[q];
                Vector3 sphere = deltaAngle_renderCoordinates[q];
                Vector3 position_kinectA = deltaAngle_kinectCoordinates[q];

                // Translating to the sphere's render position lets each arrow start at the local
                // origin (Vector3.Zero). PopMatrix restores the modelview matrix so the next
                // sphere is not offset by this one.
                GL.PushMatrix();
                GL.Translate(sphere.X, sphere.Y, sphere.Z);

                // Walks every entry of jointSphere_Access by position, drawing one arrow for each
                // joint other than the sphere's own joint.
                int tokenLength = sphereList.jointSphere_Access.Count;
                int tokenPos = 0;
                while (tokenPos < tokenLength)
                {
                    SpheresList.Sphere esfera = sphereList.jointSphere_Access.ElementAt(tokenPos).Value;
                    int i = (int)sphereList.jointSphere_Access.ElementAt(tokenPos).Key;
                    // Skips the diagonal entry [parent_id, parent_id], so a joint never gets an
                    // arrow pointing to itself.
                    if (i != parent_id)
                    {
                        Vector3 position_kinectB = new Vector3(esfera.kinectX, esfera.kinectY, esfera.kinectZ);
                        // The Vector2 at [row = this sphere's joint, column = other joint] holds
                        // the pair of angles that RotateAroundHorizontalVertical applies to the
                        // direction vector.
                        Vector2 palabra = covarianceMatrix[parent_id, i];
                        float x = palabra.X;
                        float y = palabra.Y;

                        // The base direction is B minus ten times A, built from Kinect-space
                        // coordinates rather than render coordinates, and scaled to unit length.
                        Vector3 vector = (position_kinectB - position_kinectA * 10).Normalized();
                        vector.Normalize();
                        float distance = 2.0f;
                        // After rotation the unit vector is multiplied by 2.0, so every arrow is 2
                        // units long in the sphere's translated frame, whatever the real joint
                        // distance is.
                        Vector3 vectaux = SphericalAngles.RotateAroundHorizontalVertical(vector, palabra) * distance;
                        // Draws a red arrow from the sphere's centre to the rotated tip. The 0.02
                        // and 10 values are passed to Arrow unchanged.
                        _3D_geometric.Arrow(System.Drawing.Color.Red, Vector3.Zero, vectaux, 0.02, 10);
                    }
                    tokenPos++;
                }
                GL.PopMatrix();
            }
        }

        /// <summary>
        /// renderizar la escena cuando no se a detectado ningún cuerpo.
        /// </summary>
        public void ClearScreen()
        {
            // The outer try makes sure a GL failure only gets logged. In each catch the context is
            // released if this thread still holds it.
            try
            {
                // Locking MainWindow.thisLock keeps other code that takes the same lock from using
                // the same GL context while the screen is cleared.
                lock (MainWindow.thisLock)
                {
                    try
                    {
                        // Takes the context only if this thread does not hold it yet. If that
                        // fails, the error is logged and the method returns without drawing.
                        // Leaving the lock block releases the lock.
                        if (!glc.Context.IsCurrent)
                        {
                            glc.MakeCurrent();
                        }
                    }
                    catch (Exception e1)
                    {
                        LogOut.WriteLine(e1.Message.ToString() + Environment.NewLine + e1.StackTrace, LogOut.LogLevel.Debug);
                        return;
                    }

                    // Sets the viewport to the control's current pixel size so the cleared frame
                    // fills the whole control after a resize.
                    GL.Viewport(0, 0, glc.Width, glc.Height);
                    // Clears both color and depth, so no stale body geometry or depth values are
                    // left when no body is tracked.
                    GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
                    // Colors.Blue gives byte components (0, 0, 255), so the byte overload of
                    // Color3 sets the current draw color to full blue.
                    GL.Color3(System.Windows.Media.Colors.Blue.R, System.Windows.Media.Colors.Blue.G, System.Windows.Media.Colors.Blue.B);
                    GL.MatrixMode(MatrixMode.Projection);
                    GL.LoadIdentity();
                    // Despite its name, the matrix is a perspective projection: 45° field of view,
                    // near plane 0.01, far plane 200. The aspect ratio comes from resolution_w and
                    // resolution_h, not from the control size; for example, 640×480 gives 1.333. A
                    // zero height makes the float division infinite.
                    Matrix4 ortho_projection = Matrix4.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (float)resolution_w / (float)resolution_h, 0.01f, 200.0f);
                    GL.LoadMatrix(ref ortho_projection);
                    GL.MatrixMode(MatrixMode.Modelview);
                    GL.LoadIdentity();
                    // Flush and SwapBuffers present the empty frame. Without the swap, the last
                    // rendered body would stay on screen.
                    GL.Flush();
                    glc.SwapBuffers();

                    // Releasing the context lets another thread make it current for the next
                    // render.
                    if (glc.Context.IsCurrent)
                    {
                        glc.Context.MakeCurrent(null);
                    }
                }
            }
            catch (OpenTK.Graphics.GraphicsContextException e)
            {
                // Context errors are logged at Debug level only. Releasing the context here keeps
                // it from staying bound to this thread after a failed clear.
                LogOut.WriteLine(e.Message.ToString() + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                if (glc.Context.IsCurrent)
                {
                    glc.Context.MakeCurrent(null);
                }
            }
            catch (InvalidOperationException e)
            {
                // InvalidOperationException is handled the same way: it is logged and the context
                // is released if still current.
                LogOut.WriteLine(e.Message.ToString() + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                if (glc.Context.IsCurrent)
                {
                    glc.Context.MakeCurrent(null);
                }
            }
            catch (NullReferenceException e)
            {
                // NullReferenceException, for example from glc or its Context being unset, is
                // logged. The same release is attempted.
                LogOut.WriteLine(e.Message.ToString() + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                if (glc.Context.IsCurrent)
                {
                    glc.Context.MakeCurrent(null);
                }
            }
            catch (Exception e0)
            {
                // Any remaining exception type falls through to here, so ClearScreen never
                // rethrows what happens inside the try.
                LogOut.WriteLine(e0.Message.ToString() + Environment.NewLine + e0.StackTrace, LogOut.LogLevel.Debug);
                if (glc.Context.IsCurrent)
                {
                    glc.Context.MakeCurrent(null);
                }
            }
        }

        /// <summary>
        /// Returns results through ref parameters. The distance is the Euclidean length of the eye
        /// position from the origin: an eye at (3, 4, 0) gives 5. The two angles are copied as they
        /// are.
        /// </summary>
        public void GetCameraInfo(ref float camera_distant, ref UInt16 angleInfoX, ref UInt16 angleInfoY)
        {
            camera_distant = (float)Math.Sqrt(Math.Pow(EyeAtPosX, 2) + Math.Pow(EyeAtPosY, 2) + Math.Pow(EyeAtPosZ, 2));

            angleInfoX = angleX;
            angleInfoY = angleY;
        }

        public float GetHeight()
        {
            // Returns -1 as a "no value" sentinel when no 3D body is present. Otherwise the height
            // is measured from the body joint spheres for this screen type.
            if (numBody3D > 0)
            {
                return MeasureBody.BodyHeight(bodyJoint_sphereList, typeScreen);
            }
            else
            {
                return -1f;
            }
        }

        /// <summary>
        /// Maps a Kinect JointType number to the number of the joint it is drawn connected to. Most
        /// joints link to the previous enum value (ElbowLeft 5 gives 4, KneeLeft 13 gives 12). The
        /// cases below handle joints whose partner is not adjacent in the enum.
        /// </summary>
        public int GetConnectedSphere(int sphere1)
        {
            switch (sphere1)
            {
                case (int)JointType.Neck:
                case (int)JointType.ShoulderLeft:
                case (int)JointType.ShoulderRight:
                    {
                        // Neck and both shoulders connect to SpineShoulder, whose enum value is
                        // 20.
                        return 20;
                    }
                case (int)JointType.HipLeft:
                case (int)JointType.HipRight:
                    {
                        // Both hips connect to SpineBase, value 0.
                        return 0;
                    }
                case (int)JointType.HandTipLeft:
                case (int)JointType.ThumbRight:
                    {
                        // HandTipLeft (21) returns 7, HandLeft. ThumbRight (24) returns 10,
                        // WristRight.
                        return sphere1 - 14;
                    }
                case (int)JointType.HandTipRight:
                    {
                        // HandTipRight (23) returns 11, HandRight.
                        return sphere1 - 12;
                    }
                case (int)JointType.ThumbLeft:
                    {
                        // ThumbLeft (22) returns 6, WristLeft.
                        return sphere1 - 16;
                    }
                case (int)JointType.SpineShoulder:
                    {
                        // SpineShoulder (20) returns 1, SpineMid.
                        return sphere1 - 19;
                    }
                default:
                    {
                        // Every other value returns one less. SpineBase (0) gives -1, and any
                        // number outside the enum is also just decremented.
                        return sphere1 - 1;
                    }
            }
        }

        public float GetDistant()
        {
            // Returns -1 unless a body exists and exactly the two-sphere selection state is
            // active.
            if (numBody3D > 0)
            {
                if (bodyJoint_sphereList.State == SpheresList.tipoState.select2)
                {
                    //cuidado con las dimenciones. las dimenciones se deben pasar de metros a cm.
                    return (float)(bodyJoint_sphereList.Distant_SelectedSpheres * 100);
                }
                else
                {
                    // Any selection state other than select2 has no two-point distance, so -1 is
                    // returned.
                    return -1f;
                }
            }
            else
            {
                return -1f;
            }
        }        

        public float GetAngle()
        {
            // The angle exists only in the three-sphere selection state. In every other state, and
            // when no body is present, -1 is returned.
            if (numBody3D > 0)
            {
                if (bodyJoint_sphereList.State == SpheresList.tipoState.select3)
                {
                    return bodyJoint_sphereList.CheckAngle_SelectedSpheres();
                }
                else
                {
                    return -1f;
                }
            }
            else
            {
                return -1f;
            }
        }

        /// <summary>
        /// Signed distance from a point to the plane Ax + By + Cz + D = 0, given by the Kinect
        /// floor clip plane. The normal is not assumed to be unit length, so the result is divided
        /// by its length. The sign shows which side of the floor the point is on.
        /// </summary>
        public static float Distant_Floor(float PosX, float PosY, float PosZ, Microsoft.Kinect.Vector4 floorClipPlane)
        {
            float A = floorClipPlane.X;
            float B = floorClipPlane.Y;
            float C = floorClipPlane.Z;
            float D = floorClipPlane.W;

            //vector posición
            float A_i = A * PosX;
            float B_j = B * PosY;
            float C_k = C * PosZ;

            //vector normal
            float A2 = A * A;
            float B2 = B * B;
            float C2 = C * C;

            // Example: plane (0, 1, 0, 0.8) and a point with Y = 0.2 give num = 1.0 and den = 1,
            // so the distance is 1.0. A zero normal makes den zero, and the float result is
            // infinite or NaN.
            float num = A_i + B_j + C_k + D;
            float den = A2 + B2 + C2;
            float val = num / ((float)Math.Sqrt(den));

            return val;
        }

        public static Vector3 AngleCorrect_Floor(float PosX, float PosY, float PosZ, Microsoft.Kinect.Vector4 floorClipPlane)
        {
            // Only Y and Z are rotated; X is copied unchanged, so this is a rotation about the X
            // axis.
            Vector3 _3dCoord = new Vector3(PosX, PosY, PosZ);

            //coeficoiente direccional tipo (Z/Y)
            Double beta = Math.Atan(floorClipPlane.Z / floorClipPlane.Y);
            //cálculamos el coseno y el seno.
            Double cos = Math.Cos(beta);
            // beta is the tilt of the floor normal in the Y-Z plane. A normal of (0, 1, 0) gives
            // beta = 0 and leaves the point as it is. With Y = 0 the float division is infinite,
            // and Atan returns ±π/2.
            Double sin = Math.Sin(beta);

            //realizamos el calculo correspondiente para obtener las nuevas cordenadas, como se ha hecho mediante una rotación
            //tenemos un juego de coordenadas nuevo basado en el beta actual (el angulo del plano de suelo).
            _3dCoord.Z = (float)(PosZ * cos - PosY * sin);
            // Both formulas read the original PosY and PosZ, not the already rewritten _3dCoord.Z,
            // so the order of the two assignments does not matter. Example: Z/Y = 1 gives beta =
            // 45°, and the point (0, 1, 0) becomes Z ≈ -0.707, Y ≈ 0.707.
            _3dCoord.Y = (float)(PosY * cos + PosZ * sin);

            return _3dCoord;
        }

        ////////////////////////////////////////////////////////////////////////////

        private void MouseUp_3D(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The HUD state is reset on any button release, not only the left one.
            if (Hud != null)
                Hud.stateReset();

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Ends the camera drag that MouseDown_3D started by setting move to true.
                move = false;
            }
        }

        private void MouseDoubleClick_3D(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    // A double click over a HUD control (nonzero from checkInteraction), or with
                    // no HUD, is ignored so it doesn't also pick a joint sphere.
                    if (Hud == null || Hud.checkInteraction((UInt16)e.X, (UInt16)e.Y, glc.Width, glc.Height) != 0)
                    {
                        return;
                    }

                    if(bodyJoint_sphereList == null)
                    {
                        return;
                    }

                    // Reading GL matrices needs the context current on this thread, so the lock
                    // and MakeCurrent come before GetFloat.
                    lock (MainWindow.thisLock)
                    {
                        glc.MakeCurrent();

                        Matrix4 projection;
                        Matrix4 modelview;
                        // The local named projection receives the modelview matrix and modelview
                        // receives the projection matrix. CheckRayPick gets them in that order:
                        // modelview values first, projection values second.
                        GL.GetFloat(GetPName.ModelviewMatrix, out projection);
                        GL.GetFloat(GetPName.ProjectionMatrix, out modelview);

                        // The pick is done for its effect on the sphere list's selection; the
                        // returned index is not used here.
                        bodyJoint_sphereList.CheckRayPick(e.X, e.Y, glc.Width, glc.Height, projection, modelview);

                        // Gives the context back so the render thread can make it current again.
                        glc.Context.MakeCurrent(null);

                    }
                    
                }
            }
            catch (Exception e0)
            {
                // Any exception is logged and swallowed, so a failed pick does not reach the
                // Windows Forms event loop.
                LogOut.WriteLine(e0.Message.ToString() + Environment.NewLine + e0.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        private void MouseDown_3D(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            //comprueba si pulsamos el boton secundario del raton y creamos un menu contectual.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                try
                {
                    lock (MainWindow.thisLock)
                    {
                        glc.MakeCurrent();

                        Matrix4 projection;
                        Matrix4 modelview;
                        GL.GetFloat(GetPName.ModelviewMatrix, out projection);
                        GL.GetFloat(GetPName.ProjectionMatrix, out modelview);

                        // -1 means no marker sphere was hit. The marker list is picked first, so
                        // markers take priority over body joints when both are under the cursor.
                        int marker_selectedIndex = -1;

                        // The click position is stored in shared fields for code that runs after
                        // this handler.
                        mouseX = e.X;
                        mouseY = e.Y;

                        if (marker_sphereList != null)
                        {
                            marker_selectedIndex = marker_sphereList.CheckRayPick(e.X, e.Y, glc.Width, glc.Height, projection, modelview);
                        }

                        if (marker_selectedIndex < 0)
                        {
                            if (bodyJoint_sphereList != null)
                            {
                                //guardamos nuestro estado de fleca, si la seleccionamos después
                                //podremos ver la info de la barra, como transalación, rotación 
                                //o eje euuler.
                                if (selected_bone > -1)
                                {
                                    flagPicking = true;
                                }

                                // The pick returns the hit sphere's index, or a negative value for
                                // a miss. That value picks which menu Create_ContextMenu builds.
                                Create_ContextMenu(bodyJoint_sphereList.CheckRayPick(e.X, e.Y, glc.Width, glc.Height, projection, modelview));
                            }
                            else
                            {
                                // With no body sphere list there is nothing to pick, so -1 is
                                // passed.
                                Create_ContextMenu(-1);
                            }
                        }
                        else
                        {
                            // A marker hit opens the marker menu instead, and the body sphere list
                            // is not picked at all.
                            Create_ContextMenuMarker(marker_selectedIndex);
                        }

                        glc.Context.MakeCurrent(null);
                    }
                }
                catch (Exception e0)
                {
                    LogOut.WriteLine(e0.Message.ToString() + Environment.NewLine + e0.StackTrace, LogOut.LogLevel.Debug);
                }

            }


            //para presionar el boton principal del raton.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                try
                {
                    // On a left press the HUD gets the click first; its result does not stop the
                    // camera drag from starting.
                    if(Hud != null)
                        Hud.checkInteraction((UInt16)e.X, (UInt16)e.Y, glc.Width, glc.Height);

                    // The drag start X is always recorded. Y is recorded only when vertical camera
                    // movement is enabled.
                    mouseIniX = e.X;
                    if (cameraUpDown)
                    {
                        mouseIniY = e.Y;
                    }

                    // move stays true until the left button is released in MouseUp_3D.
                    move = true;                   

                    lock (MainWindow.thisLock)
                    {
                        glc.MakeCurrent();

                        Matrix4 projection;
                        Matrix4 modelview;
                        GL.GetFloat(GetPName.ModelviewMatrix, out projection);
                        GL.GetFloat(GetPName.ProjectionMatrix, out modelview);

                        glc.Context.MakeCurrent(null);
                    }
                }
                catch (Exception e0)
                {
                    // Errors during the left-button handling are logged and swallowed.
                    LogOut.WriteLine(e0.Message.ToString() + Environment.NewLine + e0.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }

        ////////////////////////////////////////////////////////////////////////////

        private void Create_ContextMenu(int selected_sphere)
        {
            // Stores the picked index in the shared field that the menu click handlers (tracking,
            // fusion, delta angle) read after the menu closes.
            this.selected_sphere = selected_sphere;

            #region menu contextual de barra.
            // The bone menu needs all three conditions: a bone is selected, flagPicking was set by
            // the right click, and no sphere was hit.
            if (flagPicking && selected_sphere < 0 && selected_bone > -1)
            {
                // The bone is copied to menu_selected_bone so the plane handlers act on the bone
                // that was selected when the menu opened, even if selected_bone changes later.
                menu_selected_bone = selected_bone;
                // menu contextual.
                System.Windows.Controls.ContextMenu menuContextual = new System.Windows.Controls.ContextMenu();
                menuContextual.FontSize = 24;

                System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
                // All three menus use font size 24 and an opaque white background.
                menuContextual.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FFFFFFFF");
                System.Windows.Controls.MenuItem angle = new System.Windows.Controls.MenuItem();
                System.Windows.Controls.MenuItem angleBasicPlanes = new System.Windows.Controls.MenuItem();

                // item's header.
                angle.Header = System.Windows.Application.Current.FindResource("ContextMenu_Compare").ToString();
                angleBasicPlanes.Header = System.Windows.Application.Current.FindResource("ContextMenu_BasicPlaneAngle").ToString();

                System.Windows.Controls.MenuItem angleBasicPlane_front = new System.Windows.Controls.MenuItem();
                System.Windows.Controls.MenuItem angleBasicPlane_sagital = new System.Windows.Controls.MenuItem();
                System.Windows.Controls.MenuItem angleBasicPlane_horizontal = new System.Windows.Controls.MenuItem();

                // item's header.
                angleBasicPlane_front.Header = System.Windows.Application.Current.FindResource("ContextMenu_BasicPlaneAngle_Front").ToString();
                angleBasicPlane_sagital.Header = System.Windows.Application.Current.FindResource("ContextMenu_BasicPlaneAngle_Sagittal").ToString();
                angleBasicPlane_horizontal.Header = System.Windows.Application.Current.FindResource("ContextMenu_BasicPlaneAngle_Horizontal").ToString();

                angleBasicPlane_front.Click += Bone_MenuBasicPlaneAngle_Front_Click;
                angleBasicPlane_sagital.Click += Bone_MenuBasicPlaneAngle_Sagittal_Click;
                angleBasicPlane_horizontal.Click += Bone_MenuBasicPlaneAngle_Horizontal_Click;

                angleBasicPlane_front.IsCheckable = true;
                angleBasicPlane_sagital.IsCheckable = true;
                angleBasicPlane_horizontal.IsCheckable = true;

                // Each plane item starts checked according to the bone's current flag. Its click
                // handler flips that flag.
                angleBasicPlane_front.IsChecked = bodyJoint_sphereList.Get_IsFrontBasicPlane(menu_selected_bone);
                angleBasicPlane_sagital.IsChecked = bodyJoint_sphereList.Get_IsSagittalBasicPlane(menu_selected_bone);
                angleBasicPlane_horizontal.IsChecked = bodyJoint_sphereList.Get_IsHorizontalBasicPlane(menu_selected_bone);

                angleBasicPlanes.Items.Add(angleBasicPlane_front);
                angleBasicPlanes.Items.Add(angleBasicPlane_sagital);
                angleBasicPlanes.Items.Add(angleBasicPlane_horizontal);

                angle.Click += new System.Windows.RoutedEventHandler(MenuCompare_Click);

                menuContextual.Items.Add(angle);
                menuContextual.Items.Add(angleBasicPlanes);
                // open.
                menuContextual.IsOpen = true;

                // Clearing flagPicking keeps the next right click from reopening the bone menu
                // unless a bone is selected again.
                flagPicking = false;

                return;
            }
            #endregion

            // A sphere hit opens the per-joint menu: select, compare, tracking, tracking box,
            // coordinates, and the fusion point when fusion is on.
            if (selected_sphere > -1)
            {
                // menu contextual.
                System.Windows.Controls.ContextMenu menuContextual = new System.Windows.Controls.ContextMenu();
                menuContextual.FontSize = 24;

                System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
                menuContextual.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FFFFFFFF");
                System.Windows.Controls.MenuItem select = new System.Windows.Controls.MenuItem();
                System.Windows.Controls.MenuItem angle = new System.Windows.Controls.MenuItem();

                System.Windows.Controls.MenuItem follow = new System.Windows.Controls.MenuItem();
                System.Windows.Controls.MenuItem coordinates = new System.Windows.Controls.MenuItem();
                System.Windows.Controls.MenuItem angleEjes = new System.Windows.Controls.MenuItem();
                System.Windows.Controls.MenuItem puntoFusion = new System.Windows.Controls.MenuItem();

                // item's header.
                select.Header = System.Windows.Application.Current.FindResource("ContextMenu_Select").ToString();
                angle.Header = System.Windows.Application.Current.FindResource("ContextMenu_Compare").ToString();

                follow.Header = System.Windows.Application.Current.FindResource("ContextMenu_Traking").ToString();
                follow.Click += MenuTraking_Click;

                coordinates.Header = System.Windows.Application.Current.FindResource("ContextMenu_Coordinates").ToString();
                angleEjes.Header = System.Windows.Application.Current.FindResource("ContextMenu_Axis").ToString();

                puntoFusion.Header = System.Windows.Application.Current.FindResource("ContextMenu_Matching").ToString();

                select.Click += new System.Windows.RoutedEventHandler(MenuSelect_Click);
                angle.Click += new System.Windows.RoutedEventHandler(MenuCompare_Click);
                coordinates.Click += new System.Windows.RoutedEventHandler(MenuCoordinates_Click);
                angleEjes.Click += new System.Windows.RoutedEventHandler(MenuAngle_Click);

                puntoFusion.Click += new System.Windows.RoutedEventHandler(MenuFusionPoint_Click);

                menuContextual.Items.Add(select);
                menuContextual.Items.Add(angle);

                menuContextual.Items.Add(follow);

                System.Windows.Controls.MenuItem trakingBox = new System.Windows.Controls.MenuItem();
                trakingBox.Header = System.Windows.Application.Current.FindResource("ContextMenu_TrackingBox").ToString();
                trakingBox.Click += new System.Windows.RoutedEventHandler(MenuTrackingBox_Click);
                menuContextual.Items.Add(trakingBox);

                menuContextual.Items.Add(coordinates);

                // The fusion-point item only appears when fusion mode is on; its handler also
                // needs both sphere lists to be set.
                if (fusion)
                {
                    menuContextual.Items.Add(puntoFusion);
                }

                // open.
                menuContextual.IsOpen = true;
            }
            else
            {
                // menu contextual.
                System.Windows.Controls.ContextMenu menuContextual = new System.Windows.Controls.ContextMenu();
                // A click on empty space opens the scene menu: copy all text, clear everything, or
                // clear one kind of annotation.
                menuContextual.FontSize = 24;

                System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
                menuContextual.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FFFFFFFF");
                System.Windows.Controls.MenuItem copyAll = new System.Windows.Controls.MenuItem();
                System.Windows.Controls.MenuItem clearAll = new System.Windows.Controls.MenuItem();

                System.Windows.Controls.MenuItem clearSelect = new System.Windows.Controls.MenuItem();
                System.Windows.Controls.MenuItem clearCompare = new System.Windows.Controls.MenuItem();
                System.Windows.Controls.MenuItem clearTraking = new System.Windows.Controls.MenuItem();
                System.Windows.Controls.MenuItem clearCoordtinates = new System.Windows.Controls.MenuItem();
                System.Windows.Controls.MenuItem clearAngles = new System.Windows.Controls.MenuItem();

                // item's header.
                copyAll.Header = System.Windows.Application.Current.FindResource("ContextMenu_CopyAllText").ToString();
                clearAll.Header = System.Windows.Application.Current.FindResource("ContextMenu_ClearAll").ToString();

                clearSelect.Header = System.Windows.Application.Current.FindResource("ContextMenu_ClearSelect").ToString();
                clearCompare.Header = System.Windows.Application.Current.FindResource("ContextMenu_ClearCompare").ToString();
                clearTraking.Header = System.Windows.Application.Current.FindResource("ContextMenu_ClearTraking").ToString();
                clearCoordtinates.Header = System.Windows.Application.Current.FindResource("ContextMenu_ClearCoordinates").ToString();
                clearAngles.Header = System.Windows.Application.Current.FindResource("ContextMenu_ClearAxis").ToString();

                copyAll.Click += new System.Windows.RoutedEventHandler(MenuCopyAllText_Click);
                clearAll.Click += new System.Windows.RoutedEventHandler(MenuClearAll_Click);

                clearSelect.Click += new System.Windows.RoutedEventHandler(MenuClearSelect_Click);
                clearCompare.Click += new System.Windows.RoutedEventHandler(MenuClearCompare_Click);
                clearTraking.Click += new System.Windows.RoutedEventHandler(MenuClearTraking_Click);
                clearCoordtinates.Click += new System.Windows.RoutedEventHandler(MenuClearCoordinates_Click);
                clearAngles.Click += new System.Windows.RoutedEventHandler(MenuClearAxis_Click);

                menuContextual.Items.Add(copyAll);
                menuContextual.Items.Add(clearAll);

                menuContextual.Items.Add(clearSelect);
                menuContextual.Items.Add(clearCompare);
                menuContextual.Items.Add(clearTraking);
                menuContextual.Items.Add(clearCoordtinates);
                menuContextual.Items.Add(clearAngles);

                // open.
                menuContextual.IsOpen = true;
            }
        }

        private void MenuTrackingBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // universalCamera decides which sphere list receives the change. If that list is null,
            // the click does nothing.
            if (universalCamera)
            {
                if (bodyJoint_sphereList_univarsal != null)
                {
                    // Tracking is changed on the selected sphere first, and then its tracking box
                    // is turned on.
                    bodyJoint_sphereList_univarsal.changeTraking(selected_sphere);
                    bodyJoint_sphereList_univarsal.SetTrakingBox(selected_sphere, true);
                }
            }
            else
            {
                if (bodyJoint_sphereList_privada != null)
                {
                    bodyJoint_sphereList_privada.changeTraking(selected_sphere);
                    bodyJoint_sphereList_privada.SetTrakingBox(selected_sphere, true);
                }
            }
        }

        public void TrakingSpeedTraking_Change(string joint, bool state)
        {
            // Public entry point keyed by joint name. Enum.Parse throws ArgumentException for a
            // name that is not in JointsNumber. The parsed index is written to the shared
            // selected_sphere field before the dispatcher call.
            selected_sphere = (int)System.Enum.Parse(typeof(JointsNumber), joint);
            // Dispatcher.Invoke runs the body on the workspace UI thread and waits for it to
            // finish, so callers on other threads can use this method.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
            {
                SpheresList sphereList = null;
                if (universalCamera)
                {
                    if (bodyJoint_sphereList_univarsal != null)
                        sphereList = bodyJoint_sphereList_univarsal;
                }
                else
                {
                    if (bodyJoint_sphereList_privada != null)
                        sphereList = bodyJoint_sphereList_privada;
                }

                if (sphereList == null)
                    return;

                // Turning speed tracking on first enables tracking for that joint if it is off.
                // Turning it off leaves general tracking as it is.
                if (state && !sphereList.GetSphereAt(selected_sphere).traking)
                {
                    sphereList.changeTraking(selected_sphere);
                }

                sphereList.SetTrakingSpeedActive(selected_sphere, state);
            });
        }

        private void TrakingSpeedTraking_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SpheresList sphereList = null;
            if (universalCamera)
            {
                if (bodyJoint_sphereList_univarsal != null)
                    sphereList = bodyJoint_sphereList_univarsal;
            }
            else
            {
                if (bodyJoint_sphereList_privada != null)
                    sphereList = bodyJoint_sphereList_privada;
            }

            // sphereList is not null-checked here. The tracking-on step runs before the speed flag
            // is set.
            if (!sphereList.GetSphereAt(selected_sphere).traking)
            {
                sphereList.changeTraking(selected_sphere);
            }

            ((System.Windows.Controls.MenuItem)sender).IsChecked = !((System.Windows.Controls.MenuItem)sender).IsChecked;
            sphereList.SetTrakingSpeedActive(selected_sphere, ((System.Windows.Controls.MenuItem)sender).IsChecked);
        }

        public void TrakingDesactivate(string joint)
        {
            // Parses the joint name into selected_sphere and then runs the menu handler on the UI
            // thread. The handler never reads its sender or args, so nulls are fine.
            selected_sphere = (int)System.Enum.Parse(typeof(JointsNumber), joint);
            WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
            {
                TrakingDesactivate_Click(null,null);
            });
        }

        private void TrakingDesactivate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SpheresList sphereList = null;
            if (universalCamera)
            {
                if (bodyJoint_sphereList_univarsal != null)
                    sphereList = bodyJoint_sphereList_univarsal;
            }
            else
            {
                if (bodyJoint_sphereList_privada != null)
                    sphereList = bodyJoint_sphereList_privada;
            }

            if (sphereList != null)
            {
                // Area-center and speed tracking are switched off before the window closes and the
                // tracking entry is deleted, so no sub-feature stays on for a joint that is no
                // longer tracked.
                if (sphereList.GetSphereAt(selected_sphere).trakingAreaCenter)
                {
                    sphereList.SetTrakingAreaCenter(selected_sphere, false);
                }

                if (sphereList.GetSphereAt(selected_sphere).isTrakingSpeedActive)
                {
                    sphereList.SetTrakingSpeedActive(selected_sphere, false);
                }

                // The joint's tracking window for this screen type is closed before the sphere
                // list drops its tracking entry.
                Traking.CloseBodyWindow(typeScreen, selected_sphere);
                sphereList.DelTraking(selected_sphere);
            }
        }

        public void TrakingAreaTraking_Change(string joint, bool state)
        {
            // Same pattern as the speed-tracking change: parse the joint name, then apply the
            // change on the UI thread.
            selected_sphere = (int)System.Enum.Parse(typeof(JointsNumber), joint);
            WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
            {
                SpheresList sphereList = null;
                if (universalCamera)
                {
                    if (bodyJoint_sphereList_univarsal != null)
                        sphereList = bodyJoint_sphereList_univarsal;
                }
                else
                {
                    if (bodyJoint_sphereList_privada != null)
                        sphereList = bodyJoint_sphereList_privada;
                }

                if (sphereList == null)
                    return;

                // Turning on area-center tracking first enables tracking if it is off. Turning it
                // off leaves tracking on.
                if(state && !sphereList.GetSphereAt(selected_sphere).traking)
                {
                    sphereList.changeTraking(selected_sphere);
                }

                sphereList.SetTrakingAreaCenter(selected_sphere, state);
            });
        }

        private void TrakingAreaTraking_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SpheresList sphereList = null;
            if (universalCamera)
            {
                if (bodyJoint_sphereList_univarsal != null)
                    sphereList = bodyJoint_sphereList_univarsal;
            }
            else
            {
                if (bodyJoint_sphereList_privada != null)
                    sphereList = bodyJoint_sphereList_privada;
            }

            // As in the speed handler, tracking is enabled if needed before the area-center flag
            // is set from the flipped menu check state.
            if (!sphereList.GetSphereAt(selected_sphere).traking)
            {
                sphereList.changeTraking(selected_sphere);
            }

            ((System.Windows.Controls.MenuItem)sender).IsChecked = !((System.Windows.Controls.MenuItem)sender).IsChecked;
            sphereList.SetTrakingAreaCenter(selected_sphere, ((System.Windows.Controls.MenuItem)sender).IsChecked);
        }

        private void MenuCopyAllText_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only sets a request flag; the clipboard copy is done by whatever code reads
            // CopyToclipBoard.
            if (textDisplay_ClipBoardManage != null)
            {
                textDisplay_ClipBoardManage.CopyToclipBoard = true;
            }
        }

        private void MenuFusionPoint_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Fusion_Lock keeps fusion_TranslateVector from being written by this handler and
            // Set_FusionPoint at the same time, and from being read by other code that takes the
            // same lock.
            lock (Fusion_Lock)
            {
                if (bodyJoint_sphereList_Fusion != null && bodyJoint_sphereList != null)
                {
                    // The translation vector is computed from the selected joint in the fusion
                    // list and in the body list. If either list is null, the previous vector
                    // stays.
                    fusion_TranslateVector = SpheresList.Calculate_FusionTraslateVector(selected_sphere, bodyJoint_sphereList_Fusion, bodyJoint_sphereList);
                }
            }
        }

        public void Set_FusionPoint(JointType joint)
        {
            lock (Fusion_Lock)
            {
                if (bodyJoint_sphereList_Fusion != null && bodyJoint_sphereList != null)
                {
                    // Public variant of the fusion-point menu action that takes a JointType
                    // directly instead of the last picked sphere.
                    fusion_TranslateVector = SpheresList.Calculate_FusionTraslateVector((int)joint, bodyJoint_sphereList_Fusion, bodyJoint_sphereList);
                }
            }
        }

        private void MenuDeltaAngle_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Shows the angle for the last picked sphere on whichever list universalCamera
            // selects.
            if (universalCamera)
            {
                if (bodyJoint_sphereList_univarsal != null)
                    bodyJoint_sphereList_univarsal.ShowAngle(selected_sphere);
            }
            else
            {
                if (bodyJoint_sphereList_privada != null)
                    bodyJoint_sphereList_privada.ShowAngle(selected_sphere);
            }
        }

        public void Bone_MenuBasicPlaneAngle_Horizontal(string joint)
        {
            // Public setter by joint name. It only ever sets the horizontal flag to true, unlike
            // the click handler, which toggles it.
            int jointLocal = (int)System.Enum.Parse(typeof(JointsNumber), joint);
            if (bodyJoint_sphereList != null)
            {
                bodyJoint_sphereList.Set_IsHorizontalBasicPlane(jointLocal,true);
            }
        }

        private void Bone_MenuBasicPlaneAngle_Horizontal_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Toggles the horizontal-plane flag for the bone captured when the menu opened.
            // bodyJoint_sphereList is not null-checked here.
            if (bodyJoint_sphereList.Get_IsHorizontalBasicPlane(menu_selected_bone))
            {
                bodyJoint_sphereList.Set_IsHorizontalBasicPlane(menu_selected_bone, false);
            }
            else
            {
                bodyJoint_sphereList.Set_IsHorizontalBasicPlane(menu_selected_bone, true);
            }
        }

        public void Bone_MenuBasicPlaneAngle_Sagittal(string joint)
        {
            // Like the horizontal setter, this only turns the sagittal flag on for the parsed
            // joint.
            int jointLocal = (int)System.Enum.Parse(typeof(JointsNumber), joint);
            if (bodyJoint_sphereList != null)
            {
                bodyJoint_sphereList.Set_IsSagittalBasicPlane(jointLocal,true);
            }
        }

        private void Bone_MenuBasicPlaneAngle_Sagittal_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Flips the sagittal-plane flag of menu_selected_bone.
            if (bodyJoint_sphereList.Get_IsSagittalBasicPlane(menu_selected_bone))
            {
                bodyJoint_sphereList.Set_IsSagittalBasicPlane(menu_selected_bone, false);
            }
            else
            {
                bodyJoint_sphereList.Set_IsSagittalBasicPlane(menu_selected_bone, true);
            }
        }

        public void Bone_MenuBasicPlaneAngle_Front(string joint)
        {
            // Only turns the front-plane flag on for the parsed joint; it never clears it.
            int jointLocal = (int)System.Enum.Parse(typeof(JointsNumber), joint);
            if (bodyJoint_sphereList != null)
            {
                bodyJoint_sphereList.Set_IsFrontBasicPlane(jointLocal,true);
            }
        }

        private void Bone_MenuBasicPlaneAngle_Front_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Flips the front-plane flag of menu_selected_bone, the same way the other two plane
            // handlers do.
            if (bodyJoint_sphereList.Get_IsFrontBasicPlane(menu_selected_bone))
            {
                bodyJoint_sphereList.Set_IsFrontBasicPlane(menu_selected_bone, false);
            }
            else
            {
                bodyJoint_sphereList.Set_IsFrontBasicPlane(menu_selected_bone, true);
            }
        }
    }
}
