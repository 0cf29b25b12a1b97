/*
 * Renders one frame of a 3D body view into an OpenTK GLControl. It builds a perspective camera
 * from the HUD's pan and preset state, centres and rotates the scene about the tracked hip or a
 * fallback reference point, and picks the bone under the mouse from a colour-coded render. It then
 * draws point clouds, joints, markers, measurement labels, tracking trails, guide grids and the
 * HUD. All GL work runs while holding MainWindow.thisLock with the control's context made current,
 * and the context is released at the end of the frame and in the outer catch blocks. When fusion
 * is on, the frame first borrows another source: it swaps typeScreen, activeBody, floorClipPlane,
 * selected_bone and myMarker, draws under a pushed and shifted modelview, then puts those fields
 * back before drawing its own source. Camera fields, activeBody_Hip_Position,
 * currectReference_Point, the multi-paint frame store and the PLY export flags are fields, so each
 * paint reads values written by earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Platform;

namespace DRABEVEL
{
    partial class OpenTK_Body
    {
        private void glControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

            if (!MainWindow.MyKinectDrive.Active())
            {
                // A stopped sensor leaves a LIVE view with nothing to draw, so the control is only
                // cleared. Traced: screen 2 with view 2 LIVE and LinkModo false clears and
                // returns. With LinkModo true the clear also needs view 1 to be LIVE, so a linked
                // view 1 in PLAY lets screen 2 go on drawing. This exit happens before the lock is
                // taken and before any context is made current, so nothing needs releasing.
                if ((screen_number == 2 && WorkSpace.state_view2 == WorkSpace.State.LIVE && (WorkSpace.LinkModo == false || (WorkSpace.LinkModo == true && WorkSpace.state_view1 == WorkSpace.State.LIVE))) ||
                    (screen_number == 1 && WorkSpace.state_view1 == WorkSpace.State.LIVE && (WorkSpace.LinkModo == false || (WorkSpace.LinkModo == true && WorkSpace.state_view2 == WorkSpace.State.LIVE))))
                {
                    this.ClearScreen();
                    return;
                }
            }

            //　画面に入るとき補正值 地平の底角と横の角は必ず動いてますから、每度呼び出す必要がある。
            ChargeCorrectValue();

            // fusion_GL_MODELVIEW_STACK_DEPTH starts at -1 and is only overwritten inside the
            // fusion block. depth is filled by GL.GetInteger in the NullReferenceException
            // handler, which is where it is used.
            int fusion_GL_MODELVIEW_STACK_DEPTH = -1; Matrix4 cProjection; int depth;

            try
            {
                // Every GL call of the frame happens inside this lock, so a paint never overlaps
                // other code that locks MainWindow.thisLock. Each return inside the block releases
                // the lock on the way out.
                lock (MainWindow.thisLock)
                {
                    try
                    {
                        // The context is made current only when it is not already current. A
                        // failure here abandons the frame before any drawing or matrix push, so no
                        // GL state needs undoing.
                        if (glc.Context != null)
                            if (!glc.Context.IsCurrent)
                                glc.MakeCurrent();
                    }
                    catch (Exception ex)
                    {
                        LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                        LogOut.WriteLine("CONTINUE", LogOut.LogLevel.Debug);
                        return;
                    }

                    GL.ClearColor(Background);
                    // The HUD is built once, on the first paint, and resolution_w and resolution_h
                    // are captured only then. Later paints reuse them for the aspect ratio and
                    // label sizing, while the viewport at 272 follows the live control size.
                    // Placement divides before multiplying, in integers: a 1280×720 control gives
                    // x = 1280/20*17 = 1088, y = 720/20*3 = 108 and size 1280/7 = 182.
                    if (Hud == null)
                    {
                        resolution_w = glc.Width;
                        resolution_h = glc.Height;
                        Hud = new HudDirectionControl((ushort)(resolution_w / 20 * 17), (ushort)(resolution_h / 20 * 3), (ushort)(resolution_w / 7), resolution_w, resolution_h);
                    }

                    // Colour and depth are cleared every frame. The same clear is repeated after
                    // picking at 418, so the ID-colour pass never reaches the screen.
                    GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
                    // Blue becomes the current vertex colour for anything drawn later that does
                    // not set its own.
                    GL.Color3(Colors.Blue.R, Colors.Blue.G, Colors.Blue.B);

                    GL.MatrixMode(MatrixMode.Projection);
                    GL.LoadIdentity();
                    // The projection uses a 45° vertical field of view (π/4), an aspect of
                    // resolution_w/resolution_h and clip planes at 0.01 and 200 scene units. For
                    // 1280×720 the aspect is about 1.778. Joint positions are scaled by 10 further
                    // down, so a body about 2 m from the sensor sits near 20 units, well inside
                    // the far plane.
                    Matrix4 perpectiveMatrix = Matrix4.CreatePerspectiveFieldOfView((float)(Math.PI / 4), (float)resolution_w / (float)resolution_h, 0.01f, 200.0f);
                    GL.LoadMatrix(ref perpectiveMatrix);

                    // Scaling X by -1 on the projection flips the whole rendered image left to
                    // right. Because the flip sits in the projection, everything drawn afterwards
                    // is mirrored as well. That is why the HUD pans, the LEFT/RIGHT presets and
                    // the label offsets below change sign when kagami is set.
                    if (kagami)
                    {
                        GL.Scale(-1, 1, 1);
                    }

                    // The modelview starts from identity each paint. The camera, centring and
                    // rotation below rebuild it completely, so no transform carries over from the
                    // previous frame.
                    GL.MatrixMode(MatrixMode.Modelview);
                    GL.LoadIdentity();
                    GL.GetInteger(GetPName.ModelviewStackDepth, out int glMODELVIEW_STACK_DEPTH);

                    // Pan steps are applied on every paint while the HUD reports a direction. Eye
                    // and look-at move by the same 0.25 units, so the view slides without turning.
                    // Example: four paints in UP move both Y values from 0.8 to -0.2.
                    if (Hud.State == HudDirectionControl.Interaction.UP)
                    {
                        EyeAtPosY -= 0.25f;
                        lookAtPosY -= 0.25f;
                    }
                    if (Hud.State == HudDirectionControl.Interaction.DOWM)
                    {
                        EyeAtPosY += 0.25f;
                        lookAtPosY += 0.25f;
                    }
                    if (Hud.State == HudDirectionControl.Interaction.LEFT)
                    {
                        // Under the horizontal flip the X pan is reversed so that LEFT still moves
                        // the picture toward the on-screen left. Without the swap the arrows would
                        // act backwards in flipped mode.
                        if (kagami == true)
                        {
                            EyeAtPosX += 0.25f;
                            lookAtPosX += 0.25f;
                        }
                        else
                        {
                            EyeAtPosX -= 0.25f;
                            lookAtPosX -= 0.25f;
                        }
                    }
                    if (Hud.State == HudDirectionControl.Interaction.RIGHT)
                    {
                        if (kagami == true)
                        {
                            EyeAtPosX -= 0.25f;
                            lookAtPosX -= 0.25f;
                        }
                        else
                        {
                            EyeAtPosX += 0.25f;
                            lookAtPosX += 0.25f;
                        }
                    }

                    // UP_DOWN is handled once. It copies the HUD's flag into cameraUpDown and
                    // mirrors the angles into the universal copies when the shared camera is on.
                    // stateReset stops the command from being handled again on the next paint.
                    if (Hud.State == HudDirectionControl.Interaction.UP_DOWN)
                    {
                        if (Hud.MoveUpDown_flag == true)
                            cameraUpDown = true;
                        else
                            cameraUpDown = false;

                        if (universalCamera == true)
                        {
                            angleY_universal = angleY;
                            angleX_universal = angleX;
                        }

                        Hud.stateReset();
                    }

                    // RESET maps the HUD's selected preset to fixed angles. angleX turns about the
                    // vertical axis and angleY about the horizontal axis, as the rotations at 316
                    // show. Under the flip, LEFT and RIGHT swap 90 and 270 so the chosen side
                    // still appears. UNDEFINED clears flag: nothing is reset and stateReset is not
                    // called, so the HUD stays in RESET and is checked again next paint.
                    if (Hud.State == HudDirectionControl.Interaction.RESET)
                    {
                        bool flag = true;

                        switch (Hud.Camera_Selected)
                        {
                            case HudDirectionControl.Camera.FRONT:
                                angleY = 0;
                                angleX = 0;
                                break;
                            case HudDirectionControl.Camera.BACK:
                                angleY = 0;
                                angleX = 180;
                                break;
                            case HudDirectionControl.Camera.LEFT:
                                if (kagami == true)
                                {
                                    angleY = 0;
                                    angleX = 90;
                                }
                                else
                                {
                                    angleY = 0;
                                    angleX = 270;
                                }
                                break;
                            case HudDirectionControl.Camera.RIGHT:
                                if (kagami == true)
                                {
                                    angleY = 0;
                                    angleX = 270;
                                }
                                else
                                {
                                    angleY = 0;
                                    angleX = 90;
                                }
                                break;
                            case HudDirectionControl.Camera.TOP:
                                angleY = 270;
                                angleX = 0;
                                break;
                            case HudDirectionControl.Camera.BOTTOM:
                                angleY = 90;
                                angleX = 0;
                                break;
                            case HudDirectionControl.Camera.UNDEFINED:
                                flag = false;
                                break;
                        }

                        if (flag == true)
                        {
                            // The new angles are sent out before the camera is re-homed. The eye
                            // then goes back to height 0.8 at StandarZoom, looking toward z = -1
                            // at the same height.
                            sendChangeAngleValues(angleX, angleY);

                            EyeAtPosX = 0.0f;
                            EyeAtPosY = 0.8f;
                            EyeAtPosZ = StandarZoom;
                            lookAtPosY = 0.8f;
                            lookAtPosX = 0.0f;
                            lookAtPosZ = -1.0f;

                            // With a tracked body the reference point snaps to the hip position
                            // stored by an earlier paint. activeBody_Hip_Position is refreshed
                            // only further down, at 360.
                            if (numBody3D > 0 && activeBody != -1)
                            {
                                currectReference_Point = activeBody_Hip_Position;
                            }

                            // When the shared camera is on, its copies of the angles follow the
                            // reset so both cameras agree.
                            if (universalCamera == true)
                            {
                                angleY_universal = angleY;
                                angleX_universal = angleX;
                            }

                            Hud.stateReset();
                        }
                    }

                    // The HUD gets angles reduced modulo 360 and narrowed to ushort. For example,
                    // angleX 450 reaches the HUD as 90.
                    Hud.UpdateCameraFromAngle((ushort)(angleX % 360), (ushort)(angleY % 360), kagami);

                    // ZOffset stays 0 unless the point-cloud fallback below sets it. It is later
                    // subtracted from the eye's Z at 270.
                    int ZOffset = 0;

                    // Without a tracked body the scene centre falls back, in order, to: the first
                    // marker sphere; the P2 end of the first marker line, tilt-corrected; or the
                    // point-cloud centre. If none of these exists, currectReference_Point keeps
                    // the value it had from an earlier paint.
                    if (numBody3D == 0 || activeBody == -1)
                    {
                        if (myMarker != null && myMarker.list_line3D.Count > 0)
                        {
                            Vector3 l;

                            if (marker_sphereList != null && marker_sphereList.Count > 0)
                            {
                                l = marker_sphereList.GetPositionSphere(0);
                            }
                            else
                            {
                                l = new Vector3((float)myMarker.list_line3D[0].P2.X, (float)myMarker.list_line3D[0].P2.Y, (float)myMarker.list_line3D[0].P2.Z);

                                // Special_CameraAngle_Correct takes priority over
                                // CameraAngle_Correct, so the special floor plane wins when both
                                // are on. With neither flag set the point is left untouched. Every
                                // tilt correction in this method uses the same priority.
                                if (MainWindow.Special_CameraAngle_Correct == true)
                                {
                                    l = _3D_geometric.AngleCorrect_Floor(l, MainWindow.Special_FloorPlane);
                                }
                                else if (MainWindow.CameraAngle_Correct == true)
                                {
                                    l = _3D_geometric.AngleCorrect_Floor(l, floorClipPlane);
                                }
                            }

                            currectReference_Point.X = l.X;
                            currectReference_Point.Y = l.Y;
                            currectReference_Point.Z = l.Z;
                        }
                        else
                        {
                            if (pointCloud != null)
                            {
                                Vector3 cloudCenter = pointCloud.getCloudCenter();

                                // The cloud centre is scaled by 10, the same factor applied to the
                                // joint position at 360, so reference points from either source
                                // share the same scene units.
                                cloudCenter.X *= 10.0f;
                                cloudCenter.Y *= 10.0f;
                                cloudCenter.Z *= 10.0f;

                                if (MainWindow.Special_CameraAngle_Correct == true)
                                {
                                    cloudCenter = _3D_geometric.AngleCorrect_Floor(cloudCenter, MainWindow.Special_FloorPlane);
                                }
                                else if (MainWindow.CameraAngle_Correct == true)
                                {
                                    cloudCenter = _3D_geometric.AngleCorrect_Floor(cloudCenter, floorClipPlane);
                                }

                                currectReference_Point.X = cloudCenter.X;
                                currectReference_Point.Y = cloudCenter.Y;
                                currectReference_Point.Z = cloudCenter.Z;

                                // Half the configured depth range, divided by 100, in integer
                                // arithmetic. MaxZ 4500 and MinZ 500 give (4000/2)/100 = 20, while
                                // any range under 200 gives 0. A larger cloud therefore moves the
                                // eye further along -Z at 270.
                                ZOffset = ((MainWindow.pointCloud_MaxZ - MainWindow.pointCloud_MinZ) / 2) / 100;
                            }
                        }
                    }

                    // lookAtPosZ is forced back to -1 every frame, so only X and Y of the look-at
                    // target follow panning.
                    lookAtPosZ = -1.0f;

                    // The camera looks from (EyeAtPosX, EyeAtPosY, EyeAtPosZ - ZOffset) toward the
                    // look-at point, with +Y as up. Example: a ZOffset of 20 places the eye 20
                    // units further toward -Z than StandarZoom alone would.
                    Matrix4 lookat = Matrix4.LookAt(EyeAtPosX, EyeAtPosY, (EyeAtPosZ - (float)ZOffset), lookAtPosX, lookAtPosY, lookAtPosZ, 0, 1, 0);
                    GL.LoadMatrix(ref lookat);
                    // Unlike resolution_w and resolution_h, the viewport follows the control's
                    // current size on every paint.
                    GL.Viewport(0, 0, (int)glc.Width, (int)glc.Height);


                    // With auto-centring on and a tracked body, the hip position is the pivot;
                    // otherwise currectReference_Point is. The same three-part condition selects
                    // the pivot in each of the following blocks, so changing it here means
                    // changing it in all of them.
                    if (MainWindow.body_autoCentering == true && activeBody >= 0 && numBody3D != 0)
                    {
                        //　現在鏡に移す図はすべて身体の真ん中に中心があります。まずZを背骨に中心にして、再　xを背骨に中心にしてY軸が中心から脚を全部脚の真ん中にして。
                        GL.Translate(0, 0, -((float)activeBody_Hip_Position.Z));

                        GL.Translate(-((float)activeBody_Hip_Position.X), 0.0f, 0.0f);

                        GL.Translate(0.0f, -((float)activeBody_Hip_Position.Y), 0.0f);
                    }
                    else
                    {
                        GL.Translate(0, 0, -(currectReference_Point.Z));

                        GL.Translate(-(currectReference_Point.X), 0.0f, 0.0f);

                        GL.Translate(0.0f, -(currectReference_Point.Y), 0.0f);
                    }


                    //　現在鏡に移す図はすべて身体の真ん中に中心があります。まずZを背骨に中心にして、再　xを背骨に中心にしてY軸が中心から脚を全部脚の真ん中にして。
                    if (MainWindow.body_autoCentering == true && activeBody >= 0 && numBody3D != 0)
                    {
                        // Translating by +pivot here and by -pivot after the two rotations makes
                        // the rotations turn the scene about the pivot rather than about the
                        // origin. The per-axis translations are pure translations, so their order
                        // among themselves does not change the result.
                        GL.Translate(0, 0, ((float)activeBody_Hip_Position.Z));

                        GL.Translate(((float)activeBody_Hip_Position.X), 0.0f, 0.0f);

                        GL.Translate(0.0f, ((float)activeBody_Hip_Position.Y), 0.0f);
                    }
                    else
                    {
                        GL.Translate(0, 0, (currectReference_Point.Z));

                        GL.Translate((currectReference_Point.X), 0.0f, 0.0f);

                        GL.Translate(0.0f, (currectReference_Point.Y), 0.0f);


                    }

                    //どちらの轴に回転もできます 反应视线跟身体的轴一致 
                    GL.Rotate((float)angleY, 1.0f, 0.0f, 0.0f);
                    // In call order, angleY turns about the X axis first and then angleX about Y.
                    // The billboard labels below apply the inverse angles in reverse order (Y axis
                    // first, then X axis), which cancels this rotation.
                    GL.Rotate((float)angleX, 0.0f, 1.0f, 0.0f);

                    if (MainWindow.body_autoCentering == true && activeBody >= 0 && numBody3D != 0)
                    {
                        GL.Translate(0, 0, -((float)activeBody_Hip_Position.Z));

                        GL.Translate(-((float)activeBody_Hip_Position.X), 0.0f, 0.0f);

                        GL.Translate(0.0f, -((float)activeBody_Hip_Position.Y), 0.0f);
                    }
                    else
                    {
                        GL.Translate(0, 0, -(currectReference_Point.Z));

                        GL.Translate(-(currectReference_Point.X), 0.0f, 0.0f);

                        GL.Translate(0.0f, -(currectReference_Point.Y), 0.0f);
                    }

                    // Multi-paint can hold the view on a stored camera point instead of the
                    // current hip. The scene was just centred on the hip, so it is shifted by the
                    // difference. Example: SetCamera_X 5 and hip X 3 give addX 2 and a shift of
                    // -2, centring on 5. A null stored coordinate contributes no shift on that
                    // axis.
                    if (DrawMultyPaintBody_Flag == true && MainWindow.body_autoCentering == true && activeBody >= 0 && numBody3D != 0)
                    {
                        float addX = DrawMultyPaintBody_SetCamera_X != null ? (float)((double)DrawMultyPaintBody_SetCamera_X - activeBody_Hip_Position.X) : 0;
                        float addY = DrawMultyPaintBody_SetCamera_Y != null ? (float)((double)DrawMultyPaintBody_SetCamera_Y - activeBody_Hip_Position.Y) : 0;
                        float addZ = DrawMultyPaintBody_SetCamera_Z != null ? (float)((double)DrawMultyPaintBody_SetCamera_Z - activeBody_Hip_Position.Z) : 0;

                        GL.Translate(-addX, -addY, -addZ);
                    }

                    // The hip used for centring is the active body's SpineBase joint,
                    // tilt-corrected and scaled by 10. With no correction, a joint at (0.1, -0.3,
                    // 2.0) becomes (1, -3, 20). It is updated after this frame's camera transform
                    // is built, so centring always uses the previous paint's hip.
                    if (numBody3D != 0 && activeBody >= 0 && bone != SpheresList.Bone.BODY_DESENABLE)
                    {
                        // An index past the end of the list falls back to body 0. For example,
                        // activeBody 2 with only two bodies becomes 0.
                        if (listOfjoints3D.Count <= activeBody)
                            activeBody = 0;

                        Vector3 ave = new Vector3(listOfjoints3D[activeBody][JointType.SpineBase].Position.X, listOfjoints3D[activeBody][JointType.SpineBase].Position.Y, listOfjoints3D[activeBody][JointType.SpineBase].Position.Z);

                        if (MainWindow.Special_CameraAngle_Correct == true)
                        {
                            ave = _3D_geometric.AngleCorrect_Floor(ave, MainWindow.Special_FloorPlane);
                        }
                        else if (MainWindow.CameraAngle_Correct == true)
                        {
                            ave = _3D_geometric.AngleCorrect_Floor(ave, floorClipPlane);
                        }

                        activeBody_Hip_Position.X = ave.X * 10.0f;
                        activeBody_Hip_Position.Y = ave.Y * 10.0f;
                        activeBody_Hip_Position.Z = ave.Z * 10.0f;
                    }

                    // o holds the active body's joints for the rest of the frame. It drives
                    // picking here, the ghost-joint store and bodyDraw at 1481, and
                    // RenderDeltaAngles at 1715.
                    IReadOnlyDictionary<JointType, Joint> o = null;
                    if (numBody3D != 0 && activeBody >= 0 && bone != SpheresList.Bone.JOINT_DESENABLE)
                    {
                        try
                        {
                            // Without a joint list the context is released and the frame is
                            // dropped before anything is swapped to screen.
                            if (listOfjoints3D == null)
                            {
                                if (glc.Context.IsCurrent)
                                    glc.Context.MakeCurrent(null);

                                return;
                            }
                            if (listOfjoints3D.Count <= activeBody)
                                activeBody = 0;

                            o = listOfjoints3D[activeBody];
                        }
                        catch (Exception ex)
                        {
                            LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                            // If the lookup fails before o is assigned, the frame is abandoned
                            // after releasing the context. Failures while releasing are ignored
                            // because the method returns anyway.
                            if (o == null)
                            {
                                if (glc.Context.IsCurrent)
                                {
                                    try
                                    {
                                        glc.Context.MakeCurrent(null);
                                    }
                                    catch
                                    {
                                    }
                                }

                                return;
                            }
                        }

                        // Picking draws the body in an ID-colour pass into the back buffer and
                        // reads the single pixel under the mouse. The clear at 418 then wipes the
                        // pass before the real scene is drawn.
                        bodyDrawForPicking(o);

                        //--PICKING

                        int[] viewport_picking = new int[4];
                        GL.GetInteger(GetPName.Viewport, viewport_picking);
                        byte[] pixelBytes = new byte[4];
                        // OpenGL counts rows from the bottom while mouse coordinates count from
                        // the top, so the row is flipped: a 720-pixel viewport and mouseY 100 read
                        // row 620. With the Bgra format, byte 0 is the blue channel, and that is
                        // the byte the lookup table maps back to a bone.
                        GL.ReadPixels(mouseX, (viewport_picking[3] - mouseY), 1, 1, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, pixelBytes);
                        // A blue value of 0 means no ID colour lies under the cursor, so no bone
                        // is selected and selected_bone becomes -1.
                        if (pixelBytes[0] > 0)
                        {
                            selected_bone = BoneLookupTable.getValue(pixelBytes[0]);
                        }
                        else
                        {
                            selected_bone = -1;
                        }
                        GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
                    }
                    else
                    {
                        // Joints are not drawn in this case, so nothing can be picked.
                        selected_bone = -1;
                    }
                    //--END PICKING

                    Traking p = null;
                    List<bool> q = null;

                    // Fusion overlays a second data source. Under Fusion_Lock the modelview is
                    // pushed and shifted by fusion_TranslateVector, and the fields activeBody,
                    // floorClipPlane, selected_bone and myMarker are saved. typeScreen is then
                    // moved to another source. After drawing, 1087 moves typeScreen back and 1127
                    // restores the saved fields before the pop.
                    if (fusion == true)
                    {
                        lock (Fusion_Lock)
                        {
                            GL.Viewport(0, 0, (int)glc.Width, (int)glc.Height);
                            GL.PushMatrix();//保存当前矩阵状态(MODELVIEW矩阵) 
                            GL.Translate(fusion_TranslateVector.X, 0.0f, 0.0f);
                            GL.Translate(0.0f, fusion_TranslateVector.Y, 0.0f);
                            GL.Translate(0.0f, 0.0f, fusion_TranslateVector.Z);

                            IReadOnlyDictionary<JointType, Joint> currentOfjoints = null;

                            short activeBody_Current = activeBody;
                            Microsoft.Kinect.Vector4 floorClipPlane_Current = floorClipPlane;
                            int selected_bone_current = selected_bone;
                            HpgHough myMarker_Current = myMarker;

                            // Selection highlighting is suppressed while the overlay source is
                            // drawn. The saved value is put back at 1130.
                            selected_bone = -1;

                            // From PLAY_SCREEN1 the overlay becomes play 2 if view 2 is playing,
                            // else live. From PLAY_SCREEN2 it becomes play 1 or live. From any
                            // other type it becomes play 1, else play 2, and stays unchanged if
                            // neither view plays. Each branch reloads correction values for the
                            // new type and takes that source's floor plane, body, marker, colours
                            // and sphere lists.
                            if (typeScreen == (int)ScreenType.PLAY_SCREEN1)
                            {
                                if (WorkSpace.state_view2 == WorkSpace.State.PLAY)
                                {
                                    typeScreen = (int)ScreenType.PLAY_SCREEN2;
                                    ChargeCorrectValue_ForScreenType(typeScreen);

                                    floorClipPlane = floorClipPlane_play2;

                                    // The source's body index is clamped to 0 when it is past the
                                    // end of the list. currentOfjoints stays null for a missing or
                                    // empty list or a negative index, and that skips overlay joint
                                    // drawing below.
                                    if (listOfjoints_play2 != null && listOfjoints_play2.Count > 0)
                                    {
                                        if (listOfjoints_play2.Count <= activeBody_play2)
                                            activeBody_play2 = 0;

                                        if (activeBody_play2 >= 0)
                                            currentOfjoints = listOfjoints_play2[activeBody_play2];
                                    }

                                    activeBody = activeBody_play2;
                                    myMarker = markerInfo_play2;

                                    // The trackers take the overlay source's colours. The
                                    // main-source trails at 1686 and 1880 set their own colours
                                    // again before painting.
                                    myTraking.Set_Color(MainWindow.joinColor_Play2);
                                    myTrakingMarker.Set_Color(MainWindow.marker_sphereColor_Play2);

                                    marker_sphereList_Fusion = marker_sphereList_Play2;
                                    bodyJoint_sphereList_Fusion = bodyJoint_sphereList_Play2;
                                }
                                else
                                {
                                    typeScreen = (int)ScreenType.LIVE_SCREEN;
                                    ChargeCorrectValue_ForScreenType(typeScreen);

                                    floorClipPlane = floorClipPlane_live;

                                    if (listOfjoints_live != null && listOfjoints_live.Count > 0)
                                    {
                                        if (listOfjoints_live.Count <= activeBody_live)
                                            activeBody_live = 0;

                                        if (activeBody_live >= 0)
                                            currentOfjoints = listOfjoints_live[activeBody_live];
                                    }

                                    activeBody = activeBody_live;
                                    myMarker = markerInfo_live;

                                    myTraking.Set_Color(MainWindow.joinColor_Live);
                                    myTrakingMarker.Set_Color(MainWindow.marker_sphereColor_Live);

                                    marker_sphereList_Fusion = marker_sphereList_Live;
                                    bodyJoint_sphereList_Fusion = bodyJoint_sphereList_Live;
                                }
                            }
                            else if (typeScreen == (int)ScreenType.PLAY_SCREEN2)
                            {
                                if (WorkSpace.state_view1 == WorkSpace.State.PLAY)
                                {
                                    typeScreen = (int)ScreenType.PLAY_SCREEN1;
                                    ChargeCorrectValue_ForScreenType(typeScreen);

                                    floorClipPlane = floorClipPlane_play1;

                                    if (listOfjoints_play1 != null && listOfjoints_play1.Count > 0)
                                    {
                                        if (listOfjoints_play1.Count <= activeBody_play1)
                                            activeBody_play1 = 0;

                                        if (activeBody_play1 >= 0)
                                            currentOfjoints = listOfjoints_play1[activeBody_play1];
                                    }

                                    activeBody = activeBody_play1;
                                    myMarker = markerInfo_play1;

                                    myTraking.Set_Color(MainWindow.joinColor_Play1);
                                    myTrakingMarker.Set_Color(MainWindow.marker_sphereColor_Play1);

                                    marker_sphereList_Fusion = marker_sphereList_Play1;
                                    bodyJoint_sphereList_Fusion = bodyJoint_sphereList_Play1;
                                }
                                else
                                {
                                    typeScreen = (int)ScreenType.LIVE_SCREEN;
                                    ChargeCorrectValue_ForScreenType(typeScreen);

                                    floorClipPlane = floorClipPlane_live;

                                    if (listOfjoints_live != null && listOfjoints_live.Count > 0)
                                    {
                                        if (listOfjoints_live.Count <= activeBody_live)
                                            activeBody_live = 0;

                                        if (activeBody_live >= 0)
                                            currentOfjoints = listOfjoints_live[activeBody_live];
                                    }

                                    activeBody = activeBody_live;
                                    myMarker = markerInfo_live;

                                    myTraking.Set_Color(MainWindow.joinColor_Live);
                                    myTrakingMarker.Set_Color(MainWindow.marker_sphereColor_Live);

                                    marker_sphereList_Fusion = marker_sphereList_Live;
                                    bodyJoint_sphereList_Fusion = bodyJoint_sphereList_Live;
                                }
                            }
                            else
                            {
                                if (WorkSpace.state_view1 == WorkSpace.State.PLAY)
                                {
                                    typeScreen = (int)ScreenType.PLAY_SCREEN1;
                                    ChargeCorrectValue_ForScreenType(typeScreen);

                                    floorClipPlane = floorClipPlane_play1;

                                    if (listOfjoints_play1 != null && listOfjoints_play1.Count > 0)
                                    {
                                        if (listOfjoints_play1.Count <= activeBody_play1)
                                            activeBody_play1 = 0;

                                        if (activeBody_play1 >= 0)
                                            currentOfjoints = listOfjoints_play1[activeBody_play1];
                                    }

                                    activeBody = activeBody_play1;
                                    myMarker = markerInfo_play1;

                                    myTraking.Set_Color(MainWindow.joinColor_Play1);
                                    myTrakingMarker.Set_Color(MainWindow.marker_sphereColor_Play1);

                                    marker_sphereList_Fusion = marker_sphereList_Play1;
                                    bodyJoint_sphereList_Fusion = bodyJoint_sphereList_Play1;
                                }
                                else if (WorkSpace.state_view2 == WorkSpace.State.PLAY)
                                {
                                    typeScreen = (int)ScreenType.PLAY_SCREEN2;
                                    ChargeCorrectValue_ForScreenType(typeScreen);

                                    floorClipPlane = floorClipPlane_play2;

                                    if (listOfjoints_play2 != null && listOfjoints_play2.Count > 0)
                                    {
                                        if (listOfjoints_play2.Count <= activeBody_play2)
                                            activeBody_play2 = 0;

                                        if (activeBody_play2 >= 0)
                                            currentOfjoints = listOfjoints_play2[activeBody_play2];
                                    }

                                    activeBody = activeBody_play2;
                                    myMarker = markerInfo_play2;

                                    myTraking.Set_Color(MainWindow.joinColor_Play2);
                                    myTrakingMarker.Set_Color(MainWindow.marker_sphereColor_Play2);

                                    marker_sphereList_Fusion = marker_sphereList_Play2;
                                    bodyJoint_sphereList_Fusion = bodyJoint_sphereList_Play2;
                                }
                            }

                            try
                            {
                                // The projection is read back from GL state. On the GPU path the
                                // shader also receives the current modelview, which includes the
                                // fusion shift pushed above.
                                GL.GetFloat(GetPName.ProjectionMatrix, out cProjection);

                                if (MainWindow.pointCloud_gpu)
                                {
                                    GL.GetFloat(GetPName.ModelviewMatrix, out Matrix4 cModelView);
                                    shaderHelper.SettMatrix(cModelView, cProjection);
                                }

                                // Static clouds are chosen by the pair of source type and screen
                                // number; for example, PLAY_SCREEN2 drawn on screen 1 uses
                                // pointCloud_screen1_Play2. The colour set comes from the source.
                                // PHOTO versus VIDEO is decided by typeOfRecordedFile_play1 on
                                // screen 1 and typeOfRecordedFile_play2 on screen 2. A null cloud
                                // simply draws nothing.
                                if (typeScreen == (int)ScreenType.PLAY_SCREEN1)
                                {
                                    if (screen_number == 1)
                                    {
                                        if (PointCloud.pointCloud_screen1_Play1 != null)
                                        {
                                            if (WorkSpace.typeOfRecordedFile_play1 == WorkSpace.TypeOfRecordedFile.PHOTO)
                                            {
                                                if (MainWindow.pointCloud_gpu)
                                                {
                                                    PointCloud.pointCloud_screen1_Play1.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Photo, cProjection, shaderHelper, true);
                                                }
                                                else
                                                {
                                                    PointCloud.pointCloud_screen1_Play1.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Photo, cProjection);
                                                }
                                            }
                                            else
                                            {
                                                if (MainWindow.pointCloud_gpu)
                                                {
                                                    PointCloud.pointCloud_screen1_Play1.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Video, cProjection, shaderHelper, true);
                                                }
                                                else
                                                {
                                                    PointCloud.pointCloud_screen1_Play1.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Video, cProjection);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (PointCloud.pointCloud_screen2_Play1 != null)
                                        {
                                            if (WorkSpace.typeOfRecordedFile_play2 == WorkSpace.TypeOfRecordedFile.PHOTO)
                                            {
                                                if (MainWindow.pointCloud_gpu)
                                                {
                                                    PointCloud.pointCloud_screen2_Play1.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Photo, cProjection, shaderHelper, true);
                                                }
                                                else
                                                {
                                                    PointCloud.pointCloud_screen2_Play1.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Photo, cProjection);
                                                }
                                            }
                                            else
                                            {
                                                if (MainWindow.pointCloud_gpu)
                                                {
                                                    PointCloud.pointCloud_screen2_Play1.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Video, cProjection, shaderHelper, true);
                                                }
                                                else
                                                {
                                                    PointCloud.pointCloud_screen2_Play1.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Video, cProjection);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (typeScreen == (int)ScreenType.PLAY_SCREEN2)
                                {
                                    if (screen_number == 1)
                                    {
                                        if (PointCloud.pointCloud_screen1_Play2 != null)
                                        {
                                            if (WorkSpace.typeOfRecordedFile_play1 == WorkSpace.TypeOfRecordedFile.PHOTO)
                                            {
                                                if (MainWindow.pointCloud_gpu)
                                                {
                                                    PointCloud.pointCloud_screen1_Play2.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Photo, cProjection, shaderHelper, true);
                                                }
                                                else
                                                {
                                                    PointCloud.pointCloud_screen1_Play2.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Photo, cProjection);
                                                }
                                            }
                                            else
                                            {
                                                if (MainWindow.pointCloud_gpu)
                                                {
                                                    PointCloud.pointCloud_screen1_Play2.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Video, cProjection, shaderHelper, true);
                                                }
                                                else
                                                {
                                                    PointCloud.pointCloud_screen1_Play2.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Video, cProjection);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (PointCloud.pointCloud_screen2_Play2 != null)
                                        {
                                            if (WorkSpace.typeOfRecordedFile_play2 == WorkSpace.TypeOfRecordedFile.PHOTO)
                                            {
                                                if (MainWindow.pointCloud_gpu)
                                                {
                                                    PointCloud.pointCloud_screen2_Play2.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Photo, cProjection, shaderHelper, true);
                                                }
                                                else
                                                {
                                                    PointCloud.pointCloud_screen2_Play2.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Photo, cProjection);
                                                }
                                            }
                                            else
                                            {
                                                if (MainWindow.pointCloud_gpu)
                                                {
                                                    PointCloud.pointCloud_screen2_Play2.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Video, cProjection, shaderHelper, true);
                                                }
                                                else
                                                {
                                                    PointCloud.pointCloud_screen2_Play2.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Video, cProjection);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Any type other than the two play types, including an
                                    // unchanged LIVE_SCREEN, uses the live cloud for this screen.
                                    if (screen_number == 1)
                                    {
                                        if (PointCloud.pointCloud_screen1_Live != null)
                                        {
                                            if (MainWindow.pointCloud_gpu)
                                            {
                                                PointCloud.pointCloud_screen1_Live.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Live, cProjection, shaderHelper, true);
                                            }
                                            else
                                            {
                                                PointCloud.pointCloud_screen1_Live.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Live, cProjection);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (PointCloud.pointCloud_screen2_Live != null)
                                        {
                                            if (MainWindow.pointCloud_gpu)
                                            {
                                                PointCloud.pointCloud_screen2_Live.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Live, cProjection, shaderHelper, true);
                                            }
                                            else
                                            {
                                                PointCloud.pointCloud_screen2_Live.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Live, cProjection);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure in any overlay cloud paint is logged, and the overlay
                                // continues with its joints.
                                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                            }

                            try
                            {
                                // Overlay joints are drawn only when the source list yielded a
                                // body. bodyJoint_sphereList is replaced with a copy first, so the
                                // rest of this block works on the copy.
                                if (currentOfjoints != null)
                                {
                                    if (bone != SpheresList.Bone.JOINT_DESENABLE)
                                    {
                                        bodyJoint_sphereList = bodyJoint_sphereList.GetCopyJointList();

                                        bodyJoint_sphereList.textDisplay_ClipBoardManage = textDisplay_ClipBoardManage;

                                        try
                                        {
                                            // A failing bodyDraw is logged on its own, so the
                                            // selection, labels and trails below still run.
                                            bodyDraw(currentOfjoints);
                                        }
                                        catch (Exception ex)
                                        {
                                            LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                                        }

                                        DrawSelectedJoints();

                                        // With compare info on, the chosen pair, the chosen single
                                        // point and every stored bone pair in list_CompareBoneInfo
                                        // are drawn from the private sphere lists at the current
                                        // view angles.
                                        if (infoPaintCompare == true)
                                        {
                                            if (flagSelectCompare == true)
                                            {
                                                bodyJoint_sphereList.DrawCompareJoints(positionSelectSphere1, index_SelectSphere1, positionSelectSphere2, index_SelectSphere2, angleX, angleY, resolution_w, resolution_h, kagami);
                                            }

                                            if (flagSelectComparePoint == true)
                                            {
                                                bodyJoint_sphereList_privada.DrawComparePoint(positionSelectSphere1, index_SelectSphere1, angleX, angleY, resolution_w, resolution_h, kagami);
                                            }

                                            foreach (var iteminfo in list_CompareBoneInfo)
                                            {
                                                bodyJoint_sphereList_privada.DrawCompareJoints(iteminfo.PositionSelectSphere1, iteminfo.Index_SelectSphere1, iteminfo.PositionSelectSphere2, iteminfo.Index_SelectSphere2, angleX, angleY, resolution_w, resolution_h, kagami);
                                            }
                                        }

                                        // State select2 shows a distance label anchored at the
                                        // first selected sphere. The int cast truncates the
                                        // distance, so 123.7 gives "123mm". Depth testing is off
                                        // while the label draws, so the point cloud cannot hide
                                        // it.
                                        if (bodyJoint_sphereList.State == SpheresList.tipoState.select2)
                                        {
                                            double dis = GetDistant();
                                            Vector3 labelPosition = sphereList.GetPositionSelectSphere1();
                                            GL.PushMatrix();
                                            GL.Translate(labelPosition.X, labelPosition.Y, labelPosition.Z);
                                            // 360 - angle % 360 is the inverse turn, applied about
                                            // Y first and X second, the reverse of the view
                                            // rotation at 316, so the label faces the camera.
                                            // Example: angleX 30 gives 330, cancelling the 30°
                                            // view turn.
                                            float cameraR = 360 - angleX % 360;
                                            GL.Rotate(cameraR, 0, 1, 0);
                                            float up_down = 360 - angleY % 360;
                                            GL.Rotate(up_down, 1, 0, 0);
                                            GL.Disable(EnableCap.DepthTest);
                                            string str = string.Format("{0:D}", (int)dis) + "mm";
                                            // A 250×30 text surface at size 24. Draw3D's X offset
                                            // changes sign with the flip so the text stays on the
                                            // same visible side of its anchor. The string is also
                                            // queued for the clipboard, and the text object is
                                            // disposed right after drawing.
                                            _2DTextDisplay text = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(250, 30), System.Drawing.Color.White, 24);
                                            text.AddLine(str, new System.Drawing.PointF(0f, 0f));
                                            if (kagami == true)
                                            {
                                                text.Draw3D(0.2, -0.2, 0, kagami, 2.95, 0.6);
                                            }
                                            else
                                            {
                                                text.Draw3D(-0.2, -0.2, 0, kagami, 2.95, 0.6);
                                            }
                                            bodyJoint_sphereList.AddSelectedSphearInfoToClipBoard(str);
                                            text.Dispose();
                                            GL.Enable(EnableCap.DepthTest);
                                            GL.PopMatrix();
                                        }

                                        // State select3 labels the angle between three selected
                                        // spheres, at a position Arc_line derives from them.
                                        // {0:N0} rounds to a whole number, so 89.6 shows as 90°.
                                        // Unlike the distance label, depth testing stays on, so
                                        // nearer geometry can hide this one.
                                        if (bodyJoint_sphereList.State == SpheresList.tipoState.select3)
                                        {
                                            float ang;
                                            Vector3 labelPosition;

                                            ang = bodyJoint_sphereList.CheckAngle_SelectedSpheres();
                                            labelPosition = _3D_geometric.Arc_line(bodyJoint_sphereList.GetPositionSelectSphere1(), bodyJoint_sphereList.GetPositionSelectSphere2(), bodyJoint_sphereList.GetPositionSelectSphere3(), ang, 1, 30);

                                            GL.PushMatrix();
                                            GL.Translate(labelPosition.X, labelPosition.Y, labelPosition.Z);
                                            float cameraR = 360 - angleX % 360;
                                            GL.Rotate(cameraR, 0, 1, 0);
                                            float up_down = 360 - angleY % 360;
                                            GL.Rotate(up_down, 1, 0, 0);
                                            string str = string.Format("{0:N0}", ang) + "°";
                                            _2DTextDisplay text = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(85, 30), System.Drawing.Color.White, 24);
                                            text.AddLine(str, new System.Drawing.PointF(0f, 0f));
                                            if (kagami == true)
                                            {
                                                text.Draw3D(0.2, -0.2, 0, kagami, 1, 0.6);
                                            }
                                            else
                                            {
                                                text.Draw3D(-0.2, -0.2, 0, kagami, 1, 0.6);
                                            }
                                            bodyJoint_sphereList.AddSelectedSphearInfoToClipBoard(str);
                                            text.Dispose();
                                            GL.PopMatrix();
                                        }

                                        //　関節座標トラキングデータ
                                        if (traking == true)
                                        {
                                            List<Vector3> castPosition_list = new List<Vector3>();
                                            List<int> castJoints_list = new List<int>();
                                            List<bool> castVisible_list = new List<bool>();
                                            sphereList.GetTrakingPoints(castPosition_list, castJoints_list, castVisible_list);

                                            List<int> tracking_area_center = new List<int>();
                                            sphereList.GetTrakingAreaCenter(tracking_area_center);
                                            myTraking.Add(castPosition_list, castJoints_list, castVisible_list, tracking_area_center, sphereList.GetTrakingSpeedActive());
                                            p = myTraking;

                                            q = sphereList.GetTrakingBox();
                                        }

                                        /* 関節情報座表示処理　*/
                                        if (sphereList != null)
                                        {
                                            // Each listed sphere gets a label placed at its scene
                                            // position but showing its sensor coordinate to three
                                            // decimals, so 1.23456 shows as 1.235. The clipboard
                                            // text carries the unformatted values instead.
                                            List<Vector3> list_sphereCenter = sphereList.Get_ListCoordinete();
                                            List<Vector3> list_sphereKinectCenter = sphereList.Get_ListKinectCoordinete(false);// 映像上座標                
                                            List<int> list_sphereIndex = sphereList.Get_ListIndexCoordinete();
                                            int index = 0;
                                            while (index < list_sphereCenter.Count)
                                            {
                                                GL.PushMatrix();
                                                GL.Translate(list_sphereCenter[index].X, list_sphereCenter[index].Y, list_sphereCenter[index].Z);
                                                float cameraR = 360 - angleX % 360;
                                                GL.Rotate(cameraR, 0, 1, 0);
                                                float up_down = 360 - angleY % 360;
                                                GL.Rotate(up_down, 1, 0, 0);
                                                GL.Disable(EnableCap.DepthTest);
                                                string str = "X:" + string.Format("{0:N3}", list_sphereKinectCenter[index].X) + " Y:" + string.Format("{0:N3}", list_sphereKinectCenter[index].Y) + " Z:" + string.Format("{0:N3}", list_sphereKinectCenter[index].Z);
                                                _2DTextDisplay text = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(400, 30), System.Drawing.Color.White, 24);
                                                text.AddLine(str, new System.Drawing.PointF(0f, 0f));
                                                if (kagami == true)
                                                {
                                                    text.Draw3D(0.5, -0.5, 0, kagami, 4.7, 0.6);
                                                }
                                                else
                                                {
                                                    text.Draw3D(-0.5, -0.5, 0, kagami, 4.7, 0.6);
                                                }


                                                if (textDisplay_ClipBoardManage != null)
                                                {
                                                    // TryFindResource returns null for a missing key.
                                                    // ToString would then throw, and the catch at 930
                                                    // logs it, ending the rest of this block for the
                                                    // frame.
                                                    textDisplay_ClipBoardManage.Add(System.Windows.Application.Current.TryFindResource("Clipboard_JointCoordinates").ToString() + KinectDrive.GetJointNameFromIndex(list_sphereIndex[index]) + System.Environment.NewLine + "   X: " + list_sphereKinectCenter[index].X + System.Environment.NewLine + "   Y: " + list_sphereKinectCenter[index].Y + System.Environment.NewLine + "   Z: " + list_sphereKinectCenter[index].Z + System.Environment.NewLine);
                                                }
                                                text.Dispose();
                                                GL.Enable(EnableCap.DepthTest);
                                                GL.PopMatrix();
                                                index++;
                                            }
                                        }

                                        //　映像上座標修了
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                            }

                            try
                            {
                                // The fusion source's markers are drawn only when it has a marker
                                // set and marker display is on. The steps mirror the joint
                                // overlay, using marker-specific calls.
                                if (myMarker != null && marker == true)
                                {
                                    marker_sphereList.textDisplay_ClipBoardManage = textDisplay_ClipBoardManage;

                                    markerDraw();

                                    // Rod end points are drawn only for markers that report them.
                                    if (myMarker.IsRodEndPoint)
                                        MarkerRodEndPoint_Draw(myMarker);

                                    DrawSelectedComparePoints_Marker();

                                    if (infoPaintCompare == true)
                                    {
                                        if (flagSelectCompare_marker == true)
                                        {

                                            marker_sphereList_privada.DrawCompareJoints(positionSelectSphere1_marker, index_SelectSphere1_marker, positionSelectSphere2_marker, index_SelectSphere2_marker, angleX, angleY, resolution_w, resolution_h, kagami);
                                        }

                                        if (flagSelectComparePoint_marker == true)
                                        {
                                            marker_sphereList_privada.DrawComparePoint(positionSelectSphere1_marker, index_SelectSphere1_marker, angleX, angleY, resolution_w, resolution_h, kagami);
                                        }
                                    }

                                    //　マーカ座標トラキングデータ
                                    if (traking == true)
                                    {
                                        List<Vector3> castPosition_list = new List<Vector3>();
                                        List<int> castJoints_list = new List<int>();
                                        List<bool> castVisible_list = new List<bool>();
                                        marker_sphereList.GetTrakingPoints(castPosition_list, castJoints_list, castVisible_list);

                                        List<int> tracking_area_center = new List<int>();
                                        marker_sphereList.GetTrakingAreaCenter(tracking_area_center);
                                        myTrakingMarker.Add(castPosition_list, castJoints_list, castVisible_list, tracking_area_center, marker_sphereList.GetTrakingSpeedActive());
                                        // The marker trail is painted here, while the fusion shift
                                        // is still on the modelview. The joint trail is instead
                                        // deferred and painted later with the shift passed in.
                                        myTrakingMarker.Paint(angleX, angleY, resolution_w, resolution_h, kagami);
                                    }

                                    if (marker_sphereList.State == SpheresList.tipoState.select2)
                                    {
                                        double dis = GetDistant();
                                        Vector3 labelPosition = marker_sphereList.GetPositionSelectSphere1();
                                        GL.PushMatrix();
                                        GL.Translate(labelPosition.X, labelPosition.Y, labelPosition.Z);
                                        float cameraR = 360 - angleX % 360;
                                        GL.Rotate(cameraR, 0, 1, 0);
                                        float up_down = 360 - angleY % 360;
                                        GL.Rotate(up_down, 1, 0, 0);
                                        GL.Disable(EnableCap.DepthTest);
                                        string str = string.Format("{0:D}", (int)dis) + "mm";
                                        _2DTextDisplay text = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(250, 30), System.Drawing.Color.White, 24);
                                        text.AddLine(str, new System.Drawing.PointF(0f, 0f));
                                        if (kagami == true)
                                        {
                                            text.Draw3D(0.2, -0.2, 0, kagami, 2.95, 0.6);
                                        }
                                        else
                                        {
                                            text.Draw3D(-0.2, -0.2, 0, kagami, 2.95, 0.6);
                                        }
                                        marker_sphereList.AddSelectedSphearMarkerInfoToClipBoard(str);
                                        text.Dispose();
                                        GL.Enable(EnableCap.DepthTest);
                                        GL.PopMatrix();
                                    }

                                    if (marker_sphereList.State == SpheresList.tipoState.select3)
                                    {
                                        float ang;
                                        Vector3 labelPosition;

                                        ang = marker_sphereList.CheckAngle_SelectedSpheres_Marker();
                                        labelPosition = _3D_geometric.Arc_line(marker_sphereList.GetPositionSelectSphere1(), marker_sphereList.GetPositionSelectSphere2(), marker_sphereList.GetPositionSelectSphere3(), ang, 1, 30);

                                        GL.PushMatrix();
                                        GL.Translate(labelPosition.X, labelPosition.Y, labelPosition.Z);
                                        float cameraR = 360 - angleX % 360;
                                        GL.Rotate(cameraR, 0, 1, 0);
                                        float up_down = 360 - angleY % 360;
                                        GL.Rotate(up_down, 1, 0, 0);
                                        string str = string.Format("{0:N0}", ang) + "°";
                                        _2DTextDisplay text = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(85, 30), System.Drawing.Color.White, 24);
                                        text.AddLine(str, new System.Drawing.PointF(0f, 0f));
                                        if (kagami == true)
                                        {
                                            text.Draw3D(0.2, -0.2, 0, kagami, 1, 0.6);
                                        }
                                        else
                                        {
                                            text.Draw3D(-0.2, -0.2, 0, kagami, 1, 0.6);
                                        }
                                        marker_sphereList.AddSelectedSphearMarkerInfoToClipBoard(str);
                                        text.Dispose();
                                        GL.PopMatrix();
                                    }


                                    // Reference plane angles for the selected markers are drawn
                                    // after the distance and angle labels.
                                    marker_sphereList.DrawBasicPlaneAngels(angleX, angleY, resolution_w, resolution_h, kagami);

                                    /* 関節情報座表示処理　*/
                                    if (marker_sphereList != null)
                                    {
                                        List<Vector3> list_sphereCenter = marker_sphereList.Get_ListCoordinete();
                                        List<Vector3> list_sphereKinectCenter = marker_sphereList.Get_ListKinectCoordinete(false);// 映像上座標                
                                        List<int> list_sphereIndex = marker_sphereList.Get_ListIndexCoordinete();
                                        int index = 0;
                                        while (index < list_sphereCenter.Count)
                                        {
                                            GL.PushMatrix();
                                            GL.Translate(list_sphereCenter[index].X, list_sphereCenter[index].Y, list_sphereCenter[index].Z);
                                            float cameraR = 360 - angleX % 360;
                                            GL.Rotate(cameraR, 0, 1, 0);
                                            float up_down = 360 - angleY % 360;
                                            GL.Rotate(up_down, 1, 0, 0);
                                            GL.Disable(EnableCap.DepthTest);
                                            string str = "X:" + string.Format("{0:N3}", list_sphereKinectCenter[index].X) + " Y:" + string.Format("{0:N3}", list_sphereKinectCenter[index].Y) + " Z:" + string.Format("{0:N3}", list_sphereKinectCenter[index].Z);
                                            _2DTextDisplay text = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(400, 30), System.Drawing.Color.White, 24);
                                            text.AddLine(str, new System.Drawing.PointF(0f, 0f));
                                            if (kagami == true)
                                            {
                                                text.Draw3D(0.5, -0.5, 0, kagami, 4.7, 0.6);
                                            }
                                            else
                                            {
                                                text.Draw3D(-0.5, -0.5, 0, kagami, 4.7, 0.6);
                                            }


                                            if (textDisplay_ClipBoardManage != null)
                                            {
                                                textDisplay_ClipBoardManage.Add(System.Windows.Application.Current.TryFindResource("Clipboard_MarkerCoordinates").ToString() + list_sphereIndex[index] + System.Environment.NewLine + "   X: " + list_sphereKinectCenter[index].X + System.Environment.NewLine + "   Y: " + list_sphereKinectCenter[index].Y + System.Environment.NewLine + "   Z: " + list_sphereKinectCenter[index].Z + System.Environment.NewLine);
                                            }
                                            text.Dispose();
                                            GL.Enable(EnableCap.DepthTest);
                                            GL.PopMatrix();
                                            index++;
                                        }

                                        // Index numbers beside the markers appear only when
                                        // MarkerDraw_IsEnable is set.
                                        if (MarkerDraw_IsEnable) marker_sphereList.DrawIndexPosition(angleX, angleY, kagami, resolution_w, resolution_h);
                                    }

                                }
                            }
                            catch (Exception ex)
                            {
                                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                            }


                            // typeScreen is moved back by a rule that depends on the views'
                            // current states. Example: a start at PLAY_SCREEN1 with view 2 playing
                            // went to PLAY_SCREEN2, and here returns to PLAY_SCREEN1 when view 1
                            // is playing. Correction values are reloaded for the type chosen.
                            if (typeScreen == (int)ScreenType.PLAY_SCREEN2)
                            {
                                if (WorkSpace.state_view1 == WorkSpace.State.PLAY)
                                {
                                    typeScreen = (int)ScreenType.PLAY_SCREEN1;
                                    ChargeCorrectValue_ForScreenType(typeScreen);
                                }
                                else
                                {
                                    typeScreen = (int)ScreenType.LIVE_SCREEN;
                                    ChargeCorrectValue_ForScreenType(typeScreen);
                                }
                            }
                            else if (typeScreen == (int)ScreenType.PLAY_SCREEN1)
                            {
                                if (WorkSpace.state_view2 == WorkSpace.State.PLAY)
                                {
                                    typeScreen = (int)ScreenType.PLAY_SCREEN2;
                                    ChargeCorrectValue_ForScreenType(typeScreen);
                                }
                                else
                                {
                                    typeScreen = (int)ScreenType.LIVE_SCREEN;
                                    ChargeCorrectValue_ForScreenType(typeScreen);
                                }
                            }
                            else if (typeScreen == (int)ScreenType.LIVE_SCREEN)
                            {
                                if (WorkSpace.state_view1 == WorkSpace.State.PLAY)
                                {
                                    typeScreen = (int)ScreenType.PLAY_SCREEN1;
                                    ChargeCorrectValue_ForScreenType(typeScreen);
                                }
                                else if (WorkSpace.state_view2 == WorkSpace.State.PLAY)
                                {
                                    typeScreen = (int)ScreenType.PLAY_SCREEN2;
                                    ChargeCorrectValue_ForScreenType(typeScreen);
                                }
                            }

                            // The saved fields are put back so the main source below sees its own
                            // body, floor plane, selection and marker.
                            activeBody = activeBody_Current;
                            floorClipPlane = floorClipPlane_Current;

                            selected_bone = selected_bone_current;
                            myMarker = myMarker_Current;

                            // The fusion shift is undone before the pop. The pop then restores the
                            // modelview pushed at 434, so the main source is drawn with the
                            // unshifted camera.
                            GL.Translate(-fusion_TranslateVector.X, 0.0f, 0.0f);
                            GL.Translate(0.0f, -fusion_TranslateVector.Y, 0.0f);
                            GL.Translate(0.0f, 0.0f, -fusion_TranslateVector.Z);

                            GL.PopMatrix();//深度归1


                            if (fusion == true)
                            {
                                GL.GetInteger(GetPName.ModelviewStackDepth, out fusion_GL_MODELVIEW_STACK_DEPTH);
                            }

                            depth = fusion_GL_MODELVIEW_STACK_DEPTH;
                        }
                    }
                    else
                    {
                        // Without fusion the offset is zeroed, so no shift from an earlier fusion
                        // paint remains in the field.
                        fusion_TranslateVector = new Vector3(0, 0, 0);
                    }

                    // The active source's own cloud is drawn with the unshifted modelview. The
                    // branch is chosen by typeScreen, which the fusion block has already put back.
                    try
                    {
                        if (pointCloud != null)
                        {
                            if (typeScreen == (int)ScreenType.PLAY_SCREEN1)
                            {
                                // A play-1 file whose comment starts with the [SNAPSHOT-3DFIGURE]
                                // tag also has a back-side cloud. IndexOf returns 0 only for a
                                // match at the very start. The back cloud is drawn inside its own
                                // pushed matrix before the front cloud.
                                if (WorkSpace.playFileComment1.IndexOf("[SNAPSHOT-3DFIGURE]", 0) == 0)
                                {
                                    GL.PushMatrix();
                                    try
                                    {
                                        // The back cloud's spine base is tilt-corrected and scaled
                                        // by 10 like the hip. The view then turns 180° about Y
                                        // around the hip and shifts along the unit direction v
                                        // from hip to spine base by the sphere-0 distance, less
                                        // 0.8 on Z. Example: hip (0,8,20), spine base (0,8,25),
                                        // distance 5 gives v (0,0,1) and a shift of -4.2 on Z.
                                        Vector3 spinCenterPoit = new Vector3(PointCloud_BackFigure.spinBase_Back_Play1.X, PointCloud_BackFigure.spinBase_Back_Play1.Y, PointCloud_BackFigure.spinBase_Back_Play1.Z);
                                        if (MainWindow.Special_CameraAngle_Correct == true)
                                        {
                                            spinCenterPoit = _3D_geometric.AngleCorrect_Floor(spinCenterPoit, MainWindow.Special_FloorPlane);
                                        }
                                        else if (MainWindow.CameraAngle_Correct == true)
                                        {
                                            spinCenterPoit = _3D_geometric.AngleCorrect_Floor(spinCenterPoit, floorClipPlane);
                                        }

                                        spinCenterPoit = new Vector3(spinCenterPoit.X * 10, spinCenterPoit.Y * 10, spinCenterPoit.Z * 10);

                                        Vector3 v = new Vector3(spinCenterPoit.X - activeBody_Hip_Position.X, spinCenterPoit.Y - activeBody_Hip_Position.Y, spinCenterPoit.Z - activeBody_Hip_Position.Z);
                                        v.Normalize();
                                        var distant = (float)sphereList.CheckDistant_SphereToPoint(0, spinCenterPoit.X, spinCenterPoit.Y, spinCenterPoit.Z);
                                        var spinCenterPoit_Translate = new Vector3(v.X * distant, v.Y * distant, v.Z * distant);

                                        GL.Translate(0, 0, ((float)activeBody_Hip_Position.Z));
                                        GL.Translate(((float)activeBody_Hip_Position.X), 0.0f, 0.0f);
                                        GL.Translate(0.0f, ((float)activeBody_Hip_Position.Y), 0.0f);
                                        GL.Rotate(180, 0, 1, 0);
                                        GL.Translate(0, 0, -((float)activeBody_Hip_Position.Z));
                                        GL.Translate(-((float)activeBody_Hip_Position.X), 0.0f, 0.0f);
                                        GL.Translate(0.0f, -((float)activeBody_Hip_Position.Y), 0.0f);
                                        GL.Translate(-spinCenterPoit_Translate.X, 0.0f, 0.0f);
                                        GL.Translate(0.0f, -spinCenterPoit_Translate.Y, 0.0f);
                                        GL.Translate(0, 0, -(spinCenterPoit_Translate.Z - 0.8));

                                        // The matrices are read after the turn and shift, so both
                                        // the back cloud's shader and its export use the turned
                                        // view.
                                        GL.GetFloat(GetPName.ProjectionMatrix, out Matrix4 Projection_Back);
                                        if (MainWindow.pointCloud_gpu)
                                        {
                                            GL.GetFloat(GetPName.ModelviewMatrix, out Matrix4 fusion_ModelView_Back);
                                            shaderHelper.SettMatrix(fusion_ModelView_Back, Projection_Back);


                                            PointCloud_BackFigure.pointCloud_Back_Play1.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Photo, Projection_Back, shaderHelper, true);
                                        }
                                        else
                                        {
                                            PointCloud_BackFigure.pointCloud_Back_Play1.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Photo, Projection_Back);

                                        }

                                        // The back cloud is exported with a .Back suffix in the
                                        // same frame as the front export. The request flag is
                                        // cleared only at 1290, after the front export.
                                        if (WorkSpace_View_Menu.PLYExport_Play1 == true)
                                        {
                                            PointCloud_BackFigure.pointCloud_Back_Play1.PLY_Export(WorkSpace_View_Menu.PLY_savePath + ".Back", floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Photo, Projection_Back);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                                    }
                                    // The pop discards the 180° turn and shift, even if drawing
                                    // the back cloud threw, so the front cloud uses the normal
                                    // view.
                                    GL.PopMatrix();
                                }

                                // The front cloud uses the matrices in effect outside the
                                // back-figure push.
                                GL.GetFloat(GetPName.ProjectionMatrix, out Matrix4 Projection_play1);
                                if (MainWindow.pointCloud_gpu)
                                {
                                    GL.GetFloat(GetPName.ModelviewMatrix, out Matrix4 fusion_ModelView_play1);
                                    shaderHelper.SettMatrix(fusion_ModelView_play1, Projection_play1);


                                    if (WorkSpace.typeOfRecordedFile_play1 == WorkSpace.TypeOfRecordedFile.PHOTO)
                                    {
                                        pointCloud.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Photo, Projection_play1, shaderHelper, false);
                                    }
                                    else
                                    {
                                        // For recorded video, multi-paint mode draws the
                                        // accumulated clouds in place of the current one. While
                                        // loading, the current cloud is first stored under
                                        // numFrame and then drawn normally. The CPU branch below
                                        // does the same without the shader.
                                        if (DrawMultyPaintBody_Flag == true)
                                        {
                                            PointCloud.MultyPaintBody_PointCloud_Draw(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Video, Projection_play1, (PointCloud.Type_DrawMultyPaintBody_PlaneView)Type_MultyPaint_PlaneView, shaderHelper, false);
                                        }
                                        else
                                        {
                                            if (LoadingMultyPaintBody_Flag == true)
                                            {
                                                PointCloud.MultyPaintBody_PointCloud_Add(numFrame, pointCloud);
                                            }

                                            pointCloud.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Video, Projection_play1, shaderHelper, false);
                                        }
                                    }
                                }
                                else
                                {
                                    if (WorkSpace.typeOfRecordedFile_play1 == WorkSpace.TypeOfRecordedFile.PHOTO)
                                    {
                                        pointCloud.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Photo, Projection_play1);
                                    }
                                    else
                                    {
                                        if (DrawMultyPaintBody_Flag == true)
                                        {
                                            PointCloud.MultyPaintBody_PointCloud_Draw(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Video, Projection_play1, (PointCloud.Type_DrawMultyPaintBody_PlaneView)Type_MultyPaint_PlaneView);
                                        }
                                        else
                                        {
                                            if (LoadingMultyPaintBody_Flag == true)
                                            {
                                                PointCloud.MultyPaintBody_PointCloud_Add(numFrame, pointCloud);
                                            }

                                            pointCloud.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Video, Projection_play1);
                                        }
                                    }
                                }

                                // An export request is served once. Snapshot files write a .Front
                                // cloud plus the combined 3D-figure file; other files write the
                                // cloud under the plain path with photo or video colours. The flag
                                // is then cleared so the next paint does not export again.
                                if (WorkSpace_View_Menu.PLYExport_Play1 == true)
                                {
                                    if (WorkSpace.playFileComment1.IndexOf("[SNAPSHOT-3DFIGURE]", 0) == 0)
                                    {
                                        pointCloud.PLY_Export(WorkSpace_View_Menu.PLY_savePath + ".Front", floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Photo, Projection_play1);
                                        PointCloud.PLY_Export_3DFIGURE(WorkSpace_View_Menu.PLY_savePath);
                                    }
                                    else
                                    {
                                        if (WorkSpace.typeOfRecordedFile_play1 == WorkSpace.TypeOfRecordedFile.PHOTO)
                                        {
                                            pointCloud.PLY_Export(WorkSpace_View_Menu.PLY_savePath, floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Photo, Projection_play1);
                                        }
                                        else
                                        {
                                            pointCloud.PLY_Export(WorkSpace_View_Menu.PLY_savePath, floorClipPlane, MainWindow.hsvColor_3DDepth_Play1_Video, Projection_play1);
                                        }
                                    }

                                    WorkSpace_View_Menu.PLYExport_Play1 = false;
                                }
                            }
                            else if (typeScreen == (int)ScreenType.PLAY_SCREEN2)
                            {
                                // Play 2 repeats the play-1 steps, except that the shader matrices
                                // are set before the PHOTO/VIDEO choice and there is no
                                // multi-paint handling.
                                if (WorkSpace.playFileComment2.IndexOf("[SNAPSHOT-3DFIGURE]", 0) == 0)
                                {
                                    GL.PushMatrix();
                                    try
                                    {
                                        Vector3 spinCenterPoit = new Vector3(PointCloud_BackFigure.spinBase_Back_Play2.X, PointCloud_BackFigure.spinBase_Back_Play2.Y, PointCloud_BackFigure.spinBase_Back_Play2.Z);
                                        if (MainWindow.Special_CameraAngle_Correct == true)
                                        {
                                            spinCenterPoit = _3D_geometric.AngleCorrect_Floor(spinCenterPoit, MainWindow.Special_FloorPlane);
                                        }
                                        else if (MainWindow.CameraAngle_Correct == true)
                                        {
                                            spinCenterPoit = _3D_geometric.AngleCorrect_Floor(spinCenterPoit, floorClipPlane);
                                        }

                                        spinCenterPoit = new Vector3(spinCenterPoit.X * 10, spinCenterPoit.Y * 10, spinCenterPoit.Z * 10);

                                        Vector3 v = new Vector3(spinCenterPoit.X - activeBody_Hip_Position.X, spinCenterPoit.Y - activeBody_Hip_Position.Y, spinCenterPoit.Z - activeBody_Hip_Position.Z);
                                        v.Normalize();
                                        var distant = (float)sphereList.CheckDistant_SphereToPoint(0, spinCenterPoit.X, spinCenterPoit.Y, spinCenterPoit.Z);
                                        var spinCenterPoit_Translate = new Vector3(v.X * distant, v.Y * distant, v.Z * distant);

                                        GL.Translate(0, 0, ((float)activeBody_Hip_Position.Z));
                                        GL.Translate(((float)activeBody_Hip_Position.X), 0.0f, 0.0f);
                                        GL.Translate(0.0f, ((float)activeBody_Hip_Position.Y), 0.0f);
                                        GL.Rotate(180, 0, 1, 0);
                                        GL.Translate(0, 0, -((float)activeBody_Hip_Position.Z));
                                        GL.Translate(-((float)activeBody_Hip_Position.X), 0.0f, 0.0f);
                                        GL.Translate(0.0f, -((float)activeBody_Hip_Position.Y), 0.0f);
                                        GL.Translate(-spinCenterPoit_Translate.X, 0.0f, 0.0f);
                                        GL.Translate(0.0f, -spinCenterPoit_Translate.Y, 0.0f);
                                        GL.Translate(0, 0, -(spinCenterPoit_Translate.Z - 0.8));

                                        GL.GetFloat(GetPName.ProjectionMatrix, out Matrix4 Projection_Back);
                                        if (MainWindow.pointCloud_gpu)
                                        {
                                            GL.GetFloat(GetPName.ModelviewMatrix, out Matrix4 fusion_ModelView_Back);
                                            shaderHelper.SettMatrix(fusion_ModelView_Back, Projection_Back);


                                            PointCloud_BackFigure.pointCloud_Back_Play2.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Photo, Projection_Back, shaderHelper, true);
                                        }
                                        else
                                        {
                                            PointCloud_BackFigure.pointCloud_Back_Play2.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Photo, Projection_Back);

                                        }

                                        if (WorkSpace_View_Menu.PLYExport_Play2 == true)
                                        {
                                            PointCloud_BackFigure.pointCloud_Back_Play2.PLY_Export(WorkSpace_View_Menu.PLY_savePath + ".Back", floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Photo, Projection_Back);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                                    }
                                    GL.PopMatrix();
                                }




                                GL.GetFloat(GetPName.ProjectionMatrix, out Matrix4 Projection_play2);
                                if (MainWindow.pointCloud_gpu)
                                {
                                    GL.GetFloat(GetPName.ModelviewMatrix, out Matrix4 fusion_ModelView_play2);
                                    shaderHelper.SettMatrix(fusion_ModelView_play2, Projection_play2);
                                }

                                if (WorkSpace.typeOfRecordedFile_play2 == WorkSpace.TypeOfRecordedFile.PHOTO)
                                {
                                    if (MainWindow.pointCloud_gpu)
                                    {
                                        pointCloud.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Photo, Projection_play2, shaderHelper, false);
                                    }
                                    else
                                    {
                                        pointCloud.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Photo, Projection_play2);
                                    }
                                }
                                else
                                {
                                    if (MainWindow.pointCloud_gpu)
                                    {
                                        pointCloud.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Video, Projection_play2, shaderHelper, false);
                                    }
                                    else
                                    {
                                        pointCloud.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Video, Projection_play2);
                                    }
                                }

                                if (WorkSpace_View_Menu.PLYExport_Play2 == true)
                                {
                                    if (WorkSpace.playFileComment2.IndexOf("[SNAPSHOT-3DFIGURE]", 0) == 0)
                                    {
                                        pointCloud.PLY_Export(WorkSpace_View_Menu.PLY_savePath + ".Front", floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Photo, Projection_play2);
                                        PointCloud.PLY_Export_3DFIGURE(WorkSpace_View_Menu.PLY_savePath);
                                    }
                                    else
                                    {
                                        if (WorkSpace.typeOfRecordedFile_play2 == WorkSpace.TypeOfRecordedFile.PHOTO)
                                        {
                                            pointCloud.PLY_Export(WorkSpace_View_Menu.PLY_savePath, floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Photo, Projection_play2);
                                        }
                                        else
                                        {
                                            pointCloud.PLY_Export(WorkSpace_View_Menu.PLY_savePath, floorClipPlane, MainWindow.hsvColor_3DDepth_Play2_Video, Projection_play2);
                                        }
                                    }

                                    WorkSpace_View_Menu.PLYExport_Play2 = false;
                                }

                            }
                            else
                            {
                                // The live source is drawn with live colours and exported once per
                                // request, with the flag cleared after writing.
                                GL.GetFloat(GetPName.ProjectionMatrix, out Matrix4 Projection);
                                if (MainWindow.pointCloud_gpu)
                                {
                                    GL.GetFloat(GetPName.ModelviewMatrix, out Matrix4 fusion_ModelView);
                                    shaderHelper.SettMatrix(fusion_ModelView, Projection);

                                    pointCloud.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Live, Projection, shaderHelper, false);
                                }
                                else
                                {
                                    pointCloud.Paint(floorClipPlane, MainWindow.hsvColor_3DDepth_Live, Projection);
                                }


                                if (WorkSpace_View_Menu.PLYExport_Live == true)
                                {
                                    pointCloud.PLY_Export(WorkSpace_View_Menu.PLY_savePath, floorClipPlane, MainWindow.hsvColor_3DDepth_Live, Projection);

                                    WorkSpace_View_Menu.PLYExport_Live = false;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the main cloud is logged and the frame continues with
                        // joints and markers.
                        LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    }

                    // ゴースト関節点描画処理

                    if (numBody3D != 0 && activeBody >= 0 && bone != SpheresList.Bone.JOINT_DESENABLE)
                    {
                        try
                        {
                            // In multi-paint mode every stored frame's joints are drawn with the
                            // plane-view type, and a failure for one frame is ignored so the
                            // others still draw.
                            if (DrawMultyPaintBody_Flag == true)
                            {
                                foreach (IReadOnlyDictionary<JointType, Joint> j in MultyPaintBody_List.Values)
                                {
                                    try
                                    {
                                        BodyDraw_UseOnlyJoints(j, Type_MultyPaint_PlaneView);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            else
                            {
                                // While loading, o is stored under numFrame, or replaces the entry
                                // already there, so revisiting a frame keeps its latest joints
                                // before the normal draw.
                                if (LoadingMultyPaintBody_Flag == true)
                                {
                                    try
                                    {
                                        if (MultyPaintBody_List.ContainsKey(numFrame) == false)
                                        {
                                            MultyPaintBody_List.Add(numFrame, o);
                                        }
                                        else
                                        {
                                            MultyPaintBody_List[numFrame] = o;
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }

                                bodyDraw(o);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                        }


                        // In 3D-figure mode the back figure's joints are drawn inside their own
                        // push and pop, and failures are logged without ending the frame.
                        if (WorkSpace_RecordControl._3DFugure_Modo == true)
                        {
                            GL.PushMatrix();
                            try
                            {
                                PointCloud_BackFigure.Paint3D_BodyBackJoints(floorClipPlane);
                            }
                            catch (Exception ex)
                            {
                                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                            }
                            GL.PopMatrix();
                        }

                        // Compare overlays use the shared (universal) sphere lists or this
                        // control's private lists, depending on universalCamera.
                        if (bodyJoint_sphereList != null)
                        {
                            bodyJoint_sphereList.textDisplay_ClipBoardManage = textDisplay_ClipBoardManage;

                            if (infoPaintCompare == true)
                            {
                                DrawSelectedJoints();

                                if (universalCamera == true)
                                {
                                    // If the shared list is needed but missing, the frame ends
                                    // here after releasing the context, so nothing from this paint
                                    // is swapped to screen.
                                    if (universal_flagAngle == true && bodyJoint_sphereList_univarsal == null)
                                    {
                                        if (glc.Context.IsCurrent)
                                        {
                                            try
                                            {
                                                glc.Context.MakeCurrent(null);
                                            }
                                            catch (Exception ex)
                                            {
                                                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                                            }
                                        }
                                        return;
                                    }

                                    if (universal_flagSelectCompare == true)
                                    {
                                        if (bodyJoint_sphereList_univarsal == null)
                                        {
                                            if (glc.Context.IsCurrent)
                                            {
                                                try
                                                {
                                                    glc.Context.MakeCurrent(null);
                                                }
                                                catch (Exception ex)
                                                {
                                                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                                                }
                                            }
                                            return;
                                        }

                                        bodyJoint_sphereList_univarsal.DrawCompareJoints(universal_positionSelectSphere1, universal_index_SelectSphere1, universal_positionSelectSphere2, universal_index_SelectSphere2, angleX, angleY, resolution_w, resolution_h, kagami);
                                    }

                                    if (universal_flagSelectComparePoint == true)
                                    {
                                        if (bodyJoint_sphereList_univarsal == null)
                                            return;

                                        bodyJoint_sphereList_univarsal.DrawComparePoint(universal_positionSelectSphere1, universal_index_SelectSphere1, angleX, angleY, resolution_w, resolution_h, kagami);
                                    }

                                    foreach (var iteminfo in list_CompareBoneInfo)
                                    {
                                        bodyJoint_sphereList_univarsal.DrawCompareJoints(iteminfo.PositionSelectSphere1, iteminfo.Index_SelectSphere1, iteminfo.PositionSelectSphere2, iteminfo.Index_SelectSphere2, angleX, angleY, resolution_w, resolution_h, kagami);
                                    }
                                }
                                else
                                {
                                    if (flagSelectCompare == true)
                                    {
                                        bodyJoint_sphereList_privada.DrawCompareJoints(positionSelectSphere1, index_SelectSphere1, positionSelectSphere2, index_SelectSphere2, angleX, angleY, resolution_w, resolution_h, kagami);
                                    }

                                    if (flagSelectComparePoint == true)
                                    {
                                        bodyJoint_sphereList_privada.DrawComparePoint(positionSelectSphere1, index_SelectSphere1, angleX, angleY, resolution_w, resolution_h, kagami);
                                    }

                                    foreach (var iteminfo in list_CompareBoneInfo)
                                    {
                                        bodyJoint_sphereList_privada.DrawCompareJoints(iteminfo.PositionSelectSphere1, iteminfo.Index_SelectSphere1, iteminfo.PositionSelectSphere2, iteminfo.Index_SelectSphere2, angleX, angleY, resolution_w, resolution_h, kagami);
                                    }
                                }
                            }

                            // The measure overlay draws only in JOINT mode, from the shared or
                            // private joint list matching the camera mode.
                            if (measureControl != null && measureControl.MeasureType == DRABEVEL.Measure.MeasureControlType.JOINT)
                            {
                                if (universalCamera == true)
                                {
                                    measureControl.Paint(bodyJoint_sphereList_univarsal, angleX, angleY, resolution_w, resolution_h, kagami);
                                }
                                else
                                {
                                    measureControl.Paint(bodyJoint_sphereList_privada, angleX, angleY, resolution_w, resolution_h, kagami);
                                }
                            }

                            // These are the same distance and angle labels as in the fusion block,
                            // now drawn for the main source at the unshifted view.
                            if (bodyJoint_sphereList.State == SpheresList.tipoState.select2)
                            {
                                double dis = GetDistant();
                                Vector3 labelPosition = sphereList.GetPositionSelectSphere1();
                                GL.PushMatrix();
                                GL.Translate(labelPosition.X, labelPosition.Y, labelPosition.Z);
                                float cameraR = 360 - angleX % 360;
                                GL.Rotate(cameraR, 0, 1, 0);
                                float up_down = 360 - angleY % 360;
                                GL.Rotate(up_down, 1, 0, 0);
                                GL.Disable(EnableCap.DepthTest);
                                string str = String.Format("{0:D}", (int)dis) + "mm";
                                _2DTextDisplay text = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(250, 30), System.Drawing.Color.White, 24);

                                text.AddLine(str, new System.Drawing.PointF(0f, 0f));
                                if (kagami == true)
                                {
                                    text.Draw3D(0.2, -0.2, 0, kagami, 2.95, 0.6);
                                }
                                else
                                {
                                    text.Draw3D(-0.2, -0.2, 0, kagami, 2.95, 0.6);
                                }
                                bodyJoint_sphereList.AddSelectedSphearInfoToClipBoard(str);
                                text.Dispose();
                                GL.Enable(EnableCap.DepthTest);
                                GL.PopMatrix();
                            }

                            if (bodyJoint_sphereList.State == SpheresList.tipoState.select3)
                            {
                                float ang;
                                Vector3 labelPosition;

                                ang = bodyJoint_sphereList.CheckAngle_SelectedSpheres();
                                labelPosition = _3D_geometric.Arc_line(bodyJoint_sphereList.GetPositionSelectSphere1(), bodyJoint_sphereList.GetPositionSelectSphere2(), bodyJoint_sphereList.GetPositionSelectSphere3(), ang, 1, 30);

                                GL.PushMatrix();
                                GL.Translate(labelPosition.X, labelPosition.Y, labelPosition.Z);
                                float cameraR = 360 - angleX % 360;
                                GL.Rotate(cameraR, 0, 1, 0);
                                float up_down = 360 - angleY % 360;
                                GL.Rotate(up_down, 1, 0, 0);
                                string str = string.Format("{0:N0}", ang) + "°";
                                _2DTextDisplay text = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(85, 30), System.Drawing.Color.White, 24);
                                text.AddLine(str, new System.Drawing.PointF(0f, 0f));
                                if (kagami == true)
                                {
                                    text.Draw3D(0.2, -0.2, 0, kagami, 1, 0.6);
                                }
                                else
                                {
                                    text.Draw3D(-0.2, -0.2, 0, kagami, 1, 0.6);
                                }
                                bodyJoint_sphereList.AddSelectedSphearInfoToClipBoard(str);
                                text.Dispose();
                                GL.PopMatrix();
                            }
                        }

                        // The trail object is chosen on every paint from the shared or private
                        // instance, following universalCamera.
                        if (universalCamera == true)
                        {
                            myTraking = myTraking_universal;
                        }
                        else
                        {
                            myTraking = myTraking_private;
                        }

                        // With no sphere list the point lists stay empty and an empty speed list
                        // is passed, so Add still runs. The colour follows typeScreen. Then the
                        // main trail, the fusion trail p (with box q and the fusion shift) and the
                        // shared tracking box are painted, in that order.
                        if (traking == true)
                        {
                            List<Vector3> castPosition_list = new List<Vector3>();
                            List<int> castJoints_list = new List<int>();
                            List<bool> castVisible_list = new List<bool>();

                            List<int> tracking_area_center = new List<int>();
                            List<int> tracking_speedOfActive_list = new List<int>();

                            if (sphereList != null)
                            {
                                sphereList.GetTrakingPoints(castPosition_list, castJoints_list, castVisible_list);
                                sphereList.GetTrakingAreaCenter(tracking_area_center);
                                tracking_speedOfActive_list = sphereList.GetTrakingSpeedActive();
                            }
                            else
                            {
                                tracking_speedOfActive_list = new List<int>();
                            }

                            myTraking.Add(castPosition_list, castJoints_list, castVisible_list, tracking_area_center, tracking_speedOfActive_list);

                            if (typeScreen == (int)ScreenType.PLAY_SCREEN1)
                            {
                                myTraking.Set_Color(MainWindow.joinColor_Play1);
                            }
                            else if (typeScreen == (int)ScreenType.PLAY_SCREEN2)
                            {
                                myTraking.Set_Color(MainWindow.joinColor_Play2);
                            }
                            else
                            {
                                myTraking.Set_Color(MainWindow.joinColor_Live);
                            }

                            var traking_box = sphereList != null ? sphereList.GetTrakingBox() : null;


                            myTraking.Paint(angleX, angleY, resolution_w, resolution_h, kagami, traking_box, textDisplay_ClipBoardManage);
                            if (p != null)
                            {
                                p.Paint(angleX, angleY, resolution_w, resolution_h, kagami, q, null, fusion_TranslateVector);
                            }
                            Traking.Paint_TrackingBox();
                        }


                        /* 関節情報座表示処理　*/
                        if (sphereList != null)
                        {
                            List<Vector3> list_sphereCenter = sphereList.Get_ListCoordinete();
                            // Delta angles are rendered from the stored covariance matrix and this
                            // frame's joints o before the coordinate labels.
                            this.RenderDeltaAngles(this.covarianceMatrix, o);
                            List<Vector3> list_sphereKinectCenter = sphereList.Get_ListKinectCoordinete(false);// 映像上座標
                            List<int> list_sphereIndex = sphereList.Get_ListIndexCoordinete();
                            int index = 0;
                            while (index < list_sphereCenter.Count)
                            {
                                GL.PushMatrix();
                                GL.Translate(list_sphereCenter[index].X, list_sphereCenter[index].Y, list_sphereCenter[index].Z);
                                float cameraR = 360 - angleX % 360;
                                GL.Rotate(cameraR, 0, 1, 0);
                                float up_down = 360 - angleY % 360;
                                GL.Rotate(up_down, 1, 0, 0);
                                GL.Disable(EnableCap.DepthTest);
                                string str = "X:" + string.Format("{0:N3}", list_sphereKinectCenter[index].X) + " Y:" + string.Format("{0:N3}", list_sphereKinectCenter[index].Y) + " Z:" + string.Format("{0:N3}", list_sphereKinectCenter[index].Z);
                                _2DTextDisplay text = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(400, 30), System.Drawing.Color.White, 24);
                                text.AddLine(str, new System.Drawing.PointF(0f, 0f));
                                if (kagami == true)
                                {
                                    text.Draw3D(0.5, -0.5, 0, kagami, 4.7, 0.6);
                                }
                                else
                                {
                                    text.Draw3D(-0.5, -0.5, 0, kagami, 4.7, 0.6);
                                }

                                if (textDisplay_ClipBoardManage != null)
                                {
                                    textDisplay_ClipBoardManage.Add(System.Windows.Application.Current.TryFindResource("Clipboard_JointCoordinates").ToString() + KinectDrive.GetJointNameFromIndex(list_sphereIndex[index]) + System.Environment.NewLine + "   X: " + list_sphereKinectCenter[index].X + System.Environment.NewLine + "   Y: " + list_sphereKinectCenter[index].Y + System.Environment.NewLine + "   Z: " + list_sphereKinectCenter[index].Z + System.Environment.NewLine);
                                }
                                text.Dispose();
                                GL.Enable(EnableCap.DepthTest);
                                GL.PopMatrix();
                                index++;
                            }
                        }

                        //　映像上座標修了
                    }

                    /* unmarked_sphereList 描画処理　*/
                    if (myMarker != null || this.makerRefress > 0)
                    {
                        if (marker == true)
                        {
                            {
                                if (myMarker != null)
                                {
                                    this.makerRefress = 15; //　マーカー非表示問題対応　描画保留期間
                                }
                                else
                                {
                                    this.makerRefress--;
                                }

                                // Marker drawing runs inside one push and pop, so any transform
                                // markerDraw leaves behind is discarded at 2006.
                                GL.PushMatrix();

                                markerDraw();
                                if (myMarker != null && myMarker.IsRodEndPoint)
                                    MarkerRodEndPoint_Draw(myMarker);

                                DrawSelectedComparePoints_Marker();

                                // The measure overlay draws only in MARKER mode, from the shared
                                // or private marker list matching the camera mode.
                                if (measureControl != null && measureControl.MeasureType == DRABEVEL.Measure.MeasureControlType.MARKER)
                                {
                                    if (universalCamera == true)
                                    {
                                        measureControl.Paint(marker_sphereList_univarsal, angleX, angleY, resolution_w, resolution_h, kagami);
                                    }
                                    else
                                    {
                                        measureControl.Paint(marker_sphereList_privada, angleX, angleY, resolution_w, resolution_h, kagami);
                                    }
                                }

                                // The marker trail object follows universalCamera, as the joint
                                // trail does at 1655.
                                if (universalCamera == true)
                                {
                                    myTrakingMarker = myTrakingMarker_universal;
                                }
                                else
                                {
                                    myTrakingMarker = myTrakingMarker_private;
                                }

                                if (infoPaintCompare == true)
                                {
                                    if (universalCamera == true)
                                    {
                                        if (universal_flagSelectCompare_marker == true)
                                        {
                                            // A missing shared marker list ends the frame after
                                            // releasing the context, so nothing from this paint is
                                            // swapped to screen.
                                            if (marker_sphereList_univarsal == null)
                                            {
                                                if (glc.Context.IsCurrent)
                                                {
                                                    try
                                                    {
                                                        glc.Context.MakeCurrent(null);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                                                    }
                                                }
                                                return;
                                            }

                                            marker_sphereList_univarsal.DrawCompareJointsMarker(universal_positionSelectSphere1_marker, universal_index_SelectSphere1_marker, universal_positionSelectSphere2_marker, universal_index_SelectSphere2_marker, angleX, angleY, resolution_w, resolution_h, kagami);
                                        }

                                        if (universal_flagSelectComparePoint_marker == true)
                                        {
                                            if (marker_sphereList_univarsal == null)
                                            {
                                                if (glc.Context.IsCurrent)
                                                {
                                                    try
                                                    {
                                                        glc.Context.MakeCurrent(null);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                                                    }
                                                }
                                                return;
                                            }
                                            marker_sphereList_univarsal.DrawComparePointMarker(universal_positionSelectSphere1_marker, universal_index_SelectSphere1_marker, angleX, angleY, resolution_w, resolution_h, kagami);
                                        }
                                    }
                                    else
                                    {
                                        if (flagSelectCompare_marker == true)
                                        {
                                            marker_sphereList_privada.DrawCompareJointsMarker(positionSelectSphere1_marker, index_SelectSphere1_marker, positionSelectSphere2_marker, index_SelectSphere2_marker, angleX, angleY, resolution_w, resolution_h, kagami);
                                        }

                                        if (flagSelectComparePoint_marker == true)
                                        {
                                            marker_sphereList_privada.DrawComparePointMarker(positionSelectSphere1_marker, index_SelectSphere1_marker, angleX, angleY, resolution_w, resolution_h, kagami);
                                        }
                                    }
                                }

                                //　マーカ座標トラキングデータ
                                if (traking == true)
                                {
                                    List<Vector3> castPosition_list = new List<Vector3>();
                                    List<int> castJoints_list = new List<int>();
                                    List<bool> castVisible_list = new List<bool>();

                                    List<int> tracking_area_center = new List<int>();
                                    List<int> tracking_speedOfActive_list = new List<int>();

                                    // With no marker list the trail receives empty lists and an
                                    // empty speed list, so Add and Paint still run.
                                    if (marker_sphereList != null)
                                    {
                                        marker_sphereList.GetTrakingPoints(castPosition_list, castJoints_list, castVisible_list);
                                        marker_sphereList.GetTrakingAreaCenter(tracking_area_center);
                                        tracking_speedOfActive_list = marker_sphereList.GetTrakingSpeedActive();
                                    }
                                    else
                                    {
                                        tracking_speedOfActive_list = new List<int>();
                                    }

                                    myTrakingMarker.Add(castPosition_list, castJoints_list, castVisible_list, tracking_area_center, tracking_speedOfActive_list);

                                    if (typeScreen == (int)ScreenType.PLAY_SCREEN1)
                                    {
                                        myTrakingMarker.Set_Color(MainWindow.marker_sphereColor_Play1);
                                    }
                                    else if (typeScreen == (int)ScreenType.PLAY_SCREEN2)
                                    {
                                        myTrakingMarker.Set_Color(MainWindow.marker_sphereColor_Play2);
                                    }
                                    else
                                    {
                                        myTrakingMarker.Set_Color(MainWindow.marker_sphereColor_Live);
                                    }

                                    myTrakingMarker.Paint(angleX, angleY, resolution_w, resolution_h, kagami);
                                }
                                if (marker_sphereList != null)
                                {
                                    try
                                    {
                                        // Distance, angle and plane-angle drawing share one try,
                                        // so a failure in any of them is logged and the coordinate
                                        // labels below still draw.
                                        marker_sphereList.textDisplay_ClipBoardManage = textDisplay_ClipBoardManage;
                                        if (marker_sphereList.State == SpheresList.tipoState.select2)
                                        {
                                            double dis = GetDistant();
                                            Vector3 labelPosition = marker_sphereList.GetPositionSelectSphere1();
                                            GL.PushMatrix();
                                            GL.Translate(labelPosition.X, labelPosition.Y, labelPosition.Z);
                                            float cameraR = 360 - angleX % 360;
                                            GL.Rotate(cameraR, 0, 1, 0);
                                            float up_down = 360 - angleY % 360;
                                            GL.Rotate(up_down, 1, 0, 0);
                                            GL.Disable(EnableCap.DepthTest);
                                            string str = String.Format("{0:D}", (int)dis) + "mm";
                                            _2DTextDisplay text = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(250, 30), System.Drawing.Color.White, 24);

                                            text.AddLine(str, new System.Drawing.PointF(0f, 0f));
                                            if (kagami == true)
                                            {
                                                text.Draw3D(0.2, -0.2, 0, kagami, 2.95, 0.6);
                                            }
                                            else
                                            {
                                                text.Draw3D(-0.2, -0.2, 0, kagami, 2.95, 0.6);
                                            }
                                            marker_sphereList.AddSelectedSphearMarkerInfoToClipBoard(str);
                                            text.Dispose();
                                            GL.Enable(EnableCap.DepthTest);
                                            GL.PopMatrix();
                                        }

                                        if (marker_sphereList.State == SpheresList.tipoState.select3)
                                        {
                                            float ang;
                                            Vector3 labelPosition;

                                            ang = marker_sphereList.CheckAngle_SelectedSpheres_Marker();
                                            labelPosition = _3D_geometric.Arc_line(marker_sphereList.GetPositionSelectSphere1(), marker_sphereList.GetPositionSelectSphere2(), marker_sphereList.GetPositionSelectSphere3(), ang, 1, 30);

                                            GL.PushMatrix();
                                            GL.Translate(labelPosition.X, labelPosition.Y, labelPosition.Z);
                                            float cameraR = 360 - angleX % 360;
                                            GL.Rotate(cameraR, 0, 1, 0);
                                            float up_down = 360 - angleY % 360;
                                            GL.Rotate(up_down, 1, 0, 0);
                                            string str = string.Format("{0:N0}", ang) + "°";
                                            _2DTextDisplay text = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(85, 30), System.Drawing.Color.White, 24);
                                            text.AddLine(str, new System.Drawing.PointF(0f, 0f));
                                            if (kagami == true)
                                            {
                                                text.Draw3D(0.2, -0.2, 0, kagami, 1, 0.6);
                                            }
                                            else
                                            {
                                                text.Draw3D(-0.2, -0.2, 0, kagami, 1, 0.6);
                                            }
                                            marker_sphereList.AddSelectedSphearMarkerInfoToClipBoard(str);
                                            text.Dispose();
                                            GL.PopMatrix();
                                        }

                                        marker_sphereList.DrawBasicPlaneAngels(angleX, angleY, resolution_w, resolution_h, kagami);
                                    }
                                    catch (Exception ex)
                                    {
                                        LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                                    }

                                    /* 関節情報座表示処理　*/
                                    List<Vector3> list_sphereCenter = marker_sphereList.Get_ListCoordinete();
                                    // Marker labels show sensor coordinates to three decimals. The
                                    // clipboard text gets each marker's index and the unformatted
                                    // values.
                                    List<Vector3> list_sphereKinectCenter = marker_sphereList.Get_ListKinectCoordinete(false);// 映像上座標
                                    List<int> list_sphereIndex = marker_sphereList.Get_ListIndexCoordinete();
                                    int index = 0;
                                    while (index < list_sphereCenter.Count)
                                    {
                                        GL.PushMatrix();
                                        GL.Translate(list_sphereCenter[index].X, list_sphereCenter[index].Y, list_sphereCenter[index].Z);
                                        float cameraR = 360 - angleX % 360;
                                        GL.Rotate(cameraR, 0, 1, 0);
                                        float up_down = 360 - angleY % 360;
                                        GL.Rotate(up_down, 1, 0, 0);
                                        GL.Disable(EnableCap.DepthTest);
                                        string str = "X:" + string.Format("{0:N3}", list_sphereKinectCenter[index].X) + " Y:" + string.Format("{0:N3}", list_sphereKinectCenter[index].Y) + " Z:" + string.Format("{0:N3}", list_sphereKinectCenter[index].Z);
                                        _2DTextDisplay text = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(400, 30), System.Drawing.Color.White, 24);
                                        text.AddLine(str, new System.Drawing.PointF(0f, 0f));
                                        if (kagami == true)
                                        {
                                            text.Draw3D(0.5, -0.5, 0, kagami, 4.7, 0.6);
                                        }
                                        else
                                        {
                                            text.Draw3D(-0.5, -0.5, 0, kagami, 4.7, 0.6);
                                        }

                                        if (textDisplay_ClipBoardManage != null)
                                        {
                                            textDisplay_ClipBoardManage.Add(System.Windows.Application.Current.TryFindResource("Clipboard_MarkerCoordinates").ToString() + list_sphereIndex[index] + System.Environment.NewLine + "   X: " + list_sphereKinectCenter[index].X + System.Environment.NewLine + "   Y: " + list_sphereKinectCenter[index].Y + System.Environment.NewLine + "   Z: " + list_sphereKinectCenter[index].Z + System.Environment.NewLine);
                                        }
                                        text.Dispose();
                                        GL.Enable(EnableCap.DepthTest);
                                        GL.PopMatrix();
                                        index++;
                                    }

                                    if (MarkerDraw_IsEnable) marker_sphereList.DrawIndexPosition(angleX, angleY, kagami, resolution_w, resolution_h);
                                }

                                // The line width is reset to 1 before the pop, so later guide and
                                // HUD drawing does not inherit a width set by marker drawing.
                                GL.LineWidth(1.0f);
                                GL.PopMatrix();
                            }
                        }
                    }

                    // Free 2D points are drawn in 3D with the current floor plane and view angles.
                    if (_2D_Points != null)
                    {
                        _2D_Points.Paint_3D(floorClipPlane, angleX, angleY, kagami, resolution_h, resolution_w, textDisplay_ClipBoardManage);
                    }

                    // Guide grids in the three axis planes are centred on the hip when
                    // grid_Link_Body is set and a body is tracked, otherwise on
                    // currectReference_Point. The spacing value is cast to int before use.
                    if (guideLine == true)
                    {
                        if (MainWindow.grid_Link_Body == true && activeBody >= 0 && numBody3D != 0)
                        {
                            _3D_GuideLine.DrawXY(new Vector3(activeBody_Hip_Position.X, activeBody_Hip_Position.Y, activeBody_Hip_Position.Z), (int)MainWindow.width_interline_mm_grid3D, MainWindow.num_grid3D, MainWindow.width_line_grid3D, MainWindow.alpha_grid3D, MainWindow.color_XY_grid3D.R, MainWindow.color_XY_grid3D.G, MainWindow.color_XY_grid3D.B);
                            _3D_GuideLine.DrawYZ(new Vector3(activeBody_Hip_Position.X, activeBody_Hip_Position.Y, activeBody_Hip_Position.Z), (int)MainWindow.width_interline_mm_grid3D, MainWindow.num_grid3D, MainWindow.width_line_grid3D, MainWindow.alpha_grid3D, MainWindow.color_YZ_grid3D.R, MainWindow.color_YZ_grid3D.G, MainWindow.color_YZ_grid3D.B);
                            _3D_GuideLine.DrawXZ(new Vector3(activeBody_Hip_Position.X, activeBody_Hip_Position.Y, activeBody_Hip_Position.Z), (int)MainWindow.width_interline_mm_grid3D, MainWindow.num_grid3D, MainWindow.width_line_grid3D, MainWindow.alpha_grid3D, MainWindow.color_XZ_grid3D.R, MainWindow.color_XZ_grid3D.G, MainWindow.color_XZ_grid3D.B);
                        }
                        else
                        {
                            _3D_GuideLine.DrawXY(new Vector3(currectReference_Point.X, currectReference_Point.Y, currectReference_Point.Z), (int)MainWindow.width_interline_mm_grid3D, MainWindow.num_grid3D, MainWindow.width_line_grid3D, MainWindow.alpha_grid3D, MainWindow.color_XY_grid3D.R, MainWindow.color_XY_grid3D.G, MainWindow.color_XY_grid3D.B);
                            _3D_GuideLine.DrawYZ(new Vector3(currectReference_Point.X, currectReference_Point.Y, currectReference_Point.Z), (int)MainWindow.width_interline_mm_grid3D, MainWindow.num_grid3D, MainWindow.width_line_grid3D, MainWindow.alpha_grid3D, MainWindow.color_YZ_grid3D.R, MainWindow.color_YZ_grid3D.G, MainWindow.color_YZ_grid3D.B);
                            _3D_GuideLine.DrawXZ(new Vector3(currectReference_Point.X, currectReference_Point.Y, currectReference_Point.Z), (int)MainWindow.width_interline_mm_grid3D, MainWindow.num_grid3D, MainWindow.width_line_grid3D, MainWindow.alpha_grid3D, MainWindow.color_XZ_grid3D.R, MainWindow.color_XZ_grid3D.G, MainWindow.color_XZ_grid3D.B);
                        }
                    }


                    // The HUD is drawn after all scene content, using the guide-line settings from
                    // MainWindow.
                    Hud.Draw(false, MainWindow.num_guide_lines, MainWindow.width_guide_lines, MainWindow.alpha_guide_lines, MainWindow.color_line.R, MainWindow.color_line.G, MainWindow.color_line.B);

                    // Every label above only queued text, so the clipboard manager flushes once
                    // per frame, after the last Add.
                    if (textDisplay_ClipBoardManage != null) { textDisplay_ClipBoardManage.Flush(); }
                    // GL.Flush submits the queued commands before the buffers swap and the frame
                    // appears on screen.
                    GL.Flush();
                    ((GLControl)sender).SwapBuffers();//　レンダリング画面出力処理

                    // The screenshot is taken after the swap and the flag is cleared, so each
                    // request captures a single frame.
                    if (this.screenshot_flag == true)
                    {
                        TakeScreenshot();
                        screenshot_flag = false;
                    }

                    // The context is released at the end of every completed frame so other code
                    // holding the same lock can make it current.
                    if (glc.Context.IsCurrent)
                        glc.Context.MakeCurrent(null);
                }
            }

            catch (GraphicsContextException ex)
            {
                // A context failure is logged and the context released. The rest of the frame,
                // including the swap if not yet reached, is skipped.
                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                try
                {
                    if (glc.Context.IsCurrent)
                        glc.Context.MakeCurrent(null);
                }
                catch (Exception ex2)
                {
                    LogOut.WriteLine(ex2.Message + Environment.NewLine + ex2.StackTrace, LogOut.LogLevel.Debug);
                }
            }

            catch (InvalidOperationException ex)
            {
                // Invalid GL operations are handled like context failures: logged, and the context
                // released if it is current.
                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                try
                {
                    if (glc.Context.IsCurrent)
                        glc.Context.MakeCurrent(null);
                }

                catch (Exception ex2)
                {
                    LogOut.WriteLine(ex2.Message + Environment.NewLine + ex2.StackTrace, LogOut.LogLevel.Debug);
                }
            }

            catch (NullReferenceException ex)
            {
                // A null reference can leave pushes from this frame on the modelview stack. The
                // handler pops as many times as the stack depth it reads back, then releases the
                // context.
                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);

                GL.GetInteger(GetPName.ModelviewStackDepth, out depth);
                for (int i = 0; i < depth; i++)
                {
                    GL.PopMatrix();//深度归1
                }

                try
                {
                    if (glc.Context.IsCurrent)
                        glc.Context.MakeCurrent(null);
                }
                catch (Exception ex2)
                {
                    LogOut.WriteLine(ex2.Message + Environment.NewLine + ex2.StackTrace, LogOut.LogLevel.Debug);
                }
            }
            catch (Exception ex)
            {
                // Any other exception is logged and the context released, so the next paint can
                // make it current again.
                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                try
                {
                    if (glc.Context.IsCurrent)
                        glc.Context.MakeCurrent(null);
                }
                catch (Exception ex2)
                {
                    LogOut.WriteLine(ex2.Message + Environment.NewLine + ex2.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }
    }
}
