/*
 * Builds a two-page result report for a course folder that holds two exercise recordings: the
 * subfolder at index 0 (Der) fills the _R fields, and the one at index 1 (Izq) fills the _L
 * fields. The constructor records the current screen layout and reads Comment.txt and the
 * subfolder list. On load, a worker thread drives the shared player and views to write a measure
 * CSV for each exercise, reads each score CSV into text fields, captures or reloads snapshot
 * images, and fills two angle charts. The worker reaches the UI only through Dispatcher.Invoke and
 * waits in 10 ms polling loops, which the cancel button or a two-minute timer can end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DRABEVEL.Measure;


namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// FlugMeyerShoulderFlexion.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_FlugMeyerShoulderFlexion : Window
    {
        /// <summary>
        /// Root folder of the course. The first 14 characters of its name give the date shown on
        /// both pages, and its last path segment gives the export folder name.
        /// </summary>
        String folderCoursePath;
        /// <summary>
        /// Full text of Comment.txt. It is null when the file is missing or cannot be read, and
        /// then Window_Loaded leaves txt_comment unchanged.
        /// </summary>
        String fileComment;
        /// <summary>
        /// Index into folderCoursePath_Content of the Der exercise. Its results go to the _R text
        /// fields, to chart13 and to the "07_" export files.
        /// </summary>
        byte exerciseNumber_FlugMeyer_Flexión_Hombro_Der = 0;
        /// <summary>
        /// Index of the Izq exercise. It feeds the _L text fields, chart14 and the "08_" export
        /// files.
        /// </summary>
        byte exerciseNumber_FlugMeyer_Flexión_Hombro_Izq = 1;
        /// <summary>
        /// Score CSV paths found by GetResult_Right and GetResult_Left. Each stays null when no
        /// file name in its subfolder matches, and then that side's text fields are left untouched.
        /// </summary>
        String scoreExercisePath_Right;
        String scoreExercisePath_Left;
        /// <summary>
        /// Subfolders of the course, in the order Directory.GetDirectories returns them. The array
        /// starts empty, so every length check against the two indexes holds before anything has
        /// been read.
        /// </summary>
        String[] folderCoursePath_Content = new String[0];
        /// <summary>
        /// Screen type and 3D angles of view 1 when the window was created. SaveOriginalValues
        /// captures them and BackToOriginalScreenState reapplies them.
        /// </summary>
        WorkSpace.ScreenType originalScreenType;
        ushort originalAngleX;
        ushort originalAngleY;
        /// <summary>
        /// The same saved state for view 2.
        /// </summary>
        WorkSpace.ScreenType originalScreenType2;
        ushort originalAngleX2;
        ushort originalAngleY2;
        byte version = 1;
        /// <summary>
        /// Measure CSV paths. GenerateCSV sets them only for exercises that exist and are not
        /// skipped. A null path makes File.Exists return false in LoadChartInfo, so that chart
        /// stays empty.
        /// </summary>
        String csvExercisePath_FlugMeyer_Flexión_Hombro_Der;
        String csvExercisePath_FlugMeyer_Flexión_Hombro_Izq;
        /// <summary>
        /// Set by the cancel handler or by the timer. Every polling loop on the worker thread
        /// checks it after each 10 ms sleep and returns at once when it is set.
        /// </summary>
        bool controlTime_ForceFinish;

        /// <summary>
        /// Line series for chart13 (index 0) and chart14 (index 1). LoadChartInfo fills them on the
        /// worker thread before Get_ChartInfo attaches them to the charts on the UI thread.
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Series serie_13_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_13_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_13_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_14_AnguloFrontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_14_AnguloHorizontal = new System.Windows.Forms.DataVisualization.Charting.Series();
        System.Windows.Forms.DataVisualization.Charting.Series serie_14_AnguloCodo = new System.Windows.Forms.DataVisualization.Charting.Series();


        /// <summary>
        /// Two-minute watchdog started by GenerateReport. If it ticks before the run stops it,
        /// dispatcherTimer_Tick aborts the run and shows an error.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Bone colours saved by GetAllImages before it swaps white for dark gray during the
        /// snapshots. Its finally block writes them back.
        /// </summary>
        System.Drawing.Color boneColor_Live_OriginalValue;
        System.Drawing.Color boneColor_Play1_OriginalValue;
        System.Drawing.Color boneColor_Play2_OriginalValue;
        /// <summary>
        /// Used both by report generation, which has a cancel button, and by export, which has
        /// none. Each path creates a fresh instance before use.
        /// </summary>
        WaitDialog waitDialog;

        /// <summary>
        /// Cropped, frozen snapshots. The _7 fields hold the colour and 3D images for index 0, and
        /// the _8 fields hold those for index 1.
        /// </summary>
        private System.Windows.Media.ImageSource Color_Image_7;
        private System.Windows.Media.ImageSource Color_Image_8;
        private System.Windows.Media.ImageSource _3D_Image_7;
        private System.Windows.Media.ImageSource _3D_Image_8;


        /// <summary>
        /// Save the status of the video images and of the model 3D
        /// </summary>
        public void SaveOriginalValues()
        {
            // Reads the X and Y angles from each 3D view that exists, taking entries 0 and 1 of
            // the returned array. When a view is missing, its angle fields keep their previous
            // value, which is 0 on a new window.
            ushort[] valueAngles = null;
            if (WorkSpace.workSpace_view1_3D != null)
            {
                valueAngles = ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GetAnglesValues();
                originalAngleX = valueAngles[0];
                originalAngleY = valueAngles[1];
            }
            // In link mode 2, screen 1 takes its type from the player-2 entry when player 2
            // exists. Otherwise, and outside that mode, it uses the player-1 entry, or the live
            // entry when player 1 is missing. Screen 2 below mirrors this rule with link mode 1.
            if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 2)
            {
                if (WorkSpace.workSpace_playerControl2 != null) { originalScreenType = WorkSpace.screen1_Player2_Type; } else { originalScreenType = WorkSpace.screen1_Live_Type; }
            }
            else
            {
                if (WorkSpace.workSpace_playerControl1 != null) { originalScreenType = WorkSpace.screen1_Player1_Type; } else { originalScreenType = WorkSpace.screen1_Live_Type; }
            }

            if (WorkSpace.workSpace_view2_3D != null)
            {
                valueAngles = ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GetAnglesValues();
                originalAngleX2 = valueAngles[0];
                originalAngleY2 = valueAngles[1];
            }
            if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
            {
                if (WorkSpace.workSpace_playerControl1 != null) { originalScreenType2 = WorkSpace.screen2_Player1_Type; } else { originalScreenType2 = WorkSpace.screen2_Live_Type; }
            }
            else
            {
                if (WorkSpace.workSpace_playerControl2 != null) { originalScreenType2 = WorkSpace.screen2_Player2_Type; } else { originalScreenType2 = WorkSpace.screen2_Live_Type; }
            }
        }

        /// <summary>
        /// Make winodw for assessment of Flug-Meyer Shoulder Flexion exercise
        /// </summary>
        /// <param name="folderCoursePath">folder path that contain the results</param>
        public CourseResult_FlugMeyerShoulderFlexion(String folderCoursePath, byte version = 1)
        {
            // The screen state is saved before this constructor or the load handler switches any
            // view, and data binding is charged before InitializeComponent builds the XAML
            // elements. version is stored as given; its default is 1.
            this.version = version;
            SaveOriginalValues();
            MainWindow.ChargeDataBinding(this);
            InitializeComponent();
            // Hides the workspace tool panel while this window is open. Window_Closing sets the
            // flag back to false.
            WorkSpace.NotShow_ToolPanel = true;
            this.folderCoursePath = folderCoursePath;
            // Exercise data is loaded only when Comment.txt is present. Without it the window
            // opens with an empty subfolder list.
            String pathComment = System.IO.Path.Combine(folderCoursePath, "Comment.txt");
            if (System.IO.File.Exists(pathComment))
            {
                try
                {
                    System.IO.TextReader tr = new System.IO.StreamReader(pathComment);
                    fileComment = tr.ReadToEnd();
                    tr.Close();
                    // The subfolder list is filled only when Comment.txt exists and reads without
                    // error. Otherwise folderCoursePath_Content stays empty, and every later step
                    // finds no exercise to show.
                    folderCoursePath_Content = System.IO.Directory.GetDirectories(folderCoursePath);
                }
                catch (Exception ex)
                {
                    // A read failure is logged at debug level. fileComment then stays null and the
                    // subfolder list stays empty.
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }

        /// <summary>
        /// trigger when window loaded, Load comments and start background process to create image set and graphs
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Blocks sub-screen refresh for as long as this window exists. Window_Closed clears
            // the flag again.
            SubScreen_Helper.BlockRefresh = true;
            // The handler already runs on the UI thread, so this Invoke runs synchronously and
            // finishes before GenerateReport starts.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
            {
                String tempComment = "";
                try
                {
                    // Keeps only the text after the last ']'. If there is no ']', LastIndexOf
                    // returns -1 and the whole text is kept. A null fileComment throws here, and
                    // the catch leaves the default comment in place.
                    tempComment = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
                    // Removes every CRLF, lone CR and lone LF, so "[x]a\r\nb" ends up as "ab". An
                    // empty result does not overwrite txt_comment.
                    tempComment = System.Text.RegularExpressions.Regex.Replace(tempComment, @"\r\n?|\n", "");
                    if (tempComment != "") txt_comment.Text = tempComment;
                }
                catch { tempComment = ""; }
                txt_CourseName.Text = "Flug Meyer - Shoulder Flexion";
                txt_patientCode.Text = txt_patientCode2.Text = "Code: " + WorkSpace.myPatient.Code;
                String coursePrefix = "";
                try
                {
                    // The date and time come from fixed positions in the folder name: characters
                    // 0–3, 4–5 and 6–7 give the date, and 9–10 and 12–13 give the time. A name
                    // shorter than 14 characters makes Substring throw, and the placeholder text
                    // is shown instead.
                    coursePrefix = System.IO.Path.GetFileName(folderCoursePath).Substring(0, 14);
                }
                catch { coursePrefix = ""; }
                if (coursePrefix != "")
                {
                    txt_date.Text = txt_date2.Text = "Date:　" + coursePrefix.Substring(0, 4) + "-" + coursePrefix.Substring(4, 2) + "-" + coursePrefix.Substring(6, 2) + "　" + coursePrefix.Substring(9, 2) + ":" + coursePrefix.Substring(12, 2);
                }
                else
                {
                    txt_date.Text = txt_date2.Text = "Fecha:　ー-ー-ー";
                }
                // The QR image encodes the patient code together with the course folder's name.
                ImageSource tempImageSource = Lib.QR_Reader_Helper.GenerateQRCode(Lib.QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, System.IO.Path.GetFileName(folderCoursePath)));
                img_QR.Source = tempImageSource;
            }));
            try
            {
                // Exceptions during setup of the background run are swallowed, so the window still
                // shows its header data.
                GenerateReport();
            }
            catch { }
        }

        /// <summary>
        /// start background process to create image set and graphs
        /// </summary>
        private void GenerateReport()
        {
            // The cancel event and the timer are both wired before the worker starts, so either
            // one can stop the run from its first step.
            waitDialog = new WaitDialog(true);
            waitDialog.sendCancelPressed += WaitDialog_sendCancelPressed;
            waitDialog.Owner = this;
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // Interval of two minutes, measured from this Start call. The timer fires only once,
            // because every path that ends the run stops it.
            dispatcherTimer.Interval = new TimeSpan(0, 2, 0);
            dispatcherTimer.Start();
            // Both this window and the main window stay disabled until the worker's finally block,
            // or the cancel or timeout handler, enables them again.
            this.IsEnabled = false;
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
            {
                MainWindow.myMainWindows.IsEnabled = false;
            }));
            new System.Threading.Thread(() =>
            {
                try
                {
                    // The order of these steps is required. GenerateCSV writes the measure files
                    // and sets the paths that Get_ChartInfo reads, and GetAllImages reloads
                    // exercise 0 at its end. One catch covers all five calls, so an exception in
                    // any step skips the steps after it.
                    GenerateCSV();
                    GetResult_Right();
                    GetResult_Left();
                    GetAllImages();
                    Get_ChartInfo();
                }
                catch { }
                finally
                {
                    // Also runs after a cancel or timeout, so this closing and re-enabling can
                    // repeat what the handlers have already done.
                    waitDialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                    {
                        waitDialog.Close();
                    }));
                    dispatcherTimer.Stop();
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                    {
                        this.IsEnabled = true;
                    }));
                    MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                    {
                        MainWindow.myMainWindows.IsEnabled = true;
                    }));
                    try
                    {
                        MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                        {
                            // Setting Topmost to true and then false brings the main window to the
                            // front without leaving it pinned above other windows.
                            Keyboard.Focus(MainWindow.myMainWindows);
                            MainWindow.myMainWindows.Activate();
                            MainWindow.myMainWindows.Topmost = true;
                            MainWindow.myMainWindows.Topmost = false;
                            MainWindow.myMainWindows.Focus();
                        }));
                    }
                    catch { }
                    // CurrentDispatcher creates a dispatcher for this worker thread. Queuing its
                    // shutdown and then running it processes anything already queued to that
                    // dispatcher and then returns, so the thread can end.
                    System.Windows.Threading.Dispatcher dp = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    dp.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);
                    System.Windows.Threading.Dispatcher.Run();
                }
            }).Start();
            // Shown non-modally after the worker starts. This method therefore returns, and the UI
            // thread stays free to serve the worker's Invoke calls.
            waitDialog.Show();
        }

        /// <summary>
        /// Event that handle cancel button from wait dialog
        /// </summary>
        private void WaitDialog_sendCancelPressed()
        {
            // The flag is set first, so the worker's next polling check returns. The player is
            // then rewound to frame 0, the timer stopped, both windows re-enabled, and this window
            // closed through btnClose_Click.
            controlTime_ForceFinish = true;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
            {
                this.IsEnabled = true;
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                    {
                        // Runs on the player's own dispatcher. When that is the UI thread as well,
                        // the nested Invoke runs inline.
                        WorkSpace.workSpace_playerControl1.GoToFrame(0);
                    }));
                }
                dispatcherTimer.Stop();
                waitDialog.Close();
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                {
                    this.IsEnabled = true;
                }));
                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                {
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
            }));
            // The close takes effect about 100 ms later, on the UI thread.
            btnClose_Click(null, null);
        }

        /// <summary>
        /// Create the measure file in the result folder with csv format to read them
        /// </summary>
        private void GenerateCSV()
        {
            try
            {
                // Waits while at least one of the two exercises still needs work and the player
                // has no video loaded. It exits when both exercises are missing or marked with a
                // SKIP file, or as soon as any video is loaded. With a single subfolder that holds
                // a SKIP file, it exits at once and nothing is written.
                while (!((folderCoursePath_Content.Length <= exerciseNumber_FlugMeyer_Flexión_Hombro_Der || System.IO.File.Exists((folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der] + "\\SKIP"))) &&
                       (folderCoursePath_Content.Length <= exerciseNumber_FlugMeyer_Flexión_Hombro_Izq || System.IO.File.Exists((folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq] + "\\SKIP"))))
                    && (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged))
                {
                    // DoEvents pumps Windows Forms messages on this worker thread between checks.
                    // The 10 ms sleep sets how often the cancel flag is checked.
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish) { return; }
                }
                // A CSV that already exists is never generated again. Deleting it makes the next
                // opening of the window rebuild it.
                if (folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Flexión_Hombro_Der && !System.IO.File.Exists((folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der] + "\\SKIP")))
                {
                    csvExercisePath_FlugMeyer_Flexión_Hombro_Der = System.IO.Path.Combine(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der], "FlugMeyer_Flexión_Hombro_Der.csv");
                    if (!System.IO.File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Der))
                    {
                        // The player is reloaded only when it is not already on this exercise with
                        // a FlugMeyer_Flexión_Hombro measure control. IsVideoCharged is cleared
                        // first, so the wait below blocks until the new load completes instead of
                        // seeing the old video as loaded.
                        if (CourseResultHelper.SelectedItem != exerciseNumber_FlugMeyer_Flexión_Hombro_Der || !(MeasureHelper.measureControlPlay1 != null && MeasureHelper.measureControlPlay1.GetType() == typeof(DRABEVEL.Measure.TelmeVik.FlugMeyer_Flexión_Hombro)))
                        {
                            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                            {
                                if (WorkSpace.workSpace_playerControl1 != null)
                                {
                                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                                }
                                CourseResultHelper.SelectedItem = exerciseNumber_FlugMeyer_Flexión_Hombro_Der;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der], CourseResultHelper.CourseResult_title);
                            }));
                        }
                        // A load counts as complete only when the video is flagged loaded, a
                        // measure control exists and the frame count is not zero. The cast that
                        // follows throws if the measure control is of another type; the outer
                        // catch then logs it, and the Izq exercise is skipped as well.
                        while ((WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) { return; }
                        }
                        ((DRABEVEL.Measure.TelmeVik.FlugMeyer_Flexión_Hombro)MeasureHelper.measureControlPlay1).CreateCSV(csvExercisePath_FlugMeyer_Flexión_Hombro_Der);
                    }
                }

                // The same sequence for index 1. Whenever this branch has to reload the player,
                // CourseResultHelper.SelectedItem is left at 1.
                if (folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Flexión_Hombro_Izq && !System.IO.File.Exists((folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq] + "\\SKIP")))
                {
                    csvExercisePath_FlugMeyer_Flexión_Hombro_Izq = System.IO.Path.Combine(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq], "FlugMeyer_Flexión_Hombro_Izq.csv");
                    if (!System.IO.File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq))
                    {
                        if (CourseResultHelper.SelectedItem != exerciseNumber_FlugMeyer_Flexión_Hombro_Izq || !(MeasureHelper.measureControlPlay1 != null && MeasureHelper.measureControlPlay1.GetType() == typeof(DRABEVEL.Measure.TelmeVik.FlugMeyer_Flexión_Hombro)))
                        {
                            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                            {
                                if (WorkSpace.workSpace_playerControl1 != null)
                                {
                                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                                }
                                CourseResultHelper.SelectedItem = exerciseNumber_FlugMeyer_Flexión_Hombro_Izq;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq], CourseResultHelper.CourseResult_title);
                            }));
                        }
                        while ((WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || MeasureHelper.measureControlPlay1 == null || WorkSpace.workSpace_playerControl1.Max_NumFrame == 0))
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) { return; }
                        }
                        ((DRABEVEL.Measure.TelmeVik.FlugMeyer_Flexión_Hombro)MeasureHelper.measureControlPlay1).CreateCSV(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged at debug level. Paths that were already set stay set, and
                // LoadChartInfo checks that each file exists before reading it.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Generate graphs
        /// </summary>
        private void Get_ChartInfo()
        {
            try
            {
                // The series are filled while no chart owns them yet. Only afterwards are they
                // added to the charts on the UI thread.
                LoadChartInfo();
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                {
                    // Both charts get the same area: the Y axis runs from 0 to 180 in steps of 15,
                    // and the X axis starts at 0 with a label every 10 frames, turned vertical.
                    chart13.ChartAreas.Add("ChartArea1");
                    chart13.ChartAreas[0].AxisY.Title = "Angle";
                    chart13.ChartAreas[0].AxisY.Interval = 15;
                    chart13.ChartAreas[0].AxisY.Minimum = 0;
                    chart13.ChartAreas[0].AxisY.Maximum = 180;
                    chart13.ChartAreas[0].AxisX.Title = "Frame";
                    chart13.ChartAreas[0].AxisX.Minimum = 0;
                    chart13.ChartAreas[0].AxisX.Interval = 10;
                    chart13.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart13.ChartAreas[0].AxisX.LabelStyle.Angle = -90;
                    chart13.Series.Add(serie_13_AnguloFrontal);
                    chart13.Series.Add(serie_13_AnguloCodo);

                    chart14.ChartAreas.Add("ChartArea1");
                    chart14.ChartAreas[0].AxisY.Title = "Angle";
                    chart14.ChartAreas[0].AxisY.Interval = 15;
                    chart14.ChartAreas[0].AxisY.Minimum = 0;
                    chart14.ChartAreas[0].AxisY.Maximum = 180;
                    chart14.ChartAreas[0].AxisX.Title = "Frame";
                    chart14.ChartAreas[0].AxisX.Minimum = 0;
                    chart14.ChartAreas[0].AxisX.Interval = 10;
                    chart14.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart14.ChartAreas[0].AxisX.LabelStyle.Angle = -90;
                    chart14.Series.Add(serie_14_AnguloFrontal);
                    chart14.Series.Add(serie_14_AnguloCodo);
                }));
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Load csv files and use values for the graphs
        /// </summary>
        private void LoadChartInfo()
        {
            try
            {
                // Each file has its own try block, so a failure while reading one file leaves the
                // other chart's data intact.
                if (System.IO.File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Der))
                {
                    // Line styles are set only when the file exists, so a chart with no file shows
                    // empty series with default styling.
                    serie_13_AnguloFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_13_AnguloFrontal.BorderWidth = 2;
                    serie_13_AnguloFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_13_AnguloFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_13_AnguloFrontal.Color = System.Drawing.Color.Blue;
                    serie_13_AnguloHorizontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_13_AnguloHorizontal.BorderWidth = 2;
                    serie_13_AnguloHorizontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_13_AnguloHorizontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_13_AnguloHorizontal.Color = System.Drawing.Color.Red;
                    serie_13_AnguloCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_13_AnguloCodo.BorderWidth = 2;
                    serie_13_AnguloCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_13_AnguloCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_13_AnguloCodo.Color = System.Drawing.Color.Green;
                    using (var csvReader = new CsvFileReader(csvExercisePath_FlugMeyer_Flexión_Hombro_Der))
                    {
                        var row = new CsvRow();
                        // The first row is read and dropped as a header. Each later row gives x
                        // from column 0 and y values from columns 1, 2 and 5. For example, a row
                        // "12,95.5,3.1,a,b,160" adds (12, 95.5), (12, 3.1) and (12, 160).
                        if (csvReader.ReadRow(row))
                        {
                            while (csvReader.ReadRow(row))
                            {
                                // Values are parsed with the current culture. A cell that cannot
                                // be parsed ends reading, and the points added so far are kept.
                                serie_13_AnguloFrontal.Points.AddXY(Double.Parse(row[0]), Double.Parse(row[1]));
                                serie_13_AnguloHorizontal.Points.AddXY(Double.Parse(row[0]), Double.Parse(row[2]));
                                serie_13_AnguloCodo.Points.AddXY(Double.Parse(row[0]), Double.Parse(row[5]));
                            }
                        }
                    }
                }
            }
            catch { }
            try
            {
                // The same loading for index 1, into the serie_14 series.
                if (System.IO.File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq))
                {
                    serie_14_AnguloFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_14_AnguloFrontal.BorderWidth = 2;
                    serie_14_AnguloFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_14_AnguloFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_14_AnguloFrontal.Color = System.Drawing.Color.Blue;
                    serie_14_AnguloHorizontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_14_AnguloHorizontal.BorderWidth = 2;
                    serie_14_AnguloHorizontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_14_AnguloHorizontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_14_AnguloHorizontal.Color = System.Drawing.Color.Red;
                    serie_14_AnguloCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_14_AnguloCodo.BorderWidth = 2;
                    serie_14_AnguloCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_14_AnguloCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_14_AnguloCodo.Color = System.Drawing.Color.Green;
                    using (var csvReader = new CsvFileReader(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq))
                    {
                        var row = new CsvRow();
                        if (csvReader.ReadRow(row))
                        {
                            while (csvReader.ReadRow(row))
                            {
                                serie_14_AnguloFrontal.Points.AddXY(Double.Parse(row[0]), Double.Parse(row[1]));
                                serie_14_AnguloHorizontal.Points.AddXY(Double.Parse(row[0]), Double.Parse(row[2]));
                                serie_14_AnguloCodo.Points.AddXY(Double.Parse(row[0]), Double.Parse(row[5]));
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Trigger when export button Pressed, copy all the measures in csv file to a selected folder
        /// </summary>
        private void btExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    // The folder browser opens at the configured document folder. Cancelling it or
                    // choosing an empty path does nothing.
                    dialog.SelectedPath = HpgSettings.HpgDocumentFolder;
                    System.Windows.Forms.DialogResult resultWindowsForms = dialog.ShowDialog();
                    if (resultWindowsForms == System.Windows.Forms.DialogResult.OK && dialog.SelectedPath != null && dialog.SelectedPath != "")
                    {
                        waitDialog = new WaitDialog(false);
                        waitDialog.Owner = this;
                        // The worker reads dialog.SelectedPath while the browser is still
                        // undisposed. The modal wait dialog below keeps the using block open until
                        // the worker closes it.
                        new System.Threading.Thread(() =>
                        {
                            try
                            {
                                // The destination is the last path segment cut at its first '.',
                                // plus ".Results", inside the chosen folder. A course folder
                                // "...\ABC.xyz" therefore exports to "ABC.Results".
                                String[] courseSplitted = folderCoursePath.Split('\\');
                                String[] courseName = courseSplitted[courseSplitted.Length - 1].Split('.');
                                String courseFinalExportDestination = System.IO.Path.Combine(dialog.SelectedPath, courseName[0] + ".Results");
                                if (!System.IO.Directory.Exists(courseFinalExportDestination)) { System.IO.Directory.CreateDirectory(courseFinalExportDestination); }
                                // Only subfolders 0 and 1 have files copied; later ones are
                                // visited and ignored. Existing target files are overwritten, and
                                // a missing source file is skipped.
                                for (int count = 0; count < folderCoursePath_Content.Length; count++)
                                {
                                    System.Threading.Thread.Sleep(100);
                                    // Files from index 0 get the "07_" prefix and files from index
                                    // 1 get "08_". Score files end in _Score and measure files in
                                    // _Measure.
                                    if (count == 0)
                                    {
                                        if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[count], "FlugMeyer_Flexión_Hombro_Der_score.csv")))
                                        {
                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[count], "FlugMeyer_Flexión_Hombro_Der_score.csv"), System.IO.Path.Combine(courseFinalExportDestination, "07_FlugMeyer_Flexión_Hombro_Der_Score.csv"), true);
                                        }
                                        if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[count], "FlugMeyer_Flexión_Hombro_Der.csv")))
                                        {
                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[count], "FlugMeyer_Flexión_Hombro_Der.csv"), System.IO.Path.Combine(courseFinalExportDestination, "07_FlugMeyer_Flexión_Hombro_Der_Measure.csv"), true);
                                        }
                                    }
                                    else if (count == 1)
                                    {
                                        if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[count], "FlugMeyer_Flexión_Hombro_Izq_score.csv")))
                                        {
                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[count], "FlugMeyer_Flexión_Hombro_Izq_score.csv"), System.IO.Path.Combine(courseFinalExportDestination, "08_FlugMeyer_Flexión_Hombro_Izq_Score.csv"), true);
                                        }
                                        if (System.IO.File.Exists(System.IO.Path.Combine(folderCoursePath_Content[count], "FlugMeyer_Flexión_Hombro_Izq.csv")))
                                        {
                                            System.IO.File.Copy(System.IO.Path.Combine(folderCoursePath_Content[count], "FlugMeyer_Flexión_Hombro_Izq.csv"), System.IO.Path.Combine(courseFinalExportDestination, "08_FlugMeyer_Flexión_Hombro_Izq_Measure.csv"), true);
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
                                // The wait dialog is closed on the UI thread whatever happened,
                                // which ends its ShowDialog below.
                                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                                {
                                    waitDialog.Close();
                                }));
                            }
                        }).Start();
                        // Blocks the UI thread until the worker closes the dialog.
                        waitDialog.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Get Results frame with camera view
        /// </summary>
        private void GetAllImages()
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
            {
                // Runs on the worker thread. The main window is disabled again while the views are
                // being driven.
                MainWindow.myMainWindows.IsEnabled = false;
                // The bone colours are shared settings. They are saved here and restored at the
                // end of this method, also when a wait loop returns early.
                boneColor_Live_OriginalValue = MainWindow.boneColor_Live;
                boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
                boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;
                if (MainWindow.boneColor_Live == System.Drawing.Color.White) { MainWindow.boneColor_Live = System.Drawing.Color.DarkGray; };
                if (MainWindow.boneColor_Play1 == System.Drawing.Color.White) { MainWindow.boneColor_Play1 = System.Drawing.Color.DarkGray; };
                if (MainWindow.boneColor_Play2 == System.Drawing.Color.White) { MainWindow.boneColor_Play2 = System.Drawing.Color.DarkGray; };
                // WhiteSmoke background for the 3D snapshots. The finally block sets it back to
                // black.
                OpenTK_Body.Background = System.Drawing.Color.WhiteSmoke;
            }));

            // A return from any polling loop in this try still runs the finally block. It skips
            // the timer stop, screen restore and window re-enable that follow, and the cancel and
            // timeout handlers do those instead.
            try
            {
            // The same gate as in GenerateCSV.
            while (!((folderCoursePath_Content.Length <= exerciseNumber_FlugMeyer_Flexión_Hombro_Der || System.IO.File.Exists((folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der] + "\\SKIP"))) &&
                       (folderCoursePath_Content.Length <= exerciseNumber_FlugMeyer_Flexión_Hombro_Izq || System.IO.File.Exists((folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq] + "\\SKIP"))))
                       && (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged))
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) { return; }
            }
            #region Flexion_Hombro_Der
            if (folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Flexión_Hombro_Der && !System.IO.File.Exists((folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der] + "\\SKIP")))
            {
                // Snapshots are taken only when either PNG is missing. Otherwise the saved files
                // are loaded, and reopening the course shows the same images.
                if (!System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der] + "\\resultImage_C.png") || !System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der] + "\\resultImage_3D.png"))
                {
                    // Unlike GenerateCSV, only the selected index is compared here, not the type
                    // of the measure control.
                    if (CourseResultHelper.SelectedItem != exerciseNumber_FlugMeyer_Flexión_Hombro_Der)
                    {
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                        {
                            if (WorkSpace.workSpace_playerControl1 != null)
                            {
                                WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                            }
                            CourseResultHelper.SelectedItem = exerciseNumber_FlugMeyer_Flexión_Hombro_Der;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der], CourseResultHelper.CourseResult_title);
                        }));
                    }
                    while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return; }
                    }
                    // Jumps to the last frame and waits until the player reports it, so every
                    // snapshot shows the last frame of the recording.
                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                        {
                            WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.Max_NumFrame);
                        }));
                        while (WorkSpace.workSpace_playerControl1.NumFrame != WorkSpace.workSpace_playerControl1.Max_NumFrame)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) { return; }
                        }
                    }

                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);
                    // Depth mode 2 is selected, and the mirror and bone options are switched off
                    // on the views. The run then pauses 500 ms before the first capture request.
                    System.Threading.Thread.Sleep(500);

                    /*COLOR SCREEN*/
                    PrintDialog.GetImage_Flag = true;
                    // Capture handshake: GetImage_Flag and GetVideoImage_Flag1 are raised, and the
                    // loop below waits until both read false again before PrintDialog.VideoImage
                    // is used.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                            System.Threading.Thread.Sleep(100);
                            PrintDialog.GetVideoImage_Flag1 = true;
                        }));
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return; }
                    }
                    // Cuts a quarter of the width from each side and keeps the full height. A
                    // 1280-pixel-wide image gives x = 320 and width = 640.
                    Color_Image_7 = PrintDialog.VideoImage.Clone();
                    int deletePixelsColor = ((int)Color_Image_7.Width) / 4;
                    Color_Image_7 = new System.Windows.Media.Imaging.CroppedBitmap(ManageImage.ToBitmapSource((System.Windows.Media.DrawingImage)Color_Image_7), new Int32Rect(deletePixelsColor, 0, ((int)Color_Image_7.Width) - (deletePixelsColor * 2), ((int)Color_Image_7.Height)));
                    // Freezing lets an image created on this worker thread be assigned and saved
                    // on the UI thread.
                    Color_Image_7.Freeze();
                    if (Color_Image_7 != null)
                    {
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                        {
                            img_color_r.Source = Color_Image_7;
                            System.Windows.Forms.Application.DoEvents();
                            // Saved in the exercise's subfolder, so later openings take the branch
                            // that loads the saved files.
                            ManageImage.SaveDrawingToFile(Color_Image_7, (folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der] + "\\resultImage_C.png"));
                        }));
                    }
                    PrintDialog.GetImage_Flag = true;

                    /*3D LEFT SCREEN*/
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                        {
                            // Turns the 3D view to (270, 0) and requests the right-side capture.
                            // The first loop waits until the tool panel is active with player 1
                            // shown, and the second until the capture flags clear.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                            System.Threading.Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));
                    while (!((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return; }
                    }
                    while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return; }
                    }

                    /*3D FRONT SCREEN*/
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                        {
                            // Front view at (90, 0). The front capture is requested twice, and the
                            // image from the second request is kept.
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return; }
                    }
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetFront3DImage_Flag2 = true;
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return; }
                    }
                    _3D_Image_7 = PrintDialog.Front3DImage2;

                    //IMAGE ALIGNMENT
                    int deletePixels = ((int)_3D_Image_7.Width) / 4;
                    // Cuts a quarter of the width from each side and 28 pixels from the top and
                    // bottom. An 800×600 capture becomes a 400×544 region starting at (200, 28).
                    // The cast requires Front3DImage2 to be a BitmapImage.
                    _3D_Image_7 = new System.Windows.Media.Imaging.CroppedBitmap((System.Windows.Media.Imaging.BitmapImage)_3D_Image_7, new Int32Rect(deletePixels, 28, ((int)_3D_Image_7.Width) - (deletePixels * 2), ((int)_3D_Image_7.Height) - 28 - 28));
                    _3D_Image_7.Freeze();

                    if (_3D_Image_7 != null)
                    {
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                        {
                            img_3D_r.Source = _3D_Image_7;
                            System.Windows.Forms.Application.DoEvents();
                            ManageImage.SaveDrawingToFile(_3D_Image_7, (folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der] + "\\resultImage_3D.png"));
                        }));
                    }
                }
                else
                {
                    // Loads the saved PNGs into the image controls instead of capturing again.
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                    {
                        img_color_r.Source = ((System.Windows.Media.ImageSource)new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der] + "\\resultImage_C.png"))).Clone();
                        while (img_color_r.ActualHeight != 0)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                        img_3D_r.Source = ((System.Windows.Media.ImageSource)new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der] + "\\resultImage_3D.png"))).Clone();
                        while (img_3D_r.ActualHeight != 0)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                    }));
                }
            }
            #endregion
            #region Flexion_Hombro_Izq
            // The same capture or reload sequence for index 1, using the _l image controls and its
            // own subfolder.
            if (folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Flexión_Hombro_Izq && !System.IO.File.Exists((folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq] + "\\SKIP")))
            {
                if (!System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq] + "\\resultImage_C.png") || !System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq] + "\\resultImage_3D.png"))
                {
                    if (CourseResultHelper.SelectedItem != exerciseNumber_FlugMeyer_Flexión_Hombro_Izq)
                    {
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                        {
                            if (WorkSpace.workSpace_playerControl1 != null)
                            {
                                WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                            }
                            CourseResultHelper.SelectedItem = exerciseNumber_FlugMeyer_Flexión_Hombro_Izq;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq], CourseResultHelper.CourseResult_title);
                        }));
                    }
                    while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return; }
                    }
                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                        {
                            WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.Max_NumFrame);
                        }));
                        while (WorkSpace.workSpace_playerControl1.NumFrame != WorkSpace.workSpace_playerControl1.Max_NumFrame)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) { return; }
                        }
                    }

                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);
                    System.Threading.Thread.Sleep(500);

                    /*COLOR SCREEN*/
                    PrintDialog.GetImage_Flag = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetVideoImage_Flag1 = true;
                    }));
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return; }
                    }
                    // Same crop as for index 0: a quarter of the width is removed from each side.
                    Color_Image_8 = PrintDialog.VideoImage.Clone();
                    int deletePixelsColor = ((int)Color_Image_8.Width) / 4;
                    Color_Image_8 = new System.Windows.Media.Imaging.CroppedBitmap(ManageImage.ToBitmapSource((System.Windows.Media.DrawingImage)Color_Image_8), new Int32Rect(deletePixelsColor, 0, ((int)Color_Image_8.Width) - (deletePixelsColor * 2), ((int)Color_Image_8.Height)));
                    Color_Image_8.Freeze();
                    if (Color_Image_8 != null)
                    {
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                        {
                            img_color_l.Source = Color_Image_8;
                            System.Windows.Forms.Application.DoEvents();
                            ManageImage.SaveDrawingToFile(Color_Image_8, (folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq] + "\\resultImage_C.png"));
                        }));
                    }
                    PrintDialog.GetImage_Flag = true;

                    /*3D LEFT SCREEN*/
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                        System.Threading.Thread.Sleep(100);
                        PrintDialog.GetRight3DImage_Flag2 = true;
                    }));
                    while (!((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return; }
                    }
                    while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return; }
                    }

                    /*3D FRONT SCREEN*/
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                    {
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                    }));
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return; }
                    }
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetFront3DImage_Flag2 = true;
                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) { return; }
                    }
                    _3D_Image_8 = PrintDialog.Front3DImage2;

                    //IMAGE ALIGNMENT
                    int deletePixels = ((int)_3D_Image_8.Width) / 4;
                    _3D_Image_8 = new System.Windows.Media.Imaging.CroppedBitmap((System.Windows.Media.Imaging.BitmapImage)_3D_Image_8, new Int32Rect(deletePixels, 28, ((int)_3D_Image_8.Width) - (deletePixels * 2), ((int)_3D_Image_8.Height) - 28 - 28));
                    _3D_Image_8.Freeze();
                    if (_3D_Image_8 != null)
                    {
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                        {
                            img_3D_l.Source = _3D_Image_8;
                            System.Windows.Forms.Application.DoEvents();
                            ManageImage.SaveDrawingToFile(_3D_Image_8, (folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq] + "\\resultImage_3D.png"));
                        }));
                    }
                }
                else
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                    {
                        img_color_l.Source = ((System.Windows.Media.ImageSource)new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq] + "\\resultImage_C.png"))).Clone();
                        while (img_color_l.ActualHeight != 0)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                        img_3D_l.Source = ((System.Windows.Media.ImageSource)new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq] + "\\resultImage_3D.png"))).Clone();
                        while (img_3D_l.ActualHeight != 0)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                    }));
                }
            }
            #endregion

            // Ends by reloading exercise 0 in the player, so the workspace is left on the first
            // exercise. This is skipped when that exercise has a SKIP file.
            if (folderCoursePath_Content.Length > 0 && !System.IO.File.Exists(folderCoursePath_Content[0] + "\\SKIP"))
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                {
                    CourseResultHelper.SelectedItem = 0;
                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                    }
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[0], CourseResultHelper.CourseResult_title);
                }));
            }
            }
            finally
            {
            // The saved bone colours and the black background are restored, and the mirror and
            // bone options are switched back on, also after an early return or an exception.
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
            {
                MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
                MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
                OpenTK_Body.Background = System.Drawing.Color.Black;
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(true);
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(true);
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(true);
            }));
            }
            // Reached only when the run finishes normally. It stops the watchdog, puts both views
            // back to their saved types and closes the wait dialog.
            dispatcherTimer.Stop();
            BackToOriginalScreenState();
            waitDialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
            {
                waitDialog.Close();
            }));
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
            {
                this.IsEnabled = true;
            }));
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
            {
                MainWindow.myMainWindows.IsEnabled = true;
            }));
        }

        /// <summary>
        /// Trigger when time out pass before last step, show an error message
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Fires on the UI thread two minutes after GenerateReport started the timer, unless
            // the run stopped it first. It performs the same shutdown as a cancel and also shows
            // an alert.
            controlTime_ForceFinish = true;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
            {
                this.IsEnabled = true;
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                    {
                        WorkSpace.workSpace_playerControl1.GoToFrame(0);
                    }));
                }
                dispatcherTimer.Stop();
                waitDialog.Close();
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                {
                    this.IsEnabled = true;
                }));
                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                {
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
            }));
            btnClose_Click(null, null);
            // The title and message come from application resources. The alert shows before the
            // delayed close from btnClose_Click takes effect.
            new AlertDialog((String)Application.Current.TryFindResource("CourseResult_Error_Title"), (String)Application.Current.TryFindResource("CourseResult_Error_Message"), AlertDialog.typeButton.OK, false).Show();
        }

        /// <summary>
        /// Trigger when print button Pressed
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            // The window stays disabled while printing, and the finally block enables it again.
            this.IsEnabled = false;
            try
            {
                // At 96 units per inch, 794×1123 matches the A4 page size. DoEvents lets the
                // layout update before the visuals are written.
                grid1.Width = 794; // A4 format
                grid1.Height = 1123;
                grid2.Width = 794; // A4 format
                grid2.Height = 1123;
                this.InvalidateVisual();
                System.Windows.Forms.Application.DoEvents();

                // Replaces any previous out.xps in the course folder.
                if (System.IO.File.Exists(folderCoursePath + "\\out.xps")) { System.IO.File.Delete(folderCoursePath + "\\out.xps"); }
                using (System.Windows.Xps.Packaging.XpsDocument xpsd = new System.Windows.Xps.Packaging.XpsDocument(folderCoursePath + "\\out.xps", System.IO.FileAccess.ReadWrite))
                {
                    System.Windows.Xps.XpsDocumentWriter xw = System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(xpsd);
                    System.Windows.Documents.Serialization.SerializerWriterCollator collator = xw.CreateVisualsCollator();
                    collator.BeginBatchWrite();
                    // Both page grids are written in one batch, which produces a two-page
                    // document.
                    collator.Write(gridToPrint_Vertical);
                    collator.Write(gridToPrint_Vertical2);
                    collator.EndBatchWrite();

                    grid1.Width = Double.NaN; //restore dinamic resize on the screen
                    grid1.Height = Double.NaN;
                    grid2.Width = Double.NaN;
                    grid2.Height = Double.NaN;
                    this.InvalidateVisual();
                    System.Windows.Forms.Application.DoEvents();

                    // The print dialog receives the XPS document while it is still open inside the
                    // using block.
                    new PrintDialog_ResultPage(xpsd).ShowDialog();
                }
            }
            catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal); }
            finally { this.IsEnabled = true; }
            // Runs after the finally block, so the window closes, the course result closes and
            // view 1 returns to real time even when printing failed.
            btnClose_Click(null, null);
            CourseResultHelper.Close_CourseResult();
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }

        /// <summary>
        /// Trigger when cloase button pressed, close window
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The close runs on the UI thread about 100 ms after this call, so callers on the UI
            // thread return before the window closes.
            new System.Threading.Thread(() =>
            {
                System.Threading.Thread.Sleep(100);
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
                {
                    this.Close();
                }));
            }).Start();
        }

        /// <summary>
        /// Restore all the original values of the video and the model 3D
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clears the tool-panel flag set in the constructor and reapplies the screen state
            // saved by SaveOriginalValues.
            WorkSpace.NotShow_ToolPanel = false;
            BackToOriginalScreenState();
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Allows sub-screen refresh again after Window_Loaded blocked it.
            SubScreen_Helper.BlockRefresh = false;
        }
        private void BackToOriginalScreenState()
        {
            // Switches each view back according to its saved type: colour, depth, or 3D with the
            // saved angles. Any other type leaves that view as it is. Called at the end of a
            // normal GetAllImages run and again when the window closes.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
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
            }));
        }

        /// <summary>
        /// Get results from csv files and print in the results page
        /// </summary>
        private void GetResult_Right()
        {
            try
            {
                // Takes the first file whose full path contains "score.csv" and does not contain
                // ".Bak". The match is case-sensitive, so "..._score.csv" matches and
                // "..._score.csv.Bak" is passed over. The subfolder is read even when it holds a
                // SKIP file.
                if (folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Flexión_Hombro_Der)
                {
                    var scorefilesFolder = System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Der]);
                    foreach (String path in scorefilesFolder) { if (path.Contains("score.csv") && !path.Contains((".Bak"))) { scoreExercisePath_Right = path; break; } }
                }
                if (scoreExercisePath_Right != null)
                {
                    if (System.IO.File.Exists(scoreExercisePath_Right))
                    {
                        var csvReader = new CsvFileReader(scoreExercisePath_Right);
                        CsvRow row = new CsvRow();
                        // Drops the header row.
                        csvReader.ReadRow(row);
                        double? spineCoronalMaxP1 = default(double?);
                        double? spineCoronalMaxP2 = default(double?);
                        double? spineCoronalMinP1 = default(double?);
                        double? spineCoronalMinP2 = default(double?);
                        double? spineSaggitalMaxP1 = default(double?);
                        double? spineSaggitalMaxP2 = default(double?);
                        double? spineSaggitalMinP1 = default(double?);
                        double? spineSaggitalMinP2 = default(double?);
                        double? elbowAngleMaxP1 = default(double?);
                        double? elbowAngleMaxP2 = default(double?);
                        double? elbowAngleMinP1 = default(double?);
                        double? elbowAngleMinP2 = default(double?);
                        // Rows are keyed by column 0, and columns 1 and 2 hold two values each,
                        // with "-" marking a missing value. Rows with other keys are ignored.
                        while (csvReader.ReadRow(row))
                        {
                            switch (row[0])
                            {
                                case "ShoulderFlexion_Max":
                                    // Invoke is synchronous, and that matters because ReadRow
                                    // refills the same row object on the next pass. When both
                                    // values exist, the larger is shown as written in the file.
                                    // When only column 1 exists, it is shown. Otherwise "ー" is
                                    // shown.
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        if (row[1] != "-" && row[2] != "-") { this.txt_shoulderFlex_Max_R.Text = Double.Parse(row[1]) > Double.Parse(row[2]) ? row[1] : row[2]; }
                                        else if (row[1] != "-") { this.txt_shoulderFlex_Max_R.Text = row[1]; }
                                        else { this.txt_shoulderFlex_Max_R.Text = "ー"; }
                                    });
                                    break;
                                case "SpineFront_Max":
                                    // A parse failure aborts the rest of the file and the range
                                    // update below. The catch at the end swallows it.
                                    if (row[1] != "-") { spineCoronalMaxP1 = Double.Parse(row[1]); }
                                    if (row[2] != "-") { spineCoronalMaxP2 = Double.Parse(row[2]); }
                                    break;
                                case "SpineFront_Min":
                                    if (row[1] != "-") { spineCoronalMinP1 = Double.Parse(row[1]); }
                                    if (row[2] != "-") { spineCoronalMinP2 = Double.Parse(row[2]); }
                                    break;
                                case "SpineSagittal_Max":
                                    if (row[1] != "-") { spineSaggitalMaxP1 = Double.Parse(row[1]); }
                                    if (row[2] != "-") { spineSaggitalMaxP2 = Double.Parse(row[2]); }
                                    break;
                                case "SpineSagittal_Min":
                                    if (row[1] != "-") { spineSaggitalMinP1 = Double.Parse(row[1]); }
                                    if (row[2] != "-") { spineSaggitalMinP2 = Double.Parse(row[2]); }
                                    break;
                                case "ElbowAngle_Max":
                                    if (row[1] != "-") { elbowAngleMaxP1 = Double.Parse(row[1]); }
                                    if (row[2] != "-") { elbowAngleMaxP2 = Double.Parse(row[2]); }
                                    break;
                                case "ElbowAngle_Min":
                                    if (row[1] != "-") { elbowAngleMinP1 = Double.Parse(row[1]); }
                                    if (row[2] != "-") { elbowAngleMinP2 = Double.Parse(row[2]); }
                                    break;
                            }
                        }
                        this.Dispatcher.Invoke(() =>
                        {
                            // For each measure, the maximum is the larger of the two max values
                            // and the minimum the smaller of the two min values. When only the
                            // first value exists, it is used; otherwise 0 is used. For example,
                            // max values 12.5 and 10 with min values -3 and -1.25 give 12.5 -
                            // (-3), shown as 15.50.
                            double spineCoronalMax = 0;
                            double spineCoronalMin = 0;
                            if (spineCoronalMaxP1 != null && spineCoronalMaxP2 != null)
                            {
                                spineCoronalMax = spineCoronalMaxP1 > spineCoronalMaxP2 ? spineCoronalMaxP1.Value : spineCoronalMaxP2.Value;
                            }
                            else if (spineCoronalMaxP1 != null)
                            {
                                spineCoronalMax = spineCoronalMaxP1.Value;
                            }
                            if (spineCoronalMinP1 != null && spineCoronalMinP2 != null)
                            {
                                spineCoronalMin = spineCoronalMinP1 < spineCoronalMinP2 ? spineCoronalMinP1.Value : spineCoronalMinP2.Value;
                            }
                            else if (spineCoronalMinP1 != null)
                            {
                                spineCoronalMin = spineCoronalMinP1.Value;
                            }
                            // N2 gives two decimals with the current culture's separators.
                            this.txt_trunkCoronal_MaxMin_R.Text = (spineCoronalMax - spineCoronalMin).ToString("N2");

                            double spineSaggitalMax = 0;
                            double spineSaggitalMin = 0;
                            if (spineSaggitalMaxP1 != null && spineSaggitalMaxP2 != null)
                            {
                                spineSaggitalMax = spineSaggitalMaxP1 > spineSaggitalMaxP2 ? spineSaggitalMaxP1.Value : spineSaggitalMaxP2.Value;
                            }
                            else if (spineSaggitalMaxP1 != null)
                            {
                                spineSaggitalMax = spineSaggitalMaxP1.Value;
                            }
                            if (spineSaggitalMinP1 != null && spineSaggitalMinP2 != null)
                            {
                                spineSaggitalMin = spineSaggitalMinP1 < spineSaggitalMinP2 ? spineSaggitalMinP1.Value : spineSaggitalMinP2.Value;
                            }
                            else if (spineSaggitalMinP1 != null)
                            {
                                spineSaggitalMin = spineSaggitalMinP1.Value;
                            }
                            this.txt_trunkSaggital_MaxMin_R.Text = (spineSaggitalMax - spineSaggitalMin).ToString("N2");

                            double elbowAngleMax = 0;
                            double elbowAngleMin = 0;
                            if (elbowAngleMaxP1 != null && elbowAngleMaxP2 != null)
                            {
                                elbowAngleMax = elbowAngleMaxP1 > elbowAngleMaxP2 ? elbowAngleMaxP1.Value : elbowAngleMaxP2.Value;
                            }
                            else if (elbowAngleMaxP1 != null)
                            {
                                elbowAngleMax = elbowAngleMaxP1.Value;
                            }
                            if (elbowAngleMinP1 != null && elbowAngleMinP2 != null)
                            {
                                elbowAngleMin = elbowAngleMinP1 < elbowAngleMinP2 ? elbowAngleMinP1.Value : elbowAngleMinP2.Value;
                            }
                            else if (elbowAngleMinP1 != null)
                            {
                                elbowAngleMin = elbowAngleMinP1.Value;
                            }
                            this.txt_elbowAngle_MaxMin_R.Text = (elbowAngleMax - elbowAngleMin).ToString("N2");
                        });
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// The same parsing as GetResult_Right, applied to the subfolder at index 1 and writing the
        /// _L fields. Its score path is kept in a separate field, so a missing file on one side
        /// does not affect the other.
        /// </summary>
        private void GetResult_Left()
        {
            try
            {
                if (folderCoursePath_Content.Length > exerciseNumber_FlugMeyer_Flexión_Hombro_Izq)
                {
                    var scorefilesFolder = System.IO.Directory.GetFiles(folderCoursePath_Content[exerciseNumber_FlugMeyer_Flexión_Hombro_Izq]);
                    // The same case-sensitive "score.csv" match, excluding paths that contain
                    // ".Bak".
                    foreach (String path in scorefilesFolder) { if (path.Contains("score.csv") && !path.Contains((".Bak"))) { scoreExercisePath_Left = path; break; } }
                }
                if (scoreExercisePath_Left != null)
                {
                    if (System.IO.File.Exists(scoreExercisePath_Left))
                    {
                        var csvReader = new CsvFileReader(scoreExercisePath_Left);
                        CsvRow row = new CsvRow();
                        csvReader.ReadRow(row);
                        double? spineCoronalMaxP1 = default(double?);
                        double? spineCoronalMaxP2 = default(double?);
                        double? spineCoronalMinP1 = default(double?);
                        double? spineCoronalMinP2 = default(double?);
                        double? spineSaggitalMaxP1 = default(double?);
                        double? spineSaggitalMaxP2 = default(double?);
                        double? spineSaggitalMinP1 = default(double?);
                        double? spineSaggitalMinP2 = default(double?);
                        double? elbowAngleMaxP1 = default(double?);
                        double? elbowAngleMaxP2 = default(double?);
                        double? elbowAngleMinP1 = default(double?);
                        double? elbowAngleMinP2 = default(double?);
                        while (csvReader.ReadRow(row))
                        {
                            switch (row[0])
                            {
                                case "ShoulderFlexion_Max":
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        // The same choice of value as on the _R side, written to
                                        // txt_shoulderFlex_Max_L.
                                        if (row[1] != "-" && row[2] != "-") { this.txt_shoulderFlex_Max_L.Text = Double.Parse(row[1]) > Double.Parse(row[2]) ? row[1] : row[2]; }
                                        else if (row[1] != "-") { this.txt_shoulderFlex_Max_L.Text = row[1]; }
                                        else { this.txt_shoulderFlex_Max_L.Text = "ー"; }
                                    });
                                    break;
                                case "SpineFront_Max":
                                    if (row[1] != "-") { spineCoronalMaxP1 = Double.Parse(row[1]); }
                                    if (row[2] != "-") { spineCoronalMaxP2 = Double.Parse(row[2]); }
                                    break;
                                case "SpineFront_Min":
                                    if (row[1] != "-") { spineCoronalMinP1 = Double.Parse(row[1]); }
                                    if (row[2] != "-") { spineCoronalMinP2 = Double.Parse(row[2]); }
                                    break;
                                case "SpineSagittal_Max":
                                    if (row[1] != "-") { spineSaggitalMaxP1 = Double.Parse(row[1]); }
                                    if (row[2] != "-") { spineSaggitalMaxP2 = Double.Parse(row[2]); }
                                    break;
                                case "SpineSagittal_Min":
                                    if (row[1] != "-") { spineSaggitalMinP1 = Double.Parse(row[1]); }
                                    if (row[2] != "-") { spineSaggitalMinP2 = Double.Parse(row[2]); }
                                    break;
                                case "ElbowAngle_Max":
                                    if (row[1] != "-") { elbowAngleMaxP1 = Double.Parse(row[1]); }
                                    if (row[2] != "-") { elbowAngleMaxP2 = Double.Parse(row[2]); }
                                    break;
                                case "ElbowAngle_Min":
                                    if (row[1] != "-") { elbowAngleMinP1 = Double.Parse(row[1]); }
                                    if (row[2] != "-") { elbowAngleMinP2 = Double.Parse(row[2]); }
                                    break;
                            }
                        }
                        // The same range calculation as on the _R side, with missing values
                        // counted as 0.
                        this.Dispatcher.Invoke(() =>
                        {
                            double spineCoronalMax = 0;
                            double spineCoronalMin = 0;
                            if (spineCoronalMaxP1 != null && spineCoronalMaxP2 != null)
                            {
                                spineCoronalMax = spineCoronalMaxP1 > spineCoronalMaxP2 ? spineCoronalMaxP1.Value : spineCoronalMaxP2.Value;
                            }
                            else if (spineCoronalMaxP1 != null)
                            {
                                spineCoronalMax = spineCoronalMaxP1.Value;
                            }
                            if (spineCoronalMinP1 != null && spineCoronalMinP2 != null)
                            {
                                spineCoronalMin = spineCoronalMinP1 < spineCoronalMinP2 ? spineCoronalMinP1.Value : spineCoronalMinP2.Value;
                            }
                            else if (spineCoronalMinP1 != null)
                            {
                                spineCoronalMin = spineCoronalMinP1.Value;
                            }
                            this.txt_trunkCoronal_MaxMin_L.Text = (spineCoronalMax - spineCoronalMin).ToString("N2");

                            double spineSaggitalMax = 0;
                            double spineSaggitalMin = 0;
                            if (spineSaggitalMaxP1 != null && spineSaggitalMaxP2 != null)
                            {
                                spineSaggitalMax = spineSaggitalMaxP1 > spineSaggitalMaxP2 ? spineSaggitalMaxP1.Value : spineSaggitalMaxP2.Value;
                            }
                            else if (spineSaggitalMaxP1 != null)
                            {
                                spineSaggitalMax = spineSaggitalMaxP1.Value;
                            }
                            if (spineSaggitalMinP1 != null && spineSaggitalMinP2 != null)
                            {
                                spineSaggitalMin = spineSaggitalMinP1 < spineSaggitalMinP2 ? spineSaggitalMinP1.Value : spineSaggitalMinP2.Value;
                            }
                            else if (spineSaggitalMinP1 != null)
                            {
                                spineSaggitalMin = spineSaggitalMinP1.Value;
                            }
                            this.txt_trunkSaggital_MaxMin_L.Text = (spineSaggitalMax - spineSaggitalMin).ToString("N2");

                            double elbowAngleMax = 0;
                            double elbowAngleMin = 0;
                            if (elbowAngleMaxP1 != null && elbowAngleMaxP2 != null)
                            {
                                elbowAngleMax = elbowAngleMaxP1 > elbowAngleMaxP2 ? elbowAngleMaxP1.Value : elbowAngleMaxP2.Value;
                            }
                            else if (elbowAngleMaxP1 != null)
                            {
                                elbowAngleMax = elbowAngleMaxP1.Value;
                            }
                            if (elbowAngleMinP1 != null && elbowAngleMinP2 != null)
                            {
                                elbowAngleMin = elbowAngleMinP1 < elbowAngleMinP2 ? elbowAngleMinP1.Value : elbowAngleMinP2.Value;
                            }
                            else if (elbowAngleMinP1 != null)
                            {
                                elbowAngleMin = elbowAngleMinP1.Value;
                            }
                            this.txt_elbowAngle_MaxMin_L.Text = (elbowAngleMax - elbowAngleMin).ToString("N2");
                        });
                    }
                }
            }
            catch { }
        }
    }
}
