/*
 * Builds the result sheet for a standing lateral-raise posture course from a course folder whose
 * first three subfolders hold the lateral snapshot, the front snapshot and the raise recordings.
 * When the window loads, it fills the header. A worker thread then replays each recording in the
 * shared workspace player, captures colour and 3D views through flag handshakes with PrintDialog,
 * crops them, shows them and caches them as PNG files. Meanwhile the UI thread reads each
 * score.csv into the text fields. Workspace view types, camera angles, skeleton colours and
 * tool-panel settings are saved first and put back afterwards, whether the worker finishes, the
 * user cancels or a two-minute timer expires.
 */
using DRABEVEL;
using DRABEVEL.ComparativeReport.OpenDialog;
using DRABEVEL.Lib;
using DRABEVEL.Measure;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Documents.Serialization;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_姿勢計測Basicコース_立位_側方挙上.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_姿勢計測Basicコース_立位_側方挙上 : Window
    {
        /// <summary>
        /// Course folder given to the constructor. Comment.txt, the subfolder list, the QR payload,
        /// the measurement date shown in the header and out.xps are all derived from this path.
        /// </summary>
        string folderCoursePath;
        /// <summary>
        /// Full text of Comment.txt. It stays null when the file is missing or unreadable.
        /// Window_Loaded shows only the part after the last ']'.
        /// </summary>
        string fileComment;

        /// <summary>
        /// Path of the first file in the front-snapshot folder whose path contains score.csv but
        /// not .Bak. It stays null when no such file exists, and then no front score is read.
        /// </summary>
        string scoreExercisePath_FrontSnap;
        /// <summary>
        /// Same lookup as scoreExercisePath_FrontSnap, applied to the raise folder.
        /// </summary>
        string scoreExercisePath_Banzai;


        /// <summary>
        /// Indexes into folderCoursePath_Content: subfolder 0 is the lateral snapshot, 1 the front
        /// snapshot and 2 the raise. The capture worker and both score readers address folders only
        /// through these three values, except the final reload of subfolder 0.
        /// </summary>
        byte exerciseNumber_FrontSnap = 1;
        byte exerciseNumber_LateralSnap = 0;
        byte exerciseNumber_Banzai = 2;
        /// <summary>
        /// Subdirectories of the course folder. They are filled only when Comment.txt exists and
        /// reading it succeeds. While this stays null, GetAllImages returns at once, and both score
        /// readers throw inside their own empty catch, so the sheet shows neither images nor
        /// scores.
        /// </summary>
        string[] folderCoursePath_Content;

        /// <summary>
        /// Snapshot of view 1 taken by SaveOriginalValues before this window changes anything. It
        /// holds the screen type plus the 3D camera angles that BackToOriginalScreenState passes
        /// back when the type was _3D.
        /// </summary>
        private WorkSpace.ScreenType originalScreenType;
        private ushort originalAngleX;
        private ushort originalAngleY;

        /// <summary>
        /// The same snapshot for view 2, replayed through the Menu2 calls.
        /// </summary>
        private WorkSpace.ScreenType originalScreenType2;
        private ushort originalAngleX2;
        private ushort originalAngleY2;

        /// <summary>
        /// Stored from the constructor argument, which defaults to 1.
        /// </summary>
        byte version = 1;


        /// <summary>
        /// Cropped colour frame from the lateral-snapshot recording, shown in img_lateral_1 and
        /// cached as resultImage_1.png in subfolder 0.
        /// </summary>
        ImageSource ColorVideo_FirstImage;
        /// <summary>
        /// Front-snapshot captures: the colour frame, then the 3D view rendered at angle 0 and at
        /// angle 90. They are cached as resultImage_1.png, resultImage_2_V3.png and
        /// resultImage_3_V2.png in subfolder 1.
        /// </summary>
        ImageSource ColorVideo_Front;
        ImageSource _3DImage_Front;
        ImageSource _3DImage_Lateral;
        
        /// <summary>
        /// Raise captures, all taken at the frame chosen from BestFrame: the colour frame, 3D at
        /// angle 0 and 3D at angle 90. They are cached as resultImage_1.png, resultImage_2.png and
        /// resultImage_3.png in subfolder 2.
        /// </summary>
        ImageSource ColorVideo_Banzai;
        ImageSource _3DImageF_Banzai;
        ImageSource _3DImageL_Banzai;

        /// <summary>
        /// Set by the cancel handler or by the timeout tick. Every wait loop in the capture worker
        /// checks it and returns immediately, leaving all clean-up to the handler that set it.
        /// </summary>
        bool controlTime_ForceFinish = false;

        /// <summary>
        /// Watchdog started by GetAllImages. The worker stops it when it completes; if it is still
        /// running after two minutes, dispatcherTimer_Tick aborts the capture.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Skeleton colours in MainWindow as they were before GetAllImages swaps white for
        /// DarkGray. The success, cancel and timeout paths each copy them back.
        /// </summary>
        System.Drawing.Color boneColor_Live_OriginalValue;
        System.Drawing.Color boneColor_Play1_OriginalValue;
        System.Drawing.Color boneColor_Play2_OriginalValue;


        /// <summary>
        /// Progress dialog created by GetAllImages and owned by this window. Its cancel event goes
        /// to WaitDialog_sendCancelPressed, and it is closed by whichever path ends the capture.
        /// </summary>
        WaitDialog waitDialog;

        /// <summary>
        /// Records the current workspace state so that BackToOriginalScreenState can replay it
        /// later. Each 3D view's angles are read only when that view exists; otherwise the fields
        /// keep their previous values. Each screen's type comes from its player-type field when the
        /// player feeding it is loaded, and from its live-type field otherwise.
        /// </summary>
        public void SaveOriginalValues()
        {
            ushort[] temps = null;

            if (WorkSpace.workSpace_view1_3D != null)
            {
                // Index 0 of the returned values is kept as the X angle and index 1 as the Y
                // angle.
                temps = ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GetAnglesValues();
                originalAngleX = temps[0];
                originalAngleY = temps[1];
            }

            if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 2)
            {

                // In link mode with numLinkModo 2, screen 1 is fed by player 2. So player 2's
                // presence decides between its type and the live type.
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    originalScreenType = WorkSpace.screen1_Player2_Type;
                }
                else
                {
                    originalScreenType = WorkSpace.screen1_Live_Type;
                }
            }
            else
            {
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    originalScreenType = WorkSpace.screen1_Player1_Type;
                }
                else
                {
                    originalScreenType = WorkSpace.screen1_Live_Type;
                }
            }


            if (WorkSpace.workSpace_view2_3D != null)
            {
                temps = ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GetAnglesValues();
                originalAngleX2 = temps[0];
                originalAngleY2 = temps[1];
            }

            // Mirror of the screen 1 rule: in link mode with numLinkModo 1, screen 2 follows
            // player 1; otherwise it follows player 2.
            if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
            {

                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    originalScreenType2 = WorkSpace.screen2_Player1_Type;
                }
                else
                {
                    originalScreenType2 = WorkSpace.screen2_Live_Type;
                }
            }
            else
            {
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    originalScreenType2 = WorkSpace.screen2_Player2_Type;
                }
                else
                {
                    originalScreenType2 = WorkSpace.screen2_Live_Type;
                }
            }
        }




        /// <summary>
        /// SaveOriginalValues runs before InitializeComponent, so the snapshot reflects the
        /// workspace before this window was built. NotShow_ToolPanel stays true until
        /// Window_Closing clears it.
        /// </summary>
        public CourseResult_姿勢計測Basicコース_立位_側方挙上(string folderCoursePath, byte version = 1)
        {
            this.version = version;

            SaveOriginalValues();

            MainWindow.ChargeDataBinding(this);
            InitializeComponent();
            WorkSpace.NotShow_ToolPanel = true;

            this.folderCoursePath = folderCoursePath;
            // The subfolder list is read inside the same try as Comment.txt. So a missing or
            // unreadable comment file also leaves folderCoursePath_Content null, which turns off
            // all image capture. Errors are only written to the debug log.
            string temp = Path.Combine(folderCoursePath, "Comment.txt");
            if (File.Exists(temp))
            {
                try
                {
                    TextReader readFile = new StreamReader(temp);
                    fileComment = readFile.ReadToEnd();
                    readFile.Close();

                    folderCoursePath_Content = Directory.GetDirectories(folderCoursePath);
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }



        /// <summary>
        /// Starts the capture worker and returns as soon as the wait dialog is shown, so
        /// Window_Loaded goes on while capture is still running. With fewer than three subfolders,
        /// or none, it does nothing: no timer, no dialog and no disabled windows. For each of the
        /// three exercises that has no SKIP file, it shows cached PNGs when all of them exist;
        /// otherwise it replays the recording, then captures and caches the images.
        /// </summary>
        private void GetAllImages()
        {
            if (folderCoursePath_Content == null || folderCoursePath_Content.Length < 3)
            {
                return;
            }


            waitDialog = new WaitDialog(true);
            // Cancel from the dialog sets controlTime_ForceFinish through
            // WaitDialog_sendCancelPressed and performs the clean-up there.
            waitDialog.sendCancelPressed += new WaitDialog.cancelPressed(WaitDialog_sendCancelPressed);
            waitDialog.Owner = this;

            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // TimeSpan(0, 2, 0) is two minutes. The worker stops the timer only after all
            // captures; otherwise the tick aborts the run.
            dispatcherTimer.Interval = new TimeSpan(0, 2, 0);
            dispatcherTimer.Start();
            // This window and the main window both stay disabled until the worker, the cancel
            // handler or the timeout re-enables them.
            this.IsEnabled = false;

            // The main window is reached through its own dispatcher, matching how the worker later
            // re-enables it.
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.IsEnabled = false;
            }));



            // 各３Dスケルトンの色を初期化する
            boneColor_Live_OriginalValue = MainWindow.boneColor_Live;
            boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
            boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;
            // The 3D background is set to WhiteSmoke below, so any skeleton colour equal to White
            // is swapped for DarkGray during capture. The values saved just above are restored on
            // every exit path.
            if (MainWindow.boneColor_Live == System.Drawing.Color.White)
            {
                MainWindow.boneColor_Live = System.Drawing.Color.DarkGray;
            }
            if (MainWindow.boneColor_Play1 == System.Drawing.Color.White)
            {
                MainWindow.boneColor_Play1 = System.Drawing.Color.DarkGray;
            }
            if (MainWindow.boneColor_Play2 == System.Drawing.Color.White)
            {
                MainWindow.boneColor_Play2 = System.Drawing.Color.DarkGray;
            }
            // Set back to Black by the worker on success, and by the cancel and timeout handlers.
            OpenTK_Body.Background = System.Drawing.Color.WhiteSmoke;

            // Worker thread. It blocks in polling loops and marshals each UI change through
            // Dispatcher.Invoke, which keeps the UI thread free to render the views that are being
            // captured.
            Thread thread = new Thread(new ThreadStart(() =>
            {
                // playerController1が使用できるようになるまで待つ
                while (((folderCoursePath_Content.Length > exerciseNumber_LateralSnap && File.Exists(folderCoursePath_Content[exerciseNumber_LateralSnap] + "\\SKIP") == false) ||
                (folderCoursePath_Content.Length > exerciseNumber_FrontSnap && File.Exists(folderCoursePath_Content[exerciseNumber_FrontSnap] + "\\SKIP") == false) ||
                (folderCoursePath_Content.Length > exerciseNumber_Banzai && File.Exists(folderCoursePath_Content[exerciseNumber_Banzai] + "\\SKIP") == false)) &&
                (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                )
                {
                    // Polls every 10 ms. The loop runs only while at least one exercise lacks a
                    // SKIP file and player 1 is missing or not yet loaded. If all three exercises
                    // are skipped, it is passed over at once.
                    Thread.Sleep(10);
                    // Pumps this worker thread's message queue between polls; the abort flag is
                    // checked right after.
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish == true)
                    {
                        return;
                    }

                }

                // Lateral snapshot, subfolder 0. A SKIP file leaves the image area empty. An
                // existing resultImage_1.png is shown instead of replaying the recording.
                if (folderCoursePath_Content.Length > exerciseNumber_LateralSnap && File.Exists(folderCoursePath_Content[exerciseNumber_LateralSnap] + "\\SKIP") == false)
                {
                    if (File.Exists(folderCoursePath_Content[exerciseNumber_LateralSnap] + "\\resultImage_1.png") == false)
                    {
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // IsVideoCharged is cleared before the file is sent to the player
                            // menu, so the wait loop below ends only when this recording has
                            // loaded, not the one loaded before it. SelectedItem is set to the
                            // exercise index first.
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                            CourseResultHelper.SelectedItem = exerciseNumber_LateralSnap;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_LateralSnap],
                                CourseResultHelper.CourseResult_title);
                        }));

                        // Waits for the player to report the new recording as loaded, and abandons
                        // the worker on cancel or timeout.
                        while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }


                        // ToolPanelの中身を保存
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);
                        // The tool panels' current settings were kept so they can be restored
                        // after capture. For this colour shot, KagamiSelect is off in both views,
                        // bones are off in the colour view and the 3D depth selection is 2. The
                        // worker then pauses half a second before requesting an image.
                        Thread.Sleep(500);

                        // ここからデータ収集

                        // 静止画をもらう
                        PrintDialog.GetImage_Flag = true;

                        // Capture handshake: GetImage_Flag is raised first; then, on the workspace
                        // thread, view 1 switches to colour and GetVideoImage_Flag1 is raised. The
                        // loop below waits until both flags are cleared elsewhere, after which
                        // PrintDialog.VideoImage holds the frame.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));

                        // Same 10 ms poll and abort check as the other wait loops.
                        while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }
                        // Clone copies the shared PrintDialog.VideoImage, so later captures that
                        // replace it cannot change this result.
                        ColorVideo_FirstImage = PrintDialog.VideoImage.Clone();

                        // 4等分し、真ん中の２つを使用する
                        int barX = (int)ColorVideo_FirstImage.Width / 4;
                        // Keeps the middle half of the frame horizontally at full height. For a
                        // 1920-pixel-wide frame, barX is 480 and the crop starts at x 480 with
                        // width 1920 - 960 = 960. The cast assumes the captured image is a
                        // DrawingImage.
                        ColorVideo_FirstImage = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_FirstImage), new Int32Rect(barX, 0, (int)ColorVideo_FirstImage.Width - barX * 2, (int)ColorVideo_FirstImage.Height));
                        // Freezing lets the image, created on this worker thread, be assigned to
                        // controls on the window's dispatcher.
                        ColorVideo_FirstImage.Freeze();

                        if (ColorVideo_FirstImage != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_lateral_1.Source = ColorVideo_FirstImage;
                                System.Windows.Forms.Application.DoEvents();
                                // The PNG written here is what later openings of the same course
                                // show instead of replaying the recording.
                                ManageImage.SaveDrawingToFile(ColorVideo_FirstImage, folderCoursePath_Content[exerciseNumber_LateralSnap] + "\\resultImage_1.png");
                            }));
                        }

                        // ToolPanelの中身をもとに戻す
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

                    }
                    else
                    {
                        // Cached path: the saved PNG is loaded through System.Drawing, converted
                        // to a WPF bitmap and cloned on the window's dispatcher.
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            img_lateral_1.Source = new BitMapTransform().ToWpfBitmap((Bitmap)Image.FromFile(folderCoursePath_Content[exerciseNumber_LateralSnap] + "\\resultImage_1.png")).Clone();

                            while (img_front_2.ActualHeight != 0.0)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }));

                    }
                }

                // Front snapshot, subfolder 1. It is replayed when any of its three cached PNG
                // files is missing, and then all three are captured again.
                if (folderCoursePath_Content.Length > exerciseNumber_FrontSnap && File.Exists(folderCoursePath_Content[exerciseNumber_FrontSnap] + "\\SKIP") == false)
                {
                    if (File.Exists(folderCoursePath_Content[exerciseNumber_FrontSnap] + "\\resultImage_1.png") == false ||
                        File.Exists(folderCoursePath_Content[exerciseNumber_FrontSnap] + "\\resultImage_2_V3.png") == false ||
                        File.Exists(folderCoursePath_Content[exerciseNumber_FrontSnap] + "\\resultImage_3_V2.png") == false)
                    {
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Same reload step as the lateral snapshot, this time with the
                            // front-snapshot folder and index.
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                            CourseResultHelper.SelectedItem = exerciseNumber_FrontSnap;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FrontSnap],
                                CourseResultHelper.CourseResult_title);
                        }));

                        // Waits for the front recording to finish loading.
                        while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }

                        // ToolPanelの中身を保存
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(true);
                        // Same tool-panel setup as the lateral shot, except that bones stay on in
                        // the colour view.
                        Thread.Sleep(500);

                        // ここからデータ収集

                        // 静止画をもらう
                        PrintDialog.GetImage_Flag = true;

                        // Same colour-frame handshake as the lateral shot.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));

                        while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }
                        // The copy keeps this frame separate from the next capture that writes
                        // PrintDialog.VideoImage.
                        ColorVideo_Front = PrintDialog.VideoImage.Clone();

                        // 4等分し、真ん中の２つを使用する
                        int barX = (int)ColorVideo_Front.Width / 4;
                        // Same middle-half crop as the lateral colour frame.
                        ColorVideo_Front = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Front), new Int32Rect(barX, 0, (int)ColorVideo_Front.Width - barX * 2, (int)ColorVideo_Front.Height));
                        ColorVideo_Front.Freeze();

                        if (ColorVideo_Front != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_front_1.Source = ColorVideo_Front;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(ColorVideo_Front, folderCoursePath_Content[exerciseNumber_FrontSnap] + "\\resultImage_1.png");
                            }));
                        }

                        // 右を取る
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // View 2 switches to 3D at angles 270 and 0. The loop after this call
                            // waits until the 3D view's tool panel is active and exactly one
                            // player is shown.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            Thread.Sleep(100);
                        }));
                        // 3DのViewが使用できるようになるまで待つ
                        while (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                        {
                            // Polls the readiness of the 3D view with the same abort check.
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }

                        // The right-side request is waited on, but its image is not stored here.
                        // It finishes before the view is turned to angle 0.
                        PrintDialog.GetRight3DImage_Flag2 = true;

                        // 静止画をもらう
                        PrintDialog.GetImage_Flag = true;

                        // Ends only when both the right-image flag and the general image flag have
                        // been cleared.
                        while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }

                        // 前を取る
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Front 3D view at angles 0 and 0. The request is raised twice in a
                            // row, and only the PrintDialog.Front3DImage2 present after the second
                            // round is kept.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                            Thread.Sleep(100);
                        }));

                        // 静止画をもらう
                        PrintDialog.GetImage_Flag = true;

                        PrintDialog.GetFront3DImage_Flag2 = true;
                        // First round of the double request; its result is overwritten by the
                        // second.
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }

                        // 静止画をもらう
                        PrintDialog.GetImage_Flag = true;


                        PrintDialog.GetFront3DImage_Flag2 = true;
                        // Second round; when it ends, Front3DImage2 is read.
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }

                        // Reads the shared 3D result directly; unlike the colour frames, it is not
                        // cloned.
                        _3DImage_Front = PrintDialog.Front3DImage2;

                        // トリミング
                        barX = (int)_3DImage_Front.Width / 4;
                        // Keeps the middle half horizontally and trims 28 pixels from both top and
                        // bottom. For a 1280 by 720 render, barX is 320 and the rectangle is x
                        // 320, y 28, 640 by 664. The cast assumes Front3DImage2 is a BitmapImage.
                        _3DImage_Front = new CroppedBitmap((BitmapImage)_3DImage_Front, new Int32Rect(barX, 28, (int)_3DImage_Front.Width - barX * 2, (int)_3DImage_Front.Height - 56));
                        _3DImage_Front.Freeze();

                        if (_3DImage_Front != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_front_2.Source = _3DImage_Front;
                                System.Windows.Forms.Application.DoEvents();
                                // Saved under the _V3 name, which is the exact name the
                                // cached-file check above looks for.
                                ManageImage.SaveDrawingToFile(_3DImage_Front, folderCoursePath_Content[exerciseNumber_FrontSnap] + "\\resultImage_2_V3.png");
                            }));
                        }

                        // 左を取る
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Left side at angles 90 and 0, captured with the same double request.
                            // The result goes to img_front_3 and resultImage_3_V2.png.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                            Thread.Sleep(100);
                        }));

                        // 静止画をもらう
                        PrintDialog.GetImage_Flag = true;

                        // First of the two left-side rounds.
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }

                        // 静止画をもらう
                        PrintDialog.GetImage_Flag = true;


                        // Second left-side round; Front3DImage2 is read after it.
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }

                        // Same cropping as the front 3D image follows.
                        _3DImage_Lateral = PrintDialog.Front3DImage2;

                        // トリミング
                        barX = (int)_3DImage_Lateral.Width / 4;
                        // Same rectangle rule as the front 3D image: middle half wide, 28 pixels
                        // off the top and the bottom.
                        _3DImage_Lateral = new CroppedBitmap((BitmapImage)_3DImage_Lateral, new Int32Rect(barX, 28, (int)_3DImage_Lateral.Width - barX * 2, (int)_3DImage_Lateral.Height - 56));
                        _3DImage_Lateral.Freeze();


                        // ToolPanelの中身をもとに戻す
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

                        // The tool panels are restored before this last image is shown and saved.
                        if (_3DImage_Lateral != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_front_3.Source = _3DImage_Lateral;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(_3DImage_Lateral, folderCoursePath_Content[exerciseNumber_FrontSnap] + "\\resultImage_3_V2.png");
                            }));
                        }
                    }
                    else
                    {
                        // All three cached images are loaded together on the window's dispatcher.
                        System.Windows.Forms.Application.DoEvents();
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {

                            // Any of these files can be missing only if it was deleted after the
                            // existence check; a load failure then surfaces inside the dispatcher
                            // call.
                            img_front_1.Source = new BitMapTransform().ToWpfBitmap((Bitmap)Image.FromFile(folderCoursePath_Content[exerciseNumber_FrontSnap] + "\\resultImage_1.png")).Clone();
                            img_front_2.Source = new BitMapTransform().ToWpfBitmap((Bitmap)Image.FromFile(folderCoursePath_Content[exerciseNumber_FrontSnap] + "\\resultImage_2_V3.png")).Clone();
                            img_front_3.Source = new BitMapTransform().ToWpfBitmap((Bitmap)Image.FromFile(folderCoursePath_Content[exerciseNumber_FrontSnap] + "\\resultImage_3_V2.png")).Clone();


                            while (img_front_1.ActualHeight != 0.0 || img_front_2.ActualHeight != 0.0 || img_front_3.ActualHeight != 0.0)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }));
                    }
                }


                // Raise, subfolder 2. It needs resultImage_1 to resultImage_3; if any is missing,
                // all three are captured again at the chosen frame.
                if (folderCoursePath_Content.Length > exerciseNumber_Banzai && File.Exists(folderCoursePath_Content[exerciseNumber_Banzai] + "\\SKIP") == false)
                {
                    if (File.Exists(folderCoursePath_Content[exerciseNumber_Banzai] + "\\resultImage_1.png") == false ||
                        File.Exists(folderCoursePath_Content[exerciseNumber_Banzai] + "\\resultImage_2.png") == false ||
                        File.Exists(folderCoursePath_Content[exerciseNumber_Banzai] + "\\resultImage_3.png") == false)
                    {
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Same reload step as the other exercises, with the raise folder.
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                            CourseResultHelper.SelectedItem = 4;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Banzai],
                                CourseResultHelper.CourseResult_title);
                        }));

                        // Waits for the raise recording to load before seeking.
                        while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }

                        // Seeks to 所作美RangeOfMotion_側方挙上.BestFrame, clamped to Max_NumFrame; -1
                        // means there is no best frame, and then the last frame is used. For
                        // example, BestFrame 150 with Max_NumFrame 120 gives 120, BestFrame 80
                        // gives 80, and -1 gives 120.
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            //挙上開始時のフレームに進める

                            long toGo_frame = 0;

                            // BestFrameが存在している
                            if (所作美RangeOfMotion_側方挙上.BestFrame != -1)
                            {
                                // BestFrameがビデオのMAXのフレームよりも小さい
                                if (所作美RangeOfMotion_側方挙上.BestFrame <= WorkSpace.workSpace_playerControl1.Max_NumFrame)
                                {
                                    toGo_frame = 所作美RangeOfMotion_側方挙上.BestFrame;
                                }
                                else
                                {
                                    toGo_frame = WorkSpace.workSpace_playerControl1.Max_NumFrame;
                                }
                            }
                            else
                            {
                                toGo_frame = WorkSpace.workSpace_playerControl1.Max_NumFrame;
                            }


                            // The seek runs on the player's dispatcher. The loop below waits until
                            // NumFrame equals the target, so all three raise images come from the
                            // same frame.
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                WorkSpace.workSpace_playerControl1.GoToFrame(toGo_frame);
                            }));

                            // toGo_frameまで移動するのを待つ
                            while (WorkSpace.workSpace_playerControl1.NumFrame != toGo_frame)
                            {
                                Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                {
                                    return;
                                }
                            }
                        }


                        // ToolPanelの中身を保存
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(true);
                        // Same tool-panel setup as the front snapshot, with bones on in the colour
                        // view.
                        Thread.Sleep(500);

                        // ここからデータ収集

                        // 静止画をもらう
                        PrintDialog.GetImage_Flag = true;

                        // Same colour-frame handshake, taken at the seeked frame.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));

                        while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }
                        // Cloned for the same reason as the lateral colour frame.
                        ColorVideo_Banzai = PrintDialog.VideoImage.Clone();

                        // 4等分し、真ん中の２つを使用する
                        int barX = (int)ColorVideo_Banzai.Width / 4;
                        // Same middle-half crop as the other colour frames.
                        ColorVideo_Banzai = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Banzai), new Int32Rect(barX, 0, (int)ColorVideo_Banzai.Width - barX * 2, (int)ColorVideo_Banzai.Height));
                        ColorVideo_Banzai.Freeze();

                        if (ColorVideo_Banzai != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_banzai_video.Source = ColorVideo_Banzai;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(ColorVideo_Banzai, folderCoursePath_Content[exerciseNumber_Banzai] + "\\resultImage_1.png");
                            }));
                        }


                        // 静止画をもらう
                        PrintDialog.GetImage_Flag = true;
                        // Here the right-side flag is raised inside the dispatcher call, after the
                        // view change. The worker then waits for the 3D view to become ready, and
                        // then for both flags to clear.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));


                        // 3DのViewが使用できるようになるまで待つ
                        while (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                        {
                            // Readiness poll for the 3D view, with the abort check.
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }
                        // The right-side image is waited on but not kept, as in the front
                        // sequence.
                        while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }

                        // 静止画をもらう
                        PrintDialog.GetImage_Flag = true;

                        // 前から撮る
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Front at angles 0 and 0. The first request is raised inside the
                            // dispatcher call and a second follows; the result becomes
                            // img_banzai_1 and resultImage_2.png.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                            Thread.Sleep(100);
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }

                        // 静止画をもらう
                        PrintDialog.GetImage_Flag = true;

                        // Second front round; Front3DImage2 is read when it clears.
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }

                        // Takes the shared 3D result for the raise front view.
                        _3DImageF_Banzai = PrintDialog.Front3DImage2;

                        // トリミング
                        barX = (int)_3DImageF_Banzai.Width / 4;
                        // Same 28-pixel top and bottom trim and middle-half crop as the
                        // front-snapshot 3D views.
                        _3DImageF_Banzai = new CroppedBitmap((BitmapImage)_3DImageF_Banzai, new Int32Rect(barX, 28, (int)_3DImageF_Banzai.Width - barX * 2, (int)_3DImageF_Banzai.Height - 56));
                        _3DImageF_Banzai.Freeze();

                        if (_3DImageF_Banzai != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_banzai_1.Source = _3DImageF_Banzai;
                                System.Windows.Forms.Application.DoEvents();
                                // Cached as resultImage_2.png, one of the three names the raise
                                // cache check requires.
                                ManageImage.SaveDrawingToFile(_3DImageF_Banzai, folderCoursePath_Content[exerciseNumber_Banzai] + "\\resultImage_2.png");
                            }));
                        }


                        // 静止画をもらう
                        PrintDialog.GetImage_Flag = true;

                        // 左から撮る
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Left at angles 90 and 0 with the same double request. The result
                            // becomes img_banzai_2 and resultImage_3.png.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                            Thread.Sleep(100);
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }

                        // 静止画をもらう
                        PrintDialog.GetImage_Flag = true;

                        // Second left-side round for the raise.
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                            {
                                return;
                            }
                        }

                        // Takes the shared 3D result for the raise left view.
                        _3DImageL_Banzai = PrintDialog.Front3DImage2;

                        // トリミング
                        barX = (int)_3DImageL_Banzai.Width / 4;
                        // Same crop rectangle rule as the other 3D captures.
                        _3DImageL_Banzai = new CroppedBitmap((BitmapImage)_3DImageL_Banzai, new Int32Rect(barX, 28, (int)_3DImageL_Banzai.Width - barX * 2, (int)_3DImageL_Banzai.Height - 56));
                        _3DImageL_Banzai.Freeze();

                        if (_3DImageL_Banzai != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_banzai_2.Source = _3DImageL_Banzai;
                                System.Windows.Forms.Application.DoEvents();
                                // Cached as resultImage_3.png, completing the raise cache.
                                ManageImage.SaveDrawingToFile(_3DImageL_Banzai, folderCoursePath_Content[exerciseNumber_Banzai] + "\\resultImage_3.png");
                            }));
                        }


                        // ToolPanelの中身をもとに戻す
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    else
                    {
                        // Cached path for the raise: the three PNG files are loaded and converted
                        // on the window's dispatcher.
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            img_banzai_video.Source = new BitMapTransform().ToWpfBitmap((Bitmap)Image.FromFile(folderCoursePath_Content[exerciseNumber_Banzai] + "\\resultImage_1.png")).Clone();
                            img_banzai_1.Source = new BitMapTransform().ToWpfBitmap((Bitmap)Image.FromFile(folderCoursePath_Content[exerciseNumber_Banzai] + "\\resultImage_2.png")).Clone();
                            img_banzai_2.Source = new BitMapTransform().ToWpfBitmap((Bitmap)Image.FromFile(folderCoursePath_Content[exerciseNumber_Banzai] + "\\resultImage_3.png")).Clone();


                            while (img_banzai_video.ActualHeight != 0.0 || img_banzai_2.ActualHeight != 0.0 || img_banzai_2.ActualHeight != 0.0)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }));
                    }
                }


                // After all exercises, subfolder 0's recording is loaded back into player 1 unless
                // it is skipped, which leaves the lateral snapshot selected.
                if (File.Exists(folderCoursePath_Content[0] + "\\SKIP") == false)
                {
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        CourseResultHelper.SelectedItem = 0;
                        // The loaded flag is cleared again, but nothing in this worker waits on it
                        // after this point.
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[0],
                            CourseResultHelper.CourseResult_title);
                    }));
                }

                // 各３Dスケルトンの色を戻す
                MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
                MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
                // Puts back the 3D background that was switched to WhiteSmoke for capture.
                OpenTK_Body.Background = System.Drawing.Color.Black;

                // DispatcherTimerを止める
                dispatcherTimer.Stop();

                // BackToOriginalScreenState marshals onto the workspace dispatcher itself, so it
                // can be called from this worker.
                BackToOriginalScreenState();

                // The wait dialog, this window and the main window are each updated on their own
                // dispatcher.
                waitDialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    waitDialog.Close();
                }));

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    this.IsEnabled = true;
                }));

                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    MainWindow.myMainWindows.IsEnabled = true;
                }));

                try
                {
                    // Activate, followed by switching Topmost on and off, brings the main window
                    // to the front without leaving it pinned. Any exception here is ignored.
                    MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            System.Windows.Input.Keyboard.Focus(MainWindow.myMainWindows);
                            MainWindow.myMainWindows.Activate();
                            MainWindow.myMainWindows.Topmost = true;
                            MainWindow.myMainWindows.Topmost = false;
                            MainWindow.myMainWindows.Focus();
                        }));
                }
                catch
                {
                }

                // Queues a shutdown on this worker thread's dispatcher and then runs it, so
                // Dispatcher.Run handles the shutdown and returns, and the thread can end.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);
                System.Windows.Threading.Dispatcher.Run();

            }));
            // The worker starts before the dialog is shown; its first loop only polls, so nothing
            // reaches the dialog before Show.
            thread.Start();


            // The dialog is shown without blocking, so GetAllImages returns and Window_Loaded goes
            // on to the score readers.
            waitDialog.Show();

        }

        /// <summary>
        /// Cancel path. Raising controlTime_ForceFinish makes the worker leave its current wait
        /// loop without any clean-up. So this handler restores skeleton colours, the background and
        /// the tool panels, rewinds player 1 to frame 0, stops the timer, closes the dialog,
        /// re-enables both windows and closes this window. Window_Closing then restores the
        /// original view types.
        /// </summary>
        void WaitDialog_sendCancelPressed()
        {
            controlTime_ForceFinish = true;


            // 各３Dスケルトンの色を戻す
            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = System.Drawing.Color.Black;

            // DispatcherTimerを止める
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                this.IsEnabled = true;

                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        WorkSpace.workSpace_playerControl1.GoToFrame(0);
                    }));
                }

                dispatcherTimer.Stop();

                waitDialog.Close();

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    this.IsEnabled = true;
                }));

                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // Any exception from restoring the tool panels is swallowed, so the main
                    // window is still re-enabled.
                    try
                    {
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

                    }
                    catch
                    {
                    }
                    MainWindow.myMainWindows.IsEnabled = true;
                }));

            }));


            // btnClose_Click closes the window from a short-lived thread 100 ms later, after this
            // handler has returned.
            btnClose_Click(null, null);
        }

        /// <summary>
        /// Timeout path, running on the window's dispatcher two minutes after the timer started. It
        /// does the same clean-up as the cancel handler, then shows an alert built from the
        /// CourseResult_Error_Title and CourseResult_Error_Message resources.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            controlTime_ForceFinish = true;


            // 各３Dスケルトンの色を戻す
            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = System.Drawing.Color.Black;

            // DispatcherTimerを止める
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                this.IsEnabled = true;

                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        WorkSpace.workSpace_playerControl1.GoToFrame(0);
                    }));
                }

                dispatcherTimer.Stop();

                waitDialog.Close();

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    this.IsEnabled = true;
                }));

                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    try
                    {
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();

                    }
                    catch
                    {
                    }
                    MainWindow.myMainWindows.IsEnabled = true;
                }));

            }));




            btnClose_Click(null, null);

            // The alert is shown without blocking, so this handler returns while it is still open.
            AlertDialog alghDialog = new AlertDialog(Application.Current.TryFindResource("CourseResult_Error_Title").ToString(),
                   Application.Current.TryFindResource("CourseResult_Error_Message").ToString(), AlertDialog.typeButton.OK,
                  false);
            alghDialog.Show();
        }

        /// <summary>
        /// Opens the comparison-report file chooser rooted at this course folder, with the title
        /// 比較帳票 and the single tag given in the array. It is shown modally, 730 by 700, centred on
        /// the main window.
        /// </summary>
        private void btCompare_Click(object sender, RoutedEventArgs e)
        {
            OpenDialog_OneFile openDialog = new OpenDialog_OneFile(folderCoursePath, "比較帳票", new string[] { "[姿勢計測Basicコーススクワット]" });

            openDialog.Height = 700;
            openDialog.Width = 730;
            openDialog.Owner = MainWindow.myMainWindows;
            openDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            openDialog.ShowDialog();
        }

        /// <summary>
        /// Fills the header on the window's dispatcher, then starts image capture and reads both
        /// score files. SubScreen_Helper.BlockRefresh stays true until Window_Closed. Because
        /// GetAllImages returns as soon as its worker starts, the score text is filled while
        /// capture is still running.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SubScreen_Helper.BlockRefresh = true;

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {

                txt_CourseName.Text = "姿勢計測Basicコース（立位・側方挙上）";
                // コメント
                string comment = "";
                try
                {
                    // Drops everything up to and including the last ']': '[A]note' becomes 'note'.
                    // With no ']', LastIndexOf gives -1, so nothing is removed. A null fileComment
                    // throws here, and the catch leaves txt_comment with its existing text.
                    comment = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
                    comment = comment.Replace(@"\r\n?|\n", "");

                    if (comment != "")
                    {
                        // Only a non-empty remainder replaces the text box contents.
                        txt_comment.Text = comment;
                    }
                }
                catch
                {
                    comment = "";
                }

                // リハコード
                txt_patientCode.Text = "コードNo " + WorkSpace.myPatient.Code;

                // 年月
                string dateStr = "";
                try
                {
                    // The date comes from the first 14 characters of the course folder name. A
                    // shorter name throws, and the catch leads to the dash placeholder.
                    dateStr = Path.GetFileName(folderCoursePath).Substring(0, 14);
                }
                catch
                {
                    dateStr = "";
                }
                if (dateStr != "")
                {
                    // Characters 0–3, 4–5 and 6–7 become year/month/day, and characters 9–10 and
                    // 12–13 become hour:minute. Characters 8 and 11 are not shown.
                    txt_date.Text = "計測日時　" + dateStr.Substring(0, 4) + "/" + dateStr.Substring(4, 2) + "/" + dateStr.Substring(6, 2) + " "
                        + dateStr.Substring(9, 2) + ":" + dateStr.Substring(12, 2);
                }
                else
                {
                    txt_date.Text = "計測日時　ー/ー/ー";
                }

                //QRを作る
                ImageSource temp = QR_Reader_Helper.GenerateQRCode(QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, Path.GetFileName(folderCoursePath)
                    ));
                // The QR code encodes the patient code together with the course folder name,
                // through GenerateQRCodeInfo_Version1.
                img_QR.Source = temp;

            }));

            // The order matters only for timing: both score readers run on this thread right after
            // the worker starts, not after the images are finished.
            GetAllImages();
            GetResult_FrontSnap();
            GetResult_Banzai();


        }

        /// <summary>
        /// Reads the front-snapshot score.csv into the front text fields. The first row is read and
        /// dropped; each later row is matched on column 0, and its column 1 value is parsed as an
        /// integer. Any exception, including one from a null folder list, is swallowed and leaves
        /// the remaining fields unchanged.
        /// </summary>
        void GetResult_FrontSnap()
        {
            try
            {

                // A second subfolder is required; otherwise the path stays null and nothing is
                // read.
                if (folderCoursePath_Content.Length >= 2)
                {
                    var files = System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_FrontSnap]);
                    foreach (string file in files)
                    {
                        // A substring match on the full path, taking the first hit in the order
                        // GetFiles returns; any path containing .Bak is skipped.
                        if (file.Contains("score.csv") && file.Contains(".Bak") == false)
                        {
                            scoreExercisePath_FrontSnap = file.ToString();
                            break;
                        }
                    }
                }

                // Guards against both a missing score file and a path that vanished after listing.
                if (scoreExercisePath_FrontSnap != null && System.IO.File.Exists(scoreExercisePath_FrontSnap))
                {
                    CsvFileReader reader = new CsvFileReader(scoreExercisePath_FrontSnap);
                    CsvRow asaAffectedRow = new CsvRow();
                    // The first row is consumed before the loop, so it is never matched against
                    // the labels.
                    reader.ReadRow(asaAffectedRow);

                    while (reader.ReadRow(asaAffectedRow))
                    {
                        switch (asaAffectedRow[0])
                        {
                            case "肩の全額面での角度":
                                try
                                {
                                    // The sign picks the side. A negative value goes to the left
                                    // field with its own minus: -12 shows 肩 -12 mm. A positive
                                    // value goes to the right field with a minus added: 12 shows 肩
                                    // -12 mm. Zero shows 0 mm on both sides, and an unparsable
                                    // value blanks both.
                                    int temp = int.Parse(asaAffectedRow[1]);

                                    if (temp < 0)
                                    {
                                        txtFrontSnap_Shoulder_R.Text = "";
                                        txtFrontSnap_Shoulder_L.Text = "肩 " + asaAffectedRow[1] + " mm";
                                    }
                                    else if (temp > 0)
                                    {
                                        txtFrontSnap_Shoulder_R.Text = "肩 -" + asaAffectedRow[1] + " mm";
                                        txtFrontSnap_Shoulder_L.Text = "";
                                    }
                                    else
                                    {
                                        txtFrontSnap_Shoulder_R.Text = "肩 0 mm";
                                        txtFrontSnap_Shoulder_L.Text = "肩 0 mm";
                                    }

                                }
                                catch
                                {
                                    txtFrontSnap_Shoulder_R.Text = "";
                                    txtFrontSnap_Shoulder_L.Text = "";
                                }
                                break;

                            case "腰の全額面での角度":
                                try
                                {
                                    // Same sign rule as the shoulder row, applied to the hip
                                    // fields.
                                    int temp = int.Parse(asaAffectedRow[1]);

                                    if (temp < 0)
                                    {
                                        txtFrontSnap_Hip_R.Text = "";
                                        txtFrontSnap_Hip_L.Text = "腰 " + asaAffectedRow[1] + " mm";
                                    }
                                    else if (temp > 0)
                                    {
                                        txtFrontSnap_Hip_R.Text = "腰 -" + asaAffectedRow[1] + " mm";
                                        txtFrontSnap_Hip_L.Text = "";
                                    }
                                    else
                                    {
                                        txtFrontSnap_Hip_R.Text = "腰 0 mm";
                                        txtFrontSnap_Hip_L.Text = "腰 0 mm";
                                    }

                                }
                                catch
                                {
                                    txtFrontSnap_Hip_R.Text = "";
                                    txtFrontSnap_Hip_L.Text = "";
                                }
                                break;

                            case "膝の全額面での角度":
                                try
                                {
                                    // Same sign rule again, applied to the knee fields.
                                    int temp = int.Parse(asaAffectedRow[1]);

                                    if (temp < 0)
                                    {
                                        txtFrontSnap_Knee_R.Text = "";
                                        txtFrontSnap_Knee_L.Text = "膝 " + asaAffectedRow[1] + " mm";
                                    }
                                    else if (temp > 0)
                                    {
                                        txtFrontSnap_Knee_R.Text = "膝 -" + asaAffectedRow[1] + " mm";
                                        txtFrontSnap_Knee_L.Text = "";
                                    }
                                    else
                                    {
                                        txtFrontSnap_Knee_R.Text = "膝 0 mm";
                                        txtFrontSnap_Knee_L.Text = "膝 0 mm";
                                    }

                                }
                                catch
                                {
                                    txtFrontSnap_Knee_R.Text = "";
                                    txtFrontSnap_Knee_L.Text = "";
                                }
                                break;

                            case "肩が足首と比較して前に出ている":
                                try
                                {
                                    // These forward-offset rows show the parsed integer rather
                                    // than the raw text, so a value of 007 appears as 7. An
                                    // unparsable value blanks the field.
                                    int temp = int.Parse(asaAffectedRow[1]);

                                    txtFrontSnap_Shoulder_Z_Average_Compared_To_Ankle.Text = "肩 " + temp.ToString() + " mm";

                                }
                                catch
                                {
                                    txtFrontSnap_Shoulder_Z_Average_Compared_To_Ankle.Text = "";
                                }
                                break;

                            case "腰が足首と比較して前に出ている":
                                try
                                {
                                    int temp = int.Parse(asaAffectedRow[1]);

                                    txtFrontSnap_Hip_Z_Average_Compared_To_Ankle.Text = "腰 " + temp.ToString() + " mm";

                                }
                                catch
                                {
                                    txtFrontSnap_Hip_Z_Average_Compared_To_Ankle.Text = "";
                                }
                                break;

                            case "膝が足首と比較して前に出ている":
                                try
                                {
                                    int temp = int.Parse(asaAffectedRow[1]);

                                    txtFrontSnap_Knee_Z_Average_Compared_To_Ankle.Text = "膝 " + temp.ToString() + " mm";

                                }
                                catch
                                {
                                    txtFrontSnap_Knee_Z_Average_Compared_To_Ankle.Text = "";
                                }
                                break;

                            // Rows with any other label are ignored.
                            default:
                                break;
                        }
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Reads the raise score.csv in the same way, but appends column 1 as written, plus a
        /// degree sign, to the text already in each field. So the text set in XAML acts as the
        /// label, values are not parsed, and a second call would append again.
        /// </summary>
        void GetResult_Banzai()
        {
            try
            {

                // A third subfolder is required; otherwise scoreExercisePath_Banzai stays null and
                // nothing is read.
                if (folderCoursePath_Content.Length >= 3)
                {
                    var files = System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_Banzai]);
                    foreach (string file in files)
                    {
                        if (file.Contains("score.csv") && file.Contains(".Bak") == false)
                        {
                            scoreExercisePath_Banzai = file.ToString();
                            break;
                        }
                    }
                }

                if (scoreExercisePath_Banzai != null && System.IO.File.Exists(scoreExercisePath_Banzai))
                {
                    CsvFileReader reader = new CsvFileReader(scoreExercisePath_Banzai);
                    CsvRow asaAffectedRow = new CsvRow();
                    reader.ReadRow(asaAffectedRow);

                    while (reader.ReadRow(asaAffectedRow))
                    {
                        switch (asaAffectedRow[0])
                        {
                            case "右_鎖骨上腕角度":
                                // Appends to the existing label text; there is no parsing or range
                                // check.
                                txtBanzai_RightArmCoronalAngel.Text = txtBanzai_RightArmCoronalAngel.Text + asaAffectedRow[1] + "°";
                                break;

                            case "左_鎖骨上腕角度":
                                txtBanzai_LeftArmCoronalAngel.Text = txtBanzai_LeftArmCoronalAngel.Text + asaAffectedRow[1] + "°";
                                break;

                            case "右_上腕矢状面角度":
                                txtBanzai_RightArmSagitalAngel.Text = txtBanzai_RightArmSagitalAngel.Text + asaAffectedRow[1] + "°";
                                break;

                            case "左_上腕矢状面角度":
                                txtBanzai_LeftArmSagitalAngel.Text = txtBanzai_LeftArmSagitalAngel.Text + asaAffectedRow[1] + "°";
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        // 印刷をクリック
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            // Serialises gridToPrint_Vertical into out.xps in the course folder, replacing any
            // earlier file, and hands the open XpsDocument to PrintDialog_ResultPage. The using
            // block disposes the document only after that dialog closes.
            System.Windows.Controls.Grid printVertical = gridToPrint_Vertical;

            //まず前のファイルを削除する
            if (File.Exists(folderCoursePath + "\\out.xps"))
            {
                // The old file is deleted so that the ReadWrite open below starts from a fresh
                // package.
                File.Delete(folderCoursePath + "\\out.xps");
            }

            // 縦
            using (XpsDocument doc = new XpsDocument(folderCoursePath + "\\out.xps", FileAccess.ReadWrite))
            {
                XpsDocumentWriter xw = XpsDocument.CreateXpsDocumentWriter(doc);
                SerializerWriterCollator collate = xw.CreateVisualsCollator();
                collate.BeginBatchWrite();
                // The collator writes the grid as one visual inside a single batch.
                collate.Write(gridToPrint_Vertical);
                collate.EndBatchWrite();

                // The dialog is modal, so the close steps below wait until it is dismissed.
                PrintDialog_ResultPage pagePrintDialog = new PrintDialog_ResultPage(doc);
                pagePrintDialog.ShowDialog();
            }

            // After the print dialog closes, this window closes, CourseResultHelper closes the
            // course result and view 1 returns to real-time.
            btnClose_Click(null, null);
            CourseResultHelper.Close_CourseResult();

            // 画面遷移もとへ
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();

        }

        /// <summary>
        /// Closes the window from a new thread that sleeps 100 ms and then invokes Close on the
        /// window's dispatcher. Callers on the UI thread return first, and the close happens
        /// afterwards.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {

            Thread thread = new Thread(new ThreadStart(() =>
            {
                Thread.Sleep(100);

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {

                    this.Close();
                }));
            }));
            thread.Start();


        }

        /// <summary>
        /// Undoes the constructor's NotShow_ToolPanel and replays the saved view types. This runs
        /// on every close, including after cancel and timeout, which do not restore the views
        /// themselves.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            WorkSpace.NotShow_ToolPanel = false;
            BackToOriginalScreenState();
        }

        /// <summary>
        /// Clears the refresh block set in Window_Loaded.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            SubScreen_Helper.BlockRefresh = false;
        }

        /// <summary>
        /// Switches view 1 and view 2 back to the types recorded by SaveOriginalValues, passing the
        /// saved angles for 3D. A type other than VIDEO_COLOR, DEPTH_COLOR or _3D leaves that view
        /// unchanged. All calls run on the workspace dispatcher, so the method works from any
        /// thread.
        /// </summary>
        private void BackToOriginalScreenState()
        {
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                // View 1 is restored first, then view 2.
                if (originalScreenType == WorkSpace.ScreenType.VIDEO_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                }
                else if (originalScreenType == WorkSpace.ScreenType.DEPTH_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();
                }
                else if (originalScreenType == WorkSpace.ScreenType._3D)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(originalAngleX, originalAngleY, true);
                }



                if (originalScreenType2 == WorkSpace.ScreenType.VIDEO_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();
                }
                else if (originalScreenType2 == WorkSpace.ScreenType.DEPTH_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();
                }
                else if (originalScreenType2 == WorkSpace.ScreenType._3D)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(originalAngleX2, originalAngleY2, true);
                }
            }));
        }


    }
}
