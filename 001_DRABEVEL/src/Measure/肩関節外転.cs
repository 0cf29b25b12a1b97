/*
 * A WPF window that measures three angles for one body side from a SpheresList: the arm-to-spine
 * plane angle, a horizontal arm Euler component and a trunk Euler component. Paint and UpdateInfo
 * both compute the three angles into shared fields and then call WriteInfo_Thread, which updates
 * running maxima and minima on a background thread and pushes the text to the UI dispatcher. The
 * updateInfo flag links them: Paint clears it, and the next UpdateInfo call only re-arms it, so
 * UpdateInfo recomputes only when no Paint ran since its last call. For the two playback screens,
 * btnCSV_Click replays frames from the recorded body file and writes per-frame angles to a CSV
 * file. RecordMaxScore writes the maximum of the first angle to a score CSV.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DRABEVEL.CourseResult;
using System.Windows.Shapes;
using Microsoft.Kinect;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Documents;
using DRABEVEL.Component;
using System.Windows.Markup;
using Microsoft.Win32;

namespace DRABEVEL.Measure
{
    public partial class 肩関節外転 : Window, MeasureControl
    {
        /// <summary>
        /// Set to MARKER and never reassigned in this class, so the MARKER branches in UpdateInfo
        /// and btnCSV_Click are the ones that run.
        /// </summary>
        private MeasureControlType measureType = MeasureControlType.MARKER;
        public MeasureControlType MeasureType { get { return measureType; } }

        /// <summary>
        /// Screen selector: 0 is live, 1 and 2 are the two playback views. It sets the title, picks
        /// the MeasureHelper slot cleared on close and the player used for CSV export, and is
        /// passed to the bone-colouring and minimize helpers.
        /// </summary>
        private byte typeScreen;
        private Side side;
        private string title;
        /// <summary>
        /// While true, the next WriteInfo_Thread run seeds both maxima and minima from the current
        /// angles before comparing; btnReset_Click sets it again.
        /// </summary>
        private bool initial           = true;
        /// <summary>
        /// Cleared by Paint and set again by ForceUpdateFlag or by a skipped UpdateInfo call. After
        /// a Paint, one UpdateInfo call is therefore absorbed and the following one recomputes.
        /// </summary>
        private bool updateInfo        = true;

        private string _title;        
        public bool IsMovable { get; set; }
        /// <summary>
        /// The setter marshals to txtTitle's dispatcher with Invoke, so it can be called from a
        /// worker thread; the caller blocks until the text is set.
        /// </summary>
        public string WindowsTitle { get => _title; 
            set {
                _title = value;
                txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(delegate ()
                    {
                        txtTitle.Text = _title;
                    }));
            } 
        }

        /// <summary>
        /// Running maxima, raised in WriteInfo_Thread and reseeded by reset.
        /// </summary>
        private double armToSpine_angle_Max = 0;
        private double horizontalArmAngle_Max= 0;
        private double frontSpinAngle_Max = 0;

        /// <summary>
        /// After the first sample these hold running minima: WriteInfo_Thread lowers them whenever
        /// a smaller angle arrives, and the clipboard text labels them with the Minimum resource.
        /// </summary>
        private double armToSpine_angle_Initial = 0;
        private double horizontalArmAngle_Initial= 0;
        private double frontSpinAngle_Initial = 0;

        /// <summary>
        /// Latest angles, written by Paint or UpdateInfo, read by the background scoring thread,
        /// and zeroed by reset.
        /// </summary>
        private double armToSpine_angle= 0;
        private double horizontalArmAngle= 0;
        private double frontSpinAngle= 0;

        private DispatcherTimer automaticStop_Timer = null;

        

        // -------------------------------------------------------------------
        // Behaviors of Window
        // -------------------------------------------------------------------
        public 肩関節外転(string title, Side side, byte typeScreen)
        {
            InitializeComponent();
            this.title = title;
            this.side = side;
            this.typeScreen = typeScreen;

            // Live mode (0) disables CSV export, which reads recorded files, and also disables
            // closing while a course execution is active. Modes 1 and 2 prefix the title with the
            // matching play file name. Any other value keeps the designer title.
            switch (typeScreen)
            {
                case 0:
                    txtTitle.Text = "LIVE " + title;
                    btnCSV.IsEnabled = false;
                    if(CourseExecuteHelper.courseExecuteActive)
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
            }
            // Cached so the WindowsTitle getter and the CSV default file name can use it without
            // touching the control.
            _title = txtTitle.Text;

            

            // Only the first view starts active. Paint passes each Active flag into the angle call
            // for its own column, in the position where UpdateInfo passes false.
            viewData1.Active = true;
            viewData2.Active = false;
            viewData3.Active = false;
        }
        
        /// <summary>
        /// Lets callers make the next UpdateInfo recompute even if a Paint has just cleared the
        /// flag.
        /// </summary>
        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }


        /// <summary>
        /// Recomputes the angles with fixed parameters (zero plane angles, zero resolution, mirror
        /// on, no 3D flag) instead of the caller's view settings, then reuses the same scoring path
        /// as Paint.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            if (updateInfo)
            {
                float angleX = 0;
                float angleY = 0;
                int resolution_w = 0;
                int resolution_h = 0;
                bool kagami = true;
                bool _3DCheck = false;


                // The right and left branches differ only in the second joint pair and the bool
                // after kagami. Paint and the CSV export use the same index sets, so a change here
                // must be mirrored in both to keep live, painted and exported values consistent.
                if (MeasureType == MeasureControlType.MARKER)
                {
                    if (side == Side.Right)
                    {
                        armToSpine_angle = sphereList.DrawCompareBonesOnPlane(1, 20, 1, 8, 9, angleX, angleY, resolution_w, resolution_h, kagami, true, _3DCheck, SpheresList.TypeOfAngleDivision._270, false, false);
                        horizontalArmAngle = sphereList.GetEulerAngle2(20, 8, angleX, angleY, resolution_w, resolution_h, false, false, true, kagami, false, _3DCheck, _3DCheck, _3DCheck)[2];
                    }
                    else if(side == Side.Left)
                    {
                        armToSpine_angle = sphereList.DrawCompareBonesOnPlane(1, 20, 1, 4, 5, angleX, angleY, resolution_w, resolution_h, kagami, false, _3DCheck, SpheresList.TypeOfAngleDivision._270, false, false);
                        horizontalArmAngle = sphereList.GetEulerAngle2(20, 4, angleX, angleY, resolution_w, resolution_h, false, false, true, kagami, false, _3DCheck, _3DCheck, _3DCheck)[2];
                    }
                    // The trunk angle takes element 0 of the Euler result, while the arm angle
                    // above takes element 2.
                    frontSpinAngle = sphereList.GetEulerAngle2(1, 0, angleX, angleY, resolution_w, resolution_h, true, false, false, kagami, false, _3DCheck, _3DCheck, _3DCheck)[0];
                }

                // Scoring and display run on a new thread, so this method returns without waiting
                // for the UI.
                WriteInfo_Thread();
            }
            else
            {
                // Absorbs this call after a Paint and re-arms the flag for the next one.
                updateInfo = true;
            }
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="sphereList">ジョイントのリスト</param>
        /// <param name="angleX">平面上の角度X</param>
        /// <param name="angleY">平面上の角度Y</param>
        /// <param name="resolution_w">画面解像度W</param>
        /// <param name="resolution_h">画面解像度H</param>
        /// <param name="kagami">鏡表示かどうか</param>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            // 描画するスケルトンを赤く染める
            OpenTK_Body.dic_DrawBoneWithSpecialColor_Add(typeScreen, JointType.SpineShoulder, System.Drawing.Color.Red);
            // Marks the two spine bones in red for this screen before they are drawn.
            OpenTK_Body.dic_DrawBoneWithSpecialColor_Add(typeScreen, JointType.SpineMid, System.Drawing.Color.Red);

            if (side == Side.Right)
            {
                // Same angle calls as UpdateInfo, but using the caller's plane angles, resolution
                // and mirror setting, and each view's Active flag for its own angle.
                armToSpine_angle = sphereList.DrawCompareBonesOnPlane(1, 20, 1, 8, 9, angleX, angleY, resolution_w, resolution_h, kagami, true, viewData1.Active, SpheresList.TypeOfAngleDivision._270, false, false);
                horizontalArmAngle = sphereList.GetEulerAngle2(20, 8, angleX, angleY, resolution_w, resolution_h, false, false, true, kagami, false, false, false, viewData3.Active)[2];
            }
            else if (side == Side.Left)
            {
                armToSpine_angle = sphereList.DrawCompareBonesOnPlane(1, 20, 1, 4, 5, angleX, angleY, resolution_w, resolution_h, kagami, false, viewData1.Active, SpheresList.TypeOfAngleDivision._270, false, false);
                horizontalArmAngle = sphereList.GetEulerAngle2(20, 4, angleX, angleY, resolution_w, resolution_h, false, false, true, kagami, false, false, false, viewData3.Active)[2];
            }
            frontSpinAngle = sphereList.GetEulerAngle2(1, 0, angleX, angleY, resolution_w, resolution_h, true, false, false, kagami, false, viewData2.Active, false, false)[0];

            WriteInfo_Thread();
            // Cleared after scoring so the next UpdateInfo call does not recompute what Paint just
            // produced.
            updateInfo = false;
        }

        /// <summary>
        /// Required by the interface; this window draws nothing in the 2D view.
        /// </summary>
        public void _2D_Paint(DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }

        /// <summary>
        /// Starts a new thread on each call. The thread first updates the extremes from the shared
        /// angle fields, then marshals all nine text boxes to the window's dispatcher with Invoke.
        /// </summary>
        private void WriteInfo_Thread()
        {
            Thread writeInfo_Thread = new Thread(new ThreadStart(delegate ()
            {
                #region Scoring
                // score
                if (initial)
                {
                    // Seeding example: if the first sample is 30°, the maximum and minimum both
                    // become 30°. A later 45° raises the maximum to 45°, and a later 20° lowers
                    // the minimum to 20°.
                    initial = false;
                    armToSpine_angle_Max = armToSpine_angle;
                    horizontalArmAngle_Max = horizontalArmAngle;
                    frontSpinAngle_Max = frontSpinAngle;

                    armToSpine_angle_Initial = armToSpine_angle;
                    horizontalArmAngle_Initial = horizontalArmAngle;
                    frontSpinAngle_Initial = frontSpinAngle;
                }

                if (armToSpine_angle_Max < armToSpine_angle)
                {
                    armToSpine_angle_Max = armToSpine_angle;
                }
                if (frontSpinAngle_Max < frontSpinAngle)
                {
                    frontSpinAngle_Max = frontSpinAngle;
                }
                if (horizontalArmAngle_Max < horizontalArmAngle)
                {
                    horizontalArmAngle_Max = horizontalArmAngle;
                }
                // Lowers the minima. The fields are named Initial, but after seeding they track
                // the smallest value seen.
                if (armToSpine_angle_Initial > armToSpine_angle)
                {
                    armToSpine_angle_Initial = armToSpine_angle;
                }
                if (frontSpinAngle_Initial > frontSpinAngle)
                {
                    frontSpinAngle_Initial = frontSpinAngle;
                }
                if (horizontalArmAngle_Initial > horizontalArmAngle)
                {
                    horizontalArmAngle_Initial = horizontalArmAngle;
                }
                #endregion

                // update diaplayed infomation
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(delegate ()
                    {

                        // "N0" rounds to whole degrees for display, so 44.6 is shown as "45°".
                        txtData1_Now.Text = armToSpine_angle.ToString("N0") + "°";
                        txtData2_Now.Text = frontSpinAngle.ToString("N0") + "°";
                        txtData3_Now.Text = horizontalArmAngle.ToString("N0") + "°";

                        txtData1_Max.Text = armToSpine_angle_Max.ToString("N0") + "°";
                        txtData2_Max.Text = frontSpinAngle_Max.ToString("N0") + "°";
                        txtData3_Max.Text = horizontalArmAngle_Max.ToString("N0") + "°";

                        txtData1_Initial.Text = armToSpine_angle_Initial.ToString("N0") + "°";
                        txtData2_Initial.Text = frontSpinAngle_Initial.ToString("N0") + "°";
                        txtData3_Initial.Text = horizontalArmAngle_Initial.ToString("N0") + "°";
                    }));
            }));

            writeInfo_Thread.Start();
        }



        /// <summary>
        /// Clears the MeasureHelper slot that matches this screen so the window is no longer
        /// registered, and resets the live comment text.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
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
            // Dragging is only allowed when the owner has set IsMovable.
            if (this.IsMovable)
            {
                this.DragMove();
            }
        }


        /// <summary>
        /// Copy
        /// </summary>
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            // Builds three text blocks (current, maximum, minimum) with the labels from
            // application resources. A missing resource concatenates as an empty label.
            _2DTextDisplay_ClipBoardManage toClipBoard = new _2DTextDisplay_ClipBoardManage();
            toClipBoard.Add(
                Application.Current.TryFindResource("MeasureControl_Current") + "　：" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_ShoulderAbduction") + armToSpine_angle.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_BodyTrunk_Front") + frontSpinAngle.ToString("N0") + "°" + Environment.NewLine + 
                "    " + Application.Current.TryFindResource("MeasureControl_Shoulder_Horizontal") + horizontalArmAngle.ToString("N0") + "°");

            toClipBoard.Add(
                Application.Current.TryFindResource("MeasureControl_Maximum") + "　：" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_ShoulderAbduction") + armToSpine_angle_Max.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_BodyTrunk_Front") + frontSpinAngle_Max.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_Shoulder_Horizontal") + horizontalArmAngle_Max.ToString("N0") + "°");

            toClipBoard.Add(
                Application.Current.TryFindResource("MeasureControl_Minimum") + "　：" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_ShoulderAbduction") + armToSpine_angle_Initial.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_BodyTrunk_Front") + frontSpinAngle_Initial.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_Shoulder_Horizontal") + horizontalArmAngle_Initial.ToString("N0") + "°");

            // The copy flag is set before Flush so that flushing sends the blocks to the
            // clipboard.
            toClipBoard.CopyToclipBoard = true;
            toClipBoard.Flush();

            // Switching Topmost on and then off brings the main window to the front without
            // pinning it, and then gives it focus.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        

        /// <summary>
        /// 他から特定deの判定評価をリセットする
        /// </summary>
        public void Reset()
        {
            // Marshals to this window's UI thread because btnReset_Click writes text boxes. It
            // passes null sender and args, which the handler does not read.
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(delegate ()
                    {
                        btnReset_Click(null, null);
                    }));
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // The extremes restart from the last angles. initial is also set, so the next scoring
            // run reseeds them from the next sample anyway.
            armToSpine_angle_Max = armToSpine_angle;
            horizontalArmAngle_Max = horizontalArmAngle;
            frontSpinAngle_Max = frontSpinAngle;

            armToSpine_angle_Initial = armToSpine_angle;
            horizontalArmAngle_Initial = horizontalArmAngle;
            frontSpinAngle_Initial = frontSpinAngle;

            armToSpine_angle = 0;
            horizontalArmAngle = 0;
            frontSpinAngle = 0;

            initial = true;

            // A chained assignment puts the dash placeholder into all nine text boxes until new
            // data arrives.
            txtData1_Initial.Text =
            txtData1_Max.Text =
            txtData1_Now.Text =
            txtData2_Initial.Text =
            txtData2_Max.Text =
            txtData2_Now.Text =
            txtData3_Initial.Text =
            txtData3_Max.Text =
            txtData3_Now.Text = ("ー");
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            // Passed by ref to PlayFileGeneric_Open so the file can report its format version,
            // which is then used to read each frame.
            byte versionOfKinectFile = 3;
            string folderPath = "";
            FileStream fileStream_Body = null;
            FileStream fileStream = null;
            List<long> positionOf_Body_File = new List<long>();
            List<long> positionOfPointListFile = new List<long>();
            CsvFileWriter writer = null;
            short choosedBody = 0;
            string path = "";
            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog1.Filter = "CSV File|*.csv";
            saveFileDialog1.Title = "Save a CSV File";
            if (MeasureHelper.beforeSelectedFolder == "")
            {
                saveFileDialog1.InitialDirectory = HpgSettings.HpgDocFolder;
            }
            else
            {
                saveFileDialog1.InitialDirectory = MeasureHelper.beforeSelectedFolder;
            }

            SpheresList markerSpheresList = null;

            long startFrame = 0;
            long endFrame = 0;
            // Only the two playback screens export. For any other screen the method returns before
            // showing the dialog.
            if (typeScreen == 1)
            {
                startFrame = WorkSpace.workSpace_playerControl1.startFrame;
                endFrame = WorkSpace.workSpace_playerControl1.endFrame;
                folderPath = WorkSpace.workSpace_playerControl1.FileName;
                choosedBody = MainWindow.ActiveBody1;

                if (MeasureType == MeasureControlType.MARKER)
                {
                    markerSpheresList = OpenTK_Body.GetCopyOfMarkerSpheresList(1);                    
                }
            }
            else if (typeScreen == 2)
            {
                startFrame = WorkSpace.workSpace_playerControl2.startFrame;
                endFrame = WorkSpace.workSpace_playerControl2.endFrame;
                folderPath = WorkSpace.workSpace_playerControl2.FileName;
                choosedBody = MainWindow.ActiveBody2;

                if (MeasureType == MeasureControlType.MARKER)
                {
                    markerSpheresList = OpenTK_Body.GetCopyOfMarkerSpheresList(2);                    
                }
            }
            else
            {
                return;
            }
            // The default name joins the patient code, window title and frame range. For example,
            // code P01, title T and frames 10 to 50 give "MMVAKIRA-Csv-P01-T-10-50.csv".
            saveFileDialog1.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + _title + "-" + startFrame.ToString() + "-" + endFrame.ToString() + ".csv";

            // If the dialog is cancelled, the method returns before any file is created.
            if (saveFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            if (saveFileDialog1.FileName != "")
            {
                path = saveFileDialog1.FileName;
                MeasureHelper.beforeSelectedFolder = path;
            }

            try
            {
                // load Kinect
                long tick = 0;
                long elapsedTicksInEachUpdate = 0;
                TimeSpan relativeTime = new TimeSpan();
                Vector4 floorClipPlane = new Vector4();
                ushort usImageWidth_KinectSensor = 0;
                List<IReadOnlyDictionary<JointType, Joint>> Bodys = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> LeftHandState = new List<HandState>();
                List<HandState> RightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> Orientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                HpgHough _houghCalc = new HpgHough(MainWindow.MyKinectDrive);

                SpheresList skeletalSpheresList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
                
                // Takes the 21 characters after the last backslash of the player's FileName. If
                // fewer remain, Substring throws, and the finally block still closes what was
                // opened.
                string loadedFileName = folderPath.Substring(folderPath.LastIndexOf('\\') + 1, 21);
                string nowPath = "";
                // UTF8Encoding(true) emits a byte-order mark so readers can detect the encoding of
                // the localized header.
                writer = new CsvFileWriter(path, new System.Text.UTF8Encoding(true));

                // The header has four columns (frame and the three angle labels), matching each
                // data row.
                CsvRow row = new CsvRow();
                row.Add(Application.Current.TryFindResource("Frame").ToString());
                row.Add(Application.Current.TryFindResource("MeasureControl_ShoulderAbduction").ToString());
                row.Add(Application.Current.TryFindResource("MeasureControl_BodyTrunk_Front").ToString());
                row.Add(Application.Current.TryFindResource("MeasureControl_Shoulder_Horizontal").ToString());
                writer.WriteRow(row);
                double csvArmToSpineAngle = default;
                double csvFrontSpinAngle = default;
                double csvHorizontalArmAngle = default;

                {
                    nowPath = System.IO.Path.Combine(folderPath, "Kinect-Body-" + loadedFileName + ".kb");
                    // Opens the body file and fills the list of per-frame byte offsets used to
                    // seek below.
                    long dataNum_Kb = BodyFile.PlayFileGeneric_Open(nowPath, ref fileStream_Body, ref positionOf_Body_File, ref versionOfKinectFile);

                    // The range is inclusive at both ends. Frames outside 0 to offset count minus
                    // 1 are skipped without a row, so the CSV can have fewer rows than the range.
                    for (long frame = startFrame; frame <= endFrame; frame++)
                    {
                        if (frame < positionOf_Body_File.Count
                            && frame >= 0)
                        {
                            // 体全体のファイルの該当位置にジャンプ
                            fileStream_Body.Seek(positionOf_Body_File[(int)frame], SeekOrigin.Begin);

                            // KinectBodyファイルから１つ分のBody情報を読み込み
                            BodyFile.PlayFileGeneric_GetFrame(versionOfKinectFile,
                                fileStream_Body, ref tick, ref elapsedTicksInEachUpdate, ref relativeTime, ref floorClipPlane,
                                ref usImageWidth_KinectSensor, Bodys, LeftHandState, RightHandState, Orientations);

                            if (MeasureType == MeasureControlType.MARKER)
                            {
                                CsvRow saveRow = new CsvRow();
                                saveRow.Add(frame.ToString());
                                if (Bodys.Count >= 1)
                                {
                                    try
                                    {
                                        // The body ID is recomputed for each frame from that
                                        // frame's bodies, so the value chosen before the loop is
                                        // overwritten.
                                        choosedBody = KinectDrive.CalculateBodyID(typeScreen, Bodys);
                                        // Loads the selected body's joints for this frame into the
                                        // reusable sphere list before the angles are read.
                                        MeasureHelper.Charge_NewJointsValues(ref skeletalSpheresList, floorClipPlane,
                                            Bodys, LeftHandState, RightHandState, choosedBody);

                                        if (side == Side.Right)
                                        {
                                            // Uses fixed view parameters (1280x720, mirror on, no
                                            // 3D), so exported values do not depend on the current
                                            // on-screen view.
                                            csvArmToSpineAngle = skeletalSpheresList.DrawCompareBonesOnPlane(1, 20, 1, 8, 9, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._270, false, false);
                                            csvHorizontalArmAngle = skeletalSpheresList.GetEulerAngle2(20, 8, 0, 0, 1280, 720, false, false, true, true, false, false, false, false)[2];
                                        }
                                        else if (side == Side.Left)
                                        {
                                            csvArmToSpineAngle = skeletalSpheresList.DrawCompareBonesOnPlane(1, 20, 1, 4, 5, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._270, false, false);
                                            csvHorizontalArmAngle = skeletalSpheresList.GetEulerAngle2(20, 4, 0, 0, 1280, 720, false, false, true, true, false, false, false, false)[2];
                                        }
                                        csvFrontSpinAngle = skeletalSpheresList.GetEulerAngle2(1, 0, 0, 0, 1280, 720, true, false, false, true, false, false, false, false)[0];

                                        // "N2" keeps two decimals, so 44.567 is written as
                                        // "44.57".
                                        saveRow.Add(csvArmToSpineAngle.ToString("N2"));
                                        saveRow.Add(csvFrontSpinAngle.ToString("N2"));
                                        saveRow.Add(csvHorizontalArmAngle.ToString("N2"));
                                    }
                                    catch
                                    {
                                        // Any failure in body selection or angle computation
                                        // writes dashes, so the row still has four columns and the
                                        // frame is not lost.
                                        saveRow.Add(("ー"));
                                        saveRow.Add(("ー"));
                                        saveRow.Add(("ー"));
                                    }
                                }
                                else
                                {
                                    saveRow.Add(("ー"));
                                    saveRow.Add(("ー"));
                                    saveRow.Add(("ー"));
                                }
                                // saveRow always holds at least the frame number here, so every
                                // processed frame produces a row.
                                if (saveRow.Count > 0)
                                {
                                    writer.WriteRow(saveRow);
                                }
                                
                            }
                            else
                            {
                                // For a non-marker type, only the frame number is written.
                                CsvRow saveRow = new CsvRow();
                                saveRow.Add(frame.ToString());
                                if (saveRow.Count > 0)
                                {
                                    writer.WriteRow(saveRow);
                                }
                            }
                            
                        }
                    }                    
                }
            }
            finally
            {
                // Runs on both normal exit and exception, so the CSV writer and the body stream
                // are released even when an error aborts the loop.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
                if (fileStream_Body != null)
                {
                    fileStream_Body.Close();
                }
                if(fileStream != null)
                {
                    fileStream.Close();
                }

                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));
            }            
        }

        /// <summary>
        /// 最大値を書き込む
        /// </summary>
        /// <param name="path"></param>
        public void RecordMaxScore(string path)
        {
            // Writes path\title_score.csv with a three-column header and one row for this side,
            // holding the maximum of the first angle rounded to whole degrees. Exceptions are
            // logged at Debug level and not rethrown, and the writer is closed in both paths.
            CsvFileWriter writer = null;

            try
            {
                writer = new CsvFileWriter(path + "\\" + title + "_score.csv");

                CsvRow row = new CsvRow();
                row.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                row.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                row.Add(Application.Current.TryFindResource("EvaluationFile_ScorePoint").ToString());
                writer.WriteRow(row);


                // Only the branch for the configured side runs, so the file gets exactly one data
                // row after the header when side is Left or Right.
                if (side == Side.Left)
                {
                    row = new CsvRow();
                    row.Add(Application.Current.TryFindResource("MeasureControl_ShoulderAbduction") + " " + Application.Current.TryFindResource("MeasureControl_LeftSide"));
                    row.Add("-");
                    row.Add(armToSpine_angle_Max.ToString("N0"));
                    writer.WriteRow(row);
                }
                if (side == Side.Right)
                {
                    row = new CsvRow();
                    row.Add(Application.Current.TryFindResource("MeasureControl_ShoulderAbduction") + " " + Application.Current.TryFindResource("MeasureControl_RightSide"));
                    row.Add("-");
                    row.Add(armToSpine_angle_Max.ToString("N0"));
                    writer.WriteRow(row);
                }

                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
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
            // Returns focus to the main window as soon as this window loads, so it does not keep
            // focus.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Returns focus to the main window after each mouse release on this window.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        #region 終了タイマーをキャンセルする
        /// <summary>
        /// 終了タイマーをキャンセルする
        /// </summary>
        public void CancelAutoStopTime()
        {
            // Stops the timer if one is set and drops the reference, so a second call does
            // nothing.
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }
        #endregion

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // Minimizing is handled by MeasureHelper, which is given this window's screen type.
            MeasureHelper.Window_Minimize(typeScreen);
        }
    }
}
