/*
 * Builds this result window's charts and text boxes from CSV files recorded for each exercise.
 * LoadChartInfo goes through a fixed list of exercise file path fields. For each file that exists,
 * it styles one or more chart series, skips the header row, and adds one point per data row,
 * taking X from column 1 and Y from a fixed column. Some sections subtract the first row's value
 * so the curve starts at zero, and they show that first value in a text box. Each section has its
 * own try with an empty catch, so a bad or unreadable file stops only that section.
 * Get_ResultTable_StandingBalance finds a score CSV in the standing balance exercise folder and
 * copies min/max strings into text boxes according to each row's label.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_TelmeVik_Parkinson.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_TelmeVik_Parkinson : Window
    {
        #region CHART =============================================
        /// <summary>
        /// Fills every chart series in one pass, one independent try block per exercise file.
        /// Series styling happens only when the file exists, so a missing file leaves that series
        /// as it was configured elsewhere. Points added before a parse failure stay on the chart,
        /// because the empty catch ends the section without clearing anything. Text boxes are
        /// written through Dispatcher.Invoke, which runs the lambda on the window's UI thread and
        /// waits for it to finish.
        /// </summary>
        void LoadChartInfo()
        {
            // One row buffer variable is shared by every section, but each reader gets a fresh
            // CsvRow before its header is read, so no values carry over from one file to the next.
            CsvRow csvRow;
            //==================================
            //CHART 01: Standing Balance
            try
            {
                // If the file is absent, the whole block is skipped: neither series is styled or
                // filled, and the initial-angle text boxes keep whatever they already held.
                if (File.Exists(csvExercisePath_Equilibrio_Bipedestación))
                {
                    // Both standing balance series are plain lines of width 2 with no markers and
                    // numeric X. Only the colour tells them apart: blue for the frontal series and
                    // red for the sagittal one.
                    serie_01_PlanoFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_01_PlanoFrontal.BorderWidth = 2;
                    serie_01_PlanoFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_01_PlanoFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_01_PlanoFrontal.Color = System.Drawing.Color.Blue;
                    serie_01_PlanoSagital.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_01_PlanoSagital.BorderWidth = 2;
                    serie_01_PlanoSagital.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_01_PlanoSagital.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_01_PlanoSagital.Color = System.Drawing.Color.Red;
                    // The same file is opened twice, once per series, and each pass computes its
                    // own baseline from its own column. A failure in the second pass leaves the
                    // first series fully drawn.
                    using (var csv = new CsvFileReader(csvExercisePath_Equilibrio_Bipedestación))
                    {
                        csvRow = new CsvRow();
                        // This first read consumes the header row, and its return value is
                        // ignored. With an empty file, the while loop below simply never runs.
                        csv.ReadRow(csvRow);
                        double? startAngle = null;
                        while (csv.ReadRow(csvRow))
                        {
                            // The first data row's column 2 value becomes the baseline, and every
                            // point is plotted relative to it. Example: column 2 values 5, 7, 3
                            // are plotted as 0, 2, -2, and the text box shows "5°".
                            if (startAngle == null) startAngle = double.Parse(csvRow[2]);
                            // Column 1 supplies the X value for every series in this method.
                            // Column 0 is never plotted.
                            serie_01_PlanoFrontal.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[2]) - startAngle);
                        }
                        this.Dispatcher.Invoke(() =>
                        {
                            // N0 rounds to a whole number, so a baseline of 12.6 shows as "13°".
                            // If the file had no data rows, startAngle is still null, the ?.
                            // yields null, and the text becomes just "°".
                            txt_frontInitialAngle_1.Text = startAngle?.ToString("N0") + "°";
                        });
                    }
                    // The second pass repeats the same steps for the sagittal series, using column
                    // 3.
                    using (var csv = new CsvFileReader(csvExercisePath_Equilibrio_Bipedestación))
                    {
                        csvRow = new CsvRow();
                        csv.ReadRow(csvRow);
                        double? startAngle = null;
                        while (csv.ReadRow(csvRow))
                        {
                            // The sagittal baseline comes from the first data row's column 3,
                            // independently of the frontal baseline taken in the first pass.
                            if (startAngle == null) startAngle = double.Parse(csvRow[3]);
                            serie_01_PlanoSagital.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[3]) - startAngle);
                        }
                        this.Dispatcher.Invoke(() =>
                        {
                            txt_sagitalInitialAngle_1.Text = startAngle?.ToString("N0") + "°";
                        });
                    }
                }
            }
            catch {  }
            //CHART 02: Functional ReachTest
            try
            {
                if (File.Exists(csvExercisePath_Functional_Reach))
                {
                    // Reach distance is drawn as grey columns of width 5. The two angle series
                    // below are blue and red lines on the same X values.
                    serie_02_ReachCm.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Column;
                    serie_02_ReachCm.BorderWidth = 5;
                    serie_02_ReachCm.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_02_ReachCm.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_02_ReachCm.Color = System.Drawing.Color.Gray;
                    serie_02_ShoulderFlexion.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_02_ShoulderFlexion.BorderWidth = 2;
                    serie_02_ShoulderFlexion.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_02_ShoulderFlexion.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_02_ShoulderFlexion.Color = System.Drawing.Color.Blue;
                    serie_02_TrunkSagittal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_02_TrunkSagittal.BorderWidth = 2;
                    serie_02_TrunkSagittal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_02_TrunkSagittal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_02_TrunkSagittal.Color = System.Drawing.Color.Red;
                    // One pass fills all three series and tracks the largest reach value at the
                    // same time.
                    using (var csv = new CsvFileReader(csvExercisePath_Functional_Reach))
                    {
                        csvRow = new CsvRow();
                        csv.ReadRow(csvRow);
                        // max starts at 0, so a file with no data rows, or with only negative
                        // reach values, shows "0.0cm".
                        double max = 0;
                        while (csv.ReadRow(csvRow))
                        {
                            // Every row adds one point to each of the three series: column 2 is
                            // reach, column 3 is shoulder flexion and column 4 is trunk sagittal,
                            // all plotted raw with no baseline. If any of the three parses fails,
                            // the section ends on that row.
                            serie_02_ReachCm.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[2]));
                            serie_02_ShoulderFlexion.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[3]));
                            serie_02_TrunkSagittal.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[4]));
                            // Column 2 is parsed again here to keep the running maximum. Example:
                            // reach values 3.2, 8.46, 6.0 give max 8.46, which N1 shows as
                            // "8.5cm".
                            if (max < double.Parse(csvRow[2])) max = double.Parse(csvRow[2]);
                        }
                        this.Dispatcher.Invoke(() =>
                        {
                            txt_FuctionalReachMax_2.Text = max.ToString("N1") + "cm";
                        });
                    }
                }
            }
            catch { }
            //CHART 03: Dynamic Gait
            try
            {
                // Unlike chart 01, the gait file is read only once, and both baselines are taken
                // in the same pass.
                if (File.Exists(csvExercisePath_Marcha_Bipedestación))
                {
                    // These are the same styling values as chart 01: width-2 lines with no
                    // markers, blue for frontal and red for sagittal.
                    serie_03_PlanoFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_03_PlanoFrontal.BorderWidth = 2;
                    serie_03_PlanoFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_03_PlanoFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_03_PlanoFrontal.Color = System.Drawing.Color.Blue;
                    serie_03_PlanoSagital.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_03_PlanoSagital.BorderWidth = 2;
                    serie_03_PlanoSagital.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_03_PlanoSagital.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_03_PlanoSagital.Color = System.Drawing.Color.Red;
                    using (var csv = new CsvFileReader(csvExercisePath_Marcha_Bipedestación))
                    {
                        csvRow = new CsvRow();
                        csv.ReadRow(csvRow);
                        double? startAngle1 = null;
                        double? startAngle2 = null;
                        while (csv.ReadRow(csvRow))
                        {
                            // Both baselines are set on the first data row only, because the null
                            // test fails from then on. Column 2 feeds the frontal series and
                            // column 3 feeds the sagittal series.
                            if (startAngle1 == null) startAngle1 = double.Parse(csvRow[2]);
                            if (startAngle2 == null) startAngle2 = double.Parse(csvRow[3]);
                            // Each point is the row's value minus its own column's baseline, so
                            // both curves start at 0 on the first X.
                            serie_03_PlanoFrontal.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[2]) - startAngle1);
                            serie_03_PlanoSagital.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[3]) - startAngle2);
                        }
                        this.Dispatcher.Invoke(() =>
                        {
                            // Both labels use N0 rounding. Each label falls back to just "°" when
                            // the file had no data rows.
                            txt_frontInitialAngle_3.Text = startAngle1?.ToString("N0") + "°";
                            txt_sagitalInitialAngle_3.Text = startAngle2?.ToString("N0") + "°";
                        });
                    }
                }
            }
            catch { }
            //CHART 13: Exercise Number 13
            try
            {
                // Right-side 90 file: three lines coloured blue, red and green, with no baseline
                // subtraction and no text box output.
                if (File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_90))
                {
                    serie_13_90_AnguloFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_13_90_AnguloFrontal.BorderWidth = 2;
                    serie_13_90_AnguloFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_13_90_AnguloFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_13_90_AnguloFrontal.Color = System.Drawing.Color.Blue;
                    serie_13_90_AnguloHorizontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_13_90_AnguloHorizontal.BorderWidth = 2;
                    serie_13_90_AnguloHorizontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_13_90_AnguloHorizontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_13_90_AnguloHorizontal.Color = System.Drawing.Color.Red;
                    serie_13_90_AnguloCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_13_90_AnguloCodo.BorderWidth = 2;
                    serie_13_90_AnguloCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_13_90_AnguloCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_13_90_AnguloCodo.Color = System.Drawing.Color.Green;
                    using (var csv = new CsvFileReader(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_90))
                    {
                        csvRow = new CsvRow();
                        csv.ReadRow(csvRow);
                        while (csv.ReadRow(csvRow))
                        {
                            // Y values come from columns 2, 3 and 6 of the same row. Columns 4 and
                            // 5 are read into the row but never plotted.
                            serie_13_90_AnguloFrontal.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[2]));
                            serie_13_90_AnguloHorizontal.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[3]));
                            serie_13_90_AnguloCodo.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[6]));
                        }
                    }
                }
            }
            catch { }
            // Same layout as the block above, but fed by the _180 file into the serie_13_180
            // series, again using columns 2, 3 and 6.
            try
            {
                if (File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_180))
                {
                    serie_13_180_AnguloFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_13_180_AnguloFrontal.BorderWidth = 2;
                    serie_13_180_AnguloFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_13_180_AnguloFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_13_180_AnguloFrontal.Color = System.Drawing.Color.Blue;
                    serie_13_180_AnguloHorizontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_13_180_AnguloHorizontal.BorderWidth = 2;
                    serie_13_180_AnguloHorizontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_13_180_AnguloHorizontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_13_180_AnguloHorizontal.Color = System.Drawing.Color.Red;
                    serie_13_180_AnguloCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_13_180_AnguloCodo.BorderWidth = 2;
                    serie_13_180_AnguloCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_13_180_AnguloCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_13_180_AnguloCodo.Color = System.Drawing.Color.Green;
                    using (var csv = new CsvFileReader(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_180))
                    {
                        csvRow = new CsvRow();
                        csv.ReadRow(csvRow);
                        while (csv.ReadRow(csvRow))
                        {
                            serie_13_180_AnguloFrontal.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[2]));
                            serie_13_180_AnguloHorizontal.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[3]));
                            serie_13_180_AnguloCodo.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[6]));
                        }
                    }
                }
            }
            catch { }

            // Left-side 90 file into the serie_14_90 series, with the same three-line layout and
            // columns 2, 3 and 6.
            try
            {
                if (File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_90))
                {
                    serie_14_90_AnguloFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_14_90_AnguloFrontal.BorderWidth = 2;
                    serie_14_90_AnguloFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_14_90_AnguloFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_14_90_AnguloFrontal.Color = System.Drawing.Color.Blue;
                    serie_14_90_AnguloHorizontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_14_90_AnguloHorizontal.BorderWidth = 2;
                    serie_14_90_AnguloHorizontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_14_90_AnguloHorizontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_14_90_AnguloHorizontal.Color = System.Drawing.Color.Red;
                    serie_14_90_AnguloCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_14_90_AnguloCodo.BorderWidth = 2;
                    serie_14_90_AnguloCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_14_90_AnguloCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_14_90_AnguloCodo.Color = System.Drawing.Color.Green;
                    using (var csv = new CsvFileReader(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_90))
                    {
                        csvRow = new CsvRow();
                        csv.ReadRow(csvRow);
                        while (csv.ReadRow(csvRow))
                        {
                            serie_14_90_AnguloFrontal.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[2]));
                            serie_14_90_AnguloHorizontal.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[3]));
                            serie_14_90_AnguloCodo.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[6]));
                        }
                    }
                }
            }
            catch { }
            // Left-side 180 file into the serie_14_180 series. The column mapping and colours
            // match the other three sections of this group.
            try
            {
                if (File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_180))
                {
                    serie_14_180_AnguloFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_14_180_AnguloFrontal.BorderWidth = 2;
                    serie_14_180_AnguloFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_14_180_AnguloFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_14_180_AnguloFrontal.Color = System.Drawing.Color.Blue;
                    serie_14_180_AnguloHorizontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_14_180_AnguloHorizontal.BorderWidth = 2;
                    serie_14_180_AnguloHorizontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_14_180_AnguloHorizontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_14_180_AnguloHorizontal.Color = System.Drawing.Color.Red;
                    serie_14_180_AnguloCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_14_180_AnguloCodo.BorderWidth = 2;
                    serie_14_180_AnguloCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_14_180_AnguloCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_14_180_AnguloCodo.Color = System.Drawing.Color.Green;
                    using (var csv = new CsvFileReader(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_180))
                    {
                        csvRow = new CsvRow();
                        csv.ReadRow(csvRow);
                        while (csv.ReadRow(csvRow))
                        {
                            serie_14_180_AnguloFrontal.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[2]));
                            serie_14_180_AnguloHorizontal.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[3]));
                            serie_14_180_AnguloCodo.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[6]));
                        }
                    }
                }
            }
            catch { }

            //==================================
            // EXERCISE 09
            try
            {
                // Two-line layout: column 2 goes to the blue series and column 3 to the green one,
                // plotted raw. No summary value is computed for this exercise.
                if (File.Exists(csvExerciseNumber_FlexiónCodo_HombroEnAbdución_Der))
                {
                    serie_09_FlexionCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_09_FlexionCodo.BorderWidth = 2;
                    serie_09_FlexionCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_09_FlexionCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_09_FlexionCodo.Color = System.Drawing.Color.Blue;
                    serie_09_AbduccionHombro.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_09_AbduccionHombro.BorderWidth = 2;
                    serie_09_AbduccionHombro.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_09_AbduccionHombro.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_09_AbduccionHombro.Color = System.Drawing.Color.Green;
                    using (var csv = new CsvFileReader(csvExerciseNumber_FlexiónCodo_HombroEnAbdución_Der))
                    {
                        csvRow = new CsvRow();
                        // Discards the header row before the data loop, as every section does. A
                        // file with only a header therefore leaves both series styled but empty.
                        csv.ReadRow(csvRow);
                        while (csv.ReadRow(csvRow))
                        {
                            serie_09_FlexionCodo.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[2]));
                            serie_09_AbduccionHombro.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[3]));
                        }
                    }
                }
            }
            catch { }

            // EXERCISE 10
            try
            {
                // Left-side counterpart of exercise 09, filling the serie_10 series from columns 2
                // and 3.
                if (File.Exists(csvExerciseNumber_FlexiónCodo_HombroEnAbdución_Izq))
                {
                    serie_10_FlexionCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_10_FlexionCodo.BorderWidth = 2;
                    serie_10_FlexionCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_10_FlexionCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_10_FlexionCodo.Color = System.Drawing.Color.Blue;
                    serie_10_AbduccionHombro.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_10_AbduccionHombro.BorderWidth = 2;
                    serie_10_AbduccionHombro.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_10_AbduccionHombro.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_10_AbduccionHombro.Color = System.Drawing.Color.Green;
                    using (var csv = new CsvFileReader(csvExerciseNumber_FlexiónCodo_HombroEnAbdución_Izq))
                    {
                        //ヘッダ情報
                        csvRow = new CsvRow();
                        csv.ReadRow(csvRow);
                        //読み込み
                        while (csv.ReadRow(csvRow))
                        {
                            serie_10_FlexionCodo.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[2]));
                            serie_10_AbduccionHombro.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[3]));
                        }
                    }
                }
            }
            catch { }

            // EXERCISE 11
            try
            {
                // Same two-series pattern for the Test_RodillaBoca_Der file. It reuses the
                // serie_11_FlexionCodo and serie_11_AbduccionHombro fields for columns 2 and 3.
                if (File.Exists(csvExerciseNumber_Test_RodillaBoca_Der))
                {
                    serie_11_FlexionCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_11_FlexionCodo.BorderWidth = 2;
                    serie_11_FlexionCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_11_FlexionCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_11_FlexionCodo.Color = System.Drawing.Color.Blue;
                    serie_11_AbduccionHombro.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_11_AbduccionHombro.BorderWidth = 2;
                    serie_11_AbduccionHombro.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_11_AbduccionHombro.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_11_AbduccionHombro.Color = System.Drawing.Color.Green;
                    using (var csv = new CsvFileReader(csvExerciseNumber_Test_RodillaBoca_Der))
                    {
                        //ヘッダ情報
                        csvRow = new CsvRow();
                        csv.ReadRow(csvRow);
                        //読み込み
                        while (csv.ReadRow(csvRow))
                        {
                            serie_11_FlexionCodo.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[2]));
                            serie_11_AbduccionHombro.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[3]));
                        }
                    }
                }
            }
            catch { }

            // EXERCISE 12
            try
            {
                // Left-side counterpart of exercise 11, feeding the serie_12 pair from columns 2
                // and 3.
                if (File.Exists(csvExerciseNumber_Test_RodillaBoca_Izq))
                {
                    serie_12_FlexionCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_12_FlexionCodo.BorderWidth = 2;
                    serie_12_FlexionCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_12_FlexionCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_12_FlexionCodo.Color = System.Drawing.Color.Blue;
                    serie_12_AbduccionHombro.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_12_AbduccionHombro.BorderWidth = 2;
                    serie_12_AbduccionHombro.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_12_AbduccionHombro.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_12_AbduccionHombro.Color = System.Drawing.Color.Green;
                    using (var csv = new CsvFileReader(csvExerciseNumber_Test_RodillaBoca_Izq))
                    {
                        //ヘッダ情報
                        csvRow = new CsvRow();
                        csv.ReadRow(csvRow);
                        //読み込み
                        while (csv.ReadRow(csvRow))
                        {
                            serie_12_FlexionCodo.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[2]));
                            serie_12_AbduccionHombro.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[3]));
                        }
                    }
                }
            }
            catch { }

            // EXERCISE 13_CADERA
            try
            {
                // Single blue line from column 2. This serie_13_FlexionCadera field is separate
                // from the serie_13_90/serie_13_180 series filled earlier.
                if (File.Exists(csvExerciseNumber_Flexión_Cadera_Sedentación_Der))
                {
                    serie_13_FlexionCadera.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_13_FlexionCadera.BorderWidth = 2;
                    serie_13_FlexionCadera.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_13_FlexionCadera.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_13_FlexionCadera.Color = System.Drawing.Color.Blue;
                    using (var csv = new CsvFileReader(csvExerciseNumber_Flexión_Cadera_Sedentación_Der))
                    {
                        //ヘッダ情報
                        csvRow = new CsvRow();
                        csv.ReadRow(csvRow);
                        //読み込み
                        while (csv.ReadRow(csvRow))
                        {
                            serie_13_FlexionCadera.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[2]));
                        }
                    }
                }
            }
            catch { }

            // EXERCISE 14_CADERA
            try
            {
                // Left-side counterpart of the hip section above, filling serie_14_FlexionCadera
                // from column 2.
                if (File.Exists(csvExerciseNumber_Flexión_Cadera_Sedentación_Izq))
                {
                    serie_14_FlexionCadera.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_14_FlexionCadera.BorderWidth = 2;
                    serie_14_FlexionCadera.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_14_FlexionCadera.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_14_FlexionCadera.Color = System.Drawing.Color.Blue;
                    using (var csv = new CsvFileReader(csvExerciseNumber_Flexión_Cadera_Sedentación_Izq))
                    {
                        //ヘッダ情報
                        csvRow = new CsvRow();
                        csv.ReadRow(csvRow);
                        //読み込み
                        while (csv.ReadRow(csvRow))
                        {
                            serie_14_FlexionCadera.Points.AddXY(double.Parse(csvRow[1]), double.Parse(csvRow[2]));
                        }
                    }
                }
            }
            catch { }
        }
        #endregion

        #region TEXTBOX ============================================
        /// <summary>
        /// Looks up the score file in the standing balance exercise's content folder and copies the
        /// min/max text for up to four known labels. Failures anywhere, from the folder lookup to a
        /// short row, land in the empty catch, and the text boxes already written keep their
        /// values. The text boxes are assigned directly, without Dispatcher.Invoke. On a non-UI
        /// thread, WPF's thread check throws, and that exception is swallowed here too.
        /// </summary>
        void Get_ResultTable_StandingBalance()
        {
            try
            {
                // csvPath is replaced only when a matching file is found. The existence check
                // further down is what keeps the reader from opening anything when nothing
                // matched.
                string csvPath = "";
                // folderCoursePath_Content is indexed by the exercise number field. The folder
                // listing only happens when the array is at least that long.
                if (folderCoursePath_Content.Length >= exerciseNumber_Equilibrio_Bipedestación)
                {
                    // GetFiles returns full paths for files directly in that folder, without
                    // searching subfolders. The order of the results is not sorted.
                    var filenames = Directory.GetFiles(folderCoursePath_Content[exerciseNumber_Equilibrio_Bipedestación]);
                    foreach (string filename in filenames)
                    {
                        // The first path containing "score.csv" and not containing ".Bak" wins.
                        // Example: "x_score.csv" matches, while "x_score.csv.Bak" is skipped. Both
                        // tests are case-sensitive and look at the whole path, and with several
                        // matches the choice depends on enumeration order.
                        if (filename.Contains("score.csv") && filename.Contains(".Bak") == false)
                        {
                            csvPath = filename;
                            break;
                        }
                    }
                }
                // This existence check is the gate for reading. Without a matching file, the text
                // boxes are left untouched.
                if (csvPath != null && File.Exists(csvPath))
                {
                    using (var csv = new CsvFileReader(csvPath))
                    {
                        CsvRow row = new CsvRow();
                        // Skips the header row. The loop then handles rows in file order.
                        csv.ReadRow(row);
                        while (csv.ReadRow(row))
                        {
                            // Rows are matched by the exact label in column 0, and rows with any
                            // other label are ignored. If a label appears twice, the later row
                            // overwrites the earlier values.
                            switch (row[0])
                            {
                                case "Tronco(Frontal)":
                                    // Column 1 is shown as the minimum and column 2 as the
                                    // maximum. Both are copied as raw strings, with no parsing or
                                    // formatting.
                                    txt_1_1_min.Text = row[1];
                                    txt_1_1_max.Text = row[2];
                                    break;
                                case "Tronco(Sagital)":
                                    txt_1_2_min.Text = row[1];
                                    txt_1_2_max.Text = row[2];
                                    break;
                                // The two knee rows follow the same pattern, filling the third and
                                // fourth pairs of min/max text boxes.
                                case "Rodilla Der.":
                                    txt_1_3_min.Text = row[1];
                                    txt_1_3_max.Text = row[2];
                                    break;
                                case "Rodilla Izq.":
                                    txt_1_4_min.Text = row[1];
                                    txt_1_4_max.Text = row[2];
                                    break;
                            }
                        }
                    }
                }
            }
            catch { }
        }
        #endregion
    }
}
