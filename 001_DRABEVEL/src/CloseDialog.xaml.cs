using System.Windows;

namespace DRABEVEL
{
    /// <summary>
    /// Lógica de interacción para CloseDialog.xaml
    /// </summary>
    public partial class CloseDialog : Window
    {
        /// <summary>
        /// The main window stays disabled until this dialog closes, however it is closed.
        /// </summary>
        public CloseDialog()
        {
            InitializeComponent();
            MainWindow.ChargeDataBinding(this);
            MainWindow.myMainWindows.IsEnabled = false;
            this.Closed += (s, e) => MainWindow.myMainWindows.IsEnabled = true;
            this.Topmost = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Topmost = false;
            MainWindow.myMainWindows.IsEnabled = true;
            Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Topmost = false;
            MainWindow.myMainWindows.IsEnabled = true;

            // The sensor is released before Shutdown ends the application.
            MainWindow.MyKinectDrive.Close();
            Application.Current.Shutdown();
        }
    }
}
