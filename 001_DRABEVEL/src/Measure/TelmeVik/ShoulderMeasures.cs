using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Kinect;
using OpenTK;

namespace DRABEVEL.Measure.TelmeVik
{
    /// <summary>
    /// Base of the shoulder windows, written in the CSV and score layout of AbduciónHombro so that
    /// the course result pages read them alike: the shoulder frontal and horizontal angles, the
    /// spine frontal and sagittal angles, the elbow angle and the forearm frontal and horizontal
    /// angles, with the angular velocity and acceleration of MainAngle over the recorded frame
    /// times.
    /// </summary>
    public abstract class ShoulderMeasure : MeasureWindow
    {
        static readonly string[] AngleNames = { "ShoulderAbduction", "ShoulderHorizontal", "SpineFront", "SpineSagittal", "ElbowAngle", "ForearmFront", "ForearmHorizontal" };
        protected Side side;
        readonly double[] angles = new double[7], angles_Max = new double[7], angles_Min = new double[7];
        bool anglesMeasured = false;
        // The movement that CreateCSV finds: from the first frame whose angular velocity reaches
        // 1 rad/s to the last one (MainAngle in radians); moveEnd stays null without a second one.
        TimeSpan? moveStart, moveEnd;
        double moveStartAngle, moveEndAngle;

        protected ShoulderMeasure(string title, Side side, byte typeScreen)
            : base(title, typeScreen)
        {
            this.side = side;
        }

        /// <summary>
        /// The angle whose velocity and acceleration are written, of the frame whose angles (in
        /// AngleNames' order) are frameAngles; AbduciónHombro's is the shoulder frontal angle.
        /// </summary>
        protected virtual double MainAngle(SpheresList sphereList, double[] frameAngles) { return frameAngles[0]; }

        /// <summary>Whether the frame has the joints that Calculate measures.</summary>
        protected abstract bool FrameTracked(SpheresList sphereList);

        /// <summary>Whether the CSV has the frame's time in seconds after Frame.</summary>
        protected virtual bool WritesTime { get { return false; } }

        /// <summary>Works out the angles of the frame as AbduciónHombro.CreateCSV does (spine 1-20, arm 8-9-10 right or 4-5-6 left), in AngleNames' order.</summary>
        double[] FrameAngles(SpheresList sphereList)
        {
            bool right = side == Side.Right;
            int shoulder = right ? 8 : 4, elbow = shoulder + 1, wrist = shoulder + 2;
            double[] values = new double[AngleNames.Length];
            values[0] = sphereList.DrawCompareBonesOnPlane(1, 20, 1, shoulder, elbow, 0, 0, 0, 0, true, right, false, SpheresList.TypeOfAngleDivision._270);
            values[1] = sphereList.GetEulerAngle3(shoulder, elbow, 0, 0, 0, 0, false, true, true, true, false, false, false, false)[2];
            double[] spine = sphereList.GetEulerAngle3(1, 20, 0, 0, 0, 0, true, true, false, true, false, false, false, false);
            values[2] = spine[0];
            values[3] = spine[1];
            values[4] = sphereList.CheckAngle_Spheres(elbow, shoulder, wrist);
            double[] forearm = sphereList.GetEulerAngle3(elbow, wrist, 0, 0, 0, 0, true, false, true, true, false, false, false, false, new Vector3(0, -1, 0), null, null, right);
            values[5] = forearm[0];
            values[6] = forearm[2];
            return values;
        }

        /// <summary>Takes the frame's angles as the window's, with their maxima and minima, and returns them.</summary>
        protected double[] CalculateAngles(SpheresList sphereList)
        {
            double[] values = FrameAngles(sphereList);
            values.CopyTo(angles, 0);
            for (int i = 0; i < angles.Length; i++)
            {
                if (!anglesMeasured || angles[i] > angles_Max[i]) angles_Max[i] = angles[i];
                if (!anglesMeasured || angles[i] < angles_Min[i]) angles_Min[i] = angles[i];
            }
            anglesMeasured = true;
            return values;
        }

        protected override void ResetValues()
        {
            anglesMeasured = false;
            Array.Clear(angles, 0, angles.Length);
            Array.Clear(angles_Max, 0, angles.Length);
            Array.Clear(angles_Min, 0, angles.Length);
            moveStart = moveEnd = null;
        }

