/*
 * Records a voice comment to comment.wav in the given folder. A 100 ms DispatcherTimer shows the
 * remaining time when a limit is switched on and draws the latest recorded buffer as a waveform.
 * Recording ends when the stop button is pressed or when the elapsed time reaches the limit; in
 * both cases the timer and recording are stopped and the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace DRABEVEL {
    /// <summary>
    /// Mic_Record.xaml の相互作用ロジック
    /// </summary>
    public partial class Mic_Record : Window {

        private Audio memoRecordig = new Audio();
        /// <summary>
        /// Wall-clock start time taken as DateTime.Now ticks; elapsed time is the difference from a
        /// later reading in the tick.
        /// </summary>
        private TimeSpan recordingTime_Stat = TimeSpan.Zero;
        private TimeSpan recordingTime_Current = TimeSpan.Zero;
        private DispatcherTimer dispatcherGraficRefress;

        public Mic_Record(string path_SaveFolder) {
            MainWindow.ChargeDataBinding(this);

            InitializeComponent();
            // With no limit, the label shows the localized unlimited text, and the tick never
            // changes it.
            if (MainWindow.CommentVoiceTimeLimit_State == false) {
                lbTime.Text = Application.Current.TryFindResource("MicRecord_Unlmited").ToString();
            } else {
                lbTime.Text = MainWindow.CommentVoiceTimeLimit_Seconds.ToString("D2") + ":00";
            }
            // The file name is appended to the folder with a backslash separator.
            memoRecordig.Record_Start(path_SaveFolder + "\\comment.wav");
            recordingTime_Stat = TimeSpan.FromTicks(DateTime.Now.Ticks);
            dispatcherGraficRefress = new DispatcherTimer();
            dispatcherGraficRefress.Tick += new EventHandler(DispatcherGraficRefress_Tick);
            dispatcherGraficRefress.Interval = new TimeSpan(0, 0, 0, 0, 100); //0.1秒おき動作
            dispatcherGraficRefress.Start();

        }

        //動作タイマー（0.1秒に一回動く）
        private void DispatcherGraficRefress_Tick(object sender, EventArgs e) {

            //残り時間表示（設定値時間がたったら閉じる）
            if (MainWindow.CommentVoiceTimeLimit_State == true) {
                recordingTime_Current = TimeSpan.FromTicks(DateTime.Now.Ticks);
                TimeSpan spend_time = recordingTime_Current - recordingTime_Stat;
                // With a 30-second limit, the tick after 30.0 s has passed stops the timer and the
                // recording, then closes the window.
                if (spend_time.TotalSeconds >= MainWindow.CommentVoiceTimeLimit_Seconds) {
                    lbTime.Text = "00:00";
                    dispatcherGraficRefress.Stop();
                    memoRecordig.Record_Stop();
                    this.Close();
                }
                // Remaining time is the limit minus elapsed, so 12.3 s into a 30 s limit gives
                // 17.7 s, shown as "00:17".
                TimeSpan remainingTime = (TimeSpan.FromSeconds((double)MainWindow.CommentVoiceTimeLimit_Seconds) - spend_time);
                lbTime.Text = remainingTime.Minutes.ToString("D2") + ":" + remainingTime.Seconds.ToString("D2");
            }

            //グラフ表示
            double x_rat = this.canvas_audioGrafic.ActualWidth / 800.0;
            // Half the canvas height is both the centre line and the full-scale amplitude, while
            // x_rat spreads 800 samples across the width.
            double y_rat = this.canvas_audioGrafic.ActualHeight / 2.0;
            byte[] data = this.memoRecordig.GetRecordedBuffer();
            if (data == null) {
                this.canvas_audioGrafic.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(

                    delegate () {
                        this.canvas_audioGrafic.Children.Clear();
                    }));

            } else {
                // The canvas is cleared every tick so only the newest recorded buffer is drawn.
                this.canvas_audioGrafic.Children.Clear();
                for (int i = 0; i < data.Length; i += 2) {
                    // Each byte pair is one signed 16-bit little-endian sample; dividing by 32768
                    // maps it to about -1..1, so 0x00,0xC0 gives -16384, which is -0.5.
                    short sample = (short)((int)data[i + 1] << 8 | (int)data[i]);
                    double normalized = (double)((float)sample / 32768f);
                    double amplitude = normalized * y_rat;
                    System.Windows.Shapes.Line item = new System.Windows.Shapes.Line();
                    int index = i / 2;
                    item.StrokeThickness = 2.0;
                    item.Stroke = System.Windows.Media.Brushes.SkyBlue;
                    item.X1 = (double)index * x_rat;
                    item.Y1 = (double)y_rat - amplitude;
                    item.X2 = (double)((index + 1) * x_rat);
                    item.Y2 = (double)y_rat + amplitude;
                    this.canvas_audioGrafic.Children.Add(item);
                }
            }

        }

        //記録STOP
        private void btStop_Click(object sender, RoutedEventArgs e) {
            // The timer and the recording are stopped before the window closes.
            dispatcherGraficRefress.Stop();
            this.memoRecordig.Record_Stop();
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e) {
        }


    }
}
