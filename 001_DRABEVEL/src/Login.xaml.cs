/*
 * Drives the application's start page: it fills the language list and the version and user labels,
 * and shows either the normal start controls or, when TAKCooperation is enabled, a credential
 * login panel. It also opens an optional QR help window on a second monitor. While the page is
 * loaded it listens to QR_Reader_Helper scans and turns the scanned text into a subject ID that
 * opens the Patient page. Handlers that open modal tools remove that listener and add it back in a
 * finally block, so a scan cannot navigate away underneath a dialog. Two export routines walk
 * every subject's test folders on a worker thread, keep only tests whose comment carries a tag,
 * and write CSV files. Meanwhile the UI thread sits in a modal wait dialog, which the worker
 * closes through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Threading.Tasks;
using DRABEVEL;
using DRABEVEL.Lib;
using System.Text.RegularExpressions;
using System.IO;
using System.Threading;

namespace DRABEVEL
{
    /// <summary>
    /// ログインページ
    /// </summary>
    public partial class Login : Page
    {
        /// <summary>
        /// Help window shown on the sub monitor; it stays null on a single display, is created at
        /// most once per load, and is closed and nulled again in Page_Unloaded.
        /// </summary>
        private Login_QRCodeReadHelp login_QRCodeReadHelp;

        public Login()
        {
            InitializeComponent();

            // Runs right after InitializeComponent so the named controls below already exist when
            // the binding and visibility changes touch them.
            MainWindow.ChargeDataBinding(this);

            // In cooperation mode the logo, user box, start and setting grids are collapsed and
            // only the ID/password panel is shown, so entry goes through BtnLogin_Click instead of
            // the start button or a QR scan.
            if (TAKCooperation.IsEnabled)
            {
                logoImage.Visibility = Visibility.Collapsed;
                vbxUser.Visibility = Visibility.Collapsed;
                grdStart.Visibility = Visibility.Collapsed;
                grdSetting.Visibility = Visibility.Collapsed;
                grdTakLogin.Visibility = Visibility.Visible;
                FocusManager.SetFocusedElement(this, txtLoginID);
            }
            // The order of these items is the index contract used by Page_Loaded and
            // cbxLanguage_SelectionChanged: 0 Japanese, 1 English, 2 Spanish, 3 German, 4 Chinese.
            cbxLanguage.Items.Add("日本語");
            cbxLanguage.Items.Add("English");
            cbxLanguage.Items.Add("Español");
            cbxLanguage.Items.Add("Deutsch");
            cbxLanguage.Items.Add("中文");

            // バージョン
            System.Version version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            txtVersion.Text = "Ver. " + version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString() + "." + version.MinorRevision.ToString();

            // ユーザー
            txtUser.Text = System.Environment.UserName;

            // The special title is fixed here rather than taken from settings, and its grid is
            // made visible in every mode.
            txtSpecialTitle.Text = "VIEWER";

            grdSpecialTitle.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs every time the page is shown again (for example after navigating back), so each
        /// step here must tolerate repetition; the QR subscription added below is matched by the
        /// removal in Page_Unloaded.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            //===================================================
            // ログ
            //===================================================
            LogOut.WriteLine("スタート画面-ユーザー：" + System.Environment.UserName + "\u3000－\u3000Login.Page_Loaded()", LogOut.LogLevel.Normal);

            // A subject opened from a QR code sets this; back at the start it is off again.
            MainWindow.QRCode_Used = false;

            //===================================================
            // 言語選択
            //===================================================
            if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ja")
            {
                // Setting SelectedIndex raises cbxLanguage_SelectionChanged, which applies the
                // language and saves the setting, so loading the page always re-applies and
                // persists the culture-derived choice.
                cbxLanguage.SelectedIndex = 0;
            }
            else if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "en")
            {
                cbxLanguage.SelectedIndex = 1;
            }
            else if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "es")
            {
                cbxLanguage.SelectedIndex = 2;
            }
            else if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "de")
            {
                cbxLanguage.SelectedIndex = 3;
            }
            else if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "zh")
            {
                cbxLanguage.SelectedIndex = 4;
            }
            else
            {
                // Any culture not in the list, for example "fr", falls back to English at index 1.
                cbxLanguage.SelectedIndex = 1;
            }

            //===================================================
            // Kinect
            //===================================================
            MainWindow.MyKinectDrive.Open(false);   // カメラ位置のセットアップ中にKinectがオフラインになるため起動しておく、強制的な起動。

            // 2画面の場合、QRCode読み込みのヘルプ画面をサブモニタに表示
            if (SubScreen_Helper.IsMultiDisplay == true && login_QRCodeReadHelp == null)
            {
                // Placed by hand at the top-left of the sub monitor's working area;
                // WindowStartupLocation.Manual makes the window use these Top/Left values instead
                // of centering.
                login_QRCodeReadHelp = new Login_QRCodeReadHelp();
                var workingArea = SubScreen_Helper.Get_SubMonitor.WorkingArea;
                login_QRCodeReadHelp.Top = workingArea.Top;
                login_QRCodeReadHelp.Left = workingArea.Left;
                login_QRCodeReadHelp.WindowStartupLocation = WindowStartupLocation.Manual;
                login_QRCodeReadHelp.Show();
            }

            // イベント識別IDの入力 (Event_Name is "" until the dialog has been answered once; Skip leaves it null)
            if (MainWindow.Event_Name == "")
            {
                // Modal, so txt_EventName below is filled only after the dialog is answered.
                new EventID_Dialog() { Owner = MainWindow.myMainWindows }.ShowDialog();
            }
            // A null Event_Name simply shows an empty text block.
            txt_EventName.Text = MainWindow.Event_Name;

            // Subscribed only after the event dialog has closed, so no scan can open a subject
            // while that dialog is still up.
            Lib.QR_Reader_Helper.Send_QRreadedTextEvent += QR_Reader_Helper_Send_QRreadedTextEvent;

            if (TAKCooperation.IsEnabled)
            {
                // Runs on the thread pool so that Page_Loaded returns and the page renders while
                // the cooperation system works.
                Task.Run(() =>
                {
                    TAKCooperation.ExecCooperationSystem();
                });
            }
        }

        /// <summary>
        /// QRCode読み込み
        /// </summary>
        /// <param name="text"></param>
        private void QR_Reader_Helper_Send_QRreadedTextEvent(string text)
        {
            // In cooperation mode scans are ignored, which keeps credential login as the only way
            // to a subject.
            if (TAKCooperation.IsEnabled)
            {
                return;
            }
            LogOut.WriteLine("スタート画面-QRCode 被験者\u3000" + text + "－\u3000Login.QR_Reader_Helper_Send_QRreadedTextEvent()", LogOut.LogLevel.Normal);
            try
            {
                string id = "";
                // Comma form: "AKIRA,1,P01" splits into ["AKIRA","1","P01"] and gives id "P01";
                // with any other version field the id stays "" and Patient is still opened with
                // it.
                if (text.StartsWith("AKIRA"))
                {
                    string[] split_QR = text.Split(',');
                    string ver = split_QR[1];

                    if (ver == "1")
                    {
                        id = split_QR[2];
                    }
                }
                else
                {
                    // Slash form takes the segment before the last non-empty one: "s/h/P01/x"
                    // gives [s,h,P01,x] and picks index 2, "P01"; with a trailing slash
                    // "s/h/P01/x/" the last element is "" and index length-3 = 2 again picks
                    // "P01".
                    string[] datas = text.Split('/');
                    id = datas[datas.Length - 1] == "" ? datas[datas.Length - 3] : datas[datas.Length - 2];
                }
                // Unsubscribing before navigating stops a second scan from pushing another Patient
                // page; if splitting throws first, the handler stays subscribed and the empty
                // catch keeps the page where it is.
                Lib.QR_Reader_Helper.Send_QRreadedTextEvent -= QR_Reader_Helper_Send_QRreadedTextEvent;
                NavigationService.Navigate(new Patient(id));
            }
            catch { }
        }

        /// <summary>
        /// Shared entry to the subject page: used by the start button and, after a successful
        /// credential check, by BtnLogin_Click.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            LogOut.WriteLine("スタート画面-スタートボタンをクリック\u3000－\u3000Login.Button_Click()", LogOut.LogLevel.Normal);

            // Navigation happens only when the subject data folder can be set up; otherwise the
            // localized error texts are logged and shown in a modal alert.
            if (DRABEVEL.HpgSettings.setAkiraSubjectFolder())
            {
                NavigationService.Navigate(new Patient());
            }
            else
            {
                string title = Application.Current.TryFindResource("GenericError_Title").ToString();
                string text = Application.Current.TryFindResource("Login_Error_DataFolderNotFind").ToString();
                LogOut.WriteLine(title + ": " + text, LogOut.LogLevel.Normal);
                new AlertDialog(title, text, AlertDialog.typeButton.OK, true).ShowDialog();
            }
        }

        /// <summary>
        /// Maps the combo index back to the App language switch using the order from the
        /// constructor, then stores the resulting two-letter culture name in MainWindow.language
        /// before saving settings.
        /// </summary>
        private void cbxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxLanguage.SelectedIndex == 0) App.LanguageJapanese();
            if (cbxLanguage.SelectedIndex == 1) App.LanguageEnglish();
            if (cbxLanguage.SelectedIndex == 2) App.LanguageSpanish();
            if (cbxLanguage.SelectedIndex == 3) App.LanguageGerman();
            if (cbxLanguage.SelectedIndex == 4) App.LanguageChinese();

            cbxLanguage.Text = cbxLanguage.SelectedItem.ToString();

            // Read from the current culture after the App call, so it holds whatever culture that
            // call leaves in place.
            MainWindow.language = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

            DRABEVEL.HpgSettings.SaveSetting();
        }

        private void btShutdown_Click(object sender, RoutedEventArgs e)
        {
            LogOut.WriteLine("スタート画面-終了ボタンをクリック\u3000－\u3000Login.btShutdown_Click()", LogOut.LogLevel.Normal);

            CloseDialog cd = new CloseDialog();
            cd.Owner = MainWindow.myMainWindows;
            // Show rather than ShowDialog, so the start page is not blocked while the close dialog
            // is open.
            cd.Show();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SettingDocumentFolder setdf = new SettingDocumentFolder();
            setdf.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Modal and without an Owner; it is centered on the screen instead of on the main
            // window.
            setdf.ShowDialog();
        }

        /// <summary>
        /// Undoes what Page_Loaded set up, so a page that is loaded again does not end up with two
        /// QR handlers or a second help window.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            Lib.QR_Reader_Helper.Send_QRreadedTextEvent -= QR_Reader_Helper_Send_QRreadedTextEvent;

            if (login_QRCodeReadHelp != null)
            {
                login_QRCodeReadHelp.Close();
                login_QRCodeReadHelp = null;
            }
        }

        private void btn_uploadData_Click(object sender, RoutedEventArgs e)
        {
            // QRCode読み込みを一時的に止める
            Lib.QR_Reader_Helper.Send_QRreadedTextEvent -= QR_Reader_Helper_Send_QRreadedTextEvent;
            try
            {
                // Scans are suspended for the whole time this modal dialog is open; the finally
                // block restores the handler even if the dialog throws.
                ShosabiFileUploadSelectionDialog dialog = new ShosabiFileUploadSelectionDialog();
                dialog.Owner = MainWindow.myMainWindows;
                dialog.ShowDialog();
            }
            finally
            {
                Lib.QR_Reader_Helper.Send_QRreadedTextEvent += QR_Reader_Helper_Send_QRreadedTextEvent;
            }
        }

        private void Btn_自動終了設定画面(object sender, RoutedEventArgs e)
        {
            DRABEVEL.Measure.所作美RangeOfMotion.所作美RangeOfMotion自動終了設定 setting = new DRABEVEL.Measure.所作美RangeOfMotion.所作美RangeOfMotion自動終了設定();
            setting.Owner = MainWindow.myMainWindows;
            setting.ShowDialog();
        }

        private void btnCalibration_Click(object sender, RoutedEventArgs e)
        {
            // QRCode読み込みを一時的に止める
            Lib.QR_Reader_Helper.Send_QRreadedTextEvent -= QR_Reader_Helper_Send_QRreadedTextEvent;
            try
            {
                if(login_QRCodeReadHelp != null)
                {
                    // The sub-monitor help window switches to its calibration view only for the
                    // duration of the modal calibration dialog.
                    login_QRCodeReadHelp.ShowCalibrationContainer();
                }

                ShosabiCalibrationDialog fd = new ShosabiCalibrationDialog();
                fd.ShowDialog();
                if (login_QRCodeReadHelp != null)
                {
                    login_QRCodeReadHelp.HideCalibrationContainer();
                }
            }
            finally
            {
                Lib.QR_Reader_Helper.Send_QRreadedTextEvent += QR_Reader_Helper_Send_QRreadedTextEvent;
            }
        }

        /// <summary>
        /// Writes score.csv and measured_value.csv into the document folder from a worker thread;
        /// the UI thread blocks in wd.ShowDialog below until the worker's finally closes it.
        /// </summary>
        private void Btn_データ抽出(object sender, RoutedEventArgs e)
        {
            WaitDialog wd = new WaitDialog(false);

            // QRCode読み込みを一時的に止める
            Lib.QR_Reader_Helper.Send_QRreadedTextEvent -= QR_Reader_Helper_Send_QRreadedTextEvent;

            // 起動
            Thread _thread = new Thread(delegate ()
            {
                try
                {
                    // score.csv rows are code, test date, score key, score; measured_value.csv
                    // rows are code, test date, group key, item key, value.
                    string path_csv_score = System.IO.Path.Combine(HpgSettings.HpgDocumentFolder, "score.csv");
                    string path_csv_measured_value = System.IO.Path.Combine(HpgSettings.HpgDocumentFolder, "measured_value.csv");
                    if (File.Exists(path_csv_score))
                    {
                        File.Delete(path_csv_score);
                    }
                    if (File.Exists(path_csv_score))
                    {
                        File.Delete(path_csv_score);
                    }
                    using (CsvFileWriter cfw_score = new CsvFileWriter(path_csv_score))
                    {
                        using (CsvFileWriter cfw_measured_value = new CsvFileWriter(path_csv_measured_value))
                        {
                            // Only top-level folders count as subjects; the folder name is used as
                            // the patient code, and folders without HpgPatient.xml or without a
                            // loadable model are skipped.
                            string[] patientFolders = Directory.GetDirectories(HpgSettings.HpgPatientFolder, "*", System.IO.SearchOption.TopDirectoryOnly);
                            foreach (string patientFolder in patientFolders)
                            {
                                if (File.Exists(Path.Combine(patientFolder, "HpgPatient.xml")))
                                {
                                    PatientModel 現時点の被験者 = PatientModel.LoadByPatientCode(Path.GetFileName(patientFolder));
                                    if (現時点の被験者 != null)
                                    {
                                        string[] testFolders = Directory.GetDirectories(Path.Combine(patientFolder, "Test"), "*", System.IO.SearchOption.TopDirectoryOnly);
                                        foreach (string testFolder in testFolders)
                                        {
                                            string path_comment = Path.Combine(testFolder, "Comment.txt");
                                            if (File.Exists(path_comment))
                                            {
                                                bool isOK = false;
                                                using (TextReader tr = new StreamReader(path_comment))
                                                {
                                                    // Only tests whose Comment.txt begins with the tag
                                                    // literal are exported; any other test folder is
                                                    // skipped by the continue below.
                                                    if (tr.ReadToEnd().StartsWith("[肩関節可動域測定会]"))
                                                    {
                                                        isOK = true;
                                                    }
                                                }
                                                if (isOK == false)
                                                {
                                                    continue;
                                                }
                                                // Keeps the first three dash-separated parts of the
                                                // test folder name, so "A-B-C-D" becomes "A-B-C"; a
                                                // name with fewer than three parts throws and ends
                                                // the whole export in the catch below.
                                                string[] splitTestDateString = Path.GetFileName(testFolder).Split(new char[] { '-' });
                                                string testDateString = splitTestDateString[0] + "-" + splitTestDateString[1] + "-" + splitTestDateString[2];

                                                string[] exeDataFolders = Directory.GetDirectories(testFolder);
                                                // Each subfolder of the test holds one exercise's
                                                // data; the map groups measured values by exercise
                                                // key and then by item key.
                                                IDictionary<string, IDictionary<string, double>> measureValueMap = DRABEVEL.CourseResult.CourseResult_所作美ROM_Helper.GetMeasureValueMap(exeDataFolders);
                                                IDictionary<string, int> scoreMap = DRABEVEL.CourseResult.CourseResult_所作美ROM_Helper.GetDefaultScoreMap();
                                                // Scores start from the default map and are filled
                                                // in place from the measured values and the score
                                                // settings folder, so scoreMap is read only after
                                                // this call.
                                                DRABEVEL.CourseResult.CourseResult_所作美ROM_Helper.CalculateScore(scoreMap, measureValueMap, Path.Combine(HpgSettings.HpgExecuteFolder, "Setting_CalculateScore"), true);

                                                // One row object is reused; Clear before each write
                                                // stops fields from the previous row from leaking
                                                // into the next.
                                                CsvRow row = new CsvRow();
                                                foreach (KeyValuePair<string, int> pair in scoreMap)
                                                {
                                                    row.Clear();
                                                    row.Add(現時点の被験者.Code);
                                                    row.Add(testDateString);
                                                    row.Add(pair.Key);
                                                    row.Add(pair.Value.ToString());
                                                    cfw_score.WriteRow(row);
                                                }

                                                foreach (KeyValuePair<string, IDictionary<string, double>> mmPair in measureValueMap)
                                                {
                                                    foreach(KeyValuePair<string, double> vPair in mmPair.Value)
                                                    {
                                                        row.Clear();
                                                        row.Add(現時点の被験者.Code);
                                                        row.Add(testDateString);
                                                        row.Add(mmPair.Key);
                                                        row.Add(vPair.Key);
                                                        row.Add(vPair.Value.ToString());
                                                        cfw_measured_value.WriteRow(row);
                                                    }
                                                }
                                            }
                                            System.Windows.Forms.Application.DoEvents();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception aborts the rest of the export; the using blocks have already
                    // disposed both writers, so the rows written up to that point stay in the
                    // files.
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                    Dispatcher.Invoke(new Action(() =>
                    {
                        new AlertDialog("ERROR", "エラーが発生しました。ログを確認してください。", AlertDialog.typeButton.OK, true).ShowDialog();
                    }));
                }
                finally
                {
                    // WPF windows have thread affinity, so closing the wait dialog and restoring
                    // the QR handler must run on the UI thread through Dispatcher.Invoke.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        wd.Close();
                        // wd is nulled only inside this dispatched block, which runs on the UI
                        // thread after this method has started the thread and reached the check
                        // below.
                        wd = null;

                        // QRCode読み込みを再開する
                        Lib.QR_Reader_Helper.Send_QRreadedTextEvent += QR_Reader_Helper_Send_QRreadedTextEvent;

                    }));
                }
            });
            _thread.Start();
            if (wd != null)
            {
                wd.ShowDialog();
            }
        }

        /// <summary>
        /// Same walk and tag filter as Btn_データ抽出, but writes one breakdown.csv; the breakdown
        /// helper gets the writer, patient code and test date and writes its own rows while
        /// calculating.
        /// </summary>
        private void Btn_データ抽出_2()
        {
            WaitDialog wd = new WaitDialog(false);

            // QRCode読み込みを一時的に止める
            Lib.QR_Reader_Helper.Send_QRreadedTextEvent -= QR_Reader_Helper_Send_QRreadedTextEvent;

            // 起動
            Thread _thread = new Thread(delegate ()
            {

                try
                {
                    // Only the previous breakdown.csv is removed; the new one is created by the
                    // writer below.
                    string path_csv = System.IO.Path.Combine(HpgSettings.HpgDocumentFolder, "breakdown.csv");
                    if (File.Exists(path_csv))
                    {
                        File.Delete(path_csv);
                    }
                    using (CsvFileWriter cfw = new CsvFileWriter(path_csv))
                    {
                        string[] patientFolders = Directory.GetDirectories(HpgSettings.HpgPatientFolder, "*", System.IO.SearchOption.TopDirectoryOnly);
                        foreach (string patientFolder in patientFolders)
                        {
                            if (File.Exists(Path.Combine(patientFolder, "HpgPatient.xml")))
                            {
                                PatientModel 現時点の被験者 = PatientModel.LoadByPatientCode(Path.GetFileName(patientFolder));
                                if (現時点の被験者 != null)
                                {
                                    string[] testFolders = Directory.GetDirectories(Path.Combine(patientFolder, "Test"), "*", System.IO.SearchOption.TopDirectoryOnly);
                                    foreach (string testFolder in testFolders)
                                    {
                                        string path_comment = Path.Combine(testFolder, "Comment.txt");
                                        if (File.Exists(path_comment))
                                        {
                                            bool isOK = false;
                                            using (TextReader tr = new StreamReader(path_comment))
                                            {
                                                if (tr.ReadToEnd().StartsWith("[肩関節可動域測定会]"))
                                                {
                                                    isOK = true;
                                                }
                                            }
                                            if (isOK == false)
                                            {
                                                continue;
                                            }
                                            string[] splitTestDateString = Path.GetFileName(testFolder).Split(new char[] { '-' });
                                            string testDateString = splitTestDateString[0] + "-" + splitTestDateString[1] + "-" + splitTestDateString[2];

                                            string[] exeDataFolders = Directory.GetDirectories(testFolder);
                                            IDictionary<string, IDictionary<string, double>> measureValueMap = DRABEVEL.CourseResult.CourseResult_所作美ROM_Helper.GetMeasureValueMap(exeDataFolders);
                                            IDictionary<string, int> scoreMap = DRABEVEL.CourseResult.CourseResult_所作美ROM_Helper.GetDefaultScoreMap();
                                            // Unlike the score export, no rows are built here; all
                                            // output for this test comes from inside
                                            // CalculateScoreForBreakdown.
                                            DRABEVEL.CourseResult.CourseResult_所作美ROM_Helper.CalculateScoreForBreakdown(scoreMap, measureValueMap, Path.Combine(HpgSettings.HpgExecuteFolder, "Setting_CalculateScore"), true, cfw, 現時点の被験者.Code, testDateString);
                                        }
                                        System.Windows.Forms.Application.DoEvents();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                    Dispatcher.Invoke(new Action(() =>
                    {
                        new AlertDialog("ERROR", "エラーが発生しました。ログを確認してください。", AlertDialog.typeButton.OK, true).ShowDialog();
                    }));
                }
                finally
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        wd.Close();
                        wd = null;

                        // QRCode読み込みを再開する
                        Lib.QR_Reader_Helper.Send_QRreadedTextEvent += new DRABEVEL.Lib.QR_Reader_Helper.Send_QRreadedText(QR_Reader_Helper_Send_QRreadedTextEvent);

                    }));
                }
            });
            _thread.Start();
            if (wd != null)
            {
                wd.ShowDialog();
            }

        }

        /// <summary>
        /// Enter moves from the ID field to the password field, and Enter in the password field
        /// submits; Handled stops the key from reaching other handlers, and Enter elsewhere is left
        /// alone.
        /// </summary>
        private void Page_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (Keyboard.FocusedElement == txtLoginID)
                {
                    txtPassword.Focus();
                    e.Handled = true;
                }
                else if (Keyboard.FocusedElement == txtPassword)
                {
                    BtnLogin_Click(sender, new RoutedEventArgs());
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// An all-digit ID is left-padded with zeros up to MaxLength, so "123" with MaxLength 8
        /// becomes "00000123"; mixed text is left as typed, and with MaxLength 0 nothing changes.
        /// </summary>
        private void TxtLoginID_LostFocus(object sender, RoutedEventArgs e)
        {
            string tmp = txtLoginID.Text;
            if (System.Text.RegularExpressions.Regex.IsMatch(tmp, "^[0-9]+$"))
            {
                txtLoginID.Text = tmp.PadLeft(txtLoginID.MaxLength, '0');
            }
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            // The error label is hidden first so that a retry that succeeds does not leave the
            // previous failure on screen.
            lblLoginErr.Visibility = Visibility.Hidden;
            if (!DRABEVEL.TAKCooperation.Login(txtLoginID.Text, txtPassword.Password))
            {
                lblLoginErr.Visibility = Visibility.Visible;
                // On failure both fields are selected and focus returns to the ID, so the next
                // typing replaces the old values.
                txtLoginID.SelectAll();
                txtPassword.SelectAll();
                txtLoginID.Focus();
            }
            else
            {
                // A successful credential check reuses the start button path, including the data
                // folder check before navigating.
                Button_Click(sender, e);
            }
        }

    }
}
