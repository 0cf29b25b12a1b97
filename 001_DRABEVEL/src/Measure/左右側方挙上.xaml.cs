/*
 * Drives a measurement window that shows two shoulder-area angles, two plane-projected angles and
 * a body height for one skeleton, for either the live view or one of two playback slots. Per
 * frame, Paint (inside the OpenGL render) or UpdateInfo computes the values into listDataInfo,
 * then WriteInfo_Thread updates the min/max and pushes text to the window on its dispatcher.
 * Height samples are collected per frame and turned into an average once a second by a
 * DispatcherTimer. Separate paths reread recorded body files: btnCSV_Click writes one CSV row per
 * frame, and Analice writes a score file from the final frames of a recording.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using DRABEVEL.CourseResult;
using DRABEVEL.Component;

using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;
using OpenTK;
using System.Threading;
using static DRABEVEL.OpenTK_Body;
using Microsoft.Kinect;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 左右側方挙上.xaml の相互作用ロジック
    /// </summary>
    public partial class 左右側方挙上 : Window, MeasureControl
    {
        /// <summary>
        /// Backing field for MeasureType; the CSV export below writes data rows only when this
        /// equals MARKER.
        /// </summary>
        MeasureControlType measureType;
        public MeasureControlType MeasureType { get { return measureType; } }
        /// <summary>
        /// Checked by the left-button handler, so the window can be dragged only while this is
        /// true.
        /// </summary>
        public bool IsMovable { get; set; }
        /// <summary>
        /// One displayed readout. Now holds the latest value, and a negative Now means no value is
        /// available. Min starts at 1000 and Max at 0, so the first non-negative sample moves
        /// whichever bound it passes.
        /// </summary>
        class DataInfo
        {
            public string Name { get { return name; } }
            private string name = "";
            public double Max, Min = 1000, Now;
            public DataInfo(string name)
            {
                this.name = name;
            }
        }

        /// <summary>
        /// Ticks once per second and turns the height samples collected since the last tick into
        /// height_AverageFilter.
        /// </summary>
        DispatcherTimer dt_calculateAverage = new DispatcherTimer();
        /// <summary>
        /// Positions are fixed by the constructor: 0 and 1 come from CheckAngle_Spheres, 2 and 3
        /// from DrawCompareBonesOnPlane, and 4 is height. The text boxes, the clipboard text and
        /// the CSV columns all index by these positions.
        /// </summary>
        List<DataInfo> listDataInfo = new List<DataInfo>();
        /// <summary>
        /// 0 is the live view and 1 or 2 a playback slot. It selects the title prefix, which
        /// MeasureHelper reference is cleared on close, and which player the CSV export reads.
        /// </summary>
        byte typeScreen;

        /// <summary>
        /// -1 means no average yet. It is otherwise the last per-second average that
        /// Dt_calculateAverage_Tick computed.
        /// </summary>
        double height_AverageFilter = -1;
		/// <summary>
		/// Each sample is the measured height times 100, truncated to an integer; the window shows
		/// the average with a "cm" suffix.
		/// </summary>
		List<double> height_AverageFilter_list = new List<double>();

		string title;
        string windowsTitle;
        /// <summary>
        /// The setter marshals onto txtTitle's dispatcher, so the title can be set from a non-UI
        /// thread.
        /// </summary>
        public string WindowsTitle
        {
            get { return windowsTitle; }
            set
            {
                windowsTitle = value;
                txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    txtTitle.Text = windowsTitle;
                }));
            }
        }

        DispatcherTimer automaticStop_Timer;
        bool initial = true;
        /// <summary>
        /// Paint sets this to false after computing, so the next UpdateInfo call skips its own
        /// computation and only re-arms the flag. ForceUpdateFlag makes the next UpdateInfo compute
        /// even right after a Paint.
        /// </summary>
        bool updateInfo = true;

        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }
        /// <summary>
        /// Sets the title from the screen type, activates the view toggles and builds the five
        /// readouts in their fixed order. It then starts the one-second height averaging timer.
        /// </summary>
        public 左右側方挙上(string title, byte typeScreen)
        {
            InitializeComponent();

            this.title = title;
            this.typeScreen = typeScreen;

            switch (typeScreen)
            {
                case 0:
                    txtTitle.Text = "LIVE " + title;
                    // Live data has no recorded frames, so CSV export is disabled here;
                    // btnCSV_Click also returns early for this screen type.
                    btnCSV.IsEnabled = false;
                    // While a course is running, the live window cannot be closed with its own
                    // button.
                    if (CourseExecuteHelper.courseExecuteActive == true)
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
            // Kept in the field because the CSV export builds its default file name from it.
            windowsTitle = txtTitle.Text;
            viewData1.Active = true;
            viewData2.Active = true;
            viewData3.Active = true;
            viewData4.Active = true;
            viewData5.Active = true;
            // The height readout stays active but its view toggle is hidden.
            viewData5.Visibility = Visibility.Hidden;



            listDataInfo.Add(new DataInfo("右肩"));
            listDataInfo.Add(new DataInfo("左肩"));
            listDataInfo.Add(new DataInfo("右前後"));
            listDataInfo.Add(new DataInfo("左前後"));
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("MeasureControl_BodyHeight").ToString()));

            // Every tick averages a one-second batch of samples.
            dt_calculateAverage.Interval = new TimeSpan(0, 0, 1);
            dt_calculateAverage.Tick += Dt_calculateAverage_Tick;
            dt_calculateAverage.Start();
        }

        /// <summary>
        /// Averages the batch and then clears it, so each result reflects only the last second. For
        /// samples 170, 172 and 171 the sum is 513, 513 / 3 = 171, and adding 1 gives 172. If the
        /// sum loop throws, the sum is 0 and the result is 0 / count + 1 = 1. An empty batch sets
        /// -1, which the display shows as "ー".
        /// </summary>
        private void Dt_calculateAverage_Tick(object sender, EventArgs e)
        {
            if (height_AverageFilter_list.Count > 0)
            {
                double work = 0;
                try
                {
                    foreach (double item in height_AverageFilter_list)
                    {
                        work += item;
					}
                }
                catch
				{
					work = 0;
				}
                height_AverageFilter = work / height_AverageFilter_list.Count + 1;
                height_AverageFilter_list.Clear();
            }
            else
                height_AverageFilter = -1;
        }

        /// <summary>
        /// Computes the readouts without drawing. The camera angles and resolution are zero, and
        /// the drawing flag passed to DrawCompareBonesOnPlane is false. When a Paint has just
        /// computed them, this call only re-arms updateInfo.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            if (updateInfo == true)
            {
                float _angleX = 0f, _angleY = 0f;
                int _resolution_w = 0, _resolution_h = 0;
                bool _kagami = true;
                float _work;

                listDataInfo[0].Now = sphereList.CheckAngle_Spheres(8, 9, 20);
                listDataInfo[1].Now = sphereList.CheckAngle_Spheres(4, 5, 20);

                // A negative height means none is available. Clearing the batch makes the next
                // average use only samples collected after a valid height returns.
                _work = MeasureBody.BodyHeight_WithPrecission(sphereList, typeScreen);
                if (_work < 0)
                {
                    listDataInfo[4].Now = -1;
					height_AverageFilter_list.Clear();
				}
                else
                {
					height_AverageFilter_list.Add((int)(_work * 100.0f));
					// Now takes the last per-second average, not this sample, so the shown height
					// can lag by up to one timer tick.
					listDataInfo[4].Now = height_AverageFilter;
				}
                // The two calls differ only in the sphere pair (8, 9 or 4, 5) and in the boolean
                // right after _kagami.
                listDataInfo[2].Now = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 8, 9, _angleX, _angleY, _resolution_w, _resolution_h, _kagami, true, false, SpheresList.TypeOfAngleDivision._270);
                listDataInfo[3].Now = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 4, 5, _angleX, _angleY, _resolution_w, _resolution_h, _kagami, false, false, SpheresList.TypeOfAngleDivision._270);

                WriteInfo_Thread();
            }
            else
                updateInfo = true;
        }

        /// <summary>
        /// Runs inside the OpenGL frame. It draws angle labels for entries 0 and 1 when their views
        /// are active, and draws the plane comparisons when views 3 and 4 are active. The values
        /// are computed whether or not their views are shown. It then sets updateInfo to false so
        /// the following UpdateInfo call does not recompute.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            listDataInfo[0].Now = sphereList.CheckAngle_Spheres(8, 9, 20);
            if (viewData1.Active == true)
            {
                // Arc_line yields the point where the label is placed. The Push/PopMatrix pair
                // keeps this translation and rotation from leaking into later drawing.
                Vector3 box = _3D_geometric.Arc_line(sphereList.GetPositionSphere(8), sphereList.GetPositionSphere(9), sphereList.GetPositionSphere(20), listDataInfo[0].Now, 1, 30);
                GL.PushMatrix();
                GL.Translate(box.X, box.Y, box.Z);
                // Reverses the camera rotation so the label faces the viewer. For example, angleX
                // = 30 gives 330, which is -30 degrees about Y.
                float rotateY = 360 - angleX % 360;
                GL.Rotate(rotateY, 0, 1, 0);
                float rotateX = 360 - angleY % 360;
                GL.Rotate(rotateX, 1, 0, 0);

                string str;

                str = string.Format("{0:N0}", listDataInfo[0].Now) + "°";
                _2DTextDisplay i3DTxtDraw = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(85, 30),
                    System.Drawing.Color.White, 24);
                i3DTxtDraw.AddLine(str, new System.Drawing.PointF(0f, 0f), 0);
                // The label's X offset flips sign with the mirror flag (0.2 vs -0.2), so it stays
                // on the same visual side.
                if (kagami == true)
                    i3DTxtDraw.Draw3D(0.2, -0.2, 0, kagami, 1, 0.6);
                else
                    i3DTxtDraw.Draw3D(-0.2, -0.2, 0, kagami, 1, 0.6);
                GL.PopMatrix();
            }

            listDataInfo[1].Now = sphereList.CheckAngle_Spheres(4, 5, 20);
            if (viewData2.Active == true)
            {
                Vector3 box = _3D_geometric.Arc_line(sphereList.GetPositionSphere(4), sphereList.GetPositionSphere(5), sphereList.GetPositionSphere(20), listDataInfo[1].Now, 1, 30);
                GL.PushMatrix();
                GL.Translate(box.X, box.Y, box.Z);
                float rotateY = 360 - angleX % 360;
                GL.Rotate(rotateY, 0, 1, 0);
                float rotateX = 360 - angleY % 360;
                GL.Rotate(rotateX, 1, 0, 0);

                string str;

                str = string.Format("{0:N0}", listDataInfo[1].Now) + "°";
                _2DTextDisplay i3DTxtDraw = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(85, 30),
                    System.Drawing.Color.White, 24);
                i3DTxtDraw.AddLine(str, new System.Drawing.PointF(0f, 0f), 0);
                if (kagami == true)
                    i3DTxtDraw.Draw3D(0.2, -0.2, 0, kagami, 1, 0.6);
                else
                    i3DTxtDraw.Draw3D(-0.2, -0.2, 0, kagami, 1, 0.6);
                GL.PopMatrix();
            }

            float _work;

            _work = MeasureBody.BodyHeight_WithPrecission(sphereList, typeScreen);
            if (_work < 0)
            {
                listDataInfo[4].Now = -1;
                height_AverageFilter_list.Clear();
			}
            else
            {
				height_AverageFilter_list.Add((int)(_work * 100.0f));
				listDataInfo[4].Now = height_AverageFilter;
			}
            // The view flag is passed as the drawing switch, so entries 2 and 3 are still computed
            // when their views are off.
            listDataInfo[2].Now = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 8, 9, angleX, angleY, resolution_w, resolution_h, kagami, true, viewData3.Active, SpheresList.TypeOfAngleDivision._270);
            listDataInfo[3].Now = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 4, 5, angleX, angleY, resolution_w, resolution_h, kagami, false, viewData4.Active, SpheresList.TypeOfAngleDivision._270);

            WriteInfo_Thread();
            updateInfo = false;
        }
        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }
        /// <summary>
        /// Each call starts a new thread. It folds every non-negative Now into Min and Max, then
        /// uses a blocking Dispatcher.Invoke to write the texts on the window's UI thread.
        /// </summary>
        void WriteInfo_Thread()
        {
            Thread thread = new Thread(new ThreadStart(() =>
            {
                if (initial == true)
                {
                    initial = false;
                }

                foreach (DataInfo tmp in listDataInfo)
                {
                    // Negative values mean no data and must not become a new minimum.
                    if (tmp.Now < 0)　continue;
                    if (tmp.Now < tmp.Min) tmp.Min = tmp.Now;
                    if (tmp.Now > tmp.Max) tmp.Max = tmp.Now;
                }

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // Entries 0, 1 and 4 show "ー" when negative; entries 2 and 3 are shown as-is,
                    // including negative values.
                    txtData1_Now.Text = (listDataInfo[0].Now >= 0) ? listDataInfo[0].Now.ToString("N0") + "°" : "ー"; ;
                    txtData2_Now.Text = (listDataInfo[1].Now >= 0) ? listDataInfo[1].Now.ToString("N0") + "°" : "ー"; ;
                    txtData3_Now.Text = listDataInfo[2].Now.ToString("N0") + "°";
                    txtData4_Now.Text = listDataInfo[3].Now.ToString("N0") + "°";
                    txtData5_Now.Text = (listDataInfo[4].Now >= 0) ? listDataInfo[4].Now.ToString("N0") + "cm" : "ー";
                }));
            }));
            thread.Start();
        }

        /// <summary>
        /// Clears the helper's reference for this screen type so it no longer addresses a closed
        /// window, and resets the live comment text.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            switch (typeScreen)
            {
                case 0: MeasureHelper.measureControlLive = null; break;
                case 1: MeasureHelper.measureControlPlay1 = null; break;
                case 2: MeasureHelper.measureControlPlay2 = null; break;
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
                this.DragMove();
        }

        /// <summary>
        /// Copies the current Now values with their names. Unlike the window, it has no "ー"
        /// substitution, so a missing height prints as -1.
        /// </summary>
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            _2DTextDisplay_ClipBoardManage drawClipBoard = new _2DTextDisplay_ClipBoardManage();
            drawClipBoard.Add(Application.Current.TryFindResource("MeasureControl_Current").ToString() + "　：" + Environment.NewLine +
                              "    " +
                                listDataInfo[0].Name + " " + listDataInfo[0].Now.ToString("N0") + "°    " +
                                listDataInfo[1].Name + " " + listDataInfo[1].Now.ToString("N0") + "°    " +
                                listDataInfo[2].Name + " " + listDataInfo[2].Now.ToString("N0") + "°    " +
                                listDataInfo[3].Name + " " + listDataInfo[3].Now.ToString("N0") + "°    " +
                                listDataInfo[4].Name + " " + listDataInfo[4].Now.ToString("N0") + "cm" 
                              );
            drawClipBoard.CopyToclipBoard = true;
            drawClipBoard.Flush();

            // Brings the main window to the front. Setting Topmost to true and then false raises
            // it without leaving it pinned on top.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }
        /// <summary>
        /// Can be called from any thread; the reset itself runs on the window's dispatcher. The
        /// handler ignores its null arguments.
        /// </summary>
        public void Reset()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                btnReset_Click(null, null);
            }));
        }
        /// <summary>
        /// Restores Max 0, Min 1000 and Now 0, and blanks the texts. The height sample batch and
        /// the current average are not cleared, so the height can reappear after the next tick.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            foreach (DataInfo tmp in listDataInfo)
            {
                tmp.Max = 0;
                tmp.Min = 1000;
                tmp.Now = 0;
            }

            initial = true;
            txtData1_Now.Text = "ー";
            txtData2_Now.Text = "ー";
            txtData3_Now.Text = "ー";
            txtData4_Now.Text = "ー";
            txtData5_Now.Text = "ー";

            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Exports one CSV row per frame of the playback slot's selected range by rereading the
        /// recorded body and marker files. The values are computed with the same calls as the live
        /// display. Live windows return before any dialog is shown.
        /// </summary>
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            // Default format version. The open calls take it by ref and can replace it with the
            // version found in the file.
            byte version = 3;
            string path = "";
            FileStream skeleton = null;
            FileStream marker = null;
            List<Int64> skeletonPosition = new List<Int64>();
            List<Int64> markerPosition = new List<Int64>();
            CsvFileWriter writer = null;
            short activetedBodyIndex = 0;
            string oPath = "";

            System.Windows.Forms.SaveFileDialog sf = new System.Windows.Forms.SaveFileDialog();
            sf.Filter = @"CSV File|*.csv";
            sf.Title = "Save a CSV File";
            // The previous choice is stored as the full selected file name and reused as the
            // dialog's starting location.
            if (MeasureHelper.beforeSelectedFolder == "")
                sf.InitialDirectory = HpgSettings.HpgDocFolder;
            else
                sf.InitialDirectory = MeasureHelper.beforeSelectedFolder;

            SpheresList markerSphereList = null;

            long frameFirst = 0;
            long frameNum = 0;

            if (typeScreen == 1)
            {
                frameFirst = (long)WorkSpace.workSpace_playerControl1.startFrame;
                frameNum = (long)WorkSpace.workSpace_playerControl1.endFrame;
                path = WorkSpace.workSpace_playerControl1.FileName;
                activetedBodyIndex = MainWindow.ActiveBody1;
                if (measureType == MeasureControlType.MARKER)
                {
                    markerSphereList = OpenTK_Body.GetCopyOfMarkerSpheresList(1);
                }
            }
            else if (typeScreen == 2)
            {
                frameFirst = (long)WorkSpace.workSpace_playerControl2.startFrame;
                frameNum = (long)WorkSpace.workSpace_playerControl2.endFrame;
                path = WorkSpace.workSpace_playerControl2.FileName;
                activetedBodyIndex = MainWindow.ActiveBody2;
                if (measureType == MeasureControlType.MARKER)
                {
                    markerSphereList = OpenTK_Body.GetCopyOfMarkerSpheresList(2);
                }
            }
            else
            {
                return;
            }

            // The default name carries the patient code, the window title and the inclusive frame
            // range.
            sf.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + frameFirst.ToString() + "-" + frameNum.ToString() + ".csv";
            if (sf.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            if (sf.FileName != "")
            {
                oPath = sf.FileName;
                MeasureHelper.beforeSelectedFolder = oPath;
            }
            try
            {
                long timeStampPLAY = 0;
                long timeStampPC = 0;
                TimeSpan relativeTime = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
                ushort maxBodies = 0;
                List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> leftHandStates = new List<HandState>();
                List<HandState> rightHandStates = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                HpgHough hpgHough = new HpgHough(MainWindow.MyKinectDrive);

                SpheresList bone_sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Takes 21 characters after the last backslash of the recording folder. Both
                // record file names below are built from this part.
                string fileName = path.Substring(path.LastIndexOf('\\') + 1, 21);
                string fullPath = "";

                writer = new CsvFileWriter(oPath);
                CsvRow row = new CsvRow();
                row.Add(Application.Current.TryFindResource("Frame").ToString());
                row.Add(listDataInfo[0].Name);
                row.Add(listDataInfo[1].Name);
                row.Add(listDataInfo[2].Name);
                row.Add(listDataInfo[3].Name);
                row.Add(listDataInfo[4].Name);
                writer.WriteRow(row);

                // These locals shadow the fields, so exporting does not disturb the live height
                // average.
                double height_AverageFilter = 0;
                List<double> height_AverageFilter_list = new List<double>();

                fullPath = System.IO.Path.Combine(path, "Kinect-Body-" + fileName + ".kb");
                // Fills skeletonPosition and markerPosition with per-frame byte offsets, so any
                // frame can be reached by Seek.
                Int64 recordTimePASS = BodyFile.PlayFileGeneric_Open(fullPath, ref skeleton, ref skeletonPosition, ref version);

                fullPath = System.IO.Path.Combine(path, "Kinect-Marker-" + fileName + ".km");
                BodyFile.PlayFileMarkerGeneric_Open(fullPath, ref marker, ref markerPosition, ref version);

                // The range is inclusive. Frames outside the recorded offsets are skipped, and
                // marker offsets are indexed by the same frame number.
                for (long i = frameFirst; i <= frameNum; i++)
                {
                    if (i >= skeletonPosition.Count || i < 0) continue;

                    // The marker frame is read before the skeleton frame, and both stream
                    // positions are set from the frame's offsets first.
                    marker.Seek(markerPosition[(int)i], SeekOrigin.Begin);
                    skeleton.Seek(skeletonPosition[(int)i], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrameMarker(version, ref hpgHough, marker, ref timeStampPLAY);
                    BodyFile.PlayFileGeneric_GetFrame(version, skeleton, ref timeStampPLAY, ref timeStampPC, ref relativeTime, ref floorClipPlane, ref maxBodies,
                                                       joints, leftHandStates, rightHandStates, jointOrientations);

                    // Rows, including the frame number, are added only in MARKER mode; otherwise
                    // the file has just the header row.
                    if (measureType == MeasureControlType.MARKER)
                    {
                        CsvRow csvString = new CsvRow();
                        csvString.Add(i.ToString());

                        if (joints.Count >= 1)
                        {
                            try
                            {
                                // The body is chosen again for every frame, because which body is
                                // tracked can change between frames.
                                activetedBodyIndex = (short)KinectDrive.CalculateBodyID(typeScreen, joints);
                                MeasureHelper.Charge_NewJointsValues(ref bone_sphereList, floorClipPlane, joints, leftHandStates, rightHandStates, activetedBodyIndex);

                                csvString.Add(bone_sphereList.CheckAngle_Spheres(8, 9, 20).ToString("N2"));
                                csvString.Add(bone_sphereList.CheckAngle_Spheres(4, 5, 20).ToString("N2"));
                                // A fixed 1280x720 size, zero camera angles and a false drawing
                                // flag make this a pure calculation.
                                csvString.Add(bone_sphereList.DrawCompareBonesOnPlane(2, -2, -2, 8, 9, 0f, 0f, 1280, 720,
                                    true, true, false, SpheresList.TypeOfAngleDivision._270).ToString("N2"));
                                csvString.Add(bone_sphereList.DrawCompareBonesOnPlane(2, -2, -2, 4, 5, 0f, 0f, 1280, 720,
                                    true, false, false, SpheresList.TypeOfAngleDivision._270).ToString("N2"));
                                float _work = MeasureBody.BodyHeight_WithPrecission(bone_sphereList, typeScreen);
                                if (_work < 0)
                                {
                                    csvString.Add("ー");
                                    height_AverageFilter_list.Clear();
                                }
                                else
                                {
                                    // The samples form a sliding window of at most 30. On the 31st
                                    // valid frame the oldest sample is dropped before the new one
                                    // is added. Samples 170 and 172 give 171 + 1 = 172.
                                    if (height_AverageFilter_list.Count >= 30)
                                        height_AverageFilter_list.RemoveAt(0);
                                    height_AverageFilter_list.Add((int)(_work * 100.0f));
                                    height_AverageFilter = 0;
                                    foreach(double item in height_AverageFilter_list)
                                        height_AverageFilter += item;
                                    if (height_AverageFilter_list.Count > 0)
                                        height_AverageFilter = height_AverageFilter / height_AverageFilter_list.Count + 1;
                                    else
                                        height_AverageFilter += 1;

                                    csvString.Add(height_AverageFilter.ToString("N0"));
                                }
                            }
                            catch
                            {
                                csvString.Add("ー");
                                csvString.Add("ー");
                                csvString.Add("ー");
                                csvString.Add("ー");
                                csvString.Add("ー");
                            }
                        }
                        else
                        {
                            // A frame with no bodies also gets five "ー" columns.
                            csvString.Add("ー");
                            csvString.Add("ー");
                            csvString.Add("ー");
                            csvString.Add("ー");
                            csvString.Add("ー");
                        }
                        if (csvString.Count > 0)
                            writer.WriteRow(csvString);
                    }
                }
            }
            finally
            {
                // Runs on success or on an exception. It closes the CSV writer and both record
                // streams, then returns focus to the main window.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }


                if (skeleton != null)
                    skeleton.Close();
                if (marker != null)
                    marker.Close();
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
        /// Writes a three-column score file named after the title into the given folder. It uses
        /// the current Now values, not Max, in the order 0, 1, 4, 2, 3, with "-" in the middle
        /// column.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter writer = null;
            try
            {
                writer = new CsvFileWriter(path + "\\" + title + "_score.csv");
                CsvRow row = new CsvRow();
                row.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString()); row.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString()); row.Add(Application.Current.TryFindResource("EvaluationFile_ScorePoint").ToString());
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add(listDataInfo[0].Name); row.Add("-"); row.Add(listDataInfo[0].Now.ToString("N0"));
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add(listDataInfo[1].Name); row.Add("-"); row.Add(listDataInfo[1].Now.ToString("N0"));
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add(listDataInfo[4].Name); row.Add("-"); row.Add(listDataInfo[4].Now.ToString("N0"));
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add(listDataInfo[2].Name); row.Add("-"); row.Add(listDataInfo[2].Now.ToString("N0"));
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add(listDataInfo[3].Name); row.Add("-"); row.Add(listDataInfo[3].Now.ToString("N0"));
                writer.WriteRow(row);

                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged at Debug level and not rethrown; the writer is still closed.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
        }
        /// <summary>
        /// Hands focus back to the main window as soon as this window has loaded.
        /// </summary>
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
        /// Safe to call when no timer exists; otherwise it stops the timer and drops it.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if(automaticStop_Timer != null)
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
        /// Rereads a recording folder on its own and computes the readouts for the last five frames
        /// of the saved range. It writes the same score file layout as RecordMaxScore. Errors
        /// anywhere are logged, not thrown, and the body stream is always closed.
        /// </summary>
        public void Analice(string path)
        {
            long timeStampPLAY = 0;
            long timeStampPC = 0;
            TimeSpan relativeTime = TimeSpan.Zero;
            Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
            ushort maxBodies = 0;
            List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
            List<HandState> leftHandStates = new List<HandState>();
            List<HandState> rightHandStates = new List<HandState>();
            List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
            FileStream skeleton = null;
            try
            {
                byte version = 3;
                List<Int64> skeletonPosition = new List<Int64>();
                // Uses the same 21-character part of the folder name as the CSV export to find the
                // body file.
                string fullPath = System.IO.Path.Combine(path, "Kinect-Body-" + path.Substring(path.LastIndexOf('\\') + 1, 21) + ".kb");
                Int64 recordTimePASS = BodyFile.PlayFileGeneric_Open(fullPath, ref skeleton, ref skeletonPosition, ref version);
                short activetedBodyIndex = 0;

                long frameFirst, frameNum;

                // A saved range is used only when both ends are non-negative. Otherwise the last
                // frame index is taken from the value returned by the open call.
                FileStateSave info = new FileStateSave(path + "\\FileState.info");
                if (info.fileStateInfo.Start_Frame >= 0 && info.fileStateInfo.End_Frame >= 0)
                {
                    frameFirst = info.fileStateInfo.Start_Frame;
                    frameNum = info.fileStateInfo.End_Frame;
                }
                else
                {
                    frameFirst = 0;
                    frameNum = recordTimePASS;
                }

                // The end frame is loaded once before the loop to fill bone_sphereList.
                skeleton.Seek(skeletonPosition[(int)frameNum], SeekOrigin.Begin);
                BodyFile.PlayFileGeneric_GetFrame(version, skeleton, ref timeStampPLAY, ref timeStampPC, ref relativeTime, ref floorClipPlane, ref maxBodies,
                                                   joints, leftHandStates, rightHandStates, jointOrientations);
                SpheresList bone_sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
                activetedBodyIndex = (short)KinectDrive.CalculateBodyID(typeScreen, joints);
                MeasureHelper.Charge_NewJointsValues(ref bone_sphereList, floorClipPlane, joints, leftHandStates, rightHandStates, activetedBodyIndex);

                double newData1, newData2, newData3, newData4, newData5;
                newData1 = newData2 = newData3 = newData4 = newData5 = 0;
                List<double> height_AverageFilter_list = new List<double>();

                // Visits five frames inclusive. For frameNum = 100 they are 96 through 100. A
                // frameNum below 4 gives a negative offset index, which throws; the outer catch
                // then logs it and no score file is written.
                for (long idx = frameNum - 4; idx <= frameNum; idx++)
                {
                    skeleton.Seek(skeletonPosition[(int)idx], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(version, skeleton, ref timeStampPLAY, ref timeStampPC, ref relativeTime, ref floorClipPlane, ref maxBodies,
                                                       joints, leftHandStates, rightHandStates, jointOrientations);
                    activetedBodyIndex = (short)KinectDrive.CalculateBodyID(typeScreen, joints);
                    MeasureHelper.Charge_NewJointsValues(ref bone_sphereList, floorClipPlane, joints, leftHandStates, rightHandStates, activetedBodyIndex);

                    float _angleX = 0f, _angleY = 0f;
                    int _resolution_w = 0, _resolution_h = 0;
                    bool _kagami = true;

                    float _work;
                    _work = MeasureBody.BodyHeight_WithPrecission(bone_sphereList, typeScreen);
                    if (_work < 0)
                    {
                        // If the last visited frame has no height, the score file records -1 for
                        // height.
                        newData5 = -1;
                        // This uses a height list local to this analysis, so live frames do not
                        // add samples to it.
                        height_AverageFilter_list.Clear();
                    }
                    else
                    {
                        height_AverageFilter_list.Add((int)(_work * 100.0f));
                        // The height written here is the average of the valid samples from these
                        // frames, plus one, as in the live and CSV averages.
                        double heightSum = 0;
                        foreach (double item in height_AverageFilter_list)
                            heightSum += item;
                        newData5 = heightSum / height_AverageFilter_list.Count + 1;
                    }
                    // These four are overwritten on each pass, so the file gets the angles of the
                    // final frame only.
                    newData1 = bone_sphereList.CheckAngle_Spheres(8, 9, 20);
                    newData2 = bone_sphereList.CheckAngle_Spheres(4, 5, 20);
                    newData3 = bone_sphereList.DrawCompareBonesOnPlane(2, -2, -2, 8, 9, _angleX, _angleY, _resolution_w, _resolution_h, _kagami, true, false, SpheresList.TypeOfAngleDivision._270);
                    newData4 = bone_sphereList.DrawCompareBonesOnPlane(2, -2, -2, 4, 5, _angleX, _angleY, _resolution_w, _resolution_h, _kagami, false, false, SpheresList.TypeOfAngleDivision._270);
                }
                CsvFileWriter writer = null;
                try
                {
                    // Uses the same file name as RecordMaxScore, so both methods target one score
                    // file for the same title.
                    writer = new CsvFileWriter(path + "\\" + title + "_score.csv");
                    CsvRow row = new CsvRow();
                    row.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString()); row.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString()); row.Add(Application.Current.TryFindResource("EvaluationFile_ScorePoint").ToString());
                    writer.WriteRow(row);
                    row = new CsvRow();
                    row.Add(listDataInfo[0].Name); row.Add("-"); row.Add(newData1.ToString("N0"));
                    writer.WriteRow(row);
                    row = new CsvRow();
                    row.Add(listDataInfo[1].Name); row.Add("-"); row.Add(newData2.ToString("N0"));
                    writer.WriteRow(row);
                    row = new CsvRow();
                    row.Add(listDataInfo[4].Name); row.Add("-"); row.Add(newData5.ToString("N0"));
                    writer.WriteRow(row);
                    row = new CsvRow();
                    row.Add(listDataInfo[2].Name); row.Add("-"); row.Add(newData3.ToString("N0"));
                    writer.WriteRow(row);
                    row = new CsvRow();
                    row.Add(listDataInfo[3].Name); row.Add("-"); row.Add(newData4.ToString("N0"));
                    writer.WriteRow(row);

                    if (writer != null)
                    {
                        writer.Close();
                        writer.Dispose();
                        writer = null;
                    }
                }
                catch (Exception ex)
                {
                    // A failure while writing is logged here, and the writer is closed.
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    if (writer != null)
                    {
                        writer.Close();
                        writer.Dispose();
                        writer = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from opening or reading the recording end here, which skips writing the
                // score file.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                if (skeleton != null)
                    skeleton.Close();
            }
        }
    }
}
