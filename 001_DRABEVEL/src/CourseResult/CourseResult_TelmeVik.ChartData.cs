/*
 * Fills the result window's chart series from per-exercise CSV recordings. For each exercise,
 * LoadChartInfo checks that its recording file exists, styles the matching series as two-pixel
 * lines, skips the header row and plots column 0 as X against one or more angle columns as Y. The
 * balance and gait sections plot columns 1 and 2 relative to their first data row and post that
 * first value to a text block through the window's Dispatcher. The two shoulder abduction sections
 * split their data into four part charts, either by frame thresholds taken from a score CSV or by
 * reading four separate part files. Every section has its own try with an empty catch, so a
 * missing or malformed file stops only that section.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Reactive;
using System.Reactive.Linq;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Drawing;
using Win = System.Windows;
using W32 = System.Windows.Controls;
using NAudio.Wave;
using System.Windows.Media.Animation;
using Microsoft.Kinect;
using Microsoft.Win32;
using System.Windows.Threading;
using Forms = System.Windows.Forms;
using System.Diagnostics.Eventing.Reader;
using System.Resources;
using System.Printing;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// Lógica de interacción para CourseResult_TelmeVik.xaml
    /// </summary>
    public partial class CourseResult_TelmeVik : Window
    {
        /// <summary>
        /// Runs ten independent sections in a fixed order: standing balance, gait, seated balance
        /// twice, right and left shoulder abduction, right and left shoulder flexion, and right and
        /// left telephone. No section reads another's result, so their order only decides which
        /// charts are already filled if something fails later. Points are only appended here and
        /// never cleared, so each series ends up holding just this call's data only if it was empty
        /// beforehand. Every CSV read assumes a header line first and data rows after it.
        /// </summary>
        private void LoadChartInfo()
        {
            #region Equilibrio en bipedestación

            // The empty catch swallows any exception from this section: a missing column, a number
            // that will not parse or an unreadable file. Points added before the failure stay on
            // the chart, and the sections below still run.
            try
            {
                // When the recording is absent, both series keep their designer defaults and no
                // points, and the initial-angle text blocks are left as they were.
                if (File.Exists(csvExercisePath_Equilibrio_Bipedestación))
                {
                    // The same five settings recur for every series in this method: a line chart,
                    // width 2, no point markers and a numeric X axis, so column 0 is plotted as a
                    // number rather than as category labels. In this section blue marks the
                    // frontal plane, read from column 1.
                    serie_01_PlanoFrontal.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_01_PlanoFrontal.BorderWidth = 2;
                    serie_01_PlanoFrontal.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_01_PlanoFrontal.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_01_PlanoFrontal.Color = System.Drawing.Color.Blue;

                    // Red marks the sagittal plane, read from column 2 of the same file.
                    serie_01_PlanoSagital.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_01_PlanoSagital.BorderWidth = 2;
                    serie_01_PlanoSagital.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_01_PlanoSagital.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_01_PlanoSagital.Color = System.Drawing.Color.Red;

                    // The file is read in two full passes, first for the frontal plane and then
                    // for the sagittal plane. Each pass keeps its own startAngle baseline, taken
                    // from a different column.
                    using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Equilibrio_Bipedestación))
                    {
                        // One CsvRow instance is filled again by each ReadRow call. This first
                        // call consumes the header line so that the loop sees only data rows.
                        var row = new CsvRow();
                        csv.ReadRow(row);

                        // Lee los valores del plano frontal
                        double? startAngle = null;
                        // ReadRow returns false at the end of the file, which ends the loop. A
                        // file holding only a header adds no points and leaves startAngle null.
                        while (csv.ReadRow(row))
                        {
                            // The baseline is captured once, from the first data row, and is never
                            // updated after that.
                            if (startAngle == null)
                            {
                                startAngle = double.Parse(row[1]);
                            }
                            // X is column 0 and Y is column 1 minus the baseline, so the first
                            // point is always at 0. For example, with a first row of 12.4 and a
                            // later row of 15.0, that later point is plotted at 2.6. double.Parse
                            // uses the current culture, so the decimal separator in the file has
                            // to match it.
                            serie_01_PlanoFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]) - startAngle);
                        }

                        // Invoke runs the lambda on the thread that owns the window's dispatcher
                        // and waits for it to finish, so the label update is safe however
                        // LoadChartInfo was started.
                        this.Dispatcher.Invoke(() =>
                        {
                            // N0 rounds to a whole number with group separators, so a baseline of
                            // 12.6 shows as "13°". If the file had no data rows, startAngle is
                            // null, the conditional access gives null, and the text becomes only
                            // the degree sign.
                            txt_frontInitialAngle_1.Text = $"{startAngle?.ToString("N0")}°";
                        });
                    }
                    // The second pass reopens the file from the start with its own baseline,
                    // because the first pass has already consumed the reader.
                    using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Equilibrio_Bipedestación))
                    {
                        var row = new CsvRow();
                        // The header line is skipped again for this fresh reader.
                        csv.ReadRow(row);

                        // Lee los valores del plano sagital
                        double? startAngle = null;
                        // The loop reads the same rows as the frontal pass, now for column 2.
                        while (csv.ReadRow(row))
                        {
                            if (startAngle == null)
                            {
                                // The sagittal baseline comes from column 2 of the first data row
                                // and is independent of the frontal baseline.
                                startAngle = double.Parse(row[2]);
                            }
                            // Sagittal values are shifted by their own first value in the same way
                            // as the frontal ones. For example, 3.0 and then 1.5 plot as 0 and
                            // -1.5.
                            serie_01_PlanoSagital.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]) - startAngle);
                        }

                        this.Dispatcher.Invoke(() =>
                        {
                            // The sagittal initial angle goes to its own text block, with the same
                            // N0 rounding and the same degree-sign-only result for an empty file.
                            txt_sagitalInitialAngle_1.Text = $"{startAngle?.ToString("N0")}°";
                        });
                    }
                }
            }
            catch { }
            
            #endregion

            #region Caminar planos frontal y sagital

            // The gait section repeats the standing balance logic with its own file, the serie_02
            // pair and the text blocks ending in _2. A failure here does not touch the balance
            // charts that are already filled.
            try
            {
                // If the gait recording is missing, the serie_02 series and their labels stay
                // untouched.
                if (File.Exists(csvExercisePath_Marcha_Bipedestación))
                {
                    // Blue frontal-plane series for gait, styled the same way as serie_01.
                    serie_02_PlanoFrontal.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_02_PlanoFrontal.BorderWidth = 2;
                    serie_02_PlanoFrontal.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_02_PlanoFrontal.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_02_PlanoFrontal.Color = System.Drawing.Color.Blue;

                    // Red sagittal-plane series for gait.
                    serie_02_PlanoSagital.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_02_PlanoSagital.BorderWidth = 2;
                    serie_02_PlanoSagital.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_02_PlanoSagital.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_02_PlanoSagital.Color = System.Drawing.Color.Red;

                    // First pass over the gait file, for the frontal plane.
                    using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Marcha_Bipedestación))
                    {
                        var row = new CsvRow();
                        // Skips the header row of the gait CSV.
                        csv.ReadRow(row);

                        // Lee los valores del plano frontal
                        double? startAngle = null;
                        // Reads every data row until ReadRow reports the end of the file.
                        while (csv.ReadRow(row))
                        {
                            if (startAngle == null)
                            {
                                // The frontal baseline is column 1 of the first gait data row.
                                startAngle = double.Parse(row[1]);
                            }
                            // Each gait frontal point is column 1 minus the baseline, plotted
                            // against column 0.
                            serie_02_PlanoFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]) - startAngle);
                        }

                        // The gait frontal baseline is marshalled to the UI thread for display.
                        this.Dispatcher.Invoke(() =>
                        {
                            // Shows the rounded gait frontal baseline, or only "°" when no data
                            // row was read.
                            txt_frontInitialAngle_2.Text = $"{startAngle?.ToString("N0")}°";
                        });
                    }
                    // Second pass over the gait file, for the sagittal plane.
                    using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Marcha_Bipedestación))
                    {
                        var row = new CsvRow();
                        // Skips the header again on the new reader.
                        csv.ReadRow(row);

                        // Lee los valores del plano sagital
                        double? startAngle = null;
                        // The loop covers the same data rows as the first pass.
                        while (csv.ReadRow(row))
                        {
                            if (startAngle == null)
                            {
                                // The sagittal baseline is column 2 of the first gait data row.
                                startAngle = double.Parse(row[2]);
                            }
                            // Each gait sagittal point is column 2 minus its baseline.
                            serie_02_PlanoSagital.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]) - startAngle);
                        }

                        this.Dispatcher.Invoke(() =>
                        {
                            // Rounded gait sagittal baseline for the _2 text block.
                            txt_sagitalInitialAngle_2.Text = $"{startAngle?.ToString("N0")}°";
                        });
                    }
                }
            }
            catch { }
            #endregion

            #region Equilibrio sedentación mano derecha

            // The first seated balance section follows the same two-pass, baseline-relative
            // pattern, with the serie_03 pair and the _3 text blocks.
            try
            {
                // Nothing is styled or read unless this first seated balance file exists.
                if (File.Exists(csvExercisePath_Equilibrio_Sedentación_1))
                {
                    // Blue frontal-plane series for the first seated balance recording.
                    serie_03_PlanoFrontal.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_03_PlanoFrontal.BorderWidth = 2;
                    serie_03_PlanoFrontal.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_03_PlanoFrontal.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_03_PlanoFrontal.Color = System.Drawing.Color.Blue;

                    // Red sagittal-plane series for the same recording.
                    serie_03_PlanoSagital.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_03_PlanoSagital.BorderWidth = 2;
                    serie_03_PlanoSagital.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_03_PlanoSagital.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_03_PlanoSagital.Color = System.Drawing.Color.Red;

                    // Frontal pass over the first seated balance file.
                    using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Equilibrio_Sedentación_1))
                    {
                        var row = new CsvRow();
                        // Discards the header row.
                        csv.ReadRow(row);

                        // Lee los valores del plano frontal
                        double? startAngle = null;
                        // Loops over every data row.
                        while (csv.ReadRow(row))
                        {
                            if (startAngle == null)
                            {
                                // Column 1 of the first data row becomes the frontal baseline.
                                startAngle = double.Parse(row[1]);
                            }
                            // Plots column 1 relative to that baseline against column 0.
                            serie_03_PlanoFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]) - startAngle);
                        }

                        // Posts the frontal baseline to the UI thread.
                        this.Dispatcher.Invoke(() =>
                        {
                            // Whole-number frontal baseline with a degree sign in the _3 frontal
                            // text block.
                            txt_frontInitialAngle_3.Text = $"{startAngle?.ToString("N0")}°";
                        });
                    }
                    // Sagittal pass, reopening the same file from its first line.
                    using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Equilibrio_Sedentación_1))
                    {
                        var row = new CsvRow();
                        // Discards the header row on the second reader.
                        csv.ReadRow(row);

                        // Lee los valores del plano sagital
                        double? startAngle = null;
                        // Loops over the data rows again.
                        while (csv.ReadRow(row))
                        {
                            if (startAngle == null)
                            {
                                // Column 2 of the first data row becomes the sagittal baseline.
                                startAngle = double.Parse(row[2]);
                            }
                            // Plots column 2 relative to its baseline.
                            serie_03_PlanoSagital.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]) - startAngle);
                        }

                        // Posts the sagittal baseline to the UI thread.
                        this.Dispatcher.Invoke(() =>
                        {
                            // Whole-number sagittal baseline in the _3 sagittal text block.
                            txt_sagitalInitialAngle_3.Text = $"{startAngle?.ToString("N0")}°";
                        });
                    }
                }
            }
            catch { }
            #endregion

            #region Equilibrio sedentación mano izquierda

            // The second seated balance section uses the serie_04 pair and the _4 text blocks, and
            // is otherwise the same as the section above.
            try
            {
                // This section runs only when the second seated balance file exists.
                if (File.Exists(csvExercisePath_Equilibrio_Sedentación_2))
                {
                    // The frontal series is set up with the same values as the others; setting
                    // MarkerStyle before BorderWidth here has no effect on the result.
                    serie_04_PlanoFrontal.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_04_PlanoFrontal.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_04_PlanoFrontal.BorderWidth = 2;
                    serie_04_PlanoFrontal.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_04_PlanoFrontal.Color = System.Drawing.Color.Blue;

                    // Red sagittal-plane series for the second seated balance recording.
                    serie_04_PlanoSagital.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_04_PlanoSagital.BorderWidth = 2;
                    serie_04_PlanoSagital.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_04_PlanoSagital.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_04_PlanoSagital.Color = System.Drawing.Color.Red;

                    // Frontal pass over the second seated balance file.
                    using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Equilibrio_Sedentación_2))
                    {
                        var row = new CsvRow();
                        // Skips the header row.
                        csv.ReadRow(row);

                        // Lee los valores del plano frontal
                        double? startAngle = null;
                        // Reads the data rows until the end of the file.
                        while (csv.ReadRow(row))
                        {
                            if (startAngle == null)
                            {
                                // The frontal baseline is taken from the first data row, column 1.
                                startAngle = double.Parse(row[1]);
                            }
                            // Baseline-relative frontal values for serie_04.
                            serie_04_PlanoFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]) - startAngle);
                        }

                        // Synchronous dispatch of the label update.
                        this.Dispatcher.Invoke(() =>
                        {
                            // Rounded frontal baseline, or "°" alone for a file with no data rows.
                            txt_frontInitialAngle_4.Text = $"{startAngle?.ToString("N0")}°";
                        });
                    }

                    // Sagittal pass over the same file, with a fresh reader.
                    using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Equilibrio_Sedentación_2))
                    {
                        var row = new CsvRow();
                        // Skips the header row.
                        csv.ReadRow(row);

                        // Lee los valores del plano sagital
                        double? startAngle = null;
                        // Reads the data rows once more.
                        while (csv.ReadRow(row))
                        {
                            if (startAngle == null)
                            {
                                // The sagittal baseline is taken from the first data row, column
                                // 2.
                                startAngle = double.Parse(row[2]);
                            }
                            // Baseline-relative sagittal values for serie_04.
                            serie_04_PlanoSagital.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]) - startAngle);
                        }

                        this.Dispatcher.Invoke(() =>
                        {
                            // Rounded sagittal baseline in the _4 sagittal text block.
                            txt_sagitalInitialAngle_4.Text = $"{startAngle?.ToString("N0")}°";
                        });
                    }
                }
            }
            catch { }
            #endregion

            #region Abducción de hombro y antebrazo derecho

            // Right shoulder abduction: twenty series in four parts of five each. They are filled
            // either from one combined recording split by frame thresholds, or from four per-part
            // recordings. Unlike the balance sections, values are plotted as read, with no
            // baseline subtracted.
            try
            {
                // Any one of the five possible files is enough to style all twenty series, even if
                // only some of them later receive points.
                if (File.Exists(csvExercisePath_Abdución_Hombro_Der) || 
                    File.Exists(csvExercisePath_Abdución_Hombro_Der_Part1) ||
                    File.Exists(csvExercisePath_Abdución_Hombro_Der_Part2) ||
                    File.Exists(csvExercisePath_Abdución_Hombro_Der_Part3) ||
                    File.Exists(csvExercisePath_Abdución_Hombro_Der_Part4))
                {
                    #region Parte1

                    // Each part uses the same column-to-colour mapping: column 1 blue, column 2
                    // red, column 5 green, column 6 light blue and column 7 pink, all against
                    // column 0.
                    serie_05_AnguloFrontal_p1.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_05_AnguloFrontal_p1.BorderWidth = 2;
                    serie_05_AnguloFrontal_p1.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_05_AnguloFrontal_p1.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_05_AnguloFrontal_p1.Color = System.Drawing.Color.Blue;

                    // Red series for column 2 in part 1.
                    serie_05_AnguloHorizontal_p1.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_05_AnguloHorizontal_p1.BorderWidth = 2;
                    serie_05_AnguloHorizontal_p1.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_05_AnguloHorizontal_p1.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_05_AnguloHorizontal_p1.Color = System.Drawing.Color.Red;

                    // Green series for column 5 in part 1.
                    serie_05_AnguloCodo_p1.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_05_AnguloCodo_p1.BorderWidth = 2;
                    serie_05_AnguloCodo_p1.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_05_AnguloCodo_p1.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_05_AnguloCodo_p1.Color = System.Drawing.Color.Green;

                    // Light blue series for column 6 in part 1.
                    serie_05_AntebrazoFrontalCodo_p1.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_05_AntebrazoFrontalCodo_p1.BorderWidth = 2;
                    serie_05_AntebrazoFrontalCodo_p1.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_05_AntebrazoFrontalCodo_p1.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_05_AntebrazoFrontalCodo_p1.Color = System.Drawing.Color.LightBlue;

                    // Pink series for column 7 in part 1.
                    serie_05_AntebrazoHorizontalCodo_p1.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_05_AntebrazoHorizontalCodo_p1.BorderWidth = 2;
                    serie_05_AntebrazoHorizontalCodo_p1.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_05_AntebrazoHorizontalCodo_p1.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_05_AntebrazoHorizontalCodo_p1.Color = System.Drawing.Color.Pink;

                    #endregion

                    #region Parte2

                    // Part 2 repeats part 1's styling on the serie_06 set, so the four part charts
                    // look alike.
                    serie_06_AnguloFrontal_p2.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_06_AnguloFrontal_p2.BorderWidth = 2;
                    serie_06_AnguloFrontal_p2.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_06_AnguloFrontal_p2.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_06_AnguloFrontal_p2.Color = System.Drawing.Color.Blue;

                    // Red series for column 2 in part 2.
                    serie_06_AnguloHorizontal_p2.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_06_AnguloHorizontal_p2.BorderWidth = 2;
                    serie_06_AnguloHorizontal_p2.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_06_AnguloHorizontal_p2.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_06_AnguloHorizontal_p2.Color = System.Drawing.Color.Red;

                    // Green series for column 5 in part 2.
                    serie_06_AnguloCodo_p2.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_06_AnguloCodo_p2.BorderWidth = 2;
                    serie_06_AnguloCodo_p2.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_06_AnguloCodo_p2.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_06_AnguloCodo_p2.Color = System.Drawing.Color.Green;

                    // Light blue series for column 6 in part 2.
                    serie_06_AntebrazoFrontalCodo_p2.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_06_AntebrazoFrontalCodo_p2.BorderWidth = 2;
                    serie_06_AntebrazoFrontalCodo_p2.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_06_AntebrazoFrontalCodo_p2.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_06_AntebrazoFrontalCodo_p2.Color = System.Drawing.Color.LightBlue;

                    // Pink series for column 7 in part 2.
                    serie_06_AntebrazoHorizontalCodo_p2.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_06_AntebrazoHorizontalCodo_p2.BorderWidth = 2;
                    serie_06_AntebrazoHorizontalCodo_p2.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_06_AntebrazoHorizontalCodo_p2.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_06_AntebrazoHorizontalCodo_p2.Color = System.Drawing.Color.Pink;
                    #endregion

                    #region Parte3

                    // Part 3 styling on the serie_07 set.
                    serie_07_AnguloFrontal_p3.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_07_AnguloFrontal_p3.BorderWidth = 2;
                    serie_07_AnguloFrontal_p3.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_07_AnguloFrontal_p3.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_07_AnguloFrontal_p3.Color = System.Drawing.Color.Blue;

                    // Red series for column 2 in part 3.
                    serie_07_AnguloHorizontal_p3.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_07_AnguloHorizontal_p3.BorderWidth = 2;
                    serie_07_AnguloHorizontal_p3.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_07_AnguloHorizontal_p3.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_07_AnguloHorizontal_p3.Color = System.Drawing.Color.Red;

                    // Green series for column 5 in part 3.
                    serie_07_AnguloCodo_p3.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_07_AnguloCodo_p3.BorderWidth = 2;
                    serie_07_AnguloCodo_p3.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_07_AnguloCodo_p3.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_07_AnguloCodo_p3.Color = System.Drawing.Color.Green;

                    // Light blue series for column 6 in part 3.
                    serie_07_AntebrazoFrontalCodo_p3.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_07_AntebrazoFrontalCodo_p3.BorderWidth = 2;
                    serie_07_AntebrazoFrontalCodo_p3.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_07_AntebrazoFrontalCodo_p3.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_07_AntebrazoFrontalCodo_p3.Color = System.Drawing.Color.LightBlue;

                    // Pink series for column 7 in part 3.
                    serie_07_AntebrazoHorizontalCodo_p3.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_07_AntebrazoHorizontalCodo_p3.BorderWidth = 2;
                    serie_07_AntebrazoHorizontalCodo_p3.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_07_AntebrazoHorizontalCodo_p3.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_07_AntebrazoHorizontalCodo_p3.Color = System.Drawing.Color.Pink;
                    #endregion

                    #region Parte4

                    // Part 4 styling on the serie_08 set. In the combined-file path this part
                    // receives every row that falls past all three thresholds.
                    serie_08_AnguloFrontal_p4.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_08_AnguloFrontal_p4.BorderWidth = 2;
                    serie_08_AnguloFrontal_p4.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_08_AnguloFrontal_p4.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_08_AnguloFrontal_p4.Color = System.Drawing.Color.Blue;

                    // Red series for column 2 in part 4.
                    serie_08_AnguloHorizontal_p4.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_08_AnguloHorizontal_p4.BorderWidth = 2;
                    serie_08_AnguloHorizontal_p4.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_08_AnguloHorizontal_p4.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_08_AnguloHorizontal_p4.Color = System.Drawing.Color.Red;

                    // Green series for column 5 in part 4.
                    serie_08_AnguloCodo_p4.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_08_AnguloCodo_p4.BorderWidth = 2;
                    serie_08_AnguloCodo_p4.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_08_AnguloCodo_p4.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_08_AnguloCodo_p4.Color = System.Drawing.Color.Green;

                    // Light blue series for column 6 in part 4.
                    serie_08_AntebrazoFrontalCodo_p4.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_08_AntebrazoFrontalCodo_p4.BorderWidth = 2;
                    serie_08_AntebrazoFrontalCodo_p4.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_08_AntebrazoFrontalCodo_p4.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_08_AntebrazoFrontalCodo_p4.Color = System.Drawing.Color.LightBlue;

                    // Pink series for column 7 in part 4.
                    serie_08_AntebrazoHorizontalCodo_p4.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_08_AntebrazoHorizontalCodo_p4.BorderWidth = 2;
                    serie_08_AntebrazoHorizontalCodo_p4.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_08_AntebrazoHorizontalCodo_p4.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_08_AntebrazoHorizontalCodo_p4.Color = System.Drawing.Color.Pink;
                    #endregion

                    // Becomes true only when the combined file has been split into the four parts;
                    // it then stops the per-part files below from being read as well. It stays
                    // false when the combined file is absent, or when it exists next to all four
                    // part files.
                    bool fullFileRead = false;

                    // Si el ejercicio se completó en la misma config en todos los tramos, lee este archivo parcial
                    if (File.Exists(csvExercisePath_Abdución_Hombro_Der))
                    {
                        // PERO, si no es detectado en la misma config en todos los tramos, aún está el csv normal pero no tiene nada. Re hechar ese caso
                        if (!File.Exists(csvExercisePath_Abdución_Hombro_Der_Part1) || !File.Exists(csvExercisePath_Abdución_Hombro_Der_Part2) ||
                            !File.Exists(csvExercisePath_Abdución_Hombro_Der_Part3) || !File.Exists(csvExercisePath_Abdución_Hombro_Der_Part4))
                        {
                            // Obtiene en que tramo iba la config
                            long lastConfigStepFramesP1 = 0;
                            // Each threshold stays 0 unless a time is parsed for it, and 0 means
                            // that part has no upper bound. The part-4 bound is not needed,
                            // because the last branch takes everything left over.
                            long lastConfigStepFramesP2 = 0;
                            long lastConfigStepFramesP3 = 0;
                            // The score lookup has its own try, so a missing score file or a
                            // malformed time does not stop the coordinates from being read.
                            // Thresholds assigned before the failure keep their values, and the
                            // rest stay 0.
                            try
                            {
                                // The score file sits in the exercise's content folder, picked
                                // from folderCoursePath_Content by the exercise number cast to
                                // int.
                                var csvResultadoPath = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_Abdución_Hombro_Der], "AbduciónHombro_Der_score.csv");
                                string configLastStepP1 = null;
                                string configLastStepP2 = null;
                                string configLastStepP3 = null;
                                // The score CSV is scanned to the end. Its header is skipped the
                                // same way as in the data files.
                                using (CsvFileReader csv = new CsvFileReader(csvResultadoPath))
                                {
                                    CsvRow row = new CsvRow();
                                    csv.ReadRow(row);
                                    while (csv.ReadRow(row))
                                    {
                                        // Only rows whose first cell is exactly "InitialTime" are
                                        // used. If several match, the last one wins, because each
                                        // match overwrites the three values.
                                        if (row[0] == "InitialTime")
                                        {
                                            // Columns 2, 3 and 4 hold the times at which parts 1,
                                            // 2 and 3 ended, written as
                                            // minutes:seconds.milliseconds, or "-" when there is
                                            // no time.
                                            configLastStepP1 = row[2]; configLastStepP2 = row[3]; configLastStepP3 = row[4];
                                        }
                                    }
                                }
                                // Convierte los tiempos en frames y se compara con los frames obtenidos en el csv
                                if (configLastStepP1 != null && configLastStepP1 != "-")
                                {
                                    // A string without a colon or a dot makes an index or parse
                                    // fail here. That jumps to the catch and leaves this threshold
                                    // and the later ones at 0.
                                    var minutes = int.Parse(configLastStepP1.Split(':')[0]);
                                    var seconds = int.Parse(configLastStepP1.Split(':')[1].Split('.')[0]);
                                    var milliseconds = int.Parse(configLastStepP1.Split(':')[1].Split('.')[1]);

                                    // The time is turned into total milliseconds and scaled by
                                    // 0.03, which is 30 frames per second, then truncated. For
                                    // example, "1:05.250" gives 60000 + 5000 + 250 = 65250 ms,
                                    // times 0.03 = 1957.5, so 1957 frames. The text after the dot
                                    // is read as a whole number, so "0:05.25" counts as 5025 ms.
                                    lastConfigStepFramesP1 = (long)(0.03 * (minutes * 60000 + seconds * 1000 + milliseconds));
                                }
                                // The end of part 2 uses the same conversion; "-" or a missing row
                                // leaves it at 0.
                                if (configLastStepP2 != null && configLastStepP2 != "-")
                                {
                                    var minutos = int.Parse(configLastStepP2.Split(':')[0]);
                                    var segundos = int.Parse(configLastStepP2.Split(':')[1].Split('.')[0]);
                                    var milisegundos = int.Parse(configLastStepP2.Split(':')[1].Split('.')[1]);

                                    lastConfigStepFramesP2 = (long)(0.03 * (minutos * 60000 + segundos * 1000 + milisegundos));
                                }
                                // The end of part 3 uses the same conversion on column 4 of the
                                // InitialTime row.
                                if (configLastStepP3 != null && configLastStepP3 != "-")
                                {
                                    var minutez = int.Parse(configLastStepP3.Split(':')[0]);
                                    var segundez = int.Parse(configLastStepP3.Split(':')[1].Split('.')[0]);
                                    var milisegundez = int.Parse(configLastStepP3.Split(':')[1].Split('.')[1]);

                                    lastConfigStepFramesP3 = (long)(0.03 * (minutez * 60000 + segundez * 1000 + milisegundez));
                                }
                            }
                            catch { }

                            // Lee las coordenadas
                            using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Abdución_Hombro_Der))
                            {
                                // The combined recording uses the same column layout as the part
                                // files. Its header row is skipped.
                                var row = new CsvRow();
                                csv.ReadRow(row);
                                // frameNumber carries over between rows, so a row whose column 0
                                // cannot be read as a number is routed with the previous row's
                                // frame.
                                long frameNumber = 0;

                                while (csv.ReadRow(row))
                                {
                                    // Column 0 is parsed as decimal and truncated to a whole
                                    // frame, so 314.9 counts as frame 314.
                                    try { frameNumber = (long)decimal.Parse(row[0]); }
                                    catch { }

                                    // Rows are routed by the first threshold they fall below, and
                                    // a threshold of 0 catches everything. For example, with
                                    // P1=315, P2=600 and P3=0, frame 100 goes to part 1, frame 400
                                    // to part 2, and frames from 600 on go to part 3, so part 4
                                    // stays empty. If P1 is 0, every row goes to part 1.
                                    if (lastConfigStepFramesP1 == 0 || frameNumber < lastConfigStepFramesP1)
                                    {
                                        // Part 1 receives the same five columns as the per-part
                                        // files, with X taken directly from column 0.
                                        serie_05_AnguloFrontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        serie_05_AnguloHorizontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        serie_05_AnguloCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        serie_05_AntebrazoFrontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        serie_05_AntebrazoHorizontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                    else if (lastConfigStepFramesP2 == 0 || frameNumber < lastConfigStepFramesP2)
                                    {
                                        // Rows at or past the part 1 end and before the part 2 end
                                        // go to the serie_06 set.
                                        serie_06_AnguloFrontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        serie_06_AnguloHorizontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        serie_06_AnguloCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        serie_06_AntebrazoFrontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        serie_06_AntebrazoHorizontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                    else if (lastConfigStepFramesP3 == 0 || frameNumber < lastConfigStepFramesP3)
                                    {
                                        // Rows before the part 3 end, or every remaining row when
                                        // that end is 0, go to the serie_07 set.
                                        serie_07_AnguloFrontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        serie_07_AnguloHorizontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        serie_07_AnguloCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        serie_07_AntebrazoFrontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        serie_07_AntebrazoHorizontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                    else
                                    {
                                        // Only rows at or past all three non-zero thresholds reach
                                        // part 4.
                                        serie_08_AnguloFrontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        serie_08_AnguloHorizontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        serie_08_AnguloCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        serie_08_AntebrazoFrontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        serie_08_AntebrazoHorizontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                }
                            }
                            // Set after the loop even when the file had no data rows, so the
                            // per-part files below are skipped whenever this branch ran.
                            fullFileRead = true;
                        }
                    }


                    // Lee los archivos de las diferentes configuraciones, cada parte visual en pasos
                    if (!fullFileRead && File.Exists(csvExercisePath_Abdución_Hombro_Der_Part1))
                    {
                        // Lee las coordenadas
                        using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Abdución_Hombro_Der_Part1))
                        {
                            // This path runs when the combined file was not split above. Each part
                            // file fills only its own series set and needs no thresholds.
                            var row = new CsvRow();
                            csv.ReadRow(row);

                            // Every data row of the part 1 file goes to serie_05; missing part
                            // files simply leave their charts empty.
                            while (csv.ReadRow(row))
                            {
                                // Same column mapping as in the combined-file path: columns 1, 2,
                                // 5, 6 and 7 against column 0.
                                serie_05_AnguloFrontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                serie_05_AnguloHorizontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                serie_05_AnguloCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                serie_05_AntebrazoFrontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                serie_05_AntebrazoHorizontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }
                    // Part 2's file fills serie_06 when it exists. Its presence does not depend on
                    // part 1 being there.
                    if (!fullFileRead && File.Exists(csvExercisePath_Abdución_Hombro_Der_Part2))
                    {
                        // Lee las coordenadas
                        using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Abdución_Hombro_Der_Part2))
                        {
                            // Skips the header row of the part 2 file.
                            var row = new CsvRow();
                            csv.ReadRow(row);

                            while (csv.ReadRow(row))
                            {
                                // Part 2 rows are plotted with the same column mapping.
                                serie_06_AnguloFrontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                serie_06_AnguloHorizontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                serie_06_AnguloCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                serie_06_AntebrazoFrontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                serie_06_AntebrazoHorizontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }
                    // Part 3's file fills serie_07 when it exists.
                    if (!fullFileRead && File.Exists(csvExercisePath_Abdución_Hombro_Der_Part3))
                    {
                        // Lee las coordenadas
                        using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Abdución_Hombro_Der_Part3))
                        {
                            // Skips the header row of the part 3 file.
                            var row = new CsvRow();
                            csv.ReadRow(row);

                            while (csv.ReadRow(row))
                            {
                                // Part 3 rows use the same five columns.
                                serie_07_AnguloFrontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                serie_07_AnguloHorizontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                serie_07_AnguloCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                serie_07_AntebrazoFrontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                serie_07_AntebrazoHorizontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }
                    // Part 4's file fills serie_08 when it exists.
                    if (!fullFileRead && File.Exists(csvExercisePath_Abdución_Hombro_Der_Part4))
                    {
                        // Lee las coordenadas
                        using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Abdución_Hombro_Der_Part4))
                        {
                            // Skips the header row of the part 4 file.
                            var row = new CsvRow();
                            csv.ReadRow(row);

                            while (csv.ReadRow(row))
                            {
                                // Part 4 rows use the same five columns.
                                serie_08_AnguloFrontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                serie_08_AnguloHorizontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                serie_08_AnguloCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                serie_08_AntebrazoFrontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                serie_08_AntebrazoHorizontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }
                }
            }
            catch { }
            #endregion

            #region Abducción de hombro y antebrazo izquierdo
            
            // Left shoulder abduction mirrors the right-side section, using the _Izq paths, the
            // left score file and the serie_09 to serie_12 sets. A failure here leaves the
            // right-side charts as they are.
            try
            {
                // Any of the five left-side files is enough to style all twenty left-side series.
                if (File.Exists(csvExercisePath_Abdución_Hombro_Izq) ||
                    File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part1) ||
                    File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part2) ||
                    File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part3) ||
                    File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part4))
                {
                    #region Parte1

                    // Part 1 of the left side uses the same colour-to-column mapping as the right
                    // side.
                    serie_09_AnguloFrontal_p1.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_09_AnguloFrontal_p1.BorderWidth = 2;
                    serie_09_AnguloFrontal_p1.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_09_AnguloFrontal_p1.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_09_AnguloFrontal_p1.Color = System.Drawing.Color.Blue;

                    // Red series for column 2 in left part 1.
                    serie_09_AnguloHorizontal_p1.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_09_AnguloHorizontal_p1.BorderWidth = 2;
                    serie_09_AnguloHorizontal_p1.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_09_AnguloHorizontal_p1.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_09_AnguloHorizontal_p1.Color = System.Drawing.Color.Red;

                    // Green series for column 5 in left part 1.
                    serie_09_AnguloCodo_p1.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_09_AnguloCodo_p1.BorderWidth = 2;
                    serie_09_AnguloCodo_p1.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_09_AnguloCodo_p1.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_09_AnguloCodo_p1.Color = System.Drawing.Color.Green;

                    // Light blue series for column 6 in left part 1.
                    serie_09_AntebrazoFrontalCodo_p1.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_09_AntebrazoFrontalCodo_p1.BorderWidth = 2;
                    serie_09_AntebrazoFrontalCodo_p1.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_09_AntebrazoFrontalCodo_p1.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_09_AntebrazoFrontalCodo_p1.Color = System.Drawing.Color.LightBlue;

                    // Pink series for column 7 in left part 1.
                    serie_09_AntebrazoHorizontalCodo_p1.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_09_AntebrazoHorizontalCodo_p1.BorderWidth = 2;
                    serie_09_AntebrazoHorizontalCodo_p1.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_09_AntebrazoHorizontalCodo_p1.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_09_AntebrazoHorizontalCodo_p1.Color = System.Drawing.Color.Pink;

                    #endregion

                    #region Parte2

                    // Left part 2 styling on the serie_10 set.
                    serie_10_AnguloFrontal_p2.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_10_AnguloFrontal_p2.BorderWidth = 2;
                    serie_10_AnguloFrontal_p2.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_10_AnguloFrontal_p2.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_10_AnguloFrontal_p2.Color = System.Drawing.Color.Blue;

                    // Red series for column 2 in left part 2.
                    serie_10_AnguloHorizontal_p2.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_10_AnguloHorizontal_p2.BorderWidth = 2;
                    serie_10_AnguloHorizontal_p2.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_10_AnguloHorizontal_p2.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_10_AnguloHorizontal_p2.Color = System.Drawing.Color.Red;

                    // Green series for column 5 in left part 2.
                    serie_10_AnguloCodo_p2.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_10_AnguloCodo_p2.BorderWidth = 2;
                    serie_10_AnguloCodo_p2.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_10_AnguloCodo_p2.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_10_AnguloCodo_p2.Color = System.Drawing.Color.Green;

                    // Light blue series for column 6 in left part 2.
                    serie_10_AntebrazoFrontalCodo_p2.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_10_AntebrazoFrontalCodo_p2.BorderWidth = 2;
                    serie_10_AntebrazoFrontalCodo_p2.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_10_AntebrazoFrontalCodo_p2.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_10_AntebrazoFrontalCodo_p2.Color = System.Drawing.Color.LightBlue;

                    // Pink series for column 7 in left part 2.
                    serie_10_AntebrazoHorizontalCodo_p2.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_10_AntebrazoHorizontalCodo_p2.BorderWidth = 2;
                    serie_10_AntebrazoHorizontalCodo_p2.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_10_AntebrazoHorizontalCodo_p2.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_10_AntebrazoHorizontalCodo_p2.Color = System.Drawing.Color.Pink;
                    #endregion

                    #region Parte3

                    // Left part 3 styling on the serie_11 set.
                    serie_11_AnguloFrontal_p3.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_11_AnguloFrontal_p3.BorderWidth = 2;
                    serie_11_AnguloFrontal_p3.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_11_AnguloFrontal_p3.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_11_AnguloFrontal_p3.Color = System.Drawing.Color.Blue;

                    // Red series for column 2 in left part 3.
                    serie_11_AnguloHorizontal_p3.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_11_AnguloHorizontal_p3.BorderWidth = 2;
                    serie_11_AnguloHorizontal_p3.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_11_AnguloHorizontal_p3.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_11_AnguloHorizontal_p3.Color = System.Drawing.Color.Red;

                    // Green series for column 5 in left part 3.
                    serie_11_AnguloCodo_p3.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_11_AnguloCodo_p3.BorderWidth = 2;
                    serie_11_AnguloCodo_p3.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_11_AnguloCodo_p3.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_11_AnguloCodo_p3.Color = System.Drawing.Color.Green;

                    // Light blue series for column 6 in left part 3.
                    serie_11_AntebrazoFrontalCodo_p3.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_11_AntebrazoFrontalCodo_p3.BorderWidth = 2;
                    serie_11_AntebrazoFrontalCodo_p3.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_11_AntebrazoFrontalCodo_p3.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_11_AntebrazoFrontalCodo_p3.Color = System.Drawing.Color.LightBlue;

                    // Pink series for column 7 in left part 3.
                    serie_11_AntebrazoHorizontalCodo_p3.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_11_AntebrazoHorizontalCodo_p3.BorderWidth = 2;
                    serie_11_AntebrazoHorizontalCodo_p3.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_11_AntebrazoHorizontalCodo_p3.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_11_AntebrazoHorizontalCodo_p3.Color = System.Drawing.Color.Pink;
                    #endregion

                    #region Parte4

                    // Left part 4 styling on the serie_12 set, which gets the rows past all
                    // thresholds in the combined-file path.
                    serie_12_AnguloFrontal_p4.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_12_AnguloFrontal_p4.BorderWidth = 2;
                    serie_12_AnguloFrontal_p4.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_12_AnguloFrontal_p4.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_12_AnguloFrontal_p4.Color = System.Drawing.Color.Blue;

                    // Red series for column 2 in left part 4.
                    serie_12_AnguloHorizontal_p4.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_12_AnguloHorizontal_p4.BorderWidth = 2;
                    serie_12_AnguloHorizontal_p4.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_12_AnguloHorizontal_p4.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_12_AnguloHorizontal_p4.Color = System.Drawing.Color.Red;

                    // Green series for column 5 in left part 4.
                    serie_12_AnguloCodo_p4.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_12_AnguloCodo_p4.BorderWidth = 2;
                    serie_12_AnguloCodo_p4.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_12_AnguloCodo_p4.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_12_AnguloCodo_p4.Color = System.Drawing.Color.Green;

                    // Light blue series for column 6 in left part 4.
                    serie_12_AntebrazoFrontalCodo_p4.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_12_AntebrazoFrontalCodo_p4.BorderWidth = 2;
                    serie_12_AntebrazoFrontalCodo_p4.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_12_AntebrazoFrontalCodo_p4.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_12_AntebrazoFrontalCodo_p4.Color = System.Drawing.Color.LightBlue;

                    // Pink series for column 7 in left part 4.
                    serie_12_AntebrazoHorizontalCodo_p4.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_12_AntebrazoHorizontalCodo_p4.BorderWidth = 2;
                    serie_12_AntebrazoHorizontalCodo_p4.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_12_AntebrazoHorizontalCodo_p4.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_12_AntebrazoHorizontalCodo_p4.Color = System.Drawing.Color.Pink;
                    #endregion

                    // A separate flag for the left side, declared inside this section's block. It
                    // has the same meaning as the right-side flag: true only after the combined
                    // file has been split.
                    bool fullFileRead = false;

                    // Si el ejercicio se completó en la misma config en todos los tramos, lee este archivo parcial
                    if (File.Exists(csvExercisePath_Abdución_Hombro_Izq))
                    {
                        // PERO, si no es detectado en la misma config en todos los tramos, aún está el csv normal pero no tiene nada. Re hechar ese caso
                        if (!File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part1) || !File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part2) ||
                            !File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part3) || !File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part4))
                        {
                            // Obtiene en que tramo iba la config
                            long lastConfigStepFramesP1 = 0;
                            // As on the right side, 0 means that part has no upper bound.
                            long lastConfigStepFramesP2 = 0;
                            long lastConfigStepFramesP3 = 0;
                            // A failure in the left score lookup keeps any thresholds parsed so
                            // far and leaves the rest at 0.
                            try
                            {
                                // The left score file is found through the left exercise number in
                                // folderCoursePath_Content.
                                var csvResultadoPath = Path.Combine(folderCoursePath_Content[(int)exerciseNumber_Abdución_Hombro_Izq], "AbduciónHombro_Izq_score.csv");
                                string configLastStepP1 = null;
                                string configLastStepP2 = null;
                                string configLastStepP3 = null;
                                // Scans the whole left score file, after skipping its header.
                                using (CsvFileReader csv = new CsvFileReader(csvResultadoPath))
                                {
                                    CsvRow row = new CsvRow();
                                    csv.ReadRow(row);
                                    while (csv.ReadRow(row))
                                    {
                                        // Only an exact "InitialTime" first cell is used, and the
                                        // last such row wins.
                                        if (row[0] == "InitialTime")
                                        {
                                            // Columns 2 to 4 give the ends of parts 1 to 3.
                                            configLastStepP1 = row[2]; configLastStepP2 = row[3]; configLastStepP3 = row[4];
                                        }
                                    }
                                }
                                // Convierte los tiempos en frames y se compara con los frames obtenidos en el csv
                                if (configLastStepP1 != null && configLastStepP1 != "-")
                                {
                                    // Splits the minutes, the seconds and the digits after the
                                    // dot. A differently shaped string throws and ends the lookup.
                                    var minutes = int.Parse(configLastStepP1.Split(':')[0]);
                                    var seconds = int.Parse(configLastStepP1.Split(':')[1].Split('.')[0]);
                                    var milliseconds = int.Parse(configLastStepP1.Split(':')[1].Split('.')[1]);

                                    // Converts to frames at 0.03 per millisecond. For example,
                                    // "0:10.500" is 10500 ms, which gives 315 frames.
                                    lastConfigStepFramesP1 = (long)(0.03 * (minutes * 60000 + seconds * 1000 + milliseconds));
                                }
                                if (configLastStepP2 != null && configLastStepP2 != "-")
                                {
                                    // Same conversion for the end of part 2, skipped when the
                                    // value is "-".
                                    var minutos = int.Parse(configLastStepP2.Split(':')[0]);
                                    var segundos = int.Parse(configLastStepP2.Split(':')[1].Split('.')[0]);
                                    var milisegundos = int.Parse(configLastStepP2.Split(':')[1].Split('.')[1]);

                                    // For example, "0:20.000" is 20000 ms, which gives 600 frames.
                                    lastConfigStepFramesP2 = (long)(0.03 * (minutos * 60000 + segundos * 1000 + milisegundos));
                                }
                                if (configLastStepP3 != null && configLastStepP3 != "-")
                                {
                                    // Same conversion for the end of part 3.
                                    var minutez = int.Parse(configLastStepP3.Split(':')[0]);
                                    var segundez = int.Parse(configLastStepP3.Split(':')[1].Split('.')[0]);
                                    var milisegundez = int.Parse(configLastStepP3.Split(':')[1].Split('.')[1]);

                                    // A value of 0 here, from "-" or a missing row, sends every
                                    // row past part 2 into part 3.
                                    lastConfigStepFramesP3 = (long)(0.03 * (minutez * 60000 + segundez * 1000 + milisegundez));
                                }
                            }
                            catch { }

                            // Lee las coordenadas
                            using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Abdución_Hombro_Izq))
                            {
                                // Reads the combined left recording after its header. frameNumber
                                // keeps its last good value across rows that cannot be parsed.
                                var row = new CsvRow();
                                csv.ReadRow(row);
                                long frameNumber = 0;

                                while (csv.ReadRow(row))
                                {
                                    // Truncated decimal frame from column 0.
                                    try { frameNumber = (long)decimal.Parse(row[0]); }
                                    catch { }

                                    // Routing to left part 1: below the first threshold, or every
                                    // row when that threshold is 0.
                                    if (lastConfigStepFramesP1 == 0 || frameNumber < lastConfigStepFramesP1)
                                    {
                                        serie_09_AnguloFrontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        serie_09_AnguloHorizontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        serie_09_AnguloCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        serie_09_AntebrazoFrontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        serie_09_AntebrazoHorizontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                    else if (lastConfigStepFramesP2 == 0 || frameNumber < lastConfigStepFramesP2)
                                    {
                                        // Routing to left part 2.
                                        serie_10_AnguloFrontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        serie_10_AnguloHorizontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        serie_10_AnguloCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        serie_10_AntebrazoFrontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        serie_10_AntebrazoHorizontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                    else if (lastConfigStepFramesP3 == 0 || frameNumber < lastConfigStepFramesP3)
                                    {
                                        // Routing to left part 3.
                                        serie_11_AnguloFrontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        serie_11_AnguloHorizontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        serie_11_AnguloCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        serie_11_AntebrazoFrontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        serie_11_AntebrazoHorizontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                    else
                                    {
                                        // Remaining rows go to left part 4.
                                        serie_12_AnguloFrontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        serie_12_AnguloHorizontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        serie_12_AnguloCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        serie_12_AntebrazoFrontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        serie_12_AntebrazoHorizontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                }
                            }
                            // Marks the combined file as used so that the left part files are not
                            // read as well.
                            fullFileRead = true;
                        }
                    }


                    // Lee los archivos de las diferentes configuraciones, cada parte visual en pasos
                    if (!fullFileRead && File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part1))
                    {
                        // Lee las coordenadas
                        using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Abdución_Hombro_Izq_Part1))
                        {
                            // Fallback path: reads the left part 1 file after its header.
                            var row = new CsvRow();
                            csv.ReadRow(row);

                            // Every data row goes to serie_09.
                            while (csv.ReadRow(row))
                            {
                                serie_09_AnguloFrontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                serie_09_AnguloHorizontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                serie_09_AnguloCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                serie_09_AntebrazoFrontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                serie_09_AntebrazoHorizontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }
                    // Left part 2 file, read only if present and only if the combined file was not
                    // split.
                    if (!fullFileRead && File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part2))
                    {
                        // Lee las coordenadas
                        using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Abdución_Hombro_Izq_Part2))
                        {
                            // Skips the header row of the left part 2 file.
                            var row = new CsvRow();
                            csv.ReadRow(row);

                            while (csv.ReadRow(row))
                            {
                                // Left part 2 rows use the same column mapping.
                                serie_10_AnguloFrontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                serie_10_AnguloHorizontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                serie_10_AnguloCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                serie_10_AntebrazoFrontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                serie_10_AntebrazoHorizontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }
                    // Left part 3 file, under the same conditions.
                    if (!fullFileRead && File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part3))
                    {
                        // Lee las coordenadas
                        using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Abdución_Hombro_Izq_Part3))
                        {
                            // Skips the header row of the left part 3 file.
                            var row = new CsvRow();
                            csv.ReadRow(row);

                            while (csv.ReadRow(row))
                            {
                                // Left part 3 rows use the same column mapping.
                                serie_11_AnguloFrontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                serie_11_AnguloHorizontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                serie_11_AnguloCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                serie_11_AntebrazoFrontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                serie_11_AntebrazoHorizontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }
                    // Left part 4 file, under the same conditions.
                    if (!fullFileRead && File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part4))
                    {
                        // Lee las coordenadas
                        using (CsvFileReader csv = new CsvFileReader(csvExercisePath_Abdución_Hombro_Izq_Part4))
                        {
                            // Skips the header row of the left part 4 file.
                            var row = new CsvRow();
                            csv.ReadRow(row);

                            while (csv.ReadRow(row))
                            {
                                // Left part 4 rows use the same column mapping.
                                serie_12_AnguloFrontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                serie_12_AnguloHorizontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                serie_12_AnguloCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                serie_12_AntebrazoFrontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                serie_12_AntebrazoHorizontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }
                }
            }
            catch { }

            #endregion

            #region Flugmeyer Flexión Hombro Derecho

            // Right shoulder flexion: one file and three series, plotted as read, with no baseline
            // and no split into parts.
            try
            {
                // If the file is missing, the serie_13 series stay unstyled and empty.
                if (File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Der))
                {
                    // Blue for column 1, matching the colour used for that column in the abduction
                    // charts.
                    serie_13_AnguloFrontal.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_13_AnguloFrontal.BorderWidth = 2;
                    serie_13_AnguloFrontal.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_13_AnguloFrontal.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_13_AnguloFrontal.Color = System.Drawing.Color.Blue;

                    // Red for column 2.
                    serie_13_AnguloHorizontal.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_13_AnguloHorizontal.BorderWidth = 2;
                    serie_13_AnguloHorizontal.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_13_AnguloHorizontal.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_13_AnguloHorizontal.Color = System.Drawing.Color.Red;

                    // Green for column 5; columns 6 and 7 are not plotted for this exercise.
                    serie_13_AnguloCodo.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_13_AnguloCodo.BorderWidth = 2;
                    serie_13_AnguloCodo.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_13_AnguloCodo.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_13_AnguloCodo.Color = System.Drawing.Color.Green;

                    // A single pass over the file fills all three series from each row.
                    using (CsvFileReader csv = new CsvFileReader(csvExercisePath_FlugMeyer_Flexión_Hombro_Der))
                    {
                        var row = new CsvRow();
                        // Skips the header row.
                        csv.ReadRow(row);

                        while (csv.ReadRow(row))
                        {
                            // A row that fails to parse in a later column still leaves its earlier
                            // points added, because the exception is caught only at the section
                            // level.
                            serie_13_AnguloFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                            serie_13_AnguloHorizontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                            serie_13_AnguloCodo.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                        }
                    }
                }
            }
            catch { }
            #endregion

            #region Flugmeyer Flexión Hombro Izquierdo

            // Left shoulder flexion follows the same pattern with serie_14.
            try
            {
                // Nothing is done without the left flexion file.
                if (File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq))
                {
                    // Blue series for column 1.
                    serie_14_AnguloFrontal.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_14_AnguloFrontal.BorderWidth = 2;
                    serie_14_AnguloFrontal.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_14_AnguloFrontal.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_14_AnguloFrontal.Color = System.Drawing.Color.Blue;

                    // Red series for column 2.
                    serie_14_AnguloHorizontal.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_14_AnguloHorizontal.BorderWidth = 2;
                    serie_14_AnguloHorizontal.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_14_AnguloHorizontal.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_14_AnguloHorizontal.Color = System.Drawing.Color.Red;

                    // Green series for column 5.
                    serie_14_AnguloCodo.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_14_AnguloCodo.BorderWidth = 2;
                    serie_14_AnguloCodo.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_14_AnguloCodo.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_14_AnguloCodo.Color = System.Drawing.Color.Green;

                    // A single pass over the left flexion file.
                    using (CsvFileReader csv = new CsvFileReader(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq))
                    {
                        var row = new CsvRow();
                        // Skips the header row.
                        csv.ReadRow(row);

                        while (csv.ReadRow(row))
                        {
                            // Columns 1, 2 and 5 are plotted against column 0, without any offset.
                            serie_14_AnguloFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                            serie_14_AnguloHorizontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                            serie_14_AnguloCodo.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                        }
                    }
                }
            }
            catch { }

            #endregion

            #region Flugmeyer Teléfono Derecho

            // Right telephone exercise: same three-series, single-pass layout, using serie_15.
            try
            {
                // Runs only when the right telephone file exists.
                if (File.Exists(csvExercisePath_FlugMeyer_Teléfono_Der))
                {
                    // Blue series for column 1.
                    serie_15_AnguloFrontal.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_15_AnguloFrontal.BorderWidth = 2;
                    serie_15_AnguloFrontal.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_15_AnguloFrontal.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_15_AnguloFrontal.Color = System.Drawing.Color.Blue;

                    // Red series for column 2.
                    serie_15_AnguloHorizontal.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_15_AnguloHorizontal.BorderWidth = 2;
                    serie_15_AnguloHorizontal.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_15_AnguloHorizontal.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_15_AnguloHorizontal.Color = System.Drawing.Color.Red;

                    // Green series for column 5.
                    serie_15_AnguloCodo.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_15_AnguloCodo.BorderWidth = 2;
                    serie_15_AnguloCodo.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_15_AnguloCodo.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_15_AnguloCodo.Color = System.Drawing.Color.Green;

                    // A single pass over the right telephone file.
                    using (CsvFileReader csv = new CsvFileReader(csvExercisePath_FlugMeyer_Teléfono_Der))
                    {
                        var row = new CsvRow();
                        // Skips the header row.
                        csv.ReadRow(row);

                        while (csv.ReadRow(row))
                        {
                            // Each data row adds one point to each of the three series.
                            serie_15_AnguloFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                            serie_15_AnguloHorizontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                            serie_15_AnguloCodo.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                        }
                    }
                }
            }
            catch { }

            #endregion

            #region Flugmeyer Teléfono Izquierdo

            // Left telephone exercise with serie_16; this is the last section, and its failure
            // affects only these three series.
            try
            {
                // Runs only when the left telephone file exists.
                if (File.Exists(csvExercisePath_FlugMeyer_Teléfono_Izq))
                {
                    // Blue series for column 1.
                    serie_16_AnguloFrontal.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_16_AnguloFrontal.BorderWidth = 2;
                    serie_16_AnguloFrontal.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_16_AnguloFrontal.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_16_AnguloFrontal.Color = System.Drawing.Color.Blue;

                    // Red series for column 2.
                    serie_16_AnguloHorizontal.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_16_AnguloHorizontal.BorderWidth = 2;
                    serie_16_AnguloHorizontal.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_16_AnguloHorizontal.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_16_AnguloHorizontal.Color = System.Drawing.Color.Red;

                    // Green series for column 5.
                    serie_16_AnguloCodo.ChartType = Forms.DataVisualization.Charting.SeriesChartType.Line;
                    serie_16_AnguloCodo.BorderWidth = 2;
                    serie_16_AnguloCodo.MarkerStyle = Forms.DataVisualization.Charting.MarkerStyle.None;
                    serie_16_AnguloCodo.XValueType = Forms.DataVisualization.Charting.ChartValueType.Double;
                    serie_16_AnguloCodo.Color = System.Drawing.Color.Green;

                    // A single pass over the left telephone file.
                    using (CsvFileReader csv = new CsvFileReader(csvExercisePath_FlugMeyer_Teléfono_Izq))
                    {
                        var row = new CsvRow();
                        // Skips the header row.
                        csv.ReadRow(row);

                        while (csv.ReadRow(row))
                        {
                            // Columns 1, 2 and 5 are plotted against column 0, as in the other
                            // single-file sections.
                            serie_16_AnguloFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                            serie_16_AnguloHorizontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                            serie_16_AnguloCodo.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                        }
                    }
                }
            }
            catch { }

            #endregion
        }
    }
}
