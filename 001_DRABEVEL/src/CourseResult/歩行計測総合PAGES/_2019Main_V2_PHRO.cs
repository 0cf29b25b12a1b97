using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DRABEVEL.CourseResult.歩行計測総合PAGES
{
    /// <summary>
    /// The gait summary page of the gait-form course (歩容測定コース): the _2019Main_V2 page plus the
    /// step counts and the balance of the spine base, left-right and up-down, which the course
    /// writes into its CSV.
    /// </summary>
    public class _2019Main_V2_PHRO : _2019Main_V2, 歩行計測総合PAGES
    {
        public int NumStepLeft { get; private set; }
        public int NumStepRight { get; private set; }
        public int NumStep { get { return NumStepLeft + NumStepRight; } }

        // "＿" stands for no value; the CSV drops it and the "m" unit.
        public TextBlock txt_verticalSpineChart_avg_L = new TextBlock { Text = "＿" };
        public TextBlock txt_verticalSpineChart_avg_R = new TextBlock { Text = "＿" };
        public TextBlock txt_verticalSpineChart_max_L = new TextBlock { Text = "＿" };
        public TextBlock txt_verticalSpineChart_max_R = new TextBlock { Text = "＿" };
        public TextBlock txt_horizontalSpineChart_avg_up = new TextBlock { Text = "＿" };
        public TextBlock txt_horizontalSpineChart_avg_down = new TextBlock { Text = "＿" };

        private readonly string[] content;

        public _2019Main_V2_PHRO(string folderCoursePath, string fileComment, string[] folderCoursePath_Content)
            : base(folderCoursePath, fileComment, folderCoursePath_Content)
        {
            content = folderCoursePath_Content;

            // One more row at the foot of the printed page holds the balance values.
            StackPanel panel = new StackPanel { Margin = new Thickness(20, 0, 20, 20) };
            panel.Children.Add(BalanceLine("左右のバランス　平均 左：", txt_verticalSpineChart_avg_L, "右：", txt_verticalSpineChart_avg_R));
            panel.Children.Add(BalanceLine("左右のバランス　最大 左：", txt_verticalSpineChart_max_L, "右：", txt_verticalSpineChart_max_R));
            panel.Children.Add(BalanceLine("上下のバランス　平均 上：", txt_horizontalSpineChart_avg_up, "下：", txt_horizontalSpineChart_avg_down));
            gridToPrint.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(panel, gridToPrint.RowDefinitions.Count - 1);
            gridToPrint.Children.Add(panel);
        }

        private static StackPanel BalanceLine(string label1, TextBlock value1, string label2, TextBlock value2)
        {
            StackPanel line = new StackPanel { Orientation = Orientation.Horizontal };
            line.Children.Add(new TextBlock { Text = label1, FontSize = 12 });
            value1.FontSize = 12; value1.Width = 80;
            line.Children.Add(value1);
            line.Children.Add(new TextBlock { Text = label2, FontSize = 12 });
            value2.FontSize = 12; value2.Width = 80;
            line.Children.Add(value2);
            return line;
        }

        /// <summary>
        /// Builds the _2019Main_V2 page (which runs the gait analysis and saves its chart series),
        /// then reads the steps and the spine-base track back from that take's ChartSeries.Info.
        /// </summary>
        public new void GenerateContent()
        {
            base.GenerateContent();
            try
            {
                LoadBalance();
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// The file holds, in order, the foot-difference series, the left steps, the right steps,
        /// the spine-base track (distance, sideways position), the same track turned onto the
        /// walking line, and the spine-base height against the first frame. Sideways values under
        /// the track's mean count as the left side, as the left steps are drawn on the negative
        /// side; heights above the mean count as up.
        /// </summary>
        private void LoadBalance()
        {
            if (content == null || content.Length == 0) return;
            string chartInfo = Directory.GetFiles(content[0]).FirstOrDefault(f => f.Contains("ChartSeries.Info"));
            if (chartInfo == null) return;

            List<Point> left, right, track, height;
            using (FileStream fs = new FileStream(chartInfo, FileMode.Open, FileAccess.Read))
            {
                var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bf.Binder = new JointsAngle_PHRO.ChartInfoBinder();
                bf.Deserialize(fs);
                left = (List<Point>)bf.Deserialize(fs);
                right = (List<Point>)bf.Deserialize(fs);
                bf.Deserialize(fs);
                track = (List<Point>)bf.Deserialize(fs);
                height = (List<Point>)bf.Deserialize(fs);
            }

            List<double> side = Deviations(track);
            List<double> up = Deviations(height);
            Dispatcher.Invoke(new Action(() =>
            {
                NumStepLeft = left.Count;
                NumStepRight = right.Count;
                txt_verticalSpineChart_avg_L.Text = Metres(side.Where(d => d < 0).Select(d => -d), Enumerable.Average);
                txt_verticalSpineChart_avg_R.Text = Metres(side.Where(d => d > 0), Enumerable.Average);
                txt_verticalSpineChart_max_L.Text = Metres(side.Where(d => d < 0).Select(d => -d), Enumerable.Max);
                txt_verticalSpineChart_max_R.Text = Metres(side.Where(d => d > 0), Enumerable.Max);
                txt_horizontalSpineChart_avg_up.Text = Metres(up.Where(d => d > 0), Enumerable.Average);
                txt_horizontalSpineChart_avg_down.Text = Metres(up.Where(d => d < 0).Select(d => -d), Enumerable.Average);
            }));
        }

        /// <summary>Each Y value less the mean of all of them.</summary>
        private static List<double> Deviations(List<Point> points)
        {
            if (points.Count == 0) return new List<double>();
            double mean = points.Average(p => p.Y);
            return points.Select(p => p.Y - mean).ToList();
        }

        private static string Metres(IEnumerable<double> values, Func<IEnumerable<double>, double> measure)
        {
            List<double> list = values.ToList();
            return list.Count == 0 ? "＿" : measure(list).ToString("N3") + "m";
        }
    }
}
