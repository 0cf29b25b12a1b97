/*
 * Sets up the ADL outcome evaluation course report window. The constructor lists the course
 * folder's subfolders and reads the recorded course version, which fixes the folder position of
 * each exercise. It then loads the optional Comment.txt and records the current screen layout
 * before the XAML is built. The fields hold per-exercise results (times, stride lengths, speeds,
 * scores, evaluation texts and images) and one score-level table per exercise, each with a Charged
 * flag that starts false. Closing saves the entered values, clears the tool-panel suppression set
 * in the constructor and restores the saved screen types and 3D angles, while a separate timer
 * closes the score popup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using DRABEVEL.Lib;

namespace DRABEVEL.CourseResult.CourseResult_ADLアウトカム評価コース
{
    /// <summary>
    /// CourseResult_ADLアウトカム評価コース.xaml の相互作用ロジック（コンストラクタとフィールド）
    /// </summary>
    public partial class CourseResult_ADLアウトカム評価コース : Window
    {
        /// <summary>
        /// Course version from RecordedCourseInfo.xml, or 1 when that file cannot be read. Only the
        /// constructor sets it, and it chooses the exercise folder positions below.
        /// </summary>
        private byte version;
        private string folderCoursePath;
        /// <summary>
        /// Subdirectories of the course folder, as Directory.GetDirectories returns them, listed
        /// once in the constructor; the exerciseNumber_* values are positions among these folders.
        /// </summary>
        private string[] folderCoursePath_Content;
        private string courseFolderPath = null;
        /// <summary>
        /// Text of Comment.txt in the course folder; it stays empty when that file is missing or
        /// unreadable.
        /// </summary>
        private string fileComment = "";
        private string courseComentInfo = "";

        //種目フォルダの番号
        private byte exerciseNumber_Walk_Normal, exerciseNumber_Walk_Quick, exerciseNumber_TUG_1, exerciseNumber_TUG_2;
        private byte exerciseNumber_OneLeg_Right_1, exerciseNumber_OneLeg_Right_2, exerciseNumber_OneLeg_Left_1, exerciseNumber_OneLeg_Left_2;

        private WaitDialog waitDialog;
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        private bool controlTime_ForceFinish = false;
        private DispatcherTimer dispatcherTimer_scoreInfoWindow = new DispatcherTimer();
        /// <summary>
        /// Score popup that is currently open, or null when none is shown.
        /// </summary>
        private CourseResult_ADLアウトカム評価_ScoreInfoWindow scoreInfoWindow = null;

        //起動前の画面状態
        private WorkSpace.ScreenType originalScreenType, originalScreenType2;
        /// <summary>
        /// 3D rotation angles of screens 1 and 2 as read in SaveOriginalScreenState; they stay 0
        /// for a screen that had no 3D view.
        /// </summary>
        private ushort originalAngleX, originalAngleY, originalAngleX2, originalAngleY2;
        private System.Drawing.Color boneColor_Live_OriginalValue, boneColor_Play1_OriginalValue, boneColor_Play2_OriginalValue;

        private string sex_val = "";
        private bool firstLoad = true;
        private string scoreWalking_path = null;

        //歩行（通常・急ぎ足）
        private string time_Walk1, averageLeft_StrideLength_Walk1, averageRight_StrideLength_Walk1, average_Speed_Walk1, score_Walk1, textEval_walk1;
        private string time_Walk2, averageLeft_StrideLength_Walk2, averageRight_StrideLength_Walk2, average_Speed_Walk2, score_Walk2, textEval_walk2;
        private List<long> frameList_Walk1, frameList_Walk2;
        private ImageSource imageSource_Color1_Walk1, imageSource_Color2_Walk1, imageSource_3D1_Walk1, imageSource_3D2_Walk1;
        private ImageSource imageSource_Color1_Walk2, imageSource_Color2_Walk2, imageSource_3D1_Walk2, imageSource_3D2_Walk2;

        //TUG
        private string time_TUG1, averageLeft_StrideLength_TUG1, averageRight_StrideLength_TUG1, average_Speed_TUG1, score_TUG1, textEval_TUG1;
        private string time_TUG2, averageLeft_StrideLength_TUG2, averageRight_StrideLength_TUG2, average_Speed_TUG2, score_TUG2, textEval_TUG2;
        private ImageSource imageSource_Top_TUG1, imageSource_Lateral_TUG1, imageSource_Top_TUG2, imageSource_Lateral_TUG2;

        //片脚立位
        private string time_OneLegLeft_1, spineMaxR_OneLegLeft_1, spineMaxL_OneLegLeft_1, score_OneLegLeft_1, textEval_OneLegLeft_1;
        private string time_OneLegLeft_2, spineMaxR_OneLegLeft_2, spineMaxL_OneLegLeft_2, score_OneLegLeft_2, textEval_OneLegLeft_2;
        private string time_OneLegRight_1, spineMaxR_OneLegRight_1, spineMaxL_OneLegRight_1, score_OneLegRight_1, textEval_OneLegRight_1;
        private string time_OneLegRight_2, spineMaxR_OneLegRight_2, spineMaxL_OneLegRight_2, score_OneLegRight_2, textEval_OneLegRight_2;
        private ImageSource image_OneLegLeft_1, image_OneLegLeft_2, image_OneLegRight_1, image_OneLegRight_2;

        //スコアレベル（ScoreLevels_*.csv：M1～M4/F1～F4 が境界値、M1～M5/F1～F5 が評価文）
        private float scoreLevels_TUG_M1, scoreLevels_TUG_M2, scoreLevels_TUG_M3, scoreLevels_TUG_M4, scoreLevels_TUG_F1, scoreLevels_TUG_F2, scoreLevels_TUG_F3, scoreLevels_TUG_F4;
        private string scoreLevels_TUG_M1_Text, scoreLevels_TUG_M2_Text, scoreLevels_TUG_M3_Text, scoreLevels_TUG_M4_Text, scoreLevels_TUG_M5_Text;
        private string scoreLevels_TUG_F1_Text, scoreLevels_TUG_F2_Text, scoreLevels_TUG_F3_Text, scoreLevels_TUG_F4_Text, scoreLevels_TUG_F5_Text;
        private string scoreLevels_TUG_Header, scoreLevels_TUG_Header_2;
        /// <summary>
        /// Stays false until the TUG score-level table is loaded. The WalkNormal, WalkQuick, OneLeg
        /// and StrongKg tables below use the same layout, each with its own flag.
        /// </summary>
        private bool scoreLevels_TUG_Charged = false;

        private float scoreLevels_WalkNormal_M1, scoreLevels_WalkNormal_M2, scoreLevels_WalkNormal_M3, scoreLevels_WalkNormal_M4, scoreLevels_WalkNormal_F1, scoreLevels_WalkNormal_F2, scoreLevels_WalkNormal_F3, scoreLevels_WalkNormal_F4;
        private string scoreLevels_WalkNormal_M1_Text, scoreLevels_WalkNormal_M2_Text, scoreLevels_WalkNormal_M3_Text, scoreLevels_WalkNormal_M4_Text, scoreLevels_WalkNormal_M5_Text;
        private string scoreLevels_WalkNormal_F1_Text, scoreLevels_WalkNormal_F2_Text, scoreLevels_WalkNormal_F3_Text, scoreLevels_WalkNormal_F4_Text, scoreLevels_WalkNormal_F5_Text;
        private string scoreLevels_WalkNormal_Header, scoreLevels_WalkNormal_Header_2;
        private bool scoreLevels_WalkNormal_Charged = false;

        private float scoreLevels_WalkQuick_M1, scoreLevels_WalkQuick_M2, scoreLevels_WalkQuick_M3, scoreLevels_WalkQuick_M4, scoreLevels_WalkQuick_F1, scoreLevels_WalkQuick_F2, scoreLevels_WalkQuick_F3, scoreLevels_WalkQuick_F4;
        private string scoreLevels_WalkQuick_M1_Text, scoreLevels_WalkQuick_M2_Text, scoreLevels_WalkQuick_M3_Text, scoreLevels_WalkQuick_M4_Text, scoreLevels_WalkQuick_M5_Text;
        private string scoreLevels_WalkQuick_F1_Text, scoreLevels_WalkQuick_F2_Text, scoreLevels_WalkQuick_F3_Text, scoreLevels_WalkQuick_F4_Text, scoreLevels_WalkQuick_F5_Text;
        private string scoreLevels_WalkQuick_Header, scoreLevels_WalkQuick_Header_2;
        private bool scoreLevels_WalkQuick_Charged = false;

        private float scoreLevels_OneLeg_M1, scoreLevels_OneLeg_M2, scoreLevels_OneLeg_M3, scoreLevels_OneLeg_M4, scoreLevels_OneLeg_F1, scoreLevels_OneLeg_F2, scoreLevels_OneLeg_F3, scoreLevels_OneLeg_F4;
        private string scoreLevels_OneLeg_M1_Text, scoreLevels_OneLeg_M2_Text, scoreLevels_OneLeg_M3_Text, scoreLevels_OneLeg_M4_Text, scoreLevels_OneLeg_M5_Text;
        private string scoreLevels_OneLeg_F1_Text, scoreLevels_OneLeg_F2_Text, scoreLevels_OneLeg_F3_Text, scoreLevels_OneLeg_F4_Text, scoreLevels_OneLeg_F5_Text;
        private string scoreLevels_OneLeg_Header, scoreLevels_OneLeg_Header_2;
        private bool scoreLevels_OneLeg_Charged = false;

        private float scoreLevels_StrongKg_M1, scoreLevels_StrongKg_M2, scoreLevels_StrongKg_M3, scoreLevels_StrongKg_M4, scoreLevels_StrongKg_F1, scoreLevels_StrongKg_F2, scoreLevels_StrongKg_F3, scoreLevels_StrongKg_F4;
        private string scoreLevels_StrongKg_M1_Text, scoreLevels_StrongKg_M2_Text, scoreLevels_StrongKg_M3_Text, scoreLevels_StrongKg_M4_Text, scoreLevels_StrongKg_M5_Text;
        private string scoreLevels_StrongKg_F1_Text, scoreLevels_StrongKg_F2_Text, scoreLevels_StrongKg_F3_Text, scoreLevels_StrongKg_F4_Text, scoreLevels_StrongKg_F5_Text;
        private string scoreLevels_StrongKg_Header, scoreLevels_StrongKg_Header_2;
        private bool scoreLevels_StrongKg_Charged = false;

        /// <summary>
        /// コースリザルト：ADLアウトカム評価コース
        /// </summary>
        /// <param name="folderCoursePath">コースフォルダのパス</param>
        public CourseResult_ADLアウトカム評価コース(string folderCoursePath)
        {
            this.folderCoursePath = folderCoursePath;
            // Listed before the version check, so a missing course folder throws here and the
            // window is never built.
            this.folderCoursePath_Content = Directory.GetDirectories(folderCoursePath);

            // The recording's course version decides the order of the exercise folders; records
            // without RecordedCourseInfo.xml were made before versions were written and count as 1.
            // Version 1 records one-leg standing, TUG, then walking; later versions walking, TUG,
            // then one-leg standing (the 6, 2 and 4 folder shifts in the Generate_* methods).
            RecordedCourseInfoXml recordedCourse = new RecordedCourseInfoXml();
            // Read returns false when the info file can't be read, which gives version 1;
            // otherwise the stored version is narrowed to a byte.
            this.version = recordedCourse.Read(folderCoursePath) ? (byte)recordedCourse.InfoXml.Version : (byte)1;
            if (this.version == 1)
            {
                // Version 1 order: right leg twice at 0–1, left leg twice at 2–3, TUG at 4–5, then
                // normal and quick walking at 6–7.
                exerciseNumber_OneLeg_Right_1 = 0; exerciseNumber_OneLeg_Right_2 = 1; exerciseNumber_OneLeg_Left_1 = 2; exerciseNumber_OneLeg_Left_2 = 3;
                exerciseNumber_TUG_1 = 4; exerciseNumber_TUG_2 = 5;
                exerciseNumber_Walk_Normal = 6; exerciseNumber_Walk_Quick = 7;
            }
            else
            {
                // Any version other than 1, including higher ones, uses this order: walking at
                // 0–1, TUG at 2–3, right leg at 4–5, left leg at 6–7.
                exerciseNumber_Walk_Normal = 0; exerciseNumber_Walk_Quick = 1;
                exerciseNumber_TUG_1 = 2; exerciseNumber_TUG_2 = 3;
                exerciseNumber_OneLeg_Right_1 = 4; exerciseNumber_OneLeg_Right_2 = 5; exerciseNumber_OneLeg_Left_1 = 6; exerciseNumber_OneLeg_Left_2 = 7;
            }

            try
            {
                // A missing Comment.txt is expected. The exception is logged only at Debug level,
                // and construction goes on with an empty comment.
                fileComment = File.ReadAllText(Path.Combine(folderCoursePath, "Comment.txt"));
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Debug);
            }

            // Saved before the report drives the views, so BackToOriginalScreenState can put them back.
            SaveOriginalScreenState();

            // Called before InitializeComponent, so it runs before any XAML element of this window
            // exists.
            MainWindow.ChargeDataBinding(this);

            InitializeComponent();
            // Set once the window is built and cleared again in Window_Closing.
            WorkSpace.NotShow_ToolPanel = true;
        }

        /// <summary>
        /// “コース結果”ページの起動前の画面状態（表示形状、回転角度）を保存
        /// </summary>
        private void SaveOriginalScreenState()
        {
            // In link mode with numLinkModo 2, screen 1 shows player 2, so its type is read from
            // screen1_Player2_Type; in every other case player 1 is used. When that player control
            // is null, the live screen type is taken instead.
            if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 2)
            {
                originalScreenType = WorkSpace.workSpace_playerControl2 != null ? WorkSpace.screen1_Player2_Type : WorkSpace.screen1_Live_Type;
            }
            else
            {
                originalScreenType = WorkSpace.workSpace_playerControl1 != null ? WorkSpace.screen1_Player1_Type : WorkSpace.screen1_Live_Type;
            }
            // Angles are read only when screen 1 has a 3D view; otherwise the fields keep 0.
            if (WorkSpace.workSpace_view1_3D != null)
            {
                ushort[] angles = ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GetAnglesValues();
                originalAngleX = angles[0];
                originalAngleY = angles[1];
            }

            // Mirror of the screen 1 case: in link mode 1, screen 2 shows player 1.
            if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
            {
                originalScreenType2 = WorkSpace.workSpace_playerControl1 != null ? WorkSpace.screen2_Player1_Type : WorkSpace.screen2_Live_Type;
            }
            else
            {
                originalScreenType2 = WorkSpace.workSpace_playerControl2 != null ? WorkSpace.screen2_Player2_Type : WorkSpace.screen2_Live_Type;
            }
            if (WorkSpace.workSpace_view2_3D != null)
            {
                ushort[] angles = ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GetAnglesValues();
                originalAngleX2 = angles[0];
                originalAngleY2 = angles[1];
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 画面に入力した値を保存する（次に開いたときに LoadFromCsv で読み込む）
            SaveIntoCsv(folderCoursePath);

            // Tool panels are allowed again before the views are switched back.
            WorkSpace.NotShow_ToolPanel = false;
            // Puts screens 1 and 2 back to the types and angles that SaveOriginalScreenState
            // recorded in the constructor.
            BackToOriginalScreenState();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Closes the score popup two seconds after it opened. The handler may be subscribed more
        /// than once, so a later call finds the popup already gone.
        /// </summary>
        private void DispatcherTimer_scoreInfoWindow_Tick(object sender, EventArgs e)
        {
            // Stopping first keeps the timer from firing again while the popup closes.
            this.dispatcherTimer_scoreInfoWindow.Stop();
            if (this.scoreInfoWindow != null)
            {
                this.scoreInfoWindow.Close();
                this.scoreInfoWindow = null;
            }
        }

        /// <summary>
        /// Runs only when TAKCooperation is enabled. What the cooperation system changes on this
        /// report is not known here, and TAKCooperation is a stand-in that is never enabled, so
        /// the report is left as it is.
        /// </summary>
        private void InitTAKCooperation()
        {
        }
    }
}
