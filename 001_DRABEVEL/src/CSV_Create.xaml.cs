/*
 * Exports recorded skeleton playback data to CSV files. The constructor opens the body and marker
 * play files and loads each one's list of per-frame byte offsets, and the user then picks joints,
 * a frame range and output options. BtnCreate_Click asks CSV_FileSaveDialog to open csvFileWriter,
 * then hands the frame loop to a worker thread. For each frame the thread seeks to the frame's
 * offset, reads it, and fills one row through CSV_Write_Joints, CSV_Write_2DPoints and
 * CSV_Write_Marker in that order. The thread's finally block closes the writer and depth resources
 * and closes the window on the UI thread, where Window_Closed releases the play files.
 * Export_8Point is a separate static export that writes nine fixed joints from the first body
 * frame only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Kinect;
using ShosabiApiLibrary;
using System.Xml.Serialization;
using OpenTK;
using System.Windows.Controls;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

namespace DRABEVEL
{
    public partial class CSV_Create : Window
    {
        /// <summary>
        /// Holds the instance that is currently open. The constructor sets it and Window_Closed
        /// sets it back to null.
        /// </summary>
        public static CSV_Create my_CSVCreateWindow = null;

        /// <summary>
        /// Folder of the recording. Its last path segment must be at least 21 characters long,
        /// because every stream file name is built from the first 21 characters of that segment; a
        /// shorter segment makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        private string openFileName;

        // File Stream gets stored here while playfile is open
        private FileStream fs_body_data = null;
        /// <summary>
        /// Marker play file stream. It is opened in the constructor, read once per exported frame
        /// in CSV_Write_Marker, and closed in Window_Closed.
        /// </summary>
        private FileStream fs_marker_data = null;
        /// <summary>
        /// Created by CSV_FileSaveDialog and written by the export thread. Both that thread's
        /// finally block and Window_Closed close it and set it to null, so whichever runs second
        /// finds null and skips it.
        /// </summary>
        private CsvFileWriter csvFileWriter = null;
        
        /// <summary>
        /// Frame count returned when the body file is opened. It is the default end frame and the
        /// upper bound applied by both frame text box handlers.
        /// </summary>
        private long maxFrame = 0;
        /// <summary>
        /// Start of the export range. With end_Frame it also goes into the suggested CSV file name.
        /// </summary>
        private long init_frame = 0;
        /// <summary>
        /// Inclusive end of the export range.
        /// </summary>
        private long end_Frame = 0;

        // 1 - Kinect 1, 2 - Kinect 2
        private byte numSide = 1;
        /// <summary>
        /// Replaces the export range and updates both text boxes. The update goes through
        /// Dispatcher.Invoke, so this can be called from a thread other than the UI thread. Setting
        /// Text raises the TextChanged handlers, which clamp the shown values to 0..maxFrame.
        /// </summary>
        public void Modif_InitEnd_Frame(long init_frame, long end_Frame)
        {
            // The fields are updated before the text boxes, so the fields keep the raw values even
            // when the boxes clamp what they show.
            this.init_frame = init_frame;
            this.end_Frame = end_Frame;
            this.Dispatcher.Invoke(() =>
            {
                lbStartFrame.Text = this.init_frame.ToString();
                lbEndFrame.Text = this.end_Frame.ToString();
            });
        }

        /// <summary>
        /// Read-only view of which Kinect side (1 or 2) this window reads.
        /// </summary>
        public byte ScreenSide
        {
            // Used elsewhere to choose the side-specific marker list, 2D point copy and camera
            // space table.
            get { return this.numSide; }
        }

        /// <summary>
        /// Byte offset of each frame in the body file, indexed by frame number. Its Count decides
        /// which frame numbers the export loop accepts.
        /// </summary>
        private List<long> listFilePosition_body_data = new List<long>();
        /// <summary>
        /// Byte offset of each frame in the marker file, indexed by the same frame number used for
        /// the body file.
        /// </summary>
        private List<long> listFilePosition_marker_data = new List<long>();
        /// <summary>
        /// Both open calls in the constructor receive this by reference. Whatever value it holds
        /// after them is used to parse both body frames and marker frames.
        /// </summary>
        private byte version_Play = (byte)3;

        /// <summary>
        /// One shadow flag per joint checkbox. Each click handler flips its flag and then sets the
        /// box from it. cbxAll_Checked and cbxAll_Unchecked set all 25 flags together with the
        /// boxes.
        /// </summary>
        bool cbxHeadCheck = true;
        bool cbxNeckCheck = true;
        bool cbxShoulderLeftCheck = true;
        bool cbxSpineShoulderCheck = true;
        bool cbxShoulderRightCheck = true;
        bool cbxSpineMidCheck = true;
        bool cbxElbowLeftCheck = true;
        bool cbxElbowRightCheck = true;
        bool cbxHandTipLeftCheck = true;
        bool cbxHandLeftCheck = true;
        bool cbxThumbLeftCheck = true;
        bool cbxWristLeftCheck = true;
        bool cbxHandTipRightCheck = true;
        bool cbxHandRightCheck = true;
        bool cbxThumbRightCheck = true;
        bool cbxWristRightCheck = true;
        bool cbxSpineBaseCheck = true;
        bool cbxHipRightCheck = true;
        bool cbxHipLeftCheck = true;
        bool cbxKneeRightCheck = true;
        bool cbxKneeLeftCheck = true;
        bool cbxAnkleRightCheck = true;
        bool cbxAnkleLeftCheck = true;
        bool cbxFootLeftCheck = true;
        bool cbxFootRightCheck = true;

        /// <summary>
        /// Opens the body and marker play files found in the recording folder and sets the initial
        /// range and checkbox state. Passing zero for both frame arguments means the whole
        /// recording.
        /// </summary>
        public CSV_Create(byte numSide, string fileName, long init_frame = 0, long endFrame = 0)
        {
            // Published first, so the static reference points at this window while it is being
            // built.
            my_CSVCreateWindow = this;

            LogOut.WriteLine("CSV出力　－　CSV_Create.CSV_Create()", LogOut.LogLevel.Normal);

            // Disables the workspace menu while this window is open. Window_Closed enables it
            // again.
            WorkSpace.MenuIsEnable(false);
            this.numSide = numSide;
            // Must run before any named control such as grdOutputOption or lbStartFrame is
            // touched, because it creates those controls.
            InitializeComponent();

            // When TAKCooperation.IsEnabled is true, both output option grids are hidden.
            if (TAKCooperation.IsEnabled)
            {
                // TAK協力用機能設定 ------------------
                this.grdOutputOption.Visibility = System.Windows.Visibility.Hidden;
                this.grdOutputOption_Img.Visibility = System.Windows.Visibility.Hidden;
                // TAK協力用機能設定 ------------------
            }

            MainWindow.ChargeDataBinding(this);

            // Kept for later file name building in CSV_FileSaveDialog and CSV_Open_2DPoints.
            openFileName = fileName;

            string samVideoData = fileName.Substring(fileName.LastIndexOf('\\') + 1);
            samVideoData = samVideoData.Substring(0, 21);

            // First 21 characters of the folder's last segment. Every stream file name shares this
            // key, for example "Kinect-Body-" + key + ".kb" inside the folder.
            string kinectDataPath = openFileName.Substring(openFileName.LastIndexOf('\\') + 1, 21);

            // The body stream lives inside the recording folder, because Path.Combine treats
            // fileName as a directory.
            string streamFilePath = System.IO.Path.Combine(fileName, "Kinect-Body-" + kinectDataPath + ".kb");

            // Opens the body file and fills the offset list and version. The returned frame count
            // becomes maxFrame.
            maxFrame = BodyFile.PlayFileGeneric_Open(streamFilePath, 
                ref fs_body_data, ref listFilePosition_body_data, ref version_Play);
            
            // Marker file for the same recording, with the same 21-character key.
            streamFilePath = System.IO.Path.Combine(fileName, "Kinect-Marker-" + kinectDataPath + ".km");
            // The return value is ignored. Only the stream, the offset list and the version are
            // kept.
            BodyFile.PlayFileMarkerGeneric_Open(streamFilePath,
                ref fs_marker_data, ref listFilePosition_marker_data, ref version_Play);

            // Both values at zero select the full range. For example, with maxFrame 300 the range
            // becomes 0..300. Any other pair is used exactly as given, including a nonzero start
            // with an end of zero.
            if ((init_frame == 0) && (endFrame == 0))
            {
                this.init_frame = 0;
                this.end_Frame = maxFrame;
            }
            else
            {
                this.init_frame = init_frame;
                this.end_Frame = endFrame;
            }
            // The 2D point option is always shown, even when the output option grids are hidden.
            cbx2DPoint.Visibility = System.Windows.Visibility.Visible;

            // Setting this text raises lbStartFrame_TextChanged, which can change the shown value.
            lbStartFrame.Text = init_frame.ToString();
            lbEndFrame.Text = end_Frame.ToString();

            // The handler is also called directly, with null arguments it does not read. This
            // makes all joint boxes and all shadow flags start out true.
            cbxAll.IsChecked = true;
            cbxAll_Checked(null, null);
        }

        /// <summary>
        /// Fills the Euler rotation-order choices. CSV_Write_Joints casts SelectedIndex directly to
        /// Quaternion.EulerOrder, so this list must stay in that enum's order.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            List<string> s_list = new List<string>() 
            {                                        
                "(Yaw, Pitch, Roll)"
                , "(Pitch, Yaw, Roll)"
                , "(Pitch, Roll, Yaw)"
                , "(Roll, Pitch, Yaw)"
                , "(Roll, Yaw, Pitch)"          
                , "(Yaw, Roll, Pitch)"
            };
            // Index 0 is the default order.
            cb_eulerOrder.ItemsSource = s_list;
            cb_eulerOrder.SelectedIndex = 0;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing raises Window_Closed, which releases the streams.
            Close();
        }

        /// <summary>
        /// Static, so the last chosen save folder carries over to later instances of this window.
        /// An empty string means no folder has been chosen yet, and the dialog then opens in
        /// HpgSettings.HpgDocFolder.
        /// </summary>
        private static string beforeSelectedFolder = "";

        /// <summary>
        /// Releases everything the window holds: the body stream, the marker stream, the writer if
        /// the export thread has not already closed it, and the menu lock.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Cleared first, so outside code stops seeing this window while its resources are
            // being released.
            my_CSVCreateWindow = null;

            // Each stream is closed and set to null, and its offset list is cleared.
            if (fs_body_data != null)
            {
                fs_body_data.Close();
                fs_body_data.Dispose();
                listFilePosition_body_data.Clear();
                fs_body_data = null;
            }

            if (fs_marker_data != null)
            {
                fs_marker_data.Close();
                fs_marker_data.Dispose();
                listFilePosition_marker_data.Clear();
                fs_marker_data = null;
            }

            // Covers closing the window without exporting after a destination was already opened.
            // In the normal path the export thread has already set this to null.
            if (csvFileWriter != null)
            {
                csvFileWriter.Close();
                csvFileWriter.Dispose();
                csvFileWriter = null;
            }

            // Menu has been disabled on window load to prevent interference
            WorkSpace.MenuIsEnable(true);
        }

        /// <summary>
        /// Runs the whole export. It gets a destination, reads every UI value on the UI thread,
        /// then starts a worker thread that writes one row per frame while a modal WaitDialog
        /// blocks input.
        /// </summary>
        private void BtnCreate_Click(object sender, RoutedEventArgs e)
        {
            // Logs the start of the export.
            LogOut.WriteLine("CSV出力-出力ボタン　－　CSV_Create.BtnCreate_Click()", LogOut.LogLevel.Normal);
            // Returns if the user cancels the dialog or the writer cannot be created. In both
            // cases nothing is started.
            if (!CSV_FileSaveDialog())
            {
                // Error condition due to inability to Write to the destination path.
                return;
            }
            // Local copies of the range. These, not the fields, drive the frame loop.
            long iniFrame = 0;
            long endFrame = 0;

            // TryParse leaves 0 when the text is not a number. The TextChanged handlers already
            // keep each box within 0..maxFrame.
            long.TryParse(lbStartFrame.Text.ToString(), out iniFrame);
            long.TryParse(lbEndFrame.Text.ToString(), out endFrame);

            // 関節リスト
            var CSV_Joint = checkJointSelected();

            // キネクトから得られる各値が入っている
            bool cbx2DPoint_isChecked = cbx2DPoint.IsChecked.Value;
            // 各マーカー
            bool cbxMarker_isChecked = cbxMarker.IsChecked.Value;
            // 関節角度
            bool cbxJointOrientation_EulierAngle_isChecked = cbxJointOrientation_EulierAngle.IsChecked.Value;
            // 経過時間
            bool cbxMarker_isChekde = cbxTime.IsChecked.Value;
            // オイラー角の計算に使用される回転の順序
            int cb_eulerOrder_SelectedIndex = cb_eulerOrder.SelectedIndex;

            // Created on the UI thread, which owns it. The worker closes it through the Dispatcher
            // when it finishes.
            WaitDialog waitDialog = new WaitDialog(false);
            waitDialog.Owner = this;

            // Frame reading and writing run on this thread. That is why every checkbox and combo
            // value was copied into locals above: WPF controls may only be read on the thread that
            // created them.
            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                // Declared outside the try block so the finally block can close them. They stay
                // null unless the 2D point option opens the depth file.
                FileStream fs_depth = null;
                List<long> listFilePosition_depth = null;

                try
                {
                    // Get Marker Positions as retained in the global variable
                    SpheresList copyOfMarkerSphereList = 
                            OpenTK_Body.GetCopyOfMarkerSpheresList(numSide);

                    TimeSpan timeFromMSec_OpenTK_MainWindow = TimeSpan.Zero;

                    // Remains null unless the 2D point option is checked.
                    _2D_CoordinatePoints _2dCPoints = null;

                    byte version_2dPoints = 0;

                    // Depthの座標を寄せ集めた1D配列。
                    DepthSpacePoint[] colorToDepthMappingTable = null;

                    // Carried from frame to frame by reference into CSV_Write_2DPoints. The value
                    // -1 means no mapping table is held yet.
                    long  colorToDepthMapping_NumData = -1;

                    // Opens the depth stream and the color-to-depth table only when 2D points are
                    // requested. Otherwise every ref argument stays null.
                    CSV_Open_2DPoints(ref version_2dPoints, ref fs_depth, 
                        ref listFilePosition_depth, ref _2dCPoints, 
                        cbx2DPoint_isChecked);

                    // The range is inclusive. A range of 0..300 visits 301 frame numbers. If the
                    // start is greater than the end, no rows are written and the CSV file stays
                    // empty.
                    for (long numFrame = iniFrame; numFrame <= endFrame; numFrame++)
                    {
                        // Frame numbers with no body offset are skipped without writing a row.
                        if (numFrame >= listFilePosition_body_data.Count || numFrame < 0)
                        {
                            continue;
                        }
                        // Declarations for the playfile reader (order matterns)
                        long file_position = 0;
                        // These locals are created again for every frame, so nothing read for one
                        // frame carries into the next.
                        long idxStreamFrame = 0;
                        TimeSpan timeFromMSec_16ms_play = TimeSpan.Zero;
                        // 床情報
                        Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
                        // Filled by the frame reader and not read here.
                        ushort new_idTypeTools = 0;

                        // Joint Data for 6 possible bodies that can exist
                        List<IReadOnlyDictionary<JointType, Joint>> listOfjoints = 
                            new List<IReadOnlyDictionary<JointType, Joint>>();

                        // ReasonXs: individual values are never actually used
                        List<HandState> reasonX_listHandsState_left = new List<HandState>();
                        // ReasonXs: individual values are never actually used
                        List<HandState> reasonX_listHandsState_right = new List<HandState>();
                        // Unlike the hand states, these orientations are used: CSV_Write_Joints
                        // turns them into Euler angles.
                        List<IReadOnlyDictionary<JointType, JointOrientation>> reasonX_listJointOrientations = 
                            new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                        // Move to body file play frame
                        fs_body_data.Seek(listFilePosition_body_data[(int)numFrame], SeekOrigin.Begin);

                        // Reads the frame at the stream's current position, so it depends on the
                        // Seek just before it.
                        BodyFile.PlayFileGeneric_GetFrame(version_Play, fs_body_data
                            , ref file_position, ref idxStreamFrame, ref timeFromMSec_16ms_play
                            , ref floorClipPlane, ref new_idTypeTools
                            , listOfjoints, reasonX_listHandsState_left, reasonX_listHandsState_right
                            , reasonX_listJointOrientations);

                        // One row per frame. Its columns are the frame number, then joint cells,
                        // then 2D point cells, then marker cells, always in that order.
                        CsvRow row = new CsvRow(); 

                        // The first cell is the frame number, so every row has at least one cell.
                        row.Add(numFrame.ToString());
                        // 各関節を記録する

                        this.CSV_Write_Joints(ref row, listOfjoints, CSV_Joint, 
                            reasonX_listJointOrientations, cb_eulerOrder_SelectedIndex,
                            cbxJointOrientation_EulierAngle_isChecked, cbxMarker_isChecked,
                            cbx2DPoint_isChecked);

                        // Kinectから得られるColorカメラ座標系での２Ｄ座標。
                        this.CSV_Write_2DPoints(ref row, cbx2DPoint_isChecked, 
                            _2dCPoints, numFrame, ref colorToDepthMapping_NumData, 
                            version_2dPoints, fs_depth, listFilePosition_depth, 
                            ref colorToDepthMappingTable);

                        // Must run after the joint and 2D point calls, because marker cells are
                        // appended at the end of the row.
                        this.CSV_Write_Marker(ref row, cbxMarker_isChecked, 
                            copyOfMarkerSphereList, floorClipPlane, numFrame);

                        // 空白行ができないようにしておく。
                        if (row.Count > 0)
                        {
                            // Writes this frame's finished row.
                            csvFileWriter.WriteRow(row);
                        }
                    }
                }
                catch (Exception ee)
                {
                    // Any exception ends the loop. It is logged, and rows already written stay in
                    // the file, because the finally block still closes the writer.
                    LogOut.Write(ee, LogOut.LogLevel.Normal);
                }
                finally
                {
                    // Closing here flushes the rows. Setting the field to null tells Window_Closed
                    // that nothing is left to close.
                    if (csvFileWriter != null)
                    {
                        csvFileWriter.Close();
                        csvFileWriter.Dispose();
                        csvFileWriter = null;
                    }
                    if (fs_depth != null)
                    {
                        fs_depth.Close();
                        fs_depth.Dispose();
                        fs_depth = null;
                    }
                    if (listFilePosition_depth != null)
                    {
                        // Only the list is cleared. The depth stream was already closed just
                        // above.
                        listFilePosition_depth.Clear();
                    }

                    // Called on every exit, including when the 2D point option never opened the
                    // table.
                    File_Mapping.Close_CSV_ColorToDepthTable();

                    // UI objects belong to the UI thread, so the worker marshals the closing steps
                    // through Dispatcher.Invoke.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Closing the wait dialog ends its ShowDialog call in BtnCreate_Click.
                        waitDialog.Close();
                        MainWindow.myMainWindows.Activate();
                        // Closing this window raises Window_Closed, which releases the play files
                        // and enables the menu again.
                        this.Close();
                    }));
                }
            })).Start();
            // The worker was started before this line, but its final Dispatcher.Invoke can only
            // run while the UI thread pumps messages. That pumping happens inside this modal loop,
            // so the dialog is shown before the worker can close it.
            waitDialog.ShowDialog();
        }
        /// <summary>
        /// Asks for a destination and opens csvFileWriter on it. It returns true only when the
        /// writer was created. It returns false on cancel, and also on any exception after showing
        /// an error alert.
        /// </summary>
        private bool CSV_FileSaveDialog()
        {
            try
            {
                // Same 21-character key as the stream files.
                string samVideoData = openFileName.Substring(openFileName.LastIndexOf('\\') + 1);
                samVideoData = samVideoData.Substring(0, 21);
                // Fallback path inside the recording folder. It is used when the user confirms the
                // dialog with an empty file name.
                string dstFilePath = System.IO.Path.Combine(openFileName, "Kinect-Csv-" + samVideoData +
                    "_" + init_frame.ToString() + "_" + end_Frame.ToString() + ".csv");

                System.Windows.Forms.SaveFileDialog sfd =
                           new System.Windows.Forms.SaveFileDialog();

                sfd.Filter = "CSV File|*.csv";
                sfd.Title = "Save a CSV File";
                // An empty string means the first export of this session.
                if (beforeSelectedFolder == "")
                {
                    sfd.InitialDirectory = HpgSettings.HpgDocFolder;
                }
                else
                {
                    sfd.InitialDirectory = beforeSelectedFolder;
                }
                // The suggested name holds the patient code, the recording key and the frame
                // range. If WorkSpace.myPatient is null, this line throws, and the catch block
                // below shows the error dialog.
                sfd.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-"
                    + samVideoData + "-" + init_frame.ToString() + "-" + end_Frame.ToString() + ".csv";

                System.Windows.Forms.DialogResult result = sfd.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // Only a non-empty name replaces the fallback path and updates the remembered
                    // folder.
                    if (sfd.FileName != "")
                    {
                        dstFilePath = sfd.FileName;
                        // GetDirectoryName returns null for a root path. That case falls back to
                        // an empty string, so the next dialog opens in the default folder.
                        beforeSelectedFolder = System.IO.Path.GetDirectoryName(dstFilePath) ?? "";
                    }
                }
                else
                {
                    // Cancel returns before the writer is created, so no file is touched.
                    return false;
                }

                // Opening the destination can fail, for example when the file is locked. That
                // exception lands in the catch block below.
                csvFileWriter = new CsvFileWriter(dstFilePath);

            }
            catch (Exception ee)
            {
                LogOut.Write(ee, LogOut.LogLevel.Normal);

                // Title and message come from application resources. The exception message is
                // appended to the text.
                string titleText = Application.Current.TryFindResource("CSV_Create_Error").ToString();
                string messageText = Application.Current.TryFindResource("CSV_Create_ErrorText").ToString() + "\n" 
                    +ee.Message;
                // This runs on the UI thread, so Invoke just runs the alert right away and blocks
                // until it is dismissed.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    new AlertDialog(titleText, messageText, AlertDialog.typeButton.OK, true).ShowDialog();
                }));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends the chosen body's joints to the row. Each selected joint gets 5 cells (type,
        /// tracking state, X, Y, Z), plus 3 Euler cells when angles are requested. When more
        /// columns follow, the row is padded so those columns start at the same position in every
        /// row.
        /// </summary>
        private void CSV_Write_Joints(ref CsvRow row, List<IReadOnlyDictionary<JointType, Joint>> listOfjoints,
            List<bool> CSV_Joint, List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations,
            int cb_eulerOrder_SelectedIndex, bool cbxJointOrientation_EulierAngle_isChecked, bool cbxMarker_isChecked,
            bool cbx2DPoint_isChecked)
        {
            // Calculates the Index of the body being tracked for collection.
            short bodyIndex = 0;
            // KinectDrive.CalculateBodyID picks which of the bodies in the frame is exported for
            // this side.
            bodyIndex = KinectDrive.CalculateBodyID(numSide, listOfjoints);
            if (listOfjoints != null)
            {
                // A negative index falls back to the first body.
                if (bodyIndex < 0) bodyIndex = 0; // ※※検討余地あり ※※
                // An index past the end of the list also falls back to the first body.
                if (listOfjoints.Count <= bodyIndex) bodyIndex = 0;

                // Collects the values of each joint.
                if (listOfjoints.Count > 0)
                {
                    // Only this one body is written, even if the frame holds several.
                    IReadOnlyDictionary<JointType, Joint> joints = listOfjoints[bodyIndex];
                    // Joints are visited by their position in the dictionary. CSV_Joint has 25
                    // entries, so the dictionary must not hold more than 25 joints.
                    for (int numJoint = 0; numJoint < joints.Count; numJoint++)
                    {
                        // Flag i pairs with the i-th dictionary entry. The order built in
                        // checkJointSelected therefore has to match the order in which the
                        // dictionary yields its joints.
                        if (CSV_Joint[numJoint] == true)
                        {
                            // ここで書く内容を限定しているのであれば、
                            // 必要なカラムを用意する事ができる。
                            row.Add(joints.ElementAt(numJoint).Value.JointType.ToString());
                            // TrackingState is written as its enum name.
                            row.Add(joints.ElementAt(numJoint).Value.TrackingState.ToString());
                            // Positions use default ToString, so the decimal separator follows the
                            // current culture.
                            row.Add(joints.ElementAt(numJoint).Value.Position.X.ToString());
                            row.Add(joints.ElementAt(numJoint).Value.Position.Y.ToString());
                            row.Add(joints.ElementAt(numJoint).Value.Position.Z.ToString());

                            // This adds 3 cells per selected joint, so it must agree with the
                            // width used in the padding step below.
                            if (cbxJointOrientation_EulierAngle_isChecked)
                            {
                                try
                                {
                                    // Uses the same body index and joint position as the position
                                    // cells. If the orientation list is shorter, an exception is
                                    // thrown and the catch block writes blanks instead.
                                    Microsoft.Kinect.Vector4 quat = listJointOrientations[bodyIndex].ElementAt(numJoint).Value.Orientation;
                                    // The combo index becomes the enum value directly. For
                                    // example, index 1 gives the second enum member, which matches
                                    // the "(Pitch, Yaw, Roll)" entry only because the two lists
                                    // share an order.
                                    Quaternion.EulerOrder eulerOrder = (Quaternion.EulerOrder)cb_eulerOrder_SelectedIndex;
                                    Quaternion.EulerDegrees eulerAngles = DRABEVEL.Quaternion.ToEuler(quat, eulerOrder).ToDegrees();
                                    // N3 gives three decimals, using the current culture's
                                    // separators.
                                    row.Add(eulerAngles.Yaw.ToString("N3"));
                                    row.Add(eulerAngles.Pitch.ToString("N3"));
                                    row.Add(eulerAngles.Roll.ToString("N3"));
                                }
                                catch
                                {
                                    // Three blank cells take the place of yaw, pitch and roll, so
                                    // the row keeps its width when conversion fails.
                                    for (int i = 0; i < 3; i++)
                                    {
                                        row.Add("");
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Padding only matters when 2D point or marker cells follow the joints.
            if ((cbxMarker_isChecked || cbx2DPoint_isChecked))
            {
                int dataWritten;
                int valdWrittenPerJoints;
                // 3 + 3 + 2 is the 8 cells written per joint with Euler angles: 5 fixed cells plus
                // 3 angles. 3 + 2 is the 5 fixed cells alone.
                valdWrittenPerJoints = cbxJointOrientation_EulierAngle_isChecked == true ? 3 + 3 + 2 : 3 + 2;
                // For example, 25 selected joints with angles give 1 + 8 × 25 = 201 cells. Without
                // angles they give 1 + 5 × 25 = 126. A frame with no body gets 200 blank cells
                // after its frame number.
                dataWritten = 1 + valdWrittenPerJoints * CSV_Joint.FindAll(o => o).Count;
                // The row is only ever padded, never truncated.
                if (row.Count < dataWritten)
                {
                    for (int i = row.Count; i < dataWritten; i++)
                    {
                        row.Add("");
                    }
                }
            }
        }
        /// <summary>
        /// Prepares everything the 2D point columns need. It copies this side's 2D points, opens
        /// the recording's depth stream and opens the color-to-depth table. If the option is
        /// unchecked, every ref argument is left as it was.
        /// </summary>
        private void CSV_Open_2DPoints(ref byte version, ref FileStream fs_depth,
            ref List<long> listFilePosition_depth, ref _2D_CoordinatePoints _2dCPoints,
            bool cbx2DPoint_isChecked)
        {
            if (cbx2DPoint_isChecked == true)
            {
                // Works on a copy, so refreshing 3D values during export does not touch the shared
                // workspace points.
                _2dCPoints = WorkSpace.GetCopyOf_2DCoordinatePoints(numSide);

                string samVideoData = openFileName.Substring(openFileName.LastIndexOf('\\') + 1, 21);
                // Depth stream name, built from the same 21-character key.
                string streamFile = System.IO.Path.Combine(openFileName, "Kinect-Depth-" + samVideoData + ".kd");
                // A negative return value is treated as failure to open.
                if (BodyFile.PlayFileDepthGeneric_Open(streamFile, ref fs_depth,
                    ref listFilePosition_depth, ref version) < 0)
                {
                    // Records on WorkSpace._2D_CoordinatePoints_Play1 that depth information is
                    // missing.
                    WorkSpace._2D_CoordinatePoints_Play1.notDepthInfo_Block = true;
                }
                else
                {
                    WorkSpace._2D_CoordinatePoints_Play1.notDepthInfo_Block = false;
                }

                // Opened here and closed by the export thread's finally block.
                File_Mapping.Open_CSV_ColorToDepthTable(openFileName);
            }
        }
        /// <summary>
        /// Appends 4 cells per 2D point: a POINT_n label and X, Y, Z. The coordinates are filled
        /// only when this frame's depth data and a color-to-depth table are both available. The
        /// mapping table carries over between frames through the ref parameters.
        /// </summary>
        private void CSV_Write_2DPoints(ref CsvRow row, bool cbx2DPoint_isChecked,
            _2D_CoordinatePoints _2dCPoints, long numFrame, ref long colorToDepthMapping_NumData, 
            byte version, FileStream fs_depth, List<long> listFilePosition_depth,
            ref DepthSpacePoint[] colorToDepthMappingTable)
        {
            if (cbx2DPoint_isChecked == true)
            {
                // Stays false when depth data or a mapping table is missing. The point cells are
                // then left blank.
                bool canValue3D = false;
                KinectDrive.FrameDepth frameDepth = new KinectDrive.FrameDepth();
                long fp = 0;
                // Without an open depth stream, frameDepth.data stays null and every point in this
                // frame gets blank cells.
                if (fs_depth != null && listFilePosition_depth != null)
                {
                    // Uses the body frame number to pick the depth frame offset.
                    fs_depth.Seek(listFilePosition_depth[(int)numFrame], SeekOrigin.Begin);

                    // Depthファイルから得られたDepthFrame
                    // 生成した、Depthからカラーへのマッピングテーブルを作る。
                    // 未代入のときはcolorToDepthMappingTable == null 
                    // 以後は存在するcolorToDepthMapping_NumDataは-1、
                    BodyFile.PlayFileGeneric_GetFrameDepth(version, ref frameDepth, 
                        fs_depth, ref fp);
                }
                // The mapping count is updated by reference and carried into the next frame.
                var colorToDepthMappingTableTMP =
                    File_Mapping.Get_CSV_ColorToDepthMappingArray
                    (numFrame, ref colorToDepthMapping_NumData);
                // The held table is replaced when the count is -1 or a new array comes back.
                // Otherwise the previous table is kept. For example, if frame 10 returns array A
                // and frame 11 returns null with a count of 5, A is used again for frame 11.
                if (colorToDepthMapping_NumData == -1 || colorToDepthMappingTableTMP != null)
                {
                    colorToDepthMappingTable = colorToDepthMappingTableTMP;
                }

                // 3D values need both this frame's depth data and a mapping table.
                if ((frameDepth.data != null) && (colorToDepthMappingTable != null))
                {
                    // Each side uses its own depth-to-camera-space table.
                    if (numSide == 1)
                    {
                        _2dCPoints.Refresh_3DValues(frameDepth.data, File_Mapping.depthFrameToCameraSpaceTable1_play1, colorToDepthMappingTable);
                    }
                    else if (numSide == 2)
                    {
                        _2dCPoints.Refresh_3DValues(frameDepth.data, File_Mapping.depthFrameToCameraSpaceTable1_play2, colorToDepthMappingTable);
                    }
                    // From here on, this frame's coordinates come from the refreshed values.
                    canValue3D = true;
                }

                // The point count is read once before the loop.
                for (int numPoint = 0, pointsCount = _2dCPoints.getNumberOf2DPoint(); numPoint < pointsCount; numPoint++)
                {
                    OpenTK.Vector3 point = _2dCPoints.getPointCoordinates(numPoint);
                    // Labels are 1-based: the first point is POINT_1.
                    row.Add("POINT_" + (numPoint + 1));
                    // 予めゴミを含むアドレスは-1にしておいて・・初期化しているので、
                    // 規定以下のデータは出力しない。
                    if (canValue3D && point.Z >= 0)
                    {
                        // N3 gives three decimals in the current culture.
                        row.Add(point.X.ToString("N3"));
                        row.Add(point.Y.ToString("N3"));
                        row.Add(point.Z.ToString("N3"));
                    }
                    else
                    {
                        // Blank cells keep the 4-cells-per-point layout, so later marker columns
                        // line up.
                        row.Add("");
                        row.Add("");
                        row.Add("");
                    }
                }
            }
        }
        /// <summary>
        /// Reads this frame's marker record, applies it to the marker sphere copy together with the
        /// frame's floor plane, and appends a label plus X, Y, Z for every marker.
        /// </summary>
        private void CSV_Write_Marker(ref CsvRow row, bool cbxMarker_isChecked,
            SpheresList copyOfMarkerSphereList, Microsoft.Kinect.Vector4 floorClipPlane, long numFrame)
        {
            if (cbxMarker_isChecked)
            {
                // 計算値を入れる
                HpgHough hpgHough = new HpgHough(MainWindow.MyKinectDrive);

                long file_position = 0;

                // Indexed by the body frame number, so the marker file needs an offset for every
                // exported frame.
                fs_marker_data.Seek(listFilePosition_marker_data[(int)numFrame], SeekOrigin.Begin);

                // Parses with the same version value that is used for body frames.
                BodyFile.PlayFileGeneric_GetFrameMarker(version_Play, ref hpgHough, fs_marker_data, ref file_position);

                // Updates the sphere copy from this frame's marker values and floor clip plane.
                OpenTK_Body.Charge_NewMarkerValues(ref copyOfMarkerSphereList, floorClipPlane, hpgHough);
                
                // Marker coordinates are read back from the updated copy.
                List<Vector3> chargedOfMarkerSphereList = copyOfMarkerSphereList.Get_ListKinectCoordinete(true);
                for (int numMarker = 0; numMarker < chargedOfMarkerSphereList.Count; numMarker++)
                {
                    // Marker labels are 0-based, unlike the 1-based POINT labels.
                    row.Add("MARKER - ID " + numMarker.ToString());
                    row.Add(chargedOfMarkerSphereList[numMarker].X.ToString());
                    row.Add(chargedOfMarkerSphereList[numMarker].Y.ToString());
                    row.Add(chargedOfMarkerSphereList[numMarker].Z.ToString());
                }
            }
        }
        // 余分に小数点が発生するのでカットする。四捨五入がかかると
        // 次の計算に稼働するときに結果的に多く入力してしまう。
        string DecimalPlaceNoRounding(double d, int decimalPlaces = 2)
        {
            // Shifts the wanted decimals left of the point, cuts off the rest toward zero and
            // shifts back. For example, 1.239 with 2 places becomes 123.9, then 123, then 1.23,
            // and is shown as "1.23". For -1.239 it becomes -123, then "-1.23".
            d = d * Math.Pow(10, decimalPlaces);
            d = Math.Truncate(d);
            d = d / Math.Pow(10, decimalPlaces);
            // The F format then pads with zeros to the same number of places. For example, 1.2
            // with 2 places is shown as "1.20".
            return string.Format("{0:F" + Math.Abs(decimalPlaces) + "}", d);
        }
        /// <summary>
        /// Static export that needs no open window. It reads only the first body frame and writes a
        /// header plus nine rows: neck, both shoulders, both hips, both knees and both ankles. Each
        /// row gets Kinect tracking cells and coordinates taken from
        /// WorkSpace._2D_CoordinatePoints_Play1.
        /// </summary>
        public static void Export_8Point(string fileName)
        {
            // Same 21-character key as the window export, so the same folder-name length rule
            // applies.
            string samVideoData = fileName.Substring(fileName.LastIndexOf('\\') + 1);
            samVideoData = samVideoData.Substring(0, 21);
            // Fallback path inside the recording folder, used when the dialog returns OK with an
            // empty name.
            string dstFilePath = System.IO.Path.Combine(fileName, "FeelField-Csv-" + samVideoData + ".csv");

            System.Windows.Forms.SaveFileDialog sfd =
                       new System.Windows.Forms.SaveFileDialog();

            sfd.Filter = "CSV File|*.csv";
            sfd.Title = "Save a CSV File";
            // Always opens in the user's Documents folder. It does not use the folder remembered
            // by the window export.
            sfd.InitialDirectory =
                Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            sfd.FileName = "FeelField-Csv-" + WorkSpace.myPatient.Code + "-"
                + samVideoData + ".csv";

            System.Windows.Forms.DialogResult result = sfd.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                if (sfd.FileName != "")
                {
                    dstFilePath = sfd.FileName;
                }
            }
            else
            {
                // Cancel returns before any file is created.
                return;
            }

            // Access csv file
            CsvFileWriter CsvWriter = null;
            try
            {
                // The writer is created inside the try block. Any failure from here on is logged
                // at Debug level, and the writer is still closed afterwards.
                CsvWriter = new CsvFileWriter(dstFilePath);

                FileStream fs_header = null;   // File Stream gets stored here while playfile is open
                List<long> listFilePosition1 = new List<long>();
                byte version1 = 0;
                // Key used to find the body stream in the folder.
                string samVideoData2 = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);
                string streamFilePath = System.IO.Path.Combine(fileName, "Kinect-Body-" + samVideoData2 + ".kb");


                // The stream, offsets and version are all local to this export. The return value
                // is ignored.
                BodyFile.PlayFileGeneric_Open(streamFilePath, ref fs_header, ref listFilePosition1, ref version1);

                // Declarations for the playfile reader (order matters)
                long file_position = 0;
                long idxStreamFrame = 0;
                TimeSpan timeFromMSec_16ms_play = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
                ushort new_idTypeTools = 0;

                // Joint Data for 6 possible bodies that can exist
                List<IReadOnlyDictionary<JointType, Joint>> listOfjoints = 
                    new List<IReadOnlyDictionary<JointType, Joint>>();

                // ReasonXs: Individual values are never actually used
                List<HandState> reasonX_listHandsState_left = new List<HandState>();
                // ReasonXs: Individual values are never actually used
                List<HandState> reasonX_listHandsState_right = new List<HandState>();
                // Reasonxs: Individual values are never actually used
                List<IReadOnlyDictionary<JointType, JointOrientation>> reasonX_listJointOrientations = 
                    new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                HpgHough hpgHough = new HpgHough(MainWindow.MyKinectDrive);

                // First of all get the parameters of the Joints ->System coordinates of the front stage
                fs_header.Seek(listFilePosition1[0], SeekOrigin.Begin);
                // Reads frame 0, because the Seek just before this moved to the first offset.
                BodyFile.PlayFileGeneric_GetFrame(version1, fs_header, ref file_position, 
                    ref idxStreamFrame, ref timeFromMSec_16ms_play, ref floorClipPlane, 
                    ref new_idTypeTools, listOfjoints, reasonX_listHandsState_left, 
                    reasonX_listHandsState_right, reasonX_listJointOrientations);

                BodyFile.PlayFile_Close();

                // Header row with 8 titles. Each data row below also has 8 cells.
                CsvRow row = new CsvRow();

                // Title 行
                row.Add("Join");
                // The next titles cover the 5 tracking cells, then the 3 user-point cells.
                row.Add("Kinect Tracking");
                row.Add("X Kinect");
                row.Add("Y Kinect");
                row.Add("Z Kinect");
                row.Add("X User");
                row.Add("Y User");
                row.Add("Z User");
                CsvWriter.WriteRow(row);

                // Actuacion de Kinect
                short bodyIndex = MainWindow.ActiveBody1;
                // Same clamping as CSV_Write_Joints, but the body index comes from
                // MainWindow.ActiveBody1.
                if (listOfjoints != null)
                {
                    if (bodyIndex < 0) bodyIndex = 0; // ※※検討余地あり ※※
                    if (listOfjoints.Count <= bodyIndex) bodyIndex = 0;

                    // Collects the values of each joint.
                    IReadOnlyDictionary<JointType, Joint> joints = null;
                    // joints stays null when the first frame has no bodies. Every row then gets
                    // placeholder tracking cells.
                    if (listOfjoints.Count > 0)
                    {
                        joints = listOfjoints[bodyIndex];
                    }

                    // Nine fixed joints. Each one sets its own type, so the initial ShoulderLeft
                    // below is always replaced.
                    for (int numJoint = 0; numJoint < 9; numJoint++)
                    {
                        // A new row for each joint, so header cells are not repeated.
                        row = new CsvRow();
                        JointType type = JointType.ShoulderLeft;
                        switch (numJoint)
                        {
                            case 0:
                                type = JointType.Neck;
                                break;
                            case 1:
                                type = JointType.ShoulderLeft;
                                break;
                            case 2:
                                type = JointType.ShoulderRight;
                                break;
                            case 3:
                                type = JointType.HipLeft;
                                break;
                            case 4:
                                type = JointType.HipRight;
                                break;
                            case 5:
                                type = JointType.KneeLeft;
                                break;
                            case 6:
                                type = JointType.KneeRight;
                                break;
                            case 7:
                                type = JointType.AnkleLeft;
                                break;
                            case 8:
                                type = JointType.AnkleRight;
                                break;
                        }
                        
                        // Looks joints up by type, not by position, so dictionary order does not
                        // matter here.
                        if (listOfjoints.Count > 0 && (joints != null))
                        {
                            row.Add(joints[type].JointType.ToString());
                            row.Add(joints[type].TrackingState.ToString());
                            // N2 gives two decimals in the current culture.
                            row.Add(joints[type].Position.X.ToString("N2"));
                            row.Add(joints[type].Position.Y.ToString("N2"));
                            row.Add(joints[type].Position.Z.ToString("N2"));
                        }
                        else
                        {
                            // Writes the joint name plus four placeholder cells, so rows without a
                            // body keep the same 5-cell layout.
                            row.Add(type.ToString());
                            row.Add("ーー");
                            row.Add("ーー");
                            row.Add("ーー");
                            row.Add("ーー");
                        }

                        // Checks that the point about to be read exists. In non-mirrored mode, an
                        // odd joint n reads point n + 1 and therefore needs at least n + 2 points.
                        // For example, joint 7 (AnkleLeft) reads point 8 and needs a count of at
                        // least 9. Every other case needs at least n + 1 points.
                        if (WorkSpace._2D_CoordinatePoints_Play1.getNumberOf2DPoint() >= numJoint + 1
                            + ((!WorkSpace_FeelField_8Point.IsKagami && numJoint % 2 == 1) ? 1 : 0))
                        {
                            Vector3 CoordinatesOf8Point;

                            // In mirrored mode, joint n uses point n directly.
                            if (WorkSpace_FeelField_8Point.IsKagami)
                            {
                                CoordinatesOf8Point = 
                                    WorkSpace._2D_CoordinatePoints_Play1.getPointCoordinates(numJoint);
                            }
                            else
                            {
                                // Joint 0 (neck) always uses point 0.
                                if (numJoint == 0)
                                {
                                    CoordinatesOf8Point = WorkSpace._2D_CoordinatePoints_Play1.
                                    getPointCoordinates(numJoint);
                                }
                                else
                                {
                                    // In non-mirrored mode each left/right pair is swapped: an
                                    // even joint n reads point n - 1 and an odd joint n reads
                                    // point n + 1. For example, joint 2 (ShoulderRight) uses point
                                    // 1 and joint 1 (ShoulderLeft) uses point 2.
                                    if (numJoint % 2 == 0)
                                    {
                                        CoordinatesOf8Point = 
                                            WorkSpace._2D_CoordinatePoints_Play1.getPointCoordinates(numJoint - 1);
                                    }
                                    else
                                    {
                                        CoordinatesOf8Point = 
                                            WorkSpace._2D_CoordinatePoints_Play1.
                                            getPointCoordinates(numJoint + 1);
                                    }
                                }
                            }

                            // Coordinates use two decimals, matching the Kinect position cells.
                            row.Add(CoordinatesOf8Point.X.ToString("N2"));
                            row.Add(CoordinatesOf8Point.Y.ToString("N2"));
                            row.Add(CoordinatesOf8Point.Z.ToString("N2"));
                        }
                        else
                        {
                            // Placeholders keep the row at 8 cells when the point is missing.
                            row.Add("ーー");
                            row.Add("ーー");
                            row.Add("ーー");
                        }
                        // 空白行ができないようにしておく。
                        if (row.Count > 0)
                        {
                            CsvWriter.WriteRow(row);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine +
                    ex.StackTrace, LogOut.LogLevel.Debug);
            }
            // Runs after the try block whether or not it succeeded, so a partly written file is
            // still closed.
            if (CsvWriter != null)
            {
                CsvWriter.Close();
                CsvWriter.Dispose();
                CsvWriter = null;
            }
        }


        // 出力する関節の選択
        /// <summary>
        /// チェックされた関節リストを生成
        /// </summary>
        /// <returns></returns>
        private List<bool> checkJointSelected()
        {
            // Builds 25 flags in Kinect JointType order: SpineBase, SpineMid, Neck, Head, the left
            // arm, the right arm, the left leg, the right leg, SpineShoulder, then the left and
            // right hand tips and thumbs. CSV_Write_Joints pairs flag i with the i-th joint in the
            // frame's dictionary.
            List<bool> checkJoints = new List<bool>{};
            // チェックされた時には、
            if (cbxSpineBase.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxSpineMid.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxNeck.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxHead.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            // Indexes 4 to 7 cover the left arm from shoulder to hand.
            if (cbxShoulderLeft.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxElbowLeft.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxWristLeft.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxHandLeft.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxShoulderRight.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxElbowRight.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxWristRight.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxHandRight.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            // Indexes 12 to 15 cover the left leg from hip to foot.
            if (cbxHipLeft.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxKneeLeft.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxAnkleLeft.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxFootLeft.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxHipRight.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxKneeRight.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxAnkleRight.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxFootRight.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            // Index 20 is SpineShoulder, which comes after all the limb joints.
            if (cbxSpineShoulder.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxHandTipLeft.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxThumbLeft.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxHandTipRight.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }
            if (cbxThumbRight.IsChecked.Value)
            {
                checkJoints.Add(true);
            }
            else
            {
                checkJoints.Add(false);
            }

            // Always 25 entries, one for each checkbox read above.
            return checkJoints;
        }

        /// <summary>
        /// Keeps the start box within 0..maxFrame. Setting Text here raises this handler again, but
        /// the new text is a valid in-range number, so the second run changes nothing. For example,
        /// "abc" becomes "0", "500" with maxFrame 300 becomes "300", and "-5" becomes "0". A start
        /// greater than the end is allowed, and the export then writes no rows.
        /// </summary>
        private void lbStartFrame_TextChanged(object sender, TextChangedEventArgs e)
        {
            long value = 0; 
            // When parsing fails, value stays 0, so neither check below fires after the text is
            // reset to "0".
            bool isNumber = long.TryParse(lbStartFrame.Text.ToString(), out value);
            if(!isNumber) lbStartFrame.Text = "0";

            if (value > maxFrame)
            {
                lbStartFrame.Text = maxFrame.ToString();
            }
            if (value < 0)
            {
                lbStartFrame.Text = "0"; 
            }
        }

        /// <summary>
        /// Same clamping as for the start box, applied to the end frame.
        /// </summary>
        private void lbEndFrame_TextChanged(object sender, TextChangedEventArgs e)
        {
            long value = 0; 
            // Non-numeric text resets the box to "0".
            bool isNumber = long.TryParse(lbEndFrame.Text.ToString(), out value);
            if (!isNumber) lbEndFrame.Text = "0";

            if (value > maxFrame)
            {
                lbEndFrame.Text = maxFrame.ToString();
            }
            if (value < 0)
            {
                lbEndFrame.Text = "0";
            }
        }

        /// <summary>
        /// Checks every joint box and sets every shadow flag to true, so the next click on any
        /// joint box unchecks it. The constructor also calls this directly.
        /// </summary>
        private void cbxAll_Checked(object sender, RoutedEventArgs e)
        {
            cbxAnkleLeft.IsChecked = true;
            cbxAnkleRight.IsChecked = true;
            cbxElbowLeft.IsChecked = true;
            cbxElbowRight.IsChecked = true;
            cbxFootLeft.IsChecked = true;
            cbxFootRight.IsChecked = true;
            cbxHandLeft.IsChecked = true;
            cbxHandRight.IsChecked = true;
            cbxHandTipLeft.IsChecked = true;
            cbxHandTipRight.IsChecked = true;
            cbxHead.IsChecked = true;
            cbxHeadCheck = true;
            cbxHipLeft.IsChecked = true;
            cbxHipRight.IsChecked = true;
            cbxKneeLeft.IsChecked = true;
            cbxKneeRight.IsChecked = true;
            cbxNeck.IsChecked = true;
            cbxShoulderLeft.IsChecked = true;
            cbxShoulderRight.IsChecked = true;
            cbxSpineBase.IsChecked = true;
            cbxSpineMid.IsChecked = true;
            cbxSpineShoulder.IsChecked = true;
            cbxThumbLeft.IsChecked = true;
            cbxThumbRight.IsChecked = true;
            cbxWristLeft.IsChecked = true;
            cbxWristRight.IsChecked = true;

            // The flags are set after the boxes, so any handler raised while the boxes were being
            // set is overruled by these final values.
            cbxHeadCheck = true;
            cbxAnkleLeftCheck = true;
            cbxAnkleRightCheck = true;
            cbxElbowLeftCheck = true;
            cbxElbowRightCheck = true;
            cbxFootLeftCheck = true;
            cbxFootRightCheck = true;
            cbxHandLeftCheck = true;
            cbxHandRightCheck = true;
            cbxHandTipLeftCheck = true;
            cbxHandTipRightCheck = true;
            cbxHipLeftCheck = true;
            cbxHipRightCheck = true;
            cbxKneeLeftCheck = true;
            cbxKneeRightCheck = true;
            cbxNeckCheck = true;
            cbxShoulderLeftCheck = true;
            cbxShoulderRightCheck = true;
            cbxSpineBaseCheck = true;
            cbxSpineMidCheck = true;
            cbxSpineShoulderCheck = true;
            cbxThumbLeftCheck = true;
            cbxThumbRightCheck = true;
            cbxWristLeftCheck = true;
            cbxWristRightCheck = true;
        }

        /// <summary>
        /// Clears every joint box and shadow flag, so the next click on any joint box checks it
        /// again.
        /// </summary>
        private void cbxAll_Unchecked(object sender, RoutedEventArgs e)
        {
            cbxAnkleLeft.IsChecked = false;
            cbxAnkleRight.IsChecked = false;
            cbxElbowLeft.IsChecked = false;
            cbxElbowRight.IsChecked = false;
            cbxFootLeft.IsChecked = false;
            cbxFootRight.IsChecked = false;
            cbxHandLeft.IsChecked = false;
            cbxHandRight.IsChecked = false;
            cbxHandTipLeft.IsChecked = false;
            cbxHandTipRight.IsChecked = false;
            cbxHead.IsChecked = false;
            cbxHipLeft.IsChecked = false;
            cbxHipRight.IsChecked = false;
            cbxKneeLeft.IsChecked = false;
            cbxKneeRight.IsChecked = false;
            cbxNeck.IsChecked = false;
            cbxShoulderLeft.IsChecked = false;
            cbxShoulderRight.IsChecked = false;
            cbxSpineBase.IsChecked = false;
            cbxSpineMid.IsChecked = false;
            cbxSpineShoulder.IsChecked = false;
            cbxThumbLeft.IsChecked = false;
            cbxThumbRight.IsChecked = false;
            cbxWristLeft.IsChecked = false;
            cbxWristRight.IsChecked = false;

            // The flags end up false even if setting the boxes raised handlers that changed them.
            cbxHeadCheck = false;
            cbxAnkleLeftCheck = false;
            cbxAnkleRightCheck = false;
            cbxElbowLeftCheck = false;
            cbxElbowRightCheck = false;
            cbxFootLeftCheck = false;
            cbxFootRightCheck = false;
            cbxHandLeftCheck = false;
            cbxHandRightCheck = false;
            cbxHandTipLeftCheck = false;
            cbxHandTipRightCheck = false;
            cbxHipLeftCheck = false;
            cbxHipRightCheck = false;
            cbxKneeLeftCheck = false;
            cbxKneeRightCheck = false;
            cbxNeckCheck = false;
            cbxShoulderLeftCheck = false;
            cbxShoulderRightCheck = false;
            cbxSpineBaseCheck = false;
            cbxSpineMidCheck = false;
            cbxSpineShoulderCheck = false;
            cbxThumbLeftCheck = false;
            cbxThumbRightCheck = false;
            cbxWristLeftCheck = false;
            cbxWristRightCheck = false;
        }

        /// <summary>
        /// Flips the head flag and sets the box from the flag. The result follows the stored flag,
        /// not the state the event reports.
        /// </summary>
        private void cbxHead_Checked(object sender, RoutedEventArgs e)
        {
            if (cbxHeadCheck)
            {
                cbxHead.IsChecked = false;
                cbxHeadCheck = false;
            }
            else
            {
                cbxHead.IsChecked = true;
                cbxHeadCheck = true;
            }
        }

        /// <summary>
        /// Same toggle for the neck box: a true flag leads to unchecked, a false flag leads to
        /// checked.
        /// </summary>
        private void cbxNeck_Click(object sender, RoutedEventArgs e)
        {
            if (cbxNeckCheck)
            {
                cbxNeck.IsChecked = false;
                cbxNeckCheck = false;
            }
            else
            {
                cbxNeck.IsChecked = true;
                cbxNeckCheck = true;
            }
        }

        /// <summary>
        /// Each joint click handler follows the same pattern, so each box and its flag always
        /// change together.
        /// </summary>
        private void cbxShoulderLeft_Click(object sender, RoutedEventArgs e)
        {
            if (cbxShoulderLeftCheck)
            {
                cbxShoulderLeft.IsChecked = false;
                cbxShoulderLeftCheck = false;
            }
            else
            {
                cbxShoulderLeft.IsChecked = true;
                cbxShoulderLeftCheck = true;
            }
        }

        private void cbxSpineShoulder_Click(object sender, RoutedEventArgs e)
        {
            if (cbxSpineShoulderCheck)
            {
                cbxSpineShoulder.IsChecked = false;
                cbxSpineShoulderCheck = false;
            }
            else
            {
                cbxSpineShoulder.IsChecked = true;
                cbxSpineShoulderCheck = true;
            }
        }

        private void cbxShoulderRight_Click(object sender, RoutedEventArgs e)
        {
            if (cbxShoulderRightCheck)
            {
                cbxShoulderRight.IsChecked = false;
                cbxShoulderRightCheck = false;
            }
            else
            {
                cbxShoulderRight.IsChecked = true;
                cbxShoulderRightCheck = true;
            }
        }

        private void cbxSpineMid_Click(object sender, RoutedEventArgs e)
        {
            if (cbxSpineMidCheck)
            {
                cbxSpineMid.IsChecked = false;
                cbxSpineMidCheck = false;
            }
            else
            {
                cbxSpineMid.IsChecked = true;
                cbxSpineMidCheck = true;
            }
        }

        private void cbxElbowLeft_Click(object sender, RoutedEventArgs e)
        {
            if (cbxElbowLeftCheck)
            {
                cbxElbowLeft.IsChecked = false;
                cbxElbowLeftCheck = false;
            }
            else
            {
                cbxElbowLeft.IsChecked = true;
                cbxElbowLeftCheck = true;
            }
        }

        private void cbxElbowRight_Click(object sender, RoutedEventArgs e)
        {
            if (cbxElbowRightCheck)
            {
                cbxElbowRight.IsChecked = false;
                cbxElbowRightCheck = false;
            }
            else
            {
                cbxElbowRight.IsChecked = true;
                cbxElbowRightCheck = true;
            }
        }

        private void cbxHandTipLeft_Click(object sender, RoutedEventArgs e)
        {
            if (cbxHandTipLeftCheck)
            {
                cbxHandTipLeft.IsChecked = false;
                cbxHandTipLeftCheck = false;
            }
            else
            {
                cbxHandTipLeft.IsChecked = true;
                cbxHandTipLeftCheck = true;
            }
        }

        private void cbxHandLeft_Click(object sender, RoutedEventArgs e)
        {
            if (cbxHandLeftCheck)
            {
                cbxHandLeft.IsChecked = false;
                cbxHandLeftCheck = false;
            }
            else
            {
                cbxHandLeft.IsChecked = true;
                cbxHandLeftCheck = true;
            }
        }

        private void cbxThumbLeft_Click(object sender, RoutedEventArgs e)
        {
            if (cbxThumbLeftCheck)
            {
                cbxThumbLeft.IsChecked = false;
                cbxThumbLeftCheck = false;
            }
            else
            {
                cbxThumbLeft.IsChecked = true;
                cbxThumbLeftCheck = true;
            }
        }

        private void cbxWristLeft_Click(object sender, RoutedEventArgs e)
        {
            if (cbxWristLeftCheck)
            {
                cbxWristLeft.IsChecked = false;
                cbxWristLeftCheck = false;
            }
            else
            {
                cbxWristLeft.IsChecked = true;
                cbxWristLeftCheck = true;
            }
        }

        private void cbxHandTipRight_Click(object sender, RoutedEventArgs e)
        {
            if (cbxHandTipRightCheck)
            {
                cbxHandTipRight.IsChecked = false;
                cbxHandTipRightCheck = false;
            }
            else
            {
                cbxHandTipRight.IsChecked = true;
                cbxHandTipRightCheck = true;
            }
        }

        private void cbxHandRight_Click(object sender, RoutedEventArgs e)
        {
            if (cbxHandRightCheck)
            {
                cbxHandRight.IsChecked = false;
                cbxHandRightCheck = false;
            }
            else
            {
                cbxHandRight.IsChecked = true;
                cbxHandRightCheck = true;
            }
        }

        private void cbxThumbRight_Click(object sender, RoutedEventArgs e)
        {
            if (cbxThumbRightCheck)
            {
                cbxThumbRight.IsChecked = false;
                cbxThumbRightCheck = false;
            }
            else
            {
                cbxThumbRight.IsChecked = true;
                cbxThumbRightCheck = true;
            }
        }

        private void cbxWristRight_Click(object sender, RoutedEventArgs e)
        {
            if (cbxWristRightCheck)
            {
                cbxWristRight.IsChecked = false;
                cbxWristRightCheck = false;
            }
            else
            {
                cbxWristRight.IsChecked = true;
                cbxWristRightCheck = true;
            }
        }

        /// <summary>
        /// SpineBase is flag index 0 in checkJointSelected. This handler only changes the box,
        /// which is read when the export starts.
        /// </summary>
        private void cbxSpineBase_Click(object sender, RoutedEventArgs e)
        {
            if (cbxSpineBaseCheck)
            {
                cbxSpineBase.IsChecked = false;
                cbxSpineBaseCheck = false;
            }
            else
            {
                cbxSpineBase.IsChecked = true;
                cbxSpineBaseCheck = true;
            }
        }

        private void cbxHipRight_Click(object sender, RoutedEventArgs e)
        {
            if (cbxHipRightCheck)
            {
                cbxHipRight.IsChecked = false;
                cbxHipRightCheck = false;
            }
            else
            {
                cbxHipRight.IsChecked = true;
                cbxHipRightCheck = true;
            }
        }

        private void cbxHipLeft_Click(object sender, RoutedEventArgs e)
        {
            if (cbxHipLeftCheck)
            {
                cbxHipLeft.IsChecked = false;
                cbxHipLeftCheck = false;
            }
            else
            {
                cbxHipLeft.IsChecked = true;
                cbxHipLeftCheck = true;
            }
        }

        private void cbxKneeRight_Click(object sender, RoutedEventArgs e)
        {
            if (cbxKneeRightCheck)
            {
                cbxKneeRight.IsChecked = false;
                cbxKneeRightCheck = false;
            }
            else
            {
                cbxKneeRight.IsChecked = true;
                cbxKneeRightCheck = true;
            }
        }

        private void cbxKneeLeft_Click(object sender, RoutedEventArgs e)
        {
            if (cbxKneeLeftCheck)
            {
                cbxKneeLeft.IsChecked = false;
                cbxKneeLeftCheck = false;
            }
            else
            {
                cbxKneeLeft.IsChecked = true;
                cbxKneeLeftCheck = true;
            }
        }

        private void cbxAnkleRight_Click(object sender, RoutedEventArgs e)
        {
            if (cbxAnkleRightCheck)
            {
                cbxAnkleRight.IsChecked = false;
                cbxAnkleRightCheck = false;
            }
            else
            {
                cbxAnkleRight.IsChecked = true;
                cbxAnkleRightCheck = true;
            }
        }

        private void cbxAnkleLeft_Click(object sender, RoutedEventArgs e)
        {
            if (cbxAnkleLeftCheck)
            {
                cbxAnkleLeft.IsChecked = false;
                cbxAnkleLeftCheck = false;
            }
            else
            {
                cbxAnkleLeft.IsChecked = true;
                cbxAnkleLeftCheck = true;
            }
        }

        private void cbxFootLeft_Click(object sender, RoutedEventArgs e)
        {
            if (cbxFootLeftCheck)
            {
                cbxFootLeft.IsChecked = false;
                cbxFootLeftCheck = false;
            }
            else
            {
                cbxFootLeft.IsChecked = true;
                cbxFootLeftCheck = true;
            }
        }

        /// <summary>
        /// Last of the per-joint toggles. Like the others, the box it sets is read by
        /// checkJointSelected when the export starts.
        /// </summary>
        private void cbxFootRight_Click(object sender, RoutedEventArgs e)
        {
            if (cbxFootRightCheck)
            {
                cbxFootRight.IsChecked = false;
                cbxFootRightCheck = false;
            }
            else
            {
                cbxFootRight.IsChecked = true;
                cbxFootRightCheck = true;
            }
        }
    }
}
