/*
 * Builds one page of a walking-course report: the patient code and measurement date, four
 * joint-angle charts plotted against walking distance, and a CSV export of the same values. The
 * constructor fills the header text from the course folder name. GenerateContent first makes sure
 * a joint-angle measure control is loaded, then LoadChartInfo restores the stored step and
 * movement series from a serialized ChartSeries.Info file, then Generate_new_chart_info replays
 * the recorded body frames, computes the angles per frame and renders each chart to an image.
 * GenerateCSV reads the series those two steps filled, so it only has data after GenerateContent
 * has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Media;
using System.Management;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

using OpenTK;
using System.Windows.Forms.DataVisualization.Charting;

using Microsoft.Win32;
using Microsoft.Kinect;

using System.Drawing;

using FontStyle = System.Drawing.FontStyle;
using Point = System.Windows.Point;
using Vector4 = Microsoft.Kinect.Vector4;

namespace DRABEVEL.CourseResult.歩行計測総合PAGES
{
	/// <summary>
	/// _JointsAngle.xaml の相互作用ロジック
	/// </summary>
	public partial class _JointsAngle : UserControl, 歩行計測総合PAGES
	{
		// ---------------------------------------------
		#region プロパティやインデクサ

		//コントロールが強制終了されたかどうか
		private bool controlTime_ForceFinish;
		public bool ControlTime_ForceFinish {
			get { return controlTime_ForceFinish; }
			set { controlTime_ForceFinish = value; }
		}
		//statistic generate と some graph generate 
		public bool IsGenerated {
			get;
			// Set only at the end of GenerateContent, so it stays false if LoadChartInfo or the
			// chart rendering throws out of that method.
			private set;
		}
		#endregion

		// ---------------------------------------------
		#region メンバ変数

		//フォルダ名
		string folderCoursePath;
		//コメント
		string fileComment;
		//データサブフォルダ
		string[] folderCoursePath_Content;
		// 新しいchartのseries
		Series serieHip_L = new Series();
		/// <summary>
		/// These eight angle series are replaced by new instances on every Generate_new_chart_info
		/// call; the empty ones created here only matter if the CSV is written before generation,
		/// and then every angle cell is blank.
		/// </summary>
		Series serieHip_R = new Series();
		Series serieKnee_L = new Series();
		Series serieKnee_R = new Series();
		Series serieFoot_L = new Series();
		Series serieFoot_R = new Series();
		Series serieSpineAngleFront = new Series();
		Series serieSpineAngleSide = new Series();
		//＊＊＊＊＊＊＊＊＊＊
		// 旧いchartのSeries
		Series serieCoxisMove = new Series();
		/// <summary>
		/// Filled by LoadChartInfo from the stored file; serieCoxisMove2 sets how many CSV rows are
		/// written, and the two _Position series supply the X values of the footstep markers on
		/// every chart.
		/// </summary>
		Series serieCoxisMove_Correction = new Series();
		Series serieCoxisMove2 = new Series();
		Series serie = new Series();
		Series serieLeft = new Series();
		Series serieRight = new Series();
		Series serieLeft_Position = new Series();
		Series serieRight_Position = new Series();
		#endregion

		// ---------------------------------------------
		#region コンストラクタ

		//コンストラクタ
		public _JointsAngle(string folderCoursePath, string fileComment, string[] folderCoursePath_Content)
		{
			// Must run before the dispatcher block below, which writes into the txt_ controls that
			// InitializeComponent creates.
			InitializeComponent();

			this.folderCoursePath = folderCoursePath;
			this.fileComment = fileComment;
			this.folderCoursePath_Content = folderCoursePath_Content;

			// Captured by the delegate, so the value set inside the try block is the one the
			// formatting branch below tests.
			string dateAux = "";

			// Invoke blocks until the delegate finishes, so both header texts are set by the time
			// the constructor returns.
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
			{
				//コードの表示
				txt_patientCode.Text = Application.Current.TryFindResource("MeasureControl_Walking_CodeNo")?.ToString() + " " + WorkSpace.myPatient.Code;

				//日付の取得
				try
				{
					// Takes the first 14 characters of the folder's own name; a name shorter than
					// that makes Substring throw, and the catch turns this into the placeholder
					// date.
					dateAux = System.IO.Path.GetFileName(folderCoursePath).Substring(0, 14);
				}
				catch
				{
					dateAux = "";
				}

				if (dateAux != "")
				{
					// Reads the year from characters 0–3, month 4–5, day 6–7, hour 9–10 and minute
					// 12–13, skipping characters 8 and 11 as separators; the prefix text comes
					// from the application resources and is empty if the key is missing.
					txt_date.Text = Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString()
								+ dateAux.Substring(0, 4) + "/" + dateAux.Substring(4, 2) + "/" + dateAux.Substring(6, 2)
								+ "　" + dateAux.Substring(9, 2) + ":" + dateAux.Substring(12, 2);
				}
				else
				{
					// Used when the folder name was too short to hold a date, so the header still
					// shows the label with dashes.
					txt_date.Text = Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString()
								+ "　ー/ー/ー";
				}
			}));
		}
		#endregion

		// ---------------------------------------------
		#region パブリック メソッド

		/// <summary>
		/// 表のページ番号の設定
		/// </summary>
		/// <param name="numPage"></param>
		/// <returns></returns>
		public int SetNumPage(int numPage)
		{
			// "N0" prints the number with group separators and no decimals, so page 1234 is shown
			// as 1,234.
			txt_number.Text = numPage.ToString("N0");
			// Returns the next page number so the caller can pass it straight on to the following
			// page.
			return numPage + 1;
		}

		/// <summary>
		/// コース結果印刷を行う際、印刷する部分の設定
		/// </summary>
		/// <returns></returns>
		public List<Visual> GetGridToPrint()
		{
			List<Visual> result = new List<Visual>();
			// The whole printable area of this page is the single gridToPrint element.
			result.Add(gridToPrint);

			return result;
		}

		/// <summary>
		/// CVSの生成
		/// </summary>
		/// <param name="saveDirectoryPath"></param>
		public void GenerateCSV(string saveDirectoryPath)
		{
			// The true/false result of Save_chartInfo is dropped here; a failure is only visible
			// in the log.
			Save_chartInfo(saveDirectoryPath);
		}

		/// <summary>
		/// コンテンツの生成
		/// </summary>
		public void GenerateContent()
		{
			//関節角度計測Pageがない場合、開く
			try
			{
				// Loads a measure control when none exists or when its type is neither 歩行計測_関節角度,
				// 歩行計測_総合, nor a class directly derived from 歩行計測_総合; the knee-angle step in
				// Generate_new_chart_info relies on one of these types being present.
				if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null ||
					 (DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() == typeof(DRABEVEL.Measure.歩行計測_関節角度) == false &&
					 DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() == typeof(DRABEVEL.Measure.歩行計測_総合) == false &&
					 DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType().BaseType == typeof(DRABEVEL.Measure.歩行計測_総合) == false))
				{
					this.Dispatcher.Invoke(new Action(delegate ()
					{
						// Runs on the UI thread because it replaces a UI control; it uses the
						// first play file and slot 1.
						DRABEVEL.Measure.MeasureHelper.Charge_MeasureControl("歩行計測_関節角度", WorkSpace.playFileName1, 1);
					}));
				}
			}
			catch (Exception ex)
			{
				// A failure here is only logged and generation goes on; if no suitable control
				// ends up loaded, the knee-angle calls in Generate_new_chart_info throw inside
				// their try block and those frames add no points.
				LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
			}

			// LoadChartInfo must come first because the chart step reads serieLeft_Position and
			// serieRight_Position for its footstep markers.
			LoadChartInfo();
			Generate_new_chart_info();
			// An exception from LoadChartInfo (for example a bad file) leaves this at false and
			// propagates to the caller.
			IsGenerated = true;
		}

		/// <summary>
		/// Replays the stored body frames, computes hip, knee, foot and trunk angles for each
		/// usable frame with the walking distance as X, then draws the four charts on the UI thread
		/// and stores them as images.
		/// </summary>
		private void Generate_new_chart_info()
		{
			// 表示用データの生成
			serieHip_L = new System.Windows.Forms.DataVisualization.Charting.Series();
			{
				serieHip_L.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
				serieHip_L.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
				serieHip_L.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
				serieHip_L.BorderWidth = 2;
				serieHip_L.Color = System.Drawing.Color.Red;
			}
			serieHip_R = new System.Windows.Forms.DataVisualization.Charting.Series();
			{
				serieHip_R.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
				serieHip_R.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
				serieHip_R.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
				serieHip_R.BorderWidth = 2;
				serieHip_R.Color = System.Drawing.Color.Blue;
			}
			serieKnee_L = new System.Windows.Forms.DataVisualization.Charting.Series();
			{
				serieKnee_L.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
				serieKnee_L.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
				serieKnee_L.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
				serieKnee_L.BorderWidth = 2;
				serieKnee_L.Color = System.Drawing.Color.Red;
			}
			serieKnee_R = new System.Windows.Forms.DataVisualization.Charting.Series();
			{
				serieKnee_R.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
				serieKnee_R.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
				serieKnee_R.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
				serieKnee_R.BorderWidth = 2;
				serieKnee_R.Color = System.Drawing.Color.Blue;
			}
			serieFoot_L = new System.Windows.Forms.DataVisualization.Charting.Series();
			{
				serieFoot_L.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
				serieFoot_L.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
				serieFoot_L.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
				serieFoot_L.BorderWidth = 2;
				serieFoot_L.Color = System.Drawing.Color.Red;
			}
			serieFoot_R = new System.Windows.Forms.DataVisualization.Charting.Series();
			{
				serieFoot_R.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
				serieFoot_R.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
				serieFoot_R.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
				serieFoot_R.BorderWidth = 2;
				serieFoot_R.Color = System.Drawing.Color.Blue;
			}
			serieSpineAngleFront = new System.Windows.Forms.DataVisualization.Charting.Series();
			{
				serieSpineAngleFront.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
				serieSpineAngleFront.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
				serieSpineAngleFront.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
				serieSpineAngleFront.BorderWidth = 2;
				serieSpineAngleFront.Color = System.Drawing.Color.Blue;
			}
			serieSpineAngleSide = new System.Windows.Forms.DataVisualization.Charting.Series();
			{
				serieSpineAngleSide.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
				serieSpineAngleSide.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
				serieSpineAngleSide.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
				serieSpineAngleSide.BorderWidth = 2;
				serieSpineAngleSide.Color = System.Drawing.Color.Green;
			}
			//-----------------------------

			int numFrames = 0;
			// Starts at 3 and is passed by ref, so the open call can replace it; the resulting
			// value then selects how each frame is parsed.
			byte kinect_version = 3;
			string correctedFileName = "";
			FileStream kb_file = null;
			List<long> frameLocations = new List<long>();
			List<long> ilLocations = new List<long>();
			short bodyId = 0;

			//-----------------------------
			correctedFileName = WorkSpace.workSpace_playerControl1.FileName;
			try
			{
				long start, end, frameTime1 = 0, frameTime2 = 0;
				TimeSpan time = TimeSpan.Zero;
				System.Collections.Generic.List<System.Collections.Generic.IReadOnlyDictionary<JointType, Joint>> joints
					= new List<IReadOnlyDictionary<JointType, Joint>>();
				List<HandState> leftHandState = new List<HandState>();
				List<HandState> rightHandState = new List<HandState>();
				Vector4 floor = new Vector4();
				ushort capacity = 0;
				System.Collections.Generic.List<System.Collections.Generic.IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations
					= new List<IReadOnlyDictionary<JointType, JointOrientation>>();
				SpheresList spheresList1 = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
				// Takes the 21 characters after the last backslash; a shorter name throws, the
				// outer catch swallows it, and the charts are drawn with no angle data.
				string strFolderNumber = correctedFileName.Substring(correctedFileName.LastIndexOf('\\') + 1, 21);
				string kb_filename = "";

				//文件打开  "歩行Kinect-Body-201711231350.kb"
				kb_filename = System.IO.Path.Combine(correctedFileName, "Kinect-Body-" + strFolderNumber + ".kb");
				// Fills frameLocations with the stream offset of each frame so frames can be read
				// in any order by seeking.
				numFrames = (int)BodyFile.PlayFileGeneric_Open(kb_filename, ref kb_file, ref frameLocations, ref kinect_version);

				FileStateSave fileStateSave1 = new FileStateSave(correctedFileName + "\\FileState.info");

				//文件是否处理/否则表示文件夹没有记载视频的处理范围/直接读取kinect文件数据（打开后半部期间全部处理）

				if (fileStateSave1.fileStateInfo.Start_Frame >= 0 &&
					fileStateSave1.fileStateInfo.End_Frame >= 0)
				{
					start = fileStateSave1.fileStateInfo.Start_Frame;
					end = fileStateSave1.fileStateInfo.End_Frame;
				}
				else
				{
					start = 0;
					end = numFrames;
				}


                // The upper bound is inclusive, so end itself is read too; with the default range
                // this is one past the last index when frameLocations holds numFrames entries.
                for (long iFrame = start; iFrame <= end; iFrame++)
                {
                    // Skips indexes outside the stored offsets, which covers that extra last index
                    // and any stored range that reaches past the file.
                    if (iFrame < frameLocations.Count && iFrame >= 0)
                    {
                        // Each frame is read from its own offset, so a short read in one frame
                        // does not shift the next.
                        kb_file.Seek((long)frameLocations[(int)iFrame], SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(kinect_version, kb_file, ref frameTime1, ref frameTime2, ref time, ref floor, ref capacity,
                            joints, leftHandState, rightHandState, jointOrientations);
                        // Frames without any body add no points.
                        if (joints.Count >= 1)
                        {
                            // Picks which of the frame's bodies to use before its joints are
                            // loaded into spheresList1.
                            bodyId = KinectDrive.CalculateBodyID(1, joints);
                            DRABEVEL.Measure.MeasureHelper.Charge_NewJointsValues(ref spheresList1, floor, joints,
                                leftHandState, rightHandState, bodyId);

                            // Frames with a capacity of zero are skipped even when joints were
                            // read.
                            if (capacity > 0)
                            {
                                if (spheresList1.GetJointTrakingState(14) == SpheresList.Sphere.JointTrackingState.Tracking || spheresList1.GetJointTrakingState(18) == SpheresList.Sphere.JointTrackingState.Tracking)
                                {
                                    // && binds tighter than ||, so this passes when both joints 14
                                    // and 18 are tracked, or when joint 0 has Z of 15 or more; for
                                    // example one tracked joint at Z 12 is dropped, the same frame
                                    // at Z 20 is kept.
                                    if (spheresList1.GetJointTrakingState(14) == SpheresList.Sphere.JointTrackingState.Tracking && spheresList1.GetJointTrakingState(18) == SpheresList.Sphere.JointTrackingState.Tracking || !(spheresList1.GetPositionSphere(0).Z < 15))
                                    {

                                        // Each side needs at least one of its two joints tracked
                                        // (14 or 13, and 18 or 17) before any angle is computed;
                                        // otherwise the frame adds nothing to any series.
                                        if (spheresList1.GetJointTrakingState(14) == SpheresList.Sphere.JointTrackingState.Tracking || spheresList1.GetJointTrakingState(13) == SpheresList.Sphere.JointTrackingState.Tracking)
                                        {
                                            if (spheresList1.GetJointTrakingState(18) == SpheresList.Sphere.JointTrackingState.Tracking || spheresList1.GetJointTrakingState(17) == SpheresList.Sphere.JointTrackingState.Tracking)
                                            {
                                                //chart2
                                                double num1 = spheresList1.DrawCompareBonesOnPlane(2, 20,
                                                                                                0, 12, 13,
                                                                                                0, 0, 1280, 720,
                                                                                                true, true, false,
                                                                                                SpheresList.TypeOfAngleDivision._180
                                                                                                );
                                                double num2 = spheresList1.DrawCompareBonesOnPlane(2, 20,
                                                                                                0, 16, 17,
                                                                                                0, 0, 1280, 720,
                                                                                                true, true, false,
                                                                                                SpheresList.TypeOfAngleDivision._180
                                                                                                );
                                                // The X value is joint 0's Z divided by 10, so a Z
                                                // of 25 is plotted at 2.5 on the 1 to 5 distance
                                                // axis; every series in this frame uses the same X.
                                                serieHip_L.Points.AddXY(spheresList1.GetPositionSphere(0).Z / 10.0f, num1);
                                                serieHip_R.Points.AddXY(spheresList1.GetPositionSphere(0).Z / 10.0f, num2);

                                                //chart3
                                                double num3;
                                                // The knee angle comes from the static method of the
                                                // loaded control's exact type; any other type,
                                                // including a class derived from 歩行計測_総合, uses the
                                                // 歩行計測_総合 version.
                                                if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() == typeof(DRABEVEL.Measure.歩行計測_関節角度))
                                                {
                                                    num3 = DRABEVEL.Measure.歩行計測_関節角度.CheckAngle_Knee(spheresList1, DRABEVEL.Measure.Side.Left, false);
                                                }
                                                else
                                                {
                                                    num3 = DRABEVEL.Measure.歩行計測_総合.CheckAngle_Knee(spheresList1, DRABEVEL.Measure.Side.Left, false);
                                                }
                                                serieKnee_L.Points.AddXY(spheresList1.GetPositionSphere(0).Z / 10.0f, num3);

                                                double num4;
                                                if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() == typeof(DRABEVEL.Measure.歩行計測_関節角度))
                                                {
                                                    num4 = DRABEVEL.Measure.歩行計測_関節角度.CheckAngle_Knee(spheresList1, DRABEVEL.Measure.Side.Right, false);
                                                }
                                                else
                                                {
                                                    num4 = DRABEVEL.Measure.歩行計測_総合.CheckAngle_Knee(spheresList1, DRABEVEL.Measure.Side.Right, false);
                                                }
                                                serieKnee_R.Points.AddXY(spheresList1.GetPositionSphere(0).Z / 10.0f, num4);

                                                //chart4
                                                double num5 = spheresList1.CheckAngle_Spheres(14, 13, 15);
                                                double num6 = spheresList1.CheckAngle_Spheres(18, 17, 19);

                                                // Angles from CheckAngle_Spheres go to the Foot
                                                // series, which chart5 draws.
                                                serieFoot_L.Points.AddXY(spheresList1.GetPositionSphere(0).Z / 10.0f, num5);
                                                serieFoot_R.Points.AddXY(spheresList1.GetPositionSphere(0).Z / 10.0f, num6);

                                                //chart5
                                                double[] array1 = spheresList1.GetEulerAngle3(
                                                       0, 20, 0, 0, 1280, 720,
                                                       true, true,
                                                       true, true, false, false, false, false);
                                                // Only the first two values of the returned array
                                                // are used, as the front and side trunk angles.
                                                serieSpineAngleFront.Points.AddXY(spheresList1.GetPositionSphere(0).Z / 10.0f, array1[0]);
                                                serieSpineAngleSide.Points.AddXY(spheresList1.GetPositionSphere(0).Z / 10.0f, array1[1]);

                                            }
                                        }
                                    }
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
				// Any exception in the frame loop ends it silently; the points added so far are
				// kept and the file is still closed here.
				if (kb_file != null)
					kb_file.Close();
			}

			// The charts are built and rendered on the UI thread; this uses the series as they are
			// after the frame loop, even if it stopped early.
			this.Dispatcher.Invoke(new Action(delegate
			{
				#region chart 2
				{
					//Added the Chart Area to the Chart
					chart2.ChartAreas.Add("ChartArea1");

					//Size of the Chart Area
					chart2.Width = 706;
					chart2.Height = 179;

					//Set Text Format
					chart2.ChartAreas[0].AxisY.TitleFont = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);
					chart2.ChartAreas[0].AxisY.Title = "角度";

					//Text's Size in the Vertical Line
					chart2.ChartAreas[0].AxisY.LabelStyle.Font = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);

					// Fixes the trunk-angle scale at −40 to 40 in steps of 10, so values outside
					// that band are not in view.
					chart2.ChartAreas[0].AxisY.Interval = 10;
					chart2.ChartAreas[0].AxisY.Minimum = -40;
					chart2.ChartAreas[0].AxisY.Maximum = 40;
					chart2.ChartAreas[0].AxisY.IsLabelAutoFit = false;

					//X軸
					chart2.ChartAreas[0].AxisX.TitleFont = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);
					chart2.ChartAreas[0].AxisX.Title = "距離Ｚ（ｍ）";

					chart2.ChartAreas[0].AxisX.LabelStyle.Font = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);
					chart2.ChartAreas[0].AxisX.Minimum = 1;
					chart2.ChartAreas[0].AxisX.Maximum = 5;
					chart2.ChartAreas[0].AxisX.Interval = 0.5;
					// Reversed axis: 5 is drawn on the left and 1 on the right.
					chart2.ChartAreas[0].AxisX.IsReversed = true;
					chart2.ChartAreas[0].AxisX.IsLabelAutoFit = false;

					//データをセット
					chart2.Series.Add(serieSpineAngleFront);
					// chart2 shows the two trunk-angle series.
					chart2.Series.Add(serieSpineAngleSide);

					//歩
					Series serieTime2 = new Series();
					{
						serieTime2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
						serieTime2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
						serieTime2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
						serieTime2.Color = System.Drawing.Color.Red;
						serieTime2.MarkerSize = 10;

						serieTime2.Name = "FootstepLeft";
						foreach (var item in serieLeft_Position.Points)
						{
							// Each stored footstep is a marker at its distance on the axis minimum
							// (−40), so the steps sit along the bottom edge of the chart.
							serieTime2.Points.AddXY(item.XValue, -40);
						}
					}

					Series serieTime4 = new Series();
					{
						serieTime4.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
						serieTime4.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
						serieTime4.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
						serieTime4.Color = System.Drawing.Color.Blue;
						serieTime4.MarkerSize = 10;

						serieTime4.Name = "FootstepRight";
						foreach (var item in serieRight_Position.Points)
						{
							serieTime4.Points.AddXY(item.XValue, -40);
						}
					}

					//データをセット
					chart2.Series.Add(serieTime2);
					chart2.Series.Add(serieTime4);

					// The chart is converted into an image for the WPF page; the image, not the
					// chart control, is what gets shown and printed.
					imgChart2.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart2);
				}
				#endregion
				//---------------------------------------
				#region chart 3
				{
					//Added the Chart Area to the Chart
					chart3.ChartAreas.Add("ChartArea1");

					//Size of the Chart Area
					chart3.Width = 706;
					chart3.Height = 179;

					//Set Text Format
					chart3.ChartAreas[0].AxisY.TitleFont = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);
					chart3.ChartAreas[0].AxisY.Title = "角度";

					//Text's Size in the Vertical Line
					chart3.ChartAreas[0].AxisY.LabelStyle.Font = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);
					// Hip angles use −40 to 125 in steps of 20.
					chart3.ChartAreas[0].AxisY.Interval = 20;
					chart3.ChartAreas[0].AxisY.Minimum = -40;
					chart3.ChartAreas[0].AxisY.Maximum = 125;
					chart3.ChartAreas[0].AxisY.IsLabelAutoFit = false;

					//X軸
					chart3.ChartAreas[0].AxisX.TitleFont = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);
					chart3.ChartAreas[0].AxisX.Title = "距離Ｚ（ｍ）";

					chart3.ChartAreas[0].AxisX.LabelStyle.Font = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);
					chart3.ChartAreas[0].AxisX.Minimum = 1;
					chart3.ChartAreas[0].AxisX.Maximum = 5;
					chart3.ChartAreas[0].AxisX.Interval = 0.5;
					chart3.ChartAreas[0].AxisX.IsReversed = true;
					chart3.ChartAreas[0].AxisX.IsLabelAutoFit = false;

					//データをセット

					chart3.Series.Add(serieHip_L);
					// chart3 shows the left and right hip series.
					chart3.Series.Add(serieHip_R);

					//歩
					Series serieTime2 = new Series();
					{
						serieTime2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
						serieTime2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
						serieTime2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
						serieTime2.Color = System.Drawing.Color.Red;
						serieTime2.MarkerSize = 10;

						serieTime2.Name = "FootstepLeft";
						foreach (var item in serieLeft_Position.Points)
						{
							// Markers sit at −40, the minimum of this chart's Y axis.
							serieTime2.Points.AddXY(item.XValue, -40);
						}
					}

					Series serieTime4 = new Series();
					{
						serieTime4.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
						serieTime4.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
						serieTime4.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
						serieTime4.Color = System.Drawing.Color.Blue;
						serieTime4.MarkerSize = 10;

						serieTime4.Name = "FootstepRight";
						foreach (var item in serieRight_Position.Points)
						{
							serieTime4.Points.AddXY(item.XValue, -40);
						}
					}

					//データをセット
					chart3.Series.Add(serieTime2);
					chart3.Series.Add(serieTime4);

					imgChart3.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart3);
				}
				#endregion
				//---------------------------------------
				#region chart 4
				{
					//Added the Chart Area to the Chart
					chart4.ChartAreas.Add("ChartArea1");

					//Size of the Chart Area
					chart4.Width = 706;
					chart4.Height = 179;

					//Set Text Format
					chart4.ChartAreas[0].AxisY.TitleFont = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);
					chart4.ChartAreas[0].AxisY.Title = "角度";

					//Text's Size in the Vertical Line
					chart4.ChartAreas[0].AxisY.LabelStyle.Font = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);

					// Knee angles use −10 to 90 in steps of 10.
					chart4.ChartAreas[0].AxisY.Interval = 10;
					chart4.ChartAreas[0].AxisY.Minimum = -10;
					chart4.ChartAreas[0].AxisY.Maximum = 90;
					chart4.ChartAreas[0].AxisY.IsLabelAutoFit = false;

					//X軸
					chart4.ChartAreas[0].AxisX.TitleFont = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);
					chart4.ChartAreas[0].AxisX.Title = "距離Ｚ（ｍ）";

					chart4.ChartAreas[0].AxisX.LabelStyle.Font = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);
					chart4.ChartAreas[0].AxisX.Minimum = 1;
					chart4.ChartAreas[0].AxisX.Maximum = 5;
					chart4.ChartAreas[0].AxisX.Interval = 0.5;
					chart4.ChartAreas[0].AxisX.IsReversed = true;
					chart4.ChartAreas[0].AxisX.IsLabelAutoFit = false;

					//データをセット

					chart4.Series.Add(serieKnee_L);
					// chart4 shows the left and right knee series.
					chart4.Series.Add(serieKnee_R);

					//歩
					Series serieTime2 = new Series();
					{
						serieTime2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
						serieTime2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
						serieTime2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
						serieTime2.Color = System.Drawing.Color.Red;
						serieTime2.MarkerSize = 10;

						serieTime2.Name = "FootstepLeft";
						foreach (var item in serieLeft_Position.Points)
						{
							// Markers sit at −10 here to match this chart's lower bound.
							serieTime2.Points.AddXY(item.XValue, -10);
						}
					}

					Series serieTime4 = new Series();
					{
						serieTime4.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
						serieTime4.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
						serieTime4.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
						serieTime4.Color = System.Drawing.Color.Blue;
						serieTime4.MarkerSize = 10;

						serieTime4.Name = "FootstepRight";
						foreach (var item in serieRight_Position.Points)
						{
							serieTime4.Points.AddXY(item.XValue, -10);
						}
					}

					//データをセット
					chart4.Series.Add(serieTime2);
					chart4.Series.Add(serieTime4);

					imgChart4.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart4);
				}
				#endregion
				//---------------------------------------
				#region chart5
				{
					//Added the Chart Area to the Chart
					chart5.ChartAreas.Add("ChartArea1");

					//Size of the Chart Area
					chart5.Width = 706;
					chart5.Height = 179;

					//Set Text Format
					chart5.ChartAreas[0].AxisY.TitleFont = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);
					chart5.ChartAreas[0].AxisY.Title = "角度";

					//Text's Size in the Vertical Line
					chart5.ChartAreas[0].AxisY.LabelStyle.Font = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);


					chart5.ChartAreas[0].AxisY.Interval = 10;
					// The foot-angle axis starts at 60, so angles below 60 are outside the visible
					// range.
					chart5.ChartAreas[0].AxisY.Minimum = 60;
					chart5.ChartAreas[0].AxisY.Maximum = 180;
					chart5.ChartAreas[0].AxisY.IsLabelAutoFit = false;

					//X軸
					chart5.ChartAreas[0].AxisX.TitleFont = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);
					chart5.ChartAreas[0].AxisX.Title = "距離Ｚ（ｍ）";

					chart5.ChartAreas[0].AxisX.LabelStyle.Font = new Font("Trebuchet MS", 7.0f, System.Drawing.FontStyle.Regular);
					chart5.ChartAreas[0].AxisX.Minimum = 1;
					chart5.ChartAreas[0].AxisX.Maximum = 5;
					chart5.ChartAreas[0].AxisX.Interval = 0.5;
					chart5.ChartAreas[0].AxisX.IsReversed = true;
					chart5.ChartAreas[0].AxisX.IsLabelAutoFit = false;

					//データをセット

					chart5.Series.Add(serieFoot_L);
					// chart5 shows the two Foot series computed with CheckAngle_Spheres.
					chart5.Series.Add(serieFoot_R);

					//歩
					Series serieTime2 = new Series();
					{
						serieTime2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
						serieTime2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
						serieTime2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
						serieTime2.Color = System.Drawing.Color.Red;
						serieTime2.MarkerSize = 10;

						serieTime2.Name = "FootstepLeft";
						foreach (var item in serieLeft_Position.Points)
						{
							// Markers sit at 60, this chart's Y minimum.
							serieTime2.Points.AddXY(item.XValue, 60);
						}
					}

					Series serieTime4 = new Series();
					{
						serieTime4.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
						serieTime4.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
						serieTime4.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
						serieTime4.Color = System.Drawing.Color.Blue;
						serieTime4.MarkerSize = 10;

						serieTime4.Name = "FootstepRight";
						foreach (var item in serieRight_Position.Points)
						{
							serieTime4.Points.AddXY(item.XValue, 60);
						}
					}

					//データをセット

					chart5.Series.Add(serieTime2);
					chart5.Series.Add(serieTime4);

					imgChart5.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart5);
				}
				#endregion
			}));
		}

		/// <summary>
		/// chart2、3、4のDatasをセットする、chart5のデータ始め
		/// </summary>
		private void LoadChartInfo()
		{
			// Restores the step, movement and footstep series saved with the course result so the
			// charts and the CSV can use them.
			string ChartInfoFilePath = "";
			FileStream fileStream = null;

			try
			{
				// Only the first content folder is searched; an empty array skips the search and
				// leads to the early return below.
				if (folderCoursePath_Content.Length >= 1)
				{
					string[] files = System.IO.Directory.GetFiles(folderCoursePath_Content[0]);
					foreach (var item in files)
					{
						// The match is a substring test on the full path and the first match wins.
						if (item.Contains("ChartSeries.Info"))
						{
							ChartInfoFilePath = item;
							break;
						}
					}
				}
				// With no file found, every stored series keeps its previous contents, so the
				// charts have no footstep markers and the CSV has only its header.
				if (ChartInfoFilePath == "")
					return;


				// Fresh series so that loading twice does not append onto earlier points.
				serieCoxisMove = new System.Windows.Forms.DataVisualization.Charting.Series();
				{
					serieCoxisMove.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
					serieCoxisMove.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
					serieCoxisMove.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
				}
				serieCoxisMove_Correction = new System.Windows.Forms.DataVisualization.Charting.Series();
				{
					serieCoxisMove_Correction.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
					serieCoxisMove_Correction.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
					serieCoxisMove_Correction.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
				}
				serieCoxisMove2 = new System.Windows.Forms.DataVisualization.Charting.Series();
				{
					serieCoxisMove2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
					serieCoxisMove2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
					serieCoxisMove2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
				}
				serie = new System.Windows.Forms.DataVisualization.Charting.Series();
				{
					serie.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
					serie.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
					serie.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
				}
				serieLeft = new System.Windows.Forms.DataVisualization.Charting.Series();
				{
					serieLeft.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
					serieLeft.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
					serieLeft.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
					serieLeft.Color = System.Drawing.Color.Red;
					serieLeft.MarkerSize = 10;
					serieLeft.Name = "LEFT STEP";
				}
				serieRight = new System.Windows.Forms.DataVisualization.Charting.Series();
				{
					serieRight.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
					serieRight.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
					serieRight.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
					serieRight.Color = System.Drawing.Color.Blue;
					serieRight.MarkerSize = 10;
					serieRight.Name = "RIGHT STEP";
				}
				serieLeft_Position = new System.Windows.Forms.DataVisualization.Charting.Series();
				{
					serieLeft_Position.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
					serieLeft_Position.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
					serieLeft_Position.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
					serieLeft_Position.Color = System.Drawing.Color.Red;
					serieLeft_Position.MarkerSize = 10;
					serieLeft_Position.Name = "FootstepLeft";
				}
				serieRight_Position = new System.Windows.Forms.DataVisualization.Charting.Series();
				{
					serieRight_Position.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
					serieRight_Position.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
					serieRight_Position.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
					serieRight_Position.Color = System.Drawing.Color.Blue;
					serieRight_Position.MarkerSize = 10;
					serieRight_Position.Name = "FootstepRight";
				}


				//stream
				fileStream = new FileStream(ChartInfoFilePath, FileMode.Open);

				//frame 1
				{
					// The serialized lists are deserialized through the ChartInfoBinder from
					// JointsAngle_PHRO.
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					bf.Binder = new JointsAngle_PHRO.ChartInfoBinder();

					// The objects are read one after another from the same stream, so this order
					// must match the order the file was written in.
					ChargeListPointInSerie(bf.Deserialize(fileStream) as List<Point>, serie);

					ChargeListPointInSerie(bf.Deserialize(fileStream) as List<Point>, serieLeft);
					foreach (DataPoint item in serieLeft.Points)
					{
						// Each step point is labelled with its Y value as text.
						item.Label = item.YValues[0].ToString();
					}

					ChargeListPointInSerie(bf.Deserialize(fileStream) as List<Point>, serieRight);
					foreach (DataPoint item in serieRight.Points)
					{
						item.Label = item.YValues[0].ToString();
					}

					ChargeListPointInSerie(bf.Deserialize(fileStream) as List<Point>, serieCoxisMove);

					ChargeListPointInSerie(bf.Deserialize(fileStream) as List<Point>, serieCoxisMove_Correction);

					ChargeListPointInSerie(bf.Deserialize(fileStream) as List<Point>, serieCoxisMove2);

					//以降のデータは、　v.2.118.0以降に追加されてますので、v.2.118.0以降では　もう使いません。
					//データを使っていないままの設計です。
					for (int i = 0; i < 4; i++)
					{
						// Four stored objects are read and discarded only to move the stream on to
						// the footstep positions that follow them.
						bf.Deserialize(fileStream);
					}

					// Files without the two footstep lists end the stream here; the catch then
					// leaves serieLeft_Position and serieRight_Position empty, or only the left
					// one filled if the right one fails.
					try
					{
						// v2.1.5.0以降, serieLeft_Position, serieRight_Position を使い始めたので、v2.1.5.0以前の歩行計測とコース結果を開いたらエラー
						//これは、初回のDraw (計測とコース)で作られる。まだ作られていない場合は、エラーになるので、Try
						ChargeListPointInSerie(bf.Deserialize(fileStream) as List<Point>, serieLeft_Position);
						ChargeListPointInSerie(bf.Deserialize(fileStream) as List<Point>, serieRight_Position);
					}
					catch
					{
					}
				}

			}
			finally
			{
				// Closes the file on every path, including the early return and an exception from
				// the first six reads, which is not caught in this method.
				if (fileStream != null)
					fileStream.Close();
			}
		}

		/// <summary>
		/// リストのPointのデータを　指定のSeriesのPainに追加
		/// </summary>
		/// <param name="list"></param>
		/// <param name="serie"></param>
		private void ChargeListPointInSerie(List<Point> list, Series serie)
		{
			// If an entry was not a List<Point>, the as cast above gives null and this loop throws
			// a NullReferenceException.
			foreach (Point item in list)
			{
				serie.Points.AddXY(item.X, item.Y);
			}
		}

		/// <summary>
		/// CVSの生成
		/// </summary>
		/// <param name="saveDirectoryPath"></param>
		private bool Save_chartInfo(string saveDirectoryPath)
		{
			//---------------------------------------
			#region chartInfo.csv
			try
			{
				// Writes ChartInfo.csv into the given folder, replacing any earlier export with
				// the same name.
				using (CsvFileWriter writer = new CsvFileWriter(saveDirectoryPath + "\\ChartInfo.csv"))
				{
					var csvRow = new CsvRow();
					{
						csvRow.Add("距離（ｍ）");
						csvRow.Add("SpineBase上下Ｙ（ｍ）");
						csvRow.Add("体幹の傾き（前額面の角度）");
						csvRow.Add("体幹の傾き（矢状面の角度）");
						csvRow.Add("股関節　屈伸角度 (左)");
						csvRow.Add("股関節　屈伸角度（右）");
						csvRow.Add("膝関節　屈伸角度 (左)");
						csvRow.Add("膝関節　屈伸角度（右）");

						writer.WriteRow(csvRow);
					}
					// One data row is written for each point of serieCoxisMove2, with that point's
					// distance as the key for all angle columns.
					int i = 0;
					foreach (DataPoint item in serieCoxisMove2.Points)
					{
						csvRow = new CsvRow();
						// "N3" gives three decimals with group separators, so 1234.5 is written as
						// 1,234.500.
						csvRow.Add(item.XValue.ToString("N3"));
						csvRow.Add(item.YValues[0].ToString("N3"));
						// Each angle is taken from its series' point nearest in distance to this row; a row outside
						// the series' distance range, or an empty series, leaves its cell blank.
						csvRow.Add(JointsAngle_Main.NearestAngleText(serieSpineAngleFront, item.XValue));
						csvRow.Add(JointsAngle_Main.NearestAngleText(serieSpineAngleSide, item.XValue));
						csvRow.Add(JointsAngle_Main.NearestAngleText(serieHip_L, item.XValue));
						csvRow.Add(JointsAngle_Main.NearestAngleText(serieHip_R, item.XValue));
						csvRow.Add(JointsAngle_Main.NearestAngleText(serieKnee_L, item.XValue));
						csvRow.Add(JointsAngle_Main.NearestAngleText(serieKnee_R, item.XValue));

						writer.WriteRow(csvRow);

						i++;
					}

				}


			}
			catch (Exception ex)
			{
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                // Any write error is logged and reported as false; the file may already hold part
                // of the rows.
                return false;
			}
			#endregion

			// Reached only after the writer has been disposed without error.
			return true;
		}

		#endregion
	}
}
