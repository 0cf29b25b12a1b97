/*
 * Shows the current document folder and lets the user pick a new one, and mirrors a per-user
 * registry value, PreferLegacyPrintDialog under HKCU Software\Microsoft\Print\UnifiedPrintDialog,
 * in a checkbox. The checkbox's Tag holds the state last known to be in the registry. The Checked
 * and Unchecked handlers compare against that Tag, so they skip writes that would change nothing.
 * When a registry write fails, the handler shows an error and puts the box back.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRABEVEL
{
    /// <summary>
    /// SettingDocumentFolder.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingDocumentFolder : Window
    {
        public SettingDocumentFolder()
        {
            InitializeComponent();

            // ChargeDataBinding is given the window after InitializeComponent, so the named
            // controls already exist when it runs.
            MainWindow.ChargeDataBinding(this);

            // カレントのドキュメント保存フォルダを表示する
            txtCurrentFolder.Text = HpgSettings.HpgDocFolder;

            // This runs last because it attaches the checkbox handlers only after the initial
            // state has been set, so loading the dialog never writes to the registry.
            InitPreferLegacyPrintDialogCheck();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnModify_Click(object sender, RoutedEventArgs e)
        {
            // The folder is saved right after the choice, and the text box is then refreshed from
            // HpgDocFolder rather than from the dialog.
            HpgSettings.SetDocFolder(new System.Windows.Forms.FolderBrowserDialog());
            HpgSettings.SaveDocFolder();

            // ここで再度表示して変更後のフォルダを表示する
            txtCurrentFolder.Text = HpgSettings.HpgDocFolder;
        }

        private void InitPreferLegacyPrintDialogCheck()
        {
            try
            {
                // The 64-bit registry view is opened explicitly, so a 32-bit process reads the
                // same key as 64-bit code.
                using (var hkUser = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
                using (var sub = hkUser.OpenSubKey(@"Software\Microsoft\Print\UnifiedPrintDialog"))
                {
                    var value = sub?.GetValue("PreferLegacyPrintDialog");
                    // Convert.ToBoolean(null) is false, so a missing key or missing value shows as
                    // unchecked; a stored DWord 1 shows as checked and 0 as unchecked.
                    chkPreferLegacyPrintDialog.IsChecked = Convert.ToBoolean(value);
                }
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }

            // The Tag is set even if the read threw, and then holds whatever IsChecked was left
            // at.
            chkPreferLegacyPrintDialog.Tag = chkPreferLegacyPrintDialog.IsChecked;
            chkPreferLegacyPrintDialog.Checked += (sender, e) => ChangePreferLegacyPrintDialogCheck(true);
            chkPreferLegacyPrintDialog.Unchecked += (sender, e) => ChangePreferLegacyPrintDialogCheck(false);
        }

        private void ChangePreferLegacyPrintDialogCheck(bool isChecked)
        {
            // Example: the Tag is true and the box is checked again, so nothing is written.
            if (Convert.ToBoolean(chkPreferLegacyPrintDialog.Tag) == isChecked)
            {
                return;
            }

            try
            {
                using (var hkUser = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
                using (var sub = hkUser.CreateSubKey(@"Software\Microsoft\Print\UnifiedPrintDialog"))
                {
                    if (isChecked)
                    {
                        sub.SetValue("PreferLegacyPrintDialog", 1, RegistryValueKind.DWord);
                    }
                    else
                    {
                        // Unchecking removes the value instead of storing 0; the false argument
                        // stops DeleteValue from throwing when the value is already gone.
                        sub.DeleteValue("PreferLegacyPrintDialog", false);
                    }
                }

                // The Tag is updated only after the registry change succeeds.
                chkPreferLegacyPrintDialog.Tag = isChecked;
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);

                // エラー表示
                string title = Application.Current.TryFindResource("Setting").ToString();
                string message = Application.Current.TryFindResource("Setting_PreferLegacyPrintDialog_Error").ToString();
                new AlertDialog(title, message, AlertDialog.typeButton.OK, true).ShowDialog();

                // Putting the box back raises the opposite handler, which finds the Tag equal to
                // its own argument and returns, so no second registry write happens.
                chkPreferLegacyPrintDialog.IsChecked = !isChecked;
            }
        }
    }
}
