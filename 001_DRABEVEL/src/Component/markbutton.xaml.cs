/*
 * A two-state mark toggle that shows either the selected or unselected frame image and reports
 * each state change through sendActivated. The Active setter and a mouse click both update the
 * shared active field, swap the image and raise the event, so listeners hear about changes made in
 * code as well as by the user.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace DRABEVEL.Component
{
    /// <summary>
    /// MarkButton.xaml の相互作用ロジック
    /// </summary>
    public partial class MarkButton : UserControl
    {
        public delegate void Activated(bool active);
        /// <summary>
        /// Raised with the new state after each change; true means the FrameMark image is now
        /// shown.
        /// </summary>
        public event Activated sendActivated;

        bool active = false;
        public bool Active
        {
            set
            {
                // Only a real change swaps the image and raises sendActivated, so assigning the
                // current value again does nothing.
                if(active != value)
                {
                    if (value)
                    {
                        // Dispatcher.Invoke runs the swap synchronously on the image's UI thread,
                        // so the setter may be called from another thread, while the field and
                        // event update on the caller's thread.
                        imgView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate ()
                            {
                                imgView.Source = BitMapTransform.ToBitmapSource(Properties.Resources.FrameMark);
                            }
                        ));
                    }
                    else
                    {
                        imgView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate ()
                            {
                                imgView.Source = BitMapTransform.ToBitmapSource(Properties.Resources.FrameMark_NotSelected);
                            }
                        ));
                    }

                    active = value;
                    sendActivated?.Invoke(active);
                }
            }
            get { return active; }
        }

        public MarkButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A click always flips the state and always raises sendActivated: with active false,
        /// FrameMark is shown, active becomes true and listeners get true.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(active == true)
            {
                imgView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        imgView.Source = BitMapTransform.ToBitmapSource(Properties.Resources.FrameMark_NotSelected);
                    }
                ));
                active = false;
            }
            else
            {
                imgView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        imgView.Source = BitMapTransform.ToBitmapSource(Properties.Resources.FrameMark);
                    }
                ));
                active = true;
            }

            sendActivated?.Invoke(active);
        }
    }
}
