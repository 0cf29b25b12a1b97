// Stand-in for the depth camera SDK's (Microsoft.Kinect) value types and enums: the body model's joints,
// tracking and hand states and the camera/depth/colour space points, with the SDK's names and values.
using System;

namespace Microsoft.Kinect
{
    public enum JointType
    {
        SpineBase = 0,
        SpineMid = 1,
        Neck = 2,
        Head = 3,
        ShoulderLeft = 4,
        ElbowLeft = 5,
        WristLeft = 6,
        HandLeft = 7,
        ShoulderRight = 8,
        ElbowRight = 9,
        WristRight = 10,
        HandRight = 11,
        HipLeft = 12,
        KneeLeft = 13,
        AnkleLeft = 14,
        FootLeft = 15,
        HipRight = 16,
        KneeRight = 17,
        AnkleRight = 18,
        FootRight = 19,
        SpineShoulder = 20,
        HandTipLeft = 21,
        ThumbLeft = 22,
        HandTipRight = 23,
        ThumbRight = 24,
    }

    public enum TrackingState
    {
        NotTracked = 0,
        Inferred = 1,
        Tracked = 2,
    }

    public enum HandState
    {
        Unknown = 0,
        NotTracked = 1,
        Open = 2,
        Closed = 3,
        Lasso = 4,
    }

    [Flags]
    public enum FrameEdges
    {
        None = 0,
        Right = 1,
        Left = 2,
        Top = 4,
        Bottom = 8,
    }

    public enum ColorImageFormat
    {
        None = 0,
        Rgba = 1,
        Yuv = 2,
        Bgra = 3,
        Bayer = 4,
        Yuy2 = 5,
    }

    [Flags]
    public enum FrameSourceTypes : uint
    {
        None = 0,
        Color = 1,
        Infrared = 2,
        LongExposureInfrared = 4,
        Depth = 8,
        BodyIndex = 16,
        Body = 32,
        Audio = 64,
    }

    [Serializable]
    public struct CameraSpacePoint
    {
        public float X;
        public float Y;
        public float Z;
    }

    [Serializable]
    public struct DepthSpacePoint
    {
        public float X;
        public float Y;
    }

    [Serializable]
    public struct ColorSpacePoint
    {
        public float X;
        public float Y;
    }

    [Serializable]
    public struct PointF
    {
        public float X;
        public float Y;
    }

    [Serializable]
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;
    }

    [Serializable]
    public struct Joint
    {
        public JointType JointType;
        public CameraSpacePoint Position;
        public TrackingState TrackingState;
    }

    [Serializable]
    public struct JointOrientation
    {
        public JointType JointType;
        public Vector4 Orientation;
    }
}
