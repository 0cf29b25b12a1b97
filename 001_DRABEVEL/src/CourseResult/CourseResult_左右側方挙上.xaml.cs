/*
 * Displays a result sheet for one course folder and saves what the user enters back into that
 * folder. The constructor records the current screen state of both workspace views. It then reads
 * the folder's comment text, subject XML and the score.csv paths from its subfolders, and uses the
 * version number to pick titles and credits. Window_Loaded fills the sheet and starts
 * GetAllImages. That method drives the shared WorkSpace views from a background thread and
 * requests snapshots through PrintDialog flags. It then shows the captured images and the score
 * rows, and it stops early when cancel or the 30-second timer sets controlTime_ForceFinish.
 * Printing writes the sheet to an XPS file, and closing writes the subject XML and comment file
 * and puts both screens back the way they were.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;

using System.IO;
using System.Threading;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_左右側方挙上.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_左右側方挙上 : Window
    {
        /// <summary>
        /// Shared by every instance of this window. It is used as the fallback measure number when
        /// none can be read from the comment file, and it is overwritten on closing with the number
        /// in the text box. Example: closing with "0000042" stores 42, so the next window without a
        /// readable number shows "0000043".
        /// </summary>
        static long SerialMeasureNo = 0;

        /// <summary>
        /// Course folder. Its subfolders are listed in the constructor, and the last segment of the
        /// path is parsed as the measurement date in Window_Loaded.
        /// </summary>
        private string folderCoursePath;
        /// <summary>
        /// Whole text of Comment.txt. It stays null when the file does not exist; the Remove call
        /// in Window_Loaded then throws, that exception is caught, and the serial number is used
        /// instead.
        /// </summary>
        private String fileComment;
        /// <summary>
        /// First score.csv found in subfolder 0 (versions 1, 2 and 4) or subfolder 2 (version 3).
        /// It stays null when no match is found, and then Window_Loaded never starts the image
        /// capture.
        /// </summary>
        private String scoreExercisePath;
        /// <summary>
        /// Set only for version 1, from subfolder 1. When it is null, File.Exists returns false and
        /// the evaluation line is collapsed.
        /// </summary>
        private String scoreEvaluationPath;
        /// <summary>
        /// Subfolders of the course folder, in the order Directory.GetDirectories returns them.
        /// Their index positions decide which folder holds the exercise score, the evaluation score
        /// and the snapshots.
        /// </summary>
        private String[] folderCoursePath_Content;
        /// <summary>
        /// Chooses the layout. Version 1 hides the subject fields. Versions 2 and 4 show them along
        /// with the exercise answer and alternate credits. Version 3 uses saved PNG snapshots and
        /// hides the exercise panels.
        /// </summary>
        byte version = 1;
        /// <summary>
        /// Stays null when CourseInfoSubject.xml is missing or fails to deserialize; Window_Loaded
        /// then selects the "not entered" entries.
        /// </summary>
        InfoSubjectXml infoSubjectXml;



        //元の表示状態を保存するための変数
        WorkSpace.ScreenType originalScreenType;
        /// <summary>
        /// Angles are refreshed only when the matching 3D view exists; otherwise the field keeps
        /// its previous value, which is zero for a new window.
        /// </summary>
        ushort originalAngleX, originalAngleY;
        WorkSpace.ScreenType originalScreenType2;
        ushort originalAngleX2, originalAngleY2;
        /// <summary>
        /// Records, for each of the two screens, which content type it shows and, for 3D, its X/Y
        /// angles, so BackToOriginalScreenState can reapply them after capture changes the views.
        /// It must run before anything switches a view, which is why the constructor calls it
        /// first.
        /// </summary>
        public void SaveOriginalValues()
        {
            ushort[] angleOriginal = null;

            if (WorkSpace.workSpace_view1_3D != null)
            {
                // Index 0 of the returned array is taken as the X angle and index 1 as the Y
                // angle, matching the argument order used later in sendChangeTo3D.
                angleOriginal = WorkSpace.workSpace_view1_3D.GetAnglesValues();
                originalAngleX = angleOriginal[0];
                originalAngleY = angleOriginal[1];
            }
            // In link mode with numLinkModo 2, screen 1 reports player 2's type. Otherwise it
            // reports player 1's type, or the live type when that player control is null.
            if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 2)
            {
                if (WorkSpace.workSpace_playerControl2 != null)
                    originalScreenType = WorkSpace.screen1_Player2_Type;
                else
                    originalScreenType = WorkSpace.screen1_Live_Type;
            }
            else
            {
                if (WorkSpace.workSpace_playerControl1 != null)
                    originalScreenType = WorkSpace.screen1_Player1_Type;
                else
                    originalScreenType = WorkSpace.screen1_Live_Type;
            }

            if (WorkSpace.workSpace_view2_3D != null)
            {
                angleOriginal = WorkSpace.workSpace_view2_3D.GetAnglesValues();
                originalAngleX2 = angleOriginal[0];
                originalAngleY2 = angleOriginal[1];
            }
            // Mirror of the screen 1 case: with numLinkModo 1, screen 2 takes player 1's type;
            // otherwise it takes player 2's type, or live when the player control is null.
            if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
            {
                if (WorkSpace.workSpace_playerControl1 != null)
                    originalScreenType2 = WorkSpace.screen2_Player1_Type;
                else
                    originalScreenType2 = WorkSpace.screen2_Live_Type;
            }
            else
            {
                if (WorkSpace.workSpace_playerControl2 != null)
                    originalScreenType2 = WorkSpace.screen2_Player2_Type;
                else
                    originalScreenType2 = WorkSpace.screen2_Live_Type;
            }
        }

        /// <summary>
        /// All folder reading is nested under the check for Comment.txt. When that file is missing,
        /// both score paths and infoSubjectXml stay null, so no capture runs and the subject fields
        /// start at their defaults.
        /// </summary>
        public CourseResult_左右側方挙上(string folderCoursePath, byte version = 1)
        {
            this.version = version;
            SaveOriginalValues();
            MainWindow.ChargeDataBinding(this);
            InitializeComponent();
            // Reset to false in Window_Closing.
            WorkSpace.NotShow_ToolPanel = true;

            this.folderCoursePath = folderCoursePath;
            string commentPath = System.IO.Path.Combine(folderCoursePath, "Comment.txt");
            if (System.IO.File.Exists(commentPath))
            {
                try
                {
                    //TXT FILE
                    System.IO.TextReader readerKakulin = new System.IO.StreamReader(commentPath);
                    fileComment = readerKakulin.ReadToEnd();
                    readerKakulin.Close();

                    // Any exception from the reads below is logged at debug level and the
                    // constructor continues. Fields not assigned before the failure stay null.
                    folderCoursePath_Content = Directory.GetDirectories(folderCoursePath);
                    // A file matches when its full path contains "score.csv" and does not contain
                    // ".Bak". Matching is a substring test, so the first qualifying entry in
                    // GetFiles order is used and the loop stops there.
                    if (version == 1 || version == 2 || version == 4)
                        if (folderCoursePath_Content.Length >= 1)
                        {
                            string[] fileScore = System.IO.Directory.GetFiles(folderCoursePath_Content[0]);
                            foreach (string ficheroScore in fileScore) //★foreach文
                            {
                                if (ficheroScore.Contains("score.csv") && !ficheroScore.Contains(".Bak"))
                                {
                                    scoreExercisePath = ficheroScore;
                                    break;
                                }
                            }//★foreach文
                        }
                    // Only version 1 has an evaluation score, and it is taken from the second
                    // subfolder.
                    if (version == 1 && folderCoursePath_Content.Length >= 2)
                    {
                        string[] fileScore = System.IO.Directory.GetFiles(folderCoursePath_Content[1]);
                        foreach (string ficheroScore in fileScore)//★foreach文
                        {
                            if (ficheroScore.Contains("score.csv") && !ficheroScore.Contains(".Bak"))
                            {
                                scoreEvaluationPath = ficheroScore;
                                break;
                            }
                        }//★foreach文
                    }
                    // Version 3 reads its score from the third subfolder. It collapses the
                    // exercise controls whether or not a score file is found.
                    if (version == 3)
                    {
                        if (folderCoursePath_Content.Length >= 3)
                        {
                            string[] fileScore = System.IO.Directory.GetFiles(folderCoursePath_Content[2]);
                            foreach (string ficheroScore in fileScore)//★foreach文
                            {
                                if (ficheroScore.Contains("score.csv") && !ficheroScore.Contains(".Bak"))
                                {
                                    scoreExercisePath = ficheroScore; break;
                                }
                            }//★foreach文
                        }
                        dp_Exercise.Visibility = System.Windows.Visibility.Collapsed;
                        info_Exercise.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }

                //XML FILE

                string InfoSubjectPath = System.IO.Path.Combine(folderCoursePath, "CourseInfoSubject.xml");
                // The subject XML is read only when Comment.txt exists, because this check sits
                // inside that branch.
                if (System.IO.File.Exists(InfoSubjectPath))
                {
                    //LOAD SUBJECT INFORMATION
                    try { infoSubjectXml = InfoSubjectXml.Deserialize(InfoSubjectPath); }
                    catch (Exception ex2) { LogOut.WriteLine(ex2.Message + Environment.NewLine + ex2.StackTrace, LogOut.LogLevel.Debug); }
                }
            }
            // Versions 2, 3 and 4 replace the title text. Version 1 keeps the title and credits
            // defined in the markup, and version 3 leaves the credit visibility unchanged.
            if (version == 2)
            {
                tb_ResultTitle.Text = "肩関節可動域測定会";
                tx1_SpCredits.Visibility = Visibility.Collapsed;
                tx3_SpCredits.Visibility = Visibility.Visible;

                tx2_SpCredits.Text = "";
                tx3_SpCredits.Text = "計測は、（株）minemexのMobile Motion Visualizer鑑（AKIRA）を使用しています。";
            }
            else if (version == 3)
                tb_ResultTitle.Text = "miravik　肩関節可動域測定会";
            else if (version == 4)
            {
                tb_ResultTitle.Text = "佐伯区民まつり　肩関節可動域測定会";
                tx1_SpCredits.Visibility = Visibility.Collapsed;
                tx3_SpCredits.Visibility = Visibility.Visible;

                tx2_SpCredits.Text = "実施　佐伯区まちづくり百人委員会高齢者活性化部会。";
                tx3_SpCredits.Text = "計測は、（株）minemexのMobile Motion Visualizer鑑（AKIRA）を使用しています。";
            }
        }


        WaitDialog waitDialog;
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Shows a cancelable wait dialog and starts a 30-second watchdog timer. It disables this
        /// window and the main window, then does the capture on a new thread. Every wait loop polls
        /// every 10 ms and returns as soon as controlTime_ForceFinish is set by the cancel handler
        /// or the timer. Those two handlers then do the cleanup that the early return skips.
        /// </summary>
        private void GetAllImages()
        {
            waitDialog = new WaitDialog(true);
            waitDialog.sendCancelPressed += new WaitDialog.cancelPressed(WaitDialog_sendCancelPressed);
            waitDialog.Owner = this;
            waitDialog.Show();
            waitDialog.Topmost = true;

            // The Tick handler is attached on every call. Window_Loaded calls this method once per
            // window instance.
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 30);
            dispatcherTimer.Start();

            // Both windows stay disabled while the views are being switched. They are re-enabled
            // at the end of the thread, or by the cancel or timeout handler.
            this.IsEnabled = false;
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.IsEnabled = false;
            }));

            if (version == 3 && scoreExercisePath == null)
                return;

            // The original bone colors are saved first, because the finish, cancel and timeout
            // paths all restore them. White bones become dark gray and the body background becomes
            // white smoke, so the skeleton stays visible in the captured images.
            boneColor_Live_OriginalValue = MainWindow.boneColor_Live;
            boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
            boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;
            if (MainWindow.boneColor_Live == System.Drawing.Color.White)
                MainWindow.boneColor_Live = System.Drawing.Color.DarkGray;
            if (MainWindow.boneColor_Play1 == System.Drawing.Color.White)
                MainWindow.boneColor_Play1 = System.Drawing.Color.DarkGray;
            if (MainWindow.boneColor_Play2 == System.Drawing.Color.White)
                MainWindow.boneColor_Play2 = System.Drawing.Color.DarkGray;
            OpenTK_Body.Background = System.Drawing.Color.WhiteSmoke;

            // Capture runs only when the first subfolder exists and has no "SKIP" file. Otherwise
            // the thread goes straight to the shared cleanup at the end.
            Thread thread = new Thread(new ThreadStart(() =>
             {
                 if (folderCoursePath_Content.Length >= 1 && File.Exists(folderCoursePath_Content[0] + "\\SKIP") == false)
                 {
                     // Waits until player 1 exists and reports its video as loaded. DoEvents pumps
                     // pending Windows Forms messages between polls.
                     while (!(WorkSpace.workSpace_playerControl1 != null && WorkSpace.workSpace_playerControl1.IsVideoCharged))
                     {
                         Thread.Sleep(10);
                         System.Windows.Forms.Application.DoEvents();
                         if (controlTime_ForceFinish)
                             return;
                     }
                     System.Windows.Forms.Application.DoEvents();
                     Thread.Sleep(100);
                     // Waits until both views report exactly one player.
                     while (WorkSpace.workSpace_view1.Get_NumPlayer() != 1 || WorkSpace.workSpace_view2.Get_NumPlayer() != 1)
                     {
                         Thread.Sleep(10);
                         System.Windows.Forms.Application.DoEvents();
                         if (controlTime_ForceFinish)
                             return;
                     }
                     // View 1 is switched to color and view 2 to a 3D view at angles (0, 0). Both
                     // calls are marshalled to the workspace dispatcher because they change UI
                     // controls.
                     WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                     {
                         WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                     }));
                     WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                     {
                         WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                     }));
                     Thread.Sleep(100);
                     // KeepValues stores the tool panel settings before depth and mirror are
                     // changed here. RestoreValues puts them back after the capture, or in the
                     // cancel and timeout handlers.
                     WorkSpace.workSpace_view1_color.ToolPanel_KeepValues();
                     WorkSpace.workSpace_view2_3D.ToolPanel_KeepValues();
                     WorkSpace.workSpace_view2_3D.ToolPanel_depth3DSelect(2);
                     WorkSpace.workSpace_view2_3D.ToolPanel_KagamiSelect(true);
                     WorkSpace.workSpace_view1_color.ToolPanel_KagamiSelect(true);
                     Thread.Sleep(100);

                     if (version != 3)
                     {
                         // Request and wait handshake: a type flag and GetImage_Flag are set, and
                         // the loop waits until PrintDialog has cleared both. The result is then
                         // read from PrintDialog.VideoImage.
                         PrintDialog.GetVideoImage_Flag1 = true; PrintDialog.GetImage_Flag = true;
                         while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                         {
                             Thread.Sleep(10); System.Windows.Forms.Application.DoEvents();
                             if (controlTime_ForceFinish)
                                 return;
                         }
                         // Clone and Freeze keep a frozen copy of the first frame. The copy can be
                         // read across threads and is not changed when the next capture replaces
                         // VideoImage.
                         ColorVideo_FirstImage = PrintDialog.VideoImage.Clone(); ColorVideo_FirstImage.Freeze();


                         // Seeks player 1 to its last frame and busy-waits until the reported
                         // frame number reaches Max_NumFrame, so the next capture shows the final
                         // pose.
                         if (WorkSpace.workSpace_playerControl1 != null)
                         {
                             WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                             {
                                 WorkSpace.workSpace_playerControl1.GoToFrame(WorkSpace.workSpace_playerControl1.Max_NumFrame);
                             }));
                             while (WorkSpace.workSpace_playerControl1.NumFrame != WorkSpace.workSpace_playerControl1.Max_NumFrame)
                             {
                                 Thread.Sleep(10);
                                 if (controlTime_ForceFinish)
                                     return;
                             }
                         }

                         Thread.Sleep(100);
                         // Second color capture, taken from the last frame and kept as
                         // ColorVideo_LastImage.
                         PrintDialog.GetVideoImage_Flag1 = true; PrintDialog.GetImage_Flag = true;
                         while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                         {
                             Thread.Sleep(10); System.Windows.Forms.Application.DoEvents();
                             if (controlTime_ForceFinish)
                                 return;
                         }
                         ColorVideo_LastImage = PrintDialog.VideoImage.Clone(); ColorVideo_LastImage.Freeze();
                     }

                     // Two front 3D requests are made back to back. The result shown later is read
                     // from PrintDialog.Front3DImage2.
                     PrintDialog.GetFront3DImage_Flag2 = true; PrintDialog.GetImage_Flag = true;
                     while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                     {
                         Thread.Sleep(10); System.Windows.Forms.Application.DoEvents();
                         if (controlTime_ForceFinish)
                             return;
                     }
                     PrintDialog.GetFront3DImage_Flag2 = true; PrintDialog.GetImage_Flag = true;
                     while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                     {
                         Thread.Sleep(10); System.Windows.Forms.Application.DoEvents();
                         if (controlTime_ForceFinish)
                             return;
                     }

                     // Rotates view 2 to angles (90, 0) for the side capture, which is read later
                     // from Right3DImage2.
                     WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                     {
                         WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
                     }));
                     System.Windows.Forms.Application.DoEvents();
                     Thread.Sleep(100);

                     PrintDialog.GetRight3DImage_Flag2 = true; PrintDialog.GetImage_Flag = true;
                     while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                     {
                         Thread.Sleep(10); System.Windows.Forms.Application.DoEvents();
                         if (controlTime_ForceFinish)
                             return;
                     }
                     PrintDialog.GetRight3DImage_Flag2 = true; PrintDialog.GetImage_Flag = true;
                     while (PrintDialog.GetRight3DImage_Flag2 || PrintDialog.GetImage_Flag)
                     {
                         Thread.Sleep(10); System.Windows.Forms.Application.DoEvents();
                         if (controlTime_ForceFinish)
                             return;
                     }

                     // The top view at angles (0, 270) is captured only for versions other than 3.
                     // Only version 1 places it on the sheet.
                     if (version != 3)
                     {
                         WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                         {
                             WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 270, true);
                         }));
                         System.Windows.Forms.Application.DoEvents();
                         Thread.Sleep(100);

                         PrintDialog.GetTop3DImage_Flag2 = true; PrintDialog.GetImage_Flag = true;
                         while (PrintDialog.GetTop3DImage_Flag2 || PrintDialog.GetImage_Flag)
                         {
                             Thread.Sleep(10);
                             if (controlTime_ForceFinish)
                                 return;
                         }
                         PrintDialog.GetTop3DImage_Flag2 = true; PrintDialog.GetImage_Flag = true;
                         while (PrintDialog.GetTop3DImage_Flag2 || PrintDialog.GetImage_Flag)
                         {
                             Thread.Sleep(10);
                             if (controlTime_ForceFinish)
                                 return;
                         }
                     }

                     // The cast throws if measureControlPlay1 holds a different measure type. The
                     // analysis runs on this background thread on the first subfolder, before the
                     // score file is read on the UI thread.
                     DRABEVEL.Measure.左右側方挙上 MyMeasure = (DRABEVEL.Measure.左右側方挙上)DRABEVEL.Measure.MeasureHelper.measureControlPlay1;
                     MyMeasure.Analice(folderCoursePath_Content[0]);

                     // The first CSV row is skipped as a header. The next five rows fill, in
                     // order, right shoulder, left shoulder, estimated height, right front/back
                     // and left front/back, each from column index 2. Example: a third data row
                     // "x,y,165" shows 165 cm as the height. Later rows are counted but not
                     // displayed.
                     this.Dispatcher.Invoke(new Action(() =>
                     {
                         if (scoreExercisePath != "" && System.IO.File.Exists(scoreExercisePath))
                         {
                             CsvFileReader reader = new CsvFileReader(scoreExercisePath);
                             CsvRow row = new CsvRow(); int add = 0;
                             reader.ReadRow(row);
                             while (reader.ReadRow(row))
                             {
                                 if (add == 0) { tb_ShoulderRight.Text = "【右肩】 " + row[2] + "°"; }
                                 else if (add == 1) { tb_ShoulderLeft.Text = "【左肩】 " + row[2] + "°"; }
                                 else if (add == 2) { tb_Height.Text = "【推定身長】 " + row[2] + "cm"; }
                                 else if (add == 3) { tb_FrontAngleRight.Text = "【右前後】 " + row[2] + "°"; }
                                 else if (add == 4) { tb_FrontAngleLeft.Text = "【左前後】 " + row[2] + "°"; }
                                 add++;
                             }
                         }
                     }));

                     // Bone colors and background go back to their saved values before the images
                     // are placed and the views restored.
                     MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
                     MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                     MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
                     OpenTK_Body.Background = System.Drawing.Color.Black;

                     // Fills the four image slots by version. Versions 2 and 4 use the two frozen
                     // frame copies. Version 1 uses VideoImage as it stands after the last
                     // capture, which is the final frame.
                     this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        if (version == 3)
                        {
                            image_3_Vertical.Source = PrintDialog.Front3DImage2; image_3_Vertical.Source.Freeze();
                            image_4_Vertical.Source = PrintDialog.Right3DImage2; image_4_Vertical.Source.Freeze();
                        }
                        else if (version == 2 || version == 4)
                        {
                            image_1_Vertical.Source = ColorVideo_FirstImage; image_2_Vertical.Source = ColorVideo_LastImage;
                            image_3_Vertical.Source = PrintDialog.Front3DImage2; image_3_Vertical.Source.Freeze();
                            image_4_Vertical.Source = PrintDialog.Right3DImage2; image_4_Vertical.Source.Freeze();
                        }
                        else
                        {
                            image_1_Vertical.Source = PrintDialog.VideoImage;
                            image_2_Vertical.Source = PrintDialog.Front3DImage2;
                            image_3_Vertical.Source = PrintDialog.Right3DImage2; image_3_Vertical.Source.Freeze();
                            image_4_Vertical.Source = PrintDialog.Top3DImage2; image_4_Vertical.Source.Freeze();
                        }
                    }));

                     // Restores the tool panel settings kept earlier and rewinds player 1 to frame
                     // 0.
                     WorkSpace.workSpace_view1_color.ToolPanel_RestoreValues();
                     WorkSpace.workSpace_view2_3D.ToolPanel_RestoreValues();
                     if (WorkSpace.workSpace_playerControl1 != null)
                     {
                         WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace.workSpace_playerControl1.GoToFrame(0);
                        }));
                     }

                 }

                 // Cleanup shared by a finished capture and the SKIP path. Early returns after a
                 // forced finish never reach it, because the cancel and timeout handlers do this
                 // work themselves.
                 dispatcherTimer.Stop();
                 BackToOriginalScreenState();
                 waitDialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                 {
                     waitDialog.Close();
                 }));
                 this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                 {
                     this.IsEnabled = true;
                 }));
                 MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                 {
                     MainWindow.myMainWindows.IsEnabled = true;
                 }));
                 // Brings the main window to the front and gives it focus. Setting Topmost on and
                 // off raises it above other windows without leaving it pinned. Any exception from
                 // this is ignored.
                 try
                 {
                     MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                     {
                         System.Windows.Input.Keyboard.Focus(MainWindow.myMainWindows);
                         MainWindow.myMainWindows.Activate();
                         MainWindow.myMainWindows.Topmost = true;
                         MainWindow.myMainWindows.Topmost = false;
                         MainWindow.myMainWindows.Focus();
                     }));
                 }
                 catch { }
             }));
            thread.Start();
        }
        /// <summary>
        /// Sets the force flag so the capture thread exits at its next poll, then restores the bone
        /// colors. On the UI thread it rewinds player 1, stops the timer, closes the wait dialog,
        /// restores the tool panels and re-enables both windows. It then closes this window, and
        /// Window_Closing restores the screen state.
        /// </summary>
        private void WaitDialog_sendCancelPressed()
        {
            controlTime_ForceFinish = true;
            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = System.Drawing.Color.Black;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                this.IsEnabled = true;
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        WorkSpace.workSpace_playerControl1.GoToFrame(0);
                    }));
                }
                dispatcherTimer.Stop();
                waitDialog.Close();
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    this.IsEnabled = true;
                }));
                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    try
                    {
                        WorkSpace.workSpace_view1_color.ToolPanel_RestoreValues();
                        WorkSpace.workSpace_view2_3D.ToolPanel_RestoreValues();
                    }
                    catch { }
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
            }));
            btnClose_Click(null, null);
        }
        /// <summary>
        /// Fires 30 seconds after GetAllImages starts if the thread has not stopped the timer yet.
        /// It performs the same shutdown as a cancel and then shows an error alert with title and
        /// message taken from the application resources.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            controlTime_ForceFinish = true;
            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = System.Drawing.Color.Black;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                this.IsEnabled = true;
                if (WorkSpace.workSpace_playerControl1 != null)
                {
                    WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        WorkSpace.workSpace_playerControl1.GoToFrame(0);
                    }));
                }
                dispatcherTimer.Stop();
                waitDialog.Close();
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    this.IsEnabled = true;
                }));
                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    try
                    {
                        WorkSpace.workSpace_view1_color.ToolPanel_RestoreValues();
                        WorkSpace.workSpace_view2_3D.ToolPanel_RestoreValues();
                    }
                    catch { }
                    MainWindow.myMainWindows.IsEnabled = true;
                }));

            }));
            btnClose_Click(null, null);
            new AlertDialog(Application.Current.TryFindResource("CourseResult_Error_Title").ToString(), Application.Current.TryFindResource("CourseResult_Error_Message").ToString(), 
                AlertDialog.typeButton.OK, false).Show();
        }

        /// <summary>
        /// Frozen copies of the first and last color frames. Only versions 2 and 4 put them on the
        /// sheet.
        /// </summary>
        ImageSource ColorVideo_FirstImage;
        ImageSource ColorVideo_LastImage;
        /// <summary>
        /// Set by cancel or timeout and read by every polling loop of the capture thread. It is
        /// never reset, so one window instance captures at most once.
        /// </summary>
        bool controlTime_ForceFinish = false;
        System.Drawing.Color boneColor_Live_OriginalValue;
        System.Drawing.Color boneColor_Play1_OriginalValue;
        System.Drawing.Color boneColor_Play2_OriginalValue;
        /// <summary>
        /// BlockRefresh stays true from load until Window_Closed. Everything below runs inside a
        /// Dispatcher.Invoke on this window's own dispatcher, so it runs in order on the UI thread.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SubScreen_Helper.BlockRefresh = true;
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                string psInfoMeasureNo = "";
                try
                {
                    // The bracketed prefix that Window_Closing writes is 11 characters long, so
                    // removing the first 11 leaves just the number. Example: prefix plus "0000042"
                    // gives "0000042", which parses and is shown with its leading zeros. Text that
                    // fails to parse falls back to the serial number.
                    psInfoMeasureNo = fileComment.Remove(0,11);
                    psInfoMeasureNo = psInfoMeasureNo.Replace("\\r\\n?|\\n", "");
                    int parsedNo;
                    if (int.TryParse(psInfoMeasureNo, out parsedNo) == false)
                        psInfoMeasureNo = "";
                }
                catch { psInfoMeasureNo = ""; }
                if (psInfoMeasureNo != "")
                { tbMeasureNo.Text = psInfoMeasureNo; }
                else
                {
                    // D7 pads to seven digits: a serial of 43 is shown as "0000043".
                    SerialMeasureNo++;
                    tbMeasureNo.Text = SerialMeasureNo.ToString("D7");
                }
                // Version 3 shows saved snapshots from the first two subfolders instead of live
                // captures. A missing file or subfolder is silently ignored.
                if (version == 3)
                {
                    try
                    {
                        image_1_Vertical.Source = ManageImage.LoadPngFileToBitmap(folderCoursePath_Content[0] + "\\SnapShot_0.png");
                        image_2_Vertical.Source = ManageImage.LoadPngFileToBitmap(folderCoursePath_Content[1] + "\\SnapShot_0.png");
                    }
                    catch { }
                }

                // Height is hidden until the user ticks the checkbox, whose handlers toggle both
                // texts and the height panel.
                cb_HeightInfo.IsChecked = false;
                tb_Height.Visibility = System.Windows.Visibility.Hidden;
                tb_Height_Advice.Visibility = Visibility.Hidden;
                tb_Height_Advice.Visibility = Visibility.Collapsed;
                // Version 1 hides the subject fields and leaves the combo boxes empty. Other
                // versions show them and fill the combos, where the item index is the byte saved
                // in the XML and index 0 means not entered.
                if (version == 1)
                {
                    info_MeasureNo.Visibility = System.Windows.Visibility.Collapsed;
                    info_Sex.Visibility = System.Windows.Visibility.Collapsed;
                    info_Age.Visibility = System.Windows.Visibility.Collapsed;
                    info_Exercise.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    info_MeasureNo.Visibility = System.Windows.Visibility.Visible;
                    info_Sex.Visibility = System.Windows.Visibility.Visible;
                    info_Age.Visibility = System.Windows.Visibility.Visible;
                    if (version == 2 || version == 4)
                        info_Exercise.Visibility = System.Windows.Visibility.Visible;

                    cbxSex.Items.Add("未入力");
                    cbxSex.Items.Add("男性");
                    cbxSex.Items.Add("女性");
                    if (infoSubjectXml == null) { cbxSex.SelectedIndex = 0; } else { cbxSex.SelectedIndex = infoSubjectXml.Sex; }


                    cbxAge.Items.Add("未入力");
                    cbxAge.Items.Add("10代");
                    cbxAge.Items.Add("20代");
                    cbxAge.Items.Add("30代");
                    cbxAge.Items.Add("40代");
                    cbxAge.Items.Add("50代");
                    cbxAge.Items.Add("60代");
                    cbxAge.Items.Add("70代");
                    cbxAge.Items.Add("80代");
                    if (infoSubjectXml == null) { cbxAge.SelectedIndex = 0; } else { cbxAge.SelectedIndex = infoSubjectXml.Age; }

                    if (infoSubjectXml == null) { rb_ExerciseNA.IsChecked = true; }
                    else
                    {
                        // Stored values 0, 1 and 2 map to not entered, yes and no. Any other value
                        // leaves every radio button unchecked.
                        switch (infoSubjectXml.ExerciseDo)
                        {
                            case 0: rb_ExerciseNA.IsChecked = true; break;
                            case 1: rb_ExerciseYES.IsChecked = true; break;
                            case 2: rb_ExerciseNO.IsChecked = true; break;
                            default: break;
                        }
                    }
                }

                try
                {
                    // The last segment of the folder path is read as a date and time. Characters
                    // 0–3 are the year, 4–5 the month, 6–7 the day, 9–10 the hour and 12–13 the
                    // minute, with positions 8 and 11 skipped. A name shorter than 14 characters
                    // throws; the error is logged and the date text is left as it was.
                    string date = folderCoursePath.Substring(folderCoursePath.LastIndexOf('\\') + 1);
                    tb_Date.Text = "【測定日時】 " + date.Substring(0, 4) + "年" + date.Substring(4, 2) + "月" + date.Substring(6, 2) + "日　" +
                     date.Substring(9, 2) + ":" + date.Substring(12, 2);
                }
                catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }

                // The image area takes whatever is left of a 1030-unit height after the info and
                // credit panels. The SizeChanged handler keeps this value current.
                sp_Images_Vertical.Height = 1030 - (sp_PatientInfo_Vertical.ActualHeight + sp_credits.ActualHeight);


                // Capture starts only when an exercise score file was found.
                if (scoreExercisePath != null)
                    GetAllImages();

                // Each data row adds a type label chosen from column 2, parsed as a float and cast
                // to byte. Example: "3.0" becomes 3 and adds the C-type label. A parse failure
                // falls back to 1, values outside 1–4 add nothing, and several rows append several
                // labels.
                if (scoreEvaluationPath != "" && System.IO.File.Exists(scoreEvaluationPath))
                {
                    tb_Evaluation.Text = "【トレーナーによる判定】 あなたは ";

                    CsvFileReader reader = new CsvFileReader(scoreEvaluationPath);
                    CsvRow row = new CsvRow(); int add = 0;
                    reader.ReadRow(row);
                    while (reader.ReadRow(row))
                    {
                        byte indiceEvaluacion = 1;
                        try { indiceEvaluacion = (byte)Single.Parse(row[2]); }
                        catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }
                        switch (indiceEvaluacion)
                        {
                            case 1: tb_Evaluation.Text += "[Aタイプ：胸がかたいタイプ]"; break;
                            case 2: tb_Evaluation.Text += "[Bタイプ：背中がかたいタイプ]"; break;
                            case 3: tb_Evaluation.Text += "[Cタイプ：首が前に出るタイプ]"; break;
                            case 4: tb_Evaluation.Text += "[理想的]"; break;
                            default: break;
                        }
                        add++;
                    }
                    tb_Evaluation.Text += " です。";
                }
                else
                {
                    tb_Evaluation.Visibility = System.Windows.Visibility.Collapsed;
                }
            }));
        }
        private void cb_HeightInfo_Checked(object sender, RoutedEventArgs e)
        {
            tb_Height.Visibility = System.Windows.Visibility.Visible;
            tb_Height_Advice.Visibility = Visibility.Visible;
            dp_Height.Visibility = Visibility.Visible;
        }
        private void cb_HeightInfo_Unchecked(object sender, RoutedEventArgs e)
        {
            tb_Height.Visibility = System.Windows.Visibility.Hidden;
            tb_Height_Advice.Visibility = Visibility.Hidden;
            dp_Height.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Writes the vertical sheet grid to out.xps in the course folder and shows it modally in
        /// the print dialog. After the dialog closes it closes this window, calls the helper's
        /// close, and switches view 1 back to real time.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            Grid gridToPrint = gridToPrint_Vertical;

            // Any out.xps left from an earlier print is deleted, so the document is opened
            // ReadWrite as a new file rather than over old content.
            if (File.Exists(folderCoursePath + "\\out.xps"))
            {
                File.Delete(folderCoursePath + "\\out.xps");
            }

            using (XpsDocument doc =
                    new XpsDocument(folderCoursePath + "\\out.xps", FileAccess.ReadWrite))
            {
                XpsDocumentWriter writer =
                      XpsDocument.CreateXpsDocumentWriter(doc);
                writer.Write(gridToPrint);

                PrintDialog_ResultPage enhe = new PrintDialog_ResultPage(doc);
                enhe.ShowDialog();
            }

            btnClose_Click(null, null);
            CourseResultHelper.Close_CourseResult();
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }

        /// <summary>
        /// Closes the window from a short-lived thread after 100 ms. The calling handler returns
        /// first, and Close then runs on the UI thread and raises Window_Closing.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Thread thread = new Thread(new ThreadStart(() =>
            {
                Thread.Sleep(100);

                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        this.Close();
                    }));
            }));
            thread.Start();
        }
        /// <summary>
        /// Saves the subject fields to CourseInfoSubject.xml. With empty combo boxes (version 1),
        /// SelectedIndex is -1, and the unchecked byte cast stores 255. If no radio button is
        /// checked, ExerciseDo keeps the default of a new InfoSubjectXml.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //GUARDAR EN XML
            InfoSubjectXml infoSubjectXmlGrabar = new InfoSubjectXml();
            infoSubjectXmlGrabar.MeasuramentNo = tbMeasureNo.Text;
            infoSubjectXmlGrabar.Sex = (byte)cbxSex.SelectedIndex;
            infoSubjectXmlGrabar.Age = (byte)cbxAge.SelectedIndex;
            if (rb_ExerciseNA.IsChecked == true) infoSubjectXmlGrabar.ExerciseDo = 0;
            else if (rb_ExerciseYES.IsChecked == true) infoSubjectXmlGrabar.ExerciseDo = 1;
            else if (rb_ExerciseNO.IsChecked == true) infoSubjectXmlGrabar.ExerciseDo = 2;

            string InfoSubjectPath = System.IO.Path.Combine(folderCoursePath, "CourseInfoSubject.xml");
            InfoSubjectXml.Serialize(InfoSubjectPath, infoSubjectXmlGrabar);


            //GUARDAR COMENTARIO
            string commentPath = System.IO.Path.Combine(folderCoursePath, "Comment.txt");
            System.IO.TextWriter writer = new System.IO.StreamWriter(commentPath);
            // Writes the same 11-character prefix that Window_Loaded strips, followed by the
            // number, overwriting any previous comment.
            writer.Write("[肩関節可動域測定会]" + tbMeasureNo.Text);
            writer.Close();

            //SerialMeasureNo
            try
            {
                // int.Parse throws on an empty box or on a number beyond the int range, which 22
                // digits can reach. That error is logged and the static serial keeps its value.
                SerialMeasureNo = int.Parse(tbMeasureNo.Text);
            }
            catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); }


            // Shows the tool panel again and returns both screens to the state recorded in the
            // constructor.
            WorkSpace.NotShow_ToolPanel = false;
            BackToOriginalScreenState();
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Re-enables the refresh that Window_Loaded blocked.
            SubScreen_Helper.BlockRefresh = false;
        }
        private void tbMeasureNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The measure number is cut to 22 characters with the caret at the end. The result is
            // then mirrored into the comment line on the printed sheet.
            if (tbMeasureNo.Text.Length > 22)
            {
                tbMeasureNo.Text = tbMeasureNo.Text.Substring(0, 22);
                tbMeasureNo.CaretIndex = 22;
            }
            tb_Comment.Text = "【測定No】 " + tbMeasureNo.Text;
        }
        private void cbxSex_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            tb_Sex.Text = "【性別】 " + cbxSex.SelectedItem?.ToString();
        }
        private void cbxAge_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            tb_Age.Text = "【年齢】 " + cbxAge.SelectedItem?.ToString();
        }

        private void rb_ExerciseGroup_Checked(object sender, RoutedEventArgs e)
        {
            // The radio button that raised the event is identified by its control name. Any name
            // other than the yes and no buttons is shown as not entered.
            if (((System.Windows.Controls.RadioButton)sender).Name == "rb_ExerciseNO")
                tb_Exercise.Text = "いいえ";
            else if (((System.Windows.Controls.RadioButton)sender).Name == "rb_ExerciseYES")
                tb_Exercise.Text = "はい";
            else
                tb_Exercise.Text = "未入力";
        }
        /// <summary>
        /// Each typed chunk of text must parse as an int, otherwise the input is swallowed, so
        /// letters and symbols cannot be typed into the measure number.
        /// </summary>
        private void tbMeasureNo_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            int result = 0;
            if (!int.TryParse(e.Text, out result))
                e.Handled = true;
        }

        /// <summary>
        /// Reapplies the screen types saved by SaveOriginalValues on the workspace dispatcher,
        /// using the saved angles for 3D. Types other than color, depth or 3D leave that screen as
        /// it is. After a normal capture this runs twice: once when the thread finishes and again
        /// in Window_Closing.
        /// </summary>
        private void BackToOriginalScreenState()
        {
            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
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
        private void sp_PatientInfo_Vertical_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // When the info and credit panels together reach 1030 or more, the image area height
            // is clamped to 0 instead of going negative.
            if (sp_PatientInfo_Vertical.ActualHeight + sp_credits.ActualHeight < 1030)
                sp_Images_Vertical.Height = 1030 - (sp_PatientInfo_Vertical.ActualHeight + sp_credits.ActualHeight);
            else
                sp_Images_Vertical.Height = 0;
        }
    }
}
