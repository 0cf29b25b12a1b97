/*
 * Builds the continuous walking-measurement result window, which shows one set of report pages for
 * each measured exercise folder and lets the user toggle, print, zoom, compare and export them.
 * AddPages creates the pages and fills repotPages_dic and the selection checkboxes; SetNumPages
 * and GetVisiblePages then walk that dictionary, so both depend on which pages are Visible.
 * GenerateContent fills visible pages and calls GenerateReportCsv. For each exercise,
 * GenerateReportCsv may first make the workspace load that exercise's video, then writes a table
 * CSV from the score file and a chart CSV of joint-derived values. PDF_AutoSave renders visible
 * pages to PDF and can hand its export time to CSV_AutoSave. Any content folder holding a file
 * named "SKIP" is left out of pages and CSVs.
 */
using DRABEVEL.ComparativeReport;
using DRABEVEL.ComparativeReport.OpenDialog;
using DRABEVEL.CourseResult.歩行計測総合PAGES;
using DRABEVEL.Lib;
using DRABEVEL.Measure;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using Path = System.IO.Path;
using OpenCvSharp;
using System.Printing;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_歩行計測コース_総合_連続.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_歩行計測コース_総合_連続 : CourseResult_Base
    {
        #region コンストラクタ・デストラクタを含めてメモリ解放系
        /// <summary>
        /// The version value goes to the base class unchanged. Button visibility is decided from
        /// the shown course's info, and any exception is only logged, so the window is still built
        /// with those buttons left as they are in the XAML.
        /// </summary>
        public CourseResult_歩行計測コース_総合_連続(string folderCoursePath, byte version = 1 /*0:V2021, 1:V2019以前*/) : base(folderCoursePath, version)
        {
            InitializeComponent();

            try {
                // The zoom button is shown only when the course ID is exactly "WALK008".
                if (CourseResultHelper.ShowCourseXml.courseInfo.CourseID == "WALK008")
                {
                    btZoom.Visibility = Visibility.Visible;
                }

                if (CourseResultHelper.ShowCourseXml.courseInfo.CompareReportID != "")
                {
                    btCompare.Visibility = Visibility.Visible;
                }

                bool isAlreadyFinish;

                // The re-export button appears when either a CSV output folder or a PDF output
                // folder is configured; either call returning a non-empty path is enough.
                if (!String.IsNullOrEmpty(CSV_Output.GetCsvOutputDirectory("DRABEVEL_CSV_OutputFolderPath.txt")) ||
                    !String.IsNullOrEmpty(PDFOutput.GetPdfOutputDirectory(out isAlreadyFinish))
                    )
                {
                    btExportCSV.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// Holds every created report page, keyed as ReportID plus the zero-based exercise index in
        /// brackets, for example "_2019Main[0]". The same string is used as the selection checkbox
        /// Name, which is how the check handlers find their page. Page numbering, printing and
        /// content generation all iterate its values.
        /// </summary>
        Dictionary<string, 歩行計測総合PAGES.歩行計測総合PAGES> repotPages_dic = new Dictionary<string, 歩行計測総合PAGES.歩行計測総合PAGES>();


        /// <summary>
        /// Sets the force-finish flag on every page before the base close logic runs, so that
        /// page-level work checking that flag can stop.
        /// </summary>
        protected override void BeforeSuddenClose()
        {
            foreach (var item in repotPages_dic.Values)
            {
                item.ControlTime_ForceFinish = true;
            }

            base.BeforeSuddenClose();
        }
        #endregion コンストラクタ・デストラクタを含めてメモリ解放系

        #region ウィンドウ関連イベント
        /// <summary>
        /// Pages must exist before numbering. When every content folder contains a "SKIP" file
        /// there is nothing to generate, so the main window is re-enabled here and the method
        /// returns before any content or PDF work.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AddPages();
            SetNumPages();

            var doGenerateContent = false;
            foreach (var folderPath in _folderCoursePath_Content)
            {
                if (!File.Exists(Path.Combine(folderPath, "SKIP")))
                {
                    doGenerateContent = true;
                    break;
                }
            }
            if (!doGenerateContent)
            {
                MainWindow.myMainWindows.IsEnabled = true;
                return;
            }

            // The callback passed here runs PDF_AutoSave with the previous-output check and with
            // report CSV export both turned on.
            CommonGenerateContent(GenerateContent, () => {
                PDF_AutoSave(true, true);       // <<<"印刷＆保存"と"自動保存のチェック"を兼ねる場合
            });
        }

        /// <summary>
        /// Turns the mouse wheel into horizontal scrolling: a Delta of +120 moves the offset 120
        /// units left, and -120 moves it right. Marking the event handled keeps the wheel from
        /// reaching other handlers.
        /// </summary>
        private void HorizontalScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - e.Delta);
            e.Handled = true;
        }
        #endregion ウィンドウ関連イベント

        #region 印刷表示制御
        /// <summary>
        /// Shows the page that matches the checkbox, renumbers visible pages, then generates
        /// content for pages that are visible but not yet generated. After that, a PDF is saved
        /// with no previous-output check and no report CSV export.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var cb = (CheckBox)sender;
            歩行計測総合PAGES.歩行計測総合PAGES repotPage;
            if (repotPages_dic.TryGetValue(cb.Name, out repotPage))
            {
                repotPage.Visibility = Visibility.Visible;
            }
            SetNumPages();
            CommonGenerateContent(GenerateContent, () => {      // <<<"印刷＆保存"より"自動保存"を優先したい場合
                // 通常より効果が弱い簡易版を実行（コンテンツが全部あるかチェックなし）
                PDF_AutoSave(false, false);
            });
        }

        /// <summary>
        /// Hides the matching page and renumbers the rest. No content needs generating for a hidden
        /// page, so the PDF is saved straight away, again with no previous-output check and no CSV
        /// export.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var cb = (CheckBox)sender;
            歩行計測総合PAGES.歩行計測総合PAGES repotPage;
            if (repotPages_dic.TryGetValue(cb.Name, out repotPage))
            {
                repotPage.Visibility = Visibility.Collapsed;
            }
            SetNumPages();
            // 通常より効果が弱い簡易版を実行（コンテンツが全部あるかチェックなし）
            PDF_AutoSave(false, false);
        }

        /// <summary>
        /// Prints only the grids of pages that are currently visible, in dictionary order.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            CommonPrint(grid_controls, GetVisiblePages(), true);
        }
        #endregion 印刷表示制御

        #region CSV出力ファイル制御

        /// <summary>
        /// The callback receives the folder the user chose. It first makes sure the report CSVs
        /// exist in the course folder, then copies each exercise's table and chart CSV there under
        /// the same file name; a missing source file is skipped.
        /// </summary>
        private void btCSV_OUT_Click(object sender, RoutedEventArgs e)
        {
            CommonOutputCsv((saveDirectoryPath) =>
            {
                try
                {
                    GenerateReportCsv();
                    for (var i = 0; i < _folderCoursePath_Content.Length; i++)
                    {
                        var tableCsvFilePath = Path.Combine(CourseResultHelper.GetCourseFolderPath, GetReportTableCsvFileName(i));
                        var chartCsvFilePath = Path.Combine(CourseResultHelper.GetCourseFolderPath, GetReportChartCsvFileName(i));
                        var newTableCsvFilePath = Path.Combine(saveDirectoryPath, GetReportTableCsvFileName(i));
                        var newChartCsvFilePath = Path.Combine(saveDirectoryPath, GetReportChartCsvFileName(i));

                        if (File.Exists(tableCsvFilePath))
                        {
                            // File.Copy without an overwrite flag throws when the target already
                            // exists, and that exception is handled by the catch below.
                            File.Copy(tableCsvFilePath, newTableCsvFilePath);
                        }
                        if (File.Exists(chartCsvFilePath))
                        {
                            File.Copy(chartCsvFilePath, newChartCsvFilePath);
                        }
                    }
                }
                catch (Exception e2)
                {
                    // The error text is logged as well as shown. The dialog is raised through the
                    // application dispatcher, because this callback is not known to run on the UI
                    // thread.
                    string txt_error = Application.Current.TryFindResource("CSV_Create_ErrorText").ToString();
                    LogOut.WriteLine(txt_error, LogOut.LogLevel.Normal);
                    LogOut.Write(e2, LogOut.LogLevel.Normal);

                    //<<<<<<<<<<<<<【Application.Current.Dispatcher.Invoke－ハンドルされていないExceptionでクラッシュするバグ対策】
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        string txt_title = Application.Current.TryFindResource("CSV_Create_Error").ToString();
                        AlertDialog dialog = new AlertDialog(txt_title, txt_error, AlertDialog.typeButton.OK, true);
                        dialog.ShowDialog();
                    });
                }
            });
        }

        #endregion CSV出力ファイル制御

        #region ズーム
        /// <summary>
        /// Zooms over the same visible-page list that is used for printing.
        /// </summary>
        private void BtZoom_Click(object sender, RoutedEventArgs e)
        {
            CommonZoom(grid_controls, GetVisiblePages());
        }
        #endregion

        #region 比較帳票
        /// <summary>
        /// Opens the comparison-report file dialog modally over this window, titled by the course
        /// title in square brackets.
        /// </summary>
        private void btCompare_Click(object sender, RoutedEventArgs e)
        {
            OpenDialog_OneFile dialog;
            var title_Display = "[" + CourseResultHelper.ShowCourseXml.courseInfo.CourseName + "]";
            var title_Report = "[" + CourseResultHelper.ShowCourseXml.courseInfo.CourseTitle + "]";
            dialog = new OpenDialog_OneFile(_folderCoursePath, "比較帳票", new string[] { title_Report });
            dialog.Height = 700;
            dialog.Width = 730;
            dialog.Owner = this;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.ShowDialog();
        }
        #endregion

        #region CSV自動出力


        /// <summary>
        /// Re-exports data that was already auto-exported, but only after the user confirms.
        /// Cancelling returns before any file is touched.
        /// </summary>
        private void btExportCSV_Click(object sender, RoutedEventArgs e)
        {
            //=============================================
            // データチェック
            //=============================================
            string title = "注意❕";
            string body = "自動出力したデータを再度出力します。" + Environment.NewLine + "出力してもよろしいですか？";
            AlertDialog dialog = new AlertDialog(title, body, AlertDialog.typeButton.CANCEL_OK, true);
            dialog.Owner = this;
            dialog.ShowDialog();

            if (dialog.CancelPressed == true)
            {
                return;
            }
            else
            {
                //================================================
                // CSV2ファイルが見つからなければここで作成
                //================================================
                if (!CSV2_Generate.CheckIfExistDataCSV2(CourseResultHelper.GetCourseFolderPath))
                {
                    // CSV2 data is generated for the whole course folder only when the existence
                    // check reports it missing.
                    CSV2_Generate.GenerateAllCSV2(CourseResultHelper.GetCourseFolderPath);
                }
            }
            //=============================================
            // CSV出力
            //=============================================
            CSV_Output.CSV2_Save(CourseResultHelper.GetCourseFolderPath, true);

            // With reportCsv true, the report table and chart CSVs are auto-output along with the
            // PDF, and the previous-output check is skipped.
            PDF_AutoSave(false, true);

            // Waits half a second on the UI thread, then gives focus back to the main window.
            Thread.Sleep(500);
            MainWindow.myMainWindows.Focus();
            //==============================================================================
        }
        #endregion

        #region ページ順序
        /// <summary>
        /// For every exercise index and every report page in the course definition, creates a page
        /// unless that exercise's folder holds "SKIP". Only the IDs "_2019Main" and "_2019Main_V2"
        /// produce a page; any other ID yields null and is ignored. Every page gets the whole
        /// content-folder array plus its own index.
        /// </summary>
        private void AddPages()
        {
            // Comments are read once here and shared by all pages.
            var comments = GetComment();
            for (var numExercise = 0; numExercise < _folderCoursePath_Content.Length; numExercise++)
            {
                foreach (var reportPage in CourseResultHelper.ShowCourseXml.courseInfo.ReportPages)
                {
                    if (File.Exists(Path.Combine(_folderCoursePath_Content[numExercise], "SKIP")))
                    {
                        continue;
                    }

                    歩行計測総合PAGES.歩行計測総合PAGES repotPage = (reportPage.ReportID == "_2019Main") ? (歩行計測総合PAGES.歩行計測総合PAGES)new _2019Main(_folderCoursePath, comments, _folderCoursePath_Content, numExercise) :
                                                        (reportPage.ReportID == "_2019Main_V2") ? (歩行計測総合PAGES.歩行計測総合PAGES)new _2019Main_V2(_folderCoursePath, comments, _folderCoursePath_Content, numExercise) : null;
                    if (repotPage != null)
                    {
                        // A ReportID that appears twice in ReportPages for the same exercise would
                        // give a duplicate key, and Dictionary.Add throws on that.
                        repotPages_dic.Add(reportPage.ReportID + "[" + numExercise.ToString() + "]", repotPage);
                        // OutputFlag sets the starting visibility. Pages without SelectFlag get no
                        // checkbox, so they keep that visibility for the life of the window.
                        repotPage.Visibility = (reportPage.OutputFlag) ? Visibility.Visible : Visibility.Collapsed;
                        stackPanel_Main.Children.Add((UIElement)repotPage);

                        if (reportPage.SelectFlag)
                        {
                            // The label is looked up as resource "walking_report_name_" plus the
                            // ID. The exercise number is shown 1-based, so index 0 becomes 【1回目】.
                            var name = Application.Current.TryFindResource("walking_report_name_" + reportPage.ReportID);
                            CheckBox newCheck = new CheckBox();
                            // Must match the dictionary key written above, or the check handlers
                            // will not find the page.
                            newCheck.Name = reportPage.ReportID + "[" + numExercise.ToString() + "]";
                            newCheck.Content = Convert.ToString(name) + "【" +(numExercise+1).ToString() + "回目】";
                            newCheck.IsChecked = reportPage.OutputFlag;
                            newCheck.Checked += new RoutedEventHandler(CheckBox_Checked);
                            newCheck.Unchecked += new RoutedEventHandler(CheckBox_Unchecked);
                            sPanel_select.Children.Add(newCheck);
                        }
                    }
                }
            }
        }
        #endregion

        #region ページ採番制御
        /// <summary>
        /// Collects the printable grids of each visible page into one flat list. Each page can add
        /// several grids, so the list length is the number of printed sheets, not the number of
        /// pages.
        /// </summary>
        private List<Visual> GetVisiblePages()
        {
            var ret = new List<Visual>();
            foreach (var repotPage in repotPages_dic.Values)
            {
                if (repotPage.Visibility == Visibility.Visible)
                {
                    ret.AddRange(repotPage.GetGridToPrint());
                }
            }
            return ret;
        }

        /// <summary>
        /// Numbers the visible pages one after another. Each page gets the next free number and
        /// returns the number after its last sheet. For example, if the first visible page has two
        /// sheets it gets 1 and returns 3, and the next visible page starts at 3.
        /// </summary>
        private void SetNumPages()
        {
            int newNumPage = 1;
            foreach (var repotPage in repotPages_dic.Values)
            {
                if (repotPage.Visibility == Visibility.Visible)
                {
                    newNumPage = repotPage.SetNumPage(newNumPage);
                }
            }
        }
        #endregion ページ採番制御

        #region コンテンツ制御
        /// <summary>
        /// Only visible pages that have not been generated yet are built, so toggling a checkbox
        /// back on later does not rebuild a page. Report CSVs follow, and any exception is logged
        /// without being rethrown.
        /// </summary>
        private void GenerateContent()
        {
            try
            {
                foreach (var page in repotPages_dic.Values)
                {
                    if (page.Visibility == Visibility.Visible && !page.IsGenerated)
                    {
                        page.GenerateContent();
                    }
                }
                this.GenerateReportCsv();
            }
            catch(Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// For each exercise, writes "Report_Table_n.csv" and "Report_Chart_n.csv" into the course
        /// folder. Exercises with "SKIP" are passed over, and so are exercises whose two files both
        /// exist already. Exceptions are logged and shown in a dialog through the application
        /// dispatcher.
        /// </summary>
        private void GenerateReportCsv()
        {
            try
            {
                //表csv生成
                for (var numExercise = 0; numExercise < _folderCoursePath_Content.Length; numExercise++)
                {
                    var reportTableCsvPath = Path.Combine(CourseResultHelper.GetCourseFolderPath, GetReportTableCsvFileName(numExercise));
                    var reportChartCsvPath = Path.Combine(CourseResultHelper.GetCourseFolderPath, GetReportChartCsvFileName(numExercise));

                    if (File.Exists(Path.Combine(_folderCoursePath_Content[numExercise], "SKIP")))
                    {
                        continue;
                    }

                    if (File.Exists(reportTableCsvPath) && File.Exists(reportChartCsvPath))
                    {
                        continue;
                    }

                    // A video reload is needed unless this exercise is already selected and the
                    // active measure control is a 歩行計測_2019 instance.
                    if (
                        (CourseResultHelper.SelectedItem != numExercise) ||
                        (MeasureHelper.measureControlPlay1 == null) ||
                        (MeasureHelper.measureControlPlay1.GetType() != typeof(Measure.歩行計測_2019))
                    )
                    {
                        // Runs synchronously on the workspace dispatcher. It clears the loaded
                        // flag before selecting this exercise, so the wait below cannot be ended
                        // by a flag left over from an earlier video.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            //選択がなくなったら動画再生開始
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                            CourseResultHelper.SelectedItem = numExercise;
                            //------------------------------------------------------------
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[numExercise], CourseResultHelper.CourseResult_title);
                        }));

                        // Polls every 10 ms, pumping pending messages each time, until the player
                        // reports the video loaded. The force-finish flag is the only way out
                        // besides loading; when it is set, the method returns and the remaining
                        // exercises get no CSVs.
                        while (
                                (WorkSpace.workSpace_playerControl1 == null) ||
                                (WorkSpace.workSpace_playerControl1.IsVideoCharged == false)
                        )
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();  // UI処理を優先させ、Invokeの完了を待つ
                            if (_controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                    }

                    // Both files are regenerated when either one is missing.
                    GenerateTableCsv(reportTableCsvPath, numExercise);

                    GenerateChartCsv(reportChartCsvPath, numExercise);
                }
            }
            catch (Exception e2)
            {
                string txt_error = Application.Current.TryFindResource("CSV_Create_ErrorText").ToString();
                LogOut.WriteLine(txt_error, LogOut.LogLevel.Normal);
                LogOut.Write(e2, LogOut.LogLevel.Normal);

                //<<<<<<<<<<<<<【Application.Current.Dispatcher.Invoke－ハンドルされていないExceptionでクラッシュするバグ対策】
                Application.Current.Dispatcher.Invoke(() =>
                {
                    string txt_title = Application.Current.TryFindResource("CSV_Create_Error").ToString();
                    AlertDialog dialog = new AlertDialog(txt_title, txt_error, AlertDialog.typeButton.OK, true);
                    dialog.ShowDialog();
                });
            }
        }
        #endregion コンテンツ制御

        #region PDF自動出力
        /// <summary>
        /// doPreviusCheck lets the stored previous-output info veto the save. The PDF is created on
        /// this window's dispatcher from the visible pages, and the output-control info is saved
        /// afterwards.
        /// </summary>
        private void PDF_AutoSave(bool doPreviusCheck, bool reportCsv)
        {

            if (doPreviusCheck)
            {
                if (!CourseResultHelper.Check_PdfOutputControlInfo(_folderCoursePath_Content))
                    return;
            }

            DateTime exportTime = DateTime.MinValue;
            this.Dispatcher.Invoke((Action)delegate
            {
                // Dispatcher.Invoke is synchronous, so exportTime has been set by the time the
                // next line runs.
                exportTime = CourseResultHelper.CreateCoursePDF(GetVisiblePages(), false);
            });

            //前回検査PDF情報出力
            CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);

            // When PDF creation returns DateTime.MinValue, the current time stamps the CSV output
            // instead.
            if (reportCsv)
            {
                CSV_AutoSave((exportTime == DateTime.MinValue) ? DateTime.Now : exportTime);
            }
        }
        #endregion PDF自動出力

        #region CSV出力
        /// <summary>
        /// One-based file name: index 0 gives "Report_Table_1.csv".
        /// </summary>
        string GetReportTableCsvFileName(int numExercise)
        {
            return "Report_Table_" + (numExercise + 1).ToString() + ".csv";
        }
        
        string GetReportChartCsvFileName(int numExercise)
        {
            return "Report_Chart_" + (numExercise + 1).ToString() + ".csv";
        }

        /// <summary>
        /// Makes sure the report CSVs exist, then auto-outputs each exercise's pair under labels
        /// such as "TABLE（1回目）" and "CHART（1回目）" for index 0, all stamped with the same export
        /// time.
        /// </summary>
        private void CSV_AutoSave(DateTime exportTime)
        {
            GenerateReportCsv();
            for (var i = 0; i < _folderCoursePath_Content.Length; i++)
            {
                var tableCsvFilePath = Path.Combine(CourseResultHelper.GetCourseFolderPath, GetReportTableCsvFileName(i));
                var chartCsvFilePath = Path.Combine(CourseResultHelper.GetCourseFolderPath, GetReportChartCsvFileName(i));
                var appendDir = "（" + (i + 1).ToString() + "回目）";

                CourseResultHelper.AutoOutput_ReportCsv(tableCsvFilePath, "TABLE"+appendDir, exportTime);
                CourseResultHelper.AutoOutput_ReportCsv(chartCsvFilePath, "CHART"+ appendDir, exportTime);

            }
        }

        /// <summary>
        /// Uses the first file in the exercise folder whose name ends with "score.csv". When there
        /// is no such file, nothing is written. Each source row needs at least five cells, because
        /// cells 0 to 4 are read directly.
        /// </summary>
        private void GenerateTableCsv(string savePath, int numExercise)
        {
            var scoreCsvPath = "";
            if (_folderCoursePath_Content.Length > numExercise)
            {
                var files = System.IO.Directory.GetFiles(_folderCoursePath_Content[numExercise]);
                foreach (var file in files)
                {
                    if (file.EndsWith("score.csv"))
                    {
                        scoreCsvPath = file;
                        break;
                    }
                }
            }
            if (!String.IsNullOrEmpty(scoreCsvPath) && File.Exists(scoreCsvPath))
            {
                using (var csvRead = new CsvFileReader(scoreCsvPath))
                {

                    using (var csvWrite = new CsvFileWriter(savePath))
                    {
                        CsvRow row = new CsvRow();
                        CsvRow newrow = new CsvRow();
                        newrow.Add("ValueName");
                        newrow.Add("StepLength(m)");
                        newrow.Add("StepWidth(m)");
                        newrow.Add("Speed(m/min)");
                        newrow.Add("Frame");
                        csvWrite.WriteRow(newrow);

                        // Reads and discards the source file's first row, so only the rows after
                        // it are copied.
                        csvRead.ReadRow(row);

                        while (csvRead.ReadRow(row))
                        {
                            newrow.Clear();
                            // Renames the three average rows to Japanese labels; for example
                            // "Left_Average" becomes "平均-左". Other names pass through unchanged.
                            newrow.Add((row[0] == "Left_Average") ? "平均-左" : (row[0] == "Right_Average") ? "平均-右" : (row[0] == "Total_Average") ? "平均" : row[0]);
                            // A "ー" cell is written as an empty cell; any other value is copied as
                            // it is.
                            newrow.Add((row[1] == "ー") ? "" : row[1]);
                            newrow.Add((row[2] == "ー") ? "" : row[2]);
                            newrow.Add((row[3] == "ー") ? "" : row[3]);
                            newrow.Add((row[4] == "ー") ? "" : row[4]);
                            csvWrite.WriteRow(newrow);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Converts radians to degrees: π/2 gives 90.0 and π/4 gives 45.0.
        /// </summary>
        double RadianToDegree(double angle)
        {
            return angle * 180.0 / System.Math.PI;
        }
        /// <summary>
        /// Reads the first file matching "Kinect-Csv2-*.csv" in the exercise folder and returns
        /// without writing when there is none. Body frames are replayed through
        /// Generic_AnalyzeBody, and each accepted frame is matched to the CSV row with the same
        /// frame number. That row gives Frame, Time and BodyID; the remaining columns are computed
        /// from joint positions.
        /// </summary>
        private void GenerateChartCsv(string savePath, int numExercise)
        {
            string kinectCsv2Path = "";
            if (_folderCoursePath_Content.Length > numExercise)
            {
                var files = Directory.GetFiles(_folderCoursePath_Content[numExercise], "Kinect-Csv2-*.csv");
                if (files.Length > 0)
                {
                    kinectCsv2Path = files[0];
                }
            }
            if (kinectCsv2Path == "")
            {
                return;
            }

            using (var csvFileRead = new CsvFileReader(kinectCsv2Path))
            {
                using (var csvFileWriter = new CsvFileWriter(savePath))
                {
                    var init = false;
                    var rowRead = new CsvRow();
                    var rowWrite = new CsvRow();

                    rowWrite.Add("Frame");
                    rowWrite.Add("Time");
                    rowWrite.Add("BodyID");
                    rowWrite.Add("SpineBase_X(m)");
                    rowWrite.Add("SpineBase_Y(m)");
                    rowWrite.Add("SpineBase_Z(m)");
                    rowWrite.Add("SpineBase_Up＆Down(m)");
                    rowWrite.Add("AnkleLeft_Z-AnkleRight_Z(m)");
                    rowWrite.Add("TrunkFlexion");//2019は未出力
                    rowWrite.Add("LateralTrunkTilt");//2019は未出力
                    rowWrite.Add("KneeExtension_Left");//2019は未出力
                    rowWrite.Add("KneeExtension_Right");//2019は未出力
                    rowWrite.Add("KneeAlignment_Left");//2019は未出力
                    rowWrite.Add("KneeAlignment_Right");//2019は未出力
                    rowWrite.Add("LegSagittalSwing_Left");//2019は未出力
                    rowWrite.Add("LegSagittalSwing_Right");//2019は未出力
                    rowWrite.Add("ArmSagittalSwing_Left");//2019は未出力
                    rowWrite.Add("ArmSagittalSwing_Right");//2019は未出力
                    csvFileWriter.WriteRow(rowWrite);

                    // Skips the source header row. After this, the reader only moves forward as
                    // frames arrive.
                    csvFileRead.ReadRow(rowRead);

                    // Captured and assigned inside the per-frame callback, so this state carries
                    // over from one frame to the next.
                    double spineBaseY_initial = 0;
                    long measureTimestamp;
                    long measureTimestamp_Min;
                    TimeSpan startTime_TotalMeasureDevice;
                    TimeSpan startTime_FromMeasureMin;
                    MeasureHelper.Generic_AnalyzeBody(
                        1,//計測中は指定しておく　スケルトンを一つでも見つけたら強制Finish
                        delegate (SpheresList sphereList, long numFrame)
                        {
                            // Despite the names, each of these flags is true when the joint is not
                            // in the Tracking state.
                            var csv2_ankleLeftTracking = (sphereList.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking);
                            var csv2_ankleRightTracking = (sphereList.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking);
                            var csv2_kneeLeftTracking = (sphereList.GetJointTrakingState(13) != SpheresList.Sphere.JointTrackingState.Tracking);
                            var csv2_kneeRightTracking = (sphereList.GetJointTrakingState(17) != SpheresList.Sphere.JointTrackingState.Tracking);

                            // A frame is dropped when both ankles are untracked, when either ankle
                            // is untracked while spine-base Z is below 15.0, or when an ankle and
                            // the knee on the same side are both untracked.
                            if (
                                    (csv2_ankleLeftTracking && csv2_ankleRightTracking) ||
                                    ((csv2_ankleLeftTracking || csv2_ankleRightTracking) && (sphereList.GetPositionSphere(0).Z < 15.0f)) ||
                                    (csv2_ankleLeftTracking && csv2_kneeLeftTracking) ||
                                    (csv2_ankleRightTracking && csv2_kneeRightTracking)
                                )//骨格が最低限確認できなければアウト
                            {
                                return;
                            }

                            // The first accepted frame fixes the baseline height, so the
                            // up-and-down column starts at 0.000 and later values are offsets from
                            // it.
                            if (init == false)
                            {
                                spineBaseY_initial = sphereList.GetPositionSphere(0).Y / 10.0f;
                                init = true;
                            }

                            // Always reads at least one new row per accepted frame, then keeps
                            // reading until cell 0 equals the frame number. If the file ends
                            // first, the frame is dropped.
                            csvFileRead.ReadRow(rowRead);//刺激度CSVの中で該当のフレームにするまで読み飛ばす
                            while (
                            (rowRead.Count > 0) &&
                            (numFrame.ToString() != rowRead[0])
                            )
                            {
                                var result = csvFileRead.ReadRow(rowRead);
                                if (result == false)
                                    return;
                            }

                            rowWrite.Clear();
                            rowWrite.Add(rowRead[0]);
                            rowWrite.Add((rowRead.Count > 1) ? rowRead[1] : "");
                            rowWrite.Add((rowRead.Count > 2) ? rowRead[2] : "");

                            // Positions are divided by 10.0f here, as is the ankle Z difference
                            // below. Positions are written with three decimals (N3) and every
                            // angle is rounded to whole degrees (N0).
                            OpenTK.Vector3 spineShoulderLocation = sphereList.GetPositionSphere(20) / 10.0f;
                            OpenTK.Vector3 spineBaseLocation = sphereList.GetPositionSphere(0) / 10.0f;

                            rowWrite.Add(spineBaseLocation.X.ToString("N3"));
                            rowWrite.Add(spineBaseLocation.Y.ToString("N3"));
                            rowWrite.Add(spineBaseLocation.Z.ToString("N3"));
                            rowWrite.Add((spineBaseLocation.Y - spineBaseY_initial).ToString("N3"));

                            OpenTK.Vector3 ankleLeftLocation = sphereList.GetPositionSphere(14);
                            OpenTK.Vector3 ankleRightLocation = sphereList.GetPositionSphere(18);

                            rowWrite.Add(((ankleLeftLocation.Z - ankleRightLocation.Z) / 10.0f).ToString("N3"));

                            //前後屈
                            //2019はAngleで出力（2019でCsvがAngleでなかったとしても）
                            var trunkFlesion = (-1.0) * RadianToDegree(System.Math.Atan((spineShoulderLocation.Z - spineBaseLocation.Z) / (spineShoulderLocation.Y - spineBaseLocation.Y)));
                            // Sideways tilt in degrees, worked out the same way from the X offset
                            // over the Y rise, without the sign flip.
                            var lateralTrunkTilt = RadianToDegree(System.Math.Atan((spineShoulderLocation.X - spineBaseLocation.X) / (spineShoulderLocation.Y - spineBaseLocation.Y)));
                            rowWrite.Add(trunkFlesion.ToString("N0"));
                            rowWrite.Add(lateralTrunkTilt.ToString("N0"));

                            //膝伸展

                            // KneeExtension_Left
                            OpenTK.Vector3 kneeLeftLocation = sphereList.GetPositionSphere(13);
                            OpenTK.Vector3 hipLeftLocation = sphereList.GetPositionSphere(12);
                            // Uses only Y and Z. It takes the angle between the knee-to-hip and
                            // knee-to-ankle vectors and subtracts it from 180. A straight leg has
                            // opposite vectors, so cos is -1, the angle is 180 and the value is 0;
                            // a right-angled knee gives 90.
                            var kneeExtension_Left =
                            180.0 - RadianToDegree(System.Math.Acos((
                                ((hipLeftLocation.Y - kneeLeftLocation.Y)*(ankleLeftLocation.Y - kneeLeftLocation.Y)) +
                                ((hipLeftLocation.Z - kneeLeftLocation.Z)*(ankleLeftLocation.Z - kneeLeftLocation.Z))
                                ) / (System.Math.Sqrt(System.Math.Pow(hipLeftLocation.Y - kneeLeftLocation.Y, 2.0) + System.Math.Pow(hipLeftLocation.Z - kneeLeftLocation.Z, 2.0)) *
                                 System.Math.Sqrt(System.Math.Pow(ankleLeftLocation.Y - kneeLeftLocation.Y, 2.0) + System.Math.Pow(ankleLeftLocation.Z - kneeLeftLocation.Z, 2.0)))));
                            rowWrite.Add(kneeExtension_Left.ToString("N0"));

                            OpenTK.Vector3 kneeRightLocation = sphereList.GetPositionSphere(17);
                            OpenTK.Vector3 hipRightLocation = sphereList.GetPositionSphere(16);
                            // Same calculation with the right hip, knee and ankle.
                            var kneeExtension_Right =
                            180.0 - RadianToDegree(System.Math.Acos((
                                ((hipRightLocation.Y - kneeRightLocation.Y) * (ankleRightLocation.Y - kneeRightLocation.Y)) +
                                ((hipRightLocation.Z - kneeRightLocation.Z) * (ankleRightLocation.Z - kneeRightLocation.Z))
                                ) / (System.Math.Sqrt(System.Math.Pow(hipRightLocation.Y - kneeRightLocation.Y, 2.0) + System.Math.Pow(hipRightLocation.Z - kneeRightLocation.Z, 2.0)) *
                                 System.Math.Sqrt(System.Math.Pow(ankleRightLocation.Y - kneeRightLocation.Y, 2.0) + System.Math.Pow(ankleRightLocation.Z - kneeRightLocation.Z, 2.0)))));
                            rowWrite.Add(kneeExtension_Right.ToString("N0"));

                            //膝アライメント
                            var kneeAlignment_Left = 180.0 + RadianToDegree(System.Math.Atan((ankleLeftLocation.X - kneeLeftLocation.X) / (ankleLeftLocation.Y - kneeLeftLocation.Y))) * (-1.0);
                            rowWrite.Add(kneeAlignment_Left.ToString("N0"));
                            // The right side adds the angle instead of subtracting it, so the same
                            // sideways offset moves the two sides in opposite directions from 180.
                            var kneeAlignment_Right = 180.0 + RadianToDegree(System.Math.Atan((ankleRightLocation.X - kneeRightLocation.X) / (ankleRightLocation.Y - kneeRightLocation.Y)));
                            rowWrite.Add(kneeAlignment_Right.ToString("N0"));

                            //脚矢状面振れ
                            var legSagittalSwing_Left = RadianToDegree(System.Math.Atan((kneeLeftLocation.Z - hipLeftLocation.Z) / (kneeLeftLocation.Y - hipLeftLocation.Y)));
                            rowWrite.Add(legSagittalSwing_Left.ToString("N0"));
                            var legSagittalSwing_Right = RadianToDegree(System.Math.Atan((kneeRightLocation.Z - hipRightLocation.Z) / (kneeRightLocation.Y - hipRightLocation.Y)));
                            rowWrite.Add(legSagittalSwing_Right.ToString("N0"));

                            //腕矢状面振れ
                            OpenTK.Vector3 elbowLeftLocation = sphereList.GetPositionSphere(5);
                            OpenTK.Vector3 clavicleLeftLocation = sphereList.GetPositionSphere(4);
                            var armSagittalSwing_Left = RadianToDegree(System.Math.Atan((elbowLeftLocation.Z - clavicleLeftLocation.Z) / (elbowLeftLocation.Y - clavicleLeftLocation.Y)));
                            rowWrite.Add(armSagittalSwing_Left.ToString("N0"));
                            OpenTK.Vector3 elbowRightLocation = sphereList.GetPositionSphere(9);
                            OpenTK.Vector3 clavicleRightLocation = sphereList.GetPositionSphere(8);
                            var armSagittalSwing_Right = RadianToDegree(System.Math.Atan((elbowRightLocation.Z - clavicleRightLocation.Z) / (elbowRightLocation.Y - clavicleRightLocation.Y)));
                            rowWrite.Add(armSagittalSwing_Right.ToString("N0"));

                            // One output row is written for each frame that passes the checks and
                            // matches a row in the source CSV.
                            csvFileWriter.WriteRow(rowWrite);
                        },
                        out measureTimestamp, out measureTimestamp_Min, out startTime_TotalMeasureDevice, out startTime_FromMeasureMin, false);
                }
            }
        }
        #endregion
    }


}
