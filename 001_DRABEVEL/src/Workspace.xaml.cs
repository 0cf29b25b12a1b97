/*
 * Runs a two-screen workspace page for one patient that shows live Kinect body data and recorded
 * folders, records or snapshots into folders, and drives training films and course steps. Each
 * live frame starts a worker thread that takes the MainWindow.semGL monitor, feeds OpenTK_Body and
 * paints any screen not showing a player, while player controls call playFrame and playFrame2
 * under playVideoLock. Routing rests on shared statics: state_view1/state_view2, LinkModo with
 * numLinkModo, the per-source screen types and the names and comments shown. The constructor
 * builds views before Page_Loaded subscribes; Page_Unloaded closes recordings, unsubscribes and
 * nulls the statics.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DRABEVEL.CourseResult;
using DRABEVEL.Lib;
using DRABEVEL.Measure;
using DRABEVEL.Properties;
using Microsoft.Kinect;
using ShosabiApiLibrary;

namespace DRABEVEL
{
    /// <summary>
    /// WorkSpace.xaml の相互作用ロジック
    /// </summary>
    public partial class WorkSpace : Page
    {

        /// <summary>
        /// Patient whose data this page works on. The constructor stores it and copies its Code
        /// into HpgSettings, and the QR handler compares scanned patient codes against that Code to
        /// decide between opening a folder here and navigating to another patient's page.
        /// </summary>
        public static PatientModel myPatient;

        /// <summary>
        /// Per-screen state kept in state_view1 and state_view2. LIVE screens are painted by the
        /// Kinect frame thread, PLAY screens by their player control's frame callback, and
        /// RECORDING is set while a record folder is open for that screen, which stops a folder
        /// being opened there and stops the Kinect restart in the "back to real time" handlers.
        /// </summary>
        public enum State
        {
            RECORDING = 0, PLAY = 1, LIVE = 2, END = 3,
            // A view that shows nothing, under the three names its callers use.
            NONE = 4, NOTHING = NONE, NotActive = NONE
        }

        /// <summary>
        /// Names which view a screen hosts. The six screenN_*_Type fields remember one choice per
        /// screen and per source (live, player 1, player 2), so when link mode hands a screen to
        /// another source the link handlers can put back the view last chosen for that source.
        /// </summary>
        public enum ScreenType
        {
            VIDEO_COLOR = 0, DEPTH_COLOR = 1, _3D = 2,
            // COLOR is the colour view under the name the print window uses; REVIEW is never set.
            COLOR = VIDEO_COLOR, REVIEW = 3
        }

        /// <summary>
        /// Kind of recorded folder a player holds, set from its Comment.txt prefix when the folder
        /// is opened. PHOTO makes the frame callbacks show the loading indicator for a frame whose
        /// table is not loaded yet, even while the player is not paused.
        /// </summary>
        public enum TypeOfRecordedFile
        {
            VIDEO = 0, PHOTO = 1
        }

        /// <summary>
        /// Kind of training, read from TrainingSetting.xml when a training film starts and reset to
        /// VIDEO when that file is missing. At training end inside a course, SETTING_CHECK is the
        /// one value for which no SKIP folder is written.
        /// </summary>
        public enum TrainingType
        {
            VIDEO = 0, SNAPSHOT = 1, SETTING_CHECK = 2
        }

        /// <summary>
        /// Pull-down window that Page_Unloaded closes when one is set.
        /// </summary>
        public static CommentPullDawn commentPullDawn = null;

        /// <summary>
        /// When true, the live branches of the frame thread still update names, comments and body
        /// selection on the views but skip Paint. A training film with TrainingWithOutLive sets it,
        /// and the end of a training recording on screen 2 clears it.
        /// </summary>
        public static bool BlockLive { get; set; } = false;

        /// <summary>
        /// Last constructed page. Static members such as Check_MeasureControlShow use its size, and
        /// background threads use its Dispatcher to reach the UI.
        /// </summary>
        public static WorkSpace myWorkSpace = null;

        /// <summary>
        /// Read by the thread that follows a training recording: while it is true the just-recorded
        /// folder is not opened for playback. The deletion paths after a redo or abort set it back
        /// to false once the files are gone.
        /// </summary>
        public static bool RecordedFileWillBeDestroyed = false;

        /// <summary>
        /// Projects live depth data into 2D points for the views; refreshed from each live frame's
        /// depth data and passed to every live Paint call.
        /// </summary>
        public static _2D_CoordinatePoints _2D_CoordinatePoints_Live;

        /// <summary>
        /// Per-player 2D point sets, refreshed in playFrame and playFrame2 and handed to the
        /// matching Paint calls; GetCopyOf_2DCoordinatePoints copies them for CSV output. Opening a
        /// folder on screen 1 clears the first set only while the FeelField 8-point view is not
        /// activated.
        /// </summary>
        public static _2D_CoordinatePoints _2D_CoordinatePoints_Play1;
        public static _2D_CoordinatePoints _2D_CoordinatePoints_Play2;

        /// <summary>
        /// Holds the most recent per-frame worker thread; each live frame replaces it with a new
        /// thread.
        /// </summary>
        private System.Threading.Thread p1;
        /// <summary>
        /// Copies of the latest live frame's body count, floor plane, joints, hand states and
        /// orientations, written by the Kinect event handler before the worker thread starts.
        /// </summary>
        private ushort RTnumBody;
        private Vector4 RTfloorClipPlane;
        private List<IReadOnlyDictionary<JointType, Joint>> RTlistOfjoints;
        private List<HandState> RTlistHandLeftState;
        private List<HandState> RTlistHandRightState;
        private List<IReadOnlyDictionary<JointType, JointOrientation>> RTlistJointOrientations;

        /// <summary>
        /// Per-language measurement menus, each loaded from a subfolder of
        /// HpgSettings.HpgMeasureFolder. The lookups in this file pick by the current culture's
        /// two-letter code: "ja", "es" and "de" use their own set, and any other code, "zh"
        /// included, uses English.
        /// </summary>
        public static MeasureMenuConfig MeasureMenuConfigEnglish = new MeasureMenuConfig(HpgSettings.HpgMeasureFolder + "\\en");
        public static MeasureMenuConfig MeasureMenuConfigJapanese = new MeasureMenuConfig(HpgSettings.HpgMeasureFolder + "\\ja");
        public static MeasureMenuConfig MeasureMenuConfigSpanish = new MeasureMenuConfig(HpgSettings.HpgMeasureFolder + "\\es");
        public static MeasureMenuConfig MeasureMenuConfigGerman = new MeasureMenuConfig(HpgSettings.HpgMeasureFolder + "\\de");
        public static MeasureMenuConfig MeasureMenuConfigChinese = new MeasureMenuConfig(HpgSettings.HpgMeasureFolder + "\\zh");

        /// <summary>
        /// Labels for what each player shows; "LIVE" when no file is open. Opening a folder sets
        /// the label to the first 21 characters of the folder name, which is exactly the
        /// "yyyyMMdd-HH-mm-ss-fff" stamp that recording folders start with, optionally prefixed by
        /// a course name and a space.
        /// </summary>
        public static string playFileName1 = "LIVE";
        public static string playFileName2 = "LIVE";

        /// <summary>
        /// Comment text of the folder each player holds, read from its Comment.txt when the folder
        /// is opened and replaced when a view reports an edit for that file.
        /// </summary>
        public static string playFileComment1 = "";
        public static string playFileComment2 = "";
        /// <summary>
        /// Text shown on live views and written into Comment.txt, or offered in the comment dialog,
        /// when a recording closes. Trainings and snapshots put a bracketed tag at its start, and a
        /// measure template may supply it.
        /// </summary>
        public static string liveComment = "";

        /// <summary>
        /// All three points are reset to (-1, -1) each time the page is constructed.
        /// </summary>
        public static System.Windows.Point pointLive = new System.Windows.Point(-1, -1);
        public static System.Windows.Point pointPlay1 = new System.Windows.Point(-1, -1);
        public static System.Windows.Point pointPlay2 = new System.Windows.Point(-1, -1);

        /// <summary>
        /// One recorder shared by both record controls: with the microphone on, a record start
        /// writes audio.wav into the new record folder and the matching stop ends it.
        /// </summary>
        public static Audio audioRecord = new Audio();

        /// <summary>
        /// True while a training film or training data runs; it changes what a recording stop does,
        /// record-control visibility, how a folder is opened on screen 2 and where the measure
        /// controls go.
        /// </summary>
        public static bool trainingMode = false;
        public static TrainingType trainingType = TrainingType.VIDEO;

        /// <summary>
        /// Backing field of LinkModo. When true, one source drives both screens and numLinkModo
        /// names it (1 or 2); when false each screen shows its own source.
        /// </summary>
        private static bool linkModo = true;
        public static bool LinkModo
        {
            get { return linkModo; }
            set
            {
                // Check_MeasureControlShow runs only on a real change, so assigning the current
                // value does not reposition the measure controls.
                if (value != linkModo)
                {
                    linkModo = value;
                    Check_MeasureControlShow();
                }
            }
        }

        /// <summary>
        /// Which player drives both screens while linked: 1 or 2. Opening a folder on screen 1 sets
        /// 1, on screen 2 sets 2, and each player's link-activate handler sets its own number.
        /// </summary>
        public static byte numLinkModo = 1;

        /// <summary>
        /// Current state of each screen; see State. Both start LIVE on construction.
        /// </summary>
        public static State state_view1 = State.LIVE;
        public static State state_view2 = State.LIVE;

        /// <summary>
        /// Each screen owns one color, one 3D and one depth view. workSpace_view1 and
        /// workSpace_view2 point at whichever of the three is navigated into frameVideo1 or
        /// frameVideo2, and handlers test its runtime type to know which one that is.
        /// </summary>
        public static WorkSpace_ColorView workSpace_view1_color = null;
        public static WorkSpace_ColorView workSpace_view2_color = null;

        /// <summary>
        /// Set while an MP4 training film plays on screen 1; null for a training from recorded
        /// data, where player control 1 replays the training folder. Many training branches choose
        /// between the two on this field.
        /// </summary>
        public static WorkSpace_TrainingVideo workSpace_TrainingPlayer = null;
        /// <summary>
        /// Depth views per screen; like the color and 3D views they are created once per page and
        /// swapped into the screen's frame on demand.
        /// </summary>
        public static WorkSpace_DepthVideo workSpace_DepthVideo1 = null;
        public static WorkSpace_DepthVideo workSpace_DepthVideo2 = null;
        public static WorkSpace_3DView workSpace_view1_3D = null;
        public static WorkSpace_3DView workSpace_view2_3D = null;
        public static WorkSpace_View workSpace_view1 = null;
        public static WorkSpace_View workSpace_view2 = null;
        public static WorkSpace_Guide workSpace_Guide = null;
        /// <summary>
        /// Player controls exist only while their screen plays a folder: opening a folder creates
        /// one with its frame event wired to playFrame or playFrame2, and the stop handlers set it
        /// back to null. When both exist their other_control fields point at each other.
        /// </summary>
        public static WorkSapace_PlayerControl workSpace_playerControl1 = null;
        public static WorkSapace_PlayerControl workSpace_playerControl2 = null;
        /// <summary>
        /// Record control 2 is a different type from control 1 and carries the skip event and the
        /// StopDisable flag used by trainings.
        /// </summary>
        public static WorkSpace_RecordControl workSpace_RecordControl1 = null;
        public static WorkSpace_RecordControl_3 workSpace_RecordControl2 = null;

        /// <summary>
        /// Menus for the two screens; the constructor wires their events to the
        /// workSpace_View_Menu1_* and workSpace_View_Menu2_* handlers.
        /// </summary>
        public static WorkSpace_View_Menu workSpace_View_Menu1 = null;
        public static WorkSpace_View_Menu workSpace_View_Menu2 = null;

        /// <summary>
        /// Held by playFrame and playFrame2 so that frames from the two players never run at the
        /// same time; both write File_Mapping, OpenTK_Body and MainWindow body fields. The
        /// constructor replaces it with a fresh object.
        /// </summary>
        public static object playVideoLock = new object();

        private static bool _NotShow_ToolPanel = false;

        /// <summary>
        /// Hides or shows the tool panels of both current views and reruns
        /// Check_MeasureControlShow. The setter runs every time, even for an unchanged value, and
        /// needs both current views to be set.
        /// </summary>
        public static bool NotShow_ToolPanel
        {
            get { return _NotShow_ToolPanel; }
            set
            {
                _NotShow_ToolPanel = value;
                Check_MeasureControlShow();
                if (_NotShow_ToolPanel)
                {
                    workSpace_view1.ToolPanel_Hide();
                    workSpace_view2.ToolPanel_Hide();
                }
                else
                {
                    workSpace_view1.ToolPanel_Show();
                    workSpace_view2.ToolPanel_Show();
                }
            }
        }

        /// <summary>
        /// Record start handlers set it before starting a countdown thread; each countdown checks
        /// it once per second and returns when a stop handler has cleared it.
        /// </summary>
        private static bool recordTimeLimitInUse = false;   //時間制限機能を使用中かどうかのフラグ

        public static bool CourseRedo = false;             //再録画機能を評価コースで使用中かどうかのフラグ
        public static bool Course_BeforeExercise = false;  //「トレーニング前」機能を評価コースで使用中かどうかのフラグ
        /// <summary>
        /// This page only reads and clears it: when a training recording stops, the follow-up
        /// thread deletes the recorded folder as for a redo and clears the flag.
        /// </summary>
        public static bool CourseFinalizeDuringRecording = false;

        /// <summary>
        /// Copied and cleared when a training recording stops on screen 2; if it was true, the
        /// follow-up thread empties the recorded folder and leaves a Comment.txt plus a SKIP marker
        /// in it. The skip handler clears it as well.
        /// </summary>
        public static bool CourseAbort = false;
        /// <summary>
        /// The screen-2 stop handler runs under this lock. The countdown sets StopRecord_CaseFlag
        /// just before pressing stop; a call that saw the flag at entry returns if, once inside the
        /// lock, another call has already consumed it, so one timeout produces one stop.
        /// </summary>
        public static Object StopRecord_Lock = new object();
        public static bool StopRecord_CaseFlag = false;

        /// <summary>
        /// 評価コースで使用
        /// </summary>
        public static string TrainingPath
        {
            get { return trainingPath;}
        }
        /// <summary>
        /// Folder of the training in use: set when a training film starts and when an opened
        /// folder's bracketed comment names a training that WorkSpace_View_Menu.Get_TrainingPath
        /// can find.
        /// </summary>
        private static string trainingPath;
        /// <summary>
        /// Seconds from TimeLimit_Sec of the training settings. Non-zero makes a record start on
        /// screen 2 run a countdown of this length, taking precedence over the global record limit;
        /// training end sets it back to 0.
        /// </summary>
        private int trainingLimitTime = 0;
        /// <summary>
        /// Set from TrainingSettingXml when a training starts: both screens then show live data and
        /// the screen-1 views stay in training mode until the training ends.
        /// </summary>
        private bool trainingWithOutVideo = false;

        /// <summary>
        /// Saved Play1 colors while a recorded-data training swaps the player colors; training end
        /// and the course follow-up thread write them back to MainWindow.
        /// </summary>
        private System.Drawing.Color boneColorAux;
        private System.Drawing.Color joinColorAux;
        private System.Drawing.Color Color_3DDepthAux_Video; 

        /// <summary>
        /// Saved Play2 colors for the same swap.
        /// </summary>
        private System.Drawing.Color boneColorAux2;
        private System.Drawing.Color joinColorAux2;
        private System.Drawing.Color Color_3DDepthAux2_Video; 

        /// <summary>
        /// Set when training ends; the thread that follows a training recording sees it, does not
        /// open the recorded folder for playback, and clears it.
        /// </summary>
        private bool trainingEnding = false;

        /// <summary>
        /// Signalled by bwPlayCompletedSE_RunWorkerCompleted once the completion sound finishes.
        /// </summary>
        private System.Threading.ManualResetEvent mrePlayCompletedSE;

        /// <summary>
        /// Photo or video kind of each player's folder; see TypeOfRecordedFile.
        /// </summary>
        public static TypeOfRecordedFile typeOfRecordedFile_play1;
        public static TypeOfRecordedFile typeOfRecordedFile_play2;

        /// <summary>
        /// Remembered view type per screen and source. The ChangeTo handlers write the one for the
        /// source the current view shows (Get_NumPlayer 0, 1 or 2); the link handlers read them to
        /// restore a screen. The constructor starts screen 1 on color and screen 2 on 3D for live
        /// and player 1, and the other way round for player 2.
        /// </summary>
        public static ScreenType screen1_Live_Type;
        public static ScreenType screen1_Player1_Type;
        public static ScreenType screen1_Player2_Type;
        public static ScreenType screen2_Live_Type;
        public static ScreenType screen2_Player1_Type;
        public static ScreenType screen2_Player2_Type;

        /// <summary>
        /// Render-priority timer created in Page_Loaded that pushes frames to sub-displays every 33
        /// ms, about 30 times a second.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer subDisplay_Timer;

        /// <summary>
        /// True when the player's folder comment starts with "[SNAPSHOT-3DFIGURE]"; reset to false
        /// on each successful comment read.
        /// </summary>
        public static bool is3DPhotoRecordedFile_play1 = false;
        public static bool is3DPhotoRecordedFile_play2 = false;

        /// <summary>
        /// True when the player's folder holds Comment.wav; passed to the views as whether the
        /// microphone-play button is visible.
        /// </summary>
        public static bool flagAudioComment_Play1 = false;
        public static bool flagAudioComment_Play2 = false;


        /// <summary>
        /// FeelField 8-point panel; hidden when a scanned QR code belongs to another patient.
        /// </summary>
        public static WorkSpace_FeelField_8Point workSpace_FeelField_8Point = null;

        /// <summary>
        /// Sum of the actual heights of frameVideo1 and framePlayerControl1, measured once in
        /// Page_Loaded; 0 until then.
        /// </summary>
        private static double viewZone_HeightSize = 0;
        public static double ViewZone_HeightSize
        {
            get { return viewZone_HeightSize; }
        }

        /// <summary>
        /// Resets every static of the page, since statics outlive any one page, then builds the
        /// views for both screens, the two record controls and the two menus, and loads the saved
        /// live tool-panel state. MainWindow.MyKinectDrive must already exist, since its coordinate
        /// mapper and Active state are used here. Screen 1 starts on the color view and screen 2 on
        /// the 3D view, matching the screen-type defaults set further down.
        /// </summary>
        public WorkSpace(PatientModel patient)
        {
            MainWindow.LastRecordedPath = "";

            myWorkSpace = this;

            // A previous page leaves these statics set. LinkModo goes through its setter, so
            // Check_MeasureControlShow runs only if the old value was false.
            playVideoLock = new object();
            trainingMode = false;
            LinkModo = true;
            numLinkModo = 1;

            myPatient = patient;
            HpgSettings.myCurrentPatientCode = myPatient.Code;

            playFileName1 = "LIVE";
            playFileName2 = "LIVE";

            playFileComment1 = "";
            playFileComment2 = "";
            liveComment = "";

            pointLive = new System.Windows.Point(-1, -1);
            pointPlay1 = new System.Windows.Point(-1, -1);
            pointPlay2 = new System.Windows.Point(-1, -1);

            // The three point sets are built with identical arguments from the Kinect coordinate
            // mapper, one for live and one per player.
            _2D_CoordinatePoints_Live = new _2D_CoordinatePoints(  MainWindow.MyKinectDrive.Kinect_CoordinateMapper,
                                                         512, 424,
                                                         1920, 1080,
                                                         1500, 250);

            _2D_CoordinatePoints_Play1 = new _2D_CoordinatePoints(MainWindow.MyKinectDrive.Kinect_CoordinateMapper,
                                                         512, 424,
                                                         1920, 1080,
                                                         1500, 250);

            _2D_CoordinatePoints_Play2 = new _2D_CoordinatePoints(MainWindow.MyKinectDrive.Kinect_CoordinateMapper,
                                                         512, 424,
                                                         1920, 1080,
                                                         1500, 250);

            state_view1 = State.LIVE;
            state_view2 = State.LIVE;

            // Must run before any frame is navigated below, since frameHeader, frameVideo1 and the
            // other frames come from the XAML.
            InitializeComponent();

            MainWindow.ChargeDataBinding(this);
            MainWindow.Reset_MarkerModo();
            OpenTK_Body.ResetUniversal();

            frameHeader.Navigate(new WorkSpace_Header(myPatient, true));

            workSpace_Guide = new WorkSpace_Guide();
            frameGuide.Navigate(workSpace_Guide);

            // Screen 1 shows the color view first; the color and 3D views of both screens report
            // comment edits to WorkSpace_sendUpdateCommentFile.
            workSpace_view1_color = new WorkSpace_ColorView(1);
            workSpace_view1_3D = new WorkSpace_3DView(1);
            ((WorkSpace_3DView)workSpace_view1_3D).sendUpdateCommentFile += WorkSpace_sendUpdateCommentFile;
            workSpace_view1 = workSpace_view1_color;
            ((WorkSpace_ColorView)workSpace_view1_color).sendUpdateCommentFile += WorkSpace_sendUpdateCommentFile;
            frameVideo1.Navigate(workSpace_view1);

            workSpace_view2_3D = new WorkSpace_3DView(2);
            ((WorkSpace_3DView)workSpace_view2_3D).sendUpdateCommentFile += WorkSpace_sendUpdateCommentFile;
            workSpace_view2_color = new WorkSpace_ColorView(2);
            ((WorkSpace_ColorView)workSpace_view2_color).sendUpdateCommentFile += WorkSpace_sendUpdateCommentFile;

            // Screen 2 shows the 3D view first.
            workSpace_view2 = workSpace_view2_3D;
            frameVideo2.Navigate(workSpace_view2);

            // Depth views of both screens; they report comment edits to the same handler.
            workSpace_DepthVideo1 = new WorkSpace_DepthVideo(1);
            workSpace_DepthVideo2 = new WorkSpace_DepthVideo(2);
            workSpace_DepthVideo1.sendUpdateCommentFile += WorkSpace_sendUpdateCommentFile;
            workSpace_DepthVideo2.sendUpdateCommentFile += WorkSpace_sendUpdateCommentFile;

            // Record controls are navigated into framePlayerControl1 and framePlayerControl2;
            // later code swaps player controls into the same frames and back.
            Create_workSpace_RecordControl1();
            Create_workSpace_RecordControl2();

            // Every menu event of screen 1 goes to the matching workSpace_View_Menu1_* handler;
            // menu 2 mirrors this for screen 2.
            workSpace_View_Menu1 = new WorkSpace_View_Menu(1);
            workSpace_View_Menu1.sendChangeToColor += workSpace_View_Menu1_sendChangeToColor;
            workSpace_View_Menu1.sendChangeTo3D += workSpace_View_Menu1_sendChangeTo3D;
            workSpace_View_Menu1.sendPlayFileSlected += workSpace_View_Menu1_sendPlayFileSlected;
            workSpace_View_Menu1.sendChangeToRealTime += workSpace_View_Menu1_sendChangeToRealTime;
            workSpace_View_Menu1.sendMakeMeMainPlay += workSpace_View_Menu1_sendMakeMeMainPlay;
            workSpace_View_Menu1.sendMeasureItemTemplate += workSpace_View_Menu1_sendMeasureItemTemplate;
            workSpace_View_Menu1.sendTrainingFilmPlay += workSpace_View_Menu1_sendTrainingFilmPlay;
            workSpace_View_Menu1.sendChangeToDepth += workSpace_View_Menu1_sendChangeToDepth;
            frameMenu1.Navigate(workSpace_View_Menu1);

            workSpace_View_Menu2 = new WorkSpace_View_Menu(2);
            workSpace_View_Menu2.sendChangeToColor += workSpace_View_Menu2_sendChangeToColor;
            workSpace_View_Menu2.sendChangeTo3D += workSpace_View_Menu2_sendChangeTo3D;
            workSpace_View_Menu2.sendPlayFileSlected += workSpace_View_Menu2_sendPlayFileSlected;
            workSpace_View_Menu2.sendChangeToRealTime += workSpace_View_Menu2_sendChangeToRealTime;
            workSpace_View_Menu2.sendMakeMeMainPlay += workSpace_View_Menu2_sendMakeMeMainPlay;
            workSpace_View_Menu2.sendMeasureItemTemplate += workSpace_View_Menu2_sendMeasureItemTemplate;
            workSpace_View_Menu2.sendTrainingFilmPlay += workSpace_View_Menu2_sendTrainingFilmPlay;
            workSpace_View_Menu2.sendChangeToDepth += workSpace_View_Menu2_sendChangeToDepth;
            frameMenu2.Navigate(workSpace_View_Menu2);

            // Record control 2 starts hidden; the live frame thread shows it when, for example,
            // screen 1 plays on its own or a training runs.
            workSpace_RecordControl2.Visibility = Visibility.Hidden;

            // Without an active Kinect, recording on screen 1 is hidden, screen 2's training and
            // course menus are disabled and the screen-1 views are cleared.
            if (!MainWindow.MyKinectDrive.Active())
            {
                workSpace_RecordControl1.Visibility = Visibility.Hidden;

                workSpace_View_Menu2.trainingMenuActive = false;
                workSpace_View_Menu2.CourseMenuActive = false;

                ((WorkSpace_3DView)workSpace_view1_3D).ClearScreen();
                ((WorkSpace_ColorView)workSpace_view1_color).ClearScreen();
            }

            // Point sizes and spacing are static on _2D_CoordinatePoints and are copied from
            // MainWindow settings on every construction.
            _2D_CoordinatePoints.pointSizeRadius = MainWindow._2DPoint_2DPointSizeRadius;
            _2D_CoordinatePoints.linePoint_interdistant = MainWindow._2DPoint_LinePointSpace;
            _2D_CoordinatePoints._3DpointSizeRadius = MainWindow._2DPoint_3DPointSizeRadius;

            // These match the views navigated above for live, and player 2 starts with the two
            // screens' views swapped.
            screen1_Live_Type = ScreenType.VIDEO_COLOR;
            screen2_Live_Type = ScreenType._3D;
            screen1_Player1_Type = ScreenType.VIDEO_COLOR;
            screen2_Player1_Type = ScreenType._3D;
            screen1_Player2_Type = ScreenType._3D;
            screen2_Player2_Type = ScreenType.VIDEO_COLOR;

            // Tool-panel state that Page_Unloaded saves in this same folder is loaded back and
            // applied to all six views with source 0 (live); players pass 1 and 2 as the first
            // Reset_ToolPanel argument.
            string dir = HpgSettings.m_HpgAppDataFolder + "\\" + "JalraLor" + "\\" + "AKIRA_Release";
            ToolBarStateSave toolbarStateSave = new ToolBarStateSave(dir);
            toolbarStateSave.Load();

            if (workSpace_DepthVideo1 != null)
            {
                workSpace_DepthVideo1.Reset_ToolPanel(0, toolbarStateSave.InfoXml_Screen1);
            }

            if (workSpace_DepthVideo2 != null)
            {
                workSpace_DepthVideo2.Reset_ToolPanel(0, toolbarStateSave.InfoXml_Screen2);
            }

            if (workSpace_view1_color != null)
            {
                ((WorkSpace_ColorView)workSpace_view1_color).Reset_ToolPanel(0, toolbarStateSave.InfoXml_Screen1);
            }

            if (workSpace_view2_color != null)
            {
                ((WorkSpace_ColorView)workSpace_view2_color).Reset_ToolPanel(0, toolbarStateSave.InfoXml_Screen2);
            }

            if (workSpace_view1_3D != null)
            {
                ((WorkSpace_3DView)workSpace_view1_3D).Reset_ToolPanel(0, toolbarStateSave.InfoXml_Screen1);
            }

            if (workSpace_view2_3D != null)
            {
                ((WorkSpace_3DView)workSpace_view2_3D).Reset_ToolPanel(0, toolbarStateSave.InfoXml_Screen2);
            }
        }

        /// <summary>
        /// Clears whichever view each screen currently shows; both current views must be set.
        /// </summary>
        public static void Clear_ViewScreen()
        {
            workSpace_view1.ClearScreen();
            workSpace_view2.ClearScreen();
        }

        private void workSpace_View_Menu2_sendTrainingFilmPlay(string trainingFilmName, string trainingFilmPath)
        {
        }

        /// <summary>
        /// Starts a training from its folder. A subfolder ending in ".RoMC" makes it a
        /// recorded-data training replayed by player control 1 on screen 1; otherwise an MP4
        /// training player is placed on screen 1. TrainingSetting.xml supplies limits, flags and
        /// the live measures, Comment.txt the comment. A training without video keeps both screens
        /// live and returns early; the others set screen 1 to PLAY, switch screen 2 to color and
        /// finally apply the bone and marker tool settings.
        /// </summary>
        private void workSpace_View_Menu1_sendTrainingFilmPlay(string trainingFilmName, string trainingFilmPath)
        {
            TrainingSettingXml trainingSetting = null;
            trainingPath = trainingFilmPath;

            // This call is outside any try, so a missing or unreadable training folder throws to
            // the caller.
            string[] allDirectories = System.IO.Directory.GetDirectories(trainingFilmPath);
            string rommTrainingFolder = "";

            foreach (string item in allDirectories)
            {
                try
                {
                    // Picks the first subfolder whose path ends in ".RoMC" (case-sensitive), e.g.
                    // "T\\Squat\\rec.RoMC"; a path shorter than five characters throws inside
                    // Substring and is passed over by the empty catch.
                    if (item.Substring(item.Length - 5, 5) == ".RoMC")
                    {
                        rommTrainingFolder = item;
                        break;
                    }
                }
                catch
                {
                }
            }

            // Defaults used when TrainingSetting.xml is missing or fails part way: no time limit,
            // no mirror, looping on, video and live on, no auto start.
            trainingLimitTime = 0;
            bool screenKagami = false;
            bool intro_with_exercise = false;
            string screenMessage = "";
            trainingMode = true;
            bool looping = true;
            trainingWithOutVideo = false;
            bool trainingWithOutLive = false;
            bool recordAutoStartCondicion = false;

            TrainingSettingXml_MainContain.LiveAplly LiveBone2D = TrainingSettingXml_MainContain.LiveAplly.NO;
            TrainingSettingXml_MainContain.LiveAplly LiveMarker = TrainingSettingXml_MainContain.LiveAplly.NO;

            // Repeat count and auto-pause points are handed to the training player; the auto-pause
            // list stays null without a settings file.
            int timeRepeat = 0;
            List<long> autoPausedMili = null;

            // Each value is read in order inside one try, so an exception keeps what was read
            // before it and leaves the rest at the defaults above; the exception is only logged.
            if (File.Exists(trainingFilmPath + "\\" + "TrainingSetting.xml"))
            {
                try
                {
                    trainingSetting = new TrainingSettingXml(trainingFilmPath + "\\" + "TrainingSetting.xml");
                    trainingLimitTime = trainingSetting.XML_Info.TimeLimit_Sec;
                    screenKagami = trainingSetting.XML_Info.Kagami;
                    intro_with_exercise = trainingSetting.XML_Info.UseExerciseAsIntro;
                    screenMessage = trainingSetting.XML_Info.ScreenMenssage;
                    looping = trainingSetting.XML_Info.Looping;
                    trainingWithOutVideo = trainingSetting.XML_Info.TrainingWithOutVideo;
                    trainingWithOutLive = trainingSetting.XML_Info.TrainingWithOutLive;
                    trainingType = trainingSetting.XML_Info.TrainingType;
                    // Auto start of recording applies only when the special auto start is off.
                    // Example: Record_AutoStart true and SpecialAutoStart true gives false;
                    // Record_AutoStart true and SpecialAutoStart false gives true.
                    recordAutoStartCondicion = !trainingSetting.XML_Info.SpecialAutoStart && trainingSetting.XML_Info.Record_AutoStart;
                    MainWindow.ForceRecordDepthInfo = trainingSetting.XML_Info.ForceRecorDepthInfo;

                    LiveBone2D = trainingSetting.XML_Info.Live2DBone;
                    LiveMarker = trainingSetting.XML_Info.LiveMarker;

                    autoPausedMili = trainingSetting.XML_Info.AutoPausaMili;
                    timeRepeat = trainingSetting.XML_Info.TimeRepeat;
                    // Copies StopDisable to record control 2; training end sets it back to false
                    // and makes its record button visible again.
                    WorkSpace_RecordControl_3.StopDisable = trainingSetting.XML_Info.StopDisable;

                    // Each listed measure is looked up in the menu of the current language. A
                    // non-empty name with no match is passed to AssingMeasure_Live as the raw
                    // string; otherwise the found item, null when nothing matched, is passed.
                    // Every item also sets MaxScoreRecorded_Flag.
                    foreach (string item in trainingSetting.XML_Info.MeasureList)
                    {
                        MeasureItem measureItem = null;
                        if(CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ja")
                            measureItem = MeasureMenuConfigJapanese.find(item);
                        else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "es")
                            measureItem = MeasureMenuConfigSpanish.find(item);
                        else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "de")
                            measureItem = MeasureMenuConfigGerman.find(item);
                        else
                            measureItem = MeasureMenuConfigEnglish.find(item);

                        if (item != "" && measureItem == null)
                        {
                            OpenTK_Body.AssingMeasure_Live(item, trainingSetting.XML_Info.MeasureSpecialName, trainingSetting.XML_Info.IsAutoStop , trainingSetting.XML_Info.SpecialAutoStart);
                        }
                        else
                        {
                            OpenTK_Body.AssingMeasure_Live(measureItem, trainingSetting.XML_Info.MeasureSpecialName,
                                                            trainingSetting.XML_Info.IsAutoStop, trainingSetting.XML_Info.SpecialAutoStart);
                        }
                        MeasureHelper.MaxScoreRecorded_Flag = true;
                    }
                }
                catch (Exception dd)
                {
                    LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                }
            }
            else
            {
                // Without a settings file the training type falls back to VIDEO and the other
                // settings keep the defaults above.
                trainingType = TrainingType.VIDEO;
            }

            workSpace_RecordControl2.Visibility = Visibility.Hidden;

            // Screen 1's label becomes the film name; inside a course it is replaced by the course
            // header below.
            playFileName1 = trainingFilmName;

            // A missing or unreadable Comment.txt leaves the comment empty.
            if (File.Exists(trainingFilmPath + "\\" + "Comment.txt"))
            {
                try
                {
                    TextReader tReader = new StreamReader(trainingFilmPath + "\\" + "Comment.txt");
                    playFileComment1 = tReader.ReadToEnd();
                    tReader.Close();
                }
                catch (Exception dd)
                {
                    LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                    playFileComment1 = "";
                }
            }
            else
            {
                playFileComment1 = "";
            }

            // The film name in brackets starts the live comment. Recordings made during the
            // training save it, and opening such a folder later takes the text between "[" and "]"
            // as a training name to find its measures.
            liveComment = "[" + playFileName1 + "]";

            // Only the label changes inside a course; liveComment keeps the film name.
            if (CourseExecuteHelper.courseExecuteActive)
            {
                playFileName1 = CourseExecuteHelper.GetCurrentTrainingHeader();
            }

            // A training without video uses live data on both screens: link mode on with
            // numLinkModo 2, screen 1 on 3D without changing its angle, screen 2 on color, menu
            // 1's course item and menu 2's file menu disabled.
            if (trainingWithOutVideo)
            {
                /* ****************************************************************************************
                 * トレーニングにビデオ無しの処理
                 * ****************************************************************************************/

                workSpace_View_Menu1.MenuForTraining_MP4(true);
                LinkModo = true;
                numLinkModo = 2;
                workSpace_View_Menu1_sendChangeTo3D(0, 0, false);
                workSpace_View_Menu2_sendChangeToColor();

                // Dispatcher.Invoke runs the action synchronously on the menu's UI thread.
                workSpace_View_Menu1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    workSpace_View_Menu1.menuView.IsEnabled = true;
                    workSpace_View_Menu1.menuCourse.IsEnabled = false;
                }));

                workSpace_View_Menu2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    workSpace_View_Menu2.menuFile.IsEnabled = false;
                }));

                ToolPanel_ApplySpecialTrainingSetting(LiveBone2D, LiveMarker);

                // Screen-1 views enter training mode; HideCloseTrainigButton or training end takes
                // them out again.
                workSpace_DepthVideo1.ModoTraining(true);
                ((WorkSpace_3DView)workSpace_view1_3D).ModoTraining(true);
                ((WorkSpace_ColorView)workSpace_view1_color).ModoTraining(true);
                // An intro video, if present, plays on screen 1 and
                // WorkSpace_TrainingPlayer_sendIntroVideoEnd puts the current view back when it
                // ends. Without one, a training player is still created with an empty path and
                // never navigated, so workSpace_TrainingPlayer is non-null for the rest of the
                // training.
                if (File.Exists(trainingFilmPath + "\\" + "trainingIntro.mp4"))
                {
                    workSpace_TrainingPlayer = new WorkSpace_TrainingVideo(trainingFilmPath, screenKagami, intro_with_exercise, 
                                                                           screenMessage, looping, recordAutoStartCondicion, null);

                    workSpace_TrainingPlayer.sendIntroVideoEnd += WorkSpace_TrainingPlayer_sendIntroVideoEnd;
                    workSpace_TrainingPlayer.sendTrainingModeEnd += workSpace_TrainingPlayer_sendTrainingModeEnd;
                    frameVideo1.Navigate(workSpace_TrainingPlayer);
                    workSpace_TrainingPlayer.Change_FileName(playFileName1);
                    workSpace_TrainingPlayer.Change_FileComment(playFileComment1);
                }
                else
                {
                    workSpace_TrainingPlayer = new WorkSpace_TrainingVideo("", screenKagami, intro_with_exercise,
                                                                            screenMessage, looping, recordAutoStartCondicion, null);
                }
                // The training without video is fully set up; the playback setup below is skipped.
                return;
            }

            // Kinect frames and the main window are blocked only around SetTimeRepeat and released
            // right after it.
            KinectDrive.BlockKinect = true;
            MainWindow.myMainWindows.IsEnabled = false;
            WorkSpace_TrainingVideo.SetTimeRepeat(timeRepeat);
            KinectDrive.BlockKinect = false;
            MainWindow.myMainWindows.IsEnabled = true;

            // Screen 1 counts as playing from here on, for MP4 and recorded-data trainings alike.
            state_view1 = State.PLAY;
            // MP4 training: the player runs on screen 1 with the auto-pause points and reports its
            // end to workSpace_TrainingPlayer_sendTrainingModeEnd.
            if (rommTrainingFolder == "")
            {
                workSpace_TrainingPlayer = new WorkSpace_TrainingVideo(trainingFilmPath, screenKagami, intro_with_exercise, 
                                                                        screenMessage, looping, recordAutoStartCondicion, autoPausedMili);
                workSpace_TrainingPlayer.sendTrainingModeEnd += workSpace_TrainingPlayer_sendTrainingModeEnd;
                frameVideo1.Navigate(workSpace_TrainingPlayer);
                workSpace_TrainingPlayer.Change_FileName(playFileName1);
                workSpace_TrainingPlayer.Change_FileComment(playFileComment1);
            }

            // Menu 1 switches to the training layout that matches the training kind.
            if (rommTrainingFolder == "")
            {
                workSpace_View_Menu1.MenuForTraining_MP4(true);
            }
            else
            {
                workSpace_View_Menu1.MenuForTraining_AkiraData(true);
            }

            workSpace_View_Menu2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                workSpace_View_Menu2.menuFile.IsEnabled = false;
            }));

            // Both branches leave link mode off so each screen shows its own source;
            // InitialMinimize also calls MeasureHelper.Window_Minimize for index 0.
            if (trainingSetting != null && trainingSetting.XML_Info.InitialMinimize)
            {
                if (LinkModo == true)
                {
                    LinkModo = false;
                }
                MeasureHelper.Window_Minimize(0);
            }
            else
            {
                LinkModo = false;
            }

            // Screen 2 shows the live color view while screen 1 plays the training.
            workSpace_View_Menu2_sendChangeToColor();
            // Recorded-data training: any old player 1 is stopped, a new one is wired like a
            // normal screen-1 playback, and record control 2 stays disabled until the player
            // reports frames.
            if (rommTrainingFolder != "")
            {
                workSpace_RecordControl2.IsEnabled = false;

                if (workSpace_playerControl1 != null)
                {
                    workSpace_playerControl1.StopPlay();
                }
                workSpace_playerControl1 = new WorkSapace_PlayerControl(1, null);
                workSpace_playerControl1.sendPlayFrameEvent += playFrame;
                workSpace_playerControl1.sendStopEvent += workSpace_playerControl1_sendStopEvent;
                workSpace_playerControl1.sendStopExitEvent += workSpace_playerControl1_sendStopExitEvent;
                workSpace_playerControl1.SendLinkModoActivateEvent += workSpace_playerControl1_SendLinkModoActivateEvent;
                workSpace_playerControl1.SendLinkModoDesactivateEvent += workSpace_playerControl1_SendLinkModoDesactivateEvent;
                workSpace_playerControl1.SendBackToRealTimeEvent += workSpace_View_Menu1_sendChangeToRealTime;

                // Polls NumFrame every 100 ms with no timeout, then on the UI thread enables
                // record control 2 and puts the screen-1 views into training mode.
                Thread p2 = new Thread(() =>
                {
                    while (workSpace_playerControl1.NumFrame == 0)
                    {
                        Thread.Sleep(100);
                    }
                    workSpace_RecordControl2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        workSpace_RecordControl2.IsEnabled = true;
                        workSpace_DepthVideo1.ModoTraining(true);
                        ((WorkSpace_3DView)workSpace_view1_3D).ModoTraining(true);
                        ((WorkSpace_ColorView)workSpace_view1_color).ModoTraining(true);
                    }));
                });
                p2.Start();

                // Swaps the Play1 and Play2 colors so the training shows in the player-2 colors,
                // keeping the originals in the aux fields; training end and the course follow-up
                // thread restore them. Example: Play1 red and Play2 blue become Play1 blue and
                // Play2 red.
                joinColorAux = MainWindow.joinColor_Play1;
                boneColorAux = MainWindow.boneColor_Play1;
                Color_3DDepthAux_Video = MainWindow.Color_3DDepth_Play1_Video;

                joinColorAux2 = MainWindow.joinColor_Play2;
                boneColorAux2 = MainWindow.boneColor_Play2;
                Color_3DDepthAux2_Video = MainWindow.Color_3DDepth_Play2_Video;

                MainWindow.Color_3DDepth_Play1_Video = MainWindow.Color_3DDepth_Play2_Video;

                MainWindow.joinColor_Play1 = MainWindow.joinColor_Play2;
                MainWindow.boneColor_Play1 = MainWindow.boneColor_Play2;

                MainWindow.Color_3DDepth_Play2_Video = Color_3DDepthAux_Video;

                MainWindow.joinColor_Play2 = joinColorAux;
                MainWindow.boneColor_Play2 = boneColorAux;

                // Loads the .RoMC folder into player control 1 with an empty course name.
                workSpace_playerControl1.WorkSpace_TrainingVideo(rommTrainingFolder, "");

                // All six views reset their tool panels for source 1 without saved state.
                if (workSpace_DepthVideo1 != null)
                {
                    workSpace_DepthVideo1.Reset_ToolPanel(1, null);
                }

                if (workSpace_view1_color != null)
                {
                    ((WorkSpace_ColorView)workSpace_view1_color).Reset_ToolPanel(1, null);
                }

                if (workSpace_view1_3D != null)
                {
                    ((WorkSpace_3DView)workSpace_view1_3D).Reset_ToolPanel(1, null);
                }


                if (workSpace_DepthVideo2 != null)
                {
                    workSpace_DepthVideo2.Reset_ToolPanel(1, null);
                }

                if (workSpace_view2_color != null)
                {
                    ((WorkSpace_ColorView)workSpace_view2_color).Reset_ToolPanel(1, null);
                }

                if (workSpace_view2_3D != null)
                {
                    ((WorkSpace_3DView)workSpace_view2_3D).Reset_ToolPanel(1, null);
                }
            }
            // Runs on every path except the training without video, which applies it before
            // returning.
            ToolPanel_ApplySpecialTrainingSetting(LiveBone2D, LiveMarker);
            // TrainingWithOutLive stops live painting and moves screen 2 to its 3D view without
            // changing the angle.
            if (trainingWithOutLive)
            {
               BlockLive = true;
               workSpace_View_Menu2_sendChangeTo3D(0, 0, false);
            }
        }

        /// <summary>
        /// Drops the intro player and shows screen 1's current view again.
        /// </summary>
        private void WorkSpace_TrainingPlayer_sendIntroVideoEnd()
        {
            workSpace_TrainingPlayer = null;
            frameVideo1.Navigate(workSpace_view1);
        }

        /// <summary>
        /// Only a training without video changes anything: its screen-1 views leave training mode
        /// on the UI thread.
        /// </summary>
        public void HideCloseTrainigButton()
            {
                if (trainingWithOutVideo)
                {
                    myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        workSpace_DepthVideo1.ModoTraining(false);
                        ((WorkSpace_3DView)workSpace_view1_3D).ModoTraining(false);
                        ((WorkSpace_ColorView)workSpace_view1_color).ModoTraining(false);
                    }));
                }
            }

        /// <summary>
        /// Waits on a background thread, polling every 10 ms, until screen 2's color view shows
        /// live (Get_NumPlayer 0) and its tool panel exists; an exception during the wait ends the
        /// wait early. Then on the UI thread YES_ON and YES_OFF save the current values through
        /// CourseExecuteHelper and force the setting, while NO leaves it alone. Bone selection is
        /// forced on the two color views only, marker selection on all six views.
        /// </summary>
        private void ToolPanel_ApplySpecialTrainingSetting(  TrainingSettingXml_MainContain.LiveAplly liveBone2D, 
                                                             TrainingSettingXml_MainContain.LiveAplly liveMarker)
        {
            new Thread(() =>
            {
                try
                {
                    while (((WorkSpace_ColorView)workSpace_view2_color).Get_NumPlayer() != 0 || !((WorkSpace_ColorView)workSpace_view2_color).ToolPanelExist)
                    {
                        Thread.Sleep(10);
                    }
                }
                catch
                { 
                }
                // Invoke blocks this background thread until the UI thread has applied the
                // settings.
                myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    if (liveBone2D == TrainingSettingXml_MainContain.LiveAplly.YES_OFF)
                    {
                        try
                        {
                            CourseExecuteHelper.SaveToolPanelBoneValues();
                            ((WorkSpace_ColorView)workSpace_view1_color).ToolPanel_BoneSelect(false);
                            ((WorkSpace_ColorView)workSpace_view2_color).ToolPanel_BoneSelect(false);
                        }
                        catch 
                        { }
                    }
                    else if (liveBone2D == TrainingSettingXml_MainContain.LiveAplly.YES_ON)
                    {
                        try
                        {
                            CourseExecuteHelper.SaveToolPanelBoneValues();
                            ((WorkSpace_ColorView)workSpace_view1_color).ToolPanel_BoneSelect(true);
                            ((WorkSpace_ColorView)workSpace_view2_color).ToolPanel_BoneSelect(true);
                        }
                        catch
                        { }
                    }

                    if (liveMarker == TrainingSettingXml_MainContain.LiveAplly.YES_OFF)
                    {
                        try
                        {
                            CourseExecuteHelper.SaveToolPanelMarkerValues();
                            ((WorkSpace_ColorView)workSpace_view1_color).ToolPanel_MarkerSelect(false);
                            ((WorkSpace_ColorView)workSpace_view2_color).ToolPanel_MarkerSelect(false);

                            workSpace_DepthVideo1.ToolPanel_MarkerSelect(false);
                            workSpace_DepthVideo2.ToolPanel_MarkerSelect(false);

                            ((WorkSpace_3DView)workSpace_view1_3D).ToolPanel_MarkerSelect(false);
                            ((WorkSpace_3DView)workSpace_view2_3D).ToolPanel_MarkerSelect(false);
                        }
                        catch
                        { }
                    }
                    else if (liveMarker == TrainingSettingXml_MainContain.LiveAplly.YES_ON)
                    {
                        try
                        {
                            CourseExecuteHelper.SaveToolPanelMarkerValues();
                            ((WorkSpace_ColorView)workSpace_view1_color).ToolPanel_MarkerSelect(true);
                            ((WorkSpace_ColorView)workSpace_view2_color).ToolPanel_MarkerSelect(true);

                            workSpace_DepthVideo1.ToolPanel_MarkerSelect(true);
                            workSpace_DepthVideo2.ToolPanel_MarkerSelect(true);

                            ((WorkSpace_3DView)workSpace_view1_3D).ToolPanel_MarkerSelect(true);
                            ((WorkSpace_3DView)workSpace_view2_3D).ToolPanel_MarkerSelect(true);
                        }
                        catch
                        { }
                    }
                }));
            }).Start();
        }

        /// <summary>
        /// Skip from record control 2: during a recording it stops the recording, whose stop
        /// handler then runs the training follow-up; otherwise the training ends at once.
        /// CourseAbort is cleared afterwards, once the stop handler has already copied it.
        /// </summary>
        public void workSpace_RecordControl2_sendSkipTraining()
        {
            if (state_view2 == State.RECORDING)
            {
                workSpace_RecordControl2_sendStopEvent();
            }
            else
            {
                workSpace_TrainingPlayer_sendTrainingModeEnd();
            }
            CourseAbort = false;
        }

        /// <summary>
        /// Ends a training: undoes StopDisable, restores the swapped colors and stops player 1 for
        /// recorded-data trainings, takes the screen-1 views out of training mode and presses stop
        /// on a running screen-2 recording. Unless a course is running and a recording was just
        /// stopped, both screens go back to live. In an active, unfinished course it may write a
        /// SKIP folder and then advances the course; otherwise screen 1 shows its current view.
        /// </summary>
        public void workSpace_TrainingPlayer_sendTrainingModeEnd()
        {

            // Tells the thread that follows a stopped training recording not to open that
            // recording for playback.
            trainingEnding = true;
            trainingLimitTime = 0;       //時間制限終了

            bool skip = false;

            // Trainings with StopDisable hid record control 2's record button; ending shows it
            // again.
            if (WorkSpace_RecordControl_3.StopDisable)
            {
                WorkSpace_RecordControl_3.StopDisable = false;

                if(workSpace_RecordControl2 != null)
                {
                    workSpace_RecordControl2.Dispatcher.Invoke(new Action(() =>
                    {
                        workSpace_RecordControl2.btRec.Visibility = Visibility.Visible;
                    }));
                }
            }


            // A non-null player 1 means a recorded-data training, which swapped the colors when it
            // started.
            if (workSpace_playerControl1 != null)
            {

                MainWindow.joinColor_Play1 = joinColorAux;
                MainWindow.boneColor_Play1 = boneColorAux;
                MainWindow.Color_3DDepth_Play1_Video = Color_3DDepthAux_Video;

                MainWindow.joinColor_Play2 = joinColorAux2;
                MainWindow.boneColor_Play2 = boneColorAux2;
                MainWindow.Color_3DDepth_Play2_Video = Color_3DDepthAux2_Video;

                workSpace_playerControl1.StopPlay();
                workSpace_DepthVideo1.ModoTraining(false);
                ((WorkSpace_3DView)workSpace_view1_3D).ModoTraining(false);
                ((WorkSpace_ColorView)workSpace_view1_color).ModoTraining(false);
            }

            if (trainingWithOutVideo)
            {
                workSpace_DepthVideo1.ModoTraining(false);
                ((WorkSpace_3DView)workSpace_view1_3D).ModoTraining(false);
                ((WorkSpace_ColorView)workSpace_view1_color).ModoTraining(false);
            }

            // Presses record control 2's start/stop button to end the recording still running;
            // skip marks that the stop path takes over.
            if (state_view2 == State.RECORDING)
            {
                workSpace_RecordControl2.PushRecordStartStopButton();
                skip = true;
            }

            // Kept for the SKIP folder's Comment.txt, since liveComment is cleared just below.
            string liveComentAux = liveComment;

            // Example: in a course with a recording just stopped, the course is active and skip is
            // true, so this reset is left out; outside a course, or with nothing recording, it
            // runs.
            if (!CourseExecuteHelper.courseExecuteActive || !skip)
            {
                if (trainingWithOutVideo)
                {
                    numLinkModo = 1;
                    workSpace_View_Menu1_sendChangeToColor();
                }

                // trainingMode is already false again when screen 2 is sent back to live below, so
                // workSpace_View_Menu2_sendChangeToRealTime takes its non-training branch.
                LinkModo = true;
                trainingMode = true;
                playFileComment1 = "";
                liveComment = "";
                playFileName1 = "LIVE";
                state_view1 = State.LIVE;
                trainingMode = false;
                if (state_view2 == State.PLAY)
                {
                    workSpace_View_Menu2_sendChangeToRealTime();
                }
                // Screen 2 goes to the 3D view and its angle is applied.
                workSpace_View_Menu2_sendChangeTo3D(0, 0, true);

                // Whether an MP4 player exists decides which training menu layout is turned off.
                if (workSpace_TrainingPlayer != null)
                {
                    workSpace_View_Menu1.MenuForTraining_MP4(false);
                }
                else
                {
                    workSpace_View_Menu1.MenuForTraining_AkiraData(false);
                }
            }

            // An empty MeasureItem replaces the live measure.
            OpenTK_Body.AssingMeasure_Live(new MeasureItem(), "", true, false);

            // Course still running: record the skip if needed and move on to the next step; the
            // return keeps the else branch from navigating screen 1 a second time.
            if (CourseExecuteHelper.courseExecuteActive && !CourseExecuteHelper.courseExecuteFinalize)
            {
                if (trainingType != TrainingType.SETTING_CHECK)
                {
                    // Writes the SKIP folder unless the training repeats and has already recorded
                    // once.
                    if (!WorkSpace_TrainingVideo.IsTrainingRepeat || !WorkSpace_TrainingVideo.IsTrainingRepeat_OneRecordedFlag)
                    {
                        // The folder name is "yyyyMMdd" + "-" + "HH-mm-ss-fff" + "V" + version +
                        // ".RoMC"; at 14:05:09.123 the time part reads "14-05-09-123". Its first
                        // 21 characters are the timestamp that players later use as the folder
                        // label.
                        string timeStr = DateTime.Now.ToString("HH-mm-ss-fff", CultureInfo.CurrentUICulture.DateTimeFormat);
                        string dirName = DateTime.Now.ToString("yyyyMMdd", CultureInfo.CurrentUICulture.DateTimeFormat);

                        string newFolderName = Path.Combine(CourseExecuteHelper.course_out_folder,
                                                                        dirName + "-" + timeStr + "V" + BodyFile.Version + ".RoMC");


                        // Creates the folder with the saved live comment in Comment.txt, an empty
                        // SKIP marker and, for evaluation trainings, an EVALUATION-TRAINING
                        // marker, then registers it with the course. A failure is logged and the
                        // course still advances.
                        try
                        {
                            if (!Directory.Exists(newFolderName))
                            {
                                Directory.CreateDirectory(newFolderName);
                            }

                            //コメントファイルを作成
                            TextWriter tWriterComment = new StreamWriter(Path.Combine(newFolderName, "Comment.txt"));
                            tWriterComment.WriteLine(liveComentAux);
                            tWriterComment.Close();

                            File.Create(Path.Combine(newFolderName, "SKIP")).Close();

                            if (CourseExecuteHelper.IsEvaluationTraining)
                            {
                                File.Create(Path.Combine(newFolderName, "EVALUATION-TRAINING")).Close();
                            }
                            CourseExecuteHelper.RegisterSkipFolder(newFolderName);
                        }
                        catch(Exception exception)
                        {
                            LogOut.WriteLine(exception.Message + Environment.NewLine + exception.StackTrace, LogOut.LogLevel.Debug);
                        }
                    }
                }
                {
                    // Shows screen 1's current view and advances the course with step argument 0.
                    frameVideo1.Navigate(workSpace_view1);
                    CourseExecuteHelper.CourseExecute_Next(0);
                }
                return;
            }
            else
            {
                frameVideo1.Navigate(workSpace_view1);
            }
        }

        /// <summary>
        /// Applies a measurement template to screen 1's 3D view: up to two compare joints (the
        /// first two when there are more, null for missing ones), the select and tracking joints,
        /// the three plane angles and the measure control. In a fully live state a non-empty
        /// default comment becomes the live comment.
        /// </summary>
        private void workSpace_View_Menu1_sendMeasureItemTemplate(MeasureItem measureItem)
        {
            if (workSpace_view1_3D != null)
            {
                if (measureItem.CompareJoints.Count >= 2)
                {
                    ((WorkSpace_3DView)workSpace_view1_3D).CompareTemplate(measureItem.CompareJoints[0], measureItem.CompareJoints[1]);
                }
                else if (measureItem.CompareJoints.Count >= 1)
                {
                    ((WorkSpace_3DView)workSpace_view1_3D).CompareTemplate(measureItem.CompareJoints[0], null);
                }
                else
                {
                    ((WorkSpace_3DView)workSpace_view1_3D).CompareTemplate(null, null);
                }
                ((WorkSpace_3DView)workSpace_view1_3D).SelectTemplate(measureItem.SelectJoints);
                ((WorkSpace_3DView)workSpace_view1_3D).TrakingTemplate(measureItem.TrakingJoints);
                ((WorkSpace_3DView)workSpace_view1_3D).BasicFrontPlaneAngleTemplate(measureItem.FrontPlaneAngle);
                ((WorkSpace_3DView)workSpace_view1_3D).BasicHorizontalPlaneAngleTemplate(measureItem.HorizontalPlaneAngle);
                ((WorkSpace_3DView)workSpace_view1_3D).BasicSagitalPlaneAngleTemplate(measureItem.SagittalPlaneAngle);

                ((WorkSpace_3DView)workSpace_view1_3D).Charge_MeasureControl(measureItem.MeasureControl);
                // Placement of the measure controls depends on the control just loaded.
                Check_MeasureControlShow();
            }

            if (state_view1 == State.LIVE && state_view2 == State.LIVE && measureItem.DefaultComment != "")
            {
                liveComment = measureItem.DefaultComment;
            }
        }

        /// <summary>
        /// Same as the screen-1 handler for screen 2's 3D view, except that in a fully live state
        /// the default comment replaces liveComment even when it is empty.
        /// </summary>
        private void workSpace_View_Menu2_sendMeasureItemTemplate(MeasureItem measureItem)
        {
            if (workSpace_view2_3D != null)
            {
                if (measureItem.CompareJoints.Count >= 2)
                {
                    ((WorkSpace_3DView)workSpace_view2_3D).CompareTemplate(measureItem.CompareJoints[0], measureItem.CompareJoints[1]);
                }
                else if (measureItem.CompareJoints.Count >= 1)
                {
                    ((WorkSpace_3DView)workSpace_view2_3D).CompareTemplate(measureItem.CompareJoints[0], null);
                }
                else
                {
                    ((WorkSpace_3DView)workSpace_view2_3D).CompareTemplate(null, null);
                }
                ((WorkSpace_3DView)workSpace_view2_3D).SelectTemplate(measureItem.SelectJoints);
                ((WorkSpace_3DView)workSpace_view2_3D).TrakingTemplate(measureItem.TrakingJoints);
                ((WorkSpace_3DView)workSpace_view2_3D).BasicFrontPlaneAngleTemplate(measureItem.FrontPlaneAngle);
                ((WorkSpace_3DView)workSpace_view2_3D).BasicHorizontalPlaneAngleTemplate(measureItem.HorizontalPlaneAngle);
                ((WorkSpace_3DView)workSpace_view2_3D).BasicSagitalPlaneAngleTemplate(measureItem.SagittalPlaneAngle);
                ((WorkSpace_3DView)workSpace_view2_3D).Charge_MeasureControl(measureItem.MeasureControl);
                Check_MeasureControlShow();
            }

            if (state_view1 == State.LIVE && state_view2 == State.LIVE)
            {
                liveComment = measureItem.DefaultComment;
            }
        }

        /// <summary>
        /// Receives comment edits from any view. A null file name means the live comment. Otherwise
        /// each player whose label equals the name takes the new comment, so both are updated when
        /// both show the same folder, and its audio flag is refreshed.
        /// </summary>
        private void WorkSpace_sendUpdateCommentFile(string newComment, string fileName)
        {
            if (fileName == null)
            {
                liveComment = newComment;
            }
            else
            {
                if (playFileName1 == fileName)
                {
                    playFileComment1 = newComment;

                    try
                    {
                        // The audio flag follows the folder open in menu 1; an exception while
                        // checking is logged and keeps the old flag.
                        if (File.Exists(workSpace_View_Menu1.fileOpenName + "\\Comment.wav"))
                        {
                            flagAudioComment_Play1 = true;
                        }
                        else
                        {
                            flagAudioComment_Play1 = false;
                        }
                    }
                    catch (Exception dd)
                    {
                        LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                    }
                }

                if (playFileName2 == fileName)
                {
                    playFileComment2 = newComment;

                    try
                    {
                        if (File.Exists(workSpace_View_Menu2.fileOpenName + "\\Comment.wav"))
                        {
                            flagAudioComment_Play2 = true;
                        }
                        else
                        {
                            flagAudioComment_Play2 = false;
                        }
                    }
                    catch (Exception dd)
                    {
                        LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                    }
                }
            }
        }

        /// <summary>
        /// Enables or disables both menus; a missing menu is skipped.
        /// </summary>
        public static void MenuIsEnable(bool flag)
        { 
            if(workSpace_View_Menu1 != null)
            {
                workSpace_View_Menu1.IsEnabled = flag;
            }
            if (workSpace_View_Menu2 != null)
            {
                workSpace_View_Menu2.IsEnabled = flag;
            }
        }

        /// <summary>
        /// Makes player 2 the source of both screens. Linked with player 1 driving, it clicks
        /// player 1's link button and then player 2's; linked with player 2 already driving, it
        /// clicks none; unlinked, it clicks player 2's. Screen 2 then goes to color and screen 1 to
        /// 3D with the angle applied, each through its menu's dispatcher.
        /// </summary>
        private void workSpace_View_Menu2_sendMakeMeMainPlay()
        {
            if (linkModo)
            {
                if (numLinkModo == 1)
                {
                    if (workSpace_playerControl1 != null)
                    {
                        workSpace_playerControl1.btLinkModo_Click(null, null);
                    }
                    if (workSpace_playerControl2 != null)
                    {
                        workSpace_playerControl2.btLinkModo_Click(null, null);
                    }
                }
            }
            else
            {
                if (workSpace_playerControl2 != null)
                {
                    workSpace_playerControl2.btLinkModo_Click(null, null);
                }
            }

            // Dispatcher.Invoke runs synchronously, so screen 2 switches before screen 1.
            workSpace_View_Menu2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                workSpace_View_Menu2_sendChangeToColor();
            }));
            workSpace_View_Menu1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                workSpace_View_Menu1_sendChangeTo3D(0, 0, true);
            }));
        }

        /// <summary>
        /// Mirror of workSpace_View_Menu2_sendMakeMeMainPlay: player 1 becomes the source, screen 1
        /// goes to color and screen 2 to 3D.
        /// </summary>
        private void workSpace_View_Menu1_sendMakeMeMainPlay()
        {
            if (linkModo)
            {
                if (numLinkModo == 2)
                {
                    if (workSpace_playerControl2 != null)
                    {
                        workSpace_playerControl2.btLinkModo_Click(null, null);
                    }
                    if (workSpace_playerControl1 != null)
                    {
                        workSpace_playerControl1.btLinkModo_Click(null, null);
                    }
                }
            }
            else
            {
                if (workSpace_playerControl1 != null)
                {
                    workSpace_playerControl1.btLinkModo_Click(null, null);
                }
            }

            workSpace_View_Menu1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                workSpace_View_Menu1_sendChangeToColor();
            }));
            workSpace_View_Menu2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
            }));
        }

        /// <summary>
        /// Returns screen 2 to live, on the UI thread. If screen 2 plays, it releases player 2's
        /// link, stop-exits player 2, then restores a live pair (no player 1), hands screen 2 to
        /// its color view (player 1 still playing) or, in training, stops the training media, and
        /// resets menu 2's file items and measure control 2. If screen 2 is not playing and nothing
        /// records, the Kinect is closed and reopened with a 500 ms pause that blocks the UI
        /// thread.
        /// </summary>
        private void workSpace_View_Menu2_sendChangeToRealTime()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (state_view2 == State.PLAY)
                {
                    LogOut.WriteLine("測定ファイルを閉じる　－　WorkSpace.workSpace_View_Menu2_sendChangeToRealTime()", LogOut.LogLevel.Normal);
                    // Player 2 drives both screens only when linked with numLinkModo 2; its link
                    // button is clicked to release that first.
                    if (linkModo)
                    {
                        if (numLinkModo == 2)
                        {
                            workSpace_playerControl2.btLinkModo_Click(null, null);
                        }
                    }
                    if (workSpace_playerControl2 != null)
                    {
                        workSpace_playerControl2.StopPlayExit();
                    }
                    if (trainingMode == false)
                    {
                        // No player left on screen 1: link mode comes back on, screen 1 goes to
                        // color and screen 2 to 3D with its angle applied.
                        if (workSpace_playerControl1 == null)
                        {
                            LinkModo = true;
                            workSpace_View_Menu1_sendChangeToColor();
                            workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                        }
                        else
                        {
                            // Player 1 still plays: if it was driving through link mode its link
                            // button is clicked, and screen 2 shows its color view.
                            if (LinkModo)
                            {
                                if (numLinkModo == 1)
                                {
                                    workSpace_playerControl1.btLinkModo_Click(null, null);
                                }
                            }
                            workSpace_view2 = workSpace_view2_color;
                            frameVideo2.Navigate(workSpace_view2);
                        }
                    }
                    else
                    {
                        // In training the training media is stopped instead of rearranging the
                        // screens.
                        if (workSpace_TrainingPlayer != null)
                        {
                            workSpace_TrainingPlayer.Stop();
                        }
                        else
                        {
                            if (workSpace_playerControl1 != null)
                            {
                                workSpace_playerControl1.Stop_Action();
                            }
                        }
                    }

                    // Menu 2 forgets the open folder and hides its CSV and video encoding items;
                    // measure control 2 is closed.
                    workSpace_View_Menu2.fileOpenName = "";
                    workSpace_View_Menu2.CVS_Create_visible = false;
                    workSpace_View_Menu2.VideoEncoding_visible = false;
                    MeasureHelper.Close_MeasureControl(2);
                }
                else
                {
                    // The Kinect restart is refused while either screen records.
                    if (state_view1 != State.RECORDING && state_view2 != State.RECORDING)
                    {
                        MainWindow.MyKinectDrive.Close();
                        System.Threading.Thread.Sleep(500);
                        MainWindow.MyKinectDrive.Open(false);
                    }
                }
            }));
        }

        /// <summary>
        /// Returns screen 1 to live, on the UI thread. If screen 1 plays, player 1's link is
        /// released when it drives both screens, player 1 stop-exits, course result mode ends,
        /// screen 1 goes to color, link mode is reset when no player 2 remains or player 2's link
        /// button is clicked when it drives, and menu 1's file items and measure control 1 are
        /// reset. Otherwise, with nothing recording, the Kinect is restarted as for screen 2.
        /// </summary>
        public void workSpace_View_Menu1_sendChangeToRealTime()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (state_view1 == State.PLAY)
                {
                    LogOut.WriteLine("測定ファイルを閉じる　－　WorkSpace.workSpace_View_Menu1_sendChangeToRealTime()", LogOut.LogLevel.Normal);
                    if (linkModo)
                    {
                        if (numLinkModo == 1)
                        {
                            if (workSpace_playerControl2 != null)
                            {
                                workSpace_playerControl1.btLinkModo_Click(null, null);
                            }
                        }
                    }
                    if (workSpace_playerControl1 != null)
                    {
                        workSpace_playerControl1.StopPlayExit();
                    }
                    if (CourseResultHelper.MODO_COURSE_RESULT)
                        CourseResultHelper.MODO_COURSE_RESULT = false;

                    // Screen 1 returns to its color view whether or not player 2 remains.
                    workSpace_View_Menu1_sendChangeToColor();

                    // With no player 2 left, link mode comes back on and screen 2 returns to its
                    // 3D view with the angle applied.
                    if (workSpace_playerControl2 == null)
                    {
                        LinkModo = true;
                        workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                    }
                    else
                    {
                        if (linkModo)
                        {
                            if (numLinkModo == 2)
                            {
                                workSpace_playerControl2.btLinkModo_Click(null, null);
                            }
                        }
                    }

                    workSpace_View_Menu1.fileOpenName = "";
                    workSpace_View_Menu1.CVS_Create_visible = false;
                    workSpace_View_Menu1.VideoEncoding_visible = false;
                    MeasureHelper.Close_MeasureControl(1);
                }
                else
                {
                    if (state_view1 != State.RECORDING && state_view2 != State.RECORDING)
                    {
                        MainWindow.MyKinectDrive.Close();
                        System.Threading.Thread.Sleep(500);
                        MainWindow.MyKinectDrive.Open(false);
                    }
                }

            }));
        }

        /// <summary>
        /// Creates record control 1 and wires its record, stop and snapshot events to the screen-1
        /// handlers.
        /// </summary>
        private void Create_workSpace_RecordControl1()
        {
            workSpace_RecordControl1 = new WorkSpace_RecordControl(1);
            framePlayerControl1.Navigate(workSpace_RecordControl1);
            workSpace_RecordControl1.sendRecEvent += workSpace_RecordControl1_sendRecEvent;
            workSpace_RecordControl1.sendStopEvent += workSpace_RecordControl1_sendStopEvent;
            workSpace_RecordControl1.Send_SnapshootStart_Event += workSpace_RecordControl1_Send_SnapshootStart_Event;

        }

        /// <summary>
        /// Last image captured for each sub-display. SendFrameToSubDisplay raises the flag on each
        /// timer tick and sends the stored image when there is one; in MP4 training screen 1's
        /// image comes from a screenshot of the training player instead.
        /// </summary>
        public static bool FlagGetImage_SubScreen1 = false;
        public static System.Windows.Media.ImageSource image_SubScreen1 = null;
        public static bool FlagGetImage_SubScreen2 = false;
        public static System.Windows.Media.ImageSource image_SubScreen2 = null;

        /// <summary>
        /// Creates record control 2 and wires record, stop, skip and snapshot events to the
        /// screen-2 handlers.
        /// </summary>
        private void Create_workSpace_RecordControl2()
        {
            workSpace_RecordControl2 = new WorkSpace_RecordControl_3(2);
            framePlayerControl2.Navigate(workSpace_RecordControl2);
            workSpace_RecordControl2.sendRecEvent += workSpace_RecordControl2_sendRecEvent;
            workSpace_RecordControl2.sendStopEvent += workSpace_RecordControl2_sendStopEvent;
            workSpace_RecordControl2.sendSkipEvent += workSpace_RecordControl2_sendSkipTraining;
            workSpace_RecordControl2.Send_SnapshootStart_Event += workSpace_RecordControl2_Send_SnapshootStart_Event;
        }

        /// <summary>
        /// Starts a snapshot on screen 1 into the test folder. A single photo opens a record file
        /// only from LIVE and sets Snapshoot_state with "[SNAPSHOT]" as the comment. Multi-photo
        /// lowers the depth table rate, opens the file from LIVE with "[SNAPSHOT-3DFIGURE]" in 3D
        /// figure mode or "[SNAPSHOT]" otherwise, and sets Snapshoot_MultiPhoto even when the
        /// screen was not live. A failed Create_RecordFile leaves the state unchanged.
        /// </summary>
        private void workSpace_RecordControl1_Send_SnapshootStart_Event()
        {
            if (!workSpace_RecordControl1.Flag_MultiPhoto)
            {
                if (state_view1 == State.LIVE)
                {
                    if (BodyFile.Create_RecordFile(HpgSettings.HpgTestFolder))
                    {
                        state_view1 = State.RECORDING;
                        // The driver's snapshot-end event is subscribed in Page_Loaded to
                        // MyKinectDrive_Send_SnapshootEnd_Event, which closes this file.
                        MainWindow.MyKinectDrive.Snapshoot_state = true;
                        liveComment = "[SNAPSHOT]";
                    }
                }
            }
            else
            {
                if (state_view1 == State.LIVE)
                {
                    MainWindow.Number_depthTables_per_second = 1;      //DepthCameraのFPSをここで下げる
                    if (BodyFile.Create_RecordFile(HpgSettings.HpgTestFolder))
                    {
                        state_view1 = State.RECORDING;
                        if (WorkSpace_RecordControl._3DFugure_Modo)
                        {
                            liveComment = "[SNAPSHOT-3DFIGURE]";
                        }
                        else
                        { liveComment = "[SNAPSHOT]"; }
                    }
                }
                MainWindow.MyKinectDrive.Snapshoot_MultiPhoto = true;
            }
        }

        /// <summary>
        /// Same as the screen-1 snapshot for screen 2, writing into the course output folder while
        /// a course runs. A single photo prefixes the existing live comment, e.g. "[Squat]" becomes
        /// "[SNAPSHOT][Squat]"; that prefix at position 0 later marks the folder as a photo.
        /// </summary>
        private void workSpace_RecordControl2_Send_SnapshootStart_Event()
        {
            string targetFolder = null;

            if (CourseExecuteHelper.courseExecuteActive)
            {
                targetFolder = CourseExecuteHelper.course_out_folder;
            }
            else
            {
                targetFolder = HpgSettings.HpgTestFolder;
            }

            if (!workSpace_RecordControl2.Flag_MultiPhoto)
            {
                if (state_view2 == State.LIVE)
                {
                    if (BodyFile.Create_RecordFile(targetFolder))
                    {
                        state_view2 = State.RECORDING;
                        MainWindow.MyKinectDrive.Snapshoot_state = true;
                        liveComment = "[SNAPSHOT]" + liveComment;
                    }
                }
            }
            else
            {
                if (state_view2 == State.LIVE)
                {
                    MainWindow.Number_depthTables_per_second = 1;             //DepthCameraのFPSをここで下げる
                    if (BodyFile.Create_RecordFile(targetFolder))
                    {
                        state_view2 = State.RECORDING;
                        if (WorkSpace_RecordControl._3DFugure_Modo)
                        {
                            liveComment = "[SNAPSHOT-3DFIGURE]";
                        }
                        else
                        { liveComment = "[SNAPSHOT]"; }
                    }
                }
                MainWindow.MyKinectDrive.Snapshoot_MultiPhoto = true;
            }
        }

        /// <summary>
        /// Called when the Kinect driver finishes a snapshot. In training it goes through the
        /// screen-2 stop handler and resets control 2's snapshot button. Otherwise it closes the
        /// record file on the main window's dispatcher, saves the live tool-panel state into the
        /// record folder, returns recording screens to LIVE and asks for a comment in a modal
        /// dialog before resetting both snapshot buttons.
        /// </summary>
        private void MyKinectDrive_Send_SnapshootEnd_Event()
        {
            // In training the snapshot is closed through the regular screen-2 stop handler, which
            // also runs the training follow-up.
            if (trainingMode)
            {
                workSpace_RecordControl2_sendStopEvent();
                workSpace_RecordControl2.changeSnapshootButton();
                return;
            }
            // The record file is closed on the main window's UI thread, and this call waits for
            // it.
            MainWindow.myMainWindows.Dispatcher.Invoke(new Action(() =>
            {
                BodyFile.Close_RecordFile();
            }));

            // Opening a folder later loads a ToolBarStateSave from that folder.
            ToolBarStateSave.SaveLive(BodyFile.Record_PathFolder);
            // Only a screen that was recording is returned to LIVE.
            if (state_view1 == State.RECORDING)
            {
                state_view1 = State.LIVE;
            }
            if (state_view2 == State.RECORDING)
            {
                state_view2 = State.LIVE;
            }
            Comment commentWindow = new Comment(liveComment, null, false);
            // The dialog is half the main window's size and placed a quarter in from its top-left
            // corner, so it sits centred. Example: a 1600×900 window at screen (0, 0) gives an
            // 800×450 dialog at left 400, top 225.
            commentWindow.Height = MainWindow.myMainWindows.ActualHeight / 2;
            commentWindow.Width = MainWindow.myMainWindows.ActualWidth / 2;
            System.Windows.Point pp = MainWindow.myMainWindows.PointToScreen(new System.Windows.Point(0, 0));
            commentWindow.Top = pp.Y + (commentWindow.Height / 2);
            commentWindow.Left = pp.X + ((commentWindow.Width / 2));
            commentWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            commentWindow.Owner = MainWindow.myMainWindows;
            commentWindow.ShowDialog();
            // The live comment survives only while both screens are live and a live measure
            // control exists, so the comment carries over to the next recording.
            if (state_view1 != State.LIVE || state_view2 != State.LIVE || MeasureHelper.measureControlLive == null)
            {
                liveComment = "";
            }
            workSpace_RecordControl1.changeSnapshootButton();
            workSpace_RecordControl2.changeSnapshootButton();
        }

        /// <summary>
        /// Stops a screen-1 recording: turns off Kinect recording, cancels any countdown and, when
        /// screen 1 was recording, stops audio, stores the live measure control name in
        /// FileMeasureControl.info and closes the record file on the main window's dispatcher. An
        /// OK close asks for the comment and saves the live tool-panel state. A NO_BODY result
        /// returns at once, so the state reset, comment clearing and setting-panel re-enable below
        /// do not run.
        /// </summary>
        private void workSpace_RecordControl1_sendStopEvent()
        {
            MainWindow.MyKinectDrive.RecordState = false;
            recordTimeLimitInUse = false;  //時間制限機能は使用中ではない

            if (state_view1 == State.RECORDING)
            {
                if (MainWindow.IsMicOn)
                {
                    audioRecord.Record_Stop();
                }
                // Measure info is stored only with a live measure control that has a non-empty
                // name, and it is written before the record file is closed.
                if (MeasureHelper.measureControlLive != null)
                {
                    if (MeasureHelper.MeasureControlName_Live != null && MeasureHelper.MeasureControlName_Live != "")
                    {
                        FileMeasureControl fmc = new FileMeasureControl(Path.Combine(BodyFile.Record_PathFolder, "FileMeasureControl.info"));
                        fmc.FileMeasureControInfo.MeasureControl = MeasureHelper.MeasureControlName_Live;
                        fmc.FileMeasureControInfo.Special_name = MeasureHelper.MeasureControlSpecialName_Live;
                        fmc.Save();
                    }
                }

                // The result starts as OK and is replaced by the value returned on the UI thread.
                BodyFile.Close_RecordFile_Result result = BodyFile.Close_RecordFile_Result.OK;
                MainWindow.myMainWindows.Dispatcher.Invoke(new Action(() =>
                {
                    result = BodyFile.Close_RecordFile();
                }));

                if (result == BodyFile.Close_RecordFile_Result.NO_BODY)
                {
                    return;
                }

                if (result == BodyFile.Close_RecordFile_Result.OK)
                {
                    Comment commentWindow = new Comment(liveComment, null, false);
                    commentWindow.Height = MainWindow.myMainWindows.ActualHeight / 2;
                    commentWindow.Width = MainWindow.myMainWindows.ActualWidth / 2;
                    System.Windows.Point pp = MainWindow.myMainWindows.PointToScreen(new System.Windows.Point(0, 0));
                    commentWindow.Top = pp.Y + (commentWindow.Height / 2);
                    commentWindow.Left = pp.X + ((commentWindow.Width / 2));
                    commentWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                    commentWindow.Owner = MainWindow.myMainWindows;
                    commentWindow.ShowDialog();
                    ToolBarStateSave.SaveLive(BodyFile.Record_PathFolder);
                }
            }
            // Screen 1 ends LIVE on every path that gets here, recording or not.
            state_view1 = State.LIVE;
            if (state_view1 != State.LIVE || state_view2 != State.LIVE || MeasureHelper.measureControlLive == null)
            {
                liveComment = "";
            }
            // Multi-photo mode keeps Snapshoot_MultiPhoto set until this stop clears it.
            if (workSpace_RecordControl1.Flag_MultiPhoto)
            {
                if (MainWindow.MyKinectDrive.Snapshoot_MultiPhoto)
                {
                    MainWindow.MyKinectDrive.Snapshoot_MultiPhoto = false;
                }
            }

            if (WorkSpace_Guide.myWorkSpace_Guide.mySetting != null)
            {
                WorkSpace_Guide.myWorkSpace_Guide.mySetting.Set_RecordigIsEnabled(true);
            }
        }

        /// <summary>
        /// Starts a screen-1 recording into the test folder, only from LIVE and only when
        /// Create_RecordFile succeeds: the setting panel is disabled, audio goes to audio.wav when
        /// the microphone is on, and Kinect recording starts. With the global record limit enabled,
        /// a countdown thread presses record control 1's button when time runs out.
        /// </summary>
        private void workSpace_RecordControl1_sendRecEvent()
        {
            if (state_view1 == State.LIVE)
            {
                // A false return from Create_RecordFile leaves screen 1 live and starts nothing.
                if (BodyFile.Create_RecordFile(HpgSettings.HpgTestFolder))
                {
                    if (WorkSpace_Guide.myWorkSpace_Guide.mySetting != null)
                    {
                        WorkSpace_Guide.myWorkSpace_Guide.mySetting.Set_RecordigIsEnabled(false);
                    }

                    state_view1 = State.RECORDING;

                    if (MainWindow.IsMicOn)
                    {
                        audioRecord.Record_Start(BodyFile.Record_PathFolder + "\\audio.wav");
                    }

                    // Kinect recording starts after the audio, and the stop handler turns it off
                    // first.
                    MainWindow.MyKinectDrive.RecordState = true;

                    //制限時間が有効であれば、時間が過ぎたら録画を終了する
                    if (MainWindow.recordTimeLimit_State)
                    {
                        recordTimeLimitInUse = true;
                        // Counts recordTimeLimit_Seconds one-second sleeps; e.g. 10 presses the
                        // button about 10 s after the start unless a stop cleared
                        // recordTimeLimitInUse first. The button is pressed on the UI thread and
                        // only if screen 1 is still recording.
                        Thread p1 = new Thread(new ThreadStart(() =>
                        {
                            for (int sec = 0; sec < MainWindow.recordTimeLimit_Seconds; sec++)
                            {
                                //1秒毎に録画終了ボタンが押されるかカウントダウンを続けるかの監視
                                Thread.Sleep(1000);
                                if (recordTimeLimitInUse == false)
                                {
                                    return;   //録画終了のボタンが押されたのでカウントダウン停止
                                }
                            }

                            if (state_view1 == State.RECORDING)
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    workSpace_RecordControl1.PushRecordStartStopButton();
                                }));
                            }
                        }));

                        // The countdown thread runs in an STA apartment, like the other helper
                        // threads here.
                        p1.SetApartmentState(ApartmentState.STA);
                        p1.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Stops a screen-2 recording. Under StopRecord_Lock it closes the record file, stores the
        /// maximum score and measure control info, and writes the comment through a dialog or, in a
        /// course, straight into Comment.txt. In training it then hands over to a background thread
        /// that waits for the UI to be free, deletes or empties the recording on redo or abort, and
        /// either advances the course or reopens the recording on screen 2.
        /// </summary>
        private void workSpace_RecordControl2_sendStopEvent()
        {
            MainWindow.MyKinectDrive.RecordState = false;
            recordTimeLimitInUse = false;  //時間制限機能は使用中ではない

            String recordedPath = null;
            Comment commentWindow = null;

            // True when a countdown set StopRecord_CaseFlag before this call; such a call returns
            // if another one already consumed the flag.
            bool multHit = false;

            if (StopRecord_CaseFlag)
            {
                multHit = true;
            }

            lock (StopRecord_Lock)
            {
                // Example: two stops both see the flag set at entry; the first one through the
                // lock clears it at the end, and the second then finds it false and returns.
                if (multHit && !StopRecord_CaseFlag)
                    return;

                if (state_view2 == State.RECORDING)
                {
                    // Kept for the background thread, which may delete or empty this folder after
                    // the record file is closed.
                    recordedPath = BodyFile.Record_PathFolder;

                    if (MainWindow.IsMicOn)
                    {
                        audioRecord.Record_Stop();
                    }

                    // As for screen 1, the record file is closed on the main window's UI thread.
                    BodyFile.Close_RecordFile_Result result = BodyFile.Close_RecordFile_Result.OK;
                    MainWindow.myMainWindows.Dispatcher.Invoke(new Action(() =>
                    {
                        result = BodyFile.Close_RecordFile();
                    }));

                    // NO_BODY returns straight out, leaving screen 2 in RECORDING and skipping the
                    // training follow-up.
                    if (result == BodyFile.Close_RecordFile_Result.NO_BODY)
                    {
                        return;
                    }

                    if (result == BodyFile.Close_RecordFile_Result.OK)
                    {
                        // Max score and measure control info go into the closed recording folder.
                        MeasureHelper.RecordMaxScore(BodyFile.Record_PathFolder);
                        if (MeasureHelper.measureControlLive != null)
                        {
                            if (MeasureHelper.MeasureControlName_Live != null && MeasureHelper.MeasureControlName_Live != "")
                            {
                                FileMeasureControl fmc = new FileMeasureControl(Path.Combine(BodyFile.Record_PathFolder, "FileMeasureControl.info"));
                                fmc.FileMeasureControInfo.MeasureControl = MeasureHelper.MeasureControlName_Live;
                                fmc.FileMeasureControInfo.Special_name = MeasureHelper.MeasureControlSpecialName_Live;
                                fmc.Save();
                            }
                        }

                        // Outside a course the user types the comment; inside a course the live
                        // comment is written unasked.
                        if (!CourseExecuteHelper.courseExecuteActive)
                        {
                            commentWindow = new Comment(liveComment, null, false);
                            commentWindow.Height = MainWindow.myMainWindows.ActualHeight / 2;
                            commentWindow.Width = MainWindow.myMainWindows.ActualWidth / 2;
                            System.Windows.Point pp = MainWindow.myMainWindows.PointToScreen(new System.Windows.Point(0, 0));
                            commentWindow.Top = pp.Y + (commentWindow.Height / 2);
                            commentWindow.Left = pp.X + ((commentWindow.Width / 2));
                            commentWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                            commentWindow.Owner = MainWindow.myMainWindows;
                            commentWindow.ShowDialog();
                            ToolBarStateSave.SaveLive(BodyFile.Record_PathFolder);
                        }
                        else
                        {
                            TextWriter tWriterComment = new StreamWriter(Path.Combine(BodyFile.Record_PathFolder, "Comment.txt"));
                            tWriterComment.WriteLine(liveComment);
                            tWriterComment.Close();

                            // The EVALUATION-TRAINING file is an empty marker whose presence tags
                            // the folder. The stream File.Create returns is closed at once.
                            if (CourseExecuteHelper.IsEvaluationTraining)
                            {
                                File.Create(Path.Combine(BodyFile.Record_PathFolder, "EVALUATION-TRAINING")).Close();
                            }
                            ToolBarStateSave.SaveLive(BodyFile.Record_PathFolder);
                        }
                    }
                }
                // Screen 2 ends LIVE on every path except the two early returns above.
                state_view2 = State.LIVE;
                if (workSpace_RecordControl2.Flag_MultiPhoto)
                {
                    if (MainWindow.MyKinectDrive.Snapshoot_MultiPhoto)
                    {
                        MainWindow.MyKinectDrive.Snapshoot_MultiPhoto = false;
                    }
                }

                if (WorkSpace_Guide.myWorkSpace_Guide.mySetting != null)
                {
                    WorkSpace_Guide.myWorkSpace_Guide.mySetting.Set_RecordigIsEnabled(true);
                }

                // Training: the training media is paused or stopped, live painting resumes, the
                // abort flag is taken over, and the rest runs on a background thread so it can
                // wait for the comment dialog and the main window.
                if (trainingMode == true)
                {
                    // MP4 training: the player pauses on its first frame; recorded-data training:
                    // player 1 stops.
                    if (workSpace_TrainingPlayer != null)
                    {
                        workSpace_TrainingPlayer.PauseFirstFrame();
                    }
                    else
                    {
                        if (workSpace_playerControl1 != null)
                        {
                            workSpace_playerControl1.Stop_Action();
                        }
                    }

                    // Live painting resumes after a training recording, undoing
                    // TrainingWithOutLive.
                    BlockLive = false;
                    // Copied before the flag is cleared, so the background thread still knows
                    // whether this recording was aborted.
                    bool courseAbortAux2 = CourseAbort;
                    CourseAbort = false;

                    Thread p1 = new Thread(new ThreadStart(() =>
                    {
                        // Both values are read through the main window's dispatcher, since the UI
                        // objects belong to that thread.
                        bool mainWinEnable = false;
                        bool comentWinActive = false;
                        MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            mainWinEnable = MainWindow.myMainWindows.IsEnabled;
                            comentWinActive = (commentWindow != null) && Comment.IsOpen;
                        }));

                        // Loops every 100 ms until the main window is enabled and, if this call
                        // opened a comment dialog, until Comment.IsOpen turns false.
                        while (!mainWinEnable || comentWinActive)
                        {
                            System.Threading.Thread.Sleep(100);

                            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                mainWinEnable = MainWindow.myMainWindows.IsEnabled;
                                comentWinActive = (commentWindow != null) && Comment.IsOpen;
                            }));
                        }

                        bool mainWin_Bloked = false;
                        // Redo and "before exercise" keep the main window disabled while the
                        // follow-up runs.
                        if (CourseRedo || Course_BeforeExercise)
                        {
                            mainWin_Bloked = true;

                            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                MainWindow.myMainWindows.IsEnabled = false;
                            }));
                        }

                        // Redo or finalize during recording: the recording is deleted after a 1 s
                        // pause; if that fails it waits 10 s and tries once more, and a second
                        // failure is only logged.
                        if (CourseRedo || CourseFinalizeDuringRecording)
                        {
                            CourseFinalizeDuringRecording = false;
                            //評価トレーニングをもう一度録画し直す
                            if (recordedPath != null)
                            {
                                try
                                {
                                    float seconds = 1000;
                                    System.Threading.Thread.Sleep((int)seconds);
                                    try
                                    {
                                        // Directory.Delete with recursive true removes the folder
                                        // and everything inside it.
                                        System.IO.Directory.Delete(recordedPath, true);
                                    }
                                    catch
                                    {
                                        System.Threading.Thread.Sleep(10 * 1000);
                                        System.IO.Directory.Delete(recordedPath, true);
                                    }
                                    RecordedFileWillBeDestroyed = false;
                                }
                                catch (Exception dd)
                                {
                                    LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                                }
                            }
                        }

                        // Abort: after the same 1 s / 10 s retry the files of the recording are
                        // deleted but the folder stays, then Comment.txt with the live comment, an
                        // empty SKIP marker and, for evaluation trainings, EVALUATION-TRAINING are
                        // written into it.
                        if (courseAbortAux2)
                        {
                            if (recordedPath != null)
                            {
                                //作られたファイルを消去する
                                DirectoryInfo recordedPath_info = new DirectoryInfo(recordedPath);
                                try
                                {
                                    float seconds = 1000;
                                    System.Threading.Thread.Sleep((int)seconds);
                                    try
                                    {
                                        // Only files directly inside the folder are deleted;
                                        // subfolders are left.
                                        foreach (var info in recordedPath_info.GetFiles())
                                        {
                                            info.Delete();
                                        }
                                    }
                                    catch
                                    {
                                        System.Threading.Thread.Sleep(10 * 1000);
                                        foreach (var info in recordedPath_info.GetFiles())
                                        {
                                            info.Delete();
                                        }
                                    }
                                    RecordedFileWillBeDestroyed = false;
                                }
                                catch (Exception dd)
                                {
                                    LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                                }

                                try
                                {
                                    //コメントファイルを作成
                                    TextWriter tWriterComment = new StreamWriter(Path.Combine(recordedPath, "Comment.txt"));
                                    tWriterComment.WriteLine(liveComment);
                                    tWriterComment.Close();

                                    File.Create(Path.Combine(recordedPath, "SKIP")).Close();

                                    if (CourseExecuteHelper.IsEvaluationTraining)
                                    {
                                        File.Create(Path.Combine(recordedPath, "EVALUATION-TRAINING")).Close();
                                    }
                                }
                                catch(Exception  dd)
                                {
                                    LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                                }
                            }
                        }

                        // Inside a course: the main window is disabled, swapped colors are
                        // restored and player 1 stopped when present, the live measure is cleared,
                        // screen 1 goes to color, and the course moves by a step chosen from the
                        // flags, or player 2's link button is clicked when player 2 plays linked.
                        if (CourseExecuteHelper.courseExecuteActive)
                        {
                            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                mainWin_Bloked = true;
                                MainWindow.myMainWindows.IsEnabled = false;
                            }));

                            // Player 1 exists only in recorded-data trainings, which swapped the
                            // player colors at the start.
                            if (workSpace_playerControl1 != null)
                            {
                                MainWindow.joinColor_Play1 = joinColorAux;
                                MainWindow.boneColor_Play1 = boneColorAux;
                                MainWindow.Color_3DDepth_Play1_Video = Color_3DDepthAux_Video;

                                MainWindow.joinColor_Play2 = joinColorAux2;
                                MainWindow.boneColor_Play2 = boneColorAux2;
                                MainWindow.Color_3DDepth_Play2_Video = Color_3DDepthAux2_Video;

                                workSpace_playerControl1.StopPlay();
                            }

                            // The live measure is cleared with an empty MeasureItem, as at
                            // training end.
                            OpenTK_Body.AssingMeasure_Live(new MeasureItem(), "", true, false);

                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                workSpace_View_Menu1_sendChangeToColor();

                                // Step choice: redo before exercise gives -2, redo otherwise -1, a
                                // repeating training -1, else 0. Example: CourseRedo true with
                                // Course_BeforeExercise false calls CourseExecute_Next(-1) and
                                // clears CourseRedo.
                                if (workSpace_playerControl2 == null)
                                {
                                    if (CourseRedo)
                                    {
                                        if (Course_BeforeExercise)
                                        {
                                            Course_BeforeExercise = false;
                                            CourseExecuteHelper.CourseExecute_Next(-2);
                                        }
                                        else
                                        {
                                            CourseExecuteHelper.CourseExecute_Next(-1);
                                        }
                                        CourseRedo = false;
                                    }
                                    else
                                    {
                                        if (WorkSpace_TrainingVideo.IsTrainingRepeat)
                                        {
                                            CourseExecuteHelper.CourseExecute_Next(-1);
                                        }
                                        else
                                        {
                                            CourseExecuteHelper.CourseExecute_Next(0);
                                        }
                                    }
                                }
                                else
                                {
                                    if (LinkModo)
                                    {
                                        workSpace_playerControl2.btLinkModo_Click(null, null);
                                    }
                                }
                            }));
                            // The window is re-enabled after a 1 s pause, unless course result
                            // mode is on.
                            if (mainWin_Bloked)
                            {
                                if (!CourseResultHelper.MODO_COURSE_RESULT)
                                {
                                    Thread.Sleep(1000);
                                    MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        MainWindow.myMainWindows.IsEnabled = true;
                                    }));
                                }
                            }
                        }
                        else
                        {
                            // Outside a course: player 1 is stopped, then a training without video
                            // ends the training; otherwise the new recording is opened on screen
                            // 2, unless its folder is gone, it is marked for destruction or the
                            // training is ending.
                            if (workSpace_playerControl1 != null)
                            {
                                workSpace_playerControl1.Stop_Action();
                            }

                            if (trainingWithOutVideo)
                            {
                                {
                                    // Runs on the menu's UI thread; trainingMode is true during
                                    // the training-end call and false after it.
                                    workSpace_View_Menu1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        trainingMode = true;
                                        workSpace_TrainingPlayer_sendTrainingModeEnd();
                                        trainingMode = false;
                                    }));
                                }
                            }
                            else
                            {
                                // The skip path sets trainingMode back to true and clears
                                // trainingEnding, so the next stopped recording is opened again.
                                if (!Directory.Exists(BodyFile.Record_PathFolder) || RecordedFileWillBeDestroyed || trainingEnding)
                                {
                                    trainingMode = true;
                                    trainingEnding = false;
                                }
                                else
                                {
                                    /***********************************************
                                     * Trainingから、フォルダの録音を再生する
                                     * *********************************************/
                                    MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        // Opens the just-recorded folder on screen 2 and clears
                                        // the live comment.
                                        workSpace_View_Menu2_sendPlayFileSlected(BodyFile.Record_PathFolder, "");
                                        liveComment = "";
                                    }));
                                }
                            }
                        }
                        // Close buttons disabled at record start are enabled again: the training
                        // player's, or those of the screen-1 views for recorded-data trainings.
                        if (workSpace_TrainingPlayer != null)
                        {
                            workSpace_TrainingPlayer.btnClose_Enable = true;
                        }
                        else
                        {
                            if (workSpace_playerControl1 != null)
                            {
                                workSpace_DepthVideo1.ButtonClose_Enable(true);
                                ((WorkSpace_3DView)workSpace_view1_3D).ButtonClose_Enable(true);
                                ((WorkSpace_ColorView)workSpace_view1_color).ButtonClose_Enable(true);
                            }
                        }
                    }));
                    // The thread runs on after this handler returns and releases StopRecord_Lock.
                    p1.SetApartmentState(ApartmentState.STA);
                    p1.Start();
                }
                else
                {
                    // Outside training the live comment survives only while both screens are live
                    // and a live measure control exists.
                    if (state_view1 != State.LIVE || state_view2 != State.LIVE || MeasureHelper.measureControlLive == null)
                    {
                        liveComment = "";
                    }
                }
                if (multHit)
                {
                    StopRecord_CaseFlag = false;
                }
            }
        }

        /// <summary>
        /// Plays the completion sound resource synchronously on a BackgroundWorker thread.
        /// </summary>
        private void bwPlayCompletedSE_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.Media.SoundPlayer player = new System.Media.SoundPlayer(DRABEVEL.Properties.Resources.所作美RangeOfMotion_Completed);
            player.PlaySync();
        }

        private void bwPlayCompletedSE_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            mrePlayCompletedSE.Set();
        }

        /// <summary>
        /// Starts a screen-2 recording from LIVE into the course output folder or, outside a
        /// course, the test folder. In training it closes the on-screen message and restarts the
        /// exercise (the MP4 player, or player 1 for recorded-data trainings) with close buttons
        /// disabled; repeating trainings save their timing info into the new folder. A countdown
        /// starts when the global limit or a training limit applies.
        /// </summary>
        private void workSpace_RecordControl2_sendRecEvent()
        {

            if (state_view2 == State.LIVE)
            {
                string targetFolder = null;

                if (CourseExecuteHelper.courseExecuteActive)
                {
                    targetFolder = CourseExecuteHelper.course_out_folder;
                }
                else
                {
                    targetFolder = HpgSettings.HpgTestFolder;
                }

                if (BodyFile.Create_RecordFile(targetFolder))
                {
                    if (WorkSpace_Guide.myWorkSpace_Guide.mySetting != null)
                    {
                        WorkSpace_Guide.myWorkSpace_Guide.mySetting.Set_RecordigIsEnabled(false);
                    }

                    state_view2 = State.RECORDING;

                    if (MainWindow.IsMicOn)
                    {
                        audioRecord.Record_Start(BodyFile.Record_PathFolder + "\\audio.wav");
                    }

                    MainWindow.MyKinectDrive.RecordState = true;

                    // Training recordings stop the MP4 player and have it begin the exercise as
                    // recording starts.
                    if (trainingMode)
                    {
                        if (workSpace_TrainingPlayer != null)
                        {
                            if (workSpace_TrainingPlayer.myScreenMessage != null)
                            {
                                workSpace_TrainingPlayer.myScreenMessage.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    workSpace_TrainingPlayer.myScreenMessage.Close();
                                    workSpace_TrainingPlayer.myScreenMessage = null;
                                }));
                            }
                            // Close is disabled while recording; the follow-up thread after stop
                            // enables it again.
                            workSpace_TrainingPlayer.btnClose_Enable = false;
                            workSpace_TrainingPlayer.Stop();
                            workSpace_TrainingPlayer.BeginPlayExercise();
                        }
                        else
                        {
                            if (workSpace_playerControl1 != null)
                            {
                                workSpace_DepthVideo1.ButtonClose_Enable(false);
                                ((WorkSpace_3DView)workSpace_view1_3D).ButtonClose_Enable(false);
                                ((WorkSpace_ColorView)workSpace_view1_color).ButtonClose_Enable(false);
                                workSpace_playerControl1.BeginPlayExercise();
                            }
                        }


                        // Saves the repeat timing next to the new recording.
                        if (WorkSpace_TrainingVideo.IsTrainingRepeat)
                        {
                            WorkSpace_TrainingVideo_TimeRepeat.Save_TrainingRepeat_Time_Info(BodyFile.Record_PathFolder);
                        }
                    }
                    
                    if (MainWindow.recordTimeLimit_State || trainingLimitTime != 0)
                    {
                        recordTimeLimitInUse = true;  //制限時間機能を使用開始
                        Thread p1 = new Thread(new ThreadStart(() =>
                        {
                            // The training's own limit wins over the global one. Example:
                            // trainingLimitTime 30 and recordTimeLimit_Seconds 60 give a 30 s
                            // countdown; trainingLimitTime 0 uses the 60.
                            int limitTime = 0;
                            if (trainingLimitTime != 0)
                            {
                                limitTime = trainingLimitTime;
                            }
                            else
                            {
                                limitTime = MainWindow.recordTimeLimit_Seconds;
                            }


                            // The countdown returns early as soon as a stop clears
                            // recordTimeLimitInUse, checked after each one-second sleep.
                            for (int sec = 0; sec < limitTime; sec++)
                            {
                                //1秒毎に録画終了ボタンが押されるかカウントダウンを続けるかを監視する
                                Thread.Sleep(1000);

                                if (recordTimeLimitInUse == false)
                                {
                                    return;   //録画終了のボタンが押されたのでカウントダウン停止
                                }
                            }

                            // At timeout the live measure's auto-stop is cancelled,
                            // StopRecord_CaseFlag marks a timeout stop, and record control 2's
                            // button is pressed on the UI thread.
                            if (state_view2 == State.RECORDING)
                            {
                                try
                                {
                                    if (MeasureHelper.measureControlLive != null)
                                    {
                                        MeasureHelper.measureControlLive.CancelAutoStopTime();
                                    }
                                }catch
                                { }

                                // Marks this stop as a timeout stop so a concurrent stop call
                                // returns instead of closing twice.
                                StopRecord_CaseFlag = true;
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    workSpace_RecordControl2.PushRecordStartStopButton();
                                }));
                            }
                        }));
                        p1.SetApartmentState(ApartmentState.STA);
                        p1.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Opens a recorded folder on screen 2. It clears player-2 points and 3D values, stops any
        /// old player 2, releases player 1's link, then, only from LIVE or PLAY, builds player 2,
        /// reads the folder comment and its photo or video kind, starts playback, sets the label
        /// and menu items, applies the folder's saved tool-panel state, and loads measures from
        /// FileMeasureControl.info or else from the training named in the comment.
        /// </summary>
        private void workSpace_View_Menu2_sendPlayFileSlected(String fileName, string courseName = "")
        {
            _2D_CoordinatePoints_Play2.Clear();

            OpenTK_Body.Reset3DValuesPlay2();

            if (workSpace_playerControl2 != null)
            {
                workSpace_playerControl2.StopPlay();
            }

            // With player 1 present, its link button is clicked when linked and its control is
            // made visible; without it, link mode is turned off.
            if (workSpace_playerControl1 != null)
            {
                if (LinkModo)
                {
                    workSpace_playerControl1.btLinkModo_Click(null, null);
                }
                workSpace_playerControl1.Visibility = Visibility.Visible;
            }
            else
            {
                LinkModo = false;
            }


            // Still linked: player 1 is stopped and its frame emptied; with no player 1, screen
            // 1's 3D view gets its private sphere list and the shared 3D values are reset.
            // Unlinked: only screen 2's private 3D values are reset.
            if (LinkModo)
            {
                if (workSpace_playerControl1 != null)
                {
                    workSpace_playerControl1.StopPlay();
                    framePlayerControl1.Content = "";
                }
                if (workSpace_playerControl1 == null)
                {
                    if (workSpace_view1_3D != null)
                    {
                        ((WorkSpace_3DView)workSpace_view1_3D).Charge_private_SphereList();
                    }
                    OpenTK_Body.ResetUniversalTotal();
                }
            }
            else
            {
                if (workSpace_view2_3D != null)
                {
                    ((WorkSpace_3DView)workSpace_view2_3D).ResetPrivateValue();
                }
            }

            // A recording screen 2 cannot open a folder; the measure controls are still
            // repositioned at the end.
            if (state_view2 == State.LIVE || state_view2 == State.PLAY)
            {
                // MP4 training: the exercise restarts and player 2 is bound to the training
                // player. Recorded-data training with player 1: player 1 stops and player 2 is
                // marked as a training-data player. Outside training player 2 is a plain player.
                if (trainingMode)
                {
                    if (workSpace_TrainingPlayer != null)
                    {
                        workSpace_TrainingPlayer.BeginPlayExercise();
                        workSpace_playerControl2 = new WorkSapace_PlayerControl(2, workSpace_TrainingPlayer);
                    }
                    else
                    {
                        if (workSpace_playerControl1 != null)
                        {
                            workSpace_playerControl1.Stop_Action();
                            workSpace_playerControl2 = new WorkSapace_PlayerControl(2, null);
                            workSpace_playerControl2.IsTraining_AKIRADATA = true;
                        }
                    }
                }
                else
                {
                    workSpace_playerControl2 = new WorkSapace_PlayerControl(2, null);
                }
                // Player 2 goes into screen 2's control frame and reports frames to playFrame2,
                // stops to the two stop handlers, link changes to the link handlers and "back to
                // live" to workSpace_View_Menu2_sendChangeToRealTime.
                framePlayerControl2.Navigate(workSpace_playerControl2);
                workSpace_playerControl2.sendPlayFrameEvent += playFrame2;
                workSpace_playerControl2.sendStopEvent += workSpace_playerControl2_sendStopEvent;
                workSpace_playerControl2.sendStopExitEvent += workSpace_playerControl2_sendStopExitEvent;
                workSpace_playerControl2.SendLinkModoActivateEvent += workSpace_playerControl2_SendLinkModoActivateEvent;
                workSpace_playerControl2.SendLinkModoDesactivateEvent += workSpace_playerControl2_SendLinkModoDesactivateEvent;
                workSpace_playerControl2.SendBackToRealTimeEvent += workSpace_View_Menu2_sendChangeToRealTime;

                // Screen 2's player is the link driver number from here on.
                numLinkModo = 2;
                workSpace_View_Menu1.CourseMenuActive = false;

                // Cross-links the two players when both exist.
                if (workSpace_playerControl1 != null)
                {
                    workSpace_playerControl2.other_control = workSpace_playerControl1;
                    workSpace_playerControl1.other_control = workSpace_playerControl2;
                }

                try
                {
                    if (File.Exists(fileName + "\\Comment.wav"))
                    {
                        flagAudioComment_Play2 = true;
                    }
                    else
                    {
                        flagAudioComment_Play2 = false;
                    }
                }
                catch (Exception dd)
                {
                    LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                }

                // Comment prefixes set the folder kind: "[SNAPSHOT-3DFIGURE]..." is a 3D photo,
                // "[SNAPSHOT]..." or "[SNAPSHOOT]..." a photo, anything else, such as "[Squat]
                // ok", a video. A missing Comment.txt leaves the comment empty and the kind flags
                // at their previous values.
                try
                {
                    TextReader tReader = new StreamReader(fileName + "\\Comment.txt");
                    playFileComment2 = tReader.ReadToEnd();

                    is3DPhotoRecordedFile_play2 = false;
                    if (playFileComment2.IndexOf("[SNAPSHOT]", 0) == 0 ||
                       playFileComment2.IndexOf("[SNAPSHOT-3DFIGURE]", 0) == 0 ||
                       playFileComment2.IndexOf("[SNAPSHOOT]", 0) == 0)
                    {
                        typeOfRecordedFile_play2 = TypeOfRecordedFile.PHOTO;
                        if (playFileComment2.IndexOf("[SNAPSHOT-3DFIGURE]", 0) == 0)
                        {
                            is3DPhotoRecordedFile_play2 = true;
                        }
                    }
                    else
                    {
                        typeOfRecordedFile_play2 = TypeOfRecordedFile.VIDEO;
                    }

                    tReader.Close();
                }
                catch
                {
                    playFileComment2 = "";
                }

                // Screen 2's view is told it now shows player 2 and switches to its color view.
                workSpace_playerControl2.Play_RecordFile(fileName, playFileComment2);
                workSpace_view2.Change_NumPlayer(2);
                workSpace_View_Menu2_sendChangeToColor();

                // Example: a folder "...\\yyyyMMdd-HH-mm-ss-fffV<version>.RoMC" yields its
                // 21-character stamp as the label; a last segment shorter than 21 characters
                // throws in Substring.
                playFileName2 = fileName.Substring(fileName.LastIndexOf('\\') + 1);
                playFileName2 = playFileName2.Substring(0, 21);

                // A course name is put in front with a space, e.g. "Course A <stamp>".
                if (courseName != "") {
                    playFileName2 = courseName + " " + playFileName2;
                }

                // Menu 2 keeps the full folder path, used for the comment audio check, and shows
                // its CSV item.
                workSpace_View_Menu2.fileOpenName = fileName;
                workSpace_View_Menu2.CVS_Create_visible = true;

                // The color file is named after the same stamp, "Kinect-Color-<stamp>.kc"; when it
                // exists the video encoding item is shown.
                string dirName1 = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
                string audioFile = Path.Combine(fileName, "Kinect-Color-" + dirName1 + ".kc");

                if (File.Exists(audioFile))
                {
                    workSpace_View_Menu2.VideoEncoding_visible = true;
                }

                // Both branches set PLAY.
                if (LinkModo)
                {
                    state_view2 = State.PLAY;
                }
                else
                {
                    state_view2 = State.PLAY;
                }

                // Recorded-data training: player 2 activates its link control and player 1
                // repeats.
                if (trainingMode && workSpace_playerControl1 != null)
                {
                    workSpace_playerControl2.LinkControl_Activate();
                    workSpace_playerControl1.Repeat = true;
                }

                //前回解析の座標設定ファイルを永続ストレージフォルダからチェックし反映
                ToolBarStateSave toolbarStateSave = new ToolBarStateSave(fileName);
                // Loads the tool-panel state saved in the folder; ForcePrivacyMode turns on color
                // privacy for both screens before it is applied.
                toolbarStateSave.Load();

                if (MainWindow.ForcePrivacyMode && toolbarStateSave != null)
                {
                    if(toolbarStateSave.InfoXml_Screen1 != null)
                    {
                        toolbarStateSave.InfoXml_Screen1.Color_PrivacyModo = true;
                    }
                    if (toolbarStateSave.InfoXml_Screen2 != null)
                    {
                        toolbarStateSave.InfoXml_Screen2.Color_PrivacyModo = true;
                    }
                }

                // Source 2 is applied to all six views, screen 1's views with the Screen1 part and
                // screen 2's with the Screen2 part.
                if (workSpace_DepthVideo1 != null)
                {
                    workSpace_DepthVideo1.Reset_ToolPanel(2, toolbarStateSave.InfoXml_Screen1);
                }

                if (workSpace_DepthVideo2 != null)
                {
                    workSpace_DepthVideo2.Reset_ToolPanel(2, toolbarStateSave.InfoXml_Screen2);
                }

                if (workSpace_view1_color != null)
                {
                    ((WorkSpace_ColorView)workSpace_view1_color).Reset_ToolPanel(2, toolbarStateSave.InfoXml_Screen1);
                }

                if (workSpace_view2_color != null)
                {
                    ((WorkSpace_ColorView)workSpace_view2_color).Reset_ToolPanel(2, toolbarStateSave.InfoXml_Screen2);
                }

                if (workSpace_view1_3D != null)
                {
                    ((WorkSpace_3DView)workSpace_view1_3D).Reset_ToolPanel(2, toolbarStateSave.InfoXml_Screen1);
                }

                if (workSpace_view2_3D != null)
                {
                    ((WorkSpace_3DView)workSpace_view2_3D).Reset_ToolPanel(2, toolbarStateSave.InfoXml_Screen2);
                }

                // Resets player 2's body selection to -3, the value playFrame2 also uses when the
                // selection no longer fits.
                MainWindow.ActiveBody2 = -3;

                // Measures saved with the recording take priority; if FileMeasureControl.info
                // names none, the comment's bracketed training name is used to find the training's
                // measures.
                FileMeasureControl fmc = null;
                fmc = new FileMeasureControl(Path.Combine(fileName, "FileMeasureControl.info"));
                if (fmc.FileMeasureControInfo.MeasureControl != null)
                {
                    MeasureHelper.Charge_MeasureControl(fmc.FileMeasureControInfo.MeasureControl, playFileName2, 2,fmc.FileMeasureControInfo.Special_name, true, false);
                }

                if (fmc == null || fmc.FileMeasureControInfo.MeasureControl == null)
                {
                    if (playFileComment2.Length > 0)
                    {
                        // Example: "[Squat] good form" gives "Squat". In course result mode the
                        // current training name from CourseResultHelper replaces it when one is
                        // available.
                        if (playFileComment2[0] == '[' && playFileComment2.IndexOf(']') > 0)
                        {
                            // A comment without a closing bracket is not used for the lookup.
                            string trainingName = playFileComment2.Substring(1, playFileComment2.IndexOf(']') - 1);

                            if (CourseResultHelper.MODO_COURSE_RESULT)
                            {
                                string crName = CourseResultHelper.Get_CurrentTraningName();
                                if (crName != null)
                                {
                                    trainingName = crName;
                                }
                            }

                            // An empty path means no such training; otherwise the training folder
                            // becomes trainingPath and its measure list is assigned to player 2.
                            string trainingPathAux = WorkSpace_View_Menu.Get_TrainingPath(trainingName);
                            if (trainingPathAux != "")
                            {
                                trainingPath = trainingPathAux;
                                if (File.Exists(trainingPathAux + "\\" + "TrainingSetting.xml"))
                                {
                                    try
                                    {
                                        TrainingSettingXml trainingSetting = new TrainingSettingXml(trainingPathAux + "\\" + "TrainingSetting.xml");
                                        foreach (string item in trainingSetting.XML_Info.MeasureList)
                                        {
                                            MeasureItem measureItem = null;
                                            if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ja")
                                                measureItem = MeasureMenuConfigJapanese.find(item);
                                            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "es")
                                                measureItem = MeasureMenuConfigSpanish.find(item);
                                            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "de")
                                                measureItem = MeasureMenuConfigGerman.find(item);
                                            else
                                                measureItem = MeasureMenuConfigEnglish.find(item);

                                            // As in a live training: a non-empty name with no menu
                                            // match is passed as text, otherwise the found item.
                                            if (item != "" && measureItem == null)
                                            {
                                                OpenTK_Body.AssingMeasure_Play2(item, trainingSetting.XML_Info.MeasureSpecialName);
                                            }
                                            else
                                            {
                                                OpenTK_Body.AssingMeasure_Play2(measureItem, trainingSetting.XML_Info.MeasureSpecialName);
                                            }
                                        }
                                    }
                                    catch (Exception dd)
                                    {
                                        LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Runs on every path, including when no folder was opened.
            Check_MeasureControlShow();
        }

        /// <summary>
        /// Player 2 stops driving screen 1. Screen 2's 3D view goes back to its private sphere list
        /// when player 2 was the driver. Screen 1 then shows player 1 in the view type remembered
        /// for it, or, without player 1, the live view type with record control 1 when the Kinect
        /// is active, or empty "LIVE" views when it is not.
        /// </summary>
        private void workSpace_playerControl2_SendLinkModoDesactivateEvent()
        {
            if (workSpace_view2_3D != null)
            {
                if (numLinkModo == 2)
                {
                    ((WorkSpace_3DView)workSpace_view2_3D).Charge_private_SphereList();
                }
            }

            // With player 1 present its control is shown again.
            if (workSpace_playerControl1 != null)
            {
                workSpace_playerControl1.Visibility = Visibility.Visible;
                frameVideo1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    // The view is swapped only when the remembered type differs from the current
                    // one; a type outside the three cases leaves the frame as it is.
                    switch (screen1_Player1_Type)
                    {
                        default:
                            {
                                return;
                            }
                        case ScreenType.VIDEO_COLOR:
                            {
                                if (workSpace_view1.GetType() != typeof(WorkSpace_ColorView))
                                {
                                    workSpace_view1 = workSpace_view1_color;
                                    frameVideo1.Navigate(workSpace_view1);
                                }
                                break;
                            }
                        case ScreenType.DEPTH_COLOR:
                            {
                                if (workSpace_view1.GetType() != typeof(WorkSpace_DepthVideo))
                                {
                                    workSpace_view1 = workSpace_DepthVideo1;
                                    frameVideo1.Navigate(workSpace_view1);
                                }
                                break;
                            }
                        case ScreenType._3D:
                            {
                                if (workSpace_view1.GetType() != typeof(WorkSpace_3DView))
                                {
                                    workSpace_view1 = workSpace_view1_3D;
                                    frameVideo1.Navigate(workSpace_view1);
                                }
                                break;
                            }
                    }
                }));
            }
            else
            {
                if (MainWindow.MyKinectDrive.Active())
                {
                    // Record control 1 is shown only while Kinect access is not blocked.
                    if (KinectDrive.BlockKinect == false)
                    {
                        workSpace_RecordControl1.Visibility = Visibility.Visible;
                    }
                    frameVideo1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        switch (screen1_Live_Type)
                        {
                            default:
                                {
                                    return;
                                }
                            case ScreenType.VIDEO_COLOR:
                                {
                                    if (workSpace_view1.GetType() != typeof(WorkSpace_ColorView))
                                    {
                                        workSpace_view1 = workSpace_view1_color;
                                        frameVideo1.Navigate(workSpace_view1);
                                    }
                                    break;
                                }
                            case ScreenType.DEPTH_COLOR:
                                {
                                    if (workSpace_view1.GetType() != typeof(WorkSpace_DepthVideo))
                                    {
                                        workSpace_view1 = workSpace_DepthVideo1;
                                        frameVideo1.Navigate(workSpace_view1);
                                    }
                                    break;
                                }
                            case ScreenType._3D:
                                {
                                    if (workSpace_view1.GetType() != typeof(WorkSpace_3DView))
                                    {
                                        workSpace_view1 = workSpace_view1_3D;
                                        frameVideo1.Navigate(workSpace_view1);
                                    }
                                    break;
                                }
                        }

                    }));
                }
                else
                {
                    // No Kinect: screen 1's views are reset to an empty live display with body
                    // selection 0.
                    workSpace_view1_3D.Change_FileName("LIVE");
                    workSpace_view1_color.Change_FileName("LIVE");
                    workSpace_DepthVideo1.Change_FileName("LIVE");
                    workSpace_view1_3D.Change_FileComment("");
                    workSpace_view1_color.Change_FileComment("");
                    workSpace_DepthVideo1.Change_FileComment("");

                    ((WorkSpace_3DView)workSpace_view1_3D).ClearScreen();
                    ((WorkSpace_ColorView)workSpace_view1_color).ClearScreen();
                    workSpace_DepthVideo1.ClearScreen();

                    workSpace_view1_3D.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);
                    workSpace_view1_color.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);
                    workSpace_DepthVideo1.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);
                }
            }
            Check_MeasureControlShow();
        }

        /// <summary>
        /// Player 2 starts driving both screens: numLinkModo 2, screen 2's 3D view uses the shared
        /// sphere list, player 1's control or record control 1 is hidden, and screen 1 switches to
        /// the view type remembered for player 2.
        /// </summary>
        private void workSpace_playerControl2_SendLinkModoActivateEvent()
        {
            numLinkModo = 2;
            if (workSpace_view2_3D != null)
            {
                ((WorkSpace_3DView)workSpace_view2_3D).Charge_universal_SphereList();
            }

            // Only one control is visible on screen 1 while player 2 drives it.
            if (workSpace_playerControl1 != null)
            {
                workSpace_playerControl1.Visibility = Visibility.Hidden;
            }
            else
            {
                workSpace_RecordControl1.Visibility = Visibility.Hidden;
            }


            frameVideo1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                switch (screen1_Player2_Type)
                {
                    default:
                        {
                            return;
                        }
                    case ScreenType.VIDEO_COLOR:
                        {
                            if (workSpace_view1.GetType() != typeof(WorkSpace_ColorView))
                            {
                                workSpace_view1 = workSpace_view1_color;
                                frameVideo1.Navigate(workSpace_view1);
                            }
                            break;
                        }
                    case ScreenType.DEPTH_COLOR:
                        {
                            if (workSpace_view1.GetType() != typeof(WorkSpace_DepthVideo))
                            {
                                workSpace_view1 = workSpace_DepthVideo1;
                                frameVideo1.Navigate(workSpace_view1);
                            }
                            break;
                        }
                    case ScreenType._3D:
                        {
                            if (workSpace_view1.GetType() != typeof(WorkSpace_3DView))
                            {
                                workSpace_view1 = workSpace_view1_3D;
                                frameVideo1.Navigate(workSpace_view1);
                            }
                            break;
                        }
                }
            }));
            Check_MeasureControlShow();
        }

        /// <summary>
        /// Player 2 stopped and closed: its tool-panel state is saved to its folder, the 3D values
        /// it used are reset, record control 2 returns to its frame and screen 2 goes back to LIVE.
        /// When screen 1 is live too, record control 1 returns and player 1 is dropped. Without a
        /// Kinect the views are blanked; in training the live comment is rebuilt from the training
        /// name.
        /// </summary>
        private void workSpace_playerControl2_sendStopExitEvent()
        {
            ToolBarStateSave.SavePlay2(workSpace_playerControl2.FileName);

            // In link mode the shared 3D values are reset; otherwise only screen 2's private ones.
            if (LinkModo)
            {
                OpenTK_Body.ResetUniversalTotal();
            }
            else
            {
                ((WorkSpace_3DView)workSpace_view2_3D).ResetPrivateValue();
            }

            // Each Invoke keeps the frame navigation on that frame's UI thread.
            framePlayerControl2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                framePlayerControl2.Navigate(workSpace_RecordControl2);
            }));

            if (state_view1 == State.LIVE)
            {
                framePlayerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    framePlayerControl1.Navigate(workSpace_RecordControl1);
                }));

                state_view1 = State.LIVE;
                workSpace_playerControl1 = null;
            }
            workSpace_playerControl2 = null;
            state_view2 = State.LIVE;

            // Without a Kinect no live frames repaint the views, so they are blanked here and
            // screen 1's course menu is re-enabled.
            if (!MainWindow.MyKinectDrive.Active())
            {
                if (state_view1 == State.LIVE)
                {
                    workSpace_view1_3D.Change_FileName("LIVE");
                    workSpace_view1_color.Change_FileName("LIVE");
                    workSpace_DepthVideo1.Change_FileName("LIVE");
                    workSpace_view1_3D.Change_FileComment("");
                    workSpace_view1_color.Change_FileComment("");
                    workSpace_DepthVideo1.Change_FileComment("");
                    workSpace_view1_3D.Change_MicPlayIsVisible(false);
                    workSpace_view1_color.Change_MicPlayIsVisible(false);
                    workSpace_DepthVideo1.Change_MicPlayIsVisible(false);

                    ((WorkSpace_3DView)workSpace_view1_3D).ClearScreen();
                    ((WorkSpace_ColorView)workSpace_view1_color).ClearScreen();
                    workSpace_DepthVideo1.ClearScreen();

                    workSpace_view1_3D.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);
                    workSpace_view1_color.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);
                    workSpace_DepthVideo1.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);
                }
                workSpace_view2_3D.Change_FileName("LIVE");
                workSpace_view2_color.Change_FileName("LIVE");
                workSpace_DepthVideo2.Change_FileName("LIVE");
                workSpace_view2_3D.Change_FileComment("");
                workSpace_view2_color.Change_FileComment("");
                workSpace_DepthVideo2.Change_FileComment("");
                workSpace_view2_3D.Change_MicPlayIsVisible(false);
                workSpace_view2_color.Change_MicPlayIsVisible(false);
                workSpace_DepthVideo2.Change_MicPlayIsVisible(false);


                ((WorkSpace_3DView)workSpace_view2_3D).ClearScreen();
                ((WorkSpace_ColorView)workSpace_view2_color).ClearScreen();
                workSpace_DepthVideo2.ClearScreen();

                workSpace_view2_3D.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);
                workSpace_view2_color.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);
                workSpace_DepthVideo2.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);

                workSpace_View_Menu1.CourseMenuActive = true;
            }

            // Rebuilds the bracketed training tag in the live comment, from the MP4 player's file
            // name or, for recorded data, screen 1's color view.
            if (trainingMode == true)
            {
                if (workSpace_TrainingPlayer != null)
                {
                    liveComment = "[" + workSpace_TrainingPlayer.FileName + "]";
                }
                else
                {
                    liveComment = "[" + ((WorkSpace_ColorView)workSpace_view1_color).FileName + "]";
                }
            }

            // Clears the tracking windows for index 2 and index 0; the player-1 stop-exit handler
            // clears 1 and 0.
            Traking.ClearBodyWindows(2);
            Traking.ClearMarkerWindows(2);
            Traking.ClearBodyWindows(0);
            Traking.ClearMarkerWindows(0);
            Check_MeasureControlShow();
        }

        /// <summary>
        /// Player 2 stopped without closing: saves its tool-panel state, drops it, sets screen 2 to
        /// LIVE, empties the control frame and resets menu 2's file items.
        /// </summary>
        private void workSpace_playerControl2_sendStopEvent()
        {
            ToolBarStateSave.SavePlay2(workSpace_playerControl2.FileName);

            if (LinkModo)
            {
                workSpace_playerControl2 = null;
                state_view2 = State.LIVE;
            }
            else
            {
                workSpace_playerControl2 = null;
                state_view2 = State.LIVE;
            }

            // Empties control frame 2; record control 2 is not put back here.
            framePlayerControl2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                framePlayerControl2.Content = "";
            }));

            workSpace_View_Menu2.fileOpenName = "";
            workSpace_View_Menu2.CVS_Create_visible = false;
            workSpace_View_Menu2.VideoEncoding_visible = false;
        }

        /// <summary>
        /// Opens a recorded folder on screen 1, the mirror of
        /// workSpace_View_Menu2_sendPlayFileSlected with these differences: player-1 points are
        /// kept while FeelField 8-point is activated, player 2's link is released instead,
        /// numLinkModo becomes 1, tool panels use source 1, and in course result mode with matching
        /// course versions the saved measure info is not read.
        /// </summary>
        private void workSpace_View_Menu1_sendPlayFileSlected(String fileName, string courseName = "")
        {
            if (!WorkSpace_FeelField_8Point.Activated)
            {
                _2D_CoordinatePoints_Play1.Clear();
            }

            OpenTK_Body.Reset3DValuesPlay1();

            if (workSpace_playerControl2 != null)
            {
                if (LinkModo)
                {
                    workSpace_playerControl2.btLinkModo_Click(null, null);
                }
                workSpace_playerControl2.Visibility = Visibility.Visible;
            }


            if (workSpace_playerControl1 != null)
            {
                workSpace_playerControl1.StopPlay();
            }

            // Linked: player 2 is stopped and its frame emptied; without player 2, screen 2's 3D
            // view gets its private spheres and the shared 3D values are reset. Unlinked: only
            // screen 1's private 3D values are reset.
            if (LinkModo)
            {
                if (workSpace_playerControl2 != null)
                {
                    workSpace_playerControl2.StopPlay();
                    framePlayerControl2.Content = "";
                }
                if (workSpace_playerControl2 == null)
                {
                    if (workSpace_view2_3D != null)
                    {
                        ((WorkSpace_3DView)workSpace_view2_3D).Charge_private_SphereList();
                    }
                    OpenTK_Body.ResetUniversalTotal();
                }
            }
            else
            {
                if (workSpace_view1_3D != null)
                {
                    ((WorkSpace_3DView)workSpace_view1_3D).ResetPrivateValue();
                }
            }

            // Only from LIVE or PLAY; a recording screen 1 keeps its state.
            if (state_view1 == State.LIVE || state_view1 == State.PLAY)
            {
                workSpace_playerControl1 = new WorkSapace_PlayerControl(1, null);
                workSpace_playerControl1.sendPlayFrameEvent += playFrame;
                workSpace_playerControl1.sendStopEvent += workSpace_playerControl1_sendStopEvent;
                workSpace_playerControl1.sendStopExitEvent += workSpace_playerControl1_sendStopExitEvent;
                workSpace_playerControl1.SendLinkModoActivateEvent += workSpace_playerControl1_SendLinkModoActivateEvent;
                workSpace_playerControl1.SendLinkModoDesactivateEvent += workSpace_playerControl1_SendLinkModoDesactivateEvent;
                workSpace_playerControl1.SendBackToRealTimeEvent += workSpace_View_Menu1_sendChangeToRealTime;

                // Screen 1's player is the link driver number from here on.
                numLinkModo = 1;

                if (workSpace_playerControl2 != null)
                {
                    workSpace_playerControl1.other_control = workSpace_playerControl2;
                    workSpace_playerControl2.other_control = workSpace_playerControl1;
                }

                try
                {
                    if (File.Exists(fileName + "\\Comment.wav"))
                    {
                        flagAudioComment_Play1 = true;
                    }
                    else
                    {
                        flagAudioComment_Play1 = false;
                    }
                }
                catch (Exception dd)
                {
                    LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                }

                // Same comment rules as for screen 2; here the reader is closed before the
                // prefixes are tested.
                try
                {
                    TextReader tReader = new StreamReader(fileName + "\\Comment.txt");
                    playFileComment1 = tReader.ReadToEnd();
                    tReader.Close();

                    is3DPhotoRecordedFile_play1 = false;
                    if (playFileComment1.IndexOf("[SNAPSHOT]", 0) == 0 ||
                       playFileComment1.IndexOf("[SNAPSHOT-3DFIGURE]", 0) == 0 ||
                       playFileComment1.IndexOf("[SNAPSHOOT]", 0) == 0)
                    {
                        typeOfRecordedFile_play1 = TypeOfRecordedFile.PHOTO;
                        if (playFileComment1.IndexOf("[SNAPSHOT-3DFIGURE]", 0) == 0)
                        {
                            is3DPhotoRecordedFile_play1 = true;
                        }
                    }
                    else
                    {
                        typeOfRecordedFile_play1 = TypeOfRecordedFile.VIDEO;
                    }
                }
                catch
                {
                    playFileComment1 = "";
                }

                // Control frame 1 shows player 1 before playback starts.
                framePlayerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    framePlayerControl1.Navigate(workSpace_playerControl1);
                }));

                workSpace_View_Menu1.CourseMenuActive = false;

                workSpace_playerControl1.Play_RecordFile(fileName, playFileComment1);
                workSpace_view1.Change_NumPlayer(1);
                workSpace_View_Menu1_sendChangeToColor();

                // Same 21-character label rule as screen 2; a shorter folder name throws.
                playFileName1 = fileName.Substring(fileName.LastIndexOf('\\') + 1);
                playFileName1 = playFileName1.Substring(0, 21);

                if (courseName != "")
                {
                    playFileName1 = courseName + " " + playFileName1;
                }

                workSpace_View_Menu1.fileOpenName = fileName;
                workSpace_View_Menu1.CVS_Create_visible = true;

                // Same color-file check as screen 2, for menu 1's video encoding item.
                string dirName1 = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
                string audioFile = Path.Combine(fileName, "Kinect-Color-" + dirName1 + ".kc");

                if (File.Exists(audioFile))
                {
                    workSpace_View_Menu1.VideoEncoding_visible = true;
                }

                if (LinkModo)
                {
                    state_view1 = State.PLAY;
                }
                else
                {
                    state_view1 = State.PLAY;
                }

                //前回解析の座標設定ファイルを永続ストレージフォルダからチェックし反映
                ToolBarStateSave toolbarStateSave = new ToolBarStateSave(fileName);
                // Same saved tool-panel state and privacy rule as for screen 2.
                toolbarStateSave.Load();

                if (MainWindow.ForcePrivacyMode && toolbarStateSave != null)
                {
                    if (toolbarStateSave.InfoXml_Screen1 != null)
                    {
                        toolbarStateSave.InfoXml_Screen1.Color_PrivacyModo = true;
                    }
                    if (toolbarStateSave.InfoXml_Screen2 != null)
                    {
                        toolbarStateSave.InfoXml_Screen2.Color_PrivacyModo = true;
                    }
                }

                // Source 1 is applied to all six views.
                if (workSpace_DepthVideo1 != null)
                {
                    workSpace_DepthVideo1.Reset_ToolPanel(1, toolbarStateSave.InfoXml_Screen1);
                }

                if (workSpace_view1_color != null)
                {
                    ((WorkSpace_ColorView)workSpace_view1_color).Reset_ToolPanel(1, toolbarStateSave.InfoXml_Screen1);
                }

                if (workSpace_view1_3D != null)
                {
                    ((WorkSpace_3DView)workSpace_view1_3D).Reset_ToolPanel(1, toolbarStateSave.InfoXml_Screen1);
                }

                if (workSpace_DepthVideo2 != null)
                {
                    workSpace_DepthVideo2.Reset_ToolPanel(1, toolbarStateSave.InfoXml_Screen2);
                }

                if (workSpace_view2_color != null)
                {
                    ((WorkSpace_ColorView)workSpace_view2_color).Reset_ToolPanel(1, toolbarStateSave.InfoXml_Screen2);
                }

                if (workSpace_view2_3D != null)
                {
                    ((WorkSpace_3DView)workSpace_view2_3D).Reset_ToolPanel(1, toolbarStateSave.InfoXml_Screen2);
                }

                // Resets player 1's body selection to -3.
                MainWindow.ActiveBody1 = -3;

                FileMeasureControl fmc = null;
                // FileMeasureControl.info is read unless course result mode is on with both course
                // infos loaded and the same Version. Example: equal recorded and shown versions
                // skip it, fmc stays null and the training named in the comment is used.
                if (!CourseResultHelper.MODO_COURSE_RESULT || CourseResultHelper.RecordedCourseInfo.InfoXml == null ||
                    CourseResultHelper.ShowCourseXml == null ||
                    CourseResultHelper.RecordedCourseInfo.InfoXml.Version != CourseResultHelper.ShowCourseXml.courseInfo.Version)
                {
                    fmc = new FileMeasureControl(Path.Combine(fileName, "FileMeasureControl.info"));
                    if (fmc.FileMeasureControInfo.MeasureControl != null)
                    {
                        MeasureHelper.Charge_MeasureControl(fmc.FileMeasureControInfo.MeasureControl, playFileName1, 1, fmc.FileMeasureControInfo.Special_name, true, false);
                    }
                }

                if (fmc == null || fmc.FileMeasureControInfo.MeasureControl == null)
                {
                    if (playFileComment1.Length > 0)
                    {
                        // Here the comment needs only a leading "["; the text up to the first "]"
                        // is the training name.
                        if (playFileComment1[0] == '[')
                        {
                            string trainingName = playFileComment1.Substring(1, playFileComment1.IndexOf(']') - 1);

                            if (CourseResultHelper.MODO_COURSE_RESULT)
                            {
                                string crName = CourseResultHelper.Get_CurrentTraningName();
                                if (crName != null)
                                {
                                    trainingName = crName;
                                }
                            }

                            // A training found: its folder becomes trainingPath and its measures
                            // are assigned to player 1.
                            string trainingPathAux = WorkSpace_View_Menu.Get_TrainingPath(trainingName);
                            if (trainingPathAux != "")
                            {
                                trainingPath = trainingPathAux;
                                if (File.Exists(trainingPathAux + "\\" + "TrainingSetting.xml"))
                                {
                                    try
                                    {
                                        TrainingSettingXml trainingSetting = new TrainingSettingXml(trainingPathAux + "\\" + "TrainingSetting.xml");
                                        foreach (string item in trainingSetting.XML_Info.MeasureList)
                                        {
                                            MeasureItem measureItem = null;
                                            if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ja")
                                                measureItem = MeasureMenuConfigJapanese.find(item);
                                            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "es")
                                                measureItem = MeasureMenuConfigSpanish.find(item);
                                            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "de")
                                                measureItem = MeasureMenuConfigGerman.find(item);
                                            else
                                                measureItem = MeasureMenuConfigEnglish.find(item);

                                            if (item != "" && measureItem == null)
                                            {
                                                OpenTK_Body.AssingMeasure_Play1(item, trainingSetting.XML_Info.MeasureSpecialName);
                                            }
                                            else
                                            {
                                                OpenTK_Body.AssingMeasure_Play1(measureItem, trainingSetting.XML_Info.MeasureSpecialName);
                                            }
                                        }
                                    }
                                    catch (Exception dd)
                                    {
                                        LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            Check_MeasureControlShow();
        }

        /// <summary>
        /// Player 1 stops driving screen 2: the mirror of
        /// workSpace_playerControl2_SendLinkModoDesactivateEvent, restoring screen 2 to player 2's
        /// remembered view, to the live view with record control 2, or to empty "LIVE" views.
        /// </summary>
        private void workSpace_playerControl1_SendLinkModoDesactivateEvent()
        {

            // Screen 1's 3D view returns to its private spheres when player 1 was driving.
            if (workSpace_view1_3D != null)
            {
                if (numLinkModo == 1)
                {
                    ((WorkSpace_3DView)workSpace_view1_3D).Charge_private_SphereList();
                }
            }

            if (workSpace_playerControl2 != null)
            {
                workSpace_playerControl2.Visibility = Visibility.Visible;
                frameVideo2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    switch (screen2_Player2_Type)
                    {
                        default:
                            {
                                return;
                            }
                        case ScreenType.VIDEO_COLOR:
                            {
                                if (workSpace_view2.GetType() != typeof(WorkSpace_ColorView))
                                {
                                    workSpace_view2 = workSpace_view2_color;
                                    frameVideo2.Navigate(workSpace_view2);
                                }
                                break;
                            }
                        case ScreenType.DEPTH_COLOR:
                            {
                                if (workSpace_view2.GetType() != typeof(WorkSpace_DepthVideo))
                                {
                                    workSpace_view2 = workSpace_DepthVideo2;
                                    frameVideo2.Navigate(workSpace_view2);
                                }
                                break;
                            }
                        case ScreenType._3D:
                            {
                                if (workSpace_view2.GetType() != typeof(WorkSpace_3DView))
                                {
                                    workSpace_view2 = workSpace_view2_3D;
                                    frameVideo2.Navigate(workSpace_view2);
                                }
                                break;
                            }
                    }
                }));
            }
            else
            {
                // Without player 2 and with an active Kinect, screen 2 returns to live and record
                // control 2 is shown unless Kinect access is blocked.
                if (MainWindow.MyKinectDrive.Active())
                {
                    if (KinectDrive.BlockKinect == false)
                    {
                        workSpace_RecordControl2.Visibility = Visibility.Visible;
                    }
                    frameVideo2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        switch (screen2_Live_Type)
                        {
                            default:
                                {
                                    return;
                                }
                            case ScreenType.VIDEO_COLOR:
                                {
                                    if (workSpace_view2.GetType() != typeof(WorkSpace_ColorView))
                                    {
                                        workSpace_view2 = workSpace_view2_color;
                                        frameVideo2.Navigate(workSpace_view2);
                                    }
                                    break;
                                }
                            case ScreenType.DEPTH_COLOR:
                                {
                                    if (workSpace_view2.GetType() != typeof(WorkSpace_DepthVideo))
                                    {
                                        workSpace_view2 = workSpace_DepthVideo2;
                                        frameVideo2.Navigate(workSpace_view2);
                                    }
                                    break;
                                }
                            case ScreenType._3D:
                                {
                                    if (workSpace_view2.GetType() != typeof(WorkSpace_3DView))
                                    {
                                        workSpace_view2 = workSpace_view2_3D;
                                        frameVideo2.Navigate(workSpace_view2);
                                    }
                                    break;
                                }
                        }
                    }));
                }
                else
                {
                    // No Kinect: screen 2's views are reset to an empty live display with body
                    // selection 0.
                    workSpace_view2_3D.Change_FileName("LIVE");
                    workSpace_view2_color.Change_FileName("LIVE");
                    workSpace_DepthVideo2.Change_FileName("LIVE");
                    workSpace_view2_3D.Change_FileComment("");
                    workSpace_view2_color.Change_FileComment("");
                    workSpace_DepthVideo2.Change_FileComment("");

                    workSpace_view2_3D.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);
                    workSpace_view2_color.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);
                    workSpace_DepthVideo2.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);

                    ((WorkSpace_3DView)workSpace_view2_3D).ClearScreen();
                    ((WorkSpace_ColorView)workSpace_view2_color).ClearScreen();
                    workSpace_DepthVideo2.ClearScreen();
                }
            }
            Check_MeasureControlShow();
        }

        /// <summary>
        /// Player 1 starts driving both screens: numLinkModo 1, screen 1's 3D view takes the shared
        /// sphere list, player 2's control or record control 2 is hidden, and screen 2 switches to
        /// the view type remembered for player 1.
        /// </summary>
        private void workSpace_playerControl1_SendLinkModoActivateEvent()
        {
            numLinkModo = 1;
            if (workSpace_view1_3D != null)
            {
                ((WorkSpace_3DView)workSpace_view1_3D).Charge_universal_SphereList();
            }

            if (workSpace_playerControl2 != null)
            {
                workSpace_playerControl2.Visibility = Visibility.Hidden;
            }
            else
            {
                workSpace_RecordControl2.Visibility = Visibility.Hidden;
            }


            frameVideo2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                switch (screen2_Player1_Type)
                {
                    default:
                        {
                            return;
                        }
                    case ScreenType.VIDEO_COLOR:
                        {
                            if (workSpace_view2.GetType() != typeof(WorkSpace_ColorView))
                            {
                                workSpace_view2 = workSpace_view2_color;
                                frameVideo2.Navigate(workSpace_view2);
                            }
                            break;
                        }
                    case ScreenType.DEPTH_COLOR:
                        {
                            if (workSpace_view2.GetType() != typeof(WorkSpace_DepthVideo))
                            {
                                workSpace_view2 = workSpace_DepthVideo2;
                                frameVideo2.Navigate(workSpace_view2);
                            }
                            break;
                        }
                    case ScreenType._3D:
                        {
                            if (workSpace_view2.GetType() != typeof(WorkSpace_3DView))
                            {
                                workSpace_view2 = workSpace_view2_3D;
                                frameVideo2.Navigate(workSpace_view2);
                            }
                            break;
                        }
                }
            }));
            Check_MeasureControlShow();
        }

        /// <summary>
        /// Player 1 stopped and closed: saves its tool-panel state, resets its 3D values, gives
        /// screen 2's 3D view the shared spheres unless screen 2 plays, returns record control 1
        /// and sets screen 1 to LIVE. Without a Kinect screen 1's views, and screen 2's when live,
        /// are blanked and the course menu re-enabled; the tracking windows of index 1 and 0 are
        /// cleared.
        /// </summary>
        private void workSpace_playerControl1_sendStopExitEvent()
        {
            ToolBarStateSave.SavePlay1(workSpace_playerControl1.FileName);

            if (LinkModo)
            {
                OpenTK_Body.ResetUniversalTotal();
            }
            else
            {
                ((WorkSpace_3DView)workSpace_view1_3D).ResetPrivateValue();
            }
            // While screen 2 does not play, its 3D view goes back to the shared sphere list.
            if (state_view2 != State.PLAY)
            {
                ((WorkSpace_3DView)workSpace_view2_3D).Charge_universal_SphereList();
            }


            framePlayerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                framePlayerControl1.Navigate(workSpace_RecordControl1);
            }));

            workSpace_playerControl1 = null;
            state_view1 = State.LIVE;

            if (!MainWindow.MyKinectDrive.Active())
            {
                workSpace_view1_3D.Change_FileName("LIVE");
                workSpace_view1_color.Change_FileName("LIVE");
                workSpace_DepthVideo1.Change_FileName("LIVE");
                workSpace_view1_3D.Change_FileComment("");
                workSpace_view1_color.Change_FileComment("");
                workSpace_DepthVideo1.Change_FileComment("");
                workSpace_view1_3D.Change_MicPlayIsVisible(false);
                workSpace_view1_color.Change_MicPlayIsVisible(false);
                workSpace_DepthVideo1.Change_MicPlayIsVisible(false);

                // Screen 2's views are blanked only when screen 2 is live.
                if (state_view2 == State.LIVE)
                {
                    workSpace_view2_3D.Change_FileName("LIVE");
                    workSpace_view2_color.Change_FileName("LIVE");
                    workSpace_DepthVideo2.Change_FileName("LIVE");
                    workSpace_view2_3D.Change_FileComment("");
                    workSpace_view2_color.Change_FileComment("");
                    workSpace_DepthVideo2.Change_FileComment("");
                    workSpace_view2_3D.Change_MicPlayIsVisible(false);
                    workSpace_view2_color.Change_MicPlayIsVisible(false);
                    workSpace_DepthVideo2.Change_MicPlayIsVisible(false);

                    workSpace_view2_3D.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);
                    workSpace_view2_color.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);
                    workSpace_DepthVideo2.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);

                    ((WorkSpace_3DView)workSpace_view2_3D).ClearScreen();
                    ((WorkSpace_ColorView)workSpace_view2_color).ClearScreen();
                    workSpace_DepthVideo2.ClearScreen();
                }

                ((WorkSpace_3DView)workSpace_view1_3D).ClearScreen();
                ((WorkSpace_ColorView)workSpace_view1_color).ClearScreen();
                workSpace_DepthVideo1.ClearScreen();

                workSpace_view1_3D.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);
                workSpace_view1_color.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);
                workSpace_DepthVideo1.Change_ActiveBodyID(0, 0, BodyIDSelect_ContextMenu.SelectType.Distance);

                workSpace_View_Menu1.CourseMenuActive = true;
            }
            Traking.ClearBodyWindows(1);
            Traking.ClearMarkerWindows(1);
            Traking.ClearBodyWindows(0);
            Traking.ClearMarkerWindows(0);

            Check_MeasureControlShow();
        }

        /// <summary>
        /// Player 1 stopped without closing: saves its tool-panel state, drops it, sets screen 1 to
        /// LIVE and resets menu 1's file items; unlike stop-exit, the control frame is left alone.
        /// </summary>
        private void workSpace_playerControl1_sendStopEvent()
        {
            ToolBarStateSave.SavePlay1(workSpace_playerControl1.FileName);

            if (LinkModo)
            {
                workSpace_playerControl1 = null;
                state_view1 = State.LIVE;
            }
            else
            {
                workSpace_playerControl1 = null;
                state_view1 = State.LIVE;
            }

            workSpace_View_Menu1.fileOpenName = "";
            workSpace_View_Menu1.CVS_Create_visible = false;
            workSpace_View_Menu1.VideoEncoding_visible = false;
        }

        /// <summary>
        /// Switches screen 2 to its 3D view and remembers that choice for the source the current
        /// view shows: Get_NumPlayer 0 sets screen2_Live_Type, 1 screen2_Player1_Type, 2
        /// screen2_Player2_Type. With aplyAngle the view is turned to angleX/angleY first. Errors
        /// are logged.
        /// </summary>
        public void workSpace_View_Menu2_sendChangeTo3D(ushort angleX, ushort angleY, bool aplyAngle = true)
        {
            try
            {
                // A Get_NumPlayer value outside 0–2 records nothing but still switches the view.
                switch (workSpace_view2.Get_NumPlayer())
                {
                    case 0:
                        {
                            screen2_Live_Type = ScreenType._3D;
                            break;
                        }
                    case 1:
                        {
                            screen2_Player1_Type = ScreenType._3D;
                            break;
                        }
                    case 2:
                        {
                            screen2_Player2_Type = ScreenType._3D;
                            break;
                        }
                }

                if (aplyAngle)
                {
                    ((WorkSpace_3DView)workSpace_view2_3D).ChangeAngle(angleX, angleY);
                }
                workSpace_view2 = workSpace_view2_3D;
                frameVideo2.Navigate(workSpace_view2);
            }
            catch (Exception dd)
            {
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Same for screen 1.
        /// </summary>
        public void workSpace_View_Menu1_sendChangeTo3D(ushort angleX, ushort angleY, bool aplyAngle = true)
        {
            try
            {
                switch (workSpace_view1.Get_NumPlayer())
                {
                    case 0:
                        {
                            screen1_Live_Type = ScreenType._3D;
                            break;
                        }
                    case 1:
                        {
                            screen1_Player1_Type = ScreenType._3D;
                            break;
                        }
                    case 2:
                        {
                            screen1_Player2_Type = ScreenType._3D;
                            break;
                        }
                }

                if (aplyAngle)
                {
                    ((WorkSpace_3DView)workSpace_view1_3D).ChangeAngle(angleX, angleY);
                }
                workSpace_view1 = workSpace_view1_3D;
                frameVideo1.Navigate(workSpace_view1);
            }
            catch (Exception dd)
            {
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Switches screen 2 to its color view and remembers the choice per source as in the 3D
        /// handler; the color view is cleared before it is shown.
        /// </summary>
        public void workSpace_View_Menu2_sendChangeToColor()
        {
            try
            {
                switch (workSpace_view2.Get_NumPlayer())
                {
                    case 0:
                        {
                            screen2_Live_Type = ScreenType.VIDEO_COLOR;
                            break;
                        }
                    case 1:
                        {
                            screen2_Player1_Type = ScreenType.VIDEO_COLOR;
                            break;
                        }
                    case 2:
                        {
                            screen2_Player2_Type = ScreenType.VIDEO_COLOR;
                            break;
                        }
                }
                workSpace_view2_color.ClearScreen();
                workSpace_view2 = workSpace_view2_color;
                frameVideo2.Navigate(workSpace_view2);
            }
            catch (Exception dd)
            {
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Same for screen 1.
        /// </summary>
        public void workSpace_View_Menu1_sendChangeToColor()
        {
            try
            {
                switch (workSpace_view1.Get_NumPlayer())
                {
                    case 0:
                        {
                            screen1_Live_Type = ScreenType.VIDEO_COLOR;
                            break;
                        }
                    case 1:
                        {
                            screen1_Player1_Type = ScreenType.VIDEO_COLOR;
                            break;
                        }
                    case 2:
                        {
                            screen1_Player2_Type = ScreenType.VIDEO_COLOR;
                            break;
                        }
                }
                workSpace_view1_color.ClearScreen();
                workSpace_view1 = workSpace_view1_color;
                frameVideo1.Navigate(workSpace_view1);
            }
            catch (Exception dd)
            {
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Switches screen 1 to its depth view and remembers DEPTH_COLOR for the current source.
        /// </summary>
        public void workSpace_View_Menu1_sendChangeToDepth()
        {
            try
            {
                switch (workSpace_view1.Get_NumPlayer())
                {
                    case 0:
                        {
                            screen1_Live_Type = ScreenType.DEPTH_COLOR;
                            break;
                        }
                    case 1:
                        {
                            screen1_Player1_Type = ScreenType.DEPTH_COLOR;
                            break;
                        }
                    case 2:
                        {
                            screen1_Player2_Type = ScreenType.DEPTH_COLOR;
                            break;
                        }
                }
                workSpace_view1 = workSpace_DepthVideo1;
                frameVideo1.Navigate(workSpace_view1);
            }
            catch (Exception dd)
            {
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Same for screen 2.
        /// </summary>
        public void workSpace_View_Menu2_sendChangeToDepth()
        {
            try
            {
                switch (workSpace_view2.Get_NumPlayer())
                {
                    case 0:
                        {
                            screen2_Live_Type = ScreenType.DEPTH_COLOR;
                            break;
                        }
                    case 1:
                        {
                            screen2_Player1_Type = ScreenType.DEPTH_COLOR;
                            break;
                        }
                    case 2:
                        {
                            screen2_Player2_Type = ScreenType.DEPTH_COLOR;
                            break;
                        }
                }
                workSpace_view2 = workSpace_DepthVideo2;
                frameVideo2.Navigate(workSpace_view2);
            }
            catch (Exception dd)
            {
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Incremented when a frame thread takes MainWindow.semGL and decremented when it releases
        /// it.
        /// </summary>
        private static int num_parallel = 0;
        /// <summary>
        /// Subscribes to Kinect frames and snapshot ends, opens the Kinect, measures the view zone,
        /// starts the sub-display timer once, brings the main window to the front and listens for
        /// QR codes. Without an active Kinect the guide shows its advice unless the Kinect is
        /// blocked or viewer mode is on.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

            // Kinect frames come through a static event, removed again in Page_Unloaded.
            KinectDrive.SendKinectFrameEvent += new KinectDrive.SendKinectFrame(kinectDrive_SendKinectFrameEvent);
            MainWindow.MyKinectDrive.Send_SnapshootEnd_Event += MyKinectDrive_Send_SnapshootEnd_Event;
            // Opened here with true; the "back to real time" restarts use Open(false).
            MainWindow.MyKinectDrive.Open(true);

            if (!MainWindow.MyKinectDrive.Active())
            {
                LogOut.WriteLine("KINECTが繋がっていない　－　WorkSpace.WorkSpace()", LogOut.LogLevel.Normal);

                if (!KinectDrive.BlockKinect)
                {
                    if (!MainWindow.isViewerMode)
                    {
                        workSpace_Guide.KinectAdvice(true);
                    }
                }
            }
            // The Loaded event comes after layout, so the frames' actual heights are known here.
            viewZone_HeightSize = frameVideo1.ActualHeight + framePlayerControl1.ActualHeight;

            // The timer is created only once per page, even if Loaded is raised again.
            if (subDisplay_Timer == null)
            {
                subDisplay_Timer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Render);
                subDisplay_Timer.Interval = TimeSpan.FromMilliseconds(33);
                subDisplay_Timer.Tick += new EventHandler(SubDisplay_Timer_Tick);
                subDisplay_Timer.Start();
            }

            MainWindow.myMainWindows.Activate();
            // Setting Topmost to true and straight back to false raises the main window above
            // other windows without leaving it pinned there.
            MainWindow.myMainWindows.Topmost = true;  // important
            MainWindow.myMainWindows.Topmost = false; // important
            MainWindow.myMainWindows.Focus();

            // The QR listener is detached in Page_Unloaded, and for a while after each handled
            // scan.
            DRABEVEL.Lib.QR_Reader_Helper.Send_QRreadedTextEvent += QR_Reader_Helper_Send_QRreadedTextEvent;
        }

        /// <summary>
        /// Handles a scanned QR code while screen 1's file menu is enabled. Two formats give a
        /// patient code and a folder name. The same patient's folder opens on screen 1 (one
        /// evaluation or data item), as a course result (several items), or is reported missing,
        /// and the listener is detached for 4 s. Another patient's code navigates to that patient's
        /// page. Any exception is swallowed.
        /// </summary>
        private void QR_Reader_Helper_Send_QRreadedTextEvent(string text)
        {
            try
            {
                // Scans are ignored while screen 1's file menu is disabled.
                if (workSpace_View_Menu1 != null)
                {
                    if (workSpace_View_Menu1.menuFile.IsEnabled == false)
                    {
                        return;
                    }
                }
                string fileName = "";
                string patiendCode = "";
                // Comma form: field 1 must be "1", field 2 is the patient code and field 3 the
                // folder name; other types are ignored. Example: "<prefix>,1,P001,F" gives P001
                // and F.
                if (text.StartsWith("AKIRA"))
                {
                    string[] items = text.Split(',');
                    string qrCodeType = items[1];
                    if (qrCodeType == "1")
                    {
                        patiendCode = items[2];
                        fileName = items[3];
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // Slash form: the last two segments, ignoring one trailing slash. Example:
                    // "a/b/P001/F" and "a/b/P001/F/" both give patient "P001" and folder "F".
                    string[] items = text.Split('/');
                    patiendCode = (items[items.Length - 1] == "") ? items[items.Length - 3] : items[items.Length - 2];
                    fileName = (items[items.Length - 1] == "") ? items[items.Length - 2] : items[items.Length - 1];
                }

                // A folder name shorter than 21 characters throws here and the scan is dropped by
                // the outer catch.
                string fileNameAux = fileName.Substring(0, 21);
                // A scan of the folder already open on screen 1, or of the course result already
                // shown, is ignored and the listener stays attached.
                if (patiendCode == myPatient.Code)
                {
                    if (playFileName1 == fileNameAux ||
                        (CourseResultHelper.MODO_COURSE_RESULT && CourseResultHelper.GetCourseFolderName == fileNameAux))
                    {
                        return;
                    }
                }

                // Detached before any dialog or navigation; the same-patient path reattaches it
                // after 4 s, the other-patient path leaves the page.
                DRABEVEL.Lib.QR_Reader_Helper.Send_QRreadedTextEvent -= QR_Reader_Helper_Send_QRreadedTextEvent;
                if (patiendCode == myPatient.Code)
                {
                    // The folder is looked up under the test folder.
                    if (System.IO.Directory.Exists(Path.Combine(HpgSettings.HpgTestFolder, fileName)))
                    {
                        LogOut.WriteLine("WorkSpace画面-QRCode：" + text + " 自動的にファイルを開く " + fileName + "　－　WorkSpace.QR_Reader_Helper_Send_QRreadedTextEvent(string text)", LogOut.LogLevel.Normal);

                        List<FileChoose.FolderFile> List_Files = FileChoose.GetFolderContent(Path.Combine(HpgSettings.HpgTestFolder, fileName));
                        // Exactly one evaluation or Kinect-data item opens directly; more items
                        // open the whole folder as a course result; an empty folder opens nothing.
                        // The file chooser windows are closed in both opening cases.
                        if (List_Files.Count == 1 && (List_Files[0].type == FileChoose.FolderFile.FileType.Evaluation || List_Files[0].type == FileChoose.FolderFile.FileType.KinectData))
                        {
                            if (List_Files[0].type == FileChoose.FolderFile.FileType.KinectData)
                            {
                                LogOut.WriteLine("QRCodeで-測定を開く「" + List_Files[0].path + " －　WorkSpace.QR_Reader_Helper_Send_QRreadedTextEvent(string text)", LogOut.LogLevel.Normal);
                                workSpace_View_Menu1_sendPlayFileSlected(Path.Combine(HpgSettings.HpgTestFolder, fileName), "");
                            }
                            else
                            {
                                LogOut.WriteLine("QRCodeで-評価を開く「" + List_Files[0].path + " －　WorkSpace.QR_Reader_Helper_Send_QRreadedTextEvent(string text)", LogOut.LogLevel.Normal);
                                workSpace_View_Menu1.ShowEvaluationFile(List_Files[0].path, "");
                            }
                            if (FileChoose.File1 != null)
                            {
                                FileChoose.File1.Close();
                                FileChoose.File1 = null;
                            }
                            if (FileChoose.File2 != null)
                            {
                                FileChoose.File2.Close();
                                FileChoose.File2 = null;
                            }
                        }
                        else if (List_Files.Count > 0)
                        {
                            CourseResultHelper.Show_CourseResult(Path.Combine(HpgSettings.HpgTestFolder, fileName), false);
                            if (FileChoose.File1 != null)
                            {
                                FileChoose.File1.Close();
                                FileChoose.File1 = null;
                            }
                            if (FileChoose.File2 != null)
                            {
                                FileChoose.File2.Close();
                                FileChoose.File2 = null;
                            }
                        }
                    }
                    else
                    {
                        // Missing folder: an OK-only alert with the localized title and message.
                        AlertDialog userAdviceWindow = new AlertDialog(System.Windows.Application.Current.TryFindResource("QRCode_FileNotFound_AdviceTitle").ToString(), System.Windows.Application.Current.TryFindResource("QRCode_FileNotFound_AdviceMessage").ToString(), AlertDialog.typeButton.OK, true);
                        userAdviceWindow.Owner = MainWindow.myMainWindows;
                        userAdviceWindow.ShowDialog();
                    }
                    // Reattaches the listener on the UI thread after 4 s; the finally makes the
                    // reattach happen even if the sleep is interrupted.
                    new Thread(new ThreadStart(() =>
                    {
                        try
                        {
                            Thread.Sleep(4000);
                        }
                        finally
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                Lib.QR_Reader_Helper.Send_QRreadedTextEvent += QR_Reader_Helper_Send_QRreadedTextEvent;
                            }));
                        }
                    })).Start();
                }
                else
                {
                    // Another patient's code: the FeelField panel is hidden and the main window
                    // navigates to that patient's page.
                    LogOut.WriteLine("WorkSpace画面-QRCode：" + text + "被験者は存在しない。被験者画面に戻る　－　Patient.QR_Reader_Helper_Send_QRreadedTextEvent(string text)", LogOut.LogLevel.Normal);
                    if (workSpace_FeelField_8Point != null)
                    {
                        workSpace_FeelField_8Point.Visibility = Visibility.Hidden;
                    }

                    // Navigating away unloads this page, which raises Page_Unloaded.
                    MainWindow.myMainWindows.NavigationService.Navigate(new Patient(patiendCode));
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Every 33 ms each enabled sub-display gets a frame.
        /// </summary>
        private void SubDisplay_Timer_Tick(object sender, EventArgs e)
        {
            if (SubScreen_Helper.IsSendScreen1)
            {
                SendFrameToSubDisplay(1);
            }
            if (SubScreen_Helper.IsSendScreen2)
            {
                SendFrameToSubDisplay(2);
            }
        }

        /// <summary>
        /// Receives each live Kinect frame on the driver's thread, records the body data in the RT
        /// fields and processes the frame on a new thread, so this handler returns at once. A frame
        /// that arrives while another still holds MainWindow.semGL is dropped by its thread.
        /// </summary>
        private void kinectDrive_SendKinectFrameEvent(ushort numBody, FrameEdges clippedEdge,
                                                        ImageSource colorCameraImg, 
                                                        ImageSource DepthImg, 
                                                        ImageSource IrImg, 
                                                        Vector4 floorClipPlane,
                                                        List<IReadOnlyDictionary<JointType, Joint>> listOfjoints, 
                                                        List<HandState> listHandLeftState, 
                                                        List<HandState> listHandRightState, 
                                                        List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations,
                                                        HpgHough myMarker,KinectDrive.FrameDepth myFrameDepth )
        {
            try
            {
                MainWindow.maxNumBodyLive = numBody;

                RTnumBody = numBody;
                RTfloorClipPlane = floorClipPlane;
                RTlistOfjoints = listOfjoints;
                RTlistHandLeftState = listHandLeftState;
                RTlistHandRightState = listHandRightState;
                RTlistJointOrientations = listJointOrientations;

                // A new thread per frame; the frame's arguments are captured by the lambda.
                p1 = new Thread(new ThreadStart(() =>
                {
                    kinectDrive_SendKinectFrameEvent_Thread( numBody,  clippedEdge,
                                                             colorCameraImg,  DepthImg,  IrImg,  floorClipPlane,
                                                             listOfjoints,  listHandLeftState,  listHandRightState, 
                                                             listJointOrientations, myMarker, myFrameDepth);
                }));
                p1.Start();

            }
            catch (Exception dd)
            {
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
            }
        }
        /// <summary>
        /// Processes one live frame. It gets MainWindow.semGL within 1 ms or drops the frame,
        /// updates the menus, body selection, OpenTK_Body joints and markers, live 2D points,
        /// fusion point clouds and the PLY export menu, then paints each screen that shows live and
        /// sets link mode and record-control visibility to match.
        /// </summary>
        private void kinectDrive_SendKinectFrameEvent_Thread(ushort numBody, FrameEdges clippedEdge,
                                                                ImageSource colorCameraImg, 
                                                                ImageSource DepthImg, 
                                                                ImageSource IrImg, 
                                                                Vector4 floorClipPlane,
                                                                List<IReadOnlyDictionary<JointType, Joint>> listOfjoints, 
                                                                List<HandState> listHandLeftState, 
                                                                List<HandState> listHandRightState, 
                                                                List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations,
                                                                HpgHough myMarker, KinectDrive.FrameDepth myFrameDepth)
        {

            // Monitor is thread-affine, so the enter here and the Exit calls below all run on this
            // worker thread.
            if (System.Threading.Monitor.TryEnter(MainWindow.semGL, 1))
            {
                num_parallel++;
            }
            else
            {
                return;
            }
            try
            {
                // Finger paint values are saved on each live frame while painting is enabled.
                if (MainWindow.FingerPaint_IsEnable)
                {
                    DRABEVEL.Lib.FingerPencil.MemorySave_Paint2DValue();
                }

                // Live floor plane and depth frame are stored for File_Mapping users.
                File_Mapping.floorClipPlane_live = floorClipPlane;
                File_Mapping.myFrameDepth_live = myFrameDepth;

                // Training and course menus of screen 1 are enabled only while both screens are
                // live and neither record control is in multi-photo mode; any other state disables
                // them.
                if (state_view1 == State.LIVE && state_view2 == State.LIVE)
                {
                    if (workSpace_RecordControl1 != null)
                    {
                        if (workSpace_RecordControl1.Flag_MultiPhoto == false)
                        {
                            if (workSpace_RecordControl2 != null)
                            {
                                if (workSpace_RecordControl2.Flag_MultiPhoto == false)
                                {
                                    if (workSpace_View_Menu1 != null)
                                    {
                                        workSpace_View_Menu1.trainingMenuActive = true;
                                        workSpace_View_Menu1.CourseMenuActive = true;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (workSpace_View_Menu1 != null)
                    {
                        workSpace_View_Menu1.trainingMenuActive = false;
                        workSpace_View_Menu1.CourseMenuActive = false;
                    }
                }
            }
            catch (Exception dd)
            {
                // On failure here the counter and the monitor are released and the frame is
                // dropped.
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                num_parallel--;
                try
                {
                    System.Threading.Monitor.Exit(MainWindow.semGL);
                }
                catch (Exception mm)
                {
                    LogOut.WriteLine("WorkSpace.kinectDrive_SendKinectFrameEvent_Thread - FAIL EXIT MONITOR", LogOut.LogLevel.Debug);
                    LogOut.WriteLine(mm.Message + Environment.NewLine + mm.StackTrace, LogOut.LogLevel.Debug);
                }
                return;
            }

            try
            {
                MainWindow.maxNumBodyLive = numBody;
                // Body selection fix-up: with no bodies, a selection of 0 or more becomes -3; a
                // selection at or past the body count wraps to 0. Example: 2 bodies and
                // ActiveBodyLive 3 give 0.
                if (numBody == 0)
                {
                    if (MainWindow.ActiveBodyLive >= 0)
                    {
                        MainWindow.ActiveBodyLive = -3;
                    }
                }

                if (MainWindow.ActiveBodyLive >= MainWindow.maxNumBodyLive)
                {
                    MainWindow.ActiveBodyLive = 0;
                }
                short shouldTrackingBodyIndex = 0;

                // Source index 0 is live here; playFrame and playFrame2 pass 1 and 2.
                shouldTrackingBodyIndex = KinectDrive.CalculateBodyID(0, listOfjoints);

                if (MainWindow.Fusion_Modo)
                {
                    OpenTK_Body.Change_3DJointValues(0, floorClipPlane, listOfjoints, listHandLeftState, listHandRightState, shouldTrackingBodyIndex, myMarker);
                }

                // Marker values are computed only when some 3D view shows live markers, fusion
                // mode is on, or the live measure is a marker measure.
                if ((workSpace_view2_3D != null && ((WorkSpace_3DView)workSpace_view2_3D).MarkerFlag_Live) ||
                    (workSpace_view1_3D != null && ((WorkSpace_3DView)workSpace_view1_3D).MarkerFlag_Live) ||
                    MainWindow.Fusion_Modo || (MeasureHelper.measureControlLive != null && MeasureHelper.measureControlLive.MeasureType == MeasureControlType.MARKER))
                {
                    OpenTK_Body.Charge_NewMarkerValues(0, floorClipPlane, myMarker);
                }

                // Joint values for the live source are updated on every frame.
                OpenTK_Body.Charge_NewJointsValues(0, floorClipPlane, listOfjoints, listHandLeftState, listHandRightState, shouldTrackingBodyIndex);

                // Live points are refreshed with the driver's depth point array and no
                // camera-space table.
                _2D_CoordinatePoints_Live.Refresh_Values(myFrameDepth.data, MainWindow.MyKinectDrive.depthPointArray, null, true);

                // Live point clouds are built only while at least one screen is not playing.
                // Screen 1's cloud is built when its 3D view fuses a playing player's data with a
                // non-zero depth setting, taking Play1's setting while screen 1 plays and Play2's
                // otherwise; screen 2 likewise with the roles reversed. Unused clouds are set to
                // null.
                if (state_view1 != State.PLAY || state_view2 != State.PLAY)
                {
                    if ((((WorkSpace_3DView)workSpace_view1_3D).Fusion_Play1 && ((WorkSpace_3DView)workSpace_view1_3D).Depth3D_Play1 != 0 && state_view1 == State.PLAY) ||
                        (((WorkSpace_3DView)workSpace_view1_3D).Fusion_Play2 && ((WorkSpace_3DView)workSpace_view1_3D).Depth3D_Play2 != 0 && state_view2 == State.PLAY))
                    {
                        if (state_view1 == State.PLAY)
                        {
                            PointCloud.UpdateInfo(1, 0, ((WorkSpace_3DView)workSpace_view1_3D).Depth3D_Play1, numBody, shouldTrackingBodyIndex, listOfjoints, myFrameDepth, colorCameraImg);
                        }
                        else
                        {
                            PointCloud.UpdateInfo(1, 0, ((WorkSpace_3DView)workSpace_view1_3D).Depth3D_Play2, numBody, shouldTrackingBodyIndex, listOfjoints, myFrameDepth, colorCameraImg);
                        }
                    }
                    else
                    {
                        PointCloud.pointCloud_screen1_Live = null;
                    }

                    if ((((WorkSpace_3DView)workSpace_view2_3D).Fusion_Play1 && ((WorkSpace_3DView)workSpace_view2_3D).Depth3D_Play1 != 0 && state_view1 == State.PLAY) ||
                        (((WorkSpace_3DView)workSpace_view2_3D).Fusion_Play2 && ((WorkSpace_3DView)workSpace_view2_3D).Depth3D_Play2 != 0 && state_view2 == State.PLAY))
                    {
                        if (state_view2 == State.PLAY)
                        {
                            PointCloud.UpdateInfo(2, 0, ((WorkSpace_3DView)workSpace_view2_3D).Depth3D_Play2, numBody, shouldTrackingBodyIndex, listOfjoints, myFrameDepth, colorCameraImg);
                        }
                        else
                        {
                            PointCloud.UpdateInfo(2, 0, ((WorkSpace_3DView)workSpace_view2_3D).Depth3D_Play1, numBody, shouldTrackingBodyIndex, listOfjoints, myFrameDepth, colorCameraImg);
                        }
                    }
                    else
                    {
                        PointCloud.pointCloud_screen2_Live = null;
                    }
                }
                else
                {
                    // Both screens playing: no live clouds.
                    PointCloud.pointCloud_screen1_Live = null;
                    PointCloud.pointCloud_screen2_Live = null;
                }

                // PLY export for live data: when a 3D view showing live has a non-zero live depth,
                // the menu of each live screen shows the item with "(LIVE)" and the live icon;
                // otherwise it is collapsed. Visibility is tested first, so the dispatcher is
                // called only on a change.
                try
                {
                    if (((workSpace_view1.GetType() == typeof(WorkSpace_3DView)) && (workSpace_view1.Get_NumPlayer() == 0) && (((WorkSpace_3DView)workSpace_view1).Depth3D_Live != 0)) ||
                         ((workSpace_view2.GetType() == typeof(WorkSpace_3DView)) && (workSpace_view2.Get_NumPlayer() == 0) && (((WorkSpace_3DView)workSpace_view2).Depth3D_Live != 0)))
                    {
                        if ((workSpace_view1.Get_NumPlayer() == 0))
                        {
                            if (workSpace_View_Menu1.menuFile_PLYCreate.Visibility != System.Windows.Visibility.Visible)
                            {
                                workSpace_View_Menu1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                {
                                    workSpace_View_Menu1.menuFile_PLYCreate.Header = System.Windows.Application.Current.TryFindResource("MenuFile_PLYExport").ToString() + "(LIVE)";
                                    workSpace_View_Menu1.menuFile_PLYCreate_Image.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(DRABEVEL.Properties.Resources.PLY_Live.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                                    workSpace_View_Menu1.menuFile_PLYCreate.Visibility = Visibility.Visible;
                                }));
                            }
                        }
                        if ((workSpace_view2.Get_NumPlayer() == 0))
                        {
                            if (workSpace_View_Menu2.menuFile_PLYCreate.Visibility != System.Windows.Visibility.Visible)
                            {
                                workSpace_View_Menu2.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                {
                                    workSpace_View_Menu2.menuFile_PLYCreate.Header = System.Windows.Application.Current.TryFindResource("MenuFile_PLYExport").ToString() + "(LIVE)";
                                    workSpace_View_Menu2.menuFile_PLYCreate_Image.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(DRABEVEL.Properties.Resources.PLY_Live.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                                    workSpace_View_Menu2.menuFile_PLYCreate.Visibility = Visibility.Visible;
                                }));
                            }
                        }
                    }
                    else
                    {
                        if ((workSpace_view1.Get_NumPlayer() == 0))
                        {
                            if (workSpace_View_Menu1.menuFile_PLYCreate.Visibility != System.Windows.Visibility.Collapsed)
                            {
                                workSpace_View_Menu1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                {
                                    workSpace_View_Menu1.menuFile_PLYCreate.Visibility = System.Windows.Visibility.Collapsed;
                                }));
                            }
                        }
                        if ((workSpace_view2.Get_NumPlayer() == 0))
                        {
                            if (workSpace_View_Menu2.menuFile_PLYCreate.Visibility != System.Windows.Visibility.Collapsed)
                            {
                                workSpace_View_Menu2.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                {
                                    workSpace_View_Menu2.menuFile_PLYCreate.Visibility = System.Windows.Visibility.Collapsed;
                                }));
                            }
                        }
                    }
                }
                catch (Exception tt)
                {
                    LogOut.WriteLine(tt.Message + Environment.NewLine + tt.StackTrace, LogOut.LogLevel.Debug);
                }

                if (workSpace_view1 != null)
                {
                    if (state_view1 != State.PLAY)
                    {
                        // Screen 1 shows live unless screen 2 plays linked with player 2 driving;
                        // the condition reduces to state_view2 != PLAY, !LinkModo or numLinkModo
                        // != 2.
                        if (state_view2 != State.PLAY || (!LinkModo || (LinkModo && numLinkModo != 2)))
                        {
                            // Course result mode stops live painting of both screens; the monitor
                            // is released before the early return.
                            if (CourseResultHelper.MODO_COURSE_RESULT)
                            {
                                System.Threading.Monitor.Exit(MainWindow.semGL);
                                return;
                            }
                            if (workSpace_RecordControl1 != null)
                            {
                                workSpace_RecordControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    // Record control 1 is visible only with an unblocked Kinect
                                    // and no course, course result or training.
                                    if (KinectDrive.BlockKinect == false && !CourseExecuteHelper.courseExecuteActive && !CourseResultHelper.MODO_COURSE_RESULT && !trainingMode)
                                    {
                                        workSpace_RecordControl1.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        workSpace_RecordControl1.Visibility = Visibility.Hidden;
                                    }
                                }));
                            }

                            if (workSpace_view2 != null)
                            {
                                // Both screens live: screen 1's 3D view uses the shared values,
                                // link mode is forced on, and record control 2 is hidden outside
                                // training.
                                if (state_view2 != State.PLAY)
                                {
                                    if (state_view1 != State.PLAY || (!LinkModo || (LinkModo && numLinkModo != 1)))
                                    {
                                        ((WorkSpace_3DView)workSpace_view1_3D).Universal = true;
                                        LinkModo = true;
                                        if (workSpace_RecordControl2 != null)
                                        {
                                            if (!trainingMode)
                                            {
                                                workSpace_RecordControl2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                {
                                                    workSpace_RecordControl2.Visibility = Visibility.Hidden;
                                                }));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ((WorkSpace_3DView)workSpace_view1_3D).Universal = false;
                                    }
                                }
                                else
                                {
                                    ((WorkSpace_3DView)workSpace_view1_3D).Universal = false;
                                }
                            }
                            else
                            {
                                ((WorkSpace_3DView)workSpace_view1_3D).Universal = false;
                            }
                            
                            // Live labels and body selection are refreshed every frame; Paint is
                            // skipped while BlockLive is set.
                            try
                            {
                                workSpace_view1.Change_FileName("LIVE");
                                workSpace_view1.Change_FileComment(liveComment);
                                workSpace_view1.Change_MicPlayIsVisible(false);
                                // The stored live selection is cast to the selection type the
                                // views take.
                                workSpace_view1.Change_ActiveBodyID(shouldTrackingBodyIndex, MainWindow.maxNumBodyLive, (BodyIDSelect_ContextMenu.SelectType)MainWindow.ActiveBodyLive);
                                workSpace_view1.Change_NumPlayer(0);
                                if (BlockLive == false)
                                {
                                    workSpace_view1.Paint(MainWindow.MyKinectDrive.Kinect_CoordinateMapper, numBody, clippedEdge, colorCameraImg, DepthImg, IrImg,
                                                      floorClipPlane, listOfjoints, null,
                                                      listHandLeftState, listHandRightState, listJointOrientations, myMarker, myFrameDepth, _2D_CoordinatePoints_Live);
                                }
                            }
                            catch (Exception dd)
                            {
                                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                            }
                        }
                    }
                }


                // Screen 2 shows live unless it plays or player 1 drives it through link mode.
                if (workSpace_view2 != null)
                {
                    if (state_view2 != State.PLAY)
                    {
                        if (state_view1 != State.PLAY || (!LinkModo || (LinkModo && numLinkModo != 1)))
                        {
                            // With screen 1 live too, screen 2's 3D view uses shared values and
                            // link mode is forced on; record control 2 is hidden outside training
                            // and shown during training unless the Kinect is blocked.
                            if (workSpace_view1 != null && state_view1 != State.PLAY)
                            {
                                ((WorkSpace_3DView)workSpace_view2_3D).Universal = true;
                                LinkModo = true;
                                if (workSpace_RecordControl2 != null)
                                {
                                    workSpace_RecordControl2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        if (trainingMode == false)
                                        {
                                            workSpace_RecordControl2.Visibility = Visibility.Hidden;
                                        }
                                        else
                                        {
                                            if (!KinectDrive.BlockKinect)
                                            {
                                                workSpace_RecordControl2.Visibility = Visibility.Visible;
                                            }
                                        }
                                    }));
                                }
                            }
                            else
                            {
                                ((WorkSpace_3DView)workSpace_view2_3D).Universal = false;
                                // Screen 1 plays on its own: link mode goes off, record control 2
                                // is shown unless the Kinect is blocked so screen 2 can record
                                // live, and record control 1 is hidden.
                                LinkModo = false;
                                if (workSpace_RecordControl2 != null)
                                {

                                    workSpace_RecordControl2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        if (!KinectDrive.BlockKinect)
                                        {
                                            workSpace_RecordControl2.Visibility = Visibility.Visible;
                                        }
                                    }));
                                    if (workSpace_RecordControl1 != null)
                                    {
                                        workSpace_RecordControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                        {
                                            workSpace_RecordControl1.Visibility = Visibility.Hidden;
                                        }));
                                    }
                                }
                            }

                            // Same per-frame refresh and BlockLive rule for screen 2.
                            try
                            {
                                workSpace_view2.Change_FileName("LIVE");
                                workSpace_view2.Change_FileComment(liveComment);
                                workSpace_view2.Change_MicPlayIsVisible(false);
                                workSpace_view2.Change_ActiveBodyID(shouldTrackingBodyIndex, MainWindow.maxNumBodyLive, (BodyIDSelect_ContextMenu.SelectType)MainWindow.ActiveBodyLive);
                                workSpace_view2.Change_NumPlayer(0);
                                if (BlockLive == false)
                                {
                                    workSpace_view2.Paint(MainWindow.MyKinectDrive.Kinect_CoordinateMapper, numBody, clippedEdge, colorCameraImg, DepthImg, IrImg,
                                                          floorClipPlane, listOfjoints, null,
                                                          listHandLeftState, listHandRightState, listJointOrientations, myMarker, myFrameDepth, _2D_CoordinatePoints_Live);
                                }
                            }
                            catch (Exception dd)
                            {
                                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                            }
                        }
                    }
                }

                // Dispatcher.CurrentDispatcher creates a dispatcher for this worker thread if none
                // exists; queuing its shutdown and then calling Run lets it process what is queued
                // and shut down before the counter and monitor are released.
                try
                {
                    var uiThreadDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    uiThreadDispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                    Dispatcher.Run();
                    num_parallel--;
                    System.Threading.Monitor.Exit(MainWindow.semGL);
                }
                catch (Exception ss)
                {
                    LogOut.WriteLine(ss.Message + Environment.NewLine + ss.StackTrace, LogOut.LogLevel.Debug);
                    LogOut.WriteLine("WorkSpace.kinectDrive_SendKinectFrameEvent_Thread - EXIT FAIL", LogOut.LogLevel.Debug);
                }
            }
            catch (Exception dd)
            {
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                // Same dispatcher shutdown and release after a failure in the frame processing.
                try
                {
                    var uiThreadDispatcher = Dispatcher.CurrentDispatcher;
                    uiThreadDispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                    Dispatcher.Run();
                    num_parallel--;
                    System.Threading.Monitor.Exit(MainWindow.semGL);
                }
                catch (Exception mm)
                {
                    LogOut.WriteLine("WorkSpace.kinectDrive_SendKinectFrameEvent_Thread - FAIL EXIT MONITOR", LogOut.LogLevel.Debug);
                    LogOut.WriteLine(mm.Message + Environment.NewLine + mm.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }

        /// <summary>
        /// Handles one frame from player 1 under playVideoLock: it updates the file mapping, body
        /// selection, OpenTK_Body joints and markers for source 1, player-1 2D points, the loading
        /// indicator, point clouds and PLY menus, freezes the color image, then paints screen 1
        /// when it plays player 1 unlinked or as link driver, and screen 2 while linked with player
        /// 1 driving.
        /// </summary>
        private void playFrame(ushort numBody, ImageSource colorCamera, KinectDrive.FrameDepth frameDepth,
                               KinectDrive.FrameIr frameIr,
                               Vector4 floorClipPlane,
                               List<IReadOnlyDictionary<JointType, Joint>> listOfjoints,
                               List<HandState> listHandLeftState, List<HandState> listHandRightState,
                               List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations, HpgHough marker_detected)
        {
            // Frames from the two players run one at a time.
            lock (playVideoLock)
            {
                try
                {
                    // Player 1's floor plane and depth frame are stored for File_Mapping users.
                    File_Mapping.floorClipPlane_play1 = floorClipPlane;
                    File_Mapping.myFrameDepth_play1 = frameDepth;

                    ImageSource colorImgOut1 = null;
                    ImageSource colorImgOut2 = null;

                    MainWindow.maxNumBody1 = numBody;
                    if (numBody == 0)
                    {
                        if (MainWindow.ActiveBody1 >= 0)
                        {
                            MainWindow.ActiveBody1 = -3;
                        }
                    }

                    // Unlike live, a selection at or past the body count becomes -3 rather than 0.
                    // Example: 1 body and ActiveBody1 1 give -3.
                    if (MainWindow.ActiveBody1 >= MainWindow.maxNumBody1)
                    {
                        MainWindow.ActiveBody1 = -3;
                    }

                    short shouldTrackingBodyIndex = 0;

                    shouldTrackingBodyIndex = KinectDrive.CalculateBodyID(1, listOfjoints);

                    if (MainWindow.Fusion_Modo)
                    {
                        OpenTK_Body.Change_3DJointValues(1, floorClipPlane, listOfjoints,
                                                    listHandLeftState, listHandRightState, shouldTrackingBodyIndex, marker_detected);
                    }


                    // Player-1 marker values are computed when a 3D view shows player-1 markers,
                    // fusion mode is on, or player 1's measure is a marker measure.
                    if (((WorkSpace_3DView)workSpace_view2_3D).MarkerFlag_play1 || ((WorkSpace_3DView)workSpace_view1_3D).MarkerFlag_play1 || MainWindow.Fusion_Modo ||
                        (MeasureHelper.measureControlPlay1 != null && MeasureHelper.measureControlPlay1.MeasureType == MeasureControlType.MARKER))
                    {
                        OpenTK_Body.Charge_NewMarkerValues(1, floorClipPlane, marker_detected);
                    }

                    OpenTK_Body.Charge_NewJointsValues(1, floorClipPlane, listOfjoints, listHandLeftState, listHandRightState, shouldTrackingBodyIndex);

                    // 2D points are refreshed unless a base color-to-depth table exists while the
                    // current one is still null.
                    if (File_Mapping.colorToDepthMappingArray_Base_play1 == null || File_Mapping.colorToDepthMappingArray_play1 != null)
                    {
                        _2D_CoordinatePoints_Play1.Refresh_Values(frameDepth.data, File_Mapping.colorToDepthMappingArray_play1, File_Mapping.depthFrameToCameraSpaceTable1_play1, File_Mapping.refresh_frame_play);
                    }

                    // Loading indicator: hidden when the frame's table is loaded or no table is
                    // open; shown for a frame not yet loaded only while paused or for a photo, and
                    // otherwise left as it was.
                    if (File_Mapping.Check_ColorToDepthTableOpened(1))
                    {
                        if (File_Mapping.Check_ColorToDepthTableCharged(workSpace_playerControl1.NumFrame, 1))
                        {
                            workSpace_playerControl1.Change_ImgLoaging_Visibility(Visibility.Hidden);
                        }
                        else
                        {
                            if ((workSpace_playerControl1.pause == true) || (typeOfRecordedFile_play1 == TypeOfRecordedFile.PHOTO))
                            {
                                workSpace_playerControl1.Change_ImgLoaging_Visibility(Visibility.Visible);
                            }
                        }
                    }
                    else
                    {
                        workSpace_playerControl1.Change_ImgLoaging_Visibility(Visibility.Hidden);
                    }

                    // Player-1 point clouds need an open color-to-depth table or an active Kinect,
                    // plus player 1's depth file; otherwise both are null.
                    if ((File_Mapping.Check_ColorToDepthTableOpened(1)) || (MainWindow.MyKinectDrive.Active()))
                    {
                        if (BodyFile.Check_DepthFile_Opened(1))
                        {
                            // Screen 1 gets a player-1 cloud when its 3D view fuses Play2 with
                            // depth while screen 2 plays and player 2 drives both screens.
                            if (((WorkSpace_3DView)workSpace_view1_3D).Fusion_Play2 && (((WorkSpace_3DView)workSpace_view1_3D).Depth3D_Play2 != 0) && (workSpace_view1 != null) && state_view2 == State.PLAY && LinkModo && numLinkModo == 2)
                            {
                                PointCloud.UpdateInfo(1, 1, ((WorkSpace_3DView)workSpace_view1_3D).Depth3D_Play2, numBody, shouldTrackingBodyIndex, listOfjoints, frameDepth, colorCamera);
                            }
                            else
                            {
                                PointCloud.pointCloud_screen1_Play1 = null;
                            }

                            // Screen 2 gets one when its 3D view fuses Play2 while screen 2 plays
                            // and is not driven by player 1, or fuses Live while link mode is off;
                            // the depth setting is Play2's while screen 2 plays and Live's
                            // otherwise.
                            if ((((WorkSpace_3DView)workSpace_view2_3D).Fusion_Play2 && (((WorkSpace_3DView)workSpace_view2_3D).Depth3D_Play2 != 0) && (workSpace_view2 != null) && (state_view2 == State.PLAY)
                                     && (!LinkModo || numLinkModo != 1))
                             || (((WorkSpace_3DView)workSpace_view2_3D).Fusion_Live && (((WorkSpace_3DView)workSpace_view2_3D).Depth3D_Live != 0) && (!LinkModo)))
                            {
                                if (state_view2 == State.PLAY)
                                {
                                    PointCloud.UpdateInfo(2, 1, ((WorkSpace_3DView)workSpace_view2_3D).Depth3D_Play2, numBody, shouldTrackingBodyIndex, listOfjoints, frameDepth, colorCamera);
                                }
                                else
                                {
                                    PointCloud.UpdateInfo(2, 1, ((WorkSpace_3DView)workSpace_view2_3D).Depth3D_Live, numBody, shouldTrackingBodyIndex, listOfjoints, frameDepth, colorCamera);
                                }
                            }
                            else
                            {
                                PointCloud.pointCloud_screen2_Play1 = null;
                            }
                        }
                        else
                        {
                            PointCloud.pointCloud_screen1_Play1 = null;
                            PointCloud.pointCloud_screen2_Play1 = null;
                        }
                    }
                    else
                    {
                        PointCloud.pointCloud_screen1_Play1 = null;
                        PointCloud.pointCloud_screen2_Play1 = null;
                    }

                    try
                    {
                        // PLY menus for player 1: when a 3D view showing player 1 has a non-zero
                        // Play1 depth, menu 1 shows the export item if screen 1 shows player 1,
                        // while menu 2 collapses it if screen 2 does; otherwise both collapse it
                        // for screens showing player 1.
                        if ((((workSpace_view1.GetType() == typeof(WorkSpace_3DView)) && (workSpace_view1.Get_NumPlayer() == 1) && (((WorkSpace_3DView)workSpace_view1).Depth3D_Play1 != 0)) ||
                             ((workSpace_view2.GetType() == typeof(WorkSpace_3DView)) && (workSpace_view2.Get_NumPlayer() == 1) && (((WorkSpace_3DView)workSpace_view2).Depth3D_Play1 != 0)))
                            )
                        {
                            if ((workSpace_view1.Get_NumPlayer() == 1))
                            {
                                if (workSpace_View_Menu1.menuFile_PLYCreate.Visibility != System.Windows.Visibility.Visible)
                                {
                                    workSpace_View_Menu1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        workSpace_View_Menu1.menuFile_PLYCreate.Header = System.Windows.Application.Current.TryFindResource("MenuFile_PLYExport").ToString();
                                        workSpace_View_Menu1.menuFile_PLYCreate_Image.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(DRABEVEL.Properties.Resources.PLY.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                                        workSpace_View_Menu1.menuFile_PLYCreate.Visibility = Visibility.Visible;
                                    }));
                                }
                            }
                            if ((workSpace_view2.Get_NumPlayer() == 1))
                            {
                                if (workSpace_View_Menu2.menuFile_PLYCreate.Visibility != System.Windows.Visibility.Collapsed)
                                {
                                    workSpace_View_Menu2.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        workSpace_View_Menu2.menuFile_PLYCreate.Visibility = System.Windows.Visibility.Collapsed;
                                    }));
                                }
                            }
                        }
                        else
                        {
                            if ((workSpace_view1.Get_NumPlayer() == 1))
                            {
                                if (workSpace_View_Menu1.menuFile_PLYCreate.Visibility != System.Windows.Visibility.Collapsed)
                                {
                                    workSpace_View_Menu1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                     {
                                         workSpace_View_Menu1.menuFile_PLYCreate.Visibility = System.Windows.Visibility.Collapsed;
                                     }));
                                }
                            }
                            if ((workSpace_view2.Get_NumPlayer() == 1))
                            {
                                if (workSpace_View_Menu2.menuFile_PLYCreate.Visibility != System.Windows.Visibility.Collapsed)
                                {
                                    workSpace_View_Menu2.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        workSpace_View_Menu2.menuFile_PLYCreate.Visibility = System.Windows.Visibility.Collapsed;
                                    }));
                                }
                            }
                        }
                    }
                    catch (Exception tt)
                    {
                        LogOut.WriteLine(tt.Message + Environment.NewLine + tt.StackTrace, LogOut.LogLevel.Debug);
                    }

                    // Freezing the image makes it usable from the UI threads that paint it.
                    if (colorCamera != null)
                    {
                        colorCamera.Freeze();
                    }

                    if (workSpace_view1 != null)
                    {
                        if (state_view1 == State.PLAY)
                        {
                            // Screen 1 paints player 1 unless player 2 drives it through link
                            // mode; record control 1 is hidden, and the 3D view uses shared values
                            // only while linked.
                            if (!LinkModo || (LinkModo && numLinkModo != 2))
                            {
                                if (workSpace_RecordControl1 != null)
                                {
                                    framePlayerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        workSpace_RecordControl1.Visibility = Visibility.Hidden;
                                    }));
                                }

                                if (workSpace_view1_3D != null)
                                {
                                    if (LinkModo)
                                    {
                                        ((WorkSpace_3DView)workSpace_view1_3D).Universal = true;
                                    }
                                    else
                                    {
                                        ((WorkSpace_3DView)workSpace_view1_3D).Universal = false;
                                    }
                                }

                                workSpace_view1.Change_FileName(playFileName1);
                                workSpace_view1.Change_FileComment(playFileComment1);
                                workSpace_view1.Change_MicPlayIsVisible(flagAudioComment_Play1);
                                workSpace_view1.Change_NumPlayer(1);
                                workSpace_view1.Change_ActiveBodyID(shouldTrackingBodyIndex, MainWindow.maxNumBody1, (BodyIDSelect_ContextMenu.SelectType)MainWindow.ActiveBody1);
                                // Player frames are painted without depth or IR images;
                                // colorImgOut1 and colorImgOut2 stay null.
                                workSpace_view1.Paint(MainWindow.MyKinectDrive.Kinect_CoordinateMapper, numBody, 0, colorCamera, colorImgOut1, colorImgOut2,
                                                          floorClipPlane, listOfjoints, null,
                                                          listHandLeftState, listHandRightState, listJointOrientations, marker_detected, frameDepth, _2D_CoordinatePoints_Play1);
                            }
                        }
                    }

                    if (workSpace_view2 != null)
                    {
                        // Screen 2 mirrors player 1 only while linked with player 1 driving;
                        // record control 2 is then hidden.
                        if (state_view1 == State.PLAY && LinkModo && numLinkModo == 1)
                        {
                            if (workSpace_RecordControl2 != null)
                            {
                                framePlayerControl2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    workSpace_RecordControl2.Visibility = Visibility.Hidden;
                                }));
                            }
                            if (workSpace_view2_3D != null)
                            {
                                ((WorkSpace_3DView)workSpace_view2_3D).Universal = true;
                            }

                            workSpace_view2.Change_FileName(playFileName1);
                            workSpace_view2.Change_FileComment(playFileComment1);
                            workSpace_view2.Change_MicPlayIsVisible(flagAudioComment_Play1);
                            workSpace_view2.Change_NumPlayer(1);
                            workSpace_view2.Change_ActiveBodyID(shouldTrackingBodyIndex, MainWindow.maxNumBody1, (BodyIDSelect_ContextMenu.SelectType)MainWindow.ActiveBody1);
                            workSpace_view2.Paint(MainWindow.MyKinectDrive.Kinect_CoordinateMapper, numBody, 0, colorCamera, colorImgOut1, colorImgOut2,
                                                      floorClipPlane, listOfjoints, null,
                                                      listHandLeftState, listHandRightState, listJointOrientations, marker_detected, frameDepth, _2D_CoordinatePoints_Play1);
                        }
                    }
                }
                catch (Exception dd)
                {
                    LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }

        /// <summary>
        /// Handles one frame from player 2 under playVideoLock, the mirror of playFrame for source
        /// 2: screen 2 is painted when it plays player 2 unlinked or as link driver, and screen 1
        /// while linked with player 2 driving.
        /// </summary>
        private void playFrame2(ushort numBody, ImageSource colorCamera, KinectDrive.FrameDepth frameDepth,
                                KinectDrive.FrameIr frameIr,
                                Vector4 floorClipPlane,
                                List<IReadOnlyDictionary<JointType, Joint>> listOfjoints,
                                List<HandState> listHandLeftState, List<HandState> listHandRightState,
                                List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations, HpgHough marker_detected)
        {
            lock (playVideoLock)
            {
                try
                {
                    File_Mapping.floorClipPlane_play2 = floorClipPlane;
                    File_Mapping.myFrameDepth_play2 = frameDepth;

                    ImageSource colorImgOut1 = null;
                    ImageSource colorImgOut2 = null;

                    MainWindow.maxNumBody2 = numBody;
                    if (numBody == 0)
                    {
                        if (MainWindow.ActiveBody2 >= 0)
                        {
                            MainWindow.ActiveBody2 = -3;
                        }
                    }

                    // As for player 1, a selection at or past the body count becomes -3.
                    if (MainWindow.ActiveBody2 >= MainWindow.maxNumBody2)
                    {
                        MainWindow.ActiveBody2 = -3;
                    }

                    short shouldTrackingBodyIndex = 0;

                    // Source index 2 for player 2.
                    shouldTrackingBodyIndex = KinectDrive.CalculateBodyID(2, listOfjoints);

                    if (MainWindow.Fusion_Modo)
                    {
                        OpenTK_Body.Change_3DJointValues(2, floorClipPlane, listOfjoints,
                                                    listHandLeftState, listHandRightState, shouldTrackingBodyIndex, marker_detected);
                    }

                    // Player-2 marker values follow the same rule as player 1's.
                    if (((WorkSpace_3DView)workSpace_view2_3D).MarkerFlag_play2 || ((WorkSpace_3DView)workSpace_view1_3D).MarkerFlag_play2 || MainWindow.Fusion_Modo ||
                        (MeasureHelper.measureControlPlay2 != null && MeasureHelper.measureControlPlay2.MeasureType == MeasureControlType.MARKER))
                    {
                        OpenTK_Body.Charge_NewMarkerValues(2, floorClipPlane, marker_detected);
                    }


                    OpenTK_Body.Charge_NewJointsValues(2, floorClipPlane, listOfjoints, listHandLeftState, listHandRightState, shouldTrackingBodyIndex);

                    // Same refresh rule as for player 1.
                    if (File_Mapping.colorToDepthMappingArray_Base_play2 == null || File_Mapping.colorToDepthMappingArray_play2 != null)
                    {
                        _2D_CoordinatePoints_Play2.Refresh_Values(frameDepth.data, File_Mapping.colorToDepthMappingArray_play2, File_Mapping.depthFrameToCameraSpaceTable1_play2, File_Mapping.refresh_frame_play2);
                    }

                    // Same loading indicator rules, for player 2.
                    if (File_Mapping.Check_ColorToDepthTableOpened(2))
                    {
                        if (File_Mapping.Check_ColorToDepthTableCharged(workSpace_playerControl2.NumFrame, 2))
                        {
                            workSpace_playerControl2.Change_ImgLoaging_Visibility(Visibility.Hidden);
                        }
                        else
                        {
                            if ((workSpace_playerControl2.pause == true) || (typeOfRecordedFile_play2 == TypeOfRecordedFile.PHOTO))
                            {
                                workSpace_playerControl2.Change_ImgLoaging_Visibility(Visibility.Visible);
                            }
                        }
                    }
                    else
                    {
                        workSpace_playerControl2.Change_ImgLoaging_Visibility(Visibility.Hidden);
                    }

                    // Player-2 clouds need an open table or an active Kinect, plus player 2's
                    // depth file.
                    if ((File_Mapping.Check_ColorToDepthTableOpened(2)) || (MainWindow.MyKinectDrive.Active()))
                    {
                        if (BodyFile.Check_DepthFile_Opened(2))
                        {
                            // Screen 1 gets a player-2 cloud when its 3D view fuses Play1 while
                            // screen 1 plays and is not driven by player 2, or fuses Live while
                            // link mode is off; screen 2 gets one when its 3D view fuses Play1
                            // while player 1 drives both screens.
                            if ((((WorkSpace_3DView)workSpace_view1_3D).Fusion_Play1 && ((WorkSpace_3DView)workSpace_view1_3D).Depth3D_Play1 != 0 && workSpace_view1 != null && state_view1 == State.PLAY && (!LinkModo || numLinkModo != 2))
                                || (((WorkSpace_3DView)workSpace_view1_3D).Fusion_Live && (((WorkSpace_3DView)workSpace_view1_3D).Depth3D_Live != 0) && (!LinkModo)))
                            {
                                if (state_view1 == State.PLAY)
                                {
                                    PointCloud.UpdateInfo(1, 2, ((WorkSpace_3DView)workSpace_view1_3D).Depth3D_Play1, numBody, shouldTrackingBodyIndex, listOfjoints, frameDepth, colorCamera);
                                }
                                else
                                {
                                    PointCloud.UpdateInfo(1, 2, ((WorkSpace_3DView)workSpace_view1_3D).Depth3D_Live, numBody, shouldTrackingBodyIndex, listOfjoints, frameDepth, colorCamera);
                                }
                            }
                            else
                            {
                                PointCloud.pointCloud_screen1_Play2 = null;
                            }

                            if (((WorkSpace_3DView)workSpace_view2_3D).Fusion_Play1 && ((WorkSpace_3DView)workSpace_view2_3D).Depth3D_Play1 != 0 && workSpace_view2 != null
                                    && state_view1 == State.PLAY && LinkModo && numLinkModo == 1)
                            {
                                PointCloud.UpdateInfo(2, 2, ((WorkSpace_3DView)workSpace_view2_3D).Depth3D_Play1, numBody, shouldTrackingBodyIndex, listOfjoints, frameDepth, colorCamera);
                            }
                            else
                            {
                                PointCloud.pointCloud_screen2_Play2 = null;
                            }
                        }
                        else
                        {
                            PointCloud.pointCloud_screen1_Play2 = null;
                            PointCloud.pointCloud_screen2_Play2 = null;
                        }
                    }
                    else
                    {
                        PointCloud.pointCloud_screen1_Play2 = null;
                        PointCloud.pointCloud_screen2_Play2 = null;
                    }

                    MainWindow.maxNumBody2 = numBody;
                    try
                    {
                        // PLY menus for player 2: when a 3D view showing player 2 has a non-zero
                        // Play2 depth, menu 2 shows the export item if screen 2 shows player 2 and
                        // menu 1 collapses it if screen 1 does; otherwise both collapse it.
                        if ((((workSpace_view1.GetType() == typeof(WorkSpace_3DView)) && (workSpace_view1.Get_NumPlayer() == 2) && (((WorkSpace_3DView)workSpace_view1).Depth3D_Play2 != 0)) ||
                             ((workSpace_view2.GetType() == typeof(WorkSpace_3DView)) && (workSpace_view2.Get_NumPlayer() == 2) && (((WorkSpace_3DView)workSpace_view2).Depth3D_Play2 != 0)))
                            )
                        {
                            if ((workSpace_view1.Get_NumPlayer() == 2))
                            {
                                if (workSpace_View_Menu1.menuFile_PLYCreate.Visibility != System.Windows.Visibility.Collapsed)
                                {
                                    workSpace_View_Menu1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        workSpace_View_Menu1.menuFile_PLYCreate.Visibility = System.Windows.Visibility.Collapsed;
                                    }));
                                }
                            }
                            if ((workSpace_view2.Get_NumPlayer() == 2))
                            {
                                if (workSpace_View_Menu2.menuFile_PLYCreate.Visibility != System.Windows.Visibility.Visible)
                                {
                                    workSpace_View_Menu2.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        workSpace_View_Menu2.menuFile_PLYCreate.Header = System.Windows.Application.Current.TryFindResource("MenuFile_PLYExport").ToString();
                                        workSpace_View_Menu2.menuFile_PLYCreate_Image.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(DRABEVEL.Properties.Resources.PLY.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                                        workSpace_View_Menu2.menuFile_PLYCreate.Visibility = Visibility.Visible;
                                    }));
                                }
                            }
                        }
                        else
                        {
                            if ((workSpace_view1.Get_NumPlayer() == 2))
                            {
                                if (workSpace_View_Menu1.menuFile_PLYCreate.Visibility != System.Windows.Visibility.Collapsed)
                                {
                                    workSpace_View_Menu1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        workSpace_View_Menu1.menuFile_PLYCreate.Visibility = System.Windows.Visibility.Collapsed;
                                    }));
                                }
                            }
                            if ((workSpace_view2.Get_NumPlayer() == 2))
                            {
                                if (workSpace_View_Menu2.menuFile_PLYCreate.Visibility != System.Windows.Visibility.Collapsed)
                                {
                                    workSpace_View_Menu2.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        workSpace_View_Menu2.menuFile_PLYCreate.Visibility = System.Windows.Visibility.Collapsed;
                                    }));
                                }
                            }
                        }
                    }
                    catch (Exception tt)
                    {
                        LogOut.WriteLine(tt.Message + Environment.NewLine + tt.StackTrace, LogOut.LogLevel.Debug);
                    }

                    if (colorCamera != null)
                    {
                        colorCamera.Freeze();
                    }

                    if (workSpace_view1 != null)
                    {
                        // Screen 1 mirrors player 2 only while linked with player 2 driving;
                        // record control 1 is then hidden.
                        if (state_view2 == State.PLAY && LinkModo && numLinkModo == 2)
                        {
                            if (workSpace_RecordControl1 != null)
                            {
                                framePlayerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    workSpace_RecordControl1.Visibility = Visibility.Hidden;
                                }));
                            }

                            if (workSpace_view1_3D != null)
                            {
                                ((WorkSpace_3DView)workSpace_view1_3D).Universal = true;
                            }
                            workSpace_view1.Change_FileName(playFileName2);
                            workSpace_view1.Change_FileComment(playFileComment2);
                            workSpace_view1.Change_MicPlayIsVisible(flagAudioComment_Play2);
                            workSpace_view1.Change_NumPlayer(2);
                            workSpace_view1.Change_ActiveBodyID(shouldTrackingBodyIndex, MainWindow.maxNumBody2, (BodyIDSelect_ContextMenu.SelectType)MainWindow.ActiveBody2);
                            workSpace_view1.Paint(MainWindow.MyKinectDrive.Kinect_CoordinateMapper, numBody, 0, colorCamera, colorImgOut1, colorImgOut2,
                                                      floorClipPlane, listOfjoints, null,
                                                      listHandLeftState, listHandRightState, listJointOrientations, marker_detected, frameDepth, _2D_CoordinatePoints_Play2);
                        }
                    }

                    if (workSpace_view2 != null)
                    {
                        if (state_view2 == State.PLAY)
                        {
                            // Screen 2 paints player 2 unless player 1 drives it through link
                            // mode.
                            if (!LinkModo || numLinkModo != 1)
                            {
                                if (workSpace_RecordControl2 != null)
                                {
                                    framePlayerControl2.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        workSpace_RecordControl2.Visibility = Visibility.Hidden;
                                    }));
                                }

                                if (workSpace_view2_3D != null)
                                {
                                    if (LinkModo)
                                    {
                                        ((WorkSpace_3DView)workSpace_view2_3D).Universal = true;
                                    }
                                    else
                                    {
                                        ((WorkSpace_3DView)workSpace_view2_3D).Universal = false;
                                    }
                                }

                                workSpace_view2.Change_FileName(playFileName2);
                                workSpace_view2.Change_FileComment(playFileComment2);
                                workSpace_view2.Change_MicPlayIsVisible(flagAudioComment_Play2);
                                workSpace_view2.Change_NumPlayer(2);
                                workSpace_view2.Change_ActiveBodyID(shouldTrackingBodyIndex, MainWindow.maxNumBody2, (BodyIDSelect_ContextMenu.SelectType)MainWindow.ActiveBody2);
                                workSpace_view2.Paint(MainWindow.MyKinectDrive.Kinect_CoordinateMapper, numBody, 0, colorCamera, colorImgOut1, colorImgOut2,
                                                          floorClipPlane, listOfjoints, null,
                                                          listHandLeftState, listHandRightState, listJointOrientations, marker_detected, frameDepth, _2D_CoordinatePoints_Play2);
                            }
                        }
                    }
                }
                catch (Exception dd)
                {
                    LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }


        /// <summary>
        /// Asks the 3D view of screen 1 or 2 to jump frame tracking; any other number does nothing.
        /// </summary>
        public static void JumpFrameTraking(byte numPlayerControl)
        {
            if (numPlayerControl == 1)
            {
                if (workSpace_view1_3D != null)
                {
                    ((WorkSpace_3DView)workSpace_view1_3D).JumpFrameTraking();
                }
            }
            else if (numPlayerControl == 2)
            {
                if (workSpace_view2_3D != null)
                {
                    ((WorkSpace_3DView)workSpace_view2_3D).JumpFrameTraking();
                }
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            string dir = HpgSettings.m_HpgAppDataFolder + "\\" + "JalraLor" + "\\" + "AKIRA_Release";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            ToolBarStateSave.SaveLive(dir);

            workSpace_view1.ToolPanel_Hide();
            workSpace_view2.ToolPanel_Hide();

            SubScreen_Helper.IsSendScreen1 = false;
            SubScreen_Helper.IsSendScreen2 = false;

            try
            {
                if (commentPullDawn != null)
                {
                    commentPullDawn.Close();
                }
            }
            catch (Exception dd)
            {
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
            }

            try
            {
                if (CourseResultHelper.MODO_COURSE_RESULT)
                {
                    CourseResultHelper.Close_CourseResult();
                }
            }
            catch (Exception dd)
            {
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
            }

            try
            {
                // A recording still running when the page unloads is closed, and the live comment
                // is written without a prompt. A NO_BODY result unhooks the events and stops the
                // timer, then returns before playback stops.
                if (state_view1 == State.RECORDING || state_view2 == State.RECORDING)
                {
                    MainWindow.MyKinectDrive.RecordState = false;
                    BodyFile.Close_RecordFile_Result result = BodyFile.Close_RecordFile_Result.OK;
                    MainWindow.myMainWindows.Dispatcher.Invoke(new Action(() =>
                    {
                        result = BodyFile.Close_RecordFile();
                    }));

                    if (result == BodyFile.Close_RecordFile_Result.NO_BODY)
                    {
                        DRABEVEL.Lib.QR_Reader_Helper.Send_QRreadedTextEvent -= QR_Reader_Helper_Send_QRreadedTextEvent;
                        KinectDrive.SendKinectFrameEvent -= kinectDrive_SendKinectFrameEvent;
                        MainWindow.MyKinectDrive.Send_SnapshootEnd_Event -= MyKinectDrive_Send_SnapshootEnd_Event;
                        if (subDisplay_Timer != null)
                        {
                            subDisplay_Timer.Tick -= new EventHandler(SubDisplay_Timer_Tick);
                            subDisplay_Timer.Stop();
                        }
                        return;
                    }

                    if (result == BodyFile.Close_RecordFile_Result.OK)
                    {
                        TextWriter tWriterComment = new StreamWriter(Path.Combine(BodyFile.Record_PathFolder, "Comment.txt"));
                        tWriterComment.WriteLine(liveComment);
                        tWriterComment.Close();
                    }

                    state_view1 = State.LIVE;
                    state_view2 = State.LIVE;
                    liveComment = "";

                    if (MainWindow.MyKinectDrive.Snapshoot_MultiPhoto)
                    {
                        MainWindow.MyKinectDrive.Snapshoot_MultiPhoto = false;
                    }
                }
            }
            catch (Exception dd)
            {
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
            }

            try
            {
                if (state_view1 == State.PLAY || state_view2 == State.PLAY)
                {
                    if (workSpace_playerControl1 != null)
                    {
                        workSpace_playerControl1.StopPlay();
                    }
                    if (workSpace_playerControl2 != null)
                    {
                        workSpace_playerControl2.StopPlay();
                    }
                }
            }
            catch (Exception dd)
            {
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
            }

            try
            {
                DRABEVEL.Lib.QR_Reader_Helper.Send_QRreadedTextEvent -= QR_Reader_Helper_Send_QRreadedTextEvent;
                if (MainWindow.MyKinectDrive != null)
                {
                    KinectDrive.SendKinectFrameEvent -= kinectDrive_SendKinectFrameEvent;
                    MainWindow.MyKinectDrive.Send_SnapshootEnd_Event -= MyKinectDrive_Send_SnapshootEnd_Event;
                }
            }
            catch (Exception dd)
            {
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
            }
            System.Threading.Thread.Sleep(500);
            workSpace_view1_color = null;
            workSpace_view2_color = null;
            workSpace_view1_3D = null;
            workSpace_view2_3D = null;
            workSpace_view1 = null;
            workSpace_view2 = null;
            workSpace_Guide = null;
            workSpace_playerControl1 = null;
            workSpace_playerControl2 = null;
            workSpace_View_Menu1 = null;
            workSpace_View_Menu2 = null;

            if (subDisplay_Timer != null)
            {
                subDisplay_Timer.Tick -= new EventHandler(SubDisplay_Timer_Tick);
                subDisplay_Timer.Stop();
            }

            workSpace_TrainingPlayer = null;

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
        
        public static void Check_MeasureControlShow()
        {
            if (NotShow_ToolPanel && !CourseExecuteHelper.courseExecuteActive)
            {
                MeasureHelper.Hide_MeasureControl(0);
                MeasureHelper.Hide_MeasureControl(1);
                MeasureHelper.Hide_MeasureControl(2);
                return;
            }

            if (linkModo || trainingMode)
            {
                if ((trainingMode && state_view2 != State.PLAY) ||
                    ((state_view1 != State.PLAY && state_view2 != State.PLAY)))
                {
                    MeasureHelper.Center_MeasureControl(0);
                    MeasureHelper.Show_MeasureControl(0);
                    MeasureHelper.Hide_MeasureControl(1);
                    MeasureHelper.Hide_MeasureControl(2);
                }
                else if (!trainingMode && (state_view1 == State.PLAY && numLinkModo == 1))
                {
                    MeasureHelper.Center_MeasureControl(1);
                    MeasureHelper.Hide_MeasureControl(0);
                    MeasureHelper.Show_MeasureControl(1);
                    MeasureHelper.Hide_MeasureControl(2);
                }
                else if (state_view2 == State.PLAY && numLinkModo == 2)
                {
                    MeasureHelper.Center_MeasureControl(2);
                    MeasureHelper.Hide_MeasureControl(0);
                    MeasureHelper.Hide_MeasureControl(1);
                    MeasureHelper.Show_MeasureControl(2);
                }
            }
            else
            {
                double heigthView = 225 * myWorkSpace.ActualHeight / 1080;
                double leftLimite = 22 * myWorkSpace.ActualWidth / 1920;
                double rightLimite = myWorkSpace.ActualWidth - 25 * myWorkSpace.ActualWidth / 1920;
                if (state_view1 == State.PLAY && state_view2 != State.PLAY)
                {
                    MeasureHelper.SideLeft_MeasureControl(1, heigthView, leftLimite);
                    MeasureHelper.SideRight_MeasureControl(0, heigthView, rightLimite);
                    MeasureHelper.Show_MeasureControl(0);
                    MeasureHelper.Show_MeasureControl(1);
                    MeasureHelper.Hide_MeasureControl(2);
                }
                else if (state_view2 == State.PLAY && state_view1 != State.PLAY)
                {
                    MeasureHelper.SideLeft_MeasureControl(0, heigthView, leftLimite);
                    MeasureHelper.SideRight_MeasureControl(2, heigthView, rightLimite);
                    MeasureHelper.Show_MeasureControl(0);
                    MeasureHelper.Hide_MeasureControl(1);
                    MeasureHelper.Show_MeasureControl(2);
                }
                else
                {
                    MeasureHelper.SideLeft_MeasureControl(1, heigthView, leftLimite);
                    MeasureHelper.SideRight_MeasureControl(2, heigthView, rightLimite);
                    MeasureHelper.Hide_MeasureControl(0);
                    MeasureHelper.Show_MeasureControl(1);
                    MeasureHelper.Show_MeasureControl(2);
                }
            }
        }

        private void SendFrameToSubDisplay(byte numScreen)
        {
            try
            {
                if (numScreen == 1)
                {
                    if (trainingMode && !trainingWithOutVideo)
                    {
                        if (workSpace_TrainingPlayer != null)
                        {
                            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                image_SubScreen1 = workSpace_TrainingPlayer.getScreenShot(true);
                            }));
                            if (image_SubScreen1 != null)
                            {
                                SubScreen_Helper.SendImageToSubdisplay(numScreen, image_SubScreen1, playFileName1);
                            }
                        }
                    }
                    else
                    {
                        FlagGetImage_SubScreen1 = true;
                        if (image_SubScreen1 != null)
                        {
                            if (state_view2 == State.PLAY && LinkModo && numLinkModo == 2)
                            {
                                SubScreen_Helper.SendImageToSubdisplay(numScreen, image_SubScreen1, playFileName2);
                            }
                            else
                            {
                                if (state_view1 == State.PLAY)
                                {
                                    SubScreen_Helper.SendImageToSubdisplay(numScreen, image_SubScreen1, playFileName1);
                                }
                                else
                                {
                                    SubScreen_Helper.SendImageToSubdisplay(numScreen, image_SubScreen1, "LIVE");
                                }
                            }
                        }
                    }
                }
                else if (numScreen == 2)
                {
                    FlagGetImage_SubScreen2 = true;
                    if (image_SubScreen2 != null)
                    {
                        if (state_view1 == State.PLAY && LinkModo && numLinkModo == 1)
                        {
                            SubScreen_Helper.SendImageToSubdisplay(numScreen, image_SubScreen2, playFileName1);
                        }
                        else
                        {
                            if (state_view2 == State.PLAY)
                            {
                                SubScreen_Helper.SendImageToSubdisplay(numScreen, image_SubScreen2, playFileName2);
                            }
                            else
                            {
                                SubScreen_Helper.SendImageToSubdisplay(numScreen, image_SubScreen2, "LIVE");
                            }
                        }
                    }
                }
            }
            catch(Exception dd)
            {
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace , LogOut.LogLevel.Debug);
            }
        }

        public static _2D_CoordinatePoints GetCopyOf_2DCoordinatePoints(int numPlayer)
        {
            try
            {
                if (numPlayer == 1)
                {
                    return _2D_CoordinatePoints_Play1.GetCopyForCsvOut();
                }
                else if (numPlayer == 2)
                {
                    return _2D_CoordinatePoints_Play2.GetCopyForCsvOut();
                }
                return null;
            }
            catch (Exception dd)
            {
                LogOut.WriteLine(dd.Message + Environment.NewLine + dd.StackTrace, LogOut.LogLevel.Debug);
                return null;
            }
        }
    }
}
