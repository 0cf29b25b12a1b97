/*
 * Shows a borderless, maximised black window with one or two titled images above three lines of
 * white text. The constructor builds a two-column grid whose second column starts at zero width,
 * so only screen 1 shows until IsTwoScreen widens it to an equal share. Each setter replaces an
 * image, title or text and turns null into an empty string. Only IsTwoScreen goes through the
 * Dispatcher, so the other setters must be called on the window's thread.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRABEVEL
{
    /// <summary>
    /// The window on the second monitor (SubScreen_Helper): the image of screen 1 and/or
    /// screen 2 with their titles, a guide line and a message line.
    /// </summary>
    public class SubDisplay : Window
    {
        private readonly Image image1 = new Image { Stretch = Stretch.Uniform };
        private readonly Image image2 = new Image { Stretch = Stretch.Uniform };
        private readonly TextBlock title1 = new TextBlock { FontSize = 24 };
        private readonly TextBlock title2 = new TextBlock { FontSize = 24 };
        private readonly TextBlock guide = new TextBlock { FontSize = 32, TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock mainMessage = new TextBlock { FontSize = 40, TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock subMessage = new TextBlock { FontSize = 28, TextWrapping = TextWrapping.Wrap };
        private readonly Grid screens = new Grid();
        private readonly DockPanel panel2 = new DockPanel();
        /// <summary>
        /// Holds the last value set; the getter returns this field and does not read the column
        /// width.
        /// </summary>
        private bool isTwoScreen = false;

        public SubDisplay()
        {
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
            ShowInTaskbar = false;
            Background = Brushes.Black;
            foreach (TextBlock text in new[] { title1, title2, guide, mainMessage, subMessage })
            {
                text.Foreground = Brushes.White;
            }

            DockPanel panel1 = new DockPanel();
            // Docking the title at the top lets the image, as the panel's last child, fill the
            // space below it.
            DockPanel.SetDock(title1, Dock.Top);
            panel1.Children.Add(title1);
            panel1.Children.Add(image1);
            DockPanel.SetDock(title2, Dock.Top);
            panel2.Children.Add(title2);
            panel2.Children.Add(image2);
            screens.ColumnDefinitions.Add(new ColumnDefinition());
            screens.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0) });
            Grid.SetColumn(panel2, 1);
            screens.Children.Add(panel1);
            screens.Children.Add(panel2);

            DockPanel root = new DockPanel();
            StackPanel messages = new StackPanel();
            messages.Children.Add(guide);
            messages.Children.Add(mainMessage);
            messages.Children.Add(subMessage);
            // Docked at the bottom and added before screens, the message lines keep their own
            // height, and screens, as the last child, fills the rest.
            DockPanel.SetDock(messages, Dock.Bottom);
            root.Children.Add(messages);
            root.Children.Add(screens);
            Content = root;
        }

        /// <summary>Both screens side by side (true) or screen 1 alone (false).</summary>
        public bool IsTwoScreen
        {
            get { return isTwoScreen; }
            set
            {
                isTwoScreen = value;
                // Invoke blocks until the UI thread applies the width, so the property may be set
                // from another thread. A width of 1 Star gives each screen half the grid.
                Dispatcher.Invoke(() =>
                {
                    screens.ColumnDefinitions[1].Width = value ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
                });
            }
        }

        public void SetImage1(ImageSource image, string title)
        {
            image1.Source = image;
            title1.Text = title ?? "";
        }

        public void SetImage2(ImageSource image, string title)
        {
            image2.Source = image;
            title2.Text = title ?? "";
        }

        public void SetGuideInfo(string text)
        {
            guide.Text = text ?? "";
        }

        public void SetMessage1(string main, string sub)
        {
            mainMessage.Text = main ?? "";
            subMessage.Text = sub ?? "";
        }

        public void ClearMessage1()
        {
            // Clears the main and sub message only; the guide line keeps its text.
            SetMessage1(null, null);
        }
    }
}
