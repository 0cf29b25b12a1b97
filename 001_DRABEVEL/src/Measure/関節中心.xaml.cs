/*
 * Estimates a joint centre by fitting a sphere to the midpoint of two tracked markers, and in a
 * second mode reports the angles of that marker pair relative to the fitted centre. The host
 * passes each frame's SpheresList to UpdateInfo. In Tracking mode the midpoint of spheres 0 and 1
 * is added to a shared SphericalTracking instance, and once it holds four or more points the
 * fitted centre and a mean fit error are stored in listDataInfo. Angle mode reuses that fit, adds
 * no points, and derives angles with GetAngle. WriteInfo_Thread copies listDataInfo into the text
 * blocks on the UI thread, Paint and Paint2D draw through the same SphericalTracking, and
 * btnCSV_Click exports the count, error and centre for playback screens only.
 */
using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Forms = System.Windows.Forms;
using OpenTK;
using System.Windows.Threading;
using Microsoft.Kinect;

namespace DRABEVEL.Measure
{
    public partial class 関節中心 : Window, MeasureControl
    {
        public MeasureControlType MeasureType
        {
            get { return this.measureType; }
        }

        public bool IsMovable
        {
            get;
            set;
        }

        /// <summary>
        /// The title shown in txtTitle. The setter stores the value and then applies it
        /// synchronously through the dispatcher, so it can be called from a non-UI thread; from the
        /// UI thread Dispatcher.Invoke simply runs the action inline.
        /// </summary>
        public string WindowsTitle
        {
            get
            {
                return windowsTitle;
            }
            set
            {
                windowsTitle = value;

                // ACCESS VIOLATION　回避用の苦肉の策
                txtTitle.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    txtTitle.Text = windowsTitle;
                }));
            }
        }

        private MeasureControlType measureType = MeasureControlType.MARKER;

        /// <summary>
        /// Sum of squared algebraic residuals for the latest Tracking update; it is reset to zero
        /// on every Tracking update before it is accumulated.
        /// </summary>
        private double error = 0.0;
        //階層系
        private Mode mode;
        /// <summary>
        /// Screen slot: 0 is live, 1 and 2 are the two playback players. It picks the title prefix,
        /// whether CSV export is possible, and which MeasureHelper reference is cleared on close.
        /// </summary>
        private byte typeScreen;
        private bool isResetting = false;
        private string title;
        private string windowsTitle;
        private bool addingPoint;
        private Brush gray = Brushes.Gray;
        private Brush green = Brushes.Green;
        private Brush yellow = Brushes.Yellow;
        private Brush blue = Brushes.Blue;
        private Brush red = Brushes.Red;

        
        /// <summary>
        /// Accumulated sphere points and the fit, shared by UpdateInfo, Paint, Paint2D, the CSV
        /// export and both reset paths.
        /// </summary>
        private SphericalTracking sphericalTrackingInfo = new SphericalTracking();
        /// <summary>
        /// Radius written by the last GetSphereCenter call; both UpdateInfo and Paint overwrite it.
        /// </summary>
        private float radius = 0f;

        /// <summary>
        /// Entries are addressed by fixed index: 0 point count (val), 1 mean error (val), 2 angles
        /// (X horizontal, Y and Z vertical parts), 3 fitted centre (X, Y, Z). InitData fixes this
        /// order.
        /// </summary>
        private List<DataInfo> listDataInfo = new List<DataInfo>();
        private bool initial = true;
        /// <summary>
        /// UpdateInfo skips its work for one call while this is false and then sets it back to
        /// true; ForceUpdateFlag also sets it to true.
        /// </summary>
        private bool updateInfo = true;
        public 関節中心(string title, byte typeScreen)
        {
            this.measureType = MeasureControlType.MARKER;

            // InitializeComponent has to run first because InitData writes to txtTitle, btnCSV and
            // the view toggles created by the XAML.
            InitializeComponent();
            InitData(title, typeScreen);
        }
        private void InitData(string title, byte typeScreen)
        {
            this.typeScreen = typeScreen;
            // Any typeScreen other than 0, 1 or 2 leaves the XAML title text unchanged. Live mode
            // disables CSV export because export needs a player's frame range.
            switch (typeScreen)
            {
                case 0:
                    txtTitle.Text = "LIVE " + title;
                    btnCSV.IsEnabled = false;
                    break;
                case 1:
                    txtTitle.Text = WorkSpace.playFileName1 + " " + title;
                    break;
                case 2:
                    txtTitle.Text = WorkSpace.playFileName2 + " " + title;
                    break;
            }
            this.windowsTitle = txtTitle.Text;
            viewData1.Active = true;
            viewData_Angle.Active = true;
            viewData_Head.Active = true;
            // The insertion order here defines the indices used everywhere else in the class.
            listDataInfo.Add(new DataInfo("# Reference Points"));
            listDataInfo.Add(new DataInfo("Error"));
            listDataInfo.Add(new DataInfo("Alpha"));
            listDataInfo.Add(new DataInfo("Femoral Head"));
            addingPoint = false;

            mode = Mode.Tracking;
            txtMode.Text = Application.Current.TryFindResource("ShujutsuNavi_ModeTrack").ToString();
        }

        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        /// <summary>
        /// Runs once per frame. Tracking mode grows the point set and refits the sphere; Angle mode
        /// only reads the existing fit. Either way the display refresh is queued afterwards on a
        /// worker thread.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            if (updateInfo)
            {
                if (mode == Mode.Tracking)
                {
                    List<Vector3> listNow = new List<Vector3>();
                    // With fewer than two markers no point is added, but the statistics below are
                    // still recomputed from the points already collected.
                    if (sphereList.Count >= 2)
                    {
                        Vector3 p0 = sphereList.GetPositionSphere(0);
                        Vector3 p1 = sphereList.GetPositionSphere(1);
                        
                        // Midpoint of the marker pair; for p0 (0,0,0) and p1 (2,4,6) the added
                        // point is (1,2,3).
                        Vector3 ave = (p0 + p1) / 2.0f;
                        listNow.Add(ave);
                        sphericalTrackingInfo.Add(listNow,null);
                    }
                    List<Vector3> SpherePoints = sphericalTrackingInfo.GetSpherePoints();
                    // With fewer than four points, entries 1 and 3 keep their previous values;
                    // only the count in entry 0 changes.
                    radius = 0.0f;
                    //錯誤の区切り
                    error = 0;

                    listDataInfo[0].val = SpherePoints.Count;

                    // Four points is the minimum that can determine a sphere, so no fit is
                    // attempted below that.
                    if (SpherePoints.Count >= 4)
                    {
                        Vector3 center;
                        sphericalTrackingInfo.GetSphereCenter(out center, out radius);
                        for (int i = 0; i < SpherePoints.Count; i++)
                        {
                            // A centre of (+∞,+∞,+∞) marks a failed fit. In that case no residuals
                            // are added, the mean error becomes 0, and the infinite centre stored
                            // in entry 3 is later displayed as "-".
                            if (center != new Vector3(float.PositiveInfinity))
                            {
                                Vector3 p0 = SpherePoints[i];
                                // Algebraic residual (|p−c|² − r²)². For centre (0,0,0), r = 2 and
                                // point (3,0,0): 9 − 4 = 5, which contributes 25.
                                error += Math.Pow((Math.Pow(p0.X - center.X, 2) + Math.Pow(p0.Y - center.Y, 2) + Math.Pow(p0.Z - center.Z, 2) - Math.Pow(radius, 2)), 2);
                            }
                        }
                        listDataInfo[1].val = error / SpherePoints.Count;

                        listDataInfo[3].X = center.X;
                        listDataInfo[3].Y = center.Y;
                        listDataInfo[3].Z = center.Z;
                    }
                }
                else if (mode == Mode.Angle)
                {
                    // Angle mode reads the fit but never adds points. Entry 2 is updated only when
                    // a fit is possible and both markers are visible in this frame.
                    List<Vector3> SpherePoints = sphericalTrackingInfo.GetSpherePoints();
                     if (SpherePoints.Count >= 4 && sphereList.Count >= 2)
                    {
                        Vector3 center;
                        sphericalTrackingInfo.GetSphereCenter(out center, out radius);
                        // This reads spheres 0 and 1 only when sphereList.Count is at least two, like
                        // the Tracking branch. Angle mode expects both markers to be present.
                        Vector3 angleV = GetAngle(sphereList.GetPositionSphere(0), sphereList.GetPositionSphere(1), center);


                        listDataInfo[2].X = angleV.X;
                        listDataInfo[2].Y = angleV.Y;
                        listDataInfo[2].Z = angleV.Z;
                     }
                }

                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }
        }
        /// <summary>
        /// Returns (thetaH, thetaV1, thetaV0) in degrees. Each angle comes from Atan2(|a×b|, a·b),
        /// which gives an unsigned angle between 0 and 180 degrees.
        /// </summary>
        private Vector3 GetAngle(Vector3 markerP0,Vector3 markerP1,Vector3 center)
        {
            // Whichever marker is nearer the centre is chosen so that vecC always points from the
            // nearer marker to the farther one. On a tie, up is false and vecC is p1 − p0.
            bool up = (((markerP1 - center).Length < (markerP0 - center).Length));

            Vector3 vecC = up ? markerP0 - markerP1 : markerP1 - markerP0;
            Vector3 vecCN = new Vector3(vecC.X, vecC.Y, 0).Normalized();
            Vector3 markerMid = (markerP1 + markerP0) / 2f;
            Vector3 vecA = markerMid - center;
            Vector3 vecAN = new Vector3(vecA.X, vecA.Y, 0).Normalized();
            Vector3 vecP = -Vector3.UnitZ;

            float thetaH = (float)MathHelper.RadiansToDegrees(Math.Atan2(Vector3.Cross(vecAN, vecCN).Length, Vector3.Dot(vecAN, vecCN)));
            // thetaV0 is the angle between the full centre-to-midpoint vector and −Z, and thetaV1
            // is the same for the marker axis; neither is projected.
            float thetaV0 = (float)MathHelper.RadiansToDegrees(Math.Atan2(Vector3.Cross(vecA, vecP).Length, Vector3.Dot(vecA, vecP)));
            float thetaV1 = (float)MathHelper.RadiansToDegrees(Math.Atan2(Vector3.Cross(vecC, vecP).Length, Vector3.Dot(vecC, vecP)));
            float thetaV = thetaV1 - thetaV0;

            if (thetaH > 90) thetaH = 180 - thetaH;

            // WriteInfo_Thread shows Z − Y, which is thetaV0 − thetaV1. For example, vecA along −Z
            // gives thetaV0 = 0 and vecC along X gives thetaV1 = 90, so the display reads −90.
            return new Vector3(thetaH, thetaV1, thetaV0);
        }
        /// <summary>
        /// In Angle mode, with the angle view on and both markers present, it draws guide cylinders
        /// built from the current fit. It then always delegates to SphericalTracking.Paint with the
        /// mode and the three view toggles.
        /// </summary>
        public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            if (mode == Mode.Angle && viewData_Angle.Active && sphereList.Count >= 2)
            {
                Vector3 center;
                sphericalTrackingInfo.GetSphereCenter(out center, out radius);
                Vector3 markerMid = (sphereList.GetPositionSphere(0) + sphereList.GetPositionSphere(1)) / 2f;
                Vector3 vecC = sphereList.GetPositionSphere(1) - sphereList.GetPositionSphere(0);
                // Marker axis projected onto XY (vecCN) and onto YZ (vecCH), each scaled to half
                // the marker distance. Drawing each both ways from E or H gives a bar as long as
                // the marker separation.
                Vector3 vecCN = new Vector3(vecC.X, vecC.Y, 0).Normalized() * (vecC.Length / 2);
                Vector3 vecCH = new Vector3(0, vecC.Y, vecC.Z).Normalized() * (vecC.Length / 2);
                Vector3 vecA = markerMid - center;
                // The centre-to-midpoint vector is projected onto XY and YZ but keeps its full 3D
                // length, so E and H lie at the real distance from the centre.
                Vector3 vecAN = new Vector3(vecA.X, vecA.Y, 0).Normalized() * (vecA.Length);
                Vector3 vecAH = new Vector3(0, vecA.Y, vecA.Z).Normalized() * vecA.Length;
                Vector3 E = center + vecAN;
                Vector3 H = center + vecAH;

                _3D_geometric.Cylinder(Color.Red, center, center + vecAN, 0.05, 10, 255);
                _3D_geometric.Cylinder(Color.Green, E, E + vecCN, 0.1, 10, 255);
                _3D_geometric.Cylinder(Color.Green, E, E - vecCN, 0.1, 10, 255);
                _3D_geometric.Cylinder(Color.Blue, center, center + vecAH, 0.05, 10, 255);
                // A thin extension from H out to twice the projected length.
                _3D_geometric.Cylinder(Color.Blue, center + vecAH, center + 2 * vecAH, 0.01, 10, 255);
                _3D_geometric.Cylinder(Color.Khaki, H, H + vecCH, 0.05, 10, 255);
                _3D_geometric.Cylinder(Color.Khaki, H, H - vecCH, 0.05, 10, 255);
            }

            sphericalTrackingInfo.Paint((mode == Mode.Tracking), viewData_Angle.Active, viewData1.Active, viewData_Head.Active);
            
        }
        /// <summary>
        /// Starts a new thread on every call, and that thread blocks on Dispatcher.Invoke. The text
        /// therefore shows whatever listDataInfo holds when the UI thread runs the action, which
        /// may be a later frame.
        /// </summary>
        private void WriteInfo_Thread ()
        {
            Thread workThread = new Thread(new ThreadStart(() =>
            {
                if (initial)
                {
                    initial = false;
                }

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    // An infinite coordinate means no fit since the last reset, and it is shown as
                    // "-". The coordinates are also hidden when viewData1 is off.
                    txtData1_X.Text = (viewData1.Active && listDataInfo[3].X != Double.PositiveInfinity) ? listDataInfo[3].X.ToString("N2") : "-";
                    txtData1_Y.Text = (viewData1.Active && listDataInfo[3].Y != Double.PositiveInfinity) ? listDataInfo[3].Y.ToString("N2") : "-";
                    txtData1_Z.Text = (viewData1.Active && listDataInfo[3].Z != Double.PositiveInfinity) ? listDataInfo[3].Z.ToString("N2") : "-";

                    txtNPoints.Text = listDataInfo[0].val.ToString("N0");
                    txtData_Error.Text = listDataInfo[1].val.ToString("N2");

                    txtHorizontal.Text = listDataInfo[2].X.ToString("N2");
                    // Vertical angle is thetaV0 − thetaV1, taken from entry 2 as packed by
                    // GetAngle.
                    txtVertical.Text = (listDataInfo[2].Z-listDataInfo[2].Y).ToString("N2");
                }));

            }));
            workThread.Start();
        }
        
        //基本系統
        private void Window_Closed(object sender, EventArgs e)
        {
            // Releases the MeasureHelper reference for this window's slot and clears the live
            // comment whichever slot this window used.
            switch (this.typeScreen)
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

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsMovable)
            {
                // DragMove is only valid while the left button is down, which this handler
                // guarantees.
                this.DragMove();
            }
        }
        #region 2D文字情報の画像化とクリップボードコピー

        private void btnClipBoard_Click(object sender, RoutedEventArgs e)
        {
            // Copies the text display to the clipboard, then brings the main window forward.
            // Setting Topmost to true and then false raises it without leaving it pinned on top.
            _2DTextDisplay_ClipBoardManage tdcm = new _2DTextDisplay_ClipBoardManage();
            tdcm.CopyToclipBoard = true;
            tdcm.Flush();

            MainWindow.myMainWindows.Dispatcher.Invoke(

                System.Windows.Threading.DispatcherPriority.Normal,
                (Action)(() =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                })
            );
        }
        #endregion

        public void Reset()
        {
            // Runs the same path as the reset button on the UI thread. The null sender and event
            // args are never read by btnReset_Click.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.btnReset_Click(null, null);
            }));
        }
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // A Tracking reset clears every entry to infinity or 0 and drops all points. An Angle
            // reset only calls ResetAngle, so the fit and the displayed centre survive.
            if (mode == Mode.Tracking)
            {
                foreach (var dataInfo in listDataInfo)
                {
                    dataInfo.X = Double.PositiveInfinity;
                    dataInfo.Y = Double.PositiveInfinity;
                    dataInfo.Z = Double.PositiveInfinity;
                    dataInfo.val = 0;
                }
                sphericalTrackingInfo.Clear();
            }
            else
            {
                sphericalTrackingInfo.ResetAngle();
            }
            initial = true;
            MainWindow.myMainWindows.Dispatcher.Invoke(

                System.Windows.Threading.DispatcherPriority.Normal,
                (Action)(() =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                })
            );
        }

        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            CsvFileWriter writer = null;
            string recordFileName = "";
            string targetFilePath = "";


            Forms.SaveFileDialog sfd = new Forms.SaveFileDialog();
            sfd.Filter = "CSV File|*.csv";
            sfd.Title = "Save a CSV File";
            if (MeasureHelper.beforeSelectedFolder == "")
            {
                sfd.InitialDirectory = HpgSettings.HpgDocFolder;
            }
            else
            {
                sfd.InitialDirectory = MeasureHelper.beforeSelectedFolder;
            }

            long startFrame = 0;
            long endFrame = 0;
            // Only playback slots carry a frame range and file name; the live screen returns here
            // before any dialog appears.
            if (this.typeScreen == 1)
            {
                startFrame = WorkSpace.workSpace_playerControl1.startFrame;
                endFrame = WorkSpace.workSpace_playerControl1.endFrame;
                recordFileName = WorkSpace.workSpace_playerControl1.FileName;
            }
            else if (this.typeScreen == 2)
            {
                startFrame = WorkSpace.workSpace_playerControl2.startFrame;
                endFrame = WorkSpace.workSpace_playerControl2.endFrame;
                recordFileName = WorkSpace.workSpace_playerControl2.FileName;
            }
            else
            {
                return;
            }

            // Suggested name combines the patient code, this window's title and the player's start
            // and end frames.
            sfd.FileName = "SHUJUTSU-Csv-" + WorkSpace.myPatient.Code + "-" + windowsTitle + "-" + startFrame.ToString() + "-" + endFrame.ToString() + ".csv";
            
            if (sfd.ShowDialog() != Forms.DialogResult.OK) return;

            if (sfd.FileName != "")
            {
                targetFilePath = sfd.FileName;
                MeasureHelper.beforeSelectedFolder = targetFilePath;
            }


            try
            {
                //ほんとはここは違うんだけど、jointの点数をはかりたいだけなので良しとする。
                
                SpheresList sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Substring throws if fewer than 21 characters follow the last backslash. The
                // outer try has only a finally block, so that exception leaves the method after
                // the main window is refocused.
                String recordFile = recordFileName.Substring(recordFileName.LastIndexOf('\\') + 1, 21);

                String msg = "";




                #region 出力

                // Header row with five columns built from the names of entries 0, 1 and 3.
                writer = new CsvFileWriter(targetFilePath);
                CsvRow row1 = new CsvRow();
                row1.Add(listDataInfo[0].Name);
                row1.Add(listDataInfo[1].Name);
                row1.Add(listDataInfo[3].Name + "_X");
                row1.Add(listDataInfo[3].Name + "_Y");
                row1.Add(listDataInfo[3].Name + "_Z");
                writer.WriteRow(row1);

                double val = 0;
                double x=0, y=0,z=0;
                CsvRow row = new CsvRow();
                List<Vector3> SpherePoints = sphericalTrackingInfo.GetSpherePoints();
                // Values come from listDataInfo as last computed by UpdateInfo and are not
                // refitted here. Below four points a placeholder row is written instead.
                if (SpherePoints.Count >= 4)
                {
                    try
                    {
                        
                            val = listDataInfo[0].val;
                            row.Add(val.ToString("N0"));
                            val = listDataInfo[1].val;
                            // The error is written with three decimals, while the on-screen
                            // display uses two.
                            row.Add(val.ToString("N3"));
                            x = listDataInfo[3].X;
                            y = listDataInfo[3].Y;
                            z = listDataInfo[3].Z;
                            row.Add(x.ToString("N2"));
                            row.Add(y.ToString("N2"));
                            row.Add(z.ToString("N2"));
                            
                        
                        
                    }
                    catch
                    {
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
                }

                if (row.Count > 0)
                    writer.WriteRow(row);
                #endregion


            }
            finally
            {
                // The writer is closed even when an exception escapes the try block, and the main
                // window is refocused either way.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }

                MainWindow.myMainWindows.Dispatcher.Invoke(

                System.Windows.Threading.DispatcherPriority.Normal,
                (Action)(() =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                })
                );
            }

        }

        public void RecordMaxScore(String path)
        {
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Returns focus to the main window once this window has loaded, using the same Topmost
            // toggle as the other handlers.
            MainWindow.myMainWindows.Dispatcher.Invoke(


                System.Windows.Threading.DispatcherPriority.Normal,
                (Action)(() =>
                {
                    MainWindow.myMainWindows.Activate(); ;
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                })
            );

        }


        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Any mouse release in this window hands focus back to the main window.
            MainWindow.myMainWindows.Dispatcher.Invoke(

                System.Windows.Threading.DispatcherPriority.Normal,
                (Action)(() =>
                {
                    MainWindow.myMainWindows.Activate();
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                })
            );
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            addingPoint = true;
        }

        public void Paint2D(Microsoft.Kinect.CoordinateMapper mapper, Microsoft.Kinect.Vector4 floorClipPlane, System.Windows.Media.DrawingContext dc, int resolution_w, int resolution_h, bool kagami)
        {
            // All 2D drawing is delegated to the shared SphericalTracking using the Kinect mapper
            // and floor plane.
            sphericalTrackingInfo.Paint2D(dc, mapper, floorClipPlane, resolution_w, resolution_h, kagami);
        }


        public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {

        }

        public void CancelAutoStopTime()
        {
        }

        private void btnMode_Click(object sender, RoutedEventArgs e)
        {
            // Switching mode keeps the collected points and values, so Angle mode measures against
            // the fit built in Tracking mode.
            mode = mode == Mode.Tracking ? Mode.Angle : Mode.Tracking;
            txtMode.Text = mode == Mode.Tracking ? Application.Current.TryFindResource("ShujutsuNavi_ModeTrack").ToString() : Application.Current.TryFindResource("ShujutsuNavi_ModeAngle").ToString();       
        }
        /// <summary>
        /// One displayed quantity. val is used for scalar entries and X/Y/Z for vector entries;
        /// positive infinity marks a coordinate that has not been set.
        /// </summary>
        private class DataInfo
        {
            public string Name { get { return name; } }
            private string name = "";
            public double val;
            public double X = Double.PositiveInfinity;
            public double Y = Double.PositiveInfinity;
            public double Z = Double.PositiveInfinity;
            public DataInfo(string name)
            {
                this.name = name;
            }
        }
        enum Mode { Tracking, Angle }
    }
}
