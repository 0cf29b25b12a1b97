/*
 * Captures a rider's stride from six 3D viewpoints and writes each one as a PNG. First it records
 * both workspace views' tool panel settings and switches their display options. It then makes the
 * bones white and sets their radius to 0.12 through static fields on MainWindow. For each
 * viewpoint it sets static request flags on PrintDialog, rotates the 3D view on the workspace
 * dispatcher, and polls until other code clears those flags. It then reads
 * PrintDialog.Front3DImage2, crops it, freezes it, and saves it on this window's dispatcher. A
 * finally block restores the panel settings and bone appearance, including when
 * controlTime_ForceFinish stops the sequence early.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Xps.Packaging;

using Microsoft.Kinect;
using System.Windows.Media.Media3D;
using OpenTK.Graphics.OpenGL;
using System.Reactive.Linq;
using NAudio.Wave;
using OpenCvSharp;
using OpenTK;
using System.Windows.Interop;


namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_所作美ROM.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_所作美ROM : System.Windows.Window
    {

        /// <summary>
        /// Captures the stride from six fixed 3D camera angles. For each angle it crops the middle
        /// half and saves a PNG into content folder 6, and also into Upload\Stride\RightSlide when
        /// SaveForUpload is set. If controlTime_ForceFinish is set while waiting, the method
        /// returns at once; the remaining captures do not run, but the saved settings are restored.
        /// </summary>
        private void Get_StrideRightImage_ForWeb(bool SaveForUpload, string pathUploadData)
        {
            //アップロード用のデータ保存フォルダ----
            string pathUploadData_Subfolder = pathUploadData + @"\Stride";
            // Both upload folders are created whether or not SaveForUpload is set, so
            // pathUploadData must be a usable path on every call.
            if (!System.IO.Directory.Exists(pathUploadData_Subfolder))
            {
                // CreateDirectory also builds any missing parent folders, and does nothing if the
                // folder already exists.
                System.IO.Directory.CreateDirectory(pathUploadData_Subfolder);
            }
            // From here on the variable holds the RightSlide folder, which is where the numbered
            // upload copies 001 to 006 go.
            pathUploadData_Subfolder = pathUploadData + @"\Stride\RightSlide";
            if (!System.IO.Directory.Exists(pathUploadData_Subfolder))
            {
                System.IO.Directory.CreateDirectory(pathUploadData_Subfolder);
            }


            //1プレイ目を当てる
            WorkSpace_ColorView workSpace_view1_color_Pic = (WorkSpace_ColorView)WorkSpace.workSpace_view1_color;
            // Both casts throw InvalidCastException if the shared workspace slots hold other view
            // types.
            WorkSpace_3DView workSpace_view2_3D_Pic = (WorkSpace_3DView)WorkSpace.workSpace_view2_3D;

            // The current tool panel values are recorded before any option is changed, so the
            // finally block can put them back with ToolPanel_RestoreValues.
            workSpace_view1_color_Pic.ToolPanel_KeepValues();
            // Kept for the same reason as the color view: the 3D panel's options change below and
            // must be restored afterwards.
            workSpace_view2_3D_Pic.ToolPanel_KeepValues();


            //3d表示    ミラー OFF GanTime Ms,マーカー Ms OFF, 
            workSpace_view1_color_Pic.ToolPanel_KagamiSelect(false);
            // In the color view, guide lines are the only option switched on. Kagami, protractor,
            // marker, bone and PrivacyModo are all off.
            workSpace_view1_color_Pic.ToolPanel_GuideLineSelect(true);
            workSpace_view1_color_Pic.ToolPanel_ProtractorSelect(false);
            workSpace_view1_color_Pic.ToolPanel_MarkerSelect(false);
            workSpace_view1_color_Pic.ToolPanel_BoneSelect(false);
            workSpace_view1_color_Pic.ToolPanel_PrivacyModoSelect(false);

            // The 3D view gets its own set of options. These affect the captured frames, because
            // every image below is read from the 3D rendering.
            workSpace_view2_3D_Pic.ToolPanel_KagamiSelect(false);
            workSpace_view2_3D_Pic.ToolPanel_GuideLineSelect(false);
            workSpace_view2_3D_Pic.ToolPanel_ProtractorSelect(false);
            workSpace_view2_3D_Pic.ToolPanel_MarkerSelect(false);
            // BoneSelect and depth3DSelect take integer modes here rather than booleans; the
            // values 1 and 2 are passed as they stand.
            workSpace_view2_3D_Pic.ToolPanel_BoneSelect(1);
            workSpace_view2_3D_Pic.ToolPanel_depth3DSelect(2);
            workSpace_view2_3D_Pic.ToolPanel_FusionSelect(false);

            //骨の色を変更して、再読み込みを行わせる
            var current_16进数_boneColor_Play1 = MainWindow.boneColor_Play1;

            // The radius is saved next to the colour so that both can be put back in the finally
            // block, whatever way the method exits.
            var oldBoneRadio = MainWindow.cylinderBoneRadio;
            try
            {
            // These are static settings shared with the rest of the program, so every view that
            // reads them draws white bones 0.12 thick until the finally block restores them.
            MainWindow.boneColor_Play1 = System.Drawing.Color.White;
            MainWindow.cylinderBoneRadio = 0.12f;

            // Blocks the calling thread for 500 ms after the bone settings change and before the
            // first capture request is raised.
            System.Threading.Thread.Sleep(500);

            // GetImage_Flag is raised before the dispatcher call. The wait loops below end only
            // once other code has cleared both it and the second-stage flag.
            PrintDialog.GetImage_Flag = true;
            // Dispatcher.Invoke is synchronous, so the view has been rotated and the second flag
            // set before the polling loops start.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                // The first viewpoint is (270, 0). The later calls step the first argument by 45
                // through 315, 0, 45 and 90, then switch to (0, 270) for the last image.
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                System.Threading.Thread.Sleep(100);
                // This first request uses the Right3DImage flag pair. Every later request in the
                // method uses the Front3DImage flags.
                PrintDialog.GetRight3DImage_Flag2 = true;
            }));
            // Waits until the 3D view's tool panel is active and exactly one player is loaded
            // before waiting on the capture flags.
            while (!workSpace_view2_3D_Pic.IsToolPanelActive || workSpace_view2_3D_Pic.Get_NumPlayer() != 1)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                // Returning here skips the remaining captures, but the finally block still runs
                // and restores the saved settings.
                if (controlTime_ForceFinish) { return; }
            }
            // Polls every 10 ms and calls DoEvents so pending Windows messages are handled while
            // this thread waits for both flags to be cleared.
            while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            // The first front request for each viewpoint rotates the view on the dispatcher before
            // setting the second-stage flag.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                // Same angle as the right-image request above, so the front capture is taken from
                // the already rotated view.
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;
            }));
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }


            // The second front request at each angle sets both flags directly without rotating
            // again. The image that is read afterwards comes from this repeated request.
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }


            // Front3DImage2 is read only after the last wait loop for this angle has seen both
            // flags cleared.
            ImageWeb_07_1 = PrintDialog.Front3DImage2;
            // Keeps the middle half of the width. For example, a width of 1920 gives bufferW 480
            // and a crop from x 480 that is 960 wide. A width of 1001 gives bufferW 250 and a crop
            // 501 wide, because integer division truncates.
            int bufferW = (int)ImageWeb_07_1.Width / 4;   //もやなので切る
            // The cast requires Front3DImage2 to be a BitmapImage; any other BitmapSource type
            // throws InvalidCastException here.
            ImageWeb_07_1 = new CroppedBitmap((BitmapImage)ImageWeb_07_1,
                new System.Windows.Int32Rect(bufferW, 0, (int)ImageWeb_07_1.Width - (bufferW * 2), (int)ImageWeb_07_1.Height));
            // A frozen bitmap can be read from any thread, which lets the save run inside this
            // window's dispatcher call.
            ImageWeb_07_1.Freeze();
            if (ImageWeb_07_1 != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    System.Windows.Forms.Application.DoEvents();
                    // The course-folder save is outside the try block, so a failure here
                    // propagates out of Invoke. The finally block still restores the settings.
                    ManageImage.SaveDrawingToFile(ImageWeb_07_1, folderCoursePath_Content[6] + "\\" + "ImageWeb_07_1.png", 1.0, false);
                    try
                    {
                        // Only the upload copy is inside the try block. If that write fails, the
                        // exception is swallowed and the next viewpoint is still captured.
                        if (SaveForUpload)
                        {
                            // Upload copies are numbered in capture order, from 001 for (270, 0)
                            // to 006 for (0, 270).
                            ManageImage.SaveDrawingToFile(ImageWeb_07_1, pathUploadData_Subfolder + "\\001.png", 1.0, false);
                        }
                    }
                    catch { }
                }
                 ));
            }





            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                // Second viewpoint, 45 degrees on from the first in the first argument.
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(315, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;
            }));
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }


            // Repeated front request without rotation, matching the two-request pattern of the
            // first viewpoint.
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            ImageWeb_07_2 = PrintDialog.Front3DImage2;
            // bufferW is reused and recomputed from this image's own width, so views of different
            // sizes are each cropped to their middle half.
            bufferW = (int)ImageWeb_07_2.Width / 4;   //もやなので切る
            ImageWeb_07_2 = new CroppedBitmap((BitmapImage)ImageWeb_07_2,
                new System.Windows.Int32Rect(bufferW, 0, (int)ImageWeb_07_2.Width - (bufferW * 2), (int)ImageWeb_07_2.Height));
            ImageWeb_07_2.Freeze();
            if (ImageWeb_07_2 != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    System.Windows.Forms.Application.DoEvents();
                    ManageImage.SaveDrawingToFile(ImageWeb_07_2, folderCoursePath_Content[6] + "\\" + "ImageWeb_07_2.png", 1.0, false);
                    try
                    {
                        if (SaveForUpload)
                        {
                            ManageImage.SaveDrawingToFile(ImageWeb_07_2, pathUploadData_Subfolder + "\\002.png", 1.0, false);
                        }
                    }
                    catch { }
                }
                 ));
            }




            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                // Third viewpoint; the first argument wraps from 315 to 0.
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;
            }));
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            // Second request at the 0-degree viewpoint; its result is the one read into
            // ImageWeb_07_3.
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }


            ImageWeb_07_3 = PrintDialog.Front3DImage2;
            bufferW = (int)ImageWeb_07_3.Width / 4;   //もやなので切る
            ImageWeb_07_3 = new CroppedBitmap((BitmapImage)ImageWeb_07_3,
                new System.Windows.Int32Rect(bufferW, 0, (int)ImageWeb_07_3.Width - (bufferW * 2), (int)ImageWeb_07_3.Height));
            ImageWeb_07_3.Freeze();
            if (ImageWeb_07_3 != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    System.Windows.Forms.Application.DoEvents();
                    ManageImage.SaveDrawingToFile(ImageWeb_07_3, folderCoursePath_Content[6] + "\\" + "ImageWeb_07_3.png", 1.0, false);
                    try
                    {
                        if (SaveForUpload)
                        {
                            ManageImage.SaveDrawingToFile(ImageWeb_07_3, pathUploadData_Subfolder + "\\003.png", 1.0, false);
                        }
                    }
                    catch { }
                }
                 ));
            }




            // Fourth viewpoint at 45 follows the same raise, rotate, poll, repeat and read
            // sequence.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(45, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;
            }));
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }


            // Repeated request at 45 degrees before ImageWeb_07_4 is read.
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            ImageWeb_07_4 = PrintDialog.Front3DImage2;
            bufferW = (int)ImageWeb_07_4.Width / 4;   //もやなので切る
            ImageWeb_07_4 = new CroppedBitmap((BitmapImage)ImageWeb_07_4,
                new System.Windows.Int32Rect(bufferW, 0, (int)ImageWeb_07_4.Width - (bufferW * 2), (int)ImageWeb_07_4.Height));
            ImageWeb_07_4.Freeze();
            if (ImageWeb_07_4 != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    System.Windows.Forms.Application.DoEvents();
                    ManageImage.SaveDrawingToFile(ImageWeb_07_4, folderCoursePath_Content[6] + "\\" + "ImageWeb_07_4.png", 1.0, false);
                    try
                    {
                        if (SaveForUpload)
                        {
                            ManageImage.SaveDrawingToFile(ImageWeb_07_4, pathUploadData_Subfolder + "\\004.png", 1.0, false);
                        }
                    }
                    catch { }
                }
                 ));
            }





            // Fifth viewpoint at 90, which ends the sweep in the first argument.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;
            }));
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }


            // Repeated request at 90 degrees before ImageWeb_07_5 is read.
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            ImageWeb_07_5 = PrintDialog.Front3DImage2;
            bufferW = (int)ImageWeb_07_5.Width / 4;   //もやなので切る
            ImageWeb_07_5 = new CroppedBitmap((BitmapImage)ImageWeb_07_5,
                new System.Windows.Int32Rect(bufferW, 0, (int)ImageWeb_07_5.Width - (bufferW * 2), (int)ImageWeb_07_5.Height));
            ImageWeb_07_5.Freeze();
            if (ImageWeb_07_5 != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    System.Windows.Forms.Application.DoEvents();
                    ManageImage.SaveDrawingToFile(ImageWeb_07_5, folderCoursePath_Content[6] + "\\" + "ImageWeb_07_5.png", 1.0, false);
                    try
                    {
                        if (SaveForUpload)
                        {
                            ManageImage.SaveDrawingToFile(ImageWeb_07_5, pathUploadData_Subfolder + "\\005.png", 1.0, false);
                        }
                    }
                    catch { }
                }
                 ));
            }




            // The last viewpoint changes the second argument instead of the first, and its image
            // is also rotated before saving.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                // (0, 270) is the only call here with a nonzero second argument.
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 270, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;
            }));
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }


            // Repeated request before ImageWeb_07_6 is read.
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            ImageWeb_07_6 = PrintDialog.Front3DImage2;
            // The crop below uses the same middle-half rule. The 270-degree rotation then swaps
            // the dimensions; for example, a 960 by 1080 crop is saved as 1080 by 960.
            bufferW = (int)ImageWeb_07_6.Width / 4;   //もやなので切る

            ////Top反転
            var sourceTemp = new CroppedBitmap((BitmapImage)ImageWeb_07_6,
                new System.Windows.Int32Rect(bufferW, 0, (int)ImageWeb_07_6.Width - (bufferW * 2), (int)ImageWeb_07_6.Height));
            //反転・回転
            ImageWeb_07_6 = new TransformedBitmap(sourceTemp, new RotateTransform(270));   //なぜか 90 度回転とする

            // The transformed bitmap is frozen too, so the dispatcher save can read it.
            ImageWeb_07_6.Freeze();
            if (ImageWeb_07_6 != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    System.Windows.Forms.Application.DoEvents();
                    ManageImage.SaveDrawingToFile(ImageWeb_07_6, folderCoursePath_Content[6] + "\\" + "ImageWeb_07_6.png", 1.0, false);
                    try
                    {
                        if (SaveForUpload)
                        {
                            ManageImage.SaveDrawingToFile(ImageWeb_07_6, pathUploadData_Subfolder + "\\006.png", 1.0, false);
                        }
                    }
                    catch { }
                }
                 ));
            }






            }
            finally
            {
                //骨の色を戻す
                workSpace_view1_color_Pic.ToolPanel_RestoreValues();
                // This block runs after all six saves, after any early return on
                // controlTime_ForceFinish, and after an exception inside the try block. Both
                // panels get back the values recorded before the options were changed.
                workSpace_view2_3D_Pic.ToolPanel_RestoreValues();

                // Puts back the colour captured before the try block, so the other views stop
                // drawing white bones.
                MainWindow.boneColor_Play1 = current_16进数_boneColor_Play1;

                // Puts back the bone radius saved before the 0.12 override.
                MainWindow.cylinderBoneRadio = oldBoneRadio;
            }

        }




    }
}
