using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Kinect;

namespace DRABEVEL
{
    /// <summary>
    /// Player of a recorded take on screen 1 or 2 (the control under the view while a file
    /// plays). Play_RecordFile opens the take's streams through BodyFile and File_Mapping and
    /// starts the player thread, the only one that reads them and hands frames to the work space
    /// (sendPlayFrameEvent): at the recorded pace while playing, the frame asked by GoToFrame, or
    /// the shown frame again every 200 ms while paused; closing the take ends it. Stop pauses at
    /// the first frame of the range (Stop_Action), Exit goes back to live (sendStopExitEvent).
    /// Two linked players (other_control) move together.
    /// </summary>
    public class WorkSapace_PlayerControl : Page
    {
        public delegate void PlayFrame(ushort numBody, ImageSource colorCamera, KinectDrive.FrameDepth frameDepth,
                                       KinectDrive.FrameIr frameIr, Vector4 floorClipPlane,
                                       List<IReadOnlyDictionary<JointType, Joint>> listOfjoints,
                                       List<HandState> listHandLeftState, List<HandState> listHandRightState,
                                       List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations, HpgHough marker_detected);
        public event PlayFrame sendPlayFrameEvent;
        public delegate void PlayerEvent();
        public event PlayerEvent sendStopEvent;
        public event PlayerEvent sendStopExitEvent;
        public event PlayerEvent SendLinkModoActivateEvent;
        public event PlayerEvent SendLinkModoDesactivateEvent;
        public event PlayerEvent SendBackToRealTimeEvent;

        #region "State shared with the views and measures"
        public static long NumFrameVideo1 = 0;
        public static long NumFrameVideo2 = 0;
        public static DateTime TimeFrameVideo1 = DateTime.Now;
        public static DateTime TimeFrameVideo2 = DateTime.Now;
        public static TimeSpan PlayTimeVideo1 = TimeSpan.Zero;
        public static TimeSpan PlayTimeVideo2 = TimeSpan.Zero;
        public static string FolderPath1 = "";
        public static string FolderPath2 = "";
        public static string TrainingHeader1 = "";
        public static string TrainingHeader2 = "";
        /// <summary>Every frame is shown, none skipped to keep the recorded pace (set by measures that need each frame).</summary>
        public static bool FullFramePlay = false;
        #endregion

        private readonly byte screen_number;
        private readonly WorkSpace_TrainingVideo trainingVideo;
        public WorkSapace_PlayerControl other_control = null;

        public string FileName { get; private set; } = "";
        public long NumFrame { get; private set; } = 0;
        public long Max_NumFrame { get; private set; } = 0;
        public long startFrame = 0;
        public long endFrame = 0;
        public bool IsVideoCharged { get; set; } = false;
        public bool pause = true;
        public bool Repeat = false;
        public bool IsTraining_AKIRADATA = false;
        private bool linked = false;

        private Thread playThread = null;
        private volatile bool playThreadRun = false;
        private readonly object playLock = new object();
        private long askedFrame = -1;
        private DateTime recordStart = DateTime.Now;

        private readonly Button btPlay = new Button { Content = "▶", MinWidth = 48 };
        private readonly Button btStop = new Button { Content = "■", MinWidth = 48 };
        private readonly Button btExit = new Button { Content = "✕", MinWidth = 48 };
        private readonly Button btLink = new Button { Content = "LINK", MinWidth = 48 };
        private readonly Button btLive = new Button { Content = "LIVE", MinWidth = 48 };
        private readonly Slider slider = new Slider { Minimum = 0, VerticalAlignment = VerticalAlignment.Center };
        /// <summary>The frame number shown (measures bind to its Text).</summary>
        public readonly TextBlock lbFrame = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
        private readonly TextBlock imgLoading = new TextBlock { Text = "…", Visibility = Visibility.Hidden, VerticalAlignment = VerticalAlignment.Center };
        private bool sliderFromCode = false;

