/*
 * Measures elbow flexion for one arm side, either live or from a recorded body file. It detects up
 * to five flexion repetitions with the same threshold rule in two places. For live windows
 * (typeScreen 0), UpdateInfo and Paint compute the angle each frame and count repetitions, and
 * when recording in course or training mode a 300 ms timer stops the recording after five
 * repetitions. For playback windows (typeScreen 1 or 2), Analize reads every frame of the
 * recording. It fills parallel per-frame lists for CreateCSV and per-repetition arrays for the
 * on-screen table, and it writes a score CSV through RecordMaxScore. Reset clears the counters
 * and, for playback, repeats the analysis.
 */
using Microsoft.Kinect;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;


namespace DRABEVEL.Measure.TelmeVik
{
    public partial class FlexionCodo_HombroEnAbduccion : Window, MeasureControl
    {
        private MeasureControlType measureType;
        public MeasureControlType MeasureType { get { return measureType; } }
        public bool IsMovable { get; set; } = false;

        /// <summary>
        /// 0 means a live window; 1 and 2 select the first or second player, which decides the
        /// title, the file that Analize reads and the MeasureHelper slot cleared on closing.
        /// </summary>
        private byte typeScreen;
        private Side side;
        private string title = "FlexionCodo_HombroAbduccion";
        private string windowsTitle;

