/*
 * Shows an image button in one of three states (normal, selected or disabled) by keeping the
 * active and enable flags and swapping the bitmap in imgView. Each setter picks the bitmap from
 * its new value and the other flag's current value, and a mouse press toggles active only while
 * the button is enabled. Every image change goes through imgView's Dispatcher.Invoke, which runs
 * synchronously, so the setters can be called from any thread.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DRABEVEL.Component {
    /// <summary>
    /// ViewButton_UserControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ViewButton_UserControl {
        private bool active;

        public bool Active {
            get => this.active;
            set {
                // While disabled, the disabled bitmap wins whatever the new value is, so the flag
                // is still stored but the image does not change.
                if (value)
                    this.imgView.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() => {
                        if(!enable) this.imgView.Source = BitMapTransform.ToBitmapSource(Properties.Resources.viewControlerDisable);
                        else this.imgView.Source = BitMapTransform.ToBitmapSource(Properties.Resources.viewControlerSelect);
                    }));
                else
                    this.imgView.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() => {
                        if (!enable) this.imgView.Source = BitMapTransform.ToBitmapSource(Properties.Resources.viewControlerDisable);
                        else this.imgView.Source = BitMapTransform.ToBitmapSource(Properties.Resources.viewControler);
                    }));
                this.active = value;
            }
        }

        private bool enable = true;
        public bool Enable {
            get => enable;
            set
            {
                // Re-enabling restores the selected bitmap if active is true and the normal bitmap
                // otherwise.
                if (value)
                    this.imgView.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() => {
                        if (!active) this.imgView.Source = BitMapTransform.ToBitmapSource(Properties.Resources.viewControler);
                        else this.imgView.Source = BitMapTransform.ToBitmapSource(Properties.Resources.viewControlerSelect);
                    }));
                else
                    this.imgView.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() => {
                        // Disabling always shows the disabled bitmap and leaves active untouched,
                        // so a later enable brings back the right state.
                        this.imgView.Source = BitMapTransform.ToBitmapSource(Properties.Resources.viewControlerDisable);
                    }));
                enable = value;
            }
        }

        public ViewButton_UserControl() {
            InitializeComponent();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e) {
            // A press while disabled changes neither the flag nor the image.
            if (!enable) return;
            // A press flips active, for example true to false with the normal bitmap, and raises
            // no event of its own.
            if (this.active) {
                this.imgView.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() => {
                    this.imgView.Source = BitMapTransform.ToBitmapSource(Properties.Resources.viewControler);
                }));
                this.active = false;
            }
            else {
                this.imgView.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() => {
                    this.imgView.Source = BitMapTransform.ToBitmapSource(Properties.Resources.viewControlerSelect);
                }));
                this.active = true;
            }
        }
    }
}