        public WorkSapace_PlayerControl(byte screen_number, WorkSpace_TrainingVideo trainingVideo)
        {
            this.screen_number = screen_number;
            this.trainingVideo = trainingVideo;

            DockPanel panel = new DockPanel();
            foreach (UIElement element in new UIElement[] { btPlay, btStop, btExit, btLink, btLive, lbFrame, imgLoading })
            {
                DockPanel.SetDock(element, Dock.Left);
                panel.Children.Add(element);
            }
            panel.Children.Add(slider);
            Content = panel;

            btPlay.Click += Button_Click;
            btStop.Click += (s, e) => Stop_Action();
            btExit.Click += (s, e) => StopPlayExit();
            btLink.Click += btLinkModo_Click;
            btLive.Click += (s, e) => SendBackToRealTimeEvent?.Invoke();
            slider.ValueChanged += (s, e) =>
            {
                if (!sliderFromCode)
                {
                    GoToFrame((long)e.NewValue);
                }
            };
            Unloaded += (s, e) => StopThread();
            Loaded += (s, e) => StartThread();
        }

        #region "Opening and closing a take"
        /// <summary>Opens the take in folder fileName (named by its 21-character start time) and shows its first frame.</summary>
        public void Play_RecordFile(string fileName, string comment)
        {
            StopThread();
            FileName = fileName;
            long numFrames;
            if (screen_number == 1)
            {
                numFrames = BodyFile.PlayFile_Open(fileName);
                BodyFile.PlayFileColor_Open(fileName);
                BodyFile.PlayFileDepth_Open(fileName);
                BodyFile.PlayFileIr_Open(fileName);
                BodyFile.PlayFileMarker_Open(fileName);
                File_Mapping.Open_Play_ColorToDepthTable(fileName);
                File_Mapping.Open_Play_DepthToSpaceTable(fileName);
                FolderPath1 = fileName;
            }
            else
            {
                numFrames = BodyFile.PlayFile2_Open(fileName);
                BodyFile.PlayFileColor2_Open(fileName);
                BodyFile.PlayFileDepth2_Open(fileName);
                BodyFile.PlayFileIr2_Open(fileName);
                BodyFile.PlayFileMarker2_Open(fileName);
                File_Mapping.Open_Play2_ColorToDepthTable(fileName);
                File_Mapping.Open_Play2_DepthToSpaceTable(fileName);
                FolderPath2 = fileName;
            }
            Body2D_Helper.OpenFile(screen_number, fileName);
            BodyDepth_Helper.OpenFile(screen_number, fileName);

            // The take's start time is its folder name (yyyyMMdd-HH-mm-ss-fff).
            string name = Path.GetFileName(fileName.TrimEnd('\\'));
            if (name.Length < 21 || !DateTime.TryParseExact(name.Substring(0, 21), "yyyyMMdd-HH-mm-ss-fff", null, System.Globalization.DateTimeStyles.None, out recordStart))
            {
                recordStart = DateTime.Now;
            }

            Max_NumFrame = Math.Max(0, numFrames);
            startFrame = 0;
            endFrame = Max_NumFrame;
            // The first frame is asked before the take counts as open, so that a frame asked by
            // a caller waiting for IsVideoCharged comes after it.
            askedFrame = 0;
            IsVideoCharged = numFrames >= 0;
            sliderFromCode = true;
            slider.Maximum = Max_NumFrame;
            sliderFromCode = false;
            pause = true;
            StartThread();
        }

        private void CloseFiles()
        {
            if (!IsVideoCharged)
            {
                return;
            }
            IsVideoCharged = false;
            if (screen_number == 1)
            {
                BodyFile.PlayFile_Close();
                BodyFile.PlayFile_Color_Close();
                BodyFile.PlayFile_Depth_Close();
                BodyFile.PlayFile_Ir_Close();
                BodyFile.PlayFile_Marker_Close();
                File_Mapping.ClosePlay_ColorToDepthTable();
            }
            else
            {
                BodyFile.PlayFile_Close2();
                BodyFile.PlayFile_Color_Close2();
                BodyFile.PlayFile_Depth_Close2();
                BodyFile.PlayFile_Ir_Close2();
                BodyFile.PlayFile_Marker_Close2();
                File_Mapping.ClosePlay2_ColorToDepthTable();
            }
            Body2D_Helper.CloseFile(screen_number);
            BodyDepth_Helper.CloseFile(screen_number);
        }

