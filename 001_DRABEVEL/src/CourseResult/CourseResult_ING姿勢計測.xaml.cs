/*
 * Builds a printable result page for the "ING姿勢計測" course from a course folder whose subfolders
 * are recorded takes. The constructor snapshots the current screen layout and reads Comment.txt
 * and the take list. Window_Loaded fills the header, disables both windows and starts a worker
 * thread. The worker analyses the first two takes for spine angles, then drives the shared
 * WorkSpace players and views to capture color, 3D fusion and 3D images through a flag handshake
 * with PrintDialog. Every end path (normal finish, the one-minute timer, cancel) restores the bone
 * colors, reloads the first unskipped take and puts the screens back through ChargeVideoAndReset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using DRABEVEL.Lib;
using DRABEVEL.Measure;
using Microsoft.Kinect;
using Color = System.Drawing.Color;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// Lógica de interacción para CourseResult_ING姿勢計測.xaml
    /// </summary>
    public partial class CourseResult_ING姿勢計測 : Window
    {
        /// <summary>
        /// Course folder passed to the constructor. Its own folder name supplies the date text and
        /// the QR payload, and its subfolders are the takes.
        /// </summary>
        private string folderCoursePath;

        /// <summary>
        /// Raw text of Comment.txt. It stays null when the file is missing or cannot be read.
        /// Window_Loaded shows only the text after the last ']' character.
        /// </summary>
        private string fileComment;
        /// <summary>
        /// Take folders by position. Index 0 and 1 are analysed for spine angles and fused in 3D,
        /// and index 2 is the take measured as 腰回し. A take whose folder contains a SKIP file is
        /// passed over at every use. This stays empty unless the constructor could read
        /// Comment.txt.
        /// </summary>
        private string[] folderCoursePath_Content = new string[0];
        /// <summary>
        /// One-minute watchdog. Window_Loaded starts it. The worker's normal finish, the cancel
        /// handler and its own Tick stop it.
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Screen-1 snapshot taken by SaveOriginalValues and used by BackToOriginalScreenState. The
        /// angles stay 0 when no 3D view existed at snapshot time.
        /// </summary>
        private WorkSpace.ScreenType originalScreenType;
        private ushort originalAngleX;
        private ushort originalAngleY;

        /// <summary>
        /// Same snapshot for screen 2, filled by the second block of SaveOriginalValues.
        /// </summary>
        private WorkSpace.ScreenType originalScreenType2;
        private ushort originalAngleX2;
        private ushort originalAngleY2;

        /// <summary>
        /// Deserialized from CourseInfoSubject.xml only when Comment.txt and that file both exist.
        /// It stays null when either is missing or parsing throws.
        /// </summary>
        private InfoSubjectXml infoSubjectXml;

        private byte version;

        /// <summary>
        /// Only ever set to true, by the timer Tick or by the cancel handler, and never reset for
        /// this window. The worker and every capture helper check it inside each wait loop and
        /// return early once it is set.
        /// </summary>
        private bool controlTime_ForceFinish;

        /// <summary>
        /// Bone colors as they were before Window_Loaded swapped white for DarkGray. All three end
        /// paths write them back to MainWindow.
        /// </summary>
        private Color boneColor_Live_OriginalValue;
        private Color boneColor_Play1_OriginalValue;
        private Color boneColor_Play2_OriginalValue;

        /// <summary>
        /// Records the view angles and the screen type shown on each screen so that
        /// BackToOriginalScreenState can return to them. Each screen's type is read from the player
        /// slot that currently feeds it. When that player control is null, the live type is used
        /// instead.
        /// </summary>
        public void SaveOriginalValues()
        {
            {
                ushort[] values = null;
                if (WorkSpace.workSpace_view1_3D != null)
                {
                    values = WorkSpace.workSpace_view1_3D.GetAnglesValues();
                    originalAngleX = values[0];
                    originalAngleY = values[1];
                }

                // Unless link mode 2 is active, screen 1 reads the Player1 slot. In link mode 2 it
                // reads the Player2 slot and checks workSpace_playerControl2 for null.
                if ((!(WorkSpace.LinkModo && WorkSpace.numLinkModo == 2))) // No Es modo Link
                {
                    if (WorkSpace.workSpace_playerControl1 != null)
                        originalScreenType = WorkSpace.screen1_Player1_Type;
                    else
                        originalScreenType = WorkSpace.screen1_Live_Type;
                }
                else
                {
                    if (WorkSpace.workSpace_playerControl2 != null)
                        originalScreenType = WorkSpace.screen1_Player2_Type;
                    else
                        originalScreenType = WorkSpace.screen1_Live_Type;
                }
            }

            {
                ushort[] values = null;
                if (WorkSpace.workSpace_view2_3D != null)
                {
                    values = WorkSpace.workSpace_view2_3D.GetAnglesValues();
                    originalAngleX2 = values[0];
                    originalAngleY2 = values[1];
                }

                // Mirror of the screen-1 rule. Link mode 1 makes screen 2 read the Player1 slot,
                // and otherwise it reads Player2.
                if ((!(WorkSpace.LinkModo && WorkSpace.numLinkModo == 1))) // No Es modo Link
                {
                    if (WorkSpace.workSpace_playerControl2 != null)
                        originalScreenType2 = WorkSpace.screen2_Player2_Type;
                    else
                        originalScreenType2 = WorkSpace.screen2_Live_Type;
                }
                else
                {
                    if (WorkSpace.workSpace_playerControl1 != null)
                        originalScreenType2 = WorkSpace.screen2_Player1_Type;
                    else
                        originalScreenType2 = WorkSpace.screen2_Live_Type;
                }
            }
        }

        /// <summary>
        /// SaveOriginalValues must run before anything changes the screens.
        /// folderCoursePath_Content is filled only when Comment.txt exists and can be read;
        /// otherwise it stays empty and Window_Loaded's worker finds no takes.
        /// </summary>
        public CourseResult_ING姿勢計測(string folderCoursePath, byte version = 1)
        {
            this.version = version;
            SaveOriginalValues();
            MainWindow.ChargeDataBinding(this);
            InitializeComponent();
            // The tool panel stays hidden while this window is open. Window_Closing sets the flag
            // back to false.
            WorkSpace.NotShow_ToolPanel = true;
            this.folderCoursePath = folderCoursePath;

            var filenameComment = Path.Combine(folderCoursePath, "Comment.txt");
            // The take list and CourseInfoSubject.xml are read only when Comment.txt exists. A
            // read failure is logged at Debug level and leaves fileComment null and the take list
            // empty.
            if (File.Exists(filenameComment))
            {
                try
                {
                    TextReader t = new StreamReader(filenameComment);
                    fileComment = t.ReadToEnd();
                    t.Close();
                    folderCoursePath_Content = Directory.GetDirectories(folderCoursePath);

                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                }

                string filenameInfoSubject = Path.Combine(folderCoursePath, "CourseInfoSubject.xml");
                if (File.Exists(filenameInfoSubject))
                {
                    try
                    {
                        infoSubjectXml = InfoSubjectXml.Deserialize(filenameInfoSubject);
                    }
                    catch (Exception ex)
                    {
                        LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    }
                }
            }
        }

        /// <summary>
        /// Watchdog fired one minute after Window_Loaded without a normal finish. Setting the flag
        /// makes the worker return at its next check. The screens are then reset, this window is
        /// closed and an error alert built from the CourseResult_Error resources is shown.
        /// </summary>
        void dispatcherTimer_Tick(object sender,
            EventArgs e)
        {
            controlTime_ForceFinish = true;

            MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
            MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
            MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
            OpenTK_Body.Background = Color.Black;

            // The UI work runs inside a dispatcher call: re-enabling the window, stopping the
            // timer, reloading the first unskipped take, closing the wait dialog and re-enabling
            // the main window.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                IsEnabled = true;
                dispatcherTimer.Stop();
                ChargeVideoAndReset();
                waitDialog.Close();
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                   {
                       IsEnabled = true;
                   }));
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    MainWindow.myMainWindows.IsEnabled = true;
                }));
            }));
            // btnClose_Click closes the window after a 100 ms delay on a separate thread, so the
            // alert below is created first.
            btnClose_Click(null, null);
            new AlertDialog(Application.Current.TryFindResource("CourseResult_Error_Title").ToString(),
                Application.Current.TryFindResource("CourseResult_Error_Message").ToString(),
                AlertDialog.typeButton.OK, false).Show();
        }

        /// <summary>
        /// Non-modal progress dialog owned by this window. Its cancel event is routed to
        /// WaitDialog_sendCancelPressed.
        /// </summary>
        private WaitDialog waitDialog;
        /// <summary>
        /// Worker started in Window_Loaded. The cancel handler polls IsAlive on it.
        /// </summary>
        private Thread mainThread;
        /// <summary>
        /// Frame range of the take last passed to analice_spine. Each call overwrites it, and only
        /// that method reads it.
        /// </summary>
        private long init_frame;
        private long end_Frame;

        /// <summary>
        /// Fills the page header and disables this window and the main window. It then starts the
        /// worker that captures the images and values. The worker runs in a fixed order: analyse
        /// takes 0 and 1, capture take 0 color, capture the 3D fusion, capture take 1 color, write
        /// the spine angles, then handle take 2.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Stays blocked until Window_Closed clears it.
            SubScreen_Helper.BlockRefresh = true;

            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                string comment = "";
                try
                {
                    // Keeps only the text after the last ']' and drops every line break. With
                    // "[x]ab\r\ncd" this gives "abcd". With no ']', LastIndexOf returns -1, so
                    // nothing is removed. A null fileComment throws and the comment becomes empty.
                    comment = fileComment.Remove(0, fileComment.LastIndexOf("]") + 1);
                    comment = System.Text.RegularExpressions.Regex.Replace(comment, @"\r\n?|\n", "");
                }
                catch
                {
                    comment = "";
                }
                txt_patientCode.Text = "コードNo " + WorkSpace.myPatient.Code;

                try
                {
                    txt_CourseName.Text = "ING姿勢計測";

                    if (comment != "")
                        txt_comment.Text += comment;

                }
                catch
                {

                }

                string str1 = "";
                try
                {
                    // Takes the first 14 characters of the course folder name. A shorter name
                    // throws, and the fallback text below is shown.
                    str1 = Path.GetFileName(folderCoursePath).Substring(0, 14);
                }
                catch
                {
                    str1 = "";
                }
                // Characters 0-3, 4-5 and 6-7 are joined with '/', and characters 9-10 and 12-13
                // with ':'. Characters 8 and 11 act as separators and are skipped.
                if (str1 != "")
                    txt_date.Text = "計測日時　" + str1.Substring(0, 4) + "/" + str1.Substring(4, 2) +
                                    "/" + str1.Substring(6, 2) + " " + str1.Substring(9, 2) +
                                    ":" + str1.Substring(12, 2);

                else
                    txt_date.Text = "計測日時　ー/ー/ー";


                // The QR image encodes the patient code together with the course folder name
                // through the version-1 info builder.
                ImageSource img_qr = QR_Reader_Helper.GenerateQRCode(QR_Reader_Helper.GenerateQRCodeInfo_Version1(WorkSpace.myPatient.Code, Path.GetFileName(folderCoursePath)));
                img_QR.Source = img_qr;
            }));

            waitDialog = new WaitDialog(true);
            waitDialog.sendCancelPressed += new WaitDialog.cancelPressed(WaitDialog_sendCancelPressed);

            waitDialog.Owner = this;

            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // new TimeSpan(0, 1, 0) means zero hours, one minute and zero seconds, so the timer
            // fires after 60 seconds.
            dispatcherTimer.Interval = new TimeSpan(0, 1, 0);
            dispatcherTimer.Start();
            // Both windows stay disabled until an end path re-enables them.
            IsEnabled = false;

            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(delegate { MainWindow.myMainWindows.IsEnabled = false; }));
            boneColor_Live_OriginalValue = MainWindow.boneColor_Live;
            boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
            boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;

            // Bones drawn in white are switched to DarkGray, because the body background is set to
            // WhiteSmoke below. The originals were saved just above.
            if (MainWindow.boneColor_Live == Color.White)
            {
                MainWindow.boneColor_Live = Color.DarkGray;
            }
            if (MainWindow.boneColor_Play1 == Color.White)
            {
                 MainWindow.boneColor_Play1 = Color.DarkGray;
            }
            if (MainWindow.boneColor_Play2 == Color.White)
            {
                MainWindow.boneColor_Play2 = Color.DarkGray;
            }
            OpenTK_Body.Background = Color.WhiteSmoke;

            // Worker thread. It talks to WPF objects only through Dispatcher.Invoke calls and
            // checks controlTime_ForceFinish in every wait loop. The analysis runs first, before
            // any player is switched.
            mainThread = new Thread(new ThreadStart(delegate
            {
                long numFrame_front = -1;
                double[] spineAngle_front = null;

                long numFrame_lateral = -1;
                double[] spineAngle_lateral = null;

                // analice_spine gives the first frame that holds a body, or -1 if no frame does,
                // plus two angles, or null when no frame had a body.
                if ((folderCoursePath_Content.Length > 0) && (!File.Exists(folderCoursePath_Content[0] + "\\SKIP")))
                {
                    spineAngle_front = analice_spine(folderCoursePath_Content[0], out numFrame_front);
                }

                if ((folderCoursePath_Content.Length > 1) && (!File.Exists(folderCoursePath_Content[1] + "\\SKIP")))
                {
                    spineAngle_lateral = analice_spine(folderCoursePath_Content[1], out numFrame_lateral);
                }

                if (controlTime_ForceFinish) return;

                if ((folderCoursePath_Content.Length > 0) && (!File.Exists(folderCoursePath_Content[0] + "\\SKIP")))
                {
                    // Busy-waits in 10 ms steps, pumping messages, until player 1 exists and
                    // reports a loaded video.
                    while ((null == WorkSpace.workSpace_playerControl1) || (!WorkSpace.workSpace_playerControl1.IsVideoCharged))
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) return;
                    }

                    // Take 0 is reloaded only when another take is selected. IsVideoCharged is
                    // cleared before the load request so that the following wait ends only after
                    // the new file reports loaded, not on the stale flag.
                    if (CourseResultHelper.SelectedItem != 0)
                    {
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(delegate
                            {
                                WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                                CourseResultHelper.SelectedItem = 0;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(
                                    folderCoursePath_Content[0],
                                    CourseResultHelper.CourseResult_title);
                            }));
                        while ((null == WorkSpace.workSpace_playerControl1) || (!WorkSpace.workSpace_playerControl1.IsVideoCharged))
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }
                    }

                    // A 500 ms pause after loading, before capturing the color frame.
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(500);
                    try
                    {
                        // GetImage_Color returns a frozen image or null. On null, img_1 keeps its
                        // previous source.
                        ImageSource imgAux = GetImage_Color();
                        if (null != imgAux)
                            Dispatcher.Invoke(DispatcherPriority.Normal,
                                new Action(delegate
                                {
                                    img_1.Source = imgAux;
                                    System.Windows.Forms.Application.DoEvents();
                                }));
                    }
                    catch
                    {
                    }
                }

                if (controlTime_ForceFinish) return;

                try
                {
                    // The fusion capture needs both takes to have a frame with a body. For
                    // example, if take 1 never showed a body, numFrame_lateral stays -1 and img_2
                    // and img_4 are left unset.
                    if ((-1 != numFrame_front) && (-1 != numFrame_lateral))
                    {
                        ImageSource[] imgsAux = GetImage_3DFusion(numFrame_front, numFrame_lateral);
                        if (null != imgsAux)
                            Dispatcher.Invoke(DispatcherPriority.Normal,
                                new Action(delegate
                                {
                                    img_2.Source = imgsAux[0];
                                    img_4.Source = imgsAux[1];
                                    System.Windows.Forms.Application.DoEvents();
                                }));
                    }
                }
                catch
                {
                }

                if (controlTime_ForceFinish) return;

                // Same load-and-capture sequence for take 1, with the result placed in img_3.
                if ((folderCoursePath_Content.Length > 1) && (!File.Exists(folderCoursePath_Content[1] + "\\SKIP")))
                {
                    while ((null == WorkSpace.workSpace_playerControl1) || (!WorkSpace.workSpace_playerControl1.IsVideoCharged))
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) return;
                    }

                    if (CourseResultHelper.SelectedItem != 1)
                    {
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(delegate
                            {
                                WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                                CourseResultHelper.SelectedItem = 1;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(
                                    folderCoursePath_Content[1], CourseResultHelper.CourseResult_title);
                            }));

                        while ((null == WorkSpace.workSpace_playerControl1) || (!WorkSpace.workSpace_playerControl1.IsVideoCharged))
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }
                    }
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(500);
                    try
                    {
                        ImageSource imgAux = GetImage_Color();
                        if (null != imgAux)
                            Dispatcher.Invoke(DispatcherPriority.Normal,
                                new Action(delegate
                                {
                                    img_3.Source = imgAux;
                                    System.Windows.Forms.Application.DoEvents();
                                }));
                    }
                    catch
                    {
                    }
                }

                if (controlTime_ForceFinish) return;

                // Index 0 of each result goes to the spineFront text and index 1 to the
                // spineLateral text. The "N0" format rounds to a whole number, so 12.6 shows as
                // "13".
                if ((spineAngle_front != null) && (spineAngle_front.Length >= 2))
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(delegate
                        {
                            txt_spineFront_1.Text = spineAngle_front[0].ToString("N0");
                            txt_spineLateral_1.Text = spineAngle_front[1].ToString("N0");

                        }));
                }

                if ((spineAngle_lateral != null) && (spineAngle_lateral.Length >= 2))
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(delegate
                        {
                            txt_spineFront_2.Text = spineAngle_lateral[0].ToString("N0");
                            txt_spineLateral_2.Text = spineAngle_lateral[1].ToString("N0");

                        }));
                }

                if (controlTime_ForceFinish) return;

                // Take 2 is treated as a 腰回し measurement. Its color image goes to img_5, its 3D
                // image to img_6, and the X and Z spans are written into text.
                if ((folderCoursePath_Content.Length > 2) && (!File.Exists(folderCoursePath_Content[2] + "\\SKIP")))
                {
                    while ((null == WorkSpace.workSpace_playerControl1) || (!WorkSpace.workSpace_playerControl1.IsVideoCharged))
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) return;
                    }

                    // Reloading is skipped only when take 2 is already selected and the player-1
                    // measure control is exactly of type 腰回し. In every other case the take is
                    // reloaded with the cleared-flag wait.
                    if ((CourseResultHelper.SelectedItem == 2) && (null != MeasureHelper.measureControlPlay1) &&
                        (MeasureHelper.measureControlPlay1.GetType() == typeof (腰回し)))
                    {
                        //Do nothing
                    }
                    else
                    {
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                        {
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                            CourseResultHelper.SelectedItem = 2;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[2],
                                CourseResultHelper.CourseResult_title);
                        }));

                        while ((null == WorkSpace.workSpace_playerControl1) || (!WorkSpace.workSpace_playerControl1.IsVideoCharged))
                        {
                            Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }
                    }

                    // Waits until a measure control exists and, read as 腰回し, reports IsAnalized,
                    // so that MaxX, MinX, MaxZ and MinZ are final before they are read.
                    while ((MeasureHelper.measureControlPlay1 == null) ||
                           (!(MeasureHelper.measureControlPlay1 as 腰回し).IsAnalized))
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish) return;
                    }

                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(500);
                    try
                    {
                        ImageSource imgAux_Color = GetImage_Color();
                        Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(delegate
                            {
                                if (null != imgAux_Color)
                                    img_5.Source = imgAux_Color;
                                System.Windows.Forms.Application.DoEvents();
                            }));
                        ImageSource imgAux_3D = GetImage_3D();
                        Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(delegate
                            {
                                if (null != imgAux_3D)
                                    img_6.Source = imgAux_3D;
                                // The span is multiplied by 100, rounded and suffixed with "mm".
                                // For example, MaxX 0.35 and MinX 0.10 give 0.25 × 100 = 25, so
                                // "25mm" is appended to the existing text.
                                txt_MaxXDistant_1_Up.Text = txt_MaxXDistant_1_Up.Text +
                                                            ((((腰回し) MeasureHelper.measureControlPlay1).MaxX -
                                                              ((腰回し) MeasureHelper.measureControlPlay1).MinX) * 100)
                                                                .ToString("N0") + "mm";
                                txt_MaxZDistant_1_Up.Text = txt_MaxZDistant_1_Up.Text +
                                                            ((((腰回し) MeasureHelper.measureControlPlay1).MaxZ -
                                                              ((腰回し) MeasureHelper.measureControlPlay1).MinZ) * 100)
                                                                .ToString("N0") + "mm";
                                System.Windows.Forms.Application.DoEvents();
                            }));
                    }
                    catch
                    {
                    }
                }

                // Normal finish: restore the bone colors and background, stop the watchdog, reload
                // the first unskipped take and restore the screens. The wait dialog and both
                // windows are re-enabled or closed through their own dispatchers.
                MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
                MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
                OpenTK_Body.Background = Color.Black;

                dispatcherTimer.Stop();
                ChargeVideoAndReset();
                waitDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        waitDialog.Close();
                    }));

                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    IsEnabled = true;
                }));

                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(delegate { MainWindow.myMainWindows.IsEnabled = true; }));
            }));
            // The worker starts before the wait dialog is shown. Show is non-modal, so
            // Window_Loaded returns right away.
            mainThread.Start();
            waitDialog.Show();
        }

        /// <summary>
        /// Cancel from the wait dialog. It raises the stop flag and then waits on a new thread, so
        /// the UI thread is not blocked while the worker winds down.
        /// </summary>
        void WaitDialog_sendCancelPressed()
        {
            controlTime_ForceFinish = true;

            new Thread(new ThreadStart(delegate
            {
                if (null != mainThread)
                {
                    // Waits at most 60 × 500 ms = 30 seconds for the worker to exit, then carries
                    // on with the cleanup whether or not it has ended.
                    int numMax = 60;
                    while (mainThread.IsAlive)
                    {
                        Thread.Sleep(500);
                        numMax--;
                        if (0 == numMax)
                            break;
                    }
                }

                MainWindow.boneColor_Live = boneColor_Live_OriginalValue;
                MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
                OpenTK_Body.Background = Color.Black;

                // Same cleanup as the timer path, then the window closes through btnClose_Click.
                Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(delegate
                    {
                        dispatcherTimer.Stop();
                        ChargeVideoAndReset();
                        waitDialog.Close();
                        IsEnabled = true;
                        Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                        {
                            IsEnabled = true;
                        }));
                        MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new Action(delegate { MainWindow.myMainWindows.IsEnabled = true; }));
                        btnClose_Click(null, null);
                    }));
            })).Start();
        }

        /// <summary>
        /// Captures the current player-1 color frame. It switches menu 1 to color, saves and then
        /// turns off the bone and kagami tool options, and requests an image through the
        /// PrintDialog flags. It returns a frozen clone, or null on force-finish or any exception.
        /// The tool panel values are restored in every case.
        /// </summary>
        private ImageSource GetImage_Color()
        {
            ImageSource imgAux = null;
            try
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(delegate
                    {
                        // The Sleep runs inside the invoked delegate, so it pauses the WorkSpace
                        // dispatcher thread for 100 ms, not the worker.
                        WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                        Thread.Sleep(100);
                    }));
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(delegate
                    {
                        WorkSpace.workSpace_view1_color.ToolPanel_KeepValues();
                        WorkSpace.workSpace_view1_color.ToolPanel_BoneSelect(false);
                        WorkSpace.workSpace_view1_color.ToolPanel_KagamiSelect(false);
                    }));
                Thread.Sleep(100);

                // Handshake: the worker sets both flags and polls until both are cleared, then
                // reads PrintDialog.VideoImage. The flags are cleared by code outside this window.
                PrintDialog.GetVideoImage_Flag1 = true;
                PrintDialog.GetImage_Flag = true;
                while (PrintDialog.GetVideoImage_Flag1 || PrintDialog.GetImage_Flag)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish) return null;
                }

                // The clone is frozen so that the worker can hand it to this window's dispatcher.
                // A frozen Freezable can be used from any thread.
                imgAux = PrintDialog.VideoImage.Clone();
                imgAux.Freeze();
            }
            catch
            {
            }
            finally
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(delegate { WorkSpace.workSpace_view1_color.ToolPanel_RestoreValues(); }));
            }
            return imgAux;
        }

        /// <summary>
        /// Captures view 2 in 3D at angles (0, 270) after setting the tool panel to kagami off,
        /// bone mode 2, depth mode 0, zoom 27 and a scene move up by 3. The image kept is the one
        /// from the last of four handshakes. HudDirectionControl stays hidden only while the method
        /// runs.
        /// </summary>
        private ImageSource GetImage_3D()
        {
            ImageSource imgAux = null;
            try
            {
                // Turns link mode on with number 1 only when link mode is off and the number is
                // not already 1. Otherwise the link state is left as it is.
                if ((!WorkSpace.LinkModo) && (WorkSpace.numLinkModo != 1))
                {
                    WorkSpace.LinkModo = true;
                    WorkSpace.numLinkModo = 1;
                }

                HudDirectionControl.IsHide = true;
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(
                        delegate
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 270, true);
                            Thread.Sleep(100);
                        }));

                PrintDialog.GetFront3DImage_Flag2 = true;
                PrintDialog.GetImage_Flag = true;

                while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish)
                    {
                        HudDirectionControl.IsHide = false;
                        return null;
                    }
                }

                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(
                        delegate
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 270, true);
                            Thread.Sleep(100);
                        }));

                PrintDialog.GetFront3DImage_Flag2 = true;
                PrintDialog.GetImage_Flag = true;

                while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish)
                    {
                        HudDirectionControl.IsHide = false;
                        return null;
                    }
                }

                // The tool panel is adjusted only after two handshakes at the new angle. Its
                // earlier values are saved first so that the finally block can restore them.
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(
                        delegate
                        {
                            WorkSpace.workSpace_view2_3D.ToolPanel_KeepValues();
                            WorkSpace.workSpace_view2_3D.ToolPanel_KagamiSelect(false);
                            WorkSpace.workSpace_view2_3D.ToolPanel_BoneSelect(2);
                            WorkSpace.workSpace_view2_3D.ToolPanel_depth3DSelect(0);
                            WorkSpace.workSpace_view2_3D.Change3DZoomIn(27);
                            WorkSpace.workSpace_view2_3D.Move3DScene(WorkSpace_3DView.Direction.UP, 3);
                        }));

                PrintDialog.GetFront3DImage_Flag2 = true;
                PrintDialog.GetImage_Flag = true;

                while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish)
                    {
                        HudDirectionControl.IsHide = false;
                        return null;
                    }
                }

                PrintDialog.GetFront3DImage_Flag2 = true;
                PrintDialog.GetImage_Flag = true;

                while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (controlTime_ForceFinish)
                    {
                        HudDirectionControl.IsHide = false;
                        return null;
                    }
                }

                // Front3DImage2 is the output of the last handshake. It is frozen so that it can
                // cross threads, and an exception here leaves null.
                imgAux = PrintDialog.Front3DImage2;
                imgAux.Freeze();

            }
            catch
            {
            }
            finally
            {
                WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(delegate { WorkSpace.workSpace_view2_3D.ToolPanel_RestoreValues(); }));
                HudDirectionControl.IsHide = false;
            }
            return imgAux;
        }

        /// <summary>
        /// Builds two cropped fusion images from takes 0 and 1, each shown at its first frame with
        /// a body. Take 1 is loaded into player 2, both players are positioned on their frames, and
        /// both views are switched to 3D. Then two angle sets are captured with SpineBase as the
        /// fusion point. The result is null unless both crops succeed, and the tool panels and link
        /// mode are reset in every case.
        /// </summary>
        private ImageSource[] GetImage_3DFusion(long numFrame_1, long numFrame_2)
        {
            ImageSource[] imgsAux = new ImageSource[2];

            // Needs at least two takes with neither marked SKIP. Otherwise nothing is changed and
            // null is returned.
            if ((folderCoursePath_Content.Length > 1) && (!File.Exists(folderCoursePath_Content[0] + "\\SKIP")) &&
                (!File.Exists(folderCoursePath_Content[1] + "\\SKIP")))
            {
                try
                {
                    HudDirectionControl.IsHide = true;
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(delegate
                        {
                            // The loaded flag is cleared before requesting the file so that the
                            // wait below sees only the new load.
                            if (null != WorkSpace.workSpace_playerControl2)
                                WorkSpace.workSpace_playerControl2.IsVideoCharged = false;

                            WorkSpace.workSpace_View_Menu2.Force_SendPlayFileSlected(folderCoursePath_Content[1],
                                CourseResultHelper.CourseResult_title);

                        }));

                    while ((null == WorkSpace.workSpace_playerControl2) || (!WorkSpace.workSpace_playerControl2.IsVideoCharged))
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            HudDirectionControl.IsHide = false;
                            return null;
                        }
                    }

                    // numFrame_2 goes to player 2, which holds take 1, and numFrame_1 goes to
                    // player 1, which holds take 0.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(delegate
                        {
                            if (null != WorkSpace.workSpace_playerControl2)
                                WorkSpace.workSpace_playerControl2.GoToFrame(numFrame_2);

                            if (null != WorkSpace.workSpace_playerControl1)
                                WorkSpace.workSpace_playerControl1.GoToFrame(numFrame_1);
                        }));

                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(
                            delegate
                            {
                                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(270, 0, true);
                                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                                Thread.Sleep(100);
                            }));

                    // Captures start only after both 3D views report an active tool panel.
                    while ((null == WorkSpace.workSpace_view1_3D) || (!WorkSpace.workSpace_view1_3D.IsToolPanelActive))
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            HudDirectionControl.IsHide = false;
                            return null;
                        }
                    }

                    while ((null == WorkSpace.workSpace_view2_3D) || (!WorkSpace.workSpace_view2_3D.IsToolPanelActive))
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            HudDirectionControl.IsHide = false;
                            return null;
                        }
                    }

                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetFront3DImage_Flag2 = true;

                    while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            HudDirectionControl.IsHide = false;
                            return null;
                        }
                    }

                    // Saves both tool panels before changing them: bone mode 1, depth mode 0 and
                    // kagami off on both views, with fusion turned on only in view 1.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(
                            delegate
                            {
                                WorkSpace.workSpace_view1_3D.ToolPanel_KeepValues();
                                WorkSpace.workSpace_view2_3D.ToolPanel_KeepValues();

                                WorkSpace.workSpace_view1_3D.ToolPanel_BoneSelect(1);
                                WorkSpace.workSpace_view1_3D.ToolPanel_depth3DSelect(0);
                                WorkSpace.workSpace_view1_3D.ToolPanel_KagamiSelect(false);
                                WorkSpace.workSpace_view1_3D.ToolPanel_FusionSelect(true);

                                WorkSpace.workSpace_view2_3D.ToolPanel_BoneSelect(1);
                                WorkSpace.workSpace_view2_3D.ToolPanel_depth3DSelect(0);
                                WorkSpace.workSpace_view2_3D.ToolPanel_KagamiSelect(false);
                            }));
                    Thread.Sleep(100);

                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(
                            delegate
                            {
                                // First angle set at (0, 0). The fusion point is set before each
                                // of the two handshakes, and the image from the second handshake
                                // is kept.
                                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(0, 0, true);
                                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, true);
                                Thread.Sleep(100);
                            }));

                    WorkSpace.workSpace_view1_3D.Set_FusionPoint(JointType.SpineBase);



                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetFront3DImage_Flag1 = true;

                    while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            HudDirectionControl.IsHide = false;
                            return null;
                        }
                    }
                    

                    WorkSpace.workSpace_view1_3D.Set_FusionPoint(JointType.SpineBase);


                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetFront3DImage_Flag1 = true;

                    while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            HudDirectionControl.IsHide = false;
                            return null;
                        }
                    }

                    imgsAux[0] = PrintDialog.Front3DImage;

                    // Crops a tenth of the width from each side and a fifth of the height from the
                    // bottom. For a 1000 × 800 image, n = 160 and n2 = 100, so the kept rectangle
                    // is x 100, y 0, 800 wide and 640 high. A source that is not a BitmapImage
                    // throws here and leaves the slot null.
                    int n = (int) imgsAux[0].Height/5;
                    int n2 = (int) imgsAux[0].Width / 10;
                    imgsAux[0] = new CroppedBitmap((BitmapImage) imgsAux[0], new Int32Rect(n2, 0,
                        (int) imgsAux[0].Width - n2 * 2, (int) imgsAux[0].Height - n));
                    imgsAux[0].Freeze();


                    // Second angle set at (270, 0), captured with the same two-handshake pattern.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(
                            delegate
                            {
                                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(270, 0, true);
                                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(270, 0, true);
                                Thread.Sleep(100);
                            }));

                    WorkSpace.workSpace_view1_3D.Set_FusionPoint(JointType.SpineBase);


                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetFront3DImage_Flag1 = true;

                    while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            HudDirectionControl.IsHide = false;
                            return null;
                        }
                    }
                    

                    WorkSpace.workSpace_view1_3D.Set_FusionPoint(JointType.SpineBase);


                    PrintDialog.GetImage_Flag = true;
                    PrintDialog.GetFront3DImage_Flag1 = true;

                    while (PrintDialog.GetFront3DImage_Flag1 || PrintDialog.GetImage_Flag)
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                        if (controlTime_ForceFinish)
                        {
                            HudDirectionControl.IsHide = false;
                            return null;
                        }
                    }

                    imgsAux[1] = PrintDialog.Front3DImage;

                    // Reuses n and n2 from the first image, so both crops remove the same pixel
                    // margins.
                    imgsAux[1] = new CroppedBitmap((BitmapImage)imgsAux[1], new Int32Rect(n2, 0,
                        (int)imgsAux[1].Width - n2 * 2, (int)imgsAux[1].Height - n));
                    imgsAux[1].Freeze();
                }
                catch
                {
                }
                finally
                {
                    // Always restores both tool panels, takes menu 2 out of real-time mode, sets
                    // link mode 1 and shows the direction HUD again, even after an early return.
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(
                            delegate
                            {
                                WorkSpace.workSpace_view1_3D.ToolPanel_RestoreValues();
                                WorkSpace.workSpace_view2_3D.ToolPanel_RestoreValues();
                                WorkSpace.workSpace_View_Menu2.Force_SendChangeToRealTime(false);
                                WorkSpace.numLinkModo = 1;
                                WorkSpace.LinkModo = true;
                                HudDirectionControl.IsHide = false;
                            }));
                }
                // An early return or an exception leaves a slot null, and then the whole result is
                // null.
                if ((null == imgsAux[0]) || (null == imgsAux[1]))
                    return null;

                return imgsAux;
            }
            return null;
        }

        /// <summary>
        /// Reads the body file of one take frame by frame over its range. It returns the first two
        /// Euler angle values of the first frame that has a body, or null when no frame has one.
        /// numFrame_out receives the first frame index with joints, or -1 if there is none. The
        /// stream is closed in every case.
        /// </summary>
        private double[] analice_spine(string folderPath, out long numFrame_out)
        {
            numFrame_out = -1;

            bool firstTime = true;
            double spine1_x = 0;
            double spine1_z = 0;

            byte compressKinectFormat = 3;

            FileStream kinectBodyStream_Anterior = null;
            List<long> arrayPosition_AnteriorBoneFile = new List<long>();
            List<long> arrayPositionDepth_AnteriorBoneFile = new List<long>();

            short IDAktual = 0;

            try
            {
                long numChunk = 0;
                long numChunk2 = 0;
                TimeSpan kinectBodyTimeStamp = TimeSpan.Zero;
                Vector4 floorClipPlane = default(Vector4);
                ushort nBodyCount = 0;
                List<IReadOnlyDictionary<JointType, Joint>> myJoints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> lastKnownLeftHandState = new List<HandState>();
                List<HandState> lastKnownRightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                SpheresList oSpheresList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // The body file name uses exactly the 21 characters after the last backslash. A
                // shorter folder name throws out of this method.
                var nameFileComplete = folderPath.Substring(folderPath.LastIndexOf('\\') + 1, 21);


                string fileOpenName = "";
                fileOpenName = Path.Combine(folderPath, "Kinect-Body-" + nameFileComplete + ".kb");


                // Opens the stream and fills the per-frame byte offsets. The returned value is
                // used as the default last frame.
                var lastFrame =
                    BodyFile.PlayFileGeneric_Open(fileOpenName, ref kinectBodyStream_Anterior,
                        ref arrayPosition_AnteriorBoneFile,
                        ref compressKinectFormat);

                FileStateSave fileStateSave = new FileStateSave(folderPath + "\\FileState.info");

                // The FileState.info range is used only when both Start_Frame and End_Frame are
                // non-negative. Otherwise the whole file, from frame 0 to lastFrame, is read.
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 &&
                    fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    init_frame = fileStateSave.fileStateInfo.Start_Frame;
                    end_Frame = fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    init_frame = 0;
                    end_Frame = lastFrame;
                }


                for (long numFrame = init_frame; numFrame <= end_Frame; numFrame++)
                {
                    // Frames past the offset list or below zero are skipped, so a range larger
                    // than the file simply reads fewer frames.
                    if (numFrame < arrayPosition_AnteriorBoneFile.Count)
                    {
                        if (numFrame >= 0)
                        {
                            kinectBodyStream_Anterior.Seek(arrayPosition_AnteriorBoneFile[(int)numFrame],
                                SeekOrigin.Begin);
                            BodyFile.PlayFileGeneric_GetFrame(compressKinectFormat, kinectBodyStream_Anterior,
                                ref numChunk, ref numChunk2, ref kinectBodyTimeStamp, ref floorClipPlane,
                                ref nBodyCount, myJoints,
                                lastKnownLeftHandState, lastKnownRightHandState, jointOrientations);

                            if (myJoints.Count >= 1)
                            {
                                // Marks the first frame with joints. This frame is later used to
                                // position the players for the fusion images.
                                if (numFrame_out == -1)
                                    numFrame_out = numFrame;

                                IDAktual = KinectDrive.CalculateBodyID(1, myJoints);

                                MeasureHelper.Charge_NewJointsValues(ref oSpheresList, floorClipPlane, myJoints,
                                    lastKnownLeftHandState,
                                    lastKnownRightHandState, IDAktual);


                                // The angles are taken only once, from the first frame with
                                // nBodyCount above zero. Later frames are still read but do not
                                // change the result.
                                if (nBodyCount > 0)
                                {
                                    double[] values1 = oSpheresList.GetEulerAngle3(0, 20, 0, 0, 0, 0, true, true, true, true, false, false, false, false, null, null, null, false, false, false);

                                    if (firstTime)
                                    {
                                        firstTime = false;
                                        spine1_x = values1[0];
                                        spine1_z = values1[1];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                if (kinectBodyStream_Anterior != null)
                    kinectBodyStream_Anterior.Close();
            }
            // firstTime still set means no frame ever produced angles.
            if (firstTime)
                return null;

            return new[] { spine1_x, spine1_z };
        }

        /// <summary>
        /// Lays out grid1 at page size and writes gridToPrint_Vertical into out.xps in the course
        /// folder. It restores the grid size and shows the XPS in a modal preview. Whether or not
        /// that succeeds, it then closes this window and the course result and returns menu 1 to
        /// real time.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            try
            {
                grid1.Width = 794; // 8.26 inches --> 794 points
                grid1.Height = 1123; // 11.69 inches --> 1123  points
                InvalidateVisual();
                System.Windows.Forms.Application.DoEvents();
                // Any earlier out.xps is deleted so that a new package is created.
                if (File.Exists(folderCoursePath + "\\out.xps"))
                    File.Delete(folderCoursePath + "\\out.xps");
                using (var xpsd = new XpsDocument(folderCoursePath + "\\out.xps", FileAccess.ReadWrite))
                {
                    var xw = XpsDocument.CreateXpsDocumentWriter(xpsd);
                    var collator = xw.CreateVisualsCollator();
                    collator.BeginBatchWrite();
                    collator.Write(gridToPrint_Vertical);
                    collator.EndBatchWrite();

                    //Restore Original grid size.
                    grid1.Width = Double.NaN;
                    grid1.Height = Double.NaN;
                    InvalidateVisual(); //FORCE REFRESH ** VIDEO STREAM BACK **
                    System.Windows.Forms.Application.DoEvents();
                    // The preview is modal and runs inside the using block, so the document stays
                    // open until the preview closes.
                    new PrintDialog_ResultPage(xpsd).ShowDialog();
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                IsEnabled = true;
            }
            btnClose_Click(null, null);
            CourseResultHelper.Close_CourseResult();
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }

        /// <summary>
        /// Closes the window from a separate thread after a 100 ms delay, through the main window's
        /// dispatcher, so callers on any thread can use it.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            new Thread(new ThreadStart(delegate
            {
                System.Threading.Thread.Sleep(100);
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate { this.Close(); }));
            })).Start();
        }

        /// <summary>
        /// Shows the tool panel again. It restores view 1 by the Player1 screen type and view 2 by
        /// the screen1 Player2 type, picking the color or 3D view accordingly.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            WorkSpace.NotShow_ToolPanel = false;
            switch (WorkSpace.screen1_Player1_Type)
            {
                case WorkSpace.ScreenType.VIDEO_COLOR:
                    WorkSpace.workSpace_view1_color.ToolPanel_RestoreValues();
                    break;
                case WorkSpace.ScreenType._3D:
                    WorkSpace.workSpace_view1_3D.ToolPanel_RestoreValues();
                    break;
                default:
                    break;
            }

            switch (WorkSpace.screen1_Player2_Type)
            {
                case WorkSpace.ScreenType.VIDEO_COLOR:
                    WorkSpace.workSpace_view2_color.ToolPanel_RestoreValues();
                    break;
                case WorkSpace.ScreenType._3D:
                    WorkSpace.workSpace_view2_3D.ToolPanel_RestoreValues();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Restores the tool panels changed during capture and reloads the first take without a
        /// SKIP file into player 1. It then puts both screens back to the snapshot. Any exception
        /// ends the reset silently.
        /// </summary>
        private void ChargeVideoAndReset()
        {
            try
            {
                //Finaliza ToolPanel 3D FUSION
                try
                {
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(
                            delegate
                            {
                                WorkSpace.workSpace_view1_color.ToolPanel_RestoreValues();
                                WorkSpace.workSpace_view2_3D.ToolPanel_RestoreValues();
                            }));
                }
                catch
                {
                }

                string firstRecordedPath = null;
                int index = 0;
                // index counts the skipped takes before the first usable one. With takes [A with
                // SKIP, B, C], B is loaded and SelectedItem becomes 1.
                foreach (string path in folderCoursePath_Content)
                {
                    if (!File.Exists(path + "\\SKIP"))
                    {
                        firstRecordedPath = path;
                        break;
                    }
                    index++;
                }
                if (null != firstRecordedPath)
                {
                    WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(delegate
                        {
                            CourseResultHelper.SelectedItem = index;
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(firstRecordedPath,
                                CourseResultHelper.CourseResult_title);
                        }));
                    // This wait does not check controlTime_ForceFinish. It ends only when player 1
                    // reports the take loaded.
                    while ((null == WorkSpace.workSpace_playerControl1) || (!WorkSpace.workSpace_playerControl1.IsVideoCharged))
                    {
                        Thread.Sleep(10);
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                BackToOriginalScreenState();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lifts the refresh block that Window_Loaded set.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            SubScreen_Helper.BlockRefresh = false;
        }

        /// <summary>
        /// Switches each screen back to the type recorded by SaveOriginalValues, using the saved
        /// angles for 3D. Any other recorded type leaves that screen unchanged.
        /// </summary>
        private void BackToOriginalScreenState()
        {
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                    delegate
                    {
                        switch (originalScreenType)
                        {
                            case WorkSpace.ScreenType.DEPTH_COLOR:
                                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();
                                break;
                            case WorkSpace.ScreenType.VIDEO_COLOR:
                                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                                break;
                            case WorkSpace.ScreenType._3D:
                                WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(originalAngleX,
                                    originalAngleY, true);
                                break;
                            default:
                                break;
                        }

                        switch (originalScreenType2)
                        {
                            case WorkSpace.ScreenType.DEPTH_COLOR:
                                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();
                                break;
                            case WorkSpace.ScreenType.VIDEO_COLOR:
                                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();
                                break;
                            case WorkSpace.ScreenType._3D:
                                WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(originalAngleX2,
                                    originalAngleY2, true);
                                break;
                            default:
                                break;
                        }
                    }));
        }
    }
}
