/*
 * Collects a comment for a record folder, then saves it with the record data, keeps only a locked
 * bracket prefix, or deletes the folder. The constructor splits off a leading "[...]" block as a
 * prefix. The TextChanged handler puts that prefix back after every edit and strips brackets
 * everywhere else. Save checks the text when TAKCooperation is on, regenerates and writes the CSV2
 * data, writes Comment.txt, and updates the current patient's last-measure time from the folder
 * name. Discard deletes the folder on a background thread after other recording work finishes, and
 * a voice note is handled through modal recorder and player windows.
 */
using DRABEVEL.Lib;
using DRABEVEL.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DRABEVEL
{
    /// <summary>
    /// Comment.xaml の相互作用ロジック
    /// </summary>
    public partial class Comment : Window
    {
        /// <summary>
        /// Set only when the incoming comment starts with a "[...]" block. It turns on prefix
        /// enforcement in the TextChanged handler and makes the close button write that prefix to
        /// Comment.txt.
        /// </summary>
        private bool lockDefaultComment;
        /// <summary>
        /// Folder that receives Comment.txt, the CSV2 data and comment.wav; discard deletes this
        /// same folder.
        /// </summary>
        private string folderPath;
        /// <summary>
        /// Set by the back button just before closing, so the code that opened the window can tell
        /// a back request apart from save, close or discard.
        /// </summary>
        public bool IsBack;

        /// <summary>
        /// Shared by all instances: the constructor sets it and Window_Closed clears it, so IsOpen
        /// reflects the most recent open or close.
        /// </summary>
        private static bool isOpen;
        public static bool IsOpen { get { return isOpen; } }
        /// <summary>
        /// Leading "[...]" block of the initial comment, including its closing bracket; stays empty
        /// when there is none.
        /// </summary>
        private string defaultComment = "";
        /// <summary>
        /// Kept in a field because the confirmation is shown modeless and answers later through its
        /// sendButtonPressed event.
        /// </summary>
        private AlertDialog dialogue_RemoveCheck;

        public Comment(string comment, string path = null, bool isBackVisible = false)
        {
            isOpen = true;
            InitializeComponent();

            if (TAKCooperation.IsEnabled)
            {
                btnMic_Add.Visibility = Visibility.Collapsed;
            }

            MainWindow.ChargeDataBinding(this);

            //デフォルトコメントの分別
            if (comment != "" && comment.First() == '[' && comment.IndexOf(']') != -1)
            {
                // The prefix is cut at the first ']', so "[AB]note" gives "[AB]" (length 4). A
                // comment that starts with '[' but has no ']' gets no prefix.
                defaultComment = comment.Substring(0, comment.IndexOf(']') + 1);
                lockDefaultComment = true;
            }

            //フォルダパスの分別
            if (path != null)
            {
                this.folderPath = path;
            }
            else
            {
                // Without an explicit path the comment goes to the folder that BodyFile currently
                // reports as the record folder.
                this.folderPath = BodyFile.Record_PathFolder;
            }

            //テキストボックスにコメントを表示
            txtBoxComment.Text = comment;

            // Collapsed rather than Hidden, so the back button takes no layout space when it is
            // not offered.
            btnBack.Visibility = isBackVisible ? Visibility.Visible : Visibility.Collapsed;

        }

        /// <summary>
        /// ウィンドウを閉じるボタンを押したときの処理
        /// <para>コメントを保存しウィンドウを閉じる</para>
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing without saving keeps only the locked prefix. Comment.txt is overwritten with
            // the prefix plus a line break, and anything typed after it is dropped. With no
            // prefix, nothing is written.
            if (lockDefaultComment)
            {
                string path = System.IO.Path.Combine(folderPath, "Comment.txt");
                TextWriter tw = new StreamWriter(path);
                tw.WriteLine(this.defaultComment);
                tw.Close();
            }
            this.Close();
        }

        /// <summary>
        ///「保存」ボタンをクリックしたときに動作する
        /// 　記録情報を保存してから記録ファイルを閉じる
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // With TAKCooperation on, a non-empty message from CheckCommentData rejects the text.
            // The modal alert appears and the method returns before anything is written, leaving
            // this window open for correction.
            if (TAKCooperation.IsEnabled)
            {
                string Msg = TAKCooperation.CheckCommentData(txtBoxComment.Text, true);
                if (Msg != "")
                {
                    string title = Application.Current.TryFindResource("Botton_Save").ToString();
                    AlertDialog ad = new AlertDialog(title, Msg, AlertDialog.typeButton.OK, true);
                    ad.Owner = this;
                    ad.ShowDialog();
                    return;
                }
            }

            //CSV2ファイルを保存してからフォルダを閉じる
            CSV2_Generate.GenerateAllCSV2(folderPath);         //記録情報を生成
            CSV_Output.CSV2_Save(folderPath, false);           //記録情報を保存

            //コメント
            var path = System.IO.Path.Combine(folderPath, "Comment.txt");
            // WriteAllText replaces any earlier Comment.txt with the text exactly as shown, prefix
            // included and with no trailing line break, unlike the close button's WriteLine.
            System.IO.File.WriteAllText(path, txtBoxComment.Text);

            // The saved folder is stored on MainWindow, and its type is Course while a course run
            // is active, otherwise File.
            MainWindow.LastRecordedPath = folderPath;
            if (CourseResult.CourseExecuteHelper.courseExecuteActive)
            {
                MainWindow.LastRecordedType = MainWindow.RecordedType.Course;
            }
            else
            {
                MainWindow.LastRecordedType = MainWindow.RecordedType.File;
            }

            // The folder name is read as fixed-position fields: characters 0-3 year, 4-5 month,
            // 6-7 day, 9-10 hour, 12-13 minute and 15-16 second. Characters 8, 11 and 14 are
            // skipped as separators. If any field fails to parse, the patient record is left as it
            // was.
            string dirname = Path.GetFileNameWithoutExtension(folderPath);
            DateTime date = DateTime.MinValue;
            if (int.TryParse(dirname.Substring(0, 4), out int year)
                && int.TryParse(dirname.Substring(4, 2), out int month)
                && int.TryParse(dirname.Substring(6, 2), out int day)
                && int.TryParse(dirname.Substring(9, 2), out int hour)
                && int.TryParse(dirname.Substring(12, 2), out int minute)
                && int.TryParse(dirname.Substring(15, 2), out int second))
            {
                // Only a fully parsed name updates the current patient's LastMeasure and stores it
                // through ModifyPatient.
                date = new DateTime(year, month, day, hour, minute, second);
                WorkSpace.myPatient.LastMeasure = date;
                PatientModel.ModifyPatient(WorkSpace.myPatient);
            }


            this.Close();
        }

        /// <summary>
        /// コメント欄が変更されたときに動く
        /// 改行などの制限をはかる
        /// </summary>
        private void txtBoxComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            //デフォルトコメントが存在し入力されている場合
            if (lockDefaultComment)
            {
                //置換を再帰的に呼ばないようにする
                string newComment = txtBoxComment.Text;

                //デフォルトコメントを削るような入力がされた場合
                if (txtBoxComment.Text.Length < this.defaultComment.Length)
                {
                    // Text shorter than the prefix means part of the prefix was deleted, so the
                    // whole prefix is restored and nothing else is kept. With prefix "[A]" (length
                    // 3), deleting its ']' from "[A]" leaves "[A" (length 2), and the box goes
                    // back to "[A]".
                    newComment = defaultComment;
                }
                //元々のデフォルトコメントの部分が変更される場合
                else if (txtBoxComment.Text.Substring(0, defaultComment.Length) != this.defaultComment)
                {
                    //元コメントから[]を全削除したものを反映
                    int indexLastBracket = txtBoxComment.Text.LastIndexOf(']'); //最後にある[]を使う
                    // Everything up to the last ']' is treated as the damaged prefix and dropped.
                    // With prefix "[A]", typing X in front gives "X[A]hi". The last ']' is at
                    // index 3, which leaves "hi", and the result is "[A]hi".
                    if (indexLastBracket != -1)
                    {
                        newComment = txtBoxComment.Text.Remove(0, indexLastBracket + 1);
                        newComment = defaultComment + newComment;
                    }
                    //最後の[]とデフォルトコメントが正常に一致しない場合
                    else
                    {
                        int indexBracket = txtBoxComment.Text.IndexOf('[');
                        if (indexBracket != -1)
                        {
                            // Here the ']' itself was deleted, so the text is one character
                            // shorter than expected and only prefix length minus one characters
                            // are dropped. "[Ahi" with prefix "[A]" loses 2 characters, keeps
                            // "hi", and becomes "[A]hi".
                            newComment = txtBoxComment.Text.Remove(0, defaultComment.Length - 1);
                            newComment = defaultComment + newComment;
                        }
                        //すべての[]を削除してもデフォルトコメントと一致してない場合
                        else
                        {
                            // No bracket remains at all, for example when the prefix was selected
                            // and typed over. The whole typed text is kept and the prefix is put
                            // back in front of it.
                            newComment = defaultComment + txtBoxComment.Text;
                        }
                    }
                }

                //とりあえずコメントの内容を保存
                txtBoxComment.TextChanged -= txtBoxComment_TextChanged;
                //else ifで引っかかっている場合がある
                txtBoxComment.Text = defaultComment + newComment.Substring(defaultComment.Length).Replace("[", "").Replace("]", "");

                //保存時のカーソル位置がデフォルトコメント以前だった場合は、修正のちの位置をコメントの先頭にする
                if (txtBoxComment.CaretIndex < defaultComment.Length)
                {
                    // Rewriting Text can leave the caret inside or before the prefix, so the caret
                    // is moved to just after the prefix and typing continues in the editable part.
                    txtBoxComment.CaretIndex = defaultComment.Length;
                }
                // The rewrite above ran with the handler detached so it did not re-enter itself;
                // reattaching here restores enforcement for the next user edit. That rewrite also
                // strips brackets after the prefix, turning "[A]x[y]" into "[A]xy", so the
                // prefix's ']' stays the last one, which the LastIndexOf branch relies on.
                txtBoxComment.TextChanged += txtBoxComment_TextChanged;

            }
            //デフォルトコメントがない場合
            else
            {
                //置換を再帰的に呼ばないようにする
                txtBoxComment.TextChanged -= txtBoxComment_TextChanged;
                // Without a prefix every bracket is removed, so typing cannot create a prefix. The
                // handler is detached, so neither assignment re-enters it.
                txtBoxComment.Text = txtBoxComment.Text.Replace("[", "");
                txtBoxComment.Text = txtBoxComment.Text.Replace("]", "");
                txtBoxComment.TextChanged += txtBoxComment_TextChanged;
            }
        }

        /// <summary>
        /// 記録情報を破棄するときに動く
        /// </summary>
        private void btnDiscard_Click(object sender, RoutedEventArgs e)
        {
            // The window stays disabled while the modeless confirmation is open and is enabled
            // again only on cancel.
            this.IsEnabled = false;
            dialogue_RemoveCheck = new AlertDialog(
        Application.Current.TryFindResource("CheckDialog_RemoveRecordedFile_Title").ToString(),
        Application.Current.TryFindResource("CheckDialog_RemoveRecordedFile_Message").ToString(),
        AlertDialog.typeButton.CANCEL_OK, false);
            dialogue_RemoveCheck.sendButtonPressed += dialogue_RemoveCheck_sendButtonPressed;
            dialogue_RemoveCheck.Show();
        }

        private void dialogue_RemoveCheck_sendButtonPressed(bool cancel, bool ok)
        {
            if (ok)
            {
                // Deletion runs on its own thread so the wait does not block the UI. The window
                // closes at once without waiting for the thread to finish.
                System.Threading.Thread th = new System.Threading.Thread(() =>
                {
                    //フォルダ削除
                    WorkSpace.RecordedFileWillBeDestroyed = true;

                    string path = folderPath;
                    // The thread checks every 500 ms until no video conversion, record-file close
                    // or File_Mapping addition is in progress. It then waits one more second
                    // before deleting.
                    while (BodyFile.convertingVideo || BodyFile.Closing_RecordFile || File_Mapping.AddCounting > 0)
                    {
                        System.Threading.Thread.Sleep(500);
                    }

                    try
                    {
                        System.Threading.Thread.Sleep(1000);
                        DirectoryInfo di = new DirectoryInfo(path);
                        // The read-only attribute is cleared on the folder itself before the
                        // recursive delete.
                        di.Attributes = di.Attributes & ~FileAttributes.ReadOnly;
                        di.Delete(true);
                        // The RecordedFileWillBeDestroyed flag, raised at the start of the thread,
                        // is cleared only after a successful delete. If deletion throws, the
                        // exception is logged at Debug level and the flag stays set.
                        WorkSpace.RecordedFileWillBeDestroyed = false;
                    }
                    catch (Exception ex)
                    {
                        LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    }

                });
                th.Start();

                this.Close();
            }
            else
            {
                this.IsEnabled = true;
            }

        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the shared open flag and passes activation back to the owning window, if
            // there is one.
            isOpen = false;
            if (this.Owner != null)
                this.Owner.Activate();
        }

        private void btnMic_Add_Click(object sender, RoutedEventArgs e)
        {
            // The click handler runs on the UI thread, so Dispatcher.Invoke changes the icon at
            // once. The blue icon marks the recorder as active while its modal window is open.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                imgMic_Add.Source = (BitmapSource)Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Add_Blue_.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }));
            // The recorder gets the record folder and is sized to one sixth of the main window
            // each way, centred on and owned by that window. ShowDialog blocks until the recorder
            // closes.
            Mic_Record win = new Mic_Record(folderPath);
            win.Height = MainWindow.myMainWindows.ActualHeight / 6;
            win.Width = MainWindow.myMainWindows.ActualWidth / 6;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.Owner = MainWindow.myMainWindows;
            win.ShowDialog();

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                imgMic_Add.Source = (BitmapSource)Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Add_White_.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            }));
            // If comment.wav exists after recording, the play button replaces the add button.
            // Hidden keeps the layout space the hidden button used.
            if (System.IO.File.Exists(folderPath + "\\comment.wav") == true)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    imgMic_Add.Source = (BitmapSource)Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Add_White_.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    btnMic_Add.Visibility = Visibility.Hidden;
                    btnMic_Play.Visibility = Visibility.Visible;

                }));
            }
        }

        private void btnMic_Play_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                imgMic_Play.Source = (BitmapSource)Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Play_Blue_.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }));

            // The player opens the folder's comment.wav and is one sixth of the main window's
            // height and one fifth of its width.
            Mic_Player win = new Mic_Player(folderPath + "\\comment.wav");
            win.Height = MainWindow.myMainWindows.ActualHeight / 6;
            win.Width = MainWindow.myMainWindows.ActualWidth / 5;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.Owner = MainWindow.myMainWindows;
            win.ShowDialog();

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                imgMic_Play.Source = (BitmapSource)Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Play_White_.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            }));
            // If comment.wav is gone after playback, the add button comes back in place of the
            // play button.
            if (System.IO.File.Exists(folderPath + "\\comment.wav") == false)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    imgMic_Add.Source = (BitmapSource)Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Add_White_.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    btnMic_Add.Visibility = Visibility.Visible;
                    btnMic_Play.Visibility = Visibility.Hidden;
                }));
            }
        }

        /// <summary>
        /// 「破棄」または 「保存」と同じ機能をキーで実行する
        /// <para>F1キー：破棄      F2キー：保存</para>
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // The click handlers do not use sender or args, so null is passed for both.
            if (e.Key == Key.F1) btnDiscard_Click(null, null);
            else if (e.Key == Key.F2) BtnSave_Click(null, null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(this);
            this.Activate();
            // Turning Topmost on and then off raises the window above others without leaving it
            // pinned on top.
            this.Topmost = true;
            this.Topmost = false;
            this.Focus();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            this.IsBack = true;
            this.Close();
        }
    }
}
