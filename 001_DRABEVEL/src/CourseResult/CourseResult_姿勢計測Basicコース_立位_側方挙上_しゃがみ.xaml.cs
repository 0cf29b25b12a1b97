/*
 * Builds the result window for a three-exercise posture course. It fills picture slots from each
 * exercise subfolder of a course folder, shows values from each exercise's score CSV, and can
 * print the page to XPS or open a comparison dialog. On load, a background thread drives the
 * shared workspace. For each exercise it loads the recording into player 1, switches the views,
 * requests snapshots through PrintDialog flags, then crops, shows and saves them as PNGs, and
 * later opens reuse those PNGs. The constructor first saves the screen types, 3D angles and folder
 * list, and the views, bone colours and tool panel values are put back at the end. A two-minute
 * timer and the wait dialog's cancel button both set a stop flag that every wait loop in the
 * thread polls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DRABEVEL.Lib;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Xps.Serialization;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Drawing.Printing;
using System.Printing;
using System.Windows.Documents.Serialization;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Management;
using System.Windows.Threading;
using System.Drawing;
using System.ComponentModel;
using System.Security.Cryptography;
using DRABEVEL.Measure;
using Color = System.Drawing.Color;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_姿勢計測Basicコース_立位_側方挙上_しゃがみ : Window
    {

        /// <summary>
        /// Root course folder passed to the constructor. Comment.txt, the exercise subfolders and
        /// out.xps are read or written inside it, and its folder name supplies both the measurement
        /// date text and the QR payload.
        /// </summary>
        private string folderCoursePath;
        /// <summary>
        /// Whole text of Comment.txt, or null when the file is missing or reading it threw;
        /// Window_Loaded keeps only the part after the last ']' and treats null as an empty comment
        /// through its catch.
        /// </summary>
        private string fileComment;

        /// <summary>
        /// Path of the first file in the exercise subfolder whose path contains "score.csv" but not
        /// ".Bak"; stays null when none matches, and then no values are filled for that exercise.
        /// </summary>
        private string scoreExercisePath_FrontSnap;
        private string scoreExercisePath_Banzai;

        /// <summary>
        /// Indices into folderCoursePath_Content: lateral snapshot 0, front snapshot 1, banzai 2.
        /// GetAllImages refuses to run with fewer than three subfolders, so all three indices are
        /// valid inside its worker.
        /// </summary>
        private byte exerciseNumber_FrontSnap = 1;
        private byte exerciseNumber_Banzai = 2;
        private byte exerciseNumber_LateralSnap = 0;

        /// <summary>
        /// Subfolder list of the course folder, set only in the constructor and only when
        /// Comment.txt exists and its read succeeds. While null, GetAllImages returns at once and
        /// both score readers end silently in their catch blocks.
        /// </summary>
        private string[] folderCoursePath_Content;
        /// <summary>
        /// View settings recorded by SaveOriginalValues before this window changes anything;
        /// BackToOriginalScreenState uses them to switch each view back. The fields ending in 2
        /// belong to view 2.
        /// </summary>
        private WorkSpace.ScreenType originalScreenType;
        private UInt16 originalAngleX;
        private UInt16 originalAngleY;
        private WorkSpace.ScreenType originalScreenType2;
        private UInt16 originalAngleX2;
        private UInt16 originalAngleY2;

        /// <summary>
        /// コース結果はバージョンを持ち、その情報を保持しておきます。
        /// </summary>
        private byte version = 1;

        /// <summary>
        /// Snapshots made on the worker thread. Each is frozen before being set as an Image source
        /// on this window's thread, because only frozen WPF objects may be used from a thread other
        /// than the one that made them.
        /// </summary>
        ImageSource ColorVideo_FirstImage;
        ImageSource ColorVideo_Front;
        ImageSource _3DImage_Front;
        ImageSource _3DImage_Lateral;

        ImageSource ColorVideo_Banzai;
        ImageSource _3DImageF_Banzai;
        ImageSource _3DImageL_Banzai;

        /// <summary>
        /// Stop flag set by the cancel handler and by the timeout tick. Every wait loop in the
        /// worker checks it and returns from the thread, so the worker's own closing steps are then
        /// skipped and the handler that set the flag does that cleanup.
        /// </summary>
        bool controlTime_ForceFinish = false;

        /// <summary>
        /// MainWindow bone colours as they were before GetAllImages swapped White for DarkGray;
        /// written back at the end of the worker, on cancel and on timeout.
        /// </summary>
        Color boneColor_Live_OriginalValue;
        Color boneColor_Play1_OriginalValue;
        Color boneColor_Play2_OriginalValue;

        /// <summary>
        /// Progress dialog created and owned in GetAllImages; closed by the worker when it
        /// finishes, or by the cancel or timeout handler.
        /// </summary>
        WaitDialog waitDialog;

        /// <summary>
        /// Records, for both workspace views, the current 3D angles and the screen type, choosing
        /// which player entry to read by the link mode. It runs from the constructor, before this
        /// window loads any recording or switches any view.
        /// </summary>
        public void SaveOriginalValues()
        {
            ushort[] tempValues = null;
            // When a 3D view is null its angle fields keep their previous values, which are zero
            // on the first call.
            if (WorkSpace.workSpace_view1_3D != null) //カラーをセレクトしたとき、なぜかNULLの時が時々ある
            {
                tempValues = (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).GetAnglesValues();
                originalAngleX = tempValues[0];
                originalAngleY = tempValues[1];
            }

            // For view 1 the Player1 entry is used unless link mode is on with numLinkModo 2; then
            // the Player2 entry is used. Either way the live type is taken when the matching
            // player control is null. Example: LinkModo true, numLinkModo 2, playerControl2 null
            // gives screen1_Live_Type.
            if(!((WorkSpace.LinkModo)&&(WorkSpace.numLinkModo==2)))
            {
                if (WorkSpace.workSpace_playerControl1 != null) originalScreenType = WorkSpace.screen1_Player1_Type;
                else originalScreenType = WorkSpace.screen1_Live_Type;
            }
            else
            {
                if (WorkSpace.workSpace_playerControl2 != null) originalScreenType = WorkSpace.screen1_Player2_Type;
                else originalScreenType = WorkSpace.screen1_Live_Type;
            }

            if (WorkSpace.workSpace_view2_3D != null) //カラーをセレクトしたとき、なぜかNULLの時が時々ある
            {
                tempValues = (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).GetAnglesValues();
                originalAngleX2 = tempValues[0];
                originalAngleY2 = tempValues[1];
            }
            // Mirror of the view 1 rule: view 2 normally reads the Player2 entry, but reads
            // Player1's when link mode is on with numLinkModo 1, and falls back to the live type
            // when that player control is null.
            if (!((WorkSpace.LinkModo) && (WorkSpace.numLinkModo == 1)))
            {
                if (WorkSpace.workSpace_playerControl2 != null)originalScreenType2 = WorkSpace.screen2_Player2_Type;
                else originalScreenType2 = WorkSpace.screen2_Live_Type;
            }
            else
            {
                if (WorkSpace.workSpace_playerControl1 != null) originalScreenType2 = WorkSpace.screen2_Player1_Type;
                else originalScreenType2 = WorkSpace.screen2_Live_Type;
            }

        }

        /// <summary>
        /// Timeout timer for the snapshot run. As a field initializer it is created in the
        /// constructor, so its Tick runs on this window's thread; GetAllImages sets it to two
        /// minutes and starts it.
        /// </summary>
        DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();


        /// <summary>
        /// Order matters here: the current view state is saved first, the data binding is set
        /// before InitializeComponent, and only then is the course folder read. The version
        /// argument is stored in the version field.
        /// </summary>
        public CourseResult_姿勢計測Basicコース_立位_側方挙上_しゃがみ(string folderCoursePath, byte version = 1)
        {
            this.version = version;

            SaveOriginalValues();

            MainWindow.ChargeDataBinding(this);

            InitializeComponent();
            // Hides the workspace tool panel while this window is open; Window_Closing sets it
            // back to false.
            WorkSpace.NotShow_ToolPanel = true;

            this.folderCoursePath = folderCoursePath;

            // Comment.txt is optional. Without it neither fileComment nor folderCoursePath_Content
            // is set, so the window opens with no pictures and no values.
            string filePath = Path.Combine(folderCoursePath, "Comment.txt");
            if (File.Exists(filePath))
            {
                try
                {
                    TextReader reader = new StreamReader(filePath);
                    fileComment = reader.ReadToEnd();
                    reader.Close();
                    // Directory.GetDirectories gives the subfolders in file system order; their
                    // positions in this array are what the exercise indices address.
                    folderCoursePath_Content = Directory.GetDirectories(folderCoursePath);
                }
                catch (Exception ex)
                {
                    // A failed read is only logged at Debug level; the window still opens with the
                    // fields left null.
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }

        /// <summary>
        /// Starts the snapshot run and returns without waiting for it. The UI thread disables the
        /// windows, sets the temporary colours and starts the timeout, and a new thread then walks
        /// the three exercises in the order lateral, front and banzai. Any PNG already present in a
        /// subfolder is shown instead of being captured again.
        /// </summary>
        private void GetAllImages()
        {

            // All three exercise subfolders must exist. With fewer, nothing is captured and no
            // PNGs are loaded, and the timer, dialog and colours are left untouched.
            if (folderCoursePath_Content == null || folderCoursePath_Content.Length < 3) return;
            waitDialog = new WaitDialog(true);
            waitDialog.sendCancelPressed += new WaitDialog.cancelPressed(WaitDialog_sendCancelPressed);

            waitDialog.Owner = this;

            // After two minutes the tick handler stops the run. The worker stops the timer itself
            // when it completes first.
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 2, 0);
            dispatcherTimer.Start();

            // Both this window and the main window are disabled until the worker, cancel or
            // timeout enables them again.
            this.IsEnabled = false;
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate()
            {
                MainWindow.myMainWindows.IsEnabled = false;
            }));

            boneColor_Live_OriginalValue = MainWindow.boneColor_Live;
            boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
            boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;

            // While capturing, White bones become DarkGray and the 3D background becomes
            // WhiteSmoke, so the bones are not drawn white on a near-white background; all four
            // values go back at the end.
            if (MainWindow.boneColor_Live == Color.White) MainWindow.boneColor_Live = Color.DarkGray;
            if (MainWindow.boneColor_Play1 == Color.White) MainWindow.boneColor_Play1 = Color.DarkGray;
            if (MainWindow.boneColor_Play2 == Color.White) MainWindow.boneColor_Play2 = Color.DarkGray;

            OpenTK_Body.Background = Color.WhiteSmoke;

            // Everything below runs on this new thread. Calls that touch WPF objects are
            // marshalled with Dispatcher.Invoke to the thread that owns them, and the waits poll
            // shared flags every 10 ms while pumping Windows Forms messages.
            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                // && binds tighter than ||, so this reads as: any of the three subfolders exists
                // and has no SKIP file. Only then does the thread wait for player 1 to report a
                // loaded video before touching it.
                if ((folderCoursePath_Content.Length > exerciseNumber_LateralSnap) && (!File.Exists(folderCoursePath_Content[exerciseNumber_LateralSnap] + @"\SKIP")) ||
                    (folderCoursePath_Content.Length > exerciseNumber_FrontSnap) && (!File.Exists(folderCoursePath_Content[exerciseNumber_FrontSnap] + @"\SKIP")) ||
                    (folderCoursePath_Content.Length > exerciseNumber_Banzai) && (!File.Exists(folderCoursePath_Content[exerciseNumber_Banzai] + @"\SKIP")))
                {
                    while (WorkSpace.workSpace_playerControl1 == null || !(WorkSpace.workSpace_playerControl1.IsVideoCharged))
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) return;
                    }
                }

                // Lateral exercise: skipped when its folder holds a SKIP file. A single picture,
                // resultImage_1.png, is made from the colour view with bones off.
                if (folderCoursePath_Content.Length > exerciseNumber_LateralSnap && !File.Exists(folderCoursePath_Content[exerciseNumber_LateralSnap] + @"\SKIP"))
                {
                    // The capture runs only when resultImage_1.png is missing; otherwise the saved
                    // file is loaded in the else branch.
                    if ((File.Exists(folderCoursePath_Content[exerciseNumber_LateralSnap] + @"\resultImage_1.png")) == false)
                    {
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            // Clearing IsVideoCharged before loading means the wait loop below
                            // only ends after the new recording has set it true again, not on the
                            // value left from an earlier load.
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                            CourseResultHelper.SelectedItem = exerciseNumber_LateralSnap;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_LateralSnap], CourseResultHelper.CourseResult_title);
                        }));

                        while (WorkSpace.workSpace_playerControl1 == null || !(WorkSpace.workSpace_playerControl1.IsVideoCharged))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }

                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_KeepValues();
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KeepValues();

                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(2);
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false);
                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_KagamiSelect(false);
                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_BoneSelect(false);

                        // The tool panel settings kept above are changed for the snapshot (depth
                        // mode 2, mirroring off, bones as set) and restored after the capture. The
                        // half-second pause comes before the capture request.
                        Thread.Sleep(500);
                        // Capture handshake: GetImage_Flag and GetVideoImage_Flag1 are raised, the
                        // latter on the workspace thread after it switches view 1 to colour, and
                        // the wait ends only when both are false again. The frame is then read
                        // from PrintDialog.VideoImage.
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate()
                            {
                                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                                Thread.Sleep(100);
                                PrintDialog.GetVideoImage_Flag1 = true;
                            }));
                        while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }


                        // Crops a quarter of the width from each side and keeps the full height.
                        // Example: width 640 gives cropVal 160, so the kept rectangle starts at x
                        // 160 and is 320 wide.
                        ColorVideo_FirstImage = PrintDialog.VideoImage.Clone();
                        int cropVal = (int)ColorVideo_FirstImage.Width / 4;// 4:3 --> 4:4なので片方を切り落とす
                        ColorVideo_FirstImage = new CroppedBitmap(ManageImage.ToBitmapSource(ColorVideo_FirstImage as DrawingImage), new Int32Rect(cropVal, 0, (int)ColorVideo_FirstImage.Width - cropVal * 2, (int)ColorVideo_FirstImage.Height));
                        // Frozen so that the UI thread can use an image built on this worker
                        // thread.
                        ColorVideo_FirstImage.Freeze();

                        if (ColorVideo_FirstImage != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                              delegate()
                              {
                                  img_lateral_1.Source = ColorVideo_FirstImage;
                                  System.Windows.Forms.Application.DoEvents();
                                  // Saved into the exercise subfolder, so the next opening of this
                                  // course takes the else branch and skips the capture.
                                  ManageImage.SaveDrawingToFile(ColorVideo_FirstImage, folderCoursePath_Content[exerciseNumber_LateralSnap] + @"\resultImage_1.png");
                              }));
                        }

                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_RestoreValues();
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_RestoreValues();
                    }
                    else
                    {
                        // Cached case: the saved PNG is read through System.Drawing and converted
                        // by BitMapTransform into a WPF bitmap for the picture slot.
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(10);

                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            img_lateral_1.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_LateralSnap] + @"\resultImage_1.png")).Clone();

                            while (img_front_2.ActualHeight != 0)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                System.Threading.Thread.Sleep(10);
                            }
                        }));
                    }
                }

                // Front exercise: three pictures, the colour frame with bones on and two 3D views.
                // The capture runs again if any one of resultImage_1.png, resultImage_2_V3.png or
                // resultImage_3_V2.png is missing.
                if (folderCoursePath_Content.Length > exerciseNumber_FrontSnap && !File.Exists(folderCoursePath_Content[exerciseNumber_FrontSnap] + @"\SKIP"))
                {
                    if ((File.Exists(folderCoursePath_Content[exerciseNumber_FrontSnap] + @"\resultImage_1.png")) == false ||
                       (File.Exists(folderCoursePath_Content[exerciseNumber_FrontSnap] + @"\resultImage_2_V3.png")) == false ||
                       (File.Exists(folderCoursePath_Content[exerciseNumber_FrontSnap] + @"\resultImage_3_V2.png")) == false)
                    {
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            // Cleared so the wait below only ends once the newly loaded recording
                            // reports itself charged.
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                            CourseResultHelper.SelectedItem = exerciseNumber_FrontSnap;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FrontSnap], CourseResultHelper.CourseResult_title);
                        }));

                        while (WorkSpace.workSpace_playerControl1 == null || !(WorkSpace.workSpace_playerControl1.IsVideoCharged))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }

                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_KeepValues();
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KeepValues();

                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(2);
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false);
                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_KagamiSelect(false);
                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_BoneSelect(true);

                        // Same settings and colour-frame handshake as the lateral picture, except
                        // that bones are turned on.
                        Thread.Sleep(500);
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate()
                            {
                                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                                Thread.Sleep(100);
                                PrintDialog.GetVideoImage_Flag1 = true;
                            }));
                        while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }


                        // Same quarter-width side crop as the lateral picture, followed by a
                        // Freeze for cross-thread use.
                        ColorVideo_Front = PrintDialog.VideoImage.Clone();
                        int cropVal = (int)ColorVideo_Front.Width / 4;// 4:3 --> 4:4なので片方を切り落とす
                        ColorVideo_Front = new CroppedBitmap(ManageImage.ToBitmapSource(ColorVideo_Front as DrawingImage), new Int32Rect(cropVal, 0, (int)ColorVideo_Front.Width - cropVal * 2, (int)ColorVideo_Front.Height));
                        ColorVideo_Front.Freeze();

                        if (ColorVideo_Front != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                              delegate()
                              {
                                  img_front_1.Source = ColorVideo_Front;
                                  System.Windows.Forms.Application.DoEvents();

                                  ManageImage.SaveDrawingToFile(ColorVideo_Front, folderCoursePath_Content[exerciseNumber_FrontSnap] + @"\resultImage_1.png");
                              }));
                        }


                        // View 2 is switched to 3D with arguments 270, 0; the 100 ms pause runs
                        // inside the Invoke, on the workspace thread.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate()
                            {
                                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                                Thread.Sleep(100);
                            }));
                        // Proceeds only when the 3D view reports an active tool panel and
                        // Get_NumPlayer() returns 1.
                        while (!((WorkSpace.workSpace_view2_3D as WorkSpace_3DView).IsToolPanelActive) || ((WorkSpace.workSpace_view2_3D as WorkSpace_3DView).Get_NumPlayer() != 1))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }

                        // One capture round with the GetRight3DImage_Flag2 flag: both flags raised
                        // here, then waited on until both are false again.
                        PrintDialog.GetRight3DImage_Flag2 = true;
                        PrintDialog.GetImage_Flag = true;
                        while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }



                        // View 2 is switched to 3D with arguments 0, 0, after which the front 3D
                        // capture is requested twice; the image read afterwards is whatever
                        // Front3DImage2 holds after the second round.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate()
                            {
                                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                                Thread.Sleep(100);
                            }));
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }

                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }
                        // The 3D crop removes a quarter of the width from each side and 28 pixels
                        // from the top and bottom. Example: 640 by 480 gives x 160, y 28, width
                        // 320, height 480 - 56 = 424.
                        _3DImage_Front = PrintDialog.Front3DImage2;
                        cropVal = (int)_3DImage_Front.Width / 4;// 4:3 --> 4:4なので片方を切り落とす
                        _3DImage_Front = new CroppedBitmap((BitmapImage)_3DImage_Front, new Int32Rect(cropVal, 28, (int)_3DImage_Front.Width - cropVal * 2, (int)_3DImage_Front.Height - 56));
                        _3DImage_Front.Freeze();

                        if (_3DImage_Front != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                              delegate()
                              {
                                  img_front_2.Source = _3DImage_Front;
                                  System.Windows.Forms.Application.DoEvents();
                                  // The file names written here must match the ones checked at the
                                  // start of this section, or the capture would run on every
                                  // opening.
                                  ManageImage.SaveDrawingToFile(_3DImage_Front, folderCoursePath_Content[exerciseNumber_FrontSnap] + @"\resultImage_2_V3.png");
                              }));
                        }


                        // View 2 is switched to 3D with arguments 90, 0, then captured in two
                        // rounds as above; the result goes to the third front picture.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate()
                            {
                                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                                Thread.Sleep(100);
                            }));
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }
                        // The tool panel settings are restored right after this crop, before the
                        // picture is shown and saved.
                        _3DImage_Lateral = PrintDialog.Front3DImage2;
                        cropVal = (int)_3DImage_Lateral.Width / 4;// 4:3 --> 4:4なので片方を切り落とす
                        _3DImage_Lateral = new CroppedBitmap((BitmapImage)_3DImage_Lateral, new Int32Rect(cropVal, 28, (int)_3DImage_Lateral.Width - cropVal * 2, (int)_3DImage_Lateral.Height - 56));
                        _3DImage_Lateral.Freeze();

                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_RestoreValues();
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_RestoreValues();

                        if (_3DImage_Lateral != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                              delegate()
                              {
                                  img_front_3.Source = _3DImage_Lateral;
                                  System.Windows.Forms.Application.DoEvents();
                                  // Saved as resultImage_3_V2.png, one of the three names the
                                  // front section checks.
                                  ManageImage.SaveDrawingToFile(_3DImage_Lateral, folderCoursePath_Content[exerciseNumber_FrontSnap] + @"\resultImage_3_V2.png");
                              }));
                        }
                    }
                    else
                    {
                        // Cached case: all three saved PNGs are loaded into the front picture
                        // slots.
                        System.Windows.Forms.Application.DoEvents();

                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            img_front_1.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_FrontSnap] + @"\resultImage_1.png")).Clone();
                            img_front_2.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_FrontSnap] + @"\resultImage_2_V3.png")).Clone();
                            img_front_3.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_FrontSnap] + @"\resultImage_3_V2.png")).Clone();

                            while (img_front_1.ActualHeight != 0 || img_front_2.ActualHeight != 0 || img_front_3.ActualHeight != 0)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                System.Threading.Thread.Sleep(10);
                            }
                        }));
                    }
                }

                // Banzai exercise: colour frame plus two 3D views of a chosen frame, saved as
                // resultImage_1.png, resultImage_2.png and resultImage_3.png; any one missing
                // makes the capture run again.
                if (folderCoursePath_Content.Length > exerciseNumber_Banzai && !File.Exists(folderCoursePath_Content[exerciseNumber_Banzai] + @"\SKIP"))
                {
                    if ((File.Exists(folderCoursePath_Content[exerciseNumber_Banzai] + @"\resultImage_1.png")) == false ||
                       (File.Exists(folderCoursePath_Content[exerciseNumber_Banzai] + @"\resultImage_2.png")) == false ||
                       (File.Exists(folderCoursePath_Content[exerciseNumber_Banzai] + @"\resultImage_3.png")) == false)
                    {

                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;

                            CourseResultHelper.SelectedItem = 4;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Banzai], CourseResultHelper.CourseResult_title);
                        }));

                        while (WorkSpace.workSpace_playerControl1 == null || !(WorkSpace.workSpace_playerControl1.IsVideoCharged))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }

                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            // The frame to show is BestFrame of 所作美RangeOfMotion_側方挙上 when it is
                            // set and within the recording, otherwise the last frame. Example:
                            // BestFrame 120 with Max_NumFrame 300 gives 120; BestFrame -1 or 350
                            // gives 300.
                            long goFrame = 0;
                            if (DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame != -1 && DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame <= WorkSpace.workSpace_playerControl1.Max_NumFrame)
                                goFrame = DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame;
                            else goFrame = WorkSpace.workSpace_playerControl1.Max_NumFrame; //稀に再生コントロールがフレーム０ではないときがある。

                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                                delegate()
                                {
                                    WorkSpace.workSpace_playerControl1.GoToFrame(goFrame);
                                }));
                            // Seeking runs on the player's thread; this loop waits until the
                            // player reports that exact frame.
                            while (WorkSpace.workSpace_playerControl1.NumFrame != goFrame)
                            {
                                System.Threading.Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                if (controlTime_ForceFinish) return;
                            }
                        }



                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_KeepValues();
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KeepValues();

                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(2);
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false);
                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_KagamiSelect(false);
                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_BoneSelect(true);

                        Thread.Sleep(500);
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate()
                            {
                                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                                Thread.Sleep(100);
                                PrintDialog.GetVideoImage_Flag1 = true;
                            }));
                        while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }

                        // The banzai colour frame gets the same quarter-width side crop and Freeze
                        // as the other colour pictures.
                        ColorVideo_Banzai = PrintDialog.VideoImage.Clone();
                        int cropVal = (int)ColorVideo_Banzai.Width / 4;// 4:3 --> 4:4なので片方を切り落とす
                        ColorVideo_Banzai = new CroppedBitmap(ManageImage.ToBitmapSource(ColorVideo_Banzai as DrawingImage), new Int32Rect(cropVal, 0, (int)ColorVideo_Banzai.Width - cropVal * 2, (int)ColorVideo_Banzai.Height));
                        ColorVideo_Banzai.Freeze();

                        if (ColorVideo_Banzai != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                              delegate()
                              {
                                  img_banzai_video.Source = ColorVideo_Banzai;
                                  System.Windows.Forms.Application.DoEvents();
                                  ManageImage.SaveDrawingToFile(ColorVideo_Banzai, folderCoursePath_Content[exerciseNumber_Banzai] + @"\resultImage_1.png");
                              }));
                        }
                        // In this section the capture flags are raised partly inside the Invoke
                        // after the view switch, so the request only starts once the workspace
                        // thread has switched the view.
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate()
                            {
                                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                                Thread.Sleep(100);
                                PrintDialog.GetRight3DImage_Flag2 = true;
                            }));
                        while (!((WorkSpace.workSpace_view2_3D as WorkSpace_3DView).IsToolPanelActive) || ((WorkSpace.workSpace_view2_3D as WorkSpace_3DView).Get_NumPlayer() != 1))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }
                        while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }
                        PrintDialog.GetImage_Flag = true;

                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate()
                            {
                                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                                Thread.Sleep(100);
                                PrintDialog.GetFront3DImage_Flag2 = true;
                            }));
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }

                        // The front 3D picture for banzai is taken after the second capture round
                        // at angle 0 and cropped like the front exercise's 3D pictures.
                        _3DImageF_Banzai = PrintDialog.Front3DImage2;
                        cropVal = (int)_3DImageF_Banzai.Width / 4;// 4:3 --> 4:4なので片方を切り落とす
                        _3DImageF_Banzai = new CroppedBitmap((BitmapImage)_3DImageF_Banzai, new Int32Rect(cropVal, 28, (int)_3DImageF_Banzai.Width - cropVal * 2, (int)_3DImageF_Banzai.Height - 56));
                        _3DImageF_Banzai.Freeze();

                        if (_3DImageF_Banzai != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                              delegate()
                              {
                                  img_banzai_1.Source = _3DImageF_Banzai;
                                  System.Windows.Forms.Application.DoEvents();
                                  ManageImage.SaveDrawingToFile(_3DImageF_Banzai, folderCoursePath_Content[exerciseNumber_Banzai] + @"\resultImage_2.png");
                              }));
                        }
                        PrintDialog.GetImage_Flag = true;

                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                             delegate()
                             {
                                 WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                                 Thread.Sleep(100);
                                 PrintDialog.GetFront3DImage_Flag2 = true;
                             }));
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }
                        // Side 3D picture for banzai, taken after two capture rounds at angle 90.
                        _3DImageL_Banzai = PrintDialog.Front3DImage2;


                        cropVal = (int)_3DImageL_Banzai.Width / 4;// 4:3 --> 4:4なので片方を切り落とす
                        _3DImageL_Banzai = new CroppedBitmap((BitmapImage)_3DImageL_Banzai, new Int32Rect(cropVal, 28, (int)_3DImageL_Banzai.Width - cropVal * 2, (int)_3DImageL_Banzai.Height - 56));
                        _3DImageL_Banzai.Freeze();

                        if (_3DImageL_Banzai != null)
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                              delegate()
                              {
                                  img_banzai_2.Source = _3DImageL_Banzai;
                                  System.Windows.Forms.Application.DoEvents();
                                  ManageImage.SaveDrawingToFile(_3DImageL_Banzai, folderCoursePath_Content[exerciseNumber_Banzai] + @"\resultImage_3.png");
                              }));
                        }

                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_RestoreValues();
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_RestoreValues();
                    }
                    else
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(10);

                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            img_banzai_video.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_Banzai] + @"\resultImage_1.png")).Clone();
                            img_banzai_1.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_Banzai] + @"\resultImage_2.png")).Clone();
                            img_banzai_2.Source = (new BitMapTransform()).ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_Banzai] + @"\resultImage_3.png")).Clone();

                            while (img_banzai_video.ActualHeight != 0 || img_banzai_2.ActualHeight != 0 || img_banzai_2.ActualHeight != 0)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                System.Threading.Thread.Sleep(10);
                            }
                        }));
                    }
                }

                //つづけ再生をLiveにする。
                if (File.Exists(folderCoursePath_Content[0] + @"\SKIP") == false)
                {
                    // Unless folder 0 is marked SKIP, player 1 is loaded with that folder again
                    // after all captures.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate()
                    {
                        CourseResultHelper.SelectedItem = 0;
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[0], CourseResultHelper.CourseResult_title);
                    }));
                }
                //余分な色情報を初期化する。
                MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
                MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

                // The 3D background returns to black once the bone colours above are restored; the
                // timer is then stopped so no timeout can fire after a completed run.
                OpenTK_Body.Background = Color.Black;

                dispatcherTimer.Stop();

                // Puts both views back; Window_Closing calls this again when the window closes.
                BackToOriginalScreenState();

                // The wait dialog belongs to the UI thread, so it is closed through its own
                // dispatcher.
                waitDialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                   delegate()
                   {
                       waitDialog.Close();
                   }));

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                   delegate()
                   {
                       this.IsEnabled = true;
                   }));

                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
                // Gives keyboard focus back to the main window and brings it to the front by
                // setting Topmost on and off; any exception here is swallowed.
                try
                {
                    MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                           delegate()
                           {
                               System.Windows.Input.Keyboard.Focus(MainWindow.myMainWindows);
                               MainWindow.myMainWindows.Activate();
                               MainWindow.myMainWindows.Topmost = true;
                               MainWindow.myMainWindows.Topmost = false;
                               MainWindow.myMainWindows.Focus();
                           }
                       ));
                }
                catch { }    //ほんとに一瞬アイドルダイアログが表示されたりする

                // Dispatcher.CurrentDispatcher creates a dispatcher for this worker thread;
                // shutdown is queued and Run processes it, so Run returns and the thread ends.
                Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                Dispatcher.Run();
            })).Start();

            // Shown modeless, so GetAllImages returns at once and Window_Loaded goes on to read
            // the scores while the worker runs.
            waitDialog.Show();
        }

        /// <summary>
        /// Cancel from the wait dialog: stops the worker through the shared flag, restores colours,
        /// rewinds player 1, closes the dialog, re-enables both windows and closes this window. The
        /// view types are put back later by Window_Closing.
        /// </summary>
        private void WaitDialog_sendCancelPressed()
        {
            // The worker returns at its next 10 ms poll, so it does not run its own restore and
            // enable steps.
            controlTime_ForceFinish = true;

            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

            OpenTK_Body.Background = Color.Black;

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.IsEnabled = true;
                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            // Player 1 is sent back to frame 0 on its own thread.
                            WorkSpace.workSpace_playerControl1.GoToFrame(0L);
                        }));

                    }
                    dispatcherTimer.Stop();

                    waitDialog.Close();

                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate()
                    {
                        this.IsEnabled = true;
                    }));

                    MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate()
                    {
                        // Tool panel values are restored here because the stopped worker may not
                        // have reached its own restore; failures are ignored.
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

            // Closes this window after a short delay, which in turn runs Window_Closing.
            btnClose_Click(null, null);

        }

        /// <summary>
        /// Timeout after two minutes: the same stop and cleanup as a cancel, then a modeless alert
        /// whose title and message come from the CourseResult_Error_Title and
        /// CourseResult_Error_Message resources.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            controlTime_ForceFinish = true;

            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

            OpenTK_Body.Background = Color.Black;

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.IsEnabled = true;
                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            WorkSpace.workSpace_playerControl1.GoToFrame(0L);
                        }));

                    }
                    dispatcherTimer.Stop();

                    waitDialog.Close();

                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate()
                    {
                        this.IsEnabled = true;
                    }));

                    MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate()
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

            btnClose_Click(null, null);

            //タイムアウトしました
            AlertDialog aDialog = new AlertDialog(System.Windows.Application.Current.TryFindResource("CourseResult_Error_Title").ToString(), System.Windows.Application.Current.TryFindResource("CourseResult_Error_Message").ToString(), AlertDialog.typeButton.OK);
            aDialog.Show();
        }

        /// <summary>
        /// Opens the comparison report dialog for this course folder with the title "比較帳票" and the
        /// filter "[姿勢計測Basicコーススクワット]"; it is 730 by 700, centred on the main window, and modal.
        /// </summary>
        private void btCompare_Click(object sender, RoutedEventArgs e)
        {
            DRABEVEL.ComparativeReport.OpenDialog.OpenDialog_OneFile openDialog = new DRABEVEL.ComparativeReport.OpenDialog.OpenDialog_OneFile(folderCoursePath, "比較帳票", new string[] { "[姿勢計測Basicコーススクワット]" });
            openDialog.Height = 700;
            openDialog.Width = 730;
            openDialog.Owner = MainWindow.myMainWindows;
            openDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            openDialog.ShowDialog();
        }

        /// <summary>
        /// Fills the header texts and QR code, starts the snapshot run and then reads both score
        /// files. The score values therefore appear before the pictures finish.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Blocks sub-screen refreshes while this window is open; Window_Closed clears it.
            SubScreen_Helper.BlockRefresh = true;


            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate()
            {
                txt_CourseName.Text = "姿勢計測Basicコース（立位・側方挙上・しゃがみ）";
                string comment = "";
                try
                {
                    // Keeps what follows the last ']' and drops line breaks. Example:
                    // "[tag]first\r\nsecond" becomes "firstsecond". With no ']', LastIndexOf gives
                    // -1 and nothing is removed; a null fileComment throws and ends as an empty
                    // comment.
                    comment = fileComment.Remove(0, fileComment.LastIndexOf(']') + 1);
                    comment = System.Text.RegularExpressions.Regex.Replace(comment, @"\r\n?|\n", ""); //改行をはずす
                    if (comment != "") txt_comment.Text = comment;
                }
                catch
                {
                    comment = "";
                }

                txt_patientCode.Text = "コードNo " + WorkSpace.myPatient.Code;
                String date = "";
                try
                {
                    // The first 14 characters of the course folder name; a shorter name makes
                    // Substring throw, and the fallback text is shown.
                    date = Path.GetFileName(folderCoursePath).Substring(0, 14);
                }
                catch
                {
                    date = "";
                }
                if (date != "")
                {
                    // Characters 0-3, 4-5 and 6-7 are joined with slashes, and characters 9-10 and
                    // 12-13 with a colon; characters 8 and 11 are skipped.
                    txt_date.Text = "計測日時　" + date.Substring(0, 4) + "/" + date.Substring(4, 2) + "/" + date.Substring(6, 2) + " " + date.Substring(9, 2) + ":" + date.Substring(12, 2);
                }
                else
                {
                    txt_date.Text = "計測日時　ー/ー/ー";
                }

                // QR content is built from the patient code and the course folder name.
                ImageSource QRImage = QR_Reader_Helper.GenerateQRCode(QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, Path.GetFileName(folderCoursePath)));
                img_QR.Source = QRImage;
            }));

            GetAllImages();

            GetResult_FrontSnap();
            GetResult_Banzai();


        }

        /// <summary>
        /// Reads the front exercise's score CSV and writes the six values it knows into their text
        /// blocks. The first row is skipped, and rows with other names are ignored. Any exception,
        /// including a null folder list, is swallowed.
        /// </summary>
        private void GetResult_FrontSnap()
        {
            try
            {
                // Needs at least two subfolders, since the front exercise is at index 1.
                if (folderCoursePath_Content.Length >= 2)
                {

                    string[] contentFile = Directory.GetFiles(folderCoursePath_Content[exerciseNumber_FrontSnap]);
                    foreach (string scorepath in contentFile)
                    {
                        // The first path containing "score.csv" without ".Bak" wins;
                        // Directory.GetFiles gives no guaranteed order, so with several matches
                        // the choice depends on the file system.
                        if (scorepath.Contains("score.csv") && !scorepath.Contains(".Bak"))
                        {
                            scoreExercisePath_FrontSnap = scorepath;
                            break;
                        }
                    }
                }

                if (scoreExercisePath_FrontSnap != null && File.Exists(scoreExercisePath_FrontSnap))
                {
                    CsvFileReader reader = new CsvFileReader(scoreExercisePath_FrontSnap);
                    CsvRow row = new CsvRow();
                    //フォルダ名
                    reader.ReadRow(row);

                    //結果
                    while (reader.ReadRow(row))
                    {
                        switch (row[0])
                        {
                            // The sign of the whole-number value picks the side. Negative goes to
                            // the left text as read, e.g. -12 gives "肩 -12 mm" on L and blank on
                            // R. Positive gets a minus prefix on the right, e.g. 12 gives "肩 -12
                            // mm" on R. Zero fills both, and a non-integer clears both.
                            case "肩の全額面での角度":
                                try
                                {
                                    int shoulderAngle = int.Parse(row[1]);
                                    if (shoulderAngle < 0)
                                    {
                                        txtFrontSnap_Shoulder_R.Text = "";
                                        txtFrontSnap_Shoulder_L.Text = "肩 " + row[1] + " mm";
                                    }
                                    else if (shoulderAngle > 0)
                                    {
                                        txtFrontSnap_Shoulder_R.Text = "肩 -" + row[1] + " mm";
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

                            // Same side rule as the shoulder row, applied to the hip texts.
                            case "腰の全額面での角度":
                                try
                                {
                                    int shoulderAngle = int.Parse(row[1]);
                                    if (shoulderAngle < 0)
                                    {
                                        txtFrontSnap_Hip_R.Text = "";
                                        txtFrontSnap_Hip_L.Text = "腰 " + row[1] + " mm";
                                    }
                                    else if (shoulderAngle > 0)
                                    {
                                        txtFrontSnap_Hip_R.Text = "腰 -" + row[1] + " mm";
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

                            // Same side rule again, applied to the knee texts.
                            case "膝の全額面での角度":
                                try
                                {
                                    int shoulderAngle = int.Parse(row[1]);
                                    if (shoulderAngle < 0)
                                    {
                                        txtFrontSnap_Knee_R.Text = "";
                                        txtFrontSnap_Knee_L.Text = "膝 " + row[1] + " mm";
                                    }
                                    else if (shoulderAngle > 0)
                                    {
                                        txtFrontSnap_Knee_R.Text = "膝 -" + row[1] + " mm";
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

                            // The three forward-offset rows are shown on one text block each, with
                            // the parsed integer reprinted; a value that fails to parse clears the
                            // text.
                            case "肩が足首と比較して前に出ている":
                                try
                                {
                                    int shoulderAngle = int.Parse(row[1]);
                                    txtFrontSnap_Shoulder_Z_Average_Compared_To_Ankle.Text = "肩 " + shoulderAngle.ToString() + " mm";
                                }
                                catch { txtFrontSnap_Shoulder_Z_Average_Compared_To_Ankle.Text = ""; }
                                break;

                            case "腰が足首と比較して前に出ている":
                                try
                                {
                                    int shoulderAngle = int.Parse(row[1]);
                                    txtFrontSnap_Hip_Z_Average_Compared_To_Ankle.Text = "腰 " + shoulderAngle.ToString() + " mm";
                                }
                                catch { txtFrontSnap_Hip_Z_Average_Compared_To_Ankle.Text = ""; }
                                break;

                            case "膝が足首と比較して前に出ている":
                                try
                                {
                                    int shoulderAngle = int.Parse(row[1]);
                                    txtFrontSnap_Knee_Z_Average_Compared_To_Ankle.Text = "膝 " + shoulderAngle.ToString() + " mm";
                                }
                                catch { txtFrontSnap_Knee_Z_Average_Compared_To_Ankle.Text = ""; }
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
        /// Reads the banzai score CSV the same way as the front reader and appends the four arm
        /// angles with a degree sign. Errors, including a null folder list, are swallowed.
        /// </summary>
        private void GetResult_Banzai()
        {
            try
            {
                if (folderCoursePath_Content.Length >= 3)
                {

                    string[] contentFile = Directory.GetFiles(folderCoursePath_Content[exerciseNumber_Banzai]);
                    foreach (string scorepath in contentFile)
                    {
                        if (scorepath.Contains("score.csv") && !scorepath.Contains(".Bak"))
                        {
                            scoreExercisePath_Banzai = scorepath;
                            break;
                        }
                    }
                }

                if (scoreExercisePath_Banzai != null && File.Exists(scoreExercisePath_Banzai))
                {
                    CsvFileReader reader = new CsvFileReader(scoreExercisePath_Banzai);
                    CsvRow row = new CsvRow();
                    //フォルダ名
                    reader.ReadRow(row);

                    //結果
                    while (reader.ReadRow(row))
                    {
                        switch (row[0])
                        {
                            case "右_鎖骨上腕角度":
                                // The value is appended with +=, so whatever text the block
                                // already holds stays in front of it.
                                txtBanzai_RightArmCoronalAngel.Text += row[1] + "°";
                                break;

                            case "左_鎖骨上腕角度":
                                txtBanzai_LeftArmCoronalAngel.Text += row[1] + "°";
                                break;

                            case "右_上腕矢状面角度":
                                txtBanzai_RightArmSagitalAngel.Text += row[1] + "°"; 
                                break;

                            case "左_上腕矢状面角度":
                                txtBanzai_LeftArmSagitalAngel.Text += row[1] + "°";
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
        /// Writes the vertical print grid as a visual into out.xps in the course folder and hands
        /// the open document to the print preview dialog. After that dialog closes, this window and
        /// the course result are closed and view 1 is switched to real time.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            Grid gridToPrint = gridToPrint_Vertical;

            // Any earlier out.xps is deleted so a fresh package is written.
            if (File.Exists(folderCoursePath + @"\out.xps"))
            {
                File.Delete(folderCoursePath + @"\out.xps");
            }

            using (XpsDocument doc = new XpsDocument(folderCoursePath + @"\out.xps", FileAccess.ReadWrite))
            {
                // キャストしてXpsDocumentWriterを取得
                XpsDocumentWriter xw = XpsDocument.CreateXpsDocumentWriter(doc);
                // A visuals collator writes the grid between BeginBatchWrite and EndBatchWrite.
                SerializerWriterCollator sw = xw.CreateVisualsCollator();

                // 印刷の開始
                sw.BeginBatchWrite();
                sw.Write(gridToPrint_Vertical);
                sw.EndBatchWrite();

                // The dialog gets the document while it is still open inside the using block; the
                // package is disposed only after ShowDialog returns.
                PrintDialog_ResultPage pd = new PrintDialog_ResultPage(doc);
                pd.ShowDialog();
            }
            btnClose_Click(null, null);
            CourseResultHelper.Close_CourseResult();
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }

        /// <summary>
        /// Closes the window from a new thread after 100 ms, so Close runs as a later dispatcher
        /// call and not inside the handler that asked for it.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            new Thread(new ThreadStart(delegate()
            {
                Thread.Sleep(100);
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                       delegate()
                       {
                           this.Close();
                       }));
            })).Start();
        }

        /// <summary>
        /// Shows the tool panel again and switches both views back to the types saved at
        /// construction.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            WorkSpace.NotShow_ToolPanel = false;
            BackToOriginalScreenState();
        }

        /// <summary>
        /// For each view it switches back to colour, depth or 3D with the saved angles, according
        /// to the saved type. Any other type leaves the view as it is. Both switches run on the
        /// workspace thread.
        /// </summary>
        private void BackToOriginalScreenState()
        {
            //最後にスクリーンを戻す
            //最初のスクリーン状態に戻す
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate()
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

                    }));
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
        delegate()
        {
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
        /// <summary>
        /// Allows sub-screen refreshes again.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            SubScreen_Helper.BlockRefresh = false;
        }
    }
}
