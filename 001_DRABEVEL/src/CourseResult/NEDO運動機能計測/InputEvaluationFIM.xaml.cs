/*
 * A WPF dialog for entering SIAS and FIM evaluation values for the current course. When it loads,
 * it reads the stored values, first splitting a legacy single CSV into two new CSVs if needed, and
 * fills every TextBox found in the visual tree by its Tag. On OK, a worker thread makes sure the
 * result screen exists and has finished. Then, on the main window's Dispatcher, it collects the
 * text box values, maps them onto the SIAS and FIM templates and writes both CSVs. If DataChanged
 * has subscribers, it raises the event and exports report CSVs. The Old_ID of each template row is
 * the key that links the stored rows to the text box tags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DRABEVEL.CourseResult.NEDO運動機能計測
{
    /// <summary>
    /// InputEvaluationFIM.xaml の相互作用ロジック
    /// </summary>
    public partial class InputEvaluationFIM : Window
    {
        /// <summary>
        /// Toggled by btnMinimize_Click; true while the window is collapsed to its 50-pixel strip.
        /// </summary>
        bool _isMinimized = false;
        /// <summary>
        /// Raised after a successful save, only when it has subscribers. The handlers get a
        /// myCustomeEventArgs, and its ExportTime is read after they return.
        /// </summary>
        public event EventHandler DataChanged;

        /// <summary>
        /// Builds a new list on each call, so filling Val never leaks between callers. The list
        /// order sets the row order of the FIM CSV. Each entry gives the DataID column, the
        /// DataName column and the text box tag.
        /// </summary>
        protected static List<InputData> Generate_InputListData_FIM()
        {
            return new List<InputData>
            {
                new InputData( "FIM_セルフケア_A", "食事(箸・スプーン)","Fim_Eating"),
                new InputData( "FIM_セルフケア_B", "整容","Fim_Grooming"),
                new InputData( "FIM_セルフケア_C", "清拭","Fim_Bathing"),
                new InputData( "FIM_セルフケア_D", "更衣(上半身)","Fim_DressingUpperBody"),
                new InputData( "FIM_セルフケア_E", "更衣(下半身)","Fim_DressingLowerBody"),
                new InputData( "FIM_セルフケア_F", "トイレ動作","Fim_Toileting"),
                new InputData( "FIM_排泄_G", "排尿コントロール","Fim_BladderManagement"),
                new InputData( "FIM_排泄_H", "排便コントロール","Fim_BowelManagement"),
                new InputData( "FIM_移乗_I", "ベッド、椅子、車椅子","Fim_TransfersBedChairWheelchair"),
                new InputData( "FIM_移乗_J", "トイレ","Fim_TransfersToilet"),
                new InputData( "FIM_移乗_K", "浴槽、シャワー","Fim_TransfersBathShower"),
                new InputData( "FIM_移動_L", "歩行、車椅子","Fim_WalkWheelchair"),
                new InputData( "FIM_移動_M", "階段","Fim_Stairs")
            };
        }

        /// <summary>
        /// The first two entries are the affected-side flags. These are stored as "true"/"false"
        /// rather than as the raw box text.
        /// </summary>
        protected static List<InputData> Generate_InputListData_SIAS()
        {
            return new List<InputData>
            {
                new InputData( "SIAS_患側_1", "患側_左","患側_L"),
                new InputData( "SIAS_患側_2", "患側_右","患側_R"),
                new InputData( "SIAS_上肢_1", "上肢_左","Eva_上肢_L"),
                new InputData( "SIAS_上肢_2", "上肢_右","Eva_上肢_R"),
                new InputData( "SIAS_手指_1", "手指_左","Eva_手指_L"),
                new InputData( "SIAS_手指_2", "手指_右","Eva_手指_R"),
                new InputData( "SIAS_股関節_1", "股関節_左","Eva_股関節_L"),
                new InputData( "SIAS_股関節_2", "股関節_右","Eva_股関節_R"),
                new InputData( "SIAS_膝関節_1", "膝関節_左","Eva_膝関節_L"),
                new InputData( "SIAS_膝関節_2", "膝関節_右","Eva_膝関節_R"),
                new InputData( "SIAS_足関節_1", "足関節_左","Eva_足関節_L"),
                new InputData( "SIAS_足関節_2", "足関節_右","Eva_足関節_R")
            };
        }

        /// <summary>
        /// One template row. Only Val is settable; the AddValues methods fill it from tag-keyed
        /// values.
        /// </summary>
        protected class InputData
        {
            public string Data_ID { get; private set; } = "";
            public string Text { get; private set; } = "";
            public string Val { get; set; } = "";
            public string Old_ID { get; private set; } = "";
            public InputData(string dataID, string text, string oldID)
            {
                Data_ID = dataID;
                Text = text;
                Old_ID = oldID;
            }
        }

        public InputEvaluationFIM()
        {
            MainWindow.ChargeDataBinding(this);

            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The table is keyed by tag. A tag with no entry returns null, and Convert.ToString
            // turns that into "", so the box starts empty.
            Hashtable hashTable = ReadData();

            List<TextBox> textBoxList = GetTextBoxes(this);
            foreach (TextBox tb in textBoxList)
            {
                var tag = (string)tb.Tag;
                tb.Text = Convert.ToString(hashTable[tag]);
                // Selection and scrolling are queued with InvokeAsync so that they run after the
                // focus change has been processed.
                tb.GotFocus += new RoutedEventHandler((snd, arg) => {
                    Dispatcher.InvokeAsync(() => {
                        Task.Delay(0);
                        TextBox textBox = (TextBox)snd;
                        textBox.SelectAll();

                        // テキストボックスが表示位置上にある場合
                        var tb_Top = textBox.TranslatePoint(new Point(0, 0), svwScrollViewer).Y;
                        // This is how far the box's bottom edge lies below the viewport. Example:
                        // top 700, height 30, viewport 680 gives 50, so the view scrolls down by
                        // 70, which includes a 20-pixel margin. A box that is fully visible or
                        // above the view gives a value of 0 or less and causes no scroll.
                        var tb_bottom = tb_Top + textBox.ActualHeight - svwScrollViewer.ActualHeight;
                        if (tb_bottom > 0)
                        {
                            svwScrollViewer.ScrollToVerticalOffset(svwScrollViewer.VerticalOffset + tb_bottom + 20);
                        }
                    });
                });
                // Enter injects a synthetic Tab through the InputManager, so focus moves to the
                // next control. If that lands on a Button, focus returns to the text box, so Enter
                // only ever moves between inputs. Handled keeps the Return key itself from going
                // further.
                tb.KeyDown += new KeyEventHandler((snd, arg) => {
                    // EnterキーをTabキーに置換
                    if (arg.Key == Key.Return)
                    {
                        KeyEventArgs keyEvent = new KeyEventArgs(arg.KeyboardDevice, arg.InputSource, arg.Timestamp, Key.Tab);
                        keyEvent.RoutedEvent = Keyboard.KeyDownEvent;
                        InputManager.Current.ProcessInput(keyEvent);
                        var focus = FocusManager.GetFocusedElement(this);
                        if (focus is Button)
                        {
                            ((TextBox)snd).Focus();
                        }
                        arg.Handled = true;
                    }
                });
            }
            // The first box in visual-tree order gets focus with its text selected, so typing
            // replaces it.
            if (textBoxList.Count != 0)
            {
                textBoxList[0].Focus();
                textBoxList[0].SelectAll();
            }
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Clears the shared dialog reference however the window closes: OK, Cancel, the close
            // button or any other path.
            CourseResultHelper.EvaluationDialog = null;
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged by any left-click that no control handled.
            this.DragMove();
        }
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Maximizing is undone at once, so the window keeps its fixed layout.
            if (this.WindowState == WindowState.Maximized)
                this.WindowState = WindowState.Normal;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // Switches between a 50-pixel strip and the fixed 860-pixel height. Restoring always
            // uses 860, not the height the window had before.
            _isMinimized = !_isMinimized;
            if (_isMinimized)
            {
                this.Height = 50;
                return;
            }
            this.Height = 860;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;
            // Runs on a worker thread so the Finished polling below does not freeze the UI.
            // Anything that touches controls or the result screen is sent back through the main
            // window's Dispatcher. The window stays disabled from here on, so OK cannot be pressed
            // twice, and it is closed at the end. It is re-enabled only if saving fails.
            Thread thread = new Thread(() => {
                // If no result screen is open yet, one is opened on the UI thread. The worker then
                // polls its Finished flag every 100 ms before saving. A null result skips the
                // wait.
                if (CourseResultHelper.myCourseResult == null)
                {
                    string courseName = CourseResultHelper.ShowCourseXml.courseInfo.CourseName;
                    MainWindow.myMainWindows.Dispatcher.Invoke(() => {
                        CourseResultHelper.ShowResultScreen(courseName, CourseResultHelper.GetCourseFolderPath, out CourseResultHelper.myCourseResult, false, false);
                    });
                    CourseResult_NEDO運動機能計測 cr_nedo = (CourseResult_NEDO運動機能計測)CourseResultHelper.myCourseResult;
                    while (cr_nedo != null && !cr_nedo.Finished)
                    {
                        Thread.Sleep(100);
                    }
                }
                MainWindow.myMainWindows.Dispatcher.Invoke(() => {
                    try
                    {
                    // Controls are read here on the UI thread. A "✔" box is stored as "1".
                    Hashtable textBox_values = TextBoxList_To_HashTable(GetTextBoxes(this));
                    List<InputData> inputDatas_SIAS = AddValuesToInputListData_SIAS(textBox_values);
                    List<InputData> inputDatas_FIM = AddValuesToInputListData_FIM(textBox_values);
                    SaveData(inputDatas_SIAS, inputDatas_FIM);
                    // Report CSVs are exported only when someone handles DataChanged. Both exports
                    // use the ExportTime the handlers set on the shared args.
                    if(DataChanged != null)
                    {
                        DRABEVEL.CourseResult.ADL運動機能計測.Common.myCustomeEventArgs args = new DRABEVEL.CourseResult.ADL運動機能計測.Common.myCustomeEventArgs();
                        DataChanged(this, args);
                        string folderpath = CourseResultHelper.GetCourseFolderPath;
                        string filepath = System.IO.Path.Combine(folderpath, "Evaluation_SIAS.csv");
                        CourseResultHelper.AutoOutput_ReportCsv(filepath, "SIAS", args.ExportTime);
                        filepath = System.IO.Path.Combine(folderpath, "Evaluation_FIM.csv");
                        CourseResultHelper.AutoOutput_ReportCsv(filepath, "FIM", args.ExportTime);
                    }
                    Close();
                    }
                    catch (Exception ex)
                    {
                        // On failure the window stays open and becomes usable again, so the user
                        // can retry.
                        LogOut.Write(ex, LogOut.LogLevel.Normal);
                        this.IsEnabled = true;
                    }
                });
            });
            thread.Start();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // A box wired to this handler acts as a check mark: any non-empty input becomes "✔"
            // with the caret at the end. Setting Text raises this event again, but the guard stops
            // there because the text is already "✔". An emptied box stays empty.
            if (tb.Text != "" && tb.Text!="✔")
            {
                tb.Text = "✔";
                tb.SelectionStart = tb.Text.Length;
            }
        }

        private void TextBox_KeyDown_ABC(object sender, KeyEventArgs e)
        {
            // A, B or C writes "1A", "1B" or "1C" and marks the key handled, so the letter itself
            // is not typed. All other keys pass through unchanged.
            if(e.Key == Key.A || e.Key == Key.B || e.Key == Key.C)
            {
                TextBox tb = (TextBox)sender;
                tb.Text = "1" + e.Key.ToString();
                tb.SelectionStart = tb.Text.Length;
                e.Handled = true;
                return;
            }
        }

        private Hashtable TextBoxList_To_HashTable(List<TextBox> textBoxes)
        {
            Hashtable hashTable = new Hashtable();
            foreach (TextBox tb in textBoxes)
            {
                // Keys are the box tags. Hashtable.Add throws on a repeated tag, and the OK
                // handler's catch logs that.
                string text = tb.Text=="✔" ? "1" : tb.Text;
                hashTable.Add(tb.Tag, text);
            };
            return hashTable;
        }

        private List<TextBox> GetTextBoxes(System.Windows.DependencyObject target)
        {
            // Recursive depth-first walk in visual-tree order. The children of a TextBox are not
            // searched.
            var textBoxes = new List<TextBox>();
            if (target is TextBox)
            {
                textBoxes.Add((TextBox)target);
                return textBoxes;
            }
            else
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(target); ++i)
                {
                    textBoxes.AddRange(GetTextBoxes(VisualTreeHelper.GetChild(target, i)));
                }
            }
            return textBoxes;
        }

        // inputDatasにvaluesを結合する
        static private List<InputData> AddValuesToInputListData_SIAS(Hashtable ht_values)
        {
            List<InputData> inputDatas = InputEvaluationFIM.Generate_InputListData_SIAS();
            foreach (InputData input in inputDatas)
            {
                // Affected-side rows: a value of "1" becomes "true" and any other present value
                // becomes "false". A tag missing from the table becomes "". Example: an empty box
                // gives "false".
                if (input.Data_ID.Contains("SIAS_患側_"))
                {
                    input.Val = ht_values.ContainsKey(input.Old_ID)
                        ? Convert.ToString(ht_values[input.Old_ID]) == "1"
                            ? "true" : "false"
                        : "";
                }
                else
                { 
                    // Other SIAS rows copy the value as it is. A missing tag gives "".
                    input.Val = ht_values.ContainsKey(input.Old_ID) ? Convert.ToString(ht_values[input.Old_ID]) : "";
                }
            }
            return inputDatas;
        }

        // inputDatasにvaluesを結合する
        static private List<InputData> AddValuesToInputListData_FIM(Hashtable ht_values)
        {
            List<InputData> inputDatas = InputEvaluationFIM.Generate_InputListData_FIM();
            foreach (InputData input in inputDatas)
            {
                // Every FIM row copies the tag's value as it is, or "" when the tag is absent.
                input.Val = ht_values.ContainsKey(input.Old_ID) ? Convert.ToString(ht_values[input.Old_ID]) : "";
            }
            return inputDatas;
        }

        //Old_ID
        static private Hashtable ChangeToTag(Hashtable hashtable, List<InputData> inputDatas)
        {
            Hashtable hashTable = new Hashtable();
            foreach (DictionaryEntry entry in hashtable)
            {
                // The files are keyed by Data_ID, so each key is looked up in the template to find
                // its tag. The value mapping reverses the SIAS step: "true" becomes "1" and
                // "false" becomes "". Other values pass through unchanged.
                var old_key = inputDatas.Find(s => s.Data_ID == Convert.ToString(entry.Key)).Old_ID;
                if (old_key != "")
                {
                    var val = (Convert.ToString(entry.Value) == "true") ? "1" : Convert.ToString(entry.Value) == "false" ? "" : entry.Value;
                    hashTable.Add(old_key, val);
                };
            }
            return hashTable;

        }

        // hashTable2をhashTable1に結合する
        static private Hashtable Merge_HashTables(Hashtable hashtable1, Hashtable hashtable2)
        {
            // Entries already in hashtable1 win on a key clash. hashtable1 is changed in place and
            // returned. The SIAS and FIM tags in the templates never overlap, so here this is a
            // plain union.
            foreach (DictionaryEntry entry in hashtable2)
            {
                if (!hashtable1.ContainsKey(entry.Key))
                {
                    hashtable1.Add(entry.Key, entry.Value);
                }
            }
            return hashtable1;
        }

        static private void SaveData(List<InputData> inputDatas_SIAS, List<InputData> inputDatas_FIM)
        {
            // SIAS is written first. If the FIM write throws, the SIAS file has already been
            // written.
            string folderpath = CourseResultHelper.GetCourseFolderPath;
            string filepath = System.IO.Path.Combine(folderpath, "Evaluation_SIAS.csv");
            WriteData(filepath, inputDatas_SIAS);

            folderpath = CourseResultHelper.GetCourseFolderPath;
            filepath = System.IO.Path.Combine(folderpath, "Evaluation_FIM.csv");
            WriteData(filepath, inputDatas_FIM);
        }

        static private void WriteData(string path, List<InputData> inputDatas)
        {
            // One header row, then one row per template entry in template order.
            using (CsvFileWriter writer = new CsvFileWriter(path))
            {
                var row = new CsvRow();
                row.Add("DataID");
                row.Add("DataName");
                row.Add("DataValue");
                writer.WriteRow(row);

                foreach (InputData input in inputDatas)
                {
                    row = new CsvRow();
                    row.Add(input.Data_ID);
                    row.Add(input.Text);
                    row.Add(input.Val);
                    writer.WriteRow(row);
                }
                writer.Close();
            }
        }

        public static Hashtable ReadData()
        {
            try
            {
                string pastFileName="EvaluationFIM.csv";
                string pastFilePath= DRABEVEL.CourseResult.ADL運動機能計測.Common.Get_CsvFilePath(pastFileName);
                string newFolderPath = CourseResultHelper.GetCourseFolderPath;
                // Migration is skipped only when both new files exist. If either file is missing
                // while the legacy file is present, the legacy data is split and written again.
                bool migrated = System.IO.File.Exists(System.IO.Path.Combine(newFolderPath, "Evaluation_SIAS.csv"))
                    && System.IO.File.Exists(System.IO.Path.Combine(newFolderPath, "Evaluation_FIM.csv"));
                if (System.IO.File.Exists(pastFilePath) && !migrated)
                {
                    // The legacy single file is keyed by the old IDs, which are the text box tags.
                    // It is split into the two new files and then deleted. If the delete fails,
                    // the error is ignored and the file stays, but it is not migrated again once
                    // both new files exist.
                    Hashtable hashtable = DRABEVEL.CourseResult.ADL運動機能計測.Common.ReadData(pastFileName, 1);
                    List<InputData> inputDatas_SIAS = AddValuesToInputListData_SIAS(hashtable);
                    List<InputData> inputDatas_FIM = AddValuesToInputListData_FIM(hashtable);
                    SaveData(inputDatas_SIAS, inputDatas_FIM);

                    try
                    {
                        System.IO.File.Delete(pastFilePath);
                    }
                    catch
                    {

                    }

                }
                // The new files are keyed by Data_ID and are converted to tag keys before merging.
                Hashtable hashtable_SIAS = DRABEVEL.CourseResult.ADL運動機能計測.Common.ReadData("Evaluation_SIAS.csv", 2);
                hashtable_SIAS = ChangeToTag(hashtable_SIAS, InputEvaluationFIM.Generate_InputListData_SIAS());
                Hashtable hashtable_FIM = DRABEVEL.CourseResult.ADL運動機能計測.Common.ReadData("Evaluation_FIM.csv", 2);
                hashtable_FIM = ChangeToTag(hashtable_FIM, InputEvaluationFIM.Generate_InputListData_FIM());
                return Merge_HashTables(hashtable_SIAS, hashtable_FIM);
            }
            catch (Exception ex)
            {
                // Any failure in reading or migrating gives an empty table, which leaves every box
                // blank on load.
                LogOut.Write(ex, LogOut.LogLevel.Normal);
                return new Hashtable();
            }
        }
    }
}
