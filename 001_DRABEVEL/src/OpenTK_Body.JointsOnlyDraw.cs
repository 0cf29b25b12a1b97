/*
 * Draws one tracked body as a stick figure in OpenGL, with a sphere for each input joint and a
 * cylinder for each bone between two joints. BodyDraw_UseOnlyJoints first picks colors and a
 * per-screen override dictionary from typeScreen. It then copies every joint, optionally corrects
 * it against a floor plane, flattens it onto the plane named by its type argument and adds it to a
 * SpheresList. Every cylinder reads its two end points back from that SpheresList, so all spheres
 * must be added before the bones are drawn. Spheres and cylinders appear only while the shared
 * field bone equals 1, and the override dictionary is emptied whenever a call gets past the input
 * check.
 */
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using System.Windows;

namespace DRABEVEL
{
    partial class OpenTK_Body
    {

        /// <summary>
        /// Renders the figure for one joint map. The type argument decides which coordinate is set
        /// to zero. The shared fields typeScreen, bone and selected_bone, together with several
        /// MainWindow statics, steer color, visibility and highlighting. A null or empty map
        /// returns at once without drawing. Bones are drawn in a fixed order: trunk, shoulders,
        /// hips, right arm, left arm, right leg, left leg. A joint absent from the map stops the
        /// drawing at the first bone that needs it.
        /// </summary>
        void BodyDraw_UseOnlyJoints(IReadOnlyDictionary<JointType, Microsoft.Kinect.Joint> IRjoints, OpenTK_Body.Type_DrawMultyPaintBody_PlaneView type)
        {

            // Holds one sphere per joint for this call only; the bone code later finds its end
            // points here through jointSphere_Access, keyed by joint.
            SpheresList spheres = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

            // Chosen per screen below; maps a joint to an override color for the bone keyed by
            // that joint, and is cleared once drawing has been attempted.
            Dictionary<JointType, System.Drawing.Color> dic;

            // Green is replaced in every branch of the switch, so it never reaches a sphere.
            System.Drawing.Color boneColor = System.Drawing.Color.Green;

            // Screens 0, 1 and 2 each have their own sphere color and override dictionary; the
            // default branch treats any other value like 0, so dic is always set before it is
            // read.
            switch (typeScreen)
            {
                case 0:
                    // joinColor_* colors the spheres, while the cylinders take boneColor_* in the
                    // second switch, so the joints and bones of one screen can differ in color.
                    boneColor = MainWindow.joinColor_Live;
                    dic = dic_DrawBoneWithSpecialColor_Live;
                    break;
                case 1:
                    boneColor = MainWindow.joinColor_Play1;
                    dic = dic_DrawBoneWithSpecialColor_Play1;
                    break;
                case 2:
                    boneColor = MainWindow.joinColor_Play2;
                    dic = dic_DrawBoneWithSpecialColor_Play2;
                    break;

                default:
                    boneColor = MainWindow.joinColor_Live;
                    dic = dic_DrawBoneWithSpecialColor_Live;
                    break;
            }

            // This test comes after the color choice but before any drawing; returning here skips
            // the dic.Clear at the end, so overrides already in the dictionary stay for the next
            // call.
            if (IRjoints == null || IRjoints.Count == 0)
            {

                return;
            }

            // Scale applied only to the first coordinate triple given to each sphere; for example
            // a projected X of 0.3 becomes 3.
            float zora = 10;

            // joints_0 keeps the corrected and projected copy of each joint and is the only source
            // of tracking states for the bone tests; joints_buf receives the same joint with its
            // raw sensor Y.
            Dictionary<JointType, Microsoft.Kinect.Joint> joints_0;
            Dictionary<JointType, Microsoft.Kinect.Joint> joints_buf;

            // Both maps are new on each call; because the input is a keyed map, no key repeats and
            // Add cannot fail on a duplicate.
            joints_0 = new Dictionary<JointType, Joint>();
            joints_buf = new Dictionary<JointType, Joint>();

            // Walks the input by position; every read in one pass uses index i, so key, type,
            // state and position belong to the same entry.
            for (int i = 0; i < IRjoints.Count; i++)
            {

                // A new Joint is filled instead of changing the input; type and tracking state are
                // copied unchanged, and the position is computed below.
                Joint joint = new Joint();

                joint.JointType = IRjoints.ElementAt(i).Value.JointType;
                joint.TrackingState = IRjoints.ElementAt(i).Value.TrackingState;

                // Sensor coordinates are moved into an OpenTK vector so the floor correction can
                // work on them.
                OpenTK.Vector3 _joint =
          new OpenTK.Vector3(IRjoints.ElementAt(i).Value.Position.X,
                              IRjoints.ElementAt(i).Value.Position.Y,
                              IRjoints.ElementAt(i).Value.Position.Z);

                // The special floor plane wins over floorClipPlane when both flags are set; with
                // neither set, the sensor position is used uncorrected.
                if (MainWindow.Special_CameraAngle_Correct)
                {
                    // The corrected vector replaces _joint, so the projection below works on
                    // floor-corrected values.
                    _joint = _3D_geometric.AngleCorrect_Floor(_joint, MainWindow.Special_FloorPlane);
                }
                else if (MainWindow.CameraAngle_Correct)
                {
                    // Uses the unqualified floorClipPlane, reached only when the special
                    // correction is off.
                    _joint = _3D_geometric.AngleCorrect_Floor(_joint, floorClipPlane);
                }

                //座標を仮想スペースに投影状態を描くために、どの投影面に射影するかを決めます
                joint.Position.X =
                  (type == Type_DrawMultyPaintBody_PlaneView.X_PLANE) ? (0) : (joint.Position.X = _joint.X);
                // Exactly one component, the one matching type, becomes 0, and the other two take
                // the corrected values. Example: with Y_PLANE and a corrected point (0.2, 0.5,
                // 2.0), the joint becomes (0.2, 0, 2.0). If type matches none of the three planes,
                // all three corrected values are kept.
                joint.Position.Y =
                  (type == Type_DrawMultyPaintBody_PlaneView.Y_PLANE) ? (0) : (joint.Position.Y = _joint.Y);
                joint.Position.Z =
                  (type == Type_DrawMultyPaintBody_PlaneView.Z_PLANE) ? (0) : (joint.Position.Z = _joint.Z);


                //オリジナル座標保存

                joints_0.Add(IRjoints.ElementAt(i).Key, joint);

                // Joint is a struct, so the copy already stored in joints_0 keeps the projected Y.
                // Only this local joint gets the raw, uncorrected sensor Y, and that value flows
                // into joints_buf and the second triple passed to AddSphere.
                joint.Position.Y = IRjoints.ElementAt(i).Value.Position.Y;

                // joints_buf differs from joints_0 only in Y: there it is corrected and maybe
                // zeroed, here it is the raw sensor value.
                joints_buf.Add(IRjoints.ElementAt(i).Key, joint);


                // The first triple is the projected position times zora; the second is the local
                // joint, unscaled and with raw Y. Continuing the example with a raw Y of 0.45, the
                // sphere gets (2, 0, 20) and (0.2, 0.45, 2.0). The state passed is always
                // Tracking, whatever the joint's real state; the real state only matters to the
                // bone tests below.
                spheres.AddSphere(boneColor,
                  joints_0[IRjoints.ElementAt(i).Key].Position.X * zora,
                  joints_0[IRjoints.ElementAt(i).Key].Position.Y * zora,
                  joints_0[IRjoints.ElementAt(i).Key].Position.Z * zora,
                  joint.Position.X,
                  joint.Position.Y,
                  joint.Position.Z,
                  MainWindow.sphereBoneRadio, 10, IRjoints.ElementAt(i).Key, SpheresList.Sphere.JointTrackingState.Tracking);

            }

            if (spheres == null)
            {
                return;
            }

            // Spheres are drawn only when bone is 1; the same test sets flag for the cylinders, so
            // any other value leaves this body invisible.
            if (bone == 1)
            {
                if (spheres != null)
                {

                    // Spheres go on screen before any cylinder of this call.
                    spheres.Draw();


                }
            }

            // Reset to Blue before each bone is colored, so its White start value is never drawn.
            System.Drawing.Color cCol = System.Drawing.Color.White;


            // Normal bone color. The switch below has no default branch, unlike the sphere switch,
            // so for a typeScreen outside 0 to 2 the bones stay White while the spheres use screen
            // 0's color.
            System.Drawing.Color Blue = System.Drawing.Color.White;

            // Dark gray marks bones whose ends are not reliably tracked, and dark orange marks the
            // selected bone; each case below assigns these same two colors again.
            System.Drawing.Color BaseColor_Blue_DarkGray = System.Drawing.Color.DarkGray;
            System.Drawing.Color BaseColor_DarkOrange = System.Drawing.Color.DarkOrange;

            switch (typeScreen)
            {
                case 0:
                    // boneColor_* supplies the normal color of every bone on this screen.
                    Blue = MainWindow.boneColor_Live;
                    BaseColor_Blue_DarkGray = System.Drawing.Color.DarkGray;
                    BaseColor_DarkOrange = System.Drawing.Color.DarkOrange;

                    break;
                case 1:
                    Blue = MainWindow.boneColor_Play1;
                    BaseColor_Blue_DarkGray = System.Drawing.Color.DarkGray;
                    BaseColor_DarkOrange = System.Drawing.Color.DarkOrange; ;
                    break;
                case 2:
                    Blue = MainWindow.boneColor_Play2;
                    BaseColor_Blue_DarkGray = System.Drawing.Color.DarkGray;
                    BaseColor_DarkOrange = System.Drawing.Color.DarkOrange; ;
                    break;
            }

            // Radius of reliably tracked bones. The gray fallback uses disc instead, a fixed 0.05,
            // so an unreliable bone looks thinner whenever shaft is larger.
            double shaft = MainWindow.cylinderBoneRadio;

            double disc = 0.05;

            // Multiplier applied to the head-to-neck radius only; at 1 it leaves that bone as wide
            // as the others.
            double Magn = 1;

            //ベースカラー選択
            bool flag = true;

            //ボーンベース
            if (bone != 1)
                flag = false;

            // One transparency level is passed to every cylinder, colored or gray alike.
            byte level = MainWindow.cylinderBone_transparency_level;

            // Every joints_0 and jointSphere_Access lookup below sits inside this try. If the
            // input lacks a joint, the Dictionary indexer on joints_0 throws KeyNotFoundException.
            // Bones drawn before that point stay on screen, the rest of the figure is skipped, and
            // the catch logs the error.
            try
            {
                // False whenever bone is not 1; then no cylinder is drawn and the method goes
                // straight to dic.Clear.
                if (flag)
                {


                    // Head to neck. Every bone follows one pattern: start from Blue, then switch
                    // to dark orange when selected_bone equals the bone's end farther from
                    // SpineBase. Some bones otherwise take an override from dic. This bone and the
                    // next have no dic lookup.
                    cCol = Blue;
                    if (selected_bone == (int)JointType.Head)
                    {
                        cCol = BaseColor_DarkOrange;
                    }

                    // Unreliable-bone rule used by every bone: if either end is NotTracked, or
                    // both ends are only Inferred, the bone is drawn thin in dark gray and cCol is
                    // ignored, so even a selected bone loses its orange. One Inferred end next to
                    // one Tracked end still counts as reliable.
                    if (joints_0[JointType.Head].TrackingState == TrackingState.NotTracked ||
                      joints_0[JointType.Neck].TrackingState == TrackingState.NotTracked ||
                      (joints_0[JointType.Head].TrackingState == TrackingState.Inferred && joints_0[JointType.Neck].TrackingState == TrackingState.Inferred))
                    {

                        // End points are read from the spheres added in the loop, keyed by
                        // SpheresList.JointType rather than the Kinect JointType used for
                        // joints_0, so a bone sits where its spheres were placed.
                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.Head].x, spheres.jointSphere_Access[SpheresList.JointType.Head].y, spheres.jointSphere_Access[SpheresList.JointType.Head].z,
                                              spheres.jointSphere_Access[SpheresList.JointType.Neck].x, spheres.jointSphere_Access[SpheresList.JointType.Neck].y, spheres.jointSphere_Access[SpheresList.JointType.Neck].z,
                                               disc, 10, level);

                    }
                    else
                    {

                        // Only this bone scales its radius by Magn; the others pass shaft
                        // directly.
                        _3D_geometric.Cylinder(cCol,
                            spheres.jointSphere_Access[SpheresList.JointType.Head].x, spheres.jointSphere_Access[SpheresList.JointType.Head].y, spheres.jointSphere_Access[SpheresList.JointType.Head].z,
                                               spheres.jointSphere_Access[SpheresList.JointType.Neck].x, spheres.jointSphere_Access[SpheresList.JointType.Neck].y, spheres.jointSphere_Access[SpheresList.JointType.Neck].z,
                                           shaft * Magn, 10, level);

                    }

                    //首から肩

                    cCol = Blue;
                    // Neck to SpineShoulder, selected through Neck; only selection can change its
                    // color.
                    if (selected_bone == (int)JointType.Neck)
                    {
                        cCol = BaseColor_DarkOrange;
                    }

                    // Example: Neck Tracked and SpineShoulder Inferred passes as reliable and gets
                    // cCol with radius shaft. Both Inferred, or either NotTracked, gives the 0.05
                    // dark gray cylinder.
                    if (joints_0[JointType.SpineShoulder].TrackingState == TrackingState.NotTracked ||
                      joints_0[JointType.Neck].TrackingState == TrackingState.NotTracked ||
                      (joints_0[JointType.SpineShoulder].TrackingState == TrackingState.Inferred && joints_0[JointType.Neck].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].z,
                                              spheres.jointSphere_Access[SpheresList.JointType.Neck].x, spheres.jointSphere_Access[SpheresList.JointType.Neck].y, spheres.jointSphere_Access[SpheresList.JointType.Neck].z,
                                               disc, 10, level);

                    }
                    else
                    {

                        _3D_geometric.Cylinder(cCol,
                          spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].z,
                                           spheres.jointSphere_Access[SpheresList.JointType.Neck].x, spheres.jointSphere_Access[SpheresList.JointType.Neck].y, spheres.jointSphere_Access[SpheresList.JointType.Neck].z,
                                             shaft, 10, level);

                    }

