/*
 * A measurement window for one side of a stride movement that draws guide lines over a skeleton
 * view and, on request, turns a recorded body and depth session into a CSV of posture values.
 * RecordMaxScore drives the analysis: GetCorrectedJointValues walks the body-data frames of the
 * stored range, tracking per-joint X ranges and drift plus spine-base Z, then calls
 * GetCorrectedJointValuesAt for the first and last frames that had depth data. That call chains
 * floorFilter, depthMedianFilter, jointPositionFilter and GetCorrectedFoot_m over the frame's
 * depth image to find a corrected foot point. Paint and _2D_Paint draw overlays, sharing the
 * updateInfo flag with UpdateInfo, and Window_Closed clears the MeasureHelper slot chosen by
 * typeScreen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using OpenTK;
using System.IO;
using System.Windows.Threading;
using Microsoft.Kinect;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using CSharp_Theora;

namespace DRABEVEL.Measure
{
	public partial class 所作美RangeOfMotion_ストライド : System.Windows.Window, MeasureControl
	{
		private MeasureControlType measureType;

		public MeasureControlType MeasureType { get { return this.measureType; } }

		/// <summary>
		/// Which screen the window serves: 0 is live and 1 and 2 are the two playback files, as the
		/// constructor's title prefix and Window_Closed's MeasureHelper slot show; _2D_Paint draws
		/// nothing for 0.
		/// </summary>
		byte typeScreen;

		/// <summary>
		/// Chooses which joint indices play which role in every side-dependent computation: for
		/// Side.Left the swing pair is spheres 18 and 19 and the other pair 14 and 15, and the
		/// reverse otherwise.
		/// </summary>
		Side side;
		/// <summary>
		/// Used both as the window title suffix and as the stem of the CSV file name written by
		/// RecordMaxScore.
		/// </summary>
		string title;
		string windowsTitle;
		private bool AutoStop;
		/// <summary>
		/// One-shot timer: its Tick handler stops it and clears the field, and Window_Unloaded and
		/// CancelAutoStopTime do the same, so a non-null value means a stop is still pending.
		/// </summary>
		private System.Windows.Threading.DispatcherTimer automaticStop_Timer;
		/// <summary>
		/// Checked by Window_MouseLeftButtonDown; when false the window cannot be dragged by its
		/// body.
		/// </summary>
		public bool IsMovable { get; set; }

		OpenTK.Vector3 kneePositionCheck;

		/// <summary>
		/// Set by RecordMaxScore to the result of its most recent analysis, so it holds the first
		/// and last frame data of the last CSV export.
		/// </summary>
		private CorrectedJointValues correctedJointValues;

		/// <summary>
		/// Result of one pass over a recording: the indices of the first and last frames that had
		/// depth data, the movement statistics gathered over every such frame, and the corrected
		/// joint data for those two frames. Members stay null when no frame qualified or an
		/// exception interrupted GetCorrectedJointValues.
		/// </summary>
		private class CorrectedJointValues
		{
			/// <summary>
			/// Index of the first frame whose depthMax was above zero; stays null if none in the
			/// range had it.
			/// </summary>
			public int? firstFrameIndex;
			/// <summary>
			/// Overwritten on every qualifying frame, so after the scan it names the last one.
			/// </summary>
			public int? lastFrameIndex;
			public CoordinatePositionAndMovementInfo coordinatePositionAndMovementInfo;
			public CorrectedJointValuesAt correctedJointValuesAtFirst;
			public CorrectedJointValuesAt correctedJointValuesAtLast;
		}
		/// <summary>
		/// Running statistics over the qualifying frames. _AtFirst values come from the first such
		/// frame, _MinValue and _MaxValue are the extremes seen, and _MaxChange is the largest
		/// absolute distance from the _AtFirst value; null means no frame has fed the field yet.
		/// </summary>
		private class CoordinatePositionAndMovementInfo
		{
			/// <summary>
			/// Shoulder fields are fed from sphere 4 for the left names and sphere 8 for the right
			/// names.
			/// </summary>
			public double? shoulderLeft_X_AtFirst;
			public double? shoulderLeft_X_MinValue;
			public double? shoulderLeft_X_MaxValue;
			public double? shoulderLeft_X_MaxChange;
			public double? shoulderRight_X_AtFirst;
			public double? shoulderRight_X_MinValue;
			public double? shoulderRight_X_MaxValue;
			public double? shoulderRight_X_MaxChange;
			/// <summary>
			/// Wrist fields keep only the starting value and drift, fed from spheres 6 and 10; no
			/// range is tracked for them.
			/// </summary>
			public double? wristLeft_X_AtFirst;
			public double? wristLeft_X_MaxChange;
			public double? wristRight_X_AtFirst;
			public double? wristRight_X_MaxChange;
			/// <summary>
			/// Hip fields are fed from spheres 12 and 16.
			/// </summary>
			public double? hipLeft_X_AtFirst;
			public double? hipLeft_X_MinValue;
			public double? hipLeft_X_MaxValue;
			public double? hipLeft_X_MaxChange;
			public double? hipRight_X_AtFirst;
			public double? hipRight_X_MinValue;
			public double? hipRight_X_MaxValue;
			public double? hipRight_X_MaxChange;
			/// <summary>
			/// Knee fields are fed from spheres 13 and 17.
			/// </summary>
			public double? kneeLeft_X_AtFirst;
			public double? kneeLeft_X_MinValue;
			public double? kneeLeft_X_MaxValue;
			public double? kneeLeft_X_MaxChange;
			public double? kneeRight_X_AtFirst;
			public double? kneeRight_X_MinValue;
			public double? kneeRight_X_MaxValue;
			public double? kneeRight_X_MaxChange;
			/// <summary>
			/// Fed from sphere 20's X; only the start and the drift are kept.
			/// </summary>
			public double? spineShoulder_X_AtFirst;
			public double? spineShoulder_X_MaxChange;
			/// <summary>
			/// Spine base uses sphere 0's Z rather than X; AtLast is the Z of the last qualifying
			/// frame, and the min–max range is the divisor of the normalized sway rows.
			/// </summary>
			public double? spineBase_Z_AtFirst;
			public double? spineBase_Z_AtLast;
			public double? spineBase_Z_MinValue;
			public double? spineBase_Z_MaxValue;

			/// <summary>
			/// Folds one sample into a running minimum where null means no sample yet:
			/// MinValue(null, 0.4) is 0.4 and MinValue(0.3, 0.4) is 0.3.
			/// </summary>
			public double MinValue(double? a, double b)
			{
				if(a == null)
				{
					return b;
				}
				return Math.Min(a.Value, b);
			}
			/// <summary>
			/// Running-maximum counterpart of MinValue, also used to grow the _MaxChange fields:
			/// MaxValue(0.02, 0.03) is 0.03.
			/// </summary>
			public double MaxValue(double? a, double b)
			{
				if (a == null)
				{
					return b;
				}
				return Math.Max(a.Value, b);
			}
		}
		/// <summary>
		/// Joint data for one frame plus the foot point found in that frame's depth image by
		/// GetCorrectedJointValuesAt.
		/// </summary>
		private class CorrectedJointValuesAt
		{
			public SpheresList jointsValues;
			/// <summary>
			/// Point chosen by GetCorrectedFoot_m for the swing-side ankle and foot, multiplied
			/// back by 10 after the depth search.
			/// </summary>
			public Vector3 correctedStretchSideFoot;
		}

		/// <summary>
		/// typeScreen picks the title prefix: 0 gives "LIVE " plus the title, 1 and 2 prefix the
		/// matching playback file name from WorkSpace, and any other value leaves windowsTitle
		/// null.
		/// </summary>
		public 所作美RangeOfMotion_ストライド(string title, byte typeScreen, Side side)
		{
			InitializeComponent();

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

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove is only called when IsMovable is set; this handler runs on a left-button
			// press, which DragMove needs.
			if(this.IsMovable)
			{
				DragMove();
			}
		}

		/// <summary>
		/// Cleared by Paint at the end of each call and raised again by UpdateInfo or
		/// ForceUpdateFlag, so it tells whether new data arrived since the last paint.
		/// </summary>
		bool updateInfo = true;
		/// <summary>
		/// Lets callers raise the flag directly without passing joint data through UpdateInfo.
		/// </summary>
		public void ForceUpdateFlag()
		{
			updateInfo = true;
		}

		private void AutomaticStop_Timer_Tick(object sender, EventArgs e)
		{
			// The timer is stopped and dropped first, so it cannot tick again and
			// CancelAutoStopTime or Window_Unloaded then find nothing to stop.
			automaticStop_Timer.Stop();
			automaticStop_Timer = null;

			// Acts only while the second view is still recording; if recording already ended, the
			// tick does nothing more.
			if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
			{
				// The flag is raised before btRecPress is called, so it is already set during that
				// call.
				WorkSpace.StopRecord_CaseFlag = true;
				WorkSpace.workSpace_RecordControl2.btRecPress();
			}
		}

		/// <summary>
		/// 計算・灰色表示
		/// </summary>
		public void UpdateInfo(SpheresList sphereList)
		{
			// Paint clears the flag; this raises it again, and either way it ends up true.
			if (!updateInfo)
			{
				updateInfo = true;
			}
		}

		public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
		{
			// The end point keeps sphere 0's X and Z and takes only sphere 3's Y, so the line is
			// vertical however the body leans between them.
			_3D_geometric.Line(System.Drawing.Color.Orange, sphereList.GetPositionSphere(0).X, sphereList.GetPositionSphere(0).Y, sphereList.GetPositionSphere(0).Z
					, sphereList.GetPositionSphere(0).X, sphereList.GetPositionSphere(3).Y, sphereList.GetPositionSphere(0).Z, 255, 10);

			// Spheres 12–14 and 16–18 are drawn as two separate orange segments.
			OpenTK.Vector3 y12 = sphereList.GetPositionSphere(12);
			OpenTK.Vector3 y14 = sphereList.GetPositionSphere(14);
			OpenTK.Vector3 y16 = sphereList.GetPositionSphere(16);
			OpenTK.Vector3 y18 = sphereList.GetPositionSphere(18);

			_3D_geometric.Line(System.Drawing.Color.Orange, y12.X, y12.Y, y12.Z, y14.X, y14.Y, y14.Z, 255, 10);
			_3D_geometric.Line(System.Drawing.Color.Orange, y16.X, y16.Y, y16.Z, y18.X, y18.Y, y18.Z, 255, 10);

			// An exact float comparison: only a view angle of exactly 270 draws the two shoulder
			// lines.
			if (angleY == 270)
			{

				OpenTK.Vector3 y4 = sphereList.GetPositionSphere(4);
				OpenTK.Vector3 y8 = sphereList.GetPositionSphere(8);

				/* 奥 */
				//片方の肩から、もう片方の肩の方向に線を引く（線の色はなんでもいいです）
				//Red前から見た左右の肩

				/* 左右の肩を結ぶ線 */
				OpenTK.Vector3 normarizeVector = new Vector3(y8.X - y4.X, y8.Y - y4.Y, y8.Z - y4.Z);
				// Each end is pushed 3 units outward along the 4–8 direction: with sphere 4 at
				// (0,0,0) and 8 at (1,0,0), y8 becomes (4,0,0), then y4 becomes (-3,0,0). Moving
				// y8 first leaves the reverse direction unchanged, since y8 stays on the same
				// line.
				normarizeVector.Normalize();
				y8 += 3.0f * normarizeVector;

				OpenTK.Vector3 normarizeVector2 = new Vector3(y4.X - y8.X, y4.Y - y8.Y, y4.Z - y8.Z);
				normarizeVector2.Normalize();
				y4 += 3.0f * normarizeVector2;

				// Red line through both shoulders, reaching 3 units beyond each.
				_3D_geometric.Line(System.Drawing.Color.Red, y4.X, y4.Y, y4.Z, y8.X, y8.Y, y8.Z, 255, 10);

				/* 手前 */
				//上から見た左右の肩から、もう片方の肩の方向に線を引く（線の色はなんでもいいです）

				y4 = sphereList.GetPositionSphere(4);
				// Fresh copies of spheres 4 and 8 are read because the previous block moved both
				// ends.
				y8 = sphereList.GetPositionSphere(8);
				OpenTK.Vector3 sphere20 = sphereList.GetPositionSphere(20);
				// Both shoulders take sphere 20's Y and Z so only their X survives; the orange
				// line lies level at sphere 20's height and depth and is extended 3 units each
				// side like the red one.
				y4.Y = y8.Y = sphere20.Y;
				y4.Z = y8.Z = sphere20.Z;

				normarizeVector = new Vector3(y8.X - y4.X, y8.Y - y4.Y, y8.Z - y4.Z);
				normarizeVector.Normalize();
				y8 += 3.0f * normarizeVector;

				normarizeVector2 = new Vector3(y4.X - y8.X, y4.Y - y8.Y, y4.Z - y8.Z);
				normarizeVector2.Normalize();
				y4 += 3.0f * normarizeVector2;

				_3D_geometric.Line(System.Drawing.Color.Orange, y4.X, y4.Y, y4.Z, y8.X, y8.Y, y8.Z, 255, 10);
			}
			// Marks the current data as drawn; UpdateInfo or ForceUpdateFlag raises the flag
			// again.
			updateInfo = false;
		}

		private void WriteInfo_Thread()
		{
		}

		#region 描画部

		/// <summary>
		/// Draws one yellow dashed vertical guide on the 2D overlay at point 20's X, from point 3's
		/// Y moved 20 units up to the Y of point 15 for Side.Left or 19 otherwise. Any exception,
		/// such as a list with fewer than 21 points, is logged at Debug level and the guide is
		/// skipped.
		/// </summary>
		public void _2D_Paint(DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
		{
			try
			{
				// The live view draws nothing; only playback screens 1 and 2 get the guide.
				if (typeScreen == 0) return;

				// When crop is set, 250 is taken off the X coordinate before any mirroring.
				float cropX = crop ? 250 : 0;

				// Example: point 20 at X 700 with crop gives 450 when kagami is true and 1500 −
				// 450 = 1050 when it is false.
				float x = kagami ?
							(float)_2DPointsInfo[20].X - cropX ://（閾値）
							1500 - ((float)_2DPointsInfo[20].X - cropX);//（閾値）

				float Y1 = (float)_2DPointsInfo[3].Y;
				// Bottom end of the guide: point 15 for Side.Left, 19 otherwise.
				float Y2 = (float)_2DPointsInfo[side == Side.Left ? 15 : 19].Y;

				/* デバック時の線 */
				Y1 -= 20;

				Pen pen = new Pen(Brushes.Yellow, 5);
				pen.DashStyle = DashStyles.Dash;

				// Both ends share x, so the dashed line is vertical.
				dc.DrawLine(pen, new Point(x, Y1), new Point(x, Y2));
			}
			catch (Exception ex)
			{
				LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
			}
		}

		#endregion


		/// <summary>
		/// Releases this window's slot in MeasureHelper for its screen type and clears
		/// WorkSpace.liveComment; a typeScreen other than 0–2 leaves every slot untouched.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
			switch (typeScreen)
			{
				case 0: MeasureHelper.measureControlLive = null; break;
				case 1: MeasureHelper.measureControlPlay1 = null; break;
				case 2: MeasureHelper.measureControlPlay2 = null; break;
			}
			WorkSpace.liveComment = "";
		}

		/// <summary>
		/// 測定値の変数の初期化
		/// </summary>
		public void Reset()
		{
		}

		/// <summary>
		/// Writes title_score.csv into the recording folder path: a header row from two application
		/// resources, then one name/value row per measure with values formatted N3. All inputs come
		/// from GetCorrectedJointValues. Any exception, including a null nullable value, ends the
		/// writing at that row and is logged at Debug level, and the writer is still closed in
		/// finally.
		/// </summary>
		public void RecordMaxScore(string path)
		{
			CsvFileWriter writer = null;

			try {
				// The file name is the title plus _score.csv inside path, joined with a literal
				// backslash.
				writer = new CsvFileWriter(path + @"\" + title + "_score.csv");

				// One row object is reused for every line; each block clears it before adding its
				// name and value.
				CsvRow row = new CsvRow();

				// If either resource key is missing, TryFindResource returns null and ToString
				// throws into the catch below before any row is written.
				row.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
				row.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());

				writer.WriteRow(row);

				// If no frame in the range had depth data, the AtFirst and AtLast members are null
				// and the next line throws, so only the header row is written.
				CorrectedJointValues correctedJointValues = GetCorrectedJointValues(path);

				// The single-frame measures below all read the last qualifying frame.
				SpheresList lastJointValues = correctedJointValues.correctedJointValuesAtLast.jointsValues;
				CoordinatePositionAndMovementInfo coordinatePositionInfo = correctedJointValues.coordinatePositionAndMovementInfo;

				row.Clear();
				row.Add("体幹前後の傾き");
				// Difference in Z between sphere 20 and sphere 0 of the last qualifying frame;
				// positive when sphere 20 lies farther along Z.
				double result = lastJointValues.GetPositionSphere(20).Z - lastJointValues.GetPositionSphere(0).Z;
				row.Add(result.ToString("N3"));
				writer.WriteRow(row);

				row.Clear();
				row.Add("体幹左右の傾き");
				// Same difference taken on X.
				result = lastJointValues.GetPositionSphere(20).X - lastJointValues.GetPositionSphere(0).X;
				row.Add(result.ToString("N3"));
				writer.WriteRow(row);

				// The Side.Left block and the else block write the same row names with mirrored
				// joints: the pelvis and shoulder angles swap the 16/12 and 8/4 pairs along with
				// their direction and flag arguments, and the two knee rows swap the 17-16-18 and
				// 13-12-14 triples.
				if (side == Side.Left)
				{
					row.Clear();
					row.Add("水平面での骨盤角度");
					result = lastJointValues.DrawCompareBonesOnPlane(3, -1, 0, 16, 12, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, true, false);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("水平面での左右肩間の角度");
					result = lastJointValues.DrawCompareBonesOnPlane(3, -1, 0, 8, 4, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, true, false);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("前額面での左右肩間の角度");
					result = lastJointValues.DrawCompareBonesOnPlane(1, -1, 0, 8, 4, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("手が左右に動く_左");
					// The cast throws if the field is still null, which happens only when no frame
					// qualified.
					result = (double) coordinatePositionInfo.wristLeft_X_MaxChange;
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("手が左右に動く_右");
					result = (double) coordinatePositionInfo.wristRight_X_MaxChange;
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("肩の立脚側へのスウェイ");
					// Mean of the left and right maximum drift: 0.04 and 0.06 give 0.05. If either
					// is null the nullable sum is null and the cast throws.
					result = (double)(coordinatePositionInfo.shoulderLeft_X_MaxChange + coordinatePositionInfo.shoulderRight_X_MaxChange) / 2;
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("腰の立脚側へのスウェイ");
					result = (double)(coordinatePositionInfo.hipLeft_X_MaxChange + coordinatePositionInfo.hipRight_X_MaxChange) / 2;
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("膝の立脚側へのスウェイ");
					result = (double)(coordinatePositionInfo.kneeLeft_X_MaxChange + coordinatePositionInfo.kneeRight_X_MaxChange) / 2;
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("進展側膝の角度");
					// For Side.Left the 17-16-18 triple is reported as the extension side and
					// 13-12-14 as the flexion side; the else branch swaps them.
					result = lastJointValues.CheckAngle_Spheres(17, 16, 18);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("屈曲側膝の角度");
					result = lastJointValues.CheckAngle_Spheres(13, 12, 14);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("矢状面での軸足伸展角度");
					result = lastJointValues.DrawCompareBonesOnPlane(2, 16, 17, 0, 1, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
					// Shifts the angle by 180 toward zero: 170 becomes -10, -170 becomes 10 and
					// exactly 0 becomes -180.
					result = (0 <= result) ? result - 180 : result + 180;
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("つま先が外に向く");
					// Horizontal-plane angle between the -Z reference and the segment from sphere
					// 18 to sphere 19 with the left-hand direction; the else branch uses spheres
					// 14 and 15 with the right-hand direction.
					result = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 0, -1), lastJointValues.GetPositionSphere(18), lastJointValues.GetPositionSphere(19), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);
				}
				else
				{
					row.Clear();
					row.Add("水平面での骨盤角度");
					result = lastJointValues.DrawCompareBonesOnPlane(3, 0, -1, 12, 16, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, true, false);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("水平面での左右肩間の角度");
					result = lastJointValues.DrawCompareBonesOnPlane(3, 0, -1, 4, 8, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, true, false);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("前額面での左右肩間の角度");
					result = lastJointValues.DrawCompareBonesOnPlane(1, 0, -1, 4, 8, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);//閾値
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("手が左右に動く_左");
					result = (double)coordinatePositionInfo.wristLeft_X_MaxChange;
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("手が左右に動く_右");
					result = (double)coordinatePositionInfo.wristRight_X_MaxChange;
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("肩の立脚側へのスウェイ");
					result = (double)(coordinatePositionInfo.shoulderLeft_X_MaxChange + coordinatePositionInfo.shoulderRight_X_MaxChange) / 2;
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("腰の立脚側へのスウェイ");
					result = (double)(coordinatePositionInfo.hipLeft_X_MaxChange + coordinatePositionInfo.hipRight_X_MaxChange) / 2;
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("膝の立脚側へのスウェイ");
					result = (double)(coordinatePositionInfo.kneeLeft_X_MaxChange + coordinatePositionInfo.kneeRight_X_MaxChange) / 2;
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("進展側膝の角度");
					result = lastJointValues.CheckAngle_Spheres(13, 12, 14);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("屈曲側膝の角度");
					result = lastJointValues.CheckAngle_Spheres(17, 16, 18);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("矢状面での軸足伸展角度");
					result = lastJointValues.DrawCompareBonesOnPlane(2, 12, 13, 0, 1, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
					result = (0 <= result) ? result - 180 : result + 180;
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("つま先が外に向く");
					result = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 0, -1), lastJointValues.GetPositionSphere(14), lastJointValues.GetPositionSphere(15), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);
				}

				#region サンプル.csv向け
				// Rows suffixed 2 compute the trunk, pelvis and shoulder measures as _3D_geometric
				// plane angles against fixed reference axes instead of DrawCompareBonesOnPlane,
				// and normalize the sway measures by the spine-base Z range.
				row.Clear();
				row.Add("体幹前後の傾き2");
				// The reference is the +Y axis from the origin, and the trunk segment runs from
				// sphere 0 to sphere 20.
				result = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), lastJointValues.GetPositionSphere(0), lastJointValues.GetPositionSphere(20), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
				row.Add(result.ToString("N3"));
				writer.WriteRow(row);

				row.Clear();
				row.Add("体幹左右の傾き2");
				result = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), lastJointValues.GetPositionSphere(0), lastJointValues.GetPositionSphere(20), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
				row.Add(result.ToString("N3"));
				writer.WriteRow(row);

				if (side == Side.Left)
				{
					row.Clear();
					row.Add("水平面での骨盤角度2");
					// The reference axis is -X for Side.Left and +X in the else branch, with the
					// joint pair order and direction reversed to match.
					result = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), lastJointValues.GetPositionSphere(16), lastJointValues.GetPositionSphere(12), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("水平面での左右肩間の角度2");
					result = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), lastJointValues.GetPositionSphere(8), lastJointValues.GetPositionSphere(4), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("前額面での左右肩間の角度2");
					result = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), lastJointValues.GetPositionSphere(8), lastJointValues.GetPositionSphere(4), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("肩の立脚側へのスウェイ2");
					// Normalized sway: the mean of the left and right X ranges divided by the
					// spine-base Z range. Example: shoulder ranges 0.06 and 0.08 average 0.07, and
					// a Z range of 0.35 gives 0.200. A zero Z range yields Infinity or NaN in
					// double arithmetic rather than an exception.
					result = (Math.Abs(coordinatePositionInfo.shoulderLeft_X_MaxValue.Value - coordinatePositionInfo.shoulderLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.shoulderRight_X_MaxValue.Value - coordinatePositionInfo.shoulderRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_MinValue.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("腰の立脚側へのスウェイ2");
					result = (Math.Abs(coordinatePositionInfo.hipLeft_X_MaxValue.Value - coordinatePositionInfo.hipLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.hipRight_X_MaxValue.Value - coordinatePositionInfo.hipRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_MinValue.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("膝の立脚側へのスウェイ2");
					result = (Math.Abs(coordinatePositionInfo.kneeLeft_X_MaxValue.Value - coordinatePositionInfo.kneeLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.kneeRight_X_MaxValue.Value - coordinatePositionInfo.kneeRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_MinValue.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("進展側膝の角度2");
					result = lastJointValues.CheckAngle_Spheres(17, 16, 18);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("屈曲側膝の角度2");
					result = lastJointValues.CheckAngle_Spheres(13, 12, 14);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("矢状面での軸足伸展角度2");
					// Sagittal angle between the 16–17 segment and the 1–0 segment; the else
					// branch uses 12–13 instead.
					result = _3D_geometric.Caluculate_SagittalPlaneAngle(lastJointValues.GetPositionSphere(16), lastJointValues.GetPositionSphere(17), lastJointValues.GetPositionSphere(1), lastJointValues.GetPositionSphere(0), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("つま先が外に向く2");
					result = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 0, -1), lastJointValues.GetPositionSphere(18), lastJointValues.GetPositionSphere(19), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);
				}
				else
				{
					row.Clear();
					row.Add("水平面での骨盤角度2");
					result = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), lastJointValues.GetPositionSphere(12), lastJointValues.GetPositionSphere(16), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("水平面での左右肩間の角度2");
					result = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), lastJointValues.GetPositionSphere(4), lastJointValues.GetPositionSphere(8), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("前額面での左右肩間の角度2");
					result = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), lastJointValues.GetPositionSphere(4), lastJointValues.GetPositionSphere(8), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("肩の立脚側へのスウェイ2");
					result = (Math.Abs(coordinatePositionInfo.shoulderLeft_X_MaxValue.Value - coordinatePositionInfo.shoulderLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.shoulderRight_X_MaxValue.Value - coordinatePositionInfo.shoulderRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_MinValue.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("腰の立脚側へのスウェイ2");
					result = (Math.Abs(coordinatePositionInfo.hipLeft_X_MaxValue.Value - coordinatePositionInfo.hipLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.hipRight_X_MaxValue.Value - coordinatePositionInfo.hipRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_MinValue.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("膝の立脚側へのスウェイ2");
					result = (Math.Abs(coordinatePositionInfo.kneeLeft_X_MaxValue.Value - coordinatePositionInfo.kneeLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.kneeRight_X_MaxValue.Value - coordinatePositionInfo.kneeRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_MinValue.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("進展側膝の角度2");
					result = lastJointValues.CheckAngle_Spheres(13, 12, 14);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("屈曲側膝の角度2");
					result = lastJointValues.CheckAngle_Spheres(17, 16, 18);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("矢状面での軸足伸展角度2");
					result = _3D_geometric.Caluculate_SagittalPlaneAngle(lastJointValues.GetPositionSphere(12), lastJointValues.GetPositionSphere(13), lastJointValues.GetPositionSphere(1), lastJointValues.GetPositionSphere(0), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("つま先が外に向く2");
					result = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 0, -1), lastJointValues.GetPositionSphere(14), lastJointValues.GetPositionSphere(15), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);
				}
				#endregion

				#region ストライド
				// Keeps the analysis on the instance; the values below are the same objects used
				// for the earlier rows.
				this.correctedJointValues = correctedJointValues;

				// First-frame data is read only by the toe-out row at the end of each branch.
				SpheresList firstJointValues = correctedJointValues.correctedJointValuesAtFirst.jointsValues;
				Vector3 firstCorrectedStretchSideFoot = correctedJointValues.correctedJointValuesAtFirst.correctedStretchSideFoot;

				lastJointValues = correctedJointValues.correctedJointValuesAtLast.jointsValues;
				Vector3 lastCorrectedStretchSideFoot = correctedJointValues.correctedJointValuesAtLast.correctedStretchSideFoot;

				row.Clear();
				row.Add("体幹前後の傾き3");
				// Rows suffixed 3 repeat the suffix-2 formulas for trunk, pelvis, shoulders, sways
				// and knees, and add rows that depend on the last-frame spine-base Z, the shin and
				// the corrected foot points.
				result = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), lastJointValues.GetPositionSphere(0), lastJointValues.GetPositionSphere(20), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
				row.Add(result.ToString("N3"));
				writer.WriteRow(row);

				row.Clear();
				row.Add("体幹左右の傾き3");
				result = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), lastJointValues.GetPositionSphere(0), lastJointValues.GetPositionSphere(20), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
				row.Add(result.ToString("N3"));
				writer.WriteRow(row);

				#region 進展
				if (side == Side.Left)
				{
					row.Clear();
					row.Add("水平面での骨盤角度3");
					result = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), lastJointValues.GetPositionSphere(16), lastJointValues.GetPositionSphere(12), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("水平面での左右肩間の角度3");
					result = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), lastJointValues.GetPositionSphere(8), lastJointValues.GetPositionSphere(4), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("前額面での左右肩間の角度3");
					result = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), lastJointValues.GetPositionSphere(8), lastJointValues.GetPositionSphere(4), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("肩の立脚側へのスウェイ3");
					result = (Math.Abs(coordinatePositionInfo.shoulderLeft_X_MaxValue.Value - coordinatePositionInfo.shoulderLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.shoulderRight_X_MaxValue.Value - coordinatePositionInfo.shoulderRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_MinValue.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("腰の立脚側へのスウェイ3");
					result = (Math.Abs(coordinatePositionInfo.hipLeft_X_MaxValue.Value - coordinatePositionInfo.hipLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.hipRight_X_MaxValue.Value - coordinatePositionInfo.hipRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_MinValue.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("膝の立脚側へのスウェイ3");
					result = (Math.Abs(coordinatePositionInfo.kneeLeft_X_MaxValue.Value - coordinatePositionInfo.kneeLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.kneeRight_X_MaxValue.Value - coordinatePositionInfo.kneeRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_MinValue.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("肩の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3");
					// Variant of the sway rows whose divisor runs from the spine-base Z of the
					// last qualifying frame to the maximum instead of the full min–max range: with
					// a maximum of 1.9 and a last value of 1.7 the divisor is 0.2.
					result = (Math.Abs(coordinatePositionInfo.shoulderLeft_X_MaxValue.Value - coordinatePositionInfo.shoulderLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.shoulderRight_X_MaxValue.Value - coordinatePositionInfo.shoulderRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_AtLast.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("腰の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3");
					result = (Math.Abs(coordinatePositionInfo.hipLeft_X_MaxValue.Value - coordinatePositionInfo.hipLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.hipRight_X_MaxValue.Value - coordinatePositionInfo.hipRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_AtLast.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("膝の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3");
					result = (Math.Abs(coordinatePositionInfo.kneeLeft_X_MaxValue.Value - coordinatePositionInfo.kneeLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.kneeRight_X_MaxValue.Value - coordinatePositionInfo.kneeRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_AtLast.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("進展側膝の角度3");
					result = lastJointValues.CheckAngle_Spheres(17, 16, 18);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("矢状面での進展側脛とZ軸が成す角度3");
					// Sagittal angle of the segment from sphere 18 to sphere 17 against the -Z
					// axis.
					result = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 0, -1), lastJointValues.GetPositionSphere(18), lastJointValues.GetPositionSphere(17), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("屈曲側膝の角度3");
					result = lastJointValues.CheckAngle_Spheres(13, 12, 14);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("矢状面での軸足伸展角度3");
					result = _3D_geometric.Caluculate_SagittalPlaneAngle(lastJointValues.GetPositionSphere(16), lastJointValues.GetPositionSphere(17), lastJointValues.GetPositionSphere(1), lastJointValues.GetPositionSphere(0), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("前後足首のZ座標差におけるSpineBaseZ座標の位置3");
					// Where sphere 0's Z falls between the two ankles, as a fraction measured from
					// sphere 18: with 18 at Z 2.0, 14 at 1.2 and 0 at 1.6 the value is 0.4 / 0.8 =
					// 0.5. Equal ankle Z values make the float division non-finite.
					result = (lastJointValues.GetPositionSphere(18).Z - lastJointValues.GetPositionSphere(0).Z) / (lastJointValues.GetPositionSphere(18).Z - lastJointValues.GetPositionSphere(14).Z);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					// Toe-out is computed on the XZ plane only: Y is zeroed for the swing-side
					// ankle (sphere 18 here) and for the corrected foot point of each frame.
					Vector3 firstSwingSideAnkle = new Vector3(firstJointValues.GetPositionSphere(18));
					Vector3 firstSwingSideAnkleOnXZ = new Vector3(firstSwingSideAnkle.X, 0, firstSwingSideAnkle.Z);
					Vector3 firstCorrectedStretchSideFootOnXZ = new Vector3(firstCorrectedStretchSideFoot.X, 0, firstCorrectedStretchSideFoot.Z);

					Vector3 lastSwingSideAnkle = new Vector3(lastJointValues.GetPositionSphere(18));
					Vector3 lastSwingSideAnkleOnXZ = new Vector3(lastSwingSideAnkle.X, 0, lastSwingSideAnkle.Z);
					Vector3 lastCorrectedStretchSideFootOnXZ = new Vector3(lastCorrectedStretchSideFoot.X, 0, lastCorrectedStretchSideFoot.Z);

					// The first frame's ankle-to-foot distance is the divisor for both frames, so
					// the angle change reflects X movement measured against the first frame's
					// span.
					double swingSideAnkleToCorrectedStretchSideFootDistance = Vector3.Subtract(firstCorrectedStretchSideFootOnXZ, firstSwingSideAnkleOnXZ).Length;
					double firstAnkleToFootInHorizontalPlane_leftRight = (firstCorrectedStretchSideFootOnXZ.X - firstSwingSideAnkleOnXZ.X);
					// asin of the X offset over that distance, in degrees. Example: a first offset
					// of 0.05 over 0.10 gives 30, and a last offset of 0.0707 gives 45, so the row
					// is 15. A zero distance, or a last offset larger than the first distance,
					// makes the row NaN.
					double firstAngle_swingSideFootFromCorrectedStretchSideFoot = (Math.Asin(firstAnkleToFootInHorizontalPlane_leftRight / swingSideAnkleToCorrectedStretchSideFootDistance)) * 180 / Math.PI;
					double lastAnkleToFootInHorizontalPlane_leftRight = (lastCorrectedStretchSideFootOnXZ.X - lastSwingSideAnkleOnXZ.X);
					double lastAngle_swingSideFootFromCorrectedStretchSideFoot = (Math.Asin(lastAnkleToFootInHorizontalPlane_leftRight / swingSideAnkleToCorrectedStretchSideFootDistance)) * 180 / Math.PI;
					result = lastAngle_swingSideFootFromCorrectedStretchSideFoot  - firstAngle_swingSideFootFromCorrectedStretchSideFoot;

					row.Clear();
					row.Add("つま先が外に向く3");
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);
				}
				#endregion

				#region 伸展
				else
				{
					row.Clear();
					row.Add("水平面での骨盤角度3");
					result = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), lastJointValues.GetPositionSphere(12), lastJointValues.GetPositionSphere(16), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("水平面での左右肩間の角度3");
					result = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), lastJointValues.GetPositionSphere(4), lastJointValues.GetPositionSphere(8), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("前額面での左右肩間の角度3");
					result = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), lastJointValues.GetPositionSphere(4), lastJointValues.GetPositionSphere(8), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("肩の立脚側へのスウェイ3");
					result = (Math.Abs(coordinatePositionInfo.shoulderLeft_X_MaxValue.Value - coordinatePositionInfo.shoulderLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.shoulderRight_X_MaxValue.Value - coordinatePositionInfo.shoulderRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_MinValue.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("腰の立脚側へのスウェイ3");
					result = (Math.Abs(coordinatePositionInfo.hipLeft_X_MaxValue.Value - coordinatePositionInfo.hipLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.hipRight_X_MaxValue.Value - coordinatePositionInfo.hipRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_MinValue.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("膝の立脚側へのスウェイ3");
					result = (Math.Abs(coordinatePositionInfo.kneeLeft_X_MaxValue.Value - coordinatePositionInfo.kneeLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.kneeRight_X_MaxValue.Value - coordinatePositionInfo.kneeRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_MinValue.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("肩の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3");
					result = (Math.Abs(coordinatePositionInfo.shoulderLeft_X_MaxValue.Value - coordinatePositionInfo.shoulderLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.shoulderRight_X_MaxValue.Value - coordinatePositionInfo.shoulderRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_AtLast.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("腰の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3");
					result = (Math.Abs(coordinatePositionInfo.hipLeft_X_MaxValue.Value - coordinatePositionInfo.hipLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.hipRight_X_MaxValue.Value - coordinatePositionInfo.hipRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_AtLast.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("膝の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3");
					result = (Math.Abs(coordinatePositionInfo.kneeLeft_X_MaxValue.Value - coordinatePositionInfo.kneeLeft_X_MinValue.Value) + Math.Abs(coordinatePositionInfo.kneeRight_X_MaxValue.Value - coordinatePositionInfo.kneeRight_X_MinValue.Value)) / 2 / Math.Abs(coordinatePositionInfo.spineBase_Z_MaxValue.Value - coordinatePositionInfo.spineBase_Z_AtLast.Value);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("進展側膝の角度3");
					result = lastJointValues.CheckAngle_Spheres(13, 12, 14);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("矢状面での進展側脛とZ軸が成す角度3");
					result = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 0, -1), lastJointValues.GetPositionSphere(14), lastJointValues.GetPositionSphere(13), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);


					row.Clear();
					row.Add("屈曲側膝の角度3");
					result = lastJointValues.CheckAngle_Spheres(17, 16, 18);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("矢状面での軸足伸展角度3");
					result = _3D_geometric.Caluculate_SagittalPlaneAngle(lastJointValues.GetPositionSphere(12), lastJointValues.GetPositionSphere(13), lastJointValues.GetPositionSphere(1), lastJointValues.GetPositionSphere(0), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					row.Clear();
					row.Add("前後足首のZ座標差におけるSpineBaseZ座標の位置3");
					// Mirror of the Side.Left ratio, measured from sphere 14 toward sphere 18.
					result = (lastJointValues.GetPositionSphere(14).Z - lastJointValues.GetPositionSphere(0).Z) / (lastJointValues.GetPositionSphere(14).Z - lastJointValues.GetPositionSphere(18).Z);
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);

					// The swing-side ankle here is sphere 14, matching the swing pair chosen in
					// GetCorrectedJointValuesAt for the else side.
					Vector3 firstSwingSideAnkle = new Vector3(firstJointValues.GetPositionSphere(14));
					Vector3 firstSwingSideAnkleOnXZ = new Vector3(firstSwingSideAnkle.X, 0, firstSwingSideAnkle.Z);
					Vector3 firstCorrectedStretchSideFootOnXZ = new Vector3(firstCorrectedStretchSideFoot.X, 0, firstCorrectedStretchSideFoot.Z);

					Vector3 lastSwingSideAnkle = new Vector3(lastJointValues.GetPositionSphere(14));
					Vector3 lastSwingSideAnkleOnXZ = new Vector3(lastSwingSideAnkle.X, 0, lastSwingSideAnkle.Z);
					Vector3 lastCorrectedStretchSideFootOnXZ = new Vector3(lastCorrectedStretchSideFoot.X, 0, lastCorrectedStretchSideFoot.Z);

					double swingSideAnkleToCorrectedStretchSideFootDistance = Vector3.Subtract(firstCorrectedStretchSideFootOnXZ, firstSwingSideAnkleOnXZ).Length;
					// The X offset is negated so the right side's angle keeps the same sign sense
					// as the left side's.
					double firstAnkleToFootInHorizontalPlane_leftRight = (firstCorrectedStretchSideFootOnXZ.X - firstSwingSideAnkleOnXZ.X) * -1;
					double firstAngle_swingSideFootFromCorrectedStretchSideFoot = (Math.Asin(firstAnkleToFootInHorizontalPlane_leftRight / swingSideAnkleToCorrectedStretchSideFootDistance)) * 180 / Math.PI;
					double lastAnkleToFootInHorizontalPlane_leftRight = (lastCorrectedStretchSideFootOnXZ.X - lastSwingSideAnkleOnXZ.X) * -1;
					double lastAngle_swingSideFootFromCorrectedStretchSideFoot = (Math.Asin(lastAnkleToFootInHorizontalPlane_leftRight / swingSideAnkleToCorrectedStretchSideFootDistance)) * 180 / Math.PI;
					result = lastAngle_swingSideFootFromCorrectedStretchSideFoot - firstAngle_swingSideFootFromCorrectedStretchSideFoot;

					row.Clear();
					row.Add("つま先が外に向く3");
					row.Add(result.ToString("N3"));
					writer.WriteRow(row);
				}
				#endregion

				#endregion
			}
			catch (Exception ex) {
				// Any failure during analysis or writing ends the export here and is only logged
				// at Debug level.
				LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
			}
			finally {
				// Close then Dispose, with the local cleared afterward; runs whether or not
				// writing succeeded.
				if(writer != null) {
					writer.Close();
					writer.Dispose();
					writer = null;
				}
			}
		}

		/// <summary>
		/// Opens the body and depth recordings in the folder path, scans the frame range once to
		/// gather statistics, then corrects the first and last qualifying frames while both streams
		/// are still open. Exceptions are logged at Normal level and whatever was filled in so far
		/// is returned, so callers must expect null members.
		/// </summary>
		private CorrectedJointValues GetCorrectedJointValues(string path)
		{
			CorrectedJointValues valuesAll = new CorrectedJointValues();

			long nMilliSecond = 0;
			long currentfms = 0;
			TimeSpan audioTimeStamp = TimeSpan.Zero;
			Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
			ushort depthMax = 0;
			List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
			List<HandState> leftHandState = new List<HandState>();
			List<HandState> rightHandState = new List<HandState>();
			List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

			FileStream fsBodyData = null, fsDepthData = null;
			List<long> listFilePositionBodyData = new List<long>();
			List<long> listFilePositionDepthData = new List<long>();

			long startFrame = 0;
			long endFrame = 0;

			try
			{
				// The 21 characters after the last backslash of path form the stem shared by the
				// .kb and .kd file names; a shorter folder name makes Substring throw.
				string ymd = path.Substring(path.LastIndexOf('\\') + 1, 21);
				string filePathBodyData = System.IO.Path.Combine(path, "Kinect-Body-" + ymd + ".kb");
				byte versionBodyData = 0;
				// Fills listFilePositionBodyData with the per-frame offsets used by the Seek calls
				// below and returns the count used as the default end frame.
				long nFrameMaxBodyData = BodyFile.PlayFileGeneric_Open(filePathBodyData, ref fsBodyData, ref listFilePositionBodyData, ref versionBodyData);

				FileStateSave fileStateInfo = new FileStateSave(path + @"\" + @"FileState.info");
				// The stored range is used only when both ends are non-negative; otherwise the
				// loop reads from frame 0 through nFrameMaxBodyData inclusive.
				if (fileStateInfo.fileStateInfo.Start_Frame >= 0 && fileStateInfo.fileStateInfo.End_Frame >= 0)
				{
					startFrame = fileStateInfo.fileStateInfo.Start_Frame;
					endFrame = fileStateInfo.fileStateInfo.End_Frame;
				}
				else
				{
					startFrame = 0;
					endFrame = nFrameMaxBodyData;
				}

				string filePathDepthData = System.IO.Path.Combine(path, "Kinect-Depth-" + ymd + ".kd");
				byte versionDepthData = 0;
				// Depth offsets are indexed by the same frame numbers as the body offsets in
				// GetCorrectedJointValuesAt, so the two files must line up frame for frame.
				BodyFile.PlayFileDepthGeneric_Open(filePathDepthData, ref fsDepthData, ref listFilePositionDepthData, ref versionDepthData);

				// It runs before the corrections below, which read
				// File_Mapping.depthFrameToCameraSpaceTable1_play2.
				File_Mapping.Open_Play2_DepthToSpaceTable(path); // 保存された深度値をZ座標、深度値のインデックスをXY座標に割り当てて3次元座標に変換するファイルを取得する

				CoordinatePositionAndMovementInfo coordinatePositionInfo = new CoordinatePositionAndMovementInfo();
				// One SpheresList is passed by ref to Charge_NewJointsValues on every qualifying
				// frame.
				SpheresList joinsValues = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
				for (long nFrame = startFrame; nFrame <= endFrame; nFrame++)
				{
					// Each frame is located by its stored offset, so reading does not depend on
					// where the previous read left the stream.
					fsBodyData.Seek(listFilePositionBodyData[(int)nFrame], SeekOrigin.Begin);
					BodyFile.PlayFileGeneric_GetFrame(versionBodyData, fsBodyData, ref nMilliSecond, ref currentfms, ref audioTimeStamp, ref floorClipPlane, ref depthMax, joints, leftHandState, rightHandState, jointOrientations);

					// Frames whose depthMax is zero are skipped entirely: they feed no statistic
					// and cannot become the first or last frame.
					if (0 < depthMax)
					{
						short screenBodyId = KinectDrive.CalculateBodyID(typeScreen, joints);
						MeasureHelper.Charge_NewJointsValues(ref joinsValues, floorClipPlane, joints, leftHandState, rightHandState, screenBodyId);

						Vector3 y4 = joinsValues.GetPositionSphere(4);
						Vector3 y8 = joinsValues.GetPositionSphere(8);
						Vector3 y6 = joinsValues.GetPositionSphere(6);
						Vector3 y10 = joinsValues.GetPositionSphere(10);
						Vector3 y12 = joinsValues.GetPositionSphere(12);
						Vector3 y16 = joinsValues.GetPositionSphere(16);
						Vector3 y13 = joinsValues.GetPositionSphere(13);
						Vector3 y17 = joinsValues.GetPositionSphere(17);
						Vector3 y20 = joinsValues.GetPositionSphere(20);
						Vector3 y0 = joinsValues.GetPositionSphere(0);

						// The first qualifying frame fixes the baselines from which every
						// _MaxChange below is measured.
						if (valuesAll.firstFrameIndex == null)
						{
							valuesAll.firstFrameIndex = (int)nFrame;
							coordinatePositionInfo.shoulderLeft_X_AtFirst = y4.X;
							coordinatePositionInfo.shoulderRight_X_AtFirst = y8.X;
							coordinatePositionInfo.wristLeft_X_AtFirst = y6.X;
							coordinatePositionInfo.wristRight_X_AtFirst = y10.X;
							coordinatePositionInfo.hipLeft_X_AtFirst = y12.X;
							coordinatePositionInfo.hipRight_X_AtFirst = y16.X;
							coordinatePositionInfo.kneeLeft_X_AtFirst = y13.X;
							coordinatePositionInfo.kneeRight_X_AtFirst = y17.X;
							coordinatePositionInfo.spineShoulder_X_AtFirst = y20.X;
							coordinatePositionInfo.spineBase_Z_AtFirst = y0.Z;
						}

						// Min and max are updated on every qualifying frame, including the first,
						// so a one-frame range has equal min and max and a zero range.
						coordinatePositionInfo.shoulderLeft_X_MinValue = coordinatePositionInfo.MinValue(coordinatePositionInfo.shoulderLeft_X_MinValue, y4.X);
						coordinatePositionInfo.shoulderRight_X_MinValue = coordinatePositionInfo.MinValue(coordinatePositionInfo.shoulderRight_X_MinValue, y8.X);
						coordinatePositionInfo.hipLeft_X_MinValue = coordinatePositionInfo.MinValue(coordinatePositionInfo.hipLeft_X_MinValue, y12.X);
						coordinatePositionInfo.hipRight_X_MinValue = coordinatePositionInfo.MinValue(coordinatePositionInfo.hipRight_X_MinValue, y16.X);
						coordinatePositionInfo.kneeLeft_X_MinValue = coordinatePositionInfo.MinValue(coordinatePositionInfo.kneeLeft_X_MinValue, y13.X);
						coordinatePositionInfo.kneeRight_X_MinValue = coordinatePositionInfo.MinValue(coordinatePositionInfo.kneeRight_X_MinValue, y17.X);
						coordinatePositionInfo.spineBase_Z_MinValue = coordinatePositionInfo.MinValue(coordinatePositionInfo.spineBase_Z_MinValue, y0.Z);

						coordinatePositionInfo.shoulderLeft_X_MaxValue = coordinatePositionInfo.MaxValue(coordinatePositionInfo.shoulderLeft_X_MaxValue, y4.X);
						coordinatePositionInfo.shoulderRight_X_MaxValue = coordinatePositionInfo.MaxValue(coordinatePositionInfo.shoulderRight_X_MaxValue, y8.X);
						coordinatePositionInfo.hipLeft_X_MaxValue = coordinatePositionInfo.MaxValue(coordinatePositionInfo.hipLeft_X_MaxValue, y12.X);
						coordinatePositionInfo.hipRight_X_MaxValue = coordinatePositionInfo.MaxValue(coordinatePositionInfo.hipRight_X_MaxValue, y16.X);
						coordinatePositionInfo.kneeLeft_X_MaxValue = coordinatePositionInfo.MaxValue(coordinatePositionInfo.kneeLeft_X_MaxValue, y13.X);
						coordinatePositionInfo.kneeRight_X_MaxValue = coordinatePositionInfo.MaxValue(coordinatePositionInfo.kneeRight_X_MaxValue, y17.X);
						coordinatePositionInfo.spineBase_Z_MaxValue = coordinatePositionInfo.MaxValue(coordinatePositionInfo.spineBase_Z_MaxValue, y0.Z);

						// The AtFirst values were set above on the first qualifying iteration, so
						// .Value finds them here. Example: with a first X of 0.10 and later values
						// 0.13 and 0.07, the drift is 0.03 both times and the field stays 0.03.
						coordinatePositionInfo.shoulderLeft_X_MaxChange = coordinatePositionInfo.MaxValue(coordinatePositionInfo.shoulderLeft_X_MaxChange, Math.Abs(coordinatePositionInfo.shoulderLeft_X_AtFirst.Value - y4.X));
						coordinatePositionInfo.shoulderRight_X_MaxChange = coordinatePositionInfo.MaxValue(coordinatePositionInfo.shoulderRight_X_MaxChange, Math.Abs(coordinatePositionInfo.shoulderRight_X_AtFirst.Value - y8.X));
						coordinatePositionInfo.wristLeft_X_MaxChange = coordinatePositionInfo.MaxValue(coordinatePositionInfo.wristLeft_X_MaxChange, Math.Abs(coordinatePositionInfo.wristLeft_X_AtFirst.Value - y6.X));
						coordinatePositionInfo.wristRight_X_MaxChange = coordinatePositionInfo.MaxValue(coordinatePositionInfo.wristRight_X_MaxChange, Math.Abs(coordinatePositionInfo.wristRight_X_AtFirst.Value - y10.X));
						coordinatePositionInfo.hipLeft_X_MaxChange = coordinatePositionInfo.MaxValue(coordinatePositionInfo.hipLeft_X_MaxChange, Math.Abs(coordinatePositionInfo.hipLeft_X_AtFirst.Value - y12.X));
						coordinatePositionInfo.hipRight_X_MaxChange = coordinatePositionInfo.MaxValue(coordinatePositionInfo.hipRight_X_MaxChange, Math.Abs(coordinatePositionInfo.hipRight_X_AtFirst.Value - y16.X));
						coordinatePositionInfo.kneeLeft_X_MaxChange = coordinatePositionInfo.MaxValue(coordinatePositionInfo.kneeLeft_X_MaxChange, Math.Abs(coordinatePositionInfo.kneeLeft_X_AtFirst.Value - y13.X));
						coordinatePositionInfo.kneeRight_X_MaxChange = coordinatePositionInfo.MaxValue(coordinatePositionInfo.kneeRight_X_MaxChange, Math.Abs(coordinatePositionInfo.kneeRight_X_AtFirst.Value - y17.X));
						coordinatePositionInfo.spineShoulder_X_MaxChange = coordinatePositionInfo.MaxValue(coordinatePositionInfo.spineShoulder_X_MaxChange, Math.Abs(coordinatePositionInfo.spineShoulder_X_AtFirst.Value - y20.X));

						// Overwritten every qualifying frame, so after the loop it names the last
						// one.
						valuesAll.lastFrameIndex = (int)nFrame;
						coordinatePositionInfo.spineBase_Z_AtLast = y0.Z;
					}
				}
				// Assigned before the two corrections so the statistics survive even if a
				// correction throws.
				valuesAll.coordinatePositionAndMovementInfo = coordinatePositionInfo;

				// Throws InvalidOperationException when no frame qualified; the catch then returns
				// valuesAll with the statistics object set but its fields null.
				valuesAll.correctedJointValuesAtFirst = GetCorrectedJointValuesAt(valuesAll.firstFrameIndex.Value,
					fsBodyData, listFilePositionBodyData, versionBodyData, fsDepthData, listFilePositionDepthData, versionDepthData);

				valuesAll.correctedJointValuesAtLast = GetCorrectedJointValuesAt(valuesAll.lastFrameIndex.Value,
					fsBodyData, listFilePositionBodyData, versionBodyData, fsDepthData, listFilePositionDepthData, versionDepthData);
			}
			catch (Exception ex)
			{
				LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
			}
			finally
			{
				// Both streams are closed here, after the two GetCorrectedJointValuesAt calls that
				// read from them.
				if (fsBodyData != null)
				{
					fsBodyData.Close();
					fsBodyData.Dispose();
				}
				if (fsDepthData != null)
				{
					fsDepthData.Close();
					fsDepthData.Dispose();
				}
			}
			return valuesAll;
		}

		/// <summary>
		/// Reads body and depth data for one frame index and finds a corrected point for the
		/// swing-side foot in its depth image. The chain zeroes pixels less than 0.01 above the
		/// floor plane, applies a 5×5 median, keeps only pixels no higher than the swing ankle and
		/// within 0.25 of the swing foot, and then GetCorrectedFoot_m picks the one of those
		/// farthest from the ankle.
		/// </summary>
		private CorrectedJointValuesAt GetCorrectedJointValuesAt(long nFrame,
			FileStream fs_body_data, List<long> listFilePosition_body_data, byte version_body_data,
			FileStream fs_depth_data, List<long> listFilePosition_depth_data, byte version_depth_data)
		{
			CorrectedJointValuesAt value = new CorrectedJointValuesAt();

			SpheresList jointsValues = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

			long nMilliSecond = 0;
			long currentfms = 0;
			TimeSpan audioTimeStamp = TimeSpan.Zero;
			Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
			ushort depthMax = 0;
			List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
			List<HandState> leftHandState = new List<HandState>();
			List<HandState> rightHandState = new List<HandState>();
			List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

			// The shared streams are repositioned here, so their previous position does not
			// matter.
			fs_body_data.Seek(listFilePosition_body_data[(int)nFrame], SeekOrigin.Begin);
			BodyFile.PlayFileGeneric_GetFrame(version_body_data, fs_body_data, ref nMilliSecond, ref currentfms, ref audioTimeStamp, ref floorClipPlane, ref depthMax, joints, leftHandState, rightHandState, jointOrientations);

			short screenBodyId = KinectDrive.CalculateBodyID(typeScreen, joints);
			MeasureHelper.Charge_NewJointsValues(ref jointsValues, floorClipPlane, joints, leftHandState, rightHandState, screenBodyId);

			Vector3 pos_swingSideFoot_millimeter;
			Vector3 pos_swingSideAnkle_millimeter;
			Vector3 pos_stretchSideFoot_millimeter;
			Vector3 pos_stretchSideAnkle_millimeter;
			// The swing pair drives the depth search, while the other pair only serves as the
			// competing side in GetCorrectedFoot_m.
			if (side == Side.Left) //the_side == 0なら左側に注目
			{
				pos_swingSideFoot_millimeter = jointsValues.GetPositionSphere(19);
				pos_swingSideAnkle_millimeter = jointsValues.GetPositionSphere(18);
				pos_stretchSideFoot_millimeter = jointsValues.GetPositionSphere(15);
				pos_stretchSideAnkle_millimeter = jointsValues.GetPositionSphere(14);
			}
			else
			{
				pos_swingSideFoot_millimeter = jointsValues.GetPositionSphere(15);
				pos_swingSideAnkle_millimeter = jointsValues.GetPositionSphere(14);
				pos_stretchSideFoot_millimeter = jointsValues.GetPositionSphere(19);
				pos_stretchSideAnkle_millimeter = jointsValues.GetPositionSphere(18);
			}

			// Joint positions are divided by 10 here and the result is multiplied by 10 at the
			// end, while the depth points they are compared with are built from the depth value
			// times 0.001.
			Vector3 pos_swingSideFoot_centimeter = Vector3.Divide(pos_swingSideFoot_millimeter, 10);
			Vector3 pos_swingSideAnkle_centimeter = Vector3.Divide(pos_swingSideAnkle_millimeter, 10);
			Vector3 pos_stretchSideFoot_centimeter = Vector3.Divide(pos_stretchSideFoot_millimeter, 10);
			Vector3 pos_stretchSideAnkle_centimeter = Vector3.Divide(pos_stretchSideAnkle_millimeter, 10);

			KinectDrive.FrameDepth frameDepth = new KinectDrive.FrameDepth();
			fs_depth_data.Seek(listFilePosition_depth_data[(int)nFrame], SeekOrigin.Begin);
			BodyFile.PlayFileGeneric_GetFrameDepth(version_depth_data, ref frameDepth, fs_depth_data, ref nMilliSecond);

			ushort[] dataHeightFilter1 = frameDepth.data;
			// The filters run in this order: the median pass smooths the floor-cleared image, and
			// the joint pass then works on the smoothed values.
			dataHeightFilter1 = floorFilter(dataHeightFilter1, File_Mapping.depthFrameToCameraSpaceTable1_play2, floorClipPlane, 0.01f);
			ushort[] dataMedianFilter = depthMedianFilter(dataHeightFilter1, 5);
			ushort[] dataJointPositionFilter = jointPositionFilter(dataMedianFilter, File_Mapping.depthFrameToCameraSpaceTable1_play2, pos_swingSideAnkle_centimeter, pos_swingSideFoot_centimeter);
			Vector3 pos_cst_ankle_centimeter = GetCorrectedFoot_m(dataJointPositionFilter, File_Mapping.depthFrameToCameraSpaceTable1_play2, pos_swingSideAnkle_centimeter, pos_swingSideFoot_centimeter, pos_stretchSideAnkle_centimeter, pos_stretchSideFoot_centimeter);
			// If no pixel passes every filter, GetCorrectedFoot_m returns the swing-foot position
			// it was given, so this is the joint's own position scaled back.
			Vector3 pos_cst_ankle_millimeter = Vector3.Multiply(pos_cst_ankle_centimeter, 10);

			value.jointsValues = jointsValues;
			value.correctedStretchSideFoot = pos_cst_ankle_millimeter;

			return value;
		}

		/// <summary>
		/// Returns a copy of a 512×424 depth frame with pixels zeroed when their height above the
		/// floor plane is below minHeight_m. Each pixel's table entry times its depth, scaled by
		/// 0.001, gives a camera-space point; the matrix maps it to floor coordinates whose Y is
		/// the dot product with the plane normal plus W, which is the height when the normal has
		/// unit length.
		/// </summary>
		private ushort[] floorFilter(ushort[] data, Microsoft.Kinect.PointF[] depthFrameToCameraSpaceTable, Microsoft.Kinect.Vector4 floorClipPlane, float minHeight_m)
		{
			Vector3 floorNormal = new Vector3(floorClipPlane.X, floorClipPlane.Y, floorClipPlane.Z);
			// Perpendicular to the normal, since its dot product is ny − nz·ny/nz = 0; together
			// with floorX it completes an axis set with the normal as the Y axis.
			Vector3 floorZ = new Vector3(0, 1, -floorClipPlane.Y / floorClipPlane.Z);
			floorZ = Vector3.Normalize(floorZ);
			Vector3 floorX = Vector3.Cross(floorNormal, floorZ);
			// System.Numerics multiplies row vectors, so a point transformed by this matrix gets
			// X, Y and Z equal to its dot products with floorX, the normal and floorZ.
			System.Numerics.Matrix4x4 rotationMatrix = new System.Numerics.Matrix4x4(floorX.X, floorNormal.X, floorZ.X, 0, floorX.Y, floorNormal.Y, floorZ.Y, 0, floorX.Z, floorNormal.Z, floorZ.Z, 0, 0, 0, 0, 1);
			// Adds W to the Y result, turning the projection onto the normal into the
			// plane-equation value.
			System.Numerics.Matrix4x4 translationMatrix = System.Numerics.Matrix4x4.CreateTranslation(0f, floorClipPlane.W, 0f);
			System.Numerics.Matrix4x4 transformMatrix = rotationMatrix * translationMatrix;

			ushort[] filteredData = new ushort[data.Length];

			for (int depthFramePixelY_devisionBy8Index = 0; depthFramePixelY_devisionBy8Index < 424; depthFramePixelY_devisionBy8Index++)
			{
				for (int depthFramePixelX_devisionBy8Index = 0; depthFramePixelX_devisionBy8Index < 512; depthFramePixelX_devisionBy8Index++)
				{
					int depthFrameIndex = 512 * depthFramePixelY_devisionBy8Index + depthFramePixelX_devisionBy8Index;

					ushort depthFramePixelDepth = data[depthFrameIndex];
					// Zero and values of 10000 or more are copied unchanged without a height test.
					if (0 < depthFramePixelDepth && depthFramePixelDepth < 10000)
					{
						PointF cameraSpacePoint = depthFrameToCameraSpaceTable[depthFrameIndex];

						// Example: a reading of 2000 with table entry (0.1, −0.2) gives the point
						// (0.2, −0.4, 2.0); with normal (0, 0.8, 0.6) and W 1.2 its height is
						// −0.32 + 1.2 + 1.2 = 2.08, so the pixel is kept.
						float depth = depthFramePixelDepth * 0.001f;

						System.Numerics.Vector3 cameraSpacePoint2 = new System.Numerics.Vector3(cameraSpacePoint.X * depth, cameraSpacePoint.Y * depth, depth);

						cameraSpacePoint2 = System.Numerics.Vector3.Transform(cameraSpacePoint2, transformMatrix);
						if (cameraSpacePoint2.Y < minHeight_m)
							depthFramePixelDepth = 0;
					}

					filteredData[depthFrameIndex] = depthFramePixelDepth;
				}
			}
			return filteredData;
		}

		/// <summary>
		/// Square median filter over a 512×424 frame; filterSize 5 gives a 5×5 window, clipped at
		/// the borders, so a corner pixel has only 9 samples and pixel (1,1) has 16. Zeros take
		/// part, so a pixel becomes 0 when more than half its window was cleared by floorFilter.
		/// </summary>
		private ushort[] depthMedianFilter(ushort[] data, int filterSize)
		{
			int halfFilterSize = (filterSize - 1) / 2;
			ushort[] filteredData = new ushort[data.Length];
			List<double> listPixelValue = new List<double>();

			for (int i = 0; i < 424; i++)
			{
				for (int j = 0; j < 512; j++)
				{
					listPixelValue.Clear();
					for (int k = i - halfFilterSize; k <= i + halfFilterSize; k++)
					{
						if (k < 0 || 424 <= k)
							continue;

						for (int l = j - halfFilterSize; l <= j + halfFilterSize; l++)
						{
							if (l < 0 || 512 <= l)
								continue;

							listPixelValue.Add(data[k * 512 + l]);
						}
					}
					// With an even sample count the median can fall between the two middle values,
					// and the cast to ushort drops any fraction.
					filteredData[i * 512 + j] = (ushort)(MathNet.Numerics.Statistics.Statistics.Median(listPixelValue));
				}
			}
			return filteredData;
		}

		/// <summary>
		/// Keeps a depth pixel only if its camera-space point is no higher in Y than the ankle
		/// position and lies less than 0.25 from the foot position; zero and 10000-plus values are
		/// copied unchanged.
		/// </summary>
		private ushort[] jointPositionFilter(ushort[] data, Microsoft.Kinect.PointF[] depthFrameToCameraSpaceTable, Vector3 targetSideAnkle_m, Vector3 targetSideFoot_m)
		{
			double threshold = 0.25;

			ushort[] filteredData = new ushort[data.Length];

			for (int i = 0; i < 424; i++)
			{
				for (int j = 0; j < 512; j++)
				{
					int index = 512 * i + j;
					ushort val = data[index];

					if (0 < val && val < 10000)
					{
						PointF vec = depthFrameToCameraSpaceTable[index];
						float depth = val * 0.001f;

						Vector3 point = new Vector3(vec.X * depth, vec.Y * depth, depth);

						// Example: with the foot at (0.1, −0.8, 1.5), a point at (0.2, −0.85, 1.6)
						// lies 0.15 away and is kept if not above the ankle's Y; a point 0.3 away
						// is cleared.
						if(targetSideAnkle_m.Y < point.Y || threshold <= Vector3.Subtract(point, targetSideFoot_m).Length)
						{
							val = 0;
						}
					}
					filteredData[index] = val;
				}
			}
			return filteredData;
		}

		/// <summary>
		/// Among valid depth pixels, keeps those closer to the target ankle than to the opposite
		/// ankle and closer to the target foot than to the opposite foot, and returns the one
		/// farthest from the target ankle; if none qualifies it returns targetSideFoot_m. Squared
		/// distances are compared, which keeps the same order as real distances.
		/// </summary>
		private Vector3 GetCorrectedFoot_m(ushort[] data, Microsoft.Kinect.PointF[] depthFrameToCameraSpaceTable, Vector3 targetSideAnkle_m, Vector3 targetSideFoot_m, Vector3 oppositeSideAnkle_m, Vector3 oppositeSideFoot_m)
		{
			Vector3 maximumDistanceFootCoord_m = targetSideFoot_m;
			// −1 marks that no pixel has been taken yet, so the first qualifying pixel is always
			// taken.
			float maximumDistanceAnkleCoordSquare = -1;

			for (int i = 0; i < 424; i++)
			{
				for (int j = 0; j < 512; j++)
				{
					int index = 512 * i + j;
					ushort val = data[index];

					if (0 < val && val < 10000)
					{
						PointF vec = depthFrameToCameraSpaceTable[index];
						float depth = val * 0.001f;

						Vector3 point = new Vector3(vec.X * depth, vec.Y * depth, depth);

						float pointAnkle_targetSide_distance_squared = Vector3.Subtract(point, targetSideAnkle_m).LengthSquared;
						float pointAnkle_oppositeSide_distance_squared = Vector3.Subtract(point, oppositeSideAnkle_m).LengthSquared;
						if (pointAnkle_oppositeSide_distance_squared > pointAnkle_targetSide_distance_squared)
						{
							float pointFoot_targetSide_distance_squared = Vector3.Subtract(point, targetSideFoot_m).LengthSquared;
							float pointFoot_oppositeSide_distance_squared = Vector3.Subtract(point, oppositeSideFoot_m).LengthSquared;
							if (pointFoot_oppositeSide_distance_squared > pointFoot_targetSide_distance_squared)
							{
								// Ties keep the earlier pixel in row-major scan order, because the
								// test is strictly greater.
								if (maximumDistanceAnkleCoordSquare < 0 || pointAnkle_targetSide_distance_squared > maximumDistanceAnkleCoordSquare)
								{
									maximumDistanceFootCoord_m = point;
									maximumDistanceAnkleCoordSquare = pointAnkle_targetSide_distance_squared;
								}
							}
						}
					}
				}
			}
			return maximumDistanceFootCoord_m;
		}

		/// <summary>
		/// Hands activation back to the main window once this window has loaded; setting Topmost on
		/// and then off brings it to the front without leaving it topmost.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Invoke runs the block synchronously on the main window's dispatcher.
			MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				MainWindow.myMainWindows.Activate();
				MainWindow.myMainWindows.Topmost = true;
				MainWindow.myMainWindows.Topmost = false;
				MainWindow.myMainWindows.Focus();
			}));
		}

		/// <summary>
		/// Same refocusing after any mouse release on this window, so the main window keeps input.
		/// </summary>
		private void Window_MouseUp(object sender, MouseButtonEventArgs e)
		{
			MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				MainWindow.myMainWindows.Activate();
				MainWindow.myMainWindows.Topmost = true;
				MainWindow.myMainWindows.Topmost = false;
				MainWindow.myMainWindows.Focus();
			}));
		}

		/// <summary>
		/// Stops a pending automatic stop so it cannot fire after the window is unloaded.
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
		/// Public way to drop a pending automatic stop; repeated calls do nothing once the field is
		/// null.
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
