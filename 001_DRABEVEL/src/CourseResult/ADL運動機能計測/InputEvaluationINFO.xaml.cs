/*
 * Runs a WPF dialog for entering subject information: gender, age and a comment, plus checkboxes
 * for underlying conditions and walking aids. On load, ReadData turns the saved CSV into a
 * Hashtable, converting an older file first if needed, and fills every tagged control by its Tag.
 * GetInputData collects the controls back into a table keyed by the same Tags. That table serves
 * both the unsaved-changes check on close and WriteData, which maps it onto the fixed
 * Generate_InputListData rows. OK snapshots the inputs, then saves, raises DataChanged and closes
 * inside Common.OpenResultThread.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace DRABEVEL.CourseResult.ADL運動機能計測
{
    /// <summary>
    /// InputEvaluationINFO.xaml の相互作用ロジック
    /// </summary>
    public partial class InputEvaluationINFO : Window
    {
        /// <summary>
        /// Raised only after WriteData has saved; ExportTime is read from the args after the
        /// handlers return, so a handler can set it before the report CSV is written.
        /// </summary>
        public event EventHandler DataChanged;

        /// <summary>
        /// The snapshot that Window_Closing compares against: the file data at load, and the
        /// current inputs once OK is pressed.
        /// </summary>
        private Hashtable _backupData = new Hashtable();
        private readonly double _backupHeight;

        private List<InputData> _inputDataList = Generate_InputListData();

        /// <summary>コンストラクタ</summary>
        public InputEvaluationINFO()
        {
            MainWindow.ChargeDataBinding(this);
            InitializeComponent();
            // Read after InitializeComponent so the height set in the XAML is the one
            // btnMinimize_Click restores.
            _backupHeight = this.Height;
        }

        /// <summary>画面を開いた時(表示準備完了)</summary>	
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ReadData returns an empty table if reading fails, so every control then falls back
            // to the defaults below.
            Hashtable data = ReadData();
            // バックアップデータを保存
            _backupData = data;

            //テキストボックスコンポーネントを配列に格納
            var txtArray = Common.FindChild<TextBox>(this);
            //チェックボックスコンポーネントを配列に格納
            var checkArray = Common.FindChild<CheckBox>(this);

            this.txt_code.Text = WorkSpace.myPatient.Code;
            foreach (TextBox item in txtArray)
            {
                string tag = (string)item.Tag;
                // Text boxes without a Tag are neither filled nor given the focus and Enter
                // handlers.
                if (tag != null)
                {
                    // The patient record is used only when the key is absent; a saved empty
                    // comment or age still wins over the patient data.
                    if (tag == "被験者情報_3" && !data.ContainsKey(tag))
                    {
                        // コメントの初期変数
                        item.Text = WorkSpace.myPatient.Comment;
                    }
                    else if (tag == "被験者情報_2" && !data.ContainsKey(tag))
                    {
                        // 記録時の年齢
                        var age = CourseResultHelper.GetPatientYearsAtRecordedTime();
                        // A value of -1 leaves the age box unchanged.
                        if (age != -1)
                            item.Text = age.ToString();
                    }
                    else
                    {
                        // A key missing from data gives null, which Convert.ToString turns into an
                        // empty string.
                        item.Text = Convert.ToString(data[tag]);
                    }
                    item.GotFocus += ValTextBox_GotFocus;
                    item.KeyDown += ValControl_KeyDown;
                }
            }
            foreach (CheckBox item in checkArray)
            {
                string tag = (string)item.Tag;
                // A missing or empty value becomes "false"; bool.Parse accepts "True" or "False"
                // in any case and throws on any other text.
                string value = (Convert.ToString(data[tag]) != "") ? Convert.ToString(data[tag]) : "false";
                item.IsChecked = bool.Parse(Convert.ToString(value));
                item.KeyDown += ValControl_KeyDown;
            }
            if (!data.ContainsKey("被験者情報_1"))
            {
                // Used only when no gender was saved; any sex other than male or female shows
                // "未入力".
                this.cb_Gender.Text = (WorkSpace.myPatient.Sex == HpgSex.Male) ? "男性" : (WorkSpace.myPatient.Sex == HpgSex.Female) ? "女性" : "未入力";
            }
            else
            {
                this.cb_Gender.Text = Convert.ToString(data["被験者情報_1"]);
            }
            System.Windows.Forms.Application.DoEvents();
        }


        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Maximizing is undone at once, so the window only ever shows at normal size.
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
            }
        }

        /// <summary>画面を閉じる前</summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 保存確認アラート            
            if (CheckIfDataChange(_backupData))
            {
                // The prompt appears only when CheckIfDataChange finds a difference from
                // _backupData.
                string alertTitle = "破棄確認";
                string alertMsg = "入力内容が変更されています。破棄しますか？";
                AlertDialog alert = new AlertDialog(alertTitle, alertMsg, AlertDialog.typeButton.CANCEL_OK, true);
                alert.ShowDialog();
                if (alert.CancelPressed)
                {
                    // 画面を閉じるのをやめる
                    e.Cancel = true;
                    return;
                }
                Common.FocusedMainWindow();
            }
            // Cleared only when the close goes ahead; a cancelled close returns above and keeps
            // the reference.
            CourseResultHelper.EvaluationDialog = null;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            int IconSize = 50;
            // Toggles between the original height and a 50-pixel strip. For example, 600 becomes
            // 50 on the first click and 600 on the second.
            this.Height = (this.Height == IconSize) ? _backupHeight : IconSize;
        }

        /// <summary>OKボタンがクリックされた時(計算実行)</summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // 今回入力データを保存
            Hashtable output = new Hashtable();
            // Updating the snapshot first means the Close at the end of OK finds no change and
            // shows no discard prompt.
            foreach (DictionaryEntry item in GetInputData())
            {
                output.Add(item.Key, item.Value);
            }
            _backupData = output;

            // OKボタンが無効になるまでの閉塞期間
            this.IsEnabled = false;
            // Saving, event raising and closing all run in this callback; the window stays
            // disabled until then.
            Common.OpenResultThread(() =>
            {
                // ファイル保存
                WriteData();

                // データ更新イベントハンドラ起動
                if (DataChanged != null)
                {
                    // The report CSV is written only when DataChanged has at least one subscriber.
                    var args = new Common.myCustomeEventArgs();
                    DataChanged(this, args);
                    // CSV自動出力
                    var reportCsvPath = Common.Get_CsvFilePath("Evaluation_INFO.csv");
                    CourseResultHelper.AutoOutput_ReportCsv(reportCsvPath, "INFO", args.ExportTime);
                }
                this.Close();
            }, this);
        }

        /// <summary>Cancelボタンがクリックされた時(画面を閉じる)</summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>テキストボックス全選択(フォーカス時)</summary>
        private void ValTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting the text is queued on the dispatcher, so it runs after the current focus
            // event has finished.
            this.Dispatcher.InvokeAsync(async () =>
            {
                await System.Threading.Tasks.Task.Delay(0);
                ((TextBox)sender).SelectAll();
            });
        }

        /// <summary>コントロール上でEnterを押した時</summary>
        private void ValControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            // Enter is replayed as a Tab key-down, so it moves focus to the next control.
            var tabKeyEvent = new System.Windows.Input.KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, Key.Tab)
            {
                RoutedEvent = Keyboard.KeyDownEvent,
            };

            InputManager.Current.ProcessInput(tabKeyEvent);

            var all = FocusManager.GetFocusedElement(this);
            // If the Tab lands on a button, focus goes back to the control where Enter was
            // pressed, so Enter never moves focus onto the buttons.
            if (all is Button)
            {
                var ctl = (Control)sender;
                ctl.Focus();
            }

            // Marking the event handled stops the Enter key from being processed further.
            e.Handled = true;
        }

        /// <summary> 数値入力制限 </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //e.Textの文字が数値か調べる
            Regex regex = new Regex("[^0-9]+");
            // The regex matches any non-digit, so "7" is accepted and "7a" or "-" is rejected;
            // Handled = true drops the text.
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary> コピペ禁止 </summary>
        private void TextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            //コピペ禁止
            e.CancelCommand();
        }
        #region "入力データ処理"


        /// <summary>
        /// Only keys in the current inputs are checked; a key missing from backup counts as a
        /// change, and keys present only in backup are ignored.
        /// </summary>
        private bool CheckIfDataChange(Hashtable backup)
        {
            var newTable = GetInputData();

            foreach (var key in newTable.Keys)
            {
                if (!backup.Contains(key) || (string)newTable[key] != (string)backup[key])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary> 入力データを取得します </summary>
        private OrderedDictionary GetInputData()
        {
            // OrderedDictionary.Add throws on a duplicate key, so the Tags of the gender box,
            // tagged text boxes and checkboxes must all differ.
            OrderedDictionary tmpDic = new OrderedDictionary();

            //テキストボックスコンポーネントを配列に格納
            var txtArray = Common.FindChild<TextBox>(this);
            //チェックボックスコンポーネントを配列に格納
            var checkArray = Common.FindChild<CheckBox>(this);

            string value = this.cb_Gender.Text;
            // Gender is always added first, under the combo box's own Tag.
            tmpDic.Add(Convert.ToString(this.cb_Gender.Tag), value.ToString());

            foreach (TextBox item in txtArray)
            {
                if (item.Tag != null)
                {
                    value = item.Text;
                    tmpDic.Add(Convert.ToString(item.Tag), value);
                }
            }

            foreach (CheckBox item in checkArray)
            {
                // A checked box gives "True" and an unchecked one "False"; an indeterminate state
                // gives an empty string.
                value = item.IsChecked.ToString();
                tmpDic.Add(Convert.ToString(item.Tag), value);
            }

            return tmpDic;
        }

        /// <summary> 入力データを作成し、保存します </summary>
        private void WriteData()
        {
            // Only IDs in the fixed list are written, in list order; a list entry with no matching
            // control is saved as an empty value.
            var output = GetInputData();

            var changeInputData = Generate_InputListData();
            foreach (var item in changeInputData)
            {
                item.Val = output.Contains(item.Data_ID) ? Convert.ToString(output[item.Data_ID]) : "";
            }
            SaveData(changeInputData);
        }

        #endregion

        #region Data Controller

        /// <summary>
        /// One CSV row: Data_ID is the key in the current file, Text is written as DataName, Val as
        /// DataValue, and Old_ID is the key used to read the older file.
        /// </summary>
        protected class InputData
        {
            public string Text { get; private set; } = "";
            public string Val { get; set; } = "";
            public string Old_ID { get; private set; } = "";
            public string Data_ID { get; private set; } = "";

            public InputData(string dataID, string text, string oldID)
            {
                Data_ID = dataID;
                Text = text;
                Old_ID = oldID;
            }

        }

        /// <summary> 入力用のリストを生成する </summary>
        /// <returns>リストデータ</returns>
        protected static List<InputData> Generate_InputListData()
        {
            // The 20 entries set the row order of the saved file: 3 subject fields, 7 locomotor, 4
            // neurological and 6 other-condition items.
            var InputDataList = new List<InputData>()
            {
                new InputData("被験者情報_1","性別","PatientInfo_Gender"),
                new InputData("被験者情報_2","年齢","PatientInfo_Years"),
                new InputData("被験者情報_3","コメント" ,"PatientInfo_Comment"),
                new InputData("基礎疾患_運動器疾患_1", "脊椎", "LocomotorDisorders_Spine"),
                new InputData("基礎疾患_運動器疾患_2", "股関節左", "LocomotorDisorders_Hipe_L"),
                new InputData("基礎疾患_運動器疾患_3", "股関節右", "LocomotorDisorders_Hipe_R"),
                new InputData("基礎疾患_運動器疾患_4", "膝関節左", "LocomotorDisorders_Knee_L"),
                new InputData("基礎疾患_運動器疾患_5", "膝関節右", "LocomotorDisorders_Knee_R"),
                new InputData("基礎疾患_運動器疾患_6", "肩関節左", "LocomotorDisorders_Shoulder_L"),
                new InputData("基礎疾患_運動器疾患_7", "肩関節右", "LocomotorDisorders_Shoulder_R"),
                new InputData("基礎疾患_脳神経疾患_1", "脳血管疾患左","Disease_Cerebrovascular_L"),
                new InputData("基礎疾患_脳神経疾患_2", "脳血管疾患右","Disease_Cerebrovascular_R"),
                new InputData("基礎疾患_脳神経疾患_3", "神経筋疾患左","Disease_Neuromuscular_L"),
                new InputData("基礎疾患_脳神経疾患_4", "神経筋疾患右","Disease_Neuromuscular_R"),
                new InputData("基礎疾患_その他疾患_1", "心疾患",  "OtherDisease_Heart"),
                new InputData("基礎疾患_その他疾患_2", "呼吸器疾患","OtherDisease_Respiratory"),
                new InputData("基礎疾患_その他疾患_3", "認知症","OtherDisease_Dementia"),
                new InputData("基礎疾患_その他疾患_4", "杖利用","OtherDisease_CaneUse"),
                new InputData("基礎疾患_その他疾患_5", "歩行器利用","OtherDisease_WalkerUse"),
                new InputData("基礎疾患_その他疾患_6", "車椅子利用","OtherDisease_WheelchairUse"),
            };
            return InputDataList;
        }

        /// <summary> 入力されたデータを保存する </summary>
        private static void SaveData(List<InputData> inputDataList)
        {
            string path = Common.Get_CsvFilePath("Evaluation_INFO.csv");

            // CSV形式で出力開始
            using (var file = new CsvFileWriter(path))
            {
                // ヘッダを追加
                CsvRow header = new CsvRow();
                // The header row is written before any data row.
                header.Add("DataID");
                header.Add("DataName");
                header.Add("DataValue");
                file.WriteRow(header);

                foreach (var item in inputDataList)
                {
                    CsvRow row = new CsvRow();
                    row.Add(item.Data_ID);
                    row.Add(item.Text);
                    row.Add(item.Val);
                    // Only the comment row goes through WriteRow_MultiLinesSupport; every other
                    // row uses WriteRow.
                    if (item.Data_ID == "被験者情報_3")
                    {
                        file.WriteRow_MultiLinesSupport(row);
                    }
                    else
                        file.WriteRow(row);
                }
                file.Close();
            }
        }

        /// <summary> 入力データを読み込みます </summary>
        public static Hashtable ReadData()
        {
            string path = Common.Get_CsvFilePath("EvaluationINFO.csv");
            string path_output = Common.Get_CsvFilePath("Evaluation_INFO.csv");
            // When neither file exists, InputEvaluationFIM.ReadData is called and its return value
            // is ignored before this method continues.
            if (!File.Exists(path) && !File.Exists(path_output))
                InputEvaluationFIM.ReadData();
            try
            {
                // Conversion runs only when the old file exists and the new one does not. Values
                // are copied by Old_ID; for example, the old "PatientInfo_Years" value becomes the
                // "被験者情報_2" row, and an ID the old file lacks is saved as empty.
                if (File.Exists(path) && !File.Exists(path_output))
                {
                    Hashtable readData = Common.ReadData("EvaluationINFO.csv", 1);

                    var changeInputData = Generate_InputListData();
                    foreach (var item in changeInputData)
                    {
                        item.Val = (readData.ContainsKey(item.Old_ID)) ? Convert.ToString(readData[item.Old_ID]) : "";
                    }
                    SaveData(changeInputData);
                    // 出力ファイルが2つあるのは混乱のもと！
                    try
                    {
                        // A failed delete is ignored; later reads do not migrate again,
                        // because Evaluation_INFO.csv then already exists.
                        File.Delete(path); //旧ファイルは削除
                    }
                    catch { }
                }
                // The same file is read in every case, whether or not it was just created by the
                // conversion above.
                return Common.ReadData("Evaluation_INFO.csv", 2);
            }
            catch (Exception ex)
            {
                // Any exception from the conversion or the read is logged and returns an empty
                // table, so Window_Loaded falls back to the patient-record defaults.
                LogOut.Write(ex, LogOut.LogLevel.Normal);
                return new Hashtable();
            }
        }
        #endregion
    }
}
