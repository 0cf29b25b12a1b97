/*
 * Measures a one-leg stand from Kinect body data. As a window it draws guide lines over the live
 * or played-back skeleton. During a live recording it stops the recording two seconds after the
 * raised thigh nears horizontal, using the AutoStop latch and a DispatcherTimer. RecordMaxScore
 * replays a saved recording twice. GetJointValuesAt45 gathers raw per-frame extremes, and
 * GetCorrectedJointValues first refines knee, ankle and toe positions from the matching depth
 * frames through the filter and geometry helpers. Three CSV blocks are written from those results,
 * and the corrected pass's peak frame is published through the static BestFrame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Kinect;
using OpenTK;

namespace DRABEVEL.Measure
{
	public partial class 所作美RangeOfMotion_片足立ち : Window, MeasureControl
	{
		private MeasureControlType measureType;
		public MeasureControlType MeasureType
		{
			get { return measureType; }
		}
		/// <summary>
		/// When true, a left-button press anywhere on the window starts DragMove. When false the
		/// window stays where it is.
		/// </summary>
		public bool IsMovable { set; get; }

		/// <summary>
		/// 0 means the live view, and 1 and 2 are the two playback views. It picks the title
		/// source, makes the 2D overlay skip the live view, limits auto-stop to live, selects which
		/// MeasureHelper slot Window_Closed clears, and is passed to KinectDrive.CalculateBodyID
		/// when recordings are replayed.
		/// </summary>
		byte typeScreen;
		/// <summary>
		/// Used both in the window title and as the stem of the score file name that RecordMaxScore
		/// writes, so measurements with the same title in one folder target the same file name.
		/// </summary>
		string title;
		string windowsTitle;
		/// <summary>
		/// The raised (bent) leg. Left measures HipLeft/KneeLeft and treats the right leg as the
		/// stance leg, and Right does the reverse. Every side branch in this class mirrors its
		/// joints on that basis.
		/// </summary>
		Side side;
		/// <summary>
		/// Handshake with Paint. Paint clears it, so the next UpdateInfo only sets it back instead
		/// of calling WriteInfo_Thread. ForceUpdateFlag sets it, so the next UpdateInfo does make
		/// the call.
		/// </summary>
		bool updateInfo = true;
		/// <summary>
		/// Static, so one value is shared by every instance. It is -1 until RecordMaxScore finishes
		/// its corrected pass. After that it holds the frame index of the largest thigh angle found
		/// there, or -1 again when no frame set a maximum.
		/// </summary>
		static long bestFrame = -1;
		public static long BestFrame { get { return bestFrame; } }

		/// <summary>
		/// Stores the settings and builds windowsTitle from typeScreen. For values other than 0, 1
		/// or 2 no case matches and windowsTitle stays null.
		/// </summary>
		public 所作美RangeOfMotion_片足立ち(string title, byte typeScreen, Side side)
		{
			this.InitializeComponent();
			this.side = side;
			this.title = title;
			this.typeScreen = typeScreen;
			switch (typeScreen)
			{
				case 0: windowsTitle = "LIVE " + title; break;
				case 1: windowsTitle = WorkSpace.playFileName1 + " " + title; break;
				case 2: windowsTitle = WorkSpace.playFileName2 + " " + title; break;
			}
		}
		/// <summary>
		/// Latched true when the auto-stop trigger fires, so UpdateInfo skips the check on every
		/// later frame. Only Reset clears it; neither the timer tick nor CancelAutoStopTime does.
		/// </summary>
		bool AutoStop;

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (IsMovable)
			{
				DragMove();
			}
		}

		/// <summary>
		/// Makes the next UpdateInfo call WriteInfo_Thread even when Paint has just cleared the
		/// flag.
		/// </summary>
		public void ForceUpdateFlag()
		{
			updateInfo = true;
		}
		/// <summary>
		/// Called per frame with the current skeleton. The flag step alternates with Paint, and the
		/// auto-stop check below runs whatever the flag was.
		/// </summary>
		public void UpdateInfo(SpheresList sphereList)
		{
			if (updateInfo) { WriteInfo_Thread(); }
			else { updateInfo = true; }

			// Auto-stop is considered only when all of these hold: not yet latched, live view, an
			// active course execution, the second workspace view is recording, and the one-leg
			// auto-stop setting is on. If any one fails, the method does nothing more.
			if (
				!AutoStop &&
				typeScreen == 0 &&
				CourseResult.CourseExecuteHelper.courseExecuteActive &&
				WorkSpace.state_view2 == WorkSpace.State.RECORDING &&
				所作美RangeOfMotion.所作美RangeOfMotion自動終了設定.片足立ち自動終了
				)
			{
				Vector3 a;
				Vector3 b;
				// Reads the hip and knee of the raised leg, in skeleton units; elsewhere the code
				// divides these by 10 to get metres.
				if (side == Side.Left)
				{
					a = sphereList.GetPositionSphere((int)JointType.HipLeft);
					b = sphereList.GetPositionSphere((int)JointType.KneeLeft);
				}
				else
				{
					a = sphereList.GetPositionSphere((int)JointType.HipRight);
					b = sphereList.GetPositionSphere((int)JointType.KneeRight);
				}
				// Stop trigger: the raised hip is less than 0.5 skeleton units (5 cm, given the
				// ×10 scale used elsewhere) above its knee, meaning the thigh is raised to about
				// level. AutoStop latches so this fires only once per recording (Reset clears it).
				if (a.Y - b.Y < 0.5)
				{
					// Set before the dispatch, so the trigger cannot fire on any later frame, even
					// if the pending timer is cancelled afterwards.
					AutoStop = true;
					// Invoke blocks until the main window's dispatcher has run the lambda. The
					// timer is created inside it because a DispatcherTimer raises Tick on the
					// dispatcher of the thread that constructs it.
					MainWindow.myMainWindows.Dispatcher.Invoke
					(DispatcherPriority.Normal, (System.Action)(() =>
					{
						// Guards against a second pending timer, so at most one stop is scheduled
						// at a time.
						if (automaticStop_Timer == null)
						{
							automaticStop_Timer = new DispatcherTimer(DispatcherPriority.Normal);
							// The stop comes 2000 ms after the trigger frame, so recording
							// continues for two more seconds.
							automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(2000);
							automaticStop_Timer.Tick += AutomaticStop_Timer_Tick;
							automaticStop_Timer.Start();
						}
					}));
				}
			}
		}
		/// <summary>
		/// Draws the 3D overlay. It shows the raised thigh compared on two planes and an orange
		/// vertical line from head height down to the stance foot at the SpineShoulder position.
		/// When angleY is 270 it adds two shoulder-line guides.
		/// </summary>
		public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
		{
			// Plane codes 2 and 3 are drawn for the raised hip-knee bone. The argument after
			// kagami is false for the left leg and true for the right, the same pairing
			// RecordMaxScore uses.
			if (side == Side.Left)
			{
				sphereList.DrawCompareBonesOnPlane(2, -1, -1, (int)JointType.HipLeft, (int)JointType.KneeLeft, angleX, angleY, 1280, 720, kagami, false, true, SpheresList.TypeOfAngleDivision._180);
				sphereList.DrawCompareBonesOnPlane(3, -1, -2, (int)JointType.HipLeft, (int)JointType.KneeLeft, angleX, angleY, 1280, 720, kagami, false, true, SpheresList.TypeOfAngleDivision._180);
			}
			else
			{
				sphereList.DrawCompareBonesOnPlane(2, -1, -1, (int)JointType.HipRight, (int)JointType.KneeRight, angleX, angleY, 1280, 720, kagami, true, true, SpheresList.TypeOfAngleDivision._180);
				sphereList.DrawCompareBonesOnPlane(3, -1, -2, (int)JointType.HipRight, (int)JointType.KneeRight, angleX, angleY, 1280, 720, kagami, true, true, SpheresList.TypeOfAngleDivision._180);
			}
			// Both ends keep the SpineShoulder X and Z and take only their heights from other
			// joints, so the line is vertical in skeleton space.
			Vector3 a = sphereList.GetPositionSphere((int)JointType.SpineShoulder);
			a.Y = sphereList.GetPositionSphere((int)JointType.Head).Y;
			Vector3 b = sphereList.GetPositionSphere((int)JointType.SpineShoulder);
			// The foot end is the stance foot: FootRight when the left leg is raised, FootLeft
			// otherwise.
			b.Y = side == Side.Left ? sphereList.GetPositionSphere((int)JointType.FootRight).Y : sphereList.GetPositionSphere((int)JointType.FootLeft).Y;
			_3D_geometric.Line(System.Drawing.Color.Orange, a.X, a.Y, a.Z, b.X, b.Y, b.Z, 255, 10);
			// Exact float comparison, so the shoulder guides appear only when the caller passes
			// exactly 270.
			if (angleY == 270)
			{
				a = sphereList.GetPositionSphere((int)JointType.ShoulderLeft);
				b = sphereList.GetPositionSphere((int)JointType.ShoulderRight);
				// Extends the shoulder segment 3 units beyond each end. With ShoulderLeft at x 0
				// and ShoulderRight at x 4 on a level line, c is (1,0,0) and b moves to 7. Then d
				// is (-1,0,0) and a moves to -3, giving a 10-unit line.
				Vector3 c = new Vector3(b.X - a.X, b.Y - a.Y, b.Z - a.Z);
				c.Normalize();
				b += (3 * c);
				Vector3 d = new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
				d.Normalize();
				a += (3 * d);
				_3D_geometric.Line(System.Drawing.Color.Red, a.X, a.Y, a.Z, b.X, b.Y, b.Z, 255, 10);
				// The second guide keeps the shoulder X span but flattens both ends onto the
				// SpineShoulder height and depth. It therefore runs parallel to the X axis through
				// SpineShoulder, next to the red line that follows the actual shoulders.
				Vector3 e = sphereList.GetPositionSphere((int)JointType.SpineShoulder);
				a = sphereList.GetPositionSphere((int)JointType.ShoulderLeft);
				b = sphereList.GetPositionSphere((int)JointType.ShoulderRight);
				a.Y = b.Y = e.Y;
				a.Z = b.Z = e.Z;
				c = new Vector3(b.X - a.X, b.Y - a.Y, b.Z - a.Z);
				c.Normalize();
				b += (3 * c);
				d = new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
				d.Normalize();
				a += (3 * d);
				_3D_geometric.Line(System.Drawing.Color.Orange, a.X, a.Y, a.Z, b.X, b.Y, b.Z, 255, 10);
			}
			// Clearing the flag makes the next UpdateInfo skip WriteInfo_Thread once and set the
			// flag again.
			updateInfo = false;
		}
        /// <summary>
        /// Runs on the main window's dispatcher. The timer is stopped and released first, so it
        /// ticks only once and any later trigger would create a fresh one.
        /// </summary>
        private void AutomaticStop_Timer_Tick(object sender, EventArgs e)
        {
			automaticStop_Timer.Stop();
			automaticStop_Timer = null;
			// The recording may already have been stopped by hand during the two-second wait. The
			// stop flag is set and the record button toggled only if it is still recording.
			if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
			{
				WorkSpace.StopRecord_CaseFlag = true;
				WorkSpace.workSpace_RecordControl2.btRecPress();
			}
		}
        /// <summary>
        /// Non-null exactly while an auto-stop is pending. The tick, Window_Unloaded and
        /// CancelAutoStopTime each stop it and set it back to null.
        /// </summary>
        private DispatcherTimer automaticStop_Timer;
		private void WriteInfo_Thread()
		{
		}
		/// <summary>
		/// Draws the dashed yellow 2D guide over playback video only; the live view returns at
		/// once. Points are indexed by JointType, so the list must hold an entry for every joint
		/// index read here.
		/// </summary>
		public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
		{
			try
			{
				if (typeScreen == 0)
				{
					return;
				}
				// With crop the X origin shifts by 250 pixels, and without kagami the position is
				// reflected about 1500. Example: SpineShoulder X 700 with crop gives 450 when
				// mirrored, or 1500 − 450 = 1050 when not mirrored.
				float cropOffset = crop ? 250 : 0;
				float x = kagami ? (float)_2DPointsInfo[(int)JointType.SpineShoulder].X - cropOffset : (1500 - ((float)_2DPointsInfo[(int)JointType.SpineShoulder].X - cropOffset));
				// 頭からつま先まで伸ばす
				float y1 = (float)_2DPointsInfo[(int)JointType.Head].Y - 20;
				// The lower end is the height of the stance foot, on the side opposite the raised
				// leg.
				float y2 = side == Side.Left ? (float)_2DPointsInfo[(int)JointType.FootRight].Y : (float)_2DPointsInfo[(int)JointType.FootLeft].Y;
				Pen myPen = new Pen(Brushes.Yellow, 5);
				myPen.DashStyle = DashStyles.Dash;
				dc.DrawLine(myPen, new Point(x, y1), new Point(x, y2));
			}
			catch (Exception ex)
			{
				// Any failure, such as a point list shorter than a joint index, is logged at Debug
				// level, and the frame is left without the guide.
				LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
			}
		}
		/// <summary>
		/// Sets the MeasureHelper field matching typeScreen (live, play 1 or play 2) to null and
		/// clears WorkSpace.liveComment. Other typeScreen values clear only the comment.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
			if (typeScreen == 0)	{ MeasureHelper.measureControlLive = null; }
			else if (typeScreen == 1)	{	MeasureHelper.measureControlPlay1 = null;	}
			else if (typeScreen == 2)	{	MeasureHelper.measureControlPlay2 = null;	}
			WorkSpace.liveComment = "";
		}
		/// <summary>
		/// Replays the recording in folder path and writes one score CSV. It holds a header row, a
		/// block from the raw pass, a block with suffix 2 from the depth-corrected pass, and a
		/// block with suffix 3. The suffix-3 block re-derives the corrected values as plane angles
		/// against fixed axes and scales distances by body height. Each row is a label and one
		/// value, except the trunk rows, which add three dash cells. An exception stops writing at
		/// that point, and the rows already written stay.
		/// </summary>
		public void RecordMaxScore(string path)
		{
			#region 計測条件記録
			// Declared outside the try so that finally can close whatever was opened, even when an
			// exception is thrown part-way through.
			CsvFileWriter w = null;
			try
			{
				w = new CsvFileWriter(path + "\\" + title + "_score.csv");
				// 1行目
				CsvRow r = new CsvRow();
				// Header cells come from application resources. If a key is missing,
				// TryFindResource returns null, ToString throws, and the catch below ends the
				// method before any row is written.
				r.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
				r.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
				w.WriteRow(r);
				// First pass, on the unmodified skeleton. In this result jointsValuesAt45 is the
				// last tracked frame whose thigh angle was at most 45, and the X and Z ranges
				// cover only such frames.
				GetJointValuesAt45_Return ret = GetJointValuesAt45(path);
				r.Clear();
				r.Add("体幹左右の傾き_遊脚側への傾き");
				// Trunk lean as a plain coordinate difference: SpineShoulder X minus SpineBase X
				// in skeleton units. For example, 0.12 − 0.05 is written as 0.070 with N3
				// formatting.
				double val = ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineShoulder).X - ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineBase).X;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("体幹左右の傾き_立脚側への傾き");
				val = ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineShoulder).X - ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineBase).X;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("体幹前後の傾き");
				// The same idea along depth: SpineShoulder Z minus SpineBase Z at the captured
				// frame.
				val = ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineShoulder).Z - ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineBase).Z;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("肩の立脚側へのスウェイ");
				// Sway is the span of the stance-side shoulder X over the captured frames, e.g.
				// max 1.30 − min 1.10 = 0.200. If no frame qualified, the sentinels give −32000 −
				// 32000 = −64000.
				val = ret.shoulderX_Max - ret.shoulderX_Min;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("腰の立脚側へのスウェイ");
				val = ret.hipX_Max - ret.hipX_Min;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("膝の立脚側へのスウェイ");
				val = ret.kneeX_Max - ret.kneeX_Min;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("肩の前後の動き");
				// Forward-backward movement uses the SpineShoulder and SpineBase Z spans,
				// collected on the same frames as the X spans.
				val = ret.spineShoulderZ_Max - ret.spineShoulderZ_Min;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("腰の前後の動き");
				val = ret.spineBaseZ_Max - ret.spineBaseZ_Min;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				// With the left leg raised, angles are taken on the left thigh, and the pelvis and
				// shoulder lines run from right to left. The right branch swaps the joint order,
				// moves SpineBase to the other argument slot and flips the mirror argument.
				if (side == Side.Left)
				{
					// 立脚側大腿部水平面の角度	
					r.Clear();
					r.Add("立脚大腿部水平面の角度が遊脚側に開く");
					// Plane code 3 is the code the horizontal-plane rows use, applied here to the
					// raised hip-to-knee bone of the captured frame.
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(3, -1, -2, (int)JointType.HipLeft, (int)JointType.KneeLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//水平面での骨盤角度
					r.Clear();
					r.Add("水平面での骨盤角度");
					// The two trailing arguments appear only on the horizontal-plane pelvis and
					// shoulder rows; the frontal-plane rows omit them.
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(3, -1, (int)JointType.SpineBase, (int)JointType.HipRight, (int)JointType.HipLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, true, false);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//前額面での骨盤角度
					r.Clear();
					r.Add("前額面での骨盤角度");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(1, -1, (int)JointType.SpineBase, (int)JointType.HipRight, (int)JointType.HipLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//水平面での左右肩間の角度
					r.Clear();
					r.Add("水平面での左右肩間の角度");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(3, -1, (int)JointType.SpineBase, (int)JointType.ShoulderRight, (int)JointType.ShoulderLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, true, false);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//前額面での左右肩間の角度
					r.Clear();
					r.Add("前額面での左右肩間の角度");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(1, -1, (int)JointType.SpineBase, (int)JointType.ShoulderRight, (int)JointType.ShoulderLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//ニーアウト
					//(20度の位置で膝が上にある場合のニーアウトの角度算出)
					//（踵の後ろに撮影者に対して90度線を引いて考えて、90−左右の両肩と進行側の膝の角度
					double? kneeOutAngle = null;
					// All four positions are needed. If the raised leg never reached 20 degrees or
					// no maximum was captured, both the knee-out and knee-in cells are written
					// empty.
					if (ret.bentSideKneePositionAt20.HasValue && ret.bentSideKneePositionAtMaximum.HasValue && ret.shoulderLeftPositionAtMaximum.HasValue && ret.shoulderRightPositionAtMaximum.HasValue)
					{
						// Horizontal-plane angle between the knee's path and the shoulder line at
						// the peak, subtracted from 90. The knee's path runs from its 20-degree
						// position to its peak position. A 75-degree angle gives knee-out 15.000
						// and knee-in −15.000.
						kneeOutAngle = 90 - _3D_geometric.Calculate_HorizontalPlaneAngle(ret.bentSideKneePositionAt20.Value, ret.bentSideKneePositionAtMaximum.Value, ret.shoulderRightPositionAtMaximum.Value, ret.shoulderLeftPositionAtMaximum.Value, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					}
					r.Clear();
					r.Add("ニーアウト");
					// Knee-in is written as the exact negation of knee-out, so whenever a value
					// exists the two rows carry opposite signs.
					r.Add(kneeOutAngle.HasValue ? kneeOutAngle.Value.ToString("N3") : "");
					w.WriteRow(r);
					r.Clear();
					r.Add("ニーイン");
					r.Add(kneeOutAngle.HasValue ? (kneeOutAngle.Value * -1).ToString("N3") : "");
					w.WriteRow(r);

					//トゥーアウト
					double? toeOutAngle = null;
					// Toe-out needs both knee positions plus the peak ankle and foot; otherwise
					// both toe cells stay empty.
					if (ret.bentSideKneePositionAt20.HasValue && ret.bentSideKneePositionAtMaximum.HasValue && ret.bentSideAnklePositionAtMaximum.HasValue && ret.bentSideFootPositionAtMaximum.HasValue)
					{
						Vector3 kneePosition1 = ret.bentSideKneePositionAt20.Value;
						Vector3 kneePosition2 = ret.bentSideKneePositionAtMaximum.Value;
						// Orders each pair by depth so the point with the larger Z comes first,
						// which gives the same line direction whichever sample was taken first.
						// Example: knee Z 21 at 20 degrees and 19 at the peak keeps the order,
						// while 19 and 21 would swap.
						if (kneePosition1.Z < kneePosition2.Z)
						{
							kneePosition1 = ret.bentSideKneePositionAtMaximum.Value;
							kneePosition2 = ret.bentSideKneePositionAt20.Value;
						}
						Vector3 anklePosition1 = ret.bentSideAnklePositionAtMaximum.Value;
						Vector3 anklePosition2 = ret.bentSideFootPositionAtMaximum.Value;
						if (anklePosition1.Z < anklePosition2.Z)
						{
							anklePosition1 = ret.bentSideFootPositionAtMaximum.Value;
							anklePosition2 = ret.bentSideAnklePositionAtMaximum.Value;
						}
						// Angle between the knee's travel line and the ankle-to-foot line, both
						// ordered as above, measured in the horizontal plane with right-handed
						// direction for the left leg.
						toeOutAngle = _3D_geometric.Calculate_HorizontalPlaneAngle(kneePosition1, kneePosition2, anklePosition1, anklePosition2, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					}
					r.Clear();
					r.Add("トゥーアウト");
					r.Add(toeOutAngle.HasValue ? toeOutAngle.Value.ToString("N3") : "");
					w.WriteRow(r);
					r.Clear();
					r.Add("トゥーイン");
					r.Add(toeOutAngle.HasValue ? (toeOutAngle.Value * -1).ToString("N3") : "");
					w.WriteRow(r);
				}

				else
				{
					// 遊脚側大腿部水平面の角度
					r.Clear();
					// The right-leg block writes the same labels as the left block, so a file
					// holds one set of these rows whichever side was measured.
					r.Add("立脚大腿部水平面の角度が遊脚側に開く");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(3, -1, -2, (int)JointType.HipRight, (int)JointType.KneeRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//水平面での骨盤角度
					r.Clear();
					r.Add("水平面での骨盤角度");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(3, (int)JointType.SpineBase, -1, (int)JointType.HipLeft, (int)JointType.HipRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, true, false);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//前額面での骨盤角度
					r.Clear();
					r.Add("前額面での骨盤角度");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(1, (int)JointType.SpineBase, -1, (int)JointType.HipLeft, (int)JointType.HipRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//水平面での左右肩間の角度
					r.Clear();
					r.Add("水平面での左右肩間の角度");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(3, (int)JointType.SpineBase, -1, (int)JointType.ShoulderLeft, (int)JointType.ShoulderRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, true, false);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//前額面での左右肩間の角度
					r.Clear();
					r.Add("前額面での左右肩間の角度");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(1, (int)JointType.SpineBase, -1, (int)JointType.ShoulderLeft, (int)JointType.ShoulderRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//ニーアウト
					//(20度の位置で膝が上にある場合のニーアウトの角度算出)
					//（踵の後ろに撮影者に対して90度線を引いて考えて、90−左右の両肩と進行側の膝の角度
					double? kneeOutAngle = null;
					if (ret.bentSideKneePositionAt20.HasValue && ret.bentSideKneePositionAtMaximum.HasValue && ret.shoulderLeftPositionAtMaximum.HasValue && ret.shoulderRightPositionAtMaximum.HasValue)
					{
						// Mirror of the left formula: the shoulder arguments are swapped and the
						// direction is left-handed.
						kneeOutAngle = 90 - _3D_geometric.Calculate_HorizontalPlaneAngle(ret.bentSideKneePositionAt20.Value, ret.bentSideKneePositionAtMaximum.Value, ret.shoulderLeftPositionAtMaximum.Value, ret.shoulderRightPositionAtMaximum.Value, Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					}
					r.Clear();
					r.Add("ニーアウト");
					r.Add(kneeOutAngle.HasValue ? kneeOutAngle.Value.ToString("N3") : "");
					w.WriteRow(r);
					r.Clear();
					r.Add("ニーイン");
					r.Add(kneeOutAngle.HasValue ? (kneeOutAngle.Value * -1).ToString("N3") : "");
					w.WriteRow(r);

					//トゥーアウト
					double? toeOutAngle = null;
					if (ret.bentSideKneePositionAt20.HasValue && ret.bentSideKneePositionAtMaximum.HasValue && ret.bentSideAnklePositionAtMaximum.HasValue && ret.bentSideFootPositionAtMaximum.HasValue)
					{
						Vector3 kneePosition1 = ret.bentSideKneePositionAt20.Value;
						Vector3 kneePosition2 = ret.bentSideKneePositionAtMaximum.Value;
						if (kneePosition1.Z < kneePosition2.Z)
						{
							kneePosition1 = ret.bentSideKneePositionAtMaximum.Value;
							kneePosition2 = ret.bentSideKneePositionAt20.Value;
						}
						Vector3 anklePosition1 = ret.bentSideAnklePositionAtMaximum.Value;
						Vector3 anklePosition2 = ret.bentSideFootPositionAtMaximum.Value;
						if (anklePosition1.Z < anklePosition2.Z)
						{
							anklePosition1 = ret.bentSideFootPositionAtMaximum.Value;
							anklePosition2 = ret.bentSideAnklePositionAtMaximum.Value;
						}
						toeOutAngle = _3D_geometric.Calculate_HorizontalPlaneAngle(kneePosition1, kneePosition2, anklePosition1, anklePosition2, Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					}
					r.Clear();
					r.Add("トゥーアウト");
					r.Add(toeOutAngle.HasValue ? toeOutAngle.Value.ToString("N3") : "");
					w.WriteRow(r);
					r.Clear();
					r.Add("トゥーイン");
					r.Add(toeOutAngle.HasValue ? (toeOutAngle.Value * -1).ToString("N3") : "");
					w.WriteRow(r);
				}

				// Peak thigh angle of the pass. It stays 0 when no tracked frame produced a
				// positive angle.
				r.Clear();
				r.Add("遊脚大腿部の最大角度");
				val = ret.maxLegAngel;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				// Largest distance from each wrist to the hip on the same side, in skeleton units,
				// counted from the second frame onward.
				r.Clear();
				r.Add("立脚側の手が前後_左");
				val = ret.handLeft_MaxDistant;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("立脚側の手が前後_右");
				val = ret.handRight_MaxDistant ;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				// Largest distance of each shoulder from where it was in the first frame of the
				// range.
				r.Add("肩の最大移動距離_左");
				val = ret.shoulderLeft_MaxDistant;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("肩の最大移動距離_右");
				val = ret.shoulderRight_MaxDistant;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				// Largest trunk tilts from the SpineMid-to-SpineShoulder Euler angles. They are
				// split by sign into right/left and front/back, and each is kept as a positive
				// magnitude. These rows use N2 and pad three dash cells, unlike the single-value
				// rows.
				r.Add("体幹_前額面_最大右");
				val = ret.bodyTrunk_Coronal_MaxRight;
				r.Add(val.ToString("N2"));
				r.Add("－");
				r.Add("－");
				r.Add("－");
				w.WriteRow(r);

				r.Clear();
				r.Add("体幹_前額面_最大左");
				val = ret.bodyTrunk_Coronal_MaxLeft;
				r.Add(val.ToString("N2"));
				r.Add("－");
				r.Add("－");
				r.Add("－");
				w.WriteRow(r);

				r.Clear();
				r.Add("体幹_矢状面_最大前");
				val = ret.bodyTrunk_Sagital_MaxFront;
				r.Add(val.ToString("N2"));
				r.Add("－");
				r.Add("－");
				r.Add("－");
				w.WriteRow(r);

				r.Clear();
				r.Add("体幹_矢状面_最大後");
				val = ret.bodyTrunk_Sagital_MaxBack;
				r.Add(val.ToString("N2"));
				r.Add("－");
				r.Add("－");
				r.Add("－");
				w.WriteRow(r);

				r.Clear();
				// Shoulder Z offset behind SpineShoulder ×100, taken from the last frame read. It
				// is not a maximum, because the pass overwrites it on every frame.
				r.Add("右肩_前後_移動");
				val = ret.shoulderRight_Move;
				r.Add(val.ToString("N2"));
				r.Add("－");
				r.Add("－");
				r.Add("－");
				w.WriteRow(r);

				r.Clear();
				r.Add("左肩_前後_移動");
				val = ret.shoulderLeft_Move;
				r.Add(val.ToString("N2"));
				r.Add("－");
				r.Add("－");
				r.Add("－");
				w.WriteRow(r);

				r.Clear();
				// Largest increase of head Z over its first-frame value among frames with a thigh
				// angle above 10. It is 0 when the head was never farther back than at the start.
				r.Add("頭の後退距離");
				val = ret.head_BackwardMaxDistant;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				// Second pass, with depth correction. Its result replaces ret for all later rows,
				// is kept on the instance, and its peak frame becomes BestFrame. In this result
				// jointsValuesAt45 is the skeleton at the maximum angle, not the last frame at or
				// below 45.
				ret = GetCorrectedJointValues(path);
				correctedJointValues = ret;
				bestFrame = ret.maxLegAngelFrame;
				r.Clear();
				r.Add("体幹左右の傾き_遊脚側への傾き2");
				val = ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineShoulder).X - ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineBase).X;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("体幹左右の傾き_立脚側への傾き2");
				val = ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineShoulder).X - ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineBase).X;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("体幹前後の傾き2");
				val = ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineShoulder).Z - ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineBase).Z;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("肩の立脚側へのスウェイ2");
				// In this pass the ranges widen only on frames that set a new maximum angle. A
				// single such frame gives a span of 0.
				val = ret.shoulderX_Max - ret.shoulderX_Min;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("腰の立脚側へのスウェイ2");
				val = ret.hipX_Max - ret.hipX_Min;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("膝の立脚側へのスウェイ2");
				val = ret.kneeX_Max - ret.kneeX_Min;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("肩の前後の動き2");
				val = ret.spineShoulderZ_Max - ret.spineShoulderZ_Min;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("腰の前後の動き2");
				val = ret.spineBaseZ_Max - ret.spineBaseZ_Min;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				// The same calls as the first block, now fed by the corrected skeleton and the
				// corrected peak positions.
				if (side == Side.Left)
				{
					// 立脚側大腿部水平面の角度	
					r.Clear();
					r.Add("立脚大腿部水平面の角度が遊脚側に開く2");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(3, -1, -2, (int)JointType.HipLeft, (int)JointType.KneeLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//水平面での骨盤角度
					r.Clear();
					r.Add("水平面での骨盤角度2");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(3, -1, (int)JointType.SpineBase, (int)JointType.HipRight, (int)JointType.HipLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, true, false);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//前額面での骨盤角度
					r.Clear();
					r.Add("前額面での骨盤角度2");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(1, -1, (int)JointType.SpineBase, (int)JointType.HipRight, (int)JointType.HipLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//水平面での左右肩間の角度
					r.Clear();
					r.Add("水平面での左右肩間の角度2");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(3, -1, (int)JointType.SpineBase, (int)JointType.ShoulderRight, (int)JointType.ShoulderLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, true, false);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//前額面での左右肩間の角度
					r.Clear();
					r.Add("前額面での左右肩間の角度2");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(1, -1, (int)JointType.SpineBase, (int)JointType.ShoulderRight, (int)JointType.ShoulderLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//ニーアウト
					//(20度の位置で膝が上にある場合のニーアウトの角度算出)
					//（踵の後ろに撮影者に対して90度線を引いて考えて、90−左右の両肩と進行側の膝の角度
					double? kneeOutAngle = null;
					if (ret.bentSideKneePositionAt20.HasValue && ret.bentSideKneePositionAtMaximum.HasValue && ret.shoulderLeftPositionAtMaximum.HasValue && ret.shoulderRightPositionAtMaximum.HasValue)
					{
						kneeOutAngle = 90 - _3D_geometric.Calculate_HorizontalPlaneAngle(ret.bentSideKneePositionAt20.Value, ret.bentSideKneePositionAtMaximum.Value, ret.shoulderRightPositionAtMaximum.Value, ret.shoulderLeftPositionAtMaximum.Value, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					}
					r.Clear();
					r.Add("ニーアウト2");
					r.Add(kneeOutAngle.HasValue ? kneeOutAngle.Value.ToString("N3") : "");
					w.WriteRow(r);
					r.Clear();
					r.Add("ニーイン2");
					r.Add(kneeOutAngle.HasValue ? (kneeOutAngle.Value * -1).ToString("N3") : "");
					w.WriteRow(r);

					//トゥーアウト
					double? toeOutAngle = null;
					if (ret.bentSideKneePositionAt20.HasValue && ret.bentSideKneePositionAtMaximum.HasValue && ret.bentSideAnklePositionAtMaximum.HasValue && ret.bentSideFootPositionAtMaximum.HasValue)
					{
						Vector3 kneePosition1 = ret.bentSideKneePositionAt20.Value;
						Vector3 kneePosition2 = ret.bentSideKneePositionAtMaximum.Value;
						if (kneePosition1.Z < kneePosition2.Z)
						{
							kneePosition1 = ret.bentSideKneePositionAtMaximum.Value;
							kneePosition2 = ret.bentSideKneePositionAt20.Value;
						}
						Vector3 anklePosition1 = ret.bentSideAnklePositionAtMaximum.Value;
						Vector3 anklePosition2 = ret.bentSideFootPositionAtMaximum.Value;
						if (anklePosition1.Z < anklePosition2.Z)
						{
							anklePosition1 = ret.bentSideFootPositionAtMaximum.Value;
							anklePosition2 = ret.bentSideAnklePositionAtMaximum.Value;
						}
						toeOutAngle = _3D_geometric.Calculate_HorizontalPlaneAngle(kneePosition1, kneePosition2, anklePosition1, anklePosition2, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					}
					r.Clear();
					r.Add("トゥーアウト2");
					r.Add(toeOutAngle.HasValue ? toeOutAngle.Value.ToString("N3") : "");
					w.WriteRow(r);
					r.Clear();
					r.Add("トゥーイン2");
					r.Add(toeOutAngle.HasValue ? (toeOutAngle.Value * -1).ToString("N3") : "");
					w.WriteRow(r);
				}

				else
				{
					// 遊脚側大腿部水平面の角度
					r.Clear();
					r.Add("立脚大腿部水平面の角度が遊脚側に開く2");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(3, -1, -2, (int)JointType.HipRight, (int)JointType.KneeRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//水平面での骨盤角度
					r.Clear();
					r.Add("水平面での骨盤角度2");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(3, (int)JointType.SpineBase, -1, (int)JointType.HipLeft, (int)JointType.HipRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, true, false);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//前額面での骨盤角度
					r.Clear();
					r.Add("前額面での骨盤角度2");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(1, (int)JointType.SpineBase, -1, (int)JointType.HipLeft, (int)JointType.HipRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//水平面での左右肩間の角度
					r.Clear();
					r.Add("水平面での左右肩間の角度2");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(3, (int)JointType.SpineBase, -1, (int)JointType.ShoulderLeft, (int)JointType.ShoulderRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, true, false);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//前額面での左右肩間の角度
					r.Clear();
					r.Add("前額面での左右肩間の角度2");
					val = ret.jointsValuesAt45.DrawCompareBonesOnPlane(1, (int)JointType.SpineBase, -1, (int)JointType.ShoulderLeft, (int)JointType.ShoulderRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//ニーアウト
					//(20度の位置で膝が上にある場合のニーアウトの角度算出)
					//（踵の後ろに撮影者に対して90度線を引いて考えて、90−左右の両肩と進行側の膝の角度
					double? kneeOutAngle = null;
					if (ret.bentSideKneePositionAt20.HasValue && ret.bentSideKneePositionAtMaximum.HasValue && ret.shoulderLeftPositionAtMaximum.HasValue && ret.shoulderRightPositionAtMaximum.HasValue)
					{
						kneeOutAngle = 90 - _3D_geometric.Calculate_HorizontalPlaneAngle(ret.bentSideKneePositionAt20.Value, ret.bentSideKneePositionAtMaximum.Value, ret.shoulderLeftPositionAtMaximum.Value, ret.shoulderRightPositionAtMaximum.Value, Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					}
					r.Clear();
					r.Add("ニーアウト2");
					r.Add(kneeOutAngle.HasValue ? kneeOutAngle.Value.ToString("N3") : "");
					w.WriteRow(r);
					r.Clear();
					r.Add("ニーイン2");
					r.Add(kneeOutAngle.HasValue ? (kneeOutAngle.Value * -1).ToString("N3") : "");
					w.WriteRow(r);

					//トゥーアウト
					double? toeOutAngle = null;
					if (ret.bentSideKneePositionAt20.HasValue && ret.bentSideKneePositionAtMaximum.HasValue && ret.bentSideAnklePositionAtMaximum.HasValue && ret.bentSideFootPositionAtMaximum.HasValue)
					{
						Vector3 kneePosition1 = ret.bentSideKneePositionAt20.Value;
						Vector3 kneePosition2 = ret.bentSideKneePositionAtMaximum.Value;
						if (kneePosition1.Z < kneePosition2.Z)
						{
							kneePosition1 = ret.bentSideKneePositionAtMaximum.Value;
							kneePosition2 = ret.bentSideKneePositionAt20.Value;
						}
						Vector3 anklePosition1 = ret.bentSideAnklePositionAtMaximum.Value;
						Vector3 anklePosition2 = ret.bentSideFootPositionAtMaximum.Value;
						if (anklePosition1.Z < anklePosition2.Z)
						{
							anklePosition1 = ret.bentSideFootPositionAtMaximum.Value;
							anklePosition2 = ret.bentSideAnklePositionAtMaximum.Value;
						}
						toeOutAngle = _3D_geometric.Calculate_HorizontalPlaneAngle(kneePosition1, kneePosition2, anklePosition1, anklePosition2, Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					}
					r.Clear();
					r.Add("トゥーアウト2");
					r.Add(toeOutAngle.HasValue ? toeOutAngle.Value.ToString("N3") : "");
					w.WriteRow(r);
					r.Clear();
					r.Add("トゥーイン2");
					r.Add(toeOutAngle.HasValue ? (toeOutAngle.Value * -1).ToString("N3") : "");
					w.WriteRow(r);
				}

				// Here the angle is the sagittal angle between straight down and the hip-to-knee
				// line of the corrected skeleton, so it can differ from the first block's value.
				r.Clear();
				r.Add("遊脚大腿部の最大角度2");
				val = ret.maxLegAngel;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("立脚側の手が前後_左2");
				val = ret.handLeft_MaxDistant;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("立脚側の手が前後_右2");
				val = ret.handRight_MaxDistant;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("肩の最大移動距離_左2");
				val = ret.shoulderLeft_MaxDistant;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("肩の最大移動距離_右2");
				val = ret.shoulderRight_MaxDistant;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("体幹_前額面_最大右2");
				val = ret.bodyTrunk_Coronal_MaxRight;
				r.Add(val.ToString("N2"));
				r.Add("－");
				r.Add("－");
				r.Add("－");
				w.WriteRow(r);

				r.Clear();
				r.Add("体幹_前額面_最大左2");
				val = ret.bodyTrunk_Coronal_MaxLeft;
				r.Add(val.ToString("N2"));
				r.Add("－");
				r.Add("－");
				r.Add("－");
				w.WriteRow(r);

				r.Clear();
				r.Add("体幹_矢状面_最大前2");
				val = ret.bodyTrunk_Sagital_MaxFront;
				r.Add(val.ToString("N2"));
				r.Add("－");
				r.Add("－");
				r.Add("－");
				w.WriteRow(r);

				r.Clear();
				r.Add("体幹_矢状面_最大後2");
				val = ret.bodyTrunk_Sagital_MaxBack;
				r.Add(val.ToString("N2"));
				r.Add("－");
				r.Add("－");
				r.Add("－");
				w.WriteRow(r);

				r.Clear();
				r.Add("右肩_前後_移動2");
				val = ret.shoulderRight_Move;
				r.Add(val.ToString("N2"));
				r.Add("－");
				r.Add("－");
				r.Add("－");
				w.WriteRow(r);

				r.Clear();
				r.Add("左肩_前後_移動2");
				val = ret.shoulderLeft_Move;
				r.Add(val.ToString("N2"));
				r.Add("－");
				r.Add("－");
				r.Add("－");
				w.WriteRow(r);

				r.Clear();
				r.Add("頭の後退距離2");
				val = ret.head_BackwardMaxDistant;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				// Third block: each value is recomputed as an angle from the corrected result,
				// measured against a fixed axis or against the first frame rather than as a
				// coordinate difference.
				r.Clear();
				r.Add("体幹左右の傾き_遊脚側への傾き3");
				if (side == Side.Left)
				{
					// Frontal-plane angle between the upward unit vector and the
					// SpineBase-to-SpineShoulder line at the peak frame. The direction argument is
					// right-handed for a raised left leg.
					val = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineBase), ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineShoulder), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
				}
				else
				{
					val = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineBase), ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineShoulder), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
				}
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("体幹左右の傾き_立脚側への傾き3");
				// Uses the same vectors as the row above, with the direction argument swapped for
				// each side.
				if (side == Side.Left)
				{
					val = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineBase), ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineShoulder), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
				}
				else
				{
					val = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineBase), ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineShoulder), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
				}
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("体幹前後の傾き3");
				// Sagittal-plane angle between vertical and the trunk line, left-handed for both
				// sides.
				val = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineBase), ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineShoulder), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				r.Add("肩の立脚側へのスウェイ3");
				// Sway as an angle at the stance ankle of the first frame, in the frontal plane.
				// It is measured between ankle-to-shoulder in the first frame and
				// ankle-to-shoulder at the peak. For a raised left leg the stance side is right.
				if (side == Side.Left)
				{
					Vector3 stanceAnklePosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.AnkleRight);
					Vector3 shoulderPosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.ShoulderRight);
					Vector3 shoulderPosition = ret.jointsValuesAt45.GetPositionSphere((int)JointType.ShoulderRight);
					val = _3D_geometric.Caluculate_FrontalPlaneAngle(stanceAnklePosition1, shoulderPosition1, stanceAnklePosition1, shoulderPosition, Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
				}
				else
				{
					Vector3 stanceAnklePosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.AnkleLeft);
					Vector3 shoulderPosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.ShoulderLeft);
					Vector3 shoulderPosition = ret.jointsValuesAt45.GetPositionSphere((int)JointType.ShoulderLeft);
					val = _3D_geometric.Caluculate_FrontalPlaneAngle(stanceAnklePosition1, shoulderPosition1, stanceAnklePosition1, shoulderPosition, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
				}
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				// The same construction with the stance-side hip in place of the shoulder.
				r.Add("腰の立脚側へのスウェイ3");
				if (side == Side.Left)
				{
					Vector3 stanceAnklePosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.AnkleRight);
					Vector3 hipPosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.HipRight);
					Vector3 hipPosition = ret.jointsValuesAt45.GetPositionSphere((int)JointType.HipRight);
					val = _3D_geometric.Caluculate_FrontalPlaneAngle(stanceAnklePosition1, hipPosition1, stanceAnklePosition1, hipPosition, Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
				}
				else
				{
					Vector3 stanceAnklePosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.AnkleLeft);
					Vector3 hipPosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.HipLeft);
					Vector3 hipPosition = ret.jointsValuesAt45.GetPositionSphere((int)JointType.HipLeft);
					val = _3D_geometric.Caluculate_FrontalPlaneAngle(stanceAnklePosition1, hipPosition1, stanceAnklePosition1, hipPosition, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
				}
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				// The same construction again with the stance-side knee.
				r.Add("膝の立脚側へのスウェイ3");
				if (side == Side.Left)
				{
					Vector3 stanceAnklePosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.AnkleRight);
					Vector3 kneePosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.KneeRight);
					Vector3 kneePosition = ret.jointsValuesAt45.GetPositionSphere((int)JointType.KneeRight);
					val = _3D_geometric.Caluculate_FrontalPlaneAngle(stanceAnklePosition1, kneePosition1, stanceAnklePosition1, kneePosition, Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
				}
				else
				{
					Vector3 stanceAnklePosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.AnkleLeft);
					Vector3 kneePosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.KneeLeft);
					Vector3 kneePosition = ret.jointsValuesAt45.GetPositionSphere((int)JointType.KneeLeft);
					val = _3D_geometric.Caluculate_FrontalPlaneAngle(stanceAnklePosition1, kneePosition1, stanceAnklePosition1, kneePosition, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
				}
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				// Forward-backward movement as a sagittal-plane angle at the first-frame stance
				// ankle, between SpineShoulder in the first frame and at the peak. Both sides use
				// right-handed direction.
				r.Add("肩の前後の動き3");
				if (side == Side.Left)
				{
					Vector3 stanceAnklePosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.AnkleRight);
					Vector3 spineShoulderPosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.SpineShoulder);
					Vector3 spineShoulderPosition = ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineShoulder);
					val = _3D_geometric.Caluculate_SagittalPlaneAngle(stanceAnklePosition1, spineShoulderPosition1, stanceAnklePosition1, spineShoulderPosition, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
				}
				else
				{
					Vector3 stanceAnklePosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.AnkleLeft);
					Vector3 spineShoulderPosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.SpineShoulder);
					Vector3 spineShoulderPosition = ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineShoulder);
					val = _3D_geometric.Caluculate_SagittalPlaneAngle(stanceAnklePosition1, spineShoulderPosition1, stanceAnklePosition1, spineShoulderPosition, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
				}
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				r.Clear();
				// The same construction with SpineBase.
				r.Add("腰の前後の動き3");
				if (side == Side.Left)
				{
					Vector3 stanceAnklePosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.AnkleRight);
					Vector3 spineBasePosition = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.SpineBase);
					Vector3 spineBasePosition2 = ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineBase);
					val = _3D_geometric.Caluculate_SagittalPlaneAngle(stanceAnklePosition1, spineBasePosition, stanceAnklePosition1, spineBasePosition2, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
				}
				else
				{
					Vector3 stanceAnklePosition1 = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.AnkleLeft);
					Vector3 spineBasePosition = ret.jointsValuesAtFirst.GetPositionSphere((int)JointType.SpineBase);
					Vector3 spineBasePosition2 = ret.jointsValuesAt45.GetPositionSphere((int)JointType.SpineBase);
					val = _3D_geometric.Caluculate_SagittalPlaneAngle(stanceAnklePosition1, spineBasePosition, stanceAnklePosition1, spineBasePosition2, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
				}
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				// Thigh, pelvis and shoulder lines are measured against fixed axes through
				// _3D_geometric instead of through DrawCompareBonesOnPlane.
				if (side == Side.Left)
				{
					// 立脚側大腿部水平面の角度	
					r.Clear();
					r.Add("立脚大腿部水平面の角度が遊脚側に開く3");
					// Angle in the horizontal plane between the −Z axis and the raised hip-to-knee
					// line.
					val = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0f, 0f, 0f), new Vector3(0, 0, -1), ret.jointsValuesAt45.GetPositionSphere((int)JointType.HipLeft), ret.jointsValuesAt45.GetPositionSphere((int)JointType.KneeLeft), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//水平面での骨盤角度
					r.Clear();
					r.Add("水平面での骨盤角度3");
					// Pelvis line from right hip to left hip, measured against −X. The right-leg
					// branch uses left-to-right against +X with the other direction.
					val = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0f, 0f, 0f), new Vector3(-1, 0, 0), ret.jointsValuesAt45.GetPositionSphere((int)JointType.HipRight), ret.jointsValuesAt45.GetPositionSphere((int)JointType.HipLeft), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//前額面での骨盤角度
					r.Clear();
					r.Add("前額面での骨盤角度3");
					val = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0f, 0f, 0f), new Vector3(-1, 0, 0), ret.jointsValuesAt45.GetPositionSphere((int)JointType.HipRight), ret.jointsValuesAt45.GetPositionSphere((int)JointType.HipLeft), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//水平面での左右肩間の角度
					r.Clear();
					r.Add("水平面での左右肩間の角度3");
					val = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0f, 0f, 0f), new Vector3(-1, 0, 0), ret.jointsValuesAt45.GetPositionSphere((int)JointType.ShoulderRight), ret.jointsValuesAt45.GetPositionSphere((int)JointType.ShoulderLeft), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//前額面での左右肩間の角度
					r.Clear();
					r.Add("前額面での左右肩間の角度3");
					val = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0f, 0f, 0f), new Vector3(-1, 0, 0), ret.jointsValuesAt45.GetPositionSphere((int)JointType.ShoulderRight), ret.jointsValuesAt45.GetPositionSphere((int)JointType.ShoulderLeft), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//ニーアウト
					//(20度の位置で膝が上にある場合のニーアウトの角度算出)
					//（踵の後ろに撮影者に対して90度線を引いて考えて、90−左右の両肩と進行側の膝の角度
					double? kneeOutAngle = null;
					if (ret.bentSideKneePositionAt20.HasValue && ret.bentSideKneePositionAtMaximum.HasValue && ret.shoulderLeftPositionAtMaximum.HasValue && ret.shoulderRightPositionAtMaximum.HasValue)
					{
						// Knee-out and toe-out use the same formulas as the earlier blocks and are
						// labelled with suffix 3.
						kneeOutAngle = 90 - _3D_geometric.Calculate_HorizontalPlaneAngle(ret.bentSideKneePositionAt20.Value, ret.bentSideKneePositionAtMaximum.Value, ret.shoulderRightPositionAtMaximum.Value, ret.shoulderLeftPositionAtMaximum.Value, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					}
					r.Clear();
					r.Add("ニーアウト3");
					r.Add(kneeOutAngle.HasValue ? kneeOutAngle.Value.ToString("N3") : "");
					w.WriteRow(r);
					r.Clear();
					r.Add("ニーイン3");
					r.Add(kneeOutAngle.HasValue ? (kneeOutAngle.Value * -1).ToString("N3") : "");
					w.WriteRow(r);

					//トゥーアウト
					double? toeOutAngle = null;
					if (ret.bentSideKneePositionAt20.HasValue && ret.bentSideKneePositionAtMaximum.HasValue && ret.bentSideAnklePositionAtMaximum.HasValue && ret.bentSideFootPositionAtMaximum.HasValue)
					{
						Vector3 kneePosition1 = ret.bentSideKneePositionAt20.Value;
						Vector3 kneePosition2 = ret.bentSideKneePositionAtMaximum.Value;
						if (kneePosition1.Z < kneePosition2.Z)
						{
							kneePosition1 = ret.bentSideKneePositionAtMaximum.Value;
							kneePosition2 = ret.bentSideKneePositionAt20.Value;
						}
						Vector3 anklePosition1 = ret.bentSideAnklePositionAtMaximum.Value;
						Vector3 anklePosition2 = ret.bentSideFootPositionAtMaximum.Value;
						if (anklePosition1.Z < anklePosition2.Z)
						{
							anklePosition1 = ret.bentSideFootPositionAtMaximum.Value;
							anklePosition2 = ret.bentSideAnklePositionAtMaximum.Value;
						}
						toeOutAngle = _3D_geometric.Calculate_HorizontalPlaneAngle(kneePosition1, kneePosition2, anklePosition1, anklePosition2, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					}
					r.Clear();
					r.Add("トゥーアウト3");
					r.Add(toeOutAngle.HasValue ? toeOutAngle.Value.ToString("N3") : "");
					w.WriteRow(r);
					r.Clear();
					r.Add("トゥーイン3");
					r.Add(toeOutAngle.HasValue ? (toeOutAngle.Value * -1).ToString("N3") : "");
					w.WriteRow(r);
				}

				else
				{
					// 遊脚側大腿部水平面の角度
					r.Clear();
					r.Add("立脚大腿部水平面の角度が遊脚側に開く3");
					val = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0f, 0f, 0f), new Vector3(0, 0, -1), ret.jointsValuesAt45.GetPositionSphere((int)JointType.HipRight), ret.jointsValuesAt45.GetPositionSphere((int)JointType.KneeRight), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//水平面での骨盤角度
					r.Clear();
					r.Add("水平面での骨盤角度3");
					val = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0f, 0f, 0f), new Vector3(1, 0, 0), ret.jointsValuesAt45.GetPositionSphere((int)JointType.HipLeft), ret.jointsValuesAt45.GetPositionSphere((int)JointType.HipRight), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//前額面での骨盤角度
					r.Clear();
					r.Add("前額面での骨盤角度3");
					val = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0f, 0f, 0f), new Vector3(1, 0, 0), ret.jointsValuesAt45.GetPositionSphere((int)JointType.HipLeft), ret.jointsValuesAt45.GetPositionSphere((int)JointType.HipRight), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//水平面での左右肩間の角度
					r.Clear();
					r.Add("水平面での左右肩間の角度3");
					val = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0f, 0f, 0f), new Vector3(1, 0, 0), ret.jointsValuesAt45.GetPositionSphere((int)JointType.ShoulderLeft), ret.jointsValuesAt45.GetPositionSphere((int)JointType.ShoulderRight), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//前額面での左右肩間の角度
					r.Clear();
					r.Add("前額面での左右肩間の角度3");
					val = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0f, 0f, 0f), new Vector3(1, 0, 0), ret.jointsValuesAt45.GetPositionSphere((int)JointType.ShoulderLeft), ret.jointsValuesAt45.GetPositionSphere((int)JointType.ShoulderRight), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					r.Add(val.ToString("N3"));
					w.WriteRow(r);

					//ニーアウト
					//(20度の位置で膝が上にある場合のニーアウトの角度算出)
					//（踵の後ろに撮影者に対して90度線を引いて考えて、90−左右の両肩と進行側の膝の角度
					double? kneeOutAngle = null;
					if (ret.bentSideKneePositionAt20.HasValue && ret.bentSideKneePositionAtMaximum.HasValue && ret.shoulderLeftPositionAtMaximum.HasValue && ret.shoulderRightPositionAtMaximum.HasValue)
					{
						kneeOutAngle = 90 - _3D_geometric.Calculate_HorizontalPlaneAngle(ret.bentSideKneePositionAt20.Value, ret.bentSideKneePositionAtMaximum.Value, ret.shoulderLeftPositionAtMaximum.Value, ret.shoulderRightPositionAtMaximum.Value, Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					}
					r.Clear();
					r.Add("ニーアウト3");
					r.Add(kneeOutAngle.HasValue ? kneeOutAngle.Value.ToString("N3") : "");
					w.WriteRow(r);
					r.Clear();
					r.Add("ニーイン3");
					r.Add(kneeOutAngle.HasValue ? (kneeOutAngle.Value * -1).ToString("N3") : "");
					w.WriteRow(r);

					//トゥーアウト
					double? toeOutAngle = null;
					if (ret.bentSideKneePositionAt20.HasValue && ret.bentSideKneePositionAtMaximum.HasValue && ret.bentSideAnklePositionAtMaximum.HasValue && ret.bentSideFootPositionAtMaximum.HasValue)
					{
						Vector3 kneePosition1 = ret.bentSideKneePositionAt20.Value;
						Vector3 kneePosition2 = ret.bentSideKneePositionAtMaximum.Value;
						if (kneePosition1.Z < kneePosition2.Z)
						{
							kneePosition1 = ret.bentSideKneePositionAtMaximum.Value;
							kneePosition2 = ret.bentSideKneePositionAt20.Value;
						}
						Vector3 anklePosition1 = ret.bentSideAnklePositionAtMaximum.Value;
						Vector3 anklePosition2 = ret.bentSideFootPositionAtMaximum.Value;
						if (anklePosition1.Z < anklePosition2.Z)
						{
							anklePosition1 = ret.bentSideFootPositionAtMaximum.Value;
							anklePosition2 = ret.bentSideAnklePositionAtMaximum.Value;
						}
						toeOutAngle = _3D_geometric.Calculate_HorizontalPlaneAngle(kneePosition1, kneePosition2, anklePosition1, anklePosition2, Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					}
					r.Clear();
					r.Add("トゥーアウト3");
					r.Add(toeOutAngle.HasValue ? toeOutAngle.Value.ToString("N3") : "");
					w.WriteRow(r);
					r.Clear();
					r.Add("トゥーイン3");
					r.Add(toeOutAngle.HasValue ? (toeOutAngle.Value * -1).ToString("N3") : "");
					w.WriteRow(r);
				}

				// The same corrected peak angle as the row with suffix 2.
				r.Clear();
				r.Add("遊脚大腿部の最大角度3");
				val = ret.maxLegAngel;
				r.Add(val.ToString("N3"));
				w.WriteRow(r);

				// 結果ファイルから繰り返し呼び出しされるので、日付が格納されているファイルから、実施者の身長を取得する
				double? patientHeight = CourseResult.CourseResult_所作美ROM_Helper.GetPatientHeightInMeters(Directory.GetParent(path).FullName);

				// Distances are scaled as value × 10 ÷ height in metres, with the height read from
				// the recording folder's parent. Without a height, each cell holds a dash.
				// Example: 3.4 units with a height of 1.70 gives 20.000.
				r.Clear();
				r.Add("立脚側の手が前後_左3");
				if (patientHeight != null)
				{
					val = ret.handLeft_MaxDistant * 10 / patientHeight.Value;
					r.Add(val.ToString("N3"));
				}
				else
				{
					r.Add("-");
				}
				w.WriteRow(r);

				r.Clear();
				r.Add("立脚側の手が前後_右3");
				if (patientHeight != null)
				{
					val = ret.handRight_MaxDistant * 10 / patientHeight.Value;
					r.Add(val.ToString("N3"));
				}
				else
				{
					r.Add("-");
				}
				w.WriteRow(r);

				r.Clear();
				r.Add("肩の最大移動距離_左3");
				if (patientHeight != null)
				{
					val = ret.shoulderLeft_MaxDistant * 10 / patientHeight.Value;
					r.Add(val.ToString("N3"));
				}
				else
				{
					r.Add("-");
				}
				w.WriteRow(r);

				r.Clear();
				r.Add("肩の最大移動距離_右3");
				if (patientHeight != null)
				{
					val = ret.shoulderRight_MaxDistant * 10 / patientHeight.Value;
					r.Add(val.ToString("N3"));
				}
				else
				{
					r.Add("-");
				}
				w.WriteRow(r);

				r.Clear();
				r.Add("頭の後退距離3");
				if (patientHeight != null)
				{
					// Head retreat gets the same height scaling and dash fallback.
					val = ret.head_BackwardMaxDistant * 10 / patientHeight.Value;
					r.Add(val.ToString("N3"));
				}
				else
				{
					r.Add("-");
				}
				w.WriteRow(r);


			}
			catch (Exception ex)
			{
				// Logged at Normal level and not rethrown. Rows written before the failure remain
				// in the file.
				LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
			}
			finally
			{
				// Closes and disposes the writer whether or not all the rows were written.
				if (w != null) { w.Close(); w.Dispose(); w = null; }
			}
			#endregion
		}
		/// <summary>
		/// Result of one replay pass, used by both passes. It holds the peak angle and frame, the
		/// captured skeletons and the running extremes. It also holds nullable positions captured
		/// at 20 degrees and at the peak, and the diagnostic points A to F of the corrected pass.
		/// </summary>
		private class GetJointValuesAt45_Return
		{
			/// <summary>
			/// Starts at 0, so only angles above 0 can become the maximum.
			/// </summary>
			public double maxLegAngel = 0;
			/// <summary>
			/// Only the corrected pass replaces this with its first frame; in the raw pass it stays
			/// an empty list.
			/// </summary>
			public SpheresList jointsValuesAtFirst = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
			/// <summary>
			/// In the raw pass it is filled by copying the last tracked frame at or below 45
			/// degrees. In the corrected pass it is replaced by the skeleton of the frame with the
			/// largest angle.
			/// </summary>
			public SpheresList jointsValuesAt45 = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
			/// <summary>
			/// -1 until a frame sets a maximum; only the corrected pass assigns it.
			/// </summary>
			public int maxLegAngelFrame = -1;

			/// <summary>
			/// Running maxima of shoulder displacement and wrist-to-hip distance, starting at 0.
			/// </summary>
			public double shoulderLeft_MaxDistant = 0;
			public double shoulderRight_MaxDistant = 0;
			public double handLeft_MaxDistant = 0;
			public double handRight_MaxDistant = 0;

			/// <summary>
			/// Sentinels for running min/max. The first qualifying frame overwrites both through
			/// the init flag, so they survive only when no frame qualifies.
			/// </summary>
			public double shoulderX_Min = 32000;
			public double shoulderX_Max = -32000;
			public double hipX_Min = 32000;
			public double hipX_Max = -32000;
			public double kneeX_Min = 32000;
			public double kneeX_Max = -32000;

			public double spineShoulderZ_Min = 32000;
			public double spineShoulderZ_Max = -32000;
			public double spineBaseZ_Min = 32000;
			public double spineBaseZ_Max = -32000;

			/// <summary>
			/// Null until captured, so RecordMaxScore can leave cells empty for a pose that never
			/// happened.
			/// </summary>
			public Vector3? bentSideKneePositionAt20;
			public Vector3? bentSideKneePositionAtMaximum;
			public Vector3? bentSideAnklePositionAtMaximum;
			public Vector3? bentSideFootPositionAtMaximum;
			/// <summary>
			/// Filled only by the corrected pass's final foot correction, in skeleton units.
			/// </summary>
			public Vector3? bentSideToePositionAtMaximum;
			public Vector3? stanceSideAnklePositionAtMaximum;
			public Vector3? stanceSideFootPositionAtMaximum;
			public Vector3? shoulderRightPositionAtMaximum;
			public Vector3? shoulderLeftPositionAtMaximum;

			/// <summary>
			/// Default 0; it grows only through Math.Max with positive head movements.
			/// </summary>
			public double head_BackwardMaxDistant;

			/// <summary>
			/// Per-frame knee-correction points copied from the peak frame, all in skeleton units
			/// and null where that step did not run. A is the bisector target, B the nearest depth
			/// point, C the corrected knee, D the shin centre, E the knee centre and F the ankle
			/// centre.
			/// </summary>
			public Vector3? pointA;
			public Vector3? pointB;
			public Vector3? pointC;
			public Vector3? pointD;
			public Vector3? pointE;
			public Vector3? pointF;  //補間状態の明示用

			/// <summary>
			/// Magnitudes of the largest trunk Euler angles on each side of zero, filled by the raw
			/// pass.
			/// </summary>
			public double bodyTrunk_Coronal_MaxRight;
			public double bodyTrunk_Coronal_MaxLeft;
			public double bodyTrunk_Sagital_MaxFront;
			public double bodyTrunk_Sagital_MaxBack;
			/// <summary>
			/// Shoulder offsets behind SpineShoulder in Z, ×100, from the last frame read.
			/// </summary>
			public double shoulderLeft_Move;
			public double shoulderRight_Move;

		}
		/// <summary>
		/// Raw pass. It reads each frame of the stored start-end range into one reused SpheresList
		/// and keeps running extremes. Trunk angles and shoulder offsets use every frame. Leg
		/// measures use only frames where the raised hip and knee are both tracked.
		/// </summary>
		private GetJointValuesAt45_Return GetJointValuesAt45(string path)
		{
			// Becomes true on the first tracked frame at or below 45 degrees, which seeds all X
			// and Z ranges.
			bool init = false;
			SpheresList sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
			GetJointValuesAt45_Return ret = new GetJointValuesAt45_Return();
			#region ファイル開く
			long playTime1 = 0;
			long playTimeOld1 = 0;
			TimeSpan liveTime = TimeSpan.Zero;
			// Overwritten by each GetFrame call and passed to Charge_NewJointsValues along with
			// the joints.
			Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
			ushort elevationAngle = 0;
			List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
			List<HandState> leftHandState = new List<HandState>();
			List<HandState> rightHandState = new List<HandState>();
			List<IReadOnlyDictionary<JointType, JointOrientation>> jointsOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

			FileStream playFile = null;
			// Byte offset of each frame in the body file, filled when the file is opened and
			// indexed by frame number for seeking.
			List<long> pointer = new List<long>();
			long startFrame = 0;
			long endFrame = 0;

			try
			{
				Vector3 shoulderLeftPositionFirst = new Vector3(0);
				Vector3 shoulderRightPositionFirst = new Vector3(0);
				Vector3 headPositionFirst = new Vector3(0);

				#region 再生開始 
				// The body file name embeds the first 21 characters of the recording folder's
				// name. A shorter folder name throws here, and the pass logs it and returns an
				// empty result.
				string Play_Kinect_Body_string = path.Substring(path.LastIndexOf('\\') + 1, 21);
				string Play_Kinect_Body = Path.Combine(path, "Kinect-Body-" + Play_Kinect_Body_string + ".kb");
				byte PlayBodyFileVersion = 0;
				// Opens the file, fills pointer and the format version, and returns the frame
				// count used as the end when no range is stored.
				long PlayFrameCount = BodyFile.PlayFileGeneric_Open(Play_Kinect_Body, ref playFile, ref pointer, ref PlayBodyFileVersion);

				//開始終了フレーム
				FileStateSave fileStateData1 = new FileStateSave(path + "\\FileState.info");
				// A stored range is used only when both ends are non-negative; otherwise the file
				// is read from frame 0 to the frame count.
				if (fileStateData1.fileStateInfo.Start_Frame >= 0 && fileStateData1.fileStateInfo.End_Frame >= 0)
				{
					startFrame = fileStateData1.fileStateInfo.Start_Frame;
					endFrame = fileStateData1.fileStateInfo.End_Frame;
				}
				else { startFrame = 0; endFrame = PlayFrameCount; }
				#endregion

				short newPlayID1 = 0;

				// True only for the first frame, which sets the baselines instead of being
				// measured against them.
				bool loopSkip = true;

				// The end frame is inclusive.
				for (long frame = startFrame; frame <= endFrame; frame++)
				{
					// Each frame is read after an absolute seek, so a read does not depend on
					// where the previous read left the stream.
					playFile.Seek(pointer[(int)frame], SeekOrigin.Begin);
					BodyFile.PlayFileGeneric_GetFrame(PlayBodyFileVersion, playFile, ref playTime1, ref playTimeOld1, ref liveTime, ref floorClipPlane, ref elevationAngle, joints, leftHandState, rightHandState, jointsOrientations);
					// Chooses which tracked body in the frame this view uses before the spheres
					// are filled.
					newPlayID1 = KinectDrive.CalculateBodyID(typeScreen, joints);

					MeasureHelper.Charge_NewJointsValues(ref sphereList, floorClipPlane, joints, leftHandState, rightHandState, newPlayID1);

					if (loopSkip)
					{
						shoulderLeftPositionFirst = sphereList.GetPositionSphere((int)JointType.ShoulderLeft);
						shoulderRightPositionFirst = sphereList.GetPositionSphere((int)JointType.ShoulderRight);
						headPositionFirst = sphereList.GetPositionSphere((int)JointType.Head);

						loopSkip = false;
					}
					else
					{
						// Distance of each shoulder from its first-frame position; only the
						// largest is kept.
						double temp1 = sphereList.CheckDistant_SphereToPoint((int)JointType.ShoulderLeft, shoulderLeftPositionFirst.X, shoulderLeftPositionFirst.Y, shoulderLeftPositionFirst.Z);
						if (temp1 > ret.shoulderLeft_MaxDistant)
						{
							ret.shoulderLeft_MaxDistant = temp1;
						}

						temp1 = sphereList.CheckDistant_SphereToPoint((int)JointType.ShoulderRight, shoulderRightPositionFirst.X, shoulderRightPositionFirst.Y, shoulderRightPositionFirst.Z);
						if (temp1 > ret.shoulderRight_MaxDistant)
						{
							ret.shoulderRight_MaxDistant = temp1;
						}

						// Distance from wrist to hip on the same side, computed for both hands
						// whichever leg is raised.
						temp1 = sphereList.CheckDistant((int)JointType.HipLeft, (int)JointType.WristLeft);
						if (temp1 > ret.handLeft_MaxDistant)
						{
							ret.handLeft_MaxDistant = temp1;
						}

						temp1 = sphereList.CheckDistant((int)JointType.HipRight, (int)JointType.WristRight);
						if (temp1 > ret.handRight_MaxDistant)
						{
							ret.handRight_MaxDistant = temp1;
						}
					}

					// Euler angles of the SpineMid-to-SpineShoulder segment. Index 0 is split into
					// right/left by its sign, and index 1 into front/back.
					double[] Temp = sphereList.GetEulerAngle3((int)JointType.SpineMid, (int)JointType.SpineShoulder, 0, 0, 1280, 720, true, true, true, true, false, false, false, false, null, null, null, false, false, false);
					if (Temp[0] >= 0)
					{
						if (Temp[0] > ret.bodyTrunk_Coronal_MaxRight) { ret.bodyTrunk_Coronal_MaxRight = Temp[0]; }
					}
					else
					{
						// Negative angles are stored as positive magnitudes; e.g. −7.5 updates the
						// left maximum to 7.5.
						if (-Temp[0] > ret.bodyTrunk_Coronal_MaxLeft) { ret.bodyTrunk_Coronal_MaxLeft = -Temp[0]; }
					}
					if (Temp[1] >= 0)
					{
						if (Temp[1] > ret.bodyTrunk_Sagital_MaxFront) { ret.bodyTrunk_Sagital_MaxFront = Temp[1]; }
					}
					else
					{
						if (-Temp[1] > ret.bodyTrunk_Sagital_MaxBack) { ret.bodyTrunk_Sagital_MaxBack = -Temp[1]; }
					}

					double frontAng = sphereList.DrawCompareBonesOnPlane(1, -1, -1, (int)JointType.ShoulderLeft, (int)JointType.ShoulderRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180);
					// Overwritten every frame, so only the last frame's offsets remain.
					ret.shoulderLeft_Move = (sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z - sphereList.GetPositionSphere((int)JointType.ShoulderLeft).Z) * 100;
					ret.shoulderRight_Move = (sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z - sphereList.GetPositionSphere((int)JointType.ShoulderRight).Z) * 100;

					if (side == Side.Left)
					{
						//脚の計測が成立していない場合は以降計算しない
						if (sphereList.GetJointTrakingState((int)JointType.HipLeft) != SpheresList.Sphere.JointTrackingState.Tracking || sphereList.GetJointTrakingState((int)JointType.KneeLeft) != SpheresList.Sphere.JointTrackingState.Tracking)
						{
							// Frames where the raised hip or knee is not fully tracked add nothing
							// to the leg measures. The trunk and shoulder values above were
							// already taken for them.
							continue;
						}
						// Thigh angle of the raised leg on plane code 2 with 180-degree division.
						double angleResult = sphereList.DrawCompareBonesOnPlane(2, -1, -1, (int)JointType.HipLeft, (int)JointType.KneeLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180);
						if (!ret.bentSideKneePositionAt20.HasValue)//20度に到達したとき（最初の到達)
						{
							// Captured once, at the first tracked frame reaching 20. Later frames
							// never move it, even if the leg drops and rises again.
							if (angleResult >= 20)
							{
								ret.bentSideKneePositionAt20 = sphereList.GetPositionSphere((int)JointType.KneeLeft);
							}
						}
						// Each frame at or below 45 overwrites jointsValuesAt45 by copying the
						// current joints, so after the loop it holds the last such frame. Frames
						// above 45 leave it and the ranges unchanged.
						if (angleResult <= 45)
						{
							MeasureHelper.Charge_NewJointsValues(ref ret.jointsValuesAt45, floorClipPlane, joints, leftHandState, rightHandState, newPlayID1);

							if (init == false)
							{
								init = true;
								// For a raised left leg the stance-side joints are the right
								// shoulder, hip and knee.
								ret.shoulderX_Min = sphereList.GetPositionSphere((int)JointType.ShoulderRight).X;
								ret.shoulderX_Max = sphereList.GetPositionSphere((int)JointType.ShoulderRight).X;
								ret.hipX_Min = sphereList.GetPositionSphere((int)JointType.HipRight).X;
								ret.hipX_Max = sphereList.GetPositionSphere((int)JointType.HipRight).X;
								ret.kneeX_Min = sphereList.GetPositionSphere((int)JointType.KneeRight).X;
								ret.kneeX_Max = sphereList.GetPositionSphere((int)JointType.KneeRight).X;

								ret.spineShoulderZ_Min = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
								ret.spineShoulderZ_Max = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
								ret.spineBaseZ_Min = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
								ret.spineBaseZ_Max = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
							}
							else
							{
								float inc = sphereList.GetPositionSphere((int)JointType.ShoulderRight).X;
								if (inc < ret.shoulderX_Min) { ret.shoulderX_Min = inc; }
								if (inc > ret.shoulderX_Max) { ret.shoulderX_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.HipRight).X;
								if (inc < ret.hipX_Min) { ret.hipX_Min = inc; }
								if (inc > ret.hipX_Max) { ret.hipX_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.KneeRight).X;
								if (inc < ret.kneeX_Min) { ret.kneeX_Min = inc; }
								if (inc > ret.kneeX_Max) { ret.kneeX_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
								if (inc < ret.spineShoulderZ_Min) { ret.spineShoulderZ_Min = inc; }
								if (inc > ret.spineShoulderZ_Max) { ret.spineShoulderZ_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
								if (inc < ret.spineBaseZ_Min) { ret.spineBaseZ_Min = inc; }
								if (inc > ret.spineBaseZ_Max) { ret.spineBaseZ_Max = inc; }
							}
						}

						//前回の記録よりも角度が大きければ記録更新する
						if (ret.maxLegAngel < angleResult)
						{
							// The comparison is strictly greater, so on equal angles the earliest
							// frame keeps the captured positions.
							ret.maxLegAngel = angleResult;
							ret.bentSideKneePositionAtMaximum = sphereList.GetPositionSphere((int)JointType.KneeLeft);
							ret.bentSideAnklePositionAtMaximum = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
							ret.bentSideFootPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.FootLeft);
							ret.stanceSideAnklePositionAtMaximum = sphereList.GetPositionSphere((int)JointType.AnkleRight);
							ret.stanceSideFootPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.FootRight);
							ret.shoulderRightPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.ShoulderRight);
							ret.shoulderLeftPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.ShoulderLeft);
						}

						// Head movement counts only once the thigh is above 10 degrees.
						if (10 < angleResult)
						{
							ret.head_BackwardMaxDistant = Math.Max(ret.head_BackwardMaxDistant, sphereList.GetPositionSphere((int)JointType.Head).Z - headPositionFirst.Z);
						}
					}
					else
					{
						//脚の計測が成立していない場合は以降計算しない
						if (sphereList.GetJointTrakingState((int)JointType.HipRight) != SpheresList.Sphere.JointTrackingState.Tracking || sphereList.GetJointTrakingState((int)JointType.KneeRight) != SpheresList.Sphere.JointTrackingState.Tracking)
						{
							continue;
						}
						// Right-leg mirror: the bent side is right and the stance side is left.
						double angleResult = sphereList.DrawCompareBonesOnPlane(2, -1, -1, (int)JointType.HipRight, (int)JointType.KneeRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180);
						if (!ret.bentSideKneePositionAt20.HasValue)//20度に到達したとき（最初の到達)
						{
							if (angleResult >= 20)
							{
								ret.bentSideKneePositionAt20 = sphereList.GetPositionSphere((int)JointType.KneeRight);
							}
						}
						if (angleResult <= 45)
						{
							MeasureHelper.Charge_NewJointsValues(ref ret.jointsValuesAt45, floorClipPlane, joints, leftHandState, rightHandState, newPlayID1);

							if (init == false)
							{
								init = true;
								ret.shoulderX_Min = sphereList.GetPositionSphere((int)JointType.ShoulderLeft).X;
								ret.shoulderX_Max = sphereList.GetPositionSphere((int)JointType.ShoulderLeft).X;
								ret.hipX_Min = sphereList.GetPositionSphere((int)JointType.HipLeft).X;
								ret.hipX_Max = sphereList.GetPositionSphere((int)JointType.HipLeft).X;
								ret.kneeX_Min = sphereList.GetPositionSphere((int)JointType.KneeLeft).X;
								ret.kneeX_Max = sphereList.GetPositionSphere((int)JointType.KneeLeft).X;

								ret.spineShoulderZ_Min = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
								ret.spineShoulderZ_Max = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
								ret.spineBaseZ_Min = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
								ret.spineBaseZ_Max = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
							}
							else
							{
								float inc = sphereList.GetPositionSphere((int)JointType.ShoulderLeft).X;
								if (inc < ret.shoulderX_Min) { ret.shoulderX_Min = inc; }
								if (inc > ret.shoulderX_Max) { ret.shoulderX_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.HipLeft).X;
								if (inc < ret.hipX_Min) { ret.hipX_Min = inc; }
								if (inc > ret.hipX_Max) { ret.hipX_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.KneeLeft).X;
								if (inc < ret.kneeX_Min) { ret.kneeX_Min = inc; }
								if (inc > ret.kneeX_Max) { ret.kneeX_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
								if (inc < ret.spineShoulderZ_Min) { ret.spineShoulderZ_Min = inc; }
								if (inc > ret.spineShoulderZ_Max) { ret.spineShoulderZ_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
								if (inc < ret.spineBaseZ_Min) { ret.spineBaseZ_Min = inc; }
								if (inc > ret.spineBaseZ_Max) { ret.spineBaseZ_Max = inc; }
							}
						}

						//前回の記録よりも角度が大きければ記録更新する
						if (ret.maxLegAngel < angleResult)
						{
							// Shoulder positions keep their own names on both sides; only the bent
							// and stance joints swap.
							ret.maxLegAngel = angleResult;
							ret.bentSideKneePositionAtMaximum = sphereList.GetPositionSphere((int)JointType.KneeRight);
							ret.bentSideAnklePositionAtMaximum = sphereList.GetPositionSphere((int)JointType.AnkleRight);
							ret.bentSideFootPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.FootRight);
							ret.stanceSideAnklePositionAtMaximum = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
							ret.stanceSideFootPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.FootLeft);
							ret.shoulderRightPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.ShoulderRight);
							ret.shoulderLeftPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.ShoulderLeft);
						}

						if (10 < angleResult)
						{
							ret.head_BackwardMaxDistant = Math.Max(ret.head_BackwardMaxDistant, sphereList.GetPositionSphere((int)JointType.Head).Z - headPositionFirst.Z);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any error is logged, and the result built so far is returned.
				LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
			}
			finally
			{
				// Closes the body file and clears the offsets whether or not the loop finished.
				if (playFile != null) { playFile.Close(); playFile.Dispose(); playFile = null; pointer.Clear(); }
			}
			#endregion
			return ret;
		}

		/// <summary>
		/// Holds the most recent corrected result, assigned in RecordMaxScore.
		/// </summary>
		private GetJointValuesAt45_Return correctedJointValues;

		/// <summary>
		/// Corrected pass. It replays the body file alongside the depth file of the same recording
		/// and adjusts the raised leg's knee and ankle from the depth pixels around them. It then
		/// tracks the peak thigh angle against vertical and everything captured at that peak. After
		/// the loop it reloads the peak frame's depth to correct the tip of the raised foot.
		/// </summary>
		private GetJointValuesAt45_Return GetCorrectedJointValues(string path)
		{
			bool init = false;
			GetJointValuesAt45_Return ret = new GetJointValuesAt45_Return();
			#region ファイル開く
			long playTime1 = 0;
			long playTimeOld1 = 0;
			TimeSpan liveTime = TimeSpan.Zero;
			Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
			ushort elevationAngle = 0;
			List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
			List<HandState> leftHandState = new List<HandState>();
			List<HandState> rightHandState = new List<HandState>();
			List<IReadOnlyDictionary<JointType, JointOrientation>> jointsOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

			FileStream playFile = null;
			// Depth file and its own frame offsets, indexed with the same frame numbers as the
			// body file.
			FileStream PlayFileDepth = null;
			List<long> pointer = new List<long>();
			List<long> PlayFileDepthpointer = new List<long>();
			long startFrame = 0;
			long endFrame = 0;

			try
			{
				// Holds the current depth image of 512×424 millimetre values, replaced by each
				// filter step.
				ushort[] data;
				Vector3 shoulderLeftPositionFirst = new Vector3(0);
				Vector3 shoulderRightPositionFirst = new Vector3(0);
				Vector3 headPositionFirst = new Vector3(0);

				#region 再生開始
				string Play_Kinect_Body_string = path.Substring(path.LastIndexOf('\\') + 1, 21);
				string Play_Kinect_Body = Path.Combine(path, "Kinect-Body-" + Play_Kinect_Body_string + ".kb");
				byte PlayBodyFileVersion = 0;
				long PlayFrameCount = BodyFile.PlayFileGeneric_Open(Play_Kinect_Body, ref playFile, ref pointer, ref PlayBodyFileVersion);

				//開始終了フレーム
				FileStateSave fileStateData1 = new FileStateSave(path + "\\FileState.info");
				if (fileStateData1.fileStateInfo.Start_Frame >= 0 && fileStateData1.fileStateInfo.End_Frame >= 0)
				{
					startFrame = fileStateData1.fileStateInfo.Start_Frame;
					endFrame = fileStateData1.fileStateInfo.End_Frame;
				}
				else { startFrame = 0; endFrame = PlayFrameCount; }


				#region 深度ファイルの検索
				// Uses the same 21-character stem as the body file.
				string Play_Kinect_Depth = Path.Combine(path, "Kinect-Depth-" + Play_Kinect_Body_string + ".kd");
				byte PlayDepthFileVersion = 0;
				BodyFile.PlayFileDepthGeneric_Open(Play_Kinect_Depth, ref PlayFileDepth, ref PlayFileDepthpointer, ref PlayDepthFileVersion);
				// Loads the pixel-to-camera-space table read later as
				// File_Mapping.depthFrameToCameraSpaceTable1_play2. Every depth-to-3D conversion
				// below depends on this load happening first.
				File_Mapping.Open_Play2_DepthToSpaceTable(path);
				#endregion
				#endregion
				#region 深度ファイルの読み込み
				// Reused for every depth read.
				KinectDrive.FrameDepth frameDepth = new KinectDrive.FrameDepth();

				// Pixel region searched in the depth image: left 153, top 127, width 358, height
				// 339, so the right edge is 511 and the bottom 466. Rows past 423 do not exist, so
				// rows 127 to 423 and columns 153 to 511 are used.
				Rect mask = new Rect(153, 127, 358, 339);
				#endregion

				short newPlayID1 = 0;

				int hipIndexKinect;
				int kneeIndexKinect;
				int ankleIndexKinect;
				// Raised-leg joint indices used by the depth correction.
				if (side == Side.Left)
				{
					hipIndexKinect = (int)JointType.HipLeft;
					kneeIndexKinect = (int)JointType.KneeLeft;
					ankleIndexKinect = (int)JointType.AnkleLeft;
				}
				else
				{
					hipIndexKinect = (int)JointType.HipRight;
					kneeIndexKinect = (int)JointType.KneeRight;
					ankleIndexKinect = (int)JointType.AnkleRight;
				}

				bool loopSkip = true;

				for (long frame = startFrame; frame <= endFrame; frame++)
				{
					playFile.Seek(pointer[(int)frame], SeekOrigin.Begin);
					BodyFile.PlayFileGeneric_GetFrame(PlayBodyFileVersion, playFile, ref playTime1, ref playTimeOld1, ref liveTime, ref floorClipPlane, ref elevationAngle, joints, leftHandState, rightHandState, jointsOrientations);
					newPlayID1 = KinectDrive.CalculateBodyID(typeScreen, joints);

					// A new SpheresList per frame, because ret keeps references to it as
					// jointsValuesAtFirst or jointsValuesAt45. Reusing one list would let later
					// frames overwrite those captures.
					SpheresList sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
					// Diagnostic points for this frame, copied into ret when the frame becomes the
					// peak.
					Vector3? pointA = null;
					Vector3? pointB = null;
					Vector3? pointC = null;
					Vector3? pointD = null;
					Vector3? pointE = null;
					Vector3? pointF = null;


					MeasureHelper.Charge_NewJointsValues(ref sphereList, floorClipPlane, joints, leftHandState, rightHandState, newPlayID1);


					if (loopSkip)
					{
						shoulderLeftPositionFirst = sphereList.GetPositionSphere((int)JointType.ShoulderLeft);
						shoulderRightPositionFirst = sphereList.GetPositionSphere((int)JointType.ShoulderRight);
						headPositionFirst = sphereList.GetPositionSphere((int)JointType.Head);


						// Kept by reference. The first frame is neither tracking-checked nor
						// corrected, but it still goes through the angle step below.
						ret.jointsValuesAtFirst = sphereList;//最初の静止時の身体バランスを記憶する

						loopSkip = false;
					}
					else
					{
						//脚の計測が成立していない場合は以降計算しない
						if (sphereList.GetJointTrakingState(hipIndexKinect) != SpheresList.Sphere.JointTrackingState.Tracking || sphereList.GetJointTrakingState(kneeIndexKinect) != SpheresList.Sphere.JointTrackingState.Tracking || sphereList.GetJointTrakingState(ankleIndexKinect) != SpheresList.Sphere.JointTrackingState.Tracking)
						{
							// Needs the hip, knee and ankle of the raised leg tracked; otherwise
							// the frame is skipped entirely, including the angle and peak step.
							continue;
						}

						#region 深度ファイルのシーク
						// Depth frames are looked up by the body frame's index.
						PlayFileDepth.Seek(PlayFileDepthpointer[(int)frame], SeekOrigin.Begin);
						#endregion
						#region 深度を読み込み
						BodyFile.PlayFileGeneric_GetFrameDepth(PlayDepthFileVersion, ref frameDepth, PlayFileDepth, ref playTime1);
						data = frameDepth.data;
						#endregion

						#region 深度値のメディアンフィルター
						// 5×5 median inside the mask. Pixels outside become 0, so the later
						// searches find only mask pixels.
						data = depthMedianFilter(data, 5, mask, 0);
						#endregion

						Vector3 hipPosition = sphereList.GetPositionSphere(hipIndexKinect);
						Vector3 kneePosition = sphereList.GetPositionSphere(kneeIndexKinect);
						Vector3 anklePosition = sphereList.GetPositionSphere(ankleIndexKinect);
						// Sagittal angle at the knee between thigh and shin; a straight leg is
						// near 180.
						double kneeAngle = _3D_geometric.Caluculate_SagittalPlaneAngle(kneePosition, hipPosition, kneePosition, anklePosition, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
						// Knee correction runs only when the knee angle is below 160 (180 − 20).
						double bendThreshold = 20;

						// 膝が曲がっている場合は、膝の前方の深度から膝の位置を補正する
						if (kneeAngle < 180 - bendThreshold)
						{
							// Skeleton units divided by 10 give metres, matching the camera-space
							// points built from depth.
							Vector3 hip_m = Vector3.Divide(hipPosition, 10);
							Vector3 knee_m = Vector3.Divide(kneePosition, 10);
							Vector3 ankle_m = Vector3.Divide(anklePosition, 10);
							Vector3 shinDirection = Vector3.Subtract(knee_m, ankle_m).Normalized();
							Vector3 thighDirection = Vector3.Subtract(knee_m, hip_m).Normalized();
							// The sum of the two unit vectors pointing from ankle and hip toward
							// the knee bisects the outside of the bend.
							Vector3 bisector = Vector3.Add(shinDirection, thighDirection).Normalized();
							// The target lies 0.5 m out along the bisector; pointA is the same
							// point in skeleton units.
							Vector3 target = Vector3.Add(knee_m, Vector3.Multiply(bisector, 0.5f));
							pointA = Vector3.Multiply(target, 10);

							// Depth window from 300 mm closer than the knee up to the knee's
							// depth. A knee at Z 2.0 m keeps pixels of 1700–2000 mm.
							ushort maxDepth = (ushort)(knee_m.Z * 1000);
							ushort minDepth = (ushort)((knee_m.Z * 1000) - 300);
							// Spatial box around the knee: ±0.2 m in X, and in Y from 0.1 m below
							// to 0.4 m above.
							double minX = knee_m.X - 0.2;
							double maxX = knee_m.X + 0.2;
							double minY = knee_m.Y - 0.1;
							double maxY = knee_m.Y + 0.4;

							// One slot per pixel. Rows are filled in parallel and each pixel index
							// is written by one row only, so no locking is used.
							double?[] distanceSquaredArray = new double?[data.Length];
							Vector3[] pointArray = new Vector3[data.Length];

							Parallel.For(0, 424, (int pY) =>
							{
								if (pY >= mask.Top && pY <= mask.Bottom)
								{
									for (int pX = 0; pX < 512; pX++)
									{
										if (pX < mask.Left || pX > mask.Right)
										{
											continue;
										}
										int pi = pY * 512 + pX;
										ushort d = data[pi];
										if (minDepth <= d && d <= maxDepth)
										{
											// Table entries scaled by the depth in metres give the
											// pixel's camera-space point.
											Microsoft.Kinect.PointF pointFrom2Dto3DEx = File_Mapping.depthFrameToCameraSpaceTable1_play2[pi];
											float depth_val = d * 0.001f;
											Vector3 point = new Vector3(pointFrom2Dto3DEx.X * depth_val, pointFrom2Dto3DEx.Y * depth_val, depth_val);
											if (minX <= point.X && point.X <= maxX && minY <= point.Y && point.Y <= maxY)
											{
												distanceSquaredArray[pi] = Vector3.Subtract(target, point).LengthSquared;
												pointArray[pi] = point;
											}
										}
									}
								}
							});

							// Sequential row-major scan for the smallest squared distance to the
							// target. Ties go to the first pixel, so the choice does not depend on
							// the parallel order.
							double shortestDistance = -1;
							Vector3? nearestPoint = null;
							for (int pY = 0; pY < 424; pY++)
							{
								for (int pX = 0; pX < 512; pX++)
								{
									int pi = pY * 512 + pX;
									double? tmp = distanceSquaredArray[pi];
									if (tmp != null)
									{
										if (shortestDistance == -1 || tmp.Value < shortestDistance)
										{
											shortestDistance = tmp.Value;
											nearestPoint = pointArray[pi];
										}
									}
								}
							}

							// If no pixel fell in the window, the knee keeps its tracked position
							// and pointB and pointC stay null.
							if (nearestPoint.HasValue)
							{
								pointB = Vector3.Multiply(nearestPoint.Value, 10);
								// In the Z-Y plane, intersects the line through the target and the
								// nearest surface point with the ankle-knee line.
								Vector2 intersection = GetIntersection(new Vector2(target.Z, target.Y), new Vector2(nearestPoint.Value.Z, nearestPoint.Value.Y), new Vector2(ankle_m.Z, ankle_m.Y), new Vector2(knee_m.Z, knee_m.Y));
								// Moves from the ankle along the shin direction by the height
								// difference to that intersection. For example, ankle Y 0.10 and
								// intersection Y 0.55 give a step of 0.45 m.
								Vector3 correctedKnee_m = Vector3.Add(ankle_m, Vector3.Multiply(shinDirection, intersection.Y - ankle_m.Y));
								Vector3 correctedKnee = Vector3.Multiply(correctedKnee_m, 10);
								pointC = correctedKnee;
								// If the corrected knee is 1 unit (0.1 m) or more above the
								// target, the rest of the frame is skipped: no centring, no
								// distances and no angle or peak update.
								if (1 <= pointC.Value.Y - pointA.Value.Y)
								{
									continue;
								}
								// Overwrites only this frame's SpheresList.
								sphereList.spheresList[kneeIndexKinect].x = correctedKnee.X;
								sphereList.spheresList[kneeIndexKinect].y = correctedKnee.Y;
								sphereList.spheresList[kneeIndexKinect].z = correctedKnee.Z;
							}
						}

						// 脚の左右の中心から膝と足首の位置を補正する
						Vector3 legKnee_m = Vector3.Divide(sphereList.GetPositionSphere(kneeIndexKinect), 10);
						// Centre correction runs on every tracked non-first frame that reaches
						// here, using the knee as possibly corrected above.
						Vector3 legAnkle_m = Vector3.Divide(sphereList.GetPositionSphere(ankleIndexKinect), 10);
						Vector3 kneeCenter_m = legKnee_m;
						// Replaces knee X with the mean X of the depth points in a thin slice at
						// knee height.
						kneeCenter_m.X = GetHorizontalCenterOfLeg(data, File_Mapping.depthFrameToCameraSpaceTable1_play2, mask, kneeCenter_m);
						// A point 30% of the way from ankle to knee, also centred in X.
						Vector3 shinCenter_m = Vector3.Add(legAnkle_m, Vector3.Multiply(Vector3.Subtract(kneeCenter_m, legAnkle_m), 0.3f));
						shinCenter_m.X = GetHorizontalCenterOfLeg(data, File_Mapping.depthFrameToCameraSpaceTable1_play2, mask, shinCenter_m);
						Vector3 ankleCenter_m = legAnkle_m;
						// Extends the line from knee centre to shin centre down to the ankle's
						// height and takes X there; the ankle's Y and Z stay.
						ankleCenter_m.X = GetIntersection(new Vector2(kneeCenter_m.X, kneeCenter_m.Y), new Vector2(shinCenter_m.X, shinCenter_m.Y), new Vector2(0, legAnkle_m.Y), new Vector2(1, legAnkle_m.Y)).X;
						Vector3 shinCenter = Vector3.Multiply(shinCenter_m, 10);
						Vector3 kneeCenter = Vector3.Multiply(kneeCenter_m, 10);
						// Writes the centred knee and ankle back, so the distances and angles
						// below use them.
						sphereList.spheresList[kneeIndexKinect].x = kneeCenter.X;
						sphereList.spheresList[kneeIndexKinect].y = kneeCenter.Y;
						sphereList.spheresList[kneeIndexKinect].z = kneeCenter.Z;
						Vector3 ankleCenter = Vector3.Multiply(ankleCenter_m, 10);
						sphereList.spheresList[ankleIndexKinect].x = ankleCenter.X;
						sphereList.spheresList[ankleIndexKinect].y = ankleCenter.Y;
						sphereList.spheresList[ankleIndexKinect].z = ankleCenter.Z;
						pointD = shinCenter;
						pointE = kneeCenter;
						pointF = ankleCenter;

						// The same shoulder and wrist extremes as the raw pass, but only over
						// frames that passed the checks above.
						double temp1 = sphereList.CheckDistant_SphereToPoint((int)JointType.ShoulderLeft, shoulderLeftPositionFirst.X, shoulderLeftPositionFirst.Y, shoulderLeftPositionFirst.Z);
						if (temp1 > ret.shoulderLeft_MaxDistant)
						{
							ret.shoulderLeft_MaxDistant = temp1;
						}

						temp1 = sphereList.CheckDistant_SphereToPoint((int)JointType.ShoulderRight, shoulderRightPositionFirst.X, shoulderRightPositionFirst.Y, shoulderRightPositionFirst.Z);
						if (temp1 > ret.shoulderRight_MaxDistant)
						{
							ret.shoulderRight_MaxDistant = temp1;
						}

						temp1 = sphereList.CheckDistant((int)JointType.HipLeft, (int)JointType.WristLeft);
						if (temp1 > ret.handLeft_MaxDistant)
						{
							ret.handLeft_MaxDistant = temp1;
						}

						temp1 = sphereList.CheckDistant((int)JointType.HipRight, (int)JointType.WristRight);
						if (temp1 > ret.handRight_MaxDistant)
						{
							ret.handRight_MaxDistant = temp1;
						}
					}

					// Thigh angle is the sagittal angle between straight down and the hip-to-knee
					// line.
					if (side == Side.Left)
					{
						double angleResult = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, -1, 0), sphereList.GetPositionSphere((int)JointType.HipLeft), sphereList.GetPositionSphere((int)JointType.KneeLeft), Math.PI, _3D_geometric.AngleDirection.RightHandThread);

						//20度に到達したとき（最初の到達)
						if (!ret.bentSideKneePositionAt20.HasValue)
						{
							if (angleResult >= 20)
							{
								ret.bentSideKneePositionAt20 = sphereList.GetPositionSphere((int)JointType.KneeLeft);
							}
						}

						// Runs before the maximum update below, so it compares against the
						// previous maximum. Swapping the two blocks would leave this condition
						// never true.
						if (ret.maxLegAngel < angleResult)
						{
							// The whole frame becomes the captured skeleton, so later rows read
							// the peak pose.
							ret.jointsValuesAt45 = sphereList;
							ret.pointA = pointA;
							ret.pointB = pointB;
							ret.pointC = pointC;
							ret.pointD = pointD;
							ret.pointE = pointE;
							ret.pointF = pointF;

							// Ranges are seeded by the first new peak and widened only on later
							// new peaks.
							if (init == false)
							{
								init = true;
								ret.shoulderX_Min = sphereList.GetPositionSphere((int)JointType.ShoulderRight).X;
								ret.shoulderX_Max = sphereList.GetPositionSphere((int)JointType.ShoulderRight).X;
								ret.hipX_Min = sphereList.GetPositionSphere((int)JointType.HipRight).X;
								ret.hipX_Max = sphereList.GetPositionSphere((int)JointType.HipRight).X;
								ret.kneeX_Min = sphereList.GetPositionSphere((int)JointType.KneeRight).X;
								ret.kneeX_Max = sphereList.GetPositionSphere((int)JointType.KneeRight).X;

								ret.spineShoulderZ_Min = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
								ret.spineShoulderZ_Max = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
								ret.spineBaseZ_Min = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
								ret.spineBaseZ_Max = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
							}
							else
							{
								float inc = sphereList.GetPositionSphere((int)JointType.ShoulderRight).X;
								if (inc < ret.shoulderX_Min) { ret.shoulderX_Min = inc; }
								if (inc > ret.shoulderX_Max) { ret.shoulderX_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.HipRight).X;
								if (inc < ret.hipX_Min) { ret.hipX_Min = inc; }
								if (inc > ret.hipX_Max) { ret.hipX_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.KneeRight).X;
								if (inc < ret.kneeX_Min) { ret.kneeX_Min = inc; }
								if (inc > ret.kneeX_Max) { ret.kneeX_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
								if (inc < ret.spineShoulderZ_Min) { ret.spineShoulderZ_Min = inc; }
								if (inc > ret.spineShoulderZ_Max) { ret.spineShoulderZ_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
								if (inc < ret.spineBaseZ_Min) { ret.spineBaseZ_Min = inc; }
								if (inc > ret.spineBaseZ_Max) { ret.spineBaseZ_Max = inc; }
							}
						}

						//前回の記録よりも角度が大きければ記録更新する
						if (ret.maxLegAngel < angleResult)
						{
							// Records the peak angle, its frame, and the bent- and stance-side
							// positions at that frame.
							ret.maxLegAngel = angleResult;
							// This frame index feeds BestFrame and the depth reload below.
							ret.maxLegAngelFrame = (int)frame;
							ret.bentSideKneePositionAtMaximum = sphereList.GetPositionSphere((int)JointType.KneeLeft);
							ret.bentSideAnklePositionAtMaximum = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
							ret.bentSideFootPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.FootLeft);
							ret.stanceSideAnklePositionAtMaximum = sphereList.GetPositionSphere((int)JointType.AnkleRight);
							ret.stanceSideFootPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.FootRight);
							ret.shoulderRightPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.ShoulderRight);
							ret.shoulderLeftPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.ShoulderLeft);
						}

						if (10 < angleResult)
						{
							ret.head_BackwardMaxDistant = Math.Max(ret.head_BackwardMaxDistant, sphereList.GetPositionSphere((int)JointType.Head).Z - headPositionFirst.Z);
						}
					}
					else
					{
						// Right-leg mirror of the block above.
						double angleResult = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, -1, 0), sphereList.GetPositionSphere((int)JointType.HipRight), sphereList.GetPositionSphere((int)JointType.KneeRight), Math.PI, _3D_geometric.AngleDirection.RightHandThread);

						//20度に到達したとき（最初の到達)
						if (!ret.bentSideKneePositionAt20.HasValue)
						{
							if (angleResult >= 20)
							{
								ret.bentSideKneePositionAt20 = sphereList.GetPositionSphere((int)JointType.KneeRight);
							}
						}

						if (ret.maxLegAngel < angleResult)
						{
							ret.jointsValuesAt45 = sphereList;
							ret.pointA = pointA;
							ret.pointB = pointB;
							ret.pointC = pointC;
							ret.pointD = pointD;
							ret.pointE = pointE;
							ret.pointF = pointF;

							if (init == false)
							{
								init = true;
								ret.shoulderX_Min = sphereList.GetPositionSphere((int)JointType.ShoulderLeft).X;
								ret.shoulderX_Max = sphereList.GetPositionSphere((int)JointType.ShoulderLeft).X;
								ret.hipX_Min = sphereList.GetPositionSphere((int)JointType.HipLeft).X;
								ret.hipX_Max = sphereList.GetPositionSphere((int)JointType.HipLeft).X;
								ret.kneeX_Min = sphereList.GetPositionSphere((int)JointType.KneeLeft).X;
								ret.kneeX_Max = sphereList.GetPositionSphere((int)JointType.KneeLeft).X;

								ret.spineShoulderZ_Min = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
								ret.spineShoulderZ_Max = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
								ret.spineBaseZ_Min = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
								ret.spineBaseZ_Max = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
							}
							else
							{
								float inc = sphereList.GetPositionSphere((int)JointType.ShoulderLeft).X;
								if (inc < ret.shoulderX_Min) { ret.shoulderX_Min = inc; }
								if (inc > ret.shoulderX_Max) { ret.shoulderX_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.HipLeft).X;
								if (inc < ret.hipX_Min) { ret.hipX_Min = inc; }
								if (inc > ret.hipX_Max) { ret.hipX_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.KneeLeft).X;
								if (inc < ret.kneeX_Min) { ret.kneeX_Min = inc; }
								if (inc > ret.kneeX_Max) { ret.kneeX_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.SpineShoulder).Z;
								if (inc < ret.spineShoulderZ_Min) { ret.spineShoulderZ_Min = inc; }
								if (inc > ret.spineShoulderZ_Max) { ret.spineShoulderZ_Max = inc; }
								inc = sphereList.GetPositionSphere((int)JointType.SpineBase).Z;
								if (inc < ret.spineBaseZ_Min) { ret.spineBaseZ_Min = inc; }
								if (inc > ret.spineBaseZ_Max) { ret.spineBaseZ_Max = inc; }
							}
						}

						//前回の記録よりも角度が大きければ記録更新する
						if (ret.maxLegAngel < angleResult)
						{
							ret.maxLegAngel = angleResult;
							ret.maxLegAngelFrame = (int)frame;
							ret.bentSideKneePositionAtMaximum = sphereList.GetPositionSphere((int)JointType.KneeRight);
							ret.bentSideAnklePositionAtMaximum = sphereList.GetPositionSphere((int)JointType.AnkleRight);
							ret.bentSideFootPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.FootRight);
							ret.stanceSideAnklePositionAtMaximum = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
							ret.stanceSideFootPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.FootLeft);
							ret.shoulderRightPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.ShoulderRight);
							ret.shoulderLeftPositionAtMaximum = sphereList.GetPositionSphere((int)JointType.ShoulderLeft);
						}

						if (10 < angleResult)
						{
							ret.head_BackwardMaxDistant = Math.Max(ret.head_BackwardMaxDistant, sphereList.GetPositionSphere((int)JointType.Head).Z - headPositionFirst.Z);
						}
					}
				}

				//最終的に足先の位置を補正する
				if (ret.bentSideAnklePositionAtMaximum.HasValue && ret.bentSideFootPositionAtMaximum.HasValue && ret.stanceSideAnklePositionAtMaximum.HasValue && ret.stanceSideFootPositionAtMaximum.HasValue)
				{
					// メートル単位に変換して、GetCorrectedFootに入力する
					Vector3 targetSideAnkle_m = Vector3.Divide(ret.bentSideAnklePositionAtMaximum.Value, 10);
					// The foot correction needs the bent and stance ankle and foot at the peak,
					// and it runs once after the loop.
					Vector3 targetSideFoot_m = Vector3.Divide(ret.bentSideFootPositionAtMaximum.Value, 10);
					Vector3 oppositeSideAnkle_m = Vector3.Divide(ret.stanceSideAnklePositionAtMaximum.Value, 10);
					Vector3 oppositeSideFoot_m = Vector3.Divide(ret.stanceSideFootPositionAtMaximum.Value, 10);

					#region 深度ファイルのシーク
					// Re-reads the peak frame's depth. maxLegAngelFrame is set whenever these
					// positions are, so the index is valid here.
					PlayFileDepth.Seek(PlayFileDepthpointer[ret.maxLegAngelFrame], SeekOrigin.Begin);
					#endregion
					#region 深度を読み込み
					BodyFile.PlayFileGeneric_GetFrameDepth(PlayDepthFileVersion, ref frameDepth, PlayFileDepth, ref playTime1);
					data = frameDepth.data;
					#endregion
					#region 深度値の床面フィルター
					// Clears pixels less than 1 cm above the floor, using floorClipPlane as it was
					// last read in the loop.
					data = floorFilter(data, File_Mapping.depthFrameToCameraSpaceTable1_play2, floorClipPlane, 0.01f);
					#endregion
					#region 深度値のメディアンフィルター
					// The median runs after the floor filter, so floor pixels already set to 0
					// take part in the median windows.
					data = depthMedianFilter(data, 5, mask, 0);
					#endregion

					// The result is in metres and is converted back to skeleton units.
					Vector3 correctedFootPosition_m = GetCorrectedFoot_m(data, File_Mapping.depthFrameToCameraSpaceTable1_play2, mask, targetSideAnkle_m, targetSideFoot_m, oppositeSideAnkle_m, oppositeSideFoot_m);
					Vector3 correctedFootPosition = Vector3.Multiply(correctedFootPosition_m, 10);
					ret.bentSideToePositionAtMaximum = correctedFootPosition;
				}
			}
			catch (Exception ex)
			{
				// Logged, and the partly filled result is still returned.
				LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
			}
			finally
			{
				// Both files are closed even after an exception.
				if (playFile != null) { playFile.Close(); playFile.Dispose(); }
				if (PlayFileDepth != null) { PlayFileDepth.Close(); PlayFileDepth.Dispose(); }
			}
			#endregion
			return ret;
		}

		/// <summary>
		/// Averages the X of the depth points in a small box around target_m, all in metres, to
		/// place a point at the leg's horizontal centre. Returns target X when no point qualifies.
		/// </summary>
		private float GetHorizontalCenterOfLeg(ushort[] data, Microsoft.Kinect.PointF[] depthFrameToCameraSpaceTable, Rect mask, Vector3 target_m)
		{
			// Depth ±100 mm around the target, so Z 2.0 m keeps 1900–2100 mm; X ±0.1 m and Y ±0.02
			// m.
			ushort maxDepth = (ushort)((target_m.Z * 1000) + 100);
			ushort minDepth = (ushort)((target_m.Z * 1000) - 100);
			float minX = target_m.X - (float)0.1;
			float maxX = target_m.X + (float)0.1;
			float minY = target_m.Y - (float)0.02;
			float maxY = target_m.Y + (float)0.02;

			Vector3?[] pointArray = new Vector3?[data.Length];

			Parallel.For(0, 424, (int pY) =>
			{
				if (pY >= mask.Top && pY <= mask.Bottom)
				{
					for (int pX = 0; pX < 512; pX++)
					{
						if (pX < mask.Left || pX > mask.Right)
						{
							continue;
						}

						int pi = pY * 512 + pX;
						ushort d = data[pi];
						if (minDepth <= d && d <= maxDepth)
						{
							Microsoft.Kinect.PointF pointFrom2Dto3DEx = depthFrameToCameraSpaceTable[pi];
							float depth_val = d * 0.001f;
							Vector3 point = new Vector3(pointFrom2Dto3DEx.X * depth_val, pointFrom2Dto3DEx.Y * depth_val, depth_val);

							if (minX <= point.X && point.X <= maxX && minY <= point.Y && point.Y <= maxY)
							{
								pointArray[pi] = point;
							}
						}
					}
				}
			});

			// Only X is averaged; the caller keeps the target's Y and Z.
			List<float> values = new List<float>();
			foreach(Vector3? value in pointArray)
			{
				if (value != null)
				{
					values.Add(value.Value.X);
				}
			}

			if (0 >= values.Count)
			{
				return target_m.X;
			}

			return values.Average();
		}

		/// <summary>
		/// Returns a copy of data in which pixels whose camera-space point is less than minHeight_m
		/// above the floor are set to 0. Other pixels are copied unchanged.
		/// </summary>
		private ushort[] floorFilter(ushort[] data, Microsoft.Kinect.PointF[] depthFrameToCameraSpaceTable, Microsoft.Kinect.Vector4 floorClipPlane, float minHeight_m)
		{
			// The floor normal comes from the floor plane's X, Y and Z, and W is the offset. oc is
			// perpendicular to the normal: normal·oc = Y − Z·Y/Z = 0.
			Vector3 normal = new Vector3(floorClipPlane.X, floorClipPlane.Y, floorClipPlane.Z);
			Vector3 oc = new Vector3(0, 1, -floorClipPlane.Y / floorClipPlane.Z);
			oc = Vector3.Normalize(oc);
			Vector3 i = Vector3.Cross(normal, oc);
			// With row vectors, multiplying by A gives (p·i, p·normal, p·oc), so the second
			// component is the distance along the normal. B then adds W, giving the height above
			// the floor plane.
			System.Numerics.Matrix4x4 A = new System.Numerics.Matrix4x4(
					i.X, normal.X, oc.X, 0,
					i.Y, normal.Y, oc.Y, 0,
					i.Z, normal.Z, oc.Z, 0,
					0, 0, 0, 1);
			System.Numerics.Matrix4x4 B = System.Numerics.Matrix4x4.CreateTranslation(0, floorClipPlane.W, 0);
			System.Numerics.Matrix4x4 matrix = A * B;

			ushort[] result = new ushort[data.Length];

			Parallel.For(0, 424, (int pY) =>
			{
				for (int pX = 0; pX < 512; pX++)
				{
					int pi = pY * 512 + pX;
					ushort d = data[pi];
					// Only depths from 1 to 9999 mm are tested; 0 and larger values are copied as
					// they are.
					if (0 < d && d < 10000)
					{
						Microsoft.Kinect.PointF pointFrom2Dto3DEx = depthFrameToCameraSpaceTable[pi];
						float depth_val = d * 0.001f;
						System.Numerics.Vector3 camPoint = new System.Numerics.Vector3(pointFrom2Dto3DEx.X * depth_val, pointFrom2Dto3DEx.Y * depth_val, depth_val);

						camPoint = System.Numerics.Vector3.Transform(camPoint, matrix);

						// Example: minHeight 0.01 clears a point 0.5 cm above the floor and keeps
						// one 2 cm above.
						if (camPoint.Y < minHeight_m)
						{
							d = 0;
						}
					}
					result[pi] = d;
				}
			});
			return result;
		}


		/// <summary>
		/// Finds the tip of the raised foot in metres. Among depth points near the foot that are
		/// closer to this leg's ankle and foot than to the other leg's, it picks the one farthest
		/// from this ankle. Returns the tracked foot when none qualify.
		/// </summary>
		private Vector3 GetCorrectedFoot_m(ushort[] data, Microsoft.Kinect.PointF[] depthFrameToCameraSpaceTable, Rect mask, Vector3 targetSideAnkle_m, Vector3 targetSideFoot_m, Vector3 oppositeSideAnkle_m, Vector3 oppositeSideFoot_m)
		{
			Vector3 result = targetSideFoot_m;

			//足の補正ポイント計算
			ushort maxDepth = (ushort)(targetSideFoot_m.Z * 1000);
			// Depth from 300 mm in front of the foot up to the foot itself; X ±0.25 m; Y from 0.15
			// m below to 0.05 m above.
			ushort minDepth = (ushort)((targetSideFoot_m.Z * 1000) - 300);
			double minX = targetSideFoot_m.X - 0.25;
			double maxX = targetSideFoot_m.X + 0.25;
			double minY = targetSideFoot_m.Y - 0.15;
			double maxY = targetSideFoot_m.Y + 0.05;

			double?[] distanceSquaredArray = new double?[data.Length];
			Vector3?[] pointArray = new Vector3?[data.Length];

			Parallel.For(0, 424, (int pY) =>
			{
				if (pY >= mask.Top && pY <= mask.Bottom)
				{
					for (int pX = 0; pX < 512; pX++)
					{
						if (pX < mask.Left || pX > mask.Right)
						{
							continue;
						}
						int pi = pY * 512 + pX;
						ushort d = data[pi];
						if (minDepth <= d && d <= maxDepth)
						{
							Microsoft.Kinect.PointF pointFrom2Dto3DEx = depthFrameToCameraSpaceTable[pi];
							float depth_val = d * 0.001f;
							Vector3 point = new Vector3(pointFrom2Dto3DEx.X * depth_val, pointFrom2Dto3DEx.Y * depth_val, depth_val);
							if (minX <= point.X && point.X <= maxX && minY <= point.Y && point.Y <= maxY)
							{
								// Both tests compare squared lengths, which order the same as
								// lengths without a square root.
								float targetSideAnkleLengthSquared = Vector3.Subtract(point, targetSideAnkle_m).LengthSquared;
								float oppositeSideAnkleLengthSquared = Vector3.Subtract(point, oppositeSideAnkle_m).LengthSquared;
								if (targetSideAnkleLengthSquared < oppositeSideAnkleLengthSquared)
								{
									float targetSideFootLengthSquared = Vector3.Subtract(point, targetSideFoot_m).LengthSquared;
									float oppositeSideFootLengthSquared = Vector3.Subtract(point, oppositeSideFoot_m).LengthSquared;
									if (targetSideFootLengthSquared < oppositeSideFootLengthSquared)
									{
										distanceSquaredArray[pi] = targetSideAnkleLengthSquared;
										pointArray[pi] = point;
									}
								}
							}
						}
					}
				}
			});

			// Sequential scan for the largest squared distance to the ankle; the strict comparison
			// keeps the first pixel on ties.
			double longestDistance_m = -1;

			for (int pY = 0; pY < 424; pY++)
			{
				for (int pX = 0; pX < 512; pX++)
				{
					int pi = pY * 512 + pX;
					double? tmp = distanceSquaredArray[pi];
					if (tmp != null)
					{
						if (longestDistance_m == -1 || longestDistance_m < tmp.Value)
						{
							longestDistance_m = tmp.Value;
							result = pointArray[pi].Value;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Intersection of the infinite lines p1-p2 and p3-p4. s1 and s2 are half signed areas of
		/// p1 and p2 against line p3-p4, and the point moves from p1 toward p2 by s1/(s1+s2).
		/// Example: p1 (0,0), p2 (2,2), p3 (0,2), p4 (2,0) give s1 = s2 = −2 and the point (1,1).
		/// The result can lie outside either segment, and parallel lines make s1+s2 zero.
		/// </summary>
		public Vector2 GetIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
		{
			// The halving cancels in the ratio s1/(s1+s2).
			float s1 = ((p4.X - p3.X) * (p1.Y - p3.Y) - (p4.Y - p3.Y) * (p1.X - p3.X)) / 2f;
			float s2 = ((p4.X - p3.X) * (p3.Y - p2.Y) - (p4.Y - p3.Y) * (p3.X - p2.X)) / 2f;
			float x = p1.X + (p2.X - p1.X) * s1 / (s1 + s2);
			float y = p1.Y + (p2.Y - p1.Y) * s1 / (s1 + s2);

			return new Vector2(x, y);
		}

		#region デプスメディアンフィルター
		/// <summary>
		/// Median filter over a filterSize square window, applied only inside targetRect; pixels
		/// outside it get paddingValue. Windows are cut at the image border, so edge pixels use
		/// fewer samples.
		/// </summary>
		private ushort[] depthMedianFilter(ushort[] data, int filterSize, Rect targetRect, ushort paddingValue)
		{
			//フィルタの半径
			int buf = (filterSize - 1) / 2;
			// filterSize 5 gives a radius of 2, so up to 25 samples per pixel.
			ushort[] result = new ushort[data.Length];

			Parallel.For(0, 424, (int y) =>
			{
				// One list per row task, so parallel rows never share it.
				List<double> tmp = new List<double>();
				for (int x = 0; x < 512; x++)
				{
					// Rect.Bottom and Rect.Right are treated as inclusive bounds here, matching
					// the mask checks elsewhere.
					if (y < targetRect.Top || targetRect.Bottom < y ||
						x < targetRect.Left || targetRect.Right < x)
					{
						result[y * 512 + x] = paddingValue;
					}
					else
					{
						tmp.Clear();

						for (int dy = y - buf; dy <= y + buf; dy++)
						{
							if (dy >= 0 && dy < 424)
							{
								for (int dx = x - buf; dx <= x + buf; dx++)
								{
									if (dx >= 0 && dx < 512)
									{
										tmp.Add(data[dy * 512 + dx]);
									}
								}
							}
						}

						// Zero-depth pixels inside the window count as samples too.
						result[y * 512 + x] = (ushort)MathNet.Numerics.Statistics.Statistics.Median(tmp);
					}
				}
			});
			return result;
		}
		#endregion

		/// <summary>
		/// Clears the AutoStop latch so UpdateInfo can trigger again; a pending timer is left
		/// running.
		/// </summary>
		public void Reset()
		{
			AutoStop = false;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// On load the main window is activated, briefly made topmost and then not, and given
			// focus. This brings it in front while leaving it non-topmost.
			MainWindow.myMainWindows.Dispatcher.Invoke
			(DispatcherPriority.Normal, (System.Action)(() =>
			{
				MainWindow.myMainWindows.Activate();
				MainWindow.myMainWindows.Topmost = true;  // important
				MainWindow.myMainWindows.Topmost = false; // important
				MainWindow.myMainWindows.Focus();         // important
			}));
		}

		/// <summary>
		/// Hands activation and focus back to the main window after each mouse release on this
		/// window, the same way as on load.
		/// </summary>
		private void Window_MouseUp(object sender, MouseButtonEventArgs e)
		{
			MainWindow.myMainWindows.Dispatcher.Invoke
			(DispatcherPriority.Normal, (System.Action)(() =>
			{
				MainWindow.myMainWindows.Activate();
				MainWindow.myMainWindows.Topmost = true;  // important
				MainWindow.myMainWindows.Topmost = false; // important
				MainWindow.myMainWindows.Focus();         // important
			}));
		}

		/// <summary>
		/// Stops a pending auto-stop so it cannot fire after the window is unloaded.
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
        /// Drops a pending auto-stop. AutoStop stays latched, so the trigger will not fire again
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
	}
}
