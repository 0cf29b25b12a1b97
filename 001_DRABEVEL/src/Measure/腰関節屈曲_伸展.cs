/*
 * Measures hip flexion and extension on one side, and a trunk sagittal angle, in a WPF window for
 * a live or replayed skeleton. UpdateInfo, for Kinect data, and Paint turn a signed
 * bone-comparison result into either a flexion or an extension value, read the sagittal angle, and
 * pass control to WriteInfo_Thread. That method folds the readings into running minimum and
 * maximum fields and rewrites the text cells on the UI thread. Paint clears updateInfo, so the
 * next UpdateInfo call skips its calculation once. For replayed files the CSV button recomputes
 * the three angles frame by frame from the body file, and RecordMaxScore writes the side's maxima.
 */
using Microsoft.Kinect;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 腰関節屈曲・伸展.xaml の相互作用ロジック
    /// </summary>
    public partial class 腰関節屈曲_伸展 : Window, MeasureControl
    {
        /// <summary>
        /// Read through MeasureType to decide whether UpdateInfo computes angles and what each CSV
        /// row holds; with MARKER, the CSV rows carry frame numbers only.
        /// </summary>
        private MeasureControlType measureType;
        public MeasureControlType MeasureType { get { return measureType; } }
        /// <summary>
        /// Checked on each left-button press over the window; while false, the window cannot be
        /// dragged by its body.
        /// </summary>
        public bool IsMovable { get; set; }
        private string title;
        /// <summary>
        /// 0 is the live view, and 1 and 2 are the two replay players. The value picks the title
        /// prefix, the player the CSV reads from, the MeasureHelper slot cleared on close and the
        /// key used when colouring bones.
        /// </summary>
        private byte typeScreen = 0;
        private Side side;
        private string windowsTitle;
        /// <summary>
        /// The setter can be called from any thread: it stores the text first, then synchronously
        /// marshals the TextBlock update onto the TextBlock's dispatcher. The stored value is also
        /// reused in the CSV default file name.
        /// </summary>
        public string WindowsTitle { get=>windowsTitle; set { windowsTitle = value;this.txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
        {
            this.txtTitle.Text = windowsTitle;
        })); } }

        /// <summary>
        /// Running extremes of the three angles. Maxima start at 0 and only rise, so they never go
        /// below 0; minima are overwritten with the first reading while initial is true, so they
        /// track the lowest reading rather than the 0 start value.
        /// </summary>
        private double hipFlexion_angle_Max = 0;
        private double hipExtension_angle_Max = 0;
        private double sgittalSpinAngle_Max = 0;
        private double hipFlexion_angle_Min = 0;
        private double hipExtension_Min = 0;
        private double sagittalSpinAngle_Min = 0;
        /// <summary>
        /// Latest readings. Each sign split sets one of hipFlexion_angle and hipExtension to 0 and
        /// the other to the magnitude of the signed result.
        /// </summary>
        private double hipFlexion_angle = 0;
        private double hipExtension = 0;
        private double sagittalSpinAngle = 0;
        /// <summary>
        /// True until WriteInfo_Thread seeds the minima from the current reading; btnReset_Click
        /// sets it again.
        /// </summary>
        private Boolean initial = true;
        private DispatcherTimer automaticStop_Timer;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="title">測定項目タイトル</param>
        /// <param name="side">動作側</param>
        /// <param name="typeScreen">0=ライブ,1=モーションファイル1,2=モーションファイル2</param>
        public 腰関節屈曲_伸展(string title, Side side, byte typeScreen)
        {
            InitializeComponent();

            this.title = title;
            this.side = side;
            this.typeScreen = typeScreen;

            // Case 0 is the live view. CSV export is disabled because btnCSV_Click only reads
            // replay files, and while a course is running the Close button is disabled too.
            switch (typeScreen)
            {
                case 0:
                    txtTitle.Text = "LIVE " + title;
                    this.btnCSV.IsEnabled = false;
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
            // Cached so the title as shown, prefix included, becomes part of the CSV default file
            // name.
            windowsTitle = txtTitle.Text;
            // All three views start active. Paint reads viewData1 and viewData2 to decide whether
            // to draw the 3D body and passes viewData3.Active into the sagittal angle call.
            viewData1.Active = true;
            viewData2.Active = true;
            viewData3.Active = true;
        }

        /// <summary>
        /// True means the next UpdateInfo call recalculates. Paint clears it and the skipped
        /// UpdateInfo call sets it back, so after a Paint one UpdateInfo call is skipped unless
        /// ForceUpdateFlag runs in between.
        /// </summary>
        private Boolean updateInfo = true;

        /// <summary>
        /// Re-arms updateInfo so the next UpdateInfo recalculates even if Paint ran just before.
        /// </summary>
        public void ForceUpdateFlag() {
            updateInfo = true;
        }


        /// <summary>
        /// 各関節位置データを受け取り更新
        /// </summary>
        /// <param name="sphereList"></param>
        public void UpdateInfo(SpheresList sphereList)
        {
            // When Paint has just run, this call only re-arms the flag and leaves Paint's readings
            // in place.
            if (updateInfo) {
                double ret = 0;

                float angleX = 0;    //回転角度X
                float angleY = 0;    //回転角度Y
                // Zero rotation and resolution with mirroring on; these go into the angle helpers
                // unchanged.
                int resolution_w = 0;         //幅　解像度
                int resolution_h = 0;         //高さ　解像度
                bool kagami = true;
                bool definedAngle = false;

                // For any other measure type no angle is recalculated, yet WriteInfo_Thread below
                // still runs on the old readings.
                if (MeasureType == MeasureControlType.KINECT)
                {
                    if (side == Side.Right)   //股関節角度(屈曲・伸展)
                    {
                        // Compares the SpineShoulder to joint 0 bone with the hip to knee bone on
                        // a plane. The argument after kagami is true for the right side and false
                        // for the left, and the drawing argument after it is false.
                        ret = sphereList.DrawCompareBonesOnPlane(2, (int)Microsoft.Kinect.JointType.SpineShoulder, 0, (int)Microsoft.Kinect.JointType.HipRight, (int)Microsoft.Kinect.JointType.KneeRight, angleX, angleY, resolution_w, resolution_h, kagami, true, false, SpheresList.TypeOfAngleDivision._270,false,false);
                    }
                    else if (side == Side.Left)  //股関節角度(屈曲・伸展)
                    {
                        ret = sphereList.DrawCompareBonesOnPlane(2, (int)Microsoft.Kinect.JointType.SpineShoulder, 0, (int)Microsoft.Kinect.JointType.HipLeft, (int)Microsoft.Kinect.JointType.KneeLeft, angleX, angleY, resolution_w, resolution_h, kagami, false, false, SpheresList.TypeOfAngleDivision._270,false,false);
                    }


                    // Splits the signed result: ret = 35.2 gives flexion 35.2 and extension 0, and
                    // ret = -12.4 gives extension 12.4 and flexion 0. A result of exactly 0 gives
                    // 0 for both.
                    if (ret > 0)
                    {
                        hipFlexion_angle = ret;
                        hipExtension = 0;
                    }
                    else
                    {
                        hipExtension = -ret;
                        hipFlexion_angle = 0;
                    }

                    // Element [1] of the returned array is kept as the sagittal trunk angle; the
                    // other elements are discarded.
                    sagittalSpinAngle = sphereList.GetEulerAngle2(1, 0, angleX, angleY, resolution_w, resolution_h, false, true, false, kagami, false, definedAngle, definedAngle, definedAngle)[1];
                }

                // Runs after the readings are set, so the new values reach the min/max fields and
                // the display.
                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }
        }

        /// <summary>
        /// 実画像への描画
        /// </summary>
        /// <param name="sphereList"></param>
        /// <param name="angleX">回転X</param>
        /// <param name="angleY">回転Y</param>
        /// <param name="resolution_w">データ幅</param>
        /// <param name="resolution_h">データ高さ</param>
        /// <param name="kagami">反転</param>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            double ret = 0;

            Boolean draw3DBody = false;

            // Uses the readings from the previous update. The 3D body is drawn when view 1 is
            // active and there is no extension, or when view 2 is active and there is no flexion;
            // for example, with both views active, flexion 20 and extension 0, the first test
            // holds.
            if ((viewData1.Active && hipExtension <= 0) || (viewData2.Active && hipFlexion_angle <= 0))
            {
                draw3DBody = true;
            }

            // Registers SpineShoulder and SpineMid in red under this screen's key on every Paint
            // call.
            OpenTK_Body.dic_DrawBoneWithSpecialColor_Add(typeScreen, Microsoft.Kinect.JointType.SpineShoulder, System.Drawing.Color.Red);
            OpenTK_Body.dic_DrawBoneWithSpecialColor_Add(typeScreen, Microsoft.Kinect.JointType.SpineMid, System.Drawing.Color.Red);

            if (side == Side.Right)   //股関節角度(屈曲・伸展)
            {
                // Follows the call shape of UpdateInfo but passes joint indices as integer
                // literals, together with the caller's rotation, resolution, mirroring and the
                // draw3DBody choice.
                ret = sphereList.DrawCompareBonesOnPlane(2, 20, 0, 16, 17, angleX, angleY, resolution_w, resolution_h, kagami, true, draw3DBody, SpheresList.TypeOfAngleDivision._270, false, false);
            }
            else if (side == Side.Left)  //股関節角度(屈曲・伸展)
            {
                ret = sphereList.DrawCompareBonesOnPlane(2, 20, 0, 12, 13, angleX, angleY, resolution_w, resolution_h, kagami, false, draw3DBody, SpheresList.TypeOfAngleDivision._270, false, false);
            }


            // The same sign split as in UpdateInfo, so these readings replace whatever UpdateInfo
            // last computed.
            if (ret > 0)
            {
                hipFlexion_angle = ret;
                hipExtension = 0;
            }
            else
            {
                hipExtension = -ret;
                hipFlexion_angle = 0;
            }

            bool definedAngle = false;
            // Unlike UpdateInfo, this call passes SpineBase and viewData3.Active, so the third
            // view's state goes into this calculation.
            sagittalSpinAngle = sphereList.GetEulerAngle2(1, (int)Microsoft.Kinect.JointType.SpineBase, angleX, angleY, resolution_w, resolution_h, false, true, false, kagami, definedAngle, false, viewData3.Active, false)[1];

            WriteInfo_Thread();

            // Cleared after the readings are published, so the next UpdateInfo call does not
            // recompute them.
            updateInfo = false;
        }

        /// <summary>
        /// Empty body: 2D paint requests draw nothing for this measurement.
        /// </summary>
        public void _2D_Paint(DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, Boolean crop, Boolean kagami) { }
        private void WriteInfo_Thread() {

            // Every call starts a new thread, so several can run at once over the same fields.
            // Each one updates the minima and maxima, then blocks on Dispatcher.Invoke until the
            // UI thread has written the cells.
            Thread thread = new Thread(() =>
            {
                // The first reading after construction or reset becomes every minimum. For
                // example, a first flexion of 30 gives a minimum of 30, and a later flexion of 0
                // lowers it to 0.
                if (initial)
                {
                    initial = false;
                    hipFlexion_angle_Min = hipFlexion_angle;
                    hipExtension_Min = hipExtension;
                    sagittalSpinAngle_Min = sagittalSpinAngle;
                }

                //
                //Max
                //
                if (hipFlexion_angle_Max < hipFlexion_angle)
                {
                    hipFlexion_angle_Max = hipFlexion_angle;
                }

                if (hipExtension_angle_Max < hipExtension)
                {
                    hipExtension_angle_Max = hipExtension;
                }

                if (sgittalSpinAngle_Max < sagittalSpinAngle)
                {
                    // Because maxima start at 0, a sagittal angle that stays negative leaves
                    // sgittalSpinAngle_Max at 0 while its minimum goes below 0.
                    sgittalSpinAngle_Max = sagittalSpinAngle;
                }

                //
                //Min
                //
                if (hipFlexion_angle_Min > hipFlexion_angle)
                {
                    // After seeding, minima only fall. The flexion and extension minima drop to 0
                    // once the movement crosses to the other direction, because the split writes 0
                    // into the inactive value.
                    hipFlexion_angle_Min = hipFlexion_angle;
                }

                if (hipExtension_Min > hipExtension)
                {
                    hipExtension_Min = hipExtension;
                }

                if (sagittalSpinAngle_Min > sagittalSpinAngle)
                {
                    sagittalSpinAngle_Min = sagittalSpinAngle;
                }

                // Text boxes can only be changed on the UI thread, so the writes are marshalled
                // there. N0 rounds to whole degrees; for example, 35.6 shows as 36°.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    // All three "Now" cells are rewritten on every update, including a zero
                    // flexion reading during extension.
                    if (hipFlexion_angle >= 0)
                    {
                        this.txtData1_Now.Text = hipFlexion_angle.ToString("N0") + "°";
                    }
                    this.txtData2_Now.Text = hipExtension.ToString("N0") + "°";
                    this.txtData3_Now.Text = sagittalSpinAngle.ToString("N0") + "°";

                    // The Initial cells below show the running minima, not the first reading.
                    this.txtData1_Max.Text = hipFlexion_angle_Max.ToString("N0") + "°";
                    this.txtData2_Max.Text = hipExtension_angle_Max.ToString("N0") + "°";
                    this.txtData3_Max.Text = (sgittalSpinAngle_Max).ToString("N0") + "°";

                    this.txtData1_Initial.Text = hipFlexion_angle_Min.ToString("N0") + "°";
                    this.txtData2_Initial.Text = hipExtension_Min.ToString("N0") + "°";
                    this.txtData3_Initial.Text = (sagittalSpinAngle_Min).ToString("N0") + "°";
                }));
            });
            thread.Start();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Releases the MeasureHelper slot that matches this window's screen type.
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

            // The live comment is cleared on every close, whichever screen type this window
            // served.
            WorkSpace.liveComment = "";
        }

        /// <summary>
        /// 閉じるボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 隠しタイトルバー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMovable)
            {
                //マウス左ボタンが押されている状態であれば、ドラッグ可能にする
                DragMove();
            }
        }

        /// <summary>
        ///　クリップボードに文字列化して送る
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            // Builds three blocks (current, maximum and minimum), each a heading followed by three
            // indented lines for flexion, extension and sagittal angle, rounded to whole degrees.
            _2DTextDisplay_ClipBoardManage _2DTextDisplay_ClipBoardManage = new _2DTextDisplay_ClipBoardManage();

            // TryFindResource returns null for a missing key, and string concatenation turns that
            // into an empty label.
            _2DTextDisplay_ClipBoardManage.Add(Application.Current.TryFindResource("MeasureControl_Current") + "　：" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_HipJointFlexion") + hipFlexion_angle.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_HipJointExtension") + hipExtension.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_BodyTrunk_Sagittal") + sagittalSpinAngle.ToString("N0") + "°");

            _2DTextDisplay_ClipBoardManage.Add(Application.Current.TryFindResource("MeasureControl_Maximum") + "　：" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_HipJointFlexion") + hipFlexion_angle_Max.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_HipJointExtension") + hipExtension_angle_Max.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_BodyTrunk_Sagittal") + sgittalSpinAngle_Max.ToString("N0") + "°");

            _2DTextDisplay_ClipBoardManage.Add(Application.Current.TryFindResource("MeasureControl_Minimum") + "　：" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_HipJointFlexion") + hipFlexion_angle_Min.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_HipJointExtension") + hipExtension_Min.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_BodyTrunk_Sagittal") + sagittalSpinAngle_Min.ToString("N0") + "°");

            // Flags the collected blocks for the clipboard before Flush is called.
            _2DTextDisplay_ClipBoardManage.CopyToclipBoard = true;
            _2DTextDisplay_ClipBoardManage.Flush();

            // Brings the main window to the front. Topmost is set and cleared at once, which
            // raises it above other windows without leaving it topmost, and focus is then returned
            // to it.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }
        /// <summary>
        /// Entry point for other threads: marshals the reset handler onto this window's dispatcher
        /// and waits for it. The handler never reads the null sender and arguments.
        /// </summary>
        public void Reset()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                btnReset_Click(null, null);
            }));
        }
        /// <summary>
        /// リセットボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Maxima go back to 0. Minima are set to the current readings before those are zeroed,
            // and because initial becomes true, the next update seeds them again from the new
            // first reading.
            hipFlexion_angle_Max = 0;
            hipExtension_angle_Max = 0;
            sgittalSpinAngle_Max = 0;

            hipFlexion_angle_Min = hipFlexion_angle;
            hipExtension_Min = hipExtension;
            sagittalSpinAngle_Min = sagittalSpinAngle;

            hipFlexion_angle = 0;
            hipExtension = 0;
            sagittalSpinAngle = 0;

            initial = true;

            // The cells show a dash until the next update writes numbers.
            txtData1_Initial.Text = "ー";
            txtData1_Max.Text = "ー";
            txtData1_Now.Text = "ー";

            txtData2_Initial.Text = "ー";
            txtData2_Max.Text = "ー";
            txtData2_Now.Text = "ー";

            txtData3_Initial.Text = "ー";
            txtData3_Max.Text = "ー";
            txtData3_Now.Text = "ー";

            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// CSV書き出しボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            // Passed by ref to PlayFileGeneric_Open and then to each frame read, so the value it
            // holds after opening governs how frames are decoded.
            byte version = 3;   //履歴データのバージョン
            string datafilename = "";         //動作ファイル名
            FileStream bodyfile_fs = null;    //骨格ファイルストリーム
            FileStream colorfile_fs = null;   //カラーファイルストリーム
            List<long> bodyfile_index = new List<long>(); //骨格フレームのインデックス 
            List<long> colorfile_index = new List<long>();//カラーフレームのインデックス

            //CSVに書き込むためのクラス 
            CsvFileWriter writer = null;

            short trackedID = 0;
            string folder = "";

            //ファイルフォルダ選択
            var sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "CSV File|*.csv";
            sfd.Title = "Save a CSV File";
            // The dialog opens in the document folder the first time. Afterwards it opens at the
            // last chosen path, which is stored whole, file name included.
            if (MeasureHelper.beforeSelectedFolder == "")
            {
                sfd.InitialDirectory = HpgSettings.HpgDocFolder;
            }
            else
            {
                sfd.InitialDirectory = MeasureHelper.beforeSelectedFolder;
            }

            SpheresList spheresList = null;
            long startFrame = 0;  //開始フレーム
            long endFrame = 0;    //終了フレーム

            // Only replay screens can export; the live screen returns before any dialog is shown.
            if (typeScreen == 1)
            {
                startFrame = WorkSpace.workSpace_playerControl1.startFrame;
                endFrame = WorkSpace.workSpace_playerControl1.endFrame;

                datafilename = WorkSpace.workSpace_playerControl1.FileName;
                // trackedID is seeded from the player's active body and then recomputed for every
                // frame inside the loop.
                trackedID = MainWindow.ActiveBody1;

                if (MeasureType == MeasureControlType.MARKER)
                {
                    spheresList = OpenTK_Body.GetCopyOfMarkerSpheresList(1);
                }
            }
            else if (typeScreen == 2)
            {
                startFrame = WorkSpace.workSpace_playerControl2.startFrame;
                endFrame = WorkSpace.workSpace_playerControl2.endFrame;

                datafilename = WorkSpace.workSpace_playerControl2.FileName;
                trackedID = MainWindow.ActiveBody2;

                if (MeasureType == MeasureControlType.MARKER)
                {
                    spheresList = OpenTK_Body.GetCopyOfMarkerSpheresList(2);
                }
            }
            else
            {
                return;
            }

            // The default name with start frame 10 and end frame 250 is MMVAKIRA-Csv-<patient
            // code>-<title>-10-250.csv.
            sfd.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + this.windowsTitle + "-" + startFrame.ToString() + "-" + endFrame.ToString() + ".csv";

            // Cancelling the dialog exits before any file is opened, so the finally block below
            // does not run.
            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // Despite its name, folder holds the full chosen file path and is passed to
            // CsvFileWriter as such.
            if (sfd.FileName != "")
            {
                folder = sfd.FileName;
                MeasureHelper.beforeSelectedFolder = folder;
            }

            // There is no catch here. Any exception, such as a short path in the Substring below,
            // reaches the caller only after the finally block has closed the files and refocused
            // the main window.
            try
            {
                long _startTimeStamp = 0;        //作成日時
                long _stopTimeStamp = 0;         //終了時間
                TimeSpan _relativeTime = TimeSpan.Zero; //記録開始からの経過時間

                Microsoft.Kinect.Vector4 _floorClipPlane = default(Microsoft.Kinect.Vector4);       //地面平面

                ushort _colorWidth = 0;

                // Reused for every frame: passed to the frame reader and then to CalculateBodyID
                // and Charge_NewJointsValues.
                List<IReadOnlyDictionary<JointType, Joint>> _joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> _leftHandState = new List<HandState>();
                List<HandState> _rightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> _jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                //HPGHoughクラス
                HpgHough hpgHough = new HpgHough(MainWindow.MyKinectDrive);
                //骨格描画用
                SpheresList spheresListByBone = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // angleL holds the flexion column and angleR the extension column.
                double angleL = 0;
                double angleR = 0;

                double ret = 0;
                double ret2 = 0;

                // Takes the 21 characters after the last backslash. If fewer remain, Substring
                // throws ArgumentOutOfRangeException; if there is no backslash, it starts at index
                // 0.
                string bodyName = datafilename.Substring(datafilename.LastIndexOf('\\') + 1, 21);

                string path = "";

                //ファイルパス作成とオープン
                writer = new CsvFileWriter(folder, new UTF8Encoding(true));

                //２次元ラベルの作成
                CsvRow Csv2DFlnumber = new CsvRow();
                // Header row: frame, flexion, extension, sagittal. Unlike the clipboard code,
                // calling ToString on a missing resource would throw NullReferenceException here.
                Csv2DFlnumber.Add(Application.Current.TryFindResource("Frame").ToString());
                Csv2DFlnumber.Add(Application.Current.TryFindResource("MeasureControl_HipJointFlexion").ToString());
                Csv2DFlnumber.Add(Application.Current.TryFindResource("MeasureControl_HipJointExtension").ToString());
                Csv2DFlnumber.Add(Application.Current.TryFindResource("MeasureControl_BodyTrunk_Sagittal").ToString());
                //CSVに文字の書き込み
                writer.WriteRow(Csv2DFlnumber);

                //骨格ファイルを開く
                path = Path.Combine(datafilename, "Kinect-Body-" + bodyName + ".kb");
                // Opens the body file and fills bodyfile_index with a stream offset per frame, so
                // frame numbers index it directly.
                long bodyFileHeadSize = BodyFile.PlayFileGeneric_Open(path, ref bodyfile_fs, ref bodyfile_index, ref version);


                //選択した測定区間の骨格情報を末尾まで書き込んでいく
                for (long frame = startFrame; frame <= endFrame; frame++)
                {
                    //選択したフレームがシークバーの最大値以内である
                    if (frame < bodyfile_index.Count && frame >= 0)
                    {
                        //骨格フレーム読み込み
                        bodyfile_fs.Seek(bodyfile_index[(int)frame], SeekOrigin.Begin);
                        // Frames outside 0 to index count minus 1 are skipped without a row, so
                        // the CSV can hold fewer than endFrame - startFrame + 1 data rows.
                        BodyFile.PlayFileGeneric_GetFrame(version, bodyfile_fs,
                                                ref _startTimeStamp, ref _stopTimeStamp, ref _relativeTime,
                                                ref _floorClipPlane, ref _colorWidth,
                                                _joints, _leftHandState, _rightHandState, _jointOrientations);

                        //骨格描画用Sphereリストの生成
                        //骨格構造情報の取得
                        if (MeasureType == MeasureControlType.KINECT)
                        {
                            // Each Kinect frame yields one row: the frame number and three angle
                            // cells, or three dashes when no body is present or the calculation
                            // throws.
                            CsvRow dr = new CsvRow();

                            //ラベルにフレーム数を代入
                            dr.Add(frame.ToString());
                            if (_joints.Count >= 1)
                            {
                                try
                                {
                                    //選択している測定区間の骨格情報を含んだリストを作成
                                    trackedID = KinectDrive.CalculateBodyID(typeScreen, _joints);

                                    //骨格ライン描画用SpheresList作成
                                    MeasureHelper.Charge_NewJointsValues(ref spheresListByBone, _floorClipPlane, _joints, _leftHandState, _rightHandState, trackedID);

                                    ret = 0;

                                    if (side == Side.Right)   //股関節角度(屈曲・伸展)
                                    {
                                        // A fixed 1280×720 size, mirroring and zero rotation, so
                                        // exported angles do not depend on how the replay view is
                                        // currently shown.
                                        ret = spheresListByBone.DrawCompareBonesOnPlane(2, (int)Microsoft.Kinect.JointType.SpineShoulder, 0, (int)Microsoft.Kinect.JointType.HipRight, (int)Microsoft.Kinect.JointType.KneeRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._270,false,false);
                                    }
                                    else if (side == Side.Left)  //股関節角度(屈曲・伸展)
                                    {
                                        ret = spheresListByBone.DrawCompareBonesOnPlane(2, (int)Microsoft.Kinect.JointType.SpineShoulder, 0, (int)Microsoft.Kinect.JointType.HipLeft, (int)Microsoft.Kinect.JointType.KneeLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._270,false,false);
                                    }


                                    // Uses >= where the live code uses >, but a 0 result gives 0
                                    // in both columns either way. For example, ret = -8.5 writes
                                    // 0.00 and 8.50.
                                    if (ret >= 0)
                                    {
                                        angleL = ret;
                                        angleR = 0;
                                    }
                                    else
                                    {
                                        angleR = -ret;
                                        angleL = 0;
                                    }

                                    // Exported with two decimals while the screen shows whole
                                    // degrees, so CSV values and the display can differ after
                                    // rounding.
                                    ret2 = spheresListByBone.GetEulerAngle2(1, (int)Microsoft.Kinect.JointType.SpineBase, 0, 0, 1280, 720, false, true, false, true, false, false, false,false)[1];

                                    dr.Add(angleL.ToString("N2"));
                                    dr.Add(angleR.ToString("N2"));
                                    dr.Add(ret2.ToString("N2"));
                                }
                                catch
                                {
                                    // A failure in one frame only blanks that row; the export
                                    // continues with the next frame.
                                    dr.Add("ー");
                                    dr.Add("ー");
                                    dr.Add("ー");
                                }
                            }
                            else
                            {
                                dr.Add("ー");
                                dr.Add("ー");
                                dr.Add("ー");
                            }
                            //データ行が１行以上あるとき
                            if (dr.Count > 0)
                            {
                                //CSVに書き込み行を追加
                                writer.WriteRow(dr);
                            }
                        }
                        else
                        {
                            // For non-Kinect measure types, each row carries only the frame
                            // number.
                            CsvRow dr = new CsvRow();

                            //ラベルにフレーム数を代入
                            dr.Add(frame.ToString());
                            if (dr.Count > 0)
                            {
                                writer.WriteRow(dr);
                            }
                        }
                    }
                }
            }
            finally
            {
                //開いたファイルを閉じる
                //管理外リソース(開いたファイル)は手動で閉じないといけない
                if (writer != null)
                {
                    // Runs on success and on exception alike, so a partial CSV is closed with the
                    // rows written so far.
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }

                if (bodyfile_fs != null)
                {
                    bodyfile_fs.Close();
                }
                if (colorfile_fs != null)
                {
                    colorfile_fs.Close();
                }

                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));
            }
        }

        /// <summary>
        /// Writes &lt;path&gt;\&lt;title&gt;_score.csv with a header row, then a flexion row and an
        /// extension row for this side, each holding the running maximum in whole degrees; the
        /// sagittal angle is not included.
        /// </summary>
        public void RecordMaxScore(String path)
        {
            CsvFileWriter writer = null;
            try
            {
                writer = new CsvFileWriter(path + "\\" + title + "_score.csv");

                CsvRow dr = new CsvRow();
                dr.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                dr.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                dr.Add(Application.Current.TryFindResource("EvaluationFile_ScorePoint").ToString());
                writer.WriteRow(dr);

                // A side other than Left or Right leaves only the header row.
                if (side == Side.Left)  //股関節角度(屈曲・伸展)
                {
                    dr = new CsvRow();
                    dr.Add(Application.Current.TryFindResource("MeasureControl_HipJointFlexion").ToString() + " " + Application.Current.TryFindResource("MeasureControl_LeftSide").ToString());
                    dr.Add("-");
                    dr.Add(hipFlexion_angle_Max.ToString("N0"));
                    writer.WriteRow(dr);

                    dr = new CsvRow();
                    dr.Add(Application.Current.TryFindResource("MeasureControl_HipJointExtension").ToString() + " " + Application.Current.TryFindResource("MeasureControl_LeftSide").ToString());
                    dr.Add("-");
                    dr.Add(hipExtension_angle_Max.ToString("N0"));
                    writer.WriteRow(dr);
                }
                if (side == Side.Right)   //股関節角度(屈曲・伸展)
                {
                    dr = new CsvRow();
                    dr.Add(Application.Current.TryFindResource("MeasureControl_HipJointFlexion").ToString() + " " + Application.Current.TryFindResource("MeasureControl_RightSide").ToString());
                    dr.Add("-");
                    dr.Add(hipFlexion_angle_Max.ToString("N0"));
                    writer.WriteRow(dr);

                    dr = new CsvRow();
                    dr.Add(Application.Current.TryFindResource("MeasureControl_HipJointExtension").ToString() + " " + Application.Current.TryFindResource("MeasureControl_RightSide").ToString());
                    dr.Add("-");
                    dr.Add(hipExtension_angle_Max.ToString("N0"));
                    writer.WriteRow(dr);
                }

                // The file is closed here on success; the catch repeats the close so that a
                // failure after opening still releases the file.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
            catch (Exception e) {
                // Errors are logged at Debug level and swallowed, so callers get no signal that
                // the score file is missing or incomplete.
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
            // Hands focus back to the main window as soon as this window has loaded.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {

            // Each mouse release over this window also returns focus to the main window.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// 自動終了タイマーを止める
        /// </summary>
        public void CancelAutoStopTime()
        {
            // Repeated calls do nothing once the field is null.
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();

                //nullにしないと再スタート時に問題生じるかも
                automaticStop_Timer = null;
            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // Minimizing is delegated to MeasureHelper with this window's screen type.
            MeasureHelper.Window_Minimize(typeScreen);
        }
    }
}
