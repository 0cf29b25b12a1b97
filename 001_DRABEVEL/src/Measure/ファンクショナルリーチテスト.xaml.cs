/*
 * Runs a functional reach test window that measures how far a tracked fingertip moves toward the
 * camera from a starting point, either live while recording or from a saved recording on player
 * channel 1 or 2. In live mode the caller drives Paint each frame; Paint calls UpdateInfo, which
 * takes the first fingertip position as origin, tracks the current and best reach in cm, and stops
 * recording automatically once the best value stalls. For a recorded channel the constructor loads
 * the saved finger-paint CSV, then AnalizeVideo scans the chosen frame range of the body file,
 * finds the best reach and its elbow angle, and writes them to a score CSV. The origin and the
 * best reach are fields shared by the analysis and the per-frame updates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Threading;
using OpenTK;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using MathNet.Numerics.LinearAlgebra;
using DRABEVEL.Lib;
using System.Threading;
using System.Windows.Interop;
using System.ComponentModel;
using DRABEVEL.CourseResult;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// ファンクショナルリーチテスト.xaml の相互作用ロジック
    /// </summary>
    public partial class ファンクショナルリーチテスト : Window, MeasureControl
    {
        public MeasureControlType MeasureType { get { return this.measureType; } }
        MeasureControlType measureType = MeasureControlType.ReachTest;
        public bool IsMovable { get; set; }
        /// <summary>
        /// Becomes true only when AnalizeVideo reaches its end without an exception.
        /// </summary>
        public bool IsAnalized { get { return this.isAnalized; } }
        bool isAnalized = false;

        protected byte typeScreen = 0; //0:ライブ、1:CH1、2:CH2
        private string title = "";
        /// <summary>
        /// The setter pushes the text to txtTitle through Dispatcher.Invoke, so it can be called
        /// from a non-UI thread; the constructor writes the backing field directly instead.
        /// </summary>
        public string WindowsTitle
        {
            get { return this.windowsTitle; }
            set
            {
                this.windowsTitle = value;
                this.txtTitle.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() => { this.txtTitle.Text = this.windowsTitle; }));
            }
        }
        private string windowsTitle = null;

        DispatcherTimer dt_calculateAverage = new DispatcherTimer();
        /// <summary>
        /// Latest reach; it is negative when the fingertip is farther from the camera than the
        /// origin, and such values never raise the best reach.
        /// </summary>
        double reach_value_cm = 0; //原点間距離[cm]
        double reachMax_cm = 0; //原点間距離[cm]
        double reachMax_ElbowAngle = 0; //その時の右肘角度 
        double reachMax_Frame = 0; //その時のフレーム番号
        /// <summary>
        /// Time of the last new best reach above 7 cm. It stays null until then, which keeps the
        /// automatic stop inactive for small reaches.
        /// </summary>
        DateTime? updateTime = null;
        /// <summary>
        /// Constructor option; when false the live auto-stop never presses the record button.
        /// </summary>
        private bool isAutoStop = true;//自動記録停止


        /// <summary>
        /// Latches the automatic stop so btRecPress runs once; Reset does not clear it.
        /// </summary>
        bool AutoStop = false;
        private System.Windows.Threading.DispatcherTimer automaticStop_Timer = null;


        /// <summary>
        /// typeScreen selects the source: 0 is the live camera, 1 and 2 are the two playback
        /// channels.
        /// </summary>
        public ファンクショナルリーチテスト(string title, byte typeScreen, bool isAutoStop)
        {
            InitializeComponent();

            this.title = title;

            this.typeScreen = typeScreen;
            this.isAutoStop = isAutoStop;

            // Any exception not caught by the inner blocks is swallowed here, leaving the window
            // open with whatever title was already set.
            try
            {
                switch (typeScreen)
                {
                    case 0://ライブ
                        txtTitle.Text = "LIVE " + title;

                        // Live mode clears earlier finger-pen data and turns finger painting on;
                        // MyWindowsClosing turns it off again.
                        FingerPencil.Reset();
                        MainWindow.FingerPaint_IsEnable = true; //指絵機能起動


                        // While a course is running, the close button stays disabled, so the
                        // window cannot be closed from here mid-course.
                        if (DRABEVEL.CourseResult.CourseExecuteHelper.courseExecuteActive)//コース実施中
                        {
                            btnClose.IsEnabled = false;
                        }
                        break;

                    case 1:
                        txtTitle.Text = WorkSpace.playFileName1 + " " + title;

                        try
                        {
                            //①xmlから記録の最高成績の読み込み()
                            string folderPath = WorkSapace_PlayerControl.FolderPath1;
                            // The first 21 characters of the recording folder name form the stem
                            // of the finger-paint CSV name, the same rule RecordMaxScore(path)
                            // uses when saving. A shorter name makes Substring throw, and the
                            // catch then skips the analysis.
                            string the_day = System.IO.Path.GetFileName(folderPath).Substring(0, 21);

                            FingerPencil.Load(1, folderPath + "\\" + "Kinect-FigerPaint-" + the_day + ".csv");

                            //④現在のフレームの動画の指のリーチを解析 
                            AnalizeVideo();

                            // Full-frame playback is switched on after the analysis, whatever its
                            // result, and is switched off again on close.
                            WorkSapace_PlayerControl.FullFramePlay = true;
                        }
                        catch (Exception ex)
                        {
                            LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                        }
                        break;

                    case 2:
                        txtTitle.Text = WorkSpace.playFileName2 + " " + title;

                        try
                        {
                            //①xmlから記録の最高成績の読み込み()
                            string folderPath = WorkSapace_PlayerControl.FolderPath2;
                            string the_day = System.IO.Path.GetFileName(folderPath).Substring(0, 21);

                            FingerPencil.Load(2, folderPath + "\\" + "Kinect-FigerPaint-" + the_day + ".csv");

                            //④現在のフレームの動画の指のリーチを解析 
                            AnalizeVideo();

                            WorkSapace_PlayerControl.FullFramePlay = true;
                        }
                        catch (Exception ex)
                        {
                            LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                        }
                        break;
                }

                // Caches the final title so the WindowsTitle getter returns it without reading the
                // control.
                this.windowsTitle = txtTitle.Text;
            }
            catch
            {
            }
        }

        /// <summary>
        /// While true, the next available fingertip position becomes the origin. AnalizeVideo
        /// clears it after finding an origin, and Reset sets it again.
        /// </summary>
        bool initial = true; //指代金ペンの座標の原点を決定
        /// <summary>
        /// Gate for UpdateInfo: Paint sets it before its own update and clears it afterwards.
        /// </summary>
        bool updateInfo = true;
        public void ForceUpdateFlag()
        {
            this.updateInfo = true;
        }
        /// <summary>
        /// In live mode this only works while view 2 is recording; for playback it reads the
        /// fingertip at the player's current frame. Either way, the first non-null position is
        /// stored as the origin and later positions give the reach.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            // A call that finds the flag cleared does no work and only sets it again, so the
            // following call runs.
            if (updateInfo)
            {
                if (typeScreen == 0)//ライブ
                {
                    if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
                    {
                        if (initial)
                        {
                            //原点設定
                            initialPosition = FingerPencil.GetCameraSpace;
                            if (initialPosition != null)
                            {
                                initial = false;
                            }
                        }
                        else
                        {
                            //最新座標
                            Vector3? newPos = FingerPencil.GetCameraSpace;
                            if (newPos != null)
                            {
                                // Reach is the drop in camera-space Z times 100. For example, an
                                // origin Z of 2.10 and a latest Z of 1.85 give (2.10 - 1.85) * 100
                                // = 25.0 cm.
                                reach_value_cm = (initialPosition.Value.Z - newPos.Value.Z) * 100;

                                //記録
                                if (reach_value_cm > 0 && reachMax_cm < reach_value_cm && MainWindow.MyKinectDrive.RecordState == true)
                                {
                                    reachMax_cm = reach_value_cm;

                                    //その時の肘角度
                                    if(FingerPencil.Side == FingerPencil.TypeSide.Right)
                                    {
                                        // The elbow angle is taken on the side the finger pen
                                        // uses, at the moment of the new best reach.
                                        reachMax_ElbowAngle = sphereList.DrawCompareBonesOnPlane(2, -1, -1, 4, 7, 0f, 0f, 0, 0, true, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                                    }
                                    else
                                    {
                                        reachMax_ElbowAngle = sphereList.DrawCompareBonesOnPlane(2, -1, -1, 8, 11, 0f, 0f, 0, 0, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                                    }

                                    reachMax_Frame = BodyFile.Record_num_frame;

                                    //最高記録を3秒以上更新しない場合にストップ。7cmを超えて記録されて以降有効とする。
                                    if (reachMax_cm > 7)
                                    {
                                        // Example: if the best reach climbs from 5 to 9 cm, the
                                        // timer starts at the 9 cm update. If it only reaches 6
                                        // cm, updateTime stays null and no automatic stop can
                                        // happen.
                                        updateTime = DateTime.Now;
                                    }
                                }
                                else //自動記録停止
                                {
                                    // The else branch runs on every update that does not set a new
                                    // best, including frames with a smaller or negative reach.
                                    if (AutoStop == false)
                                    {
                                        if (updateTime != null)
                                        {
                                            // Example: if the last best above 7 cm was set at 20.0
                                            // s, the stop fires on the first non-improving update
                                            // after 23.0 s.
                                            if ((DateTime.Now - (DateTime)updateTime).TotalSeconds > 3 && typeScreen == 0)
                                            {
                                                // The automatic stop applies only during a course
                                                // run or in training mode, and only if the
                                                // constructor enabled it.
                                                if (CourseExecuteHelper.courseExecuteActive || WorkSpace.trainingMode)
                                                {
                                                    if (WorkSpace.state_view2 == WorkSpace.State.RECORDING && isAutoStop)
                                                    {
                                                        AutoStop = true;

                                                        //現在のWindowsを記録する
                                                        if (WorkSpace.state_view2 == WorkSpace.State.RECORDING) //再生中
                                                        {
                                                            // The flag is set before the button press, marking
                                                            // this stop as automatic rather than user-initiated.
                                                            WorkSpace.StopRecord_CaseFlag = true;
                                                            WorkSpace.workSpace_RecordControl2.btRecPress();
                                                        }
                                                    }
                                                }


                                            }
                                        }
                                    }
                                }
                            }


                            // The display refreshes on every recording update, even when no
                            // fingertip position was found.
                            WriteInfo_Thread();
                        }
                    }
                }
                else //動画解析モード　（ファジーキャンバス）
                {
                    // Loads the finger-pen data for the player's current frame before the
                    // channel-specific position is read.
                    FingerPencil.LoadFrame(typeScreen, typeScreen == 1 ? WorkSpace.workSpace_playerControl1.NumFrame : WorkSpace.workSpace_playerControl2.NumFrame);


                    if (initial)
                    {
                        //原点設定
                        initialPosition = typeScreen == 1 ? FingerPencil.GetCameraSpace_Play1 : FingerPencil.GetCameraSpace_Play2;
                        if (initialPosition != null)
                        {
                            initial = false;
                        }
                    }
                    else
                    {
                        //最新座標
                        Vector3? newPos = typeScreen == 1 ? FingerPencil.GetCameraSpace_Play1 : FingerPencil.GetCameraSpace_Play2;
                        // If no position is found for this frame, reach_value_cm keeps its
                        // previous value, and the best-score check below reuses it.
                        if (newPos != null)
                        {
                            reach_value_cm = (initialPosition.Value.Z - newPos.Value.Z) * 100;
                        }

                        //スコア更新
                        if (reach_value_cm > 0 && reachMax_cm < reach_value_cm)
                        {
                            reachMax_cm = reach_value_cm;
                        }
                    }
                    WriteInfo_Thread();
                }
            }
            else
            {
                updateInfo = true;
            }
        }
        /// <summary>
        /// Origin fingertip position. It starts as a zero vector and is replaced by the first
        /// non-null position once initial is true.
        /// </summary>
        Vector3? initialPosition = new Vector3(0, 0, 0) as Vector3?;
        /// <summary>
        /// Each frame this forces one UpdateInfo pass, then draws the finger pen and the arm bones
        /// on the side the pen is using.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            updateInfo = true;
            UpdateInfo(sphereList);

            if (sphereList.Count > 0)
            {
                FingerPencil.TypeSide side;
                // Live mode reads the pen's current side; playback reads the side stored for that
                // channel.
                if (typeScreen == 0)
                {
                    side = FingerPencil.Side;
                }
                else if (typeScreen == 1)
                {
                    side = FingerPencil.GetSide_Play1;
                }
                else
                {
                    side = FingerPencil.GetSide_Play2;
                }

                //指のペンの描画
                FingerPencil.Paint(typeScreen);


                // The right side uses bone indices 4 and 7; the other side uses 8 and 11 with a
                // different mirroring flag.
                if (side == FingerPencil.TypeSide.Right) //右
                {
                    sphereList.DrawCompareBonesOnPlane(2, -1, -1, 4, 7, angleX, angleY, resolution_w, resolution_h, kagami, false, true, SpheresList.TypeOfAngleDivision._180, false, false);
                }
                else
                {
                    sphereList.DrawCompareBonesOnPlane(2, -1, -1, 8, 11, angleX, angleY, resolution_w, resolution_h, kagami, true, true, SpheresList.TypeOfAngleDivision._180, false, false);
                }
            }
            // Clearing the flag makes the next UpdateInfo call from outside Paint skip its work
            // and just re-arm the flag.
            updateInfo = false;
        }

        /// <summary>
        /// No 2D overlay is drawn for this test.
        /// </summary>
        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }

        /// <summary>
        /// Starts a thread whose only work is a synchronous Invoke onto the UI dispatcher, so the
        /// caller returns at once. The fields are read when the UI runs the action, so they may
        /// already hold newer values.
        /// </summary>
        private void WriteInfo_Thread()
        {
            System.Threading.Thread thre = new Thread(() =>
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    this.txt_cmMax.Text = this.reachMax_cm.ToString("N1") + "cm";

                    //極端に値がぶれた時のエラー処理
                    if (reach_value_cm <= this.bar_cm.Maximum && reach_value_cm >= this.bar_cm.Minimum)
                    {
                        // Out-of-range readings leave the bar where it was. For example, if the
                        // bar's range were 0 to 50, a reach of 63 would show only in the
                        // best-value text.
                        this.bar_cm.Value = reach_value_cm;
                    }
                }));
            });   //新しいスレッドを作成
            thre.Start();
        }

        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Full-frame playback is switched off here and again in MyWindowsClosing, so both
            // close paths restore it.
            WorkSapace_PlayerControl.FullFramePlay = false;
            this.Close();
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsMovable)
            {
                // DragMove needs the left button to be held down, which this handler guarantees.
                this.DragMove();
            }
        }

        /// <summary>
        /// ファジーキャンパス　1,ファジーキャンパス 2
        /// </summary>
        private void AnalizeVideo()
        {
            //ファイルフォーマット
            byte fileformat = 3;
            // path is the recording folder of the selected channel, not a file; the body file name
            // is built from it below.
            string path = "";
            FileStream fs = null;
            List<long> dataPosition = new List<long>();
            short targetBodyID = 0;
            long sframe = 0;
            long eframe = 0;

            // Only the playback channels can be analysed; live mode returns at once.
            if (typeScreen == 1)
            {
                path = WorkSpace.workSpace_playerControl1.FileName;
            }
            else if (typeScreen == 2)
            {
                path = WorkSpace.workSpace_playerControl2.FileName;
            }
            else
            {
                return;
            }


            try
            {
                //ボディ用変数
                long file_rec_time_ms = 0;
                long file_num_frame = 0;
                TimeSpan relativeTime = new TimeSpan();
                Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
                ushort width = 0;
                List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.Joint>> bodyJoint = new List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.Joint>>();
                List<Microsoft.Kinect.HandState> leftHandState = new List<Microsoft.Kinect.HandState>();
                List<Microsoft.Kinect.HandState> rightHandState = new List<Microsoft.Kinect.HandState>();
                List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.JointOrientation>> orientation = new List<IReadOnlyDictionary<Microsoft.Kinect.JointType, Microsoft.Kinect.JointOrientation>>();
                HpgHough hpg = new HpgHough(MainWindow.MyKinectDrive);
                SpheresList sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // The 21 characters after the last backslash form the file-name stem. A shorter
                // folder name throws, and the catch below logs it.
                string folder_name = path.Substring(path.LastIndexOf('\\') + 1, 21);
                string file_path = "";
                file_path = Path.Combine(path, "Kinect-Body-" + folder_name + ".kb");
                // Opens the body file, fills dataPosition with one stream offset per frame and
                // sets fileformat; the returned frame count is the default end frame.
                file_num_frame = BodyFile.PlayFileGeneric_Open(file_path, ref fs, ref dataPosition, ref fileformat);


                // This local origin shadows the field; both are set together below.
                Vector3? initialPosition = new Vector3(0, 0, 0) as Vector3?;
                double  initialCm = 0;
                double  MaxScore_cm = 0;
                double  MaxScore_angle = 0;
                double  MaxScore_frame = 0;
                // While true, each tracked frame is tried as the origin, and the running scores
                // are cleared until a non-null fingertip position is found.
                bool    greset = true;

                FileStateSave fileStateSave = new FileStateSave(path + "\\FileState.info");

                // A saved range is used only when both ends are non-negative; otherwise the whole
                // file, from frame 0 to the frame count, is scanned.
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0) //保存値有り
                {
                    sframe = fileStateSave.fileStateInfo.Start_Frame;
                    eframe = fileStateSave.fileStateInfo.End_Frame;
                }
                else //保存値なし・正常値
                {
                    sframe = 0;
                    eframe = file_num_frame;
                }

                //FileStream fs ↓forの中で記録中は並列に記録されていくが、解析の際はファイルストリームを格納するほうが処理が軽いので↓の方法をとる。
                for (long num_frame = sframe; num_frame <= eframe; num_frame++)//3)速度を算出したいフレームの指定が可能になったのでこちらに切り替えた
                {
                    // Frames outside dataPosition are skipped, so an end frame equal to the count
                    // adds no read.
                    if (num_frame < dataPosition.Count && num_frame >= 0)
                    {
                        // Each frame is read by seeking to its stored offset, so the range can
                        // start anywhere in the file.
                        fs.Seek(dataPosition[(int)num_frame], SeekOrigin.Begin);

                        BodyFile.PlayFileGeneric_GetFrame(fileformat, fs, ref file_rec_time_ms, ref file_num_frame, ref relativeTime, ref floorClipPlane, ref width, bodyJoint, leftHandState, rightHandState, orientation);
                        if (bodyJoint.Count >= 1)//0 players…既に送信済みのボディフレーム、が 、1 …ボディは1体だけならこちらは残る・2 players…ボディが複数体検出された時の最初のボディ
                        {
                            // Chooses which detected body to use for this channel and loads its
                            // joints into sphereList, from which the elbow angle is computed.
                            targetBodyID = KinectDrive.CalculateBodyID(typeScreen, bodyJoint);
                            MeasureHelper.Charge_NewJointsValues(ref sphereList, floorClipPlane, bodyJoint, leftHandState, rightHandState, targetBodyID);



                            if(width > 0)//トラッキングされていないフレームを排除
                           　{
                                Vector3? newPos;
                                FingerPencil.TypeSide side;

                                // Reads the stored fingertip position and side for this exact
                                // frame; unlike LoadFrame in UpdateInfo, the name suggests it
                                // leaves the live pen state alone.
                                FingerPencil.LoadFrame_NoUpdate(typeScreen, num_frame, out newPos, out side);

                                if (greset == true)
                                {
                                    initialCm = 0;
                                    MaxScore_cm = 0;
                                    MaxScore_angle = 0;
                                    MaxScore_frame = 0;

                                    //原点設定
                                    initialPosition = newPos;
                                    // Copying the origin into the field and clearing initial lets
                                    // UpdateInfo keep measuring playback against the same origin.
                                    this.initialPosition = newPos;
                                    if (initialPosition != null)
                                    {
                                        greset = false;
                                        this.initial = false;
                                    }
                                }
                                else
                                {
                                    //最新座標
                                    if (newPos != null)
                                    {
                                        // Same Z-drop rule as the live path; a frame with no
                                        // position keeps the previous initialCm.
                                        initialCm = (initialPosition.Value.Z - newPos.Value.Z) * 100;
                                    }

                                    //記録の上書き
                                    if (initialCm > 0 && MaxScore_cm < initialCm)
                                    {
                                        MaxScore_cm = initialCm;

                                        //その時の肘角度
                                        if (side == FingerPencil.TypeSide.Right)
                                        {
                                            MaxScore_angle = sphereList.DrawCompareBonesOnPlane(2, -1, -1, 4, 7, 0f, 0f, 0, 0, true, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                                        }
                                        else
                                        {
                                            MaxScore_angle = sphereList.DrawCompareBonesOnPlane(2, -1, -1, 8, 11, 0f, 0f, 0, 0, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                                        }

                                        MaxScore_frame = num_frame;
                                    }
                                }
                            }
                        }
                    }
                }
 
                // Only the distance is copied to the field; the angle and frame go straight to the
                // score file.
                reachMax_cm = MaxScore_cm;

                //記録
                this.RecordMaxScore(path, MaxScore_cm, MaxScore_angle, MaxScore_frame);

                isAnalized = true;
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                // The body stream is closed on both success and failure.
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
            }
        } 
        /// <summary>
        /// Writes a two-column CSV named after the window title into the recording folder: a header
        /// row, then distance, arm angle and frame. N formats follow the current culture, so with a
        /// grouping culture 23.456 cm becomes 23.5 and frame 1234 becomes 1,234.
        /// </summary>
        public void RecordMaxScore(string path, double cm, double elbowAngle, double frame)
        {
            try
            {
                CsvFileWriter csv = null;

                try
                {
                    csv = new CsvFileWriter(path + "\\" + this.title + "_score.csv");

                    CsvRow addRow = new CsvRow();
                    addRow.Add("Record"); //１行目
                    addRow.Add("Result");
                    csv.WriteRow(addRow);

                    addRow = new CsvRow(); //2行目
                    addRow.Add("Distant(cm)");
                    addRow.Add(cm.ToString("N1"));
                    csv.WriteRow(addRow);

                    addRow = new CsvRow(); //3行目
                    addRow.Add("ArmAngle");//右上腕から指の角度
                    addRow.Add(elbowAngle.ToString("N2"));
                    csv.WriteRow(addRow);

                    addRow = new CsvRow(); //4行目
                    addRow.Add("Frame");
                    addRow.Add(frame.ToString("N0"));
                    csv.WriteRow(addRow);


                    // Closes the writer on the normal path; the catch below does the same if a
                    // write throws.
                    if (csv != null)
                    {
                        csv.Close();
                        csv.Dispose();
                        csv = null;
                    }

                }
                catch(Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);

                    if (csv != null)
                    {
                        csv.Close();
                        csv.Dispose();
                        csv = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch logs at Normal level, while write errors above are logged at
                // Debug.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
            }
        }
        /// <summary>
        /// Saves the finger-pen data into the recording folder under the same 21-character name
        /// stem that the constructor loads from.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            try
            {
                string folder_name = System.IO.Path.GetFileName(path).Substring(0, 21);

                FingerPencil.Save(path + "\\" + "Kinect-FigerPaint-" + folder_name + ".csv");
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }


            return;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting Topmost to true and then false brings the main window to the front without
            // leaving it pinned above others, and focus then returns to it.
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }
            ));
        }
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Same focus hand-back as on load, repeated after each mouse release on this window.
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }
            ));
        }

        /// <summary>
        /// リセット
        /// </summary>
        public void Reset()
        {
            // In live mode only the origin is cleared and the best reach is kept. Playback clears
            // the best and re-runs the whole analysis, which sets a new origin and rewrites the
            // score file.
            initial = true;
            if (typeScreen != 0) //記録再生
            {
                reachMax_cm = 0;
                AnalizeVideo();
            }
        }

        /// <summary>
        /// Stops any pending auto-stop timer, turns off the finger pen and full-frame playback, and
        /// clears the MeasureHelper slot for this screen. Exceptions are ignored so closing always
        /// continues.
        /// </summary>
        private void MyWindowsClosing(object sender, CancelEventArgs e)
        {
            if (this.automaticStop_Timer != null)
            {
                this.automaticStop_Timer.Stop();
                this.automaticStop_Timer = null;
            }


            //リソース解放

            try
            {
                MainWindow.FingerPaint_IsEnable = false; //指絵機能停止
                FingerPencil.ImageToDraw = null;
                WorkSapace_PlayerControl.FullFramePlay = false;

                switch (typeScreen)
                {
                    case 0:
                        MeasureHelper.measureControlLive = null;
                        break;

                    case 1:
                        MeasureHelper.measureControlPlay1 = null;
                        break;

                    case 2:
                        MeasureHelper.measureControlPlay2 = null;
                        break;
                }

                WorkSpace.liveComment = "";
            }
            catch
            {
            }
        }

        /// <summary>
        /// One-shot timer: it stops and drops itself first, then presses record stop only if view 2
        /// is still recording.
        /// </summary>
        private void AutomaticStop_Timer_Tick(object sender, EventArgs e)
        {
            automaticStop_Timer.Stop();
            automaticStop_Timer = null;

            //現在のWindowsを記録する
            if (WorkSpace.state_view2 == WorkSpace.State.RECORDING) //再生中
            {
                WorkSpace.StopRecord_CaseFlag = true;
                WorkSpace.workSpace_RecordControl2.btRecPress();
            }
        }
        /// <summary>
        /// Stops a pending auto-stop timer so the tick never fires; it does nothing when no timer
        /// exists.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (this.automaticStop_Timer != null)
            {
                this.automaticStop_Timer.Stop();
                this.automaticStop_Timer = null;
            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // Minimizing is delegated with the screen type, so MeasureHelper knows which window
            // slot to handle.
            MeasureHelper.Window_Minimize(typeScreen);
        }

    }
}
