/*
 * Builds and runs the result window for a gait measurement course. The course XML lists report
 * pages; the window creates one page control for each known report ID, stacks them, and lets check
 * boxes show or hide them. The visible pages, in dictionary order, decide three things: page
 * numbering, content generation, and the lists passed to print, zoom and PDF output. Loading,
 * toggling a page and the export button each save a PDF. Some of these paths also write two CSV
 * reports, a one-row summary and a per-frame series, read from the visible main page and
 * joint-angle page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;


namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_歩容測定コース.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_歩容測定コース : CourseResult_Base
    {
        /// <summary>
        /// Maps each report ID from the course XML to its page control. It is filled once by
        /// AddPages, and every later lookup, numbering, generation and printing pass walks this
        /// same collection.
        /// </summary>
        private Dictionary<string, CourseResult.歩行計測総合PAGES.歩行計測総合PAGES> repotPages_dic = new Dictionary<string, CourseResult.歩行計測総合PAGES.歩行計測総合PAGES>();
        /// <summary>
        /// The try block covers only the optional buttons, so a failure while reading course info
        /// or output folders is logged and the window still opens with those buttons left hidden.
        /// </summary>
        public CourseResult_歩容測定コース(string folderCoursePath, byte version = 1)
            : base(folderCoursePath, version)
        {
            this.InitializeComponent();

            try
            {
                //測定-歩行の表示
                if (CourseResultHelper.ShowCourseXml.courseInfo.CourseID == "WALK008")
                {
                    btZoom.Visibility = Visibility.Visible; //転倒評価は拡大表示ボタンを片側だけ表示させます。
                }

                if (CourseResultHelper.ShowCourseXml.courseInfo.CompareReportID != "")
                {
                    btCompare.Visibility = Visibility.Visible;    //比較帳票を出力させるためのボタンを表示させます。
                }

                //CSV出力
                bool temp1;
                // The export button appears when either a CSV output directory or a PDF output
                // directory is configured. The out flag from the PDF lookup is not used here.
                if (!string.IsNullOrEmpty(DRABEVEL.Lib.CSV_Output.GetCsvOutputDirectory("DRABEVEL_SWE_CSV_OutputFolderPath.txt")) ||
                    !string.IsNullOrEmpty(DRABEVEL.Lib.PDFOutput.GetPdfOutputDirectory(out temp1)))
                {
                    btExportCSV.Visibility = Visibility.Visible;
                }
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// Before the base close logic runs, each page is told to cut its timed processing short,
        /// so a page still generating does not keep working on a closing window.
        /// </summary>
        protected override void BeforeSuddenClose()
        {
            foreach (var page in repotPages_dic.Values)
            {
                page.ControlTime_ForceFinish = true;    //ControlTimeを一気に終わらせます。
            }
            base.BeforeSuddenClose();
        }


        /// <summary>
        /// AddPages must run before SetNumPages, because numbering walks the page dictionary and
        /// needs each page's initial visibility.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AddPages();

            SetNumPages();

            // A SKIP file in the first content folder stops loading after pages are created and
            // numbered. The main window is re-enabled here, and no content is generated and no PDF
            // is saved.
            if (_folderCoursePath_Content.Length!=0 && File.Exists(_folderCoursePath_Content[0] + @"\SKIP"))
            {
                MainWindow.myMainWindows.IsEnabled = true;
                return;
            }

            // Once content generation finishes, the PDF is saved with the previous-settings check
            // on, so an unchanged configuration writes nothing. The CSV reports are requested as
            // well.
            CommonGenerateContent(GenerateContent, () =>
            {
                PDF_AutoSave(true, true);
            });
        }

        /// <summary>
        /// Turns the mouse wheel into horizontal scrolling. A wheel notch with Delta 120 moves the
        /// offset 120 units to the left, and -120 moves it right. Marking the event handled stops
        /// it from reaching outer scroll viewers as vertical scrolling.
        /// </summary>
        private void HorizontalScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scroll = (ScrollViewer)sender;
            scroll.ScrollToHorizontalOffset((scroll.HorizontalOffset - e.Delta));
            e.Handled = true;
        }

        /// <summary>
        /// The sender's Name is the report ID given to it in AddPages, which is how the matching
        /// page is found.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            //報告書のページの発見を試みる
            CourseResult.歩行計測総合PAGES.歩行計測総合PAGES targetPage;
            if (repotPages_dic.TryGetValue(((CheckBox)sender).Name, out targetPage))
            {
                ((UserControl)targetPage).Visibility = Visibility.Visible;
            }
            // Numbering is redone because a newly shown page shifts the numbers of the pages after
            // it.
            SetNumPages();
            // A page shown for the first time may not have content yet, so generation runs before
            // the PDF is saved. The save skips the previous-settings check and writes no CSV.
            CommonGenerateContent(GenerateContent, () =>
                {
                    PDF_AutoSave(false, false);
                });
        }

        /// <summary>
        /// Hiding a page needs no generation, so numbering is redone and the PDF is saved directly,
        /// without the previous-settings check or CSV.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            //報告書のページの発見を試みる
            CourseResult.歩行計測総合PAGES.歩行計測総合PAGES targetPage;
            if (repotPages_dic.TryGetValue(((CheckBox)sender).Name, out targetPage))
            {
                ((UserControl)targetPage).Visibility = Visibility.Collapsed;
            }
            SetNumPages();

            PDF_AutoSave(false, false);
        }

        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            // Only pages that are currently visible go to print, in dictionary order.
            CommonPrint(grid_controls, GetVisiblePages(), true);
        }


        /// <summary>
        /// The callback receives the folder the user chose and copies the two report CSVs there
        /// from the course folder.
        /// </summary>
        private void btCSV_OUT_Click(object sender, RoutedEventArgs e)
        {
            CommonOutputCsv((saveDirectoryPath) =>
                {
                    try
                    {
                        var reporttable = Path.Combine(CourseResultHelper.GetCourseFolderPath, "Report_Table.csv");
                        var reportchart = Path.Combine(CourseResultHelper.GetCourseFolderPath, "Report_Chart.csv");
                        var reporttable_os = Path.Combine(saveDirectoryPath, "Report_Table.csv"); 
                        var reportchart_os = Path.Combine(saveDirectoryPath, "Report_Chart.csv"); 

                        // The CSVs are rebuilt only when neither file exists. If just one exists,
                        // neither is rebuilt and the missing one makes its copy fail.
                        if (!File.Exists(reporttable) && !File.Exists(reportchart))
                        {
                            // If the main page and joint-angle page are not both visible, the
                            // generators write nothing, the copy below throws, and the error
                            // branch handles it.
                            GenerateTableCsv(reporttable);
                            GenerateChartCsv(reportchart);
                        }

                        // File.Copy without the overwrite flag throws when a file with that name
                        // is already in the target folder, which also leads to the error branch.
                        File.Copy(reporttable, reporttable_os);
                        File.Copy(reportchart, reportchart_os);
                    }
                    catch (Exception error)
                    {
                        string txt_error = Application.Current.TryFindResource("CSV_Create_ErrorText").ToString();
                        LogOut.WriteLine(txt_error, LogOut.LogLevel.Normal);
                        LogOut.Write(error, LogOut.LogLevel.Normal);

                        // The error dialog is shown through the application dispatcher so it opens
                        // on the UI thread even if the callback runs on another thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            string titile = Application.Current.TryFindResource("CSV_Create_Error").ToString();
                            var ad1 = new AlertDialog(titile, txt_error,AlertDialog.typeButton.OK,true);
                            ad1.ShowDialog();
                        });
                    }
                });
        }

        private void BtZoom_Click(object sender, RoutedEventArgs e)
        {
            // Zoom shows the same visible-page list that printing and PDF output use.
            CommonZoom(grid_controls, GetVisiblePages());
        }

        private void btCompare_Click(object sender, RoutedEventArgs e)
        {
            var info = CourseResultHelper.ShowCourseXml.courseInfo;
            string courseId = "[" + info.CourseName + "]";
            // The course title, wrapped in brackets, is the single report filter handed to the
            // comparison file dialog.
            string reportId = "[" + info.CourseTitle + "]";
            ComparativeReport.OpenDialog.OpenDialog_OneFile dialog;
            dialog = new ComparativeReport.OpenDialog.OpenDialog_OneFile(_folderCoursePath, "比較帳票", new string[] { reportId });
            dialog.Height = 700;
            dialog.Width = 730;
            dialog.Owner = this;
            dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            dialog.ShowDialog();
        }


        /// <summary>
        /// Re-runs the automatic export after the user confirms with OK. Cancel leaves everything
        /// as it is.
        /// </summary>
        private void btExportCSV_Click(object sender, RoutedEventArgs e)
        {
            
            var title = "注意❕";
            var content = "自動出力したデータを再度出力します。"+Environment.NewLine+ "出力してもよろしいですか？";
            AlertDialog alert = new AlertDialog(title, content, AlertDialog.typeButton.CANCEL_OK,true);
            alert.Owner = this;
            alert.ShowDialog();
            if (alert.CancelPressed) return;


            //CSV2が存在しない場合は生成する。
            if (!DRABEVEL.Lib.CSV2_Generate.CheckIfExistDataCSV2(CourseResultHelper.GetCourseFolderPath))
            {
                // The CSV2 data is generated only when the check finds it missing, and then saved.
                DRABEVEL.Lib.CSV2_Generate.GenerateAllCSV2(CourseResultHelper.GetCourseFolderPath);
            }

            Lib.CSV_Output.CSV2_Save(CourseResultHelper.GetCourseFolderPath, true);
            // The previous-settings check is off here, so the PDF and both CSV reports are always
            // rewritten.
            PDF_AutoSave(false, true);

            //再びフォーカスを戻す
            System.Threading.Thread.Sleep(500);
            MainWindow.myMainWindows.Focus();
        }


        /// <summary>
        /// 表示されるべき報告書のページを全部足して返す
        /// </summary>
        /// <returns></returns>
        private List<Visual> GetVisiblePages()
        {
            // The pages come back in the order the dictionary enumerates them, which matches
            // SetNumPages, so printed order and page numbers agree. A single page may add several
            // visuals.
            var result = new List<Visual>();
            foreach (var page in repotPages_dic.Values)
            {
                if (((UserControl)page).Visibility == Visibility.Visible)
                {
                    result.AddRange(page.GetGridToPrint());
                }
            }
            return result;
        }

        private void AddPages()
        {
            // One comment value is read once and shared by every page created below.
            var comment = GetComment();
            //Pageを報告書に追加していく
            foreach (ReportPage info in CourseResult.CourseResultHelper.ShowCourseXml.courseInfo.ReportPages)
            {
                CourseResult.歩行計測総合PAGES.歩行計測総合PAGES page;
                //報告書の種類に応じたページを生成する
                switch (info.ReportID)
                {
                    // Only these two report IDs create pages. Any other ID falls through to null
                    // and is skipped, with no check box.
                    case "_2019Main_V2_PHRO":
                        page = new CourseResult.歩行計測総合PAGES._2019Main_V2_PHRO(_folderCoursePath, comment, _folderCoursePath_Content);
                        break;
                    case "JointsAngle_PHRO":
                        page = new CourseResult.歩行計測総合PAGES.JointsAngle_PHRO(_folderCoursePath, comment, _folderCoursePath_Content);
                        break;
                    default:
                        page = null;
                        break;


                }

                if (page != null)
                {
                    // A second entry with the same ReportID makes Dictionary.Add throw
                    // ArgumentException.
                    repotPages_dic.Add(info.ReportID, page);
                    ((UserControl)page).Visibility = info.OutputFlag ? Visibility.Visible : Visibility.Collapsed;
                    stackPanel_Main.Children.Add((UserControl)page);

                    // Only pages with SelectFlag get a check box. Pages without one keep the
                    // visibility OutputFlag gave them.
                    if (info.SelectFlag)
                    {
                        // The label comes from a resource key built from the report ID. When the
                        // key is missing, Convert.ToString of null gives an empty label.
                        var sourceName = Application.Current.TryFindResource("walking_report_name_" + info.ReportID);
                        // IsChecked is set in the initializer, before the handlers are attached,
                        // so building the box does not fire Checked and start generation or a PDF
                        // save.
                        var check = new CheckBox()
                        {
                            Name = info.ReportID,
                            Content = Convert.ToString(sourceName),
                            IsChecked = info.OutputFlag,
                        };
                        check.Checked += new RoutedEventHandler(CheckBox_Checked);
                        check.Unchecked += new RoutedEventHandler(CheckBox_Unchecked);
                        sPanel_select.Children.Add(check);
                    }
                }
            }

        }

        /// <summary>
        /// _2019 とJointsAnglePageを取得します。
        /// ※ いずれかでも取得できなかった場合はfalseを返します。
        /// </summary>
        /// <param name="_2019Main_V2_PHRO"></param>
        /// <param name="jointsAngle_PHRO"></param>
        /// <returns></returns>
        private bool GetNecesaryPages(out CourseResult.歩行計測総合PAGES._2019Main_V2_PHRO _2019Main_V2_PHRO,
            out CourseResult.歩行計測総合PAGES.JointsAngle_PHRO jointsAngle_PHRO)
        {
            // Each page is returned only when it exists and is visible. Otherwise that out value
            // is null.
            _2019Main_V2_PHRO = repotPages_dic.ContainsKey("_2019Main_V2_PHRO") && ((UserControl)repotPages_dic["_2019Main_V2_PHRO"]).Visibility == Visibility.Visible ?
                (CourseResult.歩行計測総合PAGES._2019Main_V2_PHRO)repotPages_dic["_2019Main_V2_PHRO"] : null;

            jointsAngle_PHRO = repotPages_dic.ContainsKey("JointsAngle_PHRO") && ((UserControl)repotPages_dic["JointsAngle_PHRO"]).Visibility == Visibility.Visible ?
                (CourseResult.歩行計測総合PAGES.JointsAngle_PHRO)repotPages_dic["JointsAngle_PHRO"] : null;

            // The method returns true only when both pages are available. A false result can still
            // leave one out value set.
            if (_2019Main_V2_PHRO != null && jointsAngle_PHRO != null)
            {
                return true;
            }
            return false;
        }

        //開始ページ番号
        private void SetNumPages()
        {
            // Hidden pages are skipped, so numbering stays continuous. For example, if the first
            // visible page receives 1 and fills two sheets, it returns 3, and the next visible
            // page starts at 3.
            var n = 1;//開始ページ
            foreach (var ele in repotPages_dic)
            {
                if (((UserControl)ele.Value).Visibility == Visibility.Visible)
                {
                    n = ele.Value.SetNumPage(n);//次のページ番号を返すのでさらに渡す。
                }
            }
        }

        /// <summary>
        /// ページのコンテンツを生成する。
        /// </summary>
        private void GenerateContent()
        {
            try
            {
                // Only visible pages without content are generated, so showing a page again later
                // does not rebuild it.
                foreach (var page in repotPages_dic.Values)
                {
                    if (((UserControl)page).Visibility == Visibility.Visible && !page.IsGenerated)
                    {
                        page.GenerateContent();
                    }
                }
            }
            catch (Exception exception)
            {
                LogOut.Write(exception, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// PDFフォルダにコースPDFを保存する。
        /// ※比較帳票にも使用しているので、
        /// ※MainWindow以外からこのメソッドを呼ぶ場合はUIスレッドから呼んでください
        /// </summary>
        /// <param name="doPreviusCheck">前回と設定状況が一緒なら処理を行わない</param>
        private void PDF_AutoSave(bool doPreviusCheck, bool reportCsv)
        {
            //単帳票も自動出力条件がNのときは保存しないように変更
            //前回と設定が全く一緒の場合はなにもしない。
            if (doPreviusCheck &&
                !CourseResult.CourseResultHelper.Check_PdfOutputControlInfo(_folderCoursePath_Content))
            {
                return;
            }
            // DateTime.MinValue means the PDF step gave no time. In that case the CSV export below
            // falls back to the current time.
            var exportTime = DateTime.MinValue;
            // The PDF is built from visuals, so it is created on this window's dispatcher thread.
            this.Dispatcher.Invoke(() =>
            {
                exportTime = CourseResult.CourseResultHelper.CreateCoursePDF(GetVisiblePages(), false);
            });

            //前回の設定時を保存する。
            CourseResult.CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);
            if (reportCsv) CSV_AutoSave(exportTime == DateTime.MinValue ? DateTime.Now : exportTime);
        }

        /// <summary>
        /// CSV帳票を自動で保存する。
        /// </summary>
        /// <param name="exportTime">PDF出力日時</param>
        private void CSV_AutoSave(DateTime exportTime)
        {
            // Without a content folder there is no measurement time to name the output, so nothing
            // is written.
            if (_folderCoursePath_Content.Length == 0) return;

            //CSV帳票を作る。
            var reporttable = Path.Combine(CourseResultHelper.GetCourseFolderPath, "Report_Table.csv");
            var reportchart = Path.Combine(CourseResultHelper.GetCourseFolderPath, "Report_Chart.csv");
            //CSV帳票を最新の状態にする。
            GenerateTableCsv(reporttable);
            GenerateChartCsv(reportchart);

            var contentNotesFolder = _folderCoursePath_Content[0];
            // The first 21 characters of the content folder name hold the measurement time: 8 date
            // digits, 4 hyphens, three 2-digit parts and 3 millisecond digits. A shorter name
            // makes Substring throw, and a name that does not match the format makes ParseExact
            // throw.
            var folderName = Path.GetFileName(contentNotesFolder).Substring(0, 21);
            var generateTime = DateTime.ParseExact(folderName, "yyyyMMdd-HH-mm-ss-fff", null);

            var header = CourseResultHelper.GetTrainingHeader(contentNotesFolder, null);

            // Both reports share the training header and the measurement time. The suffixes サマリー
            // and 時系列 separate the summary file from the per-frame file.
            CourseResultHelper.AutoOutput_ReportCsv(reporttable, header + "_サマリー", generateTime);
            CourseResultHelper.AutoOutput_ReportCsv(reportchart, header + "_時系列", generateTime);
        }

        /// <summary>
        /// 帳票用のCSVを生成。
        /// </summary>
        private void GenerateTableCsv(string savePath)
        {
            // The measurement date comes from the first 21 characters of the content folder name,
            // parsed as in CSV_AutoSave and reformatted to seconds, so the milliseconds are
            // dropped.
            if (_folderCoursePath_Content.Length == 0) return;

            var contentNotesFolder = _folderCoursePath_Content[0];
            var folderName = Path.GetFileName(contentNotesFolder).Substring(0, 21);
            var date = DateTime.ParseExact(folderName, "yyyyMMdd-HH-mm-ss-fff", null).ToString("yyyy/MM/dd HH:mm:ss");

            CourseResult.歩行計測総合PAGES._2019Main_V2_PHRO _2019Main_V2_PHRO;
            CourseResult.歩行計測総合PAGES.JointsAngle_PHRO jointsAngle_PHRO;
            // When the main page and joint-angle page are not both visible, no file is created at
            // savePath.
            if (!GetNecesaryPages(out _2019Main_V2_PHRO, out jointsAngle_PHRO))
            {
                return;
            }


            using (CsvFileWriter writer = new CsvFileWriter(savePath, Encoding.UTF8))
            {
                CsvRow row = new CsvRow();
                CsvRow rowWrite = new CsvRow();
                #region １行目項目作成
                // The header row has 68 columns: 14 for counts and averages, 36 for nine steps of
                // four values each, 9 joint angles, 6 balance values and 3 device/info fields. The
                // data row below fills them in the same order.
                rowWrite.Add("被験者コード");
                rowWrite.Add("計測日時");
                rowWrite.Add("歩数 - 左");
                rowWrite.Add("歩数 - 右");
                rowWrite.Add("歩数 - 全体");
                rowWrite.Add("左平均 - 歩幅(m)");
                rowWrite.Add("左平均 - 足幅(m)");
                rowWrite.Add("左平均 - 歩行速度(m/秒)");
                rowWrite.Add("右平均 - 歩幅(m)");
                rowWrite.Add("右平均 - 足幅(m)");
                rowWrite.Add("右平均 - 歩行速度(m/秒)");
                rowWrite.Add("歩幅 - 全体（平均）(m)");
                rowWrite.Add("足幅 - 全体（平均）(m)");
                rowWrite.Add("歩行速度 - 全体（平均）(m/秒)");
                rowWrite.Add("１歩目 - 左右区分");
                rowWrite.Add("１歩目 - 歩幅");
                rowWrite.Add("１歩目 - 足幅");
                rowWrite.Add("１歩目 - 歩行速度");
                rowWrite.Add("２歩目 - 左右区分");
                rowWrite.Add("２歩目 - 歩幅");
                rowWrite.Add("２歩目 - 足幅");
                rowWrite.Add("２歩目 - 歩行速度");
                rowWrite.Add("３歩目 - 左右区分");
                rowWrite.Add("３歩目 - 歩幅");
                rowWrite.Add("３歩目 - 足幅");
                rowWrite.Add("３歩目 - 歩行速度");
                rowWrite.Add("４歩目 - 左右区分");
                rowWrite.Add("４歩目 - 歩幅");
                rowWrite.Add("４歩目 - 足幅");
                rowWrite.Add("４歩目 - 歩行速度");
                rowWrite.Add("５歩目 - 左右区分");
                rowWrite.Add("５歩目 - 歩幅");
                rowWrite.Add("５歩目 - 足幅");
                rowWrite.Add("５歩目 - 歩行速度");
                rowWrite.Add("６歩目 - 左右区分");
                rowWrite.Add("６歩目 - 歩幅");
                rowWrite.Add("６歩目 - 足幅");
                rowWrite.Add("６歩目 - 歩行速度");
                rowWrite.Add("７歩目 - 左右区分");
                rowWrite.Add("７歩目 - 歩幅");
                rowWrite.Add("７歩目 - 足幅");
                rowWrite.Add("７歩目 - 歩行速度");
                rowWrite.Add("８歩目 - 左右区分");
                rowWrite.Add("８歩目 - 歩幅");
                rowWrite.Add("８歩目 - 足幅");
                rowWrite.Add("８歩目 - 歩行速度");
                rowWrite.Add("９歩目 - 左右区分");
                rowWrite.Add("９歩目 - 歩幅");
                rowWrite.Add("９歩目 - 足幅");
                rowWrite.Add("９歩目 - 歩行速度");
                rowWrite.Add("体幹角度（平均）");
                rowWrite.Add("左股関節角度（屈曲max）");
                rowWrite.Add("左股関節角度（伸展max）");
                rowWrite.Add("右股関節角度（屈曲max）");
                rowWrite.Add("右股関節角度（伸展max）");
                rowWrite.Add("左膝関節角度（屈曲max）");
                rowWrite.Add("左膝関節角度（伸展max）");
                rowWrite.Add("右膝関節角度（屈曲max）");
                rowWrite.Add("右膝関節角度（伸展max）");
                rowWrite.Add("左右のバランス(左平均)(m)");
                rowWrite.Add("左右のバランス(右平均)(m)");
                rowWrite.Add("左右のバランス(左最大)(m)");
                rowWrite.Add("左右のバランス(右最大)(m)");
                rowWrite.Add("上下のバランス（平均：上）(m)");
                rowWrite.Add("上下のバランス（平均：下）(m)");
                rowWrite.Add("コンピュータ名");
                rowWrite.Add("KinectシリアルID");
                rowWrite.Add("鑑AKIRA Ver.");
                #endregion
                writer.WriteRow(rowWrite);

                //2行目項目
                rowWrite.Clear();
                // The values are read from the page controls through the main window dispatcher,
                // because the text blocks belong to the UI thread.
                MainWindow.myMainWindows.Dispatcher.Invoke(() =>
                {
                    rowWrite.Add(WorkSpace.myPatient.Code);
                    rowWrite.Add(date);
                    rowWrite.Add(_2019Main_V2_PHRO.NumStepLeft.ToString());
                    rowWrite.Add(_2019Main_V2_PHRO.NumStepRight.ToString());
                    rowWrite.Add(_2019Main_V2_PHRO.NumStep.ToString());
                    // Unit text is stripped from the displayed values. The speed fields remove
                    // "m/s" as a whole, so that is checked before a lone "m" is.
                    rowWrite.Add(_2019Main_V2_PHRO.txt_2019Main_AverageLeft_StrideLength.Text.Replace("m", ""));
                    rowWrite.Add(_2019Main_V2_PHRO.txt_2019Main_AverageLeft_Separation.Text.Replace("m", ""));
                    rowWrite.Add(_2019Main_V2_PHRO.txt_2019Main_AverageLeft_Speed.Text.Replace("m/s", ""));
                    rowWrite.Add(_2019Main_V2_PHRO.txt_2019Main_AverageRight_StrideLength.Text.Replace("m", ""));
                    rowWrite.Add(_2019Main_V2_PHRO.txt_2019Main_AverageRight_Separation.Text.Replace("m", ""));
                    rowWrite.Add(_2019Main_V2_PHRO.txt_2019Main_AverageRight_Speed.Text.Replace("m/s", ""));
                    rowWrite.Add(_2019Main_V2_PHRO.txt_2019Main_Average_StrideLength.Text.Replace("m", ""));
                    rowWrite.Add(_2019Main_V2_PHRO.txt_2019Main_Average_Separation.Text.Replace("m", ""));
                    rowWrite.Add(_2019Main_V2_PHRO.txt_2019Main_Average_Speed.Text.Replace("m/s", ""));
                    // The 1st-step columns come from the controls numbered _2, through the 9th
                    // step from _10. An empty name still writes four empty cells, so later columns
                    // stay aligned with the header.
                    var hasItem = _2019Main_V2_PHRO.txt_2019Main_Current_Name_2.Text.Length > 0;
                    // Only the first character of the step name is written, as the left/right
                    // marker.
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Name_2.Text.Substring(0, 1) : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_StrideLength_2.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Separation_2.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Speed_2.Text.Replace("m/s", "") : "");
                    hasItem = _2019Main_V2_PHRO.txt_2019Main_Current_Name_3.Text.Length > 0;
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Name_3.Text.Substring(0, 1) : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_StrideLength_3.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Separation_3.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Speed_3.Text.Replace("m/s", "") : "");
                    hasItem = _2019Main_V2_PHRO.txt_2019Main_Current_Name_4.Text.Length > 0;
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Name_4.Text.Substring(0, 1) : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_StrideLength_4.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Separation_4.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Speed_4.Text.Replace("m/s", "") : "");
                    hasItem = _2019Main_V2_PHRO.txt_2019Main_Current_Name_5.Text.Length > 0;
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Name_5.Text.Substring(0, 1) : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_StrideLength_5.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Separation_5.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Speed_5.Text.Replace("m/s", "") : "");
                    hasItem = _2019Main_V2_PHRO.txt_2019Main_Current_Name_6.Text.Length > 0;
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Name_6.Text.Substring(0, 1) : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_StrideLength_6.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Separation_6.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Speed_6.Text.Replace("m/s", "") : "");
                    hasItem = _2019Main_V2_PHRO.txt_2019Main_Current_Name_7.Text.Length > 0;
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Name_7.Text.Substring(0, 1) : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_StrideLength_7.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Separation_7.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Speed_7.Text.Replace("m/s", "") : "");
                    hasItem = _2019Main_V2_PHRO.txt_2019Main_Current_Name_8.Text.Length > 0;
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Name_8.Text.Substring(0, 1) : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_StrideLength_8.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Separation_8.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Speed_8.Text.Replace("m/s", "") : "");
                    hasItem = _2019Main_V2_PHRO.txt_2019Main_Current_Name_9.Text.Length > 0;
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Name_9.Text.Substring(0, 1) : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_StrideLength_9.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Separation_9.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Speed_9.Text.Replace("m/s", "") : "");
                    hasItem = _2019Main_V2_PHRO.txt_2019Main_Current_Name_10.Text.Length > 0;
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Name_10.Text.Substring(0, 1) : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_StrideLength_10.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Separation_10.Text.Replace("m", "") : "");
                    rowWrite.Add(hasItem ? _2019Main_V2_PHRO.txt_2019Main_Current_Speed_10.Text.Replace("m/s", "") : "");
                    // The joint-angle values are added as they are exposed by the page, with no
                    // formatting here.
                    rowWrite.Add(jointsAngle_PHRO.SpineAngleAverageN3);       //体幹角度（平均）
                    rowWrite.Add(jointsAngle_PHRO.HipFlexion_L_pick_N3);      //左股関節角度（屈曲max）
                    rowWrite.Add(jointsAngle_PHRO.HipExtension_L_pick_N3);    //左股関節角度（伸展max）
                    rowWrite.Add(jointsAngle_PHRO.HipFlexion_R_pick_N3);      //右股関節角度（屈曲max）
                    rowWrite.Add(jointsAngle_PHRO.HipExtension_R_pick_N3);    //右股関節角度（伸展max）
                    rowWrite.Add(jointsAngle_PHRO.KneeFlexion_L_pick_N3);     //左膝関節角度（屈曲max）
                    rowWrite.Add(jointsAngle_PHRO.KneeExtension_L_pick_N3);   //左膝関節角度（伸展max）
                    rowWrite.Add(jointsAngle_PHRO.KneeFlexion_R_pick_N3);     //右膝関節角度（屈曲max）
                    rowWrite.Add(jointsAngle_PHRO.KneeExtension_R_pick_N3);   //右膝関節角度（伸展max）
                    // The balance texts also have a full-width underscore removed, as well as the
                    // metre unit.
                    rowWrite.Add(_2019Main_V2_PHRO.txt_verticalSpineChart_avg_L.Text.Replace("m", "").Replace("＿", ""));     //左右のバランス(左平均)(m)
                    rowWrite.Add(_2019Main_V2_PHRO.txt_verticalSpineChart_avg_R.Text.Replace("m", "").Replace("＿", ""));     //左右のバランス(右平均)(m)
                    rowWrite.Add(_2019Main_V2_PHRO.txt_verticalSpineChart_max_L.Text.Replace("m", "").Replace("＿", ""));     //左右のバランス(最大)(左)(m)
                    rowWrite.Add(_2019Main_V2_PHRO.txt_verticalSpineChart_max_R.Text.Replace("m", "").Replace("＿", ""));     //左右のバランス(最大)(右)(m)
                    rowWrite.Add(_2019Main_V2_PHRO.txt_horizontalSpineChart_avg_up.Text.Replace("m", "").Replace("＿", ""));   //上下のバランス（上：平均）(m)
                    rowWrite.Add(_2019Main_V2_PHRO.txt_horizontalSpineChart_avg_down.Text.Replace("m", "").Replace("＿", ""));   //上下のバランス（下：平均）(m)
                });
                try
                {
                    string hikenshaID, courceName, pcName, SN;
                    // The three values fill the last three header columns in order. If reading the
                    // info file fails, the error is logged and the row is written with only 65
                    // cells.
                    CourseResult.CourseResultHelper.GetInfoFromInfoFile(out SN, out courceName, out hikenshaID, out pcName);
                    rowWrite.Add(pcName);
                    rowWrite.Add(SN);
                    rowWrite.Add(courceName);
                }
                catch (Exception e)
                {
                    LogOut.Write(e, LogOut.LogLevel.Normal);
                }

                writer.WriteRow(rowWrite);
            }
        }

        private double RadianToDegree(double angle)
        {
            return angle * 180.0 / Math.PI;
        }

        /// <summary>
        /// グラフのCSVを生成
        /// </summary>
        private void GenerateChartCsv(string savePath)
        {
            CourseResult.歩行計測総合PAGES._2019Main_V2_PHRO _2019Main_V2_PHRO;
            CourseResult.歩行計測総合PAGES.JointsAngle_PHRO jointsAngle_PHRO;
            // The chart CSV has the same requirement as the table: both pages must be visible, or
            // no file is written.
            if (!GetNecesaryPages(out _2019Main_V2_PHRO, out jointsAngle_PHRO))
            {
                return;
            }

            using (CsvFileWriter writer = new CsvFileWriter(savePath, Encoding.UTF8))
            {
                CsvRow rowWrite = new CsvRow();
                #region １行目項目作成
                rowWrite.Add("フレーム");
                rowWrite.Add("体幹角度（矢状面）");
                rowWrite.Add("左股関節屈伸角度（矢状面）");
                rowWrite.Add("右股関節屈伸角度（矢状面）");
                rowWrite.Add("左膝関節屈伸角度（矢状面）");
                rowWrite.Add("右膝関節屈伸角度（矢状面）");
                #endregion
                writer.WriteRow(rowWrite);

                // One row is written for each entry in SeriesFrames. Each chart series is indexed
                // by the same i, so every series needs at least as many points as there are
                // frames.
                for (int i = 0; i < jointsAngle_PHRO.SeriesFrames.Count; i++)
                {
                    rowWrite.Clear();

                    rowWrite.Add(jointsAngle_PHRO.SeriesFrames[i].ToString());
                    // Each angle is the point's first Y value formatted with "N3": three decimals
                    // plus culture group separators. For example, 12.3456 becomes 12.346 and
                    // 1234.5 becomes 1,234.500 under a comma-grouping culture.
                    rowWrite.Add(jointsAngle_PHRO.SerieSpineAngleSide.Points[i].YValues[0].ToString("N3"));

                    rowWrite.Add(jointsAngle_PHRO.SerieHip_L.Points[i].YValues[0].ToString("N3"));
                    rowWrite.Add(jointsAngle_PHRO.SerieHip_R.Points[i].YValues[0].ToString("N3"));
                    rowWrite.Add(jointsAngle_PHRO.SerieKnee_L.Points[i].YValues[0].ToString("N3"));
                    rowWrite.Add(jointsAngle_PHRO.SerieKnee_R.Points[i].YValues[0].ToString("N3"));

                    writer.WriteRow(rowWrite);
                }
            }
        }
    }
}
