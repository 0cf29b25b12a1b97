/*
 * Drives the record/stop, snapshot and course-navigation buttons of one WPF workspace page.
 * btRec_Click toggles flag_record under the lock shared with the training-video countdown.
 * Starting plays a sound, starts a one-second timer that shows BodyFile.RecordTime, checks free
 * disk space, swaps the icon and tooltip, and raises sendRecEvent; stopping reverses the UI and
 * raises sendStopEvent. slider_Switch picks between video and two photo modes, which set
 * flag_record and flag_MultiPhoto so that the record button's stop path ends a photo session. The
 * course buttons clear the recording state and set WorkSpace flags before raising the stop or skip
 * events, and number_of_photos and _3Dfugure_modo are static, so every instance shares them.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DRABEVEL.CourseResult;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using OpenCvSharp;
using System.Media;
using System.Windows.Media.Effects;
using DRABEVEL.Measure;
using DRABEVEL.Properties;


namespace DRABEVEL
{
    /// <summary>
    /// WorkSpace_RecordControl_3.xaml に対するインタラクション ロジック
    /// </summary>
    public partial class WorkSpace_RecordControl_3 : Page, WorkSpace_RecordControl_Interface
    {
        /// <summary>
        /// Static and shared by every instance: when true, starting a recording hides btRec. The
        /// redo, back and next buttons still reset its icon and tooltip even while it is hidden.
        /// </summary>
        public static bool StopDisable;
        /// <summary>
        /// A block only stops btRec_Click when _isRecordBlocked_check is also set and returns true,
        /// so a block without a predicate has no effect.
        /// </summary>
        private bool _isRecordBlocked;
        private Func<bool> _isRecordBlocked_check;

        /// <summary>
        /// screen_number decides whether the training layouts in Page_IsVisibleChanged apply (only
        /// for 2) and whether a clicked stop sets WorkSpace.StopRecord_CaseFlag.
        /// </summary>
        public WorkSpace_RecordControl_3(byte screen_number)
        {
            InitializeComponent();
            this.screen_number = screen_number;
            MainWindow.ChargeDataBinding(this);

            //ダイアルタイマー(スタートタイム検出用)
            dispatcherTimer.Interval = TimeSpan.FromSeconds(1);
            // With the one-second interval, the displayed record time refreshes about once per
            // second while the timer runs.
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);

            //初期化（set  0　is　Disible)
            //SliderTraining
            slider_Switch.Value = 0;

            player_CameraShutter = new SoundPlayer(DRABEVEL.Properties.Resources.CameraShutter);
            // Load reads the embedded wave synchronously, so the first shutter Play does not wait
            // for loading.
            player_CameraShutter.Load();

            mediaPlayer_recordedStart = new System.Windows.Media.MediaPlayer();
            // The MediaEnded handlers rewind each player so that the same instance can be played
            // again for the next start or stop.
            mediaPlayer_recordedStart.MediaEnded += MediaPlayer_recordedStart_MediaEnded;

            mediaPlayer_recordedStop = new System.Windows.Media.MediaPlayer();
            mediaPlayer_recordedStop.MediaEnded += MediaPlayer_recordedStop_MediaEnded;
        }

        /// <summary>
        /// flag_record is true while a video records and also for the whole of a photo-mode
        /// session, because the slider sets it without raising sendRecEvent.
        /// </summary>
        private bool flag_record = false;
        private bool flag_MultiPhoto = false;
        public bool Flag_record {
            get { return flag_record; }
        }
        public bool Flag_MultiPhoto {
            get { return flag_MultiPhoto; }
        }

        private SoundPlayer player_CameraShutter = null;
        private System.Windows.Media.MediaPlayer mediaPlayer_recordedStart = null;
        private System.Windows.Media.MediaPlayer mediaPlayer_recordedStop  = null;

        /// <summary>
        /// HasAudio stays false until a file has been opened, so the wave file is opened on the
        /// first call and only replayed after that.
        /// </summary>
        private void MediaPlayer_recordedStart_play()
        {
            if (mediaPlayer_recordedStart.HasAudio == false)
            {
                string triggerPath = "Sounds/RecordedStart.wav";
                Uri uri = new Uri(triggerPath, UriKind.Relative);
                mediaPlayer_recordedStart.Open(uri);
            }
            mediaPlayer_recordedStart.Play();
        }

        private void MediaPlayer_recordedStop_Play()
        {
            if (mediaPlayer_recordedStop.HasAudio == false)
            {
                string triggerPath = "Sounds/RecordedStop.wav";
                Uri uri = new Uri(triggerPath, UriKind.Relative);
                mediaPlayer_recordedStop.Open(uri);
            }
            mediaPlayer_recordedStop.Play();
        }

        /// <summary>
        /// Pausing and setting Position back to zero leaves the player at the start; otherwise a
        /// later Play would begin at the end of the media.
        /// </summary>
        private void MediaPlayer_recordedStop_MediaEnded(object sender, EventArgs e)
        {
            mediaPlayer_recordedStop.Pause();
            mediaPlayer_recordedStop.Position = new TimeSpan(0, 0, 0);
        }

        private void MediaPlayer_recordedStart_MediaEnded(object sender, EventArgs e)
        {
            mediaPlayer_recordedStart.Pause();
            mediaPlayer_recordedStart.Position = new TimeSpan(0, 0, 0);
        }

        public event SendStop sendStopEvent;
        public event SendStop sendSkipEvent;
        public event RecEvent sendRecEvent;
        public event SnapshootStart_Event Send_SnapshootStart_Event;
        /// <summary>
        /// Send is the highest dispatcher priority, so ticks are run ahead of other queued UI work
        /// on the thread that built the page.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Send);
        private byte screen_number = 1;

        /// <summary>
        /// Entry point for an external record press: in snapshot training or in either photo mode,
        /// it takes a picture instead of toggling the recording.
        /// </summary>
        public void btRecPress()
        {
            // トレーニングモードの場合
            if ((WorkSpace.trainingMode && WorkSpace.trainingType == WorkSpace.TrainingType.SNAPSHOT) || flag_MultiPhoto == true)
            {
                btSnapshoot_Click(null, null);
                return;
            }
            btRec_Click(null, null);
        }

        /// <summary>
        /// The finalize flag is set before the toggle so that stop handlers can read it. Because
        /// btRec_Click toggles, this only ends a recording when flag_record is true; otherwise it
        /// starts one.
        /// </summary>
        public void FinaliceRecordingCourse()
        {
            WorkSpace.CourseFinalizeDuringRecording = true;
            btRec_Click(null, null);
        }

        /// <summary>
        /// Empty: calling it has no effect.
        /// </summary>
        public void ChangeToCourseMode(bool on_off)
        {
        }

        /// <summary>
        /// A null sender marks a call from code rather than a click, which matters for
        /// StopRecord_CaseFlag below. The whole toggle runs under CountDownLock so that it cannot
        /// interleave with the countdown.
        /// </summary>
        private void btRec_Click(object sender, RoutedEventArgs e)
        {
            lock (WorkSpace_TrainingVideo.CountDownLock)
            {
                // カウントダウン中は録画ボタンの機能を無効化する
                if (WorkSpace_TrainingVideo.IsCountingDown)
                {
                    return;
                }
                // The predicate is evaluated again on every press, so whether the press is blocked
                // can change without calling BlockRecordButton again.
                if (_isRecordBlocked)
                {
                    if (_isRecordBlocked_check != null && _isRecordBlocked_check())
                    {
                        return;
                    }
                }
                if (flag_record == false)
                {
                    LogOut.WriteLine("録画ボタン-開始　－　WorkSpace_RecordControl.btRec_Click()", LogOut.LogLevel.Normal);
                    if (StopDisable)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            btRec.Visibility = System.Windows.Visibility.Hidden;
                        });
                    }

                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        MediaPlayer_recordedStart_play();
                    })); 
                    // The sound and the timer start before the disk check. If the check fails,
                    // flag_record stays false and no sendRecEvent is raised; the tick handler
                    // stops the timer once it reads a zero RecordTime.
                    dispatcherTimer.Start();
                    // Uses the same threshold and folder as btSnapshoot_Click, so video and photo
                    // capture are refused under the same condition.
                    if (DiskSize.Check(HpgSettings.HpgTestFolder, 5000000000L))
                    {
                        this.btSnapshoot.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            btSnapshoot.Visibility = System.Windows.Visibility.Hidden;
                            switch_snapshoot_grid.Visibility = System.Windows.Visibility.Hidden;
                        }));
                        btRecImage.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            btRecImage.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.playcontrol_stop);
                        }));
                        btRec.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            btRec.ToolTip = System.Windows.Application.Current.TryFindResource("btStop").ToString();
                        }));
                        // flag_record becomes true only after the disk check passed and the UI
                        // switched to the stop look.
                        flag_record = true;

                        // 前回保持したスケルトンデータをリセット
                        if (MeasureHelper.measureControlLive != null)
                            MeasureHelper.measureControlLive.Reset();

                        // 録画開始送信
                        this.sendRecEvent();
                    }
                }
                else
                {
                    LogOut.WriteLine("録画ボタン-停止　－　WorkSpace_RecordControl.btRec_Click()", LogOut.LogLevel.Normal);
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        // Dispatcher.Invoke is synchronous, so number_of_photos is read here
                        // before it is reset below. The stop sound is skipped only when leaving a
                        // photo mode before any shot was taken.
                        if (!flag_MultiPhoto || number_of_photos != 0)
                            MediaPlayer_recordedStop_Play();
                    })); 
                    btRecImage.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        btRecImage.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.rec);
                    }));
                    btRec.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        btRec.ToolTip = System.Windows.Application.Current.TryFindResource("btRec").ToString();
                    }));
                    flag_record = false;
                    number_of_photos = 0;
                    bool all_stop = false;
                    // The snapshot controls are restored only when one of the two views is a
                    // WorkSpace_ColorView.
                    if (WorkSpace.workSpace_view1 is WorkSpace_ColorView ||
                        WorkSpace.workSpace_view2 is WorkSpace_ColorView)
                    {
                        all_stop = true;
                    }

                    //WorkSpace_ColorView.StopRecord() 処理を優先するため、
                    //WorkSpace_RecordControl.StopRecord() 処理を遅くする
                    if ((sender != null && screen_number == 2))
                    {
                        // Calls from code pass a null sender, so only a real click on screen 2
                        // sets this flag, and it is set before sendStopEvent so that stop handlers
                        // see it.
                        WorkSpace.StopRecord_CaseFlag = true;
                    }
                    this.sendStopEvent();
                    if (all_stop == true)
                    {
                        this.btSnapshoot.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            if (WorkSpace.trainingMode == false)
                            {
                                btSnapshoot.Visibility = System.Windows.Visibility.Visible;
                                switch_snapshoot_grid.Visibility = System.Windows.Visibility.Visible;
                                // Detaching the handler keeps the reset to 0 from re-entering
                                // slider_Switch_ValueChanged, whose video branch would call
                                // btRec_Click a second time.
                                slider_Switch.ValueChanged -= slider_Switch_ValueChanged;
                                slider_Switch.Value = 0;
                                slider_Switch.ValueChanged += slider_Switch_ValueChanged;
                                flag_MultiPhoto = false;
                            }
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// In video mode it shows minutes and seconds of BodyFile.RecordTime, for example 1 minute
        /// 5 seconds as "01:05". TimeSpan.Minutes runs from 0 to 59, so hours are dropped. In photo
        /// modes the timer keeps running but leaves the text alone.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (flag_MultiPhoto == false)
            {
                if (BodyFile.RecordTime != TimeSpan.Zero)
                {
                    txtRecordTime.Text = BodyFile.RecordTime.Minutes.ToString("D2") + ':' + BodyFile.RecordTime.Seconds.ToString("D2");
                }
                else
                {
                    txtRecordTime.Text = "00:00";
                    this.dispatcherTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Marshals the toggle onto the page's dispatcher thread so that callers on other threads
        /// can press the button.
        /// </summary>
        public void PushRecordStartStopButton()
        {
            this.Dispatcher.Invoke(() => {
                this.btRec_Click(null, null);
            });
        }

        /// <summary>
        /// Re-enables the snapshot button that btSnapshoot_Click disables. In the two-shot mode the
        /// record button stays as it is.
        /// </summary>
        public void changeSnapshootButton()
        {
            this.btSnapshoot.IsEnabled = true;
            if (_3Dfugure_modo == false)
            {
                this.btRec.Visibility = System.Windows.Visibility.Visible;
            }
        }


        // Number of snapshot 3d files
        public static int Number_of_photos {
            get { return number_of_photos; }
        }
        /// <summary>
        /// Static, so the photo count survives between instances and is reset by btRec_Click's stop
        /// path and by the slider.
        /// </summary>
        private static int number_of_photos = 0;

        private static bool _3Dfugure_modo = false;

        /// <summary>
        /// Three paths. A single shot hides btRec and captures. Count mode shows btRec and the
        /// running count, then captures. Two-shot mode captures the first shot with a prompt, and
        /// on the second press ends the whole session itself.
        /// </summary>
        private void btSnapshoot_Click(object sender, RoutedEventArgs e)
        {
            if (DiskSize.Check(HpgSettings.HpgTestFolder, 5000000000L) == false)
                return;

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                // sound
                player_CameraShutter.Play();
            }));

            // Without a photo mode, btRec stays hidden until changeSnapshootButton shows it again.
            if (flag_MultiPhoto == false)
            {
                this.btRec.Visibility = System.Windows.Visibility.Hidden;
            }
            else // flag_MultiPhoto == true
            {
                this.dispatcherTimer.Start();
                if (_3Dfugure_modo == true)
                {
                    // The first press of the two-shot mode sets the count to 1 and then falls
                    // through to the common capture at the end of the method.
                    if (number_of_photos == 0)
                    {
                        this.switch_snapshoot_grid.Visibility = System.Windows.Visibility.Hidden;
                        this.txtRecordTime.Text = System.Windows.Application.Current.TryFindResource("WorkScreen_RecordControl_FigureFront").ToString();
                        number_of_photos++;
                    }
                    else
                    {
                        // The second press raises the capture event directly and returns before
                        // the common ending, so saveImage_SnapShot is not set here.
                        this.btSnapshoot.IsEnabled = false;
                        this.Send_SnapshootStart_Event();
                        // Blocks the calling thread for one second between raising the capture
                        // event and running the stop path.
                        System.Threading.Thread.Sleep(1000);
                        // flag_record is still true in this mode, so btRec_Click takes its stop
                        // branch; with number_of_photos at 1 the stop sound plays and the count
                        // returns to 0.
                        this.btRec_Click(null, null);
                        flag_MultiPhoto = false;
                        _3Dfugure_modo = false;
                        this.switch_snapshoot_grid.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            this.switch_snapshoot_grid.Visibility = System.Windows.Visibility.Visible;
                        }));
                        this.btRec.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            this.btRec.Visibility = System.Windows.Visibility.Visible;
                        }));

                        // リソースを解放する
                        PointCloud_BackFigure.ResetSincronizeInfo();
                        return;
                    }
                }
                else
                {
                    this.btRec.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        this.btRec.Visibility = System.Windows.Visibility.Visible;
                    }));
                    // Pre-increment, so the first shot shows "1", the second "2", and so on.
                    this.txtRecordTime.Text = (++number_of_photos).ToString();
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.switch_snapshoot_grid.Visibility = System.Windows.Visibility.Hidden;
                }));
            }

            // The flag is set before the event is raised so that handlers of the event can see it.
            WorkSpace_ColorView.saveImage_SnapShot = true;
            this.btSnapshoot.IsEnabled = false;
            this.Send_SnapshootStart_Event();
        }

        // TrainingMode
        public static bool _3DFugure_Modo {
            get { return _3Dfugure_modo; }
        }
        /// <summary>
        /// Any value other than 1 or 2 counts as video. Both photo branches first end an open photo
        /// session through btRec_Click's stop path, then set flag_record without raising
        /// sendRecEvent, so the next record press runs the stop path and closes the session.
        /// </summary>
        private void slider_Switch_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Figure
            if (((Slider)sender).Value == 1)
            {
                if (flag_MultiPhoto == true)
                {
                    this.btRec_Click(null, null);
                    flag_MultiPhoto = false;
                }
                this.btRec.Visibility = System.Windows.Visibility.Visible;
                flag_MultiPhoto = true;
                this.btRecImage.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.playcontrol_stop);
                this.btRec.ToolTip = System.Windows.Application.Current.TryFindResource("btStop").ToString();
                // This overrides the Visible set a few lines above, so btRec ends up hidden when
                // count mode is entered.
                this.btRec.Visibility = System.Windows.Visibility.Hidden;
                this.flag_record = true;
                number_of_photos = 0;
                this.txtRecordTime.Text = number_of_photos.ToString();
                _3Dfugure_modo = false;
            }
                // Pic
            else if (((Slider)sender).Value == 2)
            {
                if (flag_MultiPhoto == true)
                {
                    this.btRec_Click(null, null);
                    flag_MultiPhoto = false;
                }
                flag_MultiPhoto = true;
                this.btRecImage.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.playcontrol_stop);
                this.btRec.ToolTip = System.Windows.Application.Current.TryFindResource("btStop").ToString();
                this.btRec.Visibility = System.Windows.Visibility.Hidden;
                this.flag_record = true;
                number_of_photos = 0;
                this.txtRecordTime.Text = System.Windows.Application.Current.TryFindResource("WorkScreen_RecordControl_FigureBack").ToString();
                // With _3Dfugure_modo true, btSnapshoot_Click counts to two shots and then ends
                // the session on its own.
                _3Dfugure_modo = true;
            }
            else // Video
            {
                this.txtRecordTime.Text = "00:00";
                this.switch_snapshoot_grid.Visibility = System.Windows.Visibility.Visible;
                this.btRec.Visibility = System.Windows.Visibility.Visible;
                // The line before makes btRec visible, so this check always passes and btRec_Click
                // runs; coming from a photo mode, where flag_record is true, that takes the stop
                // path.
                if (this.btRec.Visibility == System.Windows.Visibility.Visible)
                {
                    this.btRec_Click(null, null);
                }
                flag_MultiPhoto = false;
                _3Dfugure_modo = false;
            }
        }

        /// <summary>
        /// Only screen 2 in training mode gets the video, snapshot or settings layout; every other
        /// case gets the normal layout with the course buttons hidden. btSnapshoot moves to column
        /// 4 only in snapshot training.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (WorkSpace.trainingMode == true
            && screen_number == 2)
            {
                if (WorkSpace.trainingType == WorkSpace.TrainingType.VIDEO)
                {
                    if (btRec != null)
                        btRec.Visibility = System.Windows.Visibility.Visible;

                    if (btSnapshoot != null)
                    {
                        btSnapshoot.SetValue(Grid.ColumnProperty, 2);
                        btSnapshoot.Visibility = System.Windows.Visibility.Hidden;
                        switch_snapshoot_grid.Visibility = System.Windows.Visibility.Hidden;
                    }
    
                    if (btBeforeCourse != null)
                        btBeforeCourse.Visibility = System.Windows.Visibility.Visible;
                    if (btNextCourse != null)
                        btNextCourse.Visibility = System.Windows.Visibility.Visible;
                    if (btRedoCourse != null)
                        btRedoCourse.Visibility = System.Windows.Visibility.Visible;
    
                    if (btSettingOk != null)
                        btSettingOk.Visibility = System.Windows.Visibility.Hidden;
                    if (gridTimeDisplay != null)
                        gridTimeDisplay.Visibility = System.Windows.Visibility.Visible;
                }
                else if (WorkSpace.trainingType == WorkSpace.TrainingType.SNAPSHOT)
                {
                    if (btRec != null)
                        btRec.Visibility = System.Windows.Visibility.Hidden;
    
                    if (btSnapshoot != null)
                    {
                        btSnapshoot.SetValue(Grid.ColumnProperty, 4);
                        btSnapshoot.Visibility = System.Windows.Visibility.Visible;
                        switch_snapshoot_grid.Visibility = System.Windows.Visibility.Hidden;
                    }
    
                    if (btSettingOk != null)
                        btSettingOk.Visibility = System.Windows.Visibility.Hidden;
                    if (gridTimeDisplay != null)
                        gridTimeDisplay.Visibility = System.Windows.Visibility.Visible;
    
                    if (btBeforeCourse != null)
                        btBeforeCourse.Visibility = System.Windows.Visibility.Visible;
                    if (btNextCourse != null)
                        btNextCourse.Visibility = System.Windows.Visibility.Visible;
                    if (btRedoCourse != null)
                        btRedoCourse.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    if (btRec != null)
                        btRec.Visibility = System.Windows.Visibility.Hidden;
    
                    if (btSnapshoot != null)
                    {
                        btSnapshoot.SetValue(Grid.ColumnProperty, 2);
                        btSnapshoot.Visibility = System.Windows.Visibility.Hidden;
                        switch_snapshoot_grid.Visibility = System.Windows.Visibility.Hidden;
                    
                    }
    
                    if (btSettingOk != null)
                        btSettingOk.Visibility = System.Windows.Visibility.Visible;
                    if (gridTimeDisplay != null)
                        gridTimeDisplay.Visibility = System.Windows.Visibility.Hidden;
    
                    if (btBeforeCourse != null)
                        btBeforeCourse.Visibility = System.Windows.Visibility.Hidden;
                    if (btNextCourse != null)
                        btNextCourse.Visibility = System.Windows.Visibility.Hidden;
                    if (btRedoCourse != null)
                        btRedoCourse.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                if (btSnapshoot != null)
                {
                    btSnapshoot.SetValue(Grid.ColumnProperty, 2);
                    btSnapshoot.Visibility = System.Windows.Visibility.Visible;
    
                    // In the two-shot mode btRec stays hidden, so a second record press cannot
                    // interrupt that session.
                    if (_3DFugure_Modo == false)
                    {
                        btRec.Visibility = System.Windows.Visibility.Visible;
                    }
    
    
                    if (btSettingOk != null)
                        btSettingOk.Visibility = System.Windows.Visibility.Hidden;
                    if (gridTimeDisplay != null)
                        gridTimeDisplay.Visibility = System.Windows.Visibility.Visible;
    
                    // The mode switch is shown again only when no photo session has shots pending.
                    if (number_of_photos == 0)
                        switch_snapshoot_grid.Visibility = System.Windows.Visibility.Visible;
                }
    
                if (btBeforeCourse != null)
                    btBeforeCourse.Visibility = System.Windows.Visibility.Hidden;
                if (btNextCourse != null)
                    btNextCourse.Visibility = System.Windows.Visibility.Hidden;
                if (btRedoCourse != null)
                    btRedoCourse.Visibility = System.Windows.Visibility.Hidden;
            }

            // Resetting the slider fires ValueChanged only when its value actually changes, and
            // that runs the video branch, which calls btRec_Click.
            if (switch_snapshoot_grid.Visibility == System.Windows.Visibility.Visible)
                this.slider_Switch.Value = 0;
            
        }

        /// <summary>
        /// Unlike btRec_Click, this skips CountDownLock and the snapshot controls; it only clears
        /// the recording state. CourseRedo is set before sendStopEvent so that handlers treat the
        /// stop as a redo.
        /// </summary>
        private void btRedoCourse_Click(object sender, RoutedEventArgs e)
        {
            if (flag_record == true)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    MediaPlayer_recordedStop_Play();
                })); 
                this.btRec.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    if (this.btRec.Visibility == System.Windows.Visibility.Visible || StopDisable == true)
                    {
                        LogOut.WriteLine("録画ボタン-停止　－　WorkSpace_RecordControl.btRec_Click()", LogOut.LogLevel.Normal);
                        btRecImage.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.rec);
                        btRec.ToolTip = System.Windows.Application.Current.TryFindResource("btRec").ToString();
                    }
                }));
                flag_record = false;
            }

            WorkSpace.CourseRedo = true;
            this.sendStopEvent();
        }

        private void btBeforeCourse_Click(object sender, RoutedEventArgs e)
        {
            CourseExecute_BackBeforeExercise();
        }

        /// <summary>
        /// When CourseSteepCounter is 1, it returns before anything else, so the recording state is
        /// left as it is.
        /// </summary>
        public void CourseExecute_BackBeforeExercise()
        {
            // コース開始
            if (CourseExecuteHelper.CourseSteepCounter == 1) return;

            if (flag_record == true)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    MediaPlayer_recordedStop_Play();
                })); 
                this.btRec.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    if (this.btRec.Visibility == System.Windows.Visibility.Visible || StopDisable == true)
                    {
                        LogOut.WriteLine("録画ボタン-停止　－　WorkSpace_RecordControl.btRec_Click()", LogOut.LogLevel.Normal);
                        btRecImage.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.rec);
                        btRec.ToolTip = System.Windows.Application.Current.TryFindResource("btRec").ToString();
                    }
                }));
                flag_record = false;
            }

            // 前の種目/課題へ
            CourseExecuteHelper.DeleteLastExercise();

            // Both flags are set before sendStopEvent, after the last exercise was removed, so
            // stop handlers see a redo of the previous step.
            WorkSpace.CourseRedo = true;
            WorkSpace.Course_BeforeExercise = true;
            this.sendStopEvent();
        }

        /// <summary>
        /// CourseAbort is set before the skip event so that handlers can move on to the next
        /// exercise at once.
        /// </summary>
        public void SkipExercise()
        {
            // すぐさま種目を更新したい
            WorkSpace.CourseAbort = true;
            this.sendSkipEvent();
        }

        private void btSettingOk_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no training player exists.
            if (WorkSpace.workSpace_TrainingPlayer != null)
                WorkSpace.workSpace_TrainingPlayer.EndTraining();
        }

        /// <summary>
        /// The recording state is cleared on both paths. In repeat mode the video is only rewound
        /// to 0 and no stop or skip event is raised.
        /// </summary>
        private void btNextCourse_Click(object sender, RoutedEventArgs e)
        {
            if (flag_record == true)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    MediaPlayer_recordedStop_Play();
                })); 
                this.btRec.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    if (this.btRec.Visibility == System.Windows.Visibility.Visible || StopDisable == true)
                    {
                        LogOut.WriteLine("録画ボタン-停止　－　WorkSpace_RecordControl.btRec_Click()", LogOut.LogLevel.Normal);
                        btRecImage.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.rec);
                        btRec.ToolTip = System.Windows.Application.Current.TryFindResource("btRec").ToString();
                    }
                }));
                flag_record = false;
            }

            if (WorkSpace_TrainingVideo.IsTrainingRepeat)
            {
                // ビデオを最初から再生する
                WorkSpace_TrainingVideo.SetTimeRepeat(0);
            }
            else
            {
                SkipExercise();
            }
        }

        /// <summary>
        /// Each later press calls the predicate under CountDownLock and is ignored while it returns
        /// true; with the default null argument, presses are not blocked.
        /// </summary>
        public void BlockRecordButton(Func<bool> action = null)
        {
            _isRecordBlocked = true;
            _isRecordBlocked_check = action;
        }

        /// <summary>
        /// Clears both the flag and the predicate, so a later BlockRecordButton must pass a new
        /// predicate.
        /// </summary>
        public void UnblockRecordButton()
        {
            _isRecordBlocked = false;
            _isRecordBlocked_check = null;
        }

    }

}
