using System.Windows;
using System.Windows.Controls;

namespace DRABEVEL.Measure.所作美RangeOfMotion
{
    /// <summary>
    /// Auto-finish settings of the range-of-motion exercises (opened from the login page): whether
    /// the one-leg standing and the side raise stop the recording by themselves during a course.
    /// The choices hold for the session.
    /// </summary>
    public class 所作美RangeOfMotion自動終了設定 : Window
    {
        /// <summary>
        /// Static, so the dialog and every reader share one value, and both start switched on.
        /// </summary>
        public static bool 片足立ち自動終了 { get; set; } = true;
        public static bool 側方挙上自動終了 { get; set; } = true;

        public 所作美RangeOfMotion自動終了設定()
        {
            Title = "Auto Finish";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // The boxes open showing the stored choices.
            CheckBox oneLeg = new CheckBox() { Content = "片足立ち", IsChecked = 片足立ち自動終了, Margin = new Thickness(10) };
            CheckBox sideRaise = new CheckBox() { Content = "側方挙上", IsChecked = 側方挙上自動終了, Margin = new Thickness(10) };
            Button ok = new Button() { Content = "OK", IsDefault = true, Margin = new Thickness(10), Padding = new Thickness(20, 4, 20, 4) };
            Button cancel = new Button() { Content = "Cancel", IsCancel = true, Margin = new Thickness(10), Padding = new Thickness(20, 4, 20, 4) };
            // Only OK writes the statics. Cancel or closing the window leaves them as they were.
            ok.Click += (s, e) =>
            {
                // IsChecked is nullable, and comparing it with true maps an indeterminate state to
                // false.
                片足立ち自動終了 = oneLeg.IsChecked == true;
                側方挙上自動終了 = sideRaise.IsChecked == true;
                DialogResult = true;
            };

            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            StackPanel panel = new StackPanel() { Margin = new Thickness(10) };
            panel.Children.Add(oneLeg);
            panel.Children.Add(sideRaise);
            panel.Children.Add(buttons);
            Content = panel;
        }
    }
}
