/*
 * Measures a joint angle from body-tracking data and counts up to five repetitions, in two modes
 * chosen by typeScreen. In the live window (0), UpdateInfo counts repetitions frame by frame,
 * using the angle that it or Paint computes. After five repetitions during a course or training
 * recording, it schedules a 300 ms timer that stops the recording. Playback windows (1 and 2) run
 * Analize from the constructor and from Reset, which replays the recorded body file and fills
 * per-frame lists and per-repetition peaks, times, speeds and accelerations, then writes a score
 * CSV. WriteInfo_Thread shows the per-repetition values, and CreateCSV exports the per-frame lists
 * that the last Analize left behind.
 */
using Microsoft.Kinect;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using static DRABEVEL.KinectDrive;
using static DRABEVEL.SpheresList;
using static DRABEVEL.SpheresList.Sphere;
using JointType = Microsoft.Kinect.JointType;

namespace DRABEVEL.Measure.TelmeVik
{
    /// <summary>
    /// Rodilla_Boca.xaml の相互作用ロジック
    /// </summary>
    public partial class Rodilla_Boca : Window, MeasureControl
    {
        private MeasureControlType measureType;
        public MeasureControlType MeasureType { get { return measureType; } }

        public bool IsMovable { get; set; }
        /// <summary>
        /// Set true at the end of Analize and never cleared, so it stays true after any later
        /// Reset.
        /// </summary>
        public bool IsAnalized { get; private set; } = false;

