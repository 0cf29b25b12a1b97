/*
 * Records live sensor frames into one folder of per-stream files and reads them back for two
 * playback slots and a compare slot. Recording runs Create_RecordFile, then Record_BodyFrame once
 * per frame; that call queues a FrameBuffer and starts a writer thread, which appends depth, IR,
 * color, body, 2D body and body-depth records and notes the byte offset of each record.
 * Close_RecordFile drains the queue, appends each offset list to its file and patches the list's
 * position into the file header. In video mode, color frames are gathered in blocks of 64 and
 * Theora-encoded on worker threads, which write their blocks in block-number order. Playback opens
 * a stream, reads its version byte and offset list, then seeks to a frame's offset and
 * deserializes the fields in the order they were written, under one lock per stream kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Text;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Microsoft.Kinect;
using System.Threading;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Reflection;
using CSharp_Theora;
using DRABEVEL.Lib;

namespace DRABEVEL
{
    /// <summary>
    /// All fields and methods here are static, so the process holds one recording plus the slot 1,
    /// slot 2 and compare playback streams at a time, and every caller shares that state.
    /// </summary>
    internal class BodyFile
    {

        #region "Events".

        /// <summary>
        /// Handler type for a parameterless notice raised from Record_BodyFrame when a recorded
        /// frame has no tracked body.
        /// </summary>
        public delegate void NoBodyDetected();
        /// <summary>
        /// Subscribers are called once for each recorded frame whose body count is zero, and
        /// exceptions they throw are swallowed. Close_RecordFile sets this back to null, so each
        /// recording needs a fresh subscription.
        /// </summary>
        public static event NoBodyDetected SendNoBodyDetected = null;
        #endregion

        #region "LOCKS DE ACESSO AOS FICHEIROS (Record/Play)"
        //Use BodyFile.FileLock when you write or read a frame in the body file (.kb) than could be played/Recored at the same time
        public static object FileLock = new object();
        /// <summary>
        /// One lock per stream kind: reads of the same kind from slot 1 and slot 2 wait on each
        /// other, while reads of different kinds can run in parallel. FileLockColor is also taken
        /// by the converter and by the recording path that fills the 64-frame video buffer.
        /// </summary>
        public static object FileLockColor = new object();
        public static object FileLockDepth = new object();
        public static object FileLockIr = new object();
        public static object FileLockMarker = new object();
        public static object FileLockBody2D = new object();
        public static object FileLockBodyDepth = new object();
        #endregion

        #region "Ficheiros e variáveis de Record."

        //Record
        private static FileStream fs_record = null;
        /// <summary>
        /// Recording streams stay null when their stream is not being recorded, and the writer
        /// thread tests each one for null before writing. fs_record_color points to the .kc file
        /// (LZ4 raw color) or to the .kv file (Theora video), depending on MainWindow.VideoEncoding
        /// when the take starts.
        /// </summary>
        private static FileStream fs_record_color = null;
        private static FileStream fs_record_depth = null;
        private static FileStream fs_record_ir = null;
        private static FileStream fs_record_marker = null;
        private static FileStream fs_record_marker_rodEndPoint = null;
        private static FileStream fs_record_Body2D = null;
        private static FileStream fs_record_BodyDepth = null;

        /// <summary>
        /// Receives one row per frame that has at least one body: the frame number, then type,
        /// tracking state and X, Y, Z for each joint of the body chosen by
        /// KinectDrive.CalculateBodyID.
        /// </summary>
        public static CsvFileWriter csvFileWriter;
        /// <summary>
        /// Receives one row for every frame: the frame number and the chosen body's index counted
        /// from 1, or an empty second column when the frame has no body.
        /// </summary>
        public static CsvFileWriter csvFileWriter_BodyID;

        /// <summary>
        /// Paths of the current take. The depth, color and video paths are kept even when those
        /// streams are not recorded, because Close_RecordFile reopens the depth file by path after
        /// the take.
        /// </summary>
        private static string record_pathFolder = null;
        private static string record_pathColor = null;
        private static string record_pathVideo = null;
        private static string record_pathDepth = null;
        #endregion

        #region "Ficheiros e variáveis de Play."
        //Play
        private static FileStream fs_play = null;
        /// <summary>
        /// Slot 1 playback streams. Color has two fields, fs_play_color for a raw .kc file and
        /// fs_play_video for a Theora .kv file; both use listFilePosition_play_color, and a slot
        /// has at most one of the two open.
        /// </summary>
        private static FileStream fs_play_color = null;
        private static FileStream fs_play_video = null;
        private static FileStream fs_play_Depth = null;
        private static FileStream fs_play_Ir = null;
        private static FileStream fs_play_Marker = null;
        private static FileStream fs_play_marker_rodEndPoint = null;
        private static FileStream fs_play_Body2D = null;
        private static FileStream fs_play_BodyDepth = null;

        /// <summary>
        /// Holds the slot 1 color-to-depth mapping file while it is open;
        /// PlayFile_ColorToDepthArray_Close closes it.
        /// </summary>
        private static FileStream fs_play_depthToColorMapping = null;
        public static int Number_Frame_Per_DepthToColorMappingArray = 30;

        //Play 2
        private static FileStream fs_play2 = null;
        /// <summary>
        /// Slot 2 mirrors slot 1 field for field, so the two recordings can be played side by side
        /// without sharing a stream position.
        /// </summary>
        private static FileStream fs_play_color2 = null;
        private static FileStream fs_play_video2 = null;
        private static FileStream fs_play_Depth2 = null;
        private static FileStream fs_play_Ir2 = null;
        private static FileStream fs_play_Marker2 = null;
        private static FileStream fs_play_marker_rodEndPoint2 = null;
        private static FileStream fs_play2_Body2D = null;
        private static FileStream fs_play2_BodyDepth = null;
        private static FileStream fs_play2_depthToColorMapping = null;

        /// <summary>
        /// Body stream of a second recording opened for comparison; it is read with version_Compare
        /// instead of version_Play.
        /// </summary>
        private static FileStream fs_compare = null;

        #endregion
        #region "Listas de FilePosition"
        //Record
        public static List<long> listFilePosition_Rec = new List<long>();
        /// <summary>
        /// Record offset lists: entry i is the byte offset where frame i begins in the matching
        /// stream. Close_RecordFile serializes each list at the end of its file, and the players
        /// load it back to seek by frame number.
        /// </summary>
        public static List<long> listFilePosition_Rec_color = new List<long>();
        public static List<long> listFilePosition_Rec_Depth = new List<long>();
        public static List<long> listFilePosition_Rec_Ir = new List<long>();
        public static List<long> listFilePosition_Rec_Marker = new List<long>();
        public static List<long> listFilePosition_Rec_MarkerRodEndPoint = new List<long>();
        public static List<long> listFilePosition_Rec_Body2D = new List<long>();
        public static List<long> listFilePosition_Rec_BodyDepth = new List<long>();
        public static List<long> listFilePosition_Rec_DepthToColorMapping = new List<long>();

        //Play
        public static List<long> listFilePosition_play = new List<long>();
        /// <summary>
        /// Slot 1 offset lists loaded by the open methods. Their Count minus one is the last valid
        /// frame index that those methods return.
        /// </summary>
        public static List<long> listFilePosition_play_color = new List<long>();
        public static List<long> listFilePosition_play_Depth = new List<long>();
        public static List<long> listFilePosition_play_Ir = new List<long>();
        public static List<long> listFilePosition_play_Marker = new List<long>();
        public static List<long> listFilePosition_play_MarkerRodEndPoint = new List<long>();
        public static List<long> listFilePosition_play_Body2D = new List<long>();
        public static List<long> listFilePosition_play_BodyDepth = new List<long>();
        public static List<long> listFilePosition_play_DepthToColorMapping = new List<long>();

        //Play 2
        public static List<long> listFilePosition_play2 = new List<long>();
        /// <summary>
        /// Slot 2 offset lists, filled and cleared independently of slot 1.
        /// </summary>
        public static List<long> listFilePosition_play_color2 = new List<long>();
        public static List<long> listFilePosition_play_Depth2 = new List<long>();
        public static List<long> listFilePosition_play_Ir2 = new List<long>();
        public static List<long> listFilePosition_play_Marker2 = new List<long>();
        public static List<long> listFilePosition_play_MarkerRodEndPoint2 = new List<long>();
        public static List<long> listFilePosition_play2_Body2D = new List<long>();
        public static List<long> listFilePosition_play2_BodyDepth = new List<long>();
        public static List<long> listFilePosition_play2_DepthToColorMapping = new List<long>();

        //Compare
        public static List<long> listFilePosition_compare = new List<long>();

        #endregion


        //Body file version!
        static byte version = 3;
        /// <summary>
        /// Stream files start with the version byte 3 held in version, and most open methods return
        /// -2 for any other byte. The rod end point file instead starts with this 4; with 4 or
        /// more, each of its frames carries two extra fields, the initial tape points and a length.
        /// </summary>
        static byte _markerRodEndPoint_version = 4;
        /// <summary>
        /// Filled by the slot 1 and slot 2 open methods, which all pass this same field by ref, so
        /// it holds the version byte of the stream opened last.
        /// </summary>
        static byte version_Play;
        static byte version_Compare;
        /// <summary>
        /// Rod end point file versions read per slot; they decide whether
        /// PlayFileGeneric_GetFrameMarkerRodEndPoint reads the two version 4 fields.
        /// </summary>
        static byte _markerRodEndPoint_version_Play1;
        static byte _markerRodEndPoint_version_Play2;


        #region "Var to record the file"
        //Record
        static long record_num_frame = 0;
        /// <summary>
        /// Counts frames whose numBody was above zero. If it is still zero when the take closes,
        /// Close_RecordFile returns NO_BODY instead of OK.
        /// </summary>
        static long record_num_frame_withBody = 0;
        /// <summary>
        /// Marker counters advance in Marker_FileWriter. Close_RecordFile waits for them to match
        /// record_num_frame before writing the marker lists, so that marker frame i lines up with
        /// body frame i.
        /// </summary>
        static long record_num_frame_marker = 0;
        static long record_num_frame_markerRodEndPoint = 0;
        /// <summary>
        /// Counts calls to Add_ColorToDepthArray since Create_RecordFile reset it.
        /// </summary>
        static long record_num_frame_depthTables = 0;
        /// <summary>
        /// Copied from MainWindow.Number_depthTables_per_second once, when the class is
        /// initialised; later changes to that setting do not reach this field.
        /// </summary>
        private static int num_frame_per_depthTables = MainWindow.Number_depthTables_per_second;



        /// <summary>
        /// recordInitTime is the wall-clock time of day at the first frame, and recordTime is now
        /// minus that, recomputed on each later frame. Example: first frame at 10:00:00.000 and
        /// current frame at 10:00:05.250 gives RecordTime 5.25 s.
        /// </summary>
        static TimeSpan recordInitTime = new TimeSpan(0);
        static TimeSpan recordTime = new TimeSpan(0);

        /// <summary>
        /// Restarted after each recorded frame, so the timeWatch written with every record is the
        /// milliseconds since the previous Record_BodyFrame call, not since the take began.
        /// Example: calls at 0, 33 and 67 ms give timeWatch 0, 33 and 34.
        /// </summary>
        private static System.Diagnostics.Stopwatch Gwatch = Stopwatch.StartNew();

        public static string Record_PathFolder
        {
            get
            {
                return record_pathFolder;
            }
        }

        public static string Record_pathColor
        {
            get
            {
                return record_pathColor;
            }
        }

        public static byte Version
        {
            get
            {
                return version;
            }
        }

        public static long Record_num_frame
            => record_num_frame;

        public static TimeSpan RecordTime => recordTime;

        #endregion

        #region "Var to Play the file"
        /// <summary>
        /// Frame buffers that serve Theora color frames by index for slot 1 and slot 2; they are
        /// built in PlayFileColor_Open and PlayFileColor2_Open and disposed in the matching color
        /// close.
        /// </summary>
        private static TheoraPlayer_FrameBuffer theoraPlayer_FrameBuffer1 = null;
        private static TheoraPlayer_FrameBuffer theoraPlayer_FrameBuffer2 = null;
        /// <summary>
        /// Decoders are created from the header of a throwaway encoder with the recording's width
        /// and height, and decodedImage1 and decodedImage2 receive the decoded picture before it is
        /// turned into BGR32.
        /// </summary>
        private static CSharp_Theora.Decoder decoder1 = null;
        private static CSharp_Theora.Decoder decoder2 = null;
        private static YCbCrImageDecoder decodedImage1;
        private static YCbCrImageDecoder decodedImage2;

        /// <summary>
        /// Progress pair for the popups opened by Close_RecordFile and for the converter:
        /// converterCurrentFrame counts up towards converterMaxFrame. Depending on the path, the
        /// unit is frames, encoder threads or mapping tables.
        /// </summary>
        public static long converterMaxFrame = 0;
        public static long converterCurrentFrame = 0;

        /// <summary>
        /// Limit on running encoder threads used by the converter: it waits while
        /// num_thread_encoder is above 8 before starting the next block.
        /// </summary>
        private const byte MAX_NUM_THREAD_ENCODER = 8;
        #endregion

        #region "Check oppend depth preview"
        /// <summary>
        /// Reports whether the depth stream of slot 1 or slot 2 is open; any other slot number
        /// gives false.
        /// </summary>
        public static bool Check_DepthFile_Opened(byte numFile)
        {
            switch (numFile)
            {
                case 1:
                    if (fs_play_Depth != null)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                    
                case 2:
                    if (fs_play_Depth2 != null)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                default:
                    return false;
            }
        }

        #endregion

        #region "Create and close Record file."

        /// <summary>
        /// Returns false without touching any file when folder is null or empty, when a take is
        /// already open (fs_record not null) or while Close_RecordFile is still running. On success
        /// every selected stream is open, the counters and lists are reset, and the file menus and
        /// QR reader are disabled until the close re-enables them.
        /// </summary>
        public static bool Create_RecordFile(string folder = null)
        {
            if (string.IsNullOrEmpty(folder) || fs_record != null || closing_RecordFile)
            {
                return false;
            }
            try
            {
                // One folder a take, named by its start time (21 characters, read back by the players).
                string name = DateTime.Now.ToString("yyyyMMdd-HH-mm-ss-fff", System.Globalization.CultureInfo.InvariantCulture);
                // The take folder is created inside the given folder; CreateDirectory does not
                // fail when the folder already exists.
                record_pathFolder = Path.Combine(folder, name);
                Directory.CreateDirectory(record_pathFolder);

                // One formatter serves every header below. Each later frame write makes its own
                // formatter.
                BinaryFormatter bFormatter = new BinaryFormatter();
                // Each stream starts with the version and the position of its frame list (written on close).
                Func<string, FileStream> create = (path) =>
                {
                    FileStream fs = new FileStream(path, FileMode.Create);
                    bFormatter.Serialize(fs, version);
                    bFormatter.Serialize(fs, (long)0);
                    return fs;
                };

                // The body, 2D body and body-depth streams are created for every take, while
                // depth, IR and color depend on the MainWindow settings read here.
                fs_record = create(Path.Combine(record_pathFolder, "Kinect-Body-" + name + ".kb"));
                fs_record_Body2D = create(Path.Combine(record_pathFolder, "Kinect-Body2D-" + name + ".kb"));
                fs_record_BodyDepth = create(Path.Combine(record_pathFolder, "Kinect-BodyDepth-" + name + ".kb"));
                // The depth path is set even when depth is not recorded, because the
                // color-to-depth step in Close_RecordFile opens the file by this path.
                record_pathDepth = Path.Combine(record_pathFolder, "Kinect-Depth-" + name + ".kd");
                // ForceRecordDepthInfo turns on depth recording even when the depth mode is off,
                // which the color-to-depth mapping after the take needs.
                if (MainWindow.DepthRecord_modo || MainWindow.ForceRecordDepthInfo)
                {
                    fs_record_depth = create(record_pathDepth);
                }
                if (MainWindow.IrRecord_modo)
                {
                    fs_record_ir = create(Path.Combine(record_pathFolder, "Kinect-Ir-" + name + ".ki"));
                }
                // Both color names are built, and VideoEncoding chooses which one is created.
                // kcTokv_Theora_Converter later turns a .kc file into the .kv name.
                record_pathColor = Path.Combine(record_pathFolder, "Kinect-Color-" + name + ".kc");
                record_pathVideo = Path.Combine(record_pathFolder, "Kinect-Color-" + name + ".kv");
                if (MainWindow.ColorRecord_modo)
                {
                    fs_record_color = create(MainWindow.VideoEncoding ? record_pathVideo : record_pathColor);
                    // A fresh 64-slot buffer and block counters starting at 1 let the first full
                    // block write first, since EncodecThread waits until
                    // converterCurrentBlockWrite reaches its block number.
                    converterBufferRecording = new videoTheoraFrame[64];
                    numBufferFramesRecord = 0;
                    converterBlock = 0;
                    converterCurrentBlock = 1;
                    converterCurrentBlockWrite = 1;
                }
                fs_record_marker = create(Path.Combine(record_pathFolder, "Kinect-Marker-" + name + ".km"));
                // Built by hand instead of with create, because this file's header carries
                // _markerRodEndPoint_version (4) instead of version.
                fs_record_marker_rodEndPoint = new FileStream(Path.Combine(record_pathFolder, "Kinect-MarkerRodEndPoint-" + name + ".km"), FileMode.Create);
                bFormatter.Serialize(fs_record_marker_rodEndPoint, _markerRodEndPoint_version);
                bFormatter.Serialize(fs_record_marker_rodEndPoint, (long)0);

                // CsvFileWriter rows are written synchronously from Record_BodyFrame, not by the
                // writer thread.
                csvFileWriter = new CsvFileWriter(Path.Combine(record_pathFolder, "Kinect-Csv-" + name + ".csv"));
                csvFileWriter_BodyID = new CsvFileWriter(Path.Combine(record_pathFolder, "Kinect-CsvBodyID-" + name + ".csv"));

                // The depth-to-space table file takes the stream version, and the color-to-depth
                // table file takes the number of depth tables per second as a byte.
                File_Mapping.Create_DepthToSpaceTable(Path.Combine(record_pathFolder, "Kinect-DepthToSpaceTables-" + name + ".mapping"), version);
                File_Mapping.Create_ColorToDepthTable(Path.Combine(record_pathFolder, "Kinect-ColorToDepthTables-" + name + ".mapping"), (byte)MainWindow.Number_depthTables_per_second);

                // Clears what is left of a previous take so that offsets and counters start at
                // frame 0.
                listFilePosition_Rec.Clear();
                listFilePosition_Rec_color.Clear();
                listFilePosition_Rec_Depth.Clear();
                listFilePosition_Rec_Ir.Clear();
                listFilePosition_Rec_Marker.Clear();
                listFilePosition_Rec_MarkerRodEndPoint.Clear();
                listFilePosition_Rec_Body2D.Clear();
                listFilePosition_Rec_BodyDepth.Clear();
                record_num_frame = 0;
                record_num_frame_withBody = 0;
                record_num_frame_marker = 0;
                record_num_frame_markerRodEndPoint = 0;
                record_num_frame_depthTables = 0;
                recordColorToDepthArray = null;
                // Set here and reset again on the first Record_BodyFrame, so RecordTime measures
                // from the first recorded frame.
                recordInitTime = DateTime.Now.TimeOfDay;
                recordTime = new TimeSpan(0);
                // Restarts the frame-interval stopwatch that Close_RecordFile stops at the end of
                // the take.
                Gwatch.Restart();

                // Closing the file gives these back (Close_RecordFile).
                WorkSpace_Header.myWorkSpace_Header.BlockExit(true);
                // Menus belong to their UI threads, so the change is made through each menu's
                // Dispatcher, whatever thread calls this method.
                WorkSpace.workSpace_View_Menu1.Dispatcher.Invoke(() => { WorkSpace.workSpace_View_Menu1.menuFile.IsEnabled = false; });
                WorkSpace.workSpace_View_Menu2.Dispatcher.Invoke(() => { WorkSpace.workSpace_View_Menu2.menuFile.IsEnabled = false; });
                QR_Reader_Helper.IsEnable = false;
                return true;
            }
            catch (Exception e)
            {
                // Logs at debug level and reports failure. Streams created before the exception
                // keep their field values.
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                return false;
            }
        }

        /// <summary>
        /// True from the start of Close_RecordFile until its synchronous part finishes;
        /// Create_RecordFile refuses to start while it is true.
        /// </summary>
        public static bool Closing_RecordFile => closing_RecordFile;

        /// <summary>
        /// Taken by Close_RecordFile and released by the background thread it starts once
        /// post-processing ends, so a second close in that window returns DOUBLE_CLOSE. Monitor
        /// ownership is per thread, and the release is posted through the main window's Dispatcher,
        /// so the close must be entered on that UI thread.
        /// </summary>
        public static object LockForCloseRecordFile = new object();

        /// <summary>
        /// Background threads started by Close_RecordFile wait for this to go false before they
        /// re-enable the window.
        /// </summary>
        static bool closing_RecordFile = false;

        /// <summary>
        /// Set while a Theora conversion or a mapping step is running, and cleared when it ends or
        /// fails.
        /// </summary>
        public static bool convertingVideo = false;

        /// <summary>
        /// DOUBLE_CLOSE means a close was already under way; ERROR means there was no body stream
        /// or an exception was thrown; NO_BODY means the take had no frame with a body; OK means
        /// none of these.
        /// </summary>
        public enum Close_RecordFile_Result
        {
            DOUBLE_CLOSE,
            ERROR,
            OK,
            NO_BODY
        }


        /// <summary>
        /// Steps run in order: drop NoBodyDetected subscribers, take the close lock, mark closing,
        /// wait for the frame queue to drain, then finalise each stream by appending its offset
        /// list and patching the header. Next it starts the mapping and encoding background work,
        /// waits for the markers, closes the CSVs, writes Info.txt and FileState.info, and
        /// re-enables the menus. The close lock stays held until the background thread that
        /// re-enables the window releases it.
        /// </summary>
        public static Close_RecordFile_Result Close_RecordFile()
        {
            // Subscribers are removed first so that no further no-body notice fires during the
            // close.
            if (BodyFile.SendNoBodyDetected != null) {
                BodyFile.SendNoBodyDetected = null;
            }

            // Waits at most 1 ms. If another close holds the lock, the call returns at once
            // instead of blocking the UI.
            if (!Monitor.TryEnter(LockForCloseRecordFile, 1))
            {
                return Close_RecordFile_Result.DOUBLE_CLOSE;
            }
            // Becomes true once a started thread is responsible for releasing the close lock; the
            // catch block then leaves the release to that thread, so the lock is not exited twice.
            bool releaseScheduled = false;

            try
            {
                bool Error = false;

                // Must be set before the waits below: new Create_RecordFile calls are refused from
                // here on, and the background threads key off this flag.
                closing_RecordFile = true;

                // Writer threads remove frames from list_frameBuffer, so polling every 500 ms
                // until it is empty means every queued frame has been taken by a writer.
                while (list_frameBuffer.Count != 0)
                {
                    Thread.Sleep(500);
                }
                // The last frame can already be dequeued while its writer still holds the
                // semaphore. Taking and releasing the semaphore waits for that write to end before
                // the streams are finalised.
                Semaphore_frameBuffer.WaitOne();
                Semaphore_frameBuffer.Release();

                recordInitTime = new TimeSpan(0);
                recordTime = new TimeSpan(0);


                // The same pattern finalises every stream: note the end position, serialize the
                // offset list there, seek to 0, deserialize the version byte to step past it, then
                // serialize the end position over the 0 placeholder. A serialized long takes the
                // same number of bytes whatever its value, so it exactly fills the placeholder.
                BinaryFormatter bFormatter = new BinaryFormatter();

                // Example: after 300 frames the body file ends at offset P. The 300-entry list is
                // written at P, the header long becomes P, and PlayFileGeneric_Open later seeks to
                // P and returns 299.
                if (fs_record != null)
                {

                    long newPosition = fs_record.Position;
                    bFormatter.Serialize(fs_record, listFilePosition_Rec);
                    fs_record.Seek(0, SeekOrigin.Begin);
                    // Reads the version byte back only to move the position onto the placeholder
                    // long that follows it.
                    bFormatter.Deserialize(fs_record);
                    bFormatter.Serialize(fs_record, newPosition);
                    listFilePosition_Rec.Clear();
                    fs_record.Close();
                    fs_record.Dispose();
                    fs_record = null;
                }
                else
                {
                    // Without a body stream there is no take to close, so the result is ERROR. The
                    // other streams are still finalised below.
                    Error = true;
                }

                if (fs_record_Body2D != null)
                {

                    long newPosition = fs_record_Body2D.Position;
                    bFormatter.Serialize(fs_record_Body2D, listFilePosition_Rec_Body2D);
                    fs_record_Body2D.Seek(0, SeekOrigin.Begin);
                    bFormatter.Deserialize(fs_record_Body2D);
                    bFormatter.Serialize(fs_record_Body2D, newPosition);
                    listFilePosition_Rec_Body2D.Clear();
                    fs_record_Body2D.Close();
                    fs_record_Body2D.Dispose();
                    fs_record_Body2D = null;
                }
                if (fs_record_BodyDepth != null)
                {

                    long newPosition = fs_record_BodyDepth.Position;
                    bFormatter.Serialize(fs_record_BodyDepth, listFilePosition_Rec_BodyDepth);
                    fs_record_BodyDepth.Seek(0, SeekOrigin.Begin);
                    bFormatter.Deserialize(fs_record_BodyDepth);
                    bFormatter.Serialize(fs_record_BodyDepth, newPosition);
                    listFilePosition_Rec_BodyDepth.Clear();
                    fs_record_BodyDepth.Close();
                    fs_record_BodyDepth.Dispose();
                    fs_record_BodyDepth = null;
                }
                if (fs_record_depth != null)
                {

                    long newPosition = fs_record_depth.Position;
                    bFormatter.Serialize(fs_record_depth, listFilePosition_Rec_Depth);
                    fs_record_depth.Seek(0, SeekOrigin.Begin);
                    bFormatter.Deserialize(fs_record_depth);
                    bFormatter.Serialize(fs_record_depth, newPosition);
                    listFilePosition_Rec_Depth.Clear();
                    fs_record_depth.Close();
                    fs_record_depth.Dispose();
                    fs_record_depth = null;
                }
                if (fs_record_ir != null)
                {

                    long newPosition = fs_record_ir.Position;
                    bFormatter.Serialize(fs_record_ir, listFilePosition_Rec_Ir);
                    fs_record_ir.Seek(0, SeekOrigin.Begin);
                    bFormatter.Deserialize(fs_record_ir);
                    bFormatter.Serialize(fs_record_ir, newPosition);
                    listFilePosition_Rec_Ir.Clear();
                    fs_record_ir.Close();
                    fs_record_ir.Dispose();
                    fs_record_ir = null;
                }

                // Post-processing for the color-to-depth tables: skipped for multi-photo snapshots
                // and when colorToDepth_AfterRecording is off. It reads back the depth file just
                // finalised and maps one depth frame per table interval.
                if (!MainWindow.MyKinectDrive.Snapshoot_MultiPhoto && MainWindow.colorToDepth_AfterRecording)
                {
                    bool controlThread = false;
                    long numDepthFrame = 0;
                    // Holds the version byte read back from the depth file; the value 3 in version
                    // is only its starting value.
                    byte versionDepth = version; // default de desenvolvimento


                    // Reuses fs_record_depth and listFilePosition_Rec_Depth, which were just
                    // closed and cleared, as the read stream and index. The result is the last
                    // frame index, or a negative value when the file was not recorded or cannot be
                    // read.
                    numDepthFrame = PlayFileDepthGeneric_Open(record_pathDepth, ref fs_record_depth, ref listFilePosition_Rec_Depth, ref versionDepth);
                    if (numDepthFrame > 0)
                    {

                        // One table per Number_depthTables_per_second frames. Example: last index
                        // 299 with 30 per second gives (298 / 30) + 1 = 10, matching the loop
                        // below, which visits indexes 0, 30, …, 270. A take of one frame (last
                        // index 0) sets no count and maps nothing.
                        File_Mapping.AddCounting = ((numDepthFrame - 1) / MainWindow.Number_depthTables_per_second) + 1;
                    }
                    // Mapping runs off the calling thread; Close_RecordFile does not wait for it,
                    // and the progress loops below follow File_Mapping.AddCounting instead.
                    Thread thread_Mapping = new Thread(() =>
                    {
                        if (numDepthFrame > 0)
                        {

                            for (int i = 0; i < numDepthFrame; i = i + MainWindow.Number_depthTables_per_second)
                            {

                                KinectDrive.FrameDepth frameDepth = new KinectDrive.FrameDepth();
                                long timeStamp = 0;

                                // Jumps to the stored offset of the sampled frame, since only
                                // every Nth frame is mapped.
                                fs_record_depth.Seek(listFilePosition_Rec_Depth[i], SeekOrigin.Begin);

                                if (PlayFileGeneric_GetFrameDepth(versionDepth, ref frameDepth, fs_record_depth, ref timeStamp))
                                {

                                    // One depth-space point per color pixel, sized from the
                                    // sensor's color frame description.
                                    DepthSpacePoint[] recordColorToDepthArray_Aux = new DepthSpacePoint[MainWindow.MyKinectDrive.kinectSensor.ColorFrameSource.FrameDescription.Width * MainWindow.MyKinectDrive.kinectSensor.ColorFrameSource.FrameDescription.Height];

                                    MainWindow.MyKinectDrive.coordinateMapper.MapColorFrameToDepthSpace(frameDepth.data, recordColorToDepthArray_Aux);
                                    // controlThread lets only one Add_ColorToDepthTable run at a
                                    // time, so tables are appended in frame order while the next
                                    // frame is mapped. The loop polls every 100 ms until the
                                    // previous add has finished.
                                    while (controlThread == true)
                                    {
                                        Thread.Sleep(100);
                                    }
                                    controlThread = true;

                                    // Each add decrements AddCounting when done. The progress
                                    // popups count down on that value, and reaching zero tells
                                    // them every table is in the file.
                                    Thread a = new Thread(() =>
                                    {
                                        File_Mapping.Add_ColorToDepthTable(recordColorToDepthArray_Aux);
                                        File_Mapping.AddCounting--;
                                        controlThread = false;
                                    });
                                    a.Start();
                                }
                            }
                        }
                        // The read-back depth stream is closed only after the last table has been
                        // handed off, because the loop above reads from it.
                        if (fs_record_depth != null)
                        {
                            listFilePosition_Rec_Depth.Clear();
                            fs_record_depth.Close();
                            fs_record_depth.Dispose();
                            fs_record_depth = null;
                        }
                    });
                    thread_Mapping.Start();
                }

                // Finalising color depends on the mode: video mode has to encode the partial last
                // block first, and both modes may wait on the mapping thread before the window is
                // re-enabled.
                if (fs_record_color != null)
                {
                    if (MainWindow.VideoEncoding)
                    {

                        // The main window stays disabled until the background thread finishes
                        // encoding or mapping and re-enables it.
                        MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            MainWindow.myMainWindows.IsEnabled = false;
                        }));

                        Thread a;
                        // Frames left in the buffer (fewer than 64) become the last block. Its
                        // thread encodes them, waits for its turn to write, then appends the
                        // offset list, so the list is written after every earlier block.
                        if (numBufferFramesRecord > 0)
                        {
                            converterBlock++;
                            // Local copies are captured so the thread keeps this block's buffer
                            // and number after the static fields are reset below.
                            videoTheoraFrame[] converterBufferAux = converterBufferRecording;
                            long numBlock = converterBlock;
                            int numFramesInBuffer = numBufferFramesRecord;

                            convertingVideo = true;
                            Thread thread_end = new Thread(() =>
                            {
                                // The counter is raised inside the thread, so the progress
                                // sampling below sees it only once the thread has started, which
                                // is what the 500 ms sleep allows for.
                                lock (Lock_num_thread_encoder) { num_thread_encoder++; }
                                EncodecThread(numBlock, numFramesInBuffer, converterBufferAux);
                                lock (Lock_num_thread_encoder) { num_thread_encoder--; }



                                // ESCREVER A LISTA
                                long newPosition = fs_record_color.Position;
                                bFormatter.Serialize(fs_record_color, listFilePosition_Rec_color);
                                fs_record_color.Seek(0, SeekOrigin.Begin);
                                bFormatter.Deserialize(fs_record_color);
                                bFormatter.Serialize(fs_record_color, newPosition);
                                listFilePosition_Rec_color.Clear();
                                fs_record_color.Close();
                                fs_record_color.Dispose();
                                fs_record_color = null;
                            });
                            thread_end.Start();
                        }
                        else
                        {
                            // No partial block: the list is written once every running encoder
                            // thread has ended. Errors there are swallowed, so only the window
                            // restore below reports that this step has finished.
                            long numBlock = converterBlock;
                            int numFramesInBuffer = numBufferFramesRecord;

                            convertingVideo = true;
                            Thread thread_end = new Thread(() =>
                            {
                                try
                                {
                                    // Polls every 10 ms until the last full block has been encoded
                                    // and written.
                                    while (num_thread_encoder > 0)
                                    {
                                        Thread.Sleep(10);
                                    }

                                    // ESCREVER A LISTA
                                    long newPosition = fs_record_color.Position;
                                    bFormatter.Serialize(fs_record_color, listFilePosition_Rec_color);
                                    fs_record_color.Seek(0, SeekOrigin.Begin);
                                    bFormatter.Deserialize(fs_record_color);
                                    bFormatter.Serialize(fs_record_color, newPosition);
                                    listFilePosition_Rec_color.Clear();
                                    fs_record_color.Close();
                                    fs_record_color.Dispose();
                                    fs_record_color = null;
                                }
                                catch { }
                            });

                            thread_end.Start();
                        }

                        // Gives the threads just started time to register in num_thread_encoder
                        // before it is sampled for the progress maximum.
                        Thread.Sleep(500);
                        // The final thread already holds its own reference to the buffer, so the
                        // static buffer can be dropped here.
                        converterBufferRecording = null;
                        numBufferFramesRecord = 0;


                        // ENQUANTO NÃO FOR TERMINADO O ENCODER, MOSTRAR UMA BARRA DE PROGRESSO
                        converterMaxFrame = num_thread_encoder;
                        // The maximum is the number of encoder threads still running, and progress
                        // is how many of them have ended. Example: 3 running gives max 3; with one
                        // left, current is 2.
                        converterCurrentFrame = converterMaxFrame - num_thread_encoder;

                        VideoConvertProgress Popup = new VideoConvertProgress(converterMaxFrame);
                        Popup.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        Popup.Owner = MainWindow.myMainWindows;
                        Popup.Show();

                        // Waits for encoding, then for the mapping tables, closes the mapping
                        // file, waits until the synchronous part of Close_RecordFile has finished
                        // and no Comment window is open, and only then restores the UI and
                        // releases the close lock.
                        a = new Thread(() =>
                        {

                            // Polls every 100 ms and refreshes the count of finished encoder
                            // threads.
                            while (num_thread_encoder > 0)
                            {
                                converterCurrentFrame = converterMaxFrame - num_thread_encoder;
                                Thread.Sleep(100);
                            }

                            converterCurrentFrame = converterMaxFrame - num_thread_encoder;

                            // ENQUANTO NÃO FOR TERMINADO O MAPPING, MOSTRAR UMA BARRA DE PROGRESSO
                            if (File_Mapping.AddCounting > 0)
                            {
                                // The same popup switches to mapping progress. Example: 10 tables
                                // with 4 still queued shows 6 of 10.
                                convertingVideo = true;
                                Popup.ChangeTitle(Application.Current.TryFindResource("VideoConvertProgress_MappingData").ToString());
                                converterCurrentFrame = 0;
                                converterMaxFrame = File_Mapping.AddCounting;
                                converterCurrentFrame = converterMaxFrame - File_Mapping.AddCounting;

                                // Polls every 500 ms until the mapping thread has added every
                                // table.
                                while (File_Mapping.AddCounting > 0)
                                {
                                    converterCurrentFrame = converterMaxFrame - File_Mapping.AddCounting;
                                    Thread.Sleep(500);
                                }

                                converterCurrentFrame = converterMaxFrame - File_Mapping.AddCounting;
                                convertingVideo = false;
                            }
                            else {


                                // NAO FOI INICIALIZADO O COLOR TO DEPTH
                                convertingVideo = false;
                            }

                            // FECHAR FICHEIRO DO MAPPING
                            File_Mapping.CloseRecord_ColorToDepthTable();


                            // closing_RecordFile goes false only at the end of the synchronous
                            // close, so this loop also waits for the marker lists, CSV files and
                            // Info.txt to be written.
                            while (Comment.IsOpen || closing_RecordFile)
                            {
                                // ficheiro esta a ser usado
                                System.Threading.Thread.Sleep(100);
                            }



                            // Re-enables exit and the main window on its own UI thread and
                            // refocuses it; switching Topmost on and off brings the window to the
                            // front.
                            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                WorkSpace_Header.myWorkSpace_Header.BlockExit(false);
                                MainWindow.myMainWindows.IsEnabled = true;
                                Keyboard.Focus(MainWindow.myMainWindows);
                                MainWindow.myMainWindows.Activate();
                                MainWindow.myMainWindows.Topmost = true;
                                MainWindow.myMainWindows.Topmost = false;
                                MainWindow.myMainWindows.Focus();
                            }));
                            // Releases the close lock through the Dispatcher, so the exit runs on
                            // the same UI thread that entered it.
                            MainWindow.myMainWindows.Dispatcher.Invoke(() => {

                                Monitor.Exit(LockForCloseRecordFile);
                            });
                        });
                        a.Start();
                        // From here the background thread owns the lock release, so the catch
                        // block must not exit the lock.
                        releaseScheduled = true;
                    }
                    else
                    {
                        // ESCREVER A LISTA
                        long newPosition = fs_record_color.Position;
                        // Raw color mode: frames were written as they arrived, so the list can be
                        // appended at once on the calling thread.
                        bFormatter.Serialize(fs_record_color, listFilePosition_Rec_color);
                        fs_record_color.Seek(0, SeekOrigin.Begin);
                        bFormatter.Deserialize(fs_record_color);
                        bFormatter.Serialize(fs_record_color, newPosition);
                        listFilePosition_Rec_color.Clear();
                        fs_record_color.Close();
                        fs_record_color.Dispose();
                        fs_record_color = null;

                        // A positive AddCounting means the mapping thread has tables still to add,
                        // so a progress popup and a waiting thread are started.
                        if (File_Mapping.AddCounting > 0)
                        {
                            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                MainWindow.myMainWindows.IsEnabled = false;
                            }));
                            // Example: 8 tables queued gives max 8 and current 0, and current
                            // rises as AddCounting falls.
                            converterMaxFrame = File_Mapping.AddCounting;
                            converterCurrentFrame = converterMaxFrame - File_Mapping.AddCounting;
                            convertingVideo = true;

                            VideoConvertProgress Popup = new VideoConvertProgress(converterMaxFrame);
                            Popup.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            Popup.ChangeTitle(Application.Current.TryFindResource("VideoConvertProgress_MappingData").ToString());
                            Popup.Owner = MainWindow.myMainWindows;
                            Popup.Show();

                            // Waits for the mapping to finish, closes the mapping file, waits for
                            // the synchronous close and any Comment window, then restores the UI
                            // and releases the lock.
                            Thread a = new Thread(() =>
                            {

                                while (File_Mapping.AddCounting > 0)
                                {
                                    converterCurrentFrame = converterMaxFrame - File_Mapping.AddCounting;
                                    Thread.Sleep(500);
                                }

                                converterCurrentFrame = converterMaxFrame - File_Mapping.AddCounting;
                                convertingVideo = false;

                                // FECHAR FICHEIRO DO MAPPING
                                File_Mapping.CloseRecord_ColorToDepthTable();

                                while (Comment.IsOpen || closing_RecordFile)
                                {
                                    // ficheiro esta a ser usado
                                    System.Threading.Thread.Sleep(100);
                                }



                                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    WorkSpace_Header.myWorkSpace_Header.BlockExit(false);
                                    MainWindow.myMainWindows.IsEnabled = true;
                                    MainWindow.myMainWindows.Activate();
                                    MainWindow.myMainWindows.Focus();
                                    // The release sits inside the same dispatched action as the UI
                                    // restore, so it runs on the UI thread after the window is
                                    // enabled.
                                    Monitor.Exit(LockForCloseRecordFile);
                                }));
                            });
                            a.Start();
                            releaseScheduled = true;
                        }
                        else
                        {
                            // No mapping to wait for: the thread only waits for the synchronous
                            // close and any Comment window, then restores the UI and releases the
                            // lock.
                            Thread a = new Thread(() =>
                            {
                                while (Comment.IsOpen || closing_RecordFile)
                                {
                                    // ficheiro esta a ser usado
                                    System.Threading.Thread.Sleep(100);
                                }

                                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    WorkSpace_Header.myWorkSpace_Header.BlockExit(false);
                                    MainWindow.myMainWindows.IsEnabled = true;
                                    MainWindow.myMainWindows.Activate();
                                    Monitor.Exit(LockForCloseRecordFile);
                                }));
                            });
                            a.Start();
                            // The lock release is handed to the thread before the mapping file is
                            // closed here on the calling thread.
                            releaseScheduled = true;
                            // FECHAR FICHEIRO DO MAPPING
                            File_Mapping.CloseRecord_ColorToDepthTable();
                        }
                    }
                }
                else
                {
                    // Take without color: the same wait-and-release thread runs, and the mapping
                    // file is closed here.
                    Thread a = new Thread(() =>
                    {
                        while (Comment.IsOpen || closing_RecordFile)
                        {
                            // ficheiro esta a ser usado
                            System.Threading.Thread.Sleep(100);
                        }

                        MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            WorkSpace_Header.myWorkSpace_Header.BlockExit(false);
                            MainWindow.myMainWindows.IsEnabled = true;
                            MainWindow.myMainWindows.Activate();
                            Monitor.Exit(LockForCloseRecordFile);
                        }));
                    });
                    a.Start();
                    releaseScheduled = true;
                    // FECHAR FICHEIRO DO COLOR to DEPTH
                    File_Mapping.CloseRecord_ColorToDepthTable();
                }

                if (fs_record_marker != null)
                {

                    // Marker records are written by separate Marker_FileWriter calls. The loop
                    // waits for their count to equal the body frame count, giving up after 21
                    // sleeps of 500 ms (about 10.5 s), then writes whatever list exists.
                    int countWhileMarker = 0;
                    while (record_num_frame != record_num_frame_marker)
                    {
                        Thread.Sleep(500);
                        if (countWhileMarker == 20)
                        {
                            break;
                        }
                        countWhileMarker++;
                    }

                    long newPosition = fs_record_marker.Position;
                    bFormatter.Serialize(fs_record_marker, listFilePosition_Rec_Marker);
                    fs_record_marker.Seek(0, SeekOrigin.Begin);
                    bFormatter.Deserialize(fs_record_marker);
                    bFormatter.Serialize(fs_record_marker, newPosition);
                    listFilePosition_Rec_Marker.Clear();
                    fs_record_marker.Close();
                    fs_record_marker.Dispose();
                    fs_record_marker = null;
                }
                // The rod end point counter only advances when this stream is open, and the same
                // bounded wait applies.
                if (fs_record_marker_rodEndPoint != null)
                {

                    int countWhileMarker = 0;
                    while (record_num_frame != record_num_frame_markerRodEndPoint)
                    {
                        Thread.Sleep(500);
                        if (countWhileMarker == 20)
                        {
                            break;
                        }
                        countWhileMarker++;
                    }

                    long newPosition = fs_record_marker_rodEndPoint.Position;
                    bFormatter.Serialize(fs_record_marker_rodEndPoint, listFilePosition_Rec_MarkerRodEndPoint);
                    fs_record_marker_rodEndPoint.Seek(0, SeekOrigin.Begin);
                    bFormatter.Deserialize(fs_record_marker_rodEndPoint);
                    bFormatter.Serialize(fs_record_marker_rodEndPoint, newPosition);
                    listFilePosition_Rec_MarkerRodEndPoint.Clear();
                    fs_record_marker_rodEndPoint.Close();
                    fs_record_marker_rodEndPoint.Dispose();
                    fs_record_marker_rodEndPoint = null;
                }

                // Both CSV writers are closed and nulled here; Create_RecordFile creates new ones
                // for the next take.
                if (csvFileWriter != null)
                {
                    csvFileWriter.Close();
                    csvFileWriter.Dispose();
                    csvFileWriter = null;
                }
                if (csvFileWriter_BodyID != null)
                {
                    csvFileWriter_BodyID.Close();
                    csvFileWriter_BodyID.Dispose();
                    csvFileWriter_BodyID = null;
                }

                #region "Log Info "

                // Info.txt holds the sensor's unique id, the entry assembly version in four parts,
                // the two-letter language of the current culture and the machine name.
                string log_file = Path.Combine(BodyFile.Record_PathFolder, "Info.txt");
                TextWriter log = new StreamWriter(log_file);
                log.WriteLine("KINECT ID : " + MainWindow.MyKinectDrive.UniqueKinectId);
                // Build and MinorRevision are read from the entry assembly's version object for
                // the third and fourth parts.
                log.WriteLine("AKIRA VER.: " + Assembly.GetEntryAssembly().GetName().Version.Major.ToString() + "."
                    + Assembly.GetEntryAssembly().GetName().Version.Minor.ToString() + "."
                    + Assembly.GetEntryAssembly().GetName().Version.Build.ToString() + "."
                    + Assembly.GetEntryAssembly().GetName().Version.MinorRevision.ToString());
                log.WriteLine("REGION    : " + System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
                log.WriteLine("PC NAME   : " + System.Environment.MachineName);
                log.Close();
                #endregion

                try
                {
                    // The saved mode id is -3 when MainWindow.ActiveBodyLive is -3 and -2
                    // otherwise. Any failure writing FileState.info is ignored and the close goes
                    // on.
                    FileStateSave fileStateSave = new FileStateSave(Path.Combine(BodyFile.Record_PathFolder, "FileState.info"));
                    fileStateSave.fileStateInfo.ID_SlectedModo = MainWindow.ActiveBodyLive == -3 ? (short)-3 : (short)-2;
                    fileStateSave.Save();
                }
                catch { }

                
                // Lets the waiting background threads move on to restore the UI and release the
                // close lock.
                closing_RecordFile = false;
                WorkSpace.workSpace_View_Menu1.Dispatcher.Invoke(() => { WorkSpace.workSpace_View_Menu1.menuFile.IsEnabled = true; });
                WorkSpace.workSpace_View_Menu2.Dispatcher.Invoke(() => { WorkSpace.workSpace_View_Menu2.menuFile.IsEnabled = true; });
                QR_Reader_Helper.IsEnable = true;
                // The frame-interval stopwatch is stopped; Create_RecordFile restarts it for the
                // next take.
                Gwatch.Stop();

                // A missing body stream outranks an empty take, so a take with neither gives
                // ERROR.
                if (Error)
                {
                    return Close_RecordFile_Result.ERROR;
                }
                else if (record_num_frame_withBody == 0)
                {
                    return Close_RecordFile_Result.NO_BODY;
                }
                else
                {
                    return Close_RecordFile_Result.OK;
                }

            }
            catch (Exception Ex)
            {
                // Logs the exception and clears the closing flag so waiting threads can finish.
                // The lock is released here only when no thread has taken over that job.
                LogOut.WriteLine(Ex.Message + Environment.NewLine + Ex.StackTrace, LogOut.LogLevel.Debug);
                closing_RecordFile = false;
                if (!releaseScheduled)
                {
                    Monitor.Exit(LockForCloseRecordFile);
                }
                return Close_RecordFile_Result.ERROR;
            }

        }

        /// <summary>
        /// Runs the converter on a new thread. The flag is set before the thread starts, so callers
        /// see the conversion as running at once.
        /// </summary>
        public static void kcTokv_Theora_ConverterThread(string FilePathColor, string FilePathVideoTheora = null)
        {

            convertingVideo = true;
            Thread a = new Thread(() =>
            {
                kcTokv_Theora_Converter(FilePathColor, FilePathVideoTheora);
            });
            a.Start();

        }
        /// <summary>
        /// Rewrites a raw .kc color file as a Theora .kv file in 64-frame blocks encoded on
        /// parallel threads, then deletes the .kc file. It returns 0 on success, -1 when the source
        /// cannot be opened or a frame cannot be read, -2 when the destination or first frame
        /// fails, and -3 on a later failure. It uses the static fs_record_color and
        /// listFilePosition_Rec_color, the same fields a recording uses.
        /// </summary>
        public static int kcTokv_Theora_Converter(string FilePathColor, string FilePathVideoTheora = null)
        {
            // RecordingFileBinder is set on every formatter that reads, here and in the playback
            // methods; the formatters that only write do without it.
            BinaryFormatter bFormatter = new BinaryFormatter();
            bFormatter.Binder = new RecordingFileBinder();
            long numFrame_len;
            byte versionColor = 0;
            List<long> listFilePosition_convert = new List<long>();
            FileStream fs_convert_color = null;
            // Block numbering restarts at 1 so that EncodecThread's turn check starts with the
            // first block.
            converterBlock = 0;
            converterCurrentBlock = 1;
            converterCurrentBlockWrite = 1;


            try
            {
                // Returns the last frame index, or negative on failure; a .kc file whose header
                // was never patched is indexed by a scan instead.
                numFrame_len = PlayFileColorGeneric_Open(FilePathColor, ref fs_convert_color, ref listFilePosition_convert, ref versionColor);
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                convertingVideo = false;
                return -1; // ERRO AO ABRIR O FICHEIRO

            }

            if (numFrame_len < 0)
            {
                convertingVideo = false;
                return -1; // ERRO AO ABRIR O FICHEIRO
            }

            try
            {
                string destinationRecordColorFilePath;
                // Without an explicit target, everything after the last dot is replaced by kv.
                // Example: "take\Kinect-Color-x.kc" becomes "take\Kinect-Color-x.kv".
                if (FilePathVideoTheora == null)
                {
                    destinationRecordColorFilePath = FilePathColor.Remove(FilePathColor.LastIndexOf('.') + 1);
                    destinationRecordColorFilePath += "kv";
                }
                else
                {

                    destinationRecordColorFilePath = FilePathVideoTheora;
                }
                // FileMode.Create overwrites an existing .kv file of the same name.
                fs_record_color = new FileStream(destinationRecordColorFilePath, FileMode.Create);
               
                // The .kv file keeps the version byte of the source file, followed by the 0
                // placeholder patched at the end.
                bFormatter.Serialize(fs_record_color, versionColor);
                listFilePosition_Rec_color.Clear(); // A LISTA SERA ESCRITA NO FIM
                bFormatter.Serialize(fs_record_color, (long)0);


                // OBTER RESOLUÇÃO DE COR
                fs_convert_color.Seek(listFilePosition_convert[0], SeekOrigin.Begin);

                // Steps over the first frame's timestamp so the next two reads get its width and
                // height; a failure here gives -2 before any encoding starts.
                bFormatter.Deserialize(fs_convert_color);
                // ler a cor do primeiro frame para obter a altura e largura
                int frameColorWidth = (int)bFormatter.Deserialize(fs_convert_color); // Width
                int frameColorHeight = (int)bFormatter.Deserialize(fs_convert_color); // Height

              
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                convertingVideo = false;
                return -2; // ERRO AO ABRIR O FICHEIRO

            }
            // The progress maximum is the last frame index, and the encoder threads report
            // progress as blocks times 64.
            converterMaxFrame = numFrame_len;
            try
            {

                // IR PARA O INICIO
                int coutBufferframe = 0;
                // Rewinds to the first frame. The loop below then reads frames one after another,
                // relying on frames lying back to back in the file.
                fs_convert_color.Seek(listFilePosition_convert[0], SeekOrigin.Begin);
                // Each block gets its own array, because the encoder thread keeps and changes the
                // one it is handed.
                videoTheoraFrame[] converterBuffer_Aux = new videoTheoraFrame[64];


                // Runs from 0 up to and including the last index, so every frame is read. Example:
                // 130 frames (last index 129) make blocks of 64, 64 and 2.
                for (int i = 0; i <= numFrame_len; i++)
                {

                    // A new formatter is made for each frame; the RecordingFileBinder is set on it
                    // as on the other readers.
                    BinaryFormatter myBf = new BinaryFormatter();
                    myBf.Binder = new RecordingFileBinder();
                    lock (FileLockColor)
                    {
                        try
                        {
                            // Reads the four fields in the order the raw color writer used:
                            // timestamp, width, height, then LZ4 data.
                            converterBuffer_Aux[coutBufferframe].timeStamp = (long)myBf.Deserialize(fs_convert_color); ;
                            converterBuffer_Aux[coutBufferframe].frameColorWidth = (int)myBf.Deserialize(fs_convert_color); // Width
                            converterBuffer_Aux[coutBufferframe].frameColorHeight = (int)myBf.Deserialize(fs_convert_color); // Height
                            // Unwrap reverses the LZ4 Wrap used at record time, giving back raw
                            // BGR32 bytes.
                            converterBuffer_Aux[coutBufferframe].frameColorArray = LZ4.LZ4Codec.Unwrap((byte[])myBf.Deserialize(fs_convert_color), 0); // data
                        }
                        catch (Exception e)
                        {
                            LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                            return -1; // ERRO AO ABRIR O FICHEIRO
                        }
                    }

                    coutBufferframe++;
                    // A block is sent when it holds 64 frames, or at the last frame, which flushes
                    // a shorter final block.
                    if (coutBufferframe == 64 || i == numFrame_len)
                    {
                        // ESPERA ENQUANTO CORE/THREADS E RESTANTES THREADS SÃO UTILIZADAS (PARA NO MAXIMO 8 THREADS)
                        while (num_thread_encoder > MAX_NUM_THREAD_ENCODER)
                        {
                            Thread.Sleep(100);
                        }

                        converterBlock++;
                        // Copies taken before the thread starts, so the lambda keeps this block's
                        // buffer, number and size after the loop replaces them.
                        videoTheoraFrame[] converterBufferAux = converterBuffer_Aux;
                        long numBlock = converterBlock;
                        int numFramesInBuffer = coutBufferframe;


                        // Each block runs on its own thread; EncodecThread makes the threads write
                        // in block order whatever order they finish encoding in.
                        Thread threadEncoder = new Thread(() =>
                        {
                            lock (Lock_num_thread_encoder) { num_thread_encoder++; }
                            EncodecThread(numBlock, numFramesInBuffer, converterBufferAux);
                            lock (Lock_num_thread_encoder) { num_thread_encoder--; }
                            // Progress is measured in frames at block granularity, so the last
                            // block can push it past converterMaxFrame.
                            converterCurrentFrame = numBlock * 64;
                        });
                        threadEncoder.Start();

                        converterBuffer_Aux = new videoTheoraFrame[64];
                        coutBufferframe = 0;


                    }
                }
                // The pause gives the last encoder threads time to raise num_thread_encoder before
                // the zero check below.
                Thread.Sleep(1000);
                while (num_thread_encoder > 0)
                {
                    Thread.Sleep(100);
                }

                // ESCREVER A LISTA
                long newPosition = fs_record_color.Position;
                // Appends the offset list and patches the header, exactly as Close_RecordFile does
                // for every stream.
                bFormatter.Serialize(fs_record_color, listFilePosition_Rec_color);
                fs_record_color.Seek(0, SeekOrigin.Begin);
                bFormatter.Deserialize(fs_record_color);
                bFormatter.Serialize(fs_record_color, newPosition);
                listFilePosition_Rec_color.Clear();
                fs_record_color.Close();
                fs_record_color.Dispose();
                fs_record_color = null;


                // The source stream is closed before the delete below, which would fail while it
                // is open.
                if (fs_convert_color != null)
                {
                    fs_convert_color.Close();
                    fs_convert_color.Dispose();
                    listFilePosition_convert.Clear();
                    fs_convert_color = null;
                }

                // Only reached when every step above succeeded; the .kc file is then removed and
                // the .kv file replaces it.
                System.IO.File.Delete(FilePathColor);

                convertingVideo = false;
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                convertingVideo = false;
                return -3; // ERRO AO ABRIR O FICHEIRO

            }
            return 0;
        }


        /// <summary>
        /// Encodes one block and writes it in turn. Every frame is Theora-encoded with an encoder
        /// made for this block, and its pixels are replaced by the packet bytes. The thread then
        /// waits until converterCurrentBlockWrite equals its block number, writes its frames with
        /// their offsets, and passes the turn on. Example: if blocks 1, 2 and 3 finish encoding in
        /// the order 3, 1, 2, block 3 still writes last.
        /// </summary>
        private static void EncodecThread(long numBlock, int numFramesInBuffer, videoTheoraFrame[] myConverterBuffer)
        {
            int frameColorWidth = 0;
            int frameColorHeight = 0;
            long timeStamp = 0;
            byte[] frameColorArray = null;

            // Width and height come from the first frame; an empty block leaves them 0 and encodes
            // nothing.
            if (numFramesInBuffer != 0)
            {
                frameColorWidth = myConverterBuffer[0].frameColorWidth; // Width
                frameColorHeight = myConverterBuffer[0].frameColorHeight; // Height
            }

            CSharp_Theora.Encoder encoder = new CSharp_Theora.Encoder(frameColorWidth, frameColorHeight);
            // Encode fills this array with packets, and only the first packet of each frame is
            // kept.
            CSharp_Theora.TheoraPacket[] encodedImage = new CSharp_Theora.TheoraPacket[10];
            BinaryFormatter bFormatter = new BinaryFormatter();

            for (int i = 0; i < numFramesInBuffer; i++)
            {
                timeStamp = myConverterBuffer[i].timeStamp;
                frameColorWidth = myConverterBuffer[i].frameColorWidth;
                frameColorHeight = myConverterBuffer[i].frameColorHeight;
                frameColorArray = myConverterBuffer[i].frameColorArray;
                // The pixel array is pinned so its address can be passed to CreateFromBGR32, and
                // the pin is freed once Encode has returned.
                GCHandle pinnedArray = GCHandle.Alloc(frameColorArray, GCHandleType.Pinned);
                IntPtr pointer = pinnedArray.AddrOfPinnedObject();
                YCbCrImage encoderImage = YCbCrImage.CreateFromBGR32(pointer, frameColorWidth, frameColorHeight);
                encoder.Encode(encoderImage, encodedImage);
                // The buffer entry now holds the packet bytes, which are what gets written below.
                myConverterBuffer[i].frameColorArray = encodedImage[0].ToArray();
                pinnedArray.Free();
                encoderImage.Dispose();
            }
            encoder.Dispose();

            // ESPERAR A SUA VEZ PARA ESCREVER OS FRAMES
            converterCurrentBlock++;
            // Blocks are numbered in the order they were handed out, so waiting on this counter
            // keeps frames in file order.
            while (converterCurrentBlockWrite < numBlock)
            {
                Thread.Sleep(100);
            }

            // ESCREVER FRAMES CODIFICADOS
            for (int i = 0; i < numFramesInBuffer; i++)
            {
                // Offsets are appended while writing, so list index i stays frame i across blocks.
                listFilePosition_Rec_color.Add(fs_record_color.Position);

                bFormatter.Serialize(fs_record_color, myConverterBuffer[i].timeStamp);
                bFormatter.Serialize(fs_record_color, myConverterBuffer[i].frameColorWidth);
                bFormatter.Serialize(fs_record_color, myConverterBuffer[i].frameColorHeight);
                bFormatter.Serialize(fs_record_color, myConverterBuffer[i].frameColorArray); // data
            }

            // Lets the next block number write.
            converterCurrentBlockWrite++;
        }

        /// <summary>
        /// The sensor time span of the first frame, set when record_num_frame is 0.
        /// </summary>
        static TimeSpan init_timeSpan = new TimeSpan(0);

        /// <summary>
        /// Called once per captured frame. It copies the frame into a FrameBuffer, queues it and
        /// writes both CSV rows on the calling thread, then starts a writer thread for the file
        /// records and updates the counters. Record_BodyFrame uses csvFileWriter without checking
        /// it, so Create_RecordFile must have succeeded first.
        /// </summary>
        public static void Record_BodyFrame(long numRealFrameRecived, TimeSpan frameTimeSpan, KinectDrive.FrameColor frameColor, KinectDrive.FrameDepth frameDepth, KinectDrive.FrameIr frameIr, Vector4 floorClipPlane, ushort numBody, List<IReadOnlyDictionary<JointType, Joint>> listOfjoints, List<HandState> listHandLeftState, List<HandState> listHandRightState, List<IReadOnlyDictionary<JointType, JointOrientation>> listJoinOrientation)
        {

            FrameBuffer frame = new FrameBuffer();
            // The first frame of a take gets interval 0 and resets the wall-clock origin used by
            // RecordTime.
            if (record_num_frame == 0)
            {
                frame.timeWatch = 0;
                recordInitTime = DateTime.Now.TimeOfDay;
                init_timeSpan = frameTimeSpan;

            }
            else
            {
                // Milliseconds since the previous call, because Gwatch is restarted at the end of
                // every call.
                frame.timeWatch = Gwatch.ElapsedMilliseconds;
                recordTime = DateTime.Now.TimeOfDay.Subtract(recordInitTime);
            }


            // PROCESSAR OS FRAMES
            frame.frameDepthArray = frameDepth.data;
            // The depth and IR arrays are stored by reference; only the color picture is copied
            // into a new byte array below.
            frame.frameDepthHeight = frameDepth.height;
            frame.frameDepthWidth = frameDepth.width;
            frame.frameDepthMaxD = frameDepth.maxDepth;
            frame.frameDepthMinD = frameDepth.minDepth;

            frame.frameIrArray = frameIr.data;
            frame.frameIrHeight = frameIr.height;
            frame.frameIrWidth = frameIr.width;

            // Converts the frame to an ImageSource and freezes it so its pixels can be copied out.
            ImageSource auxColor = KinectDrive.FrameColorToBitmap(frameColor, true);
            auxColor.Freeze();
            // Bgr32 has 32 bits per pixel, so (32 + 7) / 8 = 4 bytes per pixel. Example: 1920×1080
            // gives 8,294,400 bytes.
            byte[] pixelColorFrame = new byte[(int)(auxColor.Width * auxColor.Height * ((PixelFormats.Bgr32.BitsPerPixel + 7) / 8))];
            // Rows are copied tightly packed, at 4 bytes per pixel times the width: 7680 bytes for
            // a width of 1920.
            int tride = (int)auxColor.Width * (PixelFormats.Bgr32.BitsPerPixel / 8);
            BitmapSource _bitmap = auxColor as BitmapSource;
            _bitmap.Freeze();
            _bitmap.CopyPixels(pixelColorFrame, tride, 0);
            frame.frameColorArray = pixelColorFrame;
            frame.frameColorHeight = (int)auxColor.Height;
            frame.frameColorWidth = (int)auxColor.Width;

            frame.numRealFrame = numRealFrameRecived;
            frame.timeSpan = frameTimeSpan;
            frame.florClipPlane = floorClipPlane;

            frame.numBody = numBody;
            frame.listOfjoints = listOfjoints;
            frame.listHandLeftState = listHandLeftState;
            frame.listHandRightState = listHandRightState;
            frame.listJoinOrientation = listJoinOrientation;



            // The queue is shared with the writer threads, which remove frames under the same
            // lock.
            lock (Lock_List_frameBuffer)
            {
                list_frameBuffer.Add(frame);

            }

            // csv_Body2 holds the frame number and body index for the body-ID file; csv_Body holds
            // the frame number and joint columns for the main CSV.
            CsvRow csv_Body2 = new CsvRow();
            CsvRow csv_Body = new CsvRow();
            csv_Body2.Add(record_num_frame.ToString());
            csv_Body.Add(record_num_frame.ToString());
            short bodyIndex = 0;

            if (listOfjoints != null)
            {
                // The chosen body index is forced to 0 when CalculateBodyID returns a negative
                // value or one past the end of the list, so it can always be used as an index.
                bodyIndex = KinectDrive.CalculateBodyID(0, listOfjoints);
                if (bodyIndex < 0)
                {
                    bodyIndex = 0;
                }
                if (listOfjoints.Count <= bodyIndex)
                {
                    bodyIndex = 0;
                }

                #region "Write CSV Body File"
                if (listOfjoints != null)
                {
                    if (listOfjoints.Count > 0)
                    {
                        IReadOnlyDictionary<JointType, Joint> joints = listOfjoints[bodyIndex];
                        // Joints are written in the dictionary's enumeration order, with five
                        // columns per joint: type, tracking state, X, Y and Z.
                        for (int j = 0; j < joints.Count; j++)
                        {
                            csv_Body.Add(joints.ElementAt(j).Value.JointType.ToString());
                            csv_Body.Add(joints.ElementAt(j).Value.TrackingState.ToString());
                            csv_Body.Add(joints.ElementAt(j).Value.Position.X.ToString());
                            csv_Body.Add(joints.ElementAt(j).Value.Position.Y.ToString());
                            csv_Body.Add(joints.ElementAt(j).Value.Position.Z.ToString());
                        }
                        // A body CSV row is written only for frames with at least one body; frames
                        // without one leave no row there.
                        csvFileWriter.WriteRow(csv_Body);
                        // The index is written counting from 1, so body 0 appears as 1.
                        csv_Body2.Add((bodyIndex + 1).ToString("N0"));
                    }
                }
                #endregion
            }


                // Frames without a body get an empty second column, so the body-ID file has a row
                // for every frame.
                if (csv_Body2.Count<2)
            {
                csv_Body2.Add("");
            }
            csvFileWriter_BodyID.WriteRow(csv_Body2);

            // One writer thread per frame. Each takes the oldest queued frame rather than its own,
            // so frames reach the files in arrival order even if the threads start out of order.
            Thread threadFrameWrite = new Thread(write_bufferFrame_Thread);
            threadFrameWrite.Start();
            // Restarted after this frame's interval has been taken, so the next frame measures
            // from here.
            Gwatch.Restart();

            record_num_frame++;
            // Feeds the NO_BODY result of Close_RecordFile.
            if (numBody > 0)
            {
                record_num_frame_withBody++;
            }
            // Handler exceptions are ignored so that a failing subscriber cannot stop recording.
            if (numBody == 0 && BodyFile.SendNoBodyDetected != null)
            {
                try
                {
                    BodyFile.SendNoBodyDetected();
                }
                catch { }
            }
        }

        /// <summary>
        /// Truncates towards zero instead of rounding, then formats with the given number of
        /// decimals in the current culture. Example: 17.209 with 2 gives 1720.9, truncated to 1720,
        /// then 17.20, shown as "17.20" or "17,20"; -0.129 gives "-0.12".
        /// </summary>
        private static string DecimalPlaceNoRounding(double d, int decimalPlaces = 2)
        {
            d *= Math.Pow(10, decimalPlaces);
            d = Math.Truncate(d);
            d /= Math.Pow(10, decimalPlaces);
            // The format takes the absolute value of decimalPlaces, so "F2" for 2.
            string format_number_put_zero = "{0:F" + Math.Abs(decimalPlaces).ToString() + "}";//2 decimal
            return string.Format(format_number_put_zero, d);//17,20 e 0,12
        }

        /// <summary>
        /// Number of frames filled in converterBufferRecording during a video-mode take; at 64 the
        /// block is handed to an encoder thread.
        /// </summary>
        static int numBufferFramesRecord = 0;
        static videoTheoraFrame[] converterBufferRecording = new videoTheoraFrame[64];

        /// <summary>
        /// Number of the last block handed to an encoder, shared by recording and the converter.
        /// </summary>
        static long converterBlock = 0;
        /// <summary>
        /// Counts blocks that have finished encoding.
        /// </summary>
        static long converterCurrentBlock = 0;
        /// <summary>
        /// Number of the block allowed to write next; EncodecThread waits for it and raises it once
        /// its block is written.
        /// </summary>
        static long converterCurrentBlockWrite = 0;
        /// <summary>
        /// Used only in the color open methods, to take a Theora header for the decoder, and
        /// disposed right after.
        /// </summary>
        static CSharp_Theora.Encoder encoder;
        /// <summary>
        /// Number of encoder threads running. It is changed under Lock_num_thread_encoder and
        /// polled by the close and convert paths to know when encoding has ended.
        /// </summary>
        static byte num_thread_encoder = 0;
        private static object Lock_num_thread_encoder = new object();

        /// <summary>
        /// FIFO of frames waiting for a writer thread; Record_BodyFrame adds at the end and writers
        /// take index 0.
        /// </summary>
        private static List<FrameBuffer> list_frameBuffer = new List<FrameBuffer>();
        /// <summary>
        /// Starts with one free slot, so only one writer thread, or Close_RecordFile's drain check,
        /// is inside the write section at a time.
        /// </summary>
        public static Semaphore Semaphore_frameBuffer = new Semaphore(1, 1);
        public static object Lock_List_frameBuffer = new object();

        /// <summary>
        /// Body of each per-frame writer thread. Inside the semaphore it removes the oldest queued
        /// frame and appends its depth, IR, color, body, 2D body and body-depth records, noting
        /// each record's offset before writing it. If the take has already closed (fs_record is
        /// null), the frame is removed and nothing is written.
        /// </summary>
        private static void write_bufferFrame_Thread()
        {
            // Waiting here puts the writers one after another, so records land in the files in
            // queue order.
            Semaphore_frameBuffer.WaitOne();
            FrameBuffer frameBuffer = new FrameBuffer();
            // A writer only starts after its frame was queued, and the semaphore lets one writer
            // remove at a time, so index 0 is present when read.
            lock (Lock_List_frameBuffer)
            {
                frameBuffer = list_frameBuffer[0];
                list_frameBuffer.RemoveAt(0);
            }


            if (fs_record != null)
            {
                // One formatter is reused for all streams of this frame.
                BinaryFormatter myBf = new BinaryFormatter();



                #region "Escrever Depth Buffer."
                if (fs_record_depth != null)
                {
                    // guarda a posição do frame!
                    listFilePosition_Rec_Depth.Add(fs_record_depth.Position);

                    // Depth record layout: interval (long), width, height, minimum and maximum
                    // depth as ushort, then LZ4-wrapped bytes. PlayFileGeneric_GetFrameDepth reads
                    // the same order.
                    myBf.Serialize(fs_record_depth, frameBuffer.timeWatch);
                    myBf.Serialize(fs_record_depth, frameBuffer.frameDepthWidth); // Width
                    myBf.Serialize(fs_record_depth, frameBuffer.frameDepthHeight); // Height
                    myBf.Serialize(fs_record_depth, (ushort)frameBuffer.frameDepthMinD); // Min Distance
                    myBf.Serialize(fs_record_depth, (ushort)frameBuffer.frameDepthMaxD); // Max Distance
                    // Each ushort becomes two bytes before compression.
                    byte[] frameDepthByte = Convert_ushortArray_to_byteArray(frameBuffer.frameDepthArray);
                    // Wrap stores the LZ4 result in the form that Unwrap(…, 0) reads back.
                    myBf.Serialize(fs_record_depth, LZ4.LZ4Codec.Wrap(frameDepthByte));
                }
                #endregion



                // DEPTH

                #region "Escrever Ir Buffer."
                if (fs_record_ir != null)
                {


                    // guarda a posição do frame!
                    listFilePosition_Rec_Ir.Add(fs_record_ir.Position);

                    // IR record layout: interval, width, height, then LZ4-wrapped bytes;
                    // PlayFileGeneric_GetFrameIr reads it back.
                    myBf.Serialize(fs_record_ir, frameBuffer.timeWatch);
                    myBf.Serialize(fs_record_ir, frameBuffer.frameIrWidth); // Width
                    myBf.Serialize(fs_record_ir, frameBuffer.frameIrHeight); // Height
                    byte[] frameIrByte = Convert_ushortArray_to_byteArray(frameBuffer.frameIrArray);
                    myBf.Serialize(fs_record_ir, LZ4.LZ4Codec.Wrap(frameIrByte));

                }
                #endregion
                // IR


                #region "Escrever Color Buffer."
                if (fs_record_color != null)
                {


                    // guarda a posição do frame!
                    if (MainWindow.VideoEncoding == false)
                    {

                        // Raw color record layout: interval, width, height, then LZ4-wrapped BGR32
                        // bytes, the order that PlayFileGeneric_GetFrameColor and the converter
                        // read.
                        listFilePosition_Rec_color.Add(fs_record_color.Position);
                        myBf.Serialize(fs_record_color, frameBuffer.timeWatch);
                        myBf.Serialize(fs_record_color, frameBuffer.frameColorWidth); // Width
                        myBf.Serialize(fs_record_color, frameBuffer.frameColorHeight); // Height

                        // The bytes were copied out of the bitmap in Record_BodyFrame, so this
                        // frame owns them.
                        myBf.Serialize(fs_record_color, LZ4.LZ4Codec.Wrap(frameBuffer.frameColorArray));
                    }
                    else
                    {


                        // Video mode writes nothing here: the frame goes into the 64-slot buffer,
                        // and its offset is added only when EncodecThread writes the encoded
                        // block.
                        lock (FileLockColor)
                        {
                            try
                            {
                                //Guardar frame por block de 64 para posterior conversão
                                converterBufferRecording[numBufferFramesRecord].timeStamp = frameBuffer.timeWatch;
                                converterBufferRecording[numBufferFramesRecord].frameColorWidth = frameBuffer.frameColorWidth; // Width
                                converterBufferRecording[numBufferFramesRecord].frameColorHeight = frameBuffer.frameColorHeight; // Height
                                converterBufferRecording[numBufferFramesRecord].frameColorArray = frameBuffer.frameColorArray; // data
                            }
                            catch (Exception e)
                            {
                                // If the buffer cannot take the frame, the semaphore is released
                                // and the writer returns, so no body, 2D or body-depth record is
                                // written for this frame.
                                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                                Semaphore_frameBuffer.Release();
                                return;
                            }
                        }
                        numBufferFramesRecord++;
                        // At 64 frames the block is handed to an encoder thread and a new buffer
                        // starts.
                        if (numBufferFramesRecord == 64)
                        {
                            converterBlock++;
                            // Local copies keep this block's buffer and number for the thread
                            // after the static fields are reset.
                            videoTheoraFrame[] converterBufferAux = converterBufferRecording;
                            long numBlock = converterBlock;
                            int numFramesInBuffer = numBufferFramesRecord;

                            Thread threadEncoder = new Thread(() =>
                            {
                                lock (Lock_num_thread_encoder) { num_thread_encoder++; }
                                EncodecThread(numBlock, numFramesInBuffer, converterBufferAux);
                                lock (Lock_num_thread_encoder) { num_thread_encoder--; }
                                converterCurrentFrame = numBlock * 64;
                            });
                            // Lowest priority puts encoding behind the other threads of the
                            // process.
                            threadEncoder.Priority = ThreadPriority.Lowest;
                            threadEncoder.Start();

                            // A new buffer is needed because the encoder thread keeps and changes
                            // the old one.
                            converterBufferRecording = new videoTheoraFrame[64];
                            numBufferFramesRecord = 0;
                        }
                    }
                }
                #endregion




                #region "Escrever Buffer do FrameStream"
                // guarda a posição do frame!
                listFilePosition_Rec.Add(fs_record.Position);

                // Body record layout: interval, sensor frame number, sensor time span, floor clip
                // plane, body count, then per body its joints, left hand state, right hand state
                // and joint orientations. PlayFileGeneric_GetFrame reads the same sequence.
                myBf.Serialize(fs_record, frameBuffer.timeWatch);
                myBf.Serialize(fs_record, frameBuffer.numRealFrame); // num Frames Real
                myBf.Serialize(fs_record, frameBuffer.timeSpan); // TimeStamp
                myBf.Serialize(fs_record, frameBuffer.florClipPlane);

                // The body count is written ahead of the per-body data and tells the reader how
                // many body groups follow.
                myBf.Serialize(fs_record, frameBuffer.numBody); // NumBody

                // The 2D body record is the body count followed by one dictionary of 2D points per
                // body, made by Body2D_Helper from the 3D joints.
                listFilePosition_Rec_Body2D.Add(fs_record_Body2D.Position);
                myBf.Serialize(fs_record_Body2D, frameBuffer.numBody); // NumBody
                // The four lists are indexed 0 to numBody - 1, so each must hold at least numBody
                // entries.
                for (ushort i = 0; i < frameBuffer.numBody; i++) // Joints
                {
                    myBf.Serialize(fs_record, frameBuffer.listOfjoints[i]); // Escrever no ficheiro

                    //Body 2D!
                    myBf.Serialize(fs_record_Body2D, Body2D_Helper.Get2D_PointsFrom3D(frameBuffer.listOfjoints[i]));

                    // Hand states and orientations follow each body's joints in this order;
                    // changing it breaks every reader of existing files.
                    myBf.Serialize(fs_record, frameBuffer.listHandLeftState[i]); // Escrever no ficheiro
                    myBf.Serialize(fs_record, frameBuffer.listHandRightState[i]); // Escrever no ficheiro
                    myBf.Serialize(fs_record, frameBuffer.listJoinOrientation[i]); // Escrever no ficheiro
                }

                // Body Depth 2D!
                listFilePosition_Rec_BodyDepth.Add(fs_record_BodyDepth.Position);
                // The body-depth record follows the same shape as the 2D record, with points from
                // BodyDepth_Helper.
                myBf.Serialize(fs_record_BodyDepth, frameBuffer.numBody); // NumBody
                for (ushort i = 0; i < frameBuffer.numBody; i++) // Joints
                {
                    // Mapped from the same 3D joints as the 2D record, one dictionary per body.
                    myBf.Serialize(fs_record_BodyDepth, BodyDepth_Helper.Get2D_PointsFrom3D(frameBuffer.listOfjoints[i]));
                }
                #endregion


            }


            // Frees the write section for the next writer or for Close_RecordFile's drain check.
            Semaphore_frameBuffer.Release();

        }

        /// <summary>
        /// Writes one marker record per call, and one rod end point record when that stream is
        /// open. A null marker writes empty lists, so every frame still gets a record and marker
        /// frame i keeps lining up with body frame i.
        /// </summary>
        public static void Marker_FileWriter(HpgHough marker_detected)
        {
            BinaryFormatter myBf = new BinaryFormatter();

            // The counter at the end advances even when no marker stream is open.
            if (fs_record_marker != null)
            {


                // guarda a posição do frame!
                listFilePosition_Rec_Marker.Add(fs_record_marker.Position);

                // The marker record is a timestamp slot followed by the four line and point lists
                // that PlayFileGeneric_GetFrameMarker reads.
                if (marker_detected != null)
                {

                    // The timestamp slot is written as 0 for marker frames.
                    myBf.Serialize(fs_record_marker, (long)0);
                    myBf.Serialize(fs_record_marker, marker_detected.list_line3D); // Escrever no ficheiro
                    myBf.Serialize(fs_record_marker, marker_detected.list_lineColor); // Escrever no ficheiro
                    myBf.Serialize(fs_record_marker, marker_detected.list_lineDepth); // Escrever no ficheiro
                    myBf.Serialize(fs_record_marker, marker_detected.list_points2D); // Escrever no ficheiro



                    // Rod end point record: three point lists, then for version 4 or more the
                    // initial tape points and the length.
                    if (fs_record_marker_rodEndPoint != null)
                    {

                        // guarda a posição do frame!
                        listFilePosition_Rec_MarkerRodEndPoint.Add(fs_record_marker_rodEndPoint.Position);

                        // Written in the order PlayFileGeneric_GetFrameMarkerRodEndPoint reads,
                        // with the version 4 fields last.
                        myBf.Serialize(fs_record_marker_rodEndPoint, marker_detected.list_rodEndPoint3D); // Escrever no ficheiro
                        myBf.Serialize(fs_record_marker_rodEndPoint, marker_detected.list_rodEndPointColor); // Escrever no ficheiro
                        myBf.Serialize(fs_record_marker_rodEndPoint, marker_detected.list_rodEndPointDepth); // Escrever no ficheiro
                        // Tied to the version byte in this file's header, so readers know whether
                        // the last two fields exist.
                        if (_markerRodEndPoint_version >= 4) {
                            myBf.Serialize(fs_record_marker_rodEndPoint, marker_detected.list_rodEndPointInitTape); // Escrever no ficheiro
                            myBf.Serialize(fs_record_marker_rodEndPoint, marker_detected.RodEndPointLength); // Escrever no ficheiro
                        }
                        // Close_RecordFile waits for this count to reach the body frame count.
                        record_num_frame_markerRodEndPoint++;
                    }
                }
                else
                {
                    // Empty lists keep the record shape identical to a detected frame, so the
                    // reader needs no special case.
                    myBf.Serialize(fs_record_marker, (long)0);
                    myBf.Serialize(fs_record_marker, new List<HpgLine>());
                    myBf.Serialize(fs_record_marker, new List<HpgLine>());
                    myBf.Serialize(fs_record_marker, new List<HpgLine>());
                    myBf.Serialize(fs_record_marker, new List<HpgPoint[]>());

                    if (fs_record_marker_rodEndPoint != null)
                    {


                        // guarda a posição do frame!
                        listFilePosition_Rec_MarkerRodEndPoint.Add(fs_record_marker_rodEndPoint.Position);
                        // Empty point lists, plus an empty tape list and length -1 in version 4 or
                        // later.
                        myBf.Serialize(fs_record_marker_rodEndPoint, new List<HpgPoint>());
                        myBf.Serialize(fs_record_marker_rodEndPoint, new List<HpgPoint>());
                        myBf.Serialize(fs_record_marker_rodEndPoint, new List<HpgPoint>());
                        if (_markerRodEndPoint_version >= 4) {
                            myBf.Serialize(fs_record_marker_rodEndPoint, new List<HpgPoint>()); // Escrever no ficheiro
                            // -1 is the length used for a frame without a marker; the reader also
                            // sets -1 for files older than version 4.
                            myBf.Serialize(fs_record_marker_rodEndPoint, -1); // Escrever no ficheiro
                        }
                        record_num_frame_markerRodEndPoint++;
                    }
                }
            }
            // Counts every call, including calls made while the marker stream is closed.
            record_num_frame_marker++;
        }


        /// <summary>
        /// Merged color-to-depth mapping of the current take; Create_RecordFile resets it to null.
        /// </summary>
        static DepthSpacePoint[] recordColorToDepthArray = null;
        /// <summary>
        /// Merges one mapping into the stored one. The first call copies it, and later calls fill
        /// only components still negative. X and Y are handled separately: stored (-1, 5) and new
        /// (3, 7) give (3, 5). Later arrays must be at least as long as the first.
        /// </summary>
        public static void Add_ColorToDepthArray(DepthSpacePoint[] ColorToDepthArray)
        {

            // The array length is fixed by the first mapping received after Create_RecordFile.
            if (recordColorToDepthArray == null)
            {
                recordColorToDepthArray = new DepthSpacePoint[ColorToDepthArray.Length];
                for (int i = 0; i < recordColorToDepthArray.Length; i++)
                {
                    recordColorToDepthArray[i].X = ColorToDepthArray[i].X;
                    recordColorToDepthArray[i].Y = ColorToDepthArray[i].Y;
                }
            }
            else
            {
                for (int i = 0; i < recordColorToDepthArray.Length; i++)
                {
                    // A negative component counts as not yet mapped, so a valid value already
                    // stored is never overwritten.
                    if (recordColorToDepthArray[i].X < 0)
                    {
                        recordColorToDepthArray[i].X = ColorToDepthArray[i].X;
                    }
                    if (recordColorToDepthArray[i].Y < 0)
                    {
                        recordColorToDepthArray[i].Y = ColorToDepthArray[i].Y;
                    }
                }
            }

            // Counts every merge.
            record_num_frame_depthTables++;
        }

        #endregion

        #region "Conversão unshort array to byte array"

        // Depth array to byte array

        static byte[] Convert_ushortArray_to_byteArray(ushort[] ushortArray)
        {
            // Two bytes per sample in the machine's byte order (little-endian on x86 and x64).
            // Example: 0x1234 becomes 0x34 then 0x12.
            byte[] byteArrayAux = new byte[ushortArray.Length * 2];
            for (int count = 0; count < ushortArray.Length; count++)
            {
                // GetBytes returns two bytes for a ushort, copied to slots 2i and 2i + 1.
                byte[] AuxbyteArray = System.BitConverter.GetBytes(ushortArray[count]);
                byteArrayAux[(count * 2)] = AuxbyteArray[0];
                byteArrayAux[(count * 2) + 1] = AuxbyteArray[1];
            }
            return byteArrayAux;
        }

        /// <summary>
        /// Reverse of the conversion above, reading two bytes per value. An odd trailing byte is
        /// ignored: 5 bytes give 2 values.
        /// </summary>
        static ushort[] Convert_byteArray_to_ushortArray(byte[] byteArray)
        {
            ushort[] ushortArrayAux = new ushort[byteArray.Length / 2];
            for (int count = 0; count < ushortArrayAux.Length; count++)
            {
                // ToUInt16 reads the pair at offset 2i in machine byte order, matching how the
                // samples were written.
                ushort Aux = System.BitConverter.ToUInt16(byteArray, (count * 2));
                ushortArrayAux[count] = Aux;
            }
            return ushortArrayAux;
        }



        #endregion

        #region "Funcoes para abrir, fechar e ler ficheiro. Vão ser usadas para reconstruir a imagem OpenGL + Video Aquisição"

        /// <summary>
        /// fileName is a take folder path. The 21 characters after the last backslash are the
        /// timestamp name that Create_RecordFile gave both the folder and its files. Example:
        /// folder X\N with a 21-character N opens X\N\Kinect-Body-N.kb. A folder name shorter than
        /// 21 characters makes Substring throw.
        /// </summary>
        public static long PlayFile_Open(string fileName)
        {

            // Only '\\' is treated as a separator here.
            string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
            string path = Path.Combine(fileName, "Kinect-Body-" + fileName_final + ".kb");
            // Returns the last frame index on success, -1 on an open or read failure or an
            // unpatched header, and -2 on a version mismatch.
            return PlayFileGeneric_Open(path, ref fs_play, ref listFilePosition_play, ref version_Play);
        }
        /// <summary>
        /// Slot 2 counterpart: same file name, separate stream and list, but the same version_Play
        /// field.
        /// </summary>
        public static long PlayFile2_Open(string fileName)
        {

            string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
            string path = Path.Combine(fileName, "Kinect-Body-" + fileName_final + ".kb");
            return PlayFileGeneric_Open(path, ref fs_play2, ref listFilePosition_play2, ref version_Play);
        }


        /// <summary>
        /// The 2D body stream has its own offset list, read with the same checks as the body
        /// stream.
        /// </summary>
        public static long PlayFile_Body2D_Open(string fileName)
        {

            string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
            string path = Path.Combine(fileName, "Kinect-Body2D-" + fileName_final + ".kb");
            return PlayFileBody2DGeneric_Open(path, ref fs_play_Body2D, ref listFilePosition_play_Body2D, ref version_Play);
        }
        public static long PlayFile2_Body2D_Open(string fileName)
        {

            string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
            string path = Path.Combine(fileName, "Kinect-Body2D-" + fileName_final + ".kb");
            return PlayFileBody2DGeneric_Open(path, ref fs_play2_Body2D, ref listFilePosition_play2_Body2D, ref version_Play);
        }

        /// <summary>
        /// Depth-space body joints of the same take, opened like the 2D stream.
        /// </summary>
        public static long PlayFile_BodyDepth_Open(string fileName)
        {

            string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
            string path = Path.Combine(fileName, "Kinect-BodyDepth-" + fileName_final + ".kb");
            return PlayFileBodyDepthGeneric_Open(path, ref fs_play_BodyDepth, ref listFilePosition_play_BodyDepth, ref version_Play);
        }
        public static long PlayFile2_BodyDepth_Open(string fileName)
        {

            string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
            string path = Path.Combine(fileName, "Kinect-BodyDepth-" + fileName_final + ".kb");
            return PlayFileBodyDepthGeneric_Open(path, ref fs_play2_BodyDepth, ref listFilePosition_play2_BodyDepth, ref version_Play);
        }

        /// <summary>
        /// Opens a second take's body stream for comparison; its version byte goes to
        /// version_Compare.
        /// </summary>
        public static long CompareFile_Open(string fileName)
        {

            string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
            string path = Path.Combine(fileName, "Kinect-Body-" + fileName_final + ".kb");
            return PlayFileGeneric_Open(path, ref fs_compare, ref listFilePosition_compare, ref version_Compare);
        }

        /// <summary>
        /// Depth stream of the take; the result is the last frame index or a negative error code.
        /// </summary>
        public static long PlayFileDepth_Open(string fileName)
        {

            string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
            string path = Path.Combine(fileName, "Kinect-Depth-" + fileName_final + ".kd");
            return PlayFileDepthGeneric_Open(path, ref fs_play_Depth, ref listFilePosition_play_Depth, ref version_Play);
        }
        public static long PlayFileDepth2_Open(string fileName)
        {

            string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
            string path = Path.Combine(fileName, "Kinect-Depth-" + fileName_final + ".kd");
            return PlayFileDepthGeneric_Open(path, ref fs_play_Depth2, ref listFilePosition_play_Depth2, ref version_Play);
        }

        /// <summary>
        /// IR stream, opened with PlayFileIrGeneric_Open; a header read failure there throws
        /// instead of returning a code.
        /// </summary>
        public static long PlayFileIr_Open(string fileName)
        {

            string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
            string path = Path.Combine(fileName, "Kinect-Ir-" + fileName_final + ".ki");
            return PlayFileIrGeneric_Open(path, ref fs_play_Ir, ref listFilePosition_play_Ir, ref version_Play);
        }
        public static long PlayFileIr2_Open(string fileName)
        {

            string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
            string path = Path.Combine(fileName, "Kinect-Ir-" + fileName_final + ".ki");
            return PlayFileIrGeneric_Open(path, ref fs_play_Ir2, ref listFilePosition_play_Ir2, ref version_Play);
        }

        /// <summary>
        /// Tries the raw .kc file first. If it gives any negative result, it opens the .kv file
        /// instead and builds the Theora decoder and frame buffer for slot 1; afterwards only one
        /// of fs_play_color and fs_play_video is open.
        /// </summary>
        public static long PlayFileColor_Open(string fileName)
        {

            string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
            string path = Path.Combine(fileName, "Kinect-Color-" + fileName_final + ".kc");
            long resultado = PlayFileColorGeneric_Open(path, ref fs_play_color, ref listFilePosition_play_color, ref version_Play);

            // A missing .kc file returns -1 without throwing, which sends control to the .kv
            // attempt.
            if (resultado < 0)
            {
                path = Path.Combine(fileName, "Kinect-Color-" + fileName_final + ".kv");
                resultado = PlayFileColorGeneric_Open(path, ref fs_play_video, ref listFilePosition_play_color, ref version_Play);
                if (resultado < 0)
                {
                    return resultado;
                }
                try
                {
                    BinaryFormatter bFormatter = new BinaryFormatter();
                    bFormatter.Binder = new RecordingFileBinder();
                    // Reads the first frame's width and height, stepping over its timestamp, to
                    // size the decoder.
                    fs_play_video.Seek(listFilePosition_play_color[0], SeekOrigin.Begin);
                    bFormatter.Deserialize(fs_play_video);
                    int frameColorWidth = (int)bFormatter.Deserialize(fs_play_video); // Width
                    int frameColorHeight = (int)bFormatter.Deserialize(fs_play_video); // Height

                    // The encoder serves only to supply the Theora header the decoder needs, and
                    // is disposed at once.
                    encoder = new CSharp_Theora.Encoder(frameColorWidth, frameColorHeight);
                    decoder1 = new CSharp_Theora.Decoder(frameColorWidth, frameColorHeight, encoder.GetHeader());
                    decodedImage1 = new YCbCrImageDecoder(frameColorWidth, frameColorHeight);
                    encoder.Dispose();

                    // The frame buffer gets the open .kv stream, the shared offset list, the slot
                    // number and the width; PlayFile_GetFrameColorIndex then takes color frames
                    // from it.
                    theoraPlayer_FrameBuffer1 = new TheoraPlayer_FrameBuffer(fs_play_video, listFilePosition_play_color, 1, frameColorWidth);

                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return -1L;
                }
            }
            return resultado;
        }
        /// <summary>
        /// Slot 2 counterpart, filling fs_play_color2 or fs_play_video2, decoder2 and
        /// theoraPlayer_FrameBuffer2.
        /// </summary>
        public static long PlayFileColor2_Open(string fileName)
        {

            string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
            string path = Path.Combine(fileName, "Kinect-Color-" + fileName_final + ".kc");
            long resultado = PlayFileColorGeneric_Open(path, ref fs_play_color2, ref listFilePosition_play_color2, ref version_Play);
            if (resultado < 0)
            {
                path = Path.Combine(fileName, "Kinect-Color-" + fileName_final + ".kv");
                resultado = PlayFileColorGeneric_Open(path, ref fs_play_video2, ref listFilePosition_play_color2, ref version_Play);
                if (resultado < 0)
                {
                    return resultado;
                }
                try
                {
                    BinaryFormatter bFormatter = new BinaryFormatter();
                    bFormatter.Binder = new RecordingFileBinder();
                    fs_play_video2.Seek(listFilePosition_play_color2[0], SeekOrigin.Begin);
                    bFormatter.Deserialize(fs_play_video2);
                    int frameColorWidth = (int)bFormatter.Deserialize(fs_play_video2); // Width
                    int frameColorHeight = (int)bFormatter.Deserialize(fs_play_video2); // Height

                    encoder = new CSharp_Theora.Encoder(frameColorWidth, frameColorHeight);
                    decoder2 = new CSharp_Theora.Decoder(frameColorWidth, frameColorHeight, encoder.GetHeader());
                    decodedImage2 = new YCbCrImageDecoder(frameColorWidth, frameColorHeight);
                    encoder.Dispose();

                    theoraPlayer_FrameBuffer2 = new TheoraPlayer_FrameBuffer(fs_play_video2, listFilePosition_play_color2, 2, frameColorWidth);

                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return -1L;
                }
            }
            return resultado;
        }

        /// <summary>
        /// The rod end point file is optional and is opened first when it exists, with its result
        /// ignored; the marker file's result is what the method returns.
        /// </summary>
        public static long PlayFileMarker_Open(string fileName)
        {

            string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
            string pathRodEndPoint = Path.Combine(fileName, "Kinect-MarkerRodEndPoint-" + fileName_final + ".km");
            if (File.Exists(pathRodEndPoint))
            {
                PlayFileMarkerGeneric_Open(pathRodEndPoint, ref fs_play_marker_rodEndPoint, ref listFilePosition_play_MarkerRodEndPoint, ref _markerRodEndPoint_version_Play1);
            }
            string path = Path.Combine(fileName, "Kinect-Marker-" + fileName_final + ".km");
            return PlayFileMarkerGeneric_Open(path, ref fs_play_Marker, ref listFilePosition_play_Marker, ref version_Play);
        }
        /// <summary>
        /// Slot 2 counterpart with its own rod end point version field.
        /// </summary>
        public static long PlayFileMarker2_Open(string fileName)
        {

            string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
            string pathRodEndPoint = Path.Combine(fileName, "Kinect-MarkerRodEndPoint-" + fileName_final + ".km");
            if (File.Exists(pathRodEndPoint))
            {
                PlayFileMarkerGeneric_Open(pathRodEndPoint, ref fs_play_marker_rodEndPoint2, ref listFilePosition_play_MarkerRodEndPoint2, ref _markerRodEndPoint_version_Play2);
            }
            string path = Path.Combine(fileName, "Kinect-Marker-" + fileName_final + ".km");
            return PlayFileMarkerGeneric_Open(path, ref fs_play_Marker2, ref listFilePosition_play_Marker2, ref version_Play);
        }

        /// <summary>
        /// Returns the BinaryFormatter bytes of obj, or null for a null object.
        /// </summary>
        public static byte[] ObjectToByteArray(object obj)
        {
            if (obj == null)
            {
                return null;
            }
            BinaryFormatter bFormatter = new BinaryFormatter();
            MemoryStream memoryStream = new MemoryStream();
            bFormatter.Serialize(memoryStream, obj);
            return memoryStream.ToArray();
        }

        /// <summary>
        /// Copies the bytes into a memory stream, rewinds it and deserializes through
        /// RecordingFileBinder. A null array throws.
        /// </summary>
        public static object ByteArrayToObject(byte[] arrBytes)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryFormatter bFormatter = new BinaryFormatter();
            bFormatter.Binder = new RecordingFileBinder();
            memoryStream.Write(arrBytes, 0, arrBytes.Length);
            memoryStream.Seek(0, SeekOrigin.Begin);
            object obj = bFormatter.Deserialize(memoryStream);
            return obj;
        }

        /// <summary>
        /// Loads the slot 1 color-to-depth mapping file and publishes its two arrays to
        /// File_Mapping. It returns 0 on success, -1 when the file is missing or unreadable, and -2
        /// when its version byte differs from version.
        /// </summary>
        public static long PlayFileColorToDepthArray_Open1(string fileName)
        {
            try
            {
                DepthSpacePoint[] colorToDepthMappingArray1 = null;
                PointF[] depthFrameToCameraSpaceTable1 = null;

                string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
                // Uses the same 21-character take name as the stream files.
                string path = Path.Combine(fileName, "Kinect-DepthToColorArray-" + fileName_final + ".mapping");
                try
                {
                    if (File.Exists(path))
                    {
                        fs_play_depthToColorMapping = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                    }
                    else
                    {
                        return -1L;
                    }
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return -1L;
                }

                BinaryFormatter bFormatter = new BinaryFormatter();
                bFormatter.Binder = new RecordingFileBinder();

                // The stream is left open on a version mismatch; PlayFile_ColorToDepthArray_Close
                // closes it.
                byte versionMapping = (byte)bFormatter.Deserialize(fs_play_depthToColorMapping);//version
                if (versionMapping != version)
                {
                    return -2L;
                }
                byte[] colorToDepthMappingArray_byteArray = (byte[])bFormatter.Deserialize(fs_play_depthToColorMapping);
                // Each point takes 8 bytes, an X int32 then a Y int32. Example: 16 bytes give 2
                // points.
                colorToDepthMappingArray1 = new DepthSpacePoint[colorToDepthMappingArray_byteArray.Length / 4 / 2];

                for (int i = 0; i < colorToDepthMappingArray1.Length; i++)
                {
                    // Point i's X is at byte 8i and its Y at 8i + 4; the int32 values are
                    // converted to the point's float coordinates.
                    colorToDepthMappingArray1[i].Y = BitConverter.ToInt32(colorToDepthMappingArray_byteArray, (i * 2 + 1) * 4);
                    colorToDepthMappingArray1[i].X = BitConverter.ToInt32(colorToDepthMappingArray_byteArray, (i * 2 + 0) * 4);
                }
                // The camera-space table is stored as its own serialized byte array nested in the
                // stream.
                depthFrameToCameraSpaceTable1 = (PointF[])ByteArrayToObject((byte[])bFormatter.Deserialize(fs_play_depthToColorMapping));


                // Slot 1 playback reads the tables from these File_Mapping fields; the close
                // method sets them back to null.
                File_Mapping.colorToDepthMappingArray_play1 = colorToDepthMappingArray1;
                File_Mapping.depthFrameToCameraSpaceTable1_play1 = depthFrameToCameraSpaceTable1;
            }

            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                return -1L;
            }

            return 0L;
        }
        /// <summary>
        /// Slot 2 counterpart, filling File_Mapping's play2 fields.
        /// </summary>
        public static long PlayFileColorToDepthArray_Open2(string fileName)
        {
            try
            {
                DepthSpacePoint[] colorToDepthMappingArray2 = null;
                PointF[] depthFrameToCameraSpaceTable2 = null;

                string fileName_final = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
                string path = Path.Combine(fileName, "Kinect-DepthToColorArray-" + fileName_final + ".mapping");
                try
                {
                    if (File.Exists(path))
                    {
                        fs_play2_depthToColorMapping = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                    }
                    else
                    {
                        return -1L;
                    }
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return -1L;
                }

                BinaryFormatter bFormatter = new BinaryFormatter();
                bFormatter.Binder = new RecordingFileBinder();

                byte versionMapping = (byte)bFormatter.Deserialize(fs_play2_depthToColorMapping);//version
                if (versionMapping != version)
                {
                    return -2L;
                }
                byte[] colorToDepthMappingArray_byteArray = (byte[])bFormatter.Deserialize(fs_play2_depthToColorMapping);
                colorToDepthMappingArray2 = new DepthSpacePoint[colorToDepthMappingArray_byteArray.Length / 4 / 2];

                for (int i = 0; i < colorToDepthMappingArray2.Length; i++)
                {
                    colorToDepthMappingArray2[i].Y = BitConverter.ToInt32(colorToDepthMappingArray_byteArray, (i * 2 + 1) * 4);
                    colorToDepthMappingArray2[i].X = BitConverter.ToInt32(colorToDepthMappingArray_byteArray, (i * 2 + 0) * 4);
                }
                depthFrameToCameraSpaceTable2 = (PointF[])ByteArrayToObject((byte[])bFormatter.Deserialize(fs_play2_depthToColorMapping));


                File_Mapping.colorToDepthMappingArray_play2 = colorToDepthMappingArray2;
                File_Mapping.depthFrameToCameraSpaceTable1_play2 = depthFrameToCameraSpaceTable2;
            }

            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                return -1L;
            }

            return 0L;
        }

        /// <summary>
        /// Opens a stream read-only with read sharing, checks the version byte, reads the list
        /// position from the header, seeks there and loads the offset list. It returns the last
        /// frame index (Count - 1). An empty list therefore gives -1, the same value as an open
        /// failure.
        /// </summary>
        public static long PlayFileGeneric_Open(string fileName, ref FileStream fs, ref List<long> listFilePosition, ref byte version)
        {
            try
            {
                try
                {
                    // FileShare.Read lets both slots, or the compare slot, open the same file at
                    // once.
                    fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);

                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return -1L;
                }

                BinaryFormatter bFormatter = new BinaryFormatter();
                bFormatter.Binder = new RecordingFileBinder();
                // Get Version
                version = (byte)bFormatter.Deserialize(fs);
                // -2 tells callers the file uses another format version.
                if (version != BodyFile.version)
                {
                    return -2L;
                }
                // LER A POSICÃO DA LISTA
                long listPosition = (long)bFormatter.Deserialize(fs);
                // A 0 here is the placeholder from Create_RecordFile, so the take was never
                // finalised and there is no list to load.
                if (listPosition == 0)
                {
                    return -1L;
                }
                // The list sits at the end of the file, after the last frame.
                fs.Seek(listPosition, SeekOrigin.Begin);
                listFilePosition = (List<long>)bFormatter.Deserialize(fs);

            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                return -1L;
            }

            // Example: a 300-entry list returns 299, the highest index the GetFrameIndex methods
            // accept.
            return listFilePosition.Count - 1;
        }

        /// <summary>
        /// Color version of the open method. A missing file gives -1, an unreadable version byte
        /// gives -3 and closes the stream, and a version mismatch gives -2. When the header was
        /// never patched, it rebuilds the index by walking the frames.
        /// </summary>
        public static long PlayFileColorGeneric_Open(string fileName, ref FileStream fs, ref List<long> listFilePosition, ref byte version)
        {

            try
            {
                // Checking existence first lets PlayFileColor_Open fall back to .kv without an
                // exception.
                if (File.Exists(fileName))
                {
                    fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                else
                {
                    return -1L;
                }

            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                return -1L;
            }

            BinaryFormatter bFormatter = new BinaryFormatter();
            bFormatter.Binder = new RecordingFileBinder();
            // Get Version
            try
            {
                version = (byte)bFormatter.Deserialize(fs);
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                fs.Close();
                fs.Dispose();
                fs = null;
                return -3L;
            }


            if (version != BodyFile.version)
            {
                return -2L;
            }
            // LER A POSICÃO DA LISTA
            long listPosition = (long)bFormatter.Deserialize(fs);
            // Header still 0: each frame is deserialized to find where the next one starts,
            // appending that position to the list passed in.
            if (listPosition == 0)
            {
                try
                {
                    // The list begins with the first frame's offset and gains one entry after each
                    // frame, so it ends with the end-of-file offset. Example: 3 frames give 4
                    // entries and a return of 3.
                    listFilePosition.Add(fs.Position);
                    while (fs.Position < fs.Length)
                    {

                        // The fields are read only to move past them; the decoded values are
                        // discarded.
                        long timeStamp = (long)bFormatter.Deserialize(fs);
                        KinectDrive.FrameColor frameColor = new KinectDrive.FrameColor();
                        frameColor.width = (int)bFormatter.Deserialize(fs);
                        frameColor.height = (int)bFormatter.Deserialize(fs);
                        frameColor.data = (byte[])bFormatter.Deserialize(fs);
                        //salva a posição do frame !
                        listFilePosition.Add(fs.Position);
                    }
                    return listFilePosition.Count - 1;
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return -1L;
                }
            }
            try
            {
                // Patched header: the stored list replaces the one passed in.
                fs.Seek(listPosition, SeekOrigin.Begin);
                listFilePosition = (List<long>)bFormatter.Deserialize(fs);
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                return -1L;
            }

            return listFilePosition.Count - 1;
        }

        /// <summary>
        /// Same steps and return codes as PlayFileGeneric_Open, applied to a depth stream.
        /// </summary>
        public static long PlayFileDepthGeneric_Open(string fileName, ref FileStream fs, ref List<long> listFilePosition, ref byte version)
        {

            try
            {
                try
                {
                    fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);

                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return -1L;

                }

                BinaryFormatter bFormatter = new BinaryFormatter();
                bFormatter.Binder = new RecordingFileBinder();
                // Get Version
                version = (byte)bFormatter.Deserialize(fs);
                if (version != BodyFile.version)
                {
                    return -2L;
                }
                // LER A POSICÃO DA LISTA
                long listPosition = (long)bFormatter.Deserialize(fs);
                if (listPosition == 0)
                {
                    return -1L;
                }
                fs.Seek(listPosition, SeekOrigin.Begin);
                listFilePosition = (List<long>)bFormatter.Deserialize(fs);

            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                return -1L;
            }

            return listFilePosition.Count - 1;
        }

        /// <summary>
        /// Same steps as the depth open, but only the FileStream creation is guarded; a failure
        /// reading the header throws to the caller.
        /// </summary>
        public static long PlayFileIrGeneric_Open(string fileName, ref FileStream fs, ref List<long> listFilePosition, ref byte version)
        {

            try
            {
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                return -1L;

            }
            BinaryFormatter bFormatter = new BinaryFormatter();
            bFormatter.Binder = new RecordingFileBinder();
            // Get Version
            version = (byte)bFormatter.Deserialize(fs);
            if (version != BodyFile.version)
            {
                return -2L;
            }
            // LER A POSICÃO DA LISTA
            long listPosition = (long)bFormatter.Deserialize(fs);
            if (listPosition == 0)
            {
                return -1L;
            }
            fs.Seek(listPosition, SeekOrigin.Begin);
            listFilePosition = (List<long>)bFormatter.Deserialize(fs);

            return listFilePosition.Count - 1;
        }

        /// <summary>
        /// Like the other openers, except that no version is checked: marker files (version 3) and
        /// rod end point files (version 4) are both accepted, and the byte read is passed back for
        /// the frame readers.
        /// </summary>
        public static long PlayFileMarkerGeneric_Open(string fileName, ref FileStream fs, ref List<long> listFilePosition, ref byte version)
        {

            try
            {
                try
                {
                    fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);

                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return -1L;
                }



                BinaryFormatter bFormatter = new BinaryFormatter();
                bFormatter.Binder = new RecordingFileBinder();
                // Get Version
                version = (byte)bFormatter.Deserialize(fs);
                // LER A POSICÃO DA LISTA
                long listPosition = (long)bFormatter.Deserialize(fs);
                // 0 means the marker stream's header was never patched, and the result is -1.
                if (listPosition == 0)
                {
                    return -1L;
                }

                fs.Seek(listPosition, SeekOrigin.Begin);
                listFilePosition = (List<long>)bFormatter.Deserialize(fs);

            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                return -1L;
            }

            return listFilePosition.Count - 1;
        }

        /// <summary>
        /// Same steps and return codes as PlayFileGeneric_Open, for the 2D body stream.
        /// </summary>
        public static long PlayFileBody2DGeneric_Open(string fileName, ref FileStream fs, ref List<long> listFilePosition, ref byte version)
        {

            try
            {
                try
                {
                    fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);

                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return -1L;

                }

                BinaryFormatter bFormatter = new BinaryFormatter();
                bFormatter.Binder = new RecordingFileBinder();
                // Get Version
                version = (byte)bFormatter.Deserialize(fs);
                if (version != BodyFile.version)
                {
                    return -2L;
                }
                // LER A POSICÃO DA LISTA
                long listPosition = (long)bFormatter.Deserialize(fs);
                if (listPosition == 0)
                {
                    return -1L;
                }
                fs.Seek(listPosition, SeekOrigin.Begin);
                listFilePosition = (List<long>)bFormatter.Deserialize(fs);

            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                return -1L;
            }

            return listFilePosition.Count - 1;
        }

        /// <summary>
        /// Same steps and return codes as PlayFileGeneric_Open, for the body-depth stream.
        /// </summary>
        public static long PlayFileBodyDepthGeneric_Open(string fileName, ref FileStream fs, ref List<long> listFilePosition, ref byte version)
        {

            try
            {
                try
                {
                    fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);

                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return -1L;

                }

                BinaryFormatter bFormatter = new BinaryFormatter();
                bFormatter.Binder = new RecordingFileBinder();
                // Get Version
                version = (byte)bFormatter.Deserialize(fs);
                if (version != BodyFile.version)
                {
                    return -2L;
                }
                // LER A POSICÃO DA LISTA
                long listPosition = (long)bFormatter.Deserialize(fs);
                if (listPosition == 0)
                {
                    return -1L;
                }
                fs.Seek(listPosition, SeekOrigin.Begin);
                listFilePosition = (List<long>)bFormatter.Deserialize(fs);

            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                return -1L;
            }

            return listFilePosition.Count - 1;
        }

        /// <summary>
        /// Reads body frame numFrame of slot 1. An index outside 0 to Count - 1 returns false and
        /// leaves the outputs untouched; otherwise it seeks to the stored offset and reads the
        /// record.
        /// </summary>
        public static bool PlayFile_GetFrameIndex(long numFrame, ref Int64 timeStamp, ref Int64 numRealFrameRecived,
            ref TimeSpan frameTimeSpan, ref Vector4 floorClipPlane, ref ushort numBody,
            List<IReadOnlyDictionary<JointType, Joint>> listOfjoints, List<HandState> listHandLeftState,
            List<HandState> listHandRightState, List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations)
        {

            if (numFrame < listFilePosition_play.Count && numFrame >= 0)
            {
                // Seeking by the stored offset lets frames be read in any order.
                fs_play.Seek(listFilePosition_play[(int)numFrame], SeekOrigin.Begin);
                return PlayFileGeneric_GetFrame(version_Play, fs_play, ref timeStamp, ref numRealFrameRecived,
                    ref frameTimeSpan, ref floorClipPlane, ref numBody,
                    listOfjoints, listHandLeftState, listHandRightState, listJointOrientations);
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Slot 2 counterpart, reading through PlayFileGeneric_GetFrame2, which works the same way.
        /// </summary>
        public static bool PlayFile_GetFrameIndex2(long numFrame, ref Int64 timeStamp, ref Int64 numRealFrameRecived,
            ref TimeSpan frameTimeSpan, ref Vector4 floorClipPlane, ref ushort numBody,
            List<IReadOnlyDictionary<JointType, Joint>> listOfjoints, List<HandState> listHandLeftState,
            List<HandState> listHandRightState, List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations)
        {


            if (numFrame < listFilePosition_play2.Count && numFrame >= 0)
            {
                fs_play2.Seek(listFilePosition_play2[(int)numFrame], SeekOrigin.Begin);
                return PlayFileGeneric_GetFrame2(version_Play, fs_play2, ref timeStamp, ref numRealFrameRecived,
                    ref frameTimeSpan, ref floorClipPlane, ref numBody,
                    listOfjoints, listHandLeftState, listHandRightState, listJointOrientations);
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Returns a color frame of slot 1 from whichever color source is open: a raw .kc record
        /// read through PlayFileGeneric_GetFrameColor, or a Theora frame from
        /// theoraPlayer_FrameBuffer1. With neither open or an index out of range, it returns false.
        /// </summary>
        public static bool PlayFile_GetFrameColorIndex(long numFrame, ref ImageSource cameraColor)
        {

            long ColorTimeStamp = 0;
            long numFrame_aux = numFrame;

            if (fs_play_color != null)
            {

                if (numFrame_aux < listFilePosition_play_color.Count && numFrame_aux >= 0)
                {
                    fs_play_color.Seek(listFilePosition_play_color[(int)numFrame_aux], SeekOrigin.Begin);
                    return PlayFileGeneric_GetFrameColor(version_Play, ref cameraColor, fs_play_color, ref ColorTimeStamp);
                }
            }
            else if (fs_play_video != null)
            {
                // Both sources use listFilePosition_play_color, so the same bound applies to them.
                if (numFrame < listFilePosition_play_color.Count && numFrame >= 0)
                {
                    return theoraPlayer_FrameBuffer1.GetFrame(numFrame, ref cameraColor);
                }
            }

            return false;

        }
        /// <summary>
        /// Slot 2 counterpart using the slot 2 color fields.
        /// </summary>
        public static bool PlayFile_GetFrameColorIndex2(long numFrame, ref ImageSource cameraColor)
        {

            long ColorTimeStamp = 0;
            long numFrame_aux = numFrame;

            if (fs_play_color2 != null)
            {

                if (numFrame_aux < listFilePosition_play_color2.Count && numFrame_aux >= 0)
                {
                    fs_play_color2.Seek(listFilePosition_play_color2[(int)numFrame_aux], SeekOrigin.Begin);
                    return PlayFileGeneric_GetFrameColor(version_Play, ref cameraColor, fs_play_color2, ref ColorTimeStamp);
                }
            }
            else if (fs_play_video2 != null)
            {
                if (numFrame < listFilePosition_play_color2.Count && numFrame >= 0)
                {
                    return theoraPlayer_FrameBuffer2.GetFrame(numFrame, ref cameraColor);
                }
            }

            return false;

        }

        /// <summary>
        /// Reads the body record at the stream's current position, which is the frame after the
        /// last one read when frames are taken in sequence.
        /// </summary>
        public static bool PlayFile_GetFrame(ref Int64 timeStamp, ref Int64 numRealFrameRecived, ref TimeSpan frameTimeSpan, ref Vector4 floorClipPlane, ref ushort numBody, List<IReadOnlyDictionary<JointType, Joint>> listOfjoints,
            List<HandState> listHandLeftState, List<HandState> listHandRightState, List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations)
        {
            return PlayFileGeneric_GetFrame(version_Play, fs_play, ref timeStamp, ref numRealFrameRecived,
                ref frameTimeSpan, ref floorClipPlane, ref numBody, listOfjoints, listHandLeftState, listHandRightState, listJointOrientations);
        }

        /// <summary>
        /// Compare-slot counterpart of PlayFile_GetFrameIndex, reading fs_compare with
        /// version_Compare.
        /// </summary>
        public static bool CompareFile_GetFrameIndex(long numFrame, ref Int64 timeStamp, ref Int64 numRealFrameRecived, ref TimeSpan frameTimeSpan,
           ref Vector4 floorClipPlane, ref ushort numBody, List<IReadOnlyDictionary<JointType, Joint>> listOfjoints,
            List<HandState> listHandLeftState, List<HandState> listHandRightState, List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations)
        {

            if (numFrame < listFilePosition_compare.Count && numFrame >= 0)
            {
                fs_compare.Seek(listFilePosition_compare[(int)numFrame], SeekOrigin.Begin);
                return PlayFileGeneric_GetFrame(version_Compare, fs_compare, ref timeStamp, ref numRealFrameRecived,
                    ref frameTimeSpan, ref floorClipPlane, ref numBody, listOfjoints, listHandLeftState, listHandRightState, listJointOrientations);
            }
            else
            {
                return false;
            }



        }

        /// <summary>
        /// Reads the compare stream from its current position, like PlayFile_GetFrame.
        /// </summary>
        public static bool CompareFile_GetFrame(ref Int64 timeStamp, ref Int64 numRealFrameRecived,
            ref TimeSpan frameTimeSpan, ref Vector4 floorClipPlane, ref ushort numBody, List<IReadOnlyDictionary<JointType, Joint>> listOfjoints,
            List<HandState> listHandLeftState, List<HandState> listHandRightState, List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations)
        {
            return PlayFileGeneric_GetFrame(version_Compare, fs_compare, ref timeStamp, ref numRealFrameRecived,
                ref frameTimeSpan, ref floorClipPlane, ref numBody, listOfjoints, listHandLeftState, listHandRightState, listJointOrientations);
        }



        /// <summary>
        /// Reads one body record from fs's current position into the outputs, in the order
        /// write_bufferFrame_Thread wrote it. The version argument does not change the read.
        /// </summary>
        public static bool PlayFileGeneric_GetFrame(byte version, FileStream fs, ref Int64 timeStamp, ref Int64 numRealFrameRecived,
            ref TimeSpan frameTimeSpan, ref Vector4 floorClipPlane, ref ushort numBody,
            List<IReadOnlyDictionary<JointType, Joint>> listOfjoints, List<HandState> listHandLeftState,
            List<HandState> listHandRightState, List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations)
        {
            // One lock covers body reads for slot 1, slot 2 and compare, so they run one at a
            // time.
            lock (FileLock)
            {
                // The output lists are cleared first. After a failure they hold only the bodies
                // read before it, and numBody is set to 0.
                listOfjoints.Clear();
                listHandLeftState.Clear();
                listHandRightState.Clear();
                listJointOrientations.Clear();

                try
                {
                    BinaryFormatter myBf = new BinaryFormatter();
                    myBf.Binder = new RecordingFileBinder();
                    timeStamp = (long)myBf.Deserialize(fs);
                    numRealFrameRecived = (long)myBf.Deserialize(fs);
                    frameTimeSpan = (TimeSpan)myBf.Deserialize(fs);
                    floorClipPlane = (Vector4)myBf.Deserialize(fs);
                    // The body count read here sets how many body groups follow.
                    numBody = (ushort)myBf.Deserialize(fs);

                    // Each body adds one entry to each of the four lists, so index i refers to the
                    // same body in all four.
                    for (ushort i = 0; i < numBody; i++)
                    {
                        listOfjoints.Add((IReadOnlyDictionary<JointType, Joint>)myBf.Deserialize(fs));
                        listHandLeftState.Add((HandState)myBf.Deserialize(fs));
                        listHandRightState.Add((HandState)myBf.Deserialize(fs));
                        listJointOrientations.Add((IReadOnlyDictionary<JointType, JointOrientation>)myBf.Deserialize(fs));
                    }


                    return true;
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    // A caller reading numBody after a false result sees 0 bodies.
                    numBody = 0;
                    return false;
                }
            }
        }

        /// <summary>
        /// Same read as PlayFileGeneric_GetFrame, reached from the slot 2 index method.
        /// </summary>
        public static bool PlayFileGeneric_GetFrame2(byte version, FileStream fs, ref Int64 timeStamp, ref Int64 numRealFrameRecived,
            ref TimeSpan frameTimeSpan, ref Vector4 floorClipPlane, ref ushort numBody,
            List<IReadOnlyDictionary<JointType, Joint>> listOfjoints,
            List<HandState> listHandLeftState,
            List<HandState> listHandRightState,
            List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations)
        {

            lock (FileLock)
            {
                listOfjoints.Clear();
                listHandLeftState.Clear();
                listHandRightState.Clear();
                listJointOrientations.Clear();

                try
                {
                    BinaryFormatter myBf = new BinaryFormatter();
                    myBf.Binder = new RecordingFileBinder();
                    timeStamp = (long)myBf.Deserialize(fs);
                    numRealFrameRecived = (long)myBf.Deserialize(fs);
                    frameTimeSpan = (TimeSpan)myBf.Deserialize(fs);
                    floorClipPlane = (Vector4)myBf.Deserialize(fs);
                    numBody = (ushort)myBf.Deserialize(fs);

                    for (ushort i = 0; i < numBody; i++)
                    {
                        listOfjoints.Add((IReadOnlyDictionary<JointType, Joint>)myBf.Deserialize(fs));
                        listHandLeftState.Add((HandState)myBf.Deserialize(fs));
                        listHandRightState.Add((HandState)myBf.Deserialize(fs));
                        listJointOrientations.Add((IReadOnlyDictionary<JointType, JointOrientation>)myBf.Deserialize(fs));
                    }


                    return true;
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    numBody = 0;
                    return false;
                }
            }
        }

        /// <summary>
        /// Reads one raw color record at fs's position: timestamp, width, height and LZ4 bytes. The
        /// picture is then scaled to 1920×1080 and frozen.
        /// </summary>
        public static bool PlayFileGeneric_GetFrameColor(byte version, ref ImageSource cameraColor, FileStream fs, ref Int64 timeStamp)
        {
            lock (FileLockColor)
            {
                try
                {
                    BinaryFormatter myBf = new BinaryFormatter();
                    myBf.Binder = new RecordingFileBinder();
                    timeStamp = (long)myBf.Deserialize(fs);

                    KinectDrive.FrameColor frameColor = new KinectDrive.FrameColor();
                    frameColor.width = (int)myBf.Deserialize(fs);
                    frameColor.height = (int)myBf.Deserialize(fs);
                    // Unwrap(…, 0) reverses LZ4Codec.Wrap from the recording.
                    frameColor.data = LZ4.LZ4Codec.Unwrap((byte[])myBf.Deserialize(fs), 0);
                    cameraColor = KinectDrive.FrameColorToBitmap(frameColor, false);


                    // The scale factors map any recorded size to 1920×1080. Example: 960×540 gives
                    // 2.0 on both axes.
                    ScaleTransform scaleTransform = new ScaleTransform(1920d / frameColor.width,
                        1080d / frameColor.height);
                    TransformedBitmap tmpBitmap = new TransformedBitmap(cameraColor as BitmapSource, scaleTransform);
                    cameraColor = (BitmapSource)tmpBitmap;



                    // A frozen bitmap can be handed to another thread, such as the UI thread.
                    cameraColor.Freeze();
                    return true;
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return false;
                }
            }

        }
        /// <summary>
        /// Reads a Theora record at fs's position, decodes it with slot 1's decoder, converts it to
        /// BGR32 at 96 dpi, scales it to 1920×1080 and freezes it.
        /// </summary>
        public static bool PlayFileGeneric_GetFrameColorVideo1(byte version, ref ImageSource cameraColor, FileStream fs, ref Int64 timeStamp)
        {
            lock (FileLockColor)
            {
                try
                {
                    BinaryFormatter myBf = new BinaryFormatter();
                    myBf.Binder = new RecordingFileBinder();
                    timeStamp = (long)myBf.Deserialize(fs);

                    KinectDrive.FrameColor frameColor = new KinectDrive.FrameColor();
                    frameColor.width = (int)myBf.Deserialize(fs);
                    frameColor.height = (int)myBf.Deserialize(fs);
                    frameColor.data = (byte[])myBf.Deserialize(fs);
                    // The packet bytes are passed straight to decoder1; no LZ4 step applies to .kv
                    // records.
                    decoder1.Decode(new TheoraPacket(frameColor.data), decodedImage1);
                    // Four bytes per pixel for BGR32, which also gives the row stride of 4 × width
                    // used below.
                    byte[] decoded = new byte[4 * decodedImage1.Width * decodedImage1.Height];
                    decodedImage1.ToBGR32(decoded);

                    cameraColor = BitmapSource.Create(decodedImage1.Width, decodedImage1.Height, 96, 96, PixelFormats.Bgr32, null, decoded, 4 * decodedImage1.Width);
                    ScaleTransform scaleTransform = new ScaleTransform(1920d / frameColor.width,
                        1080d / frameColor.height);
                    TransformedBitmap tmpBitmap = new TransformedBitmap(cameraColor as BitmapSource, scaleTransform);
                    cameraColor = (BitmapSource)tmpBitmap;



                    cameraColor.Freeze();
                    return true;
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return false;
                }
            }

        }
        /// <summary>
        /// Slot 2 counterpart, using decoder2 and decodedImage2.
        /// </summary>
        public static bool PlayFileGeneric_GetFrameColorVideo2(byte version, ref ImageSource cameraColor, FileStream fs, ref Int64 timeStamp)
        {
            lock (FileLockColor)
            {
                try
                {
                    BinaryFormatter myBf = new BinaryFormatter();
                    myBf.Binder = new RecordingFileBinder();
                    timeStamp = (long)myBf.Deserialize(fs);

                    KinectDrive.FrameColor frameColor = new KinectDrive.FrameColor();
                    frameColor.width = (int)myBf.Deserialize(fs);
                    frameColor.height = (int)myBf.Deserialize(fs);
                    frameColor.data = (byte[])myBf.Deserialize(fs);
                    // Uses decoder2 and decodedImage2, which belong to slot 2, not slot 1.
                    decoder2.Decode(new TheoraPacket(frameColor.data), decodedImage2);
                    byte[] decoded = new byte[4 * decodedImage2.Width * decodedImage2.Height];
                    decodedImage2.ToBGR32(decoded);

                    cameraColor = BitmapSource.Create(decodedImage2.Width, decodedImage2.Height, 96, 96, PixelFormats.Bgr32, null, decoded, 4 * decodedImage2.Width);
                    ScaleTransform scaleTransform = new ScaleTransform(1920d / frameColor.width,
                        1080d / frameColor.height);
                    TransformedBitmap tmpBitmap = new TransformedBitmap(cameraColor as BitmapSource, scaleTransform);
                    cameraColor = (BitmapSource)tmpBitmap;



                    cameraColor.Freeze();
                    return true;
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return false;
                }
            }

        }

        /// <summary>
        /// Reads depth frame numFrame of slot 1 and renders it through FrameDepthToColorBitmap. It
        /// returns false when the stream is closed, the index is out of range or the read fails.
        /// </summary>
        public static bool PlayFile_GetFrameDepthIndex(long numFrame, ref ImageSource cameraDepth)
        {

            long timeStamp = 0;

            // The checks run in order, so an out-of-range index is rejected before the stream is
            // used.
            if (numFrame < listFilePosition_play_Depth.Count && numFrame >= 0 && fs_play_Depth != null)
            {
                fs_play_Depth.Seek(listFilePosition_play_Depth[(int)numFrame], SeekOrigin.Begin);
                KinectDrive.FrameDepth frameDepth = new KinectDrive.FrameDepth();
                if (PlayFileGeneric_GetFrameDepth(version_Play, ref frameDepth, fs_play_Depth, ref timeStamp))
                {
                    // Frozen so the image can cross threads.
                    cameraDepth = KinectDrive.FrameDepthToColorBitmap(frameDepth);
                    cameraDepth.Freeze();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Slot 2 counterpart of the depth image read.
        /// </summary>
        public static bool PlayFile_GetFrameDepthIndex2(long numFrame, ref ImageSource cameraDepth)
        {

            long timeStamp = 0;

            if (numFrame < listFilePosition_play_Depth2.Count && numFrame >= 0 && fs_play_Depth2 != null)
            {
                fs_play_Depth2.Seek(listFilePosition_play_Depth2[(int)numFrame], SeekOrigin.Begin);
                KinectDrive.FrameDepth frameDepth = new KinectDrive.FrameDepth();
                if (PlayFileGeneric_GetFrameDepth(version_Play, ref frameDepth, fs_play_Depth2, ref timeStamp))
                {
                    cameraDepth = KinectDrive.FrameDepthToColorBitmap(frameDepth);
                    cameraDepth.Freeze();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Same as the image-only version, but also returns the decoded depth frame.
        /// </summary>
        public static bool PlayFile_GetFrameDepthIndex(long numFrame, ref KinectDrive.FrameDepth frameDepth, ref ImageSource cameraDepth)
        {

            long timeStamp = 0;
            if (numFrame < listFilePosition_play_Depth.Count && numFrame >= 0 && fs_play_Depth != null)
            {
                fs_play_Depth.Seek(listFilePosition_play_Depth[(int)numFrame], SeekOrigin.Begin);
                if (PlayFileGeneric_GetFrameDepth(version_Play, ref frameDepth, fs_play_Depth, ref timeStamp))
                {
                    cameraDepth = KinectDrive.FrameDepthToColorBitmap(frameDepth);
                    cameraDepth.Freeze();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Slot 2 counterpart returning both the frame and the image.
        /// </summary>
        public static bool PlayFile_GetFrameDepthIndex2(long numFrame, ref KinectDrive.FrameDepth frameDepth, ref ImageSource cameraDepth)
        {

            long timeStamp = 0;
            if (numFrame < listFilePosition_play_Depth2.Count && numFrame >= 0 && fs_play_Depth2 != null)
            {
                fs_play_Depth2.Seek(listFilePosition_play_Depth2[(int)numFrame], SeekOrigin.Begin);
                if (PlayFileGeneric_GetFrameDepth(version_Play, ref frameDepth, fs_play_Depth2, ref timeStamp))
                {
                    cameraDepth = KinectDrive.FrameDepthToColorBitmap(frameDepth);
                    cameraDepth.Freeze();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Returns only the decoded depth frame, with no bitmap.
        /// </summary>
        public static bool PlayFile_GetFrameDepthIndex(long numFrame, ref KinectDrive.FrameDepth frameDepth)
        {

            long timeStamp = 0;
            if (numFrame < listFilePosition_play_Depth.Count && numFrame >= 0 && fs_play_Depth != null)
            {
                fs_play_Depth.Seek(listFilePosition_play_Depth[(int)numFrame], SeekOrigin.Begin);
                return PlayFileGeneric_GetFrameDepth(version_Play, ref frameDepth, fs_play_Depth, ref timeStamp);
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Slot 2 counterpart returning only the frame.
        /// </summary>
        public static bool PlayFile_GetFrameDepthIndex2(long numFrame, ref KinectDrive.FrameDepth frameDepth)
        {

            long timeStamp = 0;
            if (numFrame < listFilePosition_play_Depth2.Count && numFrame >= 0 && fs_play_Depth2 != null)
            {
                fs_play_Depth2.Seek(listFilePosition_play_Depth2[(int)numFrame], SeekOrigin.Begin);
                return PlayFileGeneric_GetFrameDepth(version_Play, ref frameDepth, fs_play_Depth2, ref timeStamp);
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Reads one depth record at fs's position in the layout write_bufferFrame_Thread used. On
        /// failure, frameDepth may already hold some fields read before the error.
        /// </summary>
        public static bool PlayFileGeneric_GetFrameDepth(byte version, ref KinectDrive.FrameDepth frameDepth, FileStream fs, ref Int64 timeStamp)
        {
            // Depth reads of slot 1, slot 2 and the mapping step after a take run one at a time
            // under this lock.
            lock (FileLockDepth)
            {

                try
                {
                    BinaryFormatter myBf = new BinaryFormatter();
                    myBf.Binder = new RecordingFileBinder();
                    // For recorded takes this is the interval in milliseconds since the previous
                    // frame, not an absolute time.
                    timeStamp = (long)myBf.Deserialize(fs);

                    frameDepth.width = (int)myBf.Deserialize(fs);
                    frameDepth.height = (int)myBf.Deserialize(fs);
                    // Minimum and maximum are stored as ushort and read back as ushort.
                    frameDepth.minDepth = (ushort)myBf.Deserialize(fs);
                    frameDepth.maxDepth = (ushort)myBf.Deserialize(fs);

                    byte[] frameDepthByte = LZ4.LZ4Codec.Unwrap((byte[])myBf.Deserialize(fs), 0);
                    // Rebuilds the ushort samples from pairs of bytes, matching the conversion
                    // used when writing.
                    frameDepth.data = Convert_byteArray_to_ushortArray(frameDepthByte);
                    return true;
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return false;
                }
            }
        }

        /// <summary>
        /// Reads IR frame numFrame of slot 1 and renders it with FrameIrToBitmap. It returns false
        /// when the stream is closed, the index is out of range or the read fails.
        /// </summary>
        public static bool PlayFile_GetFrameIrIndex(long numFrame, ref ImageSource cameraIr)
        {


            if (numFrame < listFilePosition_play_Ir.Count && numFrame >= 0 && fs_play_Ir != null)
            {
                fs_play_Ir.Seek(listFilePosition_play_Ir[(int)numFrame], SeekOrigin.Begin);
                KinectDrive.FrameIr frameIr = new KinectDrive.FrameIr();
                long timeStamp = 0;

                if (PlayFileGeneric_GetFrameIr(version_Play, ref frameIr, fs_play_Ir, ref timeStamp))
                {
                    cameraIr = KinectDrive.FrameIrToBitmap(frameIr);
                    cameraIr.Freeze();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Slot 2 counterpart of the IR image read.
        /// </summary>
        public static bool PlayFile_GetFrameIrIndex2(long numFrame, ref ImageSource cameraIr)
        {


            if (numFrame < listFilePosition_play_Ir2.Count && numFrame >= 0 && fs_play_Ir2 != null)
            {
                fs_play_Ir2.Seek(listFilePosition_play_Ir2[(int)numFrame], SeekOrigin.Begin);
                KinectDrive.FrameIr frameIr = new KinectDrive.FrameIr();
                long timeStamp = 0;

                if (PlayFileGeneric_GetFrameIr(version_Play, ref frameIr, fs_play_Ir2, ref timeStamp))
                {
                    cameraIr = KinectDrive.FrameIrToBitmap(frameIr);
                    cameraIr.Freeze();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Also returns the decoded IR frame alongside the image.
        /// </summary>
        public static bool PlayFile_GetFrameIrIndex(long numFrame, ref KinectDrive.FrameIr frameIr, ref ImageSource cameraIr)
        {

            if (numFrame < listFilePosition_play_Ir.Count && numFrame >= 0 && fs_play_Ir != null)
            {
                fs_play_Ir.Seek(listFilePosition_play_Ir[(int)numFrame], SeekOrigin.Begin);
                long timeStamp = 0;

                if (PlayFileGeneric_GetFrameIr(version_Play, ref frameIr, fs_play_Ir, ref timeStamp))
                {
                    cameraIr = KinectDrive.FrameIrToBitmap(frameIr);
                    cameraIr.Freeze();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Slot 2 counterpart returning both the frame and the image.
        /// </summary>
        public static bool PlayFile_GetFrameIrIndex2(long numFrame, ref KinectDrive.FrameIr frameIr, ref ImageSource cameraIr)
        {

            if (numFrame < listFilePosition_play_Ir2.Count && numFrame >= 0 && fs_play_Ir2 != null)
            {
                fs_play_Ir2.Seek(listFilePosition_play_Ir2[(int)numFrame], SeekOrigin.Begin);
                long timeStamp = 0;

                if (PlayFileGeneric_GetFrameIr(version_Play, ref frameIr, fs_play_Ir2, ref timeStamp))
                {
                    cameraIr = KinectDrive.FrameIrToBitmap(frameIr);
                    cameraIr.Freeze();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Returns the raw IR frame and its recorded interval, with no bitmap.
        /// </summary>
        public static bool PlayFile_GetFrameIrIndex(long numFrame, ref KinectDrive.FrameIr frameIr, ref long timeStamp)
        {


            if (numFrame < listFilePosition_play_Ir.Count && numFrame >= 0 && fs_play_Ir != null)
            {
                fs_play_Ir.Seek(listFilePosition_play_Ir[(int)numFrame], SeekOrigin.Begin);
                return PlayFileGeneric_GetFrameIr(version_Play, ref frameIr, fs_play_Ir, ref timeStamp);
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Slot 2 counterpart returning the frame and interval.
        /// </summary>
        public static bool PlayFile_GetFrameIrIndex2(long numFrame, ref KinectDrive.FrameIr frameIr, ref long timeStamp)
        {


            if (numFrame < listFilePosition_play_Ir2.Count && numFrame >= 0 && fs_play_Ir2 != null)
            {
                fs_play_Ir2.Seek(listFilePosition_play_Ir2[(int)numFrame], SeekOrigin.Begin);
                return PlayFileGeneric_GetFrameIr(version_Play, ref frameIr, fs_play_Ir2, ref timeStamp);
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Reads one IR record at fs's position: interval, width, height and LZ4 bytes turned back
        /// into ushort samples.
        /// </summary>
        public static bool PlayFileGeneric_GetFrameIr(byte version, ref KinectDrive.FrameIr frameIr, FileStream fs, ref Int64 timeStamp)
        {
            lock (FileLockIr)
            {
                try
                {

                    BinaryFormatter myBf = new BinaryFormatter();
                    myBf.Binder = new RecordingFileBinder();
                    timeStamp = (long)myBf.Deserialize(fs);

                    frameIr.width = (int)myBf.Deserialize(fs);
                    frameIr.height = (int)myBf.Deserialize(fs);

                    // The bytes are unwrapped first and then split into two-byte samples.
                    byte[] frameIrByte = LZ4.LZ4Codec.Unwrap((byte[])myBf.Deserialize(fs), 0);
                    frameIr.data = Convert_byteArray_to_ushortArray(frameIrByte);

                    return true;
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return false;
                }

            }
        }

        /// <summary>
        /// Reads marker frame numFrame of slot 1, reading the rod end point record at the same
        /// index first when that stream is open. IsRodEndPoint reports whether that read worked.
        /// </summary>
        public static bool PlayFile_GetFrameMarkerIndex(long numFrame, ref HpgHough marker_detected)
        {

            // Only the marker list is bounds-checked. The rod end point list is indexed with the
            // same frame number, so it must hold that index too.
            if (numFrame < listFilePosition_play_Marker.Count && numFrame >= 0 && fs_play_Marker != null)
            {
                long timeStamp = 0;
                fs_play_Marker.Seek(listFilePosition_play_Marker[(int)numFrame], SeekOrigin.Begin);
                if (fs_play_marker_rodEndPoint != null)
                {

                    // The two streams have separate offset lists, so each is positioned on its
                    // own.
                    fs_play_marker_rodEndPoint.Seek(listFilePosition_play_MarkerRodEndPoint[(int)numFrame], SeekOrigin.Begin);
                    if (PlayFileGeneric_GetFrameMarkerRodEndPoint(_markerRodEndPoint_version_Play1, ref marker_detected, fs_play_marker_rodEndPoint))
                    {
                        marker_detected.IsRodEndPoint = true;
                    }
                    else
                    {
                        marker_detected.IsRodEndPoint = false;
                    }
                }
                else
                {
                    marker_detected.IsRodEndPoint = false;
                }

                // The marker read fills the line lists and decides the return value; the rod end
                // point result only sets IsRodEndPoint.
                return PlayFileGeneric_GetFrameMarker(version_Play, ref marker_detected, fs_play_Marker, ref timeStamp);
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Slot 2 counterpart using the slot 2 marker streams and rod end point version.
        /// </summary>
        public static bool PlayFile_GetFrameMarkerIndex2(long numFrame, ref HpgHough marker_detected)
        {

            if (numFrame < listFilePosition_play_Marker2.Count && numFrame >= 0 && fs_play_Marker2 != null)
            {

                fs_play_Marker2.Seek(listFilePosition_play_Marker2[(int)numFrame], SeekOrigin.Begin);
                long timeStamp = 0;
                if (fs_play_marker_rodEndPoint2 != null)
                {

                    fs_play_marker_rodEndPoint2.Seek(listFilePosition_play_MarkerRodEndPoint2[(int)numFrame], SeekOrigin.Begin);
                    if (PlayFileGeneric_GetFrameMarkerRodEndPoint(_markerRodEndPoint_version_Play2, ref marker_detected, fs_play_marker_rodEndPoint2))
                    {
                        marker_detected.IsRodEndPoint = true;
                    }
                    else
                    {
                        marker_detected.IsRodEndPoint = false;
                    }
                }
                else
                {
                    marker_detected.IsRodEndPoint = false;
                }

                return PlayFileGeneric_GetFrameMarker(version_Play, ref marker_detected, fs_play_Marker2, ref timeStamp);
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Reads the timestamp slot and the four line and point lists written by Marker_FileWriter.
        /// </summary>
        public static bool PlayFileGeneric_GetFrameMarker(byte version, ref HpgHough marker_detected, FileStream fs, ref Int64 timeStamp)
        {
            lock (FileLockMarker)
            {
                try
                {

                    BinaryFormatter bFormatter = new BinaryFormatter();
                    bFormatter.Binder = new RecordingFileBinder();

                    // Marker records carry 0 here.
                    timeStamp = (long)bFormatter.Deserialize(fs);
                    marker_detected.list_line3D = (List<HpgLine>)bFormatter.Deserialize(fs);
                    marker_detected.list_lineColor = (List<HpgLine>)bFormatter.Deserialize(fs);
                    marker_detected.list_lineDepth = (List<HpgLine>)bFormatter.Deserialize(fs);
                    marker_detected.list_points2D = (List<HpgPoint[]>)bFormatter.Deserialize(fs);

                    // IsSuccess is only ever set to true in this method, so a false value comes
                    // from the state of the object the caller passed in.
                    if (marker_detected.list_line3D.Count > 0)
                    {
                        marker_detected.IsSuccess = true;
                    }

                    return true;
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return false;
                }
            }
        }

        /// <summary>
        /// Reads the three point lists, then the tape list and length for version 4 or later. For
        /// older files it clears the tape list and sets the length to -1, the same values written
        /// for frames without a marker.
        /// </summary>
        public static bool PlayFileGeneric_GetFrameMarkerRodEndPoint(byte version, ref HpgHough marker_detected, FileStream fs)
        {
            lock (FileLockMarker)
            {

                try
                {

                    BinaryFormatter bFormatter = new BinaryFormatter();
                    bFormatter.Binder = new RecordingFileBinder();
                    marker_detected.list_rodEndPoint3D = (List<HpgPoint>)bFormatter.Deserialize(fs);
                    marker_detected.list_rodEndPointColor = (List<HpgPoint>)bFormatter.Deserialize(fs);
                    marker_detected.list_rodEndPointDepth = (List<HpgPoint>)bFormatter.Deserialize(fs);
                    // The version is the rod end point file's own header byte, passed in per slot.
                    if (version >= 4)
                    {
                        marker_detected.list_rodEndPointInitTape = (List<HpgPoint>)bFormatter.Deserialize(fs);
                        marker_detected.RodEndPointLength = (int)bFormatter.Deserialize(fs);
                    }
                    else
                    {
                        // Clear needs an existing list on the caller's object; the older format
                        // has no data for it.
                        marker_detected.list_rodEndPointInitTape.Clear();
                        marker_detected.RodEndPointLength = -1;
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return false;
                }
            }
        }

        /// <summary>
        /// Reads 2D body frame numFrame of slot 1. The dictionaries are appended to listOfjoints2D
        /// without clearing it, so the caller clears it between frames.
        /// </summary>
        public static bool PlayFile_Body2D_GetFrameIndex(long numFrame, ref ushort numBody, List<Dictionary<JointType, ColorSpacePoint>> listOfjoints2D)
        {

            if (numFrame < listFilePosition_play_Body2D.Count && numFrame >= 0 && fs_play_Body2D != null)
            {
                fs_play_Body2D.Seek(listFilePosition_play_Body2D[(int)numFrame], SeekOrigin.Begin);
                return PlayFileGeneric_GetFrameBody2D(ref numBody, listOfjoints2D, fs_play_Body2D);
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Slot 2 counterpart of the 2D body read.
        /// </summary>
        public static bool PlayFile2_Body2D_GetFrameIndex(long numFrame, ref ushort numBody, List<Dictionary<JointType, ColorSpacePoint>> listOfjoints2D)
        {

            if (numFrame < listFilePosition_play2_Body2D.Count && numFrame >= 0 && fs_play2_Body2D != null)
            {
                fs_play2_Body2D.Seek(listFilePosition_play2_Body2D[(int)numFrame], SeekOrigin.Begin);
                return PlayFileGeneric_GetFrameBody2D(ref numBody, listOfjoints2D, fs_play2_Body2D);
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Reads the body count, then one dictionary of 2D points per body, appending each to the
        /// list.
        /// </summary>
        public static bool PlayFileGeneric_GetFrameBody2D(ref ushort numBody, List<Dictionary<JointType, ColorSpacePoint>> listOfjoints2D, FileStream fs)
        {
            lock (FileLockBody2D)
            {
                try
                {

                    BinaryFormatter myBf = new BinaryFormatter();
                    myBf.Binder = new RecordingFileBinder();
                    // The count decides how many dictionaries are read next.
                    numBody = (ushort)myBf.Deserialize(fs);

                    for (ushort i = 0; i < numBody; i++)
                    {
                        listOfjoints2D.Add((Dictionary<JointType, ColorSpacePoint>)myBf.Deserialize(fs));
                    }

                    return true;
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return false;
                }
            }
        }
        /// <summary>
        /// Reads body-depth frame numFrame of slot 1, appending one dictionary per body without
        /// clearing the list first.
        /// </summary>
        public static bool PlayFile_BodyDepth_GetFrameIndex(long numFrame, ref ushort numBody, List<Dictionary<JointType, DepthSpacePoint>> listOfjointsDepth)
        {

            if (numFrame < listFilePosition_play_BodyDepth.Count && numFrame >= 0 && fs_play_BodyDepth != null)
            {
                fs_play_BodyDepth.Seek(listFilePosition_play_BodyDepth[(int)numFrame], SeekOrigin.Begin);
                return PlayFileGeneric_GetFrameBodyDepth(ref numBody, listOfjointsDepth, fs_play_BodyDepth);
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Slot 2 counterpart of the body-depth read.
        /// </summary>
        public static bool PlayFile2_BodyDepth_GetFrameIndex(long numFrame, ref ushort numBody, List<Dictionary<JointType, DepthSpacePoint>> listOfjointsDepth)
        {

            if (numFrame < listFilePosition_play2_BodyDepth.Count && numFrame >= 0 && fs_play2_BodyDepth != null)
            {
                fs_play2_BodyDepth.Seek(listFilePosition_play2_BodyDepth[(int)numFrame], SeekOrigin.Begin);
                return PlayFileGeneric_GetFrameBodyDepth(ref numBody, listOfjointsDepth, fs_play2_BodyDepth);
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Reads the body count and that many dictionaries of depth-space points, under their own
        /// lock.
        /// </summary>
        public static bool PlayFileGeneric_GetFrameBodyDepth(ref ushort numBody, List<Dictionary<JointType, DepthSpacePoint>> listOfjointsDepth, FileStream fs)
        {
            lock (FileLockBodyDepth)
            {
                try
                {

                    BinaryFormatter myBf = new BinaryFormatter();
                    myBf.Binder = new RecordingFileBinder();
                    numBody = (ushort)myBf.Deserialize(fs);

                    for (ushort i = 0; i < numBody; i++)
                    {
                        listOfjointsDepth.Add((Dictionary<JointType, DepthSpacePoint>)myBf.Deserialize(fs));
                    }

                    return true;
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                    return false;
                }
            }
        }
        #endregion

        #region "Funcoes para fechar os ficheiros "


        /// <summary>
        /// Each close checks for null first, so calling it again or with nothing open does nothing;
        /// it also clears the offset list.
        /// </summary>
        public static void PlayFile_Depth_Close()
        {
            if (fs_play_Depth != null)
            {
                fs_play_Depth.Close();
                fs_play_Depth.Dispose();
                listFilePosition_play_Depth.Clear();
                fs_play_Depth = null;
            }
        }
        /// <summary>
        /// Slot 2 depth close, the same as slot 1.
        /// </summary>
        public static void PlayFile_Depth_Close2()
        {
            if (fs_play_Depth2 != null)
            {
                fs_play_Depth2.Close();
                fs_play_Depth2.Dispose();
                listFilePosition_play_Depth2.Clear();
                fs_play_Depth2 = null;
            }
        }

        /// <summary>
        /// Closes whichever color source slot 1 has open. For video, the frame buffer is disposed
        /// before its stream closes and the decoder after; a decoder dispose error is only logged.
        /// </summary>
        public static void PlayFile_Color_Close()
        {

            if (fs_play_color != null)
            {
                fs_play_color.Close();
                fs_play_color.Dispose();
                listFilePosition_play_color.Clear();
                fs_play_color = null;
            }

            if (fs_play_video != null)
            {
                // The frame buffer was built on fs_play_video, so it is disposed before the stream
                // closes.
                if (theoraPlayer_FrameBuffer1 != null)
                {
                    theoraPlayer_FrameBuffer1.Dispose();
                    theoraPlayer_FrameBuffer1 = null;
                }


                // The shared color offset list is cleared for the video source too.
                fs_play_video.Close();
                fs_play_video.Dispose();
                listFilePosition_play_color.Clear();
                fs_play_video = null;
                try
                {
                    // Disposing the decoder is the last step, and a failure there leaves the
                    // stream already closed.
                    if (decoder1 != null)
                    {
                        decoder1.Dispose();
                        decoder1 = null;
                    }
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                }



            }
        }
        /// <summary>
        /// Slot 2 counterpart of the color close.
        /// </summary>
        public static void PlayFile_Color_Close2()
        {
            if (fs_play_color2 != null)
            {
                fs_play_color2.Close();
                fs_play_color2.Dispose();
                listFilePosition_play_color2.Clear();
                fs_play_color2 = null;
            }

            if (fs_play_video2 != null)
            {
                if (theoraPlayer_FrameBuffer2 != null)
                {
                    theoraPlayer_FrameBuffer2.Dispose();
                    theoraPlayer_FrameBuffer2 = null;
                }


                fs_play_video2.Close();
                fs_play_video2.Dispose();
                listFilePosition_play_color2.Clear();
                fs_play_video2 = null;
                try
                {
                    if (decoder2 != null)
                    {
                        decoder2.Dispose();
                        decoder2 = null;
                    }
                }
                catch (Exception e)
                {
                    LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
                }



            }
        }
        /// <summary>
        /// IR close for slot 1, then slot 2 below, each guarded by a null check.
        /// </summary>
        public static void PlayFile_Ir_Close()
        {
            if (fs_play_Ir != null)
            {
                fs_play_Ir.Close();
                fs_play_Ir.Dispose();
                listFilePosition_play_Ir.Clear();
                fs_play_Ir = null;
            }
        }
        public static void PlayFile_Ir_Close2()
        {
            if (fs_play_Ir2 != null)
            {
                fs_play_Ir2.Close();
                fs_play_Ir2.Dispose();
                listFilePosition_play_Ir2.Clear();
                fs_play_Ir2 = null;
            }
        }
        /// <summary>
        /// Body stream close for slot 1, then slot 2 below, each clearing its list.
        /// </summary>
        public static void PlayFile_Close()
        {
            if (fs_play != null)
            {
                fs_play.Close();
                fs_play.Dispose();
                listFilePosition_play.Clear();
                fs_play = null;
            }
        }
        public static void PlayFile_Close2()
        {
            if (fs_play2 != null)
            {
                fs_play2.Close();
                fs_play2.Dispose();
                listFilePosition_play2.Clear();
                fs_play2 = null;
            }
        }

        /// <summary>
        /// Closes the compare stream and clears its list.
        /// </summary>
        public static void CompareFile_Close()
        {
            if (fs_compare != null)
            {
                fs_compare.Close();
                fs_compare.Dispose();
                listFilePosition_compare.Clear();
                fs_compare = null;
            }
        }

        /// <summary>
        /// Closes both the marker and the optional rod end point stream of slot 1.
        /// </summary>
        public static void PlayFile_Marker_Close()
        {

            if (fs_play_Marker != null)
            {
                fs_play_Marker.Close();
                fs_play_Marker.Dispose();
                listFilePosition_play_Marker.Clear();
                fs_play_Marker = null;
            }

            // The rod end point stream exists only if its file was found when the slot was opened.
            if (fs_play_marker_rodEndPoint != null)
            {
                fs_play_marker_rodEndPoint.Close();
                fs_play_marker_rodEndPoint.Dispose();
                listFilePosition_play_MarkerRodEndPoint.Clear();
                fs_play_marker_rodEndPoint = null;
            }
        }

        public static void PlayFile_Marker_Close2()
        {

            if (fs_play_Marker2 != null)
            {
                fs_play_Marker2.Close();
                fs_play_Marker2.Dispose();
                listFilePosition_play_Marker2.Clear();
                fs_play_Marker2 = null;
            }

            if (fs_play_marker_rodEndPoint2 != null)
            {
                fs_play_marker_rodEndPoint2.Close();
                fs_play_marker_rodEndPoint2.Dispose();
                listFilePosition_play_MarkerRodEndPoint2.Clear();
                fs_play_marker_rodEndPoint2 = null;
            }
        }

        /// <summary>
        /// 2D body close for slot 1, then slot 2 below.
        /// </summary>
        public static void PlayFile_Body2D_Close()
        {
            if (fs_play_Body2D != null)
            {
                fs_play_Body2D.Close();
                fs_play_Body2D.Dispose();
                listFilePosition_play_Body2D.Clear();
                fs_play_Body2D = null;
            }
        }
        public static void PlayFile2_Body2D_Close()
        {
            if (fs_play2_Body2D != null)
            {
                fs_play2_Body2D.Close();
                fs_play2_Body2D.Dispose();
                listFilePosition_play2_Body2D.Clear();
                fs_play2_Body2D = null;
            }
        }
        public static void PlayFile_BodyDepth_Close()
        {
            if (fs_play_BodyDepth != null)
            {
                fs_play_BodyDepth.Close();
                fs_play_BodyDepth.Dispose();
                listFilePosition_play_BodyDepth.Clear();
                fs_play_BodyDepth = null;
            }
        }
        public static void PlayFile2_BodyDepth_Close()
        {
            if (fs_play2_BodyDepth != null)
            {
                fs_play2_BodyDepth.Close();
                fs_play2_BodyDepth.Dispose();
                listFilePosition_play2_BodyDepth.Clear();
                fs_play2_BodyDepth = null;
            }
        }

        /// <summary>
        /// Closes the slot 1 mapping file and sets the tables published to File_Mapping back to
        /// null.
        /// </summary>
        public static void PlayFile_ColorToDepthArray_Close()
        {

            if (fs_play_depthToColorMapping != null)
            {
                fs_play_depthToColorMapping.Close();
                fs_play_depthToColorMapping.Dispose();

                // Nulling the shared tables stops slot 1 playback from using mapping data from the
                // previous take.
                File_Mapping.colorToDepthMappingArray_play1 = null;
                File_Mapping.depthFrameToCameraSpaceTable1_play1 = null;
                fs_play_depthToColorMapping = null;
            }
        }
        /// <summary>
        /// Slot 2 counterpart of the mapping close.
        /// </summary>
        public static void PlayFile_ColorToDepthArray_Close2()
        {

            if (fs_play2_depthToColorMapping != null)
            {
                fs_play2_depthToColorMapping.Close();
                fs_play2_depthToColorMapping.Dispose();

                File_Mapping.colorToDepthMappingArray_play2 = null;
                File_Mapping.depthFrameToCameraSpaceTable1_play2 = null;
                fs_play2_depthToColorMapping = null;
            }
        }

        #endregion

        #region "Estruturas de frames"

        /// <summary>
        /// One captured frame waiting in list_frameBuffer. Array and list fields are references to
        /// the objects passed to Record_BodyFrame, except the color bytes, which were copied there.
        /// Changes the caller makes to those objects before the writer runs reach the file.
        /// </summary>
        private struct FrameBuffer
        {
            /// <summary>
            /// Milliseconds since the previous recorded frame, 0 for the first.
            /// </summary>
            public long timeWatch;
            /// <summary>
            /// Depth samples written as LZ4-compressed byte pairs by the writer thread.
            /// </summary>
            public ushort[] frameDepthArray;
            public int frameDepthWidth;
            public int frameDepthHeight;
            public int frameDepthMaxD;
            public int frameDepthMinD;
            public ushort[] frameIrArray;
            public int frameIrWidth;
            public int frameIrHeight;
            /// <summary>
            /// BGR32 pixels copied from the color bitmap, 4 bytes per pixel.
            /// </summary>
            public byte[] frameColorArray;
            public int frameColorWidth;
            public int frameColorHeight;
            public long numRealFrame;
            public TimeSpan timeSpan;
            public Vector4 florClipPlane;
            /// <summary>
            /// Number of bodies. The writer reads this many entries from each body list below.
            /// </summary>
            public ushort numBody;
            /// <summary>
            /// Per-body data lists, aligned by index: entry i of each list belongs to the same
            /// body.
            /// </summary>
            public List<IReadOnlyDictionary<JointType, Joint>> listOfjoints;
            public List<HandState> listHandLeftState;
            public List<HandState> listHandRightState;
            public List<IReadOnlyDictionary<JointType, JointOrientation>> listJoinOrientation;
        }

        /// <summary>
        /// One color frame in a 64-frame Theora block. It holds raw BGR32 pixels before
        /// EncodecThread runs and the encoded packet bytes afterwards.
        /// </summary>
        private struct videoTheoraFrame
        {
            /// <summary>
            /// Replaced in place by EncodecThread with the packet bytes that it writes to the .kv
            /// file.
            /// </summary>
            public byte[] frameColorArray;
            public int frameColorWidth;
            public int frameColorHeight;
            public long timeStamp;
        }

        #endregion
    }
}
