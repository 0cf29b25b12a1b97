/*
 * Builds a walking-course result window from the report pages listed in the course settings, and
 * keeps each created page in a dictionary keyed by its report ID. On load, the pages are created
 * and numbered, and their content is generated through the base class. A PDF and the report CSVs
 * are then saved automatically, unless a SKIP file sits in the first content folder. Check boxes
 * for selectable pages toggle visibility, renumber the pages and re-save the PDF; print, zoom and
 * PDF output all use the visuals gathered from the visible pages. Two CSVs are derived from
 * measurement files: a table copied from a score CSV with renamed average labels, and a per-frame
 * chart of body positions and joint angles computed from skeleton spheres and matched by frame
 * number to a Kinect CSV.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Forms.DataVisualization;
using OpenTK;

using ShosabiApiLibrary;
using DRABEVEL.CourseResult.歩行計測総合PAGES;
using System.IO.Compression;
using System.Windows.Input;
using DRABEVEL.ComparativeReport;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_歩行計測コース_総合.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_歩行計測コース_総合 : CourseResult_Base
    {       
        /// <summary>
        /// ID：レポートページ実体の辞書
        /// </summary>
        private Dictionary<string, 歩行計測総合PAGES.歩行計測総合PAGES> repotPages_dic = new Dictionary<string, 歩行計測総合PAGES.歩行計測総合PAGES>();

        /// <summary>
        /// Passes the course folder and version straight to the base class. The optional buttons
        /// below are shown according to the course settings, and any exception raised while
        /// checking them is only logged, so the window still opens with those buttons left as the
        /// markup sets them.
        /// </summary>
        public CourseResult_歩行計測コース_総合(string folderCoursePath, byte version = 1)
            : base(folderCoursePath, version)
        {
            InitializeComponent();
            
            // 特別な機能
            try
            {                
                // 体重指定のレポートは、体重入力ボタンを表示
                if (CourseResultHelper.ShowCourseXml.courseInfo.CourseID == "WALK008")
                {
                    // The zoom button appears only for course ID WALK008; BtZoom_Click then hands
                    // the visible pages to the base zoom routine.
                    this.btZoom.Visibility = Visibility.Visible;
                }

                // 比較帳票
                if( CourseResultHelper.ShowCourseXml.courseInfo.CompareReportID != "" )
                {
                    // Any compare report ID other than the empty string shows the compare button,
                    // which opens the comparison dialog in btCompare_Click.
                    this.btCompare.Visibility = Visibility.Visible;
                }

                // CSV出力機能
                if (!string.IsNullOrEmpty(Lib.CSV_Output.GetCsvOutputDirectory("DRABEVEL_CSV_OutputFolderPath.txt"))
                    || !string.IsNullOrEmpty(Lib.PDFOutput.GetPdfOutputDirectory(out bool IsShowed)))
                {
                    // The re-export button is shown when either a CSV output folder (looked up
                    // through the named text file) or a PDF output folder is configured; the out
                    // flag from the PDF lookup is not used here.
                    this.btExportCSV.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex){
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// Sets ControlTime_ForceFinish on every created page before the base close logic runs, so
        /// each page receives the signal first.
        /// </summary>
        protected override void BeforeSuddenClose()
        {
            foreach (var item in this.repotPages_dic.Values)
            {
                item.ControlTime_ForceFinish = true;
            }

            base.BeforeSuddenClose();
        }

        /// <summary>
        /// Pages must exist and be numbered before content generation, because GenerateContent and
        /// PDF_AutoSave both walk repotPages_dic.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ページ追加
            this.AddPages();
            // ページ数をセット
            this.SetNumPages();

            // A file named SKIP in the first content folder bypasses generation and auto-save
            // entirely, and the main window is re-enabled directly on this path.
            if (this._folderCoursePath_Content.Length != 0 && File.Exists(Path.Combine(this._folderCoursePath_Content[0],"SKIP")))
            {
                MainWindow.myMainWindows.IsEnabled = true;
                return;
            }

            // Content is generated through the base helper, and its callback then auto-saves with
            // the prior-output check and report CSVs both on, so PDF_AutoSave returns early when
            // Check_PdfOutputControlInfo gives false.
            this.CommonGenerateContent(
                this.GenerateContent,
                delegate
                {
                    PDF_AutoSave(true,true);
                });
        }

        /// <summary>
        /// Turns vertical wheel movement into horizontal scrolling: a Delta of 120 (one forward
        /// notch) moves the offset 120 units to the left. Marking the event handled stops an
        /// enclosing scroll viewer from also scrolling.
        /// </summary>
        private void HorizontalScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - e.Delta);
            e.Handled = true;
        }

        /// <summary>
        /// The check box Name equals the report ID assigned in AddPages, which is how the page is
        /// found. After the page is shown, pages are renumbered, only pages not yet generated get
        /// content, and then the PDF is re-saved without the prior check and without CSVs.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (repotPages_dic.TryGetValue(((CheckBox)sender).Name, out var page))
            {
                page.Visibility = Visibility.Visible;
            }

            this.SetNumPages();

            // 画像生成
            this.CommonGenerateContent(
                this.GenerateContent,
                delegate
                {
                    PDF_AutoSave(false, false);
                });
        }

        /// <summary>
        /// Hiding a page needs no generation, so renumbering and re-saving the PDF follow at once,
        /// again without the prior check and without report CSVs.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (repotPages_dic.TryGetValue(((CheckBox)sender).Name, out var page))
            {
                page.Visibility = Visibility.Collapsed;
            }

            this.SetNumPages();

            this.PDF_AutoSave(false, false);
        }

        /// <summary>
        /// 印刷ボタンがクリックされたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing uses the same visible-visual list as PDF output, so hidden pages are left
            // out.
            this.CommonPrint(this.grid_controls, this.GetVisiblePages(), true);
        }

        /// <summary>
        /// CSVデータ出力ボタンがクリックされたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btCSV_OUT_Click(object sender, RoutedEventArgs e)
        { 
            // The base routine supplies the chosen save directory. Any exception inside this
            // callback is logged and then shown in an alert dialog marshalled to the UI thread
            // through the dispatcher.
            this.CommonOutputCsv(new Action<string>(delegate (string saveDirectoryPath)
            {
                try
                {
                    //保存するファイルのパスを取得
                    string csvPath_Table = Path.Combine(CourseResultHelper.GetCourseFolderPath, "Report_Table.csv");
                    string csvPath_Chart = Path.Combine(CourseResultHelper.GetCourseFolderPath, "Report_Chart.csv");
                    //コピー先のファイルパスを取得
                    string csvPath_Table2 = Path.Combine(saveDirectoryPath, "Report_Table.csv");
                    string csvPath_Chart2 = Path.Combine(saveDirectoryPath, "Report_Chart.csv");
                    // Both report CSVs are generated in the course folder only when neither exists
                    // yet; both are then copied to the chosen folder. File.Copy without an
                    // overwrite flag throws if a target already exists, and that exception is
                    // handled by the catch below.
                    if (!File.Exists(csvPath_Table) && !File.Exists(csvPath_Chart))
                    {
                        //csvファイルの生成
                        this.GenerateTableCsv(csvPath_Table);
                        this.GenerateChartCsv(csvPath_Chart);
                    }

                    //csvファイルをコピー
                    File.Copy(csvPath_Table, csvPath_Table2);
                    File.Copy(csvPath_Chart, csvPath_Chart2);
                }
                catch (Exception ex)
                {
                    // The same resource text is logged before the exception details and reused as
                    // the dialog message.
                    string txt_error = Application.Current.TryFindResource("CSV_Create_ErrorText").ToString();
                    LogOut.WriteLine(txt_error, LogOut.LogLevel.Normal);
                    LogOut.Write(ex, LogOut.LogLevel.Normal);
                    Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        string txt = Application.Current.TryFindResource("CSV_Create_Error").ToString();
                        AlertDialog dialog = new AlertDialog(txt, txt_error, AlertDialog.typeButton.OK);
                        dialog.ShowDialog();
                    }));
                }
            }));

        }

        private void BtZoom_Click(object sender, RoutedEventArgs e)
        {
            this.CommonZoom(this.grid_controls, this.GetVisiblePages());
        }
        
        /// <summary>
        /// 比較帳票画面を開く
        /// </summary>
        private void btCompare_Click(object sender, RoutedEventArgs e)
        {
            string 比較帳票名 = "[" + CourseResultHelper.ShowCourseXml.courseInfo.CourseTitle + "]";
            // The one-file open dialog receives the course folder, a title and a single bracketed
            // course title; its size and its centring over this window are fixed before it is
            // shown modally.
            var dialog = new ComparativeReport.OpenDialog.OpenDialog_OneFile( this._folderCoursePath, "比較帳票", new string[] { 比較帳票名 } );
            dialog.Height = 700;
            dialog.Width = 730;
            dialog.Owner = this;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.ShowDialog();
        }

        /// <summary>
        /// After the user confirms, CSV2 data is generated only if CheckIfExistDataCSV2 reports it
        /// missing and is then saved through CSV_Output with the true flag. The PDF and report CSVs
        /// are then re-exported with the prior-output check bypassed.
        /// </summary>
        private void btExportCSV_Click(object sender, RoutedEventArgs e)
        {
            string title = "注意❕";
            string msg = "自動出力したデータを再度出力します。" + Environment.NewLine + "出力してもよろしいですか？";
            var dialog = new AlertDialog(title, msg, AlertDialog.typeButton.CANCEL_OK);
            dialog.Owner = this;
            dialog.ShowDialog();

            // Cancel stops here, so nothing is generated or saved.
            if (dialog.CancelPressed) return;

            if (!DRABEVEL.Lib.CSV2_Generate.CheckIfExistDataCSV2(CourseResultHelper.GetCourseFolderPath))
            {
                DRABEVEL.Lib.CSV2_Generate.GenerateAllCSV2(CourseResultHelper.GetCourseFolderPath);
            }

            Lib.CSV_Output.CSV2_Save(CourseResultHelper.GetCourseFolderPath, true);
            this.PDF_AutoSave(doPreviusCheck: false, reportCsv: true);

            // The half-second pause runs on the UI thread before focus is handed back to the main
            // window.
            System.Threading.Thread.Sleep(500);
            MainWindow.myMainWindows.Focus();
        }

        /// <summary>
        /// レポートページのインスタンスを作成して、このクラスに追加
        /// </summary>
        private void AddPages()
        {
            // The comment text is fetched once and shared by every page created below.
            string comment = GetComment();
            // Each report entry picks a page class by exact ReportID match; an ID with no match
            // leaves page null, so that entry gets neither a page nor a check box.
            foreach (var reportPage in CourseResultHelper.ShowCourseXml.courseInfo.ReportPages)
            {
                歩行計測総合PAGES.歩行計測総合PAGES page = null;
                if (reportPage.ReportID == "_2019Main")
                {
                    page = new _2019Main(this._folderCoursePath, comment, this._folderCoursePath_Content);
                }
                else if (reportPage.ReportID == "_2019Main_V2")
                {
                    page = new _2019Main_V2(this._folderCoursePath, comment, this._folderCoursePath_Content);
                }
                else if (reportPage.ReportID == "_2019LegsMovementTracking")
                {
                    page = new _2019_LegsMoveTrack(this._folderCoursePath, comment, this._folderCoursePath_Content);
                }
                else if (reportPage.ReportID == "JointsAngle")
                {
                    page = new _JointsAngle(this._folderCoursePath, comment, this._folderCoursePath_Content);
                }
                else if (reportPage.ReportID == "JointsAngle_Main")
                {
                    page = new JointsAngle_Main(this._folderCoursePath, comment, this._folderCoursePath_Content);
                }
                else if (reportPage.ReportID == "LegsMovementTracking")
                {
                    page = new LegsMoveTrack(this._folderCoursePath, comment, this._folderCoursePath_Content);
                }
                else if (reportPage.ReportID == "WholeBodyJointsAngle_Main")// 全身関節角ページを追加
                {
                    page = new WholeBodyJointsAngle_Main(this._folderCoursePath, comment, this._folderCoursePath_Content);
                }
                else if(reportPage.ReportID == "Test1Page")
                {
                    page = new Test_1Page(this._folderCoursePath, comment, this._folderCoursePath_Content);
                }
                else if(reportPage.ReportID == "Test3Page")
                {
                    page = new Test3Page(this._folderCoursePath, comment, this._folderCoursePath_Content);
                }
               

                // Dictionary.Add throws on a repeated key, so each ReportID that produces a page
                // must appear only once in the list.
                if (page != null)
                {
                    // Dicに追加
                    this.repotPages_dic.Add(reportPage.ReportID, page);

                    // 表示/非表示フラグに従って、表示/非表示を設定
                    page.Visibility = reportPage.OutputFlag ? Visibility.Visible : Visibility.Collapsed;
                    
                    // ページを追加
                    this.stackPanel_Main.Children.Add((UIElement)page);

                    // Only entries with SelectFlag get a check box. Its Name is the ReportID so
                    // the handlers can look the page up, and IsChecked is set before the handlers
                    // are attached, so the initial state raises neither Checked nor Unchecked.
                    if (reportPage.SelectFlag)
                    {
                        // The label comes from a resource keyed by the report ID; Convert.ToString
                        // turns a missing resource (null) into an empty string.
                        object itemName = Application.Current.TryFindResource("walking_report_name_" + reportPage.ReportID);
                        CheckBox cb = new CheckBox();
                        cb.Name = reportPage.ReportID;
                        cb.Content = Convert.ToString(itemName);
                        cb.IsChecked = reportPage.OutputFlag;
                        cb.Checked += this.CheckBox_Checked;
                        cb.Unchecked += this.CheckBox_Unchecked;
                        this.sPanel_select.Children.Add(cb);
                    }
                }
            }
        }

        /// <summary>
        /// 表示されているすべてのページを取得
        /// </summary>
        /// <returns></returns>
        private List<Visual> GetVisiblePages()
        {
            // Each visible page can contribute several visuals via GetGridToPrint; they are
            // collected in the dictionary's enumeration order.
            List<Visual> visuals = new List<Visual>();

            foreach (var item in this.repotPages_dic.Values)
            {
                if (item.Visibility == Visibility.Visible)
                {
                    visuals.AddRange(item.GetGridToPrint());
                }
            }

            return visuals;
        }

        /// <summary>
        /// The current number is passed to SetNumPage on each visible page, and its return value
        /// becomes the start for the next visible page. Starting at 1, a page that returns 3 hands
        /// 3 to the following one; hidden pages take no numbers.
        /// </summary>
        private void SetNumPages()
        {
            int numPage = 1;
            foreach (var item in this.repotPages_dic.Values)
            {
                if (item.Visibility == Visibility.Visible)
                {
                    numPage = item.SetNumPage(numPage);
                }
            }
        }

        /// <summary>
        /// 画像を生成
        /// </summary>
        private void GenerateContent()
        {
            // Only visible pages whose IsGenerated is false get content, so a page shown later
            // through a check box is generated at that point. An exception from one page is logged
            // and stops generation for the pages after it.
            try
            {
                foreach (var item in this.repotPages_dic.Values)
                {
                    if (item.Visibility == Visibility.Visible && item.IsGenerated == false)
                    {
                        item.GenerateContent();
                    }
                }
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }
        }
        
        /// <summary>
        /// With doPreviusCheck true, nothing is saved when Check_PdfOutputControlInfo returns
        /// false. The PDF is built on the dispatcher thread through Invoke, and
        /// Save_PdfOutputControlInfo runs afterwards whether or not reportCsv is set.
        /// </summary>
        void PDF_AutoSave(bool doPreviusCheck, bool reportCsv)
        {
            if (doPreviusCheck && !CourseResultHelper.Check_PdfOutputControlInfo(this._folderCoursePath_Content)) return;
            // MinValue means CreateCoursePDF gave no time; in that case the CSV export is stamped
            // with DateTime.Now instead.
            DateTime exportTime = DateTime.MinValue;
            this.Dispatcher.Invoke(new Action(delegate
            {
                exportTime = CourseResultHelper.CreateCoursePDF(this.GetVisiblePages(), false);
            }));
            
            //出力してたらCSVを生成
            CourseResultHelper.Save_PdfOutputControlInfo(this._folderCoursePath_Content);
            if (reportCsv)
            {
                this.CSV_AutoSave(exportTime == DateTime.MinValue? DateTime.Now : exportTime);
            }
        }

        /// <summary>
        /// Both report CSVs are rebuilt in the course folder on each call, then passed with their
        /// TABLE or CHART label and the export time to AutoOutput_ReportCsv.
        /// </summary>
        void CSV_AutoSave(DateTime exportTime)
        {
            //csvファイルの保存パスを取得
            string csvPath_Table = Path.Combine(CourseResultHelper.GetCourseFolderPath, "Report_Table.csv");
            string csvPath_Chart = Path.Combine(CourseResultHelper.GetCourseFolderPath, "Report_Chart.csv");

            //csvの生成
            this.GenerateTableCsv(csvPath_Table);
            this.GenerateChartCsv(csvPath_Chart);

            //csvファイルをCSVファイル出力フォルダに出力
            CourseResultHelper.AutoOutput_ReportCsv(csvPath_Table, "TABLE",exportTime);
            CourseResultHelper.AutoOutput_ReportCsv(csvPath_Chart, "CHART", exportTime);
        }
        #region 表計算ソフトで開くためのcsv（Report_TABLE）のの出力

        /// <summary>
        /// 表計算ソフトで開くためのcsv（Report_TABLE）のの出力
        /// </summary>
        private void GenerateTableCsv(string savePath)
        {
            // The source is the first file in the first content folder whose path ends with
            // score.csv. With no content folder or no such file, the method returns without
            // creating savePath.
            string score_csv = "";

            if (this._folderCoursePath_Content.Length >= 1)
            {
                string[] f_path = Directory.GetFiles(this._folderCoursePath_Content[0]);

                foreach(string n in f_path)
                {
                    if (n.EndsWith("score.csv"))
                    {
                        score_csv = n;
                        break;
                    }                       
                }
            }
            
            if (string.IsNullOrEmpty(score_csv) || !File.Exists(score_csv))
            {
                return;
            }

            //元のcsvの読み込み
            using (CsvFileReader csvFileRead = new CsvFileReader(score_csv))
            {
                //新しいcsv(書き込み先のデータ)
                using (CsvFileWriter csvFileWriter = new CsvFileWriter(savePath))
                {
                    // One CsvRow is reused for every read and another for every write; row_write
                    // is cleared before each data row.
                    CsvRow row_read = new CsvRow();

                    //書き込み
                    CsvRow row_write = new CsvRow();
                    row_write.Add("ValueName");
                    row_write.Add("StepLength(m)");
                    row_write.Add("StepWidth(m)");
                    row_write.Add("Speed(m/min)");
                    row_write.Add("Frame");
                    csvFileWriter.WriteRow(row_write);

                    // 先頭行を捨てる
                    csvFileRead.ReadRow(row_read);

                    // The source's own header row was discarded just above. Each remaining row
                    // needs at least five fields, read by index 0 to 4.
                    while (csvFileRead.ReadRow(row_read))
                    {//csvの項目ごとのループ
                        row_write.Clear();

                        string col_name;
                        // The three English average labels become Japanese names; every other
                        // first-column value is copied as it is.
                        if(row_read[0] == "Left_Average")
                        {
                            col_name = "平均-左";
                        }
                        else if(row_read[0] == "Right_Average")
                        {
                            col_name = "平均-右";
                        }
                        else if(row_read[0] == "Total_Average")
                        {
                            col_name = "平均";
                        }
                        else
                        {
                            col_name = row_read[0];
                        }
                        row_write.Add(col_name);
                        // A value of exactly "ー" in any value column is written as an empty cell.
                        row_write.Add(row_read[1] == "ー" ? "" : row_read[1]);
                        row_write.Add(row_read[2] == "ー" ? "" : row_read[2]);
                        row_write.Add(row_read[3] == "ー" ? "" : row_read[3]);
                        row_write.Add(row_read[4] == "ー" ? "" : row_read[4]);


                        //行を追加
                        csvFileWriter.WriteRow(row_write);
                    }
                }
            }

        }
        #endregion

        #region 表計算ソフトで開くためのcsv（Report_CHART）の出力

        /// <summary>
        /// Converts radians to degrees: Math.PI / 2 gives 90.
        /// </summary>
        private double RadianToDegree(double angle)
        {
            return (angle * 180.0) / Math.PI;
        }

        /// <summary>
        /// 表計算ソフトで開くためのcsv（Report_CHART）の出力
        /// </summary>
        private void GenerateChartCsv(string savePath)
        {
            // Uses the first file that Directory.GetFiles returns for Kinect-Csv2-*.csv in the
            // first content folder; with none, the method returns and savePath is not written.
            string csvPath = "";
            if (this._folderCoursePath_Content.Length >= 1)
            {
                var csvPath_list = Directory.GetFiles(this._folderCoursePath_Content[0], "Kinect-Csv2-*.csv");
                if (csvPath_list.Length > 0)
                {
                    csvPath = csvPath_list[0];
                }
            }

            if (csvPath == "")
            {
                return;
            }

            //元のcsvの読み込み
            using (CsvFileReader csvFileRead = new CsvFileReader(csvPath))
            {
                //新しいcsv(書き込み先のデータ)
                using (CsvFileWriter csvFileWriter = new CsvFileWriter(savePath))
                {
                    
                    // IsInit and spineBaseY_initial are captured by the per-frame callback, so the
                    // first accepted frame sets the baseline for the Up&Down column.
                    bool IsInit = false;                        
                    
                    CsvRow row_read = new CsvRow();
                    CsvRow row_write = new CsvRow();

                    //書き込み
                    row_write.Add("Frame");
                    // The header has eighteen columns, and each data row below adds eighteen
                    // values in the same order.
                    row_write.Add("Time");
                    row_write.Add("BodyID");
                    row_write.Add("SpineBase_X(m)");
                    row_write.Add("SpineBase_Y(m)");
                    row_write.Add("SpineBase_Z(m)");
                    row_write.Add("SpineBase_Up＆Down(m)");
                    row_write.Add("AnkleLeft_Z-AnkleRight_Z(m)");
                    row_write.Add("TrunkFlexion");
                    row_write.Add("LateralTrunkTilt");
                    row_write.Add("KneeExtension_Left");
                    row_write.Add("KneeExtension_Right");
                    row_write.Add("KneeAlignment_Left");
                    row_write.Add("KneeAlignment_Right");
                    row_write.Add("LegSagittalSwing_Left");
                    row_write.Add("LegSagittalSwing_Right");
                    row_write.Add("ArmSagittalSwing_Left");
                    row_write.Add("ArmSagittalSwing_Right");
                    csvFileWriter.WriteRow(row_write);

                    //項目の行を捨てる
                    csvFileRead.ReadRow(row_read);

                    double spineBaseY_initial = 0;


                    // Generic_AnalyzeBody calls the delegate with a sphere list and a frame number
                    // for each frame; its out values are discarded here.
                    DRABEVEL.Measure.MeasureHelper.Generic_AnalyzeBody(1, delegate (SpheresList sphereList, long numFrame)
                    {
                        // Each flag is true when that sphere is not in the Tracking state.
                        bool l_hand_tracking_flag = (sphereList.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking);
                        bool r_hand_tracking_flag = (sphereList.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking);

                        bool l_elbow_tracking_flag = (sphereList.GetJointTrakingState(13) != SpheresList.Sphere.JointTrackingState.Tracking);
                        bool r_elbow_tracking_flag = (sphereList.GetJointTrakingState(17) != SpheresList.Sphere.JointTrackingState.Tracking);
                        // A frame is skipped when spheres 14 and 18 are both untracked, when
                        // either of them is untracked and sphere 0's Z is below 15, or when sphere
                        // 14 or 18 is untracked together with the opposite side's 17 or 13.
                        // Skipped frames read no source row and write nothing.
                        if (l_hand_tracking_flag && r_hand_tracking_flag || (l_hand_tracking_flag || r_hand_tracking_flag) && sphereList.GetPositionSphere(0).Z < 15
                            || l_hand_tracking_flag && r_elbow_tracking_flag || r_hand_tracking_flag && l_elbow_tracking_flag)
                        {
                            return;
                        }

                        // The baseline Y uses the same division by 10 as spineBase below, so
                        // Up&Down starts at 0. If the first Y is 9.5, the baseline is 0.95, and a
                        // later Y of 9.75 writes 0.025.
                        if (!IsInit)
                        {
                            spineBaseY_initial = sphereList.GetPositionSphere(0).Y / 10f;
                            IsInit = true;
                        }


                        // Every accepted frame reads at least one row, then keeps reading until
                        // the first field equals the frame number; reaching the end of the file
                        // drops this frame.
                        csvFileRead.ReadRow(row_read);
                        while (row_read.Count > 0 && numFrame.ToString() != row_read[0])
                        {
                            if (!csvFileRead.ReadRow(row_read)) return;
                        }


                        row_write.Clear();
                        // Frame is copied from the source row; Time and BodyID are written empty
                        // when the row is too short to hold them.
                        row_write.Add(row_read[0]);//Num_Frame
                        row_write.Add(row_read.Count > 1 ? row_read[1] : "");//Time
                        row_write.Add(row_read.Count > 2 ? row_read[2] : "");//BodyID

                        //体幹屈曲角度の計算に必要な値
                        Vector3 spineBase = sphereList.GetPositionSphere(0) / 10f;// 脊柱基部
                        // Only the spine positions are divided by 10; the other spheres stay
                        // unscaled, which leaves the angles below unchanged because they use only
                        // ratios of differences or normalised dot products.
                        Vector3 spineShoulder = sphereList.GetPositionSphere(20) / 10f;// 脊柱上部

                        //足首のZ座標
                        Vector3 handLeft = sphereList.GetPositionSphere(14);
                        Vector3 handRight = sphereList.GetPositionSphere(18);

                        // 脊柱基部の座標
                        row_write.Add((spineBase.X).ToString("N3"));
                        // "N3" writes three decimals; the angle columns below use "N0", which
                        // rounds to whole degrees.
                        row_write.Add((spineBase.Y).ToString("N3"));
                        row_write.Add((spineBase.Z).ToString("N3"));

                        // Spine_Base_Up＆Down(m)の値
                        row_write.Add((spineBase.Y - spineBaseY_initial).ToString("N3"));


                        // 左足首Z - 右足首Z座標
                        row_write.Add(((handLeft.Z - handRight.Z) / 10f).ToString("N3"));

                        //体幹屈曲
                        double cs_angle = -RadianToDegree(Math.Atan((spineShoulder.Z - spineBase.Z) / (spineShoulder.Y - spineBase.Y))); // 矢状面の体幹屈曲角度
                        // cs_angle is the negated arctangent of the Z difference over the Y
                        // difference from spineBase to spineShoulder, and ft_angle uses X over Y
                        // instead. A Z difference of 0.1 and a Y difference of 0.5 give atan(0.2)
                        // ≈ 11.3°, which is written as -11.
                        double ft_angle = RadianToDegree(Math.Atan((spineShoulder.X - spineBase.X) / (spineShoulder.Y - spineBase.Y))); // 前額面の体幹屈曲角度
                        row_write.Add(cs_angle.ToString("N0"));
                        row_write.Add(ft_angle.ToString("N0"));


                        //膝伸展
                        Vector3 leftKnee = sphereList.GetPositionSphere(13);
                        Vector3 leftHip = sphereList.GetPositionSphere(12);
                        // The angle is taken in the Y–Z plane between the vectors from leftKnee to
                        // leftHip and from leftKnee to handLeft: the acos of their dot product
                        // over the product of their lengths, subtracted from 180. Opposite vectors
                        // give acos(-1) = 180°, written as 0; perpendicular vectors give 90.
                        double leftKneeExt = 180 - RadianToDegree(
                                  Math.Acos(
                                      ((leftHip.Y - leftKnee.Y) * (handLeft.Y - leftKnee.Y) + (leftHip.Z - leftKnee.Z) * (handLeft.Z - leftKnee.Z)) /
                                      (Math.Sqrt(Math.Pow(leftHip.Y - leftKnee.Y, 2.0) + Math.Pow(leftHip.Z - leftKnee.Z, 2.0)) *
                                      Math.Sqrt(Math.Pow(handLeft.Y - leftKnee.Y, 2.0) + Math.Pow(handLeft.Z - leftKnee.Z, 2.0)))
                                  ));

                        Vector3 rightKnee = sphereList.GetPositionSphere(17);
                        Vector3 rightHip = sphereList.GetPositionSphere(16);
                        // Same calculation for the right side, using rightHip, rightKnee and
                        // handRight.
                        double rightKneeExt = 180 - RadianToDegree(
                                  Math.Acos(
                                      ((rightHip.Y - rightKnee.Y) * (handRight.Y - rightKnee.Y) + (rightHip.Z - rightKnee.Z) * (handRight.Z - rightKnee.Z)) /
                                      (Math.Sqrt(Math.Pow(rightHip.Y - rightKnee.Y, 2.0) + Math.Pow(rightHip.Z - rightKnee.Z, 2.0)) *
                                      Math.Sqrt(Math.Pow(handRight.Y - rightKnee.Y, 2.0) + Math.Pow(handRight.Z - rightKnee.Z, 2.0)))
                                  ));

                        row_write.Add(leftKneeExt.ToString("N0"));
                        row_write.Add(rightKneeExt.ToString("N0"));


                        //大腿角度左
                        double alt_left_thigh_angle = 180 + RadianToDegree(Math.Atan((handLeft.X - leftKnee.X) / (handLeft.Y - leftKnee.Y))) * -1;
                        // Uses the arctangent of the X difference over the Y difference from the
                        // knee to handLeft, negated on the left side only before 180 is added; a
                        // zero X difference writes 180 on either side.
                        row_write.Add(alt_left_thigh_angle.ToString("N0"));

                        //大腿角度右
                        double alt_right_thigh_angle = 180 + RadianToDegree(Math.Atan((handRight.X - rightKnee.X) / (handRight.Y - rightKnee.Y)));
                        row_write.Add(alt_right_thigh_angle.ToString("N0"));



                        //下肢矢状面振り角度
                        double swing_left = RadianToDegree(Math.Atan((leftKnee.Z - leftHip.Z) / (leftKnee.Y - leftHip.Y))); // 前後に＋－
                        // Leg swing is the arctangent of the Z difference over the Y difference
                        // from hip to knee. Equal Z values give 0, and a Z difference equal to the
                        // Y difference gives 45, with the sign following the ratio.
                        double swing_right = RadianToDegree(Math.Atan((rightKnee.Z - rightHip.Z) / (rightKnee.Y - rightHip.Y))); // 前後に＋－
                        row_write.Add(swing_left.ToString("N0"));
                        row_write.Add(swing_right.ToString("N0"));


                        //上肢矢状面振り角度
                        Vector3 leftElbow = sphereList.GetPositionSphere(5);
                        Vector3 leftShoulder = sphereList.GetPositionSphere(4);
                        // Arm swing uses the same Z-over-Y arctangent, here from the shoulder
                        // (sphere 4 or 8) to the elbow (sphere 5 or 9).
                        double alt_left_arm_angle = RadianToDegree(Math.Atan((leftElbow.Z - leftShoulder.Z) / (leftElbow.Y - leftShoulder.Y)));
                        row_write.Add(alt_left_arm_angle.ToString("N0"));

                        Vector3 rightElbow = sphereList.GetPositionSphere(9);
                        Vector3 rightShoulder = sphereList.GetPositionSphere(8);
                        double alt_right_arm_angle = RadianToDegree(Math.Atan((rightElbow.Z - rightShoulder.Z) / (rightElbow.Y - rightShoulder.Y)));
                        row_write.Add(alt_right_arm_angle.ToString("N0"));

                        // One output row is written for each accepted frame that found its
                        // matching source row.
                        csvFileWriter.WriteRow(row_write);

                    }, out long _, out long _, out TimeSpan _, out TimeSpan _, false);
                }
            }
        }
        #endregion
    }
}
