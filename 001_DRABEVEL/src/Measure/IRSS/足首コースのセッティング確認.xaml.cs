/*
 * Runs a floating setup window that guides a marker point to a fixed on-screen target at a set
 * distance, for the live view or one of two playback views chosen by typeScreen. The constructor
 * saves and clears the active body selection and limits the sphere list to one marker; in live
 * mode it also forces the marker detection settings. Window_Closed and Window_Unloaded put those
 * back. UpdateInfo derives the distance, lateral angle and up/down points from the spheres.
 * _2D_Paint uses the stored distance to draw the target and a red, green or OK indicator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using OpenTK;
using System.Windows.Interop;
using Microsoft.Kinect;

namespace DRABEVEL.Measure.IRSS
{
    /// <summary>
    /// 足首コースのセッティング確認.xaml の相互作用ロジック
    /// </summary>
    public partial class 足首コースのセッティング確認 : Window,MeasureControl
    {
        /// <summary>
        /// Reported through MeasureType so callers can tell that this control works from markers.
        /// </summary>
        private MeasureControlType measureType = MeasureControlType.MARKER;

        public MeasureControlType MeasureType
        {
            get { return this.measureType; }
        }


        /// <summary>
        /// 0 selects the live view and 1 and 2 the first and second playback views; both the
        /// constructor and Window_Closed switch on it.
        /// </summary>
        private byte typeScreen;

        string title;
        string windowsTitle;
        /// <summary>
        /// The body ID that was active before the window opened, put back by Window_Closed.
        /// </summary>
        Int16 activeBodySave;
        public long frameCount;
        bool updateInfo = true;

        /// <summary>
        /// Z of the lower sphere, set by UpdateInfo. _2D_Paint treats 0 as no reading yet and shows
        /// the value times ten as centimetres, so 12.5 is drawn as 125.
        /// </summary>
        float heelDistant;
        /// <summary>
        /// Counts beeps for the current OK state, so the sound plays only on the first frame that
        /// reaches it.
        /// </summary>
        int blink = 0;
        /// <summary>
        /// Set when the heel point first lands inside the tight window; while it is set, _2D_Paint
        /// checks a looser window instead, which keeps the OK display from flickering at the edges.
        /// </summary>
        bool wasCorrect = false;

        /// <summary>
        /// Backups of the global marker settings, taken only in live mode before the constructor
        /// overwrites them and written back by Window_Closed; the initial values equal the forced
        /// ones.
        /// </summary>
        private int markerMinimumDistance_backUp = 1000;
        private int markerMaximumDistance_backUp = 1500;
        private int markerWidth_backUp = 800;
        private bool markerWidthActivated_backUp = true;

        /// <summary>
        /// A heel distance range in heelDistant units and a 60-pixel box centred on the white
        /// target at (750, 540); a frame must meet both to count as correct on first entry.
        /// </summary>
        private int distantMin = 12;
        private int distantMax = 13;
        private int centerXmin = 720;
        private int centerXmax = 780;
        private int centerYmin = 510;
        private int centerYmax = 570;

        /// <summary>
        /// Radii and text sizes for normal and highlighted drawing.
        /// </summary>
        private int pointSize = 10;
        private int pointBigSize = 30;
        private int leterSize = 40;
        private int leterBigSize = 50;


        /// <summary>
        /// Static, so other code can still read the values UpdateInfo last computed after this
        /// window closes.
        /// </summary>
        static public float InitialLateralAngle { get; private set; }
        static public OpenTK.Vector3 InitialUpPoint { get; private set; } = OpenTK.Vector3.Zero;
        static public OpenTK.Vector3 InitialDownPoint { get; private set; } = OpenTK.Vector3.Zero;


        public bool IsMovable
        {
            get;　set;
        }


        /// <summary>
        /// A typeScreen other than 0, 1 or 2 skips all mode setup and leaves activeBodySave at 0.
        /// </summary>
        public 足首コースのセッティング確認(string title, byte typeScreen)
        {
            InitializeComponent();
            this.title = title;
            this.typeScreen = typeScreen;

            // Window_Closed sets this zoom back to -30.
            OpenTK_Body.StandarZoom = -10;
            switch (typeScreen)
            {
                case 0:
                    windowsTitle = "LIVE " + title;
                    // The active body is saved and then set to -1, so no body is selected while
                    // markers are measured.
                    activeBodySave = MainWindow.ActiveBodyLive;
                    MainWindow.ActiveBodyLive = -1;
                    WorkSpace.workSpace_view2.Change_ActiveBodyID(-1, MainWindow.maxNumBodyLive, BodyIDSelect_ContextMenu.SelectType.NoSelect);
                    WorkSpace.workSpace_view2_3D.Change3DPointView(HudDirectionControl.Camera.FRONT);

                    // ライブモードを選択した場合、マーカー設定を強制的に変更する。　AKIRA2a:2016/04/15
                    markerMinimumDistance_backUp = MainWindow.markerMinimumDistance;
                    markerMaximumDistance_backUp = MainWindow.markerMaximumDistance;
                    markerWidth_backUp = MainWindow.markerWidth;
                    markerWidthActivated_backUp = MainWindow.markerWidthActivated;
                    MainWindow.markerMinimumDistance = 1000;
                    MainWindow.markerMaximumDistance = 1500;
                    MainWindow.markerWidth = 800;
                    MainWindow.markerWidthActivated = true;
                    break;
                case 1:
                    windowsTitle = WorkSpace.playFileName1 + " " + title;
                    activeBodySave = MainWindow.ActiveBody1;
                    MainWindow.ActiveBody1 = -1;
                    WorkSpace.workSpace_view1.Change_ActiveBodyID(-1, MainWindow.maxNumBody1, BodyIDSelect_ContextMenu.SelectType.NoSelect);
                    if(WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
                    {
                        WorkSpace.workSpace_view2_3D.Change3DPointView(HudDirectionControl.Camera.FRONT);
                    }
                    break;
                case 2:
                    windowsTitle = WorkSpace.playFileName2 + " " + title;
                    activeBodySave = MainWindow.ActiveBody2;
                    MainWindow.ActiveBody2 = -1;
                    WorkSpace.workSpace_view2.Change_ActiveBodyID(-1, MainWindow.maxNumBody2, BodyIDSelect_ContextMenu.SelectType.NoSelect);
                    if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 2)
                    {
                        WorkSpace.workSpace_view1_3D.Change3DPointView(HudDirectionControl.Camera.FRONT);
                    }
                    break;
            }
            // Limits the marker list to one entry while this window is up; Window_Unloaded sets it
            // to 100.
            SpheresList.Max_NumOfMarker = 1;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Drags the window with the left button only while IsMovable is set.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsMovable)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Sets the flag that UpdateInfo checks before reading the spheres.
        /// </summary>
        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        /// <summary>
        /// Needs at least two spheres; with fewer, the previous distance, angle and points stay as
        /// they were. heelDistant is the Z of the sphere with the smaller Y, and GetEulerAngle3
        /// receives that same sphere as its first index. The up and down points are chosen
        /// separately by comparing the Kinect positions.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            if (updateInfo)
            {
                //▼AKIRA_2.81
                if (sphereList.Count >= 2)
                {
                    this.heelDistant = sphereList.GetPositionSphere(0).Y > sphereList.GetPositionSphere(1).Y ? sphereList.GetPositionSphere(1).Z : sphereList.GetPositionSphere(0).Z;
                    double[] angles;
                    if (sphereList.GetPositionSphere(0).Y >= sphereList.GetPositionSphere(1).Y)
                    {
                        angles = sphereList.GetEulerAngle3(1, 0, 0, 0, 0, 0, false, true, false, true, true);
                    }
                    else
                    {
                        angles = sphereList.GetEulerAngle3(0, 1, 0, 0, 0, 0, false, true, false, true, true);
                    }
                    // Only the second Euler angle is kept, as the lateral angle.
                    InitialLateralAngle = (float)angles[1];
                    if (sphereList.Get_SphereKinectPosition(0).Y > sphereList.Get_SphereKinectPosition(1).Y)
                    {
                        InitialUpPoint = sphereList.Get_SphereKinectPosition(0);
                        InitialDownPoint = sphereList.Get_SphereKinectPosition(1);
                    }
                    else
                    {
                        InitialUpPoint = sphereList.Get_SphereKinectPosition(1);
                        InitialDownPoint = sphereList.Get_SphereKinectPosition(0);
                    }
                }
                //▲AKIRA_2.81

                this.WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }
        }

        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
        }

        /// <summary>
        /// Redraws the fixed target every frame. Given at least two 2D points, it then places the
        /// heel point and colours it by distance and position.
        /// </summary>
        public void _2D_Paint(DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {
            // Any exception thrown while drawing is caught and dropped, so that frame ends partly
            // drawn.
            try
            {
                Point mk_position = new Point(750, 540);
                dc.DrawEllipse(Brushes.White, new Pen(Brushes.White, 1), mk_position, pointSize, pointSize);
                mk_position.X += 20;
                mk_position.Y -= 50;
                _2D_geometric.DrawText(dc, "目的距離　125ｃｍ", Brushes.White, leterSize, mk_position);

                if (_2DPointsInfo == null || _2DPointsInfo.Count < 2)
                    return;

                // Takes whichever of the first two points has the larger Y, which on screen is the
                // lower one.
                Point heelPoint = _2DPointsInfo[0].Y > _2DPointsInfo[1].Y ? _2DPointsInfo[0] : _2DPointsInfo[1];

                if (crop)
                {
                    // Cropped views shift the point 250 pixels left, and when kagami is false X is
                    // flipped about 1500, so 700 becomes 800, before the point is compared with
                    // the target box.
                    heelPoint.X -= 250;
                }

                if (!kagami)
                {
                    heelPoint.X = 1500 - heelPoint.X;
                }
                // A zero distance, the value before any update, draws nothing beyond the target.
                if (this.heelDistant != 0)
                {
                    if (!this.wasCorrect)
                    {
                        // First entry needs a distance from 12 to 13 and the heel point inside the
                        // 720-780 by 510-570 box. The right distance alone draws a small green
                        // point, and a wrong distance draws red.
                        if (this.heelDistant >= distantMin && this.heelDistant <= distantMax)
                        {
                            if ((heelPoint.X >= centerXmin && heelPoint.X <= centerXmax && heelPoint.Y >= centerYmin && heelPoint.Y <= centerYmax) || wasCorrect)
                            {
                                this.wasCorrect = true;
                                dc.DrawEllipse(Brushes.LightGreen, new Pen(Brushes.LightGreen, 1), heelPoint, pointBigSize, pointBigSize);
                                heelPoint.X += 30;
                                heelPoint.Y += 30;
                                _2D_geometric.DrawText(dc, "距離　" + Math.Round(this.heelDistant * 10).ToString("N0") + "ｃｍ", Brushes.LightGreen, leterBigSize, heelPoint);

                                _2D_geometric.DrawText(dc, "OK", Brushes.LightGreen, 150, new Point(650, 600));
                                // blink is reset only in the in-range but off-target branch below,
                                // so the beep repeats only after the point has been in range but
                                // off target.
                                if(this.blink == 0)
                                {
                                    SystemSounds.Beep.Play();
                                    this.blink++;
                                }
                            }
                            else
                            {
                                this.blink = 0;
                                dc.DrawEllipse(Brushes.LightGreen, new Pen(Brushes.LightGreen, 1), heelPoint, pointSize, pointSize);
                                heelPoint.X += 20;
                                heelPoint.Y += 20;
                                _2D_geometric.DrawText(dc, "距離　" + Math.Round(this.heelDistant * 10).ToString("N0") + "ｃｍ", Brushes.LightGreen, leterSize, heelPoint);
                            }
                        }
                        else
                        {
                            dc.DrawEllipse(Brushes.Red, new Pen(Brushes.Red, 1), heelPoint, pointSize, pointSize);
                            heelPoint.X += 20;
                            heelPoint.Y += 20;
                            _2D_geometric.DrawText(dc, "距離　" + Math.Round(this.heelDistant * 10).ToString("N0") + "ｃｍ", Brushes.Red, leterSize, heelPoint);
                        }
                    }
                    else
                    {
                        // Once correct, the check loosens to a distance of 9.5 to 15.5 and a wider
                        // box. Leaving it clears wasCorrect and draws nothing for that frame; the
                        // next frame uses the tight check again.
                        if (this.heelDistant >= distantMin-2.5 && this.heelDistant <= distantMax+2.5 && heelPoint.X >= 590 && heelPoint.X <= 880 && heelPoint.Y >= 390 && heelPoint.Y <= 680)
                        {
                            
                            dc.DrawEllipse(Brushes.LightGreen, new Pen(Brushes.LightGreen, 1), heelPoint, pointBigSize, pointBigSize);
                            heelPoint.X += 30;
                            heelPoint.Y += 30;
                            _2D_geometric.DrawText(dc, "距離　" + Math.Round(this.heelDistant * 10).ToString("N0") + "ｃｍ", Brushes.LightGreen, leterBigSize, heelPoint);

                            _2D_geometric.DrawText(dc, "OK", Brushes.LightGreen, 150, new Point(650, 600));
                        }
                        else
                        {
                            this.wasCorrect = false;
                        }
                    }
                    
                }
            }
            catch { }
        }

        private void WriteInfo_Thread()
        {
        }
        
        /// <summary>
        /// Reverses the constructor for the same typeScreen: clears the MeasureHelper reference,
        /// restores and reselects the saved body (cast to SelectType) and, in live mode, restores
        /// the marker settings.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            switch (typeScreen)
            {
                case 0:
                    MeasureHelper.measureControlLive = null;
                    MainWindow.ActiveBodyLive = activeBodySave;
                    WorkSpace.workSpace_view2.Change_ActiveBodyID(MainWindow.ActiveBodyLive, MainWindow.maxNumBodyLive, (BodyIDSelect_ContextMenu.SelectType)MainWindow.ActiveBodyLive);

                    // ライブモードに入る前のマーカー設定に戻す。　AKIRA2a:2016/04/15
                    MainWindow.markerMinimumDistance = markerMinimumDistance_backUp;
                    MainWindow.markerMaximumDistance = markerMaximumDistance_backUp;
                    MainWindow.markerWidth = markerWidth_backUp;
                    MainWindow.markerWidthActivated = markerWidthActivated_backUp;
                    break;
                case 1:
                    MeasureHelper.measureControlPlay1 = null;
                    MainWindow.ActiveBody1 = activeBodySave;
                    WorkSpace.workSpace_view1.Change_ActiveBodyID(MainWindow.ActiveBody1, MainWindow.maxNumBody1, (BodyIDSelect_ContextMenu.SelectType)MainWindow.ActiveBody1);
                    break;
                case 2:
                    MeasureHelper.measureControlPlay2 = null;
                    MainWindow.ActiveBody2 = activeBodySave;
                    WorkSpace.workSpace_view2.Change_ActiveBodyID(MainWindow.ActiveBody2, MainWindow.maxNumBody2, (BodyIDSelect_ContextMenu.SelectType)MainWindow.ActiveBody2);
                    break;
            }
            
            // Also clears the live comment and resets the zoom that the constructor set.
            WorkSpace.liveComment = "";
            OpenTK_Body.StandarZoom = -30;

        }

        public void Reset()
        {
        }

        public void RecordMaxScore(string path)
        {
        }

        /// <summary>
        /// Hands focus back to the main window; switching Topmost on and off brings it to the front
        /// without leaving it always on top.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// A click on this window does the same, so focus returns to the main window after each
        /// click.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Lifts the one-marker limit that the constructor set.
            SpheresList.Max_NumOfMarker = 100;
        }

        DispatcherTimer automaticStop_Timer = null;

        /// <summary>
        /// Stops and drops the timer if one exists, so repeated calls do nothing.
        /// </summary>
        public void CancelAutoStopTime()
        {
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null;
            }
        }
    }
}
