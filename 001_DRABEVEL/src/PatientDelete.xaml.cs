/*
 * Shows a read-only summary of one patient and deletes that patient's record only after the user
 * confirms in a modal dialog. The constructor copies the patient's fields into the page's text
 * boxes and keeps the patient for the delete step. The Delete button opens a confirmation dialog,
 * and its OK press deletes the record by code and returns to the patient list. Cancel returns to
 * the list without deleting.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using System.Windows.Threading;
using DRABEVEL;
using Microsoft.Win32;
using MathNet.Numerics.Statistics;
using System.Windows.Xps.Packaging;
using System.Printing;
using System.Windows.Markup;
using System.Globalization;

namespace DRABEVEL
{
    /// <summary>
    /// PatientDelete.xaml の相互作用ロジック
    /// </summary>
    public partial class PatientDelete : System.Windows.Controls.Page
    {
        /// <summary>
        /// Set only when the constructor receives a non-null patient, so the confirm handler checks
        /// it before deleting.
        /// </summary>
        private PatientModel patient;
        public PatientDelete(PatientModel patient)
        {
            InitializeComponent();
            MainWindow.ChargeDataBinding(this);

            // The page carries both test-subject and client variants of its title, info text and
            // code label; this page shows the test-subject set.
            title_DeleteTestSubject.Visibility = Visibility.Visible;
            title_DeleteClient.Visibility = Visibility.Hidden;

            lbDeleteTestSubject_Info.Visibility = Visibility.Visible;
            lbDeleteClient_Info.Visibility = Visibility.Hidden;

            lbPatient_Code.Visibility = Visibility.Visible;
            lbClient_Code.Visibility = Visibility.Hidden;

            // Outside Japanese culture, the patient grid's row at index 2 is collapsed to zero
            // height so it takes no space.
            if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName != "ja")
            {
                gridPatientInfo.RowDefinitions[2].Height = new GridLength(0.0);
            }


            if (patient != null) {

                txtSubjectCode.Text = patient.Code;

                txtSubjectCode.ToolTip = patient.Code;

                txtName.Text = patient.Name;

                txtName.ToolTip = patient.Name;

                txtFurigana.Text = patient.Furigana;

                txtFurigana.ToolTip = patient.Furigana;

                // A Sex value other than these three leaves txtSex with its existing text.
                if (patient.Sex == HpgSex.Male)
                {
                    txtSex.Text = Application.Current.FindResource("Patient_Gender_Male").ToString();
                }

                if (patient.Sex == HpgSex.Female)
                {
                    txtSex.Text = Application.Current.FindResource("Patient_Gender_Female").ToString();
                }

                if (patient.Sex == HpgSex.Non)
                {
                    txtSex.Text = Application.Current.FindResource("Patient_NotDefined").ToString();
                }

                // DateTime.MinValue means no birth date, so the field is left unchanged; the onset
                // date below has no such check.
                if (patient.Birth != DateTime.MinValue)
                {
                    txtDateBirth.Text = patient.Birth.ToShortDateString();
                }                   
   
                txtOnsetDate.Text = patient.Emerge.ToShortDateString();
                txtComment.Text = patient.Comment;

                this.patient = patient;
            }

        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        { 
            this.NavigationService.Navigate(new Patient());
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            AlertDialog warningDialog = new AlertDialog(Application.Current.TryFindResource("DeleteTestSubject_FinalWarningTitle").ToString(), Application.Current.TryFindResource("DeleteTestSubject_FinalWarning").ToString(), AlertDialog.typeButton.CANCEL_OK, true);
            // Subscribed before ShowDialog, which blocks until the dialog closes, so the button
            // press is delivered to this page.
            warningDialog.sendButtonPressed += new AlertDialog.buttonPressed(warningDialog_sendButtonPressed);
            warningDialog.ShowDialog();
        }

        void warningDialog_sendButtonPressed(bool cancel, bool ok)
        {
            // Only OK deletes; on cancel the page stays open and nothing changes.
            if (ok)
            {

                if (patient != null)
                {
                    PatientModel.Delete(patient.Code);
                }
                // Navigation back to the list happens on OK even when no patient was stored.
                this.NavigationService.Navigate(new Patient());

            }
        }
    }
}
