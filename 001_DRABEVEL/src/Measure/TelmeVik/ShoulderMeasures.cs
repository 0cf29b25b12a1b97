using System.Collections.Generic;
using Microsoft.Kinect;
using OpenTK;

namespace DRABEVEL.Measure.TelmeVik
{
    /// <summary>
    /// Shoulder flexion: the upper arm (shoulder to elbow) seen from the side against the
    /// downward vertical. target: 1 the plain test, 2 up to 90 degrees, 3 up to 180 degrees;
    /// TargetReached tells whether the maximum got there.
    /// </summary>
    public class FlexionHombro : MeasureWindow
    {
        protected Side side;
        protected byte target;
        public double FlexionAngle { get; protected set; }
        public double FlexionAngle_Max { get; protected set; }
        public bool TargetReached { get { return target == 2 ? FlexionAngle_Max >= 90 : target == 3 ? FlexionAngle_Max >= 180 : true; } }

        public FlexionHombro(string title, Side side, byte typeScreen, byte target, bool isAutoStop)
            : base(title, typeScreen)
        {
            this.side = side;
            this.target = target;
            if (typeScreen != 0)
                Analize();
        }

        protected override void Calculate(SpheresList sphereList, long numFrame, bool paint)
        {
            JointType shoulder = side == Side.Right ? JointType.ShoulderRight : JointType.ShoulderLeft;
            JointType elbow = side == Side.Right ? JointType.ElbowRight : JointType.ElbowLeft;
            if (!Tracked(sphereList, elbow)) return;
            IsBodyTracked = true;
            Vector3 arm = Position(sphereList, elbow) - Position(sphereList, shoulder);
            FlexionAngle = Angle(new Vector3(0, arm.Y, arm.Z), new Vector3(0, -1, 0));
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

        protected override void ResetValues()
        {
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
    }

    /// <summary>
    /// Fugl-Meyer "telephone": the hand brought to the ear. Measures the hand to head distance
    /// (cm, smallest reached) and the elbow flexion.
    /// </summary>
    public class FlugMeyer_Teléfono : MeasureWindow
    {
        protected Side side;
        bool measured = false;
        public double HandToHead_cm { get; protected set; }
        public double HandToHead_cm_Min { get; protected set; }
        public double ElbowFlexion { get; protected set; }

        public FlugMeyer_Teléfono(string title, Side side, byte typeScreen)
            : base(title, typeScreen)
        {
            this.side = side;
            if (typeScreen != 0)
                Analize();
        }

        protected override void Calculate(SpheresList sphereList, long numFrame, bool paint)
        {
            JointType shoulder = side == Side.Right ? JointType.ShoulderRight : JointType.ShoulderLeft;
            JointType elbow = side == Side.Right ? JointType.ElbowRight : JointType.ElbowLeft;
            JointType hand = side == Side.Right ? JointType.HandRight : JointType.HandLeft;
            if (!Tracked(sphereList, hand, JointType.Head)) return;
            IsBodyTracked = true;
            HandToHead_cm = (Position(sphereList, hand) - Position(sphereList, JointType.Head)).Length * 100;
            Vector3 e = Position(sphereList, elbow);
            ElbowFlexion = 180 - Angle(Position(sphereList, shoulder) - e, Position(sphereList, hand) - e);
            if (!measured || HandToHead_cm < HandToHead_cm_Min)
            {
                measured = true;
                HandToHead_cm_Min = HandToHead_cm;
                KeyFrame = numFrame;
            }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Values()
        {
            yield return new KeyValuePair<string, double>("Mano - cabeza (cm)", HandToHead_cm);
            yield return new KeyValuePair<string, double>("Mano - cabeza mín. (cm)", HandToHead_cm_Min);
            yield return new KeyValuePair<string, double>("Flexión codo", ElbowFlexion);
        }

        protected override void ResetValues()
        {
            measured = false;
            HandToHead_cm = HandToHead_cm_Min = ElbowFlexion = 0;
        }
    }
}
