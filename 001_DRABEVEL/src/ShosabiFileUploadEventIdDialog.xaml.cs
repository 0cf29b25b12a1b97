/*
 * Lets the user give one event data directory a different event ID by renaming the folder on disk.
 * btnChange_Click parses the current folder name into an ID and a date and checks the new ID
 * against the server's event-name API. It builds the new name from the new ID and the original
 * date and, after confirmation, moves the folder beside the old one. Each failed check shows an
 * alert and leaves the folder untouched, and only a successful move updates the
 * ShosabiEventDataDirectoryInfo the caller passed in.
 */
using DRABEVEL.Lib;
using Newtonsoft.Json;
using ShosabiApiLibrary;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace DRABEVEL
{
    public partial class ShosabiFileUploadEventIdDialog : Window
    {
        /// <summary>
        /// The same object the selection dialog's grid shows; it is written only after the move has
        /// succeeded.
        /// </summary>
        private ShosabiEventDataDirectoryInfo directoryInfo;

        public ShosabiFileUploadEventIdDialog(ShosabiEventDataDirectoryInfo directoryInfo)
        {
            InitializeComponent();
            MainWindow.ChargeDataBinding(this);
            //TopとLeftの調整
            Point parentPoint = MainWindow.myMainWindows.PointToScreen(new Point(0, 0));
            // Centres the dialog over the main window, as the other upload dialogs do.
            this.Top  = parentPoint.Y + ((MainWindow.myMainWindows.ActualHeight - 14) / 2) - (this.Height / 2);
            this.Left = parentPoint.X + ((MainWindow.myMainWindows.ActualWidth - 14) / 2) - (this.Width / 2);
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

            this.directoryInfo = directoryInfo;

            Update();
        }

        private void Update()
        {
            // Change stays disabled while the box is empty, so btnChange_Click never sends an
            // empty ID.
            this.btnChange.IsEnabled = 0 < this.txtEventId.Text.Length;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtEventId.Focus();
        }

        private void txtEventId_TextChanged(object sender, TextChangedEventArgs e)
        {
            Update();
        }

        private void btnChange_Click(object sender, RoutedEventArgs e)
        {
            // 変更前計測データディレクトリ
            var fullPath = this.directoryInfo.Path;
            // Only the last path segment holds the ID and the date; the parent folder is reused
            // for the new path.
            var directoryName = Path.GetFileName(fullPath);

            // 変更前計測データディレクトリからイベントIDと実施日を取得
            string eventStringId = null;
            // This starting value is discarded, because the out parameter always assigns date.
            DateTime date = DateTime.Now;
            if (!ShosabiFileUploadUtil.GetEventStringIdAndDate(directoryName, out eventStringId, out date)) {
                var dialog = new AlertDialog((string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_InvalidFolderName_Title"), (string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_InvalidFolderName_Message"), AlertDialog.typeButton.OK, true);
                dialog.ShowDialog();
                return;
            }

            // 入力値を取得
            var newEventStringId = this.txtEventId.Text;

            // 同一チェック
            if(eventStringId == newEventStringId) {
                var dialog = new AlertDialog((string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_SameEventId_Title"), (string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_SameEventId_Message"), AlertDialog.typeButton.OK, true);
                dialog.ShowDialog();
                return;
            }

            // 入力値チェック
            string newEventName = null;
            try{
                ApiManager apiManager = InternetHelper.GetApiManager();
                ResponseGetEventName response = apiManager.GetEventName(newEventStringId);
                // A non-empty error string is shown as JSON inside the resource's format string,
                // in the form {"ErrorResponsString":"..."}.
                if (!string.IsNullOrEmpty(response.ErrorResponsString)) {
                    var error = new {
                        response.ErrorResponsString
                    };
                    var dialog2 = new AlertDialog((string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_FailedToVerificationOfEventId_Title"), string.Format((string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_FailedToVerificationOfEventId_Message"), JsonConvert.SerializeObject(error)), AlertDialog.typeButton.OK, true);
                    dialog2.ShowDialog();
                    return;
                }
                // An answer without an event name is treated as an unknown ID.
                if (string.IsNullOrEmpty(response.EventName)) {
                    var dialog = new AlertDialog((string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_InvalidEventId_Title"), (string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_InvalidEventId_Message"), AlertDialog.typeButton.OK, true);
                    dialog.ShowDialog();
                    return;
                }
                newEventName = response.EventName;
            } catch (Exception ex) {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
                var error = new {
                    Message = ex.Message
                };
                var dialog3 = new AlertDialog((string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_FailedToVerificationOfEventId_Title"), string.Format((string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_FailedToVerificationOfEventId_Message"), JsonConvert.SerializeObject(error)), AlertDialog.typeButton.OK, true);
                dialog3.ShowDialog();
                return;
            }

            // 変更後計測データディレクトリ
            var newDirectoryName = ShosabiFileUploadUtil.ToEventDataDirName(newEventStringId, date);
            // The date comes from the old name, so only the ID part of the folder name changes.
            var newFullPath = Path.Combine(Directory.GetParent(fullPath).FullName, newDirectoryName);

            // 変更後計測データディレクトリが既に存在しているか確認
            if (Directory.Exists(newFullPath) || File.Exists(newFullPath)) {
                var dialog = new AlertDialog((string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_ExistsSameData_Title"), (string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_ExistsSameData_Message"), AlertDialog.typeButton.OK, true);
                dialog.ShowDialog();
                return;
            }

            // 確認
            var confirmationDialog = new AlertDialog((string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_ChangeConfirm_Title"), string.Format((string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_ChangeConfirm_Message"), newEventName), AlertDialog.typeButton.CANCEL_OK, false);
            confirmationDialog.ShowDialog();
            if (confirmationDialog.CancelPressed) {
                return;
            }

            // 変更前計測データディレクトリが存在しているか確認
            if (!Directory.Exists(fullPath)) {
                var dialog = new AlertDialog((string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_SourceDirDoesNotExist_Title"), (string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_SourceDirDoesNotExist_Message"), AlertDialog.typeButton.OK, true);
                dialog.ShowDialog();
                return;
            }

            // 変更
            try {
                // A failed move is logged and its message shown, and directoryInfo keeps its old
                // values.
                Directory.Move(fullPath, newFullPath);
            } catch (Exception ex) {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
                var dialog = new AlertDialog((string)Application.Current.FindResource("ShosabiFileUploadEventIdDialog_Message_ChangeConfirm_Title"), ex.Message, AlertDialog.typeButton.OK, true);
                dialog.ShowDialog();
                return;
            }

            this.directoryInfo.Path = newFullPath;
            this.directoryInfo.EventStringId = newEventStringId;
            this.directoryInfo.EventName = newEventName;
            // Setting Loaded makes the selection dialog's background name lookup skip this item.
            this.directoryInfo.Loaded = true;

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
