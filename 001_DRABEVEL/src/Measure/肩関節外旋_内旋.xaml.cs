/*
 * Measures shoulder external and internal rotation and elbow angle for one side from skeleton
 * sphere data, shows current, maximum and minimum values in a window, and exports them. Live
 * frames come in through Paint, which draws and computes the values, and UpdateInfo, which
 * recomputes them only when the updateInfo flag allows. Both hand off to WriteInfo_Thread, which
 * updates the shared maximum and minimum fields on a worker thread and writes them to the text
 * blocks through the dispatcher. The CSV button replays a recorded body file frame by frame,
 * RecordMaxScore writes the maxima to a score file, and reset, close and clipboard handlers work
 * on the same shared fields.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DRABEVEL.Component;
using Microsoft.Kinect;
using OpenTK.Graphics.OpenGL;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 肩関節外旋・内旋.xaml の相互作用ロジック
    /// </summary>
    public partial class 肩関節外旋_内旋 : Window, MeasureControl
    {
        /// <summary>
        /// Selects the computation path: UpdateInfo and the CSV export compute angles only when
        /// this equals MeasureControlType.BODY.
        /// </summary>
        MeasureControlType measureType;
        public MeasureControlType MeasureType
        {
            get { return measureType; }
        }

        /// <summary>
        /// 移動可能か? falseで固定（モニター外に持っていかれると面倒なので）
        /// </summary>
        public bool IsMovable { get; set; }

        /// <summary>
        /// Screen slot: 0 is live, 1 and 2 are playback slots. It selects the title prefix, the
        /// recording the CSV export reads, the MeasureHelper reference cleared on close, and the
        /// slot passed to minimize.
        /// </summary>
        byte typeScreen;
        Side side;
        string title;

        string windowsTitle;
        public string WindowsTitle
        {//計測値非表示時に　基本値がセットされないので　systemrとして上がってくるタイトルを拾って変更する

            get
            {
                return windowsTitle;
            }
            set
            {
                windowsTitle = value;
                // Marshals through txtTitle's dispatcher so the title can be set from a non-UI
                // thread; Invoke blocks the caller until the text is applied.
                txtTitle.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    txtTitle.Text = windowsTitle;
                }));

            }
        }


        /// <summary>
        /// Running maxima since construction or the last reset. They start at 0 and rotations are
        /// stored as non-negative magnitudes, so the first positive reading always raises them.
        /// </summary>
        double externalRotation_Max = 0;

        double interanlRotation_Max = 0;

        double elbowAngle_Max = 0;

        /// <summary>
        /// Seeded from the first measurement after construction or reset, then lowered in
        /// WriteInfo_Thread whenever a smaller value arrives, so they end up holding running
        /// minima; the clipboard export labels them as minimum.
        /// </summary>
        double externalRotation_Initial = 0;

        double interanlRotation_Initial = 0;
               
        double elbowAngle_Initial = 0;

        /// <summary>
        /// Current values from the latest frame. The signed rotation is split so at most one of
        /// external and internal is nonzero.
        /// </summary>
        double externalRotation = 0;

        double interanlRotation = 0;
               
        double elbowAngle = 0;
               
        System.Windows.Threading.DispatcherTimer automaticStop_Timer;   //!<  タイマー（自動記録終了用）

        /// <summary>
        /// Sets the title prefix from the screen slot, and in live mode disables CSV export and,
        /// while a course is executing, the close button. Other typeScreen values leave txtTitle at
        /// its XAML text.
        /// </summary>
        public 肩関節外旋_内旋(string title, Side side, byte typeScreen)
        {
            InitializeComponent();
            this.title = title;
            this.side = side;

            //タイトル
            this.typeScreen = typeScreen;
            switch (typeScreen)
            {
                case 0:
                    txtTitle.Text = "LIVE " + title;

                    // CSV export reads a recorded file, so it is unavailable in live mode;
                    // btnCSV_Click also returns early for slot 0.
                    btnCSV.IsEnabled = false;
                    if (CourseResult.CourseExecuteHelper.courseExecuteActive)
                    {
                        btnClose.IsEnabled = false;
                    }
                    break;
                case 1:
                    txtTitle.Text = WorkSpace.playFileName1 + " " + title;
                    break;
                case 2:
                    txtTitle.Text = WorkSpace.playFileName2 + " " + title;
                    break;
            }
            // Keeps the composed title; the CSV file name is built from windowsTitle.
            windowsTitle = txtTitle.Text;

            // viewData1 and viewData2 feed the check flag in Paint; viewData3 gates the elbow
            // angle label, so that label is not drawn until viewData3 is activated.
            viewData1.Active = true;
            viewData2.Active = true;
            viewData3.Active = false;
        }

        /// <summary>
        /// When true, the next WriteInfo_Thread run seeds the _Initial fields from the current
        /// values. It is set again by btnReset_Click.
        /// </summary>
        bool initial = true;
        /// <summary>
        /// Cleared by Paint after each frame so the next UpdateInfo call skips its computation
        /// once. For example Paint, UpdateInfo (skipped, flag set to true), UpdateInfo (computes).
        /// </summary>
        bool updateInfo = true;
        /// <summary>
        /// Makes the next UpdateInfo call compute even if Paint ran since the last call.
        /// </summary>
        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        /// <summary>
        /// Recomputes the angles without drawing, using zero view angles and resolution, kagami
        /// true and the check argument false. When updateInfo is false it only re-arms the flag and
        /// writes nothing.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            if (updateInfo)
            {

                double rotationAngle = 0;
                float angleX = 0;
                float angleY = 0;

                int resolution_w = 0;
                int resolution_h = 0;

                bool kagami = true;

                if (measureType == MeasureControlType.BODY)
                {
                    if (side == Side.Right)
                    {
                        // The boolean after kagami is true for the right side and false for the
                        // left; the elbow angle comes from the elbow, shoulder and hand joints on
                        // the same side.
                        rotationAngle = sphereList.DrawCompareBonesOnPlane(2, -1, -2, (int)KinectDrive.JointType_20_v2.ElbowRight, (int)KinectDrive.JointType_20_v2.HandRight, angleX, angleY, resolution_w, resolution_h, kagami, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                        elbowAngle = sphereList.CheckAngle_Spheres((int)KinectDrive.JointType_20_v2.ElbowRight, (int)KinectDrive.JointType_20_v2.ShoulderRight, (int)KinectDrive.JointType_20_v2.HandRight);
                    }
                    else if (side == Side.Left)
                    {
                        rotationAngle = sphereList.DrawCompareBonesOnPlane(2, -1, -2, (int)KinectDrive.JointType_20_v2.ElbowLeft, (int)KinectDrive.JointType_20_v2.HandLeft, angleX, angleY, resolution_w, resolution_h, kagami, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                        elbowAngle = sphereList.CheckAngle_Spheres((int)KinectDrive.JointType_20_v2.ElbowLeft, (int)KinectDrive.JointType_20_v2.ShoulderLeft, (int)KinectDrive.JointType_20_v2.HandLeft);
                    }

                    // Positive means external rotation; zero or negative means internal rotation
                    // as a magnitude. For example 35 gives external 35 and internal 0, and -20
                    // gives internal 20 and external 0.
                    if (rotationAngle > 0)
                    {
                        externalRotation = rotationAngle;
                        interanlRotation = 0;
                    }
                    else
                    {
                        interanlRotation = rotationAngle * -1;
                        externalRotation = 0;
                    }
                }
                // Runs even when measureType is not BODY, which republishes the previous values
                // and updates the maxima and minima with them.
                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }
        }

        /// <summary>
        /// Per-frame render path: computes rotation and elbow angle on the given view, optionally
        /// draws the elbow angle label in 3D, publishes the values, then clears updateInfo so the
        /// following UpdateInfo is skipped.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            double rotationAngle = 0;

            // check is derived from the values of the previous call, because the fields are
            // overwritten only after the draw call below. It is true when an active view has no
            // positive value for its side of the split.
            bool check = false;
            if (viewData1.Active)
            {
                if (!(interanlRotation > 0))
                {
                    check = true;
                }
            }
            if (viewData2.Active)
                {
                if (!(externalRotation > 0))
                {
                    check = true;
                }

            }
            
            if (side == Side.Right)
            {
                rotationAngle = sphereList.DrawCompareBonesOnPlane(2, -1, -2, (int)KinectDrive.JointType_20_v2.ElbowRight, (int)KinectDrive.JointType_20_v2.HandRight, angleX, angleY, resolution_w, resolution_h, kagami, true, check, SpheresList.TypeOfAngleDivision._180, false, false);
                elbowAngle = sphereList.CheckAngle_Spheres((int)KinectDrive.JointType_20_v2.ElbowRight, (int)KinectDrive.JointType_20_v2.ShoulderRight, (int)KinectDrive.JointType_20_v2.HandRight);
            }
            else if (side == Side.Left)
            {
                rotationAngle = sphereList.DrawCompareBonesOnPlane(2, -1, -2, (int)KinectDrive.JointType_20_v2.ElbowLeft, (int)KinectDrive.JointType_20_v2.HandLeft, angleX, angleY, resolution_w, resolution_h, kagami, false, check, SpheresList.TypeOfAngleDivision._180, false, false);
                elbowAngle = sphereList.CheckAngle_Spheres((int)KinectDrive.JointType_20_v2.ElbowLeft, (int)KinectDrive.JointType_20_v2.ShoulderLeft, (int)KinectDrive.JointType_20_v2.HandLeft);
            }

            // Same sign split as UpdateInfo: positive is external, anything else becomes an
            // internal magnitude.
            if (rotationAngle > 0)
            {
                externalRotation = rotationAngle;
                interanlRotation = 0;
            }
            else
            {
                interanlRotation = rotationAngle * -1;
                externalRotation = 0;
            }

            //ここで描画
            if (viewData3.Active)
            {
                // Arc_line receives the elbow, shoulder and hand positions and the elbow angle,
                // and returns the point where the label is anchored.
                OpenTK.Vector3 textPosition;

                if (side == Side.Right)
                {
                    textPosition = _3D_geometric.Arc_line(sphereList.GetPositionSphere((int)KinectDrive.JointType_20_v2.ElbowRight), sphereList.GetPositionSphere((int)KinectDrive.JointType_20_v2.ShoulderRight), sphereList.GetPositionSphere((int)KinectDrive.JointType_20_v2.HandRight), elbowAngle, 1, 30);
                }
                else
                {
                    textPosition = _3D_geometric.Arc_line(sphereList.GetPositionSphere((int)KinectDrive.JointType_20_v2.ElbowLeft), sphereList.GetPositionSphere((int)KinectDrive.JointType_20_v2.ShoulderLeft), sphereList.GetPositionSphere((int)KinectDrive.JointType_20_v2.HandLeft), elbowAngle, 1, 30);
                }
                // Push and Pop keep the translation and rotations local to the label, so later
                // drawing is not affected.
                GL.PushMatrix();
                GL.Translate(textPosition.X, textPosition.Y, textPosition.Z);

                // Rotating by 360 - (angle % 360) equals rotating by -angle. For example angleX 30
                // gives 330 about Y; angleY is then countered about X, in that order.
                float backDegree = 360 - (angleX % 360);
                GL.Rotate(backDegree, 0, 1, 0);

                backDegree = 360 - (angleY % 360);
                GL.Rotate(backDegree, 1, 0, 0);

                // N0 rounds to a whole number, so 87.6 becomes "88°".
                string testMassage = string.Format("{0:N0}", elbowAngle) + "°";
                _2DTextDisplay _2D_TextDisplay;

                // A new text display is built every frame, sized to the viewport, with an 85 by 30
                // text area, white, size 24.
                _2D_TextDisplay = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(85, 30), System.Drawing.Color.White, 24);

                _2D_TextDisplay.AddLine(testMassage, new System.Drawing.Point(0, 0), 0);
                // The label's horizontal offset flips sign with kagami: 0.2 when it is true, -0.2
                // when it is false.
                if (kagami)
                { _2D_TextDisplay.Draw3D(0.2, -0.2, 0, kagami, 1, 0.6); }
                else
                {
                    _2D_TextDisplay.Draw3D(-0.2, -0.2, 0, kagami, 1, 0.6);
                }

                GL.PopMatrix();
            }
            WriteInfo_Thread();
            // Tells UpdateInfo that this frame's values are already published.
            updateInfo = false;
        }

        /// <summary>
        /// No 2D overlay is drawn; this measurement renders only through Paint.
        /// </summary>
        public void _2D_Paint
                (System.Windows.Media.DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {

        }

        /// <summary>
        /// Starts a new thread for each call. The thread updates the shared maxima and minima from
        /// the current fields, then marshals the text updates to the UI thread.
        /// </summary>
        private void WriteInfo_Thread()
        {
            System.Threading.Thread workThread
                = new System.Threading.Thread(() =>
                {
                    // The first run after construction or reset copies the current values as the
                    // starting minima, so a leftover 0 does not stick as the minimum.
                    if (initial)
                    {
                        initial = false;
                        externalRotation_Initial = externalRotation;
                        interanlRotation_Initial = interanlRotation;
                        elbowAngle_Initial = elbowAngle;
                    }
           
                    // Example: external values 10, 40, 25 in turn leave the maximum at 40 and the
                    // minimum at 10.
                    if (externalRotation_Max < externalRotation)
                    {
                        externalRotation_Max = externalRotation;
                    }
                    if (interanlRotation_Max < interanlRotation)
                    {
                        interanlRotation_Max = interanlRotation;
                    }
                    if (elbowAngle_Max < elbowAngle)
                    {
                        elbowAngle_Max = elbowAngle;
                    }

                    if (externalRotation_Initial > externalRotation)
                    {
                        externalRotation_Initial = externalRotation;
                    }
                    if (interanlRotation_Initial > interanlRotation)
                    {
                        interanlRotation_Initial = interanlRotation;
                    }
                    if (elbowAngle_Initial > elbowAngle)
                    {
                        elbowAngle_Initial = elbowAngle;
                    }

                    // Invoke blocks the worker until the UI thread has written all nine text
                    // blocks.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                  delegate ()
                  {
                      // Current external, internal and elbow values are written on every update,
                      // including a zero external value during internal rotation.
                      if (externalRotation >= 0)
                              {
                                  txtData1_Now.Text = externalRotation.ToString("N0") + "°";
                              }
                              txtData2_Now.Text = interanlRotation.ToString("N0") + "°";
                              txtData3_Now.Text = elbowAngle.ToString("N0") + "°";

                              txtData1_Max.Text = externalRotation_Max.ToString("N0") + "°";
                              txtData2_Max.Text = interanlRotation_Max.ToString("N0") + "°";
                              txtData3_Max.Text = elbowAngle_Max.ToString("N0") + "°";

                              txtData1_Initial.Text = externalRotation_Initial.ToString("N0") + "°";
                              txtData2_Initial.Text = interanlRotation_Initial.ToString("N0") + "°";
                              txtData3_Initial.Text = elbowAngle_Initial.ToString("N0") + "°";
                          }));
                });
            workThread.Start();
        }
        
        /// <summary>
        /// Clears the MeasureHelper reference for this window's slot so the closed window is no
        /// longer referenced there, and clears the shared live comment.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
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

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Dragging is allowed only while IsMovable is true.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsMovable)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Builds three blocks (current, maximum, and minimum from the _Initial fields). Each has a
        /// localized header followed by a full-width colon, and each value sits on its own
        /// four-space-indented line. The text goes to the clipboard through Flush, then the main
        /// window is reactivated.
        /// </summary>
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            _2DTextDisplay_ClipBoardManage textManage = new _2DTextDisplay_ClipBoardManage();

            textManage.Add(Application.Current.TryFindResource("MeasureControl_Current").ToString() + "　：" + Environment.NewLine + 
                "    " + Application.Current.TryFindResource("MeasureControl_ShoulderJointExternalRotation").ToString() + externalRotation.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_ShoulderJointInternalRotation").ToString() + interanlRotation.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_ElbowAngle").ToString() + elbowAngle.ToString("N0") + "°");


            textManage.Add(Application.Current.TryFindResource("MeasureControl_Maximum").ToString() + "　：" + Environment.NewLine + 
                "    " + Application.Current.TryFindResource("MeasureControl_ShoulderJointExternalRotation").ToString() + externalRotation_Max.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_ShoulderJointInternalRotation").ToString() + interanlRotation_Max.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_ElbowAngle").ToString() + elbowAngle_Max.ToString("N0") + "°");

            textManage.Add(Application.Current.TryFindResource("MeasureControl_Minimum").ToString() + "　：" + Environment.NewLine + 
                "    " + Application.Current.TryFindResource("MeasureControl_ShoulderJointExternalRotation").ToString() + externalRotation_Initial.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_ShoulderJointInternalRotation").ToString() + interanlRotation_Initial.ToString("N0") + "°" + Environment.NewLine +
                "    " + Application.Current.TryFindResource("MeasureControl_ElbowAngle").ToString() + elbowAngle_Initial.ToString("N0") + "°");

            textManage.CopyToclipBoard = true;
            textManage.Flush();
            // Activate, then toggle Topmost on and off to raise the main window above others
            // without leaving it pinned on top, then return focus to it.
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
               {
                   MainWindow.myMainWindows.Activate();
                   MainWindow.myMainWindows.Topmost = true;
                   MainWindow.myMainWindows.Topmost = false;
                   MainWindow.myMainWindows.Focus();
               }));
        }

        /// <summary>
        /// Public entry for other code: runs the reset handler on this window's dispatcher with
        /// null arguments, since the handler writes to UI elements.
        /// </summary>
        public void Reset()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    btnReset_Click(null, null);
                }));
        }

        /// <summary>
        /// Zeroes the maxima, moves the current values into the minima, zeroes the current values
        /// and shows "ー" in every cell.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            externalRotation_Max = 0;
            interanlRotation_Max = 0;
            elbowAngle_Max = 0;

            // The order matters: minima take the current values before those are zeroed. The
            // initial flag then reseeds them from the next measurement.
            externalRotation_Initial = externalRotation;
            interanlRotation_Initial = interanlRotation;
            elbowAngle_Initial = elbowAngle;

            externalRotation = 0;
            interanlRotation = 0;
            elbowAngle = 0;

      

            initial = true;

            txtData1_Initial.Text = "ー";
            txtData1_Max.Text = "ー";
            txtData1_Now.Text = "ー";

            txtData2_Initial.Text = "ー";
            txtData2_Max.Text = "ー";
            txtData2_Now.Text = "ー";

            txtData3_Initial.Text = "ー";
            txtData3_Max.Text = "ー";
            txtData3_Now.Text = "ー";

            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
               delegate
               {
                   MainWindow.myMainWindows.Activate();
                   MainWindow.myMainWindows.Topmost = true;
                   MainWindow.myMainWindows.Topmost = false;
                   MainWindow.myMainWindows.Focus();
               }));

        }

        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            //--Kbファイル用-
            byte recordType = 3;
            // Recording folder path, taken from the playback slot's player control.
            string fileName = "";
            System.IO.FileStream filestream_BodyData = null;
            System.IO.FileStream filestream_DepthImageData = null;
            List<long> IndexSeekList_Body = new List<long>();
            List<long> IndexSeekList_DepthImage = new List<long>();
            //--------------
            CsvFileWriter writer = null;   //csvファイル生成用

            short m_ActiveBody = 0;

            string saveFile = "";
            //保存するファイル名をユーザーから聞く -->
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            //[ファイルの種類] ボックスに表示される選択肢を指定する
            sfd.Filter = "CSV File|*.csv";
            //タイトルを設定する
            sfd.Title = "Save a CSV File";

            // The save dialog opens in the document folder the first time, and in the last saved
            // location after that.
            if (MeasureHelper.beforeSelectedFolder == "")
            {
                sfd.InitialDirectory = HpgSettings.HpgDocFolder;
            }
            else
            {
                sfd.InitialDirectory = MeasureHelper.beforeSelectedFolder;
            }

            SpheresList markerSpheresList = null;
            long startFrame = 0;
            long endFrame = 0;

            // Only playback slots 1 and 2 export: they provide the frame range, recording folder
            // and active body. Any other slot returns before the dialog opens.
            if (typeScreen == 1)
            {
                startFrame = WorkSpace.workSpace_playerControl1.startFrame;
                endFrame = WorkSpace.workSpace_playerControl1.endFrame;


                fileName = WorkSpace.workSpace_playerControl1.FileName;

                m_ActiveBody = MainWindow.ActiveBody1;

                if (measureType == MeasureControlType.MARKER)
                {

                    markerSpheresList = OpenTK_Body.GetCopyOfMarkerSpheresList(1);
                }
            }
            else
           if (typeScreen == 2)
            {
                startFrame = WorkSpace.workSpace_playerControl2.startFrame;
                endFrame = WorkSpace.workSpace_playerControl2.endFrame;

                fileName = WorkSpace.workSpace_playerControl2.FileName;

                m_ActiveBody = MainWindow.ActiveBody2;
                if (measureType == MeasureControlType.MARKER)
                {

                    markerSpheresList = OpenTK_Body.GetCopyOfMarkerSpheresList(2);
                }
            }
            else
            {
                //ライブ測定のときは出力しない
                return;
            }


            // The default name joins patient code, window title and frame range. For example
            // frames 10 to 250 give a name ending "-10-250.csv".
            sfd.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + startFrame.ToString() + "-" + endFrame.ToString() + ".csv";
            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            if (sfd.FileName != "")
            {
                saveFile = sfd.FileName;

                //指定したパスを記録しておく（次回表示時のため）
                MeasureHelper.beforeSelectedFolder = saveFile;
            }

            // There is no catch: errors propagate to the caller after the finally block closes the
            // files and reactivates the main window.
            try
            {
                long fileTime = 0;
               long frameCount = 0;
                TimeSpan occurredTime = TimeSpan.Zero;
                Vector4 floorClipPlane = new Vector4();


                UInt16 bodyLength = 0;
                List<IReadOnlyDictionary<JointType, Joint>> bodyList = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> bodyStateLeftHandList = new List<HandState>();
                List<HandState> bodyStateRightHandList = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> bodyJointOrientationList = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                HpgHough _hpgHough = new HpgHough(MainWindow.MyKinectDrive);

                //解析用スフィアリスト
                SpheresList analysis_TargetSphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);


                // Takes exactly 21 characters after the last backslash (from index 0 when there is
                // none), so a shorter final path segment throws ArgumentOutOfRangeException.
                string fileName2 = fileName.Substring(fileName.LastIndexOf('\\') + 1, 21);

                string cFileBodyData = "";


                //csvファイル生成用
                writer = new CsvFileWriter(saveFile, new UTF8Encoding(true));
                // The header row is Frame, external rotation, internal rotation and elbow angle,
                // using localized resource strings.
                CsvRow row;
                //CSVタイトル
                row = new CsvRow();
                row.Add(Application.Current.TryFindResource("Frame").ToString());
                row.Add(Application.Current.TryFindResource("MeasureControl_ShoulderJointExternalRotation").ToString());
                row.Add(Application.Current.TryFindResource("MeasureControl_ShoulderJointInternalRotation").ToString());
                row.Add(Application.Current.TryFindResource("MeasureControl_ElbowAngle").ToString());
                writer.WriteRow(row);


                // These locals shadow the fields, so the export does not change the live values,
                // maxima or minima shown in the window.
                double externalRotation = 0;

                double interanlRotation = 0;

                double elbowAngle = 0;

                // The body file sits inside the recording folder, named from the 21-character
                // segment. Opening it fills IndexSeekList_Body with one file offset per frame and
                // sets recordType.
                cFileBodyData = System.IO.Path.Combine(fileName, "Kinect-Body-" + fileName2 + ".kb");
                long bodyDataIndex = BodyFile.PlayFileGeneric_Open(cFileBodyData, ref filestream_BodyData, ref IndexSeekList_Body, ref recordType);

                // The frame range is inclusive. Each frame in range is located by its stored
                // offset and read into the body, hand state and orientation lists before a row is
                // built.
                for (long currentFrame = startFrame; currentFrame <= endFrame; currentFrame++)
                {
                    //csvファイル用
                    if (currentFrame >= IndexSeekList_Body.Count || currentFrame < 0)
                    {
                        // Frames outside the index (negative, or at or past its count) get no row.
                        // For example range 0 to 120 over 100 indexed frames writes rows 0 to 99.
                        continue;
                    }

                    //-----------------------
                    //「骨格」データ取得 -->
                    //----データの位置にシーク----
                    filestream_BodyData.Seek(IndexSeekList_Body[(int)currentFrame], System.IO.SeekOrigin.Begin);
                     //----データ取得----

                          BodyFile.PlayFileGeneric_GetFrame(recordType, filestream_BodyData,ref fileTime, ref frameCount,ref occurredTime,
                        ref floorClipPlane,ref bodyLength, bodyList,bodyStateLeftHandList,bodyStateRightHandList,bodyJointOrientationList);
                    //「骨格」データ取得 <--
                    //-----------------------

                    //-----------------------
                    //-----CSVファイル用-----
                    //------------------------
                    if (measureType == MeasureControlType.BODY)
                    {
                        CsvRow rowdata = new CsvRow();
                        rowdata.Add(currentFrame.ToString());

                        // A frame with no bodies gets placeholder cells instead of angles.
                        if (bodyList.Count >= 1)
                        {
                            try
                            {
                                // The tracked body is chosen per frame from the bodies in that
                                // frame, so it can differ from the active body taken before the
                                // loop.
                                m_ActiveBody = KinectDrive.CalculateBodyID(typeScreen, bodyList);

                                MeasureHelper.Charge_NewJointsValues(ref analysis_TargetSphereList, floorClipPlane, bodyList, bodyStateLeftHandList, bodyStateRightHandList, m_ActiveBody);

                                double tmpAngle = 0;
                                if (side == Side.Right)
                                {
                                    // Uses a fixed view (zero angles, 1280 by 720, kagami true)
                                    // and check false, so the exported values do not depend on the
                                    // current on-screen view.
                                    tmpAngle = analysis_TargetSphereList.DrawCompareBonesOnPlane(2, -1, -2, (int)KinectDrive.JointType_20_v2.ElbowRight, (int)KinectDrive.JointType_20_v2.HandRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._180, false, false);
                                    elbowAngle = analysis_TargetSphereList.CheckAngle_Spheres((int)KinectDrive.JointType_20_v2.ElbowRight, (int)KinectDrive.JointType_20_v2.ShoulderRight, (int)KinectDrive.JointType_20_v2.HandRight);
                                }
                                else if (side == Side.Left)
                                {
                                    tmpAngle = analysis_TargetSphereList.DrawCompareBonesOnPlane(2, -1, -2, (int)KinectDrive.JointType_20_v2.ElbowLeft, (int)KinectDrive.JointType_20_v2.HandLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._180, false, false);
                                    elbowAngle = analysis_TargetSphereList.CheckAngle_Spheres((int)KinectDrive.JointType_20_v2.ElbowLeft, (int)KinectDrive.JointType_20_v2.ShoulderLeft, (int)KinectDrive.JointType_20_v2.HandLeft);
                                }

                                // Unlike the live path, zero counts as external here; both paths
                                // still yield 0 for both rotations at zero.
                                if (tmpAngle >= 0)
                                {
                                    externalRotation = tmpAngle;
                                    interanlRotation = 0;
                                }
                                else
                                {
                                    interanlRotation = -tmpAngle;
                                    externalRotation = 0;
                                }

                                // The export uses two decimals (N2), where the window shows whole
                                // numbers (N0).
                                rowdata.Add(externalRotation.ToString("N2"));
                                rowdata.Add(interanlRotation.ToString("N2"));
                                rowdata.Add(elbowAngle.ToString("N2"));
                            }
                            catch
                            {
                                // A failure in one frame writes placeholders for that row and the
                                // export continues.
                                rowdata.Add("ー");
                                rowdata.Add("ー");
                                rowdata.Add("ー");
                            }

                        }
                        else
                        {
                            rowdata.Add("ー");
                            rowdata.Add("ー");
                            rowdata.Add("ー");
                        }
                        if (rowdata.Count > 0)
                        {
                            writer.WriteRow(rowdata);
                        }
                    }
                    else
                    {
                        // For measurement types other than BODY, only the frame number is written.
                        CsvRow rowdata = new CsvRow();
                        rowdata.Add(currentFrame.ToString());

                        if (rowdata.Count > 0)
                        {
                            writer.WriteRow(rowdata);
                        }
                    }




                }
            }
            finally
            {
                // The writer and body stream are released even when an error occurs partway
                // through the export.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
                if (filestream_BodyData != null)
                {
                    filestream_BodyData.Close();
                }
                if (filestream_DepthImageData != null)
                {
                    filestream_DepthImageData.Close();
                }

                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));
            }
        }




        /// <summary>
        /// Writes "&lt;title&gt;_score.csv" into path: a localized header, then the maximum
        /// external and internal rotation for the window's side, each with "-" in the raw column.
        /// Failures are logged and the writer is closed without rethrowing.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter writer = null;
            try
            {

                // path is joined with a backslash, so it should not already end in one.
                writer = new CsvFileWriter(path + "\\" + title + "_score.csv");
                CsvRow row;
                //CSVタイトル
                row = new CsvRow();
                row.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                row.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                row.Add(Application.Current.TryFindResource("EvaluationFile_ScorePoint").ToString());
                writer.WriteRow(row);

                if (side == Side.Left)
                {
                    // A row is omitted when the window title equals the resource string named for
                    // that same side's rotation, so at most two rows follow the header.
                    if (title != Application.Current.TryFindResource("MeasureControl_LeftShoulderJointExternalRotation").ToString())
                    {
                        row = new CsvRow();
                        row.Add(Application.Current.TryFindResource("MeasureControl_ShoulderJointExternalRotation").ToString() + " " + Application.Current.TryFindResource("MeasureControl_LeftSide").ToString());
                        row.Add("-");
                        row.Add(externalRotation_Max.ToString("N0"));
                        writer.WriteRow(row);
                    }
                    if (title != Application.Current.TryFindResource("MeasureControl_LeftShoulderJointInternalRotation").ToString())
                    {
                        row = new CsvRow();
                        row.Add(Application.Current.TryFindResource("MeasureControl_ShoulderJointInternalRotation").ToString() + " " + Application.Current.TryFindResource("MeasureControl_LeftSide").ToString());
                        row.Add("-");
                        row.Add(interanlRotation_Max.ToString("N0"));
                        writer.WriteRow(row);
                    }
                }
                if (side == Side.Right)
                {
                    if (title != Application.Current.TryFindResource("MeasureControl_RightShoulderJointExternalRotation").ToString())
                    {
                        row = new CsvRow();
                        row.Add(Application.Current.TryFindResource("MeasureControl_ShoulderJointExternalRotation").ToString() + " " + Application.Current.TryFindResource("MeasureControl_RightSide").ToString());
                        row.Add("-");
                        row.Add(externalRotation_Max.ToString("N0"));
                        writer.WriteRow(row);
                    }
                    if (title != Application.Current.TryFindResource("MeasureControl_RightShoulderJointInternalRotation").ToString())
                    {
                        row = new CsvRow();
                        row.Add(Application.Current.TryFindResource("MeasureControl_ShoulderJointInternalRotation").ToString() + " " + Application.Current.TryFindResource("MeasureControl_RightSide").ToString());
                        row.Add("-");
                        row.Add(interanlRotation_Max.ToString("N0"));
                        writer.WriteRow(row);
                    }
                }
                // On success the writer is closed here; the catch block closes it on failure.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged at Debug level and not rethrown, so callers get no failure
                // signal.
                LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Reactivates the main window once this window has loaded, so focus returns to it.
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Any mouse release on this window hands focus back to the main window.
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));

        }

        /// <summary>
        /// Stops the automatic-stop timer if one is set and drops it; later calls find null and do
        /// nothing.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;

            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // Minimizing is delegated to MeasureHelper, using this window's screen slot.
            MeasureHelper.Window_Minimize(typeScreen);
        }
    }
}

#pragma warning restore 1591
