/*
 * Draws a Kinect body as 24 cylinder bones joining its 25 joints, giving each well-tracked bone
 * its own grey level so the colour alone tells the bones apart. bodyDrawForPicking first copies
 * every joint into a local dictionary, optionally passing each position through
 * _3D_geometric.AngleCorrect_Floor with either MainWindow.Special_FloorPlane or the class's
 * floorClipPlane, as chosen by MainWindow flags. It then walks a fixed list of joint pairs. For
 * each pair it draws a thin black cylinder when either end is NotTracked or both ends are
 * Inferred; otherwise it draws a grey one, from 99 through 122, using
 * MainWindow.cylinderBoneRadio. All coordinates are multiplied by 10 before they reach
 * _3D_geometric.Cylinder.
 */
using OpenTK;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DRABEVEL
{
    partial class OpenTK_Body
    {
        /// <summary>
        /// Requires IRjoints to hold an entry for every one of the 25 joint types read below.
        /// Otherwise the dic indexer throws KeyNotFoundException, possibly after some bones have
        /// already been drawn. Nothing is returned; the only output is the sequence of Cylinder
        /// calls. Bones are issued in a fixed order: head and spine, shoulders, hips, right arm,
        /// left arm, right leg, left leg.
        /// </summary>
        private void bodyDrawForPicking(IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.Joint> IRjoints)
        {
            // Every coordinate passed to Cylinder is multiplied by this, so a joint at X = 0.35 is
            // passed as 3.5.
            int multiple = 10;

            // dic holds the positions actually drawn: the AngleCorrect_Floor result when a
            // correction flag is set, otherwise the sensor values exactly as given.
            Dictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.Joint> dic = new Dictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.Joint>();
            Dictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.Joint> dicRaw = new Dictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.Joint>();
            // ElementAt(i) picks the i-th pair in the dictionary's enumeration order. The loop
            // calls it several times per pass, and all those calls return the same pair as long as
            // IRjoints is not modified meanwhile. An empty IRjoints leaves dic empty, so the first
            // lookup further down throws.
            for (int i = 0; i < IRjoints.Count; i++)
            {
                // A fresh Joint is built so its position can be overwritten. Joint is a struct, so
                // this local is independent of the entry in IRjoints.
                Microsoft.Kinect.Joint j = new Microsoft.Kinect.Joint();
                j.JointType = IRjoints.ElementAt(i).Value.JointType;
                // The tracking state is copied unchanged; the bone branches below depend on it and
                // not on the corrected position.
                j.TrackingState = IRjoints.ElementAt(i).Value.TrackingState;
                // The position is converted to an OpenTK vector because AngleCorrect_Floor takes
                // and returns Vector3; the float components carry over as they are.
                OpenTK.Vector3 v = new OpenTK.Vector3(IRjoints.ElementAt(i).Value.Position.X,
                                               IRjoints.ElementAt(i).Value.Position.Y,
                                               IRjoints.ElementAt(i).Value.Position.Z);
                // Special_CameraAngle_Correct is tested first, so when both flags are set
                // MainWindow.Special_FloorPlane is used and floorClipPlane is ignored. With
                // neither flag set, v stays the raw sensor position. The flags are read again for
                // every joint.
                if (MainWindow.Special_CameraAngle_Correct)
                    v = _3D_geometric.AngleCorrect_Floor(v, MainWindow.Special_FloorPlane);
                else if (MainWindow.CameraAngle_Correct) v = _3D_geometric.AngleCorrect_Floor(v, floorClipPlane);
                // Writes the possibly corrected components back into the Joint; its JointType and
                // TrackingState set above are left as they are.
                j.Position.X = v.X;
                j.Position.Y = v.Y;
                j.Position.Z = v.Z;
                // Add stores a copy of the struct, so later changes to j do not reach the entry
                // held in dic. The keys come from a dictionary, so they cannot collide and Add
                // does not throw here.
                dic.Add(IRjoints.ElementAt(i).Key,j);

                j.Position.Y = IRjoints.ElementAt(i).Value.Position.Y;
                dicRaw.Add(IRjoints.ElementAt(i).Key, j);
            }

            //ボーン描画
            var studycolor = Color.FromArgb(99, 99, 99);
            // Used for every weakly tracked bone, whatever the bone. Unlike studycolor it never
            // changes, so black bones cannot be told apart by colour.
            var studycolor2 = Color.Black;
            // Eighth Cylinder argument for well-tracked bones. It is read once per call from
            // MainWindow.cylinderBoneRadio, so a change there takes effect on the next call.
            double rate = MainWindow.cylinderBoneRadio;
            // Fixed eighth Cylinder argument for weakly tracked bones, passed in the same slot as
            // rate.
            double rateSmall = 0.05;
            //HeadからNeckまで接続
            if (dic[Microsoft.Kinect.JointType.Head].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.Neck].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.Head].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                dic[Microsoft.Kinect.JointType.Neck].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // Weak branch. Because && binds tighter than ||, the test means NotTracked at
                // either end, or Inferred at both ends. Example: Head NotTracked with Neck Tracked
                // lands here; Head Inferred with Neck Tracked does not.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.Head].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.Head].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.Head].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.Neck].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.Neck].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.Neck].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else
            {
                // Well-tracked branch: both ends Tracked, or one Tracked and one Inferred. The
                // Head-Neck bone gets grey (99, 99, 99), set before the first test.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.Head].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.Head].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.Head].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.Neck].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.Neck].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.Neck].Position.Z * multiple,
                  rate, 10, 255);
            }
                // Steps the grey up by one for the next bone. The pattern continues to 122 for the
                // last bone, giving 24 distinct levels for 24 bones.
                studycolor = Color.FromArgb(100, 100, 100);
            //SpineShoulderからNeckまで接続
            if (dic[Microsoft.Kinect.JointType.SpineShoulder].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.Neck].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.SpineShoulder].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                dic[Microsoft.Kinect.JointType.Neck].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // Neck is also an end of the Head bone, so a NotTracked Neck sends both of its
                // bones to this thin black form in the same frame.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.Neck].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.Neck].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.Neck].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else
            {
                // Drawn in grey 100. Cylinder receives SpineShoulder first and Neck second, the
                // reverse of the Head-Neck call, which put the upper joint first.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.Neck].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.Neck].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.Neck].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 101 marks SpineShoulder-SpineMid. Only the grey call reads studycolor, so the
            // value set here is never seen if the next bone falls into the black branch.
            studycolor = Color.FromArgb(101, 101, 101);

            //SpineShoulderからSpineMidまで接続
            if (dic[Microsoft.Kinect.JointType.SpineShoulder].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.SpineMid].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.SpineShoulder].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                dic[Microsoft.Kinect.JointType.SpineMid].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // SpineShoulder is an end of four bones: Neck, SpineMid and both shoulders. Its
                // NotTracked state alone turns all four black and thin.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.SpineMid].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineMid].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineMid].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else
            {
                // Example with multiple = 10: SpineShoulder at (0, 0.4, 2) and SpineMid at (0,
                // 0.2, 2) are drawn from (0, 4, 20) to (0, 2, 20) in grey 101.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.SpineMid].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineMid].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineMid].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 102 marks SpineBase-SpineMid. Color.FromArgb with three equal components gives
            // alpha 255, so only the shared channel value differs between bones.
            studycolor = Color.FromArgb(102, 102, 102);

            //SpineBaseからSpineMidまで接続
            if (dic[Microsoft.Kinect.JointType.SpineBase].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.SpineMid].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.SpineBase].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                dic[Microsoft.Kinect.JointType.SpineMid].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // Both ends Inferred is enough for this branch even though neither is NotTracked.
                // SpineBase and SpineMid both Inferred lands here, while SpineBase Inferred with
                // SpineMid Tracked goes to the grey call.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.SpineMid].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineMid].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineMid].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 102 with rate. SpineMid belongs to two bones, this one and
                // SpineShoulder-SpineMid, and each test judges it again together with that bone's
                // other end.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.SpineMid].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineMid].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineMid].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 103 marks SpineShoulder-ShoulderRight, the first of the bones that attach a
            // limb to the spine.
            studycolor = Color.FromArgb(103, 103, 103);
            //SpineShoulderからShoulderRightまで接続
            if (dic[Microsoft.Kinect.JointType.SpineShoulder].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.ShoulderRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.SpineShoulder].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                dic[Microsoft.Kinect.JointType.ShoulderRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // A NotTracked ShoulderRight also turns ShoulderRight-ElbowRight black further
                // down, because that test reads the same dictionary entry.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderRight].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 103. The positions come from dic, so when floor correction is on this
                // cylinder sits in the same corrected frame as every other bone.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderRight].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 104 marks SpineShoulder-ShoulderLeft. Left and right get different levels, so a
            // mirrored pair of bones can still be told apart.
            studycolor = Color.FromArgb(104, 104, 104);
            //SpineShoulderからShoulderLeftまで接続
            if (dic[Microsoft.Kinect.JointType.SpineShoulder].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.ShoulderLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.SpineShoulder].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                dic[Microsoft.Kinect.JointType.ShoulderLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // rateSmall is fixed at 0.05 and does not depend on MainWindow.cylinderBoneRadio,
                // so weak bones do not follow that setting.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderLeft].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 104 with rate. If cylinderBoneRadio equals 0.05, the two branches pass the
                // same eighth argument and differ only in colour.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineShoulder].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderLeft].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 105 marks SpineBase-HipRight, the first of the two pelvis bones.
            studycolor = Color.FromArgb(105, 105, 105);
            //SpineBase-HipRightまで接続
            if (dic[Microsoft.Kinect.JointType.SpineBase].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.HipRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.SpineBase].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                dic[Microsoft.Kinect.JointType.HipRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // SpineBase is an end of three bones: SpineMid and both hips. Its NotTracked state
                // turns all three into the black form.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.HipRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HipRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HipRight].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 105. Example: SpineBase (0, -0.3, 2.1) and HipRight (0.08, -0.35, 2.1)
                // become (0, -3, 21) and (0.8, -3.5, 21) after scaling.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.HipRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HipRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HipRight].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 106 marks SpineBase-HipLeft. Every level from 99 to 122 lies within the 0 to
            // 255 range FromArgb accepts, so none of these assignments throws.
            studycolor = Color.FromArgb(106, 106, 106);
            //SpineBaseからHipLeftまで接続
            if (dic[Microsoft.Kinect.JointType.SpineBase].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.HipLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                dic[Microsoft.Kinect.JointType.SpineBase].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                dic[Microsoft.Kinect.JointType.HipLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // Mixed states: HipLeft Inferred with SpineBase NotTracked still lands here,
                // because a NotTracked end alone decides the branch.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.HipLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HipLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HipLeft].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 106. This is the last torso bone; the arms follow, right side first.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.SpineBase].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.HipLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HipLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HipLeft].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 107 marks ShoulderRight-ElbowRight. It starts the right arm, which takes levels
            // 107 through 111.
            studycolor = Color.FromArgb(107, 107, 107);
            //ShoulderRightからElbowRightまで
            if (dic[Microsoft.Kinect.JointType.ShoulderRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.ElbowRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.ShoulderRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.ElbowRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // Reached for the upper right arm when ShoulderRight or ElbowRight is NotTracked,
                // or both are Inferred. An Inferred elbow with a Tracked shoulder is not enough
                // and goes to the grey call.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.ShoulderRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowRight].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 107. The shoulder end reads the same dic entry as the
                // SpineShoulder-ShoulderRight bone, so the two cylinders meet at one scaled point.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.ShoulderRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowRight].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 108 marks the right forearm, WristRight-ElbowRight.
            studycolor = Color.FromArgb(108, 108, 108);
            //WristRightからElbowRight
            if (dic[Microsoft.Kinect.JointType.WristRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.ElbowRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.WristRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.ElbowRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // WristRight appears in three tests: elbow, hand and thumb. A NotTracked wrist
                // turns all three of those bones black.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowRight].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 108, with the wrist passed first and the elbow second.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowRight].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 109 marks WristRight-HandRight.
            studycolor = Color.FromArgb(109, 109, 109);
            //WristRightからHandRightまで
            if (dic[Microsoft.Kinect.JointType.WristRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.HandRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.WristRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.HandRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // A wrist Inferred together with a hand Inferred lands here. A wrist Inferred with
                // a hand Tracked draws grey 109 instead.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.HandRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HandRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HandRight].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else
            {
                // Grey 109. HandRight is also an end of the HandTipRight bone, so both bones share
                // this scaled hand point.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.HandRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HandRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HandRight].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 110 marks HandTipRight-HandRight.
            studycolor = Color.FromArgb(110, 110, 110);
            //HandTipRightからHandRightまで
            if (dic[Microsoft.Kinect.JointType.HandTipRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.HandRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.HandTipRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.HandRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // Thin black tip bone. Its colour matches every other weak bone, so a black
                // cylinder here cannot be traced back to the hand tip by colour.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.HandTipRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HandTipRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HandTipRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.HandRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HandRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HandRight].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 110, with the tip end passed first.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.HandTipRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HandTipRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HandTipRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.HandRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HandRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HandRight].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 111 marks WristRight-ThumbRight, the last right-arm bone.
            studycolor = Color.FromArgb(111, 111, 111);
            //WristRightからThumbRight
            if (dic[Microsoft.Kinect.JointType.WristRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.ThumbRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.WristRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.ThumbRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // The thumb bone starts from the wrist, not from HandRight. It is judged on
                // WristRight and ThumbRight alone, and HandRight's state has no effect here.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.ThumbRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ThumbRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ThumbRight].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else
            {
                // Grey 111. Example: WristRight (0.3, 0.1, 1.9) and ThumbRight (0.33, 0.12, 1.88)
                // are drawn from (3, 1, 19) to (3.3, 1.2, 18.8).
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.WristRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.ThumbRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ThumbRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ThumbRight].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 112 starts the left arm, which takes 112 through 116. It mirrors the right
            // arm's five bones, but this first one lists the elbow before the shoulder.
            studycolor = Color.FromArgb(112, 112, 112);
            //ElbowLeft-ShoulderLeft
            if (dic[Microsoft.Kinect.JointType.ElbowLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.ShoulderLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.ElbowLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.ShoulderLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // ShoulderLeft is also an end of SpineShoulder-ShoulderLeft, so a NotTracked left
                // shoulder turns both bones black.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.ElbowLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderLeft].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 112 with rate. The elbow is passed first and the shoulder second, the
                // reverse of the right upper-arm call.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.ElbowLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ShoulderLeft].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 113 marks WristLeft-ElbowLeft.
            studycolor = Color.FromArgb(113, 113, 113);
            //WristLeft-ElbowLeft
            if (dic[Microsoft.Kinect.JointType.WristLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.ElbowLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.WristLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.ElbowLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // Weak left forearm. For example, WristLeft NotTracked with ElbowLeft Tracked
                // lands here and is drawn thin and black.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowLeft].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else
            {
                // Grey 113, with the same endpoint order as the right forearm: wrist, then elbow.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ElbowLeft].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 114 marks HandLeft-WristLeft.
            studycolor = Color.FromArgb(114, 114, 114);
            //HandLeft-WristLeft
            if (dic[Microsoft.Kinect.JointType.HandLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.WristLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.HandLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.WristLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // The hand is tested before the wrist here. Swapping them would not change the
                // outcome, since the test treats its two joints the same way.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.HandLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HandLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HandLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 114, with the hand end first and the wrist second, opposite to the order
                // used for WristRight-HandRight.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.HandLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HandLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HandLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 115 marks HandTipLeft-HandLeft.
            studycolor = Color.FromArgb(115, 115, 115);
            //HandTipLeft-HandLeft
            if (dic[Microsoft.Kinect.JointType.HandTipLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.HandLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.HandTipLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.HandLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // Reached for HandTipLeft-HandLeft under the same weak-tracking rule. Colour and
                // eighth argument here match every weak bone; only the endpoints differ.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.HandTipLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HandTipLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HandTipLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.HandLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HandLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HandLeft].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 115, tip first. HandLeft is shared with HandLeft-WristLeft, so both
                // cylinders end at the same scaled point.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.HandTipLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HandTipLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HandTipLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.HandLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HandLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HandLeft].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 116 marks ThumbLeft-WristLeft, which closes the left arm.
            studycolor = Color.FromArgb(116, 116, 116);


            //ThumbLeft-WristLeft
            if (dic[Microsoft.Kinect.JointType.ThumbLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.WristLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.ThumbLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.WristLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // Like the right thumb, this is judged on the thumb and wrist only. HandLeft or
                // HandTipLeft being NotTracked has no effect on this bone.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.ThumbLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ThumbLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ThumbLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 116, with the thumb end passed first.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.ThumbLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.ThumbLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.ThumbLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.WristLeft].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 117 starts the right leg, which takes 117 through 119.
            studycolor = Color.FromArgb(117, 117, 117);
            //KneeRight-HipRight
            if (dic[Microsoft.Kinect.JointType.KneeRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.HipRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.KneeRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.HipRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // HipRight is also an end of SpineBase-HipRight, so a NotTracked right hip turns
                // the upper leg and that pelvis bone black together.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.KneeRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.KneeRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.KneeRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.HipRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HipRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HipRight].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 117, knee first and hip second. Example: KneeRight (0.1, -0.8, 2.0) and
                // HipRight (0.08, -0.35, 2.1) are scaled to (1, -8, 20) and (0.8, -3.5, 21).
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.KneeRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.KneeRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.KneeRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.HipRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HipRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HipRight].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 118 marks AnkleRight-KneeRight.
            studycolor = Color.FromArgb(118, 118, 118);
            //AnkleRight-KneeRight
            if (dic[Microsoft.Kinect.JointType.AnkleRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.KneeRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.AnkleRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.KneeRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // KneeRight appears in two tests, so a NotTracked knee turns both the thigh and
                // shin bones black.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.AnkleRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.KneeRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.KneeRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.KneeRight].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 118. The Y values come from dic, so they went through AngleCorrect_Floor
                // whenever a correction flag was set, rather than being the sensor's own values.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.AnkleRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.KneeRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.KneeRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.KneeRight].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 119 marks FootRight-AnkleRight, the last right-leg bone.
            studycolor = Color.FromArgb(119, 119, 119);
            //FootRight-AnkleRight
            if (dic[Microsoft.Kinect.JointType.FootRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.AnkleRight].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.FootRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.AnkleRight].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // An Inferred foot together with an Inferred ankle lands here. A Tracked ankle
                // with an Inferred foot stays grey.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.FootRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.FootRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.FootRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleRight].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 119, with the foot end passed first.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.FootRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.FootRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.FootRight].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleRight].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleRight].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleRight].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 120 starts the left leg, which takes 120 through 122 in the same knee-hip,
            // ankle-knee, foot-ankle order as the right leg.
            studycolor = Color.FromArgb(120, 120, 120);
            //KneeLeft-HipLeft
            if (dic[Microsoft.Kinect.JointType.KneeLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.HipLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.KneeLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.HipLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // HipLeft is also an end of SpineBase-HipLeft, so a NotTracked left hip turns both
                // bones black.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.KneeLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.KneeLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.KneeLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.HipLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HipLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HipLeft].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 120 with rate, knee first.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.KneeLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.KneeLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.KneeLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.HipLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.HipLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.HipLeft].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 121 marks AnkleLeft-KneeLeft.
            studycolor = Color.FromArgb(121, 121, 121);
            //AnkleLeft-KneeLeft
            if (dic[Microsoft.Kinect.JointType.AnkleLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.KneeLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.AnkleLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.KneeLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // Weak left shin. For example, AnkleLeft Inferred with KneeLeft Inferred lands
                // here even though neither is NotTracked.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.AnkleLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.KneeLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.KneeLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.KneeLeft].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 121, with the ankle first and the knee second.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.AnkleLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.KneeLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.KneeLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.KneeLeft].Position.Z * multiple,
                  rate, 10, 255);
            }
            // Grey 122, the final and highest level, marks FootLeft-AnkleLeft. studycolor is not
            // changed after this bone.
            studycolor = Color.FromArgb(122, 122, 122);
            //FootLeft-AnkleLeft
            if (dic[Microsoft.Kinect.JointType.FootLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.AnkleLeft].TrackingState == Microsoft.Kinect.TrackingState.NotTracked ||
                 dic[Microsoft.Kinect.JointType.FootLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred &&
                 dic[Microsoft.Kinect.JointType.AnkleLeft].TrackingState == Microsoft.Kinect.TrackingState.Inferred)
            {
                // With AnkleLeft NotTracked, both this bone and AnkleLeft-KneeLeft above are
                // black, because both tests read that entry.
                _3D_geometric.Cylinder(studycolor2,
                  dic[Microsoft.Kinect.JointType.FootLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.FootLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.FootLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleLeft].Position.Z * multiple,
                  rateSmall, 10, 255);
            }
            else {
                // Grey 122 with rate, foot first. This is the 24th cylinder: with every joint
                // Tracked the body shows 24 grey levels, and with none tracked it is 24 black
                // cylinders.
                _3D_geometric.Cylinder(studycolor,
                  dic[Microsoft.Kinect.JointType.FootLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.FootLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.FootLeft].Position.Z * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleLeft].Position.X * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleLeft].Position.Y * multiple,
                  dic[Microsoft.Kinect.JointType.AnkleLeft].Position.Z * multiple,
                  rate, 10, 255);
            }

        }
    }
}
