/*
 * Edits the comment and optional voice note of a record folder, and either saves the changes or
 * rolls them back. The constructor copies any comment.wav to comment.wav.bak. Saving deletes that
 * backup, writes Comment.txt and raises sendUpdateComment. Closing without saving restores the
 * backup, or deletes comment.wav when no backup exists. User edits, new recordings and removed
 * recordings set changesWithOutSafe, which makes the close button ask before closing.
 * Bracket-prefix enforcement works as in the Comment window, and two static flags track whether
 * window slot 1 or 2 is open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DRABEVEL.Properties;

namespace DRABEVEL
{
    /// <summary>
    /// CommentEdit.xaml の相互作用ロジック
    /// </summary>
    public partial class CommentEdit : Window
    {
        private string comment;

        /// <summary>
        /// Treated as a folder: file names such as comment.wav and Comment.txt are appended to it.
        /// </summary>
        private string filePath;

        /// <summary>
        /// Set, together with defaultComment, when the incoming comment starts with a "[...]"
        /// block; it turns on prefix enforcement in TextChanged.
        /// </summary>
        private bool lockDefaultComment;
        private string defaultComment = "";

        public delegate void UpdateComment(string newComment);
        /// <summary>
        /// Raised by SaveChanges with the text just written to Comment.txt.
        /// </summary>
        public event UpdateComment sendUpdateComment;

        /// <summary>
        /// One flag per window slot. The constructor sets the slot chosen by numWindow, and
        /// Window_Closed clears it.
        /// </summary>
        private static bool isOpen_Win1;
        private static bool isOpen_Win2;
        /// <summary>
        /// Slot number: 1 selects the Win1 flag, and any other value selects the Win2 flag.
        /// </summary>
        private short numWindow;

        /// <summary>
        /// Set by any user edit, a new recording or a removed recording. While it is set, the close
        /// button asks whether to save.
        /// </summary>
        private bool changesWithOutSafe;

        public static bool IsOpen_Win1 { get { return isOpen_Win1; } }
        public static bool IsOpen_Win2 { get { return isOpen_Win2; } }
        

        public CommentEdit(string comment, string filePath, short numWindow)
        {
            this.numWindow = numWindow;
            if(numWindow == 1)
            {
                isOpen_Win1 = true;
            }
            else
            {
                isOpen_Win2 = true;
            }

            this.comment = comment;
            this.filePath = filePath;
            InitializeComponent();

            MainWindow.ChargeDataBinding(this);

            //デフォルトコメントの分別
            if (comment != "" && comment.First() == '[' && comment.IndexOf(']') != -1)
            {
                // The prefix is cut at the first ']', so "[AB]note" gives "[AB]". A comment with
                // '[' but no ']' gets no prefix.
                defaultComment = comment.Substring(0, comment.IndexOf(']') + 1);
                lockDefaultComment = true;
            }

            // The handler is detached while the initial text loads, so loading neither marks the
            // window as changed nor runs the prefix rewrite.
            txtBoxComment.TextChanged -= txtBoxComment_TextChanged;
            txtBoxComment.Text = comment;
            txtBoxComment.TextChanged += txtBoxComment_TextChanged;

            // An existing note shows the play button instead of add. It is copied to
            // comment.wav.bak, overwriting any older backup, so closing without saving can restore
            // it. A failed copy is only logged.
            if (File.Exists(filePath + "\\comment.wav") == true)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    imgMic_Add.Source = (BitmapSource)Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Add_White_.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    btnMic_Add.Visibility = Visibility.Hidden;
                    btnMic_Play.Visibility = Visibility.Visible;
                }));

                try
                {
                    System.IO.File.Copy(filePath + "\\comment.wav",filePath + "\\comment.wav.bak",true);
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                }
            }

            // With TAKCooperation on, neither voice-note button is shown.
            if (TAKCooperation.IsEnabled)
            {
                btnMic_Add.Visibility = Visibility.Collapsed;
                btnMic_Play.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// ウィンドウを閉じるボタンを押したときの処理
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // With no unsaved changes the window simply closes.
            if (changesWithOutSafe == true)
            {
                CloseSaveDialog objCloseSaveDialog = new CloseSaveDialog();
                objCloseSaveDialog.ShowDialog();
                // Cancel keeps the window open with the edits intact.
                if (objCloseSaveDialog.Cancel == true)
                {
                    return;
                }
                if(objCloseSaveDialog.Save == true)
                {
                    // SaveChanges closes the window itself on success. If TAKCooperation rejects
                    // the text, it returns with the window still open.
                    SaveChanges();
                    return;
                }
                else
                {
                    // Not saving rolls back the voice note. The backup made at open is copied over
                    // comment.wav; with no backup, any comment.wav is deleted. Comment.txt is not
                    // touched, so typed text is dropped. Failures are only logged, and the window
                    // still closes.
                    try
                    {
                        if(System.IO.File.Exists(filePath + "\\comment.wav.bak") == true)
                        {
                            System.IO.File.Copy(filePath + "\\comment.wav.bak", filePath + "\\comment.wav",true);
                        }
                        else
                        {
                            if (System.IO.File.Exists(filePath + "\\comment.wav") == true)
                            {
                                System.IO.File.Delete(filePath + "\\comment.wav");
                            }                                             
                        }
                    }
                    catch (Exception ex)
                    {
                        LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    }                   
                }
            }
            this.Close();
        }

        /// <summary>
        /// 保存ボタン
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveChanges();
        }

        private void SaveChanges()
        {
            // A non-empty message from CheckCommentData rejects the text. A modal alert appears
            // and nothing is written or deleted.
            if (TAKCooperation.IsEnabled)
            {
                string Msg = TAKCooperation.CheckCommentData(txtBoxComment.Text, true);
                if(Msg != "")
                {
                    string title = Application.Current.TryFindResource("Botton_Save").ToString();
                    AlertDialog ad = new AlertDialog(title, Msg, AlertDialog.typeButton.OK, true);
                    ad.Owner = this;
                    ad.ShowDialog();
                    return;
                }
            }



            // Deleting the backup makes the current comment.wav final, whether it was kept, newly
            // recorded or removed.
            if (System.IO.File.Exists(filePath + "\\comment.wav.bak") == true)
            {
                System.IO.File.Delete(filePath + "\\comment.wav.bak");
            }

            //コメント
            var path = System.IO.Path.Combine(filePath, "Comment.txt");
            // Overwrites Comment.txt with the text exactly as shown, prefix included.
            System.IO.File.WriteAllText(path, txtBoxComment.Text);

            // Subscribers receive the saved text before the window closes.
            sendUpdateComment.Invoke(txtBoxComment.Text);

            this.Close();
        }

        /// <summary>
        /// コメント欄が変更されたときに動く
        /// 改行などの制限をはかる
        /// </summary>
        private void txtBoxComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only user edits reach this line, because the handler detaches itself around its own
            // rewrite and the constructor detaches it around the initial load.
            changesWithOutSafe = true;
            //デフォルトコメントが存在し入力されている場合
            if (lockDefaultComment)
            {
                //置換を再帰的に呼ばないようにする
                string newComment = txtBoxComment.Text;

                //デフォルトコメントを削るような入力がされた場合
                if (txtBoxComment.Text.Length < this.defaultComment.Length)
                {
                    // Text shorter than the prefix means part of it was deleted, so only the
                    // prefix is restored; "[A" becomes "[A]".
                    newComment = defaultComment;
                }
                //元々のデフォルトコメントの部分が変更される場合
                else if (txtBoxComment.Text.Substring(0, defaultComment.Length) != this.defaultComment)
                {
                    //元コメントから[]を全削除したものを反映
                    int indexLastBracket = txtBoxComment.Text.LastIndexOf(']'); //最後にある[]を使う
                    if (indexLastBracket != -1)
                    {
                        // Drops everything up to the last ']'. "X[A]hi" with prefix "[A]" keeps
                        // "hi" and becomes "[A]hi".
                        newComment = txtBoxComment.Text.Remove(0, indexLastBracket + 1);
                        newComment = defaultComment + newComment;
                    }
                    //最後の[]とデフォルトコメントが正常に一致しない場合
                    else
                    {
                        int indexBracket = txtBoxComment.Text.IndexOf('[');
                        if (indexBracket != -1)
                        {
                            // The ']' was deleted, so one character fewer is dropped: "[Ahi" loses
                            // 2 characters and becomes "[A]hi".
                            newComment = txtBoxComment.Text.Remove(0, defaultComment.Length - 1);
                            newComment = defaultComment + newComment;
                        }
                        //すべての[]を削除してもデフォルトコメントと一致してない場合
                        else
                        {
                            // No bracket is left, so the typed text is kept whole behind the
                            // restored prefix.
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
                    // Rewriting Text can put the caret inside the prefix, so it is moved to just
                    // after it. The rewrite also removes brackets after the prefix, turning
                    // "[A]x[y]" into "[A]xy", so the prefix's ']' stays the last one.
                    txtBoxComment.CaretIndex = defaultComment.Length;
                }
                txtBoxComment.TextChanged += txtBoxComment_TextChanged;

            }
            //デフォルトコメントがない場合
            else
            {
                //置換を再帰的に呼ばないようにする
                txtBoxComment.TextChanged -= txtBoxComment_TextChanged;
                // Without a prefix all brackets are removed, so typing cannot create one.
                txtBoxComment.Text = txtBoxComment.Text.Replace("[", "");
                txtBoxComment.Text = txtBoxComment.Text.Replace("]", "");
                txtBoxComment.TextChanged += txtBoxComment_TextChanged;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Frees the slot flag chosen at construction and passes activation back to the owner.
            if (numWindow == 1)
            {
                isOpen_Win1 = false;
            }
            else
            {
                isOpen_Win2 = false;
            }

            if (this.Owner != null)
                this.Owner.Activate();
        }

        private void btnMic_Add_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                imgMic_Add.Source = (BitmapSource)Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Add_Blue_.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            }));
            // The recorder is one sixth of the main window each way and owned by it. ShowDialog
            // blocks while the blue icon is shown.
            Mic_Record win = new Mic_Record(filePath);
            win.Height = MainWindow.myMainWindows.ActualHeight / 6;
            win.Width = MainWindow.myMainWindows.ActualWidth / 6;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.Owner = MainWindow.myMainWindows;
            win.ShowDialog();

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                imgMic_Add.Source = (BitmapSource)Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Add_White_.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            }));
            // A comment.wav present after the recorder counts as an unsaved change and swaps add
            // for play. Discarding at close restores the backup or deletes the new file.
            if (System.IO.File.Exists(filePath + "\\comment.wav") == true)
            {
                changesWithOutSafe = true;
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

            // The player is one sixth of the main window's height and one fifth of its width.
            Mic_Player win = new Mic_Player(filePath + "\\comment.wav");
            win.Height = MainWindow.myMainWindows.ActualHeight / 6;
            win.Width = MainWindow.myMainWindows.ActualWidth / 5;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.Owner = MainWindow.myMainWindows;
            win.ShowDialog();

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                imgMic_Play.Source = (BitmapSource)Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Play_White_.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            }));
            // If the note is gone after playback, the removal counts as an unsaved change and add
            // replaces play. Discarding at close copies the backup back.
            if (System.IO.File.Exists(filePath + "\\comment.wav") == false)
            {
                changesWithOutSafe = true;
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    imgMic_Add.Source = (BitmapSource)Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.MicNote_Add_White_.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    btnMic_Add.Visibility = Visibility.Visible;
                    btnMic_Play.Visibility = Visibility.Hidden;
                }));
            }
        }
    }
}
