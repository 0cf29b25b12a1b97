/*
 * Asks whether to save before closing, with Save, Don't save and Cancel buttons. Each button sets
 * its own flag and closes the window, so the caller reads Save, NoSave or Cancel afterwards.
 * Closing the window any other way leaves all three false.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRABEVEL
{
    /// <summary>
    /// Lógica de interacción para CloseSaveDialog.xaml
    /// </summary>
    public partial class CloseSaveDialog : Window
    {
        private bool save;
        private bool noSave;
        private bool cancel;

        public CloseSaveDialog()
        {
            MainWindow.ChargeDataBinding(this);
            InitializeComponent();
        }

        public bool Save { get => save; }
        public bool NoSave { get => noSave; }
        public bool Cancel { get => cancel; }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            save = true;
            Close();
        }
        private void btnNoSave_Click(object sender, RoutedEventArgs e)
        {
            noSave = true;
            Close();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            Close();
        }
    }
}
