/*
 * Shows a busy window owned by and centred over the main window, animating an eight-frame spinner
 * from bitmap resources. A DispatcherTimer started in the constructor fires every 100 ms; each
 * tick advances animationCounter, converts the chosen System.Drawing bitmap into a WPF
 * BitmapSource for waitAnimation and frees the GDI handle. The timer runs until the window
 * unloads. An optional cancel button raises sendCancelPressed for any subscriber.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DRABEVEL
{
    /// <summary>
    /// WaitDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class WaitDialog : Window
    {
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Index of the spinner frame to show, cycling from 0 to 7.
        /// </summary>
        private short animationCounter = 0;

        /// <summary>
        /// Frees the GDI bitmap handle that Bitmap.GetHbitmap returns, which the caller owns.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        // カスタムイベント
        // デリゲートの宣言（イベントの型を定義するって思った方が分かりやすいかも）
        public delegate void cancelPressed();
        // カスタムイベントの宣言
        public event cancelPressed sendCancelPressed;

        public WaitDialog(bool btCancelEnable = false)
        {
            InitializeComponent();

            MainWindow.ChargeDataBinding(this);

            this.Owner = MainWindow.myMainWindows;

            // dispatcherTimerTickイベントハンドラを登録する
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);

            // Intervalプロパティで処理間隔を設定に指定する
            dispatcherTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 100);

            // dispatcherTimerを開始する
            this.dispatcherTimer.Start();

            // Centres the dialog over the main window from its screen origin: with ActualWidth 814
            // and Width 200, Left = X + (814 - 14) / 2 - 100 = X + 300.
            System.Windows.Point point = MainWindow.myMainWindows.PointToScreen(new System.Windows.Point(0, 0));
            this.Top = point.Y + (MainWindow.myMainWindows.ActualHeight - 14) / 2 - this.Height / 2;
            this.Left = point.X + (MainWindow.myMainWindows.ActualWidth - 14) / 2 - this.Width / 2;

            // Manual startup location keeps WPF from replacing the computed Top and Left.
            this.WindowStartupLocation = WindowStartupLocation.Manual;

            if(btCancelEnable)
            {
                btnCancel.Visibility = System.Windows.Visibility.Visible;
            }
        }

        // dispatcherTimerのTickイベントハンドラ
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            System.Drawing.Bitmap bmp = DRABEVEL.Properties.Resources.wait1;

            // The counter is raised before the switch, so the first tick shows wait2 and the cycle
            // runs wait2 to wait8 and then wait1; wait1 is also the value bmp starts with.
            animationCounter++;
            if(animationCounter>7)
            {
                animationCounter = 0;
            }

            switch(animationCounter)
            {
                case 0:
                    bmp = DRABEVEL.Properties.Resources.wait1;
                    break;
                case 1:
                    bmp = DRABEVEL.Properties.Resources.wait2;
                    break;
                case 2:
                    bmp = DRABEVEL.Properties.Resources.wait3;
                    break;
                case 3:
                    bmp = DRABEVEL.Properties.Resources.wait4;
                    break;
                case 4:
                    bmp = DRABEVEL.Properties.Resources.wait5;
                    break;
                case 5:
                    bmp = DRABEVEL.Properties.Resources.wait6;
                    break;
                case 6:
                    bmp = DRABEVEL.Properties.Resources.wait7;
                    break;
                case 7:
                    bmp = DRABEVEL.Properties.Resources.wait8;
                    break;
                default:
                    break;
            }

            // Timer ticks run on the UI thread, so this Invoke executes immediately; DeleteObject
            // in finally releases each tick's handle even when the conversion throws.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                IntPtr hBitmap = bmp.GetHbitmap();
                try
                {
                    waitAnimation.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }));

            // Processes pending Windows messages after each frame change.
            System.Windows.Forms.Application.DoEvents();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping the timer on unload ends the ticks, which would otherwise keep swapping
            // frames for a window that is gone.
            dispatcherTimer.Stop();
            dispatcherTimer = null;

            this.Topmost = false;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Exceptions thrown by subscribers are swallowed, so a failing handler does not break
            // the dialog.
            try
            {
                // sendCancelPressed は null の場合もあるので
                // 条件を入れている。
                if (this.sendCancelPressed != null)
                {
                    // イベントの発火
                    sendCancelPressed();
                }
            }
            catch
            {
            }
        }
    }
}
