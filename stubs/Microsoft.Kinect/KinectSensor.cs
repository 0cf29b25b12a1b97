// Stand-in for the depth camera (Microsoft.Kinect's KinectSensor, its frame sources, readers and frames).
// The camera is a device: this sensor opens as one with no device attached (IsOpen after Open, never
// IsAvailable), its readers exist but no frame ever arrives and AcquireLatestFrame returns null.
using System;
using System.Collections.Generic;

#pragma warning disable CS0067 // the frame and availability events never fire: no device delivers frames

namespace Microsoft.Kinect
{
    public sealed class KinectSensor
    {
        static KinectSensor defaultSensor;

        public static KinectSensor GetDefault() => defaultSensor ?? (defaultSensor = new KinectSensor());

        KinectSensor()
        {
            CoordinateMapper = new CoordinateMapper();
            ColorFrameSource = new ColorFrameSource(this);
            DepthFrameSource = new DepthFrameSource(this);
            InfraredFrameSource = new InfraredFrameSource(this);
            BodyIndexFrameSource = new BodyIndexFrameSource(this);
            BodyFrameSource = new BodyFrameSource(this);
        }

        public bool IsOpen { get; private set; }
        public bool IsAvailable => false;
        public string UniqueKinectId => string.Empty;
        public CoordinateMapper CoordinateMapper { get; }
        public ColorFrameSource ColorFrameSource { get; }
        public DepthFrameSource DepthFrameSource { get; }
        public InfraredFrameSource InfraredFrameSource { get; }
        public BodyIndexFrameSource BodyIndexFrameSource { get; }
        public BodyFrameSource BodyFrameSource { get; }

        public event EventHandler<IsAvailableChangedEventArgs> IsAvailableChanged;

        public void Open() => IsOpen = true;
        public void Close() => IsOpen = false;

        public MultiSourceFrameReader OpenMultiSourceFrameReader(FrameSourceTypes enabledFrameSourceTypes) =>
            new MultiSourceFrameReader(enabledFrameSourceTypes);
    }

    public sealed class IsAvailableChangedEventArgs : EventArgs
    {
        internal IsAvailableChangedEventArgs(bool isAvailable) { IsAvailable = isAvailable; }
        public bool IsAvailable { get; }
    }

    public sealed class FrameDescription
    {
        internal FrameDescription(int width, int height, uint bytesPerPixel, float horizontalFieldOfView, float verticalFieldOfView)
        {
            Width = width;
            Height = height;
            BytesPerPixel = bytesPerPixel;
            HorizontalFieldOfView = horizontalFieldOfView;
            VerticalFieldOfView = verticalFieldOfView;
        }

        public int Width { get; }
        public int Height { get; }
        public uint BytesPerPixel { get; }
        public uint LengthInPixels => (uint)(Width * Height);
        public float HorizontalFieldOfView { get; }
        public float VerticalFieldOfView { get; }
    }

    public sealed class KinectBuffer : IDisposable
    {
        internal KinectBuffer() { }
        public IntPtr UnderlyingBuffer => IntPtr.Zero;
        public uint Size => 0;
        public void Dispose() { }
    }

    // ---- sources ----

    public sealed class ColorFrameSource
    {
        internal ColorFrameSource(KinectSensor sensor) { KinectSensor = sensor; }
        public KinectSensor KinectSensor { get; }
        public bool IsActive => false;
        // The raw colour image is YUY2, two bytes a pixel.
        public FrameDescription FrameDescription { get; } =
            new FrameDescription(CoordinateMapper.ColorWidth, CoordinateMapper.ColorHeight, 2, 84.1f, 53.8f);
        public FrameDescription CreateFrameDescription(ColorImageFormat format) =>
            new FrameDescription(CoordinateMapper.ColorWidth, CoordinateMapper.ColorHeight,
                format == ColorImageFormat.Yuy2 || format == ColorImageFormat.Yuv ? 2u : format == ColorImageFormat.Bayer ? 1u : 4u,
                84.1f, 53.8f);
        public ColorFrameReader OpenReader() => new ColorFrameReader();
    }

    public sealed class DepthFrameSource
    {
        internal DepthFrameSource(KinectSensor sensor) { KinectSensor = sensor; }
        public KinectSensor KinectSensor { get; }
        public bool IsActive => false;
        public FrameDescription FrameDescription { get; } =
            new FrameDescription(CoordinateMapper.DepthWidth, CoordinateMapper.DepthHeight, 2, 70.6f, 60f);
        public ushort DepthMinReliableDistance => 500;
        public ushort DepthMaxReliableDistance => 4500;
        public DepthFrameReader OpenReader() => new DepthFrameReader();
    }

