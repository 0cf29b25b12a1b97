/*
 * When loaded, the window shows a resource message, plays a sound on a worker thread, then closes
 * itself and clears the message.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace DRABEVEL.CourseResult.CheckRecordedTraining
{
    /// <summary>
    /// RepeatExerciseAdvice.xaml の相互作用ロジック
    /// </summary>
    public partial class RepeatExerciseAdvice : Window
    {
        public RepeatExerciseAdvice()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SubScreen_Helper.SetMessageText(Application.Current.FindResource("RepeatExercise_Message").ToString());

            // A separate thread keeps the synchronous playback and the one-second pause from
            // blocking the UI thread.
            var thread = new Thread(new ThreadStart(() =>
            {
                var player = new System.Media.SoundPlayer(DRABEVEL.Properties.Resources.計測に失敗しました);
                player.PlaySync();

                Thread.Sleep(1000);

                // Closing and clearing go through the Dispatcher because the worker thread cannot
                // touch the window directly.
                Dispatcher.Invoke(new Action(() =>
                {
                    this.Close();

                    SubScreen_Helper.ClearMessageText();
                }));
            }));
            thread.Start();
        }
    }
}
