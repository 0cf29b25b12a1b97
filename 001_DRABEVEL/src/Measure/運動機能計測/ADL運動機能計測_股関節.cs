/*
 * Hip measurement built on 股関節 for one side. The live screen gets the measurement toolbar layout.
 * Paint computes the hip-to-knee angle for the chosen side before writing info, and the overridden
 * Analize scans a recorded clip for the largest leg flexion angle. Only frames where that side's
 * knee is tracked count, and each such frame also has its tracking points passed to OpenTK_Body
 * for this screen. SelectedFrame becomes the frame of the peak, or the clip's start frame if the
 * knee was never tracked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OpenTK;

namespace DRABEVEL.Measure.運動機能計測
{
    /// <summary>
    /// ADL運動機能計測_EN_股関節.xaml の相互作用ロジック
    /// </summary>
    internal class ADL運動機能計測_股関節 : 股関節 
    {
        public ADL運動機能計測_股関節(byte typeScreen, Side side)
            : base(typeScreen, side)
        {
            // Sets the inherited field again after the base constructor has run.
            this.typeScreen = typeScreen;

            if (typeScreen == 0)
            {
                // typeScreen==0ではBodyが認識されていないので、描画が行われずBodyが認識されないので待つ
                MeasureHelper.Change_ToolBarSetting(
                    false,//bool segment1_onoff,
                    true,//bool crop_onoff,
                    false,//bool ゴーグル_onoff,
                    false,//bool speed_onoff,
                    true,//bool go_frame_onoff,
                    true,//bool align_onoff,
                    false,//bool zoom_onoff,
                    false,//bool ズーム回転_onoff,
                    false,//bool shaseki_onoff,
                    false,//bool rec_onoff,
                    true,//bool asi_terasu_onoff,
                    false,//bool mode2D_onoff,
                    false,//bool mokuteki_onoff,
                    false,//bool stick_onoff,
                    false,//bool select_angle_line_onoff,
                    1,//int left //ツールバー位置
                    2,//int top //ツールバー位置
                    true//bool setting_hight_onoff
                );

                WorkSpace.NotShow_ToolPanel = true;

            }
        }



        protected override void Window_Closing(object sender, CancelEventArgs e)
        {
            if (typeScreen == 0)
            {
                MeasureHelper.Restore_ToolBarSetting();
                WorkSpace.NotShow_ToolPanel = false;
            }
            base.Window_Closing(sender, e);
        }

        /// <summary>
        /// Uses the on-screen view angles, resolution and mirror flag it receives, then writes info
        /// and clears updateInfo so the next update is skipped once.
        /// </summary>
        public override void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            if (side == Side.Right)
            {
                // Angle from hip to knee, measured against the downward Y vector (0,-1,0).
                sphereList.GetEulerAngle3(
                    (int)SpheresList.JointType.HipRight, (int)SpheresList.JointType.KneeRight, angleX, angleY, resolution_w, resolution_h, false, true, false, kagami, false, false, true, false, null, new Vector3(0, -1, 0), null, false, true, false);
            }
            else if (side == Side.Left)
            {
                sphereList.GetEulerAngle3(
                    (int)SpheresList.JointType.HipLeft, (int)SpheresList.JointType.KneeLeft, angleX, angleY, resolution_w, resolution_h, false, true, false, kagami, false, false, true, false, null, new Vector3(0, -1, 0), null, false, true, false);
            }
            WriteInfo_Thread();
            updateInfo = false;
        }

        protected override void Analize()
        {
            // Makes the first tracked frame always be stored, even when its angle is zero or
            // negative.
            bool first = true;
            MeasureHelper.Generic_AnalyzeBody(typeScreen, (SpheresList sphereList, long numFrame) =>
            {
                SpheresList.Sphere.JointTrackingState trackingState;
                if (side == Side.Left)
                    trackingState = sphereList.GetJointTrakingState((int)SpheresList.JointType.KneeLeft);
                else
                    trackingState = sphereList.GetJointTrakingState((int)SpheresList.JointType.KneeRight);

                // Frames where the knee is not in the Tracking state are skipped entirely and do
                // not set IsBodyTracked.
                if (trackingState == SpheresList.Sphere.JointTrackingState.Tracking)
                {
                    IsBodyTracked = true;
                    if (side == Side.Left)
                        sphereList.changeTraking((int)SpheresList.JointType.KneeLeft);
                    else
                        sphereList.changeTraking((int)SpheresList.JointType.KneeRight);

                    List<Vector3> points = new List<Vector3>();
                    List<int> indices = new List<int>();
                    List<bool> states = new List<bool>();
                    // Collects sphere positions, indices and states and hands them to OpenTK_Body
                    // for this screen slot.
                    sphereList.GetTrakingPoints(points, indices, states);
                    OpenTK_Body.Charge_NewTrackingValues(typeScreen, points, indices, states);

                    double[] legAngle;
                    // Fixed zero view angles and resolution with mirroring on, instead of the
                    // on-screen values that Paint receives.
                    float angleX = 0;
                    float angleY = 0;
                    int resolution_w = 0;
                    int resolution_h = 0;
                    bool kagami = true;
                    bool rotation = false;
                    if (side == Side.Right)
                    {
                        legAngle = sphereList.GetEulerAngle3(
                            (int)SpheresList.JointType.HipRight, (int)SpheresList.JointType.KneeRight, angleX, angleY, resolution_w, resolution_h, false, true, false, kagami, false, rotation, rotation, rotation, null, new Vector3(0, -1, 0), null, false, true, false);
                    }
                    else
                    {
                        legAngle = sphereList.GetEulerAngle3(
                            (int)SpheresList.JointType.HipLeft, (int)SpheresList.JointType.KneeLeft, angleX, angleY, resolution_w, resolution_h, false, true, false, kagami, false, rotation, rotation, rotation, null, new Vector3(0, -1, 0), null, false, true, false);
                    }

                    // Example: tracked angles -5, 30, 20. The first frame stores -5, 30 then
                    // replaces it and 20 does not, so the maximum is 30 at its frame.
                    if (first || LegFlexionAngle_Max < legAngle[1])
                    {
                        first = false;
                        LegFlexionAngle_Max = legAngle[1];
                        LegFlexionAngle_Max_Frame = numFrame;
                    }
                }
            }, out long startFrame, out _, out TimeSpan _, out TimeSpan _);

            // With no tracked knee, the start frame is used; otherwise the frame of the flexion
            // peak.
            if (!IsBodyTracked)
                SelectedFrame = startFrame;
            else
                SelectedFrame = LegFlexionAngle_Max_Frame;

            IsAnalized = true;
        }
    }
}
