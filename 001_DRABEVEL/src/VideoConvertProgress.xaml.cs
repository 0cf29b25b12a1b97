/*
 * Shows a progress bar for a video conversion whose state lives in the static fields of BodyFile.
 * A polling loop runs either on a BackgroundWorker started once the window has rendered or on a
 * thread started by updateValueStart. Every 500 ms, while convertingVideo stays true, it copies
 * converterCurrentFrame and converterMaxFrame into the bar through the dispatcher. When the flag
 * clears, the loop fills the bar, pauses, closes the window and, unless Comment.IsOpen is true,
 * brings the main window back to the front.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DRABEVEL
{
    /// <summary>
    /// VideoConvertProgress.xaml の相互作用ロジック
    /// </summary>
    public partial class VideoConvertProgress : Window
    {
        /// <summary>
        /// numMaxFrame is only the starting Maximum; the polling loop overwrites it from
        /// BodyFile.converterMaxFrame on every pass, so a changed frame count still fits the bar.
        /// </summary>
        public VideoConvertProgress(Int64 numMaxFrame)
        {
            InitializeComponent();

            MainWindow.ChargeDataBinding(this);

            // Runs on the UI thread during construction, so Invoke executes the delegate at once
            // and the bar starts empty, at 0 of numMaxFrame.
            barProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                barProgress.Minimum = 0;
                barProgress.Maximum = numMaxFrame;
                barProgress.Value = 0;
            }));
        }

        public void ChangeTitle(string newTilte)
        {
            // Goes through the text block's dispatcher, so the title can be changed from a non-UI
            // thread.
            txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                txtTitle.Text = newTilte;
            }));
        }

        /// <summary>
        /// Starting the poll only after the first render means the window is already on screen
        /// before the first update arrives.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += worker_DoWork;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.RunWorkerAsync();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (BodyFile.convertingVideo)
            {
                System.Threading.Thread.Sleep(500);
                barProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    barProgress.Value = BodyFile.converterCurrentFrame;
                    barProgress.Maximum = BodyFile.converterMaxFrame;
                }));
            }

            // Setting Value to Maximum after the loop makes the bar read full even if the last
            // poll came before the final frame; the following 500 ms pause keeps it visible before
            // the window closes.
            barProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                barProgress.Value = BodyFile.converterMaxFrame;
                barProgress.Maximum = BodyFile.converterMaxFrame;
            }));

            System.Threading.Thread.Sleep(500);

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.Close();
                }));
            // The main window is activated only when Comment.IsOpen is false, so an open Comment
            // window is not pushed behind it.
            if (!Comment.IsOpen)
            {
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Focus();
                }));
            }
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            barProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                barProgress.Value = e.ProgressPercentage;
            }));
        }


        /// <summary>
        /// Runs the same poll, fill and close sequence as worker_DoWork, but on a new thread
        /// instead of a BackgroundWorker; every control access goes through Invoke because this
        /// thread does not own the controls.
        /// </summary>
        public void updateValueStart()
        {
            Thread newThread = new Thread(new ThreadStart(() =>
            {
                while (BodyFile.convertingVideo)
                {
                    System.Threading.Thread.Sleep(500);
                    barProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        barProgress.Value = BodyFile.converterCurrentFrame;
                        barProgress.Maximum = BodyFile.converterMaxFrame;
                    }));
                }

                barProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    barProgress.Value = BodyFile.converterMaxFrame;
                    barProgress.Maximum = BodyFile.converterMaxFrame;
                }));

                System.Threading.Thread.Sleep(500);

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.Close();
                }));
                if (!Comment.IsOpen)
                {
                    MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Focus();
                    }));
                }
            }));

            newThread.Priority = ThreadPriority.Normal;
            newThread.Start();
        }
    }
}
