/*
 * Each class turns the body joints tracked in one frame into one measure for the left or right
 * side: a hip, knee, shoulder or ankle angle, or the thumb to hand-tip spread. Calculate is called
 * with a frame's spheres and number. It returns early unless the needed joints are tracked. It
 * updates the current value and a running extreme, and moves KeyFrame to the frame where that
 * extreme was first reached. Values yields labelled pairs of the current value and its extremes,
 * and ResetValues puts them back to their start state.
 */
using System.Collections.Generic;
using Microsoft.Kinect;
using OpenTK;

namespace DRABEVEL.Measure.運動機能計測
{
    /// <summary>
    /// Hip flexion: the thigh (hip to knee) seen from the side, against the downward vertical.
    /// </summary>
    public class 股関節 : MeasureWindow
    {
        /// <summary>
        /// Chooses the left or right joints in Calculate; every class reads it there.
        /// </summary>
        protected Side side;
        public double LegFlexionAngle { get; protected set; }
        public double LegFlexionAngle_Max { get; protected set; }
        /// <summary>
        /// Stays -1 until a frame raises the maximum above its starting 0, and ResetValues puts it
        /// back to -1.
        /// </summary>
        public long LegFlexionAngle_Max_Frame { get; protected set; } = -1;

        public 股関節(byte typeScreen, Side side)
            : base(side == Side.Right ? "股関節　右" : "股関節　左", typeScreen)
        {
            // Assigned before Analize runs, because Calculate reads side to pick its joints.
            this.side = side;
            if (typeScreen != 0)
                Analize();
        }

        protected override void Calculate(SpheresList sphereList, long numFrame, bool paint)
        {
            JointType hip = side == Side.Right ? JointType.HipRight : JointType.HipLeft;
            JointType knee = side == Side.Right ? JointType.KneeRight : JointType.KneeLeft;
            // Only the knee's tracking is checked here. An untracked frame keeps the previous
            // values and does not touch IsBodyTracked.
            if (!Tracked(sphereList, knee)) return;
            IsBodyTracked = true;
            Vector3 thigh = Position(sphereList, knee) - Position(sphereList, hip);
            // Dropping X keeps only the forward and backward swing, so sideways movement does not
            // count. For example, a thigh of (0.3, -0.4, 0) becomes (0, -0.4, 0), which points
            // straight down and gives an angle of 0.
            LegFlexionAngle = Angle(new Vector3(0, thigh.Y, thigh.Z), new Vector3(0, -1, 0));
            // The maximum starts at 0 and the test is strict, so a tie keeps the earlier frame as
            // KeyFrame.
            if (LegFlexionAngle > LegFlexionAngle_Max)
            {
                LegFlexionAngle_Max = LegFlexionAngle;
                LegFlexionAngle_Max_Frame = numFrame;
                KeyFrame = numFrame;
            }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Values()
        {
            yield return new KeyValuePair<string, double>("股関節屈曲", LegFlexionAngle);
            yield return new KeyValuePair<string, double>("股関節屈曲（最大）", LegFlexionAngle_Max);
        }

        protected override void ResetValues()
        {
            LegFlexionAngle = LegFlexionAngle_Max = 0;
            LegFlexionAngle_Max_Frame = -1;
        }
    }

    /// <summary>
    /// Knee: the flexion (180 minus the hip-knee-ankle angle); KneeExtensionAngle_Min is the
    /// straightest the knee got.
    /// </summary>
    public class 膝関節 : MeasureWindow
    {
        protected Side side;
        /// <summary>
        /// Needed because KneeExtensionAngle_Min starts at 0, which a smaller flexion would almost
        /// never beat. The first tracked frame seeds the minimum instead.
        /// </summary>
        bool measured = false;
        public double KneeFlexionAngle { get; protected set; }
        public double KneeExtensionAngle_Min { get; protected set; }

        public 膝関節(byte typeScreen, Side side)
            : base(side == Side.Right ? "膝関節　右" : "膝関節　左", typeScreen)
        {
            this.side = side;
            if (typeScreen != 0)
                Analize();
        }

