/*
 * Shows the result of a one-leg-standing posture measurement course and fills in its images and
 * score values from a course folder. The constructor reads the folder's Comment.txt and its
 * subfolders: index 0 is the right-leg exercise and index 1 the left-leg one. When the window
 * loads, it fills in the comment, patient code, date and QR code. It then starts a background
 * thread that either drives the shared WorkSpace player and views to capture three images per
 * exercise or reloads saved ones, and it reads each exercise's score CSV. Capture waits on static
 * PrintDialog flags and stops early if the cancel flag is set by the wait dialog or a two-minute
 * timer. The screen types and 3D angles saved at construction are put back when capture ends and
 * when the window closes.
 */
using DRABEVEL.Lib;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Media;
using Microsoft.Kinect;
using System.Linq;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.Xaml;
using System.Threading;
using System.Windows.Controls;
using DRABEVEL.Lib;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_姿勢計測_片足立ちコース.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_姿勢計測_片足立ちコース : Window
    {
        /// <summary>
        /// Course folder passed to the constructor; its name is also parsed for the date, used for
        /// the QR code, and holds the exported out.xps.
        /// </summary>
        private string folderCoursePath = null;
        /// <summary>
        /// Full text of Comment.txt, or null when the file is missing or unreadable; Window_Loaded
        /// keeps only the part after its last "]".
        /// </summary>
        private string fileComment = null;
        string scoreExercisePath_Squat = null;

        /// <summary>
        /// Path of the first file in the right-leg subfolder whose name contains "score.csv" but
        /// not ".Bak"; stays null if none is found.
        /// </summary>
        string scoreExercisePath_OneLegRight = null;
        /// <summary>
        /// Same as the right-leg path, but taken from the left-leg subfolder at index 1.
        /// </summary>
        string scoreExercisePath_OneLegLeft = null;

        /// <summary>
        /// Index into folderCoursePath_Content for the right-leg exercise; also the value written
        /// to CourseResultHelper.SelectedItem when that folder is loaded.
        /// </summary>
        byte exerciseNumber_OneLegRight = 0;
        /// <summary>
        /// Index of the left-leg exercise subfolder, used the same way as the right-leg index.
        /// </summary>
        byte exerciseNumber_OneLegLeft = 1;

        /// <summary>
        /// Subfolders of the course folder in the order Directory.GetDirectories returns them. It
        /// is filled only when Comment.txt exists and is read without error, so it can stay null.
        /// GetAllImages then does nothing, and the result readers fail into their empty catch.
        /// </summary>
        string[] folderCoursePath_Content;

        //プログラム実行状態を保存
        private WorkSpace.ScreenType originalScreenType;
        /// <summary>
        /// X and Y rotation of the first screen's 3D view at construction, reapplied by
        /// BackToOriginalScreenState if that screen was in 3D.
        /// </summary>
        private ushort originalAngleX;
        /// <summary>
        /// Paired with originalAngleX; both come from one GetAnglesValues array, X at index 0 and Y
        /// at index 1.
        /// </summary>
        private ushort originalAngleY;

        //プログラム実行状態を保存
        private WorkSpace.ScreenType originalScreenType2;
        /// <summary>
        /// X angle of the second screen's 3D view, captured only when that view exists; otherwise
        /// it keeps its default of 0.
        /// </summary>
        private ushort originalAngleX2;
        /// <summary>
        /// Y angle of the second screen's 3D view, taken from the same array as originalAngleX2.
        /// </summary>
        private ushort originalAngleY2;

        /// <summary>
        /// Declared here but not assigned anywhere in this class.
        /// </summary>
        private InfoSubjectXml infoSubjectXml;

        //KeepValues
        public void SaveOriginalValues()
        {
            // The angles are read only when a 3D view exists for screen 1; otherwise the fields
            // keep their previous values, which are 0 on a new instance.
            if (WorkSpace.workSpace_view1_3D != null)
            {
                ushort[] anglesValues = ((WorkSpace_3DView)WorkSpace.workSpace_view1_3D).GetAnglesValues();
                originalAngleX = anglesValues[0];
                originalAngleY = anglesValues[1];
            }
            // In link mode with numLinkModo 2, screen 1's type is taken from player 2's setting.
            // Otherwise it comes from player 1's setting. In either case the live setting is used
            // when that player control does not exist.
            if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 2)
            {
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    originalScreenType = WorkSpace.screen1_Player2_Type;
                }
                else
                {
                    originalScreenType = WorkSpace.screen1_Live_Type;
                }
            }
            else
            {
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    originalScreenType = WorkSpace.screen1_Player1_Type;
                }
                else
                {
                    originalScreenType = WorkSpace.screen1_Live_Type;
                }
            }
            // Screen 2 is handled like screen 1 but with the roles mirrored: its angles come from
            // the second 3D view.
            if (WorkSpace.workSpace_view2_3D != null)
            {
                ushort[] anglesValues = ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).GetAnglesValues();
                originalAngleX2 = anglesValues[0];
                originalAngleY2 = anglesValues[1];
            }
            // Link mode with numLinkModo 1 makes screen 2 follow player 1. Otherwise it follows
            // player 2, again falling back to the live type when that player is absent.
            if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
            {
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    originalScreenType2 = WorkSpace.screen2_Player1_Type;
                }
                else
                {
                    originalScreenType2 = WorkSpace.screen2_Live_Type;
                }
            }
            else
            {
                if (WorkSpace.workSpace_playerControl2 != null)
                {
                    originalScreenType2 = WorkSpace.screen2_Player2_Type;
                }
                else
                {
                    originalScreenType2 = WorkSpace.screen2_Live_Type;
                }
            }
        }

        /// <summary>
        /// Cropped and frozen images from the right-leg capture: the color frame, the side 3D view
        /// and the top 3D view, in the order they are shown in img_walk_1_1 to 1_3.
        /// </summary>
        ImageSource ColorVideo_OneLeg_Right;
        ImageSource _3DImage_OneLeg_Right;
        ImageSource _3DImageT_OneLeg_Right;
        /// <summary>
        /// Left-leg counterparts of the right-leg images, shown in img_walk_2_1 to 2_3.
        /// </summary>
        ImageSource ColorVideo_OneLeg_Left;
        ImageSource _3DImage_OneLeg_Left;
        ImageSource _3DImageT_OneLeg_Left;

        /// <summary>
        /// Timeout for the whole capture: GetAllImages sets it to two minutes, and a tick cancels
        /// the capture the same way the wait dialog's cancel does.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();

        /// <summary>
        /// Set by the cancel handler or the timeout. Every polling loop in the capture thread
        /// checks it and returns at once, so the tool panel restore and the cleanup at the end of
        /// that thread are skipped; the cancel path does its own restore instead.
        /// </summary>
        bool controlTime_ForceFinish = false;

        /// <summary>
        /// Bone colors saved before capture replaces white with dark gray. The capture thread,
        /// cancel and timeout all write these back into MainWindow.
        /// </summary>
        System.Drawing.Color boneColor_Live_OriginalValue;
        System.Drawing.Color boneColor_Play1_OriginalValue;
        System.Drawing.Color boneColor_Play2_OriginalValue;

        /// <summary>
        /// SaveOriginalValues runs before InitializeComponent, so the screen state is recorded
        /// before this window does anything to the workspace. The version parameter overrides the
        /// field's initial value, because field initializers run before the constructor body.
        /// </summary>
        public CourseResult_姿勢計測_片足立ちコース(string folderCoursePath, byte version = 1)
        {
            this.version = version;

            //今実行中のプログラム状態をセーブ
            SaveOriginalValues();

            MainWindow.ChargeDataBinding(this);

            //コンポーネント初期化
            InitializeComponent();
            // Reset to false in Window_Closing, so the tool panel stays hidden only while this
            // window is open.
            WorkSpace.NotShow_ToolPanel = true;

            //姿勢計測-立位のデータパス
            this.folderCoursePath = folderCoursePath;

            //ファイル名設置
            string commentFile = System.IO.Path.Combine(folderCoursePath, "Comment.txt");
            // The subfolder list is read inside the same guard, so a course folder without
            // Comment.txt gets no subfolder list, and no images or scores are loaded for it.
            if (File.Exists(commentFile))
            {
                try
                {
                    // まず、テキスト ファイルを開き、内容を文字列として取得します。
                    TextReader reader = new StreamReader(commentFile);
                    fileComment = reader.ReadToEnd();
                    reader.Close();

                    folderCoursePath_Content = Directory.GetDirectories(folderCoursePath);
                }
                catch (Exception et)
                {
                    // A read failure is only logged at Debug level. Any field not reached keeps
                    // its null value, and the later steps handle that as described on each.
                    LogOut.WriteLine(et.Message + Environment.NewLine + et.StackTrace, LogOut.LogLevel.Debug);
                }
            }

            //運動内容の表示
            txt_CourseName.Text = "姿勢計測-片足立ちコース";
        }


        /// <summary>
        /// 各運動の結果画像を取得し、表示と保存を行う
        /// </summary>
        private void GetAllImages()
        {
            // At least two subfolders are required, one per leg. With fewer, no wait dialog, timer
            // or thread is started, and the image slots stay empty.
            if (folderCoursePath_Content == null || folderCoursePath_Content.Length < 2)
            {
                return;
            }

            // The cancel event and the timer tick share one cleanup route, so both are wired
            // before anything is disabled or started.
            waitDialog = new WaitDialog(true);
            waitDialog.sendCancelPressed += WaitDialog_sendCancelPressed;
            waitDialog.Owner = this;
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            // TimeSpan(0, 2, 0) is two minutes. If capture has not finished by then,
            // dispatcherTimer_Tick forces it to stop and shows an error alert.
            dispatcherTimer.Interval = new TimeSpan(0, 2, 0);
            dispatcherTimer.Start();

            // Both this window and the main window are disabled while the thread drives the views.
            // They are enabled again at the end of the thread, or by the cancel or timeout
            // handler.
            this.IsEnabled = false;
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.IsEnabled = false;
            }));

            boneColor_Live_OriginalValue = MainWindow.boneColor_Live;
            boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
            boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;
            // Each white bone color becomes dark gray for the capture, because the 3D background
            // is switched to WhiteSmoke next. Colors other than white are left as they are.
            if (MainWindow.boneColor_Live == System.Drawing.Color.White)
            {
                MainWindow.boneColor_Live = System.Drawing.Color.DarkGray;
            }
            if (MainWindow.boneColor_Play1 == System.Drawing.Color.White)
            {
                MainWindow.boneColor_Play1 = System.Drawing.Color.DarkGray;
            }
            if (MainWindow.boneColor_Play2 == System.Drawing.Color.White)
            {
                MainWindow.boneColor_Play2 = System.Drawing.Color.DarkGray;
            }
            OpenTK_Body.Background = System.Drawing.Color.WhiteSmoke;

            // The rest runs on a new thread so that the UI thread stays free. Views and image
            // controls are changed only through Dispatcher.Invoke, and the thread waits by polling
            // flags in 10 ms steps.
            new Thread(() =>
            {
                // If at least one exercise folder lacks a SKIP file, the thread first waits until
                // player 1 exists and reports its video as loaded.
                if ((folderCoursePath_Content.Length > exerciseNumber_OneLegRight && !File.Exists(folderCoursePath_Content[exerciseNumber_OneLegRight] + @"\SKIP"))
                    || (folderCoursePath_Content.Length > exerciseNumber_OneLegLeft && !File.Exists(folderCoursePath_Content[exerciseNumber_OneLegLeft] + @"\SKIP")))
                {
                    while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            return;
                        }
                    }
                }

                //右片足立ち
                if (folderCoursePath_Content.Length > exerciseNumber_OneLegRight && !File.Exists(folderCoursePath_Content[exerciseNumber_OneLegRight] + @"\SKIP"))
                {
                    // An exercise is captured again only if any of its three result PNGs is
                    // missing. When all three exist, the else branch just loads them from disk.
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_OneLegRight] + @"\resultImage_1.png")
                        || !File.Exists(folderCoursePath_Content[exerciseNumber_OneLegRight] + @"\resultImage_2.png")
                        || !File.Exists(folderCoursePath_Content[exerciseNumber_OneLegRight] + @"\resultImage_3.png"))
                    {
                        // If a different exercise is selected, its folder is forced into player 1.
                        // IsVideoCharged is cleared first so that the wait below does not succeed
                        // on the video that was already loaded.
                        if (CourseResultHelper.SelectedItem != exerciseNumber_OneLegRight)
                        {
                            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                if (WorkSpace.workSpace_playerControl1 != null)
                                {
                                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                                }
                                CourseResultHelper.SelectedItem = exerciseNumber_OneLegRight;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_OneLegRight],
                                    CourseResultHelper.CourseResult_title);
                            }));

                            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                            {
                                Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                if (controlTime_ForceFinish)
                                {
                                    return;
                                }
                            }
                        }

                        // The player is sent to the last frame, and the thread polls NumFrame
                        // until it equals Max_NumFrame, so every image shows the final pose.
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.Max_NumFrame);
                            }));
                            while (WorkSpace.workSpace_playerControl1.NumFrame != WorkSpace.workSpace_playerControl1.Max_NumFrame)
                            {
                                Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                //強制終了条件
                                if (controlTime_ForceFinish)
                                {
                                    return;
                                }
                            }
                        }

                        //カラーでスケルトンなし
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        //3Dでスケルトンつき
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);//背景黒
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        // とりあえずカラーの鏡を反転させない
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);

                        // A fixed 500 ms pause lets the views apply the tool panel changes before
                        // the first capture.
                        Thread.Sleep(500);

                        //1枚目
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                                Thread.Sleep(100);
                                PrintDialog.GetVideoImage_Flag1 = true;
                            }));
                        while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            //強制終了条件
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                        // The image is cloned so that later captures that replace
                        // PrintDialog.VideoImage do not change it. It is cast to DrawingImage and
                        // converted to a bitmap before cropping.
                        ColorVideo_OneLeg_Right = PrintDialog.VideoImage.Clone();
                        //白紙切る
                        CroppedBitmap cropped_BMP;
                        int divImageWidth_FullImage;
                        // Keeps the middle half of the width at full height. For a 1920-pixel-wide
                        // image, the quarter is 480, so the crop starts at x = 480 and is 1920 − 2
                        // × 480 = 960 pixels wide.
                        divImageWidth_FullImage = (int)ColorVideo_OneLeg_Right.Width / 4;
                        cropped_BMP = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_OneLeg_Right), new Int32Rect(divImageWidth_FullImage, 0, (int)ColorVideo_OneLeg_Right.Width - divImageWidth_FullImage * 2, (int)ColorVideo_OneLeg_Right.Height));
                        ColorVideo_OneLeg_Right = cropped_BMP;
                        //フリーズ
                        ColorVideo_OneLeg_Right.Freeze();
                        //描画とセーブ
                        if (ColorVideo_OneLeg_Right != null)
                        {
                            // Displaying and saving happen in one dispatcher call on this window's
                            // thread; the PNG is written to the exercise subfolder as
                            // resultImage_1.png.
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                img_walk_1_1.Source = ColorVideo_OneLeg_Right;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(ColorVideo_OneLeg_Right, folderCoursePath_Content[exerciseNumber_OneLegRight] + @"\resultImage_1.png", 1.0, false);
                            }));
                        }

                        //2枚目
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);//AngleXが270なので右から見た図　右
                            Thread.Sleep(100);
                            // The right-side request flag is set here. The image kept as
                            // resultImage_2 is read from Front3DImage2 after the later front-flag
                            // requests.
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));
                        //3Dに変えるのに時間かかる為同期
                        while (!((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            //強制終了条件
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                        while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            //強制終了条件
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                        //前額面の画像も撮る
                        PrintDialog.GetImage_Flag = true;
                        // A front-flag request follows at AngleX 90.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);//AngleXが90なので左から見た図　左
                            Thread.Sleep(100);
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            //強制終了条件
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                        // A second front-flag request is made without changing the view, and
                        // Front3DImage2 is read only after it finishes.
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            //強制終了条件
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                        _3DImage_OneLeg_Right = PrintDialog.Front3DImage2;
                        //白紙切る
                        divImageWidth_FullImage = (int)_3DImage_OneLeg_Right.Width / 4;
                        cropped_BMP = new CroppedBitmap((BitmapImage)_3DImage_OneLeg_Right, new Int32Rect(divImageWidth_FullImage, 28, (int)_3DImage_OneLeg_Right.Width - divImageWidth_FullImage * 2, (int)_3DImage_OneLeg_Right.Height - 56));
                        _3DImage_OneLeg_Right = cropped_BMP;
                        //フリーズ
                        _3DImage_OneLeg_Right.Freeze();
                        //描画とセーブ
                        if (_3DImage_OneLeg_Right != null)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                img_walk_1_2.Source = _3DImage_OneLeg_Right;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(_3DImage_OneLeg_Right, folderCoursePath_Content[exerciseNumber_OneLegRight] + @"\resultImage_2.png", 1.0, false);
                            }));
                        }

                        //3枚目
                        PrintDialog.GetImage_Flag = true;
                        // Third image: the top view at AngleY 270. It again takes two front-flag
                        // requests, and only the second result is kept as resultImage_3.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 270, true);//AngleYが270だから上から見た図
                            Thread.Sleep(100);
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            //強制終了条件
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                        //前額面の画像も撮る
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            //強制終了条件
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                        _3DImageT_OneLeg_Right = PrintDialog.Front3DImage2;
                        //白紙切る
                        divImageWidth_FullImage = (int)_3DImageT_OneLeg_Right.Width / 4;
                        cropped_BMP = new CroppedBitmap((BitmapImage)_3DImageT_OneLeg_Right, new Int32Rect(divImageWidth_FullImage, 28, (int)_3DImageT_OneLeg_Right.Width - divImageWidth_FullImage * 2, (int)_3DImageT_OneLeg_Right.Height - 56));
                        _3DImageT_OneLeg_Right = cropped_BMP;
                        //フリーズ
                        _3DImageT_OneLeg_Right.Freeze();
                        //描画とセーブ
                        if (_3DImageT_OneLeg_Right != null)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                img_walk_1_3.Source = _3DImageT_OneLeg_Right;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(_3DImageT_OneLeg_Right, folderCoursePath_Content[exerciseNumber_OneLegRight] + @"\resultImage_3.png", 1.0, false);
                            }));
                        }

                        //ToolPanelの復元
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }

                    //既存の画像があったらそれを使って、画像を描きます
                    else
                    {
                        // With all three PNGs present, the images are decoded through
                        // BitMapTransform and cloned, so no capture, tool panel change or player
                        // loading happens for this exercise.
                        System.Windows.Forms.Application.DoEvents();
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            img_walk_1_1.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_OneLegRight] + @"\resultImage_1.png") as System.Drawing.Bitmap).Clone();
                            img_walk_1_2.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_OneLegRight] + @"\resultImage_2.png") as System.Drawing.Bitmap).Clone();
                            img_walk_1_3.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_OneLegRight] + @"\resultImage_3.png") as System.Drawing.Bitmap).Clone();
                            while (img_walk_1_1.ActualHeight != 0 || img_walk_1_2.ActualHeight != 0 || img_walk_1_3.ActualHeight != 0)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }));
                    }
                }

                //左片足立ち
                if (folderCoursePath_Content.Length > exerciseNumber_OneLegLeft && !File.Exists(folderCoursePath_Content[exerciseNumber_OneLegLeft] + @"\SKIP"))
                {
                    if (!File.Exists(folderCoursePath_Content[exerciseNumber_OneLegLeft] + @"\resultImage_1.png")
                        || !File.Exists(folderCoursePath_Content[exerciseNumber_OneLegLeft] + @"\resultImage_2.png")
                        || !File.Exists(folderCoursePath_Content[exerciseNumber_OneLegLeft] + @"\resultImage_3.png"))
                    {
                        if (CourseResultHelper.SelectedItem != exerciseNumber_OneLegLeft)
                        {
                            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                if (WorkSpace.workSpace_playerControl1 != null)
                                {
                                    WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                                }
                                CourseResultHelper.SelectedItem = exerciseNumber_OneLegLeft;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[exerciseNumber_OneLegLeft],
                                    CourseResultHelper.CourseResult_title);
                            }));

                            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                            {
                                Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                if (controlTime_ForceFinish)
                                {
                                    return;
                                }
                            }
                        }

                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.Max_NumFrame);
                            }));
                            while (WorkSpace.workSpace_playerControl1.NumFrame != WorkSpace.workSpace_playerControl1.Max_NumFrame)
                            {
                                Thread.Sleep(10);
                                System.Windows.Forms.Application.DoEvents();
                                //強制終了条件
                                if (controlTime_ForceFinish)
                                {
                                    return;
                                }
                            }
                        }

                        //カラーでスケルトンなし
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KeepValues();
                        //3Dでスケルトンつき
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KagamiSelect(false);
                        // とりあえずカラーの鏡を反転させない
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_KagamiSelect(false);

                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_BoneSelect(false);

                        Thread.Sleep(500);

                        //1枚目
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                                Thread.Sleep(100);
                                PrintDialog.GetVideoImage_Flag1 = true;
                            }));
                        while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            //強制終了条件
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                        ColorVideo_OneLeg_Left = PrintDialog.VideoImage.Clone();
                        //白紙切る
                        CroppedBitmap cropped_BMP;
                        int divImageWidth_FullImage;
                        divImageWidth_FullImage = (int)ColorVideo_OneLeg_Left.Width / 4;
                        cropped_BMP = new CroppedBitmap(ManageImage.ToBitmapSource((DrawingImage)ColorVideo_OneLeg_Left), new Int32Rect(divImageWidth_FullImage, 0, (int)ColorVideo_OneLeg_Left.Width - divImageWidth_FullImage * 2, (int)ColorVideo_OneLeg_Left.Height));
                        ColorVideo_OneLeg_Left = cropped_BMP;
                        //フリーズ
                        ColorVideo_OneLeg_Left.Freeze();
                        //描画とセーブ
                        if (ColorVideo_OneLeg_Left != null)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                img_walk_2_1.Source = ColorVideo_OneLeg_Left;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(ColorVideo_OneLeg_Left, folderCoursePath_Content[exerciseNumber_OneLegLeft] + @"\resultImage_1.png", 1.0, false);
                            }));
                        }

                        //2枚目
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);//AngleXが270なので右から見た図　右
                            Thread.Sleep(100);
                            PrintDialog.GetRight3DImage_Flag2 = true;
                        }));
                        //3Dに変えるのに時間かかる為同期
                        while (!((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).IsToolPanelActive || ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Get_NumPlayer() != 1)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            //強制終了条件
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                        while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            //強制終了条件
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                        // Before the front-flag requests for the second left image, screen 2 is
                        // set to AngleX 270, where the right-leg sequence uses 90.
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);//AngleXが270なので右から見た図　右
                            Thread.Sleep(100);
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            //強制終了条件
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                        //前額面の画像も撮る
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            //強制終了条件
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                        _3DImage_OneLeg_Left = PrintDialog.Front3DImage2;
                        //白紙切る
                        divImageWidth_FullImage = (int)_3DImage_OneLeg_Left.Width / 4;
                        cropped_BMP = new CroppedBitmap((BitmapImage)_3DImage_OneLeg_Left, new Int32Rect(divImageWidth_FullImage, 28, (int)_3DImage_OneLeg_Left.Width - divImageWidth_FullImage * 2, (int)_3DImage_OneLeg_Left.Height - 56));
                        _3DImage_OneLeg_Left = cropped_BMP;
                        //フリーズ
                        _3DImage_OneLeg_Left.Freeze();
                        //描画とセーブ
                        if (_3DImage_OneLeg_Left != null)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                img_walk_2_2.Source = _3DImage_OneLeg_Left;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(_3DImage_OneLeg_Left, folderCoursePath_Content[exerciseNumber_OneLegLeft] + @"\resultImage_2.png", 1.0, false);
                            }));
                        }

                        //3枚目
                        PrintDialog.GetImage_Flag = true;
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 270, true);//AngleYが270だから上から見た図
                            Thread.Sleep(100);
                            PrintDialog.GetFront3DImage_Flag2 = true;
                        }));
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            //強制終了条件
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                        //前額面の画像も撮る
                        PrintDialog.GetImage_Flag = true;
                        PrintDialog.GetFront3DImage_Flag2 = true;
                        while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            //強制終了条件
                            if (controlTime_ForceFinish)
                            {
                                return;
                            }
                        }
                        _3DImageT_OneLeg_Left = PrintDialog.Front3DImage2;
                        //白紙切る
                        divImageWidth_FullImage = (int)_3DImageT_OneLeg_Left.Width / 4;
                        cropped_BMP = new CroppedBitmap((BitmapImage)_3DImageT_OneLeg_Left, new Int32Rect(divImageWidth_FullImage, 28, (int)_3DImageT_OneLeg_Left.Width - divImageWidth_FullImage * 2, (int)_3DImageT_OneLeg_Left.Height - 56));
                        _3DImageT_OneLeg_Left = cropped_BMP;
                        //フリーズ
                        _3DImageT_OneLeg_Left.Freeze();
                        //描画とセーブ
                        if (_3DImageT_OneLeg_Left != null)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                img_walk_2_3.Source = _3DImageT_OneLeg_Left;
                                System.Windows.Forms.Application.DoEvents();
                                ManageImage.SaveDrawingToFile(_3DImageT_OneLeg_Left, folderCoursePath_Content[exerciseNumber_OneLegLeft] + @"\resultImage_3.png", 1.0, false);
                            }));
                        }

                        //ToolPanelの復元
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }

                    //既存の画像があったらそれを使って、画像を描きます
                    else
                    {
                        System.Windows.Forms.Application.DoEvents();
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            img_walk_2_1.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_OneLegLeft] + @"\resultImage_1.png") as System.Drawing.Bitmap).Clone();
                            img_walk_2_2.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_OneLegLeft] + @"\resultImage_2.png") as System.Drawing.Bitmap).Clone();
                            img_walk_2_3.Source = new BitMapTransform().ToWpfBitmap(System.Drawing.Image.FromFile(folderCoursePath_Content[exerciseNumber_OneLegLeft] + @"\resultImage_3.png") as System.Drawing.Bitmap).Clone();
                            while (img_walk_2_1.ActualHeight != 0 || img_walk_2_2.ActualHeight != 0 )
                            {
                                System.Windows.Forms.Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }));
                    }
                }

                //最初のデータを再生
                if (!File.Exists(folderCoursePath_Content[0] + @"\SKIP"))
                {
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        CourseResultHelper.SelectedItem = 0;
                        WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                        WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[0],
                            CourseResultHelper.CourseResult_title);
                    }));
                }

                // Bone colors and the 3D background go back to their values from before capture.
                // This runs only if no polling loop returned early.
                MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
                MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
                OpenTK_Body.Background = System.Drawing.Color.Black;

                // The timer is stopped before the cleanup, so a later tick cannot run the timeout
                // handler.
                dispatcherTimer.Stop();
                // Screen types and angles recorded at construction are reapplied here and again
                // when the window closes.
                BackToOriginalScreenState();
                waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    waitDialog.Close();
                }));
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this.IsEnabled = true;
                }));
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
                try
                {
                    MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        // Setting Topmost to true and then to false brings the main window to the
                        // front without leaving it topmost. Any exception from this focus step is
                        // ignored.
                        System.Windows.Input.Keyboard.Focus(MainWindow.myMainWindows);
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }));
                }
                catch
                {
                }

                // the thread continues to run after the window is closed until the dispatcher is shut down. Use this dispatcher to shut down the
                //dispatcher when the window is closed.
                var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                // The shutdown is queued before Run, so Run processes it and returns, and the
                // thread can end.
                dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                System.Windows.Threading.Dispatcher.Run();
            }).Start();

            // The wait dialog is shown without blocking, so GetAllImages returns while the thread
            // is still working.
            waitDialog.Show();
        }
        /// <summary>
        /// Cancel handler: it sets the stop flag, puts back the bone colors and background, and
        /// stops the timer. It then closes the wait dialog, rewinds player 1 to frame 0, re-enables
        /// both windows and restores the tool panels, ignoring restore errors, and finally closes
        /// this window.
        /// </summary>
        void WaitDialog_sendCancelPressed()
        {
            controlTime_ForceFinish = true;
            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = System.Drawing.Color.Black;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {

                this.IsEnabled = true;
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        WorkSpace.workSpace_playerControl1.GoToFrame(0);
                    }));
                }
                dispatcherTimer.Stop();
                waitDialog.Close();
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this.IsEnabled = true;
                }));
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    try
                    {
                        //ToolPanelの復元
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    catch
                    {
                    }
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
            }));
            // The close is routed through btnClose_Click, which waits briefly on its own thread
            // before calling Close on this window's dispatcher.
            btnClose_Click(null, null);
        }

        /// <summary>
        /// Timeout handler: it runs when the two-minute timer fires. It does the same cleanup as
        /// cancel and then shows an alert whose title and message come from the application
        /// resources.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            controlTime_ForceFinish = true;
            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = System.Drawing.Color.Black;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {

                this.IsEnabled = true;
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        WorkSpace.workSpace_playerControl1.GoToFrame(0);
                    }));
                }
                dispatcherTimer.Stop();
                waitDialog.Close();
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this.IsEnabled = true;
                }));
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    try
                    {
                        //ToolPanelの復元
                        ((WorkSpace_ColorView)WorkSpace.workSpace_view1_color).ToolPanel_RestoreValues();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                    }
                    catch
                    {
                    }
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
            }));
            btnClose_Click(null, null);
            // The alert text comes from TryFindResource, so both resource keys must exist;
            // otherwise ToString is called on null.
            new AlertDialog(Application.Current.TryFindResource("CourseResult_Error_Title").ToString(), Application.Current.TryFindResource("CourseResult_Error_Message").ToString(), AlertDialog.typeButton.OK, false).Show();
        }

        /// <summary>
        /// Its initial 0 is always replaced in the constructor, by the caller's value or the
        /// default of 1.
        /// </summary>
        byte version = 0;
        private WaitDialog waitDialog;

        /// <summary>
        /// BlockRefresh stays true until Window_Closed. Text and the QR code are filled in first;
        /// then image capture starts, and the scores are read while the capture thread is still
        /// running.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SubScreen_Helper.BlockRefresh = true;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                //データのコメントは一行だけを正確に取得するため、X_Test_PostureMeasurement_OneLegStanding.csvになっている一行のとこ以外で[]であるのは消す
                string comment = "";
                try
                {
                    // Keeps only the text after the last "]". For "[a][b]note" the result is
                    // "note". With no "]", LastIndexOf gives -1, so Remove(0, 0) keeps the whole
                    // text. A null fileComment throws, and the catch leaves the comment control
                    // unchanged.
                    comment = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
                    comment = comment.Replace(@"\r\n?|\n", "");
                    if (comment != "")
                    {
                        txt_comment.Text = comment;
                    }
                }
                catch
                {
                    comment = "";
                }

                //　検査ＩＤをセットする
                txt_patientCode.Text = "コードNo " + WorkSpace.myPatient.Code;

                //　検査日時
                string exerciseDate = "";
                // The first 14 characters of the course folder name hold the date and time. A
                // shorter name throws, and the date shows the placeholder dashes.
                try { exerciseDate = System.IO.Path.GetFileName(folderCoursePath).Substring(0, 14); }
                catch { exerciseDate = ""; }
                if (exerciseDate != "")
                {
                    // Characters 0–3 give the year, 4–5 the month, 6–7 the day, 9–10 the hour and
                    // 12–13 the minute. Characters 8 and 11 are skipped as separators.
                    txt_date.Text = "計測日時" + "　" + exerciseDate.Substring(0, 4) + "/" + exerciseDate.Substring(4, 2) + "/" + exerciseDate.Substring(6, 2)
                        + " " + exerciseDate.Substring(9, 2) + ":" + exerciseDate.Substring(12, 2);
                }
                else
                {
                    txt_date.Text = "計測日時" + "　" + "ー/ー/ー";
                }

                //　QRcodeをきめる
                ImageSource img_QR_BitMap = DRABEVEL.Lib.QR_Reader_Helper.GenerateQRCode(DRABEVEL.Lib.QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, System.IO.Path.GetFileName(folderCoursePath)));
                // The QR code encodes the patient code together with the course folder name.
                img_QR.Source = img_QR_BitMap;
            }));

            //結果画像を取得する
            GetAllImages();

            //運動結果を取得する
            GetResult_OneLegRight();
            GetResult_OneLegLeft();
        }

        /// <summary>
        /// Reads the right-leg scores from the first file in subfolder 0 whose name contains
        /// "score.csv" and not ".Bak". The first row is skipped as a header. Each later row whose
        /// first column matches one of six labels appends column 1 and a unit to the matching text
        /// block. Because the value is appended, any text the block already has is kept in front of
        /// it. Rows with other labels are ignored, and any exception, including a null subfolder
        /// list, is swallowed.
        /// </summary>
        private void GetResult_OneLegRight()
        {
            try
            {
                if (folderCoursePath_Content.Length >= 1)
                {
                    string[] fileNames = Directory.GetFiles(folderCoursePath_Content[exerciseNumber_OneLegRight]);
                    foreach (var fileName in fileNames)
                    {
                        if (fileName.Contains("score.csv") && !fileName.Contains(".Bak"))
                        {
                            scoreExercisePath_OneLegRight = fileName;
                            break;
                        }
                    }
                }
                if (scoreExercisePath_OneLegRight != null && File.Exists(scoreExercisePath_OneLegRight))
                {
                    // The first ReadRow call discards the header. The loop then stops when ReadRow
                    // returns false.
                    var Reader = new CsvFileReader(scoreExercisePath_OneLegRight);
                    var row = new CsvRow();
                    Reader.ReadRow(row);
                    while (Reader.ReadRow(row))
                    {
                        switch (row[0])
                        {
                            case "体幹_前額面_最大右":
                                // The four trunk values get a degree sign, and the two shoulder
                                // movement values get "mm".
                                txtRight_bodyTrunk_RightMax.Text += row[1] + "°";
                                break;
                            case "体幹_前額面_最大左":
                                txtRight_bodyTrunk_LeftMax.Text += row[1] + "°";
                                break;
                            case "体幹_矢状面_最大前":
                                txtRight_bodyTrunk_FrontMax.Text += row[1] + "°";
                                break;
                            case "体幹_矢状面_最大後":
                                txtRight_bodyTrunk_BackMax.Text += row[1] + "°";
                                break;
                            case "右肩_前後_移動":
                                txtRight_ShoulderRightMove.Text += row[1] + "mm";
                                break;
                            case "左肩_前後_移動":
                                txtRight_ShoulderLeftMove.Text += row[1] + "mm";
                                break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same parsing as the right-leg reader, but for subfolder 1 and the txtLeft_ controls.
        /// Length must be at least 2 before index 1 is read.
        /// </summary>
        private void GetResult_OneLegLeft()
        {
            try
            {
                if (folderCoursePath_Content.Length >= 2)
                {
                    string[] fileNames = Directory.GetFiles(folderCoursePath_Content[exerciseNumber_OneLegLeft]);
                    foreach (var fileName in fileNames)
                    {
                        if (fileName.Contains("score.csv") && !fileName.Contains(".Bak"))
                        {
                            scoreExercisePath_OneLegLeft = fileName;
                            break;
                        }
                    }
                }
                if (scoreExercisePath_OneLegLeft != null && File.Exists(scoreExercisePath_OneLegLeft))
                {
                    var Reader = new CsvFileReader(scoreExercisePath_OneLegLeft);
                    var row = new CsvRow();
                    Reader.ReadRow(row);
                    while (Reader.ReadRow(row))
                    {
                        switch (row[0])
                        {
                            case "体幹_前額面_最大右":
                                txtLeft_bodyTrunk_RightMax.Text += row[1] + "°";
                                break;
                            case "体幹_前額面_最大左":
                                txtLeft_bodyTrunk_LeftMax.Text += row[1] + "°";
                                break;
                            case "体幹_矢状面_最大前":
                                txtLeft_bodyTrunk_FrontMax.Text += row[1] + "°";
                                break;
                            case "体幹_矢状面_最大後":
                                txtLeft_bodyTrunk_BackMax.Text += row[1] + "°";
                                break;
                            case "右肩_前後_移動":
                                txtLeft_ShoulderRightMove.Text += row[1] + "mm";
                                break;
                            case "左肩_前後_移動":
                                txtLeft_ShoulderLeftMove.Text += row[1] + "mm";
                                break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Any existing out.xps in the course folder is deleted first. gridToPrint_Vertical is then
        /// written into a new XPS file as one batch, and the file is passed to
        /// PrintDialog_ResultPage, which is shown modally.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Grid grid = this.gridToPrint_Vertical;
            if (File.Exists(folderCoursePath + @"\out.xps"))
            {
                File.Delete(folderCoursePath + @"\out.xps");
            }

            // The XPS document stays open while the print dialog is shown and is disposed only
            // after ShowDialog returns.
            using (System.Windows.Xps.Packaging.XpsDocument xpsD = new System.Windows.Xps.Packaging.XpsDocument(folderCoursePath + @"\out.xps", System.IO.FileAccess.ReadWrite))
            {

                System.Windows.Xps.XpsDocumentWriter xw = System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(xpsD);
                System.Windows.Documents.Serialization.SerializerWriterCollator vis = xw.CreateVisualsCollator();
                vis.BeginBatchWrite();
                vis.Write(gridToPrint_Vertical);
                vis.EndBatchWrite();

                PrintDialog_ResultPage Print = new PrintDialog_ResultPage(xpsD);
                Print.ShowDialog();
            }
            // After printing, this window is closed, the course result is closed through
            // CourseResultHelper, and screen 1 is switched to real-time.
            btnClose_Click(null, null);
            CourseResultHelper.Close_CourseResult();
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }

        /// <summary>
        /// The close runs on a short-lived thread that waits 100 ms and then calls Close through
        /// this window's dispatcher, so it can be requested from inside a dispatcher callback or
        /// from another thread.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            new Thread(() =>
            {
                Thread.Sleep(100);
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    Close();
                }));

            }).Start();
        }

        /// <summary>
        /// The tool panel is shown again and the screens are restored, whether capture finished,
        /// was canceled or timed out.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WorkSpace.NotShow_ToolPanel = false;
            BackToOriginalScreenState();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Lets SubScreen_Helper refresh again; Window_Loaded set the block.
            SubScreen_Helper.BlockRefresh = false;
        }

        /// <summary>
        /// Runs through the WorkSpace dispatcher, so both the capture thread and the UI thread can
        /// call it. Each screen goes back to color, depth or 3D with its saved angles; any other
        /// saved type leaves that screen as it is.
        /// </summary>
        private void BackToOriginalScreenState()
        {
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (originalScreenType == WorkSpace.ScreenType.VIDEO_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                }
                else if (originalScreenType == WorkSpace.ScreenType.DEPTH_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();
                }
                else if (originalScreenType == WorkSpace.ScreenType._3D)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(originalAngleX, originalAngleY, true);
                }

                if (originalScreenType2 == WorkSpace.ScreenType.VIDEO_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();
                }
                else if (originalScreenType2 == WorkSpace.ScreenType.DEPTH_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();
                }
                else if (originalScreenType2 == WorkSpace.ScreenType._3D)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(originalAngleX2, originalAngleY2, true);
                }
            }));
        }
    }
}
