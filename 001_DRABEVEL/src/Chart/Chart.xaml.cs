/*
 * Two WPF windows. Chart hosts a Windows Forms chart built from a title, one or more Series and
 * optional axis limits. It can copy the chart to the clipboard as a bitmap, zoom by doubling or
 * halving the height of the chart's host element, and show tooltips near data points. ChartSelect
 * shows one button per option name and records the zero-based index of the button clicked in
 * SelectedOption before closing. A caller reads SelectedOption after the window closes; it stays
 * -1 if nothing was picked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Forms.DataVisualization.Charting; // pour le graph

namespace DRABEVEL.Chart
{
    /// <summary>
    /// Logique d'interaction pour Chart.xaml
    /// </summary>
    public partial class Chart : Window
    {

        /// <summary>
        /// Runs from 0 to 5. Each level doubles the host height, from 550 at level 0 to 17600 at
        /// level 5. The two zoom handlers keep this value and the enabled state of the zoom buttons
        /// in step.
        /// </summary>
        private byte zoomLevel = 0;

        /// <summary>
        /// Shared with chart1_MouseMove, which clears it at every new cursor position before it may
        /// show it again.
        /// </summary>
        System.Windows.Forms.ToolTip tooltip = new System.Windows.Forms.ToolTip();
        /// <summary>
        /// Counts tooltip requests over chart elements other than data points, empty space or the
        /// plotting area. It is only ever incremented.
        /// </summary>
        int n = 0;
        /// <summary>
        /// Null until the first mouse move. It lets chart1_MouseMove ignore repeated events at the
        /// same spot.
        /// </summary>
        System.Drawing.Point? prevPosition = null;


        /// <summary>
        /// Creates a single chart area and sets both axis titles. Each nullable minimum, maximum or
        /// interval is applied only when a value is given; otherwise the axis keeps the chart's
        /// automatic scaling. The series is added last.
        /// </summary>
        public Chart(string title, Series serie, string axisX_Title, double? axisX_Min, double? axisX_Max, double? axisX_Interval,
                        string axisY_Title, double? axisY_Min, double? axisY_Max, double? axisY_Interval)
        {
            this.InitializeComponent();
            MainWindow.ChargeDataBinding(this);

            this.txtTitle.Text = title;

            this.chart1.ChartAreas.Add("ChartArea1");
            this.chart1.ChartAreas[0].AxisY.Title = axisY_Title;
            if (axisY_Interval != null) this.chart1.ChartAreas[0].AxisY.Interval = (double)axisY_Interval;
            if (axisY_Min != null) this.chart1.ChartAreas[0].AxisY.Minimum = (double)axisY_Min;
            if (axisY_Max != null) this.chart1.ChartAreas[0].AxisY.Maximum = (double)axisY_Max;

            this.chart1.ChartAreas[0].AxisX.Title = axisX_Title;
            if (axisX_Min != null) this.chart1.ChartAreas[0].AxisX.Minimum = (double)axisX_Min;
            if (axisX_Max != null) this.chart1.ChartAreas[0].AxisX.Maximum = (double)axisX_Max;
            if (axisX_Interval != null) this.chart1.ChartAreas[0].AxisX.Interval = (double)axisX_Interval;

            this.chart1.Series.Add(serie);
        }
        /// <summary>
        /// Passes the first series to the single-series constructor, then adds the rest in list
        /// order. An empty list throws at serie[0] before this body runs.
        /// </summary>
        public Chart(string title, List<Series> serie, string axisX_Title, double? axisX_Min, double? axisX_Max, double? axisX_Interval,
                        string axisY_Title, double? axisY_Min, double? axisY_Max, double? axisY_Interval) :
             this(title, serie[0], axisX_Title, axisX_Min, axisX_Max, axisX_Interval, axisY_Title, axisY_Min, axisY_Max, axisY_Interval)
        {
            if (serie.Count > 1)
            {
                for (int i = 1; i < serie.Count; i++)
                {
                    this.chart1.Series.Add(serie[i]);
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            // Renders the chart as a BMP into memory and rewinds the stream to position 0, so the
            // Bitmap reads from the start. Passing true to SetDataObject keeps the data on the
            // clipboard after the application exits. Any exception is swallowed, so a failed copy
            // gives no message.
            using (var ms = new System.IO.MemoryStream())
            {
                try
                {
                    this.chart1.SaveImage(ms, ChartImageFormat.Bmp);
                    ms.Position = 0;
                    var bmp = new System.Drawing.Bitmap(ms);
                    IDataObject data = new DataObject();
                    data.SetData(DataFormats.Bitmap, bmp);
                    Clipboard.SetDataObject(data, true);

                }
                catch { }
            }
        }

        private void btnZoomOut_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each step down halves the height; for example, level 3 goes to level 2 with height
            // 2200. Reaching level 0 disables zoom out. At level 0 the default case changes
            // nothing.
            switch(zoomLevel)
            {
                case 5:
                    zoomLevel--;
                    this.btnZoomIn.IsEnabled = true;
                    this.myWindowsFormHost.Height = 8800;
                    break;
                case 4:
                    zoomLevel--;
                    this.btnZoomIn.IsEnabled = true;
                    this.myWindowsFormHost.Height = 4400;
                    break;
                case 3:
                    zoomLevel--;
                    this.btnZoomIn.IsEnabled = true;
                    this.myWindowsFormHost.Height = 2200;
                    break;
                case 2:
                    zoomLevel--;
                    this.btnZoomIn.IsEnabled = true;
                    this.myWindowsFormHost.Height = 1100;
                    break;
                case 1:
                    zoomLevel--;
                    this.btnZoomOut.IsEnabled = false;
                    this.btnZoomIn.IsEnabled = true;
                    this.myWindowsFormHost.Height = 550;
                    break;
                default:
                    break;
            }
        }

        private void btnZoomIn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each step up doubles the height; for example, level 2 goes to level 3 with height
            // 4400. Going from 4 to 5 sets 17600 and disables zoom in. At level 5 the default case
            // changes nothing.
            switch (zoomLevel)
            {
                case 0:
                    zoomLevel++;
                    this.btnZoomOut.IsEnabled = true;
                    this.myWindowsFormHost.Height = 1100;
                    break;
                case 1:
                    zoomLevel++;
                    this.btnZoomOut.IsEnabled = true;
                    this.myWindowsFormHost.Height = 2200;
                    break;
                case 2:
                    zoomLevel++;
                    this.btnZoomOut.IsEnabled = true;
                    this.myWindowsFormHost.Height = 4400;
                    break;
                case 3:
                    zoomLevel++;
                    this.btnZoomOut.IsEnabled = true;
                    this.myWindowsFormHost.Height = 8800;
                    break;
                case 4:
                    zoomLevel++;
                    this.btnZoomOut.IsEnabled = true;
                    this.btnZoomIn.IsEnabled = false;
                    this.myWindowsFormHost.Height = 17600;
                    break;
                default:
                    break;
            }
        }

        private void chart1_GetToolTipText(object sender, System.Windows.Forms.DataVisualization.Charting.ToolTipEventArgs e)
        {

            // Empty space and the plotting area leave the text unset. A data point gets its X
            // value and all of its Y values. For example, X 2 with Y {10, 12} gives "Distant :2
            // Frame: 10, 12".
            ChartElementType ct = e.HitTestResult.ChartElementType;
            switch (ct)
            {
                case ChartElementType.Nothing:
                case ChartElementType.PlottingArea:
                    break;
                default:
                    if (ct == ChartElementType.DataPoint)
                    {
                        DataPoint dp = e.HitTestResult.Series.Points[e.HitTestResult.PointIndex];
                        // A null YValues array is replaced by an empty one, which leaves nothing
                        // after "Frame: ".
                        e.Text = "Distant :" + ((double)dp.XValue).ToString() + " Frame: " + string.Join(", ", dp.YValues ?? new double[0]);
                    }
                    else this.n++;
                    break;
            }
        }

        private void chart1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Returning early at an unchanged position avoids clearing and rebuilding the tooltip
            // on duplicate move events.
            System.Drawing.Point position = e.Location;
            if (prevPosition.HasValue && position == prevPosition.Value)
                return;
            // Cleared before the hit test, so the tooltip disappears once the cursor leaves a
            // point.
            tooltip.RemoveAll();
            prevPosition = position;
            // The hit test is limited to data points; each result is still checked for its type
            // and object below.
            var results = chart1.HitTest(position.X, position.Y, false, ChartElementType.DataPoint);
            foreach (var result in results)
            {
                if (result.ChartElementType == ChartElementType.DataPoint)
                {
                    var prop = result.Object as System.Windows.Forms.DataVisualization.Charting.DataPoint;
                    if (prop != null)
                    {
                        // Converts the point's X value and first Y value to pixel positions in its
                        // own chart area, so they can be compared with the cursor.
                        var pointXPixel = result.ChartArea.AxisX.ValueToPixelPosition(prop.XValue);
                        var pointYPixel = result.ChartArea.AxisY.ValueToPixelPosition(prop.YValues[0]);

                        // check if the cursor is really close to the point (2 pixels around)
                        if (Math.Abs(position.X - pointXPixel) < 2 &&
                            Math.Abs(position.Y - pointYPixel) < 2)
                        {
                            // If the resource is missing, the null-conditional gives null. String
                            // concatenation treats that as empty, so the prefix becomes just ": ".
                            String nomeStride = App.Current.TryFindResource("MeasureControl_Walking_StrideLength")?.ToString() + ": ";
                            // Only points whose Label is not the empty string get a tooltip. N3
                            // formats to three decimals with culture-dependent separators; for
                            // example, 1.23456 becomes "1.235m". The tooltip is shown 15 pixels
                            // above the cursor.
                            if(prop.Label != "")
                            {
                                tooltip.Show(nomeStride + ((double)prop.XValue).ToString("N3") + "m", this.chart1, position.X, position.Y - 15);
                            }
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Logique d'interaction pour ChartSelect.xaml
    /// </summary>
    public partial class ChartSelect : Window
    {
        /// <summary>
        /// Stays -1 unless an option button is clicked.
        /// </summary>
        private int selectedOption = -1;

        /// <summary>
        /// The window width comes from the caller. Buttons are added in list order, and each is
        /// named "_" plus its zero-based index, for example "_2" for the third option. The leading
        /// underscore keeps the name a valid element name. FindResource throws if either style is
        /// missing.
        /// </summary>
        public ChartSelect(int width, List<String> list_OptionsName)
        {
            this.InitializeComponent();
            MainWindow.ChargeDataBinding(this);

            this.Width = width;
            int t = -1;

            foreach(string lg in list_OptionsName)
            {
                t++;
                Button newButton = new Button();
                Style buttonStyle = System.Windows.Application.Current.FindResource("PatientButton") as Style;
                newButton.Style = buttonStyle;

                newButton.Height = 150;
                newButton.Width = 150;
                newButton.Margin = new Thickness(15);

                newButton.Name = "_" + t.ToString();
                newButton.Click += NewButton_Click;

                // The Viewbox scales the text to fill the 150 by 150 button.
                var viewBox = new Viewbox();
                viewBox.HorizontalAlignment = HorizontalAlignment.Stretch;
                viewBox.VerticalAlignment = VerticalAlignment.Stretch;
                TextBlock txt = new TextBlock();
                txt.Text = lg;
                txt.Padding = new Thickness(2);
                Style txtStyle = this.FindResource("PatientButtonText") as Style;
                txt.Style = txtStyle;
                viewBox.Child = txt;


                newButton.Content = viewBox;

                this.dockPanel_main.Children.Add(newButton);
            }
        }

        /// <summary>
        /// Meant to be read after the window has closed.
        /// </summary>
        public int SelectedOption{ get { return selectedOption; } }

        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Recovers the index by dropping the leading underscore, so "_2" becomes 2. If
                // parsing fails, the exception is swallowed and the window stays open.
                selectedOption = int.Parse(((Button)sender).Name.Substring(1));

                this.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Closing here leaves SelectedOption at -1.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
