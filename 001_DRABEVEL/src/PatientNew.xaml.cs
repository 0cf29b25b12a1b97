/*
 * Runs a WPF page for entering a new patient or test subject record. The constructor sets which
 * labels and error views show, fills the sex choices and sets input limits. Each text-changed
 * handler checks its field as the user types, sets its own error flag and shows or hides the
 * matching error view. The flags are the state shared with the save button: while any flag is true
 * it shows a single input-error dialog and saves nothing. Otherwise it builds a PatientModel from
 * the inputs, saves it through PatientModel.SavePatient and navigates to a new Patient page.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DRABEVEL.Lib;


namespace DRABEVEL
{
    /// <summary>
    /// PatientNew.xaml의 상호 작용 논리
    /// </summary>
    public partial class PatientNew : Page
    {
        /// <summary>
        /// Point at the error views chosen in the constructor, so the code handler can show and
        /// hide them without naming a specific view.
        /// </summary>
        Viewbox txtCodeError;
        Viewbox txtCodeLenghtError;
        Viewbox txtNoCodeError;

        /// <summary>
        /// True only while the birth date picker holds a date; saving uses it to choose between
        /// that date and DateTime.MinValue.
        /// </summary>
        bool DateOfBirthChoosen = false;

        /// <summary>
        /// Non-null while an input-error dialog is open, so repeated save clicks don't open a
        /// second one.
        /// </summary>
        AlertDialog newAlertDialog = null;

        //입력에러확인
        bool data_input_error_codeExist = false;
        bool data_input_error_codeLenght = false;
        /// <summary>
        /// Set to true by the constructor, because the code box starts empty, and cleared only once
        /// the code handler sees non-blank text.
        /// </summary>
        bool data_input_error_NoCode = false;
        bool data_input_error_NotAllowedCharacter = false;
        bool data_input_error_NameLenght = false;
        /// <summary>
        /// Set both when the furigana is too long and when it isn't katakana, so either case blocks
        /// saving.
        /// </summary>
        bool data_input_error_FuriganaLenght = false;
        bool data_input_error_CommentLenght = false;

        public PatientNew()
        {
            InitializeComponent();
            DRABEVEL.MainWindow.ChargeDataBinding(this);

            //-----------------------------------------------
            title_NewTestSubject.Visibility = System.Windows.Visibility.Visible;
            title_NewClient.Visibility = System.Windows.Visibility.Hidden;
            lbPatient_Code.Visibility = System.Windows.Visibility.Visible;
            lbClient_Code.Visibility = System.Windows.Visibility.Hidden;
            // Use the subject-code error views; the client-code variants are hidden below.
            txtCodeError = txtPatientCodeError;
            txtCodeLenghtError = txtSubjectCodeLenghtError;
            txtNoClientCodeError.Visibility = System.Windows.Visibility.Hidden;
            txtNoClientCodeError_RealLine.Visibility = System.Windows.Visibility.Hidden;
            txtNoSubjectCodeError_Shosabi.Visibility = System.Windows.Visibility.Hidden;
            txtNoCodeError = txtNoSubjectCodeError;
            // Outside a Japanese UI culture the third row of the info grid is collapsed to zero
            // height.
            if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName != "ja")
            {
                var row = gridPatientInfo.RowDefinitions[2];
                row.Height = new GridLength(0);
            }
            //-----------------------------------------------

            dataOnsetDate.Loaded += (a, b) =>
            {
                // The DatePicker's inner text box comes from its template, so it is looked up on
                // Loaded, when the template has been applied; it takes the picker's background so
                // the text area matches.
                TextBox datePickerTextBox = (TextBox)dataOnsetDate.Template.FindName("PART_TextBox", dataOnsetDate);
                datePickerTextBox.Background = dataOnsetDate.Background;
            };

            dataDateOfBirth.Loaded += (a, b) =>
            {
                TextBox datePickerTextBox = (TextBox)dataDateOfBirth.Template.FindName("PART_TextBox", dataDateOfBirth);
                datePickerTextBox.Background = dataDateOfBirth.Background;
            };

            //Sex            
            this.cbxSex.Items.Add(Application.Current.FindResource("Patient_NotDefined")); //Non//未定義
            // The items are the resource objects themselves, and saving compares SelectedItem with
            // FindResource results by reference, so the same resources must be used in both
            // places.
            this.cbxSex.Items.Add(Application.Current.FindResource("Patient_Gender_Male"));
            this.cbxSex.Items.Add(Application.Current.FindResource("Patient_Gender_Female"));

            //-----------------------------------------------

            dataSubjectCode.MaxLength = Patient.CodeSizeLenght + 1;
            // Each box accepts one character more than its limit, so the length checks (text
            // length greater than the limit) can fire and show their error: with a limit of N,
            // typing N+1 characters sets the flag.
            dataComment.MaxLength = Patient.CommentSizeLenght + 1;
            dataName.MaxLength = Patient.NameSizeLenght + 1;
            dataFurigana.MaxLength = Patient.FuriganaSizeLenght + 1;

            // The box starts empty, so an untouched form is treated as having no code.
            data_input_error_NoCode = true;

            dataDateOfBirth.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(dataDateOfBirth_SelectedDateChanged);
        }

        /// <summary>
        /// Runs the full default setup, then fills the code box with the given code.
        /// </summary>
        public PatientNew(string patientCode) : this()
        {
            dataSubjectCode.Text = patientCode;
        }

        /// <summary>
        /// Clearing the picker resets the flag, so a removed date is saved as DateTime.MinValue.
        /// </summary>
        private void dataDateOfBirth_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dataDateOfBirth.SelectedDate == null)
            {
                DateOfBirthChoosen = false;
                return;
            }
            else
            {
                DateOfBirthChoosen = true;
            }
        }

        /// <summary>
        /// An open alert dialog is closed before leaving, then navigation goes to a new Patient
        /// page without saving.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            if(newAlertDialog != null)
            {
                newAlertDialog.Close();
                newAlertDialog = null;
            }
            NavigationService.Navigate(new Patient());
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Any error flag stops the save; a dialog is shown only if none is already open.
            if (data_input_error_codeExist || data_input_error_codeLenght || data_input_error_NoCode || 
                data_input_error_NameLenght || data_input_error_FuriganaLenght || data_input_error_CommentLenght || data_input_error_NotAllowedCharacter)
            {
                if (newAlertDialog == null)
                {
                    newAlertDialog = new AlertDialog("", Application.Current.TryFindResource("General_InputError").ToString(), AlertDialog.typeButton.OK, false);
                    // The dialog reports any button press here, which clears the field so a later
                    // failed save can show a new dialog.
                    newAlertDialog.sendButtonPressed += this.newAlertDialog_sendButtonPressed;
                    newAlertDialog.Show();
                }
                return;
            }

            PatientModel dataSavePatient = new PatientModel();
            // An empty code returns silently with no dialog.
            if (this.dataSubjectCode.Text.ToString() == "")
            {
                return;
            }
            dataSavePatient.Code = this.dataSubjectCode.Text.ToString();
            dataSavePatient.Name = this.dataName.Text.ToString();
            dataSavePatient.Furigana = this.dataFurigana.Text.ToString();

            // Reference comparison: this works only while FindResource returns the same object
            // that was added to the combo box. The "not defined" item, or any other selection,
            // becomes HpgSex.Non.
            if (this.cbxSex.SelectedItem == Application.Current.FindResource("Patient_Gender_Male"))
                dataSavePatient.Sex = HpgSex.Male;
            else if (this.cbxSex.SelectedItem == Application.Current.FindResource("Patient_Gender_Female"))
                dataSavePatient.Sex = HpgSex.Female;
            else
                dataSavePatient.Sex = HpgSex.Non;


            // If the flag is true but the picker has no date, Birth keeps the model's default;
            // with no chosen date it is set to DateTime.MinValue.
            if (DateOfBirthChoosen == true)
            {
                if (this.dataDateOfBirth.SelectedDate != null)
                {
                    dataSavePatient.Birth = this.dataDateOfBirth.SelectedDate.Value;
                }
            }
            else
                dataSavePatient.Birth = DateTime.MinValue;

            // With no onset date, Emerge keeps the model's default.
            if (this.dataOnsetDate.SelectedDate != null)
            {
                dataSavePatient.Emerge = this.dataOnsetDate.SelectedDate.Value;
            }
            dataSavePatient.Comment = this.dataComment.Text.ToString();

            // Save first, then leave the page; the new Patient page is created only after
            // SavePatient returns.
            PatientModel.SavePatient(dataSavePatient);

            NavigationService.Navigate(new Patient());
            return;
        }
        /// <summary>
        /// Which button was pressed is ignored; the dialog is only forgotten.
        /// </summary>
        private void newAlertDialog_sendButtonPressed(bool cancel, bool ok)
        {
            newAlertDialog = null;
        }

        private void cbxSex_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the selected item into the combo's Text so the shown text follows the
            // selection.
            cbxSex.Text = cbxSex.SelectedItem.ToString();
        }
        /// <summary>
        /// Runs on every edit and makes four independent checks, each setting its own flag and
        /// error view, so a code can carry several errors at once.
        /// </summary>
        private void dataSubjectCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            //check if the code is available
            if (Patient.Code_Exist(dataSubjectCode.Text))
            {
                data_input_error_codeExist = true;
                dataSubjectCode.Foreground = Brushes.Red;
                // This view is null-checked; the other views used below are not.
                if (txtCodeError != null)
                {
                    txtCodeError.Visibility = Visibility.Visible;
                }
            }
            else
            {
                data_input_error_codeExist = false;
                dataSubjectCode.Foreground = Brushes.Black;
                if (txtCodeError != null)
                {
                    txtCodeError.Visibility = Visibility.Hidden;
                }
            }


            //check if the code lenght is available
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

            // Blank or whitespace-only text counts as no code.
            if (dataSubjectCode.Text.Length == 0 || (string.IsNullOrWhiteSpace(dataSubjectCode.Text)))
            {
                data_input_error_NoCode = true;
                txtNoCodeError.Visibility = Visibility.Visible;
            }
            else
            {
                data_input_error_NoCode = false;
                txtNoCodeError.Visibility = Visibility.Hidden;
            }

            // The rejected set holds every character Windows forbids in file names, plus the
            // full-width yen sign, square brackets and the dot.
            if (dataSubjectCode.Text.Contains(@"\") ||
                dataSubjectCode.Text.Contains(@"￥") ||
                dataSubjectCode.Text.Contains(@"/") ||
                dataSubjectCode.Text.Contains(@":") ||
                dataSubjectCode.Text.Contains(@"*") ||
                dataSubjectCode.Text.Contains(@"?") ||
                dataSubjectCode.Text.Contains("\"") ||
                dataSubjectCode.Text.Contains(@"<") ||
                dataSubjectCode.Text.Contains(@">") ||
                dataSubjectCode.Text.Contains(@"[") ||
                dataSubjectCode.Text.Contains(@"]") ||
                dataSubjectCode.Text.Contains(@".") ||
                dataSubjectCode.Text.Contains(@"|"))
            {
                data_input_error_NotAllowedCharacter = true;
                txtNotAllowedCharacter.Visibility = Visibility.Visible;
                // Only the length message is hidden while the character message shows; the length
                // flag keeps its value and still blocks saving.
                txtCodeLenghtError.Visibility = Visibility.Hidden;
            }
            else
            {
                data_input_error_NotAllowedCharacter = false;
                txtNotAllowedCharacter.Visibility = Visibility.Hidden;
            }


        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            //xaml을 통하여 콤보박스의 index 값만 바꾸어도, winform이 아닌 wpf 작성형식에서는 반영이 되지 않는다.
            //따라서, Page가 로드 될 때 Text 값을 select한 item 값으로 다시 Text 값을 만들어 한번 넣어준다.
            this.cbxSex.SelectedIndex = 0;
            this.cbxSex.Text = this.cbxSex.SelectedItem.ToString();
        }
        private void dataName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text longer than the name limit sets the flag and shows the name error.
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
            // When the text is too long the method returns early, so the katakana check is skipped
            // and its error view keeps its previous state.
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

            // Empty text or all-katakana text passes. Otherwise the length flag, reset just above,
            // is set again, so "abc" within the limit still blocks saving.
            if (dataFurigana.Text.Length == 0 ||
                Japanese.IsKatakana(dataFurigana.Text) == true)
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
            // Text longer than the comment limit sets the flag and shows the comment error.
            if (dataComment.Text.Length > Patient.CommentSizeLenght)
            {
                data_input_error_CommentLenght = true;
                txtCommentCodeError.Visibility = Visibility.Visible;
            }
            else
            {
                data_input_error_CommentLenght = false;
                txtCommentCodeError.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Keeps a size box to at most three integer digits and one decimal digit. The handler
        /// unhooks itself while it rewrites Text, so its own edits don't re-enter it, and hooks
        /// back in at the end.
        /// </summary>
        private void txtCmSize_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((TextBox)sender).TextChanged -= txtCmSize_TextChanged;

            // Commas become dots before parsing, so "12,5" is treated as 12.5.
            if(((TextBox)sender).Text.Contains(","))
            {
                ((TextBox)sender).Text = ((TextBox)sender).Text.Replace(',', '.');
            }
                

            float dump;
            // Parsed with the invariant culture. Text that doesn't parse, such as "12a" or
            // "1.2.3", is cleared; the parsed value itself isn't used.
            if (float.TryParse(((TextBox)sender).Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dump))
            {
                if (((TextBox)sender).Text.Contains(".") || ((TextBox)sender).Text.Contains(","))
                {
                    if (((TextBox)sender).Text.Contains("."))
                    {
                        // Worked example: "1234.56" splits into "1234" and "56", the integer part
                        // is cut to "123", a dot is added, then only "5" is kept, giving "123.5".
                        // A trailing "12." stays "12." because the second part is empty.
                        string[] splitText = ((TextBox)sender).Text.Split('.');
                        if (splitText[0].Length > 3)
                        {
                            ((TextBox)sender).Text = splitText[0].Substring(0, 3);
                        }
                        else
                        {
                            ((TextBox)sender).Text = splitText[0];
                        }
                            
                        ((TextBox)sender).Text += ".";
                        if (splitText.Length > 1)
                        {
                            if (splitText[1].Length > 1)
                            {
                                ((TextBox)sender).Text += splitText[1].Substring(0, 1);
                            }
                            else
                            {
                                ((TextBox)sender).Text += splitText[1];
                            }
                        }
                    }
                    else if (((TextBox)sender).Text.Contains(","))
                    {
                        string[] splitText = ((TextBox)sender).Text.Split(',');
                        if (splitText[0].Length > 3)
                        {
                            ((TextBox)sender).Text = splitText[0].Substring(0, 3);
                        }
                        else
                        {
                            ((TextBox)sender).Text = splitText[0];
                        }
                            
                        ((TextBox)sender).Text += ",";
                        if (splitText.Length > 1)
                        {
                            if (splitText[1].Length > 1)
                            {
                                ((TextBox)sender).Text += splitText[1].Substring(0, 1);
                            }
                            else
                            {
                                ((TextBox)sender).Text += splitText[1];
                            }
                        }
                    }
                }
                else if(((TextBox)sender).Text.Length > 3)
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

        /// <summary>
        /// Clicking into an empty furigana box while a name is present fills it with the reading
        /// produced from the name. Any exception from the converter is swallowed and the box stays
        /// empty.
        /// </summary>
        private void dataFurigana_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (dataFurigana.Text == "" && dataName.Text != "")
            {
                try
                {
                    var converter = new KanjiToKatakana();
                    dataFurigana.Text = converter.GetYomi(dataName.Text);
                    converter.Dispose();
                }
                catch { }
            }
        }
    }
}