        protected override void Calculate(SpheresList sphereList, long numFrame, bool paint)
        {
            JointType hip = side == Side.Right ? JointType.HipRight : JointType.HipLeft;
            JointType knee = side == Side.Right ? JointType.KneeRight : JointType.KneeLeft;
            JointType ankle = side == Side.Right ? JointType.AnkleRight : JointType.AnkleLeft;
            if (!Tracked(sphereList, knee, ankle)) return;
            IsBodyTracked = true;
            Vector3 k = Position(sphereList, knee);
            // Both vectors start at the knee, so a straight leg has them opposite. That gives an
            // angle of 180 and a flexion of 0, while a right-angle bend gives 90.
            KneeFlexionAngle = 180 - Angle(Position(sphereList, hip) - k, Position(sphereList, ankle) - k);
            // The first tracked frame since a reset always sets the minimum. After that, only a
            // straighter knee replaces it and moves KeyFrame.
            if (!measured || KneeFlexionAngle < KneeExtensionAngle_Min)
            {
                measured = true;
                KneeExtensionAngle_Min = KneeFlexionAngle;
                KeyFrame = numFrame;
            }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Values()
        {
            yield return new KeyValuePair<string, double>("膝関節屈曲", KneeFlexionAngle);
            yield return new KeyValuePair<string, double>("膝関節伸展（最小屈曲）", KneeExtensionAngle_Min);
        }

        protected override void ResetValues()
        {
            // Clearing the flag makes the next tracked frame seed the minimum again.
            measured = false;
            KneeFlexionAngle = KneeExtensionAngle_Min = 0;
        }
    }

    /// <summary>
    /// Upper limb: shoulder flexion, the upper arm (shoulder to elbow) seen from the side against
    /// the downward vertical.
    /// </summary>
    public class 上肢 : MeasureWindow
    {
        protected Side side;
        public double ArmFlexionAngle { get; protected set; }
        public double ArmFlexionAngle_Max { get; protected set; }

        public 上肢(byte typeScreen, Side side)
            : base(side == Side.Right ? "上肢　右" : "上肢　左", typeScreen)
        {
            this.side = side;
            if (typeScreen != 0)
                Analize();
        }

        protected override void Calculate(SpheresList sphereList, long numFrame, bool paint)
        {
            JointType shoulder = side == Side.Right ? JointType.ShoulderRight : JointType.ShoulderLeft;
            JointType elbow = side == Side.Right ? JointType.ElbowRight : JointType.ElbowLeft;
            // Only the elbow's tracking is checked here. An untracked frame keeps the previous
            // values.
            if (!Tracked(sphereList, elbow)) return;
            IsBodyTracked = true;
            Vector3 arm = Position(sphereList, elbow) - Position(sphereList, shoulder);
            // Uses the same side-view projection as the hip. An upper arm hanging straight down
            // gives 0, and the angle grows as the arm swings forward or back.
            ArmFlexionAngle = Angle(new Vector3(0, arm.Y, arm.Z), new Vector3(0, -1, 0));
            // ArmFlexionAngle_Max starts at 0, and KeyFrame moves only when a strictly larger
            // angle is seen.
            if (ArmFlexionAngle > ArmFlexionAngle_Max)
            {
                ArmFlexionAngle_Max = ArmFlexionAngle;
                KeyFrame = numFrame;
            }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Values()
        {
            yield return new KeyValuePair<string, double>("肩関節屈曲", ArmFlexionAngle);
            yield return new KeyValuePair<string, double>("肩関節屈曲（最大）", ArmFlexionAngle_Max);
        }

        protected override void ResetValues()
        {
            ArmFlexionAngle = ArmFlexionAngle_Max = 0;
        }
    }

    /// <summary>
    /// Fingers: how far the hand opens, the distance between thumb and hand tip (cm).
    /// </summary>
    public class 手指 : MeasureWindow
    {
        protected Side side;
        public double HandOpen_cm { get; protected set; }
        public double HandOpen_cm_Max { get; protected set; }

        public 手指(byte typeScreen, Side side)
            : base(side == Side.Right ? "手指　右" : "手指　左", typeScreen)
        {
            this.side = side;
            if (typeScreen != 0)
                Analize();
        }

