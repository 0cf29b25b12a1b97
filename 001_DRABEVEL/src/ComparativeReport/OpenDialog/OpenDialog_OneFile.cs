using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DRABEVEL.ComparativeReport.OpenDialog
{
    /// <summary>
    /// Lists the patient's earlier sessions whose Comment.txt starts with one of the given course
    /// tags, and opens the comparative report of the current session against the one chosen.
    /// </summary>
    public class OpenDialog_OneFile : Window
    {
        private readonly string currentPath;
        private readonly string[] courseTags;
        private readonly ListBox list = new ListBox { Margin = new Thickness(5), FontSize = 20 };

        public OpenDialog_OneFile(string currentPath, string title, string[] courseTags)
        {
            this.currentPath = currentPath;
            this.courseTags = courseTags;
            Title = title;
            MainWindow.ChargeDataBinding(this);

            // Sessions lie beside the current one, in the patient's Test folder.
            string testFolder = Path.GetDirectoryName(currentPath);
            // Paths are compared as full paths and ignoring case, so the current session is left
            // out even when currentPath is relative or cased differently.
            foreach (string folder in FindSessions(testFolder, courseTags).Where(f => !string.Equals(Path.GetFullPath(f), Path.GetFullPath(currentPath), StringComparison.OrdinalIgnoreCase)))
                list.Items.Add(new ListBoxItem { Content = SessionLabel(folder), Tag = folder });
            // Double-click acts as OK. The handler never reads its event args, so passing null is
            // harmless.
            list.MouseDoubleClick += (s, e) => btOpen_Click(s, null);

            Button btOpen = new Button { Content = "OK", Width = 120, Margin = new Thickness(5) };
            Button btCancel = new Button { Content = "Cancel", Width = 120, Margin = new Thickness(5), IsCancel = true };
            btOpen.Click += btOpen_Click;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btOpen);
            buttons.Children.Add(btCancel);
            DockPanel.SetDock(buttons, Dock.Bottom);
            DockPanel root = new DockPanel();
            root.Children.Add(buttons);
            root.Children.Add(list);
            Content = root;
        }

        /// <summary>Session folders of testFolder whose Comment.txt starts with a tag, newest first.</summary>
        internal static List<string> FindSessions(string testFolder, string[] tags)
        {
            List<string> result = new List<string>();
            if (!Directory.Exists(testFolder)) return result;
            foreach (string folder in Directory.GetDirectories(testFolder))
            {
                string comment = Path.Combine(folder, "Comment.txt");
                if (!File.Exists(comment)) continue;
                string text = File.ReadAllText(comment);
                // A tag must match the start of the whole file. A folder matching several tags is
                // still added once, because Any stops at the first match.
                if (tags.Any(t => text.StartsWith(t))) result.Add(folder);
            }
            // Names are sorted in descending ordinal order. This gives newest first only while
            // every name starts with the same-width stamp that SessionLabel reads.
            result.Sort((a, b) => string.CompareOrdinal(Path.GetFileName(b), Path.GetFileName(a)));
            return result;
        }

        /// <summary>"yyyy/MM/dd HH:mm" from the 14-character stamp that starts a session folder name.</summary>
        internal static string SessionLabel(string folder)
        {
            string name = Path.GetFileName(folder);
            // Names shorter than 14 characters are shown as they are. Otherwise characters 8 and
            // 11 are dropped as separators, so "12345678x90y12" becomes "1234/56/78 90:12".
            if (name.Length < 14) return name;
            return name.Substring(0, 4) + "/" + name.Substring(4, 2) + "/" + name.Substring(6, 2) + " " + name.Substring(9, 2) + ":" + name.Substring(12, 2);
        }

        private void btOpen_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = list.SelectedItem as ListBoxItem;
            if (item == null) return;
            string beforePath = (string)item.Tag;

            Window report;
            // The squat report is used when any tag contains its course name. Every other tag set
            // opens the Walk01 report.
            if (courseTags.Any(t => t.Contains("姿勢計測Basicコーススクワット")))
                report = new ComparativeReport_姿勢計測Basicコーススクワット(currentPath, beforePath);
            else
                report = new ComparativeReport_Walk01(currentPath, beforePath);

            // The report gets this dialog's owner rather than the dialog itself, because the
            // dialog is closed before the report shows.
            report.Owner = Owner;
            Close();
            report.Show();
        }
    }
}
