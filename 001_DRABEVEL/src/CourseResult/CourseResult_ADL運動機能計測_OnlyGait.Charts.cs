/*
 * Turns saved gait measurement data into chart images and turns entered test results into a score
 * radar chart. Get_ChartInfo calls LoadChartInfo, which finds or produces the
 * "ChartSeries_NotRotate.Info" file for one content folder and fills the shared Series fields from
 * it. Get_ChartInfo then reads those fields, swaps their axes into new series and draws two
 * WinForms charts, each copied into a WPF image. Generate_ScoreChart reads text boxes through the
 * Get_*_Score helpers, maps each result to a 0–10 band, plots the eight bands on a radar chart and
 * writes their sum.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using DRABEVEL.Measure.運動機能計測;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing;
using DRABEVEL.Measure;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_ADL運動機能計測_OnlyGait.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_ADL運動機能計測_OnlyGait : CourseResult_Base
    {
        #region part1 歩行軌跡サブメソッド
        /// <summary>
        /// Builds the walking-path chart (chart2_1) and the up-down movement chart (chart2_2) from
        /// the series that LoadChartInfo fills, so LoadChartInfo must run first. Any exception,
        /// including one from LoadChartInfo, is logged at Debug level, and the charts stay as far
        /// as they were built.
        /// </summary>
        private void Get_ChartInfo(int fileIndex, int menuIndex)
        {
            try
            {
                LoadChartInfo(fileIndex, menuIndex);
                // The sentinels start far outside any expected coordinate, so the first point read
                // replaces both; if every series is empty they stay at -100000 and 100000.
                double maxRange = -100000, minRange = 100000;//total（傾き修正なし）
                // Each point is copied with X and Y swapped, so the stored Y value becomes the
                // horizontal position in chart2_1; the min/max therefore track YValues[0], which
                // sets that chart's X axis range.
                foreach (DataPoint dp in _serieRight_Position.Points)
                {
                    maxRange = maxRange < dp.YValues[0] ? dp.YValues[0] : maxRange;
                    minRange = minRange > dp.YValues[0] ? dp.YValues[0] : minRange;
                    _serieRight_PositionV2.Points.AddXY(dp.YValues[0], dp.XValue);
                }
                foreach (DataPoint dp in _serieLeft_Position.Points)
                {
                    maxRange = maxRange < dp.YValues[0] ? dp.YValues[0] : maxRange;
                    minRange = minRange > dp.YValues[0] ? dp.YValues[0] : minRange;
                    _serieLeft_PositionV2.Points.AddXY(dp.YValues[0], dp.XValue);
                }
                // Unlike the other V2 series, this one is created here rather than in
                // LoadChartInfo, so it starts empty on each call.
                _serieCoxisMove_CorrectionV2 = new Series
                {
                    ChartType = SeriesChartType.Line,
                    MarkerStyle = MarkerStyle.Circle,
                    XValueType = ChartValueType.Double,
                };
                foreach (DataPoint dp in _serieCoxisMove_Correction.Points)
                {
                    maxRange = maxRange < dp.YValues[0] ? dp.YValues[0] : maxRange;
                    minRange = minRange > dp.YValues[0] ? dp.YValues[0] : minRange;
                    _serieCoxisMove_CorrectionV2.Points.AddXY(dp.YValues[0], dp.XValue);
                }
                chart2_1.ChartAreas.Add("ChartArea1");
                // A tall, narrow chart (224 wide, 590 high) fits the swapped layout, with distance
                // running up the page.
                chart2_1.Height = 590;
                chart2_1.Width = 224;
                ChartArea ca = chart2_1.ChartAreas[0];
                ca.Position = new System.Windows.Forms.DataVisualization.Charting.ElementPosition(5.0f, 5.0f, 93.0f, 94.0f);

                //x-axis
                chart2_1.ChartAreas[0].AxisX.TitleFont = new Font("MS Gothic", 9, System.Drawing.FontStyle.Regular);
                chart2_1.ChartAreas[0].AxisX.Title = "Ⅹ（ｍ）";
                chart2_1.ChartAreas[0].AxisX.TitleAlignment = StringAlignment.Near;
                chart2_1.ChartAreas[0].AxisX.LabelStyle.Font = new Font("MS Gothic", 11, System.Drawing.FontStyle.Regular);
                // The axis bounds below are snapped to this same 0.05 step so that labels land on
                // round values.
                chart2_1.ChartAreas[0].AxisX.Interval = 0.05;
                // Worked example: a data minimum of -0.12 snaps outward to -0.15 and a maximum of
                // 0.37 snaps to 0.40.
                minRange = Fix_RangeToInterval(minRange, false, 0.05);
                maxRange = Fix_RangeToInterval(maxRange, true, 0.05);
                // Widens the snapped range to a span of at least 0.3 so that very straight walks
                // still show several labels.
                Fix_Range(ref minRange, ref maxRange);
                chart2_1.ChartAreas[0].AxisX.Minimum = minRange;
                chart2_1.ChartAreas[0].AxisX.Maximum = maxRange;
                chart2_1.ChartAreas[0].AxisX.IsReversed = true;
                chart2_1.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                chart2_1.ChartAreas[0].AxisX.IsMarginVisible = false;
                chart2_1.ChartAreas[0].AxisX.LabelStyle.Angle = 90;

                //y-axis
                chart2_1.ChartAreas[0].AxisY.TitleFont = new Font("MS Gothic", 9, System.Drawing.FontStyle.Regular);
                chart2_1.ChartAreas[0].AxisY.Title = "距離Ｚ（ｍ）";
                chart2_1.ChartAreas[0].AxisY.LabelStyle.Font = new Font("MS Gothic", 11, System.Drawing.FontStyle.Regular);
                // The distance axis starts at 1, so points below 1 fall outside the plotted area.
                chart2_1.ChartAreas[0].AxisY.Minimum = 1;
                chart2_1.ChartAreas[0].AxisY.Interval = 0.5;
                chart2_1.ChartAreas[0].AxisY.IsReversed = false;
                chart2_1.ChartAreas[0].AxisY.IsLabelAutoFit = false;
                chart2_1.ChartAreas[0].AxisY.IsMarginVisible = false;

                // Series are added in this order, so the footstep markers are drawn after the hip
                // line and sit on top of it.
                chart2_1.Series.Add(_serieCoxisMove_CorrectionV2);
                chart2_1.Series.Add(_serieLeft_PositionV2);
                chart2_1.Series.Add(_serieRight_PositionV2);
                imgChart2_1.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart2_1);

                //上下移動
                chart2_2.ChartAreas.Add("ChartArea1");
                chart2_2.Height = 158;
                chart2_2.Width = 932;
                ChartArea ca2 = chart2_2.ChartAreas[0];
                ca2.Position = new System.Windows.Forms.DataVisualization.Charting.ElementPosition(5.0f, 3.0f, 90.0f, 90.0f);

                //y-axis
                chart2_2.ChartAreas[0].AxisY.TitleFont = new Font("MS Gothic", 9, System.Drawing.FontStyle.Regular);
                chart2_2.ChartAreas[0].AxisY.Title = "上下Ｙ（ｍ）";
                chart2_2.ChartAreas[0].AxisY.LabelStyle.Font = new Font("MS Gothic", 11, System.Drawing.FontStyle.Regular);
                chart2_2.ChartAreas[0].AxisY.Interval = 0.1;
                // The vertical axis is fixed from -0.2 to 0.2, so values outside that band are not
                // plotted in the visible area.
                chart2_2.ChartAreas[0].AxisY.Minimum = -0.2;
                chart2_2.ChartAreas[0].AxisY.Maximum = 0.2;
                chart2_2.ChartAreas[0].AxisY.IsLabelAutoFit = false;

                //x-axis
                chart2_2.ChartAreas[0].AxisX.TitleFont = new Font("MS Gothic", 9, System.Drawing.FontStyle.Regular);
                chart2_2.ChartAreas[0].AxisX.Title = "距離Ｚ（ｍ）";
                chart2_2.ChartAreas[0].AxisX.LabelStyle.Font = new Font("MS Gothic", 11, System.Drawing.FontStyle.Regular);
                chart2_2.ChartAreas[0].AxisX.Minimum = 1;
                chart2_2.ChartAreas[0].AxisX.Maximum = 5;
                chart2_2.ChartAreas[0].AxisX.Interval = 0.5;
                chart2_2.ChartAreas[0].AxisX.IsReversed = true;
                chart2_2.ChartAreas[0].AxisX.IsLabelAutoFit = false;

                chart2_2.Series.Add(_serieCoxisMove2);
                // Footsteps are marked on chart2_2 only by their distance (the original X value);
                // every one is pinned to -0.2, the bottom of the vertical axis, so the markers run
                // along the lower edge.
                foreach (DataPoint dp in _serieLeft_Position.Points)
                {
                    _serieLeft_PositionV2_Vertical.Points.AddXY(dp.XValue, -0.2);
                }
                chart2_2.Series.Add(_serieLeft_PositionV2_Vertical);
                foreach (DataPoint dp in _serieRight_Position.Points)
                {
                    _serieRight_PositionV2_Vertical.Points.AddXY(dp.XValue, -0.2);
                }
                chart2_2.Series.Add(_serieRight_PositionV2_Vertical);
                imgChart2_2.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart2_2);
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }
        /// <summary>
        /// Rounds a value to a multiple of interval, always moving away from the data: a maximum
        /// goes up and a minimum goes down. It truncates the magnitude to a multiple, then adds one
        /// interval for a positive maximum or subtracts one for a negative minimum. Examples with
        /// 0.05: max 0.37 gives 0.35 + 0.05 = 0.40; max -0.12 gives -0.10; min 0.37 gives 0.35; min
        /// -0.12 gives -0.10 - 0.05 = -0.15. A value of 0 has sign 0 and returns 0.
        /// </summary>
        private double Fix_RangeToInterval(double range, bool isMax, double interval)
        {
            int range_value_sign = Math.Sign(range);
            double range_value = Math.Abs(range);
            double _surplus = range_value % interval;
            return isMax ? (range_value - _surplus) * range_value_sign + ((range_value_sign == 1 ? 1 : 0) * interval) : (range_value - _surplus) * range_value_sign - ((range_value_sign == -1 ? 1 : 0) * interval);
        }
        /// <summary>
        /// Widens the range in 0.05 steps until the span is at least 0.3, taking turns between the
        /// minimum (first) and the maximum so that it grows about evenly on both sides. Example:
        /// 0.35–0.40 becomes 0.30–0.40, 0.30–0.45, 0.25–0.45, 0.25–0.50, 0.20–0.50.
        /// </summary>
        private void Fix_Range(ref double min_range, ref double max_range)
        {
            bool isMaxUpdate = true;
            while (max_range - min_range < 0.3)
            {
                if (isMaxUpdate)
                {
                    min_range = min_range - 0.05;
                }
                else
                {
                    max_range = max_range + 0.05;
                }
                isMaxUpdate = (!isMaxUpdate);
            }
        }
        /// <summary>
        /// Restricts BinaryFormatter to point types. Returning null leaves the default binding in
        /// place for System.Windows.Point, Point[] and List&lt;Point&gt;; any other type name
        /// throws SerializationException and stops Deserialize.
        /// </summary>
        private sealed class PointListBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == "System.Windows.Point" || typeName == "System.Windows.Point[]" || typeName.StartsWith("System.Collections.Generic.List`1[[System.Windows.Point,", StringComparison.Ordinal))
                {
                    return null;
                }
                throw new SerializationException("Unexpected type: " + typeName);
            }
        }
        /// <summary>
        /// Fills the series fields from the first file in the content folder whose path contains
        /// "ChartSeries_NotRotate.Info". If no such file exists, it asks Open_WalkData to load and
        /// analyse the measurement, then looks for the file by its exact name and returns with
        /// nothing loaded if it is still missing. Exceptions are not caught here and reach the
        /// caller; the finally block closes the stream on every path, including the early returns.
        /// </summary>
        private void LoadChartInfo(int fileIndex, int menuIndex)
        {
            string shzFilePath = "";
            FileStream _fs = null;
            try
            {
                // An out-of-range fileIndex skips the folder scan; the Path.Combine calls below
                // then index the same array and throw.
                if (_folderCoursePath_Content.Length > fileIndex)
                {
                    string[] filePaths = Directory.GetFiles(_folderCoursePath_Content[fileIndex]);
                    foreach (string path in filePaths)
                    {
                        if (path.Contains("ChartSeries_NotRotate.Info")) { shzFilePath = path; break; }
                    }
                }
                if (shzFilePath == "")
                {
                    // Open_WalkData returning false means the wait was abandoned, so no file is
                    // read.
                    if (!Open_WalkData(fileIndex, menuIndex)) { return; }
                    if (File.Exists(Path.Combine(_folderCoursePath_Content[fileIndex], "ChartSeries_NotRotate.Info")))
                    {
                        shzFilePath = Path.Combine(_folderCoursePath_Content[fileIndex], "ChartSeries_NotRotate.Info");
                    }
                    else
                    {
                        return;
                    }
                }

                // All series except the knee ones are recreated here, so points from an earlier
                // call are not carried over. The knee series are filled below without being
                // recreated.
                this._serieCoxisMove = CreateSerie(SeriesChartType.Line);
                this._serieCoxisMove_Correction = CreateSerie(SeriesChartType.Line);
                this._serieCoxisMove2 = CreateSerie(SeriesChartType.Line);
                this._serie = CreateSerie(SeriesChartType.Line);
                this._serieLeft = CreateSerie(SeriesChartType.Point, Color.Red, 15, "LEFT STEP");
                this._serieRight = CreateSerie(SeriesChartType.Point, Color.Blue, 15, "RIGHT STEP");
                this._serieLeft_Position = CreateSerie(SeriesChartType.Point, Color.Red, 15, "FootstepLeft");
                this._serieRight_Position = CreateSerie(SeriesChartType.Point, Color.Blue, 15, "FootstepRight");
                this._serieLeft_PositionV2 = CreateSerie(SeriesChartType.Point, Color.Red, 15, "FootstepLeft");
                this._serieRight_PositionV2 = CreateSerie(SeriesChartType.Point, Color.Blue, 15, "FootstepRight");
                this._serieLeft_PositionV2_Vertical = CreateSerie(SeriesChartType.Point, Color.Red, 15, "FootstepLeft");
                this._serieRight_PositionV2_Vertical = CreateSerie(SeriesChartType.Point, Color.Blue, 15, "FootstepRight");

                _fs = new FileStream(shzFilePath, FileMode.Open);
                BinaryFormatter _formatter = new BinaryFormatter();
                _formatter.Binder = new PointListBinder();

                ///読み込む順番は書き込む順番に沿う
                ChargeListPointInSerie((List<System.Windows.Point>)_formatter.Deserialize(_fs), _serie);
                ChargeListPointInSerie((List<System.Windows.Point>)_formatter.Deserialize(_fs), _serieLeft);
                // Labels each step marker with its own Y value.
                foreach (DataPoint dp in _serieLeft.Points) { dp.Label = dp.YValues[0].ToString(); }
                ChargeListPointInSerie((List<System.Windows.Point>)_formatter.Deserialize(_fs), _serieRight);
                foreach (DataPoint dp in _serieRight.Points) { dp.Label = dp.YValues[0].ToString(); }
                ChargeListPointInSerie((List<System.Windows.Point>)_formatter.Deserialize(_fs), _serieCoxisMove);
                ChargeListPointInSerie((List<System.Windows.Point>)_formatter.Deserialize(_fs), _serieCoxisMove_Correction);
                ChargeListPointInSerie((List<System.Windows.Point>)_formatter.Deserialize(_fs), _serieCoxisMove2);

                //膝情報
                try
                {
                    // The knee series and footstep positions are read in an inner try. If any read
                    // fails, the method returns with the earlier series filled, the later ones
                    // empty, and the footstep series that Get_ChartInfo uses left without points.
                    ChargeListPointInSerie((List<System.Windows.Point>)_formatter.Deserialize(_fs), _serieKneeLeft_Correction);
                    ChargeListPointInSerie((List<System.Windows.Point>)_formatter.Deserialize(_fs), _serieKneeRight_Correction);
                    ChargeListPointInSerie((List<System.Windows.Point>)_formatter.Deserialize(_fs), _serieKneeLeftToSpineDistant);
                    ChargeListPointInSerie((List<System.Windows.Point>)_formatter.Deserialize(_fs), _serieKneeRightToSpineDistant);
                    ChargeListPointInSerie((List<System.Windows.Point>)_formatter.Deserialize(_fs), _serieLeft_Position);
                    ChargeListPointInSerie((List<System.Windows.Point>)_formatter.Deserialize(_fs), _serieRight_Position);
                }
                catch
                {
                    return;
                }
            }
            finally
            {
                if (_fs != null)
                {
                    _fs.Close();
                }
            }
        }
        /// <summary>
        /// Returns a circle-marker series with double X values; a null argument leaves the library
        /// default for colour, marker size or name.
        /// </summary>
        private Series CreateSerie(SeriesChartType type, Color? color = null, int? markerSize = null, string name = null)
        {
            Series rtn = new Series
            {
                ChartType = type,
                MarkerStyle = MarkerStyle.Circle,
                XValueType = ChartValueType.Double,
            };
            if (color != null) { rtn.Color = (System.Drawing.Color)color; }
            if (markerSize != null) { rtn.MarkerSize = (int)markerSize; }
            if (name != null) { rtn.Name = name; }
            return rtn;
        }
        /// <summary>
        /// Appends points rather than replacing them, so the target series should be empty when
        /// each point's X and Y are copied in.
        /// </summary>
        private void ChargeListPointInSerie(List<System.Windows.Point> list, Series serie)
        {
            foreach (System.Windows.Point p in list)
            {
                serie.Points.AddXY(p.X, p.Y);
            }
        }
        /// <summary>
        /// Makes sure the walking measurement for this folder is open and analysed, blocking until
        /// it is. If the selected menu item or the current measure control type does not match, it
        /// resets IsVideoCharged, then selects the item and forces that file to play on the
        /// workspace dispatcher. Resetting the flag first keeps the wait below from seeing a value
        /// left over from the previous video. Returns false as soon as WaitAndCheckFinalice reports
        /// true in either wait loop, otherwise true.
        /// </summary>
        private bool Open_WalkData(int fileIndex, int menuIndex)
        {
            if (CourseResultHelper.SelectedItem != menuIndex || MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(ADL運動機能計測_歩行計測))
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                {
                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                    CourseResultHelper.SelectedItem = menuIndex;
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(this._folderCoursePath_Content[fileIndex], CourseResultHelper.CourseResult_title);
                });
            }
            // Dispatcher.Invoke runs its delegate synchronously, so this loop begins after the
            // selection request has been made.
            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged) { if (WaitAndCheckFinalice()) { return false; } }
            // If loading the file did not set up the gait measure control, it is loaded by name
            // against the currently playing file.
            if (MeasureHelper.measureControlPlay1 == null || MeasureHelper.measureControlPlay1.GetType() != typeof(ADL運動機能計測_歩行計測))
            {
                this.Dispatcher.Invoke(() =>
                {
                    LogOut.WriteLine("注意！　必要の計測「ADL運動機能計測_歩行計測」が合ってない。開く。（データのコメントが空だかもしれない。）", LogOut.LogLevel.Normal);
                    MeasureHelper.Charge_MeasureControl("ADL運動機能計測_歩行計測", WorkSpace.playFileName1, 1, "", true, false);
                });
            }
            ///ファイルを読み込んだが解析が終わったまだ
            while (!((MeasureControlExtend)MeasureHelper.measureControlPlay1).IsAnalized) { if (WaitAndCheckFinalice()) { return false; } }
            // Lets pending WinForms messages run and pauses 100 ms before the caller reads the
            // saved file.
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(100);
            return true;
        }
        #endregion

        #region part2 スコアサブメソッド
        /// <summary>
        /// Draws a radar chart with one spoke per test, scored 0–10 on an axis capped at 10, and
        /// writes the total of the eight scores (0–80) to txt_ClientScore. The order of the AddXY
        /// calls sets the order of the spokes around the chart.
        /// </summary>
        private void Generate_ScoreChart()
        {
            chart_Client.ChartAreas.Add("ChartArea1");
            chart_Client.Height = 800;
            chart_Client.Width = 1300;
            ChartArea ca = chart_Client.ChartAreas[0];
            ca.Position = new System.Windows.Forms.DataVisualization.Charting.ElementPosition(0.0f, 0.0f, 100.0f, 100.0f);
            chart_Client.ChartAreas[0].AxisY.Maximum = 10;
            chart_Client.ChartAreas[0].AxisY.Interval = 1;
            chart_Client.ChartAreas[0].AxisY.LabelStyle.Font = new Font("MS Gothic", 20, System.Drawing.FontStyle.Regular);
            chart_Client.ChartAreas[0].AxisX.LabelStyle.Font = new Font("MS Gothic", 20, System.Drawing.FontStyle.Regular);

            Series series = new Series();
            series.ChartType = SeriesChartType.Radar;
            series.MarkerStyle = MarkerStyle.Circle;
            series.MarkerColor = System.Drawing.Color.DarkGreen;
            series.MarkerSize = 15;

            series.Color = System.Drawing.Color.FromArgb(166, 206, 146);
            series["RadarDrawingStyle"] = "Area";
            series["AreaDrawingStyle"] = "Polygon";
            series["CircularLabelsStyle"] = "Horizontal";
            int walk_score = Get_Walk_Score();
            series.Points.AddXY("歩行", walk_score);
            int standReach_FrontReach_score = Get_FrontReach_Score(txt_StandReach_2.Text);
            series.Points.AddXY("立位前方リーチ", standReach_FrontReach_score);
            int standReach_Left_score = Get_SideReach_Score(txt_StandReach_Left.Text, Side.Left);
            series.Points.AddXY("立位下方リーチ（左）", standReach_Left_score);
            int standReach_Right_score = Get_SideReach_Score(txt_StandReach_right.Text, Side.Right);
            series.Points.AddXY("立位下方リーチ（右）", standReach_Right_score);
            int squat_score = Get_Squat_Score();
            series.Points.AddXY("スクワット", squat_score);
            int sitReach_Right_score = Get_SideReach_Score(txt_SitReach_right.Text, Side.Right);
            series.Points.AddXY("座位下方リーチ（右）", sitReach_Right_score);
            int sitReach_Left_score = Get_SideReach_Score(txt_SitReach_Left.Text, Side.Left);
            series.Points.AddXY("座位下方リーチ（左）", sitReach_Left_score);
            int sitReach_FrontReach_score = Get_FrontReach_Score(txt_SitReach_2.Text);
            series.Points.AddXY("座位前方リーチ", sitReach_FrontReach_score);
            chart_Client.Series.Add(series);
            // The sum uses the same eight variables that were plotted, so the total always matches
            // the chart.
            txt_ClientScore.Text = (walk_score +
                standReach_FrontReach_score +
                standReach_Left_score +
                standReach_Right_score +
                squat_score +
                sitReach_FrontReach_score +
                sitReach_Left_score +
                sitReach_Right_score).ToString("N0");
            imgChart_Client.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart_Client);
        }
        /// <summary>
        /// Strips the "m/min" unit and bands the speed in steps of 12: at least 60 scores 10, 48
        /// scores 8, 36 scores 6, 24 scores 4 and 12 scores 2. Example: 50 scores 8. Text that does
        /// not parse scores 0.
        /// </summary>
        private int Get_Walk_Score()
        {
            int rtn = 0;
            double value;
            if (double.TryParse(txt_2019Main_Average_Speed.Text.Replace("m/min", ""), out value))
            {
                rtn = (value >= 60 ? 10 :
                    (value >= 48 ? 8 :
                    (value >= 36 ? 6 :
                    (value >= 24 ? 4 :
                    (value >= 12 ? 2 : 0)))));
            }
            return rtn;
        }
        /// <summary>
        /// Text that begins with "- " is read as negative; the first two characters are always
        /// removed, so the text must have at least two characters or Substring throws. Example: "-
        /// 3" gives -3, which is at least -4 and scores 6. Anything at 0 or above scores 10, and
        /// anything below -8 scores 0.
        /// </summary>
        private int Get_UpperLimbs_Score(Side side)
        {
            int rtn = 0;
            string str = (side == Side.Left ? txt_UpperLimb_left : txt_UpperLimb_right).Text;
            int sign = (str.Substring(0, 2) == "- " ? -1 : 1);
            str = str.Remove(0, 2);
            double value;
            if (double.TryParse(str, out value))
            {
                value = value * sign;
                rtn = (value >= 0 ? 10 :
                    (value >= -2 ? 8 :
                    (value >= -4 ? 6 :
                    (value >= -6 ? 4 :
                    (value >= -8 ? 2 : 0)))));
            }
            return rtn;
        }
        /// <summary>
        /// Bands the reach in steps of 5: at least 45 scores 10, and each lower 5 drops one point.
        /// Any value above 0 and below 5 scores 1; 0, negative values or text that does not parse
        /// score 0. Example: 27 scores 6.
        /// </summary>
        private int Get_FrontReach_Score(string text)
        {
            int rtn = 0;
            double value;
            if (double.TryParse(Convert_DirectionText_To_Sign(text), out value))
            {
                rtn = (value >= 45 ? 10 :
                    (value >= 40 ? 9 :
                    (value >= 35 ? 8 :
                    (value >= 30 ? 7 :
                    (value >= 25 ? 6 :
                    (value >= 20 ? 5 :
                    (value >= 15 ? 4 :
                    (value >= 10 ? 3 :
                    (value >= 5 ? 2 : (value > 0 ? 1 : 0))))))))));
            }
            return rtn;
        }
        /// <summary>
        /// Uses the same bands as Get_FrontReach_Score, but for Side.Left the parsed value is
        /// negated first. Example: a parsed value of -12 on the left becomes 12 and scores 3, while
        /// the same -12 on the right scores 0.
        /// </summary>
        private int Get_SideReach_Score(string text, Side side)
        {
            int rtn = 0;
            double value;
            if (double.TryParse(Convert_DirectionText_To_Sign(text), out value))
            {
                if (side == Side.Left)
                {
                    value = -value;
                }
                rtn = (value >= 45 ? 10 :
                    (value >= 40 ? 9 :
                    (value >= 35 ? 8 :
                    (value >= 30 ? 7 :
                    (value >= 25 ? 6 :
                    (value >= 20 ? 5 :
                    (value >= 15 ? 4 :
                    (value >= 10 ? 3 :
                    (value >= 5 ? 2 : (value > 0 ? 1 : 0))))))))));
            }
            return rtn;
        }
        /// <summary>
        /// Both text boxes must parse, or the score is 0. The larger of the two values is banded in
        /// steps of 20: at least 90 scores 10, 70 scores 8, 50 scores 6, 30 scores 4 and 10 scores
        /// 2. Example: 55 and 72 give 72, which scores 8.
        /// </summary>
        private int Get_Squat_Score()
        {
            int rtn = 0;
            double value, value2;
            if (double.TryParse(txt_SitDown_1.Text, out value) && double.TryParse(txt_SitDown_2.Text, out value2))
            {
                double length = Math.Max(value, value2);
                rtn = (length >= 90 ? 10 :
                   (length >= 70 ? 8 :
                   (length >= 50 ? 6 :
                   (length >= 30 ? 4 :
                   (length >= 10 ? 2 : 0)))));
            }
            return rtn;
        }
        #endregion
    }
}
