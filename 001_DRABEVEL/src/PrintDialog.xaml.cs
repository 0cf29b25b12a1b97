/*
 * Builds a print preview of up to four captured images plus patient and file details, and writes
 * the chosen layout to an XPS file. When the window loads, a worker thread pauses playback and the
 * sensor stream. It then drives both views through color, a set of 3D angles and depth, raising a
 * static request flag after each switch and polling until the flag is cleared, then freezing the
 * static image property it waited for. A 30-second timer aborts the capture through a shared flag.
 * The combo boxes then pick which frozen image fills each slot, and closing restores each view's
 * saved mode and angles.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;

namespace DRABEVEL
{
    /// <summary>
    /// Interaction logic for PrintDialog.xaml
    /// </summary>
    ///
    public partial class PrintDialog : Window
    {
        /// <summary>
        /// Screen that opened the dialog. InfoFileFill and the combo filling test 1 and 2
        /// explicitly, while the default selections after capture treat any value other than 1 like
        /// screen 2.
        /// </summary>
        private Int16 screenNumber;

        /// <summary>
        /// Mode and 3D angles of the first view as found when the dialog opened, read back by
        /// BackToOriginalScreenState. SaveOriginalValues always overwrites the mode; the angles
        /// stay 0 when the view has no 3D object.
        /// </summary>
        private WorkSpace.ScreenType originalScreenType = WorkSpace.ScreenType.COLOR;
        private ushort originalAngleX = 0;
        private ushort originalAngleY = 0;

        /// <summary>
        /// Same record for the second view, with the same defaults when there is no 3D object.
        /// </summary>
        private WorkSpace.ScreenType originalScreenType2 = WorkSpace.ScreenType.COLOR;
        private ushort originalAngleX2 = 0;
        private ushort originalAngleY2 = 0;

        /// <summary>
        /// Records the current angle pair and screen mode of both views. It has to run before
        /// anything switches the views, which is why the constructor calls it before the capture in
        /// GetAllImages starts.
        /// </summary>
        public void SaveOriginalValues()
        {
            ushort[] angles = null;

            // Modo 3D
            if (WorkSpace.workSpace_view1_3D != null)
            {
                // The angle array is read as a pair: index 0 becomes X and index 1 becomes Y, the
                // same order sendChangeTo3D receives them in on restore.
                angles = WorkSpace.workSpace_view1_3D.GetAnglesValues();
                originalAngleX = angles[0];
                originalAngleY = angles[1];
            }

            // Unlinked, or linked with numLinkModo other than 2, the first view's mode comes from
            // the player-1 slot. Linked with numLinkModo 2, it comes from screen 1's player-2
            // slot. Either way, a missing player control falls back to the live mode. Example:
            // linked, numLinkModo 2 and no second player give screen1_Live_Type.
            if (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2)
            {
                // Origen : Live1 o Play1
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    originalScreenType = WorkSpace.screen1_Player1_Type;
                }
                else
                {
                    originalScreenType = WorkSpace.screen1_Live_Type;
                }
            }
            else
            {
                // Origen : Live2 o Play2
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    originalScreenType = WorkSpace.screen1_Player2_Type;
                }
                else
                {
                    originalScreenType = WorkSpace.screen1_Live_Type;
                }
            }

            // Modo 3D
            if (WorkSpace.workSpace_view2_3D != null)
            {
                angles = WorkSpace.workSpace_view2_3D.GetAnglesValues();
                originalAngleX2 = angles[0];
                originalAngleY2 = angles[1];
            }

            // Mirror of the first view. The swap to player-1 data happens only when linked with
            // numLinkModo 1; otherwise player 2 or live is used.
            if (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1)
            {
                // Origen : Live2 o Play2
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    originalScreenType2 = WorkSpace.screen2_Player2_Type;
                }
                else
                {
                    originalScreenType2 = WorkSpace.screen2_Live_Type;
                }
            }
            else
            {
                // Origen : Live1 o Play1
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    originalScreenType2 = WorkSpace.screen2_Player1_Type;
                }
                else
                {
                    originalScreenType2 = WorkSpace.screen2_Live_Type;
                }
            }
        }

        /// <summary>
        /// Static hand-off slots between the capture thread and whatever produces the images. Each
        /// Flag1/Flag2 pair requests the left or right screen image, and the matching ImageSource
        /// (unsuffixed for left, 2 for right) is frozen once that request clears. Being static,
        /// they are shared by every PrintDialog instance.
        /// </summary>
        public static bool GetVideoImage_Flag1 { get; set; }
        public static bool GetVideoImage_Flag2 { get; set; }
        public static ImageSource VideoImage { get; set; }
        public static ImageSource VideoImage2 { get; set; }
        public static bool GetCurrent3DImage_Flag1 { get; set; }
        public static bool GetCurrent3DImage_Flag2 { get; set; }
        public static ImageSource Current3DImage { get; set; }
        public static ImageSource Current3DImage2 { get; set; }
        public static bool GetFront3DImage_Flag1 { get; set; }
        public static bool GetFront3DImage_Flag2 { get; set; }
        public static ImageSource Front3DImage { get; set; }
        public static ImageSource Front3DImage2 { get; set; }
        public static bool GetRight3DImage_Flag1 { get; set; }
        public static bool GetRight3DImage_Flag2 { get; set; }
        public static ImageSource Right3DImage { get; set; }
        public static ImageSource Right3DImage2 { get; set; }
        public static bool GetBack3DImage_Flag1 { get; set; }
        public static bool GetBack3DImage_Flag2 { get; set; }
        public static ImageSource Back3DImage { get; set; }
        public static ImageSource Back3DImage2 { get; set; }
        public static bool GetLeft3DImage_Flag1 { get; set; }
        public static bool GetLeft3DImage_Flag2 { get; set; }
        public static ImageSource Left3DImage { get; set; }
        public static ImageSource Left3DImage2 { get; set; }
        public static bool GetTop3DImage_Flag1 { get; set; }
        public static bool GetTop3DImage_Flag2 { get; set; }
        public static ImageSource Top3DImage { get; set; }
        public static ImageSource Top3DImage2 { get; set; }
        public static bool GetBottom3DImage_Flag1 { get; set; }
        public static bool GetBottom3DImage_Flag2 { get; set; }
        public static ImageSource Bottom3DImage { get; set; }
        public static ImageSource Bottom3DImage2 { get; set; }
        public static bool GetDepthColorImage_Flag1 { get; set; }
        public static bool GetDepthColorImage_Flag2 { get; set; }
        public static ImageSource DepthColorImage { get; set; }
        public static ImageSource DepthColorImage2 { get; set; }
        /// <summary>
        /// Second condition of every capture wait loop. It is set true with each request and must
        /// also read false before the loop ends.
        /// </summary>
        public static bool GetImage_Flag { get; set; }
        /// <summary>
        /// Set only by the timer tick. Every wait loop in the capture worker checks it and returns,
        /// which skips all remaining captures and goes straight to the finally block.
        /// </summary>
        private bool controlTime_ForceFinish = false;

        /// <summary>
        /// Timeout timer for the whole capture sequence. GetAllImages configures and starts it; it
        /// is stopped when capture completes or from its own tick.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Bone colors as they were before capture. Both the normal end of capture and the timeout
        /// tick write them back after white has been swapped for dark gray.
        /// </summary>
        System.Drawing.Color boneColor_Live_OriginalValue;
        System.Drawing.Color boneColor_Play1_OriginalValue;
        System.Drawing.Color boneColor_Play2_OriginalValue;

        /// <summary>
        /// Modal wait window shown during capture; the worker closes it on completion and the tick
        /// closes it on timeout.
        /// </summary>
        WaitDialog waitDialog;

        /// <summary>
        /// Sets up the dialog while it stays disabled; the capture itself waits for Window_Loaded.
        /// Order matters here. The original view state is saved first, InitializeComponent loads
        /// the named controls before any of them is touched, and the combo boxes are filled before
        /// the capture worker later sets their SelectedIndex values.
        /// </summary>
        public PrintDialog( Int16 screenNumber )
        {
            LogOut.WriteLine(@"印刷-画面表示　－　PrintDialog.PrintDialog()", LogOut.LogLevel.Normal);

            // ダイアログ表示によるスクリーンの表示を抑制
            SubScreen_Helper.BlockRefresh = true;

            //*******************************************************

            this.screenNumber = screenNumber;

            // Must run before GetAllImages switches the views; otherwise the state restored on
            // close would be the capture's last mode, depth, rather than the user's.
            SaveOriginalValues();

            MainWindow.ChargeDataBinding(this);

            InitializeComponent();

            // The patient-info option label reuses the header text, with the full-width colon
            // replaced by a space.
            tb_Option_InfoPatient.Text = Application.Current.TryFindResource("PrintDialog_PatientInfo").ToString().Replace('：', ' ');

            // Stays disabled until capture finishes or times out; both paths set IsEnabled back to
            // true.
            this.IsEnabled = false;

            // Both print grids start hidden. The orientation radio handlers make one of them
            // visible, and the capture worker checks rb_vertical when it finishes.
            this.gridToPrint_Horizontal.Visibility = System.Windows.Visibility.Hidden;
            this.gridToPrint_Vertical.Visibility = System.Windows.Visibility.Hidden;

            InfoPatientFill();
            InfoFileFill();

            // Each image slot gets three selectors with a fixed item order: side (0 left, 1
            // right), source (0 color, 1 depth, 2 3D) and perspective (0 current, 1 front, 2 back,
            // 3 right, 4 left, 5 top, 6 bottom). The SelectionChanged handlers and the default
            // selections depend on these indexes.
            ComboBox_Side_Fill(cbx_Image1_Side);
            ComboBox_Side_Fill(cbx_Image2_Side);
            ComboBox_Side_Fill(cbx_Image3_Side);
            ComboBox_Side_Fill(cbx_Image4_Side);

            ComboBox_Source_Fill(cbx_Image1_Source);
            ComboBox_Source_Fill(cbx_Image2_Source);
            ComboBox_Source_Fill(cbx_Image3_Source);
            ComboBox_Source_Fill(cbx_Image4_Source);
            
            ComboBox_3dPerspective_Fill(cbx_Image1_3DPerspective);
            ComboBox_3dPerspective_Fill(cbx_Image2_3DPerspective);
            ComboBox_3dPerspective_Fill(cbx_Image3_3DPerspective);
            ComboBox_3dPerspective_Fill(cbx_Image4_3DPerspective);

            // ダイアログ表示によるハンバーガーボタンの表示を抑制
            WorkSpace.NotShow_ToolPanel = true;
        }

        /// <summary>
        /// Capture starts only once the window is loaded. GetAllImages ends by showing the wait
        /// dialog with ShowDialog, so this handler returns only after that dialog has been closed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.sp_FileInfo_Horizontal.ActualHeight < 728)
            {
                this.vb_Images_Horizontal.Height = 728 - this.sp_fileInfo_Vertical.ActualHeight;
            }
            else
            {
                this.vb_Images_Horizontal.Height = 0;
            }

            GetAllImages();
        }

        /// <summary>
        /// Freezes the live state of the workspace, then runs the capture sequence on a worker
        /// thread while the wait dialog is shown. The worker touches the UI only through
        /// Dispatcher.Invoke and hands images over through the static flag and image properties.
        /// </summary>
        private void GetAllImages()
        {
            // The 30-second timer starts before anything is paused, so it also covers a capture
            // whose flags never get cleared. The budget is shared by all 34 wait loops of the
            // sequence, not given to each one.
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 30);
            dispatcherTimer.Start();

            // プレイヤーの一時停止
            if (WorkSpace.workSpace_playerControl1 != null && !WorkSpace.workSpace_playerControl1.pause)
            {
                WorkSpace.workSpace_playerControl1.Button_Click(null, null);
            }
            if (WorkSpace.workSpace_playerControl2 != null && !WorkSpace.workSpace_playerControl2.pause)
            {
                WorkSpace.workSpace_playerControl2.Button_Click(null, null);
            }

            // Kinectの繰り返し取得の停止
            KinectDrive.PauseKinectStream(true);

            // The original bone colors are saved before the swap below. They are written back at
            // the end of the capture worker and in the timeout tick.
            boneColor_Live_OriginalValue = MainWindow.boneColor_Live;
            boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
            boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;

            // White bones become DarkGray for the capture, and other colors are kept. With the
            // WhiteSmoke background set next, this keeps the skeleton distinguishable from the
            // light background in the captured images.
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

            // Set back to Black when capture ends or times out.
            OpenTK_Body.Background = System.Drawing.Color.WhiteSmoke;

            // Created here but shown only at the end of this method, after the worker has started;
            // the worker and the timer close it.
            waitDialog = new WaitDialog(false);

            // Capture worker. Each step switches both views on the workspace dispatcher, waits 100
            // ms, requests the left image and polls until it is handed over, then does the same
            // for the right one. Any return from a wait loop on timeout skips the rest and runs
            // only the finally block.
            Thread threadCapture = new Thread(new ThreadStart(() =>
            {
                try
                {
                    // Short pause before the first view switch.
                    Thread.Sleep(100);

                    //***************************************************************************
                    // 強制的に座標値検出の実行中
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        // Both views switch to color before the color captures. Invoke blocks this
                        // worker until the switch has run on the workspace's thread, so the
                        // requests below never see a stale mode.
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();

                    }));

                    // Pumps this thread's pending messages and waits 100 ms before the first
                    // request. The same pause follows every view switch.
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                    //***************************************************************************

                    // Color - 左画面
                    GetVideoImage_Flag1 = true;
                    // Request protocol: raise the side flag and GetImage_Flag, then poll every 10
                    // ms until both read false. The only other exit is the timeout flag, so if
                    // nothing clears the flags the capture ends only when the timer fires.
                    GetImage_Flag = true;
                    while (GetVideoImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    // The image is frozen as soon as the flags clear, so it must already be stored
                    // by then. Freezing makes it read-only, which lets the UI thread use it later
                    // in the selection handlers.
                    VideoImage.Freeze();

                    // Color - 右画面
                    GetVideoImage_Flag2 = true;
                    // Same protocol for the right screen's color image.
                    GetImage_Flag = true;
                    while (GetVideoImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    // Right color image frozen; both color captures are done before the first 3D
                    // switch.
                    VideoImage2.Freeze();

                    //***************************************************************************
                    // 強制的に座標値検出の実行中
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        // Switch to 3D at angles (0, 0) with false as the third argument. The
                        // capture taken in this state is stored as the current 3D view, while the
                        // same angles with true, one step later, give the front view.
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(0, 0, false);
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, false);

                    }));

                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                    //***************************************************************************

                    // Current3D - 左画面
                    GetCurrent3DImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetCurrent3DImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    // For 3D and depth captures, each side is requested twice in a row. The image
                    // is frozen only after the second round, so the stored image is the one
                    // present once both rounds have cleared.
                    GetCurrent3DImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetCurrent3DImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    // Left current-3D image frozen; the right one follows with the same two
                    // rounds.
                    Current3DImage.Freeze();

                    // Current3D - 右画面
                    GetCurrent3DImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetCurrent3DImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    GetCurrent3DImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetCurrent3DImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    // Right current-3D image frozen before the angle switch for the front view.
                    Current3DImage2.Freeze();

                    //***************************************************************************
                    // 強制的に座標値検出の実行中
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        // Front view: angles (0, 0) with true as the third argument.
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(0, 0, true);
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);

                    }));

                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                    //***************************************************************************

                    // Front3D - 左画面
                    GetFront3DImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetFront3DImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    GetFront3DImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetFront3DImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    // Left front image frozen after its two rounds.
                    Front3DImage.Freeze();

                    // Front3D - 右画面
                    GetFront3DImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetFront3DImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    GetFront3DImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetFront3DImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    Front3DImage2.Freeze();

                    //***************************************************************************
                    // 強制的に座標値検出の実行中
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        // Right view: first angle 270, second 0.
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(270, 0, true);
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);

                    }));

                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                    //***************************************************************************

                    // Right3D - 左画面
                    GetRight3DImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetRight3DImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    GetRight3DImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetRight3DImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    // Left right-view image frozen; the pair of right-screen rounds follows.
                    Right3DImage.Freeze();

                    // Right3D - 右画面
                    GetRight3DImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetRight3DImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    GetRight3DImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetRight3DImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    Right3DImage2.Freeze();

                    //***************************************************************************
                    // 強制的に座標値検出の実行中
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        // Back view: first angle 180, second 0.
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(180, 0, true);
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(180, 0, true);

                    }));

                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                    //***************************************************************************

                    // Back3D - 左画面
                    GetBack3DImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetBack3DImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    GetBack3DImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetBack3DImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    Back3DImage.Freeze();

                    // Back3D - 右画面
                    GetBack3DImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetBack3DImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    GetBack3DImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetBack3DImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    Back3DImage2.Freeze();

                    //***************************************************************************
                    // 強制的に座標値検出の実行中
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        // Left view: first angle 90, second 0.
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(90, 0, true);
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);

                    }));

                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                    //***************************************************************************

                    // Left3D - 左画面
                    GetLeft3DImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetLeft3DImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    GetLeft3DImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetLeft3DImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    Left3DImage.Freeze();

                    // Left3D - 右画面
                    GetLeft3DImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetLeft3DImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    GetLeft3DImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetLeft3DImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    Left3DImage2.Freeze();

                    //***************************************************************************
                    // 強制的に座標値検出の実行中
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        // Top view: first angle 0, second 270.
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(0, 270, true);
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 270, true);

                    }));

                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                    //***************************************************************************

                    // Top3D - 左画面
                    GetTop3DImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetTop3DImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    GetTop3DImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetTop3DImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    Top3DImage.Freeze();

                    // Top3D - 右画面
                    GetTop3DImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetTop3DImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    GetTop3DImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetTop3DImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    Top3DImage2.Freeze();

                    //***************************************************************************
                    // 強制的に座標値検出の実行中
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        // Bottom view: first angle 0, second 90.
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(0, 90, true);
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 90, true);
                    }));

                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                    //***************************************************************************

                    // Bottom3D - 左画面
                    GetBottom3DImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetBottom3DImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    GetBottom3DImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetBottom3DImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    Bottom3DImage.Freeze();

                    // Bottom3D - 右画面
                    GetBottom3DImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetBottom3DImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    GetBottom3DImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetBottom3DImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    Bottom3DImage2.Freeze();

                    //***************************************************************************
                    // 強制的に座標値検出の実行中
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        // Both views switch to depth for the last pair of captures; they are left
                        // in depth until BackToOriginalScreenState runs on close.
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();

                    }));

                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                    //***************************************************************************

                    // DepthColor - 左画面
                    GetDepthColorImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetDepthColorImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }

                    }
                    GetDepthColorImage_Flag1 = true;
                    GetImage_Flag = true;
                    while (GetDepthColorImage_Flag1 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    DepthColorImage.Freeze();

                    // DepthColor - 右画面
                    GetDepthColorImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetDepthColorImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    GetDepthColorImage_Flag2 = true;
                    GetImage_Flag = true;
                    while (GetDepthColorImage_Flag2 || GetImage_Flag)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(10);

                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                    DepthColorImage2.Freeze();

                    //***************************************************************************

                    MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
                    MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                    MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

                    // Background back to Black after all captures. A timed-out run returns from a
                    // wait loop before reaching this point, which is why the timer tick repeats
                    // the bone color and background restore.
                    OpenTK_Body.Background = System.Drawing.Color.Black;

                    // 読み込みが完了したら、画面に戻す
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        // Default selections, chosen by screen and link mode. Linked from screen
                        // 1: slot 1 is left color, and slots 2 to 4 are right 3D front, right and
                        // top. Linked from any other screen: the same with the sides swapped.
                        // Unlinked, every screen gets slot 1 left color, slot 2 right color, slot
                        // 3 left current 3D and slot 4 right current 3D.
                        if (screenNumber == 1)
                        {
                            if (WorkSpace.LinkModo)
                            {
                                this.cbx_Image1_Side.SelectedIndex = 0;
                                this.cbx_Image1_Source.SelectedIndex = 0;
                                this.cbx_Image1_3DPerspective.SelectedIndex = 0;
                                this.cbx_Image2_Side.SelectedIndex = 1;
                                this.cbx_Image2_Source.SelectedIndex = 2;
                                this.cbx_Image2_3DPerspective.SelectedIndex = 1;
                                this.cbx_Image3_Side.SelectedIndex = 1;
                                this.cbx_Image3_Source.SelectedIndex = 2;
                                this.cbx_Image3_3DPerspective.SelectedIndex = 3;
                                this.cbx_Image4_Side.SelectedIndex = 1;
                                this.cbx_Image4_Source.SelectedIndex = 2;
                                this.cbx_Image4_3DPerspective.SelectedIndex = 5;
                            }
                            else
                            {
                                this.cbx_Image1_Side.SelectedIndex = 0;
                                this.cbx_Image1_Source.SelectedIndex = 0;
                                this.cbx_Image1_3DPerspective.SelectedIndex = 0;
                                this.cbx_Image2_Side.SelectedIndex = 1;
                                this.cbx_Image2_Source.SelectedIndex = 0;
                                this.cbx_Image2_3DPerspective.SelectedIndex = 0;
                                this.cbx_Image3_Side.SelectedIndex = 0;
                                this.cbx_Image3_Source.SelectedIndex = 2;
                                this.cbx_Image3_3DPerspective.SelectedIndex = 0;
                                this.cbx_Image4_Side.SelectedIndex = 1;
                                this.cbx_Image4_Source.SelectedIndex = 2;
                                this.cbx_Image4_3DPerspective.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            if (WorkSpace.LinkModo)
                            {
                                this.cbx_Image1_Side.SelectedIndex = 1;
                                this.cbx_Image1_Source.SelectedIndex = 0;
                                this.cbx_Image1_3DPerspective.SelectedIndex = 0;
                                this.cbx_Image2_Side.SelectedIndex = 0;
                                this.cbx_Image2_Source.SelectedIndex = 2;
                                this.cbx_Image2_3DPerspective.SelectedIndex = 1;
                                this.cbx_Image3_Side.SelectedIndex = 0;
                                this.cbx_Image3_Source.SelectedIndex = 2;
                                this.cbx_Image3_3DPerspective.SelectedIndex = 3;
                                this.cbx_Image4_Side.SelectedIndex = 0;
                                this.cbx_Image4_Source.SelectedIndex = 2;
                                this.cbx_Image4_3DPerspective.SelectedIndex = 5;
                            }
                            else
                            {
                                this.cbx_Image1_Side.SelectedIndex = 0;
                                this.cbx_Image1_Source.SelectedIndex = 0;
                                this.cbx_Image1_3DPerspective.SelectedIndex = 0;
                                this.cbx_Image2_Side.SelectedIndex = 1;
                                this.cbx_Image2_Source.SelectedIndex = 0;
                                this.cbx_Image2_3DPerspective.SelectedIndex = 0;
                                this.cbx_Image3_Side.SelectedIndex = 0;
                                this.cbx_Image3_Source.SelectedIndex = 2;
                                this.cbx_Image3_3DPerspective.SelectedIndex = 0;
                                this.cbx_Image4_Side.SelectedIndex = 1;
                                this.cbx_Image4_Source.SelectedIndex = 2;
                                this.cbx_Image4_3DPerspective.SelectedIndex = 0;
                            }
                        }

                        // By default, four images and the vertical layout are checked, together
                        // with patient info, its comment and the file comment.
                        this.rb_fourImage.IsChecked = true;
                        this.rb_vertical.IsChecked = true;

                        cb_PatientInfo.IsChecked = true;
                        cb_PatientInfo_Comment.IsChecked = true;
                        cb_FileInfo_Comment.IsChecked = true;

                        // Success path: re-enable the dialog, stop the timeout timer so its tick
                        // does not fire, and close the wait dialog, which lets Window_Loaded
                        // return.
                        this.IsEnabled = true;
                        dispatcherTimer.Stop();
                        waitDialog.Close();
                    }));
                }
                finally
                {
                    // Runs both on success and after a timeout return, so the sensor stream is
                    // resumed either way. On timeout, PauseKinectStream(false) is therefore called
                    // both by the tick and here.
                    KinectDrive.PauseKinectStream(false);

                    // Dispatcher.CurrentDispatcher creates a dispatcher for this worker thread.
                    // Queuing its shutdown and then running it makes Run process that shutdown and
                    // return, so the thread can end.
                    Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                    Dispatcher.Run();
                }
            }));
            // The worker starts before the wait dialog is shown, because ShowDialog blocks this
            // thread until the dialog is closed.
            threadCapture.Start();

            waitDialog.ShowDialog();
        }

        /// <summary>
        /// Timeout path after 30 seconds. It tells the worker to stop, restores what the worker
        /// would have restored, re-enables the dialog, closes the print dialog through
        /// btnClose_Click and shows an error alert. As a DispatcherTimer tick it runs on the UI
        /// thread, so the Invoke below executes inline.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            LogOut.WriteLine(@"印刷-オーバータイム　－　PrintDialog.dispatcherTimer_Tick()", LogOut.LogLevel.Normal);

            // Seen by the worker at its next 10 ms poll; the worker then returns without freezing
            // the pending image.
            controlTime_ForceFinish = true;

            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

            OpenTK_Body.Background = System.Drawing.Color.Black;

            // Kinectの繰り返し取得の再開
            KinectDrive.PauseKinectStream(false);

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            () =>
            {
                this.IsEnabled = true;
                dispatcherTimer.Stop();
                waitDialog.Close();
            }));

            // Closes through the same path as the close button, so the tool panel flag and view
            // modes are restored at once. The window itself closes about 100 ms later, while the
            // alert is already shown.
            btnClose_Click(null, null);
            (new AlertDialog("ERROR", "There was a problem for generate the images", AlertDialog.typeButton.OK, false)).Show();
        }

        /// <summary>
        /// Fills the file name and comment blocks for both layouts. Unlinked, both file panels are
        /// shown: the first for view 1 and the second for view 2. Linked, the first panel is
        /// collapsed and the second shows only the file of the screen being printed.
        /// </summary>
        private void InfoFileFill()
        {
            string txtAux;

            if (WorkSpace.LinkModo)
            {
                this.panel_FileName1.Visibility = Visibility.Collapsed;
                this.panel_FileName1_h.Visibility = Visibility.Collapsed;

                // LinkModo is already true here, so this reduces to: screen 1 with numLinkModo not
                // 2, or screen 2 with numLinkModo 1. Both cases show file 1, and every other case
                // shows file 2. Example: screen 2 with numLinkModo 1 shows file 1.
                if ((screenNumber == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2)) || (screenNumber == 2 && WorkSpace.LinkModo && WorkSpace.numLinkModo == 1))
                {
                    txtAux = "";
                    // A frame number is appended only for a file whose view is in PLAY state; a
                    // name of LIVE never gets one. Example: file name F at frame 120 gives F, two
                    // spaces, the Frame resource text, a colon and 120.
                    if (WorkSpace.playFileName1 != "LIVE" && WorkSpace.state_view1 == WorkSpace.State.PLAY)
                    {
                        txtAux = "  " + Application.Current.TryFindResource("Frame").ToString() + ": " + WorkSpace.workSpace_playerControl1.NumFrame;
                    }

                    this.tb_FileName2_Horizontal.Text = WorkSpace.playFileName1 + txtAux;
                    this.tb_FileName2_Vertical.Text = WorkSpace.playFileName1 + txtAux;
                    this.tb_FileComment2_Horizontal.Text = Application.Current.TryFindResource("PrintDialog_Comment").ToString() + " " + WorkSpace.playFileComment1;
                    this.tb_FileComment2_Vertical.Text = Application.Current.TryFindResource("PrintDialog_Comment").ToString() + " " + WorkSpace.playFileComment1;
                }
                else
                {
                    // Reached for linked screen 1 with numLinkModo 2, for linked screen 2 with
                    // numLinkModo other than 1, and for any other screen number.
                    txtAux = "";
                    if (WorkSpace.playFileName2 != "LIVE" && WorkSpace.state_view2 == WorkSpace.State.PLAY)
                    {
                        txtAux = "  " + Application.Current.TryFindResource("Frame").ToString() + ": " + WorkSpace.workSpace_playerControl2.NumFrame;
                    }

                    this.tb_FileName2_Horizontal.Text = WorkSpace.playFileName2 + txtAux;
                    this.tb_FileName2_Vertical.Text = WorkSpace.playFileName2 + txtAux;
                    this.tb_FileComment2_Horizontal.Text = Application.Current.TryFindResource("PrintDialog_Comment").ToString() + " " + WorkSpace.playFileComment2;
                    this.tb_FileComment2_Vertical.Text = Application.Current.TryFindResource("PrintDialog_Comment").ToString() + " " + WorkSpace.playFileComment2;
                }
            }
            else
            {
                // Unlinked: both panels are visible, and each carries its own frame suffix rule.
                this.panel_FileName1.Visibility = Visibility.Visible;
                this.panel_FileName1_h.Visibility = Visibility.Visible;

                txtAux = "";
                if (WorkSpace.playFileName1 != "LIVE" && WorkSpace.state_view1 == WorkSpace.State.PLAY)
                {
                    txtAux = "  " + Application.Current.TryFindResource("Frame").ToString() + ": " + WorkSpace.workSpace_playerControl1.NumFrame;
                }

                this.tb_FileName_Horizontal.Text = WorkSpace.playFileName1 + txtAux;
                this.tb_FileName_Vertical.Text = WorkSpace.playFileName1 + txtAux;
                this.tb_FileComment_Horizontal.Text = Application.Current.TryFindResource("PrintDialog_Comment").ToString() + " " + WorkSpace.playFileComment1;
                this.tb_FileComment_Vertical.Text = Application.Current.TryFindResource("PrintDialog_Comment").ToString() + " " + WorkSpace.playFileComment1;

                txtAux = "";
                if (WorkSpace.playFileName2 != "LIVE" && WorkSpace.state_view2 == WorkSpace.State.PLAY)
                {
                    txtAux = "  " + Application.Current.TryFindResource("Frame").ToString() + ": " + WorkSpace.workSpace_playerControl2.NumFrame;
                }

                this.tb_FileName2_Horizontal.Text = WorkSpace.playFileName2 + txtAux;
                this.tb_FileName2_Vertical.Text = WorkSpace.playFileName2 + txtAux;
                this.tb_FileComment2_Horizontal.Text = Application.Current.TryFindResource("PrintDialog_Comment").ToString() + " " + WorkSpace.playFileComment2;
                this.tb_FileComment2_Vertical.Text = Application.Current.TryFindResource("PrintDialog_Comment").ToString() + " " + WorkSpace.playFileComment2;
            }
        }

        /// <summary>
        /// Writes the same patient fields into the horizontal and vertical layouts, each prefixed
        /// with its label resource. Since the Visibility of some lines is changed, it runs before
        /// the window is laid out.
        /// </summary>
        private void InfoPatientFill()
        {
            // Age is read up front but shown only when a birth date is known.
            int age = WorkSpace.myPatient.Age;
            string genderText = "";

            // The gender text stays empty for any sex value other than the three checked here.
            if (WorkSpace.myPatient.Sex == HpgSex.Female)
            {
                genderText = Application.Current.FindResource("Patient_Gender_Female").ToString();
            }
            if (WorkSpace.myPatient.Sex == HpgSex.Male)
            {
                genderText = Application.Current.FindResource("Patient_Gender_Male").ToString();
            }
            if (WorkSpace.myPatient.Sex == HpgSex.Non)
            {
                genderText = Application.Current.FindResource("Patient_NotDefined").ToString();
            }

            this.tb_PatientInfo_Horizontal.Text = Application.Current.TryFindResource("PrintDialog_PatientInfo").ToString();
            this.tb_Code_Horizontal.Text = Application.Current.TryFindResource("PrintDialog_Code").ToString() + " " + WorkSpace.myPatient.Code;
            this.tb_Name_Horizontal.Text = Application.Current.TryFindResource("PrintDialog_Name").ToString() + " " + WorkSpace.myPatient.Name;

            // Furigana is filled only when the current thread's culture name is exactly ja-JP;
            // otherwise the line is collapsed so it takes no space.
            if (Thread.CurrentThread.CurrentCulture.ToString() == "ja-JP")
            {
                this.tb_Furigana_Horizontal.Text = Application.Current.TryFindResource("PrintDialog_Furigana").ToString() + " " + WorkSpace.myPatient.Furigana;
            }
            else
            {
                this.tb_Furigana_Horizontal.Visibility = Visibility.Collapsed;
            }

            this.tb_Gender_Horizontal.Text = Application.Current.TryFindResource("PrintDialog_Gender").ToString() + " " + genderText;

            // DateTime.MinValue marks an unknown birth date; then only the labels are shown,
            // without the date or the age.
            if (WorkSpace.myPatient.Birth != DateTime.MinValue)
            {
                this.tb_DateOfBirht_Horizontal.Text = Application.Current.TryFindResource("PrintDialog_DateOfBirht").ToString() + " " + WorkSpace.myPatient.Birth.ToShortDateString();
                this.tb_Age_Horizontal.Text = Application.Current.TryFindResource("PrintDialog_Age").ToString() + " " + age.ToString();
            }
            else
            {
                this.tb_DateOfBirht_Horizontal.Text = Application.Current.TryFindResource("PrintDialog_DateOfBirht").ToString();
                this.tb_Age_Horizontal.Text = Application.Current.TryFindResource("PrintDialog_Age").ToString();
            }

            // The registration date is always shown, with no MinValue check.
            this.tb_Registration_Horizontal.Text = Application.Current.TryFindResource("PrintDialog_Registration").ToString() + " " + WorkSpace.myPatient.Emerge.ToShortDateString();
            this.tb_Comment_Horizontal.Text = Application.Current.TryFindResource("PrintDialog_Comment").ToString() + " " + WorkSpace.myPatient.Comment;


            // The vertical layout repeats the horizontal fields one by one, with the same rules.
            this.tb_PatientInfo_Vertical.Text = Application.Current.TryFindResource("PrintDialog_PatientInfo").ToString();
            this.tb_Code_Vertical.Text = Application.Current.TryFindResource("PrintDialog_Code").ToString() + " " + WorkSpace.myPatient.Code;
            this.tb_Name_Vertical.Text = Application.Current.TryFindResource("PrintDialog_Name").ToString() + " " + WorkSpace.myPatient.Name;

            if (Thread.CurrentThread.CurrentCulture.ToString() == "ja-JP")
            {
                this.tb_Furigana_Vertical.Text = Application.Current.TryFindResource("PrintDialog_Furigana").ToString() + " " + WorkSpace.myPatient.Furigana;
            }
            else
            {
                this.tb_Furigana_Vertical.Visibility = Visibility.Collapsed;
            }

            this.tb_Gender_Vertical.Text = Application.Current.TryFindResource("PrintDialog_Gender").ToString() + " " + genderText;

            if (WorkSpace.myPatient.Birth != DateTime.MinValue)
            {
                this.tb_DateOfBirht_Vertical.Text = Application.Current.TryFindResource("PrintDialog_DateOfBirht").ToString() + " " + WorkSpace.myPatient.Birth.ToShortDateString();
                this.tb_Age_Vertical.Text = Application.Current.TryFindResource("PrintDialog_Age").ToString() + " " + age.ToString();
            }
            else
            {
                this.tb_DateOfBirht_Vertical.Text = Application.Current.TryFindResource("PrintDialog_DateOfBirht").ToString();
                this.tb_Age_Vertical.Text = Application.Current.TryFindResource("PrintDialog_Age").ToString();
            }

            this.tb_Registration_Vertical.Text = Application.Current.TryFindResource("PrintDialog_Registration").ToString() + " " + WorkSpace.myPatient.Emerge.ToShortDateString();
            this.tb_Comment_Vertical.Text = Application.Current.TryFindResource("PrintDialog_Comment").ToString() + " " + WorkSpace.myPatient.Comment;
        }

        private void ComboBox_Fill(ComboBox comboBox)
        {
            if (screenNumber == 1 || WorkSpace.LinkModo)
            {
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_Color").ToString() + " " + Application.Current.TryFindResource("PrintDialog_LeftScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_DepthVideo").ToString() + " " + Application.Current.TryFindResource("PrintDialog_LeftScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D").ToString() + " " + Application.Current.TryFindResource("PrintDialog_Current3D").ToString() + " " + Application.Current.TryFindResource("PrintDialog_LeftScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D").ToString() + " " + Application.Current.TryFindResource("MenuView_3D_FRONT").ToString() + " " + Application.Current.TryFindResource("PrintDialog_LeftScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D").ToString() + " " + Application.Current.TryFindResource("MenuView_3D_BACK").ToString() + " " + Application.Current.TryFindResource("PrintDialog_LeftScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D").ToString() + " " + Application.Current.TryFindResource("MenuView_3D_RIGHT").ToString() + " " + Application.Current.TryFindResource("PrintDialog_LeftScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D").ToString() + " " + Application.Current.TryFindResource("MenuView_3D_LEFT").ToString() + " " + Application.Current.TryFindResource("PrintDialog_LeftScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D").ToString() + " " + Application.Current.TryFindResource("MenuView_3D_TOP").ToString() + " " + Application.Current.TryFindResource("PrintDialog_LeftScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D").ToString() + " " + Application.Current.TryFindResource("MenuView_3D_BOTTOM").ToString() + " " + Application.Current.TryFindResource("PrintDialog_LeftScreen").ToString());
            }

            if (screenNumber == 2 || WorkSpace.LinkModo)
            {
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_Color").ToString() + " " + Application.Current.TryFindResource("PrintDialog_RightScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_DepthVideo").ToString() + " " + Application.Current.TryFindResource("PrintDialog_RightScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D").ToString() + " " + Application.Current.TryFindResource("PrintDialog_Current3D").ToString() + " " + Application.Current.TryFindResource("PrintDialog_RightScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D").ToString() + " " + Application.Current.TryFindResource("MenuView_3D_FRONT").ToString() + " " + Application.Current.TryFindResource("PrintDialog_RightScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D").ToString() + " " + Application.Current.TryFindResource("MenuView_3D_BACK").ToString() + " " + Application.Current.TryFindResource("PrintDialog_RightScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D").ToString() + " " + Application.Current.TryFindResource("MenuView_3D_RIGHT").ToString() + " " + Application.Current.TryFindResource("PrintDialog_RightScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D").ToString() + " " + Application.Current.TryFindResource("MenuView_3D_LEFT").ToString() + " " + Application.Current.TryFindResource("PrintDialog_RightScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D").ToString() + " " + Application.Current.TryFindResource("MenuView_3D_TOP").ToString() + " " + Application.Current.TryFindResource("PrintDialog_RightScreen").ToString());
                comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D").ToString() + " " + Application.Current.TryFindResource("MenuView_3D_BOTTOM").ToString() + " " + Application.Current.TryFindResource("PrintDialog_RightScreen").ToString());
            }
        }

        /// <summary>
        /// Index 0 is the left screen and 1 the right. The selection handlers map 0 to the
        /// unsuffixed images and every other index to the 2-suffixed ones.
        /// </summary>
        private void ComboBox_Side_Fill(ComboBox comboBox)
        {
            comboBox.Items.Add(Application.Current.TryFindResource("PrintDialog_LeftScreen").ToString());
            comboBox.Items.Add(Application.Current.TryFindResource("PrintDialog_RightScreen").ToString());
        }

        /// <summary>
        /// The index order 0 color, 1 depth, 2 3D is what the selection handlers and the default
        /// selections rely on.
        /// </summary>
        private void ComboBox_Source_Fill(ComboBox comboBox)
        {
            comboBox.Items.Add(Application.Current.TryFindResource("MenuView_Color").ToString());
            comboBox.Items.Add(Application.Current.TryFindResource("MenuView_DepthVideo").ToString());
            comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D").ToString());
        }

        /// <summary>
        /// The item order matches the switch cases in the selection handlers: index 2 is back and 3
        /// is right, which differs from the order the views are captured in.
        /// </summary>
        private void ComboBox_3dPerspective_Fill(ComboBox comboBox)
        {
            comboBox.Items.Add(Application.Current.TryFindResource("PrintDialog_Current3D").ToString());
            comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D_FRONT").ToString());
            comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D_BACK").ToString());
            comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D_RIGHT").ToString());
            comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D_LEFT").ToString());
            comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D_TOP").ToString());
            comboBox.Items.Add(Application.Current.TryFindResource("MenuView_3D_BOTTOM").ToString());
        }

        #region Button Event Handlers

        /// <summary>
        /// Renders the layout grid for the checked orientation to out.xps in the current patient
        /// folder and shows it on the result page.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            LogOut.WriteLine(@"印刷-印刷ボタン　－　PrintDialog.btPrint_Click()", LogOut.LogLevel.Normal);

            Grid img;
            // A checked horizontal radio picks the horizontal grid; anything else picks the
            // vertical grid.
            if (rb_horizontal.IsChecked.Value)
            {
                img = gridToPrint_Horizontal;
            }
            else
            {
                img = gridToPrint_Vertical;
            }

            // Delete out.xps file if it exists
            string basepath = "";
            // The file name is always out.xps inside this folder, so each print replaces the
            // previous output.
            basepath = HpgSettings.HpgCurrentPatientFolder;


            // Any existing out.xps is deleted first, so the document below is created fresh rather
            // than opened with its old content.
            if (System.IO.File.Exists((basepath + "\\out.xps")))
            {
                System.IO.File.Delete((basepath + "\\out.xps"));
            }

            // The result page is shown modally inside the using block. The document stays open
            // while the page is displayed and is disposed only after the page closes.
            using (XpsDocument doc = new XpsDocument((basepath + "\\out.xps"), System.IO.FileAccess.ReadWrite))
            {
                // The writer serializes the Grid as a visual, so only what is currently laid out
                // in it goes into the document: the visible image slots and the info panels that
                // are shown.
                System.Windows.Xps.XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);
                writer.Write(img);
                new PrintDialog_ResultPage(doc).ShowDialog();
            }
        }

        /// <summary>
        /// Puts each view back as recorded by SaveOriginalValues. Each view is first sent to 3D at
        /// its saved angles, so the angles come back whatever the mode. It then switches to color
        /// or depth for COLOR and DEPTH_COLOR, while _3D, REVIEW and other modes stay in that 3D
        /// state. Example: a view saved as COLOR at (90, 0) goes to 3D at (90, 0), then to color.
        /// </summary>
        private void BackToOriginalScreenState()
        {
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            () =>
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(originalAngleX, originalAngleY, true);
                switch (originalScreenType)
                {
                    case WorkSpace.ScreenType._3D:
                        break;
                    case WorkSpace.ScreenType.COLOR:
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                        break;
                    case WorkSpace.ScreenType.DEPTH_COLOR:
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();
                        break;
                    case WorkSpace.ScreenType.REVIEW:
                        break;
                    default:
                        break;
                }

                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(originalAngleX2, originalAngleY2, true);
                switch (originalScreenType2)
                {
                    case WorkSpace.ScreenType._3D:
                        break;
                    case WorkSpace.ScreenType.COLOR:
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();
                        break;
                    case WorkSpace.ScreenType.DEPTH_COLOR:
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();
                        break;
                    case WorkSpace.ScreenType.REVIEW:
                        break;
                    default:
                        break;
                }
            }));
        }

        /// <summary>
        /// Also used by the timeout tick. Clears the tool panel suppression set in the constructor
        /// and restores the view modes before closing.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            LogOut.WriteLine(@"印刷-閉じる　－　PrintDialog.btnClose_Click()", LogOut.LogLevel.Normal);

            // ダイアログ表示によるハンバーガーボタンの表示を抑制　終了
            WorkSpace.NotShow_ToolPanel = false;

            BackToOriginalScreenState();

            // The window is closed from a short-lived thread that waits 100 ms and then invokes
            // Close on the dialog's dispatcher. Close therefore runs in a later dispatcher pass
            // instead of inside this handler.
            Thread thread = new Thread(new ThreadStart(() =>
            {
                Thread.Sleep(100);

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                () =>
                {
                    this.Close();

                }));
            }));
            thread.Start();
        }

        /// <summary>
        /// Shows as many selector rows and image slots as chosen, then refreshes each visible slot
        /// through its selection handler. Selector rows use Hidden and keep their space; image
        /// slots use Collapsed and drop out of the layout. If no radio is checked, visibility is
        /// left unchanged, but the size block at the end still runs.
        /// </summary>
        private void rb_numImage_Checked(object sender, RoutedEventArgs e)
        {
            if (rb_oneImage.IsChecked == true)
            {
                this.dp_SelectImage2.Visibility = Visibility.Hidden;
                this.dp_SelectImage3.Visibility = Visibility.Hidden;
                this.dp_SelectImage4.Visibility = Visibility.Hidden;

                // One image: only slot 1 remains in both layouts.
                this.image_2_Vertical.Visibility = Visibility.Collapsed;
                this.image_3_Vertical.Visibility = Visibility.Collapsed;
                this.image_4_Vertical.Visibility = Visibility.Collapsed;

                this.image_2_Horizontal.Visibility = Visibility.Collapsed;
                this.image_3_Horizontal.Visibility = Visibility.Collapsed;
                this.image_4_Horizontal.Visibility = Visibility.Collapsed;

                // The handler is called with null arguments. It reads only the combo boxes, so
                // this re-assigns slot 1's image for the new layout.
                cbx_Image1_SelectionChanged(null, null);
            }
            else if (rb_twoImage.IsChecked == true)
            {
                this.dp_SelectImage2.Visibility = Visibility.Visible;
                this.dp_SelectImage3.Visibility = Visibility.Hidden;
                this.dp_SelectImage4.Visibility = Visibility.Hidden;

                // Two images use slots 1 and 3, not 2; cbx_Image2_SelectionChanged writes into
                // slot 3 while this mode is checked.
                this.image_2_Vertical.Visibility = Visibility.Collapsed;
                this.image_3_Vertical.Visibility = Visibility.Visible;
                this.image_4_Vertical.Visibility = Visibility.Collapsed;

                this.image_2_Horizontal.Visibility = Visibility.Collapsed;
                this.image_3_Horizontal.Visibility = Visibility.Visible;
                this.image_4_Horizontal.Visibility = Visibility.Collapsed;

                cbx_Image1_SelectionChanged(null, null);
                cbx_Image2_SelectionChanged(null, null);
            }
            else if (rb_threeImage.IsChecked == true)
            {
                this.dp_SelectImage2.Visibility = Visibility.Visible;
                this.dp_SelectImage3.Visibility = Visibility.Visible;
                this.dp_SelectImage4.Visibility = Visibility.Hidden;

                // Three images use slots 1, 2 and 3, each fed by the selector with the same
                // number.
                this.image_2_Vertical.Visibility = Visibility.Visible;
                this.image_3_Vertical.Visibility = Visibility.Visible;
                this.image_4_Vertical.Visibility = Visibility.Collapsed;

                this.image_2_Horizontal.Visibility = Visibility.Visible;
                this.image_3_Horizontal.Visibility = Visibility.Visible;
                this.image_4_Horizontal.Visibility = Visibility.Collapsed;

                cbx_Image1_SelectionChanged(null, null);
                cbx_Image2_SelectionChanged(null, null);
                cbx_Image3_SelectionChanged(null, null);
            }
            else if (rb_fourImage.IsChecked == true)
            {
                this.dp_SelectImage2.Visibility = Visibility.Visible;
                this.dp_SelectImage3.Visibility = Visibility.Visible;
                this.dp_SelectImage4.Visibility = Visibility.Visible;

                this.image_2_Vertical.Visibility = Visibility.Visible;
                this.image_3_Vertical.Visibility = Visibility.Visible;
                this.image_4_Vertical.Visibility = Visibility.Visible;

                this.image_2_Horizontal.Visibility = Visibility.Visible;
                this.image_3_Horizontal.Visibility = Visibility.Visible;
                this.image_4_Horizontal.Visibility = Visibility.Visible;

                cbx_Image1_SelectionChanged(null, null);
                cbx_Image2_SelectionChanged(null, null);
                cbx_Image3_SelectionChanged(null, null);
                cbx_Image4_SelectionChanged(null, null);
            }

            // With three images, the lower image box gets a fixed size: 1400 wide horizontally and
            // 1120 high vertically. Every other count resets both to NaN, which lets WPF size them
            // automatically.
            if (this.rb_threeImage.IsChecked == true)
            {
                this.vb_downImages_Horizontal.Width = 1400;
                this.vb_downImages_Vertical.Height = 1120;
            }
            else
            {
                this.vb_downImages_Horizontal.Width = Double.NaN;
                this.vb_downImages_Vertical.Height = Double.NaN;
            }
        }

        /// <summary>
        /// Only one print grid is visible at a time, and btPrint_Click renders the one matching the
        /// checked radio.
        /// </summary>
        private void rb_horizontal_Checked(object sender, RoutedEventArgs e)
        {
            this.gridToPrint_Horizontal.Visibility = Visibility.Visible;
            this.gridToPrint_Vertical.Visibility = Visibility.Hidden;
        }

        private void rb_vertical_Checked(object sender, RoutedEventArgs e)
        {
            this.gridToPrint_Horizontal.Visibility = Visibility.Hidden;
            this.gridToPrint_Vertical.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows patient info in both layouts and resizes the image area. The vertical image height
        /// is 1030 minus the patient and file info heights, clamped to 0: heights of 300 and 200
        /// give 530, and a total of 1100 gives 0. The horizontal image width is 1030 minus the
        /// patient panel width.
        /// </summary>
        private void cb_PatientInfo_Checked(object sender, RoutedEventArgs e)
        {
            this.sp_PatientInfo_Vertical.Visibility = Visibility.Visible;
            this.sp_PatientInfo_Horizontal.Visibility = Visibility.Visible;
            // ActualHeight and ActualWidth hold values from the last layout pass, so they may not
            // yet reflect the Visibility change above. The two SizeChanged handlers at the end of
            // the class compute the same height formula when they run.
            if (this.sp_PatientInfo_Vertical.ActualHeight + this.sp_fileInfo_Vertical.ActualHeight < 1030)
            {
                this.sp_Images_Vertical.Height = 1030 - (this.sp_PatientInfo_Vertical.ActualHeight + this.sp_fileInfo_Vertical.ActualHeight);
            }
            else
            {
                this.sp_Images_Vertical.Height = 0;
            }
            this.vb_Images_Horizontal.Width = 1030 - (this.sp_PatientInfo_Horizontal.ActualWidth);

            // The patient comment option can be used only while patient info is shown.
            cb_PatientInfo_Comment.IsEnabled = true;
        }

        /// <summary>
        /// Collapses patient info and recomputes the same sizes. The comment checkbox is disabled,
        /// but its checked state is kept.
        /// </summary>
        private void cb_PatientInfo_Unchecked(object sender, RoutedEventArgs e)
        {
            this.sp_PatientInfo_Vertical.Visibility = Visibility.Collapsed;
            this.sp_PatientInfo_Horizontal.Visibility = Visibility.Collapsed;
            if (this.sp_PatientInfo_Vertical.ActualHeight + this.sp_fileInfo_Vertical.ActualHeight < 1030)
            {
                this.sp_Images_Vertical.Height = 1030 - (this.sp_PatientInfo_Vertical.ActualHeight + this.sp_fileInfo_Vertical.ActualHeight);
            }
            else
            {
                this.sp_Images_Vertical.Height = 0;
            }
            this.vb_Images_Horizontal.Width = 1030 - (this.sp_PatientInfo_Horizontal.ActualWidth);

            cb_PatientInfo_Comment.IsEnabled = false;
        }

        /// <summary>
        /// Patient comment line in both layouts.
        /// </summary>
        private void cb_PatientInfo_Comment_Checked(object sender, RoutedEventArgs e)
        {
            this.tb_Comment_Horizontal.Visibility = Visibility.Visible;
            this.tb_Comment_Vertical.Visibility = Visibility.Visible;
        }

        private void cb_PatientInfo_Comment_Unchecked(object sender, RoutedEventArgs e)
        {
            this.tb_Comment_Horizontal.Visibility = Visibility.Collapsed;
            this.tb_Comment_Vertical.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The file comments of both file panels, in both layouts, are toggled together.
        /// </summary>
        private void cb_FileInfo_Comment_Checked(object sender, RoutedEventArgs e)
        {
            this.tb_FileComment_Horizontal.Visibility = Visibility.Visible;
            this.tb_FileComment_Vertical.Visibility = Visibility.Visible;
            this.tb_FileComment2_Horizontal.Visibility = Visibility.Visible;
            this.tb_FileComment2_Vertical.Visibility = Visibility.Visible;
        }

        private void cb_FileInfo_Comment_Unchecked(object sender, RoutedEventArgs e)
        {
            this.tb_FileComment_Horizontal.Visibility = Visibility.Collapsed;
            this.tb_FileComment_Vertical.Visibility = Visibility.Collapsed;
            this.tb_FileComment2_Horizontal.Visibility = Visibility.Collapsed;
            this.tb_FileComment2_Vertical.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Keeps the first file-name panel at half the horizontal file info width; a width of 900
        /// gives 450. The handler is detached while that width is set and attached again right
        /// after.
        /// </summary>
        private void sp_FileInfo_Horizontal_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if (this.sp_FileInfo_Horizontal.ActualHeight < 728)
            {
                this.vb_Images_Horizontal.Height = 728 - this.sp_fileInfo_Vertical.ActualHeight;
            }
            else
            {
                this.vb_Images_Horizontal.Height = 0;
            }

            this.sp_FileInfo_Horizontal.SizeChanged -= sp_FileInfo_Horizontal_SizeChanged;

            this.panel_FileName1_h.Width = this.sp_FileInfo_Horizontal.ActualWidth / 2;

            this.sp_FileInfo_Horizontal.SizeChanged += sp_FileInfo_Horizontal_SizeChanged;
        }

        /// <summary>
        /// Picks the frozen image for slot 1 from side, source and perspective, shows the
        /// perspective selector only for the 3D source, sets the caption, then assigns the image to
        /// both layouts. rb_numImage_Checked also calls it directly with null arguments.
        /// </summary>
        private void cbx_Image1_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ImageSource imageSource = null;

            // Side 0 reads the unsuffixed left-screen images. Any other index, including -1 when
            // nothing is selected, reads the 2-suffixed right-screen ones.
            if (cbx_Image1_Side.SelectedIndex == 0)
            {
                if (cbx_Image1_Source.SelectedIndex == 0)
                {
                    imageSource = VideoImage;
                    // The perspective selector is hidden and disabled for color and depth, since
                    // only the 3D source reads it. Invoke targets the selector's own dispatcher.
                    this.cbx_Image1_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image1_3DPerspective.IsEnabled = false;
                        this.cbx_Image1_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image1_Source.SelectedIndex == 1)
                {
                    imageSource = DepthColorImage;
                    this.cbx_Image1_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image1_3DPerspective.IsEnabled = false;
                        this.cbx_Image1_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image1_Source.SelectedIndex == 2)
                {
                    this.cbx_Image1_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image1_3DPerspective.IsEnabled = true;
                        this.cbx_Image1_3DPerspective.Visibility = Visibility.Visible;
                    }));

                    // A perspective index outside 0 to 6, such as -1 when nothing is selected,
                    // leaves imageSource null.
                    switch (cbx_Image1_3DPerspective.SelectedIndex)
                    {
                        case 0:
                            imageSource = Current3DImage;
                            break;
                        case 1:
                            imageSource = Front3DImage;
                            break;
                        case 2:
                            imageSource = Back3DImage;
                            break;
                        case 3:
                            imageSource = Right3DImage;
                            break;
                        case 4:
                            imageSource = Left3DImage;
                            break;
                        case 5:
                            imageSource = Top3DImage;
                            break;
                        case 6:
                            imageSource = Bottom3DImage;
                            break;
                    }
                }
            }
            else
            {
                if (cbx_Image1_Source.SelectedIndex == 0)
                {
                    imageSource = VideoImage2;
                    this.cbx_Image1_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image1_3DPerspective.IsEnabled = false;
                        this.cbx_Image1_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image1_Source.SelectedIndex == 1)
                {
                    imageSource = DepthColorImage2;
                    this.cbx_Image1_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image1_3DPerspective.IsEnabled = false;
                        this.cbx_Image1_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image1_Source.SelectedIndex == 2)
                {
                    this.cbx_Image1_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image1_3DPerspective.IsEnabled = true;
                        this.cbx_Image1_3DPerspective.Visibility = Visibility.Visible;
                    }));

                    switch (cbx_Image1_3DPerspective.SelectedIndex)
                    {
                        case 0:
                            imageSource = Current3DImage2;
                            break;
                        case 1:
                            imageSource = Front3DImage2;
                            break;
                        case 2:
                            imageSource = Back3DImage2;
                            break;
                        case 3:
                            imageSource = Right3DImage2;
                            break;
                        case 4:
                            imageSource = Left3DImage2;
                            break;
                        case 5:
                            imageSource = Top3DImage2;
                            break;
                        case 6:
                            imageSource = Bottom3DImage2;
                            break;
                    }
                }
            }

            // The caption is blank in link mode; otherwise it shows the file name of the chosen
            // side. For slot 1 it is set before the null check below, so the caption changes even
            // when no image is found.
            if (WorkSpace.LinkModo)
            {
                this.image_1_VerticalText.Text = this.image_1_VerticalTextShadow.Text
                = this.image_1_HorizontalText.Text = this.image_1_HorizontalTextShadow.Text = "";
            }
            else if (cbx_Image1_Side.SelectedIndex == 0)
            {
                this.image_1_VerticalText.Text = this.image_1_VerticalTextShadow.Text
                = this.image_1_HorizontalText.Text = this.image_1_HorizontalTextShadow.Text = WorkSpace.playFileName1;
            }
            else
            {
                this.image_1_VerticalText.Text = this.image_1_VerticalTextShadow.Text
                = this.image_1_HorizontalText.Text = this.image_1_HorizontalTextShadow.Text = WorkSpace.playFileName2;
            }

            // No image found: the slot keeps its previous image.
            if (imageSource == null)
            {
                return;
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            () =>
            {
                // The same image goes into both the horizontal and vertical layouts, so switching
                // orientation needs no refresh.
                this.image_1_HorizontalSource.Source = imageSource;
                this.image_1_VerticalSource.Source = imageSource;
            }));
        }

        /// <summary>
        /// Same selection as slot 1, but the result lands in slot 3 when two images are chosen and
        /// in slot 2 otherwise. The caption is set only when an image is found.
        /// </summary>
        private void cbx_Image2_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ImageSource imageSource = null;

            if (cbx_Image2_Side.SelectedIndex == 0)
            {
                if (cbx_Image2_Source.SelectedIndex == 0)
                {
                    imageSource = VideoImage;
                    this.cbx_Image2_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image2_3DPerspective.IsEnabled = false;
                        this.cbx_Image2_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image2_Source.SelectedIndex == 1)
                {
                    imageSource = DepthColorImage;
                    this.cbx_Image2_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image2_3DPerspective.IsEnabled = false;
                        this.cbx_Image2_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image2_Source.SelectedIndex == 2)
                {
                    this.cbx_Image2_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image2_3DPerspective.IsEnabled = true;
                        this.cbx_Image2_3DPerspective.Visibility = Visibility.Visible;
                    }));

                    switch (cbx_Image2_3DPerspective.SelectedIndex)
                    {
                        case 0:
                            imageSource = Current3DImage;
                            break;
                        case 1:
                            imageSource = Front3DImage;
                            break;
                        case 2:
                            imageSource = Back3DImage;
                            break;
                        case 3:
                            imageSource = Right3DImage;
                            break;
                        case 4:
                            imageSource = Left3DImage;
                            break;
                        case 5:
                            imageSource = Top3DImage;
                            break;
                        case 6:
                            imageSource = Bottom3DImage;
                            break;
                    }
                }
            }
            else
            {
                if (cbx_Image2_Source.SelectedIndex == 0)
                {
                    imageSource = VideoImage2;
                    this.cbx_Image2_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image2_3DPerspective.IsEnabled = false;
                        this.cbx_Image2_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image2_Source.SelectedIndex == 1)
                {
                    imageSource = DepthColorImage2;
                    this.cbx_Image2_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image2_3DPerspective.IsEnabled = false;
                        this.cbx_Image2_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image2_Source.SelectedIndex == 2)
                {
                    this.cbx_Image2_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image2_3DPerspective.IsEnabled = true;
                        this.cbx_Image2_3DPerspective.Visibility = Visibility.Visible;
                    }));

                    switch (cbx_Image2_3DPerspective.SelectedIndex)
                    {
                        case 0:
                            imageSource = Current3DImage2;
                            break;
                        case 1:
                            imageSource = Front3DImage2;
                            break;
                        case 2:
                            imageSource = Back3DImage2;
                            break;
                        case 3:
                            imageSource = Right3DImage2;
                            break;
                        case 4:
                            imageSource = Left3DImage2;
                            break;
                        case 5:
                            imageSource = Top3DImage2;
                            break;
                        case 6:
                            imageSource = Bottom3DImage2;
                            break;
                    }
                }
            }

            if (imageSource == null)
            {
                return;
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            () =>
            {
                // Two-image mode shows slots 1 and 3, so the second selector feeds slot 3 there,
                // captions included.
                if (rb_twoImage.IsChecked == true)
                {
                    this.image_3_HorizontalSource.Source = imageSource;
                    this.image_3_VerticalSource.Source = imageSource;


                    if (WorkSpace.LinkModo)
                    {
                        this.image_3_VerticalText.Text = this.image_3_VerticalTextShadow.Text
                        = this.image_3_HorizontalText.Text = this.image_3_HorizontalTextShadow.Text = "";
                    }
                    else if (cbx_Image2_Side.SelectedIndex == 0)
                    {
                        this.image_3_VerticalText.Text = this.image_3_VerticalTextShadow.Text
                        = this.image_3_HorizontalText.Text = this.image_3_HorizontalTextShadow.Text = WorkSpace.playFileName1;
                    }
                    else
                    {
                        this.image_3_VerticalText.Text = this.image_3_VerticalTextShadow.Text
                        = this.image_3_HorizontalText.Text = this.image_3_HorizontalTextShadow.Text = WorkSpace.playFileName2;
                    }
                }
                else
                {
                    this.image_2_HorizontalSource.Source = imageSource;
                    this.image_2_VerticalSource.Source = imageSource;

                    if (WorkSpace.LinkModo)
                    {
                        this.image_2_VerticalText.Text = this.image_2_VerticalTextShadow.Text
                        = this.image_2_HorizontalText.Text = this.image_2_HorizontalTextShadow.Text = "";
                    }
                    else if (cbx_Image2_Side.SelectedIndex == 0)
                    {
                        this.image_2_VerticalText.Text = this.image_2_VerticalTextShadow.Text
                        = this.image_2_HorizontalText.Text = this.image_2_HorizontalTextShadow.Text = WorkSpace.playFileName1;
                    }
                    else
                    {
                        this.image_2_VerticalText.Text = this.image_2_VerticalTextShadow.Text
                        = this.image_2_HorizontalText.Text = this.image_2_HorizontalTextShadow.Text = WorkSpace.playFileName2;
                    }
                }
            }));
        }

        /// <summary>
        /// Same selection logic as slot 1, writing into slot 3; the caption is set only when an
        /// image is found.
        /// </summary>
        private void cbx_Image3_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ImageSource imageSource = null;

            if (cbx_Image3_Side.SelectedIndex == 0)
            {
                if (cbx_Image3_Source.SelectedIndex == 0)
                {
                    imageSource = VideoImage;
                    this.cbx_Image3_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image3_3DPerspective.IsEnabled = false;
                        this.cbx_Image3_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image3_Source.SelectedIndex == 1)
                {
                    imageSource = DepthColorImage;
                    this.cbx_Image3_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image3_3DPerspective.IsEnabled = false;
                        this.cbx_Image3_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image3_Source.SelectedIndex == 2)
                {
                    this.cbx_Image3_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image3_3DPerspective.IsEnabled = true;
                        this.cbx_Image3_3DPerspective.Visibility = Visibility.Visible;
                    }));

                    switch (cbx_Image3_3DPerspective.SelectedIndex)
                    {
                        case 0:
                            imageSource = Current3DImage;
                            break;
                        case 1:
                            imageSource = Front3DImage;
                            break;
                        case 2:
                            imageSource = Back3DImage;
                            break;
                        case 3:
                            imageSource = Right3DImage;
                            break;
                        case 4:
                            imageSource = Left3DImage;
                            break;
                        case 5:
                            imageSource = Top3DImage;
                            break;
                        case 6:
                            imageSource = Bottom3DImage;
                            break;
                    }
                }
            }
            else
            {
                if (cbx_Image3_Source.SelectedIndex == 0)
                {
                    imageSource = VideoImage2;
                    this.cbx_Image3_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image3_3DPerspective.IsEnabled = false;
                        this.cbx_Image3_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image3_Source.SelectedIndex == 1)
                {
                    imageSource = DepthColorImage2;
                    this.cbx_Image3_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image3_3DPerspective.IsEnabled = false;
                        this.cbx_Image3_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image3_Source.SelectedIndex == 2)
                {
                    this.cbx_Image3_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image3_3DPerspective.IsEnabled = true;
                        this.cbx_Image3_3DPerspective.Visibility = Visibility.Visible;
                    }));

                    switch (cbx_Image3_3DPerspective.SelectedIndex)
                    {
                        case 0:
                            imageSource = Current3DImage2;
                            break;
                        case 1:
                            imageSource = Front3DImage2;
                            break;
                        case 2:
                            imageSource = Back3DImage2;
                            break;
                        case 3:
                            imageSource = Right3DImage2;
                            break;
                        case 4:
                            imageSource = Left3DImage2;
                            break;
                        case 5:
                            imageSource = Top3DImage2;
                            break;
                        case 6:
                            imageSource = Bottom3DImage2;
                            break;
                    }
                }
            }

            // Returning here leaves both the caption and the image of slot 3 unchanged.
            if (imageSource == null)
            {
                return;
            }

            if (WorkSpace.LinkModo)
            {
                this.image_3_VerticalText.Text = this.image_3_VerticalTextShadow.Text
                = this.image_3_HorizontalText.Text = this.image_3_HorizontalTextShadow.Text = "";
            }
            else if (cbx_Image3_Side.SelectedIndex == 0)
            {
                this.image_3_VerticalText.Text = this.image_3_VerticalTextShadow.Text
                = this.image_3_HorizontalText.Text = this.image_3_HorizontalTextShadow.Text = WorkSpace.playFileName1;
            }
            else
            {
                this.image_3_VerticalText.Text = this.image_3_VerticalTextShadow.Text
                = this.image_3_HorizontalText.Text = this.image_3_HorizontalTextShadow.Text = WorkSpace.playFileName2;
            }

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            () =>
            {
                this.image_3_HorizontalSource.Source = imageSource;
                this.image_3_VerticalSource.Source = imageSource;
            }));
        }

        /// <summary>
        /// Same selection logic again, writing into slot 4, with the caption set only after an
        /// image is found.
        /// </summary>
        private void cbx_Image4_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ImageSource imageSource = null;

            if (cbx_Image4_Side.SelectedIndex == 0)
            {
                if (cbx_Image4_Source.SelectedIndex == 0)
                {
                    imageSource = VideoImage;
                    this.cbx_Image4_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image4_3DPerspective.IsEnabled = false;
                        this.cbx_Image4_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image4_Source.SelectedIndex == 1)
                {
                    imageSource = DepthColorImage;
                    this.cbx_Image4_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image4_3DPerspective.IsEnabled = false;
                        this.cbx_Image4_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image4_Source.SelectedIndex == 2)
                {
                    this.cbx_Image4_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image4_3DPerspective.IsEnabled = true;
                        this.cbx_Image4_3DPerspective.Visibility = Visibility.Visible;
                    }));

                    switch (cbx_Image4_3DPerspective.SelectedIndex)
                    {
                        case 0:
                            imageSource = Current3DImage;
                            break;
                        case 1:
                            imageSource = Front3DImage;
                            break;
                        case 2:
                            imageSource = Back3DImage;
                            break;
                        case 3:
                            imageSource = Right3DImage;
                            break;
                        case 4:
                            imageSource = Left3DImage;
                            break;
                        case 5:
                            imageSource = Top3DImage;
                            break;
                        case 6:
                            imageSource = Bottom3DImage;
                            break;
                    }
                }
            }
            else
            {
                if (cbx_Image4_Source.SelectedIndex == 0)
                {
                    imageSource = VideoImage2;
                    this.cbx_Image4_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image4_3DPerspective.IsEnabled = false;
                        this.cbx_Image4_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image4_Source.SelectedIndex == 1)
                {
                    imageSource = DepthColorImage2;
                    this.cbx_Image4_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image4_3DPerspective.IsEnabled = false;
                        this.cbx_Image4_3DPerspective.Visibility = Visibility.Hidden;
                    }));
                }
                else if (cbx_Image4_Source.SelectedIndex == 2)
                {
                    this.cbx_Image4_3DPerspective.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        this.cbx_Image4_3DPerspective.IsEnabled = true;
                        this.cbx_Image4_3DPerspective.Visibility = Visibility.Visible;
                    }));

                    switch (cbx_Image4_3DPerspective.SelectedIndex)
                    {
                        case 0:
                            imageSource = Current3DImage2;
                            break;
                        case 1:
                            imageSource = Front3DImage2;
                            break;
                        case 2:
                            imageSource = Back3DImage2;
                            break;
                        case 3:
                            imageSource = Right3DImage2;
                            break;
                        case 4:
                            imageSource = Left3DImage2;
                            break;
                        case 5:
                            imageSource = Top3DImage2;
                            break;
                        case 6:
                            imageSource = Bottom3DImage2;
                            break;
                    }
                }
            }

            if (imageSource == null)
            {
                return;
            }

            if (WorkSpace.LinkModo)
            {
                this.image_4_VerticalText.Text = this.image_4_VerticalTextShadow.Text
                = this.image_4_HorizontalText.Text = this.image_4_HorizontalTextShadow.Text = "";
            }
            else if (cbx_Image4_Side.SelectedIndex == 0)
            {
                this.image_4_VerticalText.Text = this.image_4_VerticalTextShadow.Text
                = this.image_4_HorizontalText.Text = this.image_4_HorizontalTextShadow.Text = WorkSpace.playFileName1;
            }
            else
            {
                this.image_4_VerticalText.Text = this.image_4_VerticalTextShadow.Text
                = this.image_4_HorizontalText.Text = this.image_4_HorizontalTextShadow.Text = WorkSpace.playFileName2;
            }

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            () =>
            {
                this.image_4_HorizontalSource.Source = imageSource;
                this.image_4_VerticalSource.Source = imageSource;
            }));
        }

        #endregion

        /// <summary>
        /// Lifts the sub-screen refresh block set in the constructor.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            SubScreen_Helper.BlockRefresh = false;
        }

        /// <summary>
        /// Recomputes the vertical image height as 1030 minus the patient and file info heights,
        /// floored at 0. Example: heights of 250 and 180 give 600.
        /// </summary>
        private void sp_fileInfo_Vertical_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if (this.sp_PatientInfo_Vertical.ActualHeight + this.sp_fileInfo_Vertical.ActualHeight < 1030)
            {
                this.sp_Images_Vertical.Height = 1030 - (this.sp_PatientInfo_Vertical.ActualHeight + this.sp_fileInfo_Vertical.ActualHeight);
            }
            else
            {
                this.sp_Images_Vertical.Height = 0;
            }
        }

        /// <summary>
        /// Same formula as sp_fileInfo_Vertical_SizeChanged, so a size change in either panel gives
        /// the same image height.
        /// </summary>
        private void sp_PatientInfo_Vertical_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if (this.sp_PatientInfo_Vertical.ActualHeight + this.sp_fileInfo_Vertical.ActualHeight < 1030)
            {
                this.sp_Images_Vertical.Height = 1030 - (this.sp_PatientInfo_Vertical.ActualHeight + this.sp_fileInfo_Vertical.ActualHeight);
            }
            else
            {
                this.sp_Images_Vertical.Height = 0;
            }
        }
    }
}
