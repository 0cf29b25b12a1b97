using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Kinect;

namespace DRABEVEL
{
    /// <summary>
    /// Owns the depth camera: the sensor, its multi-source reader, the colour frames it hands
    /// the QR reader and the frame events the work space and the calibration dialog subscribe
    /// to. While recording (or taking a snapshot) each frame is also handed to BodyFile.
    /// </summary>
    public class KinectDrive
    {
        #region "Frames"
        public struct FrameColor
        {
            public byte[] data;     // BGRA, 4 bytes a pixel
            public int width;
            public int height;
        }

        public struct FrameDepth
        {
            public ushort[] data;   // millimetres
            public int width;
            public int height;
            public ushort minDepth;
            public ushort maxDepth;
        }

        public struct FrameIr
        {
            public ushort[] data;
            public int width;
            public int height;
        }
        #endregion

        #region "Joints"
        /// <summary>The 25 joints in the camera's joint order (CSV columns follow it).</summary>
        public enum JointIndex
        {
            SpineBase, SpineMid, Neck, Head, ShoulderLeft, ElbowLeft, WristLeft, HandLeft,
            ShoulderRight, ElbowRight, WristRight, HandRight, HipLeft, KneeLeft, AnkleLeft, FootLeft,
            HipRight, KneeRight, AnkleRight, FootRight, SpineShoulder, HandTipLeft, ThumbLeft, HandTipRight, ThumbRight
        }

        /// <summary>The 20 joints of the older skeleton, valued with the index of the same joint in the 25-joint order.</summary>
        public enum JointType_20_v2
        {
            HipCenter = 0, Spine = 1, ShoulderCenter = 20, Head = 3,
            ShoulderLeft = 4, ElbowLeft = 5, WristLeft = 6, HandLeft = 7,
            ShoulderRight = 8, ElbowRight = 9, WristRight = 10, HandRight = 11,
            HipLeft = 12, KneeLeft = 13, AnkleLeft = 14, FootLeft = 15,
            HipRight = 16, KneeRight = 17, AnkleRight = 18, FootRight = 19
        }

        // Parent of each joint of JointIndex (-1: the root has no bone).
        private static readonly int[] parentJoint = {
            -1, 0, 20, 2, 20, 4, 5, 6,
            20, 8, 9, 10, 0, 12, 13, 14,
            0, 16, 17, 18, 1, 7, 6, 11, 10 };

        public static int Get_ParentJoint(JointIndex joint)
        {
            int i = (int)joint;
            return (i >= 0 && i < parentJoint.Length) ? parentJoint[i] : -1;
        }

        public static string GetJointNameFromIndex(int index)
        {
            return Enum.IsDefined(typeof(JointIndex), index) ? ((JointIndex)index).ToString() : index.ToString();
        }
        #endregion

        #region "Events"
        public delegate void SendKinectFrame(ushort numBody, FrameEdges clippedEdge,
                                             ImageSource colorCameraImg, ImageSource DepthImg, ImageSource IrImg,
                                             Vector4 floorClipPlane,
                                             List<IReadOnlyDictionary<JointType, Joint>> listOfjoints,
                                             List<HandState> listHandLeftState, List<HandState> listHandRightState,
                                             List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations,
                                             HpgHough myMarker, FrameDepth myFrameDepth);
        public static event SendKinectFrame SendKinectFrameEvent;

        public delegate void SendKinect_ColorFrame(ImageSource colorCameraImg);
        public event SendKinect_ColorFrame SendKinect_ColorFrameEvent;

        public delegate void SnapshootEnd();
        public event SnapshootEnd Send_SnapshootEnd_Event;
        #endregion

        #region "State"
        public KinectSensor kinectSensor = null;
        public CoordinateMapper coordinateMapper = null;
        public CoordinateMapper Kinect_CoordinateMapper => coordinateMapper;
        private MultiSourceFrameReader multiSourceFrameReader = null;

        /// <summary>Colour-to-depth mapping of the last live frame (one entry a colour pixel).</summary>
        public DepthSpacePoint[] depthPointArray = null;

