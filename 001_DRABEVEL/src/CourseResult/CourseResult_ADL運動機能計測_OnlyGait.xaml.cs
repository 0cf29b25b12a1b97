/*
 * Shows the saved results of one recorded ADL motor-function course and produces its printouts,
 * PDF and CSV exports. On load it checks the recorded course version and may offer a data
 * conversion, then fills the comment, patient code, measurement date and QR code on every page
 * before calling Generate. Four buttons open the INFO, FIM, WHODAS or BI evaluation dialog through
 * one shared slot, CourseResultHelper.EvaluationDialog, and each dialog's DataChanged handler
 * writes the entered data, rebuilds the course PDF and returns the export time through the event
 * args. Printing, zooming, PDF creation and CSV export all use the page list from
 * GetListOfGridsToPrint, and the report CSV is built from the displayed texts. Closing the screen
 * detaches the dialog handlers, hands any open dialog to the main window and clears
 * CourseResultHelper.myCourseResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Forms.DataVisualization.Charting;
using DRABEVEL.CourseResult.ADL運動機能計測;
using DRABEVEL.Lib;
using System.Collections;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_ADL運動機能計測_OnlyGait.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_ADL運動機能計測_OnlyGait : CourseResult_Base
    {
        /// <summary>
        /// Shown by each of the four dialog-opening buttons when
        /// CourseResultHelper.EvaluationDialog already holds a dialog, because only one evaluation
        /// dialog can be open at a time.
        /// </summary>
        const string Message_OtherOpen = "入力中の画面があります。他の入力画面を閉じてから行ってください。";

        /// <summary>
        /// データの入力が終了したフラグ
        /// </summary>
        public bool Finished { get; private set; }

        /// <summary>
        /// コースデータの初期化処理をするかのフラグ
        /// </summary>
        private bool _refreshScore = false;



        /// <summary>
        /// comment.txtの内容
        /// </summary>
        string _fileComment = "";

        /// <summary>
        /// コンテンツから生成した3Dデータの画像ソースリスト
        /// </summary>
        List<System.Windows.Media.ImageSource> _list_ImageSource_3D = new List<System.Windows.Media.ImageSource>();

        /// <summary>
        /// コンテンツから生成した3Dデータの画像ソースフレームリスト
        /// </summary>
        List<long> _frameList = new List<long>();


        #region 3Dビュー描画用変数
        /// <summary>
        /// Chart series objects are created empty together with the screen, one per plotted
        /// quantity, and are grouped by the measurement they belong to.
        /// </summary>
        private Series _serieCoxisMove_CorrectionV2 = new Series();

        private Series _serieLeft_PositionV2 = new Series();
        private Series _serieRight_PositionV2 = new Series();

        private Series _serieLeft_PositionV2_Vertical = new Series();
        private Series _serieRight_PositionV2_Vertical = new Series();

        //立位リーチ
        private Series _serieCoxisMove = new Series();
        private Series _serieCoxisMove_Correction = new Series();
        private Series _serieCoxisMove2 = new Series();
        private Series _serie = new Series();
        private Series _serieLeft = new Series();
        private Series _serieRight = new Series();
        //平均速度
        private Series _serieKneeLeft_Correction = new Series();
        private Series _serieKneeRight_Correction = new Series();
        //歩行完了判定
        private Series _serieKneeLeftToSpineDistant = new Series();
        private Series _serieKneeRightToSpineDistant = new Series();

        private Series _serieLeft_Position = new Series();
        private Series _serieRight_Position = new Series();
        #endregion



        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderCoursePath">コースフォルダのパス</param>
        /// <param name="refreshScore">スコアでコースデータの初期化処理をするかのフラグ</param>
        public CourseResult_ADL運動機能計測_OnlyGait(string folderCoursePath, bool refreshScore = false, byte version = 1) : base(folderCoursePath, 1)
        {
            _refreshScore = refreshScore;

            // InitializeComponent must run first, since the named grids used below do not exist
            // until the XAML is loaded.
            InitializeComponent();


            // These five pages are made visible here, so GetListOfGridsToPrint always passes them
            // on, while the FIM, WHODAS and BI pages depend on their own visibility.
            gridToPrint_1.Visibility = Visibility.Visible;
            gridToPrint_2.Visibility = Visibility.Visible;
            gridToPrint_3.Visibility = Visibility.Visible;
            gridToPrint_Score.Visibility = Visibility.Visible;
            gridToPrint_PatientInfo.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 画面が初期化された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the recorded data is incompatible and the user does not convert it, the method
            // returns before any field is filled and before Generate runs.
            if (!VersionCheck())
            {
                return;
            }
            // Dispatcher.Invoke runs the block synchronously on the UI thread, so every text block
            // is filled before Generate starts.
            this.Dispatcher.Invoke((Action)(() =>
           {
                // comment.txtの内容をcomment欄に反映させる

                _fileComment = GetComment();

               // ファイルから読み込んだあとコメント付きのデータ以降のコメントだけ取得するクレンジング処理
                string comment = "";
               try
               {
                   // Everything up to and including the last "]" is dropped, and then all CR, CRLF
                   // and LF breaks are removed. When there is no "]", LastIndexOf gives -1, the
                   // count becomes 0 and the text is kept whole. Any exception, such as a null
                   // comment, leaves an empty comment.
                   comment = _fileComment.Remove(0, _fileComment.LastIndexOf("]") + 1);
                   comment = Regex.Replace(comment, @"\r\n?|\n", "");
               }
               catch
               {
                   comment = "";
               }

               _fileComment = comment;

               txt_comment.Text = _fileComment;

                // コースの被験者の表示
                string patientCode = "被験者コード " + WorkSpace.myPatient.Code;
                // The same patient-code label is copied into each page's header text block, ten in
                // all.
                txt_patientCode.Text = patientCode;
                txt_patientCode2.Text = patientCode;
                txt_patientCode_E3.Text = patientCode;
                txt_patientCode3.Text = patientCode;
                txt_patientCode4.Text = patientCode;
                txt_patientCode5.Text = patientCode;
                txt_patientCode6.Text = patientCode;
                txt_patientCode7.Text = patientCode;
                txt_patientCode8.Text = patientCode;
                txt_patientCode9.Text = patientCode;
                
                // コース名の表示
                txt_CourseName.Text = "ADL運動機能計測";

                // コースの実行日時の表示
                string acquisitionDateTime = "";
                try
                {
                    // The first 14 characters of the course folder name hold the timestamp. A name
                    // shorter than 14 characters makes Substring throw, and the catch then leaves
                    // the string empty so the placeholder date is shown.
                    acquisitionDateTime = System.IO.Path.GetFileName(_folderCoursePath).Substring(0, 14);
                }
                catch
                {
                    acquisitionDateTime = "";
                }

                if (acquisitionDateTime != "")
                {
                    // The folder-name prefix is read as yyyyMMdd?HH?mm: the year comes from 0–3,
                    // the month from 4–5, the day from 6–7, the hour from 9–10 and the minute from
                    // 12–13. The characters at 8 and 11 are skipped. All of these indexes fall
                    // inside the 14 characters already taken, so this line cannot throw.
                    txt_date2.Text = txt_date.Text = "計測日時　" + acquisitionDateTime.Substring(0, 4) + "/" + acquisitionDateTime.Substring(4, 2) + "/" + acquisitionDateTime.Substring(6, 2) + " " + acquisitionDateTime.Substring(9, 2) + ":" + acquisitionDateTime.Substring(12, 2);
                    txt_date_E3.Text = txt_date2.Text;
                    txt_date3.Text = txt_date2.Text;
                    txt_date4.Text = txt_date2.Text;
                    txt_date5.Text = txt_date2.Text;
                    txt_date6.Text = txt_date2.Text;
                    txt_date7.Text = txt_date2.Text;
                    txt_date8.Text = txt_date2.Text;
                    txt_date9.Text = txt_date2.Text;
                }
                else
                {
                    // Used when the folder name could not supply a timestamp, so every page header
                    // still shows a date label.
                    txt_date2.Text = txt_date.Text = "計測日時　ー/ー/ー";
                    txt_date_E3.Text = txt_date2.Text;
                    txt_date3.Text = txt_date2.Text;
                    txt_date4.Text = txt_date2.Text;
                    txt_date5.Text = txt_date2.Text;
                    txt_date6.Text = txt_date2.Text;
                    txt_date7.Text = txt_date2.Text;
                    txt_date8.Text = txt_date2.Text;
                    txt_date9.Text = txt_date2.Text;
                }

               // QRコードを生成
               ImageSource imgSource = QR_Reader_Helper.GenerateQRCode(QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, System.IO.Path.GetFileName(_folderCoursePath)));
                // The QR code carries the patient code and the course folder name, which is the
                // same pair that identifies this result elsewhere on the screen.
                img_QR.Source = imgSource;
           }));

            // コース履歴データを読み込みながらグラフを描画する
            Generate();
        }

        /// <summary>
        /// 画面が閉じられる前に閉じて良いかの確認処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // 画面を閉じて良い場合、
            // グローバルデータにnullを代入して画面オブジェクトの参照を消さないと画面を閉じてもメモリリークが発生する
            if (!e.Cancel)
            {
                // Only the single shared dialog slot is checked. Its exact runtime type decides
                // which handler is removed, so the matching handler added in the open-button
                // methods is detached.
                if (CourseResultHelper.EvaluationDialog != null)
                {
                    // イベントハンドラの解除
                    if (CourseResultHelper.EvaluationDialog.GetType() == typeof(InputEvaluationINFO))
                    {
                        ((InputEvaluationINFO)(CourseResultHelper.EvaluationDialog)).DataChanged -= new EventHandler(EvaluationDialogINFO_DataChanged);
                    }
                    else if (CourseResultHelper.EvaluationDialog.GetType() == typeof(InputEvaluationFIM))
                    {
                        ((InputEvaluationFIM)(CourseResultHelper.EvaluationDialog)).DataChanged -= new EventHandler(EvaluationDialogFIM_DataChanged);
                    }
                    else if (CourseResultHelper.EvaluationDialog.GetType() == typeof(InputEvaluationWHODAS))
                    {
                        ((InputEvaluationWHODAS)(CourseResultHelper.EvaluationDialog)).DataChanged -= new EventHandler(EvaluationDialogWHODAS_DataChanged);
                    }
                    else if (CourseResultHelper.EvaluationDialog.GetType() == typeof(InputEvaluationBI))
                    {
                        ((InputEvaluationBI)(CourseResultHelper.EvaluationDialog)).DataChanged -= new EventHandler(EvaluationDialogBI_DataChanged);
                    }

                    // 子画面の所有者をメイン画面に移す
                    CourseResultHelper.EvaluationDialog.Owner = MainWindow.myMainWindows;
                    // After the owner changes, Topmost is turned off and then on again so the
                    // dialog is stacked above the other windows once more.
                    CourseResultHelper.EvaluationDialog.Topmost = false;
                    CourseResultHelper.EvaluationDialog.Topmost = true;
                }

                // このオブジェクトへの参照を解放する
                CourseResultHelper.myCourseResult = null;
            }
            // Runs after the cleanup in every case, so a cancelled close still reaches the base
            // class unchanged.
            base.OnClosing(e);
        }

        #region 評価入力ダイアログ連携
        /// <summary>
        /// INFOくんの評価入力ダイアログ終了時
        /// ADL関連CSVの再生成
        /// PDFの再生成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void EvaluationDialogINFO_DataChanged(object sender, EventArgs e)
        {
            // myCourseResult is set to null in OnClosing, so once this screen is closed the
            // handler does nothing even if the dialog raises the event.
            if (CourseResultHelper.myCourseResult != null)
            {
                // The values are read back from the dialog's storage through its static ReadData
                // and written into this course's data before the PDF is rebuilt from the grids.
                Hashtable ht = InputEvaluationINFO.ReadData();

                WriteEvaluationINFO(ht);

                // Pending Windows Forms messages are processed before the grids are captured into
                // the PDF.
                System.Windows.Forms.Application.DoEvents();

                // The PDF time is stored into the event args, which must be a
                // Common.myCustomeEventArgs or the cast throws, so the dialog that raised the
                // event can read the export time.
                this.Dispatcher.Invoke((Action)(() =>
                {
                    ((Common.myCustomeEventArgs)e).ExportTime = CourseResultHelper.CreateCoursePDF(GetListOfGridsToPrint());
                }));

                // The PDF output control info is saved after the PDF has been created.
                // PDF_AutoSave checks this same info before it generates anything.
                CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);
            }
        }

        /// <summary>
        /// FIMの評価入力ダイアログ終了時
        /// ADL関連CSVの再生成
        /// PDFの再生成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void EvaluationDialogFIM_DataChanged(object sender, EventArgs e)
        {
            // This follows the same sequence as the INFO handler: read the FIM values, write them,
            // rebuild the PDF and save the control info, and it does nothing once this screen has
            // closed.
            if (CourseResultHelper.myCourseResult != null)
            {
                Hashtable ht = InputEvaluationFIM.ReadData();

                WriteEvaluationFIM(ht);

                System.Windows.Forms.Application.DoEvents();

                this.Dispatcher.Invoke((Action)(() =>
                {
                    ((Common.myCustomeEventArgs)e).ExportTime = CourseResultHelper.CreateCoursePDF(GetListOfGridsToPrint());
                }));

                CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);
            }
        }

        /// <summary>
        /// WHODASの評価入力ダイアログ終了時
        /// ADL関連CSVの再生成
        /// PDFの再生成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void EvaluationDialogWHODAS_DataChanged(object sender, EventArgs e)
        {
            // This follows the same sequence as the INFO handler, using the WHODAS dialog's stored
            // data.
            if (CourseResultHelper.myCourseResult != null)
            {
                Hashtable ht = InputEvaluationWHODAS.ReadData();

                WriteEvaluationWHODAS(ht);

                System.Windows.Forms.Application.DoEvents();

                this.Dispatcher.Invoke((Action)(() =>
                {
                    ((Common.myCustomeEventArgs)e).ExportTime = CourseResultHelper.CreateCoursePDF(GetListOfGridsToPrint());
                }));

                CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);
            }
        }

        /// <summary>
        /// BIの評価入力ダイアログ終了時
        /// ADL関連CSVの再生成
        /// PDFの再生成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void EvaluationDialogBI_DataChanged(object sender, EventArgs e)
        {
            // This follows the same sequence as the INFO handler, using the BI dialog's stored
            // data.
            if (CourseResultHelper.myCourseResult != null)
            {
                Hashtable ht = InputEvaluationBI.ReadData();

                WriteEvaluationBI(ht);

                System.Windows.Forms.Application.DoEvents();

                this.Dispatcher.Invoke((Action)(() =>
                {
                    ((Common.myCustomeEventArgs)e).ExportTime = CourseResultHelper.CreateCoursePDF(GetListOfGridsToPrint());
                }));

                CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);
            }
        }
        #endregion

        #region 印刷、ズーム処理
        /// <summary>
        /// ページを印刷する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            // 評価入力ダイアログが開かれていたら印刷しない
            if (CourseResultHelper.EvaluationDialog != null)
            {
                // Printing is refused while the shared dialog slot is occupied, so the printed
                // pages cannot mix saved values with values still being entered.
                AdviceMessage("入力中の内容があります。入力画面を閉じてから印刷してください。");
                return;
            }
            // Printing uses the same page list as zoom and PDF export, so the printed pages match
            // what is currently visible.
            CommonPrint(grid_controls, GetListOfGridsToPrint());
        }

        /// <summary>
        /// ページの表示サイズを変化させる。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtZoom_Click(object sender, RoutedEventArgs e)
        {
            CommonZoom(grid_controls, GetListOfGridsToPrint());
        }
        #endregion


        /// <summary>
        /// コース画面の再読込際のグラフ読み込み最適化処理はこの画面では使っていないため、フルリフレッシュさせる。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from the refresh is logged with its stack trace at Debug level and
                // then swallowed, so a failed refresh leaves this screen open as it was.
                CourseResultHelper.Refresh_ResultScreenAndScore();
            }
            catch (Exception except)
            {
                LogOut.WriteLine(except.Message + Environment.NewLine + except.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        #region 評価入力ダイアログ表示
        /// <summary>
        /// 評価入力ダイアログを開く。
        /// すでに開かれていたら、入力しているのかの旨を伝えるメッセージを表示する。
        /// 閉じられたら、自動でレポートの生成をする。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btEvaluationInfo_Click(object sender, RoutedEventArgs e)
        {
            // Each open-button method follows the same pattern: refuse if the shared slot is
            // already occupied, otherwise create the dialog, make this window its owner, subscribe
            // the DataChanged handler and show it modelessly.
            this.Dispatcher.Invoke((Action)(() =>
            {
                if (CourseResultHelper.EvaluationDialog != null)
                {
                    AdviceMessage(Message_OtherOpen);
                    return;
                }

                CourseResultHelper.EvaluationDialog = new InputEvaluationINFO();

                // Because this window becomes the owner, OnClosing must hand the dialog over to
                // the main window, or WPF would close the dialog together with this screen.
                CourseResultHelper.EvaluationDialog.Owner = this;
                ((InputEvaluationINFO)(CourseResultHelper.EvaluationDialog)).DataChanged += new EventHandler(EvaluationDialogINFO_DataChanged);
                CourseResultHelper.EvaluationDialog.Show();
            }));
        }

        /// <summary>
        /// 評価入力ダイアログを開く。
        /// すでに開かれていたら、入力しているのかの旨を伝えるメッセージを表示する。
        /// 閉じられたら、自動でレポートの生成をする。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btEvaluationFim_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                if (CourseResultHelper.EvaluationDialog != null)
                {
                    AdviceMessage(Message_OtherOpen);
                    return;
                }

                // The FIM dialog is the only one given a value from this screen: the walking score
                // computed from the displayed results.
                CourseResultHelper.EvaluationDialog = new InputEvaluationFIM(Get_Walk_Score());

                CourseResultHelper.EvaluationDialog.Owner = this;
                ((InputEvaluationFIM)(CourseResultHelper.EvaluationDialog)).DataChanged += new EventHandler(EvaluationDialogFIM_DataChanged);
                CourseResultHelper.EvaluationDialog.Show();
            }));
        }


        /// <summary>
        /// 評価入力ダイアログを開く。
        /// すでに開かれていたら、入力しているのかの旨を伝えるメッセージを表示する。
        /// 閉じられたら、自動でレポートの生成をする。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btEvaluationWhodas_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                if (CourseResultHelper.EvaluationDialog != null)
                {
                    AdviceMessage(Message_OtherOpen);
                    return;
                }

                CourseResultHelper.EvaluationDialog = new InputEvaluationWHODAS();

                CourseResultHelper.EvaluationDialog.Owner = this;
                ((InputEvaluationWHODAS)(CourseResultHelper.EvaluationDialog)).DataChanged += new EventHandler(EvaluationDialogWHODAS_DataChanged);
                CourseResultHelper.EvaluationDialog.Show();
            }));
        }


        /// <summary>
        /// 評価入力ダイアログを開く。
        /// すでに開かれていたら、入力しているのかの旨を伝えるメッセージを表示する。
        /// 閉じられたら、自動でレポートの生成をする。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btEvaluationBi_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                if (CourseResultHelper.EvaluationDialog != null)
                {
                    AdviceMessage(Message_OtherOpen);
                    return;
                }

                // The dialog is stored in the shared slot before it is shown, so a second click
                // made while it is open gets the Message_OtherOpen warning.
                CourseResultHelper.EvaluationDialog = new InputEvaluationBI();

                CourseResultHelper.EvaluationDialog.Owner = this;
                ((InputEvaluationBI)(CourseResultHelper.EvaluationDialog)).DataChanged += new EventHandler(EvaluationDialogBI_DataChanged);
                CourseResultHelper.EvaluationDialog.Show();
            }));
        }
        #endregion


        #region CSV出力処理
        /// <summary>
        /// csvの出力ボタンを押すと、このコースの結果CSVデータをcourseディレクトリ下に格納する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btExportCSV_Click(object sender, RoutedEventArgs e)
        {
            string title = "注意❕";
            string message = "自動出力したデータを再度出力します。" + Environment.NewLine + "出力してもよろしいですか？";
            AlertDialog alertDialog = new AlertDialog(title, message, AlertDialog.typeButton.CANCEL_OK);
            alertDialog.Owner = this;
            alertDialog.ShowDialog();
            // Cancel stops the whole export, so no file is regenerated or rewritten.
            if (alertDialog.CancelPressed)
            {
                return;
            }

            // 肘、膝、股関節データCSV見つからなければ生成する
            if (!DRABEVEL.Lib.CSV2_Generate.CheckIfExistDataCSV2(CourseResultHelper.GetCourseFolderPath))
            {
                // The per-joint CSV files are generated only when CheckIfExistDataCSV2 reports
                // they are missing, so existing files are not rebuilt.
                DRABEVEL.Lib.CSV2_Generate.GenerateAllCSV2(CourseResultHelper.GetCourseFolderPath);
            }

            DRABEVEL.Lib.CSV_Output.CSV2_Save(CourseResultHelper.GetCourseFolderPath, true);

            // CSVデータ出力
            DateTime exportTime = CourseResultHelper.CreateCoursePDF(GetListOfGridsToPrint());
            string filepath = Common.Get_CsvFilePath("Evaluation_INFO.csv");
            // Each evaluation CSV is looked up by its fixed file name and passed on with its tag
            // together with the shared export time.
            CourseResultHelper.AutoOutput_ReportCsv(filepath, "INFO", exportTime);

            filepath = Common.Get_CsvFilePath("Evaluation_FIM.csv");
            CourseResultHelper.AutoOutput_ReportCsv(filepath, "FIM", exportTime);

            filepath = Common.Get_CsvFilePath("Evaluation_WHODAS.csv");
            CourseResultHelper.AutoOutput_ReportCsv(filepath, "WHODAS", exportTime);

            filepath = Common.Get_CsvFilePath("Evaluation_BI.csv");
            CourseResultHelper.AutoOutput_ReportCsv(filepath, "BI", exportTime);

            // レポート1をCSVデータ出力
            SaveData_Csv(exportTime);
            
            // The method waits half a second before focus is handed back to the main window.
            Thread.Sleep(500);
            MainWindow.myMainWindows.Focus();
        }

        /// <summary>
        /// メッセージを表示する
        /// </summary>
        /// <param name="message">メッセージ</param>
        private void AdviceMessage(string message)
        {
            string title = "注意";
            // The dialog is modal, so the calling handler stops here until the user presses OK.
            AlertDialog alertDialog = new AlertDialog(title, message, AlertDialog.typeButton.OK);
            alertDialog.ShowDialog();
        }

        /// <summary>
        /// 印刷する対象のオブジェクトを返す
        /// </summary>
        /// <returns></returns>
        private List<System.Windows.Media.Visual> GetListOfGridsToPrint()
        {
            // The list order is the page order passed to print, zoom and PDF creation. It holds
            // the five fixed pages, then FIM (one page), WHODAS (two pages) and BI (two pages),
            // each added only when its first grid is visible, so the list has between 5 and 10
            // entries.
            var result = new List<System.Windows.Media.Visual>()
            {
                gridToPrint_1
                , gridToPrint_2
                , gridToPrint_3
                , gridToPrint_Score
                , gridToPrint_PatientInfo
            };

            if(gridToPrint_FIM.Visibility == Visibility.Visible)
            {
                 result.Add(gridToPrint_FIM);
            }
            if(gridToPrint_WhoDas_1.Visibility == Visibility.Visible)
            {
                result.Add(gridToPrint_WhoDas_1);
                // The second WHODAS and BI pages are added together with the first, based only on
                // the first page's visibility.
                result.Add(gridToPrint_WhoDas_2);
            }
            if(gridToPrint_BI_1.Visibility == Visibility.Visible)
            {
                result.Add(gridToPrint_BI_1);
                result.Add(gridToPrint_BI_2);
            }
            return result;
        }

        /// <summary>
        /// PDFを自動出力する
        /// </summary>
        private void PDF_AutoSave()
        {
            // When the control-info check fails, no PDF or CSV is produced and the control info is
            // not saved again.
            if (!CourseResultHelper.Check_PdfOutputControlInfo(_folderCoursePath_Content))
            {
                return;
            }

            // The PDF and the report CSV are built inside the UI-thread invoke because both read
            // the grids and their text blocks.
            this.Dispatcher.Invoke((Action)(() =>
            {
                DateTime exportTime = CourseResultHelper.CreateCoursePDF(GetListOfGridsToPrint());
                SaveData_Csv(exportTime);
            }));

            // The control info is saved after the PDF is produced, which is the same order the
            // evaluation handlers use.
            CourseResultHelper.Save_PdfOutputControlInfo(_folderCoursePath_Content);
        }


        /// <summary>
        /// レポートの結果CSVデータを出力する
        /// </summary>
        /// <param name="exportTime">出力日時</param>
        private void SaveData_Csv(DateTime exportTime)
        {
            //　データ保存処理
            string filepath = Common.Get_CsvFilePath("Evaluation_REPORT.csv");

            // Each row has three columns, DataID, DataName and DataValue, and there are 26 data
            // rows after the header. The values are taken from the texts shown on the screen, so
            // the screen must already be filled.
            using (CsvFileWriter writer = new CsvFileWriter(filepath))
            {
                // ヘッダ行を保存
                CsvRow header = new CsvRow();
                header.Add("DataID");
                header.Add("DataName");
                header.Add("DataValue");
                writer.WriteRow(header);

                // Signed angles are written through Convert_DirectionText_To_Sign, so a 左 or 後
                // prefix becomes a minus sign and the "＿" placeholder becomes an empty value.
                Common.WriteLineInfo(writer, "座位_1", "体幹左右角度", Convert_DirectionText_To_Sign(txt_WheelchairSittingPosture_1.Text));
                Common.WriteLineInfo(writer, "座位_2", "体幹前後角度", Convert_DirectionText_To_Sign(txt_WheelchairSittingPosture_2.Text));
                // "+ ＿" is the empty placeholder and is written as "". Any other text has its
                // whitespace and '+' removed, so "+ 12.3" becomes "12.3", while a '-' is kept.
                Common.WriteLineInfo(writer, "上肢_1", "手高さ左手", txt_UpperLimb_left.Text == "+ ＿" ? "" : new string(txt_UpperLimb_left.Text.Where(c => !Char.IsWhiteSpace(c) && c != '+').ToArray()));
                Common.WriteLineInfo(writer, "上肢_2", "手高さ右手",  txt_UpperLimb_right.Text == "+ ＿" ? "" : new string(txt_UpperLimb_right.Text.Where(c => !Char.IsWhiteSpace(c) && c != '+').ToArray()));
                Common.WriteLineInfo(writer, "座位前方リーチ_1", "体幹左右角度", Convert_DirectionText_To_Sign(txt_SitReach_1.Text));
                Common.WriteLineInfo(writer, "座位前方リーチ_2", "体幹前後角度", Convert_DirectionText_To_Sign(txt_SitReach_2.Text));
                Common.WriteLineInfo(writer, "座位下方リーチ_1", "体幹左右角度（左）", Convert_DirectionText_To_Sign(txt_SitReach_Left.Text));
                Common.WriteLineInfo(writer, "座位下方リーチ_2", "体幹左右角度（右）", Convert_DirectionText_To_Sign(txt_SitReach_right.Text));                
                Common.WriteLineInfo(writer, "立位_1", "体幹左右角度", Convert_DirectionText_To_Sign(txt_StandingPosture_1.Text));
                Common.WriteLineInfo(writer, "立位_2", "体幹前後角度", Convert_DirectionText_To_Sign(txt_StandingPosture_2.Text));
                Common.WriteLineInfo(writer, "立位前方リーチ_1", "体幹左右角度", Convert_DirectionText_To_Sign(txt_StandReach_1.Text));
                Common.WriteLineInfo(writer, "立位前方リーチ_2", "体幹前後角度", Convert_DirectionText_To_Sign(txt_StandReach_2.Text));
                Common.WriteLineInfo(writer, "立位下方リーチ_1", "体幹左右角度（左）", Convert_DirectionText_To_Sign(txt_StandReach_Left.Text));
                Common.WriteLineInfo(writer, "立位下方リーチ_2", "体幹左右角度（右）", Convert_DirectionText_To_Sign(txt_StandReach_right.Text));
                // The squat knee values are written unchanged unless they hold the "＿"
                // placeholder, which is written as an empty value.
                Common.WriteLineInfo(writer, "スクワット_1", "膝関節屈曲左足", txt_SitDown_1.Text == "＿" ? "" : txt_SitDown_1.Text);
                Common.WriteLineInfo(writer, "スクワット_2", "膝関節屈曲右足", txt_SitDown_2.Text == "＿" ? "" : txt_SitDown_2.Text);
                // "ー" marks a missing value. Otherwise the unit is stripped, so "0.55m" becomes
                // "0.55" and, on the next line, "45.0m/min" becomes "45.0".
                Common.WriteLineInfo(writer, "歩行動作_1", "平均歩幅", txt_2019Main_Average_StrideLength.Text == "ー" ? "" : txt_2019Main_Average_StrideLength.Text.Replace("m", ""));
                Common.WriteLineInfo(writer, "歩行動作_2", "平均速度", txt_2019Main_Average_Speed.Text == "ー" ? "" : txt_2019Main_Average_Speed.Text.Replace("m/min", ""));
                // The scores are recomputed from the displayed texts when the file is written, so
                // they match what the page shows at that moment.
                Common.WriteLineInfo(writer, "スコア_1", "歩行", Get_Walk_Score().ToString());
                Common.WriteLineInfo(writer, "スコア_2", "座位前方リーチ", Get_FrontReach_Score(txt_SitReach_2.Text).ToString());
                Common.WriteLineInfo(writer, "スコア_3", "立位前方リーチ", Get_FrontReach_Score(txt_StandReach_2.Text).ToString());
                Common.WriteLineInfo(writer, "スコア_4", "座位下方リーチ（左）", Get_SideReach_Score(txt_SitReach_Left.Text, DRABEVEL.Measure.Side.Left).ToString());
                Common.WriteLineInfo(writer, "スコア_5", "座位下方リーチ（右）", Get_SideReach_Score(txt_SitReach_right.Text, DRABEVEL.Measure.Side.Right).ToString());
                Common.WriteLineInfo(writer, "スコア_6", "立位下方リーチ（左）", Get_SideReach_Score(txt_StandReach_Left.Text, DRABEVEL.Measure.Side.Left).ToString());
                Common.WriteLineInfo(writer, "スコア_7", "立位下方リーチ（右）", Get_SideReach_Score(txt_StandReach_right.Text, DRABEVEL.Measure.Side.Right).ToString());
                Common.WriteLineInfo(writer, "スコア_8", "スクワット", Get_Squat_Score().ToString());
                writer.Close();
            }


            // This is called after the using block, so the writer has been disposed and the file
            // completely written before the helper uses it.
            CourseResultHelper.AutoOutput_ReportCsv(filepath, "REPORT", exportTime);
        }

        /// <summary>
        /// この画面で表示している形式から符号だけに直す処理
        /// 例：左 10.0°　→　-10.0
        /// 例：後 10.0°　→　-10.0
        /// 例：右 10.0°　→　10.0
        /// 例：前 10.0°　→　10.0
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string Convert_DirectionText_To_Sign(string text)
        {
            try
            {
                // The first character is the direction or a placeholder. "＿" gives "", a leading
                // "0" gives just "0", and 左 or 後 become a leading minus. Any other first character
                // is dropped with no sign, and the rest of the text is kept as it stands, so
                // "前12.5" becomes "12.5" and "左12.5" becomes "-12.5".
                string result = text.Substring(0, 1);
                if (result == "＿")
                {
                    return "";
                }
                if (result == "0")
                {
                    return result;
                }
                string sign = (result == "左" || result == "後") ? "-" : "";
                return sign + text.Substring(1);
            }
            catch(Exception except)
            {
                // Empty or null text makes Substring throw. The exception is logged and the value
                // is written to the CSV as empty rather than stopping the export.
                LogOut.Write(except, LogOut.LogLevel.Normal);
                return ""; 
            }
        }


        /// <summary>
        /// 記録されているコースバージョンが現在の画面バージョンと一致するかを検証する
        /// </summary>
        /// <returns>一致する true: 一致する false: 一致しない</returns>
        bool VersionCheck()
        {
            bool close_course;
            // Only recorded version 1 is treated as incompatible; any other version returns true
            // at once. For version 1, close_course starts as true and is cleared only by an
            // approved and successful conversion.
            if (CourseResultHelper.RecordedCourseInfo.InfoXml.Version == 1)
            {
                close_course = true;

                // The dialogs run synchronously on the application dispatcher, so close_course has
                // its final value before it is tested below.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    string title = "注意❕";
                    string message = "この計測データはインストールされているコースと互換性がないため開けません。" + Environment.NewLine + "現在のコースで開くためにはデータの変換が必要です。データを変換しますか？";
                    AlertDialog alertDialogAlert = new AlertDialog(title, message, AlertDialog.typeButton.CANCEL_OK);
                    alertDialogAlert.ShowDialog();
                    if (alertDialogAlert.OkPressed)
                    {
                        string message2 = "実行後はデータを元に戻すことはできません。（古いコースで開くことができなくなります。）" + Environment.NewLine + "本当にデータを変換しますか？";
                        AlertDialog alertDialogAlert2 = new AlertDialog(title, message2, AlertDialog.typeButton.CANCEL_OK);
                        alertDialogAlert2.ShowDialog();
                        // Two separate OK confirmations are required before UpgradeDataVersion
                        // runs, and cancelling either one keeps the screen closing.
                        if (alertDialogAlert2.OkPressed)
                        {
                            // 承認されたらデータの変換処理を行う
                            if (UpgradeDataVersion())
                            {
                                // 変換成功
                                close_course = false;
                            }
                        }
                    }
                }));

                if (close_course)
                {
                    // This is called when the data stays unconverted, just before returning false
                    // so Window_Loaded skips filling the screen.
                    WorkSpace.workSpace_View_Menu1.Force_SendChangeToRealTime(false);

                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
