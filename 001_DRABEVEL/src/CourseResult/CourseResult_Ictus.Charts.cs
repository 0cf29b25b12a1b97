/*
 * Builds the result window's charts. Get_ChartInfo first calls LoadChartInfo, which has to fill
 * the serie_* fields before anything here reads them. It then switches to the UI thread and, for
 * each chart control, adds one chart area, sets fixed axis ranges and attaches the matching series
 * that were already built. The first four charts share a signed -40 to 40 angle scale starting at
 * frame 0, and every later chart uses 0 to 180. Charts 5 to 12 start their frame axis at the first
 * frame of their own frontal series. Any exception from loading or from the UI block is logged at
 * Debug level and does not reach the caller.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using OpenTK.Audio.OpenAL;
using System.Drawing.Imaging;
using MathNet.Numerics.Statistics;
using System.Windows.Forms.DataVisualization.Charting;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_Ictus.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CourseResult_Ictus : Window
    {
        // 結果グラフの値取得
        #region チャート値取得
        private void Get_ChartInfo()
        {
            // The try covers both the data load and the dispatched block. Dispatcher.Invoke runs
            // the delegate synchronously and hands an exception thrown inside it back to this
            // thread, so this one catch handles failures from either part.
            try
            {
                // チャート情報の初期化と取得
                LoadChartInfo();

                // UIスレッドでチャートを追加
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    #region チャートエリア（画面）の設定
                    // ####################
                    // 重心の左右動揺
                    // ####################
                    //ChartArea1の設定
                    chart1.ChartAreas.Add("ChartArea1");
                    // Index 0 is the area added just above only if chart1 had no areas beforehand.
                    // Every area here is named ChartArea1, and the chart library refuses a second
                    // area with a name already in the collection. Running this method again on the
                    // same window therefore throws at chart1's first Add and ends in the catch,
                    // leaving the charts as they were.
                    chart1.ChartAreas[0].AxisY.Title = "Angulo";                    //axis名
                    // With interval 10 over -40..40 the Y axis gets nine marks: -40, -30, -20,
                    // -10, 0, 10, 20, 30, 40.
                    chart1.ChartAreas[0].AxisY.Interval = 10;                       //目盛り幅
                    chart1.ChartAreas[0].AxisY.Minimum = -40;                       //軸最小値
                    // Both ends are fixed, so an angle outside ±40 is drawn past the plot edge
                    // instead of widening the axis; a value of 55 does not stretch the scale.
                    chart1.ChartAreas[0].AxisY.Maximum = 40;                       //軸最大値
                    chart1.ChartAreas[0].AxisX.Title = "Frame";                     //axis名
                    // Only the X minimum is pinned. The maximum stays automatic, so the axis
                    // extends to about the last frame of the longest series.
                    chart1.ChartAreas[0].AxisX.Minimum = 0;  //axis最小値
                    chart1.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    // Auto-fit is off so the chart keeps the -90 degree label angle set on the
                    // next line instead of resizing or re-angling labels on its own when they
                    // crowd.
                    chart1.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart1.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転

                    // Chartに系列を登録
                    chart1.Series.Add(serie_01_PlanoFrontal);
                    // Series order sets legend order and drawing order: the sagittal series is
                    // added second, so it is drawn over the frontal one where the two lines cross.
                    chart1.Series.Add(serie_01_PlanoSagital);

                    // ####################
                    // 反射神経の良し悪し
                    // ####################
                    //ChartArea1の設定
                    chart2.ChartAreas.Add("ChartArea1");
                    // chart2 repeats chart1's setup value for value. A change to the ±40 scale has
                    // to be made in all four of these first blocks, or the first four charts stop
                    // sharing one scale.
                    chart2.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart2.ChartAreas[0].AxisY.Interval = 10;  //目盛り幅
                    chart2.ChartAreas[0].AxisY.Minimum = -40;  //軸最小値
                    chart2.ChartAreas[0].AxisY.Maximum = 40;  //軸最大値
                    chart2.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    chart2.ChartAreas[0].AxisX.Minimum = 0;  //axis最小値
                    chart2.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart2.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    // Same rotated, fixed-angle frame labels as chart1.
                    chart2.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転

                    // Chartに系列を登録
                    chart2.Series.Add(serie_02_PlanoFrontal);
                    // Both series come ready from LoadChartInfo; this block only attaches them and
                    // sets no colours, styles or points.
                    chart2.Series.Add(serie_02_PlanoSagital);

                    // ####################
                    // 重心
                    // ####################
                    //ChartArea1の設定
                    chart3.ChartAreas.Add("ChartArea1");
                    // chart3 uses the same fixed -40..40 angle window, ten-degree marks, and a
                    // frame axis starting at 0.
                    chart3.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart3.ChartAreas[0].AxisY.Interval = 10;  //目盛り幅
                    chart3.ChartAreas[0].AxisY.Minimum = -40;  //軸最小値
                    chart3.ChartAreas[0].AxisY.Maximum = 40;  //軸最大値
                    chart3.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    chart3.ChartAreas[0].AxisX.Minimum = 0;  //axis最小値
                    chart3.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart3.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart3.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転

                    // Chartに系列を登録
                    chart3.Series.Add(serie_03_PlanoFrontal);
                    // chart3 takes serie_03's frontal and sagittal pair in the same order as
                    // charts 1 and 2.
                    chart3.Series.Add(serie_03_PlanoSagital);

                    // ####################
                    // 姿勢変化
                    // ####################
                    //ChartArea1の設定
                    chart4.ChartAreas.Add("ChartArea1");
                    // chart4 is the last chart with the signed ±40 scale; from chart5 on the angle
                    // axis changes.
                    chart4.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart4.ChartAreas[0].AxisY.Interval = 10;  //目盛り幅
                    chart4.ChartAreas[0].AxisY.Minimum = -40;  //軸最小値
                    chart4.ChartAreas[0].AxisY.Maximum = 40;  //軸最大値
                    chart4.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    chart4.ChartAreas[0].AxisX.Minimum = 0;  //axis最小値
                    chart4.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart4.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart4.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転

                    // Chartに系列を登録
                    chart4.Series.Add(serie_04_PlanoFrontal);
                    // After this the blocks switch to per-chart series groups of five, two or
                    // three series.
                    chart4.Series.Add(serie_04_PlanoSagital);

                    // ####################
                    // 中心位移+反動 (5秒 - 左肩)
                    // ####################
                    //ChartArea1の設定
                    chart5.ChartAreas.Add("ChartArea1");
                    // From chart5 on the angle axis is unsigned, covering 0 to 180.
                    chart5.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    // Interval 15 over 0..180 gives thirteen marks, 0, 15, 30, …, 180, so 90 lands
                    // on a gridline.
                    chart5.ChartAreas[0].AxisY.Interval = 15;  //目盛り幅
                    chart5.ChartAreas[0].AxisY.Minimum = 0;  //軸最小値
                    // A negative angle in these series would fall below the fixed minimum of 0 and
                    // not be shown.
                    chart5.ChartAreas[0].AxisY.Maximum = 180;  //軸最大値
                    chart5.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    // The frame axis starts at the frontal series' first point when it has one. A
                    // take whose first recorded frame is 250 starts the axis at 250 instead of
                    // leaving 250 empty frames on the left. Only Points[0] is read, which is the
                    // lowest frame only when points were appended in frame order.
                    if (serie_05_AnguloFrontal_p1 != null && serie_05_AnguloFrontal_p1.Points.Count > 0)
                    {
                        // The && short-circuits, so Points is read only on a non-null series and
                        // Points[0] only when at least one point exists.
                        chart5.ChartAreas[0].AxisX.Minimum = serie_05_AnguloFrontal_p1.Points[0].XValue;
                    }
                    else
                    {
                        // A null or empty frontal series falls back to frame 0, the same start
                        // charts 1 to 4 use.
                        chart5.ChartAreas[0].AxisX.Minimum = 0;
                    }
                    // Marks step by 10 frames; the maximum is left automatic, so the axis ends
                    // near the last frame of the longest of the five series.
                    chart5.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart5.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart5.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転

                    // Chartに系列を登録
                    chart5.Series.Add(serie_05_AnguloFrontal_p1);
                    // The horizontal, elbow and two forearm series share this X axis, whose
                    // minimum came from the frontal series alone. A point in any of these four
                    // that lies before the frontal series' first frame falls left of the axis and
                    // is not drawn.
                    chart5.Series.Add(serie_05_AnguloHorizontal_p1);
                    chart5.Series.Add(serie_05_AnguloCodo_p1);
                    chart5.Series.Add(serie_05_AntebrazoFrontalCodo_p1);
                    // Five series per chart in a fixed order; that order is the legend order, and
                    // the last one added is drawn on top.
                    chart5.Series.Add(serie_05_AntebrazoHorizontalCodo_p1);

                    // ####################
                    // 中心位移+反動 (10秒 - 左肩)
                    // ####################
                    //ChartArea1の設定
                    chart6.ChartAreas.Add("ChartArea1");
                    // chart6 repeats chart5 with the _p2 series. Each of these blocks reads its
                    // own frontal series for the X minimum, so charts 5 to 8 can start at
                    // different frames.
                    chart6.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart6.ChartAreas[0].AxisY.Interval = 15;  //目盛り幅
                    chart6.ChartAreas[0].AxisY.Minimum = 0;  //軸最小値
                    chart6.ChartAreas[0].AxisY.Maximum = 180;  //軸最大値
                    chart6.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    // Same null-and-empty guard as chart5, applied to serie_06_AnguloFrontal_p2.
                    if (serie_06_AnguloFrontal_p2 != null && serie_06_AnguloFrontal_p2.Points.Count > 0)
                    {
                        chart6.ChartAreas[0].AxisX.Minimum = serie_06_AnguloFrontal_p2.Points[0].XValue;
                    }
                    else
                    {
                        // With no frontal data the axis starts at 0 even if the other four _p2
                        // series hold points at later frames.
                        chart6.ChartAreas[0].AxisX.Minimum = 0;
                    }
                    chart6.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart6.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart6.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転

                    // Chartに系列を登録
                    chart6.Series.Add(serie_06_AnguloFrontal_p2);
                    chart6.Series.Add(serie_06_AnguloHorizontal_p2);
                    chart6.Series.Add(serie_06_AnguloCodo_p2);
                    chart6.Series.Add(serie_06_AntebrazoFrontalCodo_p2);
                    // chart6 adds its _p2 series in the same order as chart5, keeping legend
                    // positions matched across the group.
                    chart6.Series.Add(serie_06_AntebrazoHorizontalCodo_p2);

                    // ####################
                    // 中心位移+反動 (15秒 - 左肩)
                    // ####################
                    //ChartArea1の設定
                    chart7.ChartAreas.Add("ChartArea1");
                    // chart7 uses the _p3 series throughout, on the same 0..180 scale.
                    chart7.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart7.ChartAreas[0].AxisY.Interval = 15;  //目盛り幅
                    chart7.ChartAreas[0].AxisY.Minimum = 0;  //軸最小値
                    chart7.ChartAreas[0].AxisY.Maximum = 180;  //軸最大値
                    chart7.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    // The start frame comes from serie_07_AnguloFrontal_p3 only.
                    if (serie_07_AnguloFrontal_p3 != null && serie_07_AnguloFrontal_p3.Points.Count > 0)
                    {
                        chart7.ChartAreas[0].AxisX.Minimum = serie_07_AnguloFrontal_p3.Points[0].XValue;
                    }
                    else
                    {
                        chart7.ChartAreas[0].AxisX.Minimum = 0;
                    }
                    chart7.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart7.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart7.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転

                    // Chartに系列を登録
                    chart7.Series.Add(serie_07_AnguloFrontal_p3);
                    chart7.Series.Add(serie_07_AnguloHorizontal_p3);
                    chart7.Series.Add(serie_07_AnguloCodo_p3);
                    chart7.Series.Add(serie_07_AntebrazoFrontalCodo_p3);
                    // The fifth series again is the horizontal forearm one, matching charts 5 and
                    // 6.
                    chart7.Series.Add(serie_07_AntebrazoHorizontalCodo_p3);

                    // ####################
                    // 中心位移+反動 (20秒 - 左肩)
                    // ####################
                    //ChartArea1の設定
                    chart8.ChartAreas.Add("ChartArea1");
                    // chart8 completes the first group of four with the _p4 series.
                    chart8.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart8.ChartAreas[0].AxisY.Interval = 15;  //目盛り幅
                    chart8.ChartAreas[0].AxisY.Minimum = 0;  //軸最小値
                    chart8.ChartAreas[0].AxisY.Maximum = 180;  //軸最大値
                    chart8.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    // As above, the first frontal point sets the start frame, otherwise 0.
                    if (serie_08_AnguloFrontal_p4 != null && serie_08_AnguloFrontal_p4.Points.Count > 0)
                    {
                        chart8.ChartAreas[0].AxisX.Minimum = serie_08_AnguloFrontal_p4.Points[0].XValue;
                    }
                    else
                    {
                        chart8.ChartAreas[0].AxisX.Minimum = 0;
                    }
                    chart8.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart8.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart8.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転

                    // Chartに系列を登録
                    chart8.Series.Add(serie_08_AnguloFrontal_p4);
                    chart8.Series.Add(serie_08_AnguloHorizontal_p4);
                    chart8.Series.Add(serie_08_AnguloCodo_p4);
                    chart8.Series.Add(serie_08_AntebrazoFrontalCodo_p4);
                    // After chart8 the same five-series layout starts again with serie_09 to
                    // serie_12.
                    chart8.Series.Add(serie_08_AntebrazoHorizontalCodo_p4);

                    // ####################
                    // 中心位移+反動 (5秒 - 右肩)
                    // ####################
                    //ChartArea1の設定
                    chart9.ChartAreas.Add("ChartArea1");
                    // chart9 to chart12 mirror chart5 to chart8 with their own numbered series,
                    // _p1 to _p4, and the same 0..180 scale with 15-degree marks.
                    chart9.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart9.ChartAreas[0].AxisY.Interval = 15;  //目盛り幅
                    chart9.ChartAreas[0].AxisY.Minimum = 0;  //軸最小値
                    chart9.ChartAreas[0].AxisY.Maximum = 180;  //軸最大値
                    chart9.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    // The start frame comes from serie_09_AnguloFrontal_p1 only, with 0 as the
                    // fallback for a null or empty series.
                    if (serie_09_AnguloFrontal_p1 != null && serie_09_AnguloFrontal_p1.Points.Count > 0)
                    {
                        chart9.ChartAreas[0].AxisX.Minimum = serie_09_AnguloFrontal_p1.Points[0].XValue;
                    }
                    else
                    {
                        chart9.ChartAreas[0].AxisX.Minimum = 0;
                    }
                    chart9.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart9.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart9.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転

                    // Chartに系列を登録
                    chart9.Series.Add(serie_09_AnguloFrontal_p1);
                    chart9.Series.Add(serie_09_AnguloHorizontal_p1);
                    chart9.Series.Add(serie_09_AnguloCodo_p1);
                    chart9.Series.Add(serie_09_AntebrazoFrontalCodo_p1);
                    // Same five-series order as chart5, so each legend entry sits in the same slot
                    // in both groups.
                    chart9.Series.Add(serie_09_AntebrazoHorizontalCodo_p1);

                    // ####################
                    // 中心位移+反動 (10秒 - 右肩)
                    // ####################
                    //ChartArea1の設定
                    chart10.ChartAreas.Add("ChartArea1");
                    // chart10 holds the _p2 series of this group.
                    chart10.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart10.ChartAreas[0].AxisY.Interval = 15;  //目盛り幅
                    chart10.ChartAreas[0].AxisY.Minimum = 0;  //軸最小値
                    chart10.ChartAreas[0].AxisY.Maximum = 180;  //軸最大値
                    chart10.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    // The X minimum follows serie_10_AnguloFrontal_p2's first point when present.
                    if (serie_10_AnguloFrontal_p2 != null && serie_10_AnguloFrontal_p2.Points.Count > 0)
                    {
                        chart10.ChartAreas[0].AxisX.Minimum = serie_10_AnguloFrontal_p2.Points[0].XValue;
                    }
                    else
                    {
                        chart10.ChartAreas[0].AxisX.Minimum = 0;
                    }
                    chart10.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart10.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart10.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転

                    // Chartに系列を登録
                    chart10.Series.Add(serie_10_AnguloFrontal_p2);
                    chart10.Series.Add(serie_10_AnguloHorizontal_p2);
                    chart10.Series.Add(serie_10_AnguloCodo_p2);
                    chart10.Series.Add(serie_10_AntebrazoFrontalCodo_p2);
                    chart10.Series.Add(serie_10_AntebrazoHorizontalCodo_p2);

                    // ####################
                    // 中心位移+反動 (15秒 - 右肩)
                    // ####################
                    //ChartArea1の設定
                    chart11.ChartAreas.Add("ChartArea1");
                    // chart11 holds the _p3 series of this group.
                    chart11.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart11.ChartAreas[0].AxisY.Interval = 15;  //目盛り幅
                    chart11.ChartAreas[0].AxisY.Minimum = 0;  //軸最小値
                    chart11.ChartAreas[0].AxisY.Maximum = 180;  //軸最大値
                    chart11.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    // The X minimum follows serie_11_AnguloFrontal_p3's first point when present.
                    if (serie_11_AnguloFrontal_p3 != null && serie_11_AnguloFrontal_p3.Points.Count > 0)
                    {
                        chart11.ChartAreas[0].AxisX.Minimum = serie_11_AnguloFrontal_p3.Points[0].XValue;
                    }
                    else
                    {
                        chart11.ChartAreas[0].AxisX.Minimum = 0;
                    }
                    chart11.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart11.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart11.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転

                    // Chartに系列を登録
                    chart11.Series.Add(serie_11_AnguloFrontal_p3);
                    chart11.Series.Add(serie_11_AnguloHorizontal_p3);
                    chart11.Series.Add(serie_11_AnguloCodo_p3);
                    chart11.Series.Add(serie_11_AntebrazoFrontalCodo_p3);
                    chart11.Series.Add(serie_11_AntebrazoHorizontalCodo_p3);

                    // ####################
                    // 中心位移+反動 (20秒 - 右肩)
                    // ####################
                    //ChartArea1の設定
                    chart12.ChartAreas.Add("ChartArea1");
                    // chart12 holds the _p4 series and is the last block with a data-driven X
                    // minimum.
                    chart12.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart12.ChartAreas[0].AxisY.Interval = 15;  //目盛り幅
                    chart12.ChartAreas[0].AxisY.Minimum = 0;  //軸最小値
                    chart12.ChartAreas[0].AxisY.Maximum = 180;  //軸最大値
                    chart12.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    // The X minimum follows serie_12_AnguloFrontal_p4's first point when present.
                    if (serie_12_AnguloFrontal_p4 != null && serie_12_AnguloFrontal_p4.Points.Count > 0)
                    {
                        chart12.ChartAreas[0].AxisX.Minimum = serie_12_AnguloFrontal_p4.Points[0].XValue;
                    }
                    else
                    {
                        chart12.ChartAreas[0].AxisX.Minimum = 0;
                    }
                    chart12.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart12.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart12.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転

                    // Chartに系列を登録
                    chart12.Series.Add(serie_12_AnguloFrontal_p4);
                    chart12.Series.Add(serie_12_AnguloHorizontal_p4);
                    chart12.Series.Add(serie_12_AnguloCodo_p4);
                    chart12.Series.Add(serie_12_AntebrazoFrontalCodo_p4);
                    chart12.Series.Add(serie_12_AntebrazoHorizontalCodo_p4);
                    // ####################
                    // 90度 右肩
                    // ####################

                    //ChartArea1の設定
                    chart13.ChartAreas.Add("ChartArea1");
                    // chart13 and every block after it skip the data check: the frame axis always
                    // starts at 0, whatever frame the series begin at.
                    chart13.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart13.ChartAreas[0].AxisY.Interval = 15;  //目盛り幅
                    chart13.ChartAreas[0].AxisY.Minimum = 0;  //軸最小値
                    chart13.ChartAreas[0].AxisY.Maximum = 180;  //軸最大値
                    chart13.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    chart13.ChartAreas[0].AxisX.Minimum = 0;  //axis最小値
                    chart13.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart13.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart13.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転
                    // chart13 shows two series only, the frontal and elbow series of the serie_13
                    // 90 pair.
                    chart13.Series.Add(serie_13_90_AnguloFrontal);
                    chart13.Series.Add(serie_13_90_AnguloCodo);
                    // ####################
                    // 180度 右肩
                    // ####################
                    //ChartArea1の設定
                    chart14.ChartAreas.Add("ChartArea1");
                    // chart14 keeps the same 0..180 scale and frame axis from 0.
                    chart14.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart14.ChartAreas[0].AxisY.Interval = 15;  //目盛り幅
                    chart14.ChartAreas[0].AxisY.Minimum = 0;  //軸最小値
                    chart14.ChartAreas[0].AxisY.Maximum = 180;  //軸最大値
                    chart14.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    chart14.ChartAreas[0].AxisX.Minimum = 0;  //axis最小値
                    chart14.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart14.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart14.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転
                    // chart14 takes the 180 pair from the same serie_13 group.
                    chart14.Series.Add(serie_13_180_AnguloFrontal);
                    chart14.Series.Add(serie_13_180_AnguloCodo);
                    // ####################
                    // 90度 右肩
                    // ####################

                    //ChartArea1の設定
                    chart13_2.ChartAreas.Add("ChartArea1");
                    // chart13_2 has the same axis setup as chart13 but is filled from the serie_14
                    // group.
                    chart13_2.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart13_2.ChartAreas[0].AxisY.Interval = 15;  //目盛り幅
                    chart13_2.ChartAreas[0].AxisY.Minimum = 0;  //軸最小値
                    chart13_2.ChartAreas[0].AxisY.Maximum = 180;  //軸最大値
                    chart13_2.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    chart13_2.ChartAreas[0].AxisX.Minimum = 0;  //axis最小値
                    chart13_2.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart13_2.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart13_2.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転
                    // chart13_2 shows serie_14's 90 pair, frontal then elbow.
                    chart13_2.Series.Add(serie_14_90_AnguloFrontal);
                    chart13_2.Series.Add(serie_14_90_AnguloCodo);
                    // ####################
                    // 180度 右肩
                    // ####################
                    //ChartArea1の設定
                    chart14_2.ChartAreas.Add("ChartArea1");
                    // chart14_2 mirrors chart14 for the serie_14 group.
                    chart14_2.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart14_2.ChartAreas[0].AxisY.Interval = 15;  //目盛り幅
                    chart14_2.ChartAreas[0].AxisY.Minimum = 0;  //軸最小値
                    chart14_2.ChartAreas[0].AxisY.Maximum = 180;  //軸最大値
                    chart14_2.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    chart14_2.ChartAreas[0].AxisX.Minimum = 0;  //axis最小値
                    chart14_2.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart14_2.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart14_2.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転
                    // chart14_2 shows serie_14's 180 pair, frontal then elbow.
                    chart14_2.Series.Add(serie_14_180_AnguloFrontal);
                    chart14_2.Series.Add(serie_14_180_AnguloCodo);
                    // ####################
                    // 실험_15 (5초 자유 자세)
                    // ####################
                    //ChartArea1の設定
                    chart15.ChartAreas.Add("ChartArea1");
                    // chart15 and chart16 each show three series, frontal, horizontal and elbow,
                    // on the 0..180 scale from frame 0.
                    chart15.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart15.ChartAreas[0].AxisY.Interval = 15;  //目盛り幅
                    chart15.ChartAreas[0].AxisY.Minimum = 0;  //軸最小値
                    chart15.ChartAreas[0].AxisY.Maximum = 180;  //軸最大値
                    chart15.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    chart15.ChartAreas[0].AxisX.Minimum = 0;  //axis最小値
                    chart15.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart15.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart15.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転
                    // Three series in frontal, horizontal, elbow order; there are no forearm
                    // series in these two charts.
                    chart15.Series.Add(serie_15_AnguloFrontal);
                    chart15.Series.Add(serie_15_AnguloHorizontal);
                    chart15.Series.Add(serie_15_AnguloCodo);
                    // ####################
                    // 실험_16 (5초 직선 주먹 자세)
                    // ####################
                    //ChartArea1の設定
                    chart16.ChartAreas.Add("ChartArea1");
                    // chart16 repeats chart15's axes exactly.
                    chart16.ChartAreas[0].AxisY.Title = "Angulo"; //axis名
                    chart16.ChartAreas[0].AxisY.Interval = 15;  //目盛り幅
                    chart16.ChartAreas[0].AxisY.Minimum = 0;  //軸最小値
                    chart16.ChartAreas[0].AxisY.Maximum = 180;  //軸最大値
                    chart16.ChartAreas[0].AxisX.Title = "Frame"; //axis名
                    chart16.ChartAreas[0].AxisX.Minimum = 0;  //axis最小値
                    chart16.ChartAreas[0].AxisX.Interval = 10;  //目盛り幅
                    chart16.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                    chart16.ChartAreas[0].AxisX.LabelStyle.Angle = -90;  //axis目盛90度回転
                    // chart16 takes the serie_16 trio in the same order as chart15.
                    chart16.Series.Add(serie_16_AnguloFrontal);
                    chart16.Series.Add(serie_16_AnguloHorizontal);
                    chart16.Series.Add(serie_16_AnguloCodo);
                    #endregion
                }));
            }
            catch (Exception ex)
            {
                // The message and stack trace are logged together at Debug level and nothing is
                // rethrown, so the caller gets no sign of failure. Charts configured before the
                // exception keep their setup, and the later ones stay empty.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }
        #endregion // チャート値取得
    }
}
