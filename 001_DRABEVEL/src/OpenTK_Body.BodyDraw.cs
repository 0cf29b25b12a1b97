/*
 * Renders one Kinect skeleton in the 3D view as joint spheres joined by cylinder bones, and
 * records the body's scaled hip position. Joint positions are first copied and, if either
 * camera-angle option is on, corrected against a floor plane; these copies supply the hip position
 * and each joint's tracking state. Bone endpoints come from the sphere list's own coordinates, not
 * from the copied joints. Colors depend on the screen type, the selected bone id, comparison and
 * angle selections, and a per-screen dictionary of special bone colors, which is emptied after
 * every call, so callers must refill it before each draw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Kinect;

namespace DRABEVEL
{
    internal partial class OpenTK_Body
    {
        /// <summary>
        /// Works in fixed order: copy and floor-correct the joints, store the SpineBase position,
        /// draw the spheres with temporary highlight colors, draw the bones, then draw the angle
        /// axis and base-plane angles. The input must contain SpineBase, or the lookup below throws
        /// out of this method. Every joint used by a bone must also be present; a missing one
        /// throws inside the try block, which stops the remaining bones from being drawn.
        /// </summary>
        private void bodyDraw(IReadOnlyDictionary<JointType, Joint> IRjoints)
        {
            // A null or empty joint set leaves the hip position and every drawing state untouched.
            if (IRjoints == null || IRjoints.Count == 0)
                return;

            // Factor applied to each SpineBase coordinate before it is stored in
            // activeBody_Hip_Position.
            int mag = 10;

            // Keyed by the same JointType as the input. It holds the floor-corrected position and
            // the original tracking state of each joint, and every tracking-state check in the
            // bone section reads from it.
            Dictionary<JointType, Joint> dic_Trans_3DJointPoint = new Dictionary<JointType, Joint>();
            Dictionary<JointType, Joint> dic_Trans_3DJointPoint_For_Hip_Position = new Dictionary<JointType, Joint>();

            // 座標・トラッキング情報スワップ
            for (int i = 0; i < IRjoints.Count; i++)
            {
                // A fresh Joint gets the source joint's type and tracking state. Only its position
                // is changed below.
                Joint temp = new Joint();
                temp.JointType = IRjoints.ElementAt(i).Value.JointType;
                temp.TrackingState = IRjoints.ElementAt(i).Value.TrackingState;

                // OpenTK.Vector3 holds the raw camera-space position, so AngleCorrect_Floor can
                // work on a single vector.
                OpenTK.Vector3 tempV = new OpenTK.Vector3(IRjoints.ElementAt(i).Value.Position.X, IRjoints.ElementAt(i).Value.Position.Y, IRjoints.ElementAt(i).Value.Position.Z);

                // The special floor plane takes precedence. If both flags are set, floorClipPlane
                // is ignored. If neither is set, the raw position passes through unchanged.
                if (MainWindow.Special_CameraAngle_Correct)
                {
                    tempV = _3D_geometric.AngleCorrect_Floor(tempV, MainWindow.Special_FloorPlane);
                } else if (MainWindow.CameraAngle_Correct)
                {
                    tempV = _3D_geometric.AngleCorrect_Floor(tempV, floorClipPlane);
                }

                // The corrected components are written back into the Joint copy, which is stored
                // under the same key as its source.
                temp.Position.X = tempV.X;
                temp.Position.Y = tempV.Y;
                temp.Position.Z = tempV.Z;

                dic_Trans_3DJointPoint.Add(IRjoints.ElementAt(i).Key, temp);

                temp.Position.Y = IRjoints.ElementAt(i).Value.Position.Y;
                dic_Trans_3DJointPoint_For_Hip_Position.Add(IRjoints.ElementAt(i).Key, temp);
            }


            // The hip position is the corrected SpineBase times mag. For example, a SpineBase at
            // (0.2, -0.3, 2.0) is stored as (2, -3, 20). This runs before the sphere-list null
            // check, so the hip position is updated even when nothing is drawn.
            activeBody_Hip_Position.X = dic_Trans_3DJointPoint[JointType.SpineBase].Position.X * mag;
            activeBody_Hip_Position.Y = dic_Trans_3DJointPoint[JointType.SpineBase].Position.Y * mag;
            activeBody_Hip_Position.Z = dic_Trans_3DJointPoint[JointType.SpineBase].Position.Z * mag;

            // Without spheres there are no bone endpoints, so the method stops after storing the
            // hip position.
            if (bodyJoint_sphereList == null)
                return;

            // Default sphere color. The switch below replaces it for every screen type.
            Color color_material = Color.Green;

            // Refers to one of the three per-screen dictionaries. The Clear at the end of the
            // method therefore empties that shared dictionary, not a local copy.
            Dictionary<JointType, Color> dic_DrawBoneWithSpecialColor;


            // Each screen type has its own joint color and special-bone-color dictionary. This
            // lets the live view and both playback views keep separate color settings.
            switch (typeScreen)
            {
                case MainWindow.DT.Kinect:
                    color_material = MainWindow.joinColor_Live;
                    dic_DrawBoneWithSpecialColor = dic_DrawBoneWithSpecialColor_Live;
                    break;
                case MainWindow.DT.VideoPlay_Kinect_1:
                    color_material = MainWindow.joinColor_Play1;
                    dic_DrawBoneWithSpecialColor = dic_DrawBoneWithSpecialColor_Play1;
                    break;
                case MainWindow.DT.VideoPlay_Kinect_2:
                    color_material = MainWindow.joinColor_Play2;
                    dic_DrawBoneWithSpecialColor = dic_DrawBoneWithSpecialColor_Play2;
                    break;
                // Any other screen type falls back to the live settings.
                default:
                    color_material = MainWindow.joinColor_Live;
                    dic_DrawBoneWithSpecialColor = dic_DrawBoneWithSpecialColor_Live;
                    break;
            }

            // Highlighting runs when the angle tool is active, or when a comparison is being
            // picked or stored and infoPaintCompare allows it. Otherwise the spheres are drawn
            // with whatever colors they already have.
            if (flagAngle || ((flagSelectCompare || flagSelectComparePoint || list_CompareBoneInfo.Count > 0) && infoPaintCompare))
            {
                // The first selected sphere is highlighted in both comparison modes. The
                // point-comparison mode selects only this one sphere.
                if (flagSelectCompare || flagSelectComparePoint)
                {
                    bodyJoint_sphereList.ChangeColorSphere(index_SelectSphere1, Color.Orange);
                }

                // Only the two-sphere comparison mode highlights the second selected sphere.
                if (flagSelectCompare)
                {
                    bodyJoint_sphereList.ChangeColorSphere(index_SelectSphere2, Color.Orange);
                }

                // Every stored comparison keeps both of its spheres highlighted while it remains
                // in the list.
                foreach (var compareS in list_CompareBoneInfo)
                {
                    bodyJoint_sphereList.ChangeColorSphere(compareS.Index_SelectSphere1, Color.Orange);
                    bodyJoint_sphereList.ChangeColorSphere(compareS.Index_SelectSphere2, Color.Orange);
                }

                // The two spheres that define the measured angle get a separate color, so they
                // stand apart from comparison picks. They are recolored after the comparison
                // spheres, so a sphere used by both shows DarkGoldenrod.
                if (flagAngle)
                {
                    bodyJoint_sphereList.ChangeColorSphere(index_AngleSphere1, Color.DarkGoldenrod);
                    bodyJoint_sphereList.ChangeColorSphere(index_AngleSphere2, Color.DarkGoldenrod);
                }
                // Spheres are drawn only in mode 1. The highlight colors are set anyway and then
                // restored below.
                if (bone == 1)
                {
                    bodyJoint_sphereList.Draw();
                }

                // The highlight colors are undone right after drawing, so the sphere list stores
                // the screen's material color between calls. The first selected sphere is reset
                // whether or not a selection flag is set.
                bodyJoint_sphereList.ChangeColorSphere(index_SelectSphere1, color_material);
                if (flagSelectCompare)
                {
                    bodyJoint_sphereList.ChangeColorSphere(index_SelectSphere2, color_material);
                }

                // Stored comparison spheres are reset to the material color. On the next call they
                // are highlighted again while their entries remain.
                foreach (var compareS in list_CompareBoneInfo)
                {
                    bodyJoint_sphereList.ChangeColorSphere(compareS.Index_SelectSphere1, color_material);
                    bodyJoint_sphereList.ChangeColorSphere(compareS.Index_SelectSphere2, color_material);
                }

            }
            else
            {
                // With no highlighting needed, the spheres are drawn in their current colors,
                // again only in mode 1.
                if (bone == 1 && bodyJoint_sphereList != null)
                {
                    bodyJoint_sphereList.Draw();
                }
            }

            // Working color for each bone. It is reset to the screen's bone color before each bone
            // is examined.
            Color joinColor = System.Drawing.Color.White;
            Color currentBoneColor = Color.White;

            // Inferred and selected colors are the same for every screen. The switch below sets
            // them again with the same values.
            Color jointColor_inferred = Color.DarkGray;
            Color jointColor_selected = Color.DarkOrange;

            // This switch has no default. For any other screen type the bone color stays White,
            // while the sphere switch above falls back to the live color.
            switch (typeScreen)
            {
                case MainWindow.DT.Kinect:
                    currentBoneColor = MainWindow.boneColor_Live;
                    jointColor_inferred = Color.DarkGray;
                    jointColor_selected = Color.DarkOrange;
                    break;
                case MainWindow.DT.VideoPlay_Kinect_1:
                    currentBoneColor = MainWindow.boneColor_Play1;
                    jointColor_inferred = Color.DarkGray;
                    jointColor_selected = Color.DarkOrange;
                    break;
                case MainWindow.DT.VideoPlay_Kinect_2:
                    currentBoneColor = MainWindow.boneColor_Play2;
                    jointColor_inferred = Color.DarkGray;
                    jointColor_selected = Color.DarkOrange;
                    break;
            }

            // Normal bone radius, read once from the shared setting so every bone in this call
            // uses the same value.
            double currentCylinder_radio = MainWindow.cylinderBoneRadio;
            // Thin radius used for bones with poorly tracked endpoints.
            double minCylinder_radio = 0.05;
            // Multiplies only the head-neck radius. At 1.0 that bone has the same radius as the
            // others.
            double cylinder_ratio = 1.0;
            bool flagCylinder = true;

            // In any mode other than 1, neither spheres nor bones are drawn. Only the angle
            // drawing after the try block still runs.
            if (bone != 1)
                flagCylinder = false;

            // A single transparency value is passed to every cylinder in this call.
            byte cylinder_transparency = MainWindow.cylinderBone_transparency_level;

            // Any exception here is logged and the remaining bones are skipped. The angle drawing
            // after the catch still runs.
            try
            {
                // Each bone below repeats the same pattern. It resets joinColor, checks the bone's
                // selection id, optionally checks a special or comparison color, then picks a thin
                // inferred cylinder or a normal one from the two endpoints' tracking states.
                if (flagCylinder)
                {
                    // Head-neck bone, selection id 3. It has no special-color lookup, so only
                    // selection changes its color.
                    joinColor = currentBoneColor;
                    if (selected_bone == 3)
                        joinColor = jointColor_selected;

                    // A bone is drawn thin in DarkGray when either endpoint is NotTracked, or when
                    // both are Inferred. For example, Head Tracked with Neck Inferred gives a
                    // normal bone, while both Inferred gives a thin gray one. This check overrides
                    // the selection color.
                    if (dic_Trans_3DJointPoint[JointType.Head].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.Neck].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.Head].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.Neck].TrackingState == TrackingState.Inferred))
                    {
                        // Thin gray cylinder with 10 as the fifth-from-last argument. Every bone
                        // in this method passes the same 10.
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Head].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Head].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Head].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Neck].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Neck].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Neck].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        // Normal cylinder scaled by cylinder_ratio. Both endpoints come from the
                        // sphere list, so the bone lines up with the drawn spheres.
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Head].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Head].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Head].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Neck].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Neck].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Neck].z, currentCylinder_radio * cylinder_ratio, 10, cylinder_transparency);
                    }

                    // Neck to SpineShoulder bone, selection id 2. Like head-neck, it has no
                    // special-color lookup.
                    joinColor = currentBoneColor;
                    if (selected_bone == 2)
                        joinColor = jointColor_selected;
                    // Same tracking rule: thin gray if either joint is NotTracked or both are
                    // Inferred.
                    if (dic_Trans_3DJointPoint[JointType.SpineShoulder].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.Neck].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.SpineShoulder].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.Neck].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Neck].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Neck].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Neck].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        // Unlike the head-neck bone, this and all later bones use the plain radius
                        // with no ratio.
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Neck].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Neck].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.Neck].z, currentCylinder_radio, 10, cylinder_transparency);
                    }

                    // SpineShoulder to SpineMid bone, selection id 20. Selection color wins over
                    // the special color, which wins over the comparison-base color.
                    joinColor = currentBoneColor;
                    if (selected_bone == 20)
                        joinColor = jointColor_selected;
                    else if (dic_DrawBoneWithSpecialColor.ContainsKey(JointType.SpineShoulder))
                        joinColor = dic_DrawBoneWithSpecialColor[JointType.SpineShoulder];
                    else if (bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].compare_baseBone) {
                        // Marks this bone as the base bone of a comparison.
                        joinColor = Color.LightBlue;
                        // The flag is cleared as soon as it is used. The LightBlue color lasts
                        // only for this call unless something sets compare_baseBone again before
                        // the next one.
                        bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].compare_baseBone = false;
                    }

                    // Even a selected or LightBlue bone is drawn thin gray when its tracking test
                    // fails.
                    if (dic_Trans_3DJointPoint[JointType.SpineShoulder].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.SpineMid].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.SpineShoulder].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.SpineMid].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineMid].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineMid].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineMid].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineMid].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineMid].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineMid].z, currentCylinder_radio, 10, cylinder_transparency);
                    }

                    // SpineBase to SpineMid bone, selection id 1. Its special color is keyed by
                    // SpineMid.
                    joinColor = currentBoneColor;
                    if (selected_bone == 1)
                        joinColor = jointColor_selected;
                    else if (dic_DrawBoneWithSpecialColor.ContainsKey(JointType.SpineMid))
                        joinColor = dic_DrawBoneWithSpecialColor[JointType.SpineMid];

                    // Both spine joints are checked. If SpineBase is NotTracked, this bone is thin
                    // gray even though the hip position above was still stored.
                    if (dic_Trans_3DJointPoint[JointType.SpineBase].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.SpineMid].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.SpineBase].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.SpineMid].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineMid].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineMid].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineMid].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineMid].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineMid].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineMid].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // SpineShoulder to ShoulderRight bone, selection id 8. Its special color is
                    // keyed by ShoulderRight.
                    joinColor = currentBoneColor;
                    if (selected_bone == 8)
                        joinColor = jointColor_selected;
                    else if (dic_DrawBoneWithSpecialColor.ContainsKey(JointType.ShoulderRight))
                        joinColor = dic_DrawBoneWithSpecialColor[JointType.ShoulderRight];
                    // The same tracking rule applies to both shoulder bones.
                    if (dic_Trans_3DJointPoint[JointType.SpineShoulder].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.ShoulderRight].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.SpineShoulder].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.ShoulderRight].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderRight].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderRight].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // SpineShoulder to ShoulderLeft bone, selection id 4. Its special color is
                    // keyed by ShoulderLeft.
                    joinColor = currentBoneColor;
                    if (selected_bone == 4)
                        joinColor = jointColor_selected;
                    else if (dic_DrawBoneWithSpecialColor.ContainsKey(JointType.ShoulderLeft))
                        joinColor = dic_DrawBoneWithSpecialColor[JointType.ShoulderLeft];
                    // Thin gray if SpineShoulder or ShoulderLeft is NotTracked, or both are
                    // Inferred.
                    if (dic_Trans_3DJointPoint[JointType.SpineShoulder].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.ShoulderLeft].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.SpineShoulder].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.ShoulderLeft].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderLeft].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineShoulder].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderLeft].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // SpineBase to HipRight bone, selection id 16. Its special color is keyed by
                    // HipRight.
                    joinColor = currentBoneColor;
                    if (selected_bone == 16)
                        joinColor = jointColor_selected;
                    else if (dic_DrawBoneWithSpecialColor.ContainsKey(JointType.HipRight))
                        joinColor = dic_DrawBoneWithSpecialColor[JointType.HipRight];
                    // Tracking test for the right hip bone.
                    if (dic_Trans_3DJointPoint[JointType.SpineBase].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.HipRight].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.SpineBase].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.HipRight].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipRight].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipRight].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // SpineBase to HipLeft bone, selection id 12. Its special color is keyed by
                    // HipLeft.
                    joinColor = currentBoneColor;
                    if (selected_bone == 12)
                        joinColor = jointColor_selected;
                    else if (dic_DrawBoneWithSpecialColor.ContainsKey(JointType.HipLeft))
                        joinColor = dic_DrawBoneWithSpecialColor[JointType.HipLeft];
                    // Tracking test for the left hip bone.
                    if (dic_Trans_3DJointPoint[JointType.SpineBase].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.HipLeft].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.SpineBase].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.HipLeft].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipLeft].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.SpineBase].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipLeft].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // ShoulderRight to ElbowRight bone, selection id 9. Its special color is keyed
                    // by ElbowRight, the joint farther from the spine.
                    joinColor = currentBoneColor;
                    if (selected_bone == 9)
                        joinColor = jointColor_selected;
                    else if (dic_DrawBoneWithSpecialColor.ContainsKey(JointType.ElbowRight))
                        joinColor = dic_DrawBoneWithSpecialColor[JointType.ElbowRight];
                    // Thin gray if either arm joint is NotTracked or both are Inferred.
                    if (dic_Trans_3DJointPoint[JointType.ShoulderRight].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.ElbowRight].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.ShoulderRight].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.ElbowRight].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowRight].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowRight].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // ElbowRight to WristRight bone, selection id 10. Its special color is keyed
                    // by WristRight.
                    joinColor = currentBoneColor;
                    if (selected_bone == 10)
                        joinColor = jointColor_selected;
                    else if (dic_DrawBoneWithSpecialColor.ContainsKey(JointType.WristRight))
                        joinColor = dic_DrawBoneWithSpecialColor[JointType.WristRight];
                    // The endpoint order in this test does not matter, because the rule treats
                    // both joints the same way.
                    if (dic_Trans_3DJointPoint[JointType.WristRight].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.ElbowRight].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.WristRight].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.ElbowRight].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowRight].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowRight].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // WristRight to HandRight bone, selection id 11. Hand bones have no
                    // special-color lookup.
                    joinColor = currentBoneColor;
                    if (selected_bone == 11)
                        joinColor = jointColor_selected;
                    // Tracking test for the right hand bone.
                    if (dic_Trans_3DJointPoint[JointType.WristRight].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.HandRight].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.WristRight].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.HandRight].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandRight].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandRight].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // HandTipRight to HandRight bone, selection id 23. It has no special-color
                    // lookup.
                    joinColor = currentBoneColor;
                    if (selected_bone == 23)
                        joinColor = jointColor_selected;
                    // Thin gray if either hand joint is NotTracked or both are Inferred.
                    if (dic_Trans_3DJointPoint[JointType.HandTipRight].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.HandRight].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.HandTipRight].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.HandRight].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandTipRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandTipRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandTipRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandRight].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandTipRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandTipRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandTipRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandRight].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // Thumb bones are drawn only while PaintTumb_Flag is set. When it is off,
                    // selection ids 24 and 22 highlight nothing.
                    if(MainWindow.PaintTumb_Flag)
                    {
                        // WristRight to ThumbRight bone, selection id 24.
                        joinColor = currentBoneColor;
                        if (selected_bone == 24)
                            joinColor = jointColor_selected;
                        if (dic_Trans_3DJointPoint[JointType.WristRight].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.ThumbRight].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.WristRight].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.ThumbRight].TrackingState == TrackingState.Inferred))
                        {
                            _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ThumbRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ThumbRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ThumbRight].z, minCylinder_radio, 10, cylinder_transparency);
                        }
                        else
                        {
                            _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ThumbRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ThumbRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ThumbRight].z, currentCylinder_radio, 10, cylinder_transparency);
                        }
                    }
                    // ShoulderLeft to ElbowLeft bone, selection id 5. Its special color is keyed
                    // by ElbowLeft.
                    joinColor = currentBoneColor;
                    if (selected_bone == 5)
                        joinColor = jointColor_selected;
                    else if (dic_DrawBoneWithSpecialColor.ContainsKey(JointType.ElbowLeft))
                        joinColor = dic_DrawBoneWithSpecialColor[JointType.ElbowLeft];
                    // The tracking test names the shoulder first. The cylinder call below passes
                    // the elbow as its first endpoint.
                    if (dic_Trans_3DJointPoint[JointType.ShoulderLeft].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.ElbowLeft].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.ShoulderLeft].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.ElbowLeft].TrackingState == TrackingState.Inferred))
                    {
                        // The endpoints run ElbowLeft to ShoulderLeft, the reverse of the right
                        // arm. Both describe the same segment.
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderLeft].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ShoulderLeft].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // ElbowLeft to WristLeft bone, selection id 6. Its special color is keyed by
                    // WristLeft.
                    joinColor = currentBoneColor;
                    if (selected_bone == 6)
                        joinColor = jointColor_selected;
                    else if (dic_DrawBoneWithSpecialColor.ContainsKey(JointType.WristLeft))
                        joinColor = dic_DrawBoneWithSpecialColor[JointType.WristLeft];
                    if (dic_Trans_3DJointPoint[JointType.WristLeft].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.ElbowLeft].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.WristLeft].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.ElbowLeft].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowLeft].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ElbowLeft].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // HandLeft to WristLeft bone, selection id 7. It has no special-color lookup.
                    joinColor = currentBoneColor;
                    if (selected_bone == 7)
                        joinColor = jointColor_selected;
                    if (dic_Trans_3DJointPoint[JointType.HandLeft].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.WristLeft].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.HandLeft].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.WristLeft].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // HandTipLeft to HandLeft bone, selection id 21.
                    joinColor = currentBoneColor;
                    if (selected_bone == 21)
                        joinColor = jointColor_selected;
                    if (dic_Trans_3DJointPoint[JointType.HandTipLeft].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.HandLeft].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.HandTipLeft].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.HandLeft].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandTipLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandTipLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandTipLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandLeft].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandTipLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandTipLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandTipLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HandLeft].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // The left thumb uses the same PaintTumb_Flag gate as the right one.
                    if (MainWindow.PaintTumb_Flag)
                    {
                        joinColor = currentBoneColor;
                        if (selected_bone == 22)
                            joinColor = jointColor_selected;
                        if (dic_Trans_3DJointPoint[JointType.ThumbLeft].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.WristLeft].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.ThumbLeft].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.WristLeft].TrackingState == TrackingState.Inferred))
                        {
                            _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ThumbLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ThumbLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ThumbLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].z, minCylinder_radio, 10, cylinder_transparency);
                        }
                        else
                        {
                            _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ThumbLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ThumbLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.ThumbLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.WristLeft].z, currentCylinder_radio, 10, cylinder_transparency);
                        }
                    }
                    // KneeRight to HipRight bone, selection id 17. Its special color is keyed by
                    // KneeRight.
                    joinColor = currentBoneColor;
                    if (selected_bone == 17)
                        joinColor = jointColor_selected;
                    else if (dic_DrawBoneWithSpecialColor.ContainsKey(JointType.KneeRight))
                        joinColor = dic_DrawBoneWithSpecialColor[JointType.KneeRight];
                    if (dic_Trans_3DJointPoint[JointType.KneeRight].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.HipRight].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.KneeRight].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.HipRight].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipRight].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipRight].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // AnkleRight to KneeRight bone, selection id 18. Its special color is keyed by
                    // AnkleRight.
                    joinColor = currentBoneColor;
                    if (selected_bone == 18)
                        joinColor = jointColor_selected;
                    else if (dic_DrawBoneWithSpecialColor.ContainsKey(JointType.AnkleRight))
                        joinColor = dic_DrawBoneWithSpecialColor[JointType.AnkleRight];
                    if (dic_Trans_3DJointPoint[JointType.AnkleRight].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.KneeRight].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.AnkleRight].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.KneeRight].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeRight].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeRight].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // FootRight to AnkleRight bone, selection id 19. Foot bones have no
                    // special-color lookup.
                    joinColor = currentBoneColor;
                    if (selected_bone == 19)
                        joinColor = jointColor_selected;
                    if (dic_Trans_3DJointPoint[JointType.FootRight].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.AnkleRight].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.FootRight].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.AnkleRight].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.FootRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.FootRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.FootRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleRight].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.FootRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.FootRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.FootRight].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleRight].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleRight].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleRight].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // KneeLeft to HipLeft bone, selection id 13. Its special color is keyed by
                    // KneeLeft.
                    joinColor = currentBoneColor;
                    if (selected_bone == 13)
                        joinColor = jointColor_selected;
                    else if (dic_DrawBoneWithSpecialColor.ContainsKey(JointType.KneeLeft))
                        joinColor = dic_DrawBoneWithSpecialColor[JointType.KneeLeft];
                    if (dic_Trans_3DJointPoint[JointType.KneeLeft].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.HipLeft].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.KneeLeft].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.HipLeft].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipLeft].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.HipLeft].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // AnkleLeft to KneeLeft bone, selection id 14. Its special color is keyed by
                    // AnkleLeft.
                    joinColor = currentBoneColor;
                    if (selected_bone == 14)
                        joinColor = jointColor_selected;
                    else if (dic_DrawBoneWithSpecialColor.ContainsKey(JointType.AnkleLeft))
                        joinColor = dic_DrawBoneWithSpecialColor[JointType.AnkleLeft];
                    if (dic_Trans_3DJointPoint[JointType.AnkleLeft].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.KneeLeft].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.AnkleLeft].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.KneeLeft].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeLeft].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.KneeLeft].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                    // FootLeft to AnkleLeft bone, selection id 15. This is the last bone, so
                    // selection ids 1 through 24 each select exactly one bone.
                    joinColor = currentBoneColor;
                    if (selected_bone == 15)
                        joinColor = jointColor_selected;
                    if (dic_Trans_3DJointPoint[JointType.FootLeft].TrackingState == TrackingState.NotTracked || dic_Trans_3DJointPoint[JointType.AnkleLeft].TrackingState == TrackingState.NotTracked || (dic_Trans_3DJointPoint[JointType.FootLeft].TrackingState == TrackingState.Inferred && dic_Trans_3DJointPoint[JointType.AnkleLeft].TrackingState == TrackingState.Inferred))
                    {
                        _3D_geometric.Cylinder(jointColor_inferred, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.FootLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.FootLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.FootLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleLeft].z, minCylinder_radio, 10, cylinder_transparency);
                    }
                    else
                    {
                        _3D_geometric.Cylinder(joinColor, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.FootLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.FootLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.FootLeft].z, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleLeft].x, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleLeft].y, bodyJoint_sphereList.jointSphere_Access[SpheresList.JointType.AnkleLeft].z, currentCylinder_radio, 10, cylinder_transparency);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is only logged at Debug level. The method then goes on to the angle
                // drawing and the dictionary clear, so a failed bone pass still ends with an empty
                // special-color dictionary.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }

            // In universal-camera mode, the universal angle flag and sphere indices are used.
            // Otherwise the regular angle flag and indices are used. Only one of the two is ever
            // drawn.
            if (universalCamera && universal_flagAngle)
            {
                // The Euler angle between the two chosen spheres is computed first, so DrawAxis
                // can use it with the same view angles, resolution and kagami value.
                bodyJoint_sphereList.GetEulerAngle(universal_index_AngleSphere1, universal_index_AngleSphere2, angleX, angleY, resolution_w, resolution_h);
                bodyJoint_sphereList.DrawAxis(angleX, angleY, resolution_w, resolution_h, kagami);
            }
            else if (!universalCamera && flagAngle)
            {
                // Same as the universal path, but with the angle spheres that were highlighted
                // earlier.
                bodyJoint_sphereList.GetEulerAngle(index_AngleSphere1, index_AngleSphere2, angleX, angleY, resolution_w, resolution_h);
                bodyJoint_sphereList.DrawAxis(angleX, angleY, resolution_w, resolution_h, kagami);
            }
            // Runs on every call that reaches this point, whatever the bone mode, angle flags or
            // exceptions above.
            bodyJoint_sphereList.DrawBasicPlaneAngels_Bone(angleX, angleY, resolution_w, resolution_h, kagami);

            // Empties the per-screen special-color dictionary selected above, so a special bone
            // color lasts only one draw unless it is added again before the next call.
            dic_DrawBoneWithSpecialColor.Clear();
        }

    }
}
