/*
 * Lists event data directories that still contain measurement results, so that one can be picked
 * for upload. Reinitialize rebuilds the list from disk and keeps only folders whose names parse
 * into an event ID and a date and that hold at least one measurement result directory. It sorts
 * the list by date and starts a background lookup of event names. From the grid the user can
 * change a folder's event ID in ShosabiFileUploadEventIdDialog or open ShosabiFileUploadDialog on
 * it, and the list is read again after the upload dialog closes.
 */
using DRABEVEL.Lib;
using ShosabiApiLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DRABEVEL
{
    public partial class ShosabiFileUploadSelectionDialog : Window
    {
        /// <summary>
        /// Replaced by each Reinitialize and bound as the grid's ItemsSource; its items are also
        /// written by the background name lookup and by the event ID dialog.
        /// </summary>
        IList<ShosabiEventDataDirectoryInfo> eventDataDirectoryInfoList;

        public ShosabiFileUploadSelectionDialog()
        {
            InitializeComponent();
            MainWindow.ChargeDataBinding(this);
            //TopとLeftの調整
            Point parentPoint = MainWindow.myMainWindows.PointToScreen(new Point(0, 0));
            this.Top  = parentPoint.Y + ((MainWindow.myMainWindows.ActualHeight - 14) / 2) - (this.Height / 2);
            this.Left = parentPoint.X + ((MainWindow.myMainWindows.ActualWidth - 14) / 2) - (this.Width / 2);
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

            this.Reinitialize();
        }

        private void Reinitialize()
        {
            // Auto width for every column; the event name column is switched to star width when it
            // is generated.
            this.dataGrid_directoryList.ColumnWidth = new DataGridLength(1D, DataGridLengthUnitType.Auto);
            this.eventDataDirectoryInfoList = this.GetEventDataDirectoryInfoList();
            this.ReloadEventName();

            this.dataGrid_directoryList.ItemsSource = this.eventDataDirectoryInfoList;
            var view = CollectionViewSource.GetDefaultView(this.dataGrid_directoryList.ItemsSource);
            // A new list gets its own default view, so this sort is added once per rebuild and
            // does not pile up.
            view.SortDescriptions.Add(new SortDescription("Date", ListSortDirection.Ascending));
            view.Refresh();

            Update();
        }

        private void Update()
        {
            var eventDataDirectoryInfo = this.dataGrid_directoryList.SelectedItem;

            // Both actions need a selected row; Select and btnChangeEventStringId_Click also
            // return early when nothing is selected.
            this.btnChangeEventStringId.IsEnabled = eventDataDirectoryInfo != null;
            this.btnSelect.IsEnabled              = eventDataDirectoryInfo != null;
        }

        private List<ShosabiEventDataDirectoryInfo> GetEventDataDirectoryInfoList()
        {
            var list = new List<ShosabiEventDataDirectoryInfo>();

            var directories = ShosabiFileUploadUtil.GetEventDataDirectories();
            foreach (var directory in directories){
                string directoryName = Path.GetFileName(directory);
                string eventStringId = null;
                DateTime date = DateTime.Now;
                // Folders whose names don't parse, or that have no measurement result directories
                // left, are left out.
                if (ShosabiFileUploadUtil.GetEventStringIdAndDate(directoryName, out eventStringId, out date)) {
                    var directories2 = ShosabiFileUploadUtil.GetMeasurementResultDirectories(directory);
                    if(0 < directories2.Length) {
                        var info = new ShosabiEventDataDirectoryInfo();

                        info.Path          = directory;
                        info.EventStringId = eventStringId;
                        info.EventName     = string.Empty;
                        info.Date          = date;
                        // Count is the number of measurement result directories waiting in the
                        // folder, shown with a thousands separator.
                        info.Count         = directories2.Length;
                        info.Loaded        = false;

                        list.Add(info);
                    }
                }
            }

            return list;
        }
        
        private void ReloadEventName()
        {
            if (0 < this.eventDataDirectoryInfoList.Count)
            {
                // The list is captured in a local so the task keeps working on it even if
                // Reinitialize replaces the field.
                var _eventDataDirectoryInfoList = this.eventDataDirectoryInfoList;
                Task.Factory.StartNew(() => {
                    var dictionary = new Dictionary<string, string>();
                    foreach (var info in _eventDataDirectoryInfoList) {
                        // Skips items already loaded, empty IDs and the literal 00000000; each
                        // distinct ID is queried once, so three folders sharing one ID cost one
                        // API call.
                        if (!info.Loaded && !string.IsNullOrEmpty(info.EventStringId) && info.EventStringId != "00000000") {
                            if (!dictionary.ContainsKey(info.EventStringId)) {
                                ApiManager apiManager = InternetHelper.GetApiManager();
                                ResponseGetEventName response = apiManager.GetEventName(info.EventStringId);
                                dictionary[info.EventStringId] = response.EventName;
                            }
                            // Loaded is set even when the API returns no name, which Select then
                            // treats as an invalid ID.
                            info.Loaded = true;
                            info.EventName = dictionary[info.EventStringId];
                        }
                    }
                });
            }
        }

        private void dataGrid_directoryList_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var style = new Style();
            style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));

            switch (e.PropertyName) {
                case "EventStringId":
                    e.Column.Header       = Application.Current.FindResource("ShosabiFileUploadSelectionDialog_DataGrid_DirectoryList_EventStringId_Header").ToString();
                    e.Column.DisplayIndex = 0;
                    break;

                case "EventName":
                    e.Column.Header       = Application.Current.FindResource("ShosabiFileUploadSelectionDialog_DataGrid_DirectoryList_EventName_Header").ToString();
                    e.Column.DisplayIndex = 1;
                    e.Column.Width        = new DataGridLength(1D, DataGridLengthUnitType.Star);
                    break;

                case "Date":
                    e.Column.Header       = Application.Current.FindResource("ShosabiFileUploadSelectionDialog_DataGrid_DirectoryList_Date_Header").ToString();
                    e.Column.DisplayIndex = 2;
                    (e.Column as DataGridTextColumn).Binding.StringFormat = Application.Current.FindResource("ShosabiFileUploadSelectionDialog_DataGrid_DirectoryList_Date_StringFormat").ToString();
                    break;

                case "Count":
                    e.Column.Header       = Application.Current.FindResource("ShosabiFileUploadSelectionDialog_DataGrid_DirectoryList_Count_Header").ToString();
                    e.Column.DisplayIndex = 3;
                    e.Column.CellStyle    = style;
                    (e.Column as DataGridTextColumn).Binding.StringFormat = "#,##0";
                    break;

                // Every property other than these four, such as Path and Loaded, gets a hidden
                // column.
                default:
                    e.Column.Visibility = Visibility.Collapsed;
                    break;
            };
        }

        private void dataGrid_directoryList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Select();
        }

        private void dataGrid_directoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Update();
        }

        private void btnChangeEventStringId_Click(object sender, RoutedEventArgs e)
        {
            var info = (ShosabiEventDataDirectoryInfo)(this.dataGrid_directoryList.SelectedItem);
            if(info == null) {
                return;
            }

            // Changes the selected item in place; the list is not read again from disk afterwards.
            var dialog = new ShosabiFileUploadEventIdDialog(info);
            dialog.ShowDialog();
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            Select();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Select()
        {
            var info = (ShosabiEventDataDirectoryInfo)(this.dataGrid_directoryList.SelectedItem);
            if (info == null) {
                return;
            }

            // An ID whose lookup has not finished still passes; only an empty ID, 00000000, or a
            // finished lookup that found no name is refused.
            if(string.IsNullOrEmpty(info.EventStringId) || info.EventStringId == "00000000" ||(info.Loaded && string.IsNullOrEmpty(info.EventName))) {
                var dialog1 = new AlertDialog(Application.Current.FindResource("ShosabiFileUploadSelectionDialog_Message_InvalidEventId_Title").ToString(), Application.Current.FindResource("ShosabiFileUploadSelectionDialog_Message_InvalidEventId_Message").ToString(), AlertDialog.typeButton.OK, true);
                dialog1.ShowDialog();
                return;
            }

            var dialog2 = new ShosabiFileUploadDialog(info.Path);
            dialog2.ShowDialog();

            // The upload dialog's clean-up may have deleted folders, and uploads change the
            // counts, so the list is read again from disk.
            this.Reinitialize();
        }
    }
}
