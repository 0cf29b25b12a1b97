/*
 * Builds the on-screen range-of-motion report for one course. It draws a radar chart of fifteen
 * scores and reads the score.csv files from several per-step folders. It also captures a cropped
 * lateral image for the web report. The per-step folders come from folderCoursePath_Content: index
 * 0 is where the captured image is written, and indexes 1, 2, 3, 5, 6 and 7 are read for step
 * results. Each reader appends formatted angles to its own text blocks, and every control change
 * goes through Dispatcher.Invoke, so the readers can be called from a worker thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Forms.DataVisualization.Charting;
using System.IO;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Drawing.Text;
using System.Printing;
using System.Drawing.Printing;
using System.Threading;
using DRABEVEL.Properties;

namespace DRABEVEL.CourseResult
{
    public partial class CourseResult_所作美ROM : Window
    {
        /// <summary>
        /// Builds the radar series from scoreMap off the UI thread, then adds the chart area,
        /// background and series to chart1 inside a single Dispatcher.Invoke. Each call adds
        /// another chart area and another series, and the configuration always targets
        /// ChartAreas[0].
        /// </summary>
        private void GetChart_Score()
        {
            // serie is a field, so the series built here replaces any earlier one held by the
            // window, but an earlier series already added to chart1 stays in chart1.
            serie = new Series();
            serie.ChartType = SeriesChartType.Radar;

            // The order of these fifteen values matters: each is paired by position with a letter
            // in XValues. For example, scoreMap["頸部前傾"] is the fourth value and is plotted at "D".
            int[] YValues = new[] {
                scoreMap["動作時のバランス"],
                scoreMap["左右のバランス"],
                scoreMap["ねじれ_回旋"],
                scoreMap["頸部前傾"],
                scoreMap["肩内旋"],
                scoreMap["肩関節柔軟性"],
                scoreMap["腹圧ヌケ傾向"],
                scoreMap["骨盤前傾傾向"],
                scoreMap["骨盤後傾傾向"],
                scoreMap["体側の柔軟性"],
                scoreMap["股関節屈曲"],
                scoreMap["股関節伸展"],
                scoreMap["軸足安定性"],
                scoreMap["膝関節リスク"],
                scoreMap["足関節柔軟性"]
            };

            // These letters are the radar spoke labels. There must be exactly as many as YValues
            // so the two arrays bind one to one.
            string[] XValues = new[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O" };

            System.Drawing.Font fSeries = new System.Drawing.Font("Yu Gothic UI", 14);
            serie.Font = fSeries;
            // DataBindXY takes the Y values as a params array of sequences, so YValues is wrapped
            // in a one-element array to give one Y value per point.
            serie.Points.DataBindXY(XValues, new[] { YValues });

            serie.MarkerStyle = MarkerStyle.None;
            serie.BorderWidth = 2;
            serie.Color = System.Drawing.Color.Red;


          

            //--- Properties using custom attributes {NON-STANDARD PROPERTIES}
            //--- Set series to use line drawing style
            serie["RadarDrawingStyle"] = "Line";

            //--- Set series to use circular labels style
            serie["CircularLabelsStyle"] = "Horizontal";

            // Dispatcher.Invoke is synchronous: chart1 belongs to the window's UI thread, and the
            // method does not return until the chart has been configured there.
            Dispatcher.Invoke(() =>
            {
                // The background image is registered in chart1.Images under a name, and BackImage
                // then refers to it by that name rather than by the bitmap.
                NamedImage image1 = new NamedImage("backgroundImage", Properties.Resources.所作美RangeOfMotion_Report_GraphBackground);
                chart1.Images.Add(image1);
                chart1.BackImage = "backgroundImage";

                //--- Configure chart area axes to use Radial
                chart1.ChartAreas.Add("ChartArea1");
                chart1.ChartAreas[0].AxisY.Title = "";
                // The scores are drawn on a fixed 0–100 scale with grid rings every 20 (0, 20, 40,
                // 60, 80, 100). Values outside that range do not rescale the chart.
                chart1.ChartAreas[0].AxisY.Interval = 20;
                chart1.ChartAreas[0].AxisY.Minimum = 0;
                chart1.ChartAreas[0].AxisY.Maximum = 100;
                chart1.ChartAreas[0].AxisY.LabelStyle.Font = new System.Drawing.Font("Yu Gothic UI", 8);

                chart1.ChartAreas[0].AxisY.LineColor = System.Drawing.Color.Gray;
                chart1.ChartAreas[0].AxisY.LineWidth = 1;
                chart1.ChartAreas[0].AxisY.MajorTickMark.Enabled = false;

                chart1.ChartAreas[0].AxisY.MajorGrid.LineWidth = 1;
                chart1.ChartAreas[0].AxisY.MajorGrid.LineColor = System.Drawing.Color.Gray;

                chart1.ChartAreas[0].AxisX.Title = "";
                // The X axis starts at 1 with one step per point, which keeps the fifteen spokes
                // at A through O.
                chart1.ChartAreas[0].AxisX.Minimum = 1;
                chart1.ChartAreas[0].AxisX.Interval = 1;

                // With Auto off, the plot fills 90% of the area in each direction with a 5% margin
                // on every side, which keeps the radar centred over the background image.
                chart1.ChartAreas[0].InnerPlotPosition.Auto = false;
                chart1.ChartAreas[0].InnerPlotPosition.Width = 90;
                chart1.ChartAreas[0].InnerPlotPosition.Height = 90;
                chart1.ChartAreas[0].InnerPlotPosition.X = 5;
                chart1.ChartAreas[0].InnerPlotPosition.Y = 5;

                // The series is added last, after the area and axes exist, so it binds to the
                // configured ChartArea1.
                chart1.Series.Add(serie);
            });

        }

        /// <summary>
        /// Reads the front-snapshot result from the step folder at index 1 and writes the shoulder,
        /// hip and knee values as centimetres. Any exception, such as a missing folder or a short
        /// CSV row, is swallowed. Text blocks already set before the failure keep their values.
        /// </summary>
        private void GetResult_FrontSnap()
        {
            try
            {
                string ScorePath = null;
                // Index 1 exists only when the array has at least two folders. With fewer,
                // ScorePath stays null and nothing is shown.
                if (folderCoursePath_Content.Length >= 2) // フル動作が終了していなければ、1をとれない
                {
                    // Takes the first file whose full path contains "score.csv" but not ".Bak".
                    // When several match, the choice depends on the order Directory.GetFiles
                    // returns them in.
                    string[] HistFiles = Directory.GetFiles(folderCoursePath_Content[1]);

                    foreach (string fltmp in HistFiles)
                    {
                        if (fltmp.Contains("score.csv") && !fltmp.Contains(".Bak"))
                        {
                            ScorePath = fltmp;
                            break;
                        }
                    }
                }

                // The description text is set only when a score file was found, so with no file
                // the text blocks keep whatever they held before.
                if (ScorePath != null && File.Exists(ScorePath))
                {
                    Dispatcher.Invoke(() =>
                    {
                        txtFrontSnap_Description.Text = "平行とのずれ";
                    });

                    CsvFileReader reader = new CsvFileReader(ScorePath);
                    CsvRow rTmp = new CsvRow();

                    // The first row is a header and is read once to skip it. Later rows are
                    // treated as a key in column 0 and a value in column 1.
                    reader.ReadRow(rTmp); // Header

                    while (reader.ReadRow(rTmp))
                    {
                        // Rows with keys not listed here are ignored. Values that fail to parse as
                        // decimal leave their text block unchanged.
                        switch (rTmp[0])
                        {
                            case "肩の全額面での角度":
                                decimal ShoulderTmp;
                                if (decimal.TryParse(rTmp[1], out ShoulderTmp))
                                {
                                    Dispatcher.Invoke(() =>
                                    {
                                        // The stored value is multiplied by 10 and shown with one
                                        // decimal and a literal "cm" suffix. For example, 0.834
                                        // becomes 8.34 and is shown as "8.3cm". Text is assigned
                                        // rather than appended, so calling this method twice does
                                        // not duplicate it.
                                        txtFrontSnap_Shoulder.Text = (ShoulderTmp * 10).ToString("0.0cm");
                                    });
                                }
                                break;
                            case "腰の全額面での角度":
                                decimal HipTmp;
                                if (decimal.TryParse(rTmp[1], out HipTmp))
                                {
                                    Dispatcher.Invoke(() =>
                                    {
                                        txtFrontSnap_Hip.Text = (HipTmp * 10).ToString("0.0cm");
                                    });
                                }
                                break;
                            case "膝の全額面での角度":
                                decimal KneeTmp;
                                if (decimal.TryParse(rTmp[1], out KneeTmp))
                                {
                                    Dispatcher.Invoke(() =>
                                    {
                                        txtFrontSnap_Knee.Text = (KneeTmp * 10).ToString("0.0cm");
                                    });
                                }
                                break;
                        }
                    }
                }   
            }
            catch
            {
                // Every exception is ignored, so a failed read leaves the report partly filled
                // without any message.
                ;
            }

        }

        /// <summary>
        /// Reads the horizontal shoulder twist from the step folder at index 2 and appends it to
        /// txtWalk_1_2_Angle. The text block is appended to, so each call adds another block of
        /// text.
        /// </summary>
        private void GetResult_OneLegRight()
        {
            try
            {
                string ScorePath = null;
                // The index is checked against the array length before use. With three folders or
                // fewer, no file is read.
                if (2 < folderCoursePath_Content.Length) // フル動作が終了していなければ、1をとれない
                {
                    string[] HistFiles = Directory.GetFiles(folderCoursePath_Content[2]);

                    foreach (string fltmp in HistFiles)
                    {
                        if (fltmp.Contains("score.csv") && !fltmp.Contains(".Bak"))
                        {
                            ScorePath = fltmp;
                            break;
                        }
                    }
                }

                if (ScorePath != null && File.Exists(ScorePath))
                {

                    CsvFileReader reader = new CsvFileReader(ScorePath);
                    CsvRow rTmp = new CsvRow();

                    reader.ReadRow(rTmp); // Header

                    while (reader.ReadRow(rTmp))
                    {
                        switch (rTmp[0])
                        {
                            case "水平面での左右肩間の角度":
                                decimal Walk_1_2_Horizon;
                                if (decimal.TryParse(rTmp[1], out Walk_1_2_Horizon))
                                {

                                    Dispatcher.Invoke(() =>
                                    {
                                        // The value's sign is flipped for the right leg. For
                                        // example, -3.24 is shown as "3.2°" under a two-line
                                        // heading. "N1" uses the current culture, so large values
                                        // get group separators.
                                        txtWalk_1_2_Angle.Text += "【水平面の" + Environment.NewLine + "ねじれ】" + Environment.NewLine + (-1 * Walk_1_2_Horizon).ToString("N1") + "°";
                                    });
                                }
                                break;
                        }
                    }
                }
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        /// The left-leg counterpart of GetResult_OneLegRight. It reads the same key from the folder
        /// at index 3 and appends to txtWalk_2_2_Angle.
        /// </summary>
        private void GetResult_OneLegLeft()
        {
            try
            {
                string ScorePath = null;
                if (3 < folderCoursePath_Content.Length) // フル動作が終了していなければ、1をとれない
                {
                    string[] HistFiles = Directory.GetFiles(folderCoursePath_Content[3]);

                    foreach (string fltmp in HistFiles)
                    {
                        if (fltmp.Contains("score.csv") && !fltmp.Contains(".Bak"))
                        {
                            ScorePath = fltmp;
                            break;
                        }
                    }
                }

                if (ScorePath != null && File.Exists(ScorePath))
                {
                    CsvFileReader reader = new CsvFileReader(ScorePath);
                    CsvRow rTmp = new CsvRow();

                    reader.ReadRow(rTmp); // Header

                    while (reader.ReadRow(rTmp))
                    {
                        switch (rTmp[0])
                        {
                            case "水平面での左右肩間の角度":
                                decimal Walk_2_2_Horizon;
                                if (decimal.TryParse(rTmp[1], out Walk_2_2_Horizon))
                                {

                                    Dispatcher.Invoke(() =>
                                    {
                                        // Unlike the right leg, the sign is kept. For example,
                                        // -3.24 is shown as "-3.2°".
                                        txtWalk_2_2_Angle.Text += "【水平面の" + Environment.NewLine + "ねじれ】" + Environment.NewLine + Walk_2_2_Horizon.ToString("N1") + "°";
                                    });
                                }
                                break;
                        }
                    }
                }
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        /// Reads the folder at index 6 and appends two values: the horizontal pelvis twist to
        /// txtWalk_3_2_Angle_1 and the support-leg extension to txtWalk_3_2_Angle_2. Each is
        /// appended only if its row is present and parses.
        /// </summary>
        private void GetResult_StrideRight()
        {
            try
            {
                string ScorePath = null;
                if (6 < folderCoursePath_Content.Length) // フル動作が終了していなければ、1をとれない
                {
                    string[] HistFiles = Directory.GetFiles(folderCoursePath_Content[6]);

                    foreach (string fltmp in HistFiles)
                    {
                        if (fltmp.Contains("score.csv") && !fltmp.Contains(".Bak"))
                        {
                            ScorePath = fltmp;
                            break;
                        }
                    }
                }

                if (ScorePath != null && File.Exists(ScorePath))
                {
                    CsvFileReader reader = new CsvFileReader(ScorePath);
                    CsvRow rTmp = new CsvRow();

                    reader.ReadRow(rTmp); // Header

                    while (reader.ReadRow(rTmp))
                    {
                        switch (rTmp[0])
                        {
                            case "水平面での骨盤角度":
                                decimal Walk_3_2_Horizon;
                                if (decimal.TryParse(rTmp[1], out Walk_3_2_Horizon))
                                {

                                    Dispatcher.Invoke(() =>
                                    {
                                        // The pelvis twist is sign-flipped for the right side, as
                                        // in GetResult_OneLegRight.
                                        txtWalk_3_2_Angle_1.Text += "【水平面の" + Environment.NewLine + "ねじれ】" + Environment.NewLine + (-1 * Walk_3_2_Horizon).ToString("N1") + "°";
                                    });
                                }
                                break;
                            case "矢状面での軸足伸展角度":
                                decimal Walk_3_2_Sagital;
                                if (decimal.TryParse(rTmp[1], out Walk_3_2_Sagital))
                                {

                                    Dispatcher.Invoke(() =>
                                    {
                                        // The extension angle keeps its sign on both sides.
                                        txtWalk_3_2_Angle_2.Text += "【伸展】" + Environment.NewLine + Walk_3_2_Sagital.ToString("N1") + "°";
                                    });
                                }
                                break;
                        }
                    }
                }
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        /// The left-side counterpart of GetResult_StrideRight, reading the folder at index 7.
        /// Neither value is sign-flipped here.
        /// </summary>
        private void GetResult_StrideLeft()
        {
            try
            {
                string ScorePath = null;
                if (7 < folderCoursePath_Content.Length) // フル動作が終了していなければ、1をとれない
                {
                    string[] HistFiles = Directory.GetFiles(folderCoursePath_Content[7]);

                    foreach (string fltmp in HistFiles)
                    {
                        if (fltmp.Contains("score.csv") && !fltmp.Contains(".Bak"))
                        {
                            ScorePath = fltmp;
                            break;
                        }
                    }
                }

                if (ScorePath != null && File.Exists(ScorePath))
                {
                    CsvFileReader reader = new CsvFileReader(ScorePath);
                    CsvRow rTmp = new CsvRow();

                    reader.ReadRow(rTmp); // Header

                    while (reader.ReadRow(rTmp))
                    {
                        switch (rTmp[0])
                        {
                            case "水平面での骨盤角度":
                                decimal Walk_4_2_Horizon;
                                if (decimal.TryParse(rTmp[1], out Walk_4_2_Horizon))
                                {

                                    Dispatcher.Invoke(() =>
                                    {
                                        txtWalk_4_2_Angle_1.Text += "【水平面の" + Environment.NewLine + "ねじれ】" + Environment.NewLine + (Walk_4_2_Horizon).ToString("N1") + "°";
                                    });
                                }
                                break;
                            case "矢状面での軸足伸展角度":
                                decimal Walk_4_2_Sagital;
                                if (decimal.TryParse(rTmp[1], out Walk_4_2_Sagital))
                                {

                                    Dispatcher.Invoke(() =>
                                    {
                                        txtWalk_4_2_Angle_2.Text += "【伸展】" + Environment.NewLine + (Walk_4_2_Sagital).ToString("N1") + "°";
                                    });
                                }
                                break;
                        }
                    }
                }
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        /// Reads the arms-raised result from the folder at index 5 and appends four arm angles
        /// (right and left, coronal and sagittal) to their own text blocks. Like the other readers,
        /// it appends text and swallows every exception.
        /// </summary>
        private void GetResult_Banzai()
        {
            try
            {
                string ScorePath = null;
                if (folderCoursePath_Content.Length >= 5) // フル動作が終了していなければ、1をとれない
                {
                    string[] HistFiles = Directory.GetFiles(folderCoursePath_Content[5]);

                    foreach (string fltmp in HistFiles)
                    {
                        if (fltmp.Contains("score.csv") && !fltmp.Contains(".Bak"))
                        {
                            ScorePath = fltmp;
                            break;
                        }
                    }
                }

                if (ScorePath != null && File.Exists(ScorePath))
                {
                    CsvFileReader reader = new CsvFileReader(ScorePath);
                    CsvRow rTmp = new CsvRow();

                    reader.ReadRow(rTmp); // Header

                    while (reader.ReadRow(rTmp))
                    {
                        switch (rTmp[0])
                        {
                            // Each case parses column 1 independently. One bad value skips only
                            // its own text block and does not affect the other three.
                            case "右_鎖骨上腕角度":
                                decimal Angle_1;
                                if (decimal.TryParse(rTmp[1], out Angle_1))
                                {

                                    Dispatcher.Invoke(() =>
                                    {
                                        txtBanzai_RightArmCoronalAngel.Text += "【右肩】" + Environment.NewLine + Angle_1.ToString("N1") + "°";
                                    });
                                }
                                break;
                            case "左_鎖骨上腕角度":
                                decimal Angle_2;
                                if (decimal.TryParse(rTmp[1], out Angle_2))
                                {

                                    Dispatcher.Invoke(() =>
                                    {
                                        txtBanzai_LeftArmCoronalAngel.Text += "【左肩】" + Environment.NewLine + Angle_2.ToString("N1") + "°";
                                    });
                                }
                                break;
                            case "右_上腕矢状面角度":
                                decimal Angle_3;
                                if (decimal.TryParse(rTmp[1], out Angle_3))
                                {

                                    Dispatcher.Invoke(() =>
                                    {
                                        txtBanzai_RightArmSagitalAngel.Text += "【右前後】" + Environment.NewLine + Angle_3.ToString("N1") + "°";
                                    });
                                }
                                break;
                            case "左_上腕矢状面角度":
                                decimal Angle_4;
                                if (decimal.TryParse(rTmp[1], out Angle_4))
                                {

                                    Dispatcher.Invoke(() =>
                                    {
                                        txtBanzai_LeftArmSagitalAngel.Text += "【左前後】" + Environment.NewLine + Angle_4.ToString("N1") + "°";
                                    });
                                }
                                break;
                        }
                    }
                }
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        /// Captures the colour view with guide lines on and most overlays off, keeps the middle
        /// half of the frame, and saves it as ImageWeb_01_1.png in folderCoursePath_Content[0].
        /// When SaveForUpload is set, it also saves a copy into pathUploadData. The tool-panel
        /// settings are saved first with KeepValues and put back with RestoreValues at the end.
        /// </summary>
        private void Get_LateralImage_ForWeb(bool SaveForUpload, string pathUploadData)
        {
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_GuideLineSelect(true);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_ProtractorSelect(false);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_MarkerSelect(false);
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);

            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_PrivacyModoSelect(false);

            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_GuideLineSelect(false);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_ProtractorSelect(false);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_MarkerSelect(false);

            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);  // 黄色ボーン
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_FusionSelect(false);


            // This pause gives the views time to apply the new overlay settings before the capture
            // is requested.
            System.Threading.Thread.Sleep(500);

            // GetImage_Flag is set before the capture request, so the wait loop below cannot see
            // both flags false before the capture has started.
            PrintDialog.GetImage_Flag = true;

            // The view switch runs on the workspace's own dispatcher because it belongs to that
            // window's thread.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                System.Threading.Thread.Sleep(100);

                PrintDialog.GetVideoImage_Flag1 = true;
            }));

            // Waits until both PrintDialog flags are false again, checking every 10 ms. DoEvents
            // pumps pending messages so the capture can finish while this thread is blocked here.
            while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                // When controlTime_ForceFinish is set, the method returns at once and no image is
                // saved.
                if (controlTime_ForceFinish)
                    return;
            }
            // A clone is taken so that later captures written to PrintDialog.VideoImage do not
            // change this image.
            ImageWeb_01_1 = PrintDialog.VideoImage.Clone();

            // A quarter of the width is trimmed from each side, keeping the middle half. For
            // example, a width of 1920 gives limitWidth 480 and a crop rectangle from x = 480 that
            // is 960 wide, at full height.
            int limitWidth = (int)ImageWeb_01_1.Width / 4;

            // The captured image is cast to DrawingImage and rendered to a bitmap before cropping,
            // because CroppedBitmap needs a BitmapSource. This cast fails if the capture holds
            // another image type.
            ImageWeb_01_1 = new System.Windows.Media.Imaging.CroppedBitmap(ManageImage.ToBitmapSource((System.Windows.Media.DrawingImage)ImageWeb_01_1), new System.Windows.Int32Rect(limitWidth, 0, (int)ImageWeb_01_1.Width - limitWidth * 2, (int)ImageWeb_01_1.Height));
            // Freezing the cropped image lets it be used from the dispatcher thread in the save
            // call below.
            ImageWeb_01_1.Freeze();

            if (ImageWeb_01_1 != null)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    System.Windows.Forms.Application.DoEvents();
                    // This first save is not inside the try block, so a failure here propagates
                    // out of the Invoke call.
                    ManageImage.SaveDrawingToFile(ImageWeb_01_1, folderCoursePath_Content[0] + "\\ImageWeb_01_1.png", 1d, false);
                    try
                    {
                        // Only the upload copy's failures are swallowed, so the local image is
                        // still kept when the upload folder cannot be written.
                        if (SaveForUpload)
                            ManageImage.SaveDrawingToFile(ImageWeb_01_1, pathUploadData + "\\ritsui-sisei.png", 1d, false);
                    }
                    catch
                    {
                        ;
                    }
                }));
            }

            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
        }
    }
}
