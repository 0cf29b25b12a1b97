/*
 * Edits the program's colors as hex text in a window opened over an owner window. On load, each
 * text box is filled from a static `MainWindow` color property. Confirm writes every box back to
 * its property, each write in its own try block. A box whose write throws gets a red border, and
 * only when all writes succeed are the values copied into `HpgColorSetting.akiraColorSetting`,
 * saved, and the window closed. Default, Import and Export change the boxes or the file without
 * touching `MainWindow`, so their values take effect only through Confirm.
 */
using System.Windows;

namespace DRABEVEL
{
    /// <summary>
    /// ColorSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class ColorSetting : Window
    {
        #region メソッド

        //----------------------------------------------------------
        //
        //              色設定読み込みおよび反映
        //
        //----------------------------------------------------------
        public ColorSetting()
        {
            // `InitializeComponent` must run first because it creates the named controls, which
            // `ChargeDataBinding` and the later handlers rely on.
            InitializeComponent();

            //色設定読み込み対応
            MainWindow.ChargeDataBinding(this);
        }

        /// <summary>
        /// Runs on every way the window closes, including `btnClose_Click` and a successful
        /// confirm, so the owner is re-enabled on each path. This also covers closing from the
        /// title bar. It needs `Owner` to be set, or `Owner.IsEnabled` throws.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            Setting.colorSetting = null;
            Owner.IsEnabled = true;
        }