        /// <summary>
        /// 0 is the live window, 1 and 2 are the playback windows; the value picks the title, the
        /// player file, the MeasureHelper slot cleared on close, and whether analysis, text output
        /// and the score file run at all.
        /// </summary>
        byte typeScreen;
        Side side;
        string windowsTitle;
        string title = "Rodilla_Boca";
        public string WindowsTitle
        {
            get { return windowsTitle; }
            // The text change is marshalled onto the window's dispatcher with Invoke, so the title
            // can be set from any thread; the call blocks until the text is updated.
            set
            {
                windowsTitle = value;
                txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate { this.txtTitle.Text = windowsTitle; }));
            }
        }
        /// <summary>
        /// Latch set once the live auto-stop has been scheduled, so the five-repetition stop is
        /// requested at most once until Reset clears it.
        /// </summary>
        private bool AutoStop;
        /// <summary>
        /// Caller's choice at construction; when false the live window still counts repetitions but
        /// never schedules the stop.
        /// </summary>
        private bool isAutoStop = true;
        bool initial = true;
        /// <summary>
        /// Paint clears this after computing the angle and the next UpdateInfo sets it again, so in
        /// a Paint and UpdateInfo pair the angle is computed once; an UpdateInfo with no Paint
        /// before it computes the angle itself.
        /// </summary>
        bool updateInfo = true;


        public long SelectedFrame { get; private set; } = -1;
        /// <summary>
        /// Per-repetition times from Analize: StartTime is the color timestamp of the last new low
        /// before the peak, EndTime that of the highest peak; five slots match the five-repetition
        /// limit.
        /// </summary>
        public TimeSpan[] StartTime { get; private set; } = new TimeSpan[5];
        public TimeSpan[] EndTime { get; private set; } = new TimeSpan[5];

        /// <summary>
        /// Per-repetition peak and trough angles in degrees from Analize, indexed by repetition 0
        /// to 4.
        /// </summary>
        public double[] ElbowFlexionAngle_Max { get; private set; } = new double[5];
        public double[] ElbowFlexionAngle_Min { get; private set; } = new double[5];
        /// <summary>
        /// Latest angle, written by Paint and UpdateInfo and read by the live repetition counter.
        /// </summary>
        double armFlexion_angle = 0f;
        /// <summary>
        /// Live counter state: minAngle starts at 360 so the first sample becomes the trough, and
        /// maxAngle 0 means no peak has been accepted yet; both return to these values after each
        /// counted repetition.
        /// </summary>
        double minAngle = 360f;
        double maxAngle = 0f;

        /// <summary>
        /// Per-repetition averages from Analize: the swing from trough to peak in radians divided
        /// by the seconds between StartTime and EndTime, and that speed divided again by the same
        /// interval.
        /// </summary>
        public double[] AngularVelocity { get; private set; } = new double[5];
        public double[] AngularAceleration { get; private set; } = new double[5];

        /// <summary>
        /// numRep is the live count kept by UpdateInfo; NumRep is the count from the last Analize,
        /// and it is what the text fields and the score CSV use.
        /// </summary>
        int numRep = 0;
        public int NumRep { get; private set; } = 0;

        /// <summary>
        /// The one pending auto-stop timer, or null when none is scheduled; UpdateInfo checks for
        /// null before creating one.
        /// </summary>
        DispatcherTimer automaticStop_Timer;

        public Rodilla_Boca(byte typeScreen, Side side, bool isAutoStop)
        {
            InitializeComponent();
            this.typeScreen = typeScreen;
            this.side = side;
            this.isAutoStop = isAutoStop;

            // The title starts with LIVE for the live window, otherwise with the file name loaded
            // in the matching player.
            if (typeScreen == 0)
            {
                WindowsTitle = "LIVE " + title.ToString() + " " + side.ToString();
            }
            else if (typeScreen == 1)
            {
                WindowsTitle = WorkSpace.playFileName1 + " " + title.ToString() + " " + side.ToString();
            }
            else if (typeScreen == 2)
            {
                WindowsTitle = WorkSpace.playFileName2 + " " + title.ToString() + " " + side.ToString();
            }

            // Playback windows analyse the recording at once; the live window is given zero width
            // and height instead.
            if (typeScreen != 0)
            {
                Analize();
            }
            else
            {
                Width = 0;
                Height = 0;
            }
        }
        /// <summary>
        /// Makes the next UpdateInfo recompute the angle even if Paint has just run.
        /// </summary>
        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        public void UpdateInfo(SpheresList sphereList)
        {
            if (updateInfo)
            {
                // The angle is 180 minus what CheckAngle_Spheres returns for spheres 9, 8, 10 on
                // the right or 5, 4, 6 on the left; any other side keeps the previous angle.
                if (this.side == Side.Right)
                {
                    armFlexion_angle = 180f - sphereList.CheckAngle_Spheres(9, 8, 10);
                }
                else if (this.side == Side.Left)
                {
                    armFlexion_angle = 180f - sphereList.CheckAngle_Spheres(5, 4, 6);
                }

                this.WriteInfo_Thread();

            }
            else
            {
                // Paint already stored this frame's angle, so that value is reused and the flag is
                // set again for the next frame.
                updateInfo = true;
            }

            // Same thresholds as Analize. A repetition needs a trough, then a peak above 130 and
            // more than 20 above the trough, then a fall of more than 20 from the peak to within
            // 20 of the trough or to 90 or below. Example: trough 60, a rise to 150 makes maxAngle
            // 150, and a later 75 is below 130 and below 80, so the count rises and both limits
            // reset.
            if (numRep < 5)
            {
                // The trough follows the angle downward only while no peak has been accepted, so a
                // dip after the peak cannot replace it.
                if (armFlexion_angle < minAngle && maxAngle == 0)
                {
                    minAngle = armFlexion_angle;
                }

                if (armFlexion_angle > maxAngle && armFlexion_angle > minAngle + 20 && armFlexion_angle > 130)
                {
                    maxAngle = armFlexion_angle;
                }
                else if (armFlexion_angle < maxAngle - 20)
                {
                    // A fall that stops short of both limits leaves the peak in place, and the
                    // repetition completes on a later frame.
                    if (armFlexion_angle < minAngle + 20 || armFlexion_angle <= 90)
                    {
                        maxAngle = 0;
                        minAngle = 360;
                        numRep++;
                    }
                }
            }


            // Auto-stop is only for the live window, only once per recording (AutoStop latches
            // until Reset), and only while a course or training session is recording.
            if (!AutoStop && typeScreen == 0)
            {
                if (CourseResult.CourseExecuteHelper.courseExecuteActive || WorkSpace.trainingMode)
                {
                    if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
                    {
                        // The count stops at five, so this test keeps holding on later frames; the
                        // AutoStop latch and the null check keep a second timer from being made.
                        if (numRep >= 5 && isAutoStop)
                        {
                            AutoStop = true;
                            // The timer is created on the main window's dispatcher, so its Tick
                            // runs on that UI thread.
                            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                            {
                                if (automaticStop_Timer == null)
                                {
                                    automaticStop_Timer = new DispatcherTimer(DispatcherPriority.Normal);
                                    automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(300.0);
                                    automaticStop_Timer.Tick += new EventHandler(AutomaticStop_Timer_Tick);
                                    automaticStop_Timer.Start();
                                }
                            }));
                        }
                    }
                }
            }
        }



        /// <summary>
        /// One-shot: the timer is stopped and released first, and the recording is stopped only if
        /// it is still recording 300 ms later, by setting StopRecord_CaseFlag before calling
        /// btRecPress on workSpace_RecordControl2.
        /// </summary>
        private void AutomaticStop_Timer_Tick(object sender, System.EventArgs e)
        {
            automaticStop_Timer.Stop();
            automaticStop_Timer = null;
            if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
            {
                WorkSpace.StopRecord_CaseFlag = true;
                WorkSpace.workSpace_RecordControl2.btRecPress();
            }
        }

        /// <summary>
        /// 紙描画スレッド
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {

            if (this.side == Side.Right)  //右平面
            {
                //点
                OpenTK.Vector3 knee = sphereList.GetPositionSphere(9);
                //引く ボーン方向が分かる
                OpenTK.Vector3 kneeAvec = knee - sphereList.GetPositionSphere(8);
                kneeAvec.Normalize();
                // Label anchor: the unit vector from sphere 8 to sphere 9 (4 to 5 on the left),
                // scaled by 2.2 and added to sphere 9, places the text beyond that joint along the
                // segment.
                OpenTK.Vector3 fu_kneePoint = knee + kneeAvec * 2.2f;

                // Stores the drawn angle so the following UpdateInfo can count with it without
                // recomputing.
                armFlexion_angle = 180f - sphereList.CheckAngle_Spheres(9, 8, 10);

                _3D_geometric.Arc_line(sphereList.GetPositionSphere(9), fu_kneePoint, sphereList.GetPositionSphere(10), armFlexion_angle, 2f, 30);
                _3D_geometric.DrawText2(fu_kneePoint, armFlexion_angle.ToString("N2") + "°", System.Drawing.Color.White, angleX, angleY, resolution_w, resolution_h, kagami);
            }
            else if (this.side == Side.Left) //左平面
            {
                //点
                OpenTK.Vector3 knee = sphereList.GetPositionSphere(5);
                //引く ボーン方向が分かる
                OpenTK.Vector3 kneeAvec = knee - sphereList.GetPositionSphere(4);
                kneeAvec.Normalize();
                OpenTK.Vector3 fu_kneePoint = knee + kneeAvec * 2.2f;

                armFlexion_angle = 180f - sphereList.CheckAngle_Spheres(5, 4, 6);

                _3D_geometric.Arc_line(sphereList.GetPositionSphere(5), fu_kneePoint, sphereList.GetPositionSphere(6), armFlexion_angle, 2f, 30);
                _3D_geometric.DrawText2(fu_kneePoint, armFlexion_angle.ToString("N2") + "°", System.Drawing.Color.White, angleX, angleY, resolution_w, resolution_h, kagami);
            }
            this.WriteInfo_Thread();

            // Tells the next UpdateInfo that armFlexion_angle is already current for this frame.
            updateInfo = false;
        }

        /// <summary>
        /// Has an empty body, so this measurement adds nothing to the 2D view.
        /// </summary>
        public void _2D_Paint(DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }

        /// <summary>
        /// Returns at once for the live window. For playback it starts a thread whose only work is
        /// a dispatcher Invoke, so the caller does not wait on the UI update; only the columns for
        /// the first NumRep repetitions are written.
        /// </summary>
        void WriteInfo_Thread()
        {
            if (typeScreen == 0)
            {
                return;
            }

            Thread thread = new Thread(new ThreadStart(delegate
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    // Each block fills one repetition's column; with NumRep 3 only the first three
                    // columns change.
                    if (NumRep > 0)
                    {
                        txtData1_1.Text = ElbowFlexionAngle_Max[0].ToString("N2");
                        txtData2_1.Text = ElbowFlexionAngle_Min[0].ToString("N2");
                        txtData3_1.Text = AngularVelocity[0].ToString("N2");
                        txtData4_1.Text = AngularAceleration[0].ToString("N2");
                    }
                    if (NumRep > 1)
                    {
                        txtData1_2.Text = ElbowFlexionAngle_Max[1].ToString("N2");
                        txtData2_2.Text = ElbowFlexionAngle_Min[1].ToString("N2");
                        txtData3_2.Text = AngularVelocity[1].ToString("N2");
                        txtData4_2.Text = AngularAceleration[1].ToString("N2");
                    }
                    if (NumRep > 2)
                    {
                        txtData1_3.Text = ElbowFlexionAngle_Max[2].ToString("N2");
                        txtData2_3.Text = ElbowFlexionAngle_Min[2].ToString("N2");
                        txtData3_3.Text = AngularVelocity[2].ToString("N2");
                        txtData4_3.Text = AngularAceleration[2].ToString("N2");
                    }
                    if (NumRep > 3)
                    {
                        txtData1_4.Text = ElbowFlexionAngle_Max[3].ToString("N2");
                        txtData2_4.Text = ElbowFlexionAngle_Min[3].ToString("N2");
                        txtData3_4.Text = AngularVelocity[3].ToString("N2");
                        txtData4_4.Text = AngularAceleration[3].ToString("N2");
                    }
                    if (NumRep > 4)
                    {
                        txtData1_5.Text = ElbowFlexionAngle_Max[4].ToString("N2");
                        txtData2_5.Text = ElbowFlexionAngle_Min[4].ToString("N2");
                        txtData3_5.Text = AngularVelocity[4].ToString("N2");
                        txtData4_5.Text = AngularAceleration[4].ToString("N2");
                    }
                }));
            }));
            thread.Start();
        }

        /// <summary>
        /// Releases the MeasureHelper reference for this window's mode and clears
        /// WorkSpace.liveComment.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            switch (typeScreen)
            {
                case 0:
                    MeasureHelper.measureControlLive = null;
                    break;
                case 1:
                    MeasureHelper.measureControlPlay1 = null;
                    break;
                case 2:
                    MeasureHelper.measureControlPlay2 = null;
                    break;
            }
            WorkSpace.liveComment = "";
        }


        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging works only while the owner has set IsMovable.
            if (this.IsMovable)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Clears live counting and the auto-stop latch; it does not touch automaticStop_Timer,
        /// which CancelAutoStopTime handles.
        /// </summary>
        public void Reset()
        {
            initial = true;
            AutoStop = false;
            numRep = 0;
            minAngle = 360f;
            maxAngle = 0f;
            // Playback windows blank all twenty fields with a dash before Analize reruns; they
            // show new values only on the next WriteInfo_Thread call, and columns past the new
            // NumRep keep the dash.
            if (typeScreen != 0)
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    this.txtData1_1.Text = "ー";
                    this.txtData2_1.Text = "ー";
                    this.txtData3_1.Text = "ー";
                    this.txtData4_1.Text = "ー";

                    this.txtData1_2.Text = "ー";
                    this.txtData2_2.Text = "ー";
                    this.txtData3_2.Text = "ー";
                    this.txtData4_2.Text = "ー";

                    this.txtData1_3.Text = "ー";
                    this.txtData2_3.Text = "ー";
                    this.txtData3_3.Text = "ー";
                    this.txtData4_3.Text = "ー";

                    this.txtData1_4.Text = "ー";
                    this.txtData2_4.Text = "ー";
                    this.txtData3_4.Text = "ー";
                    this.txtData4_4.Text = "ー";

                    this.txtData1_5.Text = "ー";
                    this.txtData2_5.Text = "ー";
                    this.txtData3_5.Text = "ー";
                    this.txtData4_5.Text = "ー";
                }));
                Analize();
            }
        }
        /// <summary>
        /// Writes the score file named after title into the given folder: a header for five
        /// repetitions, then one row each for peak, trough, speed and acceleration with NumRep
        /// values. Errors are logged at Normal level, and the writer is closed in finally. The live
        /// window writes nothing.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            if (typeScreen == 0)
            {
                return;
            }

            CsvFileWriter writer = null;

            try
            {
                writer = new CsvFileWriter(path + "\\" + title + "_score.csv");

                CsvRow row = new CsvRow();
                row.Add("Record");
                row.Add("Repetition 1");
                row.Add("Repetition 2");
                row.Add("Repetition 3");
                row.Add("Repetition 4");
                row.Add("Repetition 5");
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("ELBOW_FLEXION_MAX(deg)");
                for (int i = 0; i < NumRep; i++)
                {
                    row.Add(ElbowFlexionAngle_Max[i].ToString("N2"));
                }
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("ELBOW_FLEXION_MIN(deg)");
                for (int i = 0; i < NumRep; i++)
                {
                    row.Add(ElbowFlexionAngle_Min[i].ToString("N2"));
                }
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("ANGULAR_VELOCITY(m/s)");
                for (int i = 0; i < NumRep; i++)
                {
                    row.Add(AngularVelocity[i].ToString("N2"));
                }
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("ANGULAR_ACELERATION(m/s2)");
                for (int i = 0; i < NumRep; i++)
                {
                    row.Add(AngularAceleration[i].ToString("N2"));
                }
                writer.WriteRow(row);
            }
            catch (Exception exception)
            {
                LogOut.WriteLine(exception.Message + Environment.NewLine + exception.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
        }

        #region csvファイル

        /// <summary>
        /// Exports the lists from the last Analize, one row per tracked frame; with no earlier
        /// Analize only the header is written. The first header comes from the application resource
        /// Frame; if that lookup returns null, ToString throws and the error is logged at Debug
        /// level.
        /// </summary>
        public void CreateCSV(string path_cvs)
        {

            CsvFileWriter writer = null;
            try
            {
                // csvファイルの書き込み
                writer = new CsvFileWriter(path_cvs);

                CsvRow row = new CsvRow();
                row.Add(Application.Current.TryFindResource("Frame").ToString());
                row.Add("Time(s)");
                row.Add("ElbowFlexion(deg)");
                row.Add("shoulderAbduction(deg)");
                row.Add("AngularVelocity(rad/s)");
                row.Add("AngularAceleration(rad/s2)");
                writer.WriteRow(row);

                // One row object is cleared and reused for every frame.
                CsvRow row2 = new CsvRow();
                for (int i = 0; i < list_seconds.Count; i++)
                {
                    row2.Clear();
                    row2.Add(list_frames[i].ToString("N0"));
                    // Time is truncated, not rounded, to three decimals.
                    row2.Add(this.DecimalPlaceNoRounding(list_seconds[i], 3));
                    row2.Add(list_elbowFlexion[i].ToString("N2"));
                    row2.Add(list_soulderAbduction[i].ToString("N2"));
                    row2.Add(list_angularVelocity[i].ToString("N2"));
                    row2.Add(list_angularAceleration[i].ToString("N2"));
                    writer.WriteRow(row2);
                }
            }
            catch (Exception exception)
            {
                LogOut.WriteLine(exception.Message + Environment.NewLine + exception.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                if (writer != null)
                {
                    // ファイルを閉じる
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }


        }
        #endregion



        /// <summary>
        /// Per-frame series built by Analize; all six gain one entry together for each frame with a
        /// tracked wrist, so they share indices.
        /// </summary>
        List<long> list_frames = new List<long>();
        List<double> list_angularVelocity = new List<double>();
        List<double> list_angularAceleration = new List<double>();

        List<double> list_seconds = new List<double>();

        List<double> list_elbowFlexion = new List<double>();

        List<double> list_soulderAbduction = new List<double>();
        /// <summary>
        /// Truncates toward zero at the given number of decimals, then formats with exactly that
        /// many. Example: 1.23456 with 3 becomes 1234.56, then 1234, then 1.234, giving the string
        /// 1.234; -1.2345 gives -1.234.
        /// </summary>
        string DecimalPlaceNoRounding(double d, int decimalPlaces = 2)
        {
            d *= Math.Pow(10, decimalPlaces);
            d = Math.Truncate(d);
            d /= Math.Pow(10, decimalPlaces);
            return String.Format("{0:F" + Math.Abs(decimalPlaces) + "}", d);
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Hands focus back to the main window; setting Topmost on and then off brings it to
            // the front without leaving it always on top.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Same focus hand-back after a mouse release on this window.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Stops a scheduled auto-stop before it fires; AutoStop stays set, so no new timer is made
        /// until Reset.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // MeasureHelper minimizes the window for this mode.
            MeasureHelper.Window_Minimize(typeScreen);
        }

        /// <summary>
        /// Replays the recording loaded in this mode's player and rebuilds every result; it returns
        /// early for the live window. Frames from the saved start to end frame, inclusive, are
        /// read, and the angle is computed where this side's wrist is tracked. Up to five
        /// repetitions are stored with the live thresholds, and per-frame and per-repetition speeds
        /// are derived. It then writes the score CSV and sets IsAnalized.
        /// </summary>
        void Analize()
        {

            // Lists and EndTime are cleared so a rerun from Reset starts empty; the other
            // per-repetition arrays are only overwritten for repetitions found again.
            list_frames.Clear();
            list_angularVelocity.Clear();
            list_angularAceleration.Clear();
            list_seconds.Clear();
            list_elbowFlexion.Clear();
            list_soulderAbduction.Clear();
            Array.Clear(EndTime, 0, EndTime.Length);

            long startFrame;
            long endframe;
            string pathName;
            // Passed by ref to PlayFileGeneric_Open together with fileStream and
            // fileStreamFrameTable; each frame read then uses the stream, table and count from
            // that call.
            byte skeletonMaxCountSave = 3;
            FileStream fileStream = null;
            List<long> fileStreamFrameTable = new List<long>();
            short bodyID = 0;

            //ファイル選択
            if (typeScreen == 1)
            {
                pathName = WorkSpace.workSpace_playerControl1.FileName;
            }
            else if (typeScreen == 2)
            {
                pathName = WorkSpace.workSpace_playerControl2.FileName;
            }
            else
            {
                return;
            }


            // This try has only a finally. The stream is closed on any error, but an exception
            // still leaves Analize, for example when Substring fails because the folder name has
            // fewer than 21 characters after the last backslash.
            try
            {
                long fps = 0;
                long startTime = 0;
                TimeSpan colorTimeSpan = TimeSpan.Zero;
                Vector4 floorClipPlane = new Vector4();
                ushort capturedUserCount = 0;
                List<IReadOnlyDictionary<JointType, Joint>> allJoints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> rightHandStates = new List<HandState>();
                List<HandState> leftHandStates = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> bonesInfo = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
                SpheresList sphereList = new SpheresList(TypeOfSpheresList.Bone);

                //ファイル名のみ取得
                string streamName = pathName.Substring(pathName.LastIndexOf('\\') + 1, 21);

                string pathFileSave = "";

                //ファイル名作成
                pathFileSave = Path.Combine(pathName, "Kinect-Body-" + streamName + ".kb");

                //ファイルオープンと最大フレーム数の取得
                long allFrame = BodyFile.PlayFileGeneric_Open(pathFileSave, ref fileStream, ref fileStreamFrameTable, ref skeletonMaxCountSave);

                // The range comes from FileState.info in the recording folder when both saved
                // frames are non-negative; otherwise it runs from frame 0 to the frame count from
                // the file.
                FileStateSave fileStateSave = new FileStateSave(pathName + "\\FileState.info");

                //ステート情報が保存されているかどうか
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    startFrame = fileStateSave.fileStateInfo.Start_Frame;
                    endframe = fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    startFrame = 0;
                    endframe = allFrame;
                }

                TimeSpan startColorTimeSpan = TimeSpan.Zero;

                // ssr is the repetition slot being filled; curr_angle and start_end play the roles
                // of the live minAngle and maxAngle.
                int ssr = 0;


                double curr_angle = 360;
                double start_end = 0;

                // Inclusive bound; indices outside the frame table are skipped by the check below
                // rather than read.
                for (long i = startFrame; i <= endframe; i++)
                {

                    if ((i < fileStreamFrameTable.Count) && (i >= 0))
                    {
                        fileStream.Seek(fileStreamFrameTable[(int)i], SeekOrigin.Begin);
                        //データ取得
                        BodyFile.PlayFileGeneric_GetFrame(skeletonMaxCountSave, fileStream, ref startTime, ref fps, ref colorTimeSpan, ref floorClipPlane, ref capturedUserCount, allJoints, rightHandStates, leftHandStates, bonesInfo);

                        // Times are measured from the color timestamp of the range's first frame.
                        if (i == startFrame)
                        {
                            startColorTimeSpan = colorTimeSpan;
                        }

                        if (allJoints.Count >= 1)
                        {
                            // CalculateBodyID picks the body from this frame's joints, and
                            // sphereList is refreshed with that body before any angle is read.
                            bodyID = CalculateBodyID(typeScreen, allJoints);

                            MeasureHelper.Charge_NewJointsValues(ref sphereList, floorClipPlane, allJoints, rightHandStates, leftHandStates, bodyID);
                            if (capturedUserCount > 0)
                            {
                                JointTrackingState checkJoint;
                                if (this.side == Side.Left)
                                {
                                    checkJoint = sphereList.GetJointTrakingState((int)JointType.WristLeft);
                                }
                                else
                                {
                                    checkJoint = sphereList.GetJointTrakingState((int)JointType.WristRight);
                                }

                                // Frames where this wrist is not tracked add nothing to the lists
                                // or the repetition count.
                                if (checkJoint == JointTrackingState.Tracking)
                                {
                                    double angleR = 0;
                                    double angleY;
                                    if (this.side == Side.Right)
                                    {
                                        //角度
                                        angleR = 180f - sphereList.CheckAngle_Spheres(9, 8, 10);
                                        // angleY goes only into the shoulder column of the
                                        // per-frame export; the two sides' calls differ in one
                                        // flag and the joints used.
                                        angleY = sphereList.DrawCompareBonesOnPlane(1, 20, 1, (int)JointType.ShoulderRight, (int)JointType.ElbowRight, 0, 0, 0, 0, true, true, false, TypeOfAngleDivision._270, false, false);
                                    }
                                    else
                                    {
                                        angleR = 180f - sphereList.CheckAngle_Spheres(5, 4, 6);
                                        angleY = sphereList.DrawCompareBonesOnPlane(1, 20, 1, (int)JointType.ShoulderLeft, (int)JointType.ElbowLeft, 0, 0, 0, 0, true, false, false, TypeOfAngleDivision._270, false, false);
                                    }

                                    // After five stored repetitions, per-frame values are still
                                    // collected but no slot is written.
                                    if (ssr < 5)
                                    {
                                        // EndTime is cleared at the start of each run, so every
                                        // slot starts without a stored peak.
                                        if (angleR < curr_angle && EndTime[ssr] == TimeSpan.Zero)
                                        {
                                            StartTime[ssr] = colorTimeSpan;
                                            ElbowFlexionAngle_Min[ssr] = angleR;
                                            curr_angle = angleR;
                                        }

                                        // Each higher peak in the slot moves EndTime and the
                                        // maximum; the trough stays at the last new low before the
                                        // first peak.
                                        if (angleR > start_end && angleR > curr_angle + 20 && angleR > 130)
                                        {
                                            EndTime[ssr] = colorTimeSpan;
                                            ElbowFlexionAngle_Max[ssr] = angleR;
                                            start_end = angleR;
                                        } else if(angleR < start_end-20)
                                        {
                                            // Example: trough 60, peak 150; a frame at 75 is more
                                            // than 20 below 150 and under 80, so slot ssr closes
                                            // and the next frame starts slot ssr plus one.
                                            if (angleR < curr_angle + 20 || angleR <= 90)
                                            {
                                                start_end = 0;
                                                curr_angle = 360;
                                                ssr++;
                                            }
                                        }
                                    }

                                    list_frames.Add(i);
                                    list_seconds.Add((colorTimeSpan - startColorTimeSpan).TotalSeconds);
                                    list_elbowFlexion.Add(angleR);
                                    list_soulderAbduction.Add(angleY);

                                    // The first tracked frame has no earlier sample, so its speed
                                    // and acceleration are 0.
                                    if (list_angularVelocity.Count == 0)
                                    {
                                        list_angularVelocity.Add(0);
                                        list_angularAceleration.Add(0);
                                    }
                                    else
                                    {
                                        // num_2 is the previous entry's index in every list.
                                        // Example: angles 60 then 70 at 0.0 s and 0.1 s give 10
                                        // degrees, or 0.1745 rad, over 0.1 s, a speed of 1.745
                                        // rad/s.
                                        int num_2 = list_seconds.Count() - 2;
                                        double time = list_seconds.Last() - list_seconds[num_2];
                                        double angle = OpenTK.MathHelper.DegreesToRadians(list_elbowFlexion.Last() - list_elbowFlexion[num_2]);
                                        list_angularVelocity.Add(angle / time);
                                        // Acceleration is the change in speed from the previous
                                        // tracked frame, divided by the frame interval.
                                        list_angularAceleration.Add((list_angularVelocity.Last() - list_angularVelocity[num_2]) / time);
                                    }

                                }
                            }
                        }
                    }
                }

                // A repetition with a peak but no later fall is not counted. Example: trough 60 at
                // 1.0 s and peak 150 at 2.0 s give 90 degrees, or 1.5708 rad, over 1.0 s, so both
                // speed and acceleration are 1.5708.
                NumRep = ssr;
                for (int i = 0; i < NumRep; i++)
                {
                    AngularVelocity[i] = OpenTK.MathHelper.DegreesToRadians(ElbowFlexionAngle_Max[i] - ElbowFlexionAngle_Min[i]) / (EndTime[i] - StartTime[i]).TotalSeconds;
                    AngularAceleration[i] = AngularVelocity[i] / (EndTime[i] - StartTime[i]).TotalSeconds;
                }
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Close();
            }

            try
            {
                // RecordMaxScore logs its own file errors; any other exception here is discarded,
                // so IsAnalized is still set.
                if (pathName != "")
                {
                    RecordMaxScore(pathName);
                }
            }
            catch { }
            IsAnalized = true;
        }
    }
}
