/*
 * A small WPF window for the 180° turn-while-walking test, used either live or on one of two
 * playback screens. On a playback screen, the constructor runs Analize over the recorded body file
 * in two passes. The first pass finds the frames where the turn starts and ends. The second pass
 * collects tracking points between them. The window then computes turn time, angular velocity,
 * angular acceleration and an area, writes a score CSV and shows the values. On the live screen
 * the window has zero size. There UpdateInfo is fed each skeleton, uses the same angle and
 * spine-base rules to detect the end of the turn, and can stop recording once. Reset clears the
 * detection state and, on playback screens, reruns the analysis.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DRABEVEL.CourseResult;
using DRABEVEL.Lib;
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace DRABEVEL.Measure.TelmeVik
{
    public partial class Giro180_Marcha : Window, MeasureControl
    {
        private MeasureControlType measureType;
        private byte typeScreen;
        private Side side;
        private string windowsTitle;
        /// <summary>
        /// Set once live auto-stop has fired, so it fires at most once until Reset. This is
        /// separate from isAutoStop, which only enables the feature.
        /// </summary>
        private bool AutoStop;
        private double armFlexion_angle;
        /// <summary>
        /// Becomes true on the first frame whose angle magnitude exceeds 40, and stays true until
        /// Reset.
        /// </summary>
        private bool turning;
        /// <summary>
        /// Set on the first turning frame whose spine-base Z is back at or beyond the Z recorded
        /// when the turn started.
        /// </summary>
        private bool end_turning;
        /// <summary>
        /// Spine-base position from the last near-still frame before turning began; the end-of-turn
        /// test compares against it.
        /// </summary>
        private Vector3 initTurning_spineBase;
        /// <summary>
        /// Spine-base position from the first frame after construction or Reset; the auto-stop
        /// condition uses it.
        /// </summary>
        private Vector3 init_spineBase;
        private DispatcherTimer automaticStop_Timer;

        private string title = "Giro 180°(Marcha) ";
        /// <summary>
        /// Option from the constructor; when false, live auto-stop never fires.
        /// </summary>
        private bool isAutoStop = true;
        /// <summary>
        /// True until the first UpdateInfo call captures init_spineBase.
        /// </summary>
        private bool initial = true;
        /// <summary>
        /// Cleared by Paint, so the next UpdateInfo call skips one redundant text refresh and then
        /// sets the flag again.
        /// </summary>
        private bool updateInfo = true;

        public MeasureControlType MeasureType
        {
            get { return measureType; }
        }

        public bool IsMovable { get; set; }

        public bool IsAnalized { get; private set; }

        public string WindowsTitle
        {
            get { return windowsTitle; }
            set
            {
                windowsTitle = value;
                // Marshals the text change onto the control's dispatcher, so the setter also works
                // from non-UI threads; the caller blocks until the change is applied.
                txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    txtTitle.Text = windowsTitle;
                }));
            }
        }

        public Giro180_Marcha(byte typeScreen, bool isAutoStop)
        {
            InitializeComponent();
            this.typeScreen = typeScreen;
            this.isAutoStop = isAutoStop;

            // A screen value other than 0, 1 or 2 leaves the title unset.
            switch (typeScreen)
            {
                case (byte)0:
                    WindowsTitle = "LIVE " + title;
                    break;
                case (byte)1:
                    WindowsTitle = WorkSpace.playFileName1 + " " + title;
                    break;
                case (byte)2:
                    WindowsTitle = WorkSpace.playFileName2 + " " + title;
                    break;
            }

            // Playback screens analyze synchronously inside the constructor, so the window is
            // built only after the whole body file is read. The live window is shrunk to zero
            // size.
            if (typeScreen != (byte)0)
            {
                Analize();
            }
            else
            {
                Width = 0;
                Height = 0;
            }
        }

        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        /// <summary>
        /// Called per live frame with the current skeleton. It refreshes the displayed values, then
        /// advances the turn-detection state kept in the fields.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            if (updateInfo)
            {
                // WriteInfo_Thread returns at once on the live screen, so this refresh only shows
                // anything on playback screens.
                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }

            //SpheresListから角度を取得する
            //Z軸回転を見たいので、３つめと４つめは固定
            double angle_flex = sphereList.DrawCompareBonesOnPlane(3, 0, -1, 4, 8, 0.0f, 0.0f, 0, 0, true, false, false);

            //最初のフレームと現在のフレームのスピンベースから前後どちらに回転しているか取得
            Vector3 spineBase = sphereList.GetPositionSphere((int)JointType.SpineBase);

            // The first frame after construction or Reset fixes the reference position for the
            // auto-stop check.
            if (initial)
            {
                init_spineBase = spineBase;
                initial = false;
            }

            //開始と終了フレームを確実に取得
            if (Math.Abs(angle_flex) < 5 && !turning)
            {
                // While still near straight (below 5 degrees), the start position follows every
                // frame, so the last still frame before the turn is kept. Angles from 5 to 40
                // change nothing.
                initTurning_spineBase = spineBase;
            }
            else if (Math.Abs(angle_flex) > 40)
            {
                // Once the angle passes 40 degrees, turning latches, and the end test below runs
                // on this same frame.
                turning = true;
            }

            if (turning && !end_turning)
            {
                // If Z was 2.50 when the turn started and reads 2.30 during the turn, the end is
                // the first later frame at 2.50 or more. A frame that is already at or above 2.50
                // ends the turn immediately.
                if (spineBase.Z >= initTurning_spineBase.Z)
                {
                    end_turning = true;
                }
            }

            //自動終了を行う
            if (AutoStop == false && typeScreen == 0)
            {
                // Auto-stop needs a running course or training mode, screen 2 in RECORDING state,
                // the isAutoStop option, a finished turn and the spine-base margin against the
                // first frame.
                if (CourseExecuteHelper.courseExecuteActive || WorkSpace.trainingMode)
                {
                    if (WorkSpace.state_view2 == WorkSpace.State.RECORDING && isAutoStop &&
                        end_turning && spineBase.Z > init_spineBase.Z - 4)
                    {
                        // Set before the dispatch, so frames arriving during the stop cannot
                        // trigger a second stop.
                        AutoStop = true;
                        // Runs on the main window's dispatcher. It sets StopRecord_CaseFlag first,
                        // then presses the record button of record control 2.
                        MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.StopRecord_CaseFlag = true;
                            WorkSpace.workSpace_RecordControl2.btRecPress();
                        } ));

                    }
                }
            }
        }

        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            //角度を表示する
            WriteInfo_Thread();
            // Paint always writes the values, then clears updateInfo so that the following
            // UpdateInfo call does not write them a second time.
            updateInfo = false;
        }

        public void _2D_Paint(DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }

        /// <summary>
        /// Shows turn time, velocity, acceleration and area. It does nothing on the live screen, or
        /// when either turn time is still zero, as after a failed or reset analysis.
        /// </summary>
        private void WriteInfo_Thread()
        {
            if (typeScreen == (byte)0)
            {
                return;
            }

            if (this.initTurning_timeSpan == TimeSpan.Zero || this.endTurning_timeSpan == TimeSpan.Zero)
            {
                return;
            }
            // Each call starts a new thread, which only marshals the text updates back to the
            // window's dispatcher.
            Thread t = new Thread(delegate ()
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Turn time in seconds: a start at 1.20 s and an end at 3.45 s shows "2.250".
                    txtData1.Text = (this.endTurning_timeSpan - this.initTurning_timeSpan).TotalSeconds.ToString("N3");
                    txtData2.Text = this.AngularVelocity.ToString("N2");

                    txtData3.Text = this.AngularAceleration.ToString("N2");

                    txtData4.Text = this.Area_m2.ToString("N2");
                } ));
            });
            t.Start();
        }

        /// <summary>
        /// Clears the MeasureHelper slot that matches this screen, so the helper no longer holds a
        /// closed window.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            switch (typeScreen)
            {
                case 0:
                    MeasureHelper.measureControlLive = null;
                    break;
                case 1:
                    MeasureHelper.measureControlPlay1 = null;
                    break;
                case 2:
                    MeasureHelper.measureControlPlay2 = null;
                    break;
            }

            WorkSpace.liveComment = "";
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMovable)
            {
                this.DragMove();
            }
        }

        #region PC
        /// <summary>
        /// Puts live detection back to its first-frame state. On playback screens it also blanks
        /// the four values and reruns Analize, which rewrites or deletes the score file.
        /// </summary>
        public void Reset()
        {
            initial = true;
            AutoStop = false;

            turning = false;
            end_turning = false;

            if (typeScreen != 0)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    txtData1.Text = "ー";
                    txtData2.Text = "ー";
                    txtData3.Text = "ー";
                    txtData4.Text = "ー";
                }));
                Analize();
            }
        }
        #endregion


        /// <summary>
        /// Writes the score CSV for a playback folder; the live screen writes nothing.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            if (typeScreen == 0)
            {
                return;
            }

            // Without both turn times, any existing score file is deleted so that no stale score
            // remains. A turn that starts at relative time zero also counts as not found here.
            if (this.initTurning_timeSpan == TimeSpan.Zero || this.endTurning_timeSpan == TimeSpan.Zero)
            {
                if (File.Exists(path + "\\" + title + "_" + "score.csv"))
                {
                    File.Delete(path + "\\" + title + "_" + "score.csv");
                }

                return;
            }

            CsvFileWriter csvfileWriter = null;

            try
            {
                csvfileWriter = new CsvFileWriter(path + "\\" + title + "_" + "score.csv", false);

                CsvRow csvrow = new CsvRow();

                // A missing resource key makes TryFindResource return null and ToString throw; the
                // catch below logs it and closes the writer.
                csvrow.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                csvrow.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());   //評価結果(数値情報)

                csvfileWriter.WriteRow(csvrow);


                // Each value sits in its own try, so a failure while formatting one value writes
                // an empty cell and the remaining rows are still written.
                csvrow = new CsvRow();
                csvrow.Add("INITIAL_TURNING_FRAME");
                try
                {
                    csvrow.Add(this.initTurning_frame.ToString("N0"));
                }
                catch
                {
                    csvrow.Add("");
                }
                csvfileWriter.WriteRow(csvrow);

                csvrow = new CsvRow();
                csvrow.Add("END_TURNING_FRAME");
                try
                {
                    csvrow.Add(this.endTurning_frame.ToString("N0"));
                }
                catch
                {
                    csvrow.Add("");
                }
                csvfileWriter.WriteRow(csvrow);

                csvrow = new CsvRow();
                csvrow.Add("TOTAL_TIME(s)");
                try
                {
                    csvrow.Add((this.endTurning_timeSpan - this.initTurning_timeSpan).TotalSeconds.ToString("N3"));
                }
                catch
                {
                    csvrow.Add("");
                }
                csvfileWriter.WriteRow(csvrow);


                csvrow = new CsvRow();
                csvrow.Add("ANGULAR_VELOCITY(m/s)");
                try
                {
                    csvrow.Add(this.AngularVelocity.ToString("N2"));
                }
                catch
                {
                    csvrow.Add("");
                }
                csvfileWriter.WriteRow(csvrow);


                csvrow = new CsvRow();
                csvrow.Add("ANGULAR_ACELERATION(m/s2)");
                try
                {
                    csvrow.Add(this.AngularAceleration.ToString("N2"));
                }
                catch
                {
                    csvrow.Add("");
                }
                csvfileWriter.WriteRow(csvrow);

                csvrow = new CsvRow();
                csvrow.Add("AREA(m2)");
                try
                {
                    csvrow.Add(this.Area_m2.ToString("N2"));
                }
                catch
                {
                    csvrow.Add("");
                }
                csvfileWriter.WriteRow(csvrow);


                // The writer is closed inside the try on success, and again in the catch after a
                // failure, so both paths release it.
                if (csvfileWriter != null)
                {
                    csvfileWriter.Close();
                    csvfileWriter.Dispose();
                    csvfileWriter = null;
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);

                if (csvfileWriter != null)
                {
                    csvfileWriter.Close();
                    csvfileWriter.Dispose();
                    csvfileWriter = null;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Brings the main window to the front and gives it focus. Setting Topmost true then
            // false raises it without leaving it always on top.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            } ));
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            } ));
        }

        /// <summary>
        /// Stops and drops the auto-stop timer if one is set; calling it again does nothing.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (this.automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            MeasureHelper.Window_Minimize(typeScreen);
        }

        /// <summary>
        /// Set by Analize as π divided by the turn time: a 2.0 s turn gives 1.5708. When both turn
        /// times are equal, the division gives infinity rather than throwing.
        /// </summary>
        public double AngularVelocity { get; private set; }

        /// <summary>
        /// Angular velocity divided by the turn time again: 1.5708 over 2.0 s gives 0.7854.
        /// </summary>
        public double AngularAceleration { get; private set; }

        /// <summary>
        /// The Z component of the tracking area, truncated and divided by 100: 1234.7 becomes 1234,
        /// then 12.34.
        /// </summary>
        public double Area_m2 { get; private set; }

        public long initTurning_frame { get; private set; }

        public TimeSpan initTurning_timeSpan { get; private set; }

        public long endTurning_frame { get; private set; }

        public TimeSpan endTurning_timeSpan { get; private set; }

        /// <summary>
        /// Reads the recorded body file for screen 1 or 2. A first pass over the saved frame range
        /// finds the turn's start and end, and a second pass feeds the frames between them into a
        /// Traking instance. It then derives velocity, acceleration and area, writes the score
        /// file, and marks the window as analyzed.
        /// </summary>
        private void Analize()
        {
            // Cleared first, so a failure later in the method reads as "no turn found" to
            // WriteInfo_Thread and RecordMaxScore.
            initTurning_timeSpan = TimeSpan.Zero;
            endTurning_timeSpan = TimeSpan.Zero;

            byte file_version = 3;

            FileStream fStreamBody = null;

            //各ファイルシーク用データ位置
            List<long> searchDataPosition_OfBody = new List<long>();

            short bodyID = 0;

            string currPlayMoviePath;
            long startFrame;
            long endFrame;

            if (typeScreen == 1)
            {
                currPlayMoviePath = WorkSpace.workSpace_playerControl1.FileName;
            }
            else if (typeScreen == 2)
            {
                currPlayMoviePath = WorkSpace.workSpace_playerControl2.FileName;
            }
            else
            {
                return;
            }

            try
            {
                long memoryStramPosition = 0;

                long fileTime = 0;
                TimeSpan relativeTime = TimeSpan.Zero;

                Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
                ushort bodyCount = 0;

                List<IReadOnlyDictionary<JointType, Joint>> jp3m = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> leftHandState = new List<HandState>();
                List<HandState> rightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jpo = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                SpheresList sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Needs at least 21 characters after the last backslash; otherwise the exception
                // is logged below, and the turn times stay zero.
                string movieFileName = currPlayMoviePath.Substring(currPlayMoviePath.LastIndexOf('\\') + 1, 21);
                string bodyFileName = "";

                //ボディファイルパス
                bodyFileName = Path.Combine(currPlayMoviePath, "Kinect-Body-" + movieFileName + ".kb");

                //ボディファイルを開いて、各ジョイント座標を取得
                long startPos = BodyFile.PlayFileGeneric_Open(bodyFileName, ref fStreamBody, ref searchDataPosition_OfBody, ref file_version);

                FileStateSave fsData_ReadAfter = new FileStateSave(currPlayMoviePath + "\\FileState.info");
                // Same range rule as the export: a saved range is used when both ends are
                // non-negative; otherwise the range runs from 0 to the value the open call
                // returned.
                if (fsData_ReadAfter.fileStateInfo.Start_Frame >= 0 && fsData_ReadAfter.fileStateInfo.End_Frame >= 0)
                {
                    startFrame = fsData_ReadAfter.fileStateInfo.Start_Frame;
                    endFrame = fsData_ReadAfter.fileStateInfo.End_Frame;
                }
                else
                {
                    startFrame = 0;
                    endFrame = startPos;
                }

                // If no still frame is ever seen, both the start and the end stay at startFrame
                // with zero times.
                this.initTurning_frame = startFrame;
                this.initTurning_timeSpan = TimeSpan.Zero;

                Vector3 prev_spineBasePos = new Vector3();

                this.endTurning_frame = startFrame;
                this.endTurning_timeSpan = TimeSpan.Zero;

                bool isRotationBegin = false;
                bool ended = false;

                // First pass: the same start and end rules as UpdateInfo, but it records frame
                // numbers and the frames' relative times.
                for (long i2 = startFrame; i2 <= endFrame; i2 += 1L)
                {
                    if (i2 < searchDataPosition_OfBody.Count && i2 >= 0L)
                    {
                        //Body読み込み
                        fStreamBody.Seek(searchDataPosition_OfBody[(int)i2], SeekOrigin.Begin);

                        BodyFile.PlayFileGeneric_GetFrame(file_version, fStreamBody, ref memoryStramPosition, ref fileTime, ref relativeTime, ref floorClipPlane, ref bodyCount, jp3m, leftHandState, rightHandState, jpo);



                        if (jp3m.Count >= 1)
                        {
                            bodyID = KinectDrive.CalculateBodyID(typeScreen, jp3m);

                            MeasureHelper.Charge_NewJointsValues(ref sphereList, floorClipPlane, jp3m, leftHandState, rightHandState, bodyID);

                            if (bodyCount > 0)
                            {
                                double angle_flex = sphereList.DrawCompareBonesOnPlane(3, 0, -1, 4, 8, 0.0f, 0.0f, 0, 0, true, false, false);

                                //最初のフレームと現在のフレームのスピンベースから前後どちらに回転しているか取得
                                Vector3 spineBasePos = sphereList.GetPositionSphere((int)JointType.SpineBase);

                                //開始と終了フレームを確実に取得
                                if (Math.Abs(angle_flex) < 5 && !isRotationBegin)
                                {
                                    // Updated on every still frame until rotation begins, so the
                                    // start ends up as the last still frame before the turn.
                                    this.initTurning_frame = i2;
                                    this.initTurning_timeSpan = relativeTime;
                                    prev_spineBasePos = spineBasePos;
                                }
                                else if (Math.Abs(angle_flex) > 40)
                                {
                                    isRotationBegin = true;
                                }

                                if (isRotationBegin && !ended)
                                {
                                    // Only the first qualifying frame is kept, because ended
                                    // blocks any later update.
                                    if (spineBasePos.Z >= prev_spineBasePos.Z)
                                    {
                                        this.endTurning_frame = i2;
                                        this.endTurning_timeSpan = relativeTime;
                                        ended = true;
                                    }
                                }
                            }
                        }
                    }
                }

                Traking tracking = new Traking(25);

                // Second pass: only frames from the turn start to the turn end, inclusive, are
                // re-read to collect tracking points.
                for (long i2 = this.initTurning_frame; i2 <= this.endTurning_frame; i2 += 1L)
                {
                    if (i2 < searchDataPosition_OfBody.Count && i2 >= 0L)
                    {
                        //Body読み込み
                        fStreamBody.Seek(searchDataPosition_OfBody[(int)i2], SeekOrigin.Begin);

                        BodyFile.PlayFileGeneric_GetFrame(file_version, fStreamBody, ref memoryStramPosition, ref fileTime, ref relativeTime, ref floorClipPlane, ref bodyCount, jp3m, leftHandState, rightHandState, jpo);


                        if (jp3m.Count >= 1)
                        {
                            bodyID = KinectDrive.CalculateBodyID(typeScreen, jp3m);

                            MeasureHelper.Charge_NewJointsValues(ref sphereList, floorClipPlane, jp3m, leftHandState, rightHandState, bodyID);

                            if (bodyCount > 0)
                            {
                                // The tracking mode is set before GetTrakingPoints fills the three
                                // lists for this frame. The same lists then go to OpenTK_Body and
                                // to the area accumulator.
                                sphereList.changeTraking(0);

                                List<Vector3> trackingPosition = new List<Vector3>();
                                List<int> trackingID = new List<int>();
                                List<bool> isInferred = new List<bool>();

                                sphereList.GetTrakingPoints(trackingPosition, trackingID, isInferred);

                                OpenTK_Body.Charge_NewTrackingValues(typeScreen, trackingPosition, trackingID, isInferred);

                                tracking.Add(trackingPosition, trackingID, isInferred);
                            }
                        }
                    }
                }

                //角速度 = 180°*pi/180() / 時間 (s)
                this.AngularVelocity = Math.PI / (this.endTurning_timeSpan - this.initTurning_timeSpan).TotalSeconds;
                //角加速度 = 角速度 / 時間 (s)
                this.AngularAceleration = this.AngularVelocity / (this.endTurning_timeSpan - this.initTurning_timeSpan).TotalSeconds;

                // 面積(m^2)
                this.Area_m2 = (Math.Truncate(tracking.CalculateAreaOnBasicPlane(0)[(int)SpheresList.TypeOfAxes.Z]) / 100);
            }
            catch (Exception ex)
            {
                // Exceptions are logged at Debug level and not rethrown; the properties keep
                // whatever values were set before the failure.
                LogOut.WriteLine(ex.Message.ToString() + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                if (fStreamBody != null)
                {
                    fStreamBody.Close();
                }
            }

            try
            {
                // The score file is written, or deleted, even when analysis failed; any exception
                // from that step is swallowed.
                if (currPlayMoviePath != "")
                {
                    RecordMaxScore(currPlayMoviePath);
                }
            }
            catch { }

            // Set once the screen check has passed, whether or not the analysis succeeded.
            this.IsAnalized = true;
        }
    }
}
