/*
 * Turns the 3D view through a fixed series of yaw angles, captures one image per angle, crops each
 * to its middle half and writes it as a PNG to a course content folder and, when asked, to an
 * upload folder. Each capture is a handshake over static flags on PrintDialog. This code raises
 * GetImage_Flag and a second flag, turns the view on the WorkSpace dispatcher, then sleeps and
 * pumps messages until both flags read false, and only then reads PrintDialog.Front3DImage2. Tool
 * panel settings are snapshotted with ToolPanel_KeepValues before they are changed and put back
 * with ToolPanel_RestoreValues. Setting controlTime_ForceFinish makes any wait loop return at
 * once.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Serialization.Formatters.Binary;
using DRABEVEL.CourseResult;
using MathNet.Numerics.LinearAlgebra;
using System.Drawing.Printing;
using System.Windows.Media.Effects;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_所作美.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_所作美ROM : Window
    {
        /// <summary>
        /// Captures seven views for the SokuhouKyojou set at yaw 270, 300, 330, 0, 30, 60 and 90,
        /// which is steps of 30 degrees wrapping through 0. They are saved as ImageWeb_06_1.png to
        /// ImageWeb_06_7.png in folderCoursePath_Content[5] and, when SaveForUpload is true, as
        /// 001.png to 007.png in the subfolder. The cropped results are also kept in the fields
        /// ImageWeb_06_1 to ImageWeb_06_7. The calling thread stays in this method for the whole
        /// run, because every step waits synchronously or polls.
        /// </summary>
        private void Get_BanzaiImage_ForWeb(bool SaveForUpload, string pathUploadData)
        {
            // 解説などで使う
            string pathUploadData_Subfolder = pathUploadData + @"\SokuhouKyojou";
            // The subfolder is created whether or not SaveForUpload is true.
            // Directory.CreateDirectory also creates pathUploadData itself if it does not exist
            // yet.
            if (!System.IO.Directory.Exists(pathUploadData_Subfolder)) System.IO.Directory.CreateDirectory(pathUploadData_Subfolder);

            // 3Dのセッティングをサムネイル用にして取得
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_KeepValues();
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_KeepValues();
            // キャプチャ映りを減らして3Dの姿勢がわかりやすいように
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_KagamiSelect(false);  
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_GuideLineSelect(true);  // TVサマリ、プラクティス画面と同じ角度が見えるように
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_ProtractorSelect(false);
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_MarkerSelect(false);
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_BoneSelect(false);
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_PrivacyModoSelect(false);  //選択すると白塗りになってしまうので、省く
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_KagamiSelect(false);  // 鏡システムが不安定になることがあるので、省く
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_GuideLineSelect(false);
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_ProtractorSelect(false);
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_MarkerSelect(false);
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_BoneSelect(1);  // 棒人間
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_depth3DSelect(2);  // 大きめ
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_FusionSelect(false);  // 融合を外しておかないと真正面の画像の骨格が黄色オレンジ色になって見づらい

            // Web解説用に“棒人間の”関連設定をしておく、終わったら元設定に戻す
            System.Drawing.Color boneColor_Play1da = MainWindow.boneColor_Play1;
            // The bone colour and cylinder radius are static on MainWindow, so they are copied
            // into locals first and put back by the finally block. Until then, any code that reads
            // them sees the red, thinner bones.
            float cylinderBoneRadiodo = MainWindow.cylinderBoneRadio;
            // This is set before the first capture so that every image in the set is drawn with
            // the same colour.
            MainWindow.boneColor_Play1 = System.Drawing.Color.Red; // 補正目的を分かり易く
            MainWindow.cylinderBoneRadio = 0.05f;  // 少し抑えめくらいが見やすい
            // The whole capture sequence runs inside this try. An early return on
            // controlTime_ForceFinish, or an exception from a local save, therefore still reaches
            // the restore in the finally block.
            try
            {



            // 画像取得
            System.Threading.Thread.Sleep(500);
            // GetImage_Flag is raised before the view is turned, so the wait loops below cannot
            // end until something has cleared it again. A frame taken before the turn cannot
            // satisfy the wait.
            PrintDialog.GetImage_Flag = true;
            // Dispatcher.Invoke runs the delegate synchronously on the WorkSpace dispatcher. This
            // thread waits until the view change and the 100 ms sleep inside the delegate finish,
            // and the dispatcher thread is held for those 100 ms.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    // 正面
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                    System.Threading.Thread.Sleep(100);
                    // This priming round raises GetRight3DImage_Flag2, while every later round
                    // raises GetFront3DImage_Flag2. No image from this round is read in this
                    // method; all saved images come from Front3DImage2.
                    PrintDialog.GetRight3DImage_Flag2 = true;
                }));

            // Runs only before the first capture. It waits until the 3D view reports its tool
            // panel active and exactly one player. Zero players, or two or more, keep it looping
            // until controlTime_ForceFinish is set.
            while (!((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).IsToolPanelActive || ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).Get_NumPlayer() != 1)
            {
                System.Threading.Thread.Sleep(10);
                // Application.DoEvents processes pending Windows Forms messages on this thread
                // between the 10 ms sleeps, so message handling on this thread keeps running while
                // it polls.
                System.Windows.Forms.Application.DoEvents();
                // A forced finish returns at once; the settings and bone values changed above are
                // put back in the finally block.
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }

            // The loop ends only when the right-image flag raised in the delegate and
            // GetImage_Flag are both false in the same check. Either one still set keeps it
            // polling.
            while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)  // まったく同じことをごくはわずかずれたタイミングでやると丸ごとミスることがあるので、確実に合わせる
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                // controlTime_ForceFinish is checked after every 10 ms sleep, so a forced finish
                // is noticed within one iteration of any of these loops.
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }


            // Each angle from here follows the same order. Raise GetImage_Flag, turn the view and
            // raise GetFront3DImage_Flag2 inside Invoke, and poll until both flags are false. Then
            // poll once more at the same angle, read Front3DImage2, crop, freeze and save.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                // 左
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                System.Threading.Thread.Sleep(100);
                // The Front flag is raised inside the delegate after the turn and the 100 ms
                // sleep, so the capture it requests comes after the new angle has been applied.
                PrintDialog.GetFront3DImage_Flag2 = true;

            }));
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }
            // 余分にもう一回、余韻でずれることが稀にあるため、
            PrintDialog.GetImage_Flag = true;
            // Both flags are raised again without turning the view, so Front3DImage2 is read only
            // after a whole second round at this angle has completed.
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }
            // The image is read only after both waits have ended. An early return skips this line
            // and leaves ImageWeb_06_1 holding whatever it held before.
            ImageWeb_06_1 = PrintDialog.Front3DImage2;
            // 表示するの中心に見えるよう、画像の1/4をカットしておく
            int red_06 = (int)(ImageWeb_06_1.Width / 4);
            // Cuts a quarter of the width off each side and keeps the full height. A width of 1280
            // gives red_06 = 320, x = 320 and width 1280 - 640 = 640. A width of 1281 gives
            // 320.25, truncated to 320, and a width of 641. The explicit cast throws
            // InvalidCastException if the captured image is not a BitmapImage.
            ImageWeb_06_1 = new CroppedBitmap((BitmapImage)ImageWeb_06_1, new Int32Rect(red_06, 0, (int)(ImageWeb_06_1.Width - red_06 * 2), (int)(ImageWeb_06_1.Height)));
            // Freezing makes the cropped bitmap read-only and usable from a thread other than the
            // one that created it, which the save on this window's dispatcher below depends on.
            ImageWeb_06_1.Freeze();

            // The saves run synchronously on this window's dispatcher. The local save is not
            // wrapped in a try, so its exception passes out through Invoke and on to the finally
            // block. Only the upload copy has its failures swallowed.
            if (ImageWeb_06_1 != null)
            {
                // 自分のPCでの保存先、Webの解説ページにある画像
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    System.Windows.Forms.Application.DoEvents();//DoEvents
                    // The local file name keeps the field name, so each angle always overwrites
                    // the same file in folderCoursePath_Content[5] on every run.
                    ManageImage.SaveDrawingToFile(ImageWeb_06_1, folderCoursePath_Content[5] + @"\ImageWeb_06_1.png", 1, false);
                    // アップロード用にも保存しておく
                    try
                    {
                        // The empty catch drops any failure of the upload copy, so the local files
                        // and the remaining angles are still processed.
                        if (SaveForUpload) ManageImage.SaveDrawingToFile(ImageWeb_06_1, pathUploadData_Subfolder + @"\001.png", 1, false);
                    }
                    catch
                    {
                    }
                }));
            }

            // 前の姿勢を保存してしまわないように
            PrintDialog.GetImage_Flag = true;

            // Second angle, yaw 300, 30 degrees on from the first. GetImage_Flag was raised just
            // above, so the wait cannot end on the all-clear left by the previous angle.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                // 正面 300
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(300, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;

            }));
            // Same two-flag wait as for the first angle. It returns on a forced finish, leaving
            // ImageWeb_06_2 and later fields unchanged.
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }
            // 余分にもう一回、余韻でずれることが稀にあるため、
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }

            ImageWeb_06_2 = PrintDialog.Front3DImage2;
            // 表示するの中心に見えるよう、画像の1/4をカットしておく
            red_06 = (int)(ImageWeb_06_2.Width / 4);
            // red_06 is recomputed from this image's own width, so each capture is cropped by its
            // own size rather than the first one's.
            ImageWeb_06_2 = new CroppedBitmap((BitmapImage)ImageWeb_06_2, new Int32Rect(red_06, 0, (int)(ImageWeb_06_2.Width - red_06 * 2), (int)(ImageWeb_06_2.Height)));
            ImageWeb_06_2.Freeze();

            if (ImageWeb_06_2 != null)
            {
                // 自分のPCでの保存先、Webの解説ページにある画像
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    System.Windows.Forms.Application.DoEvents();//DoEvents
                    // Local copy ImageWeb_06_2.png. The upload copy becomes 002.png.
                    ManageImage.SaveDrawingToFile(ImageWeb_06_2, folderCoursePath_Content[5] + @"\ImageWeb_06_2.png", 1, false);
                    // アップロード用にも保存しておく
                    try
                    {
                        if (SaveForUpload) ManageImage.SaveDrawingToFile(ImageWeb_06_2, pathUploadData_Subfolder + @"\002.png", 1, false);
                    }
                    catch
                    {
                    }
                }));
            }

            // 前の姿勢を保存してしまわないように
            PrintDialog.GetImage_Flag = true;

            // Third angle, yaw 330.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                // 正面330
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(330, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;

            }));
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }
            // 余分にもう一回、余韻でずれることが稀にあるため、
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }

            // ImageWeb_06_3 is the yaw 330 view. It is cropped the same way, with red_06 taken
            // from its own width.
            ImageWeb_06_3 = PrintDialog.Front3DImage2;
            // 表示するの中心に見えるよう、画像の1/4をカットしておく
            red_06 = (int)(ImageWeb_06_3.Width / 4);
            ImageWeb_06_3 = new CroppedBitmap((BitmapImage)ImageWeb_06_3, new Int32Rect(red_06, 0, (int)(ImageWeb_06_3.Width - red_06 * 2), (int)(ImageWeb_06_3.Height)));
            ImageWeb_06_3.Freeze();

            if (ImageWeb_06_3 != null)
            {
                // 自分のPCでの保存先、Webの解説ページにある画像
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    System.Windows.Forms.Application.DoEvents();//DoEvents
                    ManageImage.SaveDrawingToFile(ImageWeb_06_3, folderCoursePath_Content[5] + @"\ImageWeb_06_3.png", 1, false);
                    // アップロード用にも保存しておく
                    try
                    {
                        // Upload copy 003.png. Failures are swallowed as for the earlier angles.
                        if (SaveForUpload) ManageImage.SaveDrawingToFile(ImageWeb_06_3, pathUploadData_Subfolder + @"\003.png", 1, false);
                    }
                    catch
                    {
                    }
                }));
            }

            // 前の姿勢を保存してしまわないように
            PrintDialog.GetImage_Flag = true;

            // Fourth of the seven angles, yaw 0, in the middle of the 270-to-90 sweep.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                // 正面
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;

            }));
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }
            // 余分にもう一回、余韻でずれることが稀にあるため、
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }

            // ImageWeb_06_4 holds the yaw 0 view after both rounds at that angle.
            ImageWeb_06_4 = PrintDialog.Front3DImage2;
            // 表示するの中心に見えるよう、画像の1/4をカットしておく
            red_06 = (int)(ImageWeb_06_4.Width / 4);
            ImageWeb_06_4 = new CroppedBitmap((BitmapImage)ImageWeb_06_4, new Int32Rect(red_06, 0, (int)(ImageWeb_06_4.Width - red_06 * 2), (int)(ImageWeb_06_4.Height)));
            ImageWeb_06_4.Freeze();

            if (ImageWeb_06_4 != null)
            {
                // 自分のPCでの保存先、Webの解説ページにある画像
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    System.Windows.Forms.Application.DoEvents();//DoEvents
                    ManageImage.SaveDrawingToFile(ImageWeb_06_4, folderCoursePath_Content[5] + @"\ImageWeb_06_4.png", 1, false);
                    // アップロード用にも保存しておく
                    try
                    {
                        // Upload copy 004.png.
                        if (SaveForUpload) ManageImage.SaveDrawingToFile(ImageWeb_06_4, pathUploadData_Subfolder + @"\004.png", 1, false);
                    }
                    catch
                    {
                    }
                }));
            }

            // 前の姿勢を保存してしまわないように
            PrintDialog.GetImage_Flag = true;

            // Fifth angle, yaw 30, the first one past 0 on the other side of the sweep.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                // 正面30
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(30, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;

            }));
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }
            // 余分にもう一回、余韻でずれることが稀にあるため、
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }

            // ImageWeb_06_5 holds the yaw 30 view.
            ImageWeb_06_5 = PrintDialog.Front3DImage2;
            // 表示するの中心に見えるよう、画像の1/4をカットしておく
            red_06 = (int)(ImageWeb_06_5.Width / 4);
            ImageWeb_06_5 = new CroppedBitmap((BitmapImage)ImageWeb_06_5, new Int32Rect(red_06, 0, (int)(ImageWeb_06_5.Width - red_06 * 2), (int)(ImageWeb_06_5.Height)));
            ImageWeb_06_5.Freeze();

            if (ImageWeb_06_5 != null)
            {
                // 自分のPCでの保存先、Webの解説ページにある画像
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    System.Windows.Forms.Application.DoEvents();//DoEvents
                    ManageImage.SaveDrawingToFile(ImageWeb_06_5, folderCoursePath_Content[5] + @"\ImageWeb_06_5.png", 1, false);
                    // アップロード用にも保存しておく
                    try
                    {
                        // Upload copy 005.png.
                        if (SaveForUpload) ManageImage.SaveDrawingToFile(ImageWeb_06_5, pathUploadData_Subfolder + @"\005.png", 1, false);
                    }
                    catch
                    {
                    }
                }));
            }

            // 前の姿勢を保存してしまわないように
            PrintDialog.GetImage_Flag = true;

            // Sixth angle, yaw 60.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                // 正面60
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(60, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;

            }));
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }
            // 余分にもう一回、余韻でずれることが稀にあるため、
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }

            // ImageWeb_06_6 holds the yaw 60 view.
            ImageWeb_06_6 = PrintDialog.Front3DImage2;
            // 表示するの中心に見えるよう、画像の1/4をカットしておく
            red_06 = (int)(ImageWeb_06_6.Width / 4);
            ImageWeb_06_6 = new CroppedBitmap((BitmapImage)ImageWeb_06_6, new Int32Rect(red_06, 0, (int)(ImageWeb_06_6.Width - red_06 * 2), (int)(ImageWeb_06_6.Height)));
            ImageWeb_06_6.Freeze();

            if (ImageWeb_06_6 != null)
            {
                // 自分のPCでの保存先、Webの解説ページにある画像
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    System.Windows.Forms.Application.DoEvents();//DoEvents
                    ManageImage.SaveDrawingToFile(ImageWeb_06_6, folderCoursePath_Content[5] + @"\ImageWeb_06_6.png", 1, false);
                    // アップロード用にも保存しておく
                    try
                    {
                        // Upload copy 006.png.
                        if (SaveForUpload) ManageImage.SaveDrawingToFile(ImageWeb_06_6, pathUploadData_Subfolder + @"\006.png", 1, false);
                    }
                    catch
                    {
                    }
                }));
            }

            // 前の姿勢を保存してしまわないように
            PrintDialog.GetImage_Flag = true;

            // Last angle, yaw 90, ending the sweep 180 degrees from where it started at 270.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                // 正面90
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;

            }));
            // A forced finish here still leaves files 001 to 006 and their local copies already
            // written from the earlier angles.
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }
            // 余分にもう一回、余韻でずれることが稀にあるため、
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }


            // ImageWeb_06_7 holds the yaw 90 view. After this save the finally block restores the
            // tool panel and the bone settings.
            ImageWeb_06_7 = PrintDialog.Front3DImage2;
            // 表示するの中心に見えるよう、画像の1/4をカットしておく
            red_06 = (int)(ImageWeb_06_7.Width / 4);
            ImageWeb_06_7 = new CroppedBitmap((BitmapImage)ImageWeb_06_7, new Int32Rect(red_06, 0, (int)(ImageWeb_06_7.Width - red_06 * 2), (int)(ImageWeb_06_7.Height)));
            ImageWeb_06_7.Freeze();

            if (ImageWeb_06_7 != null)
            {
                // 自分のPCでの保存先、Webの解説ページにある画像
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    System.Windows.Forms.Application.DoEvents();//DoEvents
                    ManageImage.SaveDrawingToFile(ImageWeb_06_7, folderCoursePath_Content[5] + @"\ImageWeb_06_7.png", 1, false);
                    // アップロード用にも保存しておく
                    try
                    {
                        // Upload copy 007.png, the last file of the set.
                        if (SaveForUpload) ManageImage.SaveDrawingToFile(ImageWeb_06_7, pathUploadData_Subfolder + @"\007.png", 1, false);
                    }
                    catch
                    {
                    }
                }));
            }

            }
            finally
            {
            // 後始末
            // 3Dのセッティングを戻す
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_RestoreValues();
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_RestoreValues();

            // 棒人間の処理で変更したものを戻す
            MainWindow.boneColor_Play1 = boneColor_Play1da;
            // This restore also runs when a forced finish returns early.
            MainWindow.cylinderBoneRadio = cylinderBoneRadiodo;
            }
        }


        /// <summary>
        /// Captures three views for the Furikaeri\RightSlide set at yaw 315, 0 and 45, which is
        /// 45-degree steps centred on 0. They are saved as ImageWeb_09_1.png to ImageWeb_09_3.png
        /// in folderCoursePath_Content[8] and, when SaveForUpload is true, as 001.png to 003.png.
        /// It uses the same flag handshake, priming round, double wait and crop as the banzai
        /// capture. The 3D stick figure is switched off with ToolPanel_BoneSelect(0), and the
        /// MainWindow bone colour and radius are not changed.
        /// </summary>
        private void Get_LookBackRightImage_ForWeb(bool SaveForUpload, string pathUploadData)
        {
            // 解説などで使う
            string pathUploadData_Subfolder = pathUploadData + @"\Furikaeri";
            // Furikaeri is created first as the parent of the folder the uploads go into.
            if (!System.IO.Directory.Exists(pathUploadData_Subfolder)) System.IO.Directory.CreateDirectory(pathUploadData_Subfolder);
            // The variable is reassigned, so every upload copy below goes into the nested
            // RightSlide folder.
            pathUploadData_Subfolder = pathUploadData + @"\Furikaeri\RightSlide";
            if (!System.IO.Directory.Exists(pathUploadData_Subfolder)) System.IO.Directory.CreateDirectory(pathUploadData_Subfolder);

            // 3Dのセッティングをサムネイル用にして取得
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_KeepValues();
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_KeepValues();
            // キャプチャ映りを減らして3Dの姿勢がわかりやすいように
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_KagamiSelect(false);
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_GuideLineSelect(true);  // TVサマリ、プラクティス画面と同じ角度が見えるように
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_ProtractorSelect(false);
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_MarkerSelect(false);
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_BoneSelect(false);
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_PrivacyModoSelect(false);
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_KagamiSelect(false);
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_GuideLineSelect(false);
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_ProtractorSelect(false);
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_MarkerSelect(false);
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_BoneSelect(0);  // 棒人間無し
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_depth3DSelect(2);  // 大きめ
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_FusionSelect(false);  // 融合を外しておかないと真正面の画像の骨格が黄色オレンジ色になって見づらい


            // 画像取得
            System.Threading.Thread.Sleep(500);
            // Same priming round as the banzai capture. It raises GetImage_Flag and
            // GetRight3DImage_Flag2 at yaw 270, and no image from it is kept.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    // 正面
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                    System.Threading.Thread.Sleep(100);
                    PrintDialog.GetRight3DImage_Flag2 = true;
                }));

            // Waits for an active tool panel and exactly one player before any image is taken, as
            // in the banzai capture.
            while (!((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).IsToolPanelActive || ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).Get_NumPlayer() != 1)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }

            // Both flags must be clear before the first saved angle is requested.
            while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)  // まったく同じことをごくはわずかずれたタイミングでやると丸ごとミスることがあるので、確実に合わせる
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }


            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                // 左
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(315, 0, true);
                // The turn to yaw 315 has already been applied when the Front flag is raised, so
                // the capture shows the new angle.
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;

            }));
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }
            // 余分にもう一回、余韻でずれることが稀にあるため、
            PrintDialog.GetImage_Flag = true;
            // Repeats the capture at yaw 315 without turning, so the image read below comes from
            // the second completed round.
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }
            // ImageWeb_09_1 holds the yaw 315 view.
            ImageWeb_09_1 = PrintDialog.Front3DImage2;
            // 表示するの中心に見えるよう、画像の1/4をカットしておく
            int red_09 = (int)(ImageWeb_09_1.Width / 4);
            // Same middle-half crop. A width of 1920 gives red_09 = 480 and a kept width of 960,
            // starting at x = 480.
            ImageWeb_09_1 = new CroppedBitmap((BitmapImage)ImageWeb_09_1, new Int32Rect(red_09, 0, (int)(ImageWeb_09_1.Width - red_09 * 2), (int)(ImageWeb_09_1.Height)));
            ImageWeb_09_1.Freeze();

            if (ImageWeb_09_1 != null)
            {
                // 自分のPCでの保存先、Webの解説ページにある画像
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    System.Windows.Forms.Application.DoEvents();//DoEvents
                    // Local copies for this set go to folderCoursePath_Content[8] rather than
                    // index 5.
                    ManageImage.SaveDrawingToFile(ImageWeb_09_1, folderCoursePath_Content[8] + @"\ImageWeb_09_1.png", 1, false);
                    // アップロード用にも保存しておく
                    try
                    {
                        // Upload copy 001.png in RightSlide. Failures are swallowed.
                        if (SaveForUpload) ManageImage.SaveDrawingToFile(ImageWeb_09_1, pathUploadData_Subfolder + @"\001.png", 1, false);
                    }
                    catch
                    {
                    }
                }));
            }

            // 前の姿勢を保存してしまわないように
            PrintDialog.GetImage_Flag = true;

            // 正面
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                // 正面
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                // Second angle, yaw 0, 45 degrees on from 315.
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;

            }));
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }
            // 余分にもう一回、余韻でずれることが稀にあるため、
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }

            // ImageWeb_09_2 holds the yaw 0 view, cropped with red_09 recomputed from its own
            // width.
            ImageWeb_09_2 = PrintDialog.Front3DImage2;
            // 表示するの中心に見えるよう、画像の1/4をカットしておく
            red_09 = (int)(ImageWeb_09_2.Width / 4);
            ImageWeb_09_2 = new CroppedBitmap((BitmapImage)ImageWeb_09_2, new Int32Rect(red_09, 0, (int)(ImageWeb_09_2.Width - red_09 * 2), (int)(ImageWeb_09_2.Height)));
            ImageWeb_09_2.Freeze();

            if (ImageWeb_09_2 != null)
            {
                // 自分のPCでの保存先、Webの解説ページにある画像
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    System.Windows.Forms.Application.DoEvents();//DoEvents
                    ManageImage.SaveDrawingToFile(ImageWeb_09_2, folderCoursePath_Content[8] + @"\ImageWeb_09_2.png", 1, false);
                    // アップロード用にも保存しておく
                    try
                    {
                        // Upload copy 002.png.
                        if (SaveForUpload) ManageImage.SaveDrawingToFile(ImageWeb_09_2, pathUploadData_Subfolder + @"\002.png", 1, false);
                    }
                    catch
                    {
                    }
                }));
            }

            // 前の姿勢を保存してしまわないように
            PrintDialog.GetImage_Flag = true;

            // 右45度
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                // 右45度
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(45, 0, true);
                // Last angle, yaw 45, mirroring 315 on the other side of 0.
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;

            }));
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }
            // 余分にもう一回、余韻でずれることが稀にあるため、
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish)
                {
                    return;
                }
            }

            // ImageWeb_09_3 holds the yaw 45 view, read only after both rounds at that angle.
            ImageWeb_09_3 = PrintDialog.Front3DImage2;
            // 表示するの中心に見えるよう、画像の1/4をカットしておく
            red_09 = (int)(ImageWeb_09_3.Width / 4);
            ImageWeb_09_3 = new CroppedBitmap((BitmapImage)ImageWeb_09_3, new Int32Rect(red_09, 0, (int)(ImageWeb_09_3.Width - red_09 * 2), (int)(ImageWeb_09_3.Height)));
            ImageWeb_09_3.Freeze();

            if (ImageWeb_09_3 != null)
            {
                // 自分のPCでの保存先、Webの解説ページにある画像
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    System.Windows.Forms.Application.DoEvents();//DoEvents
                    // Local copy ImageWeb_09_3.png. After this the tool panel values kept at the
                    // start are restored.
                    ManageImage.SaveDrawingToFile(ImageWeb_09_3, folderCoursePath_Content[8] + @"\ImageWeb_09_3.png", 1, false);
                    // アップロード用にも保存しておく
                    try
                    {
                        // Upload copy 003.png, the last file of the RightSlide set.
                        if (SaveForUpload) ManageImage.SaveDrawingToFile(ImageWeb_09_3, pathUploadData_Subfolder + @"\003.png", 1, false);
                    }
                    catch
                    {
                    }
                }));
            }

            // 後始末
            // 3Dのセッティングを戻す
            ((WorkSpace_ColorView)(WorkSpace.workSpace_view1_color)).ToolPanel_RestoreValues();
            ((WorkSpace_3DView)(WorkSpace.workSpace_view2_3D)).ToolPanel_RestoreValues();
        }

    }
}
