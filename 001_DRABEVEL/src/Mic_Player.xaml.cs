/*
 * Plays a recorded audio file with a slider, a time label and a live waveform. The constructor
 * starts playback and keeps the returned total time. A 100 ms DispatcherTimer then moves the
 * slider and label and redraws the waveform from the current play buffer. Moving the slider seeks
 * through slideTime_ValueChanged, so the timer unhooks that handler while it writes the slider.
 * flag_pause holds the paused state, and the pause button, the end-of-track check, the slider and
 * the delete dialog all read or set it. Delete stops playback and asks for confirmation. OK
 * removes the file and closes the window, while Cancel rewinds the controls and starts playback
 * again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace DRABEVEL {
    /// <summary>
    /// mic_player.xaml の相互作用ロジック
    /// </summary>
    public partial class Mic_Player : Window {

        private Audio audioPlay = new Audio();
        private string PathFile = "";
        /// <summary>
        /// Stays null when Play_Start returns a zero duration, which is why every Stop and Start
        /// call on it is null-checked.
        /// </summary>
        DispatcherTimer dispatcherTimer;
        private TimeSpan totalTime = TimeSpan.Zero;
        /// <summary>
        /// True while playback is paused; starts false because playback begins in the constructor.
        /// </summary>
        private bool flag_pause;

        public Mic_Player(string pathFile) {

            MainWindow.ChargeDataBinding(this);

            InitializeComponent();
            this.PathFile = pathFile;
            // A zero duration means no timer is created, so the slider, label and waveform are
            // never refreshed.
            if ((totalTime = this.audioPlay.Play_Start(pathFile, false)) != TimeSpan.Zero) {
                dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                dispatcherTimer.Start();
            }
        }

        //動作タイマー（0.1秒に一回動く）
        private void dispatcherTimer_Tick(object sender, EventArgs e) {
            // DispatcherTimer ticks already run on the UI thread, so this Invoke runs the delegate
            // synchronously before the waveform code below.
            this.slideTime.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(

                delegate () {
                    // Unhooking ValueChanged keeps this programmatic slider update from calling
                    // Play_GoTo and seeking to the position already playing; the handler is hooked
                    // back right after.
                    this.slideTime.ValueChanged -= new System.Windows.RoutedPropertyChangedEventHandler<double>(this.slideTime_ValueChanged);
                    TimeSpan currentTime = this.audioPlay.GetCurrentTime();
                    // The slider works in TimeSpan ticks of 100 ns; for example, 1.5 s is
                    // 15,000,000, and Maximum is set to the total in Window_Loaded.
                    this.slideTime.Value = currentTime.Ticks;
                    this.slideTime.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.slideTime_ValueChanged);
                    // Built from the Minutes and Seconds parts, so 75 s played of a 3 min file
                    // shows "01:15/03:00".
                    this.lbTime.Text = currentTime.Minutes.ToString("D2") + ":" + currentTime.Seconds.ToString("D2") + "/" + this.totalTime.Minutes.ToString("D2") + ":" + this.totalTime.Seconds.ToString("D2");
                    // End of track is detected only when the current ticks equal the total
                    // exactly; then playback is paused, the button shows the play icon and
                    // flag_pause is set, so the next click resumes.
                    if (this.slideTime.Value == this.totalTime.Ticks) {
                        this.dispatcherTimer.Stop();
                        this.audioPlay.Play_Pause(true);
                        this.btPause.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(

                            delegate () {
                                this.btPause.ToolTip = Application.Current.TryFindResource("btPlay_pause").ToString();
                            }));
                        this.btPauseImage.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(

                            delegate () {
                                this.btPauseImage.Source = Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.playcontrol_play.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                            }));
                        this.flag_pause = true;
                    }
                }));

            // x_rat spreads 800 sample positions across the canvas width, so a 400-pixel canvas
            // gives 0.5 px per sample. y_rat is half the height and serves as both the centre line
            // and full scale.
            double x_rat = this.canvas_audioGrafic.ActualWidth / 800.0;
            double y_rat = this.canvas_audioGrafic.ActualHeight / 2.0;
            byte[] currentPlayBuffer = this.audioPlay.GetCurrentPlayBuffer();
            if (currentPlayBuffer == null) {
                this.canvas_audioGrafic.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(


                    delegate () {
                        this.canvas_audioGrafic.Children.Clear();
                    }));

            } else {
                // The canvas is cleared every tick so only the current buffer is drawn.
                this.canvas_audioGrafic.Children.Clear();
                // Each byte pair is read as a signed 16-bit little-endian sample, low byte first;
                // for example, bytes 0x00,0x40 give 16384, which is 0.5. The sample is drawn as a
                // line from centre minus amplitude to centre plus amplitude.
                for (int i = 0; i < currentPlayBuffer.Length; i += 2) {
                    double normalized = (float)
                        ((short)((int)currentPlayBuffer[i + 1] << 8 |
                        (int)currentPlayBuffer[i])) / 32768f;
                    double amplitude = normalized * y_rat;
                    System.Windows.Shapes.Line item = new System.Windows.Shapes.Line();
                    int index = i / 2;
                    item.StrokeThickness = 2.0;
                    item.Stroke = System.Windows.Media.Brushes.SkyBlue;
                    item.X1 = (double)index * x_rat;
                    item.Y1 = (double)y_rat - amplitude;
                    item.X2 = (double)(index + 1) * x_rat;
                    item.Y2 = (double)y_rat + amplitude;
                    this.canvas_audioGrafic.Children.Add(item);
                }
            }
        }

        //削除
        private void btnDelete_Click(object sender, RoutedEventArgs e) {
            // Timer and playback are stopped before the modal dialog opens, so nothing changes the
            // controls while the user decides; the answer arrives through
            // WarningDialog_sendButtonPressed.
            try {
                if (this.dispatcherTimer != null) {
                    this.dispatcherTimer.Stop();
                }
                this.audioPlay.Play_Stop();
                AlertDialog warningDialog = new AlertDialog(
                    Application.Current.TryFindResource("MicPlay_DeleteWarning_Title").ToString(),
                    Application.Current.TryFindResource("MicPlay_DeleteWarning_Message").ToString(), AlertDialog.typeButton.CANCEL_OK, true);
                warningDialog.sendButtonPressed += new AlertDialog.buttonPressed(this.WarningDialog_sendButtonPressed);
                warningDialog.ShowDialog();
            } catch (Exception message) {
                LogOut.WriteLine(message.Message + Environment.NewLine + message.StackTrace, LogOut.LogLevel.Debug);
            }
        }


        //削除するか否かのリアクション取得
        private void WarningDialog_sendButtonPressed(bool cancel, bool ok) {
            // On OK the file at PathFile is deleted and the window closes; if Delete throws, the
            // error is logged and the window stays open.
            if (ok) {
                try {
                    System.IO.File.Delete(this.PathFile);
                    this.Close();
                } catch (Exception message) {
                    LogOut.WriteLine(message.Message + Environment.NewLine + message.StackTrace, LogOut.LogLevel.Debug);
                }
            }
            // On Cancel the controls are reset to position zero with the play icon, and playback
            // is restarted with Play_Start(path, true). The timer stays stopped until the pause
            // button starts it again.
            if (cancel) {
                try {

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                        this.btPause.ToolTip = Application.Current.TryFindResource("btPlay").ToString();
                        this.btPauseImage.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.playcontrol_play.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

                        this.lbTime.Text = "00:00/" + this.totalTime.Minutes.ToString("D2") + ":" + this.totalTime.Seconds.ToString("D2");
                        // Setting Value here while the handler is attached raises
                        // slideTime_ValueChanged, which seeks to zero, unless the slider is
                        // already at zero.
                        this.slideTime.Value = 0L;
                    }));

                    this.flag_pause = true;
                    this.audioPlay.Play_Start(this.PathFile, true);
                } catch (Exception message) {
                    LogOut.WriteLine(message.Message + Environment.NewLine + message.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }
        //閉じる
        private void btnClose_Click(object sender, RoutedEventArgs e) {
            // Stopping errors are only logged, and the window closes either way.
            try {
                if (this.dispatcherTimer != null) {
                    this.dispatcherTimer.Stop();
                }
                this.audioPlay.Play_Stop();
            } catch (Exception message) {
                LogOut.WriteLine(message.Message + Environment.NewLine + message.StackTrace, LogOut.LogLevel.Debug);
            }
            this.Close();
        }
        //一時停止
        private void btPause_Click(object sender, RoutedEventArgs e) {
            // Resuming restarts the timer and shows the pause icon; pausing stops the timer and
            // shows the play icon. flag_pause is flipped to match in each branch.
            if (this.flag_pause) {
                if (this.dispatcherTimer != null) {
                    this.dispatcherTimer.Start();
                }
                this.audioPlay.Play_Pause(false);
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(


                    delegate () {
                        this.btPause.ToolTip = Application.Current.TryFindResource("btPlay_pause").ToString();
                        this.btPauseImage.Source = Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.playcontrol_pause.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }));
                this.flag_pause = false;
                return;
            } else {
                if (this.dispatcherTimer != null) {
                    this.dispatcherTimer.Stop();
                }
                this.audioPlay.Play_Pause(true);
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(


                    delegate () {
                        this.btPause.ToolTip = Application.Current.TryFindResource("btPlay").ToString();
                        this.btPauseImage.Source = Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.playcontrol_play.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }));
                this.flag_pause = true;
                return;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(

                delegate () {
                    // Maximum is set before Value because a Slider coerces Value into its range,
                    // and the default Maximum of 1 would clip the current position.
                    this.slideTime.Maximum = (double)this.totalTime.Ticks;
                    this.slideTime.Value = (double)this.audioPlay.GetCurrentTime().Ticks;
                    this.slideTime.Visibility = Visibility.Visible;
                }));

        }

        private void slideTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            // Every Value change seeks playback, whether it comes from the user or from code with
            // the handler attached.
            this.audioPlay.Play_GoTo(new TimeSpan((long)this.slideTime.Value));
            // While paused the timer is stopped, so the label is refreshed here to show the new
            // position.
            if (this.flag_pause == true) {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(

                    delegate () {
                        TimeSpan currentTime = this.audioPlay.GetCurrentTime();
                        this.lbTime.Text = currentTime.Minutes.ToString("D2") + ":" + currentTime.Seconds.ToString("D2") + "/" + this.totalTime.Minutes.ToString("D2") + ":" + this.totalTime.Seconds.ToString("D2");
                    }));
            }
        }
    }
}
