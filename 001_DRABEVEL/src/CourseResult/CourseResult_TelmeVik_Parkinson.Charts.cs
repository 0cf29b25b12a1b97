/*
 * Sets up the axes and data series of the window's charts, which are Windows Forms charting
 * controls. Get_ChartInfo first calls LoadChartInfo on the calling thread. It then runs one
 * synchronous delegate on the window's dispatcher that gives each chart a single "ChartArea1",
 * sets its axis titles, ranges, intervals and label styles, and adds series objects held as fields
 * of this partial class. Most charts share one angle layout, and three of them differ. Chart2 adds
 * a secondary reach axis, chart3 uses small fonts, and chart1 and chart3 use a signed angle range.
 * Any exception is logged and not rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NAudio.Wave;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Xml.Serialization;
using System.Windows.Forms.DataVisualization.Charting;

namespace DRABEVEL.CourseResult
{
    public partial class CourseResult_TelmeVik_Parkinson : Window
    {
        /// <summary>
        /// Must run once per window: the chart areas and series it adds must have unique names in
        /// each chart's collection, so a second call would throw at the first ChartAreas.Add and
        /// stop in the catch below.
        /// </summary>
        private void Get_ChartInfo() 
        {
            // Any exception that reaches this catch is logged and swallowed. Setup stops where it
            // failed, so charts set up earlier keep their settings and later ones stay empty.
            try
            {
                // Runs on the calling thread and finishes before any chart is touched. Its work is
                // therefore done before the series are attached below.
                LoadChartInfo();
                // Invoke is synchronous: the caller waits until every chart below is configured on
                // the dispatcher's thread, which owns the chart controls.
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    //chart1.
                    chart1.ChartAreas.Add("ChartArea1");
                    // Chart1 plots signed angles: with limits -40 and 40 and interval 10 the Y
                    // labels are -40, -30, …, 0, …, 40, nine in all.
                    chart1.ChartAreas[0].AxisY.Title = "Ángulo";
                    chart1.ChartAreas[0].AxisY.Interval = 10;
                    chart1.ChartAreas[0].AxisY.Minimum =-40;
                    chart1.ChartAreas[0].AxisY.Maximum = 40;
                    chart1.ChartAreas[0].AxisX.Title = "Tiempo(s)";
                    // The X axis starts at 0 seconds with a label every second, and no maximum is
                    // set here.
                    chart1.ChartAreas[0].AxisX.Minimum = 0;
                    chart1.ChartAreas[0].AxisX.Interval = 1;
                    // Auto-fit off stops the chart from choosing its own label angle and font, so
                    // the -90 rotation below is kept and second labels stay vertical.
                    chart1.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart1.ChartAreas[0].AxisX.LabelStyle.Angle = -90;

                    // Both series share the single chart area, so they are drawn over each other
                    // on the same axes.
                    chart1.Series.Add(serie_01_PlanoFrontal);
                    chart1.Series.Add(serie_01_PlanoSagital);

                    //chart2.
                    chart2.ChartAreas.Add("ChartArea1");
                    chart2.ChartAreas[0].AxisY.Title = "Ángulo";
                    // With limits -10 and 110 and interval 20 the primary labels are -10, 10, 30,
                    // 50, 70, 90, 110, seven values. The range reaches slightly past 0 and 100.
                    chart2.ChartAreas[0].AxisY.Interval = 20;
                    chart2.ChartAreas[0].AxisY.Minimum = -10;
                    chart2.ChartAreas[0].AxisY.Maximum = 110;

                    // Enables the right-hand axis for reach in cm: 0 to 60 by 10 gives seven
                    // labels, independent of the angle scale on the left.
                    chart2.ChartAreas[0].AxisY2.Enabled = AxisEnabled.True;
                    chart2.ChartAreas[0].AxisY2.Title = "Alcance(cm)";
                    chart2.ChartAreas[0].AxisY2.Interval = 10;
                    chart2.ChartAreas[0].AxisY2.Minimum = 0;
                    chart2.ChartAreas[0].AxisY2.Maximum = 60;
                    chart2.ChartAreas[0].AxisX.Title = "Tiempo(s)";
                    chart2.ChartAreas[0].AxisX.Minimum = 0;
                    chart2.ChartAreas[0].AxisX.Interval = 1;
                    chart2.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart2.ChartAreas[0].AxisX.LabelStyle.Angle = -90;
                    chart2.Series.Add(serie_02_ReachCm);
                    chart2.Series.Add(serie_02_ShoulderFlexion);
                    chart2.Series.Add(serie_02_TrunkSagittal);

                    // Index 0 is serie_02_ReachCm only because it was added first. Reordering the
                    // Adds above would move a different series onto the cm axis.
                    chart2.Series[0].YAxisType = AxisType.Secondary;
                    // Custom attribute given as a string: the width in pixels of each point, for
                    // chart types that draw columns or bars.
                    chart2.Series[0]["PixelPointWidth"] = "5";

                    //// Chart3
                    chart3.ChartAreas.Add("ChartArea1");
                    // Unlike the other charts, chart3 sets 7-point Trebuchet MS fonts for both
                    // axis titles and labels. It does not rotate the X labels, so they stay
                    // horizontal.
                    chart3.ChartAreas[0].AxisY.TitleFont = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                    chart3.ChartAreas[0].AxisY.Title = "Ángulo";
                    chart3.ChartAreas[0].AxisY.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                    chart3.ChartAreas[0].AxisY.Interval = 10;
                    chart3.ChartAreas[0].AxisY.Minimum = -40;
                    chart3.ChartAreas[0].AxisY.Maximum = 40;
                    // Auto-fit off keeps the 7-point label font instead of letting the chart
                    // resize the labels.
                    chart3.ChartAreas[0].AxisY.IsLabelAutoFit = false;
                    chart3.ChartAreas[0].AxisX.TitleFont = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                    chart3.ChartAreas[0].AxisX.Title = "Tiempo(s)";
                    chart3.ChartAreas[0].AxisX.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 7, System.Drawing.FontStyle.Regular);
                    chart3.ChartAreas[0].AxisX.Minimum = 0;
                    chart3.ChartAreas[0].AxisX.Interval = 1;
                    chart3.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    // Uses the same signed -40 to 40 range as chart1, but for the serie_03 pair.
                    chart3.Series.Add(serie_03_PlanoFrontal);
                    chart3.Series.Add(serie_03_PlanoSagital);

                    // The remaining charts share one layout for angles: 0 to 180 in steps of 15
                    // gives 13 labels (0, 15, …, 180), with second labels rotated to vertical.
                    chart13.ChartAreas.Add("ChartArea1");
                    chart13.ChartAreas[0].AxisY.Title = "Ángulo";
                    chart13.ChartAreas[0].AxisY.Interval = 15;
                    chart13.ChartAreas[0].AxisY.Minimum = 0;
                    chart13.ChartAreas[0].AxisY.Maximum = 180;
                    chart13.ChartAreas[0].AxisX.Title = "Tiempo(s)";
                    chart13.ChartAreas[0].AxisX.Minimum = 0;
                    chart13.ChartAreas[0].AxisX.Interval = 1;
                    chart13.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart13.ChartAreas[0].AxisX.LabelStyle.Angle = -90;
                    chart13.Series.Add(serie_13_90_AnguloFrontal);
                    chart13.Series.Add(serie_13_90_AnguloCodo);

                    chart14.ChartAreas.Add("ChartArea1");
                    chart14.ChartAreas[0].AxisY.Title = "Ángulo";
                    chart14.ChartAreas[0].AxisY.Interval = 15;
                    chart14.ChartAreas[0].AxisY.Minimum = 0;
                    chart14.ChartAreas[0].AxisY.Maximum = 180;
                    chart14.ChartAreas[0].AxisX.Title = "Tiempo(s)";
                    chart14.ChartAreas[0].AxisX.Minimum = 0;
                    chart14.ChartAreas[0].AxisX.Interval = 1;
                    chart14.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart14.ChartAreas[0].AxisX.LabelStyle.Angle = -90;
                    // Chart14 takes the serie_13_180 pair, not a serie_14 pair. Chart numbers and
                    // series numbers do not line up, so match them by these Adds.
                    chart14.Series.Add(serie_13_180_AnguloFrontal);
                    chart14.Series.Add(serie_13_180_AnguloCodo);

                    chart13_2.ChartAreas.Add("ChartArea1");
                    chart13_2.ChartAreas[0].AxisY.Title = "Ángulo";
                    chart13_2.ChartAreas[0].AxisY.Interval = 15;
                    chart13_2.ChartAreas[0].AxisY.Minimum = 0;
                    chart13_2.ChartAreas[0].AxisY.Maximum = 180;
                    chart13_2.ChartAreas[0].AxisX.Title = "Tiempo(s)";
                    chart13_2.ChartAreas[0].AxisX.Minimum = 0;
                    chart13_2.ChartAreas[0].AxisX.Interval = 1;
                    chart13_2.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart13_2.ChartAreas[0].AxisX.LabelStyle.Angle = -90;
                    // Likewise chart13_2 shows the serie_14_90 pair and chart14_2 the serie_14_180
                    // pair.
                    chart13_2.Series.Add(serie_14_90_AnguloFrontal);
                    chart13_2.Series.Add(serie_14_90_AnguloCodo);

                    chart14_2.ChartAreas.Add("ChartArea1");
                    chart14_2.ChartAreas[0].AxisY.Title = "Ángulo";
                    chart14_2.ChartAreas[0].AxisY.Interval = 15;
                    chart14_2.ChartAreas[0].AxisY.Minimum = 0;
                    chart14_2.ChartAreas[0].AxisY.Maximum = 180;
                    chart14_2.ChartAreas[0].AxisX.Title = "Tiempo(s)";
                    chart14_2.ChartAreas[0].AxisX.Minimum = 0;
                    chart14_2.ChartAreas[0].AxisX.Interval = 1;
                    chart14_2.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart14_2.ChartAreas[0].AxisX.LabelStyle.Angle = -90;
                    chart14_2.Series.Add(serie_14_180_AnguloFrontal);
                    chart14_2.Series.Add(serie_14_180_AnguloCodo);

                    chart_FlexionCodo_1.ChartAreas.Add("ChartArea1");
                    chart_FlexionCodo_1.ChartAreas[0].AxisY.Title = "Ángulo";
                    chart_FlexionCodo_1.ChartAreas[0].AxisY.Interval = 15;
                    chart_FlexionCodo_1.ChartAreas[0].AxisY.Minimum = 0;
                    chart_FlexionCodo_1.ChartAreas[0].AxisY.Maximum = 180;
                    chart_FlexionCodo_1.ChartAreas[0].AxisX.Title = "Tiempo(s)";
                    chart_FlexionCodo_1.ChartAreas[0].AxisX.Minimum = 0;
                    chart_FlexionCodo_1.ChartAreas[0].AxisX.Interval = 1;
                    chart_FlexionCodo_1.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart_FlexionCodo_1.ChartAreas[0].AxisX.LabelStyle.Angle = -90;
                    // Each of the two FlexionCodo charts and the two KneeMouth charts pairs an
                    // AbduccionHombro series with a FlexionCodo series. They take series 09, 10,
                    // 11 and 12 in that order.
                    chart_FlexionCodo_1.Series.Add(serie_09_AbduccionHombro);
                    chart_FlexionCodo_1.Series.Add(serie_09_FlexionCodo);

                    chart_FlexionCodo_2.ChartAreas.Add("ChartArea1");
                    chart_FlexionCodo_2.ChartAreas[0].AxisY.Title = "Ángulo";
                    chart_FlexionCodo_2.ChartAreas[0].AxisY.Interval = 15;
                    chart_FlexionCodo_2.ChartAreas[0].AxisY.Minimum = 0;
                    chart_FlexionCodo_2.ChartAreas[0].AxisY.Maximum = 180;
                    chart_FlexionCodo_2.ChartAreas[0].AxisX.Title = "Tiempo(s)";
                    chart_FlexionCodo_2.ChartAreas[0].AxisX.Minimum = 0;
                    chart_FlexionCodo_2.ChartAreas[0].AxisX.Interval = 1;
                    chart_FlexionCodo_2.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart_FlexionCodo_2.ChartAreas[0].AxisX.LabelStyle.Angle = -90;
                    chart_FlexionCodo_2.Series.Add(serie_10_AbduccionHombro);
                    chart_FlexionCodo_2.Series.Add(serie_10_FlexionCodo);

                    chart_KneeMouth_1.ChartAreas.Add("ChartArea1");
                    chart_KneeMouth_1.ChartAreas[0].AxisY.Title = "Ángulo";
                    chart_KneeMouth_1.ChartAreas[0].AxisY.Interval = 15;
                    chart_KneeMouth_1.ChartAreas[0].AxisY.Minimum = 0;
                    chart_KneeMouth_1.ChartAreas[0].AxisY.Maximum = 180;
                    chart_KneeMouth_1.ChartAreas[0].AxisX.Title = "Tiempo(s)";
                    chart_KneeMouth_1.ChartAreas[0].AxisX.Minimum = 0;
                    chart_KneeMouth_1.ChartAreas[0].AxisX.Interval = 1;
                    chart_KneeMouth_1.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart_KneeMouth_1.ChartAreas[0].AxisX.LabelStyle.Angle = -90;
                    chart_KneeMouth_1.Series.Add(serie_11_AbduccionHombro);
                    chart_KneeMouth_1.Series.Add(serie_11_FlexionCodo);

                    chart_KneeMouth_2.ChartAreas.Add("ChartArea1");
                    chart_KneeMouth_2.ChartAreas[0].AxisY.Title = "Ángulo";
                    chart_KneeMouth_2.ChartAreas[0].AxisY.Interval = 15;
                    chart_KneeMouth_2.ChartAreas[0].AxisY.Minimum = 0;
                    chart_KneeMouth_2.ChartAreas[0].AxisY.Maximum = 180;
                    chart_KneeMouth_2.ChartAreas[0].AxisX.Title = "Tiempo(s)";
                    chart_KneeMouth_2.ChartAreas[0].AxisX.Minimum = 0;
                    chart_KneeMouth_2.ChartAreas[0].AxisX.Interval = 1;
                    chart_KneeMouth_2.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart_KneeMouth_2.ChartAreas[0].AxisX.LabelStyle.Angle = -90;
                    chart_KneeMouth_2.Series.Add(serie_12_AbduccionHombro);
                    chart_KneeMouth_2.Series.Add(serie_12_FlexionCodo);

                    chart_FlexionCadera_1.ChartAreas.Add("ChartArea1");
                    chart_FlexionCadera_1.ChartAreas[0].AxisY.Title = "Ángulo";
                    chart_FlexionCadera_1.ChartAreas[0].AxisY.Interval = 15;
                    chart_FlexionCadera_1.ChartAreas[0].AxisY.Minimum = 0;
                    chart_FlexionCadera_1.ChartAreas[0].AxisY.Maximum = 180;
                    chart_FlexionCadera_1.ChartAreas[0].AxisX.Title = "Tiempo(s)";
                    chart_FlexionCadera_1.ChartAreas[0].AxisX.Minimum = 0;
                    chart_FlexionCadera_1.ChartAreas[0].AxisX.Interval = 1;
                    chart_FlexionCadera_1.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart_FlexionCadera_1.ChartAreas[0].AxisX.LabelStyle.Angle = -90;
                    // Only one series goes to each FlexionCadera chart: serie_13_FlexionCadera
                    // here and serie_14_FlexionCadera in the next chart.
                    chart_FlexionCadera_1.Series.Add(serie_13_FlexionCadera);
                    
                    chart_FlexionCadera_2.ChartAreas.Add("ChartArea1");
                    chart_FlexionCadera_2.ChartAreas[0].AxisY.Title = "Ángulo";
                    chart_FlexionCadera_2.ChartAreas[0].AxisY.Interval = 15;
                    chart_FlexionCadera_2.ChartAreas[0].AxisY.Minimum = 0;
                    chart_FlexionCadera_2.ChartAreas[0].AxisY.Maximum = 180;
                    chart_FlexionCadera_2.ChartAreas[0].AxisX.Title = "Tiempo(s)";
                    chart_FlexionCadera_2.ChartAreas[0].AxisX.Minimum = 0;
                    chart_FlexionCadera_2.ChartAreas[0].AxisX.Interval = 1;
                    chart_FlexionCadera_2.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart_FlexionCadera_2.ChartAreas[0].AxisX.LabelStyle.Angle = -90;
                    // This is the last step of the delegate. Once it returns, Invoke returns and
                    // the method ends without further work.
                    chart_FlexionCadera_2.Series.Add(serie_14_FlexionCadera);
                }));
            }catch (Exception ex)
            {
                // Writes the message and stack trace at Debug level and does not rethrow. The
                // caller is not told that setup failed.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }
    }
}
