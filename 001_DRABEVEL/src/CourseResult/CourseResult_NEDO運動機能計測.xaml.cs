/*
 * Builds and exports the result screen of a motor function course whose exercise folders sit at
 * indices 0 to 13 of _folderCoursePath_Content. On load, GenerateContent walks the exercises in
 * order. For each folder that exists and has no SKIP file, it either reloads cached PNGs and
 * Result.txt, or drives the shared WorkSpace player to load and analyse that exercise, captures
 * color and 3D views through the PrintDialog flags, and writes fresh caches. Measured values are
 * read from MeasureHelper.measureControlPlay1, which must hold that exercise's analysed
 * measurement at that moment. Evaluation scores come from an InputEvaluationFIM dialog shared
 * through CourseResultHelper, and the three print grids feed the PDF and CSV output.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Threading;
using DRABEVEL.Measure;
using DRABEVEL.Measure.運動機能計測;
using System.Windows.Forms.DataVisualization.Charting;
using static DRABEVEL.CourseResult.ADL運動機能計測.Common;
using DRABEVEL.Lib;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_NEDO運動機能計測.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_NEDO運動機能計測 : CourseResult_Base
    {
        /// <summary>
        /// When true, GetImages and GetWalkImages skip the FileState.info versus
        /// CourseResultControlInfo.info comparison and recapture every image instead of loading
        /// saved PNGs. It is set only by the constructor, so it applies to the whole generation
        /// run.
        /// </summary>
        bool refreshScore = false;

        /// <summary>
        /// Set to true in GenerateContent's finally block. It therefore becomes true after a normal
        /// run, after an early return caused by _controlTime_ForceFinish, and after a logged
        /// exception alike. Nothing in this class resets it.
        /// </summary>
        public bool Finished { get; private set; } = false;

        /// <summary>
        /// Course comment with everything up to the last ']' removed. WriteEvaluation prepends the
        /// affected-side line to it each time it runs, and never stores the result back here, so
        /// the value stays free of that prefix and can be reused on every evaluation change.
        /// </summary>
        private string fileComment = "";

        /// <summary>
        /// 3D captures taken at each walking step frame by GetWalkMultiImages. They are appended in
        /// frameList order and also written as Image3D_start_end_frame.png files in the walking
        /// exercise folder.
        /// </summary>
        private List<ImageSource> list_ImageSource_3D = new List<ImageSource>();
        /// <summary>
        /// Step frame numbers copied from the walking measurement's stepsHelper by Get_FrameList.
        /// GetWalkMultiImages seeks the player to each of them in turn. Entries are only appended,
        /// never removed.
        /// </summary>
        private List<long> frameList = new List<long>();

        /// <summary>
        /// Output slots filled by the GetImages overloads and then assigned to the matching Image
        /// controls. Within each group the order is color image, then 3D front (three-image groups
        /// only), then 3D side.
        /// </summary>
        private ImageSource imageSource_車いす座位姿勢_1, imageSource_車いす座位姿勢_2, imageSource_車いす座位姿勢_3;
        private ImageSource imageSource_上肢_左_1, imageSource_上肢_左_2;
        private ImageSource imageSource_上肢_右_1, imageSource_上肢_右_2;
        private ImageSource imageSource_手指_左_1, imageSource_手指_左_2;
        private ImageSource imageSource_手指_右_1, imageSource_手指_右_2;
        private ImageSource imageSource_股関節_左_1, imageSource_股関節_左_2;
        private ImageSource imageSource_股関節_右_1, imageSource_股関節_右_2;
        private ImageSource imageSource_膝関節_左_1, imageSource_膝関節_左_2;
        private ImageSource imageSource_膝関節_右_1, imageSource_膝関節_右_2;
        private ImageSource imageSource_足関節_左_1, imageSource_足関節_左_2;
        private ImageSource imageSource_足関節_右_1, imageSource_足関節_右_2;
        private ImageSource imageSource_立ち上がり動作_1, imageSource_立ち上がり動作_2, imageSource_立ち上がり動作_3;
        private ImageSource imageSource_立位姿勢_1, imageSource_立位姿勢_2, imageSource_立位姿勢_3;
        /// <summary>
        /// imageSource_歩行_1 to _4 hold up to four color frames taken at step frames by
        /// GetWalkImages. imageSource_歩行_ALL holds the combined multi-frame 3D picture from
        /// GetWalkMultiImages.
        /// </summary>
        private ImageSource imageSource_歩行_1, imageSource_歩行_2, imageSource_歩行_3, imageSource_歩行_4,imageSource_歩行_ALL;

        /// <summary>
        /// Passes the course folder to CourseResult_Base with a fixed second argument of 1.
        /// refreshScore is stored before InitializeComponent, so it is already set when the window
        /// loads and GenerateContent reaches GetImages.
        /// </summary>
        public CourseResult_NEDO運動機能計測(string folderCoursePath, bool refreshScore = false, byte version = 1) : base(folderCoursePath, 1)
        {
            this.refreshScore = refreshScore;
            InitializeComponent();
        }

        /// <summary>
        /// Fills the header texts in one Dispatcher.Invoke: the comment, the patient code on all
        /// three pages, the course name, the measurement date and the QR code. It then hands
        /// GenerateContent and PDF_AutoSave to the base class's CommonGenerateContent.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(delegate
                {
                    fileComment = GetComment();

                    string _fileComment = "";
                    try
                    {
                        // Keeps only the text after the last ']', e.g. "[tag]note" becomes "note".
                        // Without any ']' LastIndexOf gives -1, so Remove(0, 0) keeps the whole
                        // string. A null comment throws here and the catch turns it into an empty
                        // string.
                        _fileComment = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
                        _fileComment = _fileComment.Replace("\\r\\n?|\\n", "");
                    }
                    catch 
                    {
                        _fileComment = "";
                    }
                    fileComment = _fileComment;

                    // Only the trimmed comment is shown at first; WriteEvaluation later rebuilds
                    // this box with the affected-side line in front.
                    txt_comment.Text = fileComment;

                    // The same patient code is written to a text box on each of the three print
                    // pages.
                    txt_patientCode.Text = "コードNo " + WorkSpace.myPatient.Code;
                    txt_patientCode2.Text = "コードNo " + WorkSpace.myPatient.Code;
                    txt_patientCode3.Text = "コードNo " + WorkSpace.myPatient.Code;

                    txt_CourseName.Text =  "NEDO運動機能計測";

                    #region 記録日時

                    string DateText = "";
                    try
                    {
                        // The folder name's first 14 characters carry the timestamp. A name
                        // shorter than 14 characters makes Substring throw, which leaves DateText
                        // empty and selects the dash placeholder below.
                        DateText = Path.GetFileName(_folderCoursePath).Substring(0, 14);
                    }
                    catch { DateText = ""; }

                    if (DateText != "")
                    {
                        // Characters 0–3, 4–5 and 6–7 become year, month and day, and characters
                        // 9–10 and 12–13 become hour and minute; characters 8 and 11 are skipped
                        // as separators. A name laid out as YYYYMMDD_HH_MM... is shown as
                        // "YYYY/MM/DD HH:MM". The first and second pages share one string, and the
                        // third page gets the same text.
                        txt_date2.Text = txt_date.Text = "計測日時　" + 
                                                DateText.Substring(0, 4) + "/" + DateText.Substring(4, 2) + "/" + DateText.Substring(6, 2) + " " + DateText.Substring(9, 2) + ":" + DateText.Substring(12, 2);
                        txt_date3.Text = "計測日時　" +
                                                DateText.Substring(0, 4) + "/" + DateText.Substring(4, 2) + "/" + DateText.Substring(6, 2) + " " + DateText.Substring(9, 2) + ":" + DateText.Substring(12, 2);
                    }
                    else
                    {
                        // Any folder name that did not yield 14 characters shows dashes on all
                        // three pages instead of a date.
                        txt_date2.Text = txt_date.Text = "計測日時　ー/ー/ー";
                        txt_date3.Text = "計測日時　ー/ー/ー";
                    }

                    #endregion

                    #region QRコード

                    // The QR code encodes the patient code together with the course folder name,
                    // built by the version-1 info helper and rendered to an ImageSource.
                    ImageSource image_qr = Lib.QR_Reader_Helper.GenerateQRCode(QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, Path.GetFileName(_folderCoursePath)));
                    img_QR.Source = image_qr;

                    #endregion

                }));


            // GenerateContent fills the pages with images and values, and PDF_AutoSave prints
            // those same grids. The PDF therefore reflects whatever GenerateContent managed to
            // fill before it finished.
            CommonGenerateContent(GenerateContent, PDF_AutoSave);

        }

        /// <summary>
        /// Exports the PDF and the report CSV only when Check_PdfOutputControlInfo allows it for
        /// the content folders. The export runs inside this window's Dispatcher.Invoke because it
        /// reads the print grids and text boxes. Saving the control info happens afterwards,
        /// outside that call.
        /// </summary>
        private void PDF_AutoSave()
        {
            if (!CourseResultHelper.Check_PdfOutputControlInfo(_folderCoursePath_Content)) { return; }

            this.Dispatcher.Invoke(new Action(() =>
            {
                // The export time returned by CreateCoursePDF is passed to SaveData_Csv, so the
                // REPORT CSV entry carries the same time as the PDF it belongs to.
                DateTime exportTime = CourseResultHelper.CreateCoursePDF(new List<Visual> { gridToPrint_1, gridToPrint_2, gridToPrint_3 }, false);

                SaveData_Csv(exportTime);

            }));
            
            //PDF_AutoSave用に出力制御情報(ハッシュ値)を保存する。
            CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);
        }

        /// <summary>
        /// Unless closing was cancelled, detaches this window from the shared evaluation dialog and
        /// clears CourseResultHelper.myCourseResult. EvaluationDialog_DataChanged checks that
        /// field, so later data changes no longer try to update or print this window.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (!e.Cancel)
            {
                if (CourseResultHelper.EvaluationDialog != null)
                {
                    ((NEDO運動機能計測.InputEvaluationFIM)CourseResultHelper.EvaluationDialog).DataChanged -= EvaluationDialog_DataChanged; ;
                    // Reassigning Owner to the main window keeps the dialog open, because WPF
                    // closes owned windows together with their owner. The Topmost false/true
                    // toggle then puts it back in front.
                    CourseResultHelper.EvaluationDialog.Owner = MainWindow.myMainWindows;
                    CourseResultHelper.EvaluationDialog.Topmost = false;
                    CourseResultHelper.EvaluationDialog.Topmost = true;
                }

                CourseResultHelper.myCourseResult = null;
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Prints the three page grids in page order. grid_controls and the true flag are passed
        /// through to the base CommonPrint unchanged.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            List<Visual> _target_grids = new List<Visual>();

            _target_grids.Add(gridToPrint_1);
            _target_grids.Add(gridToPrint_2);
            _target_grids.Add(gridToPrint_3);

            CommonPrint(grid_controls, _target_grids, true);
        }

        /// <summary>
        /// Shows the same three page grids, in the same order, through the base zoom view.
        /// </summary>
        private void BtZoom_Click(object sender, RoutedEventArgs e)
        {
            List<Visual> _target_grids = new List<Visual>();

            _target_grids.Add(gridToPrint_1);
            _target_grids.Add(gridToPrint_2);
            _target_grids.Add(gridToPrint_3);

            CommonZoom(grid_controls, _target_grids);

        }

        /// <summary>
        /// Errors from the shared refresh are logged at Debug level with their stack trace and are
        /// not shown to the user.
        /// </summary>
        private void btRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CourseResultHelper.Refresh_ResultScreenAndScore();
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Opens the shared evaluation dialog only when none exists. The new dialog is owned by
        /// this window and wired to EvaluationDialog_DataChanged. If a dialog is already open, the
        /// click does nothing.
        /// </summary>
        private void btEvaluation_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (CourseResultHelper.EvaluationDialog != null) { return; }
                CourseResultHelper.EvaluationDialog = new NEDO運動機能計測.InputEvaluationFIM();
                CourseResultHelper.EvaluationDialog.Owner = this;
                ((NEDO運動機能計測.InputEvaluationFIM)CourseResultHelper.EvaluationDialog).DataChanged += EvaluationDialog_DataChanged;
                CourseResultHelper.EvaluationDialog.Show();
            }));
        }

        /// <summary>
        /// Re-runs the export by hand after the user confirms. It first makes sure the CSV2 data
        /// exists and saves SIAS/FIM through CSV2_Save. It then creates the PDF and writes the
        /// SIAS, FIM and REPORT report CSVs, all registered with the PDF's export time.
        /// </summary>
        private void btExportCSV_Click(object sender, RoutedEventArgs e)
        {
            //出力失敗の可能性があるから、成功の場合もあるから
            string strTitile = "注意❕";
            string strMessage = "自動出力したデータを再度出力します。" + Environment.NewLine + "出力してもよろしいですか？";
            // The alert offers Cancel and OK buttons; only CancelPressed is checked afterwards.
            var alert = new AlertDialog(strTitile, strMessage,AlertDialog.typeButton.CANCEL_OK,true);
            alert.ShowDialog();

            // Pressing Cancel ends the export before any file is generated or written.
            if (alert.CancelPressed) { return; }

            //新構成のためのCSV2を確認して、なければ作る
            if (!Lib.CSV2_Generate.CheckIfExistDataCSV2(CourseResultHelper.GetCourseFolderPath))
            {
                Lib.CSV2_Generate.GenerateAllCSV2(CourseResultHelper.GetCourseFolderPath);
            }

            //SIAS・FIM
            Lib.CSV_Output.CSV2_Save(CourseResultHelper.GetCourseFolderPath, true);

            //PDF作成
            DateTime exportTimePdf = CourseResultHelper.CreateCoursePDF(new List<Visual> { gridToPrint_1, gridToPrint_2, gridToPrint_3 }, false);

            //SIAS
            string reportCsvPathSIAS = ADL運動機能計測.Common.Get_CsvFilePath("Evaluation_SIAS.csv");
            CourseResultHelper.AutoOutput_ReportCsv(reportCsvPathSIAS, "SIAS", exportTimePdf);

            //FIM
            string reportCsvPathFIM = ADL運動機能計測.Common.Get_CsvFilePath("Evaluation_FIM.csv");
            CourseResultHelper.AutoOutput_ReportCsv(reportCsvPathFIM, "FIM", exportTimePdf);

            //報告書用評価データ
            SaveData_Csv(exportTimePdf);

        }

        /// <summary>
        /// Writes Evaluation_REPORT.csv as a header row followed by one row per displayed value,
        /// reading the text boxes that GenerateContent filled. It then registers the file through
        /// AutoOutput_ReportCsv with the given export time. Both callers run it on the window's
        /// dispatcher: PDF_AutoSave inside Dispatcher.Invoke, and btExportCSV_Click from a click.
        /// </summary>
        private void SaveData_Csv(DateTime exportTime)
        {
            //報告書用評価データ
            string reportCsvPath = Get_CsvFilePath("Evaluation_REPORT.csv");

            //ファイル書き込み
            using (var csv = new CsvFileWriter(reportCsvPath))
            {
                // Header row of the report file, with the three column names DataID, DataName and
                // DataValue.
                var row = new CsvRow();
                row.Add("DataID");
                row.Add("DataName");
                row.Add("DataValue");
                csv.WriteRow(row);

                #region 各情報

                // Posture angles pass through Convert_DirectionText_To_Sign so the leading
                // direction word becomes a sign; e.g. "左3.2" is written as "-3.2" and "前1.5" as
                // "1.5".
                WriteLineInfo(csv, "NEDO_座位_1", "体幹左右角度", Convert_DirectionText_To_Sign(txt_WheelchairSittingPosture_1.Text));
                WriteLineInfo(csv, "NEDO_座位_2", "体幹前後角度", Convert_DirectionText_To_Sign(txt_WheelchairSittingPosture_2.Text));
                // Text still equal to the field's placeholder pattern means no value and is
                // written as an empty DataValue. Any other text is written exactly as displayed,
                // e.g. "112.5".
                WriteLineInfo(csv, "NEDO_上肢_1", "肘関節屈曲最大角度左", txt_UpperLimb_left.Text == "__._" ? "" : txt_UpperLimb_left.Text);
                WriteLineInfo(csv, "NEDO_上肢_2", "肘関節屈曲最大角度右", txt_UpperLimb_right.Text == "__._" ? "" : txt_UpperLimb_right.Text);
                WriteLineInfo(csv, "NEDO_股関節_1", "股関節屈曲最大角度左", txt_Hip_Left.Text == "__._" ? "" : txt_Hip_Left.Text);
                WriteLineInfo(csv, "NEDO_股関節_2", "股関節屈曲最大角度右", txt_Hip_right.Text == "__._" ? "" : txt_Hip_right.Text);
                WriteLineInfo(csv, "NEDO_膝関節_1", "膝伸展最小角度左", txt_Knee_left.Text == "__._" ? "" : txt_Knee_left.Text);
                WriteLineInfo(csv, "NEDO_膝関節_2", "膝伸展最小角度右", txt_Knee_right.Text == "__._" ? "" : txt_Knee_right.Text);
                // The rise count and time are compared with the two-character placeholder "__"
                // rather than the one-decimal pattern used by the angle fields.
                WriteLineInfo(csv, "NEDO_立ち上がり_1", "回数", txt_RiseMovement_1.Text == "__" ? "" : txt_RiseMovement_1.Text);
                WriteLineInfo(csv, "NEDO_立ち上がり_2", "時間", txt_RiseMovement_2.Text == "__" ? "" : txt_RiseMovement_2.Text);
                WriteLineInfo(csv, "NEDO_立位_1", "体幹左右角度", Convert_DirectionText_To_Sign(txt_StandingPosture_1.Text));
                WriteLineInfo(csv, "NEDO_立位_2", "体幹前後角度", Convert_DirectionText_To_Sign(txt_StandingPosture_2.Text));
                // Walk values are compared with "_.__", which Check_WalkAverageText also
                // substitutes for "ー". A walk average that was "ー" in the measurement therefore
                // ends up empty in the CSV.
                WriteLineInfo(csv, "NEDO_歩行動作_1", "平均歩幅", txt_Walk_StepLength.Text == "_.__" ? "" : txt_Walk_StepLength.Text);
                WriteLineInfo(csv, "NEDO_歩行動作_2", "平均歩隔", txt_Walk_StepWidth.Text == "_.__" ? "" : txt_Walk_StepWidth.Text);
                WriteLineInfo(csv, "NEDO_歩行動作_3", "平均速度", txt_Walk_Speed.Text == "_.__" ? "" : txt_Walk_Speed.Text);

                #endregion

                csv.Close();
            }

            //ここで電子カルテに渡すために、レポート履歴の更新処理
            CourseResultHelper.AutoOutput_ReportCsv(reportCsvPath,"REPORT", exportTime);
        }

        /// <summary>
        /// Reverses the display format that GenerateContent builds for posture angles. A leading 左
        /// or 後 (negative angles) becomes '-', while 右 and 前 are dropped. A leading "0" returns
        /// just "0", and a leading '_' placeholder returns "". E.g. "後1.5" gives "-1.5", "右4.0"
        /// gives "4.0", and "0.0" gives "0". Empty or null text throws inside the try and yields ""
        /// after logging.
        /// </summary>
        private string Convert_DirectionText_To_Sign(string text)
        {
            try
            {
                string chr = text.Substring(0, 1);  //左、右、後、前、or 0 or _

                if (chr == "_")
                {
                    return "";
                }

                if (chr == "0")
                {
                    return chr;
                }

                string sign = chr == "左" || chr == "後" ? "-" : "";
                return sign + text.Substring(1);
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
                return "";
            }
        }

        /// <summary>
        /// Runs when the evaluation dialog reports changed data. It reloads the stored evaluation,
        /// shows it, regenerates the PDF, writes the PDF's export time back into the event
        /// arguments, and then saves the PDF control info. Once OnClosing has cleared
        /// myCourseResult it does nothing. The cast of e to ADL運動機能計測.Common.myCustomeEventArgs
        /// means the event must be raised with that type; any other argument type throws.
        /// </summary>
        private void EvaluationDialog_DataChanged(object sender, EventArgs e)
        {
            if (CourseResultHelper.myCourseResult != null)
            {
                // ReadData reads the stored evaluation values fresh, rather than taking them from
                // the dialog instance.
                Hashtable hashtable = NEDO運動機能計測.InputEvaluationFIM.ReadData();
                WriteEvaluation(hashtable);

                // Pumps pending messages after the score boxes change and before the grids are
                // printed into the PDF.
                System.Windows.Forms.Application.DoEvents();

                this.Dispatcher.Invoke(new Action(() =>
                {
                    List<Visual> target_grids = new List<Visual>();
                    target_grids.Add(gridToPrint_1);
                    target_grids.Add(gridToPrint_2);
                    target_grids.Add(gridToPrint_3);

                    ((ADL運動機能計測.Common.myCustomeEventArgs)e).ExportTime = CourseResultHelper.CreateCoursePDF(target_grids, false);
                }));

                //PDF_AutoSave用に出力制御情報(ハッシュ値)を保存する。
                CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);
            }
        }

        /// <summary>
        /// Copies the stored evaluation scores into the score text boxes, recomputes the FIM total,
        /// and rebuilds txt_comment as the affected-side line followed by fileComment. A missing
        /// key gives null from the Hashtable, and Convert.ToString turns that into an empty string,
        /// so absent scores show blank. Any failure inside the dispatcher call is logged rather
        /// than rethrown.
        /// </summary>
        private void WriteEvaluation(Hashtable hashtable)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    txt_Score_UpperLimb_left.Text = Convert.ToString(hashtable["Eva_上肢_L"]);
                    txt_Score_UpperLimb_right.Text = Convert.ToString(hashtable["Eva_上肢_R"]);
                    txt_Score_Finger_left.Text = Convert.ToString(hashtable["Eva_手指_L"]);
                    txt_Score_Finger_right.Text = Convert.ToString(hashtable["Eva_手指_R"]);
                    txt_Score_Hip_Left.Text = Convert.ToString(hashtable["Eva_股関節_L"]);
                    txt_Score_Hip_right.Text = Convert.ToString(hashtable["Eva_股関節_R"]);
                    txt_Score_Knee_left.Text = Convert.ToString(hashtable["Eva_膝関節_L"]);
                    txt_Score_Knee_right.Text = Convert.ToString(hashtable["Eva_膝関節_R"]);
                    txt_Score_Foot_left.Text = Convert.ToString(hashtable["Eva_足関節_L"]);
                    txt_Score_Foot_right.Text = Convert.ToString(hashtable["Eva_足関節_R"]);
                    txt_Score_Fim_Eating.Text = Convert.ToString(hashtable["Fim_Eating"]);
                    txt_Score_Fim_Grooming.Text = Convert.ToString(hashtable["Fim_Grooming"]);
                    txt_Score_Fim_Bathing.Text = Convert.ToString(hashtable["Fim_Bathing"]);
                    txt_Score_Fim_DressingUpperBody.Text = Convert.ToString(hashtable["Fim_DressingUpperBody"]);
                    txt_Score_Fim_DressingLowerBody.Text = Convert.ToString(hashtable["Fim_DressingLowerBody"]);
                    txt_Score_Fim_Toileting.Text = Convert.ToString(hashtable["Fim_Toileting"]);
                    txt_Score_Fim_BladderManagement.Text = Convert.ToString(hashtable["Fim_BladderManagement"]);
                    txt_Score_Fim_BowelManagement.Text = Convert.ToString(hashtable["Fim_BowelManagement"]);
                    txt_Score_Fim_TransfersBedChairWheelchair.Text = Convert.ToString(hashtable["Fim_TransfersBedChairWheelchair"]);
                    txt_Score_Fim_TransfersToilet.Text = Convert.ToString(hashtable["Fim_TransfersToilet"]);
                    txt_Score_Fim_TransfersBathShower.Text = Convert.ToString(hashtable["Fim_TransfersBathShower"]);
                    txt_Score_Fim_WalkWheelchair.Text = Convert.ToString(hashtable["Fim_WalkWheelchair"]);
                    txt_Score_Fim_Stairs.Text = Convert.ToString(hashtable["Fim_Stairs"]);

                    try
                    {
                        // Sums the thirteen FIM item boxes. Blank items count as 0, and each value
                        // is parsed as decimal and truncated to int, so "5.9" adds 5. E.g. all
                        // thirteen items at 7 give "91". Any text that does not parse, such as a
                        // dash, replaces the total with "ー" instead of showing a partial sum.
                        int total = 0;
                        total += string.IsNullOrEmpty(txt_Score_Fim_Eating.Text) == true ? 0 : (int)decimal.Parse(txt_Score_Fim_Eating.Text);
                        total += string.IsNullOrEmpty(txt_Score_Fim_Grooming.Text) == true ? 0 : (int)decimal.Parse(txt_Score_Fim_Grooming.Text);
                        total += string.IsNullOrEmpty(txt_Score_Fim_Bathing.Text) == true ? 0 : (int)decimal.Parse(txt_Score_Fim_Bathing.Text);
                        total += string.IsNullOrEmpty(txt_Score_Fim_DressingUpperBody.Text) == true ? 0 : (int)decimal.Parse(txt_Score_Fim_DressingUpperBody.Text);
                        total += string.IsNullOrEmpty(txt_Score_Fim_DressingLowerBody.Text) == true ? 0 : (int)decimal.Parse(txt_Score_Fim_DressingLowerBody.Text);
                        total += string.IsNullOrEmpty(txt_Score_Fim_Toileting.Text) == true ? 0 : (int)decimal.Parse(txt_Score_Fim_Toileting.Text);
                        total += string.IsNullOrEmpty(txt_Score_Fim_BladderManagement.Text) == true ? 0 : (int)decimal.Parse(txt_Score_Fim_BladderManagement.Text);
                        total += string.IsNullOrEmpty(txt_Score_Fim_BowelManagement.Text) == true ? 0 : (int)decimal.Parse(txt_Score_Fim_BowelManagement.Text);
                        total += string.IsNullOrEmpty(txt_Score_Fim_TransfersBedChairWheelchair.Text) == true ? 0 : (int)decimal.Parse(txt_Score_Fim_TransfersBedChairWheelchair.Text);
                        total += string.IsNullOrEmpty(txt_Score_Fim_TransfersToilet.Text) == true ? 0 : (int)decimal.Parse(txt_Score_Fim_TransfersToilet.Text);
                        total += string.IsNullOrEmpty(txt_Score_Fim_TransfersBathShower.Text) == true ? 0 : (int)decimal.Parse(txt_Score_Fim_TransfersBathShower.Text);
                        total += string.IsNullOrEmpty(txt_Score_Fim_WalkWheelchair.Text) == true ? 0 : (int)decimal.Parse(txt_Score_Fim_WalkWheelchair.Text);
                        total += string.IsNullOrEmpty(txt_Score_Fim_Stairs.Text) == true ? 0 : (int)decimal.Parse(txt_Score_Fim_Stairs.Text);
                        txt_Score_Fim_Total.Text = total.ToString("N0");
                    }
                    catch
                    {
                        txt_Score_Fim_Total.Text = "ー";
                    }



                    // A side counts as affected only when its stored value is exactly the string
                    // "1"; any other value, including a missing key, means not affected.
                    bool isSickSideLeft = (Convert.ToString(hashtable["患側_L"]) == "1" ? true : false);
                    bool isSickSideRight = (Convert.ToString(hashtable["患側_R"]) == "1" ? true : false);

                    string _patientSideSick = "";
                    // With both sides set the line reads "患側：左側・右側"; with one side set it shows
                    // only that side's word and no separator. The line ends with a newline, so
                    // fileComment starts on the next line. With neither side set, no prefix is
                    // added.
                    if (isSickSideLeft || isSickSideRight)
                    {
                        _patientSideSick = "患側：";
                        _patientSideSick += isSickSideLeft ? "左側" : "";
                        _patientSideSick += isSickSideLeft && isSickSideRight ? "・" : "";
                        _patientSideSick += isSickSideRight ? "右側" : "";
                        _patientSideSick += Environment.NewLine;
                    }
                    txt_comment.Text = _patientSideSick + fileComment;

                }));
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// Fills the pages exercise by exercise in folder order 0 to 13, checking
        /// _controlTime_ForceFinish after each section so that a forced finish stops at the next
        /// check. A section is skipped when its index is beyond _folderCoursePath_Content or its
        /// folder has a SKIP file. Images come from GetImages or GetWalkImages, which either load
        /// cached PNGs (returning false) or capture new ones (returning true). Values come from the
        /// live measurement and are saved to Result.txt after a capture, or are read back from
        /// Result.txt otherwise.
        /// </summary>
        private void GenerateContent()
        {
            try
            {
                if (_controlTime_ForceFinish)
                {
                    return;
                }

                #region 座位姿勢

                // numExercise indexes _folderCoursePath_Content and is also compared with
                // CourseResultHelper.SelectedItem inside GetImages, so each section's number must
                // match its folder's position.
                int numExercise = 0;
                if (_folderCoursePath_Content.Length > numExercise
                 && !File.Exists(_folderCoursePath_Content[numExercise] + "\\SKIP"))
                {
                    // Sitting posture uses the three-image overload: color, 3D front, and a
                    // Side.Left 3D side view. Its 3D crops remove one tenth of the height at the
                    // top and two tenths at the bottom.
                    bool wasGenerated = GetImages<Measure.運動機能計測.車いす座位姿勢>(numExercise, Side.Left, out imageSource_車いす座位姿勢_1, out imageSource_車いす座位姿勢_2, out imageSource_車いす座位姿勢_3, 1, 2);

                    // Freshly captured images are frozen in GetImages, which allows them to be
                    // assigned here from the window's dispatcher.
                    Dispatcher.Invoke(
                        new Action(delegate { 
                            img_WheelchairSittingPosture_1.Source = imageSource_車いす座位姿勢_1;
                            img_WheelchairSittingPosture_2.Source = imageSource_車いす座位姿勢_2;
                            img_WheelchairSittingPosture_3.Source = imageSource_車いす座位姿勢_3; 
                        })
                    );

                    try
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // wasGenerated true means GetImages has just loaded and analysed this
                            // exercise, so measureControlPlay1 holds its 車いす座位姿勢 measurement and
                            // the angles can be read from it. False means the cached images were
                            // used, and the values come from Result.txt instead.
                            if (wasGenerated)
                            {
                                double angle = ((Measure.運動機能計測.車いす座位姿勢)MeasureHelper.measureControlPlay1).FrontAngle;
                                // A negative FrontAngle is shown with 左 and a positive one with 右,
                                // always as the absolute value with one decimal; exactly 0 shows
                                // "0.0" with no prefix. E.g. -3.2 gives "左3.2" and 4.0 gives
                                // "右4.0". Convert_DirectionText_To_Sign depends on this layout
                                // when writing the CSV.
                                if (angle < 0)
                                {
                                    txt_WheelchairSittingPosture_1.Text = "左" + Math.Abs(angle).ToString("N1");
                                }
                                else if (angle > 0)
                                {
                                    txt_WheelchairSittingPosture_1.Text = "右" + Math.Abs(angle).ToString("N1");
                                }
                                else
                                {
                                    txt_WheelchairSittingPosture_1.Text = Math.Abs(angle).ToString("N1");
                                }

                                double angle2 = ((Measure.運動機能計測.車いす座位姿勢)MeasureHelper.measureControlPlay1).SideAngle;
                                // SideAngle follows the same scheme, with 後 for negative and 前 for
                                // positive values; e.g. 1.5 gives "前1.5" and -1.5 gives "後1.5".
                                if (angle2 < 0)
                                {
                                    txt_WheelchairSittingPosture_2.Text =  "後" + Math.Abs(angle2).ToString("N1");
                                }
                                else if (angle2 > 0)
                                {
                                    txt_WheelchairSittingPosture_2.Text = "前" + Math.Abs(angle2).ToString("N1");
                                }
                                else
                                {
                                    txt_WheelchairSittingPosture_2.Text = Math.Abs(angle2).ToString("N1");
                                }

                                //Resultデータ保存
                                try
                                {
                                    // Result.txt is overwritten (append false) with one displayed
                                    // string per line. The else branch below reads the lines back
                                    // in the same order, so the write order and the read order
                                    // must stay in step.
                                    using (TextWriter tw = new StreamWriter(_folderCoursePath_Content[numExercise] + "\\Result.txt", false))
                                    {
                                        tw.WriteLine(txt_WheelchairSittingPosture_1.Text);
                                        tw.WriteLine(txt_WheelchairSittingPosture_2.Text);
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                            else if (File.Exists(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                            {
                                try
                                {
                                    // Restores the two posture strings from the cached Result.txt.
                                    // A file with fewer lines makes ReadLine return null for the
                                    // missing ones.
                                    using (TextReader tr = new StreamReader(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                                    {
                                        txt_WheelchairSittingPosture_1.Text = tr.ReadLine();
                                        txt_WheelchairSittingPosture_2.Text = tr.ReadLine();
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                        }));
                    }
                    catch { }

                    // Pumps pending messages before moving on to the next exercise.
                    System.Windows.Forms.Application.DoEvents();
                }

                // A forced finish is checked after every section. Returning here still runs the
                // finally block, so Finished is set.
                if (_controlTime_ForceFinish)
                {
                    return;
                }

                #endregion

                #region 上肢右

                numExercise = 1;

                if (_folderCoursePath_Content.Length > numExercise
                 && !File.Exists(_folderCoursePath_Content[numExercise] + "\\SKIP"))
                {

                    // Right upper limb uses color plus a 3D side view rotated for Side.Right, with
                    // no 3D front image. It uses the same one-tenth top and two-tenths bottom
                    // crop.
                    bool wasGenerated = GetImages<Measure.運動機能計測.上肢>(numExercise, Side.Right, out imageSource_上肢_右_1, out imageSource_上肢_右_2, 1, 2);

                    Dispatcher.Invoke(
                        new Action(delegate
                        {
                            img_UpperLimb_right_1.Source = imageSource_上肢_右_1;
                            img_UpperLimb_right_2.Source = imageSource_上肢_右_2;
                        })
                    );

                    try
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (wasGenerated)
                            {
                                // ArmFlexionAngle_Max is shown with one decimal and is the only
                                // line stored in this exercise's Result.txt.
                                txt_UpperLimb_right.Text = ((Measure.運動機能計測.上肢)MeasureHelper.measureControlPlay1).ArmFlexionAngle_Max.ToString("N1");

                                //Resultデータ保存
                                try
                                {
                                    using (TextWriter tw = new StreamWriter(_folderCoursePath_Content[numExercise] + "\\Result.txt", false))
                                    {
                                        tw.WriteLine(txt_UpperLimb_right.Text);
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                            else if (File.Exists(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                            {
                                try
                                {
                                    using (TextReader tr = new StreamReader(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                                    {
                                        txt_UpperLimb_right.Text = tr.ReadLine();
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                        }));
                    }
                    catch { }

                    System.Windows.Forms.Application.DoEvents();
                }

                if (_controlTime_ForceFinish)
                {
                    return;
                }

                #endregion

                #region 上肢左

                numExercise = 2;

                if (_folderCoursePath_Content.Length > numExercise
                 && !File.Exists(_folderCoursePath_Content[numExercise] + "\\SKIP"))
                {
                    // Left upper limb repeats the right-side section with Side.Left. That rotates
                    // the 3D view to the other side and moves the side crop window to the left.
                    bool wasGenerated = GetImages<Measure.運動機能計測.上肢>(numExercise, Side.Left, out imageSource_上肢_左_1, out imageSource_上肢_左_2, 1, 2);

                    Dispatcher.Invoke(
                        new Action(delegate
                        {
                            img_UpperLimb_left_1.Source = imageSource_上肢_左_1;
                            img_UpperLimb_left_2.Source = imageSource_上肢_左_2;
                        })
                    );

                    try
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (wasGenerated)
                            {
                                // The measurement read here is the one GetImages loaded for index
                                // 2, so it must be the 上肢 type the cast expects.
                                txt_UpperLimb_left.Text = ((Measure.運動機能計測.上肢)MeasureHelper.measureControlPlay1).ArmFlexionAngle_Max.ToString("N1");

                                //Resultデータ保存
                                try
                                {
                                    using (TextWriter tw = new StreamWriter(_folderCoursePath_Content[numExercise] + "\\Result.txt", false))
                                    {
                                        tw.WriteLine(txt_UpperLimb_left.Text);
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                            else if (File.Exists(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                            {
                                try
                                {
                                    using (TextReader tr = new StreamReader(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                                    {
                                        txt_UpperLimb_left.Text = tr.ReadLine();
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                        }));
                    }
                    catch { }

                    System.Windows.Forms.Application.DoEvents();
                }

                if (_controlTime_ForceFinish)
                {
                    return;
                }

                #endregion

                #region 手指右

                numExercise = 3;

                if (_folderCoursePath_Content.Length > numExercise
                 && !File.Exists(_folderCoursePath_Content[numExercise] + "\\SKIP"))
                {
                    // The finger sections only capture and show images; they display no value and
                    // write no Result.txt.
                    bool wasGenerated = GetImages<Measure.運動機能計測.手指>(numExercise, Side.Right, out imageSource_手指_右_1, out imageSource_手指_右_2, 1, 2);

                    Dispatcher.Invoke(
                        new Action(delegate
                        {
                            img_Finger_right_1.Source = imageSource_手指_右_1;
                            img_Finger_right_2.Source = imageSource_手指_右_2;
                        })
                    );

                    System.Windows.Forms.Application.DoEvents();
                }

                if (_controlTime_ForceFinish)
                {
                    return;
                }

                #endregion

                #region 手指左

                numExercise = 4;

                if (_folderCoursePath_Content.Length > numExercise
                 && !File.Exists(_folderCoursePath_Content[numExercise] + "\\SKIP"))
                {
                    bool wasGenerated = GetImages<Measure.運動機能計測.手指>(numExercise, Side.Left, out imageSource_手指_左_1, out imageSource_手指_左_2, 1, 2);

                    Dispatcher.Invoke(
                        new Action(delegate
                        {
                            img_Finger_left_1.Source = imageSource_手指_左_1;
                            img_Finger_left_2.Source = imageSource_手指_左_2;
                        })
                    );


                    System.Windows.Forms.Application.DoEvents();
                }

                if (_controlTime_ForceFinish)
                {
                    return;
                }

                #endregion

                #region 股関節右

                numExercise = 5;

                if (_folderCoursePath_Content.Length > numExercise
                 && !File.Exists(_folderCoursePath_Content[numExercise] + "\\SKIP"))
                {

                    // The hip sections show LegFlexionAngle_Max with one decimal and cache it in
                    // Result.txt, in the same way as the upper limb sections.
                    bool wasGenerated = GetImages<Measure.運動機能計測.股関節>(numExercise, Side.Right, out imageSource_股関節_右_1, out imageSource_股関節_右_2, 1, 2);

                    Dispatcher.Invoke(
                        new Action(delegate
                        {
                            img_Hip_right_1.Source = imageSource_股関節_右_1;
                            img_Hip_right_2.Source = imageSource_股関節_右_2;
                        })
                    );

                    try
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (wasGenerated)
                            {
                                txt_Hip_right.Text = ((Measure.運動機能計測.股関節)MeasureHelper.measureControlPlay1).LegFlexionAngle_Max.ToString("N1");

                                //Resultデータ保存
                                try
                                {
                                    using (TextWriter tw = new StreamWriter(_folderCoursePath_Content[numExercise] + "\\Result.txt", false))
                                    {
                                        tw.WriteLine(txt_Hip_right.Text);
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                            else if (File.Exists(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                            {
                                try
                                {
                                    using (TextReader tr = new StreamReader(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                                    {
                                        txt_Hip_right.Text = tr.ReadLine();
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                        }));
                    }
                    catch { }

                    System.Windows.Forms.Application.DoEvents();
                }

                if (_controlTime_ForceFinish)
                {
                    return;
                }

                #endregion

                #region 股関節左

                numExercise = 6;

                if (_folderCoursePath_Content.Length > numExercise
                 && !File.Exists(_folderCoursePath_Content[numExercise] + "\\SKIP"))
                {
                    bool wasGenerated = GetImages<Measure.運動機能計測.股関節>(numExercise, Side.Left, out imageSource_股関節_左_1, out imageSource_股関節_左_2, 1, 2);

                    Dispatcher.Invoke(
                        new Action(delegate
                        {
                            img_Hip_Left_1.Source = imageSource_股関節_左_1;
                            img_Hip_Left_2.Source = imageSource_股関節_左_2;
                        })
                    );

                    try
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (wasGenerated)
                            {
                                // The left hip reads the same property, from the measurement
                                // GetImages loaded for index 6.
                                txt_Hip_Left.Text = ((Measure.運動機能計測.股関節)MeasureHelper.measureControlPlay1).LegFlexionAngle_Max.ToString("N1");

                                //Resultデータ保存
                                try
                                {
                                    using (TextWriter tw = new StreamWriter(_folderCoursePath_Content[numExercise] + "\\Result.txt", false))
                                    {
                                        tw.WriteLine(txt_Hip_Left.Text);
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                            else if (File.Exists(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                            {
                                try
                                {
                                    using (TextReader tr = new StreamReader(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                                    {
                                        txt_Hip_Left.Text = tr.ReadLine();
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                        }));
                    }
                    catch { }

                    System.Windows.Forms.Application.DoEvents();
                }

                if (_controlTime_ForceFinish)
                {
                    return;
                }

                #endregion

                #region 膝関節右

                numExercise = 7;

                if (_folderCoursePath_Content.Length > numExercise
                 && !File.Exists(_folderCoursePath_Content[numExercise] + "\\SKIP"))
                {
                    // The knee sections use KneeExtensionAngle_Min, the minimum rather than a
                    // maximum, formatted with one decimal.
                    bool wasGenerated = GetImages<Measure.運動機能計測.膝関節>(numExercise, Side.Right, out imageSource_膝関節_右_1, out imageSource_膝関節_右_2, 1, 2);

                    Dispatcher.Invoke(
                        new Action(delegate
                        {
                            img_Knee_right_1.Source = imageSource_膝関節_右_1;
                            img_Knee_right_2.Source = imageSource_膝関節_右_2;
                        })
                    );

                    try
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (wasGenerated)
                            {
                                txt_Knee_right.Text = ((Measure.運動機能計測.膝関節)MeasureHelper.measureControlPlay1).KneeExtensionAngle_Min.ToString("N1");

                                //Resultデータ保存
                                try
                                {
                                    using (TextWriter tw = new StreamWriter(_folderCoursePath_Content[numExercise] + "\\Result.txt", false))
                                    {
                                        tw.WriteLine(txt_Knee_right.Text);
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                            else if (File.Exists(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                            {
                                try
                                {
                                    using (TextReader tr = new StreamReader(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                                    {
                                        txt_Knee_right.Text = tr.ReadLine();
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                        }));
                    }
                    catch { }

                    System.Windows.Forms.Application.DoEvents();
                }

                if (_controlTime_ForceFinish)
                {
                    return;
                }

                #endregion

                #region 膝関節左

                numExercise = 8;

                if (_folderCoursePath_Content.Length > numExercise
                 && !File.Exists(_folderCoursePath_Content[numExercise] + "\\SKIP"))
                {
                    bool wasGenerated = GetImages<Measure.運動機能計測.膝関節>(numExercise, Side.Left, out imageSource_膝関節_左_1, out imageSource_膝関節_左_2, 1, 2);

                    Dispatcher.Invoke(
                        new Action(delegate
                        {
                            img_Knee_left_1.Source = imageSource_膝関節_左_1;
                            img_Knee_left_2.Source = imageSource_膝関節_左_2;
                        })
                    );


                    try
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (wasGenerated)
                            {
                                txt_Knee_left.Text = ((Measure.運動機能計測.膝関節)MeasureHelper.measureControlPlay1).KneeExtensionAngle_Min.ToString("N1");

                                //Resultデータ保存
                                try
                                {
                                    using (TextWriter tw = new StreamWriter(_folderCoursePath_Content[numExercise] + "\\Result.txt", false))
                                    {
                                        tw.WriteLine(txt_Knee_left.Text);
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                            else if (File.Exists(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                            {
                                try
                                {
                                    using (TextReader tr = new StreamReader(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                                    {
                                        txt_Knee_left.Text = tr.ReadLine();
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                        }));
                    }
                    catch { }

                    System.Windows.Forms.Application.DoEvents();
                }

                if (_controlTime_ForceFinish)
                {
                    return;
                }

                #endregion

                #region 足関節右

                numExercise = 9;

                if (_folderCoursePath_Content.Length > numExercise
                 && !File.Exists(_folderCoursePath_Content[numExercise] + "\\SKIP"))
                {
                    // The ankle sections, like the finger ones, only place their color and side
                    // images.
                    bool wasGenerated = GetImages<Measure.運動機能計測.足関節>(numExercise, Side.Right, out imageSource_足関節_右_1, out imageSource_足関節_右_2, 1, 2);

                    Dispatcher.Invoke(
                        new Action(delegate
                        {
                            img_Foot_right_1.Source = imageSource_足関節_右_1;
                            img_Foot_right_2.Source = imageSource_足関節_右_2;
                        })
                    );

                    System.Windows.Forms.Application.DoEvents();
                }

                if (_controlTime_ForceFinish)
                {
                    return;
                }

                #endregion

                #region 足関節左

                numExercise = 10;

                if (_folderCoursePath_Content.Length > numExercise
                 && !File.Exists(_folderCoursePath_Content[numExercise] + "\\SKIP"))
                {
                    bool wasGenerated = GetImages<Measure.運動機能計測.足関節>(numExercise, Side.Left, out imageSource_足関節_左_1, out imageSource_足関節_左_2, 1, 2);

                    Dispatcher.Invoke(
                        new Action(delegate
                        {
                            img_Foot_left_1.Source = imageSource_足関節_左_1;
                            img_Foot_left_2.Source = imageSource_足関節_左_2;
                        })
                    );

                    System.Windows.Forms.Application.DoEvents();
                }

                if (_controlTime_ForceFinish)
                {
                    return;
                }

                #endregion

                #region 立ち上がり

                numExercise = 11;

                if (_folderCoursePath_Content.Length > numExercise
                 && !File.Exists(_folderCoursePath_Content[numExercise] + "\\SKIP"))
                {
                    // Rise uses the three-image overload with no top crop and two tenths removed
                    // from the bottom of the 3D images. Side.Left selects the 270-degree side
                    // view.
                    bool wasGenerated = GetImages<Measure.運動機能計測.立ち座り>(numExercise, Side.Left, out imageSource_立ち上がり動作_1, out imageSource_立ち上がり動作_2, out imageSource_立ち上がり動作_3, cropBottom: 2);

                    Dispatcher.Invoke(
                        new Action(delegate
                        {
                            img_RiseMovement_1.Source = imageSource_立ち上がり動作_1;
                            img_RiseMovement_2.Source = imageSource_立ち上がり動作_2;
                            img_RiseMovement_3.Source = imageSource_立ち上がり動作_3;
                        })
                    );

                    try
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (wasGenerated)
                            {
                                // The count is the number of detected sit-to-stand units,
                                // formatted without decimals.
                                txt_RiseMovement_1.Text
                                    = ((Measure.運動機能計測.立ち座り)MeasureHelper.measureControlPlay1).list_SitToStandUnit.Count.ToString("N0");

                                // The duration is computed only when at least one unit exists: the
                                // last unit's time_end minus the first unit's time_begin, in
                                // seconds with one decimal. E.g. a first unit starting at 2.0 s
                                // and a last unit ending at 14.5 s give "12.5". With no units the
                                // duration box keeps its previous text, and that text is what
                                // Result.txt receives.
                                if (((Measure.運動機能計測.立ち座り)MeasureHelper.measureControlPlay1).list_SitToStandUnit.Count > 0)
                                {
                                    txt_RiseMovement_2.Text
                                        = (((Measure.運動機能計測.立ち座り)MeasureHelper.measureControlPlay1).list_SitToStandUnit.Last().time_end -
                                            ((Measure.運動機能計測.立ち座り)MeasureHelper.measureControlPlay1).list_SitToStandUnit[0].time_begin).TotalSeconds
                                            .ToString("N1");
                                }


                                //Resultデータ保存
                                try
                                {
                                    using (TextWriter tw = new StreamWriter(_folderCoursePath_Content[numExercise] + "\\Result.txt", false))
                                    {
                                        tw.WriteLine(txt_RiseMovement_1.Text);
                                        tw.WriteLine(txt_RiseMovement_2.Text);
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                            else if (File.Exists(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                            {
                                try
                                {
                                    using (TextReader tr = new StreamReader(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                                    {
                                        txt_RiseMovement_1.Text = tr.ReadLine();
                                        txt_RiseMovement_2.Text = tr.ReadLine();
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                        }));
                    }
                    catch { }

                    System.Windows.Forms.Application.DoEvents();
                }

                if (_controlTime_ForceFinish)
                {
                    return;
                }

                #endregion

                #region 立位姿勢

                numExercise = 12;

                if (_folderCoursePath_Content.Length > numExercise
                 && !File.Exists(_folderCoursePath_Content[numExercise] + "\\SKIP"))
                {
                    // Standing posture captures color, front and Side.Left side images with no top
                    // or bottom crop, so only the fixed horizontal trims apply.
                    bool wasGenerated = GetImages<Measure.運動機能計測.立位姿勢>(numExercise, Side.Left, out imageSource_立位姿勢_1, out imageSource_立位姿勢_2, out imageSource_立位姿勢_3);

                    Dispatcher.Invoke(
                        new Action(delegate
                        {
                            img_StandingPosture_1.Source = imageSource_立位姿勢_1;
                            img_StandingPosture_2.Source = imageSource_立位姿勢_2;
                            img_StandingPosture_3.Source = imageSource_立位姿勢_3;
                        })
                    );

                    try
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (wasGenerated)
                            {
                                // Uses the same sign-to-word mapping as the sitting posture
                                // section, so Convert_DirectionText_To_Sign handles both sections
                                // alike.
                                double angle = ((Measure.運動機能計測.立位姿勢)MeasureHelper.measureControlPlay1).FrontAngle;
                                if (angle < 0)
                                {
                                    txt_StandingPosture_1.Text = "左" + Math.Abs(angle).ToString("N1");
                                }
                                else if (angle > 0)
                                {
                                    txt_StandingPosture_1.Text = "右" + Math.Abs(angle).ToString("N1");
                                }
                                else
                                {
                                    txt_StandingPosture_1.Text = Math.Abs(angle).ToString("N1");
                                }

                                double angle2 = ((Measure.運動機能計測.立位姿勢)MeasureHelper.measureControlPlay1).SideAngle;
                                if (angle2 < 0)
                                {
                                    txt_StandingPosture_2.Text = "後" + Math.Abs(angle2).ToString("N1");
                                }
                                else if (angle2 > 0)
                                {
                                    txt_StandingPosture_2.Text = "前" + Math.Abs(angle2).ToString("N1");
                                }
                                else
                                {
                                    txt_StandingPosture_2.Text = Math.Abs(angle2).ToString("N1");
                                }

                                //Resultデータ保存
                                try
                                {
                                    using (TextWriter tw = new StreamWriter(_folderCoursePath_Content[numExercise] + "\\Result.txt", false))
                                    {
                                        tw.WriteLine(txt_StandingPosture_1.Text);
                                        tw.WriteLine(txt_StandingPosture_2.Text);
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                            else if (File.Exists(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                            {
                                try
                                {
                                    using (TextReader tr = new StreamReader(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                                    {
                                        txt_StandingPosture_1.Text = tr.ReadLine();
                                        txt_StandingPosture_2.Text = tr.ReadLine();
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                        }));
                    }
                    catch { }

                    System.Windows.Forms.Application.DoEvents();
                }

                if (_controlTime_ForceFinish)
                {
                    return;
                }

                #endregion

                #region 歩行

                numExercise = 13;

                if (_folderCoursePath_Content.Length > numExercise
                 && !File.Exists(_folderCoursePath_Content[numExercise] + "\\SKIP"))
                {
                    // Walking uses its own capture routine: up to four color frames taken at the
                    // detected step frames, returned in the four slots in step order.
                    bool wasGenerated = GetWalkImages(numExercise, out imageSource_歩行_1, out imageSource_歩行_2, out imageSource_歩行_3, out imageSource_歩行_4);

                    Dispatcher.Invoke(
                        new Action(delegate
                        {
                            img_Walk_1.Source = imageSource_歩行_1;
                            img_Walk_2.Source = imageSource_歩行_2;
                            img_Walk_3.Source = imageSource_歩行_3;
                            img_Walk_4.Source = imageSource_歩行_4;
                        })
                    );

                    // The multi-frame 3D picture depends on wasGenerated from GetWalkImages. False
                    // loads ImageMultiFrame3D.png, while true recaptures the picture from the
                    // walking measurement that GetWalkImages left loaded.
                    GetWalkMultiImages(numExercise, wasGenerated, out imageSource_歩行_ALL);


                    Dispatcher.Invoke(
                        new Action(delegate
                        {
                            img_Walk_ALL.Source = imageSource_歩行_ALL;
                        })
                    );

                    try
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (wasGenerated)
                            {
                                // Averages are read from the measurement's display texts with the
                                // unit suffix removed, e.g. "0.45m" becomes "0.45". A "ー" average
                                // becomes the "_.__" placeholder, which SaveData_Csv writes as
                                // empty.
                                txt_Walk_StepLength.Text
                                    = Check_WalkAverageText((((Measure.運動機能計測.歩行計測)MeasureHelper.measureControlPlay1).Average_StrideLength.Text).Replace("m", ""));

                                txt_Walk_StepWidth.Text
                                    = Check_WalkAverageText((((Measure.運動機能計測.歩行計測)MeasureHelper.measureControlPlay1).Average_Separation.Text).Replace("m", ""));

                                // Speed strips "m/min" instead of "m", e.g. "42.0m/min" becomes
                                // "42.0".
                                txt_Walk_Speed.Text
                                    = Check_WalkAverageText((((Measure.運動機能計測.歩行計測)MeasureHelper.measureControlPlay1).Average_Speed.Text).Replace("m/min", ""));
                                
                                //Resultデータ保存
                                try
                                {
                                    using (TextWriter tw = new StreamWriter(_folderCoursePath_Content[numExercise] + "\\Result.txt", false))
                                    {
                                        tw.WriteLine(txt_Walk_StepLength.Text);
                                        tw.WriteLine(txt_Walk_StepWidth.Text);
                                        tw.WriteLine(txt_Walk_Speed.Text);
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }
                            else if (File.Exists(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                            {
                                try
                                {
                                    using (TextReader tr = new StreamReader(_folderCoursePath_Content[numExercise] + "\\Result.txt"))
                                    {
                                        // Values read back from Result.txt also pass through
                                        // Check_WalkAverageText, so a stored "ー" still shows as
                                        // the placeholder.
                                        txt_Walk_StepLength.Text = Check_WalkAverageText(tr.ReadLine());
                                        txt_Walk_StepWidth.Text = Check_WalkAverageText(tr.ReadLine());
                                        txt_Walk_Speed.Text = Check_WalkAverageText(tr.ReadLine());
                                    }
                                }
                                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                            }

                            // The gait charts are built in both the generated and the cached case.
                            // Get_ChartInfo reads its data from the ChartSeries.Info file in this
                            // exercise's folder, not from the live measurement.
                            Get_ChartInfo(numExercise);

                        }));
                    }
                    catch { }

                    System.Windows.Forms.Application.DoEvents();
                }

                #endregion

                // After all sections, exercise 0 is loaded back into the player unless its folder
                // has a SKIP file. The method then waits until the video is charged again; a
                // forced finish ends the wait.
                if (!File.Exists(_folderCoursePath_Content[0] + "\\SKIP"))
                {
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            // Clearing IsVideoCharged before requesting the file makes the wait
                            // loop below wait for this new load instead of seeing the previous
                            // video's state.
                            CourseResultHelper.SelectedItem = 0;
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;   //DRABEVEL 回転のためplayerControl（カラー基準）が必要	
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[0], CourseResultHelper.CourseResult_title);
                        }));

                    while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (_controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                }

                // With no stored evaluation and no open dialog, the evaluation dialog is opened
                // for input. Otherwise the stored scores are shown, and any existing dialog is
                // re-owned by this window, brought to the front and subscribed to this window's
                // handler.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Hashtable hashtable = NEDO運動機能計測.InputEvaluationFIM.ReadData();
                    if ((hashtable.Count == 0) && (CourseResultHelper.EvaluationDialog == null))
                    {
                        if (CourseResultHelper.EvaluationDialog == null)
                        {
                            CourseResultHelper.EvaluationDialog = new NEDO運動機能計測.InputEvaluationFIM();
                            CourseResultHelper.EvaluationDialog.Owner = this;
                            ((NEDO運動機能計測.InputEvaluationFIM)CourseResultHelper.EvaluationDialog).DataChanged += EvaluationDialog_DataChanged;
                            CourseResultHelper.EvaluationDialog.Show();
                        }
                    }
                    else
                    {
                        WriteEvaluation(hashtable);

                        if (CourseResultHelper.EvaluationDialog != null)
                        {
                            CourseResultHelper.EvaluationDialog.Owner = this;
                            CourseResultHelper.EvaluationDialog.Topmost = false;
                            CourseResultHelper.EvaluationDialog.Topmost = true;
                            ((NEDO運動機能計測.InputEvaluationFIM)CourseResultHelper.EvaluationDialog).DataChanged += EvaluationDialog_DataChanged;
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
            }
            finally
            {
                Finished = true;
            }
        }
        /// <summary>
        /// Maps the "ー" no-value mark to the "_.__" placeholder and passes any other text through
        /// unchanged, including null.
        /// </summary>
        private string Check_WalkAverageText(string value)
        {
            return value == "ー" ? "_.__" : value;
        }

        #region 呼び出し

        /// <summary>
        /// Color plus 3D side only: forwards to the core overload with the front capture switched
        /// off and the front output discarded.
        /// </summary>
        private bool GetImages<measureType>(int numExercise, Side side, out ImageSource imageColor, out ImageSource image3D_Side,int cropTop = 0, int cropBottom = 0)
        {
            return GetImages<measureType>(
                numExercise, out imageColor, out var image3D_Front_, out image3D_Side,
                getImageColor: true,
                get_image3D_Front: false,
                get_image3D_Side: true,
                side: side,
                cropTop: cropTop,
                cropBottom: cropBottom);
        }
        /// <summary>
        /// Color plus both 3D views; the crop margins are passed through unchanged.
        /// </summary>
        private bool GetImages<measureType>(int numExercise, Side side, out ImageSource imageColor, out ImageSource image3D_Front, out ImageSource image3D_Side, int cropTop = 0, int cropBottom = 0)
        {
            return GetImages<measureType>(
                numExercise, out imageColor, out image3D_Front, out image3D_Side,
                getImageColor: true,
                get_image3D_Front: true,
                get_image3D_Side: true,
                side: side,
                cropTop : cropTop,
                cropBottom : cropBottom);
        }

        //取得フラグ（カラー、3D_Front、3D_Side）
        private bool GetImages<measureType>(int numExercise, out ImageSource imageColor,out ImageSource image3D_Front, out ImageSource image3D_Side, bool getImageColor, bool get_image3D_Front, 
                                                                                                                          bool get_image3D_Side, Side side, int cropTop = 0, int cropBottom = 0)
        {
            //返し値用変数のnull初期化
            {
                // All outputs start as null, so any image that is neither cached nor captured
                // stays null. The method returns false only when saved PNGs were reused. It
                // returns true after a capture, and also when _controlTime_ForceFinish interrupts
                // it.
                imageColor = null;
                image3D_Front = null;
                image3D_Side = null;
            }

            #region 画像保存済での取得：無ければ画像取得

            long start_frame = 0;
            long end_frame = 0;

            #region エクササイズ（計測の書き出しフォルダ）に保存した分類移動データから、フレーム数を取得
            // Cache check: the saved PNGs are reused only when refreshScore is false and the start
            // and end frames in FileState.info equal those recorded in
            // CourseResultControlInfo.info at capture time. E.g. FileState frames 120–480 against
            // saved 120–480 reuse the images, while 120–500 forces a recapture. Each PNG is loaded
            // only if its file exists.
            if (File.Exists(_folderCoursePath_Content[numExercise] + "\\FileState.info") && refreshScore == false)
            {
                //移動状態の取得
                FileStateSave fileState = new FileStateSave(_folderCoursePath_Content[numExercise] + "\\FileState.info");

                start_frame = fileState.fileStateInfo.Start_Frame;                      //移動状態
                end_frame = fileState.fileStateInfo.End_Frame;                      //移動状態

                //画像保存時に使用したフレーム数情報の取得
                if (File.Exists(_folderCoursePath_Content[numExercise] + "\\CourseResultControlInfo.info"))
                {
                    FileStateSave fileState_resultControl = new FileStateSave(_folderCoursePath_Content[numExercise] + "\\CourseResultControlInfo.info");

                    //保存してある時と移動状態が変わったら、保存画像を使用しないためのフレーム数比較
                    if (start_frame == fileState_resultControl.fileStateInfo.Start_Frame
                     && end_frame == fileState_resultControl.fileStateInfo.End_Frame)
                    {
                        if (File.Exists(_folderCoursePath_Content[numExercise] + "\\ImageColor1.png"))
                        {
                            imageColor = new BitMapTransform().ToWpfBitmap(
                                (System.Drawing.Bitmap)System.Drawing.Image.FromFile(_folderCoursePath_Content[numExercise] + "\\ImageColor1.png")
                                );
                        }

                        if (File.Exists(_folderCoursePath_Content[numExercise] + "\\Image3D_Front.png"))
                        {
                            image3D_Front = new BitMapTransform().ToWpfBitmap(
                                (System.Drawing.Bitmap)System.Drawing.Image.FromFile(_folderCoursePath_Content[numExercise] + "\\Image3D_Front.png")
                                );
                        }
           
                        if (File.Exists(_folderCoursePath_Content[numExercise] + "\\Image3D_Side.png"))
                        {
                            image3D_Side = new BitMapTransform().ToWpfBitmap(
                                (System.Drawing.Bitmap)System.Drawing.Image.FromFile(_folderCoursePath_Content[numExercise] + "\\Image3D_Side.png")
                                );
                        }

                        // Returning false tells GenerateContent to read the values from Result.txt
                        // instead of from the live measurement.
                        return false;
                    }

                }

            }
            #endregion

            if (_controlTime_ForceFinish)
            {
                return true;
            }

            // Waits in 10 ms steps, pumping messages, until the shared player exists and has a
            // video loaded. Each wait loop in this method ends early on a forced finish.
            while (WorkSpace.workSpace_playerControl1 == null || !(WorkSpace.workSpace_playerControl1.IsVideoCharged))
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (_controlTime_ForceFinish)
                {
                    return true;
                }
            }


            // The exercise is reloaded only if the player shows another exercise, nothing is
            // loaded, or the loaded measurement's runtime type is not measureType. Otherwise the
            // current analysis is reused as it is.
            if ((CourseResultHelper.SelectedItem != numExercise || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(measureType)))
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;   //DRABEVEL 回転のためplayerControl（カラー基準）が必要	
                    // SelectedItem is set to this index, so a later call with the same index and
                    // type skips the reload.
                    CourseResultHelper.SelectedItem = numExercise;
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[numExercise], CourseResultHelper.CourseResult_title);
                }));
            }

            // Waits for both the video load and the measurement's IsAnalized flag, so the values
            // and SelectedFrame read afterwards belong to a finished analysis.
            while (WorkSpace.workSpace_playerControl1 == null || !(WorkSpace.workSpace_playerControl1.IsVideoCharged)
                                   || !((MeasureControlExtend)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).IsAnalized)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (_controlTime_ForceFinish)
                {
                    return true;
                }
            }


            #region 解析後の撮影処理
            // DoEvents plus a 100 ms pause separate the finished analysis from the view changes
            // below.
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(100);

            try
            {

                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                // Switches view 1 to color and view 2 to the 3D view at rotation
                                // (0, 0) before the tool panels are configured.
                                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                            }));
                
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(100);

                // Tool panel settings are saved with ToolPanel_KeepValues before being changed for
                // the capture, and are restored in the finally block. The user's settings
                // therefore come back even if a capture throws or a forced finish returns.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    //共通設定
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);
                }));
                                 

                // A SelectedFrame of -1 skips the seek and captures the current frame. Otherwise
                // the player seeks to SelectedFrame and the loop waits until NumFrameVideo1
                // reports that frame.
                if (((MeasureControlExtend)MeasureHelper.measureControlPlay1).SelectedFrame != -1)
                {
                    WorkSpace.workSpace_playerControl1.GoToFrame(((MeasureControlExtend)MeasureHelper.measureControlPlay1).SelectedFrame);
                    while (WorkSapace_PlayerControl.NumFrameVideo1 != ((MeasureControlExtend)MeasureHelper.measureControlPlay1).SelectedFrame)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (_controlTime_ForceFinish)
                        {
                            return true;
                        }
                    }
                }



                //カラー&3D
                System.Windows.Forms.Application.DoEvents();
                // A 500 ms pause separates the seek from the first capture.
                System.Threading.Thread.Sleep(500);


                #region カラー画像の取得

                if (getImageColor)
                {
                    // Capture handshake: both flags are raised, and the loop waits until both read
                    // false again. After that, PrintDialog.VideoImage holds the captured color
                    // image.
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetVideoImage_Flag1 = true;
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (_controlTime_ForceFinish)
                        {
                            return true;
                        }
                    }

                    // The clone is cropped to its middle half horizontally. cutX is a quarter of
                    // the width, so a width of 1920 gives x = 480 and a width of 960 at full
                    // height.
                    ImageSource imageColor_aux = PrintDialog.VideoImage.Clone();
                    int cutX = (int)(imageColor_aux.Width) / 4;
                    imageColor_aux = new CroppedBitmap(
                              (BitmapSource)ManageImage.ToBitmapSource
                              (((DrawingImage)(imageColor_aux)))
                               , new System.Windows.Int32Rect(cutX, 0,
                                 (int)(imageColor_aux.Width) - cutX * 2, (int)(imageColor_aux.Height)));


                    imageColor = imageColor_aux;
                    // Frozen so the image can be handed to the window's dispatcher for saving and
                    // display.
                    imageColor.Freeze();
                    // The cropped image is written to ImageColor1.png, which the cache branch
                    // loads on later runs.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                ManageImage.SaveDrawingToFile(imageColor_aux,
                                _folderCoursePath_Content[numExercise] + "\\ImageColor1.png", 1, false);
                            }));
                }
                #endregion

                #region 3D_Front画像の取得

                if (get_image3D_Front)
                {
                    // The 3D front capture runs the GetCurrent3DImage_Flag2 handshake twice, and
                    // only the Current3DImage2 present after the second round is used.
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (_controlTime_ForceFinish)
                        {
                            return true;
                        }
                    }

                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();

                        if (_controlTime_ForceFinish)
                        {
                            return true;
                        }
                    }

                    ImageSource image3D_Front_aux = PrintDialog.Current3DImage2.Clone();
                    // Front crop: a quarter of the width comes off each side, and
                    // cropTop/cropBottom tenths of the height come off the top and bottom. E.g.
                    // 1000x800 with cropTop 1 and cropBottom 2 gives cutX 250, cutY 80 and the
                    // rectangle (250, 80, 500, 560). cropTop + cropBottom must stay below 10 for
                    // the rectangle to keep a height.
                    int cutX = (int)(image3D_Front_aux.Width) / 4;
                    int cutY = (int)(image3D_Front_aux.Height) / 10;

                    image3D_Front_aux = new CroppedBitmap((BitmapSource)(BitmapImage)image3D_Front_aux
                                        , new System.Windows.Int32Rect(cutX, cutY * cropTop,
                                          (int)(image3D_Front_aux.Width) - cutX * 2, (int)(image3D_Front_aux.Height) - cutY * (cropTop + cropBottom)));

                    image3D_Front = image3D_Front_aux;
                    image3D_Front.Freeze();

                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                ManageImage.SaveDrawingToFile(image3D_Front_aux,
                                _folderCoursePath_Content[numExercise] + "\\Image3D_Front.png", 1, false);
                            }));

                }
                #endregion

                #region 3D_Side画像の取得

                if (get_image3D_Side)
                {
                    // The side view is taken by rotating the 3D view to 270 degrees for Side.Left
                    // and to 90 degrees for Side.Right.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            if (side == Side.Left) { WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true); }
                            else { WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true); }

                        }));

                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(100);


                    // The same double handshake as the front capture, now taken from the rotated
                    // side view.
                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (_controlTime_ForceFinish)
                        {
                            return true;
                        }
                    }

                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetCurrent3DImage_Flag2 = true;
                    while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();

                        if (_controlTime_ForceFinish)
                        {
                            return true;
                        }
                    }

                    ImageSource image3D_Side_aux = PrintDialog.Current3DImage2.Clone();
                    // The side crop keeps half the width: cutX is a sixth of the width, the kept
                    // width is width − 3·cutX, and the window starts one sixth in for Left and two
                    // sixths in for Right. E.g. width 1200 gives cutX 200, width 600, and x = 200
                    // (Left) or 400 (Right). Vertical trimming matches the front crop.
                    int cutX = (int)(image3D_Side_aux.Width) / 6;
                    int cutY = (int)(image3D_Side_aux.Height) / 10;

                    if (side == Side.Left)
                    {
                        image3D_Side_aux = new CroppedBitmap((BitmapSource)(BitmapImage)image3D_Side_aux
                                            , new System.Windows.Int32Rect(cutX, cutY * cropTop,
                                              (int)(image3D_Side_aux.Width) - cutX * 3, (int)(image3D_Side_aux.Height) - cutY * (cropTop + cropBottom)));
                    }
                    else
                    {
                        image3D_Side_aux = new CroppedBitmap((BitmapSource)(BitmapImage)image3D_Side_aux
                                            , new System.Windows.Int32Rect(cutX * 2, cutY * cropTop,
                                              (int)(image3D_Side_aux.Width) - cutX * 3, (int)(image3D_Side_aux.Height) - cutY * (cropTop + cropBottom)));
                    }

                    image3D_Side = image3D_Side_aux;
                    image3D_Side.Freeze();

                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                ManageImage.SaveDrawingToFile(image3D_Side_aux,
                                _folderCoursePath_Content[numExercise] + "\\Image3D_Side.png", 1, false);
                            }));

                }
                #endregion

                //画像取得時のフレーム数情報保存後終了
                try
                {
                    // Records the player's current startFrame and endFrame in
                    // CourseResultControlInfo.info. The cache check compares FileState.info
                    // against these values, so writing them after the PNGs marks the new images as
                    // reusable.
                    FileStateSave fileState_resultControl = new FileStateSave(_folderCoursePath_Content[numExercise] + "\\CourseResultControlInfo.info");

                    fileState_resultControl.fileStateInfo.Start_Frame = (long)WorkSpace.workSpace_playerControl1.startFrame;
                    fileState_resultControl.fileStateInfo.End_Frame = (long)WorkSpace.workSpace_playerControl1.endFrame;
                    fileState_resultControl.Save();
                }
                catch { }

            }
            catch { }
            finally
            {
                // Restores the 3D and color tool panel settings saved earlier. This runs after any
                // return inside the try, including forced finishes during the seek or capture
                // waits.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                               new Action(() =>
                               {
                                   ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                                   ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                               }));
            }
            #endregion

            #endregion

            return true;
        }

        /// <summary>
        /// Walking version of GetImages, with the same cache check and reload logic. It captures up
        /// to four color images, one at each of the first four step frames from stepsHelper, and
        /// saves them as ImageColor1–4.png. No 3D image is taken, so only the color tool panel is
        /// kept and restored. It returns false when saved PNGs were reused and true otherwise,
        /// including on a forced finish.
        /// </summary>
        private bool GetWalkImages(int numExercise, out ImageSource imageColor_1, out ImageSource imageColor_2, out ImageSource imageColor_3,out ImageSource imageColor_4)
        {
            imageColor_4 = null;
            imageColor_1 = imageColor_2 = imageColor_3 = null;

            #region 画像保存済での取得：無ければ画像取得

            long start_frame = 0;
            long end_frame = 0;

            #region エクササイズ（計測の書き出しフォルダ）に保存した分類移動データから、フレーム数を取得
            if (File.Exists(_folderCoursePath_Content[numExercise] + "\\FileState.info") && refreshScore == false)
            {
                //移動状態の取得
                FileStateSave fileState = new FileStateSave(_folderCoursePath_Content[numExercise] + "\\FileState.info");

                start_frame = fileState.fileStateInfo.Start_Frame;                      //移動状態
                end_frame = fileState.fileStateInfo.End_Frame;                      //移動状態

                //画像保存時に使用したフレーム数情報の取得
                if (File.Exists(_folderCoursePath_Content[numExercise] + "\\CourseResultControlInfo.info"))
                {
                    FileStateSave fileState_resultControl = new FileStateSave(_folderCoursePath_Content[numExercise] + "\\CourseResultControlInfo.info");

                    //保存してある時と移動状態が変わったら、保存画像を使用しないためのフレーム数比較
                    if (start_frame == fileState_resultControl.fileStateInfo.Start_Frame
                     && end_frame == fileState_resultControl.fileStateInfo.End_Frame)
                    {
                        // Each of the four cached frames is loaded only if its file exists; a walk
                        // with fewer than four steps produced fewer files.
                        if (File.Exists(_folderCoursePath_Content[numExercise] + "\\ImageColor1.png"))
                        {
                            imageColor_1 = new BitMapTransform().ToWpfBitmap(
                                (System.Drawing.Bitmap)System.Drawing.Image.FromFile(_folderCoursePath_Content[numExercise] + "\\ImageColor1.png")
                                );
                        }
                        if (File.Exists(_folderCoursePath_Content[numExercise] + "\\ImageColor2.png"))
                        {
                            imageColor_2 = new BitMapTransform().ToWpfBitmap(
                                (System.Drawing.Bitmap)System.Drawing.Image.FromFile(_folderCoursePath_Content[numExercise] + "\\ImageColor2.png")
                                );
                        }
                        if (File.Exists(_folderCoursePath_Content[numExercise] + "\\ImageColor3.png"))
                        {
                            imageColor_3 = new BitMapTransform().ToWpfBitmap(
                                (System.Drawing.Bitmap)System.Drawing.Image.FromFile(_folderCoursePath_Content[numExercise] + "\\ImageColor3.png")
                                );
                        }
                        if (File.Exists(_folderCoursePath_Content[numExercise] + "\\ImageColor4.png"))
                        {
                            imageColor_4 = new BitMapTransform().ToWpfBitmap(
                                (System.Drawing.Bitmap)System.Drawing.Image.FromFile(_folderCoursePath_Content[numExercise] + "\\ImageColor4.png")
                                );
                        }
                        return false;
                    }

                }

            }
            #endregion

            if (_controlTime_ForceFinish)
            {
                return true;
            }

            while (WorkSpace.workSpace_playerControl1 == null || !(WorkSpace.workSpace_playerControl1.IsVideoCharged))
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (_controlTime_ForceFinish)
                {
                    return true;
                }
            }


            // Reloads unless this index's 歩行計測 measurement is already the one loaded in the
            // player.
            if ((CourseResultHelper.SelectedItem != numExercise || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null
              || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(Measure.運動機能計測.歩行計測)))
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;   //DRABEVEL 回転のためplayerControl（カラー基準）が必要	
                    CourseResultHelper.SelectedItem = numExercise;
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[numExercise], CourseResultHelper.CourseResult_title);
                }));
            }

            // As in GetImages, step frames are read only after IsAnalized reports a finished
            // analysis.
            while (WorkSpace.workSpace_playerControl1 == null || !(WorkSpace.workSpace_playerControl1.IsVideoCharged)
                                   || !((MeasureControlExtend)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).IsAnalized)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (_controlTime_ForceFinish)
                {
                    return true;
                }
            }


            #region 解析後の撮影処理
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(100);

            try
            {

                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                            }));

                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(100);

                // Only the color view's tool panel is saved and changed here, because no 3D image
                // is captured.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    //共通設定
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();

                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
                    ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);
                }));

                #region カラー画像の取得

                //銀砂インデックスの数取得
                int countTotalFrame = Math.Min(((Measure.運動機能計測.歩行計測)MeasureHelper.measureControlPlay1).stepsHelper.Count, 4);
                //銀砂インデックスに応じて保存
                for (int i = 0; i < countTotalFrame; i++)
                {
                    // At most four steps are used. With two steps, only imageColor_1 and _2 are
                    // set and the others stay null. A numFrame of -1 skips the seek and captures
                    // whatever frame is current.
                    long frame = ((Measure.運動機能計測.歩行計測)MeasureHelper.measureControlPlay1).stepsHelper.Get(i).numFrame;

                    if (frame != -1)
                    {
                        WorkSpace.workSpace_playerControl1.GoToFrame(frame);
                        while (WorkSapace_PlayerControl.NumFrameVideo1 != frame)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (_controlTime_ForceFinish)
                            {
                                return true;
                            }
                        }
                    }

                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(500);


                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetVideoImage_Flag1 = true;
                    while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();

                        if (_controlTime_ForceFinish)
                        {
                            return true;
                        }
                    }

                    // Uses the same middle-half crop as the single color capture in GetImages.
                    ImageSource imageColor_aux = PrintDialog.VideoImage.Clone();
                    int cutX = (int)(imageColor_aux.Width) / 4;
                    imageColor_aux = new CroppedBitmap(
                              (BitmapSource)ManageImage.ToBitmapSource
                              (((DrawingImage)(imageColor_aux)))
                               , new System.Windows.Int32Rect(cutX, 0,
                                 (int)(imageColor_aux.Width) - cutX * 2, (int)(imageColor_aux.Height)));


                    // The loop index picks the output slot and file name: i = 0 maps to
                    // imageColor_1 and ImageColor1.png, up to i = 3 mapping to imageColor_4 and
                    // ImageColor4.png.
                    switch (i)
                    {
                        case 0:                            
                            imageColor_1 = imageColor_aux;
                            imageColor_1.Freeze();
                            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                    new Action(() =>
                                    {
                                        ManageImage.SaveDrawingToFile(imageColor_aux, _folderCoursePath_Content[numExercise] + "\\ImageColor1.png", 1, false);
                                    }));
                            break;

                        case 1:                            
                            imageColor_2 = imageColor_aux;
                            imageColor_2.Freeze();
                            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                    new Action(() =>
                                    {
                                        ManageImage.SaveDrawingToFile(imageColor_aux, _folderCoursePath_Content[numExercise] + "\\ImageColor2.png", 1, false);
                                    }));
                            break;

                        case 2:
                            
                            imageColor_3 = imageColor_aux;
                            imageColor_3.Freeze();
                            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                    new Action(() =>
                                    {
                                        ManageImage.SaveDrawingToFile(imageColor_aux, _folderCoursePath_Content[numExercise] + "\\ImageColor3.png", 1, false);
                                    }));
                            break;
                        case 3:
                            
                            imageColor_4 = imageColor_aux;
                            imageColor_4.Freeze();
                            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                    new Action(() =>
                                    {
                                        ManageImage.SaveDrawingToFile(imageColor_aux, _folderCoursePath_Content[numExercise] + "\\ImageColor4.png", 1, false);
                                    }));
                            break;
                    }

                }
               
                #endregion


                //画像取得時のフレーム数情報保存後終了
                try
                {
                    // Frame info is written only after the loop, so an interrupted capture leaves
                    // the previous CourseResultControlInfo.info in place.
                    FileStateSave fileState_resultControl = new FileStateSave(_folderCoursePath_Content[numExercise] + "\\CourseResultControlInfo.info");

                    fileState_resultControl.fileStateInfo.Start_Frame = (long)WorkSpace.workSpace_playerControl1.startFrame;
                    fileState_resultControl.fileStateInfo.End_Frame = (long)WorkSpace.workSpace_playerControl1.endFrame;
                    fileState_resultControl.Save();
                }
                catch { }

            }
            catch { }
            finally
            {
                // Only the color tool panel was changed in this method, so only that one is
                // restored.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                               new Action(() =>
                               {
                                   ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                               }));
            }
            #endregion

            #endregion

            return true;
        }


        /// <summary>
        /// Produces the combined multi-frame 3D picture of the walk. With wasGenerated false, it
        /// only loads ImageMultiFrame3D.png if present (null otherwise) and returns false.
        /// Otherwise it makes sure the walking measurement is loaded and analysed, then captures a
        /// 3D image at each step frame with OpenTK_Body's multi-paint drawing active. It then draws
        /// the combined body, adjusts zoom and rotation, and captures, crops and saves the picture
        /// to ImageMultiFrame3D.png.
        /// </summary>
        private bool GetWalkMultiImages(int numExercise, bool wasGenerated, out ImageSource imageMulti3D)
        {
            imageMulti3D = null;

            // 保存済のものなどは、wasGeneratedがflaseのため保存済から取得
            if (!wasGenerated)
            {
                if (File.Exists(_folderCoursePath_Content[numExercise] + "\\ImageMultiFrame3D.png"))
                {
                    // The using block disposes the GDI+ bitmap once it is converted, which
                    // releases the file lock that Image.FromFile holds.
                    using (var savedBitmap = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(_folderCoursePath_Content[numExercise] + "\\ImageMultiFrame3D.png"))
                    {
                        imageMulti3D = new BitMapTransform().ToWpfBitmap(savedBitmap);
                    }
                }
                return false;
            }

            if (_controlTime_ForceFinish)
            {
                return true;
            }

            // The same player and analysis waits as in GetImages; every early return before the
            // try skips the tool panel restore, since nothing has been changed yet.
            while (WorkSpace.workSpace_playerControl1 == null || !(WorkSpace.workSpace_playerControl1.IsVideoCharged))
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (_controlTime_ForceFinish)
                {
                    return true;
                }
            }


            //タブを切り替える
            if((CourseResultHelper.SelectedItem != numExercise || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null
              || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(Measure.運動機能計測.歩行計測)))
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;   //DRABEVEL 回転のためplayerControl（カラー基準）が必要	
                    CourseResultHelper.SelectedItem = numExercise;
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[numExercise], CourseResultHelper.CourseResult_title);
                }));
            }

            while (WorkSpace.workSpace_playerControl1 == null || !(WorkSpace.workSpace_playerControl1.IsVideoCharged)
                                  || !((MeasureControlExtend)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).IsAnalized)
            {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();

                if (_controlTime_ForceFinish)
                {
                    return true;
                }
            }

            #region 解析後の撮影処理
            // 3D撮影
            
            try
            {
                // The 3D view's tool panel is saved and set (no mirror, depth option 2, bone
                // option 1) for the whole frame loop and the final picture.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        //共通設定
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();

                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
                    }));

                // frameList is filled from the walking measurement's stepsHelper before the loop;
                // a failure there is ignored and leaves the list as it was.
                Get_FrameList();

                try
                {
                    {

                        int i = 0;

                        #region フレーム毎に画像を作成
                        // Each iteration seeks to one step frame, waits, calls InitMultyPaintBody,
                        // captures the 3D view twice and stores the second result.
                        while (i < frameList.Count)
                        {
                            //フレームの書き換え
                            long frame = frameList[i];
                            // The per-frame file name combines the player's start and end frames,
                            // formatted with N0 (which can insert group separators), and the step
                            // frame number.
                            string image3D_filePath = _folderCoursePath_Content[numExercise] + "\\Image3D_" + WorkSpace.workSpace_playerControl1.startFrame.ToString("N0") + "_"
                                                                             + WorkSpace.workSpace_playerControl1.endFrame.ToString("N0") + "_" + frame
                                                                             + ".png";

                            #region フレーム移動処理
                            WorkSpace.workSpace_playerControl1.GoToFrame(frame);
                            while (WorkSapace_PlayerControl.NumFrameVideo1 != frame)
                            {
                                System.Threading.Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                if (_controlTime_ForceFinish)
                                {
                                    return true;
                                }
                            }
                            #endregion

                            System.Threading.Thread.Sleep(500);

                            #region 描写リセット
                            // Called at every step frame, between the seek and the capture.
                            OpenTK_Body.InitMultyPaintBody();
                            #endregion


                            #region 3D画像の取得


                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetCurrent3DImage_Flag2 = true;
                            while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                            {
                                System.Threading.Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                if (_controlTime_ForceFinish)
                                {
                                    return true;
                                }
                            }

                            PrintDialog.GetImage_Flag = true;
                            PrintDialog.GetCurrent3DImage_Flag2 = true;
                            while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                            {
                                System.Threading.Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();

                                if (_controlTime_ForceFinish)
                                {
                                    return true;
                                }
                            }

                            // The crop rectangle covers the whole image, so the result is the same
                            // picture wrapped as a CroppedBitmap.
                            ImageSource _3DImage = PrintDialog.Current3DImage2.Clone();
                            _3DImage = new CroppedBitmap((BitmapSource)(BitmapImage)_3DImage
                                                        , new System.Windows.Int32Rect(0, 0,
                                                          (int)(_3DImage.Width), (int)(_3DImage.Height)));

                            list_ImageSource_3D.Add(_3DImage);
                            list_ImageSource_3D[i].Freeze();

                            // Dispatcher.Invoke is synchronous, so the lambda reads
                            // list_ImageSource_3D[i] with the current i before the loop increments
                            // it.
                            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                    new Action(() =>
                                    {
                                        System.Windows.Forms.Application.DoEvents();
                                        ManageImage.SaveDrawingToFile(list_ImageSource_3D[i],
                                            image3D_filePath, 1, false);
                                    }));


                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(100);

                            #endregion

                            i++;
                        }
                        #endregion

                        #region multiPaintBodyに描画

                        // After all step frames, the accumulated body drawing is rendered with the
                        // given arguments. The 3D view is then zoomed out by 15, rotated to 90
                        // degrees, and zoomed in by 4, with a 500 ms pause before the zoom-in.
                        OpenTK_Body.DrawMultyPaintBody(20, null, 30, OpenTK_Body.Type_DrawMultyPaintBody_PlaneView.NO_USE);

                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                                       new Action(() =>
                                           {
                                               ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Change3DZoomOut(15);
                                           }));

                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                                       new Action(() =>
                                       {
                                           WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);

                                       }));

                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(500);

                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                                       new Action(() =>
                                       {
                                           ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Change3DZoomIn(4);
                                       }));

                        // HudDirectionControl is hidden for the capture; the finally block sets
                        // IsHide back to false.
                        HudDirectionControl.IsHide = true;

                        string imageMultyPaintBodyPath = "";
                        imageMultyPaintBodyPath = _folderCoursePath_Content[numExercise] + "\\ImageMultiFrame3D.png";

                        //撮影
                        System.Threading.Thread.Sleep(500);
                        HudDirectionControl.IsHide = true;

                        // The same double handshake as the per-frame captures; only the image
                        // after the second round is cropped and kept.
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetCurrent3DImage_Flag2 = true;
                        while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (_controlTime_ForceFinish)
                            {
                                return true;
                            }
                        }

                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetCurrent3DImage_Flag2 = true;
                        while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();

                            if (_controlTime_ForceFinish)
                            {
                                return true;
                            }
                        }


                        ImageSource image3D_Front_aux = PrintDialog.Current3DImage2.Clone();

                        //撮影画像のトリミング
                        int cutX;
                        int cutY;

                        // Vertical trim depends on AnkleToHead_cm: below 160, a quarter of the
                        // height is cut from both top and bottom; otherwise a fifth. Horizontal
                        // trim is width × 1.05 / 11.5 on each side. E.g. 1150x800 at 170 cm gives
                        // cutY 160, cutX 105 and the rectangle (105, 160, 940, 480).
                        if (((Measure.運動機能計測.歩行計測)MeasureHelper.measureControlPlay1).AnkleToHead_cm < 160)
                        {
                            cutY = (int)(image3D_Front_aux.Height) / 4;
                        }
                        else
                        {
                            cutY = (int)(image3D_Front_aux.Height) / 5;
                        }
                        cutX = (int)(((int)image3D_Front_aux.Width * (1.05)) / 11.5);
                        int cutXRight = (int)(((int)image3D_Front_aux.Width * (1.05)) / 11.5);
                        image3D_Front_aux = new CroppedBitmap((BitmapSource)(BitmapImage)image3D_Front_aux
                          , new System.Windows.Int32Rect(cutX, cutY,
                            (int)(image3D_Front_aux.Width) - (cutX + cutXRight), (int)(image3D_Front_aux.Height) - (cutY * 2)));

                        imageMulti3D = image3D_Front_aux;
                        imageMulti3D.Freeze();
                        // Saved so a later run without regeneration can load the picture through
                        // the wasGenerated false branch.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                new Action(() =>
                                {
                                    ManageImage.SaveDrawingToFile(image3D_Front_aux,
                                    imageMultyPaintBodyPath, 1, false);
                                }));

                        #endregion
                    }

                }
                catch (Exception ex)
                {
                    LogOut.Write(ex, LogOut.LogLevel.Normal);
                }
                finally
                {
                    // EndMultyPaintBody and the HUD reset run even when a capture throws or a
                    // forced finish returns.
                    OpenTK_Body.EndMultyPaintBody();
                    HudDirectionControl.IsHide = false;
                }


            }
            catch { }
            finally
            {
                // Restores the 3D tool panel settings saved before the frame loop.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                       new Action(() =>
                                       {
                                           ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                                       }));
            }
            #endregion

            return true;
        }

        /// <summary>
        /// Appends each step's numFrame from the walking measurement's stepsHelper to frameList in
        /// index order. Any exception, such as measureControlPlay1 not being a 歩行計測, stops the copy
        /// silently.
        /// </summary>
        private void Get_FrameList()
        {
            try
            {
                for (int i = 0; i < ((Measure.運動機能計測.歩行計測)MeasureHelper.measureControlPlay1).stepsHelper.Count; i++)
                {
                    frameList.Add(((Measure.運動機能計測.歩行計測)MeasureHelper.measureControlPlay1).stepsHelper.Get(i).numFrame);
                }
            }
            catch { }
        }


        //歩行情報取得
        Series serieCoxisMove_CorrectionV2 = new Series();
        /// <summary>
        /// Chart series shared by LoadChartInfo, which recreates and refills most of them from
        /// ChartSeries.Info, and Get_ChartInfo, which derives the V2 and _Vertical series from them
        /// and adds them to chart2_1 and chart2_2.
        /// </summary>
        Series serieLeft_PositionV2 = new Series();
        Series serieRight_PositionV2 = new Series();

        Series serieLeft_PositionV2_Vertical = new Series();
        Series serieRight_PositionV2_Vertical = new Series();

        Series serieCoxisMove = new Series();
        Series serieCoxisMove_Correction = new Series();

        Series serieCoxisMove2 = new Series();

        Series serie = new Series();
        Series serieLeft = new Series();
        Series serieRight = new Series();

        Series serieKneeLeft_Correction = new Series();
        Series serieKneeRight_Correction = new Series();
        Series serieKneeLeftToSpineDistant = new Series();
        Series serieKneeRightToSpineDistant = new Series();


        Series serieLeft_Position = new Series();

        Series serieRight_Position = new Series();

        /// <summary>
        /// Loads the gait series and renders two Windows Forms charts into images. chart2_1 plots
        /// the corrected movement and both footstep series with X and Y swapped. chart2_2 plots
        /// serieCoxisMove2 with the footsteps marked along its bottom edge. Each chart is converted
        /// by WinFormChart_To_BitmapImage and shown in imgChart2_1 or imgChart2_2. Errors are
        /// logged at Debug level.
        /// </summary>
        private void Get_ChartInfo(int numExercise)
        {
            try
            {
                // If no ChartSeries.Info is found, the source series stay as they were, and the
                // charts are built from those.
                LoadChartInfo(numExercise);


                #region 歩行レベル判定グラフ
                // デザイナ
                chart2_1.ChartAreas.Add("ChartArea1");
                chart2_1.Height = 530;
                chart2_1.Width = 291;
                System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea4 = chart2_1.ChartAreas[0];
                chartArea4.Position = new ElementPosition(5F, 5F, 93F, 94F);         //Chartの開始文字場所と比率設定
                chart2_1.ChartAreas[0].AxisX.TitleFont = new System.Drawing.Font("MS Gothic", 9, System.Drawing.FontStyle.Regular);
                chart2_1.ChartAreas[0].AxisX.Title = "Ⅹ（ｍ）";
                chart2_1.ChartAreas[0].AxisX.TitleAlignment = System.Drawing.StringAlignment.Near;
                chart2_1.ChartAreas[0].AxisX.LabelStyle.Font = new System.Drawing.Font("MS Gothic", 11, System.Drawing.FontStyle.Regular);  //X軸のフォント
                // The X axis spans −0.15 to 0.15 in steps of 0.05 and is reversed, so positive
                // values are drawn on the left.
                chart2_1.ChartAreas[0].AxisX.Interval = 0.05;
                chart2_1.ChartAreas[0].AxisX.Minimum = -0.15;
                chart2_1.ChartAreas[0].AxisX.Maximum = 0.15;
                chart2_1.ChartAreas[0].AxisX.IsReversed = true;
                chart2_1.ChartAreas[0].AxisX.IsLabelAutoFit = false;         //グラフサイズを変更したときの自動サイズ調整機能を適用する
                chart2_1.ChartAreas[0].AxisX.IsMarginVisible = false;       //データ点の左右の余白を削る＃TRUE:"あり" FALSE:"なし"
                chart2_1.ChartAreas[0].AxisX.LabelStyle.Angle = 90;          //ラベルの角度

                chart2_1.ChartAreas[0].AxisY.TitleFont = new System.Drawing.Font("MS Gothic", 9, System.Drawing.FontStyle.Regular);
                chart2_1.ChartAreas[0].AxisY.Title = "距離Ｚ（ｍ）";
                chart2_1.ChartAreas[0].AxisY.LabelStyle.Font = new System.Drawing.Font("MS Gothic", 11, System.Drawing.FontStyle.Regular);  //Y軸のフォント
                // Only the Y minimum (1) and the interval are fixed; the maximum is left to the
                // chart.
                chart2_1.ChartAreas[0].AxisY.Minimum = 1;
                chart2_1.ChartAreas[0].AxisY.Interval = 0.5;
                chart2_1.ChartAreas[0].AxisY.IsReversed = false;
                chart2_1.ChartAreas[0].AxisY.IsLabelAutoFit = false;         //グラフサイズを変更したときの自動サイズ調整機能を適用する
                chart2_1.ChartAreas[0].AxisY.IsMarginVisible = false;       //データ点の左右の余白を削る＃TRUE:"あり" FALSE:"なし"


                //2XY座標平面図
                serieCoxisMove_CorrectionV2 = new Series();
                serieCoxisMove_CorrectionV2.ChartType = SeriesChartType.Line;
                serieCoxisMove_CorrectionV2.MarkerStyle = MarkerStyle.Circle;
                serieCoxisMove_CorrectionV2.XValueType = ChartValueType.Double;
                // Each stored point (X, Y) is re-added as (Y, X), so the stored Y value runs along
                // this chart's horizontal axis and the stored X value along the vertical 距離Ｚ axis.
                foreach (var ptI in serieCoxisMove_Correction.Points)
                {
                    serieCoxisMove_CorrectionV2.Points.AddXY(ptI.YValues[0], ptI.XValue);
                }
                chart2_1.Series.Add(serieCoxisMove_CorrectionV2);


                foreach (var ptI in serieLeft_Position.Points)
                {
                    // The footstep V2 series get their styling in LoadChartInfo and are only
                    // filled here.
                    serieLeft_PositionV2.Points.AddXY(ptI.YValues[0], ptI.XValue);
                }
                chart2_1.Series.Add(serieLeft_PositionV2);

                foreach (var ptI in serieRight_Position.Points)
                {
                    serieRight_PositionV2.Points.AddXY(ptI.YValues[0], ptI.XValue);
                }
                chart2_1.Series.Add(serieRight_PositionV2);



                // Converts the finished Windows Forms chart into a WPF image source for the print
                // page.
                imgChart2_1.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart2_1);
                #endregion


                #region 歩行詳細グラフ
                // デザイナ
                chart2_2.ChartAreas.Add("ChartArea1");
                chart2_2.Height = 167;
                chart2_2.Width = 744;
                System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea = chart2_2.ChartAreas[0];
                chartArea.Position = new ElementPosition(7F, 3F, 86F, 90F);         //Chartの開始文字場所と比率設定
                chart2_2.ChartAreas[0].AxisY.TitleFont = new System.Drawing.Font("MS Gothic", 9, System.Drawing.FontStyle.Regular);
                chart2_2.ChartAreas[0].AxisY.Title = "上下Ｙ（ｍ）";
                chart2_2.ChartAreas[0].AxisY.LabelStyle.Font = new System.Drawing.Font("MS Gothic", 11, System.Drawing.FontStyle.Regular);  //Y軸のフォント
                chart2_2.ChartAreas[0].AxisY.Interval = 0.1;
                chart2_2.ChartAreas[0].AxisY.Minimum = -0.2;
                chart2_2.ChartAreas[0].AxisY.Maximum = 0.2;
                chart2_2.ChartAreas[0].AxisY.IsLabelAutoFit = false;        //自動サイズ調整（X文字が拡大される
                //AxisX
                chart2_2.ChartAreas[0].AxisX.TitleFont = new System.Drawing.Font("MS Gothic", 9, System.Drawing.FontStyle.Regular);
                chart2_2.ChartAreas[0].AxisX.Title = "距離Ｚ（ｍ）";
                chart2_2.ChartAreas[0].AxisX.LabelStyle.Font = new System.Drawing.Font("MS Gothic", 11, System.Drawing.FontStyle.Regular);  //X軸のフォント
                // The X axis is fixed from 1 to 5 in steps of 0.5 and reversed.
                chart2_2.ChartAreas[0].AxisX.Minimum = 1;
                chart2_2.ChartAreas[0].AxisX.Maximum = 5;
                chart2_2.ChartAreas[0].AxisX.Interval = 0.5;
                chart2_2.ChartAreas[0].AxisX.IsReversed = true;               //左右逆転
                chart2_2.ChartAreas[0].AxisX.IsLabelAutoFit = false;
                chart2_2.Series.Add(serieCoxisMove2);



                foreach (var ptI in serieLeft_Position.Points)
                {
                    // Footstep markers keep their stored X value and are pinned to y = −0.2, the
                    // axis minimum, so they sit on the chart's bottom edge.
                    serieLeft_PositionV2_Vertical.Points.AddXY(ptI.XValue, -0.2);
                }
                chart2_2.Series.Add(serieLeft_PositionV2_Vertical);

                foreach (var ptI in serieRight_Position.Points)
                {
                    serieRight_PositionV2_Vertical.Points.AddXY(ptI.XValue, -0.2);
                }
                chart2_2.Series.Add(serieRight_PositionV2_Vertical);

                imgChart2_2.Source = CourseResultHelper.WinFormChart_To_BitmapImage(chart2_2);
                #endregion
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Finds the first file in the exercise folder whose path contains "ChartSeries.Info" and
        /// recreates and styles the chart series. It then fills them by deserializing
        /// List&lt;Point&gt; objects in a fixed sequence: serie, serieLeft, serieRight,
        /// serieCoxisMove, serieCoxisMove_Correction, serieCoxisMove2, then four knee series and
        /// two footstep position series. That sequence must match the file's layout. Without a
        /// matching file, it returns with all series unchanged.
        /// </summary>
        private void LoadChartInfo(int numExercise)
        {
            string fileName = "";
            FileStream fs = null;

            try
            {
                #region 歩行情報取得

                #region シリアライズファイルのアドレスを取得

                if (_folderCoursePath_Content.Length > numExercise)
                {
                    // Directory.GetFiles returns full paths, so Contains matches the text anywhere
                    // in the path, case-sensitively, and the first match in listing order wins.
                    string[] fileList = System.IO.Directory.GetFiles(_folderCoursePath_Content[numExercise]);
                    foreach (string fName in fileList)
                    {
                        if (fName.Contains("ChartSeries.Info"))
                        {
                            fileName = fName;
                            break;
                        }
                    }
                }

                if (fileName == "")
                {
                    return;
                }

                #endregion

                #region 初期化
                //2XY座標平面図
                serieCoxisMove = new Series();
                // Each series is replaced with a new, styled instance before deserializing, so the
                // points from the file are not added to a previous load's points.
                serieCoxisMove.ChartType = SeriesChartType.Line;
                serieCoxisMove.MarkerStyle = MarkerStyle.Circle;
                serieCoxisMove.XValueType = ChartValueType.Double;

                serieCoxisMove_Correction = new Series();
                serieCoxisMove_Correction.ChartType = SeriesChartType.Line;
                serieCoxisMove_Correction.MarkerStyle = MarkerStyle.Circle;
                serieCoxisMove_Correction.XValueType = ChartValueType.Double;

                serieCoxisMove2 = new Series();
                serieCoxisMove2.ChartType = SeriesChartType.Line;
                serieCoxisMove2.MarkerStyle = MarkerStyle.Circle;
                serieCoxisMove2.XValueType = ChartValueType.Double;

                serie = new Series();
                serie.ChartType = SeriesChartType.Line;
                serie.MarkerStyle = MarkerStyle.Circle;
                serie.XValueType = ChartValueType.Double;

                serieLeft = new Series();
                serieLeft.ChartType = SeriesChartType.Point;//ポイント(マーカー)を使用してデータを描画する標準グラフ
                serieLeft.MarkerStyle = MarkerStyle.Circle;//マーカータイプ，マーカーサイズ指定：円
                serieLeft.XValueType = ChartValueType.Double;
                serieLeft.Color = System.Drawing.Color.Red;//text表示色 Red
                serieLeft.MarkerSize = 15;
                serieLeft.Name = "LEFT STEP";

                serieRight = new Series();
                serieRight.ChartType = SeriesChartType.Point;//ポイント(マーカー)を使用してデータを描画する標準グラフ
                serieRight.MarkerStyle = MarkerStyle.Circle;//マーカータイプ，マーカーサイズ指定：円
                serieRight.XValueType = ChartValueType.Double;
                serieRight.Color = System.Drawing.Color.Blue;//text表示色 Blue
                serieRight.MarkerSize = 15;
                serieRight.Name = "RIGHT STEP";

                serieLeft_Position = new Series();
                serieLeft_Position.ChartType = SeriesChartType.Point;//ポイント(マーカー)を使用してデータを描画する標準グラフ
                serieLeft_Position.MarkerStyle = MarkerStyle.Circle;//マーカータイプ，マーカーサイズ指定：円
                serieLeft_Position.XValueType = ChartValueType.Double;
                serieLeft_Position.Color = System.Drawing.Color.Red;//text表示色 Red
                serieLeft_Position.MarkerSize = 15;
                serieLeft_Position.Name = "FootstepLeft";

                serieRight_Position = new Series();
                serieRight_Position.ChartType = SeriesChartType.Point;//ポイント(マーカー)を使用してデータを描画する標準グラフ
                serieRight_Position.MarkerStyle = MarkerStyle.Circle;//マーカータイプ，マーカーサイズ指定：円
                serieRight_Position.XValueType = ChartValueType.Double;
                serieRight_Position.Color = System.Drawing.Color.Blue;//text表示色 Blue
                serieRight_Position.MarkerSize = 15;
                serieRight_Position.Name = "FootstepRight";


                serieLeft_PositionV2 = new Series();
                serieLeft_PositionV2.ChartType = SeriesChartType.Point;//ポイント(マーカー)を使用してデータを描画する標準グラフ
                serieLeft_PositionV2.MarkerStyle = MarkerStyle.Circle;//マーカータイプ，マーカーサイズ指定：円
                serieLeft_PositionV2.XValueType = ChartValueType.Double;
                serieLeft_PositionV2.Color = System.Drawing.Color.Red;//text表示色 Red
                serieLeft_PositionV2.MarkerSize = 15;
                serieLeft_PositionV2.Name = "FootstepLeft";

                serieRight_PositionV2 = new Series();
                serieRight_PositionV2.ChartType = SeriesChartType.Point;//ポイント(マーカー)を使用してデータを描画する標準グラフ
                serieRight_PositionV2.MarkerStyle = MarkerStyle.Circle;//マーカータイプ，マーカーサイズ指定：円
                serieRight_PositionV2.XValueType = ChartValueType.Double;
                serieRight_PositionV2.Color = System.Drawing.Color.Blue;//text表示色 Blue
                serieRight_PositionV2.MarkerSize = 15;
                serieRight_PositionV2.Name = "FootstepRight";


                serieLeft_PositionV2_Vertical = new Series();
                serieLeft_PositionV2_Vertical.ChartType = SeriesChartType.Point;//ポイント(マーカー)を使用してデータを描画する標準グラフ
                serieLeft_PositionV2_Vertical.MarkerStyle = MarkerStyle.Circle;//マーカータイプ，マーカーサイズ指定：円
                serieLeft_PositionV2_Vertical.XValueType = ChartValueType.Double;
                serieLeft_PositionV2_Vertical.Color = System.Drawing.Color.Red;//text表示色 Red
                serieLeft_PositionV2_Vertical.MarkerSize = 15;
                serieLeft_PositionV2_Vertical.Name = "FootstepLeft";

                serieRight_PositionV2_Vertical = new Series();
                serieRight_PositionV2_Vertical.ChartType = SeriesChartType.Point;//ポイント(マーカー)を使用してデータを描画する標準グラフ
                serieRight_PositionV2_Vertical.MarkerStyle = MarkerStyle.Circle;//マーカータイプ，マーカーサイズ指定：円
                serieRight_PositionV2_Vertical.XValueType = ChartValueType.Double;
                serieRight_PositionV2_Vertical.Color = System.Drawing.Color.Blue;//text表示色 Blue
                serieRight_PositionV2_Vertical.MarkerSize = 15;
                serieRight_PositionV2_Vertical.Name = "FootstepRight";
                #endregion

                // The stream is closed in the finally block even when deserialization throws. That
                // exception then reaches Get_ChartInfo's handler.
                fs = new FileStream(fileName, FileMode.Open);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter f = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // ChartSeriesBinder limits deserialization to point lists, so any other type
                // recorded in the file raises a SerializationException instead of being created.
                f.Binder = new ChartSeriesBinder();

                ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serie);

                ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieLeft);
                // Left and right step points are labelled with their own Y value as text.
                foreach (var ptI in serieLeft.Points)
                {
                    ptI.Label = ptI.YValues[0].ToString();
                }

                ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieRight);
                foreach (var ptI in serieRight.Points)
                {
                    ptI.Label = ptI.YValues[0].ToString();
                }

                ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieCoxisMove);
                ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieCoxisMove_Correction);
                ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieCoxisMove2);

                // The last six lists are read under a separate empty catch. If the file ends early
                // or a read fails, the series not yet reached get no points from this file, while
                // the six lists read above are kept.
                try
                {
                    ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieKneeLeft_Correction);
                    ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieKneeRight_Correction);

                    ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieKneeLeftToSpineDistant);
                    ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieKneeRightToSpineDistant);

                    ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieLeft_Position);
                    ChargeListPointInSerie((List<System.Windows.Point>)f.Deserialize(fs), serieRight_Position);
                }
                catch 
                {
                }
                #endregion



            }
            finally
            {
                // fs stays null when no file was opened, which this check allows for.
                if (fs != null)
                {
                    fs.Close();
                }
            }

        }

        /// <summary>
        /// グラフ用シリアライズファイルで許可する型（点リスト）のみを復元する
        /// </summary>
        private sealed class ChartSeriesBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Resolves the recorded type and allows only List&lt;System.Windows.Point&gt;, Point
            /// and Point[]. Point[] is needed because a serialized List&lt;T&gt; stores its items
            /// as an array. An unknown or unresolvable type (Type.GetType returning null) is
            /// rejected with the same exception.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == typeof(List<System.Windows.Point>) || type == typeof(System.Windows.Point) || type == typeof(System.Windows.Point[]))
                {
                    return type;
                }
                throw new System.Runtime.Serialization.SerializationException("Unexpected type: " + typeName);
            }
        }


        /// <summary>
        /// Appends each point's X and Y to the series and keeps the series' existing points.
        /// </summary>
        private void ChargeListPointInSerie(List<System.Windows.Point> list, Series serie)
        {
            foreach (System.Windows.Point ptI in list)
            {
                serie.Points.AddXY(ptI.X, ptI.Y);
            }
        }
        #endregion

    }
}
