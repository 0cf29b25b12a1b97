/*
 * Fills the result window's Windows Forms chart series with angle curves read from the CSV
 * recordings of each course exercise, then writes a few starting-angle labels. Each exercise block
 * checks that its file exists, styles its series as 2-pixel lines without markers, skips the CSV
 * header row and adds one point per data row, with column 0 as X and a chosen angle column as Y.
 * The two balance exercises plot each angle relative to its first sample and show that first
 * sample in a text box. The two shoulder-abduction exercises split one recording into four phase
 * series, using time boundaries from a separate score CSV, or else load four per-phase part files.
 * The remaining exercises plot three columns as read, and each block sits in its own try with an
 * empty catch, so a failure stops only the block it happens in.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Kinect = Microsoft.Kinect;
using System;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Media3D;
using System.Windows.Interop;
using KinMath = MathNet.Numerics.LinearAlgebra.Double;
using OpenCvSharp;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.IO;
using System.IO.Ports;
using Microsoft.Win32;
using System.Drawing;
using System.Drawing.Imaging;
using NAudio.Wave;
using Kinect2 = Microsoft.Kinect;
using System.Windows.Threading;
using ZXing;
using ZXing.QrCode;
using ZXing.Common;
using ZXing.QrCode.Internal;
using ZXing.OneD;
using System.Windows.Resources;

namespace DRABEVEL.CourseResult
{
    public partial class CourseResult_Ictus : System.Windows.Window
    {

        /// <summary>
        /// Reads every exercise recording that exists and appends its samples to that exercise's
        /// series; it keeps no state of its own and works only through the window's path fields,
        /// series fields and text boxes. It only adds points and never clears a series, so calling
        /// it twice on the same window puts each curve in twice. The blocks run in a fixed order,
        /// but none depends on another's result.
        /// </summary>
        private void LoadChartInfo()
        {
            // Any exception here, such as a cell that double.Parse rejects under the current
            // culture or a row with too few columns, ends only this block. Points already added
            // stay in the series, no error is shown, and the next block still runs.
            try
            {

                #region Charts of Exercise 1

                // With no file, both series keep their designer defaults and the two angle text
                // boxes are left unchanged.
                if (File.Exists(csvExercisePath_Equilibrio_Bipedestación))
                {
                    // Frontal series: line chart, 2-pixel stroke, no point markers, numeric X
                    // axis, drawn in blue so it can be told apart from the red sagittal curve on
                    // the same chart.
                    this.serie_01_PlanoFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_01_PlanoFrontal.BorderWidth = 2;
                    this.serie_01_PlanoFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_01_PlanoFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_01_PlanoFrontal.Color = System.Drawing.Color.Blue;

                    // The sagittal series gets the same style in red; styling is applied before
                    // any points are added.
                    this.serie_01_PlanoSagital.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_01_PlanoSagital.BorderWidth = 2;
                    this.serie_01_PlanoSagital.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_01_PlanoSagital.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_01_PlanoSagital.Color = System.Drawing.Color.Red;

                    // First pass over the file fills only the frontal series from column 1; the
                    // sagittal curve is read in a second, separate pass below.
                    using (var reader = new CsvFileReader(csvExercisePath_Equilibrio_Bipedestación))
                    {
                        CsvRow row = new CsvRow();
                        // This first read consumes the header row, so its text is never passed to
                        // double.Parse; the same CsvRow object is then refilled on each later
                        // read.
                        reader.ReadRow(row);
                        // A null value marks that no data row has been read yet. It remains null
                        // if the file holds only a header, which leaves the chart empty and the
                        // label showing just the degree sign.
                        double? startAngle = null;
                        while (reader.ReadRow(row))
                        {
                            // The first data row fixes the baseline, so the curve starts at zero
                            // and shows how far the angle moves from where it began.
                            if (startAngle == null)
                                startAngle = double.Parse(row[1]);
                            // Each point is (time, angle minus baseline). For example, with column
                            // 1 values 12.3, 13.0 and 10.8, the baseline is 12.3 and the plotted
                            // values are 0, 0.7 and -1.5. Column 0 is used as X just as it appears
                            // in the file.
                            this.serie_01_PlanoFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]) - startAngle);
                        }
                        // Invoke runs the assignment on the window's dispatcher thread and waits
                        // for it to finish. "N0" rounds the baseline to a whole number, so 12.3
                        // appears as 12°.
                        this.Dispatcher.Invoke(() => { this.txt_frontInitialAngle_1.Text = startAngle?.ToString("N0") + "°"; });
                    }
                    // The file is opened a second time so the sagittal column can be read from the
                    // first row with its own baseline, independent of the frontal one.
                    using (var reader = new CsvFileReader(csvExercisePath_Equilibrio_Bipedestación))
                    {
                        CsvRow row = new CsvRow();
                        reader.ReadRow(row);
                        double? startAngle = null;
                        while (reader.ReadRow(row))
                        {
                            // The sagittal baseline comes from column 2 of the first data row and
                            // is kept apart from the frontal one, so the two curves can start at
                            // different raw angles and both still begin at zero.
                            if (startAngle == null)
                                startAngle = double.Parse(row[2]);
                            // Same subtraction as the frontal pass, applied to column 2: a first
                            // value of 5.0 followed by 7.5 plots 0 and then 2.5.
                            this.serie_01_PlanoSagital.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]) - startAngle);
                        }
                        // Shows the sagittal starting angle rounded with "N0"; an empty file again
                        // leaves only the degree sign.
                        this.Dispatcher.Invoke(() => { this.txt_sagitalInitialAngle_1.Text = startAngle?.ToString("N0") + "°"; });
                    }
                }

                #endregion
            }
            catch (Exception) { }

            try
            {
                #region Charts of Exercise 2

                // Same two-pass, baseline-relative loading as the block above, applied to this
                // recording path: column 1 goes to the blue frontal series and column 2 to the red
                // sagittal series, and their first samples go to the second pair of text boxes.
                if (File.Exists(csvExercisePath_Marcha_Bipedestación))
                {
                    this.serie_02_PlanoFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_02_PlanoFrontal.BorderWidth = 2;
                    this.serie_02_PlanoFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_02_PlanoFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_02_PlanoFrontal.Color = System.Drawing.Color.Blue;

                    this.serie_02_PlanoSagital.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_02_PlanoSagital.BorderWidth = 2;
                    this.serie_02_PlanoSagital.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_02_PlanoSagital.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_02_PlanoSagital.Color = System.Drawing.Color.Red;

                    // Frontal pass: the header is skipped, the first data row's column 1 becomes
                    // the baseline, and each later row adds (column 0, column 1 minus baseline).
                    using (var reader = new CsvFileReader(csvExercisePath_Marcha_Bipedestación))
                    {
                        CsvRow row = new CsvRow();
                        reader.ReadRow(row);
                        double? startAngle = null;
                        while (reader.ReadRow(row))
                        {
                            if (startAngle == null)
                                startAngle = double.Parse(row[1]);
                            this.serie_02_PlanoFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]) - startAngle);
                        }
                        this.Dispatcher.Invoke(() => { this.txt_frontInitialAngle_2.Text = startAngle?.ToString("N0") + "°"; });
                    }
                    // Sagittal pass over a freshly opened reader, using column 2 and its own
                    // baseline.
                    using (var reader = new CsvFileReader(csvExercisePath_Marcha_Bipedestación))
                    {
                        CsvRow row = new CsvRow();
                        reader.ReadRow(row);
                        double? startAngle = null;
                        while (reader.ReadRow(row))
                        {
                            if (startAngle == null)
                                startAngle = double.Parse(row[2]);
                            this.serie_02_PlanoSagital.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]) - startAngle);
                        }
                        this.Dispatcher.Invoke(() => { this.txt_sagitalInitialAngle_2.Text = startAngle?.ToString("N0") + "°"; });
                    }
                }

                #endregion
            }
            catch (Exception) { }

            try
            {
                #region Charts of Exercise 3

                // Same baseline-relative pattern for this seated recording, feeding the third
                // series pair and the third pair of text boxes.
                if (File.Exists(csvExercisePath_Equilibrio_Sedentación_1))
                {
                    this.serie_03_PlanoFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_03_PlanoFrontal.BorderWidth = 2;
                    this.serie_03_PlanoFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_03_PlanoFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_03_PlanoFrontal.Color = System.Drawing.Color.Blue;

                    this.serie_03_PlanoSagital.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_03_PlanoSagital.BorderWidth = 2;
                    this.serie_03_PlanoSagital.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_03_PlanoSagital.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_03_PlanoSagital.Color = System.Drawing.Color.Red;

                    using (var reader = new CsvFileReader(csvExercisePath_Equilibrio_Sedentación_1))
                    {
                        CsvRow row = new CsvRow();
                        reader.ReadRow(row);
                        double? startAngle = null;
                        while (reader.ReadRow(row))
                        {
                            if (startAngle == null)
                                startAngle = double.Parse(row[1]);
                            // As in the other balance blocks, the first row plots at zero and
                            // later rows plot their offset from it.
                            this.serie_03_PlanoFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]) - startAngle);
                        }
                        this.Dispatcher.Invoke(() => { this.txt_frontInitialAngle_3.Text = startAngle?.ToString("N0") + "°"; });
                    }
                    using (var reader = new CsvFileReader(csvExercisePath_Equilibrio_Sedentación_1))
                    {
                        CsvRow row = new CsvRow();
                        reader.ReadRow(row);
                        double? startAngle = null;
                        while (reader.ReadRow(row))
                        {
                            if (startAngle == null)
                                startAngle = double.Parse(row[2]);
                            this.serie_03_PlanoSagital.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]) - startAngle);
                        }
                        this.Dispatcher.Invoke(() => { this.txt_sagitalInitialAngle_3.Text = startAngle?.ToString("N0") + "°"; });
                    }
                }


                #endregion
            }
            catch (Exception) { }

            try
            {
                #region Charts of Exercise 4

                // Same pattern again for the second seated recording. The property setters below
                // run in a slightly different order, which has no effect because each one sets an
                // independent style property.
                if (File.Exists(csvExercisePath_Equilibrio_Sedentación_2))
                {
                    this.serie_04_PlanoFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_04_PlanoFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_04_PlanoFrontal.BorderWidth = 2;
                    this.serie_04_PlanoFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_04_PlanoFrontal.Color = System.Drawing.Color.Blue;

                    this.serie_04_PlanoSagital.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_04_PlanoSagital.BorderWidth = 2;
                    this.serie_04_PlanoSagital.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_04_PlanoSagital.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_04_PlanoSagital.Color = System.Drawing.Color.Red;

                    using (var reader = new CsvFileReader(csvExercisePath_Equilibrio_Sedentación_2))
                    {
                        CsvRow row = new CsvRow();
                        reader.ReadRow(row);
                        double? startAngle = null;
                        while (reader.ReadRow(row))
                        {
                            if (startAngle == null)
                                startAngle = double.Parse(row[1]);
                            this.serie_04_PlanoFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]) - startAngle);
                        }
                        this.Dispatcher.Invoke(() => { this.txt_frontInitialAngle_4.Text = startAngle?.ToString("N0") + "°"; });
                    }
                    // Second reader for the sagittal column; the frontal reader is already
                    // disposed by the time this one opens.
                    using (var reader = new CsvFileReader(csvExercisePath_Equilibrio_Sedentación_2))
                    {
                        CsvRow row = new CsvRow();
                        reader.ReadRow(row);
                        double? startAngle = null;
                        while (reader.ReadRow(row))
                        {
                            if (startAngle == null)
                                startAngle = double.Parse(row[2]);
                            this.serie_04_PlanoSagital.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]) - startAngle);
                        }
                        this.Dispatcher.Invoke(() => { this.txt_sagitalInitialAngle_4.Text = startAngle?.ToString("N0") + "°"; });
                    }




                }

                #endregion
            }
            catch (Exception) { }

            try
            {
                #region Charts of Exercise 5

                // The block runs if either the full recording or any single part file exists, so
                // the series get styled even when only some parts are present. Which source
                // actually fills them is decided further down.
                if (File.Exists(csvExercisePath_Abdución_Hombro_Der) || File.Exists(csvExercisePath_Abdución_Hombro_Der_Part1) ||
                    File.Exists(csvExercisePath_Abdución_Hombro_Der_Part2) || File.Exists(csvExercisePath_Abdución_Hombro_Der_Part3) ||
                    File.Exists(csvExercisePath_Abdución_Hombro_Der_Part4))
                {
                    #region Series p1

                    // Phase 1 series: five curves per phase, with frontal in blue, horizontal in
                    // red, elbow in green and the two forearm curves in light blue and pink. The
                    // same color scheme repeats for phases 2 to 4, so matching curves look alike
                    // across the four phase charts.
                    this.serie_05_AnguloFrontal_p1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_05_AnguloFrontal_p1.BorderWidth = 2;
                    this.serie_05_AnguloFrontal_p1.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_05_AnguloFrontal_p1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_05_AnguloFrontal_p1.Color = System.Drawing.Color.Blue;

                    this.serie_05_AnguloHorizontal_p1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_05_AnguloHorizontal_p1.BorderWidth = 2;
                    this.serie_05_AnguloHorizontal_p1.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_05_AnguloHorizontal_p1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_05_AnguloHorizontal_p1.Color = System.Drawing.Color.Red;

                    this.serie_05_AnguloCodo_p1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_05_AnguloCodo_p1.BorderWidth = 2;
                    this.serie_05_AnguloCodo_p1.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_05_AnguloCodo_p1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_05_AnguloCodo_p1.Color = System.Drawing.Color.Green;

                    this.serie_05_AntebrazoFrontalCodo_p1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_05_AntebrazoFrontalCodo_p1.BorderWidth = 2;
                    this.serie_05_AntebrazoFrontalCodo_p1.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_05_AntebrazoFrontalCodo_p1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_05_AntebrazoFrontalCodo_p1.Color = System.Drawing.Color.LightBlue;

                    this.serie_05_AntebrazoHorizontalCodo_p1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_05_AntebrazoHorizontalCodo_p1.BorderWidth = 2;
                    this.serie_05_AntebrazoHorizontalCodo_p1.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_05_AntebrazoHorizontalCodo_p1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_05_AntebrazoHorizontalCodo_p1.Color = System.Drawing.Color.Pink;

                    #endregion

                    #region Series p2

                    // Phase 2 series, styled exactly like phase 1.
                    this.serie_06_AnguloFrontal_p2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_06_AnguloFrontal_p2.BorderWidth = 2;
                    this.serie_06_AnguloFrontal_p2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_06_AnguloFrontal_p2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_06_AnguloFrontal_p2.Color = System.Drawing.Color.Blue;

                    this.serie_06_AnguloHorizontal_p2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_06_AnguloHorizontal_p2.BorderWidth = 2;
                    this.serie_06_AnguloHorizontal_p2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_06_AnguloHorizontal_p2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_06_AnguloHorizontal_p2.Color = System.Drawing.Color.Red;

                    this.serie_06_AnguloCodo_p2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_06_AnguloCodo_p2.BorderWidth = 2;
                    this.serie_06_AnguloCodo_p2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_06_AnguloCodo_p2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_06_AnguloCodo_p2.Color = System.Drawing.Color.Green;

                    this.serie_06_AntebrazoFrontalCodo_p2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_06_AntebrazoFrontalCodo_p2.BorderWidth = 2;
                    this.serie_06_AntebrazoFrontalCodo_p2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_06_AntebrazoFrontalCodo_p2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_06_AntebrazoFrontalCodo_p2.Color = System.Drawing.Color.LightBlue;

                    this.serie_06_AntebrazoHorizontalCodo_p2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_06_AntebrazoHorizontalCodo_p2.BorderWidth = 2;
                    this.serie_06_AntebrazoHorizontalCodo_p2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_06_AntebrazoHorizontalCodo_p2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_06_AntebrazoHorizontalCodo_p2.Color = System.Drawing.Color.Pink;

                    #endregion

                    #region Series p3

                    // Phase 3 series, styled exactly like phase 1.
                    this.serie_07_AnguloFrontal_p3.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_07_AnguloFrontal_p3.BorderWidth = 2;
                    this.serie_07_AnguloFrontal_p3.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_07_AnguloFrontal_p3.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_07_AnguloFrontal_p3.Color = System.Drawing.Color.Blue;

                    this.serie_07_AnguloHorizontal_p3.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_07_AnguloHorizontal_p3.BorderWidth = 2;
                    this.serie_07_AnguloHorizontal_p3.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_07_AnguloHorizontal_p3.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_07_AnguloHorizontal_p3.Color = System.Drawing.Color.Red;

                    this.serie_07_AnguloCodo_p3.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_07_AnguloCodo_p3.BorderWidth = 2;
                    this.serie_07_AnguloCodo_p3.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_07_AnguloCodo_p3.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_07_AnguloCodo_p3.Color = System.Drawing.Color.Green;

                    this.serie_07_AntebrazoFrontalCodo_p3.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_07_AntebrazoFrontalCodo_p3.BorderWidth = 2;
                    this.serie_07_AntebrazoFrontalCodo_p3.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_07_AntebrazoFrontalCodo_p3.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_07_AntebrazoFrontalCodo_p3.Color = System.Drawing.Color.LightBlue;

                    this.serie_07_AntebrazoHorizontalCodo_p3.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_07_AntebrazoHorizontalCodo_p3.BorderWidth = 2;
                    this.serie_07_AntebrazoHorizontalCodo_p3.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_07_AntebrazoHorizontalCodo_p3.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_07_AntebrazoHorizontalCodo_p3.Color = System.Drawing.Color.Pink;

                    #endregion

                    #region Series p4

                    // Phase 4 series, styled exactly like phase 1.
                    this.serie_08_AnguloFrontal_p4.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_08_AnguloFrontal_p4.BorderWidth = 2;
                    this.serie_08_AnguloFrontal_p4.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_08_AnguloFrontal_p4.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_08_AnguloFrontal_p4.Color = System.Drawing.Color.Blue;

                    this.serie_08_AnguloHorizontal_p4.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_08_AnguloHorizontal_p4.BorderWidth = 2;
                    this.serie_08_AnguloHorizontal_p4.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_08_AnguloHorizontal_p4.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_08_AnguloHorizontal_p4.Color = System.Drawing.Color.Red;

                    this.serie_08_AnguloCodo_p4.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_08_AnguloCodo_p4.BorderWidth = 2;
                    this.serie_08_AnguloCodo_p4.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_08_AnguloCodo_p4.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_08_AnguloCodo_p4.Color = System.Drawing.Color.Green;

                    this.serie_08_AntebrazoFrontalCodo_p4.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_08_AntebrazoFrontalCodo_p4.BorderWidth = 2;
                    this.serie_08_AntebrazoFrontalCodo_p4.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_08_AntebrazoFrontalCodo_p4.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_08_AntebrazoFrontalCodo_p4.Color = System.Drawing.Color.LightBlue;

                    this.serie_08_AntebrazoHorizontalCodo_p4.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_08_AntebrazoHorizontalCodo_p4.BorderWidth = 2;
                    this.serie_08_AntebrazoHorizontalCodo_p4.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_08_AntebrazoHorizontalCodo_p4.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_08_AntebrazoHorizontalCodo_p4.Color = System.Drawing.Color.Pink;

                    #endregion

                    #region Auxiliar variables

                    // Stays false unless the full recording is read to the end. Once it is true,
                    // the part-file loaders below are skipped, so no phase receives points from
                    // both sources.
                    bool loadedFromFullFile = false;
                    // The full recording is used only when it exists and at least one of the four
                    // part files is missing. When all four parts exist, they win, even though the
                    // full file is also on disk.
                    if (File.Exists(csvExercisePath_Abdución_Hombro_Der))
                    {
                        if (!File.Exists(csvExercisePath_Abdución_Hombro_Der_Part1) || !File.Exists(csvExercisePath_Abdución_Hombro_Der_Part2) ||
                            !File.Exists(csvExercisePath_Abdución_Hombro_Der_Part3) || !File.Exists(csvExercisePath_Abdución_Hombro_Der_Part4))
                        {
                            // Each of the three boundaries stays 0 when the score file is missing
                            // or unreadable, or when its cell is "-". A zero boundary is treated
                            // below as "no limit", which sends every remaining row into the
                            // earliest phase still open.
                            long scoreTime = 0; // Time in frame of bar score
                            long initialTime = 0; // Time in frame of the exercise start
                            long finalTime = 0; // Time in frame of the exercise end
                            // This inner catch covers only reading and parsing the score file. If
                            // it fails partway, any boundaries parsed before the failure are kept,
                            // the rest stay 0, and the full recording is still loaded.
                            try
                            {
                                // The score file sits in this exercise's content folder, indexed
                                // by the exercise-number value cast to int, under a fixed file
                                // name.
                                string repPath = System.IO.Path.Combine(folderCoursePath_Content[(int)exerciseNumber_Abdución_Hombro_Der], "AbduciónHombro_Der_score.csv");
                                string strInitialTime = null; // String corresponding to the timeStamp in wich start the exercise
                                string strInitialVideo = null; // String corresponding to the video timeStamp in wich start the exercise
                                string strFinalTime = null; // String corresponding to the timeStamp in wich finish the exercise

                                // Scans the whole score file after skipping its header. If several
                                // rows start with "InitialTime", the last one's values are kept,
                                // because later matches overwrite earlier ones.
                                using (var reader = new CsvFileReader(repPath))
                                {
                                    CsvRow row = new CsvRow();


                                    reader.ReadRow(row);
                                    while (reader.ReadRow(row))
                                    {
                                        // Columns 2, 3 and 4 of the matching row give the first,
                                        // second and third phase boundaries, in that order.
                                        if (row[0] == "InitialTime")
                                        {
                                            strInitialTime = row[2];
                                            strInitialVideo = row[3];
                                            strFinalTime = row[4];
                                        }
                                    }
                                }
                                // A timestamp has the form "m:s.d". The minutes and seconds are
                                // converted to milliseconds, the digits after the dot are added as
                                // a plain count, and the total is multiplied by 0.03 and truncated
                                // to a long.
                                if (strInitialTime != null && strInitialTime != "-")
                                {
                                    // Worked example: "01:02.500" gives min 1, sec 2 and dec 500,
                                    // so 60000 + 2000 + 500 = 62500, and 62500 × 0.03 = 1875. A
                                    // value with no dot throws on the index [1] and falls into the
                                    // catch.
                                    int min = int.Parse(strInitialTime.Split(':')[0]);
                                    int sec = int.Parse(strInitialTime.Split(':')[1].Split('.')[0]);
                                    int dec = int.Parse(strInitialTime.Split(':')[1].Split('.')[1]);
                                    // Initial Time calculated in Frame
                                    initialTime = (long)(0.03 * ((min * 60 * 1000) + (sec * 1000) + (dec)));
                                }
                                // Column 3 sets the second boundary with the same conversion:
                                // "01:20.000" gives 80000 × 0.03 = 2400.
                                if (strInitialVideo != null && strInitialVideo != "-")
                                {
                                    int min = int.Parse(strInitialVideo.Split(':')[0]);
                                    int sec = int.Parse(strInitialVideo.Split(':')[1].Split('.')[0]);
                                    int dec = int.Parse(strInitialVideo.Split(':')[1].Split('.')[1]);
                                    // Peak Time calculated in Frame
                                    scoreTime = (long)(0.03 * ((min * 60 * 1000) + (sec * 1000) + (dec)));
                                }
                                // Column 4 sets the third boundary: "01:40.000" gives 100000 ×
                                // 0.03 = 3000. Rows at or past this value go to phase 4.
                                if (strFinalTime != null && strFinalTime != "-")
                                {
                                    int min = int.Parse(strFinalTime.Split(':')[0]);
                                    int sec = int.Parse(strFinalTime.Split(':')[1].Split('.')[0]);
                                    int dec = int.Parse(strFinalTime.Split(':')[1].Split('.')[1]);
                                    // Final Time calculated in Frame
                                    finalTime = (long)(0.03 * ((min * 60 * 1000) + (sec * 1000) + (dec)));
                                }
                            }
                            catch { }

                            // A single pass sends each row to exactly one phase, based on its
                            // column 0 value compared with the three boundaries. Any exception
                            // here escapes to the block's outer catch, which leaves the flag false
                            // but also skips the part-file loaders.
                            using (var reader = new CsvFileReader(csvExercisePath_Abdución_Hombro_Der))
                            {
                                CsvRow row = new CsvRow();
                                reader.ReadRow(row);
                                // The time is declared outside the loop, so if a row's column 0
                                // fails decimal parsing, the value from the previous row is used
                                // for that row's phase choice.
                                long time = 0;

                                while (reader.ReadRow(row))
                                {
                                    // The decimal parse allows fractional times; the cast to long
                                    // truncates them, so 1874.9 becomes 1874 and falls just below
                                    // a boundary of 1875.
                                    try { time = (long)(decimal.Parse(row[0])); } catch { }
                                    // The conditions are checked in order, so the first boundary
                                    // that is 0 or still ahead of the row captures it. With
                                    // boundaries 1875, 2400 and 3000, times 1000, 2000, 2500 and
                                    // 3100 go to phases 1, 2, 3 and 4. If the first boundary is 0,
                                    // every row goes to phase 1.
                                    if (initialTime == 0 || time < initialTime)
                                    {
                                        this.serie_05_AnguloFrontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        this.serie_05_AnguloHorizontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        this.serie_05_AnguloCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        this.serie_05_AntebrazoFrontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        this.serie_05_AntebrazoHorizontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                    else if (scoreTime == 0 || time < scoreTime)
                                    {
                                        // Phase 2 gets rows at or past the first boundary and
                                        // before the second one, or every remaining row when the
                                        // second boundary is 0.
                                        this.serie_06_AnguloFrontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        this.serie_06_AnguloHorizontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        this.serie_06_AnguloCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        this.serie_06_AntebrazoFrontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        this.serie_06_AntebrazoHorizontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                    else if (finalTime == 0 || time < finalTime)
                                    {
                                        // Phase 3 gets rows at or past the second boundary and
                                        // before the third one, or all later rows when the third
                                        // boundary is 0.
                                        this.serie_07_AnguloFrontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        this.serie_07_AnguloHorizontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        this.serie_07_AnguloCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        this.serie_07_AntebrazoFrontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        this.serie_07_AntebrazoHorizontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                    else
                                    {
                                        // Phase 4 gets every row at or past all three non-zero
                                        // boundaries. It stays empty whenever any boundary is 0.
                                        this.serie_08_AnguloFrontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        this.serie_08_AnguloHorizontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        this.serie_08_AnguloCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        this.serie_08_AntebrazoFrontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        this.serie_08_AntebrazoHorizontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                }
                                // The flag is set only after the last row has been processed, so
                                // it is true exactly when the full recording was read to the end.
                                loadedFromFullFile = true;
                            }
                        }
                    }

                    // Each part file feeds its own phase directly, with no boundary logic. Missing
                    // parts leave their phase empty, and the parts are independent, so part 3
                    // still loads when part 2 is absent.
                    if (!loadedFromFullFile && File.Exists(csvExercisePath_Abdución_Hombro_Der_Part1))
                    {
                        // Part 1 uses the same column mapping as the full recording: column 0 as
                        // X, columns 1 and 2 as the frontal and horizontal angles, column 5 as the
                        // elbow, and columns 6 and 7 as the two forearm curves. Columns 3 and 4
                        // are not plotted.
                        using (var reader = new CsvFileReader(csvExercisePath_Abdución_Hombro_Der_Part1))
                        {
                            CsvRow row = new CsvRow();
                            reader.ReadRow(row);
                            while (reader.ReadRow(row))
                            {
                                this.serie_05_AnguloFrontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                this.serie_05_AnguloHorizontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                this.serie_05_AnguloCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                this.serie_05_AntebrazoFrontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                this.serie_05_AntebrazoHorizontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }
                    // Part 2 goes to the phase 2 series with the same column mapping.
                    if (!loadedFromFullFile && File.Exists(csvExercisePath_Abdución_Hombro_Der_Part2))
                    {
                        using (var reader = new CsvFileReader(csvExercisePath_Abdución_Hombro_Der_Part2))
                        {
                            CsvRow row = new CsvRow();
                            reader.ReadRow(row);
                            while (reader.ReadRow(row))
                            {
                                this.serie_06_AnguloFrontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                this.serie_06_AnguloHorizontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                this.serie_06_AnguloCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                this.serie_06_AntebrazoFrontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                this.serie_06_AntebrazoHorizontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }
                    // Part 3 goes to the phase 3 series with the same column mapping.
                    if (!loadedFromFullFile && File.Exists(csvExercisePath_Abdución_Hombro_Der_Part3))
                    {
                        using (var reader = new CsvFileReader(csvExercisePath_Abdución_Hombro_Der_Part3))
                        {
                            CsvRow row = new CsvRow();
                            reader.ReadRow(row);
                            while (reader.ReadRow(row))
                            {
                                this.serie_07_AnguloFrontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                this.serie_07_AnguloHorizontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                this.serie_07_AnguloCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                this.serie_07_AntebrazoFrontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                this.serie_07_AntebrazoHorizontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }
                    // Part 4 goes to the phase 4 series with the same column mapping.
                    if (!loadedFromFullFile && File.Exists(csvExercisePath_Abdución_Hombro_Der_Part4))
                    {
                        using (var reader = new CsvFileReader(csvExercisePath_Abdución_Hombro_Der_Part4))
                        {
                            CsvRow row = new CsvRow();
                            reader.ReadRow(row);
                            while (reader.ReadRow(row))
                            {
                                this.serie_08_AnguloFrontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                this.serie_08_AnguloHorizontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                this.serie_08_AnguloCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                this.serie_08_AntebrazoFrontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                this.serie_08_AntebrazoHorizontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }


                    #endregion
                }
                #endregion
            }
            catch (Exception) { }

            // This block mirrors the previous abduction block for the other side's recording,
            // score file and part files. It fills series 09 to 12 with the same column mapping,
            // color scheme and phase-splitting rules.
            try
            {
                #region Charts of Exercise 6

                // Runs if the full recording or any of its four parts exists. The source is chosen
                // further down, in the same way as in the previous block.
                if (File.Exists(csvExercisePath_Abdución_Hombro_Izq) || File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part1) ||
                    File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part2) || File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part3) ||
                    File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part4))
                {
                    #region Series p1

                    this.serie_09_AnguloFrontal_p1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_09_AnguloFrontal_p1.BorderWidth = 2;
                    this.serie_09_AnguloFrontal_p1.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_09_AnguloFrontal_p1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_09_AnguloFrontal_p1.Color = System.Drawing.Color.Blue;

                    this.serie_09_AnguloHorizontal_p1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_09_AnguloHorizontal_p1.BorderWidth = 2;
                    this.serie_09_AnguloHorizontal_p1.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_09_AnguloHorizontal_p1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_09_AnguloHorizontal_p1.Color = System.Drawing.Color.Red;

                    this.serie_09_AnguloCodo_p1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_09_AnguloCodo_p1.BorderWidth = 2;
                    this.serie_09_AnguloCodo_p1.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_09_AnguloCodo_p1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_09_AnguloCodo_p1.Color = System.Drawing.Color.Green;

                    this.serie_09_AntebrazoFrontalCodo_p1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_09_AntebrazoFrontalCodo_p1.BorderWidth = 2;
                    this.serie_09_AntebrazoFrontalCodo_p1.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_09_AntebrazoFrontalCodo_p1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_09_AntebrazoFrontalCodo_p1.Color = System.Drawing.Color.LightBlue;

                    this.serie_09_AntebrazoHorizontalCodo_p1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_09_AntebrazoHorizontalCodo_p1.BorderWidth = 2;
                    this.serie_09_AntebrazoHorizontalCodo_p1.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_09_AntebrazoHorizontalCodo_p1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_09_AntebrazoHorizontalCodo_p1.Color = System.Drawing.Color.Pink;

                    #endregion

                    #region Series p2

                    this.serie_10_AnguloFrontal_p2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_10_AnguloFrontal_p2.BorderWidth = 2;
                    this.serie_10_AnguloFrontal_p2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_10_AnguloFrontal_p2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_10_AnguloFrontal_p2.Color = System.Drawing.Color.Blue;

                    this.serie_10_AnguloHorizontal_p2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_10_AnguloHorizontal_p2.BorderWidth = 2;
                    this.serie_10_AnguloHorizontal_p2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_10_AnguloHorizontal_p2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_10_AnguloHorizontal_p2.Color = System.Drawing.Color.Red;

                    this.serie_10_AnguloCodo_p2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_10_AnguloCodo_p2.BorderWidth = 2;
                    this.serie_10_AnguloCodo_p2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_10_AnguloCodo_p2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_10_AnguloCodo_p2.Color = System.Drawing.Color.Green;

                    this.serie_10_AntebrazoFrontalCodo_p2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_10_AntebrazoFrontalCodo_p2.BorderWidth = 2;
                    this.serie_10_AntebrazoFrontalCodo_p2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_10_AntebrazoFrontalCodo_p2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_10_AntebrazoFrontalCodo_p2.Color = System.Drawing.Color.LightBlue;

                    this.serie_10_AntebrazoHorizontalCodo_p2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_10_AntebrazoHorizontalCodo_p2.BorderWidth = 2;
                    this.serie_10_AntebrazoHorizontalCodo_p2.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_10_AntebrazoHorizontalCodo_p2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_10_AntebrazoHorizontalCodo_p2.Color = System.Drawing.Color.Pink;

                    #endregion

                    #region Series p3

                    this.serie_11_AnguloFrontal_p3.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_11_AnguloFrontal_p3.BorderWidth = 2;
                    this.serie_11_AnguloFrontal_p3.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_11_AnguloFrontal_p3.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_11_AnguloFrontal_p3.Color = System.Drawing.Color.Blue;

                    this.serie_11_AnguloHorizontal_p3.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_11_AnguloHorizontal_p3.BorderWidth = 2;
                    this.serie_11_AnguloHorizontal_p3.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_11_AnguloHorizontal_p3.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_11_AnguloHorizontal_p3.Color = System.Drawing.Color.Red;

                    this.serie_11_AnguloCodo_p3.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_11_AnguloCodo_p3.BorderWidth = 2;
                    this.serie_11_AnguloCodo_p3.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_11_AnguloCodo_p3.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_11_AnguloCodo_p3.Color = System.Drawing.Color.Green;

                    this.serie_11_AntebrazoFrontalCodo_p3.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_11_AntebrazoFrontalCodo_p3.BorderWidth = 2;
                    this.serie_11_AntebrazoFrontalCodo_p3.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_11_AntebrazoFrontalCodo_p3.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_11_AntebrazoFrontalCodo_p3.Color = System.Drawing.Color.LightBlue;

                    this.serie_11_AntebrazoHorizontalCodo_p3.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_11_AntebrazoHorizontalCodo_p3.BorderWidth = 2;
                    this.serie_11_AntebrazoHorizontalCodo_p3.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_11_AntebrazoHorizontalCodo_p3.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_11_AntebrazoHorizontalCodo_p3.Color = System.Drawing.Color.Pink;

                    #endregion

                    #region Series p4

                    this.serie_12_AnguloFrontal_p4.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_12_AnguloFrontal_p4.BorderWidth = 2;
                    this.serie_12_AnguloFrontal_p4.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_12_AnguloFrontal_p4.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_12_AnguloFrontal_p4.Color = System.Drawing.Color.Blue;

                    this.serie_12_AnguloHorizontal_p4.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_12_AnguloHorizontal_p4.BorderWidth = 2;
                    this.serie_12_AnguloHorizontal_p4.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_12_AnguloHorizontal_p4.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_12_AnguloHorizontal_p4.Color = System.Drawing.Color.Red;

                    this.serie_12_AnguloCodo_p4.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_12_AnguloCodo_p4.BorderWidth = 2;
                    this.serie_12_AnguloCodo_p4.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_12_AnguloCodo_p4.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_12_AnguloCodo_p4.Color = System.Drawing.Color.Green;

                    this.serie_12_AntebrazoFrontalCodo_p4.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_12_AntebrazoFrontalCodo_p4.BorderWidth = 2;
                    this.serie_12_AntebrazoFrontalCodo_p4.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_12_AntebrazoFrontalCodo_p4.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_12_AntebrazoFrontalCodo_p4.Color = System.Drawing.Color.LightBlue;

                    this.serie_12_AntebrazoHorizontalCodo_p4.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_12_AntebrazoHorizontalCodo_p4.BorderWidth = 2;
                    this.serie_12_AntebrazoHorizontalCodo_p4.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_12_AntebrazoHorizontalCodo_p4.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_12_AntebrazoHorizontalCodo_p4.Color = System.Drawing.Color.Pink;

                    #endregion

                    #region Auxiliar variables

                    // Has its own flag, scoped to this block, so the choice made for the previous
                    // exercise has no effect here.
                    bool loadedFromFullFile = false;
                    if (File.Exists(csvExercisePath_Abdución_Hombro_Izq))
                    {
                        // The full recording is preferred only while at least one of the four
                        // parts is missing; with all four parts present, they are loaded instead.
                        if (!File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part1) || !File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part2) ||
                            !File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part3) || !File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part4))
                        {
                            long scoreTime = 0; // Time in frame of bar score
                            long initialTime = 0; // Time in frame of the exercise start
                            long finalTime = 0; // Time in frame of the exercise end
                            try
                            {
                                // Reads the score file in this exercise's own content folder,
                                // indexed by its own exercise number.
                                string repPath = System.IO.Path.Combine(folderCoursePath_Content[(int)exerciseNumber_Abdución_Hombro_Izq], "AbduciónHombro_Izq_score.csv");
                                string strInitialTime = null; // String corresponding to the timeStamp in wich start the exercise
                                string strInitialVideo = null; // String corresponding to the video timeStamp in wich start the exercise
                                string strFinalTime = null; // String corresponding to the timeStamp in wich finish the exercise

                                using (var reader = new CsvFileReader(repPath))
                                {
                                    CsvRow row = new CsvRow();


                                    reader.ReadRow(row);
                                    while (reader.ReadRow(row))
                                    {
                                        if (row[0] == "InitialTime")
                                        {
                                            strInitialTime = row[2];
                                            strInitialVideo = row[3];
                                            strFinalTime = row[4];
                                        }
                                    }
                                }
                                // Same "m:s.d" conversion as before: "00:45.250" gives 45000 + 250
                                // = 45250 ms, and 45250 × 0.03 = 1357.5, which truncates to 1357.
                                if (strInitialTime != null && strInitialTime != "-")
                                {
                                    int min = int.Parse(strInitialTime.Split(':')[0]);
                                    int sec = int.Parse(strInitialTime.Split(':')[1].Split('.')[0]);
                                    int dec = int.Parse(strInitialTime.Split(':')[1].Split('.')[1]);
                                    // Initial Time calculated in Frame
                                    initialTime = (long)(0.03 * ((min * 60 * 1000) + (sec * 1000) + (dec)));
                                }
                                if (strInitialVideo != null && strInitialVideo != "-")
                                {
                                    int min = int.Parse(strInitialVideo.Split(':')[0]);
                                    int sec = int.Parse(strInitialVideo.Split(':')[1].Split('.')[0]);
                                    int dec = int.Parse(strInitialVideo.Split(':')[1].Split('.')[1]);
                                    // Peak Time calculated in Frame
                                    scoreTime = (long)(0.03 * ((min * 60 * 1000) + (sec * 1000) + (dec)));
                                }
                                if (strFinalTime != null && strFinalTime != "-")
                                {
                                    int min = int.Parse(strFinalTime.Split(':')[0]);
                                    int sec = int.Parse(strFinalTime.Split(':')[1].Split('.')[0]);
                                    int dec = int.Parse(strFinalTime.Split(':')[1].Split('.')[1]);
                                    // Final Time calculated in Frame
                                    finalTime = (long)(0.03 * ((min * 60 * 1000) + (sec * 1000) + (dec)));
                                }
                            }
                            catch { }

                            using (var reader = new CsvFileReader(csvExercisePath_Abdución_Hombro_Izq))
                            {
                                CsvRow row = new CsvRow();
                                reader.ReadRow(row);
                                long time = 0;

                                while (reader.ReadRow(row))
                                {
                                    // Column 0 is truncated to a whole number for the comparison;
                                    // if it cannot be parsed, the previous row's time is kept.
                                    try { time = (long)(decimal.Parse(row[0])); } catch { }
                                    // Same ordered cascade as in the previous block: the first
                                    // boundary that is 0 or still ahead of the row decides its
                                    // phase.
                                    if (initialTime == 0 || time < initialTime)
                                    {
                                        this.serie_09_AnguloFrontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        this.serie_09_AnguloHorizontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        this.serie_09_AnguloCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        this.serie_09_AntebrazoFrontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        this.serie_09_AntebrazoHorizontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                    else if (scoreTime == 0 || time < scoreTime)
                                    {
                                        this.serie_10_AnguloFrontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        this.serie_10_AnguloHorizontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        this.serie_10_AnguloCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        this.serie_10_AntebrazoFrontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        this.serie_10_AntebrazoHorizontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                    else if (finalTime == 0 || time < finalTime)
                                    {
                                        this.serie_11_AnguloFrontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        this.serie_11_AnguloHorizontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        this.serie_11_AnguloCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        this.serie_11_AntebrazoFrontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        this.serie_11_AntebrazoHorizontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                    else
                                    {
                                        this.serie_12_AnguloFrontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                        this.serie_12_AnguloHorizontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                        this.serie_12_AnguloCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                        this.serie_12_AntebrazoFrontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                        this.serie_12_AntebrazoHorizontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                                    }
                                }
                                // Set only after the last row is processed, so the part-file
                                // loaders below run only when the full recording was not read to
                                // the end.
                                loadedFromFullFile = true;
                            }
                        }
                    }

                    // Fallback per-phase loading: each existing part file fills its own phase
                    // series directly.
                    if (!loadedFromFullFile && File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part1))
                    {
                        using (var reader = new CsvFileReader(csvExercisePath_Abdución_Hombro_Izq_Part1))
                        {
                            CsvRow row = new CsvRow();
                            reader.ReadRow(row);
                            while (reader.ReadRow(row))
                            {
                                this.serie_09_AnguloFrontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                this.serie_09_AnguloHorizontal_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                this.serie_09_AnguloCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                this.serie_09_AntebrazoFrontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                this.serie_09_AntebrazoHorizontalCodo_p1.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }
                    // Part 2 goes to the phase 2 series with the same column mapping.
                    if (!loadedFromFullFile && File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part2))
                    {
                        using (var reader = new CsvFileReader(csvExercisePath_Abdución_Hombro_Izq_Part2))
                        {
                            CsvRow row = new CsvRow();
                            reader.ReadRow(row);
                            while (reader.ReadRow(row))
                            {
                                this.serie_10_AnguloFrontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                this.serie_10_AnguloHorizontal_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                this.serie_10_AnguloCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                this.serie_10_AntebrazoFrontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                this.serie_10_AntebrazoHorizontalCodo_p2.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }
                    // Part 3 goes to the phase 3 series with the same column mapping.
                    if (!loadedFromFullFile && File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part3))
                    {
                        using (var reader = new CsvFileReader(csvExercisePath_Abdución_Hombro_Izq_Part3))
                        {
                            CsvRow row = new CsvRow();
                            reader.ReadRow(row);
                            while (reader.ReadRow(row))
                            {
                                this.serie_11_AnguloFrontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                this.serie_11_AnguloHorizontal_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                this.serie_11_AnguloCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                this.serie_11_AntebrazoFrontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                this.serie_11_AntebrazoHorizontalCodo_p3.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }
                    // Part 4 goes to the phase 4 series with the same column mapping.
                    if (!loadedFromFullFile && File.Exists(csvExercisePath_Abdución_Hombro_Izq_Part4))
                    {
                        using (var reader = new CsvFileReader(csvExercisePath_Abdución_Hombro_Izq_Part4))
                        {
                            CsvRow row = new CsvRow();
                            reader.ReadRow(row);
                            while (reader.ReadRow(row))
                            {
                                this.serie_12_AnguloFrontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                                this.serie_12_AnguloHorizontal_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                                this.serie_12_AnguloCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                                this.serie_12_AntebrazoFrontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[6]));
                                this.serie_12_AntebrazoHorizontalCodo_p4.Points.AddXY(double.Parse(row[0]), double.Parse(row[7]));
                            }
                        }
                    }

                    #endregion
                }

                #endregion
            }
            catch (Exception) { }

            try
            {
                #region Charts of Exercise 7

                // This flexion recording is plotted as read, with no baseline and no phase split,
                // as three curves: columns 1, 2 and 5 against column 0.
                if (File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_90))
                {
                    #region Series 90ª

                    this.serie_13_90_AnguloFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_13_90_AnguloFrontal.BorderWidth = 2;
                    this.serie_13_90_AnguloFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_13_90_AnguloFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_13_90_AnguloFrontal.Color = System.Drawing.Color.Blue;

                    this.serie_13_90_AnguloHorizontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_13_90_AnguloHorizontal.BorderWidth = 2;
                    this.serie_13_90_AnguloHorizontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_13_90_AnguloHorizontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_13_90_AnguloHorizontal.Color = System.Drawing.Color.Red;

                    this.serie_13_90_AnguloCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_13_90_AnguloCodo.BorderWidth = 2;
                    this.serie_13_90_AnguloCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_13_90_AnguloCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_13_90_AnguloCodo.Color = System.Drawing.Color.Green;

                    // The header row is skipped, then each data row adds one point to each of the
                    // three series.
                    using (var reader = new CsvFileReader(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_90))
                    {
                        CsvRow row = new CsvRow();
                        reader.ReadRow(row);
                        while (reader.ReadRow(row))
                        {
                            // Raw angles are used here, so the chart shows the angles exactly as
                            // recorded rather than as changes from the first sample.
                            this.serie_13_90_AnguloFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                            this.serie_13_90_AnguloHorizontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                            this.serie_13_90_AnguloCodo.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                        }
                    }

                    #endregion

                }
                #endregion
            }
            catch (Exception) { }

            // The 180-degree variant has its own try block, so a bad or missing file for one
            // variant does not stop the other from loading.
            try
            {
                #region Charts of Exercise 7

                // Same three-curve loading as the 90-degree variant, into the 180-degree series.
                if (File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_180))
                {
                    #region Series 180ª

                    this.serie_13_180_AnguloFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_13_180_AnguloFrontal.BorderWidth = 2;
                    this.serie_13_180_AnguloFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_13_180_AnguloFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_13_180_AnguloFrontal.Color = System.Drawing.Color.Blue;

                    this.serie_13_180_AnguloHorizontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_13_180_AnguloHorizontal.BorderWidth = 2;
                    this.serie_13_180_AnguloHorizontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_13_180_AnguloHorizontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_13_180_AnguloHorizontal.Color = System.Drawing.Color.Red;

                    this.serie_13_180_AnguloCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_13_180_AnguloCodo.BorderWidth = 2;
                    this.serie_13_180_AnguloCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_13_180_AnguloCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_13_180_AnguloCodo.Color = System.Drawing.Color.Green;

                    using (var reader = new CsvFileReader(csvExercisePath_FlugMeyer_Flexión_Hombro_Der_180))
                    {
                        CsvRow row = new CsvRow();
                        reader.ReadRow(row);
                        while (reader.ReadRow(row))
                        {
                            this.serie_13_180_AnguloFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                            this.serie_13_180_AnguloHorizontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                            this.serie_13_180_AnguloCodo.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                        }
                    }

                    #endregion

                }
                #endregion
            }
            catch (Exception) { }

            // Other-side flexion at 90 degrees, loaded in the same way into the series 14 set.
            try
            {
                #region Charts of Exercise 8

                if (File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_90))
                {
                    #region Series 90ª

                    this.serie_14_90_AnguloFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_14_90_AnguloFrontal.BorderWidth = 2;
                    this.serie_14_90_AnguloFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_14_90_AnguloFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_14_90_AnguloFrontal.Color = System.Drawing.Color.Blue;

                    this.serie_14_90_AnguloHorizontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_14_90_AnguloHorizontal.BorderWidth = 2;
                    this.serie_14_90_AnguloHorizontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_14_90_AnguloHorizontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_14_90_AnguloHorizontal.Color = System.Drawing.Color.Red;

                    this.serie_14_90_AnguloCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_14_90_AnguloCodo.BorderWidth = 2;
                    this.serie_14_90_AnguloCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_14_90_AnguloCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_14_90_AnguloCodo.Color = System.Drawing.Color.Green;

                    // The header row is skipped; columns 1, 2 and 5 become the frontal, horizontal
                    // and elbow curves.
                    using (var reader = new CsvFileReader(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_90))
                    {
                        CsvRow row = new CsvRow();
                        reader.ReadRow(row);
                        while (reader.ReadRow(row))
                        {
                            this.serie_14_90_AnguloFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                            this.serie_14_90_AnguloHorizontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                            this.serie_14_90_AnguloCodo.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                        }
                    }

                    #endregion

                }
                #endregion
            }
            catch (Exception) { }

            // Other-side flexion at 180 degrees, in its own try block, loaded the same way.
            try
            {
                #region Charts of Exercise 8

                if (File.Exists(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_180))
                {
                    #region Series 180ª

                    this.serie_14_180_AnguloFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_14_180_AnguloFrontal.BorderWidth = 2;
                    this.serie_14_180_AnguloFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_14_180_AnguloFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_14_180_AnguloFrontal.Color = System.Drawing.Color.Blue;

                    this.serie_14_180_AnguloHorizontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_14_180_AnguloHorizontal.BorderWidth = 2;
                    this.serie_14_180_AnguloHorizontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_14_180_AnguloHorizontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_14_180_AnguloHorizontal.Color = System.Drawing.Color.Red;

                    this.serie_14_180_AnguloCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_14_180_AnguloCodo.BorderWidth = 2;
                    this.serie_14_180_AnguloCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_14_180_AnguloCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_14_180_AnguloCodo.Color = System.Drawing.Color.Green;

                    // The header row is skipped; columns 1, 2 and 5 are plotted against column 0
                    // as read.
                    using (var reader = new CsvFileReader(csvExercisePath_FlugMeyer_Flexión_Hombro_Izq_180))
                    {
                        CsvRow row = new CsvRow();
                        reader.ReadRow(row);
                        while (reader.ReadRow(row))
                        {
                            this.serie_14_180_AnguloFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                            this.serie_14_180_AnguloHorizontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                            this.serie_14_180_AnguloCodo.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                        }
                    }

                    #endregion

                }
                #endregion
            }
            catch (Exception) { }

            // This recording uses the same three-column, raw-angle loading as the flexion blocks,
            // into the series 15 set.
            try
            {
                #region Charts of Exercise 9

                if (File.Exists(csvExercisePath_FlugMeyer_Teléfono_Der))
                {
                    #region Series p1

                    this.serie_15_AnguloFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_15_AnguloFrontal.BorderWidth = 2;
                    this.serie_15_AnguloFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_15_AnguloFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_15_AnguloFrontal.Color = System.Drawing.Color.Blue;

                    this.serie_15_AnguloHorizontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_15_AnguloHorizontal.BorderWidth = 2;
                    this.serie_15_AnguloHorizontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_15_AnguloHorizontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_15_AnguloHorizontal.Color = System.Drawing.Color.Red;

                    this.serie_15_AnguloCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_15_AnguloCodo.BorderWidth = 2;
                    this.serie_15_AnguloCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_15_AnguloCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_15_AnguloCodo.Color = System.Drawing.Color.Green;

                    // The header row is skipped; each data row adds one point to each of the three
                    // series.
                    using (var reader = new CsvFileReader(csvExercisePath_FlugMeyer_Teléfono_Der))
                    {
                        CsvRow row = new CsvRow();
                        reader.ReadRow(row);
                        while (reader.ReadRow(row))
                        {
                            this.serie_15_AnguloFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                            this.serie_15_AnguloHorizontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                            this.serie_15_AnguloCodo.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                        }
                    }

                    #endregion

                }
                #endregion
            }
            catch (Exception) { }

            // This is the last block. Its try keeps a parse failure from leaving the method with
            // an exception, like all the blocks before it.
            try
            {
                #region Charts of Exercise 10

                // Same three-column, raw-angle loading for the other side's recording, into the
                // series 16 set.
                if (File.Exists(csvExercisePath_FlugMeyer_Teléfono_Izq))
                {
                    #region Series p1

                    this.serie_16_AnguloFrontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_16_AnguloFrontal.BorderWidth = 2;
                    this.serie_16_AnguloFrontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_16_AnguloFrontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_16_AnguloFrontal.Color = System.Drawing.Color.Blue;

                    this.serie_16_AnguloHorizontal.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_16_AnguloHorizontal.BorderWidth = 2;
                    this.serie_16_AnguloHorizontal.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_16_AnguloHorizontal.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_16_AnguloHorizontal.Color = System.Drawing.Color.Red;

                    this.serie_16_AnguloCodo.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    this.serie_16_AnguloCodo.BorderWidth = 2;
                    this.serie_16_AnguloCodo.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
                    this.serie_16_AnguloCodo.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
                    this.serie_16_AnguloCodo.Color = System.Drawing.Color.Green;

                    using (var reader = new CsvFileReader(csvExercisePath_FlugMeyer_Teléfono_Izq))
                    {
                        CsvRow row = new CsvRow();
                        reader.ReadRow(row);
                        while (reader.ReadRow(row))
                        {
                            // Columns 1, 2 and 5 are plotted against column 0; any other columns
                            // in the row are ignored.
                            this.serie_16_AnguloFrontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[1]));
                            this.serie_16_AnguloHorizontal.Points.AddXY(double.Parse(row[0]), double.Parse(row[2]));
                            this.serie_16_AnguloCodo.Points.AddXY(double.Parse(row[0]), double.Parse(row[5]));
                        }
                    }

                    #endregion

                }

                #endregion
            }
            catch (Exception) { }
        }
    }
}
