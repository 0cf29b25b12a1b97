/*
 * Captures a side-view image of the 3D body model for the walking exercise, saves it, and records
 * the playback frame range. GetMultyPaintBody_Image waits until the player has its video and the
 * gait measurement is analysed, then sets up the 3D view on the workspace dispatcher. It requests
 * a render from PrintDialog by raising two flags and waiting until both are cleared, crops the
 * result by body height, and keeps it in imageSource_MultyPaintBody and on disk. Every wait
 * returns true early once controlTime_ForceFinish is set. Get_FrameList appends each step's frame
 * number to frameList.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Windows.Threading;
using DRABEVEL.Measure;
using DRABEVEL.Measure.TelmeVik;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_TelmeVik_Parkinson.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_TelmeVik_Parkinson : Window
    {


        #region enum


        //未計算項目のフラグ処理項目



        #endregion enum

        #region 画像取得

        bool GetMultyPaintBody_Image()
        {
            int exerciseNumber = exerciseNumber_Marcha_Bipedestación;

            // A forced finish skips all work, yet the result is still true, as on every other
            // path.
            if (controlTime_ForceFinish) return true;

            // Each polling loop sleeps 10 ms and pumps the Forms message queue with DoEvents, so
            // queued messages keep being processed while the calling thread waits.
            while (WorkSpace.workSpace_playerControl1 == null ||
                !WorkSpace.workSpace_playerControl1.IsVideoCharged)
            {
                Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (controlTime_ForceFinish) return true;
            }

            while (MeasureHelper.measureControlPlay1 == null ||
                !((MedicionMarcha)MeasureHelper.measureControlPlay1).IsAnalized)
            {
                Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (controlTime_ForceFinish) return true;
            }

            //各画面の表示を３Dのみに限定
            {
                WorkSapace_PlayerControl playerControl = WorkSpace.workSpace_playerControl1;

                WorkSpace.LinkModo = true;
                WorkSpace.numLinkModo = 1;

                // View changes go through the workspace dispatcher because they touch its UI
                // objects; KeepValues saves the panel state that the finally block restores.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    //矢状面からの画像を取得のため
                    WorkSpace.workSpace_view2_3D.ToolPanel_KeepValues();
                    WorkSpace.workSpace_view2_3D.ToolPanel_KagamiSelect(false);
                    WorkSpace.workSpace_view2_3D.ToolPanel_depth3DSelect(2);
                    WorkSpace.workSpace_view2_3D.Change3DZoomOut(15);
                }));

                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                }));
                System.Windows.Forms.Application.DoEvents();
                // The half-second pause after rotating gives the view time to settle before
                // zooming back in.
                System.Threading.Thread.Sleep(500);
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    WorkSpace.workSpace_view2_3D.Change3DZoomIn(4);
                }));
            }

            try
            {
                //描写情報を消去する
                HudDirectionControl.IsHide = true;

                int Sagittal_Flag_TryLimit = 0;             //正常に取得できない場合に備えてTry回数を制限する。
                string imageMultyPaintBodyPath = "";

                string imageCurrent3DPath = "";

                imageMultyPaintBodyPath = folderCoursePath_Content[exerciseNumber] + "\\Image_MultyPaintBody.png";

                System.Threading.Thread.Sleep(500);

                // Setting both flags asks for a new image, and the loop ends only when both have
                // been cleared elsewhere; the image read after the second identical request is the
                // one used.
                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetCurrent3DImage_Flag2 = true;
                while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish) return true;
                }
                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetCurrent3DImage_Flag2 = true;
                while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish) return true;
                }

                ImageSource _3DImage = PrintDialog.Current3DImage2.Clone();             //画像を複製しないと保存できない。

                {
                    // Example: an 800×1000 image for a person under 160 cm gives heightTrimAdd 200
                    // and widthTrim 91 ((int)(1000*1.05/11.5)), so the crop is (91, 200, 818,
                    // 400). At 160 cm or more, heightTrimAdd is 160 and the height is 480.
                    int heightTrimAdd;
                    //身長に合わせてトリムするサイズを変える
                    if (((MedicionMarcha)MeasureHelper.measureControlPlay1).AnkleToHead_cm < 160)
                    {
                        heightTrimAdd = (int)_3DImage.Height / 4;           //CroppedBitmapの切り取り方、座標系が違うので引かなくてはいけない。
                    }
                    else
                    {
                        heightTrimAdd = (int)_3DImage.Height / 5;
                    }
                    int widthTrim1 = (int)((int)_3DImage.Width * 1.05 / 11.5);  //CroppedBitmapの切り取り方、座標系が違うので引かなくてはいけない。開始地点
                    int widthTrim2 = (int)((int)_3DImage.Width * 1.05 / 11.5);  //CroppedBitmapの切り取り方、座標系が違うので引かなくてはいけない。トリムする幅

                    // The source must really be a BitmapImage for this cast; any exception in this
                    // try block is swallowed by the empty catch, leaving the image neither stored
                    // nor saved.
                    _3DImage = new CroppedBitmap((BitmapSource)(BitmapImage)_3DImage,
                        new Int32Rect(widthTrim1,
                            heightTrimAdd,
                            (int)_3DImage.Width - (widthTrim1 + widthTrim2),
                            (int)_3DImage.Height - heightTrimAdd * 2));
                }

                imageSource_MultyPaintBody = _3DImage;
                // Freezing lets the cropped image be read from threads other than the one that
                // made it.
                imageSource_MultyPaintBody.Freeze();

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate ()
                {
                    // The file is written on this window's dispatcher, and Invoke blocks until the
                    // save has finished.
                    ManageImage.SaveDrawingToFile(_3DImage, imageMultyPaintBodyPath);
                }));
            }
            catch
            {
                //Error処理
            }
            finally
            {
                // This also runs when a forced finish returns from inside the try, so the panel
                // settings and HUD visibility are restored on every exit after capture starts.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    WorkSpace.workSpace_view2_3D.ToolPanel_RestoreValues();
                    WorkSpace.workSpace_view1_color.ToolPanel_RestoreValues();
                    HudDirectionControl.IsHide = false;        //描写情報を消去を解除
                }));
            }

            if (controlTime_ForceFinish) return true;

            // The frame range is written to the course's info file; a failure here is ignored and
            // does not change the result.
            try
            {
                //異常終了時の処理
                FileStateSave dataStateSave = new FileStateSave(folderCoursePath_Content[exerciseNumber] + "\\CourseResultControlInfo.info");

                dataStateSave.fileStateInfo.Start_Frame = WorkSpace.workSpace_playerControl1.startFrame;
                dataStateSave.fileStateInfo.End_Frame = WorkSpace.workSpace_playerControl1.endFrame;

                dataStateSave.Save();
            }
            catch
            {
            }

            return true;
        }

        #endregion 画像取得
        
        /// <summary>
        /// frameList is not cleared first, so each call appends all step frames again after any
        /// earlier entries.
        /// </summary>
        private void Get_FrameList()
        {

            try
            {
                // The cast is repeated on each pass; if it or Get throws, the loop stops and the
                // frames added so far are kept.
                for (var i = 0; i < ((MedicionMarcha)MeasureHelper.measureControlPlay1).stepsHelper.Count; i++)
                {
                    frameList.Add(((MedicionMarcha)MeasureHelper.measureControlPlay1).stepsHelper.Get(i).numFrame);
                }
            }
            catch
            {

            }

        }
    }
}
