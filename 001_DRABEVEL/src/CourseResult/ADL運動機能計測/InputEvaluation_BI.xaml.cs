/*
 * Window for entering scores for ten daily-living items, each answered by clicking one of its
 * row's buttons or by typing a value that must match one of those button captions. On load it
 * reads saved values from Evaluation_BI.csv in the course folder, first migrating an older
 * EvaluationBI.csv if needed. It then binds _inputData to iscList and snapshots the values so that
 * closing can warn about unsaved edits. OK validates every TextBox and then, through
 * Common.OpenResultThread, writes the CSV, raises DataChanged, triggers the report export and
 * closes. The selected-button state lives in each Button's Tag and is recomputed from the TextBox
 * text on every change and on a timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DRABEVEL.CourseResult.ADL運動機能計測
{
    /// <summary>
    /// InputEvaluation_BI.xaml の相互作用ロジック
    /// </summary>
    public partial class InputEvaluationBI : Window
    {
        /// <summary>
        /// Full height saved at construction so btnMinimize_Click can restore it after collapsing
        /// the window to 50.
        /// </summary>
        private readonly double _backupHeight;

        /// <summary>
        /// Snapshot of Data_ID to Val, taken at load and again after a valid OK; Window_Closing
        /// compares the current values against it to decide whether to ask before discarding.
        /// </summary>
        private Dictionary<string, string> _backupData;

        /// <summary>
        /// DataChangedイベントが発生したときのイベントハンドラ
        /// </summary>
        public event EventHandler DataChanged;

        public InputEvaluationBI()
        {
            MainWindow.ChargeDataBinding(this);
            InitializeComponent();
            this._backupHeight = this.Height;
        }

        /// <summary>
        /// Values are loaded before the snapshot, so an untouched window closes without a prompt.
        /// ItemsSource is set after loading so the rows show the loaded values.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txt_code.Text = WorkSpace.myPatient.Code;
            LoadData();
            _backupData = GetInputDataDic();

            iscList.ItemsSource = _inputData;

            // This timer runs until the window closes. It keeps re-applying button highlights from each
            // TextBox, which covers rows whose controls were generated after the first
            // TextChanged.
            var safetyTimer = new DispatcherTimer();
            safetyTimer.Tick += (s, args) =>
            {
                foreach (var tbx in DRABEVEL.CourseResult.ADL運動機能計測.Common.FindChild<TextBox>(iscList))
                {
                    // Passing null event args works because the handler reads only sender.
                    ValTextBox_TextChanged(tbx, null);
                }
            };
            safetyTimer.Start();
            // Stopping on Closed keeps the timer from ticking on after the window is gone.
            this.Closed += (s, args) => safetyTimer.Stop();
            // Focus
            this.Dispatcher.InvokeAsync(() =>
            {
                Task.Delay(0);
                // Queued through InvokeAsync, so it runs after Loaded returns. By then iscList has
                // had a chance to generate its rows, and the first TextBox can be found and
                // focused.
                DRABEVEL.CourseResult.ADL運動機能計測.Common.FindChild<TextBox>(iscList).FirstOrDefault()?.Focus();
            });
        }

        /// <summary>
        /// Any change to Maximized is immediately reverted to Normal.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // 常に非最大化状態を保つ
            if (this.WindowState == WindowState.Maximized)
                this.WindowState = WindowState.Normal;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A left-button press that reaches the window, rather than being handled by a child,
            // starts dragging it.
            this.DragMove();
        }

        /// <summary>
        /// Compares every key in the snapshot with the current value; both dictionaries have the
        /// same Data_ID keys, so the lookup always finds a match. If anything differs, a Cancel in
        /// the dialog keeps the window open, and EvaluationDialog is cleared only when the close
        /// goes ahead.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var nowData = GetInputDataDic();
            if (_backupData.Any(data => nowData[data.Key] != data.Value))
            {
                var title = "破棄確認";
                var message = "入力内容が変更されています。破棄しますか？";
                var my = new AlertDialog(title, message, AlertDialog.typeButton.CANCEL_OK, true);
                my.ShowDialog();
                if (my.CancelPressed)
                {
                    e.Cancel = true;
                    return;
                }
                Common.FocusedMainWindow();
            }
            CourseResultHelper.EvaluationDialog = null;
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            const int MINIMIZED_HEIGHT = 50;
            // Toggles between 50 and the saved height. Any height other than exactly 50 collapses
            // the window, and exactly 50 restores it.
            this.Height = this.Height == MINIMIZED_HEIGHT ? this._backupHeight : MINIMIZED_HEIGHT;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Each TextBox must be empty or equal to one of the button captions in its "row"
            // StackPanel, and the first invalid one shows an error and stops the save. With
            // captions 10, 5 and 0, the inputs "" and "5" pass but "7" fails. isAllEmpty stays
            // true only when every TextBox is empty.
            var isAllEmpty = true;
            foreach (var tbx in DRABEVEL.CourseResult.ADL運動機能計測.Common.FindChild<TextBox>(iscList))
            {
                var parent = DRABEVEL.CourseResult.ADL運動機能計測.Common.FindParent<StackPanel>(tbx, "row");
                var children = DRABEVEL.CourseResult.ADL運動機能計測.Common.FindChild<Button>(parent);
                var b = tbx.Text == "" || children.Any(btn => Convert.ToString(btn.Content) == tbx.Text);
                if (b)
                {
                    if (tbx.Text != "")
                    {
                        isAllEmpty = false;
                    }
                    continue;
                }
                var title = "入力エラー";
                var message = "入力内容が正しくありません。";
                var my = new AlertDialog(title, message, AlertDialog.typeButton.OK, true);
                my.ShowDialog();
                return;
            }

            // The snapshot is refreshed before saving, so the Close at the end of the action
            // raises no discard prompt. The window stays disabled until the action closes it or
            // its error handler re-enables it.
            _backupData = GetInputDataDic();
            this.IsEnabled = false;
            DRABEVEL.CourseResult.ADL運動機能計測.Common.OpenResultThread(new Action(() =>
            {
                // SaveData writes Evaluation_BI.csv even when every value is empty.
                SaveData(_inputData);

                // 未入力ならば、csv書き出し不要。
                string path = DRABEVEL.CourseResult.ADL運動機能計測.Common.Get_CsvFilePath("Evaluation_BI.csv");
                string output = DRABEVEL.CourseResult.ADL運動機能計測.Common.Get_CsvFilePath("Evaluation_BI_Copy.csv");
                // When nothing was entered, the new file is copied to Evaluation_BI_Copy.csv and
                // removed, so no Evaluation_BI.csv remains and the export is given the copy.
                // File.Copy does not overwrite here, so an existing copy file makes it throw into
                // OpenResultThread's handler.
                if (isAllEmpty)
                {
                    System.IO.File.Copy(path, output);
                    System.IO.File.Delete(path);
                }

                // The report export runs only when DataChanged has a subscriber. The handlers run
                // first, so any ExportTime they set on e2 is passed to AutoOutput_ReportCsv.
                if (DataChanged != null)
                {
                    var e2 = new DRABEVEL.CourseResult.ADL運動機能計測.Common.myCustomeEventArgs();
                    DataChanged(this, e2);
                    CourseResultHelper.AutoOutput_ReportCsv(isAllEmpty ? output : path, "BI", e2.ExportTime);
                }

                if (isAllEmpty)
                {
                    // The temporary copy is deleted only after the export has used it.
                    System.IO.File.Delete(output);
                }
                this.Close();
            }), this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void scrollBar_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The up arrow is hidden at the top. The down arrow is hidden once offset plus
            // viewport reaches the extent; for example, offset 200 and viewport 300 against extent
            // 500 reach the end.
            if (scrollBar.VerticalOffset == 0)
                img_scroll_up.Visibility = Visibility.Hidden;
            else
                img_scroll_up.Visibility = Visibility.Visible;

            if (scrollBar.VerticalOffset + scrollBar.ViewportHeight >= scrollBar.ExtentHeight)
                img_scroll_down.Visibility = Visibility.Hidden;
            else
                img_scroll_down.Visibility = Visibility.Visible;
        }

        private void ValTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // SelectAll is queued through the dispatcher, so it runs after the GotFocus handling
            // has finished.
            this.Dispatcher.InvokeAsync(() =>
            {
                Task.Delay(0);
                (sender as TextBox).SelectAll();
            });
        }

        private void ValTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus forward and Shift+Enter moves it back. At the first or last
            // TextBox in iscList the key is ignored, so focus does not wrap around.
            if (e.Key == Key.Return)
            {
                FocusNavigationDirection direction = (Keyboard.Modifiers == ModifierKeys.Shift) ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next;
                var sibling = DRABEVEL.CourseResult.ADL運動機能計測.Common.FindChild<TextBox>(iscList);

                if ((direction == FocusNavigationDirection.Previous && sender == sibling.FirstOrDefault())
                    || (direction == FocusNavigationDirection.Next && sender == sibling.LastOrDefault()))
                    return; // focusループしないストッパー。

                (FocusManager.GetFocusedElement(this) as FrameworkElement)?.MoveFocus(new TraversalRequest(direction));
                // Enter is marked handled only when a focus move was requested; at either end it
                // is left unhandled.
                e.Handled = true;
            }
        }

        private void ValTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tbx = sender as TextBox;
            var parent = DRABEVEL.CourseResult.ADL運動機能計測.Common.FindParent<StackPanel>(tbx, "row");
            var children = DRABEVEL.CourseResult.ADL運動機能計測.Common.FindChild<Button>(parent);

            // Tag becomes true only on the button whose caption equals the text and false on the
            // rest. For example, the text "10" marks only the "10" button, and an empty text
            // clears every button.
            foreach (var btn in children)
            {
                btn.Tag = Convert.ToString(btn.Content) == tbx.Text;
            }
        }

        private void ValButton_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            var parent = DRABEVEL.CourseResult.ADL運動機能計測.Common.FindParent<StackPanel>(btn, "row");
            var children = DRABEVEL.CourseResult.ADL運動機能計測.Common.FindChild<TextBox>(parent).FirstOrDefault();
            var buttonText = Convert.ToString(btn.Content);

            // Clicking the button that is already selected clears the value; any other button
            // writes its caption. The TextBox's TextChanged handler then refreshes the Tags.
            children.Text = children.Text == buttonText ? "" : buttonText;
        }

        #region csv-related

        /// <summary>
        /// One list per window: LoadData fills Val, iscList displays it, and GetInputDataDic and
        /// SaveData read it.
        /// </summary>
        private List<InputQuestionData> _inputData = Generate_InputListData();

        /// <summary>
        /// One evaluation item. Data_ID is its CSV key, Text is written as DataName, Val holds the
        /// entered value as text, and Old_ID is the key the item had in EvaluationBI.csv.
        /// </summary>
        protected class InputQuestionData
        {
            public List<InputAnswerData> Answers { get; set; }

            public string Data_ID { get; private set; } = "";

            public string Text { get; private set; } = "";

            public string Val { get; set; } = "";

            public string Old_ID { get; private set; } = "";

            public InputQuestionData(string dataID, string text, string oldID)
            {
                this.Data_ID = dataID;
                this.Text = text;
                this.Old_ID = oldID;
            }
        }

        protected class InputAnswerData
        {
            /// <summary>
            /// 回答欄に表示するボタンのテキスト
            /// </summary>
            public string Text { get; private set; } = "";

            /// <summary>
            /// 有限小数表現の評価想定
            /// 点数は表文字列で書き出し
            /// </summary>
            public string Score { get; private set; } = "";

            public InputAnswerData(string text, string score)
            {
                this.Text = text;
                this.Score = score;
            }
        }

        /// <summary>
        /// Builds a new list on every call, so the migration in ReadData can fill its own copy
        /// without touching a window's _inputData. The list holds ten items, BI_1 to BI_10, whose
        /// Old_ID is the item name and whose scores are kept as strings.
        /// </summary>
        protected static List<InputQuestionData> Generate_InputListData()
        {
            return new List<InputQuestionData>()
            {
                new InputQuestionData("BI_1", "食事", "食事")
                {
                    Answers = new List<InputAnswerData>()
                    {
                        new InputAnswerData("自立、手の届くところに食べ物を置けば、トレイあるいはテーブルから１人で摂食可能、必要なら介助器具をつけることができ、適切な時間内食事が終わる", "10"),
                        new InputAnswerData("食べ物を切る等、介助が必要", "5"),
                        new InputAnswerData("全介助", "0"),
                    },
                },
                new InputQuestionData("BI_2", "移乗", "移乗")
                {
                    Answers = new List<InputAnswerData>()
                    {
                        new InputAnswerData("自立、車椅子で安全にベッドに近づき、ブレーキをかけ、フットレストを上げてベッドに移り、臥位になる。再び起きて車椅子を適切な位置に置いて、腰掛ける動作がすべて自立", "15"),
                        new InputAnswerData("どの段階かで、部分介助あるいは監視が必要", "10"),
                        new InputAnswerData("座ることはできるが、移動は全介助", "5"),
                        new InputAnswerData("全介助", "0"),
                    },
                },
                new InputQuestionData("BI_3", "整容", "整容")
                {
                    Answers = new List<InputAnswerData>()
                    {
                        new InputAnswerData("自立（洗面、歯磨き、整髪、ひげそり）", "5"),
                        new InputAnswerData("全介助", "0"),
                    },
                },
                new InputQuestionData("BI_4", "トイレ動作", "トイレ動作")
                {
                    Answers = new List<InputAnswerData>()
                    {
                        new InputAnswerData("自立、衣服の操作、後始末を含む。ポータブル便器を用いているときは、その洗浄までできる", "10"),
                        new InputAnswerData("部分介助、体を支えたり、トイレットペーパーを用いることに介助", "5"),
                        new InputAnswerData("全介助", "0"),
                    },
                },
                new InputQuestionData("BI_5", "入浴", "入浴")
                {
                    Answers = new List<InputAnswerData>()
                    {
                        new InputAnswerData("自立（浴槽につかる、シャワーを使う）", "5"),
                        new InputAnswerData("全介助", "0"),
                    },
                },
                new InputQuestionData("BI_6", "歩行", "歩行")
                {
                    Answers = new List<InputAnswerData>()
                    {
                        new InputAnswerData("自立、４５ｍ以上平地歩行可、補装具の使用はかまわないが、車椅子、歩行器は不可", "15"),
                        new InputAnswerData("介助や監視が必要であれば、４５ｍ平地歩行可", "10"),
                        new InputAnswerData("歩行不能の場合、車椅子をうまく操作し、少なくとも４５ｍは移動できる", "5"),
                        new InputAnswerData("全介助", "0"),
                    },
                },
                new InputQuestionData("BI_7", "階段昇降", "階段昇降")
                {
                    Answers = new List<InputAnswerData>()
                    {
                        new InputAnswerData("自立、手すり、杖などの使用はかまわない", "10"),
                        new InputAnswerData("介助または監視を要する", "5"),
                        new InputAnswerData("全介助", "0"),
                    },
                },
                new InputQuestionData("BI_8", "着替え", "着替え")
                {
                    Answers = new List<InputAnswerData>()
                    {
                        new InputAnswerData("自立、靴、ファスナー、装具の着脱を含む", "10"),
                        new InputAnswerData("部分介助を要するが、少なくとも半分以上の部分は自分でできる。適切な時間内にできる", "5"),
                        new InputAnswerData("全介助", "0"),
                    },
                },
                new InputQuestionData("BI_9", "排便コントロール", "排便コントロール")
                {
                    Answers = new List<InputAnswerData>()
                    {
                        new InputAnswerData("失禁なし、浣腸、座薬の取り扱いも可能", "10"),
                        new InputAnswerData("時に失禁あり、浣腸、座薬の取り扱いに介助を要する", "5"),
                        new InputAnswerData("全介助", "0"),
                    },
                },
                new InputQuestionData("BI_10", "排尿コントロール", "排尿コントロール")
                {
                    Answers = new List<InputAnswerData>()
                    {
                        new InputAnswerData("失禁なし", "10"),
                        new InputAnswerData("時に失禁あり、収尿器の取り扱いに介助を要する場合も含む", "5"),
                        new InputAnswerData("全介助", "0"),
                    },
                },
            };
        }

        private Dictionary<string, string> GetInputDataDic()
        {
            // Data_IDs are unique within the list, so ToDictionary does not hit a duplicate key.
            return _inputData.ToDictionary(q => q.Data_ID, q => q.Val);
        }

        private void LoadData()
        {
            Hashtable data = ReadData();

            foreach (InputQuestionData inputQuestion in _inputData)
            {
                // An ID missing from the file yields null from the Hashtable, and Convert.ToString
                // turns that into "".
                inputQuestion.Val = Convert.ToString(data[inputQuestion.Data_ID]);
            }
        }

        /// <summary>
        /// Writes the header DataID, DataName, DataValue, followed by one row per item in list
        /// order.
        /// </summary>
        private static void SaveData(List<InputQuestionData> inputData)
        {
            string filePath = DRABEVEL.CourseResult.ADL運動機能計測.Common.Get_CsvFilePath("Evaluation_BI.csv");

            using (var writer = new CsvFileWriter(filePath))
            {
                var col = new CsvRow();
                col.Add("DataID");
                col.Add("DataName");
                col.Add("DataValue");
                writer.WriteRow(col);

                foreach (InputQuestionData inputQuestion in inputData)
                {
                    var line = new CsvRow();
                    line.Add(inputQuestion.Data_ID);
                    line.Add(inputQuestion.Text);
                    line.Add(inputQuestion.Val);
                    writer.WriteRow(line);
                }

                writer.Close();
            }
        }

        /// <summary>
        /// If the older EvaluationBI.csv exists and Evaluation_BI.csv does not, its values are mapped by Old_ID into a new
        /// Evaluation_BI.csv and the old file is deleted. Then the new file is read from column 2.
        /// Any failure is logged and gives an empty table.
        /// </summary>
        public static Hashtable ReadData()
        {
            try
            {
                string oldPath = DRABEVEL.CourseResult.ADL運動機能計測.Common.Get_CsvFilePath("EvaluationBI.csv");
                string newPath = DRABEVEL.CourseResult.ADL運動機能計測.Common.Get_CsvFilePath("Evaluation_BI.csv");
                if (File.Exists(oldPath) && !File.Exists(newPath))
                {
                    // 旧ファイルをval_pos:1で読んで全ID付与した新ファイルを書き、旧ファイルは消しましょう

                    var data = DRABEVEL.CourseResult.ADL運動機能計測.Common.ReadData("EvaluationBI.csv", 1);
                    var inputData = Generate_InputListData();

                    foreach (var inputQuestion in inputData)
                    {
                        // The old file is read at column 1 and keyed by item name, so items are
                        // matched through Old_ID, and any item not found gets "".
                        inputQuestion.Val = data.ContainsKey(inputQuestion.Old_ID) ? Convert.ToString(data[inputQuestion.Old_ID]) : "";
                    }
                    SaveData(inputData);

                    // A failed delete is ignored. The old file is not converted again while the
                    // new file exists.
                    try
                    { File.Delete(oldPath); }
                    catch { }
                }
                // Column 2 is DataValue in the layout SaveData writes.
                return DRABEVEL.CourseResult.ADL運動機能計測.Common.ReadData("Evaluation_BI.csv", 2);
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
                return new Hashtable();
            }
        }
        #endregion
    }
}
