/*
 * Measures walking from Kinect body frames, either live from the sensor (typeScreen 0) or by
 * replaying a recorded body file for player 1 or 2. It shows stride length, separation and speed
 * for each step, plus left, right and overall averages, in this window. Every accepted frame goes
 * through CalculateNewValues, which follows the depth gap between the two ankles, keeps the frame
 * where each foot is furthest ahead, and turns each confirmed reversal into a step stored in
 * stepsHelper and summed into listDataInfo. Live frames arrive through UpdateInfo and Paint, gated
 * by the updateInfo flag; these also drive automatic start and stop of recording. For playback,
 * GetAllInfo replays the chosen frame range at construction and on reset, and RecordMaxScore then
 * writes chart data and CSV results into the recording folder. WriteInfo_Thread copies the shared
 * state into the text blocks on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using OpenTK;
using DRABEVEL;
using Microsoft.Kinect;
using DRABEVEL.Measure;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Media;
using System.Windows.Forms.DataVisualization.Charting;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 歩行計測.xaml の相互作用ロジック
    /// </summary>
    public partial class 歩行計測 : Window, MeasureControl
    {

        #region 変数群
        //---------------------------
        private byte version = 1;

        /// <summary>
        /// Sphere positions are in tenths of a metre: the code treats Z 30 as 3 m and Z 15 as 1.5
        /// m. Dividing by this value turns a depth or lateral difference into metres, so an ankle
        /// gap of 6.0 units becomes a stride of 0.6 m.
        /// </summary>
        private const float COEFICIENTE = 10f;

        /// <summary>
        /// Filled only by GetAllInfo, with the relative file time of the first and last analysed
        /// frames of the playback range. In live mode both keep their default of zero.
        /// </summary>
        private TimeSpan startTime;
        private TimeSpan endTime;
        public TimeSpan StartTime { get { return startTime; } }
        public TimeSpan EndTime { get { return endTime; } }

        #region 種類と初期設定

        private MeasureControlType measureType;
        public MeasureControlType MeasureType { get { return measureType; } }

        /// <summary>
        /// Read by Window_MouseLeftButtonDown; the window can be dragged only while this is true.
        /// </summary>
        public bool IsMovable { get; set; }

        /// <summary>
        /// Set to true only after a playback analysis has run, in InitializeClass or in
        /// btnReset_Click. The live screen never sets it.
        /// </summary>
        private bool isAnalized = false;
        public bool IsAnalized { get { return isAnalized; } }

        /// <summary>
        /// Selects the data source for every method here: 0 is the live sensor, 1 is player 1 and 2
        /// is player 2. Several methods also treat any value other than 1 as player 2.
        /// </summary>
        internal Byte typeScreen;

        /// <summary>
        /// Latch for the automatic stop. UpdateInfo sets it the first time a stop condition is met,
        /// so the stop timer is created at most once per measurement, and btnReset_Click clears it.
        /// </summary>
        private bool AutoStop = false;
        /// <summary>
        /// Holds the registered steps in the order they were detected. Index 0 is the first step,
        /// counted from a standstill, and the display, CSV and average code treat it as having no
        /// stride values.
        /// </summary>
        internal _3D_Steps stepsHelper = new _3D_Steps();

        /// <summary>
        /// isAutoStop enables the automatic stop at all. autoStopVersion picks the rule: 1 waits
        /// for the spine base to be within 1.5 m with both ankles untracked, while 2 waits for the
        /// spine mid joint to come within 1 m.
        /// </summary>
        private bool isAutoStop = true;
        private byte autoStopVersion = 1;
        private string windowsTitle = "";
        public string WindowsTitle
        {
            get { return windowsTitle; }
            // The setter marshals onto txtTitle's dispatcher, so the title can be changed from a
            // non-UI thread without touching the TextBlock directly.
            set
            {
                windowsTitle = value;
                this.txtTitle.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    txtTitle.Text = windowsTitle;
                }));
            }

        }

        /// <summary>
        /// Copies of the global bone width settings, taken by the constructor for input version 5
        /// so that Window_Closing can put them back after the live screen has overridden them.
        /// </summary>
        private int boneWidth_backUp = 800;
        private bool boneWidthActivated_backUp = true;
        #endregion

        #region 計算に必要な変数

        /// <summary>
        /// Always holds four entries, added in InitializeClass in this order: 0 current left, 1
        /// current right, 2 left average, 3 right average. CalculateNewValues, WriteInfo_Thread and
        /// the CSV writers all rely on these fixed indices.
        /// </summary>
        private List<DataInfo> listDataInfo = new List<DataInfo>();

        /// <summary>
        /// Phase counter of the step detector. 0 means the next accepted frame seeds the
        /// references. 1 means it is waiting for the first clear move of either foot. 2 means it is
        /// tracking steps. It never goes above 2, and reset sets it back to 0.
        /// </summary>
        internal int initial = 0;
        /// <summary>
        /// Largest head-minus-ankle height seen at a step registration, multiplied by 10 to go from
        /// tenths of a metre to centimetres; for example a difference of 15.2 units stores 152 cm.
        /// </summary>
        private double ankleBaseToHead_cm = 0; public double AnkleToHead_cm { get { return ankleBaseToHead_cm; } }

        private DateTime frameTime = DateTime.MinValue;
        /// <summary>
        /// Gate between UpdateInfo and Paint. Paint clears it after drawing, the next UpdateInfo
        /// that sees it cleared only sets it again without calculating, and ForceUpdateFlag sets it
        /// directly.
        /// </summary>
        internal bool updateInfo = true;

        DateTime frameTime_CurrentControl = DateTime.MinValue;

        /// <summary>
        /// isSpecialAutoStart starts recording once when a body is first seen far enough away.
        /// lessThan4m rejects frames with the spine base beyond 4 m. stopIfNoBodyDetected stops
        /// recording when the body file reports no body. isTotalAverage switches the overall
        /// average to a per-step mean.
        /// </summary>
        bool isSpecialAutoStart = false;
        bool isMeasureParameterChanged = false;
        bool lessThan4m = false;
        bool stopIfNoBodyDetected = false;
        bool isTotalAverage = false;

        /// <summary>
        /// Running extremes of the ankle depth difference within the current step. They start at
        /// sentinels far outside any real value, so the first tracked frame always replaces them,
        /// and they are restored to these values after each registered step.
        /// </summary>
        double difPiesMax = -1000;
        double difPiesMin = 1000;

        /// <summary>
        /// numRightStep and numLeftStep count every registered step, including the first step from
        /// a standstill, and numStep is their total. The _ToShow and _Speed counters grow only when
        /// the opposite side already has a step, because only then is a speed calculated; they are
        /// the divisors of the averages.
        /// </summary>
        long numRightStep = 0;
        long numLeftStep = 0;
        long numRightStep_ToShow = 0;
        long numLeftStep_ToShow = 0;
        long numStep = 0;

        long numRightStep_Speed = 0;
        long numLeftStep_Speed = 0;

        /// <summary>
        /// Running sums behind the side averages: each one is divided by the matching _Speed
        /// counter to give the values in listDataInfo[2] and listDataInfo[3].
        /// </summary>
        double leftSeparationSumaTotal = 0;
        double leftStrideLengthSumaTotal = 0;
        double leftSpeedSumaTotal = 0;
        double rightSeparationSumaTotal = 0;
        double rightStrideLengthSumaTotal = 0;
        double rightSpeedSumaTotal = 0;

        /// <summary>
        /// Extremes of the spine angles with the frame at which each occurred. Back and Left keep
        /// the minimum of angle index 1 and index 0, Front and Right keep the maximum;
        /// SaveSpineAngleRecord writes them out.
        /// </summary>
        double SpineBase_FrontMax_Angle = 0;
        long SpineBase_FrontMax_Frame = 0;
        double SpineBase_BackMax_Angle = 0;
        long SpineBase_BackMax_Frame = 0;
        double SpineBase_LeftMax_Angle = 0;
        long SpineBase_LeftMax_Frame = 0;
        double SpineBase_RightMax_Angle = 0;
        long SpineBase_RightMax_Frame = 0;

        private enum SideType
        {
            LEFT, RIGHT
        }

        /// <summary>
        /// Side whose forward peak is currently awaited. A left step can be registered only while
        /// this is LEFT and a right step only while it is RIGHT, and each registration flips it, so
        /// left and right steps alternate.
        /// </summary>
        SideType currentMove = SideType.LEFT;
        /// <summary>
        /// Reference value of the ankle difference. In the tracking phase it only moves when the
        /// difference shifts by more than 0.3 units (3 cm), which keeps small jitter from being
        /// read as a change of direction.
        /// </summary>
        double difPiesAnterior = 0;
        /// <summary>
        /// picoMax snapshots the frame where the ankle difference peaks, with the left foot
        /// furthest ahead; picoMin snapshots the opposite extreme, with the right foot ahead. The
        /// _Registred copies keep the snapshot of the last step registered on each side, so stride
        /// can be measured between consecutive steps.
        /// </summary>
        PicoInfo picoMax = new PicoInfo();
        PicoInfo picoMin = new PicoInfo();
        PicoInfo picoMax_Registred = new PicoInfo();
        PicoInfo picoMin_Registred = new PicoInfo();
        bool picoMax_Registred_Flag = false;
        bool picoMin_Registred_Flag = false;

        int numTimes = 0;

        /// <summary>
        /// True when the first accepted frame found both ankles within 0.1 units of each other.
        /// Only then does the first foot movement register a step before normal tracking begins.
        /// </summary>
        bool initialFromStop = false;

        /// <summary>
        /// Folder of the recording being analysed. It stays empty on the live screen, which makes
        /// btnReset_Click skip writing results and deleting images.
        /// </summary>
        String openFileName = "";

        /// <summary>
        /// Chart data rebuilt by GenerateChartInfo from the recording and written out by
        /// SaveChartInfo. The distance series are in metres, the frame-based ones use the frame
        /// index as one axis, and they are cleared on reset.
        /// </summary>
        Series serieKneeLeft_Correction = new Series();
        Series serieKneeRight_Correction = new Series();
        Series serieKneeLeftToSpineDistant = new Series();
        Series serieKneeRightToSpineDistant = new Series();
        Series serieLeft_Position = new Series();
        Series serieRight_Position = new Series();
        Series serieKneeLeft_HipFootLine_Distant = new Series();
        Series serieKneeRight_HipFootLine_Distant = new Series();
        Series serieCoxisMove = new Series();
        Series serieCoxisMove_Correction = new Series();
        Series serieCoxisMove2 = new Series();
        Series serie = new Series();
        Series serieLeft = new Series();
        Series serieRight = new Series();

        Series serieSpineFrontView = new Series();
        Series serieSpineSideView = new Series();

        Series serieHip_KneeZDiference_Rigt = new Series();
        Series serieAnkle_KneeZDiference_Rigt = new Series();
        Series serieHip_KneeZDiference_Left = new Series();
        Series serieAnkle_KneeZDiference_Left = new Series();

        /// <summary>
        /// init_frame and end_Frame bound the analysed frame range of the recording and also appear
        /// in the CSV file name. CorrectRotationChart1_AngleRadian is the rotation that brings the
        /// first accepted spine base position onto the forward axis of the corrected charts.
        /// </summary>
        long init_frame = 0;
        long end_Frame = 0;
        Double CorrectRotationChart1_AngleRadian = 0;

        /// <summary>
        /// Frame index of each frame that produced chart points, in the same order as the
        /// frame-based series, so that saved chart points can be matched back to frames.
        /// </summary>
        List<long> chartFrameReference = new List<long>();
        #endregion

        /// <summary>
        /// Unit used for stride and separation, "cm" or "m", chosen once from a static flag.
        /// FormatLenSep scales and labels values by it, and the CSV headers show it.
        /// </summary>
        private readonly string _unitLenSep = TAKCooperation.IsEnabled ? "cm" : "m";
        #endregion

        /// <summary>
        /// 新規追加の場合
        /// どっちの場所か、に依って追加
        /// </summary>
        public 歩行計測(String title, Byte typeScreen, bool isAutoStop, bool isSpecialAutoStart, byte version = 1)
        {
            // Maps the caller's input version onto the detection version and options. 4 and 6 use
            // detection version 2 with the second auto-stop rule and the 4 m limit, and 6 also
            // uses the total average. 5 uses detection version 2, saves the bone width settings
            // and overrides them on the live screen, and stops recording when no body is seen. Any
            // other value is used as the detection version directly.
            switch (version)
            {
                case 4:
                case 6:
                    this.version = 2;
                    autoStopVersion = 2;
                    lessThan4m = true;
                    if (version == 6)
                    {
                        isTotalAverage = true;
                    }
                    break;
                case 5:
                    this.version = 2;
                    boneWidth_backUp = MainWindow.Bone_Widht;
                    boneWidthActivated_backUp = MainWindow.Bone_Widht_Widht_Active;
                    if (typeScreen == (byte)0)
                    {
                        isMeasureParameterChanged = true;
                        MainWindow.Bone_Widht = 100;
                        MainWindow.Bone_Widht_Widht_Active = true;
                    }
                    lessThan4m = true;
                    stopIfNoBodyDetected = true;
                    break;
                default:
                    this.version = version;
                    break;
            }

            // Must run before anything that touches named controls; InitializeClass writes to
            // txtTitle, the buttons and the step views.
            InitializeComponent();
            
            this.isAutoStop = isAutoStop;
            this.isSpecialAutoStart = isSpecialAutoStart;

            // Put back to false by btnClose_Click.
            WorkSapace_PlayerControl.FullFramePlay = true;// Update the player window state

            InitializeClass(title, typeScreen);
        }

        /// <summary>
        /// Handler for the body file's no-body event, which UpdateInfo subscribes to when
        /// auto-start fires for input version 5. It unsubscribes first so that it acts only once,
        /// cancels any pending auto-stop timer so the stop is not pressed twice, and stops the
        /// recording if one is still running.
        /// </summary>
        private void BodyFile_SendNoBodyDetected()
        {
            BodyFile.SendNoBodyDetected -= BodyFile_SendNoBodyDetected;
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
            if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
            {
                // The flag is set before the record button is pressed, the same order
                // AutomaticStop_Timer_Tick uses.
                WorkSpace.StopRecord_CaseFlag = true;
                WorkSpace.workSpace_RecordControl2.btRecPress();
            }
        }

        /// <summary>
        /// Sets up the window for the chosen source. On the live screen it only prepares the
        /// display and the tracking target. For playback it analyses the whole recording
        /// immediately, shows the result, writes the result files and checks whether the step
        /// frames are already marked in the player.
        /// </summary>
        private void InitializeClass(string title, Byte typeScreen)
        {
            // The mark-all toggle adds or removes player frame marks for every detected step; see
            // AddFrameMark_All_sendActivated.
            addFrameMark_All.sendActivated += AddFrameMark_All_sendActivated;

            this.typeScreen = typeScreen;
            switch (typeScreen)
            {
                case (byte)0:
                    addFrameMark_All.Visibility = Visibility.Hidden;
                    txtTitle.Text = "LIVE " + title;
                    btnCSV.IsEnabled = false;
                    btnChart.IsEnabled = false;

                    //Kinect入力のおもしろフレーム表示
                    if(WorkSpace.workSpace_playerControl1 != null)
                    {
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).AddTraking("SpineBase");
                    }
                    else
                    {
                        (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).AddTraking("SpineBase");
                    }
                    break;
                case (byte)1:
                    txtTitle.Text = WorkSpace.playFileName1 + " " + title;
                    break;
                case (byte)2:
                    txtTitle.Text = WorkSpace.playFileName2 + " " + title;
                    break;
            }

            // Assigned to the field rather than the property, so no dispatcher call is queued. The
            // CSV file name later reuses this text.
            this.windowsTitle = txtTitle.Text;

            // These flags are passed to stepsHelper.Draw in Paint, so both feet's steps start
            // visible.
            viewCurrentLeft.Active = true;
            viewCurrentRight.Active = true;

            // Adds the four entries in the fixed order current left, current right, average left,
            // average right; only the display names come from the resources.
            listDataInfo.Add(new DataInfo((string)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Current") + "_" + (String)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Left")));
            listDataInfo.Add(new DataInfo((string)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Current") + "_" + (String)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Right")));
            listDataInfo.Add(new DataInfo((string)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Average") + "_" + (String)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Left")));
            listDataInfo.Add(new DataInfo((string)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Average") + "_" + (String)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Right")));

            // For playback the order matters. GetAllInfo fills stepsHelper and the sums before
            // WriteInfo_Thread displays them, and RecordMaxScore writes files from the same state.
            if (typeScreen != (byte)0)
            {
                GetAllInfo();
                WriteInfo_Thread();
                RecordMaxScore(openFileName);
                // Turns the mark-all toggle on when every step frame is already marked in the
                // player.
                if(FrameMark_Check() == true)
                {
                    addFrameMark_All.Active = true;
                }

                isAnalized = true;
            }
            else
            {
                //コース実行中はCloseを非表示にする
                if (CourseResult.CourseExecuteHelper.courseExecuteActive)
                    this.btnClose.IsEnabled = false;
            }
        }

        /// <summary>
        /// Adds or removes one player frame mark per detected step, at the step's frame number. The
        /// live screen has no player, so it returns at once.
        /// </summary>
        private void AddFrameMark_All_sendActivated(bool active)
        {
            if (typeScreen == (byte)0)
            {
                return;
            }

            // Any screen type other than 1 uses player 2.
            WorkSapace_PlayerControl player = typeScreen == (byte)1 ? WorkSpace.workSpace_playerControl1 : WorkSpace.workSpace_playerControl2;

            if (active)
            {
                for (int i = 0; i < this.stepsHelper.Count; i++)
                {
                    player.FrameMark_Add(this.stepsHelper.Get(i).numFrame);
                }
            }
            else
            {
                for (int i = 0; i < this.stepsHelper.Count; i++)
                {
                    player.FrameMark_Delete(this.stepsHelper.Get(i).numFrame);
                }
            }
        }

        /// <summary>
        /// Returns true only when the player has a mark list and every step frame appears in it.
        /// With no steps the loop does not run, so a non-null list gives true.
        /// </summary>
        private bool FrameMark_Check()
        {
            if (typeScreen == (byte)0)
            {
                return false;
            }

            WorkSapace_PlayerControl player = typeScreen == (byte)1 ? WorkSpace.workSpace_playerControl1 : WorkSpace.workSpace_playerControl2;

            //FrameMark情報取り出し
            List<long> listFrameMark = player.FrameMark_GetList();
            if(listFrameMark == null)
            {
                return false;
            }

            //リストのカウント数の確認
            for(int i = 0; i < this.stepsHelper.Count; i++)
            {
                // Each step's frame is searched in the whole list, so marks the player has beyond
                // the step frames do not matter.
                if (listFrameMark.Exists((x)=>
                {
                    return x == this.stepsHelper.Get(i).numFrame;
                }) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the gate so the next UpdateInfo calculates again even if Paint cleared it since.
        /// </summary>
        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        /// <summary>
        /// Live entry point for each sensor frame. It calculates only when the updateInfo gate is
        /// set, and otherwise just sets the gate again. It then checks the automatic start and stop
        /// of recording, which apply only on the live screen during a course run or training mode.
        /// </summary>
        public void UpdateInfo(DRABEVEL.SpheresList sphereList)
        {
            if (updateInfo == true)
            {
                if (typeScreen == (byte)0)
                {
                    // A false result means the frame was rejected, for example for distance or
                    // tracking, and no tracking target is set for it.
                    if (CalculateNewValues(sphereList) == true)
                    {
                        // initial never goes above 2, so this runs on every accepted frame. On the
                        // live screen the tracking target is view2 when a player 1 control exists,
                        // and view1 otherwise.
                        if (initial < 3)
                        {
                            switch (typeScreen)
                            {
                                case (byte)1:
                                    (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).AddTraking("SpineBase");
                                    break;
                                case (byte)2:
                                    (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).AddTraking("SpineBase");
                                    break;
                                case (byte)0:
                                    if (WorkSpace.workSpace_playerControl1 != null)
                                    {
                                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).AddTraking("SpineBase");
                                    }
                                    else
                                    {
                                        (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).AddTraking("SpineBase");
                                    }
                                    break;
                            }
                        }

                        // Passes the updated tracking points for this screen to the 3D body view.
                        OpenTK_Body.Charge_NewTrackingValues(typeScreen);
                    }

                    // The display is refreshed even for rejected frames, so it always shows the
                    // current totals.
                    WriteInfo_Thread();
                }

            }
            else
            {
                // Gate was cleared by Paint: this call skips the calculation and only re-arms the
                // gate for the next update.
                updateInfo = true;
            }

            //情報が始まったときはすぐに、録画開始(LiveRecordControl.cs)
            if (isSpecialAutoStart == true && typeScreen == (byte)0)
            {
                // Automatic start fires once: only in a course run or training mode, with the view
                // live, a body present with the spine base at least 3 m (Z 30) away, and the
                // sensor not blocked.
                if (CourseResult.CourseExecuteHelper.courseExecuteActive || WorkSpace.trainingMode)
                {
                    if (WorkSpace.state_view2 == WorkSpace.State.LIVE)
                    {
                        //3m以上前にある場合
                        if (sphereList != null && sphereList.Count > 0 && sphereList.GetPositionSphere(0).Z >= 30 && !DRABEVEL.KinectDrive.BlockKinect)
                        {
                            // Only input version 5 sets this flag; the subscription lets a lost
                            // body stop the recording through BodyFile_SendNoBodyDetected.
                            if(stopIfNoBodyDetected)
                                BodyFile.SendNoBodyDetected += new BodyFile.NoBodyDetected(BodyFile_SendNoBodyDetected);
                            // Cleared before the button press so that later frames cannot start
                            // the recording a second time.
                            isSpecialAutoStart = false;
                            WorkSpace.workSpace_RecordControl2.btRecPress();
                        }
                    }
                }
            }

            //足を出したときに、自動停止する(LiveRecordControlで)
            if (AutoStop == false && typeScreen == (byte)0)
            {
                // Automatic stop applies only while recording, with isAutoStop enabled, and only
                // in a course run or training mode.
                if (CourseResult.CourseExecuteHelper.courseExecuteActive || WorkSpace.trainingMode)
                {
                    if (WorkSpace.state_view2 == WorkSpace.State.RECORDING && isAutoStop == true)
                    {
                        if (autoStopVersion == 1)
                        {
                            // First rule: the spine base is within 1.5 m (Z 15) and neither ankle,
                            // joints 14 and 18, is fully tracked, which the code takes as the
                            // walker having come close to the sensor.
                            if (sphereList.GetPositionSphere(0).Z <= 15 && sphereList.GetJointTrakingState(14) != DRABEVEL.SpheresList.Sphere.JointTrackingState.Tracking && sphereList.GetJointTrakingState(18) != DRABEVEL.SpheresList.Sphere.JointTrackingState.Tracking)
                            {
                                // Latched before the dispatch so that following frames do not
                                // queue more stop requests.
                                AutoStop = true;
                                // The timer is created on the main window's dispatcher, which is
                                // the thread whose dispatcher runs its Tick handler.
                                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                {
                                    //自動停止のタイマーを開始する
                                    if (automaticStop_Timer == null)
                                    {
                                        // One-shot: the Tick handler stops the timer and presses
                                        // the record button about 10 ms later on the UI thread.
                                        automaticStop_Timer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
                                        automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(10);
                                        automaticStop_Timer.Tick += AutomaticStop_Timer_Tick;
                                        automaticStop_Timer.Start();
                                    }
                                }));

                            }
                        }
                        else
                        {
                            //脊椎中央が1m以下になったら
                            if (sphereList.GetPositionSphere(1).Z <= 10)
                            {
                                AutoStop = true;
                                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                {
                                    //自動停止のタイマーを開始する
                                    if (automaticStop_Timer == null)
                                    {
                                        automaticStop_Timer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
                                        automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(10);
                                        automaticStop_Timer.Tick += AutomaticStop_Timer_Tick;
                                        automaticStop_Timer.Start();
                                    }
                                }));
                            }
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Draw callback. On the live screen it also runs the step calculation and refreshes the
        /// text; for playback it only draws the steps already found. It always clears updateInfo at
        /// the end, which makes the next UpdateInfo skip its own calculation.
        /// </summary>
        public void Paint(DRABEVEL.SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            if (typeScreen == (byte)0)
            {
                if (CalculateNewValues(sphereList))
                {
                    if (initial < 3)
                    {
                        switch (typeScreen)
                        {
                            case (byte)1:
                                (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).AddTraking("SpineBase");
                                break;
                            case (byte)2:
                                (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).AddTraking("SpineBase");
                                break;
                            case (byte)0:
                                if (WorkSpace.workSpace_playerControl1 != null)
                                {
                                    (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).AddTraking("SpineBase");
                                }
                                else
                                {
                                    (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).AddTraking("SpineBase");
                                }
                                break;
                        }
                    }
                }

                // The active flags of the two step views decide which feet's steps are drawn.
                stepsHelper.Draw(viewCurrentLeft.Active, viewCurrentRight.Active);
                WriteInfo_Thread();
            }
            else
            {
                stepsHelper.Draw(viewCurrentLeft.Active, viewCurrentRight.Active);
            }

            // Cleared on both paths, so after any paint the next UpdateInfo only re-arms the gate.
            updateInfo = false;
        }

        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }

        #region 計算用のメソッド

        /// <summary>
        /// 新しい値になった場合、計算する
        /// </summary>
        internal bool CalculateNewValues(SpheresList sphereList, long numFrame = -1, DateTime? timeFrame = null)
        {
            // Core step detector for one frame. It rejects distant or badly tracked frames and
            // records the extremes of the spine angle. Phase 0 seeds the references, phase 1 waits
            // for the first clear foot movement, and phase 2 tracks the peaks of the ankle depth
            // difference and registers a step at each confirmed reversal. It returns false only
            // for rejected frames. Playback passes a frame index and a time; when they are
            // omitted, the player's or the wall clock's values are used.
            DateTime frameTime = (timeFrame == null) ? GetTime() : (DateTime)timeFrame;
            long numberFrame = (numFrame > -1) ? numFrame : GetFrame();

            numTimes++;

            // Every peak snapshot taken below stores this time, and step speeds are computed from
            // the differences between these times.
            frameTime_CurrentControl = frameTime;
            // From here on the parameter holds the resolved frame number, so the live screen
            // records frame 0 for every snapshot (GetFrame returns 0 there).
            numFrame = numberFrame;

            // With the 4 m limit, used by input versions 4, 5 and 6, a frame whose spine base is
            // beyond Z 40 is rejected before it can change any state.
            if (lessThan4m && sphereList.GetPositionSphere(0).Z > 40)
            {
                return false;
            }

            //両足のどちらかが認識出来ていない時はサスペンド
            if ((sphereList.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking && sphereList.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking)//両方
                || ((sphereList.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking || sphereList.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking) && sphereList.GetPositionSphere(0).Z < 15) //1.5m未満で片方が認識されていない
                || ((sphereList.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking && sphereList.GetJointTrakingState(13) != SpheresList.Sphere.JointTrackingState.Tracking) || (sphereList.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking && sphereList.GetJointTrakingState(17) != SpheresList.Sphere.JointTrackingState.Tracking)) //両方の脛orふくらはぎがトラッキングしていない
                )
            {
                // Rejected when neither ankle (14, 18) is tracked; when either ankle is untracked
                // while the spine base is closer than 1.5 m; or when a side has both its ankle and
                // its knee (13 or 17) untracked. None of the step state changes for such a frame.
                return false;
            }

            // Positive when the right ankle is deeper than the left, that is, when the left foot
            // is ahead of it toward the sensor. For example right Z 26.0 and left Z 20.0 give +6.0
            // (60 cm).
            double difPies = sphereList.GetPositionSphere(18).Z - sphereList.GetPositionSphere(14).Z;
            // Angles between joints 0 and 20. Index 1 feeds the front and back extremes and index
            // 0 the left and right extremes, and both are copied into every peak snapshot.
            double[] eulerAngleSpine = sphereList.GetEulerAngle3(0, 20, 0.0f, 0.0f, 1280, 720, true, true, true, true,false,false,false,false);

            #region SpineBase角度の計算
            // The first accepted frame after a reset seeds all four extremes with its own angles
            // and frame, so later frames are compared only with this measurement.
            if (initial < 1)
            {
                SpineBase_BackMax_Angle = eulerAngleSpine[1];
                SpineBase_BackMax_Frame = numFrame;
                SpineBase_FrontMax_Angle = eulerAngleSpine[1];
                SpineBase_FrontMax_Frame = numFrame;
                SpineBase_LeftMax_Angle = eulerAngleSpine[0];
                SpineBase_LeftMax_Frame = numFrame;
                SpineBase_RightMax_Angle = eulerAngleSpine[0];
                SpineBase_RightMax_Frame = numFrame;
            }
            else
            {
                // A smaller index 1 becomes the new back extreme and a larger one the new front
                // extreme; the same is done with index 0 for left and right.
                if (SpineBase_BackMax_Angle > eulerAngleSpine[1])
                {
                    SpineBase_BackMax_Angle = eulerAngleSpine[1];
                    SpineBase_BackMax_Frame = numFrame;
                }
                if (SpineBase_FrontMax_Angle < eulerAngleSpine[1])
                {
                    SpineBase_FrontMax_Angle = eulerAngleSpine[1];
                    SpineBase_FrontMax_Frame = numFrame;
                }
                if (SpineBase_LeftMax_Angle > eulerAngleSpine[0])
                {
                    SpineBase_LeftMax_Angle = eulerAngleSpine[0];
                    SpineBase_LeftMax_Frame = numFrame;
                }
                if (SpineBase_RightMax_Angle < eulerAngleSpine[0])
                {
                    SpineBase_RightMax_Angle = eulerAngleSpine[0];
                    SpineBase_RightMax_Frame = numFrame;
                }
            }
            #endregion

            //Inicializa o sistema...
            if (initial < 1)
            {
                // Phase 0: store the first difference as the reference and move to phase 1 without
                // looking for a step.
                difPiesAnterior = difPies;
                initial++;


                //左右の足の間が1cm以内の場合は歩行の停止と判定
                if (difPies < 0.1F && difPies > -0.1F)
                {
                    // Both ankles within 0.1 units (1 cm) count as a standstill. Both snapshots
                    // are taken from this pose, so the first step can be measured from where the
                    // feet stood.
                    initialFromStop = true;
                    picoMax.numFrame = numFrame;
                    picoMax.time = frameTime_CurrentControl;
                    picoMax.positionR = sphereList.GetPositionSphere(18);
                    picoMax.positionL = sphereList.GetPositionSphere(14);
                    picoMax.positionCoccyx = sphereList.GetPositionSphere(0);
                    // If the angle array lacks these entries, the snapshot keeps its previous
                    // angles rather than failing the frame.
                    try
                    {
                        picoMax.spine_FrontAngle = eulerAngleSpine[0];
                        picoMax.spine_SideAngle = eulerAngleSpine[1];
                    }
                    catch { }
                    picoMin.numFrame = numFrame;
                    picoMin.time = frameTime_CurrentControl;
                    picoMin.positionR = sphereList.GetPositionSphere(18);
                    picoMin.positionL = sphereList.GetPositionSphere(14);
                    picoMin.positionCoccyx = sphereList.GetPositionSphere(0);
                    try
                    {
                        picoMin.spine_FrontAngle = eulerAngleSpine[0];
                        picoMin.spine_SideAngle = eulerAngleSpine[1];
                    }
                    catch { }
                }
                // The seeding frame counts as accepted even though no step can exist yet.
                return true;
            }

            //Compara se os pés estão na mesma posição. 
            if (initial < 2)
            {
                // Phase 1 ends when the difference moves more than 0.5 units (5 cm) away from the
                // seeded reference. A rise means the left foot has moved ahead, so the right
                // foot's standing position is taken as a right step.
                if (difPies > difPiesAnterior + 0.5)
                {
                    //Pé esquerdo está na frente
                    currentMove = SideType.LEFT;
                    initial++;

                    // Without a standstill start, the first movement only sets the side and no
                    // step is registered.
                    if (initialFromStop)
                    {
                        numRightStep++;
                        numStep++;

                        // The standstill snapshot becomes the registered right peak, which the
                        // next left step measures its stride against.
                        picoMin_Registred.Set(picoMin);

                        // A zero Z means no left peak has been registered since the last reset, so
                        // stride and separation fall back to both ankles of the same standstill
                        // snapshot; for example left Z 20.0 and right Z 20.4 give -0.04 m.
                        if (picoMax_Registred.positionL.Z != 0)
                        {

                            listDataInfo[1].StrideLength = (picoMax_Registred.positionL.Z - picoMin_Registred.positionR.Z) / COEFICIENTE;
                            listDataInfo[1].Separation = ((picoMin_Registred.positionR.X - picoMax_Registred.positionL.X) / COEFICIENTE);

                        }
                        else
                        {

                            listDataInfo[1].StrideLength = (picoMin_Registred.positionL.Z - picoMin_Registred.positionR.Z) / COEFICIENTE;
                            listDataInfo[1].Separation = ((picoMin_Registred.positionR.X - picoMin_Registred.positionL.X) / COEFICIENTE);
                        }

                        // Stored with the current speed, which is still zero at this point because
                        // speed needs a pair of steps.
                        stepsHelper.Add(_3D_Steps.Side.RIGHT, picoMin_Registred.time, picoMin_Registred.positionR, listDataInfo[1].StrideLength, listDataInfo[1].Separation, listDataInfo[1].Speed, picoMin_Registred.numFrame, picoMin_Registred.spine_FrontAngle, picoMin_Registred.spine_SideAngle);

                        //ハードウェア修正用(足首とギャートベースのサイズ) - 2014/08/28
                        if (((sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(18).Y) * 10) > ankleBaseToHead_cm)
                        {
                            // Keeps the largest height from joint 3, which is Head in the Kinect
                            // numbering, down to the ankle of the registered side, in centimetres.
                            ankleBaseToHead_cm = (sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(18).Y) * 10;
                        }
                    }
                }
                else if (difPies < difPiesAnterior - 0.5)
                {
                    //Pé direito está na frente
                    currentMove = SideType.RIGHT;
                    // Mirror case: the difference fell by more than 0.5, so the right foot moved
                    // ahead and the left standing position becomes a left step.
                    initial++;

                    if (initialFromStop)
                    {
                        numLeftStep++;
                        numStep++;

                        // The standstill snapshot becomes the registered left peak, which the next
                        // right step measures its stride against.
                        picoMax_Registred.Set(picoMax);

                        // Left stride runs from the last registered right ankle depth to this left
                        // ankle depth; without a right peak, both ankles of the same snapshot are
                        // used.
                        if (picoMin_Registred.positionR.Z != 0)
                        {

                            listDataInfo[0].StrideLength = (picoMin_Registred.positionR.Z - picoMax_Registred.positionL.Z) / COEFICIENTE;
                            listDataInfo[0].Separation = ((picoMin_Registred.positionR.X - picoMax_Registred.positionL.X) / COEFICIENTE);
                        }
                        else
                        {
                            listDataInfo[0].StrideLength = (picoMax_Registred.positionR.Z - picoMax_Registred.positionL.Z) / COEFICIENTE;
                            listDataInfo[0].Separation = ((picoMax_Registred.positionR.X - picoMax_Registred.positionL.X) / COEFICIENTE);
                        }

                        stepsHelper.Add(_3D_Steps.Side.LEFT, picoMax_Registred.time, picoMax_Registred.positionL, listDataInfo[0].StrideLength, listDataInfo[0].Separation, listDataInfo[0].Speed, picoMax_Registred.numFrame, picoMax_Registred.spine_FrontAngle, picoMax_Registred.spine_SideAngle);
                        //ハードウェア修正用(足首とギャートベースのサイズ) - 2014/08/28
                        if (((sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(14).Y) * 10) > ankleBaseToHead_cm)
                        {
                            ankleBaseToHead_cm = (sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(14).Y) * 10;
                        }
                    }
                }
                else
                {
                    //左右の足の間が1cm以内の場合は歩行の停止と判定
                    if (initialFromStop && difPies < 0.1F && difPies > -0.1F)
                    {
                        // Neither foot has clearly moved and the feet are still together, so both
                        // snapshots follow the current frame. The first step is therefore measured
                        // from the last standstill frame.
                        picoMax.numFrame = numFrame;
                        picoMax.time = frameTime_CurrentControl;
                        picoMax.positionR = sphereList.GetPositionSphere(18);
                        picoMax.positionL = sphereList.GetPositionSphere(14);
                        picoMax.positionCoccyx = sphereList.GetPositionSphere(0);
                        try
                        {
                            picoMax.spine_FrontAngle = eulerAngleSpine[0];
                            picoMax.spine_SideAngle = eulerAngleSpine[1];
                        }
                        catch { }
                        picoMin.numFrame = numFrame;
                        picoMin.time = frameTime_CurrentControl;
                        picoMin.positionR = sphereList.GetPositionSphere(18);
                        picoMin.positionL = sphereList.GetPositionSphere(14);
                        picoMin.positionCoccyx = sphereList.GetPositionSphere(0);
                        try
                        {
                            picoMin.spine_FrontAngle = eulerAngleSpine[0];
                            picoMin.spine_SideAngle = eulerAngleSpine[1];
                        }
                        catch { }
                    }
                }

            }

            //Faz o calculo de cada passo.
            if (initial >= 2)
            {
                // Phase 2. Phase 1 does not return, so the frame that moved initial to 2 is
                // processed here too. A new maximum of the difference means the left foot is
                // further ahead than before, and picoMax moves to this frame.
                if (difPiesMax < difPies)
                {
                    difPiesMax = difPies;

                    //Version de Hardware, necessita localizar exatamente onde estão os pés.
                    if (version != 3)
                    {
                        // The version field value 3 updates only the ankle positions here and
                        // takes the frame, time, spine base and angles from the direction-change
                        // stamps further down.
                        picoMax.numFrame = numFrame;
                        picoMax.time = frameTime_CurrentControl;
                        picoMax.positionCoccyx = sphereList.GetPositionSphere(0);
                        try
                        {
                            picoMax.spine_FrontAngle = eulerAngleSpine[0];
                            picoMax.spine_SideAngle = eulerAngleSpine[1];
                        }
                        catch { }
                    }

                    picoMax.positionR = sphereList.GetPositionSphere(18);
                    picoMax.positionL = sphereList.GetPositionSphere(14);

                }
                else if ((version == 1 && difPiesMax < difPies + 2 && picoMax.positionL.Z > sphereList.GetPositionSphere(14).Z) || ((version == 2 || version == 3) && (sphereList.GetPositionSphere(13).Z <= sphereList.GetPositionSphere(17).Z))) //Se estava no estado de "corrigir e atualizar" que o pico direito estava na frente e é confirmado que o pico direito está lá ainda...
                {

                    // No new maximum, but the left peak may still be refined. Version 1 does this
                    // while the difference is within 2 units of the maximum and the left ankle is
                    // now closer than the stored one. Versions 2 and 3 do it while the left knee
                    // is level with or ahead of the right knee. In either case the snapshot keeps
                    // following the advancing left foot.
                    if (version != 3)
                    {

                        picoMax.numFrame = numFrame;
                        picoMax.time = frameTime_CurrentControl;
                        picoMax.positionCoccyx = sphereList.GetPositionSphere(0);
                        try
                        {
                            picoMax.spine_FrontAngle = eulerAngleSpine[0];
                            picoMax.spine_SideAngle = eulerAngleSpine[1];
                        }
                        catch { }
                    }
                    picoMax.positionR = sphereList.GetPositionSphere(18);
                    picoMax.positionL = sphereList.GetPositionSphere(14);
                }

                // Mirror of the maximum: a new minimum means the right foot is further ahead, and
                // picoMin follows this frame.
                if (difPiesMin > difPies)
                {
                    difPiesMin = difPies;

                    if (version != 3)
                    {

                        picoMin.numFrame = numFrame;
                        picoMin.time = frameTime_CurrentControl;
                        picoMin.positionCoccyx = sphereList.GetPositionSphere(0);
                        try
                        {
                            picoMin.spine_FrontAngle = eulerAngleSpine[0];
                            picoMin.spine_SideAngle = eulerAngleSpine[1];
                        }
                        catch { }
                    }

                    picoMin.positionR = sphereList.GetPositionSphere(18);
                    picoMin.positionL = sphereList.GetPositionSphere(14);
                }
                else if ((version == 1 && difPiesMin > difPies - 2 && picoMin.positionR.Z > sphereList.GetPositionSphere(18).Z) || ((version == 2 || version == 3) && (sphereList.GetPositionSphere(17).Z <= sphereList.GetPositionSphere(13).Z))) //Se estava no estado de "corrigir e atualizar" que o pico direito estava na frente e é confirmado que o pico esquerdo está lá ainda...
                {

                    // Refinement of the right peak. Version 1 does this while the difference is
                    // within 2 units of the minimum and the right ankle is now closer than the
                    // stored one. Versions 2 and 3 do it while the right knee is level with or
                    // ahead of the left knee.
                    if (version != 3)
                    {

                        picoMin.numFrame = numFrame;
                        picoMin.time = frameTime_CurrentControl;
                        picoMin.positionCoccyx = sphereList.GetPositionSphere(0);
                        try
                        {
                            picoMin.spine_FrontAngle = eulerAngleSpine[0];
                            picoMin.spine_SideAngle = eulerAngleSpine[1];
                        }
                        catch { }
                    }
                    picoMin.positionR = sphereList.GetPositionSphere(18);
                    picoMin.positionL = sphereList.GetPositionSphere(14);
                }

                // The difference has dropped more than 0.3 units below the reference, meaning the
                // right foot is gaining on the left. Only this kind of move, or the opposite rise,
                // moves the reference.
                if (difPies < difPiesAnterior - 0.3)
                {
                    // For version 3 a drop clears the right snapshot's frame and stamps the left
                    // snapshot with the first frame of the drop, if it was cleared by an earlier
                    // rise.
                    if (version == 3)
                    {
                        picoMin.numFrame = 0;
                        if (picoMax.numFrame == 0)
                        {
                            picoMax.numFrame = numFrame;
                            picoMax.time = frameTime_CurrentControl;
                            picoMax.positionCoccyx = sphereList.GetPositionSphere(0);
                            try
                            {
                                picoMax.spine_FrontAngle = eulerAngleSpine[0];
                                picoMax.spine_SideAngle = eulerAngleSpine[1];
                            }
                            catch { }
                        }
                    }

                    // Moving the reference only on shifts of more than 0.3 units makes further
                    // small drops compare with this new value.
                    difPiesAnterior = difPies;
                    if (currentMove == SideType.LEFT)
                    {
                        //Se pode atualizar ou corrigir
                        if (version == 3 && (sphereList.GetPositionSphere(13).Z < sphereList.GetPositionSphere(17).Z))
                        {
                            // For version 3, while the left knee is still ahead, the left peak is
                            // registered early and the running minimum is restarted, without
                            // counting a step.
                            picoMax_Registred_Flag = true;
                            picoMax_Registred.Set(picoMax);
                            difPiesMin = 1000;
                        }


                        // A left step is confirmed once the difference is more than 2 units (20
                        // cm) below its maximum; versions 2 and 3 also require the left knee to be
                        // level with or behind the right knee. For example, a maximum of 7.0 and a
                        // current value of 4.5 confirm it, since 7.0 - 2 = 5.0 > 4.5.
                        if (((version == 1) && (difPiesMax - 2 > difPies)) || ((version == 2 || version == 3) && (difPiesMax - 2 > difPies && sphereList.GetPositionSphere(13).Z >= sphereList.GetPositionSphere(17).Z)))
                        {
                            //Pé direito está na frente
                            currentMove = SideType.RIGHT;
                            // The confirmed step flips currentMove to RIGHT, so the next step can
                            // only be a right one, and the left step counters grow.
                            numLeftStep++;
                            numStep++;

                            // The maximum snapshot, taken where the left foot was furthest ahead,
                            // becomes the registered left step.
                            picoMax_Registred.Set(picoMax);

                            // Stride = (previous right ankle Z - this left ankle Z) / 10. For
                            // example 30.0 and 24.0 give 0.6 m; separation is the right-minus-left
                            // X gap over 10, in metres.
                            if (picoMin_Registred.positionR.Z != 0)
                            {

                                listDataInfo[0].StrideLength = (picoMin_Registred.positionR.Z - picoMax_Registred.positionL.Z) / COEFICIENTE;
                                listDataInfo[0].Separation = ((picoMin_Registred.positionR.X - picoMax_Registred.positionL.X) / COEFICIENTE);
                            }
                            else
                            {
                                listDataInfo[0].StrideLength = (picoMax_Registred.positionR.Z - picoMax_Registred.positionL.Z) / COEFICIENTE;
                                listDataInfo[0].Separation = ((picoMax_Registred.positionR.X - picoMax_Registred.positionL.X) / COEFICIENTE);
                            }

                            //Calcula a velocidade de caminhada.
                            if (numRightStep > 0)
                            {

                                // Speed and averages are computed only when a right step exists to
                                // time from. Each left average is its sum divided by the number of
                                // left steps that passed this check.
                                numLeftStep_ToShow++;
                                numLeftStep_Speed++;
                                //平均
                                leftStrideLengthSumaTotal += listDataInfo[0].StrideLength;
                                listDataInfo[2].StrideLength = leftStrideLengthSumaTotal / numLeftStep_Speed;
                                leftSeparationSumaTotal += listDataInfo[0].Separation;
                                listDataInfo[2].Separation = leftSeparationSumaTotal / numLeftStep_Speed;

                                // Spine base travel between the last right peak and this left
                                // peak: the distance in tenths of a metre divided by 10 gives
                                // metres.
                                double Distance = _3D_geometric.CheckDistant(picoMin_Registred.positionCoccyx, picoMax_Registred.positionCoccyx) / 10;
                                // Metres per minute: for example 0.6 m covered in 0.5 s, which is
                                // 0.008333 minutes, gives 72 m/min. Equal times would divide by
                                // zero.
                                listDataInfo[0].Speed = Distance / (picoMax_Registred.time - picoMin_Registred.time).TotalMinutes;

                                leftSpeedSumaTotal += listDataInfo[0].Speed;
                                listDataInfo[2].Speed = leftSpeedSumaTotal / numLeftStep_Speed;

                            }

                            // Stored with the frame and time of the peak, not of the confirming
                            // frame, so the frame marks and charts point at the moment of furthest
                            // reach.
                            stepsHelper.Add(_3D_Steps.Side.LEFT, picoMax_Registred.time, picoMax_Registred.positionL, listDataInfo[0].StrideLength, listDataInfo[0].Separation, listDataInfo[0].Speed, picoMax_Registred.numFrame, picoMax_Registred.spine_FrontAngle, picoMax_Registred.spine_SideAngle);

                            //reset
                            picoMax_Registred_Flag = false;
                            // Both extremes go back to their sentinels, so the next step's peaks
                            // are searched from scratch.
                            difPiesMin = 1000;
                            difPiesMax = -1000;


                            //ハードウェア修正用(足首とギャートベースのサイズ) - 2014/08/28
                            if (((sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(14).Y) * 10) > ankleBaseToHead_cm)
                            {
                                // Same head-to-ankle height check as for the first steps, here for
                                // the left ankle.
                                ankleBaseToHead_cm = (sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(14).Y) * 10;
                            }
                        }
                    }
                }
                else if (difPies > difPiesAnterior + 0.3)//Só faz a confirmação se os pés tiverem uma distância de 3cm de distância da anterior
                {

                    // Mirror of the drop handling: for version 3 a rise clears the left snapshot's
                    // frame and stamps the right snapshot with the first frame of the rise, if it
                    // was cleared before.
                    if (version == 3)
                    {
                        picoMax.numFrame = 0;
                        if (picoMin.numFrame == 0)
                        {
                            picoMin.numFrame = numFrame;
                            picoMin.time = frameTime_CurrentControl;
                            picoMin.positionCoccyx = sphereList.GetPositionSphere(0);
                            try
                            {
                                picoMin.spine_FrontAngle = eulerAngleSpine[0];
                                picoMin.spine_SideAngle = eulerAngleSpine[1];
                            }
                            catch { }
                        }
                    }

                    // The reference follows rises of more than 0.3 units in the same way as drops.
                    difPiesAnterior = difPies;
                    if (currentMove == SideType.RIGHT)
                    {
                        //Se pode atualizar ou corrigir
                        if (version == 3 && (sphereList.GetPositionSphere(17).Z < sphereList.GetPositionSphere(13).Z))
                        {
                            // For version 3, while the right knee is still ahead, the right peak
                            // is registered early and the running maximum is restarted, without
                            // counting a step.
                            picoMin_Registred_Flag = true;
                            picoMin_Registred.Set(picoMin);
                            difPiesMax = -1000;
                        }


                        // A right step is confirmed once the difference is more than 2 units above
                        // its minimum; versions 2 and 3 also require the right knee to be level
                        // with or behind the left knee. For example, a minimum of -6.0 and a
                        // current value of -3.5 confirm it, since -6.0 + 2 = -4.0 < -3.5.
                        if (((version == 1) && (difPiesMin + 2 < difPies)) || ((version == 2 || version == 3) && (difPiesMin + 2 < difPies && sphereList.GetPositionSphere(17).Z >= sphereList.GetPositionSphere(13).Z)))
                        {
                            //Pé esquerdo está na frente
                            currentMove = SideType.LEFT;
                            // The confirmed step flips currentMove to LEFT and the right step
                            // counters grow.
                            numRightStep++;
                            numStep++;

                            // The minimum snapshot, taken where the right foot was furthest ahead,
                            // becomes the registered right step.
                            picoMin_Registred.Set(picoMin);

                            // Stride = (previous left ankle Z - this right ankle Z) / 10, for
                            // example 26.0 and 20.0 give 0.6 m; without a left peak both ankles of
                            // the same snapshot are used.
                            if (picoMax_Registred.positionL.Z != 0)
                            {

                                listDataInfo[1].StrideLength = (picoMax_Registred.positionL.Z - picoMin_Registred.positionR.Z) / COEFICIENTE;
                                listDataInfo[1].Separation = ((picoMin_Registred.positionR.X - picoMax_Registred.positionL.X) / COEFICIENTE);
                            }
                            else
                            {
                                listDataInfo[1].StrideLength = (picoMin_Registred.positionL.Z - picoMin_Registred.positionR.Z) / COEFICIENTE;
                                listDataInfo[1].Separation = ((picoMin_Registred.positionR.X - picoMin_Registred.positionL.X) / COEFICIENTE);
                            }

                            //Calcula a velocidade de caminhada.
                            if (numLeftStep > 0)
                            {

                                // As for the left side, speed and averages need at least one left
                                // step before them.
                                numRightStep_ToShow++;
                                numRightStep_Speed++;
                                //平均
                                rightStrideLengthSumaTotal += listDataInfo[1].StrideLength;
                                listDataInfo[3].StrideLength = rightStrideLengthSumaTotal / numRightStep_Speed;
                                rightSeparationSumaTotal += listDataInfo[1].Separation;
                                listDataInfo[3].Separation = rightSeparationSumaTotal / numRightStep_Speed;

                                // Spine base travel from the last left peak to this right peak, in
                                // metres, divided by the elapsed minutes.
                                double Distance = _3D_geometric.CheckDistant(picoMax_Registred.positionCoccyx, picoMin_Registred.positionCoccyx) / 10;
                                listDataInfo[1].Speed = Distance / (picoMin_Registred.time - picoMax_Registred.time).TotalMinutes;

                                rightSpeedSumaTotal += listDataInfo[1].Speed;
                                listDataInfo[3].Speed = rightSpeedSumaTotal / numRightStep_Speed;
                            }

                            // Stored with the right peak's frame and time.
                            stepsHelper.Add(_3D_Steps.Side.RIGHT, picoMin_Registred.time, picoMin_Registred.positionR, listDataInfo[1].StrideLength, listDataInfo[1].Separation, listDataInfo[1].Speed, picoMin_Registred.numFrame, picoMin_Registred.spine_FrontAngle, picoMin_Registred.spine_SideAngle);

                            //reset
                            picoMin_Registred_Flag = false;
                            // Both extremes go back to their sentinels for the next step.
                            difPiesMin = 1000;
                            difPiesMax = -1000;


                            //ハードウェア修正用(足首とギャートベースのサイズ) - 2014/08/28
                            if (((sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(18).Y) * 10) > ankleBaseToHead_cm)
                            {
                                // Same head-to-ankle height check for the right ankle.
                                ankleBaseToHead_cm = (sphereList.GetPositionSphere(3).Y - sphereList.GetPositionSphere(18).Y) * 10;
                            }

                        }

                    }
                }
            }


            // Accepted frames return true whether or not a step was registered.
            return true;
        }

        /// <summary>
        /// Refreshes the results panel. The new thread only queues the work on this window's
        /// dispatcher and then ends, so the caller returns at once and the controls are written on
        /// the UI thread. Only the first ten steps have rows; later steps are still counted in the
        /// averages.
        /// </summary>
        internal void WriteInfo_Thread()
        {
            Thread live_3D_Thread = new Thread(() =>
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    for (int i = 0; i < this.stepsHelper.Count; i++)
                    {
                        // Each step index writes to its own numbered row; the row label is built
                        // from the side, the index and an ordinal suffix resource.
                        switch (i)
                        {
                            // Step 0 is the step from a standstill, so its stride and separation
                            // are always shown as dashes.
                            case 0:
                                if (this.stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                {
                                    Current_Name_1.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 0" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                else
                                {
                                    Current_Name_1.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 0" + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                Current_StrideLength_1.Text = "ー";
                                Current_Separation_1.Text = "ー";
                                if (this.stepsHelper.Get(i).speed != 0)
                                {
                                    Current_Speed_1.Text = "ー";
                                }
                                // Step 0 shows its frame number even when it is 0, while the later
                                // rows show a dash for 0.
                                Current_Frame_1.Text = this.stepsHelper.Get(i).numFrame.ToString();

                                break;
                            // Index 1 uses the "st" suffix resource, 2 "nd", 3 "rd" and 4 and
                            // above "th".
                            case 1:
                                if (this.stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                {
                                    Current_Name_2.Text =Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 1" + Application.Current.TryFindResource("GaitAnalysis_st").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                else
                                {
                                    Current_Name_2.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 1" + Application.Current.TryFindResource("GaitAnalysis_st").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                // Stride and separation are formatted in the unit chosen once for
                                // the window, with the unit appended.
                                Current_StrideLength_2.Text = FormatLenSep(this.stepsHelper.Get(i).strideLength);
                                Current_Separation_2.Text = FormatLenSep(this.stepsHelper.Get(i).separation);
                                Current_Speed_2.Text = this.stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                Current_Frame_2.Text = this.stepsHelper.Get(i).numFrame != 0 ? this.stepsHelper.Get(i).numFrame.ToString() : "ー";

                                break;
                            case 2:
                                if (this.stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                {
                                    Current_Name_3.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 2" + Application.Current.TryFindResource("GaitAnalysis_nd").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                else
                                {
                                    Current_Name_3.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 2" + Application.Current.TryFindResource("GaitAnalysis_nd").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                Current_StrideLength_3.Text = FormatLenSep(this.stepsHelper.Get(i).strideLength);
                                Current_Separation_3.Text = FormatLenSep(this.stepsHelper.Get(i).separation);
                                Current_Speed_3.Text = this.stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                Current_Frame_3.Text = this.stepsHelper.Get(i).numFrame != 0 ? this.stepsHelper.Get(i).numFrame.ToString() : "ー";

                                break;
                            case 3:
                                if (this.stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                {
                                    Current_Name_4.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 3" + Application.Current.TryFindResource("GaitAnalysis_rd").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                else
                                {
                                    Current_Name_4.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 3" + Application.Current.TryFindResource("GaitAnalysis_rd").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                Current_StrideLength_4.Text = FormatLenSep(this.stepsHelper.Get(i).strideLength);
                                Current_Separation_4.Text = FormatLenSep(this.stepsHelper.Get(i).separation);
                                Current_Speed_4.Text = this.stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                Current_Frame_4.Text = this.stepsHelper.Get(i).numFrame != 0 ? this.stepsHelper.Get(i).numFrame.ToString() : "ー";

                                break;
                            case 4:
                                if (this.stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                {
                                    Current_Name_5.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 4" + Application.Current.TryFindResource("GaitAnalysis_th").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                else
                                {
                                    Current_Name_5.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 4" + Application.Current.TryFindResource("GaitAnalysis_th").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                Current_StrideLength_5.Text = FormatLenSep(this.stepsHelper.Get(i).strideLength);
                                Current_Separation_5.Text = FormatLenSep(this.stepsHelper.Get(i).separation);
                                Current_Speed_5.Text = this.stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                Current_Frame_5.Text = this.stepsHelper.Get(i).numFrame != 0 ? this.stepsHelper.Get(i).numFrame.ToString() : "ー";

                                break;
                            case 5:
                                if (this.stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                {
                                    Current_Name_6.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 5" + Application.Current.TryFindResource("GaitAnalysis_th").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                else
                                {
                                    Current_Name_6.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 5" + Application.Current.TryFindResource("GaitAnalysis_th").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                Current_StrideLength_6.Text = FormatLenSep(this.stepsHelper.Get(i).strideLength);
                                Current_Separation_6.Text = FormatLenSep(this.stepsHelper.Get(i).separation);
                                Current_Speed_6.Text = this.stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                Current_Frame_6.Text = this.stepsHelper.Get(i).numFrame != 0 ? this.stepsHelper.Get(i).numFrame.ToString() : "ー";

                                break;
                            case 6:
                                if (this.stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                {
                                    Current_Name_7.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 6" + Application.Current.TryFindResource("GaitAnalysis_th").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                else
                                {
                                    Current_Name_7.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 6" + Application.Current.TryFindResource("GaitAnalysis_th").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                Current_StrideLength_7.Text = FormatLenSep(this.stepsHelper.Get(i).strideLength);
                                Current_Separation_7.Text = FormatLenSep(this.stepsHelper.Get(i).separation);
                                Current_Speed_7.Text = this.stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                Current_Frame_7.Text = this.stepsHelper.Get(i).numFrame != 0 ? this.stepsHelper.Get(i).numFrame.ToString() : "ー";
                                break;
                            case 7:
                                if (this.stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                {
                                    Current_Name_8.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 7" + Application.Current.TryFindResource("GaitAnalysis_th").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                else
                                {
                                    Current_Name_8.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 7" + Application.Current.TryFindResource("GaitAnalysis_th").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                Current_StrideLength_8.Text = FormatLenSep(this.stepsHelper.Get(i).strideLength);
                                Current_Separation_8.Text = FormatLenSep(this.stepsHelper.Get(i).separation);
                                Current_Speed_8.Text = this.stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                Current_Frame_8.Text = this.stepsHelper.Get(i).numFrame != 0 ? this.stepsHelper.Get(i).numFrame.ToString() : "ー";
                                break;
                            case 8:
                                if (this.stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                {
                                    Current_Name_9.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 8" + Application.Current.TryFindResource("GaitAnalysis_th").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                else
                                {
                                    Current_Name_9.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 8" + Application.Current.TryFindResource("GaitAnalysis_th").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                Current_StrideLength_9.Text = FormatLenSep(this.stepsHelper.Get(i).strideLength);
                                Current_Separation_9.Text = FormatLenSep(this.stepsHelper.Get(i).separation);
                                Current_Speed_9.Text = this.stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                Current_Frame_9.Text = this.stepsHelper.Get(i).numFrame != 0 ? this.stepsHelper.Get(i).numFrame.ToString() : "ー";
                                break;
                            case 9:
                                if (this.stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                {
                                    Current_Name_10.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " 9" + Application.Current.TryFindResource("GaitAnalysis_th").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                else
                                {
                                    Current_Name_10.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " 9" + Application.Current.TryFindResource("GaitAnalysis_th").ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                }
                                Current_StrideLength_10.Text = FormatLenSep(this.stepsHelper.Get(i).strideLength);
                                Current_Separation_10.Text = FormatLenSep(this.stepsHelper.Get(i).separation); ;
                                Current_Speed_10.Text = this.stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                Current_Frame_10.Text = this.stepsHelper.Get(i).numFrame != 0 ? this.stepsHelper.Get(i).numFrame.ToString() : "ー";
                                break;
                        }
                    }
                    // Each side's average row is filled only once that side has a non-zero average
                    // stride; otherwise it keeps its previous text.
                    AverageTitle.Text = Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString();
                    if (listDataInfo[2].StrideLength != 0)
                    {
                        AverageLeft_Name.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + numLeftStep_ToShow.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString();
                        AverageLeft_StrideLength.Text = FormatLenSep(listDataInfo[2].StrideLength);
                        AverageLeft_Separation.Text = FormatLenSep(listDataInfo[2].Separation);
                        AverageLeft_Speed.Text = listDataInfo[2].Speed.ToString("N2") + "m/min";
                    }
                    if (listDataInfo[3].StrideLength != 0)
                    {
                        AverageRight_Name.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + numRightStep_ToShow.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString();
                        AverageRight_StrideLength.Text = FormatLenSep(listDataInfo[3].StrideLength);
                        AverageRight_Separation.Text = FormatLenSep(listDataInfo[3].Separation);
                        AverageRight_Speed.Text = listDataInfo[3].Speed.ToString("N2") + "m/min";
                    }

                    // The overall row needs at least one side average. Its count leaves out the
                    // first step from a standstill.
                    if (listDataInfo[2].StrideLength != 0 || listDataInfo[3].StrideLength != 0)
                    {
                        Average_Name.Text = Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + " " + (numStep - 1).ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString();

                        if (isTotalAverage)
                        {
                            // Total-average mode, input version 6, uses the mean over all steps
                            // after the first instead of combining the two side averages.
                            CalculateTotalAverage(out var totalAvgStrideLength, out var totalAvrgSeparation, out var totalAvrgSpeed);
                            Average_StrideLength.Text = FormatLenSep(totalAvgStrideLength);
                            Average_Separation.Text = FormatLenSep(totalAvrgSeparation);
                            Average_Speed.Text = totalAvrgSpeed.ToString("N2") + "m/min";
                        }
                        else
                        {
                            // Without total-average mode, the overall average is the available
                            // side's average, or the mean of both; for example left 0.60 m and
                            // right 0.64 m give 0.62 m.
                            if (listDataInfo[2].StrideLength == 0)
                            {
                                Average_StrideLength.Text = FormatLenSep(listDataInfo[3].StrideLength);
                                Average_Separation.Text = FormatLenSep(listDataInfo[3].Separation);
                                Average_Speed.Text = listDataInfo[3].Speed.ToString("N2") + "m/min";
                            }
                            else if (listDataInfo[3].StrideLength == 0)
                            {
                                Average_StrideLength.Text = FormatLenSep(listDataInfo[2].StrideLength);
                                Average_Separation.Text = FormatLenSep(listDataInfo[2].Separation);
                                Average_Speed.Text = listDataInfo[2].Speed.ToString("N2") + "m/min";
                            }
                            else
                            {
                                Average_StrideLength.Text = FormatLenSep((listDataInfo[2].StrideLength + listDataInfo[3].StrideLength) / 2);
                                Average_Separation.Text = FormatLenSep((listDataInfo[2].Separation + listDataInfo[3].Separation) / 2);
                                Average_Speed.Text = ((listDataInfo[2].Speed + listDataInfo[3].Speed) / 2).ToString("N2") + "m/min";
                            }
                        }

                    }
                }));
            });
            live_3D_Thread.Start();
        }
        #endregion

        /// <summary>
        /// Restores the player's full-frame flag that the constructor set, then closes, which runs
        /// Window_Closing.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            WorkSapace_PlayerControl.FullFramePlay = false;//Update the player window state

            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsMovable)
                DragMove();
        }

        /// <summary>
        /// 距離をコピー
        /// </summary>
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            // Builds the clipboard text from the side averages, the overall average and every
            // step. The side counts come from the raw step counters, so they include the first
            // step.
            _2DTextDisplay_ClipBoardManage _2DMan = new _2DTextDisplay_ClipBoardManage();

            _2DMan.Add(Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + " " + Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + numLeftStep.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString() + "　：" + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + " " + FormatLenSep(listDataInfo[2].StrideLength) + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + " " + FormatLenSep(listDataInfo[2].Separation) + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + " " + listDataInfo[2].Speed.ToString("N2") + "m/min");
            _2DMan.Add(Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + " " + Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + numRightStep.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString() + "　：" + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + " " + FormatLenSep(listDataInfo[3].StrideLength) + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + " " + FormatLenSep(listDataInfo[3].Separation) + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + " " + listDataInfo[3].Speed.ToString("N2") + "m/min");
            // The overall block copies the text currently shown in the average controls, so it
            // reflects the last display refresh.
            _2DMan.Add(Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + " " + numStep.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString() + "　：" + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + " " + Average_StrideLength.Text + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + " " + Average_Separation.Text + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + " " + Average_Speed.Text);

            for (int i = 0; i < this.stepsHelper.Count; i++)
            {
                if (this.stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                {
                    // Every step is copied with its frame number, including step 0, whose stride
                    // values are the standstill measurements.
                    _2DMan.Add(Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + i.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString() + "　：" + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + " " + FormatLenSep(this.stepsHelper.Get(i).strideLength) + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + " " + FormatLenSep(this.stepsHelper.Get(i).separation) + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + " " + this.stepsHelper.Get(i).speed.ToString("N2") + "m/min" + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Frame").ToString() + " " + this.stepsHelper.Get(i).numFrame.ToString("N0"));
                }
                else
                {
                    _2DMan.Add(Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + i.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString() + "　：" + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + " " + FormatLenSep(this.stepsHelper.Get(i).strideLength) + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + " " + FormatLenSep(this.stepsHelper.Get(i).separation) + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + " " + this.stepsHelper.Get(i).speed.ToString("N2") + "m/min" + Environment.NewLine + "    " + Application.Current.TryFindResource("MeasureControl_Walking_Frame").ToString() + " " + this.stepsHelper.Get(i).numFrame.ToString("N0"));
                }
            }

            // The copy to the clipboard happens when Flush runs with this flag set.
            _2DMan.CopyToclipBoard = true;
            _2DMan.Flush();

            // Bringing the main window to the top and then clearing Topmost returns focus to it
            // without leaving it pinned above other windows.
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));

        }

        /// <summary>
        /// Runs the reset on this window's dispatcher so it can be called from another thread.
        /// </summary>
        public void Reset()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                btnReset_Click(null, null);
            }));
        }

        /// <summary>
        /// Returns the detector to phase 0 and clears all counters, sums, peaks, steps and display
        /// text. For playback it also replays the recording and rewrites the result files. A
        /// pending auto-stop timer is cancelled first so it cannot stop a recording after the
        /// reset.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }

            AutoStop = false;

            // A new measurement must find a fresh standstill before its first step is counted from
            // it.
            this.initialFromStop = false;

            this.numTimes = 0;

            this.frameTime = DateTime.MinValue;

            numLeftStep_Speed = 0;
            numRightStep_Speed = 0;
            frameTime_CurrentControl = DateTime.MinValue;

            numRightStep = 0;
            numLeftStep = 0;
            numStep = 0;

            numRightStep_ToShow = 0;
            numLeftStep_ToShow = 0;
            leftSeparationSumaTotal = 0;
            leftStrideLengthSumaTotal = 0;
            leftSpeedSumaTotal = 0;
            rightSeparationSumaTotal = 0;
            rightStrideLengthSumaTotal = 0;
            rightSpeedSumaTotal = 0;

            foreach (DataInfo data in listDataInfo)
            {
                // The DataInfo objects are zeroed in place rather than replaced, so their names
                // and indices stay as InitializeClass set them.
                data.StrideLength = 0;
                data.Separation = 0;
                data.Speed = 0;
            }

            // Back to phase 0. The spine angle extremes are not cleared here but are reseeded by
            // the next accepted frame because of this.
            this.initial = 0;
            this.ankleBaseToHead_cm = 0;
            this.stepsHelper.Reset();
            this.difPiesAnterior = 0;
            difPiesMax = -1000;
            difPiesMin = 1000;
            // New snapshots have zero positions, which the stride code reads as no registered
            // peak.
            picoMax = new PicoInfo();
            picoMin = new PicoInfo();
            picoMax_Registred = new PicoInfo();
            picoMin_Registred = new PicoInfo();

            // Clears the tracked joint in the 3D view that the screen type uses.
            switch (typeScreen)
            {
                case (byte)1:
                    (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).AddTraking("");
                    break;
                case (byte)2:
                    (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).AddTraking("");
                    break;
                case (byte)0:
                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).AddTraking("");
                    }
                    else
                    {
                        (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).AddTraking("");
                    }
                    break;
            }

            // Restores the empty row labels and dashes that the rows show before any step is
            // found.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                   {



                       Current_Name_1.Text = "";
                       Current_StrideLength_1.Text = "ー";
                       Current_Separation_1.Text = "ー";
                       Current_Speed_1.Text = "ー";
                       Current_Frame_1.Text = "ー";

                       Current_Name_2.Text = "";
                       Current_StrideLength_2.Text = "ー";
                       Current_Separation_2.Text = "ー";
                       Current_Speed_2.Text = "ー";
                       Current_Frame_2.Text = "ー";

                       Current_Name_3.Text = "";
                       Current_StrideLength_3.Text = "ー";
                       Current_Separation_3.Text = "ー";
                       Current_Speed_3.Text = "ー";
                       Current_Frame_3.Text = "ー";

                       Current_Name_4.Text = "";
                       Current_StrideLength_4.Text = "ー";
                       Current_Separation_4.Text = "ー";
                       Current_Speed_4.Text = "ー";
                       Current_Frame_4.Text = "ー";

                       Current_Name_5.Text = "";
                       Current_StrideLength_5.Text = "ー";
                       Current_Separation_5.Text = "ー";
                       Current_Speed_5.Text = "ー";
                       Current_Frame_5.Text = "ー";

                       Current_Name_6.Text = "";
                       Current_StrideLength_6.Text = "ー";
                       Current_Separation_6.Text = "ー";
                       Current_Speed_6.Text = "ー";
                       Current_Frame_6.Text = "ー";

                       Current_Name_7.Text = "";
                       Current_StrideLength_7.Text = "ー";
                       Current_Separation_7.Text = "ー";
                       Current_Speed_7.Text = "ー";
                       Current_Frame_7.Text = "ー";

                       Current_Name_8.Text = "";
                       Current_StrideLength_8.Text = "ー";
                       Current_Separation_8.Text = "ー";
                       Current_Speed_8.Text = "ー";
                       Current_Frame_8.Text = "ー";

                       Current_Name_9.Text = "";
                       Current_StrideLength_9.Text = "ー";
                       Current_Separation_9.Text = "ー";
                       Current_Speed_9.Text = "ー";
                       Current_Frame_9.Text = "ー";

                       Current_Name_10.Text = "";
                       Current_StrideLength_10.Text = "ー";
                       Current_Separation_10.Text = "ー";
                       Current_Speed_10.Text = "ー";
                       Current_Frame_10.Text = "ー";


                       AverageLeft_StrideLength.Text = "ー";
                       AverageLeft_Separation.Text = "ー";
                       AverageLeft_Speed.Text = "ー";


                       AverageRight_StrideLength.Text = "ー";
                       AverageRight_Separation.Text = "ー";
                       AverageRight_Speed.Text = "ー";


                       Average_StrideLength.Text = "ー";
                       Average_Separation.Text = "ー";
                       Average_Speed.Text = "ー";
                   }));
            //グラフ用
            serieKneeLeft_Correction.Points.Clear();
            // Clears the chart series; for playback GenerateChartInfo rebuilds them from the
            // recording below.
            serieKneeRight_Correction.Points.Clear();
            serieKneeLeftToSpineDistant.Points.Clear();
            serieKneeRightToSpineDistant.Points.Clear();
            serieLeft_Position.Points.Clear();
            serieRight_Position.Points.Clear();
            serieKneeLeft_HipFootLine_Distant.Points.Clear();
            serieKneeRight_HipFootLine_Distant.Points.Clear();
            serieCoxisMove.Points.Clear();
            serieCoxisMove_Correction.Points.Clear();
            serieCoxisMove2.Points.Clear();
            serie.Points.Clear();
            serieLeft.Points.Clear();
            serieRight.Points.Clear();

            // Playback is analysed again immediately, so the window shows the same steps it found
            // at construction, starting from a clean state.
            if (typeScreen != (byte)0)
            {
                GetAllInfo();
                WriteInfo_Thread();
                // After rewriting the result files, every file in the recording folder whose path
                // contains ".png" is deleted.
                if (openFileName != "")
                {
                    RecordMaxScore(openFileName);
                    // Deleta fotos que já existem
                    string[] files = System.IO.Directory.GetFiles(openFileName);
                    foreach (string file in files)
                    {
                        if (file.Contains(".png"))
                        {
                            File.Delete(file);
                        }
                    }
                }
                // Marks the playback as analysed again after the replay.
                isAnalized = true;
            }

            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// CSVファイルに出力
        /// </summary>
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            // Writes one CSV row per detected step to a file the user chooses. Step 0 gets dashes
            // for stride, separation and speed. Any failure while writing is swallowed, and the
            // writer is closed in finally.
            CsvFileWriter writer = null;
            String filePath = "";

            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();

            sfd.Filter = "CSV File|*.csv";
            sfd.Title = "Save a CSV File";

            // The dialog opens in the folder used last time, or the default documents folder when
            // none has been stored.
            if (MeasureHelper.beforeSelectedFolder == "")
                sfd.InitialDirectory = HpgSettings.HpgDocFolder;
            else
                sfd.InitialDirectory = MeasureHelper.beforeSelectedFolder;

            // The suggested name combines the patient code, the window title and the analysed
            // frame range.
            sfd.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + init_frame.ToString() + "-" + end_Frame.ToString() + ".csv";

            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (sfd.FileName != "")
                {
                    filePath = sfd.FileName;
                    // Stored so the next save dialog can start from the location chosen here.
                    MeasureHelper.beforeSelectedFolder = filePath;
                }

                try
                {

                    // Writes UTF-8 with a byte order mark, so the non-ASCII resource texts in the
                    // headers are read correctly.
                    writer = new CsvFileWriter(filePath, new System.Text.UTF8Encoding(true));

                    CsvRow row = new CsvRow();

                    row.Add((String)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Step"));
                    row.Add((String)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Left") + "/" + (String)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Right"));
                    row.Add((String)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_StrideLength") + "(" + _unitLenSep + ")");
                    row.Add((String)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Separation") + "(" + _unitLenSep + ")");
                    row.Add((String)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Speed") + "(m/min)");
                    row.Add((String)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Frame"));

                    //Escreve a primeira linha
                    writer.WriteRow(row);

                    //Escreve as linhas de cada passo detecatdo
                    for (int i = 0; i < stepsHelper.Count; i++)
                    {
                        // One row object is reused, so it is cleared before each step's values are
                        // added.
                        row.Clear();
                        row.Add(i.ToString("N0"));
                        row.Add(stepsHelper.Get(i).side == _3D_Steps.Side.LEFT ? (string)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Left") : (string)System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_Right"));
                        //1 step does not have walking times
                        if (i == 0)
                        {

                            row.Add("ー");
                            row.Add("ー");
                            row.Add("ー");

                        }
                        else
                        {
                            // Values are written without the unit text, since the header already
                            // names it.
                            row.Add(FormatLenSep(stepsHelper.Get(i).strideLength, false));
                            row.Add(FormatLenSep(stepsHelper.Get(i).separation, false));
                            row.Add(stepsHelper.Get(i).speed.ToString("N2"));
                        }
                        row.Add(stepsHelper.Get(i).numFrame.ToString("N0"));


                        writer.WriteRow(row);
                    }
                }
                catch
                {
                }
                finally
                {

                    // The writer is closed whether or not writing succeeded, and focus then
                    // returns to the main window.
                    if (writer != null)
                    {
                        writer.Close();
                        writer.Dispose();
                        writer = null;
                    }

                    MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }));

                }
            }

        }

        /// <summary>
        /// Faz o cálculo normal a partir do arquivo
        /// </summary>        
        private void GetAllInfo()
        {
            // Replays the recording for player 1 or 2 frame by frame through CalculateNewValues,
            // which fills stepsHelper and the sums. It returns at once on the live screen. The
            // stream is closed in finally, but exceptions are not caught here.
            byte bodyCountFile = 3;
            FileStream openedFileStream = null;
            List<long> arrayIndicesFrameKinectBody = new List<long>();
            List<long> arrayKinectDepth = new List<long>();
            Int16 new_lock_ID = 0;

            //Copia o nome do arquivo
            if (typeScreen == (byte)1) { this.openFileName = WorkSpace.workSpace_playerControl1.FileName; }
            else if (typeScreen == (byte)2) { this.openFileName = WorkSpace.workSpace_playerControl2.FileName; }
            else
                return;

            // The body file's name is built from the recording folder. The folder's last path
            // component must have at least 21 characters, or the Substring call throws.
            try
            {
                //Open file
                long numerOframes = 0;
                long currentNumerOframe = 0;
                TimeSpan relativeTimeInFile = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();

                ushort bodyCount_read = 0;
                List<IReadOnlyDictionary<JointType, Joint>> listKinectJoints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<Microsoft.Kinect.HandState> handStateLeft = new List<Microsoft.Kinect.HandState>(), handStateRight = new List<Microsoft.Kinect.HandState>();
                List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.JointOrientation>> lisJointsOrientations = new List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.JointOrientation>>();

                SpheresList sphereListTemp = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
                String year = openFileName.Substring(openFileName.LastIndexOf('\\') + 1, 21);
                String fileName = "";
                //Obtém o nome e abre o arquivo
                fileName = Path.Combine(openFileName, "Kinect-Body-" + year + ".kb");
                // The open call fills the list of frame offsets and may update the body count,
                // both of which the frame reads below rely on.
                long framesInFile = BodyFile.PlayFileGeneric_Open(fileName, ref openedFileStream, ref arrayIndicesFrameKinectBody, ref bodyCountFile);

                //Calcula os limites de frames da análise
                FileStateSave fileState = new FileStateSave(openFileName + "\\FileState.info");
                // The stored start and end frames are used only when both are non-negative;
                // otherwise the whole file is analysed from frame 0.
                if (fileState.fileStateInfo.Start_Frame >= 0 && fileState.fileStateInfo.End_Frame >= 0)
                {
                    init_frame = fileState.fileStateInfo.Start_Frame;
                    end_Frame = fileState.fileStateInfo.End_Frame;
                }
                else
                {
                    init_frame = 0;
                    end_Frame = framesInFile;
                }
                // The end frame is inclusive, and indices outside the offset list are skipped
                // rather than read.
                for (long temporaryFrameIterator = init_frame; temporaryFrameIterator <= end_Frame; temporaryFrameIterator++)
                {

                    if (temporaryFrameIterator < arrayIndicesFrameKinectBody.Count && temporaryFrameIterator >= 0)
                    {
                        // Each frame is read by seeking to its stored offset.
                        openedFileStream.Seek(arrayIndicesFrameKinectBody[(int)temporaryFrameIterator], System.IO.SeekOrigin.Begin);

                        BodyFile.PlayFileGeneric_GetFrame(bodyCountFile, openedFileStream, ref numerOframes, ref currentNumerOframe, ref relativeTimeInFile, ref floorClipPlane, ref bodyCount_read, listKinectJoints, handStateLeft, handStateRight, lisJointsOrientations);


                        //Play
                        if (temporaryFrameIterator == init_frame) { startTime = relativeTimeInFile; }
                        else if (temporaryFrameIterator == end_Frame) { endTime = relativeTimeInFile; }


                        // When several bodies are present, the body ID is recalculated for this
                        // screen before the joints are loaded into the sphere list.
                        if (listKinectJoints.Count >= 1)
                        {
                            //recalcula o lock ID, caso esteja na playback de duas telas ou mais.
                            new_lock_ID = KinectDrive.CalculateBodyID(typeScreen, listKinectJoints);

                            MeasureHelper.Charge_NewJointsValues(ref sphereListTemp, floorClipPlane, listKinectJoints, handStateLeft, handStateRight, new_lock_ID);


                            if (bodyCount_read > 0)
                            {
                                DateTime dt = DateTime.MinValue;
                                // The frame time is DateTime.MinValue plus the relative file time,
                                // for example 2.5 s becomes MinValue + 2500 ms. Speeds use only
                                // differences between such times, so the base cancels out.
                                if (CalculateNewValues(sphereListTemp, temporaryFrameIterator, dt.AddMilliseconds(relativeTimeInFile.TotalMilliseconds)) == true)
                                {
                                    // For accepted frames, the tracking points are handed to the
                                    // 3D view for this screen.
                                    sphereListTemp.changeTraking(0);

                                    //Pega a lista de spheres que estão sendo processados
                                    List<Vector3> _3DPointsInfo = new List<Vector3>();
                                    List<int> sphereIDInfo = new List<int>();
                                    List<bool> sphereActive = new List<bool>();
                                    sphereListTemp.GetTrakingPoints(_3DPointsInfo, sphereIDInfo, sphereActive);
                                    OpenTK_Body.Charge_NewTrackingValues(typeScreen, _3DPointsInfo, sphereIDInfo, sphereActive);
                                }
                            }
                        }
                    }

                }




            }
            finally
            {
                // The stream is closed even when reading throws.
                if(openedFileStream != null)
                    openedFileStream.Close();
            }

        }

        /// <summary>
        /// Grava o máximo e mínimo em um arquivo CSV.
        /// </summary>
        public void RecordMaxScore(String path)
        {
            // Writes the result files into the given folder: first the chart data and the spine
            // angle record, then an average score CSV. Any exception is logged, and the writer is
            // closed. Because SaveChartInfo does not catch its own errors, a failure there skips
            // both CSV files.
            CsvRow csvRow;
            CsvFileWriter writer = null;//failの時に内部で異常発生するため
            try
            {
                // The charts are rebuilt from the recording before they are saved, so the saved
                // data matches the current analysis.
                GenerateChartInfo();
                SaveChartInfo(path);

                //脊椎角の記録
                SaveSpineAngleRecord(path);

                // An older score file is deleted before the new one is created.
                String filePath = path + "\\" + (string)Application.Current.TryFindResource("MeasureControl_Walking") + "-" + (string)Application.Current.TryFindResource("MeasureControl_Walking_Average") + "_score.csv";
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                writer = new CsvFileWriter(filePath);
                csvRow = new CsvRow();


                csvRow.Add((string)Application.Current.TryFindResource("EvaluationFile_Score"));
                csvRow.Add((String)Application.Current.TryFindResource("MeasureControl_Walking_StrideLength") + "(" + _unitLenSep + ")");
                csvRow.Add((String)Application.Current.TryFindResource("MeasureControl_Walking_Separation") + "(" + _unitLenSep + ")");
                csvRow.Add((String)Application.Current.TryFindResource("MeasureControl_Walking_Speed") + "(m/min)");
                csvRow.Add((String)Application.Current.TryFindResource("MeasureControl_Walking_Frame"));
                writer.WriteRow(csvRow);

                // The side average rows use listDataInfo[2] and [3] and have no frame value.
                csvRow = new CsvRow();
                csvRow.Add("Left_Average");
                csvRow.Add(FormatLenSep(listDataInfo[2].StrideLength, false));
                csvRow.Add(FormatLenSep(listDataInfo[2].Separation, false));
                csvRow.Add(listDataInfo[2].Speed.ToString("N2"));
                csvRow.Add("ー");
                writer.WriteRow(csvRow);

                csvRow = new CsvRow();
                csvRow.Add("Right_Average");
                csvRow.Add(FormatLenSep(listDataInfo[3].StrideLength, false));
                csvRow.Add(FormatLenSep(listDataInfo[3].Separation, false));
                csvRow.Add(listDataInfo[3].Speed.ToString("N2"));
                csvRow.Add("ー");
                writer.WriteRow(csvRow);

                // The total row follows the same rule as the display: the per-step mean in
                // total-average mode, otherwise one side's average or the mean of both.
                csvRow = new CsvRow();
                csvRow.Add("Total_Average");
                if (isTotalAverage)
                {
                    CalculateTotalAverage(out var totalAvgStrideLength, out var totalAvrgSeparation, out var totalAvrgSpeed);
                    csvRow.Add(FormatLenSep(totalAvgStrideLength, false));
                    csvRow.Add(FormatLenSep(totalAvrgSeparation, false));
                    csvRow.Add(totalAvrgSpeed.ToString("N2"));
                }
                else
                {
                    if (listDataInfo[2].StrideLength == 0)
                    {
                        csvRow.Add(FormatLenSep(listDataInfo[3].StrideLength, false));
                        csvRow.Add(FormatLenSep(listDataInfo[3].Separation, false));
                        csvRow.Add(listDataInfo[3].Speed.ToString("N2"));
                    }
                    else if (listDataInfo[3].StrideLength == 0)
                    {
                        csvRow.Add(FormatLenSep(listDataInfo[2].StrideLength, false));
                        csvRow.Add(FormatLenSep(listDataInfo[2].Separation, false));
                        csvRow.Add(listDataInfo[2].Speed.ToString("N2"));
                    }
                    else
                    {
                        csvRow.Add(FormatLenSep((listDataInfo[2].StrideLength + listDataInfo[3].StrideLength) / 2, false));
                        csvRow.Add(FormatLenSep((listDataInfo[2].Separation + listDataInfo[3].Separation) / 2, false));
                        csvRow.Add(((listDataInfo[2].Speed + listDataInfo[3].Speed) / 2).ToString("N2"));
                    }
                }

                csvRow.Add("ー");
                writer.WriteRow(csvRow);

                // Always exactly ten step rows; steps beyond index 9 are left out, and missing
                // steps are filled with an empty label and dashes.
                for (int i = 0; i < 10; ++i)
                {
                    csvRow = new CsvRow();

                    if (i < stepsHelper.Count)
                    {
                        string stepNameLabel = "";
                        // The ordinal suffixes match the display rows: none for 0, "st", "nd" and
                        // "rd" for 1 to 3, and "th" above.
                        switch (i)
                        {
                            case 1: { stepNameLabel = (String)Application.Current.TryFindResource("GaitAnalysis_st"); break; }
                            case 2: { stepNameLabel = (String)Application.Current.TryFindResource("GaitAnalysis_nd"); break; }
                            case 3: { stepNameLabel = (String)Application.Current.TryFindResource("GaitAnalysis_rd"); break; }
                            case 0: { break; }
                            default: { stepNameLabel = (String)Application.Current.TryFindResource("GaitAnalysis_th"); break; }
                        }
                        if (this.stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                        {
                            csvRow.Add(Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + i.ToString() + stepNameLabel + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString());
                        }
                        else
                        {
                            csvRow.Add(Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + i.ToString() + stepNameLabel + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString());

                        }
                        // Step 0 gets dashes for stride, separation and speed.
                        if (i == 0)
                        {

                            csvRow.Add("ー");
                            csvRow.Add("ー");
                            csvRow.Add("ー");

                        }
                        else
                        {
                            csvRow.Add(FormatLenSep(stepsHelper.Get(i).strideLength, false));
                            csvRow.Add(FormatLenSep(stepsHelper.Get(i).separation, false));
                            csvRow.Add(stepsHelper.Get(i).speed.ToString("N2"));
                        }

                        csvRow.Add(stepsHelper.Get(i).numFrame.ToString("N0"));
                    }
                    else
                    {
                        csvRow.Add("");
                        csvRow.Add("ー");
                        csvRow.Add("ー");
                        csvRow.Add("ー");
                        csvRow.Add("ー");
                    }

                    writer.WriteRow(csvRow);
                }


                // Closed on the success path; the catch closes it if an exception occurred.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }


            }
            catch (Exception err)
            {
                // Errors are only logged, at debug level, so the caller goes on as if the files
                // were written.
                LogOut.WriteLine(err.Message + Environment.NewLine + err.StackTrace, LogOut.LogLevel.Debug);
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
        }

        /// <summary>
        /// 脊椎角の結果を保存します。
        /// </summary>
        /// <param name="path">保存先のファイルパス</param>
        private void SaveSpineAngleRecord(string path)
        {
            // Writes the four spine angle extremes with their frames, replacing any earlier file;
            // errors are logged and not rethrown.
            try
            {
                string filePath = path + "\\" + "SpineAngleRecord" + ".csv";
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                // The using block disposes the writer even if a write fails.
                using (CsvFileWriter writer = new CsvFileWriter(filePath))
                {
                    CsvRow csvRow = new CsvRow();
                    csvRow.Add("Value");
                    csvRow.Add("Angle　(°)");
                    csvRow.Add("Frame");
                    writer.WriteRow(csvRow);

                    csvRow = new CsvRow();
                    csvRow.Add("Front_Max");
                    csvRow.Add(SpineBase_FrontMax_Angle.ToString("N2"));
                    csvRow.Add(SpineBase_FrontMax_Frame.ToString("N0"));
                    writer.WriteRow(csvRow);

                    csvRow = new CsvRow();
                    csvRow.Add("Back_Max");
                    csvRow.Add(SpineBase_BackMax_Angle.ToString("N2"));
                    csvRow.Add(SpineBase_BackMax_Frame.ToString("N0"));
                    writer.WriteRow(csvRow);

                    csvRow = new CsvRow();
                    csvRow.Add("Right_Max");
                    csvRow.Add(SpineBase_RightMax_Angle.ToString("N2"));
                    csvRow.Add(SpineBase_RightMax_Frame.ToString("N0"));
                    writer.WriteRow(csvRow);

                    csvRow = new CsvRow();
                    csvRow.Add("Left_Max");
                    csvRow.Add(SpineBase_LeftMax_Angle.ToString("N2"));
                    csvRow.Add(SpineBase_LeftMax_Frame.ToString("N0"));
                    writer.WriteRow(csvRow);
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Live frames use the wall clock; playback uses the time of the current video frame of the
        /// matching player.
        /// </summary>
        private DateTime GetTime()
        {
            //本番
            if (typeScreen == (byte)0)
            {
                return DateTime.Now;
            }
            else
            {
                if (typeScreen == (byte)1)
                    return WorkSapace_PlayerControl.TimeFrameVideo1;
                else
                    return WorkSapace_PlayerControl.TimeFrameVideo2;
            }
        }

        /// <summary>
        /// The live screen has no frame index, so its steps and spine extremes record frame 0.
        /// </summary>
        private long GetFrame()
        {
            //本番
            if (typeScreen == (byte)0)
            {
                return 0;
            }
            else
            {
                if (typeScreen == (byte)1)
                    return WorkSapace_PlayerControl.NumFrameVideo1;
                else
                    return WorkSapace_PlayerControl.NumFrameVideo2;
            }
        }

        /// <summary>
        /// GenarateChart_ 再度呼んでほしくない
        /// </summary>
        private void GenerateChartInfo()
        {
            // Rebuilds every chart series from a fresh pass over the recording's analysed range.
            // It uses the same distance and tracking filters as CalculateNewValues but none of its
            // step logic. It also adds the already-detected steps as marker points. On the live
            // screen it only refocuses the main window, and any exception during the pass is
            // swallowed.
            serieCoxisMove = new Series();
            serieCoxisMove.ChartType = SeriesChartType.Line;
            serieCoxisMove.MarkerStyle = MarkerStyle.Circle;
            serieCoxisMove.XValueType = ChartValueType.Double;

            serieCoxisMove_Correction = new Series();
            serieCoxisMove_Correction.ChartType = SeriesChartType.Line;
            serieCoxisMove_Correction.MarkerStyle = MarkerStyle.Circle;
            serieCoxisMove_Correction.XValueType = ChartValueType.Double;

            serieCoxisMove2 = new Series();
            serieCoxisMove2.ChartType = SeriesChartType.Line;
            serieCoxisMove2.MarkerStyle = MarkerStyle.Circle;
            serieCoxisMove2.XValueType = ChartValueType.Double;

            /////////lado direito
            serie = new Series();
            // Line series of the ankle depth difference, in metres, against frame.
            serie.ChartType = SeriesChartType.Line;
            serie.MarkerStyle = MarkerStyle.Circle;
            serie.XValueType = ChartValueType.Double;
            /////////lados esquerdo
            serieLeft = new Series();
            serieLeft.ChartType = SeriesChartType.Point;
            serieLeft.MarkerStyle = MarkerStyle.Circle;
            serieLeft.XValueType = ChartValueType.Double;
            serieLeft.Color = System.Drawing.Color.Red;
            serieLeft.MarkerSize = 10;
            serieLeft.Name = "LEFT STEP";
            /////////lados direito
            serieRight = new Series();
            serieRight.ChartType = SeriesChartType.Point;
            serieRight.MarkerStyle = MarkerStyle.Circle;
            serieRight.XValueType = ChartValueType.Double;
            serieRight.Color = System.Drawing.Color.Blue;
            serieRight.MarkerSize = 10;
            serieRight.Name = "RIGHT STEP";


            serieKneeLeft_Correction = new Series();
            serieKneeLeft_Correction.ChartType = SeriesChartType.Line;
            serieKneeLeft_Correction.MarkerStyle = MarkerStyle.Circle;
            serieKneeLeft_Correction.XValueType = ChartValueType.Double;
            serieKneeLeft_Correction.Color = System.Drawing.Color.Red;

            //右のへさ（脛？足首？不明）
            serieKneeRight_Correction = new Series();
            serieKneeRight_Correction.ChartType = SeriesChartType.Line;
            serieKneeRight_Correction.MarkerStyle = MarkerStyle.Circle;
            serieKneeRight_Correction.XValueType = ChartValueType.Double;
            serieKneeRight_Correction.Color = System.Drawing.Color.Blue;

            serieKneeLeftToSpineDistant = new Series();
            serieKneeLeftToSpineDistant.ChartType = SeriesChartType.Line;
            serieKneeLeftToSpineDistant.MarkerStyle = MarkerStyle.Circle;
            serieKneeLeftToSpineDistant.XValueType = ChartValueType.Double;
            serieKneeLeftToSpineDistant.Color = System.Drawing.Color.Red;

            serieKneeRightToSpineDistant = new Series();
            serieKneeRightToSpineDistant.ChartType = SeriesChartType.Line;
            serieKneeRightToSpineDistant.MarkerStyle = MarkerStyle.Circle;
            serieKneeRightToSpineDistant.XValueType = ChartValueType.Double;
            serieKneeRightToSpineDistant.Color = System.Drawing.Color.Blue;
            /////////lados esquerdo
            serieLeft_Position = new Series();
            serieLeft_Position.ChartType = SeriesChartType.Point;
            serieLeft_Position.MarkerStyle = MarkerStyle.Circle;
            serieLeft_Position.XValueType = ChartValueType.Double;
            serieLeft_Position.Color = System.Drawing.Color.Red;
            serieLeft_Position.MarkerSize = 10;
            serieLeft_Position.Name = "LEFT STEP";
            /////////lados direito
            serieRight_Position = new Series();
            serieRight_Position.ChartType = SeriesChartType.Point;
            serieRight_Position.MarkerStyle = MarkerStyle.Circle;
            serieRight_Position.XValueType = ChartValueType.Double;
            serieRight_Position.Color = System.Drawing.Color.Blue;
            serieRight_Position.MarkerSize = 10;
            serieRight_Position.Name = "RIGHT STEP";


            serieKneeLeft_HipFootLine_Distant = new Series();
            serieKneeLeft_HipFootLine_Distant.ChartType = SeriesChartType.Line;
            serieKneeLeft_HipFootLine_Distant.MarkerStyle = MarkerStyle.Circle;
            serieKneeLeft_HipFootLine_Distant.XValueType = ChartValueType.Double;
            serieKneeLeft_HipFootLine_Distant.Color = System.Drawing.Color.Red;

            serieKneeRight_HipFootLine_Distant = new Series();
            serieKneeRight_HipFootLine_Distant.ChartType = SeriesChartType.Line;
            serieKneeRight_HipFootLine_Distant.MarkerStyle = MarkerStyle.Circle;
            serieKneeRight_HipFootLine_Distant.XValueType = ChartValueType.Double;
            serieKneeRight_HipFootLine_Distant.Color = System.Drawing.Color.Blue;

            //Row
            serieSpineFrontView = new Series();
            serieSpineFrontView.ChartType = SeriesChartType.Line;
            serieSpineFrontView.MarkerStyle = MarkerStyle.Circle;
            serieSpineFrontView.XValueType = ChartValueType.Double;
            serieSpineFrontView.Color = System.Drawing.Color.Red;

            //Heeltoe
            serieSpineSideView = new Series();
            serieSpineSideView.ChartType = SeriesChartType.Line;
            serieSpineSideView.MarkerStyle = MarkerStyle.Circle;
            serieSpineSideView.XValueType = ChartValueType.Double;
            serieSpineSideView.Color = System.Drawing.Color.Blue;


            //Hip_Knee_Z_RightSide
            serieHip_KneeZDiference_Rigt = new Series();
            //Ankle_Knee_Z_RightSide
            serieAnkle_KneeZDiference_Rigt = new Series();
            //Hip_Knee_Z_LeftSide
            serieHip_KneeZDiference_Left = new Series();
            //Ankle_Knee_Z_LeftSide
            serieAnkle_KneeZDiference_Left = new Series();

            Int16 new_lock_ID = 0;
            int count = 0;
            byte bodyCountFile = 3;
            String folderName = "";
            FileStream openedFileStream = null;
            List<long> arrayIndicesFrameKinectBody = new List<long>();
            List<long> arrayKinectDepth = new List<long>();

            // Cleared so that its entries match the points added in this pass.
            chartFrameReference.Clear();

            if (typeScreen == (byte)1) { folderName = WorkSpace.workSpace_playerControl1.FileName; }
            else if (typeScreen == (byte)2) { folderName = WorkSpace.workSpace_playerControl2.FileName; }
            else
            {
                // On the live screen nothing is built; focus just returns to the main window.
                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));

                return;
            }
            //Abre o arquivo
            try
            {
                //Calculo dos frames
                long numerOframes = 0;
                long currentNumerOframe = 0;
                TimeSpan relativeTimeInFile = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();

                ushort bodyCount_read = 0;
                List<IReadOnlyDictionary<JointType, Joint>> listKinectJoints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<Microsoft.Kinect.HandState> handsStateLeft = new List<Microsoft.Kinect.HandState>(), handsStateRight = new List<Microsoft.Kinect.HandState>();
                List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.JointOrientation>> listKinectJointsOrientations = new List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.JointOrientation>>();

                SpheresList sphereListTemp = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
                String year = folderName.Substring(folderName.LastIndexOf('\\') + 1, 21);
                //Abertura do arquivo
                String fileName = "";
                fileName = Path.Combine(folderName, "Kinect-Body-" + year + ".kb");
                // The file name is built from the folder in the same way as in GetAllInfo.
                BodyFile.PlayFileGeneric_Open(fileName, ref openedFileStream, ref arrayIndicesFrameKinectBody, ref bodyCountFile);

                //Altura inicial do SpineBase, usada como referência
                double spineHeightPivot = 0;
                // Step markers skip step 0. Left strides are negated so that left and right steps
                // fall on opposite sides of the zero line, at the height of their frame.
                for (int i = 1; i < stepsHelper.Count; i++)
                {
                    if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                    {
                        serieLeft.Points.AddXY(-stepsHelper.Get(i).strideLength, stepsHelper.Get(i).numFrame);
                        serieLeft.Points[serieLeft.Points.Count - 1].Label = Application.Current.TryFindResource("MeasureControl_Walking_Frame")?.ToString() + ": " + stepsHelper.Get(i).numFrame.ToString();
                    }
                    else
                    {
                        serieRight.Points.AddXY(stepsHelper.Get(i).strideLength, stepsHelper.Get(i).numFrame);
                        serieRight.Points[serieRight.Points.Count - 1].Label = Application.Current.TryFindResource("MeasureControl_Walking_Frame")?.ToString() + ": " + stepsHelper.Get(i).numFrame.ToString();
                    }
                }

                // Same inclusive frame range and offset checks as GetAllInfo.
                for (long temporaryFrameIterator = init_frame; temporaryFrameIterator <= end_Frame; temporaryFrameIterator++)
                {

                    if (temporaryFrameIterator < arrayIndicesFrameKinectBody.Count && temporaryFrameIterator >= 0)
                    {
                        openedFileStream.Seek(arrayIndicesFrameKinectBody[(int)temporaryFrameIterator], System.IO.SeekOrigin.Begin);

                        BodyFile.PlayFileGeneric_GetFrame(bodyCountFile, openedFileStream, ref numerOframes, ref currentNumerOframe, ref relativeTimeInFile, ref floorClipPlane, ref bodyCount_read, listKinectJoints, handsStateLeft, handsStateRight, listKinectJointsOrientations);

                        if (listKinectJoints.Count >= 1)
                        {
                            new_lock_ID = KinectDrive.CalculateBodyID(typeScreen, listKinectJoints);
                            MeasureHelper.Charge_NewJointsValues(ref sphereListTemp, floorClipPlane, listKinectJoints, handsStateLeft, handsStateRight, new_lock_ID);


                            if (bodyCount_read > 0)
                            {
                                if (lessThan4m && sphereListTemp.GetPositionSphere(0).Z > 40)
                                {
                                    // The same 4 m limit as in CalculateNewValues.
                                    continue;
                                }

                                //両足の各程度が認識出来ていない時はサスペンド
                                if ((sphereListTemp.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking && sphereListTemp.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking)//両方のが
                                    || ((sphereListTemp.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking || sphereListTemp.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking) && sphereListTemp.GetPositionSphere(0).Z < 15) //1.5m未満で片方が認識されていない
                                    || ((sphereListTemp.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking && sphereListTemp.GetJointTrakingState(13) != SpheresList.Sphere.JointTrackingState.Tracking) || (sphereListTemp.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking && sphereListTemp.GetJointTrakingState(17) != SpheresList.Sphere.JointTrackingState.Tracking)) //両方の脛orふくらはぎがトラッキングしていない
                                    )
                                {
                                    // The same tracking filter as in CalculateNewValues, so only
                                    // frames the detector could accept add chart points.
                                    continue;
                                }

                                // The first accepted frame fixes the rotation that puts the spine
                                // base on the forward axis, and the spine base height that later
                                // heights are measured against.
                                if (count < 1)
                                {
                                    CorrectRotationChart1_CalculateAngle(new Point(sphereListTemp.GetPositionSphere(0).X / COEFICIENTE, sphereListTemp.GetPositionSphere(0).Z / COEFICIENTE));
                                    if (MainWindow.CameraAngle_Correct)
                                    {
                                        // With camera angle correction on, the height is the spine
                                        // base's distance from the floor plane; otherwise the raw
                                        // sensor Y is used.
                                        spineHeightPivot = _3D_geometric.Distant_Floor(sphereListTemp.Get_SphereKinectPosition(0), floorClipPlane);
                                    }
                                    else
                                    {
                                        spineHeightPivot = sphereListTemp.Get_SphereKinectPosition(0).Y;
                                    }
                                    count++;
                                }

                                // X is the left-minus-right ankle depth in metres, which is the
                                // opposite sign of difPies, and Y is the frame index.
                                serie.Points.AddXY((double)((sphereListTemp.GetPositionSphere(14).Z - sphereListTemp.GetPositionSphere(18).Z) / COEFICIENTE), temporaryFrameIterator);
                                // Spine base path as depth against lateral position, in metres,
                                // before rotation.
                                serieCoxisMove.Points.AddXY((double)(sphereListTemp.GetPositionSphere(0).Z / COEFICIENTE), (double)(sphereListTemp.GetPositionSphere(0).X / COEFICIENTE));

                                //Correction_Rotation
                                System.Windows.Vector temporaryVectorObject = new System.Windows.Vector((double)(sphereListTemp.GetPositionSphere(0).X / COEFICIENTE), (double)(sphereListTemp.GetPositionSphere(0).Z / COEFICIENTE));
                                Point temporaryPointObject = CorrectRotationChart1_RotatePoint(new Point(temporaryVectorObject.X, temporaryVectorObject.Y));
                                // The rotated point is added with its Y, the forward distance, as
                                // the chart X and its X, the lateral offset, as the chart Y.
                                serieCoxisMove_Correction.Points.AddXY(temporaryPointObject.Y, temporaryPointObject.X);

                                //
                                double spinePosition_MinusFloorHeigth = 0;
                                if (MainWindow.CameraAngle_Correct)
                                {
                                    spinePosition_MinusFloorHeigth = _3D_geometric.Distant_Floor(sphereListTemp.Get_SphereKinectPosition(0), floorClipPlane);
                                }
                                else
                                {
                                    spinePosition_MinusFloorHeigth = sphereListTemp.Get_SphereKinectPosition(0).Y; //高さわからん
                                }
                                // Height of the spine base relative to the first accepted frame,
                                // against depth.
                                serieCoxisMove2.Points.AddXY(sphereListTemp.GetPositionSphere(0).Z / COEFICIENTE, spinePosition_MinusFloorHeigth - spineHeightPivot);

                                //Correction_Rotation
                                temporaryVectorObject = new System.Windows.Vector((double)(sphereListTemp.GetPositionSphere(13).X / COEFICIENTE), (double)(sphereListTemp.GetPositionSphere(13).Z / COEFICIENTE));
                                temporaryPointObject = CorrectRotationChart1_RotatePoint(new Point(temporaryVectorObject.X, temporaryVectorObject.Y));
                                // Left (13) and right (17) knees are rotated the same way as the
                                // spine base path.
                                serieKneeLeft_Correction.Points.AddXY(temporaryPointObject.Y, temporaryPointObject.X);

                                temporaryVectorObject = new System.Windows.Vector((double)(sphereListTemp.GetPositionSphere(17).X / COEFICIENTE), (double)(sphereListTemp.GetPositionSphere(17).Z / COEFICIENTE));
                                temporaryPointObject = CorrectRotationChart1_RotatePoint(new Point(temporaryVectorObject.X, temporaryVectorObject.Y));
                                serieKneeRight_Correction.Points.AddXY(temporaryPointObject.Y, temporaryPointObject.X);

                                // Lateral knee offset from the spine base, in metres, against knee
                                // depth.
                                serieKneeLeftToSpineDistant.Points.AddXY(sphereListTemp.GetPositionSphere(13).Z / COEFICIENTE, (sphereListTemp.GetPositionSphere(13).X - sphereListTemp.GetPositionSphere(0).X) / COEFICIENTE);
                                serieKneeRightToSpineDistant.Points.AddXY(sphereListTemp.GetPositionSphere(17).Z / COEFICIENTE, (sphereListTemp.GetPositionSphere(17).X - sphereListTemp.GetPositionSphere(0).X) / COEFICIENTE);

                                OpenTK.Vector2 Hip_LeftSide = new Vector2((float)sphereListTemp.GetPositionSphere((int)Microsoft.Kinect.JointType.KneeLeft).X, (float)sphereListTemp.GetPositionSphere((int)Microsoft.Kinect.JointType.KneeLeft).Y);
                                OpenTK.Vector2 ReferencePoint2D_KneeRight_A = new Vector2((float)sphereListTemp.GetPositionSphere((int)Microsoft.Kinect.JointType.HipLeft).X, (float)sphereListTemp.GetPositionSphere((int)Microsoft.Kinect.JointType.HipLeft).Y);
                                OpenTK.Vector2 ReferencePoint2D_KneeRight_B = new Vector2((float)sphereListTemp.GetPositionSphere((int)Microsoft.Kinect.JointType.FootLeft).X, (float)sphereListTemp.GetPositionSphere((int)Microsoft.Kinect.JointType.FootLeft).Y);
                                // Distance in the X/Y plane from the left knee to the line through
                                // the left hip and left foot, negated for the left side and
                                // divided by 10.
                                serieKneeLeft_HipFootLine_Distant.Points.AddXY(sphereListTemp.GetPositionSphere(13).Z / COEFICIENTE, -_2D_geometric.Point_to_2PointLine_Distant(Hip_LeftSide, ReferencePoint2D_KneeRight_A, ReferencePoint2D_KneeRight_B) / COEFICIENTE);

                                OpenTK.Vector2 Hip_RightSide = new Vector2((float)sphereListTemp.GetPositionSphere((int)Microsoft.Kinect.JointType.KneeRight).X, (float)sphereListTemp.GetPositionSphere((int)Microsoft.Kinect.JointType.KneeRight).Y);
                                OpenTK.Vector2 ReferencePoint2D_KneeLeft_A = new Vector2((float)sphereListTemp.GetPositionSphere((int)Microsoft.Kinect.JointType.HipRight).X, (float)sphereListTemp.GetPositionSphere((int)Microsoft.Kinect.JointType.HipRight).Y);
                                OpenTK.Vector2 ReferencePoint2D_KneeLeft_B = new Vector2((float)sphereListTemp.GetPositionSphere((int)Microsoft.Kinect.JointType.FootRight).X, (float)sphereListTemp.GetPositionSphere((int)Microsoft.Kinect.JointType.FootRight).Y);
                                serieKneeRight_HipFootLine_Distant.Points.AddXY(sphereListTemp.GetPositionSphere(17).Z / COEFICIENTE, _2D_geometric.Point_to_2PointLine_Distant(Hip_RightSide, ReferencePoint2D_KneeLeft_A, ReferencePoint2D_KneeLeft_B) / COEFICIENTE);

                                //Row ....  SideSpineBase Left Base to Head
                                double[] eulerAngleSpine = sphereListTemp.GetEulerAngle3(0, 20, 0.0f, 0.0f, 1280, 720, true, true, true, true,false,false,false,false);
                                // Spine angles index 0 and 1 from the same joint pair as the
                                // detector, against frame.
                                serieSpineFrontView.Points.AddXY(temporaryFrameIterator, eulerAngleSpine[0]);
                                //HeelToe ....  SideSpineBase Left Base to Right-Leg
                                //Left-Leg to Right-Leg クロスさせてるので
                                serieSpineSideView.Points.AddXY(temporaryFrameIterator, eulerAngleSpine[1]);

                                // Knee depth minus hip depth, and knee depth minus ankle depth,
                                // for each side, in metres, against frame.
                                serieHip_KneeZDiference_Rigt.Points.AddXY(temporaryFrameIterator, (double)((sphereListTemp.GetPositionSphere((Int32)Microsoft.Kinect.JointType.KneeRight).Z - sphereListTemp.GetPositionSphere((Int32)Microsoft.Kinect.JointType.HipRight).Z) / COEFICIENTE));
                                serieAnkle_KneeZDiference_Rigt.Points.AddXY(temporaryFrameIterator, (double)((sphereListTemp.GetPositionSphere((Int32)Microsoft.Kinect.JointType.KneeRight).Z - sphereListTemp.GetPositionSphere((Int32)Microsoft.Kinect.JointType.AnkleRight).Z) / COEFICIENTE));
                                serieHip_KneeZDiference_Left.Points.AddXY(temporaryFrameIterator, (double)((sphereListTemp.GetPositionSphere((Int32)Microsoft.Kinect.JointType.KneeLeft).Z - sphereListTemp.GetPositionSphere((Int32)Microsoft.Kinect.JointType.HipLeft).Z) / COEFICIENTE));
                                serieAnkle_KneeZDiference_Left.Points.AddXY(temporaryFrameIterator, (double)((sphereListTemp.GetPositionSphere((Int32)Microsoft.Kinect.JointType.KneeLeft).Z - sphereListTemp.GetPositionSphere((Int32)Microsoft.Kinect.JointType.AnkleLeft).Z) / COEFICIENTE));

                                // Recorded only for frames that passed the filters, in step with
                                // the frame-based series.
                                chartFrameReference.Add(temporaryFrameIterator);
                            }
                        }
                    }
                }
                // Every step position, including step 0, is rotated like the spine base path and
                // split into left and right markers.
                for (int i = 0; i < stepsHelper.Count; i++)
                {
                    Point temporaryPointObject = CorrectRotationChart1_RotatePoint(new Point(stepsHelper.Get(i).position.X / COEFICIENTE, stepsHelper.Get(i).position.Z / COEFICIENTE));
                    if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                    {
                        //Gaitposition
                        serieLeft_Position.Points.AddXY(temporaryPointObject.Y, temporaryPointObject.X);
                    }
                    else
                    {
                        serieRight_Position.Points.AddXY(temporaryPointObject.Y, temporaryPointObject.X);
                    }
                }

            }
            catch {  }
            finally
            {
                // The stream is closed even when the pass failed and the exception was swallowed.
                if (openedFileStream != null)
                    openedFileStream.Close();
            }

        }

        /// <summary>
        /// Asks which chart to show, rebuilds the series from the recording, then opens that chart
        /// as a dialog owned by this window. Closing the selector without choosing either option
        /// only rebuilds the data.
        /// </summary>
        private void btnChart_Click(object sender, RoutedEventArgs e)
        {
            List<String> chartTitle = new List<String>();

            //脚位置の差
            chartTitle.Add((string)Application.Current.TryFindResource("MeasureControl_Walking_Chart_FootDiferences_Title"));
            //脊椎移動位置
            chartTitle.Add((string)Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_Title"));


            DRABEVEL.Chart.ChartSelect chartSelect = new DRABEVEL.Chart.ChartSelect(400, chartTitle);
            chartSelect.Owner = this;
            chartSelect.ShowDialog();



            GenerateChartInfo();

            // Option 0: the ankle difference line with the left and right step markers.
            if (chartSelect.SelectedOption == 0) //足の位置
            {

                List<Series> serieHipDistancePoints = new List<Series>();
                serieHipDistancePoints.Add(serie);
                serieHipDistancePoints.Add(serieLeft);
                serieHipDistancePoints.Add(serieRight);

                // The vertical axis starts at the first plotted frame rounded down to a multiple
                // of 30; for example a first frame of 95 gives (int)(95/30) * 30 = 90. It uses
                // steps of 30, with no lower bound when there are no points.
                DRABEVEL.Chart.Chart chartPopup = new DRABEVEL.Chart.Chart((string)Application.Current.TryFindResource("MeasureControl_Walking_Chart_FootDiferences_Title"),
                    serieHipDistancePoints,
                    (string)Application.Current.TryFindResource("MeasureControl_Walking_Chart_FootDiferences_AxisXTitle"), -1.5, 1.5, 0.5, (string)Application.Current.TryFindResource("MeasureControl_Walking_Chart_FootDiferences_AxisYTitle"),
                    serie.Points.Count > 0 ? (double?)(((int)(serie.Points[0].YValues[0] / 30)) * 30) : null, null, 30);
                chartPopup.Owner = this;

                chartPopup.ShowDialog();
            }
            else if (chartSelect.SelectedOption == 1)//身体の移動
            {
                // Option 1: the spine base path and its height profile, with the rotated path
                // added as a correction overlay on the first chart.
                List<Series> _1stSerie = new List<Series>();
                _1stSerie.Add(serieCoxisMove);
                List<Series> _2ndSerie = new List<Series>();
                _2ndSerie.Add(serieCoxisMove_Correction);
                List<Series> _3rdSerie = new List<Series>();
                _3rdSerie.Add(serieCoxisMove2);

                //脊椎移動の軌跡,
                //脊椎移動位置の高さの推移 
                DRABEVEL.Chart.ChartX2 chartX2_Popup = new DRABEVEL.Chart.ChartX2((string)Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_Title"),
                    (string)Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_SubTitle1"),
                    _1stSerie, (string)Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_AxisXTitle1"), 1.5, null, 0.5, true, (string)Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_AxisYTitle1"), -0.15, 0.15, 0.05, false,
                    (string)Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_SubTitle2"),
                    _3rdSerie, (string)Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_AxisXTitle2"), 1.5, null, 0.5, true, (string)Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_AxisYTitle2"), -0.5, 0.5, 0.1, false);
                chartX2_Popup.AddCorrectRotation_Chart1(_2ndSerie);
                chartX2_Popup.Owner = this;

                chartX2_Popup.ShowDialog();
            }

            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Writes the point lists of twenty series and then the frame reference list to one file,
        /// replacing any existing one. Their order is the file's layout, so reading it back needs
        /// the same order. Exceptions are not caught here.
        /// </summary>
        private void SaveChartInfo(String folderPath)
        {
            string filePath = folderPath + "\\" + "ChartSeries" + ".Info";
            FileStream fileStream = null;

            try
            {
                fileStream = new FileStream(filePath, FileMode.Create);
                BinaryFormatter bf = new BinaryFormatter();//グラフすべてが記録されるので時間がかかる。

                bf.Serialize(fileStream, DataPointCollection_To_List(this.serie.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieLeft.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieRight.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieCoxisMove.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieCoxisMove_Correction.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieCoxisMove2.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieKneeLeft_Correction.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieKneeRight_Correction.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieKneeLeftToSpineDistant.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieKneeRightToSpineDistant.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieLeft_Position.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieRight_Position.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieKneeLeft_HipFootLine_Distant.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieKneeRight_HipFootLine_Distant.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieSpineFrontView.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieSpineSideView.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieHip_KneeZDiference_Rigt.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieAnkle_KneeZDiference_Rigt.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieHip_KneeZDiference_Left.Points));
                bf.Serialize(fileStream, DataPointCollection_To_List(this.serieAnkle_KneeZDiference_Left.Points));

                // The frame list goes last, after all twenty point lists.
                bf.Serialize(fileStream, this.chartFrameReference);
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Close();
            }
        }

        /// <summary>
        /// Converts chart points to plain points, keeping X and only the first Y value of each.
        /// </summary>
        private List<System.Windows.Point> DataPointCollection_To_List(DataPointCollection dataPointCollection)
        {

            List<System.Windows.Point> temporaryPointListObject = new List<System.Windows.Point>();

            foreach (DataPoint dp in dataPointCollection)
            {
                temporaryPointListObject.Add(new System.Windows.Point(dp.XValue, dp.YValues[0]));
            }

            return temporaryPointListObject;
        }

        /// <summary>
        /// Finds the angle between the first spine base position (X lateral, Y depth) and the
        /// forward axis (0, 1). It takes the sign of X, so CorrectRotationChart1_RotatePoint turns
        /// that position onto the axis. For example (1, 1) gives +45 degrees and (-1, 1) gives -45
        /// degrees.
        /// </summary>
        private void CorrectRotationChart1_CalculateAngle(System.Windows.Point coxiPosition_First)
        {
            System.Windows.Vector coxis_position_Vector = new System.Windows.Vector(coxiPosition_First.X, coxiPosition_First.Y);
            coxis_position_Vector.Normalize();

            System.Windows.Vector vector2 = new System.Windows.Vector(0, 1);

            // Both vectors are already unit length, so the denominator is 1 and this is the
            // arccosine of the Y component.
            double temporayDoubleVariable = Math.Acos((vector2.X * coxis_position_Vector.X + vector2.Y * coxis_position_Vector.Y) / (Math.Sqrt(Math.Pow(vector2.X, 2) + Math.Pow(vector2.Y, 2)) * Math.Sqrt(Math.Pow(coxis_position_Vector.X, 2) + Math.Pow(coxis_position_Vector.Y, 2))));

            if (coxiPosition_First.X < 0)
            {
                CorrectRotationChart1_AngleRadian = -temporayDoubleVariable;
            }
            else
            {
                CorrectRotationChart1_AngleRadian = temporayDoubleVariable;
            }
        }

        /// <summary>
        /// Standard rotation by the stored angle, rounded to two decimals. For example (1, 1) with
        /// +45 degrees gives X = cos45 - sin45 = 0 and Y = sin45 + cos45 = 1.41, so the first
        /// position lands on the forward axis.
        /// </summary>
        private System.Windows.Point CorrectRotationChart1_RotatePoint(System.Windows.Point pointToRotate)
        {
            System.Windows.Point p = new System.Windows.Point();

            p.X = Math.Round(pointToRotate.X * Math.Cos(CorrectRotationChart1_AngleRadian) - pointToRotate.Y * Math.Sin(CorrectRotationChart1_AngleRadian), 2);
            p.Y = Math.Round(pointToRotate.X * Math.Sin(CorrectRotationChart1_AngleRadian) + pointToRotate.Y * Math.Cos(CorrectRotationChart1_AngleRadian), 2);

            return p;
        }

        #region AutomaticStop_Timer

        /// <summary>
        /// One-shot timer for the automatic stop. It exists only between the stop condition and its
        /// Tick, and reset, unload, CancelAutoStopTime and the no-body handler stop it and clear
        /// it.
        /// </summary>
        System.Windows.Threading.DispatcherTimer automaticStop_Timer;

        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// マウスを操作させない
        /// </summary>
        private void Window_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            // Any mouse release on this window hands focus back to the main window.
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));

        }

        /// <summary>
        /// Unloading cancels a pending stop so that it cannot fire after the window is gone.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            //自動停止のタイマーを強制終了させる
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }
        /// <summary>
        /// /Eventos do Automatic Stop
        /// </summary>
        private void AutomaticStop_Timer_Tick(object sender, EventArgs e)
        {
            //Desabilita o timer para não repetir.
            automaticStop_Timer.Stop();
            // Cleared so that the other cancel paths see no pending timer.
            automaticStop_Timer = null;

            //Para de gravar com esse método
            if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
            {
                // The flag is set before the record button is pressed, as in
                // BodyFile_SendNoBodyDetected.
                WorkSpace.StopRecord_CaseFlag = true;
                WorkSpace.workSpace_RecordControl2.btRecPress();
            }
        }

        /// <summary>
        /// Lets other code cancel a pending automatic stop from outside the window.
        /// </summary>
        public void CancelAutoStopTime()
        {
            //自動停止のタイマーを強制終了させる
            if (this.automaticStop_Timer != null)
            {
                this.automaticStop_Timer.Stop();
                this.automaticStop_Timer = null;
            }
        }

        /// <summary>
        /// Minimizing is delegated with the screen type, so the helper can act on the matching
        /// window.
        /// </summary>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            MeasureHelper.Window_Minimize(typeScreen);
        }

        /// <summary>
        /// 3Mが歩けているとき、
        /// 2m地点から2回目の1歩目に近いのはどっちですか、
        /// 前か後ろかでかえす
        /// numFrameが0の場合、取得失敗
        /// </summary>
        public _3D_Steps.Step Get_2mStep_Frame()
        {
            // Finds the first step whose position is within 2 m (Z 20). Then, between that step
            // and the one before it, it returns whichever lies closer to the 2 m line. If no step
            // reaches 2 m, step 0 is returned; if the lookup throws, null is returned.
            try
            {
                int num_2mStep = 0;
                const float _2m = 20f;
                for (int i = 0; i < this.stepsHelper.Count; i++)
                {
                    // Steps are stored in walking order toward the sensor, so the first one at or
                    // inside 2 m is the crossing step.
                    if (this.stepsHelper.Get(i).position.Z <= _2m)
                    {
                        num_2mStep = i;
                        break;
                    }
                }
                // For example, with a previous step at Z 20.3 and this one at 18.9, 0.3 < 1.1
                // picks the previous step; a tie keeps the current one.
                if (num_2mStep > 0)
                {
                    //index0から2mに近いのパターン
                    if (this.stepsHelper.Get(num_2mStep - 1).position.Z - _2m < _2m - this.stepsHelper.Get(num_2mStep).position.Z)
                    {
                        num_2mStep -= 1;
                    }
                }

                return this.stepsHelper.Get(num_2mStep);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// ウィンドウが閉じるときに
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clears this screen's entry in the measure helper and its tracking target, and undoes
            // the bone width override of input version 5, on any close.
            switch (typeScreen)
            {
                case (byte)0:
                    MeasureHelper.measureControlLive = null;
                    if (WorkSpace.workSpace_playerControl2 != null)//どっちかがnullのとき、静止or動作
                    {
                        (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).AddTraking("");
                    }
                    else
                    {
                        (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).AddTraking("");
                    }
                    // Restores the bone width settings saved by the constructor; the flag is set
                    // only when the live screen changed them.
                    if (isMeasureParameterChanged)
                    {
                        isMeasureParameterChanged = false;
                        MainWindow.Bone_Widht = boneWidth_backUp;
                        MainWindow.Bone_Widht_Widht_Active = boneWidthActivated_backUp;
                    }
                    break;
                case (byte)1:
                    MeasureHelper.measureControlPlay1 = null;
                    (WorkSpace.workSpace_view1_3D as WorkSpace_3DView).AddTraking("");
                    break;
                case (byte)2:
                    MeasureHelper.measureControlPlay2 = null;
                    (WorkSpace.workSpace_view2_3D as WorkSpace_3DView).AddTraking("");
                    break;
            }

            // Removes the no-body handler in case it never fired, so the body file no longer calls
            // into a closed window.
            BodyFile.SendNoBodyDetected -= BodyFile_SendNoBodyDetected;

            WorkSpace.liveComment = "";  //再表示ボタンが減るのに、前回時見ていた内容を後ろで記録し続けていたので
        }

        /// <summary>
        /// Formats a stride or separation given in metres. In centimetre mode it multiplies by 100
        /// and rounds to a whole number; otherwise it prints two decimals. For example 0.634 gives
        /// "63cm" or "0.63m", and passing false leaves out the unit for CSV cells.
        /// </summary>
        private string FormatLenSep(double val, bool isUnit = true)
        {
            var unit = isUnit ? _unitLenSep : "";
            if (_unitLenSep == "cm")
            {
                return string.Format("{0:#0}{1}", val * 100, unit);
            }

            return val.ToString("N2") + unit;
        }

        /// <summary>
        /// Mean stride, separation and speed over every step after the first, since step 0 has no
        /// values of its own. With fewer than two steps all three outputs stay 0.
        /// </summary>
        public void CalculateTotalAverage(out double totalAvgStrideLength, out double totalAvrgSeparation, out double totalAvrgSpeed)
        {
            totalAvgStrideLength = 0;
            totalAvrgSeparation = 0;
            totalAvrgSpeed = 0;

            if (stepsHelper.Count > 1)
            {
                double strideLengthTotal = 0;
                double separationTotal = 0;
                double speedTotal = 0;

                for (int i = 1; i < stepsHelper.Count; i++)
                {
                    var step = stepsHelper.Get(i);
                    strideLengthTotal += step.strideLength;
                    separationTotal += step.separation;
                    speedTotal += step.speed;
                }

                // For example, three steps with strides of 0.60 and 0.62 after the first give
                // (0.60 + 0.62) / 2 = 0.61.
                totalAvgStrideLength = strideLengthTotal / (stepsHelper.Count - 1);
                totalAvrgSeparation = separationTotal / (stepsHelper.Count - 1);
                totalAvrgSpeed = speedTotal / (stepsHelper.Count - 1);
            }
        }

        /// <summary>
        /// Snapshot of one peak of the ankle difference: both ankle positions, the spine base
        /// position, the frame, the time and the spine angles at that moment.
        /// </summary>
        private class PicoInfo
        {
            public OpenTK.Vector3 positionR;
            public OpenTK.Vector3 positionL;
            public OpenTK.Vector3 positionCoccyx;
            public long numFrame;
            /// <summary>
            /// The default time is DateTime.MinValue until a frame is recorded.
            /// </summary>
            public DateTime time = DateTime.MinValue;

            public double spine_FrontAngle;
            public double spine_SideAngle;

            /// <summary>
            /// Copies every field, so the registered snapshot no longer changes when the live
            /// snapshot moves on. The OpenTK Vector3 fields are structs and are copied by value.
            /// </summary>
            public void Set(PicoInfo picoInfo)
            {
                positionR = picoInfo.positionR;
                positionL = picoInfo.positionL;
                positionCoccyx = picoInfo.positionCoccyx;
                time = picoInfo.time;
                numFrame = picoInfo.numFrame;

                spine_FrontAngle = picoInfo.spine_FrontAngle;
                spine_SideAngle = picoInfo.spine_SideAngle;
            }
        }

        /// <summary>
        /// Holds one set of stride, separation and speed values under a display name. listDataInfo
        /// keeps the current left and right values and the left and right averages this way.
        /// </summary>
        private class DataInfo
        {
            public double StrideLength;
            public double Separation;
            public double Speed;

            public string Name { get {return name; } }
            private string name = "";

            public DataInfo(String name)
            {
                this.name = name;
            }


        }
    }
}
