/*
 * Produces the result-sheet images for a course of ten recorded items, either by capturing them
 * from the workspace or by reloading PNGs saved by earlier runs. For each capture, a worker thread
 * loads the item's recording into the workspace player and sets up the colour and 3D tool panels.
 * It then requests a capture through static flags on PrintDialog and polls them in 10 ms steps,
 * then crops, displays and saves the result. Controls are only touched through Dispatcher.Invoke
 * on the window that owns them. Each wait loop on the worker returns as soon as
 * controlTime_ForceFinish is set. After all items it scores the measurement map, on upload runs
 * writes JSON, a PDF and an upload mark, and restores the bone colours, background and windows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Drawing;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_所作美ROM.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_所作美ROM : Window
    {
        //ユーザーシートのPDF出力、アップロード用
        private void GetAllImages(bool recalculateScore = false)
        {
            // Every later step indexes folderCoursePath_Content from 0 to 9, so an array shorter
            // than ten entries ends the call here, before any dialog, timer, colour or window
            // state is touched.
            if (folderCoursePath_Content.Length < 10)
            {
                return;
            }
            
            // The wait dialog is only created and given an owner here; it is shown at the very end
            // of this method, after the worker thread has started, and the worker closes it
            // through the dialog's own dispatcher when a full run finishes.
            waitDialog = new WaitDialog(false);
            waitDialog.Owner = this;
            // dispatcherTimer gets dispatcherTimer_Tick as a handler and an interval of 0 h 2 min
            // 0 s, and starts before any capture. The worker calls Stop only at the end of a
            // complete run, so a run that returns early does not stop it.
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 2, 0);
            dispatcherTimer.Start();

            // Both this window and the main window are disabled while the worker drives the player
            // and views. The main window is changed through its own dispatcher; both are enabled
            // again only at the end of a complete run.
            this.IsEnabled = false;
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                MainWindow.myMainWindows.IsEnabled = false;
            }));

            // The three original bone colours are kept in fields so the worker can put them back.
            // boneColor_Play1 is also restored around each web-image call, and all three are
            // restored after the last item.
            boneColor_Live_OriginalValue = MainWindow.boneColor_Live;
            boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
            boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;

            // Captures for the sheet are taken on the WhiteSmoke background set below, so any bone
            // colour equal to White is replaced by DarkGray; other colours stay as they are.
            // Example: Play1 White becomes DarkGray, Play1 Red stays Red.
            if(MainWindow.boneColor_Live == Color.White)
            {
                MainWindow.boneColor_Live = Color.DarkGray;
            }
            if (MainWindow.boneColor_Play1 == Color.White)
            {
                MainWindow.boneColor_Play1 = Color.DarkGray;
            }
            if (MainWindow.boneColor_Play2 == Color.White)
            {
                MainWindow.boneColor_Play2 = Color.DarkGray;
            }

            // The background alternates during the run: WhiteSmoke for sheet captures, Black
            // around each web-image call, and Black again once every item is done.
            OpenTK_Body.Background = Color.WhiteSmoke;

            // All item processing runs on this new thread so the calling thread can go on to show
            // the wait dialog. Controls are reached only through Dispatcher.Invoke, and progress
            // on other threads is detected by polling shared static state.
            new Thread(() =>
            {
                // Waits in 10 ms steps until the workspace player exists and reports a loaded
                // video. A forced finish returns from the thread at once, which also skips the
                // restore steps at its end.
                while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish)
                    {
                        return;
                    }
                }

                // wasUploadBefore is true exactly when CheckWasSavedForUpload returns false. When
                // it stays true, every item is regenerated whatever files exist, scores are
                // recomputed, web images are produced and JSON, PDF and the upload mark are
                // written.
                bool wasUploadBefore = CheckWasSavedForUpload() == false;
                // A second length check inside the thread. Returning here skips everything below,
                // including the timer stop and the re-enabling of both windows.
                if(folderCoursePath_Content.Length < 10)
                {
                    return;
                }

                // saveFolderPath stays null unless an upload run was requested and
                // CreateFolderForUpload returned a path.
                string saveFolderPath = null;
                if(wasUploadBefore == true)
                {
                    saveFolderPath = CreateFolderForUpload();
                }
                // Without an upload folder the run falls back to a normal sheet refresh.
                // wasUploadBefore becomes false, so the upload-only web-image blocks, the JSON,
                // the PDF and the upload mark are all skipped.
                if(saveFolderPath == null)
                {
                    wasUploadBefore = false;
                }

                // Item 0 is regenerated when its resultImage_1.png is missing, on an upload run,
                // or when recalculateScore is passed. Otherwise the saved PNG is shown. Unlike
                // most later items, item 0 needs only this one file.
                if (File.Exists(folderCoursePath_Content[0] + @"\resultImage_1.png") == false ||
                    wasUploadBefore == true ||
                    recalculateScore == true)
                {
                    // IsVideoCharged is cleared before the file is sent to the player, so the wait
                    // loop below cannot finish on the recording that was already loaded.
                    // CourseResultHelper.SelectedItem is set to the item index first; each item
                    // block repeats this order with its own index.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        CourseResultHelper.SelectedItem = 0;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[0], CourseResultHelper.CourseResult_title);
                    }));

                    // Waits for the item 0 recording to finish loading, or returns on a forced
                    // finish.
                    while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                    //メジャーの設定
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
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(0);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_FusionSelect(false);

                    // KeepValues stores the tool-panel state before the settings above, and
                    // RestoreValues puts it back after the captures. On a forced-finish return in
                    // between, the restore is skipped. For item 0 the colour view has bones off
                    // and the 3D view uses BoneSelect(0). The 500 ms pause comes after the
                    // settings change.
                    Thread.Sleep(500);

                    //画面を切り替えて画像を保存
                    PrintDialog.GetImage_Flag = true;
                    // Capture handshake: GetImage_Flag is raised on the worker, then on the
                    // workspace dispatcher the colour view is selected and, after a 100 ms sleep
                    // there, GetVideoImage_Flag1 is raised. The result is only read once both
                    // flags read false again.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetVideoImage_Flag1 = true;
                    }));
                    // The loop needs both flags to be false. If either stays raised, the worker
                    // waits until the forced finish.
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // The capture is taken by cloning PrintDialog.VideoImage, which later captures
                    // reuse.
                    ColorVideo_FirstImage = PrintDialog.VideoImage.Clone();

                    //4分割して、両側のカメラの映り込みを除外
                    int croppedXPos = (int)ColorVideo_FirstImage.Width / 4;
                    // The kept rectangle starts a quarter of the width in from the left and spans
                    // the width minus two quarters, at full height. Example: width 1920 gives x
                    // 480 and width 960; width 1001 gives x 250 and width 501. The arguments are
                    // evaluated before the assignment, so Width is still that of the uncropped
                    // image. The DrawingImage cast throws if the capture is of another type.
                    ColorVideo_FirstImage = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_FirstImage),
                        new Int32Rect(croppedXPos, 0, (int)ColorVideo_FirstImage.Width - croppedXPos * 2, (int)ColorVideo_FirstImage.Height));

                    // The cropped bitmap is created on this worker thread. Freezing it is what
                    // lets the UI thread use it as an Image.Source and save it in the Invoke
                    // below.
                    ColorVideo_FirstImage.Freeze();
                    if (ColorVideo_FirstImage != null)
                    {
                        // Display and save run together on this window's dispatcher. The PNG
                        // written here is the file the reuse branch of later runs loads instead of
                        // capturing.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_front_2.Source = ColorVideo_FirstImage;
                            System.Windows.Forms.Application.DoEvents();

                            // The file name matches the existence test that chose this branch.
                            // Renaming it means changing both places, or the item is regenerated
                            // on every run.
                            ManageImage.SaveDrawingToFile(ColorVideo_FirstImage, folderCoursePath_Content[0] + @"\resultImage_1.png", 1, false);
                        }));
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

                    //boneの色をもとにもどす
                    MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                    // Only Play1's bone colour goes back to its saved value for the web image.
                    // Live and Play2 keep any DarkGray substitution until the end of the run.
                    OpenTK_Body.Background = Color.Black;

                    // For item 0 the lateral web image is requested on every regeneration, with
                    // wasUploadBefore and a saveFolderPath that may be null. Most later items call
                    // their web-image method only on upload runs.
                    Get_LateralImage_ForWeb(wasUploadBefore, saveFolderPath);
                    // On a forced finish the timer has already put the colours back; stop before
                    // the sheet colour and background are reapplied.
                    if (controlTime_ForceFinish)
                    {
                        return;
                    }

                    // The sheet settings are reapplied for the next item: DarkGray only when the
                    // saved Play1 colour was White, and the WhiteSmoke background.
                    if (boneColor_Play1_OriginalValue == Color.White)
                    {
                        MainWindow.boneColor_Play1 = Color.DarkGray;
                    }
                    OpenTK_Body.Background = Color.WhiteSmoke;
                }
                else
                {
                    // Reuse branch: nothing is captured or rescored. The stored PNG is loaded into
                    // the sheet control.
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(10);
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        // Image.FromFile holds the file open until the Bitmap is disposed. The
                        // conversion to a WPF bitmap and the Clone both happen inside the using
                        // block, before that disposal.
                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[0] + @"\resultImage_1.png"))
                        {
                            img_front_2.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        // This loop runs on the UI thread inside the Invoke. It pumps messages in
                        // 10 ms steps for as long as img_front_2.ActualHeight is not 0, and it
                        // does not check controlTime_ForceFinish.
                        while (img_front_2.ActualHeight != 0)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                    }));
                }

                // Item 1 needs two files, resultImage_1.png from the colour view and
                // resultImage_2.png from the 3D view. If either is missing, on an upload run, or
                // with recalculateScore, both images are produced again.
                if (File.Exists(folderCoursePath_Content[1] + @"\resultImage_1.png") == false ||
                    File.Exists(folderCoursePath_Content[1] + @"\resultImage_2.png") == false ||
                    wasUploadBefore == true ||
                    recalculateScore == true)
                {
                    // Loads item 1's recording with SelectedItem 1, using the same
                    // clear-then-select order as item 0.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        CourseResultHelper.SelectedItem = 1;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[1], CourseResultHelper.CourseResult_title);
                    }));

                    while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                    //メジャーの設定
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_GuideLineSelect(true);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_ProtractorSelect(false);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_MarkerSelect(false);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(true);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_PrivacyModoSelect(false);

                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_GuideLineSelect(false);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_ProtractorSelect(false);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_MarkerSelect(false);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_FusionSelect(false);

                    // For item 1 the colour view shows bones and the 3D view uses BoneSelect(1).
                    // The pause follows those settings.
                    Thread.Sleep(500);

                    // Scores for item 1 are recomputed from the just-loaded recording, before any
                    // capture, but only on recalculation or upload runs. A null
                    // measureControlPlay1 skips the call.
                    if (recalculateScore == true || wasUploadBefore == true)
                    {
                        //スコアしたやつを確実に再計算する。ファイルはあるがデータがない場合のため。
                        try
                        {
                            if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
                            {
                                DRABEVEL.Measure.MeasureHelper.measureControlPlay1.RecordMaxScore(folderCoursePath_Content[1]);
                            }
                        }
                        catch (Exception r_ex)
                        {
                            // A failed recalculation is only logged, with message and stack trace.
                            // The captures for this item still go ahead.
                            LogOut.WriteLine(r_ex.Message + Environment.NewLine + r_ex.StackTrace, LogOut.LogLevel.Normal);
                        }
                    }


                    // Same colour-view handshake as item 0; the result fills ColorVideo_Front and
                    // img_front_1.
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetVideoImage_Flag1 = true;
                    }));
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // The item 1 colour capture gets its own Clone before the quarter crop below.
                    ColorVideo_Front = PrintDialog.VideoImage.Clone();

                    //4分割して、両側のカメラの映り込みを除外
                    int croppedXPos = (int)ColorVideo_Front.Width / 4;
                    // Quarter crop as for item 0, for example 1280 wide gives x 320 and width 640.
                    ColorVideo_Front = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Front),
                        new Int32Rect(croppedXPos, 0, (int)ColorVideo_Front.Width - croppedXPos * 2, (int)ColorVideo_Front.Height));

                    ColorVideo_Front.Freeze();
                    if (ColorVideo_Front != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_front_1.Source = ColorVideo_Front;
                            System.Windows.Forms.Application.DoEvents();

                            // Saved as item 1's resultImage_1.png, the colour half of the pair the
                            // existence test checks.
                            ManageImage.SaveDrawingToFile(ColorVideo_Front, folderCoursePath_Content[1] + @"\resultImage_1.png", 1, false);
                        }));
                    }



                    // The 3D view is selected with the arguments 270, 0, true and
                    // GetRight3DImage_Flag2 is raised after 100 ms on the workspace thread.
                    // GetImage_Flag was raised before the Invoke.
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetRight3DImage_Flag2 = true;
                    }));

                    // Before watching the capture flags, the worker waits for the 3D view's tool
                    // panel to be active and for Get_NumPlayer to return exactly 1. Any other
                    // count keeps it here until a forced finish.
                    while (!((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Waits for the first 3D request to clear both of its flags.
                    while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    // The view is switched again, now with 0, 0, true. GetImage_Flag and
                    // GetFront3DImage_Flag2 are both raised inside the same Invoke, right after
                    // the switch.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);

                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                    }));
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // The front 3D capture is requested a second time without changing the view.
                    // PrintDialog.Front3DImage2 is read only after this second round has cleared
                    // its flags.
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetFront3DImage_Flag2 = true;
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // The 3D result is taken from PrintDialog.Front3DImage2 without a Clone and is
                    // then replaced by the cropped copy. The cast below requires it to be a
                    // BitmapImage.
                    _3DImage_Front = PrintDialog.Front3DImage2;

                    //4分割して、両側のカメラの映り込みを除外
                    croppedXPos = (int)_3DImage_Front.Width / 4;
                    // Same quarter crop as the colour images; for example 1600 wide gives x 400
                    // and width 800.
                    _3DImage_Front = new CroppedBitmap((BitmapSource)(BitmapImage)_3DImage_Front,
                        new Int32Rect(croppedXPos, 0, (int)_3DImage_Front.Width - croppedXPos * 2, (int)_3DImage_Front.Height));

                    _3DImage_Front.Freeze();
                    if (_3DImage_Front != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_front_3.Source = _3DImage_Front;
                            System.Windows.Forms.Application.DoEvents();

                            // Saved as item 1's resultImage_2.png, completing the pair checked
                            // before regenerating.
                            ManageImage.SaveDrawingToFile(_3DImage_Front, folderCoursePath_Content[1] + @"\resultImage_2.png", 1, false);
                        }));
                    }
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

                    // The front web image is built only on upload runs. It uses the restored Play1
                    // colour and a Black background, and the sheet settings come back afterwards.
                    if(wasUploadBefore == true)
                    {
                        MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                        OpenTK_Body.Background = Color.Black;
                        // A forced finish while building the web image returns before the sheet
                        // colour and background are reapplied.
                        Get_FrontImage_ForWeb(wasUploadBefore, saveFolderPath);
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }

                        if (boneColor_Play1_OriginalValue == Color.White)
                        {
                            MainWindow.boneColor_Play1 = Color.DarkGray;
                        }
                        OpenTK_Body.Background = Color.WhiteSmoke;
                    }

                }
                else
                {
                    // Reuse branch for item 1: both stored PNGs are loaded on the UI thread.
                    System.Windows.Forms.Application.DoEvents();
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[1] + @"\resultImage_1.png"))
                        {
                            img_front_1.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        // The second image is loaded the same way as the first. Each using block
                        // disposes its Bitmap before the next file is opened.
                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[1] + @"\resultImage_2.png"))
                        {
                            img_front_3.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        // Pumps messages while either of the two controls has a non-zero
                        // ActualHeight.
                        while (img_front_1.ActualHeight != 0 || img_front_3.ActualHeight != 0)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                    }));
                }

                //かかと------
                GetResult_FrontSnap();

                //--しゃがみ
                if (File.Exists(folderCoursePath_Content[4] + @"\resultImage_1_v2.png") == false ||
                    File.Exists(folderCoursePath_Content[4] + @"\resultImage_2_v2.png") == false ||
                    wasUploadBefore == true ||
                    recalculateScore == true)
                {
                    // Item 4 checks the _v2 file names, so files without that suffix do not stop
                    // it from being regenerated. It is processed after GetResult_FrontSnap and
                    // before items 2 and 3.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        CourseResultHelper.SelectedItem = 4;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[4], CourseResultHelper.CourseResult_title);
                    }));

                    while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // The optional recalculation is preceded here by a 100 ms sleep, unlike item
                    // 1. Failures are only logged.
                    if (recalculateScore == true || wasUploadBefore == true)
                    {
                        //スコアしたやつを確実に再計算する。ファイルはあるがデータがない場合のため。
                        Thread.Sleep(100);
                        try
                        {
                            if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
                            {
                                DRABEVEL.Measure.MeasureHelper.measureControlPlay1.RecordMaxScore(folderCoursePath_Content[4]);
                            }
                        }
                        catch (Exception r_ex)
                        {
                            LogOut.WriteLine(r_ex.Message + Environment.NewLine + r_ex.StackTrace, LogOut.LogLevel.Normal);
                        }
                    }

                    // The player is positioned only when it exists. If it is null, the captures
                    // below use whatever frame is shown.
                    if (WorkSpace.workSpace_playerControl1 != null)
                    {

                        // pickedFrame is 所作美RangeOfMotion_しゃがみ.BestFrame when that value is not -1
                        // and not beyond Max_NumFrame; otherwise it is the last frame. With
                        // Max_NumFrame 300: BestFrame 150 gives 150, -1 gives 300, 420 gives 300.
                        // BestFrame is read after the optional RecordMaxScore call above.
                        long pickedFrame = DRABEVEL.Measure.所作美RangeOfMotion_しゃがみ.BestFrame != -1 &&
                            DRABEVEL.Measure.所作美RangeOfMotion_しゃがみ.BestFrame <= WorkSpace.workSpace_playerControl1.Max_NumFrame ?
                            DRABEVEL.Measure.所作美RangeOfMotion_しゃがみ.BestFrame :
                            WorkSpace.workSpace_playerControl1.Max_NumFrame;

                        // GoToFrame runs on the player's own dispatcher. The worker then polls
                        // NumFrame from this thread.
                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            WorkSpace.workSpace_playerControl1.GoToFrame(pickedFrame);
                        }));

                        // The wait ends only when NumFrame equals pickedFrame exactly, or on a
                        // forced finish.
                        while (WorkSpace.workSpace_playerControl1.NumFrame != pickedFrame)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                    //メジャーの設定
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_GuideLineSelect(true);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_ProtractorSelect(false);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_MarkerSelect(false);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(true);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_PrivacyModoSelect(false);

                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_GuideLineSelect(false);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_ProtractorSelect(false);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_MarkerSelect(false);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_FusionSelect(false);

                    // Item 4 uses the same bone-on colour settings as item 1, with BoneSelect(1)
                    // in 3D, followed by the 500 ms pause.
                    Thread.Sleep(500);

                    // Here both flags are raised inside the Invoke, after the view switch and the
                    // 100 ms sleep. The other colour captures raise GetImage_Flag before the
                    // Invoke.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                        Thread.Sleep(100);
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetVideoImage_Flag1 = true;
                    }));
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // A second colour request follows without switching views.
                    // PrintDialog.VideoImage is read only after this second round clears both
                    // flags.
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetVideoImage_Flag1 = true;
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // ColorVideo_Squat gets a cloned capture and is cropped by fractions instead
                    // of quarters.
                    ColorVideo_Squat = PrintDialog.VideoImage.Clone();
                    // Horizontal crop: 18% of the width is removed on each side, truncated to an
                    // integer. Example: 1920 gives 345 on each side and a kept width of 1230.
                    int sourceWidth = (int)ColorVideo_Squat.Width;
                    int croppedXLeft = (int)(sourceWidth * 0.18);
                    int croppedXRight = (int)(sourceWidth * 0.18);
                    int croppedWidth = sourceWidth - croppedXLeft - croppedXRight;

                    // Vertical crop: the top 33.3% is removed and nothing from the bottom.
                    // Example: 1080 gives a top offset of 359 and a kept height of 721.
                    int sourceHeight = (int)ColorVideo_Squat.Height;
                    int croppedYTop = (int)(sourceHeight * 0.333);
                    int croppedYBottom = 0;
                    int croppedHeight = sourceHeight - croppedYTop - croppedYBottom;

                    // The rectangle starts at the left and top offsets with the kept width and
                    // height. The DrawingImage cast throws for any other image type.
                    ColorVideo_Squat = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Squat), new Int32Rect(croppedXLeft, croppedYTop, croppedWidth, croppedHeight));

                    // Frozen so the UI thread can display and save a bitmap made on this worker
                    // thread.
                    ColorVideo_Squat.Freeze();
                    if (ColorVideo_Squat != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_squat_1.Source = ColorVideo_Squat;
                            System.Windows.Forms.Application.DoEvents();

                            ManageImage.SaveDrawingToFile(ColorVideo_Squat, folderCoursePath_Content[4] + @"\resultImage_1_v2.png", 1, false);
                        }));
                    }

                    // The 3D view is selected with 270, 0, true and GetRight3DImage_Flag2 is
                    // requested, as for item 1.
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetRight3DImage_Flag2 = true;
                    }));

                    // HudDirectionControl.IsHide is set after the 3D switch. It is reset to false
                    // on each exit from this block, including every forced-finish return, so any
                    // new return added before the end of the block must reset it too.
                    HudDirectionControl.IsHide = true;
                    while (!((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            HudDirectionControl.IsHide = false;
                            return;
                        }
                    }

                    // Waits for the first 3D request to clear both of its flags.
                    while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            HudDirectionControl.IsHide = false;
                            return;
                        }
                    }

                    // Unlike item 1, the front request here keeps the arguments 270, 0, true
                    // instead of switching to 0, 0.
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetFront3DImage_Flag2 = true;
                    }));
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            HudDirectionControl.IsHide = false;
                            return;
                        }
                    }

                    // Second front request without a view change. Front3DImage2 is read after it
                    // completes.
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetFront3DImage_Flag2 = true;
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            HudDirectionControl.IsHide = false;
                            return;
                        }
                    }

                    _3DImage_Squat = PrintDialog.Front3DImage2;

                    // The 3D crop is uneven: 5% from the left and 25% from the right. Example:
                    // width 1920 gives a left offset of 96 and a kept width of 1920 − 96 − 480 =
                    // 1344.
                    sourceWidth = (int)_3DImage_Squat.Width;
                    croppedXLeft = (int)(sourceWidth * 0.05);
                    croppedXRight = (int)(sourceWidth * 0.25);
                    croppedWidth = sourceWidth - croppedXLeft - croppedXRight;

                    // Vertically, 13% is removed from the top and 20% from the bottom. Example:
                    // height 1080 gives a top offset of 140 and a kept height of 1080 − 140 − 216
                    // = 724.
                    sourceHeight = (int)_3DImage_Squat.Height;
                    croppedYTop = (int)(sourceHeight * 0.13);
                    croppedYBottom = (int)(sourceHeight * 0.2);
                    croppedHeight = sourceHeight - croppedYTop - croppedYBottom;

                    // The cast requires Front3DImage2 to be a BitmapImage, as with the other 3D
                    // captures.
                    _3DImage_Squat = new CroppedBitmap((BitmapSource)(BitmapImage)_3DImage_Squat, new Int32Rect(croppedXLeft, croppedYTop, croppedWidth, croppedHeight));

                    _3DImage_Squat.Freeze();
                    if (_3DImage_Squat != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_squat_2.Source = _3DImage_Squat;
                            System.Windows.Forms.Application.DoEvents();

                            ManageImage.SaveDrawingToFile(_3DImage_Squat, folderCoursePath_Content[4] + @"\resultImage_2_v2.png", 1, false);
                        }));
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

                    // On upload runs the web image is built while IsHide is still true, because
                    // the reset comes after this block.
                    if(wasUploadBefore == true)
                    {
                        MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                        OpenTK_Body.Background = Color.Black;
                        // A forced finish here also resets IsHide before returning.
                        Get_SquatImage_ForWeb(wasUploadBefore, saveFolderPath);
                        if (controlTime_ForceFinish)
                        {
                            HudDirectionControl.IsHide = false;
                            return;
                        }

                        if (boneColor_Play1_OriginalValue == Color.White)
                        {
                            MainWindow.boneColor_Play1 = Color.DarkGray;
                        }
                        OpenTK_Body.Background = Color.WhiteSmoke;
                    }
                    // Normal end of item 4's capture: the HUD is shown again, whether or not a web
                    // image was made.
                    HudDirectionControl.IsHide = false;

                }
                else
                {
                    // Reuse branch for item 4: both _v2 files are loaded.
                    System.Windows.Forms.Application.DoEvents();
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[4] + @"\resultImage_1_v2.png"))
                        {
                            img_squat_1.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[4] + @"\resultImage_2_v2.png"))
                        {
                            img_squat_2.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        while (img_squat_1.ActualHeight != 0 || img_squat_2.ActualHeight != 0)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                    }));
                }

                //--片脚立ち
                if (File.Exists(folderCoursePath_Content[2] + @"\resultImage_1.png") == false ||
                    File.Exists(folderCoursePath_Content[2] + @"\resultImage_2.png") == false ||
                    wasUploadBefore == true ||
                    recalculateScore == true)
                {
                    // Item 2 is selected with SelectedItem 2. Its colour view has bones off and
                    // its 3D view uses BoneSelect(1).
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        CourseResultHelper.SelectedItem = 2;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[2], CourseResultHelper.CourseResult_title);
                    }));

                    while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // The optional recalculation runs after a 100 ms sleep, with failures logged.
                    if (recalculateScore == true || wasUploadBefore == true)
                    {
                        //スコアしたやつを確実に再計算する。ファイルはあるがデータがない場合のため。
                        Thread.Sleep(100);
                        try
                        {
                            if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
                            {
                                DRABEVEL.Measure.MeasureHelper.measureControlPlay1.RecordMaxScore(folderCoursePath_Content[2]);
                            }
                        }
                        catch (Exception r_ex)
                        {
                            LogOut.WriteLine(r_ex.Message + Environment.NewLine + r_ex.StackTrace, LogOut.LogLevel.Normal);
                        }
                    }

                    // Item 2 uses the last frame of the recording rather than a computed best
                    // frame.
                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.Max_NumFrame);
                        }));

                        // Max_NumFrame is read again on each poll. The loop ends when NumFrame
                        // reaches it, or on a forced finish.
                        while (WorkSpace.workSpace_playerControl1.NumFrame != WorkSpace.workSpace_playerControl1.Max_NumFrame)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                    //メジャーの設定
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

                    // Pause after the bone-off colour settings.
                    Thread.Sleep(500);

                    // Colour-view handshake; the result goes to ColorVideo_OneLeg_Right and
                    // img_walk_1_1.
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetVideoImage_Flag1 = true;
                    }));
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Cloned capture, followed by the quarter crop.
                    ColorVideo_OneLeg_Right = PrintDialog.VideoImage.Clone();

                    //4分割して、両側のカメラの映り込みを除外
                    int croppedXPos = (int)ColorVideo_OneLeg_Right.Width / 4;
                    ColorVideo_OneLeg_Right = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_OneLeg_Right),
                        new Int32Rect(croppedXPos, 0, (int)ColorVideo_OneLeg_Right.Width - croppedXPos * 2, (int)ColorVideo_OneLeg_Right.Height));

                    ColorVideo_OneLeg_Right.Freeze();

                    if (ColorVideo_OneLeg_Right != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_walk_1_1.Source = ColorVideo_OneLeg_Right;
                            System.Windows.Forms.Application.DoEvents();

                            ManageImage.SaveDrawingToFile(ColorVideo_OneLeg_Right, folderCoursePath_Content[2] + @"\resultImage_1.png", 1, false);
                        }));
                    }



                    // For item 2 only the front 3D request is made, with the arguments 90, 0,
                    // true. There is no right-side request and no wait on the tool panel or player
                    // count.
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetFront3DImage_Flag2 = true;
                    }));

                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Second front request without a view change before Front3DImage2 is read.
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetFront3DImage_Flag2 = true;
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Taken without a Clone and then replaced by its quarter-cropped copy.
                    _3DImage_OneLeg_Right = PrintDialog.Front3DImage2;

                    //4分割して、両側のカメラの映り込みを除外
                    croppedXPos = (int)_3DImage_OneLeg_Right.Width / 4;
                    _3DImage_OneLeg_Right = new CroppedBitmap((BitmapSource)(BitmapImage)_3DImage_OneLeg_Right,
                        new Int32Rect(croppedXPos, 0, (int)_3DImage_OneLeg_Right.Width - croppedXPos * 2, (int)_3DImage_OneLeg_Right.Height));

                    _3DImage_OneLeg_Right.Freeze();
                    if (_3DImage_OneLeg_Right != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_walk_1_2.Source = _3DImage_OneLeg_Right;
                            System.Windows.Forms.Application.DoEvents();

                            ManageImage.SaveDrawingToFile(_3DImage_OneLeg_Right, folderCoursePath_Content[2] + @"\resultImage_2.png", 1, false);
                        }));
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

                    // Item 2's web image, on upload runs only.
                    if(wasUploadBefore == true)
                    {
                        MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                        OpenTK_Body.Background = Color.Black;
                        Get_OneLegRightImage_ForWeb(wasUploadBefore, saveFolderPath);
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }

                        if (boneColor_Play1_OriginalValue == Color.White)
                        {
                            MainWindow.boneColor_Play1 = Color.DarkGray;
                        }

                        OpenTK_Body.Background = Color.WhiteSmoke;
                    }

                }
                else
                {
                    // Reuse branch: resultImage_1.png and resultImage_2.png of item 2 go into
                    // img_walk_1_1 and img_walk_1_2.
                    System.Windows.Forms.Application.DoEvents();
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[2] + @"\resultImage_1.png"))
                        {
                            img_walk_1_1.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[2] + @"\resultImage_2.png"))
                        {
                            img_walk_1_2.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        while (img_walk_1_1.ActualHeight != 0 || img_walk_1_2.ActualHeight != 0)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                    }));
                }

                //--片脚立ち左

                if (File.Exists(folderCoursePath_Content[3] + @"\resultImage_1.png") == false ||
                    File.Exists(folderCoursePath_Content[3] + @"\resultImage_2.png") == false ||
                    wasUploadBefore == true ||
                    recalculateScore == true)
                {
                    // Item 3 follows item 2's steps, with SelectedItem 3 and the img_walk_2
                    // controls.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        CourseResultHelper.SelectedItem = 3;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[3], CourseResultHelper.CourseResult_title);
                    }));

                    while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    if (recalculateScore == true || wasUploadBefore == true)
                    {
                        //スコアしたやつを確実に再計算する。ファイルはあるがデータがない場合のため。
                        Thread.Sleep(100);
                        try
                        {
                            if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
                            {
                                DRABEVEL.Measure.MeasureHelper.measureControlPlay1.RecordMaxScore(folderCoursePath_Content[3]);
                            }
                        }
                        catch (Exception r_ex)
                        {
                            LogOut.WriteLine(r_ex.Message + Environment.NewLine + r_ex.StackTrace, LogOut.LogLevel.Normal);
                        }
                    }

                    // Last frame again, as for item 2.
                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.Max_NumFrame);
                        }));

                        while (WorkSpace.workSpace_playerControl1.NumFrame != WorkSpace.workSpace_playerControl1.Max_NumFrame)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                    //メジャーの設定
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

                    // Pause after the bone-off colour settings.
                    Thread.Sleep(500);

                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetVideoImage_Flag1 = true;
                    }));
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    ColorVideo_OneLeg_Left = PrintDialog.VideoImage.Clone();

                    //4分割して、両側のカメラの映り込みを除外
                    int croppedXPos = (int)ColorVideo_OneLeg_Left.Width / 4;
                    ColorVideo_OneLeg_Left = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_OneLeg_Left),
                        new Int32Rect(croppedXPos, 0, (int)ColorVideo_OneLeg_Left.Width - croppedXPos * 2, (int)ColorVideo_OneLeg_Left.Height));

                    ColorVideo_OneLeg_Left.Freeze();

                    if (ColorVideo_OneLeg_Left != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_walk_2_1.Source = ColorVideo_OneLeg_Left;
                            System.Windows.Forms.Application.DoEvents();

                            ManageImage.SaveDrawingToFile(ColorVideo_OneLeg_Left, folderCoursePath_Content[3] + @"\resultImage_1.png", 1, false);
                        }));
                    }



                    // Item 3's single 3D request uses 270, 0, true, where item 2 used 90.
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetFront3DImage_Flag2 = true;
                    }));

                    // Waits for the first front request to clear both of its flags.
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetFront3DImage_Flag2 = true;
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    _3DImage_OneLeg_Left = PrintDialog.Front3DImage2;

                    //4分割して、両側のカメラの映り込みを除外
                    croppedXPos = (int)_3DImage_OneLeg_Left.Width / 4;
                    _3DImage_OneLeg_Left = new CroppedBitmap((BitmapSource)(BitmapImage)_3DImage_OneLeg_Left,
                        new Int32Rect(croppedXPos, 0, (int)_3DImage_OneLeg_Left.Width - croppedXPos * 2, (int)_3DImage_OneLeg_Left.Height));

                    _3DImage_OneLeg_Left.Freeze();
                    if (_3DImage_OneLeg_Left != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_walk_2_2.Source = _3DImage_OneLeg_Left;
                            System.Windows.Forms.Application.DoEvents();

                            ManageImage.SaveDrawingToFile(_3DImage_OneLeg_Left, folderCoursePath_Content[3] + @"\resultImage_2.png", 1, false);
                        }));
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

                    // Item 3's web image, on upload runs only.
                    if(wasUploadBefore == true)
                    {
                        MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;

                        OpenTK_Body.Background = Color.Black;
                        Get_OneLegLeftImage_ForWeb(wasUploadBefore, saveFolderPath);
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }

                        if (boneColor_Play1_OriginalValue == Color.White)
                        {
                            MainWindow.boneColor_Play1 = Color.DarkGray;
                        }
                        OpenTK_Body.Background = Color.WhiteSmoke;
                    }
                }
                else
                {
                    // Reuse branch for item 3.
                    System.Windows.Forms.Application.DoEvents();
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[3] + @"\resultImage_1.png"))
                        {
                            img_walk_2_1.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[3] + @"\resultImage_2.png"))
                        {
                            img_walk_2_2.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        while (img_walk_2_1.ActualHeight != 0 || img_walk_2_2.ActualHeight != 0)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                    }));
                }


                // Both result calculations run after items 2 and 3, whether their images were
                // captured or reloaded.
                GetResult_OneLegRight();
                GetResult_OneLegLeft();

                //--Stride (右)
                if (File.Exists(folderCoursePath_Content[6] + @"\resultImage_1.png") == false ||
                    File.Exists(folderCoursePath_Content[6] + @"\resultImage_2.png") == false ||
                    wasUploadBefore == true ||
                    recalculateScore == true)
                {
                    // Item 6, SelectedItem 6. Its flow combines item 2's last-frame positioning
                    // with item 1's two-step 3D capture.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        CourseResultHelper.SelectedItem = 6;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[6], CourseResultHelper.CourseResult_title);
                    }));

                    while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Optional recalculation for item 6 after 100 ms, with failures logged.
                    if (recalculateScore == true || wasUploadBefore == true)
                    {
                        //スコアしたやつを確実に再計算する。ファイルはあるがデータがない場合のため。
                        Thread.Sleep(100);
                        try
                        {
                            if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
                            {
                                DRABEVEL.Measure.MeasureHelper.measureControlPlay1.RecordMaxScore(folderCoursePath_Content[6]);
                            }
                        }
                        catch (Exception r_ex)
                        {
                            LogOut.WriteLine(r_ex.Message + Environment.NewLine + r_ex.StackTrace, LogOut.LogLevel.Normal);
                        }
                    }

                    // Positions the player at the last frame.
                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.Max_NumFrame);
                        }));

                        while (WorkSpace.workSpace_playerControl1.NumFrame != WorkSpace.workSpace_playerControl1.Max_NumFrame)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                    //メジャーの設定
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

                    // Pause after the bone-off colour settings.
                    Thread.Sleep(500);

                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetVideoImage_Flag1 = true;
                    }));
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // The colour capture is cloned, then quarter-cropped into
                    // ColorVideo_Stride_Right.
                    ColorVideo_Stride_Right = PrintDialog.VideoImage.Clone();

                    //4分割して、両側のカメラの映り込みを除外
                    int croppedXPos = (int)ColorVideo_Stride_Right.Width / 4;
                    ColorVideo_Stride_Right = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Stride_Right),
                        new Int32Rect(croppedXPos, 0, (int)ColorVideo_Stride_Right.Width - croppedXPos * 2, (int)ColorVideo_Stride_Right.Height));

                    ColorVideo_Stride_Right.Freeze();

                    if (ColorVideo_Stride_Right != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_walk_3_1.Source = ColorVideo_Stride_Right;
                            System.Windows.Forms.Application.DoEvents();

                            ManageImage.SaveDrawingToFile(ColorVideo_Stride_Right, folderCoursePath_Content[6] + @"\resultImage_1.png", 1, false);
                        }));
                    }



                    // Right-side 3D request with 270, 0, true, followed by the tool-panel and
                    // player-count wait.
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetRight3DImage_Flag2 = true;
                    }));

                    // Requires an active tool panel and a player count of exactly 1 before the
                    // flags are watched.
                    while (!((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // The front request for item 6 switches the view with 90, 0, true.
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetFront3DImage_Flag2 = true;
                    }));
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Second front request without a view change; its result is what gets cropped.
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetFront3DImage_Flag2 = true;
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Stored in _3DImageL_Stride_Right without a Clone and then replaced by its
                    // cropped copy.
                    _3DImageL_Stride_Right = PrintDialog.Front3DImage2;

                    //4分割して、両側のカメラの映り込みを除外
                    croppedXPos = (int)_3DImageL_Stride_Right.Width / 4;
                    _3DImageL_Stride_Right = new CroppedBitmap((BitmapSource)(BitmapImage)_3DImageL_Stride_Right,
                        new Int32Rect(croppedXPos, 0, (int)_3DImageL_Stride_Right.Width - croppedXPos * 2, (int)_3DImageL_Stride_Right.Height));

                    _3DImageL_Stride_Right.Freeze();
                    if (_3DImageL_Stride_Right != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_walk_3_2.Source = _3DImageL_Stride_Right;
                            System.Windows.Forms.Application.DoEvents();

                            ManageImage.SaveDrawingToFile(_3DImageL_Stride_Right, folderCoursePath_Content[6] + @"\resultImage_2.png", 1, false);
                        }));
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

                    // Item 6's web image, on upload runs only.
                    if(wasUploadBefore == true)
                    {
                        MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                        OpenTK_Body.Background = Color.Black;
                        Get_StrideRightImage_ForWeb(wasUploadBefore, saveFolderPath);
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }

                        if (boneColor_Play1_OriginalValue == Color.White)
                        {
                            MainWindow.boneColor_Play1 = Color.DarkGray;
                        }
                        OpenTK_Body.Background = Color.WhiteSmoke;
                    }

                }
                else
                {
                    // Reuse branch for item 6, filling img_walk_3_1 and img_walk_3_2.
                    System.Windows.Forms.Application.DoEvents();
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[6] + @"\resultImage_1.png"))
                        {
                            img_walk_3_1.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[6] + @"\resultImage_2.png"))
                        {
                            img_walk_3_2.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        while (img_walk_3_1.ActualHeight != 0 || img_walk_3_2.ActualHeight != 0)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                    }));
                }

                //--Stride (左)
                if (File.Exists(folderCoursePath_Content[7] + @"\resultImage_1.png") == false ||
                    File.Exists(folderCoursePath_Content[7] + @"\resultImage_2.png") == false ||
                    wasUploadBefore == true ||
                    recalculateScore == true)
                {
                    // Item 7, SelectedItem 7; the steps mirror item 6 except for the front 3D
                    // arguments.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        CourseResultHelper.SelectedItem = 7;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[7], CourseResultHelper.CourseResult_title);
                    }));


                    while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Optional recalculation, logged on failure.
                    if (recalculateScore == true || wasUploadBefore == true)
                    {
                        //スコアしたやつを確実に再計算する。ファイルはあるがデータがない場合のため。
                        Thread.Sleep(100);
                        try
                        {
                            if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
                            {
                                DRABEVEL.Measure.MeasureHelper.measureControlPlay1.RecordMaxScore(folderCoursePath_Content[7]);
                            }
                        }
                        catch (Exception r_ex)
                        {
                            LogOut.WriteLine(r_ex.Message + Environment.NewLine + r_ex.StackTrace, LogOut.LogLevel.Normal);
                        }
                    }

                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.Max_NumFrame);
                        }));

                        while (WorkSpace.workSpace_playerControl1.NumFrame != WorkSpace.workSpace_playerControl1.Max_NumFrame)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                    //メジャーの設定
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

                    Thread.Sleep(500);

                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetVideoImage_Flag1 = true;
                    }));
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    ColorVideo_Stride_Left = PrintDialog.VideoImage.Clone();

                    //4分割して、両側のカメラの映り込みを除外
                    int croppedXPos = (int)ColorVideo_Stride_Left.Width / 4;
                    ColorVideo_Stride_Left = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Stride_Left),
                        new Int32Rect(croppedXPos, 0, (int)ColorVideo_Stride_Left.Width - croppedXPos * 2, (int)ColorVideo_Stride_Left.Height));

                    ColorVideo_Stride_Left.Freeze();

                    if (ColorVideo_Stride_Left != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_walk_4_1.Source = ColorVideo_Stride_Left;
                            System.Windows.Forms.Application.DoEvents();

                            ManageImage.SaveDrawingToFile(ColorVideo_Stride_Left, folderCoursePath_Content[7] + @"\resultImage_1.png", 1, false);
                        }));
                    }

                    // Right-side request with 270, 0, true, then the same tool-panel wait as item
                    // 6.
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetRight3DImage_Flag2 = true;
                    }));

                    while (!((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Unlike item 6, the front request keeps 270, 0, true.
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetFront3DImage_Flag2 = true;
                    }));
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetFront3DImage_Flag2 = true;
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Stored without a Clone, cast to BitmapImage and quarter-cropped below.
                    _3DImageL_Stride_Left = PrintDialog.Front3DImage2;

                    //4分割して、両側のカメラの映り込みを除外
                    croppedXPos = (int)_3DImageL_Stride_Left.Width / 4;
                    _3DImageL_Stride_Left = new CroppedBitmap((BitmapSource)(BitmapImage)_3DImageL_Stride_Left,
                        new Int32Rect(croppedXPos, 0, (int)_3DImageL_Stride_Left.Width - croppedXPos * 2, (int)_3DImageL_Stride_Left.Height));

                    _3DImageL_Stride_Left.Freeze();
                    if (_3DImageL_Stride_Left != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_walk_4_2.Source = _3DImageL_Stride_Left;
                            System.Windows.Forms.Application.DoEvents();

                            ManageImage.SaveDrawingToFile(_3DImageL_Stride_Left, folderCoursePath_Content[7] + @"\resultImage_2.png", 1, false);
                        }));
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

                    // Item 7's web image, on upload runs only.
                    if(wasUploadBefore == true)
                    {
                        MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                        OpenTK_Body.Background = Color.Black;
                        Get_StrideLeftImage_ForWeb(wasUploadBefore, saveFolderPath);
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }

                        if (boneColor_Play1_OriginalValue == Color.White)
                        {
                            MainWindow.boneColor_Play1 = Color.DarkGray;
                        }
                        OpenTK_Body.Background = Color.WhiteSmoke;
                    }

                }
                else
                {
                    // Reuse branch for item 7: img_walk_4_1 and img_walk_4_2.
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[7] + @"\resultImage_1.png"))
                        {
                            img_walk_4_1.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[7] + @"\resultImage_2.png"))
                        {
                            img_walk_4_2.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        while (img_walk_4_1.ActualHeight != 0 || img_walk_4_2.ActualHeight != 0)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                    }));
                }

                // Both results run after items 6 and 7, in either branch.
                GetResult_StrideRight();
                GetResult_StrideLeft();

                //--馬手
                if (File.Exists(folderCoursePath_Content[5] + @"\resultImage_1.png") == false ||
                    File.Exists(folderCoursePath_Content[5] + @"\resultImage_2.png") == false ||
                    wasUploadBefore == true ||
                    recalculateScore == true)
                {
                    // Item 5, SelectedItem 5. No colour capture is made here; both of its files
                    // come from the 3D view.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        CourseResultHelper.SelectedItem = 5;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[5], CourseResultHelper.CourseResult_title);
                    }));

                    while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Optional recalculation after 100 ms.
                    if (recalculateScore == true || wasUploadBefore == true)
                    {
                        //スコアしたやつを確実に再計算する。ファイルはあるがデータがない場合のため。
                        Thread.Sleep(100);
                        try
                        {
                            if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null)
                            {
                                DRABEVEL.Measure.MeasureHelper.measureControlPlay1.RecordMaxScore(folderCoursePath_Content[5]);
                            }
                        }
                        catch (Exception r_ex)
                        {
                            LogOut.WriteLine(r_ex.Message + Environment.NewLine + r_ex.StackTrace, LogOut.LogLevel.Normal);
                        }
                    }

                    // Item 5 is positioned from its own best frame, with the same rule as item 4.
                    if (WorkSpace.workSpace_playerControl1 != null)
                    {

                        // 所作美RangeOfMotion_側方挙上.BestFrame is used when it is not -1 and does not
                        // exceed Max_NumFrame. Example with Max_NumFrame 240: 90 gives 90, 260
                        // gives 240, -1 gives 240.
                        long pickedFrame = DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame != -1 &&
                            DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame <= WorkSpace.workSpace_playerControl1.Max_NumFrame ?
                            DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame :
                            WorkSpace.workSpace_playerControl1.Max_NumFrame;

                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            WorkSpace.workSpace_playerControl1.GoToFrame(pickedFrame);
                        }));

                        while (WorkSpace.workSpace_playerControl1.NumFrame != pickedFrame)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                    //メジャーの設定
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

                    // Pause after the colour settings with bones off and 3D BoneSelect(1).
                    Thread.Sleep(500);

                    // Right-side request at 270, 0, true, followed by the tool-panel and
                    // single-player wait.
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetRight3DImage_Flag2 = true;
                    }));

                    while (!((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // First front request with 0, 0, true; its result is saved as
                    // resultImage_1.png.
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetFront3DImage_Flag2 = true;
                    }));
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Second round for the first front image before Front3DImage2 is read.
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetFront3DImage_Flag2 = true;
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // _3DImageF_Banzai comes from the 3D view, not from a colour capture.
                    _3DImageF_Banzai = PrintDialog.Front3DImage2;

                    //4分割して、両側のカメラの映り込みを除外
                    int croppedXPos = (int)_3DImageF_Banzai.Width / 4;
                    // Quarter crop; for example 1920 wide gives x 480 and width 960.
                    _3DImageF_Banzai = new CroppedBitmap((BitmapSource)(BitmapImage)_3DImageF_Banzai,
                        new Int32Rect(croppedXPos, 0, (int)_3DImageF_Banzai.Width - croppedXPos * 2, (int)_3DImageF_Banzai.Height));

                    _3DImageF_Banzai.Freeze();
                    if (_3DImageF_Banzai != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_banzai_1.Source = _3DImageF_Banzai;
                            System.Windows.Forms.Application.DoEvents();

                            ManageImage.SaveDrawingToFile(_3DImageF_Banzai, folderCoursePath_Content[5] + @"\resultImage_1.png", 1, false);
                        }));
                    }

                    // The view is switched with 90, 0, true for the second front image, which is
                    // saved as resultImage_2.png.
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetFront3DImage_Flag2 = true;
                    }));
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetFront3DImage_Flag2 = true;
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Taken from Front3DImage2 after the second round of this request.
                    _3DImageL_Banzai = PrintDialog.Front3DImage2;

                    croppedXPos = (int)_3DImageL_Banzai.Width / 4;
                    _3DImageL_Banzai = new CroppedBitmap((BitmapSource)(BitmapImage)_3DImageL_Banzai,
                        new Int32Rect(croppedXPos, 0, (int)_3DImageL_Banzai.Width - croppedXPos * 2, (int)_3DImageL_Banzai.Height));

                    _3DImageL_Banzai.Freeze();
                    if (_3DImageL_Banzai != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_banzai_2.Source = _3DImageL_Banzai;
                            System.Windows.Forms.Application.DoEvents();

                            ManageImage.SaveDrawingToFile(_3DImageL_Banzai, folderCoursePath_Content[5] + @"\resultImage_2.png", 1, false);
                        }));
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

                    // Item 5's web image, on upload runs only.
                    if(wasUploadBefore == true)
                    {
                        MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                        OpenTK_Body.Background = Color.Black;
                        Get_BanzaiImage_ForWeb(wasUploadBefore,  saveFolderPath);
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }

                        if (boneColor_Play1_OriginalValue == Color.White)
                        {
                            MainWindow.boneColor_Play1 = Color.DarkGray;
                        }

                        OpenTK_Body.Background = Color.WhiteSmoke;
                    }

                }
                else
                {
                    // Reuse branch for item 5, filling img_banzai_1 and img_banzai_2.
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[5] + @"\resultImage_1.png"))
                        {
                            img_banzai_1.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[5] + @"\resultImage_2.png"))
                        {
                            img_banzai_2.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        while (img_banzai_1.ActualHeight != 0 || img_banzai_2.ActualHeight != 0)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                    }));
                }
                // Runs after item 5 in either branch.
                GetResult_Banzai();



                //--振り返り(右 = 後方、左 = 前方)
                if (File.Exists(folderCoursePath_Content[8] + @"\resultImage_1.png") == false ||
                    wasUploadBefore == true)
                {
                    // Item 8 is regenerated only when its single file is missing or on an upload
                    // run. recalculateScore is not part of this test, and no score is recomputed
                    // here.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        CourseResultHelper.SelectedItem = 8;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[8], CourseResultHelper.CourseResult_title);
                    }));

                    while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Last frame, as for the other items without a best frame.
                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.Max_NumFrame);
                        }));

                        while (WorkSpace.workSpace_playerControl1.NumFrame != WorkSpace.workSpace_playerControl1.Max_NumFrame)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                    //メジャーの設定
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

                    // Pause after the bone-off colour settings; item 8 has no 3D capture.
                    Thread.Sleep(500);

                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetVideoImage_Flag1 = true;
                    }));
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Cloned colour capture, quarter-cropped into ColorVideo_LookBack_Right.
                    ColorVideo_LookBack_Right = PrintDialog.VideoImage.Clone();

                    //4分割して、両側のカメラの映り込みを除外
                    int croppedXPos = (int)ColorVideo_LookBack_Right.Width / 4;
                    ColorVideo_LookBack_Right = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_LookBack_Right),
                        new Int32Rect(croppedXPos, 0, (int)ColorVideo_LookBack_Right.Width - croppedXPos * 2, (int)ColorVideo_LookBack_Right.Height));

                    ColorVideo_LookBack_Right.Freeze();

                    if (ColorVideo_LookBack_Right != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_lookBack_1.Source = ColorVideo_LookBack_Right;
                            System.Windows.Forms.Application.DoEvents();

                            ManageImage.SaveDrawingToFile(ColorVideo_LookBack_Right, folderCoursePath_Content[8] + @"\resultImage_1.png", 1, false);
                        }));
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    // For item 8 the web image is requested on every regeneration, not only on
                    // upload runs, with wasUploadBefore and saveFolderPath passed through.
                    MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                    OpenTK_Body.Background = Color.Black;
                    Get_LookBackRightImage_ForWeb(wasUploadBefore, saveFolderPath);
                    // A forced finish returns before the sheet colour and background are
                    // reapplied.
                    if (controlTime_ForceFinish)
                    {
                        return;
                    }

                    if (boneColor_Play1_OriginalValue == Color.White)
                    {
                        MainWindow.boneColor_Play1 = Color.DarkGray;
                    }

                    OpenTK_Body.Background = Color.WhiteSmoke;
                }
                else
                {
                    // Reuse branch for item 8: a single file goes into img_lookBack_1.
                    System.Windows.Forms.Application.DoEvents();

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[8] + @"\resultImage_1.png"))
                        {
                            img_lookBack_1.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        while (img_lookBack_1.ActualHeight != 0)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                    }));
                }

                if (File.Exists(folderCoursePath_Content[9] + @"\resultImage_1.png") == false ||
                    wasUploadBefore == true)
                {
                    // Item 9, SelectedItem 9, with the same one-file condition as item 8.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        CourseResultHelper.SelectedItem = 9;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[9], CourseResultHelper.CourseResult_title);
                    }));

                    while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Last frame.
                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.Max_NumFrame);
                        }));

                        while (WorkSpace.workSpace_playerControl1.NumFrame != WorkSpace.workSpace_playerControl1.Max_NumFrame)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                    //メジャーの設定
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

                    Thread.Sleep(500);

                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();

                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetVideoImage_Flag1 = true;
                    }));
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }

                    // Cloned colour capture, quarter-cropped into ColorVideo_LookBack_Left.
                    ColorVideo_LookBack_Left = PrintDialog.VideoImage.Clone();

                    //4分割して、両側のカメラの映り込みを除外
                    int croppedXPos = (int)ColorVideo_LookBack_Left.Width / 4;
                    ColorVideo_LookBack_Left = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_LookBack_Left),
                        new Int32Rect(croppedXPos, 0, (int)ColorVideo_LookBack_Left.Width - croppedXPos * 2, (int)ColorVideo_LookBack_Left.Height));

                    ColorVideo_LookBack_Left.Freeze();

                    if (ColorVideo_LookBack_Left != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            img_lookBack_2.Source = ColorVideo_LookBack_Left;
                            System.Windows.Forms.Application.DoEvents();

                            ManageImage.SaveDrawingToFile(ColorVideo_LookBack_Left, folderCoursePath_Content[9] + @"\resultImage_1.png", 1, false);
                        }));
                    }

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    // The web image is requested on every regeneration, like item 8. There is no
                    // forced-finish check after this call, so the sheet settings below are always
                    // reapplied.
                    MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                    OpenTK_Body.Background = Color.Black;
                    Get_LookBackLeftImage_ForWeb(wasUploadBefore, saveFolderPath);

                    if (boneColor_Play1_OriginalValue == Color.White)
                    {
                        MainWindow.boneColor_Play1 = Color.DarkGray;
                    }

                    OpenTK_Body.Background = Color.WhiteSmoke;
                }
                else
                {
                    // Reuse branch for item 9: img_lookBack_2.
                    System.Windows.Forms.Application.DoEvents();

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        using (Bitmap savedImage = (Bitmap)Image.FromFile(folderCoursePath_Content[9] + @"\resultImage_1.png"))
                        {
                            img_lookBack_2.Source = new BitMapTransform().ToWpfBitmap(savedImage)
                            .Clone();
                        }

                        while (img_lookBack_2.ActualHeight != 0)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                    }));
                }


                // After the last item the player is sent back to item 0's recording, with
                // SelectedItem reset to 0.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    CourseResultHelper.SelectedItem = 0;
                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[0], CourseResultHelper.CourseResult_title);
                }));

                // All three saved bone colours and the Black background are restored, ending every
                // substitution made at the start.
                MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
                MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
                OpenTK_Body.Background = Color.Black;

                // The measurement map is read once from all ten folders. CalculateScore and
                // CalculateCompensatoryMovement both use it, with GetChart_Score called between
                // them, after the score.
                IDictionary<string, IDictionary<string, double>> masuValues = CourseResult_所作美ROM_Helper.GetMeasureValueMap(folderCoursePath_Content);
                CalculateScore(masuValues);
                // Called after CalculateScore and before the compensatory-movement step.
                GetChart_Score();
                CalculateCompensatoryMovement(masuValues);
               
                // Upload outputs are written only when an upload folder was obtained and no forced
                // finish has returned earlier.
                if (wasUploadBefore == true)
                {
                    WriteJoson(saveFolderPath);
                    // The PDF name is the patient code, a dash, then the first three
                    // dash-separated parts of the course folder name joined together. Example:
                    // code P1 and folder A-B-C-D give P1-ABC.pdf. A folder name with fewer than
                    // two dashes makes the index access throw.
                    string[] folderBaseArray = Path.GetFileName(folderCoursePath).Split('-');
                    SaveAsPdf(Path.Combine(saveFolderPath, WorkSpace.myPatient.Code + "-" + folderBaseArray[0] + folderBaseArray[1] + folderBaseArray[2] + ".pdf"));

                    // The upload mark is written only after both the JSON and the PDF calls have
                    // returned.
                    WriteMark_SavedForUpload();
                }


                // On a complete run the timer stops before the screen state is restored and the
                // dialog is closed.
                dispatcherTimer.Stop();
                BackToOriginalScreenState();
                // The dialog is closed on its own dispatcher, since it was shown from the thread
                // that called this method.
                waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    waitDialog.Close();
                }));

                // This window and the main window are enabled again, each through its own
                // dispatcher.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    this.IsEnabled = true;
                }));

                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    MainWindow.myMainWindows.IsEnabled = true;
                }));

                // Focuses and activates the main window. Any exception here is swallowed, so the
                // steps after it still run.
                try
                {
                    MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        System.Windows.Input.Keyboard.Focus(MainWindow.myMainWindows);

                        MainWindow.myMainWindows.Activate();
                        // Setting Topmost to true and then straight back to false raises the
                        // window above others without leaving it pinned on top.
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }));
                }
                catch { }

                // Automatic printing runs only right after a course execution, and only when
                // MainWindow.Event_ID is not null or empty.
                if (isJustAfterCourseExecution == true && string.IsNullOrEmpty(MainWindow.Event_ID) == false)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        AutomaticallyPrint();
                    }));

                }

                // Dispatcher.CurrentDispatcher creates a dispatcher for this worker thread if it
                // has none.
                Dispatcher disp = Dispatcher.CurrentDispatcher;
                // Shutdown is queued before Run is called, so Run processes it and returns, and
                // the worker thread ends instead of blocking in the message loop.
                disp.BeginInvokeShutdown(DispatcherPriority.Normal);
                Dispatcher.Run();

            }).Start();


            // Show is modeless, so this method returns right away while the worker is already
            // running. The dialog's owner is this window, as set above.
            waitDialog.Show();

        }

    }
}
