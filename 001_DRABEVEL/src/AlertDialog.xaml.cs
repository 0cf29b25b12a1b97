/*
 * Shows a message window with a title, a message and either an OK button, Cancel plus OK buttons,
 * or no buttons, placed over the centre of the main window. Clicking a button, or pressing F1 for
 * Cancel or F2 for OK, sets the matching flag, raises sendButtonPressed with (cancel, ok) and
 * closes the window. A caller can subscribe to the event or read OkPressed and CancelPressed after
 * the window has closed.
 */
using System.Windows;
using System.Windows.Controls;
namespace DRABEVEL
{
    /// <summary>
    /// Lógica de interacción para AlertDialog.xaml
    /// </summary>
    public partial class AlertDialog : Window
    {
        public delegate void buttonPressed(bool cancel, bool ok);
        public event buttonPressed sendButtonPressed;
        bool okPressed, cancelPressed;
        public bool OkPressed { get => okPressed;  }
        public bool CancelPressed { get => cancelPressed; }

        public enum typeButton
        {
            OK, CANCEL_OK, NO_BUTTON
        }
        public AlertDialog(string title,string message,typeButton type,bool ShowAlert=false)
        {
            InitializeComponent();
            MainWindow.ChargeDataBinding(this);
            if (type == typeButton.OK)
            {
                btnOk.Visibility = Visibility.Visible;
            }else if (type == typeButton.CANCEL_OK)
            {
                btnCancel.Visibility = Visibility.Visible;
                btnOk2.Visibility = Visibility.Visible;
            }
            
            txtTitle.Text = title;

            // With no title, the message itself is enlarged and bolded.
            if (txtTitle.Text == "")
            {
                txtMessage.FontSize = 18;
                txtMessage.FontWeight = FontWeights.Bold;
            }
               

            txtMessage.Text = message;

            var top = MainWindow.myMainWindows.PointToScreen(new Point(0, 0));

            // The main window's top-left corner in screen coordinates, plus half its size less 14,
            // minus half this dialog's size from XAML, gives a position centred on the main
            // window.
            this.Top = top.Y + (MainWindow.myMainWindows.ActualHeight - 14) / 2 - this.Height / 2;
            this.Left = top.X + (MainWindow.myMainWindows.ActualWidth - 14) / 2 - this.Width / 2;

            // Manual tells WPF to keep the Top and Left values set above.
            WindowStartupLocation = WindowStartupLocation.Manual;

            if (ShowAlert)
                imgWarning.Visibility = Visibility.Visible;
        }


        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Activate();
            Topmost = true;
            Focus();
            // The keys work once the window has loaded, and they work even when the matching
            // button is hidden.
            KeyDown += AlertDialog_KeyDown;
        }

        private void AlertDialog_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key == System.Windows.Input.Key.F1)
            {
                BtnCancel_Click(null,null);
            }
            else if (e.Key == System.Windows.Input.Key.F2)
            {
                BtnOk_Click(null, null);
            }
                
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            okPressed = true;

            // The event is null when nobody has subscribed.
            if (sendButtonPressed != null)
                sendButtonPressed(false, true);

            Topmost = false;
            Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            cancelPressed = true;

            if (sendButtonPressed != null)
                sendButtonPressed(true, false);

            Topmost = false;
            Close();
        }
    }
}
