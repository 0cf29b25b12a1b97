using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DRABEVEL.ComparativeReport.OpenDialog
{
    /// <summary>
    /// Circular-motion comparison: up to four sessions of the measured side and one session of
    /// the other (healthy) side are chosen from the current patient's Test folder, then
    /// ComparativeReport_上肢コース opens with the healthy side first.
    /// </summary>
    public class OpenDialog_上肢コース_V2 : Window
    {
        private readonly ListBox listSide = new ListBox { Margin = new Thickness(5), FontSize = 20, SelectionMode = SelectionMode.Multiple };
        private readonly ListBox listOther = new ListBox { Margin = new Thickness(5), FontSize = 20 };

        public OpenDialog_上肢コース_V2(string title, string[] tagsSide, string[] tagsOther)
        {
            Title = title;
            MainWindow.ChargeDataBinding(this);

            // Both lists read the settings folder and exclude no session, so a folder matching
            // both tag sets appears in both lists.
            foreach (string folder in OpenDialog_OneFile.FindSessions(HpgSettings.HpgTestFolder, tagsSide))
                listSide.Items.Add(new ListBoxItem { Content = OpenDialog_OneFile.SessionLabel(folder), Tag = folder });
            foreach (string folder in OpenDialog_OneFile.FindSessions(HpgSettings.HpgTestFolder, tagsOther))
                listOther.Items.Add(new ListBoxItem { Content = OpenDialog_OneFile.SessionLabel(folder), Tag = folder });
            // The report has four session columns, so a fifth selection is undone.
            listSide.SelectionChanged += (s, e) => { while (listSide.SelectedItems.Count > 4) listSide.SelectedItems.RemoveAt(listSide.SelectedItems.Count - 1); };

            Button btOpen = new Button { Content = "OK", Width = 120, Margin = new Thickness(5) };
            Button btCancel = new Button { Content = "Cancel", Width = 120, Margin = new Thickness(5), IsCancel = true };
            btOpen.Click += btOpen_Click;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btOpen);
            buttons.Children.Add(btCancel);
            DockPanel.SetDock(buttons, Dock.Bottom);
            Grid lists = new Grid();
            lists.ColumnDefinitions.Add(new ColumnDefinition());
            lists.ColumnDefinitions.Add(new ColumnDefinition());
            Grid.SetColumn(listOther, 1);
            lists.Children.Add(listSide);
            lists.Children.Add(listOther);
            DockPanel root = new DockPanel();
            root.Children.Add(buttons);
            root.Children.Add(lists);
            Content = root;
        }

        private void btOpen_Click(object sender, RoutedEventArgs e)
        {
            // Nothing opens without at least one measured-side session. The healthy side may be
            // left unselected.
            if (listSide.SelectedItems.Count == 0) return;
            // Sessions go into the report oldest first; empty columns get "".
            string[] sessions = listSide.SelectedItems.Cast<ListBoxItem>().Select(i => (string)i.Tag)
                .OrderBy(p => Path.GetFileName(p), System.StringComparer.Ordinal).Concat(Enumerable.Repeat("", 4)).Take(4).ToArray();
            // With no healthy session chosen, "" is passed, as for an empty column.
            string healthy = (listOther.SelectedItem as ListBoxItem)?.Tag as string ?? "";

            // With two sessions chosen, the columns are older, newer, "", "".
            Window report = new ComparativeReport_上肢コース(healthy, sessions[0], sessions[1], sessions[2], sessions[3]);
            report.Owner = Owner;
            Close();
            report.Show();
        }
    }
}