    public sealed class InfraredFrameSource
    {
        internal InfraredFrameSource(KinectSensor sensor) { KinectSensor = sensor; }
        public KinectSensor KinectSensor { get; }
        public bool IsActive => false;
        public FrameDescription FrameDescription { get; } =
            new FrameDescription(CoordinateMapper.DepthWidth, CoordinateMapper.DepthHeight, 2, 70.6f, 60f);
        public InfraredFrameReader OpenReader() => new InfraredFrameReader();
    }

    public sealed class BodyIndexFrameSource
    {
        internal BodyIndexFrameSource(KinectSensor sensor) { KinectSensor = sensor; }
        public KinectSensor KinectSensor { get; }
        public bool IsActive => false;
        public FrameDescription FrameDescription { get; } =
            new FrameDescription(CoordinateMapper.DepthWidth, CoordinateMapper.DepthHeight, 1, 70.6f, 60f);
        public BodyIndexFrameReader OpenReader() => new BodyIndexFrameReader();
    }

    public sealed class BodyFrameSource
    {
        internal BodyFrameSource(KinectSensor sensor) { KinectSensor = sensor; }
        public KinectSensor KinectSensor { get; }
        public bool IsActive => false;
        public int BodyCount => 6;
        public BodyFrameReader OpenReader() => new BodyFrameReader();
    }

    // ---- readers: they exist, nothing arrives ----

    public abstract class FrameReaderBase : IDisposable
    {
        internal FrameReaderBase() { }
        public bool IsPaused { get; set; }
        public void Dispose() { }
    }

    public sealed class ColorFrameReader : FrameReaderBase
    {
        public event EventHandler<ColorFrameArrivedEventArgs> FrameArrived;
        public ColorFrame AcquireLatestFrame() => null;
    }

    public sealed class DepthFrameReader : FrameReaderBase
    {
        public event EventHandler<DepthFrameArrivedEventArgs> FrameArrived;
        public DepthFrame AcquireLatestFrame() => null;
    }

    public sealed class InfraredFrameReader : FrameReaderBase
    {
        public event EventHandler<InfraredFrameArrivedEventArgs> FrameArrived;
        public InfraredFrame AcquireLatestFrame() => null;
    }

    public sealed class BodyIndexFrameReader : FrameReaderBase
    {
        public event EventHandler<BodyIndexFrameArrivedEventArgs> FrameArrived;
        public BodyIndexFrame AcquireLatestFrame() => null;
    }

    public sealed class BodyFrameReader : FrameReaderBase
    {
        public event EventHandler<BodyFrameArrivedEventArgs> FrameArrived;
        public BodyFrame AcquireLatestFrame() => null;
    }

    public sealed class MultiSourceFrameReader : FrameReaderBase
    {
        internal MultiSourceFrameReader(FrameSourceTypes types) { FrameSourceTypes = types; }
        public FrameSourceTypes FrameSourceTypes { get; }
        public event EventHandler<MultiSourceFrameArrivedEventArgs> MultiSourceFrameArrived;
        public MultiSourceFrame AcquireLatestFrame() => null;
    }

    // ---- event arguments and frame references (a reference to a frame that never came acquires null) ----

    public sealed class ColorFrameReference { internal ColorFrameReference() { } public TimeSpan RelativeTime => TimeSpan.Zero; public ColorFrame AcquireFrame() => null; }
    public sealed class DepthFrameReference { internal DepthFrameReference() { } public TimeSpan RelativeTime => TimeSpan.Zero; public DepthFrame AcquireFrame() => null; }
    public sealed class InfraredFrameReference { internal InfraredFrameReference() { } public TimeSpan RelativeTime => TimeSpan.Zero; public InfraredFrame AcquireFrame() => null; }
    public sealed class BodyIndexFrameReference { internal BodyIndexFrameReference() { } public TimeSpan RelativeTime => TimeSpan.Zero; public BodyIndexFrame AcquireFrame() => null; }
    public sealed class BodyFrameReference { internal BodyFrameReference() { } public TimeSpan RelativeTime => TimeSpan.Zero; public BodyFrame AcquireFrame() => null; }
    public sealed class MultiSourceFrameReference { internal MultiSourceFrameReference() { } public MultiSourceFrame AcquireFrame() => null; }