        protected override void Calculate(SpheresList sphereList, long numFrame, bool paint)
        {
            JointType thumb = side == Side.Right ? JointType.ThumbRight : JointType.ThumbLeft;
            JointType tip = side == Side.Right ? JointType.HandTipRight : JointType.HandTipLeft;
            if (!Tracked(sphereList, thumb, tip)) return;
            IsBodyTracked = true;
            // Gives the straight-line gap between thumb and hand tip times 10, the value reported
            // as cm. A gap of 0.8 in position units gives 8.
            HandOpen_cm = (Position(sphereList, tip) - Position(sphereList, thumb)).Length * 10;
            // The maximum starts at 0, so only a strictly wider opening replaces it and moves
            // KeyFrame.
            if (HandOpen_cm > HandOpen_cm_Max)
            {
                HandOpen_cm_Max = HandOpen_cm;
                KeyFrame = numFrame;
            }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Values()
        {
            yield return new KeyValuePair<string, double>("手指の開き (cm)", HandOpen_cm);
            yield return new KeyValuePair<string, double>("手指の開き（最大） (cm)", HandOpen_cm_Max);
        }

        protected override void ResetValues()
        {
            HandOpen_cm = HandOpen_cm_Max = 0;
        }
    }

    /// <summary>
    /// Ankle: dorsiflexion, 90 minus the angle between shank (ankle to knee) and foot (ankle to
    /// foot); negative values are plantar flexion.
    /// </summary>
    public class 足関節 : MeasureWindow
    {
        protected Side side;
        public double AnkleAngle { get; protected set; }
        public double Dorsiflexion_Max { get; protected set; }
        public double PlantarFlexion_Max { get; protected set; }

        public 足関節(byte typeScreen, Side side)
            : base(side == Side.Right ? "足関節　右" : "足関節　左", typeScreen)
        {
            this.side = side;
            if (typeScreen != 0)
                Analize();
        }

        protected override void Calculate(SpheresList sphereList, long numFrame, bool paint)
        {
            JointType knee = side == Side.Right ? JointType.KneeRight : JointType.KneeLeft;
            JointType ankle = side == Side.Right ? JointType.AnkleRight : JointType.AnkleLeft;
            JointType foot = side == Side.Right ? JointType.FootRight : JointType.FootLeft;
            // The knee is read below, but only the ankle's and foot's tracking is checked.
            if (!Tracked(sphereList, ankle, foot)) return;
            IsBodyTracked = true;
            Vector3 a = Position(sphereList, ankle);
            // A shank and foot at a right angle give 0. An angle of 80 between them gives +10
            // (dorsiflexion), and an angle of 100 gives -10, which counts as 10 of plantar
            // flexion.
            AnkleAngle = 90 - Angle(Position(sphereList, knee) - a, Position(sphereList, foot) - a);
            // Only a new dorsiflexion maximum moves KeyFrame; a new plantar-flexion maximum does
            // not.
            if (AnkleAngle > Dorsiflexion_Max)
            {
                Dorsiflexion_Max = AnkleAngle;
                KeyFrame = numFrame;
            }
            // The negated angle is kept as a positive size. Both maxima start at 0, so only the
            // side the ankle actually reaches grows.
            if (-AnkleAngle > PlantarFlexion_Max)
                PlantarFlexion_Max = -AnkleAngle;
        }

        protected override IEnumerable<KeyValuePair<string, double>> Values()
        {
            // The current value keeps its sign here, with negatives meaning plantar flexion. The
            // two maxima are both positive sizes.
            yield return new KeyValuePair<string, double>("足関節背屈", AnkleAngle);
            yield return new KeyValuePair<string, double>("背屈（最大）", Dorsiflexion_Max);
            yield return new KeyValuePair<string, double>("底屈（最大）", PlantarFlexion_Max);
        }

        protected override void ResetValues()
        {
            // All three values start again at 0. That makes the next tracked frame with a positive
            // dorsiflexion or plantar flexion a new maximum.
            AnkleAngle = Dorsiflexion_Max = PlantarFlexion_Max = 0;
        }
    }
}