        /// <summary>While set, no frame is processed or sent (set around work that frames must not interrupt).</summary>
        public static bool BlockKinect = false;
        private static bool paused = false;

        /// <summary>Every frame goes to BodyFile while set.</summary>
        public bool RecordState = false;
        /// <summary>Set for a single photo: the next frame goes to BodyFile, then Send_SnapshootEnd_Event.</summary>
        public bool Snapshoot_state = false;

        private bool snapshoot_MultiPhoto = false;
        private bool multiPhotoPending = false;
        /// <summary>Series of photos into one record file: each set to true takes one more frame.</summary>
        public bool Snapshoot_MultiPhoto
        {
            get { return snapshoot_MultiPhoto; }
            set { snapshoot_MultiPhoto = value; multiPhotoPending = value; }
        }

        public string UniqueKinectId => kinectSensor != null ? kinectSensor.UniqueKinectId : "";

        private int frameCount = 0;
        private DateTime frameCountStart = DateTime.Now;
        public int KinectFrameRate { get; private set; } = 0;

        private long numRealFrame = 0;
        private Body[] bodies = null;
        private static short[] calculatedBodyId = new short[3];
        private static readonly object frameLock = new object();
        #endregion

        public KinectDrive()
        {
            kinectSensor = KinectSensor.GetDefault();
            if (kinectSensor != null)
            {
                coordinateMapper = kinectSensor.CoordinateMapper;
            }
        }

