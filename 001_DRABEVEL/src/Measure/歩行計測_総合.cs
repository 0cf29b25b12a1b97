/*
 * Measures the knee angle for gait in two ways. The sphere-list overload passes hip, knee and
 * ankle to the bone comparison on the Z plane. The vector overload wraps the standard
 * implementation and returns 0 if it throws. The standard implementation first takes the unsigned
 * 3D angle between thigh and shank, then builds a side view: it turns the leg about the vertical
 * axis by the horizontal angle of the hip-to-hip line, flattens thigh and shank onto a plane of
 * constant X, and measures a signed angle there. It picks one of the two angles and can draw it as
 * an arc at the knee.
 */
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static DRABEVEL.Measure.GIR.Potential.QualitativeJudgment;
using Vector3 = OpenTK.Vector3;

namespace DRABEVEL.Measure
{
    class 歩行計測_総合 : 歩行計測_2019, MeasureControl
    {
       
        public 歩行計測_総合(string title, byte typeScreen, bool isAutoStop, bool isSpecialAutoStart, byte version = 2) : base(title, typeScreen, isAutoStop, isSpecialAutoStart, version)
        {
        }

        /// <summary>
        /// Hides the base Paint with new and only forwards to it, so a call through a base-typed
        /// reference reaches the base method directly.
        /// </summary>
        public new void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            base.Paint(sphereList, angleX, angleY, resolution_w, resolution_h, kagami);
        }

        /// <summary>
        /// ひざ横からの角度
        /// </summary>
        /// <returns>角度 (deg)</returns>
        public static double CheckAngle_Knee(SpheresList spheresList, Side side, bool paint, float angleX = 0, float angleY = 0, int resolution_w = 0, int resolution_h = 0, bool kagami = false)
        {
            // Side.Right selects the right-named joints, as 歩行計測_関節角度.CheckAngle_Knee does.
            // Despite its name, leftside is true for Side.Right and is passed as the right flag.
            bool leftside = side == Side.Right;//側面図だから反転
            JointType jHip = (leftside) ? JointType.HipRight : JointType.HipLeft,
                jKnee = (leftside) ? JointType.KneeRight : JointType.KneeLeft,
                jAnkle = (leftside) ? JointType.AnkleRight : JointType.AnkleLeft;
            // Compares the hip→knee bone with the knee→ankle bone on the plane chosen by
            // Key_XYZ.Z, and returns that call's result as the angle.
            return spheresList.DrawCompareBonesOnPlane((int)Key_XYZ.Z, (int)jHip, (int)jKnee, (int)jKnee, (int)jAnkle, angleX, angleY, resolution_w, resolution_h, kagami, leftside, paint, SpheresList.TypeOfAngleDivision._180, true, true);
        }

