/*
 * Runs a floating WPF window that measures seven angles and shows each one's current, maximum and
 * minimum value. In bone mode the angles come from three Kinect joints; in marker mode they come
 * from up to four marker spheres. Paint computes the values and draws overlays on every rendered
 * frame. UpdateInfo only recomputes when Paint has not run since its last call. Both hand off to
 * WriteInfo_Thread, which updates the running extremes on a worker thread and then writes the text
 * through the dispatcher. The buttons copy the values, reset them, or export a per-frame CSV for
 * the two playback screens, and closing the window clears its screen's slot in MeasureHelper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using DRABEVEL.Component;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 角度.xaml の相互作用ロジック
    /// </summary>
    public partial class 角度 : MeasureControl
    {
        /// <summary>
        /// Only the marker constructor assigns this field. Every compute path branches on whether
        /// it equals BONE.
        /// </summary>
        MeasureControlType measureType;
        public MeasureControlType MeasureType { get { return measureType; } }

        //0-Live,1-Play1,2-Play2
        byte typeScreen;

        //ボーンで計測する場合に部位が入る
        JointType joint_index1;
        JointType joint_index2;
        JointType joint_index3;

        /// <summary>
        /// Checked on every left-button press, so the window can be dragged only while this is
        /// true.
        /// </summary>
        public bool IsMovable { set; get; }

        string windowsTitle;
        public string WindowsTitle
        {
            set
            {
                // The field is stored first, so the getter returns the new title right away, even
                // before the dispatcher has run the text update.
                windowsTitle = value;
                // Invoke lets callers on other threads set the title, because txtTitle can only be
                // touched on its own UI thread.
                txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    txtTitle.Text = windowsTitle;
                }));
            }
            get { return windowsTitle; }
        }

        #region "ForWPF"
        /// <summary>
        /// Holds one measured angle and its running extremes. Min starts at 1000, but the first
        /// WriteInfo_Thread run overwrites both extremes with the first reading.
        /// </summary>
        private class DataInfo
        {
            public double Max;
            public double Now;

            public string Name { get { return name; } }
            private string name = "";
            /// <summary>
            /// A sentinel above the largest real reading, so any real reading is smaller. The
            /// initial flag in WriteInfo_Thread also reseeds it directly.
            /// </summary>
            public double Min = 1000;

            public DataInfo(string name)
            {
                this.name = name;
            }
        }
        /// <summary>
        /// Always holds seven entries in a fixed order. Index 0 is the main angle, 1–3 are the
        /// first pair's three plane angles, and 4–6 are the second pair's. Every display, clipboard
        /// and CSV routine indexes it by these positions.
        /// </summary>
        private List<DataInfo> listDataInfo = new List<DataInfo>();
        #endregion

        #region "ForWPF"
        /// <summary>
        /// 角度情報のみの計測
        /// </summary>
        public 角度(string title, string bone_name1, string bone_name2,
            JointType joint_index1, JointType joint_index2, JointType joint_index3, byte typeScreen)
        {
            // InitializeComponent has to run before InitializeClass, because InitializeClass
            // writes to the XAML text boxes and buttons.
            InitializeComponent();

            this.joint_index1 = joint_index1;
            this.joint_index2 = joint_index2;
            this.joint_index3 = joint_index3;

            InitializeClass(title, bone_name1, bone_name2, typeScreen);
        }
        /// <summary>
        /// 位置情報のみの計測
        /// </summary>
        public 角度(string title, string bone_name1, string bone_name2, byte typeScreen)
        {
            // Set before InitializeComponent. InitializeClass does not read it, so the order only
            // matters for code that might run during component creation.
            measureType = MeasureControlType.MARKER;

            InitializeComponent();

            InitializeClass(title, bone_name1, bone_name2, typeScreen);
        }

        private void InitializeClass(string title, string bone_name1, string bone_name2, byte typeScreen)
        {
            this.typeScreen = typeScreen;

            // Screen 0 is live capture: CSV export is turned off, and Close is also turned off
            // while a course execution is active. Screens 1 and 2 put their playback file name in
            // front of the title.
            switch (typeScreen)
            {
                case 0:
                    txtTitle.Text = "LIVE " + title;
                    btnCSV.IsEnabled = false;

                    if (global::DRABEVEL.CourseResult.CourseExecuteHelper.courseExecuteActive)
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

            // Copies the composed text, such as "LIVE " plus the title, so the getter and the CSV
            // default file name match what is displayed.
            windowsTitle = txtTitle.Text;

            // Only the main-angle overlay starts switched on. The other six flags control which
            // plane-angle overlays Paint passes on to the drawing calls.
            viewData1.Active = true;
            viewData2.Active = false;
            viewData3.Active = false;
            viewData4.Active = false;
            viewData5.Active = false;
            viewData6.Active = false;
            viewData7.Active = false;

            // Adds the entries in index order. Entries 1–3 and 4–6 reuse the same three resource
            // names and are told apart only by the subTitle1 or subTitle2 text placed in front of
            // them.
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("Angle").ToString()));
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Front").ToString()));
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Sagittal").ToString()));
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Horizontal").ToString()));
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Front").ToString()));
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Sagittal").ToString()));
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("ContextMenu_BasicPlaneAngle_Horizontal").ToString()));

            txtData1_Name.Text = title;

            // These labels go in front of entries 1–3 (subTitle1) and 4–6 (subTitle2) in the
            // clipboard text and the CSV header.
            subTitle1.Text = bone_name1 + ' ' + Application.Current.TryFindResource("MeasureControl_ReferencePlane").ToString();
            subTitle2.Text = bone_name2 + ' ' + Application.Current.TryFindResource("MeasureControl_ReferencePlane").ToString();
        }
        #endregion

        #region "ForPaint"
        /// <summary>
        /// Paint clears this flag and UpdateInfo sets it again. So UpdateInfo skips exactly one
        /// computation after each Paint and otherwise computes on every call.
        /// </summary>
        bool updateInfo = true;
        public void ForceUpdateFlag()
        {
            // Makes the next UpdateInfo call compute even if Paint has just run.
            updateInfo = true;
        }
        public void UpdateInfo(SpheresList sphereList)
        {
            // Example sequence: Paint (flag false), then UpdateInfo skips and sets the flag true,
            // then UpdateInfo computes, then UpdateInfo computes again.
            if (updateInfo)
            {
                // Zero camera angles and resolution are passed with false overlay flags, which is
                // where Paint passes the viewData flags.
                float a_angleX = 0;
                float a_angleY = 0;
                int resolution_w = 0;
                int resolution_h = 0;
                bool checkColor = true;
                bool kagami = false;

                if (measureType == MeasureControlType.BONE)
                {
                    // Bone mode fills all seven entries from the three joints, with no check on
                    // the sphere count.
                    listDataInfo[0].Now = sphereList.CheckAngle_Spheres((int)joint_index1, (int)joint_index2, (int)joint_index3);

                    double[] ret = sphereList.GetEulerAngle2((int)joint_index2, (int)joint_index1, a_angleX, a_angleY, resolution_w, resolution_h,
                        true, true, true, checkColor, false, kagami, kagami, kagami);
                    listDataInfo[1].Now = ret[0];
                    listDataInfo[2].Now = ret[1];
                    listDataInfo[3].Now = ret[2];

                    ret = sphereList.GetEulerAngle2((int)joint_index1, (int)joint_index3, a_angleX, a_angleY, resolution_w, resolution_h,
                        true, true, true, checkColor, false, kagami, kagami, kagami);
                    listDataInfo[4].Now = ret[0];
                    listDataInfo[5].Now = ret[1];
                    listDataInfo[6].Now = ret[2];
                }
                else
                {
                    // Marker mode needs 2 spheres for entries 1–3 and 4 spheres for entries 0 and
                    // 4–6. With 3 spheres, entries 0 and 4–6 keep their previous values.
                    if (sphereList.Count >= 2)
                    {
                        double[] ret = sphereList.GetEulerAngle3(1, 0, a_angleX, a_angleY, resolution_w, resolution_h,
                            true, true, true, checkColor, true, kagami, kagami, kagami);
                        listDataInfo[1].Now = ret[0];
                        listDataInfo[2].Now = ret[1];
                        listDataInfo[3].Now = ret[2];
                    }

                    if (sphereList.Count >= 4)
                    {
                        // Turned on before DrawCompare_TwoMarker, the call that returns the angle
                        // between the marker pair (0,1) and the marker pair (2,3).
                        sphereList.TwoMarkerCompare = true;
                        listDataInfo[0].Now = sphereList.DrawCompare_TwoMarker(0, 1, 2, 3, a_angleX, a_angleY, resolution_w,
                            resolution_h, checkColor, kagami);

                        double[] ret2 = sphereList.GetEulerAngle3(3, 2, a_angleX, a_angleY, resolution_w, resolution_h,
                            true, true, true, checkColor, true, kagami, kagami, kagami);
                        listDataInfo[4].Now = ret2[0];
                        listDataInfo[5].Now = ret2[1];
                        listDataInfo[6].Now = ret2[2];
                    }
                }

                // Min, max and text are refreshed only when a computation actually ran. The skip
                // branch below starts no thread.
                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }
        }
        /// <summary>
        /// Called once per rendered frame. It does the same computations as UpdateInfo, but with
        /// the real camera angles, resolution and mirror flag, and it draws the overlays whose
        /// viewData flag is active.
        /// </summary>
        public void Paint(SpheresList sphereList,
            float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            if (measureType == MeasureControlType.BONE)
            {
                #region "部位計測"
                // Computed before the overlay block because the arc and the label both use this
                // value.
                listDataInfo[0].Now = sphereList.CheckAngle_Spheres((int)joint_index1, (int)joint_index2, (int)joint_index3);

                double[] ret;

                if (viewData1.Active)
                {
                    //角度表示
                    Vector3 center = _3D_geometric.Arc_line(
                        sphereList.GetPositionSphere((int)joint_index1),
                        sphereList.GetPositionSphere((int)joint_index2),
                        sphereList.GetPositionSphere((int)joint_index3),
                        listDataInfo[0].Now, 1, 30);

                    // Push and Pop keep the translate and rotations local to the label, so the
                    // following GetEulerAngle2 calls draw in the unchanged matrix.
                    GL.PushMatrix();
                    GL.Translate(center.X, center.Y, center.Z);

                    // Undoes the camera's orbit so the text faces the viewer. C# % keeps the sign:
                    // angleX 450 gives 360−90 = 270, and angleX −30 gives 360−(−30) = 390.
                    float angle_y = (360 - (angleX % 360));
                    GL.Rotate(angle_y, 0.0f, 1.0f, 0.0f);

                    float angle_x = (360 - (angleY % 360));
                    GL.Rotate(angle_x, 1.0f, 0.0f, 0.0f);

                    _2DTextDisplay text = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h),
                        new System.Drawing.Size(85, 30), System.Drawing.Color.White, 24);
                    // N0 rounds to a whole number, so 47.6 is shown as "48°".
                    string degree = string.Format("{0:N0}", listDataInfo[0].Now) + "°";
                    text.AddLine(degree, new System.Drawing.PointF(0, 0));

                    // In mirror mode the x offset changes sign (0.2 instead of −0.2), so the label
                    // stays on the same visible side of the anchor.
                    if (kagami) text.Draw3D(0.2, -0.2, 0, kagami, 1, 0.6);
                    else text.Draw3D(-0.2, -0.2, 0, kagami, 1, 0.6);

                    GL.PopMatrix();
                }


                // The three trailing flags decide which of the plane overlays (viewData2–4 here,
                // viewData5–7 below) are drawn. The values are returned in every case.
                ret = sphereList.GetEulerAngle2((int)joint_index2, (int)joint_index1, angleX, angleY, resolution_w, resolution_h,
                    true, true, true, kagami, false, viewData2.Active, viewData3.Active, viewData4.Active);
                listDataInfo[1].Now = ret[0];
                listDataInfo[2].Now = ret[1];
                listDataInfo[3].Now = ret[2];

                ret = sphereList.GetEulerAngle2((int)joint_index1, (int)joint_index3, angleX, angleY, resolution_w, resolution_h,
                    true, true, true, kagami, false, viewData5.Active, viewData6.Active, viewData7.Active);
                listDataInfo[4].Now = ret[0];
                listDataInfo[5].Now = ret[1];
                listDataInfo[6].Now = ret[2];
                #endregion
            }
            else
            {
                #region "マーカー計測"
                // The same sphere-count gates as in UpdateInfo, but viewData1 decides whether the
                // two-marker comparison is drawn.
                if (sphereList.Count >= 2)
                {
                    double[] ret = sphereList.GetEulerAngle3(1, 0, angleX, angleY, resolution_w, resolution_h,
                        true, true, true, kagami, true, viewData2.Active, viewData3.Active, viewData4.Active);
                    listDataInfo[1].Now = ret[0];
                    listDataInfo[2].Now = ret[1];
                    listDataInfo[3].Now = ret[2];
                }

                if (sphereList.Count >= 4)
                {
                    sphereList.TwoMarkerCompare = true;
                    listDataInfo[0].Now = sphereList.DrawCompare_TwoMarker(0, 1, 2, 3, angleX, angleY, resolution_w,
                        resolution_h, kagami, viewData1.Active);

                    double[] ret2 = sphereList.GetEulerAngle3(3, 2, angleX, angleY, resolution_w, resolution_h,
                        true, true, true, kagami, true, viewData5.Active, viewData6.Active, viewData7.Active);
                    listDataInfo[4].Now = ret2[0];
                    listDataInfo[5].Now = ret2[1];
                    listDataInfo[6].Now = ret2[2];
                }
                #endregion
            }

            // Runs after both branches, so the text and extremes always follow the latest Paint
            // values.
            WriteInfo_Thread();

            // Tells the next UpdateInfo call to skip, because the values are already current.
            updateInfo = false;
        }
        public void _2D_Paint(DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {

        }
        #endregion

        bool initial = true;
        /// <summary>
        /// Starts a new thread on every call. It first folds the current values into Min and Max,
        /// then moves to the UI thread to write all 21 text boxes.
        /// </summary>
        private void WriteInfo_Thread()
        {
            Thread t = new Thread((ThreadStart)delegate
            {
                #region "Minimum"
                // The first run after creation or after Reset seeds both extremes with the current
                // value, so the 1000 sentinel and Reset's zeros never show as extremes.
                if (initial)
                {
                    foreach (DataInfo info in listDataInfo)
                    {
                        info.Min = info.Now;
                        info.Max = info.Now;
                    }

                    initial = false;
                }

                // Max and Min only ever move outward. For example, readings 30, 50, 40 give Max 50
                // and Min 30.
                foreach (DataInfo info in listDataInfo)
                {
                    if (info.Max < info.Now) info.Max = info.Now;
                }

                foreach (DataInfo info in listDataInfo)
                {
                    if (info.Min > info.Now) info.Min = info.Now;
                }
                #endregion

                // The text boxes belong to the UI thread, so the writes are marshalled through
                // Invoke. The extremes were already updated on the worker thread.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    txtData1_Now.Text = listDataInfo[0].Now.ToString("N0") + "°";

                    txtData2_Now.Text = listDataInfo[1].Now.ToString("N0") + "°";
                    txtData3_Now.Text = listDataInfo[2].Now.ToString("N0") + "°";
                    txtData4_Now.Text = listDataInfo[3].Now.ToString("N0") + "°";
                    txtData5_Now.Text = listDataInfo[4].Now.ToString("N0") + "°";
                    txtData6_Now.Text = listDataInfo[5].Now.ToString("N0") + "°";
                    txtData7_Now.Text = listDataInfo[6].Now.ToString("N0") + "°";

                    txtData1_Max.Text = listDataInfo[0].Max.ToString("N0") + "°";

                    txtData2_Max.Text = listDataInfo[1].Max.ToString("N0") + "°";
                    txtData3_Max.Text = listDataInfo[2].Max.ToString("N0") + "°";
                    txtData4_Max.Text = listDataInfo[3].Max.ToString("N0") + "°";
                    txtData5_Max.Text = listDataInfo[4].Max.ToString("N0") + "°";
                    txtData6_Max.Text = listDataInfo[5].Max.ToString("N0") + "°";
                    txtData7_Max.Text = listDataInfo[6].Max.ToString("N0") + "°";

                    txtData1_Min.Text = listDataInfo[0].Min.ToString("N0") + "°";
                    txtData2_Min.Text = listDataInfo[1].Min.ToString("N0") + "°";
                    txtData3_Min.Text = listDataInfo[2].Min.ToString("N0") + "°";
                    txtData4_Min.Text = listDataInfo[3].Min.ToString("N0") + "°";
                    txtData5_Min.Text = listDataInfo[4].Min.ToString("N0") + "°";
                    txtData6_Min.Text = listDataInfo[5].Min.ToString("N0") + "°";
                    txtData7_Min.Text = listDataInfo[6].Min.ToString("N0") + "°";
                }));
            });
            t.Start();
        }

        //ウィンドウを閉じる
        private void Window_Closed(object sender, EventArgs e)
        {
            // Frees the MeasureHelper slot that matches this window's screen type.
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

            // Cleared on every close, whatever the screen type.
            WorkSpace.liveComment = "";
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while a mouse button is down, which this MouseLeftButtonDown
            // handler guarantees.
            if (IsMovable) DragMove();
        }

        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            // Builds three blocks: current, maximum and minimum. Each block is a heading followed
            // by seven indented lines in the form label plus entry name plus the rounded value
            // with "°".
            _2DTextDisplay_ClipBoardManage tmp = new _2DTextDisplay_ClipBoardManage();

            tmp.Add(Application.Current.TryFindResource("MeasureControl_Current").ToString() + "　：" + Environment.NewLine +
                "    " + txtData1_Name.Text + listDataInfo[0].Name + " " + listDataInfo[0].Now.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle1.Text + listDataInfo[1].Name + " " + listDataInfo[1].Now.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle1.Text + listDataInfo[2].Name + " " + listDataInfo[2].Now.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle1.Text + listDataInfo[3].Name + " " + listDataInfo[3].Now.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle2.Text + listDataInfo[4].Name + " " + listDataInfo[4].Now.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle2.Text + listDataInfo[5].Name + " " + listDataInfo[5].Now.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle2.Text + listDataInfo[6].Name + " " + listDataInfo[6].Now.ToString("N0") + "°");

            tmp.Add(Application.Current.TryFindResource("MeasureControl_Maximum").ToString() + "　：" + Environment.NewLine +
                "    " + txtData1_Name.Text + listDataInfo[0].Name + " " + listDataInfo[0].Max.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle1.Text + listDataInfo[1].Name + " " + listDataInfo[1].Max.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle1.Text + listDataInfo[2].Name + " " + listDataInfo[2].Max.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle1.Text + listDataInfo[3].Name + " " + listDataInfo[3].Max.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle2.Text + listDataInfo[4].Name + " " + listDataInfo[4].Max.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle2.Text + listDataInfo[5].Name + " " + listDataInfo[5].Max.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle2.Text + listDataInfo[6].Name + " " + listDataInfo[6].Max.ToString("N0") + "°");

            tmp.Add(Application.Current.TryFindResource("MeasureControl_Minimum").ToString() + "　：" + Environment.NewLine +
                "    " + txtData1_Name.Text + listDataInfo[0].Name + " " + listDataInfo[0].Min.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle1.Text + listDataInfo[1].Name + " " + listDataInfo[1].Min.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle1.Text + listDataInfo[2].Name + " " + listDataInfo[2].Min.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle1.Text + listDataInfo[3].Name + " " + listDataInfo[3].Min.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle2.Text + listDataInfo[4].Name + " " + listDataInfo[4].Min.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle2.Text + listDataInfo[5].Name + " " + listDataInfo[5].Min.ToString("N0") + "°" + Environment.NewLine +
                "    " + subTitle2.Text + listDataInfo[6].Name + " " + listDataInfo[6].Min.ToString("N0") + "°");

            // The flag is set before Flush, so the accumulated text is copied to the clipboard.
            tmp.CopyToclipBoard = true;
            tmp.Flush();

            // Setting Topmost to true and then straight back to false raises the main window
            // without leaving it pinned on top. Activate and Focus then give it keyboard focus.
            // The same sequence follows the other window actions.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }
        /// <summary>
        /// Lets other threads reset the window, because the handler writes to the text boxes and
        /// has to run on this control's dispatcher. The handler does not read its null arguments.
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
            foreach (DataInfo info in listDataInfo)
            {
                // All values go to zero. The initial flag below makes the next reading replace
                // these zeros instead of competing with them as extremes.
                info.Max = 0;
                info.Min = 0;
                info.Now = 0;
            }

            initial = true;

            // Shows a placeholder until the next WriteInfo_Thread run writes real numbers.
            txtData1_Min.Text = "ー";
            txtData1_Max.Text = "ー";
            txtData1_Now.Text = "ー";
            txtData2_Min.Text = "ー";
            txtData2_Max.Text = "ー";
            txtData2_Now.Text = "ー";
            txtData3_Min.Text = "ー";
            txtData3_Max.Text = "ー";
            txtData3_Now.Text = "ー";
            txtData4_Min.Text = "ー";
            txtData4_Max.Text = "ー";
            txtData4_Now.Text = "ー";
            txtData5_Min.Text = "ー";
            txtData5_Max.Text = "ー";
            txtData5_Now.Text = "ー";
            txtData6_Min.Text = "ー";
            txtData6_Max.Text = "ー";
            txtData6_Now.Text = "ー";
            txtData7_Min.Text = "ー";
            txtData7_Max.Text = "ー";
            txtData7_Now.Text = "ー";

            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// CSVファイルの出力
        /// </summary>
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            // Initial format version passed by ref to the file-open routines, which may replace
            // it. The replaced value is then passed to every frame read.
            byte version = 3;
            string inputPath = "";
            System.IO.FileStream fileStreamBody = null;
            System.IO.FileStream fileStreamMarker = null;
            List<long> posFileAddressBody = new List<long>();
            List<long> posFileAddressMarker = new List<long>();
            CsvFileWriter csvWriter1 = null;
            // Starts at zero and is filled from the screen's active body. In bone mode it is
            // recomputed for each frame before the joints are loaded.
            short activeBody = 0;
            string outputFilePath = "";

            System.Windows.Forms.SaveFileDialog sfd_CSV = new System.Windows.Forms.SaveFileDialog();

            sfd_CSV.Filter = "CSV File|*.csv";
            sfd_CSV.Title = "Save a CSV File";

            // Uses the documents folder on first use and the folder remembered from the previous
            // export after that.
            if (MeasureHelper.beforeSelectedFolder == "") sfd_CSV.InitialDirectory = HpgSettings.HpgDocFolder;
            else sfd_CSV.InitialDirectory = MeasureHelper.beforeSelectedFolder;

            SpheresList sphereList = null;

            long startFrame = 0, endFrame = 0;
            // Only playback screens can be exported. Screen 0 and any other value return before
            // the dialog opens.
            if (typeScreen == 1)
            {
                startFrame = WorkSpace.workSpace_playerControl1.startFrame;
                endFrame = WorkSpace.workSpace_playerControl1.endFrame;
                inputPath = WorkSpace.workSpace_playerControl1.FileName;
                activeBody = MainWindow.ActiveBody1;

                // Marker mode works on a copy of the player's marker list, so filling it frame by
                // frame below leaves the displayed list untouched.
                if (measureType == MeasureControlType.MARKER) sphereList = OpenTK_Body.GetCopyOfMarkerSpheresList(1);
            }
            else if (typeScreen == 2)
            {
                startFrame = WorkSpace.workSpace_playerControl2.startFrame;
                endFrame = WorkSpace.workSpace_playerControl2.endFrame;
                inputPath = WorkSpace.workSpace_playerControl2.FileName;
                activeBody = MainWindow.ActiveBody2;

                if (measureType == MeasureControlType.MARKER) sphereList = OpenTK_Body.GetCopyOfMarkerSpheresList(2);
            }
            else
            {
                return;
            }

            // Example default name: patient code P01, title "LIVE Knee", frames 10 to 200 give
            // "MMVAKIRA-Csv-P01-LIVE Knee-10-200.csv".
            sfd_CSV.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + startFrame.ToString()
                 + "-" + endFrame.ToString() + ".csv";

            if (sfd_CSV.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            if (sfd_CSV.FileName != "")
            {
                outputFilePath = sfd_CSV.FileName;
                // Stores the full chosen file path, which becomes the initial directory of the
                // next dialog.
                MeasureHelper.beforeSelectedFolder = outputFilePath;
            }

            try
            {
                long nextPosBody = 0, nextPosMarker = 0;
                TimeSpan tsTimeStamp = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();

                ushort camera_tilt = 0;
                // Buffers filled by each PlayFileGeneric_GetFrame call with the bodies, hand
                // states and joint orientations of that frame.
                List<IReadOnlyDictionary<JointType, Joint>> readOnlyDictionary = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> leftHandState = new List<HandState>();
                List<HandState> rightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> dicJointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                //計算技用のクラス
                HpgHough myHough = new HpgHough(MainWindow.MyKinectDrive);
                // A fresh bone-type list that is filled again for each frame in bone mode, so the
                // export does not touch the live display list.
                SpheresList sphereList2 = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                //Extract file name from path
                string fileName = inputPath.Substring(
                    inputPath.LastIndexOf('\\') + 1, 21);

                string inputFilePath = "";

                // UTF8Encoding(true) writes a byte-order mark, which helps spreadsheet programs
                // detect UTF-8 in the localized headers.
                csvWriter1 = new CsvFileWriter(outputFilePath, new UTF8Encoding(true));

                // The header order is frame, main angle, first-pair angles 1–3, second-pair angles
                // 4–6. Every data row below follows the same order.
                CsvRow header1 = new CsvRow();
                header1.Add(Application.Current.TryFindResource("Frame").ToString());
                header1.Add(txtData1_Name.Text + listDataInfo[0].Name);
                header1.Add(subTitle1.Text + listDataInfo[1].Name);
                header1.Add(subTitle1.Text + listDataInfo[2].Name);
                header1.Add(subTitle1.Text + listDataInfo[3].Name);
                header1.Add(subTitle2.Text + listDataInfo[4].Name);
                header1.Add(subTitle2.Text + listDataInfo[5].Name);
                header1.Add(subTitle2.Text + listDataInfo[6].Name);
                csvWriter1.WriteRow(header1);

                // Declared outside the frame loop, so a value stays from an earlier frame until it
                // is overwritten. In marker mode the count checks decide whether it is written or
                // replaced by "ー".
                double d_FirstCompare = 0, d_FirstSagittal = 0, d_FirstFrontal = 0, d_FirstHorizontal = 0;
                double d_SecondCompare = 0, d_SecondSagittal = 0, d_SecondFrontal = 0;

                //Openning file:
                inputFilePath = System.IO.Path.Combine(inputPath, "Kinect-Body-" + fileName + ".kb");
                // Opening fills posFileAddressBody with the stream offset of each frame. The
                // marker file is opened the same way and fills posFileAddressMarker.
                long Job_FilePointer = BodyFile.PlayFileGeneric_Open(inputFilePath, ref fileStreamBody,
                    ref posFileAddressBody, ref version);

                inputFilePath = System.IO.Path.Combine(inputPath, "Kinect-Marker-" + fileName + ".km");
                BodyFile.PlayFileMarkerGeneric_Open(inputFilePath, ref fileStreamMarker, ref posFileAddressMarker, ref version);

                // The range is inclusive at both ends. Frames outside the body offset list are
                // skipped without writing a row.
                for (long FramesCount = startFrame; FramesCount <= endFrame; FramesCount++)
                {
                    if (!((FramesCount < posFileAddressBody.Count) && (FramesCount >= 0))) continue;
                    // Both streams are placed at the frame's offset before reading. The marker
                    // frame is read first, into myHough, and the body frame after it.
                    fileStreamMarker.Seek(posFileAddressMarker[(int)FramesCount], SeekOrigin.Begin);
                    fileStreamBody.Seek(posFileAddressBody[(int)FramesCount], SeekOrigin.Begin);

                    BodyFile.PlayFileGeneric_GetFrameMarker(version, ref myHough, fileStreamMarker, ref nextPosBody);

                    BodyFile.PlayFileGeneric_GetFrame(version, fileStreamBody, ref nextPosBody, ref nextPosMarker,
                        ref tsTimeStamp, ref floorClipPlane, ref camera_tilt, readOnlyDictionary, leftHandState, rightHandState, dicJointOrientations);

                    if (measureType == MeasureControlType.BONE)
                    {
                        CsvRow row1 = new CsvRow();
                        row1.Add(FramesCount.ToString());
                        if (readOnlyDictionary.Count >= 1)
                        {
                            try
                            {
                                // Chooses which tracked body to measure in this frame before its
                                // joints are loaded into sphereList2.
                                activeBody = KinectDrive.CalculateBodyID(typeScreen, readOnlyDictionary);

                                MeasureHelper.Charge_NewJointsValues(ref sphereList2, floorClipPlane, readOnlyDictionary, leftHandState, rightHandState, activeBody);

                                d_FirstCompare = sphereList2.CheckAngle_Spheres((int)joint_index1, (int)joint_index2, (int)joint_index3);

                                // Uses fixed camera values (angles 0, 1280×720, no mirror, overlay
                                // flags false), so the exported numbers do not depend on the
                                // current view.
                                double[] ret = sphereList2.GetEulerAngle2((int)joint_index2, (int)joint_index1, 0, 0, 1280, 720, true, true, true, true, false, false, false, false);
                                d_FirstSagittal = ret[0];
                                d_FirstFrontal = ret[1];
                                d_FirstHorizontal = ret[2];

                                ret = sphereList2.GetEulerAngle2((int)joint_index1, (int)joint_index3, 0, 0, 1280, 720, true, true, true, true, false, false, false, false);
                                d_SecondSagittal = ret[0];
                                d_SecondFrontal = ret[1];
                                d_SecondCompare = ret[2];

                                // N2 keeps two decimals in the file, while the window rounds to
                                // whole degrees.
                                row1.Add(d_FirstCompare.ToString("N2"));
                                row1.Add(d_FirstSagittal.ToString("N2"));
                                row1.Add(d_FirstFrontal.ToString("N2"));
                                row1.Add(d_FirstHorizontal.ToString("N2"));

                                row1.Add(d_SecondSagittal.ToString("N2"));
                                row1.Add(d_SecondFrontal.ToString("N2"));
                                row1.Add(d_SecondCompare.ToString("N2"));
                            }
                            catch
                            {
                                row1.Add("ー");
                                row1.Add("ー");
                                row1.Add("ー");
                                row1.Add("ー");

                                row1.Add("ー");
                                row1.Add("ー");
                                row1.Add("ー");
                            }
                        }
                        else
                        {
                            row1.Add("ー");
                            row1.Add("ー");
                            row1.Add("ー");
                            row1.Add("ー");

                            row1.Add("ー");
                            row1.Add("ー");
                            row1.Add("ー");
                        }

                        if (row1.Count > 0)
                        {
                            csvWriter1.WriteRow(row1);
                        }
                    }
                    else
                    {
                        // Loads this frame's markers from myHough into the copied list. The count
                        // checks below follow the same 2- and 4-sphere rules as the live view.
                        OpenTK_Body.Charge_NewMarkerValues(ref sphereList, floorClipPlane, myHough);

                        CsvRow row1 = new CsvRow();
                        row1.Add(FramesCount.ToString());
                        if (sphereList.Count >= 2)
                        {
                            double[] ret = sphereList.GetEulerAngle3(1, 0, 0, 0, 1280, 720,
                                true, true, true, true, true, false, false, false);
                            d_FirstSagittal = ret[0];
                            d_FirstFrontal = ret[1];
                            d_FirstHorizontal = ret[2];
                        }

                        if (sphereList.Count >= 4)
                        {
                            sphereList.TwoMarkerCompare = true;
                            d_FirstCompare = sphereList.DrawCompare_TwoMarker(0, 1, 2, 3, 0, 0, 1280, 720, true, false);

                            double[] ret2 = sphereList.GetEulerAngle3(3, 2, 0, 0, 1280, 720,
                                true, true, true, true, true, false, false, false);
                            d_SecondSagittal = ret2[0];
                            d_SecondFrontal = ret2[1];
                            d_SecondCompare = ret2[2];
                        }

                        // Each column group is written only if its own count rule holds. With 3
                        // spheres, the row is the frame number, "ー", the three first-pair values
                        // and three "ー".
                        if (sphereList.Count >= 4)
                        {
                            row1.Add(d_FirstCompare.ToString("N2"));
                        }
                        else
                        {
                            row1.Add("ー");
                        }
                        if (sphereList.Count >= 2)
                        {
                            row1.Add(d_FirstSagittal.ToString("N2"));
                            row1.Add(d_FirstFrontal.ToString("N2"));
                            row1.Add(d_FirstHorizontal.ToString("N2"));
                        }
                        else
                        {
                            row1.Add("ー");
                            row1.Add("ー");
                            row1.Add("ー");
                        }
                        if (sphereList.Count >= 4)
                        {
                            row1.Add(d_SecondSagittal.ToString("N2"));
                            row1.Add(d_SecondFrontal.ToString("N2"));
                            row1.Add(d_SecondCompare.ToString("N2"));
                        }
                        else
                        {
                            row1.Add("ー");
                            row1.Add("ー");
                            row1.Add("ー");
                        }

                        if (row1.Count > 0)
                        {
                            csvWriter1.WriteRow(row1);
                        }
                    }
                }
            }
            finally
            {
                // Runs even if an exception was thrown. There is no catch, so the exception still
                // propagates after the writer and both streams are closed and the main window is
                // raised.
                if (csvWriter1 != null)
                {
                    csvWriter1.Close();
                    csvWriter1.Dispose();
                    csvWriter1 = null;
                }
                if (fileStreamBody != null)
                {
                    fileStreamBody.Close();
                }
                if (fileStreamMarker != null)
                {
                    fileStreamMarker.Close();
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
        /// Writes a two-row CSV named after the main-angle label inside the given folder. The
        /// header holds three localized column names; the data row holds the label, "-", and the
        /// maximum of entry 0 rounded to whole degrees.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter csvWriter1 = null;

            try
            {
                csvWriter1 = new CsvFileWriter(path + "\\" + txtData1_Name.Text + "_score.csv");

                CsvRow header1 = new CsvRow();
                header1.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                header1.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                header1.Add(Application.Current.TryFindResource("EvaluationFile_ScorePoint").ToString());
                csvWriter1.WriteRow(header1);

                header1 = new CsvRow();

                header1.Add(txtData1_Name.Text);
                header1.Add("-");
                header1.Add(listDataInfo[0].Max.ToString("N0"));

                csvWriter1.WriteRow(header1);

                if (csvWriter1 != null)
                {
                    csvWriter1.Close();
                    csvWriter1.Dispose();
                    csvWriter1 = null;
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged at debug level. The method returns normally and the
                // writer is closed if it was opened.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);

                if (csvWriter1 != null)
                {
                    csvWriter1.Close();
                    csvWriter1.Dispose();
                    csvWriter1 = null;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The loaded and mouse-up handlers both send focus back to the main window.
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

        #region "指定秒数後に強制的に閉じさせる、タイマー"
        System.Windows.Threading.DispatcherTimer automaticStop_Timer;

        public void CancelAutoStopTime()
        {
            // Stops the timer and drops the reference, so a second call finds null and does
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
            // Minimizing is handed to MeasureHelper with this window's screen type.
            MeasureHelper.Window_Minimize(typeScreen);
        }
    }
}
