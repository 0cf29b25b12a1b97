/*
 * Handles user input and drawing for a 3D scene view built on OpenTK. Menu handlers pick marker
 * spheres for two-point comparison and clear angle measurements and selections. Mouse, rotate,
 * move and zoom methods change the camera angles and eye/look-at positions, and glControl_Resize
 * rebuilds the projection and modelview from them. markerDraw and MarkerRodEndPoint_Draw render
 * marker spheres, the cylinders between them and rod end points. The universalCamera flag chooses
 * whether the universal_* fields or the local fields are used, and results are then copied into
 * per-screen fields picked by typeScreen. markerDraw is what creates the marker sphere lists and
 * sets marker_sphereList, so the marker handlers do nothing until it has run.
 */
using System;
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System.Drawing;
using System.Windows;
using ShosabiApiLibrary;

namespace DRABEVEL
{
    partial class OpenTK_Body
    {
        /// <summary>
        /// Works as a two-click state machine over two sphere indexes, where -1 means unset. The
        /// first click stores selected_sphere as sphere 1 and sets the single-point flag. The
        /// second click stores sphere 2 and sets the compare flag. A third click finds both set,
        /// clears them, and starts a new pair. Example: (-1,-1) then a click on 4 gives (4,-1); a
        /// click on 7 gives (4,7); a click on 2 gives (2,-1).
        /// </summary>
        private void MenuCompareMarker_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (universalCamera) //共通カメラ設定ならば
                {
                

                    // The universal marker list is only created in markerDraw, so a click before
                    // the first draw is ignored.
                    if (marker_sphereList_univarsal == null)
                    {
                        return;
                    }

                    //既に2つの球が選ばれている場合はクリア
                    if (universal_index_SelectSphere1_marker != -1 && universal_index_SelectSphere2_marker != -1)
                    {
                        // This block does not return. The same click goes on into the
                        // first-selection branch, so the clicked sphere becomes sphere 1 of a new
                        // pair.
                        universal_flagSelectCompare_marker = false;
                        universal_flagSelectComparePoint_marker = false;
                        //保存されているデータをクリア
                        universal_index_SelectSphere1_marker = -1;
                        universal_index_SelectSphere2_marker = -1;
                    }

                    if (universal_index_SelectSphere1_marker == -1)
                    {
                        // Only the position is captured here. It is kept as a Vector3 snapshot,
                        // not as a link to the sphere.
                        universal_positionSelectSphere1_marker = marker_sphereList_univarsal.GetPositionSphere(selected_sphere);
                        universal_index_SelectSphere1_marker = selected_sphere;
                        universal_flagSelectCompare_marker = false;
                        universal_flagSelectComparePoint_marker = true;
                    }
                    else if (universal_index_SelectSphere2_marker == -1)
                    {
                        // Sphere 1's position is read again, so both stored positions come from
                        // the list as it is at the second click.
                        universal_positionSelectSphere1_marker = marker_sphereList_univarsal.GetPositionSphere(universal_index_SelectSphere1_marker);
                        universal_positionSelectSphere2_marker = marker_sphereList_univarsal.GetPositionSphere(selected_sphere);
                        universal_index_SelectSphere2_marker = selected_sphere;
                        universal_flagSelectCompare_marker = true;
                        universal_flagSelectComparePoint_marker = false;
                    }
                    //最後にこのインスタンスに共通属性として保存する
                    if (typeScreen == 0) //ライブスクリーン
                    {
                        // Only one per-screen slot is updated. typeScreen 0 writes the Live
                        // fields, 1 writes Play1, and any other value writes Play2.
                        flagSelectCompare_marker_Live = universal_flagSelectCompare_marker;
                        flagSelectComparePoint_marker_Live = universal_flagSelectComparePoint_marker;
                        index_SelectSphere1_marker_Live = universal_index_SelectSphere1_marker;
                        index_SelectSphere2_marker_Live = universal_index_SelectSphere2_marker;
                        positionSelectSphere1_marker_Live = universal_positionSelectSphere1_marker;
                        positionSelectSphere2_marker_Live = universal_positionSelectSphere2_marker;
                    }
                    else if (typeScreen == 1)//プレイバック１
                    {
                        flagSelectCompare_marker_Play1 = universal_flagSelectCompare_marker;
                        flagSelectComparePoint_marker_Play1 = universal_flagSelectComparePoint_marker;
                        index_SelectSphere1_marker_Play1 = universal_index_SelectSphere1_marker;
                        index_SelectSphere2_marker_Play1 = universal_index_SelectSphere2_marker;
                        positionSelectSphere1_marker_Play1 = universal_positionSelectSphere1_marker;
                        positionSelectSphere2_marker_Play1 = universal_positionSelectSphere2_marker;
                    }
                    else //プレイバック２
                    {
                        flagSelectCompare_marker_Play2 = universal_flagSelectCompare_marker;
                        flagSelectComparePoint_marker_Play2 = universal_flagSelectComparePoint_marker;
                        index_SelectSphere1_marker_Play2 = universal_index_SelectSphere1_marker;
                        index_SelectSphere2_marker_Play2 = universal_index_SelectSphere2_marker;
                        positionSelectSphere1_marker_Play2 = universal_positionSelectSphere1_marker;
                        positionSelectSphere2_marker_Play2 = universal_positionSelectSphere2_marker;
                    }
                }
                else
                {
                    // The local (privada) list is also created lazily by markerDraw; this branch
                    // follows the same two-click rules as the universal one.
                    if (marker_sphereList_privada == null)
                    {
                        return;
                    }
                    //既に2つの球が選ばれている場合はクリア
                    if (index_SelectSphere1_marker != -1 && index_SelectSphere2_marker != -1)
                    {
                        flagSelectCompare_marker = false;
                        flagSelectComparePoint_marker = false;
                        //保存されているデータをクリア
                        index_SelectSphere1_marker = -1;
                        index_SelectSphere2_marker = -1;
                    }
                    if (index_SelectSphere1_marker == -1)
                    {
                        positionSelectSphere1_marker = marker_sphereList_privada.GetPositionSphere(selected_sphere);
                        index_SelectSphere1_marker = selected_sphere;
                        flagSelectCompare_marker = false;
                        flagSelectComparePoint_marker = true;
                    }
                    else if (index_SelectSphere2_marker == -1)
                    {
                        positionSelectSphere1_marker = marker_sphereList_privada.GetPositionSphere(index_SelectSphere1_marker);
                        positionSelectSphere2_marker = marker_sphereList_privada.GetPositionSphere(selected_sphere);
                        index_SelectSphere2_marker = selected_sphere;
                        flagSelectCompare_marker = true;
                        flagSelectComparePoint_marker = false;
                    }
                    //最後にこのインスタンスに共通属性として保存する
                    if (typeScreen == 0) //ライブスクリーン
                    {
                        flagSelectCompare_marker_Live = flagSelectCompare_marker;
                        flagSelectComparePoint_marker_Live = flagSelectComparePoint_marker;
                        index_SelectSphere1_marker_Live = index_SelectSphere1_marker;
                        index_SelectSphere2_marker_Live = index_SelectSphere2_marker;
                        positionSelectSphere1_marker_Live = positionSelectSphere1_marker;
                        positionSelectSphere2_marker_Live = positionSelectSphere2_marker;
                    }
                    else if (typeScreen == 1)//プレイバック１
                    {
                        flagSelectCompare_marker_Play1 = flagSelectCompare_marker;
                        flagSelectComparePoint_marker_Play1 = flagSelectComparePoint_marker;
                        index_SelectSphere1_marker_Play1 = index_SelectSphere1_marker;
                        index_SelectSphere2_marker_Play1 = index_SelectSphere2_marker;
                        positionSelectSphere1_marker_Play1 = positionSelectSphere1_marker;
                        positionSelectSphere2_marker_Play1 = positionSelectSphere2_marker;
                    }
                    else //プレイバック２
                    {
                        flagSelectCompare_marker_Play2 = flagSelectCompare_marker;
                        flagSelectComparePoint_marker_Play2 = flagSelectComparePoint_marker;
                        index_SelectSphere1_marker_Play2 = index_SelectSphere1_marker;
                        index_SelectSphere2_marker_Play2 = index_SelectSphere2_marker;
                        positionSelectSphere1_marker_Play2 = positionSelectSphere1_marker;
                        positionSelectSphere2_marker_Play2 = positionSelectSphere2_marker;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at Debug level and swallowed. Fields assigned before the
                // throw keep their new values, so the state can be left part-way through an
                // update.
                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }
  
        /// <summary>
        /// Public entry point for callers outside the menu. It passes null sender and args, which
        /// the handler never reads.
        /// </summary>
        public void MenuClearAxis()
        {
            MenuClearAxis_Click(null, null);
        }

        //マーカー３Ｄ点群などの距離測定のクリア
        private void MenuClearAxis_Click(object sender, RoutedEventArgs e)
        {
            // Resets the angle-measurement pair and flag for the active camera mode only. The
            // per-screen slot below is reset whichever mode is active.
            if(universalCamera) //共通カメラ設定ならば
            {
                universal_flagAngle = false;
                universal_index_AngleSphere1 = -1;
                universal_index_AngleSphere2 = -1;
            }
            else
            {
                flagAngle = false;
                index_AngleSphere1 = -1;
                index_AngleSphere2 = -1;
            }
            //最後にこのインスタンスに共通属性として保存する
            if (typeScreen == 0) //ライブスクリーン
            {
                flagAngle_Live = false;
                index_AngleSphere1_Live = -1;
                index_AngleSphere2_Live = -1;
            }
            else if(typeScreen==1)//プレイバック１
            {
                flagAngle_Play1 = false;
                index_AngleSphere1_Play1 = -1;
                index_AngleSphere2_Play1 = -1;
            }
            else //プレイバック２
            {
                flagAngle_Play2 = false;
                index_AngleSphere1_Play2 = -1;
                index_AngleSphere2_Play2 = -1;
            }
            // Each list may not exist yet, so each one is cleared only when present.
            if(bodyJoint_sphereList!=null) bodyJoint_sphereList.ClearBasicPlaneAngels();
            if(marker_sphereList!=null) marker_sphereList.ClearBasicPlaneAngels();
        }

     
        public void MenuSelect(String joint) //URLによる外部からの強制指示
        {
            // joint must be a member name of JointsNumber (Enum.Parse is case-sensitive and also
            // accepts a numeric string). Any other text throws here, uncaught, before the
            // selection is forwarded.
            selected_sphere = (int)Enum.Parse(typeof(JointsNumber), joint); 
            MenuSelect_Click(null, null);
        }

        /// <summary>
        /// Forwards the current selected_sphere only to the body-joint list. Marker selection goes
        /// through MenuMarkerSelect_Click instead.
        /// </summary>
        private void MenuSelect_Click(object sender, RoutedEventArgs e)
        {
            if (bodyJoint_sphereList != null)
            {
                bodyJoint_sphereList.MenuSelect_Click(selected_sphere);
            }
        }

        private void MenuMarkerSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (marker_sphereList != null)
                {
                    // Same forwarding as for body joints, but for the marker list, with errors
                    // logged rather than raised.
                    marker_sphereList.MenuSelect_Click(selected_sphere);
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        public void MenuClearSelect()
        {
            MenuClearSelect_Click(null, null);
        }

        /// <summary>
        /// Clears selection on both sphere lists, skipping whichever one is null.
        /// </summary>
        private void MenuClearSelect_Click(object sender, RoutedEventArgs e)
        {
            if (bodyJoint_sphereList != null)
            {
                bodyJoint_sphereList.MenuClear_Click();
            }
            if (marker_sphereList != null)
            {
                marker_sphereList.MenuClear_Click();
            }
        }

        private void MouseMove_3D(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A left-button drag rotates the view only while move is set. Any other movement,
            // including a left drag with move off, falls to the hover ray-pick below.
            if (e.Button == System.Windows.Forms.MouseButtons.Left && move)
            {
                try
                {
                    // With kagami set, horizontal dragging turns the other way.
                    if (kagami)
                    {
                        angleX -= (UInt16)(e.X - mouseIniX);
                    }
                    else
                    {
                        angleX += (UInt16)(e.X - mouseIniX);
                    }
                    // The vertical drag changes angleY only when cameraUpDown is set; otherwise
                    // only horizontal rotation happens.
                    if (cameraUpDown)
                    {
                        angleY -= (UInt16)(e.Y - mouseIniY);
                    }
                    // In universal mode the new angles are also stored in the universal fields.
                    if (universalCamera == true) //共通カメラ設定ならば
                    {
                        angleX_universal = angleX;
                        angleY_universal = angleY;
                    }
                    sendChangeAngleValues(angleX, angleY);
                    // The reference point is moved to the current position, so each event applies
                    // only the motion since the previous event.
                    mouseIniX = e.X;
                    mouseIniY = e.Y;    
                }catch
                {

                }
            }
            else
            {
                if (bodyJoint_sphereList != null)
                {
                    //マウスオーバーの判別
                    try
                    {
                        // Picking reads matrices from the GL context. The context is made current
                        // on this thread under MainWindow.thisLock and released with
                        // MakeCurrent(null) afterwards, so code that uses the same lock and
                        // context does not run at the same time.
                        lock (MainWindow.thisLock)
                        {
                            try
                            {
                                
                                glc.MakeCurrent();
                                Matrix4 modelMatrix;
                                // The pick uses the modelview and projection currently loaded on
                                // the context, such as those set by glControl_Resize, so the ray
                                // matches what is on screen.
                                GL.GetFloat(GetPName.ModelviewMatrix, out modelMatrix);
                                Matrix4 projMatrix;
                                GL.GetFloat(GetPName.ProjectionMatrix, out projMatrix);
                                // The cursor position is recorded only in this body-joint branch;
                                // the marker branch below does not update it.
                                mouseX = e.X;
                                mouseY = e.Y;
                                bodyJoint_sphereList.CheckRayPick_mouseOver(e.X, e.Y, glc.Width, glc.Height, modelMatrix, projMatrix);
                                glc.Context.MakeCurrent(null);
                            }
                            catch
                            {
                                try
                                {
                                    glc.Context.MakeCurrent(null);
                                }
                                catch (Exception ex)
                                {
                                    LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    }
                }
                // Marker hover picking runs only when the list exists and has at least one sphere.
                if (marker_sphereList != null && marker_sphereList.Count>0) 
                {
                    //マウスオーバーの判別
                    try
                    {
                        lock (MainWindow.thisLock)
                        {
                            try
                            {
                                
                                glc.MakeCurrent();
                                Matrix4 modelMatrix;
                                GL.GetFloat(GetPName.ModelviewMatrix, out modelMatrix);
                                Matrix4 projMatrix;
                                GL.GetFloat(GetPName.ProjectionMatrix, out projMatrix);
                                marker_sphereList.CheckRayPick_mouseOver(e.X, e.Y, glc.Width, glc.Height, modelMatrix, projMatrix);
                                glc.Context.MakeCurrent(null);
                            }
                            catch
                            {
                                try
                                {
                                    glc.Context.MakeCurrent(null);
                                }
                                catch (Exception ex)
                                {
                                    LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                                }
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    }
                }
            }
        }


        /// <summary>
        /// Each call turns the view 3 units. UP adds to angleY and DOWN subtracts. kagami swaps the
        /// sign for LEFT and RIGT, so LEFT without kagami gives angleX - 3 and with kagami gives
        /// angleX + 3.
        /// </summary>
        public void Rotate3DScene(Direction direction)
        {
            try
            {
                switch (direction)
                {
                    case Direction.UP: angleY += 3; break;
                    case Direction.DOWN: angleY -= 3; break;
                    case Direction.LEFT:
                        if (kagami)
                        {
                            angleX += 3;
                        }
                        else
                        {
                            angleX -= 3; break;
                        }
                        break;
                    case Direction.RIGT:
                        if (kagami)
                        {
                            angleX -= 3;
                        }
                        else
                        {
                            angleX += 3;
                        }
                        break;
                }

                
                // The angles are sent after every call, even for a direction the switch does not
                // handle, in which case they are unchanged.
                sendChangeAngleValues(angleX, angleY);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Pans the camera by moving the eye and look-at point together by 0.25, so the viewing
        /// direction stays the same. UP lowers both Y values and DOWN raises them; kagami swaps
        /// left and right. The angles are not sent here; the new positions take effect wherever the
        /// modelview is next built from these fields, such as in glControl_Resize.
        /// </summary>
        public void Move3DScene(Direction direction)
        {
            try
            {
                switch (direction)
                {
                    case Direction.UP:
                        EyeAtPosY -= 0.25f;
                        lookAtPosY -= 0.25f;
                        break;
                    case Direction.DOWN:
                        EyeAtPosY += 0.25f;
                        lookAtPosY += 0.25f;
                        break;
                    case Direction.LEFT:
                        if (kagami)
                        {
                            EyeAtPosX += 0.25f;
                            lookAtPosX += 0.25f;
                        }
                        else
                        {
                            EyeAtPosX -= 0.25f;
                            lookAtPosX -= 0.25f;
                        }
                        break;
                    case Direction.RIGT:
                        if (kagami)
                        {
                            EyeAtPosX -= 0.25f;
                            lookAtPosX -= 0.25f;
                        }
                        else
                        {
                            EyeAtPosX += 0.25f;
                            lookAtPosX += 0.25f;
                        }
                        break;
                }
            }
            catch
            {

            }
        }


        private void MouseWheel_3D(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A negative wheel delta zooms out. Zero or a positive delta zooms in.
            if (e.Delta < 0)
            {
                ChangeZoom(true);
            }
            else
            {
                ChangeZoom(false);
            }
        }

        public void ZoomIN()
        {
            ChangeZoom(false);
        }

        public void ZoomOUT()
        {
            ChangeZoom(true);
        }

        /// <summary>
        /// Moves the eye one unit along the line from the look-at point to the eye: OUT moves away
        /// and otherwise moves closer. Example: eye (0,0,5) and look-at (0,0,0) give the unit
        /// vector (0,0,1), so OUT sets z to 6 and IN sets z to 4. The look-at point never moves.
        /// </summary>
        private void ChangeZoom(bool OUT)
        {
            var backupEyeAtPosX = EyeAtPosX;
            var backupEyeAtPosY = EyeAtPosY;
            var backupEyeAtPosZ = EyeAtPosZ;
            //ズーム用の量
            //方向
            double distanceX = EyeAtPosX - lookAtPosX;
            double distanceY = EyeAtPosY - lookAtPosY;
            double distanceZ = EyeAtPosZ - lookAtPosZ;
            // Each component is divided by the eye-to-target length, which is computed the same
            // way in all three lines, so (stepUnitX, stepUnitY, stepUnitZ) has length 1.
            double stepUnitX = (distanceX / Math.Sqrt(Math.Pow(distanceX, 2) + Math.Pow(distanceY, 2) + Math.Pow(distanceZ, 2)));
            double stepUnitY = (distanceY / Math.Sqrt(Math.Pow(distanceX, 2) + Math.Pow(distanceY, 2) + Math.Pow(distanceZ, 2)));
            double stepUnitZ = (distanceZ / Math.Sqrt(Math.Pow(distanceX, 2) + Math.Pow(distanceY, 2) + Math.Pow(distanceZ, 2)));
            float ZOOM_STEPSIZE = 1f;
            //ズーム
            if (OUT)
            {
                EyeAtPosX += (float)(stepUnitX * ZOOM_STEPSIZE);
                EyeAtPosY += (float)(stepUnitY * ZOOM_STEPSIZE);
                EyeAtPosZ += (float)(stepUnitZ * ZOOM_STEPSIZE);
            }
            else
            {
                EyeAtPosX -= (float)(stepUnitX * ZOOM_STEPSIZE);
                EyeAtPosY -= (float)(stepUnitY * ZOOM_STEPSIZE);
                EyeAtPosZ -= (float)(stepUnitZ * ZOOM_STEPSIZE);
            }
            // Only an exact landing on the target is undone, as when zooming in from exactly one
            // unit away. Starting closer than one unit, the step carries the eye past the target
            // to the other side.
            if (EyeAtPosX - lookAtPosX == 0 && EyeAtPosY - lookAtPosY == 0 && EyeAtPosZ - lookAtPosZ == 0)
            {
                EyeAtPosX = backupEyeAtPosX;
                EyeAtPosY = backupEyeAtPosY;
                EyeAtPosZ = backupEyeAtPosZ;
            }
        }

        // 解像度を変更したときは透視投影行列が狂うのでリサイズ処理にて再度透視投影行列を適用する（fps高くしないならわざわざ設定する意味での使用じゃなくてもいい）
        private void glControl_Resize(object sender, EventArgs e)
        {
            
            int w = glc.Width;
            int h = glc.Height;

            resolution_w = glc.Width;
            resolution_h = glc.Height;
            
            // Above 700 pixels wide, the resolution is recomputed from the aspect ratio while
            // keeping the shorter side. For 1000×500, h stays 500 and w = (int)(500 × 2.0) = 1000,
            // so the result matches the control size up to float truncation.
            if (glc.Width > 700)
            {
                if (glc.Width > glc.Height)
                {
                    resolution_h = glc.Height;
                    resolution_w = (int)(resolution_h * ((float)glc.Width / (float)glc.Height));
                }
                else
                {
                    resolution_w = glc.Width;
                    resolution_h = (int)(resolution_w / ((float)glc.Width / (float)glc.Height));
                }
            }
            

            // The viewport always covers the full control, whatever the resolution fields hold.
            GL.Viewport(0, 0, glc.Width, glc.Height);

            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadIdentity();

            // 0.7853982 radians is π/4, a 45° vertical field of view. Geometry nearer than 0.01 or
            // farther than 200 units from the eye is clipped.
            Matrix4 projection = Matrix4.CreatePerspectiveFieldOfView(0.7853982f, (float)resolution_w / resolution_h, 0.01f, 200.0f);
            GL.LoadMatrix(ref projection);

            // The method ends in Modelview mode with the LookAt matrix loaded (up vector +Y).
            // Later drawing and the hover ray-pick read this matrix from the context.
            GL.MatrixMode(MatrixMode.Modelview);

            Matrix4 modelview = Matrix4.LookAt(EyeAtPosX, EyeAtPosY, EyeAtPosZ, lookAtPosX, lookAtPosY, lookAtPosZ, 0, 1, 0);

            GL.LoadMatrix(ref modelview);
        }

        private void markerDraw() {

            // Does nothing unless MarkerDraw_IsEnable is set. The Green and Yellow starting colors
            // are always replaced by the per-screen colors from MainWindow: typeScreen 1 or 2
            // picks Play1 or Play2, and any other value picks Live.
            if (MarkerDraw_IsEnable)
            {
                Color markerSphere = Color.Green;
                Color markerCylinder = Color.Yellow;

                if (typeScreen == 1)
                {
                    markerSphere = MainWindow.marker_sphereColor_Play1;
                    markerCylinder = MainWindow.marker_cylinderColor_Play1;
                }
                else if (typeScreen == 2)
                {
                    markerSphere = MainWindow.marker_sphereColor_Play2;
                    markerCylinder = MainWindow.marker_cylinderColor_Play2;
                }
                else
                {
                    markerSphere = MainWindow.marker_sphereColor_Live;
                    markerCylinder = MainWindow.marker_cylinderColor_Live;
                }

                // Creates the mode's marker list on first use and points marker_sphereList at it.
                // From then on the hover, select and clear handlers work on whichever list was
                // chosen here.
                if (universalCamera) //共通カメラ設定ならば
                {
                    if (marker_sphereList_univarsal == null)
                    {
                        marker_sphereList_univarsal = new SpheresList(SpheresList.TypeOfSpheresList.Marker);
                    }
                    marker_sphereList = marker_sphereList_univarsal;
                }
                else
                {
                    if (marker_sphereList_privada == null)
                    {
                        marker_sphereList_privada = new SpheresList(SpheresList.TypeOfSpheresList.Marker);
                    }
                    marker_sphereList = marker_sphereList_privada;
                }
                //結果を出してる場合
                if (universalCamera) //共通カメラ設定ならば
                {
                    if (universal_flagSelectCompare_marker || universal_flagSelectComparePoint_marker)
                    {
                        // When infoPaintCompare is set, the selected spheres are shown orange for
                        // this draw only. Sphere 2 is included only in full compare mode.
                        if (infoPaintCompare)
                        {
                            marker_sphereList.ChangeColorSphere(universal_index_SelectSphere1_marker, Color.Orange);
                            if (universal_flagSelectCompare_marker)
                            {
                                marker_sphereList.ChangeColorSphere(universal_index_SelectSphere2_marker, Color.Orange);
                            }

                            marker_sphereList.Draw();
                            marker_sphereList.DrawAxis(angleX, angleY, resolution_w, resolution_h, kagami);

                            // After drawing, the highlighted spheres are set back to this screen's
                            // marker sphere color. Whatever color they had before the highlight is
                            // not kept.
                            marker_sphereList.ChangeColorSphere(universal_index_SelectSphere1_marker, markerSphere);
                            if (universal_flagSelectCompare_marker)
                            {
                                marker_sphereList.ChangeColorSphere(universal_index_SelectSphere2_marker, markerSphere);
                            }
                        }
                        else
                        {
                            marker_sphereList.Draw();
                            marker_sphereList.DrawAxis(angleX, angleY, resolution_w, resolution_h, kagami);
                        }
                    }
                    else
                    {
                        marker_sphereList.Draw();
                        marker_sphereList.DrawAxis(angleX, angleY, resolution_w, resolution_h, kagami);
                    }
                }
                else//ローカル
                {
                    // Local-mode version of the same highlight, draw and restore sequence, using
                    // the local selection fields.
                    if (flagSelectCompare_marker || flagSelectComparePoint_marker)
                    {
                        if (infoPaintCompare)
                        {
                            marker_sphereList.ChangeColorSphere(index_SelectSphere1_marker, Color.Orange);
                            if (flagSelectCompare_marker)
                            {
                                marker_sphereList.ChangeColorSphere(index_SelectSphere2_marker, Color.Orange);
                            }

                            marker_sphereList.Draw();
                            marker_sphereList.DrawAxis(angleX, angleY, resolution_w, resolution_h, kagami);

                            marker_sphereList.ChangeColorSphere(index_SelectSphere1_marker, markerSphere);
                            if (flagSelectCompare_marker)
                            {
                                marker_sphereList.ChangeColorSphere(index_SelectSphere2_marker, markerSphere);
                            }
                        }
                        else
                        {
                            marker_sphereList.Draw();
                            marker_sphereList.DrawAxis(angleX, angleY, resolution_w, resolution_h, kagami);
                        }
                    }
                    else
                    {
                        marker_sphereList.Draw();
                        marker_sphereList.DrawAxis(angleX, angleY, resolution_w, resolution_h, kagami);
                    }
                }

                Color sphereColorL = Color.DarkGray;
                double r = MainWindow.cylinderMarkerRadio;
                // Spheres are taken in pairs (0-1, 2-3, ...), and a cylinder is drawn between the
                // two spheres of each pair. The radius comes from MainWindow.cylinderMarkerRadio,
                // with 10 as the segment argument.
                for (int i = 0; i < marker_sphereList.Count; i = i + 2)
                {
                    bool bMasked = false;
                    Vector3 myPoint1 = marker_sphereList.GetPositionSphere(i);
                    Vector3 myPoint2 = marker_sphereList.GetPositionSphere(i + 1);
                    Vector3 myPointMiddle = (myPoint1 + myPoint2) / 2;

                    // When TwoMarkerCompare is set, the pair starting at index 2 is drawn light
                    // blue instead of the screen's cylinder color.
                    if (marker_sphereList.TwoMarkerCompare && i == 2)
                    {
                        _3D_geometric.Cylinder(Color.LightBlue, myPoint1.X, myPoint1.Y, myPoint1.Z, myPoint2.X, myPoint2.Y, myPoint2.Z, MainWindow.cylinderMarkerRadio, 10, MainWindow.cylinderMarker_transparency_level);
                    }
                    else
                    {
                        if (bMasked)
                        {
                            _3D_geometric.Cylinder(Color.Brown, myPoint1.X, myPoint1.Y, myPoint1.Z, myPoint2.X, myPoint2.Y, myPoint2.Z, MainWindow.cylinderMarkerRadio, 10, MainWindow.cylinderMarker_transparency_level);
                        }
                        else
                        {
                            _3D_geometric.Cylinder(markerCylinder, myPoint1.X, myPoint1.Y, myPoint1.Z, myPoint2.X, myPoint2.Y, myPoint2.Z, MainWindow.cylinderMarkerRadio, 10, MainWindow.cylinderMarker_transparency_level);
                        }
                    }
                }
                // TwoMarkerCompare is cleared after every draw, so it must be set again before
                // each frame that should show the light-blue pair.
                marker_sphereList.TwoMarkerCompare = false;
            }
        }

        /// <summary>
        /// For each rod end point in myMarker, scales the point by 10 and corrects it against a
        /// floor plane when correction is enabled. It then draws a small sphere and a coordinate
        /// label, plus a length label and a cylinder back to the matching initial tape point when
        /// those are available. Nothing is drawn unless MarkerDraw_IsEnable is set.
        /// </summary>
        private void MarkerRodEndPoint_Draw(HpgHough myMarker)
        {
            if (MarkerDraw_IsEnable)
            {
                for (int i = 0; i < myMarker.list_rodEndPoint3D.Count; i++)
                {
                    HpgPoint rodEndPoint = myMarker.list_rodEndPoint3D[i];
                    Vector3 point3 = new Vector3((float)rodEndPoint.X, (float)rodEndPoint.Y, (float)rodEndPoint.Z);
                    Vector3 point3_2 = (point3) * 10;

                    // Special_CameraAngle_Correct takes priority and uses
                    // MainWindow.Special_FloorPlane. Only when it is off does CameraAngle_Correct
                    // apply this view's floorClipPlane. With both off the scaled point is used as
                    // is.
                    if (MainWindow.Special_CameraAngle_Correct)
                    {
                        point3_2 = _3D_geometric.AngleCorrect_Floor(point3_2, MainWindow.Special_FloorPlane);
                    }
                    //机にクリップした平面への補正
                    else if (MainWindow.CameraAngle_Correct)
                    {
                        point3_2 = _3D_geometric.AngleCorrect_Floor(point3_2, floorClipPlane);
                    }

                    _3D_geometric.Sphere(Color.LightBlue, point3_2.X, point3_2.Y, point3_2.Z, 0.15f, 10, MainWindow.cylinderMarker_transparency_level);
                    _3D_geometric.Draw_PointCoordinate(point3_2,
                        "指し棒",
                        angleX, angleY, resolution_w, resolution_h, kagami, textDisplay_ClipBoardManage);

                    // -1 means no length is available. The same RodEndPointLength value is labeled
                    // at every end point, 0.20 units above it.
                    if (myMarker.RodEndPointLength != -1)
                    {
                        Vector3 drawPoint = point3_2 + new Vector3(0, 0.20f, 0);
                        string text = "   Length: " + myMarker.RodEndPointLength.ToString() + "mm";

                        _3D_geometric.DrawText(drawPoint, text, Color.White, angleX, angleY, resolution_w, resolution_h, kagami, 24, null);
                    }

                    // A connecting cylinder is drawn only when the initial tape list has an entry
                    // at the same index. That point gets the same ×10 scaling and floor
                    // correction, so both cylinder ends are in the same space.
                    if (myMarker.list_rodEndPointInitTape.Count > i)
                    {
                        HpgPoint rodEndPointInitTape = myMarker.list_rodEndPointInitTape[i];
                        Vector3 point4 = new Vector3((float)rodEndPointInitTape.X, (float)rodEndPointInitTape.Y, (float)rodEndPointInitTape.Z);
                        Vector3 point4_2 = (point4) * 10;

                        if (MainWindow.Special_CameraAngle_Correct)
                        {
                            point4_2 = _3D_geometric.AngleCorrect_Floor(point4_2, MainWindow.Special_FloorPlane);
                        }
                        //机にクリップした平面への補正
                        else if (MainWindow.CameraAngle_Correct)
                        {
                            point4_2 = _3D_geometric.AngleCorrect_Floor(point4_2, floorClipPlane);
                        }
                        _3D_geometric.Cylinder(Color.LightBlue, point4_2, point3_2, 0.020f, 10, 255);
                    }
                }
            }
        }
    }
}
