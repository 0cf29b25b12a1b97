using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms.DataVisualization.Charting;

namespace DRABEVEL.Chart
{
    /// <summary>
    /// Two charts one above the other, each with its own subtitle and axes: the gait measures show
    /// the spine-base track seen from above and the height of the spine base along the walk.
    /// </summary>
    public partial class ChartX2 : Window
    {
        public ChartX2(string title,
                       string subTitle1, List<Series> series1, string axisX_Title1, double? axisX_Min1, double? axisX_Max1, double? axisX_Interval1, bool axisX_IsReversed1,
                       string axisY_Title1, double? axisY_Min1, double? axisY_Max1, double? axisY_Interval1, bool axisY_IsReversed1,
                       string subTitle2, List<Series> series2, string axisX_Title2, double? axisX_Min2, double? axisX_Max2, double? axisX_Interval2, bool axisX_IsReversed2,
                       string axisY_Title2, double? axisY_Min2, double? axisY_Max2, double? axisY_Interval2, bool axisY_IsReversed2)
        {
            this.InitializeComponent();
            MainWindow.ChargeDataBinding(this);

            this.txtTitle.Text = title;
            this.txtSubTitle1.Text = subTitle1;
            this.txtSubTitle2.Text = subTitle2;
            SetChart(this.chart1, series1, axisX_Title1, axisX_Min1, axisX_Max1, axisX_Interval1, axisX_IsReversed1, axisY_Title1, axisY_Min1, axisY_Max1, axisY_Interval1, axisY_IsReversed1);
            SetChart(this.chart2, series2, axisX_Title2, axisX_Min2, axisX_Max2, axisX_Interval2, axisX_IsReversed2, axisY_Title2, axisY_Min2, axisY_Max2, axisY_Interval2, axisY_IsReversed2);
        }

        /// <summary>
        /// Adds the rotation-corrected track to the first chart, over the measured one.
        /// </summary>
        public void AddCorrectRotation_Chart1(List<Series> series)
        {
            foreach (Series serie in series)
                this.chart1.Series.Add(serie);
        }

        /// <summary>
        /// As in Chart: the area is made here, and a null limit leaves that axis automatic.
        /// </summary>
        private static void SetChart(System.Windows.Forms.DataVisualization.Charting.Chart chart, List<Series> series,
                                     string axisX_Title, double? axisX_Min, double? axisX_Max, double? axisX_Interval, bool axisX_IsReversed,
                                     string axisY_Title, double? axisY_Min, double? axisY_Max, double? axisY_Interval, bool axisY_IsReversed)
        {
            ChartArea area = chart.ChartAreas.Add("ChartArea1");
            area.AxisX.Title = axisX_Title;
            if (axisX_Min != null) area.AxisX.Minimum = (double)axisX_Min;
            if (axisX_Max != null) area.AxisX.Maximum = (double)axisX_Max;
            if (axisX_Interval != null) area.AxisX.Interval = (double)axisX_Interval;
            area.AxisX.IsReversed = axisX_IsReversed;

            area.AxisY.Title = axisY_Title;
            if (axisY_Min != null) area.AxisY.Minimum = (double)axisY_Min;
            if (axisY_Max != null) area.AxisY.Maximum = (double)axisY_Max;
            if (axisY_Interval != null) area.AxisY.Interval = (double)axisY_Interval;
            area.AxisY.IsReversed = axisY_IsReversed;

            foreach (Series serie in series)
                chart.Series.Add(serie);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
