/*
 * Shows a window that measures shoulder flexion or extension on one side, together with the
 * sagittal trunk angle, from Kinect skeleton data held in a SpheresList. Paint and UpdateInfo both
 * split the signed shoulder-to-elbow angle into a flexion value and an extension value and read
 * the trunk angle. WriteInfo_Thread then folds these into running maximum and minimum fields and
 * shows all nine numbers. The updateInfo flag lets Paint's values stand through one UpdateInfo
 * call, and ForceUpdateFlag cancels that pause. typeScreen selects live (0) or one of two playback
 * views (1, 2): it sets the title, the MeasureHelper slot cleared on close, and which recording
 * the CSV export reads. The same fields feed the clipboard text and the score file written by
 * RecordMaxScore.
 */
using Microsoft.Kinect;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 肩関節屈曲_伸展.xaml の相互作用ロジック
    /// </summary>
    public partial class 肩関節屈曲_伸展 : Window, MeasureControl
    {
        /// <summary>
        /// Read by UpdateInfo and the CSV export. Only the KINECT case computes angles; for any
        /// other value UpdateInfo still refreshes the texts, and the export writes only frame
        /// numbers.
        /// </summary>
        MeasureControlType measureType;
        public MeasureControlType MeasureType { get { return measureType; } }
        string title;
        /// <summary>
        /// The left and right side of human
        /// </summary>
        Side side;
        /// <summary>
        /// initial makes the next WriteInfo_Thread seed the minimum fields from the current
        /// reading. updateInfo goes false after Paint, so the following UpdateInfo skips its work
        /// once.
        /// </summary>
        bool initial = true, updateInfo = true;
        /// <summary>
        /// 0 is live, 1 the first player and 2 the second. The value picks the title prefix, the
        /// MeasureHelper field cleared on close, and the player whose recording the CSV export
        /// reads.
        /// </summary>
        byte typeScreen;

        #region IsMovable
        /// <summary>
        /// When false, pressing the left button on the window does not start a drag.
        /// </summary>
        public bool IsMovable { get; set; }
        #endregion

        string windowsTitle;
        #region WindowsTitle
        /// <summary>
        /// [i]Need to invoke the Dispatcher.[/i]
        /// </summary>
        public string WindowsTitle
        {
            get => windowsTitle;
            set 
            { 
                windowsTitle = value;
                // Dispatcher.Invoke lets this setter be called from a non-UI thread. It blocks the
                // caller until the title box shows the new text.
                txtTitle.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    txtTitle.Text = windowsTitle;
                }));
            }
        }
        #endregion
        /// <summary>
        /// The Max fields start at zero and only rise. The _Initial fields take the first reading
        /// after start or reset and then only fall, so they hold the minimum. Because the maxima
        /// start at zero, a trunk angle that stays negative leaves its maximum at 0.
        /// </summary>
        double armToSpineFlexion_angle_Max, armToSpineExtension_angle_Max, sgittalSpinAngle_Max, armToSpineFlexion_angle_Initial, armToSpineExtension_Initial, sagittalSpinAngle_Initial;
        /// <summary>
        /// Latest readings. After each update at most one of flexion and extension is nonzero.
        /// </summary>
        double armToSpineFlexion_angle, armToSpineExtension, sagittalSpinAngle;

        #region 肩関節屈曲_伸展
        public 肩関節屈曲_伸展(string title, Side side, byte typeScreen)
        {
            InitializeComponent();

            this.title = title;
            this.side = side;
            this.typeScreen = typeScreen;

            // For live there is no recorded frame range, and btnCSV_Click returns at once for
            // typeScreen 0, so the button is disabled here. Closing is blocked while a course
            // execution is active.
            switch (typeScreen)
            {
                case 0:
                    txtTitle.Text = "LIVE " + title;
                    btnCSV.IsEnabled = false;

                    if (CourseResult.CourseExecuteHelper.courseExecuteActive)
                    {
                        btnClose.IsEnabled = false;
                    };
                    break;
                case 1:
                    txtTitle.Text = WorkSpace.playFileName1 + " " + title;
                    break;
                case 2:
                    txtTitle.Text = WorkSpace.playFileName2 + " " + title;
                    break;
            }

            // Captured after the switch so the property and the CSV default file name start from
            // the title box text. An unknown typeScreen keeps whatever text the XAML gave the box.
            windowsTitle = txtTitle.Text;

            // viewData1 and viewData2 feed the unusedKinect test in Paint. viewData3.Active is
            // passed to GetEulerAngle2 there.
            viewData1.Active = true;
            viewData2.Active = true;
            viewData3.Active = false;
        }
        #endregion

        #region ForceUpdateFlag
        /// <summary>
        /// Makes the next UpdateInfo compute even if Paint has just run.
        /// </summary>
        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }
        #endregion

        #region UpdateInfo
        /// <summary>
        /// [b]Note:[/b] Not implemented in MARKER, HAPTICS or SMARTPHONE mode.
        /// </summary>
        /// <param name="sphereList"></param>
        public void UpdateInfo(SpheresList sphereList)
        {
            // Paint sets updateInfo to false, so the first UpdateInfo after a Paint only re-arms
            // the flag and keeps Paint's values. Trace: Paint computes, UpdateInfo skips and sets
            // true, the next UpdateInfo computes.
            if (updateInfo)
            {
                // These zeros fill the slots where Paint passes the view angles and the
                // resolution. kagami is fixed true here.
                double angle = 0;
                float resultY = 0, resultX = 0;
                int x = 0, y = 0;
                bool kagami = true;

                switch (measureType)
                {
                    case MeasureControlType.KINECT:
                        // Each side uses its own shoulder and elbow joints. The right side passes
                        // true in the argument after kagami and the left side passes false.
                        if (side == Side.Right)
                        {
                            angle = sphereList.DrawCompareBonesOnPlane(2, -1, -1, (int)JointType.ShoulderRight, (int)JointType.ElbowRight, resultX, resultY, x, y, kagami,
                                                    true, false, SpheresList.TypeOfAngleDivision._270);
                        }
                        else if (side == Side.Left)
                        {
                            angle = sphereList.DrawCompareBonesOnPlane(2, -1, -1, (int)JointType.ShoulderLeft, (int)JointType.ElbowLeft, resultX, resultY, x, y, kagami,
                                                    false, false, SpheresList.TypeOfAngleDivision._270);
                        }

                        // Sign split: an angle of 35 gives flexion 35 and extension 0, while -20
                        // gives extension 20 and flexion 0. Exactly 0 takes the else branch,
                        // leaving both at zero.
                        if (angle > 0)
                        {
                            armToSpineFlexion_angle = angle;
                            armToSpineExtension = 0;
                        }
                        else
                        {
                            armToSpineExtension = -angle;
                            armToSpineFlexion_angle = 0;
                        }

                        // Element 1 of the Euler angles of the SpineMid–SpineBase segment is used
                        // as the sagittal trunk angle.
                        sagittalSpinAngle = sphereList.GetEulerAngle2((int)JointType.SpineMid, (int)JointType.SpineBase, resultX, resultY, x, y, false, true, false, kagami, false, false, false, false)[1];
                        break;
                }

                // Only reached on the computing path; the skip path only re-arms the flag.
                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }
        }
        #endregion

        #region Paint
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            double angle = 0;
            bool unusedKinect = false;
            // Tests the readings left by the previous update, before this call overwrites them.
            // Every update leaves one of the two at zero, and both start at zero. So while
            // viewData1 and viewData2 stay active as the constructor sets them, this condition is
            // met.
            if ((viewData1.Active && armToSpineExtension <= 0) || (viewData2.Active && armToSpineFlexion_angle <= 0))
            {
                unusedKinect = true;
            }
            // Same computation as UpdateInfo, but it uses the caller's view angles, resolution and
            // kagami, so the drawing follows the current 3D view.
            if (side == Side.Right)
            {
                angle = sphereList.DrawCompareBonesOnPlane(2, -1, -1, (int)JointType.ShoulderRight, (int)JointType.ElbowRight, angleX, angleY, resolution_w, resolution_h,
                                        kagami, true, unusedKinect, SpheresList.TypeOfAngleDivision._270);
            }
            else if (side == Side.Left)
            {
                angle = sphereList.DrawCompareBonesOnPlane(2, -1, -1, (int)JointType.ShoulderLeft, (int)JointType.ElbowLeft, angleX, angleY, resolution_w, resolution_h, kagami,
                                        false, unusedKinect, SpheresList.TypeOfAngleDivision._270);
            }
            if (angle > 0)
            {
                armToSpineFlexion_angle = angle;
                armToSpineExtension = 0;
            }
            else
            {
                armToSpineExtension = -angle;
                armToSpineFlexion_angle = 0;
            }

            // viewData3.Active goes in the slot where UpdateInfo passes false.
            sagittalSpinAngle = sphereList.GetEulerAngle2((int)JointType.SpineMid, (int)JointType.SpineBase, angleX, angleY, resolution_w, resolution_h, false, true, false, kagami, 
                                                    false, false, viewData3.Active, false)[1];
            WriteInfo_Thread();

            // Keeps the next UpdateInfo from overwriting these values; that call re-arms the flag
            // instead.
            updateInfo = false;
        }
        #endregion

        #region _2D_Paint
        public void _2D_Paint(DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami) 
        {
        }
        #endregion

        #region WriteInfo_Thread
        /// <summary>
        /// Each call starts a new thread, so the caller returns before the texts change. The
        /// max/min folding runs on that thread, which then waits on the window's dispatcher for the
        /// text update.
        /// </summary>
        void WriteInfo_Thread()
        {
            Thread thread = new Thread(() =>
            {
                // The first reading after construction or after Reset seeds the minimum fields;
                // Reset sets initial back to true.
                if (initial == true)
                {
                    initial = false;
                    armToSpineFlexion_angle_Initial = armToSpineFlexion_angle;
                    armToSpineExtension_Initial = armToSpineExtension;
                    sagittalSpinAngle_Initial = sagittalSpinAngle;
                }
                // Example, flexion readings 10, 5, 30 from start: the maximum becomes 10, 10, 30
                // and the minimum 10, 5, 5.
                if (armToSpineFlexion_angle_Max < armToSpineFlexion_angle)
                {
                    armToSpineFlexion_angle_Max = armToSpineFlexion_angle;
                }
                if (armToSpineExtension_angle_Max < armToSpineExtension)
                {
                    armToSpineExtension_angle_Max = armToSpineExtension;
                }
                if (sgittalSpinAngle_Max < sagittalSpinAngle)
                {
                    sgittalSpinAngle_Max = sagittalSpinAngle;
                }
                //Min
                if (armToSpineFlexion_angle_Initial > armToSpineFlexion_angle)
                {
                    armToSpineFlexion_angle_Initial = armToSpineFlexion_angle;
                }
                if (armToSpineExtension_Initial > armToSpineExtension)
                {
                    armToSpineExtension_Initial = armToSpineExtension;
                }
                if (sagittalSpinAngle_Initial > sagittalSpinAngle)
                {
                    sagittalSpinAngle_Initial = sagittalSpinAngle;
                }
                

                // Text boxes can only be written on the UI thread, so the update is marshalled.
                // "N0" rounds to whole degrees, e.g. 42.6 shows as 43°.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // The flexion, extension and trunk texts are rewritten on every update,
                    // including a zero flexion reading.
                    if (armToSpineFlexion_angle >= 0)
                    {
                        txtData1_Now.Text = armToSpineFlexion_angle.ToString("N0") + "°";
                    }
                    txtData2_Now.Text = armToSpineExtension.ToString("N0") + "°";
                    txtData3_Now.Text = sagittalSpinAngle.ToString("N0") + "°";
                    txtData1_Max.Text = armToSpineFlexion_angle_Max.ToString("N0") + "°";
                    txtData2_Max.Text = armToSpineExtension_angle_Max.ToString("N0") + "°";
                    txtData3_Max.Text = sgittalSpinAngle_Max.ToString("N0") + "°";
                    txtData1_Initial.Text = armToSpineFlexion_angle_Initial.ToString("N0") + "°";
                    txtData2_Initial.Text = armToSpineExtension_Initial.ToString("N0") + "°";
                    txtData3_Initial.Text = sagittalSpinAngle_Initial.ToString("N0") + "°";
                }));
            });
            thread.Start();
        }
        #endregion

        //-----Event-----

        #region Window_Closed
        private void Window_Closed(object sender, EventArgs e)
        {
            // Nulls the MeasureHelper field that matches this window's typeScreen, so that field
            // no longer refers to a closed window. WorkSpace.liveComment is cleared whatever the
            // type.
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
        #endregion

        #region btnClose_Click
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Window_MouseLeftButtonDown
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMovable)
            {
                // Only starts a drag when IsMovable is true.
                this.DragMove();
            }
        }
        #endregion

        #region btnClipBoard_Click
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            // Collects three blocks: current, maximum, and minimum (the minimum comes from the
            // _Initial fields). Labels come from application resources and values are rounded to
            // whole degrees.
            _2DTextDisplay_ClipBoardManage threeDTextDisplay_ClipBoardManage = new _2DTextDisplay_ClipBoardManage();
            threeDTextDisplay_ClipBoardManage.Add(Application.Current.TryFindResource("MeasureControl_Current").ToString() + "　：" + Environment.NewLine +
                                "    " + Application.Current.TryFindResource("MeasureControl_ShoulderJointFlexion").ToString() + armToSpineFlexion_angle.ToString("N0") + "°" + Environment.NewLine +
                                "    " + Application.Current.TryFindResource("MeasureControl_ShoulderJointExtension").ToString() + armToSpineExtension.ToString("N0") + "°" + Environment.NewLine +
                                "    " + Application.Current.TryFindResource("MeasureControl_BodyTrunk_Sagittal").ToString() + sagittalSpinAngle.ToString("N0") + "°");
            threeDTextDisplay_ClipBoardManage.Add(Application.Current.TryFindResource("MeasureControl_Maximum").ToString() + "　：" + Environment.NewLine +
                                "    " + Application.Current.TryFindResource("MeasureControl_ShoulderJointFlexion").ToString() + armToSpineFlexion_angle_Max.ToString("N0") + "°" + Environment.NewLine +
                                "    " + Application.Current.TryFindResource("MeasureControl_ShoulderJointExtension").ToString() + armToSpineExtension_angle_Max.ToString("N0") + "°" + Environment.NewLine +
                                "    " + Application.Current.TryFindResource("MeasureControl_BodyTrunk_Sagittal").ToString() + sgittalSpinAngle_Max.ToString("N0") + "°");
            threeDTextDisplay_ClipBoardManage.Add(Application.Current.TryFindResource("MeasureControl_Minimum").ToString() + "　：" + Environment.NewLine +
                                "    " + Application.Current.TryFindResource("MeasureControl_ShoulderJointFlexion").ToString() + armToSpineFlexion_angle_Initial.ToString("N0") + "°" + Environment.NewLine +
                                "    " + Application.Current.TryFindResource("MeasureControl_ShoulderJointExtension").ToString() + armToSpineExtension_Initial.ToString("N0") + "°" + Environment.NewLine +
                                "    " + Application.Current.TryFindResource("MeasureControl_BodyTrunk_Sagittal").ToString() + sagittalSpinAngle_Initial.ToString("N0") + "°");

            // The flag is set before Flush, so it is already in place when the collected blocks
            // are flushed.
            threeDTextDisplay_ClipBoardManage.CopyToclipBoard = true;
            threeDTextDisplay_ClipBoardManage.Flush();

            // Returns activation to the main window. Setting Topmost true then false raises it
            // above other windows without leaving it pinned on top.
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }
        #endregion

        #region Reset
        /// <summary>
        /// May be called from another thread. The button handler writes text boxes, so it runs on
        /// this window's dispatcher.
        /// </summary>
        public void Reset()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                btnReset_Click(null, null);
            }));
        }
        #endregion

        #region btnReset_Click
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Maxima go back to zero, and the minimum fields are seeded with the current readings
            // before those are zeroed. initial = true then makes the next WriteInfo_Thread replace
            // the minimum fields with the first new reading. So the seeded values appear only in
            // clipboard or score output taken before that update.
            armToSpineFlexion_angle_Max  = 0;
            armToSpineExtension_angle_Max = 0;
            sgittalSpinAngle_Max = 0;
            armToSpineFlexion_angle_Initial = armToSpineFlexion_angle;
            armToSpineExtension_Initial = armToSpineExtension;
            sagittalSpinAngle_Initial = sagittalSpinAngle;
            armToSpineFlexion_angle = 0;
            armToSpineExtension = 0;
            sagittalSpinAngle = 0;
            initial = true;

            // Placeholders stay until the next update rewrites the texts.
            txtData1_Initial.Text = "ー";
            txtData1_Max.Text = "ー";
            txtData1_Now.Text = "ー";
            txtData2_Initial.Text = "ー";
            txtData2_Max.Text = "ー";
            txtData2_Now.Text = "ー";
            txtData3_Initial.Text = "ー";
            txtData3_Max.Text = "ー";
            txtData3_Now.Text = "ー";

            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }
        #endregion

        #region btnCSV_Click
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            // Passed by reference to the open call, then handed to every frame read.
            byte nowFileVersion = 3;
            string path = "";
            FileStream bodyReader = null;
            FileStream depthReader = null;
            List<long> index = new List<long>();
            List<long> depthIndex = new List<long>();

            CsvFileWriter csvWriter = null;

            short bodyID = 0;
            string filePath = "";
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = "CSV File|*.csv";
            saveFileDialog.Title = "Save a CSV File";
            if (MeasureHelper.beforeSelectedFolder == "")
            {
                saveFileDialog.InitialDirectory = HpgSettings.HpgDocFolder;
            }
            else
            {
                saveFileDialog.InitialDirectory = MeasureHelper.beforeSelectedFolder;
            }

            SpheresList toutASpheresList = null;

            // The export covers the player's start-to-end frame range. Live (typeScreen 0) returns
            // before any dialog is shown.
            long maxFrame = 0, minFrame = 0;
            if (typeScreen == 1)//Play 1
            {
                minFrame = WorkSpace.workSpace_playerControl1.startFrame;
                maxFrame = WorkSpace.workSpace_playerControl1.endFrame;

                path = WorkSpace.workSpace_playerControl1.FileName;

                bodyID = MainWindow.ActiveBody1;

                if (measureType == MeasureControlType.MARKER)
                {
                    toutASpheresList = OpenTK_Body.GetCopyOfMarkerSpheresList(1);
                }
            }
            else if (typeScreen == 2)//Play 2
            {
                minFrame = WorkSpace.workSpace_playerControl2.startFrame;
                maxFrame = WorkSpace.workSpace_playerControl2.endFrame;

                path = WorkSpace.workSpace_playerControl2.FileName;

                bodyID = MainWindow.ActiveBody2;

                if (measureType == MeasureControlType.MARKER)
                {
                    toutASpheresList = OpenTK_Body.GetCopyOfMarkerSpheresList(2);
                }
            }
            else
            {
                return;
            }
            // The default name carries the patient code, the window title and the frame range. For
            // example, frames 0 to 120 end in "-0-120.csv".
            saveFileDialog.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + minFrame.ToString() + "-" + maxFrame.ToString() + ".csv";
            if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // Remembers the chosen file path for the next dialog's starting location.
            if (saveFileDialog.FileName != "")
            {
                filePath = saveFileDialog.FileName;
                MeasureHelper.beforeSelectedFolder = filePath;
            }

            try
            {
                long frameCount = 0, timestamp = 0;
                TimeSpan relativeTimestamp = TimeSpan.Zero;
                Vector4 floorClipplaneVector4 = new Vector4();
                ushort depthSum = 0;
                List<IReadOnlyDictionary<JointType, Joint>> _joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> _leftHandState = new List<HandState>();
                List<HandState> _rightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> _jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                HpgHough hough = new HpgHough(MainWindow.MyKinectDrive);
                SpheresList toutB = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Takes the 21 characters after the last backslash of the player's path to build
                // the body file name inside that path. A shorter remainder makes Substring throw.
                // The finally block still closes the files, and the exception leaves the handler.
                string indexTd = path.Substring(path.LastIndexOf('\\') + 1, 21);
                string filePathB = "";

                // UTF8Encoding(true) writes a byte order mark. The header row holds the frame,
                // flexion, extension and sagittal trunk labels.
                csvWriter = new CsvFileWriter(filePath, new System.Text.UTF8Encoding(true));
                CsvRow row1 = new CsvRow();

                row1.Add(Application.Current.TryFindResource("Frame").ToString());
                row1.Add(Application.Current.TryFindResource("MeasureControl_ShoulderJointFlexion").ToString());
                row1.Add(Application.Current.TryFindResource("MeasureControl_ShoulderJointExtension").ToString());
                row1.Add(Application.Current.TryFindResource("MeasureControl_BodyTrunk_Sagittal").ToString());
                csvWriter.WriteRow(row1);
                // These locals shadow the fields of the same names, so exporting does not change
                // the displayed readings or the max/min fields.
                double armToSpineFlexion_angle = 0, armToSpineExtension = 0, sagittalSpinAngle = 0;

                filePathB = System.IO.Path.Combine(path, "Kinect-Body-" + indexTd + ".kb");
                // Opens the recorded body file; index then holds the byte offset used to seek to
                // each frame.
                long pFile = BodyFile.PlayFileGeneric_Open(filePathB, ref bodyReader, ref index, ref nowFileVersion);

                //ループ
                for (long l = minFrame; l <= maxFrame; l++)
                {
                    // Frames outside the index are skipped with no row. For example, a range of
                    // 0..120 over 100 indexed frames writes rows for frames 0..99 only.
                    if (l < index.Count && l >= 0)
                    {
                        bodyReader.Seek(index[(int)l], System.IO.SeekOrigin.Begin);

                        // Reads the frame at that offset, filling the joint, hand state and
                        // orientation lists and the floor clip plane.
                        BodyFile.PlayFileGeneric_GetFrame(nowFileVersion, bodyReader, ref frameCount, ref timestamp, ref relativeTimestamp,
                                    ref floorClipplaneVector4, ref depthSum, _joints, _leftHandState, _rightHandState, _jointOrientations);

                        switch (measureType)
                        {
                            case MeasureControlType.KINECT:
                                CsvRow row = new CsvRow();

                                row.Add(l.ToString());

                                // A frame with no tracked body gets placeholder cells.
                                if (_joints.Count >= 1)
                                {
                                    try
                                    {
                                        // The body is chosen per frame, and its joints are loaded
                                        // into toutB before any angle is taken.
                                        bodyID = KinectDrive.CalculateBodyID(typeScreen, _joints);

                                        MeasureHelper.Charge_NewJointsValues(ref toutB, floorClipplaneVector4, 
                                                                            _joints, _leftHandState, _rightHandState, bodyID);

                                        double angle = 0;
                                        if (side == Side.Right)//右
                                        {
                                            // Fixed 1280x720, zero view angles and kagami true, so
                                            // the exported values do not depend on how the window
                                            // is currently viewed.
                                            angle = toutB.DrawCompareBonesOnPlane(2, -1, -1, (int)JointType.ShoulderRight, (int)JointType.ElbowRight, 0, 0, 1280, 720,
                                                    true, true, false, SpheresList.TypeOfAngleDivision._270);
                                        }
                                        else if (side == Side.Left)//左
                                        {
                                            angle = toutB.DrawCompareBonesOnPlane(2, -1, -1, (int)JointType.ShoulderLeft, (int)JointType.ElbowLeft, 0, 0, 1280, 720, true,
                                                    false, false, SpheresList.TypeOfAngleDivision._270);
                                        }
                                        // Here an angle of 0 takes the flexion branch; both values
                                        // are zero either way.
                                        if (angle >= 0)
                                        {
                                            armToSpineFlexion_angle = angle;
                                            armToSpineExtension = 0;
                                        }
                                        else
                                        {
                                            armToSpineExtension = -angle;
                                            armToSpineFlexion_angle = 0;
                                        }

                                        sagittalSpinAngle = toutB.GetEulerAngle2((int)JointType.SpineMid, (int)JointType.SpineBase, 0, 0, 1280, 720, false, true, false, true, false, false, false, false)[1];

                                        // "N2" keeps two decimals, e.g. 42.567 becomes 42.57,
                                        // finer than the whole degrees shown on screen.
                                        row.Add(armToSpineFlexion_angle.ToString("N2"));
                                        row.Add(armToSpineExtension.ToString("N2"));
                                        row.Add(sagittalSpinAngle.ToString("N2"));
                                    }
                                    catch
                                    {
                                        // Any exception while computing a frame gives placeholder
                                        // cells instead of stopping the export.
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
                                    csvWriter.WriteRow(row);
                                }

                                break;
                            default:
                                // For other measure types each in-range frame gets a row with only
                                // its frame number.
                                CsvRow row2 = new CsvRow();
                                row2.Add(l.ToString());

                                if (row2.Count > 0)
                                {
                                    csvWriter.WriteRow(row2);
                                }
                                break;
                        }
                    }
                }
            }
            finally
            {
                // Runs even when an exception escapes the loop. It closes the writer and any
                // opened reader and refocuses the main window, while the exception still
                // propagates.
                if (csvWriter != null)
                {
                    csvWriter.Close();
                    csvWriter.Dispose();
                    csvWriter = null;
                }

                if (bodyReader != null)
                {
                    bodyReader.Close();
                }
                if (depthReader != null)
                {
                    depthReader.Close();
                }

                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));
            }
        }
        #endregion

        #region RecordMaxScore
        /// <summary>
        /// Record MAX angle in save file [i]path[/i]. If failed, do nothing.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter csvWriter = null;
            try
            {
                // Writes title + "_score.csv" in the given folder, starting with a header row:
                // name, raw score, points.
                csvWriter = new CsvFileWriter(path + "\\" + title + "_score.csv");
                CsvRow csvRow = new CsvRow();

                csvRow.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                csvRow.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                csvRow.Add(Application.Current.TryFindResource("EvaluationFile_ScorePoint").ToString());
                csvWriter.WriteRow(csvRow);

                // For each side, both a flexion row and an extension row are written unless the
                // title equals the opposite single-direction measurement. A left-extension title
                // suppresses the flexion row, and a left-flexion title suppresses the extension
                // row. Each row holds the name with its side, "-" as raw, and the maximum rounded
                // to whole degrees.
                if (side == Side.Left)
                {
                    if (title != Application.Current.TryFindResource("MeasureControl_LeftShoulderJointExtension").ToString())
                    {
                        csvRow = new CsvRow();

                        csvRow.Add(Application.Current.TryFindResource("MeasureControl_ShoulderJointFlexion").ToString() +
                            " " + Application.Current.TryFindResource("MeasureControl_LeftSide").ToString());
                        csvRow.Add("-");
                        csvRow.Add(armToSpineFlexion_angle_Max.ToString("N0"));
                        csvWriter.WriteRow(csvRow);
                    }
                    if (title != Application.Current.TryFindResource("MeasureControl_LeftShoulderJointFlexion").ToString())
                    {
                        csvRow = new CsvRow();

                        csvRow.Add(Application.Current.TryFindResource("MeasureControl_ShoulderJointExtension").ToString() +
                            " " + Application.Current.TryFindResource("MeasureControl_LeftSide").ToString());
                        csvRow.Add("-");
                        csvRow.Add(armToSpineExtension_angle_Max.ToString("N0"));
                        csvWriter.WriteRow(csvRow);
                    }
                }
                if (side == Side.Right)
                {
                    if (title != Application.Current.TryFindResource("MeasureControl_RightShoulderJointExtension").ToString())
                    {
                        csvRow = new CsvRow();

                        csvRow.Add(Application.Current.TryFindResource("MeasureControl_ShoulderJointFlexion").ToString() +
                            " " + Application.Current.TryFindResource("MeasureControl_RightSide").ToString());
                        csvRow.Add("-");
                        csvRow.Add(armToSpineFlexion_angle_Max.ToString("N0"));
                        csvWriter.WriteRow(csvRow);
                    }
                    if (title != Application.Current.TryFindResource("MeasureControl_RightShoulderJointFlexion").ToString())
                    {
                        csvRow = new CsvRow();

                        csvRow.Add(Application.Current.TryFindResource("MeasureControl_ShoulderJointExtension").ToString() +
                            " " + Application.Current.TryFindResource("MeasureControl_RightSide").ToString());
                        csvRow.Add("-");
                        csvRow.Add(armToSpineExtension_angle_Max.ToString("N0"));
                        csvWriter.WriteRow(csvRow);
                    }
                }

                // Closes the writer on success. On failure the catch below logs the error and
                // closes it, and nothing is thrown to the caller.
                if (csvWriter != null)
                {
                    csvWriter.Close();
                    csvWriter.Dispose();
                    csvWriter = null;
                }
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                if (csvWriter != null)
                {
                    csvWriter.Close();
                    csvWriter.Dispose();
                    csvWriter = null;
                }
            }
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // When this window has loaded, activation goes back to the main window.
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Any mouse-button release on this window returns activation to the main window.
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

#region Auto screen close
        /// <summary>
        /// CancelAutoStopTime stops this timer and drops it; it does nothing when no timer is set.
        /// </summary>
        System.Windows.Threading.DispatcherTimer automaticStop_Timer;
        /// <summary>
        /// Cancel the auto stop time function.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }
        #endregion

        #region btnMinimize_Click
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // Minimizing is handed to MeasureHelper, which receives this window's typeScreen.
            MeasureHelper.Window_Minimize(typeScreen);
        }
        #endregion
    }
}
