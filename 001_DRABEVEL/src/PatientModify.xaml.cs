/*
 * Shows an edit page for one stored patient record: fields are filled from the PatientModel given
 * to the constructor, and each field is checked as it is typed. Each text-change handler sets one
 * of the data_input_error flags and shows or hides a matching warning element, and BtnModify_Click
 * refuses to save while any flag is set. A save builds a new PatientModel from the controls,
 * renames the patient's folder if the code changed, and only then writes the record and goes back
 * to the Patient page. newAlertDialog holds the one alert that may be open at a time, and the
 * dialog's callback clears it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Windows.Controls;


namespace DRABEVEL
{
    /// <summary>
    /// PatientModify.xaml の相互作用ロジック
    /// </summary>
    public partial class PatientModify : Page
    {

        /// <summary>
        /// The record as it was when the page opened; the save path reads its Code and Birth as the
        /// old values.
        /// </summary>
        PatientModel patient;
        /// <summary>
        /// Only one alert is shown at a time; a non-null value blocks a new alert until the dialog
        /// reports a button press.
        /// </summary>
        AlertDialog newAlertDialog;
        /// <summary>
        /// Validation flags, set by the TextChanged handlers and read together by BtnModify_Click;
        /// all start false.
        /// </summary>
        bool data_input_error_NameLenght;
        bool data_input_error_FuriganaLenght;
        bool data_input_error_CommentLenght;

        /// <summary>
        /// Aliases chosen in the constructor among the subject/client variants of the warning
        /// elements, so the code handlers need not know which variant is on screen.
        /// </summary>
        Viewbox txtCodeError;
        Viewbox txtCodeLenghtError;
        Viewbox txtNoCodeError;
        bool data_input_error_codeExist;
        bool data_input_error_codeLenght;
        bool data_input_error_NoCode;
        bool data_input_error_NotAllowedCharacter;

        public PatientModify(PatientModel patient)
        {
            this.patient = patient;
            InitializeComponent();
            MainWindow.ChargeDataBinding(this);

            // The page always uses the test-subject variant of the title, label and warnings; the
            // client variants are hidden.
            title_ModifyTestSubject.Visibility = Visibility.Visible;
            title_ModifyClient.Visibility = Visibility.Hidden;
            lbPatient_Code.Visibility = Visibility.Visible;
            lbClient_Code.Visibility = Visibility.Hidden;
            txtCodeError = txtPatientCodeError;
            txtCodeLenghtError = txtSubjectCodeLenghtError;
            txtNoClientCodeError.Visibility = Visibility.Hidden;
            txtNoClientCodeError_RealLine.Visibility = Visibility.Hidden;
            txtNoSubjectCodeError_Shosabi.Visibility = Visibility.Hidden;
            txtNoCodeError = txtNoSubjectCodeError;
            // For any culture other than Japanese, the third grid row (index 2) gets zero height,
            // which collapses it.
            if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName != "ja")//Verifica se é outra lingua
                gridPatientInfo.RowDefinitions[2].Height = new GridLength(0);


            // Once each date picker is loaded, its inner PART_TextBox from the template gets the
            // picker's own background, so the typed-date area matches the control.
            dataOnsetDate.Loaded += (object a, RoutedEventArgs b) =>
            {
                TextBox datepickerTextBox = (TextBox)dataOnsetDate.Template.FindName("PART_TextBox", dataOnsetDate);
                datepickerTextBox.Background = dataOnsetDate.Background;
            };
            dataDateOfBirth.Loaded += (object a, RoutedEventArgs b) =>
            {
                TextBox datepickerTextBox = (TextBox)dataDateOfBirth.Template.FindName("PART_TextBox", dataDateOfBirth);
                datepickerTextBox.Background = dataDateOfBirth.Background;
            };
           
            
            // Adds the items in the order Page_Loaded relies on: 0 is not defined, 1 is male, 2 is
            // female. The items are the resource objects themselves, which BtnModify_Click later
            // compares by reference.
            cbxSex.Items.Add(System.Windows.Application.Current.FindResource("Patient_NotDefined"));
            cbxSex.Items.Add(System.Windows.Application.Current.FindResource("Patient_Gender_Male"));
            cbxSex.Items.Add(System.Windows.Application.Current.FindResource("Patient_Gender_Female"));
            
            // Each box allows one character past its limit so the TextChanged handler can see the
            // overflow and show a warning; with a limit of 20, typing a 21st character gives 21 >
            // 20 and sets the flag.
            dataSubjectCode.MaxLength = Patient.CodeSizeLenght + 1;
            dataComment.MaxLength= Patient.CommentSizeLenght+1;
            dataName.MaxLength= Patient.NameSizeLenght+1;
            dataFurigana.MaxLength = Patient.FuriganaSizeLenght + 1;

            // Assigning Text here raises TextChanged, so the validators run on the stored values
            // when those handlers are attached.
            dataSubjectCode.Text = patient.Code;
            dataName.Text = patient.Name;
            dataFurigana.Text = patient.Furigana;
            // DateTime.MinValue means no birth date, so the picker is left empty in that case.
            if (patient.Birth != DateTime.MinValue)
            {
                dataDateOfBirth.DisplayDate = patient.Birth;
                dataDateOfBirth.Text = patient.Birth.ToShortDateString();
            }
            dataOnsetDate.DisplayDate = patient.Emerge;
            dataOnsetDate.Text = patient.Emerge.ToShortDateString();
            dataComment.Text = patient.Comment;
        }



        private void cbxSex_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the display text of the chosen item into the combo box text.
            cbxSex.Text = cbxSex.SelectedItem.ToString();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes any open alert before leaving so it does not outlive the page.
            if (newAlertDialog != null)
            {
                newAlertDialog.Close();
                newAlertDialog = null;
            }
            this.NavigationService.Navigate(new Patient());
        }

        private void BtnModify_Click(object sender, RoutedEventArgs e)
        {
            // Any flag still set from typing stops the save and shows one general input-error
            // alert.
            if (data_input_error_codeExist || data_input_error_codeLenght || data_input_error_NoCode
                || data_input_error_NameLenght || data_input_error_FuriganaLenght || data_input_error_CommentLenght
                || data_input_error_NotAllowedCharacter)
            {

                if (newAlertDialog == null)
                {
                    newAlertDialog = new AlertDialog("",
                        System.Windows.Application.Current.TryFindResource("General_InputError").ToString(),
                        AlertDialog.typeButton.OK, false);
                    newAlertDialog.sendButtonPressed += new AlertDialog.buttonPressed(newAlertDialog_sendButtonPressed);
                    newAlertDialog.Show();
                }
                return;
            }


            // A fresh model is filled from the controls; this.patient stays as the old record for
            // the folder and birth-date logic below.
            PatientModel patient = new PatientModel();
            // An empty code leaves without saving or showing a message.
            if (dataSubjectCode.Text.ToString() == "")
                return;

            patient.Code = dataSubjectCode.Text.ToString();
            patient.Name = dataName.Text.ToString();
            patient.Furigana = dataFurigana.Text.ToString();

            // Reference comparison against the resource objects added in the constructor; anything
            // else, including no selection, becomes HpgSex.Non.
            if (cbxSex.SelectedItem == System.Windows.Application.Current.FindResource("Patient_Gender_Male"))
            {
                patient.Sex = HpgSex.Male;
            }
            else if (cbxSex.SelectedItem == System.Windows.Application.Current.FindResource("Patient_Gender_Female"))
            {
                patient.Sex = HpgSex.Female;
            }
            else
            {
                patient.Sex = HpgSex.Non;
            }




            //Birth
            if (dataDateOfBirth.Visibility == Visibility.Hidden)
            {
                // With the birth picker hidden, the stored birth date is kept; a visible picker
                // with no date saves MinValue, the no-date value.
                patient.Birth = this.patient.Birth;
            }
            else if (dataDateOfBirth.SelectedDate != null)
            {
                patient.Birth = ((DateTime)dataDateOfBirth.SelectedDate);
            }
            else
                patient.Birth = DateTime.MinValue;



            //Emerge
            if (dataOnsetDate.SelectedDate != null)
            {
                // If no onset date is selected, Emerge keeps whatever value the new PatientModel
                // starts with.
                patient.Emerge = ((DateTime)dataOnsetDate.SelectedDate);

            }

            patient.Comment = dataComment.Text.ToString();
            
            // Each patient has a folder under HpgPatientFolder named after its code, so a code
            // change means a folder rename.
            string oldPatientDir = System.IO.Path.Combine(HpgSettings.HpgPatientFolder, this.patient.Code);
            string newPatientDir = System.IO.Path.Combine(HpgSettings.HpgPatientFolder, patient.Code);
            try
            {
                // The folder is moved before the record is written, so a failed move returns early
                // and leaves the stored record unchanged.
                if (oldPatientDir != newPatientDir)
                    Directory.Move(oldPatientDir, newPatientDir);
            }
            catch (Exception ex)
            {
                // The failure is logged at debug level, then shown to the user with the
                // folder-change error text.
                LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                if (newAlertDialog == null)
                {
                    newAlertDialog = new AlertDialog("ERROR!",
                        System.Windows.Application.Current.TryFindResource("NotPossibleChangeFolder_Error").ToString(),
                        AlertDialog.typeButton.OK, false);
                    newAlertDialog.sendButtonPressed += new AlertDialog.buttonPressed(newAlertDialog_sendButtonPressed);
                    newAlertDialog.Show();
                }
                return;
            }
            // Reached only after validation passed and any folder move succeeded.
            PatientModel.ModifyPatient(patient);

            this.NavigationService.Navigate(new Patient());
        }


        /// <summary>
        /// Any button press just releases the dialog reference so later errors can show a new
        /// alert.
        /// </summary>
        void newAlertDialog_sendButtonPressed(bool cancel, bool ok)
        {
            newAlertDialog = null;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Picks the combo index that matches the order items were added in the constructor:
            // female 2, male 1, Non 0.
            if (patient.Sex == HpgSex.Female)
            {
                cbxSex.SelectedIndex = 2;
            }
            if (patient.Sex == HpgSex.Male)
            {
                cbxSex.SelectedIndex = 1;
            }
            if (patient.Sex == HpgSex.Non)
            {
                cbxSex.SelectedIndex = 0;
            }
        }

        private void dataName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Lengths above NameSizeLenght can only come from the one spare character MaxLength
            // allows.
            if (dataName.Text.Length > Patient.NameSizeLenght)
            {
                data_input_error_NameLenght = true;
                txtNameCodeError.Visibility = Visibility.Visible;
            }
            else
            {
                data_input_error_NameLenght = false;
                txtNameCodeError.Visibility = Visibility.Hidden;
            }
        }



        private void dataFurigana_TextChanged(object sender, TextChangedEventArgs e)
        {
            // On overflow it returns early, so the katakana check does not run until the length is
            // back within the limit.
            if (dataFurigana.Text.Length > Patient.FuriganaSizeLenght)
            {
                data_input_error_FuriganaLenght = true;
                txtFuriganaCodeError.Visibility = Visibility.Visible;
                return;
            }
            else
            {
                data_input_error_FuriganaLenght = false;
                txtFuriganaCodeError.Visibility = Visibility.Hidden;
            }
            // Empty furigana is accepted; non-empty text must pass IsKatakana, otherwise the
            // second warning shows and the same length flag is set, so a save is still blocked.
            if (dataFurigana.Text.Length == 0 ||
                DRABEVEL.Lib.Japanese.IsKatakana(dataFurigana.Text))
            {
                txtFuriganaCodeError2.Visibility = Visibility.Hidden;
            }
            else
            {
                txtFuriganaCodeError2.Visibility = Visibility.Visible;
                data_input_error_FuriganaLenght = true;
            }
        }

        private void dataComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same limit-plus-one rule as the name field, using CommentSizeLenght.
            if (dataComment.Text.Length > Patient.CommentSizeLenght)
            {
                data_input_error_CommentLenght = true;
                txtCommentCodeError.Visibility = Visibility.Visible;
            }
            else
            {
                data_input_error_CommentLenght =false;
                txtCommentCodeError.Visibility = Visibility.Hidden;
            }
        }

        private void dataSubjectCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The duplicate check is skipped when the text equals the record's current code, so
            // keeping the code unchanged is not reported as a clash with itself.
            if (dataSubjectCode.Text != patient.Code && Patient.Code_Exist(dataSubjectCode.Text))
            {
                data_input_error_codeExist = true;
                dataSubjectCode.Foreground = System.Windows.Media.Brushes.Red;
                // The null check guards the alias that the constructor assigns.
                if (txtCodeError != null) txtCodeError.Visibility = Visibility.Visible;
            }
            else
            {
                data_input_error_codeExist = false;
                dataSubjectCode.Foreground =  System.Windows.Media.Brushes.Black;
                if(txtCodeError != null) txtCodeError.Visibility = Visibility.Hidden;
            }
            // The code has its own length flag, separate from the duplicate flag, and both are
            // checked on every change.
            if (dataSubjectCode.Text.Length > Patient.CodeSizeLenght)
            {
                data_input_error_codeLenght = true;
                txtCodeLenghtError.Visibility = Visibility.Visible;
            }
            else
            {
                data_input_error_codeLenght = false;
                txtCodeLenghtError.Visibility = Visibility.Hidden;
            }
            // IsNullOrWhiteSpace also covers the zero-length case; a code made only of spaces
            // counts as missing.
            if (dataSubjectCode.Text.Length == 0 || string.IsNullOrWhiteSpace(dataSubjectCode.Text))
            {
                data_input_error_NoCode = true;
                txtNoCodeError.Visibility = Visibility.Visible;
            }
            else
            {
                data_input_error_NoCode = false;
                txtNoCodeError.Visibility = Visibility.Hidden;
            }

            // The code becomes a folder name through Path.Combine, so path separators (including
            // the full-width yen sign), wildcard, quote, angle-bracket, bracket, dot and pipe
            // characters are refused.
            if (dataSubjectCode.Text.Contains("\\")
                || dataSubjectCode.Text.Contains("￥")
                || dataSubjectCode.Text.Contains("/")
                || dataSubjectCode.Text.Contains(":")
                || dataSubjectCode.Text.Contains("*")
                || dataSubjectCode.Text.Contains("?")
                || dataSubjectCode.Text.Contains("\"")
                || dataSubjectCode.Text.Contains("<")
                || dataSubjectCode.Text.Contains(">")
                || dataSubjectCode.Text.Contains("[")
                || dataSubjectCode.Text.Contains("]")
                || dataSubjectCode.Text.Contains(".")
                || dataSubjectCode.Text.Contains("|"))
            {
                // While a forbidden character is present, only that warning shows and the length
                // warning is hidden; the length flag itself keeps its value.
                data_input_error_NotAllowedCharacter = true;
                txtNotAllowedCharacter.Visibility = Visibility.Visible;
                txtCodeLenghtError.Visibility = Visibility.Hidden;
            }else
            {
                data_input_error_NotAllowedCharacter = false;
                txtNotAllowedCharacter.Visibility = Visibility.Hidden;
            }


        }

        /// <summary>
        /// Limits a centimetre box to at most three integer digits and one decimal digit; for
        /// example "1234.56" splits into "1234" and "56" and is rewritten as "123.5", and "12345"
        /// becomes "123".
        /// </summary>
        private void txtCmSize_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((TextBox)sender).TextChanged -= txtCmSize_TextChanged;
            // The handler detaches itself above because the Text assignments below would raise
            // TextChanged again; it reattaches at the end.
            if (((TextBox)sender).Text.Contains(","))
            {
                ((TextBox)sender).Text = ((TextBox)sender).Text.Replace(',', '.');
            }
            // Text that float.TryParse rejects, including an empty box or a lone dot, is cleared.
            float value = 0.0f;
            if (float.TryParse(((TextBox)sender).Text, out value))
            {
                // After the comma replacement above, the dot branch handles decimal input.
                if (((TextBox)sender).Text.Contains(".") || ((TextBox)sender).Text.Contains(","))
                {
                    if (((TextBox)sender).Text.Contains("."))
                    {
                        // parts[0] is the integer part, cut to three characters; the dot is always
                        // put back, so "12." stays as typed.
                        string[] parts = ((TextBox)sender).Text.Split('.');
                        if (parts[0].Length > 3)
                        {
                            ((TextBox)sender).Text = parts[0].Substring(0, 3);
                        }
                        else
                        {
                            ((TextBox)sender).Text = parts[0];
                        }
                        ((TextBox)sender).Text += ".";
                        // Only the first character after the separator is kept as the single
                        // decimal digit.
                        if (parts.Length > 1)
                        {
                            if (parts[1].Length > 1)
                            {
                                ((TextBox)sender).Text += parts[1].Substring(0, 1);
                            }
                            else
                            {
                                ((TextBox)sender).Text += parts[1];
                            }
                        }

                    }
                    else if (((TextBox)sender).Text.Contains(","))
                    {
                        // Same truncation rules as the dot branch, with a comma as separator.
                        string[] parts = ((TextBox)sender).Text.Split(',');
                        if (parts[0].Length > 3)
                        {
                            ((TextBox)sender).Text = parts[0].Substring(0, 3);
                        }
                        else
                        {
                            ((TextBox)sender).Text = parts[0];
                        }
                        ((TextBox)sender).Text += ",";
                        // Keeps just one decimal digit after the comma.
                        if (parts.Length > 1)
                        {
                            if (parts[1].Length > 1)
                            {
                                ((TextBox)sender).Text += parts[1].Substring(0, 1);
                            }
                            else
                            {
                                ((TextBox)sender).Text += parts[1];
                            }
                        }

                    }
                }
                else
                    if (((TextBox)sender).Text.Length > 3)
                {
                    ((TextBox)sender).Text = ((TextBox)sender).Text.Substring(0, 3);
                }
            }
            else
            {
                ((TextBox)sender).Text = "";
            }
            ((TextBox)sender).CaretIndex = ((TextBox)sender).Text.Length;
            ((TextBox)sender).TextChanged += txtCmSize_TextChanged;
        }
    }
}
