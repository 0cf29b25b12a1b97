using System.ComponentModel;

namespace DRABEVEL.Measure.運動機能計測
{
    /// <summary>
    /// ADL運動機能計測_EN_膝関節.xaml の相互作用ロジック
    /// </summary>
    internal class ADL運動機能計測_膝関節 : 膝関節
    {
        /// <summary>
        /// This adds only the live-view toolbar setup and its teardown to the knee window.
        /// Measurement stays in the base class.
        /// </summary>
        public ADL運動機能計測_膝関節(byte typeScreen, Side side)
            : base(typeScreen, side)
        {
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
    }
}
