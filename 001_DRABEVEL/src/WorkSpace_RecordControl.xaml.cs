/*
 * Runs the record and snapshot controls of one workspace screen. btRec_Click toggles recording: it
 * flips flag_record, swaps the button image and tooltip, plays a start or stop sound and raises
 * sendRecEvent or sendStopEvent. Snapshots go through btSnapshoot_Click, either as single shots or
 * in a multi-photo session picked by slider_Switch (1 counts photos, 2 takes a back-then-front
 * figure pair, 0 ends the session). The course buttons clear the recording state by hand, set
 * WorkSpace flags and then raise the stop or skip event. number_of_photos and _3Dfugure_modo are
 * static, so every instance shares them.
 */
using DRABEVEL.CourseResult;
using DRABEVEL.Measure;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DRABEVEL
{
    /// <summary>
    /// WorkSpace_RecordControl.xaml の相互作用ロジック
    /// </summary>
    public partial class WorkSpace_RecordControl : Page ,WorkSpace_RecordControl_Interface
    {
        // 録画フラグ
        private  bool flag_record = false;

        /// <summary>
        /// Read-only view of flag_record. It becomes true when a recording starts, and also when
        /// the slider opens a multi-photo session, so the next btRec_Click takes its stop branch.
        /// </summary>
        public bool Flag_record
        {
            get { return flag_record; }
        }
        
        /// <summary>
        /// True while a slider multi-photo session (value 1 or 2) is open. It sends btRecPress to
        /// the snapshot path and stops the timer from writing mm:ss over the photo count. It is
        /// cleared by slider value 0, by a finished figure pair, or when a stop shows the snapshot
        /// controls again.
        /// </summary>
        private bool flag_MultiPhoto = false;

        public bool Flag_MultiPhoto
        {
            get { return flag_MultiPhoto; }
        }

        // カメラのシャッター音プレーヤー
        private System.Media.SoundPlayer player_CameraShutter;

        // 録画機能の音楽プレーヤー
        private System.Windows.Media.MediaPlayer mediaPlayer_recordedStart;

        /// <summary>
        /// Both record players open their file lazily on first play, and their MediaEnded handlers
        /// rewind them so that each later Play starts from the beginning.
        /// </summary>
        private System.Windows.Media.MediaPlayer mediaPlayer_recordedStop;

        /// <summary>
        /// Ticks once a second (interval set in the constructor) to show the elapsed recording
        /// time. It is started on record start and on multi-photo snapshots, and it stops itself
        /// once BodyFile.RecordTime reads zero.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Send);

        // 撮影枚数
        static int number_of_photos = 0;

        /// <summary>
        /// Static photo counter shared by all instances. It counts shots in a multi-photo session,
        /// marks the first and second shot of a figure pair, and is reset to 0 on every stop and
        /// every slider session start.
        /// </summary>
        public static int Number_of_photos
        {
            get { return number_of_photos; }
        }

        // 3Dフィギュアモード
        static bool _3Dfugure_modo = false;

        /// <summary>
        /// 録画か停止を切り替えるイベントハンドラの宣言
        /// </summary>
        public event SendStop sendStopEvent;

        /// <summary>
        /// Raised only by SkipExercise, after WorkSpace.CourseAbort has been set.
        /// </summary>
        public event SendStop sendSkipEvent;

        /// <summary>
        /// Raised at the end of a successful record start, after the live measurement has been
        /// reset.
        /// </summary>
        public event RecEvent sendRecEvent;

        /// <summary>
        /// Raised once per captured snapshot, after the snapshot flag on WorkSpace_ColorView has
        /// been set.
        /// </summary>
        public event SnapshootStart_Event Send_SnapshootStart_Event;

        // 画面を判定する変数
        byte screen_number = 1;

        /// <summary>
        /// ワークスぺースのコントロールのコンストラクタ
        /// </summary>
        public WorkSpace_RecordControl(byte screen_number)
        {
            InitializeComponent();

            // The value 2 marks the course screen: btRec_Click sets StopRecord_CaseFlag only
            // there, and Page_IsVisibleChanged uses the training layouts only there.
            this.screen_number = screen_number;

            MainWindow.ChargeDataBinding(this);

            dispatcherTimer.Interval = TimeSpan.FromSeconds(1);
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            // Starts in normal mode (value 0); the other slider values open a multi-photo session.
            slider_Switch.Value = 0;

            // カメラのシャッター音プレーヤー
            player_CameraShutter = new System.Media.SoundPlayer(DRABEVEL.Properties.Resources.CameraShutter);
            // Load reads the embedded shutter sound synchronously now, so the first Play does not
            // wait for it.
            player_CameraShutter.Load();

            // 録画機能の音楽プレーヤー
            mediaPlayer_recordedStart = new System.Windows.Media.MediaPlayer();
            // Without the rewind in the MediaEnded handlers, a second Play would start at the end
            // of the media and play nothing.
            mediaPlayer_recordedStart.MediaEnded += MediaPlayer_recordedStart_MediaEnded;

            mediaPlayer_recordedStop = new System.Windows.Media.MediaPlayer();
            mediaPlayer_recordedStop.MediaEnded += MediaPlayer_recordedStop_MediaEnded;

        }

        /// <summary>
        /// 録画ボタン-開始用メディアプレーヤー
        /// </summary>
        private void MediaPlayer_recordedStart_play()
        {
            // HasAudio stays false until a file has been opened, so it serves as the "not loaded
            // yet" test, and later calls skip Open.
            if (!mediaPlayer_recordedStart.HasAudio)
                mediaPlayer_recordedStart.Open(new Uri("Sounds/RecordedStart.wav", UriKind.Relative));

            mediaPlayer_recordedStart.Play();
        }

        /// <summary>
        /// 録画ボタン-停止用メディアプレーヤー
        /// </summary>
        private void MediaPlayer_recordedStop_Play()
        {
            if (!mediaPlayer_recordedStop.HasAudio)
                mediaPlayer_recordedStop.Open(new Uri("Sounds/RecordedStop.wav", UriKind.Relative));

            mediaPlayer_recordedStop.Play();
        }

        /// <summary>
        /// 録画停止用MediaPlayer再生終了後に発生するイベント
        /// </summary>
        private void MediaPlayer_recordedStop_MediaEnded(object sender, EventArgs e)
        {
            // Pausing and setting Position back to zero leaves the player ready to replay from the
            // start on the next MediaPlayer_recordedStop_Play.
            mediaPlayer_recordedStop.Pause();
            mediaPlayer_recordedStop.Position = new TimeSpan(0, 0, 0);
        }

        /// <summary>
        /// 録画開始用MediaPlayer再生終了後に発生するイベント
        /// </summary>
        void MediaPlayer_recordedStart_MediaEnded(object sender, EventArgs e)
        {
            mediaPlayer_recordedStart.Pause();
            mediaPlayer_recordedStart.Position = new TimeSpan(0, 0, 0);
        }


        /// <summary>
        /// Entry point for an outside trigger of the main button. It takes a snapshot in free
        /// training of type SNAPSHOT or during a multi-photo session, and otherwise toggles
        /// recording. The null sender means btRec_Click never sets StopRecord_CaseFlag on this
        /// path.
        /// </summary>
        public void btRecPress()
        {
            // 写真模式のとき
            if ((WorkSpace.trainingMode && (WorkSpace.trainingType == WorkSpace.TrainingType.SNAPSHOT)) || flag_MultiPhoto)
            {
                // スナップショットを実行
                btSnapshoot_Click(null, null);
            }
            else
            {
                btRec_Click(null, null);
            }
        }

        /// <summary>
        /// Sets the finalize flag before the toggle so that stop handlers can read it. Because
        /// btRec_Click toggles, this stops only when flag_record is true; otherwise it starts a
        /// recording with the flag already set.
        /// </summary>
        public void FinaliceRecordingCourse() {
            WorkSpace.CourseFinalizeDuringRecording = true; // 最終化と記録
            btRec_Click(null, null);
        }

        /// <summary>
        /// Swaps which buttons are shown: next and redo course in course mode, the record button
        /// otherwise. Invoke runs synchronously on the UI thread, so the call works from any
        /// thread.
        /// </summary>
        public void ChangeToCourseMode(bool on_off)
        {
            if (on_off) {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    btNextCourse.Visibility = Visibility.Visible;
                    btRedoCourse.Visibility = Visibility.Visible;
                    btRec.Visibility = Visibility.Hidden;
                }));
            } else {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    btNextCourse.Visibility = Visibility.Hidden;
                    btRedoCourse.Visibility = Visibility.Hidden;
                    btRec.Visibility = Visibility.Visible;
                }));
            }
        }

        /// <summary>
        /// 録画操作のボタンイベント
        /// </summary>
        private void btRec_Click(object sender, RoutedEventArgs e)
        {
            // Start branch. The sound and the timer start before the disk check; when the check
            // fails, the method returns with flag_record still false and raises no event, so the
            // next press tries to start again.
            if (!flag_record)
            {
                LogOut.WriteLine("録画ボタン-開始　－　WorkSpace_RecordControl.btRec_Click()", LogOut.LogLevel.Normal);

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => {
                    // 録画機能の音楽を再生
                    MediaPlayer_recordedStart_play();
                }));

                dispatcherTimer.Start();

                // Gate on free space in the test folder, with the byte threshold given to
                // DiskSize.Check.
                if (DiskSize.Check(HpgSettings.HpgTestFolder, 5000000000) == false)
                    return;

                // 写真ボタンを非表示に
                btSnapshoot.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        btSnapshoot.Visibility = Visibility.Hidden;
                        switch_snapshoot_grid.Visibility = Visibility.Hidden;
                    }));

                // 録画ボタンの見た目を変える
                btRecImage.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        btRecImage.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.playcontrol_stop);
                    }));

                // 録画ボタンのtoolstip文字列を変える
                btRec.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        btRec.ToolTip = System.Windows.Application.Current.TryFindResource("btStop").ToString();
                    }));

                // 録画フラグを立てる
                flag_record = true;

                // Resets the live measurement before sendRecEvent so that its handlers start from
                // a cleared state. The field is null when no live measurement control exists, and
                // the reset is then skipped.
                if (MeasureHelper.measureControlLive != null)
                {
                    MeasureHelper.measureControlLive.Reset();
                }
                // 録画開始のイベントを送信する
                sendRecEvent();

            }
            else
            {
                // Stop branch. It is reached from the button, from other methods passing null, and
                // from the slider ending a multi-photo session.
                LogOut.WriteLine("録画ボタン-停止　－　WorkSpace_RecordControl.btRec_Click()", LogOut.LogLevel.Normal);

                // The stop sound is skipped only when a multi-photo session ends with no photos
                // taken, for example when the slider moves from 1 back to 0 before any shot.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => {
                    // 録画機能の音楽を再生
                    if (flag_MultiPhoto == false || number_of_photos != 0)
                    {
                        MediaPlayer_recordedStop_Play();
                    }
                }));

                // 録画ボタンの見た目を変える
                btRecImage.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        btRecImage.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.rec);
                    }));

                // 録画ボタンのtoolstip文字列を変える
                btRec.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        btRec.ToolTip = System.Windows.Application.Current.TryFindResource("btRec").ToString();
                    }));

                // 録画フラグを下げる
                flag_record = false;
                // The shared counter is cleared on every stop, including the stop that ends a
                // figure pair.
                number_of_photos = 0;

                // Whether to show the snapshot controls again is decided before sendStopEvent, so
                // it reflects the view states before any stop handler runs.
                bool flag_change_snapshoot = false;

                // The snapshot controls come back only if either view is LIVE. StopRecord_CaseFlag
                // is set only for a real click (non-null sender) on screen 2; calls passing null
                // leave it untouched.
                if (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.LIVE)
                {
                    // 写真ボタンを表示に
                    flag_change_snapshoot = true;
                }

                // フラグを切り替えて、ScreenCourseResultを表示するか否か判別する
                if (sender != null)
                    if (screen_number == 2) //Course
                        WorkSpace.StopRecord_CaseFlag = true; //Course

                // 録画停止のイベントを送信する
                sendStopEvent();

                // The controls change only outside training mode, and only there is the
                // multi-photo flag cleared.
                if (flag_change_snapshoot)
                {
                    btSnapshoot.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            // レコードモードの時だけ切り替える
                            if (WorkSpace.trainingMode == false)
                            {
                                btSnapshoot.Visibility = Visibility.Visible;
                                switch_snapshoot_grid.Visibility = Visibility.Visible;

                                // The handler is detached while the slider is reset to 0.
                                // Otherwise its value-0 branch would call btRec_Click and toggle
                                // recording straight back on from inside this stop.
                                slider_Switch.ValueChanged -= slider_Switch_ValueChanged;
                                slider_Switch.Value = 0;
                                slider_Switch.ValueChanged += slider_Switch_ValueChanged;
                                // 写真模式リセット
                                flag_MultiPhoto = false;
                            }

                        }));

                }

            }

        }


        /// <summary>
        /// In a multi-photo session the text shows a photo count or a figure prompt, so the tick
        /// leaves it alone. Otherwise it shows minutes and seconds, for example 125 seconds gives
        /// "02:05".
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (flag_MultiPhoto == false)
            {
                if (BodyFile.RecordTime != TimeSpan.Zero)
                {
                    txtRecordTime.Text = BodyFile.RecordTime.Minutes.ToString("D2") + ":" + BodyFile.RecordTime.Seconds.ToString("D2");
                }
                else
                {
                    txtRecordTime.Text = "00:00";
                    // A zero RecordTime counts as not recording: the display resets and the timer
                    // stops until the next start or multi-photo snapshot.
                    dispatcherTimer.Stop();
                }
            }
        }

        /// <summary>
        /// カメラから骨格が消えた時に録画を停止する関数
        /// </summary>
        public void PushRecordStartStopButton()
        {
            // Runs the toggle synchronously on the UI thread, so it stops only while recording;
            // when nothing is recording, the same call starts a recording.
            this.Dispatcher.Invoke(new Action(() =>
            {
                btRec_Click(null, null);
            }));
        }

        /// <summary>
        /// Re-enables the snapshot button that btSnapshoot_Click disables. The record button comes
        /// back unless a figure pair is in progress.
        /// </summary>
        public void changeSnapshootButton()
        {
            btSnapshoot.IsEnabled = true;
            if (!_3Dfugure_modo)    // 3Dフィギュアモードでなければ、録画ボタンを表示する
            {
                btRec.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 写真撮影ボタンのイベントハンドラ
        /// </summary>
        private void btSnapshoot_Click(object sender, RoutedEventArgs e)
        {
            // The disk check runs first, so a failed check plays no shutter sound and changes no
            // state.
            if (DiskSize.Check(HpgSettings.HpgTestFolder, 5000000000) == false)
                return;

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                   new Action(() =>
                   {
                       // シャッター音をならす
                       player_CameraShutter.Play();
                   }));

            // Single shot: the record button is hidden until changeSnapshootButton shows it again.
            if (flag_MultiPhoto == false)
            {
                btRec.Visibility = Visibility.Hidden;
            }
            else
            {
                dispatcherTimer.Start();

                // Figure pair: the first press (count 0) shows the front prompt, moves the count
                // to 1 and falls through to the shared capture below. The second press takes its
                // own capture path and ends the session.
                if (_3Dfugure_modo)
                {
                    if (number_of_photos == 0)
                    {
                        switch_snapshoot_grid.Visibility = Visibility.Hidden;
                        txtRecordTime.Text = System.Windows.Application.Current.TryFindResource("WorkScreen_RecordControl_FigureFront").ToString();
                        number_of_photos++;
                    }
                    else
                    {
                        btSnapshoot.IsEnabled = false;

                        // 写真撮影のスタートイベントを送信する
                        Send_SnapshootStart_Event();

                        // Blocks the calling thread for one second between raising the snapshot
                        // event and stopping the session.
                        System.Threading.Thread.Sleep(1000);

                        // flag_record was set by the slider, so this takes the stop branch. With
                        // number_of_photos at 1, the stop sound plays before the counter is
                        // cleared.
                        btRec_Click(null, null);

                        flag_MultiPhoto = false;

                        _3Dfugure_modo = false;

                        switch_snapshoot_grid.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            switch_snapshoot_grid.Visibility = Visibility.Visible;
                        }));
                        btRec.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                btRec.Visibility = Visibility.Visible;
                            }));

                        PointCloud_BackFigure.ResetSincronizeInfo();

                        // Returns early because the snapshot event was already raised above; the
                        // shared capture lines below must not run a second time.
                        return;
                    }
                }
                else
                {
                    btRec.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            btRec.Visibility = Visibility.Visible;
                        }));

                    // Pre-increment, so the first shot shows "1", the second "2", and so on.
                    txtRecordTime.Text = (++number_of_photos).ToString();
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    switch_snapshoot_grid.Visibility = Visibility.Hidden;
                }));


            }


            // Set before Send_SnapshootStart_Event so that the flag is already true when the
            // event's handlers run.
            WorkSpace_ColorView.saveImage_SnapShot = true;


            // Stays disabled until changeSnapshootButton is called, so one shot cannot be
            // triggered twice.
            btSnapshoot.IsEnabled = false;

            // 写真撮影のスタートイベントを送信する
            Send_SnapshootStart_Event();

        }

        /// <summary>
        /// Static read-only view of the figure-pair mode, shared by all instances.
        /// </summary>
        public static bool _3DFugure_Modo { get { return _3Dfugure_modo; } }

        /// <summary>
        /// Value 1 opens a counting multi-photo session, 2 opens a figure pair, and any other value
        /// ends the session. Switching between 1 and 2 first ends the open session through
        /// btRec_Click.
        /// </summary>
        private void slider_Switch_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (((Slider)sender).Value == 1)
            {
                if (flag_MultiPhoto)
                {
                    btRec_Click(null, null); flag_MultiPhoto = false;
                }
                btRec.Visibility = Visibility.Visible;

                flag_MultiPhoto = true;
                btRecImage.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.playcontrol_stop);
                // 録画ボタンのtoolstip文字列を変える
                btRec.ToolTip = System.Windows.Application.Current.TryFindResource("btStop").ToString();
                btRec.Visibility = Visibility.Hidden;

                // Marks the session as recording without raising sendRecEvent, so the later
                // btRec_Click from value 0 or from a figure pair runs the stop branch.
                flag_record = true;
                number_of_photos = 0;
                txtRecordTime.Text = (number_of_photos).ToString();

                _3Dfugure_modo = false;
            }
            else if (((Slider)sender).Value == 2)
            {
                if (flag_MultiPhoto)
                {
                    btRec_Click(null, null); flag_MultiPhoto = false;
                }

                flag_MultiPhoto = true;
                btRecImage.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.playcontrol_stop);
                // 録画ボタンのtoolstip文字列を変える
                btRec.ToolTip = System.Windows.Application.Current.TryFindResource("btStop").ToString();
                btRec.Visibility = Visibility.Hidden;

                flag_record = true;
                number_of_photos = 0;
                // The figure pair starts with the back prompt; the first snapshot replaces it with
                // the front prompt.
                txtRecordTime.Text = System.Windows.Application.Current.TryFindResource("WorkScreen_RecordControl_FigureBack").ToString();

                _3Dfugure_modo = true;
            }
            else
            {
                // Ends any session: btRec_Click takes its stop branch when flag_record was set by
                // value 1 or 2, and afterwards both mode flags are cleared.
                txtRecordTime.Text = "00:00";
                switch_snapshoot_grid.Visibility = Visibility.Visible;
                btRec.Visibility = Visibility.Visible;
                btRec_Click(null, null);
                flag_MultiPhoto = false;
                _3Dfugure_modo = false;
            }

        }

        /// <summary>
        /// Lays out the buttons each time visibility changes. Free training on screen 2 picks one
        /// of three layouts: video shows record, snapshot moves the snapshot button to column 3,
        /// and any other type shows only the OK button. Every other case uses the default layout.
        /// The null checks cover controls that are not yet created.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            // 自由練習の場合
            if (WorkSpace.trainingMode && screen_number == 2)
            {
                if (WorkSpace.trainingType == WorkSpace.TrainingType.VIDEO)
                {
                    if (btRec != null)
                    {
                        btRec.Visibility = Visibility.Visible;
                    }

                    if (btSnapshoot != null)
                    {
                        btSnapshoot.SetValue(Grid.ColumnProperty, 1);
                        btSnapshoot.Visibility = Visibility.Hidden;
                        switch_snapshoot_grid.Visibility = Visibility.Hidden;
                    }

                    if (btSettingOk != null)
                    {
                        btSettingOk.Visibility = Visibility.Hidden;
                    }
                    if (gridTimeDisplay != null)
                    {
                        gridTimeDisplay.Visibility = Visibility.Visible;
                    }

                }
                else if (WorkSpace.trainingType == WorkSpace.TrainingType.SNAPSHOT)
                {
                    if (btRec != null)
                    {
                        btRec.Visibility = Visibility.Hidden;
                    }

                    if (btSnapshoot != null)
                    {
                        btSnapshoot.SetValue(Grid.ColumnProperty, 3);
                        btSnapshoot.Visibility = Visibility.Visible;
                        switch_snapshoot_grid.Visibility = Visibility.Hidden;
                    }
                    if (btSettingOk != null)
                    {
                        btSettingOk.Visibility = Visibility.Hidden;
                    }
                    if (gridTimeDisplay != null)
                    {
                        gridTimeDisplay.Visibility = Visibility.Visible;
                    }

                }
                else
                {
                    if (btRec != null)
                    {
                        btRec.Visibility = Visibility.Hidden;
                    }
                    if (btSnapshoot != null)
                    {
                        btSnapshoot.SetValue(Grid.ColumnProperty, 1);
                        btSnapshoot.Visibility = Visibility.Hidden;
                        switch_snapshoot_grid.Visibility = Visibility.Hidden;
                    }
                    if (btSettingOk != null)
                    {
                        btSettingOk.Visibility = Visibility.Visible;
                    }
                    if (gridTimeDisplay != null)
                    {
                        gridTimeDisplay.Visibility = Visibility.Hidden;
                    }

                }
            }

            //自由練習以外の場合
            else if (btSnapshoot != null)
            {
                // Default layout: the record button stays hidden during a figure pair, and the
                // mode switch appears only while no photos are counted.
                btSnapshoot.SetValue(Grid.ColumnProperty, 1);
                btSnapshoot.Visibility = Visibility.Visible;

                if(_3DFugure_Modo == false)
                {
                    btRec.Visibility = Visibility.Visible;
                }
                if (btSettingOk != null)
                {
                    btSettingOk.Visibility = Visibility.Hidden;
                }
                if (gridTimeDisplay != null)
                {
                    gridTimeDisplay.Visibility = Visibility.Visible;
                }
                if (number_of_photos == 0)
                {
                    switch_snapshoot_grid.Visibility = Visibility.Visible;
                }

            }

            // Resetting the slider to 0 raises ValueChanged when it held another value and the
            // handler is attached, which runs the value-0 branch and its btRec_Click.
            if (switch_snapshoot_grid.Visibility == Visibility.Visible)
            {
                slider_Switch.Value = 0;
            }

        }

        /// <summary>
        /// Clears the recording state by hand instead of calling btRec_Click, so no snapshot
        /// controls change and no StopRecord_CaseFlag is set. The image and tooltip change only if
        /// the record button is visible, which in course mode it usually is not.
        /// </summary>
        private void btRedoCourse_Click(object sender, RoutedEventArgs e)
        {
            if (flag_record == true)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        // 録画機能の音楽を再生
                        MediaPlayer_recordedStop_Play();
                    }));

                // 録画ボタンの見た目を変える
                btRec.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        if (btRec.Visibility == Visibility.Visible) {
                            LogOut.WriteLine("録画ボタン-停止　－　WorkSpace_RecordControl.btRec_Click()", LogOut.LogLevel.Normal);
                            btRecImage.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.rec);
                            // 録画ボタンのtoolstip文字列を変える
                            btRec.ToolTip = System.Windows.Application.Current.TryFindResource("btRec").ToString();
                        }
                    }));

                // 録画フラグを下げる
                flag_record = false;

            }
            // CourseRedo must be set before sendStopEvent so that stop handlers see it. The event
            // is raised even when nothing was recording.
            WorkSpace.CourseRedo = true;    // 課題前に戻る
            sendStopEvent();    // 課題を停止し、トリミングする
        }

        public void CourseExecute_BackBeforeExercise()
        {
            // Going back does nothing at the first course step.
            if (CourseExecuteHelper.CourseSteepCounter == 1) return;

            if (flag_record == true)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        // 録画機能の音楽を再生
                        MediaPlayer_recordedStop_Play();
                    }));

                // 録画ボタンの見た目を変える
                btRec.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        if (btRec.Visibility == Visibility.Visible)
                        {
                            LogOut.WriteLine("録画ボタン-停止　－　WorkSpace_RecordControl.btRec_Click()", LogOut.LogLevel.Normal);
                            btRecImage.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.rec);
                            // 録画ボタンのtoolstip文字列を変える
                            btRec.ToolTip = System.Windows.Application.Current.TryFindResource("btRec").ToString();
                        }
                    }));

                // 録画フラグを下げる
                flag_record = false;

            }
            // The last exercise is deleted and both flags are set before sendStopEvent, so stop
            // handlers see the reduced course state.
            CourseExecuteHelper.DeleteLastExercise();
            WorkSpace.CourseRedo = true;    // 課題前に戻る
            WorkSpace.Course_BeforeExercise = true; // 開始を押して課題前に戻る
            sendStopEvent();    // 課題を停止し、トリミングする
        }

        public void SkipExercise()
        {
            // CourseAbort is set before the skip event so that its handlers can read it.
            WorkSpace.CourseAbort = true;

            // 課題を中断するのイベントを送信する
            sendSkipEvent();
        }

        private void btStartCourse_Click(object sender, RoutedEventArgs e)
        {
            // Starts course execution with argument 0.
            CourseExecuteHelper.CourseExecute(0);
        }

        private void btSettingOk_Click(object sender, RoutedEventArgs e)
        {
            // The null-conditional call ends training only when a training player exists.
            WorkSpace.workSpace_TrainingPlayer?.EndTraining();
        }

        /// <summary>
        /// 次へ課題ボタン
        /// </summary>
        private void btNextCourse_Click(object sender, RoutedEventArgs e)
        {
            // Runs the same manual stop steps as redo, then skips the exercise instead of raising
            // sendStopEvent.
            if (flag_record == true)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        // 録画機能の音楽を再生
                        MediaPlayer_recordedStop_Play();
                    }));

                // 録画ボタンの見た目を変える
                btRec.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        if (btRec.Visibility == Visibility.Visible)
                        {
                            LogOut.WriteLine("録画ボタン-停止　－　WorkSpace_RecordControl.btRec_Click()", LogOut.LogLevel.Normal);
                            btRecImage.Source = BitMapTransform.ToBitmapSource(DRABEVEL.Properties.Resources.rec);
                            // 録画ボタンのtoolstip文字列を変える
                            btRec.ToolTip = System.Windows.Application.Current.TryFindResource("btRec").ToString();
                        }
                    }));

                // 録画フラグを下げる
                flag_record = false;
            }

            SkipExercise();
        }
    }
}
