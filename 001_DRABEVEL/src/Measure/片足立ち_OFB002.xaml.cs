/*
 * Measurement window for a standing task on one side, driven through the MeasureControl methods
 * for live view (typeScreen 0) or one of two playback views (1, 2). For live view, UpdateInfo
 * measures an angle on each frame and, once it reaches 45, starts a 3-second timer that stops
 * recording through WorkSpace. Paint draws the 3D bone comparisons and orange and red guide lines.
 * _2D_Paint draws a dashed vertical guide for the playback views only. For playback view 1, the
 * constructor runs Analize over the recorded body file and writes the per-category maxima to a
 * score CSV; the frame properties at the end read the same returnValues, so they need that
 * analysis to have succeeded.
 */
using DRABEVEL.CourseResult;
using Microsoft.Kinect;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Media.TextFormatting;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 片足立ち_OFB002.xaml の相互作用ロジック
    /// </summary>
    public partial class 片足立ち_OFB002 : Window , MeasureControl
    {
        private MeasureControlType measureType;
        /// <summary>
        /// Set only in the constructor: true for screen 1 when Analize finished and left
        /// returnValues non-null.
        /// </summary>
        private bool isAnalized;

        /// <summary>
        /// Body-frame timestamps of the first and last frames in Analize's range; their difference
        /// becomes TotalTime in the CSV.
        /// </summary>
        private TimeSpan startTime;
        private TimeSpan endTime;

        public MeasureControlType MeasureType
        {
            get { return measureType; }
        }
        public bool IsMovable { get; set; }
        public bool IsAnalized
        {
            get { return isAnalized; }
        }
        public TimeSpan StartTime
        {
            get { return startTime; }
        }
        public TimeSpan EndTime
        {
            get { return endTime; }
        }

        /// <summary>
        /// 0 is live, 1 and 2 are playback; it picks the title prefix, whether analysis runs, the
        /// MeasureHelper slot cleared on close, and whether auto-stop and the 2D guide apply.
        /// </summary>
        private byte typeScreen;

        private string title;
        private string windowsTitle;
        private Side side;


        /// <summary>
        /// Latch set when the threshold first fires so later frames start no second timer; only
        /// Reset clears it. isAutoStop is the constructor option that allows auto-stop at all.
        /// </summary>
        private bool AutoStop = false;
        /// <summary>
        /// Null means no stop is pending; it is nulled on tick, on unload and by
        /// CancelAutoStopTime.
        /// </summary>
        private DispatcherTimer automaticStop_Timer = null;//自動停止用タイマー
        private bool isAutoStop = true;
        /// <summary>
        /// Paint sets this false and the next UpdateInfo only sets it back to true, so
        /// WriteInfo_Thread runs when UpdateInfo is called twice with no Paint between them, or
        /// after ForceUpdateFlag.
        /// </summary>
        private bool updateInfo = true;

        /// <summary>
        /// For screen 1 the analysis and CSV writing happen here, before the window is shown, using
        /// the folder in WorkSpace.workSpace_playerControl1.FileName. A typeScreen outside 0 to 2
        /// leaves windowsTitle null.
        /// </summary>
        public 片足立ち_OFB002(string title, byte typeScreen, Side side, bool isAutoStop)
        {
            InitializeComponent();
            this.side = side;
            this.title = title;

            this.typeScreen = typeScreen;
            this.isAutoStop = isAutoStop;
            switch (typeScreen)
            {
                case 0:
                    windowsTitle = "LIVE " + title;
                    break;
                case 1:
                    windowsTitle = WorkSpace.playFileName1 + " " + title;
                    RecordMaxScore(WorkSpace.workSpace_playerControl1.FileName);
                    // Analize nulls returnValues before rethrowing, and RecordMaxScore swallows
                    // that exception, so this tells whether the analysis completed, even if
                    // writing the CSV failed afterwards.
                    isAnalized = returnValues != null;
                    break;
                case 2:
                    windowsTitle = WorkSpace.playFileName2 + " " + title;
                    break;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMovable)
            {
                //ドラッグを使ってウィンドウを移動できるようにする
                DragMove();
            }
        }

        /// <summary>
        /// Makes the next UpdateInfo call WriteInfo_Thread even if Paint ran just before it.
        /// </summary>
        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        public void UpdateInfo(SpheresList sphereList)
        {

            if ( updateInfo )
            {
                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }
            // rate stays 0 unless the auto-stop condition below holds; it is used only for the 45
            // test.
            double rate = 0;

            // The automatic stop is armed only for the live screen, during an active course, while
            // window 2 is in GammenDisp and auto-stop was requested. AutoStop makes it fire once
            // per recording (Reset clears it).
            if (!AutoStop && typeScreen == 0 && CourseExecuteHelper.courseExecuteActive && WorkSpace.state_view2 == WorkSpace.State.RECORDING && isAutoStop)
            {
                //体幹の傾きが45度以上あれば終了
                if(side == Side.Right)
                {
                    // The right and left calls differ in the joint pair (12, 13 against 16, 17)
                    // and in one boolean. View angles are 0 here, and the flag that Paint passes
                    // as true is false here.
                    rate = sphereList.DrawCompareBonesOnPlane(2, -1, -1, 12, 13, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                }
                else
                {
                    rate = sphereList.DrawCompareBonesOnPlane(2, -1, -1, 16, 17, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                }


                // For example, a rate of 44.9 does nothing, while 45.0 latches AutoStop and asks
                // for the timer, so the stop comes 3000 ms later, not at once.
                if (rate >= 45)
                {
                    AutoStop = true;

                    // A DispatcherTimer ticks on the dispatcher of the thread that creates it, so
                    // creating it inside this Invoke ties its Tick to the main window's
                    // dispatcher.
                    MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        // The null check keeps at most one pending stop timer.
                        if (automaticStop_Timer == null)
                        {
                            automaticStop_Timer = new DispatcherTimer(DispatcherPriority.Normal);
                            automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(3000);
                            automaticStop_Timer.Tick += new EventHandler(AutomaticStop_Timer_Tick);
                            automaticStop_Timer.Start();
                        }
                    }
                    ));
                }
            }
        }

        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            if(side == Side.Right)
            {
                // Each side draws two comparisons that differ only in the first and third
                // arguments. kagami and the view angles come from the caller, unlike the fixed
                // values in UpdateInfo.
                sphereList.DrawCompareBonesOnPlane(2, -1, -1, 12, 13, angleX, angleY, 1280, 720, kagami, false, true, SpheresList.TypeOfAngleDivision._180, false, false);
                sphereList.DrawCompareBonesOnPlane(3, -1, -2, 12, 13, angleX, angleY, 1280, 720, kagami, false, true, SpheresList.TypeOfAngleDivision._180, false, false);
            }
            else
            {
                sphereList.DrawCompareBonesOnPlane(2, -1, -1, 16, 17, angleX, angleY, 1280, 720, kagami, true, true, SpheresList.TypeOfAngleDivision._180, false, false);
                sphereList.DrawCompareBonesOnPlane(3, -1, -2, 16, 17, angleX, angleY, 1280, 720, kagami, true, true, SpheresList.TypeOfAngleDivision._180, false, false);
            }

            //※体幹の傾きの目安線※
            Vector3 head = sphereList.GetPositionSphere((int)JointType.SpineBase);//腰のスフィア
            head.Y = sphereList.GetPositionSphere((int)JointType.Head).Y;//腰のスフィアの高さを頭に合わせる
            Vector3 pilgrim = sphereList.GetPositionSphere((int)JointType.SpineBase);//足元のスフィア
            pilgrim.Y = side == Side.Right ? sphereList.GetPositionSphere((int)JointType.FootRight).Y : sphereList.GetPositionSphere((int)JointType.FootLeft).Y;//足元のスフィアの高さを変える

            // head and pilgrim share the spine base's X and Z and differ only in Y, so this draws
            // a vertical line from head height down to the height of the foot on the measured
            // side.
            _3D_geometric.Line(System.Drawing.Color.Orange, head.X, head.Y, head.Z, pilgrim.X, pilgrim.Y, pilgrim.Z, 255, 10);

            //肩の移動量の線を引く
            if (angleY == 270f)
            {
                // The shoulder lines are drawn only when angleY is exactly 270 (an exact float
                // comparison). The red line follows the actual left-to-right shoulder segment.
                head = sphereList.GetPositionSphere((int)JointType.ShoulderLeft);
                pilgrim = sphereList.GetPositionSphere((int)JointType.ShoulderRight);
                Vector3 Right_to_Left = new Vector3(pilgrim.X - head.X, pilgrim.Y - head.Y, pilgrim.Z - head.Z);
                Right_to_Left.Normalize();
                pilgrim = pilgrim + (3f * Right_to_Left);

                Vector3 Left_to_Right = new Vector3(head.X - pilgrim.X, head.Y - pilgrim.Y, head.Z - pilgrim.Z);
                Left_to_Right.Normalize();
                head = head + (3f * Left_to_Right);

                _3D_geometric.Line(System.Drawing.Color.Red, head.X, head.Y, head.Z, pilgrim.X, pilgrim.Y, pilgrim.Z, 255, 10);

                // The second, orange line keeps the shoulders' X positions but takes Y and Z from
                // SpineShoulder. It is therefore parallel to the X axis, and its offset from the
                // red line shows how far the shoulders sit off the spine-shoulder point in Y and
                // Z.
                Vector3 standX = sphereList.GetPositionSphere((int)JointType.SpineShoulder);

                head = sphereList.GetPositionSphere((int)JointType.ShoulderLeft);
                pilgrim = sphereList.GetPositionSphere((int)JointType.ShoulderRight);
                head.Y = pilgrim.Y = standX.Y;
                head.Z = pilgrim.Z = standX.Z;

                Right_to_Left = new Vector3(pilgrim.X - head.X, pilgrim.Y - head.Y, pilgrim.Z - head.Z);
                Right_to_Left.Normalize();
                pilgrim = pilgrim + (3f * Right_to_Left);

                Left_to_Right = new Vector3(head.X - pilgrim.X, head.Y - pilgrim.Y, head.Z - pilgrim.Z);
                Left_to_Right.Normalize();
                head = head + (3f * Left_to_Right);

                _3D_geometric.Line(System.Drawing.Color.Orange, head.X, head.Y, head.Z, pilgrim.X, pilgrim.Y, pilgrim.Z, 255, 10);

            }

            // Marks the frame as painted so the next UpdateInfo only re-arms updateInfo instead of
            // calling WriteInfo_Thread.
            updateInfo = false;
        }

        private void AutomaticStop_Timer_Tick(object sender, EventArgs e)
        {
            // Stopping and nulling first makes this tick one-shot and lets UpdateInfo, Unload or
            // CancelAutoStopTime see that no stop is pending.
            automaticStop_Timer.Stop();
            automaticStop_Timer = null;

            // Recording may already have ended during the 3 seconds; in that case the record
            // button is not pressed. StopRecord_CaseFlag is set before the press.
            if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
            {
                WorkSpace.StopRecord_CaseFlag = true;
                WorkSpace.workSpace_RecordControl2.btRecPress();
            }
        }

        private void WriteInfo_Thread()
        {
        }

        /// <summary>
        /// 2D描画のみを行う
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="_2DPointsInfo"></param>
        /// <param name="crop">クロップの有無</param>
        /// <param name="kagami">反転の有無</param>
        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {
            // Any exception, such as a point list shorter than the joint indices used, is logged
            // at Debug level and nothing is drawn.
            try
            {
                // The live view draws no 2D guide.
                if (typeScreen == 0)
                {
                    return;
                }
                //cropの処理
                float cropwidth = crop ? 250 : 0;
                // Crop shifts X left by 250. Without mirroring, X is reflected about 1500. For
                // example, SpineBase X 800 with crop gives 550 when kagami is true and 1500 - 550
                // = 950 when it is false.
                float pointX = kagami ? (float)_2DPointsInfo[(int)JointType.SpineBase].X - cropwidth : 1500f - ((float)_2DPointsInfo[(int)JointType.SpineBase].X - cropwidth);
                float head = (float)_2DPointsInfo[(int)JointType.Head].Y - 20;
                float pilgrim = side == Side.Right ? (float)_2DPointsInfo[(int)JointType.FootRight].Y : (float)_2DPointsInfo[(int)JointType.FootLeft].Y;

                System.Windows.Media.Pen pen1 = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Yellow, 5);
                pen1.DashStyle = DashStyles.Dash;
                dc.DrawLine(pen1, new System.Windows.Point(pointX, head), new System.Windows.Point(pointX, pilgrim));

            }
            catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Releases the MeasureHelper slot that matches this window's screen. liveComment is
            // cleared whichever screen this was.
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
        /// 最高点、最低点スコアを記録する
        /// </summary>
        /// <param name="path">記録するフォルダのpath</param>
        public void RecordMaxScore(string path)
        {
            // Analize runs before the writer is created. The file is path\title_score.csv,
            // containing a TotalTime row, a header row, then the six maxima in a fixed order
            // (shoulders right then left). Exceptions are logged and not rethrown, so the
            // constructor continues.
            CsvFileWriter writer = null;
            try
            {
                ResultValues result = Analize(path);
                writer = new CsvFileWriter(path + "\\" + title + "_score.csv");
                CsvRow row = new CsvRow();
                row.Add("TotalTime");
                // TotalTime depends on Analize having set startTime and endTime. If analysis
                // fails, no score is written.
                row.Add((this.EndTime - this.StartTime).TotalSeconds.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();
                row.Add("NAME");
                row.Add("VALUE");
                row.Add("FRAME");
                row.Add("TIME(s)");
                writer.WriteRow(row);

                row.Clear();
                row.Add("BodyTrunk_Coronal_MaxRight");
                // Trunk angles are written with N0 (whole numbers) and shoulder values with N1.
                // All N formats follow the current culture's separators.
                row.Add((result.bodyTrunk_Coronal_MaxRight.value).ToString("N0"));
                row.Add(result.bodyTrunk_Coronal_MaxRight.frame.ToString());
                row.Add(result.bodyTrunk_Coronal_MaxRight.time_seconds.ToString("N1"));
                writer.WriteRow(row);
                row.Clear();
                row.Add("BodyTrunk_Coronal_MaxLeft");
                row.Add((result.bodyTrunk_Coronal_MaxLeft.value).ToString("N0"));
                row.Add(result.bodyTrunk_Coronal_MaxLeft.frame.ToString());
                row.Add(result.bodyTrunk_Coronal_MaxLeft.time_seconds.ToString("N1"));
                writer.WriteRow(row);
                row.Clear();
                row.Add("BodyTrunk_Sagittal_MaxFront");
                row.Add((result.bodyTrunk_Sagittal_MaxFront.value).ToString("N0"));
                row.Add(result.bodyTrunk_Sagittal_MaxFront.frame.ToString());
                row.Add(result.bodyTrunk_Sagittal_MaxFront.time_seconds.ToString("N1"));
                writer.WriteRow(row);
                row.Clear();
                row.Add("BodyTrunk_Sagittal_MaxBack");
                row.Add((result.bodyTrunk_Sagittal_MaxBack.value).ToString("N0"));
                row.Add(result.bodyTrunk_Sagittal_MaxBack.frame.ToString());
                row.Add(result.bodyTrunk_Sagittal_MaxBack.time_seconds.ToString("N1"));
                writer.WriteRow(row);
                row.Clear();
                row.Add("ShoulderRight_Move");
                row.Add((result.shoulderRight_Move.value).ToString("N1"));
                row.Add(result.shoulderRight_Move.frame.ToString());
                row.Add(result.shoulderRight_Move.time_seconds.ToString("N1"));
                writer.WriteRow(row);
                row.Clear();
                row.Add("ShoulderLeft_Move");
                row.Add((result.shoulderLeft_Move.value).ToString("N1"));
                row.Add(result.shoulderLeft_Move.frame.ToString());
                row.Add(result.shoulderLeft_Move.time_seconds.ToString("N1"));
                writer.WriteRow(row);
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }
            finally
            {
                // The writer is closed and disposed however the try block ended.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
        }

        /// <summary>
        /// One extreme: its magnitude, the absolute body-file frame index where it occurred, and
        /// the seconds since the first analyzed frame. All three stay 0 if no frame exceeded 0.
        /// </summary>
        private class Values
        {
            public double value = 0;
            public long frame = 0;
            public double time_seconds = 0;
        }

        /// <summary>
        /// Trunk maxima are split by the sign of the angle into two categories per plane. Shoulder
        /// maxima are kept per side as absolute values.
        /// </summary>
        private class ResultValues
        {
            public Values bodyTrunk_Coronal_MaxRight = new Values();
            public Values bodyTrunk_Coronal_MaxLeft = new Values();
            public Values bodyTrunk_Sagittal_MaxFront = new Values();
            public Values bodyTrunk_Sagittal_MaxBack = new Values();
            public Values shoulderLeft_Move = new Values();
            public Values shoulderRight_Move = new Values();
        }


        /// <summary>
        /// 最高点、最低点スコアを計算する
        /// </summary>
        /// <param name="path">骨格ファイルがある場所のパス</param>
        private ResultValues Analize(string path)
        {
            // Opens the body file, finds the frame range, then reads each frame, picks a body,
            // loads its joints and updates the running maxima. It returns the filled ResultValues
            // or rethrows after logging.
            long videoStartFrame = 0;
            long videoEndFrame = 0;
            var _3D_Points = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
            // The field is assigned at the start, so during the loop it holds partial maxima, and
            // it is nulled again on failure.
            returnValues = new ResultValues();
            long rgbFrameNo = 0;
            long bodyFrameNo = 0;
            TimeSpan bodyTime = TimeSpan.Zero;
            Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
            ushort depthFrameWidth = 0;
            List<IReadOnlyDictionary<JointType, Joint>> listBody = new List<IReadOnlyDictionary<JointType, Joint>>();
            List<HandState> listHandStateLeft = new List<HandState>();
            List<HandState> listHandStateRight = new List<HandState>();
            List<IReadOnlyDictionary<JointType, JointOrientation>> listBodyOrientation = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

            try
            {
                // ver is passed by ref to the open call and then used to read every frame.
                byte ver = 3;
                // The body file name is taken from the last folder name, 21 characters after the
                // last backslash. A path whose last segment is shorter than that throws here, and
                // the analysis then fails.
                var path_body_data = System.IO.Path.Combine(path, "Kinect-Body-" + path.Substring(path.LastIndexOf('\\') + 1, 21) + ".kb");
                // Fills the static stream and per-frame offset list by ref; a negative result is
                // treated as a missing file.
                long body_max_frame = BodyFile.PlayFileGeneric_Open(path_body_data, ref fs_body_data, ref listFilePosition_body_data, ref ver);
                if (body_max_frame < 0) throw new FileNotFoundException(path_body_data);
                //解析開始・終了フレーム数をファイルから読み込む
                var fileState = new FileStateSave(path + "\\FileState.info");
                // The saved range is used only when both ends are non-negative; otherwise frames 0
                // through body_max_frame are read. The loop includes the end frame.
                if (fileState.fileStateInfo.Start_Frame >= 0 && fileState.fileStateInfo.End_Frame >= 0)
                {
                    videoStartFrame = fileState.fileStateInfo.Start_Frame;
                    videoEndFrame = fileState.fileStateInfo.End_Frame;
                }
                else
                {
                    videoStartFrame = 0;
                    videoEndFrame = body_max_frame;
                }
                for (long L = videoStartFrame; L <= videoEndFrame; L++)
                {
                    // Each frame is reached by seeking to its stored offset, so the range need not
                    // start at 0.
                    fs_body_data.Seek(listFilePosition_body_data[(int)L], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(ver, fs_body_data, ref rgbFrameNo, ref bodyFrameNo, ref bodyTime, ref floorClipPlane, ref depthFrameWidth, listBody, listHandStateLeft, listHandStateRight, listBodyOrientation);

                    short bodyID = 0;
                    // typeScreen is passed so the body is chosen the same way as for this screen.
                    bodyID = KinectDrive.CalculateBodyID(typeScreen, listBody);

                    MeasureHelper.Charge_NewJointsValues(ref _3D_Points, floorClipPlane, listBody, listHandStateLeft, listHandStateRight, bodyID);

                    // Times are stamped even on frames with no joints, so TotalTime covers the
                    // whole range. Every time_seconds is relative to the first frame.
                    if (L == videoStartFrame) startTime = bodyTime;
                    if (L == videoEndFrame) endTime = bodyTime;

                    // Frames where no joints were loaded are skipped for the maxima.
                    if (_3D_Points.Count != 0)
                    {
                        //体幹の背面からの角度
                        double[] djk_PlaneAngle = _3D_Points.GetEulerAngle3((int)JointType.SpineMid, (int)JointType.SpineShoulder
                                     , 0, 0, 1280, 720
                                             , true, true, true, true, false, false, false, false);
                        // Index 0 is split by sign: for example, -12.3 is a left candidate of 12.3
                        // and +8 a right candidate of 8. The strict > keeps the earliest frame on
                        // ties.
                        if (djk_PlaneAngle[0] >= 0)
                        {
                            if (djk_PlaneAngle[0] > returnValues.bodyTrunk_Coronal_MaxRight.value)
                            {
                                returnValues.bodyTrunk_Coronal_MaxRight.value = djk_PlaneAngle[0];
                                returnValues.bodyTrunk_Coronal_MaxRight.frame = L;
                                returnValues.bodyTrunk_Coronal_MaxRight.time_seconds = (bodyTime - startTime).TotalSeconds;
                            }
                        }
                        else
                        {
                            if (-djk_PlaneAngle[0] > returnValues.bodyTrunk_Coronal_MaxLeft.value)
                            {
                                returnValues.bodyTrunk_Coronal_MaxLeft.value = -djk_PlaneAngle[0];
                                returnValues.bodyTrunk_Coronal_MaxLeft.frame = L;
                                returnValues.bodyTrunk_Coronal_MaxLeft.time_seconds = (bodyTime - startTime).TotalSeconds;
                            }
                        }
                        // Index 1 is split the same way into front (non-negative) and back
                        // (negative, stored as a magnitude).
                        if (djk_PlaneAngle[1] >= 0)
                        {
                            if (djk_PlaneAngle[1] > returnValues.bodyTrunk_Sagittal_MaxFront.value)
                            {
                                returnValues.bodyTrunk_Sagittal_MaxFront.value = djk_PlaneAngle[1];
                                returnValues.bodyTrunk_Sagittal_MaxFront.frame = L;
                                returnValues.bodyTrunk_Sagittal_MaxFront.time_seconds = (bodyTime - startTime).TotalSeconds;
                            }
                        }
                        else
                        {
                            if (-djk_PlaneAngle[1] > returnValues.bodyTrunk_Sagittal_MaxBack.value)
                            {
                                returnValues.bodyTrunk_Sagittal_MaxBack.value = -djk_PlaneAngle[1];
                                returnValues.bodyTrunk_Sagittal_MaxBack.frame = L;
                                returnValues.bodyTrunk_Sagittal_MaxBack.time_seconds = (bodyTime - startTime).TotalSeconds;
                            }
                        }

                        //肩の移動量
                        double spine_angle = _3D_Points.DrawCompareBonesOnPlane(1, -1, -1, (int)JointType.ShoulderLeft, (int)JointType.ShoulderRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                        // Shoulder movement is the Z gap between SpineShoulder and the shoulder,
                        // scaled by 10 and taken as an absolute value; for example, a gap of
                        // -0.035 becomes 0.35.
                        float Z_move = (_3D_Points.GetPositionSphere((int)JointType.SpineShoulder).Z - _3D_Points.GetPositionSphere((int)JointType.ShoulderLeft).Z) * 10f;
                        if(returnValues.shoulderLeft_Move.value < Math.Abs(Z_move))
                        {
                            returnValues.shoulderLeft_Move.value = Math.Abs(Z_move);
                            returnValues.shoulderLeft_Move.frame = L;
                            returnValues.shoulderLeft_Move.time_seconds = (bodyTime - startTime).TotalSeconds;
                        }
                        // The same measure for the right shoulder, reusing Z_move.
                        Z_move = (_3D_Points.GetPositionSphere((int)JointType.SpineShoulder).Z - _3D_Points.GetPositionSphere((int)JointType.ShoulderRight).Z) * 10f;
                        if (returnValues.shoulderRight_Move.value < Math.Abs(Z_move))
                        {
                            returnValues.shoulderRight_Move.value = Math.Abs(Z_move);
                            returnValues.shoulderRight_Move.frame = L;
                            returnValues.shoulderRight_Move.time_seconds = (bodyTime - startTime).TotalSeconds;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
                // Nulling before rethrow makes RecordMaxScore write nothing and the constructor
                // set isAnalized to false.
                returnValues = null;
                throw;
            }
            finally
            {
                // The static stream is closed and the offsets cleared on every exit, so the next
                // Analize call opens the file afresh.
                if (fs_body_data != null)
                {
                    fs_body_data.Close();
                    fs_body_data.Dispose();
                    fs_body_data = null;
                    listFilePosition_body_data.Clear();
                }
            }
            // If an exception is thrown partway, it is passed on and no maxima are returned.
            return returnValues;
        }

        /// <summary>
        /// 表示エリアをリセットする。
        /// </summary>
        public void Reset()
        {
            // Re-arms auto-stop for the next recording. A timer that is already pending is not
            // cancelled here.
            AutoStop = false;
        }

        /// <summary>
        /// Static, so shared by every instance of this window; Analize opens and releases them
        /// within one call.
        /// </summary>
        private static FileStream fs_body_data = null;
        private static List<long> listFilePosition_body_data = new List<long>();
        /// <summary>
        /// Non-null only after Analize finished; the live view and screen 2 never call Analize
        /// here.
        /// </summary>
        private ResultValues returnValues;
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Toggling Topmost true then false brings the main window to the front without leaving
            // it topmost, and Focus returns keyboard input to it once this window has loaded.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }
            ));
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Same hand-back of activation and focus to the main window after each click on this
            // window.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }
            ));
        }
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops a pending stop so it cannot fire after this window is unloaded.
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }
        public void CancelAutoStopTime()
        {
            // Cancels a pending stop but leaves AutoStop latched, so no new timer starts until
            // Reset.
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }
        /// <summary>背中の角度が最大になったフレーム</summary>
        public long Spine_MaxCoronalAngle_Frame
        {
            get
            {
                // Needs returnValues from a completed analysis. On a tie the left frame is chosen:
                // for example, right 10 at frame 40 and left 10 at frame 55 give 55.
                Values right = returnValues.bodyTrunk_Coronal_MaxRight;
                Values left = returnValues.bodyTrunk_Coronal_MaxLeft;
                return Math.Abs(right.value) > Math.Abs(left.value) ? right.frame : left.frame;
            }
        }

        /// <summary>背中の角度が最大になったフレーム</summary>
        public long Spine_MaxSagittalAngle_Frame
        {
            get
            {
                // The same choice for the sagittal plane; on a tie the back frame wins.
                Values right = returnValues.bodyTrunk_Sagittal_MaxFront;
                Values left = returnValues.bodyTrunk_Sagittal_MaxBack;
                return Math.Abs(right.value) > Math.Abs(left.value) ? right.frame : left.frame;
            }
        }

        /// <summary>肩の移動量が最大になったフレーム</summary>
        public long Shoulder_MaxZMove_Frame
        {
            get
            {
                // Picks the shoulder with the larger Z movement; on a tie the left shoulder's
                // frame is returned.
                Values right = returnValues.shoulderRight_Move;
                Values left = returnValues.shoulderLeft_Move;
                return Math.Abs(right.value) > Math.Abs(left.value) ? right.frame : left.frame;
            }
        }
    }
}
