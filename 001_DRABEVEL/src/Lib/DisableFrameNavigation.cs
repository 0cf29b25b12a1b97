/*
 * Supplies an attached bool property that, set on a WPF Frame, hides the frame's navigation bar
 * and removes the back-journal entry after each navigation, so the frame keeps no back history.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace DRABEVEL.Lib
{
    class DisableFrameNavigation
    {
        public static readonly DependencyProperty DisableProperty = DependencyProperty.RegisterAttached("Disable", typeof(bool), typeof(DisableFrameNavigation),
            new PropertyMetadata(false, DisableChanged));

        public static bool GetDisable(DependencyObject o) { return (bool)o.GetValue(DisableProperty); }
        public static void SetDisable(DependencyObject o, bool value) { o.SetValue(DisableProperty, value); }

        /// <summary>
        /// Runs on any change of the value without reading it, so setting it back to false
        /// subscribes the handler again; an owner that is not a Frame fails the cast with
        /// InvalidCastException.
        /// </summary>
        public static void DisableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Frame frame = (Frame)sender;
            frame.Navigated += DontNavigate;
            frame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
        }

        public static void DontNavigate(object sender, NavigationEventArgs e)
        {
            ((Frame)sender).NavigationService.RemoveBackEntry();
        }
    }
}