        /// <summary>Stops and closes the take; the work space drops this player (sendStopEvent).</summary>
        public void StopPlay()
        {
            StopThread();
            CloseFiles();
            sendStopEvent?.Invoke();
        }

        /// <summary>Stops and closes the take and goes back to the live view (sendStopExitEvent).</summary>
        public void StopPlayExit()
        {
            StopThread();
            CloseFiles();
            sendStopExitEvent?.Invoke();
        }

        /// <summary>Stops the playing (pause at the first frame of the selected range).</summary>
        public void Stop_Action()
        {
            Pause();
            GoToFrame(startFrame);
        }
        #endregion

        #region "Playing"
        /// <summary>Play / pause.</summary>
        public void Button_Click(object sender, RoutedEventArgs e)
        {
            if (pause)
            {
                Play();
            }
            else
            {
                Pause();
            }
            if (linked && other_control != null && other_control.pause != pause)
            {
                if (pause) other_control.Pause(); else other_control.Play();
            }
        }

        private void Play()
        {
            if (!IsVideoCharged)
            {
                return;
            }
            if (NumFrame >= endFrame)
            {
                AskFrame(startFrame);
            }
            lock (playLock)
            {
                pause = false;
                Monitor.Pulse(playLock);
            }
            ShowPlayState();
        }

        private void Pause()
        {
            pause = true;
            ShowPlayState();
        }

        // Posted, never waited for: the player thread and callers on other threads must not wait
        // on the UI thread here.
        private void ShowPlayState()
        {
            Dispatcher.BeginInvoke(new Action(() => btPlay.Content = pause ? "▶" : "❚❚"));
        }

        /// <summary>Starts the player thread of the open take (when the take opens, or the control is loaded again).</summary>
        private void StartThread()
        {
            if (!IsVideoCharged || playThread != null)
            {
                return;
            }
            playThreadRun = true;
            playThread = new Thread(PlayLoop) { IsBackground = true };
            playThread.Start();
        }

        /// <summary>Ends the player thread and returns once it has ended, so the streams can be closed.</summary>
        private void StopThread()
        {
            Thread thread = playThread;
            lock (playLock)
            {
                playThreadRun = false;
                Monitor.Pulse(playLock);
            }
            // The thread may be in a frame handler that waits on the UI thread (WorkSpace.playFrame
            // invokes it): waiting on the UI thread, keep running those calls until it has ended.
            // From inside a frame handler (on the thread itself) there is nothing to wait for: the
            // thread reads no more once the handler returns.
            while (thread != null && thread != Thread.CurrentThread && !thread.Join(10))
            {
                if (Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
                }
            }
            playThread = null;
            Pause();
        }

