/*
 * Builds the header bar, which shows the current patient's code, name, reading, age and gender as
 * one text line. The reading is shown only under Japanese culture. A date and time label is
 * refreshed by a one-minute dispatcher timer, which Page_Unloaded stops. The constructor composes
 * the patient text, and RefreshInfo rebuilds it the same way after patient data changes. Exit is
 * controlled by a static counter shared by all instances: BlockExit disables the close button,
 * which is re-enabled only when the count falls back to zero, and ResetBlockExit forces it on
 * again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DRABEVEL
{
    /// <summary>
    /// WorkSpace_Header.xaml の相互作用ロジック
    /// </summary>
    public partial class WorkSpace_Header : Page
    {
        /// <summary>
        /// The patient whose code, name, reading and gender are shown; the age is read from
        /// WorkSpace.myPatient instead.
        /// </summary>
        private PatientModel patient;

        /// <summary>
        /// Started in the constructor with a one-minute interval; each tick rewrites txtDate.
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Points to the last header created with window buttons; headers built with
        /// haveWindowsButton false do not replace it.
        /// </summary>
        public static WorkSpace_Header myWorkSpace_Header;
        /// <summary>
        /// Static, so blocks from every header instance add up in one count, which reaches zero
        /// only after matching unblocks.
        /// </summary>
        static int numExitBloks;

        public int numn = 1;
        public WorkSpace_Header(PatientModel patient, bool haveWindowsButton = true)
        {
            if (haveWindowsButton)
            {
                myWorkSpace_Header = this;
            }
            this.patient = patient;
       
            InitializeComponent();

            MainWindow.ChargeDataBinding(this);

            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(00, 01, 00);
            dispatcherTimer.Start();

            /*患者IDは１２文字を超えたら、仕切りを出すか*/
            txtPatientInfo.Text = Application.Current.FindResource("Patient_Code").ToString();
            string shortCode;
            string shortName;

            // Codes longer than 12 characters keep their first 11 characters plus "...". For
            // example, a 15-character code shows as 11 characters followed by "...".
            if (patient.Code.Length > 12)
                shortCode = patient.Code.Substring(0, 11) + "...";
            else
                shortCode = patient.Code;
            txtPatientInfo.Text += " " + shortCode;
            txtPatientInfo.Text += "   " + Application.Current.FindResource("Patient_Name").ToString();
            // Names longer than 24 characters are cut to 23 characters plus "..."; the reading
            // below uses the same limit.
            if (patient.Name.Length > 24)
                shortName = patient.Name.Substring(0, 23) + "...";
            else
                shortName = patient.Name;
            txtPatientInfo.Text += " " + shortName;

            /*英語版では振り仮名がない*/
            if(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ja")
            {
                // The reading is added only when the current culture's language is Japanese.
                txtPatientInfo.Text += "   " + Application.Current.FindResource("Patient_Furigana").ToString();
                string Furigana;
                if (patient.Furigana.Length > 24)
                    Furigana = patient.Furigana.Substring(0, 23) + "...";
                else
                    Furigana = patient.Furigana;
                txtPatientInfo.Text += " " + Furigana;
            }

            txtPatientInfo.Text += "   " + Application.Current.FindResource("Patient_Age").ToString();

            // An age of -1 shows as blank spaces instead of a number.
            txtPatientInfo.Text += WorkSpace.myPatient.Age == -1 ? "  " : " " + WorkSpace.myPatient.Age.ToString();

            txtPatientInfo.Text += "   " + Application.Current.FindResource("Patient_Gender").ToString();
            // The three gender checks are independent; a value that matches none of them appends
            // nothing after the gender label.
            if (patient.Sex == HpgSex.Male)
                txtPatientInfo.Text += " " + Application.Current.FindResource("Patient_Gender_Male").ToString();
            if (patient.Sex == HpgSex.Female)
                txtPatientInfo.Text += " " + Application.Current.FindResource("Patient_Gender_Female").ToString();
            if (patient.Sex == HpgSex.Non)
                txtPatientInfo.Text += " " + Application.Current.FindResource("Patient_NotDefined").ToString();


            // Sets the time immediately, because the first timer tick comes only a minute later.
            txtDate.Text = DateTime.Now.Date.ToShortDateString() + " " + DateTime.Now.ToString("HH:mm");

            /*３つ目のメニューでは最小、閉じるボタンの表示をしない*/
            if (!haveWindowsButton)
            {
                btnClose.Visibility = System.Windows.Visibility.Hidden;
                btnMinimize.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// ヘッダの情報を最新の状態にする（要望書ではなく、設定で内容変更出来たときに必要になった）
        /// </summary>
        public void RefreshInfo()
        {
            /*患者IDは１２文字を超えたら、仕切りを出すか*/
            this.txtPatientInfo.Text = Application.Current.FindResource("Patient_Code").ToString();
            // Repeats the constructor's composition with the same length limits. It starts from a
            // fresh Patient_Code label, so the earlier text is replaced rather than added to.
            string shortCode;
            string shortName;

            if (patient.Code.Length > 12)
                shortCode = patient.Code.Substring(0, 11) + "...";
            else
                shortCode = patient.Code;
            this.txtPatientInfo.Text += " " + shortCode;
            this.txtPatientInfo.Text += "   " + Application.Current.FindResource("Patient_Name").ToString();
            if (patient.Name.Length > 24)
                shortName = patient.Name.Substring(0, 23) + "...";
            else
                shortName = patient.Name;
            this.txtPatientInfo.Text += " " + shortName;

            /*英語版では振り仮名がない*/
            if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ja")
            {
                this.txtPatientInfo.Text += "   " + Application.Current.FindResource("Patient_Furigana").ToString();
                string Furigana;
                if (patient.Furigana.Length > 24)
                    Furigana = patient.Furigana.Substring(0, 23) + "...";
                else
                    Furigana = patient.Furigana;
                this.txtPatientInfo.Text += " " + Furigana;
            }

            this.txtPatientInfo.Text += "   " + Application.Current.FindResource("Patient_Age").ToString();

            txtPatientInfo.Text += WorkSpace.myPatient.Age == -1 ? "  " : " " + WorkSpace.myPatient.Age.ToString();

            txtPatientInfo.Text += "   " + Application.Current.FindResource("Patient_Gender").ToString();
            if (patient.Sex == HpgSex.Male)
                txtPatientInfo.Text += " " + Application.Current.FindResource("Patient_Gender_Male").ToString();
            if (patient.Sex == HpgSex.Female)
                txtPatientInfo.Text += " " + Application.Current.FindResource("Patient_Gender_Female").ToString();
            if (patient.Sex == HpgSex.Non)
                txtPatientInfo.Text += " " + Application.Current.FindResource("Patient_NotDefined").ToString();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Refreshed once a minute, so the shown time can lag the clock by up to a minute.
            txtDate.Text = DateTime.Now.Date.ToShortDateString() + " " + DateTime.Now.ToString("HH:mm");
        }

        private void Page_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            dispatcherTimer.Stop();
            //ページを離れる時にタイマーを処理を停止する。
        }

        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            LogOut.WriteLine("測定画面-閉じるボタン　－　WorkSpace_Header.btnClose_Click()", LogOut.LogLevel.Normal);
            // The 8-point field view is hidden first, if it exists, before the main window moves
            // to a new Patient page.
            if (WorkSpace.workSpace_FeelField_8Point != null)
            {
                WorkSpace.workSpace_FeelField_8Point.Visibility = System.Windows.Visibility.Hidden;
            }
            MainWindow.myMainWindows.NavigationService.Navigate(new Patient());
        }

        /// <summary>
        /// 被験者による終了を止める
        /// </summary>
        /// <param name="block"></param>
        public void BlockExit(bool block)
        {
            if (block == true)
            {
                // Each block call disables the button on its UI thread and adds one to the shared
                // count.
                btnClose.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    btnClose.IsEnabled = false;
                }));
                numExitBloks += 1;
            }
            else
            {
                // Unblocking subtracts one and re-enables the button only at zero or below. For
                // example, two blocks then one unblock leave 1 and the button stays disabled; the
                // second unblock reaches 0 and enables it.
                numExitBloks -= 1;
                if (numExitBloks <= 0)
                {
                    btnClose.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        btnClose.IsEnabled = true;
                    }));
                }
            }
        }

        public void ResetBlockExit()
        {
            // Re-enables the button and zeroes the count, regardless of any blocks still
            // outstanding.
            btnClose.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                btnClose.IsEnabled = true;
            }));
            numExitBloks = 0;
        }
        private void btnMinimize_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MainWindow.myMainWindows.WindowState = System.Windows.WindowState.Minimized;
        }
    }
}
