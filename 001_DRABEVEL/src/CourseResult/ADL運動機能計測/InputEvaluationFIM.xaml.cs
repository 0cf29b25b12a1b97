/*
 * Shows a window where the thirteen lettered items A to M, grouped under four headings, are each
 * scored by typing a value or clicking one of the buttons in the item's row. On load it reads the
 * saved values into the question objects, takes a snapshot of them, binds the groups to the list
 * and restyles the row buttons by the walk score passed to the constructor. OK checks every text
 * box, saves the CSV on a worker call and raises DataChanged. Closing compares the values against
 * the snapshot and asks before discarding. ReadData first moves values from the older
 * EvaluationFIM.csv layout into Evaluation_FIM.csv when only the older file exists.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections;
using System.Threading.Tasks;
using System.IO;
using System.Windows.Media;




namespace DRABEVEL.CourseResult.ADL運動機能計測
{
    public partial class InputEvaluationFIM : Window
    {
        /// <summary>
        /// One scored item. Data_ID is its key in Evaluation_FIM.csv, Old_ID its key in the older
        /// EvaluationFIM.csv, and Val is the only member that can change after construction; it
        /// holds the entered score as text, with "" meaning not entered.
        /// </summary>
        protected class InputQuestionData
        {
            public string Data_ID { get; private set; } = "";
            public string No { get; private set; } = "";
            public string Text { get; private set; } = "";
            public string Val { get; set; } = "";
            public string Old_ID { get; private set; } = "";

            public InputQuestionData(string dataID, string no, string text, string oldID)
            {
                this.Data_ID = dataID;
                this.No = no;
                this.Text = text;
                this.Old_ID = oldID;
            }
        }

        /// <summary>
        /// A titled group of items shown together in the list; Questions is set by object
        /// initializer, so it is null until assigned.
        /// </summary>
        protected class InputListData
        {
            public string Classification { get; private set; } = "";
            public List<InputQuestionData> Questions { get; set; }
            public bool IsMultiLine { get; set; }

            public InputListData(string classification)
            {
                this.Classification = classification;
            }
        }

        public event EventHandler DataChanged;
        
        /// <summary>
        /// Height after InitializeComponent, restored when the minimize button toggles back from
        /// the 50-unit strip.
        /// </summary>
        private readonly double _backupHeight;
        /// <summary>
        /// Selects, through the thresholds in the AdaptButtonGrayScale*Level methods, which style
        /// each score button gets.
        /// </summary>
        private readonly int _walkScore;
        /// <summary>
        /// Data_ID to Val snapshot taken after loading and again just before saving; Window_Closing
        /// treats any difference from it as unsaved input.
        /// </summary>
        private Dictionary<string, string> _backupData;

        /// <summary>
        /// Each window gets its own fresh lists, so ReadData's migration, which calls
        /// Generate_InputListData again, never touches the objects bound to the screen.
        /// </summary>
        List<InputListData> _inputData = Generate_InputListData();
        



        /// <summary>
        /// Builds new objects on every call; the thirteen Data_ID values are distinct, which
        /// GetInputDataDic relies on because it uses Dictionary.Add.
        /// </summary>
        protected static List<InputListData> Generate_InputListData()
        {
            return new List<InputListData>(new InputListData[]
            {
                new InputListData("セルフケア")
                {
                    Questions = new List<InputQuestionData>(new InputQuestionData[]
                            {
                                new InputQuestionData("FIM_セルフケア_A", "A", "食事(箸・スプーン)", "Fim_Eating"),
                                new InputQuestionData("FIM_セルフケア_B", "B", "整容", "Fim_Grooming"),
                                new InputQuestionData("FIM_セルフケア_C", "C", "清拭", "Fim_Bathing"),
                                new InputQuestionData("FIM_セルフケア_D", "D", "更衣(上半身)", "Fim_DressingUpperBody"),
                                new InputQuestionData("FIM_セルフケア_E", "E", "更衣(下半身)", "Fim_DressingLowerBody"),
                                new InputQuestionData("FIM_セルフケア_F", "F", "トイレ動作", "Fim_Toileting")
                            })
                },
                new InputListData("排泄")
                {
                    Questions = new List<InputQuestionData>(new InputQuestionData[]
                            {
                                new InputQuestionData("FIM_排泄_G", "G", "排尿コントロール", "Fim_BladderManagement"),
                                new InputQuestionData("FIM_排泄_H", "H", "排便コントロール", "Fim_BowelManagement")
                            })
                },
                new InputListData("移乗")
                {
                    Questions = new List<InputQuestionData>(new InputQuestionData[]
                            {
                                new InputQuestionData("FIM_移乗_I", "I", "ベッド、椅子、車椅子", "Fim_TransfersBedChairWheelchair"),
                                new InputQuestionData("FIM_移乗_J", "J", "トイレ", "Fim_TransfersToilet"),
                                new InputQuestionData("FIM_移乗_K", "K", "浴槽、シャワー", "Fim_TransfersBathShower")
                            })
                },
                new InputListData("移動"){
                    Questions = new List<InputQuestionData>(new InputQuestionData[]
                            {
                                new InputQuestionData("FIM_移動_L", "L", "歩行、車椅子", "Fim_WalkWheelchair"),
                                new InputQuestionData("FIM_移動_M", "M", "階段", "Fim_Stairs")
                            })
                }
            });
        }


        
        public InputEvaluationFIM(int walkScore)
        {
            MainWindow.ChargeDataBinding(this);

            // Height is read only after InitializeComponent so the value set by the markup is
            // captured.
            this.InitializeComponent();
            this._backupHeight = this.Height;
            this._walkScore = walkScore;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.txt_code.Text = WorkSpace.myPatient.Code;
            
            // Values must be loaded before the snapshot, or every loaded value would later count
            // as an unsaved change.
            this.LoadData();
            this._backupData = this.GetInputDataDic();
            this.iscList.ItemsSource = this._inputData;
            // Forcing layout here makes the item rows exist before the visual searches in
            // AdaptRowGrayScale and the timer run.
            this.InvalidateVisual();
            this.UpdateLayout();
            // The three calls together cover all thirteen letters; rows A, C, D, E, F, I, K and L
            // use four style levels, B, G, H and J three, and M five.
            this.AdaptRowGrayScale(new List<string> { "A", "C", "D", "E", "F", "I", "K", "L" }, 4);
            this.AdaptRowGrayScale(new List<string> { "B", "G", "H", "J" }, 3);
            this.AdaptRowGrayScale(new List<string> { "M" }, 5);
            
            // No Interval is set, so the timer runs at its default rate while the window is open
            // and keeps every button's Tag in step with its text box, including changes that raise
            // no TextChanged event; it is stopped when the window closes.
            var timer = new System.Windows.Threading.DispatcherTimer();
            timer.Tick += (object s, EventArgs args) =>
            {
                foreach (var tb in Common.FindChild<TextBox>(this.iscList))
                {
                    this.ValTextBox_TextChanged(tb, null);
                }
            };
            timer.Start();
            this.Closed += (object s2, EventArgs args2) => timer.Stop();

            // Queued on the dispatcher so focus is set after the pending layout work, on the first
            // text box found in the list.
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                Task.Delay(0);
                Common.FindChild<TextBox>(this.iscList).FirstOrDefault()?.Focus();
            }));
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Maximizing is undone at once, so the window only has normal and minimized states.
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Dictionary<string, string> nowData = this.GetInputDataDic();

            // Both dictionaries come from the same _inputData, so every key in the snapshot exists
            // in nowData; a change counts only once it has reached a question's Val.
            if (this._backupData.Any(data => nowData[data.Key] != data.Value))
            {
                string title = "破棄確認";
                string txt = "入力内容が変更されています。破棄しますか？";
                var dlg = new AlertDialog(title, txt, AlertDialog.typeButton.CANCEL_OK, true);
                dlg.ShowDialog();
                // Cancel keeps the window open and leaves EvaluationDialog set; OK discards the
                // input and lets the close go on.
                if (dlg.CancelPressed == true)
                {
                    e.Cancel = true;
                    return;
                }
                else
                {
                    Common.FocusedMainWindow();
                }
            }
            // Cleared only when the window really closes.
            CourseResultHelper.EvaluationDialog = null;
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            int minHeight = 50;
            // Toggles between a 50-unit strip and the stored height; a window whose stored height
            // is itself 50 cannot leave that size.
            this.Height = ((this.Height == minHeight) ? this._backupHeight : minHeight);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            bool isAllEmpty = true;

            // A box is valid when empty or when its text equals the content of some button in the
            // same StackPanel; for example "5" passes only if a "5" button exists in that row. The
            // first invalid box shows the error and stops, and nothing is saved.
            foreach (var tbx in Common.FindChild<TextBox>(this.iscList))
            {
                bool isRight = tbx.Text == "" || (tbx.Parent as StackPanel).Children.OfType<Button>().Any((Button btn) =>
                {
                    return Convert.ToString(btn.Content) == tbx.Text;
                });

                if (!isRight)
                {
                    string title = "入力エラー";
                    string txt = "入力内容が正しくありません。";
                    var msgDialog = new AlertDialog(title, txt, AlertDialog.typeButton.OK, true);
                    msgDialog.ShowDialog();
                    return;
                }
                if (tbx.Text != "")
                {
                    isAllEmpty = false;
                }
            }

            // Resetting the snapshot before the save makes the Close at the end pass
            // Window_Closing without the discard prompt.
            this._backupData = this.GetInputDataDic();
            // Disabling the window blocks a second OK click while the save runs.
            this.IsEnabled = false;

            Common.OpenResultThread(() =>
            {
                InputEvaluationFIM.SaveData(this._inputData);
                string filePath = Common.Get_CsvFilePath("Evaluation_FIM.csv");
                string filePath2 = Common.Get_CsvFilePath("Evaluation_FIM_Copy.csv");
                // With every item empty, the file just written is moved to a copy, so
                // Evaluation_FIM.csv no longer exists, yet the report export below still has a
                // file to read.
                if (isAllEmpty)
                {
                    File.Copy(filePath, filePath2);
                    File.Delete(filePath);
                }
                if (this.DataChanged != null)
                {
                    // ExportTime is read only after the DataChanged handlers have run, then passed
                    // to the report export.
                    Common.myCustomeEventArgs exportTime = new Common.myCustomeEventArgs();
                    this.DataChanged(this, exportTime);
                    
                    CourseResultHelper.AutoOutput_ReportCsv(isAllEmpty ? filePath2 : filePath, "FIM", exportTime.ExportTime);
                }
                // The temporary copy is removed after the export, so an all-empty save leaves
                // neither file behind.
                if (isAllEmpty)
                {
                    File.Delete(filePath2);
                }
                Close();
            }, this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void scrollBar_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Each arrow image is hidden when the view is at its end in that direction, e.g. the
            // up arrow at offset 0.
            if (this.scrollBar.VerticalOffset == 0.0)
            {
                this.img_scroll_up.Visibility = Visibility.Hidden;
            }
            else
            {
                this.img_scroll_up.Visibility = Visibility.Visible;
            }

            if (this.scrollBar.VerticalOffset + this.scrollBar.ViewportHeight >= this.scrollBar.ExtentHeight)
            {
                img_scroll_down.Visibility = Visibility.Hidden;
            }
            else
            {
                img_scroll_down.Visibility = Visibility.Visible;
            }
        }

        private void ValTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Select-all is queued on the dispatcher to run after the focus change finishes
            // handling.
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                Task.Delay(0);
                ((TextBox)sender).SelectAll();
            }));

            this.ListScrollAdjustment(sender as TextBox);
        }

        private void ValTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                FocusNavigationDirection direction = (Keyboard.Modifiers == ModifierKeys.Shift) ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next;
                List<TextBox> tbxList = Common.FindChild<TextBox>(this.iscList);
                
                // On the first box with Shift+Enter, or the last box with Enter, the method
                // returns without marking the key handled, so focus stays where it is.
                if ((direction == FocusNavigationDirection.Previous && sender == tbxList.FirstOrDefault()) ||
                    (direction == FocusNavigationDirection.Next && sender == tbxList.LastOrDefault()))
                {
                    return;
                }

                var fe = FocusManager.GetFocusedElement(this) as FrameworkElement;
                if (fe != null)
                {
                    // Focus moves from the currently focused element, not from the sender, in
                    // normal tab order.
                    fe.MoveFocus(new TraversalRequest(direction));
                }

                // Only Enter is marked handled; other keys reach the text box as usual.
                e.Handled = true;
            }
        }
        
        /// <summary>
        /// Sets each button's Tag to true only when its content equals the row's text, so one
        /// button per row can show as chosen. The timer calls this with null event args, which the
        /// method never reads.
        /// </summary>
        private void ValTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tbx = (sender as TextBox);

            foreach (Button btn in (tbx.Parent as StackPanel).Children.OfType<Button>())
            {
                btn.Tag = (Convert.ToString(btn.Content) == tbx.Text);
            }
        }

        private void ValButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (sender as Button);
            TextBox tbx = (btn.Parent as StackPanel).Children.OfType<TextBox>().FirstOrDefault();

            string btnText = Convert.ToString(btn.Content);
            // Clicking the button that is already chosen clears the value; any other button
            // replaces it with its content.
            tbx.Text = (tbx.Text == btnText) ? "" : Convert.ToString(btn.Content);
        }

        private Dictionary<string, string> GetInputDataDic()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();

            foreach (var data in this._inputData)
            {
                foreach (var question in data.Questions)
                {
                    // Add throws on a duplicate Data_ID; the generated list has none.
                    d.Add(question.Data_ID, question.Val);
                }
            }

            return d;
        }

        private void LoadData()
        {
            Hashtable savedData = InputEvaluationFIM.ReadData();
            
            foreach (var data in this._inputData)
            {
                foreach (var question in data.Questions)
                {
                    // An id missing from the Hashtable gives null, which Convert.ToString turns
                    // into "", so unsaved items and a failed read both show as empty.
                    question.Val = Convert.ToString(savedData[question.Data_ID]);
                }
            }
        }

        private void ListScrollAdjustment(TextBox valText)
        {
            // The climb starts at the text box's parent and steps up at least once before testing,
            // stopping at the nearest ScrollViewer above that level or at the root.
            DependencyObject finder = VisualTreeHelper.GetParent(valText);
            do
            {
                finder = VisualTreeHelper.GetParent(finder);
            }
            while ((finder != null) && !(finder is ScrollViewer));

            if (finder is ScrollViewer)
            {
                var tbxList = Common.FindChild<TextBox>(this.iscList);
                var scrollViewer = (ScrollViewer)finder;

                // p is the box's top edge in the viewer's coordinates; the 15-unit margin keeps a
                // little space around the focused box.
                double p = valText.TranslatePoint(new Point(0, 0), scrollViewer).Y;
                double extra20Up = p - 15;
                double extra20Down = (p + valText.ViewportHeight - scrollViewer.ViewportHeight + 15);

                // Example: p = 5 gives extra20Up = -10, so the view scrolls up 10 units and the
                // box sits 15 units below the top edge.
                if (extra20Up < 0)
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + extra20Up);
                }
                // Positive when the box plus the margin runs past the bottom of the viewport; the
                // view then scrolls down by exactly that overshoot.
                if (0 < extra20Down)
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + extra20Down);
                }

                // The first and last boxes override the margins and snap to the very top or bottom
                // of the scroll range.
                if (valText == tbxList.FirstOrDefault())
                {
                    scrollViewer.ScrollToVerticalOffset(0);
                }
                if (valText == tbxList.LastOrDefault())
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.ExtentHeight - scrollViewer.ViewportHeight);
                }
            }
        }

        private void AdaptRowGrayScale(List<string> rowNoList, int levels)
        {
            // A row is found by a TextBlock whose text is its letter; the buttons restyled are
            // those inside the "row" StackPanel that FindParent returns for it.
            foreach (var rowTxt in Common.FindChild<TextBlock>(this.iscList))
            {
                if (rowNoList.Contains(rowTxt.Text))
                {
                    foreach (var btn in Common.FindChild<Button>(Common.FindParent<StackPanel>(rowTxt, "row")))
                    {
                        // Each button value passes five style names, and the level count picks the
                        // last three, four or all five of them. Example: button "1" in a
                        // three-level row with walk score 5 goes to
                        // AdaptButtonGrayScale3Level(btn, G3, G2, G1); 5 is not below 4 but is
                        // below 6, so it gets RowButton_G2.
                        switch (btn.Content as string)
                        {
                            case "1":
                                this.AdaptButtonGrayScale(btn, levels, "RowButton_G5", "RowButton_G4", "RowButton_G3", "RowButton_G2", "RowButton_G1");
                                break;
                            case "2":
                                this.AdaptButtonGrayScale(btn, levels, "RowButton_G6", "RowButton_G5", "RowButton_G4", "RowButton_G3", "RowButton_G2");
                                break;
                            case "3":
                                this.AdaptButtonGrayScale(btn, levels, "RowButton_G7", "RowButton_G6", "RowButton_G5", "RowButton_G4", "RowButton_G3");
                                break;
                            case "4":
                                this.AdaptButtonGrayScale(btn, levels, "RowButton_G6", "RowButton_G7", "RowButton_G6", "RowButton_G5", "RowButton_G4");
                                break;
                            case "5":
                                this.AdaptButtonGrayScale(btn, levels, "RowButton_G5", "RowButton_G6", "RowButton_G7", "RowButton_G6", "RowButton_G5");
                                break;
                            case "6":
                                this.AdaptButtonGrayScale(btn, levels, "RowButton_G4", "RowButton_G5", "RowButton_G6", "RowButton_G7", "RowButton_G6");
                                break;
                            case "7":
                                this.AdaptButtonGrayScale(btn, levels, "RowButton_G3", "RowButton_G4", "RowButton_G5", "RowButton_G6", "RowButton_G7");
                                break;
                        }
                    }
                }
            }
        }
        
        private void AdaptButtonGrayScale(Button btn, int levels, string s1, string s2, string s3, string s4, string s5)
        {
            // A levels value other than 3, 4 or 5 leaves the style unchanged.
            switch (levels)
            {
                case 3:
                    this.AdaptButtonGrayScale3Level(btn, s3, s4, s5);
                    break;
                case 4:
                    this.AdaptButtonGrayScale4Level(btn, s2, s3, s4, s5);
                    break;
                case 5:
                    this.AdaptButtonGrayScale5Level(btn, s1, s2, s3, s4, s5);
                    break;
            }
        }
        
        private void AdaptButtonGrayScale3Level(Button btn, string StyleNameLower4, string StyleNameLower6, string StyleNameOthers)
        {
            // Thresholds 4 and 6 give three bands: below 4, 4 to 5, and 6 or more.
            btn.Style = ((this._walkScore < 4) ? this.Resources[StyleNameLower4] as Style :
                         (this._walkScore < 6) ? this.Resources[StyleNameLower6] as Style :
                                                 this.Resources[StyleNameOthers] as Style);
        }
        
        private void AdaptButtonGrayScale4Level(Button btn, string StyleNameLower2, string StyleNameLower5, string StyleNameLower8, string StyleNameOthers)
        {
            // Thresholds 2, 5 and 8; for example, button "7" with walk score 9 falls through to
            // its last name, RowButton_G7.
            btn.Style = ((this._walkScore < 2) ? this.Resources[StyleNameLower2] as Style :
                         (this._walkScore < 5) ? this.Resources[StyleNameLower5] as Style :
                         (this._walkScore < 8) ? this.Resources[StyleNameLower8] as Style :
                                                 this.Resources[StyleNameOthers] as Style);
        }
        
        private void AdaptButtonGrayScale5Level(Button btn, string StyleNameLower2, string StyleNameLower4, string StyleNameLower8, string StyleNameLower10, string StyleNameOthers)
        {
            // Thresholds 2, 4, 8 and 10 give five bands; a style name missing from Resources makes
            // the cast give null.
            btn.Style = ((this._walkScore < 2) ? this.Resources[StyleNameLower2] as Style :
                         (this._walkScore < 4) ? this.Resources[StyleNameLower4] as Style :
                         (this._walkScore < 8) ? this.Resources[StyleNameLower8] as Style :
                         (this._walkScore < 10) ? this.Resources[StyleNameLower10] as Style :
                                                  this.Resources[StyleNameOthers] as Style);
        }
        
        private static void SaveData(List<InputListData> inputData)
        {
            // Runs before the new file is written, and while ReadData's migration still has the
            // older EvaluationFIM.csv on disk, so the patient information can still be copied out
            // of it.
            InputEvaluationFIM.Check_InfoFileAndWrite();
            string FilePath = Common.Get_CsvFilePath("Evaluation_FIM.csv");
            using (CsvFileWriter writer = new CsvFileWriter(FilePath))
            {
                // Writes a header row and then one DataID, DataName, DataValue row per item, in
                // list order, replacing the whole file each time.
                CsvRow row = new CsvRow();
                row.Add("DataID");
                row.Add("DataName");
                row.Add("DataValue");
                writer.WriteRow(row);

                foreach (var data in inputData)
                {
                    foreach (var question in data.Questions)
                    {
                        CsvRow row2 = new CsvRow();
                        row2.Add(question.Data_ID);
                        row2.Add(question.Text);
                        row2.Add(question.Val);
                        writer.WriteRow(row2);
                    }
                }
                writer.Close();
            }
        }

        private static void Check_InfoFileAndWrite()
        {
            string filePath = Common.Get_CsvFilePath("EvaluationINFO.csv");
            string filePath2 = Common.Get_CsvFilePath("EvaluationFIM.csv");
            // Copies only once: it does nothing when EvaluationINFO.csv already exists or when
            // there is no older EvaluationFIM.csv to copy from.
            if (File.Exists(filePath) || !File.Exists(filePath2))
            {
                return;
            }
            Hashtable ht = Common.ReadData("EvaluationFIM.csv", 1);
            
            // An older file without PatientInfo_Gender is treated as holding no patient
            // information, and no info file is written.
            if (!ht.ContainsKey("PatientInfo_Gender"))
            {
                return;
            }
            
            // Writes the fixed list of keys in this order under a DataName, DataValue header.
            using (CsvFileWriter writer = new CsvFileWriter(filePath))
            {
                CsvRow row = new CsvRow();
                row.Add("DataName");
                row.Add("DataValue");
                writer.WriteRow(row);
                Common.WriteLineInfo(writer, ht, "PatientInfo_Gender");
                Common.WriteLineInfo(writer, ht, "PatientInfo_Years");
                Common.WriteLineInfo(writer, ht, "PatientInfo_Comment");
                Common.WriteLineInfo(writer, ht, "LocomotorDisorders_Spine");
                Common.WriteLineInfo(writer, ht, "LocomotorDisorders_Hipe_L");
                Common.WriteLineInfo(writer, ht, "LocomotorDisorders_Hipe_R");
                Common.WriteLineInfo(writer, ht, "LocomotorDisorders_Knee_L");
                Common.WriteLineInfo(writer, ht, "LocomotorDisorders_Knee_R");
                Common.WriteLineInfo(writer, ht, "LocomotorDisorders_Shoulder_L");
                Common.WriteLineInfo(writer, ht, "LocomotorDisorders_Shoulder_R");
                Common.WriteLineInfo(writer, ht, "Disease_Cerebrovascular_L");
                Common.WriteLineInfo(writer, ht, "Disease_Cerebrovascular_R");
                Common.WriteLineInfo(writer, ht, "Disease_Neuromuscular_L");
                Common.WriteLineInfo(writer, ht, "Disease_Neuromuscular_R");
                Common.WriteLineInfo(writer, ht, "OtherDisease_Heart");
                Common.WriteLineInfo(writer, ht, "OtherDisease_Respiratory");
                Common.WriteLineInfo(writer, ht, "OtherDisease_Dementia");
                Common.WriteLineInfo(writer, ht, "OtherDisease_CaneUse");
                Common.WriteLineInfo(writer, ht, "OtherDisease_WalkerUse");
                Common.WriteLineInfo(writer, ht, "OtherDisease_WheelchairUse");
                writer.Close();
            }
        }

        public static Hashtable ReadData()
        {
            try
            {
                string filePath = Common.Get_CsvFilePath("EvaluationFIM.csv");
                // Migration runs only when the older file exists and the new one does not; once
                // the new file is written, later calls skip this block.
                if (File.Exists(filePath) && !File.Exists(Common.Get_CsvFilePath("Evaluation_FIM.csv")))
                {
                    Hashtable oldData = Common.ReadData("EvaluationFIM.csv", 1);
                    List<InputListData> inputData = InputEvaluationFIM.Generate_InputListData();
                    foreach (var data in inputData)
                    {
                        foreach (var question in data.Questions)
                        {
                            // Values move from each item's Old_ID to its Data_ID; ids missing from
                            // the older file become "".
                            question.Val = oldData.ContainsKey(question.Old_ID) ? Convert.ToString(oldData[question.Old_ID]) : "";
                        }
                    }
                    InputEvaluationFIM.SaveData(inputData);
                    try
                    {
                        // If this delete fails, the exception is swallowed. The old file then
                        // stays, but is not migrated again while the new file exists.
                        File.Delete(filePath);
                    }
                    catch
                    {
                    }
                }
                // Any exception in the migration or the read is logged, and an empty Hashtable is
                // returned, so the window opens with every item blank.
                return Common.ReadData("Evaluation_FIM.csv", 2);
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
                return new Hashtable();
            }
        }
    }
}
