/*
 * Fills chart data through LoadChartInfo, then lays out sixteen Windows Forms chart controls on
 * the window's dispatcher thread. Each chart gets one chart area with fixed angle axes, and its
 * series fields are attached to it. Charts 1 to 4 share a signed angle range. Charts 5 to 12 use
 * an unsigned range, and their horizontal axis starts at the first frame of their frontal series.
 * Charts 13 to 16 use the unsigned range from frame zero. Any failure along the way is logged and
 * swallowed, so the window stays open with whatever charts were finished.
 */
using System;
using System.Windows;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Threading;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// Lógica de interacción para CourseResult_TelmeVik.xaml
    /// </summary>
    public partial class CourseResult_TelmeVik : Window
    {

        /// <summary>
        /// Loads the chart data and then builds every chart. Call it once per window: each block
        /// adds a new area and takes area index 0 as that area, which only holds on a chart that
        /// had no area before. Series are attached as the fields stand after LoadChartInfo returns,
        /// so the loading step must come first.
        /// </summary>
        private void Get_ChartInfo()
        {
            // One try covers both loading and layout, so an exception in either ends all the
            // remaining chart setup at once.
            try
            {
                // This runs on the caller's thread before any UI work. If it throws, no chart is
                // configured, because the dispatched block is never reached.
                LoadChartInfo();
                // The synchronous Invoke runs the layout on the thread that owns the window, where
                // the chart controls live. It blocks the caller until every chart is set up. An
                // exception thrown inside the delegate reaches the catch below on the calling
                // thread.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                {
                    #region Planos frontal sagital
                    // The area is added by name, and the lines below reach it as ChartAreas[0].
                    // Both refer to the same object only while this is the chart's first area.
                    chart1.ChartAreas.Add("ChartArea1");
                    (chart1.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart1.ChartAreas[0] as ChartArea).AxisY.Interval = 10;
                    (chart1.ChartAreas[0] as ChartArea).AxisY.Minimum = -40;
                    (chart1.ChartAreas[0] as ChartArea).AxisY.Maximum = 40;
                    (chart1.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    (chart1.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    (chart1.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart1.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart1.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    // The two series share one area and so one pair of axes. Points outside the
                    // fixed -40 to 40 range fall outside the plot.
                    chart1.Series.Add(serie_01_PlanoFrontal);
                    chart1.Series.Add(serie_01_PlanoSagital);

                    // Charts 2, 3 and 4 repeat chart 1's layout exactly: the angle axis runs from
                    // -40 to 40 in steps of 10, giving 9 labels, and frames start at 0 with a
                    // label every 10. Any change to the scale has to be made in all four blocks to
                    // keep them comparable.
                    chart2.ChartAreas.Add("ChartArea1");
                    (chart2.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart2.ChartAreas[0] as ChartArea).AxisY.Interval = 10;
                    (chart2.ChartAreas[0] as ChartArea).AxisY.Minimum = -40;
                    (chart2.ChartAreas[0] as ChartArea).AxisY.Maximum = 40;
                    (chart2.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    (chart2.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    (chart2.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart2.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart2.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    // Each chart in this group takes the frontal and sagittal series with the same
                    // numeric prefix as the chart.
                    chart2.Series.Add(serie_02_PlanoFrontal);
                    chart2.Series.Add(serie_02_PlanoSagital);

                    // Labels are turned to -90 degrees with auto-fit off, so the chart keeps that
                    // angle instead of picking its own label size and rotation when frame numbers
                    // crowd the axis.
                    chart3.ChartAreas.Add("ChartArea1");
                    (chart3.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart3.ChartAreas[0] as ChartArea).AxisY.Interval = 10;
                    (chart3.ChartAreas[0] as ChartArea).AxisY.Minimum = -40;
                    (chart3.ChartAreas[0] as ChartArea).AxisY.Maximum = 40;
                    (chart3.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    (chart3.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    (chart3.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart3.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart3.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    chart3.Series.Add(serie_03_PlanoFrontal);
                    chart3.Series.Add(serie_03_PlanoSagital);

                    // Last chart of the signed range group. It starts at frame 0 no matter where
                    // its data begins.
                    chart4.ChartAreas.Add("ChartArea1");
                    (chart4.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart4.ChartAreas[0] as ChartArea).AxisY.Interval = 10;
                    (chart4.ChartAreas[0] as ChartArea).AxisY.Minimum = -40;
                    (chart4.ChartAreas[0] as ChartArea).AxisY.Maximum = 40;
                    (chart4.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    (chart4.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    (chart4.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart4.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart4.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    chart4.Series.Add(serie_04_PlanoFrontal);
                    chart4.Series.Add(serie_04_PlanoSagital);

                    #endregion

                    #region Brazo superior
                    // From here on, the angle axis runs from 0 to 180 in steps of 15. That gives
                    // 13 labels: 0, 15, 30 and so on up to 180. Only the horizontal axis start
                    // differs between the groups.
                    chart5.ChartAreas.Add("ChartArea1");
                    (chart5.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart5.ChartAreas[0] as ChartArea).AxisY.Interval = 15;
                    (chart5.ChartAreas[0] as ChartArea).AxisY.Minimum = 0;
                    (chart5.ChartAreas[0] as ChartArea).AxisY.Maximum = 180;
                    (chart5.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    // The horizontal axis starts at the X value of the first point of the frontal
                    // series, not at 0. For example, if that point is at frame 120, the axis
                    // begins at 120 and frames 0 to 119 take no space. An empty or null frontal
                    // series falls back to 0. The start comes from the frontal series alone, so
                    // points in the other four series with a lower X stay outside the visible
                    // axis.
                    if (serie_05_AnguloFrontal_p1 != null && serie_05_AnguloFrontal_p1.Points.Count > 0)
                    {
                        (chart5.ChartAreas[0] as ChartArea).AxisX.Minimum = serie_05_AnguloFrontal_p1.Points[0].XValue;
                    }
                    else
                    {
                        (chart5.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    }
                    (chart5.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart5.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart5.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    // Five series share this area. The axis start above was taken only from the
                    // first of them, and no maximum is set, so the chart chooses the end of the
                    // axis itself.
                    chart5.Series.Add(serie_05_AnguloFrontal_p1);
                    chart5.Series.Add(serie_05_AnguloHorizontal_p1);
                    chart5.Series.Add(serie_05_AnguloCodo_p1);
                    chart5.Series.Add(serie_05_AntebrazoFrontalCodo_p1);
                    chart5.Series.Add(serie_05_AntebrazoHorizontalCodo_p1);


                    // Same layout as the chart above, with its start frame taken from the p2
                    // frontal series.
                    chart6.ChartAreas.Add("ChartArea1");
                    (chart6.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart6.ChartAreas[0] as ChartArea).AxisY.Interval = 15;
                    (chart6.ChartAreas[0] as ChartArea).AxisY.Minimum = 0;
                    (chart6.ChartAreas[0] as ChartArea).AxisY.Maximum = 180;
                    (chart6.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    // Same fallback rule: a missing or empty p2 frontal series gives a start of 0.
                    if (serie_06_AnguloFrontal_p2 != null && serie_06_AnguloFrontal_p2.Points.Count > 0)
                    {
                        (chart6.ChartAreas[0] as ChartArea).AxisX.Minimum = serie_06_AnguloFrontal_p2.Points[0].XValue;
                    }
                    else
                    {
                        (chart6.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    }
                    (chart6.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart6.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart6.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    // The series added here all carry the 06 prefix and the p2 suffix, matching
                    // this chart.
                    chart6.Series.Add(serie_06_AnguloFrontal_p2);
                    chart6.Series.Add(serie_06_AnguloHorizontal_p2);
                    chart6.Series.Add(serie_06_AnguloCodo_p2);
                    chart6.Series.Add(serie_06_AntebrazoFrontalCodo_p2);
                    chart6.Series.Add(serie_06_AntebrazoHorizontalCodo_p2);

                    // Same layout as before, with the start frame taken from the p3 frontal
                    // series.
                    chart7.ChartAreas.Add("ChartArea1");
                    (chart7.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart7.ChartAreas[0] as ChartArea).AxisY.Interval = 15;
                    (chart7.ChartAreas[0] as ChartArea).AxisY.Minimum = 0;
                    (chart7.ChartAreas[0] as ChartArea).AxisY.Maximum = 180;
                    (chart7.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    if (serie_07_AnguloFrontal_p3 != null && serie_07_AnguloFrontal_p3.Points.Count > 0)
                    {
                        (chart7.ChartAreas[0] as ChartArea).AxisX.Minimum = serie_07_AnguloFrontal_p3.Points[0].XValue;
                    }
                    else
                    {
                        (chart7.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    }
                    (chart7.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart7.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart7.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    chart7.Series.Add(serie_07_AnguloFrontal_p3);
                    chart7.Series.Add(serie_07_AnguloHorizontal_p3);
                    chart7.Series.Add(serie_07_AnguloCodo_p3);
                    chart7.Series.Add(serie_07_AntebrazoFrontalCodo_p3);
                    chart7.Series.Add(serie_07_AntebrazoHorizontalCodo_p3);

                    // Same layout again, with the start frame taken from the p4 frontal series.
                    chart8.ChartAreas.Add("ChartArea1");
                    (chart8.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart8.ChartAreas[0] as ChartArea).AxisY.Interval = 15;
                    (chart8.ChartAreas[0] as ChartArea).AxisY.Minimum = 0;
                    (chart8.ChartAreas[0] as ChartArea).AxisY.Maximum = 180;
                    (chart8.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    if (serie_08_AnguloFrontal_p4 != null && serie_08_AnguloFrontal_p4.Points.Count > 0)
                    {
                        (chart8.ChartAreas[0] as ChartArea).AxisX.Minimum = serie_08_AnguloFrontal_p4.Points[0].XValue;
                    }
                    else
                    {
                        (chart8.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    }
                    (chart8.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart8.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart8.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    chart8.Series.Add(serie_08_AnguloFrontal_p4);
                    chart8.Series.Add(serie_08_AnguloHorizontal_p4);
                    chart8.Series.Add(serie_08_AnguloCodo_p4);
                    chart8.Series.Add(serie_08_AntebrazoFrontalCodo_p4);
                    chart8.Series.Add(serie_08_AntebrazoHorizontalCodo_p4);

                    // Charts 9 to 12 reuse the p1 to p4 pattern of charts 5 to 8, but take their
                    // own 09 to 12 series.
                    chart9.ChartAreas.Add("ChartArea1");
                    (chart9.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart9.ChartAreas[0] as ChartArea).AxisY.Interval = 15;
                    (chart9.ChartAreas[0] as ChartArea).AxisY.Minimum = 0;
                    (chart9.ChartAreas[0] as ChartArea).AxisY.Maximum = 180;
                    (chart9.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    // The null check comes before the Points access, so a missing series never
                    // causes an exception here and the axis simply starts at 0.
                    if (serie_09_AnguloFrontal_p1 != null && serie_09_AnguloFrontal_p1.Points.Count > 0)
                    {
                        (chart9.ChartAreas[0] as ChartArea).AxisX.Minimum = serie_09_AnguloFrontal_p1.Points[0].XValue;
                    }
                    else
                    {
                        (chart9.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    }
                    (chart9.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart9.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart9.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    // These series are the 09 ones; none of chart 5's series are shared with this
                    // chart.
                    chart9.Series.Add(serie_09_AnguloFrontal_p1);
                    chart9.Series.Add(serie_09_AnguloHorizontal_p1);
                    chart9.Series.Add(serie_09_AnguloCodo_p1);
                    chart9.Series.Add(serie_09_AntebrazoFrontalCodo_p1);
                    chart9.Series.Add(serie_09_AntebrazoHorizontalCodo_p1);


                    // Start frame taken from the 10 p2 frontal series, with the same fallback to
                    // 0.
                    chart10.ChartAreas.Add("ChartArea1");
                    (chart10.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart10.ChartAreas[0] as ChartArea).AxisY.Interval = 15;
                    (chart10.ChartAreas[0] as ChartArea).AxisY.Minimum = 0;
                    (chart10.ChartAreas[0] as ChartArea).AxisY.Maximum = 180;
                    (chart10.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    if (serie_10_AnguloFrontal_p2 != null && serie_10_AnguloFrontal_p2.Points.Count > 0)
                    {
                        (chart10.ChartAreas[0] as ChartArea).AxisX.Minimum = serie_10_AnguloFrontal_p2.Points[0].XValue;
                    }
                    else
                    {
                        (chart10.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    }
                    (chart10.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart10.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart10.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    chart10.Series.Add(serie_10_AnguloFrontal_p2);
                    chart10.Series.Add(serie_10_AnguloHorizontal_p2);
                    chart10.Series.Add(serie_10_AnguloCodo_p2);
                    chart10.Series.Add(serie_10_AntebrazoFrontalCodo_p2);
                    chart10.Series.Add(serie_10_AntebrazoHorizontalCodo_p2);

                    // Start frame taken from the 11 p3 frontal series, with the same fallback to
                    // 0.
                    chart11.ChartAreas.Add("ChartArea1");
                    (chart11.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart11.ChartAreas[0] as ChartArea).AxisY.Interval = 15;
                    (chart11.ChartAreas[0] as ChartArea).AxisY.Minimum = 0;
                    (chart11.ChartAreas[0] as ChartArea).AxisY.Maximum = 180;
                    (chart11.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    if (serie_11_AnguloFrontal_p3 != null && serie_11_AnguloFrontal_p3.Points.Count > 0)
                    {
                        (chart11.ChartAreas[0] as ChartArea).AxisX.Minimum = serie_11_AnguloFrontal_p3.Points[0].XValue;
                    }
                    else
                    {
                        (chart11.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    }
                    (chart11.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart11.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart11.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    chart11.Series.Add(serie_11_AnguloFrontal_p3);
                    chart11.Series.Add(serie_11_AnguloHorizontal_p3);
                    chart11.Series.Add(serie_11_AnguloCodo_p3);
                    chart11.Series.Add(serie_11_AntebrazoFrontalCodo_p3);
                    chart11.Series.Add(serie_11_AntebrazoHorizontalCodo_p3);


                    // Last chart of the data-driven start group. Its start comes from the 12 p4
                    // frontal series.
                    chart12.ChartAreas.Add("ChartArea1");
                    (chart12.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart12.ChartAreas[0] as ChartArea).AxisY.Interval = 15;
                    (chart12.ChartAreas[0] as ChartArea).AxisY.Minimum = 0;
                    (chart12.ChartAreas[0] as ChartArea).AxisY.Maximum = 180;
                    (chart12.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    if (serie_12_AnguloFrontal_p4 != null && serie_12_AnguloFrontal_p4.Points.Count > 0)
                    {
                        (chart12.ChartAreas[0] as ChartArea).AxisX.Minimum = serie_12_AnguloFrontal_p4.Points[0].XValue;
                    }
                    else
                    {
                        (chart12.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    }
                    (chart12.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart12.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart12.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    chart12.Series.Add(serie_12_AnguloFrontal_p4);
                    chart12.Series.Add(serie_12_AnguloHorizontal_p4);
                    chart12.Series.Add(serie_12_AnguloCodo_p4);
                    chart12.Series.Add(serie_12_AntebrazoFrontalCodo_p4);
                    chart12.Series.Add(serie_12_AntebrazoHorizontalCodo_p4);
                    #endregion

                    #region Brazo inferior
                    // Charts 13 to 16 keep the 0 to 180 angle scale but always start the frame
                    // axis at 0, whatever their first point is.
                    chart13.ChartAreas.Add("ChartArea1");
                    (chart13.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart13.ChartAreas[0] as ChartArea).AxisY.Interval = 15;
                    (chart13.ChartAreas[0] as ChartArea).AxisY.Minimum = 0;
                    (chart13.ChartAreas[0] as ChartArea).AxisY.Maximum = 180;
                    (chart13.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    (chart13.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    (chart13.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart13.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart13.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    // Only two series go on chart 13. Charts 15 and 16 also take a horizontal
                    // series.
                    chart13.Series.Add(serie_13_AnguloFrontal);
                    chart13.Series.Add(serie_13_AnguloCodo);

                    // Same fixed layout as chart 13, with the two 14 series.
                    chart14.ChartAreas.Add("ChartArea1");
                    (chart14.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart14.ChartAreas[0] as ChartArea).AxisY.Interval = 15;
                    (chart14.ChartAreas[0] as ChartArea).AxisY.Minimum = 0;
                    (chart14.ChartAreas[0] as ChartArea).AxisY.Maximum = 180;
                    (chart14.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    (chart14.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    (chart14.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart14.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart14.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    chart14.Series.Add(serie_14_AnguloFrontal);
                    chart14.Series.Add(serie_14_AnguloCodo);

                    // Same fixed layout, with a third series added for the horizontal angle.
                    chart15.ChartAreas.Add("ChartArea1");
                    (chart15.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart15.ChartAreas[0] as ChartArea).AxisY.Interval = 15;
                    (chart15.ChartAreas[0] as ChartArea).AxisY.Minimum = 0;
                    (chart15.ChartAreas[0] as ChartArea).AxisY.Maximum = 180;
                    (chart15.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    (chart15.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    (chart15.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart15.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart15.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    // Three series share this area, all drawn against the same 0 to 180 axis.
                    chart15.Series.Add(serie_15_AnguloFrontal);
                    chart15.Series.Add(serie_15_AnguloHorizontal);
                    chart15.Series.Add(serie_15_AnguloCodo);

                    // Last chart. After this block the dispatched delegate returns and the
                    // caller's Invoke is released.
                    chart16.ChartAreas.Add("ChartArea1");
                    (chart16.ChartAreas[0] as ChartArea).AxisY.Title = "Angulo";
                    (chart16.ChartAreas[0] as ChartArea).AxisY.Interval = 15;
                    (chart16.ChartAreas[0] as ChartArea).AxisY.Minimum = 0;
                    (chart16.ChartAreas[0] as ChartArea).AxisY.Maximum = 180;
                    (chart16.ChartAreas[0] as ChartArea).AxisX.Title = "Frame";
                    (chart16.ChartAreas[0] as ChartArea).AxisX.Minimum = 0;
                    (chart16.ChartAreas[0] as ChartArea).AxisX.Interval = 10;
                    (chart16.ChartAreas[0] as ChartArea).AxisX.IsLabelAutoFit = false;
                    (chart16.ChartAreas[0] as ChartArea).AxisX.LabelStyle.Angle = -90;
                    chart16.Series.Add(serie_16_AnguloFrontal);
                    chart16.Series.Add(serie_16_AnguloHorizontal);
                    chart16.Series.Add(serie_16_AnguloCodo);
                    #endregion
                }));
            }
            catch (Exception ex)
            {
                // The message and stack trace are logged at Debug level and the exception goes no
                // further. The caller gets no sign of failure, and charts finished before the
                // fault keep their layout while later charts stay empty.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

    }
}