        /// <summary>
        /// Writes one row per playback frame to path_csv (frame, with WritesTime the seconds since
        /// the first frame of the range, the seven angles, angular velocity and acceleration), then
        /// the take's "title_score.csv" and "title_angular_score.csv". Numbers are written in the
        /// current culture, as the readers parse them.
        /// </summary>
        public void CreateCSV(string path_csv)
        {
            ResetValues();
            double pastAngle = 0, pastVelocity = 0, mainAngle = 0;
            double[] frameAngles = new double[AngleNames.Length];
            TimeSpan? pastTime = null;
            // Generic_AnalyzeBody sets it from the first frame of the range before it hands on a frame.
            TimeSpan startTime = TimeSpan.Zero;
            try
            {
                using (CsvFileWriter writer = new CsvFileWriter(path_csv))
                {
                    CsvRow row = new CsvRow { "Frame" };
                    if (WritesTime) row.Add("Time(s)");
                    row.AddRange(AngleNames);
                    row.Add("AngularVelocity(rad/s)");
                    row.Add("AngularAcceleration(rad/s2)");
                    writer.WriteRow(row);
                    // Calculate keeps the window's values for the score files; each row takes the
                    // frame's own, since the player hands the shown frame to the same window.
                    MeasureHelper.Generic_AnalyzeBody(typeScreen, (SpheresList sphereList, long numFrame) =>
                    {
                        Calculate(sphereList, numFrame, false);
                        if (!FrameTracked(sphereList)) return;
                        frameAngles = FrameAngles(sphereList);
                        mainAngle = MainAngle(sphereList, frameAngles);
                    }, out _, out _, out startTime, out _, false, (long numFrame, TimeSpan time) =>
                    {
                        double angle = MathHelper.DegreesToRadians(mainAngle), velocity = 0, acceleration = 0;
                        if (pastTime != null)
                        {
                            double seconds = (time - pastTime.Value).TotalSeconds;
                            velocity = (angle - pastAngle) / seconds;
                            acceleration = (velocity - pastVelocity) / seconds;
                        }
                        if (velocity >= 1 && moveStart == null)
                        {
                            moveStart = time;
                            moveStartAngle = angle;
                        }
                        else if (velocity >= 1)
                        {
                            moveEnd = time;
                            moveEndAngle = angle;
                        }
                        pastAngle = angle;
                        pastTime = time;
                        pastVelocity = velocity;
                        row = new CsvRow { numFrame.ToString() };
                        // Cut, not rounded, to three decimals, as the other Parkinson files write it.
                        if (WritesTime) row.Add((Math.Truncate((time - startTime).TotalSeconds * 1000) / 1000).ToString("F3"));
                        row.AddRange(frameAngles.Select(a => a.ToString("N2")));
                        row.Add(velocity.ToString("N2"));
                        row.Add(acceleration.ToString("N2"));
                        writer.WriteRow(row);
                    });
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            string folder = typeScreen == 1 ? WorkSapace_PlayerControl.FolderPath1 : WorkSapace_PlayerControl.FolderPath2;
            RecordMaxScore(folder);
            WriteScore(Path.Combine(folder, Title + "_angular_score.csv"));
        }

        /// <summary>Writes "title_score.csv" in the folder path.</summary>
        public override void RecordMaxScore(string path)
        {
            WriteScore(Path.Combine(path, Title + "_score.csv"));
        }

        /// <summary>Score rows before the angles'; the flexion windows give their flexion maximum, which the flexion result page reads.</summary>
        protected virtual IEnumerable<KeyValuePair<string, double>> MainScoreValues() { yield break; }

        /// <summary>
        /// AbduciónHombro's score layout, the movement being the first of its four parts (the others
        /// "-": the result pages read parts 1 and 2 of the first file named *score.csv): the current,
        /// maximum and minimum of each angle, then the mean angular velocity of the movement and that
        /// velocity over its time ("-" until CreateCSV has found the movement).
        /// </summary>
        void WriteScore(string file)
        {
            try
            {
                using (CsvFileWriter writer = new CsvFileWriter(file))
                {
                    Action<string, string> write = (name, value) => writer.WriteRow(new CsvRow { name, value, "-", "-", "-" });
                    writer.WriteRow(new CsvRow { "Record", "Part 1", "Part 2", "Part 3", "Part 4" });
                    foreach (KeyValuePair<string, double> value in MainScoreValues()) write(value.Key, value.Value.ToString("N2"));
                    for (int i = 0; i < angles.Length; i++)
                    {
                        write(AngleNames[i] + "_Current", angles[i].ToString("N2"));
                        write(AngleNames[i] + "_Max", angles_Max[i].ToString("N2"));
                        write(AngleNames[i] + "_Min", angles_Min[i].ToString("N2"));
                    }
                    double seconds = moveEnd == null ? 0 : (moveEnd.Value - moveStart.Value).TotalSeconds;
                    double velocity = (moveEndAngle - moveStartAngle) / seconds;
                    write("Angular_Velocity(rad/s)", moveEnd == null ? "-" : velocity.ToString("N2"));
                    write("Angular_Acceleration(rad/s2)", moveEnd == null ? "-" : (velocity / seconds).ToString("N2"));
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }
    }

    /// <summary>
    /// Shoulder flexion: the upper arm (shoulder to elbow) seen from the side against the
    /// downward vertical. target: 1 the plain test, 2 up to 90 degrees, 3 up to 180 degrees;
    /// TargetReached tells whether the maximum got there.
    /// </summary>
    public class FlexionHombro : ShoulderMeasure
    {
        protected byte target;
        public double FlexionAngle { get; protected set; }
        public double FlexionAngle_Max { get; protected set; }
        public bool TargetReached { get { return target == 2 ? FlexionAngle_Max >= 90 : target == 3 ? FlexionAngle_Max >= 180 : true; } }

        public FlexionHombro(string title, Side side, byte typeScreen, byte target, bool isAutoStop)
            : base(title, side, typeScreen)
        {
            this.target = target;
            if (typeScreen != 0)
                Analize();
        }

        protected override void Calculate(SpheresList sphereList, long numFrame, bool paint)
        {
            if (!FrameTracked(sphereList)) return;
            IsBodyTracked = true;
            FlexionAngle = MainAngle(sphereList, CalculateAngles(sphereList));
            if (FlexionAngle > FlexionAngle_Max)
            {
                FlexionAngle_Max = FlexionAngle;
                KeyFrame = numFrame;
            }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Values()
        {
            yield return new KeyValuePair<string, double>("Flexión hombro", FlexionAngle);
            yield return new KeyValuePair<string, double>("Flexión hombro (máx.)", FlexionAngle_Max);
            if (target == 2 || target == 3)
                yield return new KeyValuePair<string, double>("Objetivo " + (target == 2 ? "90" : "180") + " (1 = sí)", TargetReached ? 1 : 0);
        }

        protected override bool FrameTracked(SpheresList sphereList)
        {
            return Tracked(sphereList, side == Side.Right ? JointType.ElbowRight : JointType.ElbowLeft);
        }

        /// <summary>The flexion angle of the frame.</summary>
        protected override double MainAngle(SpheresList sphereList, double[] frameAngles)
        {
            JointType shoulder = side == Side.Right ? JointType.ShoulderRight : JointType.ShoulderLeft;
            JointType elbow = side == Side.Right ? JointType.ElbowRight : JointType.ElbowLeft;
            Vector3 arm = Position(sphereList, elbow) - Position(sphereList, shoulder);
            return Angle(new Vector3(0, arm.Y, arm.Z), new Vector3(0, -1, 0));
        }

        /// <summary>The Parkinson result page plots FlexionHombro's file against the time in column 1.</summary>
        protected override bool WritesTime { get { return true; } }

        protected override IEnumerable<KeyValuePair<string, double>> MainScoreValues()
        {
            yield return new KeyValuePair<string, double>("ShoulderFlexion_Max", FlexionAngle_Max);
        }

        protected override void ResetValues()
        {
            base.ResetValues();
            FlexionAngle = FlexionAngle_Max = 0;
        }
    }

    /// <summary>Fugl-Meyer shoulder flexion (1 plain, 2 to 90, 3 to 180 degrees).</summary>
    public class FlugMeyer_Flexión_Hombro : FlexionHombro
    {
        public FlugMeyer_Flexión_Hombro(string title, Side side, byte typeScreen, byte target)
            : base(title, side, typeScreen, target, false)
        {
        }

        /// <summary>The Fugl-Meyer result pages read the angles from column 1, after Frame.</summary>
        protected override bool WritesTime { get { return false; } }
    }

    /// <summary>
    /// Fugl-Meyer "telephone": the hand brought to the ear. Measures the hand to head distance
    /// (cm, smallest reached) and the elbow flexion.
    /// </summary>
    public class FlugMeyer_Teléfono : ShoulderMeasure
    {
        bool measured = false;
        public double HandToHead_cm { get; protected set; }
        public double HandToHead_cm_Min { get; protected set; }
        public double ElbowFlexion { get; protected set; }

        public FlugMeyer_Teléfono(string title, Side side, byte typeScreen)
            : base(title, side, typeScreen)
        {
            if (typeScreen != 0)
                Analize();
        }

        protected override void Calculate(SpheresList sphereList, long numFrame, bool paint)
        {
            JointType shoulder = side == Side.Right ? JointType.ShoulderRight : JointType.ShoulderLeft;
            JointType elbow = side == Side.Right ? JointType.ElbowRight : JointType.ElbowLeft;
            JointType hand = side == Side.Right ? JointType.HandRight : JointType.HandLeft;
            if (!FrameTracked(sphereList)) return;
            IsBodyTracked = true;
            HandToHead_cm = (Position(sphereList, hand) - Position(sphereList, JointType.Head)).Length * 10;
            Vector3 e = Position(sphereList, elbow);
            ElbowFlexion = 180 - Angle(Position(sphereList, shoulder) - e, Position(sphereList, hand) - e);
            CalculateAngles(sphereList);
            if (!measured || HandToHead_cm < HandToHead_cm_Min)
            {
                measured = true;
                HandToHead_cm_Min = HandToHead_cm;
                KeyFrame = numFrame;
            }
        }

        protected override bool FrameTracked(SpheresList sphereList)
        {
            return Tracked(sphereList, side == Side.Right ? JointType.HandRight : JointType.HandLeft, JointType.Head);
        }

        protected override IEnumerable<KeyValuePair<string, double>> Values()
        {
            yield return new KeyValuePair<string, double>("Mano - cabeza (cm)", HandToHead_cm);
            yield return new KeyValuePair<string, double>("Mano - cabeza mín. (cm)", HandToHead_cm_Min);
            yield return new KeyValuePair<string, double>("Flexión codo", ElbowFlexion);
        }

        protected override void ResetValues()
        {
            base.ResetValues();
            measured = false;
            HandToHead_cm = HandToHead_cm_Min = ElbowFlexion = 0;
        }
    }
}
