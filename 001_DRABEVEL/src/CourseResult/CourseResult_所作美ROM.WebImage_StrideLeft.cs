/*
 * Captures a sequence of 3D workspace views, saves each as a cropped PNG in the course content
 * folder, and can also save numbered copies for upload. Each capture sets PrintDialog's static
 * flags, asks the workspace dispatcher to turn the 3D view, and then polls until both flags read
 * false again. The loop then reads PrintDialog.Front3DImage2. Tool panel states and the static
 * bone colour and radius on MainWindow are saved first and overridden for the capture. The finally
 * block restores them on every exit path, including forced-finish returns and exceptions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using Microsoft.Kinect;
using System.Windows.Media.Animation;
using Timer = System.Timers.Timer;
using System.Windows.Threading;
using System.Collections.Concurrent;
using System.Threading;
using System.Data.Odbc;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using MathNet.Numerics.Optimization;

using OpenTK.Graphics.OpenGL;
using OpenTK.Input;
using System.Net.Security;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Numerics;
using MathNet.Numerics.Distributions;
using System.Windows.Media.Media3D;
using Page = System.Windows.Controls.Page;
using System.IO.Compression;




namespace DRABEVEL.CourseResult
{
    public partial class CourseResult_所作美ROM : Window
    {
        #region 2021.08.12 [Web Download]

        #region 下12放於作品集下載

        /// <summary>
        /// Produces six images, ImageWeb_08_1 to ImageWeb_08_6, in folderCoursePath_Content[7].
        /// When SaveForUpload is true, the same images are also written as 001.png to 006.png under
        /// pathUploadData\Stride\LeftSlide. The results are also left in the ImageWeb_08_n fields.
        /// The method returns early, without saving the remaining images, as soon as
        /// controlTime_ForceFinish is seen true during any wait.
        /// </summary>
        void Get_StrideLeftImage_ForWeb(bool SaveForUpload, string pathUploadData)
        {           
            //底下是建立上傳用的文件夾Stride
            string pathUploadData_Subfolder = pathUploadData + @"\Stride";
            // The Stride folder and then its LeftSlide child are each created only if absent. Both
            // are created even when SaveForUpload is false.
            if (!Directory.Exists(pathUploadData_Subfolder))
            {
                Directory.CreateDirectory(pathUploadData_Subfolder);
            }
            // From here on pathUploadData_Subfolder points at LeftSlide, the folder that receives
            // every numbered upload copy below.
            pathUploadData_Subfolder = pathUploadData + @"\Stride\LeftSlide";
            if (!Directory.Exists(pathUploadData_Subfolder))
            {
                Directory.CreateDirectory(pathUploadData_Subfolder);
            }

            #region 一開始的ToolPanel狀態保存
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();//保存數值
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


            // These are static fields on MainWindow, so overriding them changes rendering
            // everywhere until the finally block puts the saved values back.
            System.Drawing.Color colorBefore = MainWindow.boneColor_Play1;
            float cylinderBoneRadioBefore = MainWindow.cylinderBoneRadio;
            

            // Captured skeletons are drawn with white bones at a cylinder radius of 0.12 instead
            // of the user's settings.
            MainWindow.boneColor_Play1 = System.Drawing.Color.White;
            MainWindow.cylinderBoneRadio = 0.12f;
            // The try starts here, after the overrides, so the finally block only ever restores
            // values that were actually saved above. The region directives around it do not affect
            // the block structure.
            try
            {


            #endregion

            #region 旋轉至90度
            // Blocks the calling thread for 500 ms before the first view change is requested.
            System.Threading.Thread.Sleep(500);
            // GetImage_Flag is raised before the dispatch, and the second flag is raised inside
            // the lambda after the view change. A capture therefore starts only after the view has
            // been turned.
            PrintDialog.GetImage_Flag = true;
            // Dispatcher.Invoke is synchronous: the lambda runs on the workspace's dispatcher
            // thread and this method waits for it to finish. The 100 ms sleep inside the lambda
            // blocks that dispatcher thread, not this one.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {                
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                System.Threading.Thread.Sleep(100);
                // Only this first step uses the Right3DImage flag. Every later step uses the
                // Front3DImage flag and reads Front3DImage2.
                PrintDialog.GetRight3DImage_Flag2 = true;
            }));
            // Before any image is taken, the 3D view must report an active tool panel and exactly
            // one player. With zero or several players the loop keeps polling until that changes
            // or a forced finish is requested.
            while (!(   ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive 
                     && ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() == 1   ))
            {
                System.Threading.Thread.Sleep(10);
                // DoEvents lets queued Windows Forms messages run during each 10 ms poll, so the
                // UI keeps processing input while this loop spins.
                System.Windows.Forms.Application.DoEvents();
                // When a forced finish is requested, the method returns at once from inside the
                // capture sequence. The settings restore in the finally block still runs in that
                // case.
                if (controlTime_ForceFinish == true) return;
            }
            // This method never clears either flag. The loop ends only when other code sets both
            // to false, or when a forced finish makes the method return.
            while ((bool)PrintDialog.GetRight3DImage_Flag2 || (bool)PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true) return;
            }
            #endregion

            #region 取得原始圖
            // A second request at the same 270, 0 view, this time through the Front3DImage flag.
            // Its image is not read; the next block captures again without turning the view.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;
            }));
            while ((bool)PrintDialog.GetFront3DImage_Flag2 || (bool)PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true) return;
            }
            #endregion

            #region 取得旋轉角度的影像
            // Both flags are raised with no view change, so this capture is taken at whatever
            // angle the previous step left. The same pattern is used for every later image.
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while ((bool)PrintDialog.GetFront3DImage_Flag2 || (bool)PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true) return;
            }

            // Front3DImage2 is read only after both flags have cleared, which is the point at
            // which this method treats the capture as finished.
            ImageWeb_08_1 = PrintDialog.Front3DImage2;

            #region 影像裁切
            // Integer division gives a quarter of the width, and the crop keeps the middle half at
            // full height. For example, a width of 1920 gives w = 480 and a rectangle starting at
            // x = 480 that is 960 wide; a width of 1001 gives w = 250 and a width of 501.
            int w = (int)(ImageWeb_08_1.Width) / 4;
            // The cast goes through BitmapImage. If Front3DImage2 holds any other image type, an
            // InvalidCastException leaves the method, and only the finally restore runs.
            ImageWeb_08_1 = new CroppedBitmap((BitmapSource)(BitmapImage)ImageWeb_08_1, new Int32Rect(w, 0, (int)(ImageWeb_08_1.Width) - w * 2, (int)(ImageWeb_08_1.Height)));
            // Freezing makes the bitmap immutable and usable from other threads. This matters
            // because it is saved inside a call on this window's dispatcher.
            ImageWeb_08_1.Freeze();
            #endregion

            

            if (ImageWeb_08_1 != null)
            {
                // The course copy is saved outside the try, so a failure there propagates. The
                // upload copy sits in a try with an empty catch, so its failure is ignored and the
                // capture sequence continues.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    System.Windows.Forms.Application.DoEvents();
                    // The last two arguments, 1 and false, are passed to SaveDrawingToFile as they
                    // stand, the same for every image in this method.
                    ManageImage.SaveDrawingToFile(ImageWeb_08_1, folderCoursePath_Content[7] + @"\ImageWeb_08_1.png", 1, false);
                
                    try
                    {
                        if(SaveForUpload)
                        {
                            ManageImage.SaveDrawingToFile(ImageWeb_08_1, pathUploadData_Subfolder + @"\001.png", 1, false);
                        }
                    }
                    catch { }
                }));
            }
            #endregion

            #region 重疊取得135度      
            // The second image uses a view request of 315, 0, followed by the same wait, capture,
            // crop and save steps as the first.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(315, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;
            }));
            while ((bool)PrintDialog.GetFront3DImage_Flag2 || (bool)PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true) return;
            }
            #endregion

            #region 取得重疊角度的影像
            // The flags are raised again at the new angle without another view change, repeating
            // the capture pattern used at 136.
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while ((bool)PrintDialog.GetFront3DImage_Flag2 || (bool)PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true) return;
            }

            ImageWeb_08_2 = PrintDialog.Front3DImage2;

            #region 影像裁切
             // The same middle-half crop as the first image, computed from this image's own width.
             w = (int)(ImageWeb_08_2.Width) / 4;
            ImageWeb_08_2 = new CroppedBitmap((BitmapSource)(BitmapImage)ImageWeb_08_2, new Int32Rect(w, 0, (int)(ImageWeb_08_2.Width) - w * 2, (int)(ImageWeb_08_2.Height)));
            ImageWeb_08_2.Freeze();
            #endregion

            
            if (ImageWeb_08_2 != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    System.Windows.Forms.Application.DoEvents();
                    // Each image number maps to a fixed file name here and a matching three-digit
                    // name in the upload folder, for example ImageWeb_08_2.png and 002.png.
                    ManageImage.SaveDrawingToFile(ImageWeb_08_2, folderCoursePath_Content[7] + @"\ImageWeb_08_2.png", 1, false);
                    try
                    {
                        if (SaveForUpload)
                        {
                            ManageImage.SaveDrawingToFile(ImageWeb_08_2, pathUploadData_Subfolder + @"\002.png", 1, false);
                        }
                    }
                    catch { }
                }));
                
            }
            #endregion

            #region 重疊取得180度
            // The third image uses a view request of 0, 0.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;
            }));
            while ((bool)PrintDialog.GetFront3DImage_Flag2 || (bool)PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true) return;
            }
            #endregion

            #region 取得重疊角度的影像
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while ((bool)PrintDialog.GetFront3DImage_Flag2 || (bool)PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true) return;
            }

            // The captured image again comes from the shared static Front3DImage2, so each step
            // must finish its wait before reading it.
            ImageWeb_08_3 = PrintDialog.Front3DImage2;

            #region 影像裁切
             w = (int)(ImageWeb_08_3.Width) / 4;
            ImageWeb_08_3 = new CroppedBitmap((BitmapSource)(BitmapImage)ImageWeb_08_3, new Int32Rect(w, 0, (int)(ImageWeb_08_3.Width) - w * 2, (int)(ImageWeb_08_3.Height)));
            ImageWeb_08_3.Freeze();
            #endregion

           
            if (ImageWeb_08_3 != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    System.Windows.Forms.Application.DoEvents();
                    ManageImage.SaveDrawingToFile(ImageWeb_08_3, folderCoursePath_Content[7] + @"\ImageWeb_08_3.png", 1, false);
                    try
                    {
                        if (SaveForUpload)
                        {
                            ManageImage.SaveDrawingToFile(ImageWeb_08_3, pathUploadData_Subfolder + @"\003.png", 1, false);
                        }
                    }
                    catch { }
                }));
            }
            #endregion

            #region 重疊取得45度
            // The fourth image uses a view request of 45, 0.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(45, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;
            }));
            while ((bool)PrintDialog.GetFront3DImage_Flag2 || (bool)PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true) return;
            }
            #endregion

            #region 取得重疊角度的影像
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while ((bool)PrintDialog.GetFront3DImage_Flag2 || (bool)PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true) return;
            }

            ImageWeb_08_4 = PrintDialog.Front3DImage2;

            #region 影像裁切
             w = (int)(ImageWeb_08_4.Width) / 4;
            ImageWeb_08_4 = new CroppedBitmap((BitmapSource)(BitmapImage)ImageWeb_08_4, new Int32Rect(w, 0, (int)(ImageWeb_08_4.Width) - w * 2, (int)(ImageWeb_08_4.Height)));
            ImageWeb_08_4.Freeze();
            #endregion

            
            if (ImageWeb_08_4 != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    System.Windows.Forms.Application.DoEvents();
                    ManageImage.SaveDrawingToFile(ImageWeb_08_4, folderCoursePath_Content[7] + @"\ImageWeb_08_4.png", 1, false);
                    try
                    {
                        if (SaveForUpload)
                        {
                            ManageImage.SaveDrawingToFile(ImageWeb_08_4, pathUploadData_Subfolder + @"\004.png", 1, false);
                        }
                    }
                    catch { }
                }));
            }
            #endregion

            #region 重疊取得90度
            // The fifth image uses a view request of 90, 0.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;
            }));
            while ((bool)PrintDialog.GetFront3DImage_Flag2 || (bool)PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true) return;
            }
            #endregion

            #region 取得重疊角度的影像
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while ((bool)PrintDialog.GetFront3DImage_Flag2 || (bool)PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true) return;
            }

            ImageWeb_08_5 = PrintDialog.Front3DImage2;

            #region 影像裁切
             w = (int)(ImageWeb_08_5.Width) / 4;
            ImageWeb_08_5 = new CroppedBitmap((BitmapSource)(BitmapImage)ImageWeb_08_5, new Int32Rect(w, 0, (int)(ImageWeb_08_5.Width) - w * 2, (int)(ImageWeb_08_5.Height)));
            ImageWeb_08_5.Freeze();
            #endregion

           
            if (ImageWeb_08_5 != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    System.Windows.Forms.Application.DoEvents();
                    ManageImage.SaveDrawingToFile(ImageWeb_08_5, folderCoursePath_Content[7] + @"\ImageWeb_08_5.png", 1, false);
                    try
                    {
                        if (SaveForUpload)
                        {
                            ManageImage.SaveDrawingToFile(ImageWeb_08_5, pathUploadData_Subfolder + @"\005.png", 1, false);
                        }
                    }
                    catch { }
                }));
            }
            #endregion

            #region 重疊取得270度
            // The sixth image is the only one that changes the second view argument, using 0, 270.
            // It is also the only one rotated after cropping.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 270, true);
                System.Threading.Thread.Sleep(100);
                PrintDialog.GetFront3DImage_Flag2 = true;
            }));
            while ((bool)PrintDialog.GetFront3DImage_Flag2 || (bool)PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true) return;
            }
            #endregion

            #region 取得重疊角度的影像
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while ((bool)PrintDialog.GetFront3DImage_Flag2 || (bool)PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish == true) return;
            }

            ImageWeb_08_6 = PrintDialog.Front3DImage2;

            #region 影像裁切
             w = (int)(ImageWeb_08_6.Width) / 4;
            // The crop is held in a local so that it can be wrapped by the rotation below instead
            // of being stored directly in the field.
            CroppedBitmap croppedBitmap = new CroppedBitmap((BitmapSource)(BitmapImage)ImageWeb_08_6, new Int32Rect(w, 0, (int)(ImageWeb_08_6.Width) - w * 2, (int)(ImageWeb_08_6.Height)));

            // RotateTransform(90) turns the crop a quarter turn clockwise and swaps its
            // dimensions. For example, a 1920 x 1080 capture crops to 960 x 1080 and becomes 1080
            // x 960.
            ImageWeb_08_6 = new TransformedBitmap((BitmapSource)(CroppedBitmap)croppedBitmap, new RotateTransform(90));
            ImageWeb_08_6.Freeze();
            #endregion

           
            if (ImageWeb_08_6 != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    System.Windows.Forms.Application.DoEvents();
                    ManageImage.SaveDrawingToFile(ImageWeb_08_6, folderCoursePath_Content[7] + @"\ImageWeb_08_6.png", 1, false);
                    try
                    {
                        if (SaveForUpload)
                        {
                            // The upload copy is 006.png, which completes the numbering 001 to 006
                            // in LeftSlide when every step finishes without a forced finish.
                            ManageImage.SaveDrawingToFile(ImageWeb_08_6, pathUploadData_Subfolder + @"\006.png", 1, false);
                        }
                    }
                    catch { }
                }));
            }
            #endregion

            }
            finally
            {
            #region 一開始的ToolPanel狀態還原
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

            

            // The bone colour and radius are restored after the tool panels. This runs on normal
            // completion, on each forced-finish return and on any exception thrown in the try.
            MainWindow.boneColor_Play1 = colorBefore;
            MainWindow.cylinderBoneRadio = cylinderBoneRadioBefore;
            #endregion
            }
        }

        #endregion
        #endregion
    }
}
