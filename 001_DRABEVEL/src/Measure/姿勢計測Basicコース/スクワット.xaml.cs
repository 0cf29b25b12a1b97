/*
 * Measures squat posture angles from a tracked skeleton in a WPF window, either live (typeScreen
 * 0) or for a recorded body file (typeScreen 1 or 2). On each frame, UpdateInfo2 computes seven
 * angles from the sphere list and, when a resolution is given, draws arcs, labels and reference
 * lines with OpenGL. It then starts WriteInfo_Thread, which folds the angles into running maximum,
 * minimum and frame fields and refreshes the text boxes. While live recording runs during a
 * course, a drop of the spine base by more than 0.2 starts a three-second timer that presses the
 * record button. Playback windows replay the body file on load and write a score CSV through
 * RecordMaxScore.
 */
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace DRABEVEL.Measure.姿勢計測Basicコース
{
    /// <summary>
    /// スクワット.xaml の相互作用ロジック
    /// </summary>
    public partial class スクワット : Window, MeasureControl
    {
        /// <summary>
        /// Selects the measurement branch: the angle computation in UpdateInfo2 and the per-frame
        /// CSV rows run only when this value casts to 0.
        /// </summary>
        private MeasureControlType measureType;
        public MeasureControlType MeasureType { get { return measureType; } }
        /// <summary>
        /// When true, pressing the left mouse button on the window drags it (see
        /// Window_MouseLeftButtonDown); otherwise the window stays where it is.
        /// </summary>
        public bool IsMovable { get; set; }
        /// <summary>
        /// Set by Window_Loaded once AnalizeVideo has returned on a playback screen; on the live
        /// screen it stays false.
        /// </summary>
        private bool isAnalized;
        /// <summary>
        /// 0 selects the live screen, 1 and 2 the two playback screens. It picks the title prefix,
        /// the MeasureHelper slot cleared on close, the player control used for CSV export and
        /// whether the recording is analysed on load.
        /// </summary>
        private byte typeScreen;
        public bool IsAnalized { get { return isAnalized; } }
        /// <summary>
        /// Measurement name given to the constructor; it is appended to the title text and names
        /// the score file as title + "_score.csv".
        /// </summary>
        private string title;
        private string windowsTitle;
        public string WindowsTitle
        {
            get
            {
                return windowsTitle;
            }
            // Stores the value and then writes it to txtTitle through that control's dispatcher,
            // so the setter can be called from a thread other than the UI thread.
            set
            {
                windowsTitle = value;
                txtTitle.Dispatcher.Invoke((Action)(() =>
                {
                    txtTitle.Text = windowsTitle;
                }));
            }
        }

        /// <summary>
        /// Latest per-frame angles, displayed with a ° suffix. UpdateInfo2 writes them and
        /// WriteInfo_Thread reads them, so they are the hand-off between the computing call and the
        /// statistics thread.
        /// </summary>
        private double kneeLeft;
        private double kneeRight;
        private double ankleLeft;

        private double spineFront;
        private double spineSagittal;

        private double ankleRight;
        private double angleBtwLegs;

        /// <summary>
        /// Largest value seen since construction or the last reset; WriteInfo_Thread seeds each one
        /// with the first frame's value and only raises it afterwards.
        /// </summary>
        private double kneeLeft_Max;
        private double kneeRight_Max;
        private double ankleLeft_Max;

        private double spineFront_Max;
        private double spineSagittal_Max;

        private double ankleRight_Max;
        private double angleBtwLegs_Max;

        /// <summary>
        /// Smallest value seen since construction or the last reset, seeded like the maxima; the
        /// text boxes whose names end in _Initial display these minima.
        /// </summary>
        private double kneeLeft_Min;
        private double kneeRight_Min;
        private double ankleLeft_Min;

        private double spineFront_Min;
        private double spineSagittal_Min;

        private double ankleRight_Min;
        private double angleBtwLegs_Min;

        /// <summary>
        /// Value of BodyFile.Record_num_frame when each maximum was last raised. The seeding frame
        /// does not set these, so a maximum that never rises after seeding keeps frame 0 after a
        /// reset.
        /// </summary>
        private long kneeLeft_Max_Frame;
        private long kneeRight_Max_Frame;
        private long ankleLeft_Max_Frame;

        private long spineFront_Max_Frame;
        private long spineSagittal_Max_Frame;

        private long ankleRight_Max_Frame;
        private long angleBtwLegs_Max_Frame;

        /// <summary>
        /// Frame numbers for the minima, taken from BodyFile.Record_num_frame under the same strict
        /// comparison, so a tie keeps the earlier frame.
        /// </summary>
        private long kneeLeft_Min_Frame;
        private long kneeRight_Min_Frame;
        private long ankleLeft_Min_Frame;

        private long spineFront_Min_Frame;
        private long spineSagittal_Min_Frame;

        private long ankleRight_Min_Frame;
        private long angleBtwLegs_Min_Frame;

        /// <summary>
        /// Snapshot of all seven current angles taken on the frame where one knee reached a new
        /// minimum that is also lower than the other knee's minimum, that is, the frame with the
        /// smallest knee angle found so far.
        /// </summary>
        private double minAngle_kneeLeft;
        private double minAngle_kneeRight;
        private double minAngle_ankleLeft;

        private double minAngle_spineFront;
        private double minAngle_spineSagittal;

        private double minAngle_ankleRight;
        private double minAngle_angleBtwLegs;

        // 自動終了機能用
        private bool isAutoStop = true;
        /// <summary>
        /// Latches once the spine-base drop has armed the stop timer, which blocks a second timer.
        /// It is cleared when the drop is undone before the timer fires, or by the reset handler;
        /// isAutoStop, from the constructor, gates the whole feature.
        /// </summary>
        private bool AutoStop = false;
        // 算出したフレーム番号と計測値をブレイクタイムに記録する
        private void RecordPartResult(PartRecord partRecord)
        {
            partRecord.kneeLeft = kneeLeft;
            partRecord.kneeLeft_Max = kneeLeft_Max;
            partRecord.kneeLeft_Min = kneeLeft_Min;

            partRecord.kneeLeft_Max_Frame = kneeLeft_Max_Frame;
            partRecord.kneeLeft_Min_Frame = kneeLeft_Min_Frame;

            partRecord.kneeRight = kneeRight;
            partRecord.kneeRight_Max = kneeRight_Max;
            partRecord.kneeRight_Min = kneeRight_Min;

            partRecord.kneeRight_Max_Frame = kneeRight_Max_Frame;
            partRecord.kneeRight_Min_Frame = kneeRight_Min_Frame;

            partRecord.ankleLeft = ankleLeft;
            partRecord.ankleLeft_Max = ankleLeft_Max;
            partRecord.ankleLeft_Min = ankleLeft_Min;

            partRecord.ankleLeft_Max_Frame = ankleLeft_Max_Frame;
            partRecord.ankleLeft_Min_Frame = ankleLeft_Min_Frame;

            partRecord.spineFront = spineFront;
            partRecord.spineFront_Max = spineFront_Max;
            partRecord.spineFront_Min = spineFront_Min;

            partRecord.spineFront_Max_Frame = spineFront_Max_Frame;
            partRecord.spineFront_Min_Frame = spineFront_Min_Frame;

            partRecord.spineSagittal = spineSagittal;
            partRecord.spineSagittal_Max = spineSagittal_Max;
            partRecord.spineSagittal_Min = spineSagittal_Min;

            partRecord.spineSagittal_Max_Frame = spineSagittal_Max_Frame;
            partRecord.spineSagittal_Min_Frame = spineSagittal_Min_Frame;

            partRecord.ankleRight = ankleRight;
            partRecord.ankleRight_Max = ankleRight_Max;
            partRecord.ankleRight_Min = ankleRight_Min;

            partRecord.ankleRight_Max_Frame = ankleRight_Max_Frame;
            partRecord.ankleRight_Min_Frame = ankleRight_Min_Frame;

            partRecord.angleBtwLegs = angleBtwLegs;
            partRecord.angleBtwLegs_Max = angleBtwLegs_Max;
            partRecord.angleBtwLegs_Min = angleBtwLegs_Min;

            partRecord.angleBtwLegs_Max_Frame = angleBtwLegs_Max_Frame;
            partRecord.angleBtwLegs_Min_Frame = angleBtwLegs_Min_Frame;

            partRecord.minAngle_kneeLeft = minAngle_kneeLeft;
            partRecord.minAngle_kneeRight = minAngle_kneeRight;
            partRecord.minAngle_ankleLeft = minAngle_ankleLeft;

            partRecord.minAngle_spineFront = minAngle_spineFront;
            partRecord.minAngle_spineSagittal = minAngle_spineSagittal;

            partRecord.minAngle_ankleRight = minAngle_ankleRight;
            partRecord.minAngle_angleBtwLegs = minAngle_angleBtwLegs;
        }

        /// <summary>
        /// Builds the window for one screen type. Type 0 gets a "LIVE " prefix, and types 1 and 2
        /// get the matching playback file name before the title; any other value leaves the title
        /// text from the XAML. isAutoStop enables or disables the spine-drop stop for this window.
        /// </summary>
        public スクワット(string title, byte typeScreen, bool isAutoStop)
        {
            InitializeComponent();
            this.title = title;
            this.typeScreen = typeScreen;
            this.isAutoStop = isAutoStop;

            switch (typeScreen)
            {
                case 0:
                    txtTitle.Text = "LIVE " + title;
                    // CSV export reads frames through a player control, which the live screen does
                    // not use; btnCSV_Click would also return early for type 0.
                    btnCSV.IsEnabled = false;
                    // While a course is executing, the close button of the live window is
                    // disabled, so the window cannot be closed from it.
                    if (CourseResult.CourseExecuteHelper.courseExecuteActive) btnClose.IsEnabled = false;
                    break;
                case 1:
                    txtTitle.Text = WorkSpace.playFileName1 + " " + title;
                    break;
                case 2:
                    txtTitle.Text = WorkSpace.playFileName2 + " " + title;
                    break;
            }
            // Keeps the composed title so that WindowsTitle and the CSV default file name start
            // from it.
            windowsTitle = txtTitle.Text;
            // The two knee views, data 3 and 4, start active; ViewActive_Reset restores this same
            // pair.
            viewData3.Active = true;
            viewData4.Active = true;

            // null marks that no playback analysis has run yet. RecordMaxScore then falls back to
            // copying the live fields.
            parts[0] = null;
        }

        /// <summary>
        /// Re-arms updateInfo so that the next UpdateInfo call computes instead of only setting the
        /// flag back after a Paint.
        /// </summary>
        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        /// <summary>
        /// True until WriteInfo_Thread seeds the maxima and minima. While it is true, UpdateInfo2
        /// also keeps recapturing initialSpineBase, and the reset handler sets it back to true.
        /// </summary>
        bool initial = true;
        /// <summary>
        /// Paint leaves this false, so the next UpdateInfo2 call only sets it back to true and
        /// computes nothing. Example: Paint, UpdateInfo, UpdateInfo computes once inside Paint and
        /// once in the second UpdateInfo.
        /// </summary>
        bool updateInfo = true;
        /// <summary>
        /// Position of sphere 0 taken at the start of a measurement; auto-stop compares the current
        /// Y of sphere 0 with its Y.
        /// </summary>
        OpenTK.Vector3 initialSpineBase;

        /// <summary>
        /// Single slot for analysed results; it stays null until AnalizeVideo or RecordMaxScore
        /// creates the record.
        /// </summary>
        PartRecord[] parts = new PartRecord[1];

        /// <summary>
        /// Created on the main window's dispatcher when the drop is first seen. It is null whenever
        /// no stop is pending, and also after it has fired.
        /// </summary>
        System.Windows.Threading.DispatcherTimer automaticStop_Timer;

        /// <summary>
        /// Zero width and height make minusZ false in UpdateInfo2, so this path computes angles and
        /// statistics without any OpenGL drawing.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            UpdateInfo2(sphereList, 0, 0, 0, 0, true);
        }

        /// <summary>
        /// Computes the seven angles from sphereList and draws them into the current GL context
        /// when a resolution is given. It then starts WriteInfo_Thread and checks auto-stop. angleX
        /// and angleY only rotate the text labels, and kagami selects the label offset side and is
        /// passed on to the drawing calls.
        /// </summary>
        public void UpdateInfo2(SpheresList sphereList, float angleX = 0, float angleY = 0, int resolution_w = 0, int resolution_h = 0, bool kagami = true)
        {
            // Skipped once right after Paint; see updateInfo.
            if (updateInfo)
            {
                //データ計算
                bool minusZ = (resolution_w == 0 && resolution_h == 0) ? false : true;

                // minusZ is true when either resolution is non-zero (the Paint path) and false for
                // 0 by 0 (the UpdateInfo path). Every drawing block below requires it, but each
                // angle value is still computed, except the leg angle, which has its own gate.
                if ((int)this.measureType == 0)
                {
                    // CheckAngle_Spheres gives the angle at sphere 13 between the lines to 12 and
                    // 14; the right knee uses 17, 16 and 18 in the same pattern.
                    kneeLeft = sphereList.CheckAngle_Spheres(13, 12, 14);
                    kneeRight = sphereList.CheckAngle_Spheres(17, 16, 18);

                    if (minusZ && viewData3.Active)
                    {
                        Vector3 temppos;
                        // Arc_line receives the three spheres and the angle and returns the
                        // position that anchors the label. The matrix is pushed first so that the
                        // translate and rotations affect only this label.
                        temppos = _3D_geometric.Arc_line(
                            sphereList.GetPositionSphere(13),
                            sphereList.GetPositionSphere(12),
                            sphereList.GetPositionSphere(14),
                            kneeLeft, 1f, 30);
                        GL.PushMatrix();
                        GL.Translate(temppos);
                        // 計算
                        float angle1_y = 360f - (angleX) % 360f;
                        // 360 − (angleX mod 360) amounts to a rotation by −angleX about Y; for
                        // example, angleX 30 gives 330 and angleX 400 gives 320. The X rotation
                        // below applies the same rule to angleY after the Y rotation.
                        GL.Rotate(angle1_y, 0f, 1f, 0f);
                        float angle1_x = 360f - (angleY) % 360f;
                        GL.Rotate(angle1_x, 1f, 0f, 0f);

                        _2DTextDisplay textDiaplay;
                        string temptext;
                        // N0 rounds to whole degrees, so 87.6 is shown as "88°".
                        temptext = kneeLeft.ToString("N0") + "°";

                        // 2D描写クラスの設定
                        textDiaplay = new _2DTextDisplay(
                        new System.Drawing.Size(resolution_w, resolution_h),
                        new System.Drawing.Size(85, 30), System.Drawing.Color.White, 24);
                        textDiaplay.AddLine(temptext, new System.Drawing.PointF(0, 0));
                        // The 85 by 30 label in size 24 is drawn 0.2 to the side and 0.2 down from
                        // the anchor, and the side flips with kagami.
                        if (kagami) { textDiaplay.Draw3D(0.2, -0.2, 0, kagami); }
                        else { textDiaplay.Draw3D(-0.2, -0.2, 0, kagami); }
                        // Pops the matrix pushed above, so later drawing is not shifted or rotated
                        // by this label's transforms.
                        GL.PopMatrix();
                    }
                    if (minusZ && viewData4.Active)
                    {
                        // Same label procedure as the left knee, applied to the right-knee spheres
                        // 17, 16 and 18 and shown only when viewData4 is active.
                        Vector3 temppos;
                        temppos = _3D_geometric.Arc_line(
                            sphereList.GetPositionSphere(17),
                            sphereList.GetPositionSphere(16),
                            sphereList.GetPositionSphere(18),
                            kneeRight, 1f, 30);
                        GL.PushMatrix();
                        GL.Translate(temppos);
                        // 計算
                        float angle1_y = 360f - (angleX) % 360f;
                        GL.Rotate(angle1_y, 0f, 1f, 0f);
                        float angle1_x = 360f - (angleY) % 360f;
                        GL.Rotate(angle1_x, 1f, 0f, 0f);

                        _2DTextDisplay textDiaplay;
                        string temptext;
                        temptext = kneeRight.ToString("N0") + "°";

                        // 2D描写クラスの設定
                        textDiaplay = new _2DTextDisplay(
                        new System.Drawing.Size(resolution_w, resolution_h),
                        new System.Drawing.Size(85, 30), System.Drawing.Color.White, 24);
                        textDiaplay.AddLine(temptext, new System.Drawing.PointF(0, 0));
                        if (kagami) { textDiaplay.Draw3D(0.2, -0.2, 0, kagami); }
                        else { textDiaplay.Draw3D(-0.2, -0.2, 0, kagami); }
                        GL.PopMatrix();
                    }
                    if (minusZ && viewData5.Active)
                    {
                        // DrawCompareBonesOnPlane returns the angle for spheres 14 and 13 on the
                        // plane chosen by its leading arguments. The else branch repeats the call
                        // with viewData5.Active replaced by false, so ankleLeft is updated whether
                        // or not the view is shown. The left side passes false and the right side
                        // passes true in the flag after kagami.
                        ankleLeft = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 14, 13, angleX, angleY, resolution_w, resolution_h, kagami, false, viewData5.Active, SpheresList.TypeOfAngleDivision._180, false, false);

                        Vector3 targetSPhere = sphereList.GetPositionSphere(14);
                        Vector3 comparisonSPhere = sphereList.GetPositionSphere(13);
                        // sphereDetection takes X and Z from sphere 14 and Y from sphere 13, which
                        // gives a point straight above or below 14, so the orange line is
                        // vertical. Example: 14 at (0.1, 0.1, 2.0) and 13 at (0.12, 0.5, 1.95)
                        // give (0.1, 0.5, 2.0).
                        Vector3 sphereDetection = comparisonSPhere;
                        sphereDetection.X = targetSPhere.X;
                        sphereDetection.Z = targetSPhere.Z;
                        _3D_geometric.Line(System.Drawing.Color.Orange,
                            targetSPhere.X, targetSPhere.Y, targetSPhere.Z,
                            sphereDetection.X, sphereDetection.Y, sphereDetection.Z,
                            255, 10);
                    }
                    else
                    {
                        ankleLeft = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 14, 13, angleX, angleY, resolution_w, resolution_h, kagami, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                    }
                    if (minusZ && viewData6.Active)
                    {
                        // Right-side counterpart using spheres 18 and 17 with the side flag true,
                        // plus the same vertical orange line from sphere 18.
                        ankleRight = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 18, 17, angleX, angleY, resolution_w, resolution_h, kagami, true, viewData6.Active, SpheresList.TypeOfAngleDivision._180, false, false);

                        Vector3 targetSPhere = sphereList.GetPositionSphere(18);
                        Vector3 comparisonSPhere = sphereList.GetPositionSphere(17);
                        Vector3 sphereDetection = comparisonSPhere;
                        sphereDetection.X = targetSPhere.X;
                        sphereDetection.Z = targetSPhere.Z;
                        _3D_geometric.Line(System.Drawing.Color.Orange,
                            targetSPhere.X, targetSPhere.Y, targetSPhere.Z,
                            sphereDetection.X, sphereDetection.Y, sphereDetection.Z,
                            255, 10);
                    }
                    else
                    {
                        ankleRight = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 18, 17, angleX, angleY, resolution_w, resolution_h, kagami, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                    }

                    if (viewData1.Active && minusZ)
                    {
                        // Both spine angles compare spheres 0 and 20. Front uses plane selector 1
                        // and sagittal uses 2, and both pass true in the last-but-one argument
                        // where the ankle calls pass false.
                        spineFront = sphereList.DrawCompareBonesOnPlane(1, -2, -2, 0, 20, angleX, angleY, resolution_w, resolution_h, kagami, true, true, SpheresList.TypeOfAngleDivision._180, true, false);

                        Vector3 targetSPhere = sphereList.GetPositionSphere(0);
                        Vector3 comparisonSPhere = sphereList.GetPositionSphere(20);
                        Vector3 sphereDetection = comparisonSPhere;
                        sphereDetection.X = targetSPhere.X;
                        sphereDetection.Z = targetSPhere.Z;
                        _3D_geometric.Line(System.Drawing.Color.Orange,
                            targetSPhere.X, targetSPhere.Y, targetSPhere.Z,
                            sphereDetection.X, sphereDetection.Y, sphereDetection.Z,
                            255, 10);
                    }
                    else
                    {
                        spineFront = sphereList.DrawCompareBonesOnPlane(1, -2, -2, 0, 20, angleX, angleY, resolution_w, resolution_h, kagami, true, false, SpheresList.TypeOfAngleDivision._180, true, false);
                    }
                    if (viewData2.Active && minusZ)
                    {
                        spineSagittal = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 0, 20, angleX, angleY, resolution_w, resolution_h, kagami, true, true, SpheresList.TypeOfAngleDivision._180, true, false);

                        Vector3 targetSPhere = sphereList.GetPositionSphere(0);
                        Vector3 comparisonSPhere = sphereList.GetPositionSphere(20);
                        Vector3 sphereDetection = comparisonSPhere;
                        sphereDetection.X = targetSPhere.X;
                        sphereDetection.Z = targetSPhere.Z;
                        _3D_geometric.Line(System.Drawing.Color.Orange,
                            targetSPhere.X, targetSPhere.Y, targetSPhere.Z,
                            sphereDetection.X, sphereDetection.Y, sphereDetection.Z,
                            255, 10);
                    }
                    else
                    {
                        spineSagittal = sphereList.DrawCompareBonesOnPlane(2, -2, -2, 0, 20, angleX, angleY, resolution_w, resolution_h, kagami, true, false, SpheresList.TypeOfAngleDivision._180, true, false);
                    }


                    // When either spine view is active, one more vertical orange line is drawn
                    // from sphere 0 upward past sphere 20.
                    if ((viewData1.Active == true || viewData2.Active == true) && minusZ)
                    {
                        Vector3 targetSPhere = sphereList.GetPositionSphere(0);

                        Vector3 sphereDetection = sphereList.GetPositionSphere(20);
                        sphereDetection.X = targetSPhere.X;
                        sphereDetection.Z = targetSPhere.Z;
                        // Doubles the vertical span, so Y becomes 2·Y20 − Y0. With Y0 0.9 and Y20
                        // 1.4 the line ends at 1.9, twice the height difference between spheres 0
                        // and 20.
                        sphereDetection.Y = sphereDetection.Y + (sphereDetection.Y - targetSPhere.Y);

                        _3D_geometric.Line(System.Drawing.Color.Orange,
                            targetSPhere.X, targetSPhere.Y, targetSPhere.Z,
                            sphereDetection.X, sphereDetection.Y, sphereDetection.Z,
                            255, 10);
                    }
                    // The leg angle is computed only while both knee angles are at or below 165.
                    // For example, knees at 170 and 150 skip it, and angleBtwLegs keeps its last
                    // value.
                    if (kneeLeft <= 165 && kneeRight <= 165)
                    {
                        // Any exception in this block is swallowed, which also leaves angleBtwLegs
                        // unchanged.
                        try
                        {
                            // All four spheres 13, 16, 17 and 12 must report Tracking, because
                            // their positions define the two lines that are intersected.
                            if (sphereList.GetJointTrakingState(13) == SpheresList.Sphere.JointTrackingState.Tracking &&
                                            sphereList.GetJointTrakingState(16) == SpheresList.Sphere.JointTrackingState.Tracking &&
                                            sphereList.GetJointTrakingState(17) == SpheresList.Sphere.JointTrackingState.Tracking &&
                                            sphereList.GetJointTrakingState(12) == SpheresList.Sphere.JointTrackingState.Tracking)
                            {
                                Vector3 _13 = sphereList.GetPositionSphere(13);
                                Vector3 _17 = sphereList.GetPositionSphere(17);

                                Vector3 _12 = sphereList.GetPositionSphere(12);
                                Vector3 _16 = sphereList.GetPositionSphere(16);
                                // 二直線が交差する2座標
                                Vector2 intersectionPoint = _2D_geometric.LineIntersectionPoint(
                                    new Vector2(_13.X, _13.Z), new Vector2(_12.X, _12.Z), new Vector2(_17.X, _17.Z), new Vector2(_16.X, _16.Z));

                                // The crossing point is lifted to sphere 12's height, and the 2D Y
                                // component goes back into Z.
                                Vector3 centerAngle = new Vector3(intersectionPoint.X, _12.Y, intersectionPoint.Y);

                                // Moving 13 and 17 to the same height makes the angle at
                                // centerAngle a horizontal one. Example: with the crossing at (0,
                                // 0) in X–Z, 13 at (−0.1, 0.3) and 17 at (0.1, 0.3), the two
                                // horizontal vectors are 36.9 degrees apart.
                                _13.Y = _12.Y;
                                _17.Y = _12.Y;
                                angleBtwLegs = _3D_geometric.CalculateAngle(centerAngle, _13, _17);

                                if (minusZ && viewData7.Active)
                                {
                                    Vector3 temppos;
                                    // Label for the leg angle, anchored by Arc_line with 2 instead
                                    // of 1 as its fifth argument and drawn only when viewData7 is
                                    // active.
                                    temppos = _3D_geometric.Arc_line(
                                        centerAngle,
                                        _13,
                                        _17,
                                        angleBtwLegs, 2f, 30);
                                    GL.PushMatrix();
                                    GL.Translate(temppos);
                                    // 計算
                                    float angle1_y = 360f - (angleX) % 360f;
                                    GL.Rotate(angle1_y, 0f, 1f, 0f);
                                    float angle1_x = 360f - (angleY) % 360f;
                                    GL.Rotate(angle1_x, 1f, 0f, 0f);

                                    _2DTextDisplay textDiaplay;
                                    string temptext;
                                    temptext = angleBtwLegs.ToString("N0") + "°";

                                    // 2D描写クラスの設定
                                    textDiaplay = new _2DTextDisplay(
                                    new System.Drawing.Size(resolution_w, resolution_h),
                                    new System.Drawing.Size(85, 30), System.Drawing.Color.White, 24);
                                    textDiaplay.AddLine(temptext, new System.Drawing.PointF(0, 0));
                                    if (kagami) { textDiaplay.Draw3D(0.2, -0.2, 0, kagami); }
                                    else { textDiaplay.Draw3D(-0.2, -0.2, 0, kagami); }
                                    GL.PopMatrix();
                                }
                            }
                        }
                        catch { }
                    }
                }
                // Records the spine base on each call until WriteInfo_Thread has cleared initial.
                // An exception from the lookup keeps the previous value.
                if (initial)
                {
                    try
                    {
                        initialSpineBase = sphereList.GetPositionSphere(0);
                    }
                    catch { }
                }
                // Statistics and text boxes are updated on a new thread per call, started after
                // this frame's angle fields are set.
                WriteInfo_Thread();
                // Auto-stop applies only to the live screen, and only while a course is running,
                // view 2 is recording and the constructor enabled it.
                if (typeScreen == 0 && CourseResult.CourseExecuteHelper.courseExecuteActive && WorkSpace.state_view2 == WorkSpace.State.RECORDING && isAutoStop)
                {
                    if (!AutoStop)
                    {
                        // Drop of sphere 0's Y below its starting Y. For example, a start of 0.95
                        // and a current 0.70 give 0.25, which is above 0.2 and arms the timer.
                        if ((initialSpineBase.Y - sphereList.GetPositionSphere(0).Y) > 0.2)
                        {
                            AutoStop = true;
                            // The timer is built on the main window's dispatcher so its Tick runs
                            // there, and the null check prevents a second timer.
                            MainWindow.myMainWindows.Dispatcher.Invoke((Action)(() =>
                            {
                                if (automaticStop_Timer == null)
                                {
                                    automaticStop_Timer = new System.Windows.Threading.DispatcherTimer(DispatcherPriority.Normal);
                                    // 3000 ms leaves three seconds between the detected drop and
                                    // the stop.
                                    automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(3000);
                                    automaticStop_Timer.Tick += AutomaticStop_Timer_Tick;
                                    automaticStop_Timer.Start();
                                }
                            }));
                        }
                    }
                    else
                    {
                        // Once armed, rising back to within 0.2 of the start cancels the pending
                        // stop and clears AutoStop, so a later drop arms it again. After the timer
                        // has fired it is null and this branch does nothing, so AutoStop stays set
                        // until the reset handler runs.
                        if (automaticStop_Timer != null)
                        {
                            if ((initialSpineBase.Y - sphereList.GetPositionSphere(0).Y) <= 0.2)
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
                // A skipped call re-arms the flag for the following call.
                updateInfo = true;
            }
        }

        /// <summary>
        /// Fires once. The timer is stopped and dropped first, then StopRecord_CaseFlag is set and
        /// the record button handler is pressed, but only if view 2 is still recording.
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
        /// Forces a computation with drawing for this frame and then clears updateInfo, so the next
        /// UpdateInfo call is skipped and the angles are computed once per Paint.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            updateInfo = true;
            UpdateInfo2(sphereList, angleX, angleY, resolution_w, resolution_h, kagami);
            updateInfo = false;
        }

        /// <summary>
        /// Left empty, so this measurement adds nothing to the 2D drawing.
        /// </summary>
        public void _2D_Paint(DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {

        }

        /// <summary>
        /// Starts a new thread per call. The thread updates the running extremes, their frames and
        /// the minAngle snapshot from the current fields, then writes all 21 text boxes through the
        /// window's dispatcher. Frame numbers come from BodyFile.Record_num_frame.
        /// </summary>
        private void WriteInfo_Thread()
        {
            Thread thread1 = new Thread(
                delegate ()
                {
                    //最大測定値、最小測定値の測定
                    if (initial)
                    {
                        // The first run after construction or reset seeds the maxima and minima
                        // with the current values, so later comparisons start from measured data
                        // rather than zero.
                        kneeLeft_Max = kneeLeft;
                        kneeRight_Max = kneeRight;
                        ankleLeft_Max = ankleLeft;

                        spineFront_Max = spineFront;
                        spineSagittal_Max = spineSagittal;

                        ankleRight_Max = ankleRight;
                        angleBtwLegs_Max = angleBtwLegs;

                        kneeLeft_Min = kneeLeft;
                        kneeRight_Min = kneeRight;
                        ankleLeft_Min = ankleLeft;

                        spineFront_Min = spineFront;
                        spineSagittal_Min = spineSagittal;

                        ankleRight_Min = ankleRight;
                        angleBtwLegs_Min = angleBtwLegs;

                        initial = false;
                    }

                    // Strict comparisons: an equal later value neither changes the maximum nor
                    // moves its frame.
                    if (kneeLeft_Max < kneeLeft) { kneeLeft_Max = kneeLeft; kneeLeft_Max_Frame = BodyFile.Record_num_frame; }
                    if (kneeRight_Max < kneeRight) { kneeRight_Max = kneeRight; kneeRight_Max_Frame = BodyFile.Record_num_frame; }
                    if (ankleLeft_Max < ankleLeft) { ankleLeft_Max = ankleLeft; ankleLeft_Max_Frame = BodyFile.Record_num_frame; }

                    if (spineFront_Max < spineFront) { spineFront_Max = spineFront; spineFront_Max_Frame = BodyFile.Record_num_frame; }
                    if (spineSagittal_Max < spineSagittal) { spineSagittal_Max = spineSagittal; spineSagittal_Max_Frame = BodyFile.Record_num_frame; }

                    if (ankleRight_Max < ankleRight) { ankleRight_Max = ankleRight; ankleRight_Max_Frame = BodyFile.Record_num_frame; }
                    if (angleBtwLegs_Max < angleBtwLegs) { angleBtwLegs_Max = angleBtwLegs; angleBtwLegs_Max_Frame = BodyFile.Record_num_frame; }

                    if (kneeLeft_Min > kneeLeft)
                    {
                        kneeLeft_Min = kneeLeft; kneeLeft_Min_Frame = BodyFile.Record_num_frame;
                        // The snapshot is taken only when the new left minimum is also below the
                        // right minimum. Example: with the right minimum at 95, a left value of 90
                        // takes a snapshot, while 97 updates the left minimum but takes none.
                        if (kneeLeft_Min < kneeRight_Min)
                        {
                            minAngle_kneeLeft = kneeLeft;
                            minAngle_kneeRight = kneeRight;
                            minAngle_ankleLeft = ankleLeft;

                            minAngle_spineFront = spineFront;
                            minAngle_spineSagittal = spineSagittal;

                            minAngle_ankleRight = ankleRight;
                            minAngle_angleBtwLegs = angleBtwLegs;
                        }
                    }
                    // Mirror rule for the right knee: a new right minimum below the left minimum
                    // replaces the whole snapshot.
                    if (kneeRight_Min > kneeRight) { kneeRight_Min = kneeRight; kneeRight_Min_Frame = BodyFile.Record_num_frame;
                        if (kneeRight_Min < kneeLeft_Min)
                        {
                            minAngle_kneeLeft = kneeLeft;
                            minAngle_kneeRight = kneeRight;
                            minAngle_ankleLeft = ankleLeft;

                            minAngle_spineFront = spineFront;
                            minAngle_spineSagittal = spineSagittal;

                            minAngle_ankleRight = ankleRight;
                            minAngle_angleBtwLegs = angleBtwLegs;
                        }
                    }
                    if (ankleLeft_Min > ankleLeft)
                    {
                        ankleLeft_Min = ankleLeft; ankleLeft_Min_Frame = BodyFile.Record_num_frame;
                    }

                    if (spineFront_Min > spineFront) { spineFront_Min = spineFront; spineFront_Min_Frame = BodyFile.Record_num_frame; }
                    if (spineSagittal_Min > spineSagittal) { spineSagittal_Min = spineSagittal; spineSagittal_Min_Frame = BodyFile.Record_num_frame; }

                    if (ankleRight_Min > ankleRight) { ankleRight_Min = ankleRight; ankleRight_Min_Frame = BodyFile.Record_num_frame; }
                    if (angleBtwLegs_Min > angleBtwLegs) { angleBtwLegs_Min = angleBtwLegs; angleBtwLegs_Min_Frame = BodyFile.Record_num_frame; }


                    // The text boxes are written on the window's UI thread, and N0 rounds each
                    // value to whole degrees.
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        txtData1_Now.Text = spineFront.ToString("N0") + "°";
                        txtData2_Now.Text = spineSagittal.ToString("N0") + "°";
                        txtData3_Now.Text = kneeLeft.ToString("N0") + "°";
                        txtData4_Now.Text = kneeRight.ToString("N0") + "°";
                        txtData5_Now.Text = ankleLeft.ToString("N0") + "°";
                        txtData6_Now.Text = ankleRight.ToString("N0") + "°";
                        txtData7_Now.Text = angleBtwLegs.ToString("N0") + "°";

                        txtData1_Max.Text = spineFront_Max.ToString("N0") + "°";
                        txtData2_Max.Text = spineSagittal_Max.ToString("N0") + "°";
                        txtData3_Max.Text = kneeLeft_Max.ToString("N0") + "°";
                        txtData4_Max.Text = kneeRight_Max.ToString("N0") + "°";
                        txtData5_Max.Text = ankleLeft_Max.ToString("N0") + "°";
                        txtData6_Max.Text = ankleRight_Max.ToString("N0") + "°";
                        txtData7_Max.Text = angleBtwLegs_Max.ToString("N0") + "°";

                        // The _Initial boxes show the minima, not values from the first frame.
                        txtData1_Initial.Text = spineFront_Min.ToString("N0") + "°";
                        txtData2_Initial.Text = spineSagittal_Min.ToString("N0") + "°";
                        txtData3_Initial.Text = kneeLeft_Min.ToString("N0") + "°";
                        txtData4_Initial.Text = kneeRight_Min.ToString("N0") + "°";
                        txtData5_Initial.Text = ankleLeft_Min.ToString("N0") + "°";
                        txtData6_Initial.Text = ankleRight_Min.ToString("N0") + "°";
                        txtData7_Initial.Text = angleBtwLegs_Min.ToString("N0") + "°";
                    }));
                });
            thread1.Start();
        }

        /// <summary>
        /// Clears the MeasureHelper reference that matches this screen type and empties
        /// WorkSpace.liveComment.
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
            Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMovable)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Builds three blocks (current, maximum, minimum). Each block is a resource label followed
        /// by seven indented lines of data name plus displayed value, read from the text boxes. The
        /// blocks are copied to the clipboard, then the main window is brought to the front.
        /// </summary>
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            _2DTextDisplay_ClipBoardManage temp = new _2DTextDisplay_ClipBoardManage();
            temp.Add(Application.Current.TryFindResource("MeasureControl_Current").ToString() + "　：" + Environment.NewLine + "    " + txtData1_Name.Text + txtData1_Now.Text + Environment.NewLine + "    " + txtData2_Name.Text + txtData2_Now.Text + Environment.NewLine + "    " + txtData3_Name.Text + txtData3_Now.Text + Environment.NewLine + "    " + txtData4_Name.Text + txtData4_Now.Text + Environment.NewLine + "    " + txtData5_Name.Text + txtData5_Now.Text + Environment.NewLine + "    " + txtData6_Name.Text + txtData6_Now.Text + Environment.NewLine + "    " + txtData7_Name.Text + txtData7_Now.Text);
            temp.Add(Application.Current.TryFindResource("MeasureControl_Maximum").ToString() + "　：" + Environment.NewLine + "    " + txtData1_Name.Text + txtData1_Max.Text + Environment.NewLine + "    " + txtData2_Name.Text + txtData2_Max.Text + Environment.NewLine + "    " + txtData3_Name.Text + txtData3_Max.Text + Environment.NewLine + "    " + txtData4_Name.Text + txtData4_Max.Text + Environment.NewLine + "    " + txtData5_Name.Text + txtData5_Max.Text + Environment.NewLine + "    " + txtData6_Name.Text + txtData6_Max.Text + Environment.NewLine + "    " + txtData7_Name.Text + txtData7_Max.Text);
            temp.Add(Application.Current.TryFindResource("MeasureControl_Minimum").ToString() + "　：" + Environment.NewLine + "    " + txtData1_Name.Text + txtData1_Initial.Text + Environment.NewLine + "    " + txtData2_Name.Text + txtData2_Initial.Text + Environment.NewLine + "    " + txtData3_Name.Text + txtData3_Initial.Text + Environment.NewLine + "    " + txtData4_Name.Text + txtData4_Initial.Text + Environment.NewLine + "    " + txtData5_Name.Text + txtData5_Initial.Text + Environment.NewLine + "    " + txtData6_Name.Text + txtData6_Initial.Text + Environment.NewLine + "    " + txtData7_Name.Text + txtData7_Initial.Text);
            temp.CopyToclipBoard = true;
            temp.Flush();

            //ウィンドウアクティブ化、最前面化
            MainWindow.myMainWindows.Dispatcher.Invoke((Action)(() =>
            {
                // Setting Topmost to true and then false raises the main window above others
                // without leaving it always on top.
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Runs the reset handler on this window's dispatcher so callers on other threads can use
        /// it; the handler does not read its sender or event arguments.
        /// </summary>
        public void Reset()
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                btnReset_Click(null, null);
            }));
        }

        /// <summary>
        /// Zeroes every angle, extreme, frame and snapshot field and sets initial. The next
        /// WriteInfo_Thread run then reseeds the extremes, and UpdateInfo2 recaptures the spine
        /// base. AutoStop is cleared, and a pending timer is stopped separately by
        /// CancelAutoStopTime.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            kneeLeft = 0;
            kneeRight = 0;
            ankleLeft = 0;

            spineFront = 0;
            spineSagittal = 0;

            ankleRight = 0;
            angleBtwLegs = 0;

            kneeLeft_Max = 0;
            kneeRight_Max = 0;
            ankleLeft_Max = 0;

            spineFront_Max = 0;
            spineSagittal_Max = 0;

            ankleRight_Max = 0;
            angleBtwLegs_Max = 0;

            kneeLeft_Min = 0;
            kneeRight_Min = 0;
            ankleLeft_Min = 0;

            spineFront_Min = 0;
            spineSagittal_Min = 0;

            ankleRight_Min = 0;
            angleBtwLegs_Min = 0;

            kneeLeft_Max_Frame = 0;
            kneeRight_Max_Frame = 0;
            ankleLeft_Max_Frame = 0;

            spineFront_Max_Frame = 0;
            spineSagittal_Max_Frame = 0;

            ankleRight_Max_Frame = 0;
            angleBtwLegs_Max_Frame = 0;

            kneeLeft_Min_Frame = 0;
            kneeRight_Min_Frame = 0;
            ankleLeft_Min_Frame = 0;

            spineFront_Min_Frame = 0;
            spineSagittal_Min_Frame = 0;

            ankleRight_Min_Frame = 0;
            angleBtwLegs_Min_Frame = 0;

            minAngle_kneeLeft = 0;
            minAngle_kneeRight = 0;
            minAngle_ankleLeft = 0;

            minAngle_spineFront = 0;
            minAngle_spineSagittal = 0;

            minAngle_ankleRight = 0;
            minAngle_angleBtwLegs = 0;

            initial = true;
            AutoStop = false;

            // "ー" is the placeholder shown until new values arrive.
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

            //ウィンドウアクティブ化、最前面化
            MainWindow.myMainWindows.Dispatcher.Invoke((Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Exports one row per frame in the player's start-to-end range for a playback screen. The
        /// live screen returns before any dialog is shown.
        /// </summary>
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            byte clipLength = 3;
            string FileName = "";
            System.IO.FileStream s = null;
            System.IO.FileStream v = null;
            List<long> clipOffset = new List<long>();
            List<long> clipExOffset = new List<long>();
            CsvFileWriter writer = null;
            short Active_Body = 0;

            string selectedFolder = "";
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "CSV File|*.csv";
            sfd.Title = "Save a CSV File";
            // An empty value means no earlier save, so the dialog starts in
            // HpgSettings.HpgDocFolder.
            if (MeasureHelper.beforeSelectedFolder == "")
            {
                sfd.InitialDirectory = HpgSettings.HpgDocFolder;
            }
            else
            {
                sfd.InitialDirectory = MeasureHelper.beforeSelectedFolder;
            }
            SpheresList sphereList = null;
            long playStartFrame = 0;
            long playEndFrame = 0;
            if (typeScreen == 1)
            {
                playStartFrame = (long)WorkSpace.workSpace_playerControl1.startFrame;
                playEndFrame = (long)WorkSpace.workSpace_playerControl1.endFrame;
                FileName = WorkSpace.workSpace_playerControl1.FileName;
                Active_Body = MainWindow.ActiveBody1;
                // For marker measurements a copy of the marker sphere list is fetched; the frame
                // loop below fills and reads its own joints list.
                if (measureType == MeasureControlType.MARKER)
                {
                    sphereList = OpenTK_Body.GetCopyOfMarkerSpheresList(1);
                }
            }
            else if (typeScreen == 2)
            {
                playStartFrame = (long)WorkSpace.workSpace_playerControl2.startFrame;
                playEndFrame = (long)WorkSpace.workSpace_playerControl2.endFrame;
                FileName = WorkSpace.workSpace_playerControl2.FileName;
                Active_Body = MainWindow.ActiveBody2;
                if (measureType == MeasureControlType.MARKER)
                {
                    sphereList = OpenTK_Body.GetCopyOfMarkerSpheresList(2);
                }
            }
            else
            {
                return;
            }
            // Default name built from a prefix, the patient code, the window title and the frame
            // range; start 10 and end 250 end the name with "-10-250.csv".
            sfd.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + playStartFrame.ToString() + "-" + playEndFrame.ToString() + ".csv";
            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // ファイルを保存するフォルダのパスを取得
            if (sfd.FileName != "")
            {
                // Stores the full chosen path: the CsvFileWriter below writes to it, and the next
                // dialog starts from it.
                selectedFolder = sfd.FileName;
                //ファイルパスの書き換え
                MeasureHelper.beforeSelectedFolder = selectedFolder;
            }
            try
            {
                // Buffers reused for every frame; PlayFileGeneric_GetFrame refills them on each
                // read.
                Int64 Record_Time = 0;
                Int64 Record_TimeStamp = 0;
                TimeSpan Record_relativeTime = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 Record_GroundPlane = new Microsoft.Kinect.Vector4();
                ushort Floor_Clipped_Edge = 0;
                List<IReadOnlyDictionary<JointType, Joint>> Record_JointsList;
                Record_JointsList = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> Record_handStatesL;
                Record_handStatesL = new List<HandState>();
                List<HandState> Record_handStatesR;
                Record_handStatesR = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> Record_jointOrientationsList;
                Record_jointOrientationsList = new List<IReadOnlyDictionary<JointType, JointOrientation>>();


                long sumFrame = 0;
                HpgHough himo = new HpgHough(MainWindow.MyKinectDrive);
                // joints is reused for every frame and refilled by Charge_NewJointsValues.
                SpheresList joints = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Takes the 21 characters after the last backslash of the recording folder to
                // build the body file name inside that folder. A shorter remainder throws, and the
                // catch below logs it.
                string tempString = FileName.Substring(FileName.LastIndexOf('\\') + 1, 21);
                string PathFile = "";
                PathFile = System.IO.Path.Combine(FileName, "Kinect-Body-" + tempString + ".kb");

                writer = new CsvFileWriter(selectedFolder);
                CsvRow row;
                // Header row: the Frame resource label and the seven data names, in the same
                // column order as every frame row.
                row = new CsvRow();
                row.Add(Application.Current.TryFindResource("Frame").ToString());
                row.Add(txtData1_Name.Text);
                row.Add(txtData2_Name.Text);
                row.Add(txtData3_Name.Text);
                row.Add(txtData4_Name.Text);
                row.Add(txtData5_Name.Text);
                row.Add(txtData6_Name.Text);
                row.Add(txtData7_Name.Text);

                writer.WriteRow(row);

                #region スクワット
                // Opens the body file and fills s with its stream and clipOffset with the byte
                // offset of each frame.
                sumFrame = BodyFile.PlayFileGeneric_Open(PathFile, ref s, ref clipOffset, ref clipLength);

                // The range is inclusive, and frame numbers outside 0 to clipOffset.Count − 1
                // produce no row.
                for (Int64 numFrame = playStartFrame; numFrame <= playEndFrame; numFrame++)
                {
                    if (numFrame >= clipOffset.Count)
                    {

                    }
                    else if (numFrame < 0)
                    {

                    }
                    else
                    {
                        // Seeks to the frame's offset before each read, so any frame can be read
                        // directly by its number.
                        s.Seek(clipOffset[(int)numFrame], System.IO.SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(clipLength, s, ref Record_Time, ref Record_TimeStamp, ref Record_relativeTime, ref Record_GroundPlane, ref Floor_Clipped_Edge, Record_JointsList, Record_handStatesL, Record_handStatesR, Record_jointOrientationsList);
                        if ((int)measureType == 0)//　スクワット
                        {
                            CsvRow row2;
                            row2 = new CsvRow();

                            // Column 0 holds the frame number and is written even when no body is
                            // present.
                            row2.Add(numFrame.ToString());

                            if (Record_JointsList.Count >= 1)
                            {
                                try
                                {
                                    // Picks the body for this screen among the recorded ones, then
                                    // loads that body's joints into joints.
                                    Active_Body = KinectDrive.CalculateBodyID(typeScreen, Record_JointsList);

                                    MeasureHelper.Charge_NewJointsValues(ref joints, Record_GroundPlane, Record_JointsList, Record_handStatesL, Record_handStatesR, Active_Body);

                                    double[] YawPitch;
                                    // The spine columns here come from GetEulerAngle3 on spheres 1
                                    // and 20 (first and second elements), whereas the live view
                                    // uses DrawCompareBonesOnPlane on spheres 0 and 20.
                                    YawPitch = joints.GetEulerAngle3(1, 20, 0, 0, 0, 0, true, true, false, true, false, false, false, false, null, null, null, false, false, false);

                                    row2.Add(YawPitch[0].ToString("N2"));// 正面
                                    row2.Add(YawPitch[1].ToString("N2"));// 側面

                                    row2.Add(joints.CheckAngle_Spheres(13, 12, 14).ToString("N2"));
                                    row2.Add(joints.CheckAngle_Spheres(17, 16, 18).ToString("N2"));

                                    // The ankle columns use the same calls as the live view, with
                                    // zero view angles and resolution and false for kagami and the
                                    // view flag.
                                    row2.Add(joints.DrawCompareBonesOnPlane(2, -2, -2, 14, 13, 0, 0, 0, 0, false, false, false, SpheresList.TypeOfAngleDivision._180, false, false).ToString("N2"));
                                    row2.Add(joints.DrawCompareBonesOnPlane(2, -2, -2, 18, 17, 0, 0, 0, 0, false, true, false, SpheresList.TypeOfAngleDivision._180, false, false).ToString("N2"));

                                    try
                                    {
                                        // row2[3] and row2[4] are the knee strings just added
                                        // (index 0 is the frame). They are parsed back to apply
                                        // the same 165-degree and tracking gate as the live view.
                                        if (Double.Parse(row2[3]) <= 165 && Double.Parse(row2[4]) <= 165 &&
                                            joints.GetJointTrakingState(13) == SpheresList.Sphere.JointTrackingState.Tracking &&
                                            joints.GetJointTrakingState(16) == SpheresList.Sphere.JointTrackingState.Tracking &&
                                            joints.GetJointTrakingState(17) == SpheresList.Sphere.JointTrackingState.Tracking &&
                                            joints.GetJointTrakingState(12) == SpheresList.Sphere.JointTrackingState.Tracking)
                                        {
                                            Vector3 _13 = joints.GetPositionSphere(13);
                                            Vector3 _17 = joints.GetPositionSphere(17);

                                            Vector3 _12 = joints.GetPositionSphere(12);
                                            Vector3 _16 = joints.GetPositionSphere(16);
                                            // 二直線が交差する2座標
                                            Vector2 intersectionPoint = _2D_geometric.LineIntersectionPoint(
                                                new Vector2(_13.X, _13.Z), new Vector2(_12.X, _12.Z), new Vector2(_17.X, _17.Z), new Vector2(_16.X, _16.Z));

                                            Vector3 centerAngle = new Vector3(intersectionPoint.X, _12.Y, intersectionPoint.Y);

                                            _13.Y = _12.Y;
                                            _17.Y = _12.Y;

                                            row2.Add(_3D_geometric.CalculateAngle(centerAngle, _13, _17).ToString("N2"));
                                        }
                                        else
                                        {
                                            // A gated or failing frame gets "ー" in the leg-angle
                                            // column, so the row still has eight cells.
                                            row2.Add("ー");
                                        }
                                    }
                                    catch
                                    {
                                        row2.Add("ー");
                                    }
                                }
                                catch
                                {
                                    // Pads to eight cells after a failure. For example, a failure
                                    // after the frame and two spine cells adds five "ー".
                                    for (int h = row2.Count; h < 8; h++)
                                    {
                                        row2.Add("ー");
                                    }
                                }
                            }
                            else
                            {
                                // No body in this frame, so seven "ー" follow the frame number.
                                row2.Add("ー");
                                row2.Add("ー");
                                row2.Add("ー");
                                row2.Add("ー");
                                row2.Add("ー");
                                row2.Add("ー");
                                row2.Add("ー");
                            }

                            if (row2.Count > 0)
                            {
                                writer.WriteRow(row2);
                            }
                        }

                    }

                }
                #endregion
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                // Closes the writer and the file streams whether or not an exception occurred,
                // then raises the main window.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
                if (s != null) s.Close();
                if (v != null) v.Close();
                //ウィンドウアクティブ化、最前面化
                MainWindow.myMainWindows.Dispatcher.Invoke((Action)(() =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));
            }
        }
        /// <summary>
        /// Replays the recording of a playback screen and gathers the same statistics as the live
        /// path in local variables. It stores them in parts[0] and writes the score CSV into the
        /// recording folder. Only frames whose Floor_Clipped_Edge is above zero contribute.
        /// </summary>
        private void AnalizeVideo()
        {
            byte clipLength = 3;
            string FileName = "";
            System.IO.FileStream s = null;
            List<long> clipOffset = new List<long>();
            short Active_Body = 0;

            long playStartFrame = 0;
            long playEndFrame = 0;
            if (typeScreen == 1)
            {
                FileName = WorkSpace.workSpace_playerControl1.FileName;
            }
            else if (typeScreen == 2)
            {
                FileName = WorkSpace.workSpace_playerControl2.FileName;
            }
            else
            {
                return;
            }
            try
            {
                Int64 Record_Time = 0;
                Int64 Record_TimeStamp = 0;
                TimeSpan Record_relativeTime = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 Record_GroundPlane = new Microsoft.Kinect.Vector4();
                ushort Floor_Clipped_Edge = 0;
                List<IReadOnlyDictionary<JointType, Joint>> Record_JointsList;
                Record_JointsList = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> Record_handStatesL;
                Record_handStatesL = new List<HandState>();
                List<HandState> Record_handStatesR;
                Record_handStatesR = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> Record_jointOrientationsList;
                Record_jointOrientationsList = new List<IReadOnlyDictionary<JointType, JointOrientation>>();


                long sumFrame = 0;
                HpgHough himo = new HpgHough(MainWindow.MyKinectDrive);
                SpheresList joints = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                string tempString = FileName.Substring(FileName.LastIndexOf('\\') + 1, 21);
                string PathFile = "";
                PathFile = System.IO.Path.Combine(FileName, "Kinect-Body-" + tempString + ".kb");

                //角度初期化
                #region スクワット
                sumFrame = BodyFile.PlayFileGeneric_Open(PathFile, ref s, ref clipOffset, ref clipLength);

                // These locals mirror the fields, so the live statistics and text boxes are left
                // untouched by the analysis.
                double kneeLeftTemp = 0;
                double kneeRightTemp = 0;
                double ankleLeftTemp = 0;

                double spineFrontTemp = 0;
                double spineSagittalTemp = 0;

                double ankleRightTemp = 0;
                double angleBtwLegsTemp = 0;

                double kneeLeft_MaxTemp = 0;
                double kneeRight_MaxTemp = 0;
                double ankleLeft_MaxTemp = 0;

                double spineFront_MaxTemp = 0;
                double spineSagittal_MaxTemp = 0;

                double ankleRight_MaxTemp = 0;
                double angleBtwLegs_MaxTemp = 0;

                double kneeLeft_MinTemp = 0;
                double kneeRight_MinTemp = 0;
                double ankleLeft_MinTemp = 0;

                double spineFront_MinTemp = 0;
                double spineSagittal_MinTemp = 0;

                double ankleRight_MinTemp = 0;
                double angleBtwLegs_MinTemp = 0;

                Int64 kneeLeft_Max_FrameTemp = 0;
                Int64 kneeRight_Max_FrameTemp = 0;
                Int64 ankleLeft_Max_FrameTemp = 0;

                Int64 spineFront_Max_FrameTemp = 0;
                Int64 spineSagittal_Max_FrameTemp = 0;

                Int64 ankleRight_Max_FrameTemp = 0;
                Int64 angleBtwLegs_Max_FrameTemp = 0;

                Int64 kneeLeft_Min_FrameTemp = 0;
                Int64 kneeRight_Min_FrameTemp = 0;
                Int64 ankleLeft_Min_FrameTemp = 0;

                Int64 spineFront_Min_FrameTemp = 0;
                Int64 spineSagittal_Min_FrameTemp = 0;

                Int64 ankleRight_Min_FrameTemp = 0;
                Int64 angleBtwLegs_Min_FrameTemp = 0;

                double minAngle_kneeLeftTemp = 0;
                double minAngle_kneeRightTemp = 0;
                double minAngle_ankleLeftTemp = 0;

                double minAngle_spineFrontTemp = 0;
                double minAngle_spineSagittalTemp = 0;

                double minAngle_ankleRightTemp = 0;
                double minAngle_angleBtwLegsTemp = 0;

                // Local flag, separate from the field of the same name, used to seed the extremes
                // from the first counted frame.
                bool initial = true;
                // Start and end frames come from FileState.info when both are non-negative.
                // Otherwise the whole recording from 0 to sumFrame is used, and the loop guard
                // skips frames beyond clipOffset.
                FileStateSave saveData = new FileStateSave(FileName + "\\FileState.info");
                if (saveData.fileStateInfo.Start_Frame >= 0 && saveData.fileStateInfo.End_Frame >= 0)
                {
                    playStartFrame = saveData.fileStateInfo.Start_Frame;
                    playEndFrame = saveData.fileStateInfo.End_Frame;
                }
                else
                {
                    playStartFrame = 0;
                    playEndFrame = sumFrame;
                }
                for (Int64 numFrame = playStartFrame; numFrame <= playEndFrame; numFrame++)
                {
                    if (numFrame >= clipOffset.Count)
                    {

                    }
                    else if (numFrame < 0)
                    {

                    }
                    else
                    {
                        s.Seek(clipOffset[(int)numFrame], System.IO.SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(clipLength, s, ref Record_Time, ref Record_TimeStamp, ref Record_relativeTime, ref Record_GroundPlane, ref Floor_Clipped_Edge, Record_JointsList, Record_handStatesL, Record_handStatesR, Record_jointOrientationsList);

                        if (Record_JointsList.Count >= 1)
                        {
                            // Picks the body for this screen and loads its joints, exactly as in
                            // the CSV export.
                            Active_Body = KinectDrive.CalculateBodyID(typeScreen, Record_JointsList);

                            MeasureHelper.Charge_NewJointsValues(ref joints, Record_GroundPlane, Record_JointsList, Record_handStatesL, Record_handStatesR, Active_Body);

                            // Frames whose Floor_Clipped_Edge is 0 are read but change no value.
                            if (Floor_Clipped_Edge > 0)
                            {
                                kneeLeftTemp = joints.CheckAngle_Spheres(13, 12, 14);
                                kneeRightTemp = joints.CheckAngle_Spheres(17, 16, 18);

                                ankleLeftTemp = joints.DrawCompareBonesOnPlane(2, -2, -2, 14, 13, 0, 0, 0, 0, false, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                                ankleRightTemp = joints.DrawCompareBonesOnPlane(2, -2, -2, 18, 17, 0, 0, 0, 0, false, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                                spineFrontTemp = joints.DrawCompareBonesOnPlane(1, -2, -2, 0, 20, 0, 0, 0, 0, false, true, false, SpheresList.TypeOfAngleDivision._180, true, false);
                                spineSagittalTemp = joints.DrawCompareBonesOnPlane(2, -2, -2, 0, 20, 0, 0, 0, 0, false, true, false, SpheresList.TypeOfAngleDivision._180, true, false);

                                // Same gate as the live view: both knees at or below 165 and four
                                // spheres tracking. Otherwise angleBtwLegsTemp carries the value
                                // from the previous counted frame.
                                if (kneeLeftTemp <= 165 && kneeRightTemp <= 165 &&
                                    joints.GetJointTrakingState(13) == SpheresList.Sphere.JointTrackingState.Tracking &&
                                    joints.GetJointTrakingState(16) == SpheresList.Sphere.JointTrackingState.Tracking &&
                                    joints.GetJointTrakingState(17) == SpheresList.Sphere.JointTrackingState.Tracking &&
                                    joints.GetJointTrakingState(12) == SpheresList.Sphere.JointTrackingState.Tracking)
                                {
                                    Vector3 _13 = joints.GetPositionSphere(13);
                                    Vector3 _17 = joints.GetPositionSphere(17);

                                    Vector3 _12 = joints.GetPositionSphere(12);
                                    Vector3 _16 = joints.GetPositionSphere(16);

                                    // 二直線が交差する2座標
                                    Vector2 intersectionPoint = _2D_geometric.LineIntersectionPoint(
                                        new Vector2(_13.X, _13.Z), new Vector2(_12.X, _12.Z), new Vector2(_17.X, _17.Z), new Vector2(_16.X, _16.Z));

                                    Vector3 centerAngle = new Vector3(intersectionPoint.X, _12.Y, intersectionPoint.Y);

                                    _13.Y = _12.Y;
                                    _17.Y = _12.Y;

                                    angleBtwLegsTemp = _3D_geometric.CalculateAngle(centerAngle, _13, _17);
                                }

                                if (initial)
                                {
                                    kneeLeft_MaxTemp = kneeLeftTemp;
                                    kneeRight_MaxTemp = kneeRightTemp;
                                    ankleLeft_MaxTemp = ankleLeftTemp;

                                    spineFront_MaxTemp = spineFrontTemp;
                                    spineSagittal_MaxTemp = spineSagittalTemp;

                                    ankleRight_MaxTemp = ankleRightTemp;
                                    angleBtwLegs_MaxTemp = angleBtwLegsTemp;

                                    kneeLeft_MinTemp = kneeLeftTemp;
                                    kneeRight_MinTemp = kneeRightTemp;
                                    ankleLeft_MinTemp = ankleLeftTemp;

                                    spineFront_MinTemp = spineFrontTemp;
                                    spineSagittal_MinTemp = spineSagittalTemp;

                                    ankleRight_MinTemp = ankleRightTemp;
                                    angleBtwLegs_MinTemp = angleBtwLegsTemp;
                                    initial = false;
                                }
                                // Frame numbers here are the loop's numFrame, whereas the live
                                // path records BodyFile.Record_num_frame.
                                if (kneeLeft_MaxTemp < kneeLeftTemp) { kneeLeft_MaxTemp = kneeLeftTemp; kneeLeft_Max_FrameTemp = numFrame; }
                                if (kneeRight_MaxTemp < kneeRightTemp) { kneeRight_MaxTemp = kneeRightTemp; kneeRight_Max_FrameTemp = numFrame; }
                                if (ankleLeft_MaxTemp < ankleLeftTemp) { ankleLeft_MaxTemp = ankleLeftTemp; ankleLeft_Max_FrameTemp = numFrame; }

                                if (spineFront_MaxTemp < spineFrontTemp) { spineFront_MaxTemp = spineFrontTemp; spineFront_Max_FrameTemp = numFrame; }
                                if (spineSagittal_MaxTemp < spineSagittalTemp) { spineSagittal_MaxTemp = spineSagittalTemp; spineSagittal_Max_FrameTemp = numFrame; }

                                if (ankleRight_MaxTemp < ankleRightTemp) { ankleRight_MaxTemp = ankleRightTemp; ankleRight_Max_FrameTemp = numFrame; }
                                if (angleBtwLegs_MaxTemp < angleBtwLegsTemp)
                                {
                                    angleBtwLegs_MaxTemp = angleBtwLegsTemp;
                                    angleBtwLegs_Max_FrameTemp = numFrame;
                                }

                                if (kneeLeft_MinTemp > kneeLeftTemp)
                                {
                                    kneeLeft_MinTemp = kneeLeftTemp;
                                    kneeLeft_Min_FrameTemp = numFrame;
                                    // Same snapshot rule as WriteInfo_Thread, applied to the Temp
                                    // values.
                                    if (kneeLeft_MinTemp < kneeRight_MinTemp)
                                    {
                                        minAngle_kneeLeftTemp = kneeLeftTemp;
                                        minAngle_kneeRightTemp = kneeRightTemp;
                                        minAngle_ankleLeftTemp = ankleLeftTemp;

                                        minAngle_spineFrontTemp = spineFrontTemp;
                                        minAngle_spineSagittalTemp = spineSagittalTemp;

                                        minAngle_ankleRightTemp = ankleRightTemp;
                                        minAngle_angleBtwLegsTemp = angleBtwLegsTemp;
                                    }
                                }
                                if (kneeRight_MinTemp > kneeRightTemp)
                                {
                                    kneeRight_MinTemp = kneeRightTemp;
                                    kneeRight_Min_FrameTemp = numFrame;
                                    if (kneeRight_MinTemp < kneeLeft_MinTemp)
                                    {
                                        minAngle_kneeLeftTemp = kneeLeftTemp;
                                        minAngle_kneeRightTemp = kneeRightTemp;
                                        minAngle_ankleLeftTemp = ankleLeftTemp;

                                        minAngle_spineFrontTemp = spineFrontTemp;
                                        minAngle_spineSagittalTemp = spineSagittalTemp;

                                        minAngle_ankleRightTemp = ankleRightTemp;
                                        minAngle_angleBtwLegsTemp = angleBtwLegsTemp;
                                    }
                                }
                                if (ankleLeft_MinTemp > ankleLeftTemp)
                                {
                                    ankleLeft_MinTemp = ankleLeftTemp;
                                    ankleLeft_Min_FrameTemp = numFrame;
                                }
                                if (spineFront_MinTemp > spineFrontTemp) { spineFront_MinTemp = spineFrontTemp; spineFront_Min_FrameTemp = numFrame; }
                                if (spineSagittal_MinTemp > spineSagittalTemp) { spineSagittal_MinTemp = spineSagittalTemp; spineSagittal_Min_FrameTemp = numFrame; }
                                if (ankleRight_MinTemp > ankleRightTemp) { ankleRight_MinTemp = ankleRightTemp; ankleRight_Min_FrameTemp = numFrame; }
                                if (angleBtwLegs_MinTemp > angleBtwLegsTemp) { angleBtwLegs_MinTemp = angleBtwLegsTemp; angleBtwLegs_Min_FrameTemp = numFrame; }
                            }
                        }
                    }
                }
                // The stored current values are those of the last counted frame, or 0 when no
                // frame counted.
                parts[0] = new PartRecord();

                parts[0].kneeLeft = kneeLeftTemp;
                parts[0].kneeLeft_Max = kneeLeft_MaxTemp;
                parts[0].kneeLeft_Min = kneeLeft_MinTemp;
                parts[0].kneeLeft_Max_Frame = kneeLeft_Max_FrameTemp;
                parts[0].kneeLeft_Min_Frame = kneeLeft_Min_FrameTemp;

                parts[0].kneeRight = kneeRightTemp;
                parts[0].kneeRight_Max = kneeRight_MaxTemp;
                parts[0].kneeRight_Min = kneeRight_MinTemp;
                parts[0].kneeRight_Max_Frame = kneeRight_Max_FrameTemp;
                parts[0].kneeRight_Min_Frame = kneeRight_Min_FrameTemp;

                parts[0].ankleLeft = ankleLeftTemp;
                parts[0].ankleLeft_Max = ankleLeft_MaxTemp;
                parts[0].ankleLeft_Min = ankleLeft_MinTemp;
                parts[0].ankleLeft_Max_Frame = ankleLeft_Max_FrameTemp;
                parts[0].ankleLeft_Min_Frame = ankleLeft_Min_FrameTemp;

                parts[0].spineFront = spineFrontTemp;
                parts[0].spineFront_Max = spineFront_MaxTemp;
                parts[0].spineFront_Min = spineFront_MinTemp;
                parts[0].spineFront_Max_Frame = spineFront_Max_FrameTemp;
                parts[0].spineFront_Min_Frame = spineFront_Min_FrameTemp;

                parts[0].spineSagittal = spineSagittalTemp;
                parts[0].spineSagittal_Max = spineSagittal_MaxTemp;
                parts[0].spineSagittal_Min = spineSagittal_MinTemp;
                parts[0].spineSagittal_Max_Frame = spineSagittal_Max_FrameTemp;
                parts[0].spineSagittal_Min_Frame = spineSagittal_Min_FrameTemp;

                parts[0].ankleRight = ankleRightTemp;
                parts[0].ankleRight_Max = ankleRight_MaxTemp;
                parts[0].ankleRight_Min = ankleRight_MinTemp;
                parts[0].ankleRight_Max_Frame = ankleRight_Max_FrameTemp;
                parts[0].ankleRight_Min_Frame = ankleRight_Min_FrameTemp;

                parts[0].angleBtwLegs = angleBtwLegsTemp;
                parts[0].angleBtwLegs_Max = angleBtwLegs_MaxTemp;
                parts[0].angleBtwLegs_Min = angleBtwLegs_MinTemp;
                parts[0].angleBtwLegs_Max_Frame = angleBtwLegs_Max_FrameTemp;
                parts[0].angleBtwLegs_Min_Frame = angleBtwLegs_Min_FrameTemp;

                parts[0].minAngle_kneeLeft = minAngle_kneeLeftTemp;
                parts[0].minAngle_kneeRight = minAngle_kneeRightTemp;
                parts[0].minAngle_ankleLeft = minAngle_ankleLeftTemp;

                parts[0].minAngle_spineFront = minAngle_spineFrontTemp;
                parts[0].minAngle_spineSagittal = minAngle_spineSagittalTemp;

                parts[0].minAngle_ankleRight = minAngle_ankleRightTemp;
                parts[0].minAngle_angleBtwLegs = minAngle_angleBtwLegsTemp;

                // parts[0] is now set, so RecordMaxScore writes these results instead of the live
                // fields.
                RecordMaxScore(FileName);
                #endregion
            }
            catch
            {
            }
        }

        /// <summary>
        /// Holder for one set of results: current values, maxima, minima, their frames and the
        /// minAngle snapshot. AnalizeVideo or RecordPartResult fills it, and RecordMaxScore reads
        /// it.
        /// </summary>
        public class PartRecord
        {
            public string max_right_time = "";
            public string max_left_time = "";

            public string max_front_time = "";
            public string max_back_time = "";

            public double kneeLeft;
            public double kneeRight;
            public double ankleLeft;

            public double spineFront;
            public double spineSagittal;

            public double ankleRight;
            public double angleBtwLegs;

            public double kneeLeft_Max;
            public double kneeRight_Max;
            public double ankleLeft_Max;

            public double spineFront_Max;
            public double spineSagittal_Max;

            public double ankleRight_Max;
            public double angleBtwLegs_Max;

            public double kneeLeft_Min;
            public double kneeRight_Min;
            public double ankleLeft_Min;

            public double spineFront_Min;
            public double spineSagittal_Min;

            public double ankleRight_Min;
            public double angleBtwLegs_Min;

            public long kneeLeft_Max_Frame;
            public long kneeRight_Max_Frame;
            public long ankleLeft_Max_Frame;

            public long spineFront_Max_Frame;
            public long spineSagittal_Max_Frame;
            public long ankleRight_Max_Frame;
            public double angleBtwLegs_Max_Frame;

            public long kneeLeft_Min_Frame;
            public long kneeRight_Min_Frame;

            public long ankleLeft_Min_Frame;
            public long spineFront_Min_Frame;

            public long spineSagittal_Min_Frame;
            public long ankleRight_Min_Frame;
            public double angleBtwLegs_Min_Frame;

            public double minAngle_kneeLeft;
            public double minAngle_kneeRight;
            public double minAngle_ankleLeft;

            public double minAngle_spineFront;
            public double minAngle_spineSagittal;
            public double minAngle_ankleRight;
            public double minAngle_angleBtwLegs;
        }

        /// <summary>
        /// 最大値を記録
        /// </summary>
        /// <param name="path"></param>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter writer = null;
            try
            {
                // Null only while no analysis has run, that is, on the live screen. The live
                // fields are then copied once, and later calls reuse that record.
                if (parts[0] == null)
                {
                    parts[0] = new PartRecord();
                    // 計測解析直後のＣＳＶ記録対策
                    RecordPartResult(parts[0]);
                }

                // For folder F and title T the file is F\T_score.csv.
                writer = new CsvFileWriter(path + "\\" + title + "_score.csv");

                CsvRow row = new CsvRow();
                row.Add("Record");
                row.Add("Result");
                row.Add("Frame");
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("SpineFront_Current");
                row.Add(parts[0].spineFront.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("SpineFront_Max");
                row.Add(parts[0].spineFront_Max.ToString("N2"));
                // N0 adds group separators to frame numbers, so frame 1234 is written as "1,234"
                // under a culture that uses commas.
                row.Add(parts[0].spineFront_Max_Frame.ToString("N0"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("SpineFront_Min");
                row.Add(parts[0].spineFront_Min.ToString("N2"));
                row.Add(parts[0].spineFront_Min_Frame.ToString("N0"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("SpineSagittal_Current");
                row.Add(parts[0].spineSagittal.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("SpineSagittal_Max");
                row.Add(parts[0].spineSagittal_Max.ToString("N2"));
                row.Add(parts[0].spineSagittal_Max_Frame.ToString("N0"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("SpineSagittal_Min");
                row.Add(parts[0].spineSagittal_Min.ToString("N2"));
                row.Add(parts[0].spineSagittal_Min_Frame.ToString("N0"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("KneeLeft_Current");
                row.Add(parts[0].kneeLeft.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("KneeLeft_Max");
                row.Add(parts[0].kneeLeft_Max.ToString("N2"));
                row.Add(parts[0].kneeLeft_Max_Frame.ToString("N0"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("KneeLeft_Min");
                row.Add(parts[0].kneeLeft_Min.ToString("N2"));
                row.Add(parts[0].kneeLeft_Min_Frame.ToString("N0"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("KneeRight_Current");
                row.Add(parts[0].kneeRight.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("KneeRight_Max");
                row.Add(parts[0].kneeRight_Max.ToString("N2"));
                row.Add(parts[0].kneeRight_Max_Frame.ToString("N0"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("KneeRight_Min");
                row.Add(parts[0].kneeRight_Min.ToString("N2"));
                row.Add(parts[0].kneeRight_Min_Frame.ToString("N0"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("AnkleLeft_Current");
                row.Add(parts[0].ankleLeft.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("AnkleLeft_Max");
                row.Add(parts[0].ankleLeft_Max.ToString("N2"));
                row.Add(parts[0].ankleLeft_Max_Frame.ToString("N0"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("AnkleLeft_Min");
                row.Add(parts[0].ankleLeft_Min.ToString("N2"));
                row.Add(parts[0].ankleLeft_Min_Frame.ToString("N0"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("AnkleRight_Current");
                row.Add(parts[0].ankleRight.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("AnkleRight_Max");
                row.Add(parts[0].ankleRight_Max.ToString("N2"));
                row.Add(parts[0].ankleRight_Max_Frame.ToString("N0"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("AnkleRight_Min");
                row.Add(parts[0].ankleRight_Min.ToString("N2"));
                row.Add(parts[0].ankleRight_Min_Frame.ToString("N0"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("AngleBtwLegs_Current");
                row.Add(parts[0].angleBtwLegs.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("AngleBtwLegs_Max");
                row.Add(parts[0].angleBtwLegs_Max.ToString("N2"));
                row.Add(parts[0].angleBtwLegs_Max_Frame.ToString("N0"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("AngleBtwLegs_Min");
                row.Add(parts[0].angleBtwLegs_Min.ToString("N2"));
                row.Add(parts[0].angleBtwLegs_Min_Frame.ToString("N0"));
                writer.WriteRow(row);

                //MinAngle
                row = new CsvRow();
                row.Add("MinAngle_spineFront");
                row.Add(parts[0].minAngle_spineFront.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("MinAngle_spineSagittal");
                row.Add(parts[0].minAngle_spineSagittal.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("MinAngle_kneeLeft");
                row.Add(parts[0].minAngle_kneeLeft.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("MinAngle_kneeRight");
                row.Add(parts[0].minAngle_kneeRight.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("MinAngle_ankleLeft");
                row.Add(parts[0].minAngle_ankleLeft.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("MinAngle_ankleRight");
                row.Add(parts[0].minAngle_ankleRight.ToString("N2"));
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("MinAngle_angleBtwLegs");
                row.Add(parts[0].minAngle_angleBtwLegs.ToString("N2"));
                writer.WriteRow(row);

                // The writer is closed in both the normal path and the catch path, and the catch
                // also logs the exception.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
            catch (Exception e)
            {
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
        /// Playback windows analyse their recording synchronously while loading and then mark it
        /// analysed; the live window skips this step.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.typeScreen != 0)
            {
                AnalizeVideo();
                isAnalized = true;
            }

            //ウィンドウアクティブ化、最前面化
            MainWindow.myMainWindows.Dispatcher.Invoke((Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Any mouse release inside this window hands activation back to the main window.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            //ウィンドウアクティブ化、最前面化
            MainWindow.myMainWindows.Dispatcher.Invoke((Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Stops and drops a pending auto-stop timer; AutoStop keeps its value.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (automaticStop_Timer != null) { automaticStop_Timer.Stop(); automaticStop_Timer = null; }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // Minimizing is handled by MeasureHelper according to the screen type.
            MeasureHelper.Window_Minimize(typeScreen);
        }

        /// <summary>
        /// Only turns views on: a false argument leaves that view as it is. The change runs on the
        /// window's dispatcher.
        /// </summary>
        public void ViewActive_Modify(bool v1, bool v2, bool v3, bool v4, bool v5, bool v6, bool v7)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (v1) viewData1.Active = true;
                if (v2) viewData2.Active = true;
                if (v3) viewData3.Active = true;
                if (v4) viewData4.Active = true;
                if (v5) viewData5.Active = true;
                if (v6) viewData6.Active = true;
                if (v7) viewData7.Active = true;
            }));
        }

        /// <summary>
        /// Leaves only views 3 and 4 active, the pair the constructor turns on.
        /// </summary>
        public void ViewActive_Reset()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                viewData1.Active = false;
                viewData2.Active = false;
                viewData3.Active = true;
                viewData4.Active = true;
                viewData5.Active = false;
                viewData6.Active = false;
                viewData7.Active = false;
            }));
        }
    }
}
