/*
 * Runs a two-marker measurement window. It follows an upper and a lower tracked sphere, keeps
 * their X and Z extremes with the frame where each was reached, fits a sphere and an ellipse to
 * the upper marker's path, and writes the results to CSV. The constructor replaces shared
 * MainWindow and WorkSpace settings for the chosen screen type after saving the old values, and
 * Window_Closed and Window_Unloaded put them back, so a window must be closed before those
 * settings return. Frames arrive through UpdateInfo or UpdateInfo2, Paint draws from the same
 * fields, and Reset clears them before a new measurement. RecordMaxScore writes the extremes and,
 * during a course run, an InitialAngle.csv whose column layout Get_SpecialFloorPlane expects when
 * it reads a playback folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using NAudio.Wave;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

using System.Windows.Threading;
using MathNet.Numerics.Statistics;

using Microsoft.Kinect;
using DRABEVEL.Lib;
using DRABEVEL.CourseResult;

namespace DRABEVEL.Measure.IRSS
{
    public partial class 足首グルグル : Window, MeasureControl
    {
        /// <summary>
        /// Exercise variant chosen at construction; Paint draws the ellipse and sphere fits only
        /// for クルクル, and the other value changes nothing else in this class.
        /// </summary>
        public enum TypeExercise
        {
            クルクル,
            背屈底屈
        }

        /// <summary>
        /// Fixed at MARKER and exposed read-only through MeasureType.
        /// </summary>
        MeasureControlType measureType = MeasureControlType.MARKER;
        public MeasureControlType MeasureType { get { return measureType; } }
        /// <summary>
        /// Fit residual: the sum over all fitted points of (squared distance to the fitted center
        /// minus radius squared), squared. It is cleared on every accepted frame and stays 0 until
        /// at least four points exist.
        /// </summary>
        private double error = 0;
        /// <summary>
        /// Radius returned by the sphere fit of the upper marker's path; it is 0 until at least
        /// four points have been collected.
        /// </summary>
        private float radius = 0;

        /// <summary>
        /// Every branch in the constructor, UpdateInfo, Paint, Reset and Window_Closed keys off
        /// this value; any non-zero value turns on extreme tracking in UpdateInfo.
        /// </summary>
        private byte typeScreen; //＝0（LIVE）　１（PLAY）　2（比較PLAY）

        /// <summary>
        /// Used in the window label and as the prefix of the score file name, so a title "A"
        /// produces "A_score.csv" in the folder given to RecordMaxScore.
        /// </summary>
        private string title;
        private string windowsTitle;

        /// <summary>
        /// Active body index of the chosen screen, saved before the constructor sets it to -1 and
        /// written back in Window_Closed.
        /// </summary>
        private short activeBodySave;

        private TypeExercise typeExer = TypeExercise.クルクル; // クルクル か 背屈底屈

        private Vector3 initialSpineBase; //=計測開始時の中心の位置

        /// <summary>
        /// UpdateInfo2 does its work only while this is true; when it is false, one call is skipped
        /// and the flag is set back to true. UpdateInfo uses it to decide whether to push tracking
        /// points to OpenTK_Body.
        /// </summary>
        private bool updateInfo = true;//＝Trueの時にパフォーマンスのデータ更新する。マーカーの場合は高速化されるためFlaseをつける

        /// <summary>
        /// Distance between the two markers at the last accepted frame. A later frame whose
        /// distance differs by more than 0.5 is rejected: with 10.0 stored, 10.7 (difference 0.7)
        /// is dropped, while 10.3 is kept and becomes the new size.
        /// </summary>
        private double markerSize = 0.0;

        /// <summary>
        /// Incremented at the start of every UpdateInfo2 call that runs, and stamped into the
        /// *_Frame fields when an extreme changes; Reset sets it to -1 so the next increment gives
        /// 0.
        /// </summary>
        public long frameCount = 0;//パフォーマンス計測中のフレーム数＝アプリ起動してからではない

        /// <summary>
        /// Collects the upper marker's unscaled positions for the ellipse drawn in Paint; pte_down
        /// collects the lower marker's positions on the same frames.
        /// </summary>
        PointsToEllipse pte = new PointsToEllipse();
        PointsToEllipse pte_down = new PointsToEllipse();

        /// <summary>
        /// Collects the upper marker's unscaled positions for the sphere fit that yields radius and
        /// error, and draws its own result in Paint.
        /// </summary>
        SphericalTracking sphericalTrackingInfo = new SphericalTracking();

        /// <summary>
        /// True until the first accepted frame seeds every extreme from that frame. It also lets
        /// that frame pass the marker-size check, because markerSize has no reference yet. Reset
        /// sets it back to true.
        /// </summary>
        bool firstFrame = true;

        /// <summary>
        /// Extremes of the upper (higher Y) marker, and for down_* of the lower one. They are
        /// stored after the positions are multiplied by 100, and Paint divides by 100 to return to
        /// tracking units.
        /// </summary>
        private double up_MaxZ = 0.0;
        private double up_MinZ = 0.0;
        private double up_MaxX = 0.0;
        private double up_MinX = 0.0;
        private double down_MaxZ = 0.0;
        private double down_MinZ = 0.0;
        private double down_MaxX = 0.0;
        private double down_MinX = 0.0;

        /// <summary>
        /// frameCount of the most recent frame accepted by UpdateInfo2; written as the last row of
        /// the score CSV.
        /// </summary>
        private long lastGoodFrame = 0;
        /// <summary>
        /// frameCount at which the matching extreme was last replaced. The comparisons are strict,
        /// so when a value is reached again the earlier frame is kept.
        /// </summary>
        private long up_MaxZ_Frame = 0;
        private long up_MinZ_Frame = 0;
        private long up_MaxX_Frame = 0;
        private long up_MinX_Frame = 0;
        private long down_MaxZ_Frame = 0;
        private long down_MinZ_Frame = 0;
        private long down_MaxX_Frame = 0;
        private long down_MinX_Frame = 0;

        /// <summary>
        /// Public switch that lets Paint draw the upper marker's ellipse and sphere fits.
        /// </summary>
        public bool paintTOP = true;
        public bool paintDOWN = true;

        /// <summary>
        /// Global marker range and width settings saved by the constructor on the live screen only,
        /// and written back by Window_Closed on that screen. The initial values equal the overrides
        /// the constructor applies.
        /// </summary>
        int markerMinimumDistance_backUp = 1000;
        int markerMaximumDistance_backUp = 1500;
        int markerWidth_backUp = 800;
        bool markerWidthActivated_backUp = true;

        /// <summary>
        /// Endpoints of the two sphere-cylinder-sphere figures that Paint draws while
        /// paintMaxMinZMarker is true.
        /// </summary>
        public Vector3 marker_MaxZ_p1;
        public Vector3 marker_MaxZ_p2;
        public Vector3 marker_MinZ_p1;
        public Vector3 marker_MinZ_p2;
        /// <summary>
        /// When true, Paint draws only the two figures and returns before drawing the fits.
        /// </summary>
        public bool paintMaxMinZMarker = false;

        //自動停止関係↓↓↓
        DispatcherTimer automaticStop_Timer;

        /// <summary>
        /// Read on left mouse down; when true, the window can be dragged from any point on it.
        /// </summary>
        public bool IsMovable { get; set; }

        /// <summary>
        /// For live (0), the constructor saves and clears the live active body, turns the 3D view
        /// to the front and replaces the global marker distance and width settings. For playback
        /// (1, 2), it saves and clears that player's active body, may turn the linked view to the
        /// front, loads a direction correction and turns on full-frame playback. Any other value
        /// changes only the title fields, zoom and marker limit.
        /// </summary>
        public 足首グルグル(string title, byte typeScreen, TypeExercise typeExer = TypeExercise.クルクル)
        {   
            InitializeComponent();

            this.typeExer = typeExer;

            this.title = title;
            this.typeScreen = typeScreen;//＝0（LIVE）　１（PLAY）　2（比較PLAY）

            // Window_Closed sets this zoom back to -30.
            OpenTK_Body.StandarZoom = -10;

            switch (typeScreen)//＝0（LIVE）　１（PLAY）　2（比較PLAY）
            {
                case 0:
                    windowsTitle = "LIVE " + title;
                    activeBodySave = MainWindow.ActiveBodyLive;
                    MainWindow.ActiveBodyLive = -1;
                    // -1 leaves no active body while the window is open; activeBodySave brings the
                    // old index back on close.
                    WorkSpace.workSpace_view2.Change_ActiveBodyID(-1, MainWindow.maxNumBodyLive, DRABEVEL.BodyIDSelect_ContextMenu.SelectType.NoSelect);
                    WorkSpace.workSpace_view2_3D.Change3DPointView(HudDirectionControl.Camera.FRONT);

                    // The old values must be saved before they are overwritten at the next step,
                    // or Window_Closed would have nothing to restore.
                    markerMinimumDistance_backUp = MainWindow.markerMinimumDistance;
                    markerMaximumDistance_backUp = MainWindow.markerMaximumDistance;
                    markerWidth_backUp = MainWindow.markerWidth;
                    markerWidthActivated_backUp = MainWindow.markerWidthActivated;

                    // Fixed tracking range of 1000 to 1500 and width of 800, applied for as long
                    // as the live window is open.
                    MainWindow.markerMinimumDistance = 1000;
                    MainWindow.markerMaximumDistance = 1500;
                    MainWindow.markerWidth = 800;
                    MainWindow.markerWidthActivated = true;

                    break;
                case 1:
                    windowsTitle = WorkSpace.playFileName1 + " " + title;
                    activeBodySave = MainWindow.ActiveBody1;
                    MainWindow.ActiveBody1 = -1;
                    WorkSpace.workSpace_view1.Change_ActiveBodyID(-1, MainWindow.maxNumBody1, DRABEVEL.BodyIDSelect_ContextMenu.SelectType.NoSelect);
                    // Only when link mode is on with numLinkModo 1 is the other 3D view (view2)
                    // also turned to the front.
                    if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
                    {
                        WorkSpace.workSpace_view2_3D.Change3DPointView(HudDirectionControl.Camera.FRONT);
                    }
                    // Loads a direction vector from InitialAngle.csv in the playback file's
                    // folder, if that file exists.
                    Get_SpecialFloorPlane(WorkSpace.workSpace_playerControl1.FileName);

                    // Window_Closed turns this off again for screens 1 and 2.
                    WorkSapace_PlayerControl.FullFramePlay = true;

                    break;
                case 2:
                    windowsTitle = WorkSpace.playFileName2 + " " + title;
                    activeBodySave = MainWindow.ActiveBody2;
                    MainWindow.ActiveBody2 = -1;
                    WorkSpace.workSpace_view2.Change_ActiveBodyID(-1, MainWindow.maxNumBody2, DRABEVEL.BodyIDSelect_ContextMenu.SelectType.NoSelect);
                    if (WorkSpace.LinkModo && WorkSpace.numLinkModo == 2)
                    {
                        WorkSpace.workSpace_view1_3D.Change3DPointView(HudDirectionControl.Camera.FRONT);
                    }
                    Get_SpecialFloorPlane(WorkSpace.workSpace_playerControl2.FileName);

                    WorkSapace_PlayerControl.FullFramePlay = true;

                    break;
                default:
                    break;
            }

            // Window_Unloaded sets this limit back to 100.
            SpheresList.Max_NumOfMarker = 1;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be down, and this handler runs only on a
            // left-button press.
            if (IsMovable)
            {
                // ドラッグで移動する。
                DragMove();
            }
        }

        /// <summary>
        /// info表示のForceUpdateをしてほしいときに読んでください。
        /// </summary>
        public void ForceUpdateFlag()
        {
            // The next UpdateInfo2 call then runs its update instead of skipping.
            updateInfo = true;
        }

        /// <summary>
        /// Per-frame intake used alongside Paint. It checks the marker size, requests tracking of
        /// both markers and pushes tracking points to OpenTK_Body. On playback screens it also
        /// updates the extremes and the fits as UpdateInfo2 does, but without advancing frameCount
        /// or lastGoodFrame.
        /// </summary>
        public void UpdateInfo(SpheresList sphereList)
        {
            // On playback screens, nothing is done while the course result screen is being built.
            if (typeScreen != 0 && DRABEVEL.CourseResult.CourseResultHelper.CreatingCourseResultScreen)
            {
                return;
            }

            if (sphereList != null && sphereList.Count > 0)
            {
                // A sudden change in the gap between spheres 0 and 1 is taken as a bad detection,
                // and the whole frame is discarded before any tracking or extreme update.
                double wrk = _3D_geometric.CheckDistant(sphereList.GetPositionSphere(0), sphereList.GetPositionSphere(1));
                if (!firstFrame && Math.Abs(wrk - markerSize) > 0.5)
                {
                    return;
                }
                else
                {
                    markerSize = wrk;

                    // Asks the 3D view that matches the screen to track markers 0 and 1; screen 2
                    // has no case here.
                    switch (typeScreen)
                    {
                        case 0: //＝0（LIVE）　１（PLAY）　2（比較PLAY）
                            WorkSpace.workSpace_view2_3D.AddMarkerTraking(0);
                            WorkSpace.workSpace_view2_3D.AddMarkerTraking(1);
                            break;
                        case 1: //＝0（LIVE）　１（PLAY）　2（比較PLAY）
                            WorkSpace.workSpace_view1_3D.AddMarkerTraking(0);
                            WorkSpace.workSpace_view1_3D.AddMarkerTraking(1);
                            break;
                        default: break;
                    }
                }

                if (updateInfo)
                {
                    // GetTrakingPoints fills these three parallel lists of positions, counts and
                    // flags, which are handed on to OpenTK_Body for this screen type.
                    List<Vector3> mpl = new List<Vector3>();
                    List<int> mcl = new List<int>();
                    List<bool> mal = new List<bool>();
                    if (sphereList != null)
                    {
                        sphereList.GetTrakingPoints(mpl, mcl, mal);
                        OpenTK_Body.Charge_NewTrackingMarkerValues(typeScreen, mpl, mcl, mal);
                    }
                }
            }

            // Extremes and fit points are updated only on playback screens.
            if (typeScreen != 0)
            {
                if (sphereList != null && sphereList.Count > 0)
                {
                    Vector3 wp = sphereList.GetPositionSphere(0);
                    Vector3 wp2 = sphereList.GetPositionSphere(1);

                    // Orders by height so that wp is the upper marker and wp2 the lower one; when
                    // the Y values are equal, sphere 0 stays in the upper role.
                    if (wp.Y < wp2.Y)
                    {
                        Vector3 wpwp = wp2;
                        wp2 = wp;
                        wp = wpwp;
                    }

                    // Scaled by 100 before comparison, so Z 1.234 becomes 123.4, which
                    // RecordMaxScore later prints as "123".
                    wp.X = wp.X * 100;
                    wp.Y = wp.Y * 100;
                    wp.Z = wp.Z * 100;
                    wp2.X = wp2.X * 100;
                    wp2.Y = wp2.Y * 100;
                    wp2.Z = wp2.Z * 100;
                    // The first accepted frame sets each min and max to the same value to give
                    // later comparisons a start; no fit points are added on this frame.
                    if (firstFrame)
                    {
                        firstFrame = false;
                        up_MaxZ = wp.Z;
                        up_MinZ = wp.Z;
                        up_MaxX = wp.X;
                        up_MinX = wp.X;

                        down_MaxZ = wp2.Z;
                        down_MinZ = wp2.Z;
                        down_MaxX = wp2.X;
                        down_MinX = wp2.X;

                        up_MaxZ_Frame = frameCount;
                        up_MinZ_Frame = frameCount;
                        up_MaxX_Frame = frameCount;
                        up_MinX_Frame = frameCount;

                        down_MaxZ_Frame = frameCount;
                        down_MinZ_Frame = frameCount;
                        down_MaxX_Frame = frameCount;
                        down_MinX_Frame = frameCount;
                    }
                    else
                    {
                        // Each axis and bound is checked on its own, so one frame can replace
                        // several extremes at once.
                        if (wp.Z > up_MaxZ)
                        {
                            up_MaxZ = wp.Z;
                            up_MaxZ_Frame = frameCount;
                        }
                        if (wp.Z < up_MinZ)
                        {
                            up_MinZ = wp.Z;
                            up_MinZ_Frame = frameCount;
                        }
                        if (wp.X > up_MaxX)
                        {
                            up_MaxX = wp.X;
                            up_MaxX_Frame = frameCount;
                        }
                        if (wp.X < up_MinX)
                        {
                            up_MinX = wp.X;
                            up_MinX_Frame = frameCount;
                        }

                        if (wp2.Z > down_MaxZ)
                        {
                            down_MaxZ = wp2.Z;
                            down_MaxZ_Frame = frameCount;
                        }
                        if (wp2.Z < down_MinZ)
                        {
                            down_MinZ = wp2.Z;
                            down_MinZ_Frame = frameCount;
                        }
                        if (wp2.X > down_MaxX)
                        {
                            down_MaxX = wp2.X;
                            down_MaxX_Frame = frameCount;
                        }
                        if (wp2.X < down_MinX)
                        {
                            down_MinX = wp2.X;
                            down_MinX_Frame = frameCount;
                        }

                        // Fit inputs use the unscaled positions, unlike the extremes. Here a tie
                        // in Y puts sphere 1 in the upper role.
                        List<Vector3> wtl = new List<Vector3>();
                        if (sphereList.Count >= 2)
                        {
                            Vector3 p0 = sphereList.GetPositionSphere(0);
                            Vector3 p1 = sphereList.GetPositionSphere(1);

                            if (p0.Y > p1.Y)
                            {
                                wtl.Add(p0);
                                pte.Add(p0);
                                pte_down.Add(p1);
                            }
                            else
                            {
                                wtl.Add(p1);
                                pte.Add(p1);
                                pte_down.Add(p0);
                            }

                            sphericalTrackingInfo.Add(wtl, null);
                        }

                        // radius and error are cleared first so that they read 0 when the sphere
                        // fit has too few points.
                        List<Vector3> sps = sphericalTrackingInfo.GetSpherePoints();
                        radius = 0;
                        error = 0;
                        // At least four points are required before a sphere can be fitted at all.
                        if (sps.Count >= 4)
                        {
                            Vector3 center;
                            sphericalTrackingInfo.GetSphereCenter(out center, out radius);

                            for (int i = 0; i < sps.Count; i++)
                            {
                                // A center equal to positive infinity in every component stands
                                // for a fit with no center; in that case error stays 0.
                                if (center != new Vector3(float.PositiveInfinity))
                                {
                                    Vector3 xyz = sps[i];
                                    // Adds (|p - c|^2 - r^2)^2 for each point. With the center at
                                    // the origin, r = 1 and a point at (2,0,0), the term is (4 -
                                    // 1)^2 = 9.
                                    error += Math.Pow(Math.Pow(xyz.X - center.X, 2) + Math.Pow(xyz.Y - center.Y, 2) + Math.Pow(xyz.Z - center.Z, 2) - Math.Pow(radius, 2), 2);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Frame intake that advances frameCount and lastGoodFrame. It applies the same size
        /// filter, extreme tracking and fit updates as UpdateInfo, but on every screen type.
        /// </summary>
        public void UpdateInfo2(SpheresList sphereList, float angleX = 0, float angleY = 0, int resolution_w = 0, int resolution_h = 0, bool kagami = true)
        {
            if (updateInfo)
            {
                // Counted before the size check, so rejected frames still advance frameCount.
                frameCount++;

                if (sphereList != null && sphereList.Count > 0)
                {
                    double wrk = _3D_geometric.CheckDistant(sphereList.GetPositionSphere(0), sphereList.GetPositionSphere(1));
                    // A rejected frame returns here, before lastGoodFrame and WriteInfo_Thread, so
                    // neither is touched for that frame.
                    if (!firstFrame && Math.Abs(wrk - markerSize) > 0.5)
                    {
                        return;
                    }
                    else
                    {
                        markerSize = wrk;
                    }

                    Vector3 wp = sphereList.GetPositionSphere(0);
                    Vector3 wp2 = sphereList.GetPositionSphere(1);

                    if (wp.Y < wp2.Y)
                    {
                        Vector3 wpwp = wp2;
                        wp2 = wp;
                        wp = wpwp;
                    }

                    wp.X = wp.X * 100;
                    wp.Y = wp.Y * 100;
                    wp.Z = wp.Z * 100;
                    wp2.X = wp2.X * 100;
                    wp2.Y = wp2.Y * 100;
                    wp2.Z = wp2.Z * 100;
                    if (firstFrame)
                    {
                        firstFrame = false;
                        up_MaxZ = wp.Z;
                        up_MinZ = wp.Z;
                        up_MaxX = wp.X;
                        up_MinX = wp.X;

                        down_MaxZ = wp2.Z;
                        down_MinZ = wp2.Z;
                        down_MaxX = wp2.X;
                        down_MinX = wp2.X;

                        up_MaxZ_Frame = frameCount;
                        up_MinZ_Frame = frameCount;
                        up_MaxX_Frame = frameCount;
                        up_MinX_Frame = frameCount;

                        down_MaxZ_Frame = frameCount;
                        down_MinZ_Frame = frameCount;
                        down_MaxX_Frame = frameCount;
                        down_MinX_Frame = frameCount;
                    }
                    else
                    {
                        if (wp.Z > up_MaxZ)
                        {
                            up_MaxZ = wp.Z;
                            up_MaxZ_Frame = frameCount;
                        }
                        if (wp.Z < up_MinZ)
                        {
                            up_MinZ = wp.Z;
                            up_MinZ_Frame = frameCount;
                        }
                        if (wp.X > up_MaxX)
                        {
                            up_MaxX = wp.X;
                            up_MaxX_Frame = frameCount;
                        }
                        if (wp.X < up_MinX)
                        {
                            up_MinX = wp.X;
                            up_MinX_Frame = frameCount;
                        }

                        if (wp2.Z > down_MaxZ)
                        {
                            down_MaxZ = wp2.Z;
                            down_MaxZ_Frame = frameCount;
                        }
                        if (wp2.Z < down_MinZ)
                        {
                            down_MinZ = wp2.Z;
                            down_MinZ_Frame = frameCount;
                        }
                        if (wp2.X > down_MaxX)
                        {
                            down_MaxX = wp2.X;
                            down_MaxX_Frame = frameCount;
                        }
                        if (wp2.X < down_MinX)
                        {
                            down_MinX = wp2.X;
                            down_MinX_Frame = frameCount;
                        }

                        List<Vector3> wtl = new List<Vector3>();
                        if (sphereList.Count >= 2)
                        {
                            Vector3 p0 = sphereList.GetPositionSphere(0);
                            Vector3 p1 = sphereList.GetPositionSphere(1);

                            if (p0.Y > p1.Y)
                            {
                                wtl.Add(p0);
                                pte.Add(p0);
                                pte_down.Add(p1);
                            }
                            else
                            {
                                wtl.Add(p1);
                                pte.Add(p1);
                                pte_down.Add(p0);
                            }

                            sphericalTrackingInfo.Add(wtl, null);
                        }

                        List<Vector3> sps = sphericalTrackingInfo.GetSpherePoints();
                        radius = 0;
                        error = 0;
                        if (sps.Count >= 4)
                        {
                            Vector3 center;
                            sphericalTrackingInfo.GetSphereCenter(out center, out radius);

                            for (int i = 0; i < sps.Count; i++)
                            {
                                if (center != new Vector3(float.PositiveInfinity))
                                {
                                    Vector3 xyz = sps[i];
                                    error += Math.Pow(Math.Pow(xyz.X - center.X, 2) + Math.Pow(xyz.Y - center.Y, 2) + Math.Pow(xyz.Z - center.Z, 2) - Math.Pow(radius, 2), 2);
                                }
                            }
                        }
                    }

                    // Set for every accepted frame, the seeding frame included.
                    lastGoodFrame = frameCount;
                }
                WriteInfo_Thread();
            }
            else
            {
                // Sets the flag back so that only one call is skipped.
                updateInfo = true;
            }
        }

        /// <summary>
        /// Draws this measurement's overlays into the current 3D context. It re-requests marker
        /// tracking, then draws either the two Z marker figures or the fits of the upper marker.
        /// </summary>
        public void Paint(
            SpheresList sphereList,
            float angleX, float angleY,
            int resolution_w, int resolution_h,
            bool kagami
            )
        {
            // Same skip as UpdateInfo while the course result screen is being built.
            if (typeScreen != 0 && DRABEVEL.CourseResult.CourseResultHelper.CreatingCourseResultScreen)
            {
                return;
            }

            if (sphereList.Count > 0)
            {
                switch (typeScreen)
                {
                    case 0: //＝0（LIVE）　１（PLAY）　2（比較PLAY）
                        WorkSpace.workSpace_view2_3D.AddMarkerTraking(0);
                        WorkSpace.workSpace_view2_3D.AddMarkerTraking(1);
                        break;
                    case 1: //＝0（LIVE）　１（PLAY）　2（比較PLAY）
                        WorkSpace.workSpace_view1_3D.AddMarkerTraking(0);
                        WorkSpace.workSpace_view1_3D.AddMarkerTraking(1);
                        break;
                }
            }

            // 2点修正時、画面に2箇所四方のマーカー表示
            if (paintMaxMinZMarker)
            {
                // Each figure is a sphere at both ends joined by a yellow cylinder: the first pair
                // for marker_MaxZ and the second for marker_MinZ.
                _3D_geometric.Sphere(
                    System.Drawing.Color.DeepSkyBlue,
                    marker_MaxZ_p1.X, marker_MaxZ_p1.Y, marker_MaxZ_p1.Z,
                    MainWindow.sphereMarkerRadio, 10, MainWindow.sphereMarker_transparency_level);

                _3D_geometric.Cylinder(
                    System.Drawing.Color.Yellow,
                    marker_MaxZ_p1.X, marker_MaxZ_p1.Y, marker_MaxZ_p1.Z,
                    marker_MaxZ_p2.X, marker_MaxZ_p2.Y, marker_MaxZ_p2.Z,
                    MainWindow.cylinderMarkerRadio, 10, MainWindow.cylinderMarker_transparency_level);

                _3D_geometric.Sphere(
                    System.Drawing.Color.DeepSkyBlue,
                    marker_MaxZ_p2.X, marker_MaxZ_p2.Y, marker_MaxZ_p2.Z,
                    MainWindow.sphereMarkerRadio, 10, MainWindow.sphereMarker_transparency_level);

                _3D_geometric.Sphere(
                    System.Drawing.Color.DeepSkyBlue,
                    marker_MinZ_p1.X, marker_MinZ_p1.Y, marker_MinZ_p1.Z,
                    MainWindow.sphereMarkerRadio, 10, MainWindow.sphereMarker_transparency_level);

                _3D_geometric.Cylinder(
                    System.Drawing.Color.Yellow,
                    marker_MinZ_p1.X, marker_MinZ_p1.Y, marker_MinZ_p1.Z,
                    marker_MinZ_p2.X, marker_MinZ_p2.Y, marker_MinZ_p2.Z,
                    MainWindow.cylinderMarkerRadio, 10, MainWindow.cylinderMarker_transparency_level);

                _3D_geometric.Sphere(
                    System.Drawing.Color.DeepSkyBlue,
                    marker_MinZ_p2.X, marker_MinZ_p2.Y, marker_MinZ_p2.Z,
                    MainWindow.sphereMarkerRadio, 10, MainWindow.sphereMarker_transparency_level);

                // Returning here keeps the fit drawing from appearing on top of the two figures.
                return;
            }

            if (typeScreen != 0)//＝0（LIVE）　１（PLAY）　2（比較PLAY）
            {
                if (typeExer == TypeExercise.クルクル)
                {
                    if (paintTOP)
                    {
                        // The extremes are divided by 100 to undo the scaling from the update
                        // methods, so they match the unscaled points held by pte.
                        pte.Calculate(
                                true,
                                (float)up_MaxZ / 100,
                                (float)up_MinZ / 100,
                                (float)up_MaxX / 100,
                                (float)up_MinX / 100
                                );
                        pte.Paint();
                        sphericalTrackingInfo.Paint(true, false, false, true);
                    }
                }
            }
        }

        public void _2D_Paint(DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }

        void WriteInfo_Thread()
        {
        }

        /// <summary>
        /// Undoes the constructor for the chosen screen. It clears the matching MeasureHelper
        /// reference, stops marker tracking with -1 and restores the saved active body. Live also
        /// gets its marker settings back, and playback drops the direction correction and
        /// full-frame playback. The live comment and zoom are then reset for every screen type.
        /// </summary>
        void Window_Closed(object sender, EventArgs e)
        {
            //マーカーの無効化

            switch (typeScreen)
            {
                case 0:
                    MeasureHelper.measureControlLive = null;
                    WorkSpace.workSpace_view2_3D.AddMarkerTraking(-1);
                    MainWindow.ActiveBodyLive = activeBodySave;
                    WorkSpace.workSpace_view2.Change_ActiveBodyID(MainWindow.ActiveBodyLive, MainWindow.maxNumBodyLive, (DRABEVEL.BodyIDSelect_ContextMenu.SelectType)MainWindow.ActiveBodyLive);

                    MainWindow.markerMinimumDistance = markerMinimumDistance_backUp;
                    MainWindow.markerMaximumDistance = markerMaximumDistance_backUp;
                    MainWindow.markerWidth = markerWidth_backUp;
                    MainWindow.markerWidthActivated = markerWidthActivated_backUp;

                    break;
                case 1:
                    MeasureHelper.measureControlPlay1 = null;
                    WorkSpace.workSpace_view1_3D.AddMarkerTraking(-1);
                    MainWindow.ActiveBody1 = activeBodySave;
                    WorkSpace.workSpace_view1.Change_ActiveBodyID(MainWindow.ActiveBody1, MainWindow.maxNumBody1, (DRABEVEL.BodyIDSelect_ContextMenu.SelectType)MainWindow.ActiveBody1);

                    // Turns off the correction that Get_SpecialFloorPlane may have turned on.
                    MainWindow.Special_CameraAngle_Correct = false;
                    WorkSapace_PlayerControl.FullFramePlay = false;
                    break;
                case 2:
                    MeasureHelper.measureControlPlay2 = null;
                    MainWindow.ActiveBody2 = activeBodySave;
                    WorkSpace.workSpace_view2.Change_ActiveBodyID(MainWindow.ActiveBody2, MainWindow.maxNumBody2, (DRABEVEL.BodyIDSelect_ContextMenu.SelectType)MainWindow.ActiveBody2);

                    MainWindow.Special_CameraAngle_Correct = false;
                    WorkSapace_PlayerControl.FullFramePlay = false;
                    break;
                default:
                    break;
            }

            WorkSpace.liveComment = "";
            OpenTK_Body.StandarZoom = -30;
        }

        //Measure開始時の位置をリセムしてデータを初期化
        public void Reset()
        {
            // Clears the sphere-fit points, extremes and counters for a new measurement. The
            // *_Frame fields are left alone because the next accepted frame reseeds them while
            // firstFrame is true.
            sphericalTrackingInfo.Clear();
            firstFrame = true;
            // -1 so that the first UpdateInfo2 increment makes it 0.
            frameCount = -1;
            up_MaxZ = 0;
            up_MinZ = 0;
            up_MaxX = 0;
            up_MinX = 0;
            down_MaxZ = 0;
            down_MinZ = 0;
            down_MaxX = 0;
            down_MinX = 0;
            lastGoodFrame = 0;
            switch (typeScreen)
            {
                case 0:
                    // Stops marker tracking; UpdateInfo and Paint request it again once markers
                    // are seen.
                    WorkSpace.workSpace_view2_3D.AddMarkerTraking(-1);
                    break;
                case 1:
                    WorkSpace.workSpace_view1_3D.AddMarkerTraking(-1);
                    break;
            }
        }


        /// <summary>
        /// Writes the extremes to "&lt;title&gt;_score.csv" under path. During a course run it also
        /// writes InitialAngle.csv with the starting angle, the camera-correction flag and, when
        /// they are set, the up and down points.
        /// </summary>
        public void RecordMaxScore(string path)
        {
            CsvFileWriter writer = null;

            try
            {
                // The old file is deleted so that the new rows replace it and are not mixed with
                // earlier content.
                if (File.Exists(path + "\\" + title + "_score.csv"))
                {
                    File.Delete(path + "\\" + title + "_score.csv");
                }

                writer = new CsvFileWriter(path + "\\" + title + "_score.csv");
                CsvRow row = new CsvRow();

                // Header cells come from application resources. TryFindResource returns null for a
                // missing key, and the ToString call then throws into the catch block, so no rows
                // are written.
                row.Add(Application.Current.TryFindResource("EvaluationFile_Score").ToString());
                row.Add(Application.Current.TryFindResource("EvaluationFile_ScoreRaw").ToString());
                row.Add(Application.Current.TryFindResource("Frame").ToString());
                writer.WriteRow(row);
                row.Clear();

                // Each row holds a label, the value rounded by N0 and its frame. The Space rows
                // hold a difference and no frame: 130.4 - 100.6 = 29.8, written as "30".
                row.Add("UP_Max_Z(mm)");
                row.Add(up_MaxZ.ToString("N0"));
                row.Add(up_MaxZ_Frame.ToString("N0"));
                writer.WriteRow(row);
                row.Clear();

                row.Add("UP_Min_Z(mm)");
                row.Add(up_MinZ.ToString("N0"));
                row.Add(up_MinZ_Frame.ToString("N0"));
                writer.WriteRow(row);
                row.Clear();

                row.Add("UP_Z_Space(mm)");
                row.Add((up_MaxZ - up_MinZ).ToString("N0"));
                writer.WriteRow(row);
                row.Clear();


                row.Add("UP_Max_X(mm)");
                row.Add(up_MaxX.ToString("N0"));
                row.Add(up_MaxX_Frame.ToString("N0"));
                writer.WriteRow(row);
                row.Clear();

                row.Add("UP_Min_X(mm)");
                row.Add(up_MinX.ToString("N0"));
                row.Add(up_MinX_Frame.ToString("N0"));
                writer.WriteRow(row);
                row.Clear();

                row.Add("UP_X_Space(mm)");
                row.Add((up_MaxX - up_MinX).ToString("N0"));
                writer.WriteRow(row);
                row.Clear();


                row.Add("DOWN_Max_Z(mm)");
                row.Add(down_MaxZ.ToString("N0"));
                row.Add(down_MaxZ_Frame.ToString("N0"));
                writer.WriteRow(row);
                row.Clear();

                row.Add("DOWN_Min_Z(mm)");
                row.Add(down_MinZ.ToString("N0"));
                row.Add(down_MinZ_Frame.ToString("N0"));
                writer.WriteRow(row);
                row.Clear();

                row.Add("DOWN_Z_Space(mm)");
                row.Add((down_MaxZ - down_MinZ).ToString("N0"));
                writer.WriteRow(row);
                row.Clear();


                row.Add("DOWN_Max_X(mm)");
                row.Add(down_MaxX.ToString("N0"));
                row.Add(down_MaxX_Frame.ToString("N0"));
                writer.WriteRow(row);
                row.Clear();

                row.Add("DOWN_Min_X(mm)");
                row.Add(down_MinX.ToString("N0"));
                row.Add(down_MinX_Frame.ToString("N0"));
                writer.WriteRow(row);
                row.Clear();

                row.Add("DOWN_X_Space(mm)");
                row.Add((down_MaxX - down_MinX).ToString("N0"));
                writer.WriteRow(row);
                row.Clear();



                // The empty middle cell keeps the frame number in the third column, as in the rows
                // above.
                row.Add("LastGoodFrame");
                row.Add("");
                row.Add(lastGoodFrame.ToString("N0"));
                writer.WriteRow(row);
            }
            catch (Exception ex)
            {
                // Errors are logged at Debug level and not rethrown, so the caller is not told
                // that a write failed.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                // The writer is closed whether or not the rows were written.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }


            // InitialAngle.csv is written only while a course is running.
            if (CourseExecuteHelper.courseExecuteActive)
            {
                CsvFileWriter writer2 = null;

                try
                {

                    if (File.Exists(path + "\\InitialAngle.csv"))
                    {
                        File.Delete(path + "\\InitialAngle.csv");
                    }

                    writer2 = new CsvFileWriter(path + "\\InitialAngle.csv");
                    CsvRow row2 = new CsvRow();

                    row2.Add("InitialAngle");
                    row2.Add("AngleCameraCorrected");
                    // Point columns are added only when either saved point is non-zero. The same
                    // test guards the values below, so header and data stay aligned, and
                    // Get_SpecialFloorPlane relies on those values being in columns 2 to 7.
                    if (足首コースのセッティング確認.InitialUpPoint != Vector3.Zero
                        || 足首コースのセッティング確認.InitialDownPoint != Vector3.Zero)
                    {
                        row2.Add("UpPoint_X(Kinect)");
                        row2.Add("UpPoint_Y(Kinect)");
                        row2.Add("UpPoint_Z(Kinect)");
                        row2.Add("DownPoint_X(Kinect)");
                        row2.Add("DownPoint_Y(Kinect)");
                        row2.Add("DownPoint_Z(Kinect)");
                    }
                    writer2.WriteRow(row2);
                    row2.Clear();

                    row2.Add(足首コースのセッティング確認.InitialLateralAngle.ToString("N2"));
                    row2.Add(MainWindow.CameraAngle_Correct.ToString());
                    if (足首コースのセッティング確認.InitialUpPoint != Vector3.Zero
                        || 足首コースのセッティング確認.InitialDownPoint != Vector3.Zero)
                    {
                        row2.Add(足首コースのセッティング確認.InitialUpPoint.X.ToString("N3"));
                        row2.Add(足首コースのセッティング確認.InitialUpPoint.Y.ToString("N3"));
                        row2.Add(足首コースのセッティング確認.InitialUpPoint.Z.ToString("N3"));
                        row2.Add(足首コースのセッティング確認.InitialDownPoint.X.ToString("N3"));
                        row2.Add(足首コースのセッティング確認.InitialDownPoint.Y.ToString("N3"));
                        row2.Add(足首コースのセッティング確認.InitialDownPoint.Z.ToString("N3"));
                    }
                    writer2.WriteRow(row2);

                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                }
                finally
                {
                    if (writer2 != null)
                    {
                        writer2.Close();
                        writer2.Dispose();
                        writer2 = null;
                    }
                }
            }
        }

        /// <summary>
        /// Hands focus back to the main window once this window has loaded. Setting Topmost to true
        /// and then false brings that window forward without leaving it always on top.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate ()
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        /// <summary>
        /// Same hand-back after a click on this window, so keyboard input returns to the main
        /// window.
        /// </summary>
        void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate ()
            {
                MainWindow.myMainWindows.Activate();
                MainWindow.myMainWindows.Topmost = true;
                MainWindow.myMainWindows.Topmost = false;
                MainWindow.myMainWindows.Focus();
            }));
        }

        void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Counterpart to the limit of 1 set in the constructor.
            SpheresList.Max_NumOfMarker = 100;
        }

        /// <summary>
        /// Reads the up and down points from InitialAngle.csv in a playback folder and stores their
        /// normalized difference as MainWindow.Special_FloorPlane, with the camera-angle correction
        /// turned on.
        /// </summary>
        void Get_SpecialFloorPlane(string filePath)
        {
            try
            {
                string ddd = null;
                // An empty path or a missing file leaves both globals exactly as they were.
                if (filePath.Length > 0)
                {
                    ddd = System.IO.Path.Combine(filePath, "InitialAngle.csv");
                }
                if (ddd != null && File.Exists(ddd))
                {
                    CsvFileReader reader = new CsvFileReader(ddd);
                    CsvRow row = new CsvRow();
                    // The first read takes the header row and the second takes the data row
                    // written by RecordMaxScore.
                    reader.ReadRow(row);
                    reader.ReadRow(row);
                    // Eight cells means angle, flag and the six point coordinates were present;
                    // fewer means no points were saved, and the correction is turned off.
                    if (row.Count >= 8)
                    {
                        Vector3 UpP = new Vector3(float.Parse(row[2]), float.Parse(row[3]), float.Parse(row[4]));
                        Vector3 DwP = new Vector3(float.Parse(row[5]), float.Parse(row[6]), float.Parse(row[7]));
                        // Direction from the down point to the up point, scaled to length 1. Up
                        // (0,2,0) and Down (0,1,0) give (0,1,0).
                        Vector3 ww = new Vector3(UpP.X - DwP.X, UpP.Y - DwP.Y, UpP.Z - DwP.Z);
                        ww.Normalize();

                        MainWindow.Special_FloorPlane = new Microsoft.Kinect.Vector4();
                        MainWindow.Special_FloorPlane.X = ww.X;
                        MainWindow.Special_FloorPlane.Y = ww.Y;
                        MainWindow.Special_FloorPlane.Z = ww.Z;
                        // W is 0, so only the direction is carried.
                        MainWindow.Special_FloorPlane.W = 0;
                        MainWindow.Special_CameraAngle_Correct = true;
                    }
                    else
                    {
                        MainWindow.Special_FloorPlane = new Microsoft.Kinect.Vector4();
                        MainWindow.Special_CameraAngle_Correct = false;
                    }
                }
            }
            catch
            {
                // Any read or parse failure clears the vector and turns the correction off.
                MainWindow.Special_FloorPlane = new Microsoft.Kinect.Vector4();
                MainWindow.Special_CameraAngle_Correct = false;
            }
        }

        /// <summary>
        /// Stops the automatic-stop timer if one exists. The null check makes repeated calls
        /// harmless.
        /// </summary>
        public void CancelAutoStopTime()
        {
            //自動終了タイマーを停止
            if (automaticStop_Timer != null)
            {
                automaticStop_Timer.Stop();
                automaticStop_Timer = null; //≪確実に動作を停止させるためにnullを挿入
            }
        }
    }
}
