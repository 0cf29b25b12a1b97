/*
 * Plays a training folder's intro or exercise video on a WPF page and links a timed repeat and a
 * recording countdown through static state shared with other screens. The constructor builds the
 * layout in code and registers the page as current. It then plays trainingIntro.mp4, when
 * intro_with_exercise is false and that file exists, or goes straight to BeginPlayExercise. A 50
 * ms timer compares the playback position with the sorted pause times. MediaEnded either hands
 * over from the intro through sendIntroVideoEnd or loops the exercise. The static repeat methods
 * act only on the current page, and EndTraining raises its event at most once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DRABEVEL
{
    /// <summary>
    /// Screen 1 page of a video training: plays the training folder's intro (trainingIntro.mp4,
    /// then sendIntroVideoEnd) or its exercise video (the folder's other .mp4), mirrored when
    /// asked, looping, pausing at the set times. With record auto-start, a countdown ends by
    /// starting the screen-2 recording. A timed repeat (SetTimeRepeat) shows its countdown over
    /// the video. The close button ends the training (sendTrainingModeEnd).
    /// </summary>
    public class WorkSpace_TrainingVideo : Page
    {
        public const string IntroFileName = "trainingIntro.mp4";
        /// <summary>
        /// The countdown shows 3, 2 and 1, one second apart, then clears and starts the recording.
        /// </summary>
        private const int CountDownSeconds = 3;

        public delegate void TrainingEvent();
        public event TrainingEvent sendTrainingModeEnd;
        public event TrainingEvent sendIntroVideoEnd;

        #region "Timed repeat and record countdown (shared with the record control and guide)"
        /// <summary>
        /// Guards IsCountingDown, which the UI thread sets and the countdown thread clears, so only
        /// one countdown runs at a time across all pages.
        /// </summary>
        public static readonly object CountDownLock = new object();
        public static bool IsCountingDown { get; private set; } = false;
        public static bool IsTrainingRepeat { get; private set; } = false;
        /// <summary>A take was recorded during the timed repeat.</summary>
        public static bool IsTrainingRepeat_OneRecordedFlag { get; private set; } = false;
        /// <summary>
        /// The page built last and not yet ended; the static methods reach it only through
        /// null-conditional calls, so they do nothing when no training page is open.
        /// </summary>
        private static WorkSpace_TrainingVideo current = null;
        private static WorkSpace_TrainingVideo_TimeRepeat timeRepeatPage = null;

        /// <summary>
        /// timeSec > 0 starts a timed repeat of that length. 0 during a repeat means a take was
        /// recorded: the video starts again from the beginning. 0 otherwise: no repeat.
        /// </summary>
        public static void SetTimeRepeat(int timeSec)
        {
            // A new repeat page replaces any earlier one, the recorded flag is cleared, and the
            // current page's top-right frame shows the new countdown.
            if (timeSec > 0)
            {
                IsTrainingRepeat = true;
                IsTrainingRepeat_OneRecordedFlag = false;
                timeRepeatPage = new WorkSpace_TrainingVideo_TimeRepeat(timeSec);
                timeRepeatPage.Send_TimeRepeatFinished_Event += ForceTimeRepeatFinish;
                current?.ShowTimeRepeat();
            }
            else if (IsTrainingRepeat)
            {
                // Example: after SetTimeRepeat(60), a call with 0 sets the recorded flag and
                // restarts the current video from its first frame.
                IsTrainingRepeat_OneRecordedFlag = true;
                current?.PauseFirstFrame();
                current?.Play();
            }
            else
            {
                timeRepeatPage = null;
            }
        }

        /// <summary>Stops the repeat countdown (the time used is kept).</summary>
        public static void ForceTimeRepeatStop()
        {
            timeRepeatPage?.StopTime();
        }

        /// <summary>Ends the timed repeat and the training.</summary>
        public static void ForceTimeRepeatFinish()
        {
            // IsTrainingRepeat is cleared first, so a later SetTimeRepeat(0) counts as "no repeat"
            // and not as a recorded take.
            IsTrainingRepeat = false;
            timeRepeatPage = null;
            current?.EndTraining();
        }
        #endregion

        private readonly string trainingFilmPath;
        private readonly bool introWithExercise;
        private readonly bool looping;
        private readonly bool recordAutoStart;
        /// <summary>
        /// Milliseconds from the start of the exercise video, sorted ascending so that
        /// nextAutoPause can walk through them in order.
        /// </summary>
        private readonly List<long> autoPausedMili;
        /// <summary>
        /// Index of the next pause not yet taken; it goes back to 0 whenever the video is rewound.
        /// </summary>
        private int nextAutoPause = 0;
        private bool playingIntro = false;
        /// <summary>
        /// Set by EndTraining; it cuts a running countdown short and keeps it from starting a
        /// recording after the page has ended.
        /// </summary>
        private bool closed = false;

        /// <summary>
        /// With Manual behaviour nothing plays on its own: only the Play, Pause and Stop calls in
        /// this class drive playback.
        /// </summary>
        private readonly MediaElement media = new MediaElement { LoadedBehavior = MediaState.Manual, UnloadedBehavior = MediaState.Manual, Stretch = Stretch.Uniform };
        private readonly TextBlock txtFileName = new TextBlock { FontSize = 20 };
        private readonly TextBlock txtComment = new TextBlock { FontSize = 16 };
        private readonly TextBlock txtCountDown = new TextBlock { FontSize = 120, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Foreground = Brushes.White };
        private readonly Frame frameTimeRepeat = new Frame { NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top };
        private readonly Button btnClose = new Button { Content = "✕", MinWidth = 40, HorizontalAlignment = HorizontalAlignment.Right };
        /// <summary>
        /// Polling every 50 ms means a pause can land up to about one tick after its set time.
        /// </summary>
        private readonly DispatcherTimer positionTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };

        public ScreenMessage myScreenMessage = null;
        public string FileName { get; private set; } = "";

        public bool btnClose_Enable
        {
            get { return btnClose.IsEnabled; }
            set { btnClose.IsEnabled = value; }
        }

        public WorkSpace_TrainingVideo(string trainingFilmPath, bool kagami, bool intro_with_exercise, string screenMessage,
                                       bool looping, bool recordAutoStart, List<long> autoPausedMili)
        {
            this.trainingFilmPath = trainingFilmPath;
            this.introWithExercise = intro_with_exercise;
            this.looping = looping;
            this.recordAutoStart = recordAutoStart;
            // A null list becomes empty, so the timer never pauses; the caller's list is left
            // unsorted.
            this.autoPausedMili = autoPausedMili != null ? autoPausedMili.OrderBy(t => t).ToList() : new List<long>();
            current = this;

            if (kagami)
            {
                // Flipping around the centre keeps the mirrored video in place; getScreenShot
                // checks for this ScaleTransform.
                media.RenderTransformOrigin = new Point(0.5, 0.5);
                media.RenderTransform = new ScaleTransform(-1, 1);
            }
            DockPanel header = new DockPanel();
            DockPanel.SetDock(btnClose, Dock.Right);
            header.Children.Add(btnClose);
            header.Children.Add(txtFileName);
            StackPanel top = new StackPanel();
            top.Children.Add(header);
            top.Children.Add(txtComment);
            Grid video = new Grid { Background = Brushes.Black };
            video.Children.Add(media);
            video.Children.Add(txtCountDown);
            video.Children.Add(frameTimeRepeat);
            DockPanel root = new DockPanel();
            DockPanel.SetDock(top, Dock.Top);
            root.Children.Add(top);
            root.Children.Add(video);
            Content = root;

            btnClose.Click += (s, e) => EndTraining();
            media.MediaEnded += Media_MediaEnded;
            positionTimer.Tick += PositionTimer_Tick;
            if (!string.IsNullOrEmpty(screenMessage))
            {
                myScreenMessage = new ScreenMessage(screenMessage);
                myScreenMessage.Show();
            }
            // A repeat started before this page existed appears at once.
            ShowTimeRepeat();

            // The intro plays first when there is one; without one, the exercise starts at once.
            string intro = Path.Combine(trainingFilmPath ?? "", IntroFileName);
            // When introWithExercise is true the intro is skipped even if the file exists; a null
            // folder is replaced by an empty string before Path.Combine.
            if (!introWithExercise && File.Exists(intro))
            {
                playingIntro = true;
                media.Source = new Uri(intro);
                media.Play();
            }
            else
            {
                BeginPlayExercise();
            }
        }

        private void ShowTimeRepeat()
        {
            // Runs on the page's dispatcher, so the static methods can call it from any thread.
            Dispatcher.Invoke(() => frameTimeRepeat.Content = IsTrainingRepeat ? timeRepeatPage : null);
        }

        private string ExerciseVideoPath()
        {
            if (string.IsNullOrEmpty(trainingFilmPath) || !Directory.Exists(trainingFilmPath))
            {
                return null;
            }
            // Picks the first path in sorted order whose name is not the intro, compared without
            // case. Example: a.mp4, b.mp4 and trainingIntro.mp4 give a.mp4. It returns null when
            // the folder is missing or has no other .mp4.
            return Directory.GetFiles(trainingFilmPath, "*.mp4")
                            .Where(f => !string.Equals(Path.GetFileName(f), IntroFileName, StringComparison.OrdinalIgnoreCase))
                            .OrderBy(f => f).FirstOrDefault();
        }

        /// <summary>Starts the exercise video from its beginning (and the record countdown when set).</summary>
        public void BeginPlayExercise()
        {
            playingIntro = false;
            string path = ExerciseVideoPath();
            // With no exercise file the current Source is kept, and it is rewound and played.
            if (path != null)
            {
                media.Source = new Uri(path);
            }
            PauseFirstFrame();
            Play();
            if (recordAutoStart)
            {
                StartRecordCountDown();
            }
        }

        private void StartRecordCountDown()
        {
            lock (CountDownLock)
            {
                // The check and the set happen under one lock, so a second call during a countdown
                // returns without starting another thread.
                if (IsCountingDown)
                {
                    return;
                }
                IsCountingDown = true;
            }
            new Thread(() =>
            {
                // Closing the page ends the loop early; the text is still cleared and the flag
                // released either way.
                for (int sec = CountDownSeconds; sec > 0 && !closed; sec--)
                {
                    Dispatcher.Invoke(() => txtCountDown.Text = sec.ToString());
                    Thread.Sleep(1000);
                }
                Dispatcher.Invoke(() => txtCountDown.Text = "");
                lock (CountDownLock)
                {
                    IsCountingDown = false;
                }
                // Recording is started only when the page is still open, the screen-2 record
                // control exists and is not already recording; the button press runs on that
                // control's own dispatcher.
                if (!closed && WorkSpace.workSpace_RecordControl2 != null && !WorkSpace.workSpace_RecordControl2.Flag_record)
                {
                    WorkSpace.workSpace_RecordControl2.Dispatcher.Invoke(() => WorkSpace.workSpace_RecordControl2.PushRecordStartStopButton());
                }
            }) { IsBackground = true }.Start();
        }

        public void Play()
        {
            Dispatcher.Invoke(() =>
            {
                media.Play();
                positionTimer.Start();
            });
        }

        public void Stop()
        {
            Dispatcher.Invoke(() =>
            {
                positionTimer.Stop();
                media.Stop();
            });
        }

        /// <summary>Back to the first frame, paused.</summary>
        public void PauseFirstFrame()
        {
            Dispatcher.Invoke(() =>
            {
                media.Position = TimeSpan.Zero;
                media.Pause();
                nextAutoPause = 0;
            });
        }

        private void PositionTimer_Tick(object sender, EventArgs e)
        {
            // Pauses at each set time once (milliseconds from the start of the exercise video).
            if (!playingIntro && nextAutoPause < autoPausedMili.Count && media.Position.TotalMilliseconds >= autoPausedMili[nextAutoPause])
            {
                nextAutoPause++;
                media.Pause();
            }
        }

        private void Media_MediaEnded(object sender, RoutedEventArgs e)
        {
            // The intro's end stops playback and raises sendIntroVideoEnd; this method does not
            // start the exercise itself.
            if (playingIntro)
            {
                playingIntro = false;
                Stop();
                sendIntroVideoEnd?.Invoke();
                return;
            }
            // Without looping the video stays at its end, while positionTimer keeps ticking.
            if (looping)
            {
                // Resetting the index makes every set pause happen again on each pass.
                media.Position = TimeSpan.Zero;
                nextAutoPause = 0;
                media.Play();
            }
        }

        /// <summary>Ends the training: video and message closed, sendTrainingModeEnd raised once.</summary>
        public void EndTraining()
        {
            // Repeated calls, from the button or from ForceTimeRepeatFinish, return here, so the
            // event is raised once.
            if (closed)
            {
                return;
            }
            closed = true;
            Stop();
            if (myScreenMessage != null)
            {
                myScreenMessage.Dispatcher.Invoke(() => myScreenMessage.Close());
                myScreenMessage = null;
            }
            // A newer page that has already replaced this one stays reachable by the static
            // methods.
            if (current == this)
            {
                current = null;
            }
            sendTrainingModeEnd?.Invoke();
        }

        public void Change_FileName(string newName)
        {
            FileName = newName;
            Dispatcher.Invoke(() => txtFileName.Text = newName);
        }

        public void Change_FileComment(string newComment)
        {
            Dispatcher.Invoke(() => txtComment.Text = newComment);
        }

        /// <summary>The video as shown now (for the second display); mirrored as on screen when kagami.</summary>
        public ImageSource getScreenShot(bool kagami)
        {
            // Before layout the element has no size, and null is returned.
            int width = (int)media.ActualWidth, height = (int)media.ActualHeight;
            if (width <= 0 || height <= 0)
            {
                return null;
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(media);
            BitmapSource shot = bitmap;
            // When a mirrored element is captured for an unmirrored display, a second horizontal
            // flip is applied; freezing lets another thread use the image.
            if (!kagami && media.RenderTransform is ScaleTransform)
            {
                shot = new TransformedBitmap(bitmap, new ScaleTransform(-1, 1));
            }
            shot.Freeze();
            return shot;
        }
    }
}
