/*
 * A measurement window that follows the SpineBase joint. For the live screen (typeScreen 0), the
 * constructor switches on SpineBase tracking in the 3D view that is not playing, and UpdateInfo
 * latches AutoStop once a course recording is active. For playback screens, the constructor calls
 * RecordMaxScore, which calls GetAllInfo. GetAllInfo reads the recorded body file frame by frame
 * within the trim range, keeps the start and end times and the SpineBase X/Z extent, and passes
 * trail points to OpenTK_Body. Closing the window clears the MeasureHelper slot for its screen
 * type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Threading;
using OpenTK;
using Microsoft.Kinect;
using OpenTK.Graphics.OpenGL;
using DRABEVEL.CourseResult;

namespace DRABEVEL.Measure
{
    public partial class 腰回し : Window, MeasureControl
    {
        /// <summary>
        /// The extremes start at ±1000, so the first tracked SpineBase position replaces them. If
        /// no frame has a body, they keep these starting values.
        /// </summary>
        public float MaxZ { get; private set; } = -1000;
        public float MinZ { get; private set; } = 1000;
        public float MaxX { get; private set; } = -1000;
        public float MinX { get; private set; } = 1000;

        private MeasureControlType measureType;
        public MeasureControlType MeasureType { get { return measureType; } }
        public bool IsMovable { get; set; }
        private bool isAnalized;
        public bool IsAnalized { get { return isAnalized; } }
        /// <summary>
        /// isAutoStop is the constructor option; AutoStop below is the latch that UpdateInfo sets
        /// when that option holds.
        /// </summary>
        private bool isAutoStop = true, updateInfo = true;
        private TimeSpan startTime;
        public TimeSpan StartTime { get { return startTime; } }
        private TimeSpan endTime;
        public TimeSpan EndTime { get { return endTime; } }
        private long maxAngleFrame;
        public long MaxAngleFrame { get { return maxAngleFrame; } }
        private byte typeScreen;//0-Live 1-Play1 2-Play2
        private string title;
        private string windowsTitle;
        private bool AutoStop = false;
        /// <summary>
        /// Recording folder chosen in GetAllInfo from the player control that matches typeScreen.
        /// </summary>
        private string openFileName = "";
        /// <summary>
        /// Inclusive frame range read by GetAllInfo, taken from FileState.info or from the whole
        /// file.
        /// </summary>
        private long init_frame;
        private long end_Frame;

        public 腰回し(string title, byte typeScreen, bool isAutoStop)
        {
            InitializeComponent();
            this.title = title;
            this.typeScreen = typeScreen;
            this.isAutoStop = isAutoStop;
            switch (typeScreen)
            {
                // Live screen: when view 1 is playing, tracking goes to view 2; otherwise it goes
                // to view 1.
                case 0:
                    windowsTitle = "LIVE " + title;
                    if (WorkSpace.state_view1 == WorkSpace.State.PLAY)
                    {
                        WorkSpace.workSpace_view2_3D.AddTraking("SpineBase");
                    }
                    else
                    {
                        WorkSpace.workSpace_view1_3D.AddTraking("SpineBase");
                    }
                    break;
                case 1:
                    windowsTitle = WorkSpace.playFileName1 + " " + title;
                    isAnalized = true;
                    break;
                case 2:
                    windowsTitle = WorkSpace.playFileName2 + " " + title;
                    break;
            }
            // Playback screens read the whole recording here, in the constructor, before the
            // window is shown.
            if (typeScreen != 0)
            {
                RecordMaxScore(WorkSpace.workSpace_playerControl1.FileName);
                isAnalized = true;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging the window is allowed only when IsMovable is set.
            if (this.IsMovable)
                this.DragMove();
        }

        //ユーザーが再生位置スライダを操作したときにデータ表示を更新する必要がある
        public void ForceUpdateFlag() { updateInfo = true; }

        public void UpdateInfo(SpheresList sphereList)
        {
            // When the flag is set, the display is refreshed and the flag stays set. When it is
            // clear, this call skips the refresh and sets the flag again, so the next call
            // refreshes.
            if (updateInfo)
            {
                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }
            if (!AutoStop)
            {
                // Latches AutoStop only on the live screen, while a course is running and view 2
                // is recording, and only if the isAutoStop option was given.
                if (typeScreen == 0 && CourseExecuteHelper.courseExecuteActive && WorkSpace.state_view2 == WorkSpace.State.RECORDING)
                {
                    //タイマーの自動終了待ち状態
                    if (isAutoStop)
                    {
                        AutoStop = true;
                    }
                }
            }
        }
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {

        }
        private void WriteInfo_Thread()
        {
        }

        public void _2D_Paint(DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears only the MeasureHelper slot that belongs to this window's screen type.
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
            //停止中に閉じさせたりしたとき用
            WorkSpace.liveComment = "";
        }

        /// <summary>
        /// For the live screen, passes an empty joint name to the same 3D view the constructor
        /// chose. For playback screens, it rereads the recording through GetAllInfo.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            //開始frameと終了frameを取り出していく
            if (typeScreen == 0)
            {
                //ライブの場合分け
                if (WorkSpace.state_view1 == WorkSpace.State.PLAY)
                {
                    WorkSpace.workSpace_view2_3D.AddTraking("");
                }
                else
                {
                    WorkSpace.workSpace_view1_3D.AddTraking("");
                }
            }
            else
            {
                GetAllInfo();
            }
        }

        /// <summary>
        /// Reads every frame in the trim range and, for each one, takes the tracked body's
        /// SpineBase to update the extent and the tracking trail.
        /// </summary>
        private void GetAllInfo()
        {
            // Initial format version. It is passed by ref to the open call, which may change it
            // before the frames are decoded.
            byte version = 3;
            FileStream playbackStream = null;
            List<long> frameToFilePosList = new List<long>();

            List<long> rgbList = new List<long>();

            short playBodyId = 0;

            // Only screens 1 and 2 have a recording; any other typeScreen returns without reading.
            if (typeScreen == 1)
            {
                openFileName = WorkSpace.workSpace_playerControl1.FileName;
            }
            else if (typeScreen == 2)
            {
                openFileName = WorkSpace.workSpace_playerControl2.FileName;
            }
            else
            {
                return;
            }

            try
            {
                long infoRGBposition = 0;
                long infoDepthposition = 0;
                TimeSpan frameTime_Span = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 playerBodyFloorRad = new Microsoft.Kinect.Vector4();
                UInt16 validBodyCount = 0;
                List<IReadOnlyDictionary<JointType, Joint>> bodyJointsDictionaries = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> bodyLeftHandState = new List<HandState>();
                List<HandState> bodyRightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> bodyJointsOrientationsDictionaries = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                SpheresList mySpheresList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Takes the 21 characters after the last backslash as the base file name. A
                // shorter tail throws ArgumentOutOfRangeException, which leaves this method
                // because the try has only a finally.
                string targetFileName = openFileName.Substring(openFileName.LastIndexOf('\\') + 1, 21);
                string filePath = "";

                filePath = Path.Combine(openFileName, "Kinect-Body-" + targetFileName + ".kb");

                long totalFrameCount = BodyFile.PlayFileGeneric_Open(filePath, ref playbackStream,
                    ref frameToFilePosList, ref version);

                #region FileStateを書き出してtrimを書き出し

                // The trim range is used only when both stored frames are non-negative; otherwise
                // the whole file is read.
                FileStateSave fileStateSave = new FileStateSave(openFileName + "\\FileState.info");

                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    init_frame = fileStateSave.fileStateInfo.Start_Frame;
                    end_Frame = fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    init_frame = 0;
                    // totalFrameCount is, despite its name, the last frame index: the open call
                    // returns the position list's Count - 1, one entry per frame. The loop runs up
                    // to and including it, so it reaches the last frame and endTime is set there.
                    end_Frame = totalFrameCount;
                }

                // Both ends are inclusive. Frames with no stored position are skipped by the guard
                // below.
                for (long frame = init_frame; frame <= end_Frame; frame++)
                {
                    //指定したフレームに期待したファイル上の位置に移動
                    if (frame >= frameToFilePosList.Count || frame < 0) continue;

                    // Moves to the byte offset of this frame so that GetFrame reads it.
                    playbackStream.Seek(frameToFilePosList[(int)frame], System.IO.SeekOrigin.Begin);

                    // Fills the ref values and the body lists for this frame.
                    BodyFile.PlayFileGeneric_GetFrame(version, playbackStream, ref infoRGBposition, ref infoDepthposition,
                        ref frameTime_Span, ref playerBodyFloorRad, ref validBodyCount, bodyJointsDictionaries,
                            bodyLeftHandState, bodyRightHandState, bodyJointsOrientationsDictionaries);

                    // Times are taken before the empty-body check, so frames with no bodies still
                    // set them. When init_frame equals end_Frame, only startTime is set.
                    if(frame == init_frame)
                    {
                        startTime = frameTime_Span;
                    }else if(frame == end_Frame)
                    {
                        endTime = frameTime_Span;
                    }

                    // Frames without any body data stop here, after their time has been recorded.
                    if (bodyJointsDictionaries.Count < 1) continue;

                    // Picks which body to follow for this screen type, then loads its joints into
                    // mySpheresList.
                    playBodyId = KinectDrive.CalculateBodyID(typeScreen, bodyJointsDictionaries);

                    MeasureHelper.Charge_NewJointsValues(ref mySpheresList, playerBodyFloorRad, bodyJointsDictionaries, bodyLeftHandState,
                        bodyRightHandState, playBodyId);

                    if (validBodyCount > 0)
                    {
                        // Widens the X/Z extent; e.g. Z values 2.1, 1.8 and 2.4 leave MinZ 1.8 and
                        // MaxZ 2.4.
                        Vector3 pos = mySpheresList.GetPositionSphere((int)JointType.SpineBase);
                        if (pos.Z < MinZ)
                        {
                            MinZ = pos.Z;
                        }
                        if (pos.X < MinX)
                        {
                            MinX = pos.X;
                        }
                        if (pos.Z > MaxZ)
                        {
                            MaxZ = pos.Z;
                        }
                        if (pos.X > MaxX)
                        {
                            MaxX = pos.X;
                        }
                        //軌跡を記録する関節を選択
                        mySpheresList.changeTraking((int)JointType.SpineBase);
                        //ファイルから取得した軌跡ポイントをブラシに追加
                        List<Vector3> myPointList = new List<Vector3>();
                        List<int> myJointCodeList = new List<int>();
                        List<bool> myIsTrakingList = new List<bool>();

                        // Gathers the tracked points, joint codes and tracking flags gathered so
                        // far and sends them to OpenTK_Body for this screen.
                        mySpheresList.GetTrakingPoints(myPointList, myJointCodeList, myIsTrakingList);

                        OpenTK_Body.Charge_NewTrackingValues(typeScreen, myPointList, myJointCodeList, myIsTrakingList);
                    }
                }

                #endregion
            }
            finally
            {
                // The stream is closed even when reading throws; the exception itself still
                // reaches the constructor.
                if (playbackStream != null)
                    playbackStream.Close();
            }
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Synchronously brings the main window to the front: setting Topmost on and then off
        /// raises it above other windows without leaving it pinned, and then focus is moved to it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Window複数起動対応
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));
        }

        /// <summary>
        /// Same raise-and-focus of the main window after a mouse button is released over this
        /// window.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            //Window複数起動対応
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        public void CancelAutoStopTime()
        {
        }
    }
}
