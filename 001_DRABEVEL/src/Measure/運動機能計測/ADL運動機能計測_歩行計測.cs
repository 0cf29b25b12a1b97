/*
 * Walking measurement built on 歩行計測. In live mode (typeScreen 0) it switches the toolbar layout
 * and blocks the record button behind a check that a body is detected. In playback it selects the
 * frame of the step returned by Get_2mStep_Frame. For the live case, Window_Closing restores the
 * toolbar, shows the tool panel and unblocks recording before the base close runs.
 */
using System.Windows.Media.Media3D;
using Microsoft.Kinect;
using System.Windows;
using System.ComponentModel;


namespace DRABEVEL.Measure.運動機能計測
{
    /// <summary>
    /// ADL運動機能計測_EN_歩行計測.xaml の相互作用ロジック
    /// </summary>
    internal class ADL運動機能計測_歩行計測 : 歩行計測
    {
        public ADL運動機能計測_歩行計測(string title, byte typeScreen, bool isAutoStop, bool isSpecialAutoStart, byte version = 1)
            : base(title, typeScreen, isAutoStop, isSpecialAutoStart, version)
        {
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

                // While maxNumBodyLive is 0 or less, the callback shows a warning that the subject
                // is not recognised and should move into position, then returns true. Once it is
                // above 0, the callback unblocks the button itself and returns false.
                WorkSpace.workSpace_RecordControl2.BlockRecordButton(() =>
                {
                    if (MainWindow.maxNumBodyLive <= 0)
                    {
                        string alertTitle = "注意";
                        string message = "被験者が認識されていません。正しい位置に被験者を移動してください。";
                        AlertDialog alertDialog = new AlertDialog(alertTitle, message, AlertDialog.typeButton.OK, true);
                        alertDialog.ShowDialog();
                        return true;
                    }
                    else
                    {
                        WorkSpace.workSpace_RecordControl2.UnblockRecordButton();
                        return false;
                    }
                });

            }
            else
            {
                // When no step is returned, SelectedFrame keeps the base default of -1.
                _3D_Steps.Step step = Get_2mStep_Frame();

                if (step != null)
                {
                    SelectedFrame = step.numFrame;
                }
            }
        }

        protected override void Window_Closing(object sender, CancelEventArgs e)
        {
            if (typeScreen == 0)
            {
                MeasureHelper.Restore_ToolBarSetting();
                WorkSpace.NotShow_ToolPanel = false;

                // Unblocks recording even if the body check never passed, so the button is not
                // left blocked after this window closes.
                WorkSpace.workSpace_RecordControl2.UnblockRecordButton();
            }
            base.Window_Closing(sender, e);
        }
    }
}