        private void PlayLoop()
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            long dueMs = 0;
            long frame = NumFrame;
            bool playing = false;
            while (true)
            {
                lock (playLock)
                {
                    // Paused with no frame asked: the shown frame is handed on again after 200 ms,
                    // so that the views repaint it after a switch of view or tool and answer the
                    // print requests, as they do while it plays.
                    if (playThreadRun && pause && askedFrame < 0)
                    {
                        Monitor.Wait(playLock, 200);
                    }
                    if (!playThreadRun)
                    {
                        break;
                    }
                    if (!playing)
                    {
                        dueMs = watch.ElapsedMilliseconds;
                    }
                    playing = !pause && askedFrame < 0;
                    frame = askedFrame >= 0 ? askedFrame : playing ? frame + 1 : NumFrame;
                    askedFrame = -1;
                }
                if (playing && frame > endFrame)
                {
                    if (!Repeat)
                    {
                        Pause();
                        continue;
                    }
                    frame = startFrame;
                }
                long frameMs = ShowFrame(frame);
                if (playing)
                {
                    // Each recorded frame keeps the time since the one before it: wait that long,
                    // or, running late, skip a frame unless every frame must be shown.
                    dueMs += Math.Max(1, frameMs);
                    long wait = dueMs - watch.ElapsedMilliseconds;
                    if (wait > 0)
                    {
                        Thread.Sleep((int)Math.Min(wait, 1000));
                    }
                    else if (!FullFramePlay && wait < -100 && frame + 1 < endFrame)
                    {
                        frame++;
                        dueMs = watch.ElapsedMilliseconds;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the player thread for frame numFrame (paused or not) and returns at once; NumFrame
        /// tells when the frame has been read and is handed on.
        /// </summary>
        public void GoToFrame(long numFrame)
        {
            if (!IsVideoCharged)
            {
                return;
            }
            AskFrame(numFrame);
            if (linked && other_control != null && other_control.IsVideoCharged)
            {
                other_control.AskFrame(numFrame);
            }
        }

        private void AskFrame(long numFrame)
        {
            lock (playLock)
            {
                askedFrame = Math.Max(0, Math.Min(Max_NumFrame, numFrame));
                Monitor.Pulse(playLock);
            }
        }

        /// <summary>Reads frame numFrame of every stream, hands it on and returns its recorded time step (ms).</summary>
        private long ShowFrame(long numFrame)
        {
            long timeStamp = 0, numRealFrame = 0, timeStampIr = 0;
            TimeSpan frameTimeSpan = TimeSpan.Zero;
            Vector4 floorClipPlane = new Vector4();
            ushort numBody = 0;
            List<IReadOnlyDictionary<JointType, Joint>> listOfjoints = new List<IReadOnlyDictionary<JointType, Joint>>();
            List<HandState> listHandLeftState = new List<HandState>();
            List<HandState> listHandRightState = new List<HandState>();
            List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
            ImageSource colorCamera = null;
            KinectDrive.FrameDepth frameDepth = new KinectDrive.FrameDepth();
            KinectDrive.FrameIr frameIr = new KinectDrive.FrameIr();
            // Filled by the marker file's reader, as CSV_Create does for each frame.
            HpgHough marker = new HpgHough(MainWindow.MyKinectDrive);
            bool ok;
            if (screen_number == 1)
            {
                ok = BodyFile.PlayFile_GetFrameIndex(numFrame, ref timeStamp, ref numRealFrame, ref frameTimeSpan, ref floorClipPlane, ref numBody,
                                                      listOfjoints, listHandLeftState, listHandRightState, listJointOrientations);
                BodyFile.PlayFile_GetFrameColorIndex(numFrame, ref colorCamera);
                BodyFile.PlayFile_GetFrameDepthIndex(numFrame, ref frameDepth);
                BodyFile.PlayFile_GetFrameIrIndex(numFrame, ref frameIr, ref timeStampIr);
                BodyFile.PlayFile_GetFrameMarkerIndex(numFrame, ref marker);
                File_Mapping.Update_DepthToColorMappingArray_play1(numFrame);
            }
            else
            {
                ok = BodyFile.PlayFile_GetFrameIndex2(numFrame, ref timeStamp, ref numRealFrame, ref frameTimeSpan, ref floorClipPlane, ref numBody,
                                                       listOfjoints, listHandLeftState, listHandRightState, listJointOrientations);
                BodyFile.PlayFile_GetFrameColorIndex2(numFrame, ref colorCamera);
                BodyFile.PlayFile_GetFrameDepthIndex2(numFrame, ref frameDepth);
                BodyFile.PlayFile_GetFrameIrIndex2(numFrame, ref frameIr, ref timeStampIr);
                BodyFile.PlayFile_GetFrameMarkerIndex2(numFrame, ref marker);
                File_Mapping.Update_DepthToColorMappingArray_play2(numFrame);
            }
            Body2D_Helper.ReadFrameAtIndex(screen_number, numFrame);
            BodyDepth_Helper.ReadFrameAtIndex(screen_number, numFrame);
            if (!ok)
            {
                return 33;
            }

            // NumFrame is set before the frame is handed on: the frame handlers read it.
            NumFrame = numFrame;
            // Time of the frame in the take: the recorded steps summed frame by frame, from the
            // frame the time was last set for. The same frame again keeps its time; a jump counts
            // this frame's step for each frame jumped (the steps between are not read), so after
            // a jump the time is an estimate, and it restarts from zero at frame 0.
            long timedFrame = screen_number == 1 ? NumFrameVideo1 : NumFrameVideo2;
            TimeSpan playTime = screen_number == 1 ? PlayTimeVideo1 : PlayTimeVideo2;
            playTime = TimeSpan.FromMilliseconds(numFrame == 0 ? 0 : Math.Max(0, playTime.TotalMilliseconds + (numFrame - timedFrame) * timeStamp));
            if (screen_number == 1)
            {
                NumFrameVideo1 = numFrame;
                PlayTimeVideo1 = playTime;
                TimeFrameVideo1 = recordStart + playTime;
            }
            else
            {
                NumFrameVideo2 = numFrame;
                PlayTimeVideo2 = playTime;
                TimeFrameVideo2 = recordStart + playTime;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                lbFrame.Text = numFrame.ToString("N0") + " / " + Max_NumFrame.ToString("N0");
                sliderFromCode = true;
                slider.Value = numFrame;
                sliderFromCode = false;
            }));

            sendPlayFrameEvent?.Invoke(numBody, colorCamera, frameDepth, frameIr, floorClipPlane, listOfjoints,
                                       listHandLeftState, listHandRightState, listJointOrientations, marker);
            return timeStamp;
        }
        #endregion

        #region "Link, range and look"
        /// <summary>Links or unlinks the two players (both move together while linked).</summary>
        public void btLinkModo_Click(object sender, RoutedEventArgs e)
        {
            linked = !linked;
            if (other_control != null)
            {
                other_control.linked = linked;
            }
            if (linked)
            {
                SendLinkModoActivateEvent?.Invoke();
            }
            else
            {
                SendLinkModoDesactivateEvent?.Invoke();
            }
        }

        /// <summary>Marks this player as linked to the other one (set from the other side).</summary>
        public void LinkControl_Activate()
        {
            linked = true;
            if (other_control != null)
            {
                other_control.linked = true;
            }
        }

        /// <summary>Shows the selected range (startFrame..endFrame) on the slider.</summary>
        public void RefreshStartEndFrameDisplay()
        {
            startFrame = Math.Max(0, Math.Min(startFrame, Max_NumFrame));
            endFrame = Math.Max(startFrame, Math.Min(endFrame, Max_NumFrame));
            Dispatcher.Invoke(() =>
            {
                slider.SelectionStart = startFrame;
                slider.SelectionEnd = endFrame;
                slider.IsSelectionRangeEnabled = startFrame != 0 || endFrame != Max_NumFrame;
            });
        }

        private readonly List<long> frameMarks = new List<long>();

        /// <summary>Marks a frame on the time line (a tick of the slider).</summary>
        public void FrameMark_Add(long numFrame)
        {
            if (!frameMarks.Contains(numFrame))
            {
                frameMarks.Add(numFrame);
                RefreshFrameMarks();
            }
        }

        public void FrameMark_Delete(long numFrame)
        {
            if (frameMarks.Remove(numFrame))
            {
                RefreshFrameMarks();
            }
        }

        public List<long> FrameMark_GetList()
        {
            return new List<long>(frameMarks);
        }

        private void RefreshFrameMarks()
        {
            Dispatcher.Invoke(() =>
            {
                slider.Ticks = new DoubleCollection(frameMarks.ConvertAll(f => (double)f));
                slider.TickPlacement = frameMarks.Count > 0 ? System.Windows.Controls.Primitives.TickPlacement.BottomRight : System.Windows.Controls.Primitives.TickPlacement.None;
            });
        }

        public void Change_ImgLoaging_Visibility(Visibility visibility)
        {
            Dispatcher.Invoke(() => imgLoading.Visibility = visibility);
        }
        #endregion

        #region "Training"
        /// <summary>Plays a training take of the room training folder (trainingName shown as its header).</summary>
        public void WorkSpace_TrainingVideo(string trainingFolder, string trainingName)
        {
            if (screen_number == 1)
            {
                TrainingHeader1 = trainingName;
            }
            else
            {
                TrainingHeader2 = trainingName;
            }
            Play_RecordFile(trainingFolder, trainingName);
        }

        /// <summary>Starts the exercise: plays the training take from its first frame.</summary>
        public void BeginPlayExercise()
        {
            Stop_Action();
            Play();
            if (trainingVideo != null)
            {
                trainingVideo.BeginPlayExercise();
            }
        }
        #endregion
    }
}
