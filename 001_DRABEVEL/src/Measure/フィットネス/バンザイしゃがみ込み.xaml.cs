/*
 * Measures seven body angles for one tracked person, either from the live view or from one of two
 * playback views, and shows them as text in this window and as labels and guide lines in an OpenGL
 * scene. Each frame the caller passes a SpheresList to UpdateInfo2 (through UpdateInfo or Paint),
 * which computes the angles into shared fields. It then queues them onto the text blocks, and
 * during a live course recording it can arm a five-second timer that presses the record button
 * when the spine base sinks far enough. For playback views, Window_Loaded runs AnalizeVideo, which
 * scans the recorded body file for the frame with the highest hand and the frame with the lowest
 * spine base. It measures the same seven angles at both frames and writes them to a score CSV
 * through RecordMaxScore. btnCSV_Click exports the angles of every frame in the player's selected
 * range to a CSV the user chooses, using the same sphere indices as the live calculation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Threading;
using DRABEVEL.Component;
using DRABEVEL.CourseResult;

namespace DRABEVEL.Measure.フィットネス
{
    /// <summary>
    /// バンザイしゃがみ込み.xaml の相互作用ロジック
    /// </summary>
    public partial class バンザイしゃがみ込み : Window, MeasureControl
    {
        /// <summary>
        /// Read through MeasureType; UpdateInfo2, btnCSV_Click and AnalizeVideo's callers compare
        /// it with MeasureControlType.MARKER, and only that value makes UpdateInfo2 compute angles
        /// or btnCSV_Click write data rows.
        /// </summary>
        private MeasureControlType measureType;
        /// <summary>
        /// Becomes true in Window_Loaded after AnalizeVideo returns for a playback view, even when
        /// the analysis swallowed an error inside.
        /// </summary>
        private bool isAnalized = false;
        /// <summary>
        /// 0 selects the live view, 1 and 2 select playback views. It picks the caption source, the
        /// player control read for CSV and analysis, and the MeasureHelper slot cleared on close.
        /// </summary>
        private byte typeScreen;
        /// <summary>
        /// Bare measurement title; it is appended to the caption and becomes the score file name
        /// "&lt;title&gt;_score.csv" in RecordMaxScore.
        /// </summary>
        private string title;
        /// <summary>
        /// Caption text as shown; it is also embedded in the default CSV file name offered by
        /// btnCSV_Click.
        /// </summary>
        private string windowsTitle;

        /// <summary>
        /// The seven angle fields below hold the most recent result of UpdateInfo2.
        /// WriteInfo_Thread displays them, and btnReset_Click sets them back to zero.
        /// </summary>
        double spineSagittal;
        double ShoulderRight;
        double ShoulderLeft;
        double armSagittalRight;
        double armSagittalLeft;
        double ankleRight;
        double ankleLeft;

        /// <summary>
        /// Becomes true once the spine base has dropped past the threshold and the countdown was
        /// requested. It returns to false when the body rises back before the timer fires, or on
        /// reset.
        /// </summary>
        bool AutoStop;
        /// <summary>
        /// Position of sphere 0 captured by the first UpdateInfo2 call after construction or reset;
        /// it is the baseline for the auto-stop depth test.
        /// </summary>
        Vector3 initialSpineBase;

        /// <summary>
        /// Non-null only while an auto-stop countdown is pending; the Tick handler, the rise-back
        /// branch and CancelAutoStopTime all null it after stopping it.
        /// </summary>
        DispatcherTimer automaticStop_Timer = null;

        public MeasureControlType MeasureType { get { return measureType; } }
        public bool IsMovable { get; set; }

        public bool IsAnalized { get { return isAnalized; } }
        /// <summary>
        /// The setter stores the text first, then marshals the TextBlock update to its dispatcher
        /// so the property can be set from a non-UI thread.
        /// </summary>
        public string WindowsTitle
        {
            get { return windowsTitle; }
            set
            {
                windowsTitle = value;
                txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        txtTitle.Text = windowsTitle;
                    }));
            }
        }

        /// <summary>
        /// Initial value is overwritten by the constructor; false disables the auto-stop block in
        /// UpdateInfo2 entirely.
        /// </summary>
        private bool isAutoStop = true;

        /// <summary>
        /// InitializeComponent must run first because the switch below writes to txtTitle, btnCSV
        /// and btnClose.
        /// </summary>
        public バンザイしゃがみ込み(string title, byte typeScreen, bool isAutoStop)
        {
            InitializeComponent();

            this.title = title;
            this.typeScreen = typeScreen;
            this.isAutoStop = isAutoStop;


            // A typeScreen outside 0 to 2 leaves the caption as defined in XAML, and windowsTitle
            // then copies that text.
            switch (typeScreen)
            {
                case 0:
                    txtTitle.Text = "LIVE " + title;
                    // CSV export needs a recorded file, so it is disabled for the live view.
                    // btnCSV_Click also returns early for typeScreen 0. Closing is blocked while a
                    // course is running.
                    btnCSV.IsEnabled = false;
                    if (CourseExecuteHelper.courseExecuteActive)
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

            // Assigned to the field, not the property, so no second dispatcher round trip happens
            // during construction.
            windowsTitle = txtTitle.Text;

            // Every overlay toggle starts switched on; ViewActive_Reset restores this state later.
            viewData1.Active = true;
            viewData2.Active = true;
            viewData3.Active = true;
            viewData4.Active = true;
            viewData5.Active = true;
            viewData6.Active = true;
            viewData7.Active = true;
            

            // A null entry means no analysis result exists yet, which makes RecordMaxScore return
            // without creating a file.
            parts[0] = null;
        }

        /// <summary>
        /// Set back to true by btnReset_Click so the next update re-captures the spine base
        /// baseline.
        /// </summary>
        bool initial = true;
        /// <summary>
        /// Gate for UpdateInfo2. When false, one call does no work and only sets it back to true;
        /// Paint uses this to make the next plain update skip once.
        /// </summary>
        bool updateInfo = true;

        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        /// <summary>
        /// Passes zero width and height, so UpdateInfo2 computes and displays the angles without
        /// any OpenGL drawing.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            UpdateInfo2(sphereList);
        }

        /// <summary>
        /// Computes the seven angles from the sphere positions, draws the enabled overlays when a
        /// render size is given, and updates the text and auto-stop state. Angles are computed only
        /// for the MARKER measure type.
        /// </summary>
        public void UpdateInfo2(SpheresList sphereList, float angleX = 0f, float angleY = 0f, int resolution_w = 0, int resolution_h = 0, bool kagami = true)
        {
            if (updateInfo)
            {
                bool targetDisplayDraw = false;

                // Zero for both width and height means there is no render target; for example
                // UpdateInfo passes 0 and 0, so every draw flag below becomes false.
                if (resolution_w == 0 && resolution_h == 0)
                {
                    targetDisplayDraw = false;
                }
                else
                {
                    targetDisplayDraw = true;
                }

                if (measureType == MeasureControlType.MARKER)
                {
                    // Angle at sphere 8 between spheres 9 and 20, as computed by
                    // CheckAngle_Spheres; the left side repeats this with spheres 4 and 5.
                    ShoulderRight = sphereList.CheckAngle_Spheres(8, 9, 20);
                    if (targetDisplayDraw && viewData2.Active)
                    {
                        // Arc_line returns the point where the angle label is anchored; the text
                        // is drawn inside a pushed matrix so the translation and rotations do not
                        // leak into later drawing.
                        Vector3 p = _3D_geometric.Arc_line(sphereList.GetPositionSphere(8),
                            sphereList.GetPositionSphere(9),
                            sphereList.GetPositionSphere(20),
                            ShoulderRight, 1f, 30);
                        GL.PushMatrix();
                        GL.Translate(p.X, p.Y, p.Z);
                        // Rotates the label back by the view angle, reduced modulo 360. For
                        // example, angleX 390 gives 390 % 360 = 30, so the label is rotated by 330
                        // degrees about Y.
                        float aX = 360f - (angleX % 360f);
                        GL.Rotate(aX, 0, 1, 0);
                        float aY = 360f - (angleY % 360f);
                        GL.Rotate(aY, 1, 0, 0);

                        _2DTextDisplay textDisplay;

                        string wk = ((ShoulderRight).ToString("N0") + "°");
                        // Text surface is the size of the render target, with an 85 by 30 text box
                        // in white at size 24.
                        textDisplay = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(85, 30), System.Drawing.Color.White, 24);
                        textDisplay.AddLine(wk, new System.Drawing.PointF(0, 0), 0);

                        // With kagami set, the label is offset +0.2 on X, otherwise -0.2, so it
                        // stays on the same visual side in both orientations.
                        if (kagami)
                        {
                            textDisplay.Draw3D(0.2, -0.2, 0, kagami, 1, 0.6);
                        }
                        else
                        {
                            textDisplay.Draw3D(-0.2, -0.2, 0, kagami, 1, 0.6);
                        }
                        GL.PopMatrix();
                    }

                    ShoulderLeft = sphereList.CheckAngle_Spheres(4, 5, 20);
                    if (targetDisplayDraw && viewData3.Active)
                    {
                        Vector3 p = _3D_geometric.Arc_line(sphereList.GetPositionSphere(4),
                            sphereList.GetPositionSphere(5),
                            sphereList.GetPositionSphere(20),
                            ShoulderLeft, 1f, 30);

                        GL.PushMatrix();
                        GL.Translate(p.X, p.Y, p.Z);
                        float aX = 360f - (angleX % 360f);
                        GL.Rotate(aX, 0, 1, 0);
                        float aY = 360f - (angleY % 360f);
                        GL.Rotate(aY, 1, 0, 0);


                        _2DTextDisplay textDisplay;

                        string wk = ((ShoulderLeft).ToString("N0") + "°");
                        textDisplay = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(85, 30), System.Drawing.Color.White, 24);
                        textDisplay.AddLine(wk, new System.Drawing.PointF(0, 0), 0);

                        if (kagami)
                        {
                            textDisplay.Draw3D(0.2, -0.2, 0, kagami, 1, 0.6);
                        }
                        else
                        {
                            textDisplay.Draw3D(-0.2, -0.2, 0, kagami, 1, 0.6);
                        }

                        GL.PopMatrix();
                    }

                    // Sagittal arm angles use bones 8-9 and 4-5 with the 270 division. They are
                    // always computed, but drawn only when a render target exists and the matching
                    // toggle is on.
                    armSagittalRight = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 8, 9, angleX, angleY, resolution_w, resolution_h, kagami, true, (targetDisplayDraw && viewData4.Active), SpheresList.TypeOfAngleDivision._270, true);
                    armSagittalLeft = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 4, 5, angleX, angleY, resolution_w, resolution_h, kagami, false, (targetDisplayDraw && viewData5.Active), SpheresList.TypeOfAngleDivision._270, true);
                    // When drawn, an orange reference line also runs from sphere 14 straight up or
                    // down to the height of sphere 13, because B takes A's X and Z. For example, A
                    // (0.1, 0.2, 1.5) and B (0.15, 0.6, 1.4) give a line to (0.1, 0.6, 1.5).
                    if (targetDisplayDraw && viewData7.Active)
                    {
                        ankleLeft = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 14, 13, angleX, angleY, resolution_w, resolution_h, kagami, false, viewData7.Active, SpheresList.TypeOfAngleDivision._180);

                        Vector3 A = sphereList.GetPositionSphere(14);
                        Vector3 B = sphereList.GetPositionSphere(13);
                        B.X = A.X;
                        B.Z = A.Z;
                        _3D_geometric.Line(ColorTranslator.FromHtml("Orange"), A.X, A.Y, A.Z, B.X, B.Y, B.Z, 255, 10);
                    }
                    else
                    {
                        // Same computation with drawing off, so ankleLeft stays current even when
                        // its overlay is hidden.
                        ankleLeft = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 14, 13, angleX, angleY, resolution_w, resolution_h, kagami, false, false, SpheresList.TypeOfAngleDivision._180);
                    }
                    if (targetDisplayDraw && viewData6.Active)
                    {
                        ankleRight = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 18, 17, angleX, angleY, resolution_w, resolution_h, kagami, true, (targetDisplayDraw && viewData6.Active), SpheresList.TypeOfAngleDivision._180);

                        Vector3 A = sphereList.GetPositionSphere(18);
                        Vector3 B = sphereList.GetPositionSphere(17);
                        B.X = A.X;
                        B.Z = A.Z;
                        _3D_geometric.Line(ColorTranslator.FromHtml("Orange"), A.X, A.Y, A.Z, B.X, B.Y, B.Z, 255, 10);
                    }
                    else
                    {
                        ankleRight = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 18, 17, angleX, angleY, resolution_w, resolution_h, kagami, true, false, SpheresList.TypeOfAngleDivision._180);
                    }
                    // The single & evaluates both bool operands, which gives the same result here
                    // as &&.
                    if (viewData1.Active & targetDisplayDraw)
                    {
                        spineSagittal = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 0, 20, angleX, angleY, resolution_w, resolution_h, kagami, true, true, SpheresList.TypeOfAngleDivision._180);

                        Vector3 A = sphereList.GetPositionSphere(0);
                        Vector3 B = sphereList.GetPositionSphere(20);
                        B.X = A.X;
                        B.Z = A.Z;
                        _3D_geometric.Line(ColorTranslator.FromHtml("Orange"), A.X, A.Y, A.Z, B.X, B.Y, B.Z, 255, 10);

                    }
                    else
                    {
                        spineSagittal = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 0, 20, angleX, angleY, resolution_w, resolution_h, kagami, true, false, SpheresList.TypeOfAngleDivision._180);
                    }
                    // A second vertical line starts at the spine base and reaches twice the spine
                    // height, because B.Y becomes B.Y + (B.Y - A.Y). For example, A.Y 0.9 and B.Y
                    // 1.4 give an end at 1.9.
                    if ((viewData1.Active || viewData2.Active) & targetDisplayDraw)
                    {
                        Vector3 A = sphereList.GetPositionSphere(0);
                        Vector3 B = sphereList.GetPositionSphere(20);
                        B.X = A.X;
                        B.Z = A.Z;
                        B.Y = B.Y + (B.Y - A.Y);
                        _3D_geometric.Line(ColorTranslator.FromHtml("Orange"), A.X, A.Y, A.Z, B.X, B.Y, B.Z, 255, 10);
                    }
                }

                // Runs once per construction or reset. If reading sphere 0 throws, the baseline
                // keeps its previous value, and the flag is cleared anyway, so no retry happens
                // until reset.
                if (initial)
                {
                    try
                    {
                        initialSpineBase = sphereList.GetPositionSphere(0);
                    }
                    catch
                    {

                    }
                    initial = false;
                }
                // Called on every non-skipped update, including non-MARKER ones, in which case it
                // shows the unchanged or zeroed fields.
                WriteInfo_Thread();

                // Auto-stop applies only to the live view during an active course while view 2 is
                // recording and the window was created with auto-stop enabled.
                if (typeScreen == 0 && CourseExecuteHelper.courseExecuteActive && WorkSpace.state_view2 == WorkSpace.State.RECORDING && isAutoStop)
                {
                    if (!AutoStop)
                    {
                        // Arms when the spine base Y is more than 0.20 below the baseline. For
                        // example, a baseline of 0.95 and a current value of 0.70 give a drop of
                        // 0.25, which starts the countdown.
                        if ((initialSpineBase.Y - sphereList.GetPositionSphere(0).Y) > 0.20)
                        {
                            AutoStop = true;
                            // The timer is built on the main window's dispatcher so its Tick runs
                            // there. The null check keeps a second countdown from starting if one
                            // is already pending.
                            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                            delegate ()
                            {
                                if (automaticStop_Timer == null)
                                {
                                    automaticStop_Timer = new DispatcherTimer(DispatcherPriority.Normal);
                                    // One countdown of 5000 ms, so the squat has to be held for
                                    // five seconds; the Tick handler stops the timer after its
                                    // first tick.
                                    automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(5000);
                                    automaticStop_Timer.Tick += AutomaticStop_Timer_Tick;
                                    automaticStop_Timer.Start();
                                }
                            }));
                        }
                    }
                    else
                    {
                        // While a countdown is pending, rising back within 0.20 of the baseline
                        // cancels it and clears AutoStop, so the next dip re-arms it. After the
                        // timer has fired and been nulled, AutoStop stays true and nothing re-arms
                        // until reset.
                        if (automaticStop_Timer != null)
                        {
                            if (!((initialSpineBase.Y - sphereList.GetPositionSphere(0).Y) > 0.20))
                            {
                                automaticStop_Timer.Stop();
                                automaticStop_Timer = null;
                                AutoStop = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached after Paint has cleared the flag; this call is skipped and the following
                // one runs normally.
                updateInfo = true;
            }
        }

        /// <summary>
        /// One-shot handler: the timer is stopped and dropped first. StopRecord_CaseFlag is raised
        /// before the record button press, and both happen only if view 2 is still recording.
        /// </summary>
        private void AutomaticStop_Timer_Tick(object sender, EventArgs e)
        {
            automaticStop_Timer.Stop();
            automaticStop_Timer = null;

            if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
            {
                WorkSpace.StopRecord_CaseFlag = true;
                WorkSpace.workSpace_RecordControl2.btRecPress();
            }
        }

        /// <summary>
        /// Forces a full computation with drawing for the given view, then clears updateInfo, so
        /// the next UpdateInfo or UpdateInfo2 call only re-enables the flag instead of recomputing.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            updateInfo = true;
            UpdateInfo2(sphereList, angleX, angleY, resolution_w, resolution_h, kagami);
            updateInfo = false;
        }

        /// <summary>
        /// Leaves the 2D overlay empty: this measurement draws nothing on the 2D view.
        /// </summary>
        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }

        /// <summary>
        /// A new thread is started for each call only to post the update to the window dispatcher.
        /// The field values are read when the posted delegate runs, so they can come from a later
        /// update than the one that queued them.
        /// </summary>
        private void WriteInfo_Thread()
        {
            Thread thread = new Thread(delegate ()
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    txtData1_Now.Text = spineSagittal.ToString("N0") + "°";
                    txtData2_Now.Text = ShoulderRight.ToString("N0") + "°";
                    txtData3_Now.Text = ShoulderLeft.ToString("N0") + "°";
                    txtData4_Now.Text = armSagittalRight.ToString("N0") + "°";
                    txtData5_Now.Text = armSagittalLeft.ToString("N0") + "°";
                    txtData6_Now.Text = ankleRight.ToString("N0") + "°";
                    txtData7_Now.Text = ankleLeft.ToString("N0") + "°";
                }));
            });
            thread.Start();
        }

        /// <summary>
        /// Clears the MeasureHelper reference that matches this window's view, so that slot no
        /// longer refers to a closed window, and empties the live comment.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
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
            WorkSpace.liveComment = "";
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Dragging by the window body is allowed only while IsMovable is set.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMovable)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Copies a header from the "MeasureControl_Current" resource followed by the seven name
        /// and current value pairs exactly as the text blocks show them, then returns focus to the
        /// main window.
        /// </summary>
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            _2DTextDisplay_ClipBoardManage clipBoard = new _2DTextDisplay_ClipBoardManage();

            clipBoard.Add(
                Application.Current.TryFindResource("MeasureControl_Current").ToString() + "　：" + Environment.NewLine +
                "    " + txtData1_Name.Text + txtData1_Now.Text + Environment.NewLine +
                "    " + txtData2_Name.Text + txtData2_Now.Text + Environment.NewLine +
                "    " + txtData3_Name.Text + txtData3_Now.Text + Environment.NewLine +
                "    " + txtData4_Name.Text + txtData4_Now.Text + Environment.NewLine +
                "    " + txtData5_Name.Text + txtData5_Now.Text + Environment.NewLine +
                "    " + txtData6_Name.Text + txtData6_Now.Text + Environment.NewLine +
                "    " + txtData7_Name.Text + txtData7_Now.Text
                );
            clipBoard.CopyToclipBoard = true;
            clipBoard.Flush();

            // Setting Topmost to true and then false brings the main window to the front without
            // leaving it pinned above other windows.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate ()
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Runs the reset button logic on this window's dispatcher so other threads can request a
        /// reset.
        /// </summary>
        public void Reset()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate ()
            {
                btnReset_Click(null, null);
            }));
        }

        /// <summary>
        /// Zeroes the displayed angles, forces a new spine base baseline on the next update and
        /// clears AutoStop. A pending timer is left to CancelAutoStopTime.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            spineSagittal = 0;
            ShoulderRight = 0;
            ShoulderLeft = 0;
            armSagittalRight = 0;
            armSagittalLeft = 0;
            ankleRight = 0;
            ankleLeft = 0;

            initial = true;

            AutoStop = false;

            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate ()
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Writes one CSV row per frame of the player's selected range from the recorded .kb body
        /// file. The first column is the frame number, followed by the seven angles with two
        /// decimals; dashes mark frames without a body or with a failed calculation.
        /// </summary>
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            byte bodyCount = 3;
            string fPath = "";
            FileStream bodyStream = null;
            FileStream depthStream = null;
            List<long> kbIndex = new List<long>();
            List<long> kiIndex = new List<long>();
            CsvFileWriter fw = null;
            short nowID = 0;
            string csvPath = "";

            // 計測結果のcsvファイルを出力する
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();

            dialog.Filter = "CSV File|*.csv";
            dialog.Title = "Save a CSV File";

            // An empty remembered value falls back to the application's document folder.
            if (MeasureHelper.beforeSelectedFolder == "")
            {
                dialog.InitialDirectory = HpgSettings.HpgDocFolder;
            }
            else
            {
                dialog.InitialDirectory = MeasureHelper.beforeSelectedFolder;
            }

            SpheresList markerSpheresList = null;

            long startF = 0;
            long endF = 0;

            // Only the two playback views have a file and a frame range; the live view returns
            // before any dialog is shown.
            if (typeScreen == 1)
            {
                startF = WorkSpace.workSpace_playerControl1.startFrame;
                endF = WorkSpace.workSpace_playerControl1.endFrame;
                fPath = WorkSpace.workSpace_playerControl1.FileName;
                nowID = MainWindow.ActiveBody1;
                if (measureType == MeasureControlType.MARKER)
                {
                    markerSpheresList = OpenTK_Body.GetCopyOfMarkerSpheresList(1);
                }
            }
            else if (typeScreen == 2)
            {
                startF = WorkSpace.workSpace_playerControl2.startFrame;
                endF = WorkSpace.workSpace_playerControl2.endFrame;
                fPath = WorkSpace.workSpace_playerControl2.FileName;
                nowID = MainWindow.ActiveBody2;
                if (measureType == MeasureControlType.MARKER)
                {
                    markerSpheresList = OpenTK_Body.GetCopyOfMarkerSpheresList(2);
                }
            }
            else
            {
                return;
            }

            // Suggested name is a fixed prefix, the patient code, the caption and the frame range,
            // for example "...-<code>-<caption>-10-250.csv" for frames 10 to 250.
            dialog.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + startF + "-" + endF + ".csv";

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // The full chosen file path, not just its folder, is stored and offered as
            // InitialDirectory the next time.
            if (dialog.FileName != "")
            {
                csvPath = dialog.FileName;

                MeasureHelper.beforeSelectedFolder = csvPath;
            }

            try
            {
                long frameId = 0;
                long frameOffset = 0;
                TimeSpan timeStamp = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 nowFloor = new Microsoft.Kinect.Vector4();
                ushort depthHeight = 0;
                List<IReadOnlyDictionary<JointType, Microsoft.Kinect.Joint>> now_jointsData = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> nowLeftHandState = new List<HandState>();
                List<HandState> nowRightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> now_jointsOrientationData = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
                HpgHough depthFloor = new HpgHough(MainWindow.MyKinectDrive);
                SpheresList boneList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Takes the 21 characters after the last backslash of the recording folder path.
                // Substring throws if fewer remain, and that exception leaves this method through
                // the finally block.
                string folderName = fPath.Substring(fPath.LastIndexOf('\\') + 1, 21);

                string kbPath = "";

                // csvの最初列にタイトル行をセットする
                fw = new CsvFileWriter(csvPath);

                CsvRow title = new CsvRow();
                // Header order fixes the column order of every data row: frame, spine, right
                // shoulder, left shoulder, right arm, left arm, right ankle, left ankle.
                title.Add(Application.Current.TryFindResource("Frame").ToString());
                title.Add(txtData1_Name.Text);
                title.Add(txtData2_Name.Text);
                title.Add(txtData3_Name.Text);
                title.Add(txtData4_Name.Text);
                title.Add(txtData5_Name.Text);
                title.Add(txtData6_Name.Text);
                title.Add(txtData7_Name.Text);
                fw.WriteRow(title);

                // Body file sits inside the recording folder as "Kinect-Body-<folderName>.kb".
                // Opening it fills kbIndex with one byte offset per frame and sets bodyCount.
                kbPath = System.IO.Path.Combine(fPath, "Kinect-Body-" + folderName + ".kb");
                long lastFrame = BodyFile.PlayFileGeneric_Open(kbPath, ref bodyStream, ref kbIndex, ref bodyCount);

                // Frames outside kbIndex are skipped silently, so a range past the end of the file
                // yields fewer rows than frames.
                for (long f = startF; f <= endF; f++)
                {
                    if (f < kbIndex.Count && f >= 0)
                    {
                        bodyStream.Seek(kbIndex[(int)f], System.IO.SeekOrigin.Begin);

                        // Fills the reused lists with the bodies of the frame at the current
                        // stream position, which is why each frame seeks to its indexed offset
                        // first.
                        BodyFile.PlayFileGeneric_GetFrame(bodyCount, bodyStream, ref frameId, ref frameOffset, ref timeStamp, ref nowFloor, ref depthHeight,
                         now_jointsData, nowLeftHandState, nowRightHandState, now_jointsOrientationData);
                        
                        if (measureType == MeasureControlType.MARKER)
                        {
                            CsvRow row = new CsvRow();
                            row.Add(f.ToString());

                            if (now_jointsData.Count >= 1)
                            {
                                try
                                {
                                    // Chooses which tracked body to use for this view, then loads
                                    // its joints into boneList, which the angle calls below read.
                                    nowID = KinectDrive.CalculateBodyID(typeScreen, now_jointsData);
                                    MeasureHelper.Charge_NewJointsValues(ref boneList, nowFloor, now_jointsData, nowLeftHandState, nowRightHandState, nowID);

                                    // The seven columns follow the header: the same calls as the live view, with
                                    // zero view angles and resolution and drawing switched off.
                                    row.Add(boneList.DrawCompareBonesOnPlane(2, -2, -2, 0, 20, 0, 0, 0, 0, true, true, false, SpheresList.TypeOfAngleDivision._180).ToString("N2"));
                                    row.Add(boneList.CheckAngle_Spheres(8, 9, 20).ToString("N2"));
                                    row.Add(boneList.CheckAngle_Spheres(4, 5, 20).ToString("N2"));
                                    row.Add(boneList.DrawCompareBonesOnPlane(2, -2, -2, 8, 9, 0, 0, 0, 0, true, true, false, SpheresList.TypeOfAngleDivision._270, true).ToString("N2"));
                                    row.Add(boneList.DrawCompareBonesOnPlane(2, -2, -2, 4, 5, 0, 0, 0, 0, true, false, false, SpheresList.TypeOfAngleDivision._270, true).ToString("N2"));
                                    row.Add(boneList.DrawCompareBonesOnPlane(2, -2, -2, 18, 17, 0, 0, 0, 0, true, true, false, SpheresList.TypeOfAngleDivision._180).ToString("N2"));
                                    row.Add(boneList.DrawCompareBonesOnPlane(2, -2, -2, 14, 13, 0, 0, 0, 0, true, false, false, SpheresList.TypeOfAngleDivision._180).ToString("N2"));
                                }
                                catch
                                {
                                    // Keeps the values already added and pads to eight cells. For
                                    // example, a failure after the third angle leaves the frame
                                    // and three values, then adds four dashes.
                                    while (row.Count < 8)
                                    {
                                        row.Add("ー");
                                    }
                                }
                            }
                            else
                            {
                                // No tracked body in this frame: all seven angle cells hold a dash
                                // so the columns stay aligned with the header.
                                row.Add("ー");
                                row.Add("ー");
                                row.Add("ー");
                                row.Add("ー");
                                row.Add("ー");
                                row.Add("ー");
                                row.Add("ー");
                            }

                            // Every row starts with its frame number, so this test always passes
                            // and each readable frame produces one row.
                            if (row.Count > 0)
                            {
                                fw.WriteRow(row);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (fw != null)
                {
                    fw.Close();
                    fw.Dispose();
                    fw = null;
                }

                if (bodyStream != null)
                {
                    bodyStream.Close();
                }
                if (depthStream != null)
                {
                    depthStream.Close();
                }

                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));
            }
        }

        /// <summary>
        /// Two snapshots of the same seven angles: the _1 fields are taken at the frame with the
        /// highest hand, the _2 fields at the frame with the lowest spine base.
        /// </summary>
        public class PartRecord
        {
            public long maxHandUpY_Frame;
            public double spineSagittal_1;
            public double shoulderRight_1;
            public double shoulderLeft_1;
            public double armSagittalRight_1;
            public double armSagittalLeft_1;
            public double ankleRight_1;
            public double ankleLeft_1;

            public long minSpineBaseY_Frame;
            public double spineSagittal_2;
            public double shoulderRight_2;
            public double shoulderLeft_2;
            public double armSagittalRight_2;
            public double armSagittalLeft_2;
            public double ankleRight_2;
            public double ankleLeft_2;
        }

        /// <summary>
        /// Single slot filled by AnalizeVideo and read by RecordMaxScore.
        /// </summary>
        PartRecord[] parts = new PartRecord[1];
  
        /// <summary>
        /// First pass: finds the two extreme frames in the stored range. Second pass: re-reads just
        /// those two frames and measures all seven angles at each. The whole result goes to
        /// RecordMaxScore, and any exception is swallowed.
        /// </summary>
        private void AnalizeVideo()
        {
            byte bodyCount = 3;
            string fPath = "";
            FileStream bodyStream = null;
            List<long> kbIndex = new List<long>();
            short nowID = 0;
            long startF = 0;
            long endF = 0;

            if (typeScreen == 1)
            {
                fPath = WorkSpace.workSpace_playerControl1.FileName;
            }
            else if (typeScreen == 2)
            {
                fPath = WorkSpace.workSpace_playerControl2.FileName;
            }
            else
            {
                return;
            }

            try
            {
                long frameId = 0;
                long frameOffset = 0;
                TimeSpan timeStamp = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 nowFloor = new Microsoft.Kinect.Vector4();
                ushort depthHeight = 0;
                List<IReadOnlyDictionary<JointType, Microsoft.Kinect.Joint>> now_jointsData = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> nowLeftHandState = new List<HandState>();
                List<HandState> nowRightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> now_jointsOrientationData = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
                HpgHough depthFloor = new HpgHough(MainWindow.MyKinectDrive);
                SpheresList boneList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                string folderName = fPath.Substring(fPath.LastIndexOf('\\') + 1, 21);

                string kbPath = "";

                kbPath = System.IO.Path.Combine(fPath, "Kinect-Body-" + folderName + ".kb");
                long lastFrame = BodyFile.PlayFileGeneric_Open(kbPath, ref bodyStream, ref kbIndex, ref bodyCount);

                long maxHandUpY_Frame = 0;
                long minSpineBaseY_Frame = 0;

                double spineBaseY = 0;
                double handUpY = 0;
                bool b_first = true;

                // Uses the range saved in FileState.info when both ends are non-negative;
                // otherwise the whole file from frame 0 to the last frame is analysed.
                FileStateSave wk = new FileStateSave(fPath + "\\FileState.info");
                if (wk.fileStateInfo.Start_Frame >= 0 &&
                    wk.fileStateInfo.End_Frame >= 0)
                {
                    startF = wk.fileStateInfo.Start_Frame;
                    endF = wk.fileStateInfo.End_Frame;
                }
                else
                {
                    startF = 0;
                    endF = lastFrame;
                }

                for (long f = startF; f <= endF; f++)
                {
                    if (f < kbIndex.Count && f >= 0)
                    {
                        bodyStream.Seek(kbIndex[(int)f], System.IO.SeekOrigin.Begin);

                        BodyFile.PlayFileGeneric_GetFrame(bodyCount, bodyStream, ref frameId, ref frameOffset, ref timeStamp, ref nowFloor, ref depthHeight,
                         now_jointsData, nowLeftHandState, nowRightHandState, now_jointsOrientationData);

                        if (now_jointsData.Count >= 1)
                        {
                            nowID = KinectDrive.CalculateBodyID(typeScreen, now_jointsData);
                            MeasureHelper.Charge_NewJointsValues(ref boneList, nowFloor, now_jointsData, nowLeftHandState, nowRightHandState, nowID);

                            // Frames with a zero depth height are ignored both in the search and
                            // in the measurement passes.
                            if (depthHeight > 0)
                            {
                                if (b_first)
                                {
                                    // Hand height is the higher Y of spheres 10 and 6. The strict
                                    // comparisons below keep the earliest frame when later frames
                                    // only tie the extreme.
                                    handUpY = (boneList.GetPositionSphere(10).Y > boneList.GetPositionSphere(6).Y) ? boneList.GetPositionSphere(10).Y : boneList.GetPositionSphere(6).Y;
                                    spineBaseY = boneList.GetPositionSphere(0).Y;

                                    maxHandUpY_Frame = f;
                                    minSpineBaseY_Frame = f;
                                    b_first = false;
                                }
                                else
                                {
                                    double handup = (boneList.GetPositionSphere(10).Y > boneList.GetPositionSphere(6).Y) ? boneList.GetPositionSphere(10).Y : boneList.GetPositionSphere(6).Y;
                                    if (handup > handUpY)
                                    {
                                        handUpY = handup;
                                        maxHandUpY_Frame = f;
                                    }

                                    if (boneList.GetPositionSphere(0).Y < spineBaseY)
                                    {
                                        spineBaseY = boneList.GetPositionSphere(0).Y;
                                        minSpineBaseY_Frame = f;
                                    }
                                }
                            }
                        }
                    }
                }

                // If no frame qualified, both extreme frames stay 0, so frame 0 is re-read and
                // measured. An empty index makes the Seek throw after parts[0] already exists, and
                // RecordMaxScore is then skipped.
                parts[0] = new PartRecord();
                parts[0].maxHandUpY_Frame = maxHandUpY_Frame;
                bodyStream.Seek(kbIndex[(int)maxHandUpY_Frame], System.IO.SeekOrigin.Begin);

                BodyFile.PlayFileGeneric_GetFrame(bodyCount, bodyStream, ref frameId, ref frameOffset, ref timeStamp, ref nowFloor, ref depthHeight,
                     now_jointsData, nowLeftHandState, nowRightHandState, now_jointsOrientationData);

                if (now_jointsData.Count >= 1)
                {
                    nowID = KinectDrive.CalculateBodyID(typeScreen, now_jointsData);
                    MeasureHelper.Charge_NewJointsValues(ref boneList, nowFloor, now_jointsData, nowLeftHandState, nowRightHandState, nowID);

                    if (depthHeight > 0)
                    {
                        // These shorter calls rely on the method's defaults for the drawing flag
                        // and division type, unlike the arm calls, which pass them explicitly.
                        parts[0].spineSagittal_1 = boneList.DrawCompareBonesOnPlane(2, -2, -2, 0, 20, 0, 0, 0, 0, true, true);

                        parts[0].shoulderRight_1 = boneList.CheckAngle_Spheres(8, 9, 20);
                        parts[0].shoulderLeft_1 = boneList.CheckAngle_Spheres(4, 5, 20);

                        parts[0].armSagittalRight_1 = boneList.DrawCompareBonesOnPlane(2, -2, -2,
                            8, 9, 0f, 0f, 0, 0, true, true, false, SpheresList.TypeOfAngleDivision._270, true);
                        parts[0].armSagittalLeft_1 = boneList.DrawCompareBonesOnPlane(2, -2, -2,
                            4, 5, 0f, 0f, 0, 0, true, false, false, SpheresList.TypeOfAngleDivision._270, true);

                        parts[0].ankleRight_1 = boneList.DrawCompareBonesOnPlane(2, -2, -2, 18, 17, 0f, 0f, 0, 0, true, true);
                        parts[0].ankleLeft_1 = boneList.DrawCompareBonesOnPlane(2, -2, -2, 14, 13, 0f, 0f, 0, 0, true, false);
                    }
                }

                parts[0].minSpineBaseY_Frame = minSpineBaseY_Frame;
                bodyStream.Seek(kbIndex[(int)minSpineBaseY_Frame], System.IO.SeekOrigin.Begin);

                BodyFile.PlayFileGeneric_GetFrame(bodyCount, bodyStream, ref frameId, ref frameOffset, ref timeStamp, ref nowFloor, ref depthHeight,
                     now_jointsData, nowLeftHandState, nowRightHandState, now_jointsOrientationData);

                if (now_jointsData.Count >= 1)
                {
                    nowID = KinectDrive.CalculateBodyID(typeScreen, now_jointsData);
                    MeasureHelper.Charge_NewJointsValues(ref boneList, nowFloor, now_jointsData, nowLeftHandState, nowRightHandState, nowID);

                    if (depthHeight > 0)
                    {
                        parts[0].spineSagittal_2 = boneList.DrawCompareBonesOnPlane(2, -2, -2, 0, 20, 0, 0, 0, 0, true, true);

                        parts[0].shoulderRight_2 = boneList.CheckAngle_Spheres(8, 9, 20);
                        parts[0].shoulderLeft_2 = boneList.CheckAngle_Spheres(4, 5, 20);

                        parts[0].armSagittalRight_2 = boneList.DrawCompareBonesOnPlane(2, -2, -2,
                            8, 9, 0f, 0f, 0, 0, true, true, false, SpheresList.TypeOfAngleDivision._270, true);
                        parts[0].armSagittalLeft_2 = boneList.DrawCompareBonesOnPlane(2, -2, -2,
                            4, 5, 0f, 0f, 0, 0, true, false, false, SpheresList.TypeOfAngleDivision._270, true);

                        parts[0].ankleRight_2 = boneList.DrawCompareBonesOnPlane(2, -2, -2, 18, 17, 0f, 0f, 0, 0, true, true);
                        parts[0].ankleLeft_2 = boneList.DrawCompareBonesOnPlane(2, -2, -2, 14, 13, 0f, 0f, 0, 0, true, false);
                    }
                }

                // Score file is written into the recording folder; it is reached only if both
                // measurement passes completed without an exception.
                RecordMaxScore(fPath);
            }
            catch
            {

            }
            finally
            {
                if (bodyStream != null)
                {
                    bodyStream.Close();
                }
            }
        }

        /// <summary>
        /// Writes a header row with the two chosen frame numbers, then seven rows of label, value
        /// at the hand-up frame and value at the squat frame, each formatted with two decimals.
        /// Exceptions are logged at debug level instead of propagating.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter csvFileWriter = null;

            try
            {
                if (parts[0] == null)
                {
                    return;
                }
                // An existing file with this name is handled by CsvFileWriter; the name depends
                // only on title, so repeated analysis targets the same file.
                csvFileWriter = new CsvFileWriter(path + "\\" + title + "_score.csv");

                CsvRow row = new CsvRow();
                row.Add("計測");
                row.Add("バンザイ（フレーム" + parts[0].maxHandUpY_Frame + "）");
                row.Add("しゃがみ込み（フレーム" + parts[0].minSpineBaseY_Frame + "）");
                csvFileWriter.WriteRow(row);

                row = new CsvRow();
                row.Add("体幹（矢状面）");
                row.Add(parts[0].spineSagittal_1.ToString("N2"));
                row.Add(parts[0].spineSagittal_2.ToString("N2"));
                csvFileWriter.WriteRow(row);

                row = new CsvRow();
                row.Add("右肩");
                row.Add(parts[0].shoulderRight_1.ToString("N2"));
                row.Add(parts[0].shoulderRight_2.ToString("N2"));
                csvFileWriter.WriteRow(row);

                row = new CsvRow();
                row.Add("左肩");
                row.Add(parts[0].shoulderLeft_1.ToString("N2"));
                row.Add(parts[0].shoulderLeft_2.ToString("N2"));
                csvFileWriter.WriteRow(row);

                row = new CsvRow();
                row.Add("右腕前後");
                row.Add(parts[0].armSagittalRight_1.ToString("N2"));
                row.Add(parts[0].armSagittalRight_2.ToString("N2"));
                csvFileWriter.WriteRow(row);

                row = new CsvRow();
                row.Add("左腕前後");
                row.Add(parts[0].armSagittalLeft_1.ToString("N2"));
                row.Add(parts[0].armSagittalLeft_2.ToString("N2"));
                csvFileWriter.WriteRow(row);

                row = new CsvRow();
                row.Add("右脛");
                row.Add(parts[0].ankleRight_1.ToString("N2"));
                row.Add(parts[0].ankleRight_2.ToString("N2"));
                csvFileWriter.WriteRow(row);

                row = new CsvRow();
                row.Add("左脛");
                row.Add(parts[0].ankleLeft_1.ToString("N2"));
                row.Add(parts[0].ankleLeft_2.ToString("N2"));
                csvFileWriter.WriteRow(row);


                // Closing happens on the success path here and again in the catch; if the
                // constructor itself failed, the writer is still null and nothing is closed.
                if (csvFileWriter != null)
                {
                    csvFileWriter.Close();
                    csvFileWriter.Dispose();
                    csvFileWriter = null;
                }
            }
            catch (Exception exp)
            {
                LogOut.WriteLine(exp.Message + Environment.NewLine + exp.StackTrace, LogOut.LogLevel.Debug);
                if (csvFileWriter != null)
                {
                    csvFileWriter.Close();
                    csvFileWriter.Dispose();
                    csvFileWriter = null;
                }
            }
        }

        /// <summary>
        /// Analysis runs synchronously on the UI thread for playback views before the main window
        /// is brought back to the front.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (typeScreen != 0)
            {
                AnalizeVideo();
                isAnalized = true;
            }
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate ()
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate ()
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Stops a pending countdown but leaves AutoStop true. UpdateInfo2 does not arm a new
        /// countdown until AutoStop is cleared, which here happens through btnReset_Click.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        /// <summary>
        /// Minimizing is delegated to MeasureHelper with this window's view number.
        /// </summary>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            MeasureHelper.Window_Minimize(typeScreen);
        }

        /// <summary>
        /// Each true argument switches the matching overlay on; false arguments leave their overlay
        /// as it was, so this method never hides anything.
        /// </summary>
        public void ViewActive_Modify(bool v1, bool v2, bool v3, bool v4, bool v5, bool v6, bool v7)
        {
            this.Dispatcher.Invoke(new Action(
                delegate ()
                {
                    if (v1)
                    {
                       viewData1.Active = true;
                    }
                    if (v2)
                    {
                       viewData2.Active = true;
                    }
                    if (v3)
                    {
                       viewData3.Active = true;
                    }
                    if (v4)
                    {
                      viewData4.Active = true;
                    }
                    if (v5)
                    {
                       viewData5.Active = true;
                    }
                    if (v6)
                    {
                       viewData6.Active = true;
                    }
                    if (v7)
                    {
                       viewData7.Active = true;
                    }
                }
            ));
        }

        /// <summary>
        /// Switches all seven overlays back on, matching the state set in the constructor.
        /// </summary>
        public void ViewActive_Reset()
        {
            this.Dispatcher.Invoke(new Action(
            delegate ()
            {
                      viewData1.Active = true;
                      viewData2.Active = true;
                      viewData3.Active = true;
                      viewData4.Active = true;
                      viewData5.Active = true;
                      viewData6.Active = true;
                      viewData7.Active = true;
                    }));
        }
    }
}
