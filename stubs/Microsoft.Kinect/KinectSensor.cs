// Stand-in for the depth camera (Microsoft.Kinect's KinectSensor, its multi-source reader and frames).
// The camera is a device: this sensor opens as one with no device attached (IsOpen after Open, never
// IsAvailable); its reader exists but no frame ever arrives, and AcquireLatestFrame returns null.
using System;
using System.Collections.Generic;

#pragma warning disable CS0067 // the frame event never fires: no device delivers frames

namespace Microsoft.Kinect
{
    public sealed class KinectSensor
    {
        static KinectSensor defaultSensor;

        public static KinectSensor GetDefault() => defaultSensor ?? (defaultSensor = new KinectSensor());

        KinectSensor() { }

        public bool IsOpen { get; private set; }
        public bool IsAvailable => false;
        public string UniqueKinectId => string.Empty;
        public CoordinateMapper CoordinateMapper { get; } = new CoordinateMapper();
        public ColorFrameSource ColorFrameSource { get; } = new ColorFrameSource();

        public void Open() => IsOpen = true;
        public void Close() => IsOpen = false;

        public MultiSourceFrameReader OpenMultiSourceFrameReader(FrameSourceTypes enabledFrameSourceTypes) =>
            new MultiSourceFrameReader();
    }

    public sealed class FrameDescription
    {
        internal FrameDescription(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
    }

    public sealed class ColorFrameSource
    {
        internal ColorFrameSource() { }
        public FrameDescription FrameDescription { get; } = new FrameDescription(CoordinateMapper.ColorWidth, CoordinateMapper.ColorHeight);
    }

    public sealed class MultiSourceFrameReader : IDisposable
    {
        internal MultiSourceFrameReader() { }
        public bool IsPaused { get; set; }
        public event EventHandler<MultiSourceFrameArrivedEventArgs> MultiSourceFrameArrived;
        public MultiSourceFrame AcquireLatestFrame() => null;
        public void Dispose() { }
    }

    public sealed class MultiSourceFrameArrivedEventArgs : EventArgs
    {
        internal MultiSourceFrameArrivedEventArgs(MultiSourceFrame frame) { FrameReference = new MultiSourceFrameReference(frame); }
        public MultiSourceFrameReference FrameReference { get; }
    }

    // A reference hands out its frame once; a frame that is gone acquires null.
    public sealed class MultiSourceFrameReference
    {
        MultiSourceFrame frame;
        internal MultiSourceFrameReference(MultiSourceFrame frame) { this.frame = frame; }
        public MultiSourceFrame AcquireFrame() { var f = frame; frame = null; return f; }
    }

    public sealed class MultiSourceFrame
    {
        internal MultiSourceFrame(ColorFrame color, DepthFrame depth, InfraredFrame infrared, BodyFrame body)
        {
            ColorFrameReference = new ColorFrameReference(color);
            DepthFrameReference = new DepthFrameReference(depth);
            InfraredFrameReference = new InfraredFrameReference(infrared);
            BodyFrameReference = new BodyFrameReference(body);
        }
        public ColorFrameReference ColorFrameReference { get; }
        public DepthFrameReference DepthFrameReference { get; }
        public InfraredFrameReference InfraredFrameReference { get; }
        public BodyFrameReference BodyFrameReference { get; }
    }

    public sealed class ColorFrameReference
    {
        ColorFrame frame;
        internal ColorFrameReference(ColorFrame frame) { this.frame = frame; }
        public ColorFrame AcquireFrame() { var f = frame; frame = null; return f; }
    }

    public sealed class DepthFrameReference
    {
        DepthFrame frame;
        internal DepthFrameReference(DepthFrame frame) { this.frame = frame; }
        public DepthFrame AcquireFrame() { var f = frame; frame = null; return f; }
    }

    public sealed class InfraredFrameReference
    {
        InfraredFrame frame;
        internal InfraredFrameReference(InfraredFrame frame) { this.frame = frame; }
        public InfraredFrame AcquireFrame() { var f = frame; frame = null; return f; }
    }

    public sealed class BodyFrameReference
    {
        BodyFrame frame;
        internal BodyFrameReference(BodyFrame frame) { this.frame = frame; }
        public BodyFrame AcquireFrame() { var f = frame; frame = null; return f; }
    }

    // ---- frames: no device makes one; each holds the data a frame carries ----

    public sealed class ColorFrame : IDisposable
    {
        readonly byte[] bgra;
        internal ColorFrame(byte[] bgra) { this.bgra = bgra; }
        public FrameDescription FrameDescription { get; } = new FrameDescription(CoordinateMapper.ColorWidth, CoordinateMapper.ColorHeight);
        // The frame holds BGRA pixels, the only format the program asks for.
        public void CopyConvertedFrameDataToArray(byte[] frameData, ColorImageFormat colorFormat) =>
            Array.Copy(bgra, frameData, Math.Min(bgra.Length, frameData.Length));
        public void Dispose() { }
    }

    public sealed class DepthFrame : IDisposable
    {
        readonly ushort[] millimetres;
        internal DepthFrame(ushort[] millimetres) { this.millimetres = millimetres; }
        public FrameDescription FrameDescription { get; } = new FrameDescription(CoordinateMapper.DepthWidth, CoordinateMapper.DepthHeight);
        public ushort DepthMinReliableDistance => 500;
        public ushort DepthMaxReliableDistance => 4500;
        public void CopyFrameDataToArray(ushort[] frameData) =>
            Array.Copy(millimetres, frameData, Math.Min(millimetres.Length, frameData.Length));
        public void Dispose() { }
    }

    public sealed class InfraredFrame : IDisposable
    {
        readonly ushort[] intensity;
        internal InfraredFrame(ushort[] intensity) { this.intensity = intensity; }
        public FrameDescription FrameDescription { get; } = new FrameDescription(CoordinateMapper.DepthWidth, CoordinateMapper.DepthHeight);
        public void CopyFrameDataToArray(ushort[] frameData) =>
            Array.Copy(intensity, frameData, Math.Min(intensity.Length, frameData.Length));
        public void Dispose() { }
    }

    public sealed class BodyFrame : IDisposable
    {
        readonly IList<Body> bodies;
        internal BodyFrame(IList<Body> bodies, Vector4 floorClipPlane, TimeSpan relativeTime)
        {
            this.bodies = bodies;
            FloorClipPlane = floorClipPlane;
            RelativeTime = relativeTime;
        }
        public int BodyCount => 6;
        public Vector4 FloorClipPlane { get; }
        public TimeSpan RelativeTime { get; }
        public void GetAndRefreshBodyData(IList<Body> bodyData)
        {
            for (int i = 0; i < bodyData.Count; i++)
                bodyData[i] = i < bodies.Count ? bodies[i] : (bodyData[i] ?? new Body());
        }
        public void Dispose() { }
    }

    public sealed class Body
    {
        internal Body()
        {
            var joints = new Dictionary<JointType, Joint>();
            var orientations = new Dictionary<JointType, JointOrientation>();
            for (var t = JointType.SpineBase; t <= JointType.ThumbRight; t++)
            {
                joints[t] = new Joint { JointType = t };
                orientations[t] = new JointOrientation { JointType = t };
            }
            Joints = joints;
            JointOrientations = orientations;
        }

        public bool IsTracked { get; internal set; }
        public FrameEdges ClippedEdges { get; internal set; }
        public HandState HandLeftState { get; internal set; }
        public HandState HandRightState { get; internal set; }
        public IReadOnlyDictionary<JointType, Joint> Joints { get; }
        public IReadOnlyDictionary<JointType, JointOrientation> JointOrientations { get; }
    }
}
