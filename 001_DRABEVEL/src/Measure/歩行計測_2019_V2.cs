/*
 * Detects left and right walking steps from body-tracking skeleton frames and reports each step's
 * stride length, separation and speed, with per-side and overall averages. In live mode
 * (typeScreen 0) the host feeds frames through UpdateInfo and Paint into CalculateNewValuesV2, and
 * UpdateInfo can press view 2's record button to start or stop a recording. In playback modes (1
 * and 2), InitializeClass replays the recording's body file with GetAllInfo, commits the pending
 * step with RegisterLastStep, and then RecordMaxScore writes score, spine-angle and chart-series
 * files into the recording folder. Steps collect in stepsHelper and averages in listDataInfo;
 * WriteInfo_Thread shows both, and btnReset_Click clears this shared state and reruns the playback
 * analysis.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Kinect;
using System.Threading;
using OpenTK;
using DRABEVEL.Component;
using System.Windows.Threading;
using System.Windows.Forms.DataVisualization.Charting;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 歩行計測_2019 V2.xaml 的交互邏輯
    /// </summary>
    public partial class 歩行計測_2019_V2 : Window, MeasureControl
    {
        /// <summary>
        /// Replay time of the first analysed frame (init_frame), captured by GetAllInfo. It keeps
        /// its zero default in live mode, because GetAllInfo returns there before reading any
        /// frame.
        /// </summary>
        TimeSpan startTime = new TimeSpan();
        public TimeSpan StartTime
        {
            get { return startTime; }
        }
        /// <summary>
        /// Replay time of end_Frame, captured by GetAllInfo only when that index is inside the
        /// file's frame-offset list; otherwise it keeps its previous value, which is zero for a new
        /// window.
        /// </summary>
        TimeSpan endTime = new TimeSpan();
        public TimeSpan EndTime
        {
            get { return endTime; }
        }
        private MeasureControlType measureType;
        public MeasureControlType MeasureType
        {
            get { return measureType; }
        }

        /// <summary>
        /// Window_MouseLeftButtonDown drags the window only while this is true; it defaults to
        /// false.
        /// </summary>
        public bool IsMovable { get; set; }

        /// <summary>
        /// Set to true once a playback analysis has run, in InitializeClass and again in
        /// btnReset_Click; live windows (typeScreen 0) leave it false.
        /// </summary>
        bool isAnalized = false;
        public bool IsAnalized
        {
            get { return isAnalized; }
        }

        /// <summary>
        /// Selects the peak-matching rules in CalculateNewValues: 1 compares ankle positions
        /// against the stored peaks, 2 and 3 compare knee depths, and 3 also defers step
        /// registration through the picoMax/picoMin flags. The constructor maps requested versions
        /// 4 and 5 onto 2.
        /// </summary>
        byte version = 1;

        //Type of screen that will be shown information's Start() -
        //0 = Live / 1 = Player1 / 2 = Player2 ---------------------
        internal byte typeScreen = 0;

        /// <summary>
        /// Four rows in a fixed order that the rest of the class indexes by number: 0 is the
        /// current left step, 1 the current right step, 2 the left average and 3 the right average.
        /// InitializeClass adds them in this order, and btnReset_Click zeroes their values but
        /// keeps the rows.
        /// </summary>
        List<DataInfo> listDataInfo = new List<DataInfo>();

        /// <summary>
        /// Ordered list of committed steps. Entry 0 is the first step found; CalculateNewValuesV2
        /// gives it zero stride, separation and speed, and the displays and CSV files show dashes
        /// for it.
        /// </summary>
        internal _3D_Steps stepsHelper = new _3D_Steps();

        /// <summary>
        /// Latch set when an auto-stop condition fires in UpdateInfo, so the stop timer is
        /// scheduled once per measurement. Only btnReset_Click clears it; CancelAutoStopTime leaves
        /// it set.
        /// </summary>
        bool AutoStop = false;

        /// <summary>
        /// Constructor switch for automatic stopping. When false, UpdateInfo never schedules the
        /// stop timer, but the special auto-start and the no-body handler can still press the
        /// record button.
        /// </summary>
        bool isAutoStop = true;

        /// <summary>
        /// Chooses the auto-stop test in UpdateInfo. Version 1 needs SpineBase Z at or below 15
        /// with joints 14 and 18 not tracked; version 2 needs sphere 1's Z at or below 10. Only a
        /// requested version 4 sets it to 2.
        /// </summary>
        byte autoStopVersion = 1;

        /// <summary>
        /// Title shown in txtTitle. InitializeClass builds it from the mode and the file name, and
        /// btnCSV_Click puts it into the suggested CSV file name.
        /// </summary>
        string windowsTitle;
        public string WindowsTitle
        {
            get { return windowsTitle; }
            set
            {
                windowsTitle = value;
                // Dispatcher.Invoke runs the update synchronously on the UI thread, so the setter
                // can be called from another thread but blocks until the text has been applied.
                txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                (
                    delegate ()
                    {
                        txtTitle.Text = windowsTitle;
                    }
                ));
            }
        }

        /// <summary>
        /// Largest value of (head Y minus stepping-ankle Y) times 10, taken at the moments
        /// CalculateNewValues commits a step. It only grows during a measurement, and
        /// btnReset_Click resets it to 0.
        /// </summary>
        double ankleBaseToHead_cm = 0;
        public double AnkleToHead_cm
        {
            get { return ankleBaseToHead_cm; }
        }

        /// <summary>
        /// Progress counter for step detection. 0 means no frame has been accepted yet; 1 means the
        /// first frame is stored and detection waits for the body to move; 2 and above means steps
        /// are being detected. UpdateInfo and Paint keep re-adding SpineBase tracking while it is
        /// below 3.
        /// </summary>
        internal int initial = 0;
        /// <summary>
        /// Ankle depth difference (right minus left Z) of an earlier frame, compared with the
        /// current frame to tell whether the difference is rising or falling. CalculateNewValuesV2
        /// updates it on every detecting frame; CalculateNewValues updates it only when the change
        /// exceeds 0.3.
        /// </summary>
        double difPiesAnterior;

        /// <summary>
        /// Copies of MainWindow.Bone_Widht and Bone_Widht_Widht_Active taken for version 5.
        /// Window_Closing writes them back only when isMeasureParameterChanged shows that a live
        /// window overrode them.
        /// </summary>
        int boneWidth_backUp = 800;
        bool boneWidthActivated_backUp = true;

        /// <summary>
        /// When true, a live UpdateInfo presses view 2's record button once the body's SpineBase Z
        /// reaches 30 during a course or training run. It then clears itself, so recording is
        /// started a single time.
        /// </summary>
        bool isSpecialAutoStart = false;

        //virtual time of Kinect files---------------------------
        DateTime frameTime = DateTime.MinValue;

        /// <summary>
        /// Foot the detector currently treats as moving. It is RIGHT after the depth difference has
        /// fallen far enough, LEFT after it has risen far enough, and ND before the first movement
        /// and after a reset.
        /// </summary>
        SideType currentMove = SideType.ND;
        /// <summary>
        /// Largest depth difference seen in the current phase. The sentinel -1000 makes the first
        /// real value replace it, and the detectors set it back to -1000 when a new phase starts.
        /// </summary>
        double difPiesMax = -1000;
        /// <summary>
        /// Smallest depth difference seen in the current phase, with the matching sentinel 1000.
        /// CalculateNewValuesV2 resets it when a LEFT phase begins; CalculateNewValues resets it
        /// after committing steps.
        /// </summary>
        double difPiesMin = 1000;

        /// <summary>
        /// Snapshots used by CalculateNewValues. picoMax and picoMin hold the frame at the running
        /// maximum and minimum of the depth difference. The _Registred copies hold the snapshot
        /// last committed as a left (max) or right (min) step, which is the reference point for the
        /// next stride.
        /// </summary>
        PicoInfo picoMax = new PicoInfo();
        PicoInfo picoMin = new PicoInfo();
        PicoInfo picoMax_Registred = new PicoInfo();
        PicoInfo picoMin_Registred = new PicoInfo();

        /// <summary>
        /// True only after a live version 5 window has replaced the global bone width settings; it
        /// tells Window_Closing to restore the backups.
        /// </summary>
        bool isMeasureParameterChanged = false;

        /// <summary>
        /// One entry per step committed by CalculateNewValues: the frame of the latest peak update,
        /// or 0 for steps committed from a standing start or through the version 3 flag path.
        /// GetFrame_StepStright reads it by step index.
        /// </summary>
        List<long> stepStright_List = new List<long>();

        /// <summary>
        /// UpdateInfo runs the live calculation only while this is true. Paint sets it to false
        /// after its own calculation, so an UpdateInfo call that follows Paint skips the
        /// calculation and only sets the flag back to true. ForceUpdateFlag also sets it.
        /// </summary>
        internal bool updateInfo = true;

        //Current -----------------------------
        bool lessThan4m = false;
        /// <summary>
        /// Timestamp of the frame being processed. It is set before any rejection test and copied
        /// into every event snapshot, so stride speed can be derived from time differences.
        /// </summary>
        DateTime frameTime_CurrentControl = DateTime.MinValue;
        /// <summary>
        /// Set for version 5. It makes the special auto-start subscribe to
        /// BodyFile.SendNoBodyDetected, so losing the body stops the recording.
        /// </summary>
        bool stopIfNoBodyDetected = false;

        //Step -------------------------------
        //Instance Data---------------
        long numRightStep = 0;
        long numLeftStep = 0;
        /// <summary>
        /// Steps counted into the running averages; they are the divisors in CalculateNewValuesV2
        /// and RegisterLastStep. The first step of a measurement is not counted because it has no
        /// stride. The displayed step totals use these numbers.
        /// </summary>
        long numRightStep_ToShow = 0;
        long numLeftStep_ToShow = 0;
        long numStep = 0;
        /// <summary>
        /// Divisors for the averages in CalculateNewValues. That method increments them only once
        /// the other foot has at least one step.
        /// </summary>
        long numRightStep_Speed = 0;
        long numLeftStep_Speed = 0;

        /// <summary>
        /// Running sums of each current-step value per side. Each average in listDataInfo rows 2
        /// and 3 is the sum divided by the matching step counter; for example, right strides of
        /// 0.60 and 0.70 over 2 steps average 0.65.
        /// </summary>
        double leftSeparationSumaTotal = 0;
        double leftStrideLengthSumaTotal = 0;
        double leftSpeedSumaTotal = 0;
        double rightSeparationSumaTotal = 0;
        double rightStrideLengthSumaTotal = 0;
        double rightSpeedSumaTotal = 0;

        /// <summary>
        /// Extremes of the SpineBase Euler angles over all accepted frames, each with the frame
        /// where it occurred. Front and Back track the largest and smallest thisEuler[1]; Right and
        /// Left track the largest and smallest thisEuler[0]. SaveSpineAngleRecord writes them out.
        /// </summary>
        double SpineBase_FrontMax_Angle = 0;
        long SpineBase_FrontMax_Frame = 0;
        double SpineBase_BackMax_Angle = 0;
        long SpineBase_BackMax_Frame = 0;
        double SpineBase_LeftMax_Angle = 0;
        long SpineBase_LeftMax_Frame = 0;
        double SpineBase_RightMax_Angle = 0;
        long SpineBase_RightMax_Frame = 0;

        /// <summary>
        /// Depth difference captured when a rise (R) or a fall (L) starts. A side is declared only
        /// once the difference has moved 0.5 past this anchor, which ignores small jitter. A value
        /// of 0 means no anchor, so an anchor that happens to be exactly 0 is taken again on the
        /// next frame.
        /// </summary>
        double difFoot_CheckR = 0;
        double difFoot_CheckL = 0;

        /// <summary>
        /// Version 3 flags in CalculateNewValues. They are set when the knee test registers a peak
        /// snapshot and consumed when the next opposite movement commits that step.
        /// </summary>
        bool picoMax_Registred_Flag = false;
        bool picoMin_Registred_Flag = false;

        /// <summary>
        /// Gait events collected for the step each foot is about to make. When the step is
        /// committed, its position and time come from HeelRise if present, else OppositeToeOff,
        /// else InitialContact. Every present event is attached to the new step and then cleared.
        /// </summary>
        PicoInfo oPicoInfo_R_InitialContact = null;
        PicoInfo oPicoInfo_R_OppositeToeOff = null;
        PicoInfo oPicoInfo_R_HeelRise = null;
        PicoInfo oPicoInfo_L_InitialContact = null;
        PicoInfo oPicoInfo_L_OppositeToeOff = null;
        PicoInfo oPicoInfo_L_HeelRise = null;

        /// <summary>
        /// Counts frames passed to CalculateNewValues, including rejected ones; btnReset_Click sets
        /// it back to 0.
        /// </summary>
        int numTimes = 0;
        /// <summary>
        /// Standing-start flags. initialFromStop is set when the first accepted frame shows the
        /// ankles nearly level. The _R and _L variants let the first step on that side be committed
        /// without an opposite step before it, and each is cleared once its step is committed.
        /// </summary>
        bool initialFromStop = false;
        bool initialFromStop_R = false;
        bool initialFromStop_L = false;

        /// <summary>
        /// Set when CalculateNewValues commits the first step of a measurement from a standing
        /// start; btnReset_Click clears it.
        /// </summary>
        bool firstInitialFromStop = false; //Start To calculate Ankle->head distant -----
        /// <summary>
        /// SpineBase position on the first accepted frame. CalculateNewValuesV2 starts detecting
        /// steps only once SpineBase Z has moved more than 0.5 away from it.
        /// </summary>
        Vector3 vector3_initialCoccyx = new Vector3();

        //Parameters for make a new Correction-------------
        //Change finallly values for starting on 0 when
        //start to calculate.
        long stepStright = 0;
        /// <summary>
        /// Sign of the depth difference when a phase began: 1 for positive, -1 for zero or
        /// negative, 0 for unset. When the difference later crosses zero in the other direction, it
        /// is cleared and a HeelRise event is recorded for the other foot.
        /// </summary>
        int startSign = 0;

        //Chart parameters---------------------------------
        //Indicate init and end FRAME for evaluation file
        string openFileName = "";
        /// <summary>
        /// First and last replay frames analysed, inclusive. They come from FileState.info when
        /// both stored values are non-negative, otherwise from 0 to the file's total frame count.
        /// Both appear in the CSV file name and set the chart's axis start.
        /// </summary>
        long init_frame = 0;
        long end_Frame = 0;

        //Slow and accuarate values for CorrectRotationChart1 ()-----
        double CorrectRotationChart1_AngleRadian = 0;

        /// <summary>
        /// Short one-shot timer that presses the record button for auto-stop. It is created on the
        /// main window's dispatcher and its Tick handler stops and discards it. btnReset_Click,
        /// Window_Unloaded and CancelAutoStopTime cancel it early.
        /// </summary>
        DispatcherTimer automaticStop_Timer;

        /// <summary>
        /// Maps the requested version to internal settings before building the UI. Version 4
        /// becomes version 2 with the second auto-stop test and the distance limit. Version 5 also
        /// becomes version 2, backs up the global bone width, forces it to 100 and active for a
        /// live window, and stops on body loss. Other values are used as given. These fields are
        /// set before InitializeClass, which runs a playback window's whole analysis.
        /// </summary>
        public 歩行計測_2019_V2(string title, byte typeScreen, bool isAutoStop, bool isSpecialAutoStart, byte version = 1)
        {
            if (version == 4)
            {
                this.version = 2;
                this.autoStopVersion = 2;
                lessThan4m = true;
            }
            else if (version == 5)
            {
                this.version = 2;
                // Backups are taken for every version 5 window but only matter when the live
                // branch below overrides the globals.
                this.boneWidth_backUp = MainWindow.Bone_Widht;
                this.boneWidthActivated_backUp = MainWindow.Bone_Widht_Widht_Active;
                if (typeScreen == 0)
                {
                    isMeasureParameterChanged = true;
                    MainWindow.Bone_Widht = 100;
                    MainWindow.Bone_Widht_Widht_Active = true;
                }
                lessThan4m = true;
                stopIfNoBodyDetected = true;
            }
            else
            {
                this.version = version;
            }

            // InitializeComponent must come before InitializeClass, which writes to txtTitle, the
            // buttons and the current-value views that InitializeComponent creates.
            InitializeComponent();

            this.isAutoStop = isAutoStop;
            this.isSpecialAutoStart = isSpecialAutoStart;
            // Static player flag turned on while this window exists; btnClose_Click turns it off
            // again.
            WorkSapace_PlayerControl.FullFramePlay = true;

            InitializeClass(title, typeScreen);
        }

        /// <summary>
        /// Handler for BodyFile.SendNoBodyDetected, subscribed by the special auto-start. It
        /// unsubscribes itself first so it acts once. It then cancels any pending auto-stop timer,
        /// so the button is not pressed a second time, and stops view 2's recording.
        /// </summary>
        private void BodyFile_SendNoBodyDetected()
        {
            BodyFile.SendNoBodyDetected -= BodyFile_SendNoBodyDetected;
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
            // The record button toggles, so it is pressed only while view 2 is still recording.
            // Pressing it after recording has ended would start a new recording.
            if (WorkSpace.state_view2 == WorkSpace.State.RECORDING) //Auto Stop STEP 1!!!!
            {
                // The flag is raised before the press, in the same order AutomaticStop_Timer_Tick
                // uses.
                WorkSpace.StopRecord_CaseFlag = true;
                WorkSpace.workSpace_RecordControl2.btRecPress();
            }
        }

        /// <summary>
        /// Sets up the window for its mode. For playback it also runs the whole analysis
        /// synchronously: replay the file, show the results, write the result files and check the
        /// frame marks. Live windows start empty and are filled frame by frame.
        /// </summary>
        void InitializeClass(string title, byte typeScreen)
        {
            addFrameMark_All.sendActivated += new MarkButton.Activated(AddFrameMark_All_sendActivated);

            this.typeScreen = typeScreen;
            switch (typeScreen)
            {
                case 0:
                    // A live window is shrunk to zero size.
                    this.Height = 0;
                    this.Width = 0;

                    addFrameMark_All.Visibility = Visibility.Hidden;
                    txtTitle.Text = "LIVE " + title;

                    btnCSV.IsEnabled = false;
                    btnChart.IsEnabled = false;
                    // Live tracking goes to view 2 when a player 1 control exists, otherwise to
                    // view 1. UpdateInfo, Paint and btnReset_Click make the same choice.
                    if (WorkSpace.workSpace_playerControl1 != null)
                    {
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("SpineBase");
                    }
                    else
                    {
                        ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("SpineBase");
                    }
                    break;

                case 1:
                    txtTitle.Text = WorkSpace.playFileName1 + " " + title;
                    break;

                case 2:
                    txtTitle.Text = WorkSpace.playFileName2 + " " + title;
                    break;
            }
            windowsTitle = txtTitle.Text;

            viewCurrentLeft.Active = true;
            viewCurrentRight.Active = true;

            // The order of these four Adds defines the row indexes 0 to 3 used throughout the
            // class.
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("MeasureControl_Walking_Current").ToString() + "_" + Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString()));
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("MeasureControl_Walking_Current").ToString() + "_" + Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString()));
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + "_" + Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString()));
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + "_" + Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString()));

            if (typeScreen != 0)
            {
                // GetAllInfo must run first: it fills stepsHelper and sets openFileName and the
                // frame range, which WriteInfo_Thread and RecordMaxScore use.
                GetAllInfo();
                WriteInfo_Thread();
                RecordMaxScore(openFileName);

                // Turns the mark button on when every step frame is already marked on the player,
                // so the button's state matches the existing marks.
                if (FrameMark_Check())
                {
                    addFrameMark_All.Active = true;
                }

                isAnalized = true;
            }
            else
            {
                // During a course run, the close button is disabled for the live window.
                if (DRABEVEL.CourseResult.CourseExecuteHelper.courseExecuteActive)
                {
                    btnClose.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Adds or removes a player frame mark for each step frame when the mark button is toggled.
        /// Live windows have no player and ignore the toggle; playback uses player 1 or 2 according
        /// to typeScreen.
        /// </summary>
        private void AddFrameMark_All_sendActivated(bool active)
        {
            if (typeScreen == 0)
            {
                return;
            }

            WorkSapace_PlayerControl playerControl = typeScreen == 1 ? WorkSpace.workSpace_playerControl1 : WorkSpace.workSpace_playerControl2;
            if (active)
            {
                for (int i = 0; i < stepsHelper.Count; i++)
                {
                    playerControl.FrameMark_Add(stepsHelper.Get(i).numFrame);
                }
            }
            else
            {
                for (int i = 0; i < stepsHelper.Count; i++)
                {
                    playerControl.FrameMark_Delete(stepsHelper.Get(i).numFrame);
                }
            }
        }
        /// <summary>
        /// Returns true when every step's frame is in the player's mark list. It returns false in
        /// live mode or when the player returns no list, and true when there are no steps but the
        /// list exists.
        /// </summary>
        private bool FrameMark_Check()
        {
            if (typeScreen == 0)
            {
                return false;
            }
            WorkSapace_PlayerControl playerControl = typeScreen == 1 ? WorkSpace.workSpace_playerControl1 : WorkSpace.workSpace_playerControl2;
            List<long> list = playerControl.FrameMark_GetList();
            if (list == null)
            {
                return false;
            }

            for (int i = 0; i < stepsHelper.Count; i++)
            {
                if (!list.Exists(x => x == stepsHelper.Get(i).numFrame))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Makes the next UpdateInfo call run the calculation even if Paint has just cleared the
        /// flag.
        /// </summary>
        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        /// <summary>
        /// Call it to Update calculate for a live execution
        /// </summary>
        /// <param name="sphereList"></param>
        public void UpdateInfo(SpheresList sphereList)
        {
            // Live frames are calculated here only when updateInfo is set. In playback windows
            // this block does nothing but manage the flag, because their analysis ran at
            // construction.
            if (updateInfo)
            {
                if (typeScreen == 0)
                {
                    if (CalculateNewValuesV2(sphereList))
                    {
                        // While detection is still starting up, SpineBase tracking is re-added to
                        // the live view on every accepted frame.
                        if (initial < 3)
                        {
                            if (typeScreen == 1)
                            {
                                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("SpineBase");
                            }
                            else if (typeScreen == 2)
                            {
                                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("SpineBase");
                            }
                            else if (typeScreen == 0)
                            {
                                if (WorkSpace.workSpace_playerControl1 != null)
                                {
                                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("SpineBase");
                                }
                                else
                                {
                                    ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("SpineBase");
                                }
                            }
                        }

                        // Pushes this window's tracking values to the 3D body renderer.
                        OpenTK_Body.Charge_NewTrackingValues(typeScreen);
                    }
                    // The display is refreshed on every calculated frame, including rejected ones.
                    WriteInfo_Thread();
                }
            }
            else
            {
                // Skipped call: the next call will calculate again.
                updateInfo = true;
            }

            // Special auto-start. During a course or training run, when view 2 shows live video
            // and the body's SpineBase Z is at least 30, recording is started once.
            if (isSpecialAutoStart && typeScreen == 0)
            {
                if ((DRABEVEL.CourseResult.CourseExecuteHelper.courseExecuteActive || WorkSpace.trainingMode) &&
                WorkSpace.state_view2 == WorkSpace.State.LIVE && sphereList != null && sphereList.Count > 0 && sphereList.GetPositionSphere(0).Z >= 30)
                {
                    if (stopIfNoBodyDetected)
                    {
                        // Subscribing before pressing record means a later loss of the body stops
                        // this recording; the handler unsubscribes itself.
                        BodyFile.SendNoBodyDetected += BodyFile_SendNoBodyDetected;
                    }

                    // Cleared before the press, so following frames do not press the toggling
                    // record button a second time.
                    isSpecialAutoStart = false;
                    WorkSpace.workSpace_RecordControl2.btRecPress();
                }
            }

            // Auto-stop applies only to live windows during a course or training run, while view 2
            // is recording and isAutoStop is set. AutoStop limits it to one trigger.
            if (!AutoStop && typeScreen == 0)
            {
                if (DRABEVEL.CourseResult.CourseExecuteHelper.courseExecuteActive || WorkSpace.trainingMode)
                {
                    if (WorkSpace.state_view2 == WorkSpace.State.RECORDING && isAutoStop)
                    {
                        if (autoStopVersion == 1)
                        {
                            // Version 1 test: SpineBase Z is at or below 15 and joints 14 and 18
                            // are both not tracked.
                            if (sphereList.GetPositionSphere(0).Z <= 15 && sphereList.GetJointTrakingState(14) != SpheresList.Sphere.JointTrackingState.Tracking && sphereList.GetJointTrakingState(18) != SpheresList.Sphere.JointTrackingState.Tracking)
                            {
                                AutoStop = true;
                                // The timer is created through the main window's dispatcher. A
                                // DispatcherTimer ticks on the dispatcher of the thread that
                                // creates it, so its Tick runs on the UI thread whichever thread
                                // calls UpdateInfo.
                                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                                (
                                    delegate ()
                                    {
                                        // A timer that is already pending is left alone, so only
                                        // one stop is scheduled.
                                        if (automaticStop_Timer == null)
                                        {
                                            automaticStop_Timer = new DispatcherTimer(DispatcherPriority.Normal);
                                            // The 10 ms interval defers the button press to a
                                            // later dispatcher turn instead of pressing inside the
                                            // frame call.
                                            automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(10);
                                            automaticStop_Timer.Tick += AutomaticStop_Timer_Tick;
                                            automaticStop_Timer.Start();
                                        }
                                    }
                                ));
                            }
                        }
                        else
                        {
                            // Version 2 test: sphere 1's Z is at or below 10, with no
                            // tracking-state condition.
                            if (sphereList.GetPositionSphere(1).Z <= 10)
                            {
                                AutoStop = true;
                                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                                (
                                    delegate ()
                                    {
                                        if (automaticStop_Timer == null)
                                        {
                                            automaticStop_Timer = new DispatcherTimer(DispatcherPriority.Normal);
                                            automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(10);
                                            automaticStop_Timer.Tick += AutomaticStop_Timer_Tick;
                                            automaticStop_Timer.Start();
                                        }
                                    }
                                ));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called to draw each frame. A live window runs the same detection as UpdateInfo, then
        /// draws the steps and refreshes the text. A playback window only draws the steps found at
        /// construction. In both cases updateInfo is cleared, so the next UpdateInfo call skips.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            if (typeScreen == 0)
            {
                if (CalculateNewValuesV2(sphereList))
                {
                    if (initial < 3)
                    {
                        if (typeScreen == 1)
                        {
                            ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("SpineBase");
                        }
                        else if (typeScreen == 2)
                        {
                            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("SpineBase");
                        }
                        else if (typeScreen == 0)
                        {
                            if (WorkSpace.workSpace_playerControl1 != null)
                            {
                                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("SpineBase");
                            }
                            else
                            {
                                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("SpineBase");
                            }
                        }
                    }
                }

                // Draws the steps; the Active flags of the left and right current views choose
                // which sides appear.
                stepsHelper.Draw(viewCurrentLeft.Active, viewCurrentRight.Active);
                WriteInfo_Thread();
            }
            else
            {
                stepsHelper.Draw(viewCurrentLeft.Active, viewCurrentRight.Active);
            }

            updateInfo = false;
        }

        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }

        /// <summary>
        /// Returns the frame that CalculateNewValues stored for the given step index, or 0 when the
        /// index is past the end. The index must not be negative.
        /// </summary>
        public long GetFrame_StepStright(int index)
        {
            if (stepStright_List.Count > index)
            {
                return stepStright_List[index];
            }
            return 0;
        }

        /// <summary>
        /// Processes one skeleton frame for the step detector. It returns false when the frame is
        /// rejected for poor tracking and true otherwise, including during warm-up. A fall of 0.5
        /// in the ankle difference sets the RIGHT phase and a rise of 0.5 sets LEFT. On entering a
        /// phase, the step of that side is committed from its pending events and measured against
        /// the previous step, and the other foot's events start. Frame and time default to the
        /// player's position, or to 0 and the clock in live mode.
        /// </summary>
        internal bool CalculateNewValuesV2(SpheresList sphereList, long numFrame = -1, DateTime? timeFrame = null)
        {
            var frameTimeSpan = timeFrame == null ? GetTime() : timeFrame.Value;
            DateTime time = frameTimeSpan;
            long frame = numFrame <= -1 ? GetFrame() : numFrame;

            frameTime_CurrentControl = time;
            // The resolved frame is written back into the parameter, so every snapshot below uses
            // it.
            numFrame = frame;

            // Rejects the frame when both ankles are untracked, when either ankle is untracked
            // while SpineBase Z is below 15, or when the ankle and knee of the same side are both
            // untracked.
            if ((sphereList.GetJointTrakingState((int)JointType.AnkleRight) != SpheresList.Sphere.JointTrackingState.Tracking && sphereList.GetJointTrakingState((int)JointType.AnkleLeft) != SpheresList.Sphere.JointTrackingState.Tracking)
                || ((sphereList.GetJointTrakingState((int)JointType.AnkleRight) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.AnkleLeft) != SpheresList.Sphere.JointTrackingState.Tracking) &&
                    sphereList.GetPositionSphere(0).Z < 15) || ((sphereList.GetJointTrakingState((int)JointType.AnkleLeft) != SpheresList.Sphere.JointTrackingState.Tracking &&
                    sphereList.GetJointTrakingState((int)JointType.KneeLeft) != SpheresList.Sphere.JointTrackingState.Tracking) ||
                    (sphereList.GetJointTrakingState((int)JointType.AnkleRight) != SpheresList.Sphere.JointTrackingState.Tracking &&
                    sphereList.GetJointTrakingState((int)JointType.KneeRight) != SpheresList.Sphere.JointTrackingState.Tracking))
                )
            {
                return false;
            }

            //Basic parameters
            double dif = sphereList.GetPositionSphere((int)JointType.AnkleRight).Z - sphereList.GetPositionSphere((int)JointType.AnkleLeft).Z;
            // dif (right ankle Z minus left ankle Z) drives the whole detector. The SpineBase
            // Euler angles feed the spine extremes: element 1 goes to front/back and element 0 to
            // left/right.
            double[] thisEuler = sphereList.GetEulerAngle3(0, 20, 0, 0, 0, 0, true, true, true, true, false, false, false, false);
            // The first accepted frame seeds all four extremes, so later frames compare against
            // real values.
            if (initial < 1)
            {
                SpineBase_BackMax_Angle = thisEuler[1];
                SpineBase_BackMax_Frame = numFrame;

                SpineBase_FrontMax_Angle = thisEuler[1];
                SpineBase_FrontMax_Frame = numFrame;

                SpineBase_LeftMax_Angle = thisEuler[0];
                SpineBase_LeftMax_Frame = numFrame;

                SpineBase_RightMax_Angle = thisEuler[0];
                SpineBase_RightMax_Frame = numFrame;
            }
            else
            {
                if (SpineBase_BackMax_Angle > thisEuler[1])
                {
                    SpineBase_BackMax_Angle = thisEuler[1];
                    SpineBase_BackMax_Frame = numFrame;
                }

                if (SpineBase_FrontMax_Angle < thisEuler[1])
                {
                    SpineBase_FrontMax_Angle = thisEuler[1];
                    SpineBase_FrontMax_Frame = numFrame;
                }

                if (SpineBase_LeftMax_Angle > thisEuler[0])
                {
                    SpineBase_LeftMax_Angle = thisEuler[0];
                    SpineBase_LeftMax_Frame = numFrame;
                }
                if (SpineBase_RightMax_Angle < thisEuler[0])
                {
                    SpineBase_RightMax_Angle = thisEuler[0];
                    SpineBase_RightMax_Frame = numFrame;
                }
            }

            // First accepted frame: remember the starting SpineBase. If the ankles are within 0.4
            // of each other, treat the walk as starting from standing and open a HeelRise event
            // for both feet at this frame.
            if (initial < 1)
            {
                initial++;

                vector3_initialCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);

                if (dif < 0.4 && dif > -0.4) // If symultaneus (called mel_sym) coordenates
                {
                    initialFromStop = true;
                    //First Event will be a healRise NO A INITIAL CONTACT!!!!
                    oPicoInfo_R_HeelRise = new PicoInfo();
                    oPicoInfo_R_HeelRise.numFrame = numFrame;
                    oPicoInfo_R_HeelRise.time = frameTime_CurrentControl;
                    oPicoInfo_R_HeelRise.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                    oPicoInfo_R_HeelRise.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
                    oPicoInfo_R_HeelRise.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);
                    //First Event will be a healRise NO A INITIAL CONTACT!!!!
                    oPicoInfo_L_HeelRise = new PicoInfo();
                    oPicoInfo_L_HeelRise.numFrame = numFrame;
                    oPicoInfo_L_HeelRise.time = frameTime_CurrentControl;
                    oPicoInfo_L_HeelRise.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                    oPicoInfo_L_HeelRise.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
                    oPicoInfo_L_HeelRise.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);
                }
                // Starting reference for the rise/fall comparison once detection begins.
                difPiesAnterior = dif;
            }

            // Direction tracking. Example: a previous dif of 1.0 and a current 0.8 is a fall; with
            // no anchor, difFoot_CheckL becomes 0.8. When a later frame reaches 0.3 (0.8 − 0.5),
            // the phase turns RIGHT and difPiesMax restarts. Each fall clears the rise anchor and
            // each rise clears the fall anchor, so a change of direction measures from a fresh
            // starting value.
            if (initial > 1)
            {
                if (difPiesAnterior > dif)
                {
                    // No anchor is taken while already in a RIGHT phase. The test below then
                    // compares against 0, so a fall to -0.5 or lower reasserts RIGHT and restarts
                    // difPiesMax.
                    if (currentMove != SideType.RIGHT && difFoot_CheckL == 0)
                    {
                        difFoot_CheckL = dif;
                    }

                    if ((difFoot_CheckL - 0.5) >= dif)
                    {
                        currentMove = SideType.RIGHT;
                        // From a standing start, the first RIGHT phase allows a left step to be
                        // committed without a right step before it.
                        if (initialFromStop)
                        {
                            initialFromStop_L = true;
                        }
                        difPiesMax = -1000;
                    }
                    difFoot_CheckR = 0;
                }
                if (difPiesAnterior < dif)
                {
                    if (currentMove != SideType.LEFT && difFoot_CheckR == 0)
                    {
                        difFoot_CheckR = dif;
                    }

                    if (difFoot_CheckR + 0.5 <= dif)
                    {
                        currentMove = SideType.LEFT;
                        if (initialFromStop)
                        {
                            initialFromStop_R = true;
                        }
                        difPiesMin = 1000;
                    }
                    difFoot_CheckL = 0;
                }

                // Updated on every detecting frame, so direction is judged frame to frame.
                difPiesAnterior = dif;
            }
            else //Esto es para la inicilaización
            {
                // Warm-up: detection waits until SpineBase Z has moved more than 0.5 from its
                // first position, then initial becomes 2. Until then no step is looked for.
                if (Math.Abs(vector3_initialCoccyx.Z - sphereList.GetPositionSphere((int)JointType.SpineBase).Z) > 0.5)
                {
                    initial++;
                }
                return true;
            }

            //Step derecho TAMBION INCLUYE CASO En la posición Derecha, Es DECIR que el paso empieze con el fuso cuando
            //El paso izquierdo esta primero. Si es asi POSIBLEMANTE comenzeremos de Y pasos derechos. EJM:
            //Nota// '_' indica un paso izquierdo - '-' indica un paso derecho - 'X' indica que el paso se completo. De lo contrario
            // el último paso que indica el signo es el paso que esta en curso (STEP UP)
            //
            //|----/---|   - El último paso esta en curso y dado que es a la derecha, EL PRIMER PASO SERIA PASO INCOMPLETO!!!! (INIT CONTACT)
            //|---_/---|   - El último paso esta en curso y dado que es a la derecha, EL PRIMER PASO SERIA UN PASO INCOMPLETO y 1 completo!!!! (INIT CONTACT)
            //|----/_---|   - El último paso esta en curso y dado que es a la derecha, EL PRIMER PASO SERIA PASO INCOMPLETO!!!! (INIT CONTACT)
            //
            if (currentMove == SideType.RIGHT)
            {
                // RIGHT phase: commit a right step if one is due, open the left foot's events, and
                // keep the frame of largest dif as the right foot's initial contact. First,
                // remember the sign dif had when the phase began; zero counts as negative.
                if (startSign == 0)
                {
                    startSign = dif > 0 ? 1 : -1;
                }
                // With no steps yet and a positive start, the first left step is allowed without a
                // preceding right step.
                if (stepsHelper.Count == 0 && initialFromStop_R == false && startSign == 1)
                {
                    initialFromStop_L = true;
                }
                // A right step is due when the last step was left, or for the first right step
                // from standing. It is committed once, because the events it consumes are cleared,
                // and the next frame then sees a right step last.
                if ((stepsHelper.Count > 0 && stepsHelper.Get(stepsHelper.Count - 1).side == _3D_Steps.Side.LEFT) || initialFromStop_R)
                {
                    if (oPicoInfo_R_OppositeToeOff != null || oPicoInfo_R_HeelRise != null || oPicoInfo_R_InitialContact != null)
                    {
                        initialFromStop = false;
                        initialFromStop_R = false;
                        numRightStep++;

                        // The step takes its time and positions from HeelRise when present, else
                        // from OppositeToeOff, else from InitialContact.
                        PicoInfo responsale;
                        if (oPicoInfo_R_HeelRise != null)
                        {
                            responsale = oPicoInfo_R_HeelRise;
                        }
                        else if (oPicoInfo_R_OppositeToeOff != null)
                        {
                            responsale = oPicoInfo_R_OppositeToeOff;
                        }
                        else
                        {
                            responsale = oPicoInfo_R_InitialContact;
                        }

                        // The first step of a measurement has no previous step to measure against.
                        // Its current and average values are set to zero and no counter is
                        // increased.
                        if (stepsHelper.Count == 0)
                        {
                            listDataInfo[1].StrideLength = 0;
                            listDataInfo[1].Separation = 0;
                            listDataInfo[1].Speed = 0;

                            listDataInfo[3].StrideLength = 0;
                            listDataInfo[3].Separation = 0;
                            listDataInfo[3].Speed = 0;
                        }
                        else
                        {
                            // Stride is the previous step's Z minus this right ankle's Z;
                            // separation is this right ankle's X minus the previous step's X. Both
                            // are divided by 10 and shown in metres. Example: a previous Z of 30
                            // and a right Z of 24 give 0.60 m.
                            listDataInfo[1].StrideLength = (float)(stepsHelper.Get(stepsHelper.Count - 1).position.Z - responsale.positionR.Z) / 10;
                            listDataInfo[1].Separation = (float)(responsale.positionR.X - stepsHelper.Get(stepsHelper.Count - 1).position.X) / 10;

                            // Speed is the SpineBase travel between the two steps, divided by 10,
                            // over the minutes between their times. Example: a travel of 6 over
                            // 0.5 s gives 0.6 / (0.5/60) = 72 m/min. Equal times give an infinite
                            // value.
                            double speed_ = _3D_geometric.CheckDistant(stepsHelper.Get(stepsHelper.Count - 1).positionCoccyx, responsale.positionCoccyx) / 10;
                            listDataInfo[1].Speed = speed_ / (TimeSpan.FromTicks(responsale.time.Ticks) - TimeSpan.FromTicks(stepsHelper.Get(stepsHelper.Count - 1).time.Ticks)).TotalMinutes;


                            // Counters rise before the averages are taken, so the first measured
                            // right step's average equals its own values.
                            numRightStep_ToShow++;
                            numRightStep_Speed++;

                            rightStrideLengthSumaTotal += listDataInfo[1].StrideLength;
                            listDataInfo[3].StrideLength = rightStrideLengthSumaTotal / numRightStep_ToShow;
                            rightSeparationSumaTotal += listDataInfo[1].Separation;
                            listDataInfo[3].Separation = rightSeparationSumaTotal / numRightStep_ToShow;
                            rightSpeedSumaTotal += listDataInfo[1].Speed;
                            listDataInfo[3].Speed = rightSpeedSumaTotal / numRightStep_ToShow;
                        }

                        // The new step gets the current-right values, including zeros for a first
                        // step.
                        stepsHelper.Add(_3D_Steps.Side.RIGHT, responsale.time, responsale.positionR, listDataInfo[1].StrideLength, listDataInfo[1].Separation, listDataInfo[1].Speed, responsale.numFrame, responsale.positionCoccyx, responsale.spine_FrontAngle, responsale.spine_SideAngle);

                        // Each pending right event is attached to the step just added, at index
                        // Count - 1, and cleared so it cannot be used again.
                        if (oPicoInfo_R_InitialContact != null)
                        {
                            _3D_Steps.SubInfo sInit = new _3D_Steps.SubInfo();
                            sInit.time = oPicoInfo_R_InitialContact.time;
                            sInit.numFrame = oPicoInfo_R_InitialContact.numFrame;
                            sInit.position = oPicoInfo_R_InitialContact.positionL;
                            sInit.positionCoccyx = oPicoInfo_R_InitialContact.positionCoccyx;
                            sInit.spineBase_Front_Angle = oPicoInfo_R_InitialContact.spine_FrontAngle;
                            sInit.spineBase_Side_Angle = oPicoInfo_R_InitialContact.spine_SideAngle;

                            stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1, sInit);
                            oPicoInfo_R_InitialContact = null;
                        }

                        if (oPicoInfo_R_OppositeToeOff != null)
                        {
                            _3D_Steps.SubInfo sInit = new _3D_Steps.SubInfo();
                            sInit.time = oPicoInfo_R_OppositeToeOff.time;
                            sInit.numFrame = oPicoInfo_R_OppositeToeOff.numFrame;
                            sInit.position = oPicoInfo_R_OppositeToeOff.positionL;
                            sInit.positionCoccyx = oPicoInfo_R_OppositeToeOff.positionCoccyx;
                            sInit.spineBase_Front_Angle = oPicoInfo_R_OppositeToeOff.spine_FrontAngle;
                            sInit.spineBase_Side_Angle = oPicoInfo_R_OppositeToeOff.spine_SideAngle;

                            stepsHelper.Add_step_OppositeToeOff(stepsHelper.Count - 1, sInit);
                            oPicoInfo_R_OppositeToeOff = null;
                        }

                        if (oPicoInfo_R_HeelRise != null)
                        {
                            _3D_Steps.SubInfo sInit = new _3D_Steps.SubInfo();
                            sInit.time = oPicoInfo_R_HeelRise.time;
                            sInit.numFrame = oPicoInfo_R_HeelRise.numFrame;
                            sInit.position = oPicoInfo_R_HeelRise.positionL;
                            sInit.positionCoccyx = oPicoInfo_R_HeelRise.positionCoccyx;
                            sInit.spineBase_Front_Angle = oPicoInfo_R_HeelRise.spine_FrontAngle;
                            sInit.spineBase_Side_Angle = oPicoInfo_R_HeelRise.spine_SideAngle;

                            stepsHelper.Add_step_HeelRise(stepsHelper.Count - 1, sInit);
                            oPicoInfo_R_HeelRise = null;
                        }


                        // Committing a right step starts the left foot's OppositeToeOff at this
                        // frame.
                        oPicoInfo_L_OppositeToeOff = new PicoInfo();
                        oPicoInfo_L_OppositeToeOff.numFrame = numFrame;
                        oPicoInfo_L_OppositeToeOff.time = frameTime_CurrentControl;
                        oPicoInfo_L_OppositeToeOff.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                        oPicoInfo_L_OppositeToeOff.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
                        oPicoInfo_L_OppositeToeOff.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);

                    }
                }

                // If the phase began with a positive dif and dif has now gone negative, a left
                // HeelRise is recorded at the crossing frame and startSign is cleared for the next
                // phase.
                if (startSign == 1 && dif < 0)
                {
                    startSign = 0;

                    //First Event will be a healRise NO A INITIAL CONTACT!!!!
                    oPicoInfo_L_HeelRise = new PicoInfo();
                    oPicoInfo_L_HeelRise.numFrame = numFrame;
                    oPicoInfo_L_HeelRise.time = frameTime_CurrentControl;
                    oPicoInfo_L_HeelRise.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                    oPicoInfo_L_HeelRise.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
                    oPicoInfo_L_HeelRise.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);

                }

                // Each new maximum of dif in this phase moves the right InitialContact candidate
                // to the current frame, so the latest maximum is the one kept.
                if (difPiesMax < dif)
                {
                    difPiesMax = dif;
                    if (oPicoInfo_R_InitialContact == null)
                    {
                        oPicoInfo_R_InitialContact = new PicoInfo();
                    }

                    oPicoInfo_R_InitialContact.numFrame = numFrame;
                    oPicoInfo_R_InitialContact.time = frameTime_CurrentControl;
                    oPicoInfo_R_InitialContact.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                    oPicoInfo_R_InitialContact.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
                    oPicoInfo_R_InitialContact.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);
                }
            }

            //Step izquierdo TAMBION INCLUYE CASO En la posición IZQ, Es DECIR que el paso empieze con el fuso cuando
            //El paso derecho esta primero. Si es asi POSIBLEMANTE comenzeremos de Y pasos derechos. EJM:
            //Nota// '_' indica un paso izquierdo - '-' indica un paso derecho - 'X' indica que el paso se completo. De lo contrario
            // el último paso que indica el signo es el paso que esta en curso (STEP UP)
            //
            //|----\---|   - El último paso esta en curso y dado que es a la derecha, EL PRIMER PASO SERIA PASO INCOMPLETO!!!! (INIT CONTACT)
            //|---_\---|   - El último paso esta en curso y dado que es a la derecha, EL PRIMER PASO SERIA UN PASO INCOMPLETO y 1 completo!!!! (INIT CONTACT)
            //|----\_---|   - El último paso esta en curso y dado que es a la derecha, EL PRIMER PASO SERIA PASO INCOMPLETO!!!! (INIT CONTACT)
            //
            if (currentMove == SideType.LEFT)
            {
                // LEFT phase, mirroring the RIGHT branch with the sides swapped; the start sign is
                // taken the same way.
                if (startSign == 0)
                {
                    startSign = dif > 0 ? 1 : -1;
                }
                // With no steps yet and a start at zero or below, the first right step is allowed
                // without a preceding left step.
                if (stepsHelper.Count == 0 && initialFromStop_L == false && startSign == -1)
                {
                    initialFromStop_R = true;
                }
                // A left step is due when the last step was right, or for the first left step from
                // standing.
                if ((stepsHelper.Count > 0 && stepsHelper.Get(stepsHelper.Count - 1).side == _3D_Steps.Side.RIGHT) || initialFromStop_L)
                {
                    if (oPicoInfo_L_OppositeToeOff != null || oPicoInfo_L_HeelRise != null || oPicoInfo_L_InitialContact != null)
                    {
                        initialFromStop = false;
                        initialFromStop_L = false;
                        numLeftStep++;

                        PicoInfo responsale;
                        if (oPicoInfo_L_HeelRise != null)
                        {
                            responsale = oPicoInfo_L_HeelRise;
                        }
                        else if (oPicoInfo_L_OppositeToeOff != null)
                        {
                            responsale = oPicoInfo_L_OppositeToeOff;
                        }
                        else
                        {
                            responsale = oPicoInfo_L_InitialContact;
                        }

                        // A first step gets zeros, as in the RIGHT branch.
                        if (stepsHelper.Count == 0)
                        {
                            listDataInfo[0].StrideLength = 0;
                            listDataInfo[0].Separation = 0;
                            listDataInfo[0].Speed = 0;

                            listDataInfo[2].StrideLength = 0;
                            listDataInfo[2].Separation = 0;
                            listDataInfo[2].Speed = 0;
                        }
                        else
                        {
                            // Left separation is the previous step's X minus this left ankle's X,
                            // the reverse order of the right side. Example: a previous X of 2 and
                            // a left X of -1 give 0.30 m.
                            listDataInfo[0].StrideLength = (float)(stepsHelper.Get(stepsHelper.Count - 1).position.Z - responsale.positionL.Z) / 10;
                            listDataInfo[0].Separation = (float)(stepsHelper.Get(stepsHelper.Count - 1).position.X - responsale.positionL.X) / 10;

                            // Speed is derived as for right steps, from SpineBase travel and time.
                            double speed_ = _3D_geometric.CheckDistant(stepsHelper.Get(stepsHelper.Count - 1).positionCoccyx, responsale.positionCoccyx) / 10;
                            listDataInfo[0].Speed = speed_ / (TimeSpan.FromTicks(responsale.time.Ticks) - TimeSpan.FromTicks(stepsHelper.Get(stepsHelper.Count - 1).time.Ticks)).TotalMinutes;

                            numLeftStep_Speed++;
                            numLeftStep_ToShow++;

                            leftStrideLengthSumaTotal += listDataInfo[0].StrideLength;
                            listDataInfo[2].StrideLength = leftStrideLengthSumaTotal / numLeftStep_ToShow;
                            leftSeparationSumaTotal += listDataInfo[0].Separation;
                            listDataInfo[2].Separation = leftSeparationSumaTotal / numLeftStep_ToShow;
                            leftSpeedSumaTotal += listDataInfo[0].Speed;
                            listDataInfo[2].Speed = leftSpeedSumaTotal / numLeftStep_ToShow;
                        }

                        // The new step gets the current-left values.
                        stepsHelper.Add(_3D_Steps.Side.LEFT, responsale.time, responsale.positionL, listDataInfo[0].StrideLength, listDataInfo[0].Separation, listDataInfo[0].Speed, responsale.numFrame, responsale.positionCoccyx, responsale.spine_FrontAngle, responsale.spine_SideAngle);

                        // Attach and clear the pending left events, as for the right side.
                        if (oPicoInfo_L_InitialContact != null)
                        {
                            _3D_Steps.SubInfo sInit = new _3D_Steps.SubInfo();
                            sInit.time = oPicoInfo_L_InitialContact.time;
                            sInit.numFrame = oPicoInfo_L_InitialContact.numFrame;
                            sInit.position = oPicoInfo_L_InitialContact.positionL;
                            sInit.positionCoccyx = oPicoInfo_L_InitialContact.positionCoccyx;
                            sInit.spineBase_Front_Angle = oPicoInfo_L_InitialContact.spine_FrontAngle;
                            sInit.spineBase_Side_Angle = oPicoInfo_L_InitialContact.spine_SideAngle;

                            stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1, sInit);
                            oPicoInfo_L_InitialContact = null;
                        }

                        if (oPicoInfo_L_OppositeToeOff != null)
                        {
                            _3D_Steps.SubInfo sInit = new _3D_Steps.SubInfo();
                            sInit.time = oPicoInfo_L_OppositeToeOff.time;
                            sInit.numFrame = oPicoInfo_L_OppositeToeOff.numFrame;
                            sInit.position = oPicoInfo_L_OppositeToeOff.positionL;
                            sInit.positionCoccyx = oPicoInfo_L_OppositeToeOff.positionCoccyx;
                            sInit.spineBase_Front_Angle = oPicoInfo_L_OppositeToeOff.spine_FrontAngle;
                            sInit.spineBase_Side_Angle = oPicoInfo_L_OppositeToeOff.spine_SideAngle;

                            stepsHelper.Add_step_OppositeToeOff(stepsHelper.Count - 1, sInit);
                            oPicoInfo_L_OppositeToeOff = null;
                        }

                        if (oPicoInfo_L_HeelRise != null)
                        {
                            _3D_Steps.SubInfo sInit = new _3D_Steps.SubInfo();
                            sInit.time = oPicoInfo_L_HeelRise.time;
                            sInit.numFrame = oPicoInfo_L_HeelRise.numFrame;
                            sInit.position = oPicoInfo_L_HeelRise.positionL;
                            sInit.positionCoccyx = oPicoInfo_L_HeelRise.positionCoccyx;
                            sInit.spineBase_Front_Angle = oPicoInfo_L_HeelRise.spine_FrontAngle;
                            sInit.spineBase_Side_Angle = oPicoInfo_L_HeelRise.spine_SideAngle;

                            stepsHelper.Add_step_HeelRise(stepsHelper.Count - 1, sInit);
                            oPicoInfo_L_HeelRise = null;
                        }

                        // Committing a left step starts the right foot's OppositeToeOff at this
                        // frame.
                        oPicoInfo_R_OppositeToeOff = new PicoInfo();
                        oPicoInfo_R_OppositeToeOff.numFrame = numFrame;
                        oPicoInfo_R_OppositeToeOff.time = frameTime_CurrentControl;
                        oPicoInfo_R_OppositeToeOff.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                        oPicoInfo_R_OppositeToeOff.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
                        oPicoInfo_R_OppositeToeOff.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);

                    }
                }

                // If the phase began at or below zero and dif is now positive, a right HeelRise is
                // recorded and startSign is cleared.
                if (startSign == -1 && dif > 0)
                {
                    startSign = 0;

                    //First Event will be a healRise NO A INITIAL CONTACT!!!!
                    oPicoInfo_R_HeelRise = new PicoInfo();
                    oPicoInfo_R_HeelRise.numFrame = numFrame;
                    oPicoInfo_R_HeelRise.time = frameTime_CurrentControl;
                    oPicoInfo_R_HeelRise.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                    oPicoInfo_R_HeelRise.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
                    oPicoInfo_R_HeelRise.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);

                }

                // New maxima of dif move the left InitialContact candidate; difPiesMax is reset
                // only when a RIGHT phase starts.
                if (difPiesMax < dif)
                {
                    difPiesMax = dif;
                    if (oPicoInfo_L_InitialContact == null)
                    {
                        oPicoInfo_L_InitialContact = new PicoInfo();
                    }

                    oPicoInfo_L_InitialContact.numFrame = numFrame;
                    oPicoInfo_L_InitialContact.time = frameTime_CurrentControl;
                    oPicoInfo_L_InitialContact.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                    oPicoInfo_L_InitialContact.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
                    oPicoInfo_L_InitialContact.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);
                }
            }

            return true;
        }

        /// <summary>
        /// Called after a replay ends to commit the step that was still pending. If the last step
        /// was left and a right HeelRise or OppositeToeOff exists, a right step is added with the
        /// same measurements as in CalculateNewValuesV2; InitialContact alone is not enough. The
        /// left block then runs on the updated list, so a left step can follow if left events are
        /// still pending. With no steps, nothing is added.
        /// </summary>
        void RegisterLastStep()
        {
            if (stepsHelper.Count > 0 && stepsHelper.Get(stepsHelper.Count - 1).side == _3D_Steps.Side.LEFT)
            {
                if (oPicoInfo_R_OppositeToeOff != null || oPicoInfo_R_HeelRise != null)
                {
                    PicoInfo responsale;
                    if (oPicoInfo_R_HeelRise != null)
                    {
                        responsale = oPicoInfo_R_HeelRise;
                    }
                    else
                    {
                        responsale = oPicoInfo_R_OppositeToeOff;
                    }

                    {
                        // No first-step zeroing is needed here, because the check above guarantees
                        // a previous step.
                        listDataInfo[1].StrideLength = (float)(stepsHelper.Get(stepsHelper.Count - 1).position.Z - responsale.positionR.Z) / 10;
                        listDataInfo[1].Separation = (float)(responsale.positionR.X - stepsHelper.Get(stepsHelper.Count - 1).position.X) / 10;

                        double speed_ = _3D_geometric.CheckDistant(stepsHelper.Get(stepsHelper.Count - 1).positionCoccyx, responsale.positionCoccyx) / 10;
                        listDataInfo[1].Speed = speed_ / (TimeSpan.FromTicks(responsale.time.Ticks) - TimeSpan.FromTicks(stepsHelper.Get(stepsHelper.Count - 1).time.Ticks)).TotalMinutes;


                        numRightStep_ToShow++;
                        numRightStep_Speed++;

                        rightStrideLengthSumaTotal += listDataInfo[1].StrideLength;
                        listDataInfo[3].StrideLength = rightStrideLengthSumaTotal / numRightStep_ToShow;
                        rightSeparationSumaTotal += listDataInfo[1].Separation;
                        listDataInfo[3].Separation = rightSeparationSumaTotal / numRightStep_ToShow;
                        rightSpeedSumaTotal += listDataInfo[1].Speed;
                        listDataInfo[3].Speed = rightSpeedSumaTotal / numRightStep_ToShow;
                    }

                    stepsHelper.Add(_3D_Steps.Side.RIGHT, responsale.time, responsale.positionR, listDataInfo[1].StrideLength, listDataInfo[1].Separation, listDataInfo[1].Speed, responsale.numFrame, responsale.positionCoccyx, responsale.spine_FrontAngle, responsale.spine_SideAngle);

                    if (oPicoInfo_R_InitialContact != null)
                    {
                        _3D_Steps.SubInfo sInit = new _3D_Steps.SubInfo();
                        sInit.time = oPicoInfo_R_InitialContact.time;
                        sInit.numFrame = oPicoInfo_R_InitialContact.numFrame;
                        sInit.position = oPicoInfo_R_InitialContact.positionL;
                        sInit.positionCoccyx = oPicoInfo_R_InitialContact.positionCoccyx;
                        sInit.spineBase_Front_Angle = oPicoInfo_R_InitialContact.spine_FrontAngle;
                        sInit.spineBase_Side_Angle = oPicoInfo_R_InitialContact.spine_SideAngle;

                        stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1, sInit);
                        oPicoInfo_R_InitialContact = null;
                    }

                    if (oPicoInfo_R_OppositeToeOff != null)
                    {
                        _3D_Steps.SubInfo sInit = new _3D_Steps.SubInfo();
                        sInit.time = oPicoInfo_R_OppositeToeOff.time;
                        sInit.numFrame = oPicoInfo_R_OppositeToeOff.numFrame;
                        sInit.position = oPicoInfo_R_OppositeToeOff.positionL;
                        sInit.positionCoccyx = oPicoInfo_R_OppositeToeOff.positionCoccyx;
                        sInit.spineBase_Front_Angle = oPicoInfo_R_OppositeToeOff.spine_FrontAngle;
                        sInit.spineBase_Side_Angle = oPicoInfo_R_OppositeToeOff.spine_SideAngle;

                        stepsHelper.Add_step_OppositeToeOff(stepsHelper.Count - 1, sInit);
                        oPicoInfo_R_OppositeToeOff = null;
                    }

                    if (oPicoInfo_R_HeelRise != null)
                    {
                        _3D_Steps.SubInfo sInit = new _3D_Steps.SubInfo();
                        sInit.time = oPicoInfo_R_HeelRise.time;
                        sInit.numFrame = oPicoInfo_R_HeelRise.numFrame;
                        sInit.position = oPicoInfo_R_HeelRise.positionL;
                        sInit.positionCoccyx = oPicoInfo_R_HeelRise.positionCoccyx;
                        sInit.spineBase_Front_Angle = oPicoInfo_R_HeelRise.spine_FrontAngle;
                        sInit.spineBase_Side_Angle = oPicoInfo_R_HeelRise.spine_SideAngle;

                        stepsHelper.Add_step_HeelRise(stepsHelper.Count - 1, sInit);
                        oPicoInfo_R_HeelRise = null;
                    }
                }
            }

            // Runs after the right block, so it sees a right step that block may have just added.
            if (stepsHelper.Count > 0 && stepsHelper.Get(stepsHelper.Count - 1).side == _3D_Steps.Side.RIGHT)
            {
                if (oPicoInfo_L_OppositeToeOff != null || oPicoInfo_L_HeelRise != null)
                {
                    PicoInfo responsale;
                    if (oPicoInfo_L_HeelRise != null)
                    {
                        responsale = oPicoInfo_L_HeelRise;
                    }
                    else
                    {
                        responsale = oPicoInfo_L_OppositeToeOff;
                    }

                    {
                        // Same left measurements as in CalculateNewValuesV2.
                        listDataInfo[0].StrideLength = (float)(stepsHelper.Get(stepsHelper.Count - 1).position.Z - responsale.positionL.Z) / 10;
                        listDataInfo[0].Separation = (float)(stepsHelper.Get(stepsHelper.Count - 1).position.X - responsale.positionL.X) / 10;

                        double speed_ = _3D_geometric.CheckDistant(stepsHelper.Get(stepsHelper.Count - 1).positionCoccyx, responsale.positionCoccyx) / 10;
                        listDataInfo[0].Speed = speed_ / (TimeSpan.FromTicks(responsale.time.Ticks) - TimeSpan.FromTicks(stepsHelper.Get(stepsHelper.Count - 1).time.Ticks)).TotalMinutes;

                        numLeftStep_Speed++;
                        numLeftStep_ToShow++;

                        leftStrideLengthSumaTotal += listDataInfo[0].StrideLength;
                        listDataInfo[2].StrideLength = leftStrideLengthSumaTotal / numLeftStep_ToShow;
                        leftSeparationSumaTotal += listDataInfo[0].Separation;
                        listDataInfo[2].Separation = leftSeparationSumaTotal / numLeftStep_ToShow;
                        leftSpeedSumaTotal += listDataInfo[0].Speed;
                        listDataInfo[2].Speed = leftSpeedSumaTotal / numLeftStep_ToShow;
                    }

                    stepsHelper.Add(_3D_Steps.Side.LEFT, responsale.time, responsale.positionL, listDataInfo[0].StrideLength, listDataInfo[0].Separation, listDataInfo[0].Speed, responsale.numFrame, responsale.positionCoccyx, responsale.spine_FrontAngle, responsale.spine_SideAngle);

                    if (oPicoInfo_L_InitialContact != null)
                    {
                        _3D_Steps.SubInfo sInit = new _3D_Steps.SubInfo();
                        sInit.time = oPicoInfo_L_InitialContact.time;
                        sInit.numFrame = oPicoInfo_L_InitialContact.numFrame;
                        sInit.position = oPicoInfo_L_InitialContact.positionL;
                        sInit.positionCoccyx = oPicoInfo_L_InitialContact.positionCoccyx;
                        sInit.spineBase_Front_Angle = oPicoInfo_L_InitialContact.spine_FrontAngle;
                        sInit.spineBase_Side_Angle = oPicoInfo_L_InitialContact.spine_SideAngle;

                        stepsHelper.Add_step_InitialContact(stepsHelper.Count - 1, sInit);
                        oPicoInfo_L_InitialContact = null;
                    }

                    if (oPicoInfo_L_OppositeToeOff != null)
                    {
                        _3D_Steps.SubInfo sInit = new _3D_Steps.SubInfo();
                        sInit.time = oPicoInfo_L_OppositeToeOff.time;
                        sInit.numFrame = oPicoInfo_L_OppositeToeOff.numFrame;
                        sInit.position = oPicoInfo_L_OppositeToeOff.positionL;
                        sInit.positionCoccyx = oPicoInfo_L_OppositeToeOff.positionCoccyx;
                        sInit.spineBase_Front_Angle = oPicoInfo_L_OppositeToeOff.spine_FrontAngle;
                        sInit.spineBase_Side_Angle = oPicoInfo_L_OppositeToeOff.spine_SideAngle;

                        stepsHelper.Add_step_OppositeToeOff(stepsHelper.Count - 1, sInit);
                        oPicoInfo_L_OppositeToeOff = null;
                    }

                    if (oPicoInfo_L_HeelRise != null)
                    {
                        _3D_Steps.SubInfo sInit = new _3D_Steps.SubInfo();
                        sInit.time = oPicoInfo_L_HeelRise.time;
                        sInit.numFrame = oPicoInfo_L_HeelRise.numFrame;
                        sInit.position = oPicoInfo_L_HeelRise.positionL;
                        sInit.positionCoccyx = oPicoInfo_L_HeelRise.positionCoccyx;
                        sInit.spineBase_Front_Angle = oPicoInfo_L_HeelRise.spine_FrontAngle;
                        sInit.spineBase_Side_Angle = oPicoInfo_L_HeelRise.spine_SideAngle;

                        stepsHelper.Add_step_HeelRise(stepsHelper.Count - 1, sInit);
                        oPicoInfo_L_HeelRise = null;
                    }
                }

            }
        }

        /// <summary>
        /// Alternative peak-based detector. After a first frame and a 0.5 change in the depth
        /// difference, it tracks the largest and smallest difference in picoMax and picoMin. When
        /// the difference drops 2 below its maximum, or rises 2 above its minimum, it commits a
        /// left or right step from the peak snapshot; versions 2 and 3 add knee-order conditions.
        /// Strides are measured between the registered max and min snapshots. Returns false for
        /// rejected frames.
        /// </summary>
        internal bool CalculateNewValues(SpheresList sphereList, long numFrame = -1, DateTime? timeFrame = null)
        {
            var frameTimeSpan = timeFrame == null ? GetTime() : timeFrame.Value;
            DateTime time = frameTimeSpan;
            long frame = numFrame <= -1 ? GetFrame() : numFrame;

            // Counted before any rejection test.
            numTimes++;
            frameTime_CurrentControl = time;
            numFrame = frame;

            // When lessThan4m is set, frames with SpineBase Z above 40 are rejected.
            if (lessThan4m && sphereList.GetPositionSphere(0).Z > 40)
            {
                return false;
            }

            // Same tracking rejection as in CalculateNewValuesV2.
            if ((sphereList.GetJointTrakingState((int)JointType.AnkleRight) != SpheresList.Sphere.JointTrackingState.Tracking && sphereList.GetJointTrakingState((int)JointType.AnkleLeft) != SpheresList.Sphere.JointTrackingState.Tracking)
                || ((sphereList.GetJointTrakingState((int)JointType.AnkleRight) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.AnkleLeft) != SpheresList.Sphere.JointTrackingState.Tracking) &&
                    sphereList.GetPositionSphere(0).Z < 15) || ((sphereList.GetJointTrakingState((int)JointType.AnkleLeft) != SpheresList.Sphere.JointTrackingState.Tracking &&
                    sphereList.GetJointTrakingState((int)JointType.KneeLeft) != SpheresList.Sphere.JointTrackingState.Tracking) ||
                    (sphereList.GetJointTrakingState((int)JointType.AnkleRight) != SpheresList.Sphere.JointTrackingState.Tracking &&
                    sphereList.GetJointTrakingState((int)JointType.KneeRight) != SpheresList.Sphere.JointTrackingState.Tracking))
                )
            {
                return false;
            }

            //Basic parameters
            double dif = sphereList.GetPositionSphere((int)JointType.AnkleRight).Z - sphereList.GetPositionSphere((int)JointType.AnkleLeft).Z;
            double[] thisEuler = sphereList.GetEulerAngle3(0, 20, 0, 0, 0, 0, true, true, true, true, false, false, false, false);
            if (initial < 1)
            {
                SpineBase_BackMax_Angle = thisEuler[1];
                SpineBase_BackMax_Frame = numFrame;

                SpineBase_FrontMax_Angle = thisEuler[1];
                SpineBase_FrontMax_Frame = numFrame;

                SpineBase_LeftMax_Angle = thisEuler[0];
                SpineBase_LeftMax_Frame = numFrame;
                
                SpineBase_RightMax_Angle = thisEuler[0];
                SpineBase_RightMax_Frame = numFrame;
            }
            else
            {
                if (SpineBase_BackMax_Angle > thisEuler[1])
                {
                    SpineBase_BackMax_Angle = thisEuler[1];
                    SpineBase_BackMax_Frame = numFrame;
                }

                if (SpineBase_FrontMax_Angle < thisEuler[1])
                {
                    SpineBase_FrontMax_Angle = thisEuler[1];
                    SpineBase_FrontMax_Frame = numFrame;
                }

                if (SpineBase_LeftMax_Angle > thisEuler[0])
                {
                    SpineBase_LeftMax_Angle = thisEuler[0];
                    SpineBase_LeftMax_Frame = numFrame;
                }
                if (SpineBase_RightMax_Angle < thisEuler[0])
                {
                    SpineBase_RightMax_Angle = thisEuler[0];
                    SpineBase_RightMax_Frame = numFrame;
                }
            }

            // First accepted frame: store the starting difference. With the ankles within 0.1,
            // treat it as a standing start and seed both peak snapshots with this frame.
            if (initial < 1)
            {
                difPiesAnterior = dif;
                initial++;

                if (dif < 0.1 && dif > -0.1) // If symultaneus (called mel_sym) coordenates
                {
                    initialFromStop = true;
                    picoMax.numFrame = numFrame;
                    picoMax.time = frameTime_CurrentControl;
                    picoMax.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                    picoMax.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
                    picoMax.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);
                    // The try blocks ignore an angle array that is too short and keep the previous
                    // angle values.
                    try
                    {
                        picoMax.spine_FrontAngle = thisEuler[0];
                        picoMax.spine_SideAngle = thisEuler[1];
                    }
                    catch { }

                    picoMin.numFrame = numFrame;
                    picoMin.time = frameTime_CurrentControl;
                    picoMin.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                    picoMin.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
                    picoMin.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);
                    try
                    {
                        picoMin.spine_FrontAngle = thisEuler[0];
                        picoMin.spine_SideAngle = thisEuler[1];
                    }
                    catch { }
                }
                return true;
            }

            // Second phase: wait until the difference moves 0.5 from the first frame's value. A
            // rise sets LEFT and, from standing, commits a right step; a fall sets RIGHT and
            // commits a left step. difPiesAnterior is not updated here, so the change is measured
            // from the first frame.
            if (initial < 2)
            {
                if (dif > difPiesAnterior + 0.5)
                {
                    currentMove = SideType.LEFT;

                    initial++;

                    if (initialFromStop)
                    {
                        numRightStep++;

                        numStep++;

                        picoMin_Registred.Set(picoMin);
                        // A non-zero left Z in picoMax_Registred marks that a left peak has been
                        // registered before; otherwise the right step is measured within its own
                        // snapshot.
                        if (picoMax_Registred.positionL.Z != 0)
                        {
                            // Example: a registered left Z of 30 and a right Z of 24 give a stride
                            // of 0.60 m.
                            listDataInfo[1].StrideLength = (float)(picoMax_Registred.positionL.Z - picoMin_Registred.positionR.Z) / 10;
                            listDataInfo[1].Separation = (float)(picoMin_Registred.positionR.X - picoMax_Registred.positionL.X) / 10;
                        }
                        else
                        {
                            listDataInfo[1].StrideLength = (float)(picoMin_Registred.positionL.Z - picoMin_Registred.positionR.Z) / 10;
                            listDataInfo[1].Separation = (float)(picoMin_Registred.positionR.X - picoMin_Registred.positionL.X) / 10;
                        }

                        // This Add overload takes no SpineBase position.
                        stepsHelper.Add(_3D_Steps.Side.RIGHT, picoMin_Registred.time, picoMin_Registred.positionR, listDataInfo[1].StrideLength, listDataInfo[1].Separation, listDataInfo[1].Speed, picoMin_Registred.numFrame, picoMin_Registred.spine_FrontAngle, picoMin_Registred.spine_SideAngle);

                        // Steps committed from standing store frame 0 in stepStright_List.
                        stepStright_List.Add(0);
                        firstInitialFromStop = true;

                        // Keeps the largest head-over-ankle height for the stepping foot, scaled
                        // by 10.
                        if (((sphereList.GetPositionSphere((int)JointType.Head).Y - sphereList.GetPositionSphere((int)JointType.AnkleRight).Y) * 10) > ankleBaseToHead_cm)
                        {
                            ankleBaseToHead_cm = (sphereList.GetPositionSphere((int)JointType.Head).Y - sphereList.GetPositionSphere((int)JointType.AnkleRight).Y) * 10;
                        }
                    }
                }
                else if (dif < difPiesAnterior - 0.5)
                {
                    currentMove = SideType.RIGHT;

                    initial++;

                    if (initialFromStop)
                    {
                        numLeftStep++;

                        numStep++;

                        // The maximum snapshot becomes the registered left step.
                        picoMax_Registred.Set(picoMax);
                        if (picoMin_Registred.positionR.Z != 0)
                        {
                            // The left stride is measured from the registered right step when one
                            // exists, otherwise within the snapshot.
                            listDataInfo[0].StrideLength = (float)(picoMin_Registred.positionR.Z - picoMax_Registred.positionL.Z) / 10;
                            listDataInfo[0].Separation = (float)(picoMin_Registred.positionR.X - picoMax_Registred.positionL.X) / 10;
                        }
                        else
                        {
                            listDataInfo[0].StrideLength = (float)(picoMax_Registred.positionR.Z - picoMax_Registred.positionL.Z) / 10;
                            listDataInfo[0].Separation = (float)(picoMax_Registred.positionR.X - picoMax_Registred.positionL.X) / 10;
                        }

                        // The left step is added at the left ankle of the maximum snapshot.
                        stepsHelper.Add(_3D_Steps.Side.LEFT, picoMax_Registred.time, picoMax_Registred.positionL, listDataInfo[0].StrideLength, listDataInfo[0].Separation, listDataInfo[0].Speed, picoMax_Registred.numFrame, picoMax_Registred.spine_FrontAngle, picoMax_Registred.spine_SideAngle);

                        stepStright_List.Add(0);
                        firstInitialFromStop = true;

                        if (((sphereList.GetPositionSphere((int)JointType.Head).Y - sphereList.GetPositionSphere((int)JointType.AnkleLeft).Y) * 10) > ankleBaseToHead_cm)
                        {
                            ankleBaseToHead_cm = (sphereList.GetPositionSphere((int)JointType.Head).Y - sphereList.GetPositionSphere((int)JointType.AnkleLeft).Y) * 10;
                        }
                    }
                }
                else if (
                        initialFromStop &&
                       (dif < 0.1 && dif > -0.1))
                {
                    // While the ankles stay level from a standing start, both snapshots follow the
                    // latest level frame, so the first step uses the last frame before movement.
                    picoMax.numFrame = numFrame;
                    picoMax.time = frameTime_CurrentControl;
                    picoMax.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                    picoMax.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
                    picoMax.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);
                    try
                    {
                        picoMax.spine_FrontAngle = thisEuler[0];
                        picoMax.spine_SideAngle = thisEuler[1];
                    }
                    catch
                    {

                    }

                    picoMin.numFrame = numFrame;
                    picoMin.time = frameTime_CurrentControl;
                    picoMin.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                    picoMin.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
                    picoMin.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);
                    try
                    {
                        picoMin.spine_FrontAngle = thisEuler[0];
                        picoMin.spine_SideAngle = thisEuler[1];
                    }
                    catch
                    {

                    }
                }
            }

            // Detection phase: peak tracking first, then the direction tests that commit steps.
            if (initial >= 2)
            {
                // DIFERENCIA MAYOR
                if (difPiesMax < dif) //All types of measuring
                {
                    {
                        // A new maximum of the difference moves picoMax to this frame.
                        difPiesMax = dif;
                    }
                    // Version 3 keeps picoMax's frame, time, SpineBase and angles and updates only
                    // the ankle positions; its frame is set by the direction tests below.
                    if (version != 3)
                    {
                        picoMax.numFrame = numFrame;
                        picoMax.time = frameTime_CurrentControl;
                        picoMax.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);
                        try
                        {
                            picoMax.spine_FrontAngle = thisEuler[0];
                            picoMax.spine_SideAngle = thisEuler[1];
                        }
                        catch { }
                    }

                    // stepStright keeps the frame of the latest peak update, which is stored with
                    // the next committed step.
                    stepStright = numFrame;

                    picoMax.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                    picoMax.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
                }
                else if ((version == 1 && difPiesMax < (dif + 2) && picoMax.positionL.Z > sphereList.GetPositionSphere((int)JointType.AnkleLeft).Z) //CONDICION 1
                         || ((version == 2 || version == 3) && sphereList.GetPositionSphere((int)JointType.KneeLeft).Z <= sphereList.GetPositionSphere((int)JointType.KneeRight).Z))//CONDICION 2
                {
                    // Not a new maximum but still close to the peak. Version 1 accepts a value
                    // within 2 of the maximum when the left ankle's Z is below the stored one;
                    // versions 2 and 3 accept any frame where the left knee's Z is not above the
                    // right knee's. The snapshot moves to this frame.
                    if (version != 3)
                    {
                        picoMax.numFrame = numFrame;
                        picoMax.time = frameTime_CurrentControl;
                        picoMax.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);
                        try
                        {
                            picoMax.spine_FrontAngle = thisEuler[0];
                            picoMax.spine_SideAngle = thisEuler[1];
                        }
                        catch { }
                    }
                    picoMax.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                    picoMax.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);

                    stepStright = numFrame;
                }

                // DIFERENCIA MENOR
                if (difPiesMin > dif) //All types of measuring
                {
                    {
                        // Minimum tracking mirrors the maximum, using the right ankle and knee.
                        difPiesMin = dif;
                    }
                    if (version != 3)
                    {
                        picoMin.numFrame = numFrame;
                        picoMin.time = frameTime_CurrentControl;
                        picoMin.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);
                        try
                        {
                            picoMin.spine_FrontAngle = thisEuler[0];
                            picoMin.spine_SideAngle = thisEuler[1];
                        }
                        catch { }
                    }
                    stepStright = numFrame;

                    picoMin.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                    picoMin.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);
                }
                else if ((version == 1 && difPiesMin > (dif - 2) && picoMin.positionR.Z > sphereList.GetPositionSphere((int)JointType.AnkleRight).Z) //CONDICION 1
                         || ((version == 2 || version == 3) && sphereList.GetPositionSphere((int)JointType.KneeRight).Z <= sphereList.GetPositionSphere((int)JointType.KneeLeft).Z)) //CONDICION 2
                {
                    // Version 1 accepts a value within 2 of the minimum when the right ankle's Z
                    // is below the stored one; versions 2 and 3 accept any frame where the right
                    // knee's Z is not above the left knee's.
                    if (version != 3)
                    {
                        picoMin.numFrame = numFrame;
                        picoMin.time = frameTime_CurrentControl;
                        picoMin.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);
                        try
                        {
                            picoMin.spine_FrontAngle = thisEuler[0];
                            picoMin.spine_SideAngle = thisEuler[1];
                        }
                        catch { }
                    }
                    picoMin.positionR = sphereList.GetPositionSphere((int)JointType.AnkleRight);
                    picoMin.positionL = sphereList.GetPositionSphere((int)JointType.AnkleLeft);

                    stepStright = numFrame;
                }

                // MEDIO
                if (dif < difPiesAnterior - 0.3)
                {
                    // The direction tests use a 0.3 dead band, and difPiesAnterior moves only when
                    // the band is exceeded. Example: with a reference of 5.0, a dif of 4.6 is a
                    // fall and becomes the reference; a next dif of 4.8 is within the band and
                    // changes nothing.
                    if (version == 3)
                    {
                        // Version 3 on a fall: picoMin's frame is marked unset with 0, and picoMax
                        // takes this frame if its own frame is unset.
                        picoMin.numFrame = 0;
                        if (picoMax.numFrame == 0)
                        {
                            picoMax.numFrame = numFrame;
                            picoMax.time = frameTime_CurrentControl;
                            picoMax.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);
                            try
                            {
                                picoMax.spine_FrontAngle = thisEuler[0];
                                picoMax.spine_SideAngle = thisEuler[1];
                            }
                            catch { }
                        }
                    }

                    difPiesAnterior = dif;

                    // Version 3 commits the right step that the knee test registered once the
                    // difference starts falling.
                    if (version == 3 && picoMin_Registred_Flag)
                    {
                        currentMove = SideType.LEFT;

                        numRightStep++;
                        numStep++;
                        // The right stride is measured from the registered left peak when one
                        // exists, as in the standing-start case.
                        if (picoMax_Registred.positionL.Z != 0)
                        {
                            listDataInfo[1].StrideLength = (float)(picoMax_Registred.positionL.Z - picoMin_Registred.positionR.Z) / 10;
                            listDataInfo[1].Separation = (float)(picoMin_Registred.positionR.X - picoMax_Registred.positionL.X) / 10;
                        }
                        else
                        {
                            listDataInfo[1].StrideLength = (float)(picoMin_Registred.positionL.Z - picoMin_Registred.positionR.Z) / 10;
                            listDataInfo[1].Separation = (float)(picoMin_Registred.positionR.X - picoMin_Registred.positionL.X) / 10;
                        }

                        // Averages and speed are updated only after at least one left step, and
                        // they divide by numRightStep_Speed.
                        if (numLeftStep > 0)
                        {
                            numRightStep_Speed++;
                            numRightStep_ToShow++;

                            rightStrideLengthSumaTotal += listDataInfo[1].StrideLength;
                            listDataInfo[3].StrideLength = rightStrideLengthSumaTotal / numRightStep_Speed;

                            rightSeparationSumaTotal += listDataInfo[1].Separation;
                            listDataInfo[3].Separation = rightSeparationSumaTotal / numRightStep_Speed;

                            // Speed uses the SpineBase travel between the registered max and min
                            // snapshots over the minutes between them.
                            double speed_ = _3D_geometric.CheckDistant(picoMax_Registred.positionCoccyx, picoMin_Registred.positionCoccyx) / 10;
                            listDataInfo[1].Speed = speed_ / (TimeSpan.FromTicks(picoMin_Registred.time.Ticks) - TimeSpan.FromTicks(picoMax_Registred.time.Ticks)).TotalMinutes;

                            rightSpeedSumaTotal += listDataInfo[1].Speed;
                            listDataInfo[3].Speed = rightSpeedSumaTotal / numRightStep_Speed;
                        }

                        // The registered minimum snapshot becomes the right step.
                        stepsHelper.Add(_3D_Steps.Side.RIGHT, picoMin_Registred.time, picoMin_Registred.positionR, listDataInfo[1].StrideLength, listDataInfo[1].Separation, listDataInfo[1].Speed, picoMin_Registred.numFrame, picoMin_Registred.spine_FrontAngle, picoMin_Registred.spine_SideAngle);

                        picoMin_Registred_Flag = false;
                        stepStright_List.Add(0);

                        if (((sphereList.GetPositionSphere((int)JointType.Head).Y - sphereList.GetPositionSphere((int)JointType.AnkleRight).Y) * 10) > ankleBaseToHead_cm)
                        {
                            ankleBaseToHead_cm = (sphereList.GetPositionSphere((int)JointType.Head).Y - sphereList.GetPositionSphere((int)JointType.AnkleRight).Y) * 10;
                        }

                    }
                    // In a LEFT phase, a fall may end the left step.
                    if (currentMove == SideType.LEFT)
                    {
                        // Version 3: when the left knee's Z is less than the right knee's, picoMax
                        // is registered as the left peak, except when starting from standing with
                        // exactly one step committed.
                        if (version == 3 && sphereList.GetPositionSphere((int)JointType.KneeLeft).Z < sphereList.GetPositionSphere((int)JointType.KneeRight).Z)
                        {
                            if (!initialFromStop || stepsHelper.Count != 1)
                            {
                                picoMax_Registred_Flag = true;
                                picoMax_Registred.Set(picoMax);
                                difPiesMin = 1000;
                            }
                        }

                        // A left step is committed once the difference falls more than 2 below its
                        // maximum; versions 2 and 3 also need the left knee's Z at or above the
                        // right knee's. Example: a maximum of 8 and a dif of 5.9 commit, since 8 −
                        // 2 = 6 > 5.9.
                        if ((version == 1 && (difPiesMax - 2) > dif) //CONDICION 1
                         || ((version == 2 || version == 3) && ((difPiesMax - 2) > dif && sphereList.GetPositionSphere((int)JointType.KneeLeft).Z >= sphereList.GetPositionSphere((int)JointType.KneeRight).Z)))//CONDICION 2                        
                        {
                            currentMove = SideType.RIGHT;

                            numLeftStep++;
                            numStep++;

                            // The maximum snapshot becomes the registered left step and the
                            // reference for the next right stride.
                            picoMax_Registred.Set(picoMax);
                            if (picoMin_Registred.positionR.Z != 0)
                            {
                                listDataInfo[0].StrideLength = (float)(picoMin_Registred.positionR.Z - picoMax_Registred.positionL.Z) / 10;
                                listDataInfo[0].Separation = (float)(picoMin_Registred.positionR.X - picoMax_Registred.positionL.X) / 10;
                            }
                            else
                            {
                                listDataInfo[0].StrideLength = (float)(picoMax_Registred.positionR.Z - picoMax_Registred.positionL.Z) / 10;
                                listDataInfo[0].Separation = (float)(picoMax_Registred.positionR.X - picoMax_Registred.positionL.X) / 10;
                            }

                            // Averages start only once a right step exists.
                            if (numRightStep > 0)
                            {
                                numLeftStep_ToShow++;
                                numLeftStep_Speed++;

                                leftStrideLengthSumaTotal += listDataInfo[0].StrideLength;
                                listDataInfo[2].StrideLength = leftStrideLengthSumaTotal / numLeftStep_Speed;

                                leftSeparationSumaTotal += listDataInfo[0].Separation;
                                listDataInfo[2].Separation = leftSeparationSumaTotal / numLeftStep_Speed;

                                double speed_ = _3D_geometric.CheckDistant(picoMin_Registred.positionCoccyx, picoMax_Registred.positionCoccyx) / 10;
                                listDataInfo[0].Speed = speed_ / (TimeSpan.FromTicks(picoMax_Registred.time.Ticks) - TimeSpan.FromTicks(picoMin_Registred.time.Ticks)).TotalMinutes;

                                leftSpeedSumaTotal += listDataInfo[0].Speed;
                                listDataInfo[2].Speed = leftSpeedSumaTotal / numLeftStep_Speed;
                            }

                            stepsHelper.Add(_3D_Steps.Side.LEFT, picoMax_Registred.time, picoMax_Registred.positionL, listDataInfo[0].StrideLength, listDataInfo[0].Separation, listDataInfo[0].Speed, picoMax_Registred.numFrame, picoMax_Registred.spine_FrontAngle, picoMax_Registred.spine_SideAngle);

                            picoMax_Registred_Flag = false;
                            // Stores the frame of the latest peak update with this step, then
                            // restarts both extremes for the next step.
                            stepStright_List.Add(stepStright);
                            difPiesMin = 1000;
                            difPiesMax = -1000;

                            if (((sphereList.GetPositionSphere((int)JointType.Head).Y - sphereList.GetPositionSphere((int)JointType.AnkleLeft).Y) * 10) > ankleBaseToHead_cm)
                            {
                                ankleBaseToHead_cm = (sphereList.GetPositionSphere((int)JointType.Head).Y - sphereList.GetPositionSphere((int)JointType.AnkleLeft).Y) * 10;
                            }
                        }
                    }
                }
                else if (dif > difPiesAnterior + 0.3)
                {
                    // Rising mirror of the falling block: it may commit a registered left step
                    // (version 3) or end a right step.
                    if (version == 3) //FIRST FREAM LESS HIGH!
                    {
                        // Version 3 on a rise: picoMax's frame is marked unset, and picoMin takes
                        // this frame if its own frame is unset.
                        picoMax.numFrame = 0;
                        if (picoMin.numFrame == 0)
                        {
                            picoMin.numFrame = numFrame;
                            picoMin.time = frameTime_CurrentControl;
                            picoMin.positionCoccyx = sphereList.GetPositionSphere((int)JointType.SpineBase);
                            try
                            {
                                picoMin.spine_FrontAngle = thisEuler[0];
                                picoMin.spine_SideAngle = thisEuler[1];
                            }
                            catch { }
                        }
                    }

                    difPiesAnterior = dif;

                    // Version 3 commits the left step that the knee test registered once the
                    // difference starts rising.
                    if (version == 3 && picoMax_Registred_Flag)
                    {
                        currentMove = SideType.RIGHT;

                        numLeftStep++;
                        numStep++;

                        // The left stride is measured from the registered right peak when one
                        // exists.
                        if (picoMin_Registred.positionR.Z != 0)
                        {
                            listDataInfo[0].StrideLength = (float)(picoMin_Registred.positionR.Z - picoMax_Registred.positionL.Z) / 10;
                            listDataInfo[0].Separation = (float)(picoMin_Registred.positionR.X - picoMax_Registred.positionL.X) / 10;
                        }
                        else
                        {
                            listDataInfo[0].StrideLength = (float)(picoMax_Registred.positionR.Z - picoMax_Registred.positionL.Z) / 10;
                            listDataInfo[0].Separation = (float)(picoMax_Registred.positionR.X - picoMax_Registred.positionL.X) / 10;
                        }

                        if (numRightStep > 0)
                        {
                            numLeftStep_ToShow++;
                            numLeftStep_Speed++;

                            leftStrideLengthSumaTotal += listDataInfo[0].StrideLength;
                            listDataInfo[2].StrideLength = leftStrideLengthSumaTotal / numLeftStep_Speed;

                            leftSeparationSumaTotal += listDataInfo[0].Separation;
                            listDataInfo[2].Separation = leftSeparationSumaTotal / numLeftStep_Speed;

                            double speed_ = _3D_geometric.CheckDistant(picoMin_Registred.positionCoccyx, picoMax_Registred.positionCoccyx) / 10;
                            listDataInfo[0].Speed = speed_ / (TimeSpan.FromTicks(picoMax_Registred.time.Ticks) - TimeSpan.FromTicks(picoMin_Registred.time.Ticks)).TotalMinutes;

                            leftSpeedSumaTotal += listDataInfo[0].Speed;
                            listDataInfo[2].Speed = leftSpeedSumaTotal / numLeftStep_Speed;
                        }
                        
                        stepsHelper.Add(_3D_Steps.Side.LEFT, picoMax_Registred.time, picoMax_Registred.positionL, listDataInfo[0].StrideLength, listDataInfo[0].Separation, listDataInfo[0].Speed, picoMax_Registred.numFrame, picoMax_Registred.spine_FrontAngle, picoMax_Registred.spine_SideAngle);

                        picoMax_Registred_Flag = false;
                        stepStright_List.Add(0);

                        if (((sphereList.GetPositionSphere((int)JointType.Head).Y - sphereList.GetPositionSphere((int)JointType.AnkleLeft).Y) * 10) > ankleBaseToHead_cm)
                        {
                            ankleBaseToHead_cm = (sphereList.GetPositionSphere((int)JointType.Head).Y - sphereList.GetPositionSphere((int)JointType.AnkleLeft).Y) * 10;
                        }

                    }
                    // In a RIGHT phase, a rise may end the right step.
                    if (currentMove == SideType.RIGHT)
                    {
                        // Version 3: when the right knee's Z is less than the left knee's, picoMin
                        // is registered as the right peak, except when starting from standing with
                        // exactly one step committed.
                        if (version == 3 && sphereList.GetPositionSphere((int)JointType.KneeRight).Z < sphereList.GetPositionSphere((int)JointType.KneeLeft).Z)
                        {
                            if (!initialFromStop || stepsHelper.Count != 1)
                            {
                                picoMin_Registred_Flag = true;
                                picoMin_Registred.Set(picoMin);
                                difPiesMax = -1000;
                            }
                        }

                        // A right step is committed once the difference rises more than 2 above
                        // its minimum; versions 2 and 3 also need the right knee's Z at or above
                        // the left knee's. Example: a minimum of -8 and a dif of -5.9 commit,
                        // since -8 + 2 = -6 < -5.9.
                        if ((version == 1 && (difPiesMin + 2) < dif) //CONDICION 1
                            || ((version == 2 || version == 3) && ((difPiesMin + 2) < dif && sphereList.GetPositionSphere((int)JointType.KneeRight).Z >= sphereList.GetPositionSphere((int)JointType.KneeLeft).Z))) //CONDICION 2
                        {
                            currentMove = SideType.LEFT;

                            numRightStep++;
                            numStep++;

                            // The minimum snapshot becomes the registered right step and the
                            // reference for the next left stride.
                            picoMin_Registred.Set(picoMin);
                            if (picoMax_Registred.positionL.Z != 0)
                            {
                                listDataInfo[1].StrideLength = (float)(picoMax_Registred.positionL.Z - picoMin_Registred.positionR.Z) / 10;
                                listDataInfo[1].Separation = (float)(picoMin_Registred.positionR.X - picoMax_Registred.positionL.X) / 10;
                            }
                            else
                            {
                                listDataInfo[1].StrideLength = (float)(picoMin_Registred.positionL.Z - picoMin_Registred.positionR.Z) / 10;
                                listDataInfo[1].Separation = (float)(picoMin_Registred.positionR.X - picoMin_Registred.positionL.X) / 10;
                            }

                            if (numLeftStep > 0)
                            {
                                numRightStep_Speed++;
                                numRightStep_ToShow++;

                                rightStrideLengthSumaTotal += listDataInfo[1].StrideLength;
                                listDataInfo[3].StrideLength = rightStrideLengthSumaTotal / numRightStep_Speed;

                                rightSeparationSumaTotal += listDataInfo[1].Separation;
                                listDataInfo[3].Separation = rightSeparationSumaTotal / numRightStep_Speed;

                                double speed_ = _3D_geometric.CheckDistant(picoMax_Registred.positionCoccyx, picoMin_Registred.positionCoccyx) / 10;
                                listDataInfo[1].Speed = speed_ / (TimeSpan.FromTicks(picoMin_Registred.time.Ticks) - TimeSpan.FromTicks(picoMax_Registred.time.Ticks)).TotalMinutes;

                                rightSpeedSumaTotal += listDataInfo[1].Speed;
                                listDataInfo[3].Speed = rightSpeedSumaTotal / numRightStep_Speed;
                            }

                            // The right step is added at the right ankle of the minimum snapshot.
                            stepsHelper.Add(_3D_Steps.Side.RIGHT, picoMin_Registred.time, picoMin_Registred.positionR, listDataInfo[1].StrideLength, listDataInfo[1].Separation, listDataInfo[1].Speed, picoMin_Registred.numFrame, picoMin_Registred.spine_FrontAngle, picoMin_Registred.spine_SideAngle);

                            picoMin_Registred_Flag = false;
                            difPiesMin = 1000;
                            difPiesMax = -1000;
                            stepStright_List.Add(stepStright);

                            if (((sphereList.GetPositionSphere((int)JointType.Head).Y - sphereList.GetPositionSphere((int)JointType.AnkleRight).Y) * 10) > ankleBaseToHead_cm)
                            {
                                ankleBaseToHead_cm = (sphereList.GetPositionSphere((int)JointType.Head).Y - sphereList.GetPositionSphere((int)JointType.AnkleRight).Y) * 10;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Refreshes the step table and averages on screen. The work is started on a new thread
        /// that immediately invokes it on this window's dispatcher, so the caller does not wait and
        /// the controls are touched only on the UI thread. Up to the first ten steps fill rows 1 to
        /// 10; later steps are not shown.
        /// </summary>
        internal void WriteInfo_Thread()
        {
            Thread threadLoadPlayer1Info = new Thread(new ThreadStart(() =>
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                (
                    delegate ()
                    {
                        // Step i goes to row i + 1; the switch covers indexes 0 to 9.
                        for (int i = 0; i < stepsHelper.Count; i++)
                        {
                            switch (i)
                            {
                                // Step 0 has no stride, so its values are shown as dashes and only
                                // its side and frame are real.
                                case 0:
                                    if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                    {
                                        Current_Name_1.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + 0.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    else
                                    {
                                        Current_Name_1.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + 0.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();  
                                    }
                                    Current_StrideLength_1.Text = "ー";
                                    Current_Separation_1.Text = "ー";
                                    // The speed text is overwritten only when the first step's
                                    // speed is non-zero; otherwise it keeps its earlier text,
                                    // which btnReset_Click sets to a dash.
                                    if (stepsHelper.Get(i).speed != 0)
                                    {
                                        Current_Speed_1.Text = "ー";
                                    }
                                    Current_Frame_1.Text = stepsHelper.Get(i).numFrame.ToString();

                                    break;

                                case 1:
                                    if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                    {
                                        Current_Name_2.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + 1.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    else
                                    {
                                        Current_Name_2.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + 1.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    // Values are already divided by 10 and are shown with two
                                    // decimals and the unit.
                                    Current_StrideLength_2.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
                                    Current_Separation_2.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
                                    Current_Speed_2.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                    // Frame 0 is shown as a dash.
                                    Current_Frame_2.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
                                    break;

                                case 2:
                                    if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                    {
                                        Current_Name_3.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + 2.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    else
                                    {
                                        Current_Name_3.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + 2.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    Current_StrideLength_3.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
                                    Current_Separation_3.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
                                    Current_Speed_3.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                    Current_Frame_3.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
                                    break;

                                case 3:
                                    if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                    {
                                        Current_Name_4.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + 3.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    else
                                    {
                                        Current_Name_4.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + 3.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    Current_StrideLength_4.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
                                    Current_Separation_4.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
                                    Current_Speed_4.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                    Current_Frame_4.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
                                    break;

                                case 4:
                                    if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                    {
                                        Current_Name_5.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + 4.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    else
                                    {
                                        Current_Name_5.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + 4.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    Current_StrideLength_5.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
                                    Current_Separation_5.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
                                    Current_Speed_5.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                    Current_Frame_5.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
                                    break;

                                case 5:
                                    if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                    {
                                        Current_Name_6.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + 5.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    else
                                    {
                                        Current_Name_6.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + 5.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    Current_StrideLength_6.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
                                    Current_Separation_6.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
                                    Current_Speed_6.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                    Current_Frame_6.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
                                    break;

                                case 6:
                                    if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                    {
                                        Current_Name_7.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + 6.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    else
                                    {
                                        Current_Name_7.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + 6.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    Current_StrideLength_7.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
                                    Current_Separation_7.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
                                    Current_Speed_7.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                    Current_Frame_7.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
                                    break;

                                case 7:
                                    if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                    {
                                        Current_Name_8.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + 7.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    else
                                    {
                                        Current_Name_8.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + 7.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    Current_StrideLength_8.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
                                    Current_Separation_8.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
                                    Current_Speed_8.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                    Current_Frame_8.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
                                    break;

                                case 8:
                                    if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                    {
                                        Current_Name_9.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + 8.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    else
                                    {
                                        Current_Name_9.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + 8.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    Current_StrideLength_9.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
                                    Current_Separation_9.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
                                    Current_Speed_9.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                    Current_Frame_9.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
                                    break;

                                case 9:
                                    if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                                    {
                                        Current_Name_10.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + 9.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    else
                                    {
                                        Current_Name_10.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + 9.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString();
                                    }
                                    Current_StrideLength_10.Text = stepsHelper.Get(i).strideLength.ToString("N2") + "m";
                                    Current_Separation_10.Text = stepsHelper.Get(i).separation.ToString("N2") + "m";
                                    Current_Speed_10.Text = stepsHelper.Get(i).speed.ToString("N2") + "m/min";
                                    Current_Frame_10.Text = stepsHelper.Get(i).numFrame != 0 ? stepsHelper.Get(i).numFrame.ToString() : "ー";
                                    break;
                            }
                        }

                        AverageTitle.Text = Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString();

                        // A side's average row is written only when its average stride is
                        // non-zero, so a zero stride is treated as no data.
                        if (listDataInfo[2].StrideLength != 0)
                        {
                            AverageLeft_Name.Text = Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + numLeftStep_ToShow.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString();
                            AverageLeft_StrideLength.Text = listDataInfo[2].StrideLength.ToString("N2") + "m";
                            AverageLeft_Separation.Text = listDataInfo[2].Separation.ToString("N2") + "m";
                            AverageLeft_Speed.Text = listDataInfo[2].Speed.ToString("N2") + "m/min";
                        }
                        if (listDataInfo[3].StrideLength != 0)
                        {
                            AverageRight_Name.Text = Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + numRightStep_ToShow.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString();
                            AverageRight_StrideLength.Text = listDataInfo[3].StrideLength.ToString("N2") + "m";
                            AverageRight_Separation.Text = listDataInfo[3].Separation.ToString("N2") + "m";
                            AverageRight_Speed.Text = listDataInfo[3].Speed.ToString("N2") + "m/min";
                        }

                        // Overall average: when one side's average stride is zero, the other
                        // side's values are shown; otherwise the mean of the two side averages,
                        // not weighted by step counts. Example: left 0.60 over 3 steps and right
                        // 0.70 over 1 step give 0.65.
                        if (listDataInfo[2].StrideLength != 0 || listDataInfo[3].StrideLength != 0)
                        {
                            Average_Name.Text = Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + " " + (numLeftStep_ToShow + numRightStep_ToShow).ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString();

                            if (listDataInfo[2].StrideLength == 0)
                            {
                                Average_StrideLength.Text = listDataInfo[3].StrideLength.ToString("N2") + "m";
                                Average_Separation.Text = listDataInfo[3].Separation.ToString("N2") + "m";
                                Average_Speed.Text = listDataInfo[3].Speed.ToString("N2") + "m/min";
                            }
                            else if (listDataInfo[3].StrideLength == 0)
                            {
                                Average_StrideLength.Text = listDataInfo[2].StrideLength.ToString("N2") + "m";
                                Average_Separation.Text = listDataInfo[2].Separation.ToString("N2") + "m";
                                Average_Speed.Text = listDataInfo[2].Speed.ToString("N2") + "m/min";
                            }
                            else
                            {
                                Average_StrideLength.Text = ((listDataInfo[2].StrideLength + listDataInfo[3].StrideLength) / 2).ToString("N2") + "m";
                                Average_Separation.Text = ((listDataInfo[2].Separation + listDataInfo[3].Separation) / 2).ToString("N2") + "m";
                                Average_Speed.Text = ((listDataInfo[2].Speed + listDataInfo[3].Speed) / 2).ToString("N2") + "m/min";
                            }
                        }

                    }
                ));
            }));
            threadLoadPlayer1Info.Start();
        }

        /// <summary>
        /// Turns the player's full-frame flag off before closing; Window_Closing then detaches the
        /// window from its view.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            WorkSapace_PlayerControl.FullFramePlay = false;
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMovable)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Copies a text summary to the clipboard: the left, right and overall averages, then every
        /// step with its values and frame. Unlike the screen, all steps are included and step 0
        /// shows its zero values. The overall block reuses the Average text blocks, so it carries
        /// their units or dashes.
        /// </summary>
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            _2DTextDisplay_ClipBoardManage ClipBoardInfo = new _2DTextDisplay_ClipBoardManage();

            ClipBoardInfo.Add(Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + " " + Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + numLeftStep_ToShow.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString() + "　：" + Environment.NewLine +
                                                  "    " + Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + " " + listDataInfo[2].StrideLength.ToString("N2") + "m" + Environment.NewLine +
                                                  "    " + Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + " " + listDataInfo[2].Separation.ToString("N2") + "m" + Environment.NewLine +
                                                  "    " + Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + " " + listDataInfo[2].Speed.ToString("N2") + "m/min"
            );

            ClipBoardInfo.Add(Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + " " + Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + numRightStep_ToShow.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString() + "　：" + Environment.NewLine +
                                                "    " + Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + " " + listDataInfo[3].StrideLength.ToString("N2") + "m" + Environment.NewLine +
                                                "    " + Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + " " + listDataInfo[3].Separation.ToString("N2") + "m" + Environment.NewLine +
                                                "    " + Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + " " + listDataInfo[3].Speed.ToString("N2") + "m/min"
            );
            ClipBoardInfo.Add(Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + " " + (numLeftStep_ToShow + numRightStep_ToShow).ToString() + Application.Current.TryFindResource("MeasureControl_Walking_StepsNum").ToString() + "　：" + Environment.NewLine +
                                                "    " + Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + " " + Average_StrideLength.Text + Environment.NewLine +
                                                "    " + Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + " " + Average_Separation.Text + Environment.NewLine +
                                                "    " + Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + " " + Average_Speed.Text
            );

            for (int i = 0; i < stepsHelper.Count; i++)
            {
                if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                {
                    ClipBoardInfo.Add(Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + i.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString() + "　：" + Environment.NewLine +
                                      "    " + Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + " " + stepsHelper.Get(i).strideLength.ToString("N2") + "m" + Environment.NewLine +
                                      "    " + Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + " " + stepsHelper.Get(i).separation.ToString("N2") + "m" + Environment.NewLine +
                                      "    " + Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + " " + stepsHelper.Get(i).speed.ToString("N2") + "m/min" + Environment.NewLine +
                                      "    " + Application.Current.TryFindResource("MeasureControl_Walking_Frame").ToString() + " " + stepsHelper.Get(i).numFrame.ToString("N0")
                    );
                }
                else
                {
                    ClipBoardInfo.Add(Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + i.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString() + "　：" + Environment.NewLine +
                                      "    " + Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + " " + stepsHelper.Get(i).strideLength.ToString("N2") + "m" + Environment.NewLine +
                                      "    " + Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + " " + stepsHelper.Get(i).separation.ToString("N2") + "m" + Environment.NewLine +
                                      "    " + Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + " " + stepsHelper.Get(i).speed.ToString("N2") + "m/min" + Environment.NewLine +
                                      "    " + Application.Current.TryFindResource("MeasureControl_Walking_Frame").ToString() + " " + stepsHelper.Get(i).numFrame.ToString("N0")
                    );
                }
            }

            ClipBoardInfo.CopyToclipBoard = true;
            ClipBoardInfo.Flush();

            // Brings the main window to the front. Toggling Topmost on and off raises it without
            // leaving it on top, and Activate and Focus give it input.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                (
                    delegate ()
                    {
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }
                ));
        }

        /// <summary>
        /// Resets the measurement from any thread by running btnReset_Click synchronously on this
        /// window's dispatcher.
        /// </summary>
        public void Reset()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                (
                    delegate ()
                    {
                        btnReset_Click(null, null);
                    }
                ));
        }
        /// <summary>
        /// Returns the measurement to its starting state. It cancels a pending auto-stop; zeroes
        /// counters, sums, extremes, snapshots and steps; clears SpineBase tracking; and blanks the
        /// display and chart series. A playback window then reruns GetAllInfo, the display and
        /// RecordMaxScore, and deletes .png files in the recording folder.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
            // Clearing AutoStop lets auto-stop fire again in the next measurement.
            AutoStop = false;
            currentMove = SideType.ND;
            initialFromStop = false;
            firstInitialFromStop = false;
            initialFromStop_L = false;
            initialFromStop_R = false;
            startSign = 0;

            numTimes = 0;
            frameTime = DateTime.MinValue;

            numLeftStep_Speed = 0;
            numRightStep_Speed = 0;

            //Current -----------------------------
            frameTime_CurrentControl = DateTime.MinValue;

            //Step -------------------------------
            //Instance Data---------------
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
            // Rows keep their names and only their values are zeroed, so the row indexes stay
            // valid.
            foreach (var g in listDataInfo)
            {
                g.StrideLength = 0;
                g.Separation = 0;
                g.Speed = 0;
            }

            // initial 0 makes the next accepted frame seed the extremes and the starting SpineBase
            // again.
            initial = 0;
            ankleBaseToHead_cm = 0;
            stepsHelper.Reset();

            difPiesAnterior = 0;

            // Same sentinels as the field initialisers, so the first real difference replaces
            // them.
            difPiesMax = -1000;
            difPiesMin = 1000;
            // New snapshot objects with zero positions; CalculateNewValues reads a zero Z as no
            // registered peak.
            picoMax = new PicoInfo();
            picoMin = new PicoInfo();
            picoMax_Registred = new PicoInfo();
            picoMin_Registred = new PicoInfo();

            oPicoInfo_R_InitialContact = null;
            oPicoInfo_R_OppositeToeOff = null;
            oPicoInfo_R_HeelRise = null;
            oPicoInfo_L_InitialContact = null;
            oPicoInfo_L_OppositeToeOff = null;
            oPicoInfo_L_HeelRise = null;
            difFoot_CheckR = 0;
            difFoot_CheckL = 0;

            // Removes SpineBase tracking from the view this window uses; the live choice mirrors
            // InitializeClass.
            if (typeScreen == 1)
            {
                ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("");
            }
            else if (typeScreen == 2)
            {
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("");
            }
            else if (typeScreen == 0)
            {
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("");
                }
                else
                {
                    ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("");
                }
            }

            // Every row and average goes back to dashes and empty names on the UI thread, before
            // the playback rerun below refills them.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                (
                    delegate ()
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
                    }
                ));

            // Chart series are emptied, so the rerun starts without old points.
            serieKneeLeft_Correction.Points.Clear();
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

            // Playback rerun in the same order as in InitializeClass, with isAnalized set again.
            if (typeScreen != 0)
            {
                GetAllInfo();
                WriteInfo_Thread();
                
                if (openFileName != "")
                {
                    RecordMaxScore(openFileName);
                    // Deletes every file directly in the recording folder whose path contains
                    // .png, after RecordMaxScore has rewritten the result files.
                    var files = System.IO.Directory.GetFiles(openFileName);
                    foreach (var g in files)
                    {
                        if (g.Contains(".png"))
                        {
                            System.IO.File.Delete(g);
                        }
                    }
                }
                
                isAnalized = true;
            }


            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                (
                    delegate ()
                    {
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }
                ));
        }

        /// <summary>
        /// Exports every step to a CSV file the user chooses. Cancelling the dialog returns without
        /// writing. Write errors are ignored; in finally the writer is closed if it was opened and
        /// focus returns to the main window.
        /// </summary>
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            CsvFileWriter writer = null;
            string path = "";

            {
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();

                sfd.Filter = "CSV File|*.csv";
                sfd.Title = "Save a CSV File";

                // The dialog opens in the last chosen location, or the first time in the documents
                // folder from the settings.
                if (MeasureHelper.beforeSelectedFolder == "")
                {
                    sfd.InitialDirectory = HpgSettings.HpgDocFolder;
                }
                else
                {
                    sfd.InitialDirectory = MeasureHelper.beforeSelectedFolder;
                }
                // The suggested name combines the patient code, the window title and the analysed
                // frame range.
                sfd.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + init_frame + "-" + end_Frame + ".csv";

                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (sfd.FileName != "")
                    {
                        path = sfd.FileName;

                        // The chosen file path is remembered and used as the next dialog's
                        // starting directory.
                        MeasureHelper.beforeSelectedFolder = path;
                    }
                }
                else
                {
                    return;
                }
            }

            try
            {
                // UTF8Encoding(true) writes a byte-order mark at the start of the file.
                writer = new CsvFileWriter(path, new UTF8Encoding(true));

                CsvRow row = new CsvRow();
                row.Add(Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString());
                row.Add(Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + "/" + Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString());
                row.Add(Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString()+"(m)");
                row.Add(Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString()+"(m)");
                row.Add(Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString()+"(m/min)");
                row.Add(Application.Current.TryFindResource("MeasureControl_Walking_Frame").ToString());

                writer.WriteRow(row);

                for (int i = 0; i < stepsHelper.Count; i++)
                {
                    row.Clear();
                    row.Add(i.ToString("N0"));
                    row.Add(stepsHelper.Get(i).side == _3D_Steps.Side.LEFT ? Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() : Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString());
                    // Step 0 has no measured stride, so dashes replace its values.
                    if (i == 0)
                    {
                        row.Add("ー");
                        row.Add("ー");
                        row.Add("ー");
                    }
                    else
                    {
                        row.Add(stepsHelper.Get(i).strideLength.ToString("N2"));
                        row.Add(stepsHelper.Get(i).separation.ToString("N2"));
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
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                (
                    delegate ()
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
        /// Replays the recording of this window's player through CalculateNewValuesV2. It builds
        /// the body file name from the recording folder and reads the analysed frame range from
        /// FileState.info. For each frame in the range it seeks to the stored offset, reads the
        /// joints, picks the body for this screen and converts it into tempList. Frames with a
        /// matched body are analysed with their index and replay time, and accepted frames also
        /// update the 3D tracking display.
        /// </summary>
        private void GetAllInfo()
        {
            byte bones = 3;
            System.IO.FileStream fs = null;
            List<long> frames = new List<long>();
            List<long> bodyIDs = new List<long>();
            short correspondingBodyIndex = 0;

            string path = "";
            // Only players 1 and 2 have a file; live windows return without touching openFileName.
            if (typeScreen == 1) { path = WorkSpace.workSpace_playerControl1.FileName; }
            else if (typeScreen == 2) { path = WorkSpace.workSpace_playerControl2.FileName; }
            else return;

            // Recording folder, reused by RecordMaxScore, btnReset_Click and btnCSV_Click's file
            // name range.
            openFileName = path;

            try
            {
                long fileID = 0;
                long playFileIDLocal = 0;
                TimeSpan kinectTime = new TimeSpan();
                Microsoft.Kinect.Vector4 floor = new Microsoft.Kinect.Vector4();
                ushort numFrameMatched = 0;
            List<IReadOnlyDictionary<JointType, Joint>> iListJoint = new List<IReadOnlyDictionary<JointType, Joint>>();
            List<HandState> leftHandState = new List<HandState>();
            List<HandState> rightHandState = new List<HandState>();
            List<IReadOnlyDictionary<JointType, JointOrientation>> iListOrientation = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

            SpheresList tempList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

            // Takes the 21 characters after the last backslash of the folder path as the recording
            // name; a shorter name throws before the file is opened, and the exception reaches the
            // caller after finally runs.
            string path_2 = path.Substring(path.LastIndexOf('\\') + 1, 21);
                string path_3 = "";
            path_3 = System.IO.Path.Combine(path, "Kinect-Body-" + path_2 + ".kb");

            // Opens the body file, filling the list of frame offsets and the bone setting, and
            // returns the total frame count.
            long totalFrames = BodyFile.PlayFileGeneric_Open(path_3, ref fs, ref frames, ref bones);
                FileStateSave fileStateSave = new FileStateSave(openFileName + "\\FileState.info");
            // A stored range is used only when both ends are non-negative.
            if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
            {
                init_frame = fileStateSave.fileStateInfo.Start_Frame;
                end_Frame = fileStateSave.fileStateInfo.End_Frame;
            }
            else
            {
                init_frame = 0;
                end_Frame = totalFrames;
            }

            // The range is inclusive, and indexes outside the offset list are skipped.
            for (long index = init_frame; index <= end_Frame; index++)
            {
                if (index < frames.Count && index >= 0)
                {
                    fs.Seek(frames[(int)index], System.IO.SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(bones, fs, ref fileID, ref playFileIDLocal, ref kinectTime, ref floor, ref numFrameMatched, iListJoint, leftHandState, rightHandState, iListOrientation);

                    // Replay times of the first and last analysed frames.
                    if (index == init_frame)
                    {
                        startTime = kinectTime;
                    }
                    else if (index == end_Frame)
                    {
                        endTime = kinectTime;
                    }

                    if (iListJoint.Count >= 1)
                    {
                        correspondingBodyIndex = KinectDrive.CalculateBodyID(typeScreen, iListJoint);

                        MeasureHelper.Charge_NewJointsValues(ref tempList, floor, iListJoint, leftHandState, rightHandState, correspondingBodyIndex);

                        if (numFrameMatched > 0)
                        {
                            // Replay time becomes a DateTime counted from tick 0, so speed
                            // divisions use replay time. For example, 1.5 s becomes 15,000,000
                            // ticks.
                            DateTime standard = new DateTime(0);
                            if (CalculateNewValuesV2(tempList, index, new DateTime(standard.AddMilliseconds(kinectTime.TotalMilliseconds).Ticks)))
                            {
                                // The tracking points of tempList are collected and handed to the
                                // 3D body display for this screen.
                                tempList.changeTraking(0);
                                List<Vector3> points_List = new List<Vector3>();
                                List<int> spinePoints_Tresshold = new List<int>();
                                List<bool> leftBody = new List<bool>();

                                    tempList.GetTrakingPoints(points_List, spinePoints_Tresshold, leftBody);
                                OpenTK_Body.Charge_NewTrackingValues(typeScreen, points_List, spinePoints_Tresshold, leftBody);
                                }
                        }
                    }
                }
            }

            // Commits the step still pending when the replay ends.
            RegisterLastStep();
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
        }
        }

        /// <summary>
        /// Save all score(step resume)
        /// </summary>
        public void RecordMaxScore(string path)
        {
            // Writes the results into the recording folder: the chart series (ChartSeries.Info),
            // the spine-angle extremes (SpineAngleRecord.csv) and a score CSV with left, right and
            // total averages plus ten step rows. Any exception is logged at debug level and the
            // writer is closed. A failure while saving the chart series skips the score file.
            CsvFileWriter writer = null;
            try
            {
                GenerateChartInfo();
                SaveChartInfo(path);
                SaveSpineAngleRecord(path);

                {
                    string filename = path + "\\" + Application.Current.TryFindResource("MeasureControl_Walking").ToString() + "-" + Application.Current.TryFindResource("MeasureControl_Walking_Average").ToString() + "_score.csv";
                    // An existing score file is deleted and written anew.
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }

                    writer = new CsvFileWriter(filename);

                    CsvRow row = new CsvRow();
                    row.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                    row.Add(Application.Current.TryFindResource("MeasureControl_Walking_StrideLength").ToString() + "(m)");
                    row.Add(Application.Current.TryFindResource("MeasureControl_Walking_Separation").ToString() + "(m)");
                    row.Add(Application.Current.TryFindResource("MeasureControl_Walking_Speed").ToString() + "(m/min)");
                    row.Add(Application.Current.TryFindResource("MeasureControl_Walking_Frame").ToString());
                    writer.WriteRow(row);

                    row = new CsvRow();
                    row.Add("Left_Average");
                    row.Add(listDataInfo[2].StrideLength.ToString("N2"));
                    row.Add(listDataInfo[2].Separation.ToString("N2"));
                    row.Add(listDataInfo[2].Speed.ToString("N2"));
                    row.Add("ー");
                    writer.WriteRow(row);

                    row = new CsvRow();
                    row.Add("Right_Average");
                    row.Add(listDataInfo[3].StrideLength.ToString("N2"));
                    row.Add(listDataInfo[3].Separation.ToString("N2"));
                    row.Add(listDataInfo[3].Speed.ToString("N2"));
                    row.Add("ー");
                    writer.WriteRow(row);

                    row = new CsvRow();
                    row.Add("Total_Average");
                    // The total row uses the same rule as the screen: one side's values when the
                    // other side's stride is zero, otherwise the mean of the two.
                    if (listDataInfo[2].StrideLength == 0)
                    {
                        row.Add(listDataInfo[3].StrideLength.ToString("N2"));
                        row.Add(listDataInfo[3].Separation.ToString("N2"));
                        row.Add(listDataInfo[3].Speed.ToString("N2"));
                    }
                    else if (listDataInfo[3].StrideLength == 0)
                    {
                        row.Add(listDataInfo[2].StrideLength.ToString("N2"));
                        row.Add(listDataInfo[2].Separation.ToString("N2"));
                        row.Add(listDataInfo[2].Speed.ToString("N2"));
                    }
                    else
                    {
                        row.Add(((listDataInfo[2].StrideLength + listDataInfo[3].StrideLength) / 2).ToString("N2"));
                        row.Add(((listDataInfo[2].Separation + listDataInfo[3].Separation) / 2).ToString("N2"));
                        row.Add(((listDataInfo[2].Speed + listDataInfo[3].Speed) / 2).ToString("N2"));
                    }
                    row.Add("ー");
                    writer.WriteRow(row);

                    // Exactly ten step rows are written. Missing steps get an empty name and
                    // dashes, and steps beyond ten are left out.
                    for (int i = 0; i < 10; i++)
                    {
                        row = new CsvRow();

                        if (i < stepsHelper.Count)
                        {
                            if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                            {
                                row.Add(Application.Current.TryFindResource("MeasureControl_Walking_Left").ToString() + " " + i.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString());
                            }
                            else
                            {
                                row.Add(Application.Current.TryFindResource("MeasureControl_Walking_Right").ToString() + " " + i.ToString() + Application.Current.TryFindResource("MeasureControl_Walking_Step").ToString());
                            }

                            // Step 0 shows dashes for its values.
                            if (i == 0)
                            {
                                row.Add("ー");
                                row.Add("ー");
                                row.Add("ー");
                            }
                            else
                            {
                                row.Add(stepsHelper.Get(i).strideLength.ToString("N2"));
                                row.Add(stepsHelper.Get(i).separation.ToString("N2"));
                                row.Add(stepsHelper.Get(i).speed.ToString("N2"));
                            }

                            row.Add(stepsHelper.Get(i).numFrame.ToString("N0"));
                        }
                        else
                        {
                            row.Add("");
                            row.Add("ー");
                            row.Add("ー");
                            row.Add("ー");
                            row.Add("ー");
                        }
                        writer.WriteRow(row);
                    }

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
        /// Overwrites SpineAngleRecord.csv with the four spine-angle extremes and their frames;
        /// errors are logged, not thrown.
        /// </summary>
        private void SaveSpineAngleRecord(string path)
        {
            try
            {
                string filename = path + "\\SpineAngleRecord.csv";
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }

                using (CsvFileWriter writer = new CsvFileWriter(filename))
                {
                    CsvRow row = new CsvRow();
                    row.Add("Value");
                    row.Add("Angle　(°)");
                    row.Add("Frame");
                    writer.WriteRow(row);

                    row = new CsvRow();
                    row.Add("Front_Max");
                    row.Add(SpineBase_FrontMax_Angle.ToString("N2"));
                    row.Add(SpineBase_FrontMax_Frame.ToString("N0"));
                    writer.WriteRow(row);
                    row = new CsvRow();
                    row.Add("Back_Max");
                    row.Add(SpineBase_BackMax_Angle.ToString("N2"));
                    row.Add(SpineBase_BackMax_Frame.ToString("N0"));
                    writer.WriteRow(row);
                    row = new CsvRow();
                    row.Add("Right_Max");
                    row.Add(SpineBase_RightMax_Angle.ToString("N2"));
                    row.Add(SpineBase_RightMax_Frame.ToString("N0"));
                    writer.WriteRow(row);
                    row = new CsvRow();
                    row.Add("Left_Max");
                    row.Add(SpineBase_LeftMax_Angle.ToString("N2"));
                    row.Add(SpineBase_LeftMax_Frame.ToString("N0"));
                    writer.WriteRow(row);
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Frame time: the clock in live mode, otherwise the static time of player 1 or 2. Any
        /// typeScreen other than 0 and 1 reads player 2.
        /// </summary>
        private DateTime GetTime()
        {
            if (typeScreen == 0)
            {
                return DateTime.Now;
            }
            else if (typeScreen == 1)
            {
                return WorkSapace_PlayerControl.TimeFrameVideo1;
            }
            else
            {
                return WorkSapace_PlayerControl.TimeFrameVideo2;
            }
        }

        /// <summary>
        /// Frame number: 0 in live mode, otherwise the static frame of player 1 or 2.
        /// </summary>
        private long GetFrame()
        {
            if (typeScreen == 0)
            {
                return 0;
            }
            else if (typeScreen == 1)
            {
                return WorkSapace_PlayerControl.NumFrameVideo1;
            }
            else
            {
                return WorkSapace_PlayerControl.NumFrameVideo2;
            }
        }

        /// <summary>
        /// Chart series built by GenerateChartInfo and serialised by SaveChartInfo in a fixed
        /// order. Some are recreated on each generation; the rest are reconfigured and keep their
        /// objects.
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
        /// Frame index of each frame that added points to the per-frame series; it is saved after
        /// the series.
        /// </summary>
        List<long> chartFrameReference = new List<long>();

        /// <summary>
        /// Builds the chart data for a playback window. Steps from stepsHelper (from index 1)
        /// become labelled points. The body file is then read again over the analysed range, and
        /// each frame that CalculateNewValuesV2 would accept, limited to SpineBase Z of at most 40
        /// when lessThan4m is set, adds one point to each per-frame series. Errors are swallowed,
        /// leaving whatever points were already added.
        /// </summary>
        void GenerateChartInfo()
        {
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

            serie = new Series();
            serie.ChartType = SeriesChartType.Line;
            serie.MarkerStyle = MarkerStyle.Circle;
            serie.XValueType = ChartValueType.Double;

            serieLeft = new Series();
            serieLeft.ChartType = SeriesChartType.Point;
            serieLeft.MarkerStyle = MarkerStyle.Circle;
            serieLeft.XValueType = ChartValueType.Double;
            serieLeft.Color = System.Drawing.Color.Red;
            serieLeft.MarkerSize = 10;
            serieLeft.Name = "LEFT STEP";

            serieRight = new Series();
            serieRight.ChartType = SeriesChartType.Point;
            serieRight.MarkerStyle = MarkerStyle.Circle;
            serieRight.XValueType = ChartValueType.Double;
            serieRight.Color = System.Drawing.Color.Blue;
            serieRight.MarkerSize = 10;
            serieRight.Name = "RIGHT STEP";

            serieKneeLeft_Correction.ChartType = SeriesChartType.Line;
            serieKneeLeft_Correction.MarkerStyle = MarkerStyle.Circle;
            serieKneeLeft_Correction.XValueType = ChartValueType.Double;
            serieKneeLeft_Correction.Color = System.Drawing.Color.Red;

            serieKneeRight_Correction.ChartType = SeriesChartType.Line;
            serieKneeRight_Correction.MarkerStyle = MarkerStyle.Circle;
            serieKneeRight_Correction.XValueType = ChartValueType.Double;
            serieKneeRight_Correction.Color = System.Drawing.Color.Blue;

            serieKneeLeftToSpineDistant.ChartType = SeriesChartType.Line;
            serieKneeLeftToSpineDistant.MarkerStyle = MarkerStyle.Circle;
            serieKneeLeftToSpineDistant.XValueType = ChartValueType.Double;
            serieKneeLeftToSpineDistant.Color = System.Drawing.Color.Red;

            serieKneeRightToSpineDistant.ChartType = SeriesChartType.Line;
            serieKneeRightToSpineDistant.MarkerStyle = MarkerStyle.Circle;
            serieKneeRightToSpineDistant.XValueType = ChartValueType.Double;
            serieKneeRightToSpineDistant.Color = System.Drawing.Color.Blue;

            serieLeft_Position = new Series();
            serieLeft_Position.ChartType = SeriesChartType.Point;
            serieLeft_Position.MarkerStyle = MarkerStyle.Circle;
            serieLeft_Position.XValueType = ChartValueType.Double;
            serieLeft_Position.Color = System.Drawing.Color.Red;
            serieLeft_Position.MarkerSize = 10;
            serieLeft_Position.Name = "LEFT STEP";

            serieRight_Position = new Series();
            serieRight_Position.ChartType = SeriesChartType.Point;
            serieRight_Position.MarkerStyle = MarkerStyle.Circle;
            serieRight_Position.XValueType = ChartValueType.Double;
            serieRight_Position.Color = System.Drawing.Color.Blue;
            serieRight_Position.MarkerSize = 10;
            serieRight_Position.Name = "RIGHT STEP";

            serieKneeLeft_HipFootLine_Distant.ChartType = SeriesChartType.Line;
            serieKneeLeft_HipFootLine_Distant.MarkerStyle = MarkerStyle.Circle;
            serieKneeLeft_HipFootLine_Distant.XValueType = ChartValueType.Double;
            serieKneeLeft_HipFootLine_Distant.Color = System.Drawing.Color.Red;

            serieKneeRight_HipFootLine_Distant.ChartType = SeriesChartType.Line;
            serieKneeRight_HipFootLine_Distant.MarkerStyle = MarkerStyle.Circle;
            serieKneeRight_HipFootLine_Distant.XValueType = ChartValueType.Double;
            serieKneeRight_HipFootLine_Distant.Color = System.Drawing.Color.Blue;

            serieSpineFrontView.ChartType = SeriesChartType.Line;
            serieSpineFrontView.MarkerStyle = MarkerStyle.Circle;
            serieSpineFrontView.XValueType = ChartValueType.Double;
            serieSpineFrontView.Color = System.Drawing.Color.Red;
            serieSpineSideView.ChartType = SeriesChartType.Line;
            serieSpineSideView.MarkerStyle = MarkerStyle.Circle;
            serieSpineSideView.XValueType = ChartValueType.Double;
            serieSpineSideView.Color = System.Drawing.Color.Blue;

            serieHip_KneeZDiference_Rigt = new Series();
            serieAnkle_KneeZDiference_Rigt = new Series();
            serieHip_KneeZDiference_Left = new Series();
            serieAnkle_KneeZDiference_Left = new Series();

            //Chart parameters---------------------------------
            //Slow and accuarate values for CorrectRotationChart1 ()-----
            int correctRotationChart1_flag = 0;
            byte bones = 3;
            string path = "";
            System.IO.FileStream fs = null;
            List<long> frames = new List<long>();
            List<long> bodyIDs = new List<long>();
            short correspondingBodyIndex = 0;
            // Cleared, so the frame list matches this generation.
            chartFrameReference.Clear();

            // Live windows have no file; they only refocus the main window and return.
            if (typeScreen == 1) { path = WorkSpace.workSpace_playerControl1.FileName; }
            else if (typeScreen == 2) { path = WorkSpace.workSpace_playerControl2.FileName; }
            else
            {
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                (
                    delegate ()
                    {
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }
                ));
                return;
            }
            try
            {
                long fileID = 0;
                long playFileIDLocal = 0;
                TimeSpan kinectTime = new TimeSpan();
                Microsoft.Kinect.Vector4 floor = new Microsoft.Kinect.Vector4();
                ushort numFrameMatched = 0;
                List<IReadOnlyDictionary<JointType, Joint>> iListJoint = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> leftHandState = new List<HandState>();
                List<HandState> rightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> iListOrientation = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
                SpheresList tempList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Same body file as in GetAllInfo.
                string path_2 = path.Substring(path.LastIndexOf('\\') + 1, 21);
                string path_3 = "";
                path_3 = System.IO.Path.Combine(path, "Kinect-Body-" + path_2 + ".kb");

                long totalFrames = BodyFile.PlayFileGeneric_Open(path_3, ref fs, ref frames, ref bones);
                double baseDistant = 0;

                {
                    // Step 0 has no stride and is left out. Left strides are plotted negative and
                    // right strides positive, against the step frame.
                    for (int i = 1; i < stepsHelper.Count; i++)
                    {
                        if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                        {
                            serieLeft.Points.AddXY(-stepsHelper.Get(i).strideLength, stepsHelper.Get(i).numFrame);
                            serieLeft.Points[serieLeft.Points.Count - 1].Label = Application.Current.TryFindResource("MeasureControl_Walking_Frame")?.ToString() + ": " + stepsHelper.Get(i).numFrame;
                        }
                        else
                        {
                            serieRight.Points.AddXY(stepsHelper.Get(i).strideLength, stepsHelper.Get(i).numFrame);
                            serieRight.Points[serieRight.Points.Count - 1].Label = Application.Current.TryFindResource("MeasureControl_Walking_Frame")?.ToString() + ": " + stepsHelper.Get(i).numFrame;
                        }
                    }
                }

                for (long index = init_frame; index <= end_Frame; index++)
                {
                    if (index < frames.Count && index >= 0)
                    {
                        fs.Seek(frames[(int)index], System.IO.SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(bones, fs, ref fileID, ref playFileIDLocal, ref kinectTime, ref floor, ref numFrameMatched, iListJoint, leftHandState, rightHandState, iListOrientation);

                        if (iListJoint.Count >= 1)
                        {
                            correspondingBodyIndex = KinectDrive.CalculateBodyID(typeScreen, iListJoint);

                            MeasureHelper.Charge_NewJointsValues(ref tempList, floor, iListJoint, leftHandState, rightHandState, correspondingBodyIndex);

                            //Editing points for chart ;)
                            if (numFrameMatched > 0)
                            {
                                // These nested tests are the exact opposite of the rejection in
                                // CalculateNewValuesV2, so the chart covers the frames the
                                // detector used, with the lessThan4m distance limit added.
                                if (!lessThan4m || tempList.GetPositionSphere(0).Z <= 40)
                                {
                                    if (tempList.GetJointTrakingState((int)JointType.AnkleRight) == SpheresList.Sphere.JointTrackingState.Tracking || tempList.GetJointTrakingState((int)JointType.AnkleLeft) == SpheresList.Sphere.JointTrackingState.Tracking)
                                    {
                                        if ((tempList.GetJointTrakingState((int)JointType.AnkleRight) == SpheresList.Sphere.JointTrackingState.Tracking && tempList.GetJointTrakingState((int)JointType.AnkleLeft) == SpheresList.Sphere.JointTrackingState.Tracking)
                                          || tempList.GetPositionSphere(0).Z >= 15)
                                        {
                                            if (tempList.GetJointTrakingState((int)JointType.AnkleLeft) == SpheresList.Sphere.JointTrackingState.Tracking || tempList.GetJointTrakingState((int)JointType.KneeLeft) == SpheresList.Sphere.JointTrackingState.Tracking)
                                            {
                                                if (tempList.GetJointTrakingState((int)JointType.AnkleRight) == SpheresList.Sphere.JointTrackingState.Tracking || tempList.GetJointTrakingState((int)JointType.KneeRight) == SpheresList.Sphere.JointTrackingState.Tracking)
                                                {
                                                    // The first plotted frame fixes the rotation angle
                                                    // from SpineBase (X, Z). It also fixes SpineBase's
                                                    // base height: above the floor plane when
                                                    // camera-angle correction is on, otherwise its raw
                                                    // Y.
                                                    if (correctRotationChart1_flag < 1)
                                                    {
                                                        CorrectRotationChart1_CalculateAngle(new Point(tempList.GetPositionSphere((int)JointType.SpineBase).X / 10, tempList.GetPositionSphere((int)JointType.SpineBase).Z / 10));

                                                        if (MainWindow.CameraAngle_Correct)
                                                        {
                                                            baseDistant = _3D_geometric.Distant_Floor(tempList.Get_SphereKinectPosition((int)JointType.SpineBase), floor);
                                                        }
                                                        else
                                                        {
                                                            baseDistant = tempList.Get_SphereKinectPosition((int)JointType.SpineBase).Y;
                                                        }
                                                        correctRotationChart1_flag++;
                                                    }

                                                    // Ankle difference taken as left minus right, the
                                                    // opposite sign of the detector's dif, divided by 10
                                                    // and plotted against the frame index.
                                                    serie.Points.AddXY((tempList.GetPositionSphere((int)JointType.AnkleLeft).Z - tempList.GetPositionSphere((int)JointType.AnkleRight).Z) / 10, index);

                                                    serieCoxisMove.Points.AddXY(tempList.GetPositionSphere((int)JointType.SpineBase).Z / 10, tempList.GetPositionSphere((int)JointType.SpineBase).X / 10);
                                                    // SpineBase path rotated by the first frame's angle.
                                                    // X and Y are swapped when plotted, as for the knee
                                                    // and step positions.
                                                    var spineBase_Pos = CorrectRotationChart1_RotatePoint(new Point(tempList.GetPositionSphere((int)JointType.SpineBase).X / 10, tempList.GetPositionSphere((int)JointType.SpineBase).Z / 10));
                                                    serieCoxisMove_Correction.Points.AddXY(spineBase_Pos.Y, spineBase_Pos.X);


                                                    double distantAlpha = 0;
                                                    if (MainWindow.CameraAngle_Correct)
                                                    {
                                                        distantAlpha = _3D_geometric.Distant_Floor(tempList.Get_SphereKinectPosition((int)JointType.SpineBase), floor);
                                                    }
                                                    else
                                                    {
                                                        distantAlpha = tempList.Get_SphereKinectPosition((int)JointType.SpineBase).Y;
                                                    }
                                                    // SpineBase height change relative to the first
                                                    // plotted frame, against SpineBase Z.
                                                    serieCoxisMove2.Points.AddXY(tempList.GetPositionSphere((int)JointType.SpineBase).Z / 10, distantAlpha - baseDistant);

                                                    var kneeLeft_Pos = CorrectRotationChart1_RotatePoint(new Point(tempList.GetPositionSphere((int)JointType.KneeLeft).X / 10, tempList.GetPositionSphere((int)JointType.KneeLeft).Z / 10));
                                                    serieKneeLeft_Correction.Points.AddXY(kneeLeft_Pos.Y, kneeLeft_Pos.X);
                                                    var KneRight_Pos = CorrectRotationChart1_RotatePoint(new Point(tempList.GetPositionSphere((int)JointType.KneeRight).X / 10, tempList.GetPositionSphere((int)JointType.KneeRight).Z / 10));
                                                    serieKneeRight_Correction.Points.AddXY(KneRight_Pos.Y, KneRight_Pos.X);

                                                    {
                                                        // Knee X offset from SpineBase, against knee Z.
                                                        serieKneeLeftToSpineDistant.Points.AddXY(tempList.GetPositionSphere((int)JointType.KneeLeft).Z / 10, (tempList.GetPositionSphere((int)JointType.KneeLeft).X - tempList.GetPositionSphere((int)JointType.SpineBase).X) / 10);
                                                        serieKneeRightToSpineDistant.Points.AddXY(tempList.GetPositionSphere((int)JointType.KneeRight).Z / 10, (tempList.GetPositionSphere((int)JointType.KneeRight).X - tempList.GetPositionSphere((int)JointType.SpineBase).X) / 10);
                                                    }

                                                    {
                                                        // Distance of each foot from the line through its
                                                        // knee and hip in the X-Y plane; left values are
                                                        // negated.
                                                        Vector2 lineP1 = new Vector2(tempList.GetPositionSphere((int)JointType.KneeLeft).X, tempList.GetPositionSphere((int)JointType.KneeLeft).Y);
                                                            Vector2 lineP2 = new Vector2(tempList.GetPositionSphere((int)JointType.HipLeft).X, tempList.GetPositionSphere((int)JointType.HipLeft).Y);
                                                        Vector2 punt = new Vector2(tempList.GetPositionSphere((int)JointType.FootLeft).X, tempList.GetPositionSphere((int)JointType.FootLeft).Y);
                                                        serieKneeLeft_HipFootLine_Distant.Points.AddXY(tempList.GetPositionSphere((int)JointType.KneeLeft).Z / 10, -_2D_geometric.Point_to_2PointLine_Distant(lineP1, lineP2, punt) / 10);
                                                        lineP1 = new Vector2(tempList.GetPositionSphere((int)JointType.KneeRight).X, tempList.GetPositionSphere((int)JointType.KneeRight).Y);
                                                        lineP2 = new Vector2(tempList.GetPositionSphere((int)JointType.HipRight).X, tempList.GetPositionSphere((int)JointType.HipRight).Y);
                                                        punt = new Vector2(tempList.GetPositionSphere((int)JointType.FootRight).X, tempList.GetPositionSphere((int)JointType.FootRight).Y);
                                                        serieKneeRight_HipFootLine_Distant.Points.AddXY(tempList.GetPositionSphere((int)JointType.KneeRight).Z / 10, _2D_geometric.Point_to_2PointLine_Distant(lineP1, lineP2, punt) / 10);
                                                    }

                                                    // Per-frame spine angles from the same Euler call
                                                    // the detector uses.
                                                    var euler3 = tempList.GetEulerAngle3(0, 20, 0, 0, 0, 0, true, true, true, true, false, false, false, false);
                                                    serieSpineFrontView.Points.AddXY(index, euler3[0]);
                                                    serieSpineSideView.Points.AddXY(index, euler3[1]);

                                                    // Knee depth relative to the hip and to the ankle
                                                    // for each side, divided by 10, per frame.
                                                    serieHip_KneeZDiference_Rigt.Points.AddXY(index, (tempList.GetPositionSphere((int)JointType.KneeRight).Z - tempList.GetPositionSphere((int)JointType.HipRight).Z) / 10);
                                                    serieAnkle_KneeZDiference_Rigt.Points.AddXY(index, (tempList.GetPositionSphere((int)JointType.KneeRight).Z - tempList.GetPositionSphere((int)JointType.AnkleRight).Z) / 10);
                                                    serieHip_KneeZDiference_Left.Points.AddXY(index, (tempList.GetPositionSphere((int)JointType.KneeLeft).Z - tempList.GetPositionSphere((int)JointType.HipLeft).Z) / 10);
                                                    serieAnkle_KneeZDiference_Left.Points.AddXY(index, (tempList.GetPositionSphere((int)JointType.KneeLeft).Z - tempList.GetPositionSphere((int)JointType.AnkleLeft).Z) / 10);

                                                    chartFrameReference.Add(index);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Step positions are rotated with the same angle and plotted per side.
                for (int i = 0; i < stepsHelper.Count; i++)
                {
                    var pt = CorrectRotationChart1_RotatePoint(new Point(stepsHelper.Get(i).position.X / 10, stepsHelper.Get(i).position.Z / 10));
                    if (stepsHelper.Get(i).side == _3D_Steps.Side.LEFT)
                    {
                        serieLeft_Position.Points.AddXY(pt.Y, pt.X);
                    }
                    else
                    {
                        serieRight_Position.Points.AddXY(pt.Y, pt.X);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Lets the user pick one of two charts, regenerates the chart data, and shows the chosen
        /// chart modally. Option 0 is the ankle-difference chart with step markers; option 1 is the
        /// two-panel SpineBase movement chart.
        /// </summary>
        void btnChart_Click(object sender, RoutedEventArgs e)
        {
            List<string> chartOptions = new List<string>();
            chartOptions.Add((Application.Current.TryFindResource("MeasureControl_Walking_Chart_FootDiferences_Title").ToString()));
            chartOptions.Add((Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_Title").ToString()));

            DRABEVEL.Chart.ChartSelect chartSelect = new DRABEVEL.Chart.ChartSelect(400, chartOptions);
            chartSelect.Owner = this;
            chartSelect.ShowDialog();

            GenerateChartInfo();

            if (chartSelect.SelectedOption == 0)
            {
                List<Series> series = new List<Series>();
                series.Add(serie);
                series.Add(serieLeft);
                series.Add(serieRight);
                // The X axis runs from -1.5 to 1.5 in steps of 0.5. The Y axis starts at the first
                // point's frame rounded down to a multiple of 30 (95 gives 90), or at init_frame
                // when there are no points, with a 30-frame interval.
                DRABEVEL.Chart.Chart chart1 = new DRABEVEL.Chart.Chart(Application.Current.TryFindResource("MeasureControl_Walking_Chart_FootDiferences_Title").ToString(), series, Application.Current.TryFindResource("MeasureControl_Walking_Chart_FootDiferences_AxisXTitle").ToString(),
                    -1.5, 1.5, 0.5,
                    Application.Current.TryFindResource("MeasureControl_Walking_Chart_FootDiferences_AxisYTitle").ToString(), serie.Points.Count > 0 ? (int)(serie.Points[0].YValues[0] / 30.0) * 30 : (int)(init_frame / 30.0) * 30, null, 30);
                chart1.Owner = this;
                chart1.ShowDialog();
            }
            else if (chartSelect.SelectedOption == 1)
            {

                List<Series> serieClipPlano = new List<Series>();
                serieClipPlano.Add(serieCoxisMove);

                List<Series> serieCorrec = new List<Series>();
                serieCorrec.Add(serieCoxisMove_Correction);

                List<Series> serieClipPlano2 = new List<Series>();
                serieClipPlano2.Add(serieCoxisMove2);

                // Upper panel: SpineBase X against Z, with Y limits of -0.15 to 0.15. Lower panel:
                // height change, with limits of -0.5 to 0.5. The rotated path is added to the
                // first panel.
                DRABEVEL.Chart.ChartX2 chartX2 = new DRABEVEL.Chart.ChartX2(Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_Title").ToString(),
                    Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_SubTitle1").ToString(),
                    serieClipPlano, Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_AxisXTitle1").ToString(), 1.5, null, 0.5, true, Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_AxisYTitle1").ToString(), -0.15, 0.15, 0.05, false,
                    Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_SubTitle2").ToString(),
                    serieClipPlano2, Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_AxisXTitle2").ToString(), 1.5, null, 0.5, true, Application.Current.TryFindResource("MeasureControl_Walking_Chart_SpineBaseMove_AxisYTitle2").ToString(), -0.5, 0.5, 0.1, false
                    );
                chartX2.AddCorrectRotation_Chart1(serieCorrec);
                chartX2.Owner = this;
                chartX2.ShowDialog();
            }

            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                (
                    delegate ()
                    {
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }
                ));
        }

        /// <summary>
        /// Serialises each chart series as a list of points, then chartFrameReference, into
        /// ChartSeries.Info with BinaryFormatter; a reader must deserialise in this same order. The
        /// file is replaced each time, and exceptions pass to the caller after the stream is
        /// closed.
        /// </summary>
        void SaveChartInfo(string folderPath)
        {
            string path = folderPath + "\\ChartSeries.Info";
            FileStream fs = null;

            try
            {
                fs = new FileStream(path, FileMode.Create);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bf.Serialize(fs, DataPointCollection_To_List(serie.Points));
                bf.Serialize(fs, DataPointCollection_To_List(serieLeft.Points));
                bf.Serialize(fs, DataPointCollection_To_List(serieRight.Points));

                bf.Serialize(fs, DataPointCollection_To_List(serieCoxisMove.Points));
                bf.Serialize(fs, DataPointCollection_To_List(serieCoxisMove_Correction.Points));
                bf.Serialize(fs, DataPointCollection_To_List(serieCoxisMove2.Points));

                bf.Serialize(fs, DataPointCollection_To_List(serieKneeLeft_Correction.Points));
                bf.Serialize(fs, DataPointCollection_To_List(serieKneeRight_Correction.Points));
                bf.Serialize(fs, DataPointCollection_To_List(serieKneeLeftToSpineDistant.Points));
                bf.Serialize(fs, DataPointCollection_To_List(serieKneeRightToSpineDistant.Points));

                bf.Serialize(fs, DataPointCollection_To_List(serieLeft_Position.Points));
                bf.Serialize(fs, DataPointCollection_To_List(serieRight_Position.Points));
                bf.Serialize(fs, DataPointCollection_To_List(serieKneeLeft_HipFootLine_Distant.Points));
                bf.Serialize(fs, DataPointCollection_To_List(serieKneeRight_HipFootLine_Distant.Points));

                bf.Serialize(fs, DataPointCollection_To_List(serieSpineFrontView.Points));
                bf.Serialize(fs, DataPointCollection_To_List(serieSpineSideView.Points));
                bf.Serialize(fs, DataPointCollection_To_List(serieHip_KneeZDiference_Rigt.Points));
                bf.Serialize(fs, DataPointCollection_To_List(serieAnkle_KneeZDiference_Rigt.Points));
                bf.Serialize(fs, DataPointCollection_To_List(serieHip_KneeZDiference_Left.Points));
                bf.Serialize(fs, DataPointCollection_To_List(serieAnkle_KneeZDiference_Left.Points));

                bf.Serialize(fs, chartFrameReference);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Keeps only each point's X value and first Y value.
        /// </summary>
        List<Point> DataPointCollection_To_List(DataPointCollection dataPointCollection)
        {
            List<Point> list_ = new List<Point>();
            foreach (DataPoint dp in dataPointCollection)
            {
                list_.Add(new Point(dp.XValue, dp.YValues[0]));
            }
            return list_;
        }

        /// <summary>
        /// Stores the signed angle between the +Y axis and the first SpineBase point (X, Z), passed
        /// as a Point. The acos of the dot product gives the unsigned angle, which is made negative
        /// when X is negative. Example: (1, 1) gives π/4 and (-1, 1) gives -π/4.
        /// </summary>
        void CorrectRotationChart1_CalculateAngle(Point coxiPosition_First)
        {
            Vector coxiVector = new Vector(coxiPosition_First.X, coxiPosition_First.Y);
            coxiVector.Normalize();
            Vector fromVector = new Vector(0, 1);

            var resultado = Math.Acos((fromVector.X * coxiVector.X + fromVector.Y * coxiVector.Y) / (Math.Sqrt(Math.Pow(fromVector.X, 2) + Math.Pow(fromVector.Y, 2)) * Math.Sqrt(Math.Pow(coxiVector.X, 2) + Math.Pow(coxiVector.Y, 2))));

            if (coxiPosition_First.X < 0)
            {
                CorrectRotationChart1_AngleRadian = -resultado;
            }
            else
            {
                CorrectRotationChart1_AngleRadian = resultado;
            }
        }
        /// <summary>
        /// Rotates a point counter-clockwise by the stored angle and rounds to two decimals. With
        /// the angle from CorrectRotationChart1_CalculateAngle, the first SpineBase point lands on
        /// the +Y axis; for example, (1, 1) with π/4 becomes (0, 1.41).
        /// </summary>
        Point CorrectRotationChart1_RotatePoint(Point pointToRotate)
        {
            double radians = CorrectRotationChart1_AngleRadian;
            return new Point
            {
                X = Math.Round((pointToRotate.X * Math.Cos(radians)) - (pointToRotate.Y * Math.Sin(radians)), 2),
                Y = Math.Round((pointToRotate.X * Math.Sin(radians)) + (pointToRotate.Y * Math.Cos(radians)), 2)
            };
        }

        /// <summary>
        /// Named set of stride length, separation and speed for one row of listDataInfo.
        /// </summary>
        class DataInfo
        {
            private string name = "";
            public string Name
            {
                get { return name; }
            }

            public double StrideLength = 0;
            public double Separation = 0;
            public double Speed = 0;

            public DataInfo(string name)
            {
                this.name = name;
            }
        }

        /// <summary>
        /// Snapshot of one frame: both ankle positions, SpineBase, time, frame number and spine
        /// angles. It is used for gait events and peaks.
        /// </summary>
        class PicoInfo
        {
            public Vector3 positionR;
            public Vector3 positionL;
            public Vector3 positionCoccyx;
            public DateTime time = DateTime.MinValue;
            public long numFrame;
            public double spine_FrontAngle = 0;
            public double spine_SideAngle = 0;

            /// <summary>
            /// Copies every field. Vector3 is a struct, so later changes to the source do not
            /// affect this copy.
            /// </summary>
            public void Set(PicoInfo picoInfo)
            {
                this.positionR = picoInfo.positionR;
                this.positionL = picoInfo.positionL;
                this.positionCoccyx = picoInfo.positionCoccyx;
                this.time = picoInfo.time;
                this.numFrame = picoInfo.numFrame;
                this.spine_FrontAngle = picoInfo.spine_FrontAngle;
                this.spine_SideAngle = picoInfo.spine_SideAngle;
            }
        }

        /// <summary>
        /// Foot phase of the detector; ND means not determined.
        /// </summary>
        enum SideType
        {
            LEFT = 0,
            RIGHT = 1,
            ND = 2,
        }

        /// <summary>
        /// Minimising is delegated to MeasureHelper with this window's mode.
        /// </summary>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            MeasureHelper.Window_Minimize(typeScreen);
        }

        /// <summary>
        /// Returns the step nearest to Z = 20: the first step with Z at or below 20, or the step
        /// before it when that one is closer. Example: Z 21 then 17 returns the 21 step (1 &lt; 3);
        /// Z 23 then 18 returns the 18 step. If no step reaches 20, the first step is returned; an
        /// exception gives null.
        /// </summary>
        public _3D_Steps.Step Get_2mStep_Frame()
        {
            try
            {
                int _2m_Step_Index = 0;
                for (int i = 0; i < stepsHelper.Count; i++)
                {
                    if (stepsHelper.Get(i).position.Z <= 20)
                    {
                        _2m_Step_Index = i;
                        break;
                    }
                }
                if (_2m_Step_Index > 0)
                {
                    if (stepsHelper.Get(_2m_Step_Index - 1).position.Z - 20 < 20 - stepsHelper.Get(_2m_Step_Index).position.Z)
                    {
                        _2m_Step_Index -= 1;
                    }
                }
                return stepsHelper.Get(_2m_Step_Index);
            }
            catch { }
            return null;
        }
        
        /// <summary>
        /// Detaches the window from the shared workspace. It clears the MeasureHelper slot for its
        /// mode and removes tracking from its view; for live it also drops the no-body handler and
        /// restores the bone width settings. liveComment is cleared in every mode.
        /// </summary>
        protected virtual void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            switch (typeScreen)
            {
                case 0:
                    MeasureHelper.measureControlLive = null;
                    BodyFile.SendNoBodyDetected -= BodyFile_SendNoBodyDetected;
                    // The live window clears view 1 when a player 2 control exists, otherwise view
                    // 2.
                    if (WorkSpace.workSpace_playerControl2 != null )
                    {
                        ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("");
                    }
                    else
                    {
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("");
                    }

                    // Restored once, with the flag cleared first.
                    if (isMeasureParameterChanged)
                    {
                        isMeasureParameterChanged = false;
                        MainWindow.Bone_Widht = boneWidth_backUp;
                        MainWindow.Bone_Widht_Widht_Active = boneWidthActivated_backUp;
                    }
                    break;
                case 1:
                    MeasureHelper.measureControlPlay1 = null;
                    ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).AddTraking("");
                    break;
                case 2:
                    MeasureHelper.measureControlPlay2 = null;
                    ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).AddTraking("");
                    break;
            }

            WorkSpace.liveComment = "";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Releasing the mouse on this window hands focus back to the main window.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                (
                    delegate ()
                    {
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }
                ));
        }

        /// <summary>
        /// Cancels a pending auto-stop, so the timer does not fire after the window is gone.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        /// <summary>
        /// One-shot timer: it is stopped and released first. View 2's recording is then stopped if
        /// it is still running, with StopRecord_CaseFlag raised before the press.
        /// </summary>
        private void AutomaticStop_Timer_Tick(object sender, EventArgs e)
        {
            automaticStop_Timer.Stop();
            automaticStop_Timer = null;
            if (WorkSpace.state_view2 == WorkSpace.State.RECORDING) //Auto Stop STEP 1!!!!
            {
                WorkSpace.StopRecord_CaseFlag = true;
                WorkSpace.workSpace_RecordControl2.btRecPress();
            }
        }
        /// <summary>
        /// Cancels a pending auto-stop press. AutoStop stays set, so no new timer is scheduled
        /// until btnReset_Click.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }
    }
}