        /// <summary>
        /// Opens the sensor and its reader. keepIfOpen: an open sensor is left running;
        /// otherwise the reader is made anew (a forced start).
        /// </summary>
        public void Open(bool keepIfOpen)
        {
            try
            {
                if (kinectSensor == null)
                {
                    kinectSensor = KinectSensor.GetDefault();
                    if (kinectSensor == null)
                    {
                        return;
                    }
                    coordinateMapper = kinectSensor.CoordinateMapper;
                }
                if (multiSourceFrameReader != null)
                {
                    if (keepIfOpen && kinectSensor.IsOpen)
                    {
                        return;
                    }
                    multiSourceFrameReader.MultiSourceFrameArrived -= Reader_MultiSourceFrameArrived;
                    multiSourceFrameReader.Dispose();
                    multiSourceFrameReader = null;
                }
                if (!kinectSensor.IsOpen)
                {
                    kinectSensor.Open();
                }
                multiSourceFrameReader = kinectSensor.OpenMultiSourceFrameReader(FrameSourceTypes.Color | FrameSourceTypes.Depth | FrameSourceTypes.Infrared | FrameSourceTypes.Body);
                multiSourceFrameReader.MultiSourceFrameArrived += Reader_MultiSourceFrameArrived;
                multiSourceFrameReader.IsPaused = paused;
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        public void Close()
        {
            try
            {
                if (multiSourceFrameReader != null)
                {
                    multiSourceFrameReader.MultiSourceFrameArrived -= Reader_MultiSourceFrameArrived;
                    multiSourceFrameReader.Dispose();
                    multiSourceFrameReader = null;
                }
                if (kinectSensor != null && kinectSensor.IsOpen)
                {
                    kinectSensor.Close();
                }
                KinectFrameRate = 0;
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>True when a sensor is open and delivering (connected).</summary>
        public bool Active()
        {
            return kinectSensor != null && kinectSensor.IsOpen && kinectSensor.IsAvailable;
        }

        /// <summary>Stops or restarts the delivery of frames (e.g. while printing).</summary>
        public static void PauseKinectStream(bool pause)
        {
            paused = pause;
            KinectDrive drive = MainWindow.MyKinectDrive;
            if (drive != null && drive.multiSourceFrameReader != null)
            {
                drive.multiSourceFrameReader.IsPaused = pause;
            }
        }

        private void Reader_MultiSourceFrameArrived(object sender, MultiSourceFrameArrivedEventArgs e)
        {
            if (BlockKinect || paused)
            {
                return;
            }
            lock (frameLock)
            {
                try
                {
                    ProcessFrame(e.FrameReference.AcquireFrame());
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }

        private void ProcessFrame(MultiSourceFrame multiSourceFrame)
        {
            if (multiSourceFrame == null)
            {
                return;
            }
            FrameColor frameColor = new FrameColor();
            FrameDepth frameDepth = new FrameDepth();
            FrameIr frameIr = new FrameIr();
            Vector4 floorClipPlane = new Vector4();
            TimeSpan relativeTime;

            using (ColorFrame colorFrame = multiSourceFrame.ColorFrameReference.AcquireFrame())
            using (DepthFrame depthFrame = multiSourceFrame.DepthFrameReference.AcquireFrame())
            using (InfraredFrame irFrame = multiSourceFrame.InfraredFrameReference.AcquireFrame())
            using (BodyFrame bodyFrame = multiSourceFrame.BodyFrameReference.AcquireFrame())
            {
                if (colorFrame == null || depthFrame == null || irFrame == null || bodyFrame == null)
                {
                    return;
                }
                frameColor.width = colorFrame.FrameDescription.Width;
                frameColor.height = colorFrame.FrameDescription.Height;
                frameColor.data = new byte[frameColor.width * frameColor.height * 4];
                colorFrame.CopyConvertedFrameDataToArray(frameColor.data, ColorImageFormat.Bgra);
                ReadQRCode(frameColor);

                frameDepth.width = depthFrame.FrameDescription.Width;
                frameDepth.height = depthFrame.FrameDescription.Height;
                frameDepth.data = new ushort[frameDepth.width * frameDepth.height];
                depthFrame.CopyFrameDataToArray(frameDepth.data);
                frameDepth.minDepth = depthFrame.DepthMinReliableDistance;
                frameDepth.maxDepth = depthFrame.DepthMaxReliableDistance;

                frameIr.width = irFrame.FrameDescription.Width;
                frameIr.height = irFrame.FrameDescription.Height;
                frameIr.data = new ushort[frameIr.width * frameIr.height];
                irFrame.CopyFrameDataToArray(frameIr.data);

                if (bodies == null || bodies.Length != bodyFrame.BodyCount)
                {
                    bodies = new Body[bodyFrame.BodyCount];
                }
                bodyFrame.GetAndRefreshBodyData(bodies);
                floorClipPlane = bodyFrame.FloorClipPlane;
                relativeTime = bodyFrame.RelativeTime;
            }
            numRealFrame++;
            CountFrameRate();

            // Only tracked bodies inside the body range of Setting_MeasureDistant (mm, judged at the
            // spine base) are handed on; numBody is their count.
            List<IReadOnlyDictionary<JointType, Joint>> listOfjoints = new List<IReadOnlyDictionary<JointType, Joint>>();
            List<HandState> listHandLeftState = new List<HandState>();
            List<HandState> listHandRightState = new List<HandState>();
            List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
            FrameEdges clippedEdge = FrameEdges.None;
            foreach (Body body in bodies)
            {
                if (body == null || !body.IsTracked)
                {
                    continue;
                }
                CameraSpacePoint spine = body.Joints[JointType.SpineBase].Position;
                if (spine.Z * 1000 < MainWindow.Bone_MinZ || spine.Z * 1000 > MainWindow.Bone_MaxZ ||
                    (MainWindow.Bone_Widht_Widht_Active && Math.Abs(spine.X * 1000) > MainWindow.Bone_Widht / 2f))
                {
                    continue;
                }
                if (listOfjoints.Count == 0)
                {
                    clippedEdge = body.ClippedEdges;
                }
                listOfjoints.Add(body.Joints.ToDictionary(k => k.Key, k => k.Value));
                listHandLeftState.Add(body.HandLeftState);
                listHandRightState.Add(body.HandRightState);
                listJointOrientations.Add(body.JointOrientations.ToDictionary(k => k.Key, k => k.Value));
            }
            ushort numBody = (ushort)listOfjoints.Count;

            if (depthPointArray == null || depthPointArray.Length != frameColor.width * frameColor.height)
            {
                depthPointArray = new DepthSpacePoint[frameColor.width * frameColor.height];
            }
            coordinateMapper.MapColorFrameToDepthSpace(frameDepth.data, depthPointArray);

            HpgHough myMarker = null;
            if (MainWindow.Marker_modo)
            {
                HpgHough hough = new HpgHough(this);
                HpgHoughParam param = new HpgHoughParam();
                param.minDistance = MainWindow.markerMinimumDistance;
                param.maxDistance = MainWindow.markerMaximumDistance;
                param.minSize = MainWindow.markerMinimumSize;
                param.widht = MainWindow.markerWidth;
                param.widht_Activated = MainWindow.markerWidthActivated;
                if (hough.Calc(frameIr.data, frameDepth.data, param))
                {
                    myMarker = hough;
                }
            }

            // Record: the whole take, one photo, or one more photo of a series.
            bool takePhoto = Snapshoot_state || multiPhotoPending;
            if (RecordState || takePhoto)
            {
                // The colour-to-depth table goes with every Number_depthTables_per_second-th frame,
                // unless it is worked out from the depth file after the recording (BodyFile.Close_RecordFile).
                if ((!MainWindow.colorToDepth_AfterRecording || Snapshoot_MultiPhoto)
                    && BodyFile.Record_num_frame % Math.Max(1, (int)MainWindow.Number_depthTables_per_second) == 0)
                {
                    File_Mapping.Add_ColorToDepthTable(depthPointArray);
                }
                // The first shot of a 3D figure is its back: its joints stay shown until the front shot.
                if (multiPhotoPending && WorkSpace_RecordControl._3DFugure_Modo && BodyFile.Record_num_frame == 0 && numBody > 0)
                {
                    PointCloud_BackFigure.SetBackJoints(listOfjoints[Math.Max(0, (int)CalculateBodyID(0, listOfjoints))]);
                }
                BodyFile.Record_BodyFrame(numRealFrame, relativeTime, frameColor, frameDepth, frameIr, floorClipPlane, numBody,
                                          listOfjoints, listHandLeftState, listHandRightState, listJointOrientations);
                BodyFile.Marker_FileWriter(myMarker);
                multiPhotoPending = false;
                if (Snapshoot_state)
                {
                    Snapshoot_state = false;
                    // Raised after this frame is done (its handler closes the file and asks for a comment).
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => Send_SnapshootEnd_Event?.Invoke()));
                }
            }

            // While a finger-drawing window is open, the fingertip by the active body's hand is
            // found in the depth frame (and kept per recorded frame: the frame count that
            // Record_BodyFrame has just raised, and the time since the start). The hand is that of
            // the arm the finger windows measure on FingerPencil's side: joints 4-7 (ShoulderLeft
            // to HandLeft) for TypeSide.Right, 8-11 (ShoulderRight to HandRight) otherwise.
            if (MainWindow.FingerPaint_IsEnable && numBody > 0)
            {
                CameraSpacePoint hand = listOfjoints[Math.Max(0, (int)CalculateBodyID(0, listOfjoints))][Lib.FingerPencil.Side == Lib.FingerPencil.TypeSide.Right ? JointType.HandLeft : JointType.HandRight].Position;
                Lib.FingerPencil.Calculate_FingerPencil(0, new OpenTK.Vector3(hand.X, hand.Y, hand.Z), frameDepth.data, floorClipPlane, BodyFile.Record_num_frame, BodyFile.RecordTime);
            }

            ImageSource colorCameraImg = FrameColorToBitmap(frameColor, false);
            ImageSource depthImg = FrameDepthToColorBitmap(frameDepth);
            ImageSource irImg = FrameIrToBitmap(frameIr);

            SendKinect_ColorFrameEvent?.Invoke(colorCameraImg);
            SendKinectFrameEvent?.Invoke(numBody, clippedEdge, colorCameraImg, depthImg, irImg, floorClipPlane,
                                         listOfjoints, listHandLeftState, listHandRightState, listJointOrientations,
                                         myMarker, frameDepth);
        }

        private void CountFrameRate()
        {
            frameCount++;
            double seconds = (DateTime.Now - frameCountStart).TotalSeconds;
            if (seconds >= 1)
            {
                KinectFrameRate = (int)Math.Round(frameCount / seconds);
                frameCount = 0;
                frameCountStart = DateTime.Now;
            }
        }

        private bool qrReading = false;

        /// <summary>
        /// Hands the part of the colour frame that Login_QRCodeReadHelp shows to the QR reader, on a
        /// worker thread, every 10th frame and one frame at a time, while BodyFile leaves it enabled.
        /// </summary>
        private void ReadQRCode(FrameColor frameColor)
        {
            if (!Lib.QR_Reader_Helper.IsEnable || qrReading || numRealFrame % 10 != 0)
            {
                return;
            }
            qrReading = true;
            System.Threading.Tasks.Task.Run(() =>
            {
                // The bitmap reads the crop straight from the frame's pixels, pinned until it is done.
                System.Runtime.InteropServices.GCHandle pixels = System.Runtime.InteropServices.GCHandle.Alloc(frameColor.data, System.Runtime.InteropServices.GCHandleType.Pinned);
                try
                {
                    int stride = frameColor.width * 4;
                    IntPtr crop = pixels.AddrOfPinnedObject() + WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_Y * stride + WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_X * 4;
                    using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_WIDTH, WorkSpace_ColorView.COLOR_CAMERA_CROP_RECT_HEIGHT,
                                                                                   stride, System.Drawing.Imaging.PixelFormat.Format32bppRgb, crop))
                    {
                        Lib.QR_Reader_Helper.ExtractQRCodeMessageFromImage(bitmap);
                    }
                }
                finally
                {
                    pixels.Free();
                    qrReading = false;
                }
            });
        }

        #region "Images"
        /// <summary>Colour frame as an image; recordSize scales it to the recording resolution set in the settings.</summary>
        public static ImageSource FrameColorToBitmap(FrameColor frameColor, bool recordSize)
        {
            BitmapSource bitmap = BitmapSource.Create(frameColor.width, frameColor.height, 96, 96, PixelFormats.Bgr32, null, frameColor.data, frameColor.width * 4);
            if (recordSize)
            {
                double width = MainWindow.GetResolutionWidth;
                double height = MainWindow.GetResolutionHeight;
                if (width > 0 && height > 0 && (width != frameColor.width || height != frameColor.height))
                {
                    bitmap = new TransformedBitmap(bitmap, new ScaleTransform(width / frameColor.width, height / frameColor.height));
                }
            }
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>Depth frame coloured from red (near) to blue (far) between its reliable limits; no reading is black.</summary>
        public static ImageSource FrameDepthToColorBitmap(FrameDepth frameDepth)
        {
            byte[] pixels = new byte[frameDepth.width * frameDepth.height * 4];
            int min = frameDepth.minDepth;
            int range = Math.Max(1, frameDepth.maxDepth - min);
            for (int i = 0; i < frameDepth.data.Length && i * 4 < pixels.Length; i++)
            {
                ushort depth = frameDepth.data[i];
                if (depth == 0 || depth < min || depth > frameDepth.maxDepth)
                {
                    continue;
                }
                int value = (depth - min) * 255 / range;
                pixels[i * 4] = (byte)value;               // blue grows with distance
                pixels[i * 4 + 1] = (byte)(255 - Math.Abs(2 * value - 255));
                pixels[i * 4 + 2] = (byte)(255 - value);   // red for near
            }
            BitmapSource bitmap = BitmapSource.Create(frameDepth.width, frameDepth.height, 96, 96, PixelFormats.Bgr32, null, pixels, frameDepth.width * 4);
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>Infrared frame as a grey image (upper byte of each reading).</summary>
        public static ImageSource FrameIrToBitmap(FrameIr frameIr)
        {
            byte[] pixels = new byte[frameIr.width * frameIr.height * 4];
            for (int i = 0; i < frameIr.data.Length && i * 4 < pixels.Length; i++)
            {
                byte value = (byte)(frameIr.data[i] >> 8);
                pixels[i * 4] = value;
                pixels[i * 4 + 1] = value;
                pixels[i * 4 + 2] = value;
            }
            BitmapSource bitmap = BitmapSource.Create(frameIr.width, frameIr.height, 96, 96, PixelFormats.Bgr32, null, pixels, frameIr.width * 4);
            bitmap.Freeze();
            return bitmap;
        }
        #endregion

        #region "Body selection"
        /// <summary>
        /// Index of the body to follow on a screen (0 live, 1 player 1, 2 player 2), by that
        /// screen's selection (MainWindow.ActiveBodyLive / ActiveBody1 / ActiveBody2).
        /// </summary>
        public static short CalculateBodyID(int numSide, List<IReadOnlyDictionary<JointType, Joint>> listOfjoints)
        {
            short selected;
            switch (numSide)
            {
                case 1: selected = MainWindow.ActiveBody1; break;
                case 2: selected = MainWindow.ActiveBody2; break;
                default: selected = MainWindow.ActiveBodyLive; break;
            }
            short id = CalculateBodyID_FromTypeSelected(selected, listOfjoints);
            if (numSide >= 0 && numSide < calculatedBodyId.Length)
            {
                calculatedBodyId[numSide] = id;
            }
            return id;
        }

        /// <summary>The body index last worked out for a screen by CalculateBodyID.</summary>
        public static byte Get_CalculatedBodyId(byte typeScreen)
        {
            short id = typeScreen < calculatedBodyId.Length ? calculatedBodyId[typeScreen] : (short)0;
            return (byte)Math.Max((short)0, id);
        }

        /// <summary>
        /// Body index for a selection: an ID (0..5) picks that body, Distance (-2) the body
        /// nearest the camera, Center (-3) the body nearest the middle of the view, else 0.
        /// </summary>
        public static short CalculateBodyID_FromTypeSelected(short selectType, List<IReadOnlyDictionary<JointType, Joint>> listOfjoints)
        {
            if (listOfjoints == null || listOfjoints.Count == 0)
            {
                return 0;
            }
            switch ((BodyIDSelect_ContextMenu.SelectType)selectType)
            {
                case BodyIDSelect_ContextMenu.SelectType.Distance:
                    return findBodyMostClose(listOfjoints);
                case BodyIDSelect_ContextMenu.SelectType.Center:
                    return findBodyMostCenter(listOfjoints);
                default:
                    return (selectType >= 0 && selectType < listOfjoints.Count) ? selectType : (short)0;
            }
        }

        /// <summary>Index of the body whose spine base is nearest the camera.</summary>
        public static short findBodyMostClose(List<IReadOnlyDictionary<JointType, Joint>> listOfjoints)
        {
            short best = 0;
            float bestZ = float.MaxValue;
            for (short i = 0; i < listOfjoints.Count; i++)
            {
                Joint joint;
                if (listOfjoints[i] != null && listOfjoints[i].TryGetValue(JointType.SpineBase, out joint) && joint.Position.Z > 0 && joint.Position.Z < bestZ)
                {
                    bestZ = joint.Position.Z;
                    best = i;
                }
            }
            return best;
        }

        private static short findBodyMostCenter(List<IReadOnlyDictionary<JointType, Joint>> listOfjoints)
        {
            short best = 0;
            float bestX = float.MaxValue;
            for (short i = 0; i < listOfjoints.Count; i++)
            {
                Joint joint;
                if (listOfjoints[i] != null && listOfjoints[i].TryGetValue(JointType.SpineBase, out joint) && Math.Abs(joint.Position.X) < bestX)
                {
                    bestX = Math.Abs(joint.Position.X);
                    best = i;
                }
            }
            return best;
        }
        #endregion
    }
}
