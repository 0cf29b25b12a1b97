/*
 * Builds one printable report page of walking joint angles. The constructor fills in the patient
 * code and the measurement date. GenerateContent first loads saved chart series from a binary
 * chart-info file in the course folder. It then reads the recorded body frames and computes hip,
 * knee, foot and trunk angles against sphere 0's distance for each frame that passes the tracking
 * checks. The angle series are drawn into three charts rendered as images, with peak and average
 * values shown and kept as text properties. GenerateCSV belongs after GenerateContent, because its
 * rows join the loaded _serieCoxisMove2 series with the computed angles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Media;
using Microsoft.Kinect;
using DRABEVEL.Measure;

using WindowsRendering = System.Windows.Media;
using DrawingRendering = System.Drawing;

namespace DRABEVEL.CourseResult.歩行計測総合PAGES
{
    public partial class JointsAngle_PHRO : UserControl, 歩行計測総合PAGES
    {
        #region 列挙型
        #endregion

        #region PROPERTY
        public bool ControlTime_ForceFinish { get; set; }
        /// <summary>
        /// Set only at the end of GenerateContent, so it stays false when LoadChartInfo or the
        /// chart-drawing part of Generate_new_chart_info throws out of that method.
        /// </summary>
        public bool IsGenerated { get; private set; }
        /// <summary>
        /// Formatted with "N3" from the average side trunk angle. It stays an empty string when no
        /// frame was accepted, and the same holds for every *_pick_N3 property below.
        /// </summary>
        public string SpineAngleAverageN3 { get; private set; } = "";

        /// <summary>
        /// Maximum (flexion) and minimum (extension) of the left hip series, set in
        /// Generate_new_chart_info only when that series has points.
        /// </summary>
        public string HipFlexion_L_pick_N3 { get; private set; } = "";
        public string HipExtension_L_pick_N3 { get; private set; } = "";

        public string HipFlexion_R_pick_N3 { get; private set; } = "";
        public string HipExtension_R_pick_N3 { get; private set; } = "";

        public string KneeFlexion_L_pick_N3 { get; private set; } = "";
        public string KneeExtension_L_pick_N3 { get; private set; } = "";

        public string KneeFlexion_R_pick_N3 { get; private set; } = "";
        public string KneeExtension_R_pick_N3 { get; private set; } = "";
        #endregion

        #region FIELD        
        private string _folderCoursePath;
        private string _fileComment;
        private string[] _folderCoursePath_Content;

        /// <summary>
        /// Generate_new_chart_info replaces these public series with new objects at its start, so a
        /// reference taken before that call never sees the computed points.
        /// </summary>
        public Series SerieHip_L = new Series();
        public Series SerieHip_R = new Series();
        public Series SerieKnee_L = new Series();
        public Series SerieKnee_R = new Series();
        public Series SerieSpineAngleSide = new Series();

        /// <summary>
        /// Holds one frame index per accepted frame, appended in the same step as one point to each
        /// angle series. Generate_new_chart_info appends to it without clearing it.
        /// </summary>
        public List<long> SeriesFrames = new List<long>();

        //読み込み用
        private Series _serieFoot_L = new Series();
        private Series _serieFoot_R = new Series();
        private Series _serieSpineAngleFront = new Series();

        /// <summary>
        /// Filled by LoadChartInfo from the chart-info file; _serieCoxisMove2 supplies the rows of
        /// the CSV.
        /// </summary>
        private Series _serieCoxisMove = new Series();
        private Series _serieCoxisMove_Correction = new Series();
        private Series _serieCoxisMove2 = new Series();

        private Series _serie = new Series();
        private Series _serieLeft = new Series();
        private Series _serieRight = new Series();

        /// <summary>
        /// Read from the last two objects of the chart-info file; Generate_StepSeries copies their
        /// X values. They stay empty when the file ends before those objects.
        /// </summary>
        private Series _serieLeft_Position = new Series();
        private Series _serieRight_Position = new Series();
        #endregion

        #region コンストラクタ <JointsAngle_PHRO> --
        /// <summary>
        /// The last segment of folderCoursePath carries the measurement date;
        /// folderCoursePath_Content[0] is the directory LoadChartInfo searches for the chart-info
        /// file.
        /// </summary>
        public JointsAngle_PHRO(string folderCoursePath, string fileComment, string[] folderCoursePath_Content)
        {
            InitializeComponent();

            this._folderCoursePath = folderCoursePath;
            this._fileComment = fileComment;
            this._folderCoursePath_Content = folderCoursePath_Content;

            string dateAux = "";

            // Invoke runs synchronously, so the header text is set before the constructor returns.
            Dispatcher.Invoke(() =>
            {
                this.txt_patientCode.Text = Application.Current.TryFindResource("MeasureControl_Walking_CodeNo")?.ToString() + " " + WorkSpace.myPatient.Code;

                try
                {
                    // Takes the first 14 characters of the folder's own name; a shorter name makes
                    // Substring throw, and the catch turns that into the placeholder date below.
                    dateAux = Path.GetFileName(folderCoursePath).Substring(0, 14);
                }
                catch
                {
                    dateAux = "";
                }

                if (dateAux != "")
                {
                    // Characters 0–3, 4–5 and 6–7 are joined with "/", then a full-width space
                    // follows, then characters 9–10 and 12–13 joined with ":". Characters 8 and 11
                    // are skipped.
                    this.txt_date.Text = Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString() +
                        dateAux.Substring(0, 4) + "/" +
                        dateAux.Substring(4, 2) + "/" +
                        dateAux.Substring(6, 2) + "\u3000" +
                        dateAux.Substring(9, 2) + ":" +
                        dateAux.Substring(12, 2);
                }
                else
                {
                    // Placeholder shown when the folder name could not supply 14 characters.
                    this.txt_date.Text = Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString() + "\u3000ー/ー/ー";
                }
            });
        }
        #endregion

        #region OVERRIDE
        #region PUBLIC
        /// <summary>
        /// Writes this page's number with the "N0" format, so thousands get a group separator. It
        /// returns the number for the next page: 3 in gives 4 back.
        /// </summary>
        public int SetNumPage(int numPage)
        {
            txt_number.Text = numPage.ToString("N0");

            return ++numPage;
        }

        /// <summary>
        /// Only gridToPrint is printed, as a single visual.
        /// </summary>
        public List<Visual> GetGridToPrint()
        {
            List<Visual> result = new List<Visual>();

            result.Add(gridToPrint);

            return result;
        }

        /// <summary>
        /// Save_chartInfo's success flag is dropped here; failures are only logged inside it.
        /// </summary>
        public void GenerateCSV(string saveDirectoryPath)
        {
            Save_chartInfo(saveDirectoryPath);
        }

        /// <summary>
        /// LoadChartInfo must run before Generate_new_chart_info, because the step markers built
        /// there read the position series that LoadChartInfo fills.
        /// </summary>
        public void GenerateContent()
        {
            try
            {
                // Loads the 歩行計測_総合 measure control on the UI thread only when none is loaded or a
                // control of another type is. Failures here are logged and do not stop the rest.
                if (MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.歩行計測_総合))
                {
                    Dispatcher.Invoke(() =>
                        MeasureHelper.Charge_MeasureControl("歩行計測_総合", WorkSpace.playFileName1, 1, "", true, false)
                    );
                }
            }
            catch (System.Exception exce)
            {
                LogOut.WriteLine(exce.Message + Environment.NewLine + exce.StackTrace, LogOut.LogLevel.Normal);
            }

            // An exception from LoadChartInfo is not caught here; it propagates to the caller and
            // skips the angle computation.
            LoadChartInfo();
            Generate_new_chart_info();

            IsGenerated = true;
        }
        #endregion
        #endregion

        #region PRIVATE



        /// <summary>
        /// Rebuilds every angle series from the body recording, then draws charts 2b, 3 and 4 on
        /// the UI thread. Errors while reading frames are swallowed, and the points gathered so far
        /// are kept; errors in the drawing part are not caught.
        /// </summary>
        private void Generate_new_chart_info()
        {
            SerieHip_L = new Series();
            SerieHip_L.ChartType = SeriesChartType.Line;
            SerieHip_L.MarkerStyle = MarkerStyle.None;
            SerieHip_L.XValueType = ChartValueType.Double;
            SerieHip_L.BorderWidth = 2;
            SerieHip_L.Color = DrawingRendering.Color.Red;

            SerieHip_R = new Series();
            SerieHip_R.ChartType = SeriesChartType.Line;
            SerieHip_R.MarkerStyle = MarkerStyle.None;
            SerieHip_R.XValueType = ChartValueType.Double;
            SerieHip_R.BorderWidth = 2;
            SerieHip_R.Color = DrawingRendering.Color.Blue;

            SerieKnee_L = new Series();
            SerieKnee_L.ChartType = SeriesChartType.Line;
            SerieKnee_L.MarkerStyle = MarkerStyle.None;
            SerieKnee_L.XValueType = ChartValueType.Double;
            SerieKnee_L.BorderWidth = 2;
            SerieKnee_L.Color = DrawingRendering.Color.Red;

            SerieKnee_R = new Series();
            SerieKnee_R.ChartType = SeriesChartType.Line;
            SerieKnee_R.MarkerStyle = MarkerStyle.None;
            SerieKnee_R.XValueType = ChartValueType.Double;
            SerieKnee_R.BorderWidth = 2;
            SerieKnee_R.Color = DrawingRendering.Color.Blue;

            _serieFoot_L = new Series();
            _serieFoot_L.ChartType = SeriesChartType.Line;
            _serieFoot_L.MarkerStyle = MarkerStyle.None;
            _serieFoot_L.XValueType = ChartValueType.Double;
            _serieFoot_L.BorderWidth = 2;
            _serieFoot_L.Color = DrawingRendering.Color.Red;

            _serieFoot_R = new Series();
            _serieFoot_R.ChartType = SeriesChartType.Line;
            _serieFoot_R.MarkerStyle = MarkerStyle.None;
            _serieFoot_R.XValueType = ChartValueType.Double;
            _serieFoot_R.BorderWidth = 2;
            _serieFoot_R.Color = DrawingRendering.Color.Blue;

            _serieSpineAngleFront = new Series();
            _serieSpineAngleFront.ChartType = SeriesChartType.Line;
            _serieSpineAngleFront.MarkerStyle = MarkerStyle.None;
            _serieSpineAngleFront.XValueType = ChartValueType.Double;
            _serieSpineAngleFront.BorderWidth = 2;
            _serieSpineAngleFront.Color = DrawingRendering.Color.Blue;

            SerieSpineAngleSide = new Series();
            SerieSpineAngleSide.ChartType = SeriesChartType.Line;
            SerieSpineAngleSide.MarkerStyle = MarkerStyle.None;
            SerieSpineAngleSide.XValueType = ChartValueType.Double;
            SerieSpineAngleSide.BorderWidth = 2;
            SerieSpineAngleSide.Color = DrawingRendering.Color.Green;

            // Passed by reference to PlayFileGeneric_Open, which may replace this initial 3 before
            // the value is handed to every GetFrame call.
            byte BodySize = 3;
            string bodybin = "", pathFileBody = "";
            FileStream playStreamBody = null;
            List<long> pFileBodyFrameOffset = new List<long>();
            List<long> pFileBodyFrameID = new List<long>();

            short bodyIDselectedCalculateBodyID1 = 0;

            bodybin = WorkSpace.workSpace_playerControl1.FileName;
            // 読み込みに必要なデータ
            try
            {
                long i = 0;
                long frameInFile = 0, frameCount = 0;
                TimeSpan relativeTimeFile = TimeSpan.Zero;
                Vector4 floorClippedPlaneFile = new Vector4();
                ushort bodyCountInFile = 0;

                List<System.Collections.Generic.IReadOnlyDictionary<JointType, Microsoft.Kinect.Joint>> listRIRDJoint = new List<System.Collections.Generic.IReadOnlyDictionary<JointType, Microsoft.Kinect.Joint>>();
                List<Microsoft.Kinect.HandState> listLHS = new List<Microsoft.Kinect.HandState>();
                List<Microsoft.Kinect.HandState> listRHS = new List<Microsoft.Kinect.HandState>();
                List<System.Collections.Generic.IReadOnlyDictionary<JointType, JointOrientation>> listRIRDJointOrientation = new List<System.Collections.Generic.IReadOnlyDictionary<JointType, JointOrientation>>();

                SpheresList bonesListFromMotion = new SpheresList(SpheresList.TypeOfSpheresList.Bone); // JOINT
                // The 21 characters right after the last backslash form the body file's name stem.
                // A shorter segment throws, and the catch then ends reading with no points.
                bodybin = bodybin.Substring(bodybin.LastIndexOf('\\') + 1, 21);
                // The body file sits inside the FileName folder as Kinect-Body-<stem>.kb.
                pathFileBody = System.IO.Path.Combine(WorkSpace.workSpace_playerControl1.FileName, "Kinect-Body-" + bodybin + ".kb");
                // The return value is the inclusive upper frame bound used when FileState.info
                // gives no range. The call also fills pFileBodyFrameOffset with each frame's
                // position in the stream.
                long imax = BodyFile.PlayFileGeneric_Open(pathFileBody, ref playStreamBody, ref pFileBodyFrameOffset, ref BodySize);
                FileStateSave fileStateSave = new FileStateSave(WorkSpace.workSpace_playerControl1.FileName + @"\FileState.info");
                // A range applies only when both Start_Frame and End_Frame are non-negative. For
                // example, Start_Frame 40 with End_Frame -1 falls back to frame 0 through the
                // bound returned above.
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    i = fileStateSave.fileStateInfo.Start_Frame;
                    imax = fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    i = 0;
                }

                // The upper bound is inclusive. Frame indices outside the offset list are skipped
                // by the check below rather than failing, so an End_Frame past the file's end only
                // trims the range to what exists.
                for (long it = i; it <= imax; it++)
                {

                    if (it < pFileBodyFrameOffset.Count && it >= 0)
                    {
                        // Each frame is read from its own stored offset, so the loop does not
                        // depend on where the previous read left the stream.
                        playStreamBody.Seek(pFileBodyFrameOffset[(int)it], System.IO.SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(BodySize, playStreamBody, ref frameInFile, ref frameCount, ref relativeTimeFile, ref floorClippedPlaneFile, ref bodyCountInFile, listRIRDJoint, listLHS, listRHS,
                        listRIRDJointOrientation);
                        // When the frame yields no joint dictionary, nothing is added for it.
                        if (listRIRDJoint.Count >= 1)
                        {
                            // CalculateBodyID picks which body's joints Charge_NewJointsValues
                            // copies into bonesListFromMotion; that object is reused across
                            // frames.
                            bodyIDselectedCalculateBodyID1 = KinectDrive.CalculateBodyID(1, listRIRDJoint);
                            MeasureHelper.Charge_NewJointsValues(ref bonesListFromMotion, floorClippedPlaneFile,
                                listRIRDJoint, listLHS, listRHS,
                                bodyIDselectedCalculateBodyID1);

                            if (bodyCountInFile > 0)
                            {
                                // Three gates follow: at least one of spheres 14 and 18 is
                                // tracked; both are tracked, or sphere 0's Z is at least 15; and
                                // on each side one of the pairs 14/13 and 18/17 is tracked.
                                // Example: with 14 and 17 tracked, 18 not, and Z 20, the frame
                                // passes all three; the same frame at Z 12 fails the second.
                                if (bonesListFromMotion.GetJointTrakingState(14) == SpheresList.Sphere.JointTrackingState.Tracking ||
                                     bonesListFromMotion.GetJointTrakingState(18) == SpheresList.Sphere.JointTrackingState.Tracking)
                                {
                                    // Z 15 becomes 1.5 after the division by 10 used for X, which
                                    // is the minimum of every chart's distance axis.
                                    if ((bonesListFromMotion.GetJointTrakingState(14) == SpheresList.Sphere.JointTrackingState.Tracking &&
                                        bonesListFromMotion.GetJointTrakingState(18) == SpheresList.Sphere.JointTrackingState.Tracking) ||
                                        bonesListFromMotion.GetPositionSphere(0).Z >= 15)
                                    {
                                        if ((bonesListFromMotion.GetJointTrakingState(14) == SpheresList.Sphere.JointTrackingState.Tracking ||
                                            bonesListFromMotion.GetJointTrakingState(13) == SpheresList.Sphere.JointTrackingState.Tracking) &&
                                            (bonesListFromMotion.GetJointTrakingState(18) == SpheresList.Sphere.JointTrackingState.Tracking ||
                                            bonesListFromMotion.GetJointTrakingState(17) == SpheresList.Sphere.JointTrackingState.Tracking))
                                        {

                                            // Recorded alongside the points so that index n of
                                            // SeriesFrames matches point n of each angle series.
                                            SeriesFrames.Add(it);

                                            // The left and right hip calls differ only in the
                                            // sphere pair, 12 and 13 against 16 and 17; all the
                                            // other arguments are the same.
                                            double HipLeft = bonesListFromMotion.DrawCompareBonesOnPlane(2, 20, 0, 12, 13, 0, 0,
                                            1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, true);
                                            double HipRight = bonesListFromMotion.DrawCompareBonesOnPlane(2, 20, 0, 16, 17, 0, 0,
                                            1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, true);

                                            // Every series uses sphere 0's Z divided by 10 as its
                                            // X, so Z 32 plots at 3.2 on the distance axis.
                                            SerieHip_L.Points.AddXY(bonesListFromMotion.GetPositionSphere(0).Z / 10, HipLeft);
                                            SerieHip_R.Points.AddXY(bonesListFromMotion.GetPositionSphere(0).Z / 10, HipRight);

                                            // Knee angles come from a static helper of 歩行計測_総合;
                                            // the side is the only argument that varies.
                                            double KneeLeft = 歩行計測_総合.CheckAngle_Knee(bonesListFromMotion, Side.Left, false, 0, 0, 0, 0, false);
                                            SerieKnee_L.Points.AddXY(bonesListFromMotion.GetPositionSphere(0).Z / 10, KneeLeft);

                                            double KneeRight = 歩行計測_総合.CheckAngle_Knee(bonesListFromMotion, Side.Right, false, 0, 0, 0, 0, false);
                                            SerieKnee_R.Points.AddXY(bonesListFromMotion.GetPositionSphere(0).Z / 10, KneeRight);


                                            // The left side uses spheres 14, 13, 15 and the right
                                            // side 18, 17, 19, in the same order.
                                            float l = bonesListFromMotion.CheckAngle_Spheres(14, 13, 15);
                                            float r = bonesListFromMotion.CheckAngle_Spheres(18, 17, 19);
                                            _serieFoot_L.Points.AddXY(bonesListFromMotion.GetPositionSphere(0).Z / 10, l);
                                            _serieFoot_R.Points.AddXY(bonesListFromMotion.GetPositionSphere(0).Z / 10, r);

                                            // Index 0 of the result feeds the frontal trunk series
                                            // and index 1 the side series; no other index is read.
                                            double[] getRotsFB = bonesListFromMotion.GetEulerAngle3(
                                                0,
                                                20,
                                                0,
                                                0,
                                                1280,
                                                720,
                                                true,
                                                true,
                                                true,
                                                true,
                                                false,
                                                false,
                                                false,
                                                false,
                                                null, null, null,
                                                false,
                                                false,
                                                false);

                                            // 前傾　
                                            _serieSpineAngleFront.Points.AddXY(
                                                    bonesListFromMotion.GetPositionSphere(0).Z / 10,
                                                    getRotsFB[0]);

                                            // 腰曲がり(体幹)　
                                            SerieSpineAngleSide.Points.AddXY(
                                                bonesListFromMotion.GetPositionSphere(0).Z / 10,
                                                getRotsFB[1]);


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
                if (playStreamBody != null) playStreamBody.Close();
            }

            // Chart setup and peak extraction run on the UI thread because they touch chart
            // controls and text blocks.
            Dispatcher.Invoke(() =>
            {
                // Every axis setting below addresses ChartAreas[0], which is this area when the
                // chart starts with none.
                chart2b.ChartAreas.Add("ChartArea1");
                chart2b.Width = 706;
                chart2b.Height = 225;

                chart2b.ChartAreas[0].AxisY.TitleFont = new DrawingRendering.Font("Trebuchet MS", 6, DrawingRendering.FontStyle.Regular);
                chart2b.ChartAreas[0].AxisY.Title = "前 ← 角度 → 後";
                chart2b.ChartAreas[0].AxisY.LabelStyle.Font = new DrawingRendering.Font("Trebuchet MS", 7, DrawingRendering.FontStyle.Regular);

                chart2b.ChartAreas[0].AxisY.Interval = 5;

                // The fixed range of −15 to 15 in steps of 5 replaces automatic scaling of the Y
                // axis.
                chart2b.ChartAreas[0].AxisY.Minimum = -15;
                chart2b.ChartAreas[0].AxisY.Maximum = 15;

                chart2b.ChartAreas[0].AxisY.IsLabelAutoFit = false;

                chart2b.ChartAreas[0].AxisX.TitleFont = new DrawingRendering.Font("Trebuchet MS", 7, DrawingRendering.FontStyle.Regular);
                chart2b.ChartAreas[0].AxisX.Title = "距離Ｚ（ｍ）";
                chart2b.ChartAreas[0].AxisX.LabelStyle.Font = new DrawingRendering.Font("Trebuchet MS", 7, DrawingRendering.FontStyle.Regular);

                chart2b.ChartAreas[0].AxisX.Minimum = 1.5;
                chart2b.ChartAreas[0].AxisX.Maximum = 4.5;
                chart2b.ChartAreas[0].AxisX.Interval = 0.5;
                // Reversed, so distance decreases from left to right: 4.5 sits at the left edge
                // and 1.5 at the right.
                chart2b.ChartAreas[0].AxisX.IsReversed = true;
                chart2b.ChartAreas[0].AxisX.IsLabelAutoFit = false;

                chart2b.Series.Add(SerieSpineAngleSide);
                // Stays an empty string when no frame passed the gates, since Average over no
                // points would throw.
                if (SerieSpineAngleSide.Points.Count > 0)
                {
                    SpineAngleAverageN3 = SerieSpineAngleSide.Points.Average(point => point.YValues[0]).ToString("N3");
                }

                Series seriesStepLeft, seriesStepRight;
                // Builds step markers at y −15, the minimum of this chart's Y axis.
                Generate_StepSeries(-15, out seriesStepLeft, out seriesStepRight);

                // The series and axes must be in place before this call, which turns chart2b into
                // the image shown on the page.
                imgChart2b.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart2b);

                // Hip chart: Y runs from −20 to 40 in steps of 10, on the same reversed 1.5–4.5
                // distance axis as chart2b.
                chart3.ChartAreas.Add("ChartArea1");
                chart3.Width = 706;
                chart3.Height = 225;

                chart3.ChartAreas[0].AxisY.TitleFont = new DrawingRendering.Font("Trebuchet MS", 6, DrawingRendering.FontStyle.Regular);
                chart3.ChartAreas[0].AxisY.Title = "屈曲←角度→伸展";
                chart3.ChartAreas[0].AxisY.LabelStyle.Font = new DrawingRendering.Font("Trebuchet MS", 7, DrawingRendering.FontStyle.Regular);

                chart3.ChartAreas[0].AxisY.Interval = 10;

                chart3.ChartAreas[0].AxisY.Minimum = -20;
                chart3.ChartAreas[0].AxisY.Maximum = 40;
                chart3.ChartAreas[0].AxisY.IsLabelAutoFit = false;

                chart3.ChartAreas[0].AxisX.TitleFont = new DrawingRendering.Font("Trebuchet MS", 7, DrawingRendering.FontStyle.Regular);
                chart3.ChartAreas[0].AxisX.Title = "距離Ｚ（ｍ）";
                chart3.ChartAreas[0].AxisX.LabelStyle.Font = new DrawingRendering.Font("Trebuchet MS", 7, DrawingRendering.FontStyle.Regular);

                chart3.ChartAreas[0].AxisX.Minimum = 1.5;
                chart3.ChartAreas[0].AxisX.Maximum = 4.5;
                chart3.ChartAreas[0].AxisX.Interval = 0.5;
                chart3.ChartAreas[0].AxisX.IsReversed = true;
                chart3.ChartAreas[0].AxisX.IsLabelAutoFit = false;

                chart3.Series.Add(SerieHip_L);
                chart3.Series.Add(SerieHip_R);


                Series seriesStepLeft2, seriesStepRight2;
                Generate_StepSeries(-20, out seriesStepLeft2, out seriesStepRight2);

                imgChart3.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart3);

                // The series maximum is shown as flexion and the minimum as extension, with two
                // decimals on screen and three in the property.
                if (SerieHip_L.Points.Count > 0)
                {
                    // FindMaxByValue without arguments compares the first Y value, so the point's
                    // distance plays no part in the choice.
                    DataPoint maxHL = SerieHip_L.Points.FindMaxByValue();
                    HipFlexion_L_pick_value.Text = maxHL.YValues[0].ToString("N2") + "°";
                    HipFlexion_L_pick_N3 = maxHL.YValues[0].ToString("N3");

                    DataPoint minHL = SerieHip_L.Points.FindMinByValue();
                    HipExtension_L_pick_value.Text = minHL.YValues[0].ToString("N2") + "°";
                    HipExtension_L_pick_N3 = minHL.YValues[0].ToString("N3");

                }

                if (SerieHip_R.Points.Count > 0)
                {
                    DataPoint maxHR = SerieHip_R.Points.FindMaxByValue();
                    HipFlexion_R_pick_value.Text = maxHR.YValues[0].ToString("N2") + "°";
                    HipFlexion_R_pick_N3 = maxHR.YValues[0].ToString("N3");

                    DataPoint minHR = SerieHip_R.Points.FindMinByValue();
                    HipExtension_R_pick_value.Text = minHR.YValues[0].ToString("N2") + "°";
                    HipExtension_R_pick_N3 = minHR.YValues[0].ToString("N3");
                }


                // One value serves both as the knee chart's Y minimum and as the Y of its step
                // markers.
                int lineYk = -10;
                chart4.ChartAreas.Add("ChartArea1");
                chart4.Width = 706;
                chart4.Height = 225;

                chart4.ChartAreas[0].AxisY.TitleFont = new DrawingRendering.Font("Trebuchet MS", 6, DrawingRendering.FontStyle.Regular);
                chart4.ChartAreas[0].AxisY.Title = "屈曲←角度→伸展";
                chart4.ChartAreas[0].AxisY.LabelStyle.Font = new DrawingRendering.Font("Trebuchet MS", 7, DrawingRendering.FontStyle.Regular);
                chart4.ChartAreas[0].AxisY.Interval = 10;

                chart4.ChartAreas[0].AxisY.Minimum = lineYk;
                chart4.ChartAreas[0].AxisY.Maximum = 60;
                chart4.ChartAreas[0].AxisY.IsLabelAutoFit = false;

                chart4.ChartAreas[0].AxisX.TitleFont = new DrawingRendering.Font("Trebuchet MS", 7, DrawingRendering.FontStyle.Regular);
                chart4.ChartAreas[0].AxisX.Title = "距離Ｚ（ｍ）";
                chart4.ChartAreas[0].AxisX.LabelStyle.Font = new DrawingRendering.Font("Trebuchet MS", 7, DrawingRendering.FontStyle.Regular);

                chart4.ChartAreas[0].AxisX.Minimum = 1.5;
                chart4.ChartAreas[0].AxisX.Maximum = 4.5;
                chart4.ChartAreas[0].AxisX.Interval = 0.5;
                chart4.ChartAreas[0].AxisX.IsReversed = true;
                chart4.ChartAreas[0].AxisX.IsLabelAutoFit = false;

                chart4.Series.Add(SerieKnee_L);
                chart4.Series.Add(SerieKnee_R);


                Series seriesStepLeft4, seriesStepRight4;
                Generate_StepSeries(lineYk, out seriesStepLeft4, out seriesStepRight4);

                imgChart4.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart4);

                // Same max/min pattern as the hip values; with no points, the text blocks are not
                // touched and the properties stay empty.
                if (SerieKnee_L.Points.Count > 0)
                {
                    DataPoint maxKL = SerieKnee_L.Points.FindMaxByValue();
                    KneeFlexion_L_pick_value.Text = maxKL.YValues[0].ToString("N2") + "°";
                    KneeFlexion_L_pick_N3 = maxKL.YValues[0].ToString("N3");

                    DataPoint minKL = SerieKnee_L.Points.FindMinByValue();
                    KneeExtension_L_pick_value.Text = minKL.YValues[0].ToString("N2") + "°";
                    KneeExtension_L_pick_N3 = minKL.YValues[0].ToString("N3");
                }

                if (SerieKnee_R.Points.Count > 0)
                {
                    DataPoint maxKR = SerieKnee_R.Points.FindMaxByValue();
                    KneeFlexion_R_pick_value.Text = maxKR.YValues[0].ToString("N2") + "°";
                    KneeFlexion_R_pick_N3 = maxKR.YValues[0].ToString("N3");

                    DataPoint minKR = SerieKnee_R.Points.FindMinByValue();
                    KneeExtension_R_pick_value.Text = minKR.YValues[0].ToString("N2") + "°";
                    KneeExtension_R_pick_N3 = minKR.YValues[0].ToString("N3");
                }
            });

        }

        /// <summary>
        /// Builds two point series whose X values copy the saved footstep positions and whose Y is
        /// fixed at lineY, putting all markers on one horizontal line. For example, lineY −20 with
        /// saved X values 2.1 and 3.4 gives the points (2.1, −20) and (3.4, −20).
        /// </summary>
        private void Generate_StepSeries(int lineY, out Series seriesStepLeft, out Series seriesStepRight)
        {
            seriesStepLeft = new Series();
            seriesStepRight = new Series();

            try
            {
                seriesStepLeft.ChartType = SeriesChartType.Point;
                seriesStepLeft.MarkerStyle = MarkerStyle.Circle;
                seriesStepLeft.XValueType = ChartValueType.Double;
                seriesStepLeft.Color = DrawingRendering.Color.Red;
                seriesStepLeft.MarkerSize = 10;
                seriesStepLeft.Name = "FootstepLeft";
                // Only X is copied; the Y values stored in the position series are ignored.
                foreach (DataPoint dptStepLeft in _serieLeft_Position.Points)
                {
                    seriesStepLeft.Points.AddXY(dptStepLeft.XValue, lineY);
                }

                seriesStepRight.ChartType = SeriesChartType.Point;
                seriesStepRight.MarkerStyle = MarkerStyle.Circle;
                seriesStepRight.XValueType = ChartValueType.Double;
                seriesStepRight.Color = DrawingRendering.Color.Blue;
                seriesStepRight.MarkerSize = 10;
                seriesStepRight.Name = "FootstepRight";
                foreach (DataPoint dptStepRight in _serieRight_Position.Points)
                {
                    seriesStepRight.Points.AddXY(dptStepRight.XValue, lineY);
                }
            }
            catch (Exception exce)
            {
                LogOut.Write(exce, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// Rebuilds the series saved in the chart-info file. When no such file is found, nothing is
        /// read and every series keeps its previous contents. Errors outside the last two objects
        /// are not caught and reach GenerateContent.
        /// </summary>
        private void LoadChartInfo()
        {
            string chartInfo = "";

            FileStream fs = null;
            try
            {
                // Only the first entry of _folderCoursePath_Content is searched, and only its top
                // level.
                if (_folderCoursePath_Content.Length >= 1)
                {
                    string[] folderContent = Directory.GetFiles(_folderCoursePath_Content[0]);
                    foreach (string item in folderContent)
                    {
                        // A substring match on the full path; the first match in
                        // Directory.GetFiles order wins.
                        if (item.Contains("ChartSeries.Info"))
                        {
                            chartInfo = item;
                            break;
                        }
                    }
                }

                if (chartInfo == "")
                {
                    return;
                }

                // ココから下の処理は、新しき方法
                _serieCoxisMove = new System.Windows.Forms.DataVisualization.Charting.Series();
                // All eight series are recreated before reading, so a second load does not append
                // to earlier points.
                _serieCoxisMove.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                _serieCoxisMove.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                _serieCoxisMove.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;

                _serieCoxisMove_Correction = new System.Windows.Forms.DataVisualization.Charting.Series();
                _serieCoxisMove_Correction.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                _serieCoxisMove_Correction.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                _serieCoxisMove_Correction.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;

                _serieCoxisMove2 = new System.Windows.Forms.DataVisualization.Charting.Series();
                _serieCoxisMove2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                _serieCoxisMove2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                _serieCoxisMove2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;

                _serie = new System.Windows.Forms.DataVisualization.Charting.Series();
                _serie.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                _serie.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                _serie.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;

                _serieLeft = new System.Windows.Forms.DataVisualization.Charting.Series();
                _serieLeft.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                _serieLeft.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                _serieLeft.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                _serieLeft.Color = System.Drawing.Color.Red;
                _serieLeft.MarkerSize = 10;
                _serieLeft.Name = "LEFT STEP";

                _serieRight = new System.Windows.Forms.DataVisualization.Charting.Series();
                _serieRight.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                _serieRight.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                _serieRight.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                _serieRight.Color = System.Drawing.Color.Blue;
                _serieRight.MarkerSize = 10;
                _serieRight.Name = "RIGHT STEP";

                _serieLeft_Position = new System.Windows.Forms.DataVisualization.Charting.Series();
                _serieLeft_Position.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                _serieLeft_Position.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                _serieLeft_Position.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                _serieLeft_Position.Color = System.Drawing.Color.Red;
                _serieLeft_Position.MarkerSize = 10;
                _serieLeft_Position.Name = "FootstepLeft";

                _serieRight_Position = new System.Windows.Forms.DataVisualization.Charting.Series();
                _serieRight_Position.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
                _serieRight_Position.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                _serieRight_Position.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                _serieRight_Position.Color = System.Drawing.Color.Blue;
                _serieRight_Position.MarkerSize = 10;
                _serieRight_Position.Name = "FootstepRight";

                // Throws if the file can no longer be opened after the search; the finally below
                // still runs.
                fs = new FileStream(chartInfo, FileMode.Open);

                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The binder limits which types the stream may create; see ChartInfoBinder.
                bf.Binder = new ChartInfoBinder();

                List<System.Windows.Point> lPt;

                // Objects are read in the exact order they were written: _serie, the left and
                // right steps, the three _serieCoxisMove series, four skipped objects, then the
                // two position lists. Changing this order shifts every later series.
                lPt = (List<System.Windows.Point>)bf.Deserialize(fs); ChargeListPointInSerie(lPt, _serie);
                lPt = (List<System.Windows.Point>)bf.Deserialize(fs); ChargeListPointInSerie(lPt, _serieLeft);
                // Each step point is labelled with its Y value, so a point (2.4, 3) shows "3".
                foreach (System.Windows.Forms.DataVisualization.Charting.DataPoint dP in _serieLeft.Points)
                {
                    dP.Label = dP.YValues[0].ToString();
                }
                lPt = (List<System.Windows.Point>)bf.Deserialize(fs); ChargeListPointInSerie(lPt, _serieRight);
                foreach (System.Windows.Forms.DataVisualization.Charting.DataPoint dP in _serieRight.Points)
                {
                    dP.Label = dP.YValues[0].ToString();
                }
                lPt = (List<System.Windows.Point>)bf.Deserialize(fs); ChargeListPointInSerie(lPt, _serieCoxisMove);
                lPt = (List<System.Windows.Point>)bf.Deserialize(fs); ChargeListPointInSerie(lPt, _serieCoxisMove_Correction);
                lPt = (List<System.Windows.Point>)bf.Deserialize(fs); ChargeListPointInSerie(lPt, _serieCoxisMove2);

                // 飛ばしている
                for (int nJump = 0; nJump < 4; nJump++)
                {
                    // The four objects after the _serieCoxisMove2 list are read and discarded only
                    // to move the stream past them; each still passes through the binder.
                    bf.Deserialize(fs);
                }

                // A file that ends before the position lists makes Deserialize throw here. The
                // catch leaves both position series empty, and then no step markers are built.
                try
                {
                    // これ以降、過去バージョンのデータには対応していない
                    lPt = (List<System.Windows.Point>)bf.Deserialize(fs); ChargeListPointInSerie(lPt, _serieLeft_Position);
                    lPt = (List<System.Windows.Point>)bf.Deserialize(fs); ChargeListPointInSerie(lPt, _serieRight_Position);
                }
                catch
                {

                }
            }
            finally
            {
                // Closing in finally also covers the case where a cast or the binder throws
                // midway.
                if (fs != null) fs.Close();
            }
        }

        /// <summary>
        /// Appends each point's X and Y in list order without clearing the series first.
        /// </summary>
        private void ChargeListPointInSerie(List<Point> list, Series serie)
        {
            foreach (Point item in list)
            {
                serie.Points.AddXY(item.X, item.Y);
            }
        }

        /// <summary>
        /// Writes one CSV row per point of _serieCoxisMove2. The frame and each angle are read at
        /// the angle point nearest in distance to the row; a row outside the angle series'
        /// distance range, or an empty series, leaves the cell blank.
        /// </summary>
        private bool Save_chartInfo(string saveDirectoryPath)
        {
            try
            {
                // Writes ChartInfo.csv directly inside saveDirectoryPath; leaving the using block
                // disposes the writer, even on an exception.
                using (CsvFileWriter writer = new CsvFileWriter(saveDirectoryPath + @"\" + "ChartInfo.csv"))
                {
                    CsvRow row = new CsvRow();
                    row.Add("フレーム");
                    row.Add("距離（ｍ）");
                    row.Add("SpineBase上下Ｙ（ｍ）");
                    row.Add("体幹の傾き（前額面の角度）");
                    row.Add("体幹の傾き（矢状面の角度）");
                    row.Add("股関節　屈伸角度 (左)");
                    row.Add("股関節　屈伸角度（右）");
                    row.Add("膝関節　屈伸角度 (左)");
                    row.Add("膝関節　屈伸角度（右）");
                    writer.WriteRow(row);

                    int i = 0;
                    // Rows follow _serieCoxisMove2, so when no chart-info file was loaded only the
                    // header row is written.
                    foreach (DataPoint dP in _serieCoxisMove2.Points)
                    {
                        row = new CsvRow();
                        // The frame number is looked up through the frontal trunk series, not
                        // taken from this point.
                        row.Add(NearestFrameText(dP.XValue));
                        row.Add(dP.XValue.ToString("N3"));
                        row.Add(dP.YValues[0].ToString("N3"));
                        row.Add(JointsAngle_Main.NearestAngleText(_serieSpineAngleFront, dP.XValue));
                        row.Add(JointsAngle_Main.NearestAngleText(SerieSpineAngleSide, dP.XValue));
                        row.Add(JointsAngle_Main.NearestAngleText(SerieHip_L, dP.XValue));
                        row.Add(JointsAngle_Main.NearestAngleText(SerieHip_R, dP.XValue));
                        row.Add(JointsAngle_Main.NearestAngleText(SerieKnee_L, dP.XValue));
                        row.Add(JointsAngle_Main.NearestAngleText(SerieKnee_R, dP.XValue));
                        writer.WriteRow(row);

                        ++i;
                    }

                    return true;
                }
            }
            catch (System.Exception exce)
            {
                LogOut.WriteLine(exce.Message + Environment.NewLine + exce.StackTrace, LogOut.LogLevel.Normal);

                // Any failure, such as a directory that cannot be written, is logged and reported
                // as false.
                return false;
            }
        }

        /// <summary>
        /// SeriesFrames is filled in step with the angle series, so the frame of the nearest angle
        /// point has the same index.
        /// </summary>
        private string NearestFrameText(double distance)
        {
            // Uses _serieSpineAngleFront as the index reference for all angle series, since each
            // accepted frame added one point to every one of them.
            int n = JointsAngle_Main.NearestPointIndex(_serieSpineAngleFront, distance);
            // A negative index, or one past the end of SeriesFrames, gives an empty cell.
            return (n >= 0 && SeriesFrames.Count > n) ? SeriesFrames[n].ToString() : "";
        }

        /// <summary>
        /// Restricts BinaryFormatter to point lists and simple values, so LoadChartInfo fails with
        /// SerializationException on any other type in the file.
        /// </summary>
        internal sealed class ChartInfoBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // With throwOnError set to false, a type that cannot be found yields null, which
                // leads to the exception below instead of a TypeLoadException.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != null && IsAllowed(type))
                {
                    return type;
                }

                throw new SerializationException("Unexpected type in chart info: " + typeName);
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, so Point[] passes because Point does.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                // A List<T> is judged by T, so List<Point> passes and List<object> is rejected.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return IsAllowed(type.GetGenericArguments()[0]);
                }

                // Point here is System.Windows.Point, the type the lists are cast to in
                // LoadChartInfo; int, double and the other primitive types pass as well.
                return type == typeof(Point) || type.IsPrimitive || type == typeof(string) ||
                    type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan);
            }
        }
        #endregion
    }
}
