/*
 * Shows and exports shoulder and upper-arm angles for a lateral arm raise, using skeleton sphere
 * lists. The renderer calls Paint to draw angle labels and guide lines and to store five current
 * values. UpdateInfo computes the same values without drawing, and the updateInfo flag makes it
 * skip a frame Paint has just handled. WriteInfo_Thread folds each computed set into min/max and
 * writes the window text, while a one-second timer averages height samples. In playback modes,
 * reset runs GetJointValues over the recorded body and depth files and RecordMaxScore writes
 * posture metrics; btnCSV_Click exports per-frame angles.
 */
using DRABEVEL.CourseResult;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// 所作美RangeOfMotion_側方挙上.xaml の相互作用ロジック
    /// </summary>
    public partial class 所作美RangeOfMotion_側方挙上 : Window, MeasureControl
    {
        /// <summary>
        /// Read only by btnCSV_Click. MARKER makes it take a copy of the player's marker sphere
        /// list, and only SKELTON makes the per-frame loop write CSV rows. Other code reads it
        /// through MeasureType.
        /// </summary>
        private MeasureControlType measureType;
        /// <summary>
        /// Screen mode chosen by the caller: 0 is the live view, 1 and 2 are players 1 and 2. It
        /// picks the title prefix, the MeasureHelper slot Window_Closed clears, the player whose
        /// file CSV export and reset read, and whether auto-stop can run. It is also passed to the
        /// height and body-ID helpers.
        /// </summary>
        private byte typeScreen;
        public MeasureControlType MeasureType { get { return measureType; } }
        /// <summary>
        /// Measurement title as given to the constructor. It is appended to the window title and
        /// also names the score file, so a title of X makes RecordMaxScore write X_score.csv inside
        /// the recording folder.
        /// </summary>
        private string title;

        /// <summary>
        /// When true, a left-button press on the window starts a drag that moves it; when false the
        /// press is ignored.
        /// </summary>
        public bool IsMovable { get; set; }

        /// <summary>
        /// Current text of txtTitle. btnCSV_Click also puts it inside the default CSV file name it
        /// offers.
        /// </summary>
        private string windowsTitle;

        /// <summary>
        /// The setter stores the value on the calling thread, then applies it to txtTitle through a
        /// blocking Invoke on that control's dispatcher. Code on a worker thread can therefore set
        /// the title, but it waits until the UI thread has run the update.
        /// </summary>
        public string WindowsTitle
        {
            get { return windowsTitle; }
            set
            {
                windowsTitle = value;
                txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal,new Action(()=> { txtTitle.Text = windowsTitle; }));
            }
        }

        /// <summary>
        /// Static, so every window of this class shares it. It holds the last-pose frame found by
        /// the latest RecordMaxScore run. It is -1 before any run, or when no frame in the range
        /// had all nine checked joints tracked.
        /// </summary>
        public static long BestFrame => bestFrame;
        private static long bestFrame = -1;

        /// <summary>
        /// Static like BestFrame. It holds the frame GetJointValues found by scanning backward for
        /// eight tracked joints with no head requirement, or -1 when no frame qualified.
        /// </summary>
        public static long BestFrame2 => bestFrame2;
        private static long bestFrame2 = -1;

        /// <summary>
        /// Builds the window for one screen mode and starts the height timer at once, so averaging
        /// runs from the start, before any skeleton frame arrives.
        /// </summary>
        public 所作美RangeOfMotion_側方挙上(string title,byte typeScreen)
        {
            InitializeComponent();

            this.title = title;
            this.typeScreen = typeScreen;

            // Title prefix is LIVE for mode 0 and the loaded file name of the matching player for
            // modes 1 and 2. Any other mode leaves the title from the XAML unchanged.
            switch (typeScreen)
            {
                case 0:
                    txtTitle.Text = "LIVE " + title;
                    // CSV export needs a recorded range, so the button is disabled in the live
                    // view. btnCSV_Click also returns early for this mode, before showing the
                    // dialog.
                    btnCSV.IsEnabled = false;
                    // While a course is running, the live window cannot be closed from its own
                    // close button.
                    if (CourseExecuteHelper.courseExecuteActive)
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
            // The setter was bypassed above, so windowsTitle is copied from the text here. The
            // property and the default CSV name then match what is shown.
            windowsTitle = txtTitle.Text;

            // Paint checks viewData1 to viewData4 Active to decide which angle labels and
            // sagittal-plane drawings to make, and all start enabled. The fifth panel is marked
            // active but hidden.
            viewData1.Active = true;
            viewData2.Active = true;
            viewData3.Active = true;
            viewData4.Active = true;
            viewData5.Active = true;

            viewData5.Visibility = System.Windows.Visibility.Hidden;

            // This order fixes the indices used everywhere else. Index 0 is the right shoulder
            // angle and 1 the left, both from CheckAngle_Spheres. Index 2 is the right
            // sagittal-plane angle and 3 the left. Index 4 is the body height in cm. Adding or
            // reordering entries breaks every listDataInfo[n] access, the CSV header and the
            // clipboard text.
            listDataInfo.Add(new DataInfo("右肩"));
            listDataInfo.Add(new DataInfo("左肩"));
            listDataInfo.Add(new DataInfo("右前後"));
            listDataInfo.Add(new DataInfo("左前後"));
            // The height label comes from an application resource. TryFindResource returns null
            // for an unknown key and ToString on null throws, so the key must exist or the window
            // cannot be built.
            listDataInfo.Add(new DataInfo(Application.Current.TryFindResource("MeasureControl_BodyHeight").ToString()));


            // The timer ticks once per second on the dispatcher of the thread that built the
            // window. Each tick turns the samples gathered since the previous tick into one
            // displayed height.
            dt_calculateAverage.Interval = new TimeSpan(0,0,1);
            dt_calculateAverage.Tick += Dt_calculateAverage_Tick;
            dt_calculateAverage.Start();
        }

        /// <summary>
        /// Per-second height averaging timer, created with the default constructor and started in
        /// the constructor.
        /// </summary>
        DispatcherTimer dt_calculateAverage = new DispatcherTimer();

        /// <summary>
        /// Averages the pending height samples and empties the list. Samples are whole centimetres,
        /// so 170, 171 and 172 give 513 / 3 + 1.0 = 172. If no sample arrived since the last tick,
        /// the average becomes -1, which WriteInfo_Thread shows as a dash.
        /// </summary>
        private void Dt_calculateAverage_Tick(object sender, EventArgs e)
        {
            if (height_AverageFilter_list.Count > 0)
            {
                double tt = 0;


                // If enumerating the list throws, for example because a sample was added while the
                // list was being read, the sum falls back to 0. The stored average then becomes 0
                // / count + 1.0 = 1.0 for this tick.
                try
                {
                    foreach (double t in height_AverageFilter_list)
                    {
                        tt += t;

                    }


                }
                catch
                {
                    tt = 0;
                }


                // The 1.0 offset is added to every non-empty average.
                height_AverageFilter = (tt / height_AverageFilter_list.Count) + 1.0;
                // Clearing starts a fresh one-second window, so samples never carry over into the
                // next average.
                height_AverageFilter_list.Clear();

            }
            else
            {
                // -1 marks no usable height. It fails the non-negative checks in WriteInfo_Thread,
                // so the text shows a dash and min/max are left alone.
                height_AverageFilter = -1;
            }


        }



        /// <summary>
        /// The five live measurements, shared by the drawing, window text, clipboard text, CSV
        /// header and reset code. Its length never changes after the constructor fills it.
        /// </summary>
        private List<DataInfo> listDataInfo = new List<DataInfo>();
        /// <summary>
        /// Set back to true by btnReset_Click and cleared by the first WriteInfo_Thread run after
        /// that.
        /// </summary>
        private bool initial = true;


        /// <summary>
        /// Lets a caller force the next UpdateInfo to recompute, even if Paint has just run and
        /// cleared the flag.
        /// </summary>
        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }


        /// <summary>
        /// Paint clears this after computing and drawing. The next UpdateInfo then skips its own
        /// computation and sets the flag again. A second UpdateInfo with no Paint in between
        /// computes normally.
        /// </summary>
        private bool updateInfo = true;

        /// <summary>
        /// Latch for live auto-stop, true once the stop timer has been armed. It goes back to false
        /// only when the pose is dropped before the timer fires. After a stop has fired, or after
        /// CancelAutoStopTime, this window does not arm the timer again.
        /// </summary>
        bool AutoStop = false;

        /// <summary>
        /// The pending two-second stop timer, or null when none is armed. It is created on the main
        /// window's dispatcher and set to null by its own tick, by the cancellation branch, by
        /// CancelAutoStopTime and on unload.
        /// </summary>
        DispatcherTimer automaticStop_Timer;

        /// <summary>
        /// One-shot handler. It stops and drops the timer first, so it never runs twice. Then, only
        /// if view 2 is still recording, it sets StopRecord_CaseFlag and presses the record button
        /// of the second record control, which ends the recording.
        /// </summary>
        private void AutomaticStop_Timer_Tick(object sender, EventArgs e)
        {
            automaticStop_Timer.Stop();
            automaticStop_Timer = null;

            if (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
            {

                //まとめて計測終了
                WorkSpace.StopRecord_CaseFlag = true;
                WorkSpace.workSpace_RecordControl2.btRecPress();
            }

        }



        /// <summary>
        /// Computes the five values for one skeleton frame without drawing. The frame is ignored
        /// unless both shoulders, elbows and wrists, the spine-shoulder and the neck all report
        /// Tracking; Paint also needs the head. That early return skips the auto-stop check as
        /// well, while a skipped computation because of the flag still reaches it.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            if (updateInfo)
            {
                if (sphereList.GetJointTrakingState((int)JointType.ShoulderLeft) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.ShoulderRight) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.ElbowLeft) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.ElbowRight) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.WristLeft) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.WristRight) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.SpineShoulder) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.Neck) != SpheresList.Sphere.JointTrackingState.Tracking
)

                {
                    return;
                }
                // Fillers for the view-angle, resolution and mirror slots of
                // DrawCompareBonesOnPlane. Paint passes angleX, angleY, the resolution and kagami
                // in those slots; here they are zero or true.
                float height1 = 0;
                float height2 = 0;
                int hEquation1Count = 0;
                int hEquation2Count = 0;
                bool if_Plate = true;


                // A negative height means no height could be measured from this frame.
                float height = MeasureBody.BodyHeight_WithPrecission(sphereList, typeScreen); //身長



                if (height < 0)
                {
                    // Shows a dash and drops the pending samples, so the next per-second average
                    // is built only from frames after the gap.
                    listDataInfo[4].Now = -1;
                    height_AverageFilter_list.Clear();
                }
                else
                {
                    // Height is multiplied by 100 and truncated toward zero, e.g. 1.7284 becomes
                    // 172. This matches the cm unit the text shows.
                    height_AverageFilter_list.Add((double)(int)(height * 100));
                    // The value shown is the latest per-second average, not this frame's height.
                    // It can lag by up to one second and reads -1 until the first tick that had
                    // samples.
                    listDataInfo[4].Now = (height_AverageFilter);
                }                
                // Right shoulder angle from the right shoulder, right elbow and spine-shoulder
                // spheres. The next line does the same with the left joints.
                listDataInfo[0].Now = sphereList.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderRight, (int)Microsoft.Kinect.JointType.ElbowRight, (int)Microsoft.Kinect.JointType.SpineShoulder);
                listDataInfo[1].Now = sphereList.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, (int)Microsoft.Kinect.JointType.SpineShoulder);
                // The same call Paint makes, but with the draw argument false, so only the
                // returned angle is used. The twelfth argument is true for the right side and
                // false for the left.
                listDataInfo[2].Now = sphereList.DrawCompareBonesOnPlane((int)SpheresList.Plane.Sagittal, -2, -2, (int)Microsoft.Kinect.JointType.ShoulderRight, (int)Microsoft.Kinect.JointType.ElbowRight, height1, height2, hEquation1Count, hEquation2Count, if_Plate, true, false, SpheresList.TypeOfAngleDivision._270, true, false);
                listDataInfo[3].Now = sphereList.DrawCompareBonesOnPlane((int)SpheresList.Plane.Sagittal, -2, -2, (int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, height1, height2, hEquation1Count, hEquation2Count, if_Plate, false, false, SpheresList.TypeOfAngleDivision._270, true, false);



                // Min/max and text updates run on a new thread, so this method returns without
                // waiting for the window.
                WriteInfo_Thread();
            }
            else
            {
                // Paint already computed and drew this frame's values, so only the flag is set
                // again.
                updateInfo = true;
            }



            //自動終了
            if (typeScreen == 0)
            {
                if (CourseExecuteHelper.courseExecuteActive == true && WorkSpace.state_view2 == WorkSpace.State.RECORDING)
                {
                    if (所作美RangeOfMotion.所作美RangeOfMotion自動終了設定.側方挙上自動終了)
                    {

                        if (AutoStop == false)
                        {
                            //両手首が頭より上にある
                            if (sphereList.GetPositionSphere((int)Microsoft.Kinect.JointType.Head).Y <= sphereList.GetPositionSphere((int)Microsoft.Kinect.JointType.WristLeft).Y)
                            {
                                if (sphereList.GetPositionSphere((int)Microsoft.Kinect.JointType.Head).Y <= sphereList.GetPositionSphere((int)Microsoft.Kinect.JointType.WristRight).Y)
                                {
                                    // The latch is set before the timer is built, so later frames
                                    // in the same pose do not arm a second timer.
                                    AutoStop = true;
                                    // The timer is built inside the main window's dispatcher, so
                                    // its Tick runs on that thread. Invoke blocks this call until
                                    // the lambda has run.
                                    MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                    {
                                        // Extra guard so a timer still pending is never replaced.
                                        if (automaticStop_Timer == null)
                                        {
                                            automaticStop_Timer = new DispatcherTimer(DispatcherPriority.Normal);
                                            // The recording stops only if the pose lasts two
                                            // seconds. Until then the cancellation branch below
                                            // can still stop the timer.
                                            automaticStop_Timer.Interval = TimeSpan.FromMilliseconds(2000); //2秒後
                                            automaticStop_Timer.Tick += AutomaticStop_Timer_Tick;
                                            automaticStop_Timer.Start();
                                        }

                                    }));

                                }
                            }
                        }
                        else
                        {
                            // While a timer is pending, either wrist dropping below head height
                            // stops it and clears the latch. Raising both wrists again then starts
                            // a fresh two-second wait.
                            if (automaticStop_Timer != null)
                            {
                                //手首が頭より下がったら自動終了を取り消す
                                if (!(sphereList.GetPositionSphere((int)Microsoft.Kinect.JointType.Head).Y <= sphereList.GetPositionSphere((int)Microsoft.Kinect.JointType.WristLeft).Y) ||
                                    !(sphereList.GetPositionSphere((int)Microsoft.Kinect.JointType.Head).Y <= sphereList.GetPositionSphere((int)Microsoft.Kinect.JointType.WristRight).Y))
                                {
                                    automaticStop_Timer.Stop();
                                    automaticStop_Timer = null;
                                    AutoStop = false;
                                }

                            }


                        }

                    }


                }

            }







        }

        /// <summary>
        /// Draws nothing; this measurement has no 2D overlay.
        /// </summary>
        public void _2D_Paint(DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {

        }
        /// <summary>
        /// Draws the overlays for one frame with OpenGL and recomputes all five values, so it must
        /// run on the thread where the GL context is current. It needs nine tracked joints, the
        /// head included. A frame missing any of them draws nothing and leaves updateInfo as it
        /// was.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            if (sphereList.GetJointTrakingState((int)JointType.ShoulderLeft) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.ShoulderRight) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.ElbowLeft) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.ElbowRight) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.WristLeft) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.WristRight) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.SpineShoulder) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.Neck) != SpheresList.Sphere.JointTrackingState.Tracking ||
                    sphereList.GetJointTrakingState((int)JointType.Head) != SpheresList.Sphere.JointTrackingState.Tracking
              )
            {
                return;
            }
            // The right shoulder angle is recomputed here so the label drawn this frame matches
            // the stored value.
            listDataInfo[0].Now = sphereList.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderRight, (int)Microsoft.Kinect.JointType.ElbowRight, (int)Microsoft.Kinect.JointType.SpineShoulder);
            if (viewData1.Active)
            {
                // Arc_line gives the point where this angle's label is placed. It is derived from
                // the shoulder, elbow and spine-shoulder positions and the angle itself.
                Vector3 pos1 = _3D_geometric.Arc_line(sphereList.GetPositionSphere((int)Microsoft.Kinect.JointType.ShoulderRight), sphereList.GetPositionSphere((int)Microsoft.Kinect.JointType.ElbowRight), sphereList.GetPositionSphere((int)Microsoft.Kinect.JointType.SpineShoulder), listDataInfo[0].Now, 1f, 30);

                // The push/pop pair keeps this label's translation and rotations from affecting
                // drawing that follows.
                GL.PushMatrix();
                GL.Translate(pos1.X, pos1.Y, pos1.Z);
                // Counter-rotates about Y by the horizontal view angle, so the label is not turned
                // with the scene. angleX = 30 gives 330, and 390 also gives 330 because of the
                // modulo.
                float rotateY1 = (360f - (angleX % 360f));
                GL.Rotate(rotateY1, 0f, 1f, 0f);

                // The same for the vertical view angle, applied about X after the Y rotation.
                float rotateX1 = 360f - (angleY % 360f);
                GL.Rotate(rotateX1, 1f, 0f, 0f);



                _2DTextDisplay _2DTextRadius1;

                // N0 rounds to a whole number, e.g. 87.6 is shown as 88°.
                string _Radius1 = String.Format("{0:N0}", listDataInfo[0].Now) + "°";
                // A new text object is built on every frame for the current resolution, with an 85
                // by 30 box.
                _2DTextRadius1 = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(85, 30), System.Drawing.Color.White, 24,null);
                _2DTextRadius1.AddLine(_Radius1, new System.Drawing.PointF(0, 0), 0);
                // In mirror mode the label is offset to +0.2 on X instead of -0.2 and drawn with
                // the mirror flag set.
                if (kagami)
                {
                    _2DTextRadius1.Draw3D(0.2, -0.2, 0, true, 1, 0.6);
                }
                else
                {
                    _2DTextRadius1.Draw3D(-0.2, -0.2, 0, false, 1, 0.6);
                }

                GL.PopMatrix();
            }

            // Left shoulder angle and label, the same as the right side except for the joints and
            // the viewData2 switch.
            listDataInfo[1].Now = sphereList.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, (int)Microsoft.Kinect.JointType.SpineShoulder);
            if (viewData2.Active)
            {
                Vector3 pos2 = _3D_geometric.Arc_line(sphereList.GetPositionSphere((int)Microsoft.Kinect.JointType.ShoulderLeft), sphereList.GetPositionSphere((int)Microsoft.Kinect.JointType.ElbowLeft), sphereList.GetPositionSphere((int)Microsoft.Kinect.JointType.SpineShoulder), listDataInfo[1].Now, 1f, 30);

                GL.PushMatrix();
                GL.Translate(pos2.X, pos2.Y, pos2.Z);
                float rotateY1 = (360f - (angleX % 360f));
                GL.Rotate(rotateY1, 0f, 1f, 0f);

                float rotateX1 = 360f - (angleY % 360f);
                GL.Rotate(rotateX1, 1f, 0f, 0f);



                _2DTextDisplay _2DTextRadius1;

                string _Radius1 = String.Format("{0:N0}", listDataInfo[1].Now) + "°";
                _2DTextRadius1 = new _2DTextDisplay(new System.Drawing.Size(resolution_w, resolution_h), new System.Drawing.Size(85, 30), System.Drawing.Color.White, 24,null);
                _2DTextRadius1.AddLine(_Radius1, new System.Drawing.PointF(0, 0), 0);
                if (kagami)
                {
                    _2DTextRadius1.Draw3D(0.2, -0.2, 0, true, 1, 0.6);
                }
                else
                {
                    _2DTextRadius1.Draw3D(-0.2, -0.2, 0, false, 1, 0.6);
                }

                GL.PopMatrix();
            }

            // Height handling repeats UpdateInfo's, so the average keeps receiving samples
            // whichever of the two methods handles the frame.
            float height = MeasureBody.BodyHeight_WithPrecission(sphereList, typeScreen); //身長                                                                                       

            if (height < 0)
            {
                listDataInfo[4].Now = -1;
                height_AverageFilter_list.Clear();
            }
            else
            {
                height_AverageFilter_list.Add((double)(int)(height * 100));
                listDataInfo[4].Now = (height_AverageFilter);
            }

            // With viewData3 or viewData4 Active these calls also draw the sagittal-plane
            // comparison, using the real view angles, resolution and mirror flag. The angles they
            // return become values 2 and 3.
            listDataInfo[2].Now = sphereList.DrawCompareBonesOnPlane((int)SpheresList.Plane.Sagittal, -2, -2, (int)Microsoft.Kinect.JointType.ShoulderRight, (int)Microsoft.Kinect.JointType.ElbowRight, angleX, angleY, resolution_w, resolution_h, kagami, true, viewData3.Active, SpheresList.TypeOfAngleDivision._270, true, false);
            listDataInfo[3].Now = sphereList.DrawCompareBonesOnPlane((int)SpheresList.Plane.Sagittal, -2, -2, (int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, angleX, angleY, resolution_w, resolution_h, kagami, false, viewData4.Active, SpheresList.TypeOfAngleDivision._270, true, false);

            // 左肩から右肩へ水平線を引く
            Vector3 a3 = sphereList.GetPositionSphere((int)JointType.ShoulderLeft);
            Vector3 a3h = sphereList.GetPositionSphere((int)JointType.ShoulderRight);
            a3h.Y = a3.Y;
            _3D_geometric.Line(System.Drawing.Color.Orange, a3.X, a3.Y, a3.Z, a3h.X, a3h.Y, a3h.Z, 0xff, 10);

            // 左肩から左手の高さまで垂直線を引く
            Vector3 a4 = sphereList.GetPositionSphere((int)JointType.ShoulderLeft);
            Vector3 a4h = sphereList.GetPositionSphere((int)JointType.HandLeft);
            a4h.X = a4.X;
            a4h.Z = a4.Z;
            _3D_geometric.Line(System.Drawing.Color.Orange, a4.X, a4.Y, a4.Z, a4h.X, a4h.Y, a4h.Z, 0xff, 10);

            // 右肩から右手の高さまで垂直線を引く
            Vector3 a1 = sphereList.GetPositionSphere((int)JointType.ShoulderRight);
            Vector3 a1h = sphereList.GetPositionSphere((int)JointType.HandRight);
            a1h.X = a1.X;
            a1h.Z = a1.Z;
            _3D_geometric.Line(System.Drawing.Color.Orange, a1.X, a1.Y, a1.Z, a1h.X, a1h.Y, a1h.Z, 0xff, 10);

            // 脊髄底から脊髄(肩)の高さまで垂直線を引く
            Vector3 a2 = sphereList.GetPositionSphere((int)JointType.SpineBase);
            Vector3 a2h = sphereList.GetPositionSphere((int)JointType.SpineShoulder);
            a2h.X = a2.X;
            a2h.Z = a2.Z;
            _3D_geometric.Line(System.Drawing.Color.Orange, a2.X, a2.Y, a2.Z, a2h.X, a2h.Y, a2h.Z, 0xff, 10);


            // The flag is cleared after writing, so the next UpdateInfo skips its duplicate
            // computation.
            WriteInfo_Thread();
            updateInfo = false;
        }

        /// <summary>
        /// Starts a new thread on each call. The thread widens each entry's min/max with its
        /// current value, then blocks on the window's dispatcher while it writes the five texts.
        /// </summary>
        private void WriteInfo_Thread()
        {
            Thread thread = new Thread(new ThreadStart(
                () =>
                {
                    if (initial)
                    {
                        initial = false;
                    }

                    listDataInfo.ForEach(d =>
                    {
                        // Negative values, such as the -1 height, never enter min/max. After reset
                        // Min is 1000 and Max is 0, so the first non-negative value below 1000
                        // sets Min and any positive value sets Max.
                        if (d.Now >= 0)
                        {
                            if (d.Now < d.Min)
                            {
                                d.Min = d.Now;
                            }
                            if (d.Now > d.Max)
                            {
                                d.Max = d.Now;
                            }
                        }
                    });


                    // The text controls belong to the UI thread, so they are written through
                    // Dispatcher.Invoke.
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        #region
                        // Values 0, 1 and 4 show a dash when negative. Values 2 and 3 are always
                        // printed as numbers, negative ones included.
                        if (listDataInfo[0].Now >= 0)
                            txtData1_Now.Text = listDataInfo[0].Now.ToString("N0") + "°";
                        else
                            txtData1_Now.Text = "ー";

                        if (listDataInfo[1].Now >= 0)
                            txtData2_Now.Text = listDataInfo[1].Now.ToString("N0") + "°";
                        else
                            txtData2_Now.Text = "ー";

                        txtData3_Now.Text = listDataInfo[2].Now.ToString("N0") + "°";

                        txtData4_Now.Text = listDataInfo[3].Now.ToString("N0") + "°";

                        // Height is printed with no decimals and the cm unit.
                        if (listDataInfo[4].Now >= 0)
                            txtData5_Now.Text = listDataInfo[4].Now.ToString("N0") + "cm";
                        else
                            txtData5_Now.Text = "ー";
                        #endregion
                    }));
                }));
            thread.Start();
        }

        /// <summary>
        /// Clears the MeasureHelper slot for this screen mode, so the helper no longer holds the
        /// closed window. The live comment is cleared in every mode.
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
                default:
                    break;
            }
            WorkSpace.liveComment = "";
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// DragMove moves the window with the mouse, but only while IsMovable is set.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsMovable)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Builds one block of text with all five current values, angles with a degree sign and
        /// height in cm. It copies the text to the clipboard, then gives focus back to the main
        /// window.
        /// </summary>
        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            #region クリップボードへコピー
            _2DTextDisplay_ClipBoardManage _2DTextDisplay_ClipBoardManage1 = new _2DTextDisplay_ClipBoardManage();
            _2DTextDisplay_ClipBoardManage1.Add(Application.Current.TryFindResource("MeasureControl_Current").ToString() + "　：" + Environment.NewLine
                + "    " + listDataInfo[0].Name + " "
                + listDataInfo[0].Now.ToString("N0") + "°"
                + "    " + listDataInfo[1].Name + " "
                + listDataInfo[1].Now.ToString("N0") + "°"
                + "    " + listDataInfo[2].Name + " "
                + listDataInfo[2].Now.ToString("N0") + "°"
                + "    " + listDataInfo[3].Name + " "
                + listDataInfo[3].Now.ToString("N0") + "°"
                + "    " + listDataInfo[4].Name + " "
                + listDataInfo[4].Now.ToString("N0") + "cm"
                );
            // The text reaches the clipboard when Flush runs with CopyToclipBoard set.
            _2DTextDisplay_ClipBoardManage1.CopyToclipBoard = true;
            _2DTextDisplay_ClipBoardManage1.Flush();

            #endregion

            // Activating the main window, setting Topmost on then off, and focusing it brings it
            // to the front without leaving it always on top.
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));

        }

        /// <summary>
        /// Height shown as value 4. It is -1 until the first timer tick that had samples.
        /// </summary>
        double height_AverageFilter = -1;
        /// <summary>
        /// UpdateInfo and Paint add to this list; the one-second timer sums and empties it.
        /// </summary>
        List<double> height_AverageFilter_list = new List<double>();

        /// <summary>
        /// Public entry for other code. It runs the reset button's logic on this window's
        /// dispatcher and waits for it to finish.
        /// </summary>
        public void Reset()
        {
            Dispatcher.Invoke(DispatcherPriority.Normal,new Action(()=> {
                btnReset_Click(null, null);

            }));
        }

        /// <summary>
        /// Clears all five values and their min/max and shows dashes. In the two player modes it
        /// also writes the score file for the loaded recording folder, and that scan runs on the UI
        /// thread until RecordMaxScore returns. Live mode writes no file.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            listDataInfo.ForEach(d =>
            {
                // Min goes back to 1000 and Max to 0, so the next non-negative values set both.
                d.Max = 0;
                d.Min = 1000;
                d.Now = 0;
            });
            initial = true;
            txtData1_Now.Text = "ー";
            txtData2_Now.Text = "ー";
            txtData3_Now.Text = "ー";
            txtData4_Now.Text = "ー";
            txtData5_Now.Text = "ー";

            if (typeScreen == 1)
            {
                // Player 1's FileName is passed as the recording folder, and the score file is
                // written inside it.
                RecordMaxScore(WorkSpace.workSpace_playerControl1.FileName);

            }
            else if (typeScreen == 2)
            {
                RecordMaxScore(WorkSpace.workSpace_playerControl2.FileName);

            }

            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));


        }

        /// <summary>
        /// Writes one CSV row per frame of the player's selected range. Each row holds the two
        /// shoulder angles and two sagittal-plane angles, recomputed from the recorded body file.
        /// Only player modes reach the dialog; live mode returns first.
        /// </summary>
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            // Passed by reference to both open calls, which can replace it with the version of the
            // files being read.
            byte Version = 3;
            string path = "";
            // Both streams are closed in the finally block whether or not the export finishes.
            FileStream fs_body_data = null, fs_depth_data = null;
            List<long> listFilePosition_body_data = new List<long>(), listFilePosition_depth_data = new List<long>();
            CsvFileWriter writer = null;
            short savedBody = 0;
            string outputFilePath = "";

            //CSV出力ダイアログ
            System.Windows.Forms.SaveFileDialog diag = new System.Windows.Forms.SaveFileDialog();
            diag.Filter = "CSV File|*.csv";
            diag.Title = "Save a CSV File";
            // The dialog starts in the document folder until a path has been chosen once.
            if (MeasureHelper.beforeSelectedFolder == "")
            {
                diag.InitialDirectory = HpgSettings.HpgDocFolder;
            }
            else
            {
                diag.InitialDirectory = MeasureHelper.beforeSelectedFolder;
            }

            SpheresList sphereList = null;


            long startFrame = 0;
            long endFrame = 0;

            if (typeScreen == 1)
            {
                // The player's current range; the loop below includes both ends.
                startFrame = (long)WorkSpace.workSpace_playerControl1.startFrame;
                endFrame = (long)WorkSpace.workSpace_playerControl1.endFrame;                                     // プレイバーの最終フレーム
                path = WorkSpace.workSpace_playerControl1.FileName;

                // Starting body index. CalculateBodyID overwrites it for each frame.
                savedBody = MainWindow.ActiveBody1;

                // A copy of the marker sphere list is taken only when measureType is MARKER.
                if (measureType == MeasureControlType.MARKER)
                {
                    sphereList = OpenTK_Body.GetCopyOfMarkerSpheresList(1);
                }
            }
            else if (typeScreen == 2)
            {
                startFrame = (long)WorkSpace.workSpace_playerControl2.startFrame;
                endFrame = (long)WorkSpace.workSpace_playerControl2.endFrame;                                     // プレイバーの最終フレーム
                path = WorkSpace.workSpace_playerControl2.FileName;

                savedBody = MainWindow.ActiveBody2;

                if (measureType == MeasureControlType.MARKER)
                {
                    sphereList = OpenTK_Body.GetCopyOfMarkerSpheresList(2);
                }
            }
            else
            {
                return;
            }

            // The default name joins the patient code, window title and range, e.g. frames 10 to
            // 250 give a name ending in -10-250.csv.
            diag.FileName = "MMVAKIRA-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + startFrame.ToString() + "-" + endFrame.ToString() + ".csv";
            // Cancelling returns before anything is opened, so there is nothing to close.
            if (diag.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;



            // beforeSelectedFolder receives the full chosen file path, and the next dialog starts
            // from it.
            if (diag.FileName != "")
            {
                outputFilePath = diag.FileName;
                //ディレクトリを保存
                MeasureHelper.beforeSelectedFolder = outputFilePath;
            }
            // There is no catch. An exception ends the export, the finally block closes
            // everything, and the exception goes on to the caller.
            try
            {
                long timeStamp = 0, numRealFrameRecived = 0;
                TimeSpan frameTimeSpan = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
                ushort numBody3D = 0;
                List<IReadOnlyDictionary<JointType, Joint>> listOfjoints3D = new List<IReadOnlyDictionary<JointType, Joint>>(); //3D
                List<HandState> listHandLeftState3D = new List<HandState>();
                List<HandState> listHandRightState3D = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations3D = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
                HpgHough HpgHough1 = new HpgHough(MainWindow.MyKinectDrive);

                SpheresList joinSpheresList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                //スケルトンファイル名を取得
                string fileNameCore = (path.Substring(path.LastIndexOf('\\') + 1, 21));

                string filePath = "";

                {
                    writer = new CsvFileWriter(outputFilePath);

                    //ヘッダ
                    CsvRow header = new CsvRow();
                    header.Add(Application.Current.TryFindResource("Frame").ToString());
                    header.Add(listDataInfo[0].Name);
                    header.Add(listDataInfo[1].Name);
                    header.Add(listDataInfo[2].Name);
                    header.Add(listDataInfo[3].Name);
                    writer.WriteRow(header);

                    filePath = Path.Combine(path, "Kinect-Body-" + fileNameCore + ".kb");
                    // Fills listFilePosition_body_data with each frame's byte offset, which the
                    // loop uses to seek.
                    long number = BodyFile.PlayFileGeneric_Open(filePath, ref fs_body_data, ref listFilePosition_body_data, ref Version);

                    //マーカファイルを開く
                    filePath = Path.Combine(path, "Kinect-Marker-" + fileNameCore + ".km");
                    // The marker offsets are indexed with the same frame numbers, so the marker
                    // file needs at least as many frames as the body file over the range.
                    BodyFile.PlayFileMarkerGeneric_Open(filePath, ref fs_depth_data, ref listFilePosition_depth_data, ref Version);

                    List<double> trackingStatusList = new List<double>();

                    for (long frame = startFrame; frame <= endFrame; frame++)
                    {
                        // Frames below 0 or past the body offsets are skipped without a row, so an
                        // oversized range only gives fewer rows.
                        if (frame < listFilePosition_body_data.Count && frame >= 0)
                        {

                            // Both streams are placed on the frame before reading. Marker data
                            // goes into HpgHough1 and body data into the shared lists.
                            fs_depth_data.Seek(listFilePosition_depth_data[(int)frame], SeekOrigin.Begin);
                            fs_body_data.Seek(listFilePosition_body_data[(int)frame], SeekOrigin.Begin);
                            BodyFile.PlayFileGeneric_GetFrameMarker(Version, ref HpgHough1, fs_depth_data, ref timeStamp); // マーカファイルからデータを読み込む
                            BodyFile.PlayFileGeneric_GetFrame(Version, fs_body_data, ref timeStamp, ref numRealFrameRecived, ref frameTimeSpan, ref floorClipPlane, ref numBody3D, listOfjoints3D, listHandLeftState3D, listHandRightState3D, listJointOrientations3D);

                            // Rows are written only for SKELTON measurements. For other types the
                            // loop still reads every frame but writes nothing.
                            if (measureType == MeasureControlType.SKELTON)
                            {
                                CsvRow row = new CsvRow();
                                row.Add(frame.ToString());

                                // A frame with no recorded body gets a dash in each of the four
                                // angle columns and keeps its frame number.
                                if (listOfjoints3D.Count >= 1)
                                {

                                    try
                                    {
                                        // CalculateBodyID picks the recorded body to use for this
                                        // frame. Charge_NewJointsValues then loads that body's
                                        // joints into joinSpheresList.
                                        savedBody = KinectDrive.CalculateBodyID(typeScreen, listOfjoints3D);
                                        MeasureHelper.Charge_NewJointsValues(ref joinSpheresList, floorClipPlane, listOfjoints3D
                                               , listHandLeftState3D, listHandRightState3D, savedBody);
                      
                                        // Two decimal places, e.g. 87.456 becomes 87.46.
                                        row.Add(joinSpheresList.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderRight, (int)Microsoft.Kinect.JointType.ElbowRight, (int)Microsoft.Kinect.JointType.SpineShoulder).ToString("N2"));
                                        row.Add(joinSpheresList.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, (int)Microsoft.Kinect.JointType.SpineShoulder).ToString("N2"));
                                        // Fixed view angles of 0, a 1280 by 720 resolution, mirror
                                        // true and draw false, so only the returned angle is used.
                                        row.Add(joinSpheresList.DrawCompareBonesOnPlane((int)SpheresList.Plane.Sagittal, -2, -2, (int)Microsoft.Kinect.JointType.ShoulderRight, (int)Microsoft.Kinect.JointType.ElbowRight, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._270, true, false).ToString("N2"));
                                        row.Add(joinSpheresList.DrawCompareBonesOnPlane((int)SpheresList.Plane.Sagittal, -2, -2, (int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._270, true, false).ToString("N2"));
                                    }
                                    catch
                                    {
                                        row.Add("ー");
                                        row.Add("ー");
                                        row.Add("ー");
                                        row.Add("ー");
                                    }
                                }
                                else
                                {
                                    row.Add("ー");
                                    row.Add("ー");
                                    row.Add("ー");
                                    row.Add("ー");
                                }
                                if (row.Count > 0)
                                {
                                    writer.WriteRow(row);
                                }
                            }
                        }

                    }
                }
            }
            finally
            {
                // The writer is closed, disposed and set to null, so the file is released even
                // after an exception.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
                if (fs_body_data != null)
                    fs_body_data.Close();
                if (fs_depth_data != null)
                    fs_depth_data.Close();
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));

            }
        }


        /// <summary>
        /// Writes a two-column label and value table, named after the title, into the recording
        /// folder. Values come from poses GetJointValues returns: the last pose, a second last
        /// pose, and corrected forms of the second pose. Row suffixes 2 to 6 mark those variants.
        /// An exception is logged, ends the writing, and leaves the rows already written.
        /// </summary>
        public void RecordMaxScore(string path)
        {

            CsvFileWriter writer = null;
            try
            {
                // path is the recording folder, so the score file is written next to the recorded
                // files.
                writer = new CsvFileWriter(path + "\\" + title + "_score.csv");
                CsvRow row = new CsvRow();

                {
                    // Header row from two application resources; both keys must exist, or ToString
                    // on a null result throws.
                    row.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                    row.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                    writer.WriteRow(row);
                }

                // GetJointValues catches its own failures, so any field it did not reach keeps its
                // default. Frames stay -1, nullable points stay null, plain vectors stay zero, and
                // sphere lists stay as created with the result.
                GetJointValues_Return r = GetJointValues(path);
                _positions = r;

                SpheresList jointValuesAtFirst = r.jointsValuesAtFirst;
                // Stored in the statics so other code can read the two frames through BestFrame
                // and BestFrame2.
                bestFrame = r.bestFrame;
                SpheresList jointValuesAtLast = r.jointsValuesAtLast;
                bestFrame2 = r.bestFrame2;

                row.Clear();
                row.Add("首左右傾き_最終姿勢");
                {
                    // Raw coordinate difference: head X minus spine-shoulder X in the last pose.
                    // N3 keeps three decimals.
                    double sholderSlope = jointValuesAtLast.GetPositionSphere((int)(JointType.Head)).X - jointValuesAtLast.GetPositionSphere((int)(JointType.SpineShoulder)).X;
                    row.Add(sholderSlope.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("首前に出ている_最終姿勢");
                {
                    // Head Z minus spine-shoulder Z in the last pose.
                    double forwardBowed = jointValuesAtLast.GetPositionSphere((int)(JointType.Head)).Z - jointValuesAtLast.GetPositionSphere((int)(JointType.SpineShoulder)).Z;
                    row.Add(forwardBowed.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("首前に出ている_最終姿勢フレームと初期フレームの差");
                {
                    // The same Z offset in the last pose minus that in the first pose, e.g. 0.42 -
                    // 0.30 gives 0.120.
                    double forwardBowed = (jointValuesAtLast.GetPositionSphere((int)(JointType.Head)).Z - jointValuesAtLast.GetPositionSphere((int)(JointType.SpineShoulder)).Z)
                                        - (jointValuesAtFirst.GetPositionSphere((int)(JointType.Head)).Z - jointValuesAtFirst.GetPositionSphere((int)(JointType.SpineShoulder)).Z);
                    row.Add(forwardBowed.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("体幹_左右の傾き_最終姿勢");
                {
                    // Spine-shoulder X minus spine-base X in the last pose.
                    double trunkLeftRight = jointValuesAtLast.GetPositionSphere((int)(JointType.SpineShoulder)).X - jointValuesAtLast.GetPositionSphere((int)(JointType.SpineBase)).X;
                    row.Add(trunkLeftRight.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("体幹_前後の傾き_最終姿勢");
                {
                    // Spine-shoulder Z minus spine-base Z in the last pose.
                    double trunkFrontBefore = jointValuesAtLast.GetPositionSphere((int)(JointType.SpineShoulder)).Z - jointValuesAtLast.GetPositionSphere((int)(JointType.SpineBase)).Z;
                    row.Add(trunkFrontBefore.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("お腹が前に出る（A）");
                {
                    // The same expression as the previous row, written under its own label.
                    double stomach = jointValuesAtLast.GetPositionSphere((int)(JointType.SpineShoulder)).Z - jointValuesAtLast.GetPositionSphere((int)(JointType.SpineBase)).Z;
                    row.Add(stomach.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();

                row.Add("お腹が前に出る（B）");
                {
                    // Spine-base Z in the last pose minus spine-base Z in the first pose.
                    double stomach = jointValuesAtLast.GetPositionSphere((int)(JointType.SpineBase)).Z - jointValuesAtFirst.GetPositionSphere((int)(JointType.SpineBase)).Z;
                    row.Add(stomach.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();

                //お腹が前に出る（C）左右の股関節と脊髄(肩)を結ぶ線の矢状面角度の平均
                double angleFstRight = _3D_geometric.Caluculate_SagittalPlaneAngle(
                        new OpenTK.Vector3(0, 0 , 0)
                        , new OpenTK.Vector3(0, 1 , 0)
                        , jointValuesAtFirst.GetPositionSphere((int)(JointType.HipRight))
                        , jointValuesAtFirst.GetPositionSphere((int)(JointType.SpineShoulder))
                        , Math.PI
                        , _3D_geometric.AngleDirection.RightHandThread);
                double angleFstLeft = _3D_geometric.Caluculate_SagittalPlaneAngle(
                        new OpenTK.Vector3(0, 0, 0)
                        , new OpenTK.Vector3(0, 1, 0)
                        , jointValuesAtFirst.GetPositionSphere((int)(JointType.HipLeft))
                        , jointValuesAtFirst.GetPositionSphere((int)(JointType.SpineShoulder))
                        , Math.PI
                        , _3D_geometric.AngleDirection.RightHandThread);
                // First-pose average. Every D row, in all variants, subtracts this one value, so
                // they share a single baseline.
                double angleFstAvg = (angleFstRight + angleFstLeft) / 2;


                double angleLstRight = _3D_geometric.Caluculate_SagittalPlaneAngle(
                        new OpenTK.Vector3(0, 0, 0)
                        , new OpenTK.Vector3(0, 1, 0)
                        , jointValuesAtLast.GetPositionSphere((int)(JointType.HipRight))
                        , jointValuesAtLast.GetPositionSphere((int)(JointType.SpineShoulder))
                        , Math.PI
                        , _3D_geometric.AngleDirection.RightHandThread);
                double angleLstLeft = _3D_geometric.Caluculate_SagittalPlaneAngle(
                        new OpenTK.Vector3(0, 0, 0)
                        , new OpenTK.Vector3(0, 1, 0)
                        , jointValuesAtLast.GetPositionSphere((int)(JointType.HipLeft))
                        , jointValuesAtLast.GetPositionSphere((int)(JointType.SpineShoulder))
                        , Math.PI
                        , _3D_geometric.AngleDirection.RightHandThread);

                // Row C is the last-pose average and row D its change from the first pose, e.g.
                // 8.0 against 5.0 gives 8.000 and 3.000.
                double angleLstAvg = (angleLstRight + angleLstLeft)/2;
                                       

                row.Add("お腹が前に出る（C）");
                row.Add(angleLstAvg.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();

                // Change from the first-pose average.
                double difference = angleLstAvg - angleFstAvg;

                row.Add("お腹が前に出る（D）");
                row.Add(difference.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();
                row.Add("肩の全額面での角度_最終姿勢");
                {
                    // Left shoulder Y minus right shoulder Y in the last pose. This is a height
                    // difference, not an angle.
                    double stomach = jointValuesAtLast.GetPositionSphere((int)(JointType.ShoulderLeft)).Y - jointValuesAtLast.GetPositionSphere((int)(JointType.ShoulderRight)).Y;
                    row.Add(stomach.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("肩の水平面での角度_最終姿勢");
                {
                    // Left shoulder Z minus right shoulder Z in the last pose.
                    double stomach = jointValuesAtLast.GetPositionSphere((int)(JointType.ShoulderLeft)).Z - jointValuesAtLast.GetPositionSphere((int)(JointType.ShoulderRight)).Z;
                    row.Add(stomach.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("ElbowL（Z）とElbowR（Z）の差");
                {
                    // Left elbow Z minus right elbow Z in the last pose.
                    double v = jointValuesAtLast.GetPositionSphere((int)(JointType.ElbowLeft)).Z - jointValuesAtLast.GetPositionSphere((int)(JointType.ElbowRight)).Z;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左肩関節上昇距離");
                {
                    // Rise of each shoulder: last-pose Y minus first-pose Y, e.g. 1.25 - 1.20
                    // gives 0.050.
                    double v = jointValuesAtLast.GetPositionSphere((int)(JointType.ShoulderLeft)).Y - jointValuesAtFirst.GetPositionSphere((int)(JointType.ShoulderLeft)).Y;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右肩関節上昇距離");
                {
                    double v = jointValuesAtLast.GetPositionSphere((int)(JointType.ShoulderRight)).Y - jointValuesAtFirst.GetPositionSphere((int)(JointType.ShoulderRight)).Y;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_鎖骨上腕角度");
                {
                    // Shoulder angle from the same CheckAngle_Spheres call the live view uses,
                    // with two decimals.
                    double v = jointValuesAtLast.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_鎖骨上腕角度");
                // right and left are shared scratch variables, reused by every later average and
                // maximum row. Each pair must be assigned just before its average row, as each
                // section does.
                double right;
                double left;
                {
                    right = jointValuesAtLast.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderRight, (int)Microsoft.Kinect.JointType.ElbowRight, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    row.Add(right.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨上腕角度_平均");
                {
                    left = jointValuesAtLast.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    // Average here and the larger of the two in the next row; 80 and 90 give 85.00
                    // and 90.00.
                    double v = (right + left) / 2;
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨上腕角度_最大");
                {
                    double v = Math.Max(left, right);
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_上腕矢状面角度");
                {
                    // Sagittal-plane angle with zero resolution and drawing off; only the returned
                    // value is used.
                    double v = jointValuesAtLast.DrawCompareBonesOnPlane((int)SpheresList.Plane.Sagittal, -2, -2, (int)JointType.ShoulderLeft, (int)JointType.ElbowLeft, 0, 0, 0, 0, true, false, false, SpheresList.TypeOfAngleDivision._270, true, false);

                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("ElbowL（Z）とSpineshoulder（Z）の差");
                {
                    // Left elbow Z minus spine-shoulder Z, written with two decimals.
                    double v = jointValuesAtLast.GetPositionSphere((int)(JointType.ElbowLeft)).Z - jointValuesAtLast.GetPositionSphere((int)(JointType.SpineShoulder)).Z;
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_上腕矢状面角度");
                {
                    double v = jointValuesAtLast.DrawCompareBonesOnPlane((int)SpheresList.Plane.Sagittal, -2, -2, (int)JointType.ShoulderRight, (int)JointType.ElbowRight, 0, 0, 0, 0, true, true, false, SpheresList.TypeOfAngleDivision._270, true, false);
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("ElbowR（Z）とSpineshoulder（Z）の差");
                {
                    double v = jointValuesAtLast.GetPositionSphere((int)(JointType.ElbowRight)).Z - jointValuesAtLast.GetPositionSphere((int)(JointType.SpineShoulder)).Z;
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_上腕前額面角度");
                {
                    // Frontal-plane angle of the upper arm, from the same helper with
                    // Plane.Frontal and a 1280 by 720 resolution.
                    double v = jointValuesAtLast.DrawCompareBonesOnPlane((int)SpheresList.Plane.Frontal, -2, -2, (int)JointType.ShoulderLeft, (int)JointType.ElbowLeft, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._270, true, false);

                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_上腕前額面角度");
                {
                    double v = jointValuesAtLast.DrawCompareBonesOnPlane((int)SpheresList.Plane.Frontal, -2, -2, (int)JointType.ShoulderRight, (int)JointType.ElbowRight, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._270, true, false);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_肘の角度");
                {
                    // Elbow angle from the elbow, shoulder and wrist spheres, with three decimals.
                    double vv = jointValuesAtLast.CheckAngle_Spheres((int)JointType.ElbowLeft, (int)JointType.ShoulderLeft, (int)JointType.WristLeft);
                    row.Add(vv.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_肘の角度");
                {
                    double vv = jointValuesAtLast.CheckAngle_Spheres((int)JointType.ElbowRight, (int)JointType.ShoulderRight, (int)JointType.WristRight);
                    row.Add(vv.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左肩関節上昇角度");
                {
                    // Largest clavicle rise that GetJointValues found across the whole range, not
                    // a value from the last pose.
                    double v = r.sholderLeftRigingAngle;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右肩関節上昇角度");
                {
                    double v = r.sholderRightRigingAngle;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_鎖骨水平角度");
                {
                    // Frontal-plane clavicle angle: the spine-shoulder-to-shoulder line against a
                    // horizontal reference. The left side uses -X with the left-hand direction,
                    // the right side +X with the right-hand direction, so the sides mirror each
                    // other.
                    left = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                        new OpenTK.Vector3(-1, 0, 0),
                           jointValuesAtLast.GetPositionSphere((int)JointType.SpineShoulder),
                           jointValuesAtLast.GetPositionSphere((int)JointType.ShoulderLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);
                    row.Add(left.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_鎖骨水平角度");
                {
                    right = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                        new OpenTK.Vector3(1, 0, 0),
                           jointValuesAtLast.GetPositionSphere((int)JointType.SpineShoulder),
                           jointValuesAtLast.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(right.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨水平角度_平均");
                {
                    // Average and maximum of the two clavicle angles just computed.
                    double v = (left + right) / 2;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨水平角度_最大");
                {
                    double v = Math.Max(left, right);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                // Pose at bestFrame2, found without needing the head. The rows ending in 2 repeat
                // the last-pose position metrics for it.
                SpheresList jointValuesAtLast2 = r.jointsValuesAtLast2;
                row.Clear();

                row.Add("首左右傾き_最終姿勢2");
                {
                    // Head X minus spine-shoulder X in the bestFrame2 pose.
                    double sholderSlope = jointValuesAtLast2.GetPositionSphere((int)(JointType.Head)).X - jointValuesAtLast2.GetPositionSphere((int)(JointType.SpineShoulder)).X;
                    row.Add(sholderSlope.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("首前に出ている_最終姿勢2");
                {
                    double forwardBowed = jointValuesAtLast2.GetPositionSphere((int)(JointType.Head)).Z - jointValuesAtLast2.GetPositionSphere((int)(JointType.SpineShoulder)).Z;
                    row.Add(forwardBowed.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("首前に出ている_最終姿勢フレームと初期フレームの差2");
                {
                    // The baseline still comes from the first pose, not the bestFrame2 pose.
                    double forwardBowed = (jointValuesAtLast2.GetPositionSphere((int)(JointType.Head)).Z - jointValuesAtLast2.GetPositionSphere((int)(JointType.SpineShoulder)).Z)
                                        - (jointValuesAtFirst.GetPositionSphere((int)(JointType.Head)).Z - jointValuesAtFirst.GetPositionSphere((int)(JointType.SpineShoulder)).Z);
                    row.Add(forwardBowed.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("体幹_左右の傾き_最終姿勢2");
                {
                    double trunkLeftRight = jointValuesAtLast2.GetPositionSphere((int)(JointType.SpineShoulder)).X - jointValuesAtLast2.GetPositionSphere((int)(JointType.SpineBase)).X;
                    row.Add(trunkLeftRight.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("体幹_前後の傾き_最終姿勢2");
                {
                    double trunkFrontBefore = jointValuesAtLast2.GetPositionSphere((int)(JointType.SpineShoulder)).Z - jointValuesAtLast2.GetPositionSphere((int)(JointType.SpineBase)).Z;
                    row.Add(trunkFrontBefore.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("お腹が前に出る（A）2");
                {
                    double stomach = jointValuesAtLast2.GetPositionSphere((int)(JointType.SpineShoulder)).Z - jointValuesAtLast2.GetPositionSphere((int)(JointType.SpineBase)).Z;
                    row.Add(stomach.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();

                row.Add("お腹が前に出る（B）2");
                {
                    // Spine-base Z change from the first pose to the bestFrame2 pose.
                    double stomach = jointValuesAtLast2.GetPositionSphere((int)(JointType.SpineBase)).Z - jointValuesAtFirst.GetPositionSphere((int)(JointType.SpineBase)).Z;
                    row.Add(stomach.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();

                //お腹が前に出る（C）左右の股関節と脊髄(肩)を結ぶ線の矢状面角度の平均
                double angleLstRight2 = _3D_geometric.Caluculate_SagittalPlaneAngle(
                        new OpenTK.Vector3(0, 0, 0)
                        , new OpenTK.Vector3(0, 1, 0)
                        , jointValuesAtLast2.GetPositionSphere((int)(JointType.HipRight))
                        , jointValuesAtLast2.GetPositionSphere((int)(JointType.SpineShoulder))
                        , Math.PI
                        , _3D_geometric.AngleDirection.RightHandThread);
                double angleLstLeft2 = _3D_geometric.Caluculate_SagittalPlaneAngle(
                        new OpenTK.Vector3(0, 0, 0)
                        , new OpenTK.Vector3(0, 1, 0)
                        , jointValuesAtLast2.GetPositionSphere((int)(JointType.HipLeft))
                        , jointValuesAtLast2.GetPositionSphere((int)(JointType.SpineShoulder))
                        , Math.PI
                        , _3D_geometric.AngleDirection.RightHandThread);
                double angleLstAvg2 = (angleLstRight2 + angleLstLeft2) / 2;


                row.Add("お腹が前に出る（C）2");
                row.Add(angleLstAvg2.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();

                // D2 subtracts the same first-pose average as D.
                double difference2 = angleLstAvg2 - angleFstAvg;

                row.Add("お腹が前に出る（D）2");
                row.Add(difference2.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();
                row.Add("肩の全額面での角度_最終姿勢2");
                {
                    // Left shoulder Y minus right shoulder Y in the bestFrame2 pose.
                    double stomach = jointValuesAtLast2.GetPositionSphere((int)(JointType.ShoulderLeft)).Y - jointValuesAtLast2.GetPositionSphere((int)(JointType.ShoulderRight)).Y;
                    row.Add(stomach.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("肩の水平面での角度_最終姿勢2");
                {
                    double stomach = jointValuesAtLast2.GetPositionSphere((int)(JointType.ShoulderLeft)).Z - jointValuesAtLast2.GetPositionSphere((int)(JointType.ShoulderRight)).Z;
                    row.Add(stomach.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("ElbowL（Z）とElbowR（Z）の差2");
                {
                    double v = jointValuesAtLast2.GetPositionSphere((int)(JointType.ElbowLeft)).Z - jointValuesAtLast2.GetPositionSphere((int)(JointType.ElbowRight)).Z;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左肩関節上昇距離2");
                {
                    // Shoulder rise from the first pose to the bestFrame2 pose.
                    double v = jointValuesAtLast2.GetPositionSphere((int)(JointType.ShoulderLeft)).Y - jointValuesAtFirst.GetPositionSphere((int)(JointType.ShoulderLeft)).Y;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右肩関節上昇距離2");
                {
                    double v = jointValuesAtLast2.GetPositionSphere((int)(JointType.ShoulderRight)).Y - jointValuesAtFirst.GetPositionSphere((int)(JointType.ShoulderRight)).Y;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_鎖骨上腕角度2");
                {
                    double v = jointValuesAtLast2.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_鎖骨上腕角度2");
                {
                    // right and left are assigned again here for the variant-2 average and maximum
                    // rows.
                    right = jointValuesAtLast2.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderRight, (int)Microsoft.Kinect.JointType.ElbowRight, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    row.Add(right.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨上腕角度2_平均");
                {
                    left = jointValuesAtLast2.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    double v = (right + left) / 2;
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨上腕角度2_最大");
                {
                    double v = Math.Max(left, right);
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_上腕矢状面角度2");
                {
                    // Variant-2 sagittal angle of the left upper arm, with drawing off.
                    double v = jointValuesAtLast2.DrawCompareBonesOnPlane((int)SpheresList.Plane.Sagittal, -2, -2, (int)JointType.ShoulderLeft, (int)JointType.ElbowLeft, 0, 0, 0, 0, true, false, false, SpheresList.TypeOfAngleDivision._270, true, false);

                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("ElbowL（Z）とSpineshoulder（Z）の差2");
                {
                    double v = jointValuesAtLast2.GetPositionSphere((int)(JointType.ElbowLeft)).Z - jointValuesAtLast2.GetPositionSphere((int)(JointType.SpineShoulder)).Z;
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_上腕矢状面角度2");
                {
                    double v = jointValuesAtLast2.DrawCompareBonesOnPlane((int)SpheresList.Plane.Sagittal, -2, -2, (int)JointType.ShoulderRight, (int)JointType.ElbowRight, 0, 0, 0, 0, true, true, false, SpheresList.TypeOfAngleDivision._270, true, false);
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("ElbowR（Z）とSpineshoulder（Z）の差2");
                {
                    double v = jointValuesAtLast2.GetPositionSphere((int)(JointType.ElbowRight)).Z - jointValuesAtLast2.GetPositionSphere((int)(JointType.SpineShoulder)).Z;
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_上腕前額面角度2");
                {
                    // Variant-2 frontal-plane angles use the same 1280 by 720 resolution as the
                    // last-pose rows.
                    double v = jointValuesAtLast2.DrawCompareBonesOnPlane((int)SpheresList.Plane.Frontal, -2, -2, (int)JointType.ShoulderLeft, (int)JointType.ElbowLeft, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._270, true, false);

                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_上腕前額面角度2");
                {
                    double v = jointValuesAtLast2.DrawCompareBonesOnPlane((int)SpheresList.Plane.Frontal, -2, -2, (int)JointType.ShoulderRight, (int)JointType.ElbowRight, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._270, true, false);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_肘の角度2");
                {
                    double vv = jointValuesAtLast2.CheckAngle_Spheres((int)JointType.ElbowLeft, (int)JointType.ShoulderLeft, (int)JointType.WristLeft);
                    row.Add(vv.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_肘の角度2");
                {
                    double vv = jointValuesAtLast2.CheckAngle_Spheres((int)JointType.ElbowRight, (int)JointType.ShoulderRight, (int)JointType.WristRight);
                    row.Add(vv.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_鎖骨水平角度2");
                {
                    // Variant-2 clavicle angles, mirrored for the two sides. The average and
                    // maximum rows below read these two variables.
                    left = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                        new OpenTK.Vector3(-1, 0, 0),
                           jointValuesAtLast2.GetPositionSphere((int)JointType.SpineShoulder),
                           jointValuesAtLast2.GetPositionSphere((int)JointType.ShoulderLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);
                    row.Add(left.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_鎖骨水平角度2");
                {
                    right = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                        new OpenTK.Vector3(1, 0, 0),
                           jointValuesAtLast2.GetPositionSphere((int)JointType.SpineShoulder),
                           jointValuesAtLast2.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(right.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨水平角度_平均2");
                {
                    double v = (left + right) / 2;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨水平角度_最大2");
                {
                    double v = Math.Max(left, right);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                // Frame numbers are formatted with N3, so under an en-US culture frame 1234 is
                // written as 1,234.000.
                row.Add("最終姿勢フレーム");
                {
                    row.Add(bestFrame.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("最終姿勢フレーム2");
                {
                    // Read from r rather than from the static; both hold the same value.
                    row.Add(r.bestFrame2.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                // Only the local variable is cleared. r.jointsValuesAtLast2 still holds the pose
                // and is used below.
                jointValuesAtLast2 = null;

                // Variant 3 starts from the list GetCopyJointList returns for the bestFrame2 pose
                // and overwrites five joints. Both elbows take the length-corrected positions and
                // both shoulders the outline-corrected Corrected2 positions. Spine-shoulder takes
                // its first-pose position.
                SpheresList jointValuesAtLast3 = r.jointsValuesAtLast2.GetCopyJointList();
                jointValuesAtLast3.ModifPositionSphere((int)JointType.ElbowRight, r.elbowR_AtLast_CorrectedByLength.X, r.elbowR_AtLast_CorrectedByLength.Y, r.elbowR_AtLast_CorrectedByLength.Z);
                jointValuesAtLast3.ModifPositionSphere((int)JointType.ElbowLeft, r.elbowL_AtLast_CorrectedByLength.X, r.elbowL_AtLast_CorrectedByLength.Y, r.elbowL_AtLast_CorrectedByLength.Z);
                jointValuesAtLast3.ModifPositionSphere((int)JointType.ShoulderRight, r.shoulderR_AtLast_Corrected2.X, r.shoulderR_AtLast_Corrected2.Y, r.shoulderR_AtLast_Corrected2.Z);
                jointValuesAtLast3.ModifPositionSphere((int)JointType.ShoulderLeft, r.shoulderL_AtLast_Corrected2.X, r.shoulderL_AtLast_Corrected2.Y, r.shoulderL_AtLast_Corrected2.Z);
                // Spine-shoulder now comes from the first pose, so every variant-3 metric using it
                // compares last-pose joints with the starting spine-shoulder.
                Vector3 sp = jointValuesAtFirst.GetPositionSphere((int)JointType.SpineShoulder);
                jointValuesAtLast3.ModifPositionSphere((int)JointType.SpineShoulder, sp.X, sp.Y, sp.Z);


                row.Add("首左右傾き_最終姿勢3");
                {
                    // The neck metrics here pair the last-pose head with the first-pose
                    // spine-shoulder set above.
                    double sholderSlope = jointValuesAtLast3.GetPositionSphere((int)(JointType.Head)).X - jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineShoulder)).X;
                    row.Add(sholderSlope.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("首前に出ている_最終姿勢3");
                {
                    double forwardBowed = jointValuesAtLast3.GetPositionSphere((int)(JointType.Head)).Z - jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineShoulder)).Z;
                    row.Add(forwardBowed.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("首前に出ている_最終姿勢フレームと初期フレームの差3");
                {
                    double forwardBowed = (jointValuesAtLast3.GetPositionSphere((int)(JointType.Head)).Z - jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineShoulder)).Z)
                                        - (jointValuesAtFirst.GetPositionSphere((int)(JointType.Head)).Z - jointValuesAtFirst.GetPositionSphere((int)(JointType.SpineShoulder)).Z);
                    row.Add(forwardBowed.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("体幹_左右の傾き_最終姿勢3");
                {
                    // Trunk offsets in variant 3 put the first-pose spine-shoulder against the
                    // spine base of the bestFrame2 pose.
                    double trunkLeftRight = jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineShoulder)).X - jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineBase)).X;
                    row.Add(trunkLeftRight.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("体幹_前後の傾き_最終姿勢3");
                {
                    double trunkFrontBefore = jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineShoulder)).Z - jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineBase)).Z;
                    row.Add(trunkFrontBefore.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("お腹が前に出る（A）3");
                {
                    double stomach = jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineShoulder)).Z - jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineBase)).Z;
                    row.Add(stomach.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();

                row.Add("お腹が前に出る（B）3");
                {
                    double stomach = jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineBase)).Z - jointValuesAtFirst.GetPositionSphere((int)(JointType.SpineBase)).Z;
                    row.Add(stomach.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();

                //お腹が前に出る（C）左右の股関節と脊髄(肩)を結ぶ線の矢状面角度の平均
                double angleLstRight3 = _3D_geometric.Caluculate_SagittalPlaneAngle(
                        new OpenTK.Vector3(0, 0, 0)
                        , new OpenTK.Vector3(0, 1, 0)
                        , jointValuesAtLast3.GetPositionSphere((int)(JointType.HipRight))
                        , jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineShoulder))
                        , Math.PI
                        , _3D_geometric.AngleDirection.RightHandThread);
                double angleLstLeft3 = _3D_geometric.Caluculate_SagittalPlaneAngle(
                        new OpenTK.Vector3(0, 0, 0)
                        , new OpenTK.Vector3(0, 1, 0)
                        , jointValuesAtLast3.GetPositionSphere((int)(JointType.HipLeft))
                        , jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineShoulder))
                        , Math.PI
                        , _3D_geometric.AngleDirection.RightHandThread);
                double angleLstAvg3 = (angleLstRight3 + angleLstLeft3) / 2;


                row.Add("お腹が前に出る（C）3");
                row.Add(angleLstAvg3.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();

                double difference3 = angleLstAvg3 - angleFstAvg;

                row.Add("お腹が前に出る（D）3");
                row.Add(difference3.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();
                row.Add("肩の全額面での角度_最終姿勢3");
                {
                    // Y difference between the two Corrected2 shoulders.
                    double stomach = jointValuesAtLast3.GetPositionSphere((int)(JointType.ShoulderLeft)).Y - jointValuesAtLast3.GetPositionSphere((int)(JointType.ShoulderRight)).Y;
                    row.Add(stomach.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("肩の水平面での角度_最終姿勢3");
                {
                    double stomach = jointValuesAtLast3.GetPositionSphere((int)(JointType.ShoulderLeft)).Z - jointValuesAtLast3.GetPositionSphere((int)(JointType.ShoulderRight)).Z;
                    row.Add(stomach.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("ElbowL（Z）とElbowR（Z）の差3");
                {
                    // Z difference between the two length-corrected elbows.
                    double v = jointValuesAtLast3.GetPositionSphere((int)(JointType.ElbowLeft)).Z - jointValuesAtLast3.GetPositionSphere((int)(JointType.ElbowRight)).Z;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左肩関節上昇距離3");
                {
                    // Rise of each Corrected2 shoulder above its first-pose Y.
                    double v = jointValuesAtLast3.GetPositionSphere((int)(JointType.ShoulderLeft)).Y - jointValuesAtFirst.GetPositionSphere((int)(JointType.ShoulderLeft)).Y;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右肩関節上昇距離3");
                {
                    double v = jointValuesAtLast3.GetPositionSphere((int)(JointType.ShoulderRight)).Y - jointValuesAtFirst.GetPositionSphere((int)(JointType.ShoulderRight)).Y;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_鎖骨上腕角度3");
                {
                    // Shoulder angle using the corrected shoulder and elbow and the first-pose
                    // spine-shoulder.
                    double v = jointValuesAtLast3.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_鎖骨上腕角度3");
                {
                    right = jointValuesAtLast3.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderRight, (int)Microsoft.Kinect.JointType.ElbowRight, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    row.Add(right.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨上腕角度3_平均");
                {
                    left = jointValuesAtLast3.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    double v = (right + left) / 2;
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨上腕角度3_最大");
                {
                    double v = Math.Max(left, right);
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_上腕矢状面角度3");
                {
                    // Sagittal angle of the corrected left upper arm, with drawing off.
                    double v = jointValuesAtLast3.DrawCompareBonesOnPlane((int)SpheresList.Plane.Sagittal, -2, -2, (int)JointType.ShoulderLeft, (int)JointType.ElbowLeft, 0, 0, 0, 0, true, false, false, SpheresList.TypeOfAngleDivision._270, true, false);

                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("ElbowL（Z）とSpineshoulder（Z）の差3");
                {
                    double v = jointValuesAtLast3.GetPositionSphere((int)(JointType.ElbowLeft)).Z - jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineShoulder)).Z;
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_上腕矢状面角度3");
                {
                    double v = jointValuesAtLast3.DrawCompareBonesOnPlane((int)SpheresList.Plane.Sagittal, -2, -2, (int)JointType.ShoulderRight, (int)JointType.ElbowRight, 0, 0, 0, 0, true, true, false, SpheresList.TypeOfAngleDivision._270, true, false);
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("ElbowR（Z）とSpineshoulder（Z）の差3");
                {
                    double v = jointValuesAtLast3.GetPositionSphere((int)(JointType.ElbowRight)).Z - jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineShoulder)).Z;
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_上腕前額面角度3");
                {
                    double v = jointValuesAtLast3.DrawCompareBonesOnPlane((int)SpheresList.Plane.Frontal, -2, -2, (int)JointType.ShoulderLeft, (int)JointType.ElbowLeft, 0, 0, 1280, 720, true, true, false, SpheresList.TypeOfAngleDivision._270, true, false);

                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_上腕前額面角度3");
                {
                    double v = jointValuesAtLast3.DrawCompareBonesOnPlane((int)SpheresList.Plane.Frontal, -2, -2, (int)JointType.ShoulderRight, (int)JointType.ElbowRight, 0, 0, 1280, 720, true, false, false, SpheresList.TypeOfAngleDivision._270, true, false);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_肘の角度3");
                {
                    // Elbow angle with the corrected elbow and shoulder but the recorded wrist.
                    double vv = jointValuesAtLast3.CheckAngle_Spheres((int)JointType.ElbowLeft, (int)JointType.ShoulderLeft, (int)JointType.WristLeft);
                    row.Add(vv.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_肘の角度3");
                {
                    double vv = jointValuesAtLast3.CheckAngle_Spheres((int)JointType.ElbowRight, (int)JointType.ShoulderRight, (int)JointType.WristRight);
                    row.Add(vv.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_鎖骨水平角度3");
                {
                    // Variant-3 clavicle angle, from the first-pose spine-shoulder to the
                    // Corrected2 shoulder.
                    left = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                        new OpenTK.Vector3(-1, 0, 0),
                           jointValuesAtLast3.GetPositionSphere((int)JointType.SpineShoulder),
                           jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);
                    row.Add(left.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_鎖骨水平角度3");
                {
                    right = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                        new OpenTK.Vector3(1, 0, 0),
                           jointValuesAtLast3.GetPositionSphere((int)JointType.SpineShoulder),
                           jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(right.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨水平角度_平均3");
                {
                    double v = (left + right) / 2;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨水平角度_最大3");
                {
                    double v = Math.Max(left, right);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();

                // Variant 4 moves from raw coordinate differences to plane angles. The neck rows
                // use the uncorrected last pose, jointValuesAtLast; the trunk, shoulder and arm
                // rows use the corrected variant-3 list.
                row.Add("首左右傾き_最終姿勢4");
                {
                    // Frontal-plane angle of the spine-shoulder-to-head line against the vertical
                    // reference (0, 1, 0).
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtLast.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast.GetPositionSphere((int)JointType.Head),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("首前に出ている_最終姿勢4");
                {
                    // Sagittal-plane angle of the same line, with the left-hand direction.
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtLast.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast.GetPositionSphere((int)JointType.Head),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("首前に出ている_最終姿勢フレームと初期フレームの差4");
                {
                    // Last-pose sagittal neck angle minus first-pose sagittal neck angle, e.g. 12
                    // - 7 gives 5.000.
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtLast.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast.GetPositionSphere((int)JointType.Head),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread) -
                            _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.Head),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);

                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("体幹_左右の傾き_最終姿勢4");
                {
                    // The trunk line runs from the spine base to the spine-shoulder of the
                    // variant-3 list, which holds the first-pose spine-shoulder.
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.SpineBase),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.SpineShoulder),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("体幹_前後の傾き_最終姿勢4");
                {
                    // Sagittal trunk angle against the vertical, with the left-hand direction.
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.SpineBase),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.SpineShoulder),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();

                //お腹が前に出る（C）左右の股関節と脊髄(肩)を結ぶ線の矢状面角度の平均
                double angleLstRight4 = _3D_geometric.Caluculate_SagittalPlaneAngle(
                        new OpenTK.Vector3(0, 0, 0)
                        , new OpenTK.Vector3(0, 1, 0)
                        , jointValuesAtLast3.GetPositionSphere((int)(JointType.HipRight))
                        , jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineShoulder))
                        , Math.PI
                        , _3D_geometric.AngleDirection.RightHandThread);
                double angleLstLeft4 = _3D_geometric.Caluculate_SagittalPlaneAngle(
                        new OpenTK.Vector3(0, 0, 0)
                        , new OpenTK.Vector3(0, 1, 0)
                        , jointValuesAtLast3.GetPositionSphere((int)(JointType.HipLeft))
                        , jointValuesAtLast3.GetPositionSphere((int)(JointType.SpineShoulder))
                        , Math.PI
                        , _3D_geometric.AngleDirection.RightHandThread);
                double angleLstAvg4 = (angleLstRight4 + angleLstLeft4) / 2;


                row.Add("お腹が前に出る（C）4");
                row.Add(angleLstAvg4.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();

                double difference4 = angleLstAvg4 - angleFstAvg;

                row.Add("お腹が前に出る（D）4");
                row.Add(difference4.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();

                //両足首の中点と両股関節の中点
                Vector3 p14 = jointValuesAtLast3.GetPositionSphere((int)JointType.AnkleLeft);
                Vector3 p24 = jointValuesAtLast3.GetPositionSphere((int)JointType.AnkleRight);
                Vector3 r14 = Vector3.Add(p14, Vector3.Multiply(Vector3.Subtract(p24, p14), 0.5f));
                Vector3 q14 = jointValuesAtLast3.GetPositionSphere((int)JointType.HipLeft);
                Vector3 q24 = jointValuesAtLast3.GetPositionSphere((int)JointType.HipRight);
                Vector3 s14 = Vector3.Add(q14, Vector3.Multiply(Vector3.Subtract(q24, q14), 0.5f));

                // E is the sagittal angle between the spine-base-to-ankle-midpoint line and the
                // spine-base-to-spine-shoulder line. Negative results are wrapped into 0 to 360 by
                // adding 360, so -15 becomes 345.
                double v2 = _3D_geometric.Caluculate_SagittalPlaneAngle(jointValuesAtLast3.GetPositionSphere((int)JointType.SpineBase),
                            r14,
                            jointValuesAtLast3.GetPositionSphere((int)JointType.SpineBase),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.SpineShoulder),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                if (v2 < 0)
                {
                    v2 = 360 + v2;
                }

                row.Add("お腹が前に出る（E）4");
                row.Add(v2.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();

                // F is the same measure taken from the hip midpoint instead of the spine base,
                // with the same wrap.
                v2 = _3D_geometric.Caluculate_SagittalPlaneAngle(s14,
                            r14,
                            s14,
                            jointValuesAtLast3.GetPositionSphere((int)JointType.SpineShoulder),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                if (v2 < 0)
                {
                    v2 = 360 + v2;
                }

                row.Add("お腹が前に出る（F）4");
                row.Add(v2.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();

                row.Add("肩の全額面での角度_最終姿勢4");
                {
                    // Frontal-plane angle of the left-to-right shoulder line against +X.
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderLeft),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("肩の水平面での角度_最終姿勢4");
                {
                    // Horizontal-plane angle of the same shoulder line against +X.
                    double v = _3D_geometric.Calculate_HorizontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderLeft),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));

                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("ElbowL（Z）とElbowR（Z）の差4");
                {
                    // The value is the horizontal-plane angle of the left-to-right elbow line
                    // against +X.
                    double v = _3D_geometric.Calculate_HorizontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ElbowLeft),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ElbowRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左肩関節上昇距離4");
                {
                    // The value is an angle change: the left clavicle's frontal-plane angle in the
                    // corrected pose minus the same angle in the first pose.
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(-1, 0, 0),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread) -
                            _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(-1, 0, 0),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.ShoulderLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右肩関節上昇距離4");
                {
                    // Right side with +X and the right-hand direction; again the corrected
                    // clavicle angle minus the first-pose one.
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread) -
                            _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_鎖骨上腕角度4");
                {
                    // The same shoulder angles as variant 3, since both sections read the
                    // variant-3 list.
                    double v = jointValuesAtLast3.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_鎖骨上腕角度4");
                {
                    right = jointValuesAtLast3.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderRight, (int)Microsoft.Kinect.JointType.ElbowRight, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    row.Add(right.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨上腕角度4_平均");
                {
                    left = jointValuesAtLast3.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    double v = (right + left) / 2;
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨上腕角度4_最大");
                {
                    double v = Math.Max(left, right);
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_上腕矢状面角度4");
                {
                    // Sagittal-plane angle of the shoulder-to-elbow line against a reference
                    // pointing to -Z.
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 0, -1),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderLeft),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ElbowLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);

                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_上腕矢状面体幹と比較した角度4");
                {
                    // Upper arm against the trunk: the reference runs from spine-shoulder to spine
                    // base and the measured line from shoulder to elbow. The result is wrapped
                    // into 0 to 360.
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(jointValuesAtLast3.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.SpineBase),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderLeft),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ElbowLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    if (v < 0)
                    {
                        v = 360 + v;
                    }

                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();

                row.Add("右_上腕矢状面角度4");
                {
                    // The same -Z sagittal angle for the right upper arm.
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 0, -1),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderRight),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ElbowRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);

                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_上腕矢状面体幹と比較した角度4");
                {
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(jointValuesAtLast3.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.SpineBase),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderRight),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ElbowRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    if (v < 0)
                    {
                        v = 360 + v;
                    }


                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_上腕前額面角度4");
                {
                    // Frontal-plane angle of the left upper arm against -X. The right side below
                    // uses +X and the right-hand direction.
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(-1, 0, 0),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderLeft),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ElbowLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);

                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_上腕前額面角度4");
                {
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderRight),
                            jointValuesAtLast3.GetPositionSphere((int)JointType.ElbowRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_肘の角度4");
                {
                    // The elbow angles repeat variant 3's calls on the same list.
                    double vv = jointValuesAtLast3.CheckAngle_Spheres((int)JointType.ElbowLeft, (int)JointType.ShoulderLeft, (int)JointType.WristLeft);
                    row.Add(vv.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_肘の角度4");
                {
                    double vv = jointValuesAtLast3.CheckAngle_Spheres((int)JointType.ElbowRight, (int)JointType.ShoulderRight, (int)JointType.WristRight);
                    row.Add(vv.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_鎖骨水平角度4");
                {
                    // Variant-4 clavicle angles repeat variant 3's on the same list; left and
                    // right are set again for the average and maximum rows.
                    left = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                        new OpenTK.Vector3(-1, 0, 0),
                           jointValuesAtLast3.GetPositionSphere((int)JointType.SpineShoulder),
                           jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);
                    row.Add(left.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_鎖骨水平角度4");
                {
                    right = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                        new OpenTK.Vector3(1, 0, 0),
                           jointValuesAtLast3.GetPositionSphere((int)JointType.SpineShoulder),
                           jointValuesAtLast3.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(right.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨水平角度_平均4");
                {
                    double v = (left + right) / 2;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨水平角度_最大4");
                {
                    double v = Math.Max(left, right);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                // The variant-3 list is dropped after its last use; variant 5 builds its own list.
                jointValuesAtLast3 = null;

                // Variant 5 is built like variant 3 but uses the Corrected3 shoulders from the
                // sphere intersection. If no candidate was found, .Value throws and the catch ends
                // the file.
                SpheresList jointValuesAtLast4 = r.jointsValuesAtLast2.GetCopyJointList();
                jointValuesAtLast4.ModifPositionSphere((int)JointType.ElbowRight, r.elbowR_AtLast_CorrectedByLength.X, r.elbowR_AtLast_CorrectedByLength.Y, r.elbowR_AtLast_CorrectedByLength.Z);
                jointValuesAtLast4.ModifPositionSphere((int)JointType.ElbowLeft, r.elbowL_AtLast_CorrectedByLength.X, r.elbowL_AtLast_CorrectedByLength.Y, r.elbowL_AtLast_CorrectedByLength.Z);
                jointValuesAtLast4.ModifPositionSphere((int)JointType.ShoulderRight, r.shoulderR_AtLast_Corrected3.Value.X, r.shoulderR_AtLast_Corrected3.Value.Y, r.shoulderR_AtLast_Corrected3.Value.Z);
                jointValuesAtLast4.ModifPositionSphere((int)JointType.ShoulderLeft, r.shoulderL_AtLast_Corrected3.Value.X, r.shoulderL_AtLast_Corrected3.Value.Y, r.shoulderL_AtLast_Corrected3.Value.Z);
                sp = jointValuesAtFirst.GetPositionSphere((int)JointType.SpineShoulder);
                jointValuesAtLast4.ModifPositionSphere((int)JointType.SpineShoulder, sp.X, sp.Y, sp.Z);


                // The neck rows again use the uncorrected last pose, so they match the variant-4
                // neck rows.
                row.Add("首左右傾き_最終姿勢5");
                {
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtLast.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast.GetPositionSphere((int)JointType.Head),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("首前に出ている_最終姿勢5");
                {
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtLast.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast.GetPositionSphere((int)JointType.Head),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("首前に出ている_最終姿勢フレームと初期フレームの差5");
                {
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtLast.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast.GetPositionSphere((int)JointType.Head),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread) -
                            _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.Head),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);

                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("体幹_左右の傾き_最終姿勢5");
                {
                    // Frontal trunk angle on the variant-5 list, whose spine-shoulder is again the
                    // first-pose one.
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.SpineBase),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.SpineShoulder),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("体幹_前後の傾き_最終姿勢5");
                {
                    // Sagittal trunk angle on the variant-5 list, with the left-hand direction.
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.SpineBase),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.SpineShoulder),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();

                //お腹が前に出る（C）左右の股関節と脊髄(肩)を結ぶ線の矢状面角度の平均
                double angleLstRight5 = _3D_geometric.Caluculate_SagittalPlaneAngle(
                        new OpenTK.Vector3(0, 0, 0)
                        , new OpenTK.Vector3(0, 1, 0)
                        , jointValuesAtLast4.GetPositionSphere((int)(JointType.HipRight))
                        , jointValuesAtLast4.GetPositionSphere((int)(JointType.SpineShoulder))
                        , Math.PI
                        , _3D_geometric.AngleDirection.RightHandThread);
                double angleLstLeft5 = _3D_geometric.Caluculate_SagittalPlaneAngle(
                        new OpenTK.Vector3(0, 0, 0)
                        , new OpenTK.Vector3(0, 1, 0)
                        , jointValuesAtLast4.GetPositionSphere((int)(JointType.HipLeft))
                        , jointValuesAtLast4.GetPositionSphere((int)(JointType.SpineShoulder))
                        , Math.PI
                        , _3D_geometric.AngleDirection.RightHandThread);
                double angleLstAvg5 = (angleLstRight5 + angleLstLeft5) / 2;


                row.Add("お腹が前に出る（C）5");
                row.Add(angleLstAvg5.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();

                double difference5 = angleLstAvg5 - angleFstAvg;

                row.Add("お腹が前に出る（D）5");
                row.Add(difference5.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();

                //両足首の中点と両股関節の中点
                Vector3 p15 = jointValuesAtLast4.GetPositionSphere((int)JointType.AnkleLeft);
                Vector3 p25 = jointValuesAtLast4.GetPositionSphere((int)JointType.AnkleRight);
                Vector3 r15 = Vector3.Add(p15, Vector3.Multiply(Vector3.Subtract(p25, p15), 0.5f));
                Vector3 q15 = jointValuesAtLast4.GetPositionSphere((int)JointType.HipLeft);
                Vector3 q25 = jointValuesAtLast4.GetPositionSphere((int)JointType.HipRight);
                Vector3 s15 = Vector3.Add(q15, Vector3.Multiply(Vector3.Subtract(q25, q15), 0.5f));

                // E5 is the angle between spine base to ankle midpoint and spine base to
                // spine-shoulder, wrapped into 0 to 360.
                double v3 = _3D_geometric.Caluculate_SagittalPlaneAngle(jointValuesAtLast4.GetPositionSphere((int)JointType.SpineBase),
                            r15,
                            jointValuesAtLast4.GetPositionSphere((int)JointType.SpineBase),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.SpineShoulder),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                if (v3 < 0)
                {
                    v3 = 360 + v3;
                }

                row.Add("お腹が前に出る（E）5");
                row.Add(v3.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();

                // F5 is the same measure taken from the hip midpoint.
                v3 = _3D_geometric.Caluculate_SagittalPlaneAngle(s15,
                            r15,
                            s15,
                            jointValuesAtLast4.GetPositionSphere((int)JointType.SpineShoulder),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                if (v3 < 0)
                {
                    v3 = 360 + v3;
                }

                row.Add("お腹が前に出る（F）5");
                row.Add(v3.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();

                row.Add("肩の全額面での角度_最終姿勢5");
                {
                    // Frontal-plane angle of the left-to-right Corrected3 shoulder line against
                    // +X.
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ShoulderLeft),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("肩の水平面での角度_最終姿勢5");
                {
                    // Horizontal-plane angle of the Corrected3 shoulder line against +X.
                    double v = _3D_geometric.Calculate_HorizontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ShoulderLeft),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));

                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("ElbowL（Z）とElbowR（Z）の差5");
                {
                    // Horizontal-plane angle of the elbow line. The elbows are the same
                    // length-corrected ones variant 4 used.
                    double v = _3D_geometric.Calculate_HorizontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ElbowLeft),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ElbowRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左肩関節上昇距離5");
                {
                    // Left clavicle frontal angle with the Corrected3 shoulder, minus the
                    // first-pose one.
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(-1, 0, 0),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ShoulderLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread) -
                            _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(-1, 0, 0),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.ShoulderLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右肩関節上昇距離5");
                {
                    // Right clavicle frontal angle with the Corrected3 shoulder, minus the
                    // first-pose one.
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread) -
                            _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_鎖骨上腕角度5");
                {
                    // Shoulder angle with the Corrected3 shoulder and the first-pose
                    // spine-shoulder.
                    double v = jointValuesAtLast4.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_鎖骨上腕角度5");
                {
                    right = jointValuesAtLast4.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderRight, (int)Microsoft.Kinect.JointType.ElbowRight, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    row.Add(right.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨上腕角度5_平均");
                {
                    left = jointValuesAtLast4.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    double v = (right + left) / 2;
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨上腕角度5_最大");
                {
                    double v = Math.Max(left, right);
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_上腕矢状面角度5");
                {
                    // -Z sagittal angle of the left upper arm, from the Corrected3 shoulder to the
                    // corrected elbow.
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 0, -1),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ShoulderLeft),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ElbowLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);

                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_上腕矢状面体幹と比較した角度5");
                {
                    // Left upper arm against the spine-shoulder-to-spine-base line, wrapped into 0
                    // to 360.
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(jointValuesAtLast4.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.SpineBase),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ShoulderLeft),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ElbowLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    if (v < 0)
                    {
                        v = 360 + v;
                    }

                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();

                row.Add("右_上腕矢状面角度5");
                {
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 0, -1),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ShoulderRight),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ElbowRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);

                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_上腕矢状面体幹と比較した角度5");
                {
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(jointValuesAtLast4.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.SpineBase),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ShoulderRight),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ElbowRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    if (v < 0)
                    {
                        v = 360 + v;
                    }


                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_上腕前額面角度5");
                {
                    // Frontal-plane angle of the left upper arm against -X on the variant-5 list.
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(-1, 0, 0),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ShoulderLeft),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ElbowLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);

                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_上腕前額面角度5");
                {
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ShoulderRight),
                            jointValuesAtLast4.GetPositionSphere((int)JointType.ElbowRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_肘の角度5");
                {
                    double vv = jointValuesAtLast4.CheckAngle_Spheres((int)JointType.ElbowLeft, (int)JointType.ShoulderLeft, (int)JointType.WristLeft);
                    row.Add(vv.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_肘の角度5");
                {
                    double vv = jointValuesAtLast4.CheckAngle_Spheres((int)JointType.ElbowRight, (int)JointType.ShoulderRight, (int)JointType.WristRight);
                    row.Add(vv.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_鎖骨水平角度5");
                {
                    // Variant-5 clavicle angles; left and right feed the average and maximum rows
                    // below.
                    left = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                        new OpenTK.Vector3(-1, 0, 0),
                           jointValuesAtLast4.GetPositionSphere((int)JointType.SpineShoulder),
                           jointValuesAtLast4.GetPositionSphere((int)JointType.ShoulderLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);
                    row.Add(left.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_鎖骨水平角度5");
                {
                    right = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                        new OpenTK.Vector3(1, 0, 0),
                           jointValuesAtLast4.GetPositionSphere((int)JointType.SpineShoulder),
                           jointValuesAtLast4.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(right.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨水平角度_平均5");
                {
                    double v = (left + right) / 2;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨水平角度_最大5");
                {
                    double v = Math.Max(left, right);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                // The variant-5 list is dropped; variant 6 builds its own.
                jointValuesAtLast4 = null;

                // Variant 6 puts each shoulder halfway between its Corrected2 and Corrected3
                // positions, e.g. X 1.0 and 1.4 give 1.2. Elbows and spine-shoulder are replaced
                // as in the other variants.
                SpheresList jointValuesAtLast5 = r.jointsValuesAtLast2.GetCopyJointList();
                jointValuesAtLast5.ModifPositionSphere((int)JointType.ElbowRight, r.elbowR_AtLast_CorrectedByLength.X, r.elbowR_AtLast_CorrectedByLength.Y, r.elbowR_AtLast_CorrectedByLength.Z);
                jointValuesAtLast5.ModifPositionSphere((int)JointType.ElbowLeft, r.elbowL_AtLast_CorrectedByLength.X, r.elbowL_AtLast_CorrectedByLength.Y, r.elbowL_AtLast_CorrectedByLength.Z);
                Vector3 a = r.shoulderR_AtLast_Corrected2;
                Vector3 b = r.shoulderR_AtLast_Corrected3.Value;
                Vector3 q1 = Vector3.Add(a, Vector3.Multiply(Vector3.Subtract(b, a), 0.5f));
                jointValuesAtLast5.ModifPositionSphere((int)JointType.ShoulderRight, q1.X, q1.Y, q1.Z);
                a = r.shoulderL_AtLast_Corrected2;
                b = r.shoulderL_AtLast_Corrected3.Value;
                Vector3 q2 = Vector3.Add(a, Vector3.Multiply(Vector3.Subtract(b, a), 0.5f));
                jointValuesAtLast5.ModifPositionSphere((int)JointType.ShoulderLeft, q2.X, q2.Y, q2.Z);
                sp = jointValuesAtFirst.GetPositionSphere((int)JointType.SpineShoulder);
                jointValuesAtLast5.ModifPositionSphere((int)JointType.SpineShoulder, sp.X, sp.Y, sp.Z);


                // The neck rows use the uncorrected last pose, as in variants 4 and 5.
                row.Add("首左右傾き_最終姿勢6");
                {
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtLast.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast.GetPositionSphere((int)JointType.Head),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("首前に出ている_最終姿勢6");
                {
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtLast.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast.GetPositionSphere((int)JointType.Head),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("首前に出ている_最終姿勢フレームと初期フレームの差6");
                {
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtLast.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast.GetPositionSphere((int)JointType.Head),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread) -
                            _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.Head),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);

                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("体幹_左右の傾き_最終姿勢6");
                {
                    // Frontal trunk angle on the variant-6 list, whose spine-shoulder is the
                    // first-pose one.
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.SpineBase),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.SpineShoulder),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("体幹_前後の傾き_最終姿勢6");
                {
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 1, 0),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.SpineBase),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.SpineShoulder),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();

                //お腹が前に出る（C）左右の股関節と脊髄(肩)を結ぶ線の矢状面角度の平均
                double angleLstRight6 = _3D_geometric.Caluculate_SagittalPlaneAngle(
                        new OpenTK.Vector3(0, 0, 0)
                        , new OpenTK.Vector3(0, 1, 0)
                        , jointValuesAtLast5.GetPositionSphere((int)(JointType.HipRight))
                        , jointValuesAtLast5.GetPositionSphere((int)(JointType.SpineShoulder))
                        , Math.PI
                        , _3D_geometric.AngleDirection.RightHandThread);
                double angleLstLeft6 = _3D_geometric.Caluculate_SagittalPlaneAngle(
                        new OpenTK.Vector3(0, 0, 0)
                        , new OpenTK.Vector3(0, 1, 0)
                        , jointValuesAtLast5.GetPositionSphere((int)(JointType.HipLeft))
                        , jointValuesAtLast5.GetPositionSphere((int)(JointType.SpineShoulder))
                        , Math.PI
                        , _3D_geometric.AngleDirection.RightHandThread);
                double angleLstAvg6 = (angleLstRight6 + angleLstLeft6) / 2;


                row.Add("お腹が前に出る（C）6");
                row.Add(angleLstAvg6.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();

                double difference6 = angleLstAvg6 - angleFstAvg;

                row.Add("お腹が前に出る（D）6");
                row.Add(difference6.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();

                //両足首の中点と両股関節の中点
                Vector3 p16 = jointValuesAtLast5.GetPositionSphere((int)JointType.AnkleLeft);
                Vector3 p26 = jointValuesAtLast5.GetPositionSphere((int)JointType.AnkleRight);
                Vector3 r16 = Vector3.Add(p16, Vector3.Multiply(Vector3.Subtract(p26, p16), 0.5f));
                Vector3 q16 = jointValuesAtLast5.GetPositionSphere((int)JointType.HipLeft);
                Vector3 q26 = jointValuesAtLast5.GetPositionSphere((int)JointType.HipRight);
                Vector3 s16 = Vector3.Add(q16, Vector3.Multiply(Vector3.Subtract(q26, q16), 0.5f));

                // E6 is the angle between spine base to ankle midpoint and spine base to
                // spine-shoulder, wrapped into 0 to 360.
                double v4 = _3D_geometric.Caluculate_SagittalPlaneAngle(jointValuesAtLast5.GetPositionSphere((int)JointType.SpineBase),
                            r16,
                            jointValuesAtLast5.GetPositionSphere((int)JointType.SpineBase),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.SpineShoulder),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                if (v4 < 0)
                {
                    v4 = 360 + v4;
                }

                row.Add("お腹が前に出る（E）6");
                row.Add(v4.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();

                // F6 is the same measure taken from the hip midpoint.
                v4 = _3D_geometric.Caluculate_SagittalPlaneAngle(s16,
                            r16,
                            s16,
                            jointValuesAtLast5.GetPositionSphere((int)JointType.SpineShoulder),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                if (v4 < 0)
                {
                    v4 = 360 + v4;
                }

                row.Add("お腹が前に出る（F）6");
                row.Add(v4.ToString("N3"));
                writer.WriteRow(row);
                row.Clear();

                row.Add("肩の全額面での角度_最終姿勢6");
                {
                    // Frontal-plane angle of the line between the two midpoint shoulders against
                    // +X.
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ShoulderLeft),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("肩の水平面での角度_最終姿勢6");
                {
                    double v = _3D_geometric.Calculate_HorizontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ShoulderLeft),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));

                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("ElbowL（Z）とElbowR（Z）の差6");
                {
                    // Horizontal-plane angle of the elbow line; the elbows match variants 4 and 5.
                    double v = _3D_geometric.Calculate_HorizontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ElbowLeft),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ElbowRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左肩関節上昇距離6");
                {
                    // Left clavicle frontal angle with the midpoint shoulder, minus the first-pose
                    // one.
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(-1, 0, 0),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ShoulderLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread) -
                            _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(-1, 0, 0),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.ShoulderLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右肩関節上昇距離6");
                {
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread) -
                            _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtFirst.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_鎖骨上腕角度6");
                {
                    // Shoulder angle with the midpoint shoulder and the first-pose spine-shoulder.
                    double v = jointValuesAtLast5.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_鎖骨上腕角度6");
                {
                    right = jointValuesAtLast5.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderRight, (int)Microsoft.Kinect.JointType.ElbowRight, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    row.Add(right.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨上腕角度6_平均");
                {
                    left = jointValuesAtLast5.CheckAngle_Spheres((int)Microsoft.Kinect.JointType.ShoulderLeft, (int)Microsoft.Kinect.JointType.ElbowLeft, (int)Microsoft.Kinect.JointType.SpineShoulder);
                    double v = (right + left) / 2;
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨上腕角度6_最大");
                {
                    double v = Math.Max(left, right);
                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_上腕矢状面角度6");
                {
                    // -Z sagittal angle of the left upper arm from the midpoint shoulder.
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 0, -1),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ShoulderLeft),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ElbowLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);

                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_上腕矢状面体幹と比較した角度6");
                {
                    // Left upper arm against the trunk line, wrapped into 0 to 360.
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(jointValuesAtLast5.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.SpineBase),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ShoulderLeft),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ElbowLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    if (v < 0)
                    {
                        v = 360 + v;
                    }

                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();

                row.Add("右_上腕矢状面角度6");
                {
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(0, 0, -1),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ShoulderRight),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ElbowRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);

                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_上腕矢状面体幹と比較した角度6");
                {
                    double v = _3D_geometric.Caluculate_SagittalPlaneAngle(jointValuesAtLast5.GetPositionSphere((int)JointType.SpineShoulder),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.SpineBase),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ShoulderRight),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ElbowRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    // The same wrap into 0 to 360, written without braces.
                    if (v < 0)
                        v = 360 + v;

                    row.Add(v.ToString("N2"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_上腕前額面角度6");
                {
                    // Frontal-plane angle of the left upper arm against -X on the variant-6 list.
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(-1, 0, 0),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ShoulderLeft),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ElbowLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);

                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_上腕前額面角度6");
                {
                    double v = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ShoulderRight),
                            jointValuesAtLast5.GetPositionSphere((int)JointType.ElbowRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_肘の角度6");
                {
                    double vv = jointValuesAtLast5.CheckAngle_Spheres((int)JointType.ElbowLeft, (int)JointType.ShoulderLeft, (int)JointType.WristLeft);
                    row.Add(vv.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_肘の角度6");
                {
                    double vv = jointValuesAtLast5.CheckAngle_Spheres((int)JointType.ElbowRight, (int)JointType.ShoulderRight, (int)JointType.WristRight);
                    row.Add(vv.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左_鎖骨水平角度6");
                {
                    // Variant-6 clavicle angles, feeding the last average and maximum rows.
                    left = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                        new OpenTK.Vector3(-1, 0, 0),
                           jointValuesAtLast5.GetPositionSphere((int)JointType.SpineShoulder),
                           jointValuesAtLast5.GetPositionSphere((int)JointType.ShoulderLeft),
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);
                    row.Add(left.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("右_鎖骨水平角度6");
                {
                    right = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                        new OpenTK.Vector3(1, 0, 0),
                           jointValuesAtLast5.GetPositionSphere((int)JointType.SpineShoulder),
                           jointValuesAtLast5.GetPositionSphere((int)JointType.ShoulderRight),
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);
                    row.Add(right.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨水平角度_平均6");
                {
                    double v = (left + right) / 2;
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                row.Add("左右_鎖骨水平角度_最大6");
                {
                    double v = Math.Max(left, right);
                    row.Add(v.ToString("N3"));
                }
                writer.WriteRow(row);
                row.Clear();
                jointValuesAtLast5 = null;


            }
            catch
            (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                return;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }

        }


        //深度マッピングを使って、基準点に一番近い場所を求める
        Vector3? findHorizontalContour(ushort[] data, Microsoft.Kinect.PointF[] depthFrameToCameraSpaceTable, Vector3 referencePoint, bool searchForPositiveDirection, ushort searchDepthRange)
        {
            int x;
            int y;
            int idx;
            ushort depth;
            float depthInMeters;

            // Window bounds in mm. A reference Z of 2.0 m with range 1000 gives 1000 to 3000; at
            // 1.5 m the lower bound of 500 is raised to 1000.
            ushort searchMaxDepth = (ushort)((referencePoint.Z * 1000) + searchDepthRange);
            ushort searchMinDepth = (ushort)Math.Max(1000f, (referencePoint.Z * 1000) - searchDepthRange);

            Microsoft.Kinect.PointF dfp;
            Vector3 dfv;
            double distance;
            double nearDistance = -1;
            int nearX = 0;
            int nearY = 0;
            Vector3? nearPoint = null;
            for (y = 0; y < 424; y++)
            {
                for (x = 0; x < 512; x++)
                {
                    idx = (y * 512 + x);
                    // data must hold at least 512 × 424 values laid out row by row, so idx = y ×
                    // 512 + x.
                    depth = data[idx];
                    if (searchMinDepth <= depth && depth <= searchMaxDepth)
                    {
                        dfp = depthFrameToCameraSpaceTable[idx];
                        depthInMeters = depth * 0.001f;
                        // The table holds X and Y per unit of depth, so multiplying by the depth
                        // in metres gives camera-space coordinates; Z is the depth itself.
                        dfv = new Vector3(dfp.X * depthInMeters, dfp.Y * depthInMeters, depthInMeters);
                        // Squared distance in X and Y only, so Z has no effect on which pixel
                        // counts as nearest.
                        distance = Math.Pow(dfv.X - referencePoint.X, 2) + Math.Pow(dfv.Y - referencePoint.Y, 2);

                        // -1 means no candidate yet. On a tie the earlier pixel in scan order is
                        // kept.
                        if (nearDistance == -1 || distance < nearDistance)
                        {
                            nearDistance = distance;
                            nearX = x;
                            nearY = y;
                            nearPoint = dfv;
                        }
                    }
                }
            }

            if (nearPoint == null)
                return null;
            //近傍点から外側方向に深度が続く限り追跡して、最も体幹から離れた場所を見つける
            x = nearX;
            Vector3? farPoint = null;
            // The first step reads the nearest pixel itself, which is always inside the window. A
            // non-null nearPoint therefore always gives a non-null result.
            do
            {
                idx = (nearY * 512 + x);
                depth = data[idx];
                // The walk ends on the first pixel outside the depth window and returns the last
                // point inside it.
                if (depth < searchMinDepth || searchMaxDepth < depth)
                    return farPoint;

                dfp = depthFrameToCameraSpaceTable[idx];
                depthInMeters = depth * 0.001f;
                farPoint = new Vector3(dfp.X * depthInMeters, dfp.Y * depthInMeters, depthInMeters);

                if (searchForPositiveDirection)
                    x++;
                else
                    x--;


            } while (0 <= x && x < 512);

            // Reaching the image edge returns the point at the outermost column.
            return farPoint;
        }

        /// <summary>
        /// Applies a square median filter of filterSize to the 512 by 424 depth image and returns a
        /// new array, leaving data unchanged. Near the borders the window is clipped; with
        /// filterSize 5 the pixel at column 1 of row 0 uses 3 rows by 4 columns, 12 values. Zero
        /// depths count like any other value.
        /// </summary>
        ushort[] depthMedianFilter(ushort[] data, int filterSize)
        {
            // filterSize 5 gives margin 2, a 5 by 5 window centred on each pixel. An even size
            // rounds down, so 4 gives margin 1.
            int margin = (filterSize - 1) / 2;
            ushort[] filteredData = new ushort[data.Length];

            List<double> medianValues = new List<double>();

            for (int y = 0; y < 424; y++)
            {
                for (int x = 0; x < 512; x++)
                {
                    medianValues.Clear();
                    for (int yi = y - margin, endYi = y + margin; yi <= endYi; yi++)
                    {
                        if (0 <= yi && yi < 424)
                        {
                            for (int yx = x - margin, endYx = x + margin; yx <= endYx; yx++)
                            {
                                if (0 <= yx && yx < 512)
                                {
                                    medianValues.Add(data[yi * 512 + yx]);
                                }
                            }
                        }
                    }

                    // The median is a double, and the cast to ushort drops any fraction.
                    filteredData[y * 512 + x] = (ushort)MathNet.Numerics.Statistics.Statistics.Median(medianValues);
                }
            }

            return filteredData;
        }


        /// <summary>
        /// Last result of GetJointValues, kept by RecordMaxScore.
        /// </summary>
        GetJointValues_Return _positions;

        /// <param name="path">入力ファイル名</param>
        private GetJointValues_Return GetJointValues(string path)
        {
            GetJointValues_Return _return1 = new GetJointValues_Return();

            FileStream fs_body_data = null, fs_depth_data = null;
            long timeStamp = 0, numRealFrameRecived = 0;
            TimeSpan frameTimeSpan = TimeSpan.Zero;
            Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
            ushort numBody3D = 0;
            List<IReadOnlyDictionary<JointType, Joint>> listOfjoints3D = new List<IReadOnlyDictionary<JointType, Joint>>(); //3D
            List<HandState> listHandLeftState3D = new List<HandState>();
            List<HandState> listHandRightState3D = new List<HandState>();
            List<IReadOnlyDictionary<JointType, JointOrientation>> listJointOrientations3D = new List<IReadOnlyDictionary<JointType, JointOrientation>>();
            SpheresList jointsValues = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

            List<long> listFilePosition_body_data = new List<long>(), listFilePosition_depth_data = new List<long>();
            long startFrame = 0;
            long endFrame = 0;

            try
            {
                //スケルトンファイル名を取得
                string fileNameCore = (path.Substring(path.LastIndexOf('\\') + 1, 21));

                //ボディファイル
                byte Version = 0;
                // Version is passed by reference to the open call and used for every later body
                // frame read.
                string filePath = Path.Combine(path, "Kinect-Body-" + fileNameCore + ".kb");

                long numRecord = BodyFile.PlayFileGeneric_Open(filePath, ref fs_body_data, ref listFilePosition_body_data, ref Version);

                //始めと終わりの指定がある
                FileStateSave fileStateSave = new FileStateSave(path + @"\FileState.info");

                // A start and end stored in FileState.info are used only when both are zero or
                // above. Otherwise the whole recording is scanned, and endFrame becomes the last
                // record index returned by the open call.
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    startFrame = fileStateSave.fileStateInfo.Start_Frame;
                    endFrame = fileStateSave.fileStateInfo.End_Frame;
                }
                else //フルレンジ
                {
                    startFrame = 0;
                    endFrame = numRecord;
                }
                //デプスファイル
                string depthfileName = Path.Combine(path, "Kinect-Depth-" + fileNameCore + ".kd");
                // Version2 receives the depth file's version and is used for every depth frame
                // read.
                byte Version2 = 0;
                BodyFile.PlayFileDepthGeneric_Open(depthfileName, ref fs_depth_data, ref listFilePosition_depth_data, ref Version2);

                // The depth scans below convert pixels through
                // File_Mapping.depthFrameToCameraSpaceTable1_play2.
                File_Mapping.Open_Play2_DepthToSpaceTable(path);                

                // Shared by the lambda and the loops below; each frame read sets it again.
                short activeBody = 0;

                // Reads one frame into the shared lists, picks a body, and loads it into
                // jointsValues as a side effect. It returns true only when that body's wrists,
                // elbows, shoulders, spine-shoulder, neck and head are all Tracked. A negative
                // body index returns false.
                Func<long, bool> ValidateFrame = (frame) =>
                {
                    fs_body_data.Seek(listFilePosition_body_data[(int)frame], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(Version, fs_body_data, ref timeStamp, ref numRealFrameRecived, ref frameTimeSpan, ref floorClipPlane, ref numBody3D, listOfjoints3D, listHandLeftState3D, listHandRightState3D, listJointOrientations3D);
                    activeBody = KinectDrive.CalculateBodyID(typeScreen, listOfjoints3D);
                    if (activeBody < 0)
                        return false;
                    MeasureHelper.Charge_NewJointsValues(ref jointsValues, floorClipPlane, listOfjoints3D
                       , listHandLeftState3D, listHandRightState3D, activeBody);
                    if (listOfjoints3D[activeBody][JointType.WristLeft].TrackingState == TrackingState.Tracked
                        && listOfjoints3D[activeBody][JointType.WristRight].TrackingState == TrackingState.Tracked
                        && listOfjoints3D[activeBody][JointType.ElbowLeft].TrackingState == TrackingState.Tracked
                        && listOfjoints3D[activeBody][JointType.ElbowRight].TrackingState == TrackingState.Tracked
                        && listOfjoints3D[activeBody][JointType.ShoulderLeft].TrackingState == TrackingState.Tracked
                        && listOfjoints3D[activeBody][JointType.ShoulderRight].TrackingState == TrackingState.Tracked
                        && listOfjoints3D[activeBody][JointType.SpineShoulder].TrackingState == TrackingState.Tracked
                        && listOfjoints3D[activeBody][JointType.Neck].TrackingState == TrackingState.Tracked
                        && listOfjoints3D[activeBody][JointType.Head].TrackingState == TrackingState.Tracked
                        )
                    {
                        return true;
                    }
                    return false;
                };



                // If no frame validates, the first pose falls back to startFrame. This forward
                // search stops before endFrame.
                long validStartFrame = startFrame;
                for (long frame = startFrame; frame < endFrame; frame++)
                {
                    if (ValidateFrame(frame))
                    {
                        validStartFrame = frame;
                        break;
                    }
                }





                // Math.Max with 1 keeps index 0 from being read: a valid start at frame 0 reads
                // frame 1 instead, while any later frame is read as found.
                fs_body_data.Seek(listFilePosition_body_data[Math.Max((int)validStartFrame, 1)], SeekOrigin.Begin);
                BodyFile.PlayFileGeneric_GetFrame(Version, fs_body_data, ref timeStamp, ref numRealFrameRecived, ref frameTimeSpan, ref floorClipPlane, ref numBody3D, listOfjoints3D, listHandLeftState3D, listHandRightState3D, listJointOrientations3D);
                activeBody = KinectDrive.CalculateBodyID(typeScreen, listOfjoints3D);
                // jointsValuesAtFirst is filled from this frame, and every first-against-last
                // metric uses it.
                MeasureHelper.Charge_NewJointsValues(ref _return1.jointsValuesAtFirst, floorClipPlane, listOfjoints3D
                       , listHandLeftState3D, listHandRightState3D, activeBody);



                // Backward search from endFrame inclusive. The first frame that validates becomes
                // bestFrame, which stays -1 if none does.
                for (long frame = endFrame; frame >= startFrame; frame--)
                {
                    if (ValidateFrame(frame))
                    {
                        _return1.bestFrame = frame;
                        break;
                    }
                }

                long lastAvailableFrame;
                // Without a valid frame, the last pose is read from endFrame.
                if (_return1.bestFrame == -1)
                    lastAvailableFrame = endFrame;
                else
                    lastAvailableFrame = _return1.bestFrame;



                fs_body_data.Seek(listFilePosition_body_data[(int)lastAvailableFrame], SeekOrigin.Begin);
                BodyFile.PlayFileGeneric_GetFrame(Version, fs_body_data, ref timeStamp, ref numRealFrameRecived, ref frameTimeSpan, ref floorClipPlane, ref numBody3D, listOfjoints3D, listHandLeftState3D, listHandRightState3D, listJointOrientations3D);
                activeBody = KinectDrive.CalculateBodyID(typeScreen, listOfjoints3D);
                MeasureHelper.Charge_NewJointsValues(ref _return1.jointsValuesAtLast, floorClipPlane, listOfjoints3D
                       , listHandLeftState3D, listHandRightState3D, activeBody);

                // Baselines for the clavicle rise. Each stays null until its arm first reaches a
                // non-negative frontal angle.
                double? sholderR = null;
                double? sholderL = null;
                for (long frame = startFrame; frame <= endFrame; frame++)
                {
                    fs_body_data.Seek(listFilePosition_body_data[(int)frame], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(Version, fs_body_data, ref timeStamp, ref numRealFrameRecived, ref frameTimeSpan, ref floorClipPlane, ref numBody3D, listOfjoints3D, listHandLeftState3D, listHandRightState3D, listJointOrientations3D);

                    if (numBody3D > 0)
                    {
                        activeBody = KinectDrive.CalculateBodyID(typeScreen, listOfjoints3D);
                        MeasureHelper.Charge_NewJointsValues(ref jointsValues, floorClipPlane, listOfjoints3D
                               , listHandLeftState3D, listHandRightState3D, activeBody);

                        //左腕の挙上角度から左肩の上昇角度の最大値を求める
                        double left = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                        new OpenTK.Vector3(-1, 0, 0),
                        jointsValues.GetPositionSphere((int)JointType.ShoulderLeft),
                        jointsValues.GetPositionSphere((int)JointType.HandLeft),
                        Math.PI,
                        _3D_geometric.AngleDirection.LeftHandThread);
                        // The first frame with a non-negative arm angle fixes the baseline
                        // clavicle angle, from spine-shoulder to shoulder.
                        if (sholderL == null)
                        {
                            if (0d <= left)
                            {
                                sholderL = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                                    new OpenTK.Vector3(-1, 0, 0),
                                    jointsValues.GetPositionSphere((int)JointType.SpineShoulder),
                                    jointsValues.GetPositionSphere((int)JointType.ShoulderLeft),
                                    Math.PI,
                                    _3D_geometric.AngleDirection.LeftHandThread);
                            }
                        }
                        else
                        {
                            // After that, only frames with the arm between 0 and 70 degrees count,
                            // and the largest clavicle angle minus the baseline is kept. The
                            // maximum starts at 0, so the result is never negative. A baseline of
                            // 10 and a later 16 give 6.
                            if (0d <= left && left <= 70d)
                            {
                                double now = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                                    new OpenTK.Vector3(-1, 0, 0),
                                    jointsValues.GetPositionSphere((int)JointType.SpineShoulder),
                                    jointsValues.GetPositionSphere((int)JointType.ShoulderLeft),
                                    Math.PI,
                                    _3D_geometric.AngleDirection.LeftHandThread);
                                double sub = now - sholderL.Value;
                                if (_return1.sholderLeftRigingAngle < sub)
                                {
                                    _return1.sholderLeftRigingAngle = sub;
                                }
                            }
                        }

                        //右腕の挙上角度から右肩の上昇角度の最大値を求める
                        double right = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                        new OpenTK.Vector3(1, 0, 0),
                        jointsValues.GetPositionSphere((int)JointType.ShoulderRight),
                        jointsValues.GetPositionSphere((int)JointType.HandRight),
                        Math.PI,
                        _3D_geometric.AngleDirection.RightHandThread);
                        if (sholderR == null)
                        {
                            if (0d <= right)
                            {
                                sholderR = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                                    new OpenTK.Vector3(1, 0, 0),
                                    jointsValues.GetPositionSphere((int)JointType.SpineShoulder),
                                    jointsValues.GetPositionSphere((int)JointType.ShoulderRight),
                                    Math.PI,
                                    _3D_geometric.AngleDirection.RightHandThread);
                            }
                        }
                        else
                        {
                            if (0d <= right && right <= 70d)
                            {
                                double now = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                                new OpenTK.Vector3(1, 0, 0),
                                jointsValues.GetPositionSphere((int)JointType.SpineShoulder),
                                jointsValues.GetPositionSphere((int)JointType.ShoulderRight),
                                Math.PI,
                                _3D_geometric.AngleDirection.RightHandThread);
                                double sub = now - sholderR.Value;
                                if (_return1.sholderRightRigingAngle < sub)
                                {
                                    _return1.sholderRightRigingAngle = sub;
                                }
                            }
                        }
                    }
                }

                //終わりから最終姿勢フレーム2を探す
                for (long frame = endFrame; frame >= startFrame; frame--)
                {
                    fs_body_data.Seek(listFilePosition_body_data[(int)frame], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(Version, fs_body_data, ref timeStamp, ref numRealFrameRecived, ref frameTimeSpan, ref floorClipPlane, ref numBody3D, listOfjoints3D, listHandLeftState3D, listHandRightState3D, listJointOrientations3D);
                    activeBody = KinectDrive.CalculateBodyID(typeScreen, listOfjoints3D);
                    if (activeBody < 0)
                        continue;
                    MeasureHelper.Charge_NewJointsValues(ref jointsValues, floorClipPlane, listOfjoints3D
                           , listHandLeftState3D, listHandRightState3D, activeBody);

                    if (listOfjoints3D[activeBody][JointType.WristLeft].TrackingState == TrackingState.Tracked && 
                     listOfjoints3D[activeBody][JointType.WristRight].TrackingState == TrackingState.Tracked && 
                     listOfjoints3D[activeBody][JointType.ElbowLeft].TrackingState == TrackingState.Tracked && 
                     listOfjoints3D[activeBody][JointType.ElbowRight].TrackingState == TrackingState.Tracked && 
                     listOfjoints3D[activeBody][JointType.ShoulderLeft].TrackingState == TrackingState.Tracked && 
                     listOfjoints3D[activeBody][JointType.ShoulderRight].TrackingState == TrackingState.Tracked && 
                     listOfjoints3D[activeBody][JointType.SpineShoulder].TrackingState == TrackingState.Tracked && 
                     listOfjoints3D[activeBody][JointType.Neck].TrackingState == TrackingState.Tracked)
                    {
                        _return1.bestFrame2 = frame;
                        break;
                    }




                }

                // Without a qualifying frame, the second pose is read from endFrame.
                if (_return1.bestFrame2 == -1)
                    lastAvailableFrame = endFrame;
                else
                    lastAvailableFrame = _return1.bestFrame2;



                fs_body_data.Seek(listFilePosition_body_data[(int)lastAvailableFrame], SeekOrigin.Begin);
                BodyFile.PlayFileGeneric_GetFrame(Version, fs_body_data, ref timeStamp, ref numRealFrameRecived, ref frameTimeSpan, ref floorClipPlane, ref numBody3D, listOfjoints3D, listHandLeftState3D, listHandRightState3D, listJointOrientations3D);
                activeBody = KinectDrive.CalculateBodyID(typeScreen, listOfjoints3D);
                MeasureHelper.Charge_NewJointsValues(ref _return1.jointsValuesAtLast2, floorClipPlane, listOfjoints3D
                   , listHandLeftState3D, listHandRightState3D, activeBody);

                KinectDrive.FrameDepth depthFrame = default(KinectDrive.FrameDepth);

                // Each accepted frame adds to a lower and an upper list together, so index i in
                // both lists refers to the same frame.
                List<float> listUpperLengthR = new List<float>();
                List<float> listLowerLengthR = new List<float>();
                List<float> listUpperLengthL = new List<float>();
                List<float> listLowerLengthL = new List<float>();




                // Length pass. For each frame with a body it finds the depth point just beyond
                // each hand tip. On frames whose arm angle is in the accepted band, it records
                // forearm and upper-arm lengths in metres.
                for (long frame = startFrame; frame <= endFrame; frame++)
                {
                    fs_body_data.Seek(listFilePosition_body_data[(int)frame], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(Version, fs_body_data, ref timeStamp, ref numRealFrameRecived, ref frameTimeSpan, ref floorClipPlane, ref numBody3D, listOfjoints3D, listHandLeftState3D, listHandRightState3D, listJointOrientations3D);
                    if (numBody3D > 0)
                    {
                        activeBody = KinectDrive.CalculateBodyID(typeScreen, listOfjoints3D);
                        MeasureHelper.Charge_NewJointsValues(ref jointsValues, floorClipPlane, listOfjoints3D
                    , listHandLeftState3D, listHandRightState3D, activeBody);

                        Vector3 shoulder_R = jointsValues.GetPositionSphere((int)JointType.ShoulderRight);
                        Vector3 shoulder_L = jointsValues.GetPositionSphere((int)JointType.ShoulderLeft);
                        Vector3 elbow_R = jointsValues.GetPositionSphere((int)JointType.ElbowRight);
                        Vector3 elbow_L = jointsValues.GetPositionSphere((int)JointType.ElbowLeft);
                        Vector3 handTip_R = jointsValues.GetPositionSphere((int)JointType.HandTipRight);
                        Vector3 handTip_L = jointsValues.GetPositionSphere((int)JointType.HandTipLeft);

                        // check_R is false for arm angles from -70 up to but not including 0, and
                        // true above 0 up to 90. Any other angle, exactly 0 included, leaves it
                        // null. Only false frames add lengths.
                        bool? check_R = null;

                        double degreeShRElR = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(1, 0, 0),
                            shoulder_R,
                            handTip_R,
                            Math.PI,
                            _3D_geometric.AngleDirection.RightHandThread);


                        if (-70d <= degreeShRElR && degreeShRElR < 0d)

                        {
                            check_R = false;

                        }
                        else if (0d < degreeShRElR && degreeShRElR <= 90d)
                        {
                            check_R = true;
                        }

                        bool? check_L = null;
                        double degreeShLElL = _3D_geometric.Caluculate_FrontalPlaneAngle(new OpenTK.Vector3(0, 0, 0),
                            new OpenTK.Vector3(-1, 0, 0),
                            shoulder_L,
                            handTip_L,
                            Math.PI,
                            _3D_geometric.AngleDirection.LeftHandThread);


                        if (-70d <= degreeShLElL && degreeShLElL < 0d)

                        {
                            check_L = false;

                        }
                        else if (0d < degreeShLElL && degreeShLElL <= 90d)
                        {
                            check_L = true;
                        }
                        //デプス座標(メートル)に合わせて1/10にする
                        shoulder_R = Vector3.Divide(shoulder_R, 10f);
                        elbow_R = Vector3.Divide(elbow_R, 10f);
                        handTip_R = Vector3.Divide(handTip_R, 10f);
                        shoulder_L = Vector3.Divide(shoulder_L, 10f);
                        elbow_L = Vector3.Divide(elbow_L, 10f);
                        handTip_L = Vector3.Divide(handTip_L, 10f);

                        //右手先を前腕の方向に延長した探索点
                        Vector3 cwr_positionA = Vector3.Subtract(handTip_R, elbow_R);
                        cwr_positionA.Normalize();
                        cwr_positionA = Vector3.Multiply(cwr_positionA, 0.1f);
                        Vector3 cwr_searchPosition = Vector3.Add(handTip_R, cwr_positionA);

                        //左手先を前腕の方向に延長した探索点
                        Vector3 cwl_positionA = Vector3.Subtract(handTip_L, elbow_L);
                        cwl_positionA.Normalize();
                        cwl_positionA = Vector3.Multiply(cwl_positionA, 0.1f);
                        Vector3 cwl_searchPosition = Vector3.Add(handTip_L, cwl_positionA);

                        //探索点に最も近いデプス点を求める
                        fs_depth_data.Seek(listFilePosition_depth_data[(int)frame], SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrameDepth(Version2, ref depthFrame, fs_depth_data, ref timeStamp);
                        ushort[] depthData = depthFrame.data;
                        // Depth window of ±200 mm around the search point; Z 2.0 m gives 1800 to
                        // 2200 mm.
                        ushort searchMaxDepthR = (ushort)(cwr_searchPosition.Z * 1000 + 200);
                        ushort searchMinDepthR = (ushort)(cwr_searchPosition.Z * 1000 - 200);
                        ushort searchMaxDepthL = (ushort)(cwl_searchPosition.Z * 1000 + 200);
                        ushort searchMinDepthL = (ushort)(cwl_searchPosition.Z * 1000 - 200);
                        double nearDistanceR = -1;
                        Vector3? closestPointR = null;
                        double nearDistanceL = -1;
                        Vector3? closestPointL = null;
                        // One pass over the image serves both hands, and a pixel can match both
                        // windows. Nearest here means the smallest full 3D squared distance,
                        // unlike the X-Y distance in findHorizontalContour.
                        for (int y = 0; y < 424; y++)
                        {
                            for (int x = 0; x < 512; x++)
                            {
                                int idx = y * 512 + x;
                                ushort depth = depthData[idx];
                                if (searchMinDepthR <= depth && depth <= searchMaxDepthR)
                                {
                                    Microsoft.Kinect.PointF dfp = File_Mapping.depthFrameToCameraSpaceTable1_play2[idx];
                                    float depthInMeters = depth * 0.001f;
                                    Vector3 dfv = new Vector3(dfp.X * depthInMeters, dfp.Y * depthInMeters, depthInMeters);
                                    double distance = Vector3.Subtract(cwr_searchPosition, dfv).LengthSquared;
                                    if (nearDistanceR == -1 || distance < nearDistanceR)
                                    {
                                        nearDistanceR = distance;
                                        closestPointR = dfv;
                                    }
                                }
                                if (searchMinDepthL <= depth && depth <= searchMaxDepthL)
                                {
                                    Microsoft.Kinect.PointF dfp = File_Mapping.depthFrameToCameraSpaceTable1_play2[idx];
                                    float depthInMeters = depth * 0.001f;
                                    Vector3 dfv = new Vector3(dfp.X * depthInMeters, dfp.Y * depthInMeters, depthInMeters);
                                    double distance = Vector3.Subtract(cwl_searchPosition, dfv).LengthSquared;
                                    if (nearDistanceL == -1 || distance < nearDistanceL)
                                    {
                                        nearDistanceL = distance;
                                        closestPointL = dfv;
                                    }
                                }
                            }
                        }

                        if (check_R != null)
                        {
                            if (false == check_R.Value && closestPointR != null)
                            {

                                // Forearm runs from the elbow to the found depth point and upper
                                // arm from shoulder to elbow, both in metres.
                                listLowerLengthR.Add(Vector3.Subtract(closestPointR.Value, elbow_R).Length);
                                listUpperLengthR.Add(Vector3.Subtract(elbow_R, shoulder_R).Length);

                            }
                        }

                        if (check_L != null)
                        {
                            if (false == check_L.Value && closestPointL != null)
                            {
                                listLowerLengthL.Add(Vector3.Subtract(closestPointL.Value, elbow_L).Length);
                                listUpperLengthL.Add(Vector3.Subtract(elbow_L, shoulder_L).Length);
                            }
                        }

                        // Scaled back by 10 into skeleton units before being stored.
                        if (closestPointR != null)
                        {
                            closestPointR = Vector3.Multiply(closestPointR.Value, 10f);
                        }
                        if (closestPointL != null)
                        {
                            closestPointL = Vector3.Multiply(closestPointL.Value, 10f);
                        }

                        // Only the frame equal to bestFrame2 supplies the hand points for the
                        // elbow correction. If no frame matches, they stay null.
                        if (_return1.bestFrame2 == frame)
                        {
                            _return1.closestPointRAtBestFrame2 = closestPointR;
                            _return1.closestPointLAtBestFrame2 = closestPointL;
                        }



                    }





                }
                // Longest whole-arm length over all accepted frames.
                float lengthS_R = 0;
                for (int i = 0, l = listLowerLengthR.Count; i < l; i++)
                {
                    float sD = listLowerLengthR[i] + listUpperLengthR[i];
                    if (lengthS_R < sD)
                    {
                        lengthS_R = sD;
                    }
                }
                float lengthS_L = 0;
                for (int i = 0, l = listLowerLengthL.Count; i < l; i++)
                {
                    float sD = listLowerLengthL[i] + listUpperLengthL[i];
                    if (lengthS_L < sD)
                    {
                        lengthS_L = sD;
                    }
                }


                // The longest total is split in the ratio of the averages. A total of 0.60 with
                // averages 0.25 and 0.30 gives forearm 0.60 × 0.25 / 0.55 ≈ 0.273 and upper arm ≈
                // 0.327. Average on an empty list throws, and the catch then ends the method.
                _return1.lowerArmLengthR = lengthS_R * listLowerLengthR.Average() / (listLowerLengthR.Average() + listUpperLengthR.Average());
                _return1.upperArmLengthR = lengthS_R * listUpperLengthR.Average() / (listLowerLengthR.Average() + listUpperLengthR.Average());

                _return1.lowerArmLengthL = lengthS_L * listLowerLengthL.Average() / (listLowerLengthL.Average() + listUpperLengthL.Average());
                _return1.upperArmLengthL = lengthS_L * listUpperLengthL.Average() / (listLowerLengthL.Average() + listUpperLengthL.Average());


                // First-pose shoulders are scaled by 0.1 into depth-camera metres for the outline
                // search.
                Vector3 shoulder_r1 = _return1.jointsValuesAtFirst.GetPositionSphere((int)JointType.ShoulderRight);
                Vector3 shoulder_l1 = _return1.jointsValuesAtFirst.GetPositionSphere((int)JointType.ShoulderLeft);
                shoulder_r1 = Vector3.Multiply(shoulder_r1, 0.1f);
                shoulder_l1 = Vector3.Multiply(shoulder_l1, 0.1f);
                //デプスデータにスムージングを適用する
                fs_depth_data.Seek(listFilePosition_depth_data[(int)startFrame], SeekOrigin.Begin);
                BodyFile.PlayFileGeneric_GetFrameDepth(Version2, ref depthFrame, fs_depth_data, ref timeStamp);
                ushort[] dataDepthStay = depthMedianFilter(depthFrame.data, 5);
                Vector3? horizontalContourR_AtFisrt_precise = findHorizontalContour(dataDepthStay, File_Mapping.depthFrameToCameraSpaceTable1_play2, shoulder_r1, true, 1000);
                Vector3? horizontalContourL_AtFisrt_precise = findHorizontalContour(dataDepthStay, File_Mapping.depthFrameToCameraSpaceTable1_play2, shoulder_l1, false, 1000);

                Vector3 shoulder_r2 = _return1.jointsValuesAtLast2.GetPositionSphere((int)JointType.ShoulderRight);
                Vector3 shoulder_l2 = _return1.jointsValuesAtLast2.GetPositionSphere((int)JointType.ShoulderLeft);
                shoulder_r2 = Vector3.Multiply(shoulder_r2, 0.1f);
                shoulder_l2 = Vector3.Multiply(shoulder_l2, 0.1f);
                //デプスデータにスムージングを適用する
                fs_depth_data.Seek(listFilePosition_depth_data[(int)_return1.bestFrame2], SeekOrigin.Begin);
                BodyFile.PlayFileGeneric_GetFrameDepth(Version2, ref depthFrame, fs_depth_data, ref timeStamp);
                dataDepthStay = depthMedianFilter(depthFrame.data, 5);
                Vector3? horizontalContourR_AtLast_precise = findHorizontalContour(dataDepthStay, File_Mapping.depthFrameToCameraSpaceTable1_play2, shoulder_r2, true, 1000);
                Vector3? horizontalContourL_AtLast_precise = findHorizontalContour(dataDepthStay, File_Mapping.depthFrameToCameraSpaceTable1_play2, shoulder_l2, false, 1000);



                Vector3 rrr = shoulder_r2;
                Vector3 lll = shoulder_l2;

                // Thickness correction: ss is the first pose's X gap between shoulder and outline.
                // If the last-pose right shoulder lies below the last outline X minus ss, its X is
                // raised to that value, keeping Y and Z. A gap of 0.30 - 0.20 = 0.10 and a last
                // outline of 0.35 move a shoulder at 0.22 to 0.25.
                if (horizontalContourR_AtFisrt_precise != null && horizontalContourR_AtLast_precise != null)
                {
                    float ss;
                    {
                        ss = Math.Abs(horizontalContourR_AtFisrt_precise.Value.X - shoulder_r1.X);
                        if (shoulder_r2.X < horizontalContourR_AtLast_precise.Value.X - ss)
                        {
                            rrr = new Vector3(horizontalContourR_AtLast_precise.Value.X - ss, shoulder_r2.Y, shoulder_r2.Z);
                        }
                    }
                }

                // Left side mirrored: the shoulder X is lowered to the outline X plus the gap when
                // it lies above it.
                if (horizontalContourL_AtFisrt_precise != null && horizontalContourL_AtLast_precise != null)
                {
                    float ss;
                    {
                        ss = Math.Abs(horizontalContourL_AtFisrt_precise.Value.X - shoulder_l1.X);
                        if (shoulder_l2.X > horizontalContourL_AtLast_precise.Value.X + ss)
                        {
                            lll = new Vector3(horizontalContourL_AtLast_precise.Value.X + ss, shoulder_l2.Y, shoulder_l2.Z);
                        }
                    }
                }

                if (horizontalContourR_AtLast_precise != null)
                {
                    // Only the right outline point is kept in the result.
                    _return1.horizontalContourR_AtLast = Vector3.Multiply(horizontalContourR_AtLast_precise.Value, 10f);
                }
                _return1.shoulderR_AtLast_CorrectedByTickness = Vector3.Multiply(rrr, 10f);
                _return1.shoulderL_AtLast_CorrectedByTickness = Vector3.Multiply(lll, 10f);

                //右前腕　手先から前腕の長さで新しい肘の座標値を計算する
                Vector3 wristR = Vector3.Subtract(_return1.jointsValuesAtLast2.GetPositionSphere((int)JointType.ElbowRight), _return1.closestPointRAtBestFrame2.Value);
                wristR.Normalize();
                wristR = Vector3.Multiply(wristR, _return1.lowerArmLengthR * 10f);
                _return1.elbowR_AtLast_CorrectedByLength = Vector3.Add(_return1.closestPointRAtBestFrame2.Value, wristR);

                //新しい肩の座標値を計算する                
                Vector3 elbowR = Vector3.Subtract(_return1.shoulderR_AtLast_CorrectedByTickness, _return1.elbowR_AtLast_CorrectedByLength);
                elbowR.Normalize();
                elbowR = Vector3.Multiply(elbowR, _return1.upperArmLengthR * 10f);
                _return1.shoulderR_AtLast_CorrectedByLength = Vector3.Add(_return1.elbowR_AtLast_CorrectedByLength, elbowR);

                //左前腕　手先から前腕の長さで新しい肘の座標値を計算する
                Vector3 wristL = Vector3.Subtract(_return1.jointsValuesAtLast2.GetPositionSphere((int)JointType.ElbowLeft), _return1.closestPointLAtBestFrame2.Value);
                wristL.Normalize();
                wristL = Vector3.Multiply(wristL, _return1.lowerArmLengthL * 10f);
                _return1.elbowL_AtLast_CorrectedByLength = Vector3.Add(_return1.closestPointLAtBestFrame2.Value, wristL);

                //新しい肩の座標値を計算する
                Vector3 elbowL = Vector3.Subtract(_return1.shoulderL_AtLast_CorrectedByTickness, _return1.elbowL_AtLast_CorrectedByLength);
                elbowL.Normalize();
                elbowL = Vector3.Multiply(elbowL, _return1.upperArmLengthL * 10f);
                _return1.shoulderL_AtLast_CorrectedByLength = Vector3.Add(_return1.elbowL_AtLast_CorrectedByLength, elbowL);

                //長さで補正した肩を体の輪郭で補正する
                Vector3 shoulder_r3 = Vector3.Multiply(_return1.shoulderR_AtLast_CorrectedByLength, 0.1f);
                Vector3 shoulder_l3 = Vector3.Multiply(_return1.shoulderL_AtLast_CorrectedByLength, 0.1f);
                Vector3? horizontalContourR_ByLength_precise = findHorizontalContour(dataDepthStay, File_Mapping.depthFrameToCameraSpaceTable1_play2, shoulder_r3, true, 1000);
                Vector3? horizontalContourL_ByLength_precise = findHorizontalContour(dataDepthStay, File_Mapping.depthFrameToCameraSpaceTable1_play2, shoulder_l3, false, 1000);

                Vector3 rrr2 = shoulder_r3;
                Vector3 lll2 = shoulder_l3;

                if (horizontalContourR_AtFisrt_precise != null && horizontalContourR_ByLength_precise != null)
                {
                    float ss = Math.Abs(horizontalContourR_AtFisrt_precise.Value.X - shoulder_r1.X);
                    // This check runs the other way from the thickness correction. The right
                    // shoulder X is lowered to outline minus gap when it lies above that, and the
                    // left raised to outline plus gap.
                    if (horizontalContourR_ByLength_precise.Value.X - ss < shoulder_r3.X)
                    {
                        rrr2 = new Vector3(horizontalContourR_ByLength_precise.Value.X - ss, shoulder_r3.Y, shoulder_r3.Z);
                    }
                }

                if (horizontalContourL_AtFisrt_precise != null && horizontalContourL_ByLength_precise != null)
                {
                    float ss = Math.Abs(horizontalContourL_AtFisrt_precise.Value.X - shoulder_l1.X);
                    if (shoulder_l3.X < horizontalContourL_ByLength_precise.Value.X + ss)
                    {
                        lll2 = new Vector3(horizontalContourL_ByLength_precise.Value.X + ss, shoulder_l3.Y, shoulder_l3.Z);
                    }
                }

                // Scaled back by 10; these are the Corrected2 positions used by variants 3 and 6.
                _return1.shoulderR_AtLast_Corrected2 = Vector3.Multiply(rrr2, 10f);
                _return1.shoulderL_AtLast_Corrected2 = Vector3.Multiply(lll2, 10f);

                //初期姿勢の鎖骨と上腕の長さを保つ肩の位置を求める
                Vector3 spineShoulderFirst = _return1.jointsValuesAtFirst.GetPositionSphere((int)JointType.SpineShoulder);
                Vector3 shoulderRFirst = _return1.jointsValuesAtFirst.GetPositionSphere((int)JointType.ShoulderRight);
                Vector3 shoulderLFirst = _return1.jointsValuesAtFirst.GetPositionSphere((int)JointType.ShoulderLeft);
                Vector3 elbowRFirst = _return1.jointsValuesAtFirst.GetPositionSphere((int)JointType.ElbowRight);
                Vector3 elbowLFirst = _return1.jointsValuesAtFirst.GetPositionSphere((int)JointType.ElbowLeft);
                Vector3 shoulderRLast = _return1.jointsValuesAtLast2.GetPositionSphere((int)JointType.ShoulderRight);
                Vector3 shoulderLLast = _return1.jointsValuesAtLast2.GetPositionSphere((int)JointType.ShoulderLeft);

                List<Vector3> candidatesR = correctShoulder(spineShoulderFirst, Vector3.Subtract(shoulderRFirst, spineShoulderFirst).Length, _return1.elbowR_AtLast_CorrectedByLength, Vector3.Subtract(shoulderRFirst, elbowRFirst).Length, shoulderRLast.Z);
                // The right shoulder takes the candidate with the largest X and the left the
                // smallest. With no candidates the value stays null.
                foreach (Vector3 candidate in candidatesR)
                {
                    if (!_return1.shoulderR_AtLast_Corrected3.HasValue || _return1.shoulderR_AtLast_Corrected3.Value.X < candidate.X)
                    {
                        _return1.shoulderR_AtLast_Corrected3 = candidate;
                    }
                }

                List<Vector3> candidatesL = correctShoulder(spineShoulderFirst, Vector3.Subtract(shoulderLFirst, spineShoulderFirst).Length, _return1.elbowL_AtLast_CorrectedByLength, Vector3.Subtract(shoulderLFirst, elbowLFirst).Length, shoulderLLast.Z);
                foreach (Vector3 candidate in candidatesL)
                {
                    if (!_return1.shoulderL_AtLast_Corrected3.HasValue || _return1.shoulderL_AtLast_Corrected3.Value.X > candidate.X)
                    {
                        _return1.shoulderL_AtLast_Corrected3 = candidate;
                    }
                }

            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                // The streams are closed whether or not the scan finished.
                if (fs_body_data != null)
                {
                    fs_body_data.Close();
                    fs_body_data.Dispose();
                }
                if (fs_depth_data != null)
                {
                    fs_depth_data.Close();
                    fs_depth_data.Dispose();
                }

            }
            return _return1;
        }

        /// <summary>
        /// Gives focus back to the main window as soon as this window loads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Gives focus back to the main window after any mouse release on this window.
        /// </summary>
        private void Window_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Stops a pending auto-stop timer so it cannot end a recording after the window is gone.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }

        /// <summary>
        /// Stops a pending auto-stop without clearing AutoStop, so UpdateInfo will not arm it again
        /// for this window.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }





        //2つの球の交円と、z = targetPoint_z の平面が交わる座標を求める
        private List<OpenTK.Vector3> correctShoulder(OpenTK.Vector3 sphereA_center, double sphereA_radius, OpenTK.Vector3 sphereB_center, double sphereB_radius, double targetPoint_z)
        {
            List<OpenTK.Vector3> listResult = new List<Vector3>();

            Vector3 c = OpenTK.Vector3.Subtract(sphereB_center, sphereA_center);
            double m = c.Length;
            // mq is the distance from sphere A's centre to the plane of the intersection circle,
            // along the line of centres; mqHeym is the circle's centre.
            double mq = (Math.Pow(sphereA_radius, 2) - Math.Pow(sphereB_radius, 2) + Math.Pow(m, 2)) / (2 * m);
            Vector3 mqHeym = OpenTK.Vector3.Add(sphereA_center, OpenTK.Vector3.Multiply(c.Normalized(), (float)mq));
            //交円の半径
            double radius = Math.Sqrt(Math.Pow(sphereA_radius, 2) - Math.Pow(mq, 2));


            // The circle's plane is c · (p - mqHeym) = 0. Fixing z and solving for y gives y = a·x
            // + b. A c.Y of zero makes a and b infinite or NaN.
            double a = -1f * c.X / c.Y;
            double b = (c.X * mqHeym.X + c.Y * mqHeym.Y - c.Z * targetPoint_z + c.Z * mqHeym.Z) / c.Y;

            //二次方程式の公式
            double quadraticFormula_a = 1 + Math.Pow(a, 2);
            double quadraticFormula_b = -2 * mqHeym.X + 2 * a * b - 2 * a * mqHeym.Y;
            double quadraticFormula_c = Math.Pow(mqHeym.X, 2) + Math.Pow(b, 2) - 2 * b * mqHeym.Y + Math.Pow(mqHeym.Y, 2) + Math.Pow(targetPoint_z, 2) - 2 * targetPoint_z * mqHeym.Z + Math.Pow(mqHeym.Z, 2) - Math.Pow(radius, 2);
            List<double> signList = quadraticFormula(quadraticFormula_a, quadraticFormula_b, quadraticFormula_c);
            foreach (double S in signList)
            {
                listResult.Add(new OpenTK.Vector3((float)S, (float)(a * S + b), (float)targetPoint_z));
            }

            return listResult;
        }
        /// <summary>
        /// Returns two roots for a positive discriminant and one for zero. It throws for a negative
        /// or NaN discriminant, since both comparisons are then false.
        /// </summary>
        List<double> quadraticFormula(double a, double b, double c)
        {
            List<double> list = new List<double>();
            double absVal = b * b - 4 * a * c;
            if (absVal > 0)
            {
                list.Add((-b + Math.Sqrt(absVal)) / (2 * a));
                list.Add((-b - Math.Sqrt(absVal)) / (2 * a));
            }
            else if (absVal == 0)
            {
                list.Add(-b / (2 * a));
            }
            else
            {
                throw new Exception("a=" + a.ToString() + ", b=" + b.ToString() + ", c=" + c.ToString());
            }
            return list;
        }

        /// <summary>
        /// One measurement: its current value with a running minimum and maximum. A new entry
        /// starts at Min 1000, Max 0 and Now 0, the same values reset restores.
        /// </summary>
        private class DataInfo
        {
            public double Max;
            public double Now;
            public string Name { get { return name; } }
            private string name = "";
            public double Min = 1000;

            public DataInfo(string name)
            {
                this.name = name;
            }
        }

        /// <summary>
        /// Result of GetJointValues. Frames start at -1, nullable points at null, plain vectors at
        /// zero, and the three sphere lists are new, so a partial scan leaves these defaults.
        /// </summary>
        private class GetJointValues_Return
        {
            public double sholderLeftRigingAngle;
            public double sholderRightRigingAngle;
            public Vector3? closestPointRAtBestFrame2;
            public Vector3? closestPointLAtBestFrame2;
            public float lowerArmLengthR;
            public float upperArmLengthR;
            public float lowerArmLengthL;
            public float upperArmLengthL;
            public Vector3? horizontalContourR_AtLast;
            public Vector3 shoulderR_AtLast_CorrectedByTickness;
            public Vector3 elbowR_AtLast_CorrectedByLength;
            public Vector3 shoulderR_AtLast_CorrectedByLength;
            public Vector3 shoulderR_AtLast_Corrected2;
            public Vector3? shoulderR_AtLast_Corrected3;
            public Vector3 shoulderL_AtLast_CorrectedByTickness;
            public Vector3 elbowL_AtLast_CorrectedByLength;
            public Vector3 shoulderL_AtLast_CorrectedByLength;
            public Vector3 shoulderL_AtLast_Corrected2;
            public Vector3? shoulderL_AtLast_Corrected3;
            public SpheresList jointsValuesAtFirst = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
            public long bestFrame = -1;
            public SpheresList jointsValuesAtLast = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
            public long bestFrame2 = -1;
            public SpheresList jointsValuesAtLast2 = new SpheresList(SpheresList.TypeOfSpheresList.Bone);
        }
    }
}
