/*
 * A results window for one recorded ADL motor-function course. On load it checks the data version,
 * then fills the shared header texts (patient code, measurement date taken from the course folder
 * name, file comment, QR code) on every print page. Only one evaluation input dialog (INFO, FIM,
 * WHODAS or BI) can be open at a time, because all four buttons share the single slot
 * CourseResultHelper.EvaluationDialog. When a dialog saves, its DataChanged handler reads the
 * stored answers, writes them into the result pages and re-renders the course PDF. The CSV files
 * are written only after the PDF exists, so every file carries the export time that the PDF
 * returns.
 */
using OpenCvSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_ADL運動機能計測.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_ADL運動機能計測 : CourseResult_Base
    {
        /// <summary>
        /// Holds the raw comment returned by GetComment during loading, and is then overwritten
        /// with the trimmed one-line text shown in txt_comment.
        /// </summary>
        private string _fileComment = "";

        private List<ImageSource> _list_ImageSource_3D = new List<ImageSource>();
        private List<long> _frameList = new List<long>();

        private System.Windows.Forms.DataVisualization.Charting.Series _serieCoxisMove_CorrectionV2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serieLeft_PositionV2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serieRight_PositionV2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serieLeft_PositionV2_Vertical = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serieRight_PositionV2_Vertical = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serieCoxisMove = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serieCoxisMove_Correction = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serieCoxisMove2 = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serie = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serieLeft = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serieRight = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serieKneeLeft_Correction = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serieKneeRight_Correction = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serieKneeLeftToSpineDistant = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serieKneeRightToSpineDistant = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serieLeft_Position = new System.Windows.Forms.DataVisualization.Charting.Series();
        private System.Windows.Forms.DataVisualization.Charting.Series _serieRight_Position = new System.Windows.Forms.DataVisualization.Charting.Series();

        public bool Finished { get; private set; }

        /// <summary>
        /// コースリザルト：ADL運動機能計測
        /// </summary>
        /// <param name="folderCoursePath">フォルダのパス</param>
        public CourseResult_ADL運動機能計測(string folderCoursePath, bool refreshScore = false, byte version = 1)
                                                                : base(folderCoursePath, 1)
        {
            // Stored before InitializeComponent, so the flag is already set by the time any
            // XAML-driven handler such as Window_Loaded runs.
            _refreshScore = refreshScore;

            InitializeComponent();

            // The five fixed print grids are forced visible so that GetListOfGridsToPrint, which
            // always includes them, never renders a hidden page; the FIM, WHODAS and BI grids keep
            // their XAML visibility.
            gridToPrint_1.Visibility = Visibility.Visible;
            gridToPrint_2.Visibility = Visibility.Visible;
            gridToPrint_3.Visibility = Visibility.Visible;
            gridToPrint_Score.Visibility = Visibility.Visible;
            gridToPrint_PatientInfo.Visibility = Visibility.Visible;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // When the data is version 1 and is not converted, the method returns before any
            // header text or QR code is filled in.
            if (!VersionCheck())
            {
                return;
            }

            this.Dispatcher.Invoke(() =>
            {
                // GetComment's text is expected as a bracketed prefix followed by free text.
                // Everything up to and including the last "]" is removed. With no "]", LastIndexOf
                // gives -1, so Remove(0, 0) keeps the whole string.
                _fileComment = GetComment();
                string comment;
                try
                {
                    comment = _fileComment.Remove(0, _fileComment.LastIndexOf("]") + 1);
                    // Strips CRLF, lone CR and lone LF so the comment fits the single-line
                    // TextBlock; for example "ab\r\ncd" becomes "abcd".
                    comment = Regex.Replace(comment, "\\r\\n?|\\n", "");
                }
                catch (Exception)
                {
                    // Any failure in the trimming, such as GetComment returning null, falls back
                    // to an empty comment so loading continues.
                    comment = "";
                }

                _fileComment = comment;

                // 第1画面
                txt_comment.Text = _fileComment;

                // The same patient-code label is copied to the header of each of the ten print
                // pages, so a new page needs its own assignment here.
                string textPatientCode = "被験者コード " + WorkSpace.myPatient.Code;
                txt_patientCode.Text = textPatientCode;
                txt_patientCode2.Text = textPatientCode;
                txt_patientCode_E3.Text = textPatientCode;
                txt_patientCode3.Text = textPatientCode;
                txt_patientCode4.Text = textPatientCode;
                txt_patientCode5.Text = textPatientCode;
                txt_patientCode6.Text = textPatientCode;
                txt_patientCode7.Text = textPatientCode;
                txt_patientCode8.Text = textPatientCode;
                txt_patientCode9.Text = textPatientCode;

                txt_CourseName.Text = "ADL運動機能計測";

                string courseFolder;
                try
                {
                    // Only the first 14 characters of the course folder name are used. A name
                    // shorter than 14 characters makes Substring throw, which is caught and leads
                    // to the dash placeholder date.
                    courseFolder = Path.GetFileName(_folderCoursePath).Substring(0, 14);
                }
                catch (Exception)
                {
                    courseFolder = "";
                }
                if (courseFolder != "")
                {
                    // Positions 0-3, 4-5 and 6-7 are read as year, month and day, and 9-10 and
                    // 12-13 as hour and minute. Characters 8 and 11 are skipped as separators, so
                    // a name shaped YYYYMMDD?HH?MM… is shown as "YYYY/MM/DD HH:MM".
                    txt_date.Text = "計測日時　" + courseFolder.Substring(0, 4) + "/" + courseFolder.Substring(4, 2) + "/" + courseFolder.Substring(6, 2) + " " + courseFolder.Substring(9, 2) + ":" + courseFolder.Substring(12, 2);
                    txt_date2.Text = txt_date.Text;
                    txt_date_E3.Text = txt_date.Text;
                    txt_date3.Text = txt_date.Text;
                    txt_date4.Text = txt_date.Text;
                    txt_date5.Text = txt_date.Text;
                    txt_date6.Text = txt_date.Text;
                    txt_date7.Text = txt_date.Text;
                    txt_date8.Text = txt_date.Text;
                    txt_date9.Text = txt_date.Text;
                }
                else
                {
                    // Used when the folder name could not be cut to 14 characters, so each page
                    // still shows a date label.
                    txt_date.Text = "計測日時　ー/ー/ー";
                    txt_date2.Text = txt_date.Text;
                    txt_date_E3.Text = txt_date.Text;
                    txt_date3.Text = txt_date.Text;
                    txt_date4.Text = txt_date.Text;
                    txt_date5.Text = txt_date.Text;
                    txt_date6.Text = txt_date.Text;
                    txt_date7.Text = txt_date.Text;
                    txt_date8.Text = txt_date.Text;
                    txt_date9.Text = txt_date.Text;

                }

                //QRコード
                ImageSource imageQR = Lib.QR_Reader_Helper.GenerateQRCode(Lib.QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, Path.GetFileName(_folderCoursePath)));
                // The QR code encodes the patient code together with the full course folder name,
                // not just the 14-character date part.
                img_QR.Source = imageQR;
            });


            // 共通項目初期化
            Generate();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cleanup runs only when closing has not already been cancelled, so a cancelled close
            // leaves the open dialog wired to this window.
            if (e.Cancel == false)
            {
                // An evaluation dialog can outlive this window. Its DataChanged handler is
                // detached here, so later saves no longer call into a closed result screen.
                if (CourseResultHelper.EvaluationDialog != null)
                {
                    // Exact runtime type comparison: only a dialog whose type is exactly one of
                    // the four classes gets its handler removed; a subclass would match none of
                    // these checks.
                    if (CourseResultHelper.EvaluationDialog.GetType() == typeof(ADL運動機能計測.InputEvaluationINFO))
                    {
                        (CourseResultHelper.EvaluationDialog as ADL運動機能計測.InputEvaluationINFO).DataChanged -= new EventHandler(EvaluationDialogINFO_DataChanged);
                    }
                    if (CourseResultHelper.EvaluationDialog.GetType() == typeof(ADL運動機能計測.InputEvaluationFIM))
                    {
                        (CourseResultHelper.EvaluationDialog as ADL運動機能計測.InputEvaluationFIM).DataChanged -= new EventHandler(EvaluationDialogFIM_DataChanged);
                    }
                    if (CourseResultHelper.EvaluationDialog.GetType() == typeof(ADL運動機能計測.InputEvaluationWHODAS))
                    {
                        (CourseResultHelper.EvaluationDialog as ADL運動機能計測.InputEvaluationWHODAS).DataChanged -= new EventHandler(EvaluationDialogWHODAS_DataChanged);
                    }
                    if (CourseResultHelper.EvaluationDialog.GetType() == typeof(ADL運動機能計測.InputEvaluationBI))
                    {
                        (CourseResultHelper.EvaluationDialog as ADL運動機能計測.InputEvaluationBI).DataChanged -= new EventHandler(EvaluationDialogBI_DataChanged);
                    }


                    // The dialog is re-parented to the main window because its current owner is
                    // closing. Toggling Topmost off and on brings it back to the front.
                    CourseResultHelper.EvaluationDialog.Owner = MainWindow.myMainWindows;
                    CourseResultHelper.EvaluationDialog.Topmost = false;
                    CourseResultHelper.EvaluationDialog.Topmost = true;
                }
                // Clearing the shared reference makes the DataChanged handlers skip their work if
                // they still fire after this point.
                CourseResultHelper.myCourseResult = null;
            }

            base.OnClosing(e);
        }



        /// <summary>
        /// 自動採点（問診情報）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EvaluationDialogINFO_DataChanged(object sender, EventArgs e)
        {
            // The same four steps run in every DataChanged handler: read the saved answers, write
            // them into the result pages, let the UI update, then re-render the PDF and record
            // that output was done.
            if (CourseResultHelper.myCourseResult != null)
            {
                Hashtable htResult = ADL運動機能計測.InputEvaluationINFO.ReadData();
                WriteEvaluationINFO(htResult);

                // Pumps pending messages so the controls just written by WriteEvaluationINFO are
                // laid out before the grids are rendered to PDF.
                System.Windows.Forms.Application.DoEvents();
                // The PDF export time is returned to the dialog through the event arguments. The
                // dialog must therefore raise DataChanged with myCustomeEventArgs, or this cast
                // throws.
                this.Dispatcher.Invoke(() => { ((ADL運動機能計測.Common.myCustomeEventArgs)e).ExportTime = CourseResultHelper.CreateCoursePDF(GetListOfGridsToPrint(), false); });
                
                // Records PDF output control information for the course content folder after the
                // export. PDF_AutoSave consults this through Check_PdfOutputControlInfo.
                CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);
            }
        }

        /// <summary>
        /// 自動採点（FIM）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EvaluationDialogFIM_DataChanged(object sender, EventArgs e)
        {
            if (CourseResultHelper.myCourseResult != null)
            {
                // Same flow as the INFO handler, but for the FIM dialog's saved data.
                Hashtable htResult = ADL運動機能計測.InputEvaluationFIM.ReadData();
                WriteEvaluationFIM(htResult);

                System.Windows.Forms.Application.DoEvents();
                this.Dispatcher.Invoke(() => { ((ADL運動機能計測.Common.myCustomeEventArgs)e).ExportTime = CourseResultHelper.CreateCoursePDF(GetListOfGridsToPrint(), false); });

                CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);
            }
        }

        /// <summary>
        /// 自動採点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EvaluationDialogWHODAS_DataChanged(object sender, EventArgs e)
        {
            if (CourseResultHelper.myCourseResult != null)
            {
                // Same flow as the INFO handler, but for the WHODAS dialog's saved data.
                Hashtable htResult = ADL運動機能計測.InputEvaluationWHODAS.ReadData();
                WriteEvaluationWHODAS(htResult);

                System.Windows.Forms.Application.DoEvents();
                this.Dispatcher.Invoke(() => { ((ADL運動機能計測.Common.myCustomeEventArgs)e).ExportTime = CourseResultHelper.CreateCoursePDF(GetListOfGridsToPrint(), false); });
                
                CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);
            }
        }
        
        private void EvaluationDialogBI_DataChanged(object sender, EventArgs e)
        {
            if (CourseResultHelper.myCourseResult != null)
            {
                // Same flow as the INFO handler, but for the BI dialog's saved data.
                Hashtable htResult = ADL運動機能計測.InputEvaluationBI.ReadData();
                WriteEvaluationBI(htResult);

                System.Windows.Forms.Application.DoEvents();
                this.Dispatcher.Invoke(() => { ((ADL運動機能計測.Common.myCustomeEventArgs)e).ExportTime = CourseResultHelper.CreateCoursePDF(GetListOfGridsToPrint(), false); });
                
                CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);
            }
        }


        #region イベントハンドラ
   
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing is refused while any evaluation dialog is open, so unsaved input cannot be
            // left out of the printed pages.
            if (CourseResultHelper.EvaluationDialog != null)
            {
                AdviceMessage("入力中の内容があります。入力画面を閉じてから印刷してください。");
                return;
            }
            
            // Prints the same page list that the PDF export uses, so the printout matches the PDF.
            CommonPrint(grid_controls, GetListOfGridsToPrint(), true);
        }

        private void BtZoom_Click(object sender, RoutedEventArgs e)
        {
            CommonZoom(grid_controls, GetListOfGridsToPrint());
        }
        private void btRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception during refresh is only logged at Debug level; the window stays
                // open and shows no message.
                CourseResultHelper.Refresh_ResultScreenAndScore();
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }
        

        private void btEvaluationInfo_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                // The shared dialog slot enforces a single open evaluation dialog across all four
                // buttons. A second click shows a notice and opens nothing.
                if (CourseResultHelper.EvaluationDialog != null)
                {
                    AdviceMessage(Message_OtherOpen);
                    return;
                }

                // The dialog is stored in the shared slot before it is shown. That slot is what
                // OnClosing, btPrint_Click and the other buttons check.
                CourseResultHelper.EvaluationDialog = new ADL運動機能計測.InputEvaluationINFO();
                CourseResultHelper.EvaluationDialog.Owner = this;
                (CourseResultHelper.EvaluationDialog as ADL運動機能計測.InputEvaluationINFO).DataChanged += new EventHandler(EvaluationDialogINFO_DataChanged);
                CourseResultHelper.EvaluationDialog.Show();
            });
        }
        private void btEvaluationFim_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (CourseResultHelper.EvaluationDialog != null)
                {
                    AdviceMessage(Message_OtherOpen);
                    return;
                }

                // FIM is the only dialog created with input from this screen: the walking score
                // computed by Get_Walk_Score, which also goes into the report CSV.
                CourseResultHelper.EvaluationDialog = new ADL運動機能計測.InputEvaluationFIM(Get_Walk_Score());
                CourseResultHelper.EvaluationDialog.Owner = this;
                (CourseResultHelper.EvaluationDialog as ADL運動機能計測.InputEvaluationFIM).DataChanged += new EventHandler(EvaluationDialogFIM_DataChanged);
                CourseResultHelper.EvaluationDialog.Show();
            });
        }
        
        private void btEvaluationWhodas_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (CourseResultHelper.EvaluationDialog != null)
                {
                    AdviceMessage(Message_OtherOpen);
                    return;
                }

                CourseResultHelper.EvaluationDialog = new ADL運動機能計測.InputEvaluationWHODAS();
                CourseResultHelper.EvaluationDialog.Owner = this;
                (CourseResultHelper.EvaluationDialog as ADL運動機能計測.InputEvaluationWHODAS).DataChanged += new EventHandler(EvaluationDialogWHODAS_DataChanged);
                CourseResultHelper.EvaluationDialog.Show();
            });
        }

        private void btEvaluationBi_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (CourseResultHelper.EvaluationDialog != null)
                {
                    AdviceMessage(Message_OtherOpen);
                    return;
                }

                CourseResultHelper.EvaluationDialog = new ADL運動機能計測.InputEvaluationBI();
                CourseResultHelper.EvaluationDialog.Owner = this;
                (CourseResultHelper.EvaluationDialog as ADL運動機能計測.InputEvaluationBI).DataChanged += new EventHandler(EvaluationDialogBI_DataChanged);
                CourseResultHelper.EvaluationDialog.Show();
            });
        }

        private void btExportCSV_Click(object sender, RoutedEventArgs e)
        {

            string title = "注意❕";
            // A manual re-export that repeats the automatic output, so the user must confirm it
            // first; Cancel aborts before any file is touched.
            string text = "自動出力したデータを再度出力します。" + Environment.NewLine +
                          "出力してもよろしいですか？";
            AlertDialog _dlg = new AlertDialog(title, text, AlertDialog.typeButton.CANCEL_OK, true);
            _dlg.Owner = this;
            _dlg.ShowDialog();
            if (_dlg.CancelPressed == true)
            {
                return;
            }

            // csv2の存在チェック
            if (Lib.CSV2_Generate.CheckIfExistDataCSV2(CourseResultHelper.GetCourseFolderPath) == false)
            {
                // Generates the CSV2 files first when CheckIfExistDataCSV2 reports false, so that
                // CSV2_Save runs after generation.
                Lib.CSV2_Generate.GenerateAllCSV2(CourseResultHelper.GetCourseFolderPath);
            }
            
            // csvエクスポート
            Lib.CSV_Output.CSV2_Save(CourseResultHelper.GetCourseFolderPath, true);

            // The PDF is rendered once, and its returned export time is passed to all four
            // evaluation CSVs and the report CSV, so every output from this click carries the same
            // time.
            var exportTime = CourseResultHelper.CreateCoursePDF(GetListOfGridsToPrint(), false);

            var PathReportCsv = ADL運動機能計測.Common.Get_CsvFilePath("Evaluation_INFO.csv");
            CourseResultHelper.AutoOutput_ReportCsv(PathReportCsv, "INFO", exportTime);

            PathReportCsv = ADL運動機能計測.Common.Get_CsvFilePath("Evaluation_FIM.csv");
            CourseResultHelper.AutoOutput_ReportCsv(PathReportCsv, "FIM", exportTime);

            PathReportCsv = ADL運動機能計測.Common.Get_CsvFilePath("Evaluation_WHODAS.csv");
            CourseResultHelper.AutoOutput_ReportCsv(PathReportCsv, "WHODAS", exportTime);

            PathReportCsv = ADL運動機能計測.Common.Get_CsvFilePath("Evaluation_BI.csv");
            CourseResultHelper.AutoOutput_ReportCsv(PathReportCsv, "BI", exportTime);

            SaveData_Csv(exportTime);

            // Waits half a second before returning focus to the main window.
            System.Threading.Thread.Sleep(500);
            MainWindow.myMainWindows.Focus();
        }

        private void AdviceMessage(string message)
        {
            string title = "注意";
            // Modal notice with OK only. No Owner is set, unlike the export confirmation dialog.
            AlertDialog _dlg = new AlertDialog(title, message, AlertDialog.typeButton.OK, true);
            _dlg.ShowDialog();
        }

        #endregion


        #region 自動のpdf出力

        /// <summary>
        /// 各採点画面の印刷対象画面の取得
        /// </summary>
        /// <returns></returns>
        private List<Visual> GetListOfGridsToPrint()
        {
            // Page order for printing and PDF: the five fixed pages come first, then the optional
            // FIM, WHODAS and BI pages in that order.
            var visual = new List<Visual>{
                                    gridToPrint_1
                                    ,gridToPrint_2
                                    ,gridToPrint_3
                                    ,gridToPrint_Score
                                    ,gridToPrint_PatientInfo
                                   };

            // Each optional section is included only when its grid is visible, so hidden sections
            // add no pages.
            if (gridToPrint_FIM.Visibility == Visibility.Visible)
            {
                visual.Add(gridToPrint_FIM);
            }

            // The second WHODAS page is added based on the first page's visibility, so the two
            // pages are always included or excluded together; BI works the same way.
            if (gridToPrint_WhoDas_1.Visibility == Visibility.Visible)
            {
                visual.Add(gridToPrint_WhoDas_1);
                visual.Add(gridToPrint_WhoDas_2);
            }

            if (gridToPrint_BI_1.Visibility == Visibility.Visible)
            {
                visual.Add(gridToPrint_BI_1);
                visual.Add(gridToPrint_BI_2);
            }

            return visual;
        }

        private void PDF_AutoSave()
        {
            //コースフォルダを開いたときに採点結果表示PDFを単独で出力する。

            if (!CourseResultHelper.Check_PdfOutputControlInfo(_folderCoursePath_Content))
            {
                return;
            }

            this.Dispatcher.Invoke(() =>
            {
                // The report CSV is written with the export time returned by this PDF render,
                // inside the same dispatcher call.
                var exportTime = CourseResultHelper.CreateCoursePDF(GetListOfGridsToPrint(), false);
                SaveData_Csv(exportTime);
            });
           
            CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);
        }

        /// <summary>
        /// csv出力
        /// </summary>
        private void SaveData_Csv(DateTime exportTime)
        {
            // Writes a three-column report (DataID, DataName, DataValue), one row per measured
            // value or score. Each "no value" placeholder on screen becomes an empty cell.
            string fileName = ADL運動機能計測.Common.Get_CsvFilePath("Evaluation_REPORT.csv");
            
            using (CsvFileWriter csvFileWriter = new CsvFileWriter(fileName))
            {
                // ヘッダー
                CsvRow csvRow = new CsvRow();
                // Header row; every later row is written by WriteLineInfo with the same three
                // fields.
                csvRow.Add("DataID");
                csvRow.Add("DataName");
                csvRow.Add("DataValue");
                csvFileWriter.WriteRow(csvRow);

                //-------------------------------------------------------------
                // データ
                //-------------------------------------------------------------
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "座位_1", "体幹左右角度", Convert_DirectionText_To_Sign(txt_WheelchairSittingPosture_1.Text));
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "座位_2", "体幹前後角度", Convert_DirectionText_To_Sign(txt_WheelchairSittingPosture_2.Text));

                string str;

                // "+ ＿" means no value and becomes empty. Otherwise whitespace and '+' are
                // removed, so "+ 12.5" is written as "12.5".
                str = txt_UpperLimb_left.Text == "+ ＿" ? "" : string.Concat(txt_UpperLimb_left.Text.Where(c => !char.IsWhiteSpace(c) && c != '+'));
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "上肢_1", "手高さ左手", str);

                str = txt_UpperLimb_right.Text == "+ ＿" ? "" : string.Concat(txt_UpperLimb_right.Text.Where(c => !char.IsWhiteSpace(c) && c != '+'));
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "上肢_2", "手高さ右手", str);

                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "座位前方リーチ_1", "体幹左右角度", Convert_DirectionText_To_Sign(txt_SitReach_1.Text));
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "座位前方リーチ_2", "体幹前後角度", Convert_DirectionText_To_Sign(txt_SitReach_2.Text));
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "座位下方リーチ_1", "体幹左右角度（左）", Convert_DirectionText_To_Sign(txt_SitReach_Left.Text));
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "座位下方リーチ_2", "体幹左右角度（右）", Convert_DirectionText_To_Sign(txt_SitReach_right.Text));

                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "立位_1", "体幹左右角度", Convert_DirectionText_To_Sign(txt_StandingPosture_1.Text));
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "立位_2", "体幹前後角度", Convert_DirectionText_To_Sign(txt_StandingPosture_2.Text));
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "立位前方リーチ_1", "体幹左右角度", Convert_DirectionText_To_Sign(txt_StandReach_1.Text));
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "立位前方リーチ_2", "体幹前後角度", Convert_DirectionText_To_Sign(txt_StandReach_2.Text));
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "立位下方リーチ_1", "体幹左右角度（左）", Convert_DirectionText_To_Sign(txt_StandReach_Left.Text));
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "立位下方リーチ_2", "体幹左右角度（右）", Convert_DirectionText_To_Sign(txt_StandReach_right.Text));

                // The knee-flexion fields use a bare "＿" as their empty marker and are otherwise
                // copied unchanged.
                str = txt_SitDown_1.Text == "＿" ? "" : txt_SitDown_1.Text;
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "スクワット_1", "膝関節屈曲左足", str);

                str = txt_SitDown_2.Text == "＿" ? "" : txt_SitDown_2.Text;
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "スクワット_2", "膝関節屈曲右足", str);

                // "ー" means no walking result. Otherwise the unit is removed, so "0.45m" is
                // written as "0.45".
                str = txt_2019Main_Average_StrideLength.Text == "ー" ? "" : txt_2019Main_Average_StrideLength.Text.Replace("m", "");
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "歩行動作_1", "平均歩幅", str);

                // The speed unit "m/min" is removed the same way, so "30.2m/min" becomes "30.2".
                str = txt_2019Main_Average_Speed.Text == "ー" ? "" : txt_2019Main_Average_Speed.Text.Replace("m/min", "");
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "歩行動作_2", "平均速度", str);

                // The score rows are recalculated from the on-screen texts at write time, so they
                // follow whatever the result pages show.
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "スコア_1", "歩行", Get_Walk_Score().ToString());
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "スコア_2", "座位前方リーチ", Get_FrontReach_Score(txt_SitReach_2.Text).ToString());
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "スコア_3", "立位前方リーチ", Get_FrontReach_Score(txt_StandReach_2.Text).ToString());
                // The side reach scores pass the side explicitly, because the left and right text
                // boxes are scored with the same method.
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "スコア_4", "座位下方リーチ（左）", Get_SideReach_Score(txt_SitReach_Left.Text, DRABEVEL.Measure.Side.Left).ToString());
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "スコア_5", "座位下方リーチ（右）", Get_SideReach_Score(txt_SitReach_right.Text, DRABEVEL.Measure.Side.Right).ToString());
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "スコア_6", "立位下方リーチ（左）", Get_SideReach_Score(txt_StandReach_Left.Text, DRABEVEL.Measure.Side.Left).ToString());
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "スコア_7", "立位下方リーチ（右）", Get_SideReach_Score(txt_StandReach_right.Text, DRABEVEL.Measure.Side.Right).ToString());
                ADL運動機能計測.Common.WriteLineInfo(csvFileWriter, "スコア_8", "スクワット", Get_Squat_Score().ToString());

                // The file is closed before AutoOutput_ReportCsv runs, so the report is complete
                // on disk when it is handed over.
                csvFileWriter.Close();
            }

            // Passes the finished report file to the helper with the "REPORT" label and the same
            // export time as the PDF.
            CourseResultHelper.AutoOutput_ReportCsv(fileName, "REPORT", exportTime);
        }
        #endregion

        /// <summary>
        /// 角度の方向表示（文字）を、符号を使った表示に変更する。
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns> 内容：0, -50, 30
        private string Convert_DirectionText_To_Sign(string text)
        {
            try
            {
                //体幹左右角度:＿　左10.0°→ -10.0 など
                string direction = text.Substring(0, 1);
                // Only the first character decides the conversion. "＿" marks no measurement and
                // gives an empty cell.
                if (direction == "＿")
                {
                    return "";
                }

                // A leading "0" returns just "0" and drops the rest, so "0.0°" becomes "0".
                if (direction == "0")
                {
                    return direction;
                }

                // Left (左) and backward (後) give a minus sign; any other leading character gives
                // no sign. For example, "左10.0" becomes "-10.0" and "右5.0" becomes "5.0".
                string sign = (direction == "左" || direction == "後") ? "-" : "";

                return sign + text.Substring(1);
            }
            catch (Exception ex)
            {
                // An empty string makes Substring throw and null text throws as well. Both are
                // logged and produce an empty cell instead of stopping the CSV export.
                LogOut.Write(ex, LogOut.LogLevel.Normal);
                return "";
            }
        }

        /// <summary>
        /// バージョンチェック
        /// </summary>
        /// <returns></returns>
        private bool VersionCheck()
        {
            //コースバージョンチェック
            bool close_course;
            // Only data of course version 1 needs conversion; any other version passes straight
            // through and returns true.
            if (CourseResultHelper.RecordedCourseInfo.InfoXml.Version == 1)
            {
                close_course = true;
                // Both confirmation dialogs run on the application dispatcher. The close_course
                // flag carries their outcome out of the lambda.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    //バージョン更新確認
                    string title = "注意❕";
                    string text = "この計測データはインストールされているコースと互換性がないため開けません。" + Environment.NewLine +
                                  "現在のコースで開くためにはデータの変換が必要です。データを変換しますか？";
                    AlertDialog _dlg = new AlertDialog(title, text, AlertDialog.typeButton.CANCEL_OK, true);
                    _dlg.ShowDialog();
                    if (_dlg.OkPressed == true)
                    {
                        //バージョン更新最終確認
                        string text2 = "実行後はデータを元に戻すことはできません。（古いコースで開くことができなくなります。）" + Environment.NewLine +
                                       "本当にデータを変換しますか？";
                        // A second confirmation is required because the conversion cannot be
                        // undone. Data converted here can no longer be opened by the older course.
                        AlertDialog _dlg2 = new AlertDialog(title, text2, AlertDialog.typeButton.CANCEL_OK, true);
                        _dlg2.ShowDialog();
                        if (_dlg2.OkPressed == true)
                        {
                            //バージョン更新実行
                            if (UpgradeDataVersion() == true)
                            {
                                //新しいウインドウが開いたので、終了操作のみ行う
                                close_course = false;
                            }
                        }
                    }
                }));

                // Cancelling either dialog, or a failed upgrade, leaves close_course true. When
                // UpgradeDataVersion returns true, the flag is cleared and the method returns
                // true.
                if (close_course)
                {
                    //コースを終了する
                    WorkSpace.workSpace_View_Menu1.Force_SendChangeToRealTime(false);
                    // Returning false makes Window_Loaded stop before filling the result pages,
                    // after Force_SendChangeToRealTime(false) has been sent.
                    return false;
                }
            }

            return true;
        }
    }
}
