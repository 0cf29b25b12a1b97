/*
 * Builds a comparison report between the current run and an earlier run of a three-exercise
 * course. Each run is a folder with one subfolder per exercise. On load, a background thread steps
 * the shared WorkSpace players and 3D views through each exercise, waiting on polled flags, and
 * crops the captured 3D images into this window. Get_Results then fills the score text and
 * snapshot images from CSV and PNG files in both runs. A two-minute DispatcherTimer and the wait
 * dialog's cancel button both set controlTime_ForceFinish, which each polling loop checks so it
 * can abort. Screen types, view angles and skeleton colours are saved first and restored
 * afterwards.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Drawing.Printing;
using System.IO;
using System.Diagnostics;

using Microsoft.Kinect;
using OpenTK;

namespace DRABEVEL.ComparativeReport
{
    /// <summary>
    /// ComparativeReport_立位_挙上_スクワットコース.xaml の相互作用ロジック
    /// </summary>
    public partial class ComparativeReport_立位_挙上_スクワットコース : Window
    {
        /// <summary>
        /// The run folders being compared: current_CoursePath is the newer run and
        /// before_CoursePath the earlier one. Each folder name must be at least 14 characters long,
        /// because Window_Loaded takes that many characters and reads the first eight as a date.
        /// </summary>
        string current_CoursePath;
        string before_CoursePath;
        /// <summary>
        /// Read once, when the window is built. out.xps therefore goes to the patient folder that
        /// was current at construction, even if that setting changes later.
        /// </summary>
        string path_printXSP = HpgSettings.HpgCurrentPatientFolder;
        /// <summary>
        /// Subfolder listings of the two runs, one subfolder per exercise. GetResult_FrontSnap and
        /// GetResult_Banzai read only folderCoursePath_Content. Get_Results points this field at
        /// the earlier run's listing for its second pass, and its finally block lists the current
        /// run again. Both fields stay null if the constructor's listing fails.
        /// </summary>
        string[] folderCoursePath_Content, folderCoursePath_Content_Before;
        string scoreExercisePath_FrontSnap, scoreExercisePath_Banzai, scoreExercisePath_Squat;
        /// <summary>
        /// Indexes into the listings: the front-standing exercise is the first subfolder, the
        /// raised-arm exercise the second and the squat the third. Each capture method returns
        /// early when the current listing is too short for its index.
        /// </summary>
        byte exerciseNumber_FrontSnap = 0, exerciseNumber_Banzai=1, exerciseNumber_Squat=2;
        string title;
        DateTime file_timeStamp;
        /// <summary>
        /// Set to true by the timeout tick or by the wait dialog's cancel. Each polling loop in the
        /// capture methods returns as soon as it sees true. Nothing resets it, so after one abort
        /// every later wait in the same window ends at once.
        /// </summary>
        bool controlTime_ForceFinish = false;
        /// <summary>
        /// MainWindow's skeleton colours as they were before loading. White is swapped to DarkGray
        /// during capture. These saved values are written back when the capture thread ends, on
        /// cancel and on timeout.
        /// </summary>
        System.Drawing.Color boneColor_Live_OriginalValue;
        System.Drawing.Color boneColor_Play1_OriginalValue;
        System.Drawing.Color boneColor_Play2_OriginalValue;

        //Wait Dialog 変数郡
        WaitDialog waitDialog;

        //セット後に戻す変数郡
        private WorkSpace.ScreenType originalScreenType;
        /// <summary>
        /// Angles and screen types recorded by SaveOriginalValues and replayed by
        /// BackToOriginalScreenState. The fields without a suffix belong to view 1 and the fields
        /// ending in 2 belong to view 2. An angle stays 0 when the matching 3D view did not exist
        /// at save time.
        /// </summary>
        private ushort originalAngleX;
        private ushort originalAngleY;
        private WorkSpace.ScreenType originalScreenType2;
        private ushort originalAngleX2;
        private ushort originalAngleY2;

        //3D比較画像データ
        private ImageSource _3DImageL_Banzai = null;
        private ImageSource _3DImageL_Banzai_2 = null;
        private ImageSource _3DImageF_Banzai = null;
        private ImageSource _3DImage_Lateral = null;
        private ImageSource _3DImage_Lateral_2 = null;
        /// <summary>
        /// Cropped, frozen captures from the 3D views. The capture thread sets them, then assigns
        /// them to the report's Image controls through the window's dispatcher.
        /// </summary>
        private ImageSource _3DImage_Front = null;

        //スクワット比較画像データ
        private ImageSource _3DImage_Last_F = null;
        /// <summary>
        /// Front and side squat captures. The side image uses a narrower crop than every other
        /// capture; see Get_ComparativeImage_Squat.
        /// </summary>
        private ImageSource _3DImage_Last_L = null;

        //時間調整用タイマー
        DispatcherTimer dispatcherTimer = new DispatcherTimer();

        //計測データクラス
        DRABEVEL.Measure.姿勢計測Basicコース.スクワット.PartRecord recordInfo = new DRABEVEL.Measure.姿勢計測Basicコース.スクワット.PartRecord();

        //コンストラクタ
        public ComparativeReport_立位_挙上_スクワットコース(string currentPath, string beforePath)
        {
            // The title is copied into txt_CourseName once the window loads.
            this.title = "立位・挙上・スクワットコース-比較帳票";

            // The workspace screen types and angles are recorded before InitializeComponent and
            // before the load thread switches any view. This lets BackToOriginalScreenState return
            // to the layout the user had.
            this.SaveOriginalValues();
            MainWindow.ChargeDataBinding(this);
            InitializeComponent();
            // Stays set for the whole life of the window; Window_Closed clears it again.
            SubScreen_Helper.BlockRefresh = true;
            this.current_CoursePath = currentPath;
            this.before_CoursePath = beforePath;

            //Folder名を取得
            try
            {
                // These locals shadow the fields of the same name and are copied to them only when
                // both listings succeed. If either directory cannot be read, the exception is
                // swallowed and both fields stay null, so later reads of the listings throw
                // NullReferenceException.
                string[] folderCoursePath_Content = System.IO.Directory.GetDirectories(this.current_CoursePath);
                string[] folderCoursePath_Content_Before = System.IO.Directory.GetDirectories(this.before_CoursePath);

                this.folderCoursePath_Content = folderCoursePath_Content;
                this.folderCoursePath_Content_Before = folderCoursePath_Content_Before;
            }
            catch { }
        }


        //各画面の数値を取得
        private void Get_Results()
        {
            // Fills the report in two passes. The first pass uses the current run's listing for
            // the primary text boxes and loads both runs' PNG snapshots. The second pass switches
            // folderCoursePath_Content to the earlier run and fills the text boxes ending in _2.
            // Each group sits in its own try, so a missing or malformed file affects only that
            // group's controls.
            try
            {
                try
                {
                    //正面立位
                    string[] FrontScore = GetResult_FrontSnap();
                    // GetResult_FrontSnap returns six strings in right/left pairs: indexes 0 and 1
                    // are shoulder, 2 and 3 are hip, 4 and 5 are knee. An entry whose row was not
                    // in the file stays null.
                    this.txtFrontSnap_Shoulder_R.Text = FrontScore[0];
                    this.txtFrontSnap_Shoulder_L.Text = FrontScore[1];
                    this.txtFrontSnap_Hip_R.Text = FrontScore[2];
                    this.txtFrontSnap_Hip_L.Text = FrontScore[3];
                    this.txtFrontSnap_Knee_R.Text = FrontScore[4];
                    this.txtFrontSnap_Knee_L.Text = FrontScore[5];
                }
                catch { }

                try
                {
                    //挙上側方から
                    string[] BanzaiScore = GetResult_Banzai();
                    // Indexes 0 to 3 are right coronal, left coronal, right sagittal and left
                    // sagittal, matching the row keys handled in GetResult_Banzai.
                    this.txtBanzai_RightArmCoronalAngel.Text = BanzaiScore[0];
                    this.txtBanzai_LeftArmCoronalAngel.Text = BanzaiScore[1];
                    this.txtBanzai_RightArmSagitalAngel.Text = BanzaiScore[2];
                    this.txtBanzai_LeftArmSagitalAngel.Text = BanzaiScore[3];
                }
                catch { }

                try
                {
                    //スクワット
                    this.GetResult_Squat(System.IO.Path.Combine(this.folderCoursePath_Content[exerciseNumber_Squat], "スクワット_score.csv"));
                    // GetResult_Squat fills the shared recordInfo. If the file is missing, the
                    // values shown are whatever recordInfo last held, for example the values read
                    // during Get_ComparativeImage_Squat, or its initial values.
                    this.txtSquat_SpineAngel_Front.Text = this.recordInfo.minAngle_spineFront.ToString() + "°";
                    this.txtSquat_SpineAngel_Lateral.Text = this.recordInfo.minAngle_spineSagittal.ToString() + "°";
                    this.txtSquat_KneeAngel_Left.Text = this.recordInfo.minAngle_kneeLeft.ToString() + "°";
                    this.txtSquat_KneeAngel_Right.Text = this.recordInfo.minAngle_kneeRight.ToString() + "°";
                    this.txtSquat_AnkleAngel_Left.Text = this.recordInfo.minAngle_ankleLeft.ToString() + "°";
                    this.txtSquat_AnkleAngel_Right.Text = this.recordInfo.minAngle_ankleRight.ToString() + "°";
                }
                catch { }

                // Snapshots come from resultImage_1.png in each run's exercise folder: the current
                // run goes to img_front_4 and the earlier run to img_front_1. Each file is decoded
                // with System.Drawing, converted by BitMapTransform and cloned. The current image
                // is loaded first, so if that file fails, the earlier image is not loaded either.
                try
                {
                    //立位
                    this.img_front_4.Source = (ImageSource)new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(this.folderCoursePath_Content[exerciseNumber_FrontSnap] + "\\resultImage_1.png")).Clone();
                    this.img_front_1.Source = (ImageSource)new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(this.folderCoursePath_Content_Before[exerciseNumber_FrontSnap] + "\\resultImage_1.png")).Clone();
                }
                catch { }

                try
                {
                    //挙上
                    this.img_banzai_video_2.Source = (ImageSource)new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(this.folderCoursePath_Content[exerciseNumber_Banzai] + "\\resultImage_1.png")).Clone();
                    this.img_banzai_video.Source = (ImageSource)new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(this.folderCoursePath_Content_Before[exerciseNumber_Banzai] + "\\resultImage_1.png")).Clone();
                }
                catch { }

                // The squat snapshots use ColorVideo_Last.png instead of resultImage_1.png. As in
                // the blocks above, the current run goes to the _2 control and the earlier run to
                // the _1 control.
                try
                {
                    //スクワット
                    this.img_squat_1_2.Source = (ImageSource)new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(this.folderCoursePath_Content[exerciseNumber_Squat] + "\\ColorVideo_Last.png")).Clone();
                    this.img_squat_1_1.Source = (ImageSource)new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(this.folderCoursePath_Content_Before[exerciseNumber_Squat] + "\\ColorVideo_Last.png")).Clone();
                }
                catch { }

            }
            catch { }



            // Second pass. folderCoursePath_Content is pointed at the earlier run so the score
            // readers, which look only at that field, read the earlier run's files. The finally
            // block lists the current run again in every case. The load thread needs this, because
            // its SKIP check after Get_Results uses the field.
            try
            {
                string[] folderCoursePath_Content = System.IO.Directory.GetDirectories(this.before_CoursePath);
                this.folderCoursePath_Content = folderCoursePath_Content;

                try
                {
                    //正面立位
                    string[] FrontScore = GetResult_FrontSnap();
                    this.txtFrontSnap_Shoulder_R_2.Text = FrontScore[0];
                    this.txtFrontSnap_Shoulder_L_2.Text = FrontScore[1];
                    this.txtFrontSnap_Hip_R_2.Text = FrontScore[2];
                    this.txtFrontSnap_Hip_L_2.Text = FrontScore[3];
                    this.txtFrontSnap_Knee_R_2.Text = FrontScore[4];
                    this.txtFrontSnap_Knee_L_2.Text = FrontScore[5];
                }
                catch { }

                try
                {
                    //挙上側方から
                    string[] BanzaiScore = GetResult_Banzai();
                    this.txtBanzai_RightArmCoronalAngel_2.Text = BanzaiScore[0];
                    this.txtBanzai_LeftArmCoronalAngel_2.Text = BanzaiScore[1];
                    this.txtBanzai_RightArmSagitalAngel_2.Text = BanzaiScore[2];
                    this.txtBanzai_LeftArmSagitalAngel_2.Text = BanzaiScore[3];
                }
                catch { }


                try
                {
                    //スクワット
                    this.GetResult_Squat(System.IO.Path.Combine(this.folderCoursePath_Content[exerciseNumber_Squat], "スクワット_score.csv"));
                    // These lines use +=, so each value is appended to whatever text the box
                    // already holds; the first pass assigns instead.
                    this.txtSquat_SpineAngel_Front_2.Text += this.recordInfo.minAngle_spineFront.ToString() + "°";
                    this.txtSquat_SpineAngel_Lateral_2.Text += this.recordInfo.minAngle_spineSagittal.ToString() + "°";
                    this.txtSquat_KneeAngel_Left_2.Text += this.recordInfo.minAngle_kneeLeft.ToString() + "°";
                    this.txtSquat_KneeAngel_Right_2.Text += this.recordInfo.minAngle_kneeRight.ToString() + "°";
                    this.txtSquat_AnkleAngel_Left_2.Text += this.recordInfo.minAngle_ankleLeft.ToString() + "°";
                    this.txtSquat_AnkleAngel_Right_2.Text += this.recordInfo.minAngle_ankleRight.ToString() + "°";
                }
                catch { }

            }
            catch { }
            finally { string[] folderCoursePath_Content = System.IO.Directory.GetDirectories(this.current_CoursePath); this.folderCoursePath_Content = folderCoursePath_Content; }

            return;
        }


        #region "****Commun****"

        //閉じるボタンが押された時
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing is delayed. A short-lived thread sleeps 100 ms and then calls Close on the
            // window's dispatcher, so this handler, and the cancel and timeout handlers that call
            // it, return before the window shuts.
            new System.Threading.Thread(()=>{
                System.Threading.Thread.Sleep(100);
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this.Close();
                }));
            }).Start();
        }

        //Closing
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Whatever path closes the window, the workspace views go back to the screen types and
            // angles recorded in the constructor.
            BackToOriginalScreenState();
        }

        //Closed
        private void Window_Closed(object sender, EventArgs e)
        {
            // Releases the refresh block that the constructor set.
            SubScreen_Helper.BlockRefresh = false;
        }

        /// <summary>
        /// Sets up the header, the wait dialog and the two-minute timeout, disables this window and
        /// the main window, and switches skeleton colours for capture. It then starts the capture
        /// thread and shows the wait dialog. The handler returns while the thread is still working;
        /// the thread re-enables both windows when it finishes.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //timeStampを現在の時刻に変更
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // Window_Loaded runs on the UI thread, so an Invoke on the window's own dispatcher
                // runs this block immediately.
                this.txt_patientCode.Text = "コードNo：" + WorkSpace.myPatient.Code;
                this.file_timeStamp = DateTime.Now;
                // The backslash makes each '/' a literal character, so the printed date uses
                // slashes whatever the culture's date separator is.
                try { this.txt_date.Text = "印刷日時　" + file_timeStamp.ToString("yyyy\\/MM\\/dd　HH:mm"); }
                catch { this.txt_date.Text = "印刷日時　ー/ー/ー"; }

                // Takes the first 14 characters of each run folder's name and reads the first
                // eight as year, month and day: a name starting 12345678 gives 1234/56/78. A name
                // shorter than 14 characters makes Substring throw here.
                string date = System.IO.Path.GetFileName(this.before_CoursePath).Substring(0, 14);
                this.txt_date_before.Text = date.Substring(0, 4) + "/" + date.Substring(4, 2) + "/" + date.Substring(6, 2);
                date = System.IO.Path.GetFileName(this.current_CoursePath).Substring(0, 14);
                this.txt_date_current.Text = date.Substring(0, 4) + "/" + date.Substring(4, 2) + "/" + date.Substring(6, 2);

            }));

            //コース名を張付け
            this.txt_CourseName.Text = this.title;

            //待機ダイアログを初期化
            this.waitDialog = new WaitDialog(true);
            // Cancel in the wait dialog goes to waitDialog_sendCancelPressed. It aborts the
            // capture the same way the timeout does, but shows no alert.
            this.waitDialog.sendCancelPressed += new WaitDialog.cancelPressed(waitDialog_sendCancelPressed);
            this.waitDialog.Owner = this;

            //タイマーオブジェクトの設定
            this.dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            //ダイアログを非表示になるまでの時間を設定
            this.dispatcherTimer.Interval = new TimeSpan(0, 2, 0);

            //タイマースタート
            this.dispatcherTimer.Start();

            //画面操作を停止
            this.IsEnabled = false;
            // The main window is disabled through its own dispatcher. The capture thread, the
            // cancel handler and the timeout handler each re-enable it.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.IsEnabled = false;
            }));

            //骨格色を待避
            this.boneColor_Live_OriginalValue = MainWindow.boneColor_Live;
            this.boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
            this.boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;

            //白を薄いグレーに置き換え
            if (MainWindow.boneColor_Live == System.Drawing.Color.White)
            {
                // White skeletons are drawn in DarkGray while the capture runs. The saved colours
                // go back when the thread ends or the capture is aborted.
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
            // The 3D background is WhiteSmoke during capture and is set back to Black on the
            // normal, cancel and timeout paths.
            OpenTK_Body.Background = System.Drawing.Color.WhiteSmoke;

                
            ////スレッドを立ち上げ
            new System.Threading.Thread(() =>
                {
                    // The captures run strictly in order: front-standing, raised-arm, squat. They
                    // must not overlap because they share the two players, both 3D views and
                    // PrintDialog's static flags. An exception in one capture skips the captures
                    // after it, but the rest of the thread still runs.
                    try
                    {
                        Get_ComparativeImage_StandUp();
                        Get_ComparativeImage_Banzai();
                        Get_ComparativeImage_Squat();
                    }
                    catch { }

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        // Scores and snapshots are filled only after the captures, and on the UI
                        // thread, because Get_Results writes to controls directly.
                        Get_Results();
                    }));


                    //連動モードをON
                    WorkSpace.numLinkModo = 1;
                    // Link mode is turned on with numLinkModo 1 before
                    // Force_SendChangeToRealTime(false) is called on view menu 2. The same two
                    // values are set again before the screen state is restored.
                    WorkSpace.LinkModo = true;

                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        WorkSpace.workSpace_View_Menu2.Force_SendChangeToRealTime(false);
                    }));



                    // Unless the current run's first exercise folder contains a SKIP file, that
                    // folder is handed back to view menu 1 with SelectedItem 0 and IsVideoCharged
                    // cleared. View 1 then no longer holds the last exercise captured.
                    if (!System.IO.File.Exists(folderCoursePath_Content[0] + "\\SKIP"))
                    {
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            DRABEVEL.CourseResult.CourseResultHelper.SelectedItem = 0;
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[0], DRABEVEL.CourseResult.CourseResultHelper.CourseResult_title);
                        }));
                    }

                    //骨格色を戻す
                    MainWindow.boneColor_Live = this.boneColor_Live_OriginalValue;
                    // Restores colours and background on the normal path; the cancel and timeout
                    // handlers restore them in their own code.
                    MainWindow.boneColor_Play1 = this.boneColor_Play1_OriginalValue;
                    MainWindow.boneColor_Play2 = this.boneColor_Play2_OriginalValue;
                    OpenTK_Body.Background = System.Drawing.Color.Black;


                    ////タイマーストップ
                    dispatcherTimer.Stop();

                    //連動モードを戻す
                    WorkSpace.numLinkModo = 1;
                    WorkSpace.LinkModo = true;
                    // With the timer stopped, the screen types and angles saved in the constructor
                    // are applied again. Window_Closing repeats this when the window closes.
                    this.BackToOriginalScreenState();

                    //シグナルを上げてダイアログを閉じる
                    waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        // The wait dialog is closed on its own dispatcher. This window and the
                        // main window are then re-enabled, each through its own dispatcher.
                        waitDialog.Close();
                    }));

                    //画面操作を開始
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        this.IsEnabled = true;
                    }));

                    MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        MainWindow.myMainWindows.IsEnabled = true;
                    }));

                }
            ).Start();


            //待合モードダイアログを表示
            waitDialog.Show();

        }
        #endregion


        #region "****時間調整用イベント****"

        /// <summary>
        /// キャンセルボタンが押された時
        /// </summary>
        private void waitDialog_sendCancelPressed()
        {
            //タイムフラグをON
            controlTime_ForceFinish = true;

            //骨格色を戻す
            MainWindow.boneColor_Live = this.boneColor_Live_OriginalValue;
            // Runs when Cancel is pressed in the wait dialog. Setting controlTime_ForceFinish
            // makes the capture thread's current wait return. Colours and background are restored.
            // On the UI thread, player 1 is rewound to frame 0, the timer is stopped, the dialog
            // closed, both windows re-enabled and the saved tool panel values restored. The window
            // then closes.
            MainWindow.boneColor_Play1 = this.boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = this.boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = System.Drawing.Color.Black;


            //シグナルを上げてダイアログを閉じる
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                //最初のフレームに戻る
                this.IsEnabled = true;
                // The rewind happens only when player 1 exists, and it goes through the player's
                // own dispatcher.
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            WorkSpace.workSpace_playerControl1.GoToFrame(0);
                        }
                    ));

                }

                //タイマーストップ
                dispatcherTimer.Stop();

                //待機ダイアログを閉じる
                waitDialog.Close();

                //画面操作を開始
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this.IsEnabled = true;
                }));
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    // ToolPanel_RestoreValues is called on the colour view, then 3D view 1, then
                    // 3D view 2. If a view is missing or of another type, the as-cast yields null
                    // and the exception is swallowed, so the views after it in this block are not
                    // restored.
                    try
                    {
                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_RestoreValues();
                        (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_RestoreValues();
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_RestoreValues();
                    }
                    catch { }
                    MainWindow.myMainWindows.IsEnabled = true;
                }));

            }));
            // The window closes through the delayed close in btnClose_Click; Window_Closing then
            // restores the screen state.
            this.btnClose_Click(null, null);
        }



        /// <summary>
        /// タイムアウトした時
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            //タイムフラグをON
            controlTime_ForceFinish = true;

            //骨格色を戻す
            MainWindow.boneColor_Live = this.boneColor_Live_OriginalValue;
            // Timeout handler. The DispatcherTimer raises it two minutes after Window_Loaded
            // starts it, unless the capture thread has stopped the timer first. It aborts and
            // cleans up in the same steps as the cancel handler, then also shows an alert.
            MainWindow.boneColor_Play1 = this.boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = this.boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = System.Drawing.Color.Black;

            //シグナルを上げてダイアログを閉じる
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                //最初のフレームに戻る
                this.IsEnabled = true;
                // Player 1 is rewound to frame 0 only if it exists, through its own dispatcher.
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        WorkSpace.workSpace_playerControl1.GoToFrame(0);
                    }
                        ));
                }

                //タイマーストップ
                dispatcherTimer.Stop();

                //待機ダイアログを閉じる
                waitDialog.Close();

                //画面操作を開始
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this.IsEnabled = true;
                }));
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    // Same restore of the three views' tool panels as on cancel; a failure part
                    // way leaves the views after it unrestored.
                    try
                    {
                        (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_RestoreValues();
                        (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_RestoreValues();
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_RestoreValues();
                    }
                    catch { }
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
            }));
            // The close is scheduled before the alert is created, so the alert appears while the
            // report window is shutting.
            this.btnClose_Click(null, null);

            // The alert's title and message come from the application resources
            // CourseResult_Error_Title and CourseResult_Error_Message. It is shown without
            // blocking, with only an OK button.
            new AlertDialog((System.Windows.Application.Current.TryFindResource("CourseResult_Error_Title")).ToString(), (System.Windows.Application.Current.TryFindResource("CourseResult_Error_Message")).ToString(), AlertDialog.typeButton.OK, false).Show();
        }

        #endregion


        #region "数値取得メソッド"

        /// <summary>
        /// Fills the shared recordInfo from a squat score CSV. The first row is skipped. Each later
        /// row is matched on column 0; the value is in column 1 and, for _Max and _Min keys, a
        /// frame number is in column 2. Unknown keys are ignored. Fields whose keys are absent keep
        /// their previous values, and a missing file leaves recordInfo untouched.
        /// </summary>
        private void GetResult_Squat(String path)
        {
            try
            {

                // The path is stored before the existence check, so scoreExercisePath_Squat holds
                // the last path requested even when no file exists there.
                scoreExercisePath_Squat = path;

                //ファイルが存在すれば結果を取得
                if (scoreExercisePath_Squat != null && File.Exists(scoreExercisePath_Squat))
                {
                    CsvFileReader reader1 = new CsvFileReader(scoreExercisePath_Squat);
                    CsvRow row1 = new CsvRow();
                    //ファイル名行読み飛ばし
                    reader1.ReadRow(row1);
                    // A parse error ends the loop and is swallowed by the outer catch. Rows before
                    // the bad one are applied and rows after it are not.
                    while (reader1.ReadRow(row1))
                    {
                        switch (row1[0])
                        {
                            case "SpineFront_Current":
                                this.recordInfo.spineFront = Double.Parse(row1[1]);
                                break;
                            case "SpineFront_Max":
                                this.recordInfo.spineFront_Max = Double.Parse(row1[1]);
                                // Frame numbers are parsed as Decimal and then cast to long, which
                                // drops any fraction: '120.0' and '120.9' both give 120.
                                this.recordInfo.spineFront_Max_Frame = (long)Decimal.Parse(row1[2]);
                                break;
                            case "SpineFront_Min":
                                this.recordInfo.spineFront_Min = Double.Parse(row1[1]);
                                this.recordInfo.spineFront_Min_Frame = (long)Decimal.Parse(row1[2]);
                                break;
                            case "SpineSagittal_Current":
                                this.recordInfo.spineSagittal = Double.Parse(row1[1]);
                                break;
                            case "SpineSagittal_Max":
                                this.recordInfo.spineSagittal_Max = Double.Parse(row1[1]);
                                this.recordInfo.spineSagittal_Max_Frame = (long)Decimal.Parse(row1[2]);
                                break;
                            case "SpineSagittal_Min":
                                this.recordInfo.spineSagittal_Min = Double.Parse(row1[1]);
                                this.recordInfo.spineSagittal_Min_Frame = (long)Decimal.Parse(row1[2]);
                                break;
                            case "KneeLeft_Current":
                                this.recordInfo.kneeLeft = Double.Parse(row1[1]);
                                break;
                            case "KneeLeft_Max":
                                this.recordInfo.kneeLeft_Max = Double.Parse(row1[1]);
                                this.recordInfo.kneeLeft_Max_Frame = (long)Decimal.Parse(row1[2]);
                                break;
                            case "KneeLeft_Min":
                                this.recordInfo.kneeLeft_Min = Double.Parse(row1[1]);
                                this.recordInfo.kneeLeft_Min_Frame = (long)Decimal.Parse(row1[2]);
                                break;
                            case "KneeRight_Current":
                                this.recordInfo.kneeRight = Double.Parse(row1[1]);
                                break;
                            case "KneeRight_Max":
                                this.recordInfo.kneeRight_Max = Double.Parse(row1[1]);
                                this.recordInfo.kneeRight_Max_Frame = (long)Decimal.Parse(row1[2]);
                                break;
                            case "KneeRight_Min":
                                this.recordInfo.kneeRight_Min = Double.Parse(row1[1]);
                                this.recordInfo.kneeRight_Min_Frame = (long)Decimal.Parse(row1[2]);
                                break;
                            case "AnkleLeft_Current":
                                this.recordInfo.ankleLeft = Double.Parse(row1[1]);
                                break;
                            case "AnkleLeft_Max":
                                this.recordInfo.ankleLeft_Max = Double.Parse(row1[1]);
                                this.recordInfo.ankleLeft_Max_Frame = (long)Decimal.Parse(row1[2]);
                                break;
                            case "AnkleLeft_Min":
                                this.recordInfo.ankleLeft_Min = Double.Parse(row1[1]);
                                this.recordInfo.ankleLeft_Min_Frame = (long)Decimal.Parse(row1[2]);
                                break;
                            case "AnkleRight_Current":
                                this.recordInfo.ankleRight = Double.Parse(row1[1]);
                                break;
                            case "AnkleRight_Max":
                                this.recordInfo.ankleRight_Max = Double.Parse(row1[1]);
                                this.recordInfo.ankleRight_Max_Frame = (long)Decimal.Parse(row1[2]);
                                break;
                            case "AnkleRight_Min":
                                this.recordInfo.ankleRight_Min = Double.Parse(row1[1]);
                                this.recordInfo.ankleRight_Min_Frame = (long)Decimal.Parse(row1[2]);
                                break;

                            case "AngleBtwLegs_Current":
                                this.recordInfo.angleBtwLegs = Double.Parse(row1[1]);
                                break;
                            case "AngleBtwLegs_Max":
                                this.recordInfo.angleBtwLegs_Max = Double.Parse(row1[1]);
                                this.recordInfo.angleBtwLegs_Max_Frame = (long)Decimal.Parse(row1[2]);
                                break;
                            case "AngleBtwLegs_Min":
                                this.recordInfo.angleBtwLegs_Min = Double.Parse(row1[1]);
                                this.recordInfo.angleBtwLegs_Min_Frame = (long)Decimal.Parse(row1[2]);
                                break;
                            // Get_Results shows the MinAngle_ rows with a degree sign.
                            // Get_ComparativeImage_Squat uses the knee _Min and _Min_Frame pairs
                            // above to choose a frame.
                            case "MinAngle_spineFront":
                                this.recordInfo.minAngle_spineFront = Double.Parse(row1[1]);
                                break;
                            case "MinAngle_spineSagittal":
                                this.recordInfo.minAngle_spineSagittal = Double.Parse(row1[1]);
                                break;
                            case "MinAngle_kneeLeft":
                                this.recordInfo.minAngle_kneeLeft = Double.Parse(row1[1]);
                                break;
                            case "MinAngle_kneeRight":
                                this.recordInfo.minAngle_kneeRight = Double.Parse(row1[1]);
                                break;
                            case "MinAngle_ankleLeft":
                                this.recordInfo.minAngle_ankleLeft = Double.Parse(row1[1]);
                                break;
                            case "MinAngle_ankleRight":
                                this.recordInfo.minAngle_ankleRight = Double.Parse(row1[1]);
                                break;
                            case "MinAngle_angleBtwLegs":
                                this.recordInfo.minAngle_angleBtwLegs = Double.Parse(row1[1]);
                                break;
                        }
                    }

                }
            }
            catch { }
        }

        /// <summary>
        /// 正面立位の数値を取得
        /// </summary>
        /// <returns></returns>
        private string[] GetResult_FrontSnap()
        {
            //戻り値
            string[] returnValue = new string[6];

            //csvファイルの読み込み
            try
            {
                // The score file is looked for only when the listing has at least two folders. The
                // first file whose path contains "score.csv" and does not contain ".Bak" is used.
                // If none is found, no score is read.
                scoreExercisePath_FrontSnap = null;
                if (folderCoursePath_Content.Length >= 2)
                {
                    string[] fileExercisePathList_FrontSnap = System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_FrontSnap]);
                    foreach (string path in fileExercisePathList_FrontSnap)
                    {
                        if (path.Contains("score.csv") && !path.Contains(".Bak"))
                        {
                            scoreExercisePath_FrontSnap = path;
                            break;
                        }
                    }
                }

                //ファイルが存在すれば結果を取得
                if (scoreExercisePath_FrontSnap != null && File.Exists(scoreExercisePath_FrontSnap))
                {
                    // The file is read the same way as the squat file: the first row is skipped
                    // and rows are matched on column 0. Column 1 must hold an integer; a value
                    // such as '2.5' fails int.Parse and blanks both strings of that pair.
                    CsvFileReader reader1 = new CsvFileReader(scoreExercisePath_FrontSnap);
                    CsvRow row1 = new CsvRow();
                    //ファイル名行読み飛ばし
                    reader1.ReadRow(row1);
                    while (reader1.ReadRow(row1))
                    {
                        switch (row1[0])
                        {
                            // The sign of the value decides which side the reading goes to. '-5'
                            // leaves index 0 empty and sets index 1 to '-5mm'. '5' sets index 0 to
                            // '-5mm', because a minus is prepended, and leaves index 1 empty. '0'
                            // gives '0 mm' on both. The hip and knee rows below apply the same
                            // rule to indexes 2-3 and 4-5.
                            case "肩の全額面での角度":
                                try
                                {
                                    int a = int.Parse(row1[1]);
                                    if (a < 0)
                                    {
                                        returnValue[0] = "";
                                        returnValue[1] = row1[1] + "mm";

                                    }
                                    else if (a > 0)
                                    {
                                        returnValue[0] = "-" + row1[1] + "mm";
                                        returnValue[1] = "";
                                    }
                                    else
                                    {
                                        returnValue[0] = "0 mm";
                                        returnValue[1] = "0 mm";
                                    }
                                }
                                catch
                                {
                                    // A value that is not an integer blanks both shoulder strings
                                    // rather than leaving them null.
                                    returnValue[0] = "";
                                    returnValue[1] = "";
                                }
                                break;
                            case "腰の全額面での角度":
                                try
                                {
                                    int a = int.Parse(row1[1]);
                                    if (a < 0)
                                    {
                                        returnValue[2] = "";
                                        returnValue[3] = row1[1] + "mm";

                                    }
                                    else if (a > 0)
                                    {
                                        returnValue[2] = "-" + row1[1] + "mm";
                                        returnValue[3] = "";
                                    }
                                    else
                                    {
                                        returnValue[2] = "0 mm";
                                        returnValue[3] = "0 mm";
                                    }
                                }
                                catch
                                {
                                    returnValue[2] = "";
                                    returnValue[3] = "";
                                }
                                break;
                            case "膝の全額面での角度":
                                try
                                {
                                    int a = int.Parse(row1[1]);
                                    if (a < 0)
                                    {
                                        returnValue[4] = "";
                                        returnValue[5] = row1[1] + "mm";

                                    }
                                    else if (a > 0)
                                    {
                                        returnValue[4] = "-" + row1[1] + "mm";
                                        returnValue[5] = "";
                                    }
                                    else
                                    {
                                        returnValue[4] = "0 mm";
                                        returnValue[5] = "0 mm";
                                    }
                                }
                                catch
                                {
                                    returnValue[4] = "";
                                    returnValue[5] = "";
                                }
                                break;
                        }
                    }
                }

            }
            catch { }

            return returnValue;

        }


        /// <summary>
        /// 挙上側方からの数値を取得
        /// </summary>
        /// <returns></returns>
        private string[] GetResult_Banzai()
        {
            //戻り値
            string[] returnValue = new string[4];

            //csvファイルの読み込み
            try
            {
                // Reset first, so a score path found by an earlier call is not reused when this
                // folder has no score file.
                scoreExercisePath_Banzai = null;
                // The search runs only when the listing has at least three folders; with fewer,
                // all four strings stay null. As for the front-standing score, the first file
                // containing "score.csv" and not ".Bak" is used.
                if (folderCoursePath_Content.Length >= 3)
                {
                    string[] fileExercisePathList_Banzai = System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_Banzai]);
                    foreach (string path in fileExercisePathList_Banzai)
                    {
                        if (path.Contains("score.csv") && !path.Contains(".Bak"))
                        {
                            scoreExercisePath_Banzai = path;
                            break;
                        }
                    }
                }

                //ファイルが存在すれば結果を取得
                if (scoreExercisePath_Banzai != null && File.Exists(scoreExercisePath_Banzai))
                {
                    CsvFileReader reader1 = new CsvFileReader(scoreExercisePath_Banzai);
                    CsvRow row1 = new CsvRow();
                    //ファイル名行読み飛ばし
                    reader1.ReadRow(row1);
                    while (reader1.ReadRow(row1))
                    {
                        switch (row1[0])
                        {
                            // Values are passed through as text with a degree sign appended.
                            // Nothing is parsed, so any text in column 1 is shown as it is.
                            case "右_鎖骨上腕角度":
                                returnValue[0] = row1[1] + "°";
                                break;
                            case "左_鎖骨上腕角度":
                                returnValue[1] = row1[1] + "°";
                                break;
                            case "右_上腕矢状面角度":
                                returnValue[2] = row1[1] + "°";
                                break;
                            case "左_上腕矢状面角度":
                                returnValue[3] = row1[1] + "°";
                                break;
                        }
                    }
                }

            }
            catch { }

            return returnValue;

        }



        #endregion


        #region "印刷"

        /// <summary>
        /// Writes gridToPrint_Vertical into out.xps in the patient folder and opens
        /// PrintDialog_ResultPage on that document. Errors are logged. In every case the window is
        /// re-enabled and then closed.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            //病院用で行くのでダイアログを開けておくのは不要。
            this.IsEnabled = false;

            //PrintFlag_Landscape(縦印刷)のXPSを作成
            try
            {
                //out.xpsがすでに存在した場合消す
                if (System.IO.File.Exists(path_printXSP + "\\out.xps"))
                {
                    // Any earlier out.xps is deleted first, so a new package is created instead of
                    // reopening the old one.
                    System.IO.File.Delete(path_printXSP + "\\out.xps");
                }

                // The dialog is shown inside the using block because it receives the open
                // XpsDocument, which is disposed as soon as the block ends.
                using (XpsDocument doc = new XpsDocument(path_printXSP + "\\out.xps", System.IO.FileAccess.ReadWrite))
                {
                    XpsDocumentWriter xpsdw = XpsDocument.CreateXpsDocumentWriter(doc);
                    System.Windows.Documents.Serialization.SerializerWriterCollator collator = xpsdw.CreateVisualsCollator();
                    collator.BeginBatchWrite();
                    // The visual is serialised between BeginBatchWrite and EndBatchWrite through
                    // the collator, as one batch.
                    collator.Write(this.gridToPrint_Vertical);     // -> xpsへ書き出し
                    collator.EndBatchWrite();
                    //印刷画面を表示
                    (new PrintDialog_ResultPage(doc)).ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // The exception message and stack trace are logged at Normal level; the user sees
                // no message.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                this.IsEnabled = true;
            }
            this.btnClose_Click(null, null);
        }
        #endregion


        #region "画面配置を戻す"
        /// <summary>
        /// スレッド開始前の画面設定を保存
        /// </summary>
        public void SaveOriginalValues()
        {
            // Rules for the saved screen types. View 1 takes player 1's type unless link mode is
            // on with numLinkModo 2, in which case it takes player 2's. View 2 takes player 2's
            // type unless link mode is on with numLinkModo 1, in which case it takes player 1's.
            // Whichever player is picked, the live type is used instead when that player's control
            // is null.
            ushort[] AnglesValues = null;
            //1画面表示
            //3D表示で開いた場合
            if (WorkSpace.workSpace_view1_3D != null)
            {
                // Angles are read only when the 3D view exists; the first two values from
                // GetAnglesValues are stored as X and Y.
                AnglesValues = (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).GetAnglesValues();
                this.originalAngleX = AnglesValues[0];
                this.originalAngleY = AnglesValues[1];
            }

            //再生
            if (WorkSpace.LinkModo == false || WorkSpace.numLinkModo != 2)
            {
                //再生Player1
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    this.originalScreenType = WorkSpace.screen1_Player1_Type;
                }
                //Live
                else { this.originalScreenType = WorkSpace.screen1_Live_Type; }
            }
            //連動
            else
            {
                //再生Player2
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    this.originalScreenType = WorkSpace.screen1_Player2_Type;
                }
                //Live
                else
                {
                    this.originalScreenType = WorkSpace.screen1_Live_Type;
                }
            }


            //2画面表示
            if (WorkSpace.workSpace_view2_3D != null)
            {
                // View 2's angles follow the same rule: they are read only when its 3D view exists
                // and otherwise stay 0.
                AnglesValues = (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).GetAnglesValues();
                this.originalAngleX2 = AnglesValues[0];
                this.originalAngleY2 = AnglesValues[1];
            }

            //再生
            if (WorkSpace.LinkModo == false || WorkSpace.numLinkModo != 1)
            {
                //再生Player2
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    this.originalScreenType2 = WorkSpace.screen2_Player2_Type;
                }
                //Live
                else { this.originalScreenType2 = WorkSpace.screen2_Live_Type; }
            }
            //連動
            else
            {
                //再生Player1
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    this.originalScreenType2 = WorkSpace.screen2_Player1_Type;
                }
                //Live
                else
                {
                    this.originalScreenType2 = WorkSpace.screen2_Live_Type;
                }
            }
        }

        /// <summary>
        /// 元の画面設定に戻す
        /// </summary>
        private void BackToOriginalScreenState()
        {
            // Runs on the workspace dispatcher. Each view is switched back according to its saved
            // type, and for _3D the saved angles are passed as well. A saved type other than
            // VIDEO_COLOR, DEPTH_COLOR or _3D leaves that view as it is.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (this.originalScreenType == WorkSpace.ScreenType.VIDEO_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                }
                else if (this.originalScreenType == WorkSpace.ScreenType.DEPTH_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();
                }
                else if (this.originalScreenType == WorkSpace.ScreenType._3D)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(this.originalAngleX, this.originalAngleY, true);
                }

                if (this.originalScreenType2 == WorkSpace.ScreenType.VIDEO_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();
                }
                else if (this.originalScreenType2 == WorkSpace.ScreenType.DEPTH_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();
                }
                else if (this.originalScreenType2 == WorkSpace.ScreenType._3D)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(this.originalAngleX2, this.originalAngleY2, true);
                }
            }));
        }
        #endregion




        //立位姿勢の比較画像を取得
        private void Get_ComparativeImage_StandUp()
        {
            //Lengthよりも算出されたExerciseNumberが大きい場合はMethodを終了する
            if (folderCoursePath_Content.Length <= exerciseNumber_FrontSnap) { return; }
            //Skipファイルがあった場合処理を修了する
            if (System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_FrontSnap] + "\\SKIP")) { return; }


            ///画像取得のための立位正面を再生
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // IsVideoCharged is cleared before the file is selected, so the wait below only
                // ends once this recording has loaded and not on a flag left over from the
                // previous one. If player 1 does not exist yet, the flag is left alone.
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                }
                // SelectedItem is set to the exercise index before the folder is passed to view
                // menu 1's Force_SendPlayFileSlected.
                DRABEVEL.CourseResult.CourseResultHelper.SelectedItem = exerciseNumber_FrontSnap;
                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FrontSnap], DRABEVEL.CourseResult.CourseResultHelper.CourseResult_title);
            }));

            // Polls every 10 ms, calling DoEvents, until player 1 exists and reports
            // IsVideoCharged. Seeing the abort flag ends the whole capture early.
            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            ///前回の立位正面を再生

            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    WorkSpace.workSpace_playerControl2.IsVideoCharged = false;
                }
                WorkSpace.workSpace_View_Menu2.Force_SendPlayFileSlected(this.folderCoursePath_Content_Before[exerciseNumber_FrontSnap], DRABEVEL.CourseResult.CourseResultHelper.CourseResult_title);
            }
            ));

            // The earlier run's folder for the same exercise goes to view menu 2, with the same
            // clear-then-wait handshake on player 2.
            while (WorkSpace.workSpace_playerControl2 == null || !WorkSpace.workSpace_playerControl2.IsVideoCharged)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            ///カラービューから3D画像に変更
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // Both views switch to 3D with angle arguments 270 and 0. The two waits below hold
                // until each 3D view exists and reports IsToolPanelActive, because the tool panel
                // calls that follow cast those views directly.
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(270, 0, true);
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                System.Threading.Thread.Sleep(100);
            }));

            while (WorkSpace.workSpace_view1_3D as WorkSpace_3DView == null || !(WorkSpace.workSpace_view1_3D as WorkSpace_3DView).IsToolPanelActive)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            while (WorkSpace.workSpace_view2_3D as WorkSpace_3DView == null || !(WorkSpace.workSpace_view2_3D as WorkSpace_3DView).IsToolPanelActive)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }


            //この時点で待機する
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            // Handshake with PrintDialog: both flags are raised, and the thread waits until other
            // code has lowered both. No image is read after this first handshake; it only holds
            // the thread before the tool panels are saved and changed.
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            //カラーと3Dスクリーンの設定値を待避
            (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_KeepValues();
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_KeepValues();
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KeepValues();

            //3Dスクリーンの表示設定を変更
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_BoneSelect(1);
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(0);
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false);
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_FusionSelect(true);
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_BoneSelect(1);
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(0);
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false);

            //wait 500ms
            System.Threading.Thread.Sleep(500);

            //正面立位画像の取得
            //方向を正面に変更
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // The tool panels have now been saved, and both views' display options set: bone
                // 1, depth 0, Kagami off, with Fusion on for view 1. Both views turn to angle 0, 0
                // for the front capture.
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(00, 0, true);
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(00, 0, true);
                System.Threading.Thread.Sleep(100);
            }));

            //Get Front3D ImageFusion
            // Fusionポイントを設定
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).Set_FusionPoint(JointType.SpineBase);

            //Print Image Flag ON &画像がnullである
            PrintDialog.GetImage_Flag = true;
            // Set_FusionPoint and the flag handshake run twice in a row. Only the value of
            // PrintDialog.Front3DImage after the second handshake is read below.
            PrintDialog.GetFront3DImage_Flag1 = true;
            
            while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            // Fusionポイントを設定
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).Set_FusionPoint(JointType.SpineBase);

            //Print Image Flag ON &画像がnullである
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag1 = true;

            while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            //サイズ変更
            _3DImage_Front = PrintDialog.Front3DImage;
            // Keeps the middle half of the width and drops 28 pixels at the top and bottom. For a
            // 640×480 capture, xWidth is 160 and the rectangle is x 160, y 28, width 320, height
            // 424. The cast requires Front3DImage to be a BitmapImage.
            int xWidth = (int)_3DImage_Front.Width / 4;
            _3DImage_Front = new CroppedBitmap((BitmapImage)_3DImage_Front,
                                                new Int32Rect(xWidth,
                                                                28,
                                                                (int)_3DImage_Front.Width - (xWidth * 2),
                                                                (int)_3DImage_Front.Height - 56));
            // Freezing the bitmap lets the UI thread use it; the UI thread then assigns it to
            // img_front_2.
            _3DImage_Front.Freeze();

            if (this._3DImage_Front != null)
            {
                //スレッドセーフアクセス
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this.img_front_2.Source = this._3DImage_Front;
                    System.Windows.Forms.Application.DoEvents();
                }));
            }

            //3D_側方画像
            //方向を側方に変更
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // Both views turn to angle 90, 0 for the side capture, which repeats the double
                // fusion-and-handshake sequence.
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(90, 0, true);
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                System.Threading.Thread.Sleep(100);
            }));

            // Fusionポイントを設定
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).Set_FusionPoint(JointType.SpineBase);

            //Print Image Flag ON &画像がnullである
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag1 = true;

            while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            // Fusionポイントを設定
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).Set_FusionPoint(JointType.SpineBase);

            //Print Image Flag ON &画像がnullである
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag1 = true;

            while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            // The side image gets the same middle-half crop and is shown in img_front_3_2.
            _3DImage_Lateral = PrintDialog.Front3DImage;

            xWidth = (int)_3DImage_Lateral.Width / 4;
            _3DImage_Lateral = new CroppedBitmap((BitmapImage)_3DImage_Lateral,
                                                new Int32Rect(xWidth,
                                                                28,
                                                                (int)_3DImage_Lateral.Width - (xWidth * 2),
                                                                (int)_3DImage_Lateral.Height - 56));
            _3DImage_Lateral.Freeze();
            // Once the side image is shown, the tool panel values saved before the captures are
            // restored on the colour view and both 3D views.
            if (this._3DImage_Lateral != null)
            {
                //スレッドセーフアクセス
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this.img_front_3_2.Source = this._3DImage_Lateral;
                    System.Windows.Forms.Application.DoEvents();
                }));
            }

            //カラーと3Dスクリーンの設定値を復旧
            (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_RestoreValues();
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_RestoreValues();
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_RestoreValues();



        }

        //挙上姿勢の比較画像を取得
        private void Get_ComparativeImage_Banzai()
        {
            //Lengthよりも算出されたExerciseNumberが大きい場合はMethodを終了する
            if (folderCoursePath_Content.Length <= exerciseNumber_Banzai) { return; }
            //Skipファイルがあった場合処理を修了する
            if (System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_Banzai] + "\\SKIP")) { return; }


            ///画像取得のための挙上側方を再生
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // Same clear-then-select handshake as the front-standing capture, with
                // SelectedItem set to the raised-arm index.
                WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                DRABEVEL.CourseResult.CourseResultHelper.SelectedItem = exerciseNumber_Banzai;
                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Banzai], DRABEVEL.CourseResult.CourseResultHelper.CourseResult_title);
            }));


            // Besides waiting for the video, this also waits until
            // MeasureHelper.measureControlPlay1 is set, because the next step casts it to the
            // raised-arm measurement type.
            while (WorkSpace.workSpace_playerControl1 == null
            || !WorkSpace.workSpace_playerControl1.IsVideoCharged
            || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            long numFrameToMove;

            // RecordMaxScore is called with the current run's folder, and the static BestFrame is
            // then read as the target frame. A value of -1, or one past Max_NumFrame, falls back
            // to Max_NumFrame. For example, BestFrame 85 with Max_NumFrame 300 gives 85, and
            // BestFrame -1 gives 300.
            try
            {
                ///挙上側方の最大値を記録
                ((DRABEVEL.Measure.所作美RangeOfMotion_側方挙上)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).RecordMaxScore(folderCoursePath_Content[exerciseNumber_Banzai]);

                //画角を抜けていたらMAXFRAMEを指定
                numFrameToMove = DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame != -1 && DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame <= WorkSpace.workSpace_playerControl1.Max_NumFrame ?
                    DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame : WorkSpace.workSpace_playerControl1.Max_NumFrame;
            }
            catch
            {
                // Any exception, including measureControlPlay1 being of another type, also falls
                // back to the last frame.
                numFrameToMove = WorkSpace.workSpace_playerControl1.Max_NumFrame;
            }

            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                WorkSpace.workSpace_playerControl1.GoToFrame(numFrameToMove);
            }));

            // The loop ends only when NumFrame equals the target exactly or the abort flag is set.
            while (WorkSpace.workSpace_playerControl1.NumFrame != numFrameToMove)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            //前回の挙上側方を再生

            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    WorkSpace.workSpace_playerControl2.IsVideoCharged = false;
                }
                // The earlier run goes to player 2, which goes through the same wait,
                // RecordMaxScore call and frame choice against its own Max_NumFrame.
                WorkSpace.workSpace_View_Menu2.Force_SendPlayFileSlected(this.folderCoursePath_Content_Before[exerciseNumber_Banzai], DRABEVEL.CourseResult.CourseResultHelper.CourseResult_title);
            }
            ));


            while (WorkSpace.workSpace_playerControl2 == null
            || !WorkSpace.workSpace_playerControl2.IsVideoCharged
            || DRABEVEL.Measure.MeasureHelper.measureControlPlay2 == null)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            // BestFrame is static, so the value read here is whatever is left after RecordMaxScore
            // runs on the earlier run's folder.
            try
            {
                ((DRABEVEL.Measure.所作美RangeOfMotion_側方挙上)DRABEVEL.Measure.MeasureHelper.measureControlPlay2).RecordMaxScore(folderCoursePath_Content_Before[exerciseNumber_Banzai]);

                //画角を抜けていたらMAXFRAMEを指定
                numFrameToMove = DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame != -1 && DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame <= WorkSpace.workSpace_playerControl2.Max_NumFrame ?
                    DRABEVEL.Measure.所作美RangeOfMotion_側方挙上.BestFrame : WorkSpace.workSpace_playerControl2.Max_NumFrame;
            }
            catch
            {
                numFrameToMove = WorkSpace.workSpace_playerControl2.Max_NumFrame;
            }

            WorkSpace.workSpace_playerControl2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                WorkSpace.workSpace_playerControl2.GoToFrame(numFrameToMove);
            }));

            while (WorkSpace.workSpace_playerControl2.NumFrame != numFrameToMove)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            ///カラービューから3D画像に変更
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // From here the sequence matches the front-standing capture: 3D at 270, 0, wait
                // for both tool panels, the PrintDialog handshake, saving and setting the tool
                // panels, then the front and side captures.
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(270, 0, true);
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                System.Threading.Thread.Sleep(100);
            }));

            while (WorkSpace.workSpace_view1_3D as WorkSpace_3DView == null || !(WorkSpace.workSpace_view1_3D as WorkSpace_3DView).IsToolPanelActive)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }
            while (WorkSpace.workSpace_view2_3D as WorkSpace_3DView == null || !(WorkSpace.workSpace_view2_3D as WorkSpace_3DView).IsToolPanelActive)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            //この時点で待機する
            PrintDialog.GetImage_Flag = true;
            // As in the front-standing capture, this first handshake only holds the thread before
            // the tool panels are changed.
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            //カラーと3Dスクリーンの設定値を待避
            (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_KeepValues();
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_KeepValues();
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KeepValues();
            
            //3Dスクリーンの表示設定を変更
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_BoneSelect(1);
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(0);
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false);
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_FusionSelect(true);
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_BoneSelect(1);
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(0);
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false);

            //wait 500ms
            System.Threading.Thread.Sleep(500);

            //正面画像の取得
            //方向を正面に変更
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // Both views turn to angle 0, 0 for the raised-arm front capture.
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(00, 0, true);
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(00, 0, true);
                System.Threading.Thread.Sleep(100);
            }));

            //Get Front3D ImageFusion
            // Fusionポイントを設定
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).Set_FusionPoint(JointType.SpineBase);

            //Print Image Flag ON &画像がnullである
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag1 = true;

            while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            // Fusionポイントを設定
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).Set_FusionPoint(JointType.SpineBase);

            //Print Image Flag ON &画像がnullである
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag1 = true;

            while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            //サイズ変更
            _3DImageF_Banzai = PrintDialog.Front3DImage;
            // Same middle-half crop as the other front captures; the result goes to img_banzai_1.
            int xWidth = (int)_3DImageF_Banzai.Width / 4;
            _3DImageF_Banzai = new CroppedBitmap((BitmapImage)_3DImageF_Banzai,
                                                new Int32Rect(xWidth,
                                                                28,
                                                                (int)_3DImageF_Banzai.Width - (xWidth * 2),
                                                                (int)_3DImageF_Banzai.Height - 56));
            _3DImageF_Banzai.Freeze();

            if (this._3DImageF_Banzai != null)
            {
                //スレッドセーフアクセス
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this.img_banzai_1.Source = this._3DImageF_Banzai;
                    System.Windows.Forms.Application.DoEvents();
                }));
            }


            //3D_側方画像
            //方向を側方に変更
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // Both views turn to angle 90, 0 for the raised-arm side capture.
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(90, 0, true);
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                System.Threading.Thread.Sleep(100);
            }));

            // Fusionポイントを設定
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).Set_FusionPoint(JointType.SpineBase);

            //Print Image Flag ON &画像がnullである
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag1 = true;

            while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            // Fusionポイントを設定
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).Set_FusionPoint(JointType.SpineBase);

            //Print Image Flag ON &画像がnullである
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag1 = true;

            while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            // The side image is cropped the same way and goes to img_banzai_2_2, after which the
            // saved tool panel values are restored on all three views.
            _3DImageL_Banzai = PrintDialog.Front3DImage;

            xWidth = (int)_3DImageL_Banzai.Width / 4;
            _3DImageL_Banzai = new CroppedBitmap((BitmapImage)_3DImageL_Banzai,
                                                new Int32Rect(xWidth,
                                                                28,
                                                                (int)_3DImageL_Banzai.Width - (xWidth * 2),
                                                                (int)_3DImageL_Banzai.Height - 56));
            _3DImageL_Banzai.Freeze();
            if (this._3DImageL_Banzai != null)
            {
                //スレッドセーフアクセス
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this.img_banzai_2_2.Source = this._3DImageL_Banzai;
                    System.Windows.Forms.Application.DoEvents();
                }));
            }

            //カラーと3Dスクリーンの設定値を復旧
            (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_RestoreValues();
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_RestoreValues();
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_RestoreValues();
        }


        //スクワット姿勢の比較画像を取得
        private void Get_ComparativeImage_Squat()
        {
            //Lengthよりも算出されたExerciseNumberが大きい場合はMethodを終了する
            if (folderCoursePath_Content.Length <= exerciseNumber_Squat) { return; }
            //Skipファイルがあった場合処理を修了する
            if (System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_Squat] + "\\SKIP")) { return; }


            ///画像取得のためのスクワットを再生
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // Same load handshake, this time for the squat folder in view 1.
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                }
                DRABEVEL.CourseResult.CourseResultHelper.SelectedItem = exerciseNumber_Squat;
                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_Squat], DRABEVEL.CourseResult.CourseResultHelper.CourseResult_title);
            }));


            // The wait also requires the squat measurement control to report IsAnalized. After
            // that, the current run's squat score file is read into recordInfo to find the frame
            // to show.
            while (WorkSpace.workSpace_playerControl1 == null
                || !WorkSpace.workSpace_playerControl1.IsVideoCharged
                || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null
                || !((DRABEVEL.Measure.姿勢計測Basicコース.スクワット)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).IsAnalized)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            //最小値位置を算出
            this.GetResult_Squat(System.IO.Path.Combine(this.folderCoursePath_Content[exerciseNumber_Squat], "スクワット_score.csv"));

            ///スクワット再生

            if (WorkSpace.workSpace_playerControl1 != null)
            {

                //左右どちらか小さい方を選択
                long numFrameToMove = recordInfo.kneeLeft_Min < recordInfo.kneeRight_Min ?
                            recordInfo.kneeLeft_Min_Frame : recordInfo.kneeRight_Min_Frame;
                // Chooses the _Min_Frame of the knee with the lower _Min value; a tie goes to the
                // right knee. The result is clamped to Max_NumFrame. For example, kneeLeft_Min 70
                // at frame 140 and kneeRight_Min 75 at frame 150 give 140, and a frame of 400 with
                // Max_NumFrame 300 gives 300. Player 1 is moved only when it exists.
                if (numFrameToMove > WorkSpace.workSpace_playerControl1.Max_NumFrame) numFrameToMove = WorkSpace.workSpace_playerControl1.Max_NumFrame;
                WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    WorkSpace.workSpace_playerControl1.GoToFrame(numFrameToMove);
                }));

                while (WorkSpace.workSpace_playerControl1.NumFrame != numFrameToMove)
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish) { return; }
                }
            }



            //前回のスクワットを再生
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    WorkSpace.workSpace_playerControl2.IsVideoCharged = false;
                }
                // The earlier run is loaded into player 2. Its score file is then read into the
                // same recordInfo, overwriting the current run's values.
                WorkSpace.workSpace_View_Menu2.Force_SendPlayFileSlected(this.folderCoursePath_Content_Before[exerciseNumber_Squat], DRABEVEL.CourseResult.CourseResultHelper.CourseResult_title);
            }
            ));

            while (WorkSpace.workSpace_playerControl2 == null
                || !WorkSpace.workSpace_playerControl2.IsVideoCharged
                || DRABEVEL.Measure.MeasureHelper.measureControlPlay2 == null
                || !((DRABEVEL.Measure.姿勢計測Basicコース.スクワット)DRABEVEL.Measure.MeasureHelper.measureControlPlay2).IsAnalized)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            //最小値位置を算出
            this.GetResult_Squat(System.IO.Path.Combine(this.folderCoursePath_Content_Before[exerciseNumber_Squat], "スクワット_score.csv"));

            // Same knee-based frame choice as for player 1, clamped to player 2's Max_NumFrame.
            if (WorkSpace.workSpace_playerControl2 != null)
            {
                //左右どちらか小さい方を選択
                long numFrameToMove = recordInfo.kneeLeft_Min < recordInfo.kneeRight_Min ?
                            recordInfo.kneeLeft_Min_Frame : recordInfo.kneeRight_Min_Frame;
                if (numFrameToMove > WorkSpace.workSpace_playerControl2.Max_NumFrame) numFrameToMove = WorkSpace.workSpace_playerControl2.Max_NumFrame;
                WorkSpace.workSpace_playerControl2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    WorkSpace.workSpace_playerControl2.GoToFrame(numFrameToMove);
                }));

                while (WorkSpace.workSpace_playerControl2.NumFrame != numFrameToMove)
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish) { return; }
                }
            }

            ///カラービューから3D画像に変更
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(270, 0, true);
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                System.Threading.Thread.Sleep(100);
            }));

            while (WorkSpace.workSpace_view1_3D as WorkSpace_3DView == null || !(WorkSpace.workSpace_view1_3D as WorkSpace_3DView).IsToolPanelActive)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }
            while (WorkSpace.workSpace_view2_3D as WorkSpace_3DView == null || !(WorkSpace.workSpace_view2_3D as WorkSpace_3DView).IsToolPanelActive)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            //この時点で待機する
            PrintDialog.GetImage_Flag = true;
            // Only view 1's tool panels are saved, changed and later restored in this capture;
            // view 2 keeps the settings it has.
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            //カラーと3Dスクリーンの設定値を待避
            (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_KeepValues();
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_KeepValues();

            //3Dスクリーンの表示設定を変更
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_BoneSelect(1);
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(0);
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false);
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_FusionSelect(true);

            //wait 500ms
            System.Threading.Thread.Sleep(500);

            //連動モードを切り替え
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // Player 1's link-mode button handler is invoked on the workspace dispatcher
                // before the front and side captures. After this point only view 1 is turned.
                WorkSpace.workSpace_playerControl1.btLinkModo_Click(null,null);
                System.Threading.Thread.Sleep(100);

            }));
            ///正面画像の取得
            //方向を正面に変更
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // Front capture at angle 0, 0, using the same double fusion-and-handshake. The
                // middle-half crop goes to img_squat_2_1.
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(00, 0, true);
                System.Threading.Thread.Sleep(100);
            }));

            //Get Front3D ImageFusion
            // Fusionポイントを設定
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).Set_FusionPoint(JointType.SpineBase);

            //Print Image Flag ON &画像がnullである
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag1 = true;
            
            while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            // Fusionポイントを設定
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).Set_FusionPoint(JointType.SpineBase);

            //Print Image Flag ON &画像がnullである
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag1 = true;
            
            while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            //サイズ変更
            _3DImage_Last_F = PrintDialog.Front3DImage;
            int xWidth = (int)_3DImage_Last_F.Width / 4;
            _3DImage_Last_F = new CroppedBitmap((BitmapImage)_3DImage_Last_F,
                                                new Int32Rect(xWidth,
                                                                28,
                                                                (int)_3DImage_Last_F.Width - (xWidth * 2),
                                                                (int)_3DImage_Last_F.Height - 56));
            _3DImage_Last_F.Freeze();

            if (this._3DImage_Last_F != null)
            {
                //スレッドセーフアクセス
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this.img_squat_2_1.Source = this._3DImage_Last_F;
                    System.Windows.Forms.Application.DoEvents();
                }));
            }

            //3D_側方画像
            //方向を側方に変更
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // Side capture at angle 90, 0, again on view 1 only.
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(90, 0, true);
                System.Threading.Thread.Sleep(100);
            }));

            // Fusionポイントを設定
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).Set_FusionPoint(JointType.SpineBase);

            //Print Image Flag ON &画像がnullである
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag1 = true;

            while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            // Fusionポイントを設定
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).Set_FusionPoint(JointType.SpineBase);

            //Print Image Flag ON &画像がnullである
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag1 = true;

            while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }

            _3DImage_Last_L = PrintDialog.Front3DImage;

            // The squat side image uses a different crop. xWidth is a sixth of the width; the crop
            // drops the left two sixths and the right sixth, plus 28 pixels at the top and bottom.
            // For 640×480, xWidth is 106 and the rectangle is x 212, y 28, width 322, height 424.
            xWidth = (int)_3DImage_Last_L.Width / 6;
            _3DImage_Last_L = new CroppedBitmap((BitmapImage)_3DImage_Last_L,
                                                new Int32Rect(xWidth * 2,
                                                                28,
                                                                (int)_3DImage_Last_L.Width - (xWidth * 3),
                                                                (int)_3DImage_Last_L.Height - 56));
            _3DImage_Last_L.Freeze();
            if (this._3DImage_Last_L != null)
            {
                //スレッドセーフアクセス
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    // Shown in img_squat_2_2. After this only view 1's colour and 3D tool panel
                    // values are restored, matching the two views saved for this capture.
                    this.img_squat_2_2.Source = this._3DImage_Last_L;
                    System.Windows.Forms.Application.DoEvents();
                }));
            }
            //カラーと3Dスクリーンの設定値を復旧
            (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_RestoreValues();
            (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).ToolPanel_RestoreValues();

        }
    }
}
