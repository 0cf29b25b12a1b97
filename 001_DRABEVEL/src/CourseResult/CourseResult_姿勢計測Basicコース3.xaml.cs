/*
 * Shows the results of a squat posture measurement stored in a course folder, and builds snapshot
 * images for them. The constructor records the workspace's current screen layout and reads the
 * folder's Comment.txt. Window_Loaded fills the header, loads score.csv from the first exercise
 * subfolder into recordInfo, then starts GetAllImages. On a worker thread, GetAllImages seeks the
 * workspace player to the frames stored in recordInfo and captures colour and 3D views through the
 * static PrintDialog flags, or reloads PNGs cached from an earlier run. Cancelling or a two-minute
 * timer sets controlTime_ForceFinish, which stops the worker at its next wait loop. Both paths
 * restore the bone colours, the tool panels and the saved screen layout.
 */
using DRABEVEL.Lib;
using DRABEVEL.Measure;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_姿勢計測BasicコースⅢ.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_姿勢計測Basicコース3 : Window
    {
        /// <summary>
        /// Course folder passed to the constructor. Comment.txt is read from it, its file name
        /// feeds the date label and the QR code, and the print output out.xps is written into it.
        /// </summary>
        string folderCoursePath;
        /// <summary>
        /// Whole text of Comment.txt. It stays null when the file is missing or reading fails, and
        /// Window_Loaded then falls back to empty labels through its catch blocks.
        /// </summary>
        string fileComment;
        /// <summary>
        /// Path of the first score.csv found by GetResult_Squat. It stays null when no file
        /// matches, and GetResult_Squat then reads nothing.
        /// </summary>
        string scoreExercisePath_Squat;
        /// <summary>
        /// Index into folderCoursePath_Content. At 0, the first subdirectory of the course folder
        /// is the folder that every score read, image capture, PNG cache and SKIP check uses.
        /// </summary>
        byte exerciseNumber_Squat = 0;

        /// <summary>
        /// Subdirectories of the course folder. They are listed only after Comment.txt has been
        /// read successfully, so without that file this stays null: GetAllImages then returns at
        /// once, and GetResult_Squat throws inside its own try.
        /// </summary>
        string[] folderCoursePath_Content;

        /// <summary>
        /// Screen layout saved by SaveOriginalValues before this window changes any view.
        /// BackToOriginalScreenState uses it to put both workspace screens back when capture ends
        /// or the window closes.
        /// </summary>
        private WorkSpace.ScreenType originalScreenType;
        private ushort originalAngleX;
        private ushort originalAngleY;
        private WorkSpace.ScreenType originalScreenType2;
        private ushort originalAngleX2;
        private ushort originalAngleY2;
        /// <summary>
        /// Records the display type and 3D angles of both workspace screens so that they can be
        /// restored later. The constructor calls it before anything else, because the capture pass
        /// switches screen 1 to colour and rotates screen 2's 3D view.
        /// </summary>
        public void SaveOriginalValues()
        {
            // One array receives the angles from both 3D views. A view that is null leaves its
            // angle fields at their previous values, which are 0 on the first call.
            ushort[] angles = null;
            if (WorkSpace.workSpace_view1_3D != null)
            {
                angles = ((WorkSpace.workSpace_view1_3D as WorkSpace_3DView).GetAnglesValues());
                originalAngleX = angles[0];
                originalAngleY = angles[1];
            }
            // Screen 1 normally reports the type of player 1, or the live type when player 1 does
            // not exist. Only when link mode is on and numLinkModo is 2 does screen 1 take its
            // type from player 2. For example, LinkModo true with numLinkModo 2 reads
            // screen1_Player2_Type.
            if (WorkSpace.LinkModo == false || WorkSpace.numLinkModo != 2)
            {
                if (WorkSpace.workSpace_playerControl1 != null)
                    originalScreenType = WorkSpace.screen1_Player1_Type;
                else
                    originalScreenType = WorkSpace.screen1_Live_Type;
            }
            else
            {
                if (WorkSpace.workSpace_playerControl2 != null)
                    originalScreenType = WorkSpace.screen1_Player2_Type;
                else
                    originalScreenType = WorkSpace.screen1_Live_Type;
            }

            // The second 3D view's angles go to the *2 fields, which restore screen 2's 3D
            // rotation.
            if (WorkSpace.workSpace_view2_3D != null)
            {
                angles = ((WorkSpace.workSpace_view2_3D as WorkSpace_3DView).GetAnglesValues());
                originalAngleX2 = angles[0];
                originalAngleY2 = angles[1];
            }
            // This mirrors the screen 1 rule with the players swapped: screen 2 follows player 2,
            // unless link mode is on with numLinkModo 1, when it follows player 1.
            if (WorkSpace.LinkModo == false || WorkSpace.numLinkModo != 1)
            {
                if (WorkSpace.workSpace_playerControl2 != null)
                    originalScreenType2 = WorkSpace.screen2_Player2_Type;
                else
                    originalScreenType2 = WorkSpace.screen2_Live_Type;
            }
            else
            {
                if (WorkSpace.workSpace_playerControl1 != null)
                    originalScreenType2 = WorkSpace.screen2_Player1_Type;
                else
                    originalScreenType2 = WorkSpace.screen2_Live_Type;
            }
        }

        //image
        ImageSource ColorVideo_FrontLeft = null;
        /// <summary>
        /// Each image field holds one cropped, frozen snapshot. Its PNG cache file in the exercise
        /// folder has the same name as the field plus ".png", and the cache check looks for those
        /// file names.
        /// </summary>
        ImageSource ColorVideo_FrontRight = null;
        ImageSource ColorVideo_SagitalFront = null;
        ImageSource ColorVideo_SagitalBack = null;

        /// <summary>
        /// Colour frame at the deepest knee angle. It is shown in img_squat_1_2.
        /// </summary>
        ImageSource ColorVideo_Last = null;

        /// <summary>
        /// 3D snapshots taken from the front view (angle 0) at the same four frames as the colour
        /// snapshots above.
        /// </summary>
        ImageSource _3DImage_FrontLeft = null;
        ImageSource _3DImage_FrontRight = null;
        ImageSource _3DImage_SagitalFront = null;
        ImageSource _3DImage_SagitalBack = null;

        /// <summary>
        /// Deepest-knee 3D snapshots. _F is the front view at angle 0 with the front contour. _L is
        /// the view at angle 90 with the back contour, and it is cropped differently.
        /// </summary>
        ImageSource _3DImage_Last_F = null;
        ImageSource _3DImage_Last_L = null;

        byte version = 1;

        /// <summary>
        /// Set to true by the cancel handler and by the timeout tick. Every wait loop in the
        /// capture thread polls it and returns. Nothing in this class sets it back to false, so a
        /// window that has been stopped once stays stopped.
        /// </summary>
        bool controlTime_ForceFinish = false;

        /// <summary>
        /// Bone colours as they were before capture. They are written back when the worker
        /// finishes, and also by both abort handlers, because an early return skips the worker's
        /// own restore.
        /// </summary>
        System.Drawing.Color boneColor_Live_OriginalValue;
        System.Drawing.Color boneColor_Play1_OriginalValue;
        System.Drawing.Color boneColor_Play2_OriginalValue;

        /// <summary>
        /// Measurement values read from score.csv. The capture pass may lower its frame numbers to
        /// the player's last frame before seeking.
        /// </summary>
        Measure.姿勢計測Basicコース.スクワット.PartRecord recordInfo = new Measure.姿勢計測Basicコース.スクワット.PartRecord();

        /// <summary>
        /// Takes the course folder path. SaveOriginalValues runs first, so the saved layout is the
        /// one in place before this window changes anything.
        /// </summary>
        public CourseResult_姿勢計測Basicコース3(string folderCoursePath, byte version = 1)
        {
            this.version = version;

            SaveOriginalValues();

            MainWindow.ChargeDataBinding(this);

            InitializeComponent();
            // Hides the workspace tool panel while this window is open. Window_Closing sets it
            // back to false.
            WorkSpace.NotShow_ToolPanel = true;
            this.folderCoursePath = folderCoursePath;

            // Read file
            string tempFileCommentPath = System.IO.Path.Combine(folderCoursePath, "Comment.txt");
            // Only an existing Comment.txt leads to the subdirectory listing below. Without it the
            // window opens with no course data.
            if (System.IO.File.Exists(tempFileCommentPath))
            {
                try
                {
                    // The comment file is read in full. Window_Loaded splits the text at its ']'
                    // characters later.
                    System.IO.TextReader fileReader = new System.IO.StreamReader(tempFileCommentPath);
                    fileComment = fileReader.ReadToEnd();
                    fileReader.Close();

                    // The directory listing comes after the comment read in the same try, so a
                    // failed read leaves folderCoursePath_Content null as well.
                    folderCoursePath_Content = System.IO.Directory.GetDirectories(folderCoursePath);
                }
                catch (Exception ex)
                {
                    // Failures are only logged at Debug level. Construction continues, and the
                    // later methods handle the null fields through their own guards or catches.
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }
        /// <summary>
        /// Disables both windows, switches to capture colours, then starts a worker thread that
        /// captures the eleven snapshots or reloads them from PNGs. It then shows the wait dialog
        /// without blocking, so Window_Loaded carries on while the worker runs.
        /// </summary>
        private void GetAllImages()
        {
            // With no exercise folder it returns before the dialog, the timer or the colour
            // changes exist, so there is nothing to undo.
            if (folderCoursePath_Content == null || folderCoursePath_Content.Length < 1)
                return;

            // The wait dialog's cancel button routes to WaitDialog_sendCancelPressed, which aborts
            // the worker and closes this window.
            waitDialog = new WaitDialog(true);
            waitDialog.sendCancelPressed += WaitDialog_sendCancelPressed;
            waitDialog.Owner = this;

            // The timer was created on the UI thread, so it ticks there. If the worker has not
            // stopped it within two minutes, for example because a seek never reaches its frame,
            // dispatcherTimer_Tick aborts everything and shows an error.
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Interval = new TimeSpan(0, 2, 0);
            dispatcherTimer.Start();

            // Both this window and the main window stay disabled until the worker's closing steps,
            // or an abort handler, re-enable them.
            this.IsEnabled = false;
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.IsEnabled = false;
            }));

            // The originals are saved before the replacements below. All exit paths write back
            // these saved values, not White.
            boneColor_Live_OriginalValue = MainWindow.boneColor_Live;
            boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
            boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;

            // During capture the view background becomes WhiteSmoke. Each bone colour that is
            // exactly White is replaced by DarkGray so that the skeleton still stands out in the
            // snapshots.
            if (MainWindow.boneColor_Live == System.Drawing.Color.White)
                MainWindow.boneColor_Live = System.Drawing.Color.DarkGray;
            if (MainWindow.boneColor_Play1 == System.Drawing.Color.White)
                MainWindow.boneColor_Play1 = System.Drawing.Color.DarkGray;
            if (MainWindow.boneColor_Play2 == System.Drawing.Color.White)
                MainWindow.boneColor_Play2 = System.Drawing.Color.DarkGray;

            // The light background applies only during capture. It is set back to Black after the
            // worker's closing steps and in both abort handlers.
            OpenTK_Body.Background = System.Drawing.Color.WhiteSmoke;


            // Capture runs off the UI thread because it polls and sleeps for a long time. Each
            // change to a view or control is marshalled through a Dispatcher.Invoke.
            new System.Threading.Thread(() =>
            {
                // A file named SKIP in the exercise folder turns off all image work and the frame
                // labels. The worker then only restores state and re-enables the windows.
                if (System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_Squat] + "\\SKIP") == false)
                {
                    //Wait Video Player1 Load
                    while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish == true)
                            return;
                    }

                    // If any one of the eleven cached PNGs is missing, all eleven are captured
                    // again. Loading from cache is used only when the full set is present.
                    if ((System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_FrontLeft.png") == false) ||
                    (System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_FrontRight.png") == false) ||
                    (System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_SagitalFront.png") == false) ||
                    (System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_SagitalBack.png") == false) ||
                    (System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_FrontLeft.png") == false) ||
                    (System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_FrontRight.png") == false) ||
                    (System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_SagitalFront.png") == false) ||
                    (System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_SagitalBack.png") == false) ||
                    (System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_Last.png") == false) ||
                    (System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_Last_F.png") == false) ||
                    (System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_Last_L.png") == false)
                    )
                    {
                        // IsVideoCharged is cleared before the exercise folder is loaded into
                        // player 1, so the wait that follows sees the new load finish and not the
                        // video that was already open.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            if (WorkSpace.workSpace_playerControl1 != null)
                                WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                            CourseResultHelper.SelectedItem = exerciseNumber_Squat;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Squat], CourseResultHelper.CourseResult_title);
                        }));
                        //Wait Video Player1 Load
                        while (WorkSpace.workSpace_playerControl1 == null || WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // After the load settles, the current tool panel settings of both views
                        // are kept so they can be restored later. For capture the 3D view uses the
                        // front contour with mirroring off, and the colour view has mirroring and
                        // bones off.
                        System.Threading.Thread.Sleep(500);

                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_KeepValues();
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KeepValues();

                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(CountourType.front);
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false); // 鏡像

                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_KagamiSelect(false); // 鏡像
                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_BoneSelect(false);

                        // This pause lets the tool panel changes take effect before the first
                        // seek.
                        System.Threading.Thread.Sleep(500);

                        // First stage: the frame with the minimum frontal trunk angle, which feeds
                        // row 1 of the trunk table. Before seeking, the stored frame is lowered to
                        // the player's last frame if it lies beyond the video.
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                // Example: with Max_NumFrame 300 and a stored frame of 412,
                                // recordInfo keeps 300 and the seek goes to frame 300. The lowered
                                // value is also what the frame label later shows.
                                if (recordInfo.spineFront_Min_Frame > WorkSpace.workSpace_playerControl1.Max_NumFrame)
                                    recordInfo.spineFront_Min_Frame = WorkSpace.workSpace_playerControl1.Max_NumFrame;
                                WorkSpace.workSpace_playerControl1.GoToFrame(recordInfo.spineFront_Min_Frame);
                            }));
                            // The worker polls until the player reports the target frame. Only a
                            // cancel or a timeout ends this loop if that frame is never reached.
                            while (WorkSpace.workSpace_playerControl1.NumFrame != recordInfo.spineFront_Min_Frame)
                            {
                                System.Threading.Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                if (controlTime_ForceFinish == true) return;
                            }
                        }

                        System.Threading.Thread.Sleep(500);

                        // Capture handshake: GetImage_Flag and a view-specific flag are set to
                        // true, and the worker waits until both are false again. This class never
                        // clears them, so the loop finishes only when whatever serves the
                        // PrintDialog flags has produced the image.
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            // This sleep runs inside the UI-thread Invoke, so the colour switch is
                            // given 100 ms before the video capture is requested.
                            System.Threading.Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                        // The loop ends once both flags have been reset, and
                        // PrintDialog.VideoImage then holds the new frame.
                        while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // The colour image is cropped to its middle half horizontally at full
                        // height. Example: a 1920×1080 frame gives tempW 480 and a crop at x 480
                        // with width 960, which keeps columns 480 to 1439.
                        ColorVideo_FrontLeft = PrintDialog.VideoImage.Clone();
                        int tempW = (int)ColorVideo_FrontLeft.Width / 4;
                        ColorVideo_FrontLeft = new CroppedBitmap(ManageImage.ToBitmapSource((System.Windows.Media.DrawingImage)ColorVideo_FrontLeft),
                            new Int32Rect(tempW, 0, (int)ColorVideo_FrontLeft.Width - tempW * 2, (int)ColorVideo_FrontLeft.Height));
                        // The bitmap was created on the worker thread. Freezing it lets the UI
                        // thread use it as an Image source inside the Invoke below.
                        ColorVideo_FrontLeft.Freeze();
                        if (ColorVideo_FrontLeft != null)
                        {
                            // On the UI thread the snapshot is shown in row 1's colour cell and
                            // written to the cache PNG, so the next opening can take the cached
                            // branch.
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_bodyTrunk_1_1.Source = ColorVideo_FrontLeft;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(ColorVideo_FrontLeft, folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_FrontLeft.png", 1, false);
                            }));
                        }

                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(CountourType.front);
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false); // 鏡像

                        // For each 3D snapshot the 3D view is first turned to angle 270 with the
                        // right-image flag. Once that request has completed, it is turned to angle
                        // 0 for the front image.
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            System.Threading.Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));
                        // Before waiting on the flags, the worker waits until the 3D view's tool
                        // panel is active and the view reports player 1.
                        while (((WorkSpace.workSpace_view2_3D as WorkSpace_3DView).IsToolPanelActive == false) || ((WorkSpace.workSpace_view2_3D as WorkSpace_3DView).Get_NumPlayer() != 1))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // The second request turns the 3D view to angle 0 and asks for the front
                        // image. Both flags are set inside the UI-thread call, after the rotation.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(00, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // The front image is requested a second time without changing the view,
                        // and only the result of this second request is read into the snapshot
                        // below.
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // 3D images are cropped to the middle half horizontally, with 28 px
                        // removed at the top and bottom. Example: 1920×1080 gives a rectangle at
                        // (480, 28) of size 960×1024.
                        _3DImage_FrontLeft = PrintDialog.Front3DImage2;
                        tempW = (int)_3DImage_FrontLeft.Width / 4;
                        _3DImage_FrontLeft = new CroppedBitmap((BitmapImage)_3DImage_FrontLeft,
                            new Int32Rect(tempW, 28, (int)_3DImage_FrontLeft.Width - tempW * 2, (int)_3DImage_FrontLeft.Height - 56));
                        _3DImage_FrontLeft.Freeze();


                        if (_3DImage_FrontLeft != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_bodyTrunk_1_2.Source = _3DImage_FrontLeft;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(_3DImage_FrontLeft, folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_FrontLeft.png", 1, false);
                            }));
                        }

                        // Second stage: the maximum frontal trunk angle frame, which becomes row 2
                        // (the FrontRight files). Apart from the frame and the target cells, the
                        // steps repeat the first stage.
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                if (recordInfo.spineFront_Max_Frame > WorkSpace.workSpace_playerControl1.Max_NumFrame)
                                    recordInfo.spineFront_Max_Frame = WorkSpace.workSpace_playerControl1.Max_NumFrame;
                                WorkSpace.workSpace_playerControl1.GoToFrame(recordInfo.spineFront_Max_Frame);
                            }));
                            while (WorkSpace.workSpace_playerControl1.NumFrame != recordInfo.spineFront_Max_Frame)
                            {
                                System.Threading.Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                if (controlTime_ForceFinish == true) return;
                            }
                        }

                        System.Threading.Thread.Sleep(500);

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            System.Threading.Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                        while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // Same middle-half crop as in the first stage. It is frozen before the UI
                        // thread uses it.
                        ColorVideo_FrontRight = PrintDialog.VideoImage.Clone();
                        tempW = (int)ColorVideo_FrontRight.Width / 4;
                        ColorVideo_FrontRight = new CroppedBitmap(ManageImage.ToBitmapSource((System.Windows.Media.DrawingImage)ColorVideo_FrontRight),
                            new Int32Rect(tempW, 0, (int)ColorVideo_FrontRight.Width - tempW * 2, (int)ColorVideo_FrontRight.Height));
                        ColorVideo_FrontRight.Freeze();
                        if (ColorVideo_FrontRight != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_bodyTrunk_2_1.Source = ColorVideo_FrontRight;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(ColorVideo_FrontRight, folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_FrontRight.png", 1, false);
                            }));
                        }

                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(CountourType.front);
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false); // 鏡像

                        // This is the same right-then-front 3D handshake with the same settings,
                        // now at the row 2 frame.
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            System.Threading.Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));
                        while (((WorkSpace.workSpace_view2_3D as WorkSpace_3DView).IsToolPanelActive == false) || ((WorkSpace.workSpace_view2_3D as WorkSpace_3DView).Get_NumPlayer() != 1))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(00, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // The second front capture for row 2 is cropped like the others and then
                        // shown in img_bodyTrunk_2_2.
                        _3DImage_FrontRight = PrintDialog.Front3DImage2;
                        tempW = (int)_3DImage_FrontRight.Width / 4;
                        _3DImage_FrontRight = new CroppedBitmap((BitmapImage)_3DImage_FrontRight,
                            new Int32Rect(tempW, 28, (int)_3DImage_FrontRight.Width - tempW * 2, (int)_3DImage_FrontRight.Height - 56));
                        _3DImage_FrontRight.Freeze();

                        if (_3DImage_FrontRight != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_bodyTrunk_2_2.Source = _3DImage_FrontRight;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(_3DImage_FrontRight, folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_FrontRight.png", 1, false);
                            }));
                        }



                        // Third stage: the maximum sagittal trunk angle frame, which becomes row
                        // 3. It is stored under the SagitalFront names.
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                if (recordInfo.spineSagittal_Max_Frame > WorkSpace.workSpace_playerControl1.Max_NumFrame)
                                    recordInfo.spineSagittal_Max_Frame = WorkSpace.workSpace_playerControl1.Max_NumFrame;
                                WorkSpace.workSpace_playerControl1.GoToFrame(recordInfo.spineSagittal_Max_Frame);
                            }));
                            while (WorkSpace.workSpace_playerControl1.NumFrame != recordInfo.spineSagittal_Max_Frame)
                            {
                                System.Threading.Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                if (controlTime_ForceFinish == true) return;
                            }
                        }

                        System.Threading.Thread.Sleep(500);

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            System.Threading.Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                        while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // Colour snapshot for row 3, cropped to the middle half as before.
                        ColorVideo_SagitalFront = PrintDialog.VideoImage.Clone();
                        tempW = (int)ColorVideo_SagitalFront.Width / 4;
                        ColorVideo_SagitalFront = new CroppedBitmap(ManageImage.ToBitmapSource((System.Windows.Media.DrawingImage)ColorVideo_SagitalFront),
                            new Int32Rect(tempW, 0, (int)ColorVideo_SagitalFront.Width - tempW * 2, (int)ColorVideo_SagitalFront.Height));
                        ColorVideo_SagitalFront.Freeze();
                        if (ColorVideo_SagitalFront != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_bodyTrunk_3_1.Source = ColorVideo_SagitalFront;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(ColorVideo_SagitalFront, folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_SagitalFront.png", 1, false);
                            }));
                        }

                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(CountourType.front);
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false); // 鏡像

                        // 3D handshake for row 3, with the same front contour and mirroring off.
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            System.Threading.Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));
                        while (((WorkSpace.workSpace_view2_3D as WorkSpace_3DView).IsToolPanelActive == false) || ((WorkSpace.workSpace_view2_3D as WorkSpace_3DView).Get_NumPlayer() != 1))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(00, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // Row 3's 3D snapshot, with the same middle-half and 28 px crop.
                        _3DImage_SagitalFront = PrintDialog.Front3DImage2;
                        tempW = (int)_3DImage_SagitalFront.Width / 4;
                        _3DImage_SagitalFront = new CroppedBitmap((BitmapImage)_3DImage_SagitalFront,
                            new Int32Rect(tempW, 28, (int)_3DImage_SagitalFront.Width - tempW * 2, (int)_3DImage_SagitalFront.Height - 56));
                        _3DImage_SagitalFront.Freeze();

                        if (_3DImage_SagitalFront != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_bodyTrunk_3_2.Source = _3DImage_SagitalFront;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(_3DImage_SagitalFront, folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_SagitalFront.png", 1, false);
                            }));
                        }



                        // Fourth stage: the minimum sagittal trunk angle frame, which becomes row
                        // 4. It is stored under the SagitalBack names.
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                if (recordInfo.spineSagittal_Min_Frame > WorkSpace.workSpace_playerControl1.Max_NumFrame)
                                    recordInfo.spineSagittal_Min_Frame = WorkSpace.workSpace_playerControl1.Max_NumFrame;
                                WorkSpace.workSpace_playerControl1.GoToFrame(recordInfo.spineSagittal_Min_Frame);
                            }));
                            while (WorkSpace.workSpace_playerControl1.NumFrame != recordInfo.spineSagittal_Min_Frame)
                            {
                                System.Threading.Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                if (controlTime_ForceFinish == true) return;
                            }
                        }

                        System.Threading.Thread.Sleep(500);

                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            System.Threading.Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                        while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // Colour snapshot for row 4, with the middle-half crop and a freeze before
                        // display.
                        ColorVideo_SagitalBack = PrintDialog.VideoImage.Clone();
                        tempW = (int)ColorVideo_SagitalBack.Width / 4;
                        ColorVideo_SagitalBack = new CroppedBitmap(ManageImage.ToBitmapSource((System.Windows.Media.DrawingImage)ColorVideo_SagitalBack),
                            new Int32Rect(tempW, 0, (int)ColorVideo_SagitalBack.Width - tempW * 2, (int)ColorVideo_SagitalBack.Height));
                        ColorVideo_SagitalBack.Freeze();
                        if (ColorVideo_SagitalBack != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_bodyTrunk_4_1.Source = ColorVideo_SagitalBack;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(ColorVideo_SagitalBack, folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_SagitalBack.png", 1, false);
                            }));
                        }

                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(CountourType.front);
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false); // 鏡像

                        // 3D handshake for row 4.
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            System.Threading.Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));
                        while (((WorkSpace.workSpace_view2_3D as WorkSpace_3DView).IsToolPanelActive == false) || ((WorkSpace.workSpace_view2_3D as WorkSpace_3DView).Get_NumPlayer() != 1))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(00, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // Row 4's 3D snapshot, with the same crop rectangle as rows 1 to 3.
                        _3DImage_SagitalBack = PrintDialog.Front3DImage2;
                        tempW = (int)_3DImage_SagitalBack.Width / 4;
                        _3DImage_SagitalBack = new CroppedBitmap((BitmapImage)_3DImage_SagitalBack,
                            new Int32Rect(tempW, 28, (int)_3DImage_SagitalBack.Width - tempW * 2, (int)_3DImage_SagitalBack.Height - 56));
                        _3DImage_SagitalBack.Freeze();

                        if (_3DImage_SagitalBack != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_bodyTrunk_4_2.Source = _3DImage_SagitalBack;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(_3DImage_SagitalBack, folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_SagitalBack.png", 1, false);
                            }));
                        }



                        // Last stage: the deepest knee frame. This block is skipped when player 1
                        // is missing, and capture then uses whatever frame is currently showing.
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            // The smaller knee minimum chooses the side. Example: a left minimum
                            // of 85.2 and a right minimum of 90.1 choose kneeLeft_Min_Frame. On a
                            // tie the right knee's frame is used.
                            long minAngle_numFrame = (recordInfo.kneeLeft_Min < recordInfo.kneeRight_Min) ? recordInfo.kneeLeft_Min_Frame : recordInfo.kneeRight_Min_Frame;
                            // The frame is lowered into a local copy only, so recordInfo's knee
                            // frames keep their original values.
                            if (minAngle_numFrame > WorkSpace.workSpace_playerControl1.Max_NumFrame)
                                minAngle_numFrame = WorkSpace.workSpace_playerControl1.Max_NumFrame;
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                WorkSpace.workSpace_playerControl1.GoToFrame(minAngle_numFrame);
                            }));
                            while (WorkSpace.workSpace_playerControl1.NumFrame != minAngle_numFrame)
                            {
                                System.Threading.Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                if (controlTime_ForceFinish == true) return;
                            }
                        }

                        // After the seek settles, the colour snapshot at the deepest knee frame is
                        // requested with the same handshake as the trunk stages.
                        System.Threading.Thread.Sleep(500);
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            System.Threading.Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                        while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // The deepest-knee colour image is cropped to the middle half and goes to
                        // img_squat_1_2.
                        ColorVideo_Last = PrintDialog.VideoImage.Clone();
                        tempW = (int)ColorVideo_Last.Width / 4;
                        ColorVideo_Last = new CroppedBitmap(ManageImage.ToBitmapSource((System.Windows.Media.DrawingImage)ColorVideo_Last),
                            new Int32Rect(tempW, 0, (int)ColorVideo_Last.Width - tempW * 2, (int)ColorVideo_Last.Height));
                        ColorVideo_Last.Freeze();
                        if (ColorVideo_Last != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_squat_1_2.Source = ColorVideo_Last;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(ColorVideo_Last, folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_Last.png", 1, false);
                            }));
                        }

                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(CountourType.front);
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false); // 鏡像

                        // Front 3D image at the deepest knee frame, taken with the
                        // right-then-front handshake.
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            System.Threading.Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));
                        while (((WorkSpace.workSpace_view2_3D as WorkSpace_3DView).IsToolPanelActive == false) || ((WorkSpace.workSpace_view2_3D as WorkSpace_3DView).Get_NumPlayer() != 1))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(00, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // Front 3D snapshot at the deepest knee frame, shown in img_squat_2_1.
                        _3DImage_Last_F = PrintDialog.Front3DImage2;
                        tempW = (int)_3DImage_Last_F.Width / 4;
                        _3DImage_Last_F = new CroppedBitmap((BitmapImage)_3DImage_Last_F,
                            new Int32Rect(tempW, 28, (int)_3DImage_Last_F.Width - tempW * 2, (int)_3DImage_Last_F.Height - 56));
                        _3DImage_Last_F.Freeze();

                        if (_3DImage_Last_F != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_squat_2_1.Source = _3DImage_Last_F;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(_3DImage_Last_F, folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_Last_F.png", 1, false);
                            }));
                        }

                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(CountourType.back);
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false); // 鏡像

                        // For the last snapshot the view is switched to the back contour and
                        // turned to angle 90, with no preceding right-view step. Both flags are
                        // set after the rotation, inside the UI-thread call.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        // As with the front captures, a second request follows, and its image is
                        // the one read.
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish == true)
                                return;
                        }
                        _3DImage_Last_L = PrintDialog.Front3DImage2;
                        // This crop uses sixths. Example: a width of 1920 gives tempW 320, a start
                        // at x 640 and a width of 960. That keeps columns 640 to 1599, leaving 640
                        // px cut on the left and 320 px on the right, at full height less 28 px at
                        // the top and bottom.
                        tempW = (int)_3DImage_Last_L.Width / 6;
                        _3DImage_Last_L = new CroppedBitmap((BitmapImage)_3DImage_Last_L,
                            new Int32Rect(tempW * 2, 28, (int)_3DImage_Last_L.Width - tempW * 3, (int)_3DImage_Last_L.Height - 56));
                        _3DImage_Last_L.Freeze();

                        // After this last image is saved, the tool panel settings kept before
                        // capture are restored on both views.
                        if (_3DImage_Last_L != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                img_squat_2_2.Source = _3DImage_Last_L;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(_3DImage_Last_L, folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_Last_L.png", 1, false);
                            }));
                        }

                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_RestoreValues();
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_RestoreValues();
                    }
                    else
                    {
                        // Cached branch: all eleven PNGs exist, so they are loaded straight into
                        // the image controls on the UI thread with no player seeks.
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(10);

                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Each file is loaded as a System.Drawing bitmap and converted to a
                            // WPF bitmap by BitMapTransform. The clone is what is assigned.
                            img_bodyTrunk_1_1.Source = (new BitMapTransform()).ToWpfBitmap((Bitmap)Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_FrontLeft.png")).Clone();;
                            img_bodyTrunk_1_2.Source = (new BitMapTransform()).ToWpfBitmap((Bitmap)Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_FrontLeft.png")).Clone();;
                            // After each pair is assigned, this loop pumps messages with DoEvents
                            // and sleeps 10 ms while either control reports a non-zero
                            // ActualHeight.
                            while (img_bodyTrunk_1_1.ActualHeight != 0 || img_bodyTrunk_1_2.ActualHeight != 0)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                System.Threading.Thread.Sleep(10);
                            }

                            img_bodyTrunk_2_1.Source = (new BitMapTransform()).ToWpfBitmap((Bitmap)Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_FrontRight.png")).Clone();;
                            img_bodyTrunk_2_2.Source = (new BitMapTransform()).ToWpfBitmap((Bitmap)Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_FrontRight.png")).Clone();;
                            while (img_bodyTrunk_2_1.ActualHeight != 0 || img_bodyTrunk_2_2.ActualHeight != 0)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                System.Threading.Thread.Sleep(10);
                            }

                            img_bodyTrunk_3_1.Source = (new BitMapTransform()).ToWpfBitmap((Bitmap)Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_SagitalFront.png")).Clone();;
                            img_bodyTrunk_3_2.Source = (new BitMapTransform()).ToWpfBitmap((Bitmap)Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_SagitalFront.png")).Clone();;
                            while (img_bodyTrunk_3_1.ActualHeight != 0 || img_bodyTrunk_3_2.ActualHeight != 0)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                System.Threading.Thread.Sleep(10);
                            }

                            img_bodyTrunk_4_1.Source = (new BitMapTransform()).ToWpfBitmap((Bitmap)Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_SagitalBack.png")).Clone();;
                            img_bodyTrunk_4_2.Source = (new BitMapTransform()).ToWpfBitmap((Bitmap)Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_SagitalBack.png")).Clone();;
                            while (img_bodyTrunk_4_1.ActualHeight != 0 || img_bodyTrunk_4_2.ActualHeight != 0)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                System.Threading.Thread.Sleep(10);
                            }

                            // The three deepest-knee images are loaded last, into the same squat
                            // cells that the capture path fills.
                            img_squat_1_2.Source = (new BitMapTransform()).ToWpfBitmap((Bitmap)Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_Last.png")).Clone();;
                            img_squat_2_1.Source = (new BitMapTransform()).ToWpfBitmap((Bitmap)Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_Last_F.png")).Clone();
                            img_squat_2_2.Source = (new BitMapTransform()).ToWpfBitmap((Bitmap)Bitmap.FromFile(folderCoursePath_Content[exerciseNumber_Squat] + "\\_3DImage_Last_L.png")).Clone();
                            while (img_squat_1_2.ActualHeight != 0 || img_squat_2_1.ActualHeight != 0 || img_squat_2_2.ActualHeight != 0)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                System.Threading.Thread.Sleep(10);
                            }
                        }));
                    }
                }

                // The worker reaches this point only when it has not returned early. An abort
                // skips it, which is why both abort handlers repeat these restores.
                MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
                MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
                OpenTK_Body.Background = System.Drawing.Color.Black;

                // Without a SKIP file, the measured angle and frame are appended to each trunk
                // row's label. The "+=" keeps any text the labels already carry.
                if (System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_Squat] + "\\SKIP") == false)
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        // "N2" formats to two decimals under the current culture. Example: 12.345
                        // shows as "12.35°".
                        txt_bodyTrunk_1_Angle.Text += recordInfo.spineFront_Min.ToString("N2") + "°";
                        // On the cached path no seek has lowered the stored frame, so a frame
                        // beyond the video is shown here as Max_NumFrame instead. On the capture
                        // path the stored value was already lowered.
                        txt_bodyTrunk_1_Frame.Text += (recordInfo.spineFront_Min_Frame > WorkSpace.workSpace_playerControl1.Max_NumFrame) ?
                                                            WorkSpace.workSpace_playerControl1.Max_NumFrame.ToString("N0") : recordInfo.spineFront_Min_Frame.ToString("N0");
                        txt_bodyTrunk_2_Angle.Text += recordInfo.spineFront_Max.ToString("N2") + "°";
                        txt_bodyTrunk_2_Frame.Text += (recordInfo.spineFront_Max_Frame > WorkSpace.workSpace_playerControl1.Max_NumFrame) ?
                                                            WorkSpace.workSpace_playerControl1.Max_NumFrame.ToString("N0") : recordInfo.spineFront_Max_Frame.ToString("N0");
                        txt_bodyTrunk_3_Angle.Text += recordInfo.spineSagittal_Max.ToString("N2") + "°";
                        txt_bodyTrunk_3_Frame.Text += (recordInfo.spineSagittal_Max_Frame > WorkSpace.workSpace_playerControl1.Max_NumFrame) ?
                                                            WorkSpace.workSpace_playerControl1.Max_NumFrame.ToString("N0") : recordInfo.spineSagittal_Max_Frame.ToString("N0");
                        txt_bodyTrunk_4_Angle.Text += recordInfo.spineSagittal_Min.ToString("N2") + "°";
                        txt_bodyTrunk_4_Frame.Text += (recordInfo.spineSagittal_Min_Frame > WorkSpace.workSpace_playerControl1.Max_NumFrame) ?
                                                            WorkSpace.workSpace_playerControl1.Max_NumFrame.ToString("N0") : recordInfo.spineSagittal_Min_Frame.ToString("N0");
                    }));
                }
                // Stopping the timer here means a finished run can no longer trigger the timeout
                // handler.
                dispatcherTimer.Stop();
                // Puts both workspace screens back to the layout recorded at construction.
                BackToOriginalScreenState();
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

                // Focus returns to the main window. Switching Topmost on and then off brings it to
                // the front without leaving it pinned, and any failure here is ignored.
                try
                { 
                    MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        System.Windows.Input.Keyboard.Focus(MainWindow.myMainWindows);
                        MainWindow.myMainWindows.Activate(); //移動
                        MainWindow.myMainWindows.Topmost = true; //最前面ON
                        MainWindow.myMainWindows.Topmost = false; //最前面OFF
                        MainWindow.myMainWindows.Focus(); //フォーカス
                    }));
                }
                catch
                { }

                // CurrentDispatcher belongs to this worker thread. Queueing a shutdown and then
                // calling Run lets that dispatcher process the shutdown and return, so the thread
                // can end.
                var disp = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                disp.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);
                System.Windows.Threading.Dispatcher.Run();
            }).Start();

            // Show does not block, so Window_Loaded goes on to fill the tables while the worker is
            // still capturing.
            waitDialog.Show();
        }

        /// <summary>
        /// Created in GetAllImages, and closed either by the worker or by an abort handler.
        /// </summary>
        WaitDialog waitDialog;
        /// <summary>
        /// Runs when the wait dialog's cancel button is pressed. It sets the stop flag and then
        /// performs the cleanup that the worker skips when it returns early, before closing this
        /// window.
        /// </summary>
        private void WaitDialog_sendCancelPressed()
        {
            // The worker stops at its next poll. Any step already running, such as a capture
            // request, still completes.
            controlTime_ForceFinish = true;

            // The original bone colours and the black background are restored here because the
            // early-returning worker never reaches its own restore.
            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = System.Drawing.Color.Black;

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                this.IsEnabled = true;
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        // The player is reset to frame 0 instead of being left at a measured
                        // frame.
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
                    // Tool panel restore is wrapped in a try because a view cast can yield null if
                    // a view does not exist. The main window is re-enabled whether or not the
                    // restore works.
                    try
                    {
                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_RestoreValues();
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_RestoreValues();
                    }
                    catch
                    {
                    }
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
            }));

            //close Window
            btnClose_Click(null, null);
        }

        /// <summary>
        /// Created while the window is constructed on the UI thread, so Tick is raised there. The
        /// interval is set and the timer started in GetAllImages.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Timeout handler: if two minutes pass without the worker finishing, it performs the same
        /// cleanup as cancelling, closes the window and then reports an error.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // This stops the worker at its next wait loop.
            controlTime_ForceFinish = true;

            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = System.Drawing.Color.Black;

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                this.IsEnabled = true;
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        // The player returns to frame 0, as it does on cancel.
                        WorkSpace.workSpace_playerControl1.GoToFrame( 0);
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
                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_RestoreValues();
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_RestoreValues();
                    }
                    catch
                    {
                    }
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
            }));

            //close Window
            btnClose_Click(null, null);

            // Error
            AlertDialog tempWindowAlert = new AlertDialog((App.Current.TryFindResource("CourseResult_Error_Title")).ToString(),
                (App.Current.TryFindResource("CourseResult_Error_Message")).ToString(), AlertDialog.typeButton.OK, false);
            // The error dialog's title and message come from application resources. It is shown
            // without blocking after the window close has been scheduled.
            tempWindowAlert.Show();
        }

        /// <summary>
        /// Fills the header, reads the scores, then starts capture. GetResult_Squat has to come
        /// before GetAllImages, because the capture thread seeks to frame numbers stored in
        /// recordInfo.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Sub-screen refreshing is blocked while this window is shown. Window_Closed lifts the
            // block.
            SubScreen_Helper.BlockRefresh = true;

            // Called from the UI thread, this Invoke runs synchronously.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                //Load Informations
                try
                {
                    // The course name is the text between the first character and the first ']'.
                    // Example: "[Squat]knees ok" gives "Squat". A missing ']' or a null
                    // fileComment throws, and both name labels are then set to empty.
                    string tempStr1 = fileComment.Substring(1, fileComment.IndexOf(']') - 1);
                    txt_CourseName.Text = txt_CourseName2.Text = tempStr1;
                }
                catch
                {
                    txt_CourseName.Text = txt_CourseName2.Text = "";
                }

                string tempStr2 = "";
                try
                {
                    // The comment is everything after the last ']'. Example: "[Squat]knees ok"
                    // gives "knees ok". With no ']', LastIndexOf returns -1, nothing is removed
                    // and the whole text becomes the comment.
                    tempStr2 = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
                    tempStr2 = tempStr2.Replace(@"\r\n?|\n", "");
                    // An empty comment leaves txt_comment with whatever text it already had.
                    if (tempStr2 != "")
                        txt_comment.Text = tempStr2;
                }
                catch
                {
                    tempStr2 = "";
                }

                // Both printed pages show the patient code after the same fixed prefix.
                txt_patientCode.Text = "コードNo " + WorkSpace.myPatient.Code;
                txt_patientCode2.Text = "コードNo " + WorkSpace.myPatient.Code;

                string tempStr3 = "";
                try
                {
                    // The first 14 characters of the course folder name encode the measurement
                    // time. A shorter name throws and leads to the placeholder date.
                    tempStr3 = System.IO.Path.GetFileName(folderCoursePath).Substring(0, 14);
                }
                catch
                {
                    tempStr3 = "";
                }

                if (tempStr3 != "")
                {
                    // Characters 0–3, 4–5 and 6–7 form the date joined with '/', and characters
                    // 9–10 and 12–13 form the time joined with ':'. Positions 8 and 11 are skipped
                    // as separators.
                    txt_date2.Text = txt_date.Text = "計測日時　"
                        + tempStr3.Substring(0, 4) + "/" + tempStr3.Substring(4, 2) + "/" + tempStr3.Substring(6, 2) + " " + tempStr3.Substring(9, 2) + ":" + tempStr3.Substring(12, 2);
                }
                else
                {
                    txt_date2.Text = txt_date.Text = "計測日時　ー/ー/ー";
                }

                // The QR code encodes the patient code together with the course folder name.
                ImageSource tempImgCode = QR_Reader_Helper.GenerateQRCode(QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, System.IO.Path.GetFileName(folderCoursePath)));
                img_QR.Source = tempImgCode;
            }));

            //Get Results
            GetResult_Squat();

            //Get Images
            GetAllImages();


            // This runs right after the capture thread has started, so the tables show the score
            // values at once. The "Initial" column shows each measurement's minimum.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                txtData1_Now.Text = recordInfo.spineFront.ToString("N1");
                txtData1_Max.Text = recordInfo.spineFront_Max.ToString("N1");
                txtData1_Initial.Text = recordInfo.spineFront_Min.ToString("N1");
                txtData2_Now.Text = recordInfo.spineSagittal.ToString("N1");
                txtData2_Max.Text = recordInfo.spineSagittal_Max.ToString("N1");
                txtData2_Initial.Text = recordInfo.spineSagittal_Min.ToString("N1");
                txtData3_Now.Text = recordInfo.kneeLeft.ToString("N1");
                txtData3_Max.Text = recordInfo.kneeLeft_Max.ToString("N1");
                txtData3_Initial.Text = recordInfo.kneeLeft_Min.ToString("N1");
                txtData4_Now.Text = recordInfo.kneeRight.ToString("N1");
                txtData4_Max.Text = recordInfo.kneeRight_Max.ToString("N1");
                txtData4_Initial.Text = recordInfo.kneeRight_Min.ToString("N1");
                txtData5_Now.Text = recordInfo.ankleLeft.ToString("N1");
                txtData5_Max.Text = recordInfo.ankleLeft_Max.ToString("N1");
                txtData5_Initial.Text = recordInfo.ankleLeft_Min.ToString("N1");
                txtData6_Now.Text = recordInfo.ankleRight.ToString("N1");
                txtData6_Max.Text = recordInfo.ankleRight_Max.ToString("N1");
                txtData6_Initial.Text = recordInfo.ankleRight_Min.ToString("N1");
                txtData7_Now.Text = recordInfo.angleBtwLegs.ToString("N1");
                txtData7_Max.Text = recordInfo.angleBtwLegs_Max.ToString("N1");
                txtData7_Initial.Text = recordInfo.angleBtwLegs_Min.ToString("N1");

                // Each label is a resource string followed by the value at one decimal place.
                // Example: 7.25 shows as "7.3°" under the current culture.
                minAngleInfo_BodyFront.Text =
                                (App.Current.TryFindResource("MeasureControl_BodyTrunk_Front")).ToString() + "　：" + recordInfo.minAngle_spineFront.ToString("N1") + "°";
                minAngleInfo_BodySagital.Text =
                                (App.Current.TryFindResource("MeasureControl_BodyTrunk_Sagittal")).ToString() + "　：" + recordInfo.minAngle_spineSagittal.ToString("N1") + "°";
                minAngleInfo_KneeLeft.Text =
                    (App.Current.TryFindResource("MeasureControl_LeftKnee")).ToString() + "　　　 　 ：" + recordInfo.minAngle_kneeLeft.ToString("N1") + "°";
                minAngleInfo_KneeRight.Text =
                    (App.Current.TryFindResource("MeasureControl_RightKnee")).ToString() + "　　　  　：" + recordInfo.minAngle_kneeRight.ToString("N1") + "°";
                minAngleInfo_AnkleLeft.Text =
                    "左脛　　　　  ：" + recordInfo.minAngle_ankleLeft.ToString("N1") + "°";
                minAngleInfo_AnkleRight.Text =
                    "右脛　　　　  ：" + recordInfo.minAngle_ankleRight.ToString("N1") + "°";
                minAngleInfo_AngleBtwLegs.Text =
                    "腿右左(水平面)：" + recordInfo.minAngle_angleBtwLegs.ToString("N1") + "°";


                // Uses the same left-or-right choice as the capture stage, but without lowering
                // the frame, so this label can show a frame beyond the video's end.
                long numFrame = (recordInfo.kneeLeft_Min < recordInfo.kneeRight_Min) ? recordInfo.kneeLeft_Min_Frame : recordInfo.kneeRight_Min_Frame;
                minAngleInfo_Frame.Text = "フレーム：" + numFrame;


            }));
        }

        /// <summary>
        /// Reads the first non-backup score.csv of the exercise folder into recordInfo. Any
        /// exception, including a null folder list or a value that fails to parse, is swallowed.
        /// Fields set before the failure keep their values and the rest stay at their defaults.
        /// </summary>
        private void GetResult_Squat()
        {
            try
            {
                // folderCoursePath_Content is null when Comment.txt was missing, and this
                // dereference then throws into the catch below.
                if (folderCoursePath_Content.Length >= 1)
                {
                    string[] folderCourseFiles = System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_Squat]);

                    foreach (string i in folderCourseFiles)
                    {
                        // The first path containing "score.csv" without ".Bak" is used. Example:
                        // "score.csv.Bak" is skipped, while "score.csv" matches.
                        if (i.Contains("score.csv") && !i.Contains(".Bak"))
                        {
                            scoreExercisePath_Squat = i;
                            break;
                        }
                    }
                }

                // Without a matching file, or if it has been removed since the listing, recordInfo
                // keeps its default values.
                if (scoreExercisePath_Squat != null && System.IO.File.Exists(scoreExercisePath_Squat))
                {
                    var lineReader = new CsvFileReader(scoreExercisePath_Squat);

                    CsvRow row = new CsvRow();
                    // The first row is read and discarded as a header. The loop then handles each
                    // data row.
                    lineReader.ReadRow(row);
                    while (lineReader.ReadRow(row))
                    {
                        // Column 0 names the value. Names not listed below are ignored, and a
                        // repeated name overwrites the earlier value.
                        switch (row[0])
                        {
                            case "SpineFront_Current":
                                recordInfo.spineFront = Double.Parse(row[1]);
                                break;
                            case "SpineFront_Max":
                                recordInfo.spineFront_Max = Double.Parse(row[1]);
                                // Frames are parsed as decimal and then truncated to long, so
                                // "57.0" and "57.9" both give frame 57. Double.Parse and
                                // Decimal.Parse use the current culture's number format.
                                recordInfo.spineFront_Max_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "SpineFront_Min":
                                recordInfo.spineFront_Min = Double.Parse(row[1]);
                                recordInfo.spineFront_Min_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "SpineSagittal_Current":
                                recordInfo.spineSagittal = Double.Parse(row[1]);
                                break;
                            case "SpineSagittal_Max":
                                recordInfo.spineSagittal_Max = Double.Parse(row[1]);
                                recordInfo.spineSagittal_Max_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "SpineSagittal_Min":
                                recordInfo.spineSagittal_Min = Double.Parse(row[1]);
                                recordInfo.spineSagittal_Min_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "KneeLeft_Current":
                                recordInfo.kneeLeft = Double.Parse(row[1]);
                                break;
                            case "KneeLeft_Max":
                                recordInfo.kneeLeft_Max = Double.Parse(row[1]);
                                recordInfo.kneeLeft_Max_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "KneeLeft_Min":
                                recordInfo.kneeLeft_Min = Double.Parse(row[1]);
                                recordInfo.kneeLeft_Min_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "KneeRight_Current":
                                recordInfo.kneeRight = Double.Parse(row[1]);
                                break;
                            case "KneeRight_Max":
                                recordInfo.kneeRight_Max = Double.Parse(row[1]);
                                recordInfo.kneeRight_Max_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "KneeRight_Min":
                                recordInfo.kneeRight_Min = Double.Parse(row[1]);
                                recordInfo.kneeRight_Min_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "AnkleLeft_Current":
                                recordInfo.ankleLeft = Double.Parse(row[1]);
                                break;
                            case "AnkleLeft_Max":
                                recordInfo.ankleLeft_Max = Double.Parse(row[1]);
                                recordInfo.ankleLeft_Max_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "AnkleLeft_Min":
                                recordInfo.ankleLeft_Min = Double.Parse(row[1]);
                                recordInfo.ankleLeft_Min_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "AnkleRight_Current":
                                recordInfo.ankleRight = Double.Parse(row[1]);
                                break;
                            case "AnkleRight_Max":
                                recordInfo.ankleRight_Max = Double.Parse(row[1]);
                                recordInfo.ankleRight_Max_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "AnkleRight_Min":
                                recordInfo.ankleRight_Min = Double.Parse(row[1]);
                                recordInfo.ankleRight_Min_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "AngleBtwLegs_Current":
                                recordInfo.angleBtwLegs = Double.Parse(row[1]);
                                break;
                            case "AngleBtwLegs_Max":
                                recordInfo.angleBtwLegs_Max = Double.Parse(row[1]);
                                recordInfo.angleBtwLegs_Max_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "AngleBtwLegs_Min":
                                recordInfo.angleBtwLegs_Min = Double.Parse(row[1]);
                                recordInfo.angleBtwLegs_Min_Frame = (long)Decimal.Parse(row[2]);
                                break;
                            case "MinAngle_spineFront":
                                recordInfo.minAngle_spineFront = Double.Parse(row[1]);
                                break;
                            case "MinAngle_spineSagittal":
                                recordInfo.minAngle_spineSagittal = Double.Parse(row[1]);
                                break;
                            case "MinAngle_kneeLeft":
                                recordInfo.minAngle_kneeLeft = Double.Parse(row[1]);
                                break;
                            case "MinAngle_kneeRight":
                                recordInfo.minAngle_kneeRight = Double.Parse(row[1]);
                                break;
                            case "MinAngle_ankleLeft":
                                recordInfo.minAngle_ankleLeft = Double.Parse(row[1]);
                                break;
                            case "MinAngle_ankleRight":
                                recordInfo.minAngle_ankleRight = Double.Parse(row[1]);
                                break;
                            case "MinAngle_angleBtwLegs":
                                recordInfo.minAngle_angleBtwLegs = Double.Parse(row[1]);
                                break;
                        }
                    }
                }
            }
            catch
            { }
        }


        /// <summary>
        /// Writes both print grids as one XPS document in the course folder and opens the result
        /// print dialog on it. It then closes this window, closes the course result through
        /// CourseResultHelper and switches workspace screen 1 to real time.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            Grid printGrid = gridToPrint_Vertical;
            // A previous out.xps is deleted so that the new document starts empty.
            if (File.Exists(folderCoursePath + @"\out.xps") == true)
            {
                File.Delete(folderCoursePath + @"\out.xps");
            }

            // The XpsDocument stays open until the print dialog returns, and the using block then
            // disposes it.
            using (var xpsDocument = new XpsDocument(folderCoursePath + @"\out.xps", FileAccess.ReadWrite))
            {
                var xpsWriter = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                var serializerWriterCollator = xpsWriter.CreateVisualsCollator();

                // Within one batch, each Write adds one visual: the first grid and then the
                // second.
                serializerWriterCollator.BeginBatchWrite();
                serializerWriterCollator.Write(gridToPrint_Vertical);
                serializerWriterCollator.Write(gridToPrint_Vertical2);
                serializerWriterCollator.EndBatchWrite();

                PrintDialog_ResultPage printDialog = new PrintDialog_ResultPage(xpsDocument);
                printDialog.ShowDialog();
            }

            // The close is scheduled on another thread, so the two calls after it still run on
            // this one.
            btnClose_Click(null, null);
            CourseResultHelper.Close_CourseResult();
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }

        /// <summary>
        /// Closes the window from a short-lived thread after 100 ms, through the UI dispatcher.
        /// Callers such as the abort handlers and the print handler pass nulls and return before
        /// the window actually closes.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            new System.Threading.Thread(new ThreadStart(delegate ()
            {
                System.Threading.Thread.Sleep(100);

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    Close();
                }));
            })).Start();
        }

        /// <summary>
        /// Shows the tool panel again and restores the saved screen layout. On a normal run this is
        /// the second restore, after the one at the end of the worker.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WorkSpace.NotShow_ToolPanel = false;
            BackToOriginalScreenState();
        }

        /// <summary>
        /// Lifts the sub-screen refresh block set in Window_Loaded.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            SubScreen_Helper.BlockRefresh = false;
        }

        /// <summary>
        /// Switches each workspace screen back to the type saved by SaveOriginalValues, using the
        /// saved angles for 3D. A saved type other than colour, depth or 3D leaves that screen as
        /// it is.
        /// </summary>
        private void BackToOriginalScreenState()
        {
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                //screen1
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

                //screen2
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
