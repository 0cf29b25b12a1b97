using System.Windows.Media.Media3D;
using Microsoft.Kinect;
using System.Windows;
using System.ComponentModel;

namespace DRABEVEL.Measure.運動機能計測
{
    internal class ADL運動機能計測_立ち座り : 立ち座り
    {
        /// <summary>
        /// The typeScreen value is kept here so Window_Closing knows whether the live-view toolbar
        /// changes need undoing.
        /// </summary>
        private byte _typeScreen;

        public ADL運動機能計測_立ち座り(string title, byte typeScreen, bool isAutoStop)
            : base(title, typeScreen, isAutoStop)
        {
            this._typeScreen = typeScreen;

            // This applies the same live-view toolbar layout and hidden panel as the other ADL
            // windows. Window_Closing reverses them for type 0 only.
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
            if (this._typeScreen == 0)
            {
                MeasureHelper.Restore_ToolBarSetting();
                WorkSpace.NotShow_ToolPanel = false;
            }
            base.Window_Closing(sender, e);
        }
    }
}
