/*
 * A measurement window that tracks rotation of one leg and a trunk angle. The leg value comes from
 * the SpineMid–knee–ankle bone comparison for the chosen side and is split into an external and an
 * internal value; the trunk value is the SpineMid–SpineBase Euler angle. Angles arrive either from
 * Paint on each rendered frame or from UpdateInfo when no Paint has run since its last call. Both
 * store the current values in fields and hand them to WriteInfo_Thread, which folds them into
 * running maximum and minimum fields and pushes all nine numbers to the text blocks. The same
 * calculation runs again over a recorded frame range for CSV export, and the maximum rotations can
 * be written as a score file. typeScreen selects live view (0) or one of two playback views (1,
 * 2).
 */
using DRABEVEL.Component;
using DRABEVEL.CourseResult;
using Microsoft.Kinect;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Color = System.Windows.Media.Color;
using DockStyle = System.Windows.Forms.DockStyle;
using DragEventArgs = System.Windows.DragEventArgs;
using FontFamily = System.Windows.Media.FontFamily;
using Message = System.Windows.Forms.Message;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using NumericUpDown = System.Windows.Forms.NumericUpDown;
using PixelFormat = System.Windows.Media.PixelFormat;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using Timer = System.Windows.Forms.Timer;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 腰関節外旋・内旋.xaml の相互作用ロジック
    /// </summary>
    public partial class 腰関節外旋_内旋 : Window, MeasureControl
    {
        /// <summary>
        /// Only ever read here. With this value UpdateInfo computes angles, and the CSV export
        /// writes angle columns instead of frame-only rows.
        /// </summary>
        private MeasureControlType measureType = MeasureControlType.ANGLE_Y_10;
        public MeasureControlType MeasureType
        {
            get { return measureType; }

        }

        /// <summary>
        /// When true, a left-button press on the window starts a drag move; when false, the press
        /// does nothing here.
        /// </summary>
        public bool IsMovable { get; set; }
        /// <summary>
        /// 現在のウインドウタイトル
        /// </summary>
        private string windowsTitle;
        /// <summary>
        /// The setter stores the value and then updates txtTitle through its dispatcher, so it can
        /// be called from a non-UI thread. The field is also what the CSV export puts into its
        /// default file name.
        /// </summary>
        public string WindowsTitle
        {
            get
            {
                return windowsTitle;
            }
            set
            {
                windowsTitle = value;
                txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    txtTitle.Text = windowsTitle;

                }));
            }
        }

        /// <summary>
        /// 0 is live and 1 and 2 are the playback views. It is set once in the constructor and
        /// chooses the title, the CSV source, the minimize call and the MeasureHelper slot cleared
        /// on close.
        /// </summary>
        private byte typeScreen = 0;
        private Side side = Side.Left;

        private string title = "";

        /// <summary>
        /// Running maxima. They start at 0 and Reset sets them back to 0, so a maximum never goes
        /// below 0 even when every sample is negative; for example, trunk angles -5 and -3 leave
        /// coronalSpine_Max at 0.
        /// </summary>
        private double externalRotation_Max = 0.0;
        private double interanlRotation_Max = 0.0;
        private double coronalSpine_Max = 0.0;

        /// <summary>
        /// Running minima, shown in the txtDataN_Initial boxes. The first sample after construction
        /// or reset overwrites them before any comparison is made.
        /// </summary>
        private double externalRotation_Min = 0.0;
        private double interanlRotation_Min = 0.0;
        private double coronalSpine_Min = 0.0;

        /// <summary>
        /// Latest values. After each calculation at most one of externalRotation and
        /// interanlRotation is non-zero, because the signed bone angle is split by its sign.
        /// </summary>
        private double externalRotation = 0.0;
        private double interanlRotation = 0.0;
        private double coronalSpine = 0.0;

        /// <summary>
        /// In this class it is only stopped and cleared, by CancelAutoStopTime.
        /// </summary>
        private DispatcherTimer automaticStop_Timer = null;

        /// <summary>
        /// True until WriteInfo_Thread folds in the first sample. Reset sets it back so the minima
        /// restart from the next sample.
        /// </summary>
        private bool initial = true;

        /// <summary>
        /// Cleared after each Paint and re-armed by UpdateInfo or ForceUpdateFlag, so UpdateInfo
        /// skips a calculation that Paint has just done.
        /// </summary>
        private bool updateInfo = true;
        /// <summary>
        /// 腰関節外旋_内旋
        /// </summary>
        /// <param name="title">計測メニュー名</param>
        /// <param name="side">左右</param>
        public 腰関節外旋_内旋(string title, Side side, byte typeScreen)
        {
            InitializeComponent();
            this.title = title;
            this.side = side;
            this.typeScreen = typeScreen;
            // The title prefix depends on the source: live gets "LIVE", and playback views get the
            // matching playback file name.
            switch (typeScreen)
            {
                case 0:
                    txtTitle.Text = "LIVE " + title;
                    // The export reads a recorded body file and returns at once for typeScreen 0,
                    // so the button is disabled in live view. Close is also disabled while a
                    // course run is active.
                    btnCSV.IsEnabled = false;

                    if (CourseExecuteHelper.courseExecuteActive)
                    {
                        btnClose.IsEnabled = false;
                    }
                    break;
                case 1:
                    txtTitle.Text = WorkSpace.playFileName1 + " " + title;
                    break;
                case 2:
                    txtTitle.Text = WorkSpace.playFileName2 + " " + title;
                    break;

                default:
                    break;
            }
            // Keeps the backing field in step with the text set above without going through the
            // dispatcher in the setter.
            windowsTitle = txtTitle.Text;
            // viewData1 and viewData2 gate line drawing in Paint. viewData3 is passed to the trunk
            // angle call in Paint and starts inactive.
            viewData1.Active = true;
            viewData2.Active = true;
            viewData3.Active = false;
        }

        /// <summary>
        /// Makes the next UpdateInfo compute even if Paint has run since its last call.
        /// </summary>
        public void ForceUpdateFlag() { updateInfo = true; }
        /// <summary>
        /// 情報のアップデート
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            // Example: for the sequence Paint, UpdateInfo, UpdateInfo, the first UpdateInfo finds
            // the flag false, sets it true and does nothing, and the second one computes. If a
            // Paint falls between every pair of UpdateInfo calls, UpdateInfo never computes.
            if (updateInfo)
            {
                double information = 0.0;
                float angleX = 0f;
                float angleY = 0f;

                // With no view to draw into, fixed zero rotation and resolution are passed. The
                // argument that Paint fills with drawLine is false here.
                int resolution_w = 0;
                int resolution_h = 0;

                if (measureType == MeasureControlType.ANGLE_Y_10)
                {
                    // 外旋/内旋/冠状軸脊柱
                    if (side == Side.Right)
                    {
                        // The right side passes true in the argument after kagami and the left
                        // side passes false. Any other Side leaves information at 0, which then
                        // counts as zero internal rotation.
                        information = sphereList.DrawCompareBonesOnPlane((int)JointType.SpineMid, -1, -1, (int)JointType.KneeRight, (int)JointType.AnkleRight, angleX, angleY, resolution_w, resolution_h, true,  true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                    }
                    else if(side == Side.Left)
                    {
                        information = sphereList.DrawCompareBonesOnPlane((int)JointType.SpineMid, -1, -1, (int)JointType.KneeLeft, (int)JointType.AnkleLeft, angleX, angleY, resolution_w, resolution_h, true, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                    }

                    // A positive signed angle is external rotation; anything else is internal
                    // rotation, stored as a positive number. Information 25 gives external 25 and
                    // internal 0, -12 gives external 0 and internal 12, and 0 gives 0 for both.
                    if (information > 0.0)
                    {
                        externalRotation = information;
                        interanlRotation = 0.0;
                    }
                    else
                    {
                        interanlRotation = -information;
                        externalRotation = 0.0;
                    }

                    // The trunk angle is element 0 of the Euler angles of the SpineMid–SpineBase
                    // segment.
                    coronalSpine = sphereList.GetEulerAngle2((int)JointType.SpineMid, (int)JointType.SpineBase, angleX, angleY, resolution_w, resolution_h, true, false, false, true, false, false, false, false)[0];
                }
                // This runs on a new thread, so the min/max fields and the text boxes may be
                // updated after this method returns.
                WriteInfo_Thread();
            }
            else
            {
                // Re-arms the flag, so the next call computes unless another Paint clears it
                // first.
                updateInfo = true;
            }
        }

        /// <summary>
        /// Computes the same angles as UpdateInfo, but passes the caller's view rotation,
        /// resolution and kagami to the sphere list calls. Afterwards it clears updateInfo so the
        /// following UpdateInfo call does not repeat the work.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            double information = 0.0;
            
            bool drawLine = false;
            // && binds tighter than ||, so this reads as (panel 1 active and no internal rotation)
            // or (panel 2 active and no external rotation), using the previous frame's values.
            // With both panels active, as the constructor sets them, one of the two rotations is
            // always 0, so drawLine is true.
            if (viewData1.Active == true && interanlRotation <= 0.0 || viewData2.Active == true && externalRotation <= 0)
            {
                drawLine = true;
            }

            if (side == Side.Right)
            {
                information = sphereList.DrawCompareBonesOnPlane((int)JointType.SpineMid, -1, -1, (int)JointType.KneeRight, (int)JointType.AnkleRight, angleX, angleY, resolution_w, resolution_h, kagami,  true, drawLine, SpheresList.TypeOfAngleDivision._180, false, false);
            }
            else if (side == Side.Left)
            {
                information = sphereList.DrawCompareBonesOnPlane((int)JointType.SpineMid, -1, -1, (int)JointType.KneeLeft, (int)JointType.AnkleLeft, angleX, angleY, resolution_w, resolution_h, kagami, false, drawLine, SpheresList.TypeOfAngleDivision._180, false, false);
            }

            // Same sign split as in UpdateInfo: zero counts as internal rotation with value 0.
            if (information > 0.0)
            {
                externalRotation = information;
                interanlRotation = 0.0;
            }
            else
            {
                interanlRotation = -information;
                externalRotation = 0.0;
            }

            // Unlike UpdateInfo, this passes kagami and viewData3.Active, so the third panel's
            // state reaches the trunk angle call.
            coronalSpine = sphereList.GetEulerAngle2((int)JointType.SpineMid, (int)JointType.SpineBase, angleX, angleY, resolution_w, resolution_h, true, false, false, kagami, false, viewData3.Active, false, false)[0];

            WriteInfo_Thread();

            // Tells the next UpdateInfo call to skip.
            updateInfo = false;
        }

        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {

        }
        private void WriteInfo_Thread()
        {
            // Each call starts a new thread. The thread reads the shared value fields when it
            // runs, not when it was started, and several of these threads may run at once when
            // frames come quickly.
            System.Threading.Thread backgroundThread = new System.Threading.Thread(() =>
            {
                // Seeds the minima from the first sample. Without this they would stay at 0,
                // because the rotation values are not below 0.
                if (initial)
                {
                    initial = false;
                    externalRotation_Min = externalRotation;
                    interanlRotation_Min = interanlRotation;
                    coronalSpine_Min = coronalSpine;
                } 
                // Example for external rotation samples 10, 30 and 20: the maximum goes 10, 30, 30
                // and the minimum stays 10 for all three.
                if (externalRotation_Max < externalRotation)
                {
                    externalRotation_Max = externalRotation;
                }
                if (interanlRotation_Max < interanlRotation)
                {
                    interanlRotation_Max = interanlRotation;
                }
                if (coronalSpine_Max < coronalSpine)
                {
                    coronalSpine_Max = coronalSpine;
                }

                if (externalRotation_Min > externalRotation)
                {
                    externalRotation_Min = externalRotation;
                }
                if (interanlRotation_Min > interanlRotation)
                {
                    interanlRotation_Min = interanlRotation;
                }
                if (coronalSpine_Min > coronalSpine)
                {
                    coronalSpine_Min = coronalSpine;
                }
                // The text boxes belong to the UI thread, so the writes go through the window
                // dispatcher. Values are shown rounded to whole degrees with "N0".
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // The current external value is written on every frame, including 0.
                    if (externalRotation >= 0.0)
                    {
                        txtData1_Now.Text = externalRotation.ToString("N0") + "°";
                    }
                    txtData2_Now.Text = interanlRotation.ToString("N0") + "°";
                    txtData3_Now.Text = coronalSpine.ToString("N0") + "°";
                    
                    txtData1_Max.Text = externalRotation_Max.ToString("N0") + "°";
                    txtData2_Max.Text = interanlRotation_Max.ToString("N0") + "°";
                    txtData3_Max.Text = coronalSpine_Max.ToString("N0") + "°";

                    txtData1_Initial.Text = externalRotation_Min.ToString("N0") + "°";
                    txtData2_Initial.Text = interanlRotation_Min.ToString("N0") + "°";
                    txtData3_Initial.Text = coronalSpine_Min.ToString("N0") + "°";
                }));
            });
            backgroundThread.Start();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the MeasureHelper reference that matches this window's source, as given by
            // typeScreen.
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

                default:
                    break;
            }

            // Also clears the shared live comment text on every close, whatever the source.
            WorkSpace.liveComment = "";
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMovable)
            {
                DragMove();
            }
        }

        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            _2DTextDisplay_ClipBoardManage clipBoard = new _2DTextDisplay_ClipBoardManage();

            // Builds three blocks: current, maximum and minimum. Each has a localized heading, a
            // full-width space and a colon, then the three angles on indented lines rounded to
            // whole degrees.
            clipBoard.Add(Application.Current.TryFindResource("MeasureControl_Current").ToString() + "\u3000：" + Environment.NewLine
                + "    " + Application.Current.TryFindResource("MeasureControl_HipJointExternalRotation").ToString() + externalRotation.ToString("N0") + "°" + Environment.NewLine
                + "    " + Application.Current.TryFindResource("MeasureControl_HipJointInternalRotation").ToString() + interanlRotation.ToString("N0") + "°" + Environment.NewLine
                + "    " + Application.Current.TryFindResource("MeasureControl_BodyTrunk_Front").ToString() + coronalSpine.ToString("N0") + "°");

            clipBoard.Add(Application.Current.TryFindResource("MeasureControl_Maximum").ToString() + "\u3000：" + Environment.NewLine
                + "    " + Application.Current.TryFindResource("MeasureControl_HipJointExternalRotation").ToString() + externalRotation_Max.ToString("N0") + "°" + Environment.NewLine
                + "    " + Application.Current.TryFindResource("MeasureControl_HipJointInternalRotation").ToString() + interanlRotation_Max.ToString("N0") + "°" + Environment.NewLine
                + "    " + Application.Current.TryFindResource("MeasureControl_BodyTrunk_Front").ToString() + coronalSpine_Max.ToString("N0") + "°");

            clipBoard.Add(Application.Current.TryFindResource("MeasureControl_Minimum").ToString() + "\u3000：" + Environment.NewLine
                + "    " + Application.Current.TryFindResource("MeasureControl_HipJointExternalRotation").ToString() + externalRotation_Min.ToString("N0") + "°" + Environment.NewLine
                + "    " + Application.Current.TryFindResource("MeasureControl_HipJointInternalRotation").ToString() + interanlRotation_Min.ToString("N0") + "°" + Environment.NewLine
                + "    " + Application.Current.TryFindResource("MeasureControl_BodyTrunk_Front").ToString() + coronalSpine_Min.ToString("N0") + "°");

            clipBoard.CopyToclipBoard = true;
            clipBoard.Flush();

            // Setting Topmost to true and back to false brings the main window to the front
            // without leaving it on top, and focus then returns to it. The reset, export, load and
            // mouse-up handlers use the same sequence.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// 最大値、最小値をリセット
        /// </summary>
        public void Reset()
        {
            // Marshals to this window's dispatcher because the click handler writes to text boxes.
            // The handler ignores its sender and event arguments, so nulls are passed.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                btnReset_Click(null, null);
            }));
        }
        /// <summary>
        /// 最大値、最小値をリセット
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // The maxima go back to 0, the minima take the current values, and then the current
            // values go to 0. Because initial is set to true, the next WriteInfo_Thread replaces
            // those minima with the next sample anyway.
            externalRotation_Max = 0.0;
            interanlRotation_Max = 0.0;
            coronalSpine_Max = 0.0;

            externalRotation_Min = externalRotation;
            interanlRotation_Min = interanlRotation;
            coronalSpine_Min = coronalSpine;

            externalRotation = 0.0;
            interanlRotation = 0.0;
            coronalSpine = 0.0;

            initial = true;

            // "ー" is the placeholder shown until the next sample arrives. The CSV export uses the
            // same mark for frames without a value.
            txtData1_Initial.Text = "ー";
            txtData1_Max.Text = "ー";
            txtData1_Now.Text = "ー";

            txtData2_Initial.Text = "ー";
            txtData2_Max.Text = "ー";
            txtData2_Now.Text = "ー";

            txtData3_Initial.Text = "ー";
            txtData3_Max.Text = "ー";
            txtData3_Now.Text = "ー";

            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Exports per-frame angles for the startFrame..endFrame range of the matching player to a
        /// CSV file the user chooses. Every frame is recomputed from the recorded body file rather
        /// than taken from the values seen on screen.
        /// </summary>
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            // Passed by ref to the open call. Whatever value it holds afterwards goes to every
            // frame read.
            byte fileVersion = 3;
            string playFolder = "";
            FileStream bodyStream = null;
            List<long> frameOffsets = new List<long>();
            CsvFileWriter writer = null;
            short bodyId = 0;
            string csvPath = "";

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "CSV File|*.csv";
            saveFileDialog.Title = "Save a CSV File";
            // An empty remembered value means nothing has been exported yet, so the documents
            // folder from settings is used instead.
            if (MeasureHelper.beforeSelectedFolder == "")
            {
                saveFileDialog.InitialDirectory = HpgSettings.HpgDocFolder;
            }
            else
            {
                saveFileDialog.InitialDirectory = MeasureHelper.beforeSelectedFolder;
            }

            SpheresList markerSpheresList = null;
            long startFrame = 0;
            long endFrame = 0;

            // Only playback views export; typeScreen 0 returns before any dialog opens.
            if (typeScreen == 1)
            {
                startFrame = (long)WorkSpace.workSpace_playerControl1.startFrame;
                endFrame = (long)WorkSpace.workSpace_playerControl1.endFrame;
                playFolder = WorkSpace.workSpace_playerControl1.FileName;
                bodyId = MainWindow.ActiveBody1;
                if (measureType == MeasureControlType.MARKER)
                {
                    markerSpheresList = OpenTK_Body.GetCopyOfMarkerSpheresList(1);
                }
            }
            else if (typeScreen == 2)
            {
                startFrame = (long)WorkSpace.workSpace_playerControl2.startFrame;
                endFrame = (long)WorkSpace.workSpace_playerControl2.endFrame;
                playFolder = WorkSpace.workSpace_playerControl2.FileName;
                bodyId = MainWindow.ActiveBody2;
                if (measureType == MeasureControlType.MARKER)
                {
                    markerSpheresList = OpenTK_Body.GetCopyOfMarkerSpheresList(2);
                }
            }
            else
            {
                return;
            }

            // The default name is built from the patient code, the window title and the frame
            // range; for example, start 100 and end 250 give a name ending in "-100-250.csv".
            saveFileDialog.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + startFrame.ToString() + "-" + endFrame.ToString() + ".csv";
            if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            if (saveFileDialog.FileName != "")
            {
                csvPath = saveFileDialog.FileName;
                // Remembered as the next export's initial directory. It holds the chosen file's
                // full path.
                MeasureHelper.beforeSelectedFolder = csvPath;
            }

            try
            {
                long frameTime = 0;
                long frameTicks = 0;
                TimeSpan relativeTime = TimeSpan.Zero;
                Vector4 floorClipPlane = default(Vector4);
                ushort frameFlag = 0;
                List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> handLeftStates = new List<HandState>();
                List<HandState> handRightStates = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
                HpgHough hough = new HpgHough(MainWindow.MyKinectDrive);
                SpheresList boneSpheresList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
                // Takes the 21 characters after the last backslash of the playback folder path. A
                // shorter name throws, which the catch below logs, and no CSV file is created
                // because the writer is opened after this line.
                string recordName = playFolder.Substring(playFolder.LastIndexOf('\\') + 1, 21);

                // UTF8Encoding(true) writes a byte order mark, which tells readers the file, with
                // its localized header text, is UTF-8.
                writer = new CsvFileWriter(csvPath, new UTF8Encoding(true));

                // Four columns: frame number, external rotation, internal rotation and trunk
                // angle. Every data row keeps that count.
                CsvRow header = new CsvRow();
                header.Add(Application.Current.TryFindResource("Frame").ToString());
                header.Add(Application.Current.TryFindResource("MeasureControl_HipJointExternalRotation").ToString());
                header.Add(Application.Current.TryFindResource("MeasureControl_HipJointInternalRotation").ToString());
                header.Add(Application.Current.TryFindResource("MeasureControl_BodyTrunk_Front").ToString());
                writer.WriteRow(header);

                double externalValue = 0.0;
                double internalValue = 0.0;
                double spineValue = 0.0;

                // The body file sits in the playback folder and is named from recordName. The open
                // call fills frameOffsets, which is then indexed by frame number to find each
                // frame's stream position.
                string bodyFilePath = System.IO.Path.Combine(playFolder, "Kinect-Body-" + recordName + ".kb");
                BodyFile.PlayFileGeneric_Open(bodyFilePath, ref bodyStream, ref frameOffsets, ref fileVersion);

                // The range includes both ends. Frames outside 0..frameOffsets.Count-1 are skipped
                // without writing a row; for example, start 0, end 10 and 8 offsets give rows for
                // frames 0–7 only.
                for (long frame = startFrame; frame <= endFrame; frame++)
                {
                    if (frame < frameOffsets.Count && frame >= 0)
                    {
                        bodyStream.Seek(frameOffsets[(int)frame], SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(fileVersion, bodyStream, ref frameTime, ref frameTicks, ref relativeTime, ref floorClipPlane, ref frameFlag, joints, handLeftStates, handRightStates, jointOrientations);

                        if (measureType == MeasureControlType.ANGLE_Y_10)
                        {
                            CsvRow row = new CsvRow();
                            row.Add(frame.ToString());

                            // A frame with no joints gives a row of placeholders.
                            if (joints.Count >= 1)
                            {
                                try
                                {
                                    // The body is chosen per frame from the joints, replacing the
                                    // active body id read before the dialog.
                                    bodyId = KinectDrive.CalculateBodyID(typeScreen, joints);
                                    MeasureHelper.Charge_NewJointsValues(ref boneSpheresList, floorClipPlane, joints, handLeftStates, handRightStates, bodyId);

                                    double information = 0.0;
                                    if (side == Side.Right)
                                    {
                                        // Uses fixed zero rotation and a 1280×720 resolution.
                                        // Otherwise it passes the same per-side arguments as
                                        // UpdateInfo.
                                        information = boneSpheresList.DrawCompareBonesOnPlane((int)JointType.SpineMid, -1, -1, (int)JointType.KneeRight, (int)JointType.AnkleRight, 0f, 0f, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                                    }
                                    else if (side == Side.Left)
                                    {
                                        information = boneSpheresList.DrawCompareBonesOnPlane((int)JointType.SpineMid, -1, -1, (int)JointType.KneeLeft, (int)JointType.AnkleLeft, 0f, 0f, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                                    }

                                    // Here zero counts as external rotation (>=), while Paint and
                                    // UpdateInfo count it as internal. Both ways give 0 in each
                                    // column, so the written values match.
                                    if (information >= 0.0)
                                    {
                                        externalValue = information;
                                        internalValue = 0.0;
                                    }
                                    else
                                    {
                                        internalValue = -information;
                                        externalValue = 0.0;
                                    }

                                    // The CSV keeps two decimals, while the screen shows whole
                                    // degrees.
                                    spineValue = boneSpheresList.GetEulerAngle2((int)JointType.SpineMid, (int)JointType.SpineBase, 0f, 0f, 1280, 720, true, false, false, true, false, false, false, false)[0];

                                    row.Add(externalValue.ToString("N2"));
                                    row.Add(internalValue.ToString("N2"));
                                    row.Add(spineValue.ToString("N2"));
                                }
                                catch
                                {
                                    // A failure in one frame's calculation is caught here, so the
                                    // row keeps four columns and the export goes on with the next
                                    // frame.
                                    row.Add("ー");
                                    row.Add("ー");
                                    row.Add("ー");
                                }
                            }
                            else
                            {
                                row.Add("ー");
                                row.Add("ー");
                                row.Add("ー");
                            }

                            if (row.Count > 0)
                            {
                                writer.WriteRow(row);
                            }
                        }
                        else
                        {
                            CsvRow row = new CsvRow();
                            row.Add(frame.ToString());
                            if (row.Count > 0)
                            {
                                writer.WriteRow(row);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-frame catch, such as a failed open, end the export and
                // are only logged at debug level.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                // Runs whether the export finished or failed, closing both the writer and the body
                // stream.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
                if (bodyStream != null)
                {
                    bodyStream.Close();
                }

                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));
            }
        }

        /// <summary>
        /// マックススコアを記録する。
        /// </summary>
        public void RecordMaxScore(string path)
        {
            // Writes a three-column score file into the given folder: a header row, then the
            // maximum external and internal rotation for this side, with "-" as the raw value and
            // the points rounded to whole degrees. The trunk angle is not written.
            CsvFileWriter writer = null;

            try
            {
                // A backslash is added between the folder and the name; for example, folder "dir"
                // and title "A" give "dir\A_score.csv".
                writer = new CsvFileWriter(path + "\\" + title + "_score.csv");

                CsvRow row = new CsvRow();
                row.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                row.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                row.Add(Application.Current.TryFindResource("EvaluationFile_ScorePoint").ToString());
                writer.WriteRow(row);

                // Left and Right write the same values and differ only in the side label. Any
                // other side leaves just the header row.
                if (side == Side.Left)
                {
                    row = new CsvRow();
                    row.Add(Application.Current.TryFindResource("MeasureControl_HipJointExternalRotation").ToString() + " " + Application.Current.TryFindResource("MeasureControl_LeftSide").ToString());
                    row.Add("-");
                    row.Add(externalRotation_Max.ToString("N0"));
                    writer.WriteRow(row);

                    row = new CsvRow();
                    row.Add(Application.Current.TryFindResource("MeasureControl_HipJointInternalRotation").ToString() + " " + Application.Current.TryFindResource("MeasureControl_LeftSide").ToString());
                    row.Add("-");
                    row.Add(interanlRotation_Max.ToString("N0"));
                    writer.WriteRow(row);
                }
                if (side == Side.Right)
                {
                    row = new CsvRow();
                    row.Add(Application.Current.TryFindResource("MeasureControl_HipJointExternalRotation").ToString() + " " + Application.Current.TryFindResource("MeasureControl_RightSide").ToString());
                    row.Add("-");
                    row.Add(externalRotation_Max.ToString("N0"));
                    writer.WriteRow(row);

                    row = new CsvRow();
                    row.Add(Application.Current.TryFindResource("MeasureControl_HipJointInternalRotation").ToString() + " " + Application.Current.TryFindResource("MeasureControl_RightSide").ToString());
                    row.Add("-");
                    row.Add(interanlRotation_Max.ToString("N0"));
                    writer.WriteRow(row);

                }

                // The writer is closed here on success and in the catch on failure.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, not thrown, so the caller cannot tell whether the file was
                // written.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);

                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Hands activation back to the main window as soon as this window loads. The same
            // happens after every mouse button release on this window.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();

            }));
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// タイマーによる自動終了をキャンセル・タイマーの破棄を行う
        /// </summary>
        public void CancelAutoStopTime()
        {
            // A second call finds the field null and does nothing.
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // MeasureHelper handles minimizing and is given this window's typeScreen.
            MeasureHelper.Window_Minimize(typeScreen);
        }
    }
}
