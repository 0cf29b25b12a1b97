/*
 * Builds and shows a two-page result report for an ankle course whose folder holds one subfolder
 * per exercise, and can print that report. The constructor records the current workspace view
 * state and reads Comment.txt and the subfolder list. Window_Loaded fills in the header fields,
 * then starts a background thread that replays each exercise's recorded body and marker files
 * frame by frame, tracks angle extremes and captures 3D snapshots. That thread shares the
 * measurement fields with the UI delegates that display each result right after each analysis. A
 * two-minute timer and the wait dialog's cancel button can both raise controlTime_ForceFinish,
 * which the analysis loops poll so they can stop early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Documents.Serialization;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Kinect;
using System.Linq;
using System.Xml.Linq;
using System.Diagnostics;
using DRABEVEL.Measure.IRSS;
using DRABEVEL.Measure;
using OpenTK;
using DRABEVEL.Lib;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_足首コース.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_足首コース : Window
    {
        /// <summary>
        /// Root folder of the course. Its subfolders hold the per-exercise recordings, and out.xps
        /// is written here when printing.
        /// </summary>
        private String folderCoursePath;
        private String fileComment;
        /// <summary>
        /// Each of these receives the score.csv path that GetResult_足首クルクル finds for its exercise.
        /// Nothing else in this class reads them.
        /// </summary>
        private String scoreExercisePath_足首底屈背屈;
        private String scoreExercisePath_足首クルクル内回り;
        private String scoreExercisePath_足首クルクル外回り;
        /// <summary>
        /// Index into folderCoursePath_Content for each exercise: 0, 1 and 2. The same number picks
        /// the subfolder, its SKIP marker and the image fields that receive its snapshots.
        /// </summary>
        private Byte exerciseNumber_足首底屈背屈 = 0;
        private Byte exerciseNumber_足首クルクル内回り = 1;
        private Byte exerciseNumber_足首クルクル外回り = 2;
        /// <summary>
        /// Stays an empty array unless Comment.txt exists and is read without error. In that case
        /// every per-exercise step in Window_Loaded is skipped, because each one first checks
        /// Length against the exercise index.
        /// </summary>
        private String[] folderCoursePath_Content = new String[0];
        /// <summary>
        /// Screen types and 3D camera angles captured by SaveOriginalValues and replayed by
        /// BackToOriginalScreenState. The angle fields stay 0 when the matching 3D view is null.
        /// </summary>
        private WorkSpace.ScreenType originalScreenType;
        private UInt16 originalAngleX;
        private UInt16 originalAngleY;
        private WorkSpace.ScreenType originalScreenType2;
        private UInt16 originalAngleX2;
        private UInt16 originalAngleY2;

        /// <summary>
        /// Snapshots what views 1 and 2 show, so the analysis can switch views freely and the
        /// window can put them back afterwards. It must run before any view is changed, which is
        /// why the constructor calls it first.
        /// </summary>
        public void SaveOriginalValues()
        {
            UInt16[] currentValues;
            // The X and Y angles are read only when a 3D view object exists. Otherwise the
            // previous field values remain.
            if (WorkSpace.workSpace_view1_3D != null)
            {
                currentValues = (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).GetAnglesValues();
                originalAngleX = currentValues[0];
                originalAngleY = currentValues[1];
            }

            // Without link mode, or in link mode with any number other than 2, view 1 reports
            // player 1's screen type. It falls back to the live type when there is no player
            // control 1. In link mode 2 it reports player 2's type instead.
            if (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2)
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

            // Mirror of the view-1 logic. Here link mode 1 makes view 2 report player 1's screen
            // type, and every other case reports player 2's type or the live type.
            if (WorkSpace.workSpace_view2_3D != null)
            {
                currentValues = (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).GetAnglesValues();
                originalAngleX2 = currentValues[0];
                originalAngleY2 = currentValues[1];
            }

            if (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1)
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

        /// <summary>
        /// Created together with the window, so its Tick is raised on this window's UI thread. It
        /// serves as a two-minute watchdog for the analysis thread.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer =
            new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Course title shown in both page headers. Window_Loaded also checks its first character
        /// to decide the inner/outer labels.
        /// </summary>
        String title;
        /// <summary>
        /// The course-result flag is raised before anything else. The original view state is saved
        /// before data binding and InitializeComponent. The tool panel is hidden for the window's
        /// whole lifetime, and Window_Closing shows it again.
        /// </summary>
        public CourseResult_足首コース(String folderCoursePath, String title)
        {
            CourseResultHelper.CreatingCourseResultScreen = true;
            this.title = title;
            SaveOriginalValues();
            MainWindow.ChargeDataBinding(this);
            InitializeComponent();
            WorkSpace.NotShow_ToolPanel = true;

            this.folderCoursePath = folderCoursePath;

            // Comment.txt controls both the comment text and whether subfolders are listed. Any
            // read error is logged at debug level and leaves folderCoursePath_Content empty.
            String p = Path.Combine(folderCoursePath, "Comment.txt");
            if (File.Exists(p))
            {
                try
                {
                    TextReader tr = new StreamReader(p);
                    fileComment = tr.ReadToEnd();
                    tr.Close();
                    // The subfolder list comes from Directory.GetDirectories. The exercise numbers
                    // index this array directly.
                    folderCoursePath_Content = Directory.GetDirectories(folderCoursePath);
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }

        /// <summary>
        /// Snapshots produced on the analysis thread by the GetImages_ methods. They are frozen
        /// there so the UI delegates in Window_Loaded can assign them to the Image controls.
        /// </summary>
        private ImageSource _3DImage_１_Lateral,
                            _3DImage_2_Top_Punta, _3DImage_2_Top_Tacon,
                            _3DImage_3_Top_Punta, _3DImage_3_Top_Tacon;

        /// <summary>
        /// Sets up the page synchronously and then hands the slow replay work to a background
        /// thread. Both windows are disabled until that thread, the cancel path or the timer turns
        /// them back on.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Cleared again only in Window_Closed, so sub-screen refreshes stay blocked for as
            // long as this window exists.
            SubScreen_Helper.BlockRefresh = true;
            // Loaded runs on this window's own thread, so this Invoke executes the delegate
            // immediately, before the wait dialog is created.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate
            {
                String fileCommentCodeCut = "";
                try
                {
                    // Keeps only the text after the last ']'. For example, "[A01]Pain on walking"
                    // becomes "Pain on walking". With no ']', LastIndexOf gives -1, so nothing is
                    // removed. A null fileComment (no Comment.txt) throws, and the catch leaves
                    // the cut text empty.
                    fileCommentCodeCut = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
                    fileCommentCodeCut = fileCommentCodeCut.Replace(@"\r\n?|\n", "");
                    if (fileCommentCodeCut != "")
                    {
                        txt_comment.Text = fileCommentCodeCut;
                    }
                }
                catch
                {
                    fileCommentCodeCut = "";
                }
                txt_patientCode.Text = "コードNo " + WorkSpace.myPatient.Code;
                txt_patientCode2.Text = "コードNo " + WorkSpace.myPatient.Code;
                if (fileCommentCodeCut != "")
                {
                    txt_comment.Text = fileCommentCodeCut;
                }

                String date = "";
                try
                {
                    txt_CourseName.Text = txt_CourseName2.Text = title;

                    // Uses the first 14 characters of the folder name. Characters 0–3, 4–5 and 6–7
                    // become the date parts, and 9–10 and 12–13 become the hour and minute;
                    // characters 8 and 11 are skipped. A name shorter than 14 characters throws,
                    // and the catch leaves the date labels unchanged.
                    date = Path.GetFileName(folderCoursePath).Substring(0, 14);
                    if (date != "")
                        txt_date2.Text = txt_date.Text =
                            "計測日時　" + date.Substring(0, 4) + "/" +
                                  date.Substring(4, 2) + "/" +
                                  date.Substring(6, 2) + "　" +
                                  date.Substring(9, 2) + ":" +
                                  date.Substring(12, 2);
                    else
                        txt_date2.Text = txt_date.Text = "計測日時　ー/ー/ー";
                    // For titles starting with 左, the R and L columns are labelled 内 and 外.
                    // Otherwise they keep the text set in the XAML.
                    if (title.StartsWith("左"))
                    {
                        txt_IO_R_1.Text = "内";
                        txt_IO_L_1.Text = "外";
                        txt_IO_R_2.Text = "内";
                        txt_IO_L_2.Text = "外";
                        txt_IO_R_3.Text = "内";
                        txt_IO_L_3.Text = "外";
                        txt_IO_R_4.Text = "内";
                        txt_IO_L_4.Text = "外";
                    }
                }
                catch
                {
                    date = "";
                }

                // The QR code encodes the patient code together with the course folder name.
                ImageSource qrImage = QR_Reader_Helper.GenerateQRCode(
                    QR_Reader_Helper.GenerateQRCodeInfo_Version1(
                        WorkSpace.myPatient.Code, Path.GetFileName(folderCoursePath)));
                this.img_QR.Source = qrImage;
            }));

            // The wait dialog is owned by this window, and its cancel button routes to
            // WaitDialog_sendCancelPressed.
            waitDialog = new WaitDialog(true);
            waitDialog.sendCancelPressed += WaitDialog_sendCancelPressed;
            waitDialog.Owner = this;

            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // TimeSpan(0, 2, 0) is two minutes. If the thread has not stopped the timer by then,
            // dispatcherTimer_Tick forces the run to finish.
            dispatcherTimer.Interval = new TimeSpan(0, 2, 0);
            dispatcherTimer.Start();

            // Both this window and the main window are disabled so no view can be switched by hand
            // while the analysis drives the workspace.
            IsEnabled = false;
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate
            {
                MainWindow.myMainWindows.IsEnabled = false;
            }));

            // The original bone colours are kept so the three exit paths (thread end, cancel and
            // timer) can restore them.
            boneColor_Live_OriginalValue = MainWindow.boneColor_Live;
            boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
            boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;

            // White bones are changed to DarkGray because the 3D background is set to WhiteSmoke
            // next, and white would barely stand out against it. Black is restored on every exit
            // path.
            if (MainWindow.boneColor_Live == System.Drawing.Color.White)
                MainWindow.boneColor_Live = System.Drawing.Color.DarkGray;
            if (MainWindow.boneColor_Play1 == System.Drawing.Color.White)
                MainWindow.boneColor_Play1 = System.Drawing.Color.DarkGray;
            if (MainWindow.boneColor_Play2 == System.Drawing.Color.White)
                MainWindow.boneColor_Play2 = System.Drawing.Color.DarkGray;

            OpenTK_Body.Background = System.Drawing.Color.WhiteSmoke;

            // Runs the exercises in the order inner circle (1), outer circle (2), then
            // plantar/dorsal flexion (0). Each analysis overwrites the shared result fields, so
            // each UI delegate must be invoked before the next analysis starts.
            Thread courseAnalizeThread = new Thread(() =>
            {
                // An exercise is analysed only if its subfolder exists, it has no SKIP file, and
                // no forced finish has been requested yet.
                if (folderCoursePath_Content.Length > exerciseNumber_足首クルクル内回り &&
                    !File.Exists(folderCoursePath_Content[exerciseNumber_足首クルクル内回り] + "\\SKIP") &&
                    !controlTime_ForceFinish)
                {
                    Analize_足首クルクル(exerciseNumber_足首クルクル内回り,
                            TrakingView.Top);
                    this.Dispatcher.Invoke(new Action(
                    delegate
                    {
                        img_3D_1_UP.Source = _3DImage_2_Top_Punta;
                        // The labels already hold a caption, so the value is appended. The extents
                        // come from score.csv through GetResult_足首クルクル. For example, up_MaxX 120.4
                        // and up_MinX 80.1 give 40.3, shown as "40mm".
                        txt_MaxXDistant_1_Up.Text += (up_MaxX - up_MinX).ToString("N0") + "mm";
                        txt_MaxZDistant_1_Up.Text += (up_MaxZ - up_MinZ).ToString("N0") + "mm";
                        // The range is max-min. For max 25 and min -15 it shows 40°; for max
                        // 40 and min 10 it shows 30°.
                        txt_angleZ_1.Text += (max_angle_Z - min_angle_Z).ToString("N0") + "°";
                        txt_angleX_1.Text += (max_angle_X - min_angle_X).ToString("N0") + "°";
                    }));
                    // The second pass over the same recording follows the lower marker. Only its
                    // distance extents are shown, because the angle labels were already filled
                    // from the Top pass.
                    Analize_足首クルクル(exerciseNumber_足首クルクル内回り,
                            TrakingView.Down);
                    this.Dispatcher.Invoke(new Action(
                    delegate
                    {
                        img_3D_1_Down.Source = _3DImage_2_Top_Tacon;
                        txt_MaxXDistant_1_Down.Text += (down_MaxX - down_MinX).ToString("N0") + "mm";
                        txt_MaxZDistant_1_Down.Text += (down_MaxZ - down_MinZ).ToString("N0") + "mm";
                    }));
                }

                // Same two-pass Top/Down sequence as above, but for the outer-circle exercise and
                // its own set of labels and images.
                if (folderCoursePath_Content.Length > exerciseNumber_足首クルクル外回り &&
                    !File.Exists(folderCoursePath_Content[exerciseNumber_足首クルクル外回り] + "\\SKIP") &&
                    !controlTime_ForceFinish)
                {
                    Analize_足首クルクル(exerciseNumber_足首クルクル外回り,
                            TrakingView.Top);
                    this.Dispatcher.Invoke(new Action(
                    delegate
                    {
                        img_3D_2_UP.Source = _3DImage_3_Top_Punta;
                        txt_MaxXDistant_2_Up.Text += (up_MaxX - up_MinX).ToString("N0") + "mm";
                        txt_MaxZDistant_2_Up.Text += (up_MaxZ - up_MinZ).ToString("N0") + "mm";
                        txt_angleZ_2.Text += (max_angle_Z - min_angle_Z).ToString("N0") + "°";
                        txt_angleX_2.Text += (max_angle_X - min_angle_X).ToString("N0") + "°";
                    }));
                    Analize_足首クルクル(exerciseNumber_足首クルクル外回り,
                            TrakingView.Down);
                    this.Dispatcher.Invoke(new Action(
                    delegate
                    {
                        img_3D_2_Down.Source = _3DImage_3_Top_Tacon;
                        txt_MaxXDistant_2_Down.Text += (down_MaxX - down_MinX).ToString("N0") + "mm";
                        txt_MaxZDistant_2_Down.Text += (down_MaxZ - down_MinZ).ToString("N0") + "mm";
                    }));
                }

                // Plantar/dorsal flexion is analysed last. Its angle extremes and chart series are
                // filled by Analize_足首底屈背屈 itself, not read from the file.
                if (folderCoursePath_Content.Length > exerciseNumber_足首底屈背屈 &&
                    !File.Exists(folderCoursePath_Content[exerciseNumber_足首底屈背屈] + "\\SKIP") &&
                    !controlTime_ForceFinish)
                {
                    Analize_足首底屈背屈(exerciseNumber_足首底屈背屈);
                    this.Dispatcher.Invoke(new Action(
                    delegate
                    {
                        img_3D_0_Lateral.Source = _3DImage_１_Lateral;

                        txt_MaxZDistant_0_Lateral_Up.Text += (up_MaxZ - up_MinZ).ToString("N0") + "mm";
                        txt_MaxZDistant_0_Lateral_Down.Text += (down_MaxZ - down_MinZ).ToString("N0") + "mm";
                        // The largest signed Z angle is shown as-is.
                        txt_MaxXZAngle_0.Text = max_angle_Z.ToString("N0") + "°";
                        // The minimum is shown as a magnitude. For example, a min_angle_Z of −20
                        // is displayed as "20°".
                        txt_MinXZAngle_0.Text = Math.Abs(min_angle_Z).ToString("N0") + "°";
                        // Total range: with max 30 and min −20 this shows 50°.
                        txt_BackForwardAngle.Text = (max_angle_Z - min_angle_Z).ToString("N0") + "°";
                        chart1.ChartAreas.Add("ChartArea1");
                        chart1.ChartAreas[0].AxisY.Title = "背屈　<——— 角度 ———>　底屈";
                        chart1.ChartAreas[0].AxisY.Interval = 10;
                        // The Y axis runs from −45 to 90 in steps of 10, which sets how far the
                        // plotted angle can go before it leaves the drawing area.
                        chart1.ChartAreas[0].AxisY.Minimum = -45;
                        chart1.ChartAreas[0].AxisY.Maximum = 90;
                        chart1.ChartAreas[0].AxisX.Title = "フレーム";
                        // The X axis starts at player 1's start frame, read when this delegate
                        // runs.
                        chart1.ChartAreas[0].AxisX.Minimum = (long)WorkSpace.workSpace_playerControl1.startFrame;
                        chart1.ChartAreas[0].AxisX.Interval = 10;
                        chart1.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                        chart1.ChartAreas[0].AxisX.LabelStyle.Angle = -90;

                        // serie and serieLine0 are replaced with new objects at the start of
                        // Analize_足首底屈背屈. Adding them here, after that call, attaches the
                        // instances that were actually filled.
                        chart1.Series.Add(serie);
                        chart1.Series.Add(serieLine0);
                    }));
                }

                // This step indexes folderCoursePath_Content[0] and runs only when at least one
                // subfolder exists.
                if (folderCoursePath_Content.Length > 0 &&
                    !File.Exists(folderCoursePath_Content[0] + "\\SKIP"))
                {
                    // Loads the first subfolder back into player 1 so the workspace shows that
                    // recording after the report is built. This step does not check
                    // controlTime_ForceFinish.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                       delegate
                       {
                           CourseResultHelper.SelectedItem = 0;
                           WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                           WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(
                                folderCoursePath_Content[0],
                                CourseResultHelper.CourseResult_title);
                       }));
                }

                // Colours are restored here as well as in the cancel and timer handlers, whichever
                // ends the run first.
                MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
                MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

                OpenTK_Body.Background = System.Drawing.Color.Black;

                dispatcherTimer.Stop();

                // Dispatches to the workspace itself, so it can be called from this background
                // thread. Window_Closing calls it again later.
                BackToOriginalScreenState();

                // The dialog is closed through its own dispatcher because this code runs on the
                // analysis thread.
                waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        waitDialog.Close();
                    }));

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    IsEnabled = true;
                }));

                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
                try
                {
                    MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        // Setting Topmost to true and then straight back to false brings the main
                        // window to the front without leaving it pinned above other windows.
                        // Failures here are ignored.
                        System.Windows.Input.Keyboard.Focus(MainWindow.myMainWindows);
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }));
                }
                catch { }

                // Cleared here, on Window_Closed, and around each score recording inside the
                // analysis methods.
                CourseResultHelper.CreatingCourseResultScreen = false;
                // Must be the last step. The cancel thread waits for this flag before closing the
                // window.
                cancelProcessFinished = true;
            });
            courseAnalizeThread.Start();

            // Show is non-modal, so Loaded returns while the thread keeps working and the dialog's
            // cancel button stays usable.
            waitDialog.Show();
        }

        /// <summary>
        /// Set by the cancel handler or the timer. It is checked before each exercise and inside
        /// every wait loop of the analysis and capture methods, which then return without producing
        /// results.
        /// </summary>
        private bool controlTime_ForceFinish = false;
        private System.Drawing.Color boneColor_Live_OriginalValue;
        private System.Drawing.Color boneColor_Play1_OriginalValue;
        private System.Drawing.Color boneColor_Play2_OriginalValue;

        /// <summary>
        /// Set only at the very end of the analysis thread. WaitDialog_sendCancelPressed polls it.
        /// </summary>
        private bool cancelProcessFinished = false;
        private WaitDialog waitDialog;

        /// <summary>
        /// Requests a stop, restores the display state at once and stops the watchdog so it cannot
        /// also fire. The dialog is disabled so cancel cannot be pressed twice. Closing is left to
        /// a helper thread that gives the analysis time to wind down.
        /// </summary>
        private void WaitDialog_sendCancelPressed()
        {
            controlTime_ForceFinish = true;

            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

            // Background and bone colours are restored immediately, so the change is visible even
            // while the analysis thread is still stopping.
            OpenTK_Body.Background = System.Drawing.Color.Black;
            dispatcherTimer.Stop();

            waitDialog.IsEnabled = false;
            Thread cancelProcessThread = new Thread(() =>
            {
                int count = 0;
                // Waits at most 10 × 500 ms = 5 seconds: count runs from 0 to 9 through the loop,
                // and the test fails at 10. After that it goes on, whether or not the analysis
                // thread has finished.
                while (!cancelProcessFinished && count++ < 10)
                    Thread.Sleep(500);

                // Everything after the wait runs on this window's UI thread. That includes the
                // nested Invokes to the player, the main window and this window.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                 delegate
                 {
                     this.IsEnabled = true;
                     if (WorkSpace.workSpace_playerControl1 != null)
                     {
                         WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                         delegate
                         {
                             // Rewinds player 1 to frame 0 after the interrupted replay.
                             WorkSpace.workSpace_playerControl1.GoToFrame(0);
                         }
                         ));
                     }

                     // Restores the tool panel values saved by the analysis methods, then
                     // re-enables the main window. A failure in the restore is ignored, so the
                     // main window is still re-enabled.
                     waitDialog.Close();
                     this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                     delegate
                     {
                         this.IsEnabled = true;
                     }));

                     MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                     delegate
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

                     // btnClose_Click closes after a 100 ms delay on another thread, so this
                     // handler finishes before the window goes away.
                     btnClose_Click(null, null);
                 }));
            });
            cancelProcessThread.Start();
        }

        /// <summary>
        /// Watchdog fired after two minutes. It runs on the UI thread, so the inner Invoke on this
        /// window's dispatcher executes synchronously. The window then closes and an error alert
        /// from the application resources is shown. It does not wait for the analysis thread.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            controlTime_ForceFinish = true;

            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;

            OpenTK_Body.Background = System.Drawing.Color.Black;

            // Same teardown as the cancel path, minus the wait: re-enable, rewind player 1, close
            // the dialog and restore the tool panels.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
             delegate
             {
                 this.IsEnabled = true;
                 if (WorkSpace.workSpace_playerControl1 != null)
                 {
                     WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                     delegate
                     {
                         WorkSpace.workSpace_playerControl1.GoToFrame(0);
                     }
                     ));
                 }

                 // Stopping here makes the handler run only once per window.
                 dispatcherTimer.Stop();
                 waitDialog.Close();
                 this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                 delegate
                 {
                     this.IsEnabled = true;
                 }));

                 MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                 delegate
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

            // Closes the result window. The analysis thread may still be running and stops at its
            // next controlTime_ForceFinish check.
            btnClose_Click(null, null);

            // The title and message are looked up with TryFindResource and converted with
            // ToString, so both resource keys must exist.
            AlertDialog dialog = new AlertDialog(System.Windows.Application.Current.TryFindResource("CourseResult_Error_Title").ToString(),
                            System.Windows.Application.Current.TryFindResource("CourseResult_Error_Message").ToString(),
                            AlertDialog.typeButton.OK,
                            false);
            dialog.Show();
        }

        /// <summary>
        /// Selects which of the two markers a circle-exercise pass follows. Top tracks the marker
        /// with the larger Y, and Down tracks the other one.
        /// </summary>
        private enum TrakingView { Top, Down }
        /// <summary>
        /// Filled by GetResult_足首クルクル from score.csv. A field keeps its previous value when its row
        /// is absent or parsing stops early, so results from an earlier exercise can remain.
        /// </summary>
        private double up_MaxZ = 0, up_MinZ = 0, up_Z_Space = 0, up_MaxX = 0, up_MinX = 0, up_X_Space = 0;
        private double down_MaxZ = 0, down_MinZ = 0, down_Z_Space = 0, down_MaxX = 0, down_MinX = 0, down_X_Space = 0;
        /// <summary>
        /// Only assigned from the LastGoodFrame row of score.csv. This class does not read it.
        /// </summary>
        private long lastGoodFrame = 0;
        private long up_MaxZ_Frame = 0, up_MinZ_Frame = 0, up_MaxX_Frame = 0, up_MinX_Frame = 0;
        private long down_MaxZ_Frame = 0, down_MinZ_Frame = 0, down_MaxX_Frame = 0, down_MinX_Frame = 0;
        private double initialAngle = 0;
        private bool angleCorrectActivated = false;

        /// <summary>
        /// Finds the score file in an exercise's subfolder and loads its labelled rows into the
        /// up_/down_ fields. Any exception, including a parse failure, is swallowed, and the fields
        /// parsed before it keep their new values.
        /// </summary>
        private void GetResult_足首クルクル(int exerciseNumber)
        {
            try
            {
                String path = null;
                // Length ≥ exerciseNumber + 1 is the bounds check for indexing the subfolder
                // array.
                if (folderCoursePath_Content.Length >= exerciseNumber + 1)
                {
                    // Picks the first file whose path contains "score.csv" but not ".Bak". For
                    // example, a backup named score.csv.Bak is passed over. The if chain only
                    // records the path in the matching per-exercise field before breaking.
                    String[] scorePathgetFiles = Directory.GetFiles(folderCoursePath_Content[exerciseNumber]);
                    foreach (var file in scorePathgetFiles)
                    {
                        if (file.Contains("score.csv") && !file.Contains(".Bak"))
                        {
                            path = file;

                            if (exerciseNumber == exerciseNumber_足首クルクル内回り)
                            {
                                scoreExercisePath_足首クルクル内回り = path;
                                break;
                            }
                            else if (exerciseNumber == exerciseNumber_足首クルクル外回り)
                            {
                                scoreExercisePath_足首クルクル外回り = path;
                                break;
                            }
                            else if (exerciseNumber == exerciseNumber_足首底屈背屈)
                            {
                                scoreExercisePath_足首底屈背屈 = path;
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }

                if (path != null &&
                    File.Exists(path))
                {
                    // Column 0 is the row label, column 1 the value, and column 2 the frame
                    // number. Labels that are not listed below are ignored.
                    CsvFileReader reader = new CsvFileReader(path);
                    CsvRow row = new CsvRow();
                    // The first row is read and discarded as a header.
                    reader.ReadRow(row);

                    while (reader.ReadRow(row))
                    {
                        switch (row[0])
                        {
                            case "UP_Max_Z(mm)":
                                up_MaxZ = Double.Parse(row[1]);
                                // Frames are parsed as decimal and then truncated to long, so a
                                // frame written as "123.0" or "123.7" both become 123.
                                up_MaxZ_Frame = (long)decimal.Parse(row[2]);
                                break;
                            case "UP_Min_Z(mm)":
                                up_MinZ = Double.Parse(row[1]);
                                up_MinZ_Frame = (long)decimal.Parse(row[2]);
                                break;
                            case "UP_Z_Space(mm)":
                                up_Z_Space = Double.Parse(row[1]);
                                break;
                            case "UP_Max_X(mm)":
                                up_MaxX = Double.Parse(row[1]);
                                up_MaxX_Frame = (long)decimal.Parse(row[2]);
                                break;
                            case "UP_Min_X(mm)":
                                up_MinX = Double.Parse(row[1]);
                                up_MinX_Frame = (long)decimal.Parse(row[2]);
                                break;
                            case "UP_X_Space(mm)":
                                up_X_Space = Double.Parse(row[1]);
                                break;
                            case "DOWN_Max_Z(mm)":
                                down_MaxZ = Double.Parse(row[1]);
                                down_MaxZ_Frame = (long)decimal.Parse(row[2]);
                                break;
                            case "DOWN_Min_Z(mm)":
                                down_MinZ = Double.Parse(row[1]);
                                down_MinZ_Frame = (long)decimal.Parse(row[2]);
                                break;
                            case "DOWN_Z_Space(mm)":
                                down_Z_Space = Double.Parse(row[1]);
                                break;
                            case "DOWN_Max_X(mm)":
                                down_MaxX = Double.Parse(row[1]);
                                down_MaxX_Frame = (long)decimal.Parse(row[2]);
                                break;
                            case "DOWN_Min_X(mm)":
                                down_MinX = Double.Parse(row[1]);
                                down_MinX_Frame = (long)decimal.Parse(row[2]);
                                break;
                            case "DOWN_X_Space(mm)":
                                down_X_Space = Double.Parse(row[1]);
                                break;
                            // Only column 2 is read for this row.
                            case "LastGoodFrame":
                                lastGoodFrame = (long)decimal.Parse(row[2]);
                                break;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Loads the initial angle and its correction flag for the flexion exercise from
        /// InitialAngle.csv, skipping the header row. Each following row overwrites both fields, so
        /// the last row wins. For example, "3.5,True" sets initialAngle 3.5 and
        /// angleCorrectActivated true. A missing file leaves the previous values.
        /// </summary>
        private void GetInitialAngle_足首クルクル(int exerciseNumber)
        {
            try
            {
                String path = null;
                if (folderCoursePath_Content.Length >= exerciseNumber + 1)
                {
                    path = Path.Combine(folderCoursePath_Content[exerciseNumber], "InitialAngle.csv");
                }

                if (path != null && File.Exists(path))
                {
                    CsvFileReader reader = new CsvFileReader(path);
                    CsvRow row = new CsvRow();
                    reader.ReadRow(row);

                    // Parse errors are swallowed by the outer catch, and any values already parsed
                    // stay set.
                    while (reader.ReadRow(row))
                    {
                        initialAngle = Double.Parse(row[0]);
                        angleCorrectActivated = Boolean.Parse(row[1]);
                    }
                }
            }
            catch { }
        }
        
        /// <summary>
        /// The extremes start at opposite sentinels, so the first accepted angle sets both. For
        /// example, a first angle of 12 is below +180 and above −180, giving min = max = 12. If no
        /// frame is accepted they stay at the sentinels, so a max−min range is −360.
        /// </summary>
        private double max_angle_Z = -180;
        private double min_angle_Z = +180;
        private double max_angle_X = -180;
        private double min_angle_X = +180;

        /// <summary>
        /// Replays one circle exercise for one tracked marker. It loads the folder into player 1,
        /// waits for it to load, then reads body and marker frames directly from the files. For
        /// every accepted frame it updates the X/Z angle extremes and feeds the renderer and
        /// measure control. Afterwards it records and reads back the score, and captures a top 3D
        /// snapshot.
        /// </summary>
        private void Analize_足首クルクル(int num_Exercise, TrakingView trakingView)
        {
            Boolean isFirstTime = true;
            double lastDistant = 0;
            max_angle_Z = -180;
            min_angle_Z = +180;
            max_angle_X = -180;
            min_angle_X = +180;

            byte bodyFileVersion = 3;
            FileStream fileStream_Body = null;
            FileStream fileStream_Marker = null;
            List<long> streamPos_List = new List<long>();
            List<long> streamPos_Marker_List = new List<long>();

            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate
            {
                // Cleared before the load request so the wait loop below waits for this file.
                // Otherwise it could see a true flag left from the previous recording.
                WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                CourseResultHelper.SelectedItem = num_Exercise;
                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(
                        folderCoursePath_Content[num_Exercise], CourseResultHelper.CourseResult_title);
            }));

            long startFrame = 0;
            long endFrame = 0;
            // Polls every 10 ms while pumping messages. A forced finish returns here, before the
            // try, so no tool panel values are kept and no files are open.
            while (WorkSpace.workSpace_playerControl1 == null ||
                   !WorkSpace.workSpace_playerControl1.IsVideoCharged ||
                   MeasureHelper.measureControlPlay1 == null)
            {
                Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (controlTime_ForceFinish)
                    return;
            }

            // The frame range for circle exercises comes from the player after it loads.
            startFrame = (long)WorkSpace.workSpace_playerControl1.startFrame;
            endFrame = (long)WorkSpace.workSpace_playerControl1.endFrame;

            // The tool panel state is kept here, and the finally block always restores it. That
            // includes the early return when the subfolder is missing.
            try
            {
                (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_KeepValues();
                (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KeepValues();

                long colorFrame = 0, skeletonFrame = 0;
                TimeSpan tmp = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 playerCenterPosition = new Microsoft.Kinect.Vector4();
                UInt16 player3DAngle = 0;

                List<IReadOnlyDictionary<JointType, Joint>> skeV = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> lHV = new List<HandState>();
                List<HandState> rHV = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientationV = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                // The marker detector and the two-sphere marker list are reused for every frame
                // and are refilled each iteration.
                HpgHough HpgHough = new HpgHough(MainWindow.MyKinectDrive);
                SpheresList spheresUnit = new SpheresList(SpheresList.TypeOfSpheresList.Marker);

                String coursePath;
                if (folderCoursePath_Content.Length >= num_Exercise + 1)
                {
                    coursePath = folderCoursePath_Content[num_Exercise];
                }
                else
                {
                    return;
                }

                String path_Body, path_Marker;
                {
                    // The file names use the first 21 characters after the folder path's last
                    // backslash. For example, the folder name's first 21 characters X give
                    // "Kinect-Body-X.kb" and "Kinect-Marker-X.km". A name shorter than 21
                    // characters makes Substring throw.
                    String fileExtension = coursePath.Substring(coursePath.LastIndexOf('\\') + 1, 21);
                    path_Body = Path.Combine(coursePath, "Kinect-Body-" + fileExtension + ".kb");
                    path_Marker = Path.Combine(coursePath, "Kinect-Marker-" + fileExtension + ".km");
                }
                long endStream_Body;
                // Each Open fills a list with the byte offset of every frame, used below with
                // Seek. The value kept in endStream_Body is the one returned for the marker file.
                endStream_Body = BodyFile.PlayFileGeneric_Open(path_Body, ref fileStream_Body, ref streamPos_List, ref bodyFileVersion);
                endStream_Body = BodyFile.PlayFileMarkerGeneric_Open(path_Marker, ref fileStream_Marker, ref streamPos_Marker_List, ref bodyFileVersion);

                (MeasureHelper.measureControlPlay1 as 足首グルグル).frameCount = startFrame - 1;

                // frameCount on the measure control was just set to startFrame − 1. The range is
                // inclusive at both ends, and frames without a recorded offset are skipped.
                for (long i = startFrame; i <= endFrame; i++)
                {
                    if (i >= streamPos_List.Count || i < 0)
                        continue;

                    // Each frame is read by seeking to its recorded offset, so frames can be
                    // visited in any order without replaying from the start.
                    fileStream_Body.Seek(streamPos_List[(int)i], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(bodyFileVersion, fileStream_Body,
                        ref colorFrame, ref skeletonFrame, ref tmp,
                        ref playerCenterPosition, ref player3DAngle,
                        skeV, lHV, rHV, jointOrientationV);

                    // The marker frame at the same index is read next. colorFrame passes through
                    // both reads.
                    fileStream_Marker.Seek(streamPos_Marker_List[(int)i], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrameMarker(bodyFileVersion, ref HpgHough, fileStream_Marker, ref colorFrame);
                    // Rebuilds spheresUnit from the markers detected in this frame, positioned
                    // relative to the player centre read with the body frame.
                    OpenTK_Body.Charge_NewMarkerValues(ref spheresUnit, playerCenterPosition, HpgHough);

                    // Frames with fewer than two markers are ignored entirely, including by the
                    // distance filter.
                    if (spheresUnit.Count >= 2)
                    {
                        double distant = _3D_geometric.CheckDistant(spheresUnit.GetPositionSphere(0), spheresUnit.GetPositionSphere(1));

                        // A frame is rejected when the marker-to-marker distance moved more than
                        // 0.5 from the last accepted frame. For example, last 10.2 and now 10.9
                        // differ by 0.7, so the frame is skipped. lastDistant is not updated on a
                        // skip, so the next frame is still compared with 10.2.
                        if (!isFirstTime)
                        {
                            if (Math.Abs(distant - lastDistant) > 0.5)
                                continue;
                        }
                        else
                        {
                            isFirstTime = false;
                        }

                        // Only accepted frames update the reference distance.
                        lastDistant = distant;

                        // With equal Y, Top tracks index 0 and Down tracks index 1.
                        if (trakingView == TrakingView.Top)
                        {
                            if (spheresUnit.GetPositionSphere(0).Y >= spheresUnit.GetPositionSphere(1).Y)
                                spheresUnit.changeTraking(0);
                            else
                                spheresUnit.changeTraking(1);
                        }
                        else
                        {
                            if (spheresUnit.GetPositionSphere(0).Y >= spheresUnit.GetPositionSphere(1).Y)
                                spheresUnit.changeTraking(1);
                            else
                                spheresUnit.changeTraking(0);
                        }

                        double[] angles = null;
                        // The marker with the lower Y is always passed first, so the angle sign
                        // does not depend on the order in which the two markers were detected.
                        if (spheresUnit.GetPositionSphere(0).Y >= spheresUnit.GetPositionSphere(1).Y)
                            angles = spheresUnit.GetEulerAngle3(1, 0);
                        else
                            angles = spheresUnit.GetEulerAngle3(0, 1);

                        // angles[1] feeds the Z extremes and angles[0] feeds the X extremes.
                        // Window_Loaded shows the ranges.
                        if (angles[1] < min_angle_Z)
                        {
                            min_angle_Z = angles[1];
                        }
                        if (angles[1] > max_angle_Z)
                        {
                            max_angle_Z = angles[1];
                        }

                        if (angles[0] < min_angle_X)
                        {
                            min_angle_X = angles[0];
                        }
                        if (angles[0] > max_angle_X)
                        {
                            max_angle_X = angles[0];
                        }

                        // Collects the tracked points and hands them to the 3D renderer under id
                        // 1. The measure control is then updated with the same spheres.
                        List<Vector3> coordsV = new List<Vector3>();
                        List<int> hpgC = new List<int>();
                        List<bool> isTrakingV = new List<bool>();
                        if (spheresUnit != null)
                            spheresUnit.GetTrakingPoints(coordsV, hpgC, isTrakingV);
                        OpenTK_Body.Charge_NewTrackingMarkerValues(1, coordsV, hpgC, isTrakingV);

                        (MeasureHelper.measureControlPlay1 as 足首グルグル).UpdateInfo2(spheresUnit, 0, 0, 0, 0, true);
                    }
                }

                // The flag stays cleared while the score is recorded and the snapshot is taken. It
                // is raised again at the end of the try, and an exception in between leaves it
                // cleared.
                CourseResultHelper.CreatingCourseResultScreen = false;
                // GetResult then reads the score.csv in this same subfolder. It runs after
                // RecordMaxScore on that folder so the up_/down_ fields match this pass.
                MeasureHelper.measureControlPlay1.RecordMaxScore(coursePath);
                GetResult_足首クルクル(num_Exercise);

                // Each pass disables painting of the other side's path so only the tracked side
                // appears in the snapshot. The finally block turns both back on.
                if (trakingView == TrakingView.Top)
                {
                    (MeasureHelper.measureControlPlay1 as 足首グルグル).paintDOWN = false;
                }
                if (trakingView == TrakingView.Down)
                {
                    (MeasureHelper.measureControlPlay1 as 足首グルグル).paintTOP = false;
                }

                // The inner circle fills the _2_ images and the outer circle fills the _3_ images.
                // Top goes to the Punta field and Down to the Tacon field.
                if (num_Exercise == exerciseNumber_足首クルクル内回り)
                {
                    if (trakingView == TrakingView.Top)
                        GetImages_足首クルクル(ref _3DImage_2_Top_Punta);
                    else
                        GetImages_足首クルクル(ref _3DImage_2_Top_Tacon);
                }
                else if (num_Exercise == exerciseNumber_足首クルクル外回り)
                {
                    if (trakingView == TrakingView.Top)
                        GetImages_足首クルクル(ref _3DImage_3_Top_Punta);
                    else
                        GetImages_足首クルクル(ref _3DImage_3_Top_Tacon);
                }

                CourseResultHelper.CreatingCourseResultScreen = true;
            }
            finally
            {
                (MeasureHelper.measureControlPlay1 as 足首グルグル).paintDOWN = true;
                (MeasureHelper.measureControlPlay1 as 足首グルグル).paintTOP = true;
                (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_RestoreValues();
                (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_RestoreValues();

                // The two streams are closed even when reading throws. They are null if the
                // matching Open was never reached.
                if (fileStream_Body != null) fileStream_Body.Close();
                if (fileStream_Marker != null) fileStream_Marker.Close();
            }
        }

        /// <summary>
        /// serie is the blue per-frame angle line with circle markers. serieLine0 is a 2-pixel red
        /// line at angle 0 across the frame range. Both are replaced at the start of every flexion
        /// analysis.
        /// </summary>
        private System.Windows.Forms.DataVisualization.Charting.Series serie = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series serieLine0 = new System.Windows.Forms.DataVisualization.Charting.Series();

        /// <summary>
        /// Replays the flexion exercise. It differs from the circle analysis in four ways: the
        /// frame range comes from FileState.info, both markers are tracked, the Z angle can be
        /// offset by the saved initial angle, and each accepted angle is plotted. The marker
        /// positions at the extremes are also stored for drawing on the lateral snapshot.
        /// </summary>
        private void Analize_足首底屈背屈(int num_Exercise)
        {
            max_angle_Z = -180;
            min_angle_Z = +180;
            max_angle_X = -180;
            min_angle_X = +180;
            // New series objects are created each call so no points from an earlier run remain.
            // Window_Loaded adds them to the chart after this returns.
            serie = new System.Windows.Forms.DataVisualization.Charting.Series();
            serie.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            serie.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
            serie.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
            serie.Color = System.Drawing.Color.Blue;
            serie.BorderWidth = 1;

            serieLine0 = new System.Windows.Forms.DataVisualization.Charting.Series();
            serieLine0.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            serieLine0.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
            serieLine0.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
            serieLine0.Color = System.Drawing.Color.Red;
            serieLine0.BorderWidth = 2;

            byte bodyFileVersion = 3;
            FileStream fileStream_Body = null;
            FileStream fileStream_Marker = null;
            List<long> streamPos_List = new List<long>();
            List<long> streamPos_Marker_List = new List<long>();

            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate
            {
                WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                CourseResultHelper.SelectedItem = num_Exercise;
                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(
                        folderCoursePath_Content[num_Exercise], CourseResultHelper.CourseResult_title);
            }));

            long startFrame = 0;
            long endFrame = 0;
            while (WorkSpace.workSpace_playerControl1 == null ||
                   !WorkSpace.workSpace_playerControl1.IsVideoCharged ||
                   MeasureHelper.measureControlPlay1 == null)
            {
                Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (controlTime_ForceFinish)
                    return;
            }

            // GetInitialAngle_ has its own catch. When no file exists, initialAngle and
            // angleCorrectActivated keep their previous values, 0 and false unless set earlier.
            try
            {
                GetInitialAngle_足首クルクル(num_Exercise);
            }
            catch { }

            try
            {
                (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_KeepValues();
                (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KeepValues();

                Boolean isFirstTime = true;
                double lastDistant = 0;
                long colorFrame = 0, skeletonFrame = 0;
                TimeSpan tmp = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 playerCenterPosition = new Microsoft.Kinect.Vector4();
                UInt16 player3DAngle = 0;

                List<IReadOnlyDictionary<JointType, Joint>> skeV = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> lHV = new List<HandState>();
                List<HandState> rHV = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientationV = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                HpgHough HpgHough = new HpgHough(MainWindow.MyKinectDrive);
                SpheresList spheresUnit = new SpheresList(SpheresList.TypeOfSpheresList.Marker);

                String coursePath;
                if (folderCoursePath_Content.Length >= num_Exercise + 1)
                {
                    coursePath = folderCoursePath_Content[num_Exercise];
                }
                else
                {
                    return;
                }

                String path_Body, path_Marker;
                {
                    String fileExtension = coursePath.Substring(coursePath.LastIndexOf('\\') + 1, 21);
                    path_Body = Path.Combine(coursePath, "Kinect-Body-" + fileExtension + ".kb");
                    path_Marker = Path.Combine(coursePath, "Kinect-Marker-" + fileExtension + ".km");
                }
                long endStream_Body;
                endStream_Body = BodyFile.PlayFileGeneric_Open(path_Body, ref fileStream_Body, ref streamPos_List, ref bodyFileVersion);
                endStream_Body = BodyFile.PlayFileMarkerGeneric_Open(path_Marker, ref fileStream_Marker, ref streamPos_Marker_List, ref bodyFileVersion);

                // Uses the saved start and end frames when both are non-negative. For example, 30
                // and 250 replay frames 30 through 250 inclusive. Otherwise it replays from 0 to
                // the value returned when the marker file was opened.
                FileStateSave fileStateSave = new FileStateSave(folderCoursePath_Content[num_Exercise] + "\\FileState.info");
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    startFrame = fileStateSave.fileStateInfo.Start_Frame;
                    endFrame = fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    startFrame = 0;
                    endFrame = endStream_Body;
                }

                // Two points at y = 0 draw the reference line exactly over the analysed frame
                // range.
                serieLine0.Points.AddXY(startFrame, 0);
                serieLine0.Points.AddXY(endFrame, 0);

                (MeasureHelper.measureControlPlay1 as 足首グルグル).frameCount = startFrame - 1;
                for (long i = startFrame; i <= endFrame; i++)
                {
                    if (i >= streamPos_List.Count || i < 0)
                        continue;

                    fileStream_Body.Seek(streamPos_List[(int)i], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(bodyFileVersion, fileStream_Body,
                        ref colorFrame, ref skeletonFrame, ref tmp,
                        ref playerCenterPosition, ref player3DAngle,
                        skeV, lHV, rHV, jointOrientationV);

                    fileStream_Marker.Seek(streamPos_Marker_List[(int)i], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrameMarker(bodyFileVersion, ref HpgHough, fileStream_Marker, ref colorFrame);
                    OpenTK_Body.Charge_NewMarkerValues(ref spheresUnit, playerCenterPosition, HpgHough);

                    if (spheresUnit.Count >= 2)
                    {
                        double distant = _3D_geometric.CheckDistant(spheresUnit.GetPositionSphere(0), spheresUnit.GetPositionSphere(1));

                        if (!isFirstTime)
                        {
                            if (Math.Abs(distant - lastDistant) > 0.5)
                                continue;
                        }
                        else
                        {
                            isFirstTime = false;
                        }

                        lastDistant = distant;

                        // Both markers are tracked here, unlike the circle passes, which track
                        // only one side.
                        spheresUnit.changeTraking(0);
                        spheresUnit.changeTraking(1);

                        // GetEulerAngle3 is called with the lower-Y marker first, plus fixed extra
                        // arguments.
                        double[] angles = null;
                        if (spheresUnit.GetPositionSphere(0).Y >= spheresUnit.GetPositionSphere(1).Y)
                            angles = spheresUnit.GetEulerAngle3(1, 0, 0f, 0f, 0, 0, false);
                        else
                            angles = spheresUnit.GetEulerAngle3(0, 1, 0f, 0f, 0, 0, false);

                        // The saved initial angle is subtracted only when the correction flag
                        // saved with the recording equals the current camera-angle setting and the
                        // special correction is off. For example, initialAngle 5 and a raw 20 give
                        // 15. When the flags differ, the raw angle is used.
                        if (angleCorrectActivated == MainWindow.CameraAngle_Correct)
                        {
                            if (!MainWindow.Special_CameraAngle_Correct)
                                angles[1] -= initialAngle;
                        }

                        // The marker positions at the lowest and highest Z angle are stored on the
                        // measure control. paintMaxMinZMarker, set later, lets it draw them into
                        // the snapshot.
                        if (angles[1] < min_angle_Z)
                        {
                            min_angle_Z = angles[1];
                            (MeasureHelper.measureControlPlay1 as 足首グルグル).marker_MinZ_p1 = spheresUnit.GetPositionSphere(0);
                            (MeasureHelper.measureControlPlay1 as 足首グルグル).marker_MinZ_p2 = spheresUnit.GetPositionSphere(1);
                        }
                        if (angles[1] > max_angle_Z)
                        {
                            max_angle_Z = angles[1];
                            (MeasureHelper.measureControlPlay1 as 足首グルグル).marker_MaxZ_p1 = spheresUnit.GetPositionSphere(0);
                            (MeasureHelper.measureControlPlay1 as 足首グルグル).marker_MaxZ_p2 = spheresUnit.GetPositionSphere(1);
                        }

                        // Only accepted frames get a point. Frames skipped by the distance filter
                        // or missing markers leave no point, and the line joins the neighbouring
                        // points.
                        serie.Points.AddXY(i, angles[1]);

                        List<Vector3> coordsV = new List<Vector3>();
                        List<int> hpgC = new List<int>();
                        List<bool> isTrakingV = new List<bool>();
                        if (spheresUnit != null)
                            spheresUnit.GetTrakingPoints(coordsV, hpgC, isTrakingV);
                        OpenTK_Body.Charge_NewTrackingMarkerValues(1, coordsV, hpgC, isTrakingV);

                        (MeasureHelper.measureControlPlay1 as 足首グルグル).UpdateInfo2(spheresUnit, 0, 0, 0, 0, true);
                    }
                }

                // Live marker drawing is turned off and the max/min marker drawing is turned on
                // only for recording and the snapshot. The finally block reverses both.
                CourseResultHelper.CreatingCourseResultScreen = false;
                OpenTK_Body.MarkerDraw_IsEnable = false;
                (MeasureHelper.measureControlPlay1 as 足首グルグル).paintMaxMinZMarker = true;
                MeasureHelper.measureControlPlay1.RecordMaxScore(coursePath);
                GetResult_足首クルクル(num_Exercise);
                // The lateral snapshot is taken after the score is recorded, so it is drawn with
                // the extreme markers enabled above.
                GetImages_足首底屈背屈(ref _3DImage_１_Lateral);
                CourseResultHelper.CreatingCourseResultScreen = true;
            }
            finally
            {
                (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_RestoreValues();
                (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_RestoreValues();

                if (fileStream_Body != null) fileStream_Body.Close();
                if (fileStream_Marker != null) fileStream_Marker.Close();

                // Restores marker drawing even if the replay or the capture threw.
                OpenTK_Body.MarkerDraw_IsEnable = true;
                (MeasureHelper.measureControlPlay1 as 足首グルグル).paintMaxMinZMarker = false;
            }
        }

        /// <summary>
        /// Captures the top 3D view for a circle exercise into image. It sets fixed tool-panel
        /// options, switches view 1 to colour and view 2 to 3D, then drives the print-capture flags
        /// in steps. Each step waits until the flags read false again before going on. A forced
        /// finish returns early and leaves image unchanged.
        /// </summary>
        private void GetImages_足首クルクル(ref ImageSource image)
        {
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(0);
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_BoneSelect(0);
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false);
            (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_KagamiSelect(false);
            (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_BoneSelect(false);
            // Gives the tool panel changes 500 ms to apply before the views are switched.
            Thread.Sleep(500);

            // The capture flags are set before and inside the UI delegates. Each wait loop below
            // then polls until they read false again.
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                Thread.Sleep(100);
                PrintDialog.GetVideoImage_Flag1 = true;
            }));
            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                Thread.Sleep(100);
                PrintDialog.GetRight3DImage_Flag2 = true;
            }));

            // Waits until the 3D view's tool panel is active and the view shows exactly one
            // player.
            while (!(WorkSpace.workSpace_view2_3D as WorkSpace_3DView).IsToolPanelActive ||
                    (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).Get_NumPlayer() != 1)
            {
                Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (controlTime_ForceFinish)
                    return;
            }
            {
                // Waits for the right-side 3D capture requested above to finish before rotating to
                // the top view.
                while (PrintDialog.GetRight3DImage_Flag2 ||
                    PrintDialog.GetImage_Flag)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();

                    if (controlTime_ForceFinish)
                        return;
                }
                // The top view is requested at angles (0, 270), and its capture flag is set again
                // inside the delegate after a 100 ms pause.
                PrintDialog.GetTop3DImage_Flag2 = true;
                PrintDialog.GetImage_Flag = true;
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 270, true);
                    Thread.Sleep(100);
                    PrintDialog.GetTop3DImage_Flag2 = true;
                }));
                while (PrintDialog.GetTop3DImage_Flag2 ||
                    PrintDialog.GetImage_Flag)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();

                    if (controlTime_ForceFinish)
                        return;
                }

                // A second top capture is requested and awaited. Top3DImage2 is read only after it
                // completes.
                PrintDialog.GetImage_Flag = true;
                PrintDialog.GetTop3DImage_Flag2 = true;
                while (PrintDialog.GetTop3DImage_Flag2 ||
                    PrintDialog.GetImage_Flag)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();

                    if (controlTime_ForceFinish)
                        return;
                }

                // Top3DImage2 must be a BitmapImage for the cast below.
                image = PrintDialog.Top3DImage2;
                // Trims a fifth from the left, right and top but keeps the bottom. For example,
                // 1000 × 800 gives v = 200 and h = 160, so the crop is x 200, y 160, width 600,
                // height 640, which reaches the bottom edge at 800.
                int v = (int)image.Width / 5;
                int h = (int)image.Height / 5;
                image = new CroppedBitmap((BitmapImage)image,
                    new Int32Rect(v, h,
                    (int)image.Width - (v * 2), (int)image.Height - (h * 1)));
                // Freezing lets the UI thread use this bitmap even though it was created on the
                // analysis thread.
                image.Freeze();
            }
        }

        /// <summary>
        /// Captures the lateral 3D view for the flexion exercise. It uses the same tool-panel setup
        /// and view switches as the circle capture, but stops at the right-side view at angles
        /// (270, 0) and only waits for that capture.
        /// </summary>
        private void GetImages_足首底屈背屈(ref ImageSource image)
        {
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_depth3DSelect(0);
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_BoneSelect(0);
            (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).ToolPanel_KagamiSelect(false);
            (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_KagamiSelect(false);
            (WorkSpace.workSpace_view1_color as WorkSpace_ColorView).ToolPanel_BoneSelect(false);
            Thread.Sleep(500);

            PrintDialog.GetImage_Flag = true;
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                Thread.Sleep(100);
                PrintDialog.GetVideoImage_Flag1 = true;
            }));
            // The 3D switch is requested without setting a capture flag. The two sleep-and-pump
            // rounds that follow give the view time to rebuild.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
            }));
            // Each DoEvents after a sleep processes pending messages on this thread between the
            // waits.
            Thread.Sleep(100);
            System.Windows.Forms.Application.DoEvents();
            Thread.Sleep(100);
            System.Windows.Forms.Application.DoEvents();

            while (!(WorkSpace.workSpace_view2_3D as WorkSpace_3DView).IsToolPanelActive ||
                    (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).Get_NumPlayer() != 1)
            {
                Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (controlTime_ForceFinish)
                    return;
            }

            Thread.Sleep(100);

            // The right-side capture is requested only after the view reports one player, then
            // awaited.
            PrintDialog.GetRight3DImage_Flag2 = true;
            PrintDialog.GetImage_Flag = true;

            while (PrintDialog.GetRight3DImage_Flag2 ||
                PrintDialog.GetImage_Flag)
            {
                Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (controlTime_ForceFinish)
                    return;
            }

            // Right3DImage2 must be a BitmapImage for the cast below.
            image = PrintDialog.Right3DImage2;
            // Trims a fifth from every side. For example, 1000 × 800 gives x 200, y 160, width
            // 600, height 480.
            int v = (int)image.Width / 5;
            int h = (int)image.Height / 5;
            image = new CroppedBitmap((BitmapImage)image,
                new Int32Rect(v, h,
                (int)image.Width - (v * 2), (int)image.Height - (h * 2)));
            image.Freeze();
        }

        /// <summary>
        /// Lays out both report pages at a fixed size and writes them to out.xps in the course
        /// folder. It then opens that document in the preview dialog and restores automatic sizing.
        /// Whether or not printing succeeds, it closes this window and the course result and
        /// switches view 1 back to real time.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            try
            {
                // 794 × 1123 is an A4 page in WPF's device-independent units of 1/96 inch.
                // DoEvents lets the layout update before the visuals are written.
                this.grid1.Width = 794;
                this.grid1.Height = 1123;
                this.grid2.Width = 794;
                this.grid2.Height = 1123;
                this.InvalidateVisual();
                System.Windows.Forms.Application.DoEvents();

                //プレビュー表示用のXPSファイルを作成
                if (File.Exists(folderCoursePath + "\\out.xps"))
                    File.Delete(folderCoursePath + "\\out.xps");
                // Any previous out.xps is deleted first, so each print starts a new document.
                using (XpsDocument doc = new XpsDocument(folderCoursePath + "\\out.xps",
                                                FileAccess.ReadWrite))
                {
                    // The collator writes the two grids as consecutive pages in one batch,
                    // vertical page 1 followed by vertical page 2.
                    XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);
                    SerializerWriterCollator collator = writer.CreateVisualsCollator();
                    collator.BeginBatchWrite();
                    collator.Write(this.gridToPrint_Vertical);
                    collator.Write(this.gridToPrint_Vertical2);
                    collator.EndBatchWrite();

                    // Setting NaN returns the grids to automatic sizing for on-screen display once
                    // the pages have been written.
                    this.grid1.Width = double.NaN;
                    this.grid1.Height = double.NaN;
                    this.grid2.Width = double.NaN;
                    this.grid2.Height = double.NaN;
                    this.InvalidateVisual();
                    System.Windows.Forms.Application.DoEvents();

                    // The preview is modal and is shown while the XpsDocument is still open,
                    // before the using block disposes it.
                    PrintDialog_ResultPage printDialog_Page = new PrintDialog_ResultPage(doc);
                    printDialog_Page.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                IsEnabled = true;
            }

            // These steps run after the finally block, so they also follow a logged print failure.
            btnClose_Click(null, null);

            CourseResultHelper.Close_CourseResult();
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }

        /// <summary>
        /// Closes the window from a short-lived thread after 100 ms. Callers such as the timer and
        /// cancel handlers, which pass nulls, therefore return first, and Close then runs on this
        /// window's dispatcher.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Thread close = new Thread(new ThreadStart(
            delegate
            {
                Thread.Sleep(100);
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    this.Close();
                }));
            }));
            close.Start();
        }

        /// <summary>
        /// Shows the tool panel again and puts both views back to their saved types and angles.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            WorkSpace.NotShow_ToolPanel = false;
            BackToOriginalScreenState();
        }
        /// <summary>
        /// Clears the course-result flag and unblocks sub-screen refresh, which Window_Loaded
        /// blocked.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            CourseResultHelper.CreatingCourseResultScreen = false;
            SubScreen_Helper.BlockRefresh = false;
        }

        /// <summary>
        /// Reapplies the screen types saved in SaveOriginalValues to views 1 and 2 on the
        /// workspace's dispatcher, so it can be called from any thread. A saved type other than
        /// colour, depth or 3D leaves that view as it is. 3D views get back their saved X and Y
        /// angles.
        /// </summary>
        private void BackToOriginalScreenState()
        {
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate
            {
                if (originalScreenType == WorkSpace.ScreenType.VIDEO_COLOR)
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                else if (originalScreenType == WorkSpace.ScreenType.DEPTH_COLOR)
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();
                else if (originalScreenType == WorkSpace.ScreenType._3D)
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(originalAngleX, originalAngleY, true);

                if (originalScreenType2 == WorkSpace.ScreenType.VIDEO_COLOR)
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();
                else if (originalScreenType2 == WorkSpace.ScreenType.DEPTH_COLOR)
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();
                else if (originalScreenType2 == WorkSpace.ScreenType._3D)
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(originalAngleX2, originalAngleY2, true);
            }));
        }
    }
}
