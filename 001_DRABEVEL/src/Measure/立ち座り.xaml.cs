/*
 * Counts sit-to-stand repetitions from body-tracking data with a four-state machine driven by the
 * heights of sphere 0 and the Head sphere. For the live screen (typeScreen 0), Paint calls
 * UpdateInfo once per frame to advance the machine. During a course or training recording,
 * UpdateInfo also arms a one-second timer that stops recording once the count reaches a target.
 * For replay screens (1 and 2), Window_Loaded and Reset run AnalizeVideo, which reads the recorded
 * body file frame by frame and builds one SitToStandUnit per completed cycle; UpdateInfo then
 * counts the units whose sit frame the player has passed, and Reset also writes a score CSV.
 * Display text is pushed through the dispatcher by WriteInfo_Thread.
 */
using Newtonsoft.Json;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Threading;
using System.Windows.Threading;
using System.IO;
using DRABEVEL.CourseResult;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 立ち座り.xaml の相互作用ロジック
    /// </summary>
    public partial class 立ち座り : Window, MeasureControl
    {
        /// <summary>
        /// Fixed to 立ち座り and exposed only through the read-only MeasureType property.
        /// </summary>
        MeasureControlType measureType = MeasureControlType.立ち座り;
        public MeasureControlType MeasureType { get { return measureType; } }
        /// <summary>
        /// Checked by Window_MouseLeftButtonDown; the window can be dragged only while this is
        /// true.
        /// </summary>
        public bool IsMovable { get; set; }

        /// <summary>
        /// Comes from the constructor; UpdateInfo arms the automatic stop timer only while this is
        /// true.
        /// </summary>
        bool isAutoStop = true;

        DispatcherTimer dt_calculateAverage = new DispatcherTimer();

        /// <summary>
        /// Set to true only after Window_Loaded has run AnalizeVideo for a replay screen; nothing
        /// shown sets it back to false.
        /// </summary>
        private bool isAnalized = false;
        public bool IsAnalized
        {
            get { return isAnalized; }
        }

        /// <summary>
        /// Set by AnalizeVideo only when the loop reaches End_Frame, as that frame's eSpan minus
        /// the eSpan of Start_Frame. If the loop breaks earlier, or the two frames are the same,
        /// the previous value is kept.
        /// </summary>
        public System.TimeSpan RecordedTime { get; private set; }   // 収録時間

        /// <summary>
        /// ウィンドウの初期化を行います。
        /// </summary>
        /// <param name="title">ウィンドウの表題</param>
        public 立ち座り(string title, byte typeScreen, bool isAutoStop)
        {
            // InitializeComponent must run first, because txtTitle and btnClose are used below.
            this.InitializeComponent();

            // Only this exact title string turns showArea on; any other title leaves it false.
            if(title == "立ち座り計測（面積）")
            {
                showArea = true;
            }

            this.title = title;
            this.typeScreen = typeScreen;

            this.isAutoStop = isAutoStop;

            // 0 is the live screen, and 1 and 2 are the two players. A replay title is prefixed
            // with that player's file name; any other value keeps the text from the XAML.
            switch (typeScreen)
            {
                case 0:
                    this.txtTitle.Text = "LIVE " + title;
                    // While a course is executing, the live window cannot be closed with its own
                    // button.
                    if (CourseExecuteHelper.courseExecuteActive)
                    {
                        this.btnClose.IsEnabled = false;
                    }
                    break;
                case 1:
                    this.txtTitle.Text = WorkSpace.playFileName1 + " " + title;
                    break;
                case 2:
                    this.txtTitle.Text = WorkSpace.playFileName2 + " " + title;
                    break;
            }
            // Copies the final title so that the WindowsTitle getter returns what is shown.
            this.windowsTitle = this.txtTitle.Text;
        }

        /// <summary>
        /// Chooses which 3D view, player control and MeasureHelper slot every method below works
        /// with: 0 is live, 1 is player 1, 2 is player 2.
        /// </summary>
        private byte typeScreen;

        //録画は個別にしか計測しないと仮定して以下の状態を計測する。
        long startFrame = 0;
        //正面が最大の状態であるフレームの値(向き+0.001で正面を向く)
        public long frontAngle_Max_Frame = 0;
        //背面が最大の状態であるフレームの値(向き-0.001で背面を向く)
        public long backAngle_Max_Frame = 0;
        //右が最大の状態であるフレームの値(正面に対して右を向く)
        public long rightAngle_Max_Frame = 0;
        //左が最大の状態であるフレームの値(正面に対して左を向く)
        public long leftAngle_Max_Frame = 0;

        /// <summary>
        /// 画面一つから取得できる、立ち座りを計測する
        /// </summary>
        public class SitToStandUnit
        {
            /// <summary>
            /// time_begin is the eSpan of the Sit frame on which the unit was created; time_end is
            /// the eSpan of the frame on which a return to Sit was confirmed.
            /// </summary>
            public TimeSpan time_begin;
            public TimeSpan time_end;
            /// <summary>
            /// Frame indexes for the three transitions. numFrame_Sit is also what UpdateInfo
            /// compares with the player's current frame when counting repetitions on a replay
            /// screen.
            /// </summary>
            public long numFrame_ToStand;
            public long numFrame_Stand;
            public long numFrame_Sit;

            //向きの大きさの値
            public List<double> frontAngle = new List<double>();
            /// <summary>
            /// frontAngle receives the first Euler angle (nx) and sideAngle the second (ny). The
            /// front and back extremes below track ny, and the right and left extremes track nx.
            /// </summary>
            public List<double> sideAngle = new List<double>();

            //正面が最大の状態であるフレームの値(向き+0.001で正面を向く)
            public long frontAngle_Max_Frame = 0;
            //背面が最大の状態であるフレームの値(向き-0.001で背面を向く)
            public long backAngle_Max_Frame = 0;
            //右が最大の状態であるフレームの値(正面に対して右を向く)
            public long rightAngle_Max_Frame = 0;
            //左が最大の状態であるフレームの値(正面に対して左を向く)
            public long leftAngle_Max_Frame = 0;

            //正面が最大の状態の値(向き+0.001で正面を向く)
            public double frontAngle_Max = -10000;
            //背面が最大の状態の値(向き-0.001で背面を向く)
            public double backAngle_Max = 10000;
            //右が最大の状態の値(正面に対して右を向く)
            public double rightAngle_Max = -10000;
            //左が最大の状態の値(正面に対して左を向く)
            public double leftAngle_Max = 10000;

            //x軸の最小を記録
            public double x_max = -10000;
            /// <summary>
            /// Range of the Head sphere's X within this unit. The ±10000 starting values ensure
            /// that the first sample replaces both bounds.
            /// </summary>
            public double x_min = 10000;

        }

        //正面が最大の状態の値(向き+0.001で正面を向く)
        public double frontAngle_Max = -10000;
        //背面が最大の状態の値(向き-0.001で背面を向く)
        public double backAngle_Max = 10000;
        //右が最大の状態の値(正面に対して右を向く)
        public double rightAngle_Max = -10000;
        //左が最大の状態の値(正面に対して左を向く)
        public double leftAngle_Max = 10000;

        //向きの大きさの値
        public List<double> frontAngle = new List<double>();
        /// <summary>
        /// AnalizeVideo resets only list_SitToStandUnit and the X range, so these two lists and the
        /// window-level extremes keep growing across repeated analyses.
        /// </summary>
        public List<double> sideAngle = new List<double>();

        //x軸の最小を記録
        public double x_max = -10000;
        /// <summary>
        /// Reset at the start of each analysis and widened only from units that complete.
        /// RecordMaxScore reports (x_max - x_min) / 10 as BLUR. With no completed unit, the values
        /// stay at -10000 and 10000, which gives -2000.000.
        /// </summary>
        public double x_min = 10000;

        //生成した立ち座り単位を収める
        public List<SitToStandUnit> list_SitToStandUnit = new List<SitToStandUnit>();


        /// <summary>
        /// Used as the display title and as the prefix of the score CSV file name.
        /// </summary>
        string title = "";
        /// <summary>
        /// 立ち座り計測する
        /// </summary>
        private void AnalizeVideo()
        {
            // Cleared first so that a Reset re-analysis does not append to the units from the
            // previous run.
            list_SitToStandUnit.Clear();

            // This local is passed by ref to PlayFileGeneric_Open, which may change it, and is
            // then passed to PlayFileGeneric_GetFrame. Body selection and tracking use the field
            // this.typeScreen instead.
            byte typeScreen = 3;

            string path_dir = "";
            // Only replay screens have a recording folder; the live screen returns with the unit
            // list left empty.
            if(this.typeScreen == 1)
            {
                path_dir = WorkSpace.workSpace_playerControl1.FileName;
            }else if(this.typeScreen == 2)
            {
                path_dir = WorkSpace.workSpace_playerControl2.FileName;
            }
            else
            {
                return;
            }
            // Declared outside the try so that the finally block can close the stream even when
            // reading fails.
            System.IO.FileStream fileStream = null;
            List<long> listOfPosition = new List<long>();
            Int16 T = 0;
            long Start_Frame = 0;
            long End_Frame = 0;

            try
            {
                long timeStamp = 0;
                long kinectTimeStamp = 0;
                TimeSpan eSpan = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
                UInt16 numTracked = 0;
                List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.Joint>> joints = new List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.Joint>>();
                List<Microsoft.Kinect.HandState> leftHandState = new List<Microsoft.Kinect.HandState>();
                List<Microsoft.Kinect.HandState> rightHandState = new List<Microsoft.Kinect.HandState>();
                List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.JointOrientation>> jointsOrientations = new List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.JointOrientation>>();
                HpgHough H = new HpgHough(MainWindow.MyKinectDrive);
                SpheresList dss_b = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Takes the 21 characters after the last backslash of the folder path to build the
                // body file name. A shorter name makes Substring throw, which ends the analysis
                // through the catch.
                String FileName = path_dir.Substring(path_dir.LastIndexOf(('\\')) + 1, 21);
                string body_fileName = "";
                body_fileName = System.IO.Path.Combine(path_dir, "Kinect-Body-" + FileName + ".kb");

                // The open call fills listOfPosition with one byte offset per frame. Its return
                // value becomes End_Frame when no saved range exists.
                Int64 F = BodyFile.PlayFileGeneric_Open(body_fileName, ref fileStream, ref listOfPosition, ref typeScreen);

                // The first frame that has a tracked body sets the height baseline for the whole
                // analysis.
                bool initial_pass = true;

                PositionState positionState = PositionState.Sit;
                Vector3 posCoxyInirial = Vector3.Zero;
                Vector3 posCoxy = Vector3.Zero;
                Vector3 posHead = Vector3.Zero;
                //座っている状態から起立へ移行し始めてからの頭の最高点を記録する
                Vector3 posHeadMax = Vector3.Zero;

                int numTimes = 0;
                int countToSit = 0;

                //値の取り方をファイルの保持状態から考慮する

                FileStateSave fileState = new FileStateSave(path_dir + "\\" + "FileState.info");
                // The saved range is used only when both ends are zero or more; otherwise the
                // whole file, from 0 to F, is analysed.
                if (fileState.fileStateInfo.Start_Frame >= 0 && fileState.fileStateInfo.End_Frame >= 0)
                {
                    Start_Frame = fileState.fileStateInfo.Start_Frame;
                    End_Frame = fileState.fileStateInfo.End_Frame;
                }
                else
                {
                    Start_Frame = 0;
                    End_Frame = F;
                }
                // Keeps the first analysed frame index on the window.
                startFrame = Start_Frame;

                // Null between cycles; a new unit is created on the next Sit frame.
                SitToStandUnit buffer = null;

                double nx = 0d, ny = 0d, nz = 0d;

                // Restarts the X range for this analysis.
                x_max = -10000;
                x_min = 10000;

                TimeSpan expStartTime = TimeSpan.Zero;

                // The range is inclusive. The check below stops the loop before an index has no
                // stored offset, for example when End_Frame equals the offset count.
                for (long lF = Start_Frame; lF <= End_Frame; lF++)
                {
                    if (lF >= listOfPosition.Count || lF < 0) break;

                    // Each frame is read by seeking to its stored offset, so frames do not need to
                    // be read in sequence.
                    fileStream.Seek(listOfPosition[(int)lF], System.IO.SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(typeScreen, fileStream, ref timeStamp, ref kinectTimeStamp, ref eSpan, ref floorClipPlane, ref numTracked, joints, leftHandState, rightHandState, jointsOrientations);

                    // The first frame's eSpan is the start time for RecordedTime, which is
                    // computed only on the End_Frame iteration.
                    if (lF == Start_Frame)
                    {
                        expStartTime = eSpan;
                    }
                    else if (lF == End_Frame)
                    {
                        RecordedTime = eSpan - expStartTime;
                    }

                    // Frames without joints are skipped entirely, leaving the state and counters
                    // unchanged.
                    if (joints.Count >= 1)//どちらかがtrueならば
                    {
                        // Picks which of the recorded bodies feeds the sphere list for this frame.
                        T = KinectDrive.CalculateBodyID(this.typeScreen, joints);

                        MeasureHelper.Charge_NewJointsValues(ref dss_b, floorClipPlane, joints, leftHandState, rightHandState, T);
                        // Only frames with at least one tracked body advance the tracking and the
                        // state machine.
                        if (numTracked > 0)
                        {
                            // Gathers tracking points from the sphere list and hands them, with
                            // the frame's eSpan, to OpenTK_Body for this screen.
                            dss_b.changeTraking((byte)3);
                            List<Vector3> positionTraking = new List<Vector3>();
                            List<int> numTraking = new List<int>();
                            List<bool> isMovableTraking = new List<bool>();
                            if (dss_b != null)
                            {
                                dss_b.GetTrakingPoints(positionTraking, numTraking, isMovableTraking);
                            }
                            OpenTK_Body.Charge_NewTrackingValues(this.typeScreen, positionTraking, numTraking, isMovableTraking, eSpan);

                            // The baseline is sphere 0's position on the first usable frame, and
                            // the machine starts in Sit with zero counts.
                            if (initial_pass)
                            {

                                posCoxyInirial = dss_b.GetPositionSphere(0);
                                positionState = PositionState.Sit;
                                countToSit = 0;
                                numTimes = 0;

                                //トルソー#1を向きと位置の基準とする
                                initial_pass = false;
                            }

                            // Only the first two angles are used: nx and ny feed the orientation
                            // lists and extremes.
                            double[] angles = dss_b.GetEulerAngle3(1, 20, 0, 0, 1280, 720, true, true, true, true, false,false,false,false);
                            nx = angles[0];
                            ny = angles[1];
                            nz = angles[2];

                            //立ち座りの値を求める
                            if (buffer != null)
                            {
                                // Samples are added here only when a unit already existed before
                                // this frame. On the frame a unit is created in Sit, the same
                                // samples are added inside the creation block instead, so each
                                // frame is recorded once.
                                buffer.frontAngle.Add(nx);
                                buffer.sideAngle.Add(ny);

                                frontAngle.Add(nx);
                                sideAngle.Add(ny);

                                // The window-level extremes keep the largest and smallest ny and
                                // nx seen so far, together with their frame indexes. The
                                // unit-level lines below do the same within one repetition.
                                if (frontAngle_Max < ny) { frontAngle_Max = ny; frontAngle_Max_Frame = lF; }
                                if (backAngle_Max > ny) { backAngle_Max = ny; backAngle_Max_Frame = lF; }
                                if (rightAngle_Max < nx) { rightAngle_Max = nx; rightAngle_Max_Frame = lF; }
                                if (leftAngle_Max > nx) { leftAngle_Max = nx; leftAngle_Max_Frame = lF; }

                                if (buffer.frontAngle_Max < ny) { buffer.frontAngle_Max = ny; buffer.frontAngle_Max_Frame = lF; }
                                if (buffer.backAngle_Max > ny) { buffer.backAngle_Max = ny; buffer.backAngle_Max_Frame = lF; }
                                if (buffer.rightAngle_Max < nx) { buffer.rightAngle_Max = nx; buffer.rightAngle_Max_Frame = lF; }
                                if (buffer.leftAngle_Max > nx) { buffer.leftAngle_Max = nx; buffer.leftAngle_Max_Frame = lF; }

                                // Widens the unit's Head X range. The range is merged into the
                                // window totals only when the unit completes.
                                Vector3 pos = dss_b.GetPositionSphere((int)SpheresList.JointType.Head);
                                if (buffer.x_min > pos.X) { buffer.x_min = pos.X; }
                                if (buffer.x_max < pos.X) { buffer.x_max = pos.X; }
                            }

                            // Sit goes to ToStand once sphere 0 rises 0.1 above the baseline.
                            // ToStand follows the rising head until it drops, then goes to Stand
                            // above baseline +2.0 or back to Sit below baseline +0.1. Stand goes
                            // to ToSit when the head drops 0.5 below its peak. ToSit returns to
                            // Sit after four consecutive low frames, which completes a unit.
                            switch (positionState)
                            {
                                case PositionState.Sit:
                                    {
                                        //立ち座りの値を求める
                                        if (buffer == null)
                                        {
                                            // A unit starts on the first Sit frame after the
                                            // previous one completed, with that frame's time as
                                            // its begin time.
                                            buffer = new SitToStandUnit();
                                            buffer.time_begin = eSpan;

                                            buffer.frontAngle.Add(nx);
                                            buffer.sideAngle.Add(ny);

                                            frontAngle.Add(nx);
                                            sideAngle.Add(ny);

                                            if (frontAngle_Max < ny) { frontAngle_Max = ny; frontAngle_Max_Frame = lF; }
                                            if (backAngle_Max > ny) { backAngle_Max = ny; backAngle_Max_Frame = lF; }
                                            if (rightAngle_Max < nx) { rightAngle_Max = nx; rightAngle_Max_Frame = lF; }
                                            if (leftAngle_Max > nx) { leftAngle_Max = nx; leftAngle_Max_Frame = lF; }

                                            if (buffer.frontAngle_Max < ny) { buffer.frontAngle_Max = ny; buffer.frontAngle_Max_Frame = lF; }
                                            if (buffer.backAngle_Max > ny) { buffer.backAngle_Max = ny; buffer.backAngle_Max_Frame = lF; }
                                            if (buffer.rightAngle_Max < nx) { buffer.rightAngle_Max = nx; buffer.rightAngle_Max_Frame = lF; }
                                            if (buffer.leftAngle_Max > nx) { buffer.leftAngle_Max = nx; buffer.leftAngle_Max_Frame = lF; }
                                        }

                                        posCoxy = dss_b.GetPositionSphere(0);//initialinfo は#1のペアを見る
                                        // For example, with a baseline Y of 0.4, a sphere 0 Y of
                                        // 0.55 exceeds 0.5, so the state moves to ToStand and the
                                        // frame index is stored.
                                        if (posCoxyInirial.Y + 0.1 < posCoxy.Y)
                                        {
                                            positionState = PositionState.ToStand;
                                            buffer.numFrame_ToStand = lF;
                                        }

                                        // The peak is reset to the current head on every Sit
                                        // frame, so peak tracking in ToStand starts from the last
                                        // seated frame.
                                        posHeadMax = dss_b.GetPositionSphere((int)SpheresList.JointType.Head);
                                        break;
                                    }
                                case PositionState.ToStand:
                                    {
                                        posHead = dss_b.GetPositionSphere((int)SpheresList.JointType.Head);
                                        // Because the test is <=, equal heights count as still
                                        // rising; the thresholds are checked only on a strict drop
                                        // below the peak.
                                        if(posHeadMax.Y <= posHead.Y)
                                        {
                                            posHeadMax = posHead;
                                        }
                                        else
                                        {
                                            posCoxy = dss_b.GetPositionSphere(0);
                                            // With a baseline of 0.4, Stand needs sphere 0 above
                                            // 2.4 and Sit needs it below 0.5; anything in between
                                            // stays in ToStand. Falling back to Sit keeps the same
                                            // unit, so its begin time and samples carry over.
                                            if (posCoxyInirial.Y + 2.0f < posCoxy.Y)
                                            {
                                                positionState = PositionState.Stand;
                                                buffer.numFrame_Stand = lF;
                                            }
                                            else if (posCoxyInirial.Y + 0.1 > posCoxy.Y)
                                            {
                                                positionState = PositionState.Sit;
                                            }
                                        }
                                        break;
                                    }
                                case PositionState.Stand:
                                    {
                                        //ここでは最大の立ち位置を検出する
                                        posHead = dss_b.GetPositionSphere((int)SpheresList.JointType.Head);
                                        // A new head peak sends the state back to ToStand, and
                                        // numFrame_Stand is overwritten when Stand is reached
                                        // again. With a peak of 1.6, a head Y below 1.1 moves the
                                        // state to ToSit.
                                        if (posHeadMax.Y < posHead.Y)
                                        {
                                            //まだ最大値を持ち続けている       
                                            posHeadMax = posHead;
                                            positionState = PositionState.ToStand;

                                            break;
                                        }
                                        else if (posHeadMax.Y - 0.5 > posHead.Y)
                                        {
                                            //最大値を持ち続けられなかった
                                            positionState = PositionState.ToSit;
                                            break;
                                        }

                                        break;
                                    }
                                case PositionState.ToSit:
                                    {                                        
                                        posCoxy = dss_b.GetPositionSphere(0);
                                        // With a baseline of 0.4, sphere 0 must be below 0.6. The
                                        // counter must exceed 3, so four consecutive such frames
                                        // are needed, and any frame at or above the limit restarts
                                        // the count.
                                        if(posCoxyInirial.Y + 0.2 > posCoxy.Y)
                                        {
                                            countToSit++;

                                            if (countToSit > 3)
                                            {
                                                countToSit = 0;
                                                positionState = PositionState.Sit;
                                                // Completes the unit: it stores the sit frame and
                                                // end time, widens the window's X range, adds the
                                                // unit to the list and frees the buffer for the next
                                                // repetition.
                                                buffer.numFrame_Sit = lF;

                                                buffer.time_end = eSpan;

                                                if (x_min > buffer.x_min)
                                                {
                                                    x_min = buffer.x_min;
                                                }

                                                if (x_max < buffer.x_max)
                                                {
                                                    x_max = buffer.x_max;
                                                }

                                                list_SitToStandUnit.Add(buffer);
                                                buffer = null;
                                                numTimes++;
                                            }
                                        }
                                        else
                                        {
                                            countToSit = 0;
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Runs whether the loop ended normally or through the catch, so the body file is
                // always closed.
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// 表示を更新します。
        /// </summary>
        /// <param name="sphereList">体各部の3次元直交座標値が格納された球体リスト</param>
        /// <param name="angleX">X方向の角度</param>
        /// <param name="angleY">Y方向の角度</param>
        /// <param name="resolution_w">解像度(横)</param>
        /// <param name="resolution_h">解像度(縦)</param>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            // Forces this call to process. Setting the flag false at the end makes the next
            // UpdateInfo call made outside Paint skip the state update and only re-arm the flag.
            this.updateInfo = true;
            this.UpdateInfo(sphereList);
            // Head tracking is switched on in the view that matches the screen, and only when a
            // body is present.
            if (sphereList.Count > 0)
            {
                //メータ値を表示
                switch (this.typeScreen)
                {
                    case 0:
                        // On the first painted frame the live view's Head tracking is reset before
                        // being added again; later frames only add it.
                        if (this.firstTime)
                        {
                            WorkSpace.workSpace_view2_3D.TrakingDesactivate("Head");
                            WorkSpace.workSpace_view2_3D.AddTraking("Head");
                            this.firstTime = false;
                        }
                        else
                        {
                            WorkSpace.workSpace_view2_3D.AddTraking("Head");
                        }
                        break;
                    case 1:
                        // On replay screens the reset happens only when the view's Get_NumPlayer
                        // matches the screen number.
                        if (this.firstTime && WorkSpace.workSpace_view1.Get_NumPlayer() == 1)
                        {
                            WorkSpace.workSpace_view1_3D.TrakingDesactivate("Head");
                            WorkSpace.workSpace_view1_3D.AddTraking("Head");
                            this.firstTime = false;
                        }
                        else
                        {
                            WorkSpace.workSpace_view1_3D.AddTraking("Head");
                        }
                        break;

                    case 2:
                        if (this.firstTime && WorkSpace.workSpace_view2.Get_NumPlayer() == 2)
                        {
                            WorkSpace.workSpace_view2_3D.TrakingDesactivate("Head");
                            WorkSpace.workSpace_view2_3D.AddTraking("Head");
                            this.firstTime = false;
                        }
                        else
                        {
                            WorkSpace.workSpace_view2_3D.AddTraking("Head");
                        }
                        break;
                }
            }
            this.updateInfo = false;
        }

        /// <summary>
        /// 2次元描画を行います。
        /// </summary>
        /// <param name="dc">DrawingContextオブジェクト</param>
        /// <param name="_2DPointsInfo">2次元座標情報</param>
        /// <param name="crop">クロップするかどうか</param>
        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }

        /// <summary>
        /// Runs the update on a new thread that immediately invokes back onto the window
        /// dispatcher, so the caller never waits for the UI. It shows numTimes and the current
        /// state name; a state not listed leaves the text as it was.
        /// </summary>
        private void WriteInfo_Thread()
        {
            Thread th = new Thread(new ThreadStart(
                () =>
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                    delegate ()
                    {
                        this.txt_InfoDisplay.Text = "" + numTimes;

                        switch (positionState)
                        {
                            case PositionState.Sit:
                                this.txt_InfoDisplay2.Text = "Sit";
                                break;
                            case PositionState.ToStand:
                                this.txt_InfoDisplay2.Text = "ToStand";
                                break;
                            case PositionState.Stand:
                                this.txt_InfoDisplay2.Text = "Stand";
                                break;
                            case PositionState.ToSit:
                                this.txt_InfoDisplay2.Text = "ToSit";
                                break;
                        }
                    }));
                }));
            th.Start();
        }

        /// <summary>
        /// ウィンドウが閉じる前に初期化処理を行います。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Removes Head tracking from this screen's view and clears the matching MeasureHelper
            // slot so it no longer refers to the closing window.
            switch (typeScreen)
            {
                case 0:
                    WorkSpace.workSpace_view2_3D.TrakingDesactivate("Head");
                    WorkSpace.workSpace_view2_3D.AddTraking("");

                    MeasureHelper.measureControlLive = null;
                    break;
                case 1:
                    WorkSpace.workSpace_view1_3D.TrakingDesactivate("Head");
                    WorkSpace.workSpace_view1_3D.AddTraking("");

                    MeasureHelper.measureControlPlay1 = null;
                    break;
                case 2:
                    WorkSpace.workSpace_view2_3D.TrakingDesactivate("Head");
                    WorkSpace.workSpace_view2_3D.AddTraking("");

                    MeasureHelper.measureControlPlay2 = null;
                    break;
            }

            // Cleared for every screen type, not only the live screen.
            WorkSpace.liveComment = "";
            return;
        }

        /// <summary>
        /// ウィンドウを閉じるためのボタンをクリックしたときに呼ばれます。
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベントハンドラ</param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing goes through Window_Closing, which releases the tracking and the
            // MeasureHelper slot.
            this.Close();
        }

        /// <summary>
        /// ウィンドウを移動するためのボタンをクリックしたときに呼ばれます。
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベントハンドラ</param>
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Dragging starts only when IsMovable allows it.
            if (this.IsMovable)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// When false, the next UpdateInfo call does not measure and only sets this flag back to
        /// true.
        /// </summary>
        private bool updateInfo = true;
        /// <summary>
        /// While true, the next processed live update captures a new baseline instead of advancing
        /// the state machine. Reset sets it back to true.
        /// </summary>
        private bool initial = true;
        /// <summary>
        /// Makes the next UpdateInfo call process even if Paint left the flag false.
        /// </summary>
        public void ForceUpdateFlag()
        {
            this.updateInfo = true;
        }
        /// <summary>
        /// Advances the live state machine or recounts replay repetitions, then checks whether the
        /// automatic stop should be armed.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            if (updateInfo)
            {
                // The live screen measures incrementally, one call per frame, with the same
                // thresholds as AnalizeVideo but without building units.
                if(typeScreen == 0 )
                {
                    //現在の状態を計測する
                    if (initial)
                    {
                        // The first processed call only captures sphere 0 as the baseline and
                        // resets the counters; state evaluation starts on the following call.
                        posCoxyInirial = sphereList.GetPositionSphere(0);

                        positionState = PositionState.Sit;
                        countToSit = 0;
                        numTimes = 0;

                        initial = false;
                        if (sphereList.Count > 0)
                        {
                            switch (this.typeScreen)
                            {
                                case 0:
                                    WorkSpace.workSpace_view2_3D.AddTraking("Head");
                                    break;
                                case 1:
                                    WorkSpace.workSpace_view1_3D.AddTraking("Head");
                                    break;
                                case 2:
                                    WorkSpace.workSpace_view2_3D.AddTraking("Head");
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Each completed return to Sit adds one to numTimes, which is what the
                        // automatic stop compares with its target.
                        switch(this.positionState)
                        {
                            case PositionState.Sit:
                                {
                                    if (posCoxyInirial.Y + 0.1 < sphereList.GetPositionSphere(0).Y)
                                    {
                                        positionState = PositionState.ToStand;
                                    }

                                    posHeadMax = sphereList.GetPositionSphere((int)SpheresList.JointType.Head);
                                    break;
                                }
                            case PositionState.ToStand:
                                {
                                    posHead = sphereList.GetPositionSphere((int)SpheresList.JointType.Head);
                                    if (posHeadMax.Y <= posHead.Y)
                                    {
                                        posHeadMax = posHead;
                                    }
                                    else
                                    {
                                        if (posCoxyInirial.Y + 2.0f < sphereList.GetPositionSphere(0).Y)
                                        {
                                            positionState = PositionState.Stand;
                                        }
                                        else if (posCoxyInirial.Y + 0.1 > sphereList.GetPositionSphere(0).Y)
                                        {
                                            positionState = PositionState.Sit;
                                        }
                                    }
                                    break;
                                }
                            case PositionState.Stand:
                                {
                                    //ここでは最大の立ち位置を検出する
                                    posHead = sphereList.GetPositionSphere((int)SpheresList.JointType.Head);
                                    if (posHeadMax.Y < posHead.Y)
                                    {
                                        //まだ最大値を持ち続けている       
                                        posHeadMax = posHead;
                                        positionState = PositionState.ToStand;

                                        break;
                                    }
                                    else if (posHeadMax.Y - 0.5 > posHead.Y)
                                    {
                                        //最大値を持ち続けられなかった
                                        positionState = PositionState.ToSit;
                                        break;
                                    }

                                    break;
                                }
                            case PositionState.ToSit:
                                {
                                    if (posCoxyInirial.Y + 0.2 > sphereList.GetPositionSphere(0).Y)
                                    {
                                        countToSit++;
                                        if (countToSit > 3)
                                        {
                                            countToSit = 0;
                                            positionState = PositionState.Sit;
                                            numTimes++;
                                        }
                                    }
                                    else
                                    {
                                        countToSit = 0;
                                    }

                                    break;
                                }
                        }

                        // Refreshes the count and state text after every processed live frame.
                        WriteInfo_Thread();
                    }
                }
                else
                {
                    // Replay counting uses units already built by AnalizeVideo. Units are added in
                    // frame order, so the loop stops at the first unit not yet reached. For
                    // example, sit frames 120, 260 and 410 with the player at frame 300 give 2.
                    long frame = 0;
                    if(typeScreen == 1)
                    {
                        frame = WorkSpace.workSpace_playerControl1.NumFrame;
                    }
                    else if(typeScreen == 2)
                    {
                        frame = WorkSpace.workSpace_playerControl2.NumFrame;
                    }
                    numTimes = 0;
                    foreach (var var in list_SitToStandUnit)
                    {
                        if(var.numFrame_Sit > frame)
                        {
                            break;
                        }
                        numTimes++;
                    }
                    WriteInfo_Thread();
                }
            }
            else
            {
                updateInfo = true;
            }

            // Applies only to the live screen and only until AutoStop is set, during a course or
            // training session while view 2 is recording.
            if((!this.AutoStop)&&(this.typeScreen == 0))
            {
                if (CourseExecuteHelper.courseExecuteActive || WorkSpace.trainingMode)
                {
                    if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
                    {
                        if(isAutoStop)
                        {

                            // The target is 3 for course SS3, 5 for the listed courses, and 10000
                            // otherwise. The count must equal the target exactly.
                            int goodValue = 3;
                            if (CourseExecuteHelper.CourseXmlInfo.courseInfo.CourseID == "SS3")//立ち座り
                            {
                                goodValue = 3;
                            }
                            else if (((CourseExecuteHelper.CourseXmlInfo.courseInfo.CourseID == "SS5") ||
                            (CourseExecuteHelper.CourseXmlInfo.courseInfo.CourseName == "開腹術コース") ||
                            (CourseExecuteHelper.CourseXmlInfo.courseInfo.CourseName == "Stand and Sit Motion") ||
                            (CourseExecuteHelper.CourseXmlInfo.courseInfo.CourseID == "HNR001") ||
                            (CourseExecuteHelper.CourseXmlInfo.courseInfo.CourseID == "NEDO001")))//立ち上がり
                            {
                                goodValue = 5;
                            }
                            else
                            {
                                goodValue = 10000;
                            }

                            if (this.numTimes == goodValue)
                            {
                                // Setting AutoStop stops the check from running again until Reset
                                // clears it.
                                AutoStop = true;

                                // The timer is created on the main window's dispatcher. The null
                                // check prevents a second timer, and the recording stops one
                                // second after the target is reached.
                                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                                    delegate ()
                                    {
                                        if (this.automaticStop_Timer == null)
                                        {
                                            automaticStop_Timer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
                                            automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(1000);
                                            automaticStop_Timer.Tick += new EventHandler(AutomaticStop_Timer_Tick);
                                            automaticStop_Timer.Start();
                                        }
                                    }));
                            }
                        }
                    }
                }
            }
        }

        #region 窓枠のドラッグ移動
        /// <summary>
        /// Returns focus to the main window after a click on this window. Toggling Topmost on and
        /// off brings the main window to the front without keeping it there.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                 delegate ()
                 {
                     MainWindow.myMainWindows.Activate();

                     MainWindow.myMainWindows.Topmost = true;
                     MainWindow.myMainWindows.Topmost = false;
                     MainWindow.myMainWindows.Focus();
                 }));
        }

        /// <summary>
        /// Gives activation back to the main window when this window opens, in the same way as
        /// Window_MouseUp.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                delegate ()
                {
                    MainWindow.myMainWindows.Activate();

                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));

            // Replay screens analyse the whole recording synchronously here, before IsAnalized
            // reports true.
            if(typeScreen == 1 || typeScreen == 2)
            {
                //録画の場合は、リプレイに窓へのフレーム情報を記録しておきたいもの。
                AnalizeVideo();
                isAnalized = true;
            }
        }
        #endregion

        /// <summary>
        /// Cleared after the first head-tracking reset in Paint, and also by Reset, so later Paint
        /// calls only add tracking.
        /// </summary>
        private bool firstTime = true;

        #region 計測を再度行う
        /// <summary>
        /// Removes Head tracking, re-arms the live baseline and allows the automatic stop again.
        /// Replay screens also re-analyse the recording, refresh the display and rewrite the score
        /// file in the recording folder.
        /// </summary>
        public void Reset()
        {
            this.initial = true;
            this.AutoStop = false;
            this.firstTime = false;
            switch (this.typeScreen)
            {
                case 0:
                    WorkSpace.workSpace_view2_3D.TrakingDesactivate("Head");
                    WorkSpace.workSpace_view2_3D.AddTraking("");
                    break;
                case 1:
                    WorkSpace.workSpace_view1_3D.TrakingDesactivate("Head");
                    WorkSpace.workSpace_view1_3D.AddTraking("");
                    break;
                case 2:
                    WorkSpace.workSpace_view2_3D.TrakingDesactivate("Head");
                    WorkSpace.workSpace_view2_3D.AddTraking("");
                    break;
                default:
                    break;
            }

            if(typeScreen != 0)
            {
                this.AnalizeVideo();
                WriteInfo_Thread();

                string FilePath_ = "";
                if(typeScreen == 1)
                {
                    FilePath_ = WorkSpace.workSpace_playerControl1.FileName;
                }
                else if (typeScreen == 2)
                {
                    FilePath_ = WorkSpace.workSpace_playerControl2.FileName;
                }

                // The score file is written only when the player has a file name.
                if(FilePath_ != "")
                {
                    RecordMaxScore(FilePath_);
                }
            }
        }
        #endregion

        #region 最大記録を記録する
        /// <summary>
        /// 最大記録を記録する
        /// </summary>
        /// <param name="path"></param>
        public void RecordMaxScore(string path)
        {
            // Writes "<path>\<title>_score.csv". A header row comes from application resources,
            // followed by one row per metric. Each value is computed in its own try, so a failing
            // metric leaves an empty cell instead of stopping the file.
            CsvFileWriter writer = null;
            try
            {
                writer = new CsvFileWriter(path + "\\" + title + "_score.csv", false);

                CsvRow cr;

                cr = new CsvRow();
                cr.Add((System.Windows.Application.Current.TryFindResource("EvaluationFile_Score").ToString()));
                cr.Add((System.Windows.Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString()));

                writer.WriteRow(cr);

                cr = new CsvRow();

                cr.Add(@"TOTAL_TIME(s)");
                try
                {
                    // Time from the first unit's begin to the last unit's end, for example 14.5 s
                    // - 2.0 s = 12.500. An empty unit list throws on the index, which gives an
                    // empty cell.
                    cr.Add(((this.list_SitToStandUnit[(this.list_SitToStandUnit.Count) - 1].time_end - this.list_SitToStandUnit[0].time_begin).TotalSeconds).ToString("N3"));
                }
                catch
                {
                    cr.Add(@"");
                }
                writer.WriteRow(cr);

                cr = new CsvRow();
                cr.Add(@"AREA(m2)");
                try
                {
                    // Truncates the area to two decimals: 1.237 becomes 123.7, then 123, then
                    // 1.23.
                    cr.Add((Math.Truncate(Traking.Get_AreaInfo((Traking.TypeScreen)typeScreen, Traking.TypeTraking.BODY, 3).areaFront * 100) / 100).ToString("N2"));
                }
                catch
                {
                    cr.Add(@"");
                }
                writer.WriteRow(cr);

                cr = new CsvRow();
                cr.Add(@"SPEED_AVERAGE(m/s)");
                try
                {
                    // Speeds are truncated to three decimals the same way, by multiplying by 1000,
                    // truncating and dividing.
                    cr.Add((Math.Truncate(Traking.Get_SpeedInfo((Traking.TypeScreen)typeScreen, Traking.TypeTraking.BODY, 3).AverageSpeed * 1000) / 1000).ToString("N3"));
                }
                catch
                {
                    cr.Add(@"");
                }
                writer.WriteRow(cr);

                cr = new CsvRow();
                cr.Add(@"SPEED_MAX(m/s)");
                try
                {
                    cr.Add((Math.Truncate(Traking.Get_SpeedInfo((Traking.TypeScreen)typeScreen, Traking.TypeTraking.BODY, 3).MaximumSpeed * 1000) / 1000).ToString("N3"));
                }
                catch
                {
                    cr.Add(@"");
                }
                writer.WriteRow(cr);

                cr = new CsvRow();
                cr.Add(@"BLUR(m)");
                try
                {
                    // For example, an X range from -0.3 to 0.2 gives 0.5 / 10 = 0.050.
                    cr.Add(((x_max - x_min) / 10).ToString("N3"));
                }
                catch
                {
                    cr.Add(@"");
                }
                writer.WriteRow(cr);

                // Closes the writer on the normal path; the catch below logs the error and closes
                // it on failure.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + System.Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);

                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Stops a pending automatic stop timer so that it cannot stop recording after the window
        /// has been unloaded.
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
        /// Non-null only between the target count being reached and the tick, a cancel or unload.
        /// </summary>
        System.Windows.Threading.DispatcherTimer automaticStop_Timer;
        /// <summary>
        /// Fires once, because the timer is stopped and released first. Recording is stopped only
        /// if view 2 is still recording, and StopRecord_CaseFlag is set before the record button is
        /// pressed.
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
        /// Cancels a pending stop. AutoStop stays set, so the timer is not armed again until Reset.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        /// <summary>
        /// Minimising is handled by MeasureHelper for this screen type.
        /// </summary>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            MeasureHelper.Window_Minimize(typeScreen);
        }

        /// <summary>
        /// The setter marshals the text update onto txtTitle's dispatcher, so the title can be set
        /// from any thread.
        /// </summary>
        public string WindowsTitle
        {
            get
            {
                return windowsTitle;
            }
            set
            {
                this.windowsTitle = value;
                this.txtTitle.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                     delegate ()
                     {
                         this.txtTitle.Text = this.windowsTitle;
                     }));
            }
        }

        /// <summary>
        /// States of the repetition state machine used by UpdateInfo and AnalizeVideo.
        /// </summary>
        private enum PositionState
        {
            Sit,
            ToStand,
            ToSit,
            ToSit2,
            Stand
        }

        private bool showArea = false;

        private string windowsTitle;
        /// <summary>
        /// AnalizeVideo declares locals with these names, so these fields are changed only by
        /// UpdateInfo and read by WriteInfo_Thread.
        /// </summary>
        private PositionState positionState;
        private Vector3 posCoxyInirial;
        private Vector3 posCoxy;
        private Vector3 posHead;
        //座っている状態から起立へ移行し始めてからの頭の最高点を記録する
        private Vector3 posHeadMax;
        private int countToSit;
        /// <summary>
        /// Set once the live count reaches its target and cleared by Reset. It is separate from
        /// isAutoStop, which only enables the feature.
        /// </summary>
        private bool AutoStop;
        /// <summary>
        /// The live completed-repetition count, or on replay screens the number of units the player
        /// has passed.
        /// </summary>
        private int numTimes;
    }
}
