/*
 * Seated-posture measurement built on 車いす座位姿勢. It sets the window title and puts the toolbar into
 * the measurement layout for the live screen. For playback screens it analyses the clip at once,
 * recording the trunk's largest front and sagittal angles at the shoulder-centre joint.
 * SelectedFrame follows the frame of the largest front angle, or the start frame if the callback
 * never ran. Window_Closing undoes the live toolbar change before the base class closes.
 */
using System;
using System.Windows.Media.Media3D;
using System.Windows;
using System.ComponentModel;
using Microsoft.Kinect;

namespace DRABEVEL.Measure.運動機能計測
{
    /// <summary>
    /// ADL運動機能計測_EN_座位.xaml の相互作用ロジック
    /// </summary>
    internal class ADL運動機能計測_座位 : 車いす座位姿勢,MeasureControlExtend
    {
        /// <summary>
        /// Signed angles with the largest magnitude seen; they are compared by absolute value, so
        /// -15 replaces 10.
        /// </summary>
        public double AbsMaxFrontAngle { get; private set; } = 0;
        public double AbsMaxSagittalAngle { get; private set; } = 0;

        public bool IsBodyTracked { get; private set; } = false;

        public ADL運動機能計測_座位(byte typeScreen) : base(typeScreen)
        {
            this.Title = "座位";
            if (typeScreen == 0)
            {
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
                // typeScreen==0ではBodyが認識されていないので、描画が行われずBodyが認識されないので待つ

            }

            // Playback screens only; the results are set by the time the constructor returns.
            if (typeScreen != 0)
                Analyze();
        }

        #region 解析

        void Analyze()
        {
            // Generic_AnalyzeBody passes each body it reports together with its frame number, and
            // only the start frame is kept from its outputs.
            MeasureHelper.Generic_AnalyzeBody(typeScreen, (SpheresList sphereList, long numFrame) =>
            {

                this.IsBodyTracked = true;
                bool front = true;
                bool side = false;
                bool rotation = false;

                double[] reachAngle = sphereList.GetEulerAngle3(
                   0, (int)SpheresList.JointType.SpineShoulder, 0, 0, 0, 0, true, true, true, front, side, rotation,false, rotation,null,null,null,false,false,false);



                // Only the front angle moves SelectedFrame; the sagittal peak is recorded without
                // a frame.
                if (Math.Abs(AbsMaxFrontAngle) < Math.Abs(reachAngle[0]))
                {
                    AbsMaxFrontAngle = reachAngle[0];
                    SelectedFrame = numFrame;
                }

                if (Math.Abs(AbsMaxSagittalAngle) < Math.Abs(reachAngle[1]))
                    AbsMaxSagittalAngle = reachAngle[1];
            }, out long startFrame, out _, out TimeSpan _, out TimeSpan _);


            // No body was seen, so the clip's start frame is selected.
            if (!IsBodyTracked)
            {
                SelectedFrame = startFrame;
            }

            IsAnalized = true;
        }
        #endregion


        protected override void Window_Closing(object sender, CancelEventArgs e)
        {
            // Restores the toolbar and tool panel before the base close handler runs.
            if (typeScreen == 0)
            {
                MeasureHelper.Restore_ToolBarSetting();
                WorkSpace.NotShow_ToolPanel = false;
            }
            base.Window_Closing(sender, e);
        }
    }
}
