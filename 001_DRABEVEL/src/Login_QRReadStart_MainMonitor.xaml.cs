/*
 * Main-monitor screen shown after a QR login. When more than one display is present, it also opens
 * a matching window on the sub monitor. The back button navigates the main window to Login and
 * closes this window two seconds later. The start button runs course 0 and closes at once.
 * Unloading gives the sub screen back to the first workspace menu and closes the second-monitor
 * window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace DRABEVEL {
    /// <summary>
    /// Login_QRReadStart_MainMonitor.xaml の相互作用ロジック
    /// </summary>
    public partial class Login_QRReadStart_MainMonitor : Window {
        Login_QRReadStart_SecondMonitor login_QRReadStart_SecondMonitor = null; //2画面での表示用

        public Login_QRReadStart_MainMonitor(string name) {


            MainWindow.ChargeDataBinding(this);

            InitializeComponent();


            if (SubScreen_Helper.IsMultiDisplay == true) {
                login_QRReadStart_SecondMonitor = new Login_QRReadStart_SecondMonitor(name);
                var workingArea = SubScreen_Helper.Get_SubMonitor.WorkingArea;
                login_QRReadStart_SecondMonitor.Top = workingArea.Top;
                login_QRReadStart_SecondMonitor.Left = workingArea.Left;
                // Manual placement makes the window honour the Top and Left just copied from the
                // sub monitor's working area.
                login_QRReadStart_SecondMonitor.WindowStartupLocation = WindowStartupLocation.Manual;
                login_QRReadStart_SecondMonitor.Show();
            }


        }

        private void btnBackInitialScreen_Click(object sender, RoutedEventArgs e) {
            MainWindow.myMainWindows.NavigationService.Navigate(new Login());

            // Close runs on a background thread after a 2-second sleep, marshalled through the
            // dispatcher because the window must be closed from the UI thread.
            new System.Threading.Thread(() => {
                System.Threading.Thread.Sleep(2000);
                MainWindow.myMainWindows.Dispatcher.Invoke(() => { this.Close(); });
            }).Start();
        }

        private void btnStartCourse_Click(object sender, RoutedEventArgs e) {
            DRABEVEL.CourseResult.CourseExecuteHelper.CourseExecute(0); //メニュー１の選択を擬態
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            WindowState = WindowState.Maximized;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e) {
            if (login_QRReadStart_SecondMonitor != null) {
                // Before the second-monitor window closes, the workspace view is told to show its
                // sub screen again.
                if (WorkSpace.workSpace_View_Menu1 != null) {
                    WorkSpace.workSpace_View_Menu1.ShowSubScreen(true);
                }

                login_QRReadStart_SecondMonitor.Close();
                login_QRReadStart_SecondMonitor = null;

            }
        }
    }
}
