/*
 * Measures hip flexion for one side, either live (typeScreen 0) or from a recording loaded in
 * player 1 or 2 (typeScreen 1 or 2). In live mode, UpdateInfo runs once per frame. While
 * recording, it first rebuilds a depth-image search box around the hip and appends it to the
 * depthSearchBox_* lists. It then finds the knee in the depth frame with ShearchKnee, turns that
 * into an angle and counts up to five repetitions, which can start a timer that stops the
 * recording. In playback, Analize runs over the body and depth files, replays the saved boxes and
 * fills the per-frame lists and five-slot per-repetition arrays. Paint draws the knee marker and
 * angle text, WriteInfo_Thread shows the results, and RecordMaxScore and CreateCSV write CSV
 * files. The current depthSearchBox_* fields are shared state, set by UpdateInfo or Analize before
 * each ShearchKnee call.
 */
using DRABEVEL.CourseResult;
using OpenTK;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Microsoft.Kinect;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing;

namespace DRABEVEL.Measure.TelmeVik
{
    /// <summary>
    /// FlexiónCaderaSedentación.xaml の相互作用ロジック
    /// </summary>
    public partial class FlexionCaderaSedentacion : Window, MeasureControl
    {
        /// <summary>
        /// Used in the window title and as the prefix of the score file name written by
        /// RecordMaxScore ("&lt;title&gt;_score.csv").
        /// </summary>
        private readonly string title = "FlexiónCaderaSedentación";
        private MeasureControlType measureType;
        public MeasureControlType MeasureType { get { return measureType; } }

        /// <summary>
        /// When true, a left-button press on the window starts DragMove (see
        /// Window_MouseLeftButtonDown).
        /// </summary>
        public bool IsMovable { get; set; } = false;

        /// <summary>
        /// Becomes true only when Analize reaches its end, after the per-repetition arrays, NumRep
        /// and the score file have been written.
        /// </summary>
        public bool IsAnalized { get; private set; } = false;

        /// <summary>
        /// Every method branches on this value; Paint treats any value other than 0 and 1 as player
        /// 2.
        /// </summary>
        private byte typeScreen = 0;   //0=Live,1=Play1,2=Play2
        /// <summary>
        /// Chooses the HipRight/KneeRight or HipLeft/KneeLeft joints, the side the search box
        /// extends to, and the scan direction in ShearchKnee.
        /// </summary>
        private Side side = Side.Right;
        /// <summary>
        /// Set by Analize to LegFlexionAngle_Max_Frame, the file frame with the largest angle; it
        /// stays -1 until an analysis finishes.
        /// </summary>
        public long SelectedFrame { get; private set; } = -1;

