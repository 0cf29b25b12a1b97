/*
 * Shows an XPS document in a viewer, then, after the window has first rendered, opens the WPF
 * print dialog and prints either every page or the user's page range. Print failures are logged
 * and shown in an alert, and the window closes itself whatever the result. The print_dlg field
 * ties the handlers together: it is set only once the dialog has been shown, and only then does
 * Window_Closing send WM_CLOSE to any top-level window still titled as a print dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace DRABEVEL
{
    /// <summary>
    /// PrintDialog_ResultPage.xaml の相互作用ロジック
    /// </summary>
    public partial class PrintDialog_ResultPage : Window
    {
        System.Windows.Xps.Packaging.XpsDocument doc;
        /// <summary>
        /// Null until Window_ContentRendered runs, which is what Window_Closing checks before
        /// looking for dialogs.
        /// </summary>
        System.Windows.Controls.PrintDialog print_dlg;
        private const int GWL_STYLE = -16; //ウィンドウのスタイル
        private const int WS_SYSMENU = 524288; //タイトルバーにシステムメニューを表示
        private const int WM_CLOSE = 0x0010; //印刷ダイアログを閉じる場合
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        //ウィンドウの属性を変更する
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex,
        int dwNewLong);
        [DllImport("user32.dll", SetLastError = true)]
        //指定されたクラス名を持つ最初のトップレベル ウィンドウを取得
        private static extern IntPtr FindWindow(string lpClassName,
        string lpWindowName);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        //指定されたウィンドウにメッセージを送信
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg,
        IntPtr wParam,
        IntPtr lParam);

        public PrintDialog_ResultPage(System.Windows.Xps.Packaging.XpsDocument doc)
        {
            InitializeComponent();
            this.Owner = MainWindow.myMainWindows;
            this.doc = doc;
            FixedDocumentSequence fixedDocSeq = this.doc.GetFixedDocumentSequence();
            dv1.Document = fixedDocSeq;
            dv1.FitToWidth();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // Clearing the WS_SYSMENU bit removes the title-bar system menu together with its
            // close box.
            SetWindowLong(hwnd, GWL_STYLE, (GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU));
            Activate();
            // Turning Topmost on and straight off raises the window above others without leaving
            // it pinned there.
            this.Topmost = true;
            this.Topmost = false;
            this.Focus();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            //印刷ダイアログを表示する
            print_dlg = new System.Windows.Controls.PrintDialog();
            print_dlg.PageRangeSelection = PageRangeSelection.AllPages;
            // Lets the user type a page range; the chosen selection mode is read back after the
            // dialog returns.
            print_dlg.UserPageRangeEnabled = true;
            //印刷ダイアログを表示する
            var res = print_dlg.ShowDialog();
            switch (res)
            {
                case true:
                    DocumentPaginator printdata = null;
                    // For UserPages the paginator is wrapped with PageRange so only those pages
                    // are sent; any other selection prints the whole sequence.
                    if (print_dlg.PageRangeSelection == PageRangeSelection.UserPages)
                    {
                        printdata = new PageRangeDocumentPaginator(doc.GetFixedDocumentSequence().DocumentPaginator,
                        print_dlg.PageRange);
                    }
                    else
                    {
                        printdata = doc.GetFixedDocumentSequence().DocumentPaginator;
                    }
                    try
                    {
                        //印刷を実行する
                        print_dlg.PrintDocument(printdata, "帳票");
                    }
                    catch (Exception ex)
                    {
                        // 印刷に失敗した場合
                        String TEXT_CAPTION = System.Windows.Application.Current.TryFindResource("CriticalError_Title").ToString();
                        String TEXT_MESSAGE = System.Windows.Application.Current.TryFindResource("Print_Error").ToString();
                        // The exception is logged and shown in a modal alert instead of being
                        // rethrown, so the close step below still runs.
                        LogOut.WriteLine(TEXT_CAPTION + ":" + TEXT_MESSAGE);
                        LogOut.Write(ex);
                        new AlertDialog(TEXT_CAPTION, TEXT_MESSAGE, AlertDialog.typeButton.OK, true).ShowDialog();
                    }
                    break;
                // A cancelled dialog prints nothing and falls through to closing the window.
                case false:
                    break;
            }
            try
            {
                this.Close();
            }
            catch { }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (print_dlg != null)
            {
                try
                {
                    // FindWindow returns only the first top-level window with exactly this title,
                    // so the caption is tried in four languages and each window found gets
                    // WM_CLOSE; any error is swallowed so closing goes on.
                    IntPtr hwnd = FindWindow(null, "印刷");
                    if (hwnd != IntPtr.Zero)
                    {
                        SendMessage(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                    }
                    hwnd = FindWindow(null, "Print");
                    if (hwnd != IntPtr.Zero)
                    {
                        SendMessage(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                    }
                    hwnd = FindWindow(null, "Imprimir");
                    if (hwnd != IntPtr.Zero)
                    {
                        SendMessage(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                    }
                    hwnd = FindWindow(null, "Drucken");
                    if (hwnd != IntPtr.Zero)
                    {
                        SendMessage(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                    }
                }
                catch { }
            }
        }
    }
}
