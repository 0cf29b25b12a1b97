/*
 * Measures arm and spine angles from a sphere list of body points, live or from one of two
 * playback players, and shows current, maximum and minimum values in the window. UpdateInfo2
 * computes the angles, drawing overlays when a resolution is given, and hands them to a worker
 * thread. That thread folds them into the running extremes and writes the text boxes through the
 * dispatcher. The guide button splits a live recording into four phases: it appends each phase's
 * start frame to InitialFrame.info and snapshots the running values into parts through
 * RecordPartResult. CreateCSV re-reads the recorded body file and writes one CSV per phase with
 * per-frame angular velocity and acceleration, and RecordMaxScore and RecordMaxScoreAngular write
 * the score files that LoadTimeRecordedValues and CreateCSV read back.
 */
using DRABEVEL.CourseResult;
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DRABEVEL.Measure.TelmeVik
{
    /// <summary>
    /// AbducciónHombro.xaml の相互作用ロジック
    /// </summary>

    public partial class AbduciónHombro : Window, MeasureControl
    {
        /// <summary>
        /// 角速度・加速度
        /// </summary>
        private double initial_angle_part1 = 0;
        /// <summary>
        /// Together with the initial angle above, these fields hold the phase-one movement window
        /// that CreateCSV finds and RecordMaxScoreAngular turns into an average. Both angles are in
        /// radians. The first phase-one frame whose velocity reaches 1 rad/s sets the start time
        /// and the initial angle. Every later phase-one frame that reaches it moves the end time
        /// and this angle forward.
        /// </summary>
        private double max_angle_part1 = 0;
        /// <summary>
        /// Velocities of the phase being exported, in rad/s. CreateCSV clears the list at the start
        /// of each phase, so an empty list marks that phase's first frame. Its last entry is the
        /// previous frame's velocity, which the next frame's acceleration is computed from.
        /// </summary>
        private List<double> angular_velocity_list = new List<double>();
        /// <summary>
        /// Filled and cleared in step with the velocity list. The acceleration values written to
        /// the CSV come from the local variable in CreateCSV, not from this list.
        /// </summary>
        private List<double> angular_acceleration_list = new List<double>();
        /// <summary>
        /// Start and end timestamps of the phase-one movement window, taken from the frame
        /// timestamps of the body file. Both are reset to zero at the start of every CreateCSV run.
        /// </summary>
        private TimeSpan angular_startTime_part1 = TimeSpan.Zero;
        private TimeSpan angular_endTime_part1 = TimeSpan.Zero;
        /// <summary>
        /// Phase-one detection state used by CreateCSV: 0 until a phase-one frame reaches 1 rad/s,
        /// 1 after that. CreateCSV sets it back to 0 before each export, so a second export does
        /// not inherit the first one's window.
        /// </summary>
        private int state = 0;

        /// <summary>
        /// Measurement mode. UpdateInfo2 computes angles, and CreateCSV writes frame rows, only
        /// when it equals BONE. In the MARKER case CreateCSV also fetches a marker sphere list copy
        /// for the selected player.
        /// </summary>
        private MeasureControlType measureType;
        /// <summary>
        /// Screen source: 0 is the live view, 1 and 2 are the two playback players. It selects the
        /// title prefix, which player's frames and file CreateCSV uses, which MeasureHelper slot
        /// Window_Closed clears, and whether guide text follows the play time.
        /// </summary>
        private byte typeScreen;
        private Side side;
        private string title;
        private string windowsTitle;
        public MeasureControlType MeasureType { get { return measureType; } }
        /// <summary>
        /// When false, a left-button press on the window does not start a drag.
        /// </summary>
        public bool IsMovable { get; set; }
        /// <summary>
        /// The setter marshals the text change to txtTitle's dispatcher, so it can be called from a
        /// non-UI thread. The getter returns the stored string, which also becomes part of the
        /// default CSV file name.
        /// </summary>
        public string WindowsTitle
        {
            set
            {
                windowsTitle = value;
                this.txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                    this.txtTitle.Text = windowsTitle;
                }));
            }
            get { return windowsTitle; }
        }

        /// <summary>
        /// Latest angles, written by UpdateInfo2 on each computing pass and read by the worker
        /// thread and RecordPartResult. They are shown with a degree sign. shoulderSagittal is
        /// computed and stored into parts but has no text box.
        /// </summary>
        private double shoulderFront = 0;
        private double shoulderSagittal = 0;
        private double shoulderHorizontal = 0;
        private double spineFront = 0;
        private double spineSagittal = 0;
        private double elbowAngle = 0;
        private double forearmFront = 0;
        private double forearmHorizontal = 0;
        /// <summary>
        /// Running maxima since the last reset or phase change. The first worker pass after initial
        /// is set copies the current values in, and later passes only raise them.
        /// </summary>
        private double shoulderFront_Max = 0;
        private double shoulderSagittal_Max = 0;
        private double shoulderHorizontal_Max = 0;
        private double spineFront_Max = 0;
        private double spineSagittal_Max = 0;
        private double elbowAngle_Max = 0;
        private double forearmFront_Max = 0;
        private double forearmHorizontal_Max = 0;
        /// <summary>
        /// Running minima, kept the same way as the maxima. They are displayed in the
        /// txtDataN_Initial text boxes.
        /// </summary>
        private double shoulderFront_Min = 0;
        private double shoulderSagittal_Min = 0;
        private double shoulderHorizontal_Min = 0;
        private double spineFront_Min = 0;
        private double spineSagittal_Min = 0;
        private double elbowAngle_Min = 0;
        private double forearmFront_Min = 0;
        private double forearmHorizontal_Min = 0;

        /// <summary>
        /// Recording frame number taken at guide step 1. It is the first line written to
        /// InitialFrame.info.
        /// </summary>
        private long numInitalFrame = 0;
        /// <summary>
        /// Number of guide button presses, from 0 to 4. A reset during a live recording returns it
        /// to 0. RecordMaxScore uses it to choose which part columns get values: above 1 fills part
        /// 1, above 2 part 2, above 3 parts 3 and 4.
        /// </summary>
        private int guiaIndex = 0;

        /// <summary>
        /// When true, the next worker pass seeds every maximum and minimum from the current reading
        /// instead of comparing against the zeros left by a reset. Without it, a minimum of angles
        /// that stay positive would remain at 0.
        /// </summary>
        private bool initial = true;
        /// <summary>
        /// UpdateInfo2 computes only while this is true. If it is false, UpdateInfo2 just sets it
        /// back to true and returns. Paint leaves it false after drawing, so the first plain
        /// UpdateInfo call after a Paint is skipped and the one after that runs, unless
        /// ForceUpdateFlag is called in between.
        /// </summary>
        private bool updateInfo = true;
        /// <summary>
        /// Stopped and dropped by CancelAutoStopTime when it is set.
        /// </summary>
        private DispatcherTimer automaticStop_Timer = null;

        /// <summary>
        /// Frame numbers where each export phase starts. CreateCSV fills it from InitialFrame.info
        /// or, as a fallback, from the score CSV. Entry k and entry k+1 bound phase k, and the last
        /// phase runs to the end frame. A single entry gives one CSV file; more entries give
        /// _PartNN files.
        /// </summary>
        private List<long> framePart = new List<long>();

        /// <summary>
        /// Snapshot of one guided phase: its start and end times plus the current, maximum and
        /// minimum of each angle at the moment the phase was closed. RecordPartResult fills the
        /// angles, the guide button and LoadTimeRecordedValues fill the times, and RecordMaxScore
        /// writes them out.
        /// </summary>
        class PartRecord
        {
            public TimeSpan TimeIni;
            public TimeSpan TimeFin;
            public double ShoulderFront;
            public double ShoulderSagittal;
            public double ShoulderHorizontal;
            public double SpineFront;
            public double SpineSagittal;
            public double ElbowAngle;
            public double ForearmFront;
            public double ForearmHorizontal;
            public double ShoulderFront_Max = 0;
            public double ShoulderSagittal_Max = 0;
            public double ShoulderHorizontal_Max = 0;
            public double SpineFront_Max = 0;
            public double SpineSagittal_Max = 0;
            public double ElbowAngle_Max = 0;
            public double ForearmFront_Max = 0;
            public double ForearmHorizontal_Max = 0;
            public double ShoulderFront_Min = 0;
            public double ShoulderSagittal_Min = 0;
            public double ShoulderHorizontal_Min = 0;
            public double SpineFront_Min = 0;
            public double SpineSagittal_Min = 0;
            public double ElbowAngle_Min = 0;
            public double ForearmFront_Min = 0;
            public double ForearmHorizontal_Min = 0;
        }

        /// <summary>
        /// One record per guided phase, indexed like the guide steps. The constructor creates all
        /// four before anything reads or writes them.
        /// </summary>
        private PartRecord[] parts = new PartRecord[4];

        //コンストラクタ
        public AbduciónHombro(string title, Side side, byte typeScreen)
        {
            // Must run first, because every later line touches controls created by the XAML.
            InitializeComponent();

            this.title = title;
            this.side = side;
            this.typeScreen = typeScreen;
            // Live windows get a LIVE prefix and a disabled CSV button, since btnCSV_Click handles
            // only the playback types. Their close button is also disabled while a course run is
            // active. Playback windows prefix the title with the loaded file name of their player.
            switch (typeScreen)
            {
                case 0:
                    this.txtTitle.Text = "LIVE " + title;
                    this.btnCSV.IsEnabled = false;
                    if (CourseExecuteHelper.courseExecuteActive)
                    {
                        this.btnClose.IsEnabled = false;
                    }
                    break;
                case 1:
                    this.txtTitle.Text = WorkSpace.playFileName1 + " " + title;
                    break;
                case 2:
                    this.txtTitle.Text = WorkSpace.playFileName2 + " " + title;
                    break;
            }
            // Seeds the backing field with the composed title, so the WindowsTitle getter and the
            // CSV file name match what the window shows.
            this.windowsTitle = this.txtTitle.Text;

            // Only these four overlay flags are set here, although UpdateInfo2 reads viewData1 to
            // viewData7. viewData1 gates the fitted shoulder drawing and viewData6 the elbow angle
            // label.
            this.viewData1.Active = true;
            this.viewData2.Active = false;
            this.viewData3.Active = false;
            this.viewData6.Active = true;

            // These records have to exist before LoadTimeRecordedValues writes phase times into
            // them.
            parts[0] = new PartRecord();
            parts[1] = new PartRecord();
            parts[2] = new PartRecord();
            parts[3] = new PartRecord();

            // For playback windows this loads the phase start times from an earlier score file,
            // which the worker thread needs to pick the guide text.
            LoadTimeRecordedValues();
        }

        /// <summary>
        /// Cancels a pending skip left by Paint, so the next UpdateInfo call computes.
        /// </summary>
        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        //情報を表示するメソッド
        public void UpdateInfo(SpheresList sphereList)
        {
            // Zero width and height make UpdateInfo2 compute the angles without drawing anything.
            // Mirroring is passed as true, and the CSV export uses the same settings.
            UpdateInfo2(sphereList, 0, 0, 0, 0, true);
        }

        /// <summary>
        /// Reads the selected side's arm spheres and the two spine spheres from sphereList and
        /// stores the angles in the fields. With a non-zero resolution it also draws overlays into
        /// the current OpenGL context and passes the view flags on. It then starts a worker pass
        /// that updates the extremes and the display.
        /// </summary>
        public void UpdateInfo2(SpheresList sphereList, float angleX = 0, float angleY = 0, int resolution_w = 0, int resolution_h = 0, bool kagami = true)
        {
            if (updateInfo)
            {
                double[] EulerAngle;
                bool flag_shoulder = false;
                // True unless both sizes are zero: (0, 0) gives false and compute-only, while
                // (1920, 0) already gives true and turns the drawing on.
                bool flag = resolution_w == 0 && resolution_h == 0 ? false : true;

                //３Ｄ描画
                if (measureType == MeasureControlType.BONE)
                {
                    // The right side uses spheres 8, 9 and 10 and the left side uses 4, 5 and 6.
                    // The spine pair 1 and 20 is shared. The boolean after kagami in
                    // DrawCompareBonesOnPlane and the last argument of the forearm call are true
                    // for the right side and false for the left.
                    if (side == Side.Right)
                    {
                        // The shoulder plane is drawn fitted only when drawing at all and the
                        // first view flag is on.
                        flag_shoulder = flag && this.viewData1.Active;//肩のみぴったり
                        shoulderFront = sphereList.DrawCompareBonesOnPlane(1, 20, 1, 8, 9, angleX, angleY, resolution_w, resolution_h, kagami, true, flag_shoulder, SpheresList.TypeOfAngleDivision._270);
                        // The drawing variant passes viewData3 as the overlay switch. The
                        // compute-only variant flips the eighth argument to true, so the two paths
                        // do not use identical settings. Index 1 of the result becomes the
                        // sagittal value and index 2 the horizontal one.
                        if (flag) EulerAngle = sphereList.GetEulerAngle3(8, 9, angleX, angleY, resolution_w, resolution_h, false, false, true, kagami, false, false, false, this.viewData3.Active);
                        else EulerAngle = sphereList.GetEulerAngle3(8, 9, angleX, angleY, resolution_w, resolution_h, false, true, true, kagami);
                        shoulderSagittal = EulerAngle[1];
                        shoulderHorizontal = EulerAngle[2];

                        // The forearm angles are taken against the downward vector (0, -1, 0).
                        // Index 0 of the result is the front angle and index 2 the horizontal
                        // angle, and index 1 is not used.
                        if (flag) EulerAngle = sphereList.GetEulerAngle3(9, 10, angleX, angleY, resolution_w, resolution_h, true, false, true, kagami, false, this.viewData2.Active, false, this.viewData7.Active, new Vector3(0, -1, 0), null, null, true);
                        else EulerAngle = sphereList.GetEulerAngle3(9, 10, angleX, angleY, resolution_w, resolution_h, true, false, true, kagami, false, false, false, false, new Vector3(0, -1, 0), null, null, true);
                        forearmFront = EulerAngle[0];
                        forearmHorizontal = EulerAngle[2];
                        // The same sphere order, with 9 first, is used in the CSV export, so the
                        // live and exported elbow values come from the same call.
                        elbowAngle = sphereList.CheckAngle_Spheres(9, 8, 10);
                    }
                    else if (side == Side.Left)
                    {
                        flag_shoulder = flag && this.viewData1.Active;//肩のみぴったり
                        shoulderFront = sphereList.DrawCompareBonesOnPlane(1, 20, 1, 4, 5, angleX, angleY, resolution_w, resolution_h, kagami, false, flag_shoulder, SpheresList.TypeOfAngleDivision._270);
                        if (flag) EulerAngle = sphereList.GetEulerAngle3(4, 5, angleX, angleY, resolution_w, resolution_h, false, false, true, kagami, false, false, false, this.viewData3.Active);
                        else EulerAngle = sphereList.GetEulerAngle3(4, 5, angleX, angleY, resolution_w, resolution_h, false, true, true, kagami);
                        shoulderSagittal = EulerAngle[1];
                        shoulderHorizontal = EulerAngle[2];

                        if (flag) EulerAngle = sphereList.GetEulerAngle3(5, 6, angleX, angleY, resolution_w, resolution_h, true, false, true, kagami, false, this.viewData2.Active, false, this.viewData7.Active, new Vector3(0, -1, 0), null, null, false);
                        else EulerAngle = sphereList.GetEulerAngle3(5, 6, angleX, angleY, resolution_w, resolution_h, true, false, true, kagami, false, false, false, false, new Vector3(0, -1, 0), null, null, false);
                        forearmFront = EulerAngle[0];
                        forearmHorizontal = EulerAngle[2];
                        elbowAngle = sphereList.CheckAngle_Spheres(5, 4, 6);
                    }

                    // The spine angles are computed the same way for both sides. Only the drawing
                    // variant passes viewData4 and viewData5 to show their overlays.
                    if (flag) EulerAngle = sphereList.GetEulerAngle3(1, 20, angleX, angleY, resolution_w, resolution_h, true, true, false, kagami, false, this.viewData4.Active, this.viewData5.Active);
                    else EulerAngle = sphereList.GetEulerAngle3(1, 20, angleX, angleY, resolution_w, resolution_h, true, true, false, kagami);
                    spineFront = EulerAngle[0];
                    spineSagittal = EulerAngle[1];

                    // The elbow angle label is drawn only while rendering and while viewData6 is
                    // on.
                    if (flag && this.viewData6.Active)
                    {
                        Vector3 arc_center;
                        if (side == Side.Left)
                        {
                            // Arc_line receives the elbow angle computed above, so this label must
                            // come after the side branch that sets elbowAngle. The returned point
                            // is where the text is anchored.
                            arc_center = _3D_geometric.Arc_line(sphereList.GetPositionSphere(5), sphereList.GetPositionSphere(4), sphereList.GetPositionSphere(6), (double)elbowAngle, 1, 30);
                        }
                        else
                        {
                            arc_center = _3D_geometric.Arc_line(sphereList.GetPositionSphere(9), sphereList.GetPositionSphere(8), sphereList.GetPositionSphere(10), (double)elbowAngle, 1, 30);
                        }
                        // PushMatrix and PopMatrix bracket the translate and the two rotations, so
                        // they do not leak into later drawing. The two calls must stay paired.
                        GL.PushMatrix();
                        GL.Translate(arc_center.X, arc_center.Y, arc_center.Z);
                        // Counter-rotates the view so the label faces the camera. angleX 45 gives
                        // 315, angleX 370 gives 350, and angleX -30 gives 390, because the C#
                        // remainder keeps the sign; 390 is the same turn as 30.
                        float theta = 360 - ((float)angleX % 360);
                        GL.Rotate(theta, 0f, 1f, 0f);//angleYの傾き
                        float phi = 360 - ((float)angleY % 360);
                        GL.Rotate(phi, 1f, 0f, 0f);//angleXの傾き

                        // N0 rounds to whole degrees, so 87.6 is shown as 88°.
                        string textData1 = elbowAngle.ToString("N0") + "°";
                        // The text box is 85 by 30 inside a canvas the size of the viewport.
                        _2DTextDisplay _2dTextDisplay = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(85, 30));
                        _2dTextDisplay.AddLine(textData1, new System.Drawing.PointF(0, 0));
                        // The horizontal offset is +0.2 when mirrored and -0.2 otherwise. The
                        // vertical offset is -0.2 in both cases.
                        if (kagami) _2dTextDisplay.Draw3D(0.2, -0.2, 0, kagami, 1, 0.6);
                        else _2dTextDisplay.Draw3D(-0.2, -0.2, 0, kagami, 1, 0.6);
                        GL.PopMatrix();
                    }
                }

                // Runs after every computing pass, whatever the measure type. A non-BONE window
                // therefore keeps showing the last stored values.
                WriteInfo_Thread();

                return;
            }
            else updateInfo = true;
        }

        /// <summary>
        /// Forces one computing and drawing pass, then leaves the flag false. The next non-Paint
        /// update call is thereby skipped.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            this.updateInfo = true;
            UpdateInfo2(sphereList, angleX, angleY, resolution_w, resolution_h, kagami);
            this.updateInfo = false;
        }

        /// <summary>
        /// Draws nothing in the 2D view.
        /// </summary>
        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {

        }

        /// <summary>
        /// Each call starts a new thread that folds the current values into the maxima and minima.
        /// It then marshals the text box updates to the UI thread.
        /// </summary>
        private void WriteInfo_Thread()
        {
            //スレッドクラスのインスタンスを作成
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                // The first pass after a reset or phase change copies the current values into both
                // extremes. The comparisons below then change nothing for that pass.
                if (initial)
                {
                    shoulderFront_Max = shoulderFront;
                    shoulderSagittal_Max = shoulderSagittal;
                    shoulderHorizontal_Max = shoulderHorizontal;
                    spineFront_Max = spineFront;
                    spineSagittal_Max = spineSagittal;
                    elbowAngle_Max = elbowAngle;
                    forearmFront_Max = forearmFront;
                    forearmHorizontal_Max = forearmHorizontal;

                    shoulderFront_Min = shoulderFront;
                    shoulderSagittal_Min = shoulderSagittal;
                    shoulderHorizontal_Min = shoulderHorizontal;
                    spineFront_Min = spineFront;
                    spineSagittal_Min = spineSagittal;
                    elbowAngle_Min = elbowAngle;
                    forearmFront_Min = forearmFront;
                    forearmHorizontal_Min = forearmHorizontal;

                    initial = false;
                }

                // The comparisons are strict, so an equal value leaves the stored maximum as it
                // is.
                if (shoulderFront_Max < shoulderFront) shoulderFront_Max = shoulderFront;
                if (shoulderSagittal_Max < shoulderSagittal) shoulderSagittal_Max = shoulderSagittal;
                if (shoulderHorizontal_Max < shoulderHorizontal) shoulderHorizontal_Max = shoulderHorizontal;
                if (spineFront_Max < spineFront) spineFront_Max = spineFront;
                if (spineSagittal_Max < spineSagittal) spineSagittal_Max = spineSagittal;
                if (elbowAngle_Max < elbowAngle) elbowAngle_Max = elbowAngle;
                if (forearmFront_Max < forearmFront) forearmFront_Max = forearmFront;
                if (forearmHorizontal_Max < forearmHorizontal) forearmHorizontal_Max = forearmHorizontal;

                // Minima are kept the same way. An angle that only grows keeps its seeded first
                // value as its minimum.
                if (shoulderFront_Min > shoulderFront) shoulderFront_Min = shoulderFront;
                if (shoulderSagittal_Min > shoulderSagittal) shoulderSagittal_Min = shoulderSagittal;
                if (shoulderHorizontal_Min > shoulderHorizontal) shoulderHorizontal_Min = shoulderHorizontal;
                if (spineFront_Min > spineFront) spineFront_Min = spineFront;
                if (spineSagittal_Min > spineSagittal) spineSagittal_Min = spineSagittal;
                if (elbowAngle_Min > elbowAngle) elbowAngle_Min = elbowAngle;
                if (forearmFront_Min > forearmFront) forearmFront_Min = forearmFront;
                if (forearmHorizontal_Min > forearmHorizontal) forearmHorizontal_Min = forearmHorizontal;

                // WPF controls may only be touched on their owner thread. Invoke blocks this
                // worker until the update has run.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // The boxes map as 1 shoulder front, 2 forearm front, 3 shoulder horizontal, 4
                    // spine front, 5 spine sagittal, 6 elbow, 7 forearm horizontal. The clipboard
                    // text reads these same boxes.
                    txtData1_Now.Text = shoulderFront.ToString("N0") + "°";
                    txtData2_Now.Text = forearmFront.ToString("N0") + "°";
                    txtData3_Now.Text = shoulderHorizontal.ToString("N0") + "°";
                    txtData4_Now.Text = spineFront.ToString("N0") + "°";
                    txtData5_Now.Text = spineSagittal.ToString("N0") + "°";
                    txtData6_Now.Text = elbowAngle.ToString("N0") + "°";
                    txtData7_Now.Text = forearmHorizontal.ToString("N0") + "°";

                    txtData1_Max.Text = shoulderFront_Max.ToString("N0") + "°";
                    txtData2_Max.Text = forearmFront_Max.ToString("N0") + "°";
                    txtData3_Max.Text = shoulderHorizontal_Max.ToString("N0") + "°";
                    txtData4_Max.Text = spineFront_Max.ToString("N0") + "°";
                    txtData5_Max.Text = spineSagittal_Max.ToString("N0") + "°";
                    txtData6_Max.Text = elbowAngle_Max.ToString("N0") + "°";
                    txtData7_Max.Text = forearmHorizontal_Max.ToString("N0") + "°";

                    // The Initial boxes show the running minima, not the values at the start.
                    txtData1_Initial.Text = shoulderFront_Min.ToString("N0") + "°";
                    txtData2_Initial.Text = forearmFront_Min.ToString("N0") + "°";
                    txtData3_Initial.Text = shoulderHorizontal_Min.ToString("N0") + "°";
                    txtData4_Initial.Text = spineFront_Min.ToString("N0") + "°";
                    txtData5_Initial.Text = spineSagittal_Min.ToString("N0") + "°";
                    txtData6_Initial.Text = elbowAngle_Min.ToString("N0") + "°";
                    txtData7_Initial.Text = forearmHorizontal_Min.ToString("N0") + "°";

                    // During playback the guide text follows the play position of this window's
                    // player, measured against the phase start times loaded from the score file.
                    if (typeScreen != 0)
                    {
                        TimeSpan playTime = typeScreen == 1 ?
                            new TimeSpan(WorkSapace_PlayerControl.PlayTimeVideo1.Ticks) : new TimeSpan(WorkSapace_PlayerControl.PlayTimeVideo2.Ticks);

                        // With starts at 0:10, 0:20 and 0:30 for parts 2 to 4, a play time of 0:15
                        // selects the second text and 0:35 the last one. With no score file every
                        // start is zero, so the last text shows throughout.
                        if (playTime < parts[1].TimeIni) this.txtGuia.Text = "PRONACIÓN HASTA 90º";
                        else if (playTime < parts[2].TimeIni) this.txtGuia.Text = "MANTENER A 90º, 5seg";
                        else if (playTime < parts[3].TimeIni) this.txtGuia.Text = "MANTENER A 90º EN SUPINACIÓN";
                        else this.txtGuia.Text = "MANTENER CON OJOS CERRADOS, 5seg";
                    }
                }));
            });
            thread.Start();
        }

        /// <summary>
        /// Clears the helper slot that matches this window's source, so the helper stops addressing
        /// a closed window. The live comment is cleared for every source type.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            switch (this.typeScreen)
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
        /// DragMove is valid only while the left button is down, which this handler guarantees.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMovable) this.DragMove();
        }

        /// <summary>
        /// Copies three blocks (current, maximum, minimum), each a localized header followed by
        /// seven name and value lines. It copies the displayed text, so after a reset the values
        /// read as dashes.
        /// </summary>
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            _2DTextDisplay_ClipBoardManage clipBoard = new _2DTextDisplay_ClipBoardManage();
            clipBoard.Add(((string)System.Windows.Application.Current.TryFindResource("MeasureControl_Current")) + "　：" + Environment.NewLine +
                          "    " + txtData1_Name.Text + txtData1_Now.Text + Environment.NewLine +
                          "    " + txtData2_Name.Text + txtData2_Now.Text + Environment.NewLine +
                          "    " + txtData3_Name.Text + txtData3_Now.Text + Environment.NewLine +
                          "    " + txtData4_Name.Text + txtData4_Now.Text + Environment.NewLine +
                          "    " + txtData5_Name.Text + txtData5_Now.Text + Environment.NewLine +
                          "    " + txtData6_Name.Text + txtData6_Now.Text + Environment.NewLine +
                          "    " + txtData7_Name.Text + txtData7_Now.Text);
            clipBoard.Add(((string)System.Windows.Application.Current.TryFindResource("MeasureControl_Maximum")) + "　：" + Environment.NewLine +
                          "    " + txtData1_Name.Text + txtData1_Max.Text + Environment.NewLine +
                          "    " + txtData2_Name.Text + txtData2_Max.Text + Environment.NewLine +
                          "    " + txtData3_Name.Text + txtData3_Max.Text + Environment.NewLine +
                          "    " + txtData4_Name.Text + txtData4_Max.Text + Environment.NewLine +
                          "    " + txtData5_Name.Text + txtData5_Max.Text + Environment.NewLine +
                          "    " + txtData6_Name.Text + txtData6_Max.Text + Environment.NewLine +
                          "    " + txtData7_Name.Text + txtData7_Max.Text);
            clipBoard.Add(((string)System.Windows.Application.Current.TryFindResource("MeasureControl_Minimum")) + "　：" + Environment.NewLine +
                          "    " + txtData1_Name.Text + txtData1_Initial.Text + Environment.NewLine +
                          "    " + txtData2_Name.Text + txtData2_Initial.Text + Environment.NewLine +
                          "    " + txtData3_Name.Text + txtData3_Initial.Text + Environment.NewLine +
                          "    " + txtData4_Name.Text + txtData4_Initial.Text + Environment.NewLine +
                          "    " + txtData5_Name.Text + txtData5_Initial.Text + Environment.NewLine +
                          "    " + txtData6_Name.Text + txtData6_Initial.Text + Environment.NewLine +
                          "    " + txtData7_Name.Text + txtData7_Initial.Text);

            // The copy flag has to be set before Flush, which writes the collected blocks out.
            clipBoard.CopyToclipBoard = true;
            clipBoard.Flush();
            // Brings the main window to the front and gives it focus: it is activated, set topmost
            // and immediately un-set so it does not stay on top, then focused.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>            {
                MainWindow.myMainWindows.Activate();　//メインウィンドウをアクティブにする
                MainWindow.myMainWindows.Topmost = true;　//最前面に移動、前にフォーカスできるように
                MainWindow.myMainWindows.Topmost = false;  //本当は、アクティブにするthen裏側に移動させたかった
                MainWindow.myMainWindows.Focus();　//ウィンドウを前面に
            }));
        }

        /// <summary>
        /// Runs the reset handler on the UI thread, so callers on other threads can use it. The
        /// handler ignores its sender and event arguments, so nulls are passed.
        /// </summary>
        public void Reset()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                btnReset_Click(null, null);
            }));
        }

        /// <summary>
        /// Zeros every current, maximum and minimum value and shows dashes. The next worker pass
        /// then seeds the extremes from its first reading. The phase records in parts are kept.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            shoulderFront = 0;
            shoulderSagittal = 0;
            shoulderHorizontal = 0;
            spineFront = 0;
            spineSagittal = 0;
            elbowAngle = 0;
            forearmFront = 0;
            forearmHorizontal = 0;
            shoulderFront_Max = 0;
            shoulderSagittal_Max = 0;
            shoulderHorizontal_Max = 0;
            spineFront_Max = 0;
            spineSagittal_Max = 0;
            elbowAngle_Max = 0;
            forearmFront_Max = 0;
            forearmHorizontal_Max = 0;
            shoulderFront_Min = 0;
            shoulderSagittal_Min = 0;
            shoulderHorizontal_Min = 0;
            spineFront_Min = 0;
            spineSagittal_Min = 0;
            elbowAngle_Min = 0;
            forearmFront_Min = 0;
            forearmHorizontal_Min = 0;

            // Without this, the first pass would compare against zeros: a minimum of positive
            // angles would stay 0 and a maximum of negative ones too.
            initial = true;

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

            txtData7_Initial.Text = "ー";
            txtData7_Max.Text = "ー";
            txtData7_Now.Text = "ー";

            // In a live window during an active recording, this rearms the guide from step 0, so
            // the next press writes a fresh InitialFrame.info.
            if (typeScreen == (byte)0 && WorkSpace.workSpace_RecordControl2 != null && WorkSpace.workSpace_RecordControl2.Flag_record)
            {
                this.txt_ButtonNext.Text = "INICIAR";
                this.btnGuiaNext.Visibility = Visibility.Visible;
                this.guiaIndex = 0;
            }

            // Hands focus back to the main window after the reset, the same way as the other
            // handlers.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();　//メインウィンドウをアクティブにする
                MainWindow.myMainWindows.Topmost = true;　//最前面に移動、前にフォーカスできるように
                MainWindow.myMainWindows.Topmost = false;  //本当は、アクティブにするthen裏側に移動させたかった
                MainWindow.myMainWindows.Focus();　//ウィンドウを前面に
            }));
        }

        /// <summary>
        /// Exports the measurement of a playback window to CSV after asking for a file name. Live
        /// windows return before the dialog opens.
        /// </summary>
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            string saveFileName = "";

            //SaveFileDialogクラスのインスタンスを作成
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "CSV File|*.csv";
            sfd.Title = "Save a CSV File";
            // An empty remembered folder falls back to the settings document folder.
            if (MeasureHelper.beforeSelectedFolder == "") sfd.InitialDirectory = HpgSettings.HpgDocFolder;
            else sfd.InitialDirectory = MeasureHelper.beforeSelectedFolder;

            string pathDir = "";
            Int64 measureStart = 0;
            Int64 measureEnd = 0;
            // Takes the default name range and the recording folder from this window's player.
            if (typeScreen == 1)
            {
                measureStart = WorkSpace.workSpace_playerControl1.startFrame;
                measureEnd = WorkSpace.workSpace_playerControl1.endFrame;
                pathDir = WorkSpace.workSpace_playerControl1.FileName;
            }
            else if (typeScreen == 2)
            {
                measureStart = WorkSpace.workSpace_playerControl2.startFrame;
                measureEnd = WorkSpace.workSpace_playerControl2.endFrame;
                pathDir = WorkSpace.workSpace_playerControl2.FileName;
            }
            else
            {
                return;
            }

            // With patient code P01, title X and frames 120 to 900, the suggested name is
            // SOLDARIO-Csv-P01-X-120-900.csv.
            sfd.FileName = "SOLDARIO-" + "Csv" + "-" + WorkSpace.myPatient.Code + "-" + this.windowsTitle + "-" + measureStart.ToString() + "-" + measureEnd.ToString() + ".csv";
            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // The whole chosen file path is remembered as the next dialog's start location.
            if (sfd.FileName != "")
            {
                saveFileName = sfd.FileName;
                MeasureHelper.beforeSelectedFolder = saveFileName;//フォルダを保存
            }

            // Export errors are only logged at debug level, and the main window gets focus back
            // either way.
            try
            {
                CreateCSV(saveFileName);
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();　//メインウィンドウをアクティブにする
                MainWindow.myMainWindows.Topmost = true;　//最前面に移動、前にフォーカスできるように
                MainWindow.myMainWindows.Topmost = false;  //本当は、アクティブにするthen裏側に移動させたかった
                MainWindow.myMainWindows.Focus();　//ウィンドウを前面に
            }));
        }

        /// <summary>
        /// Re-reads the recording of this window's player frame by frame and writes one CSV per
        /// phase with seven angles plus angular velocity and acceleration of the shoulder abduction
        /// angle. The phase bounds come from InitialFrame.info or, failing that, from path_score.
        /// Afterwards it writes the angular score file. Any failure inside the frame loop ends the
        /// export quietly after closing the files.
        /// </summary>
        public void CreateCSV(string path_cvs, string path_score = null)
        {
            // Resets the phase-one window and the boundary list, so nothing from an earlier export
            // leaks into this one.
            this.angular_startTime_part1 = TimeSpan.Zero;
            this.angular_endTime_part1 = TimeSpan.Zero;
            this.initial_angle_part1 = 0;
            this.max_angle_part1 = 0;
            this.state = 0;
            this.framePart.Clear();

            // The starting version is only a default. PlayFileGeneric_Open overwrites it through
            // ref with the version stored in the file.
            byte kinectVer = 3;
            FileStream fileRead = null;
            FileStream fileReadColor = null;

            List<Int64> position = new List<Int64>();
            List<Int64> positionColor = new List<Int64>();
            CsvFileWriter writer = null;

            //プレイヤーID 選択用
            short BodyIndex = 0;
            // Whatever is stored here is replaced by a fresh bone sphere list before the frame
            // loop.
            SpheresList sphereList = null;

            string fileName = "";
            Int64 measureStart = 0;
            Int64 measureEnd = 0;
            if (typeScreen == 1)
            {
                measureStart = WorkSpace.workSpace_playerControl1.startFrame;
                measureEnd = WorkSpace.workSpace_playerControl1.endFrame;
                fileName = WorkSpace.workSpace_playerControl1.FileName;
                // The active body is re-chosen per frame inside the loop, so this starting value
                // is overwritten once frames are read.
                BodyIndex = MainWindow.ActiveBody1;
                if (this.measureType == MeasureControlType.MARKER)
                {
                    sphereList = OpenTK_Body.GetCopyOfMarkerSpheresList(1);
                }
                // InitialFrame.info holds up to four frame numbers, one per line, written by the
                // guide button. A missing line reads as null and a bad one fails to parse, and
                // either ends reading while keeping the entries already added.
                if (File.Exists(Path.Combine(fileName, "InitialFrame.info")))
                {
                    Int64 numInitial = 0;
                    using (TextReader reader = new StreamReader(Path.Combine(fileName, "InitialFrame.info")))
                    {
                        string line;
                        try
                        {
                            line = reader.ReadLine();
                            // Parsing through decimal accepts text such as 1875.0, and the cast
                            // truncates: 12.9 becomes 12.
                            numInitial = (Int64)decimal.Parse(line);
                            this.framePart.Add(numInitial);

                            line = reader.ReadLine();
                            this.framePart.Add((Int64)decimal.Parse(line));
                            line = reader.ReadLine();
                            this.framePart.Add((Int64)decimal.Parse(line));
                            line = reader.ReadLine();
                            this.framePart.Add((Int64)decimal.Parse(line));
                        }
                        catch
                        { }
                    }
                    // If the first line failed, numInitial is still 0 here.
                    measureStart = numInitial;
                }
            }
            else if (typeScreen == 2)
            {
                // Same as the first player, with the second player's frames, folder and active
                // body.
                measureStart = WorkSpace.workSpace_playerControl2.startFrame;
                measureEnd = WorkSpace.workSpace_playerControl2.endFrame;
                fileName = WorkSpace.workSpace_playerControl2.FileName;
                BodyIndex = MainWindow.ActiveBody2;
                if (this.measureType == MeasureControlType.MARKER)
                {
                    sphereList = OpenTK_Body.GetCopyOfMarkerSpheresList(2);
                }
                if (File.Exists(Path.Combine(fileName, "InitialFrame.info")))
                {
                    Int64 numInitial = 0;
                    using (TextReader reader = new StreamReader(Path.Combine(fileName, "InitialFrame.info")))
                    {
                        string line;
                        try
                        {
                            line = reader.ReadLine();
                            numInitial = (Int64)decimal.Parse(line);
                            this.framePart.Add(numInitial);

                            line = reader.ReadLine();
                            this.framePart.Add((Int64)decimal.Parse(line));
                            line = reader.ReadLine();
                            this.framePart.Add((Int64)decimal.Parse(line));
                            line = reader.ReadLine();
                            this.framePart.Add((Int64)decimal.Parse(line));
                        }
                        catch
                        { }
                    }
                    measureStart = numInitial;
                }
            }
            else
            {
                return;
            }

            // Fallback when the info file gave fewer than four boundaries and a score file was
            // passed in. A 0 is added first if the list is empty, so phase 1 starts at frame 0.
            if (this.framePart.Count < 4 && path_score != null)
            {
                if (this.framePart.Count == 0)
                    this.framePart.Add(0);

                Int64 frame1 = 0; Int64 frame2 = 0; Int64 frame3 = 0;
                try
                {
                    string part1Ini = null;
                    string part2Ini = null;
                    string part3Ini = null;
                    using (CsvFileReader reader = new CsvFileReader(path_score))
                    {
                        CsvRow row = new CsvRow();
                        // The first row is the header. The loop keeps the last InitialTime row it
                        // meets.
                        reader.ReadRow(row);　//Record
                        while (reader.ReadRow(row))
                        {
                            // Columns 2 to 4 of that row are the start times of parts 2, 3 and 4
                            // as written by RecordMaxScore. Column 1, part 1, is not read.
                            if (row[0] == "InitialTime")
                            {
                                part1Ini = row[2];
                                part2Ini = row[3];
                                part3Ini = row[4];
                            }
                        }
                    }

                    // A dash marks a part that was never started, so no boundary is added for it.
                    // Any parse error skips the remaining parts and keeps those already added.
                    if (part1Ini != null && part1Ini != "-")
                    {
                        int m = int.Parse(part1Ini.Split(':')[0]);
                        int s = int.Parse(part1Ini.Split(':')[1].Split('.')[0]);
                        int ms = int.Parse(part1Ini.Split(':')[1].Split('.')[1]);
                        // m:s.ms is turned into milliseconds and scaled by 0.03: 1:02.500 gives
                        // 62500 ms and frame 1875, while 0:2.5 gives 2005 ms, then 60.15,
                        // truncated to 60.
                        frame1 = (Int64)((0.03 * (m * 60000 + s * 1000 + ms)));
                        this.framePart.Add(frame1);
                    }
                    if (part2Ini != null && part2Ini != "-")
                    {
                        int m = int.Parse(part2Ini.Split(':')[0]);
                        int s = int.Parse(part2Ini.Split(':')[1].Split('.')[0]);
                        int ms = int.Parse(part2Ini.Split(':')[1].Split('.')[1]);
                        frame2 = (Int64)((0.03 * (m * 60000 + s * 1000 + ms)));
                        this.framePart.Add(frame2);
                    }
                    if (part3Ini != null && part3Ini != "-")
                    {
                        int m = int.Parse(part3Ini.Split(':')[0]);
                        int s = int.Parse(part3Ini.Split(':')[1].Split('.')[0]);
                        int ms = int.Parse(part3Ini.Split(':')[1].Split('.')[1]);
                        frame3 = (Int64)((0.03 * (m * 60000 + s * 1000 + ms)));
                        this.framePart.Add(frame3);
                    }
                }
                catch { }
            }

            // The whole read and write loop sits in one try, so a failure ends the export and only
            // the finally block's cleanup runs.
            try
            {
                // Per-frame outputs are filled through ref and the lists are reused by every
                // GetFrame call.
                Int64 timestamp = 0;
                Int64 relativeTime = 0;
                TimeSpan ts = new TimeSpan();
                Microsoft.Kinect.Vector4 floorClipPlane = default(Microsoft.Kinect.Vector4);
                ushort kinectStatus = 0;
                List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> leftHandState = new List<HandState>();
                List<HandState> rightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointRotation = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                HpgHough hough = new HpgHough(MainWindow.MyKinectDrive);

                // A fresh bone sphere list receives each frame's joints through
                // Charge_NewJointsValues.
                sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
                // The body file name uses the first 21 characters of the folder's last path
                // segment. A shorter segment makes Substring throw, which ends the export.
                string recFolderName_forFileName = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
                string kinectBodyPath = "";
                kinectBodyPath = Path.Combine(fileName, "Kinect-Body-" + recFolderName_forFileName + ".kb");

                //ここでファイルのハンドルをオープンし、ヘッダー情報を吸い出す
                Int64 framelength = BodyFile.PlayFileGeneric_Open(kinectBodyPath, ref fileRead, ref position, ref kinectVer);
                // When no end frame was set, the value returned by opening the file is used as the
                // end.
                if (measureEnd == 0) measureEnd = framelength;

                //角速度・加速度
                double pastAngle = 0;
                TimeSpan pastTime = new TimeSpan();

                // Guarantees at least one phase, starting at frame 0.
                if (this.framePart.Count == 0) this.framePart.Add(0);
                // Each boundary starts a phase that runs to the next boundary, and the last one
                // runs to the end frame. With boundaries 100, 400, 700, 1000 and end 1300, the
                // phases are 100–400, 400–700, 700–1000 and 1000–1300, inclusive at both ends, so
                // every shared boundary frame appears in two files.
                for (int hoge = 0; hoge < this.framePart.Count; hoge++)
                {
                    Int64 startContext = this.framePart[hoge];
                    // The next boundary, or the end frame for the last phase.
                    Int64 endContext = this.framePart.Count > hoge + 1 ? this.framePart[hoge + 1] : measureEnd;

                    //保存ファイル作成
                    if (this.framePart.Count == 1)
                    {
                        // A single phase is written straight to the chosen path.
                        writer = new CsvFileWriter((string)path_cvs);
                    }
                    else
                    {
                        // Part files replace the extension of the chosen path: out.csv becomes
                        // out_Part01.csv to out_Part04.csv by phase index.
                        string TempStrBuilder = path_cvs.Substring(0, path_cvs.LastIndexOf(".")); ;
                        string path_cvs_part = path_cvs;
                        try
                        {
                            switch (hoge)
                            {
                                case 0:
                                    path_cvs_part = TempStrBuilder + "_Part01.csv";
                                    break;

                                case 1:
                                    path_cvs_part = TempStrBuilder + "_Part02.csv";
                                    break;

                                case 2:
                                    path_cvs_part = TempStrBuilder + "_Part03.csv";
                                    break;

                                case 3:
                                    path_cvs_part = TempStrBuilder + "_Part04.csv";
                                    break;
                            }
                        }
                        catch
                        { }
                        writer = new CsvFileWriter((string)path_cvs_part);
                    }

                    // Ten columns: a localized frame label, seven angles, then velocity and
                    // acceleration. Every data row below must keep this order and count.
                    CsvRow row = new CsvRow();
                    row.Add(((string)System.Windows.Application.Current.TryFindResource("Frame")).ToString());
                    row.Add("ShoulderAbduction");
                    row.Add("ShoulderHorizontal");
                    row.Add("SpineFront");
                    row.Add("SpineSagittal");
                    row.Add("ElbowAngle");
                    row.Add("ForearmFront");
                    row.Add("ForearmHorizontal");
                    row.Add("AngularVelocity(rad/s)");
                    row.Add("AngularAcceleration(rad/s2)");
                    writer.WriteRow(row);

                    // Clearing the lists makes the first frame of each phase seed the differences
                    // again instead of differencing across the phase boundary.
                    pastTime = TimeSpan.Zero;
                    pastAngle = 0;
                    angular_velocity_list.Clear();
                    angular_acceleration_list.Clear();
                    //2D/3D解析ファイルを作成
                    for (Int64 i = startContext; i <= endContext; i++)
                    {
                        // Frame numbers outside the file's frame positions are skipped without
                        // writing a row.
                        if (i < position.Count && i >= 0)
                        {
                            //kinectBodyの位置を指定
                            fileRead.Seek(position[(int)(i)], SeekOrigin.Begin);

                            //kinect骨格情報
                            BodyFile.PlayFileGeneric_GetFrame(kinectVer, fileRead, ref timestamp, ref relativeTime, ref ts, ref floorClipPlane, ref kinectStatus, joints, leftHandState, rightHandState, jointRotation);

                            // Rows are written only in BONE mode. Other modes produce a file with
                            // just the header.
                            if (measureType == MeasureControlType.BONE)
                            {
                                CsvRow row2 = new CsvRow();
                                row2.Add(i.ToString());
                                // Without a tracked body, the row gets the frame number and nine
                                // dashes.
                                if (joints.Count >= 1)
                                {
                                    try
                                    {
                                        //ユーザを探す
                                        BodyIndex = KinectDrive.CalculateBodyID(typeScreen, joints);
                                        // The body is re-chosen on every frame from the joints
                                        // read, and the chosen body's joints are then loaded into
                                        // the sphere list.
                                        MeasureHelper.Charge_NewJointsValues(ref sphereList, floorClipPlane, joints, leftHandState, rightHandState, BodyIndex);

                                        // Holds the shoulder abduction in degrees for the CSV,
                                        // then in radians for the velocity step.
                                        double tempData1 = 0;
                                        if (side == Side.Right)
                                        {
                                            // Zero view angles, zero resolution and mirroring on
                                            // match the arguments UpdateInfo uses, so exported
                                            // values equal what a compute-only live pass gives.
                                            tempData1 = sphereList.DrawCompareBonesOnPlane(1, 20, 1, 8, 9, 0, 0, 0, 0, true, true, false, SpheresList.TypeOfAngleDivision._270);
                                            row2.Add(tempData1.ToString("N2"));
                                            // The forearm result is computed here but added after
                                            // the spine and elbow columns, to keep the header
                                            // order.
                                            double[] tempData2 = sphereList.GetEulerAngle3(8, 9, 0, 0, 0, 0, false, true, true, true);
                                            // Same forearm call as the compute-only live path,
                                            // with the downward reference vector and the side flag
                                            // set for the right side.
                                            double[] tempData3 = sphereList.GetEulerAngle3(9, 10, 0, 0, 0, 0, true, false, true, true, false, false, false, false, new Vector3(0, -1, 0), null, null, true);
                                            row2.Add(tempData2[2].ToString("N2"));
                                            double[] tempData4 = sphereList.GetEulerAngle3(1, 20, 0, 0, 0, 0, true, true, false, true);
                                            row2.Add(tempData4[0].ToString("N2"));
                                            row2.Add(tempData4[1].ToString("N2"));
                                            row2.Add(sphereList.CheckAngle_Spheres(9, 8, 10).ToString("N2"));
                                            row2.Add(tempData3[0].ToString("N2"));
                                            row2.Add(tempData3[2].ToString("N2"));
                                        }
                                        else if (side == Side.Left)
                                        {
                                            tempData1 = sphereList.DrawCompareBonesOnPlane(1, 20, 1, 4, 5, 0, 0, 0, 0, true, false, false, SpheresList.TypeOfAngleDivision._270);
                                            row2.Add(tempData1.ToString("N2"));
                                            double[] tempData2 = sphereList.GetEulerAngle3(4, 5, 0, 0, 0, 0, false, true, true, true);
                                            double[] tempData3 = sphereList.GetEulerAngle3(5, 6, 0, 0, 0, 0, true, false, true, true, false, false, false, false, new Vector3(0, -1, 0), null, null, false);
                                            row2.Add(tempData2[2].ToString("N2"));
                                            double[] tempData4 = sphereList.GetEulerAngle3(1, 20, 0, 0, 0, 0, true, true, false, true);
                                            row2.Add(tempData4[0].ToString("N2"));
                                            row2.Add(tempData4[1].ToString("N2"));
                                            row2.Add(sphereList.CheckAngle_Spheres(5, 4, 6).ToString("N2"));
                                            row2.Add(tempData3[0].ToString("N2"));
                                            row2.Add(tempData3[2].ToString("N2"));
                                        }

                                        // Velocity is the angle change over the time step, and
                                        // acceleration is the velocity change over the same step.
                                        // From 1.00 rad at 0.000 s to 1.05 rad at 0.033 s, the
                                        // velocity is 1.52 rad/s. With a previous velocity of
                                        // 1.20, the acceleration is 9.55 rad/s². Two frames with
                                        // equal timestamps divide a double by zero, which yields
                                        // Infinity or NaN rather than an exception.
                                        double angular_velocity;
                                        double angular_acceleration;
                                        // The velocity list is empty only before the first frame
                                        // of each phase. That first frame seeds pastAngle and
                                        // pastTime, and zero is stored as both its velocity and
                                        // its acceleration.
                                        if (angular_velocity_list.Count == 0)
                                        {
                                            // The degree value has already been written to the
                                            // row, so converting now only affects the velocity
                                            // values.
                                            tempData1 = OpenTK.MathHelper.DegreesToRadians(tempData1);
                                            pastAngle = tempData1;
                                            pastTime = ts;
                                            angular_velocity = 0;
                                            angular_acceleration = 0;
                                            angular_velocity_list.Add(0);
                                            angular_acceleration_list.Add(0);
                                        }
                                        else
                                        {
                                            tempData1 = OpenTK.MathHelper.DegreesToRadians(tempData1);
                                            // Needs pastAngle and pastTime from the previous frame
                                            // of this phase, which is why they are reset per
                                            // phase.
                                            angular_velocity = (tempData1 - pastAngle) / (ts - pastTime).TotalSeconds;
                                            angular_acceleration = (angular_velocity - angular_velocity_list[angular_velocity_list.Count - 1]) / (ts - pastTime).TotalSeconds;
                                            pastAngle = tempData1;
                                            pastTime = ts;
                                        }

                                        // Appended so that the next frame's acceleration
                                        // differences against this velocity.
                                        angular_velocity_list.Add(angular_velocity);
                                        angular_acceleration_list.Add(angular_acceleration);
                                        row2.Add(angular_velocity.ToString("N2"));
                                        row2.Add(angular_acceleration.ToString("N2"));

                                        // The movement window is searched only in the first phase.
                                        // The first frame reaching 1 rad/s opens it and records
                                        // its angle; the end stays as it was.
                                        if (hoge == 0 && this.state == 0)
                                        {
                                            if (angular_velocity >= 1)
                                            {
                                                this.angular_startTime_part1 = ts;
                                                this.initial_angle_part1 = tempData1;
                                                this.state = 1;
                                            }
                                        }
                                        else if (hoge == 0 && this.state == 1)
                                        {
                                            // Each further frame reaching 1 rad/s moves the end.
                                            // With velocities 0.4, 1.2, 1.5, 0.8 and 1.1 at t1 to
                                            // t5, the window opens at t2 and ends at t5 with the
                                            // t5 angle. If only the opening frame reaches the
                                            // threshold, the end angle stays 0 and the score shows
                                            // a dash.
                                            if (angular_velocity >= 1)
                                            {
                                                this.angular_endTime_part1 = ts;
                                                this.max_angle_part1 = tempData1;
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // Pads the row to ten cells with dashes. If the failure
                                        // came after the frame and two values, entries 3 to 9 are
                                        // added, seven dashes in all.
                                        for (int j = row2.Count; j <= 9; j++) row2.Add("ー");
                                    }
                                }
                                else
                                {
                                    // Nine dashes follow the frame number, keeping the ten-column
                                    // layout.
                                    row2.Add("ー");
                                    row2.Add("ー");
                                    row2.Add("ー");
                                    row2.Add("ー");
                                    row2.Add("ー");
                                    row2.Add("ー");
                                    row2.Add("ー");
                                    row2.Add("ー");
                                    row2.Add("ー");
                                }
                                // The frame number is always added first, so this row is always
                                // written.
                                if (row2.Count != 0) writer.WriteRow(row2);
                            }
                        }
                    }

                    // Each phase file is closed before the next phase opens its own writer.
                    if (writer != null)
                    {
                        writer.Close();
                        writer.Dispose();
                        writer = null;
                    }
                }
                //解析CSV閉じ
            }
            catch (Exception)
            {
                // Errors are not reported. The open writer is closed here, and the finally block
                // then finds it already null.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
                // The body file is closed here on every path.
                if (fileRead != null) fileRead.Close();
                if (fileReadColor != null) fileReadColor.Close();
            }

            //角速度記録
            RecordMaxScoreAngular(fileName);
        }

        /// <summary>
        /// Writes the title's angular score file into the recording folder with the phase-one
        /// average velocity and the acceleration derived from it. With 0.5 rad at 1.0 s and 2.0 rad
        /// at 2.5 s, the velocity is 1.5/1.5 = 1.00 rad/s and the acceleration 1.00/1.5 = 0.67
        /// rad/s². Either cell is a dash when the end angle is exactly 0.
        /// </summary>
        public void RecordMaxScoreAngular(string path)
        {
            CsvFileWriter writer = null;
            try
            {
                // The folder and the file name are joined with a backslash, and the title becomes
                // part of the name.
                writer = new CsvFileWriter((string)path + "\\" + this.title + "_angular_score.csv");
                CsvRow row = new CsvRow();
                row.Add("Record");
                row.Add("Part 1");
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("Angular_Velocity(rad/s)");
                double angular_velocity = 0;
                // An end angle of 0 also covers the case where no phase-one frame passed the
                // threshold, so no division by the zero-length window happens then.
                if (this.max_angle_part1 != 0)
                {
                    angular_velocity = (this.max_angle_part1 - this.initial_angle_part1) / (this.angular_endTime_part1 - this.angular_startTime_part1).TotalSeconds;
                    row.Add(angular_velocity.ToString("N2"));
                }
                else
                {
                    row.Add("-");
                }
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("Angular_Acceleration(rad/s2)");
                if (this.max_angle_part1 != 0)
                {
                    // Divides the average velocity by the same window length again.
                    double angular_acceleration = (angular_velocity / (this.angular_endTime_part1 - this.angular_startTime_part1).TotalSeconds);
                    row.Add(angular_acceleration.ToString("N2"));
                }
                else
                {
                    row.Add("-");
                }

                writer.WriteRow(row);

                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
            catch (Exception e)
            {
                // A failure is only logged. The file may then hold only some of its rows.
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
        }

        /// <summary>
        /// Closes part 4 and writes the title's score file into the recording folder. Part 4's end
        /// time is the time span between the first and last frame of the body file, and its values
        /// are the running ones at this call. RecordPartResult resets text boxes, so this must run
        /// on the UI thread; elsewhere the access fails and is only logged, and no file is written.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter writer = null;
            try
            {
                // Must come before RecordPartResult, which takes the running values for part 4.
                parts[3].TimeFin = GetEndTime(path);
                RecordPartResult(parts[3]);

                // LoadTimeRecordedValues and the CreateCSV fallback read this file back by its
                // layout: the header row, then InitialTime in row 2 and EndTime in row 3, with
                // parts in columns 1 to 4.
                writer = new CsvFileWriter((string)path + "\\" + this.title + "_score.csv");

                CsvRow row = new CsvRow();
                row.Add("Record");
                row.Add("Part 1");
                row.Add("Part 2");
                row.Add("Part 3");
                row.Add("Part 4");
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("InitialTime");
                // Times are written as Minutes:Seconds.Milliseconds without padding: 1 min 5 s 30
                // ms becomes 1:5.30, which both readers parse back to the same values. A part
                // whose guide step has not been reached gets a dash.
                if (this.guiaIndex > 1) row.Add(parts[0].TimeIni.Minutes + ":" + parts[0].TimeIni.Seconds + "." + parts[0].TimeIni.Milliseconds); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].TimeIni.Minutes + ":" + parts[1].TimeIni.Seconds + "." + parts[1].TimeIni.Milliseconds); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].TimeIni.Minutes + ":" + parts[2].TimeIni.Seconds + "." + parts[2].TimeIni.Milliseconds); else row.Add("-");
                // Part 4 uses the same threshold as part 3, so both fill once the guide has
                // reached its last step.
                if (this.guiaIndex > 3) row.Add(parts[3].TimeIni.Minutes + ":" + parts[3].TimeIni.Seconds + "." + parts[3].TimeIni.Milliseconds); else row.Add("-");
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("EndTime");
                // End times follow the same format and thresholds as the start times.
                if (this.guiaIndex > 1) row.Add(parts[0].TimeFin.Minutes + ":" + parts[0].TimeFin.Seconds + "." + parts[0].TimeFin.Milliseconds); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].TimeFin.Minutes + ":" + parts[1].TimeFin.Seconds + "." + parts[1].TimeFin.Milliseconds); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].TimeFin.Minutes + ":" + parts[2].TimeFin.Seconds + "." + parts[2].TimeFin.Milliseconds); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].TimeFin.Minutes + ":" + parts[3].TimeFin.Seconds + "." + parts[3].TimeFin.Milliseconds); else row.Add("-");
                writer.WriteRow(row);

                // Each angle then gets three rows, current, maximum and minimum, across the four
                // parts. Shoulder sagittal values are stored in the parts but get no rows.
                row = new CsvRow();
                row.Add("ShoulderAbduction_Current");
                if (this.guiaIndex > 1) row.Add(parts[0].ShoulderFront.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].ShoulderFront.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].ShoulderFront.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].ShoulderFront.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add("ShoulderAbduction_Max");
                if (this.guiaIndex > 1) row.Add(parts[0].ShoulderFront_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].ShoulderFront_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].ShoulderFront_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].ShoulderFront_Max.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add("ShoulderAbduction_Min");
                if (this.guiaIndex > 1) row.Add(parts[0].ShoulderFront_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].ShoulderFront_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].ShoulderFront_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].ShoulderFront_Min.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("ShoulderHorizontal_Current");
                if (this.guiaIndex > 1) row.Add(parts[0].ShoulderHorizontal.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].ShoulderHorizontal.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].ShoulderHorizontal.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].ShoulderHorizontal.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add("ShoulderHorizontal_Max");
                if (this.guiaIndex > 1) row.Add(parts[0].ShoulderHorizontal_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].ShoulderHorizontal_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].ShoulderHorizontal_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].ShoulderHorizontal_Max.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add("ShoulderHorizontal_Min");
                if (this.guiaIndex > 1) row.Add(parts[0].ShoulderHorizontal_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].ShoulderHorizontal_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].ShoulderHorizontal_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].ShoulderHorizontal_Min.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);

                // The spine rows follow the same layout and thresholds as the shoulder rows.
                row = new CsvRow();
                row.Add("SpineFront_Current");
                if (this.guiaIndex > 1) row.Add(parts[0].SpineFront.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].SpineFront.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].SpineFront.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].SpineFront.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add("SpineFront_Max");
                if (this.guiaIndex > 1) row.Add(parts[0].SpineFront_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].SpineFront_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].SpineFront_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].SpineFront_Max.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add("SpineFront_Min");
                if (this.guiaIndex > 1) row.Add(parts[0].SpineFront_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].SpineFront_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].SpineFront_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].SpineFront_Min.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("SpineSagittal_Current");
                if (this.guiaIndex > 1) row.Add(parts[0].SpineSagittal.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].SpineSagittal.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].SpineSagittal.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].SpineSagittal.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add("SpineSagittal_Max");
                if (this.guiaIndex > 1) row.Add(parts[0].SpineSagittal_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].SpineSagittal_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].SpineSagittal_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].SpineSagittal_Max.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add("SpineSagittal_Min");
                if (this.guiaIndex > 1) row.Add(parts[0].SpineSagittal_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].SpineSagittal_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].SpineSagittal_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].SpineSagittal_Min.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("ElbowAngle_Current");
                if (this.guiaIndex > 1) row.Add(parts[0].ElbowAngle.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].ElbowAngle.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].ElbowAngle.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].ElbowAngle.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add("ElbowAngle_Max");
                if (this.guiaIndex > 1) row.Add(parts[0].ElbowAngle_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].ElbowAngle_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].ElbowAngle_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].ElbowAngle_Max.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add("ElbowAngle_Min");
                if (this.guiaIndex > 1) row.Add(parts[0].ElbowAngle_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].ElbowAngle_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].ElbowAngle_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].ElbowAngle_Min.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("ForearmFront_Current");
                if (this.guiaIndex > 1) row.Add(parts[0].ForearmFront.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].ForearmFront.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].ForearmFront.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].ForearmFront.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add("ForearmFront_Max");
                if (this.guiaIndex > 1) row.Add(parts[0].ForearmFront_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].ForearmFront_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].ForearmFront_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].ForearmFront_Max.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add("ForearmFront_Min");
                if (this.guiaIndex > 1) row.Add(parts[0].ForearmFront_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].ForearmFront_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].ForearmFront_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].ForearmFront_Min.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("ForearmHorizontal_Current");
                if (this.guiaIndex > 1) row.Add(parts[0].ForearmHorizontal.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].ForearmHorizontal.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].ForearmHorizontal.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].ForearmHorizontal.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add("ForearmHorizontal_Max");
                if (this.guiaIndex > 1) row.Add(parts[0].ForearmHorizontal_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].ForearmHorizontal_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].ForearmHorizontal_Max.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].ForearmHorizontal_Max.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);
                row = new CsvRow();
                row.Add("ForearmHorizontal_Min");
                if (this.guiaIndex > 1) row.Add(parts[0].ForearmHorizontal_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 2) row.Add(parts[1].ForearmHorizontal_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[2].ForearmHorizontal_Min.ToString("N2")); else row.Add("-");
                if (this.guiaIndex > 3) row.Add(parts[3].ForearmHorizontal_Min.ToString("N2")); else row.Add("-");
                writer.WriteRow(row);

                // A successful run closes the writer here. The catch below does the same after a
                // failure.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
            catch (Exception e)
            {
                // A failure is only logged, and the file may be left partly written.
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
            //解析CSV閉じ
        }

        /// <summary>
        /// Loads the start and end time of all four parts from the title's score file in the folder
        /// opened by this window's player. The worker thread uses them to choose the guide text
        /// during playback. Live windows skip this.
        /// </summary>
        private void LoadTimeRecordedValues()
        {
            if (this.typeScreen == 0)
            {
                return;
            }

            // The path stays empty for other screen types, and File.Exists returns false for it.
            string path = "";
            if (this.typeScreen == 1)
            {
                path = WorkSpace.workSpace_View_Menu1.fileOpenName + "\\" + this.title + "_score.csv";
            }
            if (this.typeScreen == 2)
            {
                path = WorkSpace.workSpace_View_Menu2.fileOpenName + "\\" + this.title + "_score.csv";
            }

            if (path != null && File.Exists(path))
            {
                CsvFileReader reader = null;
                try
                {
                    reader = new CsvFileReader(path);
                    CsvRow row = new CsvRow();
                    // The first read skips the header, and the second fills the InitialTime row.
                    // The same row object is reused for the EndTime row.
                    reader.ReadRow(row);
                    reader.ReadRow(row);
                    // Splitting 1:5.30 on colon and dot gives 1, 5 and 30, which become 1 min 5 s
                    // 30 ms. A dash cell does not parse, so every later time, including all end
                    // times, keeps its earlier value.
                    string[] aaa = row[1].Split(new char[] { ':', '.' });
                    this.parts[0].TimeIni = new TimeSpan(0, 0, int.Parse(aaa[0]), int.Parse(aaa[1]), int.Parse(aaa[2]));
                    aaa = row[2].Split(new char[] { ':', '.' });
                    this.parts[1].TimeIni = new TimeSpan(0, 0, int.Parse(aaa[0]), int.Parse(aaa[1]), int.Parse(aaa[2]));
                    aaa = row[3].Split(new char[] { ':', '.' });
                    this.parts[2].TimeIni = new TimeSpan(0, 0, int.Parse(aaa[0]), int.Parse(aaa[1]), int.Parse(aaa[2]));
                    aaa = row[4].Split(new char[] { ':', '.' });
                    this.parts[3].TimeIni = new TimeSpan(0, 0, int.Parse(aaa[0]), int.Parse(aaa[1]), int.Parse(aaa[2]));
                    // Third row: the end times, parsed the same way.
                    reader.ReadRow(row);
                    aaa = row[1].Split(new char[] { ':', '.' });
                    this.parts[0].TimeFin = new TimeSpan(0, 0, int.Parse(aaa[0]), int.Parse(aaa[1]), int.Parse(aaa[2]));
                    aaa = row[2].Split(new char[] { ':', '.' });
                    this.parts[1].TimeFin = new TimeSpan(0, 0, int.Parse(aaa[0]), int.Parse(aaa[1]), int.Parse(aaa[2]));
                    aaa = row[3].Split(new char[] { ':', '.' });
                    this.parts[2].TimeFin = new TimeSpan(0, 0, int.Parse(aaa[0]), int.Parse(aaa[1]), int.Parse(aaa[2]));
                    aaa = row[4].Split(new char[] { ':', '.' });
                    this.parts[3].TimeFin = new TimeSpan(0, 0, int.Parse(aaa[0]), int.Parse(aaa[1]), int.Parse(aaa[2]));
                }
                catch (Exception ex)
                {
                    // Parse errors are logged at debug level, and whatever was loaded before the
                    // error stays.
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the timestamp difference between the first frame of the recording in the given
        /// folder and the frame at the index returned when the file was opened. It returns zero
        /// when anything fails.
        /// </summary>
        private TimeSpan GetEndTime(string path)
        {
            TimeSpan result = TimeSpan.Zero;

            FileStream fileRead = null;
            // Created but not used by the reads below.
            SpheresList sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

            Int64 timestamp = 0;
            Int64 relativeTime = 0;
            TimeSpan ts = new TimeSpan();
            Microsoft.Kinect.Vector4 floorClipPlane = default(Microsoft.Kinect.Vector4);
            ushort kinectStatus = 0;
            List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
            List<HandState> leftHandState = new List<HandState>();
            List<HandState> rightHandState = new List<HandState>();
            List<IReadOnlyDictionary<JointType, JointOrientation>> jointRotation = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
            
            try
            {
                // A default that the open call replaces with the version stored in the file.
                byte kinectVer = 3;
                List<long> position = new List<Int64>();

                //kinectBodyリードのオープン
                string recFolderName_forFileName = path.Substring(path.LastIndexOf('\\') + 1, 21); 
                string kinectBodyPath = Path.Combine(path, "Kinect-Body-" + recFolderName_forFileName + ".kb");

                //ここでファイルのハンドルをオープンし、ヘッダー情報を吸い出す
                Int64 metaDataLength = BodyFile.PlayFileGeneric_Open(kinectBodyPath, ref fileRead, ref position, ref kinectVer);

                //一番最初を読む
                fileRead.Seek(position[0], SeekOrigin.Begin);
                //kinect骨格情報
                BodyFile.PlayFileGeneric_GetFrame(kinectVer, fileRead, ref timestamp, ref relativeTime, ref ts, ref floorClipPlane, ref kinectStatus, joints, leftHandState, rightHandState, jointRotation);

                // Timestamp of the first frame, the base of the returned span.
                TimeSpan startTime = ts;

                //一番最後を読む
                fileRead.Seek(position[(int)(metaDataLength)], SeekOrigin.Begin);
                //kinect骨格情報
                BodyFile.PlayFileGeneric_GetFrame(kinectVer, fileRead, ref timestamp, ref relativeTime, ref ts, ref floorClipPlane, ref kinectStatus, joints, leftHandState, rightHandState, jointRotation);

                TimeSpan endTime = ts;

                // A span, not a clock time, so it counts from the first frame of the recording.
                result = endTime - startTime;
            }
            catch (Exception e)
            {
                // Any failure leaves the result at zero, which becomes part 4's end time.
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                if (fileRead != null)
                    fileRead.Close();
            }

            return result;
        }

        /// <summary>
        /// Hands focus back to the main window once this window has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();　//メインウィンドウをアクティブにする
                MainWindow.myMainWindows.Topmost = true;　//最前面に移動、前にフォーカスできるように
                MainWindow.myMainWindows.Topmost = false;  //本当は、アクティブにするthen裏側に移動させたかった
                MainWindow.myMainWindows.Focus();　//ウィンドウを前面に
            }));
        }

        /// <summary>
        /// Every mouse-up on this window returns focus to the main window.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();　//メインウィンドウをアクティブにする
                MainWindow.myMainWindows.Topmost = true;　//最前面に移動、前にフォーカスできるように
                MainWindow.myMainWindows.Topmost = false;  //本当は、アクティブにするthen裏側に移動させたかった
                MainWindow.myMainWindows.Focus();　//ウィンドウを前面に
            }));
        }

        /// <summary>
        /// Advances the live guide by one step. Each step appends the current recording frame to
        /// InitialFrame.info, the boundaries CreateCSV later reads. Steps 2 to 4 close the previous
        /// part at the recording time, snapshot its running values through RecordPartResult and
        /// start the next part. After the switch, the training player, if present, is started on
        /// every press.
        /// </summary>
        private void btnGuiaNext_Click(object sender, RoutedEventArgs e)
        {
            // The info file is kept in the active recording folder, the same folder CreateCSV
            // later opens through the player.
            string path = Path.Combine(BodyFile.Record_PathFolder, "InitialFrame.info");
            // Incremented before the switch, so the first press runs step 1.
            this.guiaIndex += 1;
            switch (guiaIndex)
            {
                case 1:
                    {
                        this.txt_ButtonNext.Text = (string)System.Windows.Application.Current.TryFindResource("NextToolTip");
                        this.txtGuia.Text = "PRONACIÓN HASTA 90º";
                        this.numInitalFrame = BodyFile.Record_num_frame;
                        // Without the append flag the writer overwrites any earlier file, so each
                        // recording starts a fresh list of boundaries.
                        using (TextWriter writer = new StreamWriter(path))
                        {
                            writer.WriteLine(this.numInitalFrame.ToString());
                        }
                        // Part 1 starts at the current recording time. It is closed by the next
                        // press.
                        this.parts[0].TimeIni = BodyFile.RecordTime;
                    }
                    break;
                case 2:
                    {
                        this.txtGuia.Text = "MANTENER A 90º, 5seg";
                        // Later steps append one line each, giving four lines after step 4.
                        using (TextWriter writer = new StreamWriter(path, true))
                        {
                            writer.WriteLine(BodyFile.Record_num_frame.ToString());
                        }
                        this.parts[0].TimeFin = BodyFile.RecordTime;
                        this.parts[1].TimeIni = BodyFile.RecordTime;
                        // The end time is set before the snapshot. The snapshot also resets the
                        // running values, so the next part's maximum and minimum start fresh.
                        RecordPartResult(parts[0]);
                    }
                    break;
                case 3:
                    {
                        this.txtGuia.Text = "MANTENER A 90º EN SUPINACIÓN";
                        using (TextWriter writer = new StreamWriter(path, true))
                        {
                            writer.WriteLine(BodyFile.Record_num_frame.ToString());
                        }
                        this.parts[1].TimeFin = BodyFile.RecordTime;
                        this.parts[2].TimeIni = BodyFile.RecordTime;
                        RecordPartResult(parts[1]);
                    }
                    break;
                case 4:
                    {
                        this.txtGuia.Text = "MANTENER CON OJOS CERRADOS, 5seg";
                        using (TextWriter writer = new StreamWriter(path, true))
                        {
                            writer.WriteLine(BodyFile.Record_num_frame.ToString());
                        }
                        // The button is hidden after the last step. Part 4 is closed by
                        // RecordMaxScore instead.
                        this.btnGuiaNext.Visibility = Visibility.Hidden;
                        this.parts[2].TimeFin = BodyFile.RecordTime;
                        this.parts[3].TimeIni = BodyFile.RecordTime;
                        RecordPartResult(parts[2]);
                    }
                    break;
            }

            // Starts the training player on every press, including the first.
            if (WorkSpace.workSpace_TrainingPlayer != null)
            {
                WorkSpace.workSpace_TrainingPlayer.Play();
            }
        }

        /// <summary>
        /// Copies the current, maximum and minimum values into the given part, then clears them and
        /// the text boxes the same way a reset does. It touches WPF controls, so callers must be on
        /// the UI thread.
        /// </summary>
        private void RecordPartResult(PartRecord partRecord)
        {
            partRecord.ShoulderFront = shoulderFront;
            partRecord.ShoulderFront_Max = shoulderFront_Max;
            partRecord.ShoulderFront_Min = shoulderFront_Min;
            partRecord.ShoulderSagittal = shoulderSagittal;
            partRecord.ShoulderSagittal_Max = shoulderSagittal_Max;
            partRecord.ShoulderSagittal_Min = shoulderSagittal_Min;
            partRecord.ShoulderHorizontal = shoulderHorizontal;
            partRecord.ShoulderHorizontal_Max = shoulderHorizontal_Max;
            partRecord.ShoulderHorizontal_Min = shoulderHorizontal_Min;
            partRecord.SpineFront = spineFront;
            partRecord.SpineFront_Max = spineFront_Max;
            partRecord.SpineFront_Min = spineFront_Min;
            partRecord.SpineSagittal = spineSagittal;
            partRecord.SpineSagittal_Max = spineSagittal_Max;
            partRecord.SpineSagittal_Min = spineSagittal_Min;
            partRecord.ElbowAngle = elbowAngle;
            partRecord.ElbowAngle_Max = elbowAngle_Max;
            partRecord.ElbowAngle_Min = elbowAngle_Min;
            partRecord.ForearmFront = forearmFront;
            partRecord.ForearmFront_Max = forearmFront_Max;
            partRecord.ForearmFront_Min = forearmFront_Min;
            partRecord.ForearmHorizontal = forearmHorizontal;
            partRecord.ForearmHorizontal_Max = forearmHorizontal_Max;
            partRecord.ForearmHorizontal_Min = forearmHorizontal_Min;

            // The values are cleared only after the copy above, so the part keeps what was shown
            // at the moment of the step.
            shoulderFront = 0;
            shoulderSagittal = 0;
            shoulderHorizontal = 0;
            spineFront = 0;
            spineSagittal = 0;
            elbowAngle = 0;
            forearmFront = 0;
            forearmHorizontal = 0;
            shoulderFront_Max = 0;
            shoulderSagittal_Max = 0;
            shoulderHorizontal_Max = 0;
            spineFront_Max = 0;
            spineSagittal_Max = 0;
            elbowAngle_Max = 0;
            forearmFront_Max = 0;
            forearmHorizontal_Max = 0;
            shoulderFront_Min = 0;
            shoulderSagittal_Min = 0;
            shoulderHorizontal_Min = 0;
            spineFront_Min = 0;
            spineSagittal_Min = 0;
            elbowAngle_Min = 0;
            forearmFront_Min = 0;
            forearmHorizontal_Min = 0;

            // Makes the next worker pass seed the new part's extremes from its first reading.
            this.initial = true;

            // Dashes show that the new part has no values yet, until the next worker pass fills
            // them.
            this.txtData1_Initial.Text = "ー";
            this.txtData1_Max.Text = "ー";
            this.txtData1_Now.Text = "ー";

            this.txtData2_Initial.Text = "ー";
            this.txtData2_Max.Text = "ー";
            this.txtData2_Now.Text = "ー";

            this.txtData3_Initial.Text = "ー";
            this.txtData3_Max.Text = "ー";
            this.txtData3_Now.Text = "ー";

            this.txtData4_Initial.Text = "ー";
            this.txtData4_Max.Text = "ー";
            this.txtData4_Now.Text = "ー";

            this.txtData5_Initial.Text = "ー";
            this.txtData5_Max.Text = "ー";
            this.txtData5_Now.Text = "ー";

            this.txtData6_Initial.Text = "ー";
            this.txtData6_Max.Text = "ー";
            this.txtData6_Now.Text = "ー";

            this.txtData7_Initial.Text = "ー";
            this.txtData7_Max.Text = "ー";
            this.txtData7_Now.Text = "ー";
        }

        /// <summary>
        /// Stops the timer and drops the reference. When no timer is set, nothing happens.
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
        /// Minimizing is delegated to the helper, which is told this window's source type.
        /// </summary>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            MeasureHelper.Window_Minimize(this.typeScreen);
        }
    }
}
