using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using Microsoft.Kinect;
using DRABEVEL.Lib;
using Application = System.Windows.Forms.Application;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_SIASコース.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_SIASコース : Window
    {
        /// <summary>
        /// Course folder passed to the constructor; Comment.txt, the subfolder list, out.xps, the
        /// QR code and the date text are all derived from it.
        /// </summary>
        string folderCoursePath;
        /// <summary>
        /// Whole text of Comment.txt, or null when that file is absent or could not be read;
        /// Window_Loaded shows only the part after its last ']'.
        /// </summary>
        string fileComment;

        /// <summary>
        /// Path of the first file in the evaluation subfolder whose path contains score.csv and not
        /// .Bak; it stays null when nothing matches, and then GetResult_Evaluation sets no score
        /// marks at all.
        /// </summary>
        string scoreExercisePath_Evaluation;

        /// <summary>
        /// Positions of the exercises in folderCoursePath_Content, in right/left pairs from 0 to 9.
        /// Every capture block tests Length &gt; position before indexing, so a course with fewer
        /// subfolders simply leaves the later slots empty. The same values are written to
        /// CourseResultHelper.SelectedItem to record which exercise the player currently holds.
        /// </summary>
        byte exerciseNumber_膝口テスト_右 = 0x00;
        byte exerciseNumber_膝口テスト_左 = 0x01;
        byte exerciseNumber_手指テスト_右 = 0x02;
        byte exerciseNumber_手指テスト_左 = 0x03;
        byte exerciseNumber_股関節屈曲_右 = 0x04;
        byte exerciseNumber_股関節屈曲_左 = 0x05;
        byte exerciseNumber_膝屈伸テスト_右 = 0x06;
        byte exerciseNumber_膝屈伸テスト_左 = 0x07;
        byte exerciseNumber_足パットテスト_右 = 0x08;
        byte exerciseNumber_足パットテスト_左 = 0x09;        
        /// <summary>
        /// Position of the subfolder that holds score.csv; GetResult_Evaluation looks there only
        /// after checking that the list has at least 10 entries.
        /// </summary>
        byte exerciseNumber_評価 = 0x0A;


        /// <summary>
        /// Subfolders of the course folder from Directory.GetDirectories, set only when Comment.txt
        /// exists and is read without error, and otherwise null. The exerciseNumber fields index
        /// this array, so the order of its entries decides which recording fills each report slot.
        /// </summary>
        string[] folderCoursePath_Content;

        /// <summary>
        /// Limb selector; the FindBestFrame methods use it to choose the right or left hand, hand
        /// state or ankle, and the affected-side row of score.csv sets AfectedSide from it.
        /// </summary>
        private enum Side
        {
            Left = 0,
            Right = 1
        }

        /// <summary>
        /// View type and 3D angles of the first workspace screen as they were when this window was
        /// created; BackToOriginalScreenState applies them again after the picture run has switched
        /// views.
        /// </summary>
        WorkSpace.ScreenType originalScreenType;
        ushort originalAngleX;
        ushort originalAngleY;

        /// <summary>
        /// The same saved state for the second workspace screen, which the capture steps turn to 3D
        /// at fixed angles.
        /// </summary>
        WorkSpace.ScreenType originalScreenType2;
        ushort originalAngleX2;
        ushort originalAngleY2;

        /// <summary>
        /// Records the view type of each of the two workspace screens and the current 3D angles, so
        /// BackToOriginalScreenState can restore them later. A screen's angles are read only when
        /// its 3D view object exists; otherwise they keep their prior values, which are zero in a
        /// new window.
        /// </summary>
        public void SaveOriginalValues()
        {
            ushort[] tmpOriginalValues = null;
            if(WorkSpace.workSpace_view1_3D != null)
            {
                // Element 0 of GetAnglesValues is kept as the X angle and element 1 as the Y
                // angle, the same order in which BackToOriginalScreenState passes them back.
                tmpOriginalValues = ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GetAnglesValues();
                originalAngleX = tmpOriginalValues[0];
                originalAngleY = tmpOriginalValues[1];
            }

            // In link mode with numLinkModo equal to 2, screen 1 is judged by the second player
            // control: its player-2 type is saved when that control exists. In every other case
            // the first player control decides. With no player control either way, the live type
            // is saved.
            if (WorkSpace.LinkModo == true && WorkSpace.numLinkModo == 2)
            {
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


            // The second screen's angles are taken from its own 3D view, independent of which
            // player drives it.
            if (WorkSpace.workSpace_view2_3D != null)
            {
                tmpOriginalValues = ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GetAnglesValues();
                originalAngleX2 = tmpOriginalValues[0];
                originalAngleY2 = tmpOriginalValues[1];
            }

            // Mirror rule for screen 2: link mode with numLinkModo 1 ties it to the first player
            // control, otherwise it follows the second; again the live type is saved when the
            // chosen control does not exist.
            if (WorkSpace.LinkModo == true && WorkSpace.numLinkModo == 1)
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

        byte version;
        /// <summary>
        /// Watchdog for the picture run. GetAllImages starts it with a two-minute interval and the
        /// worker stops it when done; if it fires first, dispatcherTimer_Tick aborts the run and
        /// shows an error alert.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();

        /// <summary>
        /// Takes the course folder and an optional version value that defaults to 1. The workspace
        /// screen state is saved before InitializeComponent and before anything here changes the
        /// views, so the saved values are the ones the user had.
        /// </summary>
        public CourseResult_SIASコース(string folderCoursePath, byte version = 1)
        {
            this.version = version;

            SaveOriginalValues();
            MainWindow.ChargeDataBinding(this);
            InitializeComponent();
            // Stays true for the whole life of this window; Window_Closing sets it back to false.
            WorkSpace.NotShow_ToolPanel = true;
            this.folderCoursePath = folderCoursePath;

            // Comment.txt gates the whole setup: only when it exists are the comment text and the
            // subfolder list read. A folder without it therefore opens with no comment, no score
            // marks and no pictures, because GetAllImages returns at once and GetResult_Evaluation
            // ends in its catch.
            string pathFileExercise = Path.Combine(folderCoursePath, "Comment.txt");
            if (File.Exists(pathFileExercise) == true)
            {
                try
                {
                    // If either read throws, the exception is logged at Debug level and the window
                    // still opens; fileComment, folderCoursePath_Content, or both can then be
                    // null.
                    TextReader tr = new StreamReader(pathFileExercise);
                    fileComment = tr.ReadToEnd();
                    tr.Close();

                    // The subfolder list is read in the same try, after the comment, so a failure
                    // while reading the comment also leaves this list unset.
                    folderCoursePath_Content = Directory.GetDirectories(folderCoursePath);
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }
        /// <summary>
        /// Affected side from the 患側 row of score.csv; it stays Right until that row says
        /// otherwise.
        /// </summary>
        Side AfectedSide = Side.Right;

        /// <summary>
        /// Color and 3D snapshots, one pair per exercise: _1 and _2 hold the two 膝口テスト captures,
        /// _3_1 and _4_1 the 手指テスト, _3 and _4 the 股関節屈曲, _5 and _6 the 膝屈伸テスト, and _7 and _8 the
        /// 足パットテスト. Each is cropped and frozen on the worker thread before this window's thread
        /// shows and saves it.
        /// </summary>
        ImageSource ColorVideo_Image_1;
        ImageSource _3D_Image_1;

        ImageSource ColorVideo_Image_2;
        ImageSource _3D_Image_2;

        ImageSource ColorVideo_Image_3_1;
        ImageSource _3D_Image_3_1;

        ImageSource ColorVideo_Image_4_1;
        ImageSource _3D_Image_4_1;

        ImageSource ColorVideo_Image_3;
        ImageSource _3D_Image_3;

        ImageSource ColorVideo_Image_4;
        ImageSource _3D_Image_4;

        ImageSource ColorVideo_Image_5;
        ImageSource _3D_Image_5;

        ImageSource ColorVideo_Image_6;
        ImageSource _3D_Image_6;

        ImageSource ColorVideo_Image_7;
        ImageSource _3D_Image_7;

        ImageSource ColorVideo_Image_8;
        ImageSource _3D_Image_8;

        /// <summary>
        /// Set to true by the cancel handler or the watchdog; every polling loop in the worker
        /// checks it and returns at once. Such a return skips the worker's own end-of-run steps, so
        /// the handler that set the flag restores colors, closes the wait dialog and re-enables the
        /// windows itself.
        /// </summary>
        bool controlTime_ForceFinish = false;

        /// <summary>
        /// Bone colors of the live source and the two players as they were before the run.
        /// GetAllImages swaps any white one for DarkGray, and the worker, the cancel handler and
        /// the timer handler all write these saved values back.
        /// </summary>
        System.Drawing.Color boneColor_Live_OriginalValue;
        System.Drawing.Color boneColor_Play1_OriginalValue;
        System.Drawing.Color boneColor_Play2_OriginalValue;


        /// <summary>
        /// Wait dialog created by GetAllImages and owned by this window. Its sendCancelPressed
        /// event is handled by WaitDialog_sendCancelPressed, and whichever path ends the run closes
        /// it.
        /// </summary>
        WaitDialog waitDialog;

        /// <summary>
        /// Fills the ten exercise picture slots. It wires up the wait dialog and the watchdog,
        /// disables this window and the main window, and changes colors for capture. It then starts
        /// a worker thread that walks the exercises in order and restores everything at the end.
        /// The method itself returns right after showing the wait dialog, while the worker is still
        /// running.
        /// </summary>
        private void GetAllImages()
        {
            // With the subfolder list null or shorter than five entries nothing happens: no wait
            // dialog, no timer and no disabled windows.
            if (folderCoursePath_Content == null || folderCoursePath_Content.Length < 5)
                return;

            waitDialog = new WaitDialog(true);
            waitDialog.sendCancelPressed += WaitDialog_sendCancelPressed;
            waitDialog.Owner = this;

            // Tick is subscribed here, at the start of the run; the two-minute interval is the
            // time budget for the whole run, not for a single exercise.
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Interval = new TimeSpan(0, 2, 0);
            dispatcherTimer.Start();

            // Both windows stay disabled until the worker, the cancel handler or the timer handler
            // enables them again, so the user cannot change the views while the capture steps
            // drive them.
            this.IsEnabled = false;
            // The main window is disabled through its own dispatcher; Invoke waits for that to
            // finish before the colors are changed.
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    MainWindow.myMainWindows.IsEnabled = false;
                }
                ));

            // The user's colors are saved before any change, so every ending path can restore them
            // exactly.
            boneColor_Live_OriginalValue = MainWindow.boneColor_Live;
            boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
            boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;

            // Only pure white is replaced; any other bone color the user chose is kept in the
            // snapshots.
            if(MainWindow.boneColor_Live == System.Drawing.Color.White)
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

            // The 3D body view is given a WhiteSmoke background for the snapshots; every ending
            // path sets it to Black, not to a saved value.
            OpenTK_Body.Background = System.Drawing.Color.WhiteSmoke;

            // The worker waits by polling with Thread.Sleep and hands most UI work to
            // Dispatcher.Invoke, leaving the UI threads free to load videos, render the views and
            // clear the capture flags it polls.
            new Thread(delegate ()
            {
                // Start gate: wait while at least one exercise inside the list lacks a SKIP file
                // and the first player control is missing or has no video loaded. If every
                // exercise is skipped, or a video is already loaded, the loop is passed at once.
                while ((
                    ((folderCoursePath_Content.Length > exerciseNumber_膝口テスト_右) && (File.Exists(folderCoursePath_Content[exerciseNumber_膝口テスト_右] + "\\SKIP") == false)) ||
                    ((folderCoursePath_Content.Length > exerciseNumber_膝口テスト_左) && (File.Exists(folderCoursePath_Content[exerciseNumber_膝口テスト_左] + "\\SKIP") == false)) ||
                    ((folderCoursePath_Content.Length > exerciseNumber_手指テスト_右) && (File.Exists(folderCoursePath_Content[exerciseNumber_手指テスト_右] + "\\SKIP") == false)) ||
                    ((folderCoursePath_Content.Length > exerciseNumber_手指テスト_左) && (File.Exists(folderCoursePath_Content[exerciseNumber_手指テスト_左] + "\\SKIP") == false)) ||
                    ((folderCoursePath_Content.Length > exerciseNumber_股関節屈曲_右) && (File.Exists(folderCoursePath_Content[exerciseNumber_股関節屈曲_右] + "\\SKIP") == false)) ||
                    ((folderCoursePath_Content.Length > exerciseNumber_股関節屈曲_左) && (File.Exists(folderCoursePath_Content[exerciseNumber_股関節屈曲_左] + "\\SKIP") == false)) ||
                    ((folderCoursePath_Content.Length > exerciseNumber_膝屈伸テスト_右) && (File.Exists(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_右] + "\\SKIP") == false)) ||
                    ((folderCoursePath_Content.Length > exerciseNumber_膝屈伸テスト_左) && (File.Exists(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_左] + "\\SKIP") == false)) ||
                    ((folderCoursePath_Content.Length > exerciseNumber_足パットテスト_右) && (File.Exists(folderCoursePath_Content[exerciseNumber_足パットテスト_右] + "\\SKIP") == false)) ||
                    ((folderCoursePath_Content.Length > exerciseNumber_足パットテスト_左) && (File.Exists(folderCoursePath_Content[exerciseNumber_足パットテスト_左] + "\\SKIP") == false))) &&
                    (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false))
                {
                    Thread.Sleep(10);
                    // Application here is System.Windows.Forms.Application through the using
                    // alias, so this pumps pending Windows messages on the calling thread between
                    // polls.
                    Application.DoEvents();
                    // Abort point: a cancel or timeout ends the thread here, before any exercise
                    // has been processed.
                    if (controlTime_ForceFinish == true)
                        return;
                }

                // 膝口テスト
                if (folderCoursePath_Content.Length > exerciseNumber_膝口テスト_右 && File.Exists(folderCoursePath_Content[exerciseNumber_膝口テスト_右] + "\\SKIP") == false)
                {
                    // An exercise block runs only when its subfolder is in the list and has no
                    // SKIP file. Both cached PNGs must exist for the fast path; if either one is
                    // missing, both snapshots are captured again and both files rewritten.
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_膝口テスト_右] + "\\ColorImage_1.png") || !File.Exists(folderCoursePath_Content[exerciseNumber_膝口テスト_右] + "\\_3DImage_1.png"))
                    {
                        // The recording is reloaded only when the shared selection names a
                        // different exercise; if it already names this one, the loaded video is
                        // reused and the load wait is skipped.
                        if (CourseResultHelper.SelectedItem != exerciseNumber_膝口テスト_右)
                        {
                            // IsVideoCharged is cleared before the forced file selection, so the
                            // wait below cannot exit early on the previous video's flag and only
                            // ends once the new recording reports itself loaded.
                            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                if (WorkSpace.workSpace_playerControl1 != null)
                                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                CourseResultHelper.SelectedItem = exerciseNumber_膝口テスト_右;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_膝口テスト_右], CourseResultHelper.CourseResult_title);
                            }));

                            // This loop has no limit of its own; the two-minute watchdog is what
                            // bounds it, by setting the abort flag.
                            while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }



                        // The frame search reads the body file directly from disk and does not use
                        // the player; for the right side it returns the frame where the HandRight
                        // sphere is highest.
                        long bestFrame = this.FindBestFrame_膝口テスト(folderCoursePath_Content[exerciseNumber_膝口テスト_右], Side.Right);
                        // With no player control the seek is skipped and the snapshots show
                        // whatever frame the views hold.
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                WorkSpace.workSpace_playerControl1.GoToFrame(bestFrame);
                            }));
                            // The loop ends only when NumFrame equals bestFrame exactly, or when
                            // the run is aborted.
                            while (WorkSpace.workSpace_playerControl1.NumFrame != bestFrame)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);

                        // The tool panel values were kept just above and are restored after both
                        // snapshots; in between, the 3D view is set to depth mode 2 and Kagami and
                        // the color view's bones are switched off. This 500 ms pause comes after
                        // those changes and before the first capture request.
                        Thread.Sleep(500);

                        // Color capture handshake: this thread sets GetImage_Flag, then on the
                        // workspace thread view 1 switches to color and GetVideoImage_Flag1 is
                        // set. The loop below waits until both static flags are false again, and
                        // only then is PrintDialog.VideoImage read.
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            // This sleep runs on the workspace's UI thread inside the invoke, so
                            // that thread is held for 100 ms between the view switch and the
                            // capture request.
                            Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                        while (PrintDialog.GetVideoImage_Flag1 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The captured image is cloned and cast to DrawingImage for
                        // ManageImage.ToBitmapSource, so the capture must deliver a DrawingImage
                        // or the cast throws.
                        ColorVideo_Image_1 = PrintDialog.VideoImage.Clone();                       
                        // The crop keeps the middle half of the width at full height. For a
                        // 1920-wide capture cropNum is 480, so the kept strip starts at x 480 and
                        // is 960 wide.
                        int cropNum = (int)ColorVideo_Image_1.Width / 4;
                        ColorVideo_Image_1 = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Image_1), new Int32Rect(cropNum, 0, (int)ColorVideo_Image_1.Width - cropNum * 2, (int)ColorVideo_Image_1.Height));
                        // A frozen bitmap can be used from a thread other than the one that
                        // created it, which is what allows this window's thread to display and
                        // save it.
                        ColorVideo_Image_1.Freeze();
                        if (ColorVideo_Image_1 != null)
                        {
                            // Display and save run together on this window's thread; the saved
                            // ColorImage_1.png is the cache that a later opening of the same
                            // course reads instead of capturing again.
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_KneeMouthTest_Right_Color.Source = ColorVideo_Image_1;
                                Application.DoEvents();

                                ManageImage.SaveDrawingToFile(ColorVideo_Image_1, folderCoursePath_Content[exerciseNumber_膝口テスト_右] + "\\ColorImage_1.png", 1.00, false);
                            }));
                        }

                        // First 3D step: view 2 switches to 3D with angle argument 270 and
                        // GetRight3DImage_Flag2 is requested. The image from this request is not
                        // read in this method; the picture that is kept comes from the front
                        // requests that follow.
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));

                        // Before waiting on the flags, wait until the 3D view's tool panel is
                        // active and its Get_NumPlayer() returns 1.
                        while (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // Both the right-capture flag and GetImage_Flag must have been cleared
                        // before the next view change is sent.
                        while (PrintDialog.GetRight3DImage_Flag2 == true ||PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // Second 3D step: the view turns to angle argument 90 and a front capture
                        // is requested; here both flags are set on the workspace thread inside the
                        // same invoke, unlike the color request.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 == true ||PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // A second front capture is requested and awaited right after the first;
                        // Front3DImage2 is read only after this repeat, so the saved 3D picture
                        // comes from the second request.
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;

                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // Front3DImage2 is taken as it stands and cast to BitmapImage for the crop
                        // below, so that capture must deliver a BitmapImage.
                        _3D_Image_1 = PrintDialog.Front3DImage2;

                        // The 3D crop removes a quarter of the width from each side and 28 pixels
                        // from top and bottom. For an 800 by 600 capture cropNum is 200 and the
                        // kept rectangle starts at x 200, y 28, and is 400 wide and 544 high.
                        cropNum = (int)_3D_Image_1.Width / 4;
                        _3D_Image_1 = new CroppedBitmap(((BitmapImage)_3D_Image_1), new Int32Rect(cropNum, 28, (int)_3D_Image_1.Width - cropNum * 2, (int)_3D_Image_1.Height - 28 * 2));
                        _3D_Image_1.Freeze();
                        if (_3D_Image_1 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_KneeMouthTest_Right_3D.Source = _3D_Image_1;
                                Application.DoEvents();

                                // _3DImage_1.png is the second file tested by the cache check;
                                // once both files exist, later openings take the fast path for
                                // this exercise.
                                ManageImage.SaveDrawingToFile(_3D_Image_1, folderCoursePath_Content[exerciseNumber_膝口テスト_右] + "\\_3DImage_1.png", 1.00, false);
                            }));
                        }


                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();                        
                    }
                    else
                    {
                        // Fast path: both PNGs already exist, so they are decoded through
                        // System.Drawing, converted by BitMapTransform.ToWpfBitmap and cloned into
                        // the two Image controls; the player is not touched.
                        Application.DoEvents();
                        Thread.Sleep(10);
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            img_KneeMouthTest_Right_Color.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_膝口テスト_右] + "\\ColorImage_1.png")).Clone();
                            img_KneeMouthTest_Right_3D.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_膝口テスト_右] + "\\_3DImage_1.png")).Clone();


                            // This loop runs on this window's thread inside the invoke, pumping
                            // messages until both Image controls have a nonzero ActualHeight, so
                            // the worker goes on only after the pictures have been laid out.
                            while(img_KneeMouthTest_Right_Color.ActualHeight == 0 || img_KneeMouthTest_Right_3D.ActualHeight == 0)
                            {
                                Application.DoEvents();
                                Thread.Sleep(10);
                            }                            
                        }));
                    }
                }

                // 膝口テスト
                if (folderCoursePath_Content.Length > exerciseNumber_膝口テスト_左 && File.Exists(folderCoursePath_Content[exerciseNumber_膝口テスト_左] + "\\SKIP") == false)
                {
                    // Left 膝口テスト: same cache rule, with pictures shown in
                    // img_KneeMouthTest_Left_Color and img_KneeMouthTest_Left_3D.
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_膝口テスト_左] + "\\ColorImage_1.png") || !File.Exists(folderCoursePath_Content[exerciseNumber_膝口テスト_左] + "\\_3DImage_1.png"))
                    {
                        // If the right-side block captured, SelectedItem still names the right
                        // exercise, so this block loads the left recording before its search.
                        if (CourseResultHelper.SelectedItem != exerciseNumber_膝口テスト_左)
                        {
                            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                if (WorkSpace.workSpace_playerControl1 != null)
                                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                CourseResultHelper.SelectedItem = exerciseNumber_膝口テスト_左;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_膝口テスト_左], CourseResultHelper.CourseResult_title);
                            }));

                            // Polled every 10 ms until the left recording is loaded in the first
                            // player control; only the abort flag ends it otherwise.
                            while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }



                        // Side.Left makes the search follow the HandLeft sphere instead of
                        // HandRight, with the same rule of taking the highest point.
                        long bestFrame = this.FindBestFrame_膝口テスト(folderCoursePath_Content[exerciseNumber_膝口テスト_左], Side.Left);
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                WorkSpace.workSpace_playerControl1.GoToFrame(bestFrame);
                            }));
                            // Same exact-frame wait as on the right side, checking the player's
                            // current frame against the search result every 10 ms.
                            while (WorkSpace.workSpace_playerControl1.NumFrame != bestFrame)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);

                        // The settings changed just above are restored by ToolPanel_RestoreValues
                        // at the end of this block; the 500 ms pause separates that change from
                        // the color request.
                        Thread.Sleep(500);

                        // Same color handshake as on the right side: GetImage_Flag is set here and
                        // GetVideoImage_Flag1 on the workspace thread after the view switch.
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                        while (PrintDialog.GetVideoImage_Flag1 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The clone is taken from the shared PrintDialog.VideoImage, which the
                        // next capture replaces, so each slot keeps its own copy.
                        ColorVideo_Image_2 = PrintDialog.VideoImage.Clone();
                        // The color crop matches the right side: with a 1280-wide frame cropNum is
                        // 320 and the kept strip is 640 wide, starting at x 320.
                        int cropNum = (int)ColorVideo_Image_2.Width / 4;
                        ColorVideo_Image_2 = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Image_2), new Int32Rect(cropNum, 0, (int)ColorVideo_Image_2.Width - cropNum * 2, (int)ColorVideo_Image_2.Height));
                        ColorVideo_Image_2.Freeze();
                        if (ColorVideo_Image_2 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_KneeMouthTest_Left_Color.Source = ColorVideo_Image_2;
                                Application.DoEvents();

                                // The color PNG goes into the left 膝口テスト subfolder under the
                                // ColorImage_1.png name that every exercise uses.
                                ManageImage.SaveDrawingToFile(ColorVideo_Image_2, folderCoursePath_Content[exerciseNumber_膝口テスト_左] + "\\ColorImage_1.png", 1.00, false);
                            }));
                        }

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // The first 3D step is the same 270 request as in every block,
                            // followed by the tool panel and flag waits.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));

                        while (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        while (PrintDialog.GetRight3DImage_Flag2 == true ||PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // For this left-side exercise the front capture keeps angle argument
                            // 270, where the right-side blocks switch to 90 before their front
                            // capture.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // As on the right side, the front capture is requested twice and only the
                        // image after the second request is kept.
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;

                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        _3D_Image_2 = PrintDialog.Front3DImage2;

                        // Same 3D margins as on the right side: a 640 by 480 capture gives cropNum
                        // 160 and a rectangle starting at x 160, y 28, 320 wide and 424 high.
                        cropNum = (int)_3D_Image_2.Width / 4;
                        _3D_Image_2 = new CroppedBitmap(((BitmapImage)_3D_Image_2), new Int32Rect(cropNum, 28, (int)_3D_Image_2.Width - cropNum * 2, (int)_3D_Image_2.Height - 28 * 2));
                        _3D_Image_2.Freeze();
                        if (_3D_Image_2 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_KneeMouthTest_Left_3D.Source = _3D_Image_2;
                                Application.DoEvents();

                                // Saving the 3D file completes the cache pair for the left 膝口テスト.
                                ManageImage.SaveDrawingToFile(_3D_Image_2, folderCoursePath_Content[exerciseNumber_膝口テスト_左] + "\\_3DImage_1.png", 1.00, false);
                            }));
                        }


                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();                        
                    }
                    else
                    {
                        // Fast path for the left 膝口テスト, taken when both PNGs already exist in its
                        // subfolder.
                        Application.DoEvents();
                        Thread.Sleep(10);
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            img_KneeMouthTest_Left_Color.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_膝口テスト_左] + "\\ColorImage_1.png")).Clone();
                            img_KneeMouthTest_Left_3D.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_膝口テスト_左] + "\\_3DImage_1.png")).Clone();

                            // The worker's invoke does not return until both left-side Image
                            // controls have been laid out with a nonzero height.
                            while (img_KneeMouthTest_Left_Color.ActualHeight == 0 || img_KneeMouthTest_Left_3D.ActualHeight == 0)
                            {
                                Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }));
                    }
                }

                // 手指テスト
                if (folderCoursePath_Content.Length > exerciseNumber_手指テスト_右 && File.Exists(folderCoursePath_Content[exerciseNumber_手指テスト_右] + "\\SKIP") == false)
                {
                    // Right 手指テスト: either cached file missing means both pictures are captured
                    // again, into img_HandFingersTest_Right_Color and
                    // img_HandFingersTest_Right_3D.
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_手指テスト_右] + "\\ColorImage_1.png") || !File.Exists(folderCoursePath_Content[exerciseNumber_手指テスト_右] + "\\_3DImage_1.png"))
                    {
                        // SelectedItem is set on the workspace thread together with the forced
                        // file selection, so the next block's comparison sees this exercise once
                        // the invoke has returned.
                        if (CourseResultHelper.SelectedItem != exerciseNumber_手指テスト_右)
                        {
                            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                if (WorkSpace.workSpace_playerControl1 != null)
                                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                CourseResultHelper.SelectedItem = exerciseNumber_手指テスト_右;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_手指テスト_右], CourseResultHelper.CourseResult_title);
                            }));

                            // Waits for the hand-finger recording to report itself loaded before
                            // its body file is searched and the player is moved.
                            while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }



                        // The hand-finger search works differently: it returns the first
                        // calibrated frame in which the subject's right hand is reported Closed,
                        // rather than a maximum, and 0 when no such frame exists.
                        long bestFrame = this.FindBestFrame_手指テスト(folderCoursePath_Content[exerciseNumber_手指テスト_右], Side.Right);
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                WorkSpace.workSpace_playerControl1.GoToFrame(bestFrame);
                            }));
                            // If the search returned 0, the player is sent to frame 0 and this
                            // wait ends once it shows that frame.
                            while (WorkSpace.workSpace_playerControl1.NumFrame != bestFrame)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);

                        // The same tool panel settings and 500 ms pause as in the earlier blocks
                        // precede the color request.
                        Thread.Sleep(500);

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                        while (PrintDialog.GetVideoImage_Flag1 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // This color capture fills ColorVideo_Image_3_1 and the
                        // img_HandFingersTest_Right_Color control.
                        ColorVideo_Image_3_1 = PrintDialog.VideoImage.Clone();
                        int cropNum = (int)ColorVideo_Image_3_1.Width / 4;
                        ColorVideo_Image_3_1 = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Image_3_1), new Int32Rect(cropNum, 0, (int)ColorVideo_Image_3_1.Width - cropNum * 2, (int)ColorVideo_Image_3_1.Height));
                        ColorVideo_Image_3_1.Freeze();
                        if (ColorVideo_Image_3_1 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_HandFingersTest_Right_Color.Source = ColorVideo_Image_3_1;
                                Application.DoEvents();

                                // Saved as the right hand-finger color cache file.
                                ManageImage.SaveDrawingToFile(ColorVideo_Image_3_1, folderCoursePath_Content[exerciseNumber_手指テスト_右] + "\\ColorImage_1.png", 1.00, false);
                            }));
                        }

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // The right-capture request at 270 is repeated for each exercise,
                            // because the 3D view may have been changed since the previous block.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));

                        while (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        while (PrintDialog.GetRight3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Right-side front capture at angle argument 90, as in the other
                            // right-side blocks.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;

                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The kept 3D picture is again Front3DImage2, read after the repeated
                        // front request.
                        _3D_Image_3_1 = PrintDialog.Front3DImage2;

                        cropNum = (int)_3D_Image_3_1.Width / 4;
                        _3D_Image_3_1 = new CroppedBitmap(((BitmapImage)_3D_Image_3_1), new Int32Rect(cropNum, 28, (int)_3D_Image_3_1.Width - cropNum * 2, (int)_3D_Image_3_1.Height - 28 * 2));
                        _3D_Image_3_1.Freeze();
                        if (_3D_Image_3_1 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_HandFingersTest_Right_3D.Source = _3D_Image_3_1;
                                Application.DoEvents();

                                // With this save both cache files exist for the right hand-finger
                                // test.
                                ManageImage.SaveDrawingToFile(_3D_Image_3_1, folderCoursePath_Content[exerciseNumber_手指テスト_右] + "\\_3DImage_1.png", 1.00, false);
                            }));
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    else
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Fast path: the cached hand-finger pictures are shown without loading
                            // the recording or moving the player.
                            img_HandFingersTest_Right_Color.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_手指テスト_右] + "\\ColorImage_1.png")).Clone();
                            img_HandFingersTest_Right_3D.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_手指テスト_右] + "\\_3DImage_1.png")).Clone();


                            while (img_HandFingersTest_Right_Color.ActualHeight == 0 || img_HandFingersTest_Right_3D.ActualHeight == 0)
                            {
                                Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }));
                    }
                }
                // Left 手指テスト: same SKIP check, cache test and capture sequence, filling
                // img_HandFingersTest_Left_Color and img_HandFingersTest_Left_3D.
                if (folderCoursePath_Content.Length > exerciseNumber_手指テスト_左 && File.Exists(folderCoursePath_Content[exerciseNumber_手指テスト_左] + "\\SKIP") == false)
                {
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_手指テスト_左] + "\\ColorImage_1.png") || !File.Exists(folderCoursePath_Content[exerciseNumber_手指テスト_左] + "\\_3DImage_1.png"))
                    {
                        // The left recording is loaded unless the shared selection already names
                        // this exercise.
                        if (CourseResultHelper.SelectedItem != exerciseNumber_手指テスト_左)
                        {
                            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                if (WorkSpace.workSpace_playerControl1 != null)
                                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                CourseResultHelper.SelectedItem = exerciseNumber_手指テスト_左;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_手指テスト_左], CourseResultHelper.CourseResult_title);
                            }));

                            while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }



                        // Side.Left makes the search read the left hand state of the subject body.
                        // For example, states Open, Closed, Closed at three calibrated frames give
                        // the middle frame, and reading stops there.
                        long bestFrame = this.FindBestFrame_手指テスト(folderCoursePath_Content[exerciseNumber_手指テスト_左], Side.Left);
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                WorkSpace.workSpace_playerControl1.GoToFrame(bestFrame);
                            }));
                            // The player must report the exact frame before the views are prepared
                            // for capture.
                            while (WorkSpace.workSpace_playerControl1.NumFrame != bestFrame)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);

                        Thread.Sleep(500);

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                        while (PrintDialog.GetVideoImage_Flag1 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The color result for this slot is kept in ColorVideo_Image_4_1 before
                        // cropping.
                        ColorVideo_Image_4_1 = PrintDialog.VideoImage.Clone();
                        int cropNum = (int)ColorVideo_Image_4_1.Width / 4;
                        // The crop is taken from the converted bitmap; the rectangle sizes come
                        // from the DrawingImage width and height read before conversion.
                        ColorVideo_Image_4_1 = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Image_4_1), new Int32Rect(cropNum, 0, (int)ColorVideo_Image_4_1.Width - cropNum * 2, (int)ColorVideo_Image_4_1.Height));
                        ColorVideo_Image_4_1.Freeze();
                        if (ColorVideo_Image_4_1 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_HandFingersTest_Left_Color.Source = ColorVideo_Image_4_1;
                                Application.DoEvents();

                                ManageImage.SaveDrawingToFile(ColorVideo_Image_4_1, folderCoursePath_Content[exerciseNumber_手指テスト_左] + "\\ColorImage_1.png", 1.00, false);
                            }));
                        }

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Same first 3D request at 270 for the left hand-finger test.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));

                        while (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        while (PrintDialog.GetRight3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // This left-side front request also uses angle argument 270.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;

                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The 3D result for this slot is kept in _3D_Image_4_1 before cropping.
                        _3D_Image_4_1 = PrintDialog.Front3DImage2;

                        cropNum = (int)_3D_Image_4_1.Width / 4;
                        _3D_Image_4_1 = new CroppedBitmap(((BitmapImage)_3D_Image_4_1), new Int32Rect(cropNum, 28, (int)_3D_Image_4_1.Width - cropNum * 2, (int)_3D_Image_4_1.Height - 28 * 2));
                        _3D_Image_4_1.Freeze();
                        if (_3D_Image_4_1 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_HandFingersTest_Left_3D.Source = _3D_Image_4_1;
                                Application.DoEvents();

                                // The left hand-finger 3D cache is written here; the color cache
                                // was written earlier in this block.
                                ManageImage.SaveDrawingToFile(_3D_Image_4_1, folderCoursePath_Content[exerciseNumber_手指テスト_左] + "\\_3DImage_1.png", 1.00, false);
                            }));
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    else
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Cached pictures for the left hand-finger test are loaded straight
                            // into the two Image controls.
                            img_HandFingersTest_Left_Color.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_手指テスト_左] + "\\ColorImage_1.png")).Clone();
                            img_HandFingersTest_Left_3D.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_手指テスト_左] + "\\_3DImage_1.png")).Clone();

                            while (img_HandFingersTest_Left_Color.ActualHeight == 0 || img_HandFingersTest_Left_3D.ActualHeight == 0)
                            {
                                Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }));
                    }
                }

                // 股関節＿屈曲
                if (folderCoursePath_Content.Length > exerciseNumber_股関節屈曲_右 && File.Exists(folderCoursePath_Content[exerciseNumber_股関節屈曲_右] + "\\SKIP") == false)
                {
                    // Right 股関節屈曲: pictures go to img_LegFlexionTest_Right_Color and
                    // img_LegFlexionTest_Right_3D.
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_股関節屈曲_右] + "\\ColorImage_1.png") || !File.Exists(folderCoursePath_Content[exerciseNumber_股関節屈曲_右] + "\\_3DImage_1.png"))
                    {
                        // A new recording is selected only when this exercise is not already the
                        // current item.
                        if (CourseResultHelper.SelectedItem != exerciseNumber_股関節屈曲_右)
                        {
                            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                if (WorkSpace.workSpace_playerControl1 != null)
                                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                CourseResultHelper.SelectedItem = exerciseNumber_股関節屈曲_右;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_股関節屈曲_右], CourseResultHelper.CourseResult_title);
                            }));

                            while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }

                        // From this block on the ankle search is used: for the right side it
                        // returns the frame where the AnkleRight sphere is highest, with heights
                        // 0.1, 0.3, 0.2 at three counted frames giving the middle one.
                        long bestFrame = this.FindBestFrame_足首最大上(folderCoursePath_Content[exerciseNumber_股関節屈曲_右], Side.Right);
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                WorkSpace.workSpace_playerControl1.GoToFrame(bestFrame);
                            }));
                            // The search result is only useful once the player has reached it, so
                            // the capture waits for the exact frame.
                            while (WorkSpace.workSpace_playerControl1.NumFrame != bestFrame)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);

                        // The half-second pause follows the tool panel changes, as in every
                        // capture block.
                        Thread.Sleep(500);

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                        while (PrintDialog.GetVideoImage_Flag1 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // ColorVideo_Image_3 receives this crop; despite the number, this slot
                        // belongs to the right hip-flexion test.
                        ColorVideo_Image_3 = PrintDialog.VideoImage.Clone();
                        int cropNum = (int)ColorVideo_Image_3.Width / 4;
                        ColorVideo_Image_3 = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Image_3), new Int32Rect(cropNum, 0, (int)ColorVideo_Image_3.Width - cropNum * 2, (int)ColorVideo_Image_3.Height));
                        ColorVideo_Image_3.Freeze();
                        if (ColorVideo_Image_3 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_LegFlexionTest_Right_Color.Source = ColorVideo_Image_3;
                                Application.DoEvents();

                                // Color cache written into the right 股関節屈曲 subfolder.
                                ManageImage.SaveDrawingToFile(ColorVideo_Image_3, folderCoursePath_Content[exerciseNumber_股関節屈曲_右] + "\\ColorImage_1.png", 1.00, false);
                            }));
                        }

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));

                        // As in every block, the flag waits start only after the 3D tool panel is
                        // active with one player.
                        while (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        while (PrintDialog.GetRight3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Front request at angle argument 90 for this right-side exercise.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;

                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The 3D result for this slot is kept in _3D_Image_3.
                        _3D_Image_3 = PrintDialog.Front3DImage2;

                        cropNum = (int)_3D_Image_3.Width / 4;
                        // Same crop margins as the other 3D snapshots: a quarter of the width per
                        // side and 28 pixels top and bottom.
                        _3D_Image_3 = new CroppedBitmap(((BitmapImage)_3D_Image_3), new Int32Rect(cropNum, 28, (int)_3D_Image_3.Width - cropNum * 2, (int)_3D_Image_3.Height - 28 * 2));
                        _3D_Image_3.Freeze();
                        if (_3D_Image_3 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_LegFlexionTest_Right_3D.Source = _3D_Image_3;
                                Application.DoEvents();

                                ManageImage.SaveDrawingToFile(_3D_Image_3, folderCoursePath_Content[exerciseNumber_股関節屈曲_右] + "\\_3DImage_1.png", 1.00, false);
                            }));
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    else
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Cached hip-flexion pictures for the right side are shown without any
                            // capture.
                            img_LegFlexionTest_Right_Color.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_股関節屈曲_右] + "\\ColorImage_1.png")).Clone();
                            img_LegFlexionTest_Right_3D.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_股関節屈曲_右] + "\\_3DImage_1.png")).Clone();


                            while (img_LegFlexionTest_Right_Color.ActualHeight == 0 || img_LegFlexionTest_Right_3D.ActualHeight == 0)
                            {
                                Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }));
                    }
                }
                // Left 股関節屈曲: same sequence, into img_LegFlexionTest_Left_Color and
                // img_LegFlexionTest_Left_3D.
                if (folderCoursePath_Content.Length > exerciseNumber_股関節屈曲_左 && File.Exists(folderCoursePath_Content[exerciseNumber_股関節屈曲_左] + "\\SKIP") == false)
                {
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_股関節屈曲_左] + "\\ColorImage_1.png") || !File.Exists(folderCoursePath_Content[exerciseNumber_股関節屈曲_左] + "\\_3DImage_1.png"))
                    {
                        // The left recording replaces the right one in the player, unless the
                        // selection already names this exercise.
                        if (CourseResultHelper.SelectedItem != exerciseNumber_股関節屈曲_左)
                        {
                            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                if (WorkSpace.workSpace_playerControl1 != null)
                                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                CourseResultHelper.SelectedItem = exerciseNumber_股関節屈曲_左;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_股関節屈曲_左], CourseResultHelper.CourseResult_title);
                            }));

                            while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }

                        // Ankle search on AnkleLeft. If the start frame is counted it is taken
                        // first, and later frames replace it only when strictly higher, so ties
                        // keep the earlier frame.
                        long bestFrame = this.FindBestFrame_足首最大上(folderCoursePath_Content[exerciseNumber_股関節屈曲_左], Side.Left);
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                WorkSpace.workSpace_playerControl1.GoToFrame(bestFrame);
                            }));
                            // Exact-frame wait, polled every 10 ms until the player is on the
                            // searched frame.
                            while (WorkSpace.workSpace_playerControl1.NumFrame != bestFrame)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);

                        Thread.Sleep(500);

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                        while (PrintDialog.GetVideoImage_Flag1 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The color crop for this slot goes to ColorVideo_Image_4.
                        ColorVideo_Image_4 = PrintDialog.VideoImage.Clone();
                        int cropNum = (int)ColorVideo_Image_4.Width / 4;
                        ColorVideo_Image_4 = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Image_4), new Int32Rect(cropNum, 0, (int)ColorVideo_Image_4.Width - cropNum * 2, (int)ColorVideo_Image_4.Height));
                        ColorVideo_Image_4.Freeze();
                        if (ColorVideo_Image_4 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_LegFlexionTest_Left_Color.Source = ColorVideo_Image_4;
                                Application.DoEvents();

                                // Color cache for the left hip-flexion test.
                                ManageImage.SaveDrawingToFile(ColorVideo_Image_4, folderCoursePath_Content[exerciseNumber_股関節屈曲_左] + "\\ColorImage_1.png", 1.00, false);
                            }));
                        }

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // The first 3D request again uses angle argument 270.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));

                        while (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        while (PrintDialog.GetRight3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // This left-side front request stays at angle argument 270.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;

                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The 3D result for this slot is kept in _3D_Image_4.
                        _3D_Image_4 = PrintDialog.Front3DImage2;

                        cropNum = (int)_3D_Image_4.Width / 4;
                        _3D_Image_4 = new CroppedBitmap(((BitmapImage)_3D_Image_4), new Int32Rect(cropNum, 28, (int)_3D_Image_4.Width - cropNum * 2, (int)_3D_Image_4.Height - 28 * 2));
                        _3D_Image_4.Freeze();
                        if (_3D_Image_4 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_LegFlexionTest_Left_3D.Source = _3D_Image_4;
                                Application.DoEvents();

                                // Saving the 3D file makes the left hip-flexion cache complete.
                                ManageImage.SaveDrawingToFile(_3D_Image_4, folderCoursePath_Content[exerciseNumber_股関節屈曲_左] + "\\_3DImage_1.png", 1.00, false);
                            }));
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    else
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Fast path for the left hip-flexion test, decoding both PNGs from its
                            // subfolder.
                            img_LegFlexionTest_Left_Color.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_股関節屈曲_左] + "\\ColorImage_1.png")).Clone();
                            img_LegFlexionTest_Left_3D.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_股関節屈曲_左] + "\\_3DImage_1.png")).Clone();

                            while (img_LegFlexionTest_Left_Color.ActualHeight == 0 || img_LegFlexionTest_Left_3D.ActualHeight == 0)
                            {
                                Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }));
                    }
                }

                // 膝屈伸テスト
                if (folderCoursePath_Content.Length > exerciseNumber_膝屈伸テスト_右 && File.Exists(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_右] + "\\SKIP") == false)
                {
                    // Right 膝屈伸テスト: pictures go to img_KneeExtension_Right_Color and
                    // img_KneeExtension_Right_3D.
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_右] + "\\ColorImage_1.png") || !File.Exists(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_右] + "\\_3DImage_1.png"))
                    {
                        // A forced selection happens only when another exercise is the current
                        // item.
                        if (CourseResultHelper.SelectedItem != exerciseNumber_膝屈伸テスト_右)
                        {
                            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                if (WorkSpace.workSpace_playerControl1 != null)
                                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                CourseResultHelper.SelectedItem = exerciseNumber_膝屈伸テスト_右;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_右], CourseResultHelper.CourseResult_title);
                            }));

                            while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }



                        // The knee test also uses the ankle search: the highest AnkleRight frame
                        // inside the FileState.info range, when that file exists.
                        long bestFrame = this.FindBestFrame_足首最大上(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_右], Side.Right);
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                WorkSpace.workSpace_playerControl1.GoToFrame(bestFrame);
                            }));
                            // As elsewhere, the capture does not start until the player shows
                            // exactly the searched frame.
                            while (WorkSpace.workSpace_playerControl1.NumFrame != bestFrame)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);

                        Thread.Sleep(500);

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                        while (PrintDialog.GetVideoImage_Flag1 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The color crop for this slot goes to ColorVideo_Image_5.
                        ColorVideo_Image_5 = PrintDialog.VideoImage.Clone();
                        int cropNum = (int)ColorVideo_Image_5.Width / 4;
                        ColorVideo_Image_5 = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Image_5), new Int32Rect(cropNum, 0, (int)ColorVideo_Image_5.Width - cropNum * 2, (int)ColorVideo_Image_5.Height));
                        ColorVideo_Image_5.Freeze();
                        if (ColorVideo_Image_5 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_KneeExtension_Right_Color.Source = ColorVideo_Image_5;
                                Application.DoEvents();

                                // Color cache for the right knee test.
                                ManageImage.SaveDrawingToFile(ColorVideo_Image_5, folderCoursePath_Content[exerciseNumber_膝屈伸テスト_右] + "\\ColorImage_1.png", 1.00, false);
                            }));
                        }

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // First 3D request at angle argument 270 for the right knee test.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));

                        while (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        while (PrintDialog.GetRight3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // The right knee test's front capture uses angle argument 90.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;

                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The 3D result for this slot is kept in _3D_Image_5.
                        _3D_Image_5 = PrintDialog.Front3DImage2;

                        cropNum = (int)_3D_Image_5.Width / 4;
                        _3D_Image_5 = new CroppedBitmap(((BitmapImage)_3D_Image_5), new Int32Rect(cropNum, 28, (int)_3D_Image_5.Width - cropNum * 2, (int)_3D_Image_5.Height - 28 * 2));
                        _3D_Image_5.Freeze();
                        if (_3D_Image_5 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_KneeExtension_Right_3D.Source = _3D_Image_5;
                                Application.DoEvents();

                                // 3D cache for the right knee test.
                                ManageImage.SaveDrawingToFile(_3D_Image_5, folderCoursePath_Content[exerciseNumber_膝屈伸テスト_右] + "\\_3DImage_1.png", 1.00, false);
                            }));
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    else
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // The cached right knee pictures are shown and the worker waits for
                            // their layout.
                            img_KneeExtension_Right_Color.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_右] + "\\ColorImage_1.png")).Clone();
                            img_KneeExtension_Right_3D.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_右] + "\\_3DImage_1.png")).Clone();


                            while (img_KneeExtension_Right_Color.ActualHeight == 0 || img_KneeExtension_Right_3D.ActualHeight == 0)
                            {
                                Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }));
                    }
                }
                // Left 膝屈伸テスト: same sequence, into img_KneeExtension_Left_Color and
                // img_KneeExtension_Left_3D.
                if (folderCoursePath_Content.Length > exerciseNumber_膝屈伸テスト_左 && File.Exists(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_左] + "\\SKIP") == false)
                {
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_左] + "\\ColorImage_1.png") || !File.Exists(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_左] + "\\_3DImage_1.png"))
                    {
                        // Selection check before loading the left knee recording.
                        if (CourseResultHelper.SelectedItem != exerciseNumber_膝屈伸テスト_左)
                        {
                            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                if (WorkSpace.workSpace_playerControl1 != null)
                                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                CourseResultHelper.SelectedItem = exerciseNumber_膝屈伸テスト_左;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_左], CourseResultHelper.CourseResult_title);
                            }));

                            while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }



                        // The ankle search on AnkleLeft; with counted heights -0.3, -0.1, -0.2
                        // from the start frame, the second frame is returned.
                        long bestFrame = this.FindBestFrame_足首最大上(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_左], Side.Left);
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                WorkSpace.workSpace_playerControl1.GoToFrame(bestFrame);
                            }));
                            // Exact-frame wait for the left knee test.
                            while (WorkSpace.workSpace_playerControl1.NumFrame != bestFrame)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);

                        Thread.Sleep(500);

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                        while (PrintDialog.GetVideoImage_Flag1 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The color crop for this slot goes to ColorVideo_Image_6.
                        ColorVideo_Image_6 = PrintDialog.VideoImage.Clone();
                        int cropNum = (int)ColorVideo_Image_6.Width / 4;
                        ColorVideo_Image_6 = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Image_6), new Int32Rect(cropNum, 0, (int)ColorVideo_Image_6.Width - cropNum * 2, (int)ColorVideo_Image_6.Height));
                        ColorVideo_Image_6.Freeze();
                        if (ColorVideo_Image_6 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_KneeExtension_Left_Color.Source = ColorVideo_Image_6;
                                Application.DoEvents();

                                // Color cache for the left knee test.
                                ManageImage.SaveDrawingToFile(ColorVideo_Image_6, folderCoursePath_Content[exerciseNumber_膝屈伸テスト_左] + "\\ColorImage_1.png", 1.00, false);
                            }));
                        }

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // First 3D request at 270 for the left knee test.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));

                        while (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        while (PrintDialog.GetRight3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // The left knee test's front capture stays at angle argument 270.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;

                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The 3D result for this slot is kept in _3D_Image_6.
                        _3D_Image_6 = PrintDialog.Front3DImage2;

                        cropNum = (int)_3D_Image_6.Width / 4;
                        _3D_Image_6 = new CroppedBitmap(((BitmapImage)_3D_Image_6), new Int32Rect(cropNum, 28, (int)_3D_Image_6.Width - cropNum * 2, (int)_3D_Image_6.Height - 28 * 2));
                        _3D_Image_6.Freeze();
                        if (_3D_Image_6 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_KneeExtension_Left_3D.Source = _3D_Image_6;
                                Application.DoEvents();

                                // 3D cache for the left knee test.
                                ManageImage.SaveDrawingToFile(_3D_Image_6, folderCoursePath_Content[exerciseNumber_膝屈伸テスト_左] + "\\_3DImage_1.png", 1.00, false);
                            }));
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    else
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Fast path for the left knee test.
                            img_KneeExtension_Left_Color.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_左] + "\\ColorImage_1.png")).Clone();
                            img_KneeExtension_Left_3D.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_膝屈伸テスト_左] + "\\_3DImage_1.png")).Clone();

                            while (img_KneeExtension_Left_Color.ActualHeight == 0 || img_KneeExtension_Left_3D.ActualHeight == 0)
                            {
                                Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }));
                    }
                }

                // 足パット
                if (folderCoursePath_Content.Length > exerciseNumber_足パットテスト_右 && File.Exists(folderCoursePath_Content[exerciseNumber_足パットテスト_右] + "\\SKIP") == false)
                {
                    // Right 足パットテスト: pictures go to img_AnkleTest_Right_Color and
                    // img_AnkleTest_Right_3D.
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_足パットテスト_右] + "\\ColorImage_1.png") || !File.Exists(folderCoursePath_Content[exerciseNumber_足パットテスト_右] + "\\_3DImage_1.png"))
                    {
                        // Selection check before loading the right foot-test recording.
                        if (CourseResultHelper.SelectedItem != exerciseNumber_足パットテスト_右)
                        {
                            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                if (WorkSpace.workSpace_playerControl1 != null)
                                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                CourseResultHelper.SelectedItem = exerciseNumber_足パットテスト_右;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_足パットテスト_右], CourseResultHelper.CourseResult_title);
                            }));

                            while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }



                        // The foot test also uses the ankle search, on AnkleRight.
                        long bestFrame = this.FindBestFrame_足首最大上(folderCoursePath_Content[exerciseNumber_足パットテスト_右], Side.Right);
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                WorkSpace.workSpace_playerControl1.GoToFrame(bestFrame);
                            }));
                            // Exact-frame wait for the right foot test.
                            while (WorkSpace.workSpace_playerControl1.NumFrame != bestFrame)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);

                        Thread.Sleep(500);

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                        while (PrintDialog.GetVideoImage_Flag1 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The color crop for this slot goes to ColorVideo_Image_7.
                        ColorVideo_Image_7 = PrintDialog.VideoImage.Clone();
                        int cropNum = (int)ColorVideo_Image_7.Width / 4;
                        ColorVideo_Image_7 = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Image_7), new Int32Rect(cropNum, 0, (int)ColorVideo_Image_7.Width - cropNum * 2, (int)ColorVideo_Image_7.Height));
                        ColorVideo_Image_7.Freeze();
                        if (ColorVideo_Image_7 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_AnkleTest_Right_Color.Source = ColorVideo_Image_7;
                                Application.DoEvents();

                                // Color cache for the right foot test.
                                ManageImage.SaveDrawingToFile(ColorVideo_Image_7, folderCoursePath_Content[exerciseNumber_足パットテスト_右] + "\\ColorImage_1.png", 1.00, false);
                            }));
                        }

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // First 3D request at 270 for the right foot test.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));

                        while (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        while (PrintDialog.GetRight3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Right foot-test front capture at angle argument 90.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;

                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The 3D result for this slot is kept in _3D_Image_7.
                        _3D_Image_7 = PrintDialog.Front3DImage2;

                        cropNum = (int)_3D_Image_7.Width / 4;
                        _3D_Image_7 = new CroppedBitmap(((BitmapImage)_3D_Image_7), new Int32Rect(cropNum, 28, (int)_3D_Image_7.Width - cropNum * 2, (int)_3D_Image_7.Height - 28 * 2));
                        _3D_Image_7.Freeze();
                        if (_3D_Image_7 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_AnkleTest_Right_3D.Source = _3D_Image_7;
                                Application.DoEvents();

                                // 3D cache for the right foot test.
                                ManageImage.SaveDrawingToFile(_3D_Image_7, folderCoursePath_Content[exerciseNumber_足パットテスト_右] + "\\_3DImage_1.png", 1.00, false);
                            }));
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    else
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Fast path for the right foot test.
                            img_AnkleTest_Right_Color.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_足パットテスト_右] + "\\ColorImage_1.png")).Clone();
                            img_AnkleTest_Right_3D.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_足パットテスト_右] + "\\_3DImage_1.png")).Clone();


                            while (img_AnkleTest_Right_Color.ActualHeight == 0 || img_AnkleTest_Right_3D.ActualHeight == 0)
                            {
                                Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }));
                    }

                }
                // Left 足パットテスト, the last exercise slot: same sequence, into
                // img_AnkleTest_Left_Color and img_AnkleTest_Left_3D.
                if (folderCoursePath_Content.Length > exerciseNumber_足パットテスト_左 && File.Exists(folderCoursePath_Content[exerciseNumber_足パットテスト_左] + "\\SKIP") == false)
                {
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_足パットテスト_左] + "\\ColorImage_1.png") || !File.Exists(folderCoursePath_Content[exerciseNumber_足パットテスト_左] + "\\_3DImage_1.png"))
                    {
                        // Selection check before loading the left foot-test recording.
                        if (CourseResultHelper.SelectedItem != exerciseNumber_足パットテスト_左)
                        {
                            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                if (WorkSpace.workSpace_playerControl1 != null)
                                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                                CourseResultHelper.SelectedItem = exerciseNumber_足パットテスト_左;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_足パットテスト_左], CourseResultHelper.CourseResult_title);
                            }));

                            while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }

                        // Ankle search on AnkleLeft for the final exercise.
                        long bestFrame = this.FindBestFrame_足首最大上(folderCoursePath_Content[exerciseNumber_足パットテスト_左], Side.Left);
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                WorkSpace.workSpace_playerControl1.GoToFrame(bestFrame);
                            }));
                            // Exact-frame wait for the left foot test.
                            while (WorkSpace.workSpace_playerControl1.NumFrame != bestFrame)
                            {
                                Thread.Sleep(10);
                                Application.DoEvents();
                                if (controlTime_ForceFinish == true)
                                    return;
                            }
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);

                        Thread.Sleep(500);

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                        while (PrintDialog.GetVideoImage_Flag1 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The color crop for this slot goes to ColorVideo_Image_8.
                        ColorVideo_Image_8 = PrintDialog.VideoImage.Clone();
                        int cropNum = (int)ColorVideo_Image_8.Width / 4;
                        ColorVideo_Image_8 = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_Image_8), new Int32Rect(cropNum, 0, (int)ColorVideo_Image_8.Width - cropNum * 2, (int)ColorVideo_Image_8.Height));
                        ColorVideo_Image_8.Freeze();
                        if (ColorVideo_Image_8 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_AnkleTest_Left_Color.Source = ColorVideo_Image_8;
                                Application.DoEvents();

                                // Color cache for the left foot test.
                                ManageImage.SaveDrawingToFile(ColorVideo_Image_8, folderCoursePath_Content[exerciseNumber_足パットテスト_左] + "\\ColorImage_1.png", 1.00, false);
                            }));
                        }

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // First 3D request at 270 for the left foot test.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));

                        while (((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive == false || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        while (PrintDialog.GetRight3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Left foot-test front capture at angle argument 270.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;

                        while (PrintDialog.GetFront3DImage_Flag2 == true || PrintDialog.GetImage_Flag == true)
                        {
                            Thread.Sleep(10);
                            Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }

                        // The 3D result for this slot is kept in _3D_Image_8.
                        _3D_Image_8 = PrintDialog.Front3DImage2;

                        cropNum = (int)_3D_Image_8.Width / 4;
                        _3D_Image_8 = new CroppedBitmap(((BitmapImage)_3D_Image_8), new Int32Rect(cropNum, 28, (int)_3D_Image_8.Width - cropNum * 2, (int)_3D_Image_8.Height - 28 * 2));
                        _3D_Image_8.Freeze();
                        if (_3D_Image_8 != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_AnkleTest_Left_3D.Source = _3D_Image_8;
                                Application.DoEvents();

                                // 3D cache for the left foot test; after this no exercise capture
                                // remains.
                                ManageImage.SaveDrawingToFile(_3D_Image_8, folderCoursePath_Content[exerciseNumber_足パットテスト_左] + "\\_3DImage_1.png", 1.00, false);
                            }));
                        }

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    else
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Fast path for the left foot test.
                            img_AnkleTest_Left_Color.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_足パットテスト_左] + "\\ColorImage_1.png")).Clone();
                            img_AnkleTest_Left_3D.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_足パットテスト_左] + "\\_3DImage_1.png")).Clone();

                            while (img_AnkleTest_Left_Color.ActualHeight == 0 || img_AnkleTest_Left_3D.ActualHeight == 0)
                            {
                                Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }));
                    }

                }

                // 最初の運動を再生
                if (File.Exists(folderCoursePath_Content[0] + "\\SKIP") == false)
                {
                    // After all exercises, the first exercise's recording is selected again when
                    // its folder has no SKIP file. IsVideoCharged is cleared and the load
                    // requested, but the worker does not wait for that load to finish.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        CourseResultHelper.SelectedItem = 0;
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[0], CourseResultHelper.CourseResult_title);
                    }));
                }

                // 戻る
                MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
                // Normal end of the run: the same restore steps as the cancel and timer handlers,
                // done from the worker thread.
                MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

                // The 3D body view's background goes back to Black.
                OpenTK_Body.Background = System.Drawing.Color.Black;

                // Stopping the watchdog here keeps dispatcherTimer_Tick from aborting a run that
                // has already finished.
                dispatcherTimer.Stop();

                // The views are switched back to the saved types and angles now; Window_Closing
                // does the same again when the report closes.
                BackToOriginalScreenState();

                // The wait dialog is closed on its own dispatcher, and then this window and the
                // main window are enabled again, each on its own dispatcher.
                waitDialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate 
                {
                    waitDialog.Close();
                }
                ));
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate { this.IsEnabled = true; }));
                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    MainWindow.myMainWindows.IsEnabled = true;
                }
                ));
                // Brings the main window forward: keyboard focus, Activate, then Topmost set to
                // true and straight back to false. Any error here is ignored.
                try
                {
                    MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        Keyboard.Focus(MainWindow.myMainWindows);
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }
                    ));
                }
                catch { }

                // Dispatcher.CurrentDispatcher creates a dispatcher for this worker thread if it
                // has none; queuing its shutdown and then calling Run processes whatever was
                // queued to it and returns, after which the thread ends.
                var dis = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                dis.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);
                System.Windows.Threading.Dispatcher.Run();
            }
            ).Start();

            // Shown on the calling thread after the worker has started, so the dialog appears
            // while the worker is already waiting on the player.
            waitDialog.Show();
        }
   
        /// <summary>
        /// Cancel path. It sets the abort flag so the worker returns at its next poll, and restores
        /// the bone colors and background. On this window's thread it re-enables the window, sends
        /// the player to frame 0, stops the watchdog, closes the wait dialog, restores the tool
        /// panel values and re-enables the main window. Finally it closes the report through
        /// btnClose_Click. PNGs already saved stay on disk and are used as cache next time.
        /// </summary>
        private void WaitDialog_sendCancelPressed()
        {
            controlTime_ForceFinish = true;

            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

            OpenTK_Body.Background = System.Drawing.Color.Black;

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
            {
                this.IsEnabled = true;
                // The player is sent to frame 0 rather than to the frame it showed before the run.
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        WorkSpace.workSpace_playerControl1.GoToFrame(0);
                    }));
                }

                // The watchdog is stopped so it cannot fire after a cancel and run the timeout
                // path as well.
                dispatcherTimer.Stop();

                waitDialog.Close();
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate { this.IsEnabled = true; }));
                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    // Errors from restoring either view's tool panel are swallowed, so the main
                    // window is still enabled.
                    try
                    {
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    catch
                    {
                    }
                    MainWindow.myMainWindows.IsEnabled = true;
                }
                ));
            }
            ));
            // The invoke above is synchronous, so the restore work is done before the delayed
            // close is scheduled; Window_Closing then puts the saved view types and angles back.
            btnClose_Click(null, null);
        }
        /// <summary>
        /// Timeout path, run when two minutes pass without the worker stopping the timer. It takes
        /// the same steps as the cancel handler, then shows an OK alert with the
        /// CourseResult_Error_Title and CourseResult_Error_Message resources.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            controlTime_ForceFinish = true;

            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

            OpenTK_Body.Background = System.Drawing.Color.Black;

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
            {
                this.IsEnabled = true;
                // As on cancel, the player is sent to frame 0 on its own dispatcher.
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        WorkSpace.workSpace_playerControl1.GoToFrame(0);
                    }));
                }

                dispatcherTimer.Stop();

                waitDialog.Close();
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate { this.IsEnabled = true; }));
                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    // Tool panel restore errors are swallowed here too, so the main window is
                    // always enabled again.
                    try
                    {
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    catch
                    {
                    }
                    MainWindow.myMainWindows.IsEnabled = true;
                }
                ));
            }
            ));
            // The close is scheduled before the alert is created, so the alert appears while the
            // report is closing.
            btnClose_Click(null, null);

            new AlertDialog(App.Current.TryFindResource("CourseResult_Error_Title").ToString(), App.Current.TryFindResource("CourseResult_Error_Message").ToString(), AlertDialog.typeButton.OK).Show();
        }


        /// <summary>
        /// Fills the header fields first, then reads the scores, then starts the picture run.
        /// BlockRefresh stays true until Window_Closed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SubScreen_Helper.BlockRefresh = true;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
            {
                string myComment = "";
                try
                {
                    // Only the text after the last ']' is shown. With no ']' LastIndexOf returns
                    // -1, Remove(0, 0) removes nothing and the whole comment is used; a null
                    // fileComment throws, is caught, and txt_comment is left as it was.
                    myComment = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
                    myComment = myComment.Replace("\\r\\n?|\\n", "");
                    // An empty remainder leaves txt_comment unchanged.
                    if (myComment != "")
                        txt_comment.Text = myComment;
                }
                catch
                {
                    myComment = "";
                }

                // The patient code is written to two text blocks, as the date is below.
                txt_patientCode.Text = "被験者コード　" + WorkSpace.myPatient.Code;
                txt_patientCode2.Text = "被験者コード　" + WorkSpace.myPatient.Code;

                string folderName = "";
                try
                {
                    // The first 14 characters of the course folder's name are read as a timestamp.
                    // Characters 0-3, 4-5 and 6-7 become the date parts, 9-10 and 12-13 the hour
                    // and minute, and the characters at 8 and 11 are skipped. A name shorter than
                    // 14 characters throws, is caught, and the dashed placeholder is shown
                    // instead.
                    folderName = System.IO.Path.GetFileName(folderCoursePath).Substring(0, 14);
                }
                catch
                {
                    folderName = "";
                }

                if (folderName != "")
                    txt_date2.Text = txt_date.Text = "計測日時　" + folderName.Substring(0, 4) + "/" + folderName.Substring(4, 2) + "/" + folderName.Substring(6, 2) + " " + folderName.Substring(9, 2) + ":" + folderName.Substring(12, 2);
                else
                    txt_date2.Text = txt_date.Text = "計測日時　ー/ー/ー";

                txt_patientName.Text = "氏名　" + WorkSpace.myPatient.Name;
                txt_patientFurigana.Text = "フリガナ　" + WorkSpace.myPatient.Furigana;
                // HpgSex.Non means no sex was entered; otherwise a value equal to 0 is shown as 男性
                // and any other value as 女性.
                if (WorkSpace.myPatient.Sex == HpgSex.Non)
                {
                    txt_patientSex.Text = "性別　未入力";
                }
                else
                {
                    txt_patientSex.Text = "性別　" + (WorkSpace.myPatient.Sex == 0 ? "男性" : "女性");
                }

                // DateTime.MinValue counts as an unset birth date and leaves the birth date field
                // unchanged.
                if (WorkSpace.myPatient.Birth != DateTime.MinValue)
                    txt_patientBirht.Text = "生年月日　" + WorkSpace.myPatient.Birth.ToShortDateString();

                txt_patientComment.Text = WorkSpace.myPatient.Comment;
                // The QR code encodes the patient code together with the course folder's name, in
                // the format built by GenerateQRCodeInfo_Version1.
                var image = QR_Reader_Helper.GenerateQRCode(QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, Path.GetFileName(folderCoursePath)));
                img_QR.Source = image;
            }
            ));




            // Scores are read before the picture run starts, so the affected side and the score
            // marks are already set when the window is disabled.
            GetResult_Evaluation();

            GetAllImages();
        }

        /// <summary>
        /// Scans the exercise's body recording and returns the frame in which the chosen side's
        /// hand sphere is highest, or 0 if no frame counts or the file cannot be read. Only frames
        /// with at least one body and a nonzero numFramesForCalibration are counted. Later frames
        /// win only when strictly higher, so ties keep the earlier frame. Example: counted heights
        /// 0.2, 0.5, 0.5, 0.4 at frames 10 to 13 give frame 11.
        /// </summary>
        long FindBestFrame_膝口テスト(string path, Side side)
        {
            long bestFrame = 0;
            SpheresList spheresExercise = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

            // These locals are passed into BodyFile.PlayFileGeneric_GetFrame for every frame and
            // overwritten each time; the joint and hand-state lists are indexed by body.
            long usedIndice = 0;
            long relativeTime = 0;
            TimeSpan relativeRealTime = TimeSpan.Zero;
            Vector4 floorClipPlane = new Vector4();
            ushort numFramesForCalibration = 0;
            List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
            List<HandState> handStatesLeft = new List<HandState>();
            List<HandState> handStatesRight = new List<HandState>();
            List<IReadOnlyDictionary<JointType, JointOrientation>> boneOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

            FileStream fileBinaryMedida = null;
            try
            {
                // versionBodyFile starts at 3 and is passed by ref to PlayFileGeneric_Open;
                // whatever value it holds afterwards is handed to every GetFrame call.
                byte versionBodyFile = 3;
                List<long> indicesMedida = new List<long>();
                // The body file's name is built from the 21 characters after the last backslash of
                // the exercise path, as Kinect-Body-<those characters>.kb. A folder name shorter
                // than 21 characters throws here and the method returns 0.
                string filePathMedida = Path.Combine(path, "Kinect-Body-" + path.Substring(path.LastIndexOf('\\') + 1, 21) + ".kb");
                // indicesMedida receives one stream offset per frame, which the loop uses to seek
                // straight to frame n; numFrames becomes the default end of the scan.
                long numFrames = BodyFile.PlayFileGeneric_Open(filePathMedida, ref fileBinaryMedida, ref indicesMedida, ref versionBodyFile);

                long initialFrame = 0;
                long maxFrame = numFrames;
                // FileState.info, when present, narrows the scan: a positive Start_Frame moves the
                // start, and an End_Frame of 0 or more replaces the end. The end bound is
                // inclusive.
                if (File.Exists(path + "\\FileState.info"))
                {
                    FileStateSave fS = new FileStateSave(path + "\\FileState.info");
                    if (fS.fileStateInfo.Start_Frame > 0)
                        initialFrame = fS.fileStateInfo.Start_Frame;
                    if (fS.fileStateInfo.End_Frame >= 0)
                        maxFrame = fS.fileStateInfo.End_Frame;
                }

                short indexMainBodyFound = 0;
                float maxHeightInTheMomentAnkleLeft = 0f;
                // Any exception inside the loop, such as an index past the end of indicesMedida,
                // ends the scan; the catch logs it and the best frame found so far is still
                // returned.
                for (long n = initialFrame; n <= maxFrame; n++)
                {
                    fileBinaryMedida.Seek(indicesMedida[(int)n], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(versionBodyFile, fileBinaryMedida, ref usedIndice, ref relativeTime, ref relativeRealTime, ref floorClipPlane, ref numFramesForCalibration, joints, handStatesLeft, handStatesRight, boneOrientations);

                    if (joints.Count >= 1)
                    {
                        // The index from KinectDrive.CalculateBodyID selects the body whose joints
                        // Charge_NewJointsValues loads into spheresExercise; heights are read from
                        // that sphere list, not from the raw joints.
                        indexMainBodyFound = KinectDrive.CalculateBodyID(1, joints);
                        DRABEVEL.Measure.MeasureHelper.Charge_NewJointsValues(ref spheresExercise, floorClipPlane, joints, handStatesLeft, handStatesRight, indexMainBodyFound);
                        if (numFramesForCalibration > 0)
                        {
                            if (side == Side.Right)
                            {
                                // For the right side, the Y of the HandRight sphere is the value
                                // being maximized.
                                OpenTK.Vector3 tmpPos = spheresExercise.GetPositionSphere((int)JointType.HandRight);
                                if (n == initialFrame)
                                {
                                    // The start frame, if counted, is taken unconditionally and
                                    // sets the height to beat. If it is not counted, later frames
                                    // must beat the initial 0f.
                                    maxHeightInTheMomentAnkleLeft = tmpPos.Y;
                                    bestFrame = n;
                                }
                                else
                                {
                                    if (tmpPos.Y > maxHeightInTheMomentAnkleLeft)
                                    {
                                        maxHeightInTheMomentAnkleLeft = tmpPos.Y;
                                        bestFrame = n;
                                    }
                                }
                            }
                            else
                            {
                                // The left side reads the HandLeft sphere, with the same
                                // start-frame and strictly-greater rules.
                                OpenTK.Vector3 tmpPos = spheresExercise.GetPositionSphere((int)JointType.HandLeft);
                                if (n == initialFrame)
                                {
                                    maxHeightInTheMomentAnkleLeft = tmpPos.Y;
                                    bestFrame = n;
                                }
                                else
                                {
                                    if (tmpPos.Y > maxHeightInTheMomentAnkleLeft)
                                    {
                                        maxHeightInTheMomentAnkleLeft = tmpPos.Y;
                                        bestFrame = n;
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                // The stream opened by PlayFileGeneric_Open is closed here whether the scan ended
                // normally or by exception.
                if (fileBinaryMedida != null) fileBinaryMedida.Close();
            }
           
            return bestFrame;
        }

        /// <summary>
        /// Returns the first frame in range, with calibration data, in which the subject body's
        /// hand on the chosen side is reported as HandState.Closed. The file is read the same way
        /// as in FindBestFrame_膝口テスト. It returns 0 when no such frame exists or reading fails, and
        /// the caller then seeks to 0. Example: states Open, Open, Closed at frames 40, 41 and 42
        /// return 42, and reading stops there.
        /// </summary>
        long FindBestFrame_手指テスト(string path, Side side)
        {
            long bestFrame = 0;
            SpheresList spheresExercise = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

            long usedIndice = 0;
            long relativeTime = 0;
            TimeSpan relativeRealTime = TimeSpan.Zero;
            Vector4 floorClipPlane = new Vector4();
            ushort numFramesForCalibration = 0;
            List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
            List<HandState> handStatesLeft = new List<HandState>();
            List<HandState> handStatesRight = new List<HandState>();
            List<IReadOnlyDictionary<JointType, JointOrientation>> boneOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

            FileStream fileBinaryMedida = null;
            try
            {
                byte versionBodyFile = 3;
                List<long> indicesMedida = new List<long>();
                string filePathMedida = Path.Combine(path, "Kinect-Body-" + path.Substring(path.LastIndexOf('\\') + 1, 21) + ".kb");
                long numFrames = BodyFile.PlayFileGeneric_Open(filePathMedida, ref fileBinaryMedida, ref indicesMedida, ref versionBodyFile);

                long initialFrame = 0;
                long maxFrame = numFrames;
                if (File.Exists(path + "\\FileState.info"))
                {
                    FileStateSave fS = new FileStateSave(path + "\\FileState.info");
                    if (fS.fileStateInfo.Start_Frame > 0)
                        initialFrame = fS.fileStateInfo.Start_Frame;
                    if (fS.fileStateInfo.End_Frame >= 0)
                        maxFrame = fS.fileStateInfo.End_Frame;
                }

                short indexMainBodyFound = 0;
                float maxHeightInTheMomentAnkleLeft = 0f;
                for (long n = initialFrame; n <= maxFrame; n++)
                {
                    fileBinaryMedida.Seek(indicesMedida[(int)n], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(versionBodyFile, fileBinaryMedida, ref usedIndice, ref relativeTime, ref relativeRealTime, ref floorClipPlane, ref numFramesForCalibration, joints, handStatesLeft, handStatesRight, boneOrientations);

                    if (joints.Count >= 1)
                    {
                        indexMainBodyFound = KinectDrive.CalculateBodyID(1, joints);
                        DRABEVEL.Measure.MeasureHelper.Charge_NewJointsValues(ref spheresExercise, floorClipPlane, joints, handStatesLeft, handStatesRight, indexMainBodyFound);
                        if (numFramesForCalibration > 0)
                        {
                            if (side == Side.Right)
                            {
                                // Hand states are indexed with the same body index used for the
                                // joints, so the state belongs to the subject body.
                                if (handStatesRight[(int)indexMainBodyFound] == HandState.Closed)
                                {
                                    bestFrame = n;
                                    // The first match ends the scan; the finally block still
                                    // closes the file.
                                    break;
                                }
                            }
                            else
                            {
                                if (handStatesLeft[(int)indexMainBodyFound] == HandState.Closed)
                                {
                                    bestFrame = n;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                if (fileBinaryMedida != null) fileBinaryMedida.Close();
            }
            return bestFrame;
        }

        /// <summary>
        /// Same scan as the 膝口テスト search, but on the ankle: returns the frame where the chosen
        /// side's ankle sphere is highest. It serves the 股関節屈曲, 膝屈伸テスト and 足パットテスト captures, and
        /// returns 0 when nothing qualifies or the file cannot be read.
        /// </summary>
        long FindBestFrame_足首最大上(string path, Side side)
        {
            long bestFrame = 0;
            SpheresList spheresExercise = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

            long usedIndice = 0;
            long relativeTime = 0;
            TimeSpan relativeRealTime = TimeSpan.Zero;
            Vector4 floorClipPlane = new Vector4();
            ushort numFramesForCalibration = 0;
            List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
            List<HandState> handStatesLeft = new List<HandState>();
            List<HandState> handStatesRight = new List<HandState>();            
            List<IReadOnlyDictionary<JointType, JointOrientation>> boneOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

            FileStream fileBinaryMedida = null;
            try
            {
                byte versionBodyFile = 3;
                List<long> indicesMedida = new List<long>();
                string filePathMedida = Path.Combine(path, "Kinect-Body-" + path.Substring(path.LastIndexOf('\\') + 1, 21) + ".kb");
                long numFrames = BodyFile.PlayFileGeneric_Open(filePathMedida, ref fileBinaryMedida, ref indicesMedida, ref versionBodyFile);

                long initialFrame = 0;
                long maxFrame = numFrames;
                if (File.Exists(path + "\\FileState.info"))
                {
                    FileStateSave fS = new FileStateSave(path + "\\FileState.info");
                    if (fS.fileStateInfo.Start_Frame > 0)
                        initialFrame = fS.fileStateInfo.Start_Frame;
                    if (fS.fileStateInfo.End_Frame >= 0)
                        maxFrame = fS.fileStateInfo.End_Frame;
                }

                short indexMainBodyFound = 0;
                float maxHeightInTheMomentAnkleLeft = 0f;
                for (long n = initialFrame; n <= maxFrame; n++)
                {
                    fileBinaryMedida.Seek(indicesMedida[(int)n], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(versionBodyFile, fileBinaryMedida, ref usedIndice, ref relativeTime, ref relativeRealTime, ref floorClipPlane, ref numFramesForCalibration, joints, handStatesLeft, handStatesRight, boneOrientations);

                    if (joints.Count >= 1)
                    {
                        indexMainBodyFound = KinectDrive.CalculateBodyID(1, joints);
                        DRABEVEL.Measure.MeasureHelper.Charge_NewJointsValues(ref spheresExercise, floorClipPlane, joints, handStatesLeft, handStatesRight, indexMainBodyFound);
                        if (numFramesForCalibration > 0)
                        {
                            if (side == Side.Right)
                            {
                                OpenTK.Vector3 tmpPos = spheresExercise.GetPositionSphere((int)JointType.AnkleRight);
                                // The start-frame rule and the comparison are merged into one
                                // condition with the same effect. Example: counted heights -0.8,
                                // -0.6, -0.7 starting at the start frame give the second frame; if
                                // the start frame were not counted, none of these heights would
                                // beat 0 and the result would stay 0.
                                if (tmpPos.Y > maxHeightInTheMomentAnkleLeft || n == initialFrame)
                                {
                                    maxHeightInTheMomentAnkleLeft = tmpPos.Y;
                                    bestFrame = n;
                                }

                            }
                            else
                            {
                                // The left side reads the AnkleLeft sphere under the same rule.
                                OpenTK.Vector3 tmpPos = spheresExercise.GetPositionSphere((int)JointType.AnkleLeft);
                                if (tmpPos.Y > maxHeightInTheMomentAnkleLeft || n == initialFrame)
                                {
                                    maxHeightInTheMomentAnkleLeft = tmpPos.Y;
                                    bestFrame = n;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                if (fileBinaryMedida != null) fileBinaryMedida.Close();
            }

            return bestFrame;
        }


        /// <summary>
        /// Reads score.csv from the evaluation subfolder and turns each known row into visible
        /// marks and summary digits on the report. A row is matched by the exact text in column 0,
        /// and its value is taken from column 1. A value that fails to parse skips only that row;
        /// any other error, such as a null subfolder list, ends the method silently.
        /// </summary>
        void GetResult_Evaluation()
        {
            try
            {
                if (folderCoursePath_Content.Length >= 10)
                {
                    // Files are checked in the order Directory.GetFiles returns them and the first
                    // match wins. The test is on the whole path, so any name containing score.csv
                    // qualifies, and any path containing .Bak is passed over.
                    string[] folderExercise18 = Directory.GetFiles(folderCoursePath_Content[exerciseNumber_評価]);
                    foreach (string path in folderExercise18)
                    {
                        if (path.Contains("score.csv") && !path.Contains(".Bak"))
                        {
                            scoreExercisePath_Evaluation = path;
                            break;
                        }
                    }
                }
                if (scoreExercisePath_Evaluation != null && File.Exists(scoreExercisePath_Evaluation))
                {

                    CsvFileReader csv2 = new CsvFileReader(scoreExercisePath_Evaluation);
                    CsvRow row2 = new CsvRow();
                    // This first ReadRow consumes the header line; the loop then reads data rows
                    // until ReadRow returns false.
                    csv2.ReadRow(row2);

                    while (csv2.ReadRow(row2))
                    {
                        switch (row2[0])
                        {
                            // Affected-side row: the first character of the value decides, 0 for
                            // right and 1 for left. The matching column of test panels and the
                            // summary are made visible, and the side is appended to
                            // txt_patientSide. Any other digit changes nothing, and a non-digit
                            // throws and is ignored.
                            case "患側":
                                try
                                {
                                    switch (int.Parse(row2[1].Substring(0, 1)))
                                    {
                                        case 0:
                                            AfectedSide = Side.Right;
                                            MouthKneeTest_Right.Visibility = Visibility.Visible;
                                            HandFingerTest_Right.Visibility = Visibility.Visible;
                                            HipFlexionTest_Right.Visibility = Visibility.Visible;
                                            KneeFlexionTest_Right.Visibility = Visibility.Visible;
                                            FootTest_Right.Visibility = Visibility.Visible;
                                            ResumeScore_Right.Visibility = Visibility.Visible;

                                            this.txt_patientSide.Text += "右";
                                            break;
                                        case 1:
                                            AfectedSide = Side.Left;
                                            MouthKneeTest_Left.Visibility = Visibility.Visible;
                                            HandFingerTest_Left.Visibility = Visibility.Visible;
                                            HipFlexionTest_Left.Visibility = Visibility.Visible;
                                            KneeFlexionTest_Left.Visibility = Visibility.Visible;
                                            FootTest_Left.Visibility = Visibility.Visible;
                                            ResumeScore_Left.Visibility = Visibility.Visible;

                                            this.txt_patientSide.Text += "左";
                                            break;
                                    }
                                }
                                catch
                                {
                                }
                                break;
                            // For the 0-to-5 tests the first character of the value is the grade:
                            // 0 to 5 make the matching elp mark visible, and the same character
                            // becomes the summary digit. A value of 3 shows elp_1_3 and writes 3
                            // into ResumeScoreUE_Right_1; a value starting with 7 shows no mark
                            // but still writes 7; an empty value throws and the row is skipped.
                            case "①膝・口テスト（右）":
                                try
                                {
                                    switch (int.Parse(row2[1].Substring(0, 1)))
                                    {
                                        case 0:
                                            this.elp_1_0.Visibility = Visibility.Visible;
                                            break;
                                        case 1:
                                            this.elp_1_1.Visibility = Visibility.Visible;
                                            break;
                                        case 2:
                                            this.elp_1_2.Visibility = Visibility.Visible;
                                            break;
                                        case 3:
                                            this.elp_1_3.Visibility = Visibility.Visible;
                                            break;
                                        case 4:
                                            this.elp_1_4.Visibility = Visibility.Visible;
                                            break;
                                        case 5:
                                            this.elp_1_5.Visibility = Visibility.Visible;
                                            break;
                                    }
                                    this.ResumeScoreUE_Right_1.Text = row2[1].Substring(0, 1);
                                }
                                catch
                                {
                                }
                                break;
                            // Left knee-mouth row, same first-character rule feeding elp_2_* and
                            // ResumeScoreUE_Left_1.
                            case "②膝・口テスト（左）":
                                try
                                {
                                    switch (int.Parse(row2[1].Substring(0, 1)))
                                    {
                                        case 0:
                                            this.elp_2_0.Visibility = Visibility.Visible;
                                            break;
                                        case 1:
                                            this.elp_2_1.Visibility = Visibility.Visible;
                                            break;
                                        case 2:
                                            this.elp_2_2.Visibility = Visibility.Visible;
                                            break;
                                        case 3:
                                            this.elp_2_3.Visibility = Visibility.Visible;
                                            break;
                                        case 4:
                                            this.elp_2_4.Visibility = Visibility.Visible;
                                            break;
                                        case 5:
                                            this.elp_2_5.Visibility = Visibility.Visible;
                                            break;
                                    }
                                    this.ResumeScoreUE_Left_1.Text = row2[1].Substring(0, 1);
                                }
                                catch
                                {
                                }
                                break;
                            // Hand-finger rows parse the whole value as a double and truncate it.
                            // Marks exist for 0, 2 to 5 and 11 to 13. Example: 13 shows elp_3_13;
                            // 4.7 becomes 4 and shows elp_3_4; 1 shows no mark.
                            case "③手指テスト（右）":
                                try
                                {
                                    switch ((int)double.Parse(row2[1]))
                                    {
                                        case 0:
                                            this.elp_3_0.Visibility = Visibility.Visible;
                                            break;
                                        case 11:
                                            this.elp_3_11.Visibility = Visibility.Visible;
                                            break;
                                        case 12:
                                            this.elp_3_12.Visibility = Visibility.Visible;
                                            break;
                                        case 13:
                                            this.elp_3_13.Visibility = Visibility.Visible;
                                            break;
                                        case 2:
                                            this.elp_3_2.Visibility = Visibility.Visible;
                                            break;
                                        case 3:
                                            this.elp_3_3.Visibility = Visibility.Visible;
                                            break;
                                        case 4:
                                            this.elp_3_4.Visibility = Visibility.Visible;
                                            break;
                                        case 5:
                                            this.elp_3_5.Visibility = Visibility.Visible;
                                            break;
                                    }

                                    int score = (int)double.Parse(row2[1]);
                                    // Any score of 11 or more is summarized as 1, so 12 writes 1,
                                    // while 0 to 10 are written as they are.
                                    if (score >= 11)
                                        this.ResumeScoreUE_Right_2.Text = "1";
                                    else
                                        this.ResumeScoreUE_Right_2.Text = score.ToString();
                                }
                                catch
                                {
                                }
                                break;
                            // Left hand-finger row, same truncating parse feeding elp_4_* and
                            // ResumeScoreUE_Left_2.
                            case "④手指テスト（左）":
                                try
                                {
                                    switch ((int)double.Parse(row2[1]))
                                    {
                                        case 0:
                                            this.elp_4_0.Visibility = Visibility.Visible;
                                            break;
                                        case 11:
                                            this.elp_4_11.Visibility = Visibility.Visible;
                                            break;
                                        case 12:
                                            this.elp_4_12.Visibility = Visibility.Visible;
                                            break;
                                        case 13:
                                            this.elp_4_13.Visibility = Visibility.Visible;
                                            break;
                                        case 2:
                                            this.elp_4_2.Visibility = Visibility.Visible;
                                            break;
                                        case 3:
                                            this.elp_4_3.Visibility = Visibility.Visible;
                                            break;
                                        case 4:
                                            this.elp_4_4.Visibility = Visibility.Visible;
                                            break;
                                        case 5:
                                            this.elp_4_5.Visibility = Visibility.Visible;
                                            break;
                                    }

                                    int score = (int)double.Parse(row2[1]);
                                    if (score >= 11)
                                        this.ResumeScoreUE_Left_2.Text = "1";
                                    else
                                        this.ResumeScoreUE_Left_2.Text = score.ToString();
                                }
                                catch
                                {
                                }
                                break;
                            // The lower-limb rows use the first-character rule. Hip flexion feeds
                            // ResumeScoreLE_*_1, knee flexion ResumeScoreLE_*_2 and the foot test
                            // ResumeScoreLE_*_3, right and left separately.
                            case "⑤股関節屈曲テスト（右）":
                                try
                                {
                                    switch (int.Parse(row2[1].Substring(0, 1)))
                                    {
                                        case 0:
                                            this.elp_5_0.Visibility = Visibility.Visible;
                                            break;
                                        case 1:
                                            this.elp_5_1.Visibility = Visibility.Visible;
                                            break;
                                        case 2:
                                            this.elp_5_2.Visibility = Visibility.Visible;
                                            break;
                                        case 3:
                                            this.elp_5_3.Visibility = Visibility.Visible;
                                            break;
                                        case 4:
                                            this.elp_5_4.Visibility = Visibility.Visible;
                                            break;
                                        case 5:
                                            this.elp_5_5.Visibility = Visibility.Visible;
                                            break;
                                    }
                                    this.ResumeScoreLE_Right_1.Text = row2[1].Substring(0, 1);
                                }
                                catch
                                {
                                }
                                break;
                            // Left hip-flexion row: elp_6_* and ResumeScoreLE_Left_1.
                            case "⑥股関節屈曲テスト（左）":
                                try
                                {
                                    switch (int.Parse(row2[1].Substring(0, 1)))
                                    {
                                        case 0:
                                            this.elp_6_0.Visibility = Visibility.Visible;
                                            break;
                                        case 1:
                                            this.elp_6_1.Visibility = Visibility.Visible;
                                            break;
                                        case 2:
                                            this.elp_6_2.Visibility = Visibility.Visible;
                                            break;
                                        case 3:
                                            this.elp_6_3.Visibility = Visibility.Visible;
                                            break;
                                        case 4:
                                            this.elp_6_4.Visibility = Visibility.Visible;
                                            break;
                                        case 5:
                                            this.elp_6_5.Visibility = Visibility.Visible;
                                            break;
                                    }
                                    this.ResumeScoreLE_Left_1.Text = row2[1].Substring(0, 1);
                                }
                                catch
                                {
                                }
                                break;
                            // Right knee row: elp_7_* and ResumeScoreLE_Right_2.
                            case "⑦膝屈伸テスト（右）":
                                try
                                {
                                    switch (int.Parse(row2[1].Substring(0, 1)))
                                    {
                                        case 0:
                                            this.elp_7_0.Visibility = Visibility.Visible;
                                            break;
                                        case 1:
                                            this.elp_7_1.Visibility = Visibility.Visible;
                                            break;
                                        case 2:
                                            this.elp_7_2.Visibility = Visibility.Visible;
                                            break;
                                        case 3:
                                            this.elp_7_3.Visibility = Visibility.Visible;
                                            break;
                                        case 4:
                                            this.elp_7_4.Visibility = Visibility.Visible;
                                            break;
                                        case 5:
                                            this.elp_7_5.Visibility = Visibility.Visible;
                                            break;
                                    }
                                    this.ResumeScoreLE_Right_2.Text = row2[1].Substring(0, 1);
                                }
                                catch
                                {
                                }
                                break;
                            // Left knee row: elp_8_* and ResumeScoreLE_Left_2.
                            case "⑧膝屈伸テスト（左）":
                                try
                                {
                                    switch (int.Parse(row2[1].Substring(0, 1)))
                                    {
                                        case 0:
                                            this.elp_8_0.Visibility = Visibility.Visible;
                                            break;
                                        case 1:
                                            this.elp_8_1.Visibility = Visibility.Visible;
                                            break;
                                        case 2:
                                            this.elp_8_2.Visibility = Visibility.Visible;
                                            break;
                                        case 3:
                                            this.elp_8_3.Visibility = Visibility.Visible;
                                            break;
                                        case 4:
                                            this.elp_8_4.Visibility = Visibility.Visible;
                                            break;
                                        case 5:
                                            this.elp_8_5.Visibility = Visibility.Visible;
                                            break;
                                    }
                                    this.ResumeScoreLE_Left_2.Text = row2[1].Substring(0, 1);
                                }
                                catch
                                {
                                }
                                break;
                            // Right foot row: elp_9_* and ResumeScoreLE_Right_3.
                            case "⑨足パットテスト（右）":
                                try
                                {
                                    switch (int.Parse(row2[1].Substring(0, 1)))
                                    {
                                        case 0:
                                            this.elp_9_0.Visibility = Visibility.Visible;
                                            break;
                                        case 1:
                                            this.elp_9_1.Visibility = Visibility.Visible;
                                            break;
                                        case 2:
                                            this.elp_9_2.Visibility = Visibility.Visible;
                                            break;
                                        case 3:
                                            this.elp_9_3.Visibility = Visibility.Visible;
                                            break;
                                        case 4:
                                            this.elp_9_4.Visibility = Visibility.Visible;
                                            break;
                                        case 5:
                                            this.elp_9_5.Visibility = Visibility.Visible;
                                            break;
                                    }
                                    this.ResumeScoreLE_Right_3.Text = row2[1].Substring(0, 1);
                                }
                                catch
                                {
                                }
                                break;
                            // Left foot row: elp_10_* and ResumeScoreLE_Left_3; a row whose key
                            // matches none of these cases is ignored.
                            case "⑩足パットテスト（左）":
                                try
                                {
                                    switch (int.Parse(row2[1].Substring(0, 1)))
                                    {
                                        case 0:
                                            this.elp_10_0.Visibility = Visibility.Visible;
                                            break;
                                        case 1:
                                            this.elp_10_1.Visibility = Visibility.Visible;
                                            break;
                                        case 2:
                                            this.elp_10_2.Visibility = Visibility.Visible;
                                            break;
                                        case 3:
                                            this.elp_10_3.Visibility = Visibility.Visible;
                                            break;
                                        case 4:
                                            this.elp_10_4.Visibility = Visibility.Visible;
                                            break;
                                        case 5:
                                            this.elp_10_5.Visibility = Visibility.Visible;
                                            break;
                                    }
                                    this.ResumeScoreLE_Left_3.Text = row2[1].Substring(0, 1);
                                }
                                catch
                                {
                                }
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
        /// Writes both printable grids into out.xps in the course folder and passes the open
        /// document to PrintDialog_ResultPage. The grids get a fixed 794 by 1123 size while they
        /// are written and automatic size again before the dialog. Afterwards the window closes,
        /// the course result is dismissed and view 1 switches to real time, whether printing
        /// succeeded or not.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;
            try
            {
                grid1.Width = 794;
                grid1.Height = 1123;
                grid2.Width = 794;
                grid2.Height = 1123;
                this.InvalidateVisual();
                // DoEvents after InvalidateVisual lets the fixed size take effect before the grids
                // are serialized.
                Application.DoEvents();

                // Any existing out.xps is deleted first, so each print replaces the previous file.
                if(File.Exists(folderCoursePath + "\\out.xps") == true)
                {
                    File.Delete(folderCoursePath + "\\out.xps");
                }

                // The XpsDocument stays open until the dialog closes, because the dialog is shown
                // inside the using block.
                using (XpsDocument xpsD = new XpsDocument(folderCoursePath + "\\out.xps", System.IO.FileAccess.ReadWrite))
                {
                    XpsDocumentWriter xw = XpsDocument.CreateXpsDocumentWriter(xpsD);
                    System.Windows.Documents.Serialization.SerializerWriterCollator vcol = xw.CreateVisualsCollator();
                    // Both grids are written in one batch, gridToPrint_Vertical first and
                    // gridToPrint_Vertical2 second, as consecutive pages of the same document.
                    vcol.BeginBatchWrite();
                    vcol.Write(gridToPrint_Vertical);
                    vcol.Write(gridToPrint_Vertical2);
                    vcol.EndBatchWrite();


                    // NaN restores automatic sizing for the on-screen layout.
                    grid1.Width = double.NaN;
                    grid1.Height = double.NaN;
                    grid2.Width = double.NaN;
                    grid2.Height = double.NaN;
                    this.InvalidateVisual();
                    Application.DoEvents();

                    new PrintDialog_ResultPage(xpsD).ShowDialog();
                }

            }
            catch (Exception ex)
            {
                // Errors are logged at Normal level, unlike the Debug level used by the
                // constructor and the frame searches.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                this.IsEnabled = true;
            }

            // These run after the finally block even when writing failed: the report closes after
            // its short delay, CourseResultHelper closes the course result, and view 1 goes back
            // to real time.
            btnClose_Click(null, null);
            CourseResultHelper.Close_CourseResult();
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }

        /// <summary>
        /// Closes the window from a short-lived thread after 100 ms instead of directly, so the
        /// caller's current work finishes before Close runs on this window's dispatcher.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            var thV1 = new Thread(delegate ()
            {
                Thread.Sleep(100);
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate { Close(); }));
            }
                    );
            thV1.Start();
        }

        /// <summary>
        /// Clears the tool panel flag set in the constructor and puts back the saved screen types
        /// and angles, so closing by any route restores the workspace views.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WorkSpace.NotShow_ToolPanel = false;
            BackToOriginalScreenState();
        }

        /// <summary>
        /// Releases the refresh block set in Window_Loaded.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            SubScreen_Helper.BlockRefresh = false;
        }

        /// <summary>
        /// Runs on the workspace's dispatcher and switches each screen back to its saved view type;
        /// a saved 3D type also restores its X and Y angles. Any other saved type leaves that
        /// screen as it is. It can run once when the picture run ends and again when the window
        /// closes.
        /// </summary>
        private void BackToOriginalScreenState()
        {
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
                {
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



                }
                ));

        }
    }
}
