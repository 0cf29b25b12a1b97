/*
 * Shows a one-leg standing measurement window that draws the free-leg thigh angle and trunk
 * reference lines over a skeleton view, can stop a live recording on its own, and scores a
 * recorded session into a CSV file. While live, UpdateInfo checks the free-leg angle on each
 * frame. Once that angle reaches 45 degrees it starts a three-second timer that fires once, and
 * the tick presses the record button if recording is still running. For a result screen the
 * constructor calls RecordMaxScore, which uses GetJointValuesAt45 to replay the body file frame by
 * frame and collect ranges, maxima and one snapshot frame, then writes one labelled row per
 * measure. The replay also fills startTime, endTime and maxAngleFrame, which are exposed as
 * properties, and closing the window clears the MeasureHelper slot that matches the screen type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Microsoft.Kinect;
using MathNet.Numerics.Statistics;
using OpenTK;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 片足立ち.xaml の相互作用ロジック
    /// </summary>
    public partial class 片足立ち : Window, MeasureControl 
    {
		#region プロパティ
		MeasureControlType measureType;
		public MeasureControlType MeasureType
		{
			get
			{
				return measureType;
			}
		}

		/// <summary>
		/// Public setter; when true, a left-button press anywhere on the window starts a drag (see
		/// Window_MouseLeftButtonDown).
		/// </summary>
		bool isMovable = false;
		/// <summary>
		/// このウィンドウが動かせるタイプか
		/// </summary>
		public bool IsMovable
		{
			get { return isMovable; }
			set { isMovable = value; }
		}

		/// <summary>
		/// Set only by the constructor for screen type 1, after RecordMaxScore returns; because
		/// RecordMaxScore catches and logs its own exceptions, this becomes true even when writing
		/// the score file failed.
		/// </summary>
		bool isAnalized = false;
		/// <summary>
		/// 解析結果が記録されているか
		/// </summary>
		public bool IsAnalized
		{
			get { return isAnalized; }
		}

		/// <summary>
		/// Filled by GetJointValuesAt45 from the timestamp of the first frame in the analysed
		/// range; it keeps its default of zero until that replay has run.
		/// </summary>
		TimeSpan startTime;
		/// <summary>
		/// 解析開始時刻
		/// </summary>
		public TimeSpan StartTime
		{
			get { return startTime; }
		}

		/// <summary>
		/// Filled by GetJointValuesAt45 from the last frame in the range; when the range is a
		/// single frame that has a body, the start-frame branch runs instead and this is not set.
		/// </summary>
		TimeSpan endTime;
		/// <summary>
		/// 解析終了時刻
		/// </summary>
		public TimeSpan EndTime
		{
			get { return endTime; }
		}

		/// <summary>
		/// Holds the loop index i, counted from the start of the body file and not from the range
		/// start; it changes only on a strictly larger angle, so the earliest frame of a tie wins,
		/// and it stays 0 if no tracked angle is above 0.
		/// </summary>
		long maxAngleFrame;
		/// <summary>
		/// 遊脚大腿部の水平面角度が最大のフレーム
		/// </summary>
		public long MaxAngleFrame
		{
			get { return maxAngleFrame; }
		}
        #endregion

        /// <summary>
        /// Screen type set by the constructor: 0 live, 1 analysed result, 2 comparison result; it
        /// gates auto stop (live only), the 2D overlay (skipped for live) and which MeasureHelper
        /// slot is cleared on close.
        /// </summary>
        Byte typeScreen = 0;
		string title;
		string windowsTitle;
        /// <summary>
        /// Stance side; with Side.Right, GetJointValuesAt45 measures the HipLeft–KneeLeft thigh as
        /// the free leg and tracks right-side joints for sway, and Side.Left mirrors that.
        /// </summary>
        Side side;
        /// <summary>
        /// Latch set on the first live frame at or above 45 degrees; only Reset clears it.
        /// </summary>
        bool AutoStop = false;
        /// <summary>
        /// Option passed to the constructor; when false, UpdateInfo never computes the angle or
        /// arms the timer.
        /// </summary>
        bool isAutoStop = true;
        /// <summary>
        /// Non-null only while a countdown is pending; the null check in UpdateInfo and the nulling
        /// in the tick, Window_Unloaded and CancelAutoStopTime keep at most one timer alive.
        /// </summary>
        DispatcherTimer automaticStop_Timer;
        

        /// <summary>
        /// Result of one replay: a snapshot frame plus running ranges and maxima; the ±32000
        /// starting values are replaced by the first qualifying frame, and if none qualifies they
        /// remain, so a range such as shoulderX_Max - shoulderX_Min comes out as -32000 - 32000 =
        /// -64000.
        /// </summary>
        private class GetJointValuesAt45_Return
        {
            /// <summary>
            /// Joints of the last frame captured while the free-leg angle was at most 45 degrees
            /// (the first tracked frame is always captured); RecordMaxScore reads the trunk offsets
            /// and plane angles from it.
            /// </summary>
            public SpheresList jointsValuesAt45 = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

            /// <summary>
            /// Largest free-leg thigh angle over every tracked frame, including frames above 45
            /// degrees that never enter the snapshot.
            /// </summary>
            public double maxLegAngel = 0;
            public double shoulderX_Min = 32000, shoulderX_Max = -32000;
            public double hipX_Min = 32000, hipX_Max = -32000;
            public double kneeX_Min = 32000, kneeX_Max = -32000;
            public double spineShoulderZ_Min = 32000, spineShoulderZ_Max = -32000;
            public double spineBaseZ_Min = 32000, spineBaseZ_Max = -32000;
            /// <summary>
            /// The shoulder values are distances from the start-frame shoulder positions; the hand
            /// values are distances from each hip to the wrist on the same side, kept as maxima.
            /// </summary>
            public double shoulderLeft_MaxDistant = 0, shoulderRight_MaxDistant = 0, handLeft_MaxDistant = 0, handRight_MaxDistant = 0;
            /// <summary>
            /// Trunk tilt maxima stored as positive magnitudes; negative Euler values are
            /// sign-flipped into the Left and Back fields.
            /// </summary>
            public double bodyTrunk_Coronal_MaxRight = 0, bodyTrunk_Coronal_MaxLeft = 0, bodyTrunk_Sagital_MaxFront = 0, bodyTrunk_Sagital_MaxBack = 0;
            /// <summary>
            /// Overwritten on every frame that has a body, so the value reported is the one from
            /// the last such frame, scaled by 100.
            /// </summary>
            public double shoulderLeft_Move = 0, shoulderRight_Move = 0;
        }

        /// <summary>
        /// side and title are assigned before the switch because RecordMaxScore, called for type 1,
        /// builds its file name from title and picks joints from side.
        /// </summary>
        public 片足立ち(string title, byte typeScreen, Side side, Boolean isAutoStop)
        {
            InitializeComponent();

            this.side = side;
            this.title = title;
            this.typeScreen = typeScreen;
            this.isAutoStop = isAutoStop;

            switch (typeScreen)
            {
                case 0: // 計測分析準備
                    windowsTitle = "LIVE " + title;
                    break;
                case 1: // 計測分析結果
                    windowsTitle = WorkSpace.playFileName1 + " " + title;
					// Runs the whole replay and CSV write synchronously inside the constructor, so
					// creating a result window waits for it; the folder comes from the first
					// player control's FileName.
					RecordMaxScore(WorkSpace.workSpace_playerControl1.FileName);
                    // Set regardless of whether RecordMaxScore logged an error.
                    isAnalized = true;
                    break;
                case 2: // 比較計測分析結果
                    windowsTitle = WorkSpace.playFileName2 + " " + title;
                    // Type 2 only sets the title and runs no analysis; any other value leaves
                    // windowsTitle null.
                    break;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (isMovable)
            {
                // WPF's DragMove has to be called while the left mouse button is down, which this
                // handler guarantees.
                DragMove();
            }
        }

        /// <summary>
        /// Paint sets this false and UpdateInfo sets it back to true; ForceUpdateFlag sets it
        /// directly.
        /// </summary>
        bool updateInfo = true;
        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="sphereList"></param>
        public void UpdateInfo(SpheresList sphereList)
        {
            // The first UpdateInfo after a Paint skips WriteInfo_Thread and only re-arms the flag;
            // a second call before the next Paint does run it.
            if (updateInfo)
            {
                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }

            // AutoStop latches on the first frame at 45 degrees or more. The check then does not
            // run again until Reset (at the next record start), so a leg that drops below 45 and
            // rises again cannot restart the three-second countdown.
            if (!AutoStop)
            {
                // All four conditions must hold: live screen, course execution active, second view
                // recording, and auto stop enabled; otherwise the angle is not even computed.
                if (typeScreen == 0 && CourseResult.CourseExecuteHelper.courseExecuteActive && WorkSpace.state_view2 == WorkSpace.State.RECORDING && isAutoStop)
                {
                    // Uses the same joint pair and plane as Paint's first overlay, but with zero
                    // view rotation and mirroring on, so the trigger does not depend on how the
                    // user has turned the view.
                    double angle;
                    if (side == Side.Right/* 右足立ち*/)
                    {
                        angle = sphereList.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_3D, -1, -1, 12, 13, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                    }
                    else /*左足立ち*/
                    {
                        angle = sphereList.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_3D, -1, -1, 16, 17, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                    }

                    // Inclusive test: 44.9 does nothing, 45.0 latches AutoStop and arms the
                    // countdown.
                    if (45 <= angle)
                    { // 45度以上になったら
                        AutoStop = true; // 自動ストップセット

                        // Created through the main window's dispatcher because a DispatcherTimer
                        // ticks on the dispatcher of the thread that creates it, so the tick runs
                        // on that UI thread whichever thread called UpdateInfo.
                        MainWindow.myMainWindows.Dispatcher.Invoke(new System.Action(() =>
                        { // 3秒後に自動ストップ
                            // If a countdown is already pending, no second timer is made.
                            if (automaticStop_Timer == null)
                            {
                                automaticStop_Timer = new DispatcherTimer(DispatcherPriority.Normal);
                                // Three seconds counted from the frame that first reached 45
                                // degrees.
                                automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(3000);
                                automaticStop_Timer.Tick += new EventHandler(AutomaticStop_Timer_Tick);
                                automaticStop_Timer.Start();
                            }
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="sphereList"></param>
        /// <param name="angleX"></param>
        /// <param name="angleY"></param>
        /// <param name="resolution_w"></param>
        /// <param name="resolution_h"></param>
        /// <param name="kagami"></param>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            // Each side draws two overlays for the same joint pair: the 3D angle and the
            // depth-plane (horizontal) angle, which differ in the view ID and in passing -2
            // instead of -1 as the third argument.
            if (side == Side.Right/* 右足立ち*/)
            {
                sphereList.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_3D, -1, -1, 12, 13, angleX, angleY, 1280, 720, kagami, false, true, SpheresList.TypeOfAngleDivision._180, false, false);

                // 遊脚大腿部水平面角度
                sphereList.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_DEPTH_3D, -1, -2, 12, 13, angleX, angleY, 1280, 720, kagami, false, true, SpheresList.TypeOfAngleDivision._180, false, false);
            }
            else
            {
                sphereList.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_3D, -1, -1, 16, 17, angleX, angleY, 1280, 720, kagami, true, true, SpheresList.TypeOfAngleDivision._180, false, false);

                // 遊脚大腿部水平面角度
                sphereList.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_DEPTH_3D, -1, -2, 16, 17, angleX, angleY, 1280, 720, kagami, true, true, SpheresList.TypeOfAngleDivision._180, false, false);
            }

            // 体幹線描画
            Vector3 base_ = sphereList.GetPositionSphere(20);
            // Top end keeps the X and Z of sphere 20 and takes the Y of sphere 3.
            base_.Y = sphereList.GetPositionSphere(3).Y;  // 頭頂部Y座標

            Vector3 spine_shoulder = sphereList.GetPositionSphere(20);
            // Bottom end keeps the same X and Z, so the orange line is vertical through sphere 20
            // and runs from the sphere 3 height down to the stance-side point picked by side.
            spine_shoulder.Y = (side == Side.Right) ? sphereList.GetPositionSphere(19).Y : sphereList.GetPositionSphere(15).Y;  // 支持足側足首Y座標

            _3D_geometric.Line(System.Drawing.Color.Orange, base_.X, base_.Y, base_.Z, spine_shoulder.X, spine_shoulder.Y, spine_shoulder.Z, 255, 10);

            // The shoulder lines appear only when angleY is exactly 270 as a float; any other view
            // rotation, even 269.9, skips them.
            if (angleY == 270)
            {
                // 肩線描画
                Vector3 shoulder_left = sphereList.GetPositionSphere(4);
                Vector3 shoulder_right = sphereList.GetPositionSphere(8);

                // The unit vector from left to right pushes the right end 3 units outward; for
                // example, shoulders at X -0.2 and 0.2 with equal Y and Z give (1,0,0), and the
                // right end moves to 3.2.
                Vector3 vctShoulder = new Vector3(shoulder_right.X - shoulder_left.X, shoulder_right.Y - shoulder_left.Y, shoulder_right.Z - shoulder_left.Z);
                vctShoulder.Normalize();
                shoulder_right += 3 * vctShoulder;

                // The right end moved along the same line, so this reverse vector is the same unit
                // vector negated; continuing the example, the left end goes to -3.2 and the red
                // line is the shoulder axis stretched 3 units past each shoulder.
                vctShoulder = new Vector3(shoulder_left.X - shoulder_right.X, shoulder_left.Y - shoulder_right.Y, shoulder_left.Z - shoulder_right.Z);
                vctShoulder.Normalize();
                shoulder_left += 3 * vctShoulder;

                _3D_geometric.Line(System.Drawing.Color.Red, shoulder_left.X, shoulder_left.Y, shoulder_left.Z, shoulder_right.X, shoulder_right.Y, shoulder_right.Z, 255, 10);

                // 前方
                Vector3 spineShoulderPos = sphereList.GetPositionSphere(20);

                // Re-read because the block above moved the local copies.
                shoulder_left = sphereList.GetPositionSphere(4);
                shoulder_right = sphereList.GetPositionSphere(8);
                // Giving both ends the Y and Z of sphere 20 leaves a difference vector along X
                // only, so after the same 3-unit extension this orange line is horizontal at
                // sphere 20's height and depth.
                shoulder_left.Y = shoulder_right.Y = spineShoulderPos.Y;
                shoulder_left.Z = shoulder_right.Z = spineShoulderPos.Z;

                vctShoulder = new Vector3(shoulder_right.X - shoulder_left.X, shoulder_right.Y - shoulder_left.Y, shoulder_right.Z - shoulder_left.Z);
                vctShoulder.Normalize();
                shoulder_right += 3 * vctShoulder;

                vctShoulder = new Vector3(shoulder_left.X - shoulder_right.X, shoulder_left.Y - shoulder_right.Y, shoulder_left.Z - shoulder_right.Z);
                vctShoulder.Normalize();
                shoulder_left += 3 * vctShoulder;

                _3D_geometric.Line(System.Drawing.Color.Orange, shoulder_left.X, shoulder_left.Y, shoulder_left.Z, shoulder_right.X, shoulder_right.Y, shoulder_right.Z, 255, 10);
            }



            // Records that a paint happened, so the next UpdateInfo skips WriteInfo_Thread.
            updateInfo = false;
        }

        /// <summary>
        /// 自動ストップタイマー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutomaticStop_Timer_Tick(object sender, EventArgs e)
        {
            // Stopped and released first so it fires only once; UpdateInfo can build a new one
            // only after Reset clears AutoStop.
            automaticStop_Timer.Stop();
            automaticStop_Timer = null;

            // If recording was already stopped during the three seconds, the tick does nothing
            // more.
            if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
            {                                           // 自動計測STOP
                // The flag is set before btRecPress so it is already in place when the press is
                // handled.
                WorkSpace.StopRecord_CaseFlag = true;
                WorkSpace.workSpace_RecordControl2.btRecPress();
            }
        }

        private void WriteInfo_Thread()
        {

        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="_2DPointsInfo"></param>
        /// <param name="crop"></param>
        /// <param name="kagami"></param>
        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {
            // Any exception, such as a point list with fewer than 21 entries, is logged at Debug
            // level and the line is simply not drawn.
            try
            {
                // The live screen draws no 2D overlay.
                if (typeScreen == (Byte)0)
                {
                    return;
                }

                // A 250-pixel offset is applied when crop is on.
                float cropSize = crop ? 250 : 0;

                
                // With mirroring on, X minus the crop offset is used; with it off, that value is
                // reflected across 1500. Example with X 800 and crop on: mirrored gives 550,
                // unmirrored gives 1500 - 550 = 950.
                float scrTopX = kagami ? (float)_2DPointsInfo[20].X - cropSize : 1500 - ((float)_2DPointsInfo[20].X - cropSize);
                float scrTopY = (float)_2DPointsInfo[3].Y - 20;  // 頭頂より20ピクセル上

                // The dashed line is vertical at scrTopX, running from 20 px above point 3 down to
                // the Y of the stance-side point chosen by side.
                float scrBaseY = (side == Side.Right) ? (float)_2DPointsInfo[19].Y : (float)_2DPointsInfo[15].Y;  // 左右足首高さと同じ

                // Despite the variable name the pen is yellow, 5 px wide, and dashed.
                System.Windows.Media.Pen penRED = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Yellow, 5);
                penRED.DashStyle = DashStyles.Dash;

                dc.DrawLine(penRED, new System.Windows.Point(scrTopX, scrTopY), new System.Windows.Point(scrTopX, scrBaseY));
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Only the slot for this screen type is cleared, so the helper drops its reference to
            // this closed window and leaves the other slots as they are.
            switch (typeScreen)
            {
                case 0: // 計測分析準備
                    MeasureHelper.measureControlLive = null;
                    break;
                case 1: // 計測分析結果
                    MeasureHelper.measureControlPlay1 = null;
                    break;
                case 2: // 比較計測分析結果
                    MeasureHelper.measureControlPlay2 = null;
                    break;
            }
            // The live comment is cleared when any screen type closes.
            WorkSpace.liveComment = "";
        }


        /// <summary>
        /// path is the recording folder, and the output goes to path\title_score.csv with a label
        /// then value(s) in each row; side decides which joint pairs and argument order are used
        /// for the angle rows.
        /// </summary>
        public void RecordMaxScore(string path)
		{
			CsvFileWriter csvFileWriter = null;
			try
			{
				// csvファイルを開く
				csvFileWriter = new CsvFileWriter(path + "\\" + title + "_score.csv");
				// ヘッダをファイルに書き込む
				CsvRow headerRow = new CsvRow();
				// TryFindResource returns null for a missing key, so ToString would throw here and
				// the catch below would end the method before any row is written.
				headerRow.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                headerRow.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                csvFileWriter.WriteRow(headerRow);

                // The replay runs after the header is written, so a replay that logs an error
                // still leaves a file with the header and rows built from whatever values it
                // gathered.
                GetJointValuesAt45_Return values = GetJointValuesAt45(path);

                // One CsvRow is reused for every row; clearing it before each row keeps each write
                // to its own cells.
                headerRow.Clear();
                headerRow.Add("体幹左右の傾き_遊脚側への傾き");
                // Difference between spheres 20 and 0 in the snapshot frame, in the skeleton's
                // coordinate units, formatted N3 (three decimals with the current culture's
                // separators).
                double val45 = values.jointsValuesAt45.GetPositionSphere(20).X - values.jointsValuesAt45.GetPositionSphere(0).X;
                headerRow.Add(val45.ToString("N3"));
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("体幹左右の傾き_立脚側への傾き");
                val45 = values.jointsValuesAt45.GetPositionSphere(20).X - values.jointsValuesAt45.GetPositionSphere(0).X;
                headerRow.Add(val45.ToString("N3"));
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("体幹前後の傾き");
                val45 = values.jointsValuesAt45.GetPositionSphere(20).Z - values.jointsValuesAt45.GetPositionSphere(0).Z;
                headerRow.Add(val45.ToString("N3"));
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("肩の立脚側へのスウェイ");
                // Sway rows are max minus min over the captured frames; for example, a stance-side
                // shoulder X between 0.102 and 0.165 writes 0.063, and with no captured frame the
                // ±32000 starting values give -64000.
                val45 = values.shoulderX_Max - values.shoulderX_Min;
                headerRow.Add(val45.ToString("N3"));
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("腰の立脚側へのスウェイ");
                val45 = values.hipX_Max - values.hipX_Min;
                headerRow.Add(val45.ToString("N3"));
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("膝の立脚側へのスウェイ");
                val45 = values.kneeX_Max - values.kneeX_Min;
                headerRow.Add(val45.ToString("N3"));
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("肩の前後の動き");
                val45 = values.spineShoulderZ_Max - values.spineShoulderZ_Min;
                headerRow.Add(val45.ToString("N3"));
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("腰の前後の動き");
                val45 = values.spineBaseZ_Max - values.spineBaseZ_Min;
                headerRow.Add(val45.ToString("N3"));
                csvFileWriter.WriteRow(headerRow);

                // Angle rows are measured on the snapshot frame; between sides the joint order and
                // the -1/0 arguments are swapped, so each side reads its pair in mirrored order.
                if (side == Side.Right)
                {
                    headerRow.Clear();
                    headerRow.Add("立脚大腿部水平面の角度が遊脚側に開く");
                    // Same call Paint makes for its depth-plane overlay, here with zero view
                    // angles and mirroring on.
                    val45 = values.jointsValuesAt45.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_DEPTH_3D, -1, -2, 12, 13, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                    headerRow.Add(val45.ToString("N3"));
                    csvFileWriter.WriteRow(headerRow);

                    headerRow.Clear();
                    headerRow.Add("水平面での骨盤角度");
                    // The horizontal-plane rows use PHASE_DEPTH_3D with the next-to-last flag
                    // true, and the frontal-plane rows use PHASE_2D with it false.
                    val45 = values.jointsValuesAt45.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_DEPTH_3D, -1, 0, (int)JointType.HipRight, (int)JointType.HipLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, true, false);
                    headerRow.Add(val45.ToString("N3"));
                    csvFileWriter.WriteRow(headerRow);

                    headerRow.Clear();
                    headerRow.Add("前額面での骨盤角度");
                    val45 = values.jointsValuesAt45.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_2D, -1, 0, (int)JointType.HipRight, (int)JointType.HipLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                    headerRow.Add(val45.ToString("N3"));
                    csvFileWriter.WriteRow(headerRow);

                    headerRow.Clear();
                    headerRow.Add("水平面での左右肩間の角度");
                    val45 = values.jointsValuesAt45.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_DEPTH_3D, -1, 0, (int)JointType.ShoulderRight, (int)JointType.ShoulderLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, true, false);
                    headerRow.Add(val45.ToString("N3"));
                    csvFileWriter.WriteRow(headerRow);

                    headerRow.Clear();
                    headerRow.Add("前額面での左右肩間の角度");
                    val45 = values.jointsValuesAt45.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_2D, -1, 0, (int)JointType.ShoulderRight, (int)JointType.ShoulderLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                    headerRow.Add(val45.ToString("N3"));
                    csvFileWriter.WriteRow(headerRow);
                }
                else
                {
                    headerRow.Clear();
                    headerRow.Add("立脚大腿部水平面の角度が遊脚側に開く");
                    val45 = values.jointsValuesAt45.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_DEPTH_3D, -1, -2, 16, 17, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                    headerRow.Add(val45.ToString("N3"));
                    csvFileWriter.WriteRow(headerRow);

                    headerRow.Clear();
                    headerRow.Add("水平面での骨盤角度");
                    val45 = values.jointsValuesAt45.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_DEPTH_3D, 0, -1, (int)JointType.HipLeft, (int)JointType.HipRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, true, false);
                    headerRow.Add(val45.ToString("N3"));
                    csvFileWriter.WriteRow(headerRow);

                    headerRow.Clear();
                    headerRow.Add("前額面での骨盤角度");
                    val45 = values.jointsValuesAt45.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_2D, 0, -1, (int)JointType.HipLeft, (int)JointType.HipRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                    headerRow.Add(val45.ToString("N3"));
                    csvFileWriter.WriteRow(headerRow);

                    headerRow.Clear();
                    headerRow.Add("水平面での左右肩間の角度");
                    val45 = values.jointsValuesAt45.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_DEPTH_3D, 0, -1, (int)JointType.ShoulderLeft, (int)JointType.ShoulderRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, true, false);
                    headerRow.Add(val45.ToString("N3"));
                    csvFileWriter.WriteRow(headerRow);

                    headerRow.Clear();
                    headerRow.Add("前額面での左右肩間の角度");
                    val45 = values.jointsValuesAt45.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_2D, 0, -1, (int)JointType.ShoulderLeft, (int)JointType.ShoulderRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                    headerRow.Add(val45.ToString("N3"));
                    csvFileWriter.WriteRow(headerRow);
                }

                headerRow.Clear();
                headerRow.Add("遊脚大腿部の最大角度");
                // Taken over all tracked frames, not just the snapshot.
                val45 = values.maxLegAngel;
                headerRow.Add(val45.ToString("N3"));
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("立脚側の手が前後_左");
                // Largest same-side hip-to-wrist distance over frames after the start frame.
                val45 = values.handLeft_MaxDistant;
                headerRow.Add(val45.ToString("N3"));
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("立脚側の手が前後_右");
                val45 = values.handRight_MaxDistant;
                headerRow.Add(val45.ToString("N3"));
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("肩の最大移動距離_左");
                val45 = values.shoulderLeft_MaxDistant;
                headerRow.Add(val45.ToString("N3"));
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("肩の最大移動距離_右");
                val45 = values.shoulderRight_MaxDistant;
                headerRow.Add(val45.ToString("N3"));
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("体幹_前額面_最大右");
                val45 = values.bodyTrunk_Coronal_MaxRight;
                // The last six rows use N2 and pad with three "－" cells.
                headerRow.Add(val45.ToString("N2"));
                headerRow.Add("－");
                headerRow.Add("－");
                headerRow.Add("－");
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("体幹_前額面_最大左");
                val45 = values.bodyTrunk_Coronal_MaxLeft;
                headerRow.Add(val45.ToString("N2"));
                headerRow.Add("－");
                headerRow.Add("－");
                headerRow.Add("－");
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("体幹_矢状面_最大前");
                val45 = values.bodyTrunk_Sagital_MaxFront;
                headerRow.Add(val45.ToString("N2"));
                headerRow.Add("－");
                headerRow.Add("－");
                headerRow.Add("－");
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("体幹_矢状面_最大後");
                val45 = values.bodyTrunk_Sagital_MaxBack;
                headerRow.Add(val45.ToString("N2"));
                headerRow.Add("－");
                headerRow.Add("－");
                headerRow.Add("－");
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("右肩_前後_移動");
                // Value from the last frame with a body, not a maximum.
                val45 = values.shoulderRight_Move;
                headerRow.Add(val45.ToString("N2"));
                headerRow.Add("－");
                headerRow.Add("－");
                headerRow.Add("－");
                csvFileWriter.WriteRow(headerRow);

                headerRow.Clear();
                headerRow.Add("左肩_前後_移動");
                val45 = values.shoulderLeft_Move;
                headerRow.Add(val45.ToString("N2"));
                headerRow.Add("－");
                headerRow.Add("－");
                headerRow.Add("－");
                csvFileWriter.WriteRow(headerRow);
            }
            catch (Exception e)
			{
				// An exception stops further rows; rows already written stay, and finally still
				// closes the writer.
				LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
			}
			finally
			{
				// ファイルを閉じる
				if (csvFileWriter != null)
				{
					// Close then Dispose; the null check covers a writer constructor that threw
					// before assignment.
					csvFileWriter.Close();
					csvFileWriter.Dispose();
					csvFileWriter = null;
				}
			}
		}

        /// <summary>
        /// Static, so shared by every instance of this window; GetJointValuesAt45 opens it through
        /// BodyFile and its finally block closes it and clears the offset list.
        /// </summary>
        static FileStream fs_body_data = null;
        /// <summary>
        /// One file offset per frame, filled by PlayFileGeneric_Open; frame i is read by seeking to
        /// entry i.
        /// </summary>
        static List<long> listFilePosition_body_data = new List<long>();

        /// <summary>
        /// Replays frames startFrame through endFrame once, filling the return object plus
        /// startTime, endTime and maxAngleFrame; on any exception it logs, closes the file and
        /// returns what it had gathered.
        /// </summary>
        private GetJointValuesAt45_Return GetJointValuesAt45(string path)
        {
            long startFrame = 0;
            long endFrame = 0;
            // Stays false until the first frame whose free-leg hip and knee are both tracked; that
            // frame seeds the snapshot and every min and max.
            bool get45 = false;
			// Reused for every frame; Charge_NewJointsValues refills it from the frame just read.
			SpheresList sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

            GetJointValuesAt45_Return returnValues = new GetJointValuesAt45_Return();

            // The body file name takes the 21 characters that follow the last backslash in path; a
            // last folder segment of 25 characters uses its first 21, and one shorter than 21
            // makes Substring throw ArgumentOutOfRangeException, which is caught below and returns
            // the initial values.
            try
            {
                // キネクト計測を開く
                string filePathBody = System.IO.Path.Combine(path, "Kinect-Body-" + path.Substring(path.LastIndexOf('\\') + 1, 21) + ".kb");

				// Passed by ref so the open call can set the file's version, which GetFrame then
				// uses to parse each frame.
				Byte VersionID = 3;
				// Also fills the shared stream and offset list through their ref parameters.
				long frameCount_body = BodyFile.PlayFileGeneric_Open(filePathBody, ref fs_body_data, ref listFilePosition_body_data, ref VersionID);

				// フレームカウント
				Int64 Frame_Id = 0;
                // タイムスタンプ
                TimeSpan Time_Stamp = TimeSpan.Zero;

                // その他の座標情報
                // 体の回転情報
                Microsoft.Kinect.Vector4 floorClipPlane = default(Microsoft.Kinect.Vector4);

                // These buffers are reused on every frame and overwritten by
                // PlayFileGeneric_GetFrame.
                long bodyCount = 0;

                UInt16 max_distance = 0;
                List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> left_hand_state = new List<HandState>();
                List<HandState> right_hand_state = new List<HandState>();
                // The range comes from FileState.info in the same folder.
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointorientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                // 解析開始フレーム、解析終了フレームを求める
                FileStateSave fileState = new FileStateSave(path + "\\FileState.info");

				// A negative start or end in FileState.info means no range was set, so the whole
				// file is used: frameCount_body is, despite its name, the last frame index (the
				// open call returns the position list's Count - 1, one entry per frame). The loop
				// is inclusive, so the range start through end is end - start + 1 frames.
				if (fileState.fileStateInfo.Start_Frame >= 0 && fileState.fileStateInfo.End_Frame >= 0)
				{
                    // Used as given; an end past the last recorded frame makes the offset lookup
                    // throw, and the catch keeps what earlier frames produced.
                    startFrame = fileState.fileStateInfo.Start_Frame;
                    endFrame = fileState.fileStateInfo.End_Frame;
				}
				else
				{
					startFrame = 0;
					endFrame = frameCount_body;
				}
                
                Vector3 shoulder_left = new Vector3(), shoulder_right = new Vector3();
                // Inclusive on both ends.
                for (long i = startFrame; i <= endFrame; ++i)
                {
                    // Body
                    fs_body_data.Seek(listFilePosition_body_data[(int)i], SeekOrigin.Begin);
                    // The seek just before this goes to frame i's recorded offset, and the cast
                    // limits frame numbers to the int range.
                    BodyFile.PlayFileGeneric_GetFrame(
                                VersionID,
                                fs_body_data,
                                ref Frame_Id,
                                ref bodyCount,
                                ref Time_Stamp,
                                ref floorClipPlane,
                                ref max_distance,
                                joints,
                                left_hand_state,
                                right_hand_state,
                                jointorientations);

                    Int16 bodyID = 0;
					// Picked again for every frame from typeScreen and that frame's joints.
					bodyID = (Int16)KinectDrive.CalculateBodyID(typeScreen, joints);

                    // 骨の情報を構文解析
                    MeasureHelper.Charge_NewJointsValues(ref sphereList, floorClipPlane, joints, left_hand_state, right_hand_state, bodyID);

                    // An empty list means no usable body: a range-end frame still sets startTime
                    // or endTime, and nothing else in this frame contributes.
                    if (sphereList.Count == 0)
                    {
                        if (i == startFrame)
                        {
                            startTime = Time_Stamp;
                        }
                        else if (i == endFrame)
                        {
                            endTime = Time_Stamp;
                        }
                        continue;
                    }

					// 肩の位置
					if (i == startFrame)
                    {
                        // The start frame sets the baseline only when it has a body; otherwise
                        // both baselines stay (0,0,0) and later distances are measured from the
                        // origin.
                        shoulder_left = sphereList.GetPositionSphere((int)JointType.ShoulderLeft);
                        shoulder_right = sphereList.GetPositionSphere((int)JointType.ShoulderRight);

                        startTime = Time_Stamp;
                    }
                    else
					{
						// With a single-frame range, the start branch above runs instead, so
						// endTime is not set.
						if (i == endFrame)
						{
							endTime = Time_Stamp;
						}
						// 肩が移動した距離
						double dist = sphereList.CheckDistant_SphereToPoint((int)JointType.ShoulderLeft, shoulder_left.X, shoulder_left.Y, shoulder_left.Z);
                        // Distance from the start-frame position, kept as a maximum.
                        if (returnValues.shoulderLeft_MaxDistant < dist)
                        {
                            returnValues.shoulderLeft_MaxDistant = dist;
                        }
                        dist = sphereList.CheckDistant_SphereToPoint((int)JointType.ShoulderRight, shoulder_right.X, shoulder_right.Y, shoulder_right.Z);
                        if (returnValues.shoulderRight_MaxDistant < dist)
                        {
                            returnValues.shoulderRight_MaxDistant = dist;
                        }

                        // 立脚側の手が横に移動した距離
                        dist = sphereList.CheckDistant((int)JointType.HipLeft, (int)JointType.WristLeft);
                        // Distance between the hip and the wrist on the same side, kept as a
                        // maximum over frames after the start.
                        if (returnValues.handLeft_MaxDistant < dist)
                        {
                            returnValues.handLeft_MaxDistant = dist;
                        }
                        dist = sphereList.CheckDistant((int)JointType.HipRight, (int)JointType.WristRight);
                        if (returnValues.handRight_MaxDistant < dist)
                        {
                            returnValues.handRight_MaxDistant = dist;
                        }
                    }

                    // 体幹の傾き
                    double[] angle3 = sphereList.GetEulerAngle3((int)JointType.SpineMid, (int)JointType.SpineShoulder, 0/*DW幅*/, 0/*DH幅*/, 1280/*解像度W*/, 720/*解像度H*/, true/*前後判定*/, true/*左右判定*/,
                                                                true/*カメラ座標(?)*/, true/*骨格座標*/, false/*GL座標*/, false/*２次タンジェント*/, false/*Y方向*/, false/*y軸絶対角度*/, null/*floorReference set Y*/, null/*set Z*/,
                                                                null/*floorReference driveData*/, false/*z*/, false/*x*/, false/*y*/);
                    // Only TrunkLeftRight and TrunkFrontBack from the SpineMid–SpineShoulder
                    // angles are used; for example, -7.5 leaves MaxRight unchanged and raises
                    // MaxLeft to 7.5 if it was lower.
                    if (angle3[(int)SpheresList.Angle3.TrunkLeftRight] >= 0)
                    {
                        if (angle3[(int)SpheresList.Angle3.TrunkLeftRight] > returnValues.bodyTrunk_Coronal_MaxRight)
                        {
                            returnValues.bodyTrunk_Coronal_MaxRight = angle3[(int)SpheresList.Angle3.TrunkLeftRight];
                        }
                    }
                    else
                    {
                        if (-angle3[(int)SpheresList.Angle3.TrunkLeftRight] > returnValues.bodyTrunk_Coronal_MaxLeft)
                        {
                            returnValues.bodyTrunk_Coronal_MaxLeft = -angle3[(int)SpheresList.Angle3.TrunkLeftRight];
                        }
                    }
                    // Zero counts as front but never beats the starting 0.
                    if (angle3[(int)SpheresList.Angle3.TrunkFrontBack] >= 0)
                    {
                        if (angle3[(int)SpheresList.Angle3.TrunkFrontBack] > returnValues.bodyTrunk_Sagital_MaxFront)
                        {
                            returnValues.bodyTrunk_Sagital_MaxFront = angle3[(int)SpheresList.Angle3.TrunkFrontBack];
                        }
                    }
                    else
                    {
                        if (-angle3[(int)SpheresList.Angle3.TrunkFrontBack] > returnValues.bodyTrunk_Sagital_MaxBack)
                        {
                            returnValues.bodyTrunk_Sagital_MaxBack = -angle3[(int)SpheresList.Angle3.TrunkFrontBack];
                        }
                    }

                    // 肩の角度
                    double angleShoulder = sphereList.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_2D, -1, -1, 4, 8, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                    // Depth difference from SpineShoulder to sphere 4 (and to sphere 8 on the next
                    // line), times 100; overwritten on every frame.
                    returnValues.shoulderLeft_Move = (sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z - sphereList.GetPositionSphere(4).Z) * 100;
                    returnValues.shoulderRight_Move = (sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z - sphereList.GetPositionSphere(8).Z) * 100;

                    // 遊脚大腿部角度
                    if (side == Side.Right/* 右足立ち*/)
                    {
                        // When the right leg is the stance leg, the free thigh is
                        // HipLeft–KneeLeft; the frame is used only if both joints are fully
                        // Tracking, so inferred frames add no snapshot, no range and no maximum.
                        if (sphereList.GetJointTrakingState((int)JointType.HipLeft) == SpheresList.Sphere.JointTrackingState.Tracking &&
                            sphereList.GetJointTrakingState((int)JointType.KneeLeft) == SpheresList.Sphere.JointTrackingState.Tracking)
                        {
                            // Capture rule: the first tracked frame is always captured and seeds
                            // the ranges; later frames are captured only at 45 degrees or less.
                            // With angles 10, 30, 50, 44, 60, frames 10, 30 and 44 are captured,
                            // so the snapshot is the 44 frame and the ranges cover those three.
                            double angle = sphereList.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_3D, -1, -1, (int)JointType.HipLeft, (int)JointType.KneeLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, false, false);

                            // その時点の各フレームを記憶
                            if (angle <= 45 || !get45)
                            {
                                // 指定したフレームまたは45度のデータを保存
                                MeasureHelper.Charge_NewJointsValues(ref returnValues.jointsValuesAt45, floorClipPlane, joints, left_hand_state, right_hand_state, bodyID);
                                if (!get45)
                                {
                                    get45 = true;
                                    // Seeds the stance-side ranges from sphere 8 X, HipRight X and
                                    // KneeRight X, plus the SpineShoulder and SpineBase Z.
                                    returnValues.shoulderX_Min = sphereList.GetPositionSphere(8).X;
                                    returnValues.shoulderX_Max = sphereList.GetPositionSphere(8).X;
                                    returnValues.hipX_Min = sphereList.GetPositionSphere((int)JointType.HipRight).X;
                                    returnValues.hipX_Max = sphereList.GetPositionSphere((int)JointType.HipRight).X;
                                    returnValues.kneeX_Min = sphereList.GetPositionSphere((int)JointType.KneeRight).X;
                                    returnValues.kneeX_Max = sphereList.GetPositionSphere((int)JointType.KneeRight).X;
                                    returnValues.spineShoulderZ_Min = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
                                    returnValues.spineShoulderZ_Max = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
                                    returnValues.spineBaseZ_Min = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
                                    returnValues.spineBaseZ_Max = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
                                }
                                else
                                {
                                    // Each later captured frame widens the min and max as needed.
                                    double value = sphereList.GetPositionSphere(8).X;
                                    if (value < returnValues.shoulderX_Min)
                                    {
                                        returnValues.shoulderX_Min = value;
                                    }
                                    if (value > returnValues.shoulderX_Max)
                                    {
                                        returnValues.shoulderX_Max = value;
                                    }
                                    value = sphereList.GetPositionSphere((int)JointType.HipRight).X;
                                    if (value < returnValues.hipX_Min)
                                    {
                                        returnValues.hipX_Min = value;
                                    }
                                    if (value > returnValues.hipX_Max)
                                    {
                                        returnValues.hipX_Max = value;
                                    }
                                    value = sphereList.GetPositionSphere((int)JointType.KneeRight).X;
                                    if (value < returnValues.kneeX_Min)
                                    {
                                        returnValues.kneeX_Min = value;
                                    }
                                    if (value > returnValues.kneeX_Max)
                                    {
                                        returnValues.kneeX_Max = value;
                                    }
                                    value = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
                                    if (value < returnValues.spineShoulderZ_Min)
                                    {
                                        returnValues.spineShoulderZ_Min = value;
                                    }
                                    if (value > returnValues.spineShoulderZ_Max)
                                    {
                                        returnValues.spineShoulderZ_Max = value;
                                    }
                                    value = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
                                    if (value < returnValues.spineBaseZ_Min)
                                    {
                                        returnValues.spineBaseZ_Min = value;
                                    }
                                    if (value > returnValues.spineBaseZ_Max)
                                    {
                                        returnValues.spineBaseZ_Max = value;
                                    }
                                }
                            }
                            
                            // 最大角度
                            if (angle > returnValues.maxLegAngel)
                            {
                                // Covers all tracked frames, including those above 45; the strict
                                // comparison keeps the earliest frame of a tie.
                                returnValues.maxLegAngel = angle;
                                // i counts from the start of the file, so the frame number is
                                // relative to the file, not to startFrame.
                                maxAngleFrame = i;
                            }
                        }
                    }
                    else /*左足立ち*/
                    {
                        // Mirror of the branch above: the free thigh is HipRight–KneeRight and the
                        // stance-side ranges use sphere 4, HipLeft and KneeLeft, with the same
                        // tracking, capture and maximum rules.
                        if (sphereList.GetJointTrakingState((int)JointType.HipRight) == SpheresList.Sphere.JointTrackingState.Tracking &&
                            sphereList.GetJointTrakingState((int)JointType.KneeRight) == SpheresList.Sphere.JointTrackingState.Tracking)
                        {
                            // The mirror flag (the eleventh argument) is true here, as in Paint's
                            // left-standing calls.
                            double angle = sphereList.DrawCompareBonesOnPlane((int)SpheresList.ViewCoordinateID.PHASE_3D, -1, -1, (int)JointType.HipRight, (int)JointType.KneeRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);

                            // その時点の各フレームを記憶
                            if (angle <= 45 || !get45)
                            {
                                // 指定したフレームまたは45度のデータを保存
                                MeasureHelper.Charge_NewJointsValues(ref returnValues.jointsValuesAt45, floorClipPlane, joints, left_hand_state, right_hand_state, bodyID);
                                if (!get45)
                                {
                                    get45 = true;
                                    returnValues.shoulderX_Min = sphereList.GetPositionSphere(4).X;
                                    returnValues.shoulderX_Max = sphereList.GetPositionSphere(4).X;
                                    returnValues.hipX_Min = sphereList.GetPositionSphere((int)JointType.HipLeft).X;
                                    returnValues.hipX_Max = sphereList.GetPositionSphere((int)JointType.HipLeft).X;
                                    returnValues.kneeX_Min = sphereList.GetPositionSphere((int)JointType.KneeLeft).X;
                                    returnValues.kneeX_Max = sphereList.GetPositionSphere((int)JointType.KneeLeft).X;
                                    returnValues.spineShoulderZ_Min = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
                                    returnValues.spineShoulderZ_Max = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
                                    returnValues.spineBaseZ_Min = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
                                    returnValues.spineBaseZ_Max = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
                                }
                                else
                                {
                                    double value = sphereList.GetPositionSphere(4).X;
                                    if (value < returnValues.shoulderX_Min)
                                    {
                                        returnValues.shoulderX_Min = value;
                                    }
                                    if (value > returnValues.shoulderX_Max)
                                    {
                                        returnValues.shoulderX_Max = value;
                                    }
                                    value = sphereList.GetPositionSphere((int)JointType.HipLeft).X;
                                    if (value < returnValues.hipX_Min)
                                    {
                                        returnValues.hipX_Min = value;
                                    }
                                    if (value > returnValues.hipX_Max)
                                    {
                                        returnValues.hipX_Max = value;
                                    }
                                    value = sphereList.GetPositionSphere((int)JointType.KneeLeft).X;
                                    if (value < returnValues.kneeX_Min)
                                    {
                                        returnValues.kneeX_Min = value;
                                    }
                                    if (value > returnValues.kneeX_Max)
                                    {
                                        returnValues.kneeX_Max = value;
                                    }
                                    value = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
                                    if (value < returnValues.spineShoulderZ_Min)
                                    {
                                        returnValues.spineShoulderZ_Min = value;
                                    }
                                    if (value > returnValues.spineShoulderZ_Max)
                                    {
                                        returnValues.spineShoulderZ_Max = value;
                                    }
                                    value = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
                                    if (value < returnValues.spineBaseZ_Min)
                                    {
                                        returnValues.spineBaseZ_Min = value;
                                    }
                                    if (value > returnValues.spineBaseZ_Max)
                                    {
                                        returnValues.spineBaseZ_Max = value;
                                    }
                                }
                            }
                            
                            // 最大角度
                            if (angle > returnValues.maxLegAngel)
                            {
                                returnValues.maxLegAngel = angle;
                                maxAngleFrame = i;
                            }
                        }
                    }

                }
            }

            catch (Exception e)
            {
                // Logged only; returnValues and the time and frame fields keep whatever was set
                // before the failure.
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                // ファイルを閉じる
                if (fs_body_data != null)
                {
                    // Runs even after an exception, so the static stream is released and the
                    // offset list is cleared before the next replay.
                    fs_body_data.Close();
                    fs_body_data.Dispose();
                    fs_body_data = null;

                    listFilePosition_body_data.Clear();
                }
            }

            // An object is returned even on failure, holding whatever values were collected.
            return returnValues;
        }

        public void Reset()
        {
            // Re-arms the 45-degree check; a pending timer keeps running, and CancelAutoStopTime
            // stops it.
            AutoStop = false;
        }

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Activate, then Topmost true followed by false, brings the main window to the front
			// without leaving it always on top, then gives it focus; this runs through the main
			// window's dispatcher.
			MainWindow.myMainWindows.Dispatcher.Invoke(new System.Action(() =>
			{// MainWindowをアクティベイト
				MainWindow.myMainWindows.Activate();
				MainWindow.myMainWindows.Topmost = true;
				MainWindow.myMainWindows.Topmost = false;
				MainWindow.myMainWindows.Focus();
			}));
		}
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Same step on mouse up, so clicking this window hands focus back to the main window.
            MainWindow.myMainWindows.Dispatcher.Invoke(new System.Action(() =>
            {// MainWindowをアクティベイト
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops a pending countdown so it cannot press the record button after this window is
            // unloaded.
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        /// <summary>
        /// Cancels a pending auto stop without clearing AutoStop, so no new countdown starts until
        /// Reset.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }
    }
}
