/*
 * Shows the result window for one breast-cancer course measurement. It reads the course folder's
 * Comment.txt and subfolders, and fills the header with the time label, comment, date and QR code.
 * On load, a background thread replays the frontal and sagittal exercise recordings through player
 * 1 and captures a 3D area image for each. It writes the area and speed values to text boxes, to
 * PNG variants and to an AreaPoints.Info file per exercise. A two-minute DispatcherTimer and the
 * wait dialog's cancel button can stop the run at any time through the shared
 * controlTime_ForceFinish flag, which every wait loop polls. The start and every way out end up
 * putting the bone colours and the workspace screens back as they were before the window opened.
 * The remaining handlers print or zoom the page as XPS, export a CSV, rewrite Comment.txt when the
 * time label changes, and open the comparison dialog.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Threading;

namespace DRABEVEL.CourseResult {
    
    
    /// <summary>
    /// CourseResult_乳がんコース
    /// </summary>
    public partial class CourseResult_乳がんコース : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// 初期化/値読込
        /// </summary>
        public CourseResult_乳がんコース(string folderCoursePath, string title, Type_Side type_Side) {

            // The side and title are stored first, and SaveOriginalValues runs before
            // InitializeComponent. That way the workspace's screen types and 3D angles are
            // captured before this window changes any view, and BackToOriginalScreenState can
            // later put exactly those back.
            this.type_side = type_Side;
            this.title = title;

            // 現状態
            SaveOriginalValues();

            // DataBindingを作る
            MainWindow.ChargeDataBinding(this);

            // InitializeComponent 初期化
            this.InitializeComponent();

            // 画面操作を不能にする
            WorkSpace.NotShow_ToolPanel = true;

            // ファイル読込
            this.folderCoursePath = folderCoursePath;
            // Comment.txt acts as a gate: the exercise subfolders are only listed when this file
            // exists.
            string filePath_Comment = System.IO.Path.Combine(folderCoursePath, "Comment.txt");

            // 時期の選択肢
            this.cbx_TypeOfTime.Items.Add("１回目");
            // The order of these five items defines SelectedIndex 0 to 4. The loader in
            // Window_Loaded, cbx_TypeOfTime_SelectionChanged, PutFrontImage and PutSaggitalImage
            // all depend on that order, so inserting or reordering an item shifts every one of
            // them.
            this.cbx_TypeOfTime.Items.Add("２回目");
            this.cbx_TypeOfTime.Items.Add("３回目");
            this.cbx_TypeOfTime.Items.Add("４回目");
            this.cbx_TypeOfTime.Items.Add("健側");


            // When Comment.txt is missing, fileComment stays null and folderCoursePath_Content
            // stays the empty array. The analysis thread then finds no exercise folder and skips
            // all analysis. The Substring call in Window_Loaded throws on the null and falls into
            // its catch.
            if (System.IO.File.Exists(filePath_Comment)) {
                try {
                    // テキストファイル読込
                    System.IO.TextReader tr = new System.IO.StreamReader(filePath_Comment);
                    // The whole file is kept as one string. Window_Loaded later splits it at the
                    // last ']' into the course part and the time/comment part.
                    fileComment = tr.ReadToEnd();
                    tr.Close();

                    // 下層フォルダ読込
                    folderCoursePath_Content = System.IO.Directory.GetDirectories(folderCoursePath);

                } catch (Exception ex) {
                    // A read or listing failure is only logged at Debug level. The window still
                    // opens with whatever was read before the exception, possibly with no
                    // subfolders.
                    LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }
        #endregion


        #region パブリック処理
        /// <summary>
        /// 現状態を保存
        /// </summary>
        public void SaveOriginalValues() {

            // 角度を記録
            ushort[] angles;
            // GetAnglesValues returns the 3D view's angles with X at index 0 and Y at index 1.
            // They are replayed later through workSpace_View_Menu1_sendChangeTo3D.
            if (WorkSpace.workSpace_view1_3D != null) {
                angles = ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GetAnglesValues();
                originalAngleX = angles[0];
                originalAngleY = angles[1];
            }

            // 今の状態を覚える
            if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 2) {     // 全体再生・リンク2チャンネル

                // 左画面
                if (WorkSpace.workSpace_playerControl2 != null) {
                    // In link mode 2 the left screen is driven by player 2, so its screen type is
                    // read from screen1_Player2_Type. If no player 2 exists, the live type is used
                    // instead.
                    originalScreenType = WorkSpace.screen1_Player2_Type;
                } else {
                    originalScreenType = WorkSpace.screen1_Live_Type;
                }

            } else {     // 他の状態

                // 左画面
                if (WorkSpace.workSpace_playerControl1 != null) {
                    // Outside link mode 2, the left screen's type comes from player 1 when one
                    // exists, otherwise from the live screen.
                    originalScreenType = WorkSpace.screen1_Player1_Type;
                } else {
                    originalScreenType = WorkSpace.screen1_Live_Type;
                }
            }


            // 角度を記録
            if (WorkSpace.workSpace_view2_3D != null) {
                // Same capture for the right-hand 3D view, restored through
                // workSpace_View_Menu2_sendChangeTo3D.
                angles = ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GetAnglesValues();
                originalAngleX2 = angles[0];
                originalAngleY2 = angles[1];
            }

            // 今の状態を覚える
            if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 1) {     // 全体再生・リンク1チャンネル

                // 右画面
                if (WorkSpace.workSpace_playerControl1 != null) {
                    // In link mode 1 the right screen follows player 1, so screen2_Player1_Type is
                    // recorded.
                    originalScreenType2 = WorkSpace.screen2_Player1_Type;
                } else {
                    originalScreenType2 = WorkSpace.screen2_Live_Type;
                }
            } else {     // 他の状態

                // 右画面
                if (WorkSpace.workSpace_playerControl2 != null) {
                    // Otherwise the right screen's type comes from player 2 when present, else
                    // from the live screen.
                    originalScreenType2 = WorkSpace.screen2_Player2_Type;
                } else {
                    originalScreenType2 = WorkSpace.screen2_Live_Type;
                }
            }
        }

        #endregion  //パブリック処理

        #region 変数
        /// <summary>
        /// Root of the course. Used for Comment.txt, the subfolder list, out.xps, the date shown in
        /// the header and the QR code content.
        /// </summary>
        private string folderCoursePath;
        /// <summary>
        /// Raw content of Comment.txt, or null when the file is missing or unreadable.
        /// </summary>
        private string fileComment;

        /// <summary>
        /// Watchdog for the analysis. Window_Loaded sets it to two minutes, and its Tick
        /// force-finishes everything and closes the window. The normal end of the analysis and the
        /// cancel handler both stop it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        // 現状態記録
        private WorkSpace.ScreenType originalScreenType;
        /// <summary>
        /// Left-screen 3D angles saved by SaveOriginalValues. They are only used when
        /// originalScreenType is _3D.
        /// </summary>
        private ushort originalAngleX, originalAngleY;

        /// <summary>
        /// Right-screen counterparts of the values above, used by BackToOriginalScreenState.
        /// </summary>
        private WorkSpace.ScreenType originalScreenType2;
        private ushort originalAngleX2, originalAngleY2;

        // 計測した側
        private Type_Side type_side = Type_Side.Left;

        /// <summary>
        /// 解析結果のエクササイズフォルダのパス
        /// </summary>
        private string scoreExercisePath_前額面;
        private string scoreExercisePath_矢状面;

        // フォルダの中のエクササイズの番号
        private byte exerciseNumber_前額面 = 0;
        /// <summary>
        /// Indices into folderCoursePath_Content: entry 0 is treated as the frontal exercise and
        /// entry 1 as the sagittal one. Each is analysed only if the array is long enough and the
        /// folder has no SKIP file.
        /// </summary>
        private byte exerciseNumber_矢状面 = 1;

        // コースの計測結果を表示するための変数
        private string comment_courseName = "";
        
        // 下層フォルダの名前
        private string[] folderCoursePath_Content = new string[0];
        
        #endregion       //変数

        #region 解析用関数
        /// <summary>
        /// タイトルと解析結果の画像
        /// </summary>
        private string title;
        /// <summary>
        /// Cropped 3D captures filled by GetImages_Front and GetImages_Lateral. They are written to
        /// resultImage_1.png in the matching exercise folder.
        /// </summary>
        private System.Windows.Media.ImageSource _3DImage_1;
        private System.Windows.Media.ImageSource _3DImage_2;

        /// <summary>
        /// Set by the cancel button and by the timer. Every polling loop checks it and returns, and
        /// later steps are skipped once it is true.
        /// </summary>
        private bool controlTime_ForceFinish;

        /// <summary>
        /// 足跡の色を保存し、途中で変更した色を戻すための色の保存場所
        /// </summary>
        private System.Drawing.Color boneColor_Live_OriginalValue;
        /// <summary>
        /// Bone colours as they were before analysis, kept so every exit path can undo the
        /// White-to-DarkGray swap.
        /// </summary>
        private System.Drawing.Color boneColor_Play1_OriginalValue;
        private System.Drawing.Color boneColor_Play2_OriginalValue;

        /// <summary>
        /// Set only as the last step of the analysis thread. The cancel handler waits on it for at
        /// most about five seconds before closing.
        /// </summary>
        private bool cancelProcessFinished = false;

        /// <summary>
        /// 解析中にでるダイアログ
        /// </summary>
        private DRABEVEL.WaitDialog waitDialog;

        private string tracking_area = "";
        private string tracking_speed_max = "";
        private string tracking_speed_average = "";


        /// <summary>
        /// ページが読み込まれた時の処理
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            // リフレッシュ停止
            SubScreen_Helper.BlockRefresh = true;

            // The handler already runs on this window's thread, so this Invoke runs the header
            // setup inline before the wait dialog and thread are created.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                
                #region テキストファイルのコメントを分析し、画面で表示する
                // コメント分析
                string comment_time = "";
                // Example: "[course]術後-memo" gives comment_courseName "[course]" and comment_time
                // "術後-memo". Without any ']' LastIndexOf gives -1, so the course part is empty and
                // the whole text is kept. A null fileComment throws and ends in the catch with an
                // empty time.
                try {
                    // コース情報を取得
                    comment_courseName = fileComment.Substring(0, fileComment.LastIndexOf("]") + 1);

                    // コース情報以下を採用
                    comment_time = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);

                    // 改行を削除
                    comment_time = comment_time.Replace("\\r\\n?|\\n", "");
                } catch {
                    // An empty comment_time leads to the "未指定" branch below, and the comment box
                    // is left untouched.
                    comment_time = "";
                }

                // 患者コード
                txt_patientCode.Text = "コードNo " + WorkSpace.myPatient.Code;

                // コメント採用
                if (comment_time != "") {

                    // The handler is detached so that setting SelectedIndex here does not trigger
                    // cbx_TypeOfTime_SelectionChanged. That handler would rewrite Comment.txt and
                    // try to load result images that may not exist yet. It is only reattached in
                    // this non-empty branch.
                    this.cbx_TypeOfTime.SelectionChanged -= cbx_TypeOfTime_SelectionChanged;

                    // Each label is matched in both older wording (術前, 術後, 経過) and the numbered
                    // wording that the selection handler writes. Both map to the same index. The
                    // prefix is then removed along with an optional '-', leaving only the free
                    // comment.
                    if (comment_time.StartsWith("術前")) {
                        cbx_TypeOfTime.SelectedIndex = 0;
                        this.cbx_TypeOfTime.Text = "１回目";
                        if (comment_time.StartsWith("術前-")) {
                            // "術前-" is three characters, so Remove(0, 3) leaves only what follows
                            // the hyphen. Without the hyphen two characters are removed.
                            comment_time = comment_time.Remove(0, 3); ;
                        } else {
                            comment_time = comment_time.Remove(0, 2);
                        }
                    } else if (comment_time.StartsWith("１回目")) {
                        cbx_TypeOfTime.SelectedIndex = 0;
                        this.cbx_TypeOfTime.Text = "１回目";
                        if (comment_time.StartsWith("１回目-")) {
                            // "１回目-" is four characters. The numbered labels therefore remove 4 or
                            // 3 characters.
                            comment_time = comment_time.Remove(0, 4);
                        } else {
                            comment_time = comment_time.Remove(0, 3);
                        }
                    } else if (comment_time.StartsWith("術後")) {
                        cbx_TypeOfTime.SelectedIndex = 1;
                        this.cbx_TypeOfTime.Text = "２回目";
                        if (comment_time.StartsWith("術後-")) {
                            comment_time = comment_time.Remove(0, 3); ;
                        } else {
                            comment_time = comment_time.Remove(0, 2);
                        }
                    } else if (comment_time.StartsWith("２回目")) {
                        cbx_TypeOfTime.SelectedIndex = 1;
                        this.cbx_TypeOfTime.Text = "２回目";
                        if (comment_time.StartsWith("２回目-")) {
                            comment_time = comment_time.Remove(0, 4);
                        } else {
                            comment_time = comment_time.Remove(0, 3);
                        }
                    } else if (comment_time.StartsWith("経過（3ヶ月）")) {
                        cbx_TypeOfTime.SelectedIndex = 2;
                        this.cbx_TypeOfTime.Text = "３回目";
                        if (comment_time.StartsWith("経過（3ヶ月）-")) {
                            // "経過（3ヶ月）-" counts seven characters plus the hyphen, hence 8 with it
                            // and 7 without.
                            comment_time = comment_time.Remove(0, 8);
                        } else {
                            comment_time = comment_time.Remove(0, 7);
                        }
                    } else if (comment_time.StartsWith("３回目")) {
                        cbx_TypeOfTime.SelectedIndex = 2;
                        this.cbx_TypeOfTime.Text = "３回目";
                        if (comment_time.StartsWith("３回目-")) {
                            comment_time = comment_time.Remove(0, 4);
                        } else {
                            comment_time = comment_time.Remove(0, 3);
                        }
                    } else if (comment_time.StartsWith("経過（6ヶ月）")) {
                        cbx_TypeOfTime.SelectedIndex = 3;
                        this.cbx_TypeOfTime.Text = "４回目";
                        if (comment_time.StartsWith("経過（6ヶ月）-")) {
                            comment_time = comment_time.Remove(0, 8);
                        } else {
                            comment_time = comment_time.Remove(0, 7);
                        }
                    } else if (comment_time.StartsWith("４回目")) {
                        cbx_TypeOfTime.SelectedIndex = 3;
                        this.cbx_TypeOfTime.Text = "４回目";
                        if (comment_time.StartsWith("４回目-")) {
                            comment_time = comment_time.Remove(0, 4);
                        } else {
                            comment_time = comment_time.Remove(0, 3);
                        }
                    } else if (comment_time.StartsWith("健側")) {
                        cbx_TypeOfTime.SelectedIndex = 4;
                        this.cbx_TypeOfTime.Text = "健側";
                        if (comment_time.StartsWith("健側-")) {
                            comment_time = comment_time.Remove(0, 3);
                        } else {
                            comment_time = comment_time.Remove(0, 2);
                        }
                    } else {
                        // An unknown prefix leaves SelectedIndex at -1. PutFrontImage and
                        // PutSaggitalImage then fall to their final branch and show the Black
                        // images. The whole text stays as the comment.
                        this.cbx_TypeOfTime.Text = "未指定";
                    }
                    // Only the free-text remainder is shown. The course part is kept separately in
                    // comment_courseName and prepended again when the selection handler saves.
                    this.txt_comment.Text = comment_time;
                    // Reattached here so later user choices persist the label back into
                    // Comment.txt.
                    this.cbx_TypeOfTime.SelectionChanged += cbx_TypeOfTime_SelectionChanged;
                } else {
                    this.cbx_TypeOfTime.Text = "未指定";
                }


                // 計測日時の分析
                string comment_date = "";
                try {
                    this.txt_CourseName.Text = title;

                    // 年月日時分を指定
                    comment_date=System.IO.Path.GetFileName(folderCoursePath).Substring(0, 14);
                    if (comment_date!="") {
                        // Characters 0-3, 4-5 and 6-7 become the year/month/day and 9-10 and 12-13
                        // the hour and minute. Characters 8 and 11 act as separators and are
                        // skipped.
                        this.txt_date.Text = "計測日時　" + comment_date.Substring(0, 4) + "/" + comment_date.Substring(4, 2) + "/" + comment_date.Substring(6, 2) + "　" + comment_date.Substring(9, 2) + ":" + comment_date.Substring(12, 2);
                    }
                    else
                    {
                        this.txt_date.Text = "計測日時　ー/ー/ー";
                    }
                } catch {
                    comment_date = "";
                }

                // QRコード表示
                var img = DRABEVEL.Lib.QR_Reader_Helper.GenerateQRCode(DRABEVEL.Lib.QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, System.IO.Path.GetFileName(folderCoursePath)));
                // The QR payload combines the patient code with the course folder name, so the
                // printed page can be traced back to this folder.
                this.img_QR.Source = img;
                #endregion

            }));

            #region 処理に入る前の初期化　画面コンポーネントのロード
            // The wait dialog is created before the timer and thread start, because the cancel
            // handler and the thread's final step both close it.
            waitDialog = new WaitDialog(false);
            waitDialog.sendCancelPressed += waitDialog_sendCancelPressed;
            waitDialog.Owner = this;

            dispatcherTimer.Tick += dispatcherTimer_Tick;
            // new TimeSpan(0, 2, 0) is two minutes. If the thread has not stopped the timer by
            // then, dispatcherTimer_Tick aborts the analysis.
            dispatcherTimer.Interval = new TimeSpan(0, 2, 0);
            dispatcherTimer.Start();
            #endregion

            #region 色と画面と画像の初期化
            // リアル画面操作を不能にする
            this.IsEnabled = false;

            // メイン画面操作を不能にする
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                // Both this window and the main window stay disabled until the analysis thread,
                // the cancel path or the timer path enables them again.
                MainWindow.myMainWindows.IsEnabled = false;
            }));

            // 足跡の色を退避する。（白色は見えないので）
            boneColor_Live_OriginalValue = MainWindow.boneColor_Live;
            // The originals are saved before any change so the restore steps put back the user's
            // own colours, not DarkGray.
            boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
            boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;

            // 足跡の色を変更する（白色は見えないので）
            if (MainWindow.boneColor_Live == System.Drawing.Color.White) {
                MainWindow.boneColor_Live = System.Drawing.Color.DarkGray;
            }
            if (MainWindow.boneColor_Play1 == System.Drawing.Color.White) {
                MainWindow.boneColor_Play1 = System.Drawing.Color.DarkGray;
            }
            if (MainWindow.boneColor_Play2 == System.Drawing.Color.White) {
                MainWindow.boneColor_Play2 = System.Drawing.Color.DarkGray;
            }
            // The light background is used for the captured images. Every exit path sets it back
            // to Black.
            OpenTK_Body.Background = System.Drawing.Color.WhiteSmoke;
            #endregion

            #region 解析開始


            // Analysis runs on its own thread so the window and the modeless wait dialog keep
            // running. UI work inside it is marshalled through Dispatcher.Invoke.
            new System.Threading.Thread(new System.Threading.ThreadStart(() => {

                // 解析するフォルダがあれば、再生の準備が完了するまで待つ
                if ((folderCoursePath_Content.Length > exerciseNumber_前額面 && !System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_前額面] + "\\SKIP"))
                    || (folderCoursePath_Content.Length > exerciseNumber_矢状面 && !System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_矢状面] + "\\SKIP"))) {
                    // Before touching either exercise, it waits until player 1 exists and reports
                    // its video as charged, polling every 10 ms. A force-finish here returns from
                    // the whole thread, so the restore steps below and cancelProcessFinished are
                    // never reached.
                    while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged) {
                        System.Threading.Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) return;
                    }
                }

                // The frontal exercise runs first. The force-finish check also means a timeout
                // during frontal analysis skips it.
                if (folderCoursePath_Content.Length > exerciseNumber_前額面 && !System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_前額面] + "\\SKIP")
                    &&!controlTime_ForceFinish) {

                    // Analize_TrackingAreaSpeed loads this exercise into player 1, replays its
                    // frames into the tracker and fills _3DImage_1. The results below are read
                    // back from DRABEVEL.Traking for PLAY1.
                    Analize_TrackingAreaSpeed(exerciseNumber_前額面);

                    // The values are cut, not rounded. For example an area of 1.23789 becomes
                    // 123.789, is truncated to 123 and divided back to 1.23, which shows as
                    // "1.23m2". Speeds use 1000 in the same way, so 0.45678 shows as "0.456m/s".
                    this.Dispatcher.Invoke(new Action(() => {

                        // 面積の表示
                        txt_front_area.Text =
                            (System.Math.Truncate(DRABEVEL.Traking.Get_AreaInfo(DRABEVEL.Traking.TypeScreen.PLAY1, DRABEVEL.Traking.TypeTraking.BODY,
                                ((type_side == Type_Side.Left) ? 6 : 10)
                                ).areaFront * 100.0) / 100.0).ToString("N2") + "m2" + System.Environment.NewLine +
                            "[3次元　" + (System.Math.Truncate(DRABEVEL.Traking.Get_AreaInfo(DRABEVEL.Traking.TypeScreen.PLAY1, DRABEVEL.Traking.TypeTraking.BODY,
                                ((type_side == Type_Side.Left) ? 6 : 10)
                                ).area3D * 100.0) / 100.0).ToString("N2") + "m2]";


                        // 最大速度
                        txt_front_speed_max.Text =
                            (
                                System.Math.Truncate(DRABEVEL.Traking.Get_SpeedInfo(DRABEVEL.Traking.TypeScreen.PLAY1, DRABEVEL.Traking.TypeTraking.BODY,
                                ((type_side == Type_Side.Left) ? 6 : 10)
                                ).MaximumSpeed * 1000.0) / 1000.0 ).ToString("N3")  + "m/s";

                        // 平均速度
                        txt_front_speed_average.Text =
                            (
                                System.Math.Truncate(DRABEVEL.Traking.Get_SpeedInfo(DRABEVEL.Traking.TypeScreen.PLAY1, DRABEVEL.Traking.TypeTraking.BODY,
                                ((type_side == Type_Side.Left) ? 6 : 10)
                                ).AverageSpeed * 1000.0) / 1000.0
                                ).ToString("N3") + "m/s";

                        // トラッキング率
                        int[] tracking_noTracking_info
                            =
                            DRABEVEL.Traking.Get_Tracking_noTracking_Info(DRABEVEL.Traking.TypeScreen.PLAY1, DRABEVEL.Traking.TypeTraking.BODY,
                            ((type_side == Type_Side.Left) ? 6 : 10)
                            );
                        // Shows the two integers returned by Get_Tracking_noTracking_Info joined
                        // by '|', in the order returned.
                        txt_front_trackin_percentage.Text = tracking_noTracking_info[0].ToString("0") + "|" + tracking_noTracking_info[1].ToString("0");

                        // Any failure in saving or recolouring is swallowed, so a missing image
                        // only leaves img_front without a new picture.
                        try {
                            // 解析結果画像を保存し、読み込む
                            ManageImage.SaveDrawingToFile(_3DImage_1, folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1.png", 1.0, false);

                            // 表示する点を保存
                            using (var st = new System.IO.FileStream(folderCoursePath_Content[exerciseNumber_前額面] + "\\AreaPoints.Info", System.IO.FileMode.Create)) {
                                // The frontal area points are written with BinaryFormatter to
                                // AreaPoints.Info in the exercise folder. FileMode.Create
                                // overwrites an earlier file.
                                var f = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                                f.Serialize(st,
                                   DRABEVEL.Traking.Get_PointsArea(DRABEVEL.Traking.TypeScreen.PLAY1, DRABEVEL.Traking.TypeTraking.BODY,
                                   ((type_side == Type_Side.Left) ? 6 : 10),
                                   DRABEVEL.Traking.TypeArea.FRONT)
                               );
                            }

                            // Four variants are derived from the saved image. Each call passes
                            // LightBlue and one target colour (Black, Blue, Red, LightGreen).
                            // PutFrontImage later picks one of these files, or the base file, by
                            // time label.
                            DRABEVEL.ManageImage.ChangeMapColor(folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1.png", System.Drawing.Color.LightBlue, folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1_Black.png", System.Drawing.Color.Black);
                            DRABEVEL.ManageImage.ChangeMapColor(folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1.png", System.Drawing.Color.LightBlue, folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1_Blue.png", System.Drawing.Color.Blue);
                            DRABEVEL.ManageImage.ChangeMapColor(folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1.png", System.Drawing.Color.LightBlue, folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1_Red.png", System.Drawing.Color.Red);
                            DRABEVEL.ManageImage.ChangeMapColor(folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1.png", System.Drawing.Color.LightBlue, folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1_LGreen.png", System.Drawing.Color.LightGreen);

                            // Must run after the variant files exist, because it loads them from
                            // disk by the selected time index.
                            PutFrontImage();
                        } catch { }
                    }));


                } 
                // The sagittal pass repeats the frontal steps for subfolder 1, using areaSagittal
                // and the SAGITTAL point set.
                if (folderCoursePath_Content.Length > exerciseNumber_矢状面 && !System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_矢状面] + "\\SKIP") 
                    && !controlTime_ForceFinish) {

                    Analize_TrackingAreaSpeed(exerciseNumber_矢状面);

                    // Same truncation rules as the frontal block: two decimals for area, three for
                    // speed, each cut toward zero.
                    this.Dispatcher.Invoke(new Action(() => {

                        // 面積の表示
                        txt_lateral_area.Text =
                            (System.Math.Truncate(DRABEVEL.Traking.Get_AreaInfo(DRABEVEL.Traking.TypeScreen.PLAY1, DRABEVEL.Traking.TypeTraking.BODY,
                                ((type_side == Type_Side.Left) ? 6 : 10)).areaSagittal * 100.0) / 100.0).ToString("N2") + "m2" + System.Environment.NewLine +
                            "[3次元　" + (System.Math.Truncate(DRABEVEL.Traking.Get_AreaInfo(DRABEVEL.Traking.TypeScreen.PLAY1, DRABEVEL.Traking.TypeTraking.BODY,
                                ((type_side == Type_Side.Left) ? 6 : 10)   ).area3D * 100.0) / 100.0).ToString("N2") + "m2]";

                        // 最大速度
                        txt_lateral_speed_max.Text =
                            (
                                System.Math.Truncate(DRABEVEL.Traking.Get_SpeedInfo(DRABEVEL.Traking.TypeScreen.PLAY1, DRABEVEL.Traking.TypeTraking.BODY,
                                ((type_side == Type_Side.Left) ? 6 : 10)).MaximumSpeed * 1000.0) / 1000.0  ).ToString("N3") + "m/s";

                        // 平均速度
                        txt_lateral_speed_average.Text =
                            (System.Math.Truncate(
                                DRABEVEL.Traking.Get_SpeedInfo(DRABEVEL.Traking.TypeScreen.PLAY1, DRABEVEL.Traking.TypeTraking.BODY,
                                ((type_side == Type_Side.Left) ? 6 : 10)).AverageSpeed * 1000.0) / 1000.0).ToString("N3") + "m/s";

                        // トラッキング率
                        int[] tracking_noTracking_info
                            =
                            DRABEVEL.Traking.Get_Tracking_noTracking_Info(DRABEVEL.Traking.TypeScreen.PLAY1, DRABEVEL.Traking.TypeTraking.BODY,
                            ((type_side == Type_Side.Left) ? 6 : 10)
                            );
                        // Same '|'-joined pair as the frontal block, for the sagittal replay.
                        txt_lateral_trackin_percentage.Text = tracking_noTracking_info[0].ToString("0") + "|" + tracking_noTracking_info[1].ToString("0");

                        try {
                            // 解析結果画像を保存し、読み込む
                            ManageImage.SaveDrawingToFile(_3DImage_2, folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1.png", 1.0, false);

                            // 表示する点を保存
                            using (var st = new System.IO.FileStream(folderCoursePath_Content[exerciseNumber_矢状面] + "\\AreaPoints.Info", System.IO.FileMode.Create)) {
                                var f = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                                f.Serialize(st,
                                   DRABEVEL.Traking.Get_PointsArea(DRABEVEL.Traking.TypeScreen.PLAY1, DRABEVEL.Traking.TypeTraking.BODY,
                                   ((type_side == Type_Side.Left) ? 6 : 10),
                                   DRABEVEL.Traking.TypeArea.SAGITTAL)
                               );
                            }

                            // For the sagittal image the base colour handed to ChangeMapColor is
                            // LightGreen, and the fourth variant targets LightBlue instead of
                            // LightGreen. PutSaggitalImage mirrors that difference.
                            DRABEVEL.ManageImage.ChangeMapColor(folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1.png", System.Drawing.Color.LightGreen, folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1_Black.png", System.Drawing.Color.Black);
                            DRABEVEL.ManageImage.ChangeMapColor(folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1.png", System.Drawing.Color.LightGreen, folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1_Blue.png", System.Drawing.Color.Blue);
                            DRABEVEL.ManageImage.ChangeMapColor(folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1.png", System.Drawing.Color.LightGreen, folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1_Red.png", System.Drawing.Color.Red);
                            DRABEVEL.ManageImage.ChangeMapColor(folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1.png", System.Drawing.Color.LightGreen, folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1_LBlue.png", System.Drawing.Color.LightBlue);

                            // Loads the sagittal variant that matches the current time index, as
                            // PutFrontImage does for the frontal one.
                            PutSaggitalImage();
                        } catch { }
                    }));
                }


                // 前額面の再生に戻す
                if (folderCoursePath_Content.Length > exerciseNumber_前額面 && !System.IO.File.Exists(folderCoursePath_Content[exerciseNumber_前額面] + "\\SKIP")) {
                    // After the sagittal pass, player 1 is pointed back at subfolder 0 so the
                    // frontal recording is loaded when the window becomes usable.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                        CourseResultHelper.SelectedItem = 0;

                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        // IsVideoCharged is cleared first so anything polling it waits for this
                        // reload rather than seeing the previous file as ready.
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[0], CourseResultHelper.CourseResult_title);

                    }));
                }



                // 解析終了
                // 色を戻す
                MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
                // The colour and background restore, timer stop and screen restore run even after
                // a force-finish inside the exercise blocks, as long as the first wait loop did
                // not return.
                MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
                OpenTK_Body.Background = System.Drawing.Color.Black;
                dispatcherTimer.Stop();


                // 画面設定を戻す
                BackToOriginalScreenState();

                // Gives pending UI work three seconds to settle before the window is brought
                // forward and re-enabled.
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(3000);
                System.Windows.Forms.Application.DoEvents();

                // アクティブにする
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                    // Switching Topmost on and straight off pulls the window to the front without
                    // leaving it always on top.
                    this.Activate();
                    this.Topmost = true;
                    this.Topmost = false;
                }));

                // 画面を閉じる
                waitDialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                    // The wait dialog was shown modeless in Window_Loaded, so it is closed
                    // explicitly on its own dispatcher.
                    waitDialog.Close();
                }));

                // リアル画面操作を可に
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                    this.IsEnabled = true;
                }));

                // メイン画面操作を可に
                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                    MainWindow.myMainWindows.IsEnabled = true;
                }));

                try {
                    // キー操作を可能にする
                    MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                        // Keyboard focus and activation go back to the main window. A failure here
                        // is ignored because it only affects focus.
                        System.Windows.Input.Keyboard.Focus(MainWindow.myMainWindows);
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }));
                } catch { }

                // Signals the cancel handler's waiting thread that the cleanup above has finished.
                cancelProcessFinished = true;
            })).Start();

            #endregion

            // Shown modeless so Window_Loaded returns and the window keeps running while the
            // analysis thread works.
            waitDialog.Show();      // モーダレスで表示
        }

        /// <summary>
        /// 解析中にでるダイアログで、キャンセルを押したときの処理
        /// </summary>
        void waitDialog_sendCancelPressed() {
            // The timer is stopped first so a timeout cannot fire during the cancel cleanup. Then
            // the force flag makes every polling loop in the analysis thread return.
            dispatcherTimer.Stop();
            controlTime_ForceFinish = true;

            #region 色を戻す処理
            // 足跡の色を戻す
            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = System.Drawing.Color.Black;
            #endregion

            // The dialog is disabled so the cancel button cannot be pressed a second time while
            // the cleanup thread waits.
            waitDialog.IsEnabled = false;

            // 他の処理の終了を待つスレッドをたてる
            new Thread(new ThreadStart(() => {
                // Waits up to 10 polls of 500 ms, about five seconds, for the analysis thread to
                // finish its own cleanup. It continues anyway if that never happens, for example
                // when the thread returned early.
                int max_wait_second = 0;
                while (!cancelProcessFinished && max_wait_second < 10) {
                    // CancelProcessが完了していないので、待つ
                    System.Threading.Thread.Sleep(500);
                    max_wait_second++;
                }

                // リアル画面操作を可に
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                    this.IsEnabled = true;

                    // Player 1 is rewound to frame 0 when it exists, so the replay does not stay
                    // at the last analysed frame.
                    if (WorkSpace.workSpace_playerControl1 != null) {
                        WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                            WorkSpace.workSpace_playerControl1.GoToFrame(0);
                        }));
                    }

                    // This runs on the window's thread, and waitDialog has this window as Owner,
                    // so it is closed here directly.
                    waitDialog.Close();

                    // リアル画面操作を可に
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                        this.IsEnabled = true;
                    }));

                    // メイン画面操作を可に
                    MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                        MainWindow.myMainWindows.IsEnabled = true;
                    }));

                    // ウインドウを閉じる
                    btnClose_Click(null, null);
                }));
            })).Start();
        }

        /// <summary>
        /// 解析が時間内に終わらなかった時の処理
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e) {
            // Runs on the UI thread because it is a DispatcherTimer. The Invoke calls below
            // therefore run inline, and the flag stops the analysis thread at its next check.
            controlTime_ForceFinish = true;

            #region 色を戻す処理
            // 足跡の色を戻す
            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = System.Drawing.Color.Black;
            #endregion

            // リアル画面操作を可に
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                // Re-enables the window and rewinds player 1, as the cancel path does, but without
                // waiting for the analysis thread.
                this.IsEnabled = true;

                if (WorkSpace.workSpace_playerControl1 != null) {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                        WorkSpace.workSpace_playerControl1.GoToFrame(0);
                    }));
                }


                dispatcherTimer.Stop();

                // The timer is stopped here so the tick does not repeat while the window is
                // closing.
                waitDialog.Close();

                // リアル画面操作を可に
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                    this.IsEnabled = true;
                }));

                // メイン画面操作を可に
                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
            }));

            // ウインドウを閉じる
            btnClose_Click(null, null);

            // メッセージ表示
            new AlertDialog(
                System.Windows.Application.Current.TryFindResource("CourseResult_Error_Title").ToString(),
                System.Windows.Application.Current.TryFindResource("CourseResult_Error_Message").ToString(),
                AlertDialog.typeButton.OK, false).Show();
        }

        /// <summary>
        /// Makes player 1 hold the given exercise and waits until its tracking measure reports
        /// IsAnalized. It then replays every frame from startFrame to endFrame out of the Kinect
        /// body file into the tracker and OpenTK_Body. Afterwards it captures the matching 3D
        /// image, pushes area and speed text to the measure and records its score in the exercise
        /// folder. Tool panel settings of both views are saved at the start of the try and restored
        /// in finally, together with closing both file streams, even on an early return.
        /// </summary>
        private void Analize_TrackingAreaSpeed(int num_Exercise) {

            // Passed by reference into both open calls, which set it, and later into
            // PlayFileGeneric_GetFrame to read each frame.
            byte byte_temp = (byte)3;
            System.IO.FileStream streamBodyData = null;
            System.IO.FileStream streamBodyData3D = null;
            // Seek用
            List<long> offsets_body = new List<long>();
            List<long> offsets_marker = new List<long>();

            // スタート・ストップ時間
            long controlTime_StartTime = 0;
            long controlTime_TotalTime = 0;

            // The exercise is only reloaded when a different item is selected or player 1's
            // measure is not the upper-limb area/speed tracker. Otherwise the one already loaded
            // is reused.
            if (CourseResultHelper.SelectedItem != num_Exercise || (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(Measure.Tracking.TrackingWrist_AreaSpeed_上肢コース))) {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                    if (WorkSpace.workSpace_playerControl1 != null) {
                        // Cleared before the reload so the wait loop below waits for the new file
                        // instead of seeing the old one as charged.
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                    }

                    CourseResultHelper.SelectedItem = num_Exercise;
                    WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[num_Exercise], CourseResultHelper.CourseResult_title);
                }));
            }

            // プレーヤーコントロール１のチャージが完了するまで待つ
            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null) {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) return;
            }
            // A fixed 500 ms pause after charging, before the measure's IsAnalized flag is polled.
            System.Threading.Thread.Sleep(500);
            System.Windows.Forms.Application.DoEvents();

            // The cast assumes the measure is TrackingWrist_AreaSpeed_上肢コース. It is polled every 10
            // ms and returns early on a force-finish.
            while (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || !((Measure.Tracking.TrackingWrist_AreaSpeed_上肢コース)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).IsAnalized) {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) return;
            }

            // The replay range is the player's current start and end frame, and both ends are
            // included in the loop below.
            controlTime_StartTime = (long)WorkSpace.workSpace_playerControl1.startFrame;
            controlTime_TotalTime = (long)WorkSpace.workSpace_playerControl1.endFrame;

            // Tool panel values of both views are saved here because GetImages_Front and
            // GetImages_Lateral change them. The finally block puts them back.
            try {
                #region バックアップを獲得
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                #endregion


                #region ファイルOpen
                // フレーム読込で使用する変数
                long frame_timeLong = 0;
                long frame_FrameCount = 0;
                TimeSpan frame_Offset = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 frame_FloorClipPlane; frame_FloorClipPlane = new Microsoft.Kinect.Vector4();
                ushort frame_NuiSensorAngle = 0;
                List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.Joint>> tl_joints = new List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.Joint>>();
                List<Microsoft.Kinect.HandState> leftHandState = new List<Microsoft.Kinect.HandState>();
                List<Microsoft.Kinect.HandState> rightHandState = new List<Microsoft.Kinect.HandState>();
                List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.JointOrientation>> oriens = new List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.JointOrientation>>();
                HpgHough hpg = new HpgHough(MainWindow.MyKinectDrive);
                DRABEVEL.SpheresList spl = new DRABEVEL.SpheresList(DRABEVEL.SpheresList.TypeOfSpheresList.Bone);

                string pathForReading = "";
                // An index beyond the subfolder list returns at once. The finally block still
                // restores tool panels, and the streams are still null.
                if (folderCoursePath_Content.Length >= num_Exercise + 1) {
                    pathForReading = folderCoursePath_Content[num_Exercise];
                }
                else {
                    return;
                }

                // The 21 characters after the last backslash of the exercise folder name form the
                // suffix of the .kb and .km file names.
                string date = pathForReading.Substring(pathForReading.LastIndexOf('\\') + 1, 21);
                // ファイル名を生成
                string periodFilePath = "";
                string bonesFilePath = "";

                // ファイル名を指定
                bonesFilePath = System.IO.Path.Combine(pathForReading, "Kinect-Body-" + date + ".kb");
                periodFilePath = System.IO.Path.Combine(pathForReading, "Kinect-Marker-" + date + ".km");

                // Opening the body file fills offsets_body with one seek position per frame. The
                // marker file is opened the same way into its own stream and offsets.
                long playLength = BodyFile.PlayFileGeneric_Open(bonesFilePath, ref streamBodyData, ref offsets_body, ref byte_temp);
                playLength = BodyFile.PlayFileMarkerGeneric_Open(periodFilePath, ref streamBodyData3D, ref offsets_marker, ref byte_temp);
                // Clears the measure's accumulated state before the frames are replayed into it.
                DRABEVEL.Measure.MeasureHelper.measureControlPlay1.Reset();
                #endregion

                #region 繰り返し
                // For example, startFrame 10 and endFrame 300 replay 291 frames. Indices below
                // zero or at or above offsets_body.Count are skipped, so a range longer than the
                // file just stops contributing.
                for (long i = controlTime_StartTime; i <= controlTime_TotalTime; i++) {
                    if (i < offsets_body.Count && i >= 0) {
                        // Each frame is reached by seeking to its stored offset, so the replay
                        // does not depend on where the previous read ended.
                        streamBodyData.Seek(offsets_body[(int)i], System.IO.SeekOrigin.Begin);

                        // フレーム取得
                        BodyFile.PlayFileGeneric_GetFrame(byte_temp, streamBodyData, ref frame_timeLong, ref frame_FrameCount, ref frame_Offset, ref frame_FloorClipPlane, ref frame_NuiSensorAngle,
                            tl_joints, leftHandState, rightHandState, oriens);

                        #region 使用テクの変更(PlayerControlと同様)
                        try {
                            #region spheresList用アクティブボディ取得
                            // Picks the active body from the frame's joints, and the sphere list
                            // is charged from that body only.
                            var bodyIndexActive = KinectDrive.CalculateBodyID(1, tl_joints);
                            #endregion

                            DRABEVEL.Measure.MeasureHelper.Charge_NewJointsValues(ref spl, frame_FloorClipPlane, tl_joints,
                                leftHandState, rightHandState, bodyIndexActive);

                            // 切り替え
                            if (type_side == Type_Side.Left) {
                                // The tracking target is switched on every frame: 6 for the left
                                // side, 10 for the right. These are the same values passed to the
                                // Traking queries.
                                spl.changeTraking(6);
                            }
                            else {   // 右
                                spl.changeTraking(10);
                            }
                        }
                        catch (Exception ex) {
                            LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                        }

                        // Fresh lists per frame. If Charge_NewJointsValues threw, the catch only
                        // logs, and the points still come from the sphere list as it stands.
                        var points = new List<OpenTK.Vector3>();
                        var wristJointNumbers = new List<int>();
                        var isWristJointActiveList = new List<bool>();

                        if (spl != null) {
                            spl.GetTrakingPoints(points, wristJointNumbers, isWristJointActiveList);
                        }
                        // Player index 1 and the frame's time offset go with the points, so the
                        // OpenTK view accumulates the wrist track for this replay.
                        OpenTK_Body.Charge_NewTrackingValues(1, points, wristJointNumbers, isWristJointActiveList, frame_Offset);
                        #endregion
                    }
                }
                {
                    // The image is only captured when not force-finished. Exercise numbers other
                    // than 0 or 1 capture nothing.
                    if (num_Exercise == exerciseNumber_前額面 && !controlTime_ForceFinish) {
                        GetImages_Front(ref _3DImage_1);
                    }
                    else if (num_Exercise == exerciseNumber_矢状面 && !controlTime_ForceFinish) {
                        GetImages_Lateral(ref _3DImage_2);
                    }

                    var side = -1;
                    // Same side value as in the loop, so the queries read the track that was just
                    // built.
                    side = (type_side == Type_Side.Left) ? 6 : 10;

                    string area_info = "";
                    string max_info = "";
                    string av_info = "";

                    // The frontal exercise reports areaFront and anything else areaSagittal,
                    // truncated to two decimals. Speeds are truncated to three.
                    if (num_Exercise == exerciseNumber_前額面) {
                        area_info = (System.Math.Truncate(Traking.Get_AreaInfo(Traking.TypeScreen.PLAY1, Traking.TypeTraking.BODY, side).areaFront * 100.0) / 100.0).ToString("N2") + "m2";
                    }
                    else {
                        area_info = (System.Math.Truncate(Traking.Get_AreaInfo(Traking.TypeScreen.PLAY1, Traking.TypeTraking.BODY, side).areaSagittal * 100.0) / 100.0).ToString("N2") + "m2";
                    }
                    // 最大速度
                    max_info = (
                                System.Math.Truncate(Traking.Get_SpeedInfo(Traking.TypeScreen.PLAY1, Traking.TypeTraking.BODY, side).MaximumSpeed * 1000.0) / 1000.0).ToString("N3") + "m/s";
                    // 平均速度
                    av_info = (
                                System.Math.Truncate(Traking.Get_SpeedInfo(Traking.TypeScreen.PLAY1, Traking.TypeTraking.BODY, side).AverageSpeed * 1000.0) / 1000.0).ToString("N3") + "m/s";
                    // 表示を変更
                    ((Measure.Tracking.TrackingWrist_AreaSpeed_上肢コース)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).UpdateInfo2(area_info, max_info, av_info);

                    // The score is recorded into the exercise folder itself, after the measure's
                    // display was updated.
                    DRABEVEL.Measure.MeasureHelper.measureControlPlay1.RecordMaxScore(pathForReading);
                }
                #endregion
            } finally {
                #region バックアップITEMを戻す
                ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                #endregion

                #region ファイルClose
                // Each stream is closed only if its open call set it. An early return before
                // opening leaves both null.
                if (streamBodyData != null) {
                    streamBodyData.Close();
                }
                if (streamBodyData3D != null) {
                    streamBodyData3D.Close();
                }
                #endregion
            }
        }

        /// <summary>
        /// 前額面用
        /// </summary>
        /// <param name="image"></param>
        private void GetImages_Front(ref System.Windows.Media.ImageSource image) {

            #region 画面切り替え
            // 前から見た図
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                // Sets the right-hand view to a 3D front angle (0, 0) and waits for its tool panel
                // with exactly one player. It sets the tool panel options and hides every drawn
                // layer except the front area. It then asks PrintDialog twice for a front 3D
                // capture and stores a centrally cropped, frozen copy in image. On a force-finish
                // it resets the paint flags and returns, leaving image unchanged.
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
            }));
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(100);


            // Polls every 10 ms until the 3D view's tool panel is active and it has exactly one
            // player, so the options set below apply to the right view.
            while (!((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1) {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) return;
            }

            // 粗さ
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(0);
            // 足跡
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
            // 鏡
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);

            // 鏡
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
            // 足跡
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);
            #endregion

            #region 画像削除する判定を設定
            // Only Special_NotPaintFrontArea is false, so the capture shows the frontal area
            // alone, without track lines, pink area, other planes or text.
            Traking.Special_NotPaintTraking = true;
            Traking.Special_NotPaintTrakingPinkArea = true;
            Traking.Special_NotPaint3DArea = true;
            Traking.Special_NotPaintFrontArea = false;
            Traking.Special_NotPaintSagittalArea = true;
            Traking.Special_NotPaintHorizontalArea = true;
            Traking.Special_NotPaintText = true;

            #endregion


            System.Threading.Thread.Sleep(500);

            // The 3D switch is sent again after the flags are set and 500 ms have passed, so the
            // view is redrawn with the new paint settings.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                System.Threading.Thread.Sleep(100);
            }));

            // 画像の取得フラグを立てる
            PrintDialog.GetImage_Flag = true;
            // Setting both flags asks for a capture. The loop polls every 10 ms until both are
            // cleared by the code that fills PrintDialog.Front3DImage2.
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag) {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) {
                    Traking.Special_NotPaintTraking = false;
                    Traking.Special_NotPaintTrakingPinkArea = false;
                    Traking.Special_NotPaint3DArea = false;
                    Traking.Special_NotPaintSagittalArea = false;
                    Traking.Special_NotPaintHorizontalArea = false;
                    Traking.Special_NotPaintText = false;
                    return;
                }
            }



            // A second capture is requested after 200 ms, and its result is the one kept.
            System.Threading.Thread.Sleep(200);
            System.Windows.Forms.Application.DoEvents();
            // 画像の取得フラグを立てる
            PrintDialog.GetImage_Flag = true;
            PrintDialog.GetFront3DImage_Flag2 = true;
            while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag) {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) {
                    Traking.Special_NotPaintTraking = false;
                    Traking.Special_NotPaintTrakingPinkArea = false;
                    Traking.Special_NotPaint3DArea = false;
                    Traking.Special_NotPaintSagittalArea = false;
                    Traking.Special_NotPaintHorizontalArea = false;
                    Traking.Special_NotPaintText = false;
                    return;
                }
            }

            // 画像取得
            image = PrintDialog.Front3DImage2;
            // The crop keeps the middle half in width and the full height. For an 800-pixel-wide
            // capture, wid is 200, so the rectangle starts at x 200 and is 400 wide.
            var wid = ((int)image.Width / 4);
            var hei = 0;
            image = new System.Windows.Media.Imaging.CroppedBitmap(image as System.Windows.Media.Imaging.BitmapImage, new System.Windows.Int32Rect(wid, hei, (int)image.Width - wid * 2, (int)image.Height - hei));
            // Freezing lets the bitmap made on the analysis thread be read on the UI thread, where
            // SaveDrawingToFile runs.
            image.Freeze();




            // 画像の判定を戻す
            Traking.Special_NotPaintTraking = false;
            // All paint flags are reset so later live drawing shows every layer again.
            Traking.Special_NotPaintTrakingPinkArea = false;
            Traking.Special_NotPaint3DArea = false;
            Traking.Special_NotPaintFrontArea = false;
            Traking.Special_NotPaintSagittalArea = false;
            Traking.Special_NotPaintHorizontalArea = false;
            Traking.Special_NotPaintText = false;
        }

        /// <summary>
        /// 矢状面用
        /// </summary>
        /// <param name="image"></param>
        private void GetImages_Lateral(ref System.Windows.Media.ImageSource image) {

            #region 画面切り替え
            // 前から見た図
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                // Follows the same steps as GetImages_Front, but leaves only the sagittal area
                // painted, turns the view sideways and captures through the Right3DImage flags.
                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
            }));
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(100);


            while (!((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1) {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) return;
            }

            // 粗さ
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(0);
            // 足跡
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_BoneSelect(1);
            // 鏡
            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);


            // 鏡
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);
            // 足跡
            ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);
            #endregion

            #region 画像削除する判定を設定
            // Here Special_NotPaintSagittalArea is the only area flag left false. The force-finish
            // branches below reset every other flag.
            Traking.Special_NotPaintTraking = true;
            Traking.Special_NotPaintTrakingPinkArea = true;
            Traking.Special_NotPaint3DArea = true;
            Traking.Special_NotPaintFrontArea = true;
            Traking.Special_NotPaintHorizontalArea = true;
            Traking.Special_NotPaintSagittalArea = false;
            Traking.Special_NotPaintText = true;
            #endregion

            // 方向を変更
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                // The left side is viewed from 270 degrees and the right side from 90, so the
                // measured arm faces the camera.
                if (type_side == Type_Side.Left) {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                }
                else {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                }
            }));



            System.Threading.Thread.Sleep(500);
            System.Windows.Forms.Application.DoEvents();


            System.Threading.Thread.Sleep(100);
            System.Windows.Forms.Application.DoEvents();

            // 画像の取得フラグを立てる
            PrintDialog.GetRight3DImage_Flag2 = true;
            PrintDialog.GetImage_Flag = true;
            // Uses GetRight3DImage_Flag2 with GetImage_Flag. As in the frontal capture, two
            // requests are made and only the second image is kept.
            while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag) {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) {
                    Traking.Special_NotPaintTraking = false;
                    Traking.Special_NotPaintTrakingPinkArea = false;
                    Traking.Special_NotPaint3DArea = false;
                    Traking.Special_NotPaintFrontArea = false;
                    Traking.Special_NotPaintHorizontalArea = false;
                    Traking.Special_NotPaintText = false;
                    return;
                }
            }



            System.Threading.Thread.Sleep(200);
            System.Windows.Forms.Application.DoEvents();
            // 画像の取得フラグを立てる
            PrintDialog.GetRight3DImage_Flag2 = true;
            PrintDialog.GetImage_Flag = true;
            while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag) {
                System.Threading.Thread.Sleep(10);
                System.Windows.Forms.Application.DoEvents();
                if (controlTime_ForceFinish) {
                    Traking.Special_NotPaintTraking = false;
                    Traking.Special_NotPaintTrakingPinkArea = false;
                    Traking.Special_NotPaint3DArea = false;
                    Traking.Special_NotPaintFrontArea = false;
                    Traking.Special_NotPaintHorizontalArea = false;
                    Traking.Special_NotPaintText = false;
                    return;
                }
            }

            // 画像取得
            image = PrintDialog.Right3DImage2;
            // Same central-half crop as the frontal capture. hei is 0, so the full height is kept.
            var wid = ((int)image.Width / 4);
            var hei = 0;
            image = new System.Windows.Media.Imaging.CroppedBitmap(image as System.Windows.Media.Imaging.BitmapImage, new System.Windows.Int32Rect(wid, hei, (int)image.Width - wid * 2, (int)image.Height - hei * 2));
            image.Freeze();


            // 画像の判定を戻す
            Traking.Special_NotPaintTraking = false;
            Traking.Special_NotPaintTrakingPinkArea = false;
            Traking.Special_NotPaint3DArea = false;
            Traking.Special_NotPaintFrontArea = false;
            Traking.Special_NotPaintSagittalArea = false;
            Traking.Special_NotPaintHorizontalArea = false;
            Traking.Special_NotPaintText = false;
        }



        #endregion

        #region コントロールのイベント

        /// <summary>
        /// Renders gridToPrint_Vertical into out.xps in the course folder and shows it in
        /// PrintDialog_ResultPage. It then closes this window, closes the course result and
        /// switches the left view back to real time, even if rendering failed.
        /// </summary>
        private void btPrint_Click(object sender, System.Windows.RoutedEventArgs e) {
            // 印刷画面操作を不能にする
            this.IsEnabled = false;

            try {
                // grid1 is given a fixed 794 by 1123 size for the render, and NaN afterwards
                // returns it to automatic sizing.
                grid1.Width = 794;
                grid1.Height = 1123;

                this.InvalidateVisual();
                System.Windows.Forms.Application.DoEvents();

                #region 新しい方法
                // An existing out.xps is deleted first, so the document is opened fresh rather
                // than appended to.
                if (System.IO.File.Exists(folderCoursePath + "\\out.xps")) System.IO.File.Delete(folderCoursePath + "\\out.xps");
                using (System.Windows.Xps.Packaging.XpsDocument xpsDoc = new System.Windows.Xps.Packaging.XpsDocument(folderCoursePath + "\\out.xps", System.IO.FileAccess.ReadWrite)) {

                    var xpsDocumentWriter = System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(xpsDoc);
                    var documentSequenceCollator = xpsDocumentWriter.CreateVisualsCollator();


                    documentSequenceCollator.BeginBatchWrite();
                    // The visual is written as one batch between BeginBatchWrite and
                    // EndBatchWrite.
                    documentSequenceCollator.Write(gridToPrint_Vertical);
                    documentSequenceCollator.EndBatchWrite();

                    // The size is reset inside the using block, before the result page opens, so
                    // the window's own layout comes back while the preview is shown.
                    grid1.Width = double.NaN;
                    grid1.Height = double.NaN;
                    this.InvalidateVisual();
                    System.Windows.Forms.Application.DoEvents();


                    // 結果ページを表示する
                    new PrintDialog_ResultPage(xpsDoc).ShowDialog();
                }
                #endregion


            } catch (Exception ex) {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
            } finally {
                // 画面操作を可能に復帰する
                this.IsEnabled = true;
            }

            // Runs after the finally block has re-enabled the window. btnClose_Click closes it
            // from another thread after a short delay.
            btnClose_Click(null, null);
            CourseResultHelper.Close_CourseResult();
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }

        /// <summary>
        /// 閉じるボタン
        /// </summary>
        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e) {
            // The close is delayed 100 ms on a separate thread and then marshalled back. Callers
            // running inside a Dispatcher.Invoke or an event handler therefore finish before Close
            // runs.
            new Thread(new ThreadStart(() => {
                System.Threading.Thread.Sleep(100);
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                    this.Close();
                }));
            })).Start();
        }

        /// <summary>
        /// 閉じられるときの処理
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // Closing clears the tool-panel block set in the constructor and restores the screens
            // saved at construction.
            WorkSpace.NotShow_ToolPanel = false;
            BackToOriginalScreenState();
        }

        private void Window_Closed(object sender, EventArgs e) {
            // Ends the refresh block set at the start of Window_Loaded.
            SubScreen_Helper.BlockRefresh = false;
        }

        /// <summary>
        /// 時期を選択した時の操作
        /// </summary>
        private void cbx_TypeOfTime_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            // Each choice writes Comment.txt again as the saved course part, the numbered label
            // with a hyphen, and the current comment text. The loader strips that form again. Any
            // failure, including missing result images, is ignored.
            try {
                switch (this.cbx_TypeOfTime.SelectedIndex) {
                    case 0:     // 術前
                        this.cbx_TypeOfTime.Text = "１回目";
                        // The file is overwritten whole. A comment typed in txt_comment is only
                        // saved when the time label changes.
                        System.IO.File.WriteAllText(System.IO.Path.Combine(folderCoursePath, "Comment.txt"), comment_courseName + "１回目-" + this.txt_comment.Text);
                        break;
                    case 1:     // 術後
                        this.cbx_TypeOfTime.Text = "２回目";
                        System.IO.File.WriteAllText(System.IO.Path.Combine(folderCoursePath, "Comment.txt"), comment_courseName + "２回目-" + this.txt_comment.Text);
                        break;
                    case 2:     // 経過（３ヶ月）
                        this.cbx_TypeOfTime.Text = "３回目";
                        System.IO.File.WriteAllText(System.IO.Path.Combine(folderCoursePath, "Comment.txt"), comment_courseName + "３回目-" + this.txt_comment.Text);
                        break;
                    case 3:     // 経過（６ヶ月）
                        this.cbx_TypeOfTime.Text = "４回目";
                        System.IO.File.WriteAllText(System.IO.Path.Combine(folderCoursePath, "Comment.txt"), comment_courseName + "４回目-" + this.txt_comment.Text);
                        break;
                    case 4:     // 健側
                        this.cbx_TypeOfTime.Text = "健側";
                        System.IO.File.WriteAllText(System.IO.Path.Combine(folderCoursePath, "Comment.txt"), comment_courseName + "健側-" + this.txt_comment.Text);
                        break;
                }

                // Both images are reloaded so their colour matches the new time label.
                PutFrontImage();
                PutSaggitalImage();
            } catch { }
        }


        #endregion

        #region 基本操作
        /// <summary>
        /// 現状態に戻すための操作
        /// </summary>
        private void BackToOriginalScreenState() {


            // Runs on the workspace's dispatcher and maps each saved screen type to the matching
            // menu call. The saved angles are only used for _3D, and any other type leaves that
            // screen unchanged.
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {

                // 左画面
                if (this.originalScreenType == WorkSpace.ScreenType.VIDEO_COLOR) {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                } else if (this.originalScreenType == WorkSpace.ScreenType.DEPTH_COLOR) {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();
                } else if (this.originalScreenType == WorkSpace.ScreenType._3D) {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(originalAngleX, originalAngleY, true);
                }

                // 右画面
                if (this.originalScreenType2 == WorkSpace.ScreenType.VIDEO_COLOR) {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();
                } else if (this.originalScreenType2 == WorkSpace.ScreenType.DEPTH_COLOR) {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();
                } else if (this.originalScreenType2 == WorkSpace.ScreenType._3D) {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(originalAngleX2, originalAngleY2, true);
                }
            }));
        }
        #endregion  //基本操作


        // CSV出力するボタン
        private void btCSV_OUT_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Asks for a target folder, then writes InfoTable.csv on a worker thread while a modal
            // wait dialog is shown. The thread closes the dialog in its finally block.
            try {
                #region フォルダを指定する
                using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog()) {
                    dialog.SelectedPath = HpgSettings.HpgDocumentFolder;
                    System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.OK) {
                        if (dialog.SelectedPath != null && dialog.SelectedPath != "") {

                            #region 処理に入る前の初期化　画面コンポーネントのロード
                            // A new wait dialog is created without a cancel handler, so this
                            // export cannot be interrupted.
                            waitDialog = new WaitDialog(false);
                            waitDialog.Owner = this;
                            #endregion

                            new Thread(new ThreadStart(() => {
                                try {
                                    // コース名のフォルダを取得
                                    string[] tempCoursePath = this.folderCoursePath.Split('\\');
                                    // The output folder name is the course folder's last path
                                    // segment up to its first '.'. A course folder named "abc.def"
                                    // gives "abc.Results" in the chosen folder.
                                    string[] tempCourseName = tempCoursePath[tempCoursePath.Length - 1].Split('.');

                                    // 出力フォルダ名を作成
                                    string resultPath = System.IO.Path.Combine(dialog.SelectedPath, tempCourseName[0] + ".Results");

                                    // フォルダを作成する
                                    if (!System.IO.Directory.Exists(resultPath)) System.IO.Directory.CreateDirectory(resultPath);

                                    // 結果を書き込む
                                    Save_TabletInformation(resultPath);
                                } catch (Exception ex) {
                                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                                } finally {
                                    // The dialog is closed through the window's dispatcher because
                                    // this finally block runs on the worker thread.
                                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                                        waitDialog.Close();
                                    }));
                                }
                            })).Start();

                            // 画面を表示
                            waitDialog.ShowDialog();
                        }
                    }
                }
                #endregion

            } catch (Exception ex) {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }


        /// <summary>
        /// 結果の値をCSVファイルに保存する
        /// </summary>
        private bool Save_TabletInformation(string saveDirectoryPath) {
            // Builds a three-column table: a header row, then area, maximum speed and average
            // speed, each with the frontal and sagittal text box values. It returns false after
            // logging any exception.
            try {
                // InfoTable.csv
                using (var csvOut = new CsvFileWriter(saveDirectoryPath + "\\InfoTable.csv")) {
                    #region 最初の一行
                    CsvRow rowHeader = new CsvRow();
                    rowHeader.Add("値名");
                    rowHeader.Add("前額面");
                    rowHeader.Add("矢状面");
                    csvOut.WriteRow(rowHeader);
                    #endregion

                    #region 面積
                    rowHeader = new CsvRow();
                    rowHeader.Add("面積");

                    // The text boxes belong to the UI thread, so each pair is read inside
                    // Dispatcher.Invoke before the row is written.
                    this.Dispatcher.Invoke(new Action(() => {

                        rowHeader.Add(this.txt_front_area.Text);
                        rowHeader.Add(this.txt_lateral_area.Text);
                    }));

                    csvOut.WriteRow(rowHeader);
                    #endregion

                    #region スピード（最速）
                    rowHeader = new CsvRow();
                    rowHeader.Add("スピード（最速）");

                    this.Dispatcher.Invoke(new Action(() => {

                        rowHeader.Add(this.txt_front_speed_max.Text);
                        rowHeader.Add(this.txt_lateral_speed_max.Text);
                    }));

                    csvOut.WriteRow(rowHeader);
                    #endregion

                    #region スピード（平均）
                    rowHeader = new CsvRow();
                    rowHeader.Add("スピード（平均）");

                    this.Dispatcher.Invoke(new Action(() => {
                        rowHeader.Add(this.txt_front_speed_average.Text);
                        rowHeader.Add(this.txt_lateral_speed_average.Text);
                    }));

                    csvOut.WriteRow(rowHeader);
                    #endregion

                }
            } catch (Exception ex) {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                return false;
            }

            return true;
        }

        #region 画像をセットする
        /// <summary>
        /// Picks the frontal image file by time index: 0 Blue, 1 Red, 2 LGreen, 3 the unrecoloured
        /// base, anything else (index 4 or -1) Black. The file must exist in the frontal subfolder,
        /// or FromFile throws.
        /// </summary>
        private void PutFrontImage() {
            if (this.cbx_TypeOfTime.SelectedIndex == 0) {
                this.img_front.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(this.folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1_Blue.png") as System.Drawing.Bitmap).Clone();
            }
            else if (this.cbx_TypeOfTime.SelectedIndex == 1) {
                this.img_front.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(this.folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1_Red.png") as System.Drawing.Bitmap).Clone();
            }
            else if (this.cbx_TypeOfTime.SelectedIndex == 2) {
                this.img_front.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(this.folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1_LGreen.png") as System.Drawing.Bitmap).Clone();
            }
            else if (this.cbx_TypeOfTime.SelectedIndex == 3) {
                this.img_front.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(this.folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1.png") as System.Drawing.Bitmap).Clone();
            }
            else {
                this.img_front.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(this.folderCoursePath_Content[exerciseNumber_前額面] + "\\resultImage_1_Black.png") as System.Drawing.Bitmap).Clone();
            }
        }
        #endregion

        /// <summary>
        /// Renders the same page as btPrint_Click into out.xps and shows it in ResultPage_ZoomView.
        /// Unlike printing, it leaves this window open.
        /// </summary>
        private void BtZoom_Click(object sender, System.Windows.RoutedEventArgs e) {
            // 画面操作を不能にする
            this.IsEnabled = false;

            try {
                grid1.Width = 794;
                grid1.Height = 1123;

                this.InvalidateVisual();
                System.Windows.Forms.Application.DoEvents();

                #region 新しい方法
                if (System.IO.File.Exists(folderCoursePath + "\\out.xps")) System.IO.File.Delete(folderCoursePath + "\\out.xps");
                using (System.Windows.Xps.Packaging.XpsDocument xpsDoc = new System.Windows.Xps.Packaging.XpsDocument(folderCoursePath + "\\out.xps", System.IO.FileAccess.ReadWrite)) {

                    var xpsDocumentWriter = System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(xpsDoc);
                    var documentSequenceCollator = xpsDocumentWriter.CreateVisualsCollator();


                    documentSequenceCollator.BeginBatchWrite();
                    documentSequenceCollator.Write(gridToPrint_Vertical);
                    documentSequenceCollator.EndBatchWrite();

                    grid1.Width = double.NaN;
                    grid1.Height = double.NaN;
                    this.InvalidateVisual();
                    System.Windows.Forms.Application.DoEvents();


                    // 結果ページを拡大表示する
                    new ResultPage_ZoomView(xpsDoc).ShowDialog();
                }
                #endregion


            } catch (Exception ex) {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
            } finally {
                // 画面操作を可能に復帰する
                this.IsEnabled = true;
            }
        }
        #region 画像をセットする
        /// <summary>
        /// Index 0 Blue, 1 Red, 2 the unrecoloured base, 3 LBlue, other Black. The sagittal
        /// variants come from a LightGreen base, so slots 2 and 3 differ from PutFrontImage.
        /// </summary>
        private void PutSaggitalImage() {
            if (this.cbx_TypeOfTime.SelectedIndex == 0) {
                this.img_lateral.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(this.folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1_Blue.png") as System.Drawing.Bitmap).Clone();
            }
            else if (this.cbx_TypeOfTime.SelectedIndex == 1) {
                this.img_lateral.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(this.folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1_Red.png") as System.Drawing.Bitmap).Clone();
            }
            else if (this.cbx_TypeOfTime.SelectedIndex == 2) {
                this.img_lateral.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(this.folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1.png") as System.Drawing.Bitmap).Clone();
            }
            else if (this.cbx_TypeOfTime.SelectedIndex == 3) {
                this.img_lateral.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(this.folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1_LBlue.png") as System.Drawing.Bitmap).Clone();
            }
            else {
                this.img_lateral.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(this.folderCoursePath_Content[exerciseNumber_矢状面] + "\\resultImage_1_Black.png") as System.Drawing.Bitmap).Clone();
            }
        }
        #endregion

        /// <summary>
        /// 乳がんコースの比較ボタンを押したときの操作
        /// </summary>
        private void btCompare_Click(object sender, System.Windows.RoutedEventArgs e) {
            // The title and two prefix lists depend on the side. The first list holds the
            // same-side course prefixes and the second the opposite side's, so a right measurement
            // gets the lists swapped.
            var openDialog = new DRABEVEL.ComparativeReport.OpenDialog.OpenDialog_上肢コース_V2((type_side == Type_Side.Left) ? "Circle Motion (左) 比較帳票" : "Circle Motion (右) 比較帳票",
                (type_side == Type_Side.Left) ? (new string[] { "[上肢コース_左", "[CircularMotion_左" }) : (new string[] { "[上肢コース_右", "[CircularMotion_右" }),
                (type_side == Type_Side.Left) ? (new string[] { "[上肢コース_右", "[CircularMotion_右" }) : (new string[] { "[上肢コース_左", "[CircularMotion_左" })
                );
            // Fixed size, centred on the main window, and shown modally.
            openDialog.Height = 700;
            openDialog.Width = 730;
            openDialog.Owner = MainWindow.myMainWindows;
            openDialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            openDialog.ShowDialog();
        }

        #region 定義<Type_Side>

        /// <summary>
        /// 左か右か
        /// </summary>
        public enum Type_Side : int {
            /// <summary>
            /// Left is 0 and Right is 1. type_side defaults to Left, and every side check compares
            /// against Left, so any other value counts as right.
            /// </summary>
            Left,
            Right
        }
        #endregion  //定義<Type_Side>
    }
}

#pragma warning restore 1591
