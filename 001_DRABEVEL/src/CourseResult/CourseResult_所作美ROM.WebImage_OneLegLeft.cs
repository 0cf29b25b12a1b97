/*
 * Captures five cropped views of the 3D workspace for a left single-leg stance and writes each one
 * as a PNG into the course folder and, if asked, into an upload folder. The method first keeps
 * both workspace views' tool-panel settings and then overrides them. It drives every capture
 * through static flags on PrintDialog: it raises GetImage_Flag plus a per-view flag, asks the
 * workspace dispatcher to change the 3D view, and polls until both flags drop back to false. Every
 * wait pumps Windows Forms messages and returns at once when controlTime_ForceFinish becomes true.
 * Each finished image is cropped to its middle half, frozen, and saved on this window's dispatcher
 * before the next view is requested.
 */
using Microsoft.Kinect;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZXing.QrCode.Internal;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_所作美ROM.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_所作美ROM : Window
    {
        /// <summary>
        /// SaveForUpload decides only whether the numbered 001 to 005 copies go under
        /// pathUploadData; the ImageWeb_04_1 to ImageWeb_04_5 files in folderCoursePath_Content[3]
        /// are written either way. The results also stay in the fields ImageWeb_04_1 to
        /// ImageWeb_04_5, and each field is overwritten as its view completes.
        /// </summary>
        private void Get_OneLegLeftImage_ForWeb(bool SaveForUpload, string pathUploadData)
        {
            // The KataasiDachi folder is created first, and the variable is then reused for its
            // LeftSlide subfolder.
            var pathUploadData_Subfolder = pathUploadData + "\\KataasiDachi";
            if (Directory.Exists(pathUploadData_Subfolder) == false)
            {
                Directory.CreateDirectory(pathUploadData_Subfolder);
            }
            // From here on pathUploadData_Subfolder names KataasiDachi\LeftSlide, and every upload
            // file below (001.png to 005.png) is written there.
            pathUploadData_Subfolder = pathUploadData + "\\KataasiDachi\\LeftSlide";
            if (Directory.Exists(pathUploadData_Subfolder) == false)
            {
                Directory.CreateDirectory(pathUploadData_Subfolder);
            }

            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_GuideLineSelect(true);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_ProtractorSelect(false);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_MarkerSelect(false);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_PrivacyModoSelect(false);

            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_GuideLineSelect(false);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_ProtractorSelect(false);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_MarkerSelect(false);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_FusionSelect(false);

            
            // Gives the tool-panel changes above 500 ms before the first capture request. Those
            // changes leave guide lines on in the color view and set BoneSelect 1 and
            // depth3DSelect 2 in the 3D view, with the other options off.
            System.Threading.Thread.Sleep(500);
            // Raised here and expected to fall back to false once a capture is done. This method
            // never clears it, so the waits below end only when it is reset elsewhere or the run
            // is forced to finish.
            PrintDialog.GetImage_Flag = true;
            // Invoke is synchronous, so the view change and the flag set inside it have both run
            // on the workspace's dispatcher before the wait loops start.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(
                               System.Windows.Threading.DispatcherPriority.Normal,
                               (Action)(() =>
                               {
                                   // The first request uses angle argument 270 and sets the Right
                                   // flag. No image from this round is read here; the round only
                                   // comes before the readiness wait.
                                   WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                                   // The 100 ms pause runs on the workspace's dispatcher, between
                                   // the view change and the capture flag, and blocks that
                                   // dispatcher meanwhile.
                                   System.Threading.Thread.Sleep(100);
                                   PrintDialog.GetRight3DImage_Flag2 = true;
                               }));

            // Blocks until the 3D view reports its tool panel active and Get_NumPlayer() returns
            // exactly 1. With 0 or 2 players it keeps polling until controlTime_ForceFinish is
            // set.
            while (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false ||
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
            {
                // Polls every 10 ms and pumps pending Windows Forms messages between checks.
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    // A forced finish returns without saving any further images and skips the
                    // RestoreValues calls at the end, so the panels keep the settings chosen
                    // above.
                    return;
                }
            }

            // Both the Right flag and GetImage_Flag must be false before the next request is made.
            while (PrintDialog.GetRight3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return;
                }
            }
       

            // Each of the five views follows the same pattern. The code requests the view at an
            // angle and waits, then raises both flags again without moving the view and waits a
            // second time. Only the image from that second request is kept. This first view uses
            // angle 270 again.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(
                               System.Windows.Threading.DispatcherPriority.Normal,
                               (Action)(() =>
                               {
                                   WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                                   System.Threading.Thread.Sleep(100);
                                   PrintDialog.GetFront3DImage_Flag2 = true;
                               }));

            while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return;
                }
            }

            // This is the second request at the same angle, with no view change. Front3DImage2 is
            // read only after this request completes.
            PrintDialog.GetImage_Flag = true;

            PrintDialog.GetFront3DImage_Flag2 = true;

            while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return;
                }
            }
           
            // Front3DImage2 must be a BitmapImage for the cast below; a BitmapSource of any other
            // type throws InvalidCastException.
            ImageWeb_04_1 = PrintDialog.Front3DImage2;
            // Trims a quarter of the width from each side and keeps the full height. For a
            // 1920-wide image the trim is 480, the rectangle starts at x 480, and its width is
            // 1920 − 960 = 960. Integer division rounds the trim down, so for width 1282 the trim
            // is 320 and the kept width is 642.
            int getTrimmingWidth = (int)ImageWeb_04_1.Width / 4;
            ImageWeb_04_1 = new CroppedBitmap((BitmapImage)ImageWeb_04_1, new Int32Rect(getTrimmingWidth, 0, (int)ImageWeb_04_1.Width - getTrimmingWidth * 2, (int)ImageWeb_04_1.Height));
            // Freeze makes the bitmap read-only, so the save below can use it on this window's
            // dispatcher thread even though it was created on another thread.
            ImageWeb_04_1.Freeze();

            if (ImageWeb_04_1 != null)
            {
                // The save runs synchronously on this window's dispatcher, so both files are
                // written before the next view is requested.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    System.Windows.Forms.Application.DoEvents();

                    // This is the course copy. It sits outside the try block, so an exception from
                    // this save is not caught inside the lambda.
                    ManageImage.SaveDrawingToFile(ImageWeb_04_1, folderCoursePath_Content[3] + "\\ImageWeb_04_1.png", 1, false);

                    // Only the upload copy is guarded. A failure writing 001.png is ignored and
                    // the run goes on to the next view.
                    try
                    {
                        if (SaveForUpload == true)
                        {
                            ManageImage.SaveDrawingToFile(ImageWeb_04_1, pathUploadData_Subfolder + "\\001.png", 1, false);
                        }
                    }
                    catch
                    {

                    }

                    return;
                }));
            }

            // The second view uses angle argument 315 and is saved as ImageWeb_04_2 and 002.png.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(
                               System.Windows.Threading.DispatcherPriority.Normal,
                               (Action)(() =>
                               {
                                   WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(315, 0, true);
                                   System.Threading.Thread.Sleep(100);
                                   PrintDialog.GetFront3DImage_Flag2 = true;
                               }));

            while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return;
                }
            }

            // Repeats the request at 315 without changing the view; the image from this round is
            // the one kept.
            PrintDialog.GetImage_Flag = true;

            PrintDialog.GetFront3DImage_Flag2 = true;

            while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return;
                }
            }

            ImageWeb_04_2 = PrintDialog.Front3DImage2;
            // Applies the same centered crop as the first view, recomputed from this image's own
            // width.
            getTrimmingWidth = (int)ImageWeb_04_2.Width / 4;
            ImageWeb_04_2 = new CroppedBitmap((BitmapImage)ImageWeb_04_2, new Int32Rect(getTrimmingWidth, 0, (int)ImageWeb_04_2.Width - getTrimmingWidth * 2, (int)ImageWeb_04_2.Height));
            ImageWeb_04_2.Freeze();

            if (ImageWeb_04_2 != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    System.Windows.Forms.Application.DoEvents();

                    // Course copy of the second view; as with the first view, a failure here is
                    // not swallowed.
                    ManageImage.SaveDrawingToFile(ImageWeb_04_2, folderCoursePath_Content[3] + "\\ImageWeb_04_2.png", 1, false);

                    try
                    {
                        if (SaveForUpload == true)
                        {
                            // Upload copy of the second view; errors are discarded by the empty
                            // catch.
                            ManageImage.SaveDrawingToFile(ImageWeb_04_2, pathUploadData_Subfolder + "\\002.png", 1, false);
                        }
                    }
                    catch
                    {

                    }

                    return;
                }));
            }

            // The third view uses angle argument 0 and is saved as ImageWeb_04_3 and 003.png.
            // Across the five views the arguments run 270, 315, 0, 45, 90, each 45 apart and
            // wrapping past 360 to 0.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(
                               System.Windows.Threading.DispatcherPriority.Normal,
                               (Action)(() =>
                               {
                                   WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                                   System.Threading.Thread.Sleep(100);
                                   PrintDialog.GetFront3DImage_Flag2 = true;
                               }));

            while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return;
                }
            }

            // Second request at 0 with the view unchanged; only this result is read below.
            PrintDialog.GetImage_Flag = true;

            PrintDialog.GetFront3DImage_Flag2 = true;

            while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return;
                }
            }

            ImageWeb_04_3 = PrintDialog.Front3DImage2;
            // Centered crop again. For example, a width of 1280 gives a trim of 320 and a kept
            // width of 640.
            getTrimmingWidth = (int)ImageWeb_04_3.Width / 4;
            ImageWeb_04_3 = new CroppedBitmap((BitmapImage)ImageWeb_04_3, new Int32Rect(getTrimmingWidth, 0, (int)ImageWeb_04_3.Width - getTrimmingWidth * 2, (int)ImageWeb_04_3.Height));
            ImageWeb_04_3.Freeze();

            if (ImageWeb_04_3 != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    System.Windows.Forms.Application.DoEvents();

                    // Saved under the course folder as ImageWeb_04_3.png.
                    ManageImage.SaveDrawingToFile(ImageWeb_04_3, folderCoursePath_Content[3] + "\\ImageWeb_04_3.png", 1, false);

                    try
                    {
                        if (SaveForUpload == true)
                        {
                            ManageImage.SaveDrawingToFile(ImageWeb_04_3, pathUploadData_Subfolder + "\\003.png", 1, false);
                        }
                    }
                    catch
                    {

                    }

                    return;
                }));
            }

            // The fourth view uses angle argument 45 and is saved as ImageWeb_04_4 and 004.png.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(
                               System.Windows.Threading.DispatcherPriority.Normal,
                               (Action)(() =>
                               {
                                   WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(45, 0, true);
                                   System.Threading.Thread.Sleep(100);
                                   PrintDialog.GetFront3DImage_Flag2 = true;
                               }));

            while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return;
                }
            }

            // Repeat request at 45; the earlier round at this angle only served to move the view.
            PrintDialog.GetImage_Flag = true;

            PrintDialog.GetFront3DImage_Flag2 = true;

            while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return;
                }
            }

            ImageWeb_04_4 = PrintDialog.Front3DImage2;
            // Same quarter-per-side trim as the other views, applied to this view's own width.
            getTrimmingWidth = (int)ImageWeb_04_4.Width / 4;
            ImageWeb_04_4 = new CroppedBitmap((BitmapImage)ImageWeb_04_4, new Int32Rect(getTrimmingWidth, 0, (int)ImageWeb_04_4.Width - getTrimmingWidth * 2, (int)ImageWeb_04_4.Height));
            ImageWeb_04_4.Freeze();

            if (ImageWeb_04_4 != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    System.Windows.Forms.Application.DoEvents();

                    ManageImage.SaveDrawingToFile(ImageWeb_04_4, folderCoursePath_Content[3] + "\\ImageWeb_04_4.png", 1, false);

                    try
                    {
                        if (SaveForUpload == true)
                        {
                            // Upload copy 004.png, written only when SaveForUpload is true, with
                            // any exception ignored.
                            ManageImage.SaveDrawingToFile(ImageWeb_04_4, pathUploadData_Subfolder + "\\004.png", 1, false);
                        }
                    }
                    catch
                    {

                    }
                    return;
                }));
            }

            // The fifth and last view uses angle argument 90 and is saved as ImageWeb_04_5 and
            // 005.png. This closes a 180 span from 270 through 0 to 90.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(
                               System.Windows.Threading.DispatcherPriority.Normal,
                               (Action)(() =>
                               {
                                   WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                                   System.Threading.Thread.Sleep(100);
                                   PrintDialog.GetFront3DImage_Flag2 = true;
                               }));

            while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return;
                }
            }

            // Final repeat request, again without moving the view, before Front3DImage2 is read.
            PrintDialog.GetImage_Flag = true;

            PrintDialog.GetFront3DImage_Flag2 = true;

            while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true)
                {
                    return;
                }
            }

            ImageWeb_04_5 = PrintDialog.Front3DImage2;
            getTrimmingWidth = (int)ImageWeb_04_5.Width / 4;
            ImageWeb_04_5 = new CroppedBitmap((BitmapImage)ImageWeb_04_5, new Int32Rect(getTrimmingWidth, 0, (int)ImageWeb_04_5.Width - getTrimmingWidth * 2, (int)ImageWeb_04_5.Height));
            ImageWeb_04_5.Freeze();

            // After this last save, both workspace views get back the tool-panel values kept at
            // the start. That happens only when none of the waits was cut short by
            // controlTime_ForceFinish.
            if (ImageWeb_04_5 != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    System.Windows.Forms.Application.DoEvents();

                    ManageImage.SaveDrawingToFile(ImageWeb_04_5, folderCoursePath_Content[3] + "\\ImageWeb_04_5.png", 1, false);

                    try
                    {
                        if (SaveForUpload == true)
                        {
                            // Last upload file, 005.png; like the others, it is skipped when
                            // SaveForUpload is false.
                            ManageImage.SaveDrawingToFile(ImageWeb_04_5, pathUploadData_Subfolder + "\\005.png", 1, false);
                        }
                    }
                    catch
                    {

                    }

                    return;
                }));
            }

            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
        }
    }
}
