/*
 * Runs one upper-limb course measurement for a single Kinect joint. Paint calls UpdateInfo on each
 * frame, and the first time points arrive it turns on tracking of that joint in the 3D view
 * belonging to the chosen screen. On the live screen it also watches the joint's height and stops
 * the view-2 recording automatically once the joint has risen and come back down. Area and speed
 * results arrive as preformatted strings through UpdateInfo2, and RecordMaxScore writes them to a
 * score CSV. Reset clears the flags and results and turns tracking off so the next frame sets it
 * up again. Closing the window turns tracking off and clears its MeasureHelper slot, and unloading
 * cancels any pending stop timer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using OpenTK;

using System.IO;
using System.Security.Cryptography.X509Certificates;

using DRABEVEL.Measure;
using MathNet.Numerics.LinearAlgebra.Double;
using System.Windows.Threading;
using Microsoft.Kinect;

namespace DRABEVEL.Measure.Tracking
{
    /// <summary>
    /// TrackingWrist_AreaSpeed_上肢コース.xaml の相互作用ロジック
    /// </summary>
    public partial class TrackingWrist_AreaSpeed_上肢コース : Window , MeasureControl
    {
        private MeasureControlType measureType;
        public MeasureControlType MeasureType { get { return measureType; } }
        public bool IsMovable { get; set; }

        private byte typeScreen; // 0 live, 1 Play1, 2 play2
        private string title;
        private string windowsTitle;    // Windowsのタイトル

        private bool isAutoStop = true;
        /// <summary>
        /// Kinect joint watched by this window; its enum name is the key passed to the 3D views'
        /// tracking calls.
        /// </summary>
        private JointType jointType;
        private Vector3 initialSpineBase;
        private bool updateInfo = true;
        /// <summary>
        /// Stays false until a frame with points has set up tracking. IsAnalized exposes it, and
        /// Reset returns it to false so set-up runs again.
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// Result strings set by UpdateInfo2 and written unchanged by RecordMaxScore; they are
        /// empty until then and again after Reset.
        /// </summary>
        private string area = "";
        private string speedMax = "";
        private string speedAve = "";

        /// <summary>
        /// AutoStopActive records that the joint has risen, and AutoStop that it has come back
        /// down. Both only go from false to true until Reset clears them, so auto-stop fires at
        /// most once per recording.
        /// </summary>
        private bool AutoStop = false;
        private bool AutoStopActive = false;
        /// <summary>
        /// Joint position captured when the live screen initializes; both auto-stop thresholds are
        /// measured from its Y.
        /// </summary>
        private Vector3 joint_InitialPosition;
        /// <summary>
        /// Non-null only while an auto-stop is pending; the null check in UpdateInfo stops a second
        /// timer from being created.
        /// </summary>
        private DispatcherTimer automaticStop_Timer;


        /// <summary>
        /// Set to -1 by Reset and not otherwise changed in this class.
        /// </summary>
        public long frameCount;

        public TrackingWrist_AreaSpeed_上肢コース(string title, byte typeScreen, JointType jointType,bool isAutoStop )
        {
            InitializeComponent();

            this.title = title;
            this.typeScreen = typeScreen;
            this.jointType = jointType;
            this.isAutoStop = isAutoStop;

            // Only the live screen (0) switches the 3D view to the front camera; the playback
            // screens take their window title from the loaded file name.
            switch (typeScreen)
            {
                case 0:
                    this.windowsTitle = "LIVE " + this.title;
                    WorkSpace.workSpace_view2_3D.Change3DPointView(HudDirectionControl.Camera.FRONT);
                    break;
                case 1:
                    this.windowsTitle = WorkSpace.playFileName1 + " " + this.title;
                    break;
                case 2:
                    this.windowsTitle = WorkSpace.playFileName2 + " " + this.title;
                    break;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMovable) DragMove();
        }

        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        public bool IsAnalized { get { return initialized; } }

        public void UpdateInfo(SpheresList sphereList)
        {
            // Set-up needs at least one point and is skipped once initialized is true. Any
            // exception is swallowed and initialized is set last, so a failed attempt is simply
            // retried on the next frame.
            if (sphereList.Count > 0 && !initialized)
            {
                switch (typeScreen)
                {
                    // Live data uses the view-2 3D view. Tracking is deactivated and then added
                    // again so the joint's track starts fresh, and the joint's position at this
                    // moment becomes the auto-stop baseline.
                    case 0:
                        try
                        {
                            if (!initialized)
                            {
                                WorkSpace.workSpace_view2_3D.TrakingDesactivate(Enum.GetName(typeof(JointType), jointType));
                                WorkSpace.workSpace_view2_3D.AddTraking(Enum.GetName(typeof(JointType), jointType));
                                joint_InitialPosition = sphereList.GetPositionSphere((int)jointType);
                                initialized = true;
                            }
                            else
                            {
                                WorkSpace.workSpace_view2_3D.AddTraking(Enum.GetName(typeof(JointType), jointType));
                            }
                        }
                        catch
                        {
                        }
                        break;
                    case 1:
                        try
                        {
                            // Playback 1 is set up only when view 1 reports a player count of 1.
                            // Until then initialized stays false and each frame checks again; once
                            // set up, area and speed tracking are switched on for the joint.
                            if (WorkSpace.workSpace_view1.Get_NumPlayer() == 1)
                            {
                                if (!initialized)
                                {
                                    WorkSpace.workSpace_view1_3D.TrakingDesactivate(Enum.GetName(typeof(JointType), jointType));
                                    WorkSpace.workSpace_view1_3D.AddTraking(Enum.GetName(typeof(JointType), jointType));
                                    WorkSpace.workSpace_view1_3D.TrakingAreaTraking_Change(Enum.GetName(typeof(JointType), jointType), true);
                                    WorkSpace.workSpace_view1_3D.TrakingSpeedTraking_Change(Enum.GetName(typeof(JointType), jointType), true);
                                    initialized = true;
                                }
                                else
                                {
                                    WorkSpace.workSpace_view1_3D.AddTraking(Enum.GetName(typeof(JointType), jointType));
                                }
                            }
                        }
                        catch
                        {
                        }
                        break;
                    case 2:
                        try
                        {
                            // Playback 2 is set up only when view 2 reports a player count of 2,
                            // with the same retry-per-frame behaviour as playback 1.
                            if (WorkSpace.workSpace_view2.Get_NumPlayer() == 2)
                            {
                                if (!initialized)
                                {
                                    WorkSpace.workSpace_view2_3D.TrakingDesactivate(Enum.GetName(typeof(JointType), jointType));
                                    WorkSpace.workSpace_view2_3D.AddTraking(Enum.GetName(typeof(JointType), jointType));
                                    WorkSpace.workSpace_view2_3D.TrakingAreaTraking_Change(Enum.GetName(typeof(JointType), jointType), true);
                                    WorkSpace.workSpace_view2_3D.TrakingSpeedTraking_Change(Enum.GetName(typeof(JointType), jointType), true);
                                    initialized = true;
                                }
                                else
                                {
                                    WorkSpace.workSpace_view2_3D.AddTraking(Enum.GetName(typeof(JointType), jointType));
                                }
                            }
                        }
                        catch
                        {
                        }
                        break;
                }
            }

            // Auto-stop is checked only on the live screen, only while a course is executing or
            // training mode is on, and only while view 2 is recording with auto-stop enabled. It
            // is no longer checked once it has fired.
            if( !this.AutoStop && this.typeScreen == 0 )
            {
                if (DRABEVEL.CourseResult.CourseExecuteHelper.courseExecuteActive || WorkSpace.trainingMode)
                {
                    if (WorkSpace.state_view2 == WorkSpace.State.RECORDING && this.isAutoStop == true && sphereList.Count > 0)
                    {
                        Vector3 nowPoint = sphereList.GetPositionSphere((int)jointType);
                        // Worked example: with a baseline Y of 10, auto-stop arms once Y exceeds
                        // 13 and then fires when Y drops below 11. The joint must therefore travel
                        // more than two units downward between arming and firing.
                        if (!this.AutoStopActive && nowPoint.Y > (this.joint_InitialPosition.Y + 3))
                        {
                            this.AutoStopActive = true;
                        }

                        if (this.AutoStopActive && nowPoint.Y < ( this.joint_InitialPosition.Y + 1))
                        {
                            this.AutoStop = true;

                            // The timer is created on the main window's dispatcher, so its Tick
                            // runs on that UI thread. The stop happens one second after the joint
                            // comes down, and CancelAutoStopTime or unloading the window can still
                            // prevent it.
                            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                            {
                                if (this.automaticStop_Timer == null)
                                {
                                    this.automaticStop_Timer = new DispatcherTimer(DispatcherPriority.Normal);
                                    this.automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(1000f);
                                    this.automaticStop_Timer.Tick += new EventHandler(AutomaticStop_Timer_Tick);
                                    this.automaticStop_Timer.Start();
                                }
                            }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fires only once: the timer is stopped and dropped first. The record button is pressed
        /// only if view 2 is still recording, so nothing is pressed if the recording ended during
        /// that second.
        /// </summary>
        void AutomaticStop_Timer_Tick(object sender, EventArgs e)
        {
            this.automaticStop_Timer.Stop();
            this.automaticStop_Timer = null;

            if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
            {
                WorkSpace.StopRecord_CaseFlag = true;
                WorkSpace.workSpace_RecordControl2.btRecPress();
            }
        }

        /// <summary>
        /// Only stores the strings; nothing is displayed here, and RecordMaxScore writes them
        /// later.
        /// </summary>
        public void UpdateInfo2(string area, string speedMax, string speedAve)
        {
            this.area = area;
            this.speedMax = speedMax;
            this.speedAve = speedAve;
        }

        /// <summary>
        /// Per-frame entry point that ignores the view parameters and forwards the points to
        /// UpdateInfo, so initialization and auto-stop are driven by painting.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            UpdateInfo(sphereList);
        }

        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }


        private void WriteInfo_Thread()
        {
        }

        /// <summary>
        /// ウィンドウが閉じられるときのイベントハンドラ
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the MeasureHelper slot for this screen, then turns off the joint's tracking
            // in the same 3D view where UpdateInfo turned it on: view 2 for live and playback 2,
            // view 1 for playback 1.
            switch (typeScreen)
            {
                case 0: MeasureHelper.measureControlLive = null; break;
                case 1: MeasureHelper.measureControlPlay1 = null; break;
                case 2: MeasureHelper.measureControlPlay2 = null; break;
            }

            switch (typeScreen)
            {
                case 0:
                    WorkSpace.workSpace_view2_3D.TrakingDesactivate(Enum.GetName(typeof(JointType), this.jointType));
                    break;
                case 1:
                    WorkSpace.workSpace_view1_3D.TrakingDesactivate(Enum.GetName(typeof(JointType), this.jointType));

                    break;
                case 2:
                    WorkSpace.workSpace_view2_3D.TrakingDesactivate(Enum.GetName(typeof(JointType), this.jointType));

                    break;
            }

            // 課題実行中のタイトルを消去
            WorkSpace.liveComment = "";

            OpenTK_Body.StandarZoom = -30;
        }

        public void Reset()
        {
            // Clearing both auto-stop flags lets auto-stop fire again in the next recording. A
            // timer that is already pending is not stopped here; CancelAutoStopTime does that.
            this.frameCount = -1;
            this.AutoStop = false;
            this.AutoStopActive = false;

            this.area = "";
            this.speedMax = "";
            this.speedAve = "";

            // With initialized false, the next UpdateInfo call with points sets tracking up again
            // and, on the live screen, takes a new baseline position.
            initialized = false;
            switch (typeScreen)
            {
                case 0:
                    WorkSpace.workSpace_view2_3D.TrakingDesactivate(Enum.GetName(typeof(JointType), this.jointType));
                    break;
                case 1:
                    WorkSpace.workSpace_view1_3D.TrakingDesactivate(Enum.GetName(typeof(JointType), this.jointType));
                    break;
                case 2:
                    WorkSpace.workSpace_view2_3D.TrakingDesactivate(Enum.GetName(typeof(JointType), this.jointType));
                    break;
            }

        }

        public Vector3 marker_MaxZ_p1 = new Vector3();
        public Vector3 marker_MaxZ_p2 = new Vector3();
        public Vector3 marker_MinZ_p1 = new Vector3();
        public Vector3 marker_MinZ_p2 = new Vector3();
        public bool paintMaxMinZMarker=false;

        /// <summary>
        /// Replaces the file &lt;path&gt;\&lt;title&gt;_score.csv. It writes a header row of two
        /// localized labels, then three label/value rows for area, maximum speed and average speed,
        /// using the strings last passed to UpdateInfo2 (empty after Reset). Any failure is logged
        /// at Debug level instead of thrown, and the writer is closed in finally even when a write
        /// fails.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter writer = null;
            try
            {
                // ファイル削除
                if (File.Exists(path + "\\" + this.title + "_score.csv"))
                {
                    File.Delete(path + "\\" + this.title + "_score.csv");
                }

                writer = new CsvFileWriter(path + "\\" + this.title + "_score.csv");

                CsvRow row = new CsvRow();
                row.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                row.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                writer.WriteRow(row);

                row.Clear();
                row.Add("AREA(m2)");
                row.Add(this.area);
                writer.WriteRow(row);

                row.Clear();
                row.Add("SPEED_MAX(m/s)");
                row.Add(this.speedMax);
                writer.WriteRow(row);

                row.Clear();
                row.Add("SPEED_AVERAGE(m/s)");
                row.Add(this.speedAve);
                writer.WriteRow(row);
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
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

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 親ウィンドウがアクティブになってしまうため　ひと技必要
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// このウィンドウがアクティブになったとき
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // 親ウィンドウがアクティブになってしまうため　ひと技必要
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            SpheresList.Max_NumOfMarker = 100;

            // Stopping the pending timer here keeps its Tick from pressing the record button after
            // the window is gone.
            if (this.automaticStop_Timer != null)
            {
                this.automaticStop_Timer.Stop();
                this.automaticStop_Timer = null;
            }

        }

        /// <summary>
        /// Cancels a pending auto-stop. AutoStop stays true, so auto-stop does not arm again until
        /// Reset.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (this.automaticStop_Timer != null)
            {
                this.automaticStop_Timer.Stop();
                this.automaticStop_Timer = null;
            }
        }
    }
}
