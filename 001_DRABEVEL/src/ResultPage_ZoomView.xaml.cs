/*
 * Shows an XPS document in a viewer window owned by the main window, with a button that closes it.
 * On load the window drops its maximise and minimise boxes and is raised to the front.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace DRABEVEL
{
    /// <summary>
    /// ResultPage_ZoomView.xaml の相互作用ロジック
    /// </summary>
    public partial class ResultPage_ZoomView : Window
    {
        System.Windows.Xps.Packaging.XpsDocument doc;
        System.Windows.Controls.PrintDialog print_dlg;
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;
        private const int WS_SYSMENU = 0x80000;
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public ResultPage_ZoomView(System.Windows.Xps.Packaging.XpsDocument doc)
        {
            MainWindow.ChargeDataBinding(this);
            InitializeComponent();
            this.Owner = MainWindow.myMainWindows;
            this.doc = doc;
            FixedDocumentSequence fixedDocSeq = this.doc.GetFixedDocumentSequence();
            dv1.Document = fixedDocSeq;
            // Fits each page to the viewer width when the window opens.
            dv1.FitToWidth();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // Clearing both bits removes the maximise and minimise boxes while leaving the system
            // menu and close box in place.
            SetWindowLong(hwnd, GWL_STYLE, (GetWindowLong(hwnd, GWL_STYLE) & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));
            Activate();
            // Topmost on then off brings the window forward without pinning it above others.
            this.Topmost = true;
            this.Topmost = false;
            this.Focus();
        }
    }
}
