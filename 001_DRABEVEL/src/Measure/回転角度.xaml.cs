/*
 * A WPF window that shows three rotation angles for the live screen or one of two playback
 * screens. The angles are the yaw, pitch and roll labels taken from the application resources, and
 * each has current, maximum and minimum values, along with X, Y and Z readouts. Callers push
 * frames through UpdateInfo or Paint, and both hand off to WriteInfo_Thread. That method folds
 * each entry's Now into its Min and Max on a worker thread, then writes the text blocks through
 * the window's dispatcher. Paint and UpdateInfo share the updateInfo flag, so one UpdateInfo call
 * after each Paint is skipped. The window can also copy the angle summary to the clipboard, export
 * per-frame angles for a playback range to CSV from the recorded body and marker files, and save
 * each angle's maximum to a score CSV.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Microsoft.Kinect;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using LZ4;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 回転角度.xaml の相互作用ロジック
    /// </summary>
    public partial class 回転角度 : Window, MeasureControl
    {
        /// <summary>
        /// Only the marker constructor sets this, to MARKER; the joint constructor leaves the
        /// enum's default value. btnCSV_Click compares it with BODY and MARKER to choose which
        /// recorded data becomes rows.
        /// </summary>
        private MeasureControlType measureType;
        public MeasureControlType MeasureType { get { return measureType; } }

        public bool IsMovable { get; set; }

        /// <summary>
        /// 0 for the live view, 1 and 2 for the two playback players. InitData picks the title from
        /// it, Window_Closed clears the matching MeasureHelper slot, and btnCSV_Click only exports
        /// for 1 and 2.
        /// </summary>
        private byte typeScreen;

        /// <summary>
        /// In BODY mode, btnCSV_Click asks the bone sphere list for the Euler angle between these
        /// two joints. Only the joint constructor assigns them.
        /// </summary>
        private JointType joint_index1;
        private JointType joint_index2;
        private string title; // ここに記録されているのはひだりひざなど CSV出力名にも使用される

        private DispatcherTimer automaticStop_Timer;

        private string windowsTitle = ""; // ここに記録されているのは ライブ 左ヒザ角度  左ヒザ角度 REC など
        /// <summary>
        /// The setter stores the text and then copies it into txtTitle through Dispatcher.Invoke,
        /// so it may be called from a non-UI thread. Invoke is synchronous, so the caller waits
        /// until the UI thread has applied the text.
        /// </summary>
        public string WindowsTitle
        {
            get { return windowsTitle; }
            set
            {
                windowsTitle = value;

                txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(
                    delegate ()
                    {
                        txtTitle.Text = windowsTitle;
                    }));
            }
        }

        /// <summary>
        /// Six entries in a fixed order, built by InitData: indices 0 to 2 are the three angles and
        /// 3 to 5 are the X, Y and Z readouts. The display, the clipboard text, the CSV header and
        /// the score file all index into it by these positions.
        /// </summary>
        private List<DataInfo> listDataInfo = new List<DataInfo>();

        /// <summary>
        /// Set by btnReset_Click and cleared again by the next WriteInfo_Thread worker.
        /// </summary>
        private bool initial = true;

        /// <summary>
        /// Gate for UpdateInfo: Paint clears it, the next UpdateInfo call then does nothing but set
        /// it again, and ForceUpdateFlag sets it directly.
        /// </summary>
        private bool updateInfo = true;

        /// <summary>
        /// Joint-based constructor. InitializeComponent must run before InitData, because InitData
        /// writes to the text blocks and buttons defined in XAML.
        /// </summary>
        public 回転角度(string title, JointType joint_index1, JointType joint_index2, byte typeScreen)
        {
            InitializeComponent();

            this.title = title;
            this.joint_index1 = joint_index1;
            this.joint_index2 = joint_index2;

            InitData(title, typeScreen);
        }

        /// <summary>
        /// Unlike the joint constructor, this one assigns neither the title field nor the joint
        /// indices. The title reaches only the window text, through InitData.
        /// </summary>
        public 回転角度(string title, byte typeScreen) // MARKER 計測用
        {
            measureType = MeasureControlType.MARKER;
            InitializeComponent();

            InitData(title, typeScreen);
        }

        /// <summary>
        /// Builds the visible title from the screen type: 0 prefixes LIVE and disables CSV export,
        /// while 1 and 2 prefix the matching playback file name. Any other value leaves the XAML
        /// text untouched, and that text is still copied into windowsTitle.
        /// </summary>
        private void InitData(string title, byte typeScreen)
        {
            this.typeScreen = typeScreen;

            switch (typeScreen)
            {
                case 0:
                    txtTitle.Text = "LIVE " + title;
                    // btnCSV_Click reads frames from a playback player, so the button is off for
                    // the live screen. The handler also returns early for screen 0.
                    btnCSV.IsEnabled = false;

                    // コース実行タスク中は 閉じるボタンを無効に
                    if (CourseResult.CourseExecuteHelper.courseExecuteActive)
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

            // さっき書いた　ライブ 左ヒザ角度  左ヒザ角度 REC など
            windowsTitle = txtTitle.Text;

            // Paint forwards these three Active flags to UpdateListDataInfo as its front, sagittal
            // and horizontal paint switches.
            viewData1.Active = true;
            viewData2.Active = true;
            viewData3.Active = true;

            // TryFindResource returns null for a missing key, so ToString throws here if one of
            // these resource keys is absent.
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("AngleYaw").ToString()));  // 水平(Yaw）
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("AnglePitch").ToString())); // 直線(Pitch)
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("AngleRoll").ToString()));  // 垂直(Roll)

            // Each coordinate row feeds only one field in WriteInfo_Thread: X comes from index 3,
            // Y from 4 and Z from 5.
            listDataInfo.Add(new DataInfo("X"));
            listDataInfo.Add(new DataInfo("Y"));
            listDataInfo.Add(new DataInfo("Z"));

        }

        /// <summary>
        /// 強制的に再計測を促す処理(MarkerのみOff⇒On時に使用)
        /// </summary>
        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }


        /// <summary>
        /// Passes the sphere list and fixed locals to UpdateListDataInfo with all three paint flags
        /// false, whereas Paint passes the view flags. When updateInfo is false, the call only
        /// re-arms the flag. For example, with Paint, UpdateInfo, UpdateInfo, the first UpdateInfo
        /// redraws nothing and the second one does.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            // 表示が "ON" かつ 計測するデータがある時
            if (updateInfo)
            {
                float angleX = 0;
                float angleY = 0;
                float angleZ = 1;

                int resolution_w = 0;
                int resolution_h = 0;

                bool kagami = true;
                bool dummy = false;

                UpdateListDataInfo(sphereList, angleX, angleY, angleZ, resolution_w, resolution_h, kagami, dummy, dummy, dummy);

                // 最小最大値も含めたテキスト描画
                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }
        }

        /// <summary>
        /// Unlike UpdateInfo, this always runs regardless of updateInfo, passing angleZ as 0 and
        /// the three view Active flags. Clearing updateInfo at the end makes the next UpdateInfo
        /// call a no-op.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            UpdateListDataInfo(sphereList, angleX, angleY, 0, resolution_w, resolution_h, kagami, viewData1.Active, viewData2.Active, viewData3.Active);
                      
            // 最小最大値も含めたテキスト描画
            WriteInfo_Thread();

            // OpenTK関節位置は 時間のかかる書き換え処理の後 期待値となる
            updateInfo = false;
        }

        /// <summary>
        /// 2次元描画
        /// </summary>
        public void _2D_Paint(DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {

        }

        /// <summary>
        /// Any exception raised while reading viewData1.Active goes to the Debug log with its stack
        /// trace and is not rethrown. UpdateInfo and Paint therefore still go on to
        /// WriteInfo_Thread.
        /// </summary>
        private void UpdateListDataInfo(SpheresList sphereList, float angleX, float angleY, float angleZ, int resolution_w, int resolution_h, bool kagami, bool paintFront, bool paintSagittal, bool paintHorizontal)
        {
            try
            {
                _ = viewData1.Active;
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }


        /// <summary>
        /// 最小値、最大値 情報有りのテキスト描画
        /// </summary>
        private void WriteInfo_Thread()
        {
            // Each call starts a new thread, so several may run at once when updates come quickly.
            // The worker updates Min and Max off the UI thread, then blocks on Dispatcher.Invoke
            // while the UI thread writes the text.
            Thread th = new Thread(delegate ()
            {
                if (initial)
                {
                    initial = false;
                }

                // 最初期と変化無しとの比較を行う記録最小値は後ほどの表示を依存するので ここだけスレッド化後
                foreach (DataInfo data in listDataInfo)
                {
                    // Min starts at 1000 and Max at 0. After a reset, a first pass with Now = 0
                    // sets Min to 0 and leaves Max at 0. A later Now of 35 raises Max to 35, and a
                    // Now of -10 lowers Min to -10 while Max stays at 35.
                    if (data.Now < data.Min) { data.Min = data.Now; }
                    if (data.Now > data.Max) { data.Max = data.Now; }
                }

                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(
                    delegate ()
                    {
                        // N0 rounds to whole units with the current culture's group separator, so
                        // 1234.6 shows as 1,235° in an English culture.
                        txtData1_Now.Text = listDataInfo[0].Now.ToString("N0") + "°";
                        txtData2_Now.Text = listDataInfo[1].Now.ToString("N0") + "°";
                        txtData3_Now.Text = listDataInfo[2].Now.ToString("N0") + "°";

                        txtData1_Max.Text = listDataInfo[0].Max.ToString("N0") + "°";
                        txtData2_Max.Text = listDataInfo[1].Max.ToString("N0") + "°";
                        txtData3_Max.Text = listDataInfo[2].Max.ToString("N0") + "°";

                        txtData1_Min.Text = listDataInfo[0].Min.ToString("N0") + "°";
                        txtData2_Min.Text = listDataInfo[1].Min.ToString("N0") + "°";
                        txtData3_Min.Text = listDataInfo[2].Min.ToString("N0") + "°";

                        // The coordinate readouts use six decimals and read X, Y and Z from three
                        // different entries, 3, 4 and 5.
                        txtData5_X.Text = listDataInfo[3].X.ToString("N6");
                        txtData5_Y.Text = listDataInfo[4].Y.ToString("N6");
                        txtData5_Z.Text = listDataInfo[5].Z.ToString("N6");
                    }));

            });

            th.Start();
        }

        /// <summary>
        /// Runs for any close, including the one from btnClose_Click. It nulls the MeasureHelper
        /// reference that matches typeScreen and, for every screen type, empties
        /// WorkSpace.liveComment.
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
            Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging works only while IsMovable is true; otherwise a left press does nothing
            // here.
            if (IsMovable)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Builds three blocks (current, maximum and minimum), each listing the three angle entries
        /// by name with whole-degree values. The X, Y and Z readouts are not included.
        /// </summary>
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            _2DTextDisplay_ClipBoardManage _2dT = new _2DTextDisplay_ClipBoardManage();
            _2dT.Add(Application.Current.TryFindResource("MeasureControl_Current").ToString() + "　：" + Environment.NewLine +
                "    " + listDataInfo[0].Name + " " + listDataInfo[0].Now.ToString("N0") + "°" + Environment.NewLine +
                "    " + listDataInfo[1].Name + " " + listDataInfo[1].Now.ToString("N0") + "°" + Environment.NewLine +
                "    " + listDataInfo[2].Name + " " + listDataInfo[2].Now.ToString("N0") + "°");

            _2dT.Add(Application.Current.TryFindResource("MeasureControl_Maximum").ToString() + "　：" + Environment.NewLine +
                "    " + listDataInfo[0].Name + " " + listDataInfo[0].Max.ToString("N0") + "°" + Environment.NewLine +
                "    " + listDataInfo[1].Name + " " + listDataInfo[1].Max.ToString("N0") + "°" + Environment.NewLine +
                "    " + listDataInfo[2].Name + " " + listDataInfo[2].Max.ToString("N0") + "°");

            _2dT.Add(Application.Current.TryFindResource("MeasureControl_Minimum").ToString() + "　：" + Environment.NewLine +
                "    " + listDataInfo[0].Name + " " + listDataInfo[0].Min.ToString("N0") + "°" + Environment.NewLine +
                "    " + listDataInfo[1].Name + " " + listDataInfo[1].Min.ToString("N0") + "°" + Environment.NewLine +
                "    " + listDataInfo[2].Name + " " + listDataInfo[2].Min.ToString("N0") + "°");

            _2dT.CopyToclipBoard = true;
            _2dT.Flush();

            // Switching Topmost on and then off brings the main window to the front without
            // leaving it pinned above other windows. The same sequence recurs in the handlers
            // below.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                delegate ()
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));

        }

        /// <summary>
        /// Entry point usable from other threads: it runs btnReset_Click on this window's
        /// dispatcher, passing nulls, which the handler never reads.
        /// </summary>
        public void Reset()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                delegate ()
                {
                    btnReset_Click(null, null);
                }));
        }

        /// <summary>
        /// Restores Max 0, Min 1000 and Now 0 on all six entries, so the next WriteInfo_Thread pass
        /// starts min and max afresh. Only the nine angle text blocks are set to ー; the X, Y and Z
        /// fields and their readouts keep their values.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // 中身をリセット 0 or 値が無い状態にする
            foreach (DataInfo data in listDataInfo)
            {
                data.Max = 0;
                data.Min = 1000;
                data.Now = 0;
            }

            initial = true;

            txtData1_Min.Text = "ー";
            txtData1_Max.Text = "ー";
            txtData1_Now.Text = "ー";

            txtData2_Min.Text = "ー";
            txtData2_Max.Text = "ー";
            txtData2_Now.Text = "ー";

            txtData3_Min.Text = "ー";
            txtData3_Max.Text = "ー";
            txtData3_Now.Text = "ー";

            // メインウィンドウアクティブ化と最前面化
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                delegate ()
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));
        }

        



        /// <summary>
        /// Writes one row per frame of the active player's range, start to end inclusive, read from
        /// the recorded body and marker files for that take. Only screens 1 and 2 export; screen 0
        /// returns before any dialog opens. There is no catch, so an exception after the dialog
        /// still propagates, but only after the finally block has closed the writer and both
        /// streams.
        /// </summary>
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            //CSVで保存

            byte kinetSelect = 3;
            string file = "";
            FileStream kbfsr = null;
            FileStream kmfsr = null;
            List<long> Positions1 = new List<long>();
            List<long> Positions2 = new List<long>();

            CsvFileWriter writer = null;

            short selectBody = 0;

            string path = "";



            #region パス選択とCSV初期化

            var sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "CSV File|*.csv";
            sfd.Title = "Save a CSV File";

            // An empty remembered folder falls back to the documents folder from HpgSettings.
            // After a save, the chosen path is stored here for the next dialog.
            if (MeasureHelper.beforeSelectedFolder == "")
                sfd.InitialDirectory = HpgSettings.HpgDocFolder;
            else
                sfd.InitialDirectory = MeasureHelper.beforeSelectedFolder;


            SpheresList listMarker = null;

            long startFrame = 0;
            long endFrame = 0;

            if (typeScreen == 1)
            {
                startFrame = WorkSpace.workSpace_playerControl1.startFrame;
                endFrame = WorkSpace.workSpace_playerControl1.endFrame;

                file = WorkSpace.workSpace_playerControl1.FileName;
                selectBody = MainWindow.ActiveBody1;

                // Marker export works on a copy of this player's marker sphere list, which is
                // refilled for each frame below.
                if (measureType == MeasureControlType.MARKER)
                {
                    listMarker = OpenTK_Body.GetCopyOfMarkerSpheresList(1);
                }
            }
            else if (typeScreen == 2)
            {
                startFrame = WorkSpace.workSpace_playerControl2.startFrame;
                endFrame = WorkSpace.workSpace_playerControl2.endFrame;

                file = WorkSpace.workSpace_playerControl2.FileName;
                selectBody = MainWindow.ActiveBody2;

                if (measureType == MeasureControlType.MARKER)
                {
                    listMarker = OpenTK_Body.GetCopyOfMarkerSpheresList(2);
                }
            }
            else
            {
                return;
            }

            // The default name joins a fixed prefix, the patient code, the window title and the
            // frame range; for example, start 120 and end 480 end the name with -120-480.csv.
            sfd.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + startFrame.ToString() + "-" + endFrame.ToString() + ".csv";


            // Cancelling the dialog leaves without creating a file or opening the recordings.
            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            if (sfd.FileName != "")
            {
                path = sfd.FileName;
                MeasureHelper.beforeSelectedFolder = path;
            }
            #endregion

            try
            {
                long asyncFrame = 0;
                long asyncFrame1 = 0;
                TimeSpan dt = TimeSpan.Zero;

                Vector4 floorClipPlane = new Vector4();

                ushort selectBodyTrackingID = 0;
                List<IReadOnlyDictionary<JointType, Microsoft.Kinect.Joint>> listListJoint = new List<IReadOnlyDictionary<JointType, Microsoft.Kinect.Joint>>();
                List<HandState> listHandLeftState = new List<HandState>();
                List<HandState> listHandRightState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> listListJointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
                HpgHough hough = new HpgHough(MainWindow.MyKinectDrive);
                SpheresList listlSpheresBone = new SpheresList(SpheresList.TypeOfSpheresList.Bone);



                // Takes exactly the 21 characters after the last backslash of the take folder,
                // starting at index 0 when there is no backslash. Substring throws
                // ArgumentOutOfRangeException if fewer than 21 characters remain.
                string name = file.Substring(file.LastIndexOf('\\') + 1, 21);
                string kbpath = "";



                // The header holds the frame label, then the three angle names, with the first
                // prefixed by txtData1_Name's text.
                writer = new CsvFileWriter(path);
                CsvRow _row = new CsvRow();

                _row.Add(Application.Current.TryFindResource("Frame").ToString());
                _row.Add(txtData1_Name.Text + listDataInfo[0].Name);
                _row.Add(listDataInfo[1].Name);
                _row.Add(listDataInfo[2].Name);
                writer.WriteRow(_row);

                double x = 0;
                double y = 0;
                double z = 0;

                //データの取り出し　基本的にRawViewerのそれと同じ
                #region KBファイルを開いてポインタを取得

                kbpath = Path.Combine(file, "Kinect-Body-" + name + ".kb");
                // Both openers fill a stream and a list of per-frame byte offsets, and the loop
                // seeks by frame index into those lists. kinetSelect is passed by reference, and
                // whatever value these calls leave is what the frame readers receive.
                long kind = BodyFile.PlayFileGeneric_Open(kbpath, ref kbfsr, ref Positions1, ref kinetSelect);

                #endregion
                #region KMファイルを開いてポインタを取得
                kbpath = Path.Combine(file, "Kinect-Marker-" + name + ".km");
                BodyFile.PlayFileMarkerGeneric_Open(kbpath, ref kmfsr, ref Positions2, ref kinetSelect);
                #endregion

                // Frames outside 0 to Positions1.Count - 1 are skipped without a row, so the CSV
                // can have fewer rows than the range. The same index is used to look up the marker
                // offsets in Positions2.
                for (long index = startFrame; index <= endFrame; index++)
                {
                    if (index < Positions1.Count && index >= 0)
                    {
                        kmfsr.Seek(Positions2[(int)index], SeekOrigin.Begin);
                        kbfsr.Seek(Positions1[(int)index], SeekOrigin.Begin);

                        // The marker frame is read first into hough, and its asyncFrame is then
                        // passed to the body read. The body read fills the joint, hand-state and
                        // orientation lists and the floor plane.
                        BodyFile.PlayFileGeneric_GetFrameMarker(kinetSelect, ref hough, kmfsr, ref asyncFrame);
                        BodyFile.PlayFileGeneric_GetFrame(kinetSelect, kbfsr, ref asyncFrame, ref asyncFrame1, ref dt, ref floorClipPlane, ref selectBodyTrackingID, listListJoint, listHandLeftState, listHandRightState, listListJointOrientations);




                        // BODY rows come from the joint sphere list; any other type goes through
                        // the marker branch below.
                        if (measureType == MeasureControlType.BODY)
                        {
                            //Kinect Body

                            CsvRow k_row = new CsvRow();
                            k_row.Add(index.ToString());

                            if (listListJoint.Count >= 1)
                            {

                                try
                                {

                                    // The body to measure is chosen per frame from the screen type
                                    // and all tracked bodies, replacing the selectBody taken from
                                    // MainWindow above.
                                    selectBody = KinectDrive.CalculateBodyID(typeScreen, listListJoint);
                                    MeasureHelper.Charge_NewJointsValues(ref listlSpheresBone, floorClipPlane,
                                        listListJoint, listHandLeftState, listHandRightState, selectBody);


                                    // The angle is measured between joint_index1 and joint_index2
                                    // at a fixed 1280 by 720 resolution. The returned array holds
                                    // the three angles at indices 0, 1 and 2, and each is written
                                    // with two decimals.
                                    double[] retd = listlSpheresBone.GetEulerAngle2((int)joint_index1, (int)joint_index2, 0, 0, 1280, 720, true, true, true, true, false, false, false, false);

                                    x = retd[0];
                                    y = retd[1];
                                    z = retd[2];

                                    k_row.Add(x.ToString("N2"));
                                    k_row.Add(y.ToString("N2"));
                                    k_row.Add(z.ToString("N2"));



                                }
                                catch
                                {
                                    // A failure in body selection or angle calculation still
                                    // yields a row: the frame number followed by three ー
                                    // placeholders.
                                    k_row.Add("ー");
                                    k_row.Add("ー");
                                    k_row.Add("ー");
                                }
                            }
                            else
                            {
                                // A frame with no tracked body gets the same placeholder row.
                                k_row.Add("ー");
                                k_row.Add("ー");
                                k_row.Add("ー");
                            }





                            if (k_row.Count > 0)
                            {
                                writer.WriteRow(k_row);
                            }

                        }
                        else
                        {
                            //// Joint Marker 
                            OpenTK_Body.Charge_NewMarkerValues(ref listMarker, floorClipPlane, hough);


                            // This row is built after Charge_NewMarkerValues has refilled
                            // listMarker from this frame's hough data.
                            CsvRow m_row = new CsvRow();
                            m_row.Add(index.ToString());

                            // The angle is measured between markers 0 and 1, so at least two are
                            // required; with fewer, the row holds only placeholders.
                            if (listMarker.Count >= 2)
                            {
                                try
                                {
                                    // Same call as in the body branch, except that the fifth flag
                                    // is true here.
                                    double[] retd = listMarker.GetEulerAngle2(0, 1, 0, 0, 1280, 720, true, true, true, true, true, false, false, false);

                                    x = retd[0];
                                    y = retd[1];
                                    z = retd[2];

                                    m_row.Add(x.ToString("N2"));
                                    m_row.Add(y.ToString("N2"));
                                    m_row.Add(z.ToString("N2"));


                                }
                                catch
                                {
                                    m_row.Add("ー");
                                    m_row.Add("ー");
                                    m_row.Add("ー");
                                }
                            }
                            else
                            {
                                m_row.Add("ー");
                                m_row.Add("ー");
                                m_row.Add("ー");
                            }


                            if (m_row.Count > 0)
                            {
                                writer.WriteRow(m_row);
                            }
                        }









                    }
                }

            }
            finally
            {
                // Runs on both success and failure: it closes the CSV writer and both recording
                // streams, then returns focus to the main window.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }

                if (kbfsr != null)
                {
                    kbfsr.Close();
                }
                if (kmfsr != null)
                {
                    kmfsr.Close();
                }

                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(
                    delegate ()
                    {
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }));
            }
        }

        /// <summary>
        /// Writes path\title_score.csv, so path C:\out and title A give C:\out\A_score.csv. The
        /// file has a localized header and one row per angle: the title and angle name, a dash in
        /// the raw column, and the maximum rounded to whole degrees. Exceptions are logged at Debug
        /// level and not rethrown, and the writer is closed on both paths.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter writer = null;

            try
            {
                writer = new CsvFileWriter(path + "\\" + title + "_score.csv");
                CsvRow _row = new CsvRow();

                _row.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                _row.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                _row.Add(Application.Current.TryFindResource("EvaluationFile_ScorePoint").ToString());

                writer.WriteRow(_row);

                _row = new CsvRow();
                _row.Add(title + " " + listDataInfo[0].Name);
                _row.Add("-");
                _row.Add(listDataInfo[0].Max.ToString("N0"));
                writer.WriteRow(_row);

                _row = new CsvRow();
                _row.Add(title + " " + listDataInfo[1].Name);
                _row.Add("-");
                _row.Add(listDataInfo[1].Max.ToString("N0"));
                writer.WriteRow(_row);

                _row = new CsvRow();
                _row.Add(title + " " + listDataInfo[2].Name);
                _row.Add("-");
                _row.Add(listDataInfo[2].Max.ToString("N0"));
                writer.WriteRow(_row);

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

        /// <summary>
        /// Once this window has loaded, the main window is activated and focused again, so opening
        /// this window leaves focus on the main window.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(
                    delegate ()
                    {
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }));
        }

        /// <summary>
        /// Runs on any mouse release over this window, including the end of a drag.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // メインウィンドウアクティブ化と最前面化
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                delegate ()
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));
        }

        /// <summary>
        /// Does nothing when no timer is set. After stopping the timer it clears the field, so a
        /// repeated call is also a no-op.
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
        /// Minimizing is left to MeasureHelper, keyed by typeScreen.
        /// </summary>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            MeasureHelper.Window_Minimize(typeScreen);
        }

        /// <summary>
        /// Mutable per-row record. Now, Min and Max are read and written by WriteInfo_Thread, the
        /// reset handler and the exporters, while Name is fixed at construction. Max starts at 0
        /// and Min at 1000, the same values btnReset_Click restores, and Z also starts at 1000.
        /// </summary>
        private class DataInfo
        {
            public double Max;
            public double Now;
            public double X;
            public double Y;

            public string Name { get { return name; } }
            private string name = "";

            public double Min = 1000;
            public double Z = 1000;

            public DataInfo(string name)
            {
                this.name = name;
            }
        }
    }
}
