/*
 * Collects a height as digits and writes it to the file path given by the caller. The constructor
 * deletes any existing file there, so after the dialog closes a file exists only if OK or Enter
 * saved the input. Save clears the text box before closing, which keeps Window_Closing from asking
 * to discard input that was just written.
 */
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.IO;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// Interaction logic for CourseResult_2ステップテスト_身長の入力ダイアログ.xaml
    /// </summary>
    public partial class CourseResult_2ステップテスト_身長の入力ダイアログ
    {
        string _heightFilePath = "";
        public CourseResult_2ステップテスト_身長の入力ダイアログ(string heightFilePath)
        {
            MainWindow.ChargeDataBinding(this);
            InitializeComponent();
            _heightFilePath = heightFilePath;

            // ファイルが存在する場合、削除しておく
            if (File.Exists(_heightFilePath))
            {
                // Removing a leftover file here means an old value can't be read as this dialog's
                // result.
                File.Delete(_heightFilePath);
            }
        }

        // 身長を保存
        private void Save()
        {
            // 多重処理防止
            IsEnabled = false;

            // ファイルに保存
            using (TextWriter tw = new StreamWriter(_heightFilePath))
            {
                // The text is written as it stands, so an empty box gives an empty line; the box
                // is then cleared so the following Close skips the discard prompt.
                tw.WriteLine(txt_height.Text);
            }
            // 前回の文字列を消しておく
            txt_height.Text = "";
            return;
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // フォーカスを身長の入力欄に
            txt_height.Focus();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged by a left click anywhere on its surface.
            DragMove();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This only prompts for unsaved input, because Save has already emptied the box.
            if (txt_height.Text != "")
            {
                string title = "破棄確認";
                string mes = "入力内容が変更されています。破棄しますか？";
                AlertDialog dlg = new AlertDialog(title, mes, AlertDialog.typeButton.CANCEL_OK, true);
                dlg.ShowDialog();

                // On OK the window closes and the typed text is dropped without writing the file.
                if (dlg.CancelPressed)
                {
                    // 「Cancel」ボタンが押された場合
                    // ダイアログを閉じない
                    e.Cancel = true;
                    return;
                }
            }
        }

        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Save();
            Close();
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private void txt_height_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //数字以外の入力を無視するように変更
            Regex regex = new Regex("[^0-9]+");	// 正規表現
            // Input containing any non-digit is blocked, so "170" is accepted and "1a" is
            // rejected.
            e.Handled = regex.IsMatch(e.Text);
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //Enterを押したら保存して閉じる
            if (e.Key == Key.Return)
            {
                // Enter takes the same path as OK, including when the box is empty.
                Save();
                Close();
            }
        }
    }
}
