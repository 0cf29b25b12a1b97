using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRABEVEL
{
    /// <summary>
    /// The subject list: every subject that PatientModel saved under HpgSettings.HpgPatientFolder.
    /// From here a subject is added, changed or deleted, or opened in the WorkSpace.
    /// </summary>
    public partial class Patient : Page
    {
        // Longest texts PatientNew and PatientModify accept.
        public static readonly int CodeSizeLenght = 20;
        public static readonly int NameSizeLenght = 50;
        public static readonly int FuriganaSizeLenght = 50;
        public static readonly int CommentSizeLenght = 200;

        private List<PatientModel> patients = new List<PatientModel>();

        // A code handed in (from a QR code) that is opened once the page is shown.
        private string codeToOpen = null;

        public Patient()
        {
            InitializeComponent();
            MainWindow.ChargeDataBinding(this);

            // The furigana column is only shown in the Japanese UI, as in the patient forms.
            if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName != "ja")
            {
                colFurigana.Visibility = Visibility.Collapsed;
            }

            LoadPatients();
        }

        /// <summary>
        /// Opens the subject with this code in the WorkSpace; an unknown code opens PatientNew with
        /// the code filled in.
        /// </summary>
        public Patient(string code) : this()
        {
            codeToOpen = code;
        }

        /// <summary>
        /// True when a subject with this code is saved.
        /// </summary>
        public static bool Code_Exist(string code)
        {
            if (code == null || code.Trim() == String.Empty) return false;
            return File.Exists(Path.Combine(HpgSettings.HpgPatientFolder, code.Trim(), "HpgPatient.xml"));
        }

        private void LoadPatients()
        {
            patients.Clear();
            if (Directory.Exists(HpgSettings.HpgPatientFolder))
            {
                foreach (string folder in Directory.GetDirectories(HpgSettings.HpgPatientFolder, "*", SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        PatientModel p = PatientModel.LoadByPatientCode(Path.GetFileName(folder));
                        if (p != null) patients.Add(p);
                    }
                    catch (Exception ex)
                    {
                        // A subject file that cannot be read is left out of the list.
                        LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    }
                }
            }
            patients.Sort((a, b) => string.CompareOrdinal(a.Code, b.Code));
            ShowPatients();
        }

        private void ShowPatients()
        {
            string filter = txtSearch.Text.Trim();
            dgPatients.ItemsSource = (filter == String.Empty) ? patients : patients.Where(p =>
                (p.Code ?? "").IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0 ||
                (p.Name ?? "").IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0 ||
                (p.Furigana ?? "").IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        private PatientModel SelectedPatient
        {
            get { return dgPatients.SelectedItem as PatientModel; }
        }

        private void OpenWorkSpace(PatientModel patient)
        {
            LogOut.WriteLine("被験者画面-被験者：" + patient.Code + "\u3000－\u3000Patient.OpenWorkSpace()", LogOut.LogLevel.Normal);
            NavigationService.Navigate(new WorkSpace(patient));
        }

        private void OpenCode(string code)
        {
            PatientModel patient = PatientModel.LoadByPatientCode(code ?? "");
            if (patient != null)
            {
                // A subject opened from a QR code: the WorkSpace runs in QR mode under the QR start
                // window (owned by the main window so that it stays over the WorkSpace).
                MainWindow.QRCode_Used = true;
                OpenWorkSpace(patient);
                new Login_QRReadStart_MainMonitor(patient.Name) { Owner = MainWindow.myMainWindows }.Show();
            }
            else
                NavigationService.Navigate(new PatientNew((code ?? "").Trim()));
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            LogOut.WriteLine("被験者画面\u3000－\u3000Patient.Page_Loaded()", LogOut.LogLevel.Normal);

            if (codeToOpen != null)
            {
                string code = codeToOpen;
                codeToOpen = null;
                OpenCode(code);
            }
        }

        private void TxtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (dgPatients != null) ShowPatients();
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Login());
        }

        private void BtnNew_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new PatientNew());
        }

        private void BtnModify_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedPatient == null) return;
            NavigationService.Navigate(new PatientModify(SelectedPatient));
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedPatient == null) return;
            NavigationService.Navigate(new PatientDelete(SelectedPatient));
        }

        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedPatient == null) return;
            // A subject opened from the list is not a QR session (the WorkSpace exit comes back
            // here after one).
            MainWindow.QRCode_Used = false;
            OpenWorkSpace(SelectedPatient);
        }

        private void DgPatients_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (SelectedPatient == null) return;
            MainWindow.QRCode_Used = false;
            OpenWorkSpace(SelectedPatient);
        }
    }
}