        /// <summary>
        /// Closes without writing any box back, so edits that were never confirmed are dropped.
        /// Values that an earlier failed confirm already pushed into `MainWindow` stay in place.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Owner.IsEnabled = true;
            this.Close();
        }

        /// <summary>
        /// Reads the live `MainWindow` properties rather than `akiraColorSetting`, so the boxes
        /// show the colors currently in use. There are twenty boxes, and each one has a matching
        /// property, struct field and default literal.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tbMainBackground.Text = MainWindow.MainBackground_HEX;
            tbPatientHeadTitle.Text = MainWindow.PatientHeadTitle_HEX;
            tbPatientTitleText.Text = MainWindow.PatientTitleText_HEX;
            tbPatientBotton.Text = MainWindow.PatientBotton_HEX;
            tbPatientButtonText.Text = MainWindow.PatientButtonText_HEX;

            tbDefaultColorText.Text = MainWindow.DefaultColorText_HEX;
            tbDefaultWriteSpace.Text = MainWindow.DefaultWriteSpace_HEX;
            tbDefaultBlueText.Text = MainWindow.DefaultBlueText_HEX;

            tbDefaultDataGridColor.Text = MainWindow.DefaultDataGridColor_HEX;
            tbAlternativeDataGridColor.Text = MainWindow.AlternativeDataGridColor_HEX;
            tbSelectedRowDataGridColor.Text = MainWindow.SelectedRowDataGridColor_HEX;
            tbSubAlternativeCourseDataGridColor.Text = MainWindow.SubAlternativeCourseDataGridColor_HEX;

            tbExerciseNotDone.Text = MainWindow.ExerciseNotDone_HEX;

            tbControlBottonColor.Text = MainWindow.ControlBottonColor_HEX;

            tbWorkSpace_MainBackColor.Text = MainWindow.WorkSpace_MainBackColor_HEX;
            tbWorkSpace_FileTitleBackColor.Text = MainWindow.WorkSpace_FileTitleBackColor_HEX;

            tbGuide_Background.Text = MainWindow.Guide_Background_HEX;
            tbHeader_Background.Text = MainWindow.Header_Background_HEX;

            tbSliderBar.Text = MainWindow.SliderBar_HEX;
            tbSliderBar_Border.Text = MainWindow.SliderBar_Border_HEX;
        }

        /// <summary>
        /// Validates and applies all twenty colors. Each assignment sits in its own try so that one
        /// bad entry does not stop the rest from being checked, and every box ends up marked. Any
        /// exception the property setter throws is taken as invalid input. Properties assigned
        /// successfully keep their new values even when another box fails, so a failed confirm
        /// still changes the colors in use partly. Only saving and closing are skipped.
        /// </summary>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Starts true, and only a catch block sets it to false. So it stays true only if none
            // of the twenty assignments threw.
            bool bResult = true;

            try
            {
                // On success the border is reset to null and zero thickness. This clears a red
                // mark left by an earlier failed attempt on the same box. For example, a box that
                // failed and was then corrected loses its red outline on the next confirm.
                MainWindow.MainBackground_HEX = tbMainBackground.Text;
                tbMainBackground.BorderBrush = null;
                tbMainBackground.BorderThickness = new Thickness(0);
            }
            catch
            {
                // The failure is recorded and the box outlined in red at thickness 2. The method
                // then continues with the next box instead of returning.
                bResult = false;
                tbMainBackground.BorderBrush = System.Windows.Media.Brushes.Red;
                tbMainBackground.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.PatientHeadTitle_HEX = tbPatientHeadTitle.Text;
                tbPatientHeadTitle.BorderBrush = null;
                tbPatientHeadTitle.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbPatientHeadTitle.BorderBrush = System.Windows.Media.Brushes.Red;
                tbPatientHeadTitle.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.PatientTitleText_HEX = tbPatientTitleText.Text;
                tbPatientTitleText.BorderBrush = null;
                tbPatientTitleText.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbPatientTitleText.BorderBrush = System.Windows.Media.Brushes.Red;
                tbPatientTitleText.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.PatientBotton_HEX = tbPatientBotton.Text;
                tbPatientBotton.BorderBrush = null;
                tbPatientBotton.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbPatientBotton.BorderBrush = System.Windows.Media.Brushes.Red;
                tbPatientBotton.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.PatientButtonText_HEX = tbPatientButtonText.Text;
                tbPatientButtonText.BorderBrush = null;
                tbPatientButtonText.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbPatientButtonText.BorderBrush = System.Windows.Media.Brushes.Red;
                tbPatientButtonText.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.DefaultColorText_HEX = tbDefaultColorText.Text;
                tbDefaultColorText.BorderBrush = null;
                tbDefaultColorText.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbDefaultColorText.BorderBrush = System.Windows.Media.Brushes.Red;
                tbDefaultColorText.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.DefaultWriteSpace_HEX = tbDefaultWriteSpace.Text;
                tbDefaultWriteSpace.BorderBrush = null;
                tbDefaultWriteSpace.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbDefaultWriteSpace.BorderBrush = System.Windows.Media.Brushes.Red;
                tbDefaultWriteSpace.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.DefaultBlueText_HEX = tbDefaultBlueText.Text;
                tbDefaultBlueText.BorderBrush = null;
                tbDefaultBlueText.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbDefaultBlueText.BorderBrush = System.Windows.Media.Brushes.Red;
                tbDefaultBlueText.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.DefaultDataGridColor_HEX = tbDefaultDataGridColor.Text;
                tbDefaultDataGridColor.BorderBrush = null;
                tbDefaultDataGridColor.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbDefaultDataGridColor.BorderBrush = System.Windows.Media.Brushes.Red;
                tbDefaultDataGridColor.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.AlternativeDataGridColor_HEX = tbAlternativeDataGridColor.Text;
                tbAlternativeDataGridColor.BorderBrush = null;
                tbAlternativeDataGridColor.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbAlternativeDataGridColor.BorderBrush = System.Windows.Media.Brushes.Red;
                tbAlternativeDataGridColor.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.SelectedRowDataGridColor_HEX = tbSelectedRowDataGridColor.Text;
                tbSelectedRowDataGridColor.BorderBrush = null;
                tbSelectedRowDataGridColor.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbSelectedRowDataGridColor.BorderBrush = System.Windows.Media.Brushes.Red;
                tbSelectedRowDataGridColor.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.SubAlternativeCourseDataGridColor_HEX = tbSubAlternativeCourseDataGridColor.Text;
                tbSubAlternativeCourseDataGridColor.BorderBrush = null;
                tbSubAlternativeCourseDataGridColor.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbSubAlternativeCourseDataGridColor.BorderBrush = System.Windows.Media.Brushes.Red;
                tbSubAlternativeCourseDataGridColor.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.ExerciseNotDone_HEX = tbExerciseNotDone.Text;
                tbExerciseNotDone.BorderBrush = null;
                tbExerciseNotDone.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbExerciseNotDone.BorderBrush = System.Windows.Media.Brushes.Red;
                tbExerciseNotDone.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.ControlBottonColor_HEX = tbControlBottonColor.Text;
                tbControlBottonColor.BorderBrush = null;
                tbControlBottonColor.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbControlBottonColor.BorderBrush = System.Windows.Media.Brushes.Red;
                tbControlBottonColor.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.WorkSpace_MainBackColor_HEX = tbWorkSpace_MainBackColor.Text;
                tbWorkSpace_MainBackColor.BorderBrush = null;
                tbWorkSpace_MainBackColor.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbWorkSpace_MainBackColor.BorderBrush = System.Windows.Media.Brushes.Red;
                tbWorkSpace_MainBackColor.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.WorkSpace_FileTitleBackColor_HEX = tbWorkSpace_FileTitleBackColor.Text;
                tbWorkSpace_FileTitleBackColor.BorderBrush = null;
                tbWorkSpace_FileTitleBackColor.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbWorkSpace_FileTitleBackColor.BorderBrush = System.Windows.Media.Brushes.Red;
                tbWorkSpace_FileTitleBackColor.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.Guide_Background_HEX = tbGuide_Background.Text;
                tbGuide_Background.BorderBrush = null;
                tbGuide_Background.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbGuide_Background.BorderBrush = System.Windows.Media.Brushes.Red;
                tbGuide_Background.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.Header_Background_HEX = tbHeader_Background.Text;
                tbHeader_Background.BorderBrush = null;
                tbHeader_Background.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbHeader_Background.BorderBrush = System.Windows.Media.Brushes.Red;
                tbHeader_Background.BorderThickness = new Thickness(2);
            }

            try
            {
                MainWindow.SliderBar_HEX = tbSliderBar.Text;
                tbSliderBar.BorderBrush = null;
                tbSliderBar.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbSliderBar.BorderBrush = System.Windows.Media.Brushes.Red;
                tbSliderBar.BorderThickness = new Thickness(2);
            }
            // Last of the twenty blocks. A new color needs its own try block here, following the
            // same pattern, or it will never be applied on confirm.
            try
            {
                MainWindow.SliderBar_Border_HEX = tbSliderBar_Border.Text;
                tbSliderBar_Border.BorderBrush = null;
                tbSliderBar_Border.BorderThickness = new Thickness(0);
            }
            catch
            {
                bResult = false;
                tbSliderBar_Border.BorderBrush = System.Windows.Media.Brushes.Red;
                tbSliderBar_Border.BorderThickness = new Thickness(2);
            }

            // Reached only when all twenty setters accepted their text. Otherwise the window stays
            // open with the bad boxes outlined in red.
            if (bResult == true)
            {
                // The struct must be filled before `SaveSetting`, so that the save sees the values
                // just accepted and not older ones.
                WriteToColorSettingStruct();

                // Called with an empty argument here, whereas export passes the path the user
                // chose.
                HpgColorSetting.SaveSetting("");

                // Window_Closed also re-enables the owner, whatever way this window is closed.
                Owner.IsEnabled = true;
                this.Close();
            }
        }

        /// <summary>
        /// Copies the raw text of each box into the matching `akiraColorSetting` field, without
        /// validating it. On the confirm path this runs only after every `MainWindow` setter has
        /// accepted the text. On the export path it runs with no such check.
        /// </summary>
        private void WriteToColorSettingStruct()
        {
            HpgColorSetting.akiraColorSetting.MainBackground = tbMainBackground.Text;
            HpgColorSetting.akiraColorSetting.PatientHeadTitle = tbPatientHeadTitle.Text;
            HpgColorSetting.akiraColorSetting.PatientTitleText = tbPatientTitleText.Text;
            HpgColorSetting.akiraColorSetting.PatientBotton = tbPatientBotton.Text;
            HpgColorSetting.akiraColorSetting.PatientButtonText = tbPatientButtonText.Text;

            HpgColorSetting.akiraColorSetting.DefaultColorText = tbDefaultColorText.Text;
            HpgColorSetting.akiraColorSetting.DefaultWriteSpace = tbDefaultWriteSpace.Text;
            HpgColorSetting.akiraColorSetting.DefaultBlueText = tbDefaultBlueText.Text;

            HpgColorSetting.akiraColorSetting.DefaultDataGridColor = tbDefaultDataGridColor.Text;
            HpgColorSetting.akiraColorSetting.AlternativeDataGridColor = tbAlternativeDataGridColor.Text;
            HpgColorSetting.akiraColorSetting.SelectedRowDataGridColor = tbSelectedRowDataGridColor.Text;
            HpgColorSetting.akiraColorSetting.SubAlternativeCourseDataGridColor = tbSubAlternativeCourseDataGridColor.Text;

            HpgColorSetting.akiraColorSetting.ExerciseNotDone = tbExerciseNotDone.Text;

            HpgColorSetting.akiraColorSetting.ControlBottonColor = tbControlBottonColor.Text;

            HpgColorSetting.akiraColorSetting.WorkSpace_MainBackColor = tbWorkSpace_MainBackColor.Text;
            HpgColorSetting.akiraColorSetting.WorkSpace_FileTitleBackColor = tbWorkSpace_FileTitleBackColor.Text;

            HpgColorSetting.akiraColorSetting.Guide_Background = tbGuide_Background.Text;
            HpgColorSetting.akiraColorSetting.Header_Background = tbHeader_Background.Text;

            HpgColorSetting.akiraColorSetting.SliderBar = tbSliderBar.Text;
            HpgColorSetting.akiraColorSetting.SliderBar_Border = tbSliderBar_Border.Text;
        }

        /// <summary>
        /// Only refills the boxes. Nothing reaches `MainWindow` or disk until Confirm is pressed.
        /// </summary>
        private void btnDefault_Click(object sender, RoutedEventArgs e)
        {
            //ZalridorColorSettingで読み込んでみて、ファイルがなければデフォルト値を使用する

            if(HpgColorSetting.LoadSetting(HpgSettings.HpgExecuteFolder + "\\ColorSetting.xml"))//色設定読み込み
            {
                // Runs when `LoadSetting` reports success for `ColorSetting.xml` in the execute
                // folder. The boxes then take whatever that load put into `akiraColorSetting`.
                AssingValuesFrom_ZalridorColorSetting();
            }
            else
            {
                // Fallback used when that load returns false. These literals are written in the
                // same hex text form that the boxes and `MainWindow` properties hold. Each of the
                // twenty boxes gets a value, so none keeps stale text.
                tbMainBackground.Text = "#FF181817";
                tbPatientHeadTitle.Text = "#FF303030";
                tbPatientTitleText.Text = "#FFFFFFFF";
                tbPatientBotton.Text = "#FF444444";
                tbPatientButtonText.Text = "#FFFFFFFF";

                tbDefaultColorText.Text = "#FFFFFFFF";
                tbDefaultWriteSpace.Text = "#FFACACAC";
                tbDefaultBlueText.Text = "#FF59A1CF";

                tbDefaultDataGridColor.Text = "#FF444444";
                tbAlternativeDataGridColor.Text = "#FF959595";
                tbSelectedRowDataGridColor.Text = "#FF000000";
                tbSubAlternativeCourseDataGridColor.Text = "#FF303030";

                tbExerciseNotDone.Text = "#FF8B0000";

                tbControlBottonColor.Text = "#FF343433";

                tbWorkSpace_MainBackColor.Text = "#FF303030";
                tbWorkSpace_FileTitleBackColor.Text = "#FF181817";

                tbGuide_Background.Text = "#FFD3D2D2";
                tbHeader_Background.Text = "#FF181817";

                tbSliderBar.Text = "#FF59A1CF";
                tbSliderBar_Border.Text = "#FF6F95AD";
            }
        }

        /// <summary>
        /// Writes the current box contents to a file the user picks, using the Windows Forms save
        /// dialog. It neither closes the window nor applies the colors.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Title = "EXPORT COLOR SETTING";
            dlg.InitialDirectory = HpgSettings.HpgDocFolder;

            // Cancelling the dialog, or any other result that is not OK, leaves the struct and
            // every file untouched.
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // An empty file name is also treated as a cancel before anything is written.
            if (dlg.FileName == "")
            {
                return;
            }

            // Refreshes the struct from the boxes so that the export holds what is typed right
            // now, including values never confirmed or validated by the `MainWindow` setters. This
            // also overwrites `akiraColorSetting` in memory, which the next confirm's save will
            // use if it is not refilled first.
            WriteToColorSettingStruct();

            HpgColorSetting.SaveSetting(dlg.FileName);
        }

        /// <summary>
        /// Loads a file the user picks, using the Windows Forms open dialog, into the boxes only.
        /// The imported colors are applied and saved to the default target only when Confirm
        /// succeeds afterwards.
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.InitialDirectory = HpgSettings.HpgDocFolder;
            dlg.Title = "IMPORT COLOR SETTING";

            // Cancelling the dialog leaves both the boxes and `akiraColorSetting` as they were.
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            if (dlg.FileName == "")
            {
                return;
            }

            // The boolean result is ignored here, unlike in `btnDefault_Click`.
            HpgColorSetting.LoadSetting(dlg.FileName);

            // Runs whatever `LoadSetting` returned, so the boxes always show what
            // `akiraColorSetting` holds after the call.
            AssingValuesFrom_ZalridorColorSetting();
        }

        /// <summary>
        /// The reverse of `WriteToColorSettingStruct`, field for field. A color added to the window
        /// needs entries in both methods, in `Window_Loaded`, in the confirm blocks and in the
        /// default literals. Otherwise it is silently skipped on one of these paths.
        /// </summary>
        private void AssingValuesFrom_ZalridorColorSetting()
        {
            tbMainBackground.Text = HpgColorSetting.akiraColorSetting.MainBackground;
            tbPatientHeadTitle.Text = HpgColorSetting.akiraColorSetting.PatientHeadTitle;
            tbPatientTitleText.Text = HpgColorSetting.akiraColorSetting.PatientTitleText;
            tbPatientBotton.Text = HpgColorSetting.akiraColorSetting.PatientBotton;
            tbPatientButtonText.Text = HpgColorSetting.akiraColorSetting.PatientButtonText;

            tbDefaultColorText.Text = HpgColorSetting.akiraColorSetting.DefaultColorText;
            tbDefaultWriteSpace.Text = HpgColorSetting.akiraColorSetting.DefaultWriteSpace;
            tbDefaultBlueText.Text = HpgColorSetting.akiraColorSetting.DefaultBlueText;

            tbDefaultDataGridColor.Text = HpgColorSetting.akiraColorSetting.DefaultDataGridColor;
            tbAlternativeDataGridColor.Text = HpgColorSetting.akiraColorSetting.AlternativeDataGridColor;
            tbSelectedRowDataGridColor.Text = HpgColorSetting.akiraColorSetting.SelectedRowDataGridColor;
            tbSubAlternativeCourseDataGridColor.Text = HpgColorSetting.akiraColorSetting.SubAlternativeCourseDataGridColor;

            tbExerciseNotDone.Text = HpgColorSetting.akiraColorSetting.ExerciseNotDone;

            tbControlBottonColor.Text = HpgColorSetting.akiraColorSetting.ControlBottonColor;

            tbWorkSpace_MainBackColor.Text = HpgColorSetting.akiraColorSetting.WorkSpace_MainBackColor;
            tbWorkSpace_FileTitleBackColor.Text = HpgColorSetting.akiraColorSetting.WorkSpace_FileTitleBackColor;

            tbGuide_Background.Text = HpgColorSetting.akiraColorSetting.Guide_Background;
            tbHeader_Background.Text = HpgColorSetting.akiraColorSetting.Header_Background;

            tbSliderBar.Text = HpgColorSetting.akiraColorSetting.SliderBar;
            tbSliderBar_Border.Text = HpgColorSetting.akiraColorSetting.SliderBar_Border;
        }

        #endregion
    }
}
