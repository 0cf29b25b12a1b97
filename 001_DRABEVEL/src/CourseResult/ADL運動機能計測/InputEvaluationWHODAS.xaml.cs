/*
 * Code-behind for a borderless dialog where a patient's disability-assessment answers are entered
 * for 36 questions in six domains, plus a generic visual-tree search helper. On load, ReadData
 * converts a legacy CSV if needed and returns stored values. LoadData copies them into the
 * question objects in _inputData, and a snapshot of those values goes into _backupData. The
 * objects are then bound to the list, where each answer can be typed or chosen with the sibling
 * buttons. OK validates every text box, saves the CSV on a result thread, raises DataChanged and
 * closes. Closing asks for confirmation when current values differ from the snapshot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Windows.Media;


using DRABEVEL.Component;
using System.IO;
using System.Timers;
using System.Windows.Threading;


namespace DRABEVEL.CourseResult.ADL運動機能計測
{
    /// <summary>
    /// InputEvaluationWHODAS.xaml の相互作用ロジック
    /// </summary>
    public partial class InputEvaluationWHODAS : Window
    {
        /// <summary>
        /// Raised after a successful save, and only if a handler is attached. The handler's args
        /// object is then read for ExportTime, and report output runs only inside this branch.
        /// </summary>
        public event EventHandler DataChanged;


        /// <summary>リサイズ前の大きさ記憶用変数</summary>
        private readonly double _backupHeight;
        /// <summary>一覧データ初期化用</summary>
        private List<InputListData> _inputData = Generate_InputListData();
        /// <summary>破棄確認用データ記憶用変数</summary>
        private Dictionary<string, string> _backupData;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public InputEvaluationWHODAS()
        {
            // Runs before InitializeComponent, so it executes before any control declared in the
            // XAML exists.
            MainWindow.ChargeDataBinding(this);
            InitializeComponent();

            // Captured after InitializeComponent, so it holds the designed height that
            // btnMinimize_Click restores.
            _backupHeight = Height;
        }


        /// <summary>
        /// 入力用一覧データ初期化処理
        /// </summary>
        protected static List<InputListData> Generate_InputListData()
        {
            // Builds six domains with 6, 5, 4, 5, 8 and 8 questions, 36 in all. Every Data_ID is
            // unique; GetInputDataDic relies on this because Dictionary.Add throws on a duplicate
            // key. Old_ID is the key looked up in the legacy file during conversion in ReadData.
            // Each call returns new objects, so the window's list and the conversion list in
            // ReadData never share Val values.
            return new List<InputListData>()
            {
                new InputListData("領域１ 認知")
                {
                    // Questions must be set for every domain, because every loop over _inputData
                    // walks item.Questions without a null check.
                    Questions = new List<InputQuestionData>()
                    {
                        new InputQuestionData("WHO-DAS_領域1_認知_D1.1", "D1.1", "何かをするとき、10分間集中する", "D1.1"),
                        new InputQuestionData("WHO-DAS_領域1_認知_D1.2", "D1.2", "大切なことをすることを覚えている", "D1.2"),
                        new InputQuestionData("WHO-DAS_領域1_認知_D1.3", "D1.3", "日常生活での問題点を分析して解決方法を見つける", "D1.3"),
                        new InputQuestionData("WHO-DAS_領域1_認知_D1.4", "D1.4", "新しい課題、例えば初めての場所へ行く方法を学ぶ", "D1.4"),
                        new InputQuestionData("WHO-DAS_領域1_認知_D1.5", "D1.5", "みんなが言っていることを、普通に理解する", "D1.5"),
                        new InputQuestionData("WHO-DAS_領域1_認知_D1.6", "D1.6", "自ら会話を始めたり続けたりする", "D1.6"),
                    },
                },
                new InputListData("領域２ 可動性")
                {
                    Questions = new List<InputQuestionData>()
                    {
                        new InputQuestionData("WHO-DAS_領域2_可動性_D2.1", "D2.1", "長時間（30分くらい）立っている", "D2.1"),
                        new InputQuestionData("WHO-DAS_領域2_可動性_D2.2", "D2.2", "座っているところから立ち上がる", "D2.2"),
                        new InputQuestionData("WHO-DAS_領域2_可動性_D2.3", "D2.3", "家の中を動きまわる", "D2.3"),
                        new InputQuestionData("WHO-DAS_領域2_可動性_D2.4", "D2.4", "家の外に出て行く", "D2.4"),
                        new InputQuestionData("WHO-DAS_領域2_可動性_D2.5", "D2.5", "１ｋｍほどの長距離を歩く", "D2.5"),
                    },
                },
                new InputListData("領域３ セルフケア")
                {
                    Questions = new List<InputQuestionData>()
                    {
                        new InputQuestionData("WHO-DAS_領域3_セルフケア_D3.1", "D3.1", "全身を洗う", "D3.1"),
                        new InputQuestionData("WHO-DAS_領域3_セルフケア_D3.2", "D3.2", "自分で服を着る", "D3.2"),
                        new InputQuestionData("WHO-DAS_領域3_セルフケア_D3.3", "D3.3", "食事をする", "D3.3"),
                        new InputQuestionData("WHO-DAS_領域3_セルフケア_D3.4", "D3.4", "数日間一人で過ごす", "D3.4"),
                    },
                },
                new InputListData("領域４ 他者との交流")
                {
                    Questions = new List<InputQuestionData>()
                    {
                        new InputQuestionData("WHO-DAS_領域4_他者と交流_D4.1", "D4.1", "見知らぬ人に応対する", "D4.1"),
                        new InputQuestionData("WHO-DAS_領域4_他者と交流_D4.2", "D4.2", "友人関係を保つ", "D4.2"),
                        new InputQuestionData("WHO-DAS_領域4_他者と交流_D4.3", "D4.3", "親しい人たちと交流する", "D4.3"),
                        new InputQuestionData("WHO-DAS_領域4_他者と交流_D4.4", "D4.4", "新しい友人を作る", "D4.4"),
                        new InputQuestionData("WHO-DAS_領域4_他者と交流_D4.5", "D4.5", "性的行為をする", "D4.5"),
                    },
                },
                new InputListData("領域５ 日常活動")
                {
                    Questions = new List<InputQuestionData>()
                    {
                        new InputQuestionData("WHO-DAS_領域5_日常活動_D5.1", "D5.1", "家庭で要求される作業を行う", "D5.1"),
                        new InputQuestionData("WHO-DAS_領域5_日常活動_D5.2", "D5.2", "最も大切な家事をうまくする", "D5.2"),
                        new InputQuestionData("WHO-DAS_領域5_日常活動_D5.3", "D5.3", "なすべき全ての家事労働を片付ける", "D5.3"),
                        new InputQuestionData("WHO-DAS_領域5_日常活動_D5.4", "D5.4", "必要に応じてできるだけ早く家事労働を終わらせる", "D5.4"),
                        new InputQuestionData("WHO-DAS_領域5_日常活動_D5.5", "D5.5", "毎日の仕事をする/学校へ行く", "D5.5"),
                        new InputQuestionData("WHO-DAS_領域5_日常活動_D5.6", "D5.6", "最も大切な仕事/学校の課題をうまくする", "D5.6"),
                        new InputQuestionData("WHO-DAS_領域5_日常活動_D5.7", "D5.7", "なすべき全ての仕事を済ます", "D5.7"),
                        new InputQuestionData("WHO-DAS_領域5_日常活動_D5.8", "D5.8", "必要に応じてできるだけ早く仕事を済ます", "D5.8"),
                    },
                },
                new InputListData("領域６ 社会への参加")
                {
                    Questions = new List<InputQuestionData>()
                    {
                        new InputQuestionData("WHO-DAS_領域6_社会への参加_D6.1", "D6.1", "誰もができるやり方で地域社会の活動に加わるのに、どれほど問題がありましたか （例、お祭りや宗教活動、他の活動）", "D6.1"),
                        new InputQuestionData("WHO-DAS_領域6_社会への参加_D6.2", "D6.2", "身辺のバリアや妨害のため、どれほど問題がありましたか", "D6.2"),
                        new InputQuestionData("WHO-DAS_領域6_社会への参加_D6.3", "D6.3", "他人の態度や行為のため、自分らしさを持って生きることに、どれほど問題がありましたか", "D6.3"),
                        new InputQuestionData("WHO-DAS_領域6_社会への参加_D6.4", "D6.4", "健康状態やその改善のために、どれくらい時間をかける必要がありましたか", "D6.4"),
                        new InputQuestionData("WHO-DAS_領域6_社会への参加_D6.5", "D6.5", "健康状態のために、どれくらい感情的に影響を受けましたか", "D6.5"),
                        new InputQuestionData("WHO-DAS_領域6_社会への参加_D6.6", "D6.6", "あなたの健康状態は、あなたや家族に、どれくらい経済的損失をもたらしましたか", "D6.6"),
                        new InputQuestionData("WHO-DAS_領域6_社会への参加_D6.7", "D6.7", "あなたの健康問題により、家族は、どれくらい大きな問題を抱えましたか", "D6.7"),
                        new InputQuestionData("WHO-DAS_領域6_社会への参加_D6.8", "D6.8", "リラックスしたり、楽しんだりするために、自分で何かを行うのに、どれくらい問題がありましたか", "D6.8"),
                    },
                    IsMultiLine = true,
                },
            };
        }

        /// <summary>一覧データ設定クラス</summary>
        protected class InputListData
        {
            /// <summary>技法名</summary>
            public string Classification { get; private set; } = "";
            /// <summary>テスト項目</summary>
            public List<InputQuestionData> Questions { get; set; }
            /// <summary>複数行設定</summary>
            public bool IsMultiLine { get; set; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="classification">技法名</param>
            public InputListData(string classification)
            {
                // Classification has a private setter, so it is fixed once the domain is
                // constructed.
                Classification = classification;
            }
        }
        /// <summary>一覧データ質問設定クラス</summary>
        protected class InputQuestionData
        {
            /// <summary>データID</summary>
            public string Data_ID { get; private set; } = "";
            /// <summary>No.</summary>
            public string No { get; private set; } = "";
            /// <summary>テキスト</summary>
            public string Text { get; private set; } = "";
            /// <summary>入力値</summary>
            public string Val { get; set; } = "";
            /// <summary>旧データID</summary>
            public string Old_ID { get; private set; } = "";

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="dataID">データID</param>
            /// <param name="no">No.</param>
            /// <param name="text">テキスト</param>
            /// <param name="oldID">旧データID</param>
            public InputQuestionData(string dataID, string no, string text, string oldID)
            {
                // Data_ID keys the saved CSV rows and the snapshot dictionary; Val starts empty
                // and is the only value that changes after construction.
                Data_ID = dataID;
                No = no;
                Text = text;
                Old_ID = oldID;
            }
        }


        /// <summary>画面の初期データロード時処理</summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Shows the current patient's code beside the questionnaire.
            txt_code.Text = WorkSpace.myPatient.Code;

            // 保存データを読出
            LoadData();
            // Taken after LoadData, so values read from disk count as unchanged and only edits
            // made afterwards trigger the discard prompt in Window_Closing.
            _backupData = GetInputDataDic();        // 破棄確認用データを記憶

            // Assigned after LoadData, so the rows display the loaded values the first time they
            // are rendered.
            iscList.ItemsSource = _inputData;


            // 展開時に値が同じだった場合にtextChangeが発生しないので、Timerで定期更新をする

            DispatcherTimer t = new DispatcherTimer();
            // No Interval is set, so the DispatcherTimer default applies. Each tick re-runs the
            // highlight refresh for every text box in the list, passing null args, which
            // ValTextBox_TextChanged never reads.
            t.Tick += (s, args) =>
            {
                foreach (TextBox tbx in Common.FindChild<TextBox>(iscList))
                {
                    this.ValTextBox_TextChanged(tbx, null);
                }
            };
            // Started only after ItemsSource is set, so text boxes from the list can be found on
            // each tick.
            t.Start();
            // Stopped on Closed so the timer does not keep refreshing controls of a window that is
            // gone.
            Closed += (s, args) => t.Stop();


            // 先頭の入力欄にフォーカスを当てる

            Dispatcher.InvokeAsync(() =>
            {
                Task.Delay(0);
                // Queued through the dispatcher so it runs after the Loaded handler returns.
                // FirstOrDefault with ?. means nothing is focused when the list holds no text
                // boxes.
                Common.FindChild<TextBox>(iscList).FirstOrDefault()?.Focus();
            });
        }
        /// <summary>ウインド―サイズ変更処理</summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Maximizing is undone at once, so the window keeps only its normal and collapsed
            // sizes.
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
        }
        /// <summary>ウインド―移動時処理</summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, which is why it is wired to
            // MouseLeftButtonDown; dragging anywhere on the window moves it.
            this.DragMove();
        }
        /// <summary>画面の終了時処理</summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Dictionary<string, string> NowData = GetInputDataDic();
            // Both dictionaries come from the same _inputData, so every key exists in NowData. For
            // example, if D1.1 loaded as "2" and is now "3", the values differ and the prompt is
            // shown.
            if (_backupData.Any(data => NowData[data.Key] != data.Value))
            {
                string title = "破棄確認";
                string txt = "入力内容が変更されています。破棄しますか？";
                AlertDialog dialog = new AlertDialog(title, txt, AlertDialog.typeButton.CANCEL_OK, true);
                dialog.ShowDialog();
                if (dialog.CancelPressed)
                {
                    // Cancelling keeps the window open and returns before EvaluationDialog is
                    // cleared, so the dialog stays registered.
                    e.Cancel = true;
                    return;
                }
                Common.FocusedMainWindow();
            }
            // Cleared on every close that is not cancelled, including the Close called from
            // btnOK_Click.
            CourseResultHelper.EvaluationDialog = null;

        }
        /// <summary>最小化ボタンクリック時処理</summary>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            int min = 50;
            // Toggles between a 50-pixel strip and the saved height, e.g. 600 to 50 on the first
            // click and back to 600 on the second.
            this.Height = this.Height == min ? _backupHeight : min;
        }
        /// <summary>クローズボタンクリック時処理</summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>決定ボタンクリック時処理</summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // 戻り値設定用変数定義
            bool isAllEmpty = true;

            // 必須項目の入力チェック
            foreach (TextBox tbx in Common.FindChild<TextBox>(iscList))
            {
                // A value is valid only if it is empty or equals the content of a Button in the
                // same StackPanel as the text box. For example, with buttons "0" to "4", typing
                // "5" fails and nothing is saved. The first invalid box stops the check.
                if (!(tbx.Text == "" || (tbx.Parent as StackPanel).Children.OfType<Button>().Any(btn => Convert.ToString(btn.Content) == tbx.Text)))
                {
                    // エラーを表示する
                    string title = "入力エラー";
                    string txt = "入力内容が正しくありません。";
                    AlertDialog dialog = new AlertDialog(title, txt, AlertDialog.typeButton.OK, true);
                    dialog.ShowDialog();
                    return;
                }
                if (tbx.Text != "")
                {
                    // isAllEmpty stays true only when every text box is empty; it decides below
                    // whether the saved file is kept.
                    isAllEmpty = false;
                }
            }


            // The snapshot is refreshed before saving, so the Close at the end finds no
            // differences and shows no discard prompt.
            _backupData = GetInputDataDic();
            // Disables the window so no input can change the values while the background save
            // runs.
            IsEnabled = false;
            Common.OpenResultThread(() =>
            {
                // The file is always written first, even when every answer is empty, so the empty
                // case has a file to copy.
                SaveData(_inputData);

                // ファイルパス取得
                string file_path = Common.Get_CsvFilePath("Evaluation_WHODAS.csv");
                string file_path2 = Common.Get_CsvFilePath("Evaluation_WHODAS_Copy.csv");

                // 入力が空だった時は、ファイルを消す
                if (isAllEmpty)
                {
                    // When all answers are empty, the result file is copied and then removed, so
                    // no result file remains. The copy still gives report output a file to read.
                    File.Copy(file_path, file_path2);
                    File.Delete(file_path);
                }


                // イベント発生
                if (DataChanged != null)
                {
                    Common.myCustomeEventArgs args = new Common.myCustomeEventArgs();
                    DataChanged(this, args);
                    // ExportTime is read after the handlers run, so a value set by a handler
                    // reaches the report. The copy path is used when the result file was just
                    // deleted.
                    CourseResultHelper.AutoOutput_ReportCsv(isAllEmpty ? file_path2 : file_path, "WHODAS", args.ExportTime);
                }

                // 空だった時のコピー 消す
                if (isAllEmpty)
                {
                    // The temporary copy exists only while report output runs and is removed
                    // afterwards.
                    File.Delete(file_path2);
                }


                // Runs inside the result thread callback, so the window closes only after saving
                // and report output finish.
                Close();
            }, this);
        }
        /// <summary>キャンセルボタン</summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>スクロールバー変更時処理</summary>
        private void scrollBar_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The up indicator is hidden only when the list is scrolled to the very top.
            if (scrollBar.VerticalOffset == 0)
            {
                img_scroll_up.Visibility = Visibility.Hidden;
            }
            else
            {
                img_scroll_up.Visibility = Visibility.Visible;
            }

            // The down indicator is hidden once the bottom of the viewport reaches the content
            // end. For example, offset 300 plus viewport 400 against an extent of 700 hides it. If
            // the content fits, both indicators are hidden.
            if (scrollBar.VerticalOffset + scrollBar.ViewportHeight >= scrollBar.ExtentHeight)
            {
                img_scroll_down.Visibility = Visibility.Hidden;
            }
            else
            {
                img_scroll_down.Visibility = Visibility.Visible;
            }
        }

        /// <summary>フォーカスが当たった際の処理</summary>
        private void ValTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // 全選択
            Dispatcher.InvokeAsync(() =>
            {
                // Deferred through the dispatcher so SelectAll runs after the current focus
                // handling finishes and the whole value stays selected.
                Task.Delay(0);
                (sender as TextBox).SelectAll();
            });

            // ScrollViewerの中にある場合は、自動で調整する
            ListScrollAdjustment(sender as TextBox);
        }
        /// <summary>キー押下時処理</summary>
        private void ValTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return is handled; all other keys reach the text box normally.
            if (e.Key == Key.Return)
            {
                // Shift押下時は前へ、それ以外は次へ移動する
                FocusNavigationDirection direction = Keyboard.Modifiers == ModifierKeys.Shift ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next;
                List<TextBox> items = Common.FindChild<TextBox>(iscList);

                // 先頭から前へ、末尾から次へは移動しない
                if ((direction == FocusNavigationDirection.Previous && sender == items.FirstOrDefault()) || (direction == FocusNavigationDirection.Next && sender == items.LastOrDefault()))
                {
                    // At the first or last field the key is left unhandled and focus stays put.
                    return;
                }

                (FocusManager.GetFocusedElement(this) as FrameworkElement)?.MoveFocus(new TraversalRequest(direction));
                // Marked handled so the Return press is not processed further after focus has
                // moved.
                e.Handled = true;
            }
        }
        /// <summary>入力値が変更された時処理</summary>
        private void ValTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TextBox tbox = sender as TextBox;

            foreach (Button button in (tbox.Parent as StackPanel).Children.OfType<Button>())
            {
                // Tag becomes true only on the button whose content equals the text. For example,
                // text "2" marks button "2" and clears the others, and empty text marks none.
                button.Tag = Convert.ToString(button.Content) == tbox.Text;
            }
        }
        /// <summary>ボタン押下時処理</summary>
        private void ValButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            TextBox tbox = (button.Parent as StackPanel).Children.OfType<TextBox>().FirstOrDefault();

            string text = Convert.ToString(button.Content);
            // Clicking the button that matches the current text clears the answer; any other
            // button replaces it with its content.
            tbox.Text = tbox.Text == text ? "" : Convert.ToString(button.Content);
        }


        /// <summary>
        /// 入力データ取得処理
        /// </summary>
        private Dictionary<string, string> GetInputDataDic()
        {
            Dictionary<string, string> dir = new Dictionary<string, string>();

            foreach (InputListData item in _inputData)
            {
                foreach (InputQuestionData que in item.Questions)
                {
                    // Add throws if a Data_ID repeats, so the uniqueness of Data_IDs in
                    // Generate_InputListData is required here.
                    dir.Add(que.Data_ID, que.Val);
                }
            }
            return dir;
        }
        /// <summary>
        /// データ読出処理
        /// </summary>
        private void LoadData()
        {
            Hashtable ht = ReadData();

            foreach (InputListData item in _inputData)
            {
                foreach (InputQuestionData que in item.Questions)
                {
                    // A missing key makes the Hashtable return null, and Convert.ToString turns
                    // that into an empty string, so unanswered or absent items load as blank.
                    que.Val = Convert.ToString(ht[que.Data_ID]);
                }
            }
        }
        /// <summary>一覧内のスクロール調整処理</summary>
        private void ListScrollAdjustment(TextBox valText)
        {
            // 親を探して、ScrollViewerが見つかったら、中のStackPanelの位置調整をする
            DependencyObject oya = VisualTreeHelper.GetParent(valText);
            // Walks up the visual tree until a ScrollViewer is found or the root is passed,
            // leaving null when there is none.
            do
            {
                oya = VisualTreeHelper.GetParent(oya);
            }
            while (oya != null && !(oya is ScrollViewer));

            if (oya is ScrollViewer)
            {
                List<TextBox> items = Common.FindChild<TextBox>(iscList);

                // 調整する処理
                ScrollViewer vp = (ScrollViewer)oya;



                // valTextで設定されているバーチャル上でのY値を計算する
                double mrY2 = valText.TranslatePoint(new Point(0, 0), vp).Y;

                // 上側の判定処理
                double distance_up = mrY2 - 15;
                // 下側の判定処理
                double distance_down = mrY2 + valText.ViewportHeight - vp.ViewportHeight + 15;


                if (distance_up < 0)
                {
                    vp.ScrollToVerticalOffset(vp.VerticalOffset + distance_up);
                }

                if (0 < distance_down)
                {
                    vp.ScrollToVerticalOffset(vp.VerticalOffset + distance_down);
                }

                // The first and last fields override the margin logic and pin the list fully to
                // the top or bottom.
                if (valText == items.FirstOrDefault())
                {
                    vp.ScrollToVerticalOffset(0);
                }

                if (valText == items.LastOrDefault())
                {
                    vp.ScrollToVerticalOffset(vp.ExtentHeight - vp.ViewportHeight);
                }
            }
        }


        /// <summary>
        /// データ書込（保存）
        /// </summary>
        /// <param name="inputData"></param>
        static void SaveData(List<InputListData> inputData)
        {

            // Overwrites the new-format file with a header and then one row per question in domain
            // order; empty answers are written as empty values.
            string file_path = Common.Get_CsvFilePath("Evaluation_WHODAS.csv");


            using (var writer = new CsvFileWriter(file_path))
            {
                // header
                CsvRow header = new CsvRow();
                header.Add("DataID");
                header.Add("DataName");
                header.Add("DataValue");
                writer.WriteRow(header);

                // values
                foreach (InputListData item in inputData)
                {
                    foreach (InputQuestionData que in item.Questions)
                    {
                        CsvRow row = new CsvRow();
                        row.Add(que.Data_ID);
                        row.Add(que.Text);
                        row.Add(que.Val);
                        writer.WriteRow(row);
                    }
                }

                writer.Close();
            }
        }


        /// <summary>
        /// 旧データ変換処理用のデータ読込処理
        /// </summary>
        /// <returns></returns>
        public static Hashtable ReadData()
        {
            try
            {
                // The legacy file name has no underscore; it is converted only if the new-format
                // file does not exist yet.
                string file_path = Common.Get_CsvFilePath("EvaluationWHODAS.csv");

                if (File.Exists(file_path) && !File.Exists(Common.Get_CsvFilePath("Evaluation_WHODAS.csv")))
                {
                    Hashtable ht = Common.ReadData("EvaluationWHODAS.csv", 1);
                    List<InputListData> data = Generate_InputListData();

                    foreach (InputListData item in data)
                    {
                        foreach (InputQuestionData que in item.Questions)
                        {
                            // Legacy values are matched by Old_ID, and items absent from the old
                            // file become empty.
                            que.Val = ht.ContainsKey(que.Old_ID) ? Convert.ToString(ht[que.Old_ID]) : "";
                        }
                    }

                    // Writes the converted values in the new format, so the read below picks them
                    // up.
                    SaveData(data);

                    // 旧データ削除
                    try
                    {
                        // A failed delete is ignored; the old file is not converted again while
                        // the new file exists, and the new file is read below.
                        File.Delete(file_path);
                    }
                    catch { }
                }
                // Read on every call, whether or not a conversion just ran.
                return Common.ReadData("Evaluation_WHODAS.csv", 2);
            }
            catch (Exception ex)
            {
                // Any failure is logged and an empty table is returned, so LoadData then leaves
                // every answer blank.
                LogOut.Write(ex, LogOut.LogLevel.Normal);
                return new Hashtable();
            }
        }
    }
}


namespace DRABEVEL.Component
{
    class Common
    {
        /// <summary>
        /// Lazily yields every descendant of type T in depth-first pre-order, descending even into
        /// matching elements. For example, a TextBox A containing a TextBox B yields A and then B.
        /// A null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChilds<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null) yield break;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                DependencyObject ithChild = VisualTreeHelper.GetChild(depObj, i);
                T t;
                if (ithChild == null) continue;
                else if ((t = ithChild as T) != null) yield return t;
                // Recursion nests one iterator per tree level, so deep trees cost more per yielded
                // element.
                foreach (T childOfChild in Common.FindVisualChilds<T>(ithChild)) yield return childOfChild;
            }
        }
    }
}
