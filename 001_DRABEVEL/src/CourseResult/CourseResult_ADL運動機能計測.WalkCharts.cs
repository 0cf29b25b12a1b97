/*
 * Builds the walking-test result visuals for a course result page: two step and hip-movement
 * charts rendered to images, and 3D skeleton snapshots at each step frame plus one combined
 * multi-frame image saved in the course folder. The chart path runs LoadChartInfo, which reads
 * serialized point lists from the course folder (first opening the recording through Open_WalkData
 * when the file is absent), then Get_ChartInfo, which re-plots those series onto the two charts.
 * The image path, GetWalkMultiImages, drives the shared player, the walk measurement control and
 * the PrintDialog capture flags through polling loops. Every polling loop sleeps briefly and pumps
 * pending window messages between checks, and most end early once _controlTime_ForceFinish is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Forms.DataVisualization.Charting;
using MathNet.Numerics;
using Series = System.Windows.Forms.DataVisualization.Charting.Series;
using System.Threading;
using DRABEVEL.Measure;
using DRABEVEL.Measure.運動機能計測;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_ADL運動機能計測.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_ADL運動機能計測 : CourseResult_Base
    {

        /// <summary>
        /// Returns false when wasGenerated is false, after only loading a previously saved
        /// ImageMultiFrame3D.png into imageMulti3D if one exists (otherwise imageMulti3D stays
        /// null). When wasGenerated is true it returns true on every path, whether capture
        /// completes, is cancelled through _controlTime_ForceFinish, or fails with a logged
        /// exception; only a completed capture sets imageMulti3D.
        /// </summary>
        private bool GetWalkMultiImages(int fileIndex, int menuIndex, bool wasGenerated, out System.Windows.Media.ImageSource imageMulti3D)
        {
            imageMulti3D = null;

            if (!wasGenerated)
            {
                if (System.IO.File.Exists(_folderCoursePath_Content[fileIndex] + "\\ImageMultiFrame3D.png"))
                {
                    // The System.Drawing bitmap is disposed when the using block ends, so the WPF
                    // image has to be produced inside it.
                    using (var savedBitmap = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(_folderCoursePath_Content[fileIndex] + "\\ImageMultiFrame3D.png"))
                    {
                        imageMulti3D = new BitMapTransform().ToWpfBitmap(savedBitmap);
                    }
                }

                return false;
            }

            //先ビデオ読み込みために、ビデオ開く
            while (true)
            {
                // Checked before the player test, so a cancel request stops the wait even if the
                // player never becomes ready.
                if (_controlTime_ForceFinish)
                {
                    return true;
                }

                //ビデオ開かれるまで待つ
                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged) break;

                // Sleeping and then pumping window messages lets the player finish loading while
                // this loop keeps polling.
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
            }

            //計測起動中
            if (CourseResultHelper.SelectedItem == menuIndex && MeasureHelper.measureControlPlay1 != null && MeasureHelper.measureControlPlay1
                .GetType() == typeof(DRABEVEL.Measure.運動機能計測.ADL運動機能計測_歩行計測))
            {
            }
            else
            {
                //ビデオを開く
                WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                {
                    // The flag is cleared before the file is re-sent, so the wait below blocks
                    // until the newly selected recording has loaded rather than passing on the
                    // previous one.
                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                    CourseResultHelper.SelectedItem = menuIndex;
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[fileIndex], CourseResultHelper.CourseResult_title);
                });
            }

            //ADL運動機能計測_歩行計測関係起動まで
            while (true)
            {
                //ビデオ開かれるまで待つ
                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged
                    && ((MeasureControlExtend)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).IsAnalized) break;

                // Besides the video being loaded, this loop also needs the measurement control to
                // report its analysis as finished, because the step frames and body height read
                // later come from it.
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (_controlTime_ForceFinish)
                {
                    return true;
                }
            }

            try
            {
                // The tool panel state is saved first, then switched to a fixed capture setup
                // (mirror off, depth mode 2, single-colour skeleton); the outer finally restores
                // it even when capture fails or is cancelled.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                    {
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);


                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);

                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);//骨格一色に出力する
                    });
                //マルチ画像
                Get_FrameList();

                try
                {
                    // Each step frame gets its own 3D snapshot, stored in _list_ImageSource_3D and
                    // saved as a PNG in the course folder.
                    for (int i = 0; i < _frameList.Count; i++)
                    {
                        // Get_FrameList only ever appends, so _frameList must hold only this run's
                        // frames when it is called.
                        var frame = _frameList[i];
                        //ファイルパス
                        var nameFile = "Image3D_" + WorkSpace.workSpace_playerControl1.startFrame.ToString("N0")
                                       + "_" + WorkSpace.workSpace_playerControl1.endFrame.ToString("N0") + "_" + frame + ".png";
                        // The name embeds the start and end frames formatted with "N0", which adds
                        // group separators, so a start of 1234 appears as 1,234.
                        string image3D_filePath = System.IO.Path.Combine(_folderCoursePath_Content[fileIndex], nameFile);

                        WorkSpace.workSpace_playerControl1.GoToFrame(frame);
                        // The seek completes asynchronously, so this waits until the player's
                        // current frame equals the requested one before capturing.
                        while (WorkSapace_PlayerControl.NumFrameVideo1 != frame)
                        {
                            if (WaitAndCheckFinalice())
                            {
                                return true;
                            }
                        }
                        Thread.Sleep(500);

                        // The multi-frame body painting is initialised again at every step frame.
                        OpenTK_Body.InitMultyPaintBody();
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetCurrent3DImage_Flag2 = true;
                        // Raising both flags requests a 3D screen capture; the capture is finished
                        // only when both flags have been cleared again.
                        while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            if (WaitAndCheckFinalice())
                            {
                                return true;
                            }
                        }

                        // A second capture is requested and only its result, Current3DImage2, is
                        // kept.
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetCurrent3DImage_Flag2 = true;
                        while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            if (WaitAndCheckFinalice())
                            {
                                return true;
                            }
                        }
                        ImageSource imageSource = PrintDialog.Current3DImage2.Clone();

                        // Cropping at full size produces a new BitmapSource from the clone with
                        // the same dimensions.
                        imageSource = new CroppedBitmap((BitmapSource)imageSource,
                            new System.Windows.Int32Rect(0, 0, (int)imageSource.Width, (int)imageSource.Height));
                        _list_ImageSource_3D.Add(imageSource);

                        //凍結
                        _list_ImageSource_3D[i].Freeze();

                        this.Dispatcher.Invoke(() =>
                        {
                            System.Windows.Forms.Application.DoEvents();
                            ManageImage.SaveDrawingToFile(_list_ImageSource_3D[i], image3D_filePath, 1, false);
                        });
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(100);
                    }

                    // Draws the accumulated multi-frame body before the camera is zoomed and
                    // turned for the combined image.
                    OpenTK_Body.DrawMultyPaintBody(20f, null,30f, OpenTK_Body.Type_DrawMultyPaintBody_PlaneView.NO_USE);

                    //３D部分マルチの倍率変更
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                    {
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Change3DZoomOut(15);
                        WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                    });

                    // The pause lets the view-change request issued above take effect before the
                    // next zoom.
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(500);
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                    {
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Change3DZoomIn(4);
                    });

                    HudDirectionControl.IsHide = true;

                    //ファイルパス
                    var imageMultyPaintBodyPath = "";
                    // Uses the same file name as the saved-image path at the top of this method,
                    // so a later call with wasGenerated false reloads this result.
                    imageMultyPaintBodyPath = _folderCoursePath_Content[fileIndex] + "\\ImageMultiFrame3D.png";

                    //３D画面カットトリミング
                    Thread.Sleep(500);
                    HudDirectionControl.IsHide = true;
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    // The same double capture request as used for each frame, here taken of the
                    // combined multi-frame view.
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        if (WaitAndCheckFinalice())
                        {
                            return true;
                        }
                    }

                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        if (WaitAndCheckFinalice())
                        {
                            return true;
                        }
                    }

                    ImageSource _3DImage = PrintDialog.Current3DImage2.Clone();

                    // 原因いまだ不明の３D画面ぽつんを隠すため
                    var cutTop = ((ADL運動機能計測_歩行計測)MeasureHelper.measureControlPlay1).AnkleToHead_cm < 160 ? (int)_3DImage.Height / 4 : (int)_3DImage.Height / 5;

                    //３D部分空きをカット
                    int cutImage_Left = (int)((int)_3DImage.Width * 1.05 / 11.5);
                    // Left and right margins are equal. For a 1150-pixel-wide capture: 1150 × 1.05
                    // / 11.5 = 105, so the crop becomes x 105, width 1150 − 210 = 940, height 800
                    // − 2 × cutTop.
                    int cutImage_Right = (int)((int)_3DImage.Width * 1.05 / 11.5);
                    _3DImage = new CroppedBitmap((BitmapSource)_3DImage,
                        new System.Windows.Int32Rect(cutImage_Left, cutTop, (int)_3DImage.Width - (cutImage_Left + cutImage_Right), (int)_3DImage.Height - (cutTop * 2)));

                    // imageMulti3D is assigned only after the whole capture and crop succeed, so a
                    // cancelled or failed run leaves it null.
                    imageMulti3D = _3DImage;

                    //凍結
                    imageMulti3D.Freeze();

                    this.Dispatcher.Invoke(() =>
                    {
                        ManageImage.SaveDrawingToFile(_3DImage, imageMultyPaintBodyPath, 1, false);
                    });
                }
                catch (Exception ex)
                {
                    // Errors during capture are logged and not rethrown, so the method still
                    // reports true.
                    LogOut.Write(ex, LogOut.LogLevel.Normal);
                }
                finally
                {
                    //良い動き方を画面記録完了後、色リセット
                    OpenTK_Body.EndMultyPaintBody();
                    // The finally clears the multi-paint colouring and shows the HUD again even
                    // after an error; a cancel return passes through it as well.
                    HudDirectionControl.IsHide = false;
                }
            }
            catch (Exception exce1)
            {
                LogOut.Write(exce1, LogOut.LogLevel.Normal);
            }
            finally
            {
                // Restores the tool panel values saved at the start of the try block, for every
                // outcome including a cancel return.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                {
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                });
            }

            return true;
        }
        /// <summary>
        /// One polling step shared by the capture loops: waits 10 ms, pumps window messages, then
        /// returns true when a forced finish was requested so the caller can return at once.
        /// </summary>
        private bool WaitAndCheckFinalice()
        {
            System.Threading.Thread.Sleep(10);
            System.Windows.Forms.Application.DoEvents();

            if (_controlTime_ForceFinish)
            {
                return true;
            }
            return false;
        }
        //マルチイメージを出力するから、画像情報が必要
        private void Get_FrameList()
        {
            try
            {
                for (int i = 0; i < ((ADL運動機能計測_歩行計測)MeasureHelper.measureControlPlay1).stepsHelper.Count; i++)
                {
                    _frameList.Add(((ADL運動機能計測_歩行計測)MeasureHelper.measureControlPlay1).stepsHelper.Get(i).numFrame);
                }
            }
            catch { }
        }
        /// <summary>
        /// Builds both charts from the series LoadChartInfo fills. Any exception, including one
        /// from a series that was never filled, is logged at Debug level and stops further chart
        /// building.
        /// </summary>
        private void Get_ChartInfo(int fileIndex, int menuIndex)
        {
            try
            {
                LoadChartInfo(fileIndex, menuIndex);

                //チャートの１
                var maxleg_X = -100000.0;
                var minleg_X = 100000.0;

                foreach (DataPoint datapoint in _serieRight_Position.Points)
                {
                    maxleg_X = maxleg_X < datapoint.YValues[0] ? datapoint.YValues[0] : maxleg_X;
                    minleg_X = minleg_X > datapoint.YValues[0] ? datapoint.YValues[0] : minleg_X;
                    // The V2 copies swap coordinates: the stored Y value goes on the X axis and
                    // the stored X value, the distance, goes on the vertical axis, so the walk
                    // runs upward in this tall chart.
                    _serieRight_PositionV2.Points.AddXY(datapoint.YValues[0], datapoint.XValue);
                }
                foreach (DataPoint datapoint in _serieLeft_Position.Points)
                {
                    maxleg_X = maxleg_X < datapoint.YValues[0] ? datapoint.YValues[0] : maxleg_X;
                    minleg_X = minleg_X > datapoint.YValues[0] ? datapoint.YValues[0] : minleg_X;
                    _serieLeft_PositionV2.Points.AddXY(datapoint.YValues[0], datapoint.XValue);
                }

                // This series is created here instead of in LoadChartInfo, so every call starts
                // with an empty correction copy.
                _serieCoxisMove_CorrectionV2 = new Series()
                {
                    ChartType = SeriesChartType.Line,
                    MarkerStyle = MarkerStyle.Circle,
                    XValueType = ChartValueType.Double,
                };
                foreach (DataPoint datapoint in _serieCoxisMove_Correction.Points)
                {
                    maxleg_X = maxleg_X < datapoint.YValues[0] ? datapoint.YValues[0] : maxleg_X;
                    minleg_X = minleg_X > datapoint.YValues[0] ? datapoint.YValues[0] : minleg_X;
                    _serieCoxisMove_CorrectionV2.Points.AddXY(datapoint.YValues[0], datapoint.XValue);
                }


                //Chartの読み込み
                chart2_1.ChartAreas.Add("ChartArea1");
                // Sizes the chart as a tall strip so the walking distance can run up the image.
                chart2_1.Height = 590;
                chart2_1.Width = 224;

                //マージンの設定
                var area = chart2_1.ChartAreas[0];

                // Chart areas are positioned in percentages of the chart: 5% in from the left and
                // top, covering 93% by 94%.
                area.Position = new ElementPosition(5, 5, 93, 94);

                //Axis X
                chart2_1.ChartAreas[0].AxisX.TitleFont = new System.Drawing.Font("MS Gothic", 9, System.Drawing.FontStyle.Regular);
                chart2_1.ChartAreas[0].AxisX.Title = "Ⅹ（ｍ）";
                chart2_1.ChartAreas[0].AxisX.TitleAlignment = System.Drawing.StringAlignment.Near;
                chart2_1.ChartAreas[0].AxisX.LabelStyle.Font = new System.Drawing.Font("MS Gothic", 11, System.Drawing.FontStyle.Regular);
                chart2_1.ChartAreas[0].AxisX.Interval = 0.05;

                // Rounds the lateral range outward to 0.05 steps so the axis starts and ends on a
                // tick.
                minleg_X = Fix_RangeToInterval(minleg_X, false, 0.05);//一番左の足
                maxleg_X = Fix_RangeToInterval(maxleg_X, true, 0.05);//一番右の足

                // Then widens the lateral range until it spans at least 0.3 m.
                Fix_Range(ref minleg_X, ref maxleg_X);

                chart2_1.ChartAreas[0].AxisX.Minimum = minleg_X;
                chart2_1.ChartAreas[0].AxisX.Maximum = maxleg_X;
                // The lateral axis is reversed and its labels turned 90 degrees to match the
                // narrow, rotated layout.
                chart2_1.ChartAreas[0].AxisX.IsReversed = true;
                chart2_1.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                chart2_1.ChartAreas[0].AxisX.IsMarginVisible = false;
                chart2_1.ChartAreas[0].AxisX.LabelStyle.Angle = 90;


                //Axis Y
                chart2_1.ChartAreas[0].AxisY.TitleFont = new System.Drawing.Font("MS Gothic", 9, System.Drawing.FontStyle.Regular);
                chart2_1.ChartAreas[0].AxisY.Title = "距離Ｚ（ｍ）";
                chart2_1.ChartAreas[0].AxisY.LabelStyle.Font = new System.Drawing.Font("MS Gothic", 11, System.Drawing.FontStyle.Regular);
                // Only a minimum is set for the distance axis, so the chart chooses the upper end
                // from the data.
                chart2_1.ChartAreas[0].AxisY.Minimum = 1;
                chart2_1.ChartAreas[0].AxisY.Interval = 0.5;
                chart2_1.ChartAreas[0].AxisY.IsReversed = false;
                chart2_1.ChartAreas[0].AxisY.IsLabelAutoFit = false;
                chart2_1.ChartAreas[0].AxisY.IsMarginVisible = false;

                //サリー
                chart2_1.Series.Add(_serieCoxisMove_CorrectionV2);
                chart2_1.Series.Add(_serieLeft_PositionV2);
                chart2_1.Series.Add(_serieRight_PositionV2);


                // Renders the WinForms chart to a bitmap for the WPF image element.
                imgChart2_1.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart2_1);

                //チャートの２

                chart2_2.ChartAreas.Add("ChartArea1");
                chart2_2.Height = 158;
                chart2_2.Width = 932;

                //マージンの設定
                var area2 = chart2_2.ChartAreas[0];
                area2.Position = new ElementPosition(5, 3, 90, 90);

                //Axis Y
                chart2_2.ChartAreas[0].AxisY.TitleFont = new System.Drawing.Font("MS Gothic", 9, System.Drawing.FontStyle.Regular);
                // The vertical axis is fixed at ±0.2 m in 0.1 m steps, so values outside that band
                // fall off the plot.
                chart2_2.ChartAreas[0].AxisY.Title = "上下Ｙ（ｍ）";
                chart2_2.ChartAreas[0].AxisY.LabelStyle.Font = new System.Drawing.Font("MS Gothic", 11, System.Drawing.FontStyle.Regular);
                chart2_2.ChartAreas[0].AxisY.Interval = 0.1;
                chart2_2.ChartAreas[0].AxisY.Minimum = -0.2;
                chart2_2.ChartAreas[0].AxisY.Maximum = 0.2;
                chart2_2.ChartAreas[0].AxisY.IsLabelAutoFit = false;

                //Axis X
                chart2_2.ChartAreas[0].AxisX.TitleFont = new System.Drawing.Font("MS Gothic", 9, System.Drawing.FontStyle.Regular);
                chart2_2.ChartAreas[0].AxisX.Title = "距離Ｚ（ｍ）";
                chart2_2.ChartAreas[0].AxisX.LabelStyle.Font = new System.Drawing.Font("MS Gothic", 11, System.Drawing.FontStyle.Regular);
                // The distance axis is fixed at 1–5 m and reversed, matching the direction used in
                // the first chart.
                chart2_2.ChartAreas[0].AxisX.Minimum = 1;
                chart2_2.ChartAreas[0].AxisX.Maximum = 5;
                chart2_2.ChartAreas[0].AxisX.Interval = 0.5;
                chart2_2.ChartAreas[0].AxisX.IsReversed = true;
                chart2_2.ChartAreas[0].AxisX.IsLabelAutoFit = false;

                chart2_2.Series.Add(_serieCoxisMove2);
                //左の足の点
                foreach (DataPoint datapoint in _serieLeft_Position.Points)
                {
                    // Each left footstep is marked at its distance along the bottom edge (−0.2)
                    // beneath the hip line.
                    _serieLeft_PositionV2_Vertical.Points.AddXY(datapoint.XValue, -0.2);
                }
                chart2_2.Series.Add(_serieLeft_PositionV2_Vertical);
                //右の足の点
                foreach (DataPoint datapoint in _serieRight_Position.Points)
                {
                    // Right footsteps are placed on the same bottom edge in their own colour.
                    _serieRight_PositionV2_Vertical.Points.AddXY(datapoint.XValue, -0.2);
                }
                chart2_2.Series.Add(_serieRight_PositionV2_Vertical);


                imgChart2_2.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart2_2);
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }
        /// <summary>
        /// Moves a value to a multiple of interval away from zero, rounding outward for the given
        /// end. Example for a maximum: 0.37 → remainder 0.02 → 0.35 + 0.05 = 0.40. For a minimum:
        /// −0.12 → 0.10 flipped to −0.10, minus 0.05 = −0.15, while a positive minimum of 0.12
        /// drops to 0.10. Zero gives a sign of 0 and returns 0.
        /// </summary>
        private double Fix_RangeToInterval(double range, bool isMax, double interval)
        {
            var sign = Math.Sign(range);
            range = range * sign;

            var modu = range % interval;

            if (isMax)
            {
                return (range - modu) * sign + (sign == 1 ? 1 : 0) * interval;
            }
            else
            {
                return (range - modu) * sign - (sign == -1 ? 1 : 0) * interval;
            }
        }
        /// <summary>
        /// Widens the range by 0.05 at a time, alternating and starting with the minimum, until the
        /// span is at least 0.3. Example: 0.10–0.25 → min 0.05, max 0.30, min 0.00, subject to
        /// floating-point rounding. A range already 0.3 or wider is unchanged.
        /// </summary>
        private void Fix_Range(ref double min_range, ref double max_range)
        {
            var isMax = true;
            while (max_range - min_range < 0.3)
            {
                if (isMax)
                {
                    min_range = min_range - 0.05;
                }
                else
                {
                    max_range = max_range + 0.05;
                }

                isMax = !isMax;
            }
        }
        /// <summary>
        /// Finds the course folder's ChartSeries_NotRotate.Info and deserializes its point lists
        /// into new series. If no file is found, it opens the recording and waits for analysis,
        /// then checks the fixed path once more. It returns silently if cancelled or if the file is
        /// still missing, leaving the previous series in place.
        /// </summary>
        private void LoadChartInfo(int fileIndex, int menuIndex)
        {
            var fileName = "";
            FileStream reader = null;
            try
            {
                //Chartの位置の情報の読み込み
                if (_folderCoursePath_Content.Length > fileIndex)
                {
                    // Any file whose path contains the name matches, and the first one in
                    // enumeration order wins.
                    var files = System.IO.Directory.GetFiles(_folderCoursePath_Content[fileIndex]);
                    foreach (var file in files)
                    {
                        //ファイルパスの名前のセットアップ
                        if (file.Contains("ChartSeries_NotRotate.Info"))
                        {
                            fileName = file;
                            break;
                        }
                    }
                }
                if (fileName == "")
                {
                    if (!Open_WalkData(fileIndex, menuIndex))
                    {
                        return;
                    }

                    if (File.Exists(System.IO.Path.Combine(_folderCoursePath_Content[fileIndex], "ChartSeries_NotRotate.Info")))
                    {
                        fileName = System.IO.Path.Combine(_folderCoursePath_Content[fileIndex], "ChartSeries_NotRotate.Info") ;
                    }
                    else
                    {
                        return;
                    }
                }

                // All series are recreated before reading, so a successful load never adds points
                // to old data.
                _serieCoxisMove = CreateSerie(SeriesChartType.Line);
                _serieCoxisMove_Correction = CreateSerie(SeriesChartType.Line);
                _serieCoxisMove2 = CreateSerie(SeriesChartType.Line);
                _serie = CreateSerie(SeriesChartType.Line);
                _serieLeft = CreateSerie(SeriesChartType.Point, System.Drawing.Color.Red, 15, "LEFT STEP");
                _serieRight = CreateSerie(SeriesChartType.Point, System.Drawing.Color.Blue, 15, "RIGHT STEP");
                _serieLeft_Position = CreateSerie(SeriesChartType.Point, System.Drawing.Color.Red, 15, "FootstepLeft");
                _serieRight_Position = CreateSerie(SeriesChartType.Point, System.Drawing.Color.Blue, 15, "FootstepRight");
                _serieLeft_PositionV2 = CreateSerie(SeriesChartType.Point, System.Drawing.Color.Red, 15, "FootstepLeft");
                _serieRight_PositionV2 = CreateSerie(SeriesChartType.Point, System.Drawing.Color.Blue, 15, "FootstepRight");
                _serieLeft_PositionV2_Vertical = CreateSerie(SeriesChartType.Point, System.Drawing.Color.Red, 15, "FootstepLeft");
                _serieRight_PositionV2_Vertical = CreateSerie(SeriesChartType.Point, System.Drawing.Color.Blue, 15, "FootstepRight");

                // The stream is closed in finally, including when a read throws.
                reader = new FileStream(fileName, FileMode.Open);
                var bf1 = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The binder limits deserialization to Point and List-of-Point types; anything
                // else throws.
                bf1.Binder = new ChartSeriesBinder();

                // The lists are read back in a fixed order: whole path, left steps, right steps,
                // hip movement, corrected hip movement, second hip movement. The file must have
                // been written in this same order.
                ChargeListPointInSerie((List<System.Windows.Point>)bf1.Deserialize(reader), _serie);

                ChargeListPointInSerie((List<System.Windows.Point>)bf1.Deserialize(reader), _serieLeft);
                foreach (DataPoint point in _serieLeft.Points)
                {
                    // Each step point is labelled with its own Y value as text.
                    point.Label = point.YValues[0].ToString();
                }

                ChargeListPointInSerie((List<System.Windows.Point>)bf1.Deserialize(reader), _serieRight);
                foreach (DataPoint point in _serieRight.Points)
                {
                    point.Label = point.YValues[0].ToString();
                }

                ChargeListPointInSerie((List<System.Windows.Point>)bf1.Deserialize(reader), _serieCoxisMove);

                ChargeListPointInSerie((List<System.Windows.Point>)bf1.Deserialize(reader), _serieCoxisMove_Correction);

                ChargeListPointInSerie((List<System.Windows.Point>)bf1.Deserialize(reader), _serieCoxisMove2);

                //追加データ
                try
                {
                    // These six lists are optional: if one fails to read, the rest keep their
                    // earlier contents and the error is ignored. The two footstep position series,
                    // which Get_ChartInfo relies on, come only from this block.
                    ChargeListPointInSerie((List<System.Windows.Point>)bf1.Deserialize(reader), _serieKneeLeft_Correction);
                    ChargeListPointInSerie((List<System.Windows.Point>)bf1.Deserialize(reader), _serieKneeRight_Correction);
                    ChargeListPointInSerie((List<System.Windows.Point>)bf1.Deserialize(reader), _serieKneeLeftToSpineDistant);
                    ChargeListPointInSerie((List<System.Windows.Point>)bf1.Deserialize(reader), _serieKneeRightToSpineDistant);
                    ChargeListPointInSerie((List<System.Windows.Point>)bf1.Deserialize(reader), _serieLeft_Position);
                    ChargeListPointInSerie((List<System.Windows.Point>)bf1.Deserialize(reader), _serieRight_Position);
                }
                catch { }
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }
        /// <summary>
        /// Every series gets line-or-point type, circle markers and double X values. Colour, marker
        /// size and name are set only when given, otherwise chart defaults apply.
        /// </summary>
        private Series CreateSerie(
            SeriesChartType type,
            System.Drawing.Color? color = null,
            int? markerSize = null,
            string name = null)
        {
            var ser = new Series()
            {
                ChartType = type,
                MarkerStyle = MarkerStyle.Circle,
                XValueType = ChartValueType.Double,
            };

            if (color.HasValue)
            {
                ser.Color = color.Value;
            }
            if (markerSize.HasValue)
            {
                ser.MarkerSize = markerSize.Value;
            }
            if (name != null)
            {
                ser.Name = name;
            }

            return ser;
        }
        /// <summary>
        /// Appends each point as an X/Y pair without clearing the series first.
        /// </summary>
        private void ChargeListPointInSerie(List<System.Windows.Point> list, Series serie)
        {
            foreach (System.Windows.Point point in list)
            {
                serie.Points.AddXY(point.X, point.Y);
            }
        }
        /// <summary>
        /// Makes sure the recording for this menu entry is loaded and analysed by the walk
        /// measurement control. Returns false if a forced finish interrupts either wait, and true
        /// once analysis is complete.
        /// </summary>
        private bool Open_WalkData(int fileIndex, int menuIndex)
        {
            if (CourseResultHelper.SelectedItem == menuIndex && MeasureHelper.measureControlPlay1 != null && MeasureHelper.measureControlPlay1
                .GetType() == typeof(DRABEVEL.Measure.運動機能計測.ADL運動機能計測_歩行計測))
            {
            }
            else
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                {
                    // Cleared first so the wait below sees the new file's load, not an earlier
                    // one.
                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                    CourseResultHelper.SelectedItem = menuIndex;

                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[fileIndex], CourseResultHelper.CourseResult_title);
                });
            }

            //ビデオ開かれるまで待つ
            while (true)
            {
                //ビデオ開かれるまで待つ
                if (WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged) break;

                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (_controlTime_ForceFinish)
                {
                    return false;
                }
            }

            //Debug
            if (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 != null && DRABEVEL.Measure.MeasureHelper.measureControlPlay1
               .GetType() == typeof(DRABEVEL.Measure.運動機能計測.ADL運動機能計測_歩行計測))
            {
            }
            else
            {
                // When the active measurement is not the walk type, it is loaded explicitly for
                // the current play file and a Normal-level note is logged.
                this.Dispatcher.Invoke(() =>
                {
                    //デブック用　データのコメントが空と便利
                    LogOut.WriteLine("注意！　必要の計測「" + "ADL運動機能計測_歩行計測" + "」が合ってない。開く。（データのコメントが空だかもしれない。）", LogOut.LogLevel.Normal);
                    DRABEVEL.Measure.MeasureHelper.Charge_MeasureControl("ADL運動機能計測_歩行計測", WorkSpace.playFileName1, 1, "", true, false);
                });
            }

            //ファイル読み込まれるまで
            while (true)
            {
                // Waits for the measurement control's analysis to finish before the caller reads
                // its results.
                if (((MeasureControlExtend)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).IsAnalized) break;

                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (_controlTime_ForceFinish)
                {
                    return false;
                }
            }

            System.Windows.Forms.Application.DoEvents();
            // A final message pump and short pause after analysis, before reporting success.
            System.Threading.Thread.Sleep(100);

            return true;
        }
        //チャート情報ファイルに許可する型だけを読み込む
        private sealed class ChartSeriesBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Returning null lets the formatter resolve the type normally, but only for Point and
            /// Point[] from WindowsBase and for a mscorlib List whose element type is WindowsBase
            /// Point. Null names and any other type raise a SerializationException naming the type.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (assemblyName != null && typeName != null)
                {
                    if (assemblyName.StartsWith("WindowsBase,", StringComparison.Ordinal)
                        && (typeName == "System.Windows.Point" || typeName == "System.Windows.Point[]"))
                    {
                        return null;
                    }
                    if (assemblyName.StartsWith("mscorlib,", StringComparison.Ordinal)
                        && typeName.StartsWith("System.Collections.Generic.List`1[[System.Windows.Point, WindowsBase,", StringComparison.Ordinal))
                    {
                        return null;
                    }
                }
                throw new System.Runtime.Serialization.SerializationException("許可されていない型: " + typeName);
            }
        }
    }
}
