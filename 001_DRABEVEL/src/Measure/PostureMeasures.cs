using System;
using System.Collections.Generic;
using Microsoft.Kinect;
using OpenTK;

namespace DRABEVEL.Measure.運動機能計測
{
    /// <summary>
    /// Standing posture: the trunk (spine base to spine shoulder) against the vertical.
    /// FrontAngle is the tilt seen from the front (positive to the right), SideAngle the tilt seen
    /// from the side (positive forward, towards the camera). Both hold the last frame painted;
    /// playback selects the frame with the largest sideways tilt.
    /// </summary>
    public class 立位姿勢 : MeasureWindow
    {
        public double FrontAngle { get; protected set; }
        public double SideAngle { get; protected set; }
        double frontAngle_AbsMax;

        public 立位姿勢(byte typeScreen) : this("立位姿勢", typeScreen) { }

        protected 立位姿勢(string title, byte typeScreen) : base(title, typeScreen)
        {
            // ADL運動機能計測_立位 and _座位 derive from these windows and analyse the take with their own Analyze().
            if (typeScreen != 0 && !(this is ADL運動機能計測_立位 || this is ADL運動機能計測_座位))
                Analize();
        }

        protected override void Calculate(SpheresList sphereList, long numFrame, bool paint)
        {
            if (!Tracked(sphereList, JointType.SpineBase, JointType.SpineShoulder)) return;
            IsBodyTracked = true;
            Vector3 trunk = Position(sphereList, JointType.SpineShoulder) - Position(sphereList, JointType.SpineBase);
            FrontAngle = Math.Sign(trunk.X) * Angle(new Vector3(trunk.X, trunk.Y, 0), Vector3.UnitY);
            SideAngle = Math.Sign(-trunk.Z) * Angle(new Vector3(0, trunk.Y, trunk.Z), Vector3.UnitY);
            if (Math.Abs(FrontAngle) > frontAngle_AbsMax)
            {
                frontAngle_AbsMax = Math.Abs(FrontAngle);
                KeyFrame = numFrame;
            }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Values()
        {
            yield return new KeyValuePair<string, double>("体幹の左右傾斜", FrontAngle);
            yield return new KeyValuePair<string, double>("体幹の前後傾斜", SideAngle);
        }

        protected override void ResetValues()
        {
            FrontAngle = SideAngle = frontAngle_AbsMax = 0;
        }
    }

    /// <summary>Wheelchair sitting posture: the same trunk tilts, measured seated.</summary>
    public class 車いす座位姿勢 : 立位姿勢
    {
        public 車いす座位姿勢(byte typeScreen) : base("車いす座位姿勢", typeScreen) { }
    }
}
