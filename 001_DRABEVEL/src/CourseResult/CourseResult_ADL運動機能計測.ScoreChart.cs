/*
 * Turns the measurement text fields on this result screen into eight scores from 0 to 10 and plots
 * them as one filled radar polygon on a Windows Forms chart. It then writes their sum, from 0 to
 * 80, to the client score field and shows the chart as an image. Generate_ScoreChart drives
 * everything, and each score comes from a helper that parses text and walks a descending chain of
 * thresholds, so text that fails to parse scores 0. The side reach helper serves four of the
 * points and the front reach helper two, with the text field and side passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using System.Windows.Forms.DataVisualization.Charting;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_ADL運動機能計測.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_ADL運動機能計測 : CourseResult_Base
    {
        // 各項目のスコアをレーダーチャートで描画
        private void Generate_ScoreChart()
        {
            // ChartAreaを1つ生成し、Chart.ChartAreaCollectionに格納
            chart_Client.ChartAreas.Add("ChartArea1");

            // Chartの描画領域を設定
            chart_Client.Height = 800;
            chart_Client.Width = 1300;

            // ChartAreaの設定
            var area = chart_Client.ChartAreas[0];
            area.Position = new ElementPosition(0, 0, 100, 100);                                               // 表示領域をChartに対して100％にする
            
            // チャートエリアの目盛関連の設定
            chart_Client.ChartAreas[0].AxisY.Maximum = 10;
            // The Y maximum of 10 equals the top score every helper can return, so a full score
            // reaches the outer ring and each grid ring marks one point.
            chart_Client.ChartAreas[0].AxisY.Interval = 1;
            chart_Client.ChartAreas[0].AxisY.LabelStyle.Font = new System.Drawing.Font("MS Gothic", 20, System.Drawing.FontStyle.Regular);
            chart_Client.ChartAreas[0].AxisX.LabelStyle.Font = new System.Drawing.Font("MS Gothic", 20, System.Drawing.FontStyle.Regular);

            // Seriesオブジェクトを生成
            Series series_Client = new Series();

            // チャートの種類を指定する
            series_Client.ChartType = SeriesChartType.Radar;

            // グラフのマーカーを丸にする
            series_Client.MarkerStyle = MarkerStyle.Circle;
            series_Client.MarkerColor = System.Drawing.Color.DarkGreen;
            series_Client.MarkerSize = 15;
            series_Client.Color = System.Drawing.Color.FromArgb(166, 206, 146);

            // グラフの初期設定
            series_Client.SetCustomProperty("RadarDrawingStyle", "Area");
            // Together these draw the series as a filled area over a polygon-shaped grid, with the
            // spoke labels kept horizontal.
            series_Client.SetCustomProperty("AreaDrawingStyle", "Polygon");
            series_Client.SetCustomProperty("CircularLabelsStyle", "Horizontal");

            // データ点の追加
            int score_Walk = Get_Walk_Score();
            // The order in which points are added fixes the order of the spokes around the radar,
            // and each label string is the only link between a spoke and its measurement.
            series_Client.Points.AddXY("歩行", score_Walk);
            // Standing and seated front reach both use Get_FrontReach_Score and differ only in the
            // text field passed in.
            int score_FrontReach = Get_FrontReach_Score(txt_StandReach_2.Text);
            series_Client.Points.AddXY("立位前方リーチ", score_FrontReach);
            // The Side argument changes the result, because Get_SideReach_Score negates Left
            // readings before scoring them.
            int score_Reach_Left = Get_SideReach_Score(txt_StandReach_Left.Text, DRABEVEL.Measure.Side.Left);
            series_Client.Points.AddXY("立位下方リーチ（左）",score_Reach_Left);
            int score_Reach_Right = Get_SideReach_Score(txt_StandReach_right.Text, DRABEVEL.Measure.Side.Right);
            series_Client.Points.AddXY("立位下方リーチ（右）", score_Reach_Right);
            int score_Squat = Get_Squat_Score();
            series_Client.Points.AddXY("スクワット", score_Squat);
            // The seated pair is added right before left, the reverse of the standing pair.
            int score_SitReach_Right = Get_SideReach_Score(txt_SitReach_right.Text, DRABEVEL.Measure.Side.Right);
            series_Client.Points.AddXY("座位下方リーチ（右）",score_SitReach_Right);
            int score_SitReach_Left = Get_SideReach_Score(txt_SitReach_Left.Text, DRABEVEL.Measure.Side.Left);
            series_Client.Points.AddXY("座位下方リーチ（左）",score_SitReach_Left);
            int score_SitFrontReach = Get_FrontReach_Score(txt_SitReach_2.Text);
            series_Client.Points.AddXY("座位前方リーチ", score_SitFrontReach);

            // SeriesをChart.Series へ格納
            chart_Client.Series.Add(series_Client);

            // 受診者結果のスコア欄の挿入
            txt_ClientScore.Text = (score_Walk + score_FrontReach + score_Reach_Left + score_Reach_Right
                + score_Squat + score_SitFrontReach + score_SitReach_Left + score_SitReach_Right).ToString("N0"); 

            // チャートをImageに挿入
            imgChart_Client.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart_Client);

        }

        /// <summary>
        /// The "m/min" suffix is stripped before parsing, and speed steps down in bands of 12. For
        /// example, "50m/min" parses to 50, fails the 60 test, passes 48 and scores 8. A speed of
        /// 60 or more scores 10, and a speed under 12 or unparsable text scores 0, so only even
        /// scores occur.
        /// </summary>
        private int Get_Walk_Score()
        {
            int score = 0;
            double speed;

            if (double.TryParse(txt_2019Main_Average_Speed.Text.Replace("m/min",""), out speed))
                score = (speed >= 60) ? 10 :
                        (speed >= 48) ? 8 :
                        (speed >= 36) ? 6 :
                        (speed >= 24) ? 4 :
                        (speed >= 12) ? 2 : 0;
            return score;

        }

        private int Get_UpperLimbs_Score(Measure.Side side)
        {
            // マイナス値対応用に符号を呼び出し変換
            string text = (side == DRABEVEL.Measure.Side.Left) ? txt_UpperLimb_left.Text : txt_UpperLimb_right.Text;
            var sign = (text.Substring(0, 2) == "- ") ? -1 : 1;
            text = text.Remove(0, 2);

            int score = 0;
            double pos;
            if (double.TryParse(text, out pos))
            {
                pos *= sign;
                score = (pos >= 0) ? 10 :
                        (pos >= -2) ? 8 :
                        (pos >= -4) ? 6 :
                        (pos >= -6) ? 4 :
                        (pos >= -8) ? 2 : 0;

            }
            return score;
        }

        /// <summary>
        /// Maps a distance to a score from 0 to 10 in steps of 5: 42.5 scores 9 and 0.1 scores 1,
        /// while exactly 0 or any negative value scores 0. The text goes through
        /// Convert_DirectionText_To_Sign first, and it is that method's returned string that gets
        /// parsed, so an unparsable result also scores 0.
        /// </summary>
        private int Get_FrontReach_Score(string text)
        {

            int score = 0;
            double dist;

            if (double.TryParse(Convert_DirectionText_To_Sign(text), out dist))
                score = (dist >= 45) ? 10 :
                        (dist >= 40) ? 9 :
                        (dist >= 35) ? 8 :
                        (dist >= 30) ? 7 :
                        (dist >= 25) ? 6 :
                        (dist >= 20) ? 5 :
                        (dist >= 15) ? 4 :
                        (dist >= 10) ? 3 :
                        (dist >= 5) ? 2 :
                        (dist > 0) ? 1 : 0;

            return score;
        }

        private int Get_SideReach_Score(string text, Measure.Side side)
        {

            int score = 0;
            double dist;

            if (double.TryParse(Convert_DirectionText_To_Sign(text), out dist))
            {
                // A Left value of -30 becomes 30 and scores 7, whereas +30 on the Left becomes -30
                // and scores 0. Right readings are scored as given.
                if (side == DRABEVEL.Measure.Side.Left)
                    dist *= (-1);

                // These are the same 5-unit bands as in Get_FrontReach_Score, applied after the
                // sign flip.
                score = (dist >= 45) ? 10 :
                        (dist >= 40) ? 9 :
                        (dist >= 35) ? 8 :
                        (dist >= 30) ? 7 :
                        (dist >= 25) ? 6 :
                        (dist >= 20) ? 5 :
                        (dist >= 15) ? 4 :
                        (dist >= 10) ? 3 :
                        (dist >= 5) ? 2 :
                        (dist > 0) ? 1 : 0;

            }
            return score;
        }

        /// <summary>
        /// Both knee fields must parse, otherwise the score stays 0 even when one of them is valid.
        /// </summary>
        private int Get_Squat_Score()
        {
            int score = 0;
            double knee_L;
            double knee_R;

            if (double.TryParse(txt_SitDown_1.Text, out knee_L) &&
                double.TryParse(txt_SitDown_2.Text, out knee_R))
            {
                // Only the larger value counts: 75 and 40 give 75, which fails the 90 test, passes
                // 70 and scores 8.
                double knee_max = Math.Max(knee_L, knee_R);
                score = (knee_max >= 90) ? 10 :
                        (knee_max >= 70) ? 8 :
                        (knee_max >= 50) ? 6 :
                        (knee_max >= 30) ? 4 :
                        (knee_max >= 10) ? 2 : 0;
            }
            return score;
        }
    }
}