    public sealed class ColorFrameArrivedEventArgs : EventArgs { internal ColorFrameArrivedEventArgs() { } public ColorFrameReference FrameReference { get; } = new ColorFrameReference(); }
    public sealed class DepthFrameArrivedEventArgs : EventArgs { internal DepthFrameArrivedEventArgs() { } public DepthFrameReference FrameReference { get; } = new DepthFrameReference(); }
    public sealed class InfraredFrameArrivedEventArgs : EventArgs { internal InfraredFrameArrivedEventArgs() { } public InfraredFrameReference FrameReference { get; } = new InfraredFrameReference(); }
    public sealed class BodyIndexFrameArrivedEventArgs : EventArgs { internal BodyIndexFrameArrivedEventArgs() { } public BodyIndexFrameReference FrameReference { get; } = new BodyIndexFrameReference(); }
    public sealed class BodyFrameArrivedEventArgs : EventArgs { internal BodyFrameArrivedEventArgs() { } public BodyFrameReference FrameReference { get; } = new BodyFrameReference(); }
    public sealed class MultiSourceFrameArrivedEventArgs : EventArgs { internal MultiSourceFrameArrivedEventArgs() { } public MultiSourceFrameReference FrameReference { get; } = new MultiSourceFrameReference(); }

    public sealed class MultiSourceFrame
    {
        internal MultiSourceFrame() { }
        public ColorFrameReference ColorFrameReference { get; } = new ColorFrameReference();
        public DepthFrameReference DepthFrameReference { get; } = new DepthFrameReference();
        public InfraredFrameReference InfraredFrameReference { get; } = new InfraredFrameReference();
        public BodyIndexFrameReference BodyIndexFrameReference { get; } = new BodyIndexFrameReference();
        public BodyFrameReference BodyFrameReference { get; } = new BodyFrameReference();
    }

    // ---- frames: no device makes one; they hold the data a frame carries ----

    public abstract class ImageFrameBase<T> : IDisposable
    {
        internal readonly T[] data;
        internal ImageFrameBase(FrameDescription description, T[] data) { FrameDescription = description; this.data = data; }
        public FrameDescription FrameDescription { get; }
        public TimeSpan RelativeTime { get; internal set; }
        public void CopyFrameDataToArray(T[] frameData) => Array.Copy(data, frameData, Math.Min(data.Length, frameData.Length));
        public KinectBuffer LockImageBuffer() => new KinectBuffer();
        public void Dispose() { }
    }

    public sealed class DepthFrame : ImageFrameBase<ushort>
    {
        internal DepthFrame(FrameDescription d, ushort[] data) : base(d, data) { }
        public ushort DepthMinReliableDistance => 500;
        public ushort DepthMaxReliableDistance => 4500;
    }

    public sealed class InfraredFrame : ImageFrameBase<ushort>
    {
        internal InfraredFrame(FrameDescription d, ushort[] data) : base(d, data) { }
    }

    public sealed class BodyIndexFrame : ImageFrameBase<byte>
    {
        internal BodyIndexFrame(FrameDescription d, byte[] data) : base(d, data) { }
    }

    public sealed class ColorFrame : IDisposable
    {
        readonly byte[] bgra;
        internal ColorFrame(FrameDescription description, byte[] bgra) { FrameDescription = description; this.bgra = bgra; }
        public FrameDescription FrameDescription { get; }
        public TimeSpan RelativeTime { get; internal set; }
        public ColorImageFormat RawColorImageFormat => ColorImageFormat.Bgra;
        public FrameDescription CreateFrameDescription(ColorImageFormat format) => FrameDescription;
        public void CopyRawFrameDataToArray(byte[] frameData) => Array.Copy(bgra, frameData, Math.Min(bgra.Length, frameData.Length));
        public void CopyConvertedFrameDataToArray(byte[] frameData, ColorImageFormat colorFormat) => CopyRawFrameDataToArray(frameData);
        public KinectBuffer LockRawImageBuffer() => new KinectBuffer();
        public void Dispose() { }
    }

    public sealed class BodyFrame : IDisposable
    {
        readonly IList<Body> bodies;
        internal BodyFrame(IList<Body> bodies) { this.bodies = bodies; }
        public int BodyCount => 6;
        public Vector4 FloorClipPlane { get; internal set; }
        public TimeSpan RelativeTime { get; internal set; }
        public void GetAndRefreshBodyData(IList<Body> bodyData)
        {
            for (int i = 0; i < bodyData.Count; i++)
                bodyData[i] = i < bodies.Count ? bodies[i] : (bodyData[i] ?? new Body());
        }
        public void Dispose() { }
    }

    public sealed class Body
    {
        public const int JointCount = 25;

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

        public IReadOnlyDictionary<JointType, Joint> Joints { get; }
        public IReadOnlyDictionary<JointType, JointOrientation> JointOrientations { get; }
        public bool IsTracked { get; internal set; }
        public ulong TrackingId { get; internal set; }
        public HandState HandLeftState { get; internal set; }
        public HandState HandRightState { get; internal set; }
        public TrackingConfidence HandLeftConfidence { get; internal set; }
        public TrackingConfidence HandRightConfidence { get; internal set; }
        public FrameEdges ClippedEdges { get; internal set; }
        public PointF Lean { get; internal set; }
        public TrackingState LeanTrackingState { get; internal set; }
        public bool IsRestricted { get; internal set; }
    }
}
