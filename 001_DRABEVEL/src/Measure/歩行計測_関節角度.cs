/*
 * Measures and draws lower-limb joint angles for a walking measurement. On screens where
 * typeScreen is nonzero, Paint draws hip angles against SpineBase, knee angles for both sides and
 * the angles at spheres 14 and 18, then always finishes with the base class Paint. The knee angle
 * is worked out in two ways. The SpheresList overload hands the side's hip, knee and ankle joint
 * indices to DrawCompareBonesOnPlane. The Vector3 overload goes through CheckAngle_Knee_3, which
 * takes the unsigned 3D thigh–shank angle and, in some cases, replaces it with a signed angle
 * measured after the leg is turned about Y to line up with the hip-to-hip line. Exceptions in the
 * Vector3 paths are logged at Debug level and become a result of 0.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Microsoft.Kinect;
using System.Diagnostics;
using System.Drawing;
using OpenTK;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// Extends the 歩行計測 walking display with angle overlays and also lists MeasureControl among its
    /// bases.
    /// </summary>
    class 歩行計測_関節角度 : 歩行計測, MeasureControl
    {
        /// <summary>
        /// Passes every argument to the base constructor unchanged; version defaults to 2.
        /// </summary>
        public 歩行計測_関節角度(string title, byte typeScreen, bool isAutoStop, bool isSpecialAutoStart, byte version = 2) : base(title, typeScreen, isAutoStop, isSpecialAutoStart, version) { }

        /// <summary>
        /// Declared with new, so it hides the base Paint: a call through a reference typed as 歩行計測
        /// reaches the base method and skips these overlays.
        /// </summary>
        new public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            // Overlays are drawn only for nonzero typeScreen, while base.Paint below runs for
            // every screen type.
            if (typeScreen != 0)
            {
                //左右後ろ
                sphereList.GetEulerAngle3(0, 20, angleX, angleY, resolution_w, resolution_h, true,
                    true, true, kagami, false, true, true, false);
                // Draws the left hip angle on a plane from the SpineBase, HipLeft and KneeLeft
                // joints, using the 180 angle division.
                double CheckAngle = sphereList.DrawCompareBonesOnPlane(2, 20, (int)JointType.SpineBase, (int)JointType.HipLeft, (int)JointType.KneeLeft, angleX, angleY, resolution_w, resolution_h, kagami, true, true, SpheresList.TypeOfAngleDivision._180, false, true);
                // Same hip measurement for the right side, with the right hip and knee joints.
                CheckAngle = sphereList.DrawCompareBonesOnPlane(2, 20, (int)JointType.SpineBase, (int)JointType.HipRight, (int)JointType.KneeRight, angleX, angleY, resolution_w, resolution_h, kagami, true, true, SpheresList.TypeOfAngleDivision._180, false, true);
                // paint is true, so both knee arcs are drawn; the returned angles are not kept
                // here.
                CheckAngle_Knee(sphereList, Side.Left, true, angleX, angleY, resolution_w, resolution_h, kagami);
                CheckAngle_Knee(sphereList, Side.Right, true, angleX, angleY, resolution_w, resolution_h, kagami);
                //足首
                double Angle_Y = sphereList.CheckAngle_Spheres(14, 13, 15);
                // The angle at sphere 14, between spheres 13 and 15, is drawn as an arc and
                // labelled at sphere 14. The N0 format rounds it to whole degrees, e.g. 87.6
                // prints as "88°".
                _3D_geometric.Arc_line(sphereList.GetPositionSphere(14), sphereList.GetPositionSphere(13), sphereList.GetPositionSphere(15), Angle_Y, 1, 50);
                _3D_geometric.DrawText2(sphereList.GetPositionSphere(14), String.Format("{0:N0}", Angle_Y) + "°", System.Drawing.Color.White, angleX, angleY, resolution_w, resolution_h, kagami);
                // Same arc and label for sphere 18, between spheres 17 and 19.
                Angle_Y = sphereList.CheckAngle_Spheres(18, 17, 19);
                _3D_geometric.Arc_line(sphereList.GetPositionSphere(18), sphereList.GetPositionSphere(17), sphereList.GetPositionSphere(19), Angle_Y, 1, 50);
                _3D_geometric.DrawText2(sphereList.GetPositionSphere(18), String.Format("{0:N0}", Angle_Y) + "°", System.Drawing.Color.White, angleX, angleY, resolution_w, resolution_h, kagami);
            }

            // Runs after the overlays, so base drawing is issued last.
            base.Paint(sphereList, angleX, angleY, resolution_w, resolution_h, kagami);
        }

        /// <summary>
        /// Picks the hip, knee and ankle indices for the side and measures the knee between the
        /// hip–knee bone and the knee–ankle bone, which share the knee index. paint decides whether
        /// anything is drawn. The view parameters default to zero/false for callers that only want
        /// the number.
        /// </summary>
        public static double CheckAngle_Knee(SpheresList spheresList, Side side, bool paint, float angleX = 0, float angleY = 0, int resolution_w = 0, int resolution_h = 0, bool kagami = false)
        {
            bool isRight = (side == Side.Right) ? true : false;
            int sideHipIndex = (int)(isRight ? JointType.HipRight : JointType.HipLeft);
            int sideKneeIndex = (int)(isRight ? JointType.KneeRight : JointType.KneeLeft);
            int sideAnkleIndex = (int)(isRight ? JointType.AnkleRight : JointType.AnkleLeft);
            return spheresList.DrawCompareBonesOnPlane(2, sideHipIndex, sideKneeIndex, sideKneeIndex, sideAnkleIndex,
                    angleX, angleY, resolution_w, resolution_h, kagami, isRight, paint, SpheresList.TypeOfAngleDivision._180, true, true);
        }

        //各座標から膝の折れ曲がり角度を取得
        public static float CheckAngle_Knee(Vector3 pointKnee, Vector3 pointHip, Vector3 pointAnkle, Vector3 opositeHip, Side side, bool paint = true)
        {
            // Any exception ends as a return of 0, so callers cannot tell a failure apart from a
            // reading of 0°.
            try
            {
                return CheckAngle_Knee_3(pointKnee, pointHip, pointAnkle, opositeHip, side, paint);
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
            return 0;
        }

        /// <summary>
        /// Computes the unsigned angle between the hip-to-knee direction and the knee-to-ankle
        /// direction and, when paint is set, draws it as an arc at the knee.
        /// </summary>
        private static float CheckAngle_Knee_1(Vector3 pointKnee, Vector3 pointHip, Vector3 pointAnkle, Vector3 opositeHip, Side side, bool paint = true)
        {
            try
            {
                Vector3 _VEC2 = Vector3.Normalize(pointHip - pointKnee);
                Vector3 _VEC1 = Vector3.Normalize(pointKnee - pointHip);
                Vector3 _VEC3 = Vector3.Normalize(pointAnkle - pointKnee);
                // Point one unit past the knee, continuing the hip-to-knee line; the arc starts
                // here.
                Vector3 thighZX = pointKnee + (_VEC1 * 1.0f);
                // acos of the dot product of two unit vectors gives 0° when the shank continues
                // the thigh's line and 90° at a right angle; e.g. dot 0.5 gives 60°.
                double myangle1 = (float)((Math.Acos(Vector3.Dot(_VEC1, _VEC3))) * (180 / Math.PI));

                if (paint)
                {
                    _3D_geometric.Arc_line(pointKnee, thighZX, pointAnkle, myangle1, 1, 50);
                }
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
            return 0.0f;
        }

        /// <summary>
        /// Measures a signed knee angle by first turning the leg about Y, then reading the
        /// thigh–shank angle in a YZ plane through the knee. Unlike CheckAngle_Knee_3, it always
        /// draws its marker spheres and cylinders.
        /// </summary>
        private static float CheckAngle_Knee_2(Vector3 pointKnee, Vector3 pointHip, Vector3 pointAnkle, Vector3 opositeHip, Side side, bool paint = true)
        {
            try
            {
                // Unit vector from knee to hip, later split into its YZ part and its XY part.
                Vector3 kneePos = Vector3.Normalize(pointHip - pointKnee);
                Vector3 kneeY = new Vector3(0, kneePos.Y, kneePos.Z);
                Vector3 kneeYBasePos = new Vector3(0, 1, 0);

                //ねじりが少ない側の角度の方を角度の元として解析に使う。
                double ZaxisAngle = _3D_geometric.DrawArc_On_BasicPlaneAngle(pointHip, (pointHip + kneeY), pointHip + kneeYBasePos, MainWindow.axisLength, 2, 30, Math.PI, false, paint);

                //矢状面
                Vector3 kneeX = new Vector3(kneePos.X, kneePos.Y, 0);
                // The XY projection is measured against +Y the same way. The one with the larger
                // magnitude is kept in ZaxisAngle and labelled at the hip as "F" (XY) or "L" (YZ).
                double xaxisAngle = _3D_geometric.DrawArc_On_BasicPlaneAngle(pointHip, (pointHip + kneeX), pointHip + kneeYBasePos, MainWindow.axisLength, 1, 30, Math.PI, false, paint);


                if (Math.Abs(xaxisAngle) > Math.Abs(ZaxisAngle))
                {
                    _3D_geometric.DrawText2(pointHip, "F" + xaxisAngle.ToString("N2"), System.Drawing.Color.Red, 0, 0, 0, 0, false);
                    ZaxisAngle = xaxisAngle;
                }
                else
                {
                    _3D_geometric.DrawText2(pointHip, "L" + ZaxisAngle.ToString("N2"), System.Drawing.Color.Red, 0, 0, 0, 0, false);
                }

                //Y軸回転角度
                double YaxisAngle = 0;
                // With a tilt magnitude of 0.4 or more, the Y rotation comes from the thigh's
                // horizontal direction against −Z. Below that, it comes from the hip-to-hip line
                // against +X.
                if (Math.Abs(ZaxisAngle) >= 0.4)
                {
                    kneePos = Vector3.Normalize(pointKnee - pointHip);
                    Vector3 kneeZX = new Vector3(kneePos.X, 0, kneePos.Z);
                    Vector3 kneeXBasePos = new Vector3(0, 0, -1);
                    YaxisAngle = _3D_geometric.DrawArc_On_BasicPlaneAngle(pointHip, (pointHip + kneeXBasePos), pointHip + kneeZX, MainWindow.axisLength, 3, 30, Math.PI, true, paint);
                }
                else
                {
                    // For Left this is opositeHip − pointHip, and for Right it is pointHip −
                    // opositeHip. If opositeHip is the other hip, both give the left-to-right hip
                    // direction.
                    Vector3 hipPos = Vector3.Normalize(opositeHip - pointHip);
                    if (side == Side.Right)
                    {
                        hipPos = Vector3.Normalize(pointHip - opositeHip);
                    }
                    Vector3 hipZX = new Vector3(hipPos.X, 0, hipPos.Z);
                    Vector3 hipXBasePos = new Vector3(1, 0, 0);
                    if (side == Side.Left)
                    {
                        // The left side anchors the arc at its own hip and the right side at the
                        // opposite hip, so the arc sits at the same hip on both sides.
                        YaxisAngle = _3D_geometric.DrawArc_On_BasicPlaneAngle(pointHip, (pointHip + hipXBasePos), pointHip + hipZX, MainWindow.axisLength, 3, 30, Math.PI, true, paint);
                    }
                    else
                    {
                        YaxisAngle = _3D_geometric.DrawArc_On_BasicPlaneAngle(opositeHip, (opositeHip + hipXBasePos), opositeHip + hipZX, MainWindow.axisLength, 3, 30, Math.PI, true, paint);
                    }
                }

                //Y軸回転マトリクス
                Matrix3 YRotMatrixRight = new Matrix3(
                    new Vector3((float)Math.Cos(YaxisAngle), 0, (float)Math.Sin(YaxisAngle)),
                    new Vector3(0, 1, 0),
                    new Vector3((float)-Math.Sin(YaxisAngle), 0, (float)Math.Cos(YaxisAngle))
                );

                // A row vector times this matrix rotates about the Y axis through the origin, so
                // all three points move as well as turn.
                Vector3 hip = (pointHip * YRotMatrixRight);
                Vector3 knee = (pointKnee * YRotMatrixRight);
                Vector3 ankle = (pointAnkle * YRotMatrixRight);

                // Offset from the rotated hip back to the original hip. Adding it at full length
                // to every point puts the hip back on pointHip, so the leg turns in place.
                Vector3 xAxis = pointHip - hip;
                xAxis.Normalize();
                float distance = (float)_3D_geometric.CheckDistant(pointHip, hip);
                hip += (xAxis * distance);
                knee += (xAxis * distance);
                ankle += (xAxis * distance);
                {
                    //同一平面
                    //そらし
                    _3D_geometric.Sphere(System.Drawing.Color.Red, hip.X, hip.Y, hip.Z, 0.05f, 10, 255);
                    // Debug geometry: red spheres and cylinders show the rotated thigh and shank.
                    _3D_geometric.Sphere(System.Drawing.Color.Red, knee.X, knee.Y, knee.Z, 0.05f, 10, 255);
                    _3D_geometric.Cylinder(System.Drawing.Color.Red, hip.X, hip.Y, hip.Z, knee.X, knee.Y, knee.Z, 0.05f, 10, 255);

                    _3D_geometric.Sphere(System.Drawing.Color.Red, ankle.X, ankle.Y, ankle.Z, 0.05f, 10, 255);
                    _3D_geometric.Sphere(System.Drawing.Color.Red, knee.X, knee.Y, knee.Z, 0.05f, 10, 255);
                    _3D_geometric.Cylinder(System.Drawing.Color.Red, ankle.X, ankle.Y, ankle.Z, knee.X, knee.Y, knee.Z, 0.05f, 10, 255);
                }

                //矢状面
                double BaseRot = Math.PI;
                // Unit thigh and shank directions of the rotated leg.
                Vector3 _vec1 = new Vector3(knee.X - hip.X, knee.Y - hip.Y, knee.Z - hip.Z);
                _vec1.Normalize();
                Vector3 _vec2 = new Vector3(ankle.X - knee.X, ankle.Y - knee.Y, ankle.Z - knee.Z);
                _vec2.Normalize();
                Vector3 mypoint1 = knee;
                // Both end points lie 2 units from the knee and take the knee's X, which flattens
                // them into the YZ plane through the knee.
                Vector3 mypoint2 = knee + (_vec1 * 2.0f);
                mypoint2.X = mypoint1.X;
                Vector3 mypoint3 = knee + (_vec2 * 2.0f);
                mypoint3.X = mypoint1.X;
                {
                    _3D_geometric.Sphere(System.Drawing.Color.Orange, mypoint2.X, mypoint2.Y, mypoint2.Z, 0.1f, 10, 255);
                    _3D_geometric.Sphere(System.Drawing.Color.Orange, mypoint1.X, mypoint1.Y, mypoint1.Z, 0.1f, 10, 255);
                    _3D_geometric.Cylinder(System.Drawing.Color.Orange, mypoint2.X, mypoint2.Y, mypoint2.Z, mypoint1.X, mypoint1.Y, mypoint1.Z, 0.05f, 10, 255);

                    _3D_geometric.Sphere(System.Drawing.Color.Orange, mypoint3.X, mypoint3.Y, mypoint3.Z, 0.1f, 10, 255);
                    _3D_geometric.Sphere(System.Drawing.Color.Orange, mypoint1.X, mypoint1.Y, mypoint1.Z, 0.1f, 10, 255);
                    _3D_geometric.Cylinder(System.Drawing.Color.Orange, mypoint3.X, mypoint3.Y, mypoint3.Z, mypoint1.X, mypoint1.Y, mypoint1.Z, 0.05f, 10, 255);
                }
                // Angle in that plane with a base rotation of π. The next line converts it from
                // radians to degrees and flips the sign; e.g. 0.5 gives −28.6.
                double xAxis_Angle = _3D_geometric.DrawArc_On_BasicPlaneAngle(mypoint1, mypoint2, mypoint3, 2, 2, 50, BaseRot, false, paint);
                xAxis_Angle = -(float)(xAxis_Angle * (180 / Math.PI));
                return (float)xAxis_Angle;
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
            return 0f;
        }

        /// <summary>
        /// Takes the unsigned 3D knee angle. When that angle is small or the leg bends backward in
        /// the sagittal plane, it replaces it with the signed sagittal angle. paint controls only
        /// the final arc.
        /// </summary>
        private static float CheckAngle_Knee_3(Vector3 pointKnee, Vector3 pointHip, Vector3 pointAnkle, Vector3 opositeHip, Side side, bool paint = true)
        {
            try
            {
                // Held false, so the intermediate arcs and the red and orange markers are not
                // drawn.
                bool paintarc = false;
                //横状面の角度を取得
                Vector3 _VEC2 = Vector3.Normalize(pointHip - pointKnee);
                Vector3 _VEC1 = Vector3.Normalize(pointKnee - pointHip);
                Vector3 _VEC3 = Vector3.Normalize(pointAnkle - pointKnee);
                Vector3 thighZX = pointKnee + (_VEC1 * 1.0f);
                // Unsigned angle in degrees, from 0 to 180, between the thigh direction and the
                // shank direction.
                double TotalAngle = (float)((Math.Acos(Vector3.Dot(_VEC1, _VEC3))) * (180 / Math.PI));

                double BaseAngle = 0;
                // Builds the left-to-right hip line in the same way as CheckAngle_Knee_2.
                Vector3 hipPos = Vector3.Normalize(opositeHip - pointHip);
                if (side == Side.Right)
                {
                    hipPos = Vector3.Normalize(pointHip - opositeHip);
                }
                Vector3 hipZX = new Vector3(hipPos.X, 0, hipPos.Z);
                Vector3 hipXBasePos = new Vector3(1, 0, 0);
                if (side == Side.Left)
                {
                    // Rotation angle of the hip line's horizontal part from +X; it becomes the Y
                    // rotation below.
                    BaseAngle = _3D_geometric.DrawArc_On_BasicPlaneAngle(pointHip, (pointHip + hipXBasePos), pointHip + hipZX, MainWindow.axisLength, 3, 30, Math.PI, true, paintarc);
                }
                else
                {
                    BaseAngle = _3D_geometric.DrawArc_On_BasicPlaneAngle(opositeHip, (opositeHip + hipXBasePos), opositeHip + hipZX, MainWindow.axisLength, 3, 30, Math.PI, true, paintarc);
                }

                //Y軸回転マトリクス
                Matrix3 YRotMatrixRight = new Matrix3(
                    new Vector3((float)Math.Cos(BaseAngle), 0, (float)Math.Sin(BaseAngle)),
                    new Vector3(0, 1, 0),
                    new Vector3((float)-Math.Sin(BaseAngle), 0, (float)Math.Cos(BaseAngle))
                );

                // Turns the leg so the hip line lines up with the X axis, which puts the leg's
                // bend into the YZ plane.
                Vector3 Zhip = (pointHip * YRotMatrixRight);
                Vector3 Zknee = (pointKnee * YRotMatrixRight);
                Vector3 Zankle = (pointAnkle * YRotMatrixRight);

                // Moves the rotated points so the rotated hip lands back on pointHip.
                Vector3 xAxis = pointHip - Zhip;
                xAxis.Normalize();
                float distance = (float)_3D_geometric.CheckDistant(pointHip, Zhip);
                Zhip += (xAxis * distance);
                Zknee += (xAxis * distance);
                Zankle += (xAxis * distance);
                if (paintarc)
                {
                    //同一平面
                    //そらし
                    _3D_geometric.Sphere(System.Drawing.Color.Red, Zhip.X, Zhip.Y, Zhip.Z, 0.05f, 10, 255);
                    _3D_geometric.Sphere(System.Drawing.Color.Red, Zknee.X, Zknee.Y, Zknee.Z, 0.05f, 10, 255);
                    _3D_geometric.Cylinder(System.Drawing.Color.Red, Zhip.X, Zhip.Y, Zhip.Z, Zknee.X, Zknee.Y, Zknee.Z, 0.05f, 10, 255);

                    _3D_geometric.Sphere(System.Drawing.Color.Red, Zankle.X, Zankle.Y, Zankle.Z, 0.05f, 10, 255);
                    _3D_geometric.Sphere(System.Drawing.Color.Red, Zknee.X, Zknee.Y, Zknee.Z, 0.05f, 10, 255);
                    _3D_geometric.Cylinder(System.Drawing.Color.Red, Zankle.X, Zankle.Y, Zankle.Z, Zknee.X, Zknee.Y, Zknee.Z, 0.05f, 10, 255);
                }

                //矢状面
                double BaseRot = Math.PI;
                // Thigh and shank unit directions of the aligned leg.
                Vector3 _vec1 = new Vector3(Zknee.X - Zhip.X, Zknee.Y - Zhip.Y, Zknee.Z - Zhip.Z);
                _vec1.Normalize();
                Vector3 _vec2 = new Vector3(Zankle.X - Zknee.X, Zankle.Y - Zknee.Y, Zankle.Z - Zknee.Z);
                _vec2.Normalize();
                Vector3 mypoint1 = Zknee;
                // X is forced to the knee's X so that the angle below is measured in the YZ plane
                // only.
                Vector3 mypoint2 = Zknee + (_vec1 * 2.0f);
                mypoint2.X = mypoint1.X;
                Vector3 mypoint3 = Zknee + (_vec2 * 2.0f);
                mypoint3.X = mypoint1.X;
                if (paintarc)
                {
                    _3D_geometric.Sphere(System.Drawing.Color.Orange, mypoint2.X, mypoint2.Y, mypoint2.Z, 0.1f, 10, 255);
                    _3D_geometric.Sphere(System.Drawing.Color.Orange, mypoint1.X, mypoint1.Y, mypoint1.Z, 0.1f, 10, 255);
                    _3D_geometric.Cylinder(System.Drawing.Color.Orange, mypoint2.X, mypoint2.Y, mypoint2.Z, mypoint1.X, mypoint1.Y, mypoint1.Z, 0.05f, 10, 255);

                    _3D_geometric.Sphere(System.Drawing.Color.Orange, mypoint3.X, mypoint3.Y, mypoint3.Z, 0.1f, 10, 255);
                    _3D_geometric.Sphere(System.Drawing.Color.Orange, mypoint1.X, mypoint1.Y, mypoint1.Z, 0.1f, 10, 255);
                    _3D_geometric.Cylinder(System.Drawing.Color.Orange, mypoint3.X, mypoint3.Y, mypoint3.Z, mypoint1.X, mypoint1.Y, mypoint1.Z, 0.05f, 10, 255);
                }
                // Signed sagittal angle, returned in radians and converted to degrees with its
                // sign flipped on the next line.
                double xAxis_Angle = _3D_geometric.DrawArc_On_BasicPlaneAngle(mypoint1, mypoint2, mypoint3, 2, 2, 50, BaseRot, false, paintarc);
                xAxis_Angle = -(float)(xAxis_Angle * (180 / Math.PI));

                //押し引き
                if (TotalAngle < 10 || xAxis_Angle < 0)
                {
                    // The signed value is used when the 3D angle is under 10° or the sagittal
                    // angle is negative. E.g. TotalAngle 35 with −5 gives −5, TotalAngle 6 with 4
                    // gives 4, and TotalAngle 35 with 30 keeps 35.
                    TotalAngle = xAxis_Angle;
                }

                //描画
                if (paint)
                {
                    // The arc runs from the point past the knee on the thigh line to the ankle,
                    // using the angle that was chosen.
                    _3D_geometric.Arc_line(pointKnee, thighZX, pointAnkle, TotalAngle, 1, 50);
                }
                return (float)TotalAngle;
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
            return 0f;
        }
    }
}