        public string WindowsTitle
        {
            get { return windowsTitle; }
            set
            {
                windowsTitle = value;
                this.txtTitle.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    this.txtTitle.Text = windowsTitle;
                }));
            }
        }

        public bool IsAnalized { get; private set; }
        public long SelectedFrame { get; private set; } = -1;

        /// <summary>
        /// AutoStop latches once the five-repetition stop has been scheduled, so it is scheduled
        /// once per run until Reset clears it; isAutoStop is the constructor switch that allows the
        /// stop at all.
        /// </summary>
        private bool AutoStop = false;
        private bool isAutoStop = true;

        /// <summary>
        /// The per-repetition arrays hold five slots, indexed by repetition number 0 to 4. The
        /// detection guards numRep &lt; 5 before indexing, so a sixth repetition is never written.
        /// </summary>
        public TimeSpan[] StartTime { get; private set; } = new TimeSpan[5];
        public TimeSpan[] EndTime { get; private set; } = new TimeSpan[5];
        private bool initial = true;
        public double[] ElbowFlexionAngle_Max { get; private set; } = new double[5];
        public double[] ElbowFlexionAngle_Min { get; private set; } = new double[5];

        public double[] AngularVelocity { get; private set; } = new double[5];
        public double[] AngularAceleration { get; private set; } = new double[5];
        /// <summary>
        /// Paint sets this false after computing the angle itself. The next UpdateInfo then reuses
        /// that angle instead of recomputing it, and sets the flag back to true.
        /// </summary>
        private bool updateInfo = true;
        /// <summary>
        /// 360 acts as a "no minimum yet" value, so the first angle seen in a repetition is always
        /// lower and becomes the minimum.
        /// </summary>
        private double minAngle = 360;

        /// <summary>
        /// Latest live elbow flexion angle, shared between Paint and UpdateInfo.
        /// </summary>
        private double armFlexion_angle = 0;

        /// <summary>
        /// Live repetition counter, separate from the NumRep property, which only Analize sets.
        /// </summary>
        private int numRep = 0;

        /// <summary>
        /// 0 means no peak has been recorded yet for the current repetition. While it stays 0 the
        /// live minimum can keep falling.
        /// </summary>
        private double maxAngle = 0;

        /// <summary>
        /// Parallel lists filled by Analize, with one entry per kept frame at the same index.
        /// CreateCSV reads them side by side.
        /// </summary>
        private List<long> list_frames = new List<long>();
        private List<double> list_angularVelocity = new List<double>();
        private List<double> list_angularAceleration = new List<double>();
        private List<double> list_seconds = new List<double>();

        private List<double> list_elbowFlexion = new List<double>();
        private List<double> list_soulderAbduction = new List<double>();
        public int NumRep { get; private set; }

        /// <summary>
        /// Created on the main window's dispatcher when five live repetitions are reached. It is
        /// null when no stop is pending, which is how duplicate timers are avoided.
        /// </summary>
        System.Windows.Threading.DispatcherTimer automaticStop_Timer = null;
        /// <summary>
        /// The title is built before the window is shown. A playback window runs the full file
        /// analysis inside the constructor, so the matching WorkSpace player control must already
        /// hold a file name.
        /// </summary>
        public FlexionCodo_HombroEnAbduccion(byte typeScreen, Side side, bool isAutoStop)
        {
            InitializeComponent();
            this.typeScreen = typeScreen;
            this.side = side;
            this.isAutoStop = isAutoStop;
            switch (typeScreen)
            {
                case 0:
                    this.WindowsTitle = "LIVE " + title + " " + side.ToString();

                    break;
                case 1:
                    this.WindowsTitle = WorkSpace.playFileName1 + " " + title + " " + side.ToString();
                    break;
                case 2:
                    this.WindowsTitle = WorkSpace.playFileName2 + " " + title + " " + side.ToString();
                    break;
            }

            // A live window is given zero size so it stays out of sight. It still receives
            // UpdateInfo and Paint calls for counting.
            if (typeScreen == 0)
            {
                this.Width = 0;
                this.Height = 0;
            }
            else
            {
                Analize();
            }


        }

        /// <summary>
        /// Forces the next UpdateInfo to recompute the angle even if Paint has just set it.
        /// </summary>
        public void ForceUpdateFlag()
        {
            this.updateInfo = true;
        }

        /// <summary>
        /// Called per frame with the current spheres. It refreshes the angle, advances the live
        /// repetition state machine and may schedule the automatic stop.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            // The angle is 180 minus the value CheckAngle_Spheres returns, so a return of 150
            // gives 30.
            if (updateInfo)
            {
                if (side == Side.Right)
                {
                    armFlexion_angle = 180 - sphereList.CheckAngle_Spheres(9, 8, 10);
                }
                else
                if (side == Side.Left)
                {
                    armFlexion_angle = 180 - sphereList.CheckAngle_Spheres(5, 4, 6);
                }

                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }

            // Repetition rule: the minimum follows the angle down until a peak exists. A peak
            // counts only when it is above 90 and more than 20 above the minimum. For example,
            // with a minimum of 10 and a rise to 120, the peak is 120. A later drop to 25 is below
            // 100 and below 30, so the repetition counts and both extremes reset.
            if (numRep < 5)
            {
                if (armFlexion_angle < minAngle && maxAngle == 0)
                {
                    minAngle = armFlexion_angle;
                }

                if (armFlexion_angle > maxAngle && armFlexion_angle > minAngle + 20 && armFlexion_angle > 90)
                {
                    maxAngle = armFlexion_angle;
                }
                else if (armFlexion_angle < maxAngle - 20)
                {
                    // The drop must also come back near the starting minimum, or to 15 or less, so
                    // a partial dip from the peak does not count.
                    if (armFlexion_angle < minAngle + 20 || armFlexion_angle <= 15)
                    {
                        maxAngle = 0;
                        minAngle = 360;
                        numRep++;
                    }
                }
            }

            // The stop only applies to live windows while view 2 is recording and a course or
            // training mode is active.
            if (AutoStop == false && typeScreen == 0)
            {
                if (CourseResult.CourseExecuteHelper.courseExecuteActive || WorkSpace.trainingMode)
                {
                    if (WorkSpace.state_view2 == WorkSpace.State.RECORDING) //solo aplica en live
                    {
                        if (isAutoStop)
                        {
                            if (numRep >= 5)
                            {
                                AutoStop = true;
                                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                {
                                    // The timer is created on the main window's dispatcher so its
                                    // Tick runs on that UI thread.
                                    if (automaticStop_Timer == null)
                                    {
                                        automaticStop_Timer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
                                        automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(300);
                                        automaticStop_Timer.Tick += AutomaticStop_Timer_Tick;
                                        automaticStop_Timer.Start();
                                    }
                                }));

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The timer fires once. It is stopped and cleared first, then the recording state is
        /// checked again, because recording may have ended during the 300 ms wait.
        /// </summary>
        private void AutomaticStop_Timer_Tick(object sender, EventArgs e)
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
        /// Draws the abduction comparison and the elbow angle arc for the chosen side, and stores
        /// the angle for the next UpdateInfo. The return value of DrawCompareBonesOnPlane is not
        /// used here, while Analize keeps it as the shoulder abduction angle.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            if (side == Side.Right)
            {
                sphereList.DrawCompareBonesOnPlane(1, 20, 1, 8, 9, angleX, angleY, resolution_w, resolution_h, kagami, true, true, SpheresList.TypeOfAngleDivision._270);

                // The label is placed 2.2 units beyond sphere 9, along the direction from sphere 8
                // to sphere 9.
                Vector3 Elbow_Shoulder_Vector = sphereList.GetPositionSphere(9) - sphereList.GetPositionSphere(8);
                Elbow_Shoulder_Vector.Normalize();

                Vector3 posAngle = sphereList.GetPositionSphere(9) + (Elbow_Shoulder_Vector * 2.2f);

                armFlexion_angle = 180 - sphereList.CheckAngle_Spheres(9, 8, 10);

                _3D_geometric.Arc_line(sphereList.GetPositionSphere(9), posAngle, sphereList.GetPositionSphere(10), armFlexion_angle, 2, 30);
                _3D_geometric.DrawText2(posAngle, armFlexion_angle.ToString("N2") + "°", System.Drawing.Color.White, angleX, angleY, resolution_w, resolution_h, kagami);
            }
            else if (side == Side.Left)
            {
                sphereList.DrawCompareBonesOnPlane(1, 20, 1, 4, 5, angleX, angleY, resolution_w, resolution_h, kagami, false, true, SpheresList.TypeOfAngleDivision._270);

                Vector3 Elbow_Shoulder_Vector = sphereList.GetPositionSphere(5) - sphereList.GetPositionSphere(4);
                Elbow_Shoulder_Vector.Normalize();

                Vector3 posAngle = sphereList.GetPositionSphere(5) + (Elbow_Shoulder_Vector * 2.2f);

                armFlexion_angle = 180 - sphereList.CheckAngle_Spheres(5, 4, 6);

                _3D_geometric.Arc_line(sphereList.GetPositionSphere(5), posAngle, sphereList.GetPositionSphere(6), armFlexion_angle, 2, 30);
                _3D_geometric.DrawText2(posAngle, armFlexion_angle.ToString("N2") + "°", System.Drawing.Color.White, angleX, angleY, resolution_w, resolution_h, kagami);
            }

            WriteInfo_Thread();

            // Tells the following UpdateInfo to reuse the angle computed here.
            updateInfo = false;
        }



        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {

        }

        /// <summary>
        /// Fills the result table for each counted repetition: cells for repetition k are shown
        /// once NumRep exceeds k minus 1. It does nothing for live windows. The new thread only
        /// hands the work to this window's dispatcher, because the text boxes must be set on the UI
        /// thread.
        /// </summary>
        private void WriteInfo_Thread()
        {
            if (typeScreen == 0)
            {
                return;
            }
            Thread thread = new Thread(delegate ()
            {

                this.Dispatcher.Invoke(() =>
                {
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

                });

            });
            thread.Start();
        }

        /// <summary>
        /// Frees the MeasureHelper slot that matches this window's screen type, so a new
        /// measurement window can take its place.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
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

        /// <summary>
        /// Dragging is allowed only when IsMovable has been set.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsMovable)
                DragMove();
        }




        /// <summary>
        /// Restores the starting repetition state and allows the automatic stop again.
        /// </summary>
        public void Reset()
        {
            this.initial = true;
            this.AutoStop = false;
            this.numRep = 0;
            this.minAngle = 360;
            this.maxAngle = 0;

            // Playback windows blank every table cell with a dash and then rerun the analysis, on
            // this window's dispatcher.
            if (typeScreen != 0)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    txtData1_1.Text = "ー";
                    txtData2_1.Text = "ー";
                    txtData3_1.Text = "ー";
                    txtData4_1.Text = "ー";

                    txtData1_2.Text = "ー";
                    txtData2_2.Text = "ー";
                    txtData3_2.Text = "ー";
                    txtData4_2.Text = "ー";

                    txtData1_3.Text = "ー";
                    txtData2_3.Text = "ー";
                    txtData3_3.Text = "ー";
                    txtData4_3.Text = "ー";

                    txtData1_4.Text = "ー";
                    txtData2_4.Text = "ー";
                    txtData3_4.Text = "ー";
                    txtData4_4.Text = "ー";

                    txtData1_5.Text = "ー";
                    txtData2_5.Text = "ー";
                    txtData3_5.Text = "ー";
                    txtData4_5.Text = "ー";

                    Analize();
                }));
            }

        }

        /// <summary>
        /// Writes a score table named after the title into the given folder. The header always
        /// lists five repetitions, but each metric row has only NumRep values, so rows are shorter
        /// when fewer repetitions were found. Errors are logged, and the writer is closed in every
        /// case.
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
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);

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

        /// <summary>
        /// Writes one row per frame that Analize kept. The time is truncated to three decimals, the
        /// frame number uses N0 and the angles and rates use N2. For live windows the lists are
        /// empty, so only the header is written.
        /// </summary>
        public void CreateCSV(string path_cvs)
        {
            CsvFileWriter writer = null;
            try
            {
                writer = new CsvFileWriter(path_cvs);
                CsvRow row = new CsvRow();


                // The first column header comes from the application's resources under the key
                // "Frame".
                row.Add(Application.Current.TryFindResource("Frame").ToString());
                row.Add("Time(s)");
                row.Add("ElbowFlexion(deg)");
                row.Add("shoulderAbduction(deg)");
                row.Add("AngularVelocity(rad/s)");
                row.Add("AngularAceleration(rad/s2)");

                writer.WriteRow(row);

                CsvRow row_temp = new CsvRow();
                // One row object is cleared and refilled for each frame.
                for (int i = 0; i < list_seconds.Count; i++)
                {
                    row_temp.Clear();
                    row_temp.Add(list_frames[i].ToString("N0"));
                    row_temp.Add(DecimalPlaceNoRounding(list_seconds[i], 3));
                    row_temp.Add(list_elbowFlexion[i].ToString("N2"));
                    row_temp.Add(list_soulderAbduction[i].ToString("N2"));
                    row_temp.Add(list_angularVelocity[i].ToString("N2"));
                    row_temp.Add(list_angularAceleration[i].ToString("N2"));

                    writer.WriteRow(row_temp);
                }


            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);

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

        /// <summary>
        /// Truncates toward zero instead of rounding. For example, 1.23456 with 3 places becomes
        /// 1234.56, then 1234, then 1.234, and is written as "1.234".
        /// </summary>
        private string DecimalPlaceNoRounding(double d, int decimalPlaces = 2)
        {
            d = d * Math.Pow(10, decimalPlaces);
            d = Math.Truncate(d);
            d = d / Math.Pow(10, decimalPlaces);
            return string.Format("{0:F" + Math.Abs(decimalPlaces).ToString() + "}", d);
        }

        /// <summary>
        /// Hands activation back to the main window. Toggling Topmost on and off brings it to the
        /// front without leaving it always on top.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        private void Window_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Cancels a pending automatic stop, if one was scheduled.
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
            MeasureHelper.Window_Minimize(typeScreen);
        }

        /// <summary>
        /// Reads the playback recording frame by frame. It records angles and finite-difference
        /// rates per kept frame and the repetition extremes and times, then derives per-repetition
        /// velocity and acceleration. It ends by writing the score file.
        /// </summary>
        private void Analize()
        {
            list_frames.Clear();
            list_angularVelocity.Clear();
            list_angularAceleration.Clear();
            list_seconds.Clear();
            list_elbowFlexion.Clear();
            list_soulderAbduction.Clear();
            // Only EndTime is cleared here. The detection below depends on it being zero for a
            // repetition that has no peak yet.
            Array.Clear(EndTime, 0, EndTime.Length);

            long Start_Frame;
            long End_Frame;
            string fileName;
            // Passed by ref to the open call. Whatever value it holds afterward is used for every
            // frame read.
            byte version = 3;
            FileStream fs = null;
            List<long> filePositions = new List<long>();
            short bodyID = 0;
            // Live windows have no file, so the method returns before any state is marked
            // analysed.
            if (typeScreen == (byte)1)
            {
                fileName = WorkSpace.workSpace_playerControl1.FileName;
            }
            else if (typeScreen == (byte)2)
            {
                fileName = WorkSpace.workSpace_playerControl2.FileName;
            }
            else
            {
                return;
            }

            try
            {


                long fTime = 0;
                long glTime = 0;
                TimeSpan relativeTime = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 floorClipPlane;
                floorClipPlane = new Microsoft.Kinect.Vector4();
                ushort bodyCount = 0;

                List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> leftHandStates = new List<HandState>();
                List<HandState> rightHandStates = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientation = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
                SpheresList sphereList_bone = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Takes exactly 21 characters after the last backslash of the folder path. A
                // shorter final segment makes Substring throw, and the exception leaves the
                // method.
                string file_name = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
                string body_file = "";

                body_file = Path.Combine(fileName, "Kinect-Body-" + file_name + ".kb");

                long end_pos = BodyFile.PlayFileGeneric_Open(body_file, ref fs, ref filePositions, ref version);

                FileStateSave fileStateSave = new FileStateSave(fileName + "\\FileState.info");
                // A saved range is used only when both ends are non-negative. Otherwise the whole
                // file is read, from frame 0 to the end position returned by the open call.
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    Start_Frame = fileStateSave.fileStateInfo.Start_Frame;
                    End_Frame = fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    Start_Frame = 0;
                    End_Frame = end_pos;
                }

                TimeSpan timeReset = TimeSpan.Zero;
                int numRep = 0;
                double minAngle = 360;
                double maxAngle = 0;

                // The range is inclusive. Indices outside the frame position list are skipped, so
                // an end value past the list only produces skipped iterations.
                for (long i = Start_Frame; i <= End_Frame; i++)
                {
                    if (i >= filePositions.Count || i < 0)
                    {
                        continue;
                    }

                    fs.Seek(filePositions[(int)i], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(
                         version,
                         fs,
                         ref fTime,
                         ref glTime,
                         ref relativeTime,
                         ref floorClipPlane,
                         ref bodyCount,
                         joints,
                         leftHandStates,
                         rightHandStates,
                         jointOrientation);

                    // Times in the per-frame list are measured from the first frame of the range.
                    // This is captured before any frame is skipped for missing bodies.
                    if (i == Start_Frame)
                    {
                        timeReset = relativeTime;
                    }

                    // Frames are skipped, and left out of every list, when no joints are read,
                    // when the body count is zero or when sphere 6 or 10 for the chosen side is
                    // not in the Tracking state.
                    if (joints.Count < 1)
                    {
                        continue;
                    }

                    bodyID = KinectDrive.CalculateBodyID(typeScreen, joints);
                    MeasureHelper.Charge_NewJointsValues(ref sphereList_bone, floorClipPlane, joints, leftHandStates, rightHandStates, bodyID);

                    if (bodyCount <= 0)
                    {
                        continue;
                    }
                    SpheresList.Sphere.JointTrackingState trackingState;
                    if (side == Side.Left)
                    {
                        trackingState = sphereList_bone.GetJointTrakingState(6);
                    }
                    else
                    {
                        trackingState = sphereList_bone.GetJointTrakingState(10);
                    }

                    if (trackingState != SpheresList.Sphere.JointTrackingState.Tracking)
                    {
                        continue;
                    }

                    double angleElbowFlexion = 0;
                    double angleShoulderAbduction;
                    if (side == Side.Right)
                    {
                        // With zero size and the drawing flag false, DrawCompareBonesOnPlane is
                        // used here only for its returned angle, which is stored as shoulder
                        // abduction.
                        angleElbowFlexion = 180 - sphereList_bone.CheckAngle_Spheres(9, 8, 10);

                        angleShoulderAbduction = sphereList_bone.DrawCompareBonesOnPlane(1, 20, 1, 8, 9, 0, 0, 0, 0, true, true, false, SpheresList.TypeOfAngleDivision._270);

                    }
                    else
                    {
                        angleElbowFlexion = 180 - sphereList_bone.CheckAngle_Spheres(5, 4, 6);


                        angleShoulderAbduction = sphereList_bone.DrawCompareBonesOnPlane(1, 20, 1, 4, 5, 0, 0, 0, 0, true, false, false, SpheresList.TypeOfAngleDivision._270);
                    }


                    #region DATA_Calculate
                    // This is the same rule as the live counter, with local numRep, minAngle and
                    // maxAngle that hide the fields. The minimum time and angle are stored while
                    // the repetition has no peak time yet. Each new peak overwrites the end time
                    // and maximum.
                    if (numRep < 5)
                    {
                        if (angleElbowFlexion < minAngle && EndTime[numRep] == TimeSpan.Zero)
                        {
                            StartTime[numRep] = relativeTime;
                            ElbowFlexionAngle_Min[numRep] = angleElbowFlexion;
                            minAngle = angleElbowFlexion;


                        }

                        if (angleElbowFlexion > maxAngle && angleElbowFlexion > minAngle + 20 && angleElbowFlexion > 90)
                        {
                            EndTime[numRep] = relativeTime;
                            ElbowFlexionAngle_Max[numRep] = angleElbowFlexion;
                            maxAngle = angleElbowFlexion;
                        }
                        else if (angleElbowFlexion < maxAngle - 20)
                        {
                            if (angleElbowFlexion < minAngle + 20 || angleElbowFlexion <= 15)
                            {
                                maxAngle = 0;
                                minAngle = 360;
                                numRep++;
                            }
                        }
                    }

                    // All six lists grow together here, which keeps one index per kept frame.
                    list_frames.Add(i);
                    list_seconds.Add((relativeTime - timeReset).TotalSeconds);
                    list_elbowFlexion.Add(angleElbowFlexion);
                    list_soulderAbduction.Add(angleShoulderAbduction);
                    // The first kept frame has no earlier frame to difference against, so its
                    // velocity and acceleration are stored as 0.
                    if (list_angularVelocity.Count == 0)
                    {
                        list_angularVelocity.Add(0);
                        list_angularAceleration.Add(0);
                    }
                    else
                    {
                        // The finite difference uses the previous kept frame. Skipped frames widen
                        // d_time. For example, 30° to 40° over 0.033 s ≈ 5.29 rad/s. The
                        // acceleration is the change of that velocity from the previous kept
                        // frame, divided by d_time.
                        int idx = list_seconds.Count - 2;
                        double d_time = list_seconds.Last() - list_seconds[idx];
                        double d_angle = MathHelper.DegreesToRadians(list_elbowFlexion.Last() - list_elbowFlexion[idx]);
                        list_angularVelocity.Add(d_angle / d_time);
                        list_angularAceleration.Add((list_angularVelocity.Last() - list_angularVelocity[idx]) / d_time);
                    }
                    #endregion

                }

                // Per repetition, the velocity is the angle range in radians divided by the time
                // from the minimum to the peak. For example, a minimum of 20 and a maximum of 110
                // reached 1.5 s apart give 1.571 rad / 1.5 s ≈ 1.047 rad/s. The acceleration
                // divides that value by the same 1.5 s, giving ≈ 0.698 rad/s².
                NumRep = numRep;
                for (int i = 0; i < NumRep; i++)
                {

                    AngularVelocity[i] = MathHelper.DegreesToRadians((ElbowFlexionAngle_Max[i] - ElbowFlexionAngle_Min[i])) / (EndTime[i] - StartTime[i]).TotalSeconds;
                    AngularAceleration[i] = AngularVelocity[i] / (EndTime[i] - StartTime[i]).TotalSeconds;
                }

            }

            finally
            {
                // The body file stream is closed even when reading throws. The exception still
                // propagates, so the score file and IsAnalized below are skipped.
                if (fs != null)
                {
                    fs.Close();
                }
            }



            // Writing the score file must not fail the analysis, so any exception here is ignored.
            try
            {
                if (fileName != "")
                {
                    RecordMaxScore(fileName);
                }
            }
            catch
            {

            }

            // Set only after a read loop that completed.
            IsAnalized = true;
        }
    }
}