        /// <summary>
        /// 新たなCheckAngle_Kneeのバックアップ用
        /// </summary>
        /// <returns>膝の角度 0~180</returns>
        public static float CheckAngle_Knee(Vector3 pointKnee, Vector3 pointHip, Vector3 pointAnkle, Vector3 opositeHip, Side side, bool paint = true)
        {
            // Any exception is logged at Debug level and turned into 0, so a failure returns the
            // same value as a fully straight leg.
            try
            {
                return CheckAngle_Knee_3(pointKnee, pointHip, pointAnkle, opositeHip, side, paint);
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            return 0;
        }

        /// <summary>
        /// 標準実装
        /// </summary>
        /// <returns>膝の角度 0~180</returns>
        private static float CheckAngle_Knee_3(Vector3 pointKnee, Vector3 pointHip, Vector3 pointAnkle, Vector3 opositeHip, Side side, bool paint = true)
        {
            try
            {
                bool tcolSanko = false;
                Vector3 normalHipToKnee = Vector3.Normalize(pointHip - pointKnee);
                Vector3 normalKneeToHip = Vector3.Normalize(pointKnee - pointHip);
                Vector3 normalKneeToAnkle = Vector3.Normalize(pointAnkle - pointKnee);

                //作画用位置調整
                Vector3 posAngleDefault = pointKnee + normalKneeToHip * 1f;

                // This is the unsigned angle between the hip→knee direction (normalKneeToHip is
                // knee minus hip, despite its name) and the knee→ankle direction, from 0 to 180
                // degrees. For a straight leg both point the same way, the dot product is 1, and
                // the result is about 0; it grows as the knee bends.
                double kneeAngleDegree = (float)(Math.Acos(Vector3.Dot(normalKneeToHip, normalKneeToAnkle)) * 180 / (Math.PI));

                double rad = 0;

                // When pointHip is the joint of the named side, both branches give the same
                // direction, from the left hip toward the right hip.
                Vector3 ddddd = Vector3.Normalize(opositeHip - pointHip);
                if (side == Side.Right) ddddd = Vector3.Normalize(pointHip - opositeHip);
                // Dropping Y keeps only the horizontal heading of the hip line.
                Vector3 normalHHHHH = new Vector3(ddddd.X, 0, ddddd.Z);
                Vector3 xJiku = new Vector3(1, 0, 0);
                // For either side the arc is anchored at the right hip (pointHip on the right,
                // opositeHip on the left), so both legs use the same reference.
                if (side == Side.Right)
                {
                    rad = _3D_geometric.DrawArc_On_BasicPlaneAngle(pointHip, pointHip + xJiku, pointHip + normalHHHHH, MainWindow.axisLength, 3, 30, Math.PI, true, tcolSanko);
                }
                else
                {
                    rad = _3D_geometric.DrawArc_On_BasicPlaneAngle(opositeHip, opositeHip + xJiku, opositeHip + normalHHHHH, MainWindow.axisLength, 3, 30, Math.PI, true, tcolSanko);
                }

                // Rotation about the vertical Y axis by rad; Y coordinates are unchanged, only X
                // and Z turn.
                Matrix3 headChangeMatrix = new Matrix3
                (
                    new Vector3((float)Math.Cos(rad), 0, (float)Math.Sin(rad)),
                    new Vector3(0, 1, 0),
                    new Vector3(-(float)Math.Sin(rad), 0, (float)Math.Cos(rad))
                );

                // The rotation pivots on the world origin, so the joints also move away from where
                // the subject stands.
                Vector3 hip = pointHip * headChangeMatrix;
                Vector3 knee = pointKnee * headChangeMatrix;
                Vector3 ankle = pointAnkle * headChangeMatrix;
                // Shifting every joint by pointHip minus the rotated hip puts the hip back in
                // place, so the leg turns about a vertical line through the hip. Example: pointHip
                // (1,0,0) and rad of 90° give a rotated hip of (0,0,1); the shift (1,0,-1) returns
                // it to (1,0,0).
                Vector3 kankaku = pointHip - hip; //default
                kankaku.Normalize();
                float kyori = (float)_3D_geometric.CheckDistant(pointHip, hip);
                hip = hip + kankaku * kyori; ;
                knee = knee + kankaku * kyori; ;
                ankle = ankle + kankaku * kyori; ;
                if(tcolSanko == true)
                {
                    _3D_geometric.Sphere(Color.Red, hip.X, hip.Y, hip.Z, 0.05f, 10, 255);
                    _3D_geometric.Sphere(Color.Red, knee.X, knee.Y, knee.Z, 0.05f, 10, 255);
                    _3D_geometric.Cylinder(Color.Red, hip.X, hip.Y, hip.Z, knee.X, knee.Y, knee.Z, 0.05f, 10, 255);
                    _3D_geometric.Sphere(Color.Red, ankle.X, ankle.Y, ankle.Z, 0.05f, 10, 255);
                    _3D_geometric.Sphere(Color.Red, knee.X, knee.Y, knee.Z, 0.05f, 10, 255);
                    _3D_geometric.Cylinder(Color.Red, ankle.X, ankle.Y, ankle.Z, knee.X, knee.Y, knee.Z, 0.05f, 10, 255);
                }

                double kakudo = Math.PI;
                Vector3 normalB = new Vector3(knee.X - hip.X, knee.Y - hip.Y, knee.Z - hip.Z);
                normalB.Normalize();

                Vector3 normalC = new Vector3(ankle.X - knee.X, ankle.Y - knee.Y, ankle.Z - knee.Z);
                normalC.Normalize();

                Vector3 originPoint = knee;
                // Points 2 units along thigh and shank from the knee, with X replaced by the
                // knee's X, flatten both segments onto the plane X = knee.X, so only their Y and Z
                // take part in the side-view angle.
                Vector3 posAngleInputLine = knee + normalB * 2;
                posAngleInputLine.X = originPoint.X;
                Vector3 posAngleInputLine02 = knee + normalC * 2;
                posAngleInputLine02.X = originPoint.X;

                if (tcolSanko == true)
                {
                    _3D_geometric.Sphere(Color.Orange, posAngleInputLine.X, posAngleInputLine.Y, posAngleInputLine.Z, 0.1f, 10, 255);
                    _3D_geometric.Sphere(Color.Orange, originPoint.X, originPoint.Y, originPoint.Z, 0.1f, 10, 255);
                    _3D_geometric.Cylinder(Color.Orange, posAngleInputLine.X, posAngleInputLine.Y, posAngleInputLine.Z, originPoint.X, originPoint.Y, originPoint.Z, 0.05f, 10, 255);
                    _3D_geometric.Sphere(Color.Orange, posAngleInputLine02.X, posAngleInputLine02.Y, posAngleInputLine02.Z, 0.1f, 10, 255);
                    _3D_geometric.Sphere(Color.Orange, originPoint.X, originPoint.Y, originPoint.Z, 0.1f, 10, 255);
                    _3D_geometric.Cylinder(Color.Orange, posAngleInputLine02.X, posAngleInputLine02.Y, posAngleInputLine02.Z, originPoint.X, originPoint.Y, originPoint.Z, 0.05f, 10, 255);
                }

                // The value comes back in radians, as the conversion below shows.
                double f2 = _3D_geometric.DrawArc_On_BasicPlaneAngle(originPoint, posAngleInputLine, posAngleInputLine02
                           , 2f, 2, 50, kakudo, false, tcolSanko);

                // Negated and turned into degrees, so -0.5 rad becomes about +28.6°.
                f2 = -(float)(f2 * 180 / (Math.PI));

                // The signed side-view angle replaces the 3D angle when the leg is nearly straight
                // (below 10 degrees) or the side view gives a negative value, such as a knee bent
                // backward. In that case the result can fall outside 0 to 180.
                if(kneeAngleDegree<10 || f2<0)
                {
                    kneeAngleDegree = f2;
                }

                if (paint)
                {
                    // The arc is drawn at the original, unrotated joint positions, starting from a
                    // point 1 unit past the knee along hip→knee (the thigh's line extended).
                    _3D_geometric.Arc_line(pointKnee, posAngleDefault, pointAnkle, kneeAngleDegree, 1f, 50);
                }

                return (float)kneeAngleDegree;
            }
            catch (Exception ex)
            {
                // Errors in the geometry are logged at Debug level and give 0 instead of an angle.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            return 0;
        }

    }
}
