/*
 * Shows and scores a squat measurement for one body-tracking source, chosen by typeScreen: the
 * live view or one of two playback views. While frames stream in, UpdateInfo and Paint share a
 * first-frame flag, shoulder X baselines and running maxima, and they alternate through the
 * updateInfo flag. Paint draws orange 3D guide lines and _2D_Paint draws a dashed yellow vertical
 * on the 2D view. After a take, RecordMaxScore reads the saved body file. FindBestLastFrame picks
 * the last lowest SpineBase frame and refills the shoulder and knee maxima, GetJointValues loads
 * the first and chosen frames, and each metric becomes one label-and-value CSV row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Kinect;
using static DRABEVEL.SpheresList;
using JointType = Microsoft.Kinect.JointType;
using JointID = DRABEVEL.SpheresList.JointType;
using Vector3 = OpenTK.Vector3;
using Quaternion = OpenTK.Quaternion;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 所作美RangeOfMotion_しゃがみ.xaml の相互作用ロジック
    /// </summary>
    public partial class 所作美RangeOfMotion_しゃがみ : Window, MeasureControl
    {

        private MeasureControlType measureType;
        public MeasureControlType MeasureType { get { return measureType; } }
        public bool IsMovable { get; set; }

        /// <summary>
        /// Alternates with Paint. Paint sets it false, so the next UpdateInfo call does no work and
        /// only sets it back to true. The call after that processes a frame again. ForceUpdateFlag
        /// sets it true without waiting for that skipped call.
        /// </summary>
        private bool updateInfo = true;

        /// <summary>
        /// 0 is the live view, 1 and 2 are the two playback views. It picks the title source in the
        /// constructor and the MeasureHelper slot cleared on close. _2D_Paint draws nothing when it
        /// is 0.
        /// </summary>
        private byte typeScreen;
        private string title;
        private string windowsTitle;

        /// <summary>
        /// Starts true. UpdateInfo clears it once SpineBase has dropped far enough below its
        /// first-frame height. Reset sets it to false, not back to true.
        /// </summary>
        private bool AutoStop = true;
        private bool goDown = false;

        DispatcherTimer automaticStop_Timer;

        /// <summary>
        /// Captured only when UpdateInfo handles the first frame. If Paint sees the first frame
        /// instead, firstFrame is already false and this keeps its default value.
        /// </summary>
        Vector3 initialSpineBase;

        /// <summary>
        /// Shared by UpdateInfo and Paint: whichever of them runs first after construction or Reset
        /// records the shoulder baselines.
        /// </summary>
        bool firstFrame = true;
        double leftShoulderX_Initial;
        double rightShoulderX_Initial;
        /// <summary>
        /// These only grow: each running maximum takes an absolute X distance from the baseline
        /// when it is larger, and only Reset sets them back to zero.
        /// </summary>
        double leftShoulderX_MaxChange;
        double rightShoulderX_MaxChange;

        /// <summary>
        /// Knee baselines and maxima are filled only by the second pass of FindBestLastFrame, never
        /// by the live UpdateInfo or Paint path.
        /// </summary>
        double leftKneeX_Initial;
        double rightKneeX_Initial;
        double leftKneeX_MaxChange;
        double rightKneeX_MaxChange;

        /// <summary>
        /// Static, so one value is shared by every instance. It stays -1 until RecordMaxScore runs,
        /// and stays -1 after that run when no tracked frame was found.
        /// </summary>
        private static long bestFrame = -1;
        public static long BestFrame { get { return bestFrame; } }

        /// <summary>
        /// The title is kept for the CSV file name. The window caption text depends on which source
        /// the window measures.
        /// </summary>
        public 所作美RangeOfMotion_しゃがみ(string title, byte typeScreen)
        {
            InitializeComponent();

            this.title = title;
            this.typeScreen = typeScreen;
            // Only 0, 1 and 2 are handled. Any other value leaves windowsTitle null.
            switch (typeScreen)
            {
                case 0:
                    windowsTitle = "LIVE " + title;
                    break;
                case 1:
                    windowsTitle = WorkSpace.playFileName1 + " " + title;
                    break;
                case 2:
                    windowsTitle = WorkSpace.playFileName2 + " " + title;
                    break;
            }
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        /// <summary>
        /// DragMove is called only while the left button is down, which is why it runs from this
        /// handler, and only when IsMovable allows the window to be dragged.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMovable)
                this.DragMove();
        }

        /// <summary>
        /// Lets the next UpdateInfo call do its work even if Paint has just run.
        /// </summary>
        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        /// <summary>
        /// Runs once per timer: the timer is stopped and dropped on its first tick. Recording is
        /// stopped only if the second view is still recording. StopRecord_CaseFlag is set before
        /// the record button handler runs, so that handler can see it.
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
        /// On a working call, the first frame records the baselines for sphere 4, sphere 8 and
        /// sphere 0. Each later frame raises the sphere 4 and sphere 8 X maxima and checks how far
        /// sphere 0 has dropped in Y.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {

            if (updateInfo)
            {
                if (firstFrame == true)
                {
                    leftShoulderX_Initial = sphereList.GetPositionSphere(4).X;
                    rightShoulderX_Initial = sphereList.GetPositionSphere(8).X;
                    initialSpineBase = sphereList.GetPositionSphere(0);
                    firstFrame = false;
                }
                else
                {
                    // Running maximum of the absolute X distance from the baseline. For example, a
                    // baseline of 1.20 and a current value of 1.05 give 0.15, which replaces a
                    // stored 0.10 but not a stored 0.20.
                    Double result = Math.Abs(leftShoulderX_Initial - sphereList.GetPositionSphere(4).X);
                    if (result > leftShoulderX_MaxChange)
                    {
                        leftShoulderX_MaxChange = result;
                    }
                    result = Math.Abs(rightShoulderX_Initial - sphereList.GetPositionSphere(8).X);
                    if (result > rightShoulderX_MaxChange)
                    {
                        rightShoulderX_MaxChange = result;
                    }
                    // Compares the current height with the first-frame height. With an initial Y
                    // of 10 and a current Y of 6.5, the drop is 3.5, which is more than 3, so
                    // AutoStop is cleared. A rise, which gives a negative difference, never clears
                    // it.
                    if ((initialSpineBase.Y - sphereList.GetPositionSphere(0).Y) > 3)
                    {
                        AutoStop = false;
                    }
                }

                WriteInfo_Thread();
            }
            else
            {
                // A skipped call does not touch the baselines or maxima. It only re-arms the flag
                // that Paint cleared.
                updateInfo = true;
            }
        }

        /// <summary>
        /// Updates the same shoulder baselines and maxima as UpdateInfo, then draws three orange
        /// lines through _3D_geometric.Line. The lines are a vertical through SpineShoulder, a line
        /// along the right shin, and a line parallel to that shin from SpineShoulder.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            // Unlike UpdateInfo, this first-frame branch does not record initialSpineBase.
            if (firstFrame == true)
            {
                leftShoulderX_Initial = sphereList.GetPositionSphere(4).X;
                rightShoulderX_Initial = sphereList.GetPositionSphere(8).X;
                firstFrame = false;
            }
            else
            {
                Double result = Math.Abs(leftShoulderX_Initial - sphereList.GetPositionSphere(4).X);
                if (result > leftShoulderX_MaxChange)
                {
                    leftShoulderX_MaxChange = result;

                }
                result = Math.Abs(rightShoulderX_Initial - sphereList.GetPositionSphere(8).X);
                if (result > rightShoulderX_MaxChange)
                {
                    rightShoulderX_MaxChange = result;

                }
            }

            
            Vector3 start, end;


            //----鉛直線
            start = sphereList.GetPositionSphere((int)JointID.SpineShoulder);
            // X and Z are copied from SpineShoulder, so the vector points straight along Y, toward
            // the head's height. For example, SpineShoulder (1,5,2) and Head (1.2,7,2.1) give end
            // (1,7,2) and the unit vector (0,1,0). The line then ends at (1,10,2).
            end = sphereList.GetPositionSphere((int)JointID.Head);
            end.X = start.X; //x軸が合わさったベクトル。
            end.Z = start.Z; //z軸が合わさったベクトル。
            Vector3 vec_s__e_ = new Vector3(end.X - start.X, end.Y - start.Y, end.Z - start.Z);

            vec_s__e_ = Vector3.Normalize(vec_s__e_);
            end = end + 3 * vec_s__e_;

            _3D_geometric.Line(System.Drawing.Color.Orange, start.X, start.Y, start.Z, end.X, end.Y, end.Z, 255, 10);

            start = sphereList.GetPositionSphere((int)JointID.AnkleRight);
            // Only X is copied here, so the shin vector keeps its Y and Z and lies in the plane of
            // constant X. For example, ankle (0,0,0) and knee (0.1,4,3) give the unit vector
            // (0,0.8,0.6) and the end point (0,8,6).
            end = sphereList.GetPositionSphere((int)JointID.KneeRight);
            end.X = start.X;
            vec_s__e_ = new Vector3(end.X - start.X, end.Y - start.Y, end.Z - start.Z);

            vec_s__e_ = Vector3.Normalize(vec_s__e_);
            end = start + 10 * vec_s__e_;

            _3D_geometric.Line(System.Drawing.Color.Orange, start.X, start.Y, start.Z, end.X, end.Y, end.Z, 255, 10);


            //---背骨
            start = sphereList.GetPositionSphere((int)JointID.SpineShoulder);
            // Reuses the shin direction computed just above, reversed, so this line runs from
            // SpineShoulder parallel to the right shin. The shin step must run first or this line
            // would use the vertical direction.
            end = start + (-10) * vec_s__e_;
            _3D_geometric.Line(System.Drawing.Color.Orange, start.X, start.Y, start.Z, end.X, end.Y, end.Z, 255, 10);

            // Makes the next UpdateInfo call skip its work (see updateInfo).
            updateInfo = false;
        }

        private void WriteInfo_Thread()
        {
        }

        /// <summary>
        /// Draws one dashed yellow vertical through SpineShoulder, from just above the head down to
        /// the left foot. It draws nothing for the live view. Any exception, such as a point list
        /// shorter than the joint index, is written to the debug log and the line is not drawn.
        /// </summary>
        public void _2D_Paint(DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {
            try
            {
                if (typeScreen == 0) { return; }
                // Cropping shifts x left by 250. For example, with SpineShoulder at x=900 and crop
                // on, kagami gives 650. Without kagami the x is mirrored about 1500, giving
                // 1500-650=850.
                float correct = crop ? 250 : 0;

                float x = kagami ? (float)_2DPointsInfo[(int)JointID.SpineShoulder].X - correct : 1500 - ((float)_2DPointsInfo[(int)JointID.SpineShoulder].X - correct);
                // The line starts 20 units above the head's Y and ends at the left foot's Y.
                float y_start = (float)_2DPointsInfo[(int)JointID.Head].Y - 20;
                float y_end = (float)_2DPointsInfo[(int)JointID.FootLeft].Y;

                Pen pen_dotted = new Pen(System.Windows.Media.Brushes.Yellow, 5);
                pen_dotted.DashStyle = System.Windows.Media.DashStyles.Dash;
                dc.DrawLine(pen_dotted, new Point(x, y_start), new Point(x, y_end));

            }
            catch (Exception eMes)
            {
                LogOut.WriteLine(eMes.Message + Environment.NewLine + eMes.StackTrace, LogOut.LogLevel.Debug);
            }
        }


        /// <summary>
        /// Clears the MeasureHelper slot for this window's source, so that slot no longer refers to
        /// the closed window. The live comment text is emptied as well.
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
        /// <summary>
        /// Starts a new take: the next UpdateInfo or Paint call records fresh baselines, and every
        /// running maximum starts again from zero. initialSpineBase, updateInfo and bestFrame are
        /// left as they are.
        /// </summary>
        public void Reset()
        {
            AutoStop = false;
            goDown = false;

            firstFrame = true;
            leftShoulderX_Initial = 0;
            rightShoulderX_Initial = 0;
            leftShoulderX_MaxChange = 0;
            rightShoulderX_MaxChange = 0;

            leftKneeX_Initial = 0;
            rightKneeX_Initial = 0;
            leftKneeX_MaxChange = 0;
            rightKneeX_MaxChange = 0;
        }

        /// <summary>
        /// Holds two skeletons read from the body file: the first frame of the range and the frame
        /// chosen for scoring.
        /// </summary>
        class JointValues
        {
            public SpheresList jointsValuesAtFirst;
            public SpheresList jointsValuesAtBestFrame;
        }
        /// <summary>
        /// Writes title_score.csv in the take's folder. A header row comes first, then one row per
        /// metric. Each metric row holds a fixed label and a value with three decimals, or "-" when
        /// the patient's height is not known. Any exception is written to the debug log, and the
        /// rows written before it stay in the file.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter isw = null;
            try
            {
                // The file name is the folder path, a backslash, the title and "_score.csv".
                isw = new CsvFileWriter(path + "\\" + title + "_score.csv"); //Writerオブジェクトの作成
                CsvRow rows = new CsvRow();


                // TryFindResource returns null for a missing key, so ToString would throw here.
                // The catch then ends the method after only the file has been created.
                rows.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());     //ファイルに記述
                rows.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());     //ファイルに記述
                isw.WriteRow(rows);

                // Must run before any row that reads the shoulder or knee maxima, because it
                // refills them from the file. They are only raised there, so a maximum left over
                // from the live path or an earlier call carries over unless Reset ran first.
                long num_frame = FindBestLastFrame(path);
                bestFrame = num_frame;

                JointValues joints;
                // Both branches end up at the same place for -1: GetJointValues treats -1 as
                // outside the range and falls back to the last frame of the range.
                if (num_frame == -1)
                {
                    joints = GetJointValues(path);
                }
                else
                {
                    joints = GetJointValues(path, num_frame);
                }



                SpheresList jointsValuesAtBestFrame = joints.jointsValuesAtBestFrame;

                // The same CsvRow is cleared and reused for every metric, so each WriteRow call
                // writes exactly one label and one value.
                rows.Clear();
                rows.Add("脛角度＜体幹の角度");

                double scoreRaw, scoreRaw2;

                scoreRaw = jointsValuesAtBestFrame.DrawCompareBonesOnPlane(2, -2, -2, (int)JointID.SpineBase, (int)JointID.SpineShoulder, 0, 0, 1280, 720, true, false, false, TypeOfAngleDivision._180, false);
                scoreRaw2 = jointsValuesAtBestFrame.DrawCompareBonesOnPlane(2, -2, -2, (int)JointID.AnkleLeft, (int)JointID.KneeLeft, 0, 0, 1280, 720, true, false, false, TypeOfAngleDivision._180, false);
                // Trunk angle minus left-shin angle, both from the same DrawCompareBonesOnPlane
                // call pattern. For example, 35.0 and 20.0 give 15.000, and a value below zero
                // means the shin angle is the larger one.
                scoreRaw = scoreRaw - scoreRaw2;
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("お尻の最大深度");
                // Uses the SpeheresList position of the chosen frame, not the raw sensor Y that
                // FindBestLastFrame compared.
                scoreRaw = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineBase).Y;
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("左右傾き");
                // The lean rows are plain coordinate differences, not angles: Head minus
                // SpineShoulder in X for side-to-side, and in Z for front-to-back.
                scoreRaw = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.Head).X - jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineShoulder).X;
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("前後傾き");
                scoreRaw = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.Head).Z - jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineShoulder).Z;
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("体幹左右の傾き");
                scoreRaw = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineShoulder).X - jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineBase).X;
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("体幹前後の傾き");
                scoreRaw = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineShoulder).Z - jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineBase).Z;
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("脛の前額面角度_左");
                // Each right-side call passes true as the eleventh argument where its left-side
                // twin passes false. Everything else matches except the joints.
                scoreRaw = jointsValuesAtBestFrame.DrawCompareBonesOnPlane(1, -2, -2, (int)JointID.AnkleLeft, (int)JointID.KneeLeft, 0, 0, 1280, 720, true, false, false, TypeOfAngleDivision._180, true);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("脛の前額面角度_右");
                scoreRaw = jointsValuesAtBestFrame.DrawCompareBonesOnPlane(1, -2, -2, (int)JointID.AnkleRight, (int)JointID.KneeRight, 0, 0, 1280, 720, true, true, false, TypeOfAngleDivision._180, true);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("脛の矢状面角度_左");
                scoreRaw = jointsValuesAtBestFrame.DrawCompareBonesOnPlane(2, -2, -2, (int)JointID.AnkleLeft, (int)JointID.KneeLeft, 0, 0, 1280, 720, true, false, false, TypeOfAngleDivision._180, false);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("脛の矢状面角度_右");
                scoreRaw = jointsValuesAtBestFrame.DrawCompareBonesOnPlane(2, -2, -2, (int)JointID.AnkleRight, (int)JointID.KneeRight, 0, 0, 1280, 720, true, true, false, TypeOfAngleDivision._180, false);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("肩の全額面での角度");
                // The difference in height between the left and right shoulder. The next row uses
                // the Z difference the same way.
                scoreRaw = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderLeft).Y - jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderRight).Y;
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("肩の水平面での角度");
                scoreRaw = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderLeft).Z - jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderRight).Z;
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("肩が前に出ている_左");
                // SpineShoulder minus each shoulder, in Z for the "forward" rows and in Y for the
                // "up" rows.
                scoreRaw = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineShoulder).Z - jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderLeft).Z;
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("肩が前に出ている_右");
                scoreRaw = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineShoulder).Z - jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderRight).Z;
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("肩が上に出ている_左");
                scoreRaw = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineShoulder).Y - jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderLeft).Y;
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("肩が上に出ている_右");
                scoreRaw = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineShoulder).Y - jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderRight).Y;
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("上腕矢状面角度_左");
                // The upper-arm rows repeat the shin call pattern, using the shoulder-to-elbow
                // bone on each side.
                scoreRaw = jointsValuesAtBestFrame.DrawCompareBonesOnPlane(2, -1, -1, (int)JointID.ShoulderLeft, (int)JointID.ElbowLeft, 0, 0, 1280, 720, true, false, false, TypeOfAngleDivision._180, false);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("上腕矢状面角度_右");
                scoreRaw = jointsValuesAtBestFrame.DrawCompareBonesOnPlane(2, -1, -1, (int)JointID.ShoulderRight, (int)JointID.ElbowRight, 0, 0, 1280, 720, true, true, false, TypeOfAngleDivision._180, false);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("上腕前額面角度_左");
                scoreRaw = jointsValuesAtBestFrame.DrawCompareBonesOnPlane(1, -1, -1, (int)JointID.ShoulderLeft, (int)JointID.ElbowLeft, 0, 0, 1280, 720, true, false, false, TypeOfAngleDivision._180, false);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("上腕前額面角度_右");
                scoreRaw = jointsValuesAtBestFrame.DrawCompareBonesOnPlane(1, -1, -1, (int)JointID.ShoulderRight, (int)JointID.ElbowRight, 0, 0, 1280, 720, true, true, false, TypeOfAngleDivision._180, false);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("肩の最大移動距離");
                // The mean of both shoulder maxima. For example, 0.30 and 0.50 give 0.400.
                scoreRaw = (rightShoulderX_MaxChange + leftShoulderX_MaxChange) / 2;
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("膝の最大移動距離_左");
                // The knee maxima come only from the second pass of FindBestLastFrame.
                scoreRaw = (leftKneeX_MaxChange);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("膝の最大移動距離_右");
                scoreRaw = (rightKneeX_MaxChange);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("脛角度＜体幹の角度2");

                // Rows with the suffix 2 measure the same things with _3D_geometric plane-angle
                // functions. Each compares a joint pair against a fixed reference vector from the
                // origin. This row is trunk angle minus left-shin angle, in the sagittal plane.
                scoreRaw = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineBase), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineShoulder), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                scoreRaw2 = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.AnkleLeft), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.KneeLeft), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                scoreRaw = scoreRaw - scoreRaw2;
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("お尻の最大深度2");
                scoreRaw = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineBase).Y;
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("左右傾き2");
                // The side-to-side rows use the frontal-plane function and the front-to-back rows
                // the sagittal one. Each bone goes from its lower joint toward its upper joint.
                scoreRaw = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineShoulder), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.Head), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("前後傾き2");
                scoreRaw = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineShoulder), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.Head), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("体幹左右の傾き2");
                scoreRaw = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineBase), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineShoulder), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("体幹前後の傾き2");
                scoreRaw = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineBase), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineShoulder), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("脛の前額面角度_左2");
                scoreRaw = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.AnkleLeft), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.KneeLeft), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("脛の前額面角度_右2");
                // The left shin passes RightHandThread and the right shin passes LeftHandThread in
                // the frontal plane. In the sagittal plane both use LeftHandThread.
                scoreRaw = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.AnkleRight), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.KneeRight), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("脛の矢状面角度_左2");
                scoreRaw = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.AnkleLeft), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.KneeLeft), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("脛の矢状面角度_右2");
                scoreRaw = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, 1, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.AnkleRight), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.KneeRight), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("肩の全額面での角度2");

                // The shoulder-line angles go from the right to the left shoulder against (-1,0,0)
                // in the frontal plane, and from left to right against (1,0,0) in the horizontal
                // plane.
                scoreRaw = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderRight), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderLeft), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("肩の水平面での角度2");
                scoreRaw = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderLeft), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderRight), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                //微修正用
                SpheresList jointsValuesAtFirst = joints.jointsValuesAtFirst;
                Vector3 original_start, original_end;
                Vector3 angle_start, angle_end;
                // Takes the first frame's SpineBase, SpineShoulder and both shoulders. These are
                // later rotated so the 3-suffix rows can compare them with the best frame.
                original_start = jointsValuesAtFirst.GetPositionSphere((int)JointID.SpineBase);
                original_end = jointsValuesAtFirst.GetPositionSphere((int)JointID.SpineShoulder);
                Vector3 original_end1 = jointsValuesAtFirst.GetPositionSphere((int)JointID.ShoulderLeft);
                Vector3 original_end2 = jointsValuesAtFirst.GetPositionSphere((int)JointID.ShoulderRight);
                // The trunk direction from SpineBase to SpineShoulder. Its Y and Z parts decide
                // the correction angle.
                Vector3 vec_s__e_ = Vector3.Normalize(original_end - original_start);
                // When Z is exactly zero, no rotation is applied and the points are used as read.
                if (vec_s__e_.Z != 0) //そんな偶然ねーよ。
                {
                    // The angle in the Y–Z plane is negated and then folded into the range −π/2 to
                    // π/2. For example, (0,0.8,0.6) gives −0.6435. (0,−0.8,0.6) gives −2.498,
                    // which is below −π/2, so π is added to give 0.6435.
                    double radian_1 = Math.Atan2(vec_s__e_.Z, vec_s__e_.Y) * -1;
                    if (radian_1 > Math.PI / 2)
                    {
                        radian_1 -= Math.PI;
                    }
                    else if (radian_1 < (-Math.PI / 2))
                    {
                        radian_1 += Math.PI;
                    }

                    // The folded angle goes in as the third Euler argument, with the other two set
                    // to zero.
                    OpenTK.Quaternion quaternion = OpenTK.Quaternion.FromEulerAngles(0f, 0f, (float)radian_1);

                    Vector3 tmp = original_end - original_start;
                    // Adding R(tmp)−tmp to the end point leaves it at start+R(tmp). SpineBase
                    // stays fixed and each point turns about it. Every offset is taken from the
                    // unrotated points, so the order of these steps does not change the result.
                    original_end += (Vector3.Transform(tmp, quaternion) - tmp);
                    tmp = original_end1 - original_start;
                    original_end1 += (Vector3.Transform(tmp, quaternion) - tmp);
                    tmp = original_end2 - original_start;
                    original_end2 += (Vector3.Transform(tmp, quaternion) - tmp);
                }
                // The same correction for the best frame, with its own angle computed from its own
                // trunk direction.
                angle_start = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineBase);
                angle_end = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.SpineShoulder);
                Vector3 angle_end1 = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderLeft);
                Vector3 angle_end2 = jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderRight);
                Vector3 vec_s__e__ = Vector3.Normalize(angle_end - angle_start);
                if (vec_s__e__.Z != 0) //そんな偶然ねーよ。
                {
                    double radian_2 = Math.Atan2(vec_s__e__.Z, vec_s__e__.Y) * -1;
                    if (radian_2 > Math.PI / 2)
                    {
                        radian_2 -= Math.PI;
                    }
                    else if (radian_2 < (-Math.PI / 2))
                    {
                        radian_2 += Math.PI;
                    }

                    OpenTK.Quaternion quaternion = OpenTK.Quaternion.FromEulerAngles(0f, 0f, (float)radian_2);

                    Vector3 tmp = angle_end - angle_start;
                    angle_end += (Vector3.Transform(tmp, quaternion) - tmp);
                    tmp = angle_end1 - angle_start;
                    angle_end1 += (Vector3.Transform(tmp, quaternion) - tmp);
                    tmp = angle_end2 - angle_start;
                    angle_end2 += (Vector3.Transform(tmp, quaternion) - tmp);
                }
                rows.Clear();
                rows.Add("肩が前に出ている_左2");
                // These four rows use the corrected best-frame points: the angle from
                // SpineShoulder to each shoulder. The horizontal-plane rows are for "forward" and
                // the frontal-plane rows are for "up".
                scoreRaw = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), angle_end, angle_end1, Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("肩が前に出ている_右2");
                scoreRaw = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), angle_end, angle_end2, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("肩が上に出ている_左2");
                scoreRaw = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), angle_end, angle_end1, Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("肩が上に出ている_右2");
                scoreRaw = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), angle_end, angle_end2, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("上腕矢状面角度_左2");
                // The upper-arm angles are measured against a downward reference (0,−1,0). The
                // sagittal rows use RightHandThread on both sides.
                scoreRaw = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, -1, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderLeft), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ElbowLeft), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("上腕矢状面角度_右2");
                scoreRaw = _3D_geometric.Caluculate_SagittalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, -1, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderRight), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ElbowRight), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("上腕前額面角度_左2");
                scoreRaw = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, -1, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderLeft), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ElbowLeft), Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("上腕前額面角度_右2");
                scoreRaw = _3D_geometric.Caluculate_FrontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(0, -1, 0), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ShoulderRight), jointsValuesAtBestFrame.GetPositionSphere((int)JointID.ElbowRight), Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                //膝の最大移動距離。体格で割る必要がある。
                double? patientheight= CourseResult.CourseResult_所作美ROM_Helper.GetPatientHeightInMeters(Directory.GetParent(path).FullName);

                // The patient's height is looked up from the parent of the take folder. When it is
                // missing, the three scaled rows write "-" so each row still has two cells.
                rows.Clear();
                rows.Add("肩の最大移動距離2");
                if (patientheight.HasValue)
                {
                    // Scaled by 10 divided by the height. For example, shoulder maxima of 0.30 and
                    // 0.50 with a height of 1.60 give 0.40×10/1.60 = 2.500.
                    scoreRaw = (rightShoulderX_MaxChange + leftShoulderX_MaxChange) / 2 * 10/ patientheight.Value;
                    rows.Add(scoreRaw.ToString("N3"));
                }
                else
                {
                    rows.Add("-");
                }
                
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("膝の最大移動距離_左2");
                if (patientheight.HasValue)
                {
                    // The same scaling for one knee. For example, 0.12×10/1.60 gives 0.750.
                    scoreRaw = (leftKneeX_MaxChange)*10 / patientheight.Value;
                    rows.Add(scoreRaw.ToString("N3"));
                }
                else
                {
                    rows.Add("-");
                }
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("膝の最大移動距離_右2");
                if (patientheight.HasValue)
                {
                    scoreRaw = (rightKneeX_MaxChange)*10 / patientheight.Value;
                    rows.Add(scoreRaw.ToString("N3"));
                }
                else
                {
                    rows.Add("-");
                }
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("肩が前に出ている_左3");
                // Best-frame angle minus first-frame angle, both taken after the rotation
                // correction, so the row shows change since the start of the range. For example,
                // 12.0 and 4.5 give 7.500.
                scoreRaw = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), angle_end, angle_end1, Math.PI, _3D_geometric.AngleDirection.LeftHandThread) - _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), original_end, original_end1, Math.PI, _3D_geometric.AngleDirection.LeftHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

                rows.Clear();
                rows.Add("肩が前に出ている_右3");
                scoreRaw = _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), angle_end, angle_end2, Math.PI, _3D_geometric.AngleDirection.RightHandThread) - _3D_geometric.Calculate_HorizontalPlaneAngle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), original_end, original_end2, Math.PI, _3D_geometric.AngleDirection.RightHandThread);
                rows.Add(scoreRaw.ToString("N3"));
                isw.WriteRow(rows);

            }
            catch (Exception eMes)
            {
                // Exceptions are written to the debug log and not rethrown, so the caller cannot
                // tell a complete file from a partly written one.
                LogOut.WriteLine(eMes.Message + Environment.NewLine + eMes.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                // Runs whether or not writing failed, so the CSV file is closed even when a row
                // throws.
                if (isw != null)
                {
                    isw.Close();
                    isw.Dispose();
                    isw = null;
                }
            }
        }
        /// <summary>
        /// Returns the index of the chosen frame, or -1. As a side effect it also fills the
        /// shoulder and knee baselines and maxima, by scanning the whole range forward.
        /// </summary>
        private long FindBestLastFrame(string path) //最後の一番低い姿勢になったフレームを探す。
        {
            long num_frame = -1;
            float bestbestbestbestbest = 10000f;  //y座標は常にプラスの値であるため、最初の値に10000入れる。
            // Filled on every tracked frame, but the depth choice reads the raw joint Y from
            // bodyAllJoints instead of this list.
            SpheresList spheresList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
            FileStream fs_bodyGeneric = null;
            #region パラメータ取得用
            long elapsed_frame = 0;
            long elapsed_time = 0;
            TimeSpan timeSpan = TimeSpan.Zero;

            Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();

            ushort kinect_tracking_state = 0;
            List<IReadOnlyDictionary<JointType, Joint>> bodyAllJoints = new List<IReadOnlyDictionary<JointType, Joint>>();
            List<HandState> leftHandState = new List<HandState>();
            List<HandState> rightHandState = new List<HandState>();
            List<IReadOnlyDictionary<JointType, JointOrientation>> bodyAllOrients = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
            #endregion
            try
            {


                // Passed by ref to Open, which supplies the version used by every later frame
                // read.
                byte version_of_bodygeneric = 3;
                //Body
                List<Int64> body_position = new List<long>();
                long start_frame_bodyGeneric = 0;
                long end_frame_bodyGeneric = 0;


                // The body file name uses the 21 characters after the last backslash of the path.
                // A shorter folder name makes Substring throw, and the catch then returns -1.
                string filePath = Path.Combine(path, "Kinect-Body-" + path.Substring(path.LastIndexOf('\\') + 1, 21) + ".kb");
                Int64 last_frame = BodyFile.PlayFileGeneric_Open(filePath,
                                                                    ref fs_bodyGeneric,
                                                                    ref body_position, ref version_of_bodygeneric);
                // A stored range is used only when both ends are zero or more. Otherwise the whole
                // file from frame 0 to last_frame is scanned.
                FileStateSave fileStateSave = new FileStateSave(path + "\\FileState.info");
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    start_frame_bodyGeneric = fileStateSave.fileStateInfo.Start_Frame;
                    end_frame_bodyGeneric = fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    start_frame_bodyGeneric = 0;
                    end_frame_bodyGeneric = last_frame;
                }
                // Scans backward from the end of the range, so the first low point met is the last
                // one in time.
                for (long i = end_frame_bodyGeneric; i >= start_frame_bodyGeneric; i--)
                {
                    fs_bodyGeneric.Seek(body_position[(int)i], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(version_of_bodygeneric, fs_bodyGeneric, ref elapsed_frame, ref elapsed_time, ref timeSpan,
                                                        ref floorClipPlane, ref kinect_tracking_state, bodyAllJoints, leftHandState, rightHandState, bodyAllOrients);

                    // An untracked frame gives zero or stale joint heights, so it takes no part in
                    // the depth search.
                    if (kinect_tracking_state == 0)
                    {
                        continue;
                    }

                    short body_index = 0;
                    // The body is chosen for this source and the raw joints of that body are read
                    // below.
                    body_index = KinectDrive.CalculateBodyID(typeScreen, bodyAllJoints);
                    MeasureHelper.Charge_NewJointsValues(ref spheresList, floorClipPlane, bodyAllJoints, leftHandState, rightHandState, body_index);

                    // For example, backward Y values of 0.90, 0.70, 0.50, 0.52 and 0.65 keep 0.50
                    // as the lowest. 0.52 is within 0.1 of it, so the scan continues, but 0.65 is
                    // above 0.60, so the loop stops with the frame where Y was 0.50.
                    if ((float)bodyAllJoints[body_index][JointType.SpineBase].Position.Y < bestbestbestbestbest)
                    {
                        bestbestbestbestbest = (float)bodyAllJoints[body_index][JointType.SpineBase].Position.Y;
                        num_frame = i;
                    }

                    //一番低い値が出た時、その値が0.1メートルよりも高くなったら、一番低いフレーム探し終了。
                    if ((float)bodyAllJoints[body_index][JointType.SpineBase].Position.Y > bestbestbestbestbest + 0.1)
                    {
                        break;
                    }
                }

                // The second pass runs only if the first pass finished without an exception. It
                // goes forward over the same range.
                bool firstCycle = true;

                ////////////////////////////////////
                //BodyGeneric内のフレームを読む
                ////////////////////////////////////
                for (long body_frame_number = start_frame_bodyGeneric; body_frame_number <= end_frame_bodyGeneric; body_frame_number++)
                {
                    // Untracked frames are skipped and do not use up the first-cycle flag.
                    fs_bodyGeneric.Seek(body_position[(int)body_frame_number], SeekOrigin.Begin);

                    BodyFile.PlayFileGeneric_GetFrame(version_of_bodygeneric, fs_bodyGeneric, ref elapsed_frame, ref elapsed_time, ref timeSpan,
                                                        ref floorClipPlane, ref kinect_tracking_state, bodyAllJoints, leftHandState, rightHandState, bodyAllOrients);

                    if (kinect_tracking_state > 0)
                    {
                        short body_index = 0;
                        body_index = KinectDrive.CalculateBodyID(typeScreen, bodyAllJoints);
                        MeasureHelper.Charge_NewJointsValues(ref spheresList, floorClipPlane, bodyAllJoints, leftHandState, rightHandState, body_index);

                        // The first tracked frame of the range sets all four X baselines. It is
                        // not compared against anything.
                        if (firstCycle)
                        {
                            leftShoulderX_Initial = spheresList.GetPositionSphere((int)JointID.ShoulderLeft).X;
                            rightShoulderX_Initial = spheresList.GetPositionSphere((int)JointID.ShoulderRight).X;
                            leftKneeX_Initial = spheresList.GetPositionSphere((int)JointID.KneeLeft).X;
                            rightKneeX_Initial = spheresList.GetPositionSphere((int)JointID.KneeRight).X;
                            firstCycle = false;
                        }
                        else
                        {
                            // Each later tracked frame raises a maximum when its absolute X
                            // distance from the baseline is larger. The maxima are not set to zero
                            // here.
                            Double leftShoulder_X_abs_Diff = Math.Abs(leftShoulderX_Initial - spheresList.GetPositionSphere((int)JointID.ShoulderLeft).X);
                            Double rightShoulder_X_abs_Diff = Math.Abs(rightShoulderX_Initial - spheresList.GetPositionSphere((int)JointID.ShoulderRight).X);
                            if (leftShoulder_X_abs_Diff > leftShoulderX_MaxChange)
                            {
                                leftShoulderX_MaxChange = leftShoulder_X_abs_Diff;
                            }
                            if (rightShoulder_X_abs_Diff > rightShoulderX_MaxChange)
                            {
                                rightShoulderX_MaxChange = rightShoulder_X_abs_Diff;
                            }

                            Double leftKnee_X_abs_Diff = Math.Abs(leftKneeX_Initial - spheresList.GetPositionSphere((int)JointID.KneeLeft).X);
                            Double rightKnee_X_abs_Diff = Math.Abs(rightKneeX_Initial - spheresList.GetPositionSphere((int)JointID.KneeRight).X);
                            if (leftKnee_X_abs_Diff > leftKneeX_MaxChange)
                            {
                                leftKneeX_MaxChange = leftKnee_X_abs_Diff;
                            }
                            if (rightKnee_X_abs_Diff > rightKneeX_MaxChange)
                            {
                                rightKneeX_MaxChange = rightKnee_X_abs_Diff;
                            }
                        }
                    }
                }
            }
            catch (Exception eMes)
            {
                // An exception in either pass is only logged. num_frame keeps whatever the
                // backward scan had reached.
                LogOut.WriteLine(eMes.Message + Environment.NewLine + eMes.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                // The stream is closed on every path once Open has assigned it.
                if (fs_bodyGeneric != null)
                {
                    fs_bodyGeneric.Close();
                }
            }


            // -1 means no tracked frame was reached. Any tracked frame would lower the starting
            // value of 10000 and set num_frame.
            return num_frame;
        }

        /// <summary>
        /// Reads two frames from the same body file and range as FindBestLastFrame: the start of
        /// the range and num_frame. The frame number is clamped to the range first. If reading
        /// fails, the exception is logged and the result keeps only the fields already filled.
        /// </summary>
        private JointValues GetJointValues(string path, long num_frame = -1)
        {
            JointValues joints = new JointValues();

            #region 共通で使うかもやつ
            long elapsed_frame = 0;
            long elapsed_time = 0;
            TimeSpan timeSpan = TimeSpan.Zero;

            Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();

            ushort kinect_tracking_state = 0;
            List<IReadOnlyDictionary<JointType, Joint>> bodyAllJoints = new List<IReadOnlyDictionary<JointType, Joint>>();
            List<HandState> leftHandState = new List<HandState>();
            List<HandState> rightHandState = new List<HandState>();
            List<IReadOnlyDictionary<JointType, JointOrientation>> bodyAllOrients = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
            #endregion

            FileStream fs_bodyGeneric = null;
            try
            {
                byte version_of_bodygeneric = 3;
                //Body
                List<Int64> body_position = new List<long>();
                long start_frame_bodyGeneric = 0;
                long end_frame_bodyGeneric = 0;


                string filePath = Path.Combine(path, "Kinect-Body-" + path.Substring(path.LastIndexOf('\\') + 1, 21) + ".kb");
                Int64 last_frame = BodyFile.PlayFileGeneric_Open(filePath,
                                                                    ref fs_bodyGeneric,
                                                                    ref body_position, ref version_of_bodygeneric);
                FileStateSave fileStateSave = new FileStateSave(path + "\\FileState.info");
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    start_frame_bodyGeneric = fileStateSave.fileStateInfo.Start_Frame;
                    end_frame_bodyGeneric = fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    start_frame_bodyGeneric = 0;
                    end_frame_bodyGeneric = last_frame;
                }

                // The first frame of the range is read without a tracking-state check, unlike the
                // scans in FindBestLastFrame.
                fs_bodyGeneric.Seek(body_position[(int)start_frame_bodyGeneric], SeekOrigin.Begin);

                BodyFile.PlayFileGeneric_GetFrame(version_of_bodygeneric, fs_bodyGeneric, ref elapsed_frame, ref elapsed_time, ref timeSpan,
                                                    ref floorClipPlane, ref kinect_tracking_state, bodyAllJoints, leftHandState, rightHandState, bodyAllOrients);

                short body_index = 0;
                body_index = KinectDrive.CalculateBodyID(typeScreen, bodyAllJoints);
                MeasureHelper.Charge_NewJointsValues(ref joints.jointsValuesAtFirst, floorClipPlane, bodyAllJoints, leftHandState, rightHandState, body_index);

                // Any frame number outside the range is replaced by the end of the range. -1
                // always lands here, because the start of the range is never below zero.
                if ((num_frame < start_frame_bodyGeneric) || (end_frame_bodyGeneric < num_frame))
                {
                    num_frame = end_frame_bodyGeneric;
                }

                fs_bodyGeneric.Seek(body_position[(int)num_frame], SeekOrigin.Begin);

                BodyFile.PlayFileGeneric_GetFrame(version_of_bodygeneric, fs_bodyGeneric, ref elapsed_frame, ref elapsed_time, ref timeSpan,
                                                    ref floorClipPlane, ref kinect_tracking_state, bodyAllJoints, leftHandState, rightHandState, bodyAllOrients);

                // The body index is computed again for the second frame, because which body is
                // chosen can differ from one frame to the next.
                body_index = KinectDrive.CalculateBodyID(typeScreen, bodyAllJoints);
                MeasureHelper.Charge_NewJointsValues(ref joints.jointsValuesAtBestFrame, floorClipPlane, bodyAllJoints, leftHandState, rightHandState, body_index);


            }
            catch (Exception eMes)
            {
                LogOut.WriteLine(eMes.Message + Environment.NewLine + eMes.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                if (fs_bodyGeneric != null)
                {
                    fs_bodyGeneric.Close();
                }
            }

            return joints;
        }

        /// <summary>
        /// Runs the main window calls through its dispatcher and waits for them to finish. Setting
        /// Topmost to true and then false brings the main window to the front without leaving it
        /// always on top, then it is activated and focused.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Clicking in this window hands activation and focus back to the main window in the same
        /// way as on load.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Stops a pending auto-stop so it cannot fire after the window unloads. The null check
        /// makes repeated calls harmless.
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
        /// The same stop-and-drop as on unload, available to callers. Once it has run,
        /// AutomaticStop_Timer_Tick cannot press the record button from this timer.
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
