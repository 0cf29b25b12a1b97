/*
 * Uploads every measurement result directory of one event data directory, at most four at a time,
 * and shows counts and errors while it runs. Directories move from unprocessedDirs into
 * processingDirs and end in successfulDirs or errorDirs. The four collections are touched only on
 * the UI thread, and the background loop reaches them through Dispatcher.Invoke. Start runs that
 * loop under a CancellationTokenSource, and whether that source exists, together with the
 * processing count, decides which buttons Update enables. Stop cancels the loop and waits for
 * uploads already running, and closing the window deletes the event's folders once no measurement
 * result directories remain.
 */
using DRABEVEL.Lib;
using System;
using System.Threading;
using System.Windows;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace DRABEVEL
{
    public partial class ShosabiFileUploadDialog : Window
    {
        /// <summary>
        /// Filled once by Initialize; the loop always takes the front entry, so uploads start in
        /// the order GetMeasurementResultDirectories returned them.
        /// </summary>
        IList<string> unprocessedDirs = new List<string>();
        HashSet<string> processingDirs = new HashSet<string>();
        HashSet<string> successfulDirs = new HashSet<string>();
        HashSet<string> errorDirs = new HashSet<string>();
        /// <summary>
        /// Second-resolution timestamps already handed out as upload identification IDs; a value
        /// once added is never removed, so it is not reused within this dialog.
        /// </summary>
        HashSet<string> identificationIds = new HashSet<string>();       //アップロード同時一致防止用

        string eventDataDir;
        /// <summary>
        /// Non-null from btnStart_Click until the loop's continuation disposes it; Update and
        /// CleanUp read it as the "loop running" flag.
        /// </summary>
        CancellationTokenSource calcellationTokenSource;

        public ShosabiFileUploadDialog(string eventDataDir)
        {
            InitializeComponent();
            MainWindow.ChargeDataBinding(this);
            //TopとLeftの調整
            Point parentPoint = MainWindow.myMainWindows.PointToScreen(new Point(0, 0));
            // Centres the dialog over the main window's screen position; the manual startup
            // location set below keeps WPF from replacing these values.
            this.Top  = parentPoint.Y + ((MainWindow.myMainWindows.ActualHeight - 14) / 2) - (this.Height / 2);
            this.Left = parentPoint.X + ((MainWindow.myMainWindows.ActualWidth - 14) / 2) - (this.Width / 2);
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

            this.eventDataDir = eventDataDir;

            Initialize();
        }

        private void Initialize()
        {
            // Read only here, so directories that appear on disk after the dialog opens are not
            // part of this run.
            var directories = ShosabiFileUploadUtil.GetMeasurementResultDirectories(this.eventDataDir);
            foreach (var directory in directories) {
                unprocessedDirs.Add(directory);
            }

            Update();
        }

        private void Update()
        {
            var unprocessedDirCount  = unprocessedDirs.Count;
            var processingDirCount   = processingDirs.Count;
            var successfulDirCount   = successfulDirs.Count;
            var errorDirCount        = errorDirs.Count;

            // The target count is the sum of all four states: for example, 2 waiting, 1 uploading,
            // 3 succeeded and 1 failed shows 7 targets and 4 processed.
            txtTargetCount.Text     = (unprocessedDirCount + processingDirCount + successfulDirCount + errorDirCount).ToString("#,##0");
            txtProcessingCount.Text = (processingDirCount).ToString("#,##0");
            txtProcessedCount.Text  = (successfulDirCount + errorDirCount).ToString("#,##0");
            txtSuccessCount.Text    = (successfulDirCount).ToString("#,##0");
            txtErrorCount.Text      = (errorDirCount).ToString("#,##0");

            // Start needs no running loop, work left and no upload still running from a stopped
            // loop; Close likewise waits for the loop and all running uploads to end.
            btnStart.IsEnabled = calcellationTokenSource == null && 0 < unprocessedDirCount && processingDirCount <= 0;
            btnStop.IsEnabled  = calcellationTokenSource != null && !(calcellationTokenSource.IsCancellationRequested);
            btnClose.IsEnabled = calcellationTokenSource == null && processingDirCount <= 0;

            // The bar stays busy after Stop while already started uploads finish, because the
            // token does not cancel them.
            pbMain.IsIndeterminate = btnStop.IsEnabled || 0 < processingDirCount;
        }

        private void CleanUp()
        {
            // Runs only when no loop exists and no upload is running, so no folder is deleted
            // while an upload may still read it.
            if(calcellationTokenSource == null && processingDirs.Count <= 0) {
                var eventRomDir = ShosabiFileUploadUtil.GetEventRomDirectory(this.eventDataDir);
                if(Directory.Exists(eventRomDir)) {
                    var directories = ShosabiFileUploadUtil.GetMeasurementResultDirectories(this.eventDataDir);
                    // The event ROM directory is deleted, with its contents, only when no
                    // measurement result directories are left.
                    if(directories.Length == 0) {
                        Directory.Delete(eventRomDir, true);
                    }
                }

                // The event data directory itself goes only when it holds neither subdirectories
                // nor files.
                if(ShosabiFileUploadUtil.GetDirectories(this.eventDataDir).Length == 0 && Directory.GetFiles(this.eventDataDir).Length == 0) {
                    Directory.Delete(this.eventDataDir, true);
                }
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            CleanUp();
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {            
            // The continuation nulls the source after each run, so every new run gets a fresh,
            // uncancelled one.
            if(this.calcellationTokenSource == null) {
                this.calcellationTokenSource = new CancellationTokenSource();
            }
            var ct = this.calcellationTokenSource.Token;
            
            // Each pass waits for a free slot, reserves a unique ID, takes the next directory and
            // fires its upload without waiting for it.
            Task.Factory.StartNew(() => {
                while(true) {
                    // Cancellation is checked only between steps; throwing here ends the task as
                    // cancelled, and the continuation still runs.
                    ct.ThrowIfCancellationRequested();

                    while(true) {
                        var result = this.Dispatcher.Invoke(new Func<int>(() => {
                            return this.processingDirs.Count;
                        }));
                        // Caps concurrent uploads at four, reading the count on the UI thread once
                        // a second.
                        if(result < 4) {
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                    ct.ThrowIfCancellationRequested();

                    string identificationId = null;
                    while(true) {
                        identificationId = this.Dispatcher.Invoke(new Func<string>(() => {
                            // Two uploads started in the same second would get the same ID, so a
                            // taken value returns null and the loop retries a second later;
                            // uploads therefore start at most once per second.
                            string result = DateTime.Now.ToString("yyyyMMddHHmmss");
                            if (identificationIds.Contains(result)) {
                                result = null;
                            } else {
                                identificationIds.Add(result);
                            }
                            return result;
                        }));
                        if(identificationId != null) {
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                    ct.ThrowIfCancellationRequested();

                    var dir = this.Dispatcher.Invoke(new Func<string>(() => {
                        string result = null;
                        if (0 < unprocessedDirs.Count) {
                            result = unprocessedDirs[0];
                            unprocessedDirs.RemoveAt(0);
                            processingDirs.Add(result);

                            Update();
                        }
                        return result;
                    }));
                    // No directory left: the loop ends while its last uploads may still be
                    // running, which is why Close stays disabled until processingDirs is empty.
                    if(dir == null) {
                        break;
                    }

                    // Observable.ToAsync runs the upload on a pool thread; the error and
                    // completion callbacks record the outcome and free the slot through the
                    // handlers below.
                    Observable.ToAsync<string>((uploadTargetDirPath) => {
                        InternetHelper.ShosabiS3_UploadV3(uploadTargetDirPath, identificationId);
                    }).Invoke(dir).Subscribe(_ => {

                    }, (ex) => {
                        UploadMeasurementResultDirOnError(dir, ex);
                    }, () => {
                        UploadMeasurementResultDirOnCompleted(dir);
                    });
                }
            }, ct).ContinueWith(t => {
                // Runs off the UI thread after both normal completion and cancellation; once the
                // source is cleared, the following Update can re-enable Start and Close, subject
                // to the processing count.
                this.calcellationTokenSource.Dispose();
                this.calcellationTokenSource = null;

                this.Dispatcher.Invoke(new Action(() => {
                    Update();
                }));
            });
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            if (this.calcellationTokenSource != null) {
                // Only keeps the loop from starting more uploads; the wait dialog then stays open
                // until every running upload has reported back.
                this.calcellationTokenSource.Cancel();
                this.Update();

                var waitDialog = new WaitDialog(false) { Owner = this };
                waitDialog.Show();
                Task.Run(()=> {
                    bool result;
                    do {
                        Thread.Sleep(500);
                        result = this.Dispatcher.Invoke(new Func<bool>(() => {
                            // Checked on the UI thread every 500 ms, and the wait dialog is closed
                            // from there because that thread owns it.
                            var result2 = 0 >= processingDirs.Count;
                            if (result2)
                            {
                                if (waitDialog != null)
                                {
                                    waitDialog.Close();
                                }
                            }
                            return result2;
                        }));
                    } while (!result);
                });
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void UploadMeasurementResultDirOnError(string dir, Exception ex)
        {
            // Upload callbacks arrive on a pool thread, so the method re-enters itself on the UI
            // thread before touching the collections or the text box.
            if(!this.Dispatcher.CheckAccess()) {
                this.Dispatcher.Invoke(new Action(() => {
                    UploadMeasurementResultDirOnError(dir, ex);
                }));
                return;
            }

            this.errorDirs.Add(dir);

            LogOut.Write(ex, LogOut.LogLevel.Normal);

            var pathes = new List<string>();
            var splits = dir.Split(Path.DirectorySeparatorChar);
            // Keeps at most the last three path segments: a path split into C:, a, b, c, d takes
            // indexes 4 down to 2 and shows b\c\d, while shorter paths keep every segment.
            for (var i = splits.Length - 1; Math.Max(splits.Length - 3, 0) <= i; i--) {
                pathes.Insert(0, splits[i]);
            }

            // Each failure gets its own line, with no line break before the first one.
            if(0 < this.txtErrorMessage.Text.Length) {
                this.txtErrorMessage.Text += Environment.NewLine;
            }
            this.txtErrorMessage.Text += string.Join(Path.DirectorySeparatorChar.ToString(), pathes) + " " + ex.Message;

            this.UploadMeasurementResultDirOnEnd(dir);
        }

        private void UploadMeasurementResultDirOnCompleted(string dir)
        {
            if (!this.Dispatcher.CheckAccess()) {
                this.Dispatcher.Invoke(new Action(() => {
                    UploadMeasurementResultDirOnCompleted(dir);
                }));
                return;
            }

            this.successfulDirs.Add(dir);

            this.UploadMeasurementResultDirOnEnd(dir);
        }

        private void UploadMeasurementResultDirOnEnd(string dir)
        {
            // Removing the directory frees a slot for the start loop and lets Stop's wait and the
            // Close button finish.
            if (this.processingDirs.Contains(dir)) {
                this.processingDirs.Remove(dir);
            }

            this.Update();
        }
    }
}
