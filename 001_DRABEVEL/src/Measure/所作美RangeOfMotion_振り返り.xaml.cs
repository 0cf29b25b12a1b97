/*
 * A WPF window that serves as one measurement control for a range-of-motion review, bound to the
 * live view (typeScreen 0) or to one of two playback views (1 or 2). That slot picks the title
 * prefix in the constructor and the MeasureHelper field cleared in Window_Closed. Paint and
 * UpdateInfo take turns through the updateInfo flag. RecordMaxScore writes a score CSV into a
 * recording folder and first loads one body frame from that folder's Kinect body file through
 * GetJointValues. A DispatcherTimer, when one is pending, stops the second view's recording once,
 * and unloading or CancelAutoStopTime discards it first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media;
using Microsoft.Kinect;
using System.IO;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 所作美RangeOfMotion_振り返り.xaml の相互作用ロジック
    /// </summary>
    public partial class 所作美RangeOfMotion_振り返り : Window, MeasureControl
    {
        private MeasureControlType measureType;
        /// <summary>
        /// 0 means live, 1 and 2 mean playback views; any other value leaves windowsTitle null and
        /// makes Window_Closed clear no MeasureHelper slot.
        /// </summary>
        private byte typeScreen;
        private Side side;
        private string title;

        private string windowsTitle;
        private bool AutoStop;
        /// <summary>
        /// Null whenever no auto-stop is pending; the tick handler, Window_Unloaded and
        /// CancelAutoStopTime each stop it and set it back to null.
        /// </summary>
        private DispatcherTimer automaticStop_Timer;

        public MeasureControlType MeasureType
        {
            get
            {
                return measureType;
            }
        }

        public bool IsMovable
        {
            get;
            set;
        }

        private bool firstFrame = true;
        /// <summary>
        /// Cleared by Paint and restored by the next UpdateInfo, so after a Paint one UpdateInfo
        /// call is skipped; ForceUpdateFlag restores it early.
        /// </summary>
        private bool updateInfo = true;

        public 所作美RangeOfMotion_振り返り(string title, byte typeScreen, Side side)
        {
            InitializeComponent();

            this.side = side;
            this.title = title;
            this.typeScreen = typeScreen;
            switch (typeScreen)
            {
                case 0:
                    this.windowsTitle = "LIVE " + title;
                    break;
                case 1:
                    this.windowsTitle = WorkSpace.playFileName1 + " " + title;
                    break;
                case 2:
                    this.windowsTitle = WorkSpace.playFileName2 + " " + title;
                    break;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMovable)
            {
                this.DragMove();
            }
        }

        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        /// <summary>
        /// The timer is stopped and dropped before anything else, so the auto-stop fires at most
        /// once.
        /// </summary>
        private void AutomaticStop_Timer_Tick(object sender, EventArgs e)
        {
            automaticStop_Timer.Stop();
            automaticStop_Timer = null; // タイマー破棄

            if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
            {
                // The flag is set before the button press so that it is already on when btRecPress
                // runs.
                WorkSpace.StopRecord_CaseFlag = true; // ファイル停止フラグオン
                WorkSpace.workSpace_RecordControl2.btRecPress(); // 記録停止
            }
        }

        /// <summary>
        /// Sequence: Paint, then UpdateInfo (skipped, flag set true), then UpdateInfo again
        /// (WriteInfo_Thread runs). firstFrame is cleared on the first call that gets through.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            if (updateInfo)
            {
                if (firstFrame)
                {
                    firstFrame = false;
                }

                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }
        }

        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            updateInfo = false;
        }

        public void _2D_Paint(DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }

        private void WriteInfo_Thread()
        {
        }

        /// <summary>
        /// Releasing the matching MeasureHelper slot keeps the helper from holding a reference to a
        /// closed window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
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

        /// <summary>
        /// Any exception is logged at Debug level and not rethrown, so the caller gets no signal
        /// and a partly written CSV can remain; the finally block always closes the writer if it
        /// was created.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter csvFileWriter = null;
            try
            {
                // For example, path "C:\rec\A" and title "T" give "C:\rec\A\T_score.csv".
                csvFileWriter = new CsvFileWriter(path + "\\" + title + "_score" + ".csv");
                CsvRow header = new CsvRow();

                // If a resource key is missing, TryFindResource returns null and ToString throws,
                // which ends the method in the catch block.
                header.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                header.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                header.Add(Application.Current.TryFindResource("EvaluationFile_0Point").ToString());
                header.Add(Application.Current.TryFindResource("EvaluationFile_100Point").ToString());
                header.Add(Application.Current.TryFindResource("EvaluationFile_ScorePoint").ToString());
                csvFileWriter.WriteRow(header);

                // The frame is loaded before any item rows are written; a failed load is logged
                // inside GetJointValues and does not stop the rows.
                SpheresList sphereList = GetJointValues(path);

                // The header row object is reused for every item row. Each item row has a label
                // and two "-" cells, three columns under a five-column header.
                header.Clear();
                header.Add("前側手とポールの距離");
                header.Add("-");
                header.Add("-");
                csvFileWriter.WriteRow(header);

                header.Clear();
                header.Add("前側_肘と手首の上下位置");
                header.Add("-");
                header.Add("-");
                csvFileWriter.WriteRow(header);

                header.Clear();
                header.Add("前側_肘と手首の前後位置");
                header.Add("-");
                header.Add("-");
                csvFileWriter.WriteRow(header);

                header.Clear();
                header.Add("後側_手とボールの距離");
                header.Add("-");
                header.Add("-");
                csvFileWriter.WriteRow(header);

                header.Clear();
                header.Add("腰と肩の回転角度差");
                header.Add("-");
                header.Add("-");
                csvFileWriter.WriteRow(header);

                header.Clear();
                header.Add("お尻が出ている");
                header.Add("-");
                header.Add("-");
                csvFileWriter.WriteRow(header);
            }
            catch (Exception er)
            {
                LogOut.WriteLine(er.Message + Environment.NewLine + er.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                if (csvFileWriter != null)
                {
                    csvFileWriter.Close();
                    csvFileWriter.Dispose();
                    csvFileWriter = null;
                }
            }
        }

        /// <summary>
        /// Reads a single body frame from the Kinect body file stored in the recording folder and
        /// converts it to a bone sphere list. Each of the two stages catches and logs its own
        /// errors. If the read fails, the conversion still runs on empty lists, and the returned
        /// list may be left unfilled.
        /// </summary>
        private SpheresList GetJointValues(string path)
        {
            SpheresList sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

            long pcTime = 0;
            long kinectTime = 0;
            TimeSpan kinectTimeStamp = TimeSpan.Zero;
            Vector4 FloorClipPlane = new Vector4();
            ushort trackingBodies = 0;

            List<IReadOnlyDictionary<JointType, Joint>> bodyDic = new List<IReadOnlyDictionary<JointType, Joint>>();
            List<HandState> LeftHandState = new List<HandState>();
            List<HandState> RightHandState = new List<HandState>();
            List<IReadOnlyDictionary<JointType, JointOrientation>> bodyOriDic = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

            FileStream file = null;
            try
            {
                byte kinect_v = 3;
                List<long> PlayFileStartPoint = new List<long>();

                // The 21 characters after the last backslash name the file: for folder "D:\rec\"
                // plus a 21-character name N, this gives "D:\rec\N\Kinect-Body-N.kb". A last
                // segment shorter than 21 characters makes Substring throw, and the exception is
                // caught below.
                string bodyFile = Path.Combine(path, "Kinect-Body-" + path.Substring(path.LastIndexOf('\\') + 1, 21) + ".kb");

                // kinect_v is passed by reference, and GetFrame receives whatever value the open
                // call leaves in it.
                long hmSec = BodyFile.PlayFileGeneric_Open(bodyFile, ref file, ref PlayFileStartPoint, ref kinect_v);

                // The returned value indexes the list of frame start offsets, so the seek lands on
                // that frame's start before exactly one frame is read.
                file.Seek(PlayFileStartPoint[(int)hmSec], SeekOrigin.Begin);
                BodyFile.PlayFileGeneric_GetFrame(kinect_v, file, ref pcTime, ref kinectTime, ref kinectTimeStamp, ref FloorClipPlane, ref trackingBodies, bodyDic, LeftHandState, RightHandState, bodyOriDic);
            }
            catch (Exception er)
            {
                LogOut.WriteLine(er.Message + Environment.NewLine + er.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                // If the open call failed before assigning the stream, file is still null and
                // nothing is closed.
                if (file != null)
                {
                    file.Close();
                }
            }

            try
            {
                short BodyID = 0;
                // The body index is chosen from the decoded bodies for this view's typeScreen.
                BodyID = KinectDrive.CalculateBodyID(typeScreen, bodyDic);

                MeasureHelper.Charge_NewJointsValues(ref sphereList, FloorClipPlane, bodyDic, LeftHandState, RightHandState, BodyID);
            }
            catch (Exception er)
            {
                LogOut.WriteLine(er.Message + Environment.NewLine + er.StackTrace, LogOut.LogLevel.Debug);
            }

            return sphereList;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Invoke is synchronous on the main window's dispatcher. Switching Topmost on and then
            // off raises the main window above other windows without leaving it pinned there.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
               delegate ()
               {
                   //ウィンドウが非表示にならないように
                   MainWindow.myMainWindows.Activate();
                   MainWindow.myMainWindows.Topmost = true;  // 必要
                   MainWindow.myMainWindows.Topmost = false; // 必要
                   MainWindow.myMainWindows.Focus();         // 必要
               }));
        }

        /// <summary>
        /// The same main-window reactivation as in Window_Loaded, repeated after every mouse
        /// release on this window.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
               delegate ()
               {
                   //ウィンドウが非表示にならないように
                   MainWindow.myMainWindows.Activate();
                   MainWindow.myMainWindows.Topmost = true;  // 必要
                   MainWindow.myMainWindows.Topmost = false; // 必要
                   MainWindow.myMainWindows.Focus();         // 必要
               }));
        }

        /// <summary>
        /// Touches neither updateInfo nor the timer; only the first-frame marker and the AutoStop
        /// flag are reset.
        /// </summary>
        public void Reset()
        {
            firstFrame = true;
            this.AutoStop = false;
        }

        /// <summary>
        /// Stopping the timer here prevents a later tick from pressing the record button after this
        /// window has unloaded.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        /// <summary>
        /// Does nothing when no auto-stop is pending, so it can be called repeatedly.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null; // タイマー破棄
            }
        }
    }
}