                    //背中から首
                    cCol = Blue;
                    // SpineShoulder to SpineMid has three color sources in priority order:
                    // selection, then a dic entry for SpineShoulder, then a set compare_baseBone
                    // flag on the SpineShoulder sphere, which turns the bone light blue.
                    if (selected_bone == (int)JointType.SpineShoulder)
                    {
                        cCol = BaseColor_DarkOrange;
                    }
                    else if (dic.ContainsKey(JointType.SpineShoulder))
                    {
                        // dic is filled outside this method; selection is tested first, so a
                        // selected bone shows orange even when it has an override.
                        cCol = dic[JointType.SpineShoulder];

                    }
                    else if (spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].compare_baseBone)
                    {

                        cCol = System.Drawing.Color.LightBlue;
                        // The flag is reset as soon as it has colored this bone, so a later read
                        // of this sphere's flag sees false.
                        spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].compare_baseBone = false;

                    }

                    // The compare_baseBone flag has already been reset by this point, so it is
                    // used up even when this test sends the bone to the gray branch.
                    if (joints_0[JointType.SpineShoulder].TrackingState == TrackingState.NotTracked ||
                      joints_0[JointType.SpineMid].TrackingState == TrackingState.NotTracked ||
                      (joints_0[JointType.SpineShoulder].TrackingState == TrackingState.Inferred && joints_0[JointType.SpineMid].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].z,
                                            spheres.jointSphere_Access[SpheresList.JointType.SpineMid].x, spheres.jointSphere_Access[SpheresList.JointType.SpineMid].y, spheres.jointSphere_Access[SpheresList.JointType.SpineMid].z,
                                            disc, 10, level);


                    }
                    else
                    {

                        _3D_geometric.Cylinder(cCol,
                            spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].z,
                                               spheres.jointSphere_Access[SpheresList.JointType.SpineMid].x, spheres.jointSphere_Access[SpheresList.JointType.SpineMid].y, spheres.jointSphere_Access[SpheresList.JointType.SpineMid].z,
                                            shaft, 10, level);

                    }


                    cCol = Blue;
                    // SpineMid to SpineBase, selected and overridden through SpineMid; unlike the
                    // bone above, it has no compare_baseBone case.
                    if (selected_bone == (int)JointType.SpineMid)
                    {
                        cCol = BaseColor_DarkOrange;
                    }
                    else if (dic.ContainsKey(JointType.SpineMid))
                    {
                        cCol = dic[JointType.SpineMid];

                    }

                    // SpineBase is also the root end of both hip bones, so an unreliable SpineBase
                    // grays three bones at once.
                    if (joints_0[JointType.SpineBase].TrackingState == TrackingState.NotTracked ||
                      joints_0[JointType.SpineMid].TrackingState == TrackingState.NotTracked ||
                      (joints_0[JointType.SpineBase].TrackingState == TrackingState.Inferred && joints_0[JointType.SpineMid].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].x, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].y, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].z,
                                           spheres.jointSphere_Access[SpheresList.JointType.SpineMid].x, spheres.jointSphere_Access[SpheresList.JointType.SpineMid].y, spheres.jointSphere_Access[SpheresList.JointType.SpineMid].z,
                                           disc, 10, level);


                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol,
                            spheres.jointSphere_Access[SpheresList.JointType.SpineBase].x, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].y, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].z,
                                               spheres.jointSphere_Access[SpheresList.JointType.SpineMid].x, spheres.jointSphere_Access[SpheresList.JointType.SpineMid].y, spheres.jointSphere_Access[SpheresList.JointType.SpineMid].z,
                                              shaft, 10, level);

                    }

                    //背中から右肩


                    cCol = Blue;
                    // Both shoulder bones start at SpineShoulder and are keyed by their outer
                    // joint, ShoulderRight here and ShoulderLeft next.
                    if (selected_bone == (int)JointType.ShoulderRight)
                    {
                        cCol = BaseColor_DarkOrange;
                    }
                    else if (dic.ContainsKey(JointType.ShoulderRight))
                    {
                        cCol = dic[JointType.ShoulderRight];

                    }

                    // SpineShoulder appears in four bone tests (neck, upper spine and both
                    // shoulders), so one unreliable SpineShoulder grays all four.
                    if (joints_0[JointType.SpineShoulder].TrackingState == TrackingState.NotTracked ||
                   joints_0[JointType.ShoulderRight].TrackingState == TrackingState.NotTracked ||
                   (joints_0[JointType.SpineShoulder].TrackingState == TrackingState.Inferred && joints_0[JointType.ShoulderRight].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].z,
                                             spheres.jointSphere_Access[SpheresList.JointType.ShoulderRight].x, spheres.jointSphere_Access[SpheresList.JointType.ShoulderRight].y, spheres.jointSphere_Access[SpheresList.JointType.ShoulderRight].z,
                                             disc, 10, level);


                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].z,
                                               spheres.jointSphere_Access[SpheresList.JointType.ShoulderRight].x, spheres.jointSphere_Access[SpheresList.JointType.ShoulderRight].y, spheres.jointSphere_Access[SpheresList.JointType.ShoulderRight].z,
                                            shaft, 10, level);

                    }




                    cCol = Blue;
                    if (selected_bone == (int)JointType.ShoulderLeft)
                    {
                        cCol = BaseColor_DarkOrange;
                    }
                    else if (dic.ContainsKey(JointType.ShoulderLeft))
                    {
                        cCol = dic[JointType.ShoulderLeft];

                    }


                    if (joints_0[JointType.SpineShoulder].TrackingState == TrackingState.NotTracked ||
                    joints_0[JointType.ShoulderLeft].TrackingState == TrackingState.NotTracked ||
                    (joints_0[JointType.SpineShoulder].TrackingState == TrackingState.Inferred && joints_0[JointType.ShoulderLeft].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].z,
                                             spheres.jointSphere_Access[SpheresList.JointType.ShoulderLeft].x, spheres.jointSphere_Access[SpheresList.JointType.ShoulderLeft].y, spheres.jointSphere_Access[SpheresList.JointType.ShoulderLeft].z,
                                             disc, 10, level);


                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, spheres.jointSphere_Access[SpheresList.JointType.SpineShoulder].z,
                                               spheres.jointSphere_Access[SpheresList.JointType.ShoulderLeft].x, spheres.jointSphere_Access[SpheresList.JointType.ShoulderLeft].y, spheres.jointSphere_Access[SpheresList.JointType.ShoulderLeft].z,
                                               shaft, 10, level);



                    }
                    cCol = Blue;
                    // Both hip bones start at SpineBase; HipRight and HipLeft each select and
                    // override only their own bone.
                    if (selected_bone == (int)JointType.HipRight)
                    {
                        cCol = BaseColor_DarkOrange;
                    }
                    else if (dic.ContainsKey(JointType.HipRight))
                    {
                        cCol = dic[JointType.HipRight];

                    }


                    if (joints_0[JointType.SpineBase].TrackingState == TrackingState.NotTracked ||
                    joints_0[JointType.HipRight].TrackingState == TrackingState.NotTracked ||
                    (joints_0[JointType.SpineBase].TrackingState == TrackingState.Inferred && joints_0[JointType.HipRight].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].x, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].y, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].z,
                                          spheres.jointSphere_Access[SpheresList.JointType.HipRight].x, spheres.jointSphere_Access[SpheresList.JointType.HipRight].y, spheres.jointSphere_Access[SpheresList.JointType.HipRight].z,
                                             disc, 10, level);


                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].x, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].y, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].z,
                                              spheres.jointSphere_Access[SpheresList.JointType.HipRight].x, spheres.jointSphere_Access[SpheresList.JointType.HipRight].y, spheres.jointSphere_Access[SpheresList.JointType.HipRight].z,
                                           shaft, 10, level);



                    }

                    cCol = Blue;
                    if (selected_bone == (int)JointType.HipLeft)
                    {
                        cCol = BaseColor_DarkOrange;
                    }
                    else if (dic.ContainsKey(JointType.HipLeft))
                    {
                        cCol = dic[JointType.HipLeft];

                    }


                    if (joints_0[JointType.SpineBase].TrackingState == TrackingState.NotTracked ||
                    joints_0[JointType.HipLeft].TrackingState == TrackingState.NotTracked ||
                    (joints_0[JointType.SpineBase].TrackingState == TrackingState.Inferred && joints_0[JointType.HipLeft].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].x, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].y, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].z,
                      spheres.jointSphere_Access[SpheresList.JointType.HipLeft].x, spheres.jointSphere_Access[SpheresList.JointType.HipLeft].y, spheres.jointSphere_Access[SpheresList.JointType.HipLeft].z,
                      disc, 10, level);


                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].x, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].y, spheres.jointSphere_Access[SpheresList.JointType.SpineBase].z,
                                               spheres.jointSphere_Access[SpheresList.JointType.HipLeft].x, spheres.jointSphere_Access[SpheresList.JointType.HipLeft].y, spheres.jointSphere_Access[SpheresList.JointType.HipLeft].z,
                                         shaft, 10, level);

                    }

                    cCol = Blue;
                    // Right arm, from the shoulder outward: elbow, wrist, hand, hand tip, then the
                    // optional thumb. Only the elbow and wrist bones read dic; hand, hand tip and
                    // thumb react to selection alone.
                    if (selected_bone == (int)JointType.ElbowRight)
                    {
                        cCol = BaseColor_DarkOrange;
                    }
                    else if (dic.ContainsKey(JointType.ElbowRight))
                    {
                        cCol = dic[JointType.ElbowRight];

                    }


                    if (joints_0[JointType.ShoulderRight].TrackingState == TrackingState.NotTracked ||
                        joints_0[JointType.ElbowRight].TrackingState == TrackingState.NotTracked ||
                        (joints_0[JointType.ShoulderRight].TrackingState == TrackingState.Inferred && joints_0[JointType.ElbowRight].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.ShoulderRight].x, spheres.jointSphere_Access[SpheresList.JointType.ShoulderRight].y, spheres.jointSphere_Access[SpheresList.JointType.ShoulderRight].z,
                                                                      spheres.jointSphere_Access[SpheresList.JointType.ElbowRight].x, spheres.jointSphere_Access[SpheresList.JointType.ElbowRight].y, spheres.jointSphere_Access[SpheresList.JointType.ElbowRight].z,
                                                                        disc, 10, level);

                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.ShoulderRight].x, spheres.jointSphere_Access[SpheresList.JointType.ShoulderRight].y, spheres.jointSphere_Access[SpheresList.JointType.ShoulderRight].z,
                                                                      spheres.jointSphere_Access[SpheresList.JointType.ElbowRight].x, spheres.jointSphere_Access[SpheresList.JointType.ElbowRight].y, spheres.jointSphere_Access[SpheresList.JointType.ElbowRight].z,
                                                                       shaft, 10, level);


                    }



                    cCol = Blue;
                    // The wrist bone is keyed by WristRight even though its ends are passed wrist
                    // first, elbow second; the tracking test treats both ends alike, so their
                    // order does not change which branch is taken.
                    if (selected_bone == (int)JointType.WristRight)
                    {
                        cCol = BaseColor_DarkOrange;
                    }
                    else if (dic.ContainsKey(JointType.WristRight))
                    {
                        cCol = dic[JointType.WristRight];

                    }


                    if (joints_0[JointType.WristRight].TrackingState == TrackingState.NotTracked ||
                        joints_0[JointType.ElbowRight].TrackingState == TrackingState.NotTracked ||
                        (joints_0[JointType.WristRight].TrackingState == TrackingState.Inferred && joints_0[JointType.ElbowRight].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.WristRight].x, spheres.jointSphere_Access[SpheresList.JointType.WristRight].y, spheres.jointSphere_Access[SpheresList.JointType.WristRight].z,
                                                                      spheres.jointSphere_Access[SpheresList.JointType.ElbowRight].x, spheres.jointSphere_Access[SpheresList.JointType.ElbowRight].y, spheres.jointSphere_Access[SpheresList.JointType.ElbowRight].z,
                                                                       disc, 10, level);

                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.WristRight].x, spheres.jointSphere_Access[SpheresList.JointType.WristRight].y, spheres.jointSphere_Access[SpheresList.JointType.WristRight].z,
                                                                      spheres.jointSphere_Access[SpheresList.JointType.ElbowRight].x, spheres.jointSphere_Access[SpheresList.JointType.ElbowRight].y, spheres.jointSphere_Access[SpheresList.JointType.ElbowRight].z,
                                                                 shaft, 10, level);


                    }

                    cCol = Blue;
                    // Hand bone from WristRight to HandRight; there is no dic lookup, so an
                    // override stored under HandRight has no effect here.
                    if (selected_bone == (int)JointType.HandRight)
                    {
                        cCol = BaseColor_DarkOrange;
                    }



                    if (joints_0[JointType.WristRight].TrackingState == TrackingState.NotTracked ||
                        joints_0[JointType.HandRight].TrackingState == TrackingState.NotTracked ||
                        (joints_0[JointType.WristRight].TrackingState == TrackingState.Inferred && joints_0[JointType.HandRight].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.WristRight].x, spheres.jointSphere_Access[SpheresList.JointType.WristRight].y, spheres.jointSphere_Access[SpheresList.JointType.WristRight].z,
                                                                      spheres.jointSphere_Access[SpheresList.JointType.HandRight].x, spheres.jointSphere_Access[SpheresList.JointType.HandRight].y, spheres.jointSphere_Access[SpheresList.JointType.HandRight].z,
                                                                       disc, 10, level);

                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.WristRight].x, spheres.jointSphere_Access[SpheresList.JointType.WristRight].y, spheres.jointSphere_Access[SpheresList.JointType.WristRight].z,
                                                                      spheres.jointSphere_Access[SpheresList.JointType.HandRight].x, spheres.jointSphere_Access[SpheresList.JointType.HandRight].y, spheres.jointSphere_Access[SpheresList.JointType.HandRight].z,
                                                                      shaft, 10, level);

                    }

                    cCol = Blue;
                    // The hand-tip bone hangs off HandRight, not the wrist, so an unreliable
                    // HandRight grays both the hand and hand-tip bones.
                    if (selected_bone == (int)JointType.HandTipRight)
                    {
                        cCol = BaseColor_DarkOrange;
                    }

                    if (joints_0[JointType.HandRight].TrackingState == TrackingState.NotTracked ||
                        joints_0[JointType.HandTipRight].TrackingState == TrackingState.NotTracked ||
                        (joints_0[JointType.HandRight].TrackingState == TrackingState.Inferred && joints_0[JointType.HandTipRight].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.HandTipRight].x, spheres.jointSphere_Access[SpheresList.JointType.HandTipRight].y, spheres.jointSphere_Access[SpheresList.JointType.HandTipRight].z,
                                                                      spheres.jointSphere_Access[SpheresList.JointType.HandRight].x, spheres.jointSphere_Access[SpheresList.JointType.HandRight].y, spheres.jointSphere_Access[SpheresList.JointType.HandRight].z,
                                           disc, 10, level);

                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.HandTipRight].x, spheres.jointSphere_Access[SpheresList.JointType.HandTipRight].y, spheres.jointSphere_Access[SpheresList.JointType.HandTipRight].z,
                                                                      spheres.jointSphere_Access[SpheresList.JointType.HandRight].x, spheres.jointSphere_Access[SpheresList.JointType.HandRight].y, spheres.jointSphere_Access[SpheresList.JointType.HandRight].z,
                                                                      shaft, 10, level);


                    }


                    // Thumb bones are drawn only while MainWindow.PaintTumb_Flag is true. When it
                    // is false, ThumbRight is never looked up, so a map without that joint still
                    // reaches the left arm.
                    if (MainWindow.PaintTumb_Flag == true)
                    {

                        cCol = Blue;
                        if (selected_bone == (int)JointType.ThumbRight)
                        {
                            cCol = BaseColor_DarkOrange;
                        }

                        // The thumb bone starts at WristRight, alongside the hand bone, not at
                        // HandRight.
                        if (joints_0[JointType.WristRight].TrackingState == TrackingState.NotTracked ||
                            joints_0[JointType.ThumbRight].TrackingState == TrackingState.NotTracked ||
                            (joints_0[JointType.WristRight].TrackingState == TrackingState.Inferred && joints_0[JointType.ThumbRight].TrackingState == TrackingState.Inferred))
                        {

                            _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.WristRight].x, spheres.jointSphere_Access[SpheresList.JointType.WristRight].y, spheres.jointSphere_Access[SpheresList.JointType.WristRight].z,
                                                                          spheres.jointSphere_Access[SpheresList.JointType.ThumbRight].x, spheres.jointSphere_Access[SpheresList.JointType.ThumbRight].y, spheres.jointSphere_Access[SpheresList.JointType.ThumbRight].z,
                                               disc, 10, level);

                        }
                        else
                        {
                            _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.WristRight].x, spheres.jointSphere_Access[SpheresList.JointType.WristRight].y, spheres.jointSphere_Access[SpheresList.JointType.WristRight].z,
                                                                      spheres.jointSphere_Access[SpheresList.JointType.ThumbRight].x, spheres.jointSphere_Access[SpheresList.JointType.ThumbRight].y, spheres.jointSphere_Access[SpheresList.JointType.ThumbRight].z,
                                                                      shaft, 10, level);

                        }
                    }

