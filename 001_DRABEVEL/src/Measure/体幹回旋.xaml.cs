/*
 * Shows six right/left rotation angles in a WPF window as current, maximum and minimum values, and
 * exports them as CSV. Paint and UpdateInfo compute the angles from a SpheresList with
 * DrawCompareBonesOnPlane and clamp negatives to zero. They then call WriteInfo_Thread, which
 * folds the values into the running extremes on a worker thread under infoLock and marshals the
 * text update to the UI dispatcher. Reset and btnReset_Click zero every value and bump
 * resetGeneration, so workers started before a reset drop their work. btnCSV_Click replays a
 * recorded body file frame by frame for the playback screens, and RecordMaxScore writes the larger
 * side's maximum for shoulder and pelvis.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Microsoft.Kinect;

using System.Threading;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;

using OpenTK.Graphics.OpenGL;

using System.Windows.Media.Animation;

using System.Drawing;
using System.Diagnostics;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 体幹回旋.xaml について
    /// </summary>
    public partial class 体幹回旋 : Window, MeasureControl
    {
        /// <summary>
        /// Read by UpdateInfo and btnCSV_Click, which compute angles only when it equals
        /// MeasureControlType.MARKER; Paint does not check it.
        /// </summary>
        private MeasureControlType measureType; //計測モード

        /// <summary>
        /// Read-only view of measureType for callers.
        /// </summary>
        public MeasureControlType MeasureType { get { return measureType; } }

        //移動可能フラグ
        public bool IsMovable { get; set; }

        /// <summary>
        /// Used as the caption suffix and as the base of the score file name in RecordMaxScore.
        /// </summary>
        string title;
        /// <summary>
        /// 0 means the live screen and 1 or 2 a playback player. It decides the caption, which
        /// MeasureHelper slot is cleared on close and which player btnCSV_Click reads; any other
        /// value leaves the caption as designed and makes the CSV export return at once.
        /// </summary>
        byte typeScreen;
        Side side;

        string windowsTitle;
        /// <summary>
        /// Setter goes through txtTitle's dispatcher so it can be called from any thread; the
        /// getter returns the cached field, which the constructor seeds from the caption and the
        /// CSV default file name reuses.
        /// </summary>
        public string WindowsTitle
        {
            get { return windowsTitle; }
            set
            {
                windowsTitle = value;
                // Dispatcher.Invoke is synchronous, so the setter does not return until the UI
                // thread has applied the text.
                txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                    txtTitle.Text = windowsTitle;
                }));
            }
        }

        /// <summary>
        /// Running maxima per side, written only by the worker in WriteInfo_Thread under infoLock
        /// and zeroed by btnReset_Click; read by the display, the clipboard text and
        /// RecordMaxScore.
        /// </summary>
        double Right_ShoulderLineRotation_Max, Left_ShoulderLineRotation_Max, Right_PelvisLineRotation_Max, Left_PelvisLineRotation_Max, Right_FeetsLineRotation_Max, Left_FeetsLineRotation_Max;
        /// <summary>
        /// Running minima per side, kept like the maxima and shown in the txtData*_Initial boxes.
        /// </summary>
        double Right_ShoulderLineRotation_Min, Left_ShoulderLineRotation_Min, Right_PelvisLineRotation_Min, Left_PelvisLineRotation_Min, Right_FeetsLineRotation_Min, Left_FeetsLineRotation_Min;
        /// <summary>
        /// Latest angles, written by Paint or UpdateInfo on the caller's thread and read later by
        /// the worker; after clamping each is zero or more. Paint also reads the previous value
        /// before overwriting it.
        /// </summary>
        double Right_ShoulderLineRotation, Left_ShoulderLineRotation, Right_PelvisLineRotation, Left_PelvisLineRotation, Right_FeetsLineRotation, Left_FeetsLineRotation;
        /// <summary>
        /// initial makes the first worker run after construction or reset seed every extreme from
        /// the current values; updateInfo tells UpdateInfo whether to recompute or just re-arm.
        /// </summary>
        bool initial = true, updateInfo = true;
        /// <summary>
        /// Guards the extremes, initial and resetGeneration between worker threads and
        /// btnReset_Click.
        /// </summary>
        readonly object infoLock = new object();
        /// <summary>
        /// Incremented by each reset; a worker that captured 4 and finds 5 when it runs returns
        /// without touching the extremes or the display.
        /// </summary>
        int resetGeneration = 0;

        /// <summary>
        /// Stores the arguments, sets the caption by screen type and activates all six data views.
        /// </summary>
        public 体幹回旋(string title, Side side, byte typeScreen)
        {
            InitializeComponent();

            this.title = title;
            this.side = side;
            this.typeScreen = typeScreen;

            switch (typeScreen)
            {
                case 0:
                    txtTitle.Text = "LIVE " + title;
                    // CSV export is off on the live screen, and btnCSV_Click would return for
                    // typeScreen 0 anyway.
                    btnCSV.IsEnabled = false;

                    // クールダウンテスト実施中であれば、モードを閉じるを無効にする
                    if (CourseResult.CourseExecuteHelper.courseExecuteActive)
                    {
                        // The flag is read only here, so the button state does not follow later
                        // changes of courseExecuteActive.
                        btnClose.IsEnabled = false;
                    }

                    break;

                case 1:
                    // Playback captions are prefixed with the file name of the matching player.
                    txtTitle.Text = WorkSpace.playFileName1 + " " + title;
                    break;

                case 2:
                    txtTitle.Text = WorkSpace.playFileName2 + " " + title;
                    break;
            }

            // Seeds the backing field directly so the getter works without a dispatcher round trip
            // through the setter.
            windowsTitle = txtTitle.Text;

            //各View_listviewItem_Clickを有効化する
            viewData1.Active = true;
            // Paint ANDs each viewDataN.Active with the previous angle being positive to form its
            // crop argument.
            viewData2.Active = true;
            viewData3.Active = true;
            viewData4.Active = true;
            viewData5.Active = true;
            viewData6.Active = true;
        }

        //最大値等を強制更新するフラグを立てる
        public void ForceUpdateFlag()
        {
            // Makes the next UpdateInfo recompute even when Paint has just cleared the flag.
            updateInfo = true;
        }

        /// <summary>
        /// If updateInfo is set, it recomputes the six angles with fixed arguments and queues a
        /// worker. If it is clear (set so by Paint), it only re-arms the flag, so after each Paint
        /// exactly one UpdateInfo is skipped. Computing here does not clear the flag, so repeated
        /// UpdateInfo calls each recompute.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            if (updateInfo)
            {
                // Fixed arguments: zero view angles and resolution, mirroring on, crop off.
                // btnCSV_Click passes the same set, so live and exported figures use identical
                // call parameters.
                float angleX = 0.0f, angleY = 0.0f;
                int resolution_w = 0, resolution_h = 0;
                bool kagami = true;
                bool crop = false;

                // In any other mode the stored angles are left as they are, but WriteInfo_Thread
                // still runs, so the display refreshes with unchanged values.
                if (measureType == MeasureControlType.MARKER)
                {
                    // Each right/left pair passes the same two indices in opposite order, swaps
                    // the second and third arguments and flips the boolean after kagami.
                    Right_ShoulderLineRotation = sphereList.DrawCompareBonesOnPlane(3, -1, 0, 8, 4, angleX, angleY, resolution_w, resolution_h, kagami, true, crop, SpheresList.TypeOfAngleDivision._180);
                    // Negative results are clamped to 0, e.g. -12.5 becomes 0, so the stored
                    // angles, extremes and displays never show a value below 0°.
                    Right_ShoulderLineRotation = Right_ShoulderLineRotation < 0 ? 0 : Right_ShoulderLineRotation;
                    Left_ShoulderLineRotation = sphereList.DrawCompareBonesOnPlane(3, 0, -1, 4, 8, angleX, angleY, resolution_w, resolution_h, kagami, false, crop, SpheresList.TypeOfAngleDivision._180);
                    Left_ShoulderLineRotation = Left_ShoulderLineRotation < 0 ? 0 : Left_ShoulderLineRotation;

                    Right_PelvisLineRotation = sphereList.DrawCompareBonesOnPlane(3, -1, 0, 16, 12, angleX, angleY, resolution_w, resolution_h, kagami, true, crop, SpheresList.TypeOfAngleDivision._180);
                    Right_PelvisLineRotation = Right_PelvisLineRotation < 0 ? 0 : Right_PelvisLineRotation;
                    Left_PelvisLineRotation = sphereList.DrawCompareBonesOnPlane(3, 0, -1, 12, 16, angleX, angleY, resolution_w, resolution_h, kagami, false, crop, SpheresList.TypeOfAngleDivision._180);
                    Left_PelvisLineRotation = Left_PelvisLineRotation < 0 ? 0 : Left_PelvisLineRotation;

                    Right_FeetsLineRotation = sphereList.DrawCompareBonesOnPlane(3, -1, 0, 18, 14, angleX, angleY, resolution_w, resolution_h, kagami, true, crop, SpheresList.TypeOfAngleDivision._180);
                    Right_FeetsLineRotation = Right_FeetsLineRotation < 0 ? 0 : Right_FeetsLineRotation;
                    Left_FeetsLineRotation = sphereList.DrawCompareBonesOnPlane(3, 0, -1, 14, 18, angleX, angleY, resolution_w, resolution_h, kagami, false, crop, SpheresList.TypeOfAngleDivision._180);
                    Left_FeetsLineRotation = Left_FeetsLineRotation < 0 ? 0 : Left_FeetsLineRotation;
                }

                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }
        }

        /// <summary>
        /// Per-frame drawing path using the caller's view settings. It computes and clamps all six
        /// angles, queues a worker to update extremes and display, and finally clears updateInfo.
        /// </summary>
        public void Paint(SpheresList sphereList,
                     float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            // The crop argument reads Right_ShoulderLineRotation before this line overwrites it.
            // If the previous frame clamped to 0, crop is false this frame even with viewData1
            // active.
            Right_ShoulderLineRotation = sphereList.DrawCompareBonesOnPlane(3, -1, 0, 8, 4, angleX, angleY, resolution_w, resolution_h, kagami, true, viewData1.Active && Right_ShoulderLineRotation > 0, SpheresList.TypeOfAngleDivision._180);
            Right_ShoulderLineRotation = Right_ShoulderLineRotation < 0 ? 0 : Right_ShoulderLineRotation;
            Left_ShoulderLineRotation = sphereList.DrawCompareBonesOnPlane(3, 0, -1, 4, 8, angleX, angleY, resolution_w, resolution_h, kagami, false, viewData2.Active && Left_ShoulderLineRotation > 0, SpheresList.TypeOfAngleDivision._180);
            Left_ShoulderLineRotation = Left_ShoulderLineRotation < 0 ? 0 : Left_ShoulderLineRotation;

            Right_PelvisLineRotation = sphereList.DrawCompareBonesOnPlane(3, -1, 0, 16, 12, angleX, angleY, resolution_w, resolution_h, kagami, true, viewData3.Active && Right_PelvisLineRotation > 0, SpheresList.TypeOfAngleDivision._180);
            Right_PelvisLineRotation = Right_PelvisLineRotation < 0 ? 0 : Right_PelvisLineRotation;
            Left_PelvisLineRotation = sphereList.DrawCompareBonesOnPlane(3, 0, -1, 12, 16, angleX, angleY, resolution_w, resolution_h, kagami, false, viewData4.Active && Left_PelvisLineRotation > 0, SpheresList.TypeOfAngleDivision._180);
            Left_PelvisLineRotation = Left_PelvisLineRotation < 0 ? 0 : Left_PelvisLineRotation;

            Right_FeetsLineRotation = sphereList.DrawCompareBonesOnPlane(3, -1, 0, 18, 14, angleX, angleY, resolution_w, resolution_h, kagami, true, viewData5.Active && Right_FeetsLineRotation > 0, SpheresList.TypeOfAngleDivision._180);
            Right_FeetsLineRotation = Right_FeetsLineRotation < 0 ? 0 : Right_FeetsLineRotation;
            Left_FeetsLineRotation = sphereList.DrawCompareBonesOnPlane(3, 0, -1, 14, 18, angleX, angleY, resolution_w, resolution_h, kagami, false, viewData6.Active && Left_FeetsLineRotation > 0, SpheresList.TypeOfAngleDivision._180);
            Left_FeetsLineRotation = Left_FeetsLineRotation < 0 ? 0 : Left_FeetsLineRotation;

            WriteInfo_Thread();

            // Cleared last, so the next UpdateInfo call only sets the flag again instead of
            // computing.
            updateInfo = false;
        }

        /// <summary>
        /// Empty body: nothing is drawn on the 2D drawing context for this measurement.
        /// </summary>
        public void _2D_Paint(DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        { }

        //情報更新は別スレッドで行う
        void WriteInfo_Thread()
        {
            //計測値の書き込みスレッド
            int generation;
            // The generation is captured under the lock so it pairs with the last completed reset.
            lock (infoLock) { generation = resetGeneration; }
            // A new thread is created per call, one for every Paint or UpdateInfo. The threads are
            // not ordered, and each reads the current fields when it runs, not the values at spawn
            // time.
            Thread writeInfo_Thread = new Thread(() =>
            {
                lock (infoLock)
                {
                // A reset ran after this worker was queued; returning keeps pre-reset angles from
                // seeding the new extremes.
                if (generation != resetGeneration) return;
                // The first sample becomes both minimum and maximum; without this seeding the
                // zeroed minima would stay at 0.
                if (initial)
                {
                    Right_ShoulderLineRotation_Min = Right_ShoulderLineRotation;
                    Left_ShoulderLineRotation_Min = Left_ShoulderLineRotation;
                    Right_PelvisLineRotation_Min = Right_PelvisLineRotation;
                    Left_PelvisLineRotation_Min = Left_PelvisLineRotation;
                    Right_FeetsLineRotation_Min = Right_FeetsLineRotation;
                    Left_FeetsLineRotation_Min = Left_FeetsLineRotation;
                    Right_ShoulderLineRotation_Max = Right_ShoulderLineRotation;
                    Left_ShoulderLineRotation_Max = Left_ShoulderLineRotation;
                    Right_PelvisLineRotation_Max = Right_PelvisLineRotation;
                    Left_PelvisLineRotation_Max = Left_PelvisLineRotation;
                    Right_FeetsLineRotation_Max = Right_FeetsLineRotation;
                    Left_FeetsLineRotation_Max = Left_FeetsLineRotation;
                    initial = false;
                }

                // Running maximum, e.g. max 30 and current 42 gives max 42; the same pattern
                // follows for the other five.
                if (Right_ShoulderLineRotation_Max < Right_ShoulderLineRotation)
                {
                    Right_ShoulderLineRotation_Max = Right_ShoulderLineRotation;
                }

                if (Left_ShoulderLineRotation_Max < Left_ShoulderLineRotation)
                {
                    Left_ShoulderLineRotation_Max = Left_ShoulderLineRotation;
                }

                if (Right_PelvisLineRotation_Max < Right_PelvisLineRotation)
                {
                    Right_PelvisLineRotation_Max = Right_PelvisLineRotation;
                }

                if (Left_PelvisLineRotation_Max < Left_PelvisLineRotation)
                {
                    Left_PelvisLineRotation_Max = Left_PelvisLineRotation;
                }

                if (Right_FeetsLineRotation_Max < Right_FeetsLineRotation)
                {
                    Right_FeetsLineRotation_Max = Right_FeetsLineRotation;
                }

                if (Left_FeetsLineRotation_Max < Left_FeetsLineRotation)
                {
                    Left_FeetsLineRotation_Max = Left_FeetsLineRotation;
                }

                // Running minimum, e.g. min 5 and current 3 gives min 3; clamping keeps every
                // minimum at 0 or more.
                if (Right_ShoulderLineRotation_Min > Right_ShoulderLineRotation)
                {
                    Right_ShoulderLineRotation_Min = Right_ShoulderLineRotation;
                }

                if (Left_ShoulderLineRotation_Min > Left_ShoulderLineRotation)
                {
                    Left_ShoulderLineRotation_Min = Left_ShoulderLineRotation;
                }

                if (Right_PelvisLineRotation_Min > Right_PelvisLineRotation)
                {
                    Right_PelvisLineRotation_Min = Right_PelvisLineRotation;
                }

                if (Left_PelvisLineRotation_Min > Left_PelvisLineRotation)
                {
                    Left_PelvisLineRotation_Min = Left_PelvisLineRotation;
                }

                if (Right_FeetsLineRotation_Min > Right_FeetsLineRotation)
                {
                    Right_FeetsLineRotation_Min = Right_FeetsLineRotation;
                }

                if (Left_FeetsLineRotation_Min > Left_FeetsLineRotation)
                {
                    Left_FeetsLineRotation_Min = Left_FeetsLineRotation;
                }
                }


                // Runs after the lock is released and blocks the worker until the UI thread has
                // written the text boxes.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // A second check drops the update if a reset ran while the worker waited, so
                    // the reset's "ー" placeholders are not overwritten with old numbers. "N0"
                    // rounds to whole degrees.
                    if (generation != resetGeneration) return;
                    //現在値の表示
                    txtData1_Now.Text = Right_ShoulderLineRotation.ToString("N0") + "°";
                    txtData2_Now.Text = Left_ShoulderLineRotation.ToString("N0") + "°";
                    txtData3_Now.Text = Right_PelvisLineRotation.ToString("N0") + "°";
                    txtData4_Now.Text = Left_PelvisLineRotation.ToString("N0") + "°";
                    txtData5_Now.Text = Right_FeetsLineRotation.ToString("N0") + "°";
                    txtData6_Now.Text = Left_FeetsLineRotation.ToString("N0") + "°";

                    //最大値の表示
                    txtData1_Max.Text = Right_ShoulderLineRotation_Max.ToString("N0") + "°";
                    txtData2_Max.Text = Left_ShoulderLineRotation_Max.ToString("N0") + "°";
                    txtData3_Max.Text = Right_PelvisLineRotation_Max.ToString("N0") + "°";
                    txtData4_Max.Text = Left_PelvisLineRotation_Max.ToString("N0") + "°";
                    txtData5_Max.Text = Right_FeetsLineRotation_Max.ToString("N0") + "°";
                    txtData6_Max.Text = Left_FeetsLineRotation_Max.ToString("N0") + "°";

                    //最小値の表示
                    txtData1_Initial.Text = Right_ShoulderLineRotation_Min.ToString("N0") + "°";
                    txtData2_Initial.Text = Left_ShoulderLineRotation_Min.ToString("N0") + "°";
                    txtData3_Initial.Text = Right_PelvisLineRotation_Min.ToString("N0") + "°";
                    txtData4_Initial.Text = Left_PelvisLineRotation_Min.ToString("N0") + "°";
                    txtData5_Initial.Text = Right_FeetsLineRotation_Min.ToString("N0") + "°";
                    txtData6_Initial.Text = Left_FeetsLineRotation_Min.ToString("N0") + "°";
                }
                ));
            }
            );

            // IsBackground is not set, so each worker is a foreground thread.
            writeInfo_Thread.Start();
        }

        #region 画面コントロール

        //閉じたとき情報を破棄する
        private void Window_Closed(object sender, EventArgs e)
        {

            // Clears only the MeasureHelper slot that matches this window's screen type.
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

            // Runs on every close, whatever the screen type.
            WorkSpace.liveComment = "";
        }

        //閉じるボタン
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        //移動可能なタイトルバー部分をクリックしたとき発生する処理
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsMovable)
            {
                // DragMove needs the left button held, which this handler's event guarantees.
                this.DragMove();
            }
        }
        #endregion

        #region 各ボタン処理
        //各ボタンを押したとき情報をクリップボードへ転送する
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            // Builds three blocks: current, maximum and minimum. Each has a localized header and
            // six label-plus-value lines in whole degrees. Every resource key must exist, because
            // ToString is called on the TryFindResource result.
            _2DTextDisplay_ClipBoardManage _2dclipboard = new _2DTextDisplay_ClipBoardManage();

            string temp1 = System.Windows.Application.Current.TryFindResource("MeasureControl_Current").ToString() + "　：" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_RightShoulderRotation").ToString() + Right_ShoulderLineRotation.ToString("N0") + "°" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShoulderRotation").ToString() + Left_ShoulderLineRotation.ToString("N0") + "°" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_RightPelvicRotation").ToString() + Right_PelvisLineRotation.ToString("N0") + "°" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_LeftPelvisRotation").ToString() + Left_PelvisLineRotation.ToString("N0") + "°" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_RightFootRotation").ToString() + Right_FeetsLineRotation.ToString("N0") + "°" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_LeftFootRotation").ToString() + Left_FeetsLineRotation.ToString("N0") + "°";

            string temp2 = System.Windows.Application.Current.TryFindResource("MeasureControl_Maximum").ToString() + "　：" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_RightShoulderRotation").ToString() + Right_ShoulderLineRotation_Max.ToString("N0") + "°" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShoulderRotation").ToString() + Left_ShoulderLineRotation_Max.ToString("N0") + "°" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_RightPelvicRotation").ToString() + Right_PelvisLineRotation_Max.ToString("N0") + "°" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_LeftPelvisRotation").ToString() + Left_PelvisLineRotation_Max.ToString("N0") + "°" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_RightFootRotation").ToString() + Right_FeetsLineRotation_Max.ToString("N0") + "°" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_LeftFootRotation").ToString() + Left_FeetsLineRotation_Max.ToString("N0") + "°";

            string temp3 = System.Windows.Application.Current.TryFindResource("MeasureControl_Minimum").ToString() + "　：" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_RightShoulderRotation").ToString() + Right_ShoulderLineRotation_Min.ToString("N0") + "°" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_LeftShoulderRotation").ToString() + Left_ShoulderLineRotation_Min.ToString("N0") + "°" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_RightPelvicRotation").ToString() + Right_PelvisLineRotation_Min.ToString("N0") + "°" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_LeftPelvisRotation").ToString() + Left_PelvisLineRotation_Min.ToString("N0") + "°" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_RightFootRotation").ToString() + Right_FeetsLineRotation_Min.ToString("N0") + "°" + Environment.NewLine
                                    + "    " + System.Windows.Application.Current.TryFindResource("MeasureControl_LeftFootRotation").ToString() + Left_FeetsLineRotation_Min.ToString("N0") + "°";
            // The blocks are added in current, maximum, minimum order, which is the order in the
            // copied text.
            _2dclipboard.Add(temp1);
            _2dclipboard.Add(temp2);
            _2dclipboard.Add(temp3);

            // The flag is set before Flush so the flush goes to the clipboard.
            _2dclipboard.CopyToclipBoard = true;
            _2dclipboard.Flush();

                // Setting Topmost true and then false brings the main window to the front without
                // leaving it pinned above other windows.
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }
                ));
        }

        //初期化ボタン
        public void Reset()
        {
            // Callable from any thread: Invoke runs the handler synchronously on the UI thread,
            // which it needs because it writes TextBlocks.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                //初期化ボタンのイベントハンドラを手動発火
                btnReset_Click(null, null);
            }
            ));
        }

        //リセットボタン
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Zeroes every angle and extreme, sets initial and increments resetGeneration in one
            // locked step, so a worker sees either the full old state or the reset state.
            lock (infoLock)
            {
            Right_ShoulderLineRotation_Max = 0;
            Left_ShoulderLineRotation_Max = 0;
            Right_PelvisLineRotation_Max = 0;
            Left_PelvisLineRotation_Max = 0;
            Right_FeetsLineRotation_Max = 0;
            Left_FeetsLineRotation_Max = 0;
            Right_ShoulderLineRotation_Min = 0;
            Left_ShoulderLineRotation_Min = 0;
            Right_PelvisLineRotation_Min = 0;
            Left_PelvisLineRotation_Min = 0;
            Right_FeetsLineRotation_Min = 0;
            Left_FeetsLineRotation_Min = 0;
            Right_ShoulderLineRotation = 0;
            Left_ShoulderLineRotation = 0;
            Right_PelvisLineRotation = 0;
            Left_PelvisLineRotation = 0;
            Right_FeetsLineRotation = 0;
            Left_FeetsLineRotation = 0;

            // The next sample after a reset reseeds both extremes instead of comparing against
            // zeros.
            initial = true;
            resetGeneration++;
            }

            // Placeholders stay until a worker from a newer generation writes values.
            txtData1_Initial.Text = "ー";
            txtData1_Max.Text = "ー";
            txtData1_Now.Text = "ー";

            txtData2_Initial.Text = "ー";
            txtData2_Max.Text = "ー";
            txtData2_Now.Text = "ー";

            txtData3_Initial.Text = "ー";
            txtData3_Max.Text = "ー";
            txtData3_Now.Text = "ー";

            txtData4_Initial.Text = "ー";
            txtData4_Max.Text = "ー";
            txtData4_Now.Text = "ー";

            txtData5_Initial.Text = "ー";
            txtData5_Max.Text = "ー";
            txtData5_Now.Text = "ー";

            txtData6_Initial.Text = "ー";
            txtData6_Max.Text = "ー";
            txtData6_Now.Text = "ー";

                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }
                ));
        }

        //CSV出力ボタン
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            // The initial value is passed by ref to PlayFileGeneric_Open, and the value it leaves
            // is handed to every GetFrame call.
            byte kinect4b = 3;
            string dataFolderPath = "";
            FileStream fs = null;
            FileStream fsKinectVer = null;
            List<long> PositionCsv = new List<long>();
            List<long> PositionCsvKinectVer = new List<long>();

            CsvFileWriter csv = null;

            short activeBody = 0;

            string path = "";

            System.Windows.Forms.SaveFileDialog fdlg = new System.Windows.Forms.SaveFileDialog();
            fdlg.Filter = "CSV File|*.csv";
            fdlg.Title = "Save a CSV File";

            //前回選択したフォルダがあるか
            if (MeasureHelper.beforeSelectedFolder == "")
            {
                // With no earlier export, the dialog starts in the configured document folder.
                fdlg.InitialDirectory = HpgSettings.HpgDocFolder;
            }
            else
            {
                fdlg.InitialDirectory = MeasureHelper.beforeSelectedFolder;
            }

            SpheresList sphereList = null;
            long sIndex = 0, eIndex = 0;

            // Each playback screen exports its player's startFrame to endFrame range, both ends
            // included.
            if (typeScreen == 1)
            {
                sIndex = WorkSpace.workSpace_playerControl1.startFrame;
                eIndex = WorkSpace.workSpace_playerControl1.endFrame;
                dataFolderPath = WorkSpace.workSpace_playerControl1.FileName;
                activeBody = MainWindow.ActiveBody1;

                //マーカー計測のときだけはJointLineを作成する
                if (measureType == MeasureControlType.MARKER) sphereList = OpenTK_Body.GetCopyOfMarkerSpheresList(1);
            }
            else if (typeScreen == 2)
            {
                sIndex = WorkSpace.workSpace_playerControl2.startFrame;
                eIndex = WorkSpace.workSpace_playerControl2.endFrame;
                dataFolderPath = WorkSpace.workSpace_playerControl2.FileName;
                activeBody = MainWindow.ActiveBody2;

                //マーカー計測のときだけはJointLineを作成する
                if (measureType == MeasureControlType.MARKER) sphereList = OpenTK_Body.GetCopyOfMarkerSpheresList(2);
            }
            else
            {
                // Live screen: returns before any dialog is shown.
                return;
            }
            // Default name joins the patient code, window caption and frame range, e.g. start 10
            // and end 250 end the name in "-10-250.csv".
            fdlg.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + sIndex.ToString() + "-" + eIndex.ToString() + ".csv";

            // Cancelling the dialog returns without opening any file.
            if (fdlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            if (fdlg.FileName != "")
            {
                path = fdlg.FileName;
                // Stores the chosen file path, which the next export uses as the dialog's
                // InitialDirectory.
                MeasureHelper.beforeSelectedFolder = path;
            }
            // There is no catch: an exception propagates to the caller after the finally block has
            // closed the files and refocused the main window. That includes Substring failing when
            // the folder name after the last backslash is shorter than 21 characters.
            try
            {
                //フレームカウンタ
                Int64 frameCount = 0;
                Int64 timestamp = 0;
                TimeSpan relativeTime = TimeSpan.Zero;

                Vector4 _floorClipPlane = new Vector4();
                ushort usesNearMode = 0;

                // Filled by PlayFileGeneric_GetFrame for each frame read and then passed to
                // CalculateBodyID and Charge_NewJointsValues.
                List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> leftHandStates = new List<HandState>(), rightHandStates = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointRotations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
                //関節円管理クラス
                HpgHough houghHandle = new HpgHough(MainWindow.MyKinectDrive);

                //骨計測用スフィアリスト
                SpheresList boneSphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                //ファイル名
                string temp = dataFolderPath.Substring(dataFolderPath.LastIndexOf('\\') + 1, 21);
                //念力モードのメインファイル名
                string mainFile3D_PathName = "";

                //キネクト用CSVファイルをオープン
                csv = new CsvFileWriter(path, new System.Text.UTF8Encoding(true));

                //項目ラベルを書き込む
                CsvRow item = new CsvRow();
                // Header row: a localized frame label followed by the six name boxes, in the same
                // order as the value columns.
                item.Add(System.Windows.Application.Current.TryFindResource("Frame").ToString());
                item.Add(txtData1_Name.Text);
                item.Add(txtData2_Name.Text);
                item.Add(txtData3_Name.Text);
                item.Add(txtData4_Name.Text);
                item.Add(txtData5_Name.Text);
                item.Add(txtData6_Name.Text);

                csv.WriteRow(item);

                // These locals shadow the fields, so the export never changes the live current
                // values or extremes.
                double Right_ShoulderLineRotation = 0;
                double Left_ShoulderLineRotation = 0;
                double Right_PelvisLineRotation = 0;
                double Left_PelvisLineRotation = 0;
                double Right_FeetsLineRotation = 0;
                double Left_FeetsLineRotation = 0;

                // Same fixed arguments as UpdateInfo.
                float angleX = 0.0f, angleY = 0.0f;
                int resolution_w = 0, resolution_h = 0;
                bool kagami = true;
                bool crop = false;

                //再生ファイルを開く
                mainFile3D_PathName = Path.Combine(dataFolderPath, "Kinect-Body-" + temp + ".kb");

                //ファイルのヘッダ情報取得
                Int64 BaseTime = BodyFile.PlayFileGeneric_Open(mainFile3D_PathName, ref fs, ref PositionCsv, ref kinect4b);

                //各フレーム毎の繰り返し
                for (Int64 mCount = sIndex; mCount <= eIndex; mCount++)
                {
                    // Indices outside the position table are skipped without a row, e.g. a range
                    // 0..300 over 250 entries writes rows 0..249 only.
                    if (mCount < PositionCsv.Count && mCount >= 0)
                    {
                        // Seeks to the frame's stored byte offset; GetFrame then reads that frame
                        // into the ref values and lists.
                        fs.Seek(PositionCsv[(int)mCount], SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(kinect4b, fs, ref frameCount, ref timestamp, ref relativeTime,
                                                                    ref _floorClipPlane, ref usesNearMode, joints,
                                                                    leftHandStates, rightHandStates, jointRotations);
                        // In other modes only the header row is written.
                        if (measureType == MeasureControlType.MARKER)
                        {
                            //csv情報へ書き込む
                            CsvRow buffer = new CsvRow();
                            buffer.Add(mCount.ToString());

                            // A frame with no joint data gets six "ー" placeholders.
                            if (joints.Count >= 1)
                            {
                                try
                                {
                                    // The body id is recalculated for every frame, replacing the
                                    // value taken from MainWindow.
                                    activeBody = KinectDrive.CalculateBodyID(typeScreen, joints);

                                    //移動計測用スフィアリストの作成(骨)
                                    MeasureHelper.Charge_NewJointsValues(ref boneSphereList, _floorClipPlane, joints, leftHandStates, rightHandStates, activeBody);


                                    // 肩ライン
                                    Right_ShoulderLineRotation = boneSphereList.DrawCompareBonesOnPlane(3, -1, 0, 8, 4, angleX, angleY, resolution_w, resolution_h, kagami, true, crop, SpheresList.TypeOfAngleDivision._180);
                                    // Clamped exactly as on screen, so exported values are never
                                    // negative.
                                    Right_ShoulderLineRotation = Right_ShoulderLineRotation < 0 ? 0 : Right_ShoulderLineRotation;
                                    Left_ShoulderLineRotation = boneSphereList.DrawCompareBonesOnPlane(3, 0, -1, 4, 8, angleX, angleY, resolution_w, resolution_h, kagami, false, crop, SpheresList.TypeOfAngleDivision._180);
                                    Left_ShoulderLineRotation = Left_ShoulderLineRotation < 0 ? 0 : Left_ShoulderLineRotation;

                                    Right_PelvisLineRotation = boneSphereList.DrawCompareBonesOnPlane(3, -1, 0, 16, 12, angleX, angleY, resolution_w, resolution_h, kagami, true, crop, SpheresList.TypeOfAngleDivision._180);
                                    Right_PelvisLineRotation = Right_PelvisLineRotation < 0 ? 0 : Right_PelvisLineRotation;
                                    Left_PelvisLineRotation = boneSphereList.DrawCompareBonesOnPlane(3, 0, -1, 12, 16, angleX, angleY, resolution_w, resolution_h, kagami, false, crop, SpheresList.TypeOfAngleDivision._180);
                                    Left_PelvisLineRotation = Left_PelvisLineRotation < 0 ? 0 : Left_PelvisLineRotation;

                                    Right_FeetsLineRotation = boneSphereList.DrawCompareBonesOnPlane(3, -1, 0, 18, 14, angleX, angleY, resolution_w, resolution_h, kagami, true, crop, SpheresList.TypeOfAngleDivision._180);
                                    Right_FeetsLineRotation = Right_FeetsLineRotation < 0 ? 0 : Right_FeetsLineRotation;
                                    Left_FeetsLineRotation = boneSphereList.DrawCompareBonesOnPlane(3, 0, -1, 14, 18, angleX, angleY, resolution_w, resolution_h, kagami, false, crop, SpheresList.TypeOfAngleDivision._180);
                                    Left_FeetsLineRotation = Left_FeetsLineRotation < 0 ? 0 : Left_FeetsLineRotation;


                                    //骨の投影角も計測
                                    buffer.Add(Right_ShoulderLineRotation.ToString("N2"));
                                    buffer.Add(Left_ShoulderLineRotation.ToString("N2"));
                                    buffer.Add(Right_PelvisLineRotation.ToString("N2"));
                                    buffer.Add(Left_PelvisLineRotation.ToString("N2"));
                                    buffer.Add(Right_FeetsLineRotation.ToString("N2"));
                                    buffer.Add(Left_FeetsLineRotation.ToString("N2"));
                                }
                                catch
                                {
                                    //少しでも失敗したらこの行の計算は無効とする
                                    buffer.Add("ー");
                                    buffer.Add("ー");
                                    buffer.Add("ー");
                                    buffer.Add("ー");
                                    buffer.Add("ー");
                                    buffer.Add("ー");
                                }
                            }
                            else
                            {
                                // Same placeholder row as the failure case, so every data row has
                                // seven columns.
                                buffer.Add("ー");
                                buffer.Add("ー");
                                buffer.Add("ー");
                                buffer.Add("ー");
                                buffer.Add("ー");
                                buffer.Add("ー");
                            }
                            //項目が1つでもあれば書き込み
                            if (buffer.Count > 0) csv.WriteRow(buffer);
                        }
                    }
                }
            }
            finally
            {
                // The writer and stream are closed whether or not the loop threw.
                if (csv != null)
                {
                    csv.Close();
                    csv.Dispose();
                    csv = null;
                }

                if (fs != null) fs.Close();
                if (fsKinectVer != null) fsKinectVer.Close();

                // Focus returns to the main window after every export attempt that reached the
                // try.
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }
                ));
            }
        }
        /// <summary>
        /// 最大値記録
        /// </summary>
        /// <param name="path">出力先フォルダ</param>
        public void RecordMaxScore(string path)
        {
            // Writes <path>\<title>_score.csv with a header and two rows: the shoulder and pelvis
            // maximum of the larger side, rounded to whole degrees. The raw column is "-".
            CsvFileWriter csv = null;

            try
            {
                csv = new CsvFileWriter(path + "\\" + title + "_score.csv");
                CsvRow cr = new CsvRow();

                cr.Add(System.Windows.Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                cr.Add(System.Windows.Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                cr.Add(System.Windows.Application.Current.TryFindResource("EvaluationFile_ScorePoint").ToString());

                csv.WriteRow(cr);

                // Right wins only if strictly greater; on a tie the left value is used. E.g. right
                // 35.6 and left 41.2 writes "41".
                double ShoulderRotation = Right_ShoulderLineRotation_Max > Left_ShoulderLineRotation_Max ? Right_ShoulderLineRotation_Max : Left_ShoulderLineRotation_Max;
                cr = new CsvRow();
                cr.Add(title + " " + System.Windows.Application.Current.TryFindResource("MeasureControl_ShoulderRotation").ToString());
                cr.Add("-");
                cr.Add(ShoulderRotation.ToString("N0"));
                csv.WriteRow(cr);

                double PelvicRotation = Right_PelvisLineRotation_Max > Left_PelvisLineRotation_Max ? Right_PelvisLineRotation_Max : Left_PelvisLineRotation_Max;
                cr = new CsvRow();
                cr.Add(title + " " + System.Windows.Application.Current.TryFindResource("MeasureControl_PelvicRotation").ToString());
                cr.Add("-");
                cr.Add(PelvicRotation.ToString("N0"));
                csv.WriteRow(cr);


                // Closing inside the try covers the success path; the catch repeats it for
                // failures.
                if (csv != null)
                {
                    csv.Close();
                    csv.Dispose();
                    csv = null;
                }
            }
            catch (Exception ee)
            {
                // The exception is logged at Debug level and not rethrown, so the caller cannot
                // tell that writing failed.
                LogOut.WriteLine(ee.Message + Environment.NewLine +  ee.StackTrace, LogOut.LogLevel.Debug);
                if (csv != null)
                {
                    csv.Close();
                    csv.Dispose();
                    csv = null;
                }
            }
        }

        #endregion

        //ウィンドウがアクティブになったので、メインウィンドウをアクティブにしておく
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // When this window loads, focus goes back to the main window using the same Topmost
            // toggle.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }
                ));
        }

        /// <summary>
        /// Any mouse-up on this window hands focus back to the main window.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }
                ));
        }

        /// <summary>
        /// Stopped and cleared by CancelAutoStopTime.
        /// </summary>
        private DispatcherTimer automaticStop_Timer ;  // 自動停止用
        /// <summary>
        /// 自動停止時間をキャンセルする
        /// </summary>
        public void CancelAutoStopTime()
        {
            // Nulling the field after Stop makes a second call do nothing.
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        // 最小化するボタン
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // Minimizing is delegated to MeasureHelper, keyed by this window's screen type.
            MeasureHelper.Window_Minimize(typeScreen);
        }
    }
}
