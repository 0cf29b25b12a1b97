/*
 * Draws two columns of body measurements onto a WPF DrawingContext, one per body side, and copies
 * every value it draws into a shared static struct that can be written to and read back from a
 * binary file. Paint builds a joint dictionary from nine 2D points when at least nine exist, and
 * otherwise takes one Kinect body's joints. It then calls DrawInfoBlock twice, with the kagami
 * flag deciding which side sits at which screen edge. DrawInfoBlock turns vertical gaps, widths
 * and left-right height gaps into centimetre figures and overwrites the matching fields of
 * current_2D_YDistantsInfo on each call. A later Save_2D_YDistantsInfo therefore stores whatever
 * the most recent Paint produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Microsoft.Kinect;
using OpenTK;

using System.Diagnostics;
using System.IO;

namespace DRABEVEL
{
    /// <summary>
    /// Instance state is only the layout size and margins. The measurement record is static, so
    /// every instance writes into the same struct.
    /// </summary>
    class _2D_YDistantsDisplay
    {
        /// <summary>
        /// Marked Serializable because BinaryFormatter needs it. Every field holds a
        /// joint-coordinate value multiplied by 100, in the unit the screen labels as cm.
        /// </summary>
        [System.Serializable]
        public struct _2D_YDistantsInfo
        { 
            /// <summary>
            /// Despite the Neck names, both NeckAnkle and NeckHip are measured from the Head joint,
            /// here Head Y minus AnkleLeft Y. The four per-side fields are set to 0 whenever one of
            /// their joints is not tracked.
            /// </summary>
            public float LeftSide_NeckAnkle;
            public float LeftSide_NeckHip;
            public float LeftSide_HipKnee;
            public float LeftSide_KneeAnkle;

            public float RightSide_NeckAnkle;
            public float RightSide_NeckHip;
            public float RightSide_HipKnee;
            public float RightSide_KneeAnkle;

            /// <summary>
            /// ShoulderWidth is written only by the left-side block and PelvicWidth only by the
            /// right-side block. Paint draws both blocks on each call, so both get set.
            /// </summary>
            public float ShoulderWidth;
            public float PelvicWidth;

            /// <summary>
            /// The four Diference fields are the left joint's Y minus the right joint's Y, times
            /// 100, so they are positive when the left joint has the larger Y. Unlike the per-side
            /// fields they are not reset when a joint is untracked and keep their last value.
            /// </summary>
            public float ShoulderDiference;
            public float HipDiference;
            public float KneeDiference;
            public float AnkleDiference;
        }

        /// <summary>
        /// Allows only the measurement struct to be read back from a file
        /// </summary>
        private sealed class InfoBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Matches only on the struct's full type name and ignores the assembly name. Any other
            /// type named in the file throws SerializationException, which Load_2D_YDistantsInfo
            /// catches and logs before returning an all-zero struct.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(_2D_YDistantsInfo).FullName)
                    return typeof(_2D_YDistantsInfo);

                throw new System.Runtime.Serialization.SerializationException("Unexpected type: " + typeName);
            }
        }

        /// <summary>
        /// Written by DrawInfoBlock and read by Save_2D_YDistantsInfo. Load_2D_YDistantsInfo
        /// returns its result and does not assign it here, so the caller must store a loaded value
        /// itself.
        /// </summary>
        public static _2D_YDistantsInfo current_2D_YDistantsInfo;

        /// <summary>
        /// Returns true after a successful write. Any exception, including a missing folder, is
        /// logged at Debug level and turns into false.
        /// </summary>
        public static bool Save_2D_YDistantsInfo(string folderName)
        {          
            try
            {
                // The file name is fixed and identical to the one Load_2D_YDistantsInfo reads, so
                // each folder holds at most one saved record.
                string path = System.IO.Path.Combine(folderName, "_2D_YDistantsInfo.inf");
                // FileMode.Create replaces an existing file, so the previous save in that folder
                // is overwritten.
                FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter inf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                inf.Serialize(fs, current_2D_YDistantsInfo);
                fs.Close();
                return true;

            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return false;
            }
        }

        /// <summary>
        /// Returns a zeroed struct when the file does not exist or when reading fails, so callers
        /// cannot tell "no file" from "all measurements zero".
        /// </summary>
        public static _2D_YDistantsInfo Load_2D_YDistantsInfo(string folderName)
        {
            _2D_YDistantsInfo value = new _2D_YDistantsInfo();
            try
            {
                string path = System.IO.Path.Combine(folderName, "_2D_YDistantsInfo.inf");

                if (!System.IO.File.Exists(path))
                    return value;

                StreamReader read = null;
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter desiralizer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The binder limits deserialization to the measurement struct (see InfoBinder).
                desiralizer.Binder = new InfoBinder();

                read = new StreamReader(path);
                // The StreamReader serves only to open the file; the formatter reads the
                // underlying stream directly. The cast throws if the stored object is not this
                // struct, and that exception lands in the catch below.
                value = (_2D_YDistantsInfo)desiralizer.Deserialize(read.BaseStream);
                read.Close();

                return value;
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return value;
            }
        }
        /// <summary>
        /// Horizontal inset of both text columns from their screen edges. TopMarging is the y of
        /// each column's title.
        /// </summary>
        private int SideMarging = 20;
        private int TopMarging = 20;
        /// <summary>
        /// displayWidth positions the right-hand column; both values come from the constructor.
        /// </summary>
        private int displayWidth, displayHeigt;

        public _2D_YDistantsDisplay(int displayWidth, int displayHeigt)
        {
            this.displayHeigt = displayHeigt;
            this.displayWidth = displayWidth;
        }

        /// <summary>
        /// kagami defaults to true and controls both which 2D point feeds each left/right joint and
        /// which side's column is drawn on the left edge. activeBody is used only when the 2D
        /// points are not.
        /// </summary>
        public void Paint(DrawingContext dc, int activeBody, Microsoft.Kinect.Vector4 floorClipPlane, List< IReadOnlyDictionary<JointType, Joint>>  listOfjoints, _2D_CoordinatePoints _2D_Points, bool kagami = true)
        {
            // Points 0..8 are read as head, then shoulder, hip, knee and ankle pairs. With kagami
            // true, point 1 becomes ShoulderLeft and point 2 ShoulderRight; with kagami false each
            // pair is swapped, so point 1 becomes ShoulderRight.
            if (_2D_Points.getNumberOf2DPoint() >= 9)
            {
                // Holds exactly the nine joints that DrawInfoBlock indexes, so none of its
                // dictionary lookups can miss a key.
                Dictionary<JointType, Joint> _2d_joints = new Dictionary<JointType, Joint>();

                Joint _2DJoint = new Joint();
                _2DJoint.JointType = JointType.Head;
                OpenTK.Vector3 _2DCord = _2D_Points.getPointCoordinates(0);
                _2DJoint.Position.X = _2DCord.X;
                _2DJoint.Position.Y = _2DCord.Y;
                _2DJoint.Position.Z = _2DCord.Z;
                // Each 2D joint is marked Tracked, so every measurement in both blocks is computed
                // rather than shown as not tracked.
                _2DJoint.TrackingState = TrackingState.Tracked;
                _2d_joints.Add(JointType.Head, _2DJoint);

                _2DJoint = new Joint();
                _2DJoint.JointType = JointType.ShoulderLeft;
                _2DCord = _2D_Points.getPointCoordinates(1);
                if (!kagami) _2DCord = _2D_Points.getPointCoordinates(2);
                _2DJoint.Position.X = _2DCord.X;
                _2DJoint.Position.Y = _2DCord.Y;
                _2DJoint.Position.Z = _2DCord.Z;
                _2DJoint.TrackingState = TrackingState.Tracked;
                _2d_joints.Add(JointType.ShoulderLeft, _2DJoint);

                _2DJoint = new Joint();
                _2DJoint.JointType = JointType.ShoulderRight;
                _2DCord = _2D_Points.getPointCoordinates(2);
                if (!kagami) _2DCord = _2D_Points.getPointCoordinates(1);
                _2DJoint.Position.X = _2DCord.X;
                _2DJoint.Position.Y = _2DCord.Y;
                _2DJoint.Position.Z = _2DCord.Z;
                _2DJoint.TrackingState = TrackingState.Tracked;
                _2d_joints.Add(JointType.ShoulderRight, _2DJoint);

                _2DJoint = new Joint();
                _2DJoint.JointType = JointType.HipLeft;
                _2DCord = _2D_Points.getPointCoordinates(3);
                if (!kagami) _2DCord = _2D_Points.getPointCoordinates(4);
                _2DJoint.Position.X = _2DCord.X;
                _2DJoint.Position.Y = _2DCord.Y;
                _2DJoint.Position.Z = _2DCord.Z;
                _2DJoint.TrackingState = TrackingState.Tracked;
                _2d_joints.Add(JointType.HipLeft, _2DJoint);

                _2DJoint = new Joint();
                _2DJoint.JointType = JointType.HipRight;
                _2DCord = _2D_Points.getPointCoordinates(4);
                if (!kagami) _2DCord = _2D_Points.getPointCoordinates(3);
                _2DJoint.Position.X = _2DCord.X;
                _2DJoint.Position.Y = _2DCord.Y;
                _2DJoint.Position.Z = _2DCord.Z;
                _2DJoint.TrackingState = TrackingState.Tracked;
                _2d_joints.Add(JointType.HipRight, _2DJoint);

                _2DJoint = new Joint();
                _2DJoint.JointType = JointType.KneeLeft;
                _2DCord = _2D_Points.getPointCoordinates(5);
                if (!kagami) _2DCord = _2D_Points.getPointCoordinates(6);
                _2DJoint.Position.X = _2DCord.X;
                _2DJoint.Position.Y = _2DCord.Y;
                _2DJoint.Position.Z = _2DCord.Z;
                _2DJoint.TrackingState = TrackingState.Tracked;
                _2d_joints.Add(JointType.KneeLeft, _2DJoint);

                _2DJoint = new Joint();
                _2DJoint.JointType = JointType.KneeRight;
                _2DCord = _2D_Points.getPointCoordinates(6);
                if (!kagami) _2DCord = _2D_Points.getPointCoordinates(5);
                _2DJoint.Position.X = _2DCord.X;
                _2DJoint.Position.Y = _2DCord.Y;
                _2DJoint.Position.Z = _2DCord.Z;
                _2DJoint.TrackingState = TrackingState.Tracked;
                _2d_joints.Add(JointType.KneeRight, _2DJoint);

                _2DJoint = new Joint();
                _2DJoint.JointType = JointType.AnkleLeft;
                _2DCord = _2D_Points.getPointCoordinates(7);
                if (!kagami) _2DCord = _2D_Points.getPointCoordinates(8);
                _2DJoint.Position.X = _2DCord.X;
                _2DJoint.Position.Y = _2DCord.Y;
                _2DJoint.Position.Z = _2DCord.Z;
                _2DJoint.TrackingState = TrackingState.Tracked;
                _2d_joints.Add(JointType.AnkleLeft, _2DJoint);

                _2DJoint = new Joint();
                _2DJoint.JointType = JointType.AnkleRight;
                _2DCord = _2D_Points.getPointCoordinates(8);
                if (!kagami) _2DCord = _2D_Points.getPointCoordinates(7);
                _2DJoint.Position.X = _2DCord.X;
                _2DJoint.Position.Y = _2DCord.Y;
                _2DJoint.Position.Z = _2DCord.Z;
                _2DJoint.TrackingState = TrackingState.Tracked;
                _2d_joints.Add(JointType.AnkleRight, _2DJoint);


                // With kagami true the body's left side is drawn at the left screen edge. With it
                // false the right side takes the left edge, which keeps each column beside the
                // matching half of a mirrored or unmirrored image.
                if (kagami)
                {
                    DrawInfoBlock(dc, Side.Left, _2d_joints, SideMarging, TextAlignment.Left, floorClipPlane);
                    // Right alignment with no maximum width makes the text end at xPoint, so with
                    // displayWidth 1920 the column's right edge sits at 1900.
                    DrawInfoBlock(dc, Side.Right, _2d_joints, displayWidth - SideMarging, TextAlignment.Right, floorClipPlane);
                }
                else
                {
                    DrawInfoBlock(dc, Side.Right, _2d_joints, SideMarging, TextAlignment.Left, floorClipPlane);
                    DrawInfoBlock(dc, Side.Left, _2d_joints, displayWidth - SideMarging, TextAlignment.Right, floorClipPlane);
                }
            }

            else
            {
                // Falls back to tracked bodies when fewer than nine 2D points exist. With no
                // bodies at all, nothing is drawn and the stored measurements stay unchanged.
                if (listOfjoints.Count > 0)
                {
                    // An activeBody past the end of the list falls back to the first body instead
                    // of throwing.
                    if (listOfjoints.Count <= activeBody)
                        activeBody = 0;

                    if (kagami)
                    {
                        DrawInfoBlock(dc, Side.Left, listOfjoints[activeBody], SideMarging, TextAlignment.Left, floorClipPlane);
                        DrawInfoBlock(dc, Side.Right, listOfjoints[activeBody], displayWidth - SideMarging, TextAlignment.Right, floorClipPlane);
                    }
                    else
                    {
                        DrawInfoBlock(dc, Side.Right, listOfjoints[activeBody], SideMarging, TextAlignment.Left, floorClipPlane);
                        DrawInfoBlock(dc, Side.Left, listOfjoints[activeBody], displayWidth - SideMarging, TextAlignment.Right, floorClipPlane);
                    }
                }
            }
        }

        /// <summary>
        /// Draw texts in bone's side
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="side">Left or Right in Bone's perspective</param>
        /// <param name="bodyJoins">Bone's Joints</param>
        /// <param name="xPoint">Text box start x</param>
        /// <param name="textAlignment">Alignment</param>
        private void DrawInfoBlock(DrawingContext dc, Side side, IReadOnlyDictionary<JointType, Joint> bodyJoins, int xPoint, TextAlignment textAlignment, Microsoft.Kinect.Vector4 floorClipPlane)
        {
            // All layout values are in the DrawingContext's units. Titles use fontSize + 10, and
            // each measurement uses a label line and a value line.
            Brush color = Brushes.Black;

            int fontSize = 50;
            int titleMarging = 10;
            int titleBlockMarging = 30;

            float jointDistanceY;

            // Vertical trace with TopMarging 20: the title is at 20, the first label at 110
            // (+fontSize+40), its value at 170 (+fontSize+titleMarging), the next label at 250
            // (+fontSize+titleBlockMarging), and so on.
            int yPoint = TopMarging;

            // Side.Left is the enum's first member and so has the value 0; any other value draws
            // the right-side block.
            if ((int)side == 0)
            {
                // Label text is looked up by resource key, so the displayed wording comes from the
                // application's resource dictionaries.
                DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_LeftSide").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize + 10, color, textAlignment);
                yPoint += fontSize + 40;

                //Neck Ankle
                DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_NeckAnkle").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                yPoint += fontSize + titleMarging;
                if (bodyJoins[JointType.Head].TrackingState == TrackingState.Tracked &&
                    bodyJoins[JointType.AnkleLeft].TrackingState == TrackingState.Tracked)
                {
                    // Kinect camera-space joints are in metres, so ×100 gives the cm shown.
                    // Example: Head Y 0.60 and AnkleLeft Y −0.90 give 150. "N0" rounds the display
                    // to a whole number, but the stored value keeps its fraction.
                    jointDistanceY = (bodyJoins[JointType.Head].Position.Y - bodyJoins[JointType.AnkleLeft].Position.Y) * 100;
                    DrawText(dc, jointDistanceY.ToString("N0") + "cm", new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.LeftSide_NeckAnkle = jointDistanceY;
                }
                else
                {
                    DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_NotTracked").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    // An untracked pair stores 0, and Save_2D_YDistantsInfo writes that 0 out like
                    // a real measurement.
                    current_2D_YDistantsInfo.LeftSide_NeckAnkle = 0;
                }
                
                // Moves past the value line and the gap to the next label.
                yPoint += fontSize + titleBlockMarging;

                //Neck Hip
                DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_NeckHip").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                yPoint += fontSize + titleMarging;
                if (bodyJoins[JointType.Head].TrackingState == TrackingState.Tracked &&
                    bodyJoins[JointType.HipLeft].TrackingState == TrackingState.Tracked)
                {
                    // This is still a Head-based gap, here from Head down to HipLeft.
                    jointDistanceY = (bodyJoins[JointType.Head].Position.Y - bodyJoins[JointType.HipLeft].Position.Y) * 100;
                    DrawText(dc, jointDistanceY.ToString("N0") + "cm", new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.LeftSide_NeckHip = jointDistanceY;
                }
                else
                {
                    DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_NotTracked").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.LeftSide_NeckHip = 0;
                }
                yPoint += fontSize + titleBlockMarging;

                //Hip Knee
                DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_HipKnee").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                yPoint += fontSize + titleMarging;
                if (bodyJoins[JointType.HipLeft].TrackingState == TrackingState.Tracked &&
                    bodyJoins[JointType.KneeLeft].TrackingState == TrackingState.Tracked)
                {
                    // Hip Y minus knee Y, so it is positive while the hip is above the knee in
                    // this coordinate space.
                    jointDistanceY = (bodyJoins[JointType.HipLeft].Position.Y - bodyJoins[JointType.KneeLeft].Position.Y) * 100;
                    DrawText(dc, jointDistanceY.ToString("N0") + "cm", new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.LeftSide_HipKnee = jointDistanceY;
                }
                else
                {
                    DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_NotTracked").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.LeftSide_HipKnee = 0;
                }
                
                yPoint += fontSize + titleBlockMarging;

                //Knee Ankle
                DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_KneeAnkle").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                yPoint += fontSize + titleMarging;
                // Same pattern for the lower leg: knee Y minus ankle Y, stored in
                // LeftSide_KneeAnkle.
                if (bodyJoins[JointType.KneeLeft].TrackingState == TrackingState.Tracked &&
                    bodyJoins[JointType.AnkleLeft].TrackingState == TrackingState.Tracked)
                {
                    jointDistanceY = (bodyJoins[JointType.KneeLeft].Position.Y - bodyJoins[JointType.AnkleLeft].Position.Y) * 100;
                    DrawText(dc, jointDistanceY.ToString("N0") + "cm", new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.LeftSide_KneeAnkle = jointDistanceY;
                }
                else
                {
                    DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_NotTracked").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.LeftSide_KneeAnkle = 0;
                }
                yPoint += fontSize + titleBlockMarging;

                //Shoulder
                DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_ShoulderWidth").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                yPoint += fontSize + titleMarging;
                if (bodyJoins[JointType.ShoulderLeft].TrackingState == TrackingState.Tracked &&
                    bodyJoins[JointType.ShoulderRight].TrackingState == TrackingState.Tracked)
                {
                    // Unlike the other entries this uses the full X, Y and Z positions of both
                    // shoulders, passed to _3D_geometric.CheckDistant. The result is cast to float
                    // and scaled by 100 on the next line, even though the variable name says Y.
                    jointDistanceY = (float) _3D_geometric.CheckDistant(new Vector3(bodyJoins[JointType.ShoulderLeft].Position.X, bodyJoins[JointType.ShoulderLeft].Position.Y, bodyJoins[JointType.ShoulderLeft].Position.Z), new Vector3(bodyJoins[JointType.ShoulderRight].Position.X, bodyJoins[JointType.ShoulderRight].Position.Y, bodyJoins[JointType.ShoulderRight].Position.Z));
                    jointDistanceY *= 100;
                    DrawText(dc, jointDistanceY.ToString("N0") + "cm", new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.ShoulderWidth = jointDistanceY;
                }
                else
                {

                    DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_NotTracked").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.ShoulderWidth = 0;
                }
            }
            else
            {
                // Mirror of the left block using the right-side joints. It ends with pelvic width
                // where the left block ends with shoulder width, so each column has five entries.
                DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_RightSide").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize + 10, color, textAlignment);
                yPoint += fontSize + 40;

                //Neck Ankle
                DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_NeckAnkle").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                yPoint += fontSize + titleMarging;
                if (bodyJoins[JointType.Head].TrackingState == TrackingState.Tracked &&
                    bodyJoins[JointType.AnkleRight].TrackingState == TrackingState.Tracked)
                {
                    // Head Y minus AnkleRight Y, scaled the same way as on the left side.
                    jointDistanceY = (bodyJoins[JointType.Head].Position.Y - bodyJoins[JointType.AnkleRight].Position.Y) * 100;
                    DrawText(dc, jointDistanceY.ToString("N0") + "cm", new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.RightSide_NeckAnkle = jointDistanceY;
                }
                else
                {
                    DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_NotTracked").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.RightSide_NeckAnkle = 0;
                }
                yPoint += fontSize + titleBlockMarging;

                //Neck Hip
                DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_NeckHip").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                yPoint += fontSize + titleMarging;
                if (bodyJoins[JointType.Head].TrackingState == TrackingState.Tracked &&
                    bodyJoins[JointType.HipRight].TrackingState == TrackingState.Tracked)
                {
                    jointDistanceY = (bodyJoins[JointType.Head].Position.Y - bodyJoins[JointType.HipRight].Position.Y) * 100;
                    DrawText(dc, jointDistanceY.ToString("N0") + "cm", new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.RightSide_NeckHip = jointDistanceY;
                }
                else
                {
                    DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_NotTracked").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.RightSide_NeckHip = 0;
                }
                yPoint += fontSize + titleBlockMarging;

                //Hip Knee
                DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_HipKnee").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                yPoint += fontSize + titleMarging;
                if (bodyJoins[JointType.HipRight].TrackingState == TrackingState.Tracked &&
                    bodyJoins[JointType.KneeRight].TrackingState == TrackingState.Tracked)
                {
                    // Right-side counterpart of the hip-to-knee gap, stored in RightSide_HipKnee.
                    jointDistanceY = (bodyJoins[JointType.HipRight].Position.Y - bodyJoins[JointType.KneeRight].Position.Y) * 100;
                    DrawText(dc, jointDistanceY.ToString("N0") + "cm", new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.RightSide_HipKnee = jointDistanceY;
                }
                else
                {
                    DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_NotTracked").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.RightSide_HipKnee = 0;
                }
                yPoint += fontSize + titleBlockMarging;

                //Knee Ankle
                DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_KneeAnkle").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                yPoint += fontSize + titleMarging;
                // Right-side knee-to-ankle gap; untracked joints store 0 as on the left side.
                if (bodyJoins[JointType.KneeRight].TrackingState == TrackingState.Tracked &&
                    bodyJoins[JointType.AnkleRight].TrackingState == TrackingState.Tracked)
                {
                    jointDistanceY = (bodyJoins[JointType.KneeRight].Position.Y - bodyJoins[JointType.AnkleRight].Position.Y) * 100;
                    DrawText(dc, jointDistanceY.ToString("N0") + "cm", new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.RightSide_KneeAnkle = jointDistanceY;
                }
                else
                {
                    DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_NotTracked").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.RightSide_KneeAnkle = 0;
                }
                yPoint += fontSize + titleBlockMarging;

                //Pelvic
                DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_PelvicWidth").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                yPoint += fontSize + titleMarging;
                if (bodyJoins[JointType.HipLeft].TrackingState == TrackingState.Tracked &&
                    bodyJoins[JointType.HipRight].TrackingState == TrackingState.Tracked)
                {
                    // Hip-to-hip width from all three coordinates, computed the same way as the
                    // shoulder width.
                    jointDistanceY = (float)_3D_geometric.CheckDistant(new Vector3(bodyJoins[JointType.HipLeft].Position.X, bodyJoins[JointType.HipLeft].Position.Y, bodyJoins[JointType.HipLeft].Position.Z), new Vector3(bodyJoins[JointType.HipRight].Position.X, bodyJoins[JointType.HipRight].Position.Y, bodyJoins[JointType.HipRight].Position.Z));
                    jointDistanceY *= 100;
                    DrawText(dc, jointDistanceY.ToString("N0") + "cm", new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.PelvicWidth = jointDistanceY;
                }
                else
                {
                    DrawText(dc, Application.Current.TryFindResource("_2D_YDistance_NotTracked").ToString(), new System.Windows.Point(xPoint, yPoint), fontSize, color, textAlignment);
                    current_2D_YDistantsInfo.PelvicWidth = 0;
                }
            }

            // These four differences run after either block, so one Paint computes them twice from
            // the same joints with the same result. They are stored only and never drawn.
            if (bodyJoins[JointType.ShoulderLeft].TrackingState == TrackingState.Tracked &&
                    bodyJoins[JointType.ShoulderRight].TrackingState == TrackingState.Tracked)
            {
                // Example: ShoulderLeft Y 0.42 and ShoulderRight Y 0.40 give 2.
                current_2D_YDistantsInfo.ShoulderDiference = (bodyJoins[JointType.ShoulderLeft].Position.Y - bodyJoins[JointType.ShoulderRight].Position.Y) * 100;
            }

            if (bodyJoins[JointType.HipLeft].TrackingState == TrackingState.Tracked &&
                    bodyJoins[JointType.HipRight].TrackingState == TrackingState.Tracked)
            {
                // Same sign rule for the hips: positive when HipLeft has the larger Y.
                current_2D_YDistantsInfo.HipDiference = (bodyJoins[JointType.HipLeft].Position.Y - bodyJoins[JointType.HipRight].Position.Y) * 100;
            }

            if (bodyJoins[JointType.KneeLeft].TrackingState == TrackingState.Tracked &&
                   bodyJoins[JointType.KneeRight].TrackingState == TrackingState.Tracked)
            {
                // KneeDiference follows the same left-minus-right rule, scaled by 100.
                current_2D_YDistantsInfo.KneeDiference = (bodyJoins[JointType.KneeLeft].Position.Y - bodyJoins[JointType.KneeRight].Position.Y) * 100;
            }

            if (bodyJoins[JointType.AnkleLeft].TrackingState == TrackingState.Tracked &&
                   bodyJoins[JointType.AnkleRight].TrackingState == TrackingState.Tracked)
            {
                // AnkleDiference follows the same rule. Like the others it keeps its previous
                // value if either ankle is untracked.
                current_2D_YDistantsInfo.AnkleDiference = (bodyJoins[JointType.AnkleLeft].Position.Y - bodyJoins[JointType.AnkleRight].Position.Y) * 100;
            }
        }

        /// <summary>
        /// Every branch yields Y_LeftJoint − Y_RightJoint. The first rewrites it with negations:
        /// for L = −0.5 and R = −0.7, 0.7 − 0.5 = 0.2, the same as L − R.
        /// </summary>
        private float CalculateDiferenceBtwJoint(float Y_LeftJoint, float Y_RightJoint)
        {
            if (Y_LeftJoint < 0 && Y_RightJoint < 0)
                return (-Y_RightJoint) - (-Y_LeftJoint);
            else
                if (Y_LeftJoint < 0 && Y_RightJoint < 0)
                return Y_LeftJoint - Y_RightJoint;
            else
                 if (Y_LeftJoint > 0)
                return Y_LeftJoint - Y_RightJoint;

            else
                return Y_LeftJoint - Y_RightJoint;
        }
        /// <summary>
        /// Draw text with shadow
        /// </summary>
        /// <param name="dc">Drawing context</param>
        /// <param name="text">Text</param>
        /// <param name="point">Start Point</param>
        /// <param name="fontSize">Font size</param>
        /// <param name="color">Foreground color</param>
        /// <param name="textAlignment">Alignment of text block</param>
        private void DrawText(DrawingContext dc, string text, System.Windows.Point point, int fontSize, Brush color, TextAlignment textAlignment = TextAlignment.Left)
        {
            // Verdana, the current culture and left-to-right flow are used for every label and
            // value.
            FormattedText txt = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Verdana"), fontSize, color);
            txt.TextAlignment = textAlignment;

            //First draw a Shadow
            point.X += 2d;
            // The text is drawn three times: white at (x+2, y−2), white at (x−2, y−2), then black
            // at the original (x, y). The black copy comes last so it sits on top and the white
            // copies show as a halo.
            point.Y -= 2d;
            // SetForegroundBrush with no range recolours the whole string, so one FormattedText is
            // reused for all three draws.
            txt.SetForegroundBrush(Brushes.White);
            dc.DrawText(txt, point);

            point.X -= 4;
            dc.DrawText(txt, point);

            point.X += 2;
            point.Y += 2;
            txt.SetForegroundBrush(Brushes.Black);
            dc.DrawText(txt, point);
        }

        /// <summary>
        /// The order matters, because DrawInfoBlock tests (int)side == 0 to mean Left.
        /// </summary>
        private enum Side
        {
            Left, Right
        }
    }
}
