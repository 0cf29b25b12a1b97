using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Microsoft.Kinect;
using OpenTK;
using DRABEVEL.Lib;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// Timed Up and Go: the walking window (its steps and the walking score file that the ADL TUG
    /// page reads), as 歩行計測_総合 is, with the TUG time. The test starts when the pelvis (spine
    /// base) first rises 10 cm above its seated height and ends when it is back within 5 cm of it
    /// after walking away at least 1 m. StartTime/EndTime hold the recorded times of those two
    /// frames (of the take's first and last frames when either is not found), so EndTime -
    /// StartTime is the test time.
    /// </summary>
    public class TUGテスト計測 : 歩行計測_2019
    {
        public new TimeSpan StartTime { get; private set; }
        public new TimeSpan EndTime { get; private set; }

        public TUGテスト計測(string title, byte typeScreen, bool isAutoStop)
            : base(title, typeScreen, isAutoStop, false, 2)
        {
            if (typeScreen == 0) return;
            // Sphere positions are metres times ten: 10 cm is 1, 5 cm is 0.5 and 1 m is 10.
            Vector3? pelvis = null, seated = null;
            TimeSpan? start = null, end = null;
            bool walkedAway = false;
            MeasureHelper.Generic_AnalyzeBody(typeScreen, (SpheresList sphereList, long numFrame) =>
            {
                bool tracked = sphereList.GetJointTrakingState((int)JointType.SpineBase) == SpheresList.Sphere.JointTrackingState.Tracking;
                pelvis = tracked ? sphereList.GetPositionSphere((int)JointType.SpineBase) : (Vector3?)null;
            }, out _, out _, out TimeSpan takeStart, out TimeSpan takeEnd, false, (long numFrame, TimeSpan time) =>
            {
                if (pelvis == null || end != null) return;
                seated = seated ?? pelvis;
                float rise = pelvis.Value.Y - seated.Value.Y;
                if (start == null && rise > 1) start = time;
                if (start != null && new Vector2(pelvis.Value.X - seated.Value.X, pelvis.Value.Z - seated.Value.Z).Length > 10) walkedAway = true;
                if (walkedAway && Math.Abs(rise) < 0.5) end = time;
            });
            StartTime = end != null ? start.Value : takeStart;
            EndTime = end != null ? end.Value : takeEnd;
        }
    }

    /// <summary>
    /// Two-step test: two strides as long as possible, feet together at the end. The length is
    /// how far both ankles have moved forward from where they stood; the score is the length
    /// divided by the subject's height, typed in the 2-step test's height dialog for the take's
    /// folder ("Height.txt": live when the recording is saved, on playback when it is missing).
    /// </summary>
    public class _２ステップ計測 : MeasureWindow
    {
        bool started = false;
        float startLeftZ, startRightZ;
        public double TwoStepLength_cm { get; protected set; }
        public double TwoStepLength_cm_Max { get; protected set; }
        public double Height_cm { get; protected set; }
        public double Score { get { return Height_cm > 0 ? TwoStepLength_cm_Max / Height_cm : 0; } }

        public _２ステップ計測(string title, byte typeScreen, bool isAutoStop)
            : base(title, typeScreen)
        {
            if (typeScreen == 0) return;
            LoadHeight(typeScreen == 1 ? WorkSapace_PlayerControl.FolderPath1 : WorkSapace_PlayerControl.FolderPath2);
            Analize();
        }

        void LoadHeight(string folder)
        {
            string heightFilePath = System.IO.Path.Combine(folder, "Height.txt");
            Dispatcher.Invoke(() =>
            {
                if (!System.IO.File.Exists(heightFilePath))
                    new CourseResult.CourseResult_2ステップテスト_身長の入力ダイアログ(heightFilePath).ShowDialog();
            });
            double height;
            Height_cm = System.IO.File.Exists(heightFilePath) && double.TryParse(System.IO.File.ReadAllText(heightFilePath), out height) ? height : 0;
        }

        public override void RecordMaxScore(string path)
        {
            LoadHeight(path);
            base.RecordMaxScore(path);
        }

        protected override void Calculate(SpheresList sphereList, long numFrame, bool paint)
        {
            if (!Tracked(sphereList, JointType.AnkleLeft, JointType.AnkleRight)) return;
            IsBodyTracked = true;
            Vector3 left = Position(sphereList, JointType.AnkleLeft), right = Position(sphereList, JointType.AnkleRight);
            if (!started)
            {
                started = true;
                startLeftZ = left.Z;
                startRightZ = right.Z;
            }
            // Forward is towards the camera (smaller Z); the foot left behind bounds the length.
            TwoStepLength_cm = Math.Abs(Math.Min(startLeftZ - left.Z, startRightZ - right.Z)) * 10;
            if (TwoStepLength_cm > TwoStepLength_cm_Max)
            {
                TwoStepLength_cm_Max = TwoStepLength_cm;
                KeyFrame = numFrame;
            }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Values()
        {
            yield return new KeyValuePair<string, double>("２ステップ長 (cm)", TwoStepLength_cm);
            yield return new KeyValuePair<string, double>("２ステップ長（最大） (cm)", TwoStepLength_cm_Max);
            yield return new KeyValuePair<string, double>("身長 (cm)", Height_cm);
            yield return new KeyValuePair<string, double>("２ステップ値", Score);
        }

        protected override void ResetValues()
        {
            started = false;
            TwoStepLength_cm = TwoStepLength_cm_Max = 0;
        }
    }

    /// <summary>
    /// Flexibility (standing forward bend): the height of the lower hand tip above the feet, in
    /// cm; negative is below the level of the feet. The best is the lowest reached.
    /// </summary>
    public class しなやかさ計測 : MeasureWindow
    {
        bool measured = false;
        public double FingerToFloor_cm { get; protected set; }
        public double FingerToFloor_cm_Min { get; protected set; }

        public しなやかさ計測(string title, byte typeScreen, bool isAutoStop)
            : base(title, typeScreen)
        {
            if (typeScreen != 0)
                Analize();
        }

        protected override void Calculate(SpheresList sphereList, long numFrame, bool paint)
        {
            if (!Tracked(sphereList, JointType.HandTipLeft, JointType.HandTipRight)) return;
            IsBodyTracked = true;
            float tip = Math.Min(Position(sphereList, JointType.HandTipLeft).Y, Position(sphereList, JointType.HandTipRight).Y);
            float foot = Math.Min(Position(sphereList, JointType.FootLeft).Y, Position(sphereList, JointType.FootRight).Y);
            FingerToFloor_cm = (tip - foot) * 10;
            if (!measured || FingerToFloor_cm < FingerToFloor_cm_Min)
            {
                measured = true;
                FingerToFloor_cm_Min = FingerToFloor_cm;
                KeyFrame = numFrame;
            }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Values()
        {
            yield return new KeyValuePair<string, double>("指先－床 (cm)", FingerToFloor_cm);
            yield return new KeyValuePair<string, double>("指先－床（最小） (cm)", FingerToFloor_cm_Min);
        }

        protected override void ResetValues()
        {
            measured = false;
            FingerToFloor_cm = FingerToFloor_cm_Min = 0;
        }
    }

    /// <summary>
    /// Drawing a figure with the fingertip: the figure (image) is the guide that FingerPencil
    /// shows; live the trail starts empty, playback loads the trail saved with the recording
    /// ("Kinect-FigerPaint-DAY.csv", written by RecordMaxScore).
    /// </summary>
    public class 指で描く計測 : MeasureWindow
    {
        public double FingerX_cm { get; protected set; }
        public double FingerY_cm { get; protected set; }
        public double FingerZ_cm { get; protected set; }

        public 指で描く計測(string title, byte typeScreen, System.Drawing.Bitmap image, bool isAutoStop, Rect cropSize1 = default(Rect), Rect cropSize2 = default(Rect))
            : base(title, typeScreen)
        {
            FingerPencil.ImageToDraw = image;
            if (typeScreen == 0)
            {
                FingerPencil.Reset();
                MainWindow.FingerPaint_IsEnable = true;
                return;
            }
            try
            {
                string folderPath = typeScreen == 1 ? WorkSapace_PlayerControl.FolderPath1 : WorkSapace_PlayerControl.FolderPath2;
                string the_day = System.IO.Path.GetFileName(folderPath).Substring(0, 21);
                FingerPencil.Load(typeScreen, folderPath + "\\" + "Kinect-FigerPaint-" + the_day + ".csv");
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            IsAnalized = true;
        }

        protected override void Calculate(SpheresList sphereList, long numFrame, bool paint)
        {
            if (typeScreen != 0)
                FingerPencil.LoadFrame(typeScreen, typeScreen == 1 ? WorkSpace.workSpace_playerControl1.NumFrame : WorkSpace.workSpace_playerControl2.NumFrame);
            Vector3? finger = typeScreen == 0 ? FingerPencil.GetCameraSpace : typeScreen == 1 ? FingerPencil.GetCameraSpace_Play1 : FingerPencil.GetCameraSpace_Play2;
            if (finger == null) return;
            IsBodyTracked = true;
            FingerX_cm = finger.Value.X * 100;
            FingerY_cm = finger.Value.Y * 100;
            FingerZ_cm = finger.Value.Z * 100;
        }

        public override void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            base.Paint(sphereList, angleX, angleY, resolution_w, resolution_h, kagami);
            FingerPencil.Paint(typeScreen);
        }

        public override void _2D_Paint(DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {
            FingerPencil.Paint2D(typeScreen, dc, crop, kagami);
        }

        protected override void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MainWindow.FingerPaint_IsEnable = false;
            base.Window_Closing(sender, e);
        }

        /// <summary>Saves the fingertip trail in the recording folder path.</summary>
        public override void RecordMaxScore(string path)
        {
            try
            {
                string folder_name = System.IO.Path.GetFileName(path).Substring(0, 21);
                FingerPencil.Save(path + "\\" + "Kinect-FigerPaint-" + folder_name + ".csv");
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Values()
        {
            yield return new KeyValuePair<string, double>("指先 X (cm)", FingerX_cm);
            yield return new KeyValuePair<string, double>("指先 Y (cm)", FingerY_cm);
            yield return new KeyValuePair<string, double>("指先 Z (cm)", FingerZ_cm);
        }

        protected override void ResetValues()
        {
            FingerX_cm = FingerY_cm = FingerZ_cm = 0;
        }
    }

    /// <summary>
    /// Basic motion planes: the frontal, sagittal and horizontal angles of one body segment (from
    /// joint1 to joint2) as SpheresList.GetEulerAngle3 gives them, drawn with their arcs in the 3D
    /// view when painted. Made without joints it follows the first marker and shows its position.
    /// </summary>
    public class 基本運動面 : MeasureWindow
    {
        readonly bool isMarker;
        readonly JointType joint1, joint2;
        public double FrontAngle { get; protected set; }
        public double SagittalAngle { get; protected set; }
        public double HorizontalAngle { get; protected set; }
        public Vector3 MarkerPosition_cm { get; protected set; }

        public 基本運動面(string title, JointType joint1, JointType joint2, byte typeScreen)
            : base(title, typeScreen)
        {
            this.joint1 = joint1;
            this.joint2 = joint2;
        }

        public 基本運動面(string title, byte typeScreen)
            : base(title, typeScreen)
        {
            isMarker = true;
            MeasureType = MeasureControlType.MARKER;
        }

        protected override void Calculate(SpheresList sphereList, long numFrame, bool paint)
        {
            if (isMarker)
            {
                if (sphereList.Count < 1) return;
                IsBodyTracked = true;
                MarkerPosition_cm = sphereList.GetPositionSphere(0) * 10;
                return;
            }
            if (!Tracked(sphereList, joint1, joint2)) return;
            IsBodyTracked = true;
            double[] angles = sphereList.GetEulerAngle3((int)joint1, (int)joint2, angleX, angleY, resolution_w, resolution_h, true, true, true, kagami, false, paint, paint, paint);
            FrontAngle = angles[0];
            SagittalAngle = angles[1];
            HorizontalAngle = angles[2];
        }

        protected override IEnumerable<KeyValuePair<string, double>> Values()
        {
            if (isMarker)
            {
                yield return new KeyValuePair<string, double>("X (cm)", MarkerPosition_cm.X);
                yield return new KeyValuePair<string, double>("Y (cm)", MarkerPosition_cm.Y);
                yield return new KeyValuePair<string, double>("Z (cm)", MarkerPosition_cm.Z);
                yield break;
            }
            yield return new KeyValuePair<string, double>("前額面", FrontAngle);
            yield return new KeyValuePair<string, double>("矢状面", SagittalAngle);
            yield return new KeyValuePair<string, double>("水平面", HorizontalAngle);
        }

        protected override void ResetValues()
        {
            FrontAngle = SagittalAngle = HorizontalAngle = 0;
            MarkerPosition_cm = Vector3.Zero;
        }
    }
}
