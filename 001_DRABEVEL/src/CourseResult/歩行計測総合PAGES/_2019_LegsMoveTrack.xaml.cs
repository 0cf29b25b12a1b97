/*
 * Builds a printable walking-result page that replays the Kinect body and depth recordings of one
 * course folder and draws side views of the walk. The constructor fills the header with the
 * patient code and a date cut from the folder name. GenerateContent makes sure a step-analysis
 * control is loaded in MeasureHelper and then calls Paint_Canvas_Walk. Paint_Canvas_Walk opens the
 * recordings and seeks to each detected step frame. There it draws the whole skeleton and floor
 * points on canvas_walk and the hip-knee-ankle sticks on separate right and left canvases, and it
 * finishes with a faint trail of every leg pose in the recorded range. Every UI change goes
 * through the Dispatcher, 3D points become pixels through _3DToCanvas, and PaintBoneInCanvas drops
 * any segment that does not fit its canvas.
 */
using DRABEVEL.Measure;
using Microsoft.Kinect;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRABEVEL.CourseResult.歩行計測総合PAGES
{
    /// <summary>
    ///  XAMLロジック用
    /// </summary>
    public partial class _2019_LegsMoveTrack : UserControl ,歩行計測総合PAGES
    {
        /// <summary>
        /// Backing field for ControlTime_ForceFinish; no other code in this file reads or writes
        /// it.
        /// </summary>
        private bool controlTime_ForceFinish;
        /// <summary>
        /// Course folder given to the constructor; only its last path segment is used, and its
        /// first 14 characters become the measurement date shown in the header.
        /// </summary>
        private string folderCoursePath;
        private string fileComment;
        /// <summary>
        /// One folder per exercise, indexed by the exercise number passed to Paint_Canvas_Walk;
        /// GenerateContent always asks for entry 0, so the array needs at least one element or
        /// painting throws and is logged.
        /// </summary>
        private string[] folderCoursePath_Content;

        /// <summary>
        /// Plain get/set pass-through to controlTime_ForceFinish with no side effects.
        /// </summary>
        public bool ControlTime_ForceFinish
        {
            get { return controlTime_ForceFinish; }
            set { controlTime_ForceFinish = value; }
        }

        /// <summary>
        /// Set to true at the end of GenerateContent whether or not painting succeeded, because
        /// Paint_Canvas_Walk catches and logs its own exceptions.
        /// </summary>
        public bool IsGenerated { get; private set; }

        /// <summary>
        /// Stores the three arguments for later painting and fills the patient-code and date
        /// headers; drawing does not start here but only when GenerateContent is called.
        /// </summary>
        public _2019_LegsMoveTrack(string folderCoursePath,
            string fileComment,
            string[] folderCoursePath_Content)
        {
            //実行処理
            this.InitializeComponent();

            this.folderCoursePath = folderCoursePath;
            this.fileComment = fileComment;
            this.folderCoursePath_Content = folderCoursePath_Content;

            string dateAux = "";

            #region 患者ID_表示
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                // TryFindResource returns null for a missing key, and the ?. keeps the null;
                // string concatenation treats null as empty, so the text then shows only the
                // patient code.
                txt_patientCode.Text = Application.Current.TryFindResource("MeasureControl_Walking_CodeNo")?.ToString() + " " + WorkSpace.myPatient.Code;

                try
                {
                    // Substring(0, 14) throws when the folder name is shorter than 14 characters,
                    // and the catch turns that into an empty string so the placeholder date is
                    // shown instead of failing construction.
                    dateAux = System.IO.Path.GetFileName(folderCoursePath).Substring(0, 14);
                }
                catch
                {
                    dateAux = "";
                }

                // Characters 0-3, 4-5 and 6-7 are joined with slashes, then a full-width space,
                // then characters 9-10 and 12-13 joined by a colon; characters 8 and 11 are
                // skipped, so a 14-character prefix yields text in the pattern xxxx/xx/xx xx:xx.
                if (dateAux != "") txt_date.Text = Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString() + dateAux.Substring(0, 4) + "/"
                                                                                                                                + dateAux.Substring(4, 2) + "/"
                                                                                                                                + dateAux.Substring(6, 2) + "　"
                                                                                                                                + dateAux.Substring(9, 2) + ":"
                                                                                                                                + dateAux.Substring(12, 2);
                else txt_date.Text = Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString() + "　ー/ー/ー";
            }));
            #endregion

        }

        /// <summary>
        /// 指定したページ番号を当ページに設定し、次ページの指定可能ページ番号を返す
        /// </summary>
        /// <param name="numPage"></param>
        /// <returns></returns>
        public int SetNumPage(int numPage)
        {
            // "N0" prints the integer with group separators and no decimals, for example 1234
            // becomes "1,234" under a culture that uses commas.
            txt_number.Text = numPage.ToString("N0");
            // This page fills exactly one printed page, so the next free page number is the given
            // one plus 1.
            return numPage + 1;
        }

        /// <summary>
        /// Returns only gridToPrint, so everything that should appear on paper must sit inside that
        /// grid; the list form lets other pages return several visuals.
        /// </summary>
        public List<System.Windows.Media.Visual> GetGridToPrint()
        {
            List<System.Windows.Media.Visual> result = new List<System.Windows.Media.Visual>();

            result.Add(gridToPrint);

            return result;
        }

        public void GenerateCSV(string saveDirectoryPath)
        {
            // Returns at once, so this page writes no CSV output into saveDirectoryPath.
            return;
        }

        /// <summary>
        /// Makes sure MeasureHelper.measureControlPlay1 holds an analysis control with step data,
        /// then paints exercise 0. This method can run off the UI thread, because every UI touch
        /// below goes through the Dispatcher.
        /// </summary>
        public void GenerateContent()
        {
            try
            {
                // The current control is kept if it is exactly 歩行計測_2019, exactly 歩行計測_総合, or a
                // type whose direct base is 歩行計測_総合; any other type or null makes it reload a
                // 歩行計測_2019 from WorkSpace.playFileName1 on the UI thread.
                if (MeasureHelper.measureControlPlay1 == null ||
                    (!(MeasureHelper.measureControlPlay1.GetType() == typeof(歩行計測_2019)) &&
                    !(MeasureHelper.measureControlPlay1.GetType() == typeof(歩行計測_総合)) &&
                    !(MeasureHelper.measureControlPlay1.GetType().BaseType == typeof(歩行計測_総合))))
                    this.Dispatcher.Invoke(() => { MeasureHelper.Charge_MeasureControl("歩行計測_2019", WorkSpace.playFileName1, 1, "", true, false); });
            }
            catch (Exception ex)
            {
                // A failed reload is only logged, and painting still runs; Paint_Canvas_Walk then
                // has its own catch for whatever state the control is in.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace);
            }
            // Always paints the first exercise folder (index 0 of folderCoursePath_Content).
            Paint_Canvas_Walk(0);

            IsGenerated = true;
        }

        /// <summary>
        /// Reads the body and depth recordings of one exercise folder and draws three layers. For
        /// each step held by the 歩行計測_2019 control it draws the full skeleton, floor points and,
        /// for step frames, a coloured marker with leg sticks. It then draws a faint leg trail for
        /// every frame in the stored start-end range. Any exception is logged, and the finally
        /// block closes both file streams.
        /// </summary>
        private void Paint_Canvas_Walk(int num_Exercise)//canvas_walk描画
        {
            // The strong gray/green pair draws the step poses at the default z-index; the light
            // pair below is used for the per-frame trail at z-index -1 so the trail stays behind
            // the step poses.
            Brush brush_boneStick = Brushes.Gray;
            Brush brush_bonePoint = Brushes.Green;
            Brush brush_boneStick2 = Brushes.LightGray;
            Brush brush_bonePoint2 = Brushes.LightGreen;

            this.Dispatcher.Invoke(() =>
            {
                // The two light brushes are replaced by SolidColorBrush objects created inside
                // Dispatcher.Invoke, so they belong to the UI thread that later draws with them; a
                // brush created on a worker thread and not frozen could not be used by UI
                // elements.
                brush_boneStick2 = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xC1, 0xFF, 0xC1));
                brush_bonePoint2 = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xE5, 0xE5, 0xE5));
            });

            // Used as the bone line width and as the joint-dot radius, so each dot is 10 px
            // across.
            int boneThickness = 5;
            // Both streams start null so the finally block can tell whether each open succeeded
            // before closing it.
            FileStream filestream_b = null;
            FileStream filestream_d = null;
            // Filled by the open calls with one byte offset per frame; a frame index is turned
            // into a file position by looking it up here, and its Count is the number of readable
            // frames.
            List<long> seekList_b = new List<long>();
            List<long> seekList_d = new List<long>();

            // Inclusive frame range for the trail loop, taken from FileState.info or the whole
            // body file.
            long startFrame = 0;
            long endFrame = 0;
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    #region 床の線引き
                    // Draws a 2 px black baseline 10 px above the bottom of the left and right leg
                    // canvases; canvas_walk gets no such line.
                    var aux = new System.Windows.Shapes.Line();
                    aux.X1 = (0);
                    aux.Y1 = (canvas_walk_left.Height - 10);
                    aux.X2 = (canvas_walk_left.Width);
                    aux.Y2 = (canvas_walk_left.Height - 10);
                    aux.Stroke = (Brushes.Black);
                    aux.StrokeThickness = 2;
                    canvas_walk_left.Children.Add(aux);

                    aux = new System.Windows.Shapes.Line();
                    aux.X1 = (0);
                    aux.Y1 = (canvas_walk_right.Height - 10);
                    aux.X2 = (canvas_walk_right.Width);
                    aux.Y2 = (canvas_walk_right.Height - 10);
                    aux.Stroke = (Brushes.Black);
                    aux.StrokeThickness = 2;
                    canvas_walk_right.Children.Add(aux);
                    #endregion
                });

                #region 変数
                // Output slots for BodyFile.PlayFileGeneric_GetFrame; each read overwrites them,
                // and the same variables are reused for every frame in both loops below.
                long timeStamp_marginal = 0L;
                long timeStampRelative_marginal = 0L;
                TimeSpan recordedTime_marginal = new TimeSpan(0);
                Vector4 floor_marginal = new Vector4();
                ushort numberOfBodies_marginal = 0;
                var learnedData_marginal = new List<IReadOnlyDictionary<JointType, Joint>>();  // kinectの認識した骨格分のリスト
                var handStateLeft_marginal = new List<HandState>();                            // 左手のジェスチャ状態
                var handStateRight_marginal = new List<HandState>();                           // 右手のジェスチャ状態
                var jointOrientation_marginal = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                HpgHough hpgHough_f = new HpgHough(MainWindow.MyKinectDrive);

                var skeleton_marker = new SpheresList(SpheresList.TypeOfSpheresList.Marker);
                // Receives each depth frame by ref from PlayFileGeneric_GetFrameDepth and is then
                // fed to the point cloud.
                KinectDrive.FrameDepth theseDepths = new KinectDrive.FrameDepth();
                #endregion

                // Throws IndexOutOfRangeException when num_Exercise is outside the array; the
                // outer catch logs it and the finally block still runs with null streams.
                string folder = folderCoursePath_Content[num_Exercise];
                #region PlayFile名
                // Takes exactly 21 characters after the last backslash; a shorter folder name
                // makes Substring throw, which ends painting through the catch.
                string GetPlayFileName = folder.Substring(folder.LastIndexOf('\\') + 1, 21);
                #endregion

                #region オリジナルを追加
                string bodyFilePath = "";
                string depthFilePath = "";

                // Both recording files share that 21-character name, with different prefixes and
                // extensions, inside the exercise folder.
                bodyFilePath = System.IO.Path.Combine(folder, "Kinect-Body-" + GetPlayFileName + ".kb");
                depthFilePath = System.IO.Path.Combine(folder, "Kinect-Depth-" + GetPlayFileName + ".kd");

                byte fileVersion = 0;

                // The body open returns the body frame count and fills seekList_b; the depth open
                // fills seekList_d. Both write fileVersion, and the value left after both calls is
                // passed to both frame readers.
                long frameCount_Body = BodyFile.PlayFileGeneric_Open(bodyFilePath, ref filestream_b, ref seekList_b, ref fileVersion);
                BodyFile.PlayFileDepthGeneric_Open(depthFilePath, ref filestream_d, ref seekList_d, ref fileVersion);

                // Reads the saved frame range for this exercise from FileState.info in the same
                // folder.
                FileStateSave fileState = new FileStateSave(folder + "\\" + "FileState.info");

                // The saved range is used only when both ends are non-negative; otherwise, for
                // example with -1 as Start_Frame, the whole recording from 0 to the body frame
                // count is used.
                if (fileState.fileStateInfo.Start_Frame >= 0 && fileState.fileStateInfo.End_Frame >= 0)
                {
                    startFrame = fileState.fileStateInfo.Start_Frame;
                    endFrame = fileState.fileStateInfo.End_Frame;
                }
                else
                {
                    startFrame = 0;
                    endFrame = frameCount_Body;
                }
                #endregion

                #region 歩ごとの骨格描画

                // target is the body index chosen in the last frame read (0 before any read);
                // lastStepID is the next step index whose optional extra frame has not yet been
                // visited.
                short target = 0;
                int lastStepID = 0;
                // Casts measureControlPlay1 to 歩行計測_2019 on every access, so painting needs an
                // instance of that type or a subclass; any other type throws here and painting
                // ends in the catch below.
                for (int i = 0; i < ((歩行計測_2019)MeasureHelper.measureControlPlay1).stepsHelper.Count; i++)
                {
                    long currentStep_frameNumber = ((歩行計測_2019)MeasureHelper.measureControlPlay1).stepsHelper.Get(i).numFrame;
                    // Each step index is visited up to twice. On first arrival (i == lastStepID),
                    // a nonzero GetFrame_StepStright frame is drawn instead of the step frame, and
                    // i is decremented so the same step comes round again. Example:
                    // StepStright(0)=40 draws frame 40 with i=-1 and lastStepID=1, the else-branch
                    // below draws one leg, and the next pass (i=0) draws step 0's own frame with
                    // its marker. When StepStright returns 0, only lastStepID advances and the
                    // step frame is drawn once with its marker.
                    if (i == lastStepID)
                    {
                        if (((歩行計測_2019)MeasureHelper.measureControlPlay1).GetFrame_StepStright(lastStepID) != 0)
                        {
                            currentStep_frameNumber = ((歩行計測_2019)MeasureHelper.measureControlPlay1).GetFrame_StepStright(lastStepID);
                            i--;
                        }

                        lastStepID += 1;

                    }
                    // Frames outside the body seek list are skipped silently; the same index is
                    // also used on seekList_d, so the depth file must hold at least as many frames
                    // as the body file.
                    if (currentStep_frameNumber < seekList_b.Count && currentStep_frameNumber >= 0)
                    {
                        filestream_b.Seek(seekList_b[(int)currentStep_frameNumber], SeekOrigin.Begin);
                        filestream_d.Seek(seekList_d[(int)currentStep_frameNumber], SeekOrigin.Begin);

                        // Reads the body frame at the sought position and fills the marginal
                        // slots, including the floor plane and the per-body joint dictionaries.
                        BodyFile.PlayFileGeneric_GetFrame(fileVersion,
                            filestream_b,
                            ref timeStamp_marginal,
                            ref timeStampRelative_marginal,
                            ref recordedTime_marginal,
                            ref floor_marginal,
                            ref numberOfBodies_marginal,
                            learnedData_marginal,
                            handStateLeft_marginal,
                            handStateRight_marginal,
                            jointOrientation_marginal);

                        BodyFile.PlayFileGeneric_GetFrameDepth(
                                fileVersion,
                                ref theseDepths,
                                filestream_d,
                                ref timeStamp_marginal);

                        // Local to each step frame, so a fresh point cloud is built for every
                        // frame whenever the mapping table exists.
                        PointCloud pointCloud1 = null;

                        // Global depth limits are the starting bounds and are used as-is when the
                        // frame has no body.
                        int pointCloud_MinZ = MainWindow.pointCloud_MinZ;
                        int pointCloud_MaxZ = MainWindow.pointCloud_MaxZ;

                        // Half the configured width converted to metres, for example a width of
                        // 1200 gives ±0.6 m; when the width setting is inactive, ±2000 is used
                        // instead.
                        float pW2 = (float)MainWindow.pointCloud_Widht / 2f / 1000f;

                        float pointCloud_MinX = MainWindow.pointCloud_Widht_Active ? -pW2 : -2000f;
                        float pointCloud_MaxX = MainWindow.pointCloud_Widht_Active ? pW2 : 2000f;
                        float pointCloud_MinY = -2000f;
                        float pointCloud_MaxY = 2000f;
                        // Narrows the cloud to a box around one skeleton. It uses target from the
                        // previous read, and falls back to body 0 when that index is not below
                        // this frame's body count.
                        if (numberOfBodies_marginal > 0 && target >= 0)
                        {
                            // Sentinels chosen so that the first joint replaces each of them; min
                            // starts high and max starts low.
                            float minZ = 1000;
                            float maxZ = 0;
                            float minX = 2000;
                            float maxX = -2000;
                            float minY = 2000;
                            float maxY = -2000;
                            IReadOnlyDictionary<JointType, Joint> joints;
                            if(target < numberOfBodies_marginal)
                            {
                                joints = learnedData_marginal[target];
                            }
                            else
                            {
                                joints = learnedData_marginal[0];
                            }
                            for (int m = 0; m < joints.Count; m++)
                            {
                                if (joints.ElementAt(m).Value.Position.Z < minZ)
                                    minZ = joints.ElementAt(m).Value.Position.Z;
                                if (joints.ElementAt(m).Value.Position.Z > maxZ)
                                    maxZ = joints.ElementAt(m).Value.Position.Z;
                                if (joints.ElementAt(m).Value.Position.X < minX)
                                    minX = joints.ElementAt(m).Value.Position.X;
                                if (joints.ElementAt(m).Value.Position.X > maxX)
                                    maxX = joints.ElementAt(m).Value.Position.X;
                                if (joints.ElementAt(m).Value.Position.Y < minY)
                                    minY = joints.ElementAt(m).Value.Position.Y;
                                if (joints.ElementAt(m).Value.Position.Y > maxY)
                                    maxY = joints.ElementAt(m).Value.Position.Y;
                            }
                            // Z limits are in millimetres and X/Y in metres. Example: joints
                            // spanning Z 2.5-2.8 m give Z 2330-2850 mm, 170 mm before the nearest
                            // joint and 50 mm past the farthest; X gets 0.1 m and Y gets 0.3 m of
                            // margin on each side.
                            pointCloud_MinZ = (int)(minZ / 0.001f) - 170;
                            pointCloud_MaxZ = (int)(maxZ / 0.001f) + 50;
                            pointCloud_MinX = minX - 0.1f;
                            pointCloud_MaxX = maxX + 0.1f;
                            pointCloud_MinY = minY - 0.3f;
                            pointCloud_MaxY = maxY + 0.3f;
                        }
                        // Without the depth-to-camera-space table no point cloud is built, and the
                        // floor-point section below is skipped for this frame.
                        if (File_Mapping.depthFrameToCameraSpaceTable1_play1 != null)
                        {
                            if (pointCloud1 == null)
                            {
                                pointCloud1 = new PointCloud
                                    (PointCloud.SourceType.VIDEO1,
                                        theseDepths,
                                        File_Mapping.depthFrameToCameraSpaceTable1_play1,
                                        pointCloud_MinZ,
                                        pointCloud_MaxZ,
                                        pointCloud_MinX,
                                        pointCloud_MaxX,
                                        pointCloud_MinY,
                                        pointCloud_MaxY);
                            }

                            // Fills the cloud from this frame's depth data, using the same bounds
                            // it was just built with.
                            pointCloud1.refresh(theseDepths, pointCloud_MinZ, pointCloud_MaxZ, pointCloud_MinX, pointCloud_MaxX, pointCloud_MinY, pointCloud_MaxY);
                        }
                        // lowestY starts at 10 m so that any real joint replaces it; it becomes
                        // the vertical baseline passed to _3DToCanvas, so the lowest joint of the
                        // frame sits just above the canvas bottom.
                        double lowestY = 10d;
                        double floorY = 0;
                        if (learnedData_marginal.Count >= 1)
                        {
                            // target is re-chosen from this frame's bodies; the new value indexes
                            // learnedData_marginal for the rest of this step and the bounds of the
                            // next one.
                            target = KinectDrive.CalculateBodyID(1, learnedData_marginal);//一台のkinectでの骨格位置をリストで返す
                            int index = 0;
                            int parentJoint;
                            // The baseline is the lowest raw Y among the chosen body's joints,
                            // taken before any floor-angle correction.
                            foreach (var joint in learnedData_marginal[target])
                            {
                                if (joint.Value.Position.Y < lowestY)
                                {
                                    lowestY = joint.Value.Position.Y;
                                }
                            }
                            // index counts joints in dictionary enumeration order and is cast to
                            // KinectDrive.JointIndex, so drawing relies on that order lining up
                            // with JointIndex.
                            foreach (var joint in learnedData_marginal[target])
                            {
                                // A negative parent means the joint has no bone to draw; each
                                // other joint is drawn as one segment to its parent.
                                parentJoint = KinectDrive.Get_ParentJoint((KinectDrive.JointIndex)index);

                                // 関節点の描画
                                if (parentJoint >= 0) // 骨な時描画する
                                {
                                    var _3DPoint1 = new OpenTK.Vector3(joint.Value.Position.X, joint.Value.Position.Y, joint.Value.Position.Z);
                                    // The fixed floor plane from MainWindow wins when
                                    // Special_CameraAngle_Correct is set; otherwise the per-frame
                                    // floor from the recording is used when CameraAngle_Correct is
                                    // set; with neither set, raw camera coordinates are drawn.
                                    if (MainWindow.Special_CameraAngle_Correct)
                                        _3DPoint1 = _3D_geometric.AngleCorrect_Floor(_3DPoint1, MainWindow.Special_FloorPlane);
                                    else if (MainWindow.CameraAngle_Correct)
                                        _3DPoint1 = _3D_geometric.AngleCorrect_Floor(_3DPoint1, floor_marginal);//床の座標平面で床と並行になるように撮影カメラを見る

                                    if (joint.Key == JointType.SpineBase)
                                        floorY = _3DPoint1.Z;
                                    // The parent joint is read from the same body and gets the
                                    // same correction, so both ends of the bone share one
                                    // coordinate frame.
                                    var boneStart = new OpenTK.Vector3(learnedData_marginal[target][(JointType)parentJoint].Position.X,
                                        learnedData_marginal[target][(JointType)parentJoint].Position.Y,
                                        learnedData_marginal[target][(JointType)parentJoint].Position.Z);
                                    if (MainWindow.Special_CameraAngle_Correct)
                                        boneStart = _3D_geometric.AngleCorrect_Floor(boneStart, MainWindow.Special_FloorPlane);
                                    else if (MainWindow.CameraAngle_Correct)
                                        boneStart = _3D_geometric.AngleCorrect_Floor(boneStart, floor_marginal);//床の座標平面で床と並行になるように撮影カメラを見る

                                    this.Dispatcher.Invoke(() =>
                                    {
                                        // Side view: depth Z becomes the horizontal axis and
                                        // height Y the vertical one, both converted from metres to
                                        // millimetres, on a reference area 4000 mm wide and 2300
                                        // mm tall.
                                        OpenTK.Vector2 bonePoints_1 = _3DToCanvas(new OpenTK.Vector2((float)_3DPoint1.Z * 1000, (float)_3DPoint1.Y * 1000), canvas_walk.Width, canvas_walk.Height, 4000, 2300, lowestY * 1000);
                                        OpenTK.Vector2 bonePoints_2 = _3DToCanvas(new OpenTK.Vector2((float)boneStart.Z * 1000, (float)boneStart.Y * 1000), canvas_walk.Width, canvas_walk.Height, 4000, 2300, lowestY * 1000);
                                        PaintBoneInCanvas(bonePoints_1, bonePoints_2, canvas_walk, brush_boneStick, brush_bonePoint, boneThickness);
                                    });


                                }
                                index++;
                            }
                            // index is reset and reused as the position in the point-cloud list.
                            index = 0;

                            #region 床の描画
                            // Draws floor and near-surface points from the depth cloud as small
                            // light-green rectangles on canvas_walk, reducing each list to one
                            // point per run of similar depth.
                            if (pointCloud1 != null && pointCloud1.Get_PointCloud_Data != null)
                            {
                                foreach (var dots in pointCloud1.Get_PointCloud_Data)
                                {
                                    int count = 0;
                                    double minZ = 100;
                                    OpenTK.Vector3 pointToPaint = new OpenTK.Vector3();
                                    int startIndex = 0, tempStartIndex = 0;
                                    bool add = false;
                                    // Within one list, consecutive points stay in the same run
                                    // while their Z differs by no more than 0.06 m; the run keeps
                                    // its nearest point (smallest Z, with later points winning
                                    // ties).
                                    foreach (CameraSpacePoint dot in pointCloud1.Get_PointCloud_Data[index])
                                    {
                                        count++;
                                        if (dot.Z <= minZ)
                                        {
                                            pointToPaint = new OpenTK.Vector3(dot.X, dot.Y, dot.Z);
                                            minZ = dot.Z;
                                        }
                                        // A run closes at the list's last point or when the next
                                        // point jumps in depth. Example: Z values 2.00, 2.03, 2.20
                                        // close a run after 2.03 and plot the 2.00 point. The
                                        // count == Count test comes first, so [count] is never
                                        // read past the end.
                                        if (count == pointCloud1.Get_PointCloud_Data[index].Count || Math.Abs(dot.Z - pointCloud1.Get_PointCloud_Data[index][count].Z) > 0.06)
                                        {
                                            add = true;

                                        }

                                        // Plotting resets minZ for the next run but keeps
                                        // pointToPaint, which is overwritten as soon as the next
                                        // point is compared.
                                        if (add)
                                        {
                                            add = false;
                                            minZ = 100;
                                            this.Dispatcher.Invoke(() =>
                                            {
                                                OpenTK.Vector2 boneTemp = _3DToCanvas(new OpenTK.Vector2((float)pointToPaint.Z * 1000, (float)pointToPaint.Y * 1000), canvas_walk.Width, canvas_walk.Height, 4000, 2300, lowestY * 1000);
                                                // Points projected outside the canvas are dropped,
                                                // not clipped.
                                                if (boneTemp.X > 0 && boneTemp.X < canvas_walk.Width && boneTemp.Y > 0 && boneTemp.Y < canvas_walk.Height)
                                                {
                                                    var rect = new System.Windows.Shapes.Rectangle();
                                                    rect.Fill = Brushes.LightGreen;
                                                    rect.Width = 4;
                                                    rect.Height = 3;
                                                    Canvas.SetLeft(rect, boneTemp.X);
                                                    Canvas.SetTop(rect, boneTemp.Y);

                                                    canvas_walk.Children.Add(rect);
                                                }
                                            });
                                        }
                                    }
                                    index++;
                                }
                            }
                            #endregion

                            // True on the frame that belongs to step i itself, as opposed to its
                            // extra StepStright frame handled in the else branch.
                            if (i + 1 == lastStepID)
                            {
                                System.Windows.Media.Brush stepTemp = Brushes.Blue;
                                // Right steps are marked blue and every other side red; the same
                                // colour is used for the marker and for the dashed lines.
                                if (i >= 0)
                                {
                                    if (((歩行計測_2019)MeasureHelper.measureControlPlay1).stepsHelper.Get(i).side == _3D_Steps.Side.RIGHT)
                                    {
                                        stepTemp = Brushes.Blue;
                                    }
                                    else
                                    {
                                        stepTemp = Brushes.Red;
                                    }
                                }
                                // The step's stored position, not a joint, places the 24 px
                                // circle; it is shifted by its radius of 12 so that it is centred
                                // on the projected point.
                                OpenTK.Vector3 posTemp = ((歩行計測_2019)MeasureHelper.measureControlPlay1).stepsHelper.Get(i).position;
                                this.Dispatcher.Invoke(() =>
                                {
                                    var ellip = new System.Windows.Shapes.Ellipse();
                                    ellip.Width = 12 * 2;
                                    ellip.Height = 12 * 2;
                                    ellip.Fill = stepTemp;
                                    ellip.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                                    ellip.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                    OpenTK.Vector2 boneTemp = _3DToCanvas(new OpenTK.Vector2((float)posTemp.Z * 100, (float)posTemp.Y * 100), canvas_walk.Width, canvas_walk.Height, 4000, 2300, lowestY * 1000);
                                    Canvas.SetLeft(ellip, boneTemp.X - 12);
                                    Canvas.SetTop(ellip, boneTemp.Y - 12);
                                    canvas_walk.Children.Add(ellip);
                                    // Three dashed vertical lines share the marker's X, so the
                                    // step lines up across canvas_walk and both leg canvases;
                                    // z-index -1 keeps them behind the bones.
                                    var line = new System.Windows.Shapes.Line();
                                    line.X1 = (boneTemp.X);
                                    line.Y1 = (0);
                                    line.X2 = (boneTemp.X);
                                    line.Y2 = (canvas_walk.Height);
                                    line.Stroke = (stepTemp);
                                    line.StrokeThickness = (3);
                                    line.StrokeDashArray = new DoubleCollection() { 4, 2 };
                                    Panel.SetZIndex(line, -1);
                                    canvas_walk.Children.Add(line);
                                    line = new System.Windows.Shapes.Line();
                                    line.X1 = (boneTemp.X);
                                    line.Y1 = (0);
                                    line.X2 = (boneTemp.X);
                                    line.Y2 = (canvas_walk_left.Height);
                                    line.Stroke = (stepTemp);
                                    line.StrokeThickness = (3);
                                    line.StrokeDashArray = new DoubleCollection() { 4, 2 };
                                    Panel.SetZIndex(line, -1);
                                    canvas_walk_left.Children.Add(line);
                                    line = new System.Windows.Shapes.Line();
                                    line.X1 = (boneTemp.X);
                                    line.Y1 = (0);
                                    line.X2 = (boneTemp.X);
                                    line.Y2 = (canvas_walk_right.Height);
                                    line.Stroke = (stepTemp);
                                    line.StrokeThickness = (3);
                                    line.StrokeDashArray = new DoubleCollection() { 4, 2 };
                                    Panel.SetZIndex(line, -1);

                                    canvas_walk_right.Children.Add(line);
                                });

                                // The first step (i == 0) gets a marker but no leg sticks; later
                                // step frames draw both legs, right on canvas_walk_right and left
                                // on canvas_walk_left.
                                if (i > 0)
                                {
                                    #region 二足を一足ずつ分ける
                                    // Right hip, knee and ankle of the chosen body, corrected by
                                    // the same floor rule as the full skeleton.
                                    OpenTK.Vector3 legP1 = new OpenTK.Vector3(learnedData_marginal[target][JointType.HipRight].Position.X,
                                                        learnedData_marginal[target][JointType.HipRight].Position.Y,
                                                        learnedData_marginal[target][JointType.HipRight].Position.Z);
                                    OpenTK.Vector3 legP2 = new OpenTK.Vector3(learnedData_marginal[target][JointType.KneeRight].Position.X,
                                                        learnedData_marginal[target][JointType.KneeRight].Position.Y,
                                                        learnedData_marginal[target][JointType.KneeRight].Position.Z);
                                    OpenTK.Vector3 legP3 = new OpenTK.Vector3(learnedData_marginal[target][JointType.AnkleRight].Position.X,
                                                        learnedData_marginal[target][JointType.AnkleRight].Position.Y,
                                                        learnedData_marginal[target][JointType.AnkleRight].Position.Z);

                                    if (MainWindow.Special_CameraAngle_Correct)
                                    {
                                        legP1 = _3D_geometric.AngleCorrect_Floor(legP1, MainWindow.Special_FloorPlane);
                                        legP2 = _3D_geometric.AngleCorrect_Floor(legP2, MainWindow.Special_FloorPlane);
                                        legP3 = _3D_geometric.AngleCorrect_Floor(legP3, MainWindow.Special_FloorPlane);
                                    }
                                    else if (MainWindow.CameraAngle_Correct)
                                    {
                                        legP1 = _3D_geometric.AngleCorrect_Floor(legP1, floor_marginal);
                                        legP2 = _3D_geometric.AngleCorrect_Floor(legP2, floor_marginal);
                                        legP3 = _3D_geometric.AngleCorrect_Floor(legP3, floor_marginal);
                                    }
                                    // Invoke runs synchronously, so this lambda reads the
                                    // right-leg values before legP1-3 are overwritten with the
                                    // left leg below.
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        {
                                            // The leg canvases use a 1200 mm reference height
                                            // instead of 2300, so the legs appear larger than on
                                            // canvas_walk; the horizontal scale (4000 mm) and the
                                            // baseline stay the same.
                                            OpenTK.Vector2 bonePoints_1 = _3DToCanvas(new OpenTK.Vector2((float)legP1.Z * 1000, (float)legP1.Y * 1000), canvas_walk_right.Width, canvas_walk_right.Height, 4000, 1200, lowestY * 1000);
                                            OpenTK.Vector2 bonePoints_2 = _3DToCanvas(new OpenTK.Vector2((float)legP2.Z * 1000, (float)legP2.Y * 1000), canvas_walk_right.Width, canvas_walk_right.Height, 4000, 1200, lowestY * 1000);
                                            OpenTK.Vector2 bonePoints_3 = _3DToCanvas(new OpenTK.Vector2((float)legP3.Z * 1000, (float)legP3.Y * 1000), canvas_walk_right.Width, canvas_walk_right.Height, 4000, 1200, lowestY * 1000);

                                            PaintBoneInCanvas(bonePoints_1, bonePoints_2, canvas_walk_right, brush_boneStick, brush_bonePoint, boneThickness);
                                            PaintBoneInCanvas(bonePoints_2, bonePoints_3, canvas_walk_right, brush_boneStick, brush_bonePoint, boneThickness);
                                        }

                                    });
                                    // Same three-joint chain for the left leg, drawn on
                                    // canvas_walk_left.
                                    legP1 = new OpenTK.Vector3(learnedData_marginal[target][JointType.HipLeft].Position.X,
                                                        learnedData_marginal[target][JointType.HipLeft].Position.Y,
                                                        learnedData_marginal[target][JointType.HipLeft].Position.Z);
                                    legP2 = new OpenTK.Vector3(learnedData_marginal[target][JointType.KneeLeft].Position.X,
                                                        learnedData_marginal[target][JointType.KneeLeft].Position.Y,
                                                        learnedData_marginal[target][JointType.KneeLeft].Position.Z);
                                    legP3 = new OpenTK.Vector3(learnedData_marginal[target][JointType.AnkleLeft].Position.X,
                                                        learnedData_marginal[target][JointType.AnkleLeft].Position.Y,
                                                        learnedData_marginal[target][JointType.AnkleLeft].Position.Z);

                                    if (MainWindow.Special_CameraAngle_Correct)
                                    {
                                        legP1 = _3D_geometric.AngleCorrect_Floor(legP1, MainWindow.Special_FloorPlane);
                                        legP2 = _3D_geometric.AngleCorrect_Floor(legP2, MainWindow.Special_FloorPlane);
                                        legP3 = _3D_geometric.AngleCorrect_Floor(legP3, MainWindow.Special_FloorPlane);
                                    }
                                    else if (MainWindow.CameraAngle_Correct)
                                    {
                                        legP1 = _3D_geometric.AngleCorrect_Floor(legP1, floor_marginal);
                                        legP2 = _3D_geometric.AngleCorrect_Floor(legP2, floor_marginal);
                                        legP3 = _3D_geometric.AngleCorrect_Floor(legP3, floor_marginal);
                                    }
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        {
                                            OpenTK.Vector2 bonePoints_1 = _3DToCanvas(new OpenTK.Vector2((float)legP1.Z * 1000, (float)legP1.Y * 1000), canvas_walk_left.Width, canvas_walk_left.Height, 4000, 1200, lowestY * 1000);
                                            OpenTK.Vector2 bonePoints_2 = _3DToCanvas(new OpenTK.Vector2((float)legP2.Z * 1000, (float)legP2.Y * 1000), canvas_walk_left.Width, canvas_walk_left.Height, 4000, 1200, lowestY * 1000);
                                            OpenTK.Vector2 bonePoints_3 = _3DToCanvas(new OpenTK.Vector2((float)legP3.Z * 1000, (float)legP3.Y * 1000), canvas_walk_left.Width, canvas_walk_left.Height, 4000, 1200, lowestY * 1000);

                                            PaintBoneInCanvas(bonePoints_1, bonePoints_2, canvas_walk_left, brush_boneStick, brush_bonePoint, boneThickness);
                                            PaintBoneInCanvas(bonePoints_2, bonePoints_3, canvas_walk_left, brush_boneStick, brush_bonePoint, boneThickness);
                                        }
                                    });
                                    #endregion
                                }
                            }
                            else
                            {
                                // Extra StepStright frame: only the leg on the side of step i+1 is
                                // drawn, on that side's canvas and with no marker; the colour here
                                // is chosen but only the canvas choice is used for drawing.
                                System.Windows.Media.Brush stepTemp = Brushes.Blue;
                                Canvas legCanvasTemp = canvas_walk_right;
                                if (i + 1 >= 0)
                                {
                                    if (((歩行計測_2019)MeasureHelper.measureControlPlay1).stepsHelper.Get(i + 1).side == _3D_Steps.Side.RIGHT)
                                    {
                                        stepTemp = Brushes.Blue;
                                        legCanvasTemp = canvas_walk_right;
                                    }
                                    else
                                    {
                                        stepTemp = Brushes.Red;
                                        legCanvasTemp = canvas_walk_left;
                                    }
                                }
                                OpenTK.Vector3 legP1;
                                OpenTK.Vector3 legP2;
                                OpenTK.Vector3 legP3;
                                // The side is checked again to pick the joints, so right steps
                                // take HipRight/KneeRight/AnkleRight and every other side takes
                                // the left joints.
                                if (((歩行計測_2019)MeasureHelper.measureControlPlay1).stepsHelper.Get(i + 1).side == _3D_Steps.Side.RIGHT)
                                {
                                    legP1 = new OpenTK.Vector3(learnedData_marginal[target][JointType.HipRight].Position.X,
                                                        learnedData_marginal[target][JointType.HipRight].Position.Y,
                                                        learnedData_marginal[target][JointType.HipRight].Position.Z);
                                    legP2 = new OpenTK.Vector3(learnedData_marginal[target][JointType.KneeRight].Position.X,
                                                        learnedData_marginal[target][JointType.KneeRight].Position.Y,
                                                        learnedData_marginal[target][JointType.KneeRight].Position.Z);
                                    legP3 = new OpenTK.Vector3(learnedData_marginal[target][JointType.AnkleRight].Position.X,
                                                        learnedData_marginal[target][JointType.AnkleRight].Position.Y,
                                                        learnedData_marginal[target][JointType.AnkleRight].Position.Z);
                                }
                                else
                                {
                                    legP1 = new OpenTK.Vector3(learnedData_marginal[target][JointType.HipLeft].Position.X,
                                                        learnedData_marginal[target][JointType.HipLeft].Position.Y,
                                                        learnedData_marginal[target][JointType.HipLeft].Position.Z);
                                    legP2 = new OpenTK.Vector3(learnedData_marginal[target][JointType.KneeLeft].Position.X,
                                                        learnedData_marginal[target][JointType.KneeLeft].Position.Y,
                                                        learnedData_marginal[target][JointType.KneeLeft].Position.Z);
                                    legP3 = new OpenTK.Vector3(learnedData_marginal[target][JointType.AnkleLeft].Position.X,
                                                        learnedData_marginal[target][JointType.AnkleLeft].Position.Y,
                                                        learnedData_marginal[target][JointType.AnkleLeft].Position.Z);
                                }

                                // Same correction precedence as above: the fixed special floor
                                // plane first, then the recorded floor.
                                if (MainWindow.Special_CameraAngle_Correct)
                                {
                                    legP1 = _3D_geometric.AngleCorrect_Floor(legP1, MainWindow.Special_FloorPlane);
                                    legP2 = _3D_geometric.AngleCorrect_Floor(legP2, MainWindow.Special_FloorPlane);
                                    legP3 = _3D_geometric.AngleCorrect_Floor(legP3, MainWindow.Special_FloorPlane);
                                }
                                else if (MainWindow.CameraAngle_Correct)
                                {
                                    legP1 = _3D_geometric.AngleCorrect_Floor(legP1, floor_marginal);
                                    legP2 = _3D_geometric.AngleCorrect_Floor(legP2, floor_marginal);
                                    legP3 = _3D_geometric.AngleCorrect_Floor(legP3, floor_marginal);
                                }

                                // Two segments, hip-knee and knee-ankle, go onto the canvas chosen
                                // for the side, with the strong brushes at the default z-index.
                                this.Dispatcher.Invoke(() =>
                                {
                                    {
                                        OpenTK.Vector2 bonePoints_1 = _3DToCanvas(new OpenTK.Vector2((float)legP1.Z * 1000, (float)legP1.Y * 1000),
                                                legCanvasTemp.Width,
                                                legCanvasTemp.Height,
                                                4000,
                                                1200,
                                                lowestY * 1000);
                                        OpenTK.Vector2 bonePoints_2 = _3DToCanvas(new OpenTK.Vector2((float)legP2.Z * 1000, (float)legP2.Y * 1000),
                                                legCanvasTemp.Width,
                                                legCanvasTemp.Height,
                                                4000,
                                                1200,
                                                lowestY * 1000);
                                        OpenTK.Vector2 bonePoints_3 = _3DToCanvas(new OpenTK.Vector2((float)legP3.Z * 1000, (float)legP3.Y * 1000),
                                                legCanvasTemp.Width,
                                                legCanvasTemp.Height,
                                                4000,
                                                1200,
                                                lowestY * 1000);

                                        PaintBoneInCanvas(bonePoints_1, bonePoints_2, legCanvasTemp, brush_boneStick, brush_bonePoint, boneThickness);
                                        PaintBoneInCanvas(bonePoints_2, bonePoints_3, legCanvasTemp, brush_boneStick, brush_bonePoint, boneThickness);
                                    }

                                });
                            }
                        }
                    }
                }
                #endregion


                #region // 棒で見る方
                // Trail pass over the stored range, inclusive at both ends. Example: with no
                // FileState range and 300 body frames, frames 0-300 are tried, and 300 is skipped
                // by the bounds check below.
                for (long frame = startFrame; frame <= endFrame; frame++)
                {
                    // Only the body file is read here; the depth stream and point cloud play no
                    // part in the trail.
                    if (frame < seekList_b.Count && frame >= 0)
                    {
                        // 骨格フレーム取得
                        filestream_b.Seek(seekList_b[(int)frame], SeekOrigin.Begin);

                        BodyFile.PlayFileGeneric_GetFrame(fileVersion,
                            filestream_b,
                            ref timeStamp_marginal,
                            ref timeStampRelative_marginal,
                            ref recordedTime_marginal,
                            ref floor_marginal,
                            ref numberOfBodies_marginal,
                            learnedData_marginal,
                            handStateLeft_marginal,
                            handStateRight_marginal,
                            jointOrientation_marginal);

                        // Frames with no bodies draw nothing.
                        if (learnedData_marginal.Count >= 1)
                        {
                            // The body is re-chosen for each trail frame independently of the step
                            // loop.
                            target = KinectDrive.CalculateBodyID(1, learnedData_marginal);//一台のkinectでの骨格位置をリストで返す
                            // The baseline is recomputed for each frame, so each trail pose is
                            // anchored by its own lowest joint.
                            double lowestY = 10d;
                            foreach (var joint in learnedData_marginal[target])
                            {
                                if (joint.Value.Position.Y < lowestY)
                                {
                                    lowestY = joint.Value.Position.Y;
                                }
                            }

                            // Right hip-knee-ankle chain for the trail, corrected the same way as
                            // the step poses.
                            OpenTK.Vector3 legP1 = new OpenTK.Vector3(learnedData_marginal[target][JointType.HipRight].Position.X,
                                                        learnedData_marginal[target][JointType.HipRight].Position.Y,
                                                        learnedData_marginal[target][JointType.HipRight].Position.Z);
                            OpenTK.Vector3 legP2 = new OpenTK.Vector3(learnedData_marginal[target][JointType.KneeRight].Position.X,
                                                        learnedData_marginal[target][JointType.KneeRight].Position.Y,
                                                        learnedData_marginal[target][JointType.KneeRight].Position.Z);
                            OpenTK.Vector3 legP3 = new OpenTK.Vector3(learnedData_marginal[target][JointType.AnkleRight].Position.X,
                                                        learnedData_marginal[target][JointType.AnkleRight].Position.Y,
                                                        learnedData_marginal[target][JointType.AnkleRight].Position.Z);

                            if (MainWindow.Special_CameraAngle_Correct)
                            {
                                legP1 = _3D_geometric.AngleCorrect_Floor(legP1, MainWindow.Special_FloorPlane);
                                legP2 = _3D_geometric.AngleCorrect_Floor(legP2, MainWindow.Special_FloorPlane);
                                legP3 = _3D_geometric.AngleCorrect_Floor(legP3, MainWindow.Special_FloorPlane);
                            }
                            else if (MainWindow.CameraAngle_Correct)
                            {
                                legP1 = _3D_geometric.AngleCorrect_Floor(legP1, floor_marginal);
                                legP2 = _3D_geometric.AngleCorrect_Floor(legP2, floor_marginal);
                                legP3 = _3D_geometric.AngleCorrect_Floor(legP3, floor_marginal);
                            }

                            // Light brushes at z-index -1 put the trail behind the step poses
                            // drawn earlier, which use z-index 0.
                            this.Dispatcher.Invoke(() =>
                            {
                                {
                                    OpenTK.Vector2 bonePoints_1 = _3DToCanvas(new OpenTK.Vector2((float)legP1.Z * 1000, (float)legP1.Y * 1000), canvas_walk_right.Width, canvas_walk_right.Height, 4000, 1200, lowestY * 1000);
                                    OpenTK.Vector2 bonePoints_2 = _3DToCanvas(new OpenTK.Vector2((float)legP2.Z * 1000, (float)legP2.Y * 1000), canvas_walk_right.Width, canvas_walk_right.Height, 4000, 1200, lowestY * 1000);
                                    OpenTK.Vector2 bonePoints_3 = _3DToCanvas(new OpenTK.Vector2((float)legP3.Z * 1000, (float)legP3.Y * 1000), canvas_walk_right.Width, canvas_walk_right.Height, 4000, 1200, lowestY * 1000);

                                    PaintBoneInCanvas(bonePoints_1, bonePoints_2, canvas_walk_right, brush_boneStick2, brush_bonePoint2, boneThickness, z_index: -1);
                                    PaintBoneInCanvas(bonePoints_2, bonePoints_3, canvas_walk_right, brush_boneStick2, brush_bonePoint2, boneThickness, z_index: -1);
                                }
                            });

                            // Left leg of the same frame, drawn on canvas_walk_left with the same
                            // light style.
                            legP1 = new OpenTK.Vector3(learnedData_marginal[target][JointType.HipLeft].Position.X,
                                                        learnedData_marginal[target][JointType.HipLeft].Position.Y,
                                                        learnedData_marginal[target][JointType.HipLeft].Position.Z);
                            legP2 = new OpenTK.Vector3(learnedData_marginal[target][JointType.KneeLeft].Position.X,
                                                learnedData_marginal[target][JointType.KneeLeft].Position.Y,
                                                learnedData_marginal[target][JointType.KneeLeft].Position.Z);
                            legP3 = new OpenTK.Vector3(learnedData_marginal[target][JointType.AnkleLeft].Position.X,
                                                learnedData_marginal[target][JointType.AnkleLeft].Position.Y,
                                                learnedData_marginal[target][JointType.AnkleLeft].Position.Z);

                            if (MainWindow.Special_CameraAngle_Correct)
                            {
                                legP1 = _3D_geometric.AngleCorrect_Floor(legP1, MainWindow.Special_FloorPlane);
                                legP2 = _3D_geometric.AngleCorrect_Floor(legP2, MainWindow.Special_FloorPlane);
                                legP3 = _3D_geometric.AngleCorrect_Floor(legP3, MainWindow.Special_FloorPlane);
                            }
                            else if (MainWindow.CameraAngle_Correct)
                            {
                                legP1 = _3D_geometric.AngleCorrect_Floor(legP1, floor_marginal);
                                legP2 = _3D_geometric.AngleCorrect_Floor(legP2, floor_marginal);
                                legP3 = _3D_geometric.AngleCorrect_Floor(legP3, floor_marginal);
                            }

                            this.Dispatcher.Invoke(() =>
                            {
                                {
                                    OpenTK.Vector2 bonePoints_1 = _3DToCanvas(new OpenTK.Vector2((float)legP1.Z * 1000, (float)legP1.Y * 1000), canvas_walk_left.Width, canvas_walk_left.Height, 4000, 1200, lowestY * 1000);
                                    OpenTK.Vector2 bonePoints_2 = _3DToCanvas(new OpenTK.Vector2((float)legP2.Z * 1000, (float)legP2.Y * 1000), canvas_walk_left.Width, canvas_walk_left.Height, 4000, 1200, lowestY * 1000);
                                    OpenTK.Vector2 bonePoints_3 = _3DToCanvas(new OpenTK.Vector2((float)legP3.Z * 1000, (float)legP3.Y * 1000), canvas_walk_left.Width, canvas_walk_left.Height, 4000, 1200, lowestY * 1000);

                                    PaintBoneInCanvas(bonePoints_1, bonePoints_2, canvas_walk_left, brush_boneStick2, brush_bonePoint2, boneThickness, z_index: -1);
                                    PaintBoneInCanvas(bonePoints_2, bonePoints_3, canvas_walk_left, brush_boneStick2, brush_bonePoint2, boneThickness, z_index: -1);
                                }
                            });
                        }
                    }
                }
                #endregion
                // Returning here still runs the finally block, which closes both streams.
                return;
            }
            catch (Exception ex)
            {
                // Only the message is logged, without the stack trace; whatever was drawn before
                // the failure stays on the canvases.
                LogOut.WriteLine(ex.Message);
                return;
            }

            #region // if:「PlayFile読み込み」後処理
            finally
            {
                // Closes whichever streams were opened, even when an open or a read threw partway
                // through.
                if (filestream_b != null)
                {
                    filestream_b.Close();
                    filestream_b.Dispose();
                }
                if (filestream_d != null)
                {
                    filestream_d.Close();
                    filestream_d.Dispose();
                }
            }
            #endregion
        }

        /// <summary>
        /// 骨格座標を適切な2D座標に変換する
        /// </summary>
        /// <param name="_3DPoint">変換元の骨格座標</param>
        /// <param name="canvasWidth">変換したい先のCanvasの座標</param>
        /// <param name="__3DReferenceWidth_mm"></param>
        /// <param name="__3DReferenceHeight_mm"></param>
        /// <returns></returns>
        private OpenTK.Vector2 _3DToCanvas(OpenTK.Vector2 _3DPoint, double canvasWidth, double canvasHeight, int _3DReferenceWidth_mm, int _3DReferenceHeight_mm, double lowestY)
        //骨格座標を2次元上からの座標に変換する(床に平行になっていること前提)
        {
            // Maps a side-view point in millimetres to pixels: x = W - (depth - 1000)·W/refW and y
            // = H - (height - (lowestY - 100))·H/refH. Example: W=800, refW=4000 and depth 3000
            // give x=400; depth 1000 falls on the right edge. H=400, refH=2300 and lowestY -900
            // put a joint at -900 mm about 17 px above the bottom.
            OpenTK.Vector2 result = new OpenTK.Vector2((float)canvasWidth - (float)((_3DPoint.X - 1000) * canvasWidth) / _3DReferenceWidth_mm, (float)canvasHeight - (float)((_3DPoint.Y - (lowestY - 100)) * canvasHeight / _3DReferenceHeight_mm));
            return result;
        }

        /// <summary>
        /// Draws one bone as a line plus a dot at each end on the given canvas; all inputs are
        /// already in pixels, and z_index 0 leaves WPF's default stacking.
        /// </summary>
        private void PaintBoneInCanvas(OpenTK.Vector2 bonePoints_1, OpenTK.Vector2 bonePoints_2,
            Canvas canvas,
            Brush brushes_boneStick, Brush brushes_bonePoint,
            int thickness, int z_index = 0)
        {

            #region 骨の線引き
            // A segment is drawn only when both endpoints lie inside the canvas bounds; if either
            // falls outside, nothing is drawn, not even the dot of the end that is inside.
            if (bonePoints_1.Y < 0 || bonePoints_2.Y < 0 || bonePoints_1.Y > canvas.Height || bonePoints_2.Y > canvas.Height || bonePoints_1.X < 0 || bonePoints_2.X < 0 || bonePoints_1.X > canvas.Width || bonePoints_2.X > canvas.Width)
                return;
            var line = new System.Windows.Shapes.Line();
            line.Stroke = (brushes_boneStick);
            line.StrokeThickness = (thickness);
            line.X1 = (bonePoints_1.X);
            line.Y1 = (bonePoints_1.Y);
            line.X2 = (bonePoints_2.X);
            line.Y2 = (bonePoints_2.Y);
            // The z-index is set only when non-zero, which is all the trail needs to sit behind
            // the default-layer shapes.
            if (z_index != 0) Panel.SetZIndex(line, z_index);
            canvas.Children.Add(line);
            #endregion

            #region 関節の丸
            // The dot is 2·thickness wide and shifted left and up by thickness, so it is centred
            // on the endpoint.
            var ellip = new System.Windows.Shapes.Ellipse();
            ellip.Width = (thickness * 2);
            ellip.Height = (thickness * 2);
            ellip.Fill = (brushes_bonePoint);
            ellip.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            ellip.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            Canvas.SetLeft(ellip, bonePoints_1.X - thickness);
            Canvas.SetTop(ellip, bonePoints_1.Y - thickness);
            if (z_index != 0) Panel.SetZIndex(ellip, z_index);
            canvas.Children.Add(ellip);
            // The second endpoint gets its own dot, so a joint shared by two segments, such as the
            // knee, is drawn twice at the same spot.
            ellip = new System.Windows.Shapes.Ellipse();
            ellip.Width = (thickness * 2);
            ellip.Height = (thickness * 2);
            ellip.Fill = (brushes_bonePoint);
            ellip.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            ellip.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            Canvas.SetLeft(ellip, bonePoints_2.X - thickness);
            Canvas.SetTop(ellip, bonePoints_2.Y - thickness);
            if (z_index != 0) Panel.SetZIndex(ellip, z_index);
            canvas.Children.Add(ellip);
            #endregion
        }

    }
}