//左

                    cCol = Blue;
                    // Left arm mirrors the right in order and color rules: ElbowLeft and WristLeft
                    // use dic, while HandLeft, HandTipLeft and ThumbLeft react only to selection.
                    if (selected_bone == (int)JointType.ElbowLeft)
                    {
                        cCol = BaseColor_DarkOrange;
                    }
                    else if (dic.ContainsKey(JointType.ElbowLeft))
                    {
                        cCol = dic[JointType.ElbowLeft];

                    }

                    if (joints_0[JointType.ElbowLeft].TrackingState == TrackingState.NotTracked ||
                        joints_0[JointType.ShoulderLeft].TrackingState == TrackingState.NotTracked ||
                        (joints_0[JointType.ElbowLeft].TrackingState == TrackingState.Inferred && joints_0[JointType.ShoulderLeft].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.ElbowLeft].x, spheres.jointSphere_Access[SpheresList.JointType.ElbowLeft].y, spheres.jointSphere_Access[SpheresList.JointType.ElbowLeft].z,
                                                                     spheres.jointSphere_Access[SpheresList.JointType.ShoulderLeft].x, spheres.jointSphere_Access[SpheresList.JointType.ShoulderLeft].y, spheres.jointSphere_Access[SpheresList.JointType.ShoulderLeft].z,
                                                                       disc, 10, level);

                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.ElbowLeft].x, spheres.jointSphere_Access[SpheresList.JointType.ElbowLeft].y, spheres.jointSphere_Access[SpheresList.JointType.ElbowLeft].z,
                                                                     spheres.jointSphere_Access[SpheresList.JointType.ShoulderLeft].x, spheres.jointSphere_Access[SpheresList.JointType.ShoulderLeft].y, spheres.jointSphere_Access[SpheresList.JointType.ShoulderLeft].z,
                                                                      shaft, 10, level);


                    }

                    cCol = Blue;
                    if (selected_bone == (int)JointType.WristLeft)
                    {
                        cCol = BaseColor_DarkOrange;
                    }
                    else if (dic.ContainsKey(JointType.WristLeft))
                    {
                        cCol = dic[JointType.WristLeft];

                    }

                    if (joints_0[JointType.WristLeft].TrackingState == TrackingState.NotTracked ||
                        joints_0[JointType.ElbowLeft].TrackingState == TrackingState.NotTracked ||
                        (joints_0[JointType.WristLeft].TrackingState == TrackingState.Inferred && joints_0[JointType.ElbowLeft].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.WristLeft].x, spheres.jointSphere_Access[SpheresList.JointType.WristLeft].y, spheres.jointSphere_Access[SpheresList.JointType.WristLeft].z,
                                                                      spheres.jointSphere_Access[SpheresList.JointType.ElbowLeft].x, spheres.jointSphere_Access[SpheresList.JointType.ElbowLeft].y, spheres.jointSphere_Access[SpheresList.JointType.ElbowLeft].z,
                                                                        disc, 10, level);

                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.WristLeft].x, spheres.jointSphere_Access[SpheresList.JointType.WristLeft].y, spheres.jointSphere_Access[SpheresList.JointType.WristLeft].z,
                                                                      spheres.jointSphere_Access[SpheresList.JointType.ElbowLeft].x, spheres.jointSphere_Access[SpheresList.JointType.ElbowLeft].y, spheres.jointSphere_Access[SpheresList.JointType.ElbowLeft].z,
                                                                       shaft, 10, level);


                    }

                    cCol = Blue;
                    if (selected_bone == (int)JointType.HandLeft)
                    {
                        cCol = BaseColor_DarkOrange;
                    }

                    if (joints_0[JointType.HandLeft].TrackingState == TrackingState.NotTracked ||
                        joints_0[JointType.WristLeft].TrackingState == TrackingState.NotTracked ||
                        (joints_0[JointType.HandLeft].TrackingState == TrackingState.Inferred && joints_0[JointType.WristLeft].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.HandLeft].x, spheres.jointSphere_Access[SpheresList.JointType.HandLeft].y, spheres.jointSphere_Access[SpheresList.JointType.HandLeft].z,
                                                                     spheres.jointSphere_Access[SpheresList.JointType.WristLeft].x, spheres.jointSphere_Access[SpheresList.JointType.WristLeft].y, spheres.jointSphere_Access[SpheresList.JointType.WristLeft].z,
                                                                       disc, 10, level);

                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.HandLeft].x, spheres.jointSphere_Access[SpheresList.JointType.HandLeft].y, spheres.jointSphere_Access[SpheresList.JointType.HandLeft].z,
                                                                      spheres.jointSphere_Access[SpheresList.JointType.WristLeft].x, spheres.jointSphere_Access[SpheresList.JointType.WristLeft].y, spheres.jointSphere_Access[SpheresList.JointType.WristLeft].z,
                                                                      shaft, 10, level);

                    }

                    cCol = Blue;
                    if (selected_bone == (int)JointType.HandTipLeft)
                    {
                        cCol = BaseColor_DarkOrange;
                    }


                    if (joints_0[JointType.HandTipLeft].TrackingState == TrackingState.NotTracked ||
                        joints_0[JointType.HandLeft].TrackingState == TrackingState.NotTracked ||
                        (joints_0[JointType.HandTipLeft].TrackingState == TrackingState.Inferred && joints_0[JointType.HandLeft].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.HandTipLeft].x, spheres.jointSphere_Access[SpheresList.JointType.HandTipLeft].y, spheres.jointSphere_Access[SpheresList.JointType.HandTipLeft].z,
                                                                     spheres.jointSphere_Access[SpheresList.JointType.HandLeft].x, spheres.jointSphere_Access[SpheresList.JointType.HandLeft].y, spheres.jointSphere_Access[SpheresList.JointType.HandLeft].z,
                                             disc, 10, level);

                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.HandTipLeft].x, spheres.jointSphere_Access[SpheresList.JointType.HandTipLeft].y, spheres.jointSphere_Access[SpheresList.JointType.HandTipLeft].z,
                                                                      spheres.jointSphere_Access[SpheresList.JointType.HandLeft].x, spheres.jointSphere_Access[SpheresList.JointType.HandLeft].y, spheres.jointSphere_Access[SpheresList.JointType.HandLeft].z,
                                                                      shaft, 10, level);


                    }

                    // The left thumb uses the same PaintTumb_Flag gate as the right one, so both
                    // thumbs appear or vanish together.
                    if (MainWindow.PaintTumb_Flag == true)
                    {

                        cCol = Blue;
                        if (selected_bone == (int)JointType.ThumbLeft)
                        {
                            cCol = BaseColor_DarkOrange;
                        }

                        if (joints_0[JointType.ThumbLeft].TrackingState == TrackingState.NotTracked ||
                            joints_0[JointType.WristLeft].TrackingState == TrackingState.NotTracked ||
                            (joints_0[JointType.ThumbLeft].TrackingState == TrackingState.Inferred && joints_0[JointType.WristLeft].TrackingState == TrackingState.Inferred))
                        {

                            _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.ThumbLeft].x, spheres.jointSphere_Access[SpheresList.JointType.ThumbLeft].y, spheres.jointSphere_Access[SpheresList.JointType.ThumbLeft].z,
                                                                           spheres.jointSphere_Access[SpheresList.JointType.WristLeft].x, spheres.jointSphere_Access[SpheresList.JointType.WristLeft].y, spheres.jointSphere_Access[SpheresList.JointType.WristLeft].z,
                                                                          disc, 10, level);

                        }
                        else
                        {
                            _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.ThumbLeft].x, spheres.jointSphere_Access[SpheresList.JointType.ThumbLeft].y, spheres.jointSphere_Access[SpheresList.JointType.ThumbLeft].z,
                                                                          spheres.jointSphere_Access[SpheresList.JointType.WristLeft].x, spheres.jointSphere_Access[SpheresList.JointType.WristLeft].y, spheres.jointSphere_Access[SpheresList.JointType.WristLeft].z,
                                                                          shaft, 10, level);

                        }

                    }


                    // Right leg from the hip down: knee, ankle, foot. The knee and ankle bones
                    // read dic; the foot bone reacts only to selection.
                    cCol = Blue;
                    if (selected_bone == (int)JointType.KneeRight)
                    {
                        cCol = BaseColor_DarkOrange;
                    }
                    else if (dic.ContainsKey(JointType.KneeRight))
                    {
                        cCol = dic[JointType.KneeRight];

                    }

                    if (joints_0[JointType.KneeRight].TrackingState == TrackingState.NotTracked ||
                       joints_0[JointType.HipRight].TrackingState == TrackingState.NotTracked ||
                       (joints_0[JointType.KneeRight].TrackingState == TrackingState.Inferred && joints_0[JointType.HipRight].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.KneeRight].x, spheres.jointSphere_Access[SpheresList.JointType.KneeRight].y, spheres.jointSphere_Access[SpheresList.JointType.KneeRight].z,
                                                                   spheres.jointSphere_Access[SpheresList.JointType.HipRight].x, spheres.jointSphere_Access[SpheresList.JointType.HipRight].y, spheres.jointSphere_Access[SpheresList.JointType.HipRight].z,
                                                                      disc, 10, level);

                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.KneeRight].x, spheres.jointSphere_Access[SpheresList.JointType.KneeRight].y, spheres.jointSphere_Access[SpheresList.JointType.KneeRight].z,
                                                                   spheres.jointSphere_Access[SpheresList.JointType.HipRight].x, spheres.jointSphere_Access[SpheresList.JointType.HipRight].y, spheres.jointSphere_Access[SpheresList.JointType.HipRight].z,
                                                                     shaft, 10, level);


                    }

                    cCol = Blue;
                    if (selected_bone == (int)JointType.AnkleRight)
                    {
                        cCol = BaseColor_DarkOrange;
                    }
                    else if (dic.ContainsKey(JointType.AnkleRight))
                    {
                        cCol = dic[JointType.AnkleRight];

                    }

                    if (joints_0[JointType.AnkleRight].TrackingState == TrackingState.NotTracked ||
                        joints_0[JointType.KneeRight].TrackingState == TrackingState.NotTracked ||
                        (joints_0[JointType.AnkleRight].TrackingState == TrackingState.Inferred && joints_0[JointType.KneeRight].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.AnkleRight].x, spheres.jointSphere_Access[SpheresList.JointType.AnkleRight].y, spheres.jointSphere_Access[SpheresList.JointType.AnkleRight].z,
                                                                    spheres.jointSphere_Access[SpheresList.JointType.KneeRight].x, spheres.jointSphere_Access[SpheresList.JointType.KneeRight].y, spheres.jointSphere_Access[SpheresList.JointType.KneeRight].z,
                                                                       disc, 10, level);

                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.AnkleRight].x, spheres.jointSphere_Access[SpheresList.JointType.AnkleRight].y, spheres.jointSphere_Access[SpheresList.JointType.AnkleRight].z,
                                                                   spheres.jointSphere_Access[SpheresList.JointType.KneeRight].x, spheres.jointSphere_Access[SpheresList.JointType.KneeRight].y, spheres.jointSphere_Access[SpheresList.JointType.KneeRight].z,
                                                                      shaft, 10, level);


                    }

                    cCol = Blue;
                    // Foot bone from AnkleRight to FootRight; an override stored under FootRight
                    // is never read.
                    if (selected_bone == (int)JointType.FootRight)
                    {
                        cCol = BaseColor_DarkOrange;
                    }

                    if (joints_0[JointType.FootRight].TrackingState == TrackingState.NotTracked ||
                        joints_0[JointType.AnkleRight].TrackingState == TrackingState.NotTracked ||
                        (joints_0[JointType.FootRight].TrackingState == TrackingState.Inferred && joints_0[JointType.AnkleRight].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.FootRight].x, spheres.jointSphere_Access[SpheresList.JointType.FootRight].y, spheres.jointSphere_Access[SpheresList.JointType.FootRight].z,
                                                                    spheres.jointSphere_Access[SpheresList.JointType.AnkleRight].x, spheres.jointSphere_Access[SpheresList.JointType.AnkleRight].y, spheres.jointSphere_Access[SpheresList.JointType.AnkleRight].z,
                                                                      disc, 10, level);

                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.FootRight].x, spheres.jointSphere_Access[SpheresList.JointType.FootRight].y, spheres.jointSphere_Access[SpheresList.JointType.FootRight].z,
                                                                   spheres.jointSphere_Access[SpheresList.JointType.AnkleRight].x, spheres.jointSphere_Access[SpheresList.JointType.AnkleRight].y, spheres.jointSphere_Access[SpheresList.JointType.AnkleRight].z,
                                                                      shaft, 10, level);


                    }

                    // Left leg mirrors the right, with KneeLeft and AnkleLeft reading dic and
                    // FootLeft reacting only to selection.
                    cCol = Blue;
                    if (selected_bone == (int)JointType.KneeLeft)
                    {
                        cCol = BaseColor_DarkOrange;
                    }
                    else if (dic.ContainsKey(JointType.KneeLeft))
                    {
                        cCol = dic[JointType.KneeLeft];

                    }

                    if (joints_0[JointType.KneeLeft].TrackingState == TrackingState.NotTracked ||
                        joints_0[JointType.HipLeft].TrackingState == TrackingState.NotTracked ||
                        (joints_0[JointType.KneeLeft].TrackingState == TrackingState.Inferred && joints_0[JointType.HipLeft].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.KneeLeft].x, spheres.jointSphere_Access[SpheresList.JointType.KneeLeft].y, spheres.jointSphere_Access[SpheresList.JointType.KneeLeft].z,
                                                                   spheres.jointSphere_Access[SpheresList.JointType.HipLeft].x, spheres.jointSphere_Access[SpheresList.JointType.HipLeft].y, spheres.jointSphere_Access[SpheresList.JointType.HipLeft].z,
                                                                      disc, 10, level);


                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.KneeLeft].x, spheres.jointSphere_Access[SpheresList.JointType.KneeLeft].y, spheres.jointSphere_Access[SpheresList.JointType.KneeLeft].z,
                                                                  spheres.jointSphere_Access[SpheresList.JointType.HipLeft].x, spheres.jointSphere_Access[SpheresList.JointType.HipLeft].y, spheres.jointSphere_Access[SpheresList.JointType.HipLeft].z,
                                                                  shaft, 10, level);


                    }

                    cCol = Blue;
                    if (selected_bone == (int)JointType.AnkleLeft)
                    {
                        cCol = BaseColor_DarkOrange;
                    }
                    else if (dic.ContainsKey(JointType.AnkleLeft))
                    {
                        cCol = dic[JointType.AnkleLeft];

                    }

                    if (joints_0[JointType.AnkleLeft].TrackingState == TrackingState.NotTracked ||
                        joints_0[JointType.KneeLeft].TrackingState == TrackingState.NotTracked ||
                        (joints_0[JointType.AnkleLeft].TrackingState == TrackingState.Inferred && joints_0[JointType.KneeLeft].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.AnkleLeft].x, spheres.jointSphere_Access[SpheresList.JointType.AnkleLeft].y, spheres.jointSphere_Access[SpheresList.JointType.AnkleLeft].z,
                                                                    spheres.jointSphere_Access[SpheresList.JointType.KneeLeft].x, spheres.jointSphere_Access[SpheresList.JointType.KneeLeft].y, spheres.jointSphere_Access[SpheresList.JointType.KneeLeft].z,
                                                                      disc, 10, level);

                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.AnkleLeft].x, spheres.jointSphere_Access[SpheresList.JointType.AnkleLeft].y, spheres.jointSphere_Access[SpheresList.JointType.AnkleLeft].z,
                                                                     spheres.jointSphere_Access[SpheresList.JointType.KneeLeft].x, spheres.jointSphere_Access[SpheresList.JointType.KneeLeft].y, spheres.jointSphere_Access[SpheresList.JointType.KneeLeft].z,
                                                                      shaft, 10, level);


                    }


                    // FootLeft to AnkleLeft is the last bone; reaching it means every joint lookup
                    // for this frame succeeded.
                    cCol = Blue;
                    if (selected_bone == (int)JointType.FootLeft)
                    {
                        cCol = BaseColor_DarkOrange;
                    }

                    if (joints_0[JointType.FootLeft].TrackingState == TrackingState.NotTracked ||
                        joints_0[JointType.AnkleLeft].TrackingState == TrackingState.NotTracked ||
                        (joints_0[JointType.FootLeft].TrackingState == TrackingState.Inferred && joints_0[JointType.AnkleLeft].TrackingState == TrackingState.Inferred))
                    {

                        _3D_geometric.Cylinder(BaseColor_Blue_DarkGray, spheres.jointSphere_Access[SpheresList.JointType.FootLeft].x, spheres.jointSphere_Access[SpheresList.JointType.FootLeft].y, spheres.jointSphere_Access[SpheresList.JointType.FootLeft].z,
                                                                     spheres.jointSphere_Access[SpheresList.JointType.AnkleLeft].x, spheres.jointSphere_Access[SpheresList.JointType.AnkleLeft].y, spheres.jointSphere_Access[SpheresList.JointType.AnkleLeft].z,
                                                                         disc, 10, level);

                    }
                    else
                    {
                        _3D_geometric.Cylinder(cCol, spheres.jointSphere_Access[SpheresList.JointType.FootLeft].x, spheres.jointSphere_Access[SpheresList.JointType.FootLeft].y, spheres.jointSphere_Access[SpheresList.JointType.FootLeft].z,
                                                                    spheres.jointSphere_Access[SpheresList.JointType.AnkleLeft].x, spheres.jointSphere_Access[SpheresList.JointType.AnkleLeft].y, spheres.jointSphere_Access[SpheresList.JointType.AnkleLeft].z,
                                                                     shaft, 10, level);



                    }
                }

            

       }
            catch (Exception e)
            {
                // Logs the message and stack trace at Debug level without rethrowing, so a missing
                // joint costs only the remaining bones of this frame and execution still reaches
                // dic.Clear below.
                LogOut.WriteLine(e.Message+Environment.NewLine+e.StackTrace, LogOut.LogLevel.Debug);
            }


            //BaseColor辞書リセット
            dic.Clear();





        }

    }


}
