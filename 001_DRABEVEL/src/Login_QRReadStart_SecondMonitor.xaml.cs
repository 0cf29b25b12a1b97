/*
 * Welcome window for the secondary monitor that maximizes itself on load and greets the user by
 * name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DRABEVEL {
    /// <summary>
    /// login_QrReadStart_SecondMonitor.xaml の相互作用ロジック
    /// </summary>
    public partial class Login_QRReadStart_SecondMonitor : Window {


        public Login_QRReadStart_SecondMonitor(string name) {


            MainWindow.ChargeDataBinding(this);

            InitializeComponent();

            // A null or empty name keeps the XAML text; otherwise the resource string is used as a
            // format pattern with the name as its argument.
            if (name != null && name != "") {
                this.txtWellcome.Text = string.Format(Application.Current.TryFindResource("Loging_WelcomeScreen2_Welcome").ToString(), name);
            }

        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            WindowState = WindowState.Maximized;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e) {
        }

    }
}