        private string windowsTitle;
        /// <summary>
        /// The setter can be called from any thread because it marshals the text update to
        /// txtTitle's dispatcher with a blocking Invoke.
        /// </summary>
        public string WindowsTitle
        {
            get { return windowsTitle; }
            set
            {
                windowsTitle = value;
                // Invoke waits until the UI thread has applied the text, so a caller on a worker
                // thread blocks until then.
                txtTitle.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    txtTitle.Text = windowsTitle;
                }
                ));
            }
        }

        /// <summary>
        /// isAutoStop comes from the constructor; AutoStop latches true once the stop timer has
        /// been requested, so the request is made at most once until Reset clears it.
        /// </summary>
        private bool isAutoStop = true, AutoStop = false;            //動作を自動で止めるかどうか
        /// <summary>
        /// UpdateInfo computes a new angle only when this is true; Paint sets it false, and the
        /// next UpdateInfo sets it back without recomputing. For UpdateInfo, Paint, UpdateInfo,
        /// UpdateInfo, the second call reuses Paint's angle and the third computes again.
        /// </summary>
        private bool updateInfo = true;

        /// <summary>
        /// Latest live angle in degrees, written by UpdateInfo or Paint and read by the live
        /// repetition counter in UpdateInfo.
        /// </summary>
        private double hipFlexion_angle = 0;


        /// <summary>
        /// numRep is the live counter kept by UpdateInfo; NumRep is assigned only by Analize from
        /// its own local counter.
        /// </summary>
        private int numRep = 0;
        public int NumRep { get; private set; } = 0;
        /// <summary>
        /// The 360 and -360 start values mean "not set yet"; maxAngle == -360 tells the counter
        /// that no peak has been found in the current repetition.
        /// </summary>
        private double minAngle = 360; //最小角度
        private double maxAngle = -360; //最大角度

        /// <summary>
        /// Largest angle over all frames Analize processes, with the frame number it came from.
        /// </summary>
        public double LegFlexionAngle_Max { get; private set; } = 0;
        public long LegFlexionAngle_Max_Frame = 0;

        /// <summary>
        /// Five slots, one per repetition. An EndTime still equal to TimeSpan.Zero tells Analize
        /// that no peak has been recorded for that slot yet.
        /// </summary>
        public TimeSpan[] StartTime { get; private set; } = new TimeSpan[5];
        public TimeSpan[] EndTime { get; private set; } = new TimeSpan[5];

        /// <summary>
        /// Per-repetition peak and lowest angle in degrees, filled by Analize; only the first
        /// NumRep slots are meaningful.
        /// </summary>
        public double[] HipFlexionAngle_Max { get; private set; } = new double[5];
        public double[] HipFlexionAngle_Min { get; private set; } = new double[5];

        /// <summary>
        /// Per-repetition values computed at the end of Analize from the peak angle and the
        /// start-to-peak time.
        /// </summary>
        public double[] AngularVelocity { get; private set; } = new double[5];
        public double[] AngularAceleration { get; private set; } = new double[5];

        /// <summary>
        /// Parallel per-frame series filled by Analize, one entry for each frame that had a body
        /// and a positive LineInterval; CreateCSV writes them row by row.
        /// </summary>
        private List<long> list_frames = new List<long>();
        private List<double> list_angularVelocity = new List<double>();
        private List<double> list_angularAceleration = new List<double>();
        private List<double> list_seconds = new List<double>();
        private List<double> list_hipFlexion = new List<double>();

        /// <summary>
        /// Parallel lists with one entry per live frame handled while recording: the two box
        /// corners in depth pixels, the near and far depth limits in millimetres, and the recording
        /// frame number. Redord_DepthSearchBox saves them, and Read_DepthSearchBox reloads them for
        /// playback.
        /// </summary>
        private List<Vector2> depthSearchBox_TopLeft_list = new List<Vector2>();
        private List<Vector2> depthSearchBox_BottomRight_list = new List<Vector2>();
        private List<ushort> depthSearchBox_NearLimit_list = new List<ushort>();
        private List<ushort> depthSearchBox_FarLimit_list = new List<ushort>();
        private List<long> depthSearchBox_Frame_list = new List<long>();

        /// <summary>
        /// Box currently used by ShearchKnee. UpdateInfo sets it live, and Analize copies it from
        /// the lists for each played frame.
        /// </summary>
        private Vector2 depthSearchBox_TopLeft;
        private Vector2 depthSearchBox_BottomRight;
        /// <summary>
        /// Depth limits in millimetres; a pixel is a knee candidate only if its depth lies between
        /// them, inclusive.
        /// </summary>
        private ushort depthSearchBox_NearLimit = 500;
        private ushort depthSearchBox_FarLimit = 5000;

        /// <summary>
        /// One entry per frame from playStart, null where no accepted depth knee exists; Paint
        /// indexes it by player frame offset.
        /// </summary>
        private List<Vector3?> list_knee3DPosition = new List<Vector3?>();


        /// <summary>
        /// Uncorrected camera-space knee position (metres) from the last accepted live frame;
        /// UpdateInfo uses its depth to place the far limit. Reset does not clear it.
        /// </summary>
        private Vector3? before_kneePossition = null;
        /// <summary>
        /// True when Read_DepthSearchBox loaded the box file, which makes Analize also read the
        /// depth file and search for the knee there.
        /// </summary>
        private bool bool_ShearchKnee = false;

        /// <summary>
        /// Rolling average of up to five hip-to-knee distances used in live mode to reject knee
        /// detections whose length jumps.
        /// </summary>
        private double ave_lenght;
        private List<double> ave_lenght_list = new List<double>();
        private double ave_lenght_sum;
        /// <summary>
        /// Set when the live frame's hip-to-knee distance is outside 20% of the rolling average;
        /// the repetition counter ignores such frames.
        /// </summary>
        private bool skeepFrame = false;
        /// <summary>
        /// Last relative frame index shown by Paint in playback, used for the one-frame swap there.
        /// </summary>
        private int beforeFrame = 0;            //直前フレーム（スキップ部分用)

        /// <summary>
        /// One-shot timer created when five live repetitions are reached; null when none is
        /// pending.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer automaticStop_Timer = null;

        /// <summary>
        /// Playback windows start their analysis immediately; the live window only stores settings.
        /// </summary>
        public FlexionCaderaSedentacion(byte typeScreen, Side side, bool isAutoStop)
        {
            InitializeComponent();

            this.typeScreen = typeScreen;
            this.side = side;
            this.isAutoStop = isAutoStop;

            // The title starts with "LIVE" or with the name of the file loaded in the matching
            // player, followed by the measurement name and side.
            switch (typeScreen)
            {
                case 0:
                    WindowsTitle = "LIVE " + title + " " + side.ToString();
                    break;
                case 1:
                    WindowsTitle = WorkSpace.playFileName1 + " " + title + " " + side.ToString();
                    break;
                case 2:
                    WindowsTitle = WorkSpace.playFileName2 + " " + title + " " + side.ToString();
                    break;
            }

            if (typeScreen != 0)
            {
                // Analize runs on its own thread and fills the lists and arrays that Paint and
                // WriteInfo_Thread read; IsAnalized turns true when it is done.
                new Thread(() => {
                    Analize();
                }).Start();

            }
            else
            {
                // The live window is shrunk to zero size; live results reach the user through
                // Paint's 3D drawing instead.
                Width = 0;
                Height = 0;
            }
        }
        /// <summary>
        /// Makes the next UpdateInfo recompute the angle instead of reusing the value from the last
        /// Paint.
        /// </summary>
        public void ForceUpdateFlag()//コースの時はInvokeが呼ばれていて、Paintが呼ばれないときがあるから、強制的にUpdate
        {
            updateInfo = true;
        }
        /// <summary>
        /// Called once per frame. The live branch first rebuilds the search box while recording,
        /// then computes the angle when updateInfo allows it, counts repetitions, and may schedule
        /// the automatic stop.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            // The box is built only live and only while recording, and each one is stored with the
            // recording frame number so Analize can replay the same box later.
            if (typeScreen == 0 & WorkSpace.state_view2 == WorkSpace.State.RECORDING)
            {
                //膝を探す範囲を更新
                Vector3 hipPosition = side == Side.Right ? sphereList.Get_SphereKinectPosition((int)SpheresList.JointType.HipRight) : sphereList.Get_SphereKinectPosition((int)SpheresList.JointType.HipLeft);
                Vector3 spineShoulderPosition = sphereList.Get_SphereKinectPosition((int)SpheresList.JointType.SpineShoulder);
                // Kinect camera space is in metres and depth data in millimetres; a hip Z of 2.0
                // gives 2000.
                ushort hipDepth = (ushort)(hipPosition.Z * 1000);

                // Maps the two corners of the depth image, at the hip's depth, to camera space to
                // get the X/Y limits the box must stay inside.
                CameraSpacePoint topLeftLimit = MainWindow.MyKinectDrive.coordinateMapper.MapDepthPointToCameraSpace(new DepthSpacePoint() { X = 0, Y = 0 }, hipDepth);
                CameraSpacePoint bottomRightLimit = MainWindow.MyKinectDrive.coordinateMapper.MapDepthPointToCameraSpace(new DepthSpacePoint() { X = File_Mapping.myFrameDepth_live.width - 1, Y = File_Mapping.myFrameDepth_live.height - 1 }, hipDepth);

                CameraSpacePoint boxCorner = new CameraSpacePoint();
                // X extends 0.4 past the hip on the tracked side and 0.1 on the other, clamped 0.1
                // inside the image edge. For example, with the right side, hip X 0.2 and limit X
                // 1.5, the result is min(0.6, 1.4) = 0.6.
                boxCorner.X = side == Side.Right ? Math.Min(hipPosition.X + 0.4f, bottomRightLimit.X - 0.1f) : Math.Min(hipPosition.X + 0.1f, bottomRightLimit.X - 0.1f);
                // The bottom edge sits 0.1 below the hip but not below the image's bottom limit.
                boxCorner.Y = Math.Max(hipPosition.Y - 0.1f, bottomRightLimit.Y);
                boxCorner.Z = hipPosition.Z;
                // The camera-space corner is mapped back to depth pixels because ShearchKnee scans
                // pixel rows and columns.
                DepthSpacePoint depthCorner = MainWindow.MyKinectDrive.coordinateMapper.MapCameraPointToDepthSpace(boxCorner);
                depthSearchBox_BottomRight_list.Add(new Vector2(depthCorner.X, depthCorner.Y));
                depthSearchBox_BottomRight = new Vector2(depthCorner.X, depthCorner.Y);

                // Mirror of the bottom-right corner: 0.1 from the hip on the tracked side and 0.4
                // on the other, clamped 0.1 inside the left image edge.
                boxCorner.X = side == Side.Right ? Math.Max(hipPosition.X - 0.1f, topLeftLimit.X + 0.1f) : Math.Max(hipPosition.X - 0.4f, topLeftLimit.X + 0.1f);
                // The top edge is the spine-shoulder height, capped at the image's top limit.
                boxCorner.Y = Math.Min(spineShoulderPosition.Y, topLeftLimit.Y);
                boxCorner.Z = hipPosition.Z;
                depthCorner = MainWindow.MyKinectDrive.coordinateMapper.MapCameraPointToDepthSpace(boxCorner);
                depthSearchBox_TopLeft_list.Add(new Vector2(depthCorner.X, depthCorner.Y));
                depthSearchBox_TopLeft = new Vector2(depthCorner.X, depthCorner.Y);

                // The far limit is the previous knee depth plus 150 mm, or, before any knee was
                // accepted, the hip depth minus 300 mm. For example, a previous knee at Z 1.6
                // gives 1750, and a hip at 2.0 gives 1700.
                ushort farLimit = before_kneePossition.HasValue ? (ushort)(before_kneePossition.Value.Z * 1000 + 150) : (ushort)(hipPosition.Z * 1000 - 300);
                try
                {
                    DepthSpacePoint spinePoint = MainWindow.MyKinectDrive.coordinateMapper.MapCameraPointToDepthSpace(new CameraSpacePoint() { X = spineShoulderPosition.X, Y = spineShoulderPosition.Y, Z = spineShoulderPosition.Z });
                    // Reads the measured depth at the spine-shoulder pixel and subtracts 50 mm;
                    // any exception from mapping or indexing leaves farLimit as it was.
                    ushort spineDepth = (ushort)(File_Mapping.myFrameDepth_live.data[(ushort)spinePoint.Y * File_Mapping.myFrameDepth_live.width + (ushort)spinePoint.X] - 50);
                    // Only a nearer spine value above 500 mm replaces the far limit.
                    if (farLimit > spineDepth && spineDepth > 500)
                        farLimit = spineDepth;
                }
                catch
                {
                }
                // The near limit is one metre in front of the hip; a hip at 2.0 m gives 1000.
                ushort nearLimit = (ushort)(hipPosition.Z * 1000 - 1000);

                depthSearchBox_NearLimit_list.Add(nearLimit);
                depthSearchBox_FarLimit_list.Add(farLimit);
                depthSearchBox_NearLimit = nearLimit;
                depthSearchBox_FarLimit = farLimit;
                // The frame number is appended last, so all five lists keep the same length.
                depthSearchBox_Frame_list.Add(BodyFile.Record_num_frame);
            }

            // When updateInfo is false, the angle from the last Paint is kept and only the flag is
            // restored.
            if (updateInfo)
            {
                // Fixed arguments for the skeleton-based fallback calls to GetEulerAngle3 below.
                float angleX = 0;
                float angleY = 0;
                int resolution_w = 0, resolution_h = 0;
                bool kagami = true;
                bool forceNormal = false;
                if (typeScreen == 0)
                {
                    // Cleared on every computing call, so only the current frame's length check
                    // can mark it skipped.
                    skeepFrame = false;
                    // Uses the box just built while recording, or the last box otherwise; it
                    // returns null if no flat pixel is found.
                    Vector3? kneePosition = ShearchKnee(File_Mapping.myFrameDepth_live);
                    if (kneePosition.HasValue)
                    {
                        Vector3 rawKneePosition = kneePosition.Value;
                        // A floor correction is applied to the depth knee, and the special floor
                        // plane takes priority over the live floor clip plane.
                        if (MainWindow.Special_CameraAngle_Correct)
                        {
                            kneePosition = _3D_geometric.AngleCorrect_Floor(kneePosition.Value, MainWindow.Special_FloorPlane);
                        }
                        else if (MainWindow.CameraAngle_Correct)
                        {
                            kneePosition = _3D_geometric.AngleCorrect_Floor(kneePosition.Value, File_Mapping.floorClipPlane_live);
                        }
                        // The knee is scaled by 10 before being compared with hip positions from
                        // sphereList and drawn with them.
                        kneePosition = new Vector3(kneePosition.Value.X * 10, kneePosition.Value.Y * 10, kneePosition.Value.Z * 10);

                        // Angle between the hip-to-depth-knee direction and (0,0,-1) in the
                        // sagittal plane, using the selected side's hip.
                        var kneeAngle = side == Side.Right ? _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 0, -1), sphereList.GetPositionSphere((int)SpheresList.JointType.HipRight), kneePosition.Value, Math.PI, _3D_geometric.AngleDirection.RightHandThread) : _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 0, -1), sphereList.GetPositionSphere((int)SpheresList.JointType.HipLeft), kneePosition.Value, Math.PI, _3D_geometric.AngleDirection.RightHandThread);

                        // This distance feeds the rolling length check below.
                        var lastHipKneeLenght = side == Side.Right ? _3D_geometric.CheckDistant(kneePosition.Value, sphereList.GetPositionSphere((int)SpheresList.JointType.HipRight)) : _3D_geometric.CheckDistant(kneePosition.Value, sphereList.GetPositionSphere((int)SpheresList.JointType.HipLeft));

                        // The window keeps at most five distances, dropping the oldest first.
                        if (ave_lenght_list.Count == 5)
                        {
                            ave_lenght_list.RemoveAt(0);
                        }

                        // The new distance is part of the average it is then compared with. With
                        // 4, 4, 4, 4, 4 and then 6, the list becomes 4, 4, 4, 4, 6 with an average
                        // of 4.4; |4.4 - 6| = 1.6 is not below 0.88, so the sample is rejected.
                        ave_lenght_list.Add(lastHipKneeLenght);
                        ave_lenght_sum = 0;

                        foreach (var i in ave_lenght_list)
                        {
                            ave_lenght_sum += i;
                        }
                        // The list always holds at least the value just added, so Count is never
                        // zero here.
                        ave_lenght = ave_lenght_sum / ave_lenght_list.Count;

                        // The depth knee is accepted only if its angle is above 5 degrees and its
                        // length is within 20% of the average; only then does it become the
                        // reference for the next far limit.
                        if ((kneeAngle > 5) && (Math.Abs(ave_lenght - lastHipKneeLenght) < ave_lenght * 0.2))
                        {
                            hipFlexion_angle = kneeAngle;
                            before_kneePossition = rawKneePosition;
                        }
                        else
                        {
                            // Falls back to element 1 of the skeleton-based GetEulerAngle3 result.
                            hipFlexion_angle = sphereList.GetEulerAngle3((int)(side == Side.Right ? SpheresList.JointType.HipRight : SpheresList.JointType.HipLeft), (int)(side == Side.Right ? SpheresList.JointType.KneeRight : SpheresList.JointType.KneeLeft), angleX, angleY, resolution_w, resolution_h, false, true, false, kagami, false, false, forceNormal, false, null, new Vector3(0, 0, -1), null, false, true, false)[1];

                            // Only a length failure skips the frame; a frame rejected only for its
                            // angle is still counted, using the skeleton angle.
                            if (!(Math.Abs(ave_lenght - lastHipKneeLenght) < ave_lenght * 0.2))
                            {
                                skeepFrame = true;
                            }
                        }
                    }
                    else
                        hipFlexion_angle = sphereList.GetEulerAngle3((int)(side == Side.Right ? SpheresList.JointType.HipRight : SpheresList.JointType.HipLeft), (int)(side == Side.Right ? SpheresList.JointType.KneeRight : SpheresList.JointType.KneeLeft), angleX, angleY, resolution_w, resolution_h, false, true, false, kagami, false, false, forceNormal, false, null, new Vector3(0, 0, -1), null, false, true, false)[1];
                }
                else
                    hipFlexion_angle = sphereList.GetEulerAngle3((int)(side == Side.Right ? SpheresList.JointType.HipRight : SpheresList.JointType.HipLeft), (int)(side == Side.Right ? SpheresList.JointType.KneeRight : SpheresList.JointType.KneeLeft), angleX, angleY, resolution_w, resolution_h, false, true, false, kagami, false, false, forceNormal, false, null, new Vector3(0, 0, -1), null, false, true, false)[1];

                // In playback, the results text is refreshed from the analysed arrays.
                if (typeScreen != 0)
                {
                    WriteInfo_Thread();
                }
            }
            else
                updateInfo = true;

            // Live repetition counter. With angles 2, 1, 30, 40, 20, 5: the minimum becomes 1,
            // then 30 and 40 set the peak. 20 is below 40 - 15 but not below 1 + 10, so nothing
            // happens; 5 passes both tests, counts one repetition and resets the counter.
            if (typeScreen == 0 & !skeepFrame)            //カウント処理
            {
                // Counting stops at five.
                if (numRep < 5)
                {
                    // The minimum is tracked only until a peak has been found in the current
                    // repetition.
                    if (hipFlexion_angle < minAngle && maxAngle == -360)
                        minAngle = hipFlexion_angle;
                    // A peak must exceed the minimum by more than 10 degrees and be positive.
                    if (hipFlexion_angle > maxAngle && hipFlexion_angle > (minAngle + 10) && hipFlexion_angle > 0) //0以上を入れない方がヨシかも
                        maxAngle = hipFlexion_angle;
                    else if (hipFlexion_angle < maxAngle - 15 && (hipFlexion_angle < minAngle + 10 || hipFlexion_angle <= 0))
                    {
                        maxAngle = -360;
                        minAngle = 360;
                        numRep++;
                    }
                }

            }


            // Auto stop fires once per recording, when five repetitions are reached during a
            // course or training in the normal view.
            if (!AutoStop && typeScreen == 0)
            {
                // Automatic stop needs a running course or training mode, an active recording and
                // isAutoStop from the constructor.
                if ((CourseExecuteHelper.courseExecuteActive || WorkSpace.trainingMode) && WorkSpace.state_view2 == WorkSpace.State.RECORDING && isAutoStop)
                {
                    if (numRep >= 5)
                    {
                        // AutoStop is latched before the dispatch, so later frames do not try
                        // again even if the timer is cancelled.
                        AutoStop = true;
                        // The timer is created on the main window's dispatcher, so its Tick runs
                        // on that UI thread about 300 ms later.
                        MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate ()
                            {
                                //インスタンスの生成
                                if (automaticStop_Timer == null)
                                {
                                    // The null check prevents a second timer while one is pending.
                                    automaticStop_Timer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
                                    automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(300);
                                    automaticStop_Timer.Tick += AutomaticStop_Timer_Tick;
                                    automaticStop_Timer.Start(); //START:
                                }
                            }
                        ));
                    }
                }
            }
        }

        /// <summary>
        /// 自動Stopで一定時間たったら動作する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutomaticStop_Timer_Tick(object sender, EventArgs e)
        {
            //タイマー終了
            automaticStop_Timer.Stop();
            // The timer is one-shot: it is stopped and dropped on the first Tick.
            automaticStop_Timer = null;

            // If the recording already ended during the delay, nothing is pressed.
            if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
            {
                // The flag is set before the record button press, and btRecPress is what stops the
                // recording.
                WorkSpace.StopRecord_CaseFlag = true;
                WorkSpace.workSpace_RecordControl2.btRecPress();
            }
        }

        /// <summary>
        /// Draws the knee marker, the angle arc and the angle text each frame. Live, it recomputes
        /// the depth-based angle; in playback, it reads the knee found by Analize. At the end it
        /// clears updateInfo so the next UpdateInfo reuses this angle.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            Vector3? kneePosition = null;
            // The live branch repeats UpdateInfo's knee search and acceptance.
            if (typeScreen == 0)
            {
                skeepFrame = false;
                // Live depth search runs only once at least one box has been recorded since the
                // last Reset; before that, the skeleton angle is used.
                if (depthSearchBox_Frame_list.Count > 0)
                {
                    // Without a recorded box there is nothing to search, which is why the check
                    // above comes first.
                    kneePosition = ShearchKnee(File_Mapping.myFrameDepth_live);
                    if (kneePosition.HasValue)
                    {
                        Vector3 rawKneePosition = kneePosition.Value;
                        if (MainWindow.Special_CameraAngle_Correct)
                        {
                            kneePosition = _3D_geometric.AngleCorrect_Floor(kneePosition.Value, MainWindow.Special_FloorPlane);
                        }
                        else if (MainWindow.CameraAngle_Correct)
                        {
                            kneePosition = _3D_geometric.AngleCorrect_Floor(kneePosition.Value, File_Mapping.floorClipPlane_live);
                        }
                        kneePosition = new Vector3(kneePosition.Value.X * 10, kneePosition.Value.Y * 10, kneePosition.Value.Z * 10);

                        var kneeAngle = side == Side.Right ? _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 0, -1), sphereList.GetPositionSphere((int)SpheresList.JointType.HipRight), kneePosition.Value, Math.PI, _3D_geometric.AngleDirection.RightHandThread) : _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 0, -1), sphereList.GetPositionSphere((int)SpheresList.JointType.HipLeft), kneePosition.Value, Math.PI, _3D_geometric.AngleDirection.RightHandThread);

                        var lastHipKneeLenght = side == Side.Right ? _3D_geometric.CheckDistant(kneePosition.Value, sphereList.GetPositionSphere((int)SpheresList.JointType.HipRight)) : _3D_geometric.CheckDistant(kneePosition.Value, sphereList.GetPositionSphere((int)SpheresList.JointType.HipLeft));

                        if (ave_lenght_list.Count == 5)
                        {
                            ave_lenght_list.RemoveAt(0);
                        }

                        ave_lenght_list.Add(lastHipKneeLenght);
                        ave_lenght_sum = 0;

                        foreach (var i in ave_lenght_list)
                        {
                            ave_lenght_sum += i;
                        }
                        ave_lenght = ave_lenght_sum / ave_lenght_list.Count;

                        // Unlike UpdateInfo, any angle of 0 or more is accepted here.
                        if ((kneeAngle >= 0) && Math.Abs(ave_lenght - lastHipKneeLenght) < ave_lenght * 0.2)
                        {
                            hipFlexion_angle = kneeAngle;
                            before_kneePossition = rawKneePosition;
                        }
                        else
                        {
                            // Skeleton fallback; it passes true where UpdateInfo passes
                            // forceNormal false.
                            hipFlexion_angle = sphereList.GetEulerAngle3((int)(side == Side.Right ? SpheresList.JointType.HipRight : SpheresList.JointType.HipLeft), (int)(side == Side.Right ? SpheresList.JointType.KneeRight : SpheresList.JointType.KneeLeft), angleX, angleY, resolution_w, resolution_h, false, true, false, kagami, false, false, true, false, null, new Vector3(0, 0, -1), null, false, true, false)[1];

                            if (!(Math.Abs(ave_lenght - lastHipKneeLenght) < ave_lenght * 0.2))
                            {
                                skeepFrame = true;
                            }
                            // Clearing the knee makes the drawing below use the skeleton knee
                            // instead of the rejected depth knee.
                            kneePosition = null;
                        }
                    }
                }
                else
                {
                    hipFlexion_angle = sphereList.GetEulerAngle3((int)(side == Side.Right ? SpheresList.JointType.HipRight : SpheresList.JointType.HipLeft), (int)(side == Side.Right ? SpheresList.JointType.KneeRight : SpheresList.JointType.KneeLeft), angleX, angleY, resolution_w, resolution_h, false, true, false, kagami, false, false, true, false, null, new Vector3(0, 0, -1), null, false, true, false)[1];
                }

            }
            else if (typeScreen == 1)
            {
                // Relative frame index into list_knee3DPosition, which Analize fills one entry per
                // frame from playStart.
                int index = ((int)WorkSpace.workSpace_playerControl1.NumFrame - (int)WorkSpace.workSpace_playerControl1.startFrame);

                // When the player moves exactly one frame, the previous index is drawn and the new
                // one is remembered. For example, beforeFrame 10 and index 11 draws 10 and stores
                // 11; a jump from 10 to 15 draws 15.
                if (Math.Abs(index - beforeFrame) == 1)
                {
                    int tmp = index;
                    index = beforeFrame;
                    beforeFrame = tmp;
                }
                else
                {
                    beforeFrame = index;
                }
                // A null entry means Analize found no accepted depth knee there, and the skeleton
                // branch below is used.
                kneePosition = list_knee3DPosition[index];
            }
            else
            {
                // Same indexing as player 1, using player 2's frame counters.
                int index = ((int)WorkSpace.workSpace_playerControl2.NumFrame - (int)WorkSpace.workSpace_playerControl2.startFrame);

                if (Math.Abs(index - beforeFrame) == 1)
                {
                    int tmp = index;
                    index = beforeFrame;
                    beforeFrame = tmp;
                }
                else
                {
                    beforeFrame = index;
                }
                kneePosition = list_knee3DPosition[index];
            }

            // Draws the depth knee with a red bone to the hip and the angle text above the knee.
            if (kneePosition.HasValue)
            {
                if (side == Side.Right)
                {
                    Vector3 kneeToHip = sphereList.GetPositionSphere((int)SpheresList.JointType.HipRight);

                    // The marker sits 0.5 units from the detected knee toward the hip.
                    Vector3 normilzedVector_knee = Vector3.Normalize(kneeToHip - kneePosition.Value);
                    Vector3 cp_knee = kneePosition.Value + (normilzedVector_knee * 0.5f);
                    _3D_geometric.Sphere(System.Drawing.Color.Red, cp_knee.X, cp_knee.Y, cp_knee.Z, MainWindow.sphereBoneRadio, 10, MainWindow.sphereJoint_transparency_level);
                    _3D_geometric.Cylinder(System.Drawing.Color.Red, cp_knee, sphereList.GetPositionSphere((int)SpheresList.JointType.HipRight), MainWindow.cylinderBoneRadio, 10, MainWindow.cylinderBone_transparency_level);

                    Vector3 normilzedVector_hip = Vector3.Normalize(kneePosition.Value - kneeToHip);
                    // Dropping X projects the hip-to-knee direction onto the YZ plane before
                    // measuring against (0,0,-1).
                    Vector3 target_from = new Vector3(0, normilzedVector_hip.Y, normilzedVector_hip.Z);
                    Vector3 upward_vector = new Vector3(0, 0, -1);
                    // Draws an arc of radius 3.0 at the hip between the projected direction and
                    // (0,0,-1), and returns that angle in radians.
                    var hipAngle = _3D_geometric.DrawArc_On_BasicPlaneAngle(kneeToHip, kneeToHip + target_from, kneeToHip + upward_vector, 3.0, 2, 30, Math.PI);
                    // The angle is converted to degrees and negated; the result is the number
                    // printed.
                    hipAngle = -_3D_geometric.RadianToDegree(hipAngle);

                    // The text is placed one unit above the knee with one decimal, for example
                    // "45.3°".
                    _3D_geometric.DrawText(new Vector3(kneePosition.Value.X, kneePosition.Value.Y + 1, kneePosition.Value.Z), hipAngle.ToString("N1") + "°", System.Drawing.Color.White, angleX, angleY, resolution_w, resolution_h, kagami);
                }
                else
                {
                    Vector3 kneeToHip = sphereList.GetPositionSphere((int)SpheresList.JointType.HipLeft);

                    Vector3 normilzedVector_knee = Vector3.Normalize(kneeToHip - kneePosition.Value);
                    Vector3 cp_knee = kneePosition.Value + (normilzedVector_knee * 0.5f);
                    _3D_geometric.Sphere(System.Drawing.Color.Red, cp_knee.X, cp_knee.Y, cp_knee.Z, MainWindow.sphereBoneRadio, 10, MainWindow.sphereJoint_transparency_level);
                    _3D_geometric.Cylinder(System.Drawing.Color.Red, cp_knee, sphereList.GetPositionSphere((int)SpheresList.JointType.HipLeft), MainWindow.cylinderBoneRadio, 10, MainWindow.cylinderBone_transparency_level);

                    Vector3 normilzedVector_hip = Vector3.Normalize(kneePosition.Value - kneeToHip);
                    Vector3 target_from = new Vector3(0, normilzedVector_hip.Y, normilzedVector_hip.Z);
                    Vector3 upward_vector = new Vector3(0, 0, -1);
                    var hipAngle = _3D_geometric.DrawArc_On_BasicPlaneAngle(kneeToHip, kneeToHip + target_from, kneeToHip + upward_vector, 3.0, 2, 30, Math.PI);
                    hipAngle = -_3D_geometric.RadianToDegree(hipAngle);

                    _3D_geometric.DrawText(new Vector3(kneePosition.Value.X, kneePosition.Value.Y + 1, kneePosition.Value.Z), hipAngle.ToString("N1") + "°", System.Drawing.Color.White, angleX, angleY, resolution_w, resolution_h, kagami);
                }
            }
            else
            {
                // Without a depth knee, the same projection and arc are drawn from the skeleton
                // knee joint.
                if (side == Side.Right)
                {
                    Vector3 kneeToHip = sphereList.GetPositionSphere((int)SpheresList.JointType.HipRight);
                    // Direction from hip to skeleton knee; the variable named kneeToHip holds the
                    // hip position.
                    Vector3 normilzedVector_hip = Vector3.Normalize(sphereList.GetPositionSphere((int)SpheresList.JointType.KneeRight) - kneeToHip);
                    Vector3 target_from = new Vector3(0, normilzedVector_hip.Y, normilzedVector_hip.Z);
                    Vector3 upward_vector = new Vector3(0, 0, -1);

                    //角度を求める
                    var hipAngle = _3D_geometric.DrawArc_On_BasicPlaneAngle(kneeToHip, kneeToHip + target_from, kneeToHip + upward_vector, 3.0, 2, 30, Math.PI);
                    hipAngle = -_3D_geometric.RadianToDegree(hipAngle);

                    {
                        // Despite its name, hipPos is the skeleton knee; the text goes one unit
                        // above it.
                        var hipPos = sphereList.GetPositionSphere((int)SpheresList.JointType.KneeRight);
                        _3D_geometric.DrawText(new Vector3(hipPos.X, hipPos.Y + 1, hipPos.Z), hipAngle.ToString("N1") + "°", System.Drawing.Color.White, angleX, angleY, resolution_w, resolution_h, kagami);
                    }
                }
                else
                {
                    Vector3 kneeToHip = sphereList.GetPositionSphere((int)SpheresList.JointType.HipLeft);
                    Vector3 normilzedVector_hip = Vector3.Normalize(sphereList.GetPositionSphere((int)SpheresList.JointType.KneeLeft) - kneeToHip);
                    Vector3 target_from = new Vector3(0, normilzedVector_hip.Y, normilzedVector_hip.Z);
                    Vector3 upward_vector = new Vector3(0, 0, -1);

                    //角度を求める
                    var hipAngle = _3D_geometric.DrawArc_On_BasicPlaneAngle(kneeToHip, kneeToHip + target_from, kneeToHip + upward_vector, 3.0, 2, 30, Math.PI);
                    hipAngle = -_3D_geometric.RadianToDegree(hipAngle);

                    {
                        var hipPos = sphereList.GetPositionSphere((int)SpheresList.JointType.KneeLeft);
                        _3D_geometric.DrawText(new Vector3(hipPos.X, hipPos.Y + 1, hipPos.Z), hipAngle.ToString("N1") + "°", System.Drawing.Color.White, angleX, angleY, resolution_w, resolution_h, kagami);
                    }


                }
            }

            // Playback windows refresh their results text on every paint.
            if (typeScreen != 0)
                WriteInfo_Thread();



            // Clearing the flag makes the next UpdateInfo skip its own computation.
            updateInfo = false;
        }

        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }

        /// <summary>
        /// Copies the per-repetition results into the window's text boxes, one row per repetition
        /// below NumRep; rows at or above NumRep keep their previous text ("ー" after Reset).
        /// </summary>
        private void WriteInfo_Thread()
        {
            if (typeScreen == 0)
                return;
            // The thread only hands the update to the window's dispatcher, so the caller returns
            // without waiting.
            System.Threading.Thread thr = new System.Threading.Thread(() =>
           {
               this.Dispatcher.Invoke(new Action(
            () =>
            {
                // Five fixed rows, each shown when at least that many repetitions were counted.
                if (NumRep > 0)
                {
                    txtData1_1.Text = HipFlexionAngle_Max[0].ToString("N2");
                    txtData2_1.Text = HipFlexionAngle_Min[0].ToString("N2");
                    txtData3_1.Text = AngularVelocity[0].ToString("N2");
                    txtData4_1.Text = AngularAceleration[0].ToString("N2");
                }

                if (NumRep > 1)
                {
                    txtData1_2.Text = HipFlexionAngle_Max[1].ToString("N2");
                    txtData2_2.Text = HipFlexionAngle_Min[1].ToString("N2");
                    txtData3_2.Text = AngularVelocity[1].ToString("N2");
                    txtData4_2.Text = AngularAceleration[1].ToString("N2");
                }

                if (NumRep > 2)
                {
                    txtData1_3.Text = HipFlexionAngle_Max[2].ToString("N2");
                    txtData2_3.Text = HipFlexionAngle_Min[2].ToString("N2");
                    txtData3_3.Text = AngularVelocity[2].ToString("N2");
                    txtData4_3.Text = AngularAceleration[2].ToString("N2");
                }

                if (NumRep > 3)
                {
                    txtData1_4.Text = HipFlexionAngle_Max[3].ToString("N2");
                    txtData2_4.Text = HipFlexionAngle_Min[3].ToString("N2");
                    txtData3_4.Text = AngularVelocity[3].ToString("N2");
                    txtData4_4.Text = AngularAceleration[3].ToString("N2");
                }

                if (NumRep > 4)
                {
                    txtData1_5.Text = HipFlexionAngle_Max[4].ToString("N2");
                    txtData2_5.Text = HipFlexionAngle_Min[4].ToString("N2");
                    txtData3_5.Text = AngularVelocity[4].ToString("N2");
                    txtData4_5.Text = AngularAceleration[4].ToString("N2");
                }
            }

              ));
           });

            thr.Start();
        }
        /// <summary>
        /// Clears the MeasureHelper slot for this window's mode, so the slot no longer refers to a
        /// closed window.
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
            // The live comment is cleared whichever mode closes.
            WorkSpace.liveComment = "";
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Dragging works only when IsMovable is set.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMovable)
                DragMove();

        }
        /// <summary>
        /// Clears the auto-stop latch, the live counter, the rolling length average and the
        /// recorded boxes. Playback windows also reset their text and rerun the analysis.
        /// </summary>
        public void Reset()
        {
            AutoStop = false;
            // The knee reference before_kneePossition is kept, so the first far limit after Reset
            // still follows the last accepted knee.
            ave_lenght_list.Clear();
            #region Resetコード
            numRep = 0;
            minAngle = 360;
            maxAngle = -360;

            depthSearchBox_BottomRight_list.Clear();
            depthSearchBox_TopLeft_list.Clear();
            depthSearchBox_NearLimit_list.Clear();
            depthSearchBox_FarLimit_list.Clear();
            depthSearchBox_Frame_list.Clear();
            // Only playback windows have results text to reset and a file to reanalyse.
            if (typeScreen != 0)
            {
                this.Dispatcher.Invoke(new Action(
                 () =>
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
                 }

                  ));
                // Here Analize runs on the calling thread and blocks it until done; it reloads the
                // box file, replacing the lists just cleared.
                Analize();
            }
            #endregion
        }
        /// <summary>
        /// Writes DepthSearchBoxInfo.csv in the given folder: a header row, then one row per
        /// recorded frame with the frame number, both corners and both depth limits.
        /// </summary>
        public void Redord_DepthSearchBox(string path)
        {
            CsvFileWriter writer = null;

            try
            {
                // The file is written in the recording folder, which is where Analize later looks
                // for it.
                writer = new CsvFileWriter(path + "\\DepthSearchBoxInfo.csv");

                var row = new CsvRow();
                row.Add("Frame");
                row.Add("TopLeft_X");
                row.Add("TopLeft_Y");
                row.Add("BottomRight_X");
                row.Add("BottomRight_Y");
                row.Add("NearLimit");
                row.Add("FarLimit");
                writer.WriteRow(row);

                // Every list is indexed by the same i because UpdateInfo appends to all five
                // together.
                for (int i = 0; i < depthSearchBox_Frame_list.Count; i++)
                {
                    row.Clear();
                    // "N0" rounds to whole numbers and can add culture-dependent group separators;
                    // Read_DepthSearchBox parses them back with decimal.Parse.
                    row.Add(depthSearchBox_Frame_list[i].ToString("N0"));
                    row.Add(depthSearchBox_TopLeft_list[i].X.ToString("N0"));
                    row.Add(depthSearchBox_TopLeft_list[i].Y.ToString("N0"));
                    row.Add(depthSearchBox_BottomRight_list[i].X.ToString("N0"));
                    row.Add(depthSearchBox_BottomRight_list[i].Y.ToString("N0"));
                    row.Add(depthSearchBox_NearLimit_list[i].ToString("N0"));
                    row.Add(depthSearchBox_FarLimit_list[i].ToString("N0"));
                    writer.WriteRow(row);
                }
            }
            catch (Exception ee)
            {
                // Errors are logged and not rethrown, so a partly written file may remain.
                LogOut.WriteLine(ee.Message + Environment.NewLine + ee.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                // The writer is closed even after an error.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
        }

        /// <summary>
        /// Live windows save the search boxes instead of scores; playback windows write one header
        /// row and four result rows.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            // In live mode, the box file is the only output.
            if (typeScreen == 0)
            {
                Redord_DepthSearchBox(path);
                return;
            }


            CsvFileWriter writer = null;

            try
            {
                // The file name is the measurement title plus "_score.csv".
                writer = new CsvFileWriter(path + "\\" + title + "_score.csv");

                var row = new CsvRow();
                row.Add("Record");
                row.Add("Repetition 1");
                row.Add("Repetition 2");
                row.Add("Repetition 3");
                row.Add("Repetition 4");
                row.Add("Repetition 5");
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("HIP_FLEXION_MAX(deg)");
                // The header always has five repetition columns, but each row has only NumRep
                // values; with NumRep 2, columns 4 to 6 are empty.
                for (int i = 0; i < NumRep; i++)
                {
                    row.Add(HipFlexionAngle_Max[i].ToString("N2"));
                }
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("HIP_FLEXION_MIN(deg)");
                for (int i = 0; i < NumRep; i++)
                {
                    row.Add(HipFlexionAngle_Min[i].ToString("N2"));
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
            catch (Exception ee)
            {
                LogOut.WriteLine(ee.Message + Environment.NewLine + ee.StackTrace, LogOut.LogLevel.Normal);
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
        /// Writes one row per analysed frame with frame, elapsed time, angle, angular velocity and
        /// angular acceleration; nothing but the header is written before an analysis has filled
        /// the lists.
        /// </summary>
        public void CreateCSV(string path_cvs)
        {
            CsvFileWriter writer = null;

            try
            {
                writer = new CsvFileWriter(path_cvs);

                var row = new CsvRow();
                // The first header cell is the application resource named "Frame".
                row.Add(Application.Current.TryFindResource("Frame").ToString());
                row.Add("Time(s)");
                row.Add("HipFlexion(deg)");
                row.Add("AngularVelocity(rad/s)");
                row.Add("AngularAceleration(rad/s2)");
                writer.WriteRow(row);


                var row2 = new CsvRow();

                // The loop is bounded by list_seconds, and all five lists are appended together in
                // Analize.
                for (int i = 0; i < list_seconds.Count; i++)
                {
                    row2.Clear();

                    row2.Add(list_frames[i].ToString("N0"));
                    // Time is truncated, not rounded, to three decimals.
                    row2.Add(DecimalPlaceNoRounding(list_seconds[i], 3));
                    row2.Add(list_hipFlexion[i].ToString("N2"));
                    row2.Add(list_angularVelocity[i].ToString("N2"));
                    row2.Add(list_angularAceleration[i].ToString("N2"));

                    writer.WriteRow(row2);
                }
            }
            catch (Exception ee)
            {
                // Failures here are logged at Debug level.
                LogOut.WriteLine(ee.Message + Environment.NewLine + ee.StackTrace, LogOut.LogLevel.Debug);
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
        /// Truncates toward zero instead of rounding. For 1.23456 with 3 places: 1234.56 becomes
        /// 1234, then 1.234, which is formatted "1.234"; -1.2349 gives "-1.234".
        /// </summary>
        private string DecimalPlaceNoRounding(double d, int decimalPlaces = 2)
        {
            // Scaling moves the digits to keep in front of the decimal point, so Truncate can drop
            // the rest.
            d *= Math.Pow(10, decimalPlaces);
            d = Math.Truncate(d);
            d /= Math.Pow(10, decimalPlaces);
            // Math.Abs keeps the format specifier valid if a negative place count is passed.
            return string.Format("{0:F" + Math.Abs(decimalPlaces) + "}", d);
        }

        /// <summary>
        /// Hands focus back to the main window when this window loads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    // Setting Topmost true and then false brings the main window to the front
                    // without leaving it pinned there.
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));
        }
        /// <summary>
        /// Same focus handoff after any mouse release on this window.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate ()
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Cancels a pending automatic stop; AutoStop stays set, so it does not fire again until
        /// Reset.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (automaticStop_Timer != null)
            {
                //タイマー終了
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        /// <summary>
        /// Minimizing is delegated to MeasureHelper with this window's mode.
        /// </summary>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            MeasureHelper.Window_Minimize(typeScreen);
        }


        /// <summary>
        /// Reads the recording for the player this window belongs to, frame by frame from playStart
        /// to playEnd inclusive. For each frame it computes the skeleton angle, replaces it with a
        /// depth-based knee angle when the box file exists and the sample passes the checks, counts
        /// up to five repetitions with start and peak times, and appends the per-frame series. At
        /// the end it computes per-repetition velocity and acceleration, stores NumRep and
        /// SelectedFrame, writes the score file, and sets IsAnalized.
        /// </summary>
        private void Analize()
        {
            // Times are reset first because the counter below treats EndTime == TimeSpan.Zero as
            // "no peak yet".
            for (int i = 0; i < StartTime.Length; i++)
            {
                StartTime[i] = TimeSpan.Zero;
                EndTime[i] = TimeSpan.Zero;
            }

            // All per-frame lists are rebuilt from scratch on every run.
            list_frames.Clear();
            list_angularVelocity.Clear();
            list_angularAceleration.Clear();
            list_seconds.Clear();
            list_hipFlexion.Clear();
            list_knee3DPosition.Clear();

            long FileLength;
            string FolderName;
            // The open calls take type by reference and may change it; the frame readers then use
            // the updated value.
            byte type = 3;//body and depth
            FileStream operation_body = null, operation_depth = null;
            List<long> offsetList_body = new List<long>(), offsetList_Depth = new List<long>();
            short bodyId = 0;

            // Only the two players have files; the live window returns at once and IsAnalized
            // stays false.
            if (typeScreen == 1)
            {
                FolderName = WorkSpace.workSpace_playerControl1.FileName;
            }
            else if (typeScreen == 2)
            {
                FolderName = WorkSpace.workSpace_playerControl2.FileName;
            }
            else
            {
                return;
            }

            // If this returns false, the analysis uses skeleton angles only and the depth file is
            // not opened.
            bool_ShearchKnee = Read_DepthSearchBox(FolderName + "\\DepthSearchBoxInfo.csv");


            try
            {
                long colorFrameNumber = 0;
                long depthFrameNumber = 0;

                TimeSpan renti = TimeSpan.Zero;

                Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
                ushort LineInterval = 0;
                List<IReadOnlyDictionary<JointType, Joint>> listBody = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> List_leftHandState = new List<HandState>();
                List<HandState> List_rightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> list_jointOriente = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
                // One depth frame buffer is reused for every frame.
                KinectDrive.FrameDepth read_depth = new KinectDrive.FrameDepth();
                SpheresList list = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Takes the 21 characters after the last backslash to build the file names; a
                // shorter folder name makes Substring throw, and the try/finally does not catch
                // it.
                string folderName2 = FolderName.Substring((FolderName.LastIndexOf('\\') + 1), 21);
                string filename_b = "";

                filename_b = Path.Combine(FolderName, "Kinect-Body-" + folderName2 + ".kb");
                // The returned length becomes playEnd when FileState.info has no valid range.
                FileLength = BodyFile.PlayFileGeneric_Open(filename_b, ref operation_body, ref offsetList_body, ref type);
                // The depth file is opened only when search boxes exist, since only then is it
                // read.
                if (bool_ShearchKnee)
                {
                    string filename_d = Path.Combine(FolderName, "Kinect-Depth-" + folderName2 + ".kd");
                    BodyFile.PlayFileBodyDepthGeneric_Open(filename_d, ref operation_depth, ref offsetList_Depth, ref type);
                }
                // The saved playback range selects the frames to analyse.
                FileStateSave file = new FileStateSave(FolderName + "\\FileState.info");

                long playStart, playEnd;
                // If either bound is negative, the whole file from 0 to FileLength is used.
                if (file.fileStateInfo.Start_Frame < 0 | file.fileStateInfo.End_Frame < 0)
                {
                    playStart = 0;
                    playEnd = FileLength;
                }
                else
                {
                    playStart = file.fileStateInfo.Start_Frame;
                    playEnd = file.fileStateInfo.End_Frame;
                }

                // Stays zero if the playStart frame is not read, and then elapsed seconds count
                // from zero.
                TimeSpan startTimeFile2 = TimeSpan.Zero;

                // Local counters hide the fields of the same names, so the live counter is
                // untouched by the analysis.
                int numRep = 0;
                double minAngle = 360; //最小角度
                double maxAngle = -360; //最大角度

                // Position in the box lists, which only moves forward except for the single step
                // back below.
                int shearchKnee_Repdepthsearchbox_index = 0;
                double averageLenght = 0;
                double averageLenghtSum = 0;
                List<double> averageLenght_list = new List<double>();

                // The loop includes playEnd.
                for (long i = playStart; i <= playEnd; i++)
                {
                    bool skeepFrame = false;
                    Vector3? kneePosition = null;
                    // A null is appended for every frame before anything else, so the list index
                    // always equals i - playStart.
                    list_knee3DPosition.Add(null);
                    // Picks the box that was recorded last at or before frame i.
                    if (bool_ShearchKnee)
                    {
                        // Advances while the stored frame is at or before i, stopping at the last
                        // entry. With frames 10, 12, 15 and i = 13, the index moves to 2.
                        for (; depthSearchBox_Frame_list[shearchKnee_Repdepthsearchbox_index] <= i & shearchKnee_Repdepthsearchbox_index < (depthSearchBox_Frame_list.Count - 1); shearchKnee_Repdepthsearchbox_index++) ;
                        // Steps back once if the loop overshot: in the example, 15 > 13, so index
                        // 1 (frame 12) is used; for i = 5 the index stays 0 and the first box is
                        // used.
                        if (depthSearchBox_Frame_list[shearchKnee_Repdepthsearchbox_index] > i && shearchKnee_Repdepthsearchbox_index > 0)
                            shearchKnee_Repdepthsearchbox_index--;

                        // Copies the chosen box into the fields that ShearchKnee reads.
                        depthSearchBox_TopLeft = depthSearchBox_TopLeft_list[shearchKnee_Repdepthsearchbox_index];
                        depthSearchBox_BottomRight = depthSearchBox_BottomRight_list[shearchKnee_Repdepthsearchbox_index];
                        depthSearchBox_NearLimit = depthSearchBox_NearLimit_list[shearchKnee_Repdepthsearchbox_index];
                        depthSearchBox_FarLimit = depthSearchBox_FarLimit_list[shearchKnee_Repdepthsearchbox_index];
                    }
                    // Frames outside the offset table are skipped without adding rows, so list
                    // indexes count only frames actually processed; only the knee list keeps its
                    // null entry for every frame.
                    if (i < offsetList_body.Count && i >= 0)
                    {
                        operation_body.Seek(offsetList_body[(int)i], SeekOrigin.Begin);

                        BodyFile.PlayFileGeneric_GetFrame(type, operation_body, ref colorFrameNumber, ref depthFrameNumber,
                                                          ref renti, ref floorClipPlane, ref LineInterval, listBody,
                                                          List_leftHandState, List_rightHandState, list_jointOriente);

                        // The first frame's timestamp is the zero point for list_seconds.
                        if (i == playStart)
                            startTimeFile2 = renti;

                        // Frames without any body add nothing beyond the knee placeholder.
                        if (listBody.Count >= 1)
                        {

                            // Picks which tracked body to use, then loads its joints into list for
                            // the angle and position calls below.
                            bodyId = KinectDrive.CalculateBodyID(typeScreen, listBody);
                            MeasureHelper.Charge_NewJointsValues(ref list, floorClipPlane, listBody, List_leftHandState, List_rightHandState, bodyId);

                            // Angles are computed only when LineInterval is positive; other frames
                            // add no entries to any list but the knee list's null.
                            if (LineInterval > 0)
                            {
                                // Element 1 of this result is the skeleton-based angle, and it is
                                // replaced below if a depth knee is accepted.
                                double[] dta = side == Side.Right ? list.GetEulerAngle3((int)SpheresList.JointType.HipRight, (int)SpheresList.JointType.KneeRight, 0, 0, 0, 0, false, true, false, true, false, false, false, false, null, new Vector3(0, 0, -1), null, false, true, false) : list.GetEulerAngle3((int)SpheresList.JointType.HipLeft, (int)SpheresList.JointType.KneeLeft, 0, 0, 0, 0, false, true, false, true, false, false, false, false, null, new Vector3(0, 0, -1), null, false, true, false);

                                // The depth knee search runs only for frames that also have a body
                                // and a positive LineInterval.
                                if (bool_ShearchKnee)
                                {
                                    long Dframe = 0;

                                    // The depth frame is read at the same index i as the body
                                    // frame.
                                    operation_depth.Seek(offsetList_Depth[(int)i], SeekOrigin.Begin);
                                    BodyFile.PlayFileGeneric_GetFrameDepth(type, ref read_depth, operation_depth, ref Dframe);
                                    // ShearchKnee uses the box copied above and, in playback, the
                                    // player's camera-space table.
                                    kneePosition = ShearchKnee(read_depth);
                                    if (kneePosition != null)
                                    {
                                        // Same floor correction and scaling as in live mode, using
                                        // this frame's recorded floor plane.
                                        if (MainWindow.Special_CameraAngle_Correct)
                                        {
                                            kneePosition = _3D_geometric.AngleCorrect_Floor(kneePosition.Value, MainWindow.Special_FloorPlane);
                                        }
                                        else if (MainWindow.CameraAngle_Correct)
                                        {
                                            kneePosition = _3D_geometric.AngleCorrect_Floor(kneePosition.Value, floorClipPlane);
                                        }

                                        // The knee is scaled by 10 so it can be compared with
                                        // list's hip position.
                                        kneePosition = new Vector3(kneePosition.Value.X * 10, kneePosition.Value.Y * 10, kneePosition.Value.Z * 10);

                                        var kneeAngle = side == Side.Right ? _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 0, -1), list.GetPositionSphere((int)SpheresList.JointType.HipRight), kneePosition.Value, Math.PI, _3D_geometric.AngleDirection.RightHandThread) : _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 0, -1), list.GetPositionSphere((int)SpheresList.JointType.HipLeft), kneePosition.Value, Math.PI, _3D_geometric.AngleDirection.RightHandThread);

                                        var lastHipKneeLenght = side == Side.Right ? _3D_geometric.CheckDistant(kneePosition.Value, list.GetPositionSphere((int)SpheresList.JointType.HipRight)) : _3D_geometric.CheckDistant(kneePosition.Value, list.GetPositionSphere((int)SpheresList.JointType.HipLeft));

                                        // Same five-sample rolling distance check as in live mode,
                                        // kept in its own list for this run.
                                        if (averageLenght_list.Count == 5)
                                        {
                                            averageLenght_list.RemoveAt(0);
                                        }

                                        averageLenght_list.Add(lastHipKneeLenght);
                                        averageLenghtSum = 0;

                                        foreach (var iii in averageLenght_list)
                                        {
                                            averageLenghtSum += iii;
                                        }
                                        averageLenght = averageLenghtSum / averageLenght_list.Count;
                                        //正常な値ならば計測
                                        if (kneeAngle >= 0 && Math.Abs(averageLenght - lastHipKneeLenght) < averageLenght * 0.2)
                                        {
                                            // An accepted depth angle replaces the skeleton value
                                            // for counting, the maximum and the per-frame series.
                                            dta[1] = kneeAngle;
                                        }
                                        else
                                        {
                                            //膝が下がっていかないとき
                                            if (!(Math.Abs(averageLenght - lastHipKneeLenght) < averageLenght * 0.2))
                                            {
                                                // A length failure excludes the frame from
                                                // repetition counting, but the frame is still
                                                // recorded in the series and can still set the
                                                // maximum.
                                                skeepFrame = true;
                                            }
                                            // Rejected knees are stored as null, so Paint draws
                                            // the skeleton knee for this frame.
                                            kneePosition = null;
                                        }

                                    }

                                }

                                // LegFlexionAngle_Max is not reset at the start of a run, so if
                                // the playStart frame is not processed, the previous value
                                // (initially 0) is the starting point for the comparison.
                                if (i == playStart || LegFlexionAngle_Max < dta[1])
                                {
                                    LegFlexionAngle_Max = dta[1];
                                    LegFlexionAngle_Max_Frame = i;
                                }

                                // Same peak and minimum rules as the live counter, plus timing.
                                // StartTime is the last low point before the rise and EndTime is
                                // the time of the latest peak. numRep < 5 keeps every array index
                                // at 4 or below.
                                if (!skeepFrame && numRep < 5) //当作に誤検知部分をスキップしてカウントも行わない。
                                {
                                    // Before a peak, each new minimum moves the start time and
                                    // records the lowest angle.
                                    if (dta[1] < minAngle && EndTime[numRep] == TimeSpan.Zero)
                                    {
                                        StartTime[numRep] = renti;

                                        HipFlexionAngle_Min[numRep] = dta[1];
                                        minAngle = dta[1];
                                    }
                                    // Any negative angle before the first peak also moves the
                                    // start, even when it is not a new minimum.
                                    if (dta[1] < 0 && EndTime[numRep] == TimeSpan.Zero)
                                    {
                                        StartTime[numRep] = renti;
                                    }

                                    // Each higher peak, more than 10 degrees above the minimum and
                                    // positive, moves EndTime and the recorded maximum.
                                    if (dta[1] > maxAngle && dta[1] > minAngle + 10 && dta[1] > 0) //最大記録の更新
                                    {
                                        EndTime[numRep] = renti;
                                        HipFlexionAngle_Max[numRep] = dta[1];
                                        maxAngle = dta[1];
                                    }
                                    else if (dta[1] < maxAngle - 15 &&
                                        (dta[1] < minAngle + 10 || dta[1] <= 0))
                                    {
                                        // Falling more than 15 degrees below the peak and back
                                        // near the minimum (or to 0 or below) closes the
                                        // repetition and moves to the next slot.
                                        maxAngle = -360;
                                        minAngle = 360;
                                        numRep++;
                                    }
                                }

                                // One entry per frame from playStart, so Paint can index it by the
                                // frame offset from startFrame.
                                list_knee3DPosition[list_knee3DPosition.Count - 1] = kneePosition;

                                //list-------
                                list_frames.Add(i);
                                // Elapsed seconds since the first frame of the range.
                                list_seconds.Add((renti - startTimeFile2).TotalSeconds);

                                list_hipFlexion.Add(dta[1]);

                                // The first sample has no predecessor, so its velocity and
                                // acceleration are 0.
                                if (list_angularVelocity.Count == 0)
                                {
                                    list_angularVelocity.Add(0);
                                    list_angularAceleration.Add(0);
                                }
                                else
                                {
                                    // second_index is the previous sample. For example, 30 to 33
                                    // degrees over 0.033 s gives 0.05236 rad / 0.033 ≈ 1.59 rad/s.
                                    int second_index = (list_seconds.Count - 2);
                                    var s = list_seconds.Last() - list_seconds[second_index];
                                    // The angle difference is converted from degrees to radians
                                    // before dividing by time.
                                    var av = MathHelper.DegreesToRadians((list_hipFlexion.Last() - list_hipFlexion[second_index]));
                                    list_angularVelocity.Add(av / s);
                                    // Acceleration is the change in velocity from the previous
                                    // sample, divided by the same interval; two equal
                                    // timestamps give a zero interval and an infinite or NaN
                                    // value.
                                    list_angularAceleration.Add((list_angularVelocity.Last() - list_angularVelocity[second_index]) / s);
                                }
                            }

                        }

                    }

                }
                // Only now is the count visible to WriteInfo_Thread and the CSV writers.
                NumRep = numRep;

                for (int i = 0; i < NumRep; i++)
                {
                    // The peak angle in radians divided by the start-to-peak time. For a 90 degree
                    // peak reached in 1.5 s, this is 1.5708 / 1.5 ≈ 1.047 rad/s.
                    AngularVelocity[i] = MathHelper.DegreesToRadians(HipFlexionAngle_Max[i] - 0) / (EndTime[i] - StartTime[i]).TotalSeconds;
                    // Acceleration divides that velocity by the same time again: 1.047 / 1.5 ≈
                    // 0.698. Equal start and end times make both values infinite or NaN.
                    AngularAceleration[i] = AngularVelocity[i] / (EndTime[i] - StartTime[i]).TotalSeconds;
                }
            }
            finally
            {
                // Both file streams are closed even when the loop throws.
                if (operation_body != null) operation_body.Close();
                if (operation_depth != null) operation_depth.Close();
            }
            // The frame with the largest angle becomes the selected frame.
            SelectedFrame = LegFlexionAngle_Max_Frame;

            try
            {
                // Any error while writing the score file is ignored, so IsAnalized is still set.
                if (FolderName != "")
                {
                    RecordMaxScore(FolderName);
                }
            }
            catch
            {
            }

            // Reached only if nothing escaped the try/finally above.
            IsAnalized = true;
        }
        /// <summary>
        /// Loads the saved search boxes into the five parallel lists. It returns false when the
        /// file is missing or any row fails to parse; the lists are then empty or only partly
        /// filled.
        /// </summary>
        private bool Read_DepthSearchBox(string filename)
        {
            try
            {
                // The lists are cleared first, so a missing file leaves them empty.
                depthSearchBox_BottomRight_list.Clear();
                depthSearchBox_TopLeft_list.Clear();
                depthSearchBox_NearLimit_list.Clear();
                depthSearchBox_FarLimit_list.Clear();
                depthSearchBox_Frame_list.Clear();



                // A missing file is a normal case and is not logged.
                if (!File.Exists(filename)) return false;

                using (CsvFileReader reader = new CsvFileReader(filename))
                {
                    var row2 = new CsvRow();

                    // Skips the header row written by Redord_DepthSearchBox.
                    reader.ReadRow(row2);//先頭行をスキップ

                    while (reader.ReadRow(row2))
                    {
                        // Values go through decimal.Parse and are then cast to long, float or
                        // ushort.
                        depthSearchBox_Frame_list.Add((long)decimal.Parse(row2[0]));
                        depthSearchBox_TopLeft_list.Add(new Vector2((float)decimal.Parse(row2[1]), (float)decimal.Parse(row2[2])));
                        depthSearchBox_BottomRight_list.Add(new Vector2((float)decimal.Parse(row2[3]), (float)decimal.Parse(row2[4])));
                        depthSearchBox_NearLimit_list.Add((ushort)decimal.Parse(row2[5]));
                        depthSearchBox_FarLimit_list.Add((ushort)decimal.Parse(row2[6]));
                    }
                }
            }
            catch (Exception ee)
            {
                LogOut.WriteLine(ee.Message + Environment.NewLine + ee.StackTrace, LogOut.LogLevel.Normal);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Scans the search box row by row from the top and returns the first pixel that lies
        /// within the depth limits, is at least 2 pixels from the image border, and has flat
        /// surroundings. The pixel is converted to camera-space metres. The method returns null
        /// when no pixel qualifies, when the playback mapping table is still missing after waiting,
        /// or when an exception occurs.
        /// </summary>
        private Vector3? ShearchKnee(KinectDrive.FrameDepth frameDepth)
        {
            Vector3 kLocalSpacePosition = new Vector3();
            try
            {

                // The right side scans each row from the box's right edge leftward; the left side
                // scans left to right.
                if (side == Side.Right)
                {
                    // Corner coordinates are cast to int, so fractional pixel positions are
                    // truncated.
                    for (int y = (int)depthSearchBox_TopLeft.Y; y <= depthSearchBox_BottomRight.Y; y++)
                    {
                        // A right-side scan starts at the far right of the box and moves toward
                        // the hip side.
                        for (int x = (int)depthSearchBox_BottomRight.X; x >= depthSearchBox_TopLeft.X; x--)
                        {
                            long kIndex = y * frameDepth.width + x;
                            // The depth value is read before the border test, so the border test
                            // only rules out pixels too close to the edge for the neighbour
                            // checks.
                            if (frameDepth.data[kIndex] <= depthSearchBox_FarLimit && frameDepth.data[kIndex] >= depthSearchBox_NearLimit && x - 2 >= 0 && x + 2 < frameDepth.width && y - 2 >= 0 && y + 2 < frameDepth.height)
                            {
                                long kIndex_n1 = y * frameDepth.width + (x - 2);
                                long kIndex_n2 = y * frameDepth.width + (x - 1);
                                long kIndex_t1 = (y - 2) * frameDepth.width + x;
                                long kIndex_t2 = (y - 1) * frameDepth.width + x;
                                long kIndex_p1 = y * frameDepth.width + (x + 1);
                                long kIndex_p2 = y * frameDepth.width + (x + 2);
                                long kIndex_b1 = (y + 1) * frameDepth.width + x;
                                long kIndex_b2 = (y + 2) * frameDepth.width + x;
                                // Flatness test: the two pixels left and right must be within 5
                                // mm, the two above and below within 10 mm, and the outer left and
                                // outer right pixels within 5 mm of each other.
                                if (Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_n1]) <= 5 &&
                                Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_n2]) <= 5 &&
                                Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_t1]) <= 10 &&
                                Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_t2]) <= 10 &&
                                Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_p1]) <= 5 &&
                                Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_p2]) <= 5 &&
                                Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_b1]) <= 10 &&
                                Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_b2]) <= 10 &&
                                Math.Abs(frameDepth.data[kIndex_n1] - frameDepth.data[kIndex_p2]) <= 5)
                                {
                                    // If the pixel 10 columns to the right is nearer (for example
                                    // 1500 here and 1450 there), the rest of this row is skipped
                                    // and the next row is scanned.
                                    if (x + 10 < frameDepth.width && frameDepth.data[kIndex] > frameDepth.data[kIndex + 10])
                                        break;

                                    // Live uses the sensor's coordinate mapper directly; playback
                                    // uses the player's precomputed table.
                                    if (typeScreen == 0)
                                    {
                                        var kpt = MainWindow.MyKinectDrive.coordinateMapper.MapDepthPointToCameraSpace(new DepthSpacePoint() { X = x, Y = y }, frameDepth.data[kIndex]);
                                        kLocalSpacePosition.X = kpt.X;
                                        kLocalSpacePosition.Y = kpt.Y;
                                        kLocalSpacePosition.Z = kpt.Z;
                                    }
                                    else
                                    {
                                        Microsoft.Kinect.PointF[] cameraSpaceTable;
                                        if (typeScreen == 1)
                                        {
                                            // Waits up to 50 × 200 ms = 10 s for player 1's table,
                                            // which blocks the calling thread during that time.
                                            for (int loopCount = 0; File_Mapping.depthFrameToCameraSpaceTable1_play1 == null && loopCount < 50; loopCount++)
                                            {
                                                System.Threading.Thread.Sleep(200);
                                            }
                                            // The table is still missing after the wait, so no
                                            // position can be computed.
                                            if (File_Mapping.depthFrameToCameraSpaceTable1_play1 == null)
                                            {
                                                return null;
                                            }
                                            cameraSpaceTable = File_Mapping.depthFrameToCameraSpaceTable1_play1;

                                        }
                                        else
                                        {
                                            for (int loopCount = 0; File_Mapping.depthFrameToCameraSpaceTable1_play2 == null && loopCount < 50; loopCount++)
                                            {
                                                System.Threading.Thread.Sleep(200);
                                            }
                                            if (File_Mapping.depthFrameToCameraSpaceTable1_play2 == null)
                                            {
                                                return null;
                                            }
                                            cameraSpaceTable = File_Mapping.depthFrameToCameraSpaceTable1_play2;
                                        }

                                        // Each table entry is multiplied by the depth in metres;
                                        // an entry X of 0.5 at 2000 mm gives X = 1.0.
                                        kLocalSpacePosition.X = cameraSpaceTable[y * frameDepth.width + x].X * frameDepth.data[kIndex] * 0.001f;
                                        kLocalSpacePosition.Y = cameraSpaceTable[y * frameDepth.width + x].Y * frameDepth.data[kIndex] * 0.001f;
                                        // Z is the raw depth converted from millimetres to metres.
                                        kLocalSpacePosition.Z = frameDepth.data[kIndex] * 0.001f;
                                    }

                                    return kLocalSpacePosition;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Mirror scan for the left side, with the same box rows.
                    for (int y = (int)depthSearchBox_TopLeft.Y; y <= depthSearchBox_BottomRight.Y; y++)
                    {
                        // Runs left to right from the box's left edge.
                        for (int x = (int)depthSearchBox_TopLeft.X; x <= depthSearchBox_BottomRight.X; x++)
                        {
                            long kIndex = y * frameDepth.width + x;
                            if (frameDepth.data[kIndex] <= depthSearchBox_FarLimit && frameDepth.data[kIndex] >= depthSearchBox_NearLimit && x - 2 >= 0 && x + 2 < frameDepth.width && y - 2 >= 0 && y + 2 < frameDepth.height)
                            {
                                long kIndex_n1 = y * frameDepth.width + (x - 2);
                                long kIndex_n2 = y * frameDepth.width + (x - 1);
                                long kIndex_t1 = (y - 2) * frameDepth.width + x;
                                long kIndex_t2 = (y - 1) * frameDepth.width + x;
                                long kIndex_p1 = y * frameDepth.width + (x + 1);
                                long kIndex_p2 = y * frameDepth.width + (x + 2);
                                long kIndex_b1 = (y + 1) * frameDepth.width + x;
                                long kIndex_b2 = (y + 2) * frameDepth.width + x;
                                if (Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_n1]) <= 5 &&
                                Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_n2]) <= 5 &&
                                Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_t1]) <= 10 &&
                                Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_t2]) <= 10 &&
                                Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_p1]) <= 5 &&
                                Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_p2]) <= 5 &&
                                Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_b1]) <= 10 &&
                                Math.Abs(frameDepth.data[kIndex] - frameDepth.data[kIndex_b2]) <= 10 &&
                                Math.Abs(frameDepth.data[kIndex_n1] - frameDepth.data[kIndex_p2]) <= 5)
                                {
                                    // Left-side counterpart of the row skip: the row is skipped
                                    // when the pixel 10 columns to the left is nearer.
                                    if (x - 10 > 0 && frameDepth.data[kIndex] > frameDepth.data[kIndex - 10])
                                        break;

                                    // Same live and playback conversion as on the right side.
                                    if (typeScreen == 0)
                                    {
                                        var kpt = MainWindow.MyKinectDrive.coordinateMapper.MapDepthPointToCameraSpace(new DepthSpacePoint() { X = x, Y = y }, frameDepth.data[kIndex]);
                                        kLocalSpacePosition.X = kpt.X;
                                        kLocalSpacePosition.Y = kpt.Y;
                                        kLocalSpacePosition.Z = kpt.Z;
                                    }
                                    else
                                    {
                                        Microsoft.Kinect.PointF[] cameraSpaceTable;
                                        if (typeScreen == 1)
                                        {
                                            for (int loopCount = 0; File_Mapping.depthFrameToCameraSpaceTable1_play1 == null && loopCount < 50; loopCount++)
                                            {
                                                System.Threading.Thread.Sleep(200);
                                            }
                                            if (File_Mapping.depthFrameToCameraSpaceTable1_play1 == null)
                                            {
                                                return null;
                                            }
                                            cameraSpaceTable = File_Mapping.depthFrameToCameraSpaceTable1_play1;

                                        }
                                        else
                                        {
                                            for (int loopCount = 0; File_Mapping.depthFrameToCameraSpaceTable1_play2 == null && loopCount < 50; loopCount++)
                                            {
                                                System.Threading.Thread.Sleep(200);
                                            }
                                            if (File_Mapping.depthFrameToCameraSpaceTable1_play2 == null)
                                            {
                                                return null;
                                            }
                                            cameraSpaceTable = File_Mapping.depthFrameToCameraSpaceTable1_play2;
                                        }

                                        // Same table-based conversion as on the right side: table
                                        // entry times depth in metres.
                                        kLocalSpacePosition.X = cameraSpaceTable[y * frameDepth.width + x].X * frameDepth.data[kIndex] * 0.001f;
                                        kLocalSpacePosition.Y = cameraSpaceTable[y * frameDepth.width + x].Y * frameDepth.data[kIndex] * 0.001f;
                                        kLocalSpacePosition.Z = frameDepth.data[kIndex] * 0.001f;
                                    }

                                    return kLocalSpacePosition;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                // Any exception, such as an index outside the depth data, is logged at Debug level
                // and treated as "no knee".
                LogOut.WriteLine(ee.Message + Environment.NewLine + ee.StackTrace, LogOut.LogLevel.Debug);
                return null;
            }
            // Reached when no pixel in the box qualifies.
            return null;
        }
    }
}
