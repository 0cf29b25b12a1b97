/*
 * Measures hip external and internal abduction and trunk front rotation for one body side, showing
 * each angle's current, maximum and minimum in a small window and exporting them to CSV or the
 * clipboard. The host feeds skeleton data through Paint (live drawing) or UpdateInfo (analysis
 * refresh); both split one signed hip angle into an external or an internal value and take the
 * trunk angle. They then hand off to WriteInfo_Thread, which updates the running extremes and
 * pushes text to the UI. The updateInfo flag links the two paths: after a Paint, the next
 * UpdateInfo call skips its own recomputation. btnCSV_Click rereads a recorded body file frame by
 * frame with the same angle calls, and RecordMaxScore saves the maxima to a score file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using System.Numerics;
using Vector4 = Microsoft.Kinect.Vector4;
using Microsoft.Kinect;
using System.Threading;
using DRABEVEL.Component;
using DRABEVEL.CourseResult;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 腰関節外転・内転.xaml の相互作用ロジック
    /// </summary>
    public partial class 腰関節外転_内転 : System.Windows.Window, MeasureControl
    {
        #region フィールド
        private MeasureControlType measureType;
        /// <summary>
        /// Selects which screen this window serves: 0 is the live view, 1 and 2 are the two
        /// playback views. The constructor, Window_Closed and btnCSV_Click all branch on it.
        /// </summary>
        private byte typeScreen;
        private Side side;
        private string title;
        private string windowsTitle;
        /// <summary>
        /// Running maxima. They start at 0 and are only raised, so a maximum never drops below 0.
        /// For example, if the trunk angle stays at -5 the whole time, its maximum still reads 0.
        /// </summary>
        private double externalAbduction_Max;
        private double internalAbduction_Max;
        private double frontSpinAngle_Max;
        /// <summary>
        /// Running minima. They are seeded from the first sample after construction or reset, shown
        /// in the "Initial" text boxes, and only lowered after that.
        /// </summary>
        private double externalAbduction_Min;
        private double internalAbduction_Min;
        private double frontSpinAngle_Min;
        /// <summary>
        /// Latest values. The signed hip angle is split so that at most one of external and
        /// internal is nonzero, and neither is negative.
        /// </summary>
        private double externalAbduction;
        private double internalAbduction;
        private double frontSpinAngle;

        private DispatcherTimer automaticStop_Timer;
        #endregion

        #region プロパティー
        public MeasureControlType MeasureType
        {
            get { return measureType; }
        }

        public bool IsMovable { get; set; }

        /// <summary>
        /// Setting the title goes through the text block's dispatcher, so the setter can be called
        /// from a non-UI thread.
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
                this.txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.txtTitle.Text = windowsTitle;
                }));
            }
        }
        #endregion

        /// <summary>
        /// While true, the next WriteInfo_Thread run seeds the minima from the current values
        /// instead of comparing against them.
        /// </summary>
        private Boolean initial = true;
        /// <summary>
        /// Cleared by Paint so the next UpdateInfo call skips once and sets it again. This avoids
        /// computing twice per frame; ForceUpdateFlag sets it back to true to make the next
        /// UpdateInfo recompute.
        /// </summary>
        private Boolean updateInfo = true;

        public 腰関節外転_内転(string title, Side side, byte typeScreen)
        {
            InitializeComponent();

            this.title = title;
            this.side = side;
            this.typeScreen = typeScreen;

            // Live mode prefixes "LIVE", disables CSV export (which needs a recorded file) and
            // blocks closing while a course run is active. Playback modes prefix the matching play
            // file name. Any other value keeps the XAML title text.
            switch (typeScreen)
            {
                case 0:
                    this.txtTitle.Text = "LIVE " + title;

                    this.btnCSV.IsEnabled = false;
                    if (CourseExecuteHelper.courseExecuteActive == true)
                    {
                        this.btnClose.IsEnabled = false;
                    }
                    break;
                case 1:
                    this.txtTitle.Text = WorkSpace.playFileName1 + " " + title;
                    break;
                case 2:
                    this.txtTitle.Text = WorkSpace.playFileName2 + " " + title;
                    break;
            }

            windowsTitle = this.txtTitle.Text;

            // Views 1 and 2 (the two hip values) start active and view 3 (trunk) inactive. Paint
            // reads these flags to decide arrow marking.
            this.viewData1.Active = true;
            this.viewData2.Active = true;
            this.viewData3.Active = false;
        }

        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        /// <summary>
        /// Recomputes the angles only for the ANALYSIS measure type, with zero angles, zero
        /// resolution and arrows off, and then always refreshes the display. When Paint has just
        /// run, the flag is false, so this call does nothing except set it back to true.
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
                bool arrowMark = false;
                double rotateYAxis = 0;

                if (measureType == MeasureControlType.ANALYSIS)
                {
                    if (side == Side.Right)
                    {
                        rotateYAxis = sphereList.DrawCompareBonesOnPlane((int)JointType.SpineMid, (int)JointType.SpineShoulder, (int)JointType.SpineBase, (int)JointType.HipRight, (int)JointType.KneeRight, angleX, angleY, resolution_w, resolution_h, kagami, true, arrowMark, SpheresList.TypeOfAngleDivision._180, false, false);
                    }
                    else if (side == Side.Left)
                    {
                        rotateYAxis = sphereList.DrawCompareBonesOnPlane((int)JointType.SpineMid, (int)JointType.SpineShoulder, (int)JointType.SpineBase, (int)JointType.HipLeft, (int)JointType.KneeLeft, angleX, angleY, resolution_w, resolution_h, kagami, false, arrowMark, SpheresList.TypeOfAngleDivision._180, false, false);
                    }

                    // A positive result counts as external abduction and anything else as
                    // internal, with the sign flipped. For example, 12.4 gives external 12.4 and
                    // internal 0, and -8 gives internal 8 and external 0.
                    if (rotateYAxis > 0)
                    {
                        externalAbduction = rotateYAxis;
                        internalAbduction = 0;
                    }
                    else
                    {
                        internalAbduction = -rotateYAxis;
                        externalAbduction = 0;
                    }

                    // Only the first element of the Euler angle array is used as the trunk front
                    // rotation.
                    frontSpinAngle = sphereList.GetEulerAngle2((int)(JointType.SpineMid), (int)(JointType.SpineBase), angleX, angleY, resolution_w, resolution_h, true, false, false, kagami, false, arrowMark, arrowMark, arrowMark)[0];

                }

                WriteInfo_Thread();
            }
            else updateInfo = true;
        }

        /// <summary>
        /// Draws the hip comparison on the given view and updates the angles from the drawing
        /// result. It then refreshes the display and clears updateInfo so the following UpdateInfo
        /// call does not redo the work.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            bool arrowMark = false;

            // These checks use the external and internal values from the previous call, because
            // they run before this frame's angles are computed. Arrows show when an active view's
            // value was 0.
            if ((viewData1.Active == true && this.internalAbduction <= 0) ||
               (viewData2.Active == true && this.externalAbduction <= 0))
            {
                arrowMark = true;
            }

            double rotateYAxis = 0;
            // Registers the upper spine bones to be drawn in red on this screen before the
            // comparison is drawn.
            OpenTK_Body.dic_DrawBoneWithSpecialColor_Add(typeScreen, JointType.SpineShoulder, System.Drawing.Color.Red);
            OpenTK_Body.dic_DrawBoneWithSpecialColor_Add(typeScreen, JointType.SpineMid, System.Drawing.Color.Red);
            if (side == Side.Right)
            {
                rotateYAxis = sphereList.DrawCompareBonesOnPlane((int)JointType.SpineMid, (int)JointType.SpineShoulder, (int)JointType.SpineBase, (int)JointType.HipRight, (int)JointType.KneeRight, angleX, angleY, resolution_w, resolution_h, kagami, true, arrowMark, SpheresList.TypeOfAngleDivision._180, false, false);
            }
            else if (side == Side.Left)
            {
                rotateYAxis = sphereList.DrawCompareBonesOnPlane((int)JointType.SpineMid, (int)JointType.SpineShoulder, (int)JointType.SpineBase, (int)JointType.HipLeft, (int)JointType.KneeLeft, angleX, angleY, resolution_w, resolution_h, kagami, false, arrowMark, SpheresList.TypeOfAngleDivision._180, false, false);
            }

            if (rotateYAxis > 0)
            {
                externalAbduction = rotateYAxis;
                internalAbduction = 0;
            }
            else
            {
                internalAbduction = -rotateYAxis;
                externalAbduction = 0;
            }

            // Unlike UpdateInfo, this call passes viewData3.Active into the drawing arguments, so
            // the trunk overlay follows that view's state.
            frontSpinAngle = sphereList.GetEulerAngle2((int)(JointType.SpineMid), (int)(JointType.SpineBase), angleX, angleY, resolution_w, resolution_h, true, false, false, kagami, false, viewData3.Active, false, false)[0];

            WriteInfo_Thread();
            updateInfo = false;
        }

        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }


        /// <summary>
        /// Kinect情報の読み込み後、スレッドで文字表示を行う
        /// </summary>
        private void WriteInfo_Thread()
        {
            // Each call starts a new thread that reads the shared angle fields, updates the
            // extremes and then marshals the text update onto the window's UI thread with
            // Dispatcher.Invoke.
            Thread thread = new Thread(new ThreadStart(() =>
            {
                // After construction or a reset, the first sample becomes the starting minimum.
                // Otherwise the minima would stay at 0 and a positive-only angle would never show
                // a real minimum.
                if (initial == true)
                {
                    initial = false;
                    externalAbduction_Min = externalAbduction;
                    internalAbduction_Min = internalAbduction;
                    frontSpinAngle_Min = frontSpinAngle;
                }

                if (externalAbduction_Max < externalAbduction)
                {
                    externalAbduction_Max = externalAbduction;
                }

                if (internalAbduction_Max < internalAbduction)
                {
                    internalAbduction_Max = internalAbduction;
                }

                if (frontSpinAngle_Max < frontSpinAngle)
                {
                    frontSpinAngle_Max = frontSpinAngle;
                }

                if (externalAbduction_Min > externalAbduction)
                {
                    externalAbduction_Min = externalAbduction;
                }

                if (internalAbduction_Min > internalAbduction)
                {
                    internalAbduction_Min = internalAbduction;
                }

                if (frontSpinAngle_Min > frontSpinAngle)
                {
                    frontSpinAngle_Min = frontSpinAngle;
                }

                // "N0" rounds to a whole number with group separators, so 12.6 appears as "13°".
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    txtData1_Now.Text = externalAbduction.ToString("N0") + "°";
                    txtData2_Now.Text = internalAbduction.ToString("N0") + "°";
                    txtData3_Now.Text = frontSpinAngle.ToString("N0") + "°";

                    txtData1_Max.Text = externalAbduction_Max.ToString("N0") + "°";
                    txtData2_Max.Text = internalAbduction_Max.ToString("N0") + "°";
                    txtData3_Max.Text = frontSpinAngle_Max.ToString("N0") + "°";

                    txtData1_Initial.Text = externalAbduction_Min.ToString("N0") + "°";
                    txtData2_Initial.Text = internalAbduction_Min.ToString("N0") + "°";
                    txtData3_Initial.Text = frontSpinAngle_Min.ToString("N0") + "°";

                }));

            }));
            thread.Start();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the MeasureHelper slot that matches this screen so the host stops sending
            // data to the closed window.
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
            // Dragging by the window body works only while IsMovable is set.
            if (IsMovable)
            {
                DragMove();
            }
        }


        /// <summary>
        /// 測定データをクリップボードに出力する
        /// </summary>
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            var textDisplay = new _2DTextDisplay_ClipBoardManage();
            // Builds three blocks (current, maximum and minimum), each listing external, internal
            // and trunk values rounded to whole degrees, then copies them out through Flush with
            // CopyToclipBoard set.
            textDisplay.Add(Application.Current.TryFindResource("MeasureControl_Current").ToString() + "　：" + Environment.NewLine +
                            "    " + Application.Current.TryFindResource("MeasureControl_HipExternalAbduction").ToString() + externalAbduction.ToString("N0") + "°" + Environment.NewLine +
                            "    " + Application.Current.TryFindResource("MeasureControl_HipInternalAbduction").ToString() + internalAbduction.ToString("N0") + "°" + Environment.NewLine +
                            "    " + Application.Current.TryFindResource("MeasureControl_BodyTrunk_Front").ToString() + frontSpinAngle.ToString("N0") + "°");

            textDisplay.Add(Application.Current.TryFindResource("MeasureControl_Maximum").ToString() + "　：" + Environment.NewLine +
                            "    " + Application.Current.TryFindResource("MeasureControl_HipExternalAbduction").ToString() + externalAbduction_Max.ToString("N0") + "°" + Environment.NewLine +
                            "    " + Application.Current.TryFindResource("MeasureControl_HipInternalAbduction").ToString() + internalAbduction_Max.ToString("N0") + "°" + Environment.NewLine +
                            "    " + Application.Current.TryFindResource("MeasureControl_BodyTrunk_Front").ToString() + frontSpinAngle_Max.ToString("N0") + "°");

            textDisplay.Add(Application.Current.TryFindResource("MeasureControl_Minimum").ToString() + "　：" + Environment.NewLine +
                            "    " + Application.Current.TryFindResource("MeasureControl_HipExternalAbduction").ToString() + externalAbduction_Min.ToString("N0") + "°" + Environment.NewLine +
                            "    " + Application.Current.TryFindResource("MeasureControl_HipInternalAbduction").ToString() + internalAbduction_Min.ToString("N0") + "°" + Environment.NewLine +
                            "    " + Application.Current.TryFindResource("MeasureControl_BodyTrunk_Front").ToString() + frontSpinAngle_Min.ToString("N0") + "°");

            textDisplay.CopyToclipBoard = true;
            textDisplay.Flush();

            // Setting Topmost to true and then false brings the main window to the front without
            // leaving it pinned above other windows.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Lets other threads trigger a reset: the handler runs on this window's UI thread, and its
        /// sender and event arguments are not used.
        /// </summary>
        public void Reset()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                btnReset_Click(null, null);
            }));
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Maxima go back to 0 and minima take the current values. The current values are
            // zeroed afterwards, and initial is set so the next sample reseeds the minima anyway.
            externalAbduction_Max = 0;
            internalAbduction_Max = 0;
            frontSpinAngle_Max = 0;

            externalAbduction_Min = externalAbduction;
            internalAbduction_Min = internalAbduction;
            frontSpinAngle_Min = frontSpinAngle;

            externalAbduction = 0;
            internalAbduction = 0;
            frontSpinAngle = 0;

            initial = true;

            // Every value cell shows a dash until the next display update.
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
        /// Exports one CSV row per frame of the selected playback range, reading frames straight
        /// from the recorded body file. It recomputes the angles with a fixed 1280x720 mirrored
        /// setup and does not touch the live fields.
        /// </summary>
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            Byte version = 3;
            string filePath = "";
            FileStream file_body = null;
            FileStream file_color = null;
            List<Int64> _hpgBodySeekCache = new List<Int64>();
            List<Int64> _hpgColorSeekCache = new List<Int64>();
            CsvFileWriter writer = null;
            short playerID = 0;
            string path = "";
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "CSV File|*.csv";
            sfd.Title = "Save a CSV File";

            if (MeasureHelper.beforeSelectedFolder == "")
            {
                sfd.InitialDirectory = HpgSettings.HpgDocFolder;
            }
            else
            {
                sfd.InitialDirectory = MeasureHelper.beforeSelectedFolder;
            }

            SpheresList markerlist = null;
            Int64 frameStart = 0;
            Int64 frameEnd = 0;

            //再生画面
            if (typeScreen == 1)
            {
                frameStart = WorkSpace.workSpace_playerControl1.startFrame;
                frameEnd = WorkSpace.workSpace_playerControl1.endFrame;
                filePath = WorkSpace.workSpace_playerControl1.FileName;
                playerID = MainWindow.ActiveBody1;

                if (measureType == MeasureControlType.MARKER)
                {
                    markerlist = OpenTK_Body.GetCopyOfMarkerSpheresList(1);
                }
            }

            //再生画面(2D)
            else if (typeScreen == 2)
            {
                frameStart = WorkSpace.workSpace_playerControl2.startFrame;
                frameEnd = WorkSpace.workSpace_playerControl2.endFrame;
                filePath = WorkSpace.workSpace_playerControl2.FileName;
                playerID = MainWindow.ActiveBody2;

                if (measureType == MeasureControlType.MARKER)
                {
                    markerlist = OpenTK_Body.GetCopyOfMarkerSpheresList(2);
                }
            }

            // ライブ画面
            else
            {
                return;
            }

            // The suggested name combines the patient code, window title and frame range, for
            // example frames 100 to 250 end in "-100-250.csv".
            sfd.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + frameStart.ToString() + "-" + frameEnd.ToString() + ".csv";

            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            if (sfd.FileName != "")
            {
                path = sfd.FileName;
                MeasureHelper.beforeSelectedFolder = path;
            }

            try
            {
                //再生
                long relativeTime_Body = 0;
                long unixTimeStamp_Body = 0;
                TimeSpan floorClipPlaneTime_Body = TimeSpan.Zero;
                Vector4 floorClipPlane_Body = default(Vector4);
                ushort InfraredFrame_Body = 0;
                List<IReadOnlyDictionary<JointType, Joint>> dicJoints_Body = new List<IReadOnlyDictionary<JointType, Joint>>(6);
                List<HandState> leftHandStates = new List<HandState>(6);
                List<HandState> rightHandStates = new List<HandState>(6);
                List<IReadOnlyDictionary<JointType, JointOrientation>> dicJointOrientations_Body = new List<IReadOnlyDictionary<JointType, JointOrientation>>(6);
                HpgHough hpgHough = new HpgHough(MainWindow.MyKinectDrive);

                SpheresList spheresList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Takes the 21 characters after the last backslash of the recording path. A
                // shorter name throws here, and the outer catch logs the error with no rows
                // written.
                string pairCode = filePath.Substring(filePath.LastIndexOf('\\') + 1, 6 + 4 + 10 + 1);

                string pathBody = "";


                // UTF8Encoding(true) writes a byte order mark at the start of the file.
                writer = new CsvFileWriter(path, new System.Text.UTF8Encoding(true));

                CsvRow title = new CsvRow();
                title.Add((Application.Current.TryFindResource("Frame")).ToString());
                title.Add((Application.Current.TryFindResource("MeasureControl_HipExternalAbduction")).ToString());
                title.Add((Application.Current.TryFindResource("MeasureControl_HipInternalAbduction")).ToString());
                title.Add((Application.Current.TryFindResource("MeasureControl_BodyTrunk_Front")).ToString());
                writer.WriteRow(title);

                //角度データ
                double external = 0;
                double internalAbduction = 0;
                double frontSpin = 0;



                pathBody = System.IO.Path.Combine(filePath, "Kinect-Body-" + pairCode + ".kb");

                // Opens the body file and fills the seek cache with one file offset per frame. The
                // loop below uses those offsets to jump straight to each frame.
                Int64 CacheCount = BodyFile.PlayFileGeneric_Open(pathBody, ref file_body, ref _hpgBodySeekCache, ref version);

                for (Int64 frameNumber = frameStart; frameNumber <= frameEnd; frameNumber++)
                {
                    // Frames outside the cache are skipped and get no row at all, so the CSV can
                    // have fewer rows than the requested range.
                    if (frameNumber < _hpgBodySeekCache.Count && frameNumber >= 0)
                    {
                        file_body.Seek(_hpgBodySeekCache[(int)(frameNumber)], SeekOrigin.Begin);

                        BodyFile.PlayFileGeneric_GetFrame(version, file_body, ref relativeTime_Body, ref unixTimeStamp_Body, ref floorClipPlaneTime_Body, ref floorClipPlane_Body, ref InfraredFrame_Body, dicJoints_Body, leftHandStates, rightHandStates, dicJointOrientations_Body);

                        //ANALYSIS
                        if (measureType == MeasureControlType.ANALYSIS)
                        {
                            //書き込み
                            CsvRow raw_1 = new CsvRow();

                            //フレーム番号
                            raw_1.Add(frameNumber.ToString());

                            // With no tracked body, or if the angle computation throws, the row
                            // gets dashes in all three value columns instead of numbers.
                            if (dicJoints_Body.Count >= 1)
                            {
                                try
                                {
                                    // Chooses which body in the frame to use and loads its joints
                                    // into the reusable spheres list before measuring.
                                    playerID = KinectDrive.CalculateBodyID(typeScreen, dicJoints_Body);
                                    MeasureHelper.Charge_NewJointsValues(ref spheresList, floorClipPlane_Body, dicJoints_Body, leftHandStates, rightHandStates, playerID);

                                    double rotateYAxis = 0;
                                    if (side == Side.Right)
                                    {
                                        rotateYAxis = spheresList.DrawCompareBonesOnPlane((int)JointType.SpineMid, (int)JointType.SpineShoulder, (int)JointType.SpineBase, (int)JointType.HipRight, (int)JointType.KneeRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                                    }
                                    else if (side == Side.Left)
                                    {
                                        rotateYAxis = spheresList.DrawCompareBonesOnPlane((int)JointType.SpineMid, (int)JointType.SpineShoulder, (int)JointType.SpineBase, (int)JointType.HipLeft, (int)JointType.KneeLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                                    }

                                    // Same split as on screen, but using >= here. Zero still gives
                                    // both values as 0, so the output matches.
                                    if (rotateYAxis >= 0)
                                    {
                                        external = rotateYAxis;
                                        internalAbduction = 0;
                                    }
                                    else
                                    {
                                        internalAbduction = -rotateYAxis;
                                        external = 0;
                                    }

                                    frontSpin = spheresList.GetEulerAngle2((int)(JointType.SpineMid), (int)(JointType.SpineBase), 0, 0, 1280, 720, true, false, false, true, false, false, false, false)[0];

                                    // Export keeps two decimals ("N2"), unlike the whole-degree
                                    // display.
                                    raw_1.Add(external.ToString("N2"));
                                    raw_1.Add(internalAbduction.ToString("N2"));
                                    raw_1.Add(frontSpin.ToString("N2"));


                                }
                                catch
                                {
                                    raw_1.Add("ー");
                                    raw_1.Add("ー");
                                    raw_1.Add("ー");
                                }
                            }
                            else
                            {
                                raw_1.Add("ー");
                                raw_1.Add("ー");
                                raw_1.Add("ー");
                            }

                            if (raw_1.Count > 0)
                            {
                                writer.WriteRow(raw_1);
                            }
                        }
                        else
                        {
                            // For other measure types only the frame number is written.
                            CsvRow raw_1 = new CsvRow();

                            //フレーム番号
                            raw_1.Add(frameNumber.ToString());

                            if (raw_1.Count > 0)
                            {
                                writer.WriteRow(raw_1);
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // Any failure, including an empty save path, is only logged; whatever rows were
                // already written stay in the file.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                // Closes the writer and the body file whether or not the export succeeded, then
                // returns focus to the main window.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }

                if (file_body != null)
                {
                    file_body.Close();
                }

                if (file_color != null)
                {
                    file_color.Close();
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
        /// Writes "&lt;title&gt;_score.csv" into the given folder: a header row, then one external
        /// and one internal row for the measured side. Each row has a dash in the raw column and
        /// the maximum, with two decimals, in the point column. The trunk angle is not included.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter writer = null;
            try
            {
                writer = new CsvFileWriter(path + "\\" + this.title + "_score.csv");

                CsvRow title = new CsvRow();
                title.Add((Application.Current.TryFindResource("EvaluationFile_Score")).ToString());
                title.Add((Application.Current.TryFindResource("EvaluationFile_ScoreRaw")).ToString());
                title.Add((Application.Current.TryFindResource("EvaluationFile_ScorePoint")).ToString());
                writer.WriteRow(title);

                // If side is neither Left nor Right, only the header row is written.
                if (side == Side.Left)
                {
                    title = new CsvRow();
                    title.Add((Application.Current.TryFindResource("MeasureControl_HipExternalAbduction")).ToString() + " " + (Application.Current.TryFindResource("MeasureControl_LeftSide")).ToString());
                    title.Add("-");
                    title.Add(externalAbduction_Max.ToString("N2"));
                    writer.WriteRow(title);

                    title = new CsvRow();
                    title.Add((Application.Current.TryFindResource("MeasureControl_HipInternalAbduction")).ToString() + " " + (Application.Current.TryFindResource("MeasureControl_LeftSide")).ToString());
                    title.Add("-");
                    title.Add(internalAbduction_Max.ToString("N2"));
                    writer.WriteRow(title);
                }

                if (side == Side.Right)
                {
                    title = new CsvRow();
                    title.Add((Application.Current.TryFindResource("MeasureControl_HipExternalAbduction")).ToString() + " " + (Application.Current.TryFindResource("MeasureControl_RightSide")).ToString());
                    title.Add("-");
                    title.Add(externalAbduction_Max.ToString("N2"));
                    writer.WriteRow(title);

                    title = new CsvRow();
                    title.Add((Application.Current.TryFindResource("MeasureControl_HipInternalAbduction")).ToString() + " " + (Application.Current.TryFindResource("MeasureControl_RightSide")).ToString());
                    title.Add("-");
                    title.Add(internalAbduction_Max.ToString("N2"));
                    writer.WriteRow(title);
                }

                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);

                // The writer is also closed when an error occurs, so the file is not left open
                // after a failed write.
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
        /// Stops and drops the auto-stop timer; the null check makes repeated calls harmless.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        /// <summary>
        /// 最小化ボタン
        /// </summary>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // Minimizing is handled by MeasureHelper, keyed by this window's screen type.
            MeasureHelper.Window_Minimize(typeScreen);
        }
    }
}
